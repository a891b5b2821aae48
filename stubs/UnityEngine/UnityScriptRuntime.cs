// Stand-in for UnityScript's runtime helpers (UnityScript.Lang): UnityBuiltins, UnityRuntimeServices and Extensions as the converted scripts call them.
using System;
using System.Collections;
using System.Globalization;
using Boo.Lang.Runtime;

namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		// The integer at the start of the text (after blanks and an optional sign), as the
		// dialect's parseInt reads "42", " 7\r" or "12px"; text without digits is a FormatException.
		public static int parseInt(string value)
		{
			string s = (value ?? "").Trim();
			int end = s.Length > 0 && (s[0] == '-' || s[0] == '+') ? 1 : 0;
			while (end < s.Length && char.IsAsciiDigit(s[end])) end++;
			return int.Parse(s.Substring(0, end), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}
	}

	public static class Extensions
	{
		public static int get_length(string value)
		{
			return value.Length;
		}
	}

	public static class UnityRuntimeServices
	{
		// Calls the method by name; when it returns an IEnumerator and the target is a script
		// (scriptBaseType is MonoBehaviour), the enumerator is started as the target's coroutine.
		public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
		{
			object result = RuntimeServices.Invoke(target, name, args);
			return result is IEnumerator routine && target is UnityEngine.MonoBehaviour script ? script.StartCoroutine(routine) : result;
		}

		public static object GetProperty(object target, string name)
		{
			return RuntimeServices.GetProperty(target, name);
		}

		// Enumerates an Array or another collection.
		public static IEnumerator GetEnumerator(object value)
		{
			return ((IEnumerable)value).GetEnumerator();
		}
	}
}
