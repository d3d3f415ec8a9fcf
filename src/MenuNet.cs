/*
 * Runs the menu's online matchmaking with Photon PUN. Awake configures the network client.
 * Connect, called from the UI, either joins a random room directly or connects first and lets
 * OnConnectedToMaster join; a failed join creates a new four-player room. Once in a room,
 * OnJoinedRoom records the local ID and seat number and starts waitPlayers, which refreshes the
 * player list every second and lets the master client start the match. The static playerNO and
 * playerID are shared with the spinner scripts, which use playerNO to orient other players'
 * spinners. A disconnect resets the menu widgets to their pre-connect state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuNet : Photon.PunBehaviour {
	/// <summary>
	/// Set by Connect and cleared on disconnect; OnConnectedToMaster joins a room only while it is
	/// true.
	/// </summary>
	public bool isConnecting;
	/// <summary>
	/// One-based seat of the local player, meaning its position among room members ordered by
	/// Photon player ID. It stays 0 outside a room.
	/// </summary>
	public static int playerNO;
	public static int playerID;
	/// <summary>
	/// Maps player ID to nickname, kept sorted by ID so that IndexOfKey gives the seat order. It is
	/// null outside a room, which makes the join and leave callbacks do nothing.
	/// </summary>
	private SortedList playerList = null;

	public static Sprite[] menuTextures;
	private Image uiSound = null;

	void Awake() {
		Application.targetFrameRate = 60;
		
		PhotonNetwork.logLevel = PhotonLogLevel.ErrorsOnly;
		
		// We do not join the lobby.
		PhotonNetwork.autoJoinLobby = false;

		// When AutomaticallySyncScene is enabled, the clients load the level the master client loads.
		PhotonNetwork.automaticallySyncScene = true;
		
		// Reseeds Unity's generator with a value drawn from its current state.
		UnityEngine.Random.InitState ( UnityEngine.Random.Range(1, 999999) );
		
		MenuButtonClick.loadAdBanner();
		MenuButtonClick.loadGooglePlay();
	}

	/// <summary>
	/// Passed to ConnectUsingSettings; PUN only matches clients that use the same version string.
	/// </summary>
	private string gameVersion = "100";

	public void Connect() {
		isConnecting = true;

		GameObject.Find ("/menu_canvas").transform.Find ("text_loading").gameObject.SetActive(true);
		GameObject.Find ("/menu_canvas").transform.Find ("text_loading").GetComponent<Text>().text = "Connecting...";
		
		// Check if we are already connected to the server.
		if (PhotonNetwork.connected) {
			// Joining a random room, if no free rooms, CreateRoom() will be called.
			PhotonNetwork.JoinRandomRoom ();
		} else {
			// We connect to the server, will call "OnConnectedToMaster" when successful.
			PhotonNetwork.ConnectUsingSettings(gameVersion);
		}
	}
	
	// Use this for initialization
	void Start () {
		// Start resets the static fields because static values survive scene loads.
		isConnecting = false;
		playerNO = 0;
		playerList = null;

		MenuButtonClick.showAdBanner(false);
	
		// All the textures
		if (menuTextures == null) {
			// Loaded once per run because the array is static; switchAudio reads indices 4 and 5
			// as the sound-on and sound-off icons.
			menuTextures = Resources.LoadAll<Sprite>("icons");
		}

		// Audio button
		uiSound = GameObject.Find ("/menu_canvas").transform.Find("button_sound").GetComponent<Image>();

		// Nickname
		string pname = PlayerPrefs.GetString("fs_myname", string.Empty);
		// On a first run, a generated name such as Player_4821 is stored so that OnJoinedRoom can
		// later read it back as the network nickname.
		if (pname.Length > 0) {
			GameObject.Find ("/menu_canvas/button_name/Text").GetComponent<Text>().text = pname;

		} else {
			string rname = "Player_" + UnityEngine.Random.Range(1, 99999);
			GameObject.Find ("/menu_canvas/button_name/Text").GetComponent<Text>().text = rname;
			PlayerPrefs.SetString("fs_myname", rname);
		}

		// Region
		GameObject.Find ("/menu_canvas").transform.Find ("text_region").GetComponent<Text>().text = PlayerPrefs.GetString("PUNCloudBestRegion", string.Empty);

		// Audio
		AudioFX.changeMenuLoop();
		// Must come after the lookups above, because switchAudio needs both menuTextures and
		// uiSound.
		switchAudio();
	}

	/// <summary>
	/// Applies the stored mute preference to the audio and to the button icon: 1 means muted, and
	/// any other value or a missing key means sound on. It does not change the preference itself.
	/// </summary>
	public void switchAudio() {
		Sprite spriteOn = menuTextures[4];
		Sprite spriteOff = menuTextures[5];

		if (PlayerPrefs.GetInt("fs_prefs_mute", 0) == 1) {
			AudioFX.mute(true);
			uiSound.sprite = spriteOff;
		} else {
			AudioFX.mute(false);
			uiSound.sprite = spriteOn;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public override void OnConnectedToMaster ()
	{
		if (isConnecting) {
			// Only matches rooms whose player limit is 4; when none exists,
			// OnPhotonRandomJoinFailed creates one.
			PhotonNetwork.JoinRandomRoom (null, 4);
		}
	}
	
	public override void OnPhotonRandomJoinFailed (object[] codeAndMsg)
	{
		// A null name lets the server generate one; the room carries the custom property gtype set
		// to 1 and holds up to four players.
		RoomOptions opt = new RoomOptions();
		opt.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable(){{"gtype", 1}};
		opt.MaxPlayers = 4;
		opt.IsOpen = true;
		PhotonNetwork.CreateRoom (null, opt, null);
	}
	
	/// <summary>
	/// Polls once a second for as long as this object lives. Each pass rebuilds the name list and,
	/// on the master client, updates the buttons and checks whether to start.
	/// </summary>
	private IEnumerator waitPlayers() {
		while (true) {
			yield return new WaitForSeconds (1);

			// playerName
			PhotonPlayer[] players = PhotonNetwork.playerList;
			string playerNames = string.Empty;
			for (int t=0; t<players.Length; t++) {
				// Rich-text tags tint the local player lime and others yellow, for example
				// [<color=lime>Player_12</color>][<color=yellow>Player_7</color>].
				playerNames += (players[t].ID == playerID)?"[<color=lime>":"[<color=yellow>";
				playerNames += players[t].NickName + "</color>]";
			}
			GameObject.Find ("/menu_canvas").transform.Find ("text_plist").GetComponent<Text>().text = playerNames;

			// button on/off
			if (PhotonNetwork.isMasterClient) {
				// With two or three players the master can start early through button_start; alone
				// it can only cancel.
				if (PhotonNetwork.room.PlayerCount >= 2) {
					GameObject.Find ("/menu_canvas").transform.Find ("button_multiplayer").gameObject.SetActive(false);
					GameObject.Find ("/menu_canvas").transform.Find ("button_cancel").gameObject.SetActive(false);
					GameObject.Find ("/menu_canvas").transform.Find ("button_start").gameObject.SetActive(true);
					
				} else {
					GameObject.Find ("/menu_canvas").transform.Find ("button_multiplayer").gameObject.SetActive(false);
					GameObject.Find ("/menu_canvas").transform.Find ("button_cancel").gameObject.SetActive(true);
					GameObject.Find ("/menu_canvas").transform.Find ("button_start").gameObject.SetActive(false);
				}
			}

			// start main game
			if (PhotonNetwork.isMasterClient && PhotonNetwork.room.PlayerCount >= 4) {
				PhotonNetwork.room.IsOpen = false;
				PhotonNetwork.LoadLevel ("game_main");
			}
		}
	}
	
	public override void OnJoinedRoom ()
	{
		// Rebuilt from scratch because the room may already hold earlier members.
		playerList = new SortedList();
		PhotonPlayer[] players = PhotonNetwork.playerList;
		for (int t=0; t<players.Length; t++) {
			playerList.Add (players[t].ID, players[t].NickName);
		}
		GameObject.Find ("/menu_canvas").transform.Find ("text_region").GetComponent<Text>().text = PhotonNetwork.CloudRegion.ToString();
		playerID = PhotonNetwork.player.ID;
		// The seat is the index of the own ID among the sorted IDs, plus one. For example, IDs 1,
		// 3, 5 with own ID 3 give playerNO 2.
		playerNO = playerList.IndexOfKey (playerID) + 1;
		PhotonNetwork.player.NickName = PlayerPrefs.GetString("fs_myname", "Player");
		
		if (PhotonNetwork.isMasterClient) {
			GameObject.Find ("/menu_canvas").transform.Find ("text_loading").GetComponent<Text>().text = "Waiting for other players...";
		} else {
			GameObject.Find ("/menu_canvas").transform.Find ("text_loading").GetComponent<Text>().text = "Waiting for master start...";
		}
		GameObject.Find ("/menu_canvas").transform.Find ("text_plist").gameObject.SetActive(true);
		GameObject.Find ("/menu_canvas").transform.Find ("button_multiplayer").gameObject.SetActive(false);
		GameObject.Find ("/menu_canvas").transform.Find ("button_cancel").gameObject.SetActive(true);
		GameObject.Find ("/menu_canvas").transform.Find ("button_start").gameObject.SetActive(false);

		StartCoroutine (waitPlayers());
	}
	
	public override void OnPhotonPlayerConnected (PhotonPlayer other)
	{
		if (playerList != null) {
			// SortedList.Add throws if the ID is already present. The seat is recomputed after
			// every change.
			playerList.Add (other.ID, other.NickName);
			playerNO = playerList.IndexOfKey (playerID) + 1;
		}
	}
	
	public override void OnPhotonPlayerDisconnected (PhotonPlayer other)
	{
		if (playerList != null) {
			playerList.Remove (other.ID);
			// After a departure, the seats behind it move up. With IDs 1, 3, 5 and own ID 5,
			// losing ID 1 changes playerNO from 3 to 2.
			playerNO = playerList.IndexOfKey (playerID) + 1;
		}
	}

	public override void OnLeftRoom ()
	{
	}

	/// <summary>
	/// Returns the menu to its pre-connect state and drops playerList, so join and leave callbacks
	/// are ignored until the next room.
	/// </summary>
	public override void OnDisconnectedFromPhoton ()
	{
		GameObject.Find ("/menu_canvas").transform.Find ("button_multiplayer").gameObject.SetActive(true);
		GameObject.Find ("/menu_canvas").transform.Find ("button_cancel").gameObject.SetActive(false);
		GameObject.Find ("/menu_canvas").transform.Find ("button_start").gameObject.SetActive(false);
		GameObject.Find ("/menu_canvas").transform.Find ("text_loading").gameObject.SetActive(false);
		GameObject.Find ("/menu_canvas").transform.Find ("text_plist").GetComponent<Text>().text = string.Empty;
		GameObject.Find ("/menu_canvas").transform.Find ("text_plist").gameObject.SetActive(false);
		isConnecting = false;
		playerList = null;
	}

	public override void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		GameObject.Find ("/menu_canvas").transform.Find ("text_loading").GetComponent<Text>().text = "Connect failed! " + cause.ToString();
	}
}
