/*
 * Wraps an Audience Network banner whose size and bottom placement come from the screen's physical
 * height. LoadAd builds and loads it, and Show positions it once. A load failure disposes it and,
 * if it had been shown, calls the error delegate saved by the latest LoadAd. Remove turns failure
 * handling off for the rest of this component's life, since isOn is never set back.
 */
using UnityEngine;

using AudienceNetwork;

public class FacebookBanner : MonoBehaviour
{
	public delegate void ResultDelegate();

	//Initialize
	private AdView adView;

	//////////////////////
	//	internal value	//
	//////////////////////
	private bool isShow = false;
	private bool isOn = true;
	private ResultDelegate resultDelegateError;

	//////////////////////
	//	pid value		//
	//////////////////////
	private string pid = string.Empty;



	public void SetPid(string _pid)
	{
		pid = _pid;
	}

	public void LoadAd(ResultDelegate _resultDelegateError)
	{
		// Saved on every call, even when a banner already exists.
		resultDelegateError = _resultDelegateError;
		
		if (adView == null)
		{
			adView = new AdView(pid, GetAdSize());
			adView.Register(gameObject);
			adView.AdViewDidLoad = AdViewDidLoad;
			adView.AdViewDidFailWithError = AdViewDidFailWithError;
			adView.LoadAd();
			
			Debug.Log("FacebookBanner.LoadAd LoadAd");
		}
		else
		{
			Debug.Log("FacebookBanner.LoadAd Already LoadAd");
		}
	}

	public void Show()
	{
		Debug.Log("FacebookBanner.Show");
		
		if (adView != null && !isShow)
		{
			Debug.Log("FacebookBanner.Show Show");
			
			isShow = true;
			adView.Show(GetHeight());
		}
	}

	public bool IsUse()
	{
		return adView != null;
	}

	public void Remove()
	{
		isOn = false;

		RemoveAdView();
	}
	
	//Notice
	private void AdViewDidLoad()
	{
		Debug.Log("FacebookBanner.AdViewDidLoad");
	}
	
	private void AdViewDidFailWithError(string error)
	{
		Debug.Log("FacebookBanner.AdViewDidFailWithError:" + error);
		
		if(isOn)
		{
			// isShow is read before RemoveAdView clears it, so the callback fires only for a
			// banner that was on screen.
			bool actionOn = isShow;
			
			RemoveAdView();
			
			if(actionOn)		resultDelegateError();
		}
	}

	//Control
	private void RemoveAdView()
	{
		Debug.Log("FacebookBanner.RemoveAdView");
		
		//Remove AdView
		if (adView != null)
		{
			Debug.Log("FacebookBanner.RemoveAdView Dispose");
			
			//Must Call For isShow
			if(!isShow)
			{
				Debug.Log("FacebookBanner.RemoveAdView Show");
				adView.Show(GetHeight());
			}
			
			adView.Dispose();
			adView = null;
		}
		
		isShow = false;
	}

	private double GetHeight()
	{
		// The position passed to Show is the converted screen height minus the banner height: 640
		// with the 50 size gives 590. GetAdSize returns only these two sizes, so the final 0 is
		// not returned.
		double adHeight = AudienceNetwork.Utility.AdUtility.convert(Screen.height);
		
		switch (GetAdSize())
		{
		case AdSize.BANNER_HEIGHT_50:			return adHeight - 50;
		case AdSize.BANNER_HEIGHT_90:			return adHeight - 90;
		}
		
		return 0;
	}

	private AdSize GetAdSize()
	{
		float height = Screen.height / Screen.dpi;
		
		// The same 4.5-inch threshold as ChangeUIHeight, so taller screens get the 90 high banner.
		if( height > 4.5f )
		{
			return AdSize.BANNER_HEIGHT_90;
		}
		else
		{
			return AdSize.BANNER_HEIGHT_50;
		}
	}
}
