/*
 * Turns this object each frame to face the target on the horizontal plane, so it only changes
 * heading.
 */
using UnityEngine;

public class UIDirectionArrow : MonoBehaviour 
{
	[SerializeField] Transform target;

	void LateUpdate()
	{
		// Projecting onto the plane with normal up drops any height difference before the rotation
		// is built.
		transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane((target.position - transform.position).normalized, Vector3.up));
	}
}
