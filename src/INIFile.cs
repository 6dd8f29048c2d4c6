using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A settings file of "[Section]" headers and "key=value" lines; lines starting with ';' are
/// comments. Values are kept as strings and parsed when read.
/// </summary>
[Serializable]
public class INIFile
{
	private List<INIFileSection> sectionList = new List<INIFileSection>();
	private List<string> sectionNames = new List<string>();

	public INIFile()
	{
	}

	/// <summary>
	/// A missing file reads as empty; key=value lines before the first section are skipped.
	/// </summary>
	public INIFile(string path)
	{
		if (!File.Exists(path))
			return;
		INIFileSection current = null;
		foreach (string rawLine in File.ReadAllLines(path))
		{
			string line = rawLine.Trim();
			switch (LineType(line))
			{
				case iniLineType.section:
					current = Section(line.Substring(1, line.Length - 2).Trim());
					break;
				case iniLineType.keyValue:
					int split = line.IndexOf('=');
					if (current != null)
						current.Add(line.Substring(0, split).Trim(), line.Substring(split + 1).Trim());
					break;
			}
		}
	}

	public static iniLineType LineType(string line)
	{
		if (line.Length == 0)
			return iniLineType.empty;
		if (line.StartsWith(";"))
			return iniLineType.comment;
		if (line.StartsWith("[") && line.EndsWith("]"))
			return iniLineType.section;
		if (line.IndexOf('=') > 0)
			return iniLineType.keyValue;
		return iniLineType.comment;
	}

	private INIFileSection Section(string name)
	{
		int index = sectionNames.IndexOf(name);
		if (index >= 0)
			return sectionList[index];
		sectionNames.Add(name);
		sectionList.Add(new INIFileSection(name));
		return sectionList[sectionList.Count - 1];
	}

	/// <summary>
	/// The stored text, or defaultValue where the section or key is missing.
	/// </summary>
	public string ReadValue(string section, string key, string defaultValue)
	{
		int index = sectionNames.IndexOf(section);
		return index < 0 ? defaultValue : sectionList[index].Get(key, defaultValue);
	}

	/// <summary>
	/// defaultValue where the key is missing or does not hold a whole number.
	/// </summary>
	public int ReadValue(string section, string key, int defaultValue)
	{
		int result;
		return int.TryParse(ReadValue(section, key, string.Empty), out result) ? result : defaultValue;
	}

	/// <summary>
	/// defaultValue where the key is missing or holds neither true nor false.
	/// </summary>
	public bool ReadValue(string section, string key, bool defaultValue)
	{
		bool result;
		return bool.TryParse(ReadValue(section, key, string.Empty), out result) ? result : defaultValue;
	}

	public void WriteValue(string section, string key, string value)
	{
		Section(section).Add(key, value);
	}

	public void WriteValue(string section, string key, int value)
	{
		WriteValue(section, key, value.ToString());
	}

	public void WriteValue(string section, string key, bool value)
	{
		WriteValue(section, key, value.ToString());
	}

	/// <summary>
	/// Writes every section with its keys; a blank line separates the sections.
	/// </summary>
	public void Save(string path)
	{
		List<string> lines = new List<string>();
		for (int i = 0; i < sectionList.Count; i++)
		{
			if (i > 0)
				lines.Add(string.Empty);
			lines.Add("[" + sectionNames[i] + "]");
			foreach (DictionaryEntry entry in sectionList[i].Parameters())
				lines.Add(entry.Key + "=" + entry.Value);
		}
		File.WriteAllLines(path, lines.ToArray());
	}
}
