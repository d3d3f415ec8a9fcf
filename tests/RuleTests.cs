/*
 * Drives the game with Game.run text commands to check that, from each of the four seats, every
 * spinner stands at its seat's place on player_group and each pushed remote spinner moves its
 * seat's way, then checks ColorHSV conversion both ways.
 */
using UnityEngine;
using Xunit;

public class RuleTests
{
	// where each seat's spinner stands on the shared arena (player_group's own axes), and where that seat's push (1, 0, 2) goes
	static Vector3[] seatPlace = { new Vector3 (0f, 0.88f, -0.66f), new Vector3 (0f, 0.88f, 0.66f), new Vector3 (-0.66f, 0.88f, 0f), new Vector3 (0.66f, 0.88f, 0f) };
	static Vector3[] seatPush = { new Vector3 (1f, 0f, 2f), new Vector3 (-1f, 0f, -2f), new Vector3 (2f, 0f, -1f), new Vector3 (-2f, 0f, 1f) };

	[Fact]
	public void fromEverySeatTheSpinnersAndPushesAgreeOnOneArena ()
	{
		string[] names = { "A", "B", "C" };
		// The local player clicks startGame after seat - 1 names have joined, so its own seat
		// number equals seat, as the assert after the loop checks; with seat 4 all three names
		// join first.
		for (int seat = 1; seat <= 4; seat++) {
			Game.start (RuntimePlatform.Android);
			for (int i = 0; i <= 3; i++) {
				if (i == seat - 1) {
					Game.run ("click startGame");
					Game.run ("wait 1.1");
				}
				if (i < 3) Game.run ("join " + names[i]);
			}
			Game.run (seat == 1 ? "wait 1" : "start A");
			Assert.Equal (seat, MenuNet.playerNO);
			Game.run ("wait 0.5");
			Transform group = GameObject.Find ("/player_group").transform;
			foreach (string name in names) {
				Game.run ("push " + name + " 1 2");
			}
			Game.run ("wait 0.5");
			GameObject[] spinners = GameObject.FindGameObjectsWithTag ("FS_SP1");
			Assert.Equal (4, spinners.Length);
			foreach (GameObject sp in spinners) {
				int q = sp.GetComponent<SpinnerUpdate> ().currentPlayerNO;
				OnlineTests.near (seatPlace[q - 1], sp.transform.localPosition);
				// Only the three named remote spinners were pushed, so the local one is skipped;
				// rotating the world velocity by the inverse of player_group's rotation compares
				// it in the arena's own axes.
				if (q != seat) OnlineTests.near (seatPush[q - 1], Quaternion.Inverse (group.rotation) * sp.GetComponent<Rigidbody> ().velocity);
			}
		}
	}

	static void same (Color expected, Color actual)
	{
		Assert.True (Mathf.Abs (expected.r - actual.r) + Mathf.Abs (expected.g - actual.g) + Mathf.Abs (expected.b - actual.b) + Mathf.Abs (expected.a - actual.a) < 1e-4f, expected + " is not " + actual);
	}

	[Fact]
	public void colorHsvConvertsBothWaysInEverySectorAndForGrey ()
	{
		// Each row is hue, red, green, blue, with hues at the middle of each 60-degree sector.
		float[,] sectors = { {30f, 1f, 0.5f, 0f}, {90f, 0.5f, 1f, 0f}, {150f, 0f, 1f, 0.5f}, {210f, 0f, 0.5f, 1f}, {270f, 0.5f, 0f, 1f}, {330f, 1f, 0f, 0.5f} };
		for (int i = 0; i < 6; i++) {
			Color rgb = new Color (sectors[i, 1], sectors[i, 2], sectors[i, 3], 1f);
			same (rgb, ColorHSV.GetRandomColor (sectors[i, 0], 1f, 1f));
			same (rgb, new ColorHSV (rgb).ToColor ());
		}
		same (new Color (0.4f, 0.2f, 0.2f, 1f), new ColorHSV (0f, 0.5f, 0.4f).ToColor ());
		same (new Color (0.5f, 0.5f, 0.5f, 0.7f), new ColorHSV (new Color (0.5f, 0.5f, 0.5f, 0.7f)).ToColor ());
		same (new Color (0f, 0f, 0f, 1f), new ColorHSV (new Color (0f, 0f, 0f, 1f)).ToColor ());
	}
}
