/*
 * Joins the Photon room whose name is shown in nazwaPokoju.
 */
using UnityEngine;
using UnityEngine.UI;

public class polaczZdanymPokojem : MonoBehaviour {
	public Text nazwaPokoju;

	public void polacz(){
		PhotonNetwork.JoinRoom (nazwaPokoju.text);
	}
}
