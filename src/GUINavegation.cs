/*
 * Draws the top-centre menu bar shared by the scenes, an online chat window, an end-of-race dialog
 * and a fullscreen toggle, and controls the online session. Most state is static (gamestate,
 * loading, finished, showchat, chatLog, checklicense), so other classes and later scenes read and
 * change it. Update acts on a license check requested through checklicense: it either charges one
 * coin via checkPPPRegister or sends the player to the About scene. StopGame resets the online
 * session fields and disconnects. OnApplicationQuit saves the settings to PlayerPrefs and unpacks
 * a pending Data.zip on macOS or Windows.
 */
using System;
using System.Collections.Generic;
using Boo.Lang;
using UnityScript.Lang;
[System.Serializable]
public class GUINavegation : UnityEngine.MonoBehaviour
{
    public static int currentplayer = 1;

    /// <summary>
    /// States used here are "RESTART", "STARTEDONLINE", "RESTARTONLINE" and "FINISHED"; they are
    /// compared as strings, so the spelling must match wherever they are tested.
    /// </summary>
    public static string gamestate = "RESTART";

    public static UnityEngine.Vector3[] initposition = new UnityEngine.Vector3[22];

    /// <summary>
    /// The end-of-race dialog shows only while both finished and this flag are true; No, Cancel and
    /// StopGame clear it so the dialog stays hidden.
    /// </summary>
    public static bool messagenabler;

    public static bool finished;

    public static object winner;

    /// <summary>
    /// Holds a boxed bool tested with RuntimeServices.ToBool; Update handles a true value once and
    /// then stores false again.
    /// </summary>
    public static object checklicense;

    /// <summary>
    /// Label of the first bar button: "New Game" in race scenes and "Game" in the About, Settings
    /// and Instructions scenes.
    /// </summary>
    public static object gamebutton;

    private int scstate;

    /// <summary>
    /// Toggled by the Chat button; cleared by the small close button in the chat window and by
    /// StopGame.
    /// </summary>
    public static bool showchat;

    public UnityEngine.Rect chatwindowRect;

    /// <summary>
    /// Newline-separated chat lines; static, so the log survives while another instance draws it,
    /// but Start empties it.
    /// </summary>
    public static string chatLog = string.Empty;

    /// <summary>
    /// Contents of the chat input field; sent by Enter or the Send button only when it is not
    /// empty.
    /// </summary>
    private string myText;

    public UnityEngine.GUIStyle chatStyle;

    /// <summary>
    /// While true, OnGUI only shows loadingImage and draws no buttons at all.
    /// </summary>
    public static bool loading;

    public UnityEngine.GameObject loadingImage;

    /// <summary>
    /// Optional; every use checks that it is assigned before clearing its text.
    /// </summary>
    public UnityEngine.GUIText finishtext;

    public UnityEngine.GUISkin quabetixSkin;

    /// <summary>
    /// skinleft, skincenter and skinright style the left, middle and right parts of the button row;
    /// skinalone styles the standalone buttons and the dialog.
    /// </summary>
    public UnityEngine.GUISkin skinleft;

    public UnityEngine.GUISkin skincenter;

    public UnityEngine.GUISkin skinright;

    public UnityEngine.GUISkin skinalone;

    /// <summary>
    /// Cleared when Start runs in the Settings scene; set when a restart on the same course is
    /// chosen in the end-of-race dialog.
    /// </summary>
    public static bool sameisland;

    public GUINavegation()
    {
        this.myText = string.Empty;
    }

