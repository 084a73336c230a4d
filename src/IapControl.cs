/*
 * Builds the store catalog once and starts Unity IAP, then routes the store's answers back to
 * callers. Until OnInitialized hands over the controller and extensions, Buy answers false at
 * once, RestoreDog ends at once, and prices are null. Only one buy callback is held at a time.
 * ProcessPurchase sends each purchase to the restore callback while a restore runs, and otherwise
 * to the buy callback, which it then clears. The last processed product is kept so that it can be
 * reported to Tapjoy later.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through Unity IAP: one product per dog (productDogPrefix plus the dog's name in
/// lower case) and the point packs that the BuyPoint prefab names. Callbacks get true from
/// ProcessPurchase and false when the purchase fails.
/// </summary>
public class IapControl : MonoBehaviour, IStoreListener
{
	public delegate void ResultDelegate(bool result, PurchaseEventArgs args);
	public delegate void ResultDelegateEnd();

	/// <summary>
	/// For example, a dog whose name is "Max" is sold as the product "dog_max".
	/// </summary>
	public static string productDogPrefix = "dog_";

	//////////////////////////////
	//  Singleton Implementate	//
	//////////////////////////////
	private static IapControl inst = null;
	private static System.Object lockObj = new System.Object();
	/////////////////////////////////

	private bool isInit = false;
	private IStoreController storeController;
	private IExtensionProvider extensionProvider;
	private ResultDelegate resultDelegate;
	private ResultDelegate restoreDelegate;
	/// <summary>
	/// This is set by every ProcessPurchase, restored products included, so
	/// SendTapjoyPurchaseResult reports whichever product went through last.
	/// </summary>
	private Product lastProduct;

	public static void Init()
	{
		Inst.InitData();
	}

	private void InitData()
	{
		if (!isInit)
		{
			// The flag is set before the store answers. Because of this, later Init calls do
			// nothing even when initialization ends in OnInitializeFailed.
			isInit = true;

			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			for (int i = 0; i < DataControl.iCharCount; i++)
			{
				builder.AddProduct(productDogPrefix + DataControl.GetNameChar(i).ToLower(), ProductType.NonConsumable);
			}

			// The point pack ids come from this prefab's buySlotIds, so that array must hold the
			// same ids the BuyPoint screen passes to BuyPoint.
			BuyPoint buyPoint = Resources.Load<GameObject>("Prefabs/Game/BuyPoint").GetComponent<BuyPoint>();
			for (int i = 0; i < buyPoint.buySlotIds.Length; i++)
			{
				builder.AddProduct(buyPoint.buySlotIds[i], ProductType.Consumable);
			}

			UnityPurchasing.Initialize(this, builder);
		}
	}

	public static void BuyDog(int index, ResultDelegate _resultDelegate)
	{
		Inst.Buy(productDogPrefix + DataControl.GetNameChar(index).ToLower(), _resultDelegate);
	}

	public static void BuyPoint(string productId, ResultDelegate _resultDelegate)
	{
		Inst.Buy(productId, _resultDelegate);
	}

	/// <summary>
	/// Each restored product goes to _restoreDelegate, and the store's end to _endDelegate.
	/// </summary>
	public static void RestoreDog(ResultDelegate _restoreDelegate, ResultDelegateEnd _endDelegate)
	{
		if (Inst.extensionProvider == null)
		{
			_endDelegate();
			return;
		}

		Inst.restoreDelegate = _restoreDelegate;
		// The restore callback is cleared only when the store reports the end, so purchases
		// processed after that go back to the buy callback.
		Inst.extensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) => {
			Inst.restoreDelegate = null;
			_endDelegate();
		});
	}

	public static string GetLocalizePrice(string productId)
	{
		if (Inst.storeController == null) return null;

		Product product = Inst.storeController.products.WithID(productId);
		return product == null ? null : product.metadata.localizedPriceString;
	}

	public static void SendTapjoyPurchaseResult()
	{
		Product product = Inst.lastProduct;
		if (product == null) return;

		TapjoyUnity.Tapjoy.TrackPurchase(product.definition.id, product.metadata.isoCurrencyCode, (double)product.metadata.localizedPrice, null);
	}

	private void Buy(string productId, ResultDelegate _resultDelegate)
	{
		if (storeController == null)
		{
			_resultDelegate(false, null);
			return;
		}

		// A second Buy before the first one is answered replaces this callback, and the first
		// caller then hears nothing.
		resultDelegate = _resultDelegate;
		storeController.InitiatePurchase(productId);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		extensionProvider = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("IapControl.OnInitializeFailed : " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		lastProduct = e.purchasedProduct;

		// While a restore runs, every processed purchase goes to the restore callback, even a
		// fresh buy, and the buy callback is kept for later.
		ResultDelegate callback = restoreDelegate != null ? restoreDelegate : resultDelegate;
		if (restoreDelegate == null) resultDelegate = null;
		if (callback != null) callback(true, e);

		// Complete tells the store that the purchase is finished and needs no later confirmation.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.Log("IapControl.OnPurchaseFailed : " + reason);

		// Failures go only to the buy callback, never to a restore, and they pass null instead of
		// event args.
		ResultDelegate callback = resultDelegate;
		resultDelegate = null;
		if (callback != null) callback(false, null);
	}

	private static IapControl Inst
	{
		get
		{
			if(inst == null)
			{
				lock(lockObj)
				{
					if(inst == null)
					{
						inst = Factory.MakeIapControlDontDestroy();
					}
				}
			}

			return inst;
		}
	}
}
