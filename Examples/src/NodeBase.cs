/*
 * Road nodes that choose a vehicle's next target. DeadEnd always returns its single assigned
 * connection.
 */
using UnityEngine;

public class DeadEnd : NodeBase
{
    [SerializeField] private Transform connection;

    public override Transform GetNextNode()
    {
        return connection;
    }
}

public abstract class NodeBase : MonoBehaviour
{
    public abstract Transform GetNextNode();
}
