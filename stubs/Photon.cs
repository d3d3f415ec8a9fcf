// Stand-in for Photon PUN classic and Photon's game server: one game server in this process, for this one client. Its answers
// come after a network's latency, in PhotonNetwork.service, which the host calls each frame. The host also plays the other players (the members in
// lowerCamelCase): they join and leave, start the game as master, put their objects in and send their streams.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object> { }
}

namespace Photon
{
	public class PunBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView> (); } }
		public virtual void OnConnectedToMaster () { }
		public virtual void OnFailedToConnectToPhoton (DisconnectCause cause) { }
		public virtual void OnPhotonRandomJoinFailed (object[] codeAndMsg) { }
		public virtual void OnJoinedRoom () { }
		public virtual void OnPhotonPlayerConnected (PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected (PhotonPlayer otherPlayer) { }
		public virtual void OnLeftRoom () { }
		public virtual void OnDisconnectedFromPhoton () { }
		public virtual void OnPhotonInstantiate (PhotonMessageInfo info) { }
	}
}

public enum DisconnectCause { ExceptionOnConnect }

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }

public enum PhotonTargets { All }

public enum CloudRegionCode { eu, us, asia, jp }

public class PunRPC : System.Attribute { }

public interface IPunObservable
{
	void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info);
}

public class PhotonPlayer
{
	public int ID = -1;
	public string NickName;
}

public class PhotonMessageInfo
{
	public PhotonPlayer sender;
}

public class PhotonStream
{
	internal List<object> data = new List<object> ();
	int read;
	public bool isWriting;
	public void SendNext (object obj) { data.Add (obj); }
	public object ReceiveNext () { return data[read++]; }
}

public class RoomOptions
{
	public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
	public byte MaxPlayers;
	public bool IsOpen;
}

public class Room
{
	internal List<PhotonPlayer> players = new List<PhotonPlayer> ();
	public bool IsOpen = true;
	public byte MaxPlayers = 4;
	public int PlayerCount { get { return players.Count; } }
	/// <summary>
	/// A MaxPlayers of 0 leaves no space here, unlike Photon, where 0 means no limit.
	/// </summary>
	internal bool hasSpace { get { return IsOpen && PlayerCount < MaxPlayers; } }
}

public class PhotonView : Component
{
	public PhotonPlayer owner;
	/// <summary>
	/// isMine is a field set once at instantiation, whereas PUN works it out from the owner and the
	/// master client each time it is read.
	/// </summary>
	public bool isMine;
	public object[] instantiationData;
	public List<object[]> sent = new List<object[]> ();

	// an RPC to All runs here at once; the other clients are the host's
	public void RPC (string methodName, PhotonTargets target, params object[] parameters) { gameObject.send (methodName, parameters); }
}

public static class PhotonNetwork
{
	public static bool reachable = true;
	public static CloudRegionCode region = CloudRegionCode.eu;
	static List<Room> rooms = new List<Room> ();
	public static float latency = 0.1f;
	static List<(float due, System.Action call)> pending = new List<(float, System.Action)> ();
	static List<GameObject> instantiated = new List<GameObject> ();
	static int lastID;

