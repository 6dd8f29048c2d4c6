/*
 * Drives one networked player blob: the owner simulates it and streams rotation, position,
 * animation, arrow heading, trail state and velocity through OnSerializeNetworkView, while other
 * peers buffer those snapshots and, in LateUpdate, either interpolate a fixed delay into the past
 * or, when the newest snapshot is already older than that delay, extrapolate briefly along the
 * sent velocity. OnNetworkInstantiate sets up owner or remote mode and starts a two-second timer
 * that destroys the blob unless a SetTeamNameAndPos RPC arrives first, and OnPlayerConnected sends
 * that RPC to peers who join later. The server also restores ball collision after a shot and logs
 * unusually high average run speeds.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class BlobNetCode : MonoBehaviour
{
    public GameObject nameDisplayPrefab;
    public Material shadowWithArrowMat;
    public Material blobTeamBMat;
    public Material trailTeamBMat;
    public GameObject confetti;
    public AudioClip[] jumpSounds;
    private Material blobTeamAMat;
    private Material trailTeamAMat;
    private bool jumpFlag = false;
    private Transform arrow;
    private BlobControl blobControl;
    private BlobAni aniScript;
    /// <summary>
    /// Snapshots received from the owner, newest at index 0; each new packet shifts older ones
    /// toward the end and the oldest of the 20 drops off.
    /// </summary>
    private BlobNetworkState[] bufferedState = new BlobNetworkState[20];
    /// <summary>
    /// How many entries of bufferedState hold received data, capped at its length; interpolation
    /// only walks this many.
    /// </summary>
    private int networkStatesCount = 0;
    /// <summary>
    /// Seconds spent extrapolating since the newest snapshot's position last changed; once this
    /// reaches maxExpolDur, extrapolation stops moving the blob.
    /// </summary>
    private float extraPolTime = 0.0f;
    private float extraPolMultiplier = 1.0f;
    /// <summary>
    /// Scale used for the extrapolated step on a frame where a new snapshot also changed rotation,
    /// so a turn moves the blob far less than the full velocity would.
    /// </summary>
    private float extraPolTurningMultiplier = 0.1f;
    /// <summary>
    /// Position that extrapolation last started from; a mismatch with bufferedState[0] marks a
    /// fresh packet.
    /// </summary>
    private Vector3 extraPolPos = new Vector3();
    private Vector3 lastVelocity = new Vector3();
    /// <summary>
    /// Local Network.time when the last snapshot arrived, not the sender's timestamp; time elapsed
    /// since then scales lastVelocity.
    /// </summary>
    private double lastNetUpdateTime = 0.0;
    private float maxExpolDur = 0.2f;
    private TrailRenderer trail;
    private Transform nameDisplay;
    private TextMesh nameDisplayText;
    private Transform colliderAsChild;
    private CapsuleCollider colliderAsChildCollider;
    private CharacterController charCon;
    /// <summary>
    /// Running totals for the server's speed check: distance and time accumulate from the first
    /// frame and are never reset, so the logged speed is an average over the blob's whole life.
    /// </summary>
    private float runDistance = 0.0f;
    private Vector3 lastFramePos;
    private float runTime = 0.0f;
    private float speedHackCheckIntervall = 20;
    private float nextSpeedHackCheckTime = 0.0f;
    private float maxAvgSpeed = 9.5f;
    private bool isAvoidingCollisionPostShot = false;
    /// <summary>
    /// Squared distance, about 2.45 units, that the blob must put between itself and the ball
    /// before ball collision is restored after a shot.
    /// </summary>
    private float sqrDistAvoidCol = 6.0f;
    /// <summary>
    /// Set on network instantiation and cleared by SetTeamNameAndPos; if it is still set after two
    /// seconds, KillIfZombie destroys the blob.
    /// </summary>
    private bool isZombieFlag = false;

    public void Start()
    {
        // Fills every slot with an empty state so LateUpdate can read bufferedState[0] before any
        // snapshot has arrived.
        for (int i = 0; i < bufferedState.Length; i++)
            bufferedState[i] = new BlobNetworkState();
    }

    public void OnNetworkInstantiate(NetworkMessageInfo msg)
    {
        blobControl = GetComponent(typeof (BlobControl)) as BlobControl;
        aniScript = GetComponent(typeof (BlobAni)) as BlobAni;
        charCon = GetComponent(typeof (CharacterController)) as CharacterController;
        trail = GetComponentInChildren(typeof (TrailRenderer)) as TrailRenderer;
        SkinnedMeshRenderer mesh = GetComponentInChildren(typeof (SkinnedMeshRenderer)) as SkinnedMeshRenderer;
        // The prefab's own materials count as team A, so they can be restored when team A is set.
        blobTeamAMat = mesh.material;
        trailTeamAMat = trail.renderer.material;
        arrow = transform.Find("shadowPlane");
        // add name for guis
        GameObject nameDisplayPFB = (GameObject)Instantiate(nameDisplayPrefab, transform.position, Quaternion.identity);
        nameDisplayText = nameDisplayPFB.GetComponentInChildren(typeof (TextMesh)) as TextMesh;
        nameDisplay = nameDisplayPFB.transform;
        nameDisplay.parent = transform;
        isZombieFlag = true;
        // Only the owner drives the blob and gets the arrow shadow and the camera; on other peers
        // the CharacterController is replaced by a plain capsule of the same size, which
        // LateUpdate moves along the extrapolated path.
        if (this.networkView.isMine)
        {
            blobControl.enabled = true;
            arrow.renderer.material = shadowWithArrowMat;
            // set target of cam to blob
            CamFollow cf = (CamFollow)GameObject.Find("_MainCamera").transform.GetComponent("CamFollow");
            cf.target = transform;
        }
        else
        {
            blobControl.enabled = false;
            GameObject colliderObject = new GameObject();
            colliderObject.name = "collider";
            colliderAsChildCollider = colliderObject.AddComponent(typeof (CapsuleCollider)) as CapsuleCollider;
            colliderAsChildCollider.radius = charCon.radius;
            colliderAsChildCollider.height = charCon.height;
            colliderAsChildCollider.center = charCon.center;
            colliderObject.transform.parent = transform;
            colliderAsChild = colliderObject.transform;
            // remove blob collider in favor of the child collider
            Destroy(charCon);
        }
        // Seeds the speed check so the first frame's movement is measured from the spawn point.
        lastFramePos = transform.position;
        Invoke("KillIfZombie", 2.0f);
    }

    public void KillIfZombie()
    {
        if (isZombieFlag)
        {
            Debug.Log("killing zombie at " + Time.time);
            Destroy(gameObject);
        }
    }

    [RPC]
    public void NotifyZombieSpawner()
    {
        Debug.Log("You spawned a zombie at " + Time.time);
    }

    public IEnumerator OnPlayerConnected(NetworkPlayer player)
    {
        // Waits until the player list is built before searching it.
        yield return Global.initPlayersDone;
        for (int i = 0; i < Global.playersArray.length; i++)
        {
            cPlayer cp = Global.playersArray[i] as cPlayer;
            // Only the human player who owns this blob gets its transform stored and its team,
            // name and position sent, and the RPC goes only to the peer that just connected.
            if (!cp.isBot && cp.netPlayer == this.networkView.owner)
            {
                cp.transform = transform;
                networkView.RPC("SetTeamNameAndPos", player, Convert.ToInt32(cp.team), cp.name, transform.position);
            }
        }
        yield return false;
    }

    [RPC]
    public void SetTeamNameAndPos(int team, string strName, Vector3 pos)
    {
        // Receiving this RPC marks the blob as real, so KillIfZombie will not remove it.
        isZombieFlag = false;
        if (Network.isServer)
        {
            for (int i = 0; i < Global.playersArray.length; i++)
            {
                cPlayer cp = Global.playersArray[i] as cPlayer;
                if (!cp.isBot && cp.netPlayer == this.networkView.owner)
                    cp.transform = transform;
            }
        }
        SkinnedMeshRenderer mesh = GetComponentInChildren(typeof (SkinnedMeshRenderer)) as SkinnedMeshRenderer;
        // Team B takes the B materials, team A the A ones; any other value disables control and
        // turns the figure 180 degrees.
        if (team == (int)eTeamID.teamB)
        {
            mesh.material = blobTeamBMat;
            trail.renderer.material = trailTeamBMat;
            if (this.networkView.isMine)
                blobControl.enabled = true;
        }
        else if (team == (int)eTeamID.teamA)
        {
            mesh.material = blobTeamAMat;
            trail.renderer.material = trailTeamAMat;
            if (this.networkView.isMine)
                blobControl.enabled = true;
        }
        else
        {
            if (this.networkView.isMine)
                blobControl.enabled = false;
            Quaternion rot = transform.rotation;
            rot.eulerAngles = new Vector3(0, 180, 0);
            transform.rotation = rot;
        }
        // rec start
        if (Global.recordDemo)
            Global.demoBuffer = Global.demoBuffer + "d" + Global.demoFileLimiter1 + name + ";";
        // rec end
        name = strName;
        // The label and the object name now both hold strName; the demo entry written just before
        // still used the previous object name.
        nameDisplayText.text = strName;
        transform.position = pos;
    }

    public void LateUpdate()
    {
        if (!this.networkView.isMine)
        {
            double currTime = Network.time;
            // Global.interpolation is in milliseconds; for example, 100 puts the render time 0.1 s
            // behind Network.time.
            double interpolationBackTime = currTime - Global.interpolation * 0.001f;
            // Interpolate when the newest snapshot is newer than that render time; otherwise no
            // pair of snapshots brackets it and the blob is extrapolated.
            if (bufferedState[0].timestamp > interpolationBackTime)
            {
                // Walks from newest to oldest to find the first snapshot at or before the render
                // time; its newer neighbour becomes rhs. Example: render time 9.9 with timestamps
                // 10.0, 9.95, 9.88 stops at i = 2, so lhs is 9.88, rhs is 9.95 and lerpT = 0.02 /
                // 0.07 ≈ 0.29.
                for (int i = 0; i < networkStatesCount; i++)
                {
                    // If no snapshot is old enough, the oldest counted one is used; Lerp and Slerp
                    // clamp lerpT to 0..1, so the blob holds that snapshot's pose.
                    if (bufferedState[i].timestamp <= interpolationBackTime || i == networkStatesCount - 1)
                    {
                        BlobNetworkState rhs = bufferedState[Mathf.Max(i - 1,0)];
                        BlobNetworkState lhs = bufferedState[i];
                        double diffStampsA2B = rhs.timestamp - lhs.timestamp;
                        float lerpT = 0.0f;
                        // Guards the division when both ends are the same snapshot, which leaves
                        // lerpT at 0.
                        if (diffStampsA2B > 0.0001f)
                            lerpT = (float)((interpolationBackTime - lhs.timestamp) / diffStampsA2B);
                        Vector3 posLerp = Vector3.Lerp(lhs.pos, rhs.pos, lerpT);
                        Quaternion rotLerp = Quaternion.Slerp(lhs.rot, rhs.rot, lerpT);
                        transform.position = posLerp;
                        transform.rotation = rotLerp;
                        break;
                    }
                }
            } 
            else
            {
                // extrapolation
                float t = extraPolMultiplier;
                // A position that differs from the last extrapolation start means a new snapshot
                // arrived: the timer restarts and, if the rotation also changed, the blob snaps to
                // it and this frame uses the smaller turning multiplier.
                if (extraPolPos != bufferedState[0].pos)
                {
                    extraPolTime = 0.0f;
                    extraPolPos = bufferedState[0].pos;
                    if (transform.rotation != bufferedState[0].rot)
                    {
                        transform.rotation = bufferedState[0].rot;
                        t = extraPolTurningMultiplier;
                    }
                }
                extraPolTime += Time.deltaTime;
                // Past maxExpolDur the blob stays where the last extrapolation left it. Example:
                // velocity (5,0,0), multiplier 1 and 0.1 s since the last packet place it 0.5
                // units ahead on x.
                if (extraPolTime < maxExpolDur)
                {
                    transform.position = bufferedState[0].pos + lastVelocity * t * (float)(Network.time - lastNetUpdateTime);
                }
            }
            // undo the influence in arrow movement of extra/inte to hide stutter using a static y = 0.1f;
            float newArrowPos = 0.1f;
            Vector3 vec = arrow.position;
            vec.y = newArrowPos;
            arrow.position = vec;
        }
        Vector3 curPos = transform.position;
        // Only remote copies have the child collider; it follows the newest snapshot plus velocity
        // for at most maxExpolDur, so it sits near the latest reported position rather than at the
        // delayed one drawn on screen.
        if (colliderAsChild)
            colliderAsChild.position = bufferedState[0].pos + lastVelocity * Mathf.Min((float)(Network.time - lastNetUpdateTime), maxExpolDur);
        // do jump sounds
        if (!jumpFlag && curPos.y > 0.5f)
        {
            jumpFlag = true;
            int soundIndex = RandomInt.Range(0, jumpSounds.Length - 1);
            audio.clip = jumpSounds[soundIndex];
            audio.Play();
        }
        else if (jumpFlag && curPos.y < 0.5f)
        {
            jumpFlag = false;
        }
        if (Global.displayNames)
        {
            // Resets the world rotation each frame so the parented label does not turn with the
            // blob; hidden names are moved far below the field rather than disabled.
            nameDisplay.rotation = Quaternion.identity;
            float yPos = 0.025f;
            Vector3 vec = nameDisplay.position;
            vec.y = yPos;
            nameDisplay.position = vec;
        }
        else
        {
            float hideYPos = -1000f;
            Vector3 vec = nameDisplay.position;
            vec.y = hideYPos;
            nameDisplay.position = vec;
        }
        if (Network.isServer)
        {
            // speedhack
            float sqrDistToFoot = (curPos - Global.football.position).sqrMagnitude;
            // After IgnoreBallCollision, collision with the ball returns once the blob is farther
            // from it than sqrDistAvoidCol.
            if (isAvoidingCollisionPostShot && sqrDistToFoot > sqrDistAvoidCol)
            {
                BallCollisionReactivation();
                Debug.DrawLine(curPos, Global.football.position, Color.red);
            }
            // Frames without movement add neither distance nor time, so standing still does not
            // lower the average.
            if (lastFramePos != curPos)
            {
                float posDelta = (curPos - lastFramePos).magnitude;
                // jump => 2.0f
                if (posDelta < 2.0f)
                {
                    // Moves of 2 units or more in one frame are left out of the average.
                    runDistance += posDelta;
                    runTime += Time.deltaTime;
                    // nextSpeedHackCheckTime starts at 0, so the first check happens on the first
                    // counted frame and later ones after every 20 seconds of counted run time.
                    // Example: 200 units over 20 s gives 10, which is above maxAvgSpeed 9.5 and is
                    // logged.
                    if (runTime > nextSpeedHackCheckTime)
                    {
                        float curSpeed = runDistance / runTime;
                        if (curSpeed > maxAvgSpeed)
                            Debug.Log("### HIGH AVG. SPEED ### playername: " + transform.name + " - avgspeed: " + curSpeed);
                        nextSpeedHackCheckTime = runTime + speedHackCheckIntervall;
                    }
                }
                // Updated even after a large move, so the next delta is measured from the new
                // position.
                lastFramePos = curPos;
            }
        }
    }

    // confetti on goal :)
    [RPC]
    public void CreateOnGoalConfetti()
    {
        // Spawns two units above the blob and is parented to it so it travels along; it is
        // destroyed after 8 seconds.
        GameObject confy = (GameObject)Instantiate(confetti, transform.position + Vector3.up * 2.0f, Quaternion.identity);
        confy.transform.parent = transform;
        Destroy(confy, 8);
    }

    public void IgnoreBallCollision()
    {
        // Uses the collider on the blob itself when one exists, otherwise the child capsule that
        // remote copies get; BallCollisionReactivation picks the same one to undo this.
        if (collider)
            Physics.IgnoreCollision(Global.football.collider, collider);
        else
            Physics.IgnoreCollision(Global.football.collider, colliderAsChildCollider);
        isAvoidingCollisionPostShot = true;
    }

    public void BallCollisionReactivation()
    {
        if (collider)
            Physics.IgnoreCollision(Global.football.collider, collider, false);
        else
            Physics.IgnoreCollision(Global.football.collider, colliderAsChildCollider, false);
        isAvoidingCollisionPostShot = false;
    }

    public void ResetNextInterpolation()
    {
    }

    public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        // Send data to server
        if (stream.isWriting)
        {
            // The write order must match the read branch field for field: rotation, position,
            // animation, arrow yaw, trail flag, velocity. The arrow yaw is written only when an
            // arrow exists, so both ends must agree on that.
            Quaternion rot = transform.rotation;
            stream.Serialize(ref rot);
            Vector3 pos = transform.position;
            stream.Serialize(ref pos);
            int ani = (int)aniScript.curAni;
            stream.Serialize(ref ani);
            if (arrow)
            {
                float newArrowRot = arrow.rotation.eulerAngles.y;
                stream.Serialize(ref newArrowRot);
            }
            bool trailFlag = trail.enabled;
            stream.Serialize(ref trailFlag);
            // for extrapolation
            Vector3 velocity = Vector3.zero;
            // Copies without a CharacterController send zero velocity.
            if (charCon)
                velocity = charCon.velocity;
            stream.Serialize(ref velocity);
        }
        else
        {
            Quaternion rot = Quaternion.identity;
            stream.Serialize(ref rot);
            Vector3 pos = Vector3.zero;
            stream.Serialize(ref pos);
            // Shifts every snapshot one slot older, dropping the last, and stores the new one at
            // index 0 with the sender's timestamp, which interpolation compares against
            // Network.time.
            for (int i = bufferedState.Length - 1; i >= 1; i--)
                bufferedState[i] = bufferedState[i - 1];
            BlobNetworkState state = new BlobNetworkState();
            state.timestamp = info.timestamp;
            state.pos = pos;
            state.rot = rot;
            bufferedState[0] = state;
            // Grows by one per packet until it equals the buffer length of 20.
            networkStatesCount = Mathf.Min(networkStatesCount + 1, bufferedState.Length);
            // for debugging
            for (int i = 0; i < networkStatesCount - 1; i++)
                if (bufferedState[i].timestamp < bufferedState[i + 1].timestamp)
                    Debug.Log("State inconsistent");
            int ani = 0;
            stream.Serialize(ref ani);
            aniScript.curAni = (eBlobAni)ani;
            if (arrow)
            {
                float newArrowRot = 0.0f;
                stream.Serialize(ref newArrowRot);
                // Only the arrow's yaw is replaced; its other angles keep their current values.
                Quaternion arrowRot = arrow.rotation;
                Vector3 euler = arrowRot.eulerAngles;
                euler.y = newArrowRot;
                arrowRot.eulerAngles = euler;
                arrow.rotation = arrowRot;
            }
            bool trailFlag = false;
            stream.Serialize(ref trailFlag);
            trail.enabled = trailFlag;
            // for extrapolation
            Vector3 velocity = Vector3.zero;
            stream.Serialize(ref velocity);
            // lastNetUpdateTime takes the local receive time, so extrapolation measures from
            // arrival rather than from info.timestamp.
            lastVelocity = velocity;
            lastNetUpdateTime = Network.time;
        }
    }
}
