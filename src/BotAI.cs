using UnityEngine;
using System;

/// <summary>
/// Bot player: each frame it picks a move target (the ball, or a defensive spot between its own
/// goal and the ball), then jumps, shoots, runs or idles in that order of priority.
/// </summary>
[System.Serializable]
public class BotAI : MonoBehaviour {	
	//move
	public float jumpSpeed=1.8f;
	public float jumpHeight=2.5f;
	public float rotateSpeed=720;
	public float speed=8;

	//ball interaction
	public float distToBall=1.4f; // distance to ball to bot act on ball
	public float dribbleDistToBall = 1; // distance bot needs to be to show dribble animation
	public float headerDistToBall = 0.85f; // distance to ball to do a "headerkick" (perfect hit, without going over ball)
	public float dribbleForce=260;
	public float shootForce=400;
	public float shootAccurancy=0.8f; //Higher value = more shots on Goal, lower value = more miss shots
	public float headerForce=600;
	public float flankYOffset=0.8f;

	public float fitnessRecovery=10;

	//Graphics
	public Material blobTeamBMat;
    public Material trailTeamBMat;

	public GameObject nameDisplayPrefab;
	public float defenseSqrRadius = 600;
	private float goalClosenessDef=0.4f;
	private float goalClosenessOff=0.8f;
	private Transform nameDisplay;
	private TextMesh nameDisplayText;

	private eBotState botState=eBotState.idle;
	private Vector3 moveDir;
	
	//jump variables
	private float curJumpDist=0;
	private float jumpProgress=0;
	private float gravity=9.81f;
	
	//sprint and fitness
	private float sprintMultiplier=1.33f;
	private float relativeJumpSpeed=0.66f; //bots move a bit slower when jumping
	private Vector3 individualOffset=Vector3.zero; //To make them use different spots when going towards ball
	private CharacterController controller;
	private FootballBehaviour footballScript;
	private float fullForceDist=6;
	private Transform shadowPlane;
	private float curFitness=100;
	private float sprintFitnessCost=33;
	private float fitnessCoolDownDur=1;
	private double lastSprintTime=0;

	//ball interaction variables
	private double nextShootTime=0;
	private float shootIntervall=1;

	//max speed of ball were bot can interact (dribble, shoot ball)
	private float maxBallVel=9.5f;
	//Time intervall in which bot tries to dribble forward
	private float dribbleIntervall=0.15f;
	private double nextDribbleTime=0;

    private TrailRenderer trail;
	private float crossFadeTime=0.2f;    
	private string runAni="run";
	private string jumpAni="jump";
	private string shootAni="shoot";
	
	private float getPositionTimeIntervall=0.33f; //How often the bots search for other players nearest to ball
	private double getPositionTime=0f;
	private eTeamID myTeam;
	private bool isTeamA=true;
	private Vector3 goalPosition;
	//only one guy should go to the ball, the others try to cover enemy attack with shoots
	private bool iAmNearestToBall = false;
	private Transform playerNearBall;
	private float enemyNearSqrDistance = 100;
	private float shootOnGoalSqrDistance = 300;
	private double nextJumpTime=0;
	private float reactionTime=0.1f;
	
