// Stand-in for the iOS native plugin: singletons, the StoreKit store, pop-ups and swipe gestures. The store
// answers unpaid: a purchase fails and a restore restores nothing, unless a test marks a product as paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ISN_Singleton<T> : MonoBehaviour where T : MonoBehaviour, new() {
	static T instance;
	public static T Instance {
		get {
			if (instance == null || instance.destroyed) {
				var holder = new GameObject(typeof(T).Name) { keep = true };
				instance = holder.AddComponent<T>();
			}
			return instance;
		}
	}
}

public enum ISN_SwipeDirection { Left, Right, Up, Down }
public enum InAppPurchaseState { Purchased, Restored, Deferred, Failed }

public class ISN_Error {
	public int Code;
	public string Description;
}

public class ISN_Result {
	public bool IsSucceeded;
	public ISN_Error Error;
}

public class IOSStoreKitRestoreResult : ISN_Result { }

public class IOSStoreKitResult {
	public string ProductIdentifier;
	public InAppPurchaseState State;
	public ISN_Error Error;
}

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager> {
	public static event Action<ISN_Result> OnStoreKitInitComplete;
	public static event Action<IOSStoreKitResult> OnTransactionComplete;
	public static event Action<IOSStoreKitRestoreResult> OnRestoreComplete;
	/// <summary>Products bought on this device; only a test adds to it.</summary>
	public static readonly HashSet<string> paid = new HashSet<string>();
	public bool IsStoreLoaded;
	public List<string> Products = new List<string>();

	internal static void Reset() {
		OnStoreKitInitComplete = null; OnTransactionComplete = null; OnRestoreComplete = null;
		paid.Clear();
	}
	public void LoadStore() => Engine.Later(() => {
		IsStoreLoaded = true;
		OnStoreKitInitComplete?.Invoke(new ISN_Result { IsSucceeded = true });
	});
	/// <summary>
	/// Answers at once, inside the call; the plugin's StoreKit result arrives later, from the
	/// device.
	/// </summary>
	public void BuyProduct(string productId) => OnTransactionComplete?.Invoke(paid.Contains(productId)
		? new IOSStoreKitResult { ProductIdentifier = productId, State = InAppPurchaseState.Purchased }
		: new IOSStoreKitResult { ProductIdentifier = productId, State = InAppPurchaseState.Failed, Error = new ISN_Error { Code = 2, Description = "Payment not made" } });
	public void RestorePurchases() {
		foreach (var id in paid) OnTransactionComplete?.Invoke(new IOSStoreKitResult { ProductIdentifier = id, State = InAppPurchaseState.Restored });
		OnRestoreComplete?.Invoke(new IOSStoreKitRestoreResult { IsSucceeded = true });
	}
}

public static class IOSNativePopUpManager {
	/// <summary>
	/// Only writes the title and message to the log, where the plugin shows a native iOS alert.
	/// </summary>
	public static void showMessage(string title, string message) => Debug.Log(title + " " + message);
}
