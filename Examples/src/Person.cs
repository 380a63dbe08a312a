/*
 * Pedestrian that walks between sibling nodes of a sidewalk path at a random speed and direction,
 * wrapping at the ends. Contact with a solid collider that has a Rigidbody in its parents triggers
 * Splash. Splash stops walking, makes the body physical, plays the slip and drops any hat. ResetMe
 * then retries every second until the body has slowed, restores walking in the opposite direction
 * and picks the nearest sidewalk node.
 */
using UnityEngine;

public class Person : MonoBehaviour
{
    public Transform target;
    [SerializeField] private Transform hatPosition;
    private Animator animator;
    private new Collider collider;
    private new Rigidbody rigidbody;

    private GameObject hat;
    private float activeTime;
    private float speed;
    private int dir;
    private int index = 0;

    private void Start()
    {
        animator = transform.GetChild(0).GetComponent<Animator>();
        collider = GetComponent<Collider>();
        rigidbody = GetComponent<Rigidbody>();

        // The integer Range excludes 5, giving values 0 to 4, so one person in five gets a hat.
        if (Random.Range(0, 5) == 0)
        {
            hat = PrefabManager.SpawnRandomHat(hatPosition, Vector3.zero);
        }

        if (!target)
        {
            target = Sidewalk.GetClosestNode(transform.position);
        }

        // NextNode steps by this index, so it must match the target's position among its siblings.
        index = target.GetSiblingIndex();

        // Mathf.Sign returns 1 for zero, so dir is always +1 or -1.
        dir = (int)Mathf.Sign(Random.Range(-1f, 1f));
        speed = Random.Range(5f, 20f);
    }

    private void FixedUpdate()
    {
        transform.position = Vector3.MoveTowards(transform.position, target.position, Time.fixedDeltaTime * speed);

        if (transform.position == target.position)
        {
            NextNode();
        }
        else
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation((target.position - transform.position).normalized), Time.fixedDeltaTime * 10);
        }
    }

    //Follow the sidewalk, if at the end of a path, wrap around to its other end.
    private void NextNode()
    {
        if (dir > 0)
        {
            // Example with 4 siblings: moving forward from index 3 wraps to child 0, and moving
            // back from index 0 wraps to child 3.
            if (target.parent.childCount == index + 1)
            {
                target = target.parent.GetChild(0);
            }
            else
            {
                target = target.parent.GetChild(index + 1);
            }
        }
        else
        {
            if (index == 0)
            {
                target = target.parent.GetChild(target.parent.childCount - 1);
            }
            else
            {
                target = target.parent.GetChild(index - 1);
            }
        }
        index = target.GetSiblingIndex();
    }

    //When hit by a car. Lose your hat, become physical, and slip.
    public void Splash()
    {
        // Ignores hits while already slipping, so pending LoseHat and ResetMe calls are not
        // scheduled twice.
        if (!enabled)
        {
            return;
        }

        enabled = false;
        collider.isTrigger = false;
        rigidbody.isKinematic = false;
        animator.SetTrigger("Slip");
        if (hat)
        {
            Invoke("LoseHat", .1f);
        }

        Invoke("ResetMe", 1f);
    }

    //Pop hat off, and let it fly.
    private void LoseHat()
    {
        CancelInvoke("LoseHat");
        hat.transform.parent = null;
        // The hat inherits the body's current velocity so it flies off in the same motion.
        hat.AddComponent<Rigidbody>().velocity = rigidbody.velocity;
        hat.AddComponent<BoxCollider>();
        Destroy(hat, 2);
        hat = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.isTrigger)
        {
            if (other.GetComponentInParent<Rigidbody>())
            {
                Splash();
            }
        }
    }

    //Reset to ready state for usage.
    private void ResetMe()
    {
        // A squared speed above 2 (about 1.41 units per second) means the body is still moving, so
        // the reset is retried a second later.
        if (rigidbody.velocity.sqrMagnitude > 2)
        {
            Invoke("ResetMe", 1f);
            return;
        }

        collider.isTrigger = true;
        animator.SetTrigger("Slip");

        rigidbody.isKinematic = true;
        rigidbody.velocity = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        enabled = true;
        dir = -dir;

        // The body may have slid off its path, so the nearest node is chosen again and the index
        // resynced to it.
        target = Sidewalk.GetClosestNode(transform.position);
        index = target.GetSiblingIndex();
    }
}
