using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: plays the engine player's part. It builds the levels, runs the frame loop and takes
/// one console command a line from standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		int data = Array.IndexOf(args, "--data");
		Directory.CreateDirectory(data >= 0 ? args[data + 1] : "data");
		Application.dataPath = Path.GetFullPath(data >= 0 ? args[data + 1] : "data");
		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		new Thread(() =>
		{
			for (string line = System.Console.ReadLine(); line != null; line = System.Console.ReadLine())
				lines.Enqueue(line);
		}) { IsBackground = true }.Start();
		Levels.Register();
		Engine.Start("loader");
		Engine.Run(() =>
		{
			// One command a frame, so that each sees what the one before it did.
			if (Time.time >= Commands.waitUntil && lines.TryDequeue(out string line))
				Commands.Run(line);
		});
	}
}

/// <summary>The console: what a user at the screen, keyboard and mouse would do.</summary>
public static class Commands
{
	public static float waitUntil;

	public static void Run(string line)
	{
		string[] words = line.Trim().Split(' ');
		string rest = string.Join(" ", words.Skip(1));
		float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
		switch (words[0])
		{
			case "click":
				// "CAPTION#2" is the second button with that caption.
				string[] caption = rest.Split('#');
				GUI.click = caption[0];
				GUI.clickNumber = caption.Length > 1 ? int.Parse(caption[1]) : 1;
				break;
			case "type": GUI.set[(int)Number(1)] = string.Join(" ", words.Skip(2)); break;
			case "toggle": GUI.set[(int)Number(1)] = !GUI.screen.Any(l => l.Contains("{" + words[1] + "} [x]")); break;
			case "slide": GUI.set[(int)Number(1)] = Number(2); break;
			case "press": Input.Press(words[1]); break;
			case "hold": Input.Hold(words[1], words.Length > 2 ? Number(2) : 1); break;
			case "release": Input.Release(words[1]); break;
			case "mouse":
				Input.Press("Mouse X", Number(1));
				Input.Press("Mouse Y", Number(2));
				break;
			case "wait": waitUntil = Time.time + Number(1); break;
			case "screen": System.Console.WriteLine(ScreenText()); break;
			case "objects": System.Console.WriteLine(ObjectsText()); break;
			case "quit": Application.Quit(); break;
			case "": break;
			default: System.Console.WriteLine("commands: click CAPTION[#N], type N TEXT, toggle N, slide N VALUE, press NAME, hold NAME [VALUE], release NAME, mouse DX DY, wait SECONDS, screen, objects, quit"); break;
		}
	}

	/// <summary>What the last OnGUI pass drew, then the texts and bars on screen.</summary>
	public static string ScreenText()
	{
		string texts = string.Join("\n", UnityEngine.Object.FindObjectsOfType(typeof(GUIText)).Cast<GUIText>().Where(t => t.enabled)
			.Select(t => "text " + t.name + ": " + t.text.Replace("\n", " | ")));
		string bars = string.Join("\n", UnityEngine.Object.FindObjectsOfType(typeof(GUITexture)).Cast<GUITexture>().Where(t => t.enabled)
			.Select(t => "bar " + t.name + ": " + t.pixelInset.height));
		return "--- screen at " + Time.time.ToString("F1") + "s, level " + Application.loadedLevelName + "\n"
			+ string.Join("\n", GUI.screen) + "\n" + texts + (bars.Length > 0 ? "\n" + bars : string.Empty) + "\n---";
	}

	/// <summary>The root objects with their places.</summary>
	public static string ObjectsText() => "--- objects\n" + string.Join("\n", Engine.scene.Where(g => g.transform.parent == null && g.activeInHierarchy)
		.Select(g => g.name + " " + g.transform.position)) + "\n---";
}
