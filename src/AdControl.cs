/*
 * Lazily creates one AdControl through Factory; any static call creates it and runs InitData,
 * while Init only makes sure it exists. Initialisation adds the AdMob banner, AdMob interstitial
 * and Audience Network banner components, loads the interstitial and asks the server for the ad
 * type. A banner request made before the reply is only remembered, then shown once the reply or
 * its error arrives. If the Audience Network banner fails, the flag drops to AdMob and the banner
 * is shown again. Two native ad slots, general and game-over, are each replaced on show and
 * cleared through PrefabControl.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// Owns the banner, the interstitial and the native ads. The server's ad type picks the banner
/// (Audience Network, falling back to AdMob when it fails, or AdMob) and whether game over shows a
/// native ad; without a reply it is AdMob and no native ad at game over.
/// </summary>
public class AdControl : MonoBehaviour
{
	// The keys of the get_ad_type.php reply.
	public const string keyBannerType = "BANNER_TYPE";
	public const string keyNativeGameOver = "NATIVE_GAMEOVER";
	public const int bannerTypeAdmob = 0;
	public const int bannerTypeFacebook = 1;

	//////////////////////////////
	//  Singleton Implementate	//
	//////////////////////////////
	private static AdControl inst = null;
	private static System.Object lockObj = new System.Object();
	/////////////////////////////////

	private bool isInit = false;
	/// <summary>
	/// Set once the ad-type reply or its error has arrived; until then no banner is shown.
	/// </summary>
	private bool isAdType = false;
	/// <summary>
	/// Records that a banner is wanted; RemoveAd clears it.
	/// </summary>
	private bool isShowBanner = false;
	private bool useFacebookBanner = false;
	private bool useNativeByGameOver = false;

	private AdmobBanner admobBanner;
	private AdmobInterstitialAd admobInterstitialAd;
	private FacebookBanner facebookBanner;
	private GameObject nativeAd;
	private GameObject nativeAdByGameOver;

	public static void Init()
	{
		Inst.InitData();
	}

	private void InitData()
	{
		if (!isInit)
		{
			// Set before anything else, so a repeated call does nothing.
			isInit = true;

			admobBanner = gameObject.AddComponent<AdmobBanner>();
			admobBanner.SetPid("YOUR_ADMOB_BANNER_ID");
			admobInterstitialAd = gameObject.AddComponent<AdmobInterstitialAd>();
			admobInterstitialAd.SetPid("YOUR_ADMOB_INTERSTITIAL_ID");
			admobInterstitialAd.LoadAd();
			facebookBanner = gameObject.AddComponent<FacebookBanner>();
			facebookBanner.SetPid("YOUR_FACEBOOK_BANNER_ID");

			NetworkControl.Send_Get_Ad_Type(CallbackAdType, CallbackAdTypeError);
		}
	}

	private void CallbackAdType(JsonData item)
	{
		if (item.Keys.Contains(keyBannerType))
		{
			// Only 1 selects Audience Network and any other number selects AdMob. A missing key
			// keeps AdMob.
			useFacebookBanner = System.Convert.ToInt32(item[keyBannerType].ToString()) == bannerTypeFacebook;
		}
		if (item.Keys.Contains(keyNativeGameOver))
		{
			// Only a value of 1 turns the game-over native ad on.
			useNativeByGameOver = System.Convert.ToInt32(item[keyNativeGameOver].ToString()) == 1;
		}

		SetAdType();
	}

	private void CallbackAdTypeError()
	{
		SetAdType();
	}

	/// <summary>
	/// A banner asked for before the ad type arrived is shown now.
	/// </summary>
	private void SetAdType()
	{
		isAdType = true;
		if (isShowBanner) ShowBannerAd();
	}

	private void ShowBannerAd()
	{
		if (useFacebookBanner)
		{
			facebookBanner.LoadAd(CallbackFacebookBannerError);
			facebookBanner.Show();
		}
		else
		{
			admobBanner.LoadAd();
			admobBanner.Show();
		}
	}

	private void CallbackFacebookBannerError()
	{
		// After a failed Audience Network load the flag is cleared, so this retry shows the AdMob
		// banner.
		useFacebookBanner = false;
		ShowBannerAd();
	}

	public static void ShowBanner()
	{
		Inst.isShowBanner = true;
		if (Inst.isAdType) Inst.ShowBannerAd();
	}

	public static void ShowInterstitial(int score)
	{
		Inst.admobInterstitialAd.ShowValue(score);
	}

	public static void ResetInterstitial()
	{
		Inst.admobInterstitialAd.Reset();
	}

	public static void ShowNative(Transform parent, Vector3 position)
	{
		// The old ad is closed first, so at most one general native ad exists at a time.
		CloseNative();
		Inst.nativeAd = MakeNativeAd(parent, position);
	}

	public static void CloseNative()
	{
		RemoveNativeAd(ref Inst.nativeAd);
	}

	public static bool IsUseNativeByGameOver()
	{
		return Inst.useNativeByGameOver;
	}

	public static void ShowNativeByGameOver(Transform parent, Vector3 position)
	{
		CloseNativeByGameOver();
		Inst.nativeAdByGameOver = MakeNativeAd(parent, position);
	}

	public static void CloseNativeByGameOver()
	{
		RemoveNativeAd(ref Inst.nativeAdByGameOver);
	}

	private static GameObject MakeNativeAd(Transform parent, Vector3 position)
	{
		GameObject go = PrefabControl.MakeNativeAd(parent);
		go.transform.localPosition = position;
		return go;
	}

	private static void RemoveNativeAd(ref GameObject go)
	{
		// Nulling the caller's reference makes a second close do nothing.
		if (go != null)
		{
			PrefabControl.RemoveObject(go);
			go = null;
		}
	}

	public static void RemoveAd()
	{
		// With the request cleared, a late ad-type reply shows no banner.
		Inst.isShowBanner = false;
		Inst.admobBanner.RemoveAdView();
		Inst.facebookBanner.Remove();
		Inst.admobInterstitialAd.RemoveAdView();
		CloseNative();
		CloseNativeByGameOver();
	}

	private static AdControl Inst
	{
		get
		{
			if(inst == null)
			{
				// Double-checked lock: the second check stops a caller that waited on the lock
				// from building a second instance.
				lock(lockObj)
				{
					if(inst == null)
					{
						inst = Factory.MakeAdControlDontDestroy();
						inst.InitData();
					}
				}
			}

			return inst;
		}
	}
}
