/*
 * Scene singleton built in Awake from its hierarchy. It gathers every leaf transform as a road
 * node and keeps leaves without a NodeBase as plain nodes. It also collects the RespawnPoints
 * under respawnHolder and the Player-tagged transform. Its static methods find the closest node,
 * pick a random plain node and hand a vehicle to a random respawn point.
 */
using System.Collections.Generic;
using UnityEngine;

//Keeps track of traffic, arranges where the start spawns are, where end spawns are
//and to respawn the object.
public class Traffic : MonoBehaviour
{
    private static Traffic instance;

    [SerializeField] private Transform respawnHolder;

    private RespawnPoint[] respawns;
    private Transform[] nodes;
    private Transform[] normals;
    private Transform player;

    private void Awake()
    {
        instance = this;

        Transform[] trans = GetComponentsInChildren<Transform>();
        List<Transform> nods = new List<Transform>();
        List<Transform> norms = new List<Transform>();

        for (int i = 0; i < trans.Length; i++)
        {
            if (trans[i].childCount == 0)
            {
                nods.Add(trans[i]);
                // Junction leaves carry a NodeBase, so only plain road leaves end up in normals.
                if (!trans[i].GetComponent<NodeBase>())
                {
                    norms.Add(trans[i]);
                }
            }
        }

        nodes = nods.ToArray();
        normals = norms.ToArray();
        respawns = respawnHolder.GetComponentsInChildren<RespawnPoint>();
        // Needs an object tagged Player to exist when Awake runs.
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    public static Transform GetClosestNode(Vector3 point)
    {
        float dist = float.MaxValue;
        int index = 0;
        for (int i = 0; i < instance.nodes.Length; i++)
        {
            float localDist = Vector3.Distance(instance.nodes[i].position, point);

            if (localDist < dist)
            {
                dist = localDist;
                index = i;
            }
        }

        return instance.nodes[index];
    }

    /// <summary>
    /// Returns a uniformly random plain node, using the integer Range whose upper bound is
    /// excluded.
    /// </summary>
    public static Transform GetFarthestNodeFromPlayer()
    {
        return instance.normals[Random.Range(0, instance.normals.Length)];
    }

    public static void Respawn(Vechicle v)
    {
        // Needs at least one RespawnPoint; the integer Range keeps the index within the array.
        instance.respawns[Random.Range(0, instance.respawns.Length)].AddObject(v);
    }
}
