/*
 * Bot states numbered 0 to 5, with undefined as the 0 value.
 */
using System;

[Serializable]
public enum eBotState
{
	undefined = 0,
	idle = 1,
	run = 2,
	shoot = 3,
	jump = 4,
	freeze = 5
}
