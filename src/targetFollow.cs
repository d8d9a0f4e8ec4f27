using UnityEngine;

public class targetFollow : MonoBehaviour {

	public Transform target;
	// Update is called once per frame
	void LateUpdate () {
		// Keeps its own height and tracks only x and z, after the target moves this frame.
		transform.position = new Vector3 (target.position.x, transform.position.y, target.position.z);
	}
}
