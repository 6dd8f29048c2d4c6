/*
 * Destroys its GameObject timeOut seconds after Awake, optionally detaching children first so they
 * are not destroyed with it.
 */
using System;
using UnityEngine;

[Serializable]
public class TimedObjectDestructor : MonoBehaviour
{
	public float timeOut;

	public bool detachChildren;

	public TimedObjectDestructor()
	{
		timeOut = 1f;
		detachChildren = false;
	}

	public virtual void Awake()
	{
		// Invoke looks the method up by name, so renaming DestroyNow breaks the timer without an
		// error at compile time.
		Invoke("DestroyNow", timeOut);
	}

	public virtual void DestroyNow()
	{
		if (detachChildren)
		{
			transform.DetachChildren();
		}
		UnityEngine.Object.DestroyObject(gameObject);
	}
}