	public void Start() {
		//Some settings bc of animation problem of this character model (only seen on this model)
		trail = (TrailRenderer)GetComponentInChildren(typeof(TrailRenderer));
		controller = (CharacterController)GetComponent(typeof(CharacterController));
		shadowPlane = transform.Find("shadowPlane");
		animation[shootAni].wrapMode=WrapMode.Once;
		animation[shootAni].speed=3;
		animation[jumpAni].wrapMode=WrapMode.Once;
		animation[runAni].speed=1.5f;
		animation[runAni].wrapMode=WrapMode.Loop;


		// Difficulty 2 keeps the inspector values. Lower levels scale reaction time up, and speed
		// and accuracy down.
		switch(Global.botDifficulty) {
			case 2:
			break;
				
				
			case 1:
				reactionTime *= 1.5f; //this means he does not jump, shoot as fast as 1.0
				speed *=0.85f;
				shootAccurancy *= 0.85f;
			break;
			
			case 0:
				reactionTime *= 2.5f; //this means he does not jump, shoot as fast as 1.0
				speed *=0.7f;
				shootAccurancy *= 0.7f;
			break;
		}

		// Scales by 0.8 to 1.2 so bots of one team switch between defensive and offensive spots at
		// different ball distances.
		defenseSqrRadius *= RandomInt.Range(0.8f, 1.2f);

		// Half the player count, capped at 6. With 8 players the sideways offset ranges 0 to 4,
		// which spreads bots over more lanes in bigger games.
		var divider = Mathf.Clamp((Global.playersArray.length*0.5f), 0, 6 );
		individualOffset = new Vector3(RandomInt.Range(0f, 2f), RandomInt.Range(0f, 2f), RandomInt.Range(0f, divider));
		
		// Each bot gets its own share of the goal-to-ball line to stand on, so teammates do not
		// stack on one point.
		goalClosenessDef*=RandomInt.Range(0.6f, 1.4f);
		goalClosenessOff*=RandomInt.Range(0.6f, 1.4f);

		if(nameDisplayPrefab!=null) {
		
		GameObject display = (GameObject) Instantiate(nameDisplayPrefab, transform.position, Quaternion.identity);
		nameDisplayText = (TextMesh)display.GetComponentInChildren(typeof(TextMesh));
		nameDisplay = display.transform;
		nameDisplay.parent = transform; 
			nameDisplayText.text = transform.name;
		}
	}
	
	public void SetTeam(bool teamA)	{
		isTeamA = teamA;
		
		if(teamA) {
			myTeam = eTeamID.teamA;
			goalPosition = new Vector3(25, 0, 0);
			return;
		}
		
		myTeam = eTeamID.teamB;
		goalPosition = new Vector3(-25, 0, 0);
		SkinnedMeshRenderer meshRenderer = (SkinnedMeshRenderer) GetComponentInChildren(typeof(SkinnedMeshRenderer));
		meshRenderer.material = blobTeamBMat;
		
		//Trail
		trail = (TrailRenderer)GetComponentInChildren(typeof(TrailRenderer));
		trail.renderer.material = trailTeamBMat;
	}
	
