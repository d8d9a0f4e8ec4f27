/*
 * Rewarded video ads through RevMob. Start opens a session, and the SessionIsStarted callback
 * creates the first rewarded video. ShowRewardedAd plays that video when revmobAds is set. On
 * completion the reward is added to "cash", a notice is shown for two seconds, and a new video is
 * prepared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class showAds : MonoBehaviour , IRevMobListener {
	
	public GameObject infoAddCash;
	public UnityEngine.UI.Text cash;
	
	

	[Header("-------------------------------")]
	public int kwotaPieniedzy;
	public bool revmobAds;
	
	
	private RevMob revmob;
	private RevMobFullscreen rewardedVideo;
	
	
	void Start() {
		revmob = RevMob.Start(REVMOB_APP_IDS, transform.name);
	}
	
	public void ShowRewardedAd() {
		if (!revmobAds) {
			StartCoroutine("czekajNaVideo");
		} else {
			// The video stays null until SessionIsStarted creates it, so taps before then do
			// nothing.
			if (rewardedVideo != null) {
				rewardedVideo.ShowRewardedVideo();
			}
		}
		
	}
	
	IEnumerator czekajNaVideo() {
		if (!revmobAds) {
			yield break;
		}
		
	}
	
	void dodajNagrode() {
		// Example: cash 100 and kwotaPieniedzy 50 store 150. The N1 format then shows it with one
		// decimal, as 150.0.
		PlayerPrefs.SetInt("cash", PlayerPrefs.GetInt("cash") + kwotaPieniedzy);
		cash.text = PlayerPrefs.GetInt("cash").ToString("N1");
		infoAddCash.SetActive(true);
		// wylaczInfo hides the notice after two seconds.
		Invoke("wylaczInfo", 2f);
	}
	
	void wylaczInfo() {
		infoAddCash.SetActive(false);
	}
	
	/// <summary>
	/// Maps the platform key to its RevMob app ID for RevMob.Start.
	/// </summary>
	private static readonly Dictionary<string,string> REVMOB_APP_IDS = new Dictionary<string, string> () { { "Android", "ANDROID_APP_ID" }, { "IOS", "APP_ID" } };
	
	public void SessionIsStarted() {
		rewardedVideo = revmob.CreateRewardedVideo();
	}
	
	public void RewardedVideoLoaded() {
	}
	
	
	
	public void RewardedVideoCompleted() {
		dodajNagrode();
		// Each completed video is replaced, so the next ShowRewardedAd has one to play.
		rewardedVideo = revmob.CreateRewardedVideo();
		
	}
	
	public void SessionNotStarted (string message)
	{
	}
	
	public void AdDidReceive (string revMobAdType)
	{
	}
	
	public void AdDidFail (string revMobAdType)
	{
	}
	
	public void AdDisplayed (string revMobAdType)
	{
	}
	
	public void UserClickedInTheAd (string revMobAdType)
	{
	}
	
	public void UserClosedTheAd (string revMobAdType)
	{
	}
	
	public void VideoLoaded ()
	{
	}
	
	public void VideoNotCompletelyLoaded ()
	{
	}
	
	public void VideoStarted ()
	{
	}
	
	public void VideoFinished ()
	{
	}
	
	public void RewardedVideoNotCompletelyLoaded ()
	{
	}
	
	public void RewardedVideoStarted ()
	{
	}
	
	public void RewardedVideoFinished ()
	{
	}
	
	public void RewardedPreRollDisplayed ()
	{
	}
}
