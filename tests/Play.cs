using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game in this process as the start does: the same levels and console commands, with
/// frames stepped at a fixed deltaTime.
/// </summary>
public static class Play
{
	public const float Frame = 0.02f;

	/// <summary>A fresh engine and fresh game statics, the levels registered, and a new data folder.</summary>
	public static string Fresh(bool startLoader = true)
	{
		Engine.Reset();
		foreach (Type t in typeof(Global).Assembly.GetTypes().Where(t => t.TypeInitializer != null))
			t.TypeInitializer.Invoke(null, null);
		UnityEngine.Network.sendRate = 15;
		MasterServer.dedicatedServer = false;
		string data = Path.Combine(Path.GetTempPath(), "blobfoot-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Application.dataPath = data;
		Levels.Register();
		if (startLoader)
			Engine.Start("loader");
		return data;
	}

	public static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Step(Frame);
	}

	public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds / Frame));

	/// <summary>Each command as typed at the console, followed by two frames.</summary>
	public static void Do(params string[] commands)
	{
		foreach (string c in commands)
		{
			Commands.Run(c);
			Frames(2);
		}
	}

	public static string Screen => Commands.ScreenText();

	/// <summary>A singleplayer match with these team sizes, the menu closed by joining a team or not.</summary>
	public static void Singleplayer(int green, int yellow, string join = null)
	{
		Do("click Singleplayer", "slide 0 " + green, "slide 1 " + yellow, "click Start Game");
		Frames(5);
		if (join != null)
			Do("click " + join);
	}
}
