using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds crashed vehicles and releases them one at a time, each only once the last one has cleared
/// the spawn.
/// </summary>
public class RespawnPoint : MonoBehaviour
{
    [SerializeField] private Transform connectingNode;

    private Transform lastSpawn;
    private Queue<Vechicle> queue = new Queue<Vechicle>();

    public void AddObject(Vechicle v)
    {
        v.gameObject.SetActive(false);
        queue.Enqueue(v);
    }

    private void Update()
    {
        //If no object has spawned yet, spawn something and keep a reference. Forget it once it is inactive or has moved away.
        if (!lastSpawn)
        {
            Spawn();
        }
        else if (!lastSpawn.gameObject.activeSelf || Vector3.Distance(transform.position, lastSpawn.position) > 5)
        {
            // Distance of more than 5 units, or deactivation, frees the point for the next spawn.
            lastSpawn = null;
        }
    }

    private void Spawn()
    {
        if (queue.Count == 0)
        {
            //Nothing to spawn
            return;
        }

        Vechicle vec = queue.Dequeue();
        // The node is set before activation so the vehicle's first FixedUpdate already has a
        // target.
        vec.SetNode(connectingNode);
        vec.transform.position = transform.position;
        lastSpawn = vec.transform;

        vec.transform.rotation = Quaternion.identity;
        vec.gameObject.SetActive(true);
        vec.enabled = true;
    }
}
