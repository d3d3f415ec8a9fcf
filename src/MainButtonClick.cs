/*
 * Handles the in-game buttons. Each plays a tap or cancel sound, then restarts a networked match,
 * disconnects, loads the menu scene, or hides the help panel and clears TrainSpawner.showHelp.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainButtonClick : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
	}

	public void restartGame ()
	{
		AudioFX.buttonTap ();

		if (PhotonNetwork.connected) {
			// Only the master client restarts: it destroys all networked objects and sends
			// rpcRestart to every client; other clients just relabel their button.
			if (PhotonNetwork.isMasterClient && PhotonNetwork.room.PlayerCount >= 1) {
				PhotonView photonV = GameObject.Find ("/GameManager").GetComponent <PhotonView> ();
				PhotonNetwork.DestroyAll ();
				photonV.RPC ("rpcRestart", PhotonTargets.All);
			} else {
				Transform panel = GameObject.Find ("/fs_canvas").transform.Find ("panel_win");
				panel.Find ("button_restart/Text").GetComponent <Text> ().text = "waiting...";
				panel.Find ("button_restart/Text").GetComponent <Text> ().color = Color.yellow;
			}
		}
	}

	public void exitGame ()
	{
		AudioFX.buttonTap ();

		if (PhotonNetwork.connected) {
			// The menu scene is loaded afterwards by MainManager.OnDisconnectedFromPhoton.
			PhotonNetwork.Disconnect ();
		}
	}

	public void exitGameTrain ()
	{
		AudioFX.buttonTap ();

		SceneManager.LoadScene ("game_menu");
	}

	public void closeHelp ()
	{
		AudioFX.buttonCancel ();
		
		Transform panel = GameObject.Find ("/fs_canvas").transform.Find ("panel_help");
		panel.gameObject.SetActive (false);
		TrainSpawner.showHelp = false;
	}
}
