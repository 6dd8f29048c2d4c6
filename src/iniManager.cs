/*
 * Loads and saves the game settings in config.ini under Application.dataPath. Each key of its
 * Global and Server sections maps onto a field of Global, Application.targetFrameRate or
 * Network.sendRate. LoadIni passes each setting's current value to ReadValue and stores the result
 * back. It then clamps the numeric settings to fixed ranges and shortens the name and password
 * strings to Global.maxStringLen. SaveIni writes the same keys from the current values into a new
 * INIFile and saves it to the same path.
 */
using UnityEngine;

[System.Serializable]
public class iniManager : MonoBehaviour
{
	/// <summary>
	/// The leading slash is needed because the name is appended straight to Application.dataPath.
	/// </summary>
	static string configFile = "/config.ini";
	
	public static void LoadIni()
	{
		INIFile INI = new INIFile(Application.dataPath + configFile);
		
		Application.targetFrameRate = INI.ReadValue("Global", "fpsMax", Application.targetFrameRate);
		Global.playerName = INI.ReadValue("Global", "playerName", Global.playerName);
		Global.volume = INI.ReadValue("Global", "volume", Global.volume);
		Global.tuneInpol = INI.ReadValue("Global", "tuneInpol", Global.tuneInpol);
		Global.chatLineTimeout = INI.ReadValue("Global", "chatLineTimeout", Global.chatLineTimeout);
		Global.language = INI.ReadValue("Global", "language", Global.language);		
		Global.aimhelp = INI.ReadValue("Global", "aimassistance", Global.aimhelp);
		Global.masterServerIp = INI.ReadValue("Global", "masterServerIp", Global.masterServerIp);
		Global.masterServerPort = INI.ReadValue("Global", "masterServerPort", Global.masterServerPort);
		
		// The send rate goes through an int on both load and save, so any fraction is dropped.
		Network.sendRate = INI.ReadValue("Server", "sendRate", (int)Network.sendRate);
		Global.maxPlayers = INI.ReadValue("Server", "maxPlayers", Global.maxPlayers);
		Global.dedicated = INI.ReadValue("Server", "dedicated", Global.dedicated);
		Global.password = INI.ReadValue("Server", "password", Global.password);
		Global.adminPassword = INI.ReadValue("Server", "adminPassword", Global.adminPassword);
		Global.port = INI.ReadValue("Server", "port", Global.port);
		Global.instantStart = INI.ReadValue("Server", "instantStart", Global.instantStart);
		Global.gameLength = INI.ReadValue("Server", "gameLength", Global.gameLength);
		
		// The ranges are volume 0–100, tuneInpol 0–20, sendRate 1–100, maxPlayers 1–32, port
		// 25600–25800 and gameLength 1–15. Example: a stored port of 80 becomes 25600. Clamping
		// runs after every read, so out-of-range file values never reach the game.
		Global.volume = Mathf.Clamp(Global.volume, 0, 100);
		Global.tuneInpol = Mathf.Clamp(Global.tuneInpol, 0, 20);
		Network.sendRate = Mathf.Clamp(Network.sendRate, 1, 100);
		Global.maxPlayers = Mathf.Clamp(Global.maxPlayers, 1, 32);
		Global.port = Mathf.Clamp(Global.port, 25600, 25800);
		Global.gameLength = Mathf.Clamp(Global.gameLength, 1, 15);
		
		// Remove keeps only the first maxStringLen characters. Example: a limit of 16 cuts a
		// 20-character name to its first 16.
		if (Global.playerName.Length > Global.maxStringLen)
			 Global.playerName = Global.playerName.Remove(Global.maxStringLen);
		
		if (Global.password.Length > Global.maxStringLen)
			 Global.password = Global.password.Remove(Global.maxStringLen);
			 
		if (Global.adminPassword.Length > Global.maxStringLen)
			 Global.adminPassword = Global.adminPassword.Remove(Global.maxStringLen);
	}
	
	public static void SaveIni()
	{
		// A fresh INIFile holds only the keys written below, in the same sections and names that
		// LoadIni reads.
		INIFile INI = new INIFile();		
		
		INI.WriteValue("Global", "fpsMax", Application.targetFrameRate);
		INI.WriteValue("Global", "playerName", Global.playerName);
		INI.WriteValue("Global", "volume", Global.volume);
		INI.WriteValue("Global", "tuneInpol", Global.tuneInpol);
		INI.WriteValue("Global", "chatLineTimeout", Global.chatLineTimeout);
		INI.WriteValue("Global", "language", Global.language);
		INI.WriteValue("Global", "aimassistance", Global.aimhelp);
		INI.WriteValue("Global", "masterServerIp", Global.masterServerIp);
		INI.WriteValue("Global", "masterServerPort", Global.masterServerPort);
		
		INI.WriteValue("Server", "sendRate", (int)Network.sendRate);
		INI.WriteValue("Server", "maxPlayers", Global.maxPlayers);
		INI.WriteValue("Server", "dedicated", Global.dedicated);
		INI.WriteValue("Server", "password", Global.password);
		INI.WriteValue("Server", "adminPassword", Global.adminPassword);
		INI.WriteValue("Server", "port", Global.port);
		INI.WriteValue("Server", "instantStart", Global.instantStart);
		INI.WriteValue("Server", "gameLength", Global.gameLength);
		
		// Saves to the same path LoadIni reads, so the values written here are the ones read on
		// the next load.
		INI.Save(Application.dataPath + configFile);
	}
}
