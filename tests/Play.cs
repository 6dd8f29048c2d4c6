using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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

	/// <summary>The game's statics as they start; lists and tables start empty again.</summary>
	static readonly List<(FieldInfo field, object value)> pristine = typeof(Global).Assembly.GetTypes()
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToList();

	/// <summary>A fresh engine and fresh game statics, the levels registered, and a new data folder.</summary>
	public static string Fresh(bool startLoader = true, string data = null)
	{
		Engine.Reset();
		foreach (var (field, value) in pristine)
			field.SetValue(null, value is UnityScript.Lang.Array || value is ICollection && !(value is Array) ? Activator.CreateInstance(value.GetType()) : value);
		UnityEngine.Network.sendRate = 15;
		MasterServer.dedicatedServer = false;
		data = data ?? Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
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

	/// <summary>What the game logged while the action ran.</summary>
	public static string Logged(Action action)
	{
		TextWriter was = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(was); }
		return log.ToString();
	}

	/// <summary>Enter, the text, Enter: a chat line or a command.</summary>
	public static void Chat(string text) => Do("press Return", "type 0 " + text, "press Return");

	public static Transform Me => Global.myPlayer.transform;

	/// <summary>A singleplayer match with these team sizes, the menu closed by joining a team or not.</summary>
	public static void Singleplayer(int green, int yellow, string join = null)
	{
		Do("click Singleplayer", "slide 0 " + green, "slide 1 " + yellow, "click Start Game");
		Frames(5);
		if (join != null)
			Do("click " + join);
	}
}
