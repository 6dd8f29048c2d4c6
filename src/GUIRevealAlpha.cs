/*
 * Attached as a component, but its Update does nothing each frame.
 */
using System;
using UnityEngine;

[Serializable]
public class GUIRevealAlpha : MonoBehaviour
{
	public void Update()
	{
	}
}