	// Update is called once per frame
	public void Update() {
		float dTime = Time.deltaTime;
		if(Global.football!=null && footballScript==null) {
			footballScript = (FootballBehaviour)Global.football.GetComponent(typeof(FootballBehaviour)); //Get script from football
		}
		//Fitness, bot is just using his sprint t a certain amount
		if(Time.time > lastSprintTime+fitnessCoolDownDur) {
			if(curFitness<100)
				curFitness += fitnessRecovery * dTime;
			else
				curFitness=100;
		}

		Vector3 distanceToBall = new Vector3();
		Vector3 distanceToGoal = new Vector3();
		bool ballNearBot = false;
		bool jumpBall = false;
		bool withRandomForce = false;
		if(Global.football!=null) {
			distanceToBall = Global.football.position - (transform.position+transform.forward*0.25f + transform.up*0.2f);
			distanceToGoal = goalPosition-transform.position;

			// A ball moving faster than maxBallVel (9.5) cannot be kicked or dribbled, even when
			// close.
			ballNearBot = distanceToBall.sqrMagnitude < distToBall*distToBall && Global.ballVelocity.sqrMagnitude < maxBallVel*maxBallVel;

			//Find bot nearest to the ball
			if(Time.time >getPositionTime) {
				iAmNearestToBall = true;
				playerNearBall = null;
				// Starting value of 10000 squared is 100 units, so players farther than that from
				// the ball never count as nearest.
				float nearestSqrDist = 10000;
				for(int n=0; n<Global.playersArray.length; n=n+1) {
					cPlayer node = (cPlayer)Global.playersArray[n];
					if(node.transform == transform ||node.transform==null) continue;
					float distToFootball = (node.transform.position-Global.football.position).sqrMagnitude;
					// Only a closer teammate clears the flag. A closer enemy does not, so one bot
					// per team keeps chasing the ball.
					if(iAmNearestToBall && distToFootball < distanceToBall.sqrMagnitude && node.team == myTeam) {
						iAmNearestToBall = false;
					}
					if(distToFootball < nearestSqrDist) {
						nearestSqrDist = distToFootball;
						playerNearBall = node.transform;
					}
				}
				
				// The next check comes after 0.22 to 0.44 seconds at random, so the bots do not
				// all re-evaluate on the same frame.
				getPositionTime = Time.time + RandomInt.Range(getPositionTimeIntervall*0.66f, getPositionTimeIntervall*1.33f);
			}
			//jump ball
			if(distanceToBall.sqrMagnitude < 12) {
				if(Global.football.position.y>jumpHeight) {
					// This is reset every frame while the ball is near and high, so the jump fires
					// one reaction time after the ball was last in that spot.
					nextJumpTime = Time.time+reactionTime*RandomInt.Range(0.8f, 1.2f);
				}
			}
			// A nextJumpTime of 0 means no jump is pending, so it is cleared once the jump is
			// triggered.
			if(Time.time > nextJumpTime && nextJumpTime>0) {
				jumpBall = true;
				nextJumpTime=0;
			}
			// Far from goal, one shot in eight gets the extra flank lift.
			withRandomForce = distanceToGoal.sqrMagnitude > shootOnGoalSqrDistance && RandomInt.Range(0,8)==0;
		}

		//Player dribbles bc. of inactivity
		bool playerShouldDribble = Global.football!=null && (Global.football.position - transform.position).sqrMagnitude < 200f*200f;
		
		//Bots stop moving when game is paused: ingame menu or ingame chat active
		if(Global.showIngameMenu==false && Global.inGameChatActive==false && playerShouldDribble) {
			//Bot defense
			//Change bot positions to an "active defense" when enemy is far away from own goal
			if(iAmNearestToBall) {
				moveDir=distanceToBall;
			} else if((-goalPosition-Global.football.position).sqrMagnitude < defenseSqrRadius) {
				// Own goal is -goalPosition. With goalClosenessDef 0.4 the spot lies 40% of the
				// way from own goal to the ball, before individualOffset and per-bot scaling.
				moveDir=-goalPosition + ((Global.football.position+goalPosition)*goalClosenessDef)+individualOffset - transform.position;
				moveDir.y=0;
			} else {
				moveDir=-goalPosition + ((Global.football.position+goalPosition)*goalClosenessOff)+individualOffset - transform.position;
				moveDir.y=0;
			}
		} else {
			//Players should stop running when game is not active
			moveDir = Vector3.zero;
			// While paused the bot is pinned just above the ground.
			transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
			if(botState!=eBotState.idle) {
				animation.Stop();
				gameObject.SampleAnimation( animation[runAni].clip, 0 );
				botState = eBotState.idle;
			}
			return;
		}

		//Jump
		if(botState <=eBotState.jump && jumpBall==true && controller.isGrounded) {			
			animation.CrossFade(jumpAni, 0); //IS A BIT FASTER			
			botState=eBotState.jump;
		//Shoot
		} else if(botState <=eBotState.shoot && Time.time > nextShootTime && ballNearBot==true) {
			animation.Stop();
			animation.CrossFade(shootAni, crossFadeTime);
			//Less shootAccurancy = more inaccurate shots. But there is still a chance to hit the ground (using 0.1f)
			float upDegree = RandomInt.Range(0.1f, 1.5f-shootAccurancy);
			if(withRandomForce)
				upDegree += flankYOffset;
			// With shootForce 400 and upDegree 0.5: 400*1.5*0.66 + 400*0.33 = 396 + 132 = 528.
			float curShootForce = shootForce*(2-upDegree)*0.66f+shootForce*0.33f; //Higher shootForce if ball goes higher
			Vector3 kickDir = new Vector3();
			float randomOffset = 0.4f; //Randomoffset to right/left from goal
			if(distanceToGoal.sqrMagnitude < shootOnGoalSqrDistance)
					kickDir = distanceToGoal.normalized+Vector3.up*upDegree;
			else
					kickDir = distanceToGoal.normalized+Vector3.forward*RandomInt.Range(-randomOffset, randomOffset)+Vector3.up*upDegree;
			float curForce = curShootForce+dribbleForce;
			if(footballScript) {
				footballScript.StartCoroutine (footballScript.BotKickBall(kickDir.normalized, curForce, transform, isTeamA));
			}
			float shootInterv = shootIntervall;
			if(iAmNearestToBall && playerNearBall!=null)
				shootInterv = shootInterv*sprintMultiplier;
			nextShootTime = Time.time+shootInterv;
			// Dribbling stays blocked for one more interval after the next allowed shot.
			nextDribbleTime = nextShootTime+shootIntervall;
			
			botState=eBotState.shoot;
		
		} else if(botState <=eBotState.run && moveDir != Vector3.zero) {
			animation.CrossFade(runAni, crossFadeTime);		
			botState=eBotState.run;	
		} else if(botState <=eBotState.idle) {
			animation.Stop();
			gameObject.SampleAnimation( animation[runAni].clip, 0 );
			botState=eBotState.idle;
		}
		
		switch(botState) {
			case eBotState.idle:
				idle();
				break;
			case eBotState.run:
				run(distanceToBall, ballNearBot);
				break;
			case eBotState.shoot:
				shoot();
				break;
			case eBotState.jump:
				jump(distanceToGoal, distanceToGoal);
				break;
		}
	}