	public static PhotonLogLevel logLevel;
	public static bool autoJoinLobby, automaticallySyncScene, connected;
	public static Room room;
	public static PhotonPlayer player = new PhotonPlayer ();
	public static CloudRegionCode CloudRegion { get { return region; } }
	public static bool isMasterClient { get { return room != null && room.players[0] == player; } }
	public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray (); } }

	// callbacks reach every PunBehaviour in the scene
	static void callback (System.Action<Photon.PunBehaviour> call)
	{
		pending.Add ((Time.time + latency, () => {
			foreach (MonoBehaviour m in UnityHost.behaviours ()) if (m is Photon.PunBehaviour b && b) call (b);
		}));
	}

	public static bool ConnectUsingSettings (string gameVersion)
	{
		if (!reachable) {
			callback (b => b.OnFailedToConnectToPhoton (DisconnectCause.ExceptionOnConnect));
			return false;
		}
		pending.Add ((Time.time + latency, () => {
			connected = true;
			PlayerPrefs.SetString ("PUNCloudBestRegion", region.ToString ());
		}));
		callback (b => b.OnConnectedToMaster ());
		return true;
	}

	public static bool JoinRandomRoom () { return JoinRandomRoom (null, 0); }

	/// <summary>
	/// expectedCustomRoomProperties is ignored here, unlike Photon, which matches only rooms with
	/// those properties.
	/// </summary>
	public static bool JoinRandomRoom (ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		Room r = rooms.Find (o => o.hasSpace && (expectedMaxPlayers == 0 || o.MaxPlayers == expectedMaxPlayers));
		if (r == null) {
			callback (b => b.OnPhotonRandomJoinFailed (new object[] { (short)32760, "No match found" }));
		} else {
			enter (r);
		}
		return true;
	}

	/// <summary>
	/// roomName, typedLobby and the custom room properties are ignored here; Photon names the room
	/// and stores its properties.
	/// </summary>
	public static bool CreateRoom (string roomName, RoomOptions roomOptions, object typedLobby)
	{
		Room r = new Room { IsOpen = roomOptions.IsOpen, MaxPlayers = roomOptions.MaxPlayers };
		rooms.Add (r);
		enter (r);
		return true;
	}

	static void enter (Room r)
	{
		player.ID = ++lastID;
		r.players.Add (player);
		room = r;
		callback (b => b.OnJoinedRoom ());
	}

	public static void Disconnect ()
	{
		if (room != null) {
			leave (room, player);
			room = null;
			callback (b => b.OnLeftRoom ());
		}
		connected = false;
		callback (b => b.OnDisconnectedFromPhoton ());
	}

	static void leave (Room r, PhotonPlayer p)
	{
		r.players.Remove (p);
		if (r.PlayerCount == 0) rooms.Remove (r);
	}

	public static void LoadLevel (string levelName) { SceneManager.LoadScene (levelName); }

	/// <summary>
	/// group is ignored, and there is no room check, unlike PUN, which refuses to instantiate
	/// outside a room.
	/// </summary>
	public static GameObject Instantiate (string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		return instantiateFor (player, prefabName, position, rotation, data);
	}

	public static GameObject InstantiateSceneObject (string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		return instantiateFor (null, prefabName, position, rotation, data);
	}

	// owner null: a scene object, the master's
	public static GameObject instantiateFor (PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, object[] data)
	{
		GameObject g = (GameObject)Object.Instantiate (Resources.Load (prefabName), position, rotation);
		PhotonView view = g.GetComponent<PhotonView> ();
		view.owner = owner;
		view.isMine = owner == player || owner == null && isMasterClient;
		view.instantiationData = data;
		instantiated.Add (g);
		g.send ("OnPhotonInstantiate", new object[] { new PhotonMessageInfo { sender = owner ?? room.players[0] } });
		return g;
	}

	public static void Destroy (GameObject targetGo)
	{
		instantiated.Remove (targetGo);
		Object.Destroy (targetGo);
	}

	public static void DestroyAll ()
	{
		foreach (GameObject g in instantiated) Object.Destroy (g);
		instantiated.Clear ();
	}

	// each frame: the callbacks that came in, then every own view's stream is written and kept as sent
	public static void service ()
	{
		List<(float due, System.Action call)> now = pending.FindAll (p => p.due <= Time.time);
		pending.RemoveAll (p => p.due <= Time.time);
		foreach ((float due, System.Action call) p in now) p.call ();
		instantiated.RemoveAll (g => !g);
		foreach (GameObject g in instantiated) {
			PhotonView view = g.GetComponent<PhotonView> ();
			IPunObservable observed = g.GetComponent<IPunObservable> ();
			if (connected && view.isMine && observed != null) {
				PhotonStream stream = new PhotonStream { isWriting = true };
				observed.OnPhotonSerializeView (stream, new PhotonMessageInfo { sender = player });
				view.sent.Add (stream.data.ToArray ());
			}
		}
	}

	public static void reset ()
	{
		rooms.Clear ();
		pending.Clear ();
		instantiated.Clear ();
		room = null;
		connected = false;
		reachable = true;
		player = new PhotonPlayer ();
	}

	// the other players
	public static PhotonPlayer other (string name)
	{
		foreach (Room r in rooms) {
			PhotonPlayer p = r.players.Find (o => o != player && o.NickName == name);
			if (p != null) return p;
		}
		return null;
	}

	// into this client's room, or a waiting room of theirs when this client is in none or its room is full or closed
	public static void otherJoin (string name)
	{
		PhotonPlayer p = new PhotonPlayer { ID = ++lastID, NickName = name };
		Room r = room != null && room.hasSpace ? room : rooms.Find (o => o.hasSpace && o != room);
		if (r == null) rooms.Add (r = new Room ());
		r.players.Add (p);
		if (r == room) callback (b => b.OnPhotonPlayerConnected (p));
	}

	public static void otherLeave (PhotonPlayer p)
	{
		Room r = rooms.Find (o => o.players.Contains (p));
		leave (r, p);
		foreach (GameObject g in instantiated.ToArray ()) if (g.GetComponent<PhotonView> ().owner == p) Destroy (g);
		if (r == room) callback (b => b.OnPhotonPlayerDisconnected (p));
	}

	// the master's LoadLevel, synced to this client
	public static bool otherStart (PhotonPlayer p)
	{
		if (room == null || room.players[0] != p) return false;
		room.IsOpen = false;
		LoadLevel ("game_main");
		return true;
	}

	public static void otherSend (PhotonPlayer p, params object[] values)
	{
		foreach (GameObject g in instantiated.ToArray ()) {
			IPunObservable observed = g.GetComponent<IPunObservable> ();
			if (g.GetComponent<PhotonView> ().owner == p && observed != null)
				observed.OnPhotonSerializeView (new PhotonStream { data = new List<object> (values) }, new PhotonMessageInfo { sender = p });
		}
	}
}
