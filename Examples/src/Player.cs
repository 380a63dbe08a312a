/*
 * A physics car controller with a single static instance, which other code moves and switches
 * between player and computer control. FixedUpdate raycasts each suspension corner for spring
 * forces and grounding, reads steering and throttle or auto-drives toward
 * WorldController.targetDirection, and applies boost, thrust, steering, optional heading
 * correction and extra gravity. Jump is handled in Update, and the scene reloads after a fall
 * below -70. Boost energy changes are passed on through onBoostChanged.
 */
using TalmeDor;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Player : MonoBehaviour
{
    #region Static

    /// <summary>
    /// Both events are cleared in Awake. onBoostChanged passes the new energy amount and a fixed 2.
    /// </summary>
    public static event System.Action<float,float> onBoostChanged;
    public static event System.Action<int> onCoinCollected;

    public enum ControlState
    {
        Player,
        Computer
    }

    /// <summary>
    /// Set in Awake, so the last Player to wake wins. The static methods below throw if no Player
    /// has woken.
    /// </summary>
    private static Player instance;

    public static void SetPoint(Vector3 position)
    {
        instance.transform.position = position;
    }

    public static void SetDirection(Quaternion direction)
    {
        instance.transform.rotation = direction;
        instance.rigidbody.angularVelocity = Vector3.zero;
        // The truck leaves along its new facing with forwardSpeed as its initial speed.
        instance.rigidbody.velocity = direction * Vector3.forward * instance.forwardSpeed;
    }

    public static void SetToTransform(Transform t)
    {
        SetPoint(t.position);
        SetDirection(t.rotation);
    }

    /// <summary>
    /// This blocks steering, boost and jump, but throttle is still read from input in FixedUpdate.
    /// </summary>
    public static void RevokeControl()
    {
        instance.hasControl = false;
    }

    /// <summary>
    /// Computer state turns the truck toward WorldController.targetDirection and holds full
    /// throttle.
    /// </summary>
    public static void RotateTowardsWorldDirection()
    {
        instance.controlState = ControlState.Computer;
    }

    public static void ResumePlayerControl()
    {
        instance.controlState = ControlState.Player;
        instance.hasControl = true;
    }

    #endregion

    [SerializeField]
    private ControlState controlState;
    [SerializeField]
    private float angleLimit = 60f;
    [SerializeField]
    private float boostForce = 25000f;
    [SerializeField]
    private float ringBoostForce = 100f;
    [SerializeField]
    private float forwardSpeed = 5000f;
    [SerializeField]
    private float reverseSpeed = 2500f;
    [SerializeField]
    private float gravity = 2000f;
    [SerializeField]
    private float jumpForce = 20f;
    [SerializeField]
    private float steerSpeed = 1000f;
    [SerializeField]
    private float suspensionForce = 10000f;
    [SerializeField]
    private float turnUplift = 2500f;
    [SerializeField]
    private float deadZone = 0.3f;
    [SerializeField]
    private float boostSteerDivider = 2f;
    [SerializeField]
    private float suspensionLength = 1f;
    [SerializeField]
    private float steerCorrection = 45f;
    [SerializeField]
    private AnimationCurve springCurve;
    [SerializeField]
    private EnergyType boostFuel;
    [SerializeField]
    private bool clampSteer;
    [SerializeField]
    private bool correctSteer;
    [SerializeField]
    private bool forceAccelerate;

    private Inventory inventory;
    private Rigidbody rigidbody;
    private bool grounded;
    private bool hasControl = true;
    private int boostIndex;
    private int coinCount;
    private Vector3 groundNormal;
    private Vector3 startPosition;
    private Transform[] suspension;

    private void Awake()
    {
        instance = this;
        onBoostChanged = null;
        onCoinCollected = null;
        inventory = GetComponent<Inventory>();
        rigidbody = GetComponent<Rigidbody>();
        rigidbody.centerOfMass = Vector3.down;
        startPosition = transform.position;
        LinkSuspension();
    }

    private void Start()
    {
        // The energy slot is resolved once, after the inventory exists.
        boostIndex = inventory.data.GetEnergy(boostFuel);
        inventory.data.energy[boostIndex].onAmountChanged += BoostChanged;
    }

    void LinkSuspension()
    {
        // Needs a child named Suspension. Each of its children is a ray origin, and the jump check
        // uses that parent.
        Transform corners = transform.Find("Suspension");
        suspension = new Transform[corners.childCount];
        for (int i = 0; i < suspension.Length; i++)
        {
            suspension[i] = corners.GetChild(i);
        }
    }

    private void Update()
    {
        // Jumping requires ground within 2 units below the Suspension object, on the given layer
        // mask.
        if (controlState == ControlState.Player && hasControl && Input.GetButtonDown("Jump") && Physics.Raycast(suspension[0].parent.position, Vector3.down, 2f, 1))
        {
            Jump();
        }
    }

    private void Jump()
    {
        rigidbody.angularVelocity = Vector3.zero;
        Vector3 vel = rigidbody.velocity;
        vel.y = jumpForce;
        rigidbody.velocity = vel;
    }

    void FixedUpdate()
    {

        // Flat heading versus target direction in degrees. clampSteer compares it with 40.
        float cameraAngle = Vector3.Angle(Vector3.ProjectOnPlane(transform.forward, Vector3.up), WorldController.targetDirection);


        // Cleared here and set again by Suspension when any corner finds ground.
        grounded = false;
        Suspension();

        float steer = 0f;
        if (controlState == ControlState.Player && hasControl)
        {
            steer = Input.GetAxisRaw("Steer");

            // The dead zone is halved here, so 0.3 lets input of 0.15 and above through.
            if (Mathf.Abs(steer) < deadZone / 2f)
            {
                steer = 0f;
            }
        }

        float acceleration = forwardSpeed;
        float throttle = Input.GetAxisRaw("Throttle");
        if (forceAccelerate)
        {
            throttle = 1f;
        }
        
        if (controlState == ControlState.Computer)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(WorldController.targetDirection), Time.deltaTime * 5f);
            throttle = 1f;
        }

        // On the ground drag is 3. Boost swaps thrust for boostForce when energy can be paid, and
        // steering is divided by boostSteerDivider.
        if (grounded)
        {
            rigidbody.drag = 3f;
            if (controlState == ControlState.Player && hasControl)
            {
                // acceleration comes from boost
                if (Input.GetButton("Boost"))
                {
                    Boost(ref acceleration);
                    // while boosting the truck aims straight towards the movement, less steer
                    steer /= boostSteerDivider;
                }
            }
        }
        else
        {
            rigidbody.drag = 0.1f;
            throttle /= 100f;
        }
        


        // Full throttle on the ground gives 5000. In the air throttle is a hundredth, so the same
        // input gives 50.
        acceleration *= throttle;

        // Any negative throttle, even in the air, gives the full -reverseSpeed.
        if (throttle < 0)
        {
            acceleration = -reverseSpeed;
        }

        Acceleration(ref acceleration);
        // Steering always runs unless clampSteer is on, in which case the heading must be within
        // 40 degrees.
        if ((clampSteer && cameraAngle < 40f) || !clampSteer)
        {
            Steer(ref steer);
        }

        SteerCorrection();

        // Adds gravity times mass times 2000 each step, on top of any gravity the Rigidbody
        // applies.
        rigidbody.AddForce(Physics.gravity * rigidbody.mass * gravity);

        // respawn if fall from map
        if (transform.position.y < -70)
        {
            Respawn();
        }
    }

    void Suspension()
    {
        groundNormal = Vector3.up;
        int groundContacts = 0;

        for (int i = 0; i < suspension.Length; i++)
        {
            RaycastHit hit;
            // Slopes steeper than angleLimit count neither as ground nor for spring force.
            if (Physics.Raycast(suspension[i].position, -transform.up, out hit, suspensionLength, 1))
            {
                if (Vector3.Angle(hit.normal, Vector3.up) < angleLimit)
                {
                    grounded = true;
                    // spring force
                    float compression = 1f - (hit.distance / suspensionLength);
                    rigidbody.AddForceAtPosition(suspension[i].up * springCurve.Evaluate(compression) * suspensionForce, suspension[i].position);

                    groundNormal += hit.normal;
                    groundContacts++;
                }
            }
        }

        groundNormal /= groundContacts;
    }

    void Acceleration(ref float force)
    {
        rigidbody.AddForce(Vector3.ProjectOnPlane(transform.forward * force, Vector3.up));
    }

    void Steer(ref float force)
    {
        rigidbody.AddRelativeTorque(Vector3.up * force * steerSpeed);
        // Lifts the side the truck turns toward, pushing up one unit out along right or left with
        // turnUplift times the steer size.
        rigidbody.AddForceAtPosition(transform.up * turnUplift * Mathf.Abs(force), transform.position + transform.right * Mathf.Sign(force));
    }

    void SteerCorrection()
    {
        if (!correctSteer)
        {
            return;
        }

        // The factor is deltaTime × 45, about 0.9 at a 0.02 s step, so heading nearly snaps to the
        // target each step.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(WorldController.targetDirection), Time.deltaTime * steerCorrection);
    }

    void Boost(ref float speed)
    {
        // If the withdrawal fails, speed keeps forwardSpeed.
        if (inventory.data.WithdrawEnergy(boostIndex, Time.deltaTime))
        {
            speed = boostForce;
        }
    }
    
    void Respawn()
    {
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        // Heading is reset to world forward before the scene reloads.
        WorldController.UpdateDirection(Vector3.forward);
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    void DrawRay(Ray ray, float length, Color color)
    {
        Debug.DrawRay(ray.origin, ray.direction * length, color);
    }

    private void OnTriggerEnter(Collider other)
    {
        switch(other.tag)
        {
            case "Boost":
                // do boost!
                Testify.logMoment("Player Event", "Boost ring!");
                // Velocity is cleared first, so exit speed is exactly ringBoostForce along the
                // ring's forward whatever the entry speed. The ring is then hidden, so it works
                // once.
                rigidbody.velocity = Vector3.zero;
                rigidbody.AddForce(other.transform.forward * ringBoostForce, ForceMode.VelocityChange);
                other.gameObject.SetActive(false);
                break;
            case "Scare":
                Scare.Show();
                other.gameObject.SetActive(false);
                break;
        }
    }

    private void BoostChanged(float amount)
    {
        if (onBoostChanged != null)
        {
            // The prints write to the console only.
            onBoostChanged(amount, 2f);
            print("Update");
        }
        print("Boost Changed");
    }
}
