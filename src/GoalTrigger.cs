/*
 * Server-side goal trigger: clients destroy it in Start. It reports the first ball entry upward
 * with its side, then ignores entries until ActivateGoalTrigger re-arms it.
 */
using System;
using UnityEngine;

[Serializable]
public class GoalTrigger : MonoBehaviour
{
	public bool isLeftGoal = true;
	private bool activated = true;

	public void Start()
	{
		if(!Network.isServer)
		{
			Destroy(gameObject);
		}
	}

	public void OnTriggerEnter(Collider col)
    {
		if(activated && Global.football && col.transform == Global.football)
		{
			SendMessageUpwards("GoalMessage", isLeftGoal);
			
			activated = false;
		}
    }

	public void ActivateGoalTrigger()
	{
		activated = true;
	}
}
