/*
 * Static random helpers over one shared System.Random; each Range swaps reversed bounds, then
 * scales a NextDouble value into them.
 */
using System;
using UnityEngine;
using Random = System.Random;

[System.Serializable]
public class RandomInt : MonoBehaviour
{
	private static Random rnd = new Random();
	
	public static void Init()
	{
		if( rnd == null )
			rnd = new Random();
	}
	
	public static int Range( int start, int end )
	{
		int temp = 0;
		if( start > end )
		  {
			temp = start;
			start = end;
			end = temp;
		  }
		float x = (float)rnd.NextDouble();
		// Both integer ends are inclusive: Range(1, 6) floors 6·x to 0…5, then adds 1, giving 1 to
		// 6.
		return (int)(start + Mathf.Floor((end - start + 1) * x));
	}
	
	
	public static float Range( float start, float end )
	{
		float temp = 0f;
		if( start > end )
		  {
			temp = start;
			start = end;
			end = temp;
		  }
		float x = (float)rnd.NextDouble();
		return start + (end - start) * x;
	}
}
