/*
 * Spawns its Spawnable once, at its position plus spawnOffset and optionally parented to itself.
 * This happens when Splash is called or on the first collision with a non-trigger collider that
 * has a Rigidbody; hasSpawned blocks any later spawn.
 */
using UnityEngine;

public class SpawnOnCollision : MonoBehaviour
{
	[HideInInspector]
	public bool hasSpawned = false;
	[SerializeField]
	private Spawnable toSpawn;
	[SerializeField]
	private bool shouldParent = false;
	[SerializeField]
	private Vector3 spawnOffset;
	
	public void Splash()
	{
		if(hasSpawned)
		{
			return;
		}
		
		hasSpawned = true;
		
		PrefabManager.Spawn(toSpawn, transform.position + spawnOffset, shouldParent ? transform : null);
	}
	
	private void OnCollisionEnter(Collision other)
	{
		if(hasSpawned)
		{
			return;
		}
		
		if(!other.collider.isTrigger && other.transform.GetComponent<Rigidbody>())
		{
			Splash();
		}
	}
}
