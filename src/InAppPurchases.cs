using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sets up the store with the one non-consumable product that unlocks the game. A purchase, or a
/// restored one, unlocks it and thanks the player; a failed one says so. Either dialog closes into
/// Game's purchase callbacks. The first instance becomes the static singleton.
/// </summary>
public class InAppPurchases : MonoBehaviour, IStoreListener {

	public static InAppPurchases instance;

	public const string PRODUCT_UNLOCK = "unlock_full_game";

	private IStoreController storeController;
	private IExtensionProvider storeExtensions;

	void Start() {
		if (instance != null) {
			Destroy(this);
			return;
		}
		instance = this;

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(PRODUCT_UNLOCK, ProductType.NonConsumable);
		UnityPurchasing.Initialize(this, builder);
	}

	public void BuyNonConsumable() {
		if (storeController == null) {
			OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable);
			return;
		}
		storeController.InitiatePurchase(PRODUCT_UNLOCK);
	}

	/// <summary>
	/// Each restored product comes back through ProcessPurchase.
	/// </summary>
	public void RestorePurchases() {
		if (storeExtensions == null) {
			return;
		}
		storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => Debug.Log("Restore purchases finished: " + result));
	}

	public string GetProductPriceString() {
		if (storeController == null) {
			return "";
		}
		return storeController.products.WithID(PRODUCT_UNLOCK).metadata.localizedPriceString;
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		storeController = controller;
		storeExtensions = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error) {
		Debug.Log("Store initialization failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		if (e.purchasedProduct.definition.id == PRODUCT_UNLOCK) {
			Settings.SetUnlocked(true);
			Dialog.instance.ShowDialog(Dialog.TYPE.THANK_YOU_PURCHASE, Game.instance.PurchaseFinishedCallbackSuccess);
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason) {
		Debug.Log("Purchase failed: " + reason);
		Dialog.instance.ShowDialog(Language.GetText(25), Game.instance.PurchaseFinishedCallbackFailed);
	}
}
