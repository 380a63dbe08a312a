/*
 * Moves the Rigidbody's center of mass on Awake and restores the engine-computed default on
 * hitting another rigidbody.
 */
using UnityEngine;

public class AdjustCenterOfMass : MonoBehaviour 
{
	[SerializeField]
	private Vector3 offset;
	[SerializeField]
	private bool useColliderBottom;
	private new Rigidbody rigidbody;

	void Awake()
	{
		rigidbody = GetComponent<Rigidbody>();
		if(useColliderBottom)
		{
			// Collider bounds are in world space, so the bottom point is converted to local Y.
			rigidbody.centerOfMass = new Vector3(0, transform.InverseTransformPoint(GetComponent<Collider>().bounds.min).y, 0);
		}
		else
		{
			rigidbody.centerOfMass = offset;		
		}
	}

	void OnCollisionEnter(Collision other)
	{
		if(other.transform.GetComponent<Rigidbody>())
		{
			rigidbody.ResetCenterOfMass();
		}
	}
}
