/*
 * Runs the iOS in-app purchase screen. Start stores this component in a static field, hides the
 * restore and no-ads buttons when their PlayerPrefs flags already exist, loads the store and
 * subscribes to the transaction and restore events. Purchased or restored products set PlayerPrefs
 * flags and update the UI through static helpers that reach the component through that field.
 * Start must therefore run before any store callback arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class restoreAll : MonoBehaviour {

	/// <summary>
	/// Static handle used by the static callback and the disable helpers. It is null until Start
	/// assigns it.
	/// </summary>
	private static restoreAll getInstance;
	
	public Image img;
	public Text txt;
	public Image imgRestore;
	public Text txtRestore;
	
	void Start() {
		// Must be assigned before the disable calls below, because they read this field.
		getInstance = this;
		if(PlayerPrefs.HasKey("restore")) {
			disableRestoreBtn();
		}
		if(PlayerPrefs.HasKey("noAds")) {
			disableAdBtn();
		}
		ISN_Singleton<IOSInAppPurchaseManager>.Instance.LoadStore();
		IOSInAppPurchaseManager.OnTransactionComplete += OnTransactionComplete;
		IOSInAppPurchaseManager.OnRestoreComplete += OnRestoreComplete;
	}
	
	
	/// <summary>
	/// Restoring works only once the LoadStore call from Start has finished. Before that, an error
	/// popup is shown instead.
	/// </summary>
	public void restore() {
		if(ISN_Singleton<IOSInAppPurchaseManager>.Instance.IsStoreLoaded) {
			ISN_Singleton<IOSInAppPurchaseManager>.Instance.RestorePurchases();
		}
		else {
			IOSNativePopUpManager.showMessage("Error: ", "Store is not loaded.");
		}
	}
	
	private void OnRestoreComplete (IOSStoreKitRestoreResult res) {
		if(res.IsSucceeded) { 
			IOSNativePopUpManager.showMessage("Success", "Restore Completed");
			// Saving this flag makes later Starts hide the restore button. Destroying the object
			// removes this handler's component.
			PlayerPrefs.SetInt("restore", 1);
			Destroy(gameObject);
		} else {
			IOSNativePopUpManager.showMessage("Error: " + res.Error.Code, res.Error.Description);
		}
	}


	public void buyProduct(string sku) {
		// Unlocks all skins for 500 of the "totalArmies" counter. For example, 620 leaves 120,
		// while 499 does nothing.
		if(PlayerPrefs.GetInt("totalArmies") >= 500) {
			PlayerPrefs.SetInt("skins", 1);
			sprawdzKupioneSkiny.getInstance.hasSkins();
			sprawdzKupioneSkiny.getInstance.OnEnable();
			PlayerPrefs.SetInt("totalArmies", PlayerPrefs.GetInt("totalArmies") - 500);
		}
	}
	
	static void OnTransactionComplete (IOSStoreKitResult result) {
		// Purchased and Restored handle both product IDs the same way. Other states and IDs are
		// ignored.
		switch(result.State) {
		case InAppPurchaseState.Purchased:
			switch (result.ProductIdentifier) {
			case "4554o445oi3":
				PlayerPrefs.SetInt("noAds", 1);
				disableAdBtn();
				break;
			case "9658489834":
				PlayerPrefs.SetInt("skins", 1);
				sprawdzKupioneSkiny.getInstance.hasSkins();
				sprawdzKupioneSkiny.getInstance.OnEnable();
				break;
			}
			break;
		case InAppPurchaseState.Restored: 
			switch (result.ProductIdentifier) {
			case "4554o445oi3":
				PlayerPrefs.SetInt("noAds", 1);
				disableAdBtn();
				break;
			case "9658489834":
				PlayerPrefs.SetInt("skins", 1);
				sprawdzKupioneSkiny.getInstance.hasSkins();
				sprawdzKupioneSkiny.getInstance.OnEnable();
				break;
			}
			break;
		}
	}

	static void disableAdBtn() {
		getInstance.img.enabled = false;
		getInstance.txt.enabled = false;
	}
	
	static void disableRestoreBtn() {
		getInstance.imgRestore.enabled = false;
		getInstance.txtRestore.enabled = false;
	}
}
