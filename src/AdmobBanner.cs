/*
 * Wraps an AdMob bottom banner: SetPid must come before LoadAd, which builds the banner and hides
 * it, and Show then reveals it. A failed load tears the banner down and loads a fresh hidden one,
 * so callers must call Show again after that.
 */
using UnityEngine;

using GoogleMobileAds.Api;

public class AdmobBanner : MonoBehaviour
{
	//Initialize
	private BannerView adView;
	private AdRequest adRequest;

	//////////////////////
	//	internal value	//
	//////////////////////
	private bool isShow = false;

	//////////////////////
	//	pid value		//
	//////////////////////
	private string pid = string.Empty;



	public void SetPid(string _pid)
	{
		pid = _pid;
	}

	/// <summary>
	/// A second call while a banner exists does nothing, so a new pid only takes effect after
	/// RemoveAdView.
	/// </summary>
	public void LoadAd()
	{
		if (adView == null)
		{
			adView = new BannerView(pid, AdSize.SmartBanner, AdPosition.Bottom);
			adRequest = new AdRequest.Builder().Build();

			//Set AdListener
			adView.OnAdLoaded += OnAdLoaded;
			adView.OnAdFailedToLoad += OnAdFailedToLoad;

			adView.LoadAd(adRequest);
			// Hidden right after the request so nothing appears until Show.
			adView.Hide();
		}
		else
		{
			Debug.Log("AdmobBanner.LoadAd Already LoadAd");
		}
	}
		
	public void Show()
	{
		Debug.Log("AdmobBanner.Show");
		
		if (adView != null && !isShow)
		{
			Debug.Log("AdmobBanner.Show Show");
			
			isShow = true;
			adView.Show();
		}
	}

	public bool IsUse()
	{
		return adView != null;
	}

	public void RemoveAdView()
	{
		Debug.Log("AdmobBanner.RemoveAdView");
		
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

		isShow = false;
	}

	//Notice
	private void OnAdLoaded(object sender, System.EventArgs e)
	{
		Debug.Log("AdmobBanner.OnAdLoaded");
	}
	
	private void OnAdFailedToLoad(object sender, System.EventArgs e)
	{
		Debug.Log("AdmobBanner.OnAdFailedToLoad");
		
		// Reset clears isShow, so a banner that was visible comes back hidden.
		Reset();
	}

	//Control
	private void Reset()
	{
		Debug.Log("AdmobBanner.Reset");
		
		RemoveAdView();
		LoadAd();
	}
}
