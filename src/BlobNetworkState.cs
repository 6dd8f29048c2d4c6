using System;
using UnityEngine;

/// <summary>
/// One buffered network state of a player figure: the sender's time, position and rotation.
/// </summary>
[Serializable]
public class BlobNetworkState
{
	public double timestamp;

	public Vector3 pos;

	public Quaternion rot = Quaternion.identity;
}
