/*
 * Registers with TrafficController on Start. When the Player touches its trigger, it becomes a
 * solid, gravity-driven physics body and unregisters.
 */
using UnityEngine;

public class VechicleBase : MonoBehaviour
{
	private void Start()
	{
		TrafficController.Register(this);
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			Rigidbody rBody = GetComponent<Rigidbody>();
			rBody.isKinematic = false;
			rBody.useGravity = true;
			GetComponent<Collider>().isTrigger = false;
			
			TrafficController.Unregister(this);
		}
	}
}
