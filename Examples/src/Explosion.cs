/*
 * On Start, sweeps a sphere of radius range upward from its position and gives every Rigidbody it
 * hits an outward velocity change that weakens with distance.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
	public float strength = 20f;
	public float range = 20f;
	// Use this for initialization
	void Start ()
	{
		RaycastHit[] hits = Physics.SphereCastAll(transform.position, range, Vector3.up);
		for(int i = 0; i < hits.Length; i++)
		{
			Rigidbody rBody = hits[i].transform.GetComponent<Rigidbody>();
			if(rBody)
			{
				rBody.AddExplosionForce(strength, transform.position, range, 1.25f, ForceMode.VelocityChange);
			}
		}
	}
}
