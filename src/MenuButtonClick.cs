using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;
using GoogleMobileAds.Api;
using GooglePlayGames;

public class MenuButtonClick : MonoBehaviour
{
	[DllImport ("__Internal")]
	public static extern float _getAdHeight ();
	
	[DllImport ("__Internal")]
	private static extern void _loadAdInterstitial ();
	[DllImport ("__Internal")]
	private static extern void _showAdInterstitial ();
	[DllImport ("__Internal")]
	private static extern void _showAdBanner (bool b);
	
	[DllImport ("__Internal")]
	private static extern void _rateButtonClick ();
	[DllImport ("__Internal")]
	private static extern void _rankButtonClick (string category);
	[DllImport ("__Internal")]
	private static extern void _shareButtonClick ();
	
	[DllImport ("__Internal")]
	private static extern void _reportHighScore (int score, string category);

	private TouchScreenKeyboard touchScreenKeyboard;
	private string inputText = string.Empty;
	private static BannerView bannerView = null;
	private static InterstitialAd interstitial;
	private static System.Action<bool> rl;
	private static System.Action<bool> rm;

	void Start ()
	{
	}
	
	void Update ()
	{
		if (touchScreenKeyboard != null) {
			inputText = touchScreenKeyboard.text;
			
			if (touchScreenKeyboard.done) {
				if (inputText.Length > 0) {
					if (inputText.Length > 16) {
						inputText = inputText.Substring (0, 16);
					}
					GameObject.Find ("/menu_canvas/button_name/Text").GetComponent <Text> ().text = inputText;
					PlayerPrefs.SetString ("fs_myname", inputText);
				}
				touchScreenKeyboard = null;
			} else if (touchScreenKeyboard.wasCanceled) {
				touchScreenKeyboard = null;
			}
		}
	}

	public void startGame ()
	{
		AudioFX.buttonTap ();

		if (! Camera.main.GetComponent <MenuNet> ().isConnecting) {
			Camera.main.GetComponent <MenuNet> ().Connect ();
		}
	}

