using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// All facts drive one shared Game and static state such as PlayerPrefs and PhotonNetwork, which is
/// why the assembly turns off test parallelization.
/// </summary>
public class MenuTests
{
	[Fact]
	public void openingShowsTheMenuWithMusicAdsSignInNameAndSound ()
	{
		// A fresh start gives the player a generated name beginning "Player_", and the menu shows
		// it on the name button.
		string s = Game.start (RuntimePlatform.Android);
		string name = PlayerPrefs.GetString ("fs_myname", "");
		Assert.StartsWith ("Player_", name);
		Assert.Contains ("/menu_canvas/button_name/Text: " + name + "\n", s);
		Assert.Contains ("sounds: music audio_loop2", s);
		Assert.Contains ("Ad: banner hidden", s);
		Assert.Contains ("Google Play Games: sign-in tried", s);
		Assert.Contains ("/menu_canvas/button_sound: icons_4", s);
		// No spinner belongs to the player in the menu, so "move me" is refused.
		Assert.StartsWith ("can't do that: nothing is at me", Game.run ("move me 0 0 0"));
		// The spinner's rotation is kept so we can check that it is still turning after the round
		// trip through training.
		Quaternion turn = GameObject.Find ("/menu_spinner").transform.rotation;
		Game.run ("click startTrain");
		s = Game.run ("click exitGameTrain");
		Assert.Contains ("/menu_canvas/button_name/Text: " + name + "\n", s);
		// Coming back from training must not create a second AudioFX root.
		Assert.Single (UnityHost.roots (), g => g.name == "AudioFX");
		Game.run ("wait 0.5");
		Assert.NotEqual (turn, GameObject.Find ("/menu_spinner").transform.rotation);
	}

	[Fact]
	public void nameKeepsSixteenCharactersAndIgnoresEmptyOrCancelled ()
	{
		Game.start (RuntimePlatform.Android);
		Game.run ("click enterText");
		// The name is cut to 16 characters: "Spin Doctor From Mars" keeps "Spin Doctor From"
		// (4+1+6+1+4).
		Assert.Contains ("button_name/Text: Spin Doctor From\n", Game.run ("type Spin Doctor From Mars"));
		Assert.Equal ("Spin Doctor From", PlayerPrefs.GetString ("fs_myname", ""));
		Game.run ("click enterText");
		// An empty entry and a cancelled keyboard both keep the saved name.
		Assert.Contains ("button_name/Text: Spin Doctor From\n", Game.run ("type"));
		Game.run ("click enterText");
		Assert.Contains ("button_name/Text: Spin Doctor From\n", Game.run ("cancel"));
		Assert.Contains ("no keyboard is open", Game.run ("type Bob"));
	}

	[Fact]
	public void soundMutesAndUnmutesAndIsSaved ()
	{
		Game.start (RuntimePlatform.Android);
		string s = Game.run ("click audioMute");
		Assert.Contains ("button_sound: icons_5", s);
		Assert.Equal (1, PlayerPrefs.GetInt ("fs_prefs_mute", 0));
		Game.run ("click startTrain");
		Assert.Contains ("sounds (muted): audio_01, music audio_loop2", Game.run ("click exitGameTrain"));
		s = Game.run ("click audioMute");
		Assert.Contains ("button_sound: icons_4", s);
		Assert.Contains ("sounds: audio_01", s);
	}

	[Fact]
	public void onlineConnectsJoinsListsPlayersAndStartsAtFour ()
	{
		Game.start (RuntimePlatform.Android);
		// A second click while connecting must not join twice, so the room still holds one player.
		Assert.Contains ("text_loading: Connecting...", Game.run ("click startGame"));
		Game.run ("click startGame");
		string s = Game.run ("wait 1.1");
		Assert.Equal (1, PhotonNetwork.room.PlayerCount);
		Assert.Contains ("text_loading: Waiting for other players...", s);
		Assert.Contains ("text_region: eu", s);
		Assert.Contains ("/menu_canvas/button_cancel\n", s);
		Assert.DoesNotContain ("button_multiplayer", s);
		Game.run ("join Alice");
		s = Game.run ("wait 1");
		// The own name is lime and the others are yellow, in join order.
		Assert.Contains ("text_plist: [<color=lime>" + PlayerPrefs.GetString ("fs_myname", "") + "</color>][<color=yellow>Alice</color>]", s);
		Assert.Contains ("/menu_canvas/button_start\n", s);
		// A fourth player starts the match on its own, with no click from the master.
		Game.run ("join Bob");
		Game.run ("join Carl");
		Assert.Contains ("== game_main", Game.run ("wait 1"));
	}

