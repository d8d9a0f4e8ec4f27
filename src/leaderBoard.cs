/*
 * Toggles a leaderboard panel: opening plays the show animation and rebuilds rows 0.6 seconds
 * later, closing destroys the rows, plays the hide animation and deactivates the container. otworz
 * pairs each player's name with their score, sorts by score descending and instantiates up to five
 * rows showing rank and "name, score". Player property changes and disconnects trigger a rebuild,
 * which runs only while the panel is open.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;

public class leaderBoard : Photon.PunBehaviour {
    bool otwarty;
    public Animator anim;
    public GameObject gracze;

	public void pokazLubUkryj() {
        if (otwarty == true) {
            foreach (Transform child in gracze.transform) {
                Destroy(child.gameObject);
            }
            anim.Play("ukryjLeaderobard");
            otwarty = false;
            gracze.SetActive(false);
           
        }
        else {
            anim.Play("pokazLeaderobard");
            otwarty = true;
            Invoke("otworz", .6f);
        }
    }

    private void otworz() {
        if (otwarty == true) {
            var pomListaFinal = new List<KeyValuePair<string, int>>();
            foreach (Transform child in gracze.transform) {
                // Destroy takes effect at the end of the frame, so old rows are still children
                // while the new ones are added.
                Destroy(child.gameObject);
                
            }
            foreach (PhotonPlayer player in PhotonNetwork.playerList) {
                pomListaFinal.Add(new KeyValuePair<string, int>(player.name, player.GetScore()));
               
            }

            var finalList = pomListaFinal.OrderByDescending(x => x.Value);

            // Row count is the smaller of the player count and 5, so ElementAt never runs past the
            // sorted list.
            for (int y = 0; y < PhotonNetwork.playerList.Length && y < 5; y++) {
                GameObject leaderboard = (GameObject)Instantiate(Resources.Load("leaderBoard"), Vector3.zero, Quaternion.identity);
                leaderboard.transform.SetParent(gracze.transform);
                leaderboard.transform.localScale = Vector3.one;
                leaderboard.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = (y + 1).ToString();
                leaderboard.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = finalList.ElementAt(y).Key.ToString() + ", " + finalList.ElementAt(y).Value.ToString();
               
            }
            gracze.SetActive(true);
        }
    }

    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
        otworz();
    }

    public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
        otworz();
    }
   

}
