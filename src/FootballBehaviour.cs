using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class FootballBehaviour : MonoBehaviour
{
	public float soundCreateTolerance = 4;
	public float soundCreateTolerancePost = 6;

	public float trailLength = 0.05f;
	public float postCollisionVelocity = 0.2f; //Abschwaechung der Geschw. des Balls bei Kollisionen
	public float emitIntervall = 0.3f; //Zeit zwischen den Partikel-Emits, wenn der Ball auf den Boden kommt
	public AudioClip metallImpactAudioClip;
	public AudioClip[] blubImpactAudioClip;
	public AudioClip[] ballHitClips;

	public float headerDistToBall = 1; //range for Header
	public float distToBall = 2; //range for kick

	public GameObject spike;

	// must be the same in Ball Script
	BallNetworkState[] bufferedState = new BallNetworkState[20];
	int networkStatesCount = 0;
	float extraPolTime = 0;
	Vector3 extraPolPos = new Vector3 ();

	float saveServerBufferedPosIntervall = 0.005f; // how often to store the server position
	double saveServerBufferedPosTime = 0;

	float ballInGameDist = 200; //Abstand der ueber dem Spielfeld zur Mitte, bis zu dem die Effekte angezeigt werden

	Transform shadowPlane;

	Vector3 lastVelocity;
	Vector3 clientVelocity = new Vector3 ();

	TrailRenderer trail;

	public float maxVelocity = 25;
	double nextEmitTime = 0;
	public float emitParticleMultiplier = 0.5f;
	ParticleEmitter particle;

	
	double nextPossibleShootTime = 0;
	float shootIntervall = 0.33f; //only every x seconds can the football be shoot away

    void Start()
    {
    	// Every slot holds a default state, so reading index 0 before any state arrives is never a
    	// null access.
    	for(int i = 0; i < bufferedState.Length; i++)
    		bufferedState[i] = new BallNetworkState();
    }

    void OnNetworkInstantiate(NetworkMessageInfo info)
    {
    	Transform grassParticles = transform.Find("GrassParticles");
    	particle = grassParticles.particleEmitter;
    	lastVelocity = clientVelocity = rigidbody.velocity;

    	// Only the owner simulates physics. Other copies are positioned by LateUpdate from the
    	// buffered states.
    	if(!networkView.isMine){
    		Destroy(rigidbody);
    		Destroy(collider);
    	}

    	Global.football = transform;
    	shadowPlane = transform.Find("ballShadow"); 
    	// The shadow is detached so that its position, height and scale can be set without
    	// following the ball's rotation.
    	shadowPlane.parent = null;

    	trail = (TrailRenderer)GetComponent(typeof(TrailRenderer));
    }

    void OnCollisionEnter(Collision collisionInfo)
    {	
    	//berechnung des voluime 
    	float vol = Mathf.Clamp(collisionInfo.relativeVelocity.magnitude * 0.02f, 0, 1);

    	//Metallsound bei Kollision mit Pfosten
    	if(collisionInfo.gameObject.layer == 13){
    		if(collisionInfo.relativeVelocity.magnitude > soundCreateTolerancePost){
				CreateMetallImpactSound(vol);
    			// The sound plays locally and on all other peers, because only the owner has a
    			// collider and gets collisions.
    			networkView.RPC("CreateMetallImpactSound", RPCMode.Others, vol);
    		} 			
    	} 

    	//Blubsound bei Kollision mit Spielern
    	if(collisionInfo.gameObject.layer == 8 || collisionInfo.gameObject.layer == 9){ //gameobjektlayer für cPlayer und cBot

    		// The volume is relative speed * 0.02, clamped to 1. For example, 25 units/s gives
    		// 0.5.
    		if(collisionInfo.gameObject.layer == 8)//change only if player and not if on bot or ball, only then cPlayer has a networkView
    			Global.lastPlayerTouchingBall = collisionInfo.gameObject.networkView.owner;

    		//slow the ball down
    		rigidbody.velocity *= postCollisionVelocity;

			CreateBlubImpactSound(vol);
    		networkView.RPC("CreateBlubImpactSound", RPCMode.Others, vol);
    	} 	
    }
    
    [RPC]
    void CreateMetallImpactSound(float vol){
		SoundManager.CreateSound(metallImpactAudioClip,0.001f, vol, transform.position, false);
    }

    [RPC]
    void CreateBlubImpactSound(float vol){
    	int index = RandomInt.Range(0, blubImpactAudioClip.Length - 1);
		SoundManager.CreateSound(blubImpactAudioClip[index],0.001f, vol, transform.position, false);
    }

    void Update()
    {  
    	Vector3 ballVelocity;

    	if(Network.isServer)
    		ballVelocity = rigidbody.velocity;
    	else
    		ballVelocity = clientVelocity;

    	if(Network.isServer){//enable speed limit only for server

			Vector3 currVelocity = rigidbody.velocity;

	    	// The squared compare avoids a square root. At 50 units/s with maxVelocity 25, the
	    	// velocity is scaled by 0.5.
	    	if(currVelocity.sqrMagnitude > maxVelocity * maxVelocity){
	    		
	    		rigidbody.velocity *= maxVelocity / currVelocity.magnitude;
	    		ballVelocity= rigidbody.velocity;
	    	}
	    }

    	Global.ballVelocity = ballVelocity;

    	// Trail time grows with the square of speed. At 20 units/s and 0.05, the trail time is 400
    	// * 0.0025 = 1 s.
    	trail.time = ballVelocity.sqrMagnitude * (trailLength * trailLength);
    	
    	//Schlagsound bei einem Schuss von einem Spieler
    	if(!audio.isPlaying){   

	    	// A velocity change of more than soundCreateTolerance in one frame counts as a hit. A
	    	// clip that is still playing suppresses any new one.
	    	if((lastVelocity - ballVelocity).sqrMagnitude > soundCreateTolerance * soundCreateTolerance){
	    		int index = RandomInt.Range(0, ballHitClips.Length - 1);		        
	        	audio.clip = ballHitClips[index];
	    		audio.Play();
	    		
	    		Instantiate(spike, transform.position, transform.rotation);
    		}
    	}   

    	lastVelocity = ballVelocity;

    	if(transform.position.y < 0.5f){

    		if(Time.time > nextEmitTime){

    			// At 10 units/s and multiplier 0.5, 5 particles are emitted, at most once per
    			// emitIntervall.
    			particle.Emit((int)(emitParticleMultiplier * ballVelocity.magnitude));
    			nextEmitTime = Time.time + emitIntervall;

    		}
    	}

    	// statistic for ball possesion on the different team sides
    	if(!Global.gameOverFlag){
	    	// At x == 0 neither side gets the time.
	    	if(transform.position.x < 0)
	    		Statistic.ballPosATime += Time.deltaTime;
	    	else if(transform.position.x > 0)
	    		Statistic.ballPosBTime += Time.deltaTime;
    	}
    }

    void LateUpdate()
    {
    	if(!networkView.isMine)//only interpolate on the clients
    	{

			// Global.interpolation is in milliseconds, so the ball is drawn that far in the past.
			// For example, 100 gives Network.time minus 0.1 s.
			double interpolationTime = Network.time - Global.interpolation * 0.001f;
    		// if we dont have a state before our interpolation time (meaning packet loss or jitter) then we need to predict

    		if(bufferedState[0].timestamp > interpolationTime){
    			for(int i = 0; i < networkStatesCount; i++)
    			{
	    			// Index 0 holds the newest state and timestamps fall with the index. The first
	    			// state at or before the interpolation time is the older neighbour. The last
	    			// filled slot is the fallback when none is old enough.
	    			if(bufferedState[i].timestamp <= interpolationTime || i == networkStatesCount - 1){
	    				
	    				//the state one slot before the current one
	    				BallNetworkState lhs = bufferedState[Mathf.Max(i - 1, 0)];
	    				//the current state (just after the interpolation time)
	    				BallNetworkState rhs = bufferedState[i];

    					// lhs is newer than rhs. For rhs 1.00, lhs 1.10 and interpolationTime
    					// 1.05, t is 0.5. At i == 0, lhs equals rhs, length is 0 and t stays 0.
    					double length = lhs.timestamp - rhs.timestamp;
			    		
			    		float t = 0.0f;

			    		if(length > 0.0001f)
    						t = (float) ((interpolationTime - rhs.timestamp) / length);

    					transform.position = Vector3.Lerp(rhs.pos, lhs.pos, t);
			    		transform.rotation = Quaternion.Slerp(rhs.rot, lhs.rot, t);
			    		break;
			    	}
			    }
	    	} else { //predictiing here 

    			// A newly received state restarts the extrapolation clock. Otherwise the ball
    			// keeps moving from the last known position at the last received velocity.
    			if (extraPolPos != bufferedState[0].pos) 
    			{
    				extraPolTime = 0;
    				extraPolPos = bufferedState[0].pos;
    			}

    			extraPolTime += Time.deltaTime;
    			transform.position = bufferedState[0].pos + clientVelocity * extraPolTime;
				transform.rotation = bufferedState[0].rot;
    			
	    	}

		}
		else if(Time.time > saveServerBufferedPosTime)
		{
			//server just save his position into the state. no interpolation needed there.

			for(int i = bufferedState.Length - 1; i >= 1; i--)
			{
				bufferedState[i] = bufferedState[i - 1];
			}

			BallNetworkState state = new BallNetworkState();

			state.timestamp = Network.time;
			state.pos = transform.position;
			state.rot = transform.rotation;
			
			// Update used slot count, however never exceed the buffer size
			// Slots aren't actually freed so this just makes sure the buffer is
			// filled up and that uninitalized slots aren't used.
			bufferedState[0] = state;
			
			networkStatesCount = Mathf.Min(networkStatesCount + 1, bufferedState.Length);
		
			saveServerBufferedPosTime = Time.time + saveServerBufferedPosIntervall;
		}

		shadowPlane.position = transform.position;

		Vector3 pos = shadowPlane.position;
		float height = 0.1f;
		pos.y = height;
		shadowPlane.position = pos;

		//Ballschatten wird kleiner umso hoeher der ball ist
		float scaleFactor = 1.5f + (1 - Mathf.Clamp(transform.position.y, 0, 5) * 0.2f) * 1.5f;
		shadowPlane.localScale = new Vector3(scaleFactor, 0, scaleFactor);

		//Trail und Schatten vom Ball ausblenden, wenn der Ball zu weit weg von der Mitte ist. Besseres performance beim hereinzoomen der Kamera
		bool renderToggle = transform.position.sqrMagnitude < ballInGameDist * ballInGameDist;
		trail.enabled = renderToggle;
		shadowPlane.renderer.enabled = renderToggle;
    }


    //statischer Kicker, bei dem Kraft und Richtung uebergeben wird
    public void ServerKickBall(Vector3 shootDir, float shootForce){
    

    	StartCoroutine(KickBall(shootDir,shootForce,new NetworkMessageInfo()));
    }

    [RPC]
    IEnumerator KickBall(Vector3 shootDir, float shootForce, NetworkMessageInfo info){

    	if(Global.football && Network.isServer){
    		
    		if(nextPossibleShootTime > Time.time)
    			yield break;

    		// Only kicks above 300 start the cooldown. Weaker kicks are still blocked by a running
    		// cooldown but do not start one.
    		if(shootForce > 300)
    			nextPossibleShootTime = Time.time + shootIntervall;

    		cPlayer shootingPlayer = null;
    		
    		double shootTime; // the time when the kick button was pressed

    		bool ballDistOk = true;

    		if(info.sender == networkView.owner)
    		{
    			shootTime = Network.time;
    			shootingPlayer = Global.myPlayer;
    		}
    		else
    		{
    			shootTime = info.timestamp;
    			shootingPlayer = GetPlayer(info.sender);
    		}

    		if(shootForce > 900 && shootingPlayer != null)
    			Debug.Log("### HIGH SHOOT FORCE ### playername: " + shootingPlayer.transform.name + " - shootForce: " + shootForce);

    		if(shootingPlayer != null){

				for(int i = 0; i < networkStatesCount; i++)
	    		{
	    			// On a remote request the ball is rewound to the newest buffered state older
	    			// than the button press. The last filled slot is used if none is older. The
	    			// owner's own kick always uses the first iteration and the live position.
	    			if(bufferedState[i].timestamp < shootTime || i == networkStatesCount - 1 || info.sender == networkView.owner)
	    			{

	    				Vector3 ballPos = info.sender == networkView.owner? transform.position : bufferedState[i].pos;
	    				Vector3 pPos = shootingPlayer.transform.position;
	    				
						//check if ball was in reach when the button was pressed
		    			if((ballPos - (pPos + Vector3.up * 2)).magnitude > headerDistToBall ) //check if a header or a kick or both went wrong
		    				if((ballPos - (pPos + Vector3.up * 0.3f)).magnitude > distToBall){ 
		    					
		    					Debug.Log((ballPos - pPos).magnitude + " = ballDist to shooting player - TOO FAR - DONT SHOOT state: " + i);
		    					ballDistOk = false;
		    				}

	    				break;
	    			}
	    		}

	    		if(ballDistOk){ //if the ball is in the right range for the player
	    			
	    			shootingPlayer.transform.SendMessage("IgnoreBallCollision");
		    		
		    		Global.lastPlayerTouchingBall = shootingPlayer.netPlayer;
		    		Global.lastBotTouchingBall = String.Empty;

		    		if(shootingPlayer.team == eTeamID.teamA)
		    			Statistic.teamAballContacts++;
		    		else if(shootingPlayer.team == eTeamID.teamB)
		    			Statistic.teamBballContacts++;

		    		// The velocity reset and the force must come after that frame. Otherwise the
		    		// player's ball handling could still act on the ball.
		    		yield return null; //wait for the next frame, because IgnoreBallCollision shuts down the ballcontroller
		    		
		    		rigidbody.velocity = rigidbody.angularVelocity = Vector3.zero;
		    		rigidbody.AddForce(shootDir * shootForce);
	    		}
    		}
    	}
    }
    
    public IEnumerator BotKickBall(Vector3 shootDir, float shootForce, Transform botTransform, bool teamA){

    	if(Global.football && Network.isServer){
    	
    		if(nextPossibleShootTime > Time.time)
    			yield break;

    		if(shootForce > 300)
    			nextPossibleShootTime = Time.time + shootIntervall;

    		if(teamA)
    			Statistic.teamAballContacts++;
    		else
    			Statistic.teamBballContacts++;

			botTransform.SendMessage("IgnoreBallCollision");

    		Global.lastBotTouchingBall = botTransform.name;

    		yield return null; //wait for the next frame, because IgnoreBallCollision shuts down the ballcontroller

    		rigidbody.velocity = rigidbody.angularVelocity = Vector3.zero;
    		rigidbody.AddForce(shootDir * shootForce);

    	}
    }

    /// <summary>
    /// Returns null for an unknown sender, and KickBall then does nothing.
    /// </summary>
    cPlayer GetPlayer(NetworkPlayer ownr){

    	cPlayer tmpPlayer = null;

    	for (int i = 0; i < Global.playersArray.length; i++)
    	{	
    		tmpPlayer = (cPlayer) Global.playersArray[i];
    		if(tmpPlayer.netPlayer == ownr)
    			return tmpPlayer;
    	}

    	return null;
    }

    //synchronisation des balls
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {

		Quaternion rotation = new Quaternion();
		Vector3 velocity = new Vector3();
		Vector3 position = new Vector3();

		if (stream.isWriting)
		{
			rotation = transform.rotation;
			stream.Serialize(ref rotation);
		
			position = transform.position;
			stream.Serialize(ref position);
			
			//Serialize the velocity
			velocity = rigidbody.velocity;
			stream.Serialize(ref velocity);
			
		} else {

			// Reads must follow the write order: rotation, position, velocity. Reading velocity
			// later is fine because the order is unchanged.
			stream.Serialize(ref rotation);
			stream.Serialize(ref position);

			// Shifting drops the oldest state at the end and keeps the newest at index 0. The
			// interpolation and the kick rewind rely on that order.
			for(int i = bufferedState.Length - 1; i >= 1; i--)
			{
				bufferedState[i] = bufferedState[i - 1];
			}
			
			BallNetworkState state = new BallNetworkState();
			state.timestamp = info.timestamp;
			state.pos = position;
			state.rot = rotation;

			bufferedState[0] = state;
			
			networkStatesCount = Mathf.Min(networkStatesCount + 1, bufferedState.Length);
		
			// This only logs when timestamps are not descending. It does not reorder the buffer.
			for(int i= 0; i < networkStatesCount - 1; i++)
			{
				if(bufferedState[i].timestamp < bufferedState[i+1].timestamp)
					Debug.Log("State inconsistent" + Network.time);
			}

			//Read the Velocity from the stream
			stream.Serialize(ref velocity);
			clientVelocity = velocity;
		}
    }
}
