/*
 * Sets up and synchronizes one networked spinner. When PUN instantiates it, the spawn data gives
 * the owner's seat number and cover choice. The owner's camera follows the spinner, while other
 * clients turn it about the world origin so each player sees the arena from their own seat; then
 * it is parented, labeled and painted. On every serialization tick the owner sends its pending
 * impulse, spin speed and position, which other clients pass into SpinnerControls and
 * SpinnerUpdate.
 */
using UnityEngine;

public class SpinnerNet : Photon.PunBehaviour, IPunObservable {
	public SpinnerUpdate spinnerUpdate;
	public SpinnerControls spinnerControls;
	
	/// <summary>
	/// Indexed by the cover value from the spawn data, so that value must be 0 to 4.
	/// </summary>
	private string[] coverMats = {"Materials/BlackPlastic", "Materials/CoverBlue", "Materials/CoverYellow", "Materials/CoverGreen", "Materials/CoverSmall"};
	
	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public override void OnPhotonInstantiate(PhotonMessageInfo info) {
		// Element 0 is the owner's seat (1 to 4) and element 1 is the cover index; both must be
		// boxed ints, or the casts throw.
		int theID = (int)photonView.instantiationData[0];
		int theCol = (int)photonView.instantiationData[1];
		if (photonView.isMine) {
			Camera.main.gameObject.GetComponent<CameraFollow>().mainObj = gameObject;
		} else {
			// One rotation per pair of local seat and owner seat. SpinnerControls turns received
			// impulses by the same angles, so the two tables must change together.
			if (MenuNet.playerNO == 1) {
				if (theID == 2) {
					transform.RotateAround(Vector3.zero, Vector3.up, 180);
				} else if (theID == 3) {
					transform.RotateAround(Vector3.zero, Vector3.up, 90);
				} else if (theID == 4) {
					transform.RotateAround(Vector3.zero, Vector3.down, 90);
				}
			} else if (MenuNet.playerNO == 2) {
				if (theID == 1) {
					transform.RotateAround(Vector3.zero, Vector3.up, 180);
				} else if (theID == 3) {
					transform.RotateAround(Vector3.zero, Vector3.down, 90);
				} else if (theID == 4) {
					transform.RotateAround(Vector3.zero, Vector3.up, 90);
				}
			} else if (MenuNet.playerNO == 3) {
				if (theID == 1) {
					transform.RotateAround(Vector3.zero, Vector3.down, 90);
				} else if (theID == 2) {
					transform.RotateAround(Vector3.zero, Vector3.up, 90);
				} else if (theID == 4) {
					transform.RotateAround(Vector3.zero, Vector3.up, 180);
				}
			} else if (MenuNet.playerNO == 4) {
				if (theID == 1) {
					transform.RotateAround(Vector3.zero, Vector3.up, 90);
				} else if (theID == 2) {
					transform.RotateAround(Vector3.zero, Vector3.down, 90);
				} else if (theID == 3) {
					transform.RotateAround(Vector3.zero, Vector3.up, 180);
				}
			}
		}

		gameObject.transform.parent = GameObject.Find ("/player_group").transform;
		spinnerUpdate.showLabelName(theID, info.sender.NickName);

		if (theID == 1) {
			Material spinnerMat = Resources.Load("Materials/BlackPlastic", typeof(Material)) as Material;
			Material colMat = Resources.Load(coverMats[theCol], typeof(Material)) as Material;
			MeshRenderer mRender = gameObject.GetComponent<MeshRenderer>();
			// Renderer.materials returns a copy, so the edited array must be assigned back. The
			// mesh needs at least five material slots: slot 0 takes the seat colour, slots 2 to 4
			// take the cover, and slot 1 keeps its own material.
			Material[] theMaterials = mRender.materials;
			theMaterials[0] = spinnerMat;
			theMaterials[2] = colMat;
			theMaterials[3] = colMat;
			theMaterials[4] = colMat;
			mRender.materials = theMaterials;
		} else if (theID == 2) {
			Material spinnerMat = Resources.Load("Materials/CoverBlue", typeof(Material)) as Material;
			Material colMat = Resources.Load(coverMats[theCol], typeof(Material)) as Material;
			MeshRenderer mRender = gameObject.GetComponent<MeshRenderer>();
			Material[] theMaterials = mRender.materials;
			theMaterials[0] = spinnerMat;
			theMaterials[2] = colMat;
			theMaterials[3] = colMat;
			theMaterials[4] = colMat;
			mRender.materials = theMaterials;
		} else if (theID == 3) {
			Material spinnerMat = Resources.Load("Materials/CoverYellow", typeof(Material)) as Material;
			Material colMat = Resources.Load(coverMats[theCol], typeof(Material)) as Material;
			MeshRenderer mRender = gameObject.GetComponent<MeshRenderer>();
			Material[] theMaterials = mRender.materials;
			theMaterials[0] = spinnerMat;
			theMaterials[2] = colMat;
			theMaterials[3] = colMat;
			theMaterials[4] = colMat;
			mRender.materials = theMaterials;
		} else if (theID == 4) {
			Material spinnerMat = Resources.Load("Materials/CoverGreen", typeof(Material)) as Material;
			Material colMat = Resources.Load(coverMats[theCol], typeof(Material)) as Material;
			MeshRenderer mRender = gameObject.GetComponent<MeshRenderer>();
			Material[] theMaterials = mRender.materials;
			theMaterials[0] = spinnerMat;
			theMaterials[2] = colMat;
			theMaterials[3] = colMat;
			theMaterials[4] = colMat;
			mRender.materials = theMaterials;
		}
		
	}
	
	void IPunObservable.OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			// Sent and then cleared, so each impulse goes out in only one update.
			stream.SendNext(spinnerControls.lastForce);
			spinnerControls.lastForce = Vector3.zero;
			
			stream.SendNext(spinnerUpdate.RotateSpeed);
			stream.SendNext(transform.position);
		} else {
			// Reads must follow the write order: force, spin speed, then position.
			spinnerControls.lastForce = (Vector3)stream.ReceiveNext();

			spinnerUpdate.RotateSpeed = (float)stream.ReceiveNext();
			spinnerUpdate.NetPosition = (Vector3)stream.ReceiveNext();
		}
	}
}
