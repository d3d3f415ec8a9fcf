using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests
{
	// this player, the master, and Alice in a room
	static void room (RuntimePlatform platform = RuntimePlatform.Android)
	{
		Game.start (platform);
		Game.run ("click startGame");
		Game.run ("wait 1.1");
		Game.run ("join Alice");
	}

	/// <summary>
	/// Waiting 6 seconds runs past the countdown, so input is accepted afterwards.
	/// </summary>
	static void match ()
	{
		room ();
		Game.run ("click startGameStart");
		Game.run ("wait 6");
	}

	/// <summary>
	/// The own spinner is the one the main camera follows.
	/// </summary>
	static GameObject me { get { return Camera.main.GetComponent<CameraFollow> ().mainObj; } }

	static GameObject spinnerOf (string name)
	{
		// Spinners are told apart by their name label, among the objects tagged FS_SP1.
		return System.Array.Find (GameObject.FindGameObjectsWithTag ("FS_SP1"), g => g.GetComponent<SpinnerUpdate> ().labelName.text == name);
	}

	static int objects ()
	{
		int n = 0;
		foreach (Transform t in GameObject.Find ("/player_group").transform) {
			// Only children with SobjNet count as arena objects.
			if (t.GetComponent<SobjNet> ()) n++;
		}
		return n;
	}

	/// <summary>
	/// Unity's Vector3 == allows a tiny tolerance, so float rounding in velocities still passes.
	/// </summary>
	public static void near (Vector3 expected, Vector3 actual) { Assert.True (expected == actual, expected + " is not " + actual); }

	[Fact]
	public void matchStartsWithObjectsSpinnersCountdownScoreBannerAndMusic ()
	{
		room ();
		// The stored score is set before start, so the label shows 7.
		PlayerPrefs.SetInt ("fs_prefs_score", 7);
		string s = Game.run ("click startGameStart");
		Assert.Contains ("Ad: banner shown", s);
		Assert.Contains ("music audio_loop3", s);
		Assert.Contains ("label_countdown: 3\n", s);
		Assert.Contains ("label_score: SCORE: 7\n", s);
		Assert.InRange (objects (), 1, 6);
		foreach (Transform t in GameObject.Find ("/player_group").transform) {
			if (t.GetComponent<SobjNet> ()) {
				Assert.InRange (t.GetComponent<Rigidbody> ().mass, 1.2f, 1.8f);
				Assert.False (t.GetComponent<MeshRenderer> ().material.color.Equals (Color.white));
			}
		}
		Assert.Contains ("'" + PlayerPrefs.GetString ("fs_myname", "") + "' spin 0 at (0.00, 0.88, -0.66)", s);
		Assert.Contains ("'Alice' spin 0 at (0.00, 0.88, 0.66)", s);
		Assert.Equal ("BlackPlastic", me.GetComponent<MeshRenderer> ().materials[0].name);
		Assert.Equal ("CoverBlue", spinnerOf ("Alice").GetComponent<MeshRenderer> ().materials[0].name);
		s = Game.run ("wait 5.5");
		// Three countdown beeps, then the go sound; the countdown label is gone by then.
		Assert.Contains ("sounds: audio_06, audio_06, audio_06, audio_18", s);
		Assert.DoesNotContain ("label_countdown", s);
	}

	[Fact]
	public void touchSwipesPushOnTheLeftAndSpinOnTheRightOnlyAfterGo ()
	{
		room ();
		Game.run ("click startGameStart");
		// A swipe before go is ignored and leaves the velocity at zero.
		Game.run ("touch 100 500 300 900");
		near (Vector3.zero, me.GetComponent<Rigidbody> ().velocity);
		Game.run ("wait 6");
		Assert.Contains ("sounds: audio_07", Game.run ("touch 100 500 2000 600"));
		// A push scales by 22/1080 per pixel: 100 px gives about 2.04, while 1900 px would give
		// about 38.7, so the expected 11 shows a cap on x.
		near (new Vector3 (11f, 0f, 22f / 1080f * 100f), me.GetComponent<Rigidbody> ().velocity);
		// A right-side swipe spins and a left-side swipe pushes in the same frame; the pushes add,
		// so z reaches 2 × 2.04.
		Assert.Contains ("sounds: audio_11, audio_07", Game.run ("touch 900 500 1000 500 100 500 100 600"));
		near (new Vector3 (11f, 0f, 22f / 1080f * 200f), me.GetComponent<Rigidbody> ().velocity);
		Assert.InRange (me.GetComponent<SpinnerUpdate> ().RotateSpeed, 90f, 100f);
	}

	[Fact]
	public void desktopClickPushesTowardThePointWheelSpinsAndCameraFollows ()
	{
		room (RuntimePlatform.LinuxPlayer);
		Game.run ("click startGameStart");
		Game.run ("wait 6");
		Vector3 centre = Camera.main.WorldToScreenPoint (me.transform.position);
		Assert.Contains ("sounds: audio_07", Game.run ("mouse " + (centre.x + 108f) + " " + (centre.y + 192f)));
		near (new Vector3 (2f, 0f, 2f), me.GetComponent<Rigidbody> ().velocity);
		// The first wheel notch makes no spin sound, and the second does.
		Assert.DoesNotContain ("audio_11", Game.run ("scroll -1"));
		Assert.Contains ("audio_11", Game.run ("scroll -1"));
		Assert.InRange (me.GetComponent<SpinnerUpdate> ().RotateSpeed, 150f, 200f);
		Game.run ("move me 0 0.88 1");
		Game.run ("wait 1");
		// The camera catches up with the spinner within a second.
		Assert.InRange (Camera.main.transform.position.z, -1.61f, -1.59f);
	}

	[Fact]
	public void pushesAreSentAndOtherPlayersPushesAndPositionsArrive ()
	{
		match ();
		// 100 px across and 100 px up gives 100 × 22/1080 ≈ 2.04 on each axis.
		Assert.Contains ("sent push (2.04, 0.00, 2.04)", Game.run ("touch 100 500 200 600"));
		Game.run ("push Alice 1 2");
		// Alice sits opposite, so her push (1, 2) arrives mirrored.
		near (new Vector3 (-1f, 0f, -2f), spinnerOf ("Alice").GetComponent<Rigidbody> ().velocity);
		Game.run ("fall Alice");
		Assert.True (spinnerOf ("Alice").transform.position.y < 0f);
	}

	[Fact]
	public void knockingOffWhatYouHitLastScoresAndTheMasterRemovesIt ()
	{
		match ();
		Game.run ("hit me 1");
		// A later hit from another index takes the credit away, so knocking the object off scores
		// nothing.
		Game.run ("hit " + (objects () + 2) + " 1");
		Assert.DoesNotContain ("audio_16", Game.run ("move 1 0 -0.5 0"));
		Game.run ("click restartGame");
		Game.run ("hit me 1");
		string s = Game.run ("move 1 0 -0.5 0");
		Assert.Contains ("audio_16", s);
		Assert.Contains ("label_score: SCORE: 2\n", s);
		Assert.Equal (2, PlayerPrefs.GetInt ("fs_prefs_score", 0));
		int before = objects ();
		// Dropping to -0.5 scores, and dropping to -3 makes the master remove the object.
		Game.run ("move 1 0 -3 0");
		Assert.Equal (before - 1, objects ());
	}

	[Fact]
	public void ownFallShowsTheBoardAfterTwoSeconds ()
	{
		match ();
		Assert.Contains ("sounds: audio_05\n", Game.run ("move me 0 -2 0"));
		Assert.DoesNotContain ("panel_win", Game.run ("wait 1.5"));
		// The board appears between 1.5 and 2.1 seconds after the player's own fall.
		Assert.Contains ("/fs_canvas/panel_win\n", Game.run ("wait 0.6"));
		Assert.StartsWith ("can't do that: ", Game.run ("click closeHelp"));
	}

	[Fact]
	public void lastOneLeftWinsReportsAndShowsTheBoardWithTheFifthGamesAd ()
	{
		room ();
		// An ad count of 5 loads an interstitial at start, shows it with the board, and raises the
		// count to 6.
		PlayerPrefs.SetInt ("fs_prefs_adcount", 5);
		Assert.Contains ("Ad: interstitial loaded", Game.run ("click startGameStart"));
		Game.run ("wait 6");
		string s = Game.run ("fall Alice") + Game.run ("wait 0.5");
		Assert.Contains ("sounds: audio_05, audio_02", s);
		Assert.Contains ("score 0 reported to YOUR_HIGHSCORE_LEADERBOARD_ID", s);
		Assert.Contains ("score 1 reported to YOUR_WINS_LEADERBOARD_ID", s);
		Assert.Equal (1, PlayerPrefs.GetInt ("fs_prefs_win", 0));
		s = Game.run ("wait 2");
		Assert.Contains ("/fs_canvas/panel_win\n", s);
		Assert.Contains ("Ad: interstitial shown", s);
		Assert.Equal (6, PlayerPrefs.GetInt ("fs_prefs_adcount", 0));
	}

	[Fact]
	public void masterRestartsEveryoneAndAnotherPlayerWaits ()
	{
		match ();
		string s = Game.run ("click restartGame");
		Assert.Contains ("label_countdown: 3\n", s);
		Assert.Contains ("'Alice'", s);
		// Here Alice is master and starts the match, so this player's restart only waits.
		Game.start (RuntimePlatform.Android);
		Game.run ("join Alice");
		Game.run ("click startGame");
		Game.run ("wait 1.1");
		Game.run ("start Alice");
		Game.run ("move me 0 -2 0");
		Game.run ("wait 2.1");
		Assert.Contains ("button_restart/Text: waiting... in " + Color.yellow, Game.run ("click restartGame"));
	}

	[Fact]
	public void exitDisconnectsAndOpensTheMenu ()
	{
		match ();
		string s = Game.run ("click exitGame");
		Assert.Contains ("== game_menu", s);
		Assert.Contains ("music audio_loop2", s);
		Assert.False (PhotonNetwork.connected);
	}

	[Fact]
	public void frameTimeAndRateShowInTheCorner ()
	{
		match ();
		// At 60 fps one frame takes 1000/60 ≈ 16.7 ms.
		Assert.Contains ("corner: 16.7 ms (60 fps)", Game.run ("wait 1"));
	}
}
