using UnityEngine;

/// <summary>
/// Drives along road nodes at a fixed speed, crashes when struck, and is recycled through Traffic.
/// </summary>
public class Vechicle : MonoBehaviour
{
    [SerializeField] private Transform target;

    private new Collider collider;
    private NodeBase specialNode;
    private new Rigidbody rigidbody;
    private SpawnOnCollision spawn;

    private void Start()
    {
        collider = GetComponent<Collider>();
        rigidbody = GetComponent<Rigidbody>();
        spawn = GetComponent<SpawnOnCollision>();

        if (!target)
        {
            SetNode(Traffic.GetClosestNode(transform.position));
        }
        else
        {
            SetNode(target);
        }
    }

    public void SetNode(Transform node)
    {
        target = node;
        specialNode = node.GetComponent<NodeBase>();
    }

    //Follow road node, set to next one when reached.
    private void FixedUpdate()
    {
        //Don't hit any cars in front.
        if (Physics.Raycast(transform.position + Vector3.up, (target.position - transform.position).normalized, 10, 1 << 11))
        {
            return;
        }

        // Fixed speed of 50 units per second; deltaTime inside FixedUpdate gives the fixed step.
        transform.position = Vector3.MoveTowards(transform.position, target.position, Time.deltaTime * 50);

        // Exact equality works because MoveTowards lands precisely on the target when within the
        // step.
        if (transform.position == target.position)
        {
            NextNode();
        }
        else
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation((target.position - transform.position).normalized), Time.fixedDeltaTime * 10);
        }
    }

    //Get next node.
    private void NextNode()
    {
        SetNode(GetNextNode());
    }

    //based on the aread (normal road, t junction, etc) decide which road to take.
    private Transform GetNextNode()
    {
        if (specialNode)
        {
            // Junctions and dead ends choose the next node; an XJunction returns itself while red,
            // which holds the car in place.
            return specialNode.GetNextNode();
        }
        else
        {
            // A plain node goes to its next sibling, so the last node of a lane must be a NodeBase
            // or GetChild throws.
            return target.transform.parent.GetChild(target.GetSiblingIndex() + 1);
        }
    }

    //Crash when hit by a physical object.
    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger)
        {
            if (other.transform.GetComponentInParent<Rigidbody>())
            {
                Splash();
            }
        }
    }

    //Keep trying to respawn until the vehicle has slowed down.
    private void TryDespawn()
    {
        // Despawns only below a speed of about 1.4, otherwise retries every second.
        if(rigidbody.velocity.sqrMagnitude < 2)
        {
            Respawn();
        }
        else
        {
            Invoke("TryDespawn", 1);
        }
    }

    //Send me to the respawn point.
    private void Respawn()
    {
        //Reset to start state
        collider.isTrigger = true;
        rigidbody.isKinematic = true;

        //Reset hat
        if(spawn.hasSpawned)
        {
            // A spawned item is assumed to sit at child index 1.
            Destroy(transform.GetChild(1).gameObject);
            spawn.hasSpawned = false;
        }

        Traffic.Respawn(this);
    }

    //Leave kinematic state.
    public void Splash()
    {
        collider.isTrigger = false;
        rigidbody.isKinematic = false;
        // Disabling stops FixedUpdate so physics alone moves the wreck until RespawnPoint enables
        // the car again.
        enabled = false;
        Invoke("TryDespawn", 1);
    }
}
