/*
 * Sets up practice: shows or hides the help panel as showHelp says, puts one spinner under
 * player_group for the camera to follow, and drops one to six blocks within 2 units of the centre.
 */
using UnityEngine;

public class TrainSpawner : MonoBehaviour
{
	public static bool showHelp = true;

	void Start ()
	{
		GameObject.Find ("/fs_canvas").transform.Find ("panel_help").gameObject.SetActive (showHelp);

		GameObject spinner = Instantiate (Resources.Load ("spinner_1"), new Vector3 (0f, 0.88f, -0.66f), Quaternion.Euler (90f, 0f, 0f)) as GameObject;
		spinner.transform.parent = GameObject.Find ("/player_group").transform;
		Camera.main.GetComponent <CameraFollow> ().mainObj = spinner;

		for (int i = Random.Range (0, 6); i >= 0; i--) {
			Vector2 ran = Random.insideUnitCircle * 2.0f;
			Instantiate (Resources.Load ("block"), new Vector3 (ran.x, 1.0f, ran.y), Quaternion.identity);
		}
	}
}