	[Fact]
	public void joiningAWaitingRoomWaitsForItsMasterAndRenumbersTheSeat ()
	{
		Game.start (RuntimePlatform.Android);
		// Alice and Bob are in the room first, so this player is not master and takes seat 3; when
		// Alice leaves, the seat moves down to 2.
		Game.run ("join Alice");
		Game.run ("join Bob");
		Game.run ("click startGame");
		Assert.Contains ("text_loading: Waiting for master start...", Game.run ("wait 1.1"));
		Assert.Equal (3, MenuNet.playerNO);
		Game.run ("leave Alice");
		Assert.Equal (2, MenuNet.playerNO);
	}

	[Fact]
	public void cancelDisconnectsAndRestoresTheMenu ()
	{
		Game.start (RuntimePlatform.Android);
		Game.run ("click startGame");
		Game.run ("wait 1.1");
		string s = Game.run ("click startGameCancel");
		Assert.False (PhotonNetwork.connected);
		Assert.Contains ("sounds: audio_03", s);
		Assert.Contains ("/menu_canvas/button_multiplayer\n", s);
		Assert.DoesNotContain ("button_cancel", s);
		Assert.DoesNotContain ("text_loading", s);
		Assert.DoesNotContain ("text_plist", s);
	}

	[Fact]
	public void masterStartClosesTheRoomAndLoadsTheGame ()
	{
		Game.start (RuntimePlatform.Android);
		Game.run ("click startGame");
		Game.run ("wait 1.1");
		Game.run ("join Alice");
		Assert.Contains ("== game_main", Game.run ("click startGameStart"));
		// The master closes the room on start, so nobody can join mid-match.
		Assert.False (PhotonNetwork.room.IsOpen);
	}

	[Fact]
	public void failedConnectionShowsItsCause ()
	{
		Game.start (RuntimePlatform.Android);
		Game.run ("network off");
		Assert.Contains ("text_loading: Connect failed! ExceptionOnConnect", Game.run ("click startGame"));
	}

	[Fact]
	public void trainingDisconnectsAndLoadsTheTrainingScene ()
	{
		Game.start (RuntimePlatform.Android);
		Game.run ("click startGame");
		Game.run ("wait 1.1");
		// Training also leaves an open online connection.
		Assert.Contains ("== game_train", Game.run ("click startTrain"));
		Assert.False (PhotonNetwork.connected);
	}

	[Fact]
	public void rateRankAndShareLeaveTheApp ()
	{
		Game.start (RuntimePlatform.Android);
		Assert.Contains ("Open URL: market://details?id=com.pelvolia.SpinnerSumo", Game.run ("click rate"));
		Assert.Contains ("Google Play Games: leaderboards shown", Game.run ("click rank"));
		// The screenshot file is written a frame later, so the wait's output is checked together
		// with the click's.
		string s = Game.run ("click share") + Game.run ("wait 0.5");
		Assert.Contains ("Screenshot saved", s);
		Assert.True (File.Exists (Application.persistentDataPath + "/Screenshot.png"));
		Assert.Contains ("startActivity(android.content.Intent.setAction(android.content.Intent.ACTION_SEND)", s);
		Assert.Contains ("EXTRA_STREAM, android.net.Uri.parse(file://" + Application.persistentDataPath + "/Screenshot.png)", s);
		Assert.Contains ("EXTRA_TEXT, Fidget Spinner Sumo - 3D Online Fight!!!", s);
		Assert.Contains ("EXTRA_SUBJECT, Fidget Spinner Sumo).setType(image/jpeg))", s);
	}
}
