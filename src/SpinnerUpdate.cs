/*
 * Turns the spinner each frame by its speed, which friction wears toward zero by 60 per second,
 * and eases another player's spinner toward its received position, turned into this client's seat
 * view. It acts once when the spinner drops below a height of -1: it plays the fall sound, and the
 * owner's client shows the board. In a started, connected game it also acts once when this is the
 * last spinner on the arena: it plays the win, reports the stored score and wins, and shows the
 * board.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinnerUpdate : MonoBehaviour {

	public int currentPlayerNO = 0;
	public Vector3 RotateDirect = Vector3.forward;
	public float RotateSpeed = 0f;
	public Vector3 NetPosition = Vector3.zero;
	public Text labelName;

	private float spinFriction = 60f;
	private float netFollowSpeed = 10f;
	// the seats' views, as MainManager turns player_group for each seat
	private float[] seatAngles = {0f, 0f, 180f, -90f, 90f};
	private bool fallen = false;
	private bool won = false;
	private PhotonView photonView;

	public float rotateRemaining {
		get { return Mathf.Abs (RotateSpeed); }
	}

	void Start () {
		photonView = GetComponent<PhotonView> ();
	}

	void Update () {
		transform.Rotate (RotateDirect * RotateSpeed * Time.deltaTime);
		RotateSpeed = Mathf.MoveTowards (RotateSpeed, 0f, spinFriction * Time.deltaTime);

		bool isMine = !PhotonNetwork.connected || photonView.isMine;
		if (!isMine && NetPosition != Vector3.zero) {
			// The angle difference turns a position from the sender's seat view into this one. For
			// example, seat 1 (0°) seen from seat 2 (180°) is turned 180°, so (0, 0.88, -0.66)
			// becomes (0, 0.88, 0.66).
			Vector3 target = Quaternion.Euler (0f, seatAngles[MenuNet.playerNO] - seatAngles[currentPlayerNO], 0f) * NetPosition;
			transform.position = Vector3.Lerp (transform.position, target, netFollowSpeed * Time.deltaTime);
		}

		if (fallen || won) {
			return;
		}
		if (transform.position.y < -1) {
			fallen = true;
			AudioFX.playSpinnerFall ();
			if (isMine && PhotonNetwork.connected) {
				GameObject.Find ("/GameManager").GetComponent<MainManager> ().showBoard ();
			}
		} else if (isMine && PhotonNetwork.connected && CameraFollow.gameStart && lastOnArena ()) {
			won = true;
			Camera.main.GetComponent<CameraFollow> ().gameWin ();
			AudioFX.playGameWin ();
			MenuButtonClick.reportHighScore (PlayerPrefs.GetInt ("fs_prefs_score", 0), "fss_gc_hs");
			MenuButtonClick.reportHighScore (PlayerPrefs.GetInt ("fs_prefs_win", 0), "fss_gc_wins");
			GameObject.Find ("/GameManager").GetComponent<MainManager> ().showBoard ();
		}
	}

	private bool lastOnArena () {
		GameObject[] spinners = GameObject.FindGameObjectsWithTag ("FS_SP1");
		foreach (GameObject sp in spinners) {
			if (sp != gameObject && sp.transform.position.y > -1) {
				return false;
			}
		}
		// Other spinners at -1 or below count as gone; with no other spinner at all, nobody wins.
		return spinners.Length > 1;
	}

	public void showLabelName (int theID, string name) {
		currentPlayerNO = theID;
		labelName.text = name;
	}

	void OnCollisionEnter (Collision col) {
		if (col.gameObject.tag == "FS_SP1") {
			AudioFX.playSpinnerHit ();
		}
	}
}
