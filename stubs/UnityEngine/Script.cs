// Stand-in for the script language's runtime that the converted scripts call: UnityScript's
// dynamic Array and helpers. Only the members the scripts use, with plain .NET semantics; no duck
// typing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	/// <summary>A growable list of any values.</summary>
	public class Array
	{
		readonly List<object> items;

		public Array() { items = new List<object>(); }

		public Array(params object[] values) { items = new List<object>(values); }

		public int length => items.Count;

		public object this[int index]
		{
			get => items[index];
			set => items[index] = value;
		}

		public void Push(object value) => items.Add(value);

		public void Clear() => items.Clear();

		public void RemoveAt(int index) => items.RemoveAt(index);

		/// <summary>A typed .NET array of the values.</summary>
		public System.Array ToBuiltin(Type type)
		{
			System.Array result = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++)
				result.SetValue(Convert.ChangeType(items[i], type), i);
			return result;
		}
	}

	public static class Extensions
	{
		public static int get_length(System.Array a) => a.Length;
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj) => ((IEnumerable)obj).GetEnumerator();

		/// <summary>Writes a changed value back to the collection; the enumerated values here are references, so nothing is left to do.</summary>
		public static void Update(IEnumerator e, object newValue) { }
	}
}
