using System;
using UnityEngine;

/// <summary>
/// Draws lines from this transform to every descendant each frame in the Game view and as gizmos in
/// the Scene view.
/// </summary>
[Serializable]
public class ShowSkeleton : MonoBehaviour
{
	public Color skeletonColor;

	public float jointRadius;

	public ShowSkeleton()
	{
		skeletonColor = new Color((float)1, (float)1, (float)1, (float)1);
		jointRadius = 0.1f;
	}

	/// <summary>
	/// Runs in LateUpdate so the lines use joint positions after this frame's animation has moved
	/// them.
	/// </summary>
	public virtual void LateUpdate()
	{
		ShowSkeleton _ShowSkeleton = this;
		_ShowSkeleton.DrawSkeletonRecurse(transform);
	}

	public virtual void OnDrawGizmos()
	{
		ShowSkeleton _ShowSkeleton = this;
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, jointRadius);
		_ShowSkeleton.DrawGizmoSkeletonRecurse(transform);
	}

	public virtual void DrawSkeletonRecurse(Transform p)
	{
		ShowSkeleton _ShowSkeleton = this;
		// Enumerating a Transform visits only its direct children, so depth comes from the
		// recursion below.
		foreach (Transform child in p)
		{
			Debug.DrawLine(p.position, child.position, skeletonColor);
			// Recursion depth equals hierarchy depth; each child is drawn once, linked to its
			// own parent.
			_ShowSkeleton.DrawSkeletonRecurse(child);
		}
	}

	public virtual void DrawGizmoSkeletonRecurse(Transform p)
	{
		ShowSkeleton _ShowSkeleton = this;
		foreach (Transform child in p)
		{
			// Colour is set per segment because the recursive call below leaves Gizmos.color
			// red.
			Gizmos.color = Color.white;
			Gizmos.DrawLine(child.position, p.position);
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(child.position, jointRadius);
			_ShowSkeleton.DrawGizmoSkeletonRecurse(child);
		}
	}
}
