/*
 * Four sound states, numbered 0 to 3 from background to ballPuzzle.
 */
using System;

[Serializable]
public enum SoundState
{
	background = 0,
	combat = 1,
	chestPuzzle = 2,
	ballPuzzle = 3
}
