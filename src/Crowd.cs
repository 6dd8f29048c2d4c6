/*
 * Drives the stadium atmosphere. Each frame, the crowd loop's volume follows how far the ball is
 * from the centre line. A change in the total goal count plays the goal sound and speeds up photo
 * flashes for a while, and flashes spawn at random spots around the field on a randomized timer.
 */
using System;
using UnityEngine;

[Serializable]
public class Crowd : MonoBehaviour
{
    public float crowdMinVolume = 0.2f;
    public float crowdMaxVolume = 0.8f;
    public AudioClip goalClip;
    public GameObject photoFlash;
    public float flashesIntervall = 1.0f;
    public float flashesIntervallOnGoal = 0.1f;
    public float flashOnGoalDur = 2.0f;
    private float nextFlashTime = 0.0f;
    private float onGoalFlashTime = 0.0f;
    private float halfFieldWidth = 25.0f;
    private int lastGoalCount = 0;
    private Vector3 spawnPos;

    public void Start()
    {
    }

    public void Update()
    {
        if (!Global.football)
            return;
        // Uses the absolute x of the ball: volume rises linearly from crowdMinVolume at the centre
        // toward crowdMaxVolume near halfFieldWidth and drops to the minimum at or beyond it.
        // Example: x = 12.5 gives 0.5 × 0.6 + 0.2 = 0.5.
        float ballDistToCenter = Global.football.position.x;
        if (ballDistToCenter < 0)
            ballDistToCenter *= -1;
        if (ballDistToCenter < halfFieldWidth)
            audio.volume = ballDistToCenter / halfFieldWidth * (crowdMaxVolume - crowdMinVolume) + crowdMinVolume;
        else
            audio.volume = crowdMinVolume;
        // play goal sound and trigger flash intervall for a few seconds
        if (lastGoalCount != Statistic.goalsA + Statistic.goalsB)
        {
            // Any change in the combined score, including a drop, counts as a goal and opens a
            // flashOnGoalDur window of fast flashes.
            lastGoalCount = Statistic.goalsA + Statistic.goalsB;
            onGoalFlashTime = Time.time + flashOnGoalDur;
            // for 3rd person mode sound
            SoundManager.CreateSound(goalClip, 0, 0.15f, Vector3.zero, true);
        }
        // spawn Flash Photos around field
        if (Time.time > nextFlashTime)
        {
            // Height both lifts the flash and pushes it outward, further behind the back or beyond
            // either side.
            int height = RandomInt.Range(2, 5);
            float wait = 0.0f;
            int spawnBranch = RandomInt.Range(1, 3);
            spawnPos.y = height;
            if (spawnBranch == 1) // spawn at field back
            {
                spawnPos.x = RandomInt.Range(-25f, 25f);
                spawnPos.z = 22 + height;
            }
            else if (spawnBranch == 2) // spawn at left field side
            {
                spawnPos.x = -31 - height;
                spawnPos.z = RandomInt.Range(-20f, 20f);
            }
            else // spawn at right field side
            {
                spawnPos.x = 31 + height;
                spawnPos.z = RandomInt.Range(-20f, 20f);
            }
            // The next flash comes after 50% to 150% of the current interval, using the short goal
            // interval while the goal window is open.
            if (Time.time < onGoalFlashTime)
                wait = RandomInt.Range(flashesIntervallOnGoal * 0.5f, flashesIntervallOnGoal * 1.5f);
            else
                wait = RandomInt.Range(flashesIntervall * 0.5f, flashesIntervall * 1.5f);
            Instantiate(photoFlash, spawnPos, Quaternion.identity);
            nextFlashTime = Time.time + wait;
        }
    }
}
