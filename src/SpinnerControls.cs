/*
 * Turns player input into physics on a spinner and replays remote players' moves. On Android and
 * iOS, a swipe that begins on the left half of the screen pushes the spinner and one on the right
 * half adds spin; the first two touches are tracked separately. On other platforms, the mouse
 * wheel adds spin and each mouse press gives one push toward the clicked point. Each push is
 * stored in lastForce, which SpinnerNet sends to other clients and writes back on them. For a
 * spinner owned by another player, Update only applies that received impulse, turned into the
 * local view. Local input is ignored until CameraFollow.gameStart is set.
 */
using UnityEngine;

public class SpinnerControls : MonoBehaviour {
	
	public bool touchAndMove {get;set;}
	
	bool lastMouseDownAct = false;
	SpinnerUpdate spinnerUpdate;

	/// <summary>
	/// Start points of the current swipe for the first and second touch, split by screen half.
	/// Vector2.zero means no swipe is pending, so a touch that begins exactly at the origin is
	/// ignored.
	/// </summary>
	protected Vector2 touchBeganPointLeft = Vector2.zero;
	protected Vector2 touchBeganPointRight = Vector2.zero;
	protected Vector2 touchBeganPointLeftTwo = Vector2.zero;
	protected Vector2 touchBeganPointRightTwo = Vector2.zero;

	/// <summary>
	/// Set in Start to 22 / Screen.width, so a swipe across half the screen, the longest the clamp
	/// allows, is worth 11 impulse units per unit of mass.
	/// </summary>
	private float forcePerPixel;
	private float halfScreenPixel;

	Rigidbody mainRigidbody;
	public PhotonView photonView;
	
	/// <summary>
	/// The latest impulse. For the local spinner it is written here and read and cleared by
	/// SpinnerNet; for a remote spinner SpinnerNet writes it and Update consumes it.
	/// </summary>
	public Vector3 lastForce = Vector3.zero;
	private Vector3 lastForceFix = Vector3.zero;
	
	/// <summary>
	/// True while the wheel keeps moving, so the spin sound plays only once per scroll run.
	/// </summary>
	bool isScrollWheel = false;
	
	void Awake () {
		Input.multiTouchEnabled = true;
	}
	
	void Start () {
		mainRigidbody = GetComponent<Rigidbody>();
		spinnerUpdate = GetComponent<SpinnerUpdate>();
		
		lastMouseDownAct = false;
		
		touchBeganPointLeft = Vector2.zero;
		touchBeganPointRight = Vector2.zero;
		touchBeganPointLeftTwo = Vector2.zero;
		touchBeganPointRightTwo = Vector2.zero;
		touchAndMove = false;
		
		forcePerPixel = 22f / Screen.width;
		halfScreenPixel = Screen.width / 2f;

		lastForce = Vector3.zero;
		lastForceFix = Vector3.zero;
		isScrollWheel = false;
	}
	
