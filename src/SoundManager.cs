/*
 * Tracks a static music state and plays one-shot sound effects. SoundStateToInt and SetState
 * convert the state to and from 0–3 so it can be held as an integer. CreateSound spawns a
 * temporary object for each clip, and that object is destroyed after playback. SetGlobalVolume
 * stores a volume from 0 to 100 and applies it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class SoundManager : MonoBehaviour
{
	public static SoundState soundState = SoundState.background;
	public static string createSoundPrefix = "sound_";
	
	
	
	/// <summary>
	/// Inverse of SetState: SetState(SoundStateToInt()) restores the same state for each of the
	/// four states named here.
	/// </summary>
	public static int SoundStateToInt()
	{
		int returnValue;
		switch(soundState)
		{
			case SoundState.combat:
				returnValue = 1;
				break;
				
			case SoundState.chestPuzzle:
				returnValue = 2;
				break;

			case SoundState.ballPuzzle:
				returnValue = 3;
				break;

			default:
				returnValue = 0;
				break;
		}
		return returnValue;
	}
	
	public static string SoundStateToString()
	{
		string returnValue = "undefined";
		switch(soundState)
		{
			case SoundState.background:
				returnValue = "background";
				break;
			
			case SoundState.combat:
				returnValue = "combat";
				break;
				
			case SoundState.chestPuzzle:
				returnValue = "chestPuzzle";
				break;

			case SoundState.ballPuzzle:
				returnValue = "ballPuzzle";
				break;
		}
		return returnValue;
	}
	
	public static void SetState( int iValue )
	{
		switch(iValue)
		{
			case 1 :
				soundState = SoundState.combat;
				break;
				
			case 2 :
				soundState = SoundState.chestPuzzle;
				break;

			case 3 :
				soundState = SoundState.ballPuzzle;
				break;

			// Any value other than 1, 2 or 3, including 0 and negative numbers, selects
			// background.
			default:
				soundState = SoundState.background;
				break;
		}
	}
	

	public static void CreateSound( AudioClip aclip, Vector3 pos, bool multiPlay )
	{
		CreateSound(aclip, 0.1f, 1, pos, multiPlay);
	}
	
	public static void CreateSound( AudioClip aclip, float rolloff, float volume, Vector3 pos, bool multiPlay )
	{
		// With multiPlay false, a root object already named sound_<clip>, with or without
		// "(clone)", stops a second copy from starting. The leading "/" limits Find to root
		// objects.
		if( multiPlay == false )
			if( GameObject.Find("/" + createSoundPrefix + aclip.name) != null || GameObject.Find("/" + createSoundPrefix + aclip.name + "(clone)") != null )
				return;
				
		GameObject soundGO = new GameObject();
		soundGO.transform.position = pos;
		soundGO.name = createSoundPrefix + aclip.name;
		soundGO.AddComponent("AudioSource");
		soundGO.audio.clip = aclip;
		soundGO.audio.rolloffFactor = rolloff;
		soundGO.audio.volume = volume;
		soundGO.audio.Play();
		// Removed half a second after the clip's length, so the whole clip plays before the object
		// goes.
		UnityEngine.Object.Destroy( soundGO, soundGO.audio.clip.length+0.5f );
		
	}
	public static void SetGlobalVolume( int newVolume )
	{
		newVolume = Mathf.Clamp(newVolume, 0, 100);
		Global.volume = newVolume;
		foreach( AudioListener a in UnityEngine.Object.FindObjectsOfType(typeof(AudioListener)) )
		{
			// AudioListener.volume is static, so each pass sets the same value; for example, 75
			// becomes 0.75.
			AudioListener.volume = newVolume*0.01F;
		}
	}
}
