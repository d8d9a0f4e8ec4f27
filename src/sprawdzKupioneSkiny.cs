/*
 * Refreshes a shop list of skins or eyes, chosen by the skins flag. Each child after index 0 is an
 * item Toggle that starts non-interactable. OnEnable unlocks items whose PlayerPrefs keys exist
 * and reselects the saved choice. The purchase methods charge "monety", write a key and call
 * OnEnable again. restoreAll reaches this list through getInstance.
 */
using UnityEngine;
using UnityEngine.UI;

public class sprawdzKupioneSkiny : MonoBehaviour {

	public bool skins;

	int cenaSkinu;
	public infoMonet iMonet;

	public Transform buyAllSkins;
	


	/// <summary>
	/// Reassigned on every OnEnable, so it points to the list enabled most recently.
	/// </summary>
	public static sprawdzKupioneSkiny getInstance;

	public void OnEnable() {
		getInstance = this;
		if (skins) {
			for (int i = 1; i < transform.childCount; i++) { //pomin kolo gdzie jest check na none
				Transform child = transform.GetChild(i);
				Toggle t = child.GetComponent<Toggle>();
				
				// The "skins" flag unlocks every item, whatever per-item keys exist. Unlocking
				// removes the item's child at index 1.
				if (PlayerPrefs.HasKey("skins")) {
					if (t.interactable == false) {
						Destroy(child.GetChild(1).gameObject);
						child.GetComponent<Toggle>().interactable = true;
						hasSkins();
					}
				} else if (PlayerPrefs.HasKey("skinNr_" + i)) {
					if (t.interactable == false) {
						Destroy(child.GetChild(1).gameObject);
						child.GetComponent<Toggle>().interactable = true;
					}
				}
				
			}
			if (PlayerPrefs.HasKey("wybranySkin")) {
				// The saved value is the sibling index itself, as written by wybierzSkin.
				transform.GetChild(PlayerPrefs.GetInt("wybranySkin")).GetComponent<Toggle>().isOn = true;
			}
			// Toggle 0 is switched off after the saved choice has been switched on.
			transform.GetChild(0).GetComponent<Toggle>().isOn = false;
		} else {
			for (int i = 1; i < transform.childCount; i++) { //pomin kolo gdzie jest check na none
				Transform child = transform.GetChild(i);
				Toggle t = child.GetComponent<Toggle>();
				
				if (PlayerPrefs.HasKey("eyesNr_" + i)) {
					if (t.interactable == false) {
						Destroy(child.GetChild(1).gameObject);
						// Destroy takes effect only at the end of the frame, so GetChild(2) still
						// refers to the original second overlay.
						Destroy(child.GetChild(2).gameObject);
						child.GetComponent<Toggle>().interactable = true;

					}
				}
				
			}
			if (PlayerPrefs.HasKey("wybraneOczy")) {
				// The +1 undoes the -1 in wybierzEyes. For example, a stored 2 selects child 3.
				transform.GetChild(PlayerPrefs.GetInt("wybraneOczy") + 1).GetComponent<Toggle>().isOn = true;
			}
			transform.GetChild(0).GetComponent<Toggle>().isOn = false;
		}
	}

	public void hasSkins() {
		// Marks the buy-all button as bought: it turns white, its first child is hidden and its
		// Button is removed. The null check prevents a second removal on repeated calls.
		buyAllSkins.transform.GetComponent<Image>().color = Color.white;
		buyAllSkins.transform.GetChild(0).gameObject.SetActive(false);
		if(buyAllSkins.GetComponent<Button>() != null) {
			Destroy(buyAllSkins.GetComponent<Button>());
		}
	}

	public void kupWszystko() {
		// Sets the flag without charging any coins.
		PlayerPrefs.SetInt("skins", 1);
		hasSkins();
		OnEnable();
	}
	
	public void kupSkin(Transform nrSkinu) {
		// The price is the name of child 2's first child. For example, the name "150" costs 150
		// coins, and a non-numeric name makes int.Parse throw.
		cenaSkinu = int.Parse(nrSkinu.GetChild(2).GetChild(0).name);
		if (PlayerPrefs.GetInt("monety") >= cenaSkinu) {
			PlayerPrefs.SetInt("monety", PlayerPrefs.GetInt("monety") - cenaSkinu);
			iMonet.odswiez();
			// The key uses the sibling index, which is the same i that OnEnable checks.
			PlayerPrefs.SetInt("skinNr_" + nrSkinu.GetSiblingIndex(), 1);
			transform.GetComponent<AudioSource>().Play();
			OnEnable();
		}
	}
	
	public void wybierzSkin(Transform nrSkinu) {
		PlayerPrefs.SetInt("wybranySkin", nrSkinu.GetSiblingIndex());
	}


	
	
	public void kupEyes(Transform nrEyes) {
		cenaSkinu = int.Parse(nrEyes.GetChild(2).GetChild(0).name);
		if (PlayerPrefs.GetInt("monety") >= cenaSkinu) {
			PlayerPrefs.SetInt("monety", PlayerPrefs.GetInt("monety") - cenaSkinu);
			transform.GetComponent<AudioSource>().Play();
			iMonet.odswiez();
			PlayerPrefs.SetInt("eyesNr_" + nrEyes.GetSiblingIndex(), 1);
			OnEnable();
		}
	}
	
	public void wybierzEyes(Transform nrEyes) {
		PlayerPrefs.SetInt("wybraneOczy", nrEyes.GetSiblingIndex() - 1);
	}
}
