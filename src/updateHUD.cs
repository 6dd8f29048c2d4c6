/*
 * Shows the local player's fitness as a bar whose height tracks Global.playerFitness, and shows
 * the bar only while that player is on team A or B. On a dedicated server the HUD object is
 * removed at startup.
 */
using System;
using UnityEngine;

[Serializable]
public class updateHUD : MonoBehaviour
{
    private GUITexture fitnessBar;
    /// <summary>
    /// Starts at -1 so the first Update resizes the bar, unless Global.playerFitness is also -1.
    /// </summary>
    private float fitnessValue = -1;
    private bool fitnessHudActive = false;
    private Transform fitnessHud;
    private Transform fitnessHudBG;

    public void Start()
    {
        if (MasterServer.dedicatedServer)
            DestroyImmediate(this.gameObject);
        else
        {
            fitnessHud = transform.Find("fitnessBar");
            fitnessHudBG = transform.Find("fitnessBarBack");
            fitnessBar = fitnessHud.GetComponent(typeof(GUITexture)) as GUITexture;
            fitnessHud.gameObject.active = false;
            fitnessHudBG.gameObject.active = false;
        }
    }

    public void Update()
    {
        if (fitnessValue != Global.playerFitness)
        {
            fitnessValue = Global.playerFitness;
            SetPercent(fitnessBar, fitnessValue);
        }
        // Visibility changes only when the team switches, tracked by fitnessHudActive, instead of
        // being set every frame.
        if (Global.myPlayer != null)
            if (Global.myPlayer.team == eTeamID.spectator || Global.myPlayer.team == eTeamID.noTeam)
                if (fitnessHudActive)
                {
                    fitnessHudActive = false;
                    fitnessHud.gameObject.active = false;
                    fitnessHudBG.gameObject.active = false;
                    return;
                }
        if (Global.myPlayer != null)
            if (Global.myPlayer.team == eTeamID.teamA || Global.myPlayer.team == eTeamID.teamB)
                if (!fitnessHudActive)
                {
                    fitnessHudActive = true;
                    fitnessHud.gameObject.active = true;
                    fitnessHudBG.gameObject.active = true;
                }
    }

    public void SetPercent(GUITexture gui, float percent)
    {
        if (percent < 0)
            percent = 0;
        // Percent maps to 0..200 pixels of height, so 50 gives 100. Negative values are clamped to
        // 0; values above 100 are not clamped.
        int newSize = (int)(200 * percent * 0.01f);
        Rect rect = gui.pixelInset;
        rect.height = newSize;
        gui.pixelInset = rect;
    }
}
