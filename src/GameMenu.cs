/*
 * Builds the pre-game lobby: an immediate-mode menu on the left and one detail window on the
 * right. The detail window can connect to a host, browse master-server games, start a
 * single-player, demo or hosted server, or show options, credits and errors. Each button only sets
 * curGuiWindow or calls Unity networking. Once this peer becomes a server, Update keeps a buffered
 * LoadGame RPC queued, and the LoadGame coroutine switches every peer to the game level. Startup
 * coroutines look up the master server address and compare versions. Update polls the NAT test,
 * whose result picks serverUseNat and filterNATHosts. A restart flag from a master-server failure
 * arrives via Global.restartServerFlag and instantStartFlag and re-hosts with no click.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GameMenu : MonoBehaviour
{
    /// <summary>
    /// Game type key passed to MasterServer.RequestHostList and RegisterHost, so only hosts
    /// registered under the same key are listed.
    /// </summary>
    private     string      gameName                    = "BlobFoot";
    /// <summary>
    /// Level that LoadGame is asked to load; OnGUI hides the menu while this level is the loaded
    /// one.
    /// </summary>
    public      string      gameLevelName               = String.Empty;

    public      GUIText     version;
    public      GUISkin     thisGUISkin;
    private     int         levelPrefix                 = 1;

    private     float       timeoutHostList             = 0.0F;
    /// <summary>
    /// Starts far in the past so the first ServerBrowserGUI frame already passes the refresh test
    /// and requests a host list at once.
    /// </summary>
    private     float       lastHostListRequest         = -1000;
    /// <summary>
    /// Seconds between automatic host-list requests while the server browser is open.
    /// </summary>
    private     float       hostListRefreshTimeout      = 10.0F;

    /// <summary>
    /// Last result of Network.TestConnection or TestConnectionNAT, switched on in TestConnection.
    /// </summary>
    private     ConnectionTesterStatus  natCapable       = ConnectionTesterStatus.Undetermined;
    /// <summary>
    /// Set when the NAT test reports a private address without punchthrough; ServerBrowserGUI then
    /// hides hosts that use NAT.
    /// </summary>
    private bool    filterNATHosts  			            = false;
    /// <summary>
    /// True while the follow-up NAT test for a blocked public port is running; timer holds its
    /// deadline.
    /// </summary>
    private bool    probingPublicIP     	            = false;
    /// <summary>
    /// NAT setting used by StartServerGUI; TestConnection overwrites it from the test result.
    /// </summary>
    private bool    serverUseNat					        = true;
    /// <summary>
    /// Once true, Update stops calling TestConnection.
    /// </summary>
    private bool    doneTesting						    = false;
    private float   timer;

    private bool    isLanGame                           = true;
    private string  testMessage 			            = "Undetermined NAT capabilities";
    private string  errorMessage                        = "no Error";
    private Vector2 scrollPosition;
    /// <summary>
    /// Set after a TooManyConnectedPlayers failure so OnFailedToConnect swallows the next failure
    /// report.
    /// </summary>
    private bool    blockNextConnectionFailError        = false;

    /// <summary>
    /// Window rectangles are written back every OnGUI pass, so a dragged window keeps its new
    /// position.
    /// </summary>
    private Rect    windowRectLeft      = new Rect(22, 30, 270, 330);
    private Rect    windowRectRight     = new Rect(308, 30, 470, 330);
    /// <summary>
    /// Shorter rectangle used only for the error window.
    /// </summary>
    private Rect    windowRectSmall     = new Rect(308, 30, 470, 170);

    private int     menuButtonSpace         = 10;
    private int     rightColumnWidth        = 250;
    private int     buttonWidth             = 235;
    private int     maxSinglePlayerTeamsize = 8;

    private string  versionUrl          = "http://www.game-updates.example/ingame/version.txt";
    private string  msIpUrl             = "http://www.game-updates.example/ingame/masterserver_ip.txt";

    /// <summary>
    /// Selects which right-hand window OnGUI draws; undefined means none, and it also holds off the
    /// NAT test in Update.
    /// </summary>
    private     eActiveGuiWindow    curGuiWindow            = eActiveGuiWindow.undefined;


    private     string      serverName                      = "Servername";
    private     string      demoName                        = "demo.bfd";
    private     string      joinPassword                    = String.Empty;
    private     string      hostIP                          = "192.168.1.10";
    private     string      hostPort                        = "25678";
    /// <summary>
    /// Float kept between frames because the slider needs a continuous value; Global.gameLength
    /// receives its truncated integer.
    /// </summary>
    private     float       gameLenSliderValue              = 6;

    /// <summary>
    /// Acts like a press of both Start Game and Start Server; set from Global.instantStart at
    /// startup or after a restart request, and cleared once the server starts.
    /// </summary>
    private     bool        instantStartFlag                = false;


    /// <summary>
    /// Unity callback; waits 10 seconds before asking for a restart, so a brief master-server
    /// outage doesn't cause an instant re-host.
    /// </summary>
    public void OnFailedToConnectToMasterServer(NetworkConnectionError info)
    {
        Debug.Log("OnFailedToConnectToMasterServer: " + info);
        Invoke("RestartServerOnMasterServerFail", 10);
    }

    /// <summary>
    /// Runs through Invoke; if the peer is no longer a server by then, nothing happens. Otherwise
    /// Update turns the flag into instantStartFlag.
    /// </summary>
    public void RestartServerOnMasterServerFail()
    {
        if (Network.isServer)
            Global.restartServerFlag = true;
    }

    /// <summary>
    /// Example: a TooManyConnectedPlayers failure shows its error and arms the block flag; the next
    /// failure of any kind only clears the flag and shows nothing.
    /// </summary>
    public void OnFailedToConnect(NetworkConnectionError info)
    {
        if (blockNextConnectionFailError)
        {
            blockNextConnectionFailError = false;
            return;
        }

        if (info == NetworkConnectionError.TooManyConnectedPlayers)
            blockNextConnectionFailError = true;

        ThrowError("Could not Connect\n\n(" + info + ")");
    }


    /// <summary>
    /// A normal DisconnectedFromServer is ignored; only other reasons, such as a lost connection,
    /// open the error window.
    /// </summary>
    public void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (info == NetworkDisconnection.DisconnectedFromServer)
            return;

        ThrowError("Lost Connection to Server\n\n(" + info + ")");

    }
	
	public void OnGUI()
	{
		// The skin must be assigned before any GUILayout call in this pass, or the windows draw
		// with Unity's default skin.
		GUI.skin = thisGUISkin;
		
		// The menu vanishes as soon as this peer hosts or joins, or while the game level is
		// loaded.
		if (Network.peerType != NetworkPeerType.Disconnected || Application.loadedLevelName == gameLevelName)
			return;

        // Both right-hand windows use id 1 and only one is drawn per pass, so they take turns at
        // that id.
        windowRectLeft = GUILayout.Window(0, windowRectLeft, MenuGUI, LNG.Get("MENU_MENU"));

        switch (curGuiWindow)
        {
            case eActiveGuiWindow.directConnect:
                windowRectRight = GUILayout.Window(1, windowRectRight, DirectConnectGUI, LNG.Get("MENU_BT_CONNECTTOIP"));
                break;

            case eActiveGuiWindow.serverBrowser:
                windowRectRight = GUILayout.Window(1, windowRectRight, ServerBrowserGUI, LNG.Get("MENU_BT_SHOWGAMES"));
                break;

            case eActiveGuiWindow.singlePlayer:
                windowRectRight = GUILayout.Window(1, windowRectRight, SinglePlayerGUI, LNG.Get("MENU_BT_SINGLEPLAYER"));
                break;

            case eActiveGuiWindow.demoPlayer:
                windowRectRight = GUILayout.Window(1, windowRectRight, DemoPlayerGUI, LNG.Get("MENU_BT_DEMOPLAYER"));
                break;

            case eActiveGuiWindow.startServer:
                windowRectRight = GUILayout.Window(1, windowRectRight, StartServerGUI, LNG.Get("MENU_BT_STARTGAME"));
                break;

            case eActiveGuiWindow.options:
                windowRectRight = GUILayout.Window(1, windowRectRight, OptionsGUI, LNG.Get("MENU_BT_OPTIONS"));
                break;

            case eActiveGuiWindow.credits:
                windowRectRight = GUILayout.Window(1, windowRectRight, CreditsGUI, LNG.Get("MENU_BT_CREDITS"));
                break;

            case eActiveGuiWindow.errorMessage:
                windowRectSmall = GUILayout.Window(1, windowRectSmall, ErrorGUI, LNG.Get("MENU_ERROR"));
                break;
        }
	}
		
		
	public void Start()
	{
		// Group 1 keeps this object's RPCs, including the buffered LoadGame, apart from group 0 so
		// Update can clear each group on its own.
		networkView.group = 1;
		Network.minimumAllocatableViewIDs = 500;

        // The ini is loaded first so Global holds saved settings before instantStart, the language
        // and gameLength are read below.
        iniManager.LoadIni();
        instantStartFlag = Global.instantStart;
        LNG.Init(); 

		Application.runInBackground = true;
        // Runs alongside the rest of startup; master-server calls made before the download ends
        // still use Unity's default address.
        StartCoroutine(SetMasterServerIpAndPort());

        // Label shows the locally built version; CheckVersion compares that same Global.version
        // with the published one.
        version.text = Global.version + " (build " + Global.build + ") " + Global.buildDate;
		
        gameLenSliderValue = Global.gameLength;
		
        if (Network.HavePublicAddress() == true)
            Debug.Log("This machine has a public IP address ");
        else
            Debug.Log("This machine has a private IP address - startup usenat val = " + Network.useNat);

        StartCoroutine(CheckVersion());
	}


    /// <summary>
    /// Downloads the master server address as text. That text, or Global.masterServerIp on failure,
    /// serves as the master server, NAT facilitator and connection tester address alike. The ports
    /// always come from Global.
    /// </summary>
    public IEnumerator SetMasterServerIpAndPort()
    {
        WWW www = new WWW(msIpUrl);
        yield return www;
        if (www.error != null)
        {
            MasterServer.ipAddress = Global.masterServerIp;
            Network.natFacilitatorIP = Global.masterServerIp;
            Network.connectionTesterIP = Global.masterServerIp;
            Debug.Log("ERROR: couldnt get masterserver ip");
        }
        else
        {
            // The response body is used as it is, so any surrounding whitespace ends up in the
            // address.
            MasterServer.ipAddress = www.data;
            Network.natFacilitatorIP = www.data;
            Network.connectionTesterIP = www.data;
        }
        MasterServer.port = Global.masterServerPort;
        Network.natFacilitatorPort = Global.facilitatorPort;
        Network.connectionTesterPort = Global.conTesterPort;

    }

    /// <summary>
    /// Exact string comparison: any difference between Global.version and the downloaded text, even
    /// a trailing newline, opens the old-version error. A failed download only logs.
    /// </summary>
    public IEnumerator CheckVersion()
    {
        string version;
        WWW www = new WWW(versionUrl);
        yield return www;
        if (www.error != null)
            Debug.Log("ERROR: couldnt get version");
        else
        {
            version = www.data;
            if (Global.version != version)
                ThrowError(LNG.Get("MENU_OLDVERSION"));
        }       
    }


    public void Update()
    {
        // This check is by literal scene name, separate from gameLevelName.
        if (Application.loadedLevelName == "1_Stadium")
            return;

        if (!Screen.showCursor)
            Screen.showCursor = true;

        // The NAT test waits until the user opens a right-hand window, then is polled once a frame
        // until a final result sets doneTesting.
        if (!doneTesting && curGuiWindow != eActiveGuiWindow.undefined)
            TestConnection();

        // While this peer is a server, each frame clears buffered RPCs in both groups before
        // buffering a new LoadGame. Clients that join later therefore receive one LoadGame call
        // rather than one per frame.
        if (Network.peerType == NetworkPeerType.Server)
        {
            Network.RemoveRPCsInGroup(0);
            Network.RemoveRPCsInGroup(1);
            networkView.RPC( "LoadGame", RPCMode.AllBuffered, gameLevelName);
        }

        // The restart flag is turned into instantStartFlag, which MenuGUI and StartServerGUI act
        // on during the next OnGUI passes.
        if ( Global.restartServerFlag)
        {
            Global.restartServerFlag = false;
            instantStartFlag = true;

        }
            
    }


    /// <summary>
    /// Replaces any open right-hand window with the error window; the message stays until another
    /// menu button is pressed.
    /// </summary>
    public void ThrowError(string msg)
    {
        errorMessage = msg;
        curGuiWindow = eActiveGuiWindow.errorMessage;
    }


    public void MenuGUI(int id)
    {

        if (GUILayout.Button(LNG.Get("MENU_BT_SHOWGAMES")))
            curGuiWindow = eActiveGuiWindow.serverBrowser;

        GUILayout.Space(menuButtonSpace * .5f);

        if (GUILayout.Button(LNG.Get("MENU_BT_SINGLEPLAYER")))
            curGuiWindow = eActiveGuiWindow.singlePlayer;

        GUILayout.Space(menuButtonSpace * .5f);
        

        if (GUILayout.Button(LNG.Get("MENU_BT_DEMOPLAYER")))
            curGuiWindow = eActiveGuiWindow.demoPlayer;


        GUILayout.Space(menuButtonSpace * .5f);
       

        if (GUILayout.Button(LNG.Get("MENU_BT_CONNECTTOIP")))
            curGuiWindow = eActiveGuiWindow.directConnect;

        GUILayout.Space(menuButtonSpace * .5f);


        // instantStartFlag counts as a press, so a restart opens the start-server window with no
        // user input.
        if (GUILayout.Button(LNG.Get("MENU_BT_STARTGAME")) || instantStartFlag)
        {
            serverName = Global.playerName;
            // The possessive suffix is added only when the player name is shorter than
            // Global.maxStringLen.
            if (serverName.Length < Global.maxStringLen)
                serverName += "'s";
            curGuiWindow = eActiveGuiWindow.startServer;
        }


        GUILayout.Space(menuButtonSpace * .5f);
     

        if (GUILayout.Button(LNG.Get("MENU_BT_OPTIONS")))
            curGuiWindow = eActiveGuiWindow.options;

        GUILayout.Space(menuButtonSpace * .5f);     

        if (GUILayout.Button(LNG.Get("MENU_BT_CREDITS")))
            curGuiWindow = eActiveGuiWindow.credits;

        GUILayout.Space(menuButtonSpace * .5f);

        if (GUILayout.Button(LNG.Get("MENU_BT_QUIT")))
        {
            // Settings are written to the ini before quitting; quitting by other means skips this
            // save.
            iniManager.SaveIni();
            Application.Quit();
        }

    }


    public void ErrorGUI(int id)
    {
        GUILayout.Label(errorMessage);
        // A drag area larger than the window lets the error window be dragged from any point.
        GUI.DragWindow(new Rect(0, 0, 1000, 1000));
    }


    public void DirectConnectGUI(int id)
    {
		
        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_HOSTIP"));
        // The length caps of 16 and 5 only limit typing; the text is not checked to be an address
        // or a number.
        hostIP = GUILayout.TextField(hostIP, 16, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_PORT"));
        hostPort = GUILayout.TextField(hostPort, 5, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_PW"));
        joinPassword = GUILayout.TextField(joinPassword, Global.maxStringLen, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_LANFLAG"));
        isLanGame = GUILayout.Toggle(isLanGame, String.Empty, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();

        GUILayout.Space(menuButtonSpace);
		
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        if (GUILayout.Button(LNG.Get("MENU_CONNECT"), GUILayout.Width(buttonWidth)))
        {
            // The LAN toggle picks direct connection; unchecked means NAT punchthrough.
            Network.useNat = !isLanGame;
            if( Network.useNat )
                print( "Using Nat punchthrough to connect");
            else
                print("Connecting directly to host");

            // Names under two characters are lengthened, e.g. "A" becomes "A the Great", before
            // connecting.
            if (Global.playerName.Length < 2)
                Global.playerName += " the Great";

            // The password is lowercased, as StartServerGUI lowercases Network.incomingPassword,
            // so matching ignores case. Non-numeric port text makes Convert.ToInt32 throw, and the
            // connect is not made.
            if( joinPassword.Length > 0)
               Network.Connect(hostIP, Convert.ToInt32(hostPort), joinPassword.ToLower());
            else
               Network.Connect(hostIP, Convert.ToInt32(hostPort));
        }

        GUILayout.EndHorizontal();
    }
	
	
	public void ServerBrowserGUI(int id)
    {
        GUILayout.BeginHorizontal();

        // Refreshes on click or automatically: with the default 10 second timeout, a request at
        // 3.0 s of real time allows the next one after 13.0 s.
        if (GUILayout.Button(LNG.Get("MENU_REFRESHSERVERS"), GUILayout.Width(buttonWidth)) || (Time.realtimeSinceStartup > (lastHostListRequest + hostListRefreshTimeout)))
        {
            MasterServer.RequestHostList(gameName);
            lastHostListRequest = Time.realtimeSinceStartup;
        }

        GUILayout.FlexibleSpace();
		
		GUILayout.EndHorizontal();
		

        GUILayout.Space(5);
		
        int hostCount = 0;
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(436), GUILayout.Height(186));
		
        // PollHostList returns the list cached from the last request, so the rows can lag until an
        // answer arrives.
        var data = MasterServer.PollHostList();
        foreach (var element in data)
        {

            // The horizontal group opens even for filtered hosts and is left empty, keeping Begin
            // and End calls paired.
            GUILayout.BeginHorizontal();
            if( !filterNATHosts || element.useNat == false)
            {
               
                hostCount++;
                string hostData = element.gameName + " " + element.connectedPlayers + " / " + element.playerLimit;
                if (element.passwordProtected)
                    hostData = "*" + hostData;
                GUILayout.Label(hostData);
                GUILayout.Space(5);
                GUILayout.FlexibleSpace();
                if (GUILayout.Button(LNG.Get("MENU_CONNECT")))
                {
                    // NAT use follows what the host registered, not the LAN toggle from the
                    // direct-connect window.
                    Network.useNat = element.useNat;
                    if (Network.useNat)
                        print("Using Nat punchthrough to connect");
                    else
                        print("Connecting directly to host");

                    if (Global.playerName.Length < 2)
                        Global.playerName += " the Great";

                    if (element.passwordProtected)
                        Network.Connect(element.ip, element.port, joinPassword.ToLower());
                    else
                        Network.Connect(element.ip, element.port);
                }
            }

            GUILayout.EndHorizontal();

        }
        // Counts only rows shown after NAT filtering, so a list made entirely of NAT hosts shows
        // the no-servers message.
        if (hostCount == 0)
            GUILayout.Label(LNG.Get("MENU_NOSERVERSFOUND"));

        GUILayout.EndScrollView();

        GUILayout.Space(5);

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_PW"));
        joinPassword = GUILayout.TextField(joinPassword, Global.maxStringLen, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();
		 
    }

	
	public void SinglePlayerGUI(int id)
	{
        GUILayout.Space(menuButtonSpace * 3);

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_GREENCOUNT"));
        GUILayout.Label(Global.greenCount.ToString(), GUILayout.Width(24));
        // Slider values are cast to int and so truncated, giving 0 to maxSinglePlayerTeamsize bots
        // per team.
        Global.greenCount = (int)GUILayout.HorizontalSlider(Global.greenCount, 0, maxSinglePlayerTeamsize, GUILayout.Width(rightColumnWidth - 46));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_YELLOWCOUNT"));
        GUILayout.Label(Global.yellowCount.ToString(), GUILayout.Width(24));
        Global.yellowCount = (int)GUILayout.HorizontalSlider(Global.yellowCount, 0, maxSinglePlayerTeamsize, GUILayout.Width(rightColumnWidth - 46));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // Set before the label so the label shows the current slider value; set again after the
        // slider to pick up this frame's change.
        Global.gameLength = (int)gameLenSliderValue;
        GUILayout.Label(LNG.Get("MENU_TIMEINMIN"));
        GUILayout.Label(Global.gameLength.ToString(), GUILayout.Width(32));
        gameLenSliderValue = GUILayout.HorizontalSlider(gameLenSliderValue, 1f, 15f, GUILayout.Width(rightColumnWidth - 54));
        Global.gameLength = (int)gameLenSliderValue;
        // Duration in seconds: a slider value of 6.7 gives gameLength 6 and gameDuration 360.
        Global.gameDuration = Global.gameLength * 60;
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_DIFFICULTY"));
        string diffString = null;
        // Any difficulty other than 1 or 2, including 0, is labelled easy.
        if (Global.botDifficulty == 2)
            diffString = "hard";
        else if (Global.botDifficulty == 1)
            diffString = "normal";
        else
            diffString = "easy";
        GUILayout.Label(diffString, GUILayout.Width(90));
        Global.botDifficulty = (int)GUILayout.HorizontalSlider(Global.botDifficulty, 0, 2, GUILayout.Width(rightColumnWidth - 106));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_TUTORIAL"));
        Global.tutorial = GUILayout.Toggle(Global.tutorial, String.Empty, GUILayout.Width(rightColumnWidth - 18));
        GUILayout.EndHorizontal();
	
        GUILayout.Space(menuButtonSpace );
		
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        // Single player runs as a one-client server on Global.port with NAT off and a fixed
        // password; once the server starts, Update sends LoadGame.
        if (GUILayout.Button(LNG.Get("MENU_STARTSINGLEPLAYER"), GUILayout.Width(buttonWidth)))
        {
            Global.singlePlayerFlag = true;

            if (Global.playerName.Length < 2)
                Global.playerName += " the Great";

            Network.InitializeSecurity();
            Network.useNat = false;
            Network.incomingPassword = "singleplayer123";
            Network.InitializeServer(1, Global.port);
        }
        GUILayout.EndHorizontal();
	}
	
    public void DemoPlayerGUI(int id)
    {
        GUILayout.Space(menuButtonSpace * 3);

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_DEMONAME"));
        demoName = GUILayout.TextField(demoName, 64, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(LNG.Get("MENU_STARTDEMOPLAYER"), GUILayout.Width(buttonWidth)))
        {
            // The server is only started when DemoManager reports that the demo began.
            if ( DemoManager.StartPlayDemo(demoName))
            {
                Network.InitializeSecurity();
                Network.useNat = false;
                Network.incomingPassword = "demoplayer123";
                Network.InitializeServer(1, Global.port);
            }  
        }
               
        GUILayout.EndHorizontal();
    }

	public void StartServerGUI(int id)
	{
        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_SERVERNAME"));
        serverName = GUILayout.TextField(serverName, Global.maxStringLen, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_PW"));
        Global.password = GUILayout.TextField(Global.password, Global.maxStringLen, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_ADMINPW"));
        Global.adminPassword = GUILayout.TextField(Global.adminPassword, Global.maxStringLen, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        Global.gameLength = (int)gameLenSliderValue;
        GUILayout.Label(LNG.Get("MENU_TIMEINMIN"));
        GUILayout.Label(Global.gameLength.ToString(), GUILayout.Width(32));
        gameLenSliderValue = GUILayout.HorizontalSlider(gameLenSliderValue, 1f, 15f, GUILayout.Width(rightColumnWidth - 38));
        Global.gameLength = (int)gameLenSliderValue;
        Global.gameDuration = Global.gameLength * 60;
        GUILayout.EndHorizontal();
 
        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_DEDICATED"));
        Global.dedicated = GUILayout.Toggle(Global.dedicated, String.Empty, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();
	
        GUILayout.Space(menuButtonSpace );
		
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        // A start needs a non-empty server name; if the name is empty, instantStartFlag stays set
        // and the start is retried every pass.
        if ((GUILayout.Button(LNG.Get("MENU_STARTSERVER"), GUILayout.Width(buttonWidth)) || instantStartFlag) && serverName.Length > 0)
        {
            instantStartFlag = false;
            Debug.Log("starting server with usenat = " + serverUseNat + " - at " + Time.time);

            // On a non-dedicated server the host uses one slot, so a Global.maxPlayers of 8 allows
            // 7 clients.
            var numClients = Global.maxPlayers;
            if (!Global.dedicated)
                numClients--;

            if (Global.playerName.Length < 2)
                Global.playerName += " the Great";

            Network.InitializeSecurity();
            Network.useNat = serverUseNat;

            // Stored lowercase to match the lowercased join passwords clients send.
            Network.incomingPassword = Global.password.ToLower();
            Network.InitializeServer(numClients, Global.port);

            MasterServer.dedicatedServer = Global.dedicated;
            // Registers under gameName with the version as the comment, so the server browser
            // lists it for matching clients.
            MasterServer.RegisterHost(gameName, serverName, Global.version);
        }

        GUILayout.EndHorizontal();
	}
	
    public void OptionsGUI(int id)
    {
        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_NICKNAME"));
        Global.playerName = GUILayout.TextField(Global.playerName, Global.maxStringLen, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_VOLUME"));
        GUILayout.Label(Global.volume.ToString(), GUILayout.Width(50));
        // Volume is kept as a whole number from 0 to 100.
        Global.volume = (int)GUILayout.HorizontalSlider(Global.volume, 0, 100, GUILayout.Width(rightColumnWidth - 56));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_LANGUAGE"));
        if (GUILayout.Button("english", GUILayout.Width(rightColumnWidth)))
        {
            Global.language = "english";
            // LNG.Init is run again so every LNG.Get from the next pass on uses the new language.
            LNG.Init();
        }
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        GUILayout.Label(String.Empty);
        if (GUILayout.Button("deutsch", GUILayout.Width(rightColumnWidth)))
        {
            Global.language = "deutsch";
            LNG.Init();
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(LNG.Get("MENU_AIMHELP"));
        Global.aimhelp = GUILayout.Toggle(Global.aimhelp, String.Empty, GUILayout.Width(rightColumnWidth));
        GUILayout.EndHorizontal();
		
    }

	public void CreditsGUI(int id)
	{
        
        GUILayout.Space(28);

        // Shares scrollPosition with the server browser, so switching windows keeps the scroll
        // offset.
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(436), GUILayout.Height(212));
        GUILayout.Label(LNG.Get("MENU_CREDITS"));
        GUILayout.EndScrollView();
        
	}
	

    public void TestConnection()
    {
        // Polled each frame until a final result appears; Undetermined, PublicIPNoServerStarted
        // and unknown statuses leave doneTesting false, so polling goes on.
        natCapable = Network.TestConnection();
        switch (natCapable)
        {
            case ConnectionTesterStatus.Error:
                testMessage = LNG.Get("MENU_CONTEST1");
                doneTesting = true;
                break;

            case ConnectionTesterStatus.Undetermined:
                testMessage = LNG.Get("MENU_CONTEST2");
                doneTesting = false;
                break;

            case ConnectionTesterStatus.PrivateIPNoNATPunchthrough:
                testMessage = LNG.Get("MENU_CONTEST3");
                filterNATHosts = true;
                // No punchthrough here, so hosts using NAT are hidden in the browser.
                serverUseNat = true;
                doneTesting = true;
                break;

            case ConnectionTesterStatus.PrivateIPHasNATPunchThrough:
                if (probingPublicIP)
                    testMessage = LNG.Get("MENU_CONTEST4a") + Global.port + LNG.Get("MENU_CONTEST4b");
                else
                    testMessage = LNG.Get("MENU_CONTEST5");
                serverUseNat = true;
                doneTesting = true;
                break;

            case ConnectionTesterStatus.PublicIPIsConnectable:
                testMessage = LNG.Get("MENU_CONTEST6");
                serverUseNat = false;
                doneTesting = true;
                break;

            // A blocked public port first starts a NAT test with a 10 second deadline. If this
            // status is still reported after the deadline, testing ends with NAT on. If
            // punchthrough is found, the PrivateIPHasNATPunchThrough case shows the port message.
            case ConnectionTesterStatus.PublicIPPortBlocked:
                testMessage = LNG.Get("MENU_CONTEST7a") + Global.port + LNG.Get("MENU_CONTEST7b");
                serverUseNat = false;
                if (!probingPublicIP)
                {
                    Debug.Log("Testing if firewall can be circumnvented");
                    natCapable = Network.TestConnectionNAT();
                    probingPublicIP = true;
                    timer = Time.time + 10;
                }
                else if (Time.time > timer)
                {
                    probingPublicIP = false;        // ProbingPublicIP failed after 10 seconds 
                    serverUseNat = true;
                    doneTesting = true;
                }
                break;

            case ConnectionTesterStatus.PublicIPNoServerStarted:
                testMessage = LNG.Get("MENU_CONTEST8");
                break;
            default:
                testMessage = LNG.Get("MENU_CONTEST9") + natCapable;
                break;

        }

    }
	

	/// <summary>
	/// Called through the buffered RPC from Update, so it runs on the server and on every client,
	/// late joiners included.
	/// </summary>
	[RPC]
	public IEnumerator LoadGame(string level)
    {
		Debug.Log("Loading level " + level + " with prefix " + levelPrefix);
        // Global.ResetValues runs before the level loads, so the new level starts from reset
        // values.
        Global.ResetValues();

		// There is no reason to send any more data over the network on the default channel,
		// because we are about to load the level, thus all those objects will get deleted anyway
		Network.SetSendingEnabled(0, false);	

		// We need to stop receiving because first the level gets loaded.
		// Once the level is loaded, rpc's and other state update attached to objects in the level are allowed to fire
		Network.isMessageQueueRunning = false;
		
		// All network views loaded from a level will get a prefix into their NetworkViewID.
		// This will prevent old updates from clients leaking into a newly created scene.
		Network.SetLevelPrefix(levelPrefix);
		Application.LoadLevel(level);
		// Two frame waits let Application.LoadLevel finish before messages flow again and
		// OnNetworkLoadedLevel is sent.
		yield return null;
		yield return null;
		
		// Allow receiving data again
		Network.isMessageQueueRunning = true;
		// Now the level has been loaded and we can start sending out data to clients
		Network.SetSendingEnabled(0, true);
		// Every GameObject in the new scene gets OnNetworkLoadedLevel; objects without a handler
		// are skipped, not reported.
		foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
			go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
    }

	public void Awake()
	{
		// Keeps this component alive across level loads, so the LoadGame coroutine and its
		// networkView survive Application.LoadLevel.
		DontDestroyOnLoad(this);
	}	
}
