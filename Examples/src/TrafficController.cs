using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the registered cars along the lane nodes of Traffic until they unregister (turn physical).
/// Needs one instance in the scene to move them.
/// </summary>
public class TrafficController : MonoBehaviour
{
    private static List<VechicleBase> cars = new List<VechicleBase>();
    private static List<Transform> targets = new List<Transform>();

    [SerializeField] private float speed = 50f;

    public static void Register(VechicleBase car)
    {
        cars.Add(car);
        targets.Add(Traffic.GetClosestNode(car.transform.position));
    }

    public static void Unregister(VechicleBase car)
    {
        int i = cars.IndexOf(car);

        if (i >= 0)
        {
            cars.RemoveAt(i);
            targets.RemoveAt(i);
        }
    }

    private void FixedUpdate()
    {
        for (int i = cars.Count - 1; i >= 0; i--)
        {
            // Cars destroyed (a scene reload too) drop out.
            if (!cars[i])
            {
                cars.RemoveAt(i);
                targets.RemoveAt(i);
                continue;
            }

            Transform car = cars[i].transform;
            Transform target = targets[i];

            // Waits behind any car in front (layer 11).
            if (!cars[i].gameObject.activeInHierarchy || Physics.Raycast(car.position + Vector3.up, (target.position - car.position).normalized, 10, 1 << 11))
            {
                continue;
            }

            car.position = Vector3.MoveTowards(car.position, target.position, Time.deltaTime * speed);

            if (car.position == target.position)
            {
                // Junctions choose the next node (a red XJunction returns itself); a plain node
                // leads to its next sibling.
                NodeBase node = target.GetComponent<NodeBase>();
                targets[i] = node ? node.GetNextNode() : target.parent.GetChild(target.GetSiblingIndex() + 1);
            }
            else
            {
                car.rotation = Quaternion.Slerp(car.rotation, Quaternion.LookRotation(target.position - car.position), Time.deltaTime * 10);
            }
        }
    }
}
