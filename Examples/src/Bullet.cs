/*
 * Passes per-frame behaviour and non-trigger collisions to the AmmoType given in Setup, along with
 * the stored hit point; it does nothing per frame until Setup runs.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {

	[HideInInspector]
	public Vector3 hit;
	private AmmoType type;

	public void Setup(AmmoType a, Vector3 hitPoint)
	{
		type = a;
		hit = hitPoint;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!type)
		{
			return;
		}
		
		type.Behave(this);
	}
	
	private void OnCollisionEnter(Collision other)
	{
		if(!other.collider.isTrigger)
		{
			type.Hit(this);
		}
	}
}
