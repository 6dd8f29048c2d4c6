/*
 * Starts separate game processes and drives them through their standard input with the same
 * console commands the in-process tests use. Each process gets its own temporary data folder and a
 * config.ini pointing it at a local master server. GameProcess collects standard output on a
 * reader thread and polls it for the text a test waits for, moving a mark past each match so later
 * waits see only newer output. The tests run a HostList listener as the master server, query it
 * over TCP, and check hosting, joining, passwords, synced movement, goals, chat and admin
 * commands.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>One game started as the README says, in its own process, driven through its console.</summary>
sealed class GameProcess : IDisposable
{
	readonly Process process;
	public readonly string data;
	readonly StringBuilder output = new StringBuilder();
	/// <summary>
	/// Offset into output just past the text last matched by Until; Until searches only after it.
	/// </summary>
	int mark;

	public GameProcess(string name, int port, int masterPort, string global = "", string server = "")
	{
		data = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "config.ini"), "[Global]\nmasterServerIp=127.0.0.1\nmasterServerPort=" + masterPort
			+ "\nplayerName=" + name + "\n" + global + "\n[Server]\nport=" + port + "\n" + server + "\n");
		ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Commands).Assembly.Location + "\" --data \"" + data + "\"")
		{ RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		process = Process.Start(start);
		// The handler runs on another thread, so every read and write of output takes its lock.
		process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
		process.BeginOutputReadLine();
	}

	public void Send(params string[] commands)
	{
		foreach (string c in commands)
			process.StandardInput.WriteLine(c);
	}

	/// <summary>Asks for the screen or the objects until the text shows; returns what came up to it.</summary>
	public string Until(string text, string ask = "screen", double seconds = 20)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		string seen;
		do
		{
			Send(ask);
			Thread.Sleep(200);
			lock (output)
				seen = output.ToString(mark, output.Length - mark);
			int at = seen.IndexOf(text, StringComparison.Ordinal);
			if (at >= 0)
			{
				// Example: with mark at 100 and the text of length 5 found at 30 in seen, mark
				// becomes 135 and the returned string ends with the text.
				mark += at + text.Length;
				return seen.Substring(0, at + text.Length);
			}
		} while (DateTime.Now < end);
		throw new Xunit.Sdk.XunitException("'" + text + "' never showed:\n" + seen);
	}

	/// <summary>Where the console's objects list places a root object.</summary>
	public Vector3 Where(string name)
	{
		lock (output)
			mark = output.Length;
		Until("\n" + name + " (", "objects");
		// The second wait starts right after "name (" and stops at the first ")". That leaves text
		// like "1.5, 0, -2" to split into three floats.
		string[] xyz = Until(")", "objects").TrimEnd(')').Split(", ");
		return new Vector3(float.Parse(xyz[0], CultureInfo.InvariantCulture), float.Parse(xyz[1], CultureInfo.InvariantCulture), float.Parse(xyz[2], CultureInfo.InvariantCulture));
	}

	public void Dispose()
	{
		if (!process.HasExited)
		{
			Send("quit");
			if (!process.WaitForExit(5000))
				process.Kill();
		}
	}
}

public class MultiplayerTests
{
	static string Listed(int masterPort)
	{
		using (TcpClient c = new TcpClient("127.0.0.1", masterPort))
		{
			StreamWriter w = new StreamWriter(c.GetStream()) { AutoFlush = true };
			w.Write("LIST\tBlobFoot\n");
			// ReadToEnd blocks until the other side closes the connection.
			return new StreamReader(c.GetStream()).ReadToEnd();
		}
	}

	static void Until(Func<bool> done)
	{
		// At most 60 polls 300 ms apart, about 18 seconds, then one last check that fails the test
		// if the condition is still false.
		for (int i = 0; i < 60 && !done(); i++)
			Thread.Sleep(300);
		Assert.True(done());
	}

	[Fact]
	public void AHostIsListedJoinedAndPlayedWithUntilThePlayerLeaves()
	{
		// Each test uses its own master and game ports, so its processes and listener never share
		// a port with another test's.
		TcpListener master = HostList.Start(23481);
		using (GameProcess alice = new GameProcess("Alice", 25711, 23481, "aimassistance=True"))
		using (GameProcess bob = new GameProcess("Bob", 25712, 23481))
		{
			alice.Send("click Start Server", "type 1 pw", "type 3 3", "click Start Server#2");
			alice.Until("level 1_Stadium");
			alice.Send("click Join Green");
			bob.Send("click Multiplayer");
			bob.Until("*Alice's 1 / 10  [Connect]");
			bob.Send("type 0 pw", "click Connect");
			bob.Until("level 1_Stadium");
			bob.Send("wait 0.5", "click Join Yellow", "hold ShowStatistics");
			string stats = bob.Until("Yellow:  Bob");
			Assert.Contains("Green:  Alice", stats);
			Assert.Matches(@"Ping:  \d+ ms", stats);

			Vector3 seen = alice.Where("Bob");
			bob.Send("release ShowStatistics", "hold Horizontal -1", "wait 1", "release Horizontal");
			Thread.Sleep(2000);
			// Holding Horizontal -1 for a second must move Bob 6 to 10 units toward -x on Alice's
			// side as well.
			Assert.InRange(seen.x - alice.Where("Bob").x, 6, 10);

			// Alice runs to the ball with the button held and shoots; aim assistance sends it to Yellow's goal.
			Vector3 me = alice.Where("Alice");
			// d is the distance from the origin, kept at 0.1 or more so the division stays finite.
			// The axes get the unit vector back toward the origin, and the wait is d / 8 seconds.
			// Example: from (6, 0, 8), d is 10, the axes are -0.6 and -0.8, and the wait is 1.25
			// s.
			float d = Mathf.Max(me.magnitude, 0.1f);
			alice.Send("mouse 20 0", "hold Fire1", "hold Horizontal " + (-me.x / d).ToString(CultureInfo.InvariantCulture),
				"hold Vertical " + (-me.z / d).ToString(CultureInfo.InvariantCulture), "wait " + (d / 8).ToString(CultureInfo.InvariantCulture),
				"release Horizontal", "release Vertical");
			alice.Until("Green  1 : 0  Yellow");
			Assert.True(bob.Where("Football(Clone)").y < -900, "the ball waits below the field for the kickoff on both");
			bob.Send("hold ShowStatistics");
			Assert.Contains("( 1:0 ) Alice", bob.Until("Green  1 : 0  Yellow"));

			bob.Send("quit");
			alice.Send("hold ShowStatistics");
			// Once Bob has quit, Alice's statistics must show no Yellow player and her object list
			// must no longer hold Bob.
			alice.Until("Yellow:  -");
			Assert.DoesNotContain("\nBob (", alice.Until("\n---", "objects"));
		}
		master.Stop();
	}

	[Fact]
	public void ConnectToIpWithAWrongPasswordEndsInTheErrorWindow()
	{
		using (GameProcess host = new GameProcess("Host", 25713, 23482, "", "password=right"))
		using (GameProcess guest = new GameProcess("Guest", 25714, 23482))
		{
			host.Send("click Start Server", "click Start Server#2");
			host.Until("level 1_Stadium");
			guest.Send("click Connect to IP", "type 0 127.0.0.1", "type 1 25713", "type 2 wrong", "click Connect");
			Assert.Contains("Could not Connect", guest.Until("(InvalidPassword)"));
			// Only the password is typed again; the address and port are expected to stay as
			// entered before.
			guest.Send("click Connect to IP", "type 2 right", "click Connect");
			guest.Until("level 1_Stadium");
		}
	}

	[Fact]
	public void ADedicatedServerFromConfigTakesChatAndAdminCommands()
	{
		string data;
		TcpListener master = HostList.Start(23483);
		using (GameProcess server = new GameProcess("Dedi", 25715, 23483, "", "instantStart=True\ndedicated=True\nadminPassword=boss"))
		using (GameProcess clara = new GameProcess("Clara", 25716, 23483))
		{
			server.Until("level 1_Stadium");
			Assert.DoesNotContain("bar fitnessBar", server.Until("\n---"));
			// The first registration runs before the master server's address is read; the game tries again after 10 seconds.
			string host = "HOST\tDedi's\tbeta5\t127.0.0.1\t25715\t";
			Until(() => Listed(23483).Contains(host + "0\t10\t0"));
			clara.Send("click Connect to IP", "type 0 127.0.0.1", "type 1 25715", "click Connect");
			clara.Until("level 1_Stadium");
			foreach (string line in new[] { "hi all", "/restart", "/adminpw nope", "/adminpw boss", "/setpw secret", "/setadminpw chief" })
				clara.Send("press Return", "type 0 " + line, "press Return");
			string said = clara.Until("You are admin now");
			// The /restart sent before logging in and the wrong admin password are both refused
			// first.
			Assert.Contains("# You are not an admin.", said);
			Assert.Contains("# Wrong admin password.", said);
			server.Until("Clara:  hi all");
			// The last fields change once Clara has joined and the password has been set. They
			// return to 0 after the kick and the server restart.
			Until(() => Listed(23483).Contains(host + "1\t10\t1"));
			server.Send("press Return", "type 0 /kick Clara", "press Return");
			clara.Until("level loader");
			server.Send("press Return", "type 0 /restartServer", "press Return");
			server.Until("starting server");
			Until(() => Listed(23483).Contains(host + "0\t10\t0"));
			data = server.data;
		}
		master.Stop();
		// The config is read after both processes have been disposed. It must hold the admin
		// password set by /setadminpw.
		Assert.Contains("adminPassword=chief\n", File.ReadAllText(Path.Combine(data, "config.ini")));
	}
}
