using System;
using UnityEngine;

/// <summary>
/// Plays the figure's clip for curAni; the clips are named like the eBlobAni values.
/// </summary>
[Serializable]
public class BlobAni : MonoBehaviour
{
	public eBlobAni curAni = eBlobAni.idle;
	public float crossFadeTime = 0.2f;

	public void Update()
	{
		// CrossFade keeps a clip that is already playing, so this runs every frame.
		animation.CrossFade(curAni.ToString(), crossFadeTime);
	}
}
