/*
 * Pushes the attached Rigidbody with extra gravity, scaled by mass and modifier, each physics
 * step; without a Rigidbody the component disables itself.
 */
using UnityEngine;

public class AmplifyGravity : MonoBehaviour
{
	[SerializeField]
	private float modifier = 1f;
	private Rigidbody rBody;
	// Use this for initialization
	private void Awake()
	{
		rBody = GetComponent<Rigidbody>();
		if(!rBody)
		{
			enabled = false;
		}
	}
	
	private void FixedUpdate()
	{
		rBody.AddForce(Physics.gravity * rBody.mass * modifier);
	}
}
