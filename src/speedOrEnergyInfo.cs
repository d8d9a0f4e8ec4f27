/*
 * Shows either the energy ("ANGER") or the speed counter, chosen by the energy flag. It also
 * spends energy and sells both counters for coins. kupEnergieUstawIlosc must set the amount before
 * kupEnergie or kupSpeed runs.
 */
using UnityEngine;

public class speedOrEnergyInfo : MonoBehaviour {
	public bool energy;
	public UnityEngine.UI.Text txt;
	public ctrlPostaci ctrl;
	public infoMonet iM;

	[HideInInspector]public int ilosc;

	void OnEnable() {
		if (energy) {
			// The first display seeds the counter with 10.
			if (!PlayerPrefs.HasKey("energy")) {
				PlayerPrefs.SetInt("energy", 10);
			}
			txt.text = "ANGER: +" + PlayerPrefs.GetInt("energy");
		} else {
			if (!PlayerPrefs.HasKey("speed")) {
				PlayerPrefs.SetInt("speed", 10);
			}
			txt.text = "SPEED: +" + PlayerPrefs.GetInt("speed");
		}
	}

	public void skorzystajZEnergii() {
		if (PlayerPrefs.GetInt("energy") > 0) {
			ctrl.odliczanyCzas += PlayerPrefs.GetInt("energy");
			// Subtracting the value from itself stores 0, so all energy is spent at once. For
			// example, an energy of 10 adds 10 to the timer.
			PlayerPrefs.SetInt("energy", PlayerPrefs.GetInt("energy") - PlayerPrefs.GetInt("energy"));
			txt.text = "ANGER:" + PlayerPrefs.GetInt("energy");
		}
	}

	/// <summary>
	/// The amount stays set between purchases until it is changed here.
	/// </summary>
	public void kupEnergieUstawIlosc(int i) {
		ilosc = i;
	}

	public void kupEnergie(int cena) {
		// Example: with monety 120, cena 100 and ilosc 5, coins drop to 20 and the counter rises
		// by 5.
		if (PlayerPrefs.GetInt("monety") >= cena) {
			PlayerPrefs.SetInt("monety", PlayerPrefs.GetInt("monety") - cena);
			transform.GetComponent<AudioSource>().Play();
			PlayerPrefs.SetInt("energy", PlayerPrefs.GetInt("energy") + ilosc);
			txt.text = "ANGER: +" + PlayerPrefs.GetInt("energy");
			iM.odswiez();
		}

	}

	public void kupSpeed(int cena) {
		if (PlayerPrefs.GetInt("monety") >= cena) {
			PlayerPrefs.SetInt("monety", PlayerPrefs.GetInt("monety") - cena);
			transform.GetComponent<AudioSource>().Play();
			PlayerPrefs.SetInt("speed", PlayerPrefs.GetInt("speed") + ilosc);
			txt.text = "SPEED: +" + PlayerPrefs.GetInt("speed");
			iM.odswiez();
		}
	}
}
