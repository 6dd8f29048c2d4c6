/*
 * Each frame turns this object around Y only, toward Global.football, at most rotateSpeed degrees
 * per second through Util.YSmoothRotate; with no ball it does nothing.
 */
using UnityEngine;

[System.Serializable]
public class YLookAtBall : MonoBehaviour
{
    public float rotateSpeed;
    
    public YLookAtBall()
    {
        rotateSpeed = 360.0f;
    }
    
	// Update is called once per frame
	public void Update ()	
	{
		if(Global.football)
		{
			var dir = Global.football.position - transform.position;
			
			// rotate hull
			var targetRotation = Quaternion.LookRotation(dir);
			Util.YSmoothRotate(rotateSpeed, transform, targetRotation.eulerAngles.y);
		}
	}
}
