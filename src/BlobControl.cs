using System;
using UnityEngine;

/// <summary>
/// The local player's control of his own figure: W/A/S/D run, shift sprints on fitness, space
/// jumps, the mouse moves the crosshair around the figure, and the mouse buttons shoot or lift the
/// ball toward it once the ball is in reach. BlobNetCode enables it for the own figure in a team.
/// </summary>
[Serializable]
public class BlobControl : MonoBehaviour
{
	//move
	public float speed = 8;
	public float rotateSpeed = 720;
	public float jumpSpeed = 1.8f;
	public float jumpHeight = 2.5f;

	//sprint and fitness
	public float sprintMultiplier = 1.33f;
	public float sprintFitnessCost = 33;
	public float fitnessRecovery = 10;
	public float fitnessCoolDownDur = 1;

	//aiming and shooting
	public float mouseSpeed = 0.5f;
	public float maxCursorDist = 8;
	public float minShootForce = 200;
	public float maxShootForce = 800;
	public float shootUp = 0.1f;
	public float liftUp = 0.8f;
	public float shootIntervall = 0.33f;

	private float gravity = 9.81f;
	private CharacterController controller;
	private BlobAni aniScript;
	private TrailRenderer trail;
	private Transform arrow;
	private Vector3 cursorOffset;
	private double lastSprintTime = 0;
	private bool jumping = false;
	private float jumpProgress = 0;
	private float curJumpDist = 0;
	private double nextShootTime = 0;

	public void Start()
	{
		controller = (CharacterController)GetComponent(typeof(CharacterController));
		aniScript = (BlobAni)GetComponent(typeof(BlobAni));
		trail = (TrailRenderer)GetComponentInChildren(typeof(TrailRenderer));
		arrow = transform.Find("shadowPlane");
		// The crosshair starts half way out, in front of the figure.
		cursorOffset = transform.forward * maxCursorDist * 0.5f;
		cursorOffset.y = 0;
	}

	public void Update()
	{
		float dTime = Time.deltaTime;
		// Fitness comes back one cool-down second after the last sprint.
		if (Time.time > lastSprintTime + fitnessCoolDownDur)
			Global.playerFitness = Mathf.Min(100, Global.playerFitness + fitnessRecovery * dTime);

		// The figure stands still while the ingame menu or the chat is open, as the bots do.
		if (Global.showIngameMenu || Global.inGameChatActive)
		{
			trail.enabled = false;
			aniScript.curAni = eBlobAni.idle;
			controller.Move(Vector3.up * -gravity * dTime);
			return;
		}

		MoveCursor();

		Vector3 moveDir = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
		if (moveDir.sqrMagnitude > 1)
			moveDir = moveDir.normalized;

		// Sprinting needs fitness for this frame's cost, as with the bots.
		float curSpeed = speed;
		bool sprinting = Input.GetButton("Sprint") && moveDir != Vector3.zero && Global.playerFitness > sprintFitnessCost * dTime;
		if (sprinting)
		{
			curSpeed *= sprintMultiplier;
			Global.playerFitness -= sprintFitnessCost * dTime;
			lastSprintTime = Time.time;
		}
		trail.enabled = sprinting;

		if (moveDir != Vector3.zero)
			Util.YSmoothRotate(rotateSpeed, transform, Quaternion.LookRotation(moveDir).eulerAngles.y);

		if (!jumping && Input.GetButtonDown("Jump") && controller.isGrounded)
			jumping = true;

		Vector3 motion = moveDir * curSpeed * dTime;
		if (jumping)
		{
			// The same arc as BotAI's jump: progress 0..1 walks the sine table from 0 to 180 degrees.
			jumpProgress = Mathf.Min(1, jumpProgress + dTime * jumpSpeed);
			float jumpDist = FastSinTable.sinTable[(int)(jumpProgress * 180)] * jumpHeight;
			motion.y = jumpDist - curJumpDist;
			curJumpDist = jumpDist;
			if (jumpProgress == 1)
			{
				jumping = false;
				jumpProgress = 0;
				curJumpDist = 0;
			}
		}
		else
			motion.y = -gravity * dTime;
		controller.Move(motion);

		bool shoot = Input.GetButton("Fire1");
		bool lift = Input.GetButton("Fire2");
		// A held button shoots as soon as the ball comes into reach.
		if ((shoot || lift) && Time.time > nextShootTime && BallInReach())
			Kick(lift);

		if (jumping)
			aniScript.curAni = eBlobAni.jump;
		else if (Time.time < nextShootTime)
			aniScript.curAni = eBlobAni.shoot;
		else if (moveDir != Vector3.zero)
			aniScript.curAni = eBlobAni.run;
		else
			aniScript.curAni = eBlobAni.idle;
	}

	/// <summary>
	/// The mouse moves the crosshair around the figure, up to maxCursorDist away; the arrow
	/// points at it.
	/// </summary>
	public void MoveCursor()
	{
		cursorOffset += new Vector3(Input.GetAxis("Mouse X"), 0, Input.GetAxis("Mouse Y")) * mouseSpeed;
		if (cursorOffset.magnitude > maxCursorDist)
			cursorOffset = cursorOffset.normalized * maxCursorDist;
		if (Global.cursor)
			Global.cursor.position = new Vector3(transform.position.x + cursorOffset.x, 0.1f, transform.position.z + cursorOffset.z);
		if (arrow && cursorOffset != Vector3.zero)
			arrow.rotation = Quaternion.Euler(0, Quaternion.LookRotation(cursorOffset).eulerAngles.y, 0);
	}

	/// <summary>
	/// The reach that FootballBehaviour.KickBall checks: a header above the figure or a kick at
	/// its feet.
	/// </summary>
	public bool BallInReach()
	{
		if (!Global.football)
			return false;
		FootballBehaviour fb = (FootballBehaviour)Global.football.GetComponent(typeof(FootballBehaviour));
		Vector3 ballPos = Global.football.position;
		return (ballPos - (transform.position + Vector3.up * 2)).magnitude <= fb.headerDistToBall
			|| (ballPos - (transform.position + Vector3.up * 0.3f)).magnitude <= fb.distToBall;
	}

	/// <summary>
	/// Shoots toward the crosshair, or lifts with the right button; the farther the crosshair,
	/// the harder the shot. Aim assistance turns the shot toward the opponent's goal.
	/// </summary>
	public void Kick(bool lift)
	{
		Vector3 shootDir = cursorOffset;
		if (Global.aimhelp)
		{
			Vector3 goal = new Vector3(Global.myPlayer.team == eTeamID.teamB ? -25 : 25, 0, 0);
			shootDir = goal - Global.football.position;
		}
		shootDir.y = 0;
		shootDir = shootDir.normalized + Vector3.up * (lift ? liftUp : shootUp);
		float shootForce = minShootForce + (maxShootForce - minShootForce) * Mathf.Clamp01(cursorOffset.magnitude / maxCursorDist);

		if (Network.isServer)
			((FootballBehaviour)Global.football.GetComponent(typeof(FootballBehaviour))).ServerKickBall(shootDir.normalized, shootForce);
		else
			Global.football.networkView.RPC("KickBall", RPCMode.Server, shootDir.normalized, shootForce);

		nextShootTime = Time.time + shootIntervall;
	}
}
