/*
 * Wraps Unity IAP for one non-consumable product, "unlock_full_version". Initialize registers it
 * for Google Play and the Apple App Store and starts UnityPurchasing with this object as listener.
 * OnInitialized stores the controller and extensions and runs CheckProducts, which grants the
 * unlock in player data when a receipt exists. Purchase outcomes are reported through
 * EVENT__IN_APP_PURCHASE_COMPLETE with true or false. PurchaseUnlockFullVersion, GetProductPrice
 * and RestoreTransactions rely on fields set during a successful initialization.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class MyIAPManager : Singleton<MyIAPManager>, IStoreListener
{
	private IStoreController controller;
	private IExtensionProvider extensions;
	
	private Product fullVersionProduct;
	
	protected MyIAPManager () : base () {}
	
	public void Initialize () {
		var builder = ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());
		builder.AddProduct("unlock_full_version", ProductType.NonConsumable, new IDs {
	                	{ "unlock_full_version", "GooglePlay"  },	
	                	{ "unlock_full_version", "AppleAppStore" },
	        });
		UnityPurchasing.Initialize(this, builder);
	}
	
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions) {
		this.controller = controller;
		this.extensions = extensions;
		
		Debug.Log("IAP initialized");
		CheckProducts();
	}
	
	public void CheckProducts() {
		// fullVersionProduct ends up as the last product listed; with the single registered
		// product, that is the unlock.
		foreach(Product item in controller.products.all) {
			Debug.Log(item.availableToPurchase);
			Debug.Log(item.metadata.localizedTitle);
			Debug.Log(item.metadata.localizedDescription);
			Debug.Log(item.metadata.localizedPriceString);
			Debug.Log(item.definition.id);
			Debug.Log(item.definition.storeSpecificId);
			Debug.Log(item.definition.type);
			
			if(item.receipt != null) {
				Debug.Log("We already have this item!");
				
				// Acting only when the flag is unset keeps repeated checks from saving again or
				// raising the event twice.
				if(!Singleton<GameManager>.Instance.playerData.general.fullVersionUnlocked) {
					Debug.Log("But does not apear in our DB - taking care of that!");
					
					Singleton<GameManager>.Instance.playerData.general.fullVersionUnlocked = true;
					// Granting the unlock also refills energy to its maximum before the data is
					// saved.
					Singleton<GameManager>.Instance.playerData.energySystem.currentCount = Singleton<GameManager>.Instance.playerData.energySystem.maxCount;
					Singleton<GameManager>.Instance.SaveData();
					
					Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__IN_APP_PURCHASE_COMPLETE, true);
				}
			}
			
			//grab the reference to the full version item
			fullVersionProduct = item;
		}
	}
	
	public void OnInitializeFailed (InitializationFailureReason error) {
		Debug.Log("IAP initialization failed (" + error.ToString() + ")");
	}
	
	//define what happens when a purchase is successful
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e) {
		Debug.Log("Purchace complete!");
		
		Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__IN_APP_PURCHASE_COMPLETE, true);
		
		// ProcessPurchase does not change player data itself; it only raises the event with true
		// and marks the purchase as finished.
		return PurchaseProcessingResult.Complete;
	}
	
	//define what happens when a purchase fails
	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason) {
		Debug.Log("Purchase failed: " + failureReason.ToString());
		Singleton<EventManagerScript>.Instance.TriggerEvent(EventManagerScript.EVENT__IN_APP_PURCHASE_COMPLETE, false);
	}
	
	//call the purchase of the full version
	public void PurchaseUnlockFullVersion () {
		// Needs fullVersionProduct, which is set only by CheckProducts.
		controller.InitiatePurchase(fullVersionProduct);
	}
	
	//Get currency and price string format
	public string GetProductPrice() {
		return fullVersionProduct.metadata.localizedPriceString;
	}
	
	//restore purchases
	public void RestoreTransactions () {
		//only available on iOS and OS X
		//restoration is not neccessarry for android - it is all managed 
		//by developer console and google play based on apk signature key
		extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) => {
			// A successful restore reruns CheckProducts, so any restored receipt grants the
			// unlock.
			Debug.Log("Transactions restored: " + result);
			if(result) {
				CheckProducts();
			}
		});
	}
}
