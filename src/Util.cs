/*
 * Static math and hierarchy helpers for other scripts, such as YLookAtBall, which calls
 * YSmoothRotate each frame to turn toward the ball in bounded yaw steps.
 */
using UnityEngine;

[System.Serializable]
public class Util : MonoBehaviour
{
	public static void InitFastSin()
	{
		FastSinTable.Init();
	}
	
	/// <summary>
	/// True when a and b differ by at most t. Example: (5, 3, 2) gives a difference of 2, so true.
	/// </summary>
	public static bool IsQuite( float a,  float b,  float t)
	{
		float c = a - b;		
		if(c < 0) c *= -1;
		
		return c > t? false : true;
	}
	
	public static bool YSmoothRotate( float deltaAngle,  Transform target,  float wannabeAngle)
	{
		float diff = target.eulerAngles.y - wannabeAngle;
		if(diff < 1 && diff > -1) return false;
			
		float angleNow = target.eulerAngles.y;
		float angleDiff = target.eulerAngles.y - wannabeAngle;
		float step = deltaAngle * Time.deltaTime;
		bool rotateLeft = true;
		
		// Chooses the shorter way round. Example: at 90 with a target of 30, angleDiff is 60, so
		// the angle decreases by the frame step, clamped to 60.
		if( ( -360 < angleDiff && angleDiff < -180 ) || (0 <= angleDiff && angleDiff <= 180) )
			rotateLeft = false;				
		
		if(angleDiff < 0) angleDiff *= -1;
		if(angleDiff < step) step = angleDiff;
		
		if(rotateLeft) angleNow += step; else angleNow -= step;
		
		if(angleNow >= 360) angleNow -= 360; else 
		if(angleNow < 0)angleNow += 360;
				
		target.eulerAngles = new Vector3(target.eulerAngles.x, angleNow, target.eulerAngles.z);
		return true;
	}
	
	public static Vector3 GetPointOfIntersection2D( Vector3 a1,  Vector3 a2,  Vector3 b1,  Vector3 b2)
	{
		// Stecke 1
		float sa = (a2.z - a1.z) / (a2.x - a1.x + 0.01f);
		// The 0.01 offset keeps each slope finite when a line's two x values are equal.
		float sb = (b2.z - b1.z) / (b2.x - b1.x + 0.01f);
		float oa = a1.z - a1.x * sa;
		float ob = b1.z - b1.x * sb;
		
		// Parallel or identical lines return Vector3.zero; otherwise x solves sa*x + oa = sb*x +
		// ob.
		if(sa == sb && oa == ob) return Vector3.zero;
		else
		if(sa == sb && oa != ob) return Vector3.zero;

		Vector3 pt = new Vector3();
		pt.x = (oa - ob) / (sb - sa);
		pt.y = 0;
		pt.z = sa * pt.x + oa;
		return pt;
	}
	
	public static Transform FindChildNode(Transform t, string s)
	{
		Transform child = t.Find(s);
		if(child) return child;
		
		// Searches depth first and returns the first match or null.
		foreach(Transform c in t)
		{
			child = FindChildNode(c, s);
			
			if(child) return child;
		}
		
		return null;
	}
}
