// Stand-in for the Amazon in-app billing plugin. It answers unpaid: a purchase fails unless a test marks the SKU as paid.
using System;
using System.Collections.Generic;

public class AMN_Singleton<T> where T : new() {
	public static T instance = new T();
}

public class AMN_PurchaseResponse {
	public bool isSuccess, isFailure;
}

public class SA_AmazonBillingManager {
	/// <summary>SKUs bought on this device; only a test adds to it.</summary>
	public readonly HashSet<string> paid = new HashSet<string>();
	public event Action<AMN_PurchaseResponse> OnPurchaseProductReceived;
	public void Initialize() { }
	public void Purchase(string sku) {
		bool ok = paid.Contains(sku);
		OnPurchaseProductReceived?.Invoke(new AMN_PurchaseResponse { isSuccess = ok, isFailure = !ok });
	}
}
