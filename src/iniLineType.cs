/*
 * Kinds of ini file line, numbered 0 to 3 from empty to keyValue.
 */
using System;

[Serializable]
public enum iniLineType
{
	empty = 0,
	comment = 1,
	section = 2,
	keyValue = 3
}
