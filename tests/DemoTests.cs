/*
 * Records demos by chat command and replays them from the Demoplayer window in an in-process game.
 * The tests then check the written .bfd text or the replayed scene. The demo text is
 * semicolon-separated key:value fields, with each player given as a name and coordinates and d:
 * marking a player who left.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Demo recording from the chat and playback from the Demoplayer window.</summary>
public class DemoTests
{
	[Fact]
	public void RecordingAMatchWritesScoreMinutesBallPlayersGoalAndChat()
	{
		string data = Play.Fresh();
		Play.Singleplayer(1, 0, "Join Yellow");
		// The stop before any recording and the start without a name are both refused, giving the
		// first two screen messages. Only the third command records, into match1.bfd.
		Play.Chat("/stopdemo");
		Play.Chat("/startdemo");
		Play.Chat("/startdemo match1");
		Play.Seconds(1.5f);
		Play.Chat("hi");
		Global.lastBotTouchingBall = "[BOT0]";
		// With a bot as the last toucher, the ball at x 25.5 scores for Green, which the file must
		// show as s1:1.
		Global.football.position = new Vector3(25.5f, 1, 0);
		Play.Seconds(1);
		Play.Chat("/stopdemo");
		string screen = Play.Screen;
		Assert.Contains("# You didn't record a demo.", screen);
		Assert.Contains("# You have to name the demo.", screen);
		Assert.Contains("# Demo stopped.", screen);
		string demo = File.ReadAllText(Path.Combine(data, "match1.bfd"));
		Assert.StartsWith("\uFEFFs1:0;s2:0;c:# Recording demo.;t:0;b:", demo);
		Assert.Matches(@"\[BOT0\]:[-\d.]+:[-\d.]+:[-\d.]+:1;Blobinho:[-\d.]+:[-\d.]+:[-\d.]+:0;", demo);
		Assert.Contains("c:Blobinho  hi;", demo);
		Assert.Contains("s1:1;", demo);
		Assert.False(Global.recordDemo);
	}

	[Fact]
	public void ADemoIsReplayedWithPlayersTeamsScoreMinuteAndChatUntilItsEnd()
	{
		string data = Play.Fresh();
		// Three lines: a start at minute 0; then a chat line, minute 5, a Green goal and new
		// positions; then a last position for Alice and Bob leaving.
		File.WriteAllLines(Path.Combine(data, "mini.bfd"), new[]
		{
			"s1:0;s2:0;t:0;b:1:0.3:2;Alice:3:0:1:1;Bob:-3:0:-1:0;",
			"c:Alice  hello;t:5;s1:1;b:2:0.3:2;Alice:4:0:1:1;Bob:-4:0:-1:0;",
			"b:6:0.3:2;Alice:5:0:1:1;d:Bob;",
		});
		// A demo name with no file behind it keeps the game in the loader.
		Play.Do("click Demoplayer", "type 0 nothere", "click Play Demo");
		Assert.Equal("loader", Application.loadedLevelName);
		Play.Do("type 0 mini", "click Play Demo");
		Play.Frames(7);
		Assert.True(Global.playDemo);
		GameObject alice = GameObject.Find("Alice");
		Assert.StartsWith("blob-material.2", alice.transform.Find("spine").renderer.material.name);
		Assert.StartsWith("blob-material.3", GameObject.Find("Bob").transform.Find("spine").renderer.material.name);
		Assert.Contains("text refereeText: Green 1 : 0 Yellow |  | 5.", Play.Screen);
		Assert.Contains("Alice  hello", Play.Screen);
		Assert.True(Global.football.position.x > 1);
		Play.Seconds(0.5f);
		// After 0.5 s the third line has been played and the demo is over, so Alice stands at its
		// x of 5 and Bob is gone.
		Assert.Equal(5, alice.transform.position.x, 1);
		Assert.Null(GameObject.Find("Bob"));
		Assert.False(Global.playDemo);
	}

	[Fact]
	public void PlayersWhoLeftAreWrittenAsGoneEvenInTheFirstSecondAndALongDemoNameIsCut()
	{
		string data = Play.Fresh();
		Play.Singleplayer(2, 0, "Join Specs");
		Play.Chat("/startdemo averyveryverylongname");
		Play.Seconds(0.5f);
		Object.Destroy(GameObject.Find("[BOT0]"));
		Play.Seconds(1);
		Object.Destroy(GameObject.Find("[BOT1]"));
		Play.Seconds(1.5f);
		Play.Chat("/stopdemo");
		// The 21-character name is cut to its first 14 characters.
		string demo = File.ReadAllText(Path.Combine(data, "averyveryveryl.bfd"));
		Assert.Contains("d:[BOT0];", demo);
		string gone = demo.Split('\n').First(l => l.Contains("d:[BOT1];"));
		// No text after the line that marks BOT1 gone may still carry a BOT1 position.
		Assert.DoesNotContain("[BOT1]:", demo.Substring(demo.IndexOf(gone) + gone.Length));
	}
}
