/*
 * Wraps Unity IAP for three consumable coin packs and one non-consumable product, and reports
 * outcomes to a single IAPListener. Start calls InitializePurchasing, and Unity IAP answers
 * through OnInitialized, which stores the controller and extension provider that IsInitialized,
 * GetPrice, buying and restoring depend on. Purchase results then arrive through ProcessPurchase
 * or OnPurchaseFailed, and each path ends in OnPurchased, OnPurchaseFailed or OnRestoreFailed on
 * the listener when one is set.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine;

public class IAPManager : MonoBehaviour, IStoreListener {

	/// <summary>
	/// Set by the first Awake; any later IAPManager destroys its whole GameObject.
	/// </summary>
	public static IAPManager instance { get; set; }	

	public static string STAR_COIN_100 = "100starcoin";
	public static string STAR_COIN_200 = "200starcoin";
	public static string STAR_COIN_300 = "300starcoin";
	public static string NO_ADS = "noads";
    
    public static int REAL_VALUE_START_COIN_100 = 2000;
    public static int REAL_VALUE_START_COIN_200 = 5000;
    public static int REAL_VALUE_START_COIN_300 = 10000;

    private IAPListener iapListener;

	private IStoreController m_StoreController;          // The Unity Purchasing system.
	private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	void Awake() {
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
	}

	public void SetIAPListener(IAPListener listener) {
		iapListener = listener;
	}

	void Start() {

		if (m_StoreController == null)
		{
			InitializePurchasing();
		}
	}

	public void InitializePurchasing() 
	{
		if (IsInitialized())
		{
			return;
		}

		// The IDs registered here must match the strings compared in ProcessPurchase and
		// OnPurchaseFailed; the store replies asynchronously, so purchases are refused until
		// OnInitialized runs.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		builder.AddProduct(STAR_COIN_100, ProductType.Consumable);
		builder.AddProduct(STAR_COIN_200, ProductType.Consumable);
		builder.AddProduct(STAR_COIN_300, ProductType.Consumable);
		builder.AddProduct(NO_ADS, ProductType.NonConsumable);

		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// Reads the store's localized price string by dereferencing the controller directly, so it
	/// only works after OnInitialized has stored it.
	/// </summary>
	public string GetPrice(string productId) {
		return m_StoreController.products.WithID(productId).metadata.localizedPriceString;
	}

	/// <summary>
	/// Both references are set together in OnInitialized; OnInitializeFailed leaves them null, so
	/// every purchase attempt then reports failure to the listener.
	/// </summary>
	public bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}


	public void BuyStarCoin100() {
		BuyProductID(STAR_COIN_100);
	}

	public void BuyStarCoin200() {
		BuyProductID(STAR_COIN_200);
	}

	public void BuyStarCoin300() {
		BuyProductID(STAR_COIN_300);
	}

	public void BuyNoAds() {
		BuyProductID (NO_ADS);
	}

	/// <summary>
	/// Failures found before the store is asked (not initialized, unknown or unavailable product)
	/// are reported synchronously; otherwise the result comes later through ProcessPurchase or
	/// OnPurchaseFailed.
	/// </summary>
	private void BuyProductID(string productId) {
		
		if (IsInitialized())
		{
			Product product = m_StoreController.products.WithID(productId);
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
				m_StoreController.InitiatePurchase(product);
			}
			else
			{
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				NotifyListenerPurchaseFail ();
			}
		}
		else
		{
			Debug.Log("BuyProductID FAIL. Not initialized.");
			NotifyListenerPurchaseFail ();
		}
	}

	/// <summary>
	/// Only Apple players restore here; other platforms log and return without notifying the
	/// listener.
	/// </summary>
	public void RestorePurchases() {

		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");

			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				// A true result is treated as restoring the ads removal product, so NO_ADS is sent
				// to the listener.
				if (result) {
					NotifyListener(NO_ADS);	
				} else {
					NotifyListenerRestoreFailed ();
				}
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}
		
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized: PASS");

		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}


	public void OnInitializeFailed (InitializationFailureReason error)
	{

		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	/// <summary>
	/// Returning Complete for every product, including unrecognized IDs and when no listener is
	/// set, tells Unity IAP the transaction is finished; a missing listener is only logged.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		if (iapListener == null) {
			Debug.LogError ("No IAPListener");
		}

		if (String.Equals(args.purchasedProduct.definition.id, STAR_COIN_100, StringComparison.Ordinal))
		{
			Debug.Log (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			NotifyListener(STAR_COIN_100);	
		}
		else if (String.Equals(args.purchasedProduct.definition.id, STAR_COIN_200, StringComparison.Ordinal))
		{
			Debug.Log (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			NotifyListener(STAR_COIN_200);	
		}
		else if (String.Equals(args.purchasedProduct.definition.id, STAR_COIN_300, StringComparison.Ordinal))
		{
			Debug.Log (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			NotifyListener(STAR_COIN_300);	
		}
		else if (String.Equals(args.purchasedProduct.definition.id, NO_ADS, StringComparison.Ordinal)) {

			Debug.Log (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
			NotifyListener(NO_ADS);	
		}
		else
		{
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}

		return PurchaseProcessingResult.Complete;
	}

	private void NotifyListener(string productId) {
		if (iapListener != null) {
			iapListener.OnPurchased (productId);
		}
	}

	private void NotifyListenerPurchaseFail() {
		if (iapListener != null) {
			iapListener.OnPurchaseFailed ();
		}
	}

	private void NotifyListenerRestoreFailed() {
		if (iapListener != null) {
			iapListener.OnRestoreFailed ();
		}
	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

		// For the non-consumable product a DuplicateTransaction failure means it is already owned,
		// so it is reported as purchased; every other failure goes to OnPurchaseFailed.
		if (String.Equals(product.definition.id, NO_ADS, StringComparison.Ordinal) && 
			failureReason.Equals (PurchaseFailureReason.DuplicateTransaction)) {
			if (iapListener != null) {
				Debug.Log ("already purchased");
				iapListener.OnPurchased (NO_ADS);
			}
		} else {
			if (iapListener != null) {
				iapListener.OnPurchaseFailed ();
			}
		}


	}
}
