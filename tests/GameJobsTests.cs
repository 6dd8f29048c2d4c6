/*
 * Drives whole game runs in this process through the Play helper. Menu clicks, sliders, held keys
 * and chat lines go in as console commands, and frames step at 0.02 s. The tests then read the
 * console screen text, the game's statics and scene objects. Each test starts from Play.Fresh with
 * new statics and a new data folder, except where a test passes the old folder back to read what
 * the last run wrote.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs of one process, run through the start's levels and console.</summary>
public class GameJobsTests
{
	[Fact]
	public void MainMenuOpensEveryWindowAndAFailedConnectEndsInTheErrorWindow()
	{
		Play.Fresh();
		foreach (string window in new[] { "Multiplayer", "Singleplayer", "Demoplayer", "Connect to IP", "Start Server", "Options", "Credits" })
		{
			Play.Do("click " + window);
			Assert.Contains("=== " + window + " ===", Play.Screen);
		}
		// Nothing in this test listens on port 25799, so the connect is expected to fail into the
		// Error window.
		Play.Do("click Connect to IP", "type 0 127.0.0.1", "type 1 25799", "click Connect");
		Assert.Contains("=== Error! ===", Play.Screen);
		Assert.Contains("Could not Connect", Play.Screen);
	}

	[Fact]
	public void OptionsAreWrittenOnQuitAndReadAtTheNextStart()
	{
		string data = Play.Fresh();
		// The numbers after slide, toggle and type name the screen's controls by their {n} index.
		// The asserts after the restart show this for the name field, the slider at 40 and the
		// checked box.
		Play.Do("click Options", "type 0 Ronaldinho", "slide 1 40", "toggle 2", "click deutsch");
		Assert.Contains("=== Optionen ===", Play.Screen);
		Play.Do("click Beenden");
		Assert.True(Engine.quit);
		Assert.Contains("playerName=Ronaldinho", File.ReadAllText(Path.Combine(data, "config.ini")));

		// Starting again on the same folder makes the game read the config.ini that quitting
		// wrote, including the German language chosen before.
		Play.Fresh(true, data);
		Play.Do("click Optionen");
		string screen = Play.Screen;
		Assert.Contains("Spitzname:  {0} 'Ronaldinho'", screen);
		Assert.Contains("<40 of 0..100>", screen);
		Assert.Contains("{2} [x]", screen);
		Play.Do("click english");
		Assert.Contains("=== Options ===", Play.Screen);
	}

	[Fact]
	public void BotsPlayASingleplayerMatchWithGoalsKickoffsAndGameOver()
	{
		Play.Fresh();
		Play.Do("click Singleplayer", "slide 0 2", "slide 1 2", "slide 2 1", "slide 3 2", "toggle 4", "click Start Game");
		Play.Frames(5);
		Play.Do("click Join Specs");
		Assert.Equal(60, Global.gameDuration);
		// A goal parks the ball below the field. If no goal comes within 60 seconds of play, the
		// next assert fails.
		while (Statistic.goalsA + Statistic.goalsB == 0 && Global.timeElapsed < 60)
			Play.Frames(1);
		Assert.True(Global.football.position.y < -999);
		Play.Seconds(2.2f);
		Assert.True(Global.football.position.y > -1, "kickoff puts the ball back");
		// 3500 frames are 70 s: a little past the 60 s match, its extra time and the kickoff pauses.
		for (int frame = 0; frame < 3500 && !Global.gameOverFlag; frame++)
			Play.Frames(1);
		Assert.True(Global.gameOverFlag, "the match ends after its time and extra time");
		Play.Frames(2);
		string screen = Play.Screen;
		Assert.Contains("=== GAME OVER ===", screen);
		Assert.Contains("Green  " + Statistic.goalsA + " : " + Statistic.goalsB + "  Yellow", screen);
		Assert.Equal(Statistic.goalsA + Statistic.goalsB, Statistic.goalStats.length);
		Assert.Matches(@"^\d+\. \( [01]:[01] \) \[BOT\d\]$", (string)Statistic.goalStats[0]);
	}

	[Fact]
	public void APlayerRunsSprintsJumpsAimsAndShoots()
	{
		Play.Fresh();
		Play.Singleplayer(0, 0, "Join Green");
		Vector3 start = Play.Me.position;
		Play.Do("hold Vertical", "hold Sprint");
		Play.Seconds(1);
		// Seconds(1) stepped 50 frames of 0.02 s, so more than 9 units means running faster than
		// the 8 a second of the message.
		Assert.True(Play.Me.position.z - start.z > 9, "sprinting runs faster than 8 a second");
		Assert.InRange(Global.playerFitness, 50, 75);
		Assert.Equal(eBlobAni.run, ((BlobAni)Play.Me.GetComponent(typeof(BlobAni))).curAni);
		Assert.InRange(((GUITexture)GameObject.Find("fitnessBar").GetComponent(typeof(GUITexture))).pixelInset.height, 100, 150);
		Play.Do("release Sprint", "release Vertical");
		float tired = Global.playerFitness;
		Play.Seconds(2);
		Assert.True(Global.playerFitness > tired + 5, "fitness recovers");
		Assert.InRange(Camera().x - Play.Me.position.x, -1, 1);

		Play.Do("press Jump");
		Play.Seconds(0.2f);
		Assert.True(Play.Me.position.y > 1);
		Play.Seconds(1);
		// Exactly 0 holds because the character controller clamps y to the ground plane when it
		// lands.
		Assert.Equal(0, Play.Me.position.y);

		Play.Do("mouse 8 -8");
		Assert.True(Global.cursor.position.x > Play.Me.position.x + 3, "the crosshair moves right");
		// The ball is set down just right of and above the player before Fire1 is held.
		Global.football.position = Play.Me.position + new Vector3(0.8f, 0.3f, 0);
		Play.Do("hold Fire1");
		Play.Seconds(0.3f);
		Assert.True(Global.football.rigidbody.velocity.x > 5, "the ball flies toward the crosshair");
	}

	/// <summary>
	/// The leading slash makes Find match only a root object with that name.
	/// </summary>
	static Vector3 Camera() => GameObject.Find("/_MainCamera").transform.position;

	[Fact]
	public void TheIngameMenuAndKeysWork()
	{
		string data = Play.Fresh();
		Play.Singleplayer(1, 0);
		Assert.Contains("[Join Green]  [Join Yellow]  [Join Specs]", Play.Screen);
		Play.Do("press Esc");
		Assert.DoesNotContain("Join Green", Play.Screen);
		// The first Esc closed the menu, and this one opens it again for the team button.
		Play.Do("press Esc", "click Join Yellow");
		Assert.Equal(eTeamID.teamB, Global.myPlayer.team);
		Assert.StartsWith("blob-material.3", Play.Me.Find("spine").renderer.material.name);
		Play.Do("hold ShowStatistics");
		Assert.Contains("Yellow:  Blobinho", Play.Screen);
		Play.Do("release ShowStatistics", "hold F1");
		Assert.Contains("=== Help ===\n<help-en>", Play.Screen);
		Play.Do("release F1", "press NameDisplay", "press TakeScreenshot");
		Assert.False(Global.displayNames);
		Assert.Single(Directory.GetFiles(data, "BlobFoot_Screenshot_*.png"));
		Statistic.goalsA = 3;
		// Restart Match must put the score that was set by hand back to 0.
		Play.Do("press Esc", "click Restart Match");
		Assert.Equal(0, Statistic.goalsA);
		Play.Do("press Esc", "click Disconnect");
		Play.Frames(2);
		Assert.Equal("loader", Application.loadedLevelName);
		// Leaving the match must leave exactly one GameMenu in the loader level.
		Assert.Single(Object.FindObjectsOfType(typeof(GameMenu)));
		Assert.Contains("=== Menu ===\n[Multiplayer]", Play.Screen);
	}

	[Fact]
	public void ChatLinesLocalCommandsAndTutorialTips()
	{
		Play.Fresh();
		Play.Singleplayer(0, 0, "Join Specs");
		Play.Chat("hello there");
		Assert.Contains("Blobinho:  hello there", Play.Screen);
		Play.Chat("/name Kicker");
		Play.Chat("/volume 50");
		Play.Chat("/inpol");
		Play.Chat("/tuneInpol 30");
		Play.Chat("/foo");
		Play.Chat("/help");
		string screen = Play.Screen;
		Assert.Contains("# name set to Kicker", screen);
		Assert.Contains("# volume set to 50", screen);
		// The volume command takes a percent: 50 gives an AudioListener.volume of 0.5.
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.Contains("# interpolation is 60", screen);
		// A requested 30 is expected to be reported back as 20.
		Assert.Contains("# tuneInpol set to 20", screen);
		Assert.Contains("# unknown command - foo", screen);
		Assert.Contains("# '/stopdemo' stop recording demo", screen);
		Assert.False(Global.inGameChatActive);
		// The first tutorial tip is expected on screen within 25 seconds of play.
		Play.Seconds(25);
		Assert.Contains("# You control your character", Play.Screen);
	}

	[Fact]
	public void AGoalBringsWhistleConfettiCrowdSoundAndFlashesThatVanish()
	{
		Play.Fresh();
		Play.Singleplayer(0, 0, "Join Green");
		AudioSource crowd = GameObject.Find("/Crowd").audio;
		Global.football.position = new Vector3(20, 0.3f, 0);
		Play.Frames(1);
		// The ball at x 20, near the goal that x 25.5 scores in, raises the crowd volume to 0.68
		// within one frame. After the goal the volume drops to 0.2.
		Assert.Equal(0.68f, crowd.volume, 2);
		Global.lastPlayerTouchingBall = Global.myPlayer.netPlayer;
		Global.football.position = new Vector3(25.5f, 1, 0);
		Play.Frames(2);
		Assert.Equal(1, Statistic.goalsA);
		// The entry reads minute, score after the goal and scorer: minute 0, 1:0, Blobinho.
		Assert.Equal("0. ( 1:0 ) Blobinho", (string)Statistic.goalStats[0]);
		Assert.True(GameObject.Find("RefereeBlob").audio.isPlaying, "whistle");
		Assert.NotNull(Play.Me.Find("Confetti(Clone)"));
		Assert.NotNull(GameObject.Find("/sound_goal"));
		Assert.Equal(0.2f, crowd.volume, 2);
		Play.Seconds(1.8f);
		// Objects timed by the goal are still alive 1.8 s later. Ten seconds more must remove the
		// confetti and the goal sound.
		Assert.InRange(Object.FindObjectsOfType(typeof(TimedObjectDestructor)).Length, 2, 8);
		Play.Seconds(10);
		Assert.Null(Play.Me.Find("Confetti(Clone)"));
		Assert.Null(GameObject.Find("/sound_goal"));
	}
}
