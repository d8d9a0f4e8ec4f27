/*
 * Controls a short-lived slime patch: any player whose trigger enters it gets zwolnij set, halving
 * that player's speed, and leaving clears the flag. Start schedules a network destroy after 3
 * seconds and a coroutine that waits 2 seconds, stops the animator and then shrinks the patch for
 * about 1 second. Players still inside are remembered in gracze so OnDestroy can release them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ctrlSluzu : Photon.PunBehaviour {
    public Animator anim;
    List<ctrlPostaci> gracze = new List<ctrlPostaci>();
	// Use this for initialization
	void Start () {
        Invoke("zniszcz", 3);
        StartCoroutine("zmniejszaj");
    }

    void OnTriggerEnter(Collider coll) {
        if (coll.tag == "Player") {
                coll.GetComponent<ctrlPostaci>().zwolnij = true;
                gracze.Add(coll.GetComponent<ctrlPostaci>());
        }
    }

    void OnTriggerExit(Collider coll) {
        if (coll.tag == "Player") {
            coll.GetComponent<ctrlPostaci>().zwolnij = false;
            gracze.Remove(coll.GetComponent<ctrlPostaci>());
        }
    }

    // Unity sends no OnTriggerExit when the slime goes, so it frees whoever still stands in it.
    void OnDestroy() {
        foreach (ctrlPostaci gracz in gracze) {
            gracz.zwolnij = false;
        }
    }

    IEnumerator zmniejszaj() {
        yield return new WaitForSeconds(2f);
        anim.enabled = false;
        float czas = 1f;
        while (czas > 0) {
            // Scale drops by deltaTime each frame for one second, so a patch starting at scale 1
            // ends near 0.
            transform.localScale = new Vector3(transform.localScale.x - Time.deltaTime, transform.localScale.y - Time.deltaTime, transform.localScale.z - Time.deltaTime);
            czas -= Time.deltaTime;
            yield return null;
        }
    }

    void zniszcz() {
        PhotonNetwork.Destroy(this.gameObject);
    }

}
