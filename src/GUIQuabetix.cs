/*
 * Runs the online lobby of the Settings level, from the network test and login to setting up a
 * two-player race. The lobby state (login, invitations, status text) lives mostly in static fields
 * that OnGUI reads every frame to choose between the login form, the player list and the
 * invitation dialog. TestAndLogin waits on the doneTesting flag set by MyNetworkTest or
 * PublicIPTest, then runs Login, which starts Beacon; Beacon repeats Beam about every two seconds,
 * and Beam rebuilds the player list and reads invitation lines that Invite and SendMsg post as
 * room messages. Once an invitation is accepted, the inviter runs Gotoplay(1) to host a server and
 * post a "Server ready" line. The invitee runs Gotoplay(2), waits for that line, connects and
 * sends the LoadLevel RPC. Timeouts go through BackToList, and FadeMessage clears errorstring
 * after three seconds.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Most fields are static, so every instance shares a single login and invitation state, and other
/// classes can reach it by class name.
/// </summary>
[System.Serializable]
public class GUIQuabetix : MonoBehaviour
{
	/// <summary>
	/// Scroll position of the player list, passed back into BeginScrollView every frame so the list
	/// keeps its offset.
	/// </summary>
	public Vector2 scrollViewVector = Vector2.zero;
	public static  string username  = string.Empty;
	public static  string password  = string.Empty;
	/// <summary>
	/// Status or error line drawn under the active panel; each FadeMessage run clears it three
	/// seconds after it starts.
	/// </summary>
	public static  string errorstring  = string.Empty;
	/// <summary>
	/// Text of the invitation dialog box, shown whenever invited or invitedby is non-empty.
	/// </summary>
	public static  string msgstring  = string.Empty;
	/// <summary>
	/// Room id parsed from the blab.php reply in Login; sent with every room post and used as the
	/// name in the Logout request.
	/// </summary>
	public static  string userid  = string.Empty;
	/// <summary>
	/// First '^' field of the last poll reply, echoed back as ajx_last in every Beam and SendMsg
	/// post.
	/// </summary>
	public static  string lastID  = "0";
	/// <summary>
	/// Base URL for the aroom.php, blab.php and logout.php requests.
	/// </summary>
	public static  string servername  = "http://www.raceroom.example/RacingRoom/";
	/// <summary>
	/// Prefix on every invitation line. Beam compares it with the first three characters of each
	/// line, so it must stay exactly three characters long.
	/// </summary>
	public static  string protocol  = "004";
	/// <summary>
	/// Picks the login form or the lobby in OnGUI, and keeps Beacon polling while it is true.
	/// </summary>
	public static  bool loggedin ;
	/// <summary>
	/// invitedby names the player who invited us. invited names the player we invited, and after we
	/// accept it holds our own name. While both are empty the player list is shown.
	/// </summary>
	public static  string invitedby  = string.Empty;
	public static  string invited  = string.Empty;
	/// <summary>
	/// Prepended to username in ajx_name and blab_name, as in "available#Ann". Beam splits each
	/// room entry at '#' to fill the status column.
	/// </summary>
	public static  string status  = string.Empty;
	public static  string opponent  = string.Empty;
	public static  string gameID  = string.Empty;
	public static  bool server  = true;
	/// <summary>
	/// friendslist and statuslist are parallel arrays, both indexed by selectfriend and rebuilt by
	/// Beam whenever the room reports at least one player.
	/// </summary>
	public  string[] friendslist ;
	public  string[] statuslist ;
	/// <summary>
	/// Selected row; Beam clamps it to the last row when the list shrinks.
	/// </summary>
	public  int selectfriend ;
	public  GUIStyle listStyle ;
	public  GUIStyle listStyleCopy ;
	/// <summary>
	/// Game name and counter-course text taken from a received invitation, and applied to
	/// GUISettingss only when the user presses Yes.
	/// </summary>
	private  string tempgame  = string.Empty;
	private  string tempcountcourse  = string.Empty;
	/// <summary>
	/// Set by Login when the probed room list already holds the wanted name; a true value ends the
	/// login attempt.
	/// </summary>
	private  bool connected ;
	/// <summary>
	/// Time of the previous left mouse-up, kept so that Update can spot a double click within 0.4
	/// seconds.
	/// </summary>
	public  float leaveTime ;
	/// <summary>
	/// Number of polls in a row that missed the invited player; Beam resets it when the player is
	/// found or no invitation is pending.
	/// </summary>
	private  int disconncounter ;
	/// <summary>
	/// selectionMode as it was in the previous frame. A change into mode 2 is detected by comparing
	/// with it, and TestAndLogin restores it when a check fails.
	/// </summary>
	private  int prevmode ;
	/// <summary>
	/// Public IP, local IP and NAT flag of the player who invited us, parsed from the invitation
	/// line and used by Gotoplay(2) to pick a connection method.
	/// </summary>
	private  string senderpubip  = string.Empty;
	private  string senderlocip  = string.Empty;
	private  bool sendernat ;
	private  string myPubIP ;
	private  string myLocIP ;
	private  int serverPort  = 25002;
	/// <summary>
	/// Left empty by a successful network test. Any text here makes TestAndLogin show it and abort.
	/// </summary>
	private  string connectionError  = string.Empty;
	/// <summary>
	/// Handshake between TestAndLogin and the network test coroutines: cleared before the test
	/// starts and set when the test result is final.
	/// </summary>
	public static  bool doneTesting ;
	/// <summary>
	/// Set at the end of Login. While false, a trial user's Login button stays disabled.
	/// </summary>
	private  bool allTests ;
	/// <summary>
	/// Set once connecting has started, hiding the Yes/No and Cancel buttons so the invitation
	/// cannot be answered twice.
	/// </summary>
	public static  bool hidesome ;
	/// <summary>
	/// Set by Beam when the host's "Server ready" line arrives; Gotoplay(2) waits on it.
	/// </summary>
	private  bool serverready ;
	public static  bool connectedtoserver ;
	/// <summary>
	/// Set by OnServerInitialized; Gotoplay(1) waits on it before it announces the server.
	/// </summary>
	private  bool serverinitialized ;
	public  GUIStyle titleStyleRed ;
	public  GUIStyle titleStyleBlue ;
	public static  bool restartGame ;
	public  GUISkin quabetixSkin ;
	public  GUISkin skinrest ;
	/// <summary>
	/// useNAT and usePRX hold the result of the connection tests. useNAT also decides the N or D
	/// flag in invitations and the NAT argument of InitializeServer.
	/// </summary>
	private  bool useNAT ;
	private  bool usePRX ;
	/// <summary>
	/// The host's announced address: a GUID for NAT punchthrough, or "ip:port" when the proxy is
	/// used. Gotoplay(2) tells the two apart by the colon.
	/// </summary>
	private  string serverGUID ;
	/// <summary>
	/// "ip:port" of the proxy-relayed server, filled in by OnServerInitialized and sent to the
	/// opponent.
	/// </summary>
	private  string servermsg  = string.Empty;
	/// <summary>
	/// Shifts every lobby rectangle down by the same amount, so the whole panel moves as one.
	/// </summary>
	private  int verticaloffset  = 30;

	/// <summary>
	/// Resets the lobby state each time the component starts, and fetches the network service
	/// endpoints in the background.
	/// </summary>
	public virtual void  Start()
	{
		serverPort = 25002;
		useNAT = true;
		usePRX = false;
		StartCoroutine_Auto(UpdateServers());
		connectedtoserver = false;
		serverready = false;
		serverinitialized = false;
		GUISettingss.hideoptions = false;
		leaveTime = 0;
		// Locked copies get a fixed placeholder name; a trial Login later replaces it with a
		// random TrialNNN name.
		if (!global::Boo.Lang.Runtime.RuntimeServices.ToBool(GUIAbout.unlocked))
		{
			username = "Trial Account";
		}
		GUISettingss.disabled = false;
		restartGame = false;
		invited = string.Empty;
		invitedby = string.Empty;
		serverGUID = string.Empty;
	}

	/// <summary>
	/// Reads eight newline-separated lines in order: master server IP and port, NAT facilitator IP
	/// and port, proxy IP and port, and connection tester IP and port. These are written into
	/// Unity's MasterServer and Network settings.
	/// </summary>
	public virtual System.Collections.IEnumerator UpdateServers()
	{
		global::UnityEngine.WWW getserver = new global::UnityEngine.WWW("http://www.raceroom.example/IslandRacer/servers.txt");
		yield return getserver;
		if (string.IsNullOrEmpty(getserver.error))
		{
			// Splits only on '\n'. Each line is used exactly as split, in the fixed order listed
			// above.
			string[] lines = getserver.text.Split("\n"[0]);
			global::UnityEngine.MasterServer.ipAddress = lines[0];
			global::UnityEngine.MasterServer.port = UnityBuiltins.parseInt(lines[1]);
			global::UnityEngine.Network.natFacilitatorIP = lines[2];
			global::UnityEngine.Network.natFacilitatorPort = UnityBuiltins.parseInt(lines[3]);
			global::UnityEngine.Network.proxyIP = lines[4];
			global::UnityEngine.Network.proxyPort = UnityBuiltins.parseInt(lines[5]);
			global::UnityEngine.Network.connectionTesterIP = lines[6];
			global::UnityEngine.Network.connectionTesterPort = UnityBuiltins.parseInt(lines[7]);
		}
		else
		{
			// When the download fails, fixed fallback endpoints are used, so the later connection
			// tests always have a target.
			global::UnityEngine.MasterServer.ipAddress = "203.0.113.26";
			global::UnityEngine.MasterServer.port = 7778;
			global::UnityEngine.Network.natFacilitatorIP = "203.0.113.26";
			global::UnityEngine.Network.natFacilitatorPort = 7779;
			global::UnityEngine.Network.proxyIP = "203.0.113.26";
			global::UnityEngine.Network.proxyPort = 7780;
			global::UnityEngine.Network.connectionTesterIP = "203.0.113.26";
			global::UnityEngine.Network.connectionTesterPort = 7781;
		}
	}

	public virtual void Update()
	{
		if (GUISettingss.selectionMode == 2 && !loggedin && prevmode != 2)
		{
			StartCoroutine_Auto(TestAndLogin(prevmode));
		}
		if (global::UnityEngine.Input.GetMouseButtonUp(0))
		{
			float timefordouble = global::UnityEngine.Time.realtimeSinceStartup;
			// A second mouse-up within 0.4 seconds of the first, inside the list area, invites the
			// selected player.
			if (GUISettingss.selectionMode == 2 && loggedin && timefordouble - leaveTime < 0.4f)
			{
				global::UnityEngine.Rect r00 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 75, global::UnityEngine.Screen.height / 2 - 44, 130, 125);
				if (r00.Contains(new global::UnityEngine.Vector2(global::UnityEngine.Input.mousePosition.x, global::UnityEngine.Input.mousePosition.y)))
				{
					Invite();
				}
			}
			// Updated on every mouse-up, so each click is timed against the one before it.
			leaveTime = timefordouble;
		}
		prevmode = GUISettingss.selectionMode;
		// The LoadLevel RPC is sent with AllBuffered, so the network stores the call for players
		// who connect later.
		if (restartGame)
		{
			restartGame = false;
			networkView.RPC("LoadLevel", global::UnityEngine.RPCMode.AllBuffered, GUISettingss.Game[GUISettingss.selectionGame], 1);
		}
	}

	/// <summary>
	/// pmode is the selection mode to return to when a check fails, which takes the player out of
	/// the online panel again.
	/// </summary>
	public virtual System.Collections.IEnumerator TestAndLogin(int pmode)
	{
		errorstring = "Checking network. Please wait...";
		global::UnityEngine.WWW myPubIPWWW = null;
		// doneTesting is cleared before the test starts, so a flag left over from an earlier test
		// cannot skip the wait below.
		doneTesting = false;
		allTests = false;
		myPubIPWWW = new global::UnityEngine.WWW("http://www.raceroom.example/RacingRoom/MyIP.php");
		yield return myPubIPWWW;
		if (!string.IsNullOrEmpty(myPubIPWWW.error))
		{
			doneTesting = false;
			errorstring = "Error: " + myPubIPWWW.error + " Please check your network and try again.";
			yield return new global::UnityEngine.WaitForSeconds(3);
			errorstring = string.Empty;
			GUISettingss.selectionMode = pmode;
			yield break;
		}
		myPubIP = myPubIPWWW.text;
		// Spaces are removed from the reply before it goes into invitation lines; the local
		// address comes from Unity.
		myPubIP = myPubIP.Replace(" ", string.Empty);
		myLocIP = global::UnityEngine.Network.player.ipAddress;
		connectionError = string.Empty;
		StartCoroutine_Auto(MyNetworkTest());
		// Polled once per frame until MyNetworkTest, or PublicIPTest when it is started, reports a
		// final result.
		while (!doneTesting)
		{
			yield return null;
		}
		if (connectionError != string.Empty)
		{
			doneTesting = false;
			errorstring = "Error: " + connectionError;
			yield return new global::UnityEngine.WaitForSeconds(3);
			errorstring = string.Empty;
			GUISettingss.selectionMode = pmode;
		}
		else
		{
			// The connection test passed; after a one-second pause, Login runs.
			yield return new global::UnityEngine.WaitForSeconds(1);
			StartCoroutine_Auto(Login());
		}
	}

	/// <summary>
	/// Draws one of three panels: the login form while not logged in, the player list while no
	/// invitation is pending, and otherwise the invitation dialog.
	/// </summary>
	public virtual void  OnGUI()
	{
		global::UnityEngine.GUI.skin = quabetixSkin;
		if (global::UnityEngine.Application.loadedLevelName == "Settings" && !GUINavegation.loading && GUISettingss.selectionMode == 2)
		{
			if (!loggedin)
			{
				global::UnityEngine.Rect r1 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 200, global::UnityEngine.Screen.height / 2 + 160 + verticaloffset, 400, 200);
				global::UnityEngine.GUI.Label(r1, errorstring);
				// When GUISettingss.disabled is set while a login runs, GUI.enabled stays false
				// for the rest of this panel, so the Login and Register buttons are greyed out as
				// well.
				if (GUISettingss.disabled)
				{
					global::UnityEngine.GUI.enabled = false;
				}
				if (!global::Boo.Lang.Runtime.RuntimeServices.ToBool(GUIAbout.unlocked))
				{
					global::UnityEngine.GUI.enabled = false;
				}
				global::UnityEngine.Rect r11 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 75, global::UnityEngine.Screen.height / 2 - 145 + verticaloffset, 100, 20);
				global::UnityEngine.GUI.Label(r11, "Username", titleStyleRed);
				global::UnityEngine.Rect r12 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 75, global::UnityEngine.Screen.height / 2 - 130 + verticaloffset, 150, 20);
				username = global::UnityEngine.GUI.TextField(r12, username);
				global::UnityEngine.Rect r13 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 75, global::UnityEngine.Screen.height / 2 - 105 + verticaloffset, 100, 20);
				global::UnityEngine.GUI.Label(r13, "Password", titleStyleRed);
				global::UnityEngine.Rect r14 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 75, global::UnityEngine.Screen.height / 2 - 90 + verticaloffset, 150, 20);
				password = global::UnityEngine.GUI.PasswordField(r14, password, "*"[0]);
				global::UnityEngine.Event e = global::UnityEngine.Event.current;
				// Pressing Enter starts the same network test and login as entering the mode does.
				if (e.type == global::UnityEngine.EventType.KeyDown)
				{
					if (e.keyCode == global::UnityEngine.KeyCode.Return || e.keyCode == global::UnityEngine.KeyCode.KeypadEnter)
					{
						StartCoroutine_Auto(TestAndLogin(prevmode));
					}
				}
				if (!global::Boo.Lang.Runtime.RuntimeServices.ToBool(GUIAbout.unlocked))
				{
					global::UnityEngine.GUI.enabled = true;
				}
				global::UnityEngine.GUI.skin = skinrest;
				// The trial Login button stays disabled until a Login run has set allTests.
				if (!allTests && !global::Boo.Lang.Runtime.RuntimeServices.ToBool(GUIAbout.unlocked))
				{
					global::UnityEngine.GUI.enabled = false;
				}
				global::UnityEngine.Rect r15 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 75, global::UnityEngine.Screen.height / 2 - 58 + verticaloffset, 150, 30);
				if (global::UnityEngine.GUI.Button(r15, "Login"))
				{
					StartCoroutine_Auto(Login());
				}
				if (!allTests && !global::Boo.Lang.Runtime.RuntimeServices.ToBool(GUIAbout.unlocked))
				{
					global::UnityEngine.GUI.enabled = true;
				}
				if (global::Boo.Lang.Runtime.RuntimeServices.ToBool(GUIAbout.unlocked))
				{
					global::UnityEngine.Rect r16 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 75, global::UnityEngine.Screen.height / 2 - 25 + verticaloffset, 150, 30);
					if (global::UnityEngine.GUI.Button(r16, "Register"))
					{
						global::UnityEngine.Application.OpenURL("http://www.raceroom.example/Forums/Register.html");
					}
					global::UnityEngine.GUI.skin = quabetixSkin;
				}
			}
			else if (invitedby == string.Empty && invited == string.Empty)
			{
				global::UnityEngine.GUI.enabled = false;
				global::UnityEngine.Rect r2 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 80, global::UnityEngine.Screen.height / 2 - 135 + verticaloffset, 160, 132);
				global::UnityEngine.GUI.Box(r2, string.Empty);
				global::UnityEngine.GUI.Box(r2, string.Empty);
				global::UnityEngine.GUI.Box(r2, string.Empty);
				global::UnityEngine.GUI.Box(r2, string.Empty);
				global::UnityEngine.GUI.enabled = true;
				global::UnityEngine.Rect r21 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 75, global::UnityEngine.Screen.height / 2 - 155 + verticaloffset, 100, 20);
				global::UnityEngine.GUI.Label(r21, "Players", titleStyleRed);
				global::UnityEngine.Rect r22 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 75, global::UnityEngine.Screen.height / 2 - 130 + verticaloffset, 150, 125);
				// Each player takes a 20-pixel row. For example, 8 players give 160 pixels of
				// content in a 125-pixel view, so the list scrolls.
				scrollViewVector = global::UnityEngine.GUI.BeginScrollView(r22, scrollViewVector, new global::UnityEngine.Rect(0, 0, 130, friendslist.Length * 20));
				global::UnityEngine.Rect r23 = new global::UnityEngine.Rect(0, 0, 130, friendslist.Length * 20);
				selectfriend = global::UnityEngine.GUI.SelectionGrid(r23, selectfriend, friendslist, 1, listStyle);
				global::UnityEngine.Rect r24 = new global::UnityEngine.Rect(80, 0, 50, friendslist.Length * 20);
				// The status column is drawn over the same rows with the same selectfriend, so it
				// highlights the selected row. Its return value is discarded, so clicks on it do
				// not change the selection.
				global::UnityEngine.GUI.SelectionGrid(r24, selectfriend, statuslist, 1, listStyleCopy);
				global::UnityEngine.GUI.EndScrollView();
				global::UnityEngine.GUI.skin = skinrest;
				global::UnityEngine.Rect r25 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 80, global::UnityEngine.Screen.height / 2 + 10 + verticaloffset, 78, 30);
				if (global::UnityEngine.GUI.Button(r25, "Invite"))
				{
					Invite();
				}
				global::UnityEngine.Rect r26 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 + 2, global::UnityEngine.Screen.height / 2 + 10 + verticaloffset, 78, 30);
				if (global::UnityEngine.GUI.Button(r26, "Logout"))
				{
					StartCoroutine_Auto(Logout());
				}
				global::UnityEngine.GUI.skin = quabetixSkin;
				global::UnityEngine.Rect r27 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 200, global::UnityEngine.Screen.height / 2 + 160 + verticaloffset, 400, 200);
				global::UnityEngine.GUI.Label(r27, errorstring);
			}
			else
			{
				global::UnityEngine.GUI.enabled = false;
				global::UnityEngine.Rect r3 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 100, global::UnityEngine.Screen.height / 2 - 130 + verticaloffset, 200, 120);
				global::UnityEngine.GUI.Box(r3, string.Empty);
				global::UnityEngine.GUI.Box(r3, string.Empty);
				global::UnityEngine.GUI.Box(r3, string.Empty);
				global::UnityEngine.GUI.Box(r3, string.Empty);
				global::UnityEngine.GUI.enabled = true;
				global::UnityEngine.Rect r31 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 90, global::UnityEngine.Screen.height / 2 - 110 + verticaloffset, 180, 200);
				global::UnityEngine.GUI.Label(r31, msgstring);
				global::UnityEngine.GUI.skin = skinrest;
				if (invited == string.Empty && !hidesome)
				{
					global::UnityEngine.Rect r32 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 80, global::UnityEngine.Screen.height / 2 + 10 + verticaloffset, 78, 30);
					// Accepting announces it to the inviter, copies the invitation's game settings
					// into GUISettingss and starts the client side of the connection.
					if (global::UnityEngine.GUI.Button(r32, "Yes"))
					{
						StartCoroutine_Auto(SendMsg(((((((protocol + " Invitation accepted from ") + username) + " to ") + invitedby))))) ;
						for (int gameIndex = 0; gameIndex < GUISettingss.Game.Length; gameIndex = gameIndex + 1)
						{
							if (tempgame == GUISettingss.Game[gameIndex])
							{
								GUISettingss.selectionGame = gameIndex;
								// The division is done in integers before the cast. For example,
								// game index 5 gives island 2.
								GUISettingss.selectIsland = global::UnityEngine.Mathf.RoundToInt((float)(gameIndex / 2));
								int counter = 0;
								// tempcountcourse holds the bool text from the invitation, so both
								// casings are accepted.
								if (tempcountcourse == "true" || tempcountcourse == "True")
								{
									GUISettingss.countercourse = true;
									counter = 1;
								}
								else
								{
									GUISettingss.countercourse = false;
									counter = 0;
								}
								// Two tracks per island, each in two directions. For example,
								// index 5 run in counter course gives 5%2*2+1 = 3.
								GUISettingss.selectTrack = gameIndex % 2 * 2 + counter;
							}
						}
						opponent = invitedby;
						msgstring = "Connecting. Please wait...";
						// Setting invited to our own name keeps the dialog showing and routes it
						// to the Cancel branch, where hidesome hides the button.
						invited = username;
						hidesome = true;
						StartCoroutine_Auto(Gotoplay(2));
					}
					global::UnityEngine.Rect r36 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 + 2, global::UnityEngine.Screen.height / 2 + 10 + verticaloffset, 78, 30);
					// Declining tells the inviter, clears invitedby and returns to the player
					// list.
					if (global::UnityEngine.GUI.Button(r36, "No"))
					{
						StartCoroutine_Auto(SendMsg(((((((protocol + " Invitation denied from ") + username) + " to ") + invitedby))))) ;
						msgstring = string.Empty;
						invitedby = string.Empty;
						GUISettingss.hideoptions = false;
					}
				}
				else
				{
					// The Cancel button is shown while our own invitation is pending, until
					// connecting starts.
					if (!hidesome)
					{
						global::UnityEngine.Rect r301 = new global::UnityEngine.Rect(global::UnityEngine.Screen.width / 2 - 40, global::UnityEngine.Screen.height / 2 + 10 + verticaloffset, 80, 30);
						if (global::UnityEngine.GUI.Button(r301, "Cancel"))
						{
							StartCoroutine_Auto(SendMsg(((((((protocol + " Invitation cancelled from ") + username) + " to ") + invited))))) ;
							msgstring = string.Empty;
							invited = string.Empty;
							invitedby = string.Empty;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Undoes the state of a failed connection attempt: leaves online mode, disconnects, clears
	/// every invitation and shows a timeout message for three seconds.
	/// </summary>
	public virtual System.Collections.IEnumerator BackToList()
	{
		GUISettingss.onlinemode = false;
		connectedtoserver = false;
		serverready = false;
		status = "available#";
		opponent = string.Empty;
		msgstring = string.Empty;
		hidesome = false;
		GUISettingss.hideoptions = false;
		invited = string.Empty;
		invitedby = string.Empty;
		errorstring = "Connection timed out. Please try again.";
		global::UnityEngine.Network.Disconnect();
		yield return new global::UnityEngine.WaitForSeconds(3);
		errorstring = string.Empty;
	}

	/// <summary>
	/// Unity calls this when InitializeServer finishes. Under a proxy, the relayed address becomes
	/// the message that the opponent connects to.
	/// </summary>
	public virtual void  OnServerInitialized(global::UnityEngine.NetworkPlayer player)
	{
		serverinitialized = true;
		if (global::UnityEngine.Network.useProxy)
		{
			global::UnityEngine.Debug.Log(((("Successfully started server with PROXY support. We are connectable through " + player.ipAddress) + ":") + player.port));
			servermsg = ((player.ipAddress + ":") + player.port);
		}
	}

	/// <summary>
	/// turn 1 is the inviter hosting the server; any other value is the invitee connecting as
	/// client. Each wait below gives up after 20 seconds and calls BackToList.
	/// </summary>
	public virtual System.Collections.IEnumerator Gotoplay(int turn)
	{
		float initTime = global::UnityEngine.Time.time;
		GUINavegation.gamestate = "RESTARTONLINE";
		GUISettingss.onlinemode = true;
		status = "playing#";
		if (turn == 1)
		{
			// Host side
			server = true;
			GUISettingss.player1 = username;
			GUISettingss.player2 = opponent;
			// The proxy is used only when the connection test suggested it and the proxy option is
			// turned on.
			global::UnityEngine.Network.useProxy = usePRX && GUISettingss.proxyUse;
			if (global::UnityEngine.Network.useProxy)
			{
				// InitializeServer allows up to four connections on serverPort. NAT is off under
				// the proxy, and otherwise follows the test result.
				global::UnityEngine.Network.InitializeServer(4, serverPort, false);
			}
			else
			{
				global::UnityEngine.Network.InitializeServer(4, serverPort, useNAT);
			}
			while (!serverinitialized)
			{
				yield return null;
				if (global::UnityEngine.Time.time - initTime > 20)
				{
					StartCoroutine_Auto(BackToList());
					yield break;
				}
			}
			if (global::UnityEngine.Network.useProxy)
			{
				global::UnityEngine.Debug.Log(servermsg);
				// The line's first word is the proxy "ip:port" or the host GUID. The client's Beam
				// reads it back as words[0].
				StartCoroutine_Auto(SendMsg(servermsg + " Server ready from " + username + " to " + invited));
			}
			else
			{
				global::UnityEngine.Debug.Log(global::UnityEngine.Network.player.guid);
				StartCoroutine_Auto(SendMsg(global::UnityEngine.Network.player.guid + " Server ready from " + username + " to " + invited));
			}
			// The timer restarts, so waiting for the opponent gets its own 20 seconds.
			initTime = global::UnityEngine.Time.time;
			while (!connectedtoserver)
			{
				yield return null;
				if (global::UnityEngine.Time.time - initTime > 20)
				{
					StartCoroutine_Auto(BackToList());
					yield break;
				}
			}
		}
		else
		{
			// Client side
			server = false;
			GUISettingss.player2 = username;
			GUISettingss.player1 = opponent;
			while (!serverready)
			{
				yield return null;
				if (global::UnityEngine.Time.time - initTime > 20)
				{
					StartCoroutine_Auto(BackToList());
					yield break;
				}
			}
			string[] hostip = null;
			// Matching public IPs mean both players share a network. Connect is given the host's
			// local address first, then its public one, on serverPort.
			if (senderpubip == myPubIP)
			{
				useNAT = false;
				hostip = new string[] { senderlocip, senderpubip };
				global::UnityEngine.Debug.Log("Local network direct conection");
				global::UnityEngine.Network.Connect(hostip, serverPort);
			}
			else if (sendernat)
			{
				// A colon after the first character marks a proxy "ip:port" address; anything else
				// is used as a GUID for NAT punchthrough.
				if (serverGUID.IndexOf(":") > 0)
				{
					string[] parts = serverGUID.Split(":"[0]);
					string ipadd = parts[0];
					int ipport = UnityBuiltins.parseInt(parts[1]);
					global::UnityEngine.Debug.Log("Proxy connection");
					global::UnityEngine.Network.Connect(ipadd, ipport);
				}
				else
				{
					global::UnityEngine.Debug.Log("NAT Punchthrough connection");
					global::UnityEngine.Network.Connect(serverGUID);
				}
			}
			else
			{
				// A host without NAT is reached directly on its public IP and serverPort.
				hostip = new string[] { senderpubip };
				global::UnityEngine.Debug.Log("Remote direct conection");
				global::UnityEngine.Network.Connect(hostip, serverPort);
			}
			initTime = global::UnityEngine.Time.time;
			while (!connectedtoserver)
			{
				yield return null;
				if (global::UnityEngine.Time.time - initTime > 20)
				{
					StartCoroutine_Auto(BackToList());
					yield break;
				}
			}
			// Only the client sends the LoadLevel RPC, and buffers it for all players, once the
			// connection is up.
			networkView.RPC("LoadLevel", global::UnityEngine.RPCMode.AllBuffered, GUISettingss.Game[GUISettingss.selectionGame], 1);
		}
	}

	/// <summary>
	/// Logs in through the web form (unlocked copies) or picks a free random trial name, makes sure
	/// the name is not already in the room, then joins the room and starts Beacon.
	/// </summary>
	public virtual System.Collections.IEnumerator Login()
	{
		global::UnityEngine.WWW hs_get = null;
		global::UnityEngine.WWW sendtome = null;
		global::UnityEngine.WWWForm roomform = null;
		string data = null;
		System.Collections.Generic.List<string> monitors = null;
		servermsg = string.Empty;
		serverGUID = string.Empty;
		connectedtoserver = false;
		serverready = false;
		serverinitialized = false;
		status = "available#";
		// Disables the login controls; every failure path below turns them back on.
		GUISettingss.disabled = true;
		if (global::Boo.Lang.Runtime.RuntimeServices.ToBool(GUIAbout.unlocked))
		{
			global::UnityEngine.WWWForm form = new global::UnityEngine.WWWForm();
			form.AddField("req_username", username);
			form.AddField("req_password", password);
			global::UnityEngine.WWW www = new global::UnityEngine.WWW("https://www.raceroom.example/forum/GameLogin.php", form);
			errorstring = "Connecting. Please wait...";
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				errorstring = "Error: " + www.error;
				GUISettingss.disabled = false;
				loggedin = false;
				StartCoroutine_Auto(FadeMessage());
				yield break;
			}
			// Login is refused when the response contains the NOT AUTHORIZED marker.
			if (www.text.IndexOf("NOT AUTHORIZED") > -1)
			{
				errorstring = "Please fill in the correct username and password";
				GUISettingss.disabled = false;
				loggedin = false;
				StartCoroutine_Auto(FadeMessage());
				yield break;
			}
			// Check whether this user is already in the room
			roomform = new global::UnityEngine.WWWForm();
			roomform.AddField("ajx_user", 1);
			roomform.AddField("ajx_name", "checking#quabeTix");
			roomform.AddField("ajx_last", 0);
			roomform.AddField("ajx_zone", 0);
			roomform.AddField("rnd", 36843315);
			hs_get = new global::UnityEngine.WWW(servername + "aroom.php", roomform);
			yield return hs_get;
			connected = false;
			if (!string.IsNullOrEmpty(hs_get.error))
			{
				errorstring = "Error: " + hs_get.error;
				GUISettingss.disabled = false;
				loggedin = false;
				StartCoroutine_Auto(FadeMessage());
				yield break;
			}
			data = hs_get.text;
			// Drops the first two '^' fields and appends '|', so each entry "status#name*..." ends
			// in '|'. For example, "9^msgs^available#Ann*x|playing#Bob*y" gives the entries
			// "available#Ann" and "playing#Bob"; the loop stops when one character or fewer is
			// left.
			data = data.Substring(data.IndexOf("^") + 1);
			data = data.Substring(data.IndexOf("^") + 1) + "|";
			monitors = new System.Collections.Generic.List<string>();
			for (; data.Length > 1; data = data.Substring(data.IndexOf("|") + 1))
			{
				monitors.Add(data.Substring(0, data.IndexOf("*")));
			}
			for (int i = 0; i < monitors.Count; i = i + 1)
			{
				// Compares only the part after '#' with username, so a status change does not hide
				// a duplicate name.
				if (monitors[i].Substring(monitors[i].IndexOf("#") + 1) == username)
				{
					connected = true;
				}
			}
			// The fixed logout request is sent and awaited after each probe, before its result is
			// used.
			sendtome = new global::UnityEngine.WWW(servername + "logout.php?name=00001");
			yield return sendtome;
		}
		else
		{
			// Trial players get a random name that is not in use yet
			connected = true;
			// Draws TrialNNN names from Trial100 to Trial999 (Random.Range excludes 1000) until
			// one is not in the room.
			while (connected)
			{
				username = "Trial" + global::UnityEngine.Random.Range(100, 1000);
				roomform = new global::UnityEngine.WWWForm();
				roomform.AddField("ajx_user", 1);
				roomform.AddField("ajx_name", "checking#quabeTix");
				roomform.AddField("ajx_last", 0);
				roomform.AddField("ajx_zone", 0);
				roomform.AddField("rnd", 36843315);
				hs_get = new global::UnityEngine.WWW(servername + "aroom.php", roomform);
				yield return hs_get;
				connected = false;
				if (!string.IsNullOrEmpty(hs_get.error))
				{
					errorstring = "Error: " + hs_get.error;
					GUISettingss.disabled = false;
					loggedin = false;
					StartCoroutine_Auto(FadeMessage());
					yield break;
				}
				data = hs_get.text;
				data = data.Substring(data.IndexOf("^") + 1);
				data = data.Substring(data.IndexOf("^") + 1) + "|";
				monitors = new System.Collections.Generic.List<string>();
				for (; data.Length > 1; data = data.Substring(data.IndexOf("|") + 1))
				{
					monitors.Add(data.Substring(0, data.IndexOf("*")));
				}
				for (int i = 0; i < monitors.Count; i = i + 1)
				{
					if (monitors[i].Substring(monitors[i].IndexOf("#") + 1) == username)
					{
						connected = true;
					}
				}
				sendtome = new global::UnityEngine.WWW(servername + "logout.php?name=00001");
				yield return sendtome;
			}
		}
		// The name is taken: the login fails with a retry message, and in the dashboard player
		// with a message to get the standalone version instead.
		if (connected)
		{
			errorstring = "User already connected. Please wait and try again.";
			if (global::UnityEngine.Application.platform == global::UnityEngine.RuntimePlatform.OSXDashboardPlayer)
			{
				errorstring = "Please download the stand alone version to play online.";
			}
			GUISettingss.disabled = false;
			loggedin = false;
			StartCoroutine_Auto(FadeMessage());
			yield break;
		}
		// Joins the room under the name "status#username".
		global::UnityEngine.WWW hs_send = new global::UnityEngine.WWW(servername + "blab.php?blab_name=" + status + username);
		yield return hs_send;
		if (!string.IsNullOrEmpty(hs_send.error))
		{
			errorstring = "Error: " + hs_send.error;
			GUISettingss.disabled = false;
			loggedin = false;
			StartCoroutine_Auto(FadeMessage());
		}
		else
		{
			string[] dataarray = hs_send.text.Split("\n"[0]);
			// A successful join returns more than 8 lines, and the 8th holds
			// ajx_user=parseInt('...'); with the id inside. For example, ajx_user=parseInt('42');
			// gives userid "42".
			if (dataarray.Length > 8)
			{
				userid = dataarray[7];
				userid = userid.Replace("ajx_user=parseInt('", string.Empty);
				userid = userid.Replace("');", string.Empty);
				loggedin = true;
				errorstring = string.Empty;
				StartCoroutine_Auto(Beacon());
			}
			else
			{
				errorstring = "User already connected. Please wait and try again.";
				if (global::UnityEngine.Application.platform == global::UnityEngine.RuntimePlatform.OSXDashboardPlayer)
				{
					errorstring = "Please download the stand alone version to play online.";
				}
				GUISettingss.disabled = false;
				loggedin = false;
				StartCoroutine_Auto(FadeMessage());
			}
		}
		// Reached on both blab.php outcomes. Earlier failures exit through yield break without
		// setting it.
		allTests = true;
	}

	public virtual System.Collections.IEnumerator Beacon()
	{
		// Each Beam finishes before the two-second wait starts, so polls never overlap. The loop
		// stops on logout or when the level changes.
		while (loggedin && global::UnityEngine.Application.loadedLevelName == "Settings")
		{
			yield return StartCoroutine_Auto(Beam());
			yield return new global::UnityEngine.WaitForSeconds(2);
		}
	}

	/// <summary>
	/// Polls the room, rebuilds the player list, tracks whether the invited player is still online,
	/// and reacts to every new message aimed at this player.
	/// </summary>
	public virtual System.Collections.IEnumerator Beam()
	{
		global::UnityEngine.WWWForm hs_post = new global::UnityEngine.WWWForm();
		hs_post.AddField("ajx_user", userid);
		hs_post.AddField("ajx_name", status + username);
		hs_post.AddField("ajx_last", lastID);
		hs_post.AddField("ajx_zone", 0);
		hs_post.AddField("rnd", 36843314);
		global::UnityEngine.WWW hs_get = new global::UnityEngine.WWW(servername + "aroom.php", hs_post);
		yield return hs_get;
		if (!string.IsNullOrEmpty(hs_get.error))
		{
			errorstring = "Error: " + hs_get.error;
			GUISettingss.disabled = false;
			loggedin = false;
			StartCoroutine_Auto(FadeMessage());
			yield break;
		}
		// Response: last id ^ messages ^ players
		string data = hs_get.text;
		// The reply is "lastID ^ messages ^ players". The messages field gets a trailing '|', so
		// the last message ends like the others.
		lastID = data.Substring(0, data.IndexOf("^"));
		data = data.Substring(data.IndexOf("^") + 1);
		string blab = data.Substring(0, data.IndexOf("^")) + "|";
		data = data.Substring(data.IndexOf("^") + 1) + "|";
		System.Collections.Generic.List<string> monitors = new System.Collections.Generic.List<string>();
		for (; data.Length > 1; data = data.Substring(data.IndexOf("|") + 1))
		{
			// Entries containing "quabetix" in any casing are skipped, which keeps the login
			// probe's checking name out of the list.
			if (data.Substring(0, data.IndexOf("*")).ToLower().IndexOf("quabetix") < 0)
			{
				monitors.Add(data.Substring(0, data.IndexOf("*")));
			}
		}
		bool userfound = false;
		// When the room lists no players, the arrays keep their previous contents.
		if (monitors.Count > 0)
		{
			friendslist = new string[monitors.Count];
			statuslist = new string[monitors.Count];
			for (int i = 0; i < monitors.Count; i = i + 1)
			{
				string player = monitors[i];
				statuslist[i] = player.Substring(0, player.IndexOf("#"));
				friendslist[i] = player.Substring(player.IndexOf("#") + 1);
				if (friendslist[i] == username)
				{
					statuslist[i] = "me";
				}
				if (invited != string.Empty && invited == friendslist[i])
				{
					userfound = true;
				}
			}
			if (selectfriend >= monitors.Count)
			{
				selectfriend = monitors.Count - 1;
			}
		}
		// When an invitation is pending, check that the invited player is still online
		if (invited != string.Empty && !userfound)
		{
			// The invited player must be missing on four polls in a row, about eight seconds or
			// more, before the invitation is dropped.
			disconncounter = disconncounter + 1;
			if (disconncounter > 3)
			{
				errorstring = invited + " is not online.";
				invited = string.Empty;
				StartCoroutine_Auto(FadeMessage());
			}
		}
		else
		{
			disconncounter = 0;
		}
		// Each message has the form "...*status#sender*text|". The sender is taken between the
		// first '#' and the next '*', and the text runs up to '|'.
		while (blab.Length > 1)
		{
			blab = blab.Substring(blab.IndexOf("*") + 1);
			int namemark = blab.IndexOf("#");
			int nameend = blab.IndexOf("*");
			// A missing second '*' (IndexOf returns -1) or an empty sender ends the parsing of
			// this poll.
			if (nameend < namemark + 1)
			{
				break;
			}
			string sender = blab.Substring(namemark + 1, nameend - namemark - 1);
			blab = blab.Substring(nameend + 1);
			string line = blab.Substring(0, blab.IndexOf("|"));
			blab = blab.Substring(blab.IndexOf("|") + 1);
			string[] words = line.Split(" "[0]);
			// The first three characters are the sender's protocol. The second word is the game
			// index in an invitation and is compared with selectionGame below.
			string lineprotocol = line.Length >= 3 ? line.Substring(0, 3) : line;
			string gameword = words.Length > 1 ? words[1] : string.Empty;
			// Invitation denied
			if (invited == sender && line.IndexOf(protocol + " Invitation denied from " + invited + " to " + username) > -1)
			{
				errorstring = invited + " did not accept your invitation.";
				invited = string.Empty;
				StartCoroutine_Auto(FadeMessage());
				GUISettingss.hideoptions = false;
			}
			// Invitation cancelled
			if (invitedby == sender && line.IndexOf(protocol + " Invitation cancelled from " + invitedby + " to " + username) > -1)
			{
				errorstring = "Invitation cancelled from " + invitedby;
				invitedby = string.Empty;
				StartCoroutine_Auto(FadeMessage());
				GUISettingss.hideoptions = false;
			}
			// Invitation accepted
			if (invited == sender && line.IndexOf(protocol + " Invitation accepted from " + invited + " to " + username) > -1)
			{
				opponent = invited;
				msgstring = "Connecting. Please wait...";
				hidesome = true;
				StartCoroutine_Auto(Gotoplay(1));
			}
			// Simultaneous invitations
			if (invited == sender && lineprotocol == protocol && gameword == ("" + GUISettingss.selectionGame) && line.IndexOf("invitation to " + username) > -1)
			{
				errorstring = "Simultaneous invitations. Please try again.";
				invitedby = string.Empty;
				StartCoroutine_Auto(FadeMessage());
				GUISettingss.hideoptions = false;
			}
			// New invitation
			if (invited == string.Empty && invitedby == string.Empty && lineprotocol == protocol && line.IndexOf("invitation to " + username) > -1)
			{
				// The expected form is "PPP G C invitation to NAME withpublicip PUB andlocalip LOC
				// natstatus F". " withpublicip " is 14 characters, " andlocalip " is 12, and "
				// natstatus F" fills the last 12. The search starts at index 8 to skip the leading
				// fields.
				int pubmark = line.Length > 8 ? line.IndexOf(" withpublicip ", 8) : -1;
				int locstart = line.Length > 8 ? line.IndexOf(" andlocalip ", 8) : -1;
				int natstart = line.Length - 12;
				int gameindex = -1;
				if (words.Length < 3 || !int.TryParse(words[1], out gameindex))
				{
					gameindex = -1;
				}
				// Accepted only when the markers are in order and the game index is within
				// GUISettingss.Game. For example, "... withpublicip A andlocalip B natstatus N"
				// gives public IP "A", local IP "B" and NAT on.
				if (pubmark > -1 && locstart >= pubmark + 14 && natstart >= locstart + 12 && gameindex >= 0 && gameindex < GUISettingss.Game.Length)
				{
					invitedby = sender;
					int pubstart = pubmark + 14;
					senderpubip = line.Substring(pubstart, locstart - pubstart);
					senderlocip = line.Substring(locstart + 12, natstart - (locstart + 12));
					string natflag = line.Substring(line.Length - 1, 1);
					if (natflag == "N")
					{
						sendernat = true;
					}
					else
					{
						sendernat = false;
					}
					tempgame = GUISettingss.Game[gameindex];
					tempcountcourse = words[2];
					msgstring = "You have been invited to race " + tempgame + " by " + sender + ".\n\nDo you want to accept this invitation?";
					GUISettingss.hideoptions = true;
				}
			}
			// Invitation to a different game
			if (invited == sender && lineprotocol == protocol && gameword != ("" + GUISettingss.selectionGame) && line.IndexOf("invitation to " + username) > -1)
			{
				errorstring = invited + " sent you an invitation to play a different game. Please try again.";
				StartCoroutine_Auto(SendMsg(protocol + " Invitation denied from " + username + " to " + sender));
				invited = string.Empty;
				StartCoroutine_Auto(FadeMessage());
				GUISettingss.hideoptions = false;
			}
			// Busy with another invitation
			if ((invited != sender && invited != string.Empty) || (invitedby != sender && invitedby != string.Empty))
			{
				if (lineprotocol == protocol && line.IndexOf("invitation to " + username) > -1)
				{
					StartCoroutine_Auto(SendMsg(protocol + " Invitation denied from " + username + " to " + sender));
				}
			}
			// Invitation from a different game version
			if (lineprotocol != protocol && line.IndexOf("invitation to " + username) > -1)
			{
				StartCoroutine_Auto(SendMsg(lineprotocol + " Different protocols from " + username + " to " + sender));
				if (invited == string.Empty && invitedby == string.Empty)
				{
					errorstring = sender + " sent you an invitation from a different game version. Please make sure you have the latest version installed.";
					StartCoroutine_Auto(FadeMessage());
					GUISettingss.hideoptions = false;
				}
			}
			// Invited player runs a different game version
			if (invited == sender && line.IndexOf("Different protocols from " + invited + " to " + username) > -1)
			{
				errorstring = "Game versions are incompatible. Please make sure you have the latest game version installed.";
				invited = string.Empty;
				StartCoroutine_Auto(FadeMessage());
				GUISettingss.hideoptions = false;
			}
			// Disconnected by the room controller
			if (sender == "quabeTix controller" && line.IndexOf("Unallowed game version " + username) > -1)
			{
				errorstring = "You are now disconnected from the game server - Error 401";
				invited = string.Empty;
				invitedby = string.Empty;
				StartCoroutine_Auto(FadeMessage());
				GUISettingss.hideoptions = false;
				StartCoroutine_Auto(Logout());
			}
			// Host is ready
			if (invitedby == sender && line.IndexOf("Server ready from " + invitedby + " to " + username) > -1)
			{
				// The first word of the host's line is the GUID or proxy address that Gotoplay(2)
				// connects to.
				serverGUID = words[0];
				global::UnityEngine.Debug.Log("Server Ready " + serverGUID);
				serverready = true;
			}
		}
	}

	/// <summary>
	/// Refuses to invite ourselves or a player whose status is "playing". Otherwise it posts the
	/// invitation line that Beam parses on the other side.
	/// </summary>
	public virtual void  Invite()
	{
		errorstring = string.Empty;
		if (friendslist[selectfriend] == username || statuslist[selectfriend] == "playing")
		{
			if (friendslist[selectfriend] == username)
			{
				errorstring = "Please invite another player";
			}
			if (statuslist[selectfriend] == "playing")
			{
				errorstring = "Please invite another player";
			}
			StartCoroutine_Auto(FadeMessage()) ;
		}
		else
		{
			string natbool = "D";
			if (useNAT)
			{
				natbool = "N";
			}
			// countercourse is written as True or False, and the last character is N when NAT is
			// used, otherwise D.
			StartCoroutine_Auto(SendMsg(protocol + " " + GUISettingss.selectionGame + " " + GUISettingss.countercourse + " invitation to " + friendslist[selectfriend] + " withpublicip " + myPubIP + " andlocalip " + myLocIP + " natstatus " + natbool));
			invited = friendslist[selectfriend];
			msgstring = ("Waiting for a response from " + invited) + ".";
			GUISettingss.hideoptions = true;
		}
	}

	/// <summary>
	/// Sends text as a room message, with the same identity fields Beam uses plus the line in
	/// ajx_line. A failure is only shown; the message is not retried.
	/// </summary>
	public virtual System.Collections.IEnumerator SendMsg(string msg)
	{
		global::UnityEngine.WWWForm hs_post = new global::UnityEngine.WWWForm();
		hs_post.AddField("ajx_user", userid);
		hs_post.AddField("ajx_name", status + username);
		hs_post.AddField("ajx_last", lastID);
		hs_post.AddField("ajx_zone", 0);
		hs_post.AddField("rnd", 36843314);
		hs_post.AddField("ajx_line", msg);
		hs_post.AddField("ajx_lbiu", "000");
		hs_post.AddField("ajx_lclr", 0);
		global::UnityEngine.WWW hs_send = new global::UnityEngine.WWW(servername + "aroom.php", hs_post);
		yield return hs_send;
		if (!string.IsNullOrEmpty(hs_send.error))
		{
			errorstring = "Error: " + hs_send.error;
			StartCoroutine_Auto(FadeMessage());
		}
	}

	/// <summary>
	/// The local state is reset even when the logout request fails, and Beacon stops at its next
	/// loop check.
	/// </summary>
	public virtual System.Collections.IEnumerator Logout()
	{
		global::UnityEngine.WWW hs_out = new global::UnityEngine.WWW(servername + "logout.php?name=" + userid);
		yield return hs_out;
		if (!string.IsNullOrEmpty(hs_out.error))
		{
			print("Error: " + hs_out.error);
		}
		GUISettingss.disabled = false;
		loggedin = false;
		GUISettingss.hideoptions = false;
	}

	/// <summary>
	/// Clears whatever errorstring holds after three seconds, including any text written in the
	/// meantime.
	/// </summary>
	public virtual System.Collections.IEnumerator FadeMessage()
	{
		yield return new global::UnityEngine.WaitForSeconds(3);
		errorstring = string.Empty;
	}

	public virtual System.Collections.IEnumerator MyNetworkTest()
	{
		usePRX = false;
		// A first guess from the local address; the test result below overrides it.
		if (global::UnityEngine.Network.HavePublicAddress())
		{
			useNAT = false;
			global::UnityEngine.Debug.Log("This machine has a public IP address");
		}
		else
		{
			global::UnityEngine.Debug.Log("This machine has a private IP address");
			useNAT = true;
		}
		// TestConnection(true) starts a fresh test; the loop keeps polling TestConnection() once
		// per frame while the result is Undetermined.
		global::UnityEngine.ConnectionTesterStatus natCapable = global::UnityEngine.Network.TestConnection(true);
		while (natCapable == global::UnityEngine.ConnectionTesterStatus.Undetermined)
		{
			natCapable = global::UnityEngine.Network.TestConnection();
			yield return null;
		}
		bool hastoreturn = false;
		switch (natCapable)
		{
			case global::UnityEngine.ConnectionTesterStatus.Error:
				connectionError = "Problem determining NAT capabilities. Please try again.";
				break;
			case global::UnityEngine.ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
			case global::UnityEngine.ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
				// Limited punchthrough only warns and turns on the proxy suggestion; doneTesting
				// is still set without an error.
				errorstring = "If your invitations are timed out, please activate the Proxy option. \nIf you experience difficulties when playing, please enable port forwarding (port " + serverPort + ") to your computer.";
				usePRX = true;
				GUISettingss.activateProxyUse = true;
				useNAT = true;
				break;
			case global::UnityEngine.ConnectionTesterStatus.NATpunchthroughFullCone:
			case global::UnityEngine.ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
				useNAT = true;
				break;
			case global::UnityEngine.ConnectionTesterStatus.PublicIPIsConnectable:
				useNAT = false;
				break;
			// A blocked public port is passed on to PublicIPTest, which sets doneTesting itself,
			// so hastoreturn skips setting it here.
			case global::UnityEngine.ConnectionTesterStatus.PublicIPPortBlocked:
				// Check whether the firewall can be passed with NAT punchthrough
				useNAT = false;
				StartCoroutine_Auto(PublicIPTest());
				hastoreturn = true;
				break;
			case global::UnityEngine.ConnectionTesterStatus.PublicIPNoServerStarted:
				connectionError = "Local server not initialized. Servers may be down, please try again later.";
				useNAT = false;
				break;
		}
		global::UnityEngine.Debug.Log("Conneciton test result: " + natCapable.ToString());
		if (hastoreturn)
		{
			yield break;
		}
		doneTesting = true;
	}

	/// <summary>
	/// Runs a forced NAT test. A blocked public port is a fatal error here, unlike in
	/// MyNetworkTest.
	/// </summary>
	public virtual System.Collections.IEnumerator PublicIPTest()
	{
		global::UnityEngine.Debug.Log("Testing if firewall can be circumnvented.");
		global::UnityEngine.ConnectionTesterStatus natCapableB = global::UnityEngine.Network.TestConnectionNAT();
		while (natCapableB == global::UnityEngine.ConnectionTesterStatus.Undetermined)
		{
			natCapableB = global::UnityEngine.Network.TestConnection();
			yield return null;
		}
		switch (natCapableB)
		{
			case global::UnityEngine.ConnectionTesterStatus.Error:
				connectionError = "Problem determining NAT capabilities. Please try again.";
				break;
			case global::UnityEngine.ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted:
			case global::UnityEngine.ConnectionTesterStatus.LimitedNATPunchthroughSymmetric:
				errorstring = "If your invitations are timed out, please activate the Proxy option. \nIf you experience difficulties when playing, please enable port forwarding (port " + serverPort + ") to your computer.";
				useNAT = true;
				usePRX = true;
				GUISettingss.activateProxyUse = true;
				break;
			case global::UnityEngine.ConnectionTesterStatus.NATpunchthroughFullCone:
			case global::UnityEngine.ConnectionTesterStatus.NATpunchthroughAddressRestrictedCone:
				useNAT = true;
				break;
			case global::UnityEngine.ConnectionTesterStatus.PublicIPIsConnectable:
				useNAT = false;
				break;
			case global::UnityEngine.ConnectionTesterStatus.PublicIPPortBlocked:
				connectionError = "Non-connectable public IP address. Please unblock port " + serverPort + " on your router/firewall.";
				useNAT = false;
				break;
			case global::UnityEngine.ConnectionTesterStatus.PublicIPNoServerStarted:
				connectionError = "Local server not initialized. Servers may be down, please try again later.";
				useNAT = false;
				break;
		}
		global::UnityEngine.Debug.Log("Conneciton test result: " + natCapableB.ToString());
		doneTesting = true;
	}

	/// <summary>
	/// Unity callbacks for failed master server and peer connections; both only log the error.
	/// </summary>
	public virtual void  OnFailedToConnectToMasterServer(global::UnityEngine.NetworkConnectionError info)
	{
		global::UnityEngine.Debug.Log(info);
	}

	public virtual void  OnFailedToConnect(global::UnityEngine.NetworkConnectionError info)
	{
		global::UnityEngine.Debug.Log(info);
	}
}