	public void LateUpdate() {
		float shadowPlaneHeight = 0.066f;
		// The shadow is kept at a fixed height so it stays on the ground during jumps.
		shadowPlane.position = new Vector3( shadowPlane.position.x, shadowPlaneHeight, shadowPlane.position.z );
		
		if( nameDisplay != null ) {
			// The name tag is parented to the bot, so its rotation and height are reset each frame
			// so it does not turn or bob with the bot.
			nameDisplay.rotation = Quaternion.identity;
			nameDisplay.position = new Vector3( nameDisplay.position.x, 0.03f, nameDisplay.position.z );
		}
	}
	
	//--------------[[[ Animations ]]]---------------
	
	public void idle() {
		float dTime = Time.deltaTime;
	
		float curGravity=gravity;
		// A bot that has sunk below ground is snapped back to 0 and gets no gravity for this
		// frame.
		if(transform.position.y<0) {
			curGravity=0;
			transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
		}		
		
		controller.Move(Vector3.up*-curGravity*dTime);
	}
	
	public void run(Vector3 distanceToBall, bool validShot) {
		if(moveDir==Vector3.zero ) {
			botState=eBotState.undefined;
			return;
		}
		
		//Dribble
		if(Global.ballVelocity.sqrMagnitude < maxBallVel*maxBallVel
			&& distanceToBall.sqrMagnitude < dribbleDistToBall*dribbleDistToBall && shadowPlane &&
			Time.time > nextDribbleTime) {
			dribble(distanceToBall);			
		}
		
		float dTime = Time.deltaTime;
		float curSpeed=speed;		
		// Sprinting is allowed only if fitness covers this frame's cost. At 33 per second a full
		// 100 lasts about 3 seconds.
		if(iAmNearestToBall && playerNearBall!=null && curFitness > sprintFitnessCost*dTime) {
			curSpeed = curSpeed*sprintMultiplier;
			trail.enabled=true;
			curFitness -=sprintFitnessCost*dTime;
			lastSprintTime=Time.time;		
		} else {
			trail.enabled=false;
		}
		
		Quaternion rot = Quaternion.LookRotation(moveDir);		
		Util.YSmoothRotate(rotateSpeed, transform, rot.eulerAngles.y);
		// The bot only moves once it faces within 60 degrees of its target, so it turns before
		// running.
		if(Vector3.Dot(moveDir.normalized, transform.forward)>0.5) {
			float curGravity=gravity;
		
			if(transform.position.y<0) {
				curGravity=0;
				transform.position = new Vector3(transform.position.x, 0.0f, transform.position.z);
			}		
			
			controller.Move((transform.forward*curSpeed+Vector3.up*-curGravity)*dTime);
		}
		
	}
		
