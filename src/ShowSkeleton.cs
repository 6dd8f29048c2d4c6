/*
 * Draws a line from each transform to each child, recursively, as debug lines every frame after
 * animation and as editor gizmos with wire spheres at each joint.
 */
using System;
using UnityEngine;

[Serializable]
public class ShowSkeleton : MonoBehaviour
{
	public Color skeletonColor;

	public float jointRadius;

	public ShowSkeleton()
	{
		skeletonColor = new Color(1, 1, 1, 1);
		jointRadius = 0.1f;
	}

	public virtual void LateUpdate()
	{
		DrawSkeletonRecurse(transform);
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		// The root gets its sphere here because the recursion only marks children.
		Gizmos.DrawWireSphere(transform.position, jointRadius);
		DrawGizmoSkeletonRecurse(transform);
	}

	public virtual void DrawSkeletonRecurse(Transform p)
	{
		foreach (Transform child in p)
		{
			Debug.DrawLine(p.position, child.position, skeletonColor);
			DrawSkeletonRecurse(child);
		}
	}

	public virtual void DrawGizmoSkeletonRecurse(Transform p)
	{
		foreach (Transform child in p)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawLine(child.position, p.position);
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(child.position, jointRadius);
			DrawGizmoSkeletonRecurse(child);
		}
	}
}
