// Stand-in for Google Mobile Ads, AdMob's Unity plug-in: the ads load, show and hide, and say so on the console.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Bottom }

	public class AdSize
	{
		public static AdSize SmartBanner = new AdSize ();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build () { return new AdRequest (); }
		}
	}

	public class BannerView
	{
		public BannerView (string adUnitId, AdSize adSize, AdPosition position) { }
		public void LoadAd (AdRequest request) { Debug.Log ("Ad: banner loaded"); }
		public void Show () { Debug.Log ("Ad: banner shown"); }
		public void Hide () { Debug.Log ("Ad: banner hidden"); }
	}

	public class InterstitialAd
	{
		bool loaded;
		public InterstitialAd (string adUnitId) { }

		public void LoadAd (AdRequest request)
		{
			loaded = true;
			Debug.Log ("Ad: interstitial loaded");
		}

		public bool IsLoaded () { return loaded; }
		public void Show () { Debug.Log ("Ad: interstitial shown"); }
	}
}
