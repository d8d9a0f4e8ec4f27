using UnityEngine;
using System.Collections;

public class ctrlSluzu : Photon.PunBehaviour {
    public Animator anim;
	// Use this for initialization
	void Start () {
        Invoke("zniszcz", 3);
        StartCoroutine("zmniejszaj");
    }

    void OnTriggerEnter(Collider coll) {
        if (coll.tag == "Player") {
                coll.GetComponent<ctrlPostaci>().zwolnij = true;
        }
    }

    void OnTriggerExit(Collider coll) {
        if (coll.tag == "Player") {
            coll.GetComponent<ctrlPostaci>().zwolnij = false;
        }
    }

    IEnumerator zmniejszaj() {
        yield return new WaitForSeconds(2f);
        anim.enabled = false;
        float czas = 1f;
        while (czas > 0) {
            transform.localScale = new Vector3(transform.localScale.x - Time.deltaTime, transform.localScale.y - Time.deltaTime, transform.localScale.z - Time.deltaTime);
            czas -= Time.deltaTime;
            yield return null;
        }
    }

    void zniszcz() {
        PhotonNetwork.Destroy(this.gameObject);
    }

}
