/*
 * Six wave forms, numbered 0 to 5 from sinus to noise.
 */
using System;

[Serializable]
public enum WaveForm
{
	sinus = 0,
	triangle = 1,
	square = 2,
	sawtooth = 3,
	inverseSawtooth = 4,
	noise = 5
}
