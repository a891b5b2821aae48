using System;
using System.IO;
using UnityEngine;

// Runs the game in-process as the host does, in a fresh working folder, with frames of a fixed length.
static class Play {
	public static StringWriter output;

	// The servers that the game asks stay on this machine: a closed loopback port unless a test points them at a server.
	// prefs are saved preferences to start with ("key kind value;...").
	public static void Start(string folder = null, string prefs = null) {
		WWW.server = "http://127.0.0.1:1";
		folder ??= Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Directory.SetCurrentDirectory(folder);
		if (prefs != null) File.WriteAllText("PlayerPrefs.txt", prefs.Replace(' ', '\t').Replace(';', '\n') + "\n");
		output = new StringWriter();
		Engine.Out = output;
		Commands.Step = 1f / 60;
		Commands.Start();
	}

	// Runs the commands and returns what they printed.
	public static string Do(params string[] lines) {
		int from = output.GetStringBuilder().Length;
		foreach (string line in lines) Commands.Run(line);
		return output.ToString().Substring(from);
	}

	public static string Screen() { return Do("screen"); }
}
