using System;
using UnityEngine;

/// <summary>
/// Keeps the camera behind and above its target, catching up smoothly as the target moves.
/// </summary>
[Serializable]
public class CamFollow : MonoBehaviour
{
	public Transform target;
	public float distance = 14;
	public float height = 12;
	public float damping = 3;

	public void LateUpdate()
	{
		if (!target)
			return;
		transform.position = Vector3.Lerp(transform.position, TargetView(), Time.deltaTime * damping);
		transform.rotation = Quaternion.LookRotation(target.position - transform.position);
	}

	/// <summary>
	/// Puts the camera straight back to its place behind the target, as at kickoff.
	/// </summary>
	public void ResetView()
	{
		if (!target)
			return;
		transform.position = TargetView();
		transform.rotation = Quaternion.LookRotation(target.position - transform.position);
	}

	private Vector3 TargetView()
	{
		return target.position + new Vector3(0, height, -distance);
	}
}
