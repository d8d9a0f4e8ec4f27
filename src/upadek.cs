/*
 * Calls rozlacz on any Player-tagged collider that enters this trigger.
 */
using UnityEngine;

public class upadek : MonoBehaviour {

	void OnTriggerEnter(Collider coll)
    {
        if (coll.tag == "Player")
        {
            coll.GetComponent<ctrlPostaci>().rozlacz();
        }

    }
}
