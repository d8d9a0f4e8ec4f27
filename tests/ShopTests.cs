/*
 * Checks coin packs, the anger, speed, skin and eye shops, restore, rewarded ads and swipe input.
 * Each test sends commands to the host and reads back shown text, PlayerPrefs values, UI
 * components and captured log output. Store purchases succeed only for product ids added to the
 * static paid sets. Most tests first wait briefly so the scene finishes starting before any click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : Play {
	[Fact]
	public void CoinPacksAreAddedOnlyWhenPaid() {
		Assert.Contains("CoinsText: 2000", Do("wait 0.05"));
		// The pack is only requested here; without payment the balance stays at 2000.
		Do("click Coins dodajMonety 6000", "click Coins kupMonety coins6000id");
		Assert.Equal(2000, Pref("monety"));
		Assert.Contains("Transaction failed with error, description: Payment not made", log.ToString());
		IOSInAppPurchaseManager.paid.Add("coins6000id");
		// Once paid: 2000 + 6000 = 8000.
		Assert.Contains("CoinsText: 8000", Do("click Coins kupMonety coins6000id"));
		Assert.True(Get<AudioSource>("Coins").isPlaying);
	}

	[Fact]
	public void AmazonStoreIsAskedForTheMappedSku() {
		Get<infoMonet>("Coins").Amazon = true;
		// Paid holds coins20000 while the click passes coins20000id, so the later success relies
		// on that id being mapped.
		AMN_Singleton<SA_AmazonBillingManager>.instance.paid.Add("coins20000");
		Do("wait 0.05", "click Coins dodajMonety 20000", "click Coins kupMonety coins6000id");
		Assert.Equal(2000, Pref("monety"));
		Do("click Coins kupMonety coins20000id");
		Assert.Equal(22000, Pref("monety"));
	}

	[Fact]
	public void AngerAndSpeedAreBoughtWithCoins() {
		Assert.Contains("EnergyShopText: ANGER: +10", Do("wait 0.05", "show EnergyShop"));
		// Amount 5 at a price of 300: anger goes from 10 to 15, coins 2000 - 300 = 1700.
		Assert.Contains("EnergyShopText: ANGER: +15", Do("click EnergyShop kupEnergieUstawIlosc 5", "click EnergyShop kupEnergie 300"));
		Assert.Equal(1700, Pref("monety"));
		Assert.Contains("SpeedShopText: SPEED: +10", Do("show SpeedShop"));
		// Speed +3 for 200: 1700 - 200 = 1500.
		var shown = Do("click SpeedShop kupEnergieUstawIlosc 3", "click SpeedShop kupSpeed 200");
		Assert.Contains("SpeedShopText: SPEED: +13", shown);
		Assert.Contains("CoinsText: 1500", shown);
	}

	[Fact]
	public void NothingIsTakenWithoutEnoughCoins() {
		Do("wait 0.05");
		// Set after start-up so that a balance of 100 is below the prices used here.
		PlayerPrefs.SetInt("monety", 100);
		Do("show EnergyShop", "click EnergyShop kupEnergieUstawIlosc 5", "click EnergyShop kupEnergie 300", "show Skins", "click Skins kupSkin Skin2");
		Assert.Equal(100, Pref("monety"));
		Assert.Equal(10, Pref("energy"));
		Assert.False(Get<Toggle>("Skin2").interactable);
	}

	[Fact]
	public void SkinsAndEyesAreBoughtAndChosen() {
		// Skin2 costs 300, leaving 1700.
		Do("wait 0.05", "show Skins", "click Skins kupSkin Skin2", "click Skins wybierzSkin Skin2");
		Assert.Equal(1700, Pref("monety"));
		Assert.True(Get<Toggle>("Skin2").interactable);
		Assert.False(Get<Toggle>("Skin3").interactable);
		Assert.Equal(2, Pref("wybranySkin"));
		Do("hide Skins", "show Skins");
		Assert.True(Get<Toggle>("Skin2").isOn);
		// Eyes2 costs 200, leaving 1500; its stored choice is 1, not 2.
		Do("show Eyes", "click Eyes kupEyes Eyes2", "click Eyes wybierzEyes Eyes2");
		Assert.Equal(1500, Pref("monety"));
		Assert.True(Get<Toggle>("Eyes2").interactable);
		Assert.Equal(1, Pref("wybraneOczy"));
		// Buying all unlocks the remaining skins and removes the Button component, while the Image
		// stays and turns white.
		Do("hide Eyes", "hide Skins", "show Skins", "click Skins kupWszystko");
		Assert.True(Get<Toggle>("Skin3").interactable);
		Assert.Equal(Color.white, Get<Image>("BuyAllSkins").color);
		Assert.Null(Get<Button>("BuyAllSkins"));
	}

	[Fact]
	public void RestoreNeedsTheLoadedStoreAndRestoresPaidProducts() {
		var noAds = Get<Image>("NoAdsButton");
		// Without the initial wait the store is not loaded yet, so restore only logs.
		Do("click Restore restore");
		Assert.Contains("Store is not loaded.", log.ToString());
		IOSInAppPurchaseManager.paid.Add("4554o445oi3");
		// The restored product sets noAds and disables the no-ads image, and the Restore object is
		// then gone.
		Do("wait 0.05", "click Restore restore");
		Assert.Equal(1, Pref("noAds"));
		Assert.False(noAds.enabled);
		Assert.Equal(1, Pref("restore"));
		Assert.Null(Find("Restore"));
	}

	[Fact]
	public void SkinsUnlockWhenPaidOrFor500Armies() {
		Do("wait 0.05", "show Skins", "click Coins kupMonety 9658489834");
		Assert.False(Get<Toggle>("Skin3").interactable);
		// At 400 armies the skins purchase is refused; at 600 it unlocks Skin3 and takes 500,
		// leaving 100.
		PlayerPrefs.SetInt("totalArmies", 400);
		Do("click Restore buyProduct skins");
		Assert.False(Get<Toggle>("Skin3").interactable);
		PlayerPrefs.SetInt("totalArmies", 600);
		Do("click Restore buyProduct skins");
		Assert.True(Get<Toggle>("Skin3").interactable);
		Assert.Equal(100, Pref("totalArmies"));
		// Prefs are wiped and the host restarted to check the paid path from a clean state.
		PlayerPrefs.DeleteAll();
		Host.Start(prefs);
		IOSInAppPurchaseManager.paid.Add("9658489834");
		Do("wait 0.05", "show Skins", "click Coins kupMonety 9658489834");
		Assert.True(Get<Toggle>("Skin3").interactable);
	}

	[Fact]
	public void RewardedAdAddsCash() {
		// The reward shows CashAdded, which is hidden again after a later wait.
		Do("wait 1.1", "click Ads ShowRewardedAd");
		Assert.Contains("Cash: 100.0", Do("wait 1"));
		Assert.True(Find("CashAdded").activeInHierarchy);
		Do("wait 2.1");
		Assert.False(Find("CashAdded").activeInHierarchy);
		// With this flag off, a second ad adds no cash, so the stored total stays 100.
		Get<showAds>("Ads").revmobAds = false;
		Do("click Ads ShowRewardedAd", "wait 1.1");
		Assert.Equal(100, Pref("cash"));
	}

	[Fact]
	public void SwipeMessagesRaiseOnSwipe() {
		var seen = new List<ISN_SwipeDirection>();
		ISN_GestureRecognizer.Instance.OnSwipe += seen.Add;
		var native = GameObject.Find("ISN_GestureRecognizer");
		// "2" is raised as Up; "up" fails number parsing, which is logged, and raises nothing.
		native.SendMessage("OnSwipeAction", "2");
		native.SendMessage("OnSwipeAction", "up");
		Assert.Equal(new[] { ISN_SwipeDirection.Up }, seen);
		Assert.Contains("FormatException", log.ToString());
	}
}
