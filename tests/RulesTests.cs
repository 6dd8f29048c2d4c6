/*
 * Checks the match rules through whole-game runs: scoring and own goals, added time and game over,
 * dedicated-server restarts, bot speed and idling, the reach of a shot, the fitness bar, version
 * and name checks, chat admin rights, and the smoothing of remote state. Each test calls
 * Play.Fresh, sets up a singleplayer game and drives it with menu actions, frames and seconds.
 * GoalInto scores by moving the ball behind a goal, and State builds a network state stream in the
 * order the receivers read it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: referee, bots, the player's shot, the HUD and the network play.</summary>
public class RulesTests
{
	/// <summary>
	/// Places the ball 25.5 units out on the chosen side, lets one frame notice the goal, then
	/// waits 2.2 s, long enough for the reset after a goal that the next step relies on.
	/// </summary>
	static void GoalInto(bool leftGoal)
	{
		Global.football.position = new Vector3(leftGoal ? -25.5f : 25.5f, 1, 0);
		Play.Frames(1);
		Play.Seconds(2.2f);
	}

	[Fact]
	public void GoalsScoreForTheOtherSideAndAnOwnGoalIsMarked()
	{
		Play.Fresh();
		Play.Singleplayer(0, 0, "Join Green");
		Global.lastPlayerTouchingBall = Global.myPlayer.netPlayer;
		// Green defends the left goal, so the player's ball into it is an own goal, 0:1; the bot's
		// goal, credited by name, makes 0:2; clearing the bot name lets the player's goal on the
		// right count as 1:2.
		GoalInto(true);
		Global.lastBotTouchingBall = "[BOT7]";
		GoalInto(true);
		Global.lastBotTouchingBall = string.Empty;
		GoalInto(false);
		Assert.Equal(new[] { "0. ( 0:1 ) Blobinho (OG)", "0. ( 0:2 ) [BOT7]", "1. ( 1:2 ) Blobinho" },
			Enumerable.Range(0, Statistic.goalStats.length).Select(i => (string)Statistic.goalStats[i]));
		Assert.Contains("Green  1 : 2  Yellow", Play.Screen);
		Assert.Equal(0, Global.football.position.x + Global.football.position.z);
	}

	[Fact]
	public void EachGoalAddsTimeAndTheGameEndsOnlyNearMidfieldThenRestarts()
	{
		Play.Fresh();
		Play.Singleplayer(0, 0, "Join Specs");
		Global.lastBotTouchingBall = "[BOT0]";
		GoalInto(false);
		Global.lastBotTouchingBall = "[BOT0]";
		GoalInto(false);
		// Two goals add twice half a match minute: 2 * 0.5 * 360 / 90 seconds.
		Global.timeElapsed = Global.gameDuration + 3.9f;
		Global.football.position = new Vector3(0, 0.3f, 0);
		Play.Frames(1);
		Assert.False(Global.gameOverFlag);
		Global.football.position = new Vector3(15, 0.3f, 0);
		Play.Seconds(0.2f);
		Assert.False(Global.gameOverFlag);
		Global.football.position = new Vector3(5, 0.3f, 0);
		Play.Frames(2);
		Assert.True(Global.gameOverFlag);
		Assert.Contains("=== GAME OVER ===", Play.Screen);
		Assert.True(Global.football.position.y < -999);
		// Restart clears the flag and the goals, and 2.2 s later the clock is back near zero.
		Play.Do("press Esc", "click Restart Match");
		Assert.False(Global.gameOverFlag);
		Assert.Equal(0, Statistic.goalsA);
		Play.Seconds(2.2f);
		Assert.InRange(Global.timeElapsed, 0, 0.3f);
	}

	[Fact]
	public void ADedicatedServerDropsTheHudAndRestartsTheMatchAfterGameOver()
	{
		Play.Fresh();
		// With the dedicated-server flag setup must log no exception, and after game over the
		// match restarts on its own within about 10 s.
		MasterServer.dedicatedServer = true;
		Assert.DoesNotContain("Exception", Play.Logged(() => Play.Singleplayer(0, 0, "Join Specs")));
		Global.timeElapsed = Global.gameDuration + 1;
		Play.Frames(2);
		Assert.True(Global.gameOverFlag);
		Play.Seconds(10.2f);
		Assert.False(Global.gameOverFlag);
	}

	[Fact]
	public void BotsAreSlowerWhenEasyAndStandStillWhileTheMenuIsOpenOrNoBallIsThere()
	{
		Play.Fresh();
		Play.Singleplayer(1, 1);
		BotAI[] bots = Object.FindObjectsOfType(typeof(BotAI)).Cast<BotAI>().ToArray();
		// The bots here run at the easy speed, 8 · 0.7 = 5.6.
		Assert.All(bots, b => Assert.Equal(8 * 0.7f, b.speed, 3));
		Vector3[] before = bots.Select(b => b.transform.position).ToArray();
		// With the menu still open the bots only settle to height 0.05 over a second; after Esc
		// they move.
		Play.Seconds(1);
		Assert.Equal(before.Select(p => new Vector3(p.x, 0.05f, p.z)), bots.Select(b => b.transform.position));
		Play.Do("press Esc");
		Play.Seconds(1);
		Assert.NotEqual(before[0], bots[0].transform.position);
		// With no ball, Update again leaves x and z alone and only sets the height.
		Global.football = null;
		Vector3[] moved = bots.Select(b => b.transform.position).ToArray();
		foreach (BotAI bot in bots)
			bot.Update();
		Assert.Equal(moved.Select(p => new Vector3(p.x, 0.05f, p.z)), bots.Select(b => b.transform.position));
	}

	[Fact]
	public void AShotReachesTheBallOnlyWithinReachTheBallKeepsToItsTopSpeedAndTheBarFollowsFitness()
	{
		Play.Fresh();
		Play.Singleplayer(0, 0, "Join Green");
		Global.football.position = Play.Me.position + new Vector3(2.5f, 0.3f, 0);
		// 2.5 units away is out of reach, so holding Fire1 for 0.3 s leaves the ball still; at 1.5
		// units the shot lands, the ball moves faster than 3 and team A counts one contact.
		Play.Do("hold Fire1");
		Play.Seconds(0.3f);
		Assert.Equal(0, Global.football.rigidbody.velocity.x);
		Global.football.position = Play.Me.position + new Vector3(1.5f, 0.3f, 0);
		Play.Seconds(0.3f);
		Assert.True(Global.football.rigidbody.velocity.magnitude > 3);
		Assert.Equal(1, Statistic.teamAballContacts);
		// A speed of 50, from (40, 0, 30), is cut back to about 25 within one frame.
		Global.football.rigidbody.velocity = new Vector3(40, 0, 30);
		Play.Frames(1);
		Assert.InRange(Global.football.rigidbody.velocity.magnitude, 24.5f, 25.5f);

		// The bar is twice the fitness in pixels, so 37.5 gives 75; joining the spectators removes
		// it.
		Global.playerFitness = 37.5f;
		Play.Frames(1);
		GUITexture bar = (GUITexture)GameObject.Find("fitnessBar").GetComponent(typeof(GUITexture));
		Assert.Equal(75, bar.pixelInset.height);
		Play.Do("press Esc", "click Join Specs");
		Assert.False(GameObject.Find("fitnessBar"));
	}

	[Fact]
	public void AnotherServerVersionDisconnectsWithAnError()
	{
		Play.Fresh();
		Play.Singleplayer(0, 0);
		InGameMenu menu = (InGameMenu)Object.FindObjectOfType(typeof(InGameMenu));
		// A server reporting another version string sends the client back to the loader level with
		// a message.
		menu.InitNewPlayer("beta4", 0, 60, false, 0, 0, Vector3.zero);
		Play.Frames(2);
		Assert.Equal("loader", Application.loadedLevelName);
		Assert.Contains("Server is running another version", Play.Screen);
	}

	[Fact]
	public void ATakenNameGetsANumberAndOnlyAnAdminIsAdmin()
	{
		Play.Fresh();
		Play.Singleplayer(0, 0, "Join Specs");
		InGameMenu menu = (InGameMenu)Object.FindObjectOfType(typeof(InGameMenu));
		// Another player has joined as Blobinho, so the local player becomes Blobinho1 once
		// players are initialised.
		menu.JoinTeam(new NetworkPlayer(1), "Blobinho", 1);
		menu.InitPlayersDone();
		Assert.Equal("Blobinho1", Global.myPlayer.name);

		Chat chat = (Chat)Object.FindObjectOfType(typeof(Chat));
		NetworkPlayer one = new NetworkPlayer(1);
		NetworkMessageInfo fromOne = new NetworkMessageInfo { sender = one }, fromTwo = new NetworkMessageInfo { sender = new NetworkPlayer(2) };
		Assert.False(chat.IsAdmin(one));
		Engine.Call(chat, "AdminLogin", new object[] { "wrong", one }, fromOne);
		Assert.False(chat.IsAdmin(one));
		// The admin password is kept in lower case; typed as it was set, it still logs in.
		Play.Chat("/setadminpw Chief");
		Engine.Call(chat, "AdminLogin", new object[] { "Chief", one }, fromOne);
		Assert.True(chat.IsAdmin(one));
		Assert.False(chat.IsAdmin(new NetworkPlayer(2)));
		// A request counts for the player who sent it, not for the one it names.
		Engine.Call(chat, "SetPW", new object[] { one, "taken" }, fromTwo);
		Engine.Call(chat, "SetAdminPW", new object[] { one, "taken" }, fromTwo);
		Engine.Call(chat, "Restart", new object[] { one }, fromTwo);
		// Player two is no admin, so the server password, the lower-case admin password and the
		// restart flag all keep their values.
		Assert.Equal(("singleplayer123", "chief", false), (UnityEngine.Network.incomingPassword, Global.adminPassword, Global.restartFlag));
	}

	/// <summary>
	/// Writes rotation, position, then for a figure its animation, arrow and trail, and last the
	/// velocity; the ball's stream skips the figure fields, and the written bytes go into a new
	/// stream read from the start.
	/// </summary>
	static BitStream State(Vector3 pos, bool blob, Vector3 velocity = default)
	{
		BitStream w = new BitStream(null);
		Quaternion rot = Quaternion.identity;
		int ani = 1;
		float arrow = 0;
		bool trail = false;
		w.Serialize(ref rot);
		w.Serialize(ref pos);
		if (blob)
		{
			w.Serialize(ref ani);
			w.Serialize(ref arrow);
			w.Serialize(ref trail);
		}
		w.Serialize(ref velocity);
		return new BitStream(w.data);
	}

	[Fact]
	public void RemoteFiguresAndTheBallAreDrawnBetweenTheTwoStatesAroundTheRenderTime()
	{
		Play.Fresh();
		Play.Singleplayer(0, 0, "Join Specs");
		InGameMenu menu = (InGameMenu)Object.FindObjectOfType(typeof(InGameMenu));
		GameObject blob = (GameObject)Object.Instantiate(menu.playerPrefab);
		blob.networkView.ownerPlayer = new NetworkPlayer(1);
		blob.SendMessage("OnNetworkInstantiate", new NetworkMessageInfo());
		// With player 1 as owner of the figure and the ball, the streamed states below drive their
		// positions.
		Global.football.networkView.ownerPlayer = new NetworkPlayer(1);
		Play.Frames(1);
		BlobNetCode netCode = (BlobNetCode)blob.GetComponent(typeof(BlobNetCode));
		FootballBehaviour ball = (FootballBehaviour)Global.football.GetComponent(typeof(FootballBehaviour));
		double now = UnityEngine.Network.time;
		// States 100 ms apart; the render time, 60 ms back, lies 40 % of the way from the second to the newest.
		for (int i = 0; i < 3; i++)
		{
			NetworkMessageInfo info = new NetworkMessageInfo { timestamp = now - 0.2 + i * 0.1 };
			Engine.Call(netCode, "OnSerializeNetworkView", new object[] { State(new Vector3(10 * i, 0, 0), true) }, info);
			Engine.Call(ball, "OnSerializeNetworkView", new object[] { State(new Vector3(0, 0, 10 * i), false) }, info);
		}
		Play.Frames(1);
		// 40 % of the way from 10 to 20 is 14; the range allows for frame timing.
		Assert.InRange(blob.transform.position.x, 13, 15.5f);
		Assert.InRange(Global.football.position.z, 13, 15.5f);

		// Without new states the figure's collider runs ahead at most maxExpolDur (0.2 s) of the last velocity;
		// Network.time is real time.
		Engine.Call(netCode, "OnSerializeNetworkView", new object[] { State(new Vector3(20, 0, 0), true, new Vector3(10, 0, 0)) }, new NetworkMessageInfo { timestamp = now });
		System.Threading.Thread.Sleep(500);
		Play.Frames(1);
		// 0.5 s passes but only 0.2 s of the velocity 10 counts: 20 + 10 · 0.2 = 22.
		Assert.InRange(blob.transform.Find("collider").position.x, 21.5f, 22.5f);
	}
}
