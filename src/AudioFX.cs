/*
 * Keeps one persistent object that plays all game sound through a single AudioSource. Awake keeps
 * the first instance, destroys later duplicates, and loads every clip from Resources into static
 * fields; Start then applies the stored mute preference. The static play methods fire one-shot
 * effects at fixed volume scales on top of whatever loop is playing. The two loop methods swap the
 * source's clip and restart it. Because the clips and the source are static, these methods work
 * only after an Awake has run.
 */
using UnityEngine;

public class AudioFX : MonoBehaviour
{
	private static AudioFX instance = null;

	public static AudioFX Instance
	{
		get { return instance; }
	}

	// sounds
	private static AudioClip buttonClick;
	private static AudioClip buttonNo;
	private static AudioClip spinnerHit;
	private static AudioClip spinnerFall;
	private static AudioClip spinnerSlid;
	private static AudioClip spinnerSpin;
	private static AudioClip timeBeep;
	private static AudioClip timeStart;
	private static AudioClip gameWin;
	private static AudioClip fallDown;
	// loop musics
	private static AudioClip loopMenu;
	private static AudioClip loopGame;
	// audio source
	private static AudioSource audioSource;
	
	void Awake()
	{
		// A second copy destroys its whole object and returns before touching the static fields,
		// so the first instance's source stays in use.
		if (instance != null && instance != this) {
			Destroy (this.gameObject);
			return;
		} else {
			instance = this;
		}

		DontDestroyOnLoad (this.gameObject);

		// The source comes from this object, so it needs an AudioSource component, and every
		// static method below dereferences it.
		audioSource = GetComponent <AudioSource> ();

		buttonClick = Resources.Load ("audio/audio_01") as AudioClip;
		gameWin = Resources.Load ("audio/audio_02") as AudioClip;
		buttonNo = Resources.Load ("audio/audio_03") as AudioClip;
		spinnerHit = Resources.Load ("audio/audio_15") as AudioClip;
		spinnerFall = Resources.Load ("audio/audio_05") as AudioClip;
		spinnerSlid = Resources.Load ("audio/audio_07") as AudioClip;
		timeBeep = Resources.Load ("audio/audio_06") as AudioClip;
		spinnerSpin = Resources.Load ("audio/audio_11") as AudioClip;
		fallDown = Resources.Load ("audio/audio_16") as AudioClip;
		timeStart = Resources.Load ("audio/audio_18") as AudioClip;
		loopMenu = Resources.Load ("audio/audio_loop2") as AudioClip;
		loopGame = Resources.Load ("audio/audio_loop3") as AudioClip;
	}

	void Start ()
	{
		// A stored value of 1 mutes; a missing key or any other value leaves sound on.
		mute (PlayerPrefs.GetInt ("fs_prefs_mute", 0) == 1);
	}

	public static void changeGameLoop ()
	{
		// Play starts the newly assigned clip from its beginning, replacing the menu loop.
		audioSource.clip = loopGame;
		audioSource.Play ();
	}

	public static void changeMenuLoop ()
	{
		audioSource.clip = loopMenu;
		audioSource.Play ();
	}
	
	public static void mute (bool b)
	{
		audioSource.mute = b;
	}
	
	public static void buttonTap ()
	{
		audioSource.PlayOneShot(buttonClick, 1.2f);
	}

	public static void playGameWin ()
	{
		audioSource.PlayOneShot(gameWin, 1.2f);
	}

	public static void buttonCancel ()
	{
		audioSource.PlayOneShot(buttonNo, 1.0f);
	}

	public static void playSpinnerHit ()
	{
		// A scale of 2.0 plays hits at twice the source volume; PlayOneShot overlaps the loop
		// instead of replacing the clip.
		audioSource.PlayOneShot (spinnerHit, 2.0f);
	}

	public static void playSpinnerFall ()
	{
		audioSource.PlayOneShot (spinnerFall, 1.0f);
	}

	public static void playSpinnerSlid ()
	{
		audioSource.PlayOneShot (spinnerSlid, 1.0f);
	}

	public static void playSpinnerSpin ()
	{
		audioSource.PlayOneShot (spinnerSpin, 0.4f);
	}

	public static void playTimeBeep ()
	{
		audioSource.PlayOneShot (timeBeep, 1.0f);
	}

	public static void playTimeStart ()
	{
		audioSource.PlayOneShot (timeStart, 0.6f);
	}

	public static void playFallDown ()
	{
		audioSource.PlayOneShot (fallDown, 0.6f);
	}
}
