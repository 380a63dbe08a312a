/*
 * Drops a random prefab from toSpawn 50 units above its position, or above a random child when
 * useRandomChild is set and children exist. It repeats without end: each Spawn queues the next one
 * through Invoke after interval seconds, or after a random time between timeRange x and y.
 */
using UnityEngine;

public class Spawner : MonoBehaviour
{
	[SerializeField]
	private GameObject[] toSpawn;
	[SerializeField]
	private float interval = 1f;
	[SerializeField]
	private bool useRandomChild = false;
	[SerializeField]
	private bool randomizeSpawnTime = false;
	[SerializeField]
	private Vector2 timeRange = new Vector2(2f, 10f);

	// Use this for initialization
	void Awake ()
	{
		QueueSpawn();
	}
	
	private void QueueSpawn()
	{
		float delay = interval;
		
		if(randomizeSpawnTime)
		{
			delay = Random.Range(timeRange.x, timeRange.y);
		}
		
		Invoke("Spawn", delay);
	}
	
	private void Spawn()
	{
		Vector3 p = transform.position;
		
		if(useRandomChild && transform.childCount > 0)
		{
			p = transform.GetChild(Random.Range(0, transform.childCount)).position;
		}
		
		Instantiate(toSpawn[Random.Range(0, toSpawn.Length)], p + new Vector3(0, 50, 0), Quaternion.identity);
		
		QueueSpawn();
	}
}
