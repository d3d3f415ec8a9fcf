/*
 * Sets up a networked physics object from its instantiation data (size, colour, parent, mass) and
 * remembers the last FS_SP1-tagged object that hit it. When it first drops below -0.1, the client
 * owning that last hitter plays a sound and gains 2 points. Below -2 the master client destroys
 * it.
 */
using UnityEngine;


public class SobjNet : Photon.PunBehaviour {

	/// <summary>
	/// Latched true on the first drop below -0.1, so the fall effect runs at most once.
	/// </summary>
	bool playedFD;
	GameObject lastCollObj;

	// Use this for initialization
	void Start () {
		playedFD = false;
		lastCollObj = null;
	}
	
	// Update is called once per frame
	void Update () {
		if (transform.position.y < -0.1f && !playedFD) {
			if (lastCollObj && lastCollObj.GetComponent<PhotonView>().isMine) {
				AudioFX.playFallDown();
				Camera.main.GetComponent<CameraFollow>().addScore(2);
			}
			playedFD = true;
		}
		
		// Only the master client issues the network destroy.
		if (transform.position.y < -2 && PhotonNetwork.isMasterClient) {
			PhotonNetwork.Destroy(gameObject);
		}
	}
	
	public override void OnPhotonInstantiate(PhotonMessageInfo info) {
		// Index 0 is the scale and index 1 is the hue, both cast to float.
		float scale = (float)photonView.instantiationData[0];
		float hue = (float)photonView.instantiationData[1];
		
		// asset scale
		if (gameObject.tag == "FS_CO_CYLI") {
			transform.localScale = new Vector3(0.22f, scale, 0.22f);
		} else {
			transform.localScale = new Vector3(scale, scale, scale);
		}
		
		// material color
		Color newColor = ColorHSV.GetRandomColor(hue, 0.8392157f, 0.8f);
		MeshRenderer mRender = gameObject.GetComponent<MeshRenderer>();
		mRender.material.color = newColor;
	
		// object parent
		transform.parent = GameObject.Find ("/player_group").transform;
		
		// object mass
		GetComponent<Rigidbody>().mass = 1f + scale * 2f;
	}
	
	void OnCollisionEnter (Collision col) {
		if (col.gameObject.tag == "FS_SP1") {
			lastCollObj = col.gameObject;
		}
	}
}
