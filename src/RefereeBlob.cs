using System;
using UnityEngine;

/// <summary>
/// The referee figure; its AudioSource holds the whistle.
/// </summary>
[Serializable]
public class RefereeBlob : MonoBehaviour
{
	public void Whistle()
	{
		audio.Play();
	}
}
