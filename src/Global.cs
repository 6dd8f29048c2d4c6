/*
 * Static, process-wide game state and settings read and written directly by other classes: the
 * local player and player list, ball tracking, match flags and timing, demo flags and buffer, team
 * sizes, bot difficulty, and network and server options. ResetValues restores the per-match subset
 * before a new round.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Global : MonoBehaviour
{
	public static cPlayer myPlayer;

	/// <summary>
	/// The last toucher is kept as a network player for people and separately as a name for bots.
	/// </summary>
	public static NetworkPlayer lastPlayerTouchingBall;

	public static string lastBotTouchingBall = string.Empty;

	/// <summary>
	/// An untyped UnityScript array, so element types are not checked when entries are added or
	/// read.
	/// </summary>
	public static UnityScript.Lang.Array playersArray = new UnityScript.Lang.Array();

	public static float playerFitness;

	public static Transform football = null;

	public static Vector3 ballVelocity = Vector3.zero;

	public static Transform cursor = null;

	public static bool restartFlag = false;

	public static bool restartServerFlag = false;

	public static bool gameOverFlag = false;

	public static bool showIngameMenu = true;

	public static bool inGameChatActive = false;

	public static bool displayNames = true;

	public static bool initPlayersDone = false;

	public static bool changeNameFlag = false;

	/// <summary>
	/// Field and entry separators for demo text, matching the "s1:..;s2:..;" form DemoManager
	/// builds.
	/// </summary>
	public static string demoFileLimiter1 = ":";

	public static string demoFileLimiter2 = ";";

	public static bool recordDemo = false;

	public static bool playDemo = false;

	public static string demoBuffer = string.Empty;

	public static float bufferPerSecond = 10f;

	public static string demoName = string.Empty;

	public static float gameDuration = 1000f;

	public static float timeElapsed = 0f;

	public static int greenCount = 2;

	public static int yellowCount = 2;

	public static bool singlePlayerFlag = false;

	public static bool tutorial = true;

	public static int botDifficulty = 0;

	public static int ping;

	public static int maxStringLen = 14;

	public static string playerName = "Blobinho";

	public static int volume = 100;

	public static int maxPlayers = 10;

	public static int interpolation = 60;

	public static int tuneInpol = 0;

	public static string password = string.Empty;

	public static string adminPassword = "change me";

	public static bool dedicated = false;

	public static int chatLineTimeout = 30;

	public static string language = "english";

	public static int port = 25678;

	public static bool instantStart = false;

	public static bool aimhelp = false;

	public static string masterServerIp = "203.0.113.10";

	public static int masterServerPort = 12345;

	public static int gameLength = 6;

	public static int conTesterPort = 25001;

	public static int facilitatorPort = 50000;

	public static string version = "beta5";

	public static string build = "062";

	public static string buildDate = "13.11.09";

	/// <summary>
	/// Resets only per-match state, with fitness back to 100; restartServerFlag, changeNameFlag,
	/// demo state and all settings keep their values.
	/// </summary>
	public static void ResetValues()
	{
		playerFitness = 100f;
		restartFlag = false;
		gameOverFlag = false;
		showIngameMenu = true;
		inGameChatActive = false;
		displayNames = true;
		initPlayersDone = false;
		timeElapsed = 0f;
	}
}
