/*
 * Runs one networked player blob: each client's copy either drives input (owner) or only mirrors
 * synced state (remote). On the owner, Start loads nickname, boost budget, army count and skin
 * from PlayerPrefs; remote copies destroy their canvas and cameras and disable the component.
 * Update moves the CharacterController from the on-screen stick, at half speed while ctrlSluzu has
 * set zwolnij, and spawns a networked slime after each second of continuous movement. A full bar
 * from dodajZlosc starts a 15-second countdown that ends in stworzWybuch and rozlacz, while
 * trigger contact with a player holding fewer armies sends that player's owner the zostalZjedzony
 * RPC, which runs the same explosion path.
 */
using ExitGames.Client.Photon; 
using UnityEngine;
using CnControls; 
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class ctrlPostaci : Photon.PunBehaviour {
    public CharacterController ctrl;
    private PhotonView pv;
    public GameObject canv;
    public GameObject cam;
    public GameObject miniMapCam;
    public RectTransform pasekZlosci;
    /// <summary>
    /// Set and cleared by ctrlSluzu trigger events; while true, Update moves at half of
    /// _speedMovement.
    /// </summary>
    public bool zwolnij;
    public GameObject odliczanyCzasZlosci;
    public Text odliczanyCzasZlosciTxt;
    public Image pasekZlosciImg;
    public GameObject dodajZloscBtn;
    public GameObject joystick;
    public GameObject otworGebowy;
    public Camera camDist;
    /// <summary>
    /// Seconds left in the countdown: dodajZlosc sets it to 15 and zacznijOdliczanie lowers it by
    /// one each second.
    /// </summary>
    public float odliczanyCzas;
    bool mozeJesc;
    int otwartaGeba;
    Transform idzDoTegoGracza;
    int localScaleP;
    float localPointScale;
    public string nicknameStr;
    public TextMesh nicknameTxt;
    public float _speedMovement = 10f;
    public Hashtable myTable = new Hashtable();
    bool przyspieszenie;
    public Text wartoscPrzyspieszenia;
    /// <summary>
    /// Boost budget in seconds, loaded from the "speed" key and written back after every boosted
    /// second.
    /// </summary>
    int predkosc;
    public Button btnPredkosc;

    public Renderer mat;
    public SpriteRenderer sRenderer;
    public TextMesh armyCount;
    [HideInInspector]
    public int countArmy;
    /// <summary>
    /// Scratch list of distances, cleared and refilled on each wystrzelArmie call.
    /// </summary>
    public List<float> posOfvillages = new List<float>();
    public Sprite[] myTex;
    [HideInInspector]
    public int countOfVillages;
    public GameObject watchAd;
    public GameObject wonDialog;

    // Use this for initialization
    void Start() {
        pv = gameObject.GetComponent<PhotonView>();
        if (pv.isMine) {
            PhotonNetwork.player.SetScore(0);
            // Detaches the canvas so it no longer inherits this object's transform, including the
            // scale growth applied in idzDoGracza.
            canv.transform.SetParent(null);
            nicknameStr = PlayerPrefs.GetString("nick");
            nicknameTxt.text = nicknameStr;
           
            // Defaults are written only when "speed" is absent, so a stored budget of 0 stays 0
            // instead of being refilled.
            if (!PlayerPrefs.HasKey("speed")) {
                PlayerPrefs.SetInt("speed", 10);
                PlayerPrefs.SetInt("wybranySkin", 0);
                PlayerPrefs.SetInt("wybraneOczy", 0);
            }
            predkosc = PlayerPrefs.GetInt("speed");

            countArmy = PlayerPrefs.GetInt("totalArmies");
            armyCount.text = countArmy.ToString();

            // The stored skin index must be inside myTex's bounds, otherwise this indexing throws.
            sRenderer.sprite = myTex[PlayerPrefs.GetInt("wybranySkin")];
        }
        else {
            // Remote copies keep only their visuals, and with enabled false Unity stops calling
            // Update on them.
            Destroy(canv);
            Destroy(cam);
            Destroy(miniMapCam);
            enabled = false;
        }

    }

    // Update is called once per frame
    void Update() {
        if(Input.GetKey(KeyCode.Escape) || Input.GetKey(KeyCode.Home) || Input.GetKey(KeyCode.Menu)) {
            Application.Quit();
        }

        Vector3 moveVector = new Vector3(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical"), 0);
        // A squared-length threshold of 0.001 is a dead zone of about 0.0316 stick deflection, so
        // tiny drift does not move the player or spawn slime.
        if (moveVector.sqrMagnitude > 0.001f) {
            
            if(!zwolnij) {
                // TransformDirection(x, 0, y) turns stick up into local forward; SimpleMove treats
                // the vector as units per second and adds gravity, so a full stick gives 10 units
                // per second normally and 5 when slowed.
                ctrl.SimpleMove(transform.TransformDirection(moveVector.x, 0, moveVector.y) * _speedMovement);
            }
            else {
                ctrl.SimpleMove(transform.TransformDirection(moveVector.x, 0, moveVector.y) * (_speedMovement/2));
            }
            // The IsInvoking guard keeps one pending spawn at a time instead of queuing one per
            // frame; stopping cancels it, so a slime appears only after a full second of movement.
            if (!IsInvoking("stworzSluz")) {
                Invoke("stworzSluz", 1);
            }
           
        }
        else {
            CancelInvoke("stworzSluz");
        }

       
        if (!pv.isMine) {
            nicknameTxt.transform.LookAt(Camera.main.transform);
        }
        
    }

    void stworzSluz() {
        // Network-instantiated, so every client sees the slime; its ctrlSluzu destroys it after 3
        // seconds.
        PhotonNetwork.Instantiate("sluz", transform.position, Quaternion.identity, 0);
    }

    public void dodajZlosc() {
        // The bar is full when offsetMax.x reaches 0; each call adds an integer from 5 to 19, so
        // from the -700 set in idzDoGracza it takes between 37 and 140 calls.
        if (pasekZlosci.offsetMax.x < 0) {
            pasekZlosci.offsetMax = new Vector2(pasekZlosci.offsetMax.x + Random.Range(5, 20), pasekZlosci.offsetMax.y);
        }
        else {
            // An overshoot past 0 is clamped here on the following call, so the full-bar effects
            // start only on that next call.
            pasekZlosci.offsetMax = new Vector2(0, pasekZlosci.offsetMax.y);
            // Repeated calls while the bar is full must not stack the +3 speed or restart the
            // timer, so this runs only while no countdown is active.
            if (!IsInvoking("zacznijOdliczanie")) {
                _speedMovement += 3;
                mat.material.SetColor("_Color", Color.red);
                mozeJesc = true;
                pasekZlosciImg.color = Color.red;
                odliczanyCzas = 15;
                odliczanyCzasZlosciTxt.text = "0:" + odliczanyCzas;
                odliczanyCzasZlosci.SetActive(true);
                if (PlayerPrefs.GetInt("energy") > 0) {
                    dodajZloscBtn.SetActive(true);
                }

                // First tick after 1 second, then once per second until zacznijOdliczanie cancels
                // itself or idzDoGracza cancels it.
                InvokeRepeating("zacznijOdliczanie", 1, 1);
            }
        }
    }

    /// <summary>
    /// Draws the same 100-unit radius that wystrzelArmie searches.
    /// </summary>
    void OnDrawGizmosSelected() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, 100f);
    }

    /// <summary>
    /// Finds this player's own "mydelko" colliders within 100 units, sorts their distances
    /// ascending, then sends goToVillage for each collider whose distance equals the smallest; with
    /// none found the list is empty and nothing is sent.
    /// </summary>
    public void wystrzelArmie() {
        if (countArmy > 0) {
            posOfvillages.Clear();
            Collider[] hitColliders = Physics.OverlapSphere(this.transform.position, 100f);
            foreach (Collider col in hitColliders) {
                if (col.tag == "mydelko" && col.GetComponent<PhotonView>().owner == PhotonNetwork.player) {
                    posOfvillages.Add(Vector3.Distance(transform.position, col.transform.position));
                }
            }

            posOfvillages.Sort();

            for (int i = 0; i < hitColliders.Length; i++) {
                if (posOfvillages.Count > 0 && Vector3.Distance(transform.position, hitColliders[i].transform.position) == posOfvillages[0]) {
                    // AllBuffered also delivers the call to players who join later; the argument
                    // order (target position, skin index, army count) must match the indexes read
                    // in goToVillage.
                    pv.RPC("goToVillage", PhotonTargets.AllBuffered, hitColliders[i].transform.position, PlayerPrefs.GetInt("wybranySkin"), countArmy);
                }
            }

            
        }
    }

    /// <summary>
    /// Runs on every client: zeroes this copy's army, spawns a local (non-networked) pointsTransfer
    /// object labelled with the count and skin, and sends it to the target; data[0] is the
    /// position, data[1] the skin, data[2] the count.
    /// </summary>
    [PunRPC]
    void goToVillage(object[]data) {
       
        countArmy = 0;
        armyCount.text = "0";

        // Rotated 90 degrees about X so the spawned object lies flat.
        GameObject pointGO = (GameObject)Instantiate(Resources.Load("pointsTransfer"), transform.position, Quaternion.AngleAxis(90, Vector3.right));
         goToVillage pointGoTo = pointGO.GetComponent<goToVillage>();

         pointGoTo.armyToAdd = (int)data[2];
         pointGO.GetComponent<transferOwner>().sR.sprite = myTex[(int)data[1]];

        pointGoTo.transform.GetChild(0).GetComponent<TextMesh>().text = data[2].ToString();

        pointGoTo.goToTarget((Vector3)data[0]);
    }

    /// <summary>
    /// One tick per second; at 0 it removes the stick, schedules the explosion 0.5 seconds later
    /// and a disconnect 3 seconds later, and stops repeating.
    /// </summary>
    void zacznijOdliczanie() {
        if (odliczanyCzas > 0) {
            odliczanyCzas--;
            odliczanyCzasZlosciTxt.text = odliczanyCzas + "sek";
        }
        else {
            Destroy(joystick);
            Invoke("stworzWybuch", 0.5f);
            CancelInvoke("zacznijOdliczanie");
            Invoke("rozlacz", 3f);
        }
    }

    /// <summary>
    /// Spawns the networked explosion, turns off the follow script expected on the root's first
    /// child, hides this object and resets the saved army total to 0.
    /// </summary>
    public void stworzWybuch() {
        Destroy(joystick);
        PhotonNetwork.Instantiate("efektWybuchu", transform.position, Quaternion.identity, 0);
        transform.root.GetChild(0).transform.GetComponent<SmoothFollow2>().enabled = false;
        gameObject.SetActive(false);
        PlayerPrefs.SetInt("totalArmies", 0);
        Invoke("rozlacz", 3f);
    }

    /// <summary>
    /// Hides the stick, shows watchAd and waits until that object is deactivated elsewhere, then
    /// follows the explosion path without resetting "totalArmies".
    /// </summary>
    IEnumerator czekajNaReklame() {
        joystick.SetActive(false);
        watchAd.SetActive(true);
        yield return new WaitUntil(() => watchAd.activeInHierarchy == false);
        Destroy(joystick);
        PhotonNetwork.Instantiate("efektWybuchu", transform.position, Quaternion.identity, 0);
        transform.root.GetChild(0).transform.GetComponent<SmoothFollow2>().enabled = false;
        gameObject.SetActive(false);
        Invoke("rozlacz", 3f);
    }

    void OnTriggerEnter(Collider coll) {
        // Only the owner decides, and only a strictly larger army eats, so equal counts leave both
        // players alone.
        if (coll.tag == "Player" && pv.isMine && countArmy > coll.transform.GetComponent<ctrlPostaci>().countArmy) {
            PhotonView collPv = coll.GetComponent<PhotonView>();

            // Sent only to the victim's owner, whose zostalZjedzony runs stworzWybuch; this client
            // meanwhile hides the victim and removes its CharacterController and child Animator
            // locally.
            collPv.RPC("zostalZjedzony", collPv.photonView.owner);

            coll.gameObject.SetActive(false);
            Destroy(coll.GetComponent<CharacterController>());
            Destroy(coll.transform.GetChild(0).GetComponent<Animator>());
            transform.GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// Write and read order must match exactly: nickname, skin index, then army count; a received
    /// skin index must also be valid for myTex.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.Serialize(ref nicknameStr);
            stream.SendNext(PlayerPrefs.GetInt("wybranySkin"));
            stream.SendNext(countArmy);
        }
        else {
            stream.Serialize(ref nicknameStr);
            nicknameTxt.text = nicknameStr;
            int skin = (int)stream.ReceiveNext();
            sRenderer.sprite = myTex[skin];
            countArmy = (int)stream.ReceiveNext();
            armyCount.text = countArmy.ToString();

        }
    }

    /// <summary>
    /// Pulls idzDoTegoGracza toward this player at 8.1 units per second until within 1 unit (from
    /// 17.2 units away about 2 seconds), then destroys it and resets the countdown, bar, colours
    /// and speed.
    /// </summary>
    IEnumerator idzDoGracza() {
        while (Vector3.Distance(transform.position, idzDoTegoGracza.position) > 1f) {
            idzDoTegoGracza.transform.position = Vector3.MoveTowards(idzDoTegoGracza.position, transform.position, 8.1f * Time.deltaTime);
            yield return null;
        }
        Destroy(idzDoTegoGracza.gameObject);
        CancelInvoke("zacznijOdliczanie");
        dodajZloscBtn.SetActive(false);
        pasekZlosci.offsetMax = new Vector2(-700, pasekZlosci.offsetMax.y);
        pasekZlosciImg.color = Color.white;
        mat.material.SetColor("_Color", Color.white);
        mozeJesc = false;
        odliczanyCzasZlosci.SetActive(false);
        // Each completed pull grows both the camera view and the player by 0.1.
        camDist.orthographicSize += 0.1f;
        transform.localScale = new Vector3(transform.localScale.x + 0.1f, transform.localScale.y + 0.1f, transform.localScale.z + 0.1f);
        otworGebowy.SetActive(false);
        otwartaGeba = 0;
        _speedMovement = 8;
    }

    /// <summary>
    /// Clears the cached local custom properties, shows a rewarded ad unless the "noAds" key
    /// exists, reloads the current scene and disconnects.
    /// </summary>
    public void rozlacz() {
        PhotonNetwork.player.customProperties.Clear();

        if (!PlayerPrefs.HasKey("noAds")) {
            
            multi_connection.Instance.ShowRewardedAd();
        }
        Application.LoadLevel(Application.loadedLevel);
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Adds points to both the session total and the synced "pkt" property, which must already hold
    /// an int or the cast throws; true adds 1, false adds Mathf.Round(localPointScale) + 1, so 2.4
    /// adds 3 and 2.5 (rounded to even) also adds 3.
    /// </summary>
    public void dodajPkt(bool mydelko) {
        if (mydelko) {
            localScaleP += 1;
            Hashtable pktTable = PhotonNetwork.player.customProperties;

            int pktPobr = (int)pktTable["pkt"];
            pktPobr++;
            pktTable["pkt"] = pktPobr;
            // Sends the whole cached table, so any other keys in it are sent again with "pkt".
            PhotonNetwork.player.SetCustomProperties(pktTable, null, false);
            // "score" keeps the best session total across games.
            if (localScaleP > PlayerPrefs.GetInt("score")) {
                PlayerPrefs.SetInt("score", localScaleP);
            }
        }
        else {
            
            localScaleP += (int)Mathf.Round(localPointScale) + 1;
            Hashtable pktTable = PhotonNetwork.player.customProperties;

            int pktPobr = (int)pktTable["pkt"];
            pktPobr += (int)Mathf.Round(localPointScale) + 1;
            pktTable["pkt"] = pktPobr;
            PhotonNetwork.player.SetCustomProperties(pktTable, null, false);
            if (localScaleP > PlayerPrefs.GetInt("score")) {
                PlayerPrefs.SetInt("score", localScaleP);
            }
        }
    }

   

    [PunRPC]
    void zostalZjedzony() {
        stworzWybuch();
    }

    /// <summary>
    /// Boosting sets speed to 15 and uses up one unit of budget per second; zwalniam ends it, for
    /// example after 10 seconds with a full budget of 10.
    /// </summary>
    public void przyspiesz() {
        przyspieszenie = true;
        StartCoroutine("przyspieszam");
    }

    IEnumerator przyspieszam() {
        _speedMovement = 15;
        while (przyspieszenie) {
            
            // The budget is checked before each one-second wait, so reaching 0 ends the boost on
            // the next loop pass.
            if (predkosc <= 0) {
                zwalniam();
                yield break;
            }

            
            yield return new WaitForSeconds(1f);
            predkosc--;
            wartoscPrzyspieszenia.text = predkosc + "";
            PlayerPrefs.SetInt("speed", predkosc);
            yield return null;
        }
    }

    /// <summary>
    /// Restores the normal speed of 10 and disables the boost button once the budget is used up.
    /// </summary>
    public void zwalniam() {
        przyspieszenie = false;
        _speedMovement = 10;
        if (predkosc == 0) {
            btnPredkosc.interactable = false;
        }
    }

    /// <summary>
    /// Reacts to any player's property update that carries a "gameOver" name: a match with the
    /// local name shows the win dialog and adds 500 to the saved army total, other players see a
    /// red "Player ... WON" message, and every client disconnects 5 seconds later.
    /// </summary>
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
        PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
        ExitGames.Client.Photon.Hashtable props = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;
        foreach(string key in props.Keys) {
            if (key.Contains("gameOver")) {
                string ktoWygral = (string)props["gameOver"]; 
                if(ktoWygral == PhotonNetwork.playerName) {
                    wonDialog.SetActive(true);
                    PlayerPrefs.SetInt("totalArmies", PlayerPrefs.GetInt("totalArmies") + 500); 
                }
                else {
                    Text txtWonDialog = wonDialog.transform.GetChild(0).GetChild(0).GetComponent<Text>();
                    txtWonDialog.text = string.Format("Player {0} WON", ktoWygral);
                    txtWonDialog.color = Color.red;
                    wonDialog.SetActive(true);
                }
                Invoke("rozlacz", 5f);
            }
        }
    }
}
