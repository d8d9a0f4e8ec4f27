using UnityEngine;

public class SmoothFollow2 : MonoBehaviour
{
	public Transform target;
	//The distance in the x-z plane to the target
	public float distance = 3.0f;
	//the height we want the camera to be above the target
	public float height = 3.0f;
	public float damping = 5.0f;
	public bool smoothRotation = true;
	public bool followBehind = true;
	public float rotationDamping = 10.0f;

	void Update()
	{
		Vector3 wantedPosition;
		// The offset is in the target's local space, so the camera swings with the target's
		// rotation.
		if (followBehind)
			wantedPosition = target.TransformPoint(0, height, -distance);
		else
			wantedPosition = target.TransformPoint(0, height, distance);

		// At 60 fps with damping 5, this closes about 8% of the gap each frame; a factor of 1 or
		// more snaps.
		transform.position = Vector3.Lerp (transform.position, wantedPosition, Time.deltaTime * damping);

		if (smoothRotation) {
			// Using target.up makes the camera roll with the target.
			Quaternion wantedRotation = Quaternion.LookRotation (target.position - transform.position, target.up);
			transform.rotation = Quaternion.Slerp (transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
		} else transform.LookAt (target, target.up);
	}
}
