/*
 * Prepares a loaded level by initializing the sine table, resetting statistics, applying the
 * global volume and caching the crosshair transform.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelManager : MonoBehaviour
{
    public void Awake()
    {
        FastSinTable.Init();
        Statistic.ResetStats();
        SoundManager.SetGlobalVolume(Global.volume);
        Global.cursor = GameObject.Find("/_Crosshair").transform;
    }
}
