/*
 * Loads an AdMob interstitial and shows it on a counted schedule kept in PlayerPrefs. LoadAd
 * starts the request, OnAdLoaded marks it ready, and each ShowValue call advances the counter and
 * shows the ad when the counter wraps to zero. After an ad has shown, the next ShowValue that does
 * not show replaces it with a newly loaded one. A failed load leaves no ad until LoadAd runs
 * again.
 */
using UnityEngine;

using GoogleMobileAds.Api;

public class AdmobInterstitialAd : MonoBehaviour
{
	//////////////////////
	//	const value		//
	//////////////////////
	private const int numberOfPlayToShowInterstitial = 3;
	private const int achiveValue = 1;
	
	//Initialize
	private InterstitialAd adView;
	private AdRequest adRequest;

	//////////////////////
	//	internal value	//
	//////////////////////
	private bool isShow = false;
	private bool isLoad = false;

	//////////////////////
	//	pid value		//
	//////////////////////
	private string pid = string.Empty;
	
	
	
	public void SetPid(string _pid)
	{
		pid = _pid;
	}
	
	public void LoadAd()
	{
		if (adView == null)
		{
			adView = new InterstitialAd(pid);
			adRequest = new AdRequest.Builder().Build();

			//Set AdListener
			adView.OnAdLoaded += OnAdLoaded;
			adView.OnAdFailedToLoad += OnAdFailedToLoad;

			adView.LoadAd(adRequest);
		}
	}

	public void ShowValue(int value)
	{
		Debug.Log("AdmobInterstitialAd.ShowValue");

		if(!isAvailableShow(value))
		{
			if(isShow)			Reset();

			return;
		}

		Show();
	}

	public bool IsUse()
	{
		// True only once the current ad has finished loading.
		return adView != null && isLoad;
	}

	public void Reset()
	{
		Debug.Log("AdmobInterstitialAd.Reset");
		
		// Nothing happens until an ad has been shown, so a loaded but unshown ad is kept.
		if(isShow)
		{
			RemoveAdView();
			LoadAd();
		}
	}

	public void RemoveAdView()
	{
		Debug.Log("AdmobInterstitialAd.RemoveAdView");

		//Remove AdView
		if (adView != null)
		{
			adView.Destroy();
			adView = null;
		}
		
		//Remove Request
		if (adRequest != null)
		{
			adRequest = null;
		}

		isLoad = false;
		isShow = false;
	}
	
	private void Show()
	{
		Debug.Log("AdmobInterstitialAd.Show");
		
		if (adView != null && !isShow)
		{
			Debug.Log("AdmobInterstitialAd.Show Show");
			
			isShow = true;
			adView.Show();
		}
	}
	
	//Notice
	private void OnAdLoaded(object sender, System.EventArgs e)
	{
		Debug.Log("AdmobInterstitialAd.OnAdLoaded");

		isLoad = true;
	}
	
	private void OnAdFailedToLoad(object sender, System.EventArgs e)
	{
		Debug.Log("AdmobInterstitialAd.OnAdFailedToLoad");
		
		RemoveAdView();
	}

	//Control	
	private bool isAvailableShow(int value)
	{
		int result = 0;

		// With no stored value the default 3 plus 1 gives 4, and while loaded any sum of 3 or more
		// resets to 0 and shows. From 0 the next calls store 1 and 2, then 3 wraps to 0, so a
		// loaded ad shows on every third call.
		result = PlayerPrefs.GetInt("numberOfPlayToShowInterstitial", numberOfPlayToShowInterstitial) + achiveValue;

		//Once Ready. Always After Ready.
		if(isLoad && result >= numberOfPlayToShowInterstitial)		result = 0;

		PlayerPrefs.SetInt("numberOfPlayToShowInterstitial", result);
		PlayerPrefs.Save();

		return result == 0;
	}
}
