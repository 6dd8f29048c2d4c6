using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Chat : MonoBehaviour 
{
	public int shadowDist = 1;			//The offset for the shadow on the chat text

	public int activeChatLines = 16;	//How many lines of chat to show

	public Font chatfont;				//The font to use for chat
	private int maxChatTextLen = 96;	//The max length of a chat string

	private string chatText = "";		//String containing the chat text entered by the local player

	private List<string> chatEntries = new List<string>();			//The lines that we're going to display
	private List<double> chatEntryTimeouts = new List<double>();	//The time each line should disappear at

	/// <summary>
	/// The position is taken from Screen.height once, when the component is created, and is not
	/// recomputed afterwards.
	/// </summary>
	private Rect bottomLeftBox = new Rect(44 , Screen.height - 60, 800, 20);	//The box that the player enters chat text into
	private Rect shadowChatBox = new Rect();									//The box the the dropshadow is placed into
	private Rect activeChatBox = new Rect();									//The box that the chat is placed into

	private string activeChatString = "";		//A string that contains all the chat lines

	private GUIStyle gs;						//A GUIStyle we create in Start so we can set it to the correct font

	public void Start()
	{
		//Create a gui style and set it to chatfont
		gs = new GUIStyle();
		gs.font = chatfont;

		// gs must exist before the AddChatEntry calls below, because RebuildChatString reads
		// gs.lineHeight.
		shadowChatBox = bottomLeftBox;
		activeChatBox = bottomLeftBox;

		AddChatEntry(LNG.Get("CONSOLE_WELCOMEMSG1"));
		AddChatEntry(LNG.Get("CONSOLE_WELCOMEMSG2"));

	}

	public void Update()
	{

		//Check for the enter key and see if we should start or finish
		if(Input.GetKeyDown(KeyCode.Return))
		{
			//If we usually type into the game box, type
			if(Global.inGameChatActive)
			{
				// An Enter on empty text sends nothing and only closes the chat box.
				if(chatText !=  "")
				{
					//If it's a command, run the command, otherwise send it over the network if it's chat
					if(chatText.StartsWith("/"))
					{
						//The user entered a command, check it

						//Look for the first space in the string so we can see what the command is and where the rest of the text starts
						int firstSpaceInd = chatText.IndexOf(" ", 0, chatText.Length);

						//store the command name and value into 2 strings
						string commandName = "";
						string commandValue = "";

						//if we didn't get a space, just set the name of the command, otherwise set name and value
						if(firstSpaceInd == -1)
							commandName = chatText.Substring(1, chatText.Length - 1);
						else
						{
							// For "/kick bob", firstSpaceInd is 5, so the name is Substring(1,4) =
							// "kick" and the value is Substring(6,3) = "bob". A lone "/" gives an
							// empty name and reaches the default case.
							commandName = chatText.Substring(1, firstSpaceInd - 1);
							commandValue = chatText.Substring(firstSpaceInd + 1, chatText.Length - (firstSpaceInd + 1));
						}

						//Call the command parser
						ParseChatCommand(commandName, commandValue);
					}
					else
					{
						//add the player's name to the front of the chat message
						chatText = Global.myPlayer.name + ":  " + chatText;

						//Add the chat to the local chat window
						AddChatEntry(chatText);

						//Send the message to everybody else so they know we're here
						networkView.RPC("AddChatEntry",RPCMode.Others,chatText);
					}

					//Clear out the entered chat
					chatText = "";

				}
				
				//Toggle the state of the flag so we know to turn off ingame stuff
				Global.inGameChatActive = !Global.inGameChatActive;
			}
			else
				Global.inGameChatActive = !Global.inGameChatActive;



		}



		//If the chat timer for the first line ever in the list runs out, make the lines shift down
		if(chatEntryTimeouts.Count > 0 && Time.time > chatEntryTimeouts[0])
		{
			//First, remove the first chat entry and its timeout
			chatEntries.RemoveAt(0);
			// chatEntries and chatEntryTimeouts stay index-aligned, so a removal from one must
			// always be matched in the other. Only one expired line is dropped per frame.
			chatEntryTimeouts.RemoveAt(0);

			//Rebuild the chat string
			RebuildChatString();

		}
		
	}
	
	public void OnGUI()
	{
		//Render the chat window

		//First, render the shadow

		//Change the color for the shadow and draw it
		gs.normal.textColor = new Color(0.0f, 0.0f, 0.0f);		
		// The shadow is drawn before the text so the yellow label lies on top of it.
		GUI.Label(shadowChatBox, activeChatString, gs);


		//Draw the chat window
		
		//Change the color for the chat text and put it on the screen.
		gs.normal.textColor = new Color(1.0f, 1.0f, 0.0f);
		GUI.Label(activeChatBox, activeChatString, gs);
		
		//Layer the chat entry window on top.
		if(Global.inGameChatActive)
		{
				// Focus is requested on every GUI pass so the field keeps keyboard focus while
				// chat is open. The name set on the next line labels the TextField below.
				GUI.FocusControl("chatInput");
				GUI.SetNextControlName("chatInput");
				chatText = GUI.TextField ( bottomLeftBox, chatText, maxChatTextLen );
		}



	}

	
	/// <summary>
	/// This runs both for local lines and for lines received by RPC, and it plays the sound for
	/// each one, including welcome and help lines.
	/// </summary>
	[RPC]
	//Add a string to the chat window
	public void AddChatEntry(string str)
	{

		//Play a sound if a chat message came in
		audio.Play();			

		//Add the chat entry to the window
		chatEntries.Add(str);				

		//Also add the time at which it will auntomatically be hidden
		chatEntryTimeouts.Add(Time.time + System.Convert.ToDouble(Global.chatLineTimeout));

		//Remove the first entry if we have too many chat lines
		if(chatEntries.Count > activeChatLines)
		{
			// This caps the list at activeChatLines by evicting the oldest line. For example,
			// "/help" adds 11 lines, so with the default of 16 it pushes out all but 5 older
			// lines.
			chatEntries.RemoveAt(0);
			chatEntryTimeouts.RemoveAt(0);

		}

		//add it to the demo if we're recording
		if(Global.recordDemo)
		{
			//remove all occurance of demo file markers from string before entering demo
			str = str.Replace(Global.demoFileLimiter1, "");	
			// The limiters are stripped before writing so chat text cannot split a demo record.
			// Only the demo copy is stripped; chatEntries keeps the unaltered string.
			str = str.Replace(Global.demoFileLimiter2, "");
			// Each record has the form "c" + limiter1 + text + limiter2.
			Global.demoBuffer = Global.demoBuffer + "c" + Global.demoFileLimiter1 + str + Global.demoFileLimiter2;

		}

		//Rebuild the chat string after everything changes
		RebuildChatString();

			
		
	}

	//Rebuilds the string that is printed to the chat window
	public void RebuildChatString()
	{
		int i = 0;
		activeChatString = "";
		
		//Update the height of the drawing boxes to match the number of lines we're showing
		activeChatBox.height = (chatEntries.Count + 1) * gs.lineHeight;
		// The box grows upward from the input box. With 3 entries and a lineHeight of 20, the
		// height is 80 and y is bottomLeftBox.y - 80.
		activeChatBox.y = bottomLeftBox.y - activeChatBox.height;
		
		//Move the chat entry bottoms to the top of the chat window
		shadowChatBox = activeChatBox;
		// The shadow copy is offset by shadowDist pixels both down and right.
		shadowChatBox.y = shadowChatBox.y + shadowDist;
		shadowChatBox.x = shadowChatBox.x + shadowDist;
		
		//Scroll through the chat entries and add the to the string that we output to the box, each followed by a newline
		i = 0;
		
		while(i < chatEntries.Count)
		{
			// Every line, including the last, ends with "\n".
			activeChatString = activeChatString + chatEntries[i] + "\n";
			i++;
		}
	}

	public void ParseChatCommand(string commandName, string commandValue)
	{
		//Parse and run /commands typed into the chat window
		
		switch(commandName)
		{
		// Only clients send the password. The server player never logs in this way.
		case "adminpw":
			//Send the adminpw to the server 
			if(!Network.isServer && commandValue.Length > 0)
				networkView.RPC("AdminLogin",RPCMode.Server,commandValue,Global.myPlayer.netPlayer);
			
			break;
		// The limiters are removed before the length checks, so they do not count toward the
		// minimum of 2 characters or toward maxStringLen.
		case "name":
			//Removes demo limiters to keep demos in sync
			commandValue = commandValue.Replace(Global.demoFileLimiter1, "");	
			commandValue = commandValue.Replace(Global.demoFileLimiter2, "");
				
			//disallow short names
			if(commandValue.Length > 1)
			{
				//limit name length to keep demo lines a certain length
				if(commandValue.Length > Global.maxStringLen)
					commandValue = commandValue.Remove(Global.maxStringLen);

				//Check for a duplicate name, if we find one disallow it
				bool isUnique = true;
				cPlayer curPlayer = null;

				for(int i = 0; i < Global.playersArray.length; i++)
				{
					curPlayer = (cPlayer) Global.playersArray[i];

					// The comparison is exact and case-sensitive. The player's own current name
					// also counts as taken.
					if(curPlayer.name == commandValue)
					{
						isUnique = false;
						AddChatEntry(LNG.Get("CONSOLE_NOTNAME"));
						break;
					}
				}

				//if it's not a duplicate set the name and flag it to be changed
				if(isUnique)
				{
					Global.myPlayer.name = commandValue;
					Global.changeNameFlag = true;
					AddChatEntry(LNG.Get("CONSOLE_NAME1")+commandValue);
				}
			}
			else
				AddChatEntry(LNG.Get("CONSOLE_NAME2")+Global.myPlayer.name);
			
			break;
		case "kick":
			if(commandValue.Length > 0)
			{
				if(Network.isServer)
					KickPlayer(commandValue);
				else
					networkView.RPC("KickPlayer",RPCMode.Server,commandValue,Global.myPlayer.netPlayer);
				}
			break;
		case "restart":

			if(Network.isServer)
				Global.restartFlag = true;
			else
				networkView.RPC("Restart",RPCMode.Server,Global.myPlayer.netPlayer);
						
			break;
		
		case "restartServer":
			
			if(Network.isServer)
				Global.restartServerFlag = true;
			else
				networkView.RPC("RestartServer",RPCMode.Server,Global.myPlayer.netPlayer);
			break;
		case "setpw":
			
			// Unlike setadminpw, an empty value is accepted here.
			if(Network.isServer)
				Network.incomingPassword = commandValue.ToLower();
			else
				networkView.RPC("SetPW", RPCMode.Server, Global.myPlayer.netPlayer, commandValue);

			break;

		case "setadminpw":
			if(commandValue.Length > 0)
			{
				if(Network.isServer)
					Global.adminPassword = commandValue.ToLower();
				else
					networkView.RPC("SetAdminPW", RPCMode.Server, Global.myPlayer.netPlayer, commandValue);
			}

			break;

		case "volume":

			// The parsed value is passed on unclamped. The reply reports Global.volume after the
			// call.
			if(commandValue.Length > 0 && int.TryParse(commandValue, out int tmpVol))
			{
				SoundManager.SetGlobalVolume(tmpVol);
				AddChatEntry(LNG.Get("CONSOLE_VOLUME1")+Global.volume);
			}
			else
				AddChatEntry(LNG.Get("CONSOLE_VOLUME2")+Global.volume);
			
			break;
		
		
		case "startdemo":


			//Limit the demo name length before recording
			if(commandValue.Length > 0)
			{
				if(commandValue.Length > Global.maxStringLen)
					commandValue = commandValue.Remove(Global.maxStringLen);
		
				DemoManager.StartRecordDemo(commandValue);
				
				
				AddChatEntry(LNG.Get("CONSOLE_DEMO1"));
			}
			else
				AddChatEntry(LNG.Get("CONSOLE_DEMO2"));	
			
			break;
				
		case "stopdemo":

			if(Global.recordDemo)
			{
				DemoManager.StopRecordDemo();
				AddChatEntry(LNG.Get("CONSOLE_DEMO3"));	
			}
			else
				AddChatEntry(LNG.Get("CONSOLE_DEMO4"));	
			
			break;

		case "inpol":

			AddChatEntry(LNG.Get("CONSOLE_EXPOL2")+Global.interpolation);		

			break;

		case "tuneInpol":
			if(commandValue.Length > 0 && int.TryParse(commandValue, out int tmpInpol))
			{
				// For example, "/tuneInpol 35" stores 20 and "-3" stores 0.
				Global.tuneInpol = Mathf.Clamp(tmpInpol, 0, 20);

				AddChatEntry(LNG.Get("CONSOLE_TUNEINPOL1")+Global.tuneInpol);
			}
			else
				AddChatEntry(LNG.Get("CONSOLE_TUNEINPOL2")+Global.tuneInpol);	
			break;

		case "help":
				AddChatEntry(LNG.Get("CONSOLE_HELP_NAME"));
				AddChatEntry(LNG.Get("CONSOLE_HELP_VOLUME"));
				AddChatEntry(LNG.Get("CONSOLE_HELP_TUNEINPOL"));
			    AddChatEntry(LNG.Get("CONSOLE_HELP_ADMINPW"));
				AddChatEntry(LNG.Get("CONSOLE_HELP_KICK"));
				AddChatEntry(LNG.Get("CONSOLE_HELP_SETADMINPW"));
	            AddChatEntry(LNG.Get("CONSOLE_HELP_SETPW"));
		        AddChatEntry(LNG.Get("CONSOLE_HELP_RESTART"));
				AddChatEntry(LNG.Get("CONSOLE_HELP_RESTARTSERVER"));
				AddChatEntry(LNG.Get("CONSOLE_HELP_DEMO1"));
				AddChatEntry(LNG.Get("CONSOLE_HELP_DEMO2"));
		
			break;

		default:
			AddChatEntry(LNG.Get("CONSOLE_UNKNOWNCOMMAND")+commandName);
			break;
		}
	}

	[RPC]
	//this is how you attempt to log in on a server
	//everything prefaced with RPC is a function available to be called by another player in a network message
	public void AdminLogin(string pw, NetworkPlayer claimed, NetworkMessageInfo info)
	{
		//The request counts for the player who sent it, whoever it names
		NetworkPlayer wannabeAdmin = info.sender;

		//Declare a string so we can set it based on what happens here
		string replyMsg = "";

		//if the admin pw is correct, this is my processing
		if(pw.ToLower() == Global.adminPassword.ToLower())
		{
			//Set the player with that netplayer to be an admin, it'll be resent to all clients for their use
			cPlayer tmpPlayer = null;

			for(int i = 0; i < Global.playersArray.length; i++)
			{
				tmpPlayer = (cPlayer) Global.playersArray[i];
				// Only the first player with this NetworkPlayer is marked.
				if(tmpPlayer.netPlayer == wannabeAdmin)
				{
					tmpPlayer.isAdmin = true;
					break;
				}
			}

			
			
			replyMsg = LNG.Get("CONSOLE_YOUAREADMIN");
			
		}
		else
			replyMsg = LNG.Get("CONSOLE_WRONGADMINPW");
		
		//Send a reply back to the user telling them whether they got in or didn't.
		networkView.RPC("AddChatEntry",wannabeAdmin,replyMsg);
		
	}

	[RPC]
	public void Restart(NetworkPlayer claimed, NetworkMessageInfo info)
	{
		// The claimed parameter is ignored. Permission is always checked against info.sender.
		NetworkPlayer wannabeAdmin = info.sender;
		if(IsAdmin(wannabeAdmin))
			Global.restartFlag = true;
		else
			networkView.RPC("AddChatEntry",wannabeAdmin,LNG.Get("CONSOLE_NOTADMIN"));

	}

	[RPC]
	public void RestartServer(NetworkPlayer claimed, NetworkMessageInfo info)
	{
		NetworkPlayer wannabeAdmin = info.sender;
		if(IsAdmin(wannabeAdmin))
			Global.restartServerFlag = true;
		else
			networkView.RPC("AddChatEntry",wannabeAdmin,LNG.Get("CONSOLE_NOTADMIN"));
		
	}
	
	[RPC]
	public void SetPW(NetworkPlayer claimed, string newPW, NetworkMessageInfo info)
	{
		NetworkPlayer wannabeAdmin = info.sender;
		if(IsAdmin(wannabeAdmin))
			Network.incomingPassword = newPW.ToLower();
		else
			networkView.RPC("AddChatEntry",wannabeAdmin,LNG.Get("CONSOLE_NOTADMIN"));

	}
	
	[RPC]
	public void SetAdminPW(NetworkPlayer claimed, string newPW, NetworkMessageInfo info)
	{
		NetworkPlayer wannabeAdmin = info.sender;
		if(IsAdmin(wannabeAdmin))
			Global.adminPassword = newPW.ToLower();
		else
			networkView.RPC("AddChatEntry",wannabeAdmin,LNG.Get("CONSOLE_NOTADMIN"));

		
	}
	
	[RPC]
	public void KickPlayer(string name, NetworkPlayer claimed, NetworkMessageInfo info)
	{
		NetworkPlayer wannabeAdmin = info.sender;

		if(IsAdmin(wannabeAdmin))
			KickPlayer(name);
		else
			networkView.RPC("AddChatEntry",wannabeAdmin,LNG.Get("CONSOLE_NOTADMIN"));
		
	}

	public void KickPlayer(string name)
	{
		cPlayer tmpPlayer = null;
						
		// There is no break, so every player whose name matches exactly is disconnected.
		for(int i = 0; i < Global.playersArray.length; i++)
		{
			tmpPlayer = (cPlayer) Global.playersArray[i];
					
			if(tmpPlayer.name == name)
			{
				Network.CloseConnection(tmpPlayer.netPlayer, true);
			}
		}
	}

	/// <summary>
	/// This returns false when no player in playersArray has this NetworkPlayer.
	/// </summary>
	public bool IsAdmin(NetworkPlayer wannabeAdmin)
	{
		//Checks if a player has been marked as an admin on the server

		cPlayer tmpPlayer = null;
		bool result = false;

		for(int i = 0; i < Global.playersArray.length; i++)
		{
			tmpPlayer = (cPlayer) Global.playersArray[i];
			if(tmpPlayer.netPlayer == wannabeAdmin)
			{
				result = tmpPlayer.isAdmin;
				break;
			}
		}

		return result;
	}



}
