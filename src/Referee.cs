/*
 * Runs the match flow: clock, score HUD, goals, kickoffs, game over and restart. The server
 * decides each step and mirrors it to clients through RPCs. A goal enters through GoalMessage,
 * which builds the scorer line, runs OnGoal locally and on the others, and sets nextKickOffTime.
 * Once that time passes, the server's Update starts KickOff and ResetPlayerPosition. Update also
 * advances Global.timeElapsed, ends the game when regular time plus added time is over and the
 * ball is near midfield, and turns Global.restartFlag into Restart on every peer.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Referee : MonoBehaviour
{
	public float timeToKickOff;
	public float dedServerTimeToRestart;
	public GUIText refereeText;
	public RefereeBlob refAI;
	public float endGameDist;
	public float zRandomDistOnKickoff;
	public float distFromMiddleLine;
	
	private CamFollow maincamScript;
	
	/// <summary>
	/// Added to additionalTime on each goal, in the same units as Global.gameDuration. Example:
	/// gameDuration 180 gives 0.5 * 180 / 90 = 1.
	/// </summary>
	private float overTimeMinutesPerGoal;
	private float additionalTime; // additional time in seconds
	private int curMinute;
	/// <summary>
	/// Starting at -1 makes the first Update record minute 0 when a demo is recorded.
	/// </summary>
	private int lastMinute;
	private bool stopTimerFlag;
	
	private string teamAString;
	private string teamBString;
	private string hudScoreText;
	
	/// <summary>
	/// The Time.time at which the server runs the next kickoff; a negative value means none is
	/// pending.
	/// </summary>
	private double nextKickOffTime;
	private eTeamID whoShotLastGoal;
	
	public Referee()
	{
		timeToKickOff = 2.0f;
		dedServerTimeToRestart = 10.0f;
		additionalTime = 0.0f;
		curMinute = 0;
		lastMinute = -1;
		stopTimerFlag = false;
		endGameDist = 10.0f;
		nextKickOffTime = -1.0f;
		zRandomDistOnKickoff = 4.0f;
		distFromMiddleLine = 8.0f;
		// Starting at -1 never equals a real goal sum, so the first Update rebuilds hudScoreText.
		goals = -1;
		demoPlayer = false;
	}
	
	public void Start()
	{						
		teamAString = LNG.Get("GAME_GREEN") + "  ";
		teamBString = "  " + LNG.Get("GAME_YELLOW");
		hudScoreText = LNG.Get("GAME_GREEN") + "  0 : 0  " + LNG.Get("GAME_YELLOW") + "\n\n";
		
		demoPlayer = Global.playDemo;
		
		Global.timeElapsed = 0;
		additionalTime = 0;
		// add 30 seconds for each goal
		overTimeMinutesPerGoal = 0.5f * (Global.gameDuration / 90.0f);
		maincamScript = (CamFollow)GameObject.Find("/_MainCamera").GetComponent(typeof(CamFollow));
	}
	
	public void OnPlayerConnected( NetworkPlayer player)
	{
		// Players who join late get the referee's current position.
		networkView.RPC("SetRefereePosition", player, refAI.transform.position);
	}
	
	[RPC]
	public void SetRefereePosition( Vector3 pos)
	{
		refAI.transform.position = pos;		
	}
	
	public void GoalMessage( bool isLeftGoal)
	{
		int tmpA = Statistic.goalsA;
		int tmpB = Statistic.goalsB;
		
		// A left goal counts for team B. The score is projected here because OnGoal only
		// increments it afterwards. Example: at 1:0 a left goal gives "( 1:1 )".
		if(isLeftGoal) tmpB++; else tmpA++;
		
		string goalScorer = curMinute + ". ( " + tmpA + ":" + tmpB + " ) ";
		whoShotLastGoal = isLeftGoal? eTeamID.teamB : eTeamID.teamA;
		
		// The ball is parked far below the pitch until KickOff puts it back at (0,1,0).
		Global.football.position = new Vector3(0, -1000, 0);
		
        // With no bot recorded, the scorer is the human whose netPlayer last touched the ball;
        // otherwise the bot name is used and then cleared.
        if(Global.lastBotTouchingBall == string.Empty)
        {
		    for(int i = 0; i < Global.playersArray.length; i++)
		    {
		        cPlayer pl = (cPlayer)Global.playersArray[i];
		
		        if(!pl.isBot)
		        {            
		            if(pl.netPlayer == Global.lastPlayerTouchingBall)
		            {
		                goalScorer += pl.name;               
                        
                        // Scoring into the goal that counts for the other team is marked as an own
                        // goal.
                        if((pl.team == eTeamID.teamA && isLeftGoal) ||
                           (pl.team == eTeamID.teamB && !isLeftGoal))
                            goalScorer += " (OG)";
                        
                        pl.transform.networkView.RPC("CreateOnGoalConfetti", 
                            RPCMode.All);
		                   
                        break;                    
                    }
                }
            }
        } else {
            goalScorer += Global.lastBotTouchingBall;
            Global.lastBotTouchingBall = string.Empty;
        }
		
		OnGoal(Global.timeElapsed, isLeftGoal, goalScorer, refAI.transform.position);	
		networkView.RPC("OnGoal", RPCMode.Others, 
							Global.timeElapsed, 
							isLeftGoal, 
							goalScorer,
							refAI.transform.position);
		
		nextKickOffTime = Time.time + timeToKickOff; // next kickoff after 2 secs
	}
	
	public IEnumerator KickOff()
	{
		if(Global.gameOverFlag)
			yield break;
		
		// Waits two frames before whistling and placing the ball.
		yield return null;
		yield return null;
		
		refAI.Whistle();	
		BroadcastMessage("ActivateGoalTrigger");	
		
		Global.football.position = new Vector3(0,1,0);
		Global.football.rigidbody.velocity = Vector3.zero;
		Global.football.rigidbody.angularVelocity = Vector3.zero;
      
		yield return null; // otherwise we start 1 frame too early
	}
	
	public void StartTimer()
	{
		// Called by Restart after timeToKickOff, so the clock stays frozen during the kickoff
		// delay.
		if(stopTimerFlag == true)
			stopTimerFlag = false;
	}

	[RPC]
	public void ResetPlayerPosition( int who)
	{	 
		// Each peer moves only its own player, and spectators are never moved.
		if(Global.myPlayer.team == eTeamID.spectator)
			return;
				 
		if(Global.myPlayer.team == eTeamID.teamA)
		{
			switch(who)
			{
			// Players of the side that scored, or everyone after a restart, are placed back; the
			// other side keeps its positions.
			case (int)eTeamID.teamA:
			case (int)eTeamID.noTeam:
				// Example with the defaults: team A goes to x = -8, z random in [-4, 4], facing 90
				// degrees.
				Global.myPlayer.transform.position = 
					new Vector3( -distFromMiddleLine,
					 0.5f,
					RandomInt.Range(-zRandomDistOnKickoff, zRandomDistOnKickoff));
					
				var targetAngle = 90.0f;
				var rot = Global.myPlayer.transform.rotation;
				var euler = rot.eulerAngles;
				euler.y = targetAngle;
				rot.eulerAngles = euler;
				Global.myPlayer.transform.rotation = rot;					
				break;				
			default:
				break;
			}
		}		
		else
		if(Global.myPlayer.team == eTeamID.teamB)
		{
			switch(who)
			{
			case (int)eTeamID.teamB:
			case (int)eTeamID.noTeam:
				Global.myPlayer.transform.position = 
					new Vector3( distFromMiddleLine,
					 0.5f,
					RandomInt.Range(-zRandomDistOnKickoff, zRandomDistOnKickoff));
				
				var targetAngle2 = 270.0f;
				var rot2 = Global.myPlayer.transform.rotation;
				var euler2 = rot2.eulerAngles;
				euler2.y = targetAngle2;
				rot2.eulerAngles = euler2;
				Global.myPlayer.transform.rotation = rot2;								
				break;				
			default:
				break;
			}
		}		
		
    	// The camera is reset for every team player, even when their side was not moved.
    	maincamScript.ResetView();
	}
	
	[RPC]
	public void OnGoal( float curTimeE, bool isLeftGoal, string goalScorer, Vector3 refereePos)
	{
		refAI.transform.position = refereePos;
		
		if(isLeftGoal) 
		{
			Statistic.goalsB++;
			// Demo tokens pair "s1" or "s2" with the new goal count, split by
			// Global.demoFileLimiter1.
			if(Global.recordDemo)
				Global.demoBuffer += "s2" + Global.demoFileLimiter1 + Statistic.goalsB + ";";
		}
		else
		{
			Statistic.goalsA++;
			if(Global.recordDemo)
				Global.demoBuffer += "s1" + Global.demoFileLimiter1 + Statistic.goalsA + ";";
		}
		
		Statistic.goalStats.Push(goalScorer);
		
		additionalTime += overTimeMinutesPerGoal;
		
		// Clients adopt the server's clock at each goal so the minute shown stays in step.
		if(!Network.isServer) Global.timeElapsed = curTimeE;
		
		refAI.Whistle();
	}
	
	private int goals;
	private bool demoPlayer; 
	
	[RPC]
	public void Restart()
	{
		Global.gameOverFlag = false;
		stopTimerFlag = true;
		Global.timeElapsed = 0;
		additionalTime = 0;
		hudScoreText = teamAString + "0 : 0" + teamBString + "\n\n";
		Statistic.ResetStats();
		Global.showIngameMenu = false;
		Screen.showCursor = false;
		
		// Only the server schedules the kickoff. noTeam makes ResetPlayerPosition reposition both
		// sides.
		if(Network.isServer)
		{
			whoShotLastGoal = eTeamID.noTeam;
			nextKickOffTime = Time.time + timeToKickOff; // next kickoff after 2 secs
		}
		
		Invoke("StartTimer", timeToKickOff);
	}
	
	[RPC]
	public void GameOver()
	{
		Global.gameOverFlag = true;
		
		if(Network.isServer)
		{
			Global.football.position = new Vector3(0.0f, -1000.0f, 0.0f);
			
			// Only a dedicated server restarts on its own, after dedServerTimeToRestart seconds.
			if( MasterServer.dedicatedServer)
				Invoke("InvokeRestart", dedServerTimeToRestart);
		}
		
		refAI.Whistle();
	}
	
	public void InvokeRestart()
	{
		// Sets the flag only if the game is still over. The server's Update then runs Restart
		// everywhere.
		if( Global.gameOverFlag)
			Global.restartFlag = true;
	}
	
	public void Update()
	{
		// main hud update
		curMinute = (int)((Global.timeElapsed / Global.gameDuration) * 90);
		
		if(refereeText && !demoPlayer)
		{
			refereeText.text = hudScoreText + curMinute + ".";
			
			if(Global.recordDemo && (lastMinute != curMinute))
			{
				Global.demoBuffer += "t" + Global.demoFileLimiter1 + curMinute + ";";
				lastMinute = curMinute;
			}
		}
		
		if(!stopTimerFlag && !Global.gameOverFlag)
		Global.timeElapsed += Time.deltaTime;
		
		// updating goal-string
		if(goals != Statistic.goalsA + Statistic.goalsB)
		{
			goals = Statistic.goalsA + Statistic.goalsB;
			// Keeps the score five characters wide: 3:4 shows "3 : 4", 12:3 shows "12: 3", 3:12
			// shows "3 :12".
			string tmpSpace = " :";
			if( Statistic.goalsA > 9) tmpSpace = ":";
			if( Statistic.goalsB < 10) tmpSpace += " ";
			
			hudScoreText = teamAString + Statistic.goalsA + tmpSpace + Statistic.goalsB  
				+ teamBString + "\n\n";
		}
		  
		// server checks
		if(Network.isServer)
		{
			if(Global.restartFlag) 
			{
				Global.restartFlag = false;
				Restart();
				networkView.RPC("Restart", RPCMode.Others);
			}
			
			// False when there is no ball; otherwise true while x lies strictly inside
			// ±endGameDist.
			bool ballNearMidfield = Global.football? Global.football.position.x < endGameDist 
				&& Global.football.position.x > -endGameDist : false;
			
			// pause?
			if((Global.timeElapsed > Global.gameDuration + additionalTime && !Global.gameOverFlag))
			{
				// The game ends only after time is up and the ball is near midfield, so it can run
				// past the limit.
				if(ballNearMidfield)
				{
					GameOver();
					networkView.RPC("GameOver", RPCMode.Others);
				}
			}
			
			if(Time.time > nextKickOffTime && nextKickOffTime > 0) // kickoff after goal
			{
				if(!Global.gameOverFlag)
				{
					StartCoroutine(KickOff());
					ResetPlayerPosition((int)whoShotLastGoal);
					networkView.RPC("ResetPlayerPosition", RPCMode.Others, 
						System.Convert.ToInt32(whoShotLastGoal));
				}
				
				// Cleared even when the game is over, so each scheduled kickoff fires at most
				// once.
				nextKickOffTime = -1.0f;
			}				
		}
	}}
