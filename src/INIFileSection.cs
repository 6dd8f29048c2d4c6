/*
 * Holds one named section's string key/value pairs in a Hashtable, where Add replaces existing
 * keys and Get falls back to a default.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class INIFileSection
{
	private string section;

	private Hashtable values;

	public INIFileSection(string sectionName)
	{
		section = sectionName;
		values = new Hashtable();
	}

	public virtual void Clear()
	{
		values.Clear();
	}

	public virtual Hashtable Parameters()
	{
		return values;
	}

	public virtual void Add(string key, string value)
	{
		try
		{
			// Hashtable.Add throws on a duplicate key, so the catch removes the old entry and
			// re-adds it: last write wins.
			values.Add(key, value);
		}
		catch (Exception)
		{
			values.Remove(key);
			values.Add(key, value);
		}
	}

	public virtual string Get(string key, string defaultValue)
	{
		try
		{
			string result = (string)values[key];
			// A missing key makes the indexer return null, handled here; the catch covers a null
			// key or a non-string value.
			if (result == null)
			{
				result = defaultValue;
			}
			return result;
		}
		catch (Exception)
		{
			Debug.Log("Key = " + key + " was not found.");
			return defaultValue;
		}
	}
}
