/*
 * Runs a capturable point that stays in sync over Photon. When the local player enters its
 * trigger, one of two things happens. If the player owns the point, they collect its points into
 * their army. Otherwise they capture it by spending an army at least as large as its points, which
 * moves network ownership and adjusts scores. Each change is broadcast through the updateInfo RPC,
 * which sets the sprite, owner label and count on every client and starts a one-per-second growth
 * coroutine. The owner also resends state to players who join.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon;

public class transferOwner : Photon.MonoBehaviour
{
    public Sprite square;
    public SpriteRenderer sR;
    [HideInInspector]public int myPoints;
    private int myActualPoints;
    public TextMesh myPointsTxt;
    public TextMesh myArmyName;
    [HideInInspector]public bool pointsRunning;
    private int skinOfPlayer;
    public Sprite[] myTex;
    // Use this for initialization
    void Start ()
    {

    }
    void OnTriggerEnter(Collider coll)
    {
        // Requiring the local player's own PhotonView means only that player's client handles the
        // touch, so it runs once rather than on every client.
        if (coll.tag == "Player" && coll.transform.GetComponent<PhotonView>().isMine)
        {
            ctrlPostaci player = coll.GetComponent<ctrlPostaci>();
            skinOfPlayer = PlayerPrefs.GetInt("wybranySkin");
            if (photonView.ownerId == PhotonNetwork.player.ID)
            {
                player.countArmy += myPoints;
                player.armyCount.text = player.countArmy.ToString();
                myActualPoints = 0;
                // Sending zero makes every client, this one included, reset myPoints through
                // updateInfo.
                photonView.RPC("updateInfo", PhotonTargets.All, PlayerPrefs.GetInt("wybranySkin"), myActualPoints, PhotonNetwork.player.ID);
            }
            else
            {
                // A tie is enough to capture. For example, an army of 12 against 10 points
                // captures the point and leaves 2.
                if (player.countArmy >= myPoints)
                {
                    PhotonView col = player.GetComponent<PhotonView>();
                    if (photonView.owner != null)
                    {
                        // A neutral point has no owner, so no score is taken away.
                        photonView.owner.AddScore(-1);
                    }
                    col.owner.AddScore(1);
                    player.countOfVillages++;
                    if(player.countOfVillages>PlayerPrefs.GetInt("bestRecord"))
                        PlayerPrefs.SetInt("bestRecord", player.countOfVillages);
                    player.countArmy -= myPoints;
                    player.armyCount.text = player.countArmy.ToString();
                    myActualPoints = 0;
                    photonView.TransferOwnership(PhotonNetwork.player.ID);
                    photonView.RPC("updateInfo", PhotonTargets.All, PlayerPrefs.GetInt("wybranySkin"), myActualPoints, PhotonNetwork.player.ID);
                    // The captor wins once their score reaches liczbaWiosek, and the game-over
                    // flag is stored in their player custom properties.
                    if (col.owner.GetScore() >= multi_connection.Instance.liczbaWiosek)
                    {
                        ExitGames.Client.Photon.Hashtable setWinner = col.owner.customProperties;
                        setWinner.Add("gameOver", PhotonNetwork.playerName);
                        col.owner.SetCustomProperties(setWinner, null, false);

                    }
                }
                else
                {
                    // With too small an army, the point and its count stay unchanged.
                    player.stworzWybuch();
                }
            }
        }
        // Only the owner accepts incoming transfers and then broadcasts the new total.
        if (coll.tag == "transferPoints" && photonView.ownerId==PhotonNetwork.player.ID)
        {
            myPoints += coll.GetComponent<goToVillage>().armyToAdd;
            myActualPoints = myPoints;
            photonView.RPC("updateInfo", PhotonTargets.All, PlayerPrefs.GetInt("wybranySkin"), myActualPoints, PhotonNetwork.player.ID);
        }
    }
    private void sprawdzPodloze()
    {
        RaycastHit hit;
        Physics.Raycast(transform.position, Vector3.down, out hit, Mathf.Infinity);
        if (hit.collider == null || (transform.position.x >= 5 && transform.position.x <= 12 && transform.position.z >= -12 && transform.position.z <= 0))
        {
            transform.position = new Vector3(Random.Range(-50, 50), 1, Random.Range(-50, 50));
            sprawdzPodloze();
        }
    }
    [PunRPC]
    void updateInfo(object skin, object points, object ownerID)
    {
        myActualPoints = (int)points;
        int skinIndex = (int)skin;
        // An out-of-range skin index leaves the current sprite in place.
        if (skinIndex >= 0 && skinIndex < myTex.Length)
        {
            sR.sprite = myTex[skinIndex];
        }
        // The sender is adopted as owner only when this view has none and the sender is still in
        // the room.
        if (photonView.owner == null && PhotonPlayer.Find((int)ownerID) != null) { 
            photonView.TransferOwnership((int)ownerID);
        }
        if (photonView.owner != null)
        {
            myArmyName.text = string.Format("Owner: {0}", photonView.owner.name);
        }
        myPoints = myActualPoints;
        myPointsTxt.text = myPoints.ToString();
        // The flag keeps the coroutine to one per object, so later RPCs only reset the count.
        if (!pointsRunning)
        {
            StartCoroutine("createPoints");
            pointsRunning = true;
        }
    }

    /// <summary>
    /// Growth runs on each client without syncing, so counts can drift until the next updateInfo
    /// overwrites them.
    /// </summary>
    IEnumerator createPoints()
    {
        while (myPoints<10000)
        {
            yield return new WaitForSeconds(1);
            myPoints += 1;
            myPointsTxt.text = myPoints.ToString();
        }
        
    }
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (photonView.ownerId == PhotonNetwork.player.ID)
        {
            // skinOfPlayer is only set in OnTriggerEnter and stays 0 until then.
            photonView.RPC("updateInfo", PhotonTargets.Others, skinOfPlayer, myPoints, PhotonNetwork.player.ID);
        }
    }
    public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // A null owner after someone leaves makes the point neutral again: its growth stops and
        // its count is zeroed.
        if (photonView.owner == null) {
            sR.sprite = square;
            StopCoroutine("createPoints");
            pointsRunning = false;
            sR.transform.GetChild(0).GetComponent<TextMesh>().text = "Neutral";
            myPoints = 0;
            myPointsTxt.text = myPoints.ToString();
        }
    }
}
