using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

// The online lobby, the unlock form and the credit check against an in-process servers stand-in.
// The other players (Bob, Carl) speak the room's protocol over plain HTTP.
public class LobbyTests : IDisposable {
	static readonly HttpClient http = new HttpClient();
	readonly Server.GameServer server = new Server.GameServer(0);
	string bob, carl;	// their room ids

	public LobbyTests() {
		server.Start();
		Play.Start();
		WWW.server = server.Url;
		Play.Do("wait 3");
	}

	public void Dispose() { server.Stop(); }

	static string Me { get { return GUIQuabetix.username; } }

	string Login(string name) {
		string line = http.GetStringAsync(server.Url + "RacingRoom/blab.php?blab_name=" + name).Result.Split('\n')[7];
		return line.Replace("ajx_user=parseInt('", "").Replace("');", "");
	}

	// One poll of the room under that id and name (with a line to say): the room's answer.
	string Say(string id, string name, string line = null) {
		Dictionary<string, string> form = new Dictionary<string, string> { ["ajx_user"] = id, ["ajx_name"] = "available#" + name, ["ajx_last"] = "0" };
		if (line != null) form["ajx_line"] = line;
		return http.PostAsync(server.Url + "RacingRoom/aroom.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
	}
	string Bob(string line = null) { return Say(bob, "Bob", line); }
	static string Invitation(string game) { return "004 " + game + " False invitation to " + Me + " withpublicip 127.0.0.1 andlocalip 127.0.0.1 natstatus D"; }

	// The game goes Online and logs in as Bob does (he polls later), then both see each other.
	void Meet() {
		bob = Login("available");
		Assert.Contains("Checking network", Play.Do("send ModeOnline OnMouseUp", "screen"));
		Play.Do("wait 3");
		Assert.Matches("^Trial\\d{3}$", Me);
		Bob();
		Play.Do("wait 2.1");
	}

	// Selects the player in the list and clicks Invite.
	static string Invite(string name) {
		int row = Array.IndexOf(GameObject.Find("ConnectionGUI").GetComponent<GUIQuabetix>().friendslist, name);
		Assert.True(row >= 0, name + " not in the list");
		return Play.Do("click 450 " + (294 + 20 * row), "click 470 438", "wait 0.1", "screen");
	}

	[Fact]
	public void TwoPlayersMeetInTheRoom() {
		Meet();
		GUIQuabetix q = GameObject.Find("ConnectionGUI").GetComponent<GUIQuabetix>();
		Assert.Contains("\"" + string.Join("|", q.friendslist) + "\" = 0", Play.Screen());
		Assert.Equal(new[] { "Bob", Me }, q.friendslist.OrderBy(n => n != "Bob"));
		Assert.Equal("available", q.statuslist[Array.IndexOf(q.friendslist, "Bob")]);
		Assert.Equal("me", q.statuslist[Array.IndexOf(q.friendslist, Me)]);
		Assert.Contains("available#" + Me + "*|", Bob());

		Assert.Contains("Please invite another player", Invite(Me));
		Assert.Contains("Waiting for a response from Bob.", Invite("Bob"));
		Assert.Contains("invitation to Bob withpublicip 127.0.0.1 andlocalip 127.0.0.1 natstatus", Bob());
		Bob("004 Invitation denied from Bob to " + Me);
		Assert.Contains("Bob did not accept your invitation.", Play.Do("wait 2.1", "screen"));

		Play.Do("wait 3", "click 552 438", "wait 0.1");	// Logout
		Assert.DoesNotContain(Me, Bob().Split('^')[2]);
		// Return in the login form logs in again, once: the key going up is no second press.
		int tests = Play.output.ToString().Split("Conneciton test result").Length;
		Play.Do("key return", "wait 2", "click 552 438", "wait 0.1");
		Assert.Equal(tests + 1, Play.output.ToString().Split("Conneciton test result").Length);

		// With the server gone, Online shows the error and falls back to the mode before.
		server.Stop();
		Assert.Contains("Error: Connection refused", Play.Do("send ModePractice OnMouseUp", "send ModeOnline OnMouseUp", "wait 0.1", "screen"));
		Play.Do("wait 3.5");
		Assert.Equal(0, GUISettingss.selectionMode);
		Assert.DoesNotContain("Exception", Play.output.ToString());
	}

	// The room's rules in Beam: invitations (a malformed one is ignored), busy and version answers,
	// cancel, the not-online counter, and an accepted invitation whose host never comes.
	[Fact]
	public void RoomAnswersByTheRules() {
		Meet();
		carl = Login("available");
		Say(carl, "Carl");
		Bob(Invitation("9"));
		Assert.DoesNotContain("You have been invited", Play.Do("wait 2.1", "screen"));
		Bob(Invitation("1"));
		Assert.Contains("You have been invited to race " + GUISettingss.Game[1] + " by Bob.", Play.Do("wait 2.1", "screen"));
		Say(carl, "Carl", Invitation("1"));
		Play.Do("wait 2.1");
		Assert.Contains("004 Invitation denied from " + Me + " to Carl", Say(carl, "Carl"));
		Bob("004 Invitation cancelled from Bob to " + Me);
		Assert.Contains("Invitation cancelled from Bob", Play.Do("wait 2.1", "screen"));

		Play.Do("wait 3");
		Bob(Invitation("1").Replace("004 ", "003 "));
		Assert.Contains("Bob sent you an invitation from a different game version.", Play.Do("wait 2.1", "screen"));
		Assert.Contains("003 Different protocols from " + Me + " to Bob", Bob());
		Play.Do("wait 3");
		Invite("Bob");
		Bob("004 Different protocols from Bob to " + Me);
		Assert.Contains("Game versions are incompatible.", Play.Do("wait 2.1", "screen"));

		Play.Do("wait 3");
		Invite("Bob");
		http.GetStringAsync(server.Url + "RacingRoom/logout.php?name=" + bob).Wait();
		Assert.DoesNotContain("is not online", Play.Do("wait 5", "screen"));
		Assert.Contains("Bob is not online.", Play.Do("wait 3.1", "screen"));

		Play.Do("wait 3");
		Say(carl, "Carl", Invitation("1"));
		Play.Do("wait 2.1", "click 470 438", "wait 0.1");	// Yes
		Assert.Contains("Connecting. Please wait...", Play.Screen());
		Assert.Contains("004 Invitation accepted from " + Me + " to Carl", Say(carl, "Carl"));
		Assert.Contains("Connection timed out. Please try again.", Play.Do("wait 20.5", "screen"));
		// A host whose player never connects gives up too, and stops listening.
		Say(carl, "Carl");
		Play.Do("wait 2.1");
		Invite("Carl");
		Say(carl, "Carl", "004 Invitation accepted from Carl to " + Me);
		Assert.Contains("Connection timed out. Please try again.", Play.Do("wait 23", "screen"));
		Assert.Equal(NetworkPeerType.Disconnected, Network.peerType);
		Assert.DoesNotContain("Exception", Play.output.ToString());
	}

	// The full version's About, still locked (the test's own call): the unlock form checks the fields
	// and the key; no key is made.
	[Fact]
	public void UnlockFormChecksEmailAndKey() {
		GUISettingss.lite = false;
		GUIAbout.unlocked = false;
		Assert.Contains("level About", Play.Do("click 632 15", "wait 1", "screen"));
		string s = Play.Do("click 512 269", "type a@b.c", "click 512 339", "type " + new string('K', 30), "click 652 389", "wait 0.1", "screen");
		Assert.Contains("Please fill in each field with a valid email address and key code.", s);
		s = Play.Do("click 512 269", "type om", "click 652 389", "wait 0.1", "screen");
		Assert.Contains("Invalid Email or Key Code. Please check and try again.", s);
		Assert.False(Convert.ToBoolean(GUIAbout.unlocked));
	}

	// Game coins set by the test's own call: at the time limit the race's credit check asks the
	// licence server, which refuses; nothing is charged and the race goes on (a failed request would
	// zero the coins and end it).
	[Fact]
	public void CreditCheckAsksTheLicenceServerAndChargesNothing() {
		RaceTests.NewGame();
		WWW.server = server.Url;
		GUIAbout.koins = 3;
		Assert.Contains("level Tropical", Play.Do("wait 122", "screen"));
		Assert.Equal(3, GUIAbout.koins);
		Assert.False(Convert.ToBoolean(GUIAbout.coincharged));
	}
}
