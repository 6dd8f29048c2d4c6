/*
 * Checks settings storage: iniManager saves and loads the Global and network settings and clamps
 * and cuts what it loads, INIFile parses sections, comments and typed values, and LNG picks texts
 * by the chosen language. Apply sets every covered setting to one of two known sets, the saved
 * values or the defaults, so a test can write one set and compare after loading over the other.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Each test puts the settings back, the engine's frame rate too, which Play.Fresh leaves.</summary>
public class SettingsTests : System.IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test and disposes it afterwards, so the defaults return
	/// after every test.
	/// </summary>
	public void Dispose() => Apply(false);

	static void Apply(bool saved)
	{
		Application.targetFrameRate = saved ? 50 : -1;
		Global.playerName = saved ? "Kicker" : "Blobinho";
		Global.volume = saved ? 40 : 100;
		Global.tuneInpol = saved ? 5 : 0;
		Global.chatLineTimeout = saved ? 12 : 30;
		Global.language = saved ? "deutsch" : "english";
		Global.aimhelp = saved;
		Network.sendRate = saved ? 20 : 15;
		Global.maxPlayers = saved ? 6 : 10;
		Global.dedicated = saved;
		Global.password = saved ? "secret" : "";
		Global.adminPassword = saved ? "boss" : "change me";
		Global.port = saved ? 25700 : 25678;
		Global.instantStart = saved;
		Global.gameLength = saved ? 9 : 6;
		Global.masterServerIp = saved ? "127.0.0.1" : "203.0.113.10";
		Global.masterServerPort = saved ? 23466 : 12345;
	}

	[Fact]
	public void SavedSettingsLoadBack()
	{
		Play.Fresh(false);
		// Saving one set and loading over the other must bring back every value, so any setting
		// saved but not read back fails here.
		Apply(true);
		iniManager.SaveIni();
		Apply(false);
		iniManager.LoadIni();
		Assert.Equal(50, Application.targetFrameRate);
		Assert.Equal(("Kicker", 40, 5, 12, "deutsch", true), (Global.playerName, Global.volume, Global.tuneInpol, Global.chatLineTimeout, Global.language, Global.aimhelp));
		Assert.Equal((20f, 6, true, "secret", "boss"), (Network.sendRate, Global.maxPlayers, Global.dedicated, Global.password, Global.adminPassword));
		Assert.Equal((25700, true, 9), (Global.port, Global.instantStart, Global.gameLength));
		Assert.Equal(("127.0.0.1", 23466), (Global.masterServerIp, Global.masterServerPort));
	}

	[Fact]
	public void LoadClampsValuesCutsLongTextsAndKeepsMissingKeys()
	{
		// Play.Fresh returns the data folder that LoadIni reads config.ini from.
		string data = Play.Fresh(false);
		string longText = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
		File.WriteAllLines(Path.Combine(data, "config.ini"), new[]
		{
			"[Global]", "playerName=" + longText, "volume=150", "tuneInpol=50",
			"[Server]", "port=30000", "sendRate=0", "maxPlayers=64", "gameLength=0",
			"password=" + longText, "adminPassword=" + longText,
		});
		// chatLineTimeout has no key in the file, so loading must leave 17 alone rather than reset
		// it.
		Global.chatLineTimeout = 17;
		iniManager.LoadIni();
		// Out-of-range values clamp to their bounds: volume 150 to 100, tuneInpol 50 to 20, port
		// 30000 to 25800, sendRate 0 to 1, maxPlayers 64 to 32 and gameLength 0 to 1; texts are
		// cut to Global.maxStringLen characters.
		Assert.Equal((100, 20, 25800, 1f, 32, 1), (Global.volume, Global.tuneInpol, Global.port, Network.sendRate, Global.maxPlayers, Global.gameLength));
		string cut = longText.Substring(0, Global.maxStringLen);
		Assert.Equal((cut, cut, cut), (Global.playerName, Global.password, Global.adminPassword));
		Assert.Equal(17, Global.chatLineTimeout);
	}

	[Fact]
	public void IniFileSkipsCommentsAndKeysBeforeSectionsAndFallsBackToDefaults()
	{
		string data = Play.Fresh(false);
		string path = Path.Combine(data, "test.ini");
		File.WriteAllLines(path, new[]
		{
			"early=1", "; comment=2", "[A]", "  name = Bob  ", "; hidden=3", "num=12", "bad=twelve", "flag=true", "", "[B]", "num=7",
		});
		// Keys before the first section and lines starting with ';' are skipped, spaces around key
		// and value are trimmed, a value that does not parse as the default's type yields the
		// default, and a missing file gives defaults too.
		INIFile ini = new INIFile(path);
		Assert.Equal("Bob", ini.ReadValue("A", "name", "none"));
		Assert.Equal(12, ini.ReadValue("A", "num", 0));
		Assert.Equal(7, ini.ReadValue("B", "num", 0));
		Assert.Equal(5, ini.ReadValue("A", "bad", 5));
		Assert.True(ini.ReadValue("A", "flag", false));
		Assert.Equal("none", ini.ReadValue("A", "; hidden", "none"));
		Assert.Equal("none", ini.ReadValue("A", "early", "none"));
		Assert.Equal("none", ini.ReadValue("", "early", "none"));
		Assert.Equal(3, new INIFile(Path.Combine(data, "missing.ini")).ReadValue("A", "num", 3));
	}

	[Fact]
	public void LanguageTextsFollowTheChosenLanguage()
	{
		Play.Fresh(false);
		Global.language = "english";
		// Each language change is followed by Init to reload the texts; an unknown key comes back
		// as a marked message naming it.
		LNG.Init();
		Assert.Equal("Quit", LNG.Get("MENU_BT_QUIT"));
		Global.language = "deutsch";
		LNG.Init();
		Assert.Equal("Beenden", LNG.Get("MENU_BT_QUIT"));
		Global.language = "english";
		LNG.Init();
		Assert.Equal("Quit", LNG.Get("MENU_BT_QUIT"));
		Assert.Equal("!!Key = NO_SUCH_KEY not found!!", LNG.Get("NO_SUCH_KEY"));
	}
}
