/*
 * Runs training through Game.run commands and checks that the help panel appears until closed
 * once, that input moves and spins the player's spinner among the blocks on player_group, and that
 * leaving opens the menu.
 */
using UnityEngine;
using Xunit;

public class TrainingTests
{
	[Fact]
	public void helpShowsUntilClosedOnce ()
	{
		// Set explicitly because a static flag keeps its value from earlier tests; after closeHelp
		// the second startTrain must show no panel.
		TrainSpawner.showHelp = true;
		Game.start (RuntimePlatform.Android);
		Assert.Contains ("/fs_canvas/panel_help\n", Game.run ("click startTrain"));
		string s = Game.run ("click closeHelp");
		Assert.DoesNotContain ("panel_help", s);
		Assert.Contains ("sounds: audio_03", s);
		Game.run ("click exitGameTrain");
		Assert.DoesNotContain ("panel_help", Game.run ("click startTrain"));
	}

	[Fact]
	public void playPushesAndSpinsOfflineAmongTheBlocks ()
	{
		Game.start (RuntimePlatform.LinuxPlayer);
		Game.run ("click startTrain");
		GameObject me = Camera.main.GetComponent<CameraFollow> ().mainObj;
		Transform group = GameObject.Find ("/player_group").transform;
		Assert.Equal (group, me.transform.parent);
		int blocks = 0;
		// Counts only children of player_group carrying BlockUpdate, so the player's own spinner,
		// also a child, is not counted.
		foreach (Transform t in group) {
			if (t.GetComponent<BlockUpdate> ()) blocks++;
		}
		Assert.InRange (blocks, 1, 6);
		Game.run ("wait 6");
		Assert.Contains ("sounds: audio_07", Game.run ("mouse 540 1500"));
		Assert.True (me.GetComponent<Rigidbody> ().velocity.z > 0f);
		Game.run ("scroll 1");
		Assert.True (me.GetComponent<SpinnerUpdate> ().RotateSpeed < -50f);
		Assert.Contains ("sounds: audio_05\n", Game.run ("move me 0 -2 0"));
	}

	[Fact]
	public void leavingTrainingOpensTheMenu ()
	{
		Game.start (RuntimePlatform.Android);
		Game.run ("click startTrain");
		string s = Game.run ("click exitGameTrain");
		Assert.Contains ("== game_menu", s);
		Assert.Contains ("sounds: audio_01, music audio_loop2", s);
	}
}
