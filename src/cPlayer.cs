/*
 * Plain record of one participant: network identity, name, team, scene transform, and admin and
 * bot flags.
 */
using System;
using UnityEngine;

[Serializable]
public class cPlayer
{
	public NetworkPlayer netPlayer;

	public string name;

	public eTeamID team;

	public Transform transform;

	public bool isAdmin;

	public bool isBot;
}
