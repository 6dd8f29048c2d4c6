/*
 * Records and replays demo files under the application data folder, one text line at a time,
 * tracking the active mode in the static flags on Global. Recording opens a writer on the name
 * plus ".bfd", WriteDemoLine feeds it and StopRecordDemo flushes and closes it; playback opens a
 * reader that ReadDemoLine drains until end of file, where it stops playback itself.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

[Serializable]
public class DemoManager : MonoBehaviour
{
	private static FileStream fs;

	private static StreamWriter sw;

	private static StreamReader fsr;

	public static void StartRecordDemo(string dname)
	{
		// Only one session runs at a time: recording is refused while recording or playback is
		// already on.
		if (Global.recordDemo || Global.playDemo)
		{
			return;
		}
		Global.recordDemo = true;
		Global.demoName = Application.dataPath + "/" + dname + ".bfd";
		if (File.Exists(Global.demoName))
		{
			File.Delete(Global.demoName);
		}
		fs = new FileStream(Global.demoName, FileMode.Create, FileAccess.Write, FileShare.None);
		sw = new StreamWriter(fs, Encoding.UTF8);
		// Appends the current score in key:value; form, e.g. goals 2 and 1 give "s1:2;s2:1;".
		Global.demoBuffer = Global.demoBuffer + "s1:" + Statistic.goalsA + ";s2:" + Statistic.goalsB + ";";
	}

	public static void StopRecordDemo()
	{
		if (!Global.recordDemo)
		{
			return;
		}
		Global.recordDemo = false;
		Global.demoName = string.Empty;
		sw.Flush();
		sw.Close();
	}

	public static void WriteDemoLine(string line)
	{
		if (Global.recordDemo)
		{
			sw.WriteLine(line);
		}
	}

	public static bool StartPlayDemo(string dname)
	{
		bool res = false;
		if (Global.playDemo)
		{
			return res;
		}
		Global.playDemo = true;
		Global.demoName = Application.dataPath + "/" + dname;
		// The name is tried as given first, then with ".bfd" added; if neither exists the playback
		// flag is cleared again so a later call can retry.
		if (File.Exists(Global.demoName))
		{
			fsr = new StreamReader(Global.demoName, Encoding.UTF8);
			res = true;
		}
		else if (File.Exists(Global.demoName + ".bfd"))
		{
			fsr = new StreamReader(Global.demoName + ".bfd", Encoding.UTF8);
			res = true;
		}
		else
		{
			Global.playDemo = false;
			res = false;
		}
		return res;
	}

	public static void StopPlayDemo()
	{
		if (!Global.playDemo)
		{
			return;
		}
		Global.playDemo = false;
		fsr.Close();
	}

	public static string ReadDemoLine()
	{
		string result = null;
		if (Global.playDemo)
		{
			// Peek returns -1 at end of file; an empty string then signals the end, while null
			// means playback was not active.
			if (fsr.Peek() == -1)
			{
				StopPlayDemo();
				result = string.Empty;
				return result;
			}
			result = fsr.ReadLine();
		}
		return result;
	}
}
