/*
 * Drives the path from startup through lobby to room in a networked game. Start stores a static
 * Instance, checks internet reachability once, and polls every second, reconnecting to Photon
 * whenever the state reads Disconnected. Reaching the master server starts a coroutine that waits
 * for Connected and fills in the nick, then joins the lobby, where the rewarded-video session
 * begins. stworzNowyPokoj joins the first room that is not full or creates one; on joining, the
 * player spawns and, if master client, scatters scene objects. Stats live in PlayerPrefs and are
 * mirrored into menuTxts, whose indices 0 to 3 must exist.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class multi_connection : Photon.MonoBehaviour {

	public Text status;
	public GameObject camTitle;
	public GameObject menuPanel;
	public GameObject play;
	public GameObject postacieDoWyboru;
	public GameObject nick;
	public GameObject roomPanel;
	public InputField iField;
	public InputField polePokoju;
	public Transform siatka;
	public GameObject infoText;
	public Text infoConn;
	private WWW www;
	public int liczbaWiosek = 900;
	public GameObject miejsceDlaMydelek;
	public Text score;
	public Text[] menuTxts;
	public Transform spawnPoint;
	private RevMob revmob;
	/// <summary>
	/// Keyed by platform name and handed to RevMob.Start in OnJoinedLobby.
	/// </summary>
	private static readonly Dictionary<string, string> REVMOB_APP_IDS = new Dictionary<string, string> {
		{ "Android", "YOUR_ANDROID_REVMOB_APP_ID" },
		{ "IOS", "YOUR_IOS_REVMOB_APP_ID" }
	};
	private RevMobFullscreen rewardedVideo;
	[HideInInspector]
	public static multi_connection Instance;
	public GameObject claimReward;

	/// <summary>
	/// Only read in stworzNowyPokoj, where it becomes the lobby-visible "m" room property.
	/// </summary>
	private string mode;
	private void Awake(){
		
	}
	// Use this for initialization
	void Start () {
		Instance = this;
		StartCoroutine ("sprawdzPolaczenieNet");
		InvokeRepeating ("sprawdz", 0, 1);
		// A first run is detected by the absence of "score"; the else branch seeds "score" and
		// "totalArmies" to 0.
		if (PlayerPrefs.HasKey ("score")) {
			menuTxts [2].text = string.Format("Best record: {0}",PlayerPrefs.GetInt ("bestRecord"));
			menuTxts [3].text = string.Format ("Total armies: {0}", PlayerPrefs.GetInt ("totalArmies"));
		} else {
			menuTxts [2].text = "Best record: 0";
			menuTxts [3].text = "Total armies: 0";
			if (score != null) {
				score.text = "TOP SCORE\n" + 0;
			}
			PlayerPrefs.SetInt ("score", 0);
			PlayerPrefs.SetInt ("totalArmies", 0);
		}
		ustawSpeedIAnger ();
	}

	/// <summary>
	/// Shows the video prepared in OnJoinedLobby or by the callbacks below; does nothing if none
	/// exists yet.
	/// </summary>
	public void ShowRewardedAd() {
		if(rewardedVideo != null)
			rewardedVideo.ShowRewardedVideo();
	}

	/// <summary>
	/// Requires revmob from OnJoinedLobby; replaces rewardedVideo with a plain video, which the
	/// completion callbacks later swap back for a rewarded one.
	/// </summary>
	public void ShowVideoAd() {
		rewardedVideo = revmob.CreateVideo ();
		if(rewardedVideo != null)
			rewardedVideo.ShowVideo();
	}

	/// <summary>
	/// Adds 100 to totalArmies, e.g. 250 becomes 350, then refreshes the menu text.
	/// </summary>
	private void dodajNagrode(){
		claimReward.SetActive (true);
		PlayerPrefs.SetInt ("totalArmies", PlayerPrefs.GetInt ("totalArmies") + 100);
		menuTxts [3].text = string.Format ("Total armies: {0}", PlayerPrefs.GetInt ("totalArmies"));
	}

	/// <summary>
	/// Seeds speed and energy to 10 only when speed is missing, so existing values are kept.
	/// </summary>
	public void ustawSpeedIAnger(){
		if(!PlayerPrefs.HasKey("speed")){
			PlayerPrefs.SetInt ("speed", 10);
			PlayerPrefs.SetInt ("energy", 10);
		}
		menuTxts [0].text = "Speed: " + PlayerPrefs.GetInt ("speed");
		menuTxts [1].text = "Anger: " + PlayerPrefs.GetInt ("energy");
	}
		
	/// <summary>
	/// Both failure callbacks reload the current scene, which restarts this flow from Start.
	/// </summary>
	public virtual void OnConnectionFail(){
		Application.LoadLevel (Application.loadedLevel);
	}
	public virtual void OnDisconnectedFromPhoton(){
		Application.LoadLevel (Application.loadedLevel);
	}

	/// <summary>
	/// Runs every second via InvokeRepeating and compares the state's name as text.
	/// </summary>
	void sprawdz(){
		if(PhotonNetwork.connectionState.ToString() == "Disconnected"){
			StartCoroutine ("polaczZPhoton");
		}
	}

	/// <summary>
	/// Any request error counts as offline; this check runs only once, from Start.
	/// </summary>
	IEnumerator sprawdzPolaczenieNet(){
		www = new WWW ("http://google.com");
		yield return www;
		if(www.error != null){
			infoConn.text = "ERROR (001): NO INTERNET CONNECTION.";
		}else{
			infoConn.text = string.Empty;
		}
	}

	IEnumerator polaczZPhoton(){
		// Only begins connecting; the text shows the state right after the call, and success
		// arrives later through OnConnectedToMaster.
		PhotonNetwork.ConnectUsingSettings ("v4.2");
		status.text = "CONNECTION STATE: " + PhotonNetwork.connectionState.ToString ();
		yield return null;
	}

	public virtual void OnConnectedToMaster(){
		status.text = "CONNECTION STATE: " + PhotonNetwork.connectionState.ToString ();
		StartCoroutine ("sprawdzPolaczenie");

		PhotonNetwork.JoinLobby();
	}

	public virtual void OnPhotonRandomJoinFailed(){
	}

	public virtual void OnJoinedLobby(){
		Debug.Log (revmob == null);
		revmob = RevMob.Start (REVMOB_APP_IDS, transform.name);
		// Keeps an existing video across repeated lobby joins.
		if (rewardedVideo == null) {
			rewardedVideo = revmob.CreateRewardedVideo ();
		}
	}

	public void OnJoinedRoom(){
		// If another player already uses this nick, a number derived from the tick count is
		// appended, e.g. tick 12345 gives 12345 % 99 = 69.
		foreach(PhotonPlayer pp in PhotonNetwork.playerList){
			if(pp.name == PlayerPrefs.GetString("nick") && !pp.isLocal){
				PhotonNetwork.player.name = PlayerPrefs.GetString("nick") + Environment.TickCount%99;
				break;
			}
		}
		// Random.Range with ints excludes its maximum, so each child index of spawnPoint can be
		// picked.
		PhotonNetwork.Instantiate ("postac-multiplayer", spawnPoint.GetChild (UnityEngine.Random.Range (0, spawnPoint.childCount)).position, Quaternion.identity, 0);
		Hashtable hp;
		hp = new Hashtable{{"pkt", 0}};
		PhotonNetwork.player.SetCustomProperties (hp);
		Destroy (menuPanel);
		Destroy (camTitle);

		 // Only the master client creates the villages, as scene objects, so they are made once
		 // per room.
		 if(PhotonNetwork.isMasterClient){
		 	stworzMydelka ();
		}
	}

	void stworzMydelka(){
		Mesh _mesh = miejsceDlaMydelek.GetComponent<MeshFilter>().mesh;
		// For each placement, picks a random mesh vertex in world space, jitters it up to 20 on x
		// and 4 on z at height 0.80, and casts straight down, retrying with new points until the
		// ray hits a collider; the village is placed at the hit point, turned 90 degrees about x.
		for(int i = 0; i < liczbaWiosek; i++){
			Vector3[] vs = _mesh.vertices;
			Vector3 vec =  miejsceDlaMydelek.transform.TransformPoint(vs[UnityEngine.Random.Range(0, vs.Length)]);
			vec = new Vector3 (vec.x + UnityEngine.Random.Range (-20f, 20f), 0.80f, vec.z + UnityEngine.Random.Range(-4f, 4f));
			RaycastHit hit;
			Physics.Raycast (vec, Vector3.down, out hit, Mathf.Infinity);
			while(hit.collider == null){
				vec = miejsceDlaMydelek.transform.TransformPoint (vs [UnityEngine.Random.Range (0, vs.Length)]);
				vec = new Vector3 (vec.x + UnityEngine.Random.Range (-20f, 20f), 0.80f, vec.z + UnityEngine.Random.Range (-4f, 4f));
				Physics.Raycast (vec, Vector3.down, out hit, Mathf.Infinity);
			}
			PhotonNetwork.InstantiateSceneObject ("village", (hit.point), Quaternion.Euler(Vector3.right*90), 0, null);
		}
	}

	IEnumerator sprawdzPolaczenie(){
		// Polls each frame until the state name is exactly Connected.
		while(PhotonNetwork.connectionState.ToString() != "Connected"){
			yield return null;
		}
		infoConn.text = string.Empty;
		nick.SetActive (true);
		// A new player gets "quest" plus a tick-derived number, saved so later runs reuse it.
		if(!PlayerPrefs.HasKey("nick")){
			iField.text = "quest"+Environment.TickCount%99;
			PlayerPrefs.SetString ("nick", iField.text);
			PhotonNetwork.player.name = iField.text;
		}else{
			iField.text = PlayerPrefs.GetString ("nick");
			PhotonNetwork.player.name = iField.text;
		}
	}
		
	static void OnStoreKitInitComplete(ISN_Result result) {
		// Unsubscribes itself so only one init result is handled.
		IOSInAppPurchaseManager.OnStoreKitInitComplete -= OnStoreKitInitComplete;

		if(result.IsSucceeded) {
			Debug.Log("Inited successfully, Available products count: " + ISN_Singleton<IOSInAppPurchaseManager>.Instance.Products.Count);
		} else {
			Debug.Log("StoreKit Init Failed.  Error code: " + result.Error.Code + "\n" + "Error description:" + result.Error.Description);
		}
	}

	/// <summary>
	/// Saves the typed nick, then joins the first listed room whose player count differs from its
	/// maximum; only when none qualifies is a room created.
	/// </summary>
	public void stworzNowyPokoj(){
   		PlayerPrefs.SetString ("nick", iField.text);
   		PhotonNetwork.player.name = iField.text;
   		nick.SetActive (false);
		foreach (RoomInfo ri in PhotonNetwork.GetRoomList()) {
			if(ri.playerCount != ri.maxPlayers){
				PhotonNetwork.JoinRoom (ri.name);
				return;
			}
		}
		string[] customRLProp = { "m" };
		Hashtable customRProp = new Hashtable { { "m", mode } };
		// Listing "m" for the lobby makes it visible in room listings; the room is named by the
		// tick count.
		RoomOptions ro = new RoomOptions (){ isOpen = true, isVisible = true, maxPlayers = 8 , customRoomProperties = customRProp, customRoomPropertiesForLobby = customRLProp};
		PhotonNetwork.CreateRoom (Environment.TickCount.ToString (), ro, null);
   }

   private void sprawdzPokoje(){
   }

   public void usunDane(){
		PlayerPrefs.DeleteAll ();
   }

   /// <summary>
   /// This and the two completion callbacks each create a fresh rewarded video, so one is ready for
   /// the next ShowRewardedAd.
   /// </summary>
   public void SessionIsStarted()
   {
	   rewardedVideo = revmob.CreateRewardedVideo ();
   }

   public void RewardedVideoLoaded()
   {
	   Debug.Log ("VIDEO LOADED");
   }

   public void RewardedVideoCompleted()
   {
	   dodajNagrode();
	   rewardedVideo = revmob.CreateRewardedVideo ();
   }

   public void VideoFinished ()
   {
	   rewardedVideo = revmob.CreateRewardedVideo ();
   }
}
