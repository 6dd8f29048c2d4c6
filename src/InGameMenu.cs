/*
 * Runs the in-match side of a networked football game: it rebuilds the local player record, spawns
 * the ball and any bots on the server, keeps the shared player list in `Global.playersArray` in
 * step through RPCs, and draws the in-game menu, statistics and help windows. A joining client
 * gets its data in a fixed order from `OnPlayerConnected`: `InitNewPlayer`, then one `JoinTeam`
 * per known player, then `InitPlayersDone`. `InitNewPlayer` requests the client's own spawn
 * through `JoinTeam`. `InitPlayersDone` may rename the client, and `Update` then resends its
 * `JoinTeam`. `JoinTeam` is the single path for adding players, changing team or name, and
 * spawning the local avatar; the server runs it directly and forwards it to every other peer.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
[RequireComponent(typeof(NetworkView))]
public class InGameMenu : MonoBehaviour
{
	public string disconnectedLevel = "loader"; // --procedure: load level...
	
	public GUISkin thisGUISkin;
	public GameObject playerPrefab;
	public GameObject footballPrefab;
	
	public Texture f1HelpTextureDE;
	public Texture f1HelpTextureEN;
	
	/// <summary>
	/// Window rectangles are reassigned from the return value of `GUILayout.Window` each frame, so
	/// a dragged window keeps its new place.
	/// </summary>
	private Rect windowIngame = new Rect( 102, 130, 660, 300 );
	private Rect windowIngameStats = new Rect( 105, 130, 660, 300 );
	private Rect windowIngameHelp = new Rect( 102, 130, 660, 300 );
	
	/// <summary>
	/// Derived from the menu window width in Start; they are used as minimum button widths and as
	/// offsets in the stats layout.
	/// </summary>
	private int columnWidthHalfIngame;
	private int columnWidthThirdIngame;
	
	private GameMenu gameMenu;
	
	//strings for stats
	private string teamAplayers = "-";
	private string teamBplayers = "-";
	private string specPlayers = "-";
	
	/// <summary>
	/// These cached display strings are rebuilt only when `updateStatsTime` has passed, not on
	/// every GUI pass.
	/// </summary>
	private string scorerStr = string.Empty;
	private string g1 = "0";
	private string g2 = "0";
	private string c1 = "0 %";
	private string c2 = "0 %";
	private string bpA = "0 %";
	private string bpB = "0 %";

	/// <summary>
	/// Holds the `Time.time` after which `GUIIngameStats` rebuilds its cached strings; it advances
	/// by `updateStatsIntervall`.
	/// </summary>
	private double updateStatsTime = 0.0;
	public float updateStatsIntervall = 1.0f;
	
	/// <summary>
	/// Server only: the `Time.time` after which stats are broadcast to clients again, one second
	/// after the last send.
	/// </summary>
	private double updateClientStatsTime = 0.0;
	
	public GameObject botPrefab;
	public GameObject TutorialSpammerPrefab;
	private string screenshotFileName = "BlobFoot_Screenshot_";
	/// <summary>
	/// Counts bots created in this scene, giving names [BOT0], [BOT1], and so on.
	/// </summary>
	private int botIndex = 0;
    	
	/// <summary>
	/// Sets up in client initd ... add "interactive objects" here ...
	/// </summary>
	public void Start()
	{
		// reconstruct menu link
		gameMenu = (GameMenu)FindObjectOfType(typeof(GameMenu));
		
		// reinit local player after lvl change
		Global.myPlayer = new cPlayer();
		Global.myPlayer.netPlayer = Network.player;
		Global.myPlayer.name = Global.playerName;
		// A freshly loaded level always starts the local player as a spectator with no avatar
		// transform; the transform is created later in `JoinTeam`.
		Global.myPlayer.team = eTeamID.spectator;
		
		// resize menu
		columnWidthHalfIngame = (int)(windowIngame.width * 0.47f);
		// With the default width of 660, the half column is (int)310.2 = 310 and the third column
		// is 198.
		columnWidthThirdIngame = (int)(windowIngame.width * 0.3f);
		
		// -- server side only --
		if( Network.isServer )
		{
			// Only the server creates the ball through `Network.Instantiate`, so every peer
			// receives a networked copy.
			Network.Instantiate(footballPrefab, new Vector3(0,1,0), Quaternion.identity, 0);
			
			if( Global.singlePlayerFlag )
			{
				// Clearing the flag means bots and the tutorial are only set up by the first load
				// after single player was chosen.
				Global.singlePlayerFlag = false;

				if( Global.tutorial )
					Instantiate( TutorialSpammerPrefab );
				
				for( int i = 0; i < Global.greenCount; i++ )
					CreateBot(eTeamID.teamA);
				
				for( int i = 0; i < Global.yellowCount; i++ )
					CreateBot(eTeamID.teamB);
			}
		}
	}

	/// <summary>
	/// Creates a server-local bot object and adds a matching entry to the player list. Bots use
	/// plain `Instantiate`, so no network view is spawned for them on clients; clients see bots
	/// only through whatever the list and bot object share.
	/// </summary>
	public void CreateBot( eTeamID id )
	{
		cPlayer bot = new cPlayer();

		// A bot has only a default `NetworkPlayer` value, which is why `JoinTeam` skips bots when
		// it matches entries by `netPlayer`.
		bot.netPlayer = new NetworkPlayer();
		bot.name = "[BOT" + botIndex + "]";
		bot.team = id;
		bot.isAdmin = false;
		bot.isBot = true;
				
		// Random spot on the field area, x in -12..12 and z in -5..5, slightly above the ground.
		Vector3 pos = new Vector3(RandomInt.Range(-12f, 12f), 0.05f, RandomInt.Range(-5f, 5f));
		GameObject go = (GameObject)Instantiate(botPrefab, pos, Quaternion.identity);
		
		go.transform.name = bot.name;
		bot.transform = go.transform;
		// Passes true for the green team (teamA) and false for anything else.
		bot.transform.SendMessage( "SetTeam", (id == eTeamID.teamA) );
		
		Global.playersArray.Push( bot );
		botIndex++;
	}

	/// <summary>
	/// Each frame it pushes a pending name change to the server; on the server it also broadcasts
	/// possession counters once per second and handles a restart request by leaving the master
	/// server list and disconnecting.
	/// </summary>
	public void Update()
	{
		// - send updates to server
		if( Global.changeNameFlag )
		{
			Global.changeNameFlag = false;
			
			// The server cannot send an RPC to itself with `RPCMode.Server`, so it calls
			// `JoinTeam` directly, and that call forwards the change to the other peers.
			if( Network.isServer )
				JoinTeam(Global.myPlayer.netPlayer, Global.myPlayer.name, (int)Global.myPlayer.team );
			else
				networkView.RPC("JoinTeam", RPCMode.Server, Global.myPlayer.netPlayer, Global.myPlayer.name, Convert.ToInt32(Global.myPlayer.team) );
		}
		
		// -----------------
		// Server Side
		// -----------------
		if( Network.isServer )
		{
			if( Time.time > updateClientStatsTime )
			{
				// multicast stats to all
				networkView.RPC( "UpdateClientIngameStats", RPCMode.Others, Statistic.teamAballContacts, Statistic.teamBballContacts );
				
				// The delay is fixed at one second and does not use `updateStatsIntervall`.
				updateClientStatsTime = Time.time + 1f;
			}
			
			// restart server cmd
			if( Global.restartServerFlag )
			{
				//close the server immediately
				MasterServer.UnregisterHost();
				Network.Disconnect();
			}
		} // - server side
	}

	public void OnApplicationQuit()
	{
		// Only a connected peer needs to disconnect; the master server entry exists only for a
		// hosting server.
		if( Network.peerType != NetworkPeerType.Disconnected )
		{
			if( Network.isServer )
				MasterServer.UnregisterHost();
			
			Network.Disconnect();
		}
		
		// Settings are saved and demo recording or playback is stopped on every quit, whether or
		// not the game was connected.
		iniManager.SaveIni();
		
		DemoManager.StopRecordDemo();
		DemoManager.StopPlayDemo();
		
		Debug.Log( "Disconnecting and shuting down" );
	}
	
	public void OnDisconnectedFromServer()
	{
		// The list is emptied before the startup level loads, so a later session starts with no
		// stale entries.
		Global.playersArray.Clear();
		MasterServer.dedicatedServer = false;
		
		DemoManager.StopRecordDemo();
		DemoManager.StopPlayDemo();
		
		// load startup level
		Application.LoadLevel( disconnectedLevel );
	}

	// Server Side
	// will be removed after a gap -> see below
	public IEnumerator OnPlayerDisconnected( NetworkPlayer player )
	{
		// delete player entry from player list
		DeletePlayer( player );
		
		// -> now tell the current clients to remove it as well
		networkView.RPC( "DeletePlayer", RPCMode.Others, player );
		
		// give it a gap, then tell server to destroy owner RPCs
		// -- wait 1 frame
		yield return null;
		
		//destroy everything this player owns -> e.g. via RPC-calls "remove" player from world
		Network.RemoveRPCs(player);
		// The local list and the clients' lists are cleaned first. Buffered RPCs and network
		// objects of the leaving player are removed one frame later.
		Network.DestroyPlayerObjects(player);
		
		// -- wait 1 frame
		yield return null;
	}
	
	/// <summary>
	/// Server only. The three kinds of RPC go to the new player in this order, so by the time
	/// `InitPlayersDone` runs its duplicate name check, the client already holds the whole player
	/// list.
	/// </summary>
	public void OnPlayerConnected(NetworkPlayer player)
	{
		// send some game/server information only to the new player ...
		networkView.RPC( "InitNewPlayer", player, Global.version, Global.timeElapsed, Global.gameDuration, Global.gameOverFlag, Statistic.goalsA, Statistic.goalsB, Global.football.position );
		
		// send client list to new player
		cPlayer cp = null;
		// Bots are included, so clients get list entries for them with the default `netPlayer`.
		for( int i = 0; i < Global.playersArray.length; i++ )
		{
			cp = (cPlayer)Global.playersArray[i];
			networkView.RPC( "JoinTeam", player, cp.netPlayer, cp.name, Convert.ToInt32(cp.team) );
		}
		
		networkView.RPC( "InitPlayersDone", player );
	}
	
	// used on first login
	[RPC]
	public void InitNewPlayer( string blobVersion, float timeElaps, float dur, bool isGameOver, int goalA, int goalB, Vector3 ballPos )
	{
		// On a version mismatch the client disconnects itself and shows the error; none of the
		// server's game state is applied.
		if( blobVersion != Global.version )
		{
			// version conflict - disconnect
			Screen.showCursor = true;
			Network.Disconnect();
			
			gameMenu.ThrowError( "Server is running another version\n\nServer version: " + blobVersion + "\nYour version: " + Global.version + "\n\nMaybe your version of BlobFoot is\nout of date?" );
		}
		else
		{
			// Copies the server's clock, score and ball position, then announces the local player
			// to everyone as a spectator so it lands in each list.
			Global.timeElapsed = timeElaps;
			Global.gameDuration = dur;
			Global.gameOverFlag = isGameOver;
			Statistic.goalsA = goalA;
			Statistic.goalsB = goalB;
			Global.football.position = ballPos;
			
			// -- request a spawn
			networkView.RPC( "JoinTeam", RPCMode.All, Global.myPlayer.netPlayer, Global.myPlayer.name, Convert.ToInt32(Global.myPlayer.team) );
		}
	}
	
	/// <summary>
	/// Marks the initial list as complete, then makes the local name unique. The loop allows one
	/// list entry with the current name, taken to be the player's own. A second match switches to
	/// the base name plus a counter and rescans. Example: two entries named "Bob" give "Bob1"; if
	/// "Bob1" then matches at most once, the loop ends.
	/// </summary>
	[RPC]
	public void InitPlayersDone()
	{
		Global.initPlayersDone = true;
		
		// handle multiple players with the same name
		int i;
		cPlayer p = null;
		string testName = Global.myPlayer.name;
		bool repeat = false;
		bool foundOne = false;
		int append = 1;
		while( repeat == false )
		{
			foundOne = false;
			repeat = true;
			
			for( i = 0; i < Global.playersArray.length; i++ )
			{
				p = (cPlayer)Global.playersArray[i];
				if( p.name == testName )
				{
					if( foundOne == false )
						foundOne = true;
					else
					{
						testName = Global.myPlayer.name + append;
						repeat = false;
						append++;
						break;
					}
				}
			}	
		}
		
		// A changed name sets `changeNameFlag`, and `Update` or the menu window then sends a
		// `JoinTeam` with the new name.
		if( testName != Global.myPlayer.name )
		{
			Global.myPlayer.name = testName;
			Global.changeNameFlag = true;
		}
	}

	/// <summary>
	/// Works only while connected. The windows have a fixed priority: the menu if open, otherwise
	/// stats while the stats button is held or the game is over (not during demo playback),
	/// otherwise help while F1 is held. Only one is drawn, and all of them use window id 0.
	/// </summary>
	public void OnGUI()
	{
		GUI.skin = thisGUISkin;
		
		if( Network.peerType != NetworkPeerType.Disconnected )
		{
			// ingame menu
			if( Input.GetButtonDown( "Esc" ) )
			{
				// Resetting the input axes keeps the same key press from being read by other
				// scripts this frame.
				Input.ResetInputAxes();
				Global.showIngameMenu = !Global.showIngameMenu;
				
				Screen.showCursor = Global.showIngameMenu;
			}
			
			if( Global.showIngameMenu )
				windowIngame = GUILayout.Window(0, windowIngame, GUIIngameMenu, LNG.Get("MENU_MENU"));
			else if( Input.GetButton( "ShowStatistics" ) || Global.gameOverFlag == true )
			{
				if( Global.playDemo == false )
				{
					string wndTitle = LNG.Get("GAME_STATS");
					if( Global.gameOverFlag == true )
						wndTitle = LNG.Get("GAME_GAMEOVER");
					
					// skin for stats window
					GUI.skin = null;
					// The stats window is drawn with the default skin; the custom skin is put back
					// right after for the rest of the GUI pass.
					windowIngameStats = GUILayout.Window(0, windowIngameStats, GUIIngameStats, wndTitle);
					GUI.skin = thisGUISkin;
				}
			}
			else if( Input.GetKey( KeyCode.F1 ) )
				windowIngameHelp = GUILayout.Window(0, windowIngameHelp, GUIIngameHelp, LNG.Get("GAME_HELP"));
            
			// display names
			if( Global.inGameChatActive == false && Input.GetButtonDown( "NameDisplay" ) )
			{
				// The toggle is ignored while chat is active, so typing the key in chat does not
				// flip name display.
				Input.ResetInputAxes();
				Global.displayNames = !Global.displayNames;
			}
			
			// screenshot
			if( Input.GetButtonDown( "TakeScreenshot" ) )
			{
				Input.ResetInputAxes();
				
				DateTime dt = DateTime.Now;
				// The file name is the prefix plus hours-minutes-seconds, so two screenshots taken
				// within the same second get the same name.
				string fileName = screenshotFileName + dt.ToString("HH-mm-ss") + ".png";
				
				Application.CaptureScreenshot( fileName );
			}
		} // -- ingame menu
	}

	/// <summary>
	/// Window function for the in-game menu: team buttons (not on a dedicated server), restart for
	/// the server, and disconnect. Picking a team, or a pending name change, sends `JoinTeam` and
	/// closes the menu.
	/// </summary>
	public void GUIIngameMenu(int id)
	{
        // Starts at the enum's default value; outside demo playback it is set to `noTeam` and only
        // a button press or a pending name change replaces it.
        eTeamID newTeamID = new eTeamID();
        
		if( !MasterServer.dedicatedServer )
		{
			GUILayout.BeginHorizontal();
			if( !Global.playDemo )
			{
				// user cant press demand button
				// but anyway seemed to be good not to give him the opportunity
				
                //-- set newTeamID
                newTeamID = eTeamID.noTeam;
                if( GUILayout.Button( "Join Green", GUILayout.MinWidth(columnWidthThirdIngame) ) )
                    newTeamID = eTeamID.teamA;
				
				if( GUILayout.Button( "Join Yellow", GUILayout.MinWidth(columnWidthThirdIngame) ) )
                    newTeamID = eTeamID.teamB;
				
				GUILayout.FlexibleSpace();
				
				if( GUILayout.Button( "Join Specs", GUILayout.MinWidth(columnWidthThirdIngame) ) )
                    newTeamID = eTeamID.spectator;
			}
			
			// A pending name change resends the player's current team so the new name reaches the
			// server.
			if( Global.changeNameFlag )
			{
				Global.changeNameFlag = false;
				newTeamID = Global.myPlayer.team;
			}
			
			// - send updates to server
			if( newTeamID != eTeamID.noTeam )
			{
                // A selection closes the menu and hides the cursor before the request is sent.
                Global.showIngameMenu = false;
                Screen.showCursor = false;
                
				if( Network.isServer )
					JoinTeam(Global.myPlayer.netPlayer, Global.myPlayer.name, (int)newTeamID );
				else
					networkView.RPC("JoinTeam", RPCMode.Server, Global.myPlayer.netPlayer, Global.myPlayer.name, Convert.ToInt32(newTeamID) );
			}
			
			GUILayout.EndHorizontal();
		}
		
        // only in non-demo mode ...
        if( Network.isServer && !Global.playDemo )
        {
            if( GUILayout.Button( LNG.Get("GAME_RESTART") ) )
                Global.restartFlag = true;
        }
		
		if( GUILayout.Button( LNG.Get("GAME_DISCONNECT") ) )
		{
			if( Network.isServer )
				MasterServer.UnregisterHost();
			
			Screen.showCursor = true;
			// Disconnecting triggers `OnDisconnectedFromServer`, which loads `disconnectedLevel`.
			Network.Disconnect();
		}
		
		//-- has to be at the end
		GUI.DragWindow( new Rect(0,0,1000,1000) );
	}

	/// <summary>
	/// Window function for the statistics view. The cached strings are rebuilt at most once per
	/// `updateStatsIntervall`; the layout is drawn on every call.
	/// </summary>
	public void GUIIngameStats(int id)
	{
		float valueWidth = windowIngame.width * 0.16f;
		int statsWidth = 50;
		
		if( Time.time > updateStatsTime )
		{
			int i;
			cPlayer p;
			
			// "-" marks an empty list; the first name replaces it, and later names are appended
			// after a comma.
			teamAplayers = "-";
			teamBplayers = "-";
			specPlayers = "-";
			for( i = 0; i < Global.playersArray.length; i++ )
			{
				p = (cPlayer)Global.playersArray[i];
				if( p.team == eTeamID.teamA )
				{
					if( teamAplayers == "-" )
						teamAplayers = p.name;
					else
						teamAplayers += ", " + p.name;
				}
				else if( p.team == eTeamID.teamB )
				{
					if( teamBplayers == "-" )
						teamBplayers = p.name;
					else
						teamBplayers += ", " + p.name;
				}
				else if( p.team == eTeamID.spectator )
				{
					if( specPlayers == "-" )
						specPlayers = p.name;
					else
						specPlayers += ", " + p.name;
				}
			}
			
			// stats string
			g1 = Statistic.goalsA.ToString();
			g2 = Statistic.goalsB.ToString();
			
			// Each entry of `goalStats` is put on its own line, in list order.
			scorerStr = string.Empty;
			for( i = 0; i < Statistic.goalStats.length; i++ )
				scorerStr += Statistic.goalStats[i] + "\n";
			
			// possesion stats
			float totalTouches = Statistic.teamAballContacts + Statistic.teamBballContacts;
			
			int value;
			// Each share is taken from the float total. Example: contacts 3 and 1 give 75 % and 25
			// %. A team with no contacts shows 0 %, which also avoids dividing by a zero total.
			if( Statistic.teamAballContacts > 0 )
			{
				value = (int)(Statistic.teamAballContacts / totalTouches * 100f);
				c1 = value.ToString() + " %";
			}
			else
				c1 = "0 %";
			
			if( Statistic.teamBballContacts > 0 )
			{
				value = (int)(Statistic.teamBballContacts / totalTouches * 100f);
				c2 = value.ToString() + " %";
			}
			else
				c2 = "0 %";
			
			
			// ball possesion stats
			float totalTime = Statistic.ballPosATime + Statistic.ballPosBTime + 0.01f;

			// The 0.01 added to the total keeps the division away from zero when neither team has
			// time yet. Example: 30 and 10 give 30/40.01*100 = 74.98, so 74 %.
			value = (int)(Statistic.ballPosATime / totalTime * 100f);
			bpA = value.ToString() + " %";
			
			// B is taken as the remainder, so the two values always add up to 100; in the example
			// above B shows 26 %.
			value = 100 - value;
			bpB = value.ToString() + " %";
			
			updateStatsTime = Time.time + updateStatsIntervall;
		}
		
		// show stats
		// -- ping
		GUILayout.BeginHorizontal();
		GUILayout.Label( LNG.Get("GAME_PING"), GUILayout.Width( valueWidth ) );
		GUILayout.Label( Global.ping.ToString() + " ms" );
		GUILayout.EndHorizontal();
		
		// -- players
		GUILayout.Space(4);
		GUILayout.BeginHorizontal();
		GUILayout.Label( LNG.Get("GAME_GREEN") + ":", GUILayout.Width(valueWidth) );
		GUILayout.Label( teamAplayers );
		GUILayout.EndHorizontal();
		
		GUILayout.Space(4);
		GUILayout.BeginHorizontal();
		GUILayout.Label( LNG.Get("GAME_YELLOW") + ":", GUILayout.Width(valueWidth) );
		GUILayout.Label( teamBplayers );
		GUILayout.EndHorizontal();
		
		GUILayout.Space(4);
		GUILayout.BeginHorizontal();
		GUILayout.Label( LNG.Get("GAME_SPECTATORS"), GUILayout.Width(valueWidth) );
		GUILayout.Label( specPlayers );
		GUILayout.EndHorizontal();
		
		// -- goals
		GUILayout.Space(20);
		GUILayout.Label(LNG.Get("GAME_GOALS"));
		GUILayout.BeginHorizontal();
		GUILayout.Label( scorerStr, GUILayout.MinWidth(columnWidthHalfIngame) );
		
		// The area starts at x = 310 and y = 310 * 0.38 = 117.8 for the default width, and covers
		// a half-column by 200 pixels.
		GUILayout.BeginArea( new Rect(columnWidthHalfIngame, columnWidthHalfIngame*0.38f, columnWidthHalfIngame, 200 ) );
		GUILayout.BeginHorizontal();
		GUILayout.Label( LNG.Get("GAME_STATS") + ":", GUILayout.MinWidth(columnWidthHalfIngame) );
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label( string.Empty, GUILayout.MinWidth(valueWidth) );
		GUILayout.Label( LNG.Get("GAME_GREEN") + ":", GUILayout.MinWidth(statsWidth) );
		GUILayout.Label( LNG.Get("GAME_YELLOW") + ":", GUILayout.MinWidth(statsWidth) );
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label( LNG.Get("GAME_GOALS"), GUILayout.MinWidth(valueWidth) );
		GUILayout.Label( g1, GUILayout.MinWidth(statsWidth) );
		GUILayout.Label( g2, GUILayout.MinWidth(statsWidth) );
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label( LNG.Get("GAME_POSSESSION"), GUILayout.MinWidth(valueWidth) );
		GUILayout.Label( c1, GUILayout.MinWidth(statsWidth) );
		GUILayout.Label( c2, GUILayout.MinWidth(statsWidth) );
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label( LNG.Get("GAME_POSITION"), GUILayout.MinWidth(valueWidth) );
		GUILayout.Label( bpA, GUILayout.MinWidth(statsWidth) );
		GUILayout.Label( bpB, GUILayout.MinWidth(statsWidth) );
		GUILayout.EndHorizontal();
		
		GUILayout.EndArea();
		GUILayout.EndHorizontal();
	}
	
	public void GUIIngameHelp(int id)
	{
		GUILayout.Space( 24 );

		// Any language other than "deutsch" gets the English help image.
		if( Global.language == "deutsch" )
			GUILayout.Label( f1HelpTextureDE );
		else
			GUILayout.Label( f1HelpTextureEN );
	}
	
	/// <summary>
	/// Client side of the server's once-per-second broadcast. Ping is the age of the message in ms;
	/// for example, 0.08 s gives 80. Interpolation is 50 - `tuneInpol` + ping/2, clamped to
	/// 50..100; with `tuneInpol` 0, a ping of 80 gives 90 and a ping of 200 gives 100.
	/// </summary>
	[RPC]
	public void UpdateClientIngameStats( int abc, int bbc, NetworkMessageInfo info )
	{
		// calculate ping
		Global.ping = Math.Abs( (int)((Network.time - info.timestamp) * 1000) );
		
		// interpolation - tune
		int value = (int)(50 - Global.tuneInpol + Global.ping * 0.5f);
		Global.interpolation = Mathf.Clamp( value, 50, 100 );
		
		// stats
		Statistic.teamAballContacts = abc;
		Statistic.teamBballContacts = bbc;
	}
	
	/// <summary>
	/// Runs on every peer. The server forwards each call to the others. An existing human entry
	/// gets its new team and name. A peer that owns the entry also places or spawns its avatar and
	/// tells everyone its team, name and position. An unknown `netPlayer` gets a new list entry.
	/// </summary>
	[RPC]
	public void JoinTeam( NetworkPlayer netPlayer, string name, int id )
	{
		// - server side message all
		if( Network.isServer )
			networkView.RPC( "JoinTeam", RPCMode.Others, netPlayer, name, id );
		
		// - client side handling
		// set first spwan position in front of the team spawn points - used in ingame menu
		Vector3 spawnPos = new Vector3(RandomInt.Range(-12f, 12f), 0.05f, RandomInt.Range(-5f, 5f));
		// Spectators are put on a band behind the field, z 20..22, with x in -20..20.
		Vector3 specPos = new Vector3(RandomInt.Range(-20f, 20f), 0.05f, RandomInt.Range(20f, 22f));
		
		// find player
		int i;
		cPlayer p;
		// Only the first human entry with a matching `netPlayer` is updated.
		for( i = 0; i < Global.playersArray.length; i++ )
		{
			p = (cPlayer)Global.playersArray[i];
			
			// update player ... - skip bots
			if( p.isBot == false &&
				p.netPlayer == netPlayer )
			{
				// Leaving spectator or `noTeam` counts as a first spawn, which picks a random
				// position; a switch between teams keeps the avatar's current position.
				bool firstTimeConnecting = false;
				if( p.team == eTeamID.spectator ||
					p.team == eTeamID.noTeam )
					firstTimeConnecting = true;

				// update player data
				p.team = (eTeamID)id;
				p.name = name;
				
				// instantiate self
				if( Global.myPlayer.netPlayer == netPlayer )
				{
					Global.myPlayer.team = (eTeamID)id;
					
					// we had to send a first spawn position because
					// new players were on the same position like others
					Vector3 pos = new Vector3();
					
					if( firstTimeConnecting )
					{
						if( id == (int)eTeamID.teamA || id == (int)eTeamID.teamB )
							pos = spawnPos;
						else
							pos = specPos;
					}
					else
					{
						if( id == (int)eTeamID.teamA || id == (int)eTeamID.teamB )
							pos = Global.myPlayer.transform.position;
						else
							pos = specPos;
					}
					
					// The avatar is created only once per level through `Network.Instantiate`;
					// later team changes reuse it.
					if( Global.myPlayer.transform == null )
					{
						GameObject go = (GameObject)Network.Instantiate(playerPrefab, pos, transform.rotation, 0);
						Global.myPlayer.transform = go.transform;
					}
					
					// Sent to all peers, so every copy of the avatar takes on the new team, name
					// and position.
					Global.myPlayer.transform.networkView.RPC("SetTeamNameAndPos", RPCMode.All, id, name, pos);
				}
				
				// The method ends here after a match, so an existing player is never pushed a
				// second time.
				return;
			}
		}
		
		// - if player is new -> add to list
		cPlayer newP = new cPlayer();
		// New entries do not have `isAdmin` set.
		newP.netPlayer = netPlayer;
		newP.name = name;
		newP.team = (eTeamID)id;
		newP.isAdmin = false;
		newP.isBot = false;
		Global.playersArray.Push( newP );
		
		if( Global.myPlayer.netPlayer == netPlayer )
		{
			Global.myPlayer.name = name;
			Global.myPlayer.team = (eTeamID)id;
			// A new spectator gets a list entry but no avatar; only a green or yellow choice
			// spawns one.
			if( id == (int)eTeamID.teamA || id == (int)eTeamID.teamB )
			{
				// only spawn if not already done ... player is (!!) me
				if( Global.myPlayer.transform == null )
				{
					GameObject go = (GameObject)Network.Instantiate(playerPrefab, spawnPos, transform.rotation, 0);
					Global.myPlayer.transform = go.transform;
				}
				
				Global.myPlayer.transform.networkView.RPC("SetTeamNameAndPos", RPCMode.All, id, name, spawnPos);
			}
		}
	}

	/// <summary>
	/// Removes the first entry whose `netPlayer` matches; no match leaves the list unchanged.
	/// </summary>
	[RPC]
	public void DeletePlayer( NetworkPlayer player )
	{
		// find player and remove from playerlist
		int i;
		cPlayer p;
		for( i = 0; i < Global.playersArray.length; i++ )
		{
			p = (cPlayer)Global.playersArray[i];
			if( player == p.netPlayer )
			{
				Debug.Log( "Destroying player " + p.name );
				
				Global.playersArray.RemoveAt(i);
				// Stopping after `RemoveAt` matters, because the removal shifts later entries down
				// while `i` would keep counting.
				break;
			}
		}
	}
}
