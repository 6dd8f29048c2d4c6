// Stand-in for the script language's runtime that the converted scripts call: UnityScript's
// dynamic Array. Only the members the scripts use, with plain .NET semantics; no duck typing.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	/// <summary>A growable list of any values.</summary>
	public class Array
	{
		readonly List<object> items = new List<object>();

		public int length => items.Count;

		public object this[int index]
		{
			get => items[index];
			set => items[index] = value;
		}

		public void Push(object value) => items.Add(value);

		public void Clear() => items.Clear();

		public void RemoveAt(int index) => items.RemoveAt(index);
	}
}
