/*
 * Records a match to text lines and plays them back. While recording, Update refreshes the tagged
 * player list once a second through UpdatePlayers. Each tick it appends the ball and every player
 * to Global.demoBuffer, writes the buffer with DemoManager.WriteDemoLine and clears it. While
 * playing, the first frame hands the ball over to a DemoBlob. Each later tick reads one line and
 * moves, spawns or removes objects, or updates score, minute and chat. players, playerTeam and
 * playerName are parallel arrays matched by index.
 */
using System;
using UnityEngine;

[Serializable]
public class DemoRecorder : MonoBehaviour
{
	public Transform goalk1;
	public Transform goalk2;
	public GameObject blobPrefab;
	public GUIText refereeText;
	public Chat chatScript;
	
	private GameObject[] players;
	/// <summary>
	/// Also acts as the playback setup flag: while it is 0, the first-frame setup in Update has not
	/// run yet.
	/// </summary>
	private float nextUpdateTime = 0f;
	private float nextPlayerListUpdate = 0f;
	private int curMinute = 0;
	private int score1 = 0;
	private int score2 = 0;
	/// <summary>
	/// 1 when the spine's first material has the instance name tested in UpdatePlayers, otherwise
	/// 0.
	/// </summary>
	private int[] playerTeam;
	private string[] playerName;

	public void Start()
	{
		refereeText.text = LNG.Get("GAME_GREEN") + " " + score1 + " : " + score2 + " " + LNG.Get("GAME_YELLOW") + "\n\n" + curMinute + ".";
	}

