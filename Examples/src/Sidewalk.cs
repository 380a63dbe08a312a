/*
 * Scene singleton that collects every leaf transform beneath it as a sidewalk node. Person uses
 * its static lookup to find the nearest node. Awake sets the instance, so lookups before it runs
 * have nothing to search.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sidewalk : MonoBehaviour
{
    private static Sidewalk instance;

    private List<Transform> nodes = new List<Transform>();

    //The sidewalk that traverses the level.
    private void Awake()
    {
        instance = this;

        CacheNodes();
    }

    //Finds all end nodes.
    private void CacheNodes()
    {
        // The result includes this transform, so only leaves are kept to skip grouping parents;
        // with no children at all, the sidewalk itself becomes the only node.
        Transform[] childs = GetComponentsInChildren<Transform>();
        for (int i = 0; i < childs.Length; i++)
        {
            if (childs[i].childCount == 0)
            {
                nodes.Add(childs[i]);
            }
        }
    }

    //Returns the sidewalk node closest to the given point.
    public static Transform GetClosestNode(Vector3 point)
    {
        // Linear search where ties keep the earlier node. An empty node list leaves index at 0,
        // and that indexing fails.
        float dist = float.MaxValue;
        int index = 0;
        for (int i = 0; i < instance.nodes.Count; i++)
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
}
