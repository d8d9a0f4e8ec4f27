/*
 * Glides this object toward a target by a small Slerp step each frame, shrinking it once within 1
 * unit and destroying it within 0.4 units.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class goToVillage : MonoBehaviour {
    public int armyToAdd;
	public void goToTarget(Vector3 targetPos) {
        StartCoroutine("go", targetPos);
    }

    IEnumerator go(Vector3 pos) {
        while (Vector3.Distance(transform.position, pos) > 0.4f) {
            // The step fraction is 0.5 × deltaTime, so at 60 frames per second each frame covers
            // about 0.8% of the remaining distance.
            transform.position = Vector3.Slerp(transform.position, pos, 0.5f * Time.deltaTime );
            if(Vector3.Distance(transform.position,pos) < 1) {
                transform.localScale = Vector3.Slerp(transform.lossyScale, Vector3.zero, 2f * Time.deltaTime);
            }
            yield return null;
        }

        Destroy(gameObject);
    }
}
