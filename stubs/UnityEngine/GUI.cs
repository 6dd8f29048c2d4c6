// Stand-in for the engine: the immediate-mode GUI in text, and input. Each OnGUI pass is recorded
// as lines of text (windows, labels, buttons, fields numbered in drawing order); the controls
// return what the start's console set. Input comes from the console too; there is no keyboard,
// mouse, layout, skin or font here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { Return = 13, F1 = 282 }

	public class GUISkin : Object { }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public Font font;
		public GUIStyleState normal = new GUIStyleState();
		public float lineHeight = 16;
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static GUISkin skin;

		/// <summary>What the last finished pass drew, one entry a line.</summary>
		internal static List<string> screen = new List<string>();
		static List<string> drawing = new List<string>();
		static string row;
		static int controls;
		internal static string click;
		/// <summary>Which of the buttons with the clicked caption, counted from 1 in drawing order.</summary>
		internal static int clickNumber = 1;
		internal static readonly Dictionary<int, object> set = new Dictionary<int, object>();

		internal static void Begin()
		{
			drawing = new List<string>();
			row = null;
			controls = 0;
		}

		internal static void End()
		{
			screen = drawing;
			if (click != null)
				Debug.Log("(no button '" + click + "' on the screen)");
			click = null;
			set.Clear();
		}

		internal static void Draw(string item)
		{
			if (row == null)
				drawing.Add(item);
			else
				row += (row.Length > 0 ? "  " : string.Empty) + item;
		}

		internal static void Row(bool open)
		{
			if (!open && !string.IsNullOrEmpty(row))
				drawing.Add(row);
			row = open ? string.Empty : null;
		}

		/// <summary>A numbered control: returns what the console set for it in this pass, else the value drawn.</summary>
		internal static T Control<T>(T value, Func<T, string> show)
		{
			int n = controls++;
			if (set.TryGetValue(n, out object v))
			{
				value = (T)v;
				set.Remove(n);
			}
			Draw("{" + n + "} " + show(value));
			return value;
		}

		internal static bool Pressed(string text)
		{
			Draw("[" + text + "]");
			if (click != text || --clickNumber > 0)
				return false;
			click = null;
			return true;
		}

		/// <summary>A text drawn again right over itself, as a drop shadow is, shows once; an empty one not at all.</summary>
		public static void Label(Rect position, string text, GUIStyle style)
		{
			text = text.TrimEnd('\n');
			if (text.Length > 0 && drawing.LastOrDefault() != text)
				Draw(text);
		}

		public static string TextField(Rect position, string text, int maxLength) => GUILayout.TextField(text, maxLength);

		public static void DragWindow(Rect position) { }

		public static void FocusControl(string name) { }

		public static void SetNextControlName(string name) { }
	}

	public static class GUILayout
	{
		static readonly GUILayoutOption option = new GUILayoutOption();

		public static GUILayoutOption Width(float width) => option;
		public static GUILayoutOption MinWidth(float width) => option;
		public static GUILayoutOption Height(float height) => option;

		/// <summary>Draws the window's title, then its contents.</summary>
		public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text)
		{
			GUI.Draw("=== " + text + " ===");
			func(id);
			return clientRect;
		}

		public static void Label(string text, params GUILayoutOption[] options) => GUI.Draw(text);

		public static void Label(Texture image, params GUILayoutOption[] options) => GUI.Draw("<" + (image ? image.name : "no texture") + ">");

		public static bool Button(string text, params GUILayoutOption[] options) => GUI.Pressed(text);

		public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
		{
			string typed = GUI.Control(text, t => "'" + t + "'");
			return typed.Length > maxLength ? typed.Substring(0, maxLength) : typed;
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => GUI.Control(value, v => (v ? "[x] " : "[ ] ") + text);

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) =>
			Mathf.Clamp(GUI.Control(value, v => "<" + v.ToString(CultureInfo.InvariantCulture) + " of " + leftValue + ".." + rightValue + ">"), leftValue, rightValue);

		public static void Space(float pixels) { }

		public static void FlexibleSpace() { }

		public static void BeginHorizontal(params GUILayoutOption[] options) => GUI.Row(true);

		public static void EndHorizontal() => GUI.Row(false);

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;

		public static void EndScrollView() { }

		public static void BeginArea(Rect screenRect) => GUI.Row(false);

		public static void EndArea() => GUI.Row(false);
	}

	public static class Input
	{
		static readonly Dictionary<string, float> held = new Dictionary<string, float>();
		static readonly HashSet<string> down = new HashSet<string>();
		static readonly HashSet<string> once = new HashSet<string>();
		static bool muted;

		/// <summary>Held until released; value is the axis value.</summary>
		internal static void Hold(string name, float value)
		{
			if (!held.ContainsKey(name))
				down.Add(name);
			held[name] = value;
		}

		internal static void Release(string name) => held.Remove(name);

		/// <summary>Down and held for one frame; for the mouse axes, a movement in this frame.</summary>
		internal static void Press(string name, float value = 1)
		{
			Hold(name, value);
			once.Add(name);
		}

		internal static void EndFrame()
		{
			foreach (string name in once)
				held.Remove(name);
			once.Clear();
			down.Clear();
			muted = false;
		}

		internal static void Clear()
		{
			EndFrame();
			held.Clear();
		}

		public static float GetAxis(string axisName) => !muted && held.TryGetValue(axisName, out float v) ? v : 0;

		public static bool GetButton(string buttonName) => !muted && held.ContainsKey(buttonName);

		public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);

		public static bool GetKey(KeyCode key) => GetButton(key.ToString());

		public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());

		/// <summary>Every button and axis reads as released for the rest of this frame.</summary>
		public static void ResetInputAxes()
		{
			down.Clear();
			muted = true;
		}
	}
}
