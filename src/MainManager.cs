/*
 * Sets up a networked match when the scene starts. The master client spawns random scene objects,
 * and each client rotates its player group by player number and spawns its own spinner. Losing the
 * connection returns to the menu. showBoard reveals the win panel after two seconds and handles
 * the ad counter, and rpcRestart reloads the main level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class MainManager : Photon.PunBehaviour
{
	public GameObject playerGroup;

	void Start ()
	{
		if (PhotonNetwork.connected) {
			if (PhotonNetwork.isMasterClient) {
				// Integer Random.Range excludes 6, so i starts between 0 and 5 and the loop spawns
				// one to six objects within radius 2 of the center.
				for (int i = Random.Range (0, 6); i >= 0; i--) {
					Vector2 ran = Random.insideUnitCircle * 2.0f;
					PhotonNetwork.InstantiateSceneObject (getRandomObj (), new Vector3 (ran.x, 1.0f, ran.y), Quaternion.identity, 0, new object[] {Random.Range (0.1f, 0.4f), Random.Range (0f, 360f)});
				}
			}

			// Player 1 keeps the default rotation, 2 turns half around, and 3 and 4 turn a quarter
			// each way.
			if (MenuNet.playerNO == 2) {
				playerGroup.transform.rotation = Quaternion.Euler (0f, 180f, 0f);
			} else if (MenuNet.playerNO == 3) {
				playerGroup.transform.rotation = Quaternion.Euler (0f, -90f, 0f);
			} else if (MenuNet.playerNO == 4) {
				playerGroup.transform.rotation = Quaternion.Euler (0f, 90f, 0f);
			}
			
			// A player number of 0 or less spawns no spinner; the data carries the player number
			// and a random int from 0 to 4.
			if (MenuNet.playerNO > 0) {
				PhotonNetwork.Instantiate ("spinner_1", new Vector3 (0f, 0.88f, -0.66f), Quaternion.Euler (90f, 0f, 0f), 0, new object[] {MenuNet.playerNO, Random.Range (0, 5)});
			}
		}
	}
	
	void Update ()
	{
	}
	
	public override void OnLeftRoom ()
	{
	}
	
	public override void OnDisconnectedFromPhoton ()
	{
		SceneManager.LoadScene ("game_menu");
	}
	
	private string getRandomObj ()
	{
		// Range 0 to 2 plus one gives 1 to 3, so the default case is never reached.
		switch (Random.Range (0, 3) + 1) {
		case 1:
			return "sobj_cube";
		case 2:
			return "sobj_cylinder";
		case 3:
			return "sobj_sphere";
		default:
			return "sobj_cube";
		}
	}
	
	public void showBoard ()
	{
		StartCoroutine (showBoardEnum ());
	}
	
	IEnumerator showBoardEnum ()
	{
		yield return new WaitForSeconds (2.0f);

		if (GameObject.Find ("/fs_canvas")) {
			Transform panel = GameObject.Find ("/fs_canvas").transform.Find ("panel_win");
			panel.gameObject.SetActive (true);
		}

		if (PlayerPrefs.GetInt ("fs_prefs_adcount", 1) % CameraFollow.AD_INST_COUNT == 0) {
			MenuButtonClick.showAdInterstitial();
		}

		// The counter rises after each board, so the next modulo test here and in
		// CameraFollow.Start sees the new value.
		PlayerPrefs.SetInt ("fs_prefs_adcount", PlayerPrefs.GetInt ("fs_prefs_adcount", 1) + 1);
	}
	
	// RPC /////////////////////////////////////////////////////////////////
	
	[PunRPC]
	private void rpcRestart ()
	{
		PhotonNetwork.LoadLevel ("game_main");
	}
}
