/*
 * Team IDs 0 to 3: noTeam, spectator, then teamA and teamB.
 */
using System;

[Serializable]
public enum eTeamID
{
	noTeam = 0,
	spectator = 1,
	teamA = 2,
	teamB = 3
}
