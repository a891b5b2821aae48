// The host's side of the engine: starts the game, runs frames and carries out the commands read on
// standard input (one a line). Tests drive it in-process the same way.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

public static class Commands
{
	// Seconds a frame takes: 1/60 of real time; with Step above 0, frames advance the clocks by
	// exactly Step and do not sleep (fast, repeatable test runs).
	public static float Step;
	public static bool Quit;
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static double nextFrame;
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	// A fresh engine and game (its static fields as a new process has them) on a 1024x768 full
	// screen, with the Splash level to be built in the first frame.
	public static void Start()
	{
		Engine.Reset();
		ResetStatics();
		Scenes.Reset();
		Engine.SceneLoader = Scenes.Build;
		Screen.SetResolution(1024, 768, true);
		Quit = false;
		Application.LoadLevel("Splash");
	}

	// The game's static fields get back the values they had before the first start (arrays and empty
	// collections as new copies).
	static Dictionary<FieldInfo, object> initial;
	static void ResetStatics()
	{
		if (initial == null)
		{
			initial = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(GUISettingss).Assembly.GetTypes())
			{
				if (t.ContainsGenericParameters) continue;
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly) initial[f] = f.GetValue(null);
			}
		}
		foreach (KeyValuePair<FieldInfo, object> kv in initial)
		{
			object v = kv.Value;
			if (v is Array a) v = a.Clone();
			else if (v is IEnumerable e && !(v is string) && !e.GetEnumerator().MoveNext() && v.GetType().GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(v.GetType());
			kv.Key.SetValue(null, v);
		}
	}

	public static void Frame()
	{
		if (Step > 0) { Engine.Frame(Step); return; }
		double wait = nextFrame - clock.Elapsed.TotalSeconds;
		if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
		nextFrame = Math.Max(nextFrame + 1.0 / 60, clock.Elapsed.TotalSeconds);
		Engine.Frame();
	}

	static void RunFor(double seconds)
	{
		if (Step > 0) { for (int n = (int)Math.Ceiling(seconds / Step - 1e-6); n > 0 && !Quit; n--) Frame(); return; }
		double end = clock.Elapsed.TotalSeconds + seconds;
		do Frame(); while (clock.Elapsed.TotalSeconds < end);
	}

	// Input commands run one frame, so that what they do has happened before the next command.
	public static void Run(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return;
		string rest = line.Trim().Substring(w[0].Length).Trim();
		try
		{
			switch (w[0])
			{
				case "wait": RunFor(double.Parse(w[1], Inv)); break;
				case "click": Input.Click(float.Parse(w[1], Inv), float.Parse(w[2], Inv)); Frame(); break;
				case "key": Input.PressKey(rest); Frame(); break;
				case "hold": Input.SetKey(rest, true); Frame(); break;
				case "release": Input.SetKey(rest, false); Frame(); break;
				case "type": Input.Type(rest.Replace("\\n", "\n").Replace("\\b", "\b")); Frame(); break;
				case "send": Send(w); Frame(); break;
				case "move": Find(w[1]).transform.position = new Vector3(F(w[2]), F(w[3]), F(w[4])); Frame(); break;
				case "where": Where(rest); break;
				case "screen": PrintScreen(); break;
				case "quit": QuitGame(); break;
				default: Engine.Out.WriteLine("Unknown command: " + line); break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is NullReferenceException)
		{
			Engine.Out.WriteLine("Bad command: " + line + (e is NullReferenceException ? " (no such object)" : ""));
		}
	}

	static float F(string s) { return float.Parse(s, Inv); }

	// An active object of that name, else an inactive one.
	public static GameObject Find(string name)
	{
		return GameObject.Find(name) ?? Engine.Objects.FirstOrDefault(g => g && g.name == name);
	}

	// What the engine does on a mouse event over a 3D object, or a caller's message; a numeric
	// argument goes as an int or a float.
	static void Send(string[] w)
	{
		GameObject g = Find(w[1]);
		if (w.Length < 4) { g.SendMessage(w[2]); return; }
		string a = string.Join(" ", w.Skip(3));
		if (int.TryParse(a, NumberStyles.Integer, Inv, out int i)) g.SendMessage(w[2], i);
		else if (float.TryParse(a, NumberStyles.Float, Inv, out float f)) g.SendMessage(w[2], f);
		else g.SendMessage(w[2], a);
	}

	static string V(Vector3 v) { return string.Format(Inv, "({0:0.##}, {1:0.##}, {2:0.##})", v.x + 0f, v.y + 0f, v.z + 0f).Replace("-0,", "0,").Replace("-0)", "0)"); }

	static void Where(string name)
	{
		GameObject g = Find(name);
		if (!g) { Engine.Out.WriteLine(name + " not found"); return; }
		Engine.Out.WriteLine(name + " position " + V(g.transform.position) + " rotation " + V(g.transform.eulerAngles) + (g.active ? " active" : " inactive"));
	}

	// The level, every GUI element of the last frame, then the texts of the active GUIText and TextMesh objects.
	static void PrintScreen()
	{
		Engine.Out.WriteLine("level " + Application.loadedLevelName);
		Engine.Out.WriteLine("screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full screen" : " windowed"));
		foreach (GUIRecord r in GUI.LastFrame) Engine.Out.WriteLine("gui " + OneLine(r.ToString()));
		foreach (GameObject g in Engine.Objects.ToArray())
		{
			if (!g || !g.active) continue;
			// A 3D button (it takes mouse events) with the texture it shows.
			if (g.renderer && g.GetComponents(typeof(MonoBehaviour)).Any(c => c.GetType().GetMethod("OnMouseUp") != null || c.GetType().GetMethod("OnMouseEnter") != null))
				Engine.Out.WriteLine("object " + g.name + " \"" + (g.renderer.material.mainTexture ? g.renderer.material.mainTexture.name : "") + "\"");
			GUIText t = g.GetComponent<GUIText>();
			if (t && t.enabled) Engine.Out.WriteLine("text GUIText " + g.name + " \"" + OneLine(t.text) + "\"");
			TextMesh m = g.GetComponent<TextMesh>();
			if (m) Engine.Out.WriteLine("text TextMesh " + g.name + " \"" + OneLine(m.text) + "\"");
		}
		Engine.Out.WriteLine("end");
	}

	static string OneLine(string s) { return (s ?? "").Replace("\r", "").Replace("\n", "\\n"); }

	// OnApplicationQuit to every object (GUINavegation saves the preferences), then the end.
	public static void QuitGame()
	{
		Engine.SendToAll("OnApplicationQuit");
		PlayerPrefs.Save();
		Quit = true;
	}
}
