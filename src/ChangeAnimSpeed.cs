/*
 * At Start sets the named clip's playback speed, then destroys this component.
 */
using UnityEngine;

[System.Serializable]
public class ChangeAnimSpeed : MonoBehaviour
{
	public string clipname;
	public float newSpeed;
  	
	public ChangeAnimSpeed()
	{
		newSpeed = 2.0f;
	}
		
	// Use this for initialization
	public void Start()
	{
		animation[clipname].speed = newSpeed;
		Destroy(this);
	}
}
