/*
 * Runs the online match session in the background once a game restarts online: Start launches
 * Beacon, which calls Beam about every two seconds until logged out. Beam posts to the room
 * script, splits the reply into a last id, a message list and a user list, and stores the id so
 * the next poll sends it back. If the opponent is missing from the user list for four polls in a
 * row, or sends a stop line, the session logs out and the mode goes back to 0. SendMsg posts a
 * chat line with the same fields, and Logout ends the session by clearing the shared loggedin
 * flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Keeps the online game session alive: polls the game room, relays chat and watches the opponent.
[System.Serializable]
public class GUIQuabetixGame : MonoBehaviour {

	/// <summary>
	/// Counts consecutive polls without the opponent in the user list; any poll that finds the
	/// opponent sets it back to 0.
	/// </summary>
	private int disconncounter;

	public void Start () {
		// Setting gamestate to STARTEDONLINE stops a second Start in the same state from launching
		// another polling loop.
		if (GUINavegation.gamestate == "RESTARTONLINE" && GUISettingss.selectionMode == 2 && GUIQuabetix.loggedin) {
			StartCoroutine(Beacon());
			GUINavegation.gamestate = "STARTEDONLINE";
		}
	}

	/* Polls the game room every two seconds while logged in */
	public IEnumerator Beacon () {
		while (GUIQuabetix.loggedin) {
			// Beam is awaited, so a slow reply never overlaps the next poll. The loop ends once
			// Logout clears loggedin.
			yield return StartCoroutine(Beam());
			yield return new WaitForSeconds(2);
		}
	}

	public IEnumerator Beam () {
		WWWForm form = new WWWForm();
		form.AddField("ajx_user", GUIQuabetix.userid);
		form.AddField("ajx_name", GUIQuabetix.status + GUIQuabetix.username);
		form.AddField("ajx_last", GUIQuabetix.lastID);
		form.AddField("ajx_zone", 0);
		form.AddField("rnd", 36843314);
		WWW hs_get = new WWW(GUIQuabetix.servername + "aroom.php", form);
		yield return hs_get;

		// On a request error the chat shows the error for two seconds, then the session logs out
		// without parsing anything.
		if (!string.IsNullOrEmpty(hs_get.error)) {
			GUINavegation.chatLog = GUINavegation.chatLog + "\n" + "Game Room Error: " + hs_get.error;
			GUINavegation.showchat = true;
			yield return new WaitForSeconds(2);
			StartCoroutine(Logout());
			GUINavegation.showchat = false;
			GUISettingss.selectionMode = 0;
			yield break;
		}

		/* The reply is: last id ^ messages ^ users */
		string text = hs_get.text;
		// A reply with no "^" makes IndexOf return -1, and Substring then throws.
		GUIQuabetix.lastID = text.Substring(0, text.IndexOf("^"));
		text = text.Substring(text.IndexOf("^") + 1);
		// The added "|" lets the last message end the same way as the others, so the message loop
		// can always cut at "|".
		string messages = text.Substring(0, text.IndexOf("^")) + "|";
		text = text.Substring(text.IndexOf("^") + 1) + "|";

		List<string> users = new List<string>();
		// Each user entry ends at "*" and then "|". Entries whose name part contains "quabetix" in
		// any case are skipped. The loop stops when only the added "|" is left.
		for (; text.Length > 1; text = text.Substring(text.IndexOf("|") + 1)) {
			if (text.Substring(0, text.IndexOf("*")).ToLower().IndexOf("quabetix") < 0)
				users.Add(text.Substring(0, text.IndexOf("*")));
		}

		bool opponentOnline = false;
		if (users.Count > 0) {
			string[] userNames = new string[users.Count];
			int u = 0;
			while (u < users.Count) {
				// Each entry keeps only the part after "#"; for example "3#bob" becomes "bob",
				// which is then compared with the opponent.
				userNames[u] = users[u].Substring(users[u].IndexOf("#") + 1);
				if (GUIQuabetix.opponent == userNames[u]) opponentOnline = true;
				u++;
			}
		}

		if (!opponentOnline) {
			disconncounter++;
			// Four misses in a row reach 4 > 3, so a disconnect comes after at least about eight
			// seconds of polling without the opponent.
			if (disconncounter > 3) {
				disconncounter = 0;
				GUINavegation.chatLog = GUINavegation.chatLog + "\n" + GUIQuabetix.opponent + " is not online. Disconnecting...";
				GUINavegation.showchat = true;
				yield return new WaitForSeconds(2);
				StartCoroutine(Logout());
				GUINavegation.showchat = false;
				GUISettingss.selectionMode = 0;
			}
		}
		else {
			disconncounter = 0;
		}

		// Each message has the form "*id#name*text|". For example "*7#bob*hi|" gives sender "bob"
		// and line "hi", and the loop ends when only "|" is left.
		while (messages.Length > 1) {
			messages = messages.Substring(messages.IndexOf("*") + 1);
			string sender = messages.Substring(messages.IndexOf("#") + 1, messages.IndexOf("*") - messages.IndexOf("#") - 1);
			messages = messages.Substring(messages.IndexOf("*") + 1);
			string line = messages.Substring(0, messages.IndexOf("|"));
			messages = messages.Substring(messages.IndexOf("|") + 1);

			if (sender == GUIQuabetix.opponent && line.IndexOf("Stop Game from " + GUIQuabetix.opponent + " to " + GUIQuabetix.username) > -1) {
				GUINavegation.chatLog = GUINavegation.chatLog + "\nGame terminated by " + GUIQuabetix.opponent + "\nDisconnecting...";
				GUINavegation.showchat = true;
				yield return new WaitForSeconds(2);
				StartCoroutine(Logout());
				GUINavegation.showchat = false;
				GUISettingss.selectionMode = 0;
			}
			if (sender == GUIQuabetix.opponent && line.IndexOf("Send Message from " + GUIQuabetix.opponent + " to " + GUIQuabetix.username) > -1) {
				// The name is padded and cut to 8 characters, so "bob" shows as "bob     ", and
				// only the text after the first ":" is added.
				GUINavegation.chatLog = GUINavegation.chatLog + "\n" + (GUIQuabetix.opponent + "        ").Substring(0, 8) + ": " + line.Substring(line.IndexOf(":") + 1);
				GUINavegation.showchat = true;
			}
		}
	}

	public IEnumerator SendMsg (string msg) {
		WWWForm form = new WWWForm();
		form.AddField("ajx_user", GUIQuabetix.userid);
		form.AddField("ajx_name", GUIQuabetix.status + GUIQuabetix.username);
		form.AddField("ajx_last", GUIQuabetix.lastID);
		form.AddField("ajx_zone", 0);
		form.AddField("rnd", 36843314);
		form.AddField("ajx_line", msg);
		// Takes the same fields as Beam plus the line; an error is only shown in the chat and does
		// not log out.
		form.AddField("ajx_lbiu", "000");
		form.AddField("ajx_lclr", 0);
		WWW hs_send = new WWW(GUIQuabetix.servername + "aroom.php", form);
		yield return hs_send;
		if (!string.IsNullOrEmpty(hs_send.error)) {
			GUINavegation.chatLog = GUINavegation.chatLog + "\n" + "Message Error: " + hs_send.error;
			GUINavegation.showchat = true;
		}
	}

	public IEnumerator Logout () {
		WWW hs_out = new WWW(GUIQuabetix.servername + "login.php?blab_name=" + WWW.EscapeURL(GUIQuabetix.username));
		yield return hs_out;
		if (!string.IsNullOrEmpty(hs_out.error)) print("Error: " + hs_out.error);
		// Clearing loggedin also ends Beacon's loop at its next check, whether or not the logout
		// request succeeded.
		GUISettingss.disabled = false;
		GUIQuabetix.loggedin = false;
	}
}