    public virtual void Start()
    {
        GUINavegation.chatLog = string.Empty;
        // Centred 200 by 300 chat window; on an 800 by 600 screen it starts at x 300, y 150.
        this.chatwindowRect = new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 100, UnityEngine.Screen.height / 2 - 150, 200, 300);
        GUINavegation.messagenabler = true;
        GUINavegation.finished = false;
        GUINavegation.winner = string.Empty;
        GUIAbout.coincharged = false;
        GUINavegation.checklicense = (object)false;
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityEngine.Application.loadedLevelName, "Settings"))
        {
            GUINavegation.sameisland = false;
        }
    }

    public virtual void Update()
    {
        // A pending license check passes if the game is unlocked or at least one coin remains; a
        // coin is charged only if none was charged since Start reset coincharged.
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(GUINavegation.checklicense))
        {
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(GUIAbout.unlocked) || GUIAbout.koins > 0)
            {
                if (!Boo.Lang.Runtime.RuntimeServices.ToBool(GUIAbout.coincharged) && GUIAbout.koins > 0)
                {
                    ((UnityEngine.MonoBehaviour)this).StartCoroutine_Auto(((GUINavegation)this).checkPPPRegister());
                }
            }
            else
            {
                // With no license and no coins, an online session in mode 2 is ended before the
                // About scene loads.
                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(GUISettingss.selectionMode, 2) && GUIQuabetix.loggedin)
                {
                    GUINavegation.StopGame();
                }
                UnityEngine.Application.LoadLevel("About");
            }
            // Cleared in every case so one request leads to at most one charge attempt or
            // redirect.
            GUINavegation.checklicense = (object)false;
        }
        if (!Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityEngine.Application.loadedLevelName, "About") && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityEngine.Application.loadedLevelName, "Settings") && !Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityEngine.Application.loadedLevelName, "Instructions"))
        {
            GUINavegation.gamebutton = "New Game";
            if (GUINavegation.showchat)
            {
                // "return" and "enter" cover the main and keypad keys, so either one sends the
                // chat text.
                if (UnityEngine.Input.GetKeyDown("return") || UnityEngine.Input.GetKeyDown("enter"))
                {
                    if (Boo.Lang.Runtime.RuntimeServices.NotEqual(this.myText, string.Empty))
                    {
                        this.SendChatMsg();
                    }
                }
            }
        }
        else
        {
            GUINavegation.gamebutton = "Game";
        }
    }

    public virtual void OnGUI()
    {
        // Only activates the image; nothing in this method deactivates it again.
        if (GUINavegation.loading)
        {
            this.loadingImage.active = true;
        }
        else
        {
            // During an online race the bar shrinks to Chat and Logout buttons at width/2 - 80 and
            // width/2.
            if (GUISettingss.disabled && Boo.Lang.Runtime.RuntimeServices.EqualityOperator(GUINavegation.gamestate, "STARTEDONLINE"))
            {
                UnityEngine.GUI.skin = this.skinleft;
                if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 80, 0f, 80, 30), "Chat"))
                {
                    if (GUINavegation.showchat)
                    {
                        GUINavegation.showchat = false;
                    }
                    else
                    {
                        GUINavegation.showchat = true;
                    }
                }
                if (GUINavegation.showchat)
                {
                    UnityEngine.GUI.skin = this.quabetixSkin;
                    // GUI.Window returns the rect after any dragging; storing it keeps the
                    // window's position from frame to frame.
                    this.chatwindowRect = UnityEngine.GUI.Window(0, this.chatwindowRect, this.ChatWindow, "Chat");
                }
                UnityEngine.GUI.skin = this.skinright;
                if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2, 0f, 80, 30), "Logout"))
                {
                    GUINavegation.StopGame();
                }
            }
            else
            {
                // In mode 2 the menu buttons are drawn but disabled; GUI.enabled is set back to
                // true below so later controls are not greyed out.
                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(GUISettingss.selectionMode, 2))
                {
                    UnityEngine.GUI.enabled = false;
                }
                UnityEngine.GUI.skin = this.skinleft;
                // Invoked by reflection because gamebutton is typed object. The four 80-wide
                // buttons span width/2 - 160 to width/2 + 160. Pressing this one marks the state
                // as RESTART, shows the loading image and loads the scene named by
                // GUISettingss.Game[selectionGame].
                if (Boo.Lang.Runtime.RuntimeServices.ToBool(Boo.Lang.Runtime.RuntimeServices.Invoke(typeof(UnityEngine.GUI), "Button", new object[] { new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 160, 0f, 80, 30), GUINavegation.gamebutton })))
                {
                    if (this.finishtext)
                    {
                        this.finishtext.text = string.Empty;
                    }
                    GUINavegation.gamestate = "RESTART";
                    GUINavegation.loading = true;
                    this.loadingImage.active = true;
                    UnityEngine.Application.LoadLevel(GUISettingss.Game[GUISettingss.selectionGame]);
                }
                UnityEngine.GUI.skin = this.skincenter;
                // The current scene is shown as a one-item SelectionGrid whose return value is
                // ignored, so it looks selected and clicking it does nothing.
                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityEngine.Application.loadedLevelName, "Settings"))
                {
                    UnityEngine.GUI.SelectionGrid(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 80, 0f, 80, 30), 0, new string[] {
						"Settings"
					}, 1);
                }
                else
                {
                    if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 80, 0f, 80, 30), "Settings"))
                    {
                        if (this.finishtext)
                        {
                            this.finishtext.text = string.Empty;
                        }
                        // The "ConnectionGUI" object is destroyed before the Settings scene loads.
                        UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("ConnectionGUI"));
                        UnityEngine.Application.LoadLevel("Settings");
                    }
                }
                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityEngine.Application.loadedLevelName, "Instructions"))
                {
                    UnityEngine.GUI.SelectionGrid(new UnityEngine.Rect(UnityEngine.Screen.width / 2, 0f, 80, 30), 0, new string[] {
						"Instructions"
					}, 1);
                }
                else
                {
                    if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2, 0f, 80, 30), "Instructions"))
                    {
                        if (this.finishtext)
                        {
                            this.finishtext.text = string.Empty;
                        }
                        UnityEngine.Application.LoadLevel("Instructions");
                    }
                }
                UnityEngine.GUI.skin = this.skinright;
                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(UnityEngine.Application.loadedLevelName, "About"))
                {
                    UnityEngine.GUI.SelectionGrid(new UnityEngine.Rect(UnityEngine.Screen.width / 2 + 80, 0f, 80, 30), 0, new string[] {
						"About"
					}, 1);
                }
                else
                {
                    if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 + 80, 0f, 80, 30), "About"))
                    {
                        if (this.finishtext)
                        {
                            this.finishtext.text = string.Empty;
                        }
                        UnityEngine.Application.LoadLevel("About");
                    }
                }
                if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(GUISettingss.selectionMode, 2))
                {
                    UnityEngine.GUI.enabled = true;
                }
            }
            UnityEngine.GUI.skin = this.skinalone;
            if (GUINavegation.finished && GUINavegation.messagenabler)
            {
                UnityEngine.GUI.Label(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 150, UnityEngine.Screen.height / 2 - 100, 300, 200), string.Empty, "box");
                // A non-server instance offers Yes and No. Yes clears finished and sets
                // restartGame, sameisland and "RESTARTONLINE". No hides the dialog and, when
                // online in mode 2, ends the session.
                if (!GUIQuabetix.server)
                {
                    UnityEngine.GUI.Label(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 90, UnityEngine.Screen.height / 2 - 50, 200, 100), GUITimer.playAgainMessage + "Do you want to start a new race?");
                    if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 50, UnityEngine.Screen.height / 2 + 30, 40, 30), "Yes"))
                    {
                        GUINavegation.finished = false;
                        GUIQuabetix.restartGame = true;
                        GUINavegation.sameisland = true;
                        GUINavegation.gamestate = "RESTARTONLINE";
                    }
                    if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 + 10, UnityEngine.Screen.height / 2 + 30, 40, 30), "No"))
                    {
                        GUINavegation.finished = true;
                        GUINavegation.messagenabler = false;
                        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(GUISettingss.selectionMode, 2) && GUIQuabetix.loggedin)
                        {
                            GUINavegation.StopGame();
                        }
                    }
                }
                else
                {
                    // The server instance sets sameisland and "RESTARTONLINE" on every frame while
                    // the dialog is open and offers only Cancel, which hides the dialog and may
                    // end the session.
                    UnityEngine.GUI.Label(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 90, UnityEngine.Screen.height / 2 - 50, 200, 100), GUITimer.playAgainMessage + "Please wait until the other player accepts to start over.");
                    GUINavegation.sameisland = true;
                    GUINavegation.gamestate = "RESTARTONLINE";
                    if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 40, UnityEngine.Screen.height / 2 + 30, 80, 30), "Cancel"))
                    {
                        GUINavegation.finished = true;
                        GUINavegation.messagenabler = false;
                        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(GUISettingss.selectionMode, 2) && GUIQuabetix.loggedin)
                        {
                            GUINavegation.StopGame();
                        }
                    }
                }
            }
            UnityEngine.GUI.skin = this.skinalone;
            // Netbook mode switches between 600 by 450 windowed and 1024 by 600 fullscreen.
            // Otherwise only a way out of fullscreen is offered, at 800 by 600. The button sits at
            // the bottom of the main camera's pixel rect.
            if (GUISettingss.netbook)
            {
                if (UnityEngine.Screen.fullScreen)
                {
                    if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 60, UnityEngine.Camera.main.pixelRect.height - 30f, 120, 30), "Windowed Mode"))
                    {
                        UnityEngine.Screen.SetResolution(600, 450, false);
                    }
                }
                else
                {
                    if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 60, UnityEngine.Camera.main.pixelRect.height - 30f, 120, 30), "Fullscreen Mode"))
                    {
                        UnityEngine.Screen.SetResolution(1024, 600, true);
                    }
                }
            }
            else if (UnityEngine.Screen.fullScreen)
            {
                if (UnityEngine.GUI.Button(new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 60, UnityEngine.Camera.main.pixelRect.height - 30f, 120, 30), "Windowed Mode"))
                {
                    UnityEngine.Screen.SetResolution(800, 600, false);
                }
            }
        }
    }

    public virtual void ChatWindow(int windowID)
    {
        // Coordinates here are relative to the window; this unlabeled 10 by 10 button at the top
        // left closes the chat.
        if (UnityEngine.GUI.Button(new UnityEngine.Rect(5, 5, 10, 10), string.Empty))
        {
            GUINavegation.showchat = false;
        }
        // The log fills the window except 55 pixels for the title bar and the input row.
        UnityEngine.GUI.Label(new UnityEngine.Rect(5, 20, this.chatwindowRect.width - 10, this.chatwindowRect.height - 55), GUINavegation.chatLog, this.chatStyle);
        this.myText = UnityEngine.GUI.TextField(new UnityEngine.Rect(5, this.chatwindowRect.height - 25, this.chatwindowRect.width - 50, 20), this.myText);
        if (UnityEngine.GUI.Button(new UnityEngine.Rect(this.chatwindowRect.width - 45, this.chatwindowRect.height - 25, 42, 20), "Send"))
        {
            if (Boo.Lang.Runtime.RuntimeServices.NotEqual(this.myText, string.Empty))
            {
                this.SendChatMsg();
            }
        }
        // Called after the other controls, so they still take their own clicks while the rest of
        // the window stays draggable.
        UnityEngine.GUI.DragWindow();
        if (UnityEngine.Input.GetMouseButtonUp(0))
        {
            // On mouse release the window is re-centred if its centre lies outside the screen
            // grown by half a window on each side. For an 800 by 600 screen and a 200 by 300
            // window, the centre must have x between -100 and 900 and y between -150 and 750.
            UnityEngine.Rect r = new UnityEngine.Rect(0 - this.chatwindowRect.width / 2, 0 - this.chatwindowRect.height / 2, UnityEngine.Screen.width + this.chatwindowRect.width, UnityEngine.Screen.height + this.chatwindowRect.height);
            if (!r.Contains(new UnityEngine.Vector2(this.chatwindowRect.x + this.chatwindowRect.width / 2, this.chatwindowRect.y + this.chatwindowRect.height / 2)))
            {
                this.chatwindowRect = new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 100, UnityEngine.Screen.height / 2 - 150, 200, 300);
            }
        }
    }

    /// <summary>
    /// Posts the Key code to GUIAbout.thepaddress. The reply, with every "&lt;br" removed, is split
    /// on '&gt;', giving the expected address in part 1 and a coin count in part 2. For example,
    /// "a&lt;br&gt;b&lt;br&gt;5" becomes "a&gt;b&gt;5", so theresult is "b" and tempkoins is 5.
    /// </summary>
    public virtual System.Collections.IEnumerator checkPPPRegister()
    {
        int tempkoins = default(int);
       UnityEngine.WWWForm myform = new UnityEngine.WWWForm();
       myform.AddField("id", "null");
       myform.AddField("Key", PlayIntroSound.thecode);
       UnityEngine.WWW macaddress_post = new UnityEngine.WWW(GUIAbout.thepaddress, myform);

        yield return macaddress_post;
        string theresult;
        string[] lines;
        // On a request error theresult is "Error"; it will not equal the local address, so nothing
        // is charged.
        if (!string.IsNullOrEmpty(macaddress_post.error))
        {
            theresult = "Error";
        }
        else
        {

            theresult = macaddress_post.text;

            if (Boo.Lang.Runtime.RuntimeServices.NotEqual(theresult, null) && Boo.Lang.Runtime.RuntimeServices.NotEqual(theresult, string.Empty))
            {
                theresult = theresult.Replace("<br", string.Empty);
                lines = theresult.Split(">"[0]);
                theresult = lines[1];
                tempkoins = UnityBuiltins.parseInt(lines[2]);
            }
        }
        // A second request after two seconds is made only when the reply text was null; an empty
        // reply stays empty and is not retried.
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(theresult, null))
        {
            yield return new UnityEngine.WaitForSeconds(2f);
            macaddress_post = new UnityEngine.WWW(GUIAbout.thepaddress, myform);
            yield return macaddress_post;
            if (!string.IsNullOrEmpty(macaddress_post.error))
            {
                theresult = "Error";
            }
            else
            {
                theresult = macaddress_post.text;
                if (Boo.Lang.Runtime.RuntimeServices.NotEqual(theresult, null) && Boo.Lang.Runtime.RuntimeServices.NotEqual(theresult, string.Empty))
                {
                    theresult = theresult.Replace("<br", string.Empty);
                    lines = theresult.Split(">"[0]);
                    theresult = lines[1];
                    tempkoins = UnityBuiltins.parseInt(lines[2]);
                }
            }
        }
        string themacaddress = GUIAbout.getMacAddress();
        // A charge proceeds only when the returned value equals the local MAC address; with fewer
        // than one coin the count is set to 0 and no second request is sent.
        if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(theresult, themacaddress))
        {
            if (tempkoins < 1)
            {
                GUIAbout.koins = 0;
            }
            else
            {
                myform = new UnityEngine.WWWForm();
                myform.AddField("id", "null");myform.AddField("Key",PlayIntroSound.thecode);
              // Confirms the charge with a second post to GUIAbout.theppaddress. Only if it
              // succeeds is the count lowered by one (3 becomes 2), coincharged set so Update will
              // not charge again, and the effect sound played at volumeFX.
              macaddress_post = new UnityEngine.WWW(GUIAbout.theppaddress, myform);
                yield return macaddress_post;
                if (string.IsNullOrEmpty(macaddress_post.error))
                {
                    GUIAbout.koins = tempkoins - 1;
                    GUIAbout.coincharged = true;
                    ((UnityEngine.Component)this).audio.volume = GUISettingss.volumeFX;
                    ((UnityEngine.Component)this).audio.Play();
                }
            }
        }
    }

    public virtual void SendChatMsg()
    {
        // The line is added to the local log right away, whatever the send result. The name is
        // padded with eight spaces and cut to eight characters, so "abc" becomes "abc     " and a
        // nine-letter name loses its last letter.
        this.StartCoroutine_Auto(this.SendMsg("Send Message from " + GUIQuabetix.username + " to " + GUIQuabetix.opponent + " :" + this.myText));
        GUINavegation.chatLog = (GUINavegation.chatLog + "\n" + (GUIQuabetix.username + "        ").Substring(0, 8) + ": " + this.myText);
        this.myText = string.Empty;
    }

    /// <summary>
    /// Posts the message and session fields to servername + "aroom.php"; a failed request is only
    /// printed, and the line already added to chatLog stays.
    /// </summary>
    public virtual System.Collections.IEnumerator SendMsg(string msg)
    {
        UnityEngine.WWWForm form = new UnityEngine.WWWForm();
        form.AddField("ajx_user", GUIQuabetix.userid);
        form.AddField("ajx_name", GUIQuabetix.status + GUIQuabetix.username);
        form.AddField("ajx_last", GUIQuabetix.lastID);
        form.AddField("ajx_zone", 0);
        form.AddField("rnd", 36843314);
        form.AddField("ajx_line", msg);
        form.AddField("ajx_lbiu", "000");
        form.AddField("ajx_lclr", 0);
        UnityEngine.WWW hs_send = new UnityEngine.WWW(GUIQuabetix.servername + "aroom.php", form);
        yield return hs_send;
        if (!string.IsNullOrEmpty(hs_send.error))
        {
            UnityEngine.MonoBehaviour.print("Error: " + hs_send.error);
        }
    }

    public static void StopGame()
    {
        // Does nothing unless GUIQuabetix.doneTesting is true. Otherwise it returns the mode to 0,
        // clears invitations and messages, destroys "CarRemote", sets the state to "FINISHED" and
        // disconnects from the network.
        if (GUIQuabetix.doneTesting)
        {
            UnityEngine.Debug.Log("STOPGAME");
            GUINavegation.messagenabler = false;
            GUINavegation.showchat = false;
            GUISettingss.selectionMode = 0;
            GUIQuabetix.msgstring = string.Empty;
            GUIQuabetix.hidesome = false;
            GUIQuabetix.invited = string.Empty;
            GUIQuabetix.invitedby = string.Empty;
            UnityEngine.Object.Destroy(UnityEngine.GameObject.Find("CarRemote"));
            GUISettingss.disabled = false;
            GUIQuabetix.loggedin = false;
            GUISettingss.hideoptions = false;
            GUINavegation.gamestate = "FINISHED";
            UnityEngine.Network.Disconnect();
        }
    }

    public static System.Collections.IEnumerator Logout()
    {
        // The local flags are cleared before the request, so the menu unlocks even if the logout
        // request fails. Being a static coroutine, this must be started by some MonoBehaviour.
        GUISettingss.disabled = false;
        GUIQuabetix.loggedin = false;
        GUISettingss.hideoptions = false;
       UnityEngine.WWW hs_out = new UnityEngine.WWW(GUIQuabetix.servername + "logout.php?name=" + GUIQuabetix.userid);
        yield return hs_out;
        if (!string.IsNullOrEmpty(hs_out.error))
        {
            UnityEngine.MonoBehaviour.print("Error: " + hs_out.error);
        }
    }

    public virtual void OnApplicationQuit()
    {
        // Booleans are stored as 1 or 0, and the password is always saved as an empty string.
        UnityEngine.PlayerPrefs.SetFloat("VolumeFX", GUISettingss.volumeFX);
        UnityEngine.PlayerPrefs.SetInt("Game", GUISettingss.selectionGame);
        UnityEngine.PlayerPrefs.SetInt("Mode", GUISettingss.selectionMode);
        UnityEngine.PlayerPrefs.SetInt("Car", GUISettingss.selectCar);
        UnityEngine.PlayerPrefs.SetFloat("ShootLine", GUISettingss.shootline);
        UnityEngine.PlayerPrefs.SetString("Username", GUIQuabetix.username);
        UnityEngine.PlayerPrefs.SetString("Password", string.Empty);
        UnityEngine.PlayerPrefs.SetInt("ShowSettings", ((GUISettingss.showsettings) ? 1 : 0));
        UnityEngine.PlayerPrefs.SetInt("Music", ((GUISettingss.music) ? 1 : 0));
        UnityEngine.PlayerPrefs.SetInt("Randomizer", ((GUISettingss.newisland) ? 1 : 0));
        UnityEngine.PlayerPrefs.SetInt("CounterCourse", ((GUISettingss.countercourse) ? 1 : 0));
        UnityEngine.PlayerPrefs.SetInt("ProRacer", ((GUISettingss.proracer) ? 1 : 0));
        UnityEngine.PlayerPrefs.SetInt("FasterRender", ((GUISettingss.noshadows) ? 1 : 0));
        string lines;
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer)
        {
             // On macOS a bundled Data.zip is extracted over the Contents folder with unzip -o,
             // which overwrites files, and is then deleted.
             if (System.IO.File.Exists("IslandRacer.app/Contents/Data.zip"))
            {
                lines = Shell.shell("unzip", "-od IslandRacer.app/Contents IslandRacer.app/Contents/Data.zip");
                System.IO.File.Delete("IslandRacer.app/Contents/Data.zip");
            }

        }
        if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer)
        {
            // Removes the last five characters of dataPath and switches to backslashes; for
            // example, "C:/x/Data" becomes "C:\x".
            string extractTo = UnityEngine.Application.dataPath.Substring(0,UnityScript.Lang.Extensions.get_length(UnityEngine.Application.dataPath) - 5);
            extractTo = extractTo.Replace("/", "\\");
            string pathToZipFile = extractTo + "\\Data\\Data.zip";
            string extractTemp = extractTo + "\\Data\\Temp";
       string fileName = UnityEngine.Application.dataPath + "/Data.zip";
            string myUpdateFilePath = UnityEngine.Application.dataPath + "/Update.vbs";
            if (System.IO.File.Exists(fileName))
            {
                if (System.IO.File.Exists(myUpdateFilePath))
                {
                System.IO.File.Delete(myUpdateFilePath);
                }

                // The script extracts the zip into a fresh Temp folder through Shell.Application,
                // copies the result over extractTo with CopyHere option 16 (answer Yes to All),
                // then deletes Temp.
                System.IO.StreamWriter SW = System.IO.File.CreateText("Data\\Update.vbs");
                SW.WriteLine("pathToZipFile = \"" + pathToZipFile + "\"");
                SW.WriteLine("extractTemp = \"" + extractTemp + "\"");
                SW.WriteLine("extractTo = \"" + extractTo + "\"");
                SW.WriteLine("Set oUnzipFSO = CreateObject(\"Scripting.FileSystemObject\")");
                SW.WriteLine("If oUnzipFSO.FolderExists(extractTemp) Then" );
                SW.WriteLine( "\toUnzipFSO.DeleteFolder(extractTemp)");
                SW.WriteLine( "End If");
                SW.WriteLine("oUnzipFSO.CreateFolder(extractTemp)");
                SW.WriteLine("Set objShell = CreateObject(\"Shell.Application\")");
                SW.WriteLine("Set objSource = objShell.NameSpace(pathToZipFile).Items()"); 
                SW.WriteLine("Set objTarget = objShell.NameSpace(extractTemp)");
                SW.WriteLine("objTarget.CopyHere objSource");
                SW.WriteLine("Set objSource = objShell.NameSpace(extractTemp).Items()");
                SW.WriteLine("Set objTarget = objShell.NameSpace(extractTo)");
                SW.WriteLine("intOptions = 16");
                SW.WriteLine("objTarget.CopyHere objSource, intOptions");
                SW.WriteLine("oUnzipFSO.DeleteFolder(extractTemp)");
                SW.Close();
                // After the script has been run, both the zip and the script are deleted, so the
                // update is applied at most once.
                lines = Shell.shell("cscript.exe", "Data/Update.vbs");
                System.IO.File.Delete(fileName);
                System.IO.File.Delete(myUpdateFilePath);
                
            }

        }
    }

    public virtual void Main()
    {
    }
}
