/*
 * Draws the game's About screen every frame and unlocks the full game when the player enters a
 * valid email and key code. OnGUI shows a thank-you view when the game is unlocked or has coins, a
 * buy prompt in the lite build, and otherwise an email and key form. The Unlock button compares
 * the key with three codes that generatePassword derives from the email, one for each kind of
 * licence. A matching key either unlocks the widget build at once or starts checkRegister, which
 * asks a server whether the key is bound to this computer's MAC address. The static fields
 * unlocked, koins and expiration hold the outcome for OnGUI to read; Update's Command+L clears
 * them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[System.Serializable] 

public partial class GUIAbout : MonoBehaviour {

/// <summary>
/// Pressing L while either Command key is held clears unlocked and koins. The next OnGUI then shows
/// the lite prompt or the key form, depending on GUISettingss.lite.
/// </summary>
public void Update () {
if (Input.GetKeyDown ("l")) {
 if (Input.GetKey("left cmd") || Input.GetKey("right cmd")) {
 			unlocked = false;
 			koins = 0;
 	}
 }
}

public GUIStyle CustomTextBox;
public GUIStyle CustomText;
public GUIStyle TitleText;
private string messageString = String.Empty;
public Texture2D Title;
public MovieTexture VideoLogo;
/// <summary>
/// Held as an object and read through Convert.ToBoolean, which returns false for null, so the game
/// counts as locked until something assigns true.
/// </summary>
public static object unlocked;
public static object macappstore;
public static string emailString = String.Empty;
public static string keycodeString = String.Empty;
public static string AsciiChars = "                                 ! #$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[ ]^_`abcdefghijklmnopqrstuvwxyz{|}~ ";
/// <summary>
/// Set from Application.platform when Unlock is pressed and sent as the OS form field; it keeps its
/// earlier value, starting as null, on a platform none of the six checks names.
/// </summary>
public static object theplatform;
public static string themaddress = "http://www.quabetix.com/pppelmfhustyeurmnv/SQLCheck.php";
/// <summary>
/// Filled by getMacAddress before checkRegister starts, and compared with server replies through
/// object.Equals, so string content decides the match.
/// </summary>
public static object themacaddress;
public static string thepaddress = "http://www.quabetix.com/pppelmfhustyeurmnv/PPPCheck.php";
public static string theppaddress = "http://www.quabetix.com/pppelmfhustyeurmnv/PPPSubs.php";
public static string thesaddress = "http://www.quabetix.com/pppelmfhustyeurmnv/MSSCheck.php";
/// <summary>
/// The expiry date returned for a subscription key; OnGUI shows it only while unlocked is true and
/// koins is zero.
/// </summary>
public static string expiration = String.Empty;
public static int koins;
public static object coincharged;
public GUISkin skinrest;
/// <summary>
/// Held as an object and read back with "as string" when the paragraph label is drawn.
/// </summary>
private object theabouttext;
/// <summary>
/// Subtracted from the y position of the paragraph label: 0 when unlocked, 10 in lite, 30 on the
/// key form. On the key form, for example, the label sits at Screen.height/2 + 40 - 30 =
/// Screen.height/2 + 10.
/// </summary>
private int textposition;
/// <summary>
/// Shared by checkRegister and the three registration coroutines. Its values are null (no reply
/// yet), empty (unknown key), "Error" (network failure), "Unassigned", a MAC address, or some other
/// reply.
/// </summary>
private string theresult;
private bool RegisterWidget;
public GUISkin quabetixSkin;
public GUISkin quabetixSkin2;
public GUIStyle titleStyleRed;

 /// <summary>
 /// Puts the string into messageString, the status label on the key form; emailString is not
 /// changed.
 /// </summary>
 public void _PasteEmailCallback (string pref_string) {
        messageString = pref_string;
    }

public void OnGUI () {
	
	GUI.skin = skinrest;	

 // Nothing below is drawn while GUINavegation.loading is true; only the skin is reset.
 if (GUINavegation.loading == false) { 

if (Input.GetKeyDown ("r")) {
 if (Application.platform == RuntimePlatform.OSXDashboardPlayer) {
 			RegisterWidget = true;
 	
 	}
}

   // A coin balance shows the thank-you view even when unlocked is false, as it is for
   // pay-per-play keys.
   if (Convert.ToBoolean(unlocked) || koins > 0) {
GUI.skin = quabetixSkin2; 	
	    	// A 512-pixel box whose left edge is at Screen.width/2 - 256, which centres it
	    	// horizontally.
	    	Rect theabout = new Rect(Screen.width/2-256,Screen.height/2-200,512,512);
					GUI.Box(theabout, VideoLogo);
					VideoLogo.loop = true;
					VideoLogo.Play();
GUI.skin = skinrest;	
	
textposition = 0;
if (koins > 0) 	GUI.Label (new Rect (Screen.width/2-40,32, 350 , 50), koins + " game coins");
// The expiry label needs zero coins, so a coin count takes its place when both apply.
if (koins == 0 && Convert.ToBoolean(unlocked) && expiration != String.Empty) GUI.Label (new Rect (Screen.width/2-100,32, 350 , 50), "Subscription expires on " + expiration);		
 theabouttext = "Thank you for supporting our developing efforts.";

} else if (GUISettingss.lite == true) {
	GUI.skin = quabetixSkin2; 	
					Rect theabout2 = new Rect(Screen.width/2-256,Screen.height/2-200,512,512);
					GUI.Box(theabout2, VideoLogo);
					VideoLogo.loop = true;
					VideoLogo.Play();
	GUI.skin = skinrest;	
textposition = 10;
theabouttext = "If you enjoy this Lite version, please support our efforts by purchasing the full version.";

if(GUI.Button(new Rect(Screen.width/2+105,Screen.height/2+30,70,30), "Buy Now")) 
Application.OpenURL("http://itunes.apple.com/app/island-racer/id424229730?mt=12");
	
}else {

GUI.Label (new Rect (Screen.width/2-155, Screen.height/2-150, 100 , 25), "Email", titleStyleRed);
GUI.SetNextControlName("email");
// GUI.TextField returns the edited text on each call, so the result must be written back to keep
// the typing; the field is static, so the text outlives this component.
emailString = GUI.TextField (new Rect (Screen.width/2-155, Screen.height/2-130, 310 , 30), emailString);

GUI.Label (new Rect (Screen.width/2-155, Screen.height/2-80, 100 , 25), "Key Code", titleStyleRed);
GUI.SetNextControlName("keycode");
keycodeString = GUI.TextField (new Rect (Screen.width/2-155, Screen.height/2-60, 310 , 30), keycodeString);

GUI.Label (new Rect (Screen.width/2-155,Screen.height/2-190, 350 , 50), messageString);

// The Unlock button only appears once the key field holds text.
if (keycodeString != String.Empty) {
 if (GUI.Button (new Rect (Screen.width/2+105,Screen.height/2-10, 70 , 30), "Unlock")) {
    emailString = emailString.Trim();
    emailString = emailString.Replace(" ", String.Empty);
    emailString = emailString.Replace("\n", String.Empty);
	
	keycodeString = keycodeString.Trim();
    keycodeString = keycodeString.Replace(" ", String.Empty);
    keycodeString = keycodeString.Replace("\n", String.Empty);  
    
    
    
    // Generated codes are 32 characters long, so any key shorter than 30 is rejected before
    // hashing.
    if (emailString.Length < 6 || keycodeString.Length < 30) {
    		messageString = "Please fill in each field with a valid email address and key code.";
    } else {	
     // These are separate ifs rather than else-ifs, but each tests a different platform value, so
     // at most one assigns.
     if (Application.platform == RuntimePlatform.OSXEditor) 
 			theplatform = "Mac OS X - Editor";
    if (Application.platform == RuntimePlatform.OSXWebPlayer) 
 			theplatform = "Mac OS X - Web";
   	if (Application.platform == RuntimePlatform.OSXPlayer)  
 			theplatform = "Mac OS X";
 	if (Application.platform == RuntimePlatform.OSXDashboardPlayer)  
 			theplatform = "Mac OS X - Widget";
 	 	if (Application.platform == RuntimePlatform.WindowsPlayer)  
 			theplatform = "Windows";
 	if (Application.platform == RuntimePlatform.WindowsWebPlayer)  
 			theplatform = "Windows - Web";
 			
	
// Only one of the three codes can equal the key, and that one decides the kind of licence. The
// comparison is case-sensitive, and the generated codes are uppercase hex.
string sstr = generatePassword(emailString, "Subscription");
string istr = generatePassword(emailString, "Island");
string pstr = generatePassword(emailString, "PayPerPlay");

if (istr != keycodeString && pstr != keycodeString && sstr != keycodeString) { 
  messageString = "Invalid Email or Key Code. Please check and try again.";
 	unlocked = false;
 	} else if (object.Equals(theplatform, "Mac OS X - Widget")) {
  		unlocked = true;
  		Application.ExternalCall("widget.setPreferenceForKey", emailString, "Email");
		Application.ExternalCall("widget.setPreferenceForKey", keycodeString, "KeyCode");			
 	} else {
 	// The MAC address must be read before checkRegister runs, because the server replies are
 	// compared against it.
 	themacaddress = getMacAddress();
 	StartCoroutine(checkRegister());
  }
  
  
 }
} 
}

 
 	
textposition = 30;
theabouttext = "If you enjoy this game and want to unlock the unlimited version, please support our efforts by purchasing a license, some game coins or a monthly subscription service."; 
 if(GUI.Button(new Rect(Screen.width/2+105,Screen.height/2+30,70,30), "Buy Now")) 
Application.OpenURL("http://www.quabetix.com/IslandRacer/index.html");
	}

 if (GUISettingss.lite == true) {
GUI.Label (new Rect (Screen.width/2-200,50, 400 , 40), "Island Racer Lite", TitleText);
} else {
GUI.Label (new Rect (Screen.width/2-200,50, 400 , 40), "Island Racer", TitleText);
}

GUI.Label (new Rect (Screen.width/2-40,80, 200 , 40), "Version " + PlayIntroSound.gameversion, CustomText);

GUI.Label (new Rect (Screen.width/2-170, Screen.height/2+40-textposition, 255 , 300), theabouttext as string, CustomText);

GUI.Label (new Rect (Screen.width/2-170, Screen.height/2+80, 255 , 20), "Write any comments to info@quabetix.com.", CustomText);
 if(GUI.Button(new Rect(Screen.width/2+105,Screen.height/2+70,70,30), "Email")) 
Application.OpenURL("mailto:info@quabetix.com");

GUI.Label (new Rect (Screen.width/2-170, Screen.height/2+120, 255 , 20), "Find more games and information.", CustomText);
 if(GUI.Button(new Rect(Screen.width/2+105,Screen.height/2+110,70,30), "Website")) 
Application.OpenURL("http://www.quabetix.com/");

GUI.Label (new Rect (Screen.width/2-170, Screen.height/2+160, 255 , 20), "Read the Software License Agreement.", CustomText);
 if(GUI.Button(new Rect(Screen.width/2+105,Screen.height/2+150,70,30), "SLA")) 
Application.OpenURL("http://www.quabetix.com/License/License.html");

GUI.Label (new Rect (Screen.width/2-170, Screen.height/2+200, 255 , 20), "Know how to get product support.", CustomText);
 if(GUI.Button(new Rect(Screen.width/2+105,Screen.height/2+190,70,30), "Support")) 
Application.OpenURL("http://www.quabetix.com/Support/index.html");

if (Convert.ToBoolean(unlocked)) {
GUI.Label (new Rect (Screen.width/2-170, Screen.height/2+240, 255 , 20), "Check what's new in this version.", CustomText);
 if(GUI.Button(new Rect(Screen.width/2+105,Screen.height/2+230,70,30), "Blog")) 
Application.OpenURL("http://www.quabetix.com/Blog/index.html");
}

}
}


 /// <summary>
 /// The key code of an email for one kind of licence ("Subscription", "Island" or "PayPerPlay"):
 /// the first 32 characters of the uppercase hex SHA-256 of a fixed salt, the kind and the
 /// lowercased email.
 /// </summary>
 public static string generatePassword(string email, string kind) {
	// The email is lowercased, so its case does not change the code; the kind string is hashed as
	// given.
	byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes("key|" + kind + "|" + email.ToLowerInvariant()));
	// SHA-256 yields 32 bytes. BitConverter turns them into 95 characters such as "3F-A0-…",
	// removing the dashes leaves 64 hex digits, and Substring keeps the first 32.
	return BitConverter.ToString(hash).Replace("-", String.Empty).Substring(0, 32);
}

 /// <summary>
 /// On the Windows player this uses the first address MacFinder returns. Elsewhere it runs ifconfig
 /// on en0 and takes the 17 characters starting 6 past "ether": 5 letters plus a space, then a text
 /// of the form xx:xx:xx:xx:xx:xx.
 /// </summary>
 public static string getMacAddress() {
	string mac_snow_strin;
	if (Application.platform == RuntimePlatform.WindowsPlayer) {
		string[] mac_unique_id = MacFinder.GetMacAddresses();
			mac_snow_strin = mac_unique_id[0].ToString();
	} else {
 		mac_snow_strin = Shell.shell("/sbin/ifconfig", "en0");
  		mac_snow_strin = mac_snow_strin.Substring(mac_snow_strin.IndexOf("ether") + 6, 17);
 	}
 	return mac_snow_strin;
}

/// <summary>
/// Posts the game name, OS, key and MAC to the registration endpoint, then leaves the reply text or
/// "Error" in theresult. PPPRegistration and MSSRegistration do the same without the Game field,
/// each to its own endpoint.
/// </summary>
public IEnumerator gameRegistration () {
 WWWForm myform = new WWWForm();
       myform.AddField("id","null");
        myform.AddField ( "Game", "Island Racer" );
      	myform.AddField ( "OS", theplatform as string );      	 
      	myform.AddField ( "Key", keycodeString );
      	myform.AddField ( "MAC", themacaddress as string );
 WWW registration_post = new WWW ( "http://www.quabetix.com/pppelmfhustyeurmnv/SQLMod.php", myform );
       yield return registration_post;
   if ( !String.IsNullOrEmpty(registration_post.error) ) {
	  messageString = "You need to be connected to the Internet to register your Game.";
	  theresult = "Error";
  	} else {
	theresult = registration_post.text;
    }  

}

public IEnumerator PPPRegistration () {
 WWWForm myform = new WWWForm();
       myform.AddField("id","null");
      	myform.AddField ( "OS", theplatform as string );      	 
      	myform.AddField ( "Key", keycodeString );
      	myform.AddField ( "MAC", themacaddress as string );
 WWW registration_post = new WWW ( "http://www.quabetix.com/pppelmfhustyeurmnv/PPPMod.php", myform );
       yield return registration_post;
   if ( !String.IsNullOrEmpty(registration_post.error) ) {
	 messageString = "You need to be connected to the Internet to finish the registration.";
	 theresult = "Error";
  	} else {
	theresult = registration_post.text;
    }  

}

public IEnumerator MSSRegistration () {
 WWWForm myform = new WWWForm();
       myform.AddField("id","null");
      	myform.AddField ( "OS", theplatform as string );      	 
      	myform.AddField ( "Key", keycodeString );
      	myform.AddField ( "MAC", themacaddress as string );
 WWW registration_post = new WWW ( "http://www.quabetix.com/pppelmfhustyeurmnv/MSSMod.php", myform );
       yield return registration_post;
   if ( !String.IsNullOrEmpty(registration_post.error) ) {
	 messageString = "You need to be connected to the Internet to finish the registration.";
	 theresult = "Error";
  	} else {
	theresult = registration_post.text;
    }  

}

public IEnumerator checkRegister () {
string tempdate = String.Empty;
string validity = String.Empty;
int tempkoins = 0;
// Subscription codes are tested first, then pay-per-play. The final else handles the Island
// licence, because Unlock only starts this coroutine after one of the three codes has matched.
string substemp = generatePassword(emailString, "Subscription");
 if (substemp == keycodeString) {
 WWWForm subsform = new WWWForm();
        subsform.AddField("id","null");
        subsform.AddField ( "Key", keycodeString );
  WWW subscription_post = new WWW ( thesaddress, subsform );
  yield return subscription_post;
   if ( !String.IsNullOrEmpty(subscription_post.error) ) {
	  messageString = "You need to be connected to the Internet to register your license.";
	  theresult = "Error";
  	} else {
	theresult = subscription_post.text;
   	// Example: the reply "<br>Unassigned<br>D<br>OK" becomes ">Unassigned>D>OK" once "<br" is
   	// removed. Splitting on '>' gives "", "Unassigned", "D" and "OK", so the status, date and
   	// validity sit at indexes 1 to 3.
   	if (theresult != null && theresult != String.Empty) {
   		theresult = theresult.Replace("<br", String.Empty);
   		string[] subslines = theresult.Split(">"[0]);
   		theresult = subslines[1];
   		tempdate = subslines[2];
   		validity = subslines[3];
   	}
    }
    
    // A null reply is retried once after two seconds with the same form.
    if (theresult == null) { 
	yield return new WaitForSeconds (2);
	
	  subscription_post = new WWW ( thesaddress, subsform );
  	yield return subscription_post;
  	 if ( !String.IsNullOrEmpty(subscription_post.error) ) {
	  messageString = "You need to be connected to the Internet to register your license.";
	  theresult = "Error";
  	} else {
	theresult = subscription_post.text;
   	if (theresult != null && theresult != String.Empty) {
   		theresult = theresult.Replace("<br", String.Empty);
   		string[] subslines2 = theresult.Split(">"[0]);
   		theresult = subslines2[1];
   		tempdate = subslines2[2];
   		validity = subslines2[3];
   	}
    }
    
    }
    
    if (theresult == null) messageString = "Please wait one second and try again.";
    if (theresult == String.Empty) messageString = "This license is not registered as a previous purchase.";
    // An EXPIRED validity skips the unlock steps in the else branch, whatever the status was.
    if (validity == "EXPIRED") messageString = "This subscription has expired. Please visit www.quabetix.com to renew it.";
    else {
    // "Unassigned" means the key is not yet bound to a computer. MSSRegistration is started to
    // bind it, and the credentials are stored in PlayerPrefs.
    if (theresult == "Unassigned") {
    	  StartCoroutine(MSSRegistration());
    	  if (theresult != "Error") {
   	  	  unlocked = true;
        expiration = tempdate; 
   	   		PlayerPrefs.SetString("Email", emailString);
   	   	 	PlayerPrefs.SetString("KeyCode", keycodeString);
   	   	 	}
    }
    // A reply equal to this computer's MAC address means the key is already bound here, so the
    // game unlocks without registering again.
    if (object.Equals(theresult, themacaddress)) {
   	  	unlocked = true;
        expiration = tempdate;
   	  	 PlayerPrefs.SetString("Email", emailString);
   	   	 PlayerPrefs.SetString("KeyCode", keycodeString);
    }
    }
   // Any other non-empty reply is taken to be a different computer's address.
   if (theresult != "Error" && theresult != null && !object.Equals(theresult, themacaddress) && theresult != String.Empty && theresult != "Unassigned") messageString = "There is another computer registered with these credentials.";

} else {

  string kointemp = generatePassword  (emailString, "PayPerPlay");

 if (kointemp == keycodeString) {
 // The coin count is zeroed first, so the coin view stays hidden until the server confirms a
 // balance.
 koins = 0;
 WWWForm pppform = new WWWForm();
        pppform.AddField("id","null");
        pppform.AddField ( "Key", keycodeString );
  WWW paypp_post = new WWW ( thepaddress, pppform );
  yield return paypp_post;
   if ( !String.IsNullOrEmpty(paypp_post.error) ) {
	  messageString = "You need to be connected to the Internet to register your license.";
	  theresult = "Error";
  	} else {
	theresult = paypp_post.text;
   	if (theresult != null && theresult != String.Empty) {
   		theresult = theresult.Replace("<br", String.Empty);
   		string[] lines = theresult.Split(">"[0]);
   		theresult = lines[1];
   		// The second field is the coin balance; int.Parse throws if it is not a whole number.
   		tempkoins = int.Parse(lines[2]);
   	}
    }
    
   if (theresult == null) { 
	yield return new WaitForSeconds (2);
	  paypp_post = new WWW ( thepaddress, pppform );
  	yield return paypp_post;
  	 if ( !String.IsNullOrEmpty(paypp_post.error) ) {
	  messageString = "You need to be connected to the Internet to register your license.";
 	 theresult = "Error";
  	} else {
	theresult = paypp_post.text;
   	if (theresult != null && theresult != String.Empty) {
   		theresult = theresult.Replace("<br", String.Empty);
   		string[] lines2 = theresult.Split(">"[0]);
   		theresult = lines2[1];
   		tempkoins = int.Parse(lines2[2]);
   	}
    }
   } 
    if (theresult == null) {
    Debug.Log(theresult);
    messageString = "Please wait one second and try again.";
    }
    if (theresult == String.Empty) messageString = "This license is not registered as a previous purchase.";
    if (theresult == "Unassigned") {
    	  StartCoroutine(PPPRegistration());
    	  if (theresult != "Error") {
    	  	// Pay-per-play never sets unlocked; access comes from koins being above zero. A
    	  	// balance below 1, say -2, becomes 0 and shows the purchase message instead.
    	  	unlocked = false;
    	 	koins = tempkoins;
   	   		PlayerPrefs.SetString("Email", emailString);
   	   	 	PlayerPrefs.SetString("KeyCode", keycodeString);
   	   	 		if (tempkoins < 1) {
   	   	 		messageString = "Your game coins are finished. Please visit www.quabetix.com to purchase some more.";
   	   	 	koins = 0;
   	   	 	}
   	   	 	
   	   	 	} 
    }
    if (object.Equals(theresult, themacaddress)) {
   	  	unlocked = false;
    	 	koins = tempkoins;
   	   		PlayerPrefs.SetString("Email", emailString);
   	   	 	PlayerPrefs.SetString("KeyCode", keycodeString);
   	   	 		if (tempkoins < 1) {
   	   	 		messageString = "Your game coins are finished. Please visit www.quabetix.com to purchase some more.";
   	   	 	koins = 0;
   	   	 	}
   	   	 	
    }
   if (theresult != "Error" && theresult != null && !object.Equals(theresult, themacaddress) && theresult != String.Empty && theresult != "Unassigned") messageString = "There is another computer registered with these credentials.";
   	 	
} else {
 // Licence keys send the game name with the key, and the reply is used as plain text without the
 // "<br" parsing.
 WWWForm myform = new WWWForm();
        myform.AddField("id","null");
        myform.AddField ( "Game", "Island Racer" );
        myform.AddField ( "Key", keycodeString );
  WWW unlock_post = new WWW ( themaddress, myform );
  yield return unlock_post;
   if ( !String.IsNullOrEmpty(unlock_post.error) ) {
	   messageString = "You need to be connected to the Internet to register your Game.";
	   theresult = "Error";
  	} else {
	theresult = unlock_post.text;
    }
    
    if (theresult == null) { 
	yield return new WaitForSeconds (2);
	  unlock_post = new WWW ( themaddress, myform );
  	yield return unlock_post;
  	 if ( !String.IsNullOrEmpty(unlock_post.error) ) {
	   messageString = "You need to be connected to the Internet to register your Game.";
	   theresult = "Error";
  	} else {
	theresult = unlock_post.text;
    }
   } 
    if (theresult == null) {
    Debug.Log(theresult);
    messageString = "Please wait one second and try again.";
    }
    if (theresult == String.Empty) messageString = "This license is not registered as a previous purchase.";
    if (theresult == "Unassigned") {
    	  StartCoroutine(gameRegistration());
    	  if (theresult != "Error") {
    	  	unlocked = true;
   	   		PlayerPrefs.SetString("Email", emailString);
   	   	 	PlayerPrefs.SetString("KeyCode", keycodeString);
   	   	 } 
    }
    if (object.Equals(theresult, themacaddress)) {
   	  	unlocked = true;
   	   	 PlayerPrefs.SetString("Email", emailString);
   	   	 PlayerPrefs.SetString("KeyCode", keycodeString);
    }
   // As in the other branches, any reply left unhandled here means the licence is bound to another
   // computer.
   if (theresult != "Error" && theresult != null && !object.Equals(theresult, themacaddress) && theresult != String.Empty && theresult != "Unassigned") messageString = "There is another computer registered with this license.";
 	
}
}

}

}
