/*
 * Four blob animations numbered 1 to 4; no member has value 0.
 */
using System;

[Serializable]
public enum eBlobAni
{
	idle = 1,
	jump = 2,
	run = 3,
	shoot = 4
}