	void Update () {
		// Remote spinners never read local input; they only apply impulses received from their
		// owner.
		if (photonView && PhotonNetwork.connected && !photonView.isMine) {
			if (lastForce != Vector3.zero) {
				// The received force is in the owner's view, so it is turned by the same angle
				// SpinnerNet used to turn that spinner at spawn: 180 degrees for the opposite seat
				// and ±90 degrees for the side seats. For example, with local seat 1 and spinner
				// seat 3, (1,0,0) becomes (0,0,-1).
				if (MenuNet.playerNO == 1) {
					if (spinnerUpdate.currentPlayerNO == 2) {
						lastForceFix.x = -lastForce.x;
						lastForceFix.z = -lastForce.z;
					} else if (spinnerUpdate.currentPlayerNO == 3) {
						lastForceFix.z = -lastForce.x;
						lastForceFix.x = lastForce.z;
					} else if (spinnerUpdate.currentPlayerNO == 4) {
						lastForceFix.z = lastForce.x;
						lastForceFix.x = -lastForce.z;
					}
				} else if (MenuNet.playerNO == 2) {
					if (spinnerUpdate.currentPlayerNO == 1) {
						lastForceFix.z = -lastForce.z;
						lastForceFix.x = -lastForce.x;
					} else if (spinnerUpdate.currentPlayerNO == 3) {
						lastForceFix.z = lastForce.x;
						lastForceFix.x = -lastForce.z;
					} else if (spinnerUpdate.currentPlayerNO == 4) {
						lastForceFix.z = -lastForce.x;
						lastForceFix.x = lastForce.z;
					}
				} else if (MenuNet.playerNO == 3) {
					if (spinnerUpdate.currentPlayerNO == 1) {
						lastForceFix.z = lastForce.x;
						lastForceFix.x = -lastForce.z;
					} else if (spinnerUpdate.currentPlayerNO == 2) {
						lastForceFix.z = -lastForce.x;
						lastForceFix.x = lastForce.z;
					} else if (spinnerUpdate.currentPlayerNO == 4) {
						lastForceFix.z = -lastForce.z;
						lastForceFix.x = -lastForce.x;
					}
				} else if (MenuNet.playerNO == 4) {
					if (spinnerUpdate.currentPlayerNO == 1) {
						lastForceFix.z = -lastForce.x;
						lastForceFix.x = lastForce.z;
					} else if (spinnerUpdate.currentPlayerNO == 2) {
						lastForceFix.z = lastForce.x;
						lastForceFix.x = -lastForce.z;
					} else if (spinnerUpdate.currentPlayerNO == 3) {
						lastForceFix.z = -lastForce.z;
						lastForceFix.x = -lastForce.x;
					}
				}
				mainRigidbody.AddForce(lastForceFix, ForceMode.Impulse);
				// Cleared so that each received impulse is applied only once.
				lastForce = Vector3.zero;
			}
			return;
		}
		
		// game not start
		if (!CameraFollow.gameStart) {
			return;
		}
		
		Vector2 touchPosition = Vector2.zero;

		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			if (Input.touchCount <= 0) {		// game start or pause
				return;
			}
			Touch[] arrayTouches = Input.touches;
			touchPosition = arrayTouches[0].position;

			// check which is left page or which is right page
			// ----------------------------------------
			if (arrayTouches[0].phase == TouchPhase.Began) {
				if (touchPosition.x < halfScreenPixel) {
					touchBeganPointLeft = touchPosition;
				} else {
					touchBeganPointRight = touchPosition;
				}

			} else if (arrayTouches[0].phase == TouchPhase.Ended) {
				// check finger one
				if (touchBeganPointLeft != Vector2.zero) {
					Vector2 step = touchPosition - touchBeganPointLeft;
					// Only the horizontal extent is capped at half the screen width; the vertical
					// length is not limited.
					if (Mathf.Abs(step.x) > halfScreenPixel) {
						step.x = ((step.x < 0)?-1:1) * halfScreenPixel;
					}
					// Screen y maps to world z. For example, with width 1080 and mass 1, a swipe
					// of 300 px right and 200 px up gives about (6.1, 0, 4.1).
					Vector3 addForce = new Vector3(forcePerPixel * mainRigidbody.mass * step.x, 0, forcePerPixel * mainRigidbody.mass * step.y);
					lastForce = addForce;
					mainRigidbody.AddForce(addForce, ForceMode.Impulse);
					AudioFX.playSpinnerSlid();
					
					touchAndMove = true;
				}
				if (touchBeganPointRight != Vector2.zero) {
					Vector2 step = touchPosition - touchBeganPointRight;
					if (Mathf.Abs(step.x) > halfScreenPixel) {
						step.x = ((step.x < 0)?-1:1) * halfScreenPixel;
					}
					spinnerUpdate.RotateDirect = Vector3.forward;
					// The horizontal swipe distance in pixels is added straight to the spin, so a
					// right swipe raises RotateSpeed and a left swipe lowers it.
					spinnerUpdate.RotateSpeed += step.x;
					if (spinnerUpdate.rotateRemaining > 0) {
						AudioFX.playSpinnerSpin();
					}
				}
				
				// Both slots are cleared when the touch ends, so each swipe acts only once.
				touchBeganPointLeft = Vector2.zero;
				touchBeganPointRight = Vector2.zero;
			}

			// check two finger
			if (Input.touchCount > 1) {
				// The second touch repeats the same logic with its own start slots, so two fingers
				// can push and spin at the same time.
				touchPosition = arrayTouches[1].position;
				
				if (arrayTouches[1].phase == TouchPhase.Began) {
					if (touchPosition.x < halfScreenPixel) {
						touchBeganPointLeftTwo = touchPosition;
					} else {
						touchBeganPointRightTwo = touchPosition;
					}
					
				} else if (arrayTouches[1].phase == TouchPhase.Ended) {
					// check finger two
					if (touchBeganPointLeftTwo != Vector2.zero) {
						Vector2 step = touchPosition - touchBeganPointLeftTwo;
						if (Mathf.Abs(step.x) > halfScreenPixel) {
							step.x = ((step.x < 0)?-1:1) * halfScreenPixel;
						}
						Vector3 addForce = new Vector3(forcePerPixel * mainRigidbody.mass * step.x, 0, forcePerPixel * mainRigidbody.mass * step.y);
						lastForce = addForce;
						mainRigidbody.AddForce(addForce, ForceMode.Impulse);
						AudioFX.playSpinnerSlid();
						
						touchAndMove = true;
					}
					if (touchBeganPointRightTwo != Vector2.zero) {
						Vector2 step = touchPosition - touchBeganPointRightTwo;
						if (Mathf.Abs(step.x) > halfScreenPixel) {
							step.x = ((step.x < 0)?-1:1) * halfScreenPixel;
						}
						spinnerUpdate.RotateDirect = Vector3.forward;
						spinnerUpdate.RotateSpeed += step.x;
						if (spinnerUpdate.rotateRemaining > 0) {
							AudioFX.playSpinnerSpin();
						}
					}
					
					touchBeganPointLeftTwo = Vector2.zero;
					touchBeganPointRightTwo = Vector2.zero;
				}
			}

		} else {
			// check second rotate ----------------
			float scrollForce = Input.GetAxis("Mouse ScrollWheel");
			if (scrollForce > 0) {
				if (!isScrollWheel && spinnerUpdate.rotateRemaining > 0) {
					AudioFX.playSpinnerSpin();
				}
				spinnerUpdate.RotateDirect = Vector3.forward;
				// Wheel up lowers RotateSpeed and wheel down raises it, by 100 per unit of axis
				// value.
				spinnerUpdate.RotateSpeed -= scrollForce * 100f;
				isScrollWheel = true;
			} else if (scrollForce < 0) {
				if (!isScrollWheel && spinnerUpdate.rotateRemaining > 0) {
					AudioFX.playSpinnerSpin();
				}
				spinnerUpdate.RotateDirect = Vector3.forward;
				spinnerUpdate.RotateSpeed += -scrollForce * 100f;
				isScrollWheel = true;
			} else {
				isScrollWheel = false;
			}
			
			// check main forece ------------------
			if (!Input.GetMouseButton(0)) {
				lastMouseDownAct = false;
				return;
			}
			// Latch that gives one impulse per press; holding the button does nothing more until
			// it is released.
			if (lastMouseDownAct) {
				return;
			}
			touchPosition = Input.mousePosition;
			lastMouseDownAct = true;

			touchAndMove = true;

			Vector2 centerPosition = Camera.main.WorldToScreenPoint(transform.position);
			Vector2 subPosition = touchPosition - centerPosition;
			// Pushes toward the clicked point relative to the spinner's screen position, scaled
			// per axis by screen size. For example, on a 1920 px wide screen, a click 192 px right
			// of a spinner with mass 1 gives x = 2.
			Vector3 addForce = new Vector3(20f / Screen.width * mainRigidbody.mass * subPosition.x, 0, 20f / Screen.height * mainRigidbody.mass * subPosition.y);
			lastForce = addForce;
			mainRigidbody.AddForce(addForce, ForceMode.Impulse);
			AudioFX.playSpinnerSlid();
		}
	}
}