	public void Update()
	{
		if(Global.recordDemo)
		{
			if(Time.time > nextPlayerListUpdate)
			{
				// The first call fills names but not playerTeam. Sampling is held back one second
				// so the next refresh, which runs first in that frame, can fill the teams.
				if(UpdatePlayers())
					nextUpdateTime = Time.time + 1f;
				
				nextPlayerListUpdate = Time.time + 1f;
			}
			
			if(Time.time > nextUpdateTime)
			{
				Global.demoBuffer = Global.demoBuffer + "b:" + Global.football.position.x + ":" + Global.football.position.y + ":" + Global.football.position.z + ";";

				for(int i = 0; i < players.Length; i++)
				{
					if(players[i])
					{
						if(players[i].transform != null)
						{
							// Entry format is "name:x:y:z:team;", after a leading "b:x:y:z;" for
							// the ball.
							Global.demoBuffer = Global.demoBuffer + players[i].transform.name + ":" + players[i].transform.position.x + ":" + players[i].transform.position.y + ":" + players[i].transform.position.z + ":" + playerTeam[i] + ";";
						}
					}
				}
				
				DemoManager.WriteDemoLine(Global.demoBuffer);
				
				Global.demoBuffer = String.Empty;
				// For example, a bufferPerSecond of 10 writes one line every 0.1 s.
				nextUpdateTime = Time.time + 1f / Global.bufferPerSecond;
			}
		}
		else if(Global.playDemo)
		{
			if(nextUpdateTime == 0f) 
			{
				players = GameObject.FindGameObjectsWithTag("Player");
				
				// Removing the ball's physics and behaviour leaves DemoBlob to move it from
				// recorded positions.
				Destroy(Global.football.rigidbody);
				
				FootballBehaviour fb = (FootballBehaviour)Global.football.GetComponent(typeof(FootballBehaviour));
				Destroy(fb);
				Global.football.gameObject.AddComponent(typeof(DemoBlob));
				
				Global.football.SendMessage("FindBallShadow");
			}
			
			if (Time.time > nextUpdateTime)
			{
				string curLine = DemoManager.ReadDemoLine();
				// Lines end with ';', so the last split entry is empty. It reaches the final
				// branch, matches no player and is skipped by the empty-name checks.
				string[] actors = curLine.Split(';');
				
				for(int i = 0; i < actors.Length; i++)
				{
					string[] actor = actors[i].Split(':');
					bool isBall = false;
					bool isInfo = false;
					Transform obj = null;

					if(actor[0] == "b")
					{
						obj = Global.football;
						isBall = true;
					}
					else if(actor[0] == "g1")
						obj = goalk1;
					else if(actor[0] == "g2")
						obj = goalk2;
					else if(actor[0] == "t")
					{
						curMinute = Convert.ToInt32(actor[1]);
						isInfo = true;
					}
					else if(actor[0] == "s1")
					{
						score1 = Convert.ToInt32(actor[1]);
						isInfo = true;
					}
					else if(actor[0] == "s2")
					{
						score2 = Convert.ToInt32(actor[1]);
						isInfo = true;
					}
					else if(actor[0] == "d")
					{
						for(int j = 0; j < players.Length; j++)
						{
							// Handles the "d:name;" entries that UpdatePlayers writes.
							if(players[j].name == actor[1])
							{
								DestroyImmediate(players[j]);
								players = GameObject.FindGameObjectsWithTag("Player");
							}
						}
					}
					else if(actor[0] == "c")
					{
						chatScript.AddChatEntry(actor[1]);
					}
					else
					{
						for(int j = 0; j < players.Length; j++)
						{
							if(players[j].name == actor[0])
							{
								obj = players[j].transform;
								// Known players take the ball path: they receive Tick with the
								// position and, when a fifth field exists, SetTeam.
								isBall = true;
								break;
							}
						}
						
						// An unknown name spawns a blob at the origin and names it. The list is
						// then queried again. Because isBall stays false, the blob is placed
						// directly by position in this same pass.
						if(obj == null && actor[0] != String.Empty)
						{
							GameObject newBlob = (GameObject)Instantiate(blobPrefab, Vector3.zero, Quaternion.identity);
							obj = newBlob.transform;
							obj.name = actor[0];
							players = GameObject.FindGameObjectsWithTag("Player");
						}
					}
					
					// For example, scores 2 and 1 at minute 45 show the green label, "2 : 1", the
					// yellow label, a blank line and "45.".
					if(isInfo)
						refereeText.text = LNG.Get("GAME_GREEN") + " " + score1 + " : " + score2 + " " + LNG.Get("GAME_YELLOW") + "\n\n" + curMinute + ".";

					if(obj != null && obj.name != String.Empty)
					{
						if(isBall)
						{
							obj.SendMessage("Tick", new Vector3((float)Convert.ToDouble(actor[1]), (float)Convert.ToDouble(actor[2]), (float)Convert.ToDouble(actor[3])));
							
							if(actor.Length > 4)
								obj.SendMessage("SetTeam", Convert.ToInt32(actor[4]));
						}
						else
						{
							// Goalkeepers are placed directly.
							obj.position = new Vector3((float)Convert.ToDouble(actor[1]), (float)Convert.ToDouble(actor[2]), (float)Convert.ToDouble(actor[3]));
						}
					}
				}
				
				nextUpdateTime = Time.time + 1f / Global.bufferPerSecond;
			}
		}
	}

	/// <summary>
	/// Replaces players with the current tagged list and rebuilds playerName and playerTeam. Each
	/// old player missing from the new list adds "d:name;" to Global.demoBuffer. Returns true only
	/// on the first call, when players was null.
	/// </summary>
	public bool UpdatePlayers()
	{
		if(players != null)
		{
			GameObject[] newPlayers = GameObject.FindGameObjectsWithTag("Player");
			
			for(int i = 0; i < players.Length; i++)
			{
				bool found = false;
				
				for(int j = 0; j < newPlayers.Length; j++)
				{
					if(players[i] == newPlayers[j])
					{
						found = true;
						break;
					}
				}
				
				if(!found)
					Global.demoBuffer = Global.demoBuffer + "d:" + playerName[i] + ";";
			}
			
			players = newPlayers;
			
			playerTeam = new int[players.Length];
			playerName = new string[players.Length];
			for(int i = 0; i < players.Length; i++)
			{
				Transform spine = players[i].transform.Find("spine");
				playerTeam[i] = spine.renderer.materials[0].name == "blob-material.2 (Instance)" ? 1 : 0;
				playerName[i] = players[i].transform.name;
			}
		}
		else
		{
			players = GameObject.FindGameObjectsWithTag("Player");
			playerName = new string[players.Length];
			for(int i = 0; i < players.Length; i++)
				playerName[i] = players[i].transform.name;
			return true;
		}
		
		return false;
	}
}
