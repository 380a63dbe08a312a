/*
 * Replaces the object with its gib prefabs. Each gib spawns at the collider's bounds centre, or at
 * the transform position when there is no collider, and is flung outward before the object is
 * deactivated.
 */
using UnityEngine;

public class Explodable : MonoBehaviour
{
	[SerializeField]
	private GameObject[] gibs;
	
	public void Explode()
	{
		// Gibs first: an inactive object's collider has empty bounds.
		SpawnGibs();
		gameObject.SetActive(false);
	}
	
	private void SpawnGibs()
	{
		if(gibs == null || gibs.Length == 0)
		{
			return;
		}
		
		Vector3 p = transform.position;
		Collider c = GetComponent<Collider>();
		
		if(c)
		{
			p = c.bounds.center;
		}
		
		for(int i = 0; i < gibs.Length; i++)
		{
			GameObject g = Instantiate(gibs[i], p, Quaternion.identity) as GameObject;
			Rigidbody rBody = g.GetComponent<Rigidbody>();
			rBody.AddExplosionForce(50, p, 150f, 2f, ForceMode.VelocityChange);
		}
	}
}
