/*
 * Drives the game camera and the match start. Start resets the camera pose and runs a countdown
 * that sets the static gameStart flag. It also makes ad calls based on a stored counter, shows the
 * stored score and switches to the game loop. Update eases the camera each frame and follows the
 * tracked object's forward movement only after the countdown. addScore and gameWin update
 * persistent score and win counters.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CameraFollow : MonoBehaviour
{
	public GameObject mainObj;

	private float cameraSpeed = 12.0f;
	private Vector3 camInitPos;
	private Vector3 camInitRot;
	private Vector3 camInitPosNear;

	/// <summary>
	/// Static, so it outlives this component; Start resets it to false on each scene load.
	/// </summary>
	public static bool gameStart;
	public static int AD_INST_COUNT = 5;

	public Text labelCountdown;
	public Text labelScore;

	private void initCamera ()
	{
		camInitPos = new Vector3 (0f, 1.48f, -2.6f);
		camInitPosNear = new Vector3 (0f, 1.48f, -1.48f);
		camInitRot = new Vector3 (45f, 0f, 0f);

		this.transform.position = camInitPos;
		this.transform.rotation = Quaternion.Euler (camInitRot);
	}

	void Start ()
	{
		initCamera ();

		gameStart = false;
		StartCoroutine (countDown ());

		MenuButtonClick.showAdBanner (true);

		// With the counter defaulting to 1 and AD_INST_COUNT at 5, this fires when the counter is
		// 5, 10, 15 and so on; MainManager.showBoardEnum uses the same test before incrementing
		// it.
		if (PlayerPrefs.GetInt ("fs_prefs_adcount", 1) % AD_INST_COUNT == 0) {
			MenuButtonClick.loadAdInterstitial ();
		}

		labelScore.text = "SCORE: " + PlayerPrefs.GetInt ("fs_prefs_score", 0);
		AudioFX.changeGameLoop ();
	}

	void Update ()
	{
		if (gameStart && mainObj) {
			Vector3 camPos = this.transform.position;
			Vector3 mainPos = mainObj.transform.position;
			
			// The camera follows the object's z offset only while the object is ahead of the
			// origin and above y = -1; otherwise it drifts back to the start pose at half speed,
			// and only while touchAndMove is true.
			if (mainPos.z > 0 && mainPos.y > -1) {
				camPos.z = camInitPos.z + mainPos.z;
				this.transform.position = Vector3.Lerp (this.transform.position , camPos, cameraSpeed * Time.deltaTime);
			} else if (mainObj.GetComponent <SpinnerControls> ().touchAndMove) {
				this.transform.position = Vector3.Lerp (this.transform.position , camInitPos, cameraSpeed/2.0f * Time.deltaTime);
			}
		} else if (mainObj) {
			// Before the countdown ends, the camera eases to the nearer pose at a tenth of full
			// speed; once the tracked object is gone, it eases back to the far pose.
			this.transform.position = Vector3.Lerp (this.transform.position , camInitPosNear, cameraSpeed/10.0f * Time.deltaTime);
		} else {
			this.transform.position = Vector3.Lerp (this.transform.position , camInitPos, cameraSpeed/10.0f * Time.deltaTime);
		}
	}

	IEnumerator countDown ()
	{
		// Five steps one second apart: 3, 2 and 1 beep, 0 shows GO! with the start sound, and -1
		// hides the label and starts the game.
		for (int i=3; i>=-1; i--) {
			yield return new WaitForSeconds (1.0f);

			if (i == -1) {
				labelCountdown.gameObject.SetActive (false);
				gameStart = true;
			} else {
				labelCountdown.text = (i==0) ? "GO!" : "" + i;

				if (i == 0) {
					AudioFX.playTimeStart ();
				} else {
					AudioFX.playTimeBeep ();
				}
			}

		}
	}

	public void addScore (int score)
	{
		// The total persists in PlayerPrefs, so the label shows the accumulated value rather than
		// this match's alone.
		int s = PlayerPrefs.GetInt ("fs_prefs_score", 0);
		s += score;
		labelScore.text = "SCORE: " + s;
		PlayerPrefs.SetInt ("fs_prefs_score", s);
	}

	public void gameWin ()
	{
		int w = PlayerPrefs.GetInt ("fs_prefs_win", 0);
		w++;
		PlayerPrefs.SetInt ("fs_prefs_win", w);
	}
}
