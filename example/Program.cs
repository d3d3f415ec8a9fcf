// The start: plays Unity's part for the game's scripts. It builds the scenes' and prefabs' objects, runs the frames at 60 a
// second, turns each command read from standard input into the player's taps, clicks and keys or the other players' moves,
// and prints what the screen then shows.
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class Game
{
	const string help = "commands: click METHOD | type TEXT | cancel | touch X1 Y1 X2 Y2 [X3 Y3 X4 Y4] | mouse X Y | scroll D | wait SECONDS\n"
		+ "  join NAME | leave NAME | start NAME | push NAME X Z | fall NAME | network on|off | move PATH|N|me X Y Z | hit PATH PATH\n";
	/// <summary>
	/// The start point of each other player's spinner, stored in others and used as its spawn;
	/// TrainSpawner puts its own spinner at the same point.
	/// </summary>
	static Vector3 seatSpawn = new Vector3 (0f, 0.88f, -0.66f);
	// each other player's spinner, where it is in that player's own seat view
	static Dictionary<string, Vector3> others = new Dictionary<string, Vector3> ();
	// the objects on the arena, numbered as the screen lists them
	static List<GameObject> listed = new List<GameObject> ();

	/// <summary>
	/// A first argument of desktop runs as the Linux player, and anything else, or none, runs as
	/// Android. Commands are then read line by line until standard input ends, and each is answered
	/// with its output.
	/// </summary>
	public static void Main (string[] args)
	{
		System.Console.Write (help + start (args.Length > 0 && args[0] == "desktop" ? RuntimePlatform.LinuxPlayer : RuntimePlatform.Android));
		for (string line; (line = System.Console.ReadLine ()) != null;) {
			System.Console.Write (run (line));
		}
	}

	/// <summary>
	/// Clears the host, the network and the other players' positions first, so a second call starts
	/// a fresh game. Scenes and prefabs are registered as builders before the menu loads. The 12
	/// frames (0.2 seconds) are longer than the network's default 0.1-second latency.
	/// </summary>
	public static string start (RuntimePlatform platform)
	{
		UnityHost.reset ();
		PhotonNetwork.reset ();
		others.Clear ();
		Application.platform = platform;
		UnityHost.registerScene ("game_menu", menu);
		UnityHost.registerScene ("game_main", main);
		UnityHost.registerScene ("game_train", train);
		UnityHost.registerPrefab ("spinner_1", spinner);
		UnityHost.registerPrefab ("sobj_cube", sobj ("Untagged"));
		UnityHost.registerPrefab ("sobj_cylinder", sobj ("FS_CO_CYLI"));
		UnityHost.registerPrefab ("sobj_sphere", sobj ("Untagged"));
		UnityHost.registerPrefab ("block", g => {
			g.AddComponent<Rigidbody> ();
			g.AddComponent<BlockUpdate> ();
		});
		SceneManager.LoadScene ("game_menu");
		frames (12);
		return screen ();
	}

	/// <summary>
	/// Only errors from bad input are caught: a number that won't parse, a missing argument, an
	/// unknown player or path, or an exception inside a clicked method, which arrives wrapped, so
	/// its inner message is shown. No screen is printed then, though steps done before the failure
	/// stay done; any other exception ends the program.
	/// </summary>
	public static string run (string line)
	{
		try {
			return command (line.Split (' ', System.StringSplitOptions.RemoveEmptyEntries), line) + screen ();
		} catch (System.Exception e) when (e is System.FormatException || e is System.IndexOutOfRangeException || e is KeyNotFoundException || e is TargetInvocationException) {
			return "can't do that: " + (e.InnerException ?? e).Message + "\n" + help;
		}
	}

	/// <summary>
	/// Commands that break out of the switch run 12 more frames so the game can react, then return
	/// the note. Touch and wait return at once after their own frames, a missing keyboard returns
	/// its message, and an empty or unknown command returns help without running any frame.
	/// </summary>
	static string command (string[] a, string line)
	{
		string note = "";
		switch (a.Length > 0 ? a[0] : "") {
		case "click":
			MethodInfo method = null;
			foreach (MonoBehaviour m in UnityHost.behaviours ()) {
				// Only public, parameterless methods declared on the behaviour's own class match,
				// not inherited ones. Behaviours are tried in the host's order and only the first
				// match is invoked.
				method = m.GetType ().GetMethod (a[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, new System.Type[0]);
				if (method != null) {
					method.Invoke (m, null);
					break;
				}
			}
			note = method == null ? "no button here does " + a[1] + "\n" : "";
			break;
		case "type":
		case "cancel":
			TouchScreenKeyboard keyboard = TouchScreenKeyboard.current;
			if (keyboard == null || keyboard.done || keyboard.wasCanceled) {
				return "no keyboard is open\n";
			}
			if (a[0] == "type") {
				// The text is cut from the raw line, not the split words, so runs of spaces inside
				// it survive: "type  Ann   Lee " trims to "type  Ann   Lee", loses its first four
				// letters and trims again to "Ann   Lee". A bare "type" gives empty text.
				keyboard.text = line.Trim ().Substring (4).Trim ();
			}
			// Exactly one of done and wasCanceled ends up true, so later type or cancel commands
			// find no open keyboard.
			keyboard.done = a[0] == "type";
			keyboard.wasCanceled = !keyboard.done;
			break;
		case "touch":
			// Fingers are down for one frame at the first points, up for the next frame at the
			// second points, then lifted. "touch 10 20 30 40" gives one finger, nine words give
			// two, and fewer than four words give no finger.
			Input.touches = touches (a, 1, TouchPhase.Began);
			frames (1);
			Input.touches = touches (a, 3, TouchPhase.Ended);
			frames (1);
			Input.touches = new Touch[0];
			return "";
		case "mouse":
			// The button is down for exactly one frame and up again for the 12 that follow.
			Input.mousePosition = new Vector3 (float.Parse (a[1]), float.Parse (a[2]), 0f);
			Input.mouseButton = true;
			frames (1);
			Input.mouseButton = false;
			break;
		case "scroll":
			// The wheel moves for one frame only, so scripts see D once.
			Input.scrollWheel = float.Parse (a[1]);
			frames (1);
			Input.scrollWheel = 0f;
			break;
		case "wait":
			// Seconds become frames at 60 a second, truncated: "wait 0.5" runs 30 frames, while
			// "wait 0.01" or a negative time runs none.
			frames ((int)(float.Parse (a[1]) * 60));
			return "";
		case "join":
			PhotonNetwork.otherJoin (a[1]);
			break;
		case "leave":
			PhotonNetwork.otherLeave (other (a[1]));
			break;
		case "start":
			// Only the room's first player can start; this client then loads game_main.
			note = PhotonNetwork.otherStart (other (a[1])) ? "" : a[1] + " is not the master of your room\n";
			break;
		case "push":
			// The stream carries the force on the floor plane, a zero, and that player's spinner
			// position kept in others.
			send (a[1], new Vector3 (float.Parse (a[2]), 0f, float.Parse (a[3])));
			break;
		case "fall":
			// The kept position drops to a height of -2, below the -1 at which SpinnerUpdate
			// counts a spinner as fallen, and a zero push sends it on. A name whose spinner was
			// never put in has no entry and fails.
			others[a[1]] = new Vector3 (others[a[1]].x, -2f, others[a[1]].z);
			send (a[1], Vector3.zero);
			break;
		case "network":
			// Any word but on makes the server unreachable, which only the next connection attempt
			// checks.
			PhotonNetwork.reachable = a[1] == "on";
			break;
		case "move":
			target (a[1]).transform.position = new Vector3 (float.Parse (a[2]), float.Parse (a[3]), float.Parse (a[4]));
			break;
		case "hit":
			GameObject first = target (a[1]), second = target (a[2]);
			// Each side gets the other in its Collision, as a real contact reaches both.
			first.SendMessage ("OnCollisionEnter", new Collision (second));
			second.SendMessage ("OnCollisionEnter", new Collision (first));
			break;
		default:
			return help;
		}
		frames (12);
		return note;
	}

	/// <summary>
	/// Each step updates the scene first and then serves the network, so answers due by this
	/// frame's time are handled after the scripts' Update.
	/// </summary>
	static void frames (int count)
	{
		for (int i = 0; i < count; i++) {
			UnityHost.frame ();
			PhotonNetwork.service ();
		}
	}

	// one finger, or two: down at the first point, up at the second
	static Touch[] touches (string[] a, int at, TouchPhase phase)
	{
		Touch[] fingers = new Touch[a.Length / 4];
		for (int i = 0; i < fingers.Length; i++) {
			// Finger i reads words at+4i and at+4i+1: with at 1 the first finger begins at words 1
			// and 2, and with at 3 it ends at words 3 and 4.
			fingers[i] = new Touch { position = new Vector2 (float.Parse (a[at + i * 4]), float.Parse (a[at + i * 4 + 1])), phase = phase };
		}
		return fingers;
	}

	static PhotonPlayer other (string name)
	{
		PhotonPlayer p = PhotonNetwork.other (name);
		// A name in no room gives a KeyNotFoundException, which run reports.
		return p ?? throw new KeyNotFoundException (name + " is not playing");
	}

	static void send (string name, Vector3 force)
	{
		PhotonNetwork.otherSend (other (name), force, 0f, others[name]);
	}

	static GameObject target (string path)
	{
		// "me" is the object the camera follows, and a number from 1 to the length of the last
		// screen's list picks that [n] entry. Anything else, 0 included, is looked up with
		// GameObject.Find, and a missing CameraFollow or a failed lookup counts as nothing found.
		GameObject g = path == "me" ? Camera.main.GetComponent<CameraFollow> ()?.mainObj : int.TryParse (path, out int n) && n > 0 && n <= listed.Count ? listed[n - 1] : GameObject.Find (path);
		return g ? g : throw new KeyNotFoundException ("nothing is at " + path);
	}

	static string screen ()
	{
		// Each screen shows only what happened since the last: log lines and played sounds are
		// printed and then cleared, and the numbered list is rebuilt from scratch.
		StringBuilder s = new StringBuilder ("== " + UnityHost.scene + "\n");
		foreach (string line in Debug.logged) {
			s.Append (line + "\n");
		}
		Debug.logged.Clear ();
		// Sounds appear only while an AudioFX with an AudioSource exists; muted sounds are still
		// listed, marked as muted.
		AudioSource audio = AudioFX.Instance ? AudioFX.Instance.GetComponent<AudioSource> () : null;
		if (audio && audio.played.Count > 0) {
			s.Append ("sounds" + (audio.mute ? " (muted): " : ": ") + string.Join (", ", audio.played) + "\n");
			audio.played.Clear ();
		}
		listed.Clear ();
		foreach (GameObject g in UnityHost.roots ()) {
			show (s, g.transform, "");
		}
		if (GUI.label != null) {
			s.Append ("corner: " + GUI.label + "\n");
		}
		return s.ToString ();
	}

	static void show (StringBuilder s, Transform t, string path)
	{
		// An inactive object is left out together with all its children.
		if (!t.gameObject.activeSelf) {
			return;
		}
		path += "/" + t.gameObject.name;
		Text text = t.GetComponent<Text> ();
		Image image = t.GetComponent<Image> ();
		Rigidbody body = t.GetComponent<Rigidbody> ();
		// An object with a Rigidbody gets the next number and a single line, and its children are
		// not walked. A spinner's name label therefore shows only inside the quotes, and a spin of
		// 123.6 prints as 124.
		if (body) {
			listed.Add (t.gameObject);
			SpinnerUpdate spinner = t.GetComponent<SpinnerUpdate> ();
			s.Append ("[" + listed.Count + "] " + path + (spinner ? " '" + spinner.labelName.text + "' spin " + spinner.RotateSpeed.ToString ("0") : "")
				+ " at " + t.position + " velocity " + body.velocity + "\n");
			PhotonView view = t.GetComponent<PhotonView> ();
			if (view) {
				foreach (object[] sent in view.sent) {
					// Only nonzero first values count as pushes, yet every sent record is cleared,
					// so each screen lists only the pushes since the last.
					if ((Vector3)sent[0] != Vector3.zero) s.Append ("    sent push " + sent[0] + "\n");
				}
				view.sent.Clear ();
			}
			return;
		}
		if (text) {
			// The colour is printed only when it is not white.
			s.Append (path + ": " + text.text + (text.color.Equals (Color.white) ? "" : " in " + text.color) + "\n");
		} else if (image) {
			s.Append (path + ": " + image.sprite.name + "\n");
		} else if (t.GetComponent<Camera> ()) {
			s.Append (path + " at " + t.position + "\n");
		} else if (path.Contains ("canvas/")) {
			s.Append (path + "\n");
		}
		foreach (Transform child in t) {
			show (s, child, path);
		}
	}

	static GameObject obj (string name, GameObject parent = null, bool active = true)
	{
		GameObject g = new GameObject (name);
		// A null parent leaves a root object; the parent is set before the active state.
		if (parent) g.transform.parent = parent.transform;
		g.SetActive (active);
		return g;
	}

	static Text text (string name, GameObject parent, string value = "", bool active = true)
	{
		Text t = obj (name, parent, active).AddComponent<Text> ();
		t.text = value;
		return t;
	}

	static GameObject camera ()
	{
		GameObject cam = obj ("Main Camera");
		// The MainCamera tag is what lets Camera.main find this object.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera> ();
		return cam;
	}

	static void menu ()
	{
		GameObject fx = obj ("AudioFX");
		fx.AddComponent<AudioSource> ();
		fx.AddComponent<AudioFX> ();
		GameObject cam = camera ();
		cam.AddComponent<MenuNet> ();
		cam.AddComponent<MenuButtonClick> ();
		GameObject canvas = obj ("menu_canvas");
		text ("Text", obj ("button_name", canvas));
		obj ("button_sound", canvas).AddComponent<Image> ();
		obj ("button_multiplayer", canvas);
		// Cancel, start and the loading and player-list texts start hidden.
		obj ("button_cancel", canvas, false);
		obj ("button_start", canvas, false);
		text ("text_loading", canvas, "", false);
		text ("text_plist", canvas, "", false);
		text ("text_region", canvas);
		obj ("menu_spinner").AddComponent<MenuSpinnerUpdate> ();
	}

	// what game_main and game_train share: the camera, the arena's group, and the canvas with its labels and buttons
	static GameObject arena ()
	{
		GameObject cam = camera ();
		GameObject canvas = obj ("fs_canvas");
		CameraFollow follow = cam.AddComponent<CameraFollow> ();
		follow.labelCountdown = text ("label_countdown", canvas, "3");
		follow.labelScore = text ("label_score", canvas);
		cam.AddComponent<FPSDisplay> ();
		canvas.AddComponent<MainButtonClick> ();
		obj ("player_group");
		return canvas;
	}

	static void main ()
	{
		// arena () runs first, as an argument, so player_group exists when MainManager's
		// playerGroup is looked up below. The win panel with its RESTART button starts hidden
		// under fs_canvas.
		text ("Text", obj ("button_restart", obj ("panel_win", arena (), false)), "RESTART");
		GameObject manager = obj ("GameManager");
		manager.AddComponent<PhotonView> ();
		manager.AddComponent<MainManager> ().playerGroup = GameObject.Find ("/player_group");
		obj ("other_players").AddComponent<OtherPlayers> ();
	}

	static void train ()
	{
		obj ("panel_help", arena ());
		obj ("TrainSpawner").AddComponent<TrainSpawner> ();
	}

	static void spinner (GameObject g)
	{
		g.tag = "FS_SP1";
		g.AddComponent<Rigidbody> ();
		Material[] slots = new Material[5];
		for (int i = 0; i < slots.Length; i++) {
			slots[i] = new Material ("Default");
		}
		g.AddComponent<MeshRenderer> ().materials = slots;
		// The view is made first and handed to SpinnerControls, and SpinnerNet is given the update
		// and controls it works with.
		PhotonView view = g.AddComponent<PhotonView> ();
		SpinnerUpdate update = g.AddComponent<SpinnerUpdate> ();
		update.labelName = text ("label_name", g);
		SpinnerControls controls = g.AddComponent<SpinnerControls> ();
		controls.photonView = view;
		SpinnerNet net = g.AddComponent<SpinnerNet> ();
		net.spinnerUpdate = update;
		net.spinnerControls = controls;
	}

	static System.Action<GameObject> sobj (string tag)
	{
		// Each call returns a new builder that gives its objects this tag, a body, one Default
		// material, a view and SobjNet.
		return g => {
			g.tag = tag;
			g.AddComponent<Rigidbody> ();
			g.AddComponent<MeshRenderer> ().materials = new Material[] { new Material ("Default") };
			g.AddComponent<PhotonView> ();
			g.AddComponent<SobjNet> ();
		};
	}

	// the other players' clients: when game_main has started, each puts its spinner in, as its MainManager would
	class OtherPlayers : MonoBehaviour
	{
		void Start ()
		{
			PhotonPlayer[] players = PhotonNetwork.playerList;
			for (int i = 0; i < players.Length; i++) {
				// Seat numbers follow the player list from 1, so the player in second place gets 2
				// even though this client's own place is skipped. The second datum is 0 to 4,
				// because Random.Range with ints excludes the top.
				if (players[i] != PhotonNetwork.player) {
					others[players[i].NickName] = seatSpawn;
					PhotonNetwork.instantiateFor (players[i], "spinner_1", seatSpawn, Quaternion.Euler (90f, 0f, 0f), new object[] { i + 1, Random.Range (0, 5) });
				}
			}
		}
	}
}
