/*
 * Match statistics kept as static fields shared by all scripts. OnGoal in Referee increments the
 * goals and pushes goalStats, and Restart clears everything through ResetStats.
 */
using UnityEngine;

[System.Serializable]
public class Statistic : MonoBehaviour
{
	public static int teamAballContacts = 0;
	public static int teamBballContacts = 0;
	public static int goalsA = 0;
	public static int goalsB = 0;
	public static float ballPosATime = 0.0f;
	public static float ballPosBTime = 0.0f;
	public static UnityScript.Lang.Array goalStats = new UnityScript.Lang.Array();
	
	// trigger in referee
	public static void ResetStats()
	{
		teamAballContacts = 0;
		teamBballContacts = 0;
		goalsA = 0;
		goalsB = 0;
		ballPosATime = 0.0f;
		ballPosBTime = 0.0f;
		goalStats.Clear();
	}
}
