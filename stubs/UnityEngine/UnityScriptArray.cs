// Stand-in for UnityScript's Array (UnityScript.Lang): the growable, untyped list of the engine's JavaScript dialect.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly List<object> items = new List<object>();

		// new Array() is empty; new Array(new object[] { a, b }) holds a and b.
		public Array(params object[] values)
		{
			items.AddRange(values);
		}

		// A C# array (e.g. the result of string.Split) becomes an Array of its elements.
		public static implicit operator Array(System.Array values)
		{
			Array result = new Array();
			if (values != null) foreach (object value in values) result.items.Add(value);
			return result;
		}

		public int length
		{
			get { return items.Count; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		// The element is dynamic, so member access on it binds at run time as the dialect's duck
		// typing did: keyNodeArray[x].rightRoadArray.length, (float)arr[i] of a boxed int, ...
		public dynamic this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public void Add(object value)
		{
			items.Add(value);
		}

		// Puts the values at the front, in the given order.
		public void Unshift(params object[] values)
		{
			items.InsertRange(0, values);
		}

		// Removes and returns the last element (null when empty).
		public object pop()
		{
			if (items.Count == 0) return null;
			object last = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);
			return last;
		}

		public void Clear()
		{
			items.Clear();
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
