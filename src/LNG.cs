/*
 * Keeps one shared table of interface text and answers lookups by key. Init empties the table and
 * refills it for the language named in Global.language, so it must run before Get can return
 * anything but the not-found marker. CreateLanguageHashtables writes every entry for one language.
 * German is chosen only by the exact text "deutsch", and any other value falls back to English.
 * Get reads the table and turns a missing key into a visible marker string instead of returning
 * null.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class LNG : MonoBehaviour
{
	/// <summary>
	/// Shared by every caller for the life of the program, with string values under upper-case
	/// keys. Both languages add the same keys, so filling again without clearing throws on the very
	/// first Add and leaves the table as it was. The table therefore never mixes two languages.
	/// </summary>
	static Hashtable LanguageText = new Hashtable();
		
	/// <summary>
	/// Can be called again to switch language while running, because it clears before refilling.
	/// </summary>
	public static void Init()
	{
		// Without this Clear, the first Add in CreateLanguageHashtables would throw
		// ArgumentException for a key left from the previous fill.
		LanguageText.Clear();
		// The name is passed through unchanged, and matching against "deutsch" is case-sensitive,
		// so for example "Deutsch" gives English text.
		CreateLanguageHashtables(Global.language);
	}
		
	
	/// <summary>
	/// Always returns a string: the stored text when the key is present, otherwise "!!Key =
	/// &lt;key&gt; not found!!". For example, Get("GAME_PING") gives "Ping:" in both languages,
	/// while Get("GAME_PONG") gives "!!Key = GAME_PONG not found!!".
	/// </summary>
	public static string Get( string sKey )
	{
		string sRet = null;
		// An empty table means Init has not run. This only logs and then carries on, so every
		// lookup in that state returns the not-found marker.
		if( LanguageText.Count == 0 )
			Debug.Log("No entries in hash table!");
		// A null sKey makes the Hashtable indexer throw ArgumentNullException. The catch turns
		// that into the marker with an empty key name.
		try
		{
			// The Hashtable indexer returns null for an absent key rather than throwing, so a
			// missing entry is handled by the null check below, not by the catch. The cast could
			// only fail for a non-string value, and the fills here store strings only.
			sRet = (string)LanguageText[sKey];
			if( sRet == null )
				sRet = "!!Key = " + sKey + " not found!!";
			return sRet;
			
		}
		catch
		{
			// Gives the same marker as a missing key, so callers never see an exception from a
			// lookup.
			return "!!Key = " + sKey + " not found!!";
		}
	}
			
			
	// fills the hash dictionary with the selected language text
	public static void CreateLanguageHashtables( string sLanguage )
	{
		// Adds into the shared table without clearing it, so the table must be empty on entry, as
		// Init ensures. A null or unrecognized language name matches no case label and reaches
		// default.
		switch( sLanguage)
		{
			// Both branches add the same keys in the same order. A key added to only one branch
			// would make Get return the not-found marker in the other language, so new text must
			// go into both.
			case "deutsch":
				// Key prefixes group the text by where it appears: MENU_ for menu labels and
				// buttons, GAME_ for in-match screens, and CONSOLE_ for chat-console lines.
				LanguageText.Add( "MENU_LANGUAGE", "Sprache:" );
				LanguageText.Add( "MENU_TESTCON", "Teste Verbindung" );
				LanguageText.Add( "MENU_TESTCON2", "Wiederhole Test..." );
				// Several literals are joined with + into one multi-line block, and the double \n
				// gives a blank line between sections. The compiler folds constant strings, so the
				// joining costs nothing at run time.
				LanguageText.Add( "MENU_CREDITS", "Spiel von:\n\n" + "  Alex \"Coder\" Example\n\n" + "Musik & Additional 2d-Art:\n\n" + "  Sam \"tunes\" Sample\n\n" + "Besonderer Dank an:\n\n" + "  Chris \"Helper\" Doe\n" + "  Example Gaming Community\n" + "  Tester & fansite.example\n" + "  Jamie & Pat Placeholder\n" +
					"  Robin Roe\n" + "  Net_Player\n" + "  webhost.example\n" + "  Kim \"Ace\" Testperson\n"  + "  Lee Musterfrau\n");
				LanguageText.Add( "MENU_CONTEST1", "Problem determining NAT capabilities");
				LanguageText.Add( "MENU_CONTEST2", "Undetermined NAT capabilities");
				LanguageText.Add( "MENU_CONTEST3", "Cannot do NAT punchthrough, filtering NAT enabled hosts for client connections, local (LAN) games only.");
				LanguageText.Add( "MENU_CONTEST4a", "Non-connectable public IP address (port " );
				LanguageText.Add( "MENU_CONTEST4b", " blocked), NAT punchthrough can circumvent the firewall.");
				LanguageText.Add( "MENU_CONTEST5", "NAT punchthrough capable. Enabling NAT punchthrough functionality.");
				LanguageText.Add( "MENU_CONTEST6", "Directly connectable public IP address.");
				LanguageText.Add( "MENU_CONTEST7a", "Non-connectable public IP address (port ");
				LanguageText.Add( "MENU_CONTEST7b", " blocked), running a server is impossible.");
				LanguageText.Add( "MENU_CONTEST8", "Public IP address but server not initialized, it must be started to check server accessibility. Restart connection test when ready.");
				LanguageText.Add( "MENU_CONTEST9", "Error in test routine, got ");
				LanguageText.Add( "MENU_VOLUME", "Lautstaerke:" );
				LanguageText.Add( "MENU_DIFFICULTY", "Schw.grad:" );
				LanguageText.Add( "MENU_NICKNAME", "Spitzname:" );
				LanguageText.Add( "MENU_STARTSERVER", "Starte Server" );
				LanguageText.Add( "MENU_DEDICATED", "Dediziert:" );
				LanguageText.Add( "MENU_TIMEINMIN", "Zeit in Min.:" );
				LanguageText.Add( "MENU_ADMINPW", "Admin-Passw.:" );
				LanguageText.Add( "MENU_PW", "Passwort:" );
				LanguageText.Add( "MENU_SERVERNAME", "Servername:" );
				LanguageText.Add( "MENU_INETIP", "Internet IP:" );
				LanguageText.Add( "MENU_LANIP", "LAN IP: " );
				// The \" escapes put quotation marks around the button name inside the text.
				LanguageText.Add( "MENU_NOSERVERSFOUND", "Keine Server gefunden. \n(Du musst zum Internet verbunden sein um Server zu finden. Benutze \"Verbinde mit IP\" fuer LAN Spiele." );
				LanguageText.Add( "MENU_REFRESHSERVERS", "Liste neu laden" );
				LanguageText.Add( "MENU_CONNECT", "Verbinde" );
				LanguageText.Add( "MENU_LANFLAG", "Ist LAN Spiel:");
				LanguageText.Add( "MENU_HOSTIP", "Host-IP:" );
				LanguageText.Add( "MENU_PORT", "Port:" );
				LanguageText.Add( "MENU_AIMHELP", "Zielhilfe:" );
				LanguageText.Add( "MENU_DEMONAME", "Dateiname:" );
				LanguageText.Add( "MENU_STARTDEMOPLAYER", "Starte Demo" );
				LanguageText.Add( "MENU_YELLOWCOUNT", "Gelbe Spieler:" );
				LanguageText.Add( "MENU_GREENCOUNT", "Grne Spieler:" );
				LanguageText.Add( "MENU_STARTSINGLEPLAYER", "Starte Spiel" );
				LanguageText.Add( "MENU_TEAM", "Dein Team:" );
				LanguageText.Add( "MENU_TUTORIAL", "Tutorial:" );
				LanguageText.Add( "MENU_BT_QUIT", "Beenden" );
				LanguageText.Add( "MENU_BT_CREDITS", "Mitwirkende" );
				LanguageText.Add( "MENU_BT_OPTIONS", "Optionen" );
				LanguageText.Add( "MENU_BT_STARTGAME", "Starte Server" );
				LanguageText.Add( "MENU_BT_CONNECTTOIP", "Verbinde mit IP" );
				LanguageText.Add( "MENU_BT_SHOWGAMES", "Mehrspieler" );
				LanguageText.Add( "MENU_BT_SINGLEPLAYER", "Einzelspieler" );
				LanguageText.Add( "MENU_BT_DEMOPLAYER", "Demoplayer" );
				LanguageText.Add( "MENU_ERROR", "Fehler!" );
				LanguageText.Add( "MENU_MENU", "Menue" );
				LanguageText.Add( "MENU_OLDVERSION", "ACHTUNG:\n\nEs gibt eine neue BlobFoot Version auf www.game-home.example." );
				LanguageText.Add( "GAME_STATS", "Statistiken" );
				LanguageText.Add( "GAME_HELP", "Hilfe" );
				// A single help panel in which each control is followed by \n and three spaces of
				// indent before its action. The two literals are joined into one string.
				LanguageText.Add( "GAME_HELP_CONTENT", "WASD:\n   Laufen\nShift:\n   Sprinten\nSpace:\n   Huepfen\nMaus:\n   Schussrichtung\nMaus links:\n   Schiessen\nMaus rechts:\n   Flanken" +
					"\nTAB:\n   Statistiken\nEnter:\n   Chat\nF1:\n   Hilfe\nF12:\n   Schnappschuss\nN:\n   Namen ein-/ausblenden");
				
				LanguageText.Add( "GAME_GAMEOVER", "SPIEL VORBEI" );
				LanguageText.Add( "GAME_RESTART", "Neustart" );
				LanguageText.Add( "GAME_DISCONNECT", "Spiel verlassen" );
				LanguageText.Add( "GAME_GREEN", "Gruen" );
				LanguageText.Add( "GAME_YELLOW", "Gelb" );
				LanguageText.Add( "GAME_SPECTATORS", "Zuschauer:" );
				LanguageText.Add( "GAME_PING", "Ping:" );
				LanguageText.Add( "GAME_GOALS", "Tore:" );
				LanguageText.Add( "GAME_POSSESSION", "Ballbesitz:" );
				LanguageText.Add( "GAME_POSITION", "Ballposition:" );
				// Console lines start with "# " and quote the command in single quotes. The
				// command words, such as /name or /kick, stay the same in both languages.
				LanguageText.Add( "CONSOLE_HELP_NAME", "# '/name Blobinho'  setzt den Namen des Spielers" );
				LanguageText.Add( "CONSOLE_HELP_VOLUME", "# '/volume 100'  setzt Lautstaerke auf einen Wert zwischen 0 und 100" );
				LanguageText.Add( "CONSOLE_HELP_TUNEINPOL", "# '/tuneInpol 0'  verringert Interpolation von Ball und Spieler" );
				LanguageText.Add( "CONSOLE_HELP_ADMINPW", "# '/adminpw passwort'  als Admin auf Server anmelden" );
				LanguageText.Add( "CONSOLE_HELP_KICK", "# '/kick Blobinho'  kickt Spieler von Server (nur Admins)" );
				LanguageText.Add( "CONSOLE_HELP_SETADMINPW", "# '/setadminpw neuesPasswort'  Admin-Passwort des Servers setzen (nur Admins)" );
				LanguageText.Add( "CONSOLE_HELP_SETPW", "# '/setpw neuesPasswort'  Passwort des Servers setzen (nur Admins)" );
				LanguageText.Add( "CONSOLE_HELP_RESTART", "# '/restart'  startet ein neues Spiel (nur Admins)" );
				LanguageText.Add( "CONSOLE_HELP_RESTARTSERVER", "# '/restartServer'  startet den Server neu (nur Admins)" );
				LanguageText.Add( "CONSOLE_HELP_DEMO1", "# '/startdemo demoname' Demo aufnehmen" );
				LanguageText.Add( "CONSOLE_HELP_DEMO2", "# '/stopdemo' Demo Aufnahme beenden" );
				// Ends with "- " so the rejected command text can follow on the same line.
				LanguageText.Add( "CONSOLE_UNKNOWNCOMMAND", "# unbekanntes Kommando - " );
				LanguageText.Add( "CONSOLE_VOLUME1", "# volume ist jetzt " );
				LanguageText.Add( "CONSOLE_VOLUME2", "# volume ist " );
				LanguageText.Add( "CONSOLE_EXPOL1", "# interpolation ist jetzt " );
				LanguageText.Add( "CONSOLE_EXPOL2", "# interpolation ist " );
				LanguageText.Add( "CONSOLE_TUNEINPOL1", "# tuneInpol ist jetzt " );
				LanguageText.Add( "CONSOLE_TUNEINPOL2", "# tuneInpol ist " );
				LanguageText.Add( "CONSOLE_NAME1", "# Name ist jetzt " );
				LanguageText.Add( "CONSOLE_NAME2", "# dein Name ist " );
				LanguageText.Add( "CONSOLE_YOUAREADMIN", "# Du bist jetzt Admin. Gib '/help' ein um die Adminkommandos aufzulisten." );
				LanguageText.Add( "CONSOLE_WRONGADMINPW", "# Falsches Admin Passwort." );
				LanguageText.Add( "CONSOLE_NOTADMIN", "# Du bist kein Admin. Melde dich mit '/adminpw password' als Admin an." );
				LanguageText.Add( "CONSOLE_NOTNAME", "# Es gibt schon einen Spieler mit diesem Namen." );
				LanguageText.Add( "CONSOLE_WELCOMEMSG1", "# Druecke 'F1' um Hilfe zur Steuerung zu bekommen." );
				LanguageText.Add( "CONSOLE_WELCOMEMSG2", "# Gib /help in die Chatzeile ein, um eine Uebersicht ueber alle Befehle zu bekommen." );
				LanguageText.Add( "CONSOLE_DEMO1", "# Demo wird aufgenommen." );
				LanguageText.Add( "CONSOLE_DEMO2", "# Es wurde kein Demo Name angegeben." );
				LanguageText.Add( "CONSOLE_DEMO3", "# Demo gestoppt." );
				LanguageText.Add( "CONSOLE_DEMO4", "# Es wurde keine Demo aufgenommen." );
				// TUTMSG1 to TUTMSG10 are numbered without a gap, so "CONSOLE_TUTMSG" + n finds a
				// key for every n from 1 to 10.
				LanguageText.Add( "CONSOLE_TUTMSG1", "# Du steuerst deine Figur mit W, A, S und D und zielst und schiesst mit der Maus." );
				LanguageText.Add( "CONSOLE_TUTMSG2", "# Dein Spieler schiesst den Ball in Richtung des roten Fadenkreuzes wenn du eine Maustaste drueckst." );
				LanguageText.Add( "CONSOLE_TUTMSG3", "# Mit der rechten Maustaste kannst du Flanken oder Lupfen. Mit der linken Maustaste schiesst oder passt du." );
				LanguageText.Add( "CONSOLE_TUTMSG4", "# Mit der Entfernung von deinem Fadenkreuz zu deinem Spieler regulierst du die Schussstaerke." );
				LanguageText.Add( "CONSOLE_TUTMSG5", "# Wenn du die Taste Shift in Verbindung mit W, A, S oder D gedrckt haeltst kannst du sprinten." );
				LanguageText.Add( "CONSOLE_TUTMSG6", "# Mit kurzen Lupfern kannst du dir perfekt den Ball vorlegen oder Tricks machen." );
				LanguageText.Add( "CONSOLE_TUTMSG7", "# Druecke die Taste TAB um dir Statistiken zum aktuellen Spiel anzeigen zu lassen." );
				LanguageText.Add( "CONSOLE_TUTMSG8", "# Mit der Leertaste kannst du huepfen und Kopfbaelle machen." );
				LanguageText.Add( "CONSOLE_TUTMSG9", "# Laufe mit gedrueckter Maustaste auf den Ball zu und dein Spieler wird automatisch schiessen." );
				LanguageText.Add( "CONSOLE_TUTMSG10", "# Wenn du weitere Hilfe brauchst, schau doch ins BlobFoot Forum unter forum.game-home.example." );
				// C# forbids falling from a non-empty section into the next label, so this break
				// is required.
				break;
				
				
				
				
			// Stacked with default, so "english", null and any unrecognized name all run this one
			// block.
			case "english":
			default:		// english language as default
				LanguageText.Add( "MENU_LANGUAGE", "Language:" );
				LanguageText.Add( "MENU_TESTCON", "Test Connection" );
				LanguageText.Add( "MENU_TESTCON2", "Redoing connection test..." );
				LanguageText.Add( "MENU_CREDITS", "Game By:\n\n" + "  Alex \"Coder\" Example\n\n" + "Music & Additional 2d-Art:\n\n" + "  Sam \"tunes\" Sample\n\n" + "Special Thanks to:\n\n" + "  Chris \"Helper\" Doe\n" + "  Example Gaming Community\n" + "  Tester & fansite.example\n" + "  Jamie & Pat Placeholder\n" +
					"  Robin Roe\n" + "  Net_Player\n" + "  webhost.example\n" + "  Kim \"Ace\" Testperson\n"  + "  Lee Musterfrau\n");
				LanguageText.Add( "MENU_CONTEST1", "Problem determining NAT capabilities");
				LanguageText.Add( "MENU_CONTEST2", "Undetermined NAT capabilities");
				LanguageText.Add( "MENU_CONTEST3", "Cannot do NAT punchthrough, filtering NAT enabled hosts for client connections, local (LAN) games only.");
				// 4a and 4b are two halves of one sentence with a port number placed between them.
				// For example, Get("MENU_CONTEST4a") + 25000 + Get("MENU_CONTEST4b") reads
				// "Non-connectable public IP address (port 25000 blocked), NAT punchthrough can
				// circumvent the firewall.". The trailing space in 4a and the leading space in 4b
				// make that join read correctly.
				LanguageText.Add( "MENU_CONTEST4a", "Non-connectable public IP address (port " );
				LanguageText.Add( "MENU_CONTEST4b", " blocked), NAT punchthrough can circumvent the firewall.");
				LanguageText.Add( "MENU_CONTEST5", "NAT punchthrough capable. Enabling NAT punchthrough functionality.");
				LanguageText.Add( "MENU_CONTEST6", "Directly connectable public IP address.");
				// Split in the same way as 4a and 4b, and joined around the port number the same
				// way.
				LanguageText.Add( "MENU_CONTEST7a", "Non-connectable public IP address (port ");
				LanguageText.Add( "MENU_CONTEST7b", " blocked), running a server is impossible.");
				LanguageText.Add( "MENU_CONTEST8", "Public IP address but server not initialized, it must be started to check server accessibility. Restart connection test when ready.");
				// Ends with "got " so a result value can be appended directly after it.
				LanguageText.Add( "MENU_CONTEST9", "Error in test routine, got ");
				LanguageText.Add( "MENU_VOLUME", "Volume:" );
				LanguageText.Add( "MENU_DIFFICULTY", "Difficulty:" );
				LanguageText.Add( "MENU_NICKNAME", "Nickname:" );
				LanguageText.Add( "MENU_STARTSERVER", "Start Server" );
				LanguageText.Add( "MENU_DEDICATED", "Dedicated:" );
				LanguageText.Add( "MENU_TIMEINMIN", "Time in min.:" );
				LanguageText.Add( "MENU_ADMINPW", "Admin-Passw.:" );
				LanguageText.Add( "MENU_PW", "Password:" );
				LanguageText.Add( "MENU_SERVERNAME", "Servername:" );
				LanguageText.Add( "MENU_INETIP", "Internet IP:" );
				LanguageText.Add( "MENU_LANIP", "LAN IP: " );
				LanguageText.Add( "MENU_NOSERVERSFOUND", "No Servers found. \n(You need internet access to get the server list. Use \"connect to IP\" for LAN games." );
				LanguageText.Add( "MENU_REFRESHSERVERS", "Refresh Servers" );
				LanguageText.Add( "MENU_CONNECT", "Connect" );
				LanguageText.Add( "MENU_LANFLAG", "Is LAN game:");
				LanguageText.Add( "MENU_HOSTIP", "Host-IP:" );
				LanguageText.Add( "MENU_PORT", "Port:" );
				LanguageText.Add( "MENU_AIMHELP", "Aim assist.:" );
				LanguageText.Add( "MENU_DEMONAME", "Filename:" );
				LanguageText.Add( "MENU_STARTDEMOPLAYER", "Play Demo" );
				LanguageText.Add( "MENU_YELLOWCOUNT", "Yellow Players:" );
				LanguageText.Add( "MENU_GREENCOUNT", "Green Players:" );
				LanguageText.Add( "MENU_STARTSINGLEPLAYER", "Start Game" );
				LanguageText.Add( "MENU_TEAM", "Your Team:" );
				LanguageText.Add( "MENU_TUTORIAL", "Tutorial:" );
				LanguageText.Add( "MENU_BT_QUIT", "Quit" );
				LanguageText.Add( "MENU_BT_CREDITS", "Credits" );
				LanguageText.Add( "MENU_BT_OPTIONS", "Options" );
				LanguageText.Add( "MENU_BT_STARTGAME", "Start Server" );
				LanguageText.Add( "MENU_BT_CONNECTTOIP", "Connect to IP" );
				LanguageText.Add( "MENU_BT_SHOWGAMES", "Multiplayer" );
				LanguageText.Add( "MENU_BT_SINGLEPLAYER", "Singleplayer" );
				LanguageText.Add( "MENU_BT_DEMOPLAYER", "Demoplayer" );
				LanguageText.Add( "MENU_ERROR", "Error!" );
				LanguageText.Add( "MENU_MENU", "Menu" );
				LanguageText.Add( "MENU_OLDVERSION", "CAUTION:\n\nThere is a new version of BlobFoot available on www.game-home.example." );
				LanguageText.Add( "GAME_STATS", "Statistics" );
				LanguageText.Add( "GAME_HELP", "Help" );
				// The control names here and in the German text line up one for one, so both
				// panels have the same number of lines.
				LanguageText.Add( "GAME_HELP_CONTENT", "WASD:\n   run\nshift:\n   sprint\nspace:\n   jump\nmouse:\n   shooting direction\nmouse left:\n   shoot\nmouse right:\n   flank" +
					"\nTAB:\n   show stats\nEnter:\n   chat\nF1:\n   help\nF12:\n   take screenshot\nN:\n   show/hide names");
				LanguageText.Add( "GAME_GAMEOVER", "GAME OVER" );
				LanguageText.Add( "GAME_RESTART", "Restart Match" );
				LanguageText.Add( "GAME_DISCONNECT", "Disconnect" );
				LanguageText.Add( "GAME_GREEN", "Green" );
				LanguageText.Add( "GAME_YELLOW", "Yellow" );
				LanguageText.Add( "GAME_SPECTATORS", "Spectators:" );
				LanguageText.Add( "GAME_PING", "Ping:" );
				LanguageText.Add( "GAME_GOALS", "Goals:" );
				LanguageText.Add( "GAME_POSSESSION", "Ball Possession:" );
				LanguageText.Add( "GAME_POSITION", "Ball Position:" );
				LanguageText.Add( "CONSOLE_HELP_NAME", "# '/name Blobinho'  set the playername." );
				LanguageText.Add( "CONSOLE_HELP_VOLUME", "# '/volume 100'  set volume to a value between 0 and 100" );
				LanguageText.Add( "CONSOLE_HELP_TUNEINPOL", "# '/tuneInpol 0'  reduces interpolation value for ball and players" );
				LanguageText.Add( "CONSOLE_HELP_ADMINPW", "# '/adminpw password'  register as admin on server" );
				LanguageText.Add( "CONSOLE_HELP_KICK", "# '/kick Blobinho'  kick player from server (admins only)" );
				LanguageText.Add( "CONSOLE_HELP_SETADMINPW", "# '/setadminpw newPassword'  set server's admin password (admins only)" );
				LanguageText.Add( "CONSOLE_HELP_SETPW", "# '/setpw newPassword'  set server's join password (admins only)" );
				LanguageText.Add( "CONSOLE_HELP_RESTART", "# '/restart'  start new match (admins only)" );
				LanguageText.Add( "CONSOLE_HELP_RESTARTSERVER", "# '/restartServer'  restart server (admins only)" );
				LanguageText.Add( "CONSOLE_HELP_DEMO1", "# '/startdemo demoname' record demo" );
				LanguageText.Add( "CONSOLE_HELP_DEMO2", "# '/stopdemo' stop recording demo" );
				LanguageText.Add( "CONSOLE_UNKNOWNCOMMAND", "# unknown command - " );
				// In each pair, the text ending in 1 reports a newly set value and the text ending
				// in 2 reports the current one. The value is appended after the trailing space,
				// e.g. Get("CONSOLE_VOLUME1") + 80 gives "# volume set to 80".
				LanguageText.Add( "CONSOLE_VOLUME1", "# volume set to " );
				LanguageText.Add( "CONSOLE_VOLUME2", "# volume is " );
				LanguageText.Add( "CONSOLE_EXPOL1", "# interpolation set to " );
				LanguageText.Add( "CONSOLE_EXPOL2", "# interpolation is " );
				LanguageText.Add( "CONSOLE_TUNEINPOL1", "# tuneInpol set to " );
				LanguageText.Add( "CONSOLE_TUNEINPOL2", "# tuneInpol is " );
				LanguageText.Add( "CONSOLE_NAME1", "# name set to " );
				LanguageText.Add( "CONSOLE_NAME2", "# your name is " );
				LanguageText.Add( "CONSOLE_YOUAREADMIN", "# You are admin now. Enter '/help' for a list of admin commands." );
				LanguageText.Add( "CONSOLE_WRONGADMINPW", "# Wrong admin password." );
				LanguageText.Add( "CONSOLE_NOTADMIN", "# You are not an admin. Login with '/adminpw password.'" );
				LanguageText.Add( "CONSOLE_NOTNAME", "# This name is already in use." );
				LanguageText.Add( "CONSOLE_WELCOMEMSG1", "# Press 'F1' to get help about the controls." );
				LanguageText.Add( "CONSOLE_WELCOMEMSG2", "# Enter /help in the chat, to get a list of commands." );
				LanguageText.Add( "CONSOLE_DEMO1", "# Recording demo." );
				LanguageText.Add( "CONSOLE_DEMO2", "# You have to name the demo." );
				LanguageText.Add( "CONSOLE_DEMO3", "# Demo stopped." );
				LanguageText.Add( "CONSOLE_DEMO4", "# You didn't record a demo." );
				LanguageText.Add( "CONSOLE_TUTMSG1", "# You control your character with the keys W, A, S and D and you aim and shoot with your mouse." );
				LanguageText.Add( "CONSOLE_TUTMSG2", "# Your player shoots the ball in the direction of the red crosshair if you push a mousebutton." );
				LanguageText.Add( "CONSOLE_TUTMSG3", "# With your right mousebutton you can flank or lift the ball. The left mousebutton is for shots or passes." );
				LanguageText.Add( "CONSOLE_TUTMSG4", "# The distance from your crosshair to your player adjusts the shotstrength." );
				LanguageText.Add( "CONSOLE_TUTMSG5", "# If you press the button SHIFT in combination with W, A, S or D you are able to sprint." );
				LanguageText.Add( "CONSOLE_TUTMSG6", "# With short lifts you can perfectly bring the ball in the right shooting position or do tricks." );
				LanguageText.Add( "CONSOLE_TUTMSG7", "# Press the button TAB to get statistics about the running game." );
				LanguageText.Add( "CONSOLE_TUTMSG8", "# With SPACE you can jump or do headers." );
				LanguageText.Add( "CONSOLE_TUTMSG9", "# If you run towards the ball while pressing a mousebutton your player will shoot automatically." );
				LanguageText.Add( "CONSOLE_TUTMSG10", "# If you need further help, take a look in the BlobFoot forums (forum.game-home.example)." );
				// The table is now complete for one language. Nothing here removes entries, so
				// only Init's Clear resets it.
				break;
				
				
				
				
				
		}
	}
}
