using UnityEngine;

public class MenuSpinnerUpdate : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		transform.Rotate (Vector3.back * 158 * Time.deltaTime);
	}
}
