/*
 * GUI window choices numbered 0 to 8, with undefined as 0.
 */
using System;

[Serializable]
public enum eActiveGuiWindow
{
	undefined = 0,
	directConnect = 1,
	serverBrowser = 2,
	singlePlayer = 3,
	demoPlayer = 4,
	startServer = 5,
	options = 6,
	credits = 7,
	errorMessage = 8
}