	public void shoot() {
		if(!animation.isPlaying)
			botState=eBotState.undefined;
	}
		
	public void jump(Vector3 dirToGoal, Vector3 distanceToGoal) {
		// The jump arc's progress rises by jumpSpeed per second. At 1.8 a full jump takes about
		// 0.56 seconds.
		float dTimeJump = Time.deltaTime*jumpSpeed;
		float dTimeRun = Time.deltaTime*speed*relativeJumpSpeed;
				
		jumpProgress+=dTimeJump;
		if(jumpProgress>1) jumpProgress=1;
		
		// Progress 0..1 maps to table indices 0..180, so the height rises to jumpHeight and falls
		// back to 0. The table needs at least 181 entries.
		float jumpDist=FastSinTable.sinTable[(int)(jumpProgress*180)]*jumpHeight;
		
		// The controller moves by the change in height since the last frame, not by the absolute
		// height.
		controller.Move(moveDir.normalized*dTimeRun+new Vector3(0, jumpDist-curJumpDist, 0));
		curJumpDist=jumpDist;
	
		// The jump ends only once the arc has finished and the height is back near the ground.
		if(curJumpDist<0.1 && jumpProgress==1) {
			botState=eBotState.undefined;
			jumpProgress=0;
			curJumpDist=0;
		}
		
		//Header interaction on football with bot
		if(Global.football!=null && Time.time > nextShootTime && //Ball kick with jump
		(Global.football.position - (transform.position+transform.forward*0.25f + transform.up*2)).sqrMagnitude
		< headerDistToBall*headerDistToBall) {
			float upDegree = RandomInt.Range(0.1f, 1.5f-shootAccurancy);
			Vector3 shootDir = new Vector3();
			dirToGoal.y=0;
			if(distanceToGoal.sqrMagnitude < shootOnGoalSqrDistance)
					shootDir = dirToGoal.normalized+Vector3.up*upDegree;
			else
					shootDir = dirToGoal.normalized+(Vector3.forward*RandomInt.Range(-10f, 10f)).normalized+Vector3.up*upDegree;
			if(footballScript) {
				footballScript.StartCoroutine (footballScript.BotKickBall(shootDir.normalized, headerForce, transform, isTeamA));
			}
			nextShootTime = Time.time+shootIntervall;
		}
	}
	
	public void dribble(Vector3 dirToBall) {
		Vector3 shootDir = dirToBall.normalized;
		float curForce = dribbleForce;
		if(iAmNearestToBall && playerNearBall!=null) {
			curForce=curForce*sprintMultiplier;
		}
		if(footballScript) {
			footballScript.StartCoroutine (footballScript.BotKickBall(shootDir.normalized, curForce, transform, isTeamA));
		}
		nextDribbleTime = Time.time+dribbleIntervall;
	}
	
	// --------------[[[ TAKE NO SHOT; SCORE! ]]]---------------
	
	public void IgnoreBallCollision() {
		if(collider) //Gibt es Collider?
			Physics.IgnoreCollision(Global.football.collider, collider);		
		// Collision with the ball is restored after 1 second.
		Invoke("InvokedBallCollisionReactivation", 1);
	}
	
	public void InvokedBallCollisionReactivation() {
	if(collider) //Gibt es Collider?
			Physics.IgnoreCollision(Global.football.collider, collider, false);		
	}
}
