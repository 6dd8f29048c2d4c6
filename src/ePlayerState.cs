/*
 * Player states 0 to 5, with the same names and numbers as eBotState.
 */
using System;

[Serializable]
public enum ePlayerState
{
	undefined = 0,
	idle = 1,
	run = 2,
	shoot = 3,
	jump = 4,
	freeze = 5
}