	public void startGameCancel ()
	{
		AudioFX.buttonCancel ();

		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect ();
		}
	}

	public void startGameStart ()
	{
		AudioFX.buttonTap ();

		if (PhotonNetwork.connected) {
			PhotonNetwork.room.IsOpen = false;
			PhotonNetwork.LoadLevel ("game_main");
		}
	}

	public void startTrain ()
	{
		AudioFX.buttonTap ();

		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect ();
		}

		SceneManager.LoadScene ("game_train");
	}

	public void enterText ()
	{
		AudioFX.buttonTap ();

		touchScreenKeyboard = TouchScreenKeyboard.Open (inputText, TouchScreenKeyboardType.Default);
	}
	
	public void audioMute ()
	{
		MenuNet menu = Camera.main.GetComponent <MenuNet> ();
		
		if (PlayerPrefs.GetInt ("fs_prefs_mute", 0) == 1) {
			PlayerPrefs.SetInt ("fs_prefs_mute", 0);
			menu.switchAudio ();
			AudioFX.buttonTap ();
		} else {
			PlayerPrefs.SetInt ("fs_prefs_mute", 1);
			menu.switchAudio ();
		}
	}
	
	public void rank ()
	{
		AudioFX.buttonTap ();
		
		rankButtonClick (string.Empty);
	}
	
	public void rate ()
	{
		AudioFX.buttonTap ();
		
		rateButtonClick ();
	}
	
	public void share ()
	{
		AudioFX.buttonTap ();

		if (File.Exists (Application.persistentDataPath + "/Screenshot.png")) {
			File.Delete (Application.persistentDataPath + "/Screenshot.png");
		}

		Application.CaptureScreenshot ("Screenshot.png");

		StartCoroutine (gotScreenshot ());
	}

	IEnumerator WaitForRealSeconds (float delay)
	{
		float start = Time.realtimeSinceStartup;
		
		while (Time.realtimeSinceStartup < (start + delay)) {
			yield return null;
		}
	}

	IEnumerator gotScreenshot ()
	{
		for (int i=0; i<10; i++) {
			yield return StartCoroutine (WaitForRealSeconds (0.2f));

			if (File.Exists (Application.persistentDataPath + "/Screenshot.png")) {
				shareButtonClick ();
				break;
			}
		}
	}
	
	////////////////////// Rate
	
	public static void rateButtonClick ()
	{
		Application.OpenURL ("market://details?id=com.pelvolia.SpinnerSumo");
	}
	
	////////////////////// Rank
	
	public static void rankButtonClick (string category)
	{
		if (category.Length == 0) {
			Social.ShowLeaderboardUI ();
		} else {
			PlayGamesPlatform.Instance.ShowLeaderboardUI (category);
		}
	}
	
	////////////////////// Share
	
	public static void shareButtonClick ()
	{
		if (Application.platform != RuntimePlatform.OSXEditor) {
			AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
			AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
			
			intentObject.Call <AndroidJavaObject> ("setAction", intentClass.GetStatic <string> ("ACTION_SEND"));
			
			AndroidJavaClass uriClass = new AndroidJavaClass ("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic <AndroidJavaObject> ("parse", "file://" + Application.persistentDataPath + "/Screenshot.png");
			
			intentObject.Call <AndroidJavaObject> ("putExtra", intentClass.GetStatic <string> ("EXTRA_STREAM"), uriObject);
			intentObject.Call <AndroidJavaObject> ("putExtra", intentClass.GetStatic <string> ("EXTRA_TEXT"), "Fidget Spinner Sumo - 3D Online Fight!!! Get it free from iOS https://links.example/ios or Android https://links.example/android");
			intentObject.Call <AndroidJavaObject> ("putExtra", intentClass.GetStatic <string> ("EXTRA_SUBJECT"), "Fidget Spinner Sumo");
			intentObject.Call <AndroidJavaObject> ("setType", "image/jpeg");
			
			AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = unity.GetStatic <AndroidJavaObject> ("currentActivity");
			currentActivity.Call ("startActivity", intentObject);
		}
	}
	
	////////////////////// Ads, GooglePlay
	
	public static float getAdHeight ()
	{
		return 0f;
	}
	
	public static void loadAdInterstitial ()
	{
		#if UNITY_IOS
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
		#else
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
		#endif
		
		interstitial = new InterstitialAd (adUnitId);
		AdRequest request = new AdRequest.Builder ().Build ();
		interstitial.LoadAd (request);
	}
	
	public static void showAdInterstitial ()
	{
		if (interstitial.IsLoaded ()) {
			interstitial.Show ();
		}
	}

	public static void loadAdBanner ()
	{
		if (bannerView == null) {
			#if UNITY_IOS
			string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
			#else
			string adUnitId = "YOUR_BANNER_AD_UNIT_ID";
			#endif
			
			bannerView = new BannerView (adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
			AdRequest request = new AdRequest.Builder ().Build ();
			bannerView.LoadAd (request);
			bannerView.Hide ();
		}
	}

	public static void showAdBanner (bool b)
	{
		if (Application.platform != RuntimePlatform.OSXEditor && bannerView != null) {
			if (b) {
				bannerView.Show ();
			} else {
				bannerView.Hide ();
			}
		}
	}
	
	public static void loadGooglePlay ()
	{
		if (Application.platform != RuntimePlatform.OSXEditor) {
			PlayGamesPlatform.DebugLogEnabled = false;
			PlayGamesPlatform.Activate ();
			
			Social.localUser.Authenticate ((bool success) => {
			});
		}
	}
	
	public static void reportHighScore (int score, string category)
	{
		if (Application.platform != RuntimePlatform.OSXEditor) {
			string board = string.Empty;
			
			if (category == "fss_gc_hs") {
				board = "YOUR_HIGHSCORE_LEADERBOARD_ID";
			} else if (category == "fss_gc_wins") {
				board = "YOUR_WINS_LEADERBOARD_ID";
			}
			
			Social.ReportScore (score, board, (bool success) => {
			});
		}
	}

}
