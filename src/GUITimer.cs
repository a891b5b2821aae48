/*
 * Times the player's race, grades or announces the finish, and gates play on a coin check. Start
 * resets the shared checkpoint counters and passes the waypoint count to Car. Each frame Update
 * compares CheckPointsControl.currentnumber and opponentnumber with lastCP. It runs the lap clock
 * in mode 0 and sets finishtext once the player passes the finish. In mode 2 it records when the
 * first racer finishes and sets GUINavegation.finished 10 seconds later. Past a time or checkpoint
 * threshold it either starts checkPPPRegister once or starts FinishGame.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class GUITimer : MonoBehaviour {

	public virtual void Start () {
		onefinished = false;
		finishTime = 0;
		showresult = true;
		CheckPointsControl.currentnumber = 0;
		CheckPointsControl.opponentnumber = 0;
		finishtext.text = string.Empty;
		if (finishCheckPoint) {
			// Everything after the first two characters of the finish object's name is the index,
			// so a four-character name ending in 12 gives lastCP 12; a non-numeric tail makes
			// int.Parse throw.
			lastCP = int.Parse(finishCheckPoint.name.Substring(2, finishCheckPoint.name.Length - 2));
		}
		pppcheck = false;
		Car.waypoints = waypoints;
		// In countercourse the waypoint counter starts at the top instead of 0.
		if (GUISettingss.countercourse) {
			Car.WPnumber = waypoints;
		}
		else {
			Car.WPnumber = 0;
		}
	}

	public static string playAgainMessage = string.Empty;

	// Update is called once per frame
	public virtual void Update () {
		if (GUISettingss.selectionGame < 2) {
			if (finishCheckPoint) {
				lastCP = int.Parse(finishCheckPoint.name.Substring(2, finishCheckPoint.name.Length - 2));
			}
		}
		// startTime keeps moving until the first checkpoint is passed, so the clock counts from
		// there.
		if (CheckPointsControl.currentnumber == 0) {
			startTime = Time.time;
		}
		if (CheckPointsControl.currentnumber > lastCP) {
			// showresult turns false at the end of this block, so the result text is set only on
			// the first frame past the finish.
			if (showresult) {
				GUICounter.accelcontrol = 0;
				if (GUISettingss.selectionMode == 0) {
					// With uppertime 60 and lowertime 45, a raceTime of 50 fails the first and
					// third tests and gives Intermediate.
					if (!(raceTime < uppertime)) {
						finishtext.text = "Amateur\nRacer";
					}
					if (!(raceTime < lowertime) && !(raceTime >= uppertime)) {
						finishtext.text = "Intermediate\nRacer";
					}
					if (!(raceTime >= lowertime)) {
						finishtext.text = "Professional\nRacer";
					}
				}
				if (GUISettingss.selectionMode == 1) {
					if (CheckPointsControl.myposition == "1St") {
						finishtext.text = "Congratulations\nYou won the race";
					}
					else {
						finishtext.text = "Sorry\nYou lost the race";
					}
				}
				if (GUISettingss.selectionMode == 2) {
					if (CheckPointsControl.myposition == "1St") {
						finishtext.text = "Congratulations\nYou won the race";
						playAgainMessage = string.Empty;
					}
					else {
						finishtext.text = "Sorry\nYou lost the race";
						playAgainMessage = "Sorry, you lost the race.\n";
					}
					// Only the racer who crosses first sets finishTime, because onefinished blocks
					// the second.
					if (CheckPointsControl.opponentnumber <= lastCP) {
						if (!onefinished) {
							finishTime = Time.time;
							onefinished = true;
						}
					}
				}
				showresult = false;
			}
		}
		else {
			if (GUISettingss.selectionMode == 0) {
				raceTime = Time.time - startTime;
				// raceTime 75.37 gives minutes 1, seconds 15, and fraction (int)(753.7 % 10) = 3,
				// shown as 01:15:03.
				int minutes = (int)raceTime / 60;
				int seconds = (int)raceTime % 60;
				int fraction = (int)(raceTime * 10 % 10);
				string timeText = System.String.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, fraction);
				guiText.text = "\nLap Time\n" + timeText;
			}
		}
		if (CheckPointsControl.opponentnumber > lastCP) {
			if (GUISettingss.selectionMode == 2) {
				if (!onefinished) {
					if (CheckPointsControl.currentnumber <= lastCP) {
						if (CheckPointsControl.myposition == "1St") {
							playAgainMessage = string.Empty;
						}
						else {
							playAgainMessage = "Sorry, you lost the race.\n";
						}
						finishTime = Time.time;
						onefinished = true;
					}
				}
			}
		}
		if (GUISettingss.selectionGame < 2) {
			// This check repeats every frame once the threshold is passed; pppcheck keeps
			// checkPPPRegister from starting more than once.
			if (Time.timeSinceLevelLoad > 90 || CheckPointsControl.currentnumber > 4) {
				if (((bool)GUIAbout.unlocked) || GUIAbout.koins > 0) {
					if (!((bool)GUIAbout.coincharged) && GUIAbout.koins > 0 && !pppcheck) {
						pppcheck = true;
						StartCoroutine_Auto(checkPPPRegister());
					}
				}
				else {
					StartCoroutine_Auto(FinishGame());
				}
			}
		}
		else {
			if (Time.timeSinceLevelLoad > 120) {
				if (((bool)GUIAbout.unlocked) || GUIAbout.koins > 0) {
					if (!((bool)GUIAbout.coincharged) && GUIAbout.koins > 0 && !pppcheck) {
						pppcheck = true;
						StartCoroutine_Auto(checkPPPRegister());
					}
				}
				else {
					StartCoroutine_Auto(FinishGame());
				}
			}
		}
		// The 10-second delay lets the result text stay on screen before navigation is told the
		// race is over.
		if (onefinished) {
			float sinceFinish = Time.time - finishTime;
			if (!(sinceFinish <= 10)) {
				GUINavegation.finished = true;
			}
		}
	}

	// Exit the game
	public virtual IEnumerator FinishGame () {
		// Mode 2 stops the game and waits 2 seconds before the About scene loads.
		if (GUISettingss.selectionMode == 2) {
			GUINavegation.StopGame();
			yield return new WaitForSeconds(2);
		}
		Application.LoadLevel("About");
	}

	// This remotly checks if the game is registered
	public virtual IEnumerator checkPPPRegister () {
		int tempkoins = 0;
		WWWForm myform = new WWWForm();
		myform.AddField("id", "null");
		myform.AddField("Key", PlayIntroSound.thecode);
		
		// This starts the connection with php file
		WWW macaddress_post = new WWW(GUIAbout.thepaddress, myform);
		//Wait for download to complete
		yield return macaddress_post;
		string theresult;
		string[] lines;
		if (!System.String.IsNullOrEmpty(macaddress_post.error)) {
			theresult = "Error";
		}
		else {
			theresult = macaddress_post.text;
			if (theresult != null && theresult != string.Empty) {
				theresult = theresult.Replace("<br", string.Empty);
				// Text x<br>y<br>3 becomes x>y>3 and splits on '>' into x, y and 3, giving
				// theresult y and tempkoins 3.
				lines = theresult.Split((">")[0]);
				theresult = lines[1];
				tempkoins = int.Parse(lines[2]);
			}
		}
		// A null reply text gets one more try after 2 seconds; an empty one does not.
		if (theresult == null) {
			yield return new WaitForSeconds(2);
			macaddress_post = new WWW(GUIAbout.thepaddress, myform);
			//Wait for download to complete
			yield return macaddress_post;
			if (!System.String.IsNullOrEmpty(macaddress_post.error)) {
				theresult = "Error";
			}
			else {
				theresult = macaddress_post.text;
				if (theresult != null && theresult != string.Empty) {
					theresult = theresult.Replace("<br", string.Empty);
					lines = theresult.Split((">")[0]);
					theresult = lines[1];
					tempkoins = int.Parse(lines[2]);
				}
			}
		}
		// A failed request zeroes koins.
		if (theresult == "Error") {
			GUIAbout.koins = 0;
		}
		string themacaddress = GUIAbout.getMacAddress();
		if (theresult == themacaddress) {
			// The second post runs only when the first reply matches this machine's MAC address
			// and reports at least one coin.
			if (tempkoins < 1) {
				GUIAbout.koins = 0;
			}
			else {
				myform = new WWWForm();
				myform.AddField("id", "null");
				myform.AddField("Key", PlayIntroSound.thecode);
				
				// This starts the connection with php file
				WWW ppp_post = new WWW(GUIAbout.theppaddress, myform);
				//Wait for download to complete
				yield return ppp_post;
				if (System.String.IsNullOrEmpty(ppp_post.error)) {
					GUIAbout.koins = tempkoins - 1;
					// koins drops by one and coincharged stops Update from starting the check
					// again.
					GUIAbout.coincharged = true;
					audio.Play();
				}
			}
		}
	}

	/// <summary>
	/// Static so other scripts can compare checkpoint counts with the finish index.
	/// </summary>
	public static int lastCP;

	public virtual void Main () {
	}

	private float startTime;
	private float raceTime;
	public GameObject startCheckPoint;
	public GameObject finishCheckPoint;
	public GUIText finishtext;
	public float uppertime;
	public float lowertime;
	private bool pppcheck;
	private bool showresult = true;
	private float finishTime;
	private bool onefinished;
	public int waypoints;
}
