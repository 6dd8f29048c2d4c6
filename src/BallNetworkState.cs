using System;
using UnityEngine;

/// <summary>
/// One buffered network state of the ball: the sender's time, position and rotation.
/// </summary>
[Serializable]
public class BallNetworkState
{
	public double timestamp;

	public Vector3 pos;

	public Quaternion rot = Quaternion.identity;
}
