/*
 * Keeps a coin balance in the "monety" PlayerPrefs key, seeded with 2000 on first run, and shows
 * it on the first child's Text. Start subscribes to the Amazon purchase callback when the Amazon
 * flag is set and to the iOS transaction callback otherwise. Callers set the amount with
 * dodajMonety before kupMonety; a successful callback adds that amount, plays a sound and redraws.
 */
using UnityEngine;
using UnityEngine.UI;

public class infoMonet : MonoBehaviour {
    int liczbaMonet;
    public bool Amazon;
    string skuAmazon;
	void Start () {
        if (!PlayerPrefs.HasKey("monety")) {
            PlayerPrefs.SetInt("monety", 2000);
        }

        if(Amazon == true) {
            AMN_Singleton<SA_AmazonBillingManager>.instance.Initialize();
            AMN_Singleton<SA_AmazonBillingManager>.instance.OnPurchaseProductReceived += OnPurchaseProductReceived;
        }
        else {
            IOSInAppPurchaseManager.OnTransactionComplete += OnTransactionComplete;
        }
        odswiez();
    }

    public void odswiez() {
        transform.GetChild(0).GetComponent<Text>().text = PlayerPrefs.GetInt("monety").ToString();
    }
	
	public void dodajMonety(int liczba) {
        // Only stored; the coins are added when the purchase callback reports success.
        liczbaMonet = liczba;
    }

    public void kupMonety(string sku) {
        if (Amazon == true) {
            // With the Amazon flag set, the incoming product id is mapped to the Amazon product
            // name before buying.
            if (sku == "coins1000a") {
                skuAmazon = "coins1000";
            }
            else if (sku == "coins6000id") {
                skuAmazon = "coins6000";
            }
            else if (sku == "coins20000id") {
                skuAmazon = "coins20000";
            }
            else if (sku == "coins60000id") {
                skuAmazon = "coins60000";
            }
            else if (sku == "coins100000id") {
                skuAmazon = "coins100000";
            }
            AMN_Singleton<SA_AmazonBillingManager>.instance.Purchase(skuAmazon);
        }
        else {
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.BuyProduct(sku);
        }
        
    }

    void OnPurchaseProductReceived(AMN_PurchaseResponse result) {
        if (result.isSuccess) {
            transform.GetComponent<AudioSource>().Play();
            PlayerPrefs.SetInt("monety", PlayerPrefs.GetInt("monety") + liczbaMonet);
            odswiez();
        }
        else {
            // Failed Amazon purchases leave the balance unchanged.
            if (result.isFailure) {
            }
        }
    }

    void OnTransactionComplete(IOSStoreKitResult response) {
        Debug.Log("OnTransactionComplete: " + response.ProductIdentifier);
        Debug.Log("OnTransactionComplete: state: " + response.State);

        switch (response.State) {
            case InAppPurchaseState.Purchased:
                transform.GetComponent<AudioSource>().Play();
                PlayerPrefs.SetInt("monety", PlayerPrefs.GetInt("monety") + liczbaMonet);
                odswiez();
                break;
            // Restored, deferred and failed transactions leave the balance unchanged; only
            // Purchased adds coins.
            case InAppPurchaseState.Restored:
                break;
            case InAppPurchaseState.Deferred:
                break;
            case InAppPurchaseState.Failed:
                Debug.Log("Transaction failed with error, code: " + response.Error.Code);
                Debug.Log("Transaction failed with error, description: " + response.Error.Description);
                break;
        }
    }
}
