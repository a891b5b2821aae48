// Stand-in for the engine's PlayerPrefs (UnityEngine): values kept in PlayerPrefs.txt in the working folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {

// Each line of the file is: key TAB kind (i, f or s) TAB value, with backslash, tab and newline escaped.
public static class PlayerPrefs {
	static Dictionary<string, (char kind, string value)> values;
	static string FilePath => Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.txt");

	static Dictionary<string, (char kind, string value)> Values {
		get {
			if (values != null) return values;
			values = new Dictionary<string, (char kind, string value)>();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath)) {
					string[] p = line.Split('\t');
					if (p.Length == 3 && p[1].Length == 1) values[Unescape(p[0])] = (p[1][0], Unescape(p[2]));
				}
			return values;
		}
	}

	static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
	static string Unescape(string s) {
		StringBuilder b = new StringBuilder();
		for (int i = 0; i < s.Length; i++) {
			if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
			char c = s[++i];
			b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
		}
		return b.ToString();
	}

	/// <summary>
	/// Every Set writes the whole file at once, while Unity keeps changes in memory until Save is
	/// called or the player quits normally.
	/// </summary>
	static void Set(string key, char kind, string value) { Values[key] = (kind, value); Save(); }
	public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
	public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
	public static void SetString(string key, string value) => Set(key, 's', value ?? "");

	public static int GetInt(string key, int defaultValue) =>
		Values.TryGetValue(key, out var v) && v.kind == 'i' && int.TryParse(v.value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
	public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v.kind == 's' ? v.value : defaultValue;

	public static void Save() {
		StringBuilder b = new StringBuilder();
		foreach (var kv in Values) b.Append(Escape(kv.Key)).Append('\t').Append(kv.Value.kind).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
		File.WriteAllText(FilePath, b.ToString());
	}
	internal static void Reset() => values = null;
}
}
