/*
 * Drives a physics truck from player input and reacts to pickups, hazards and banking. Update
 * reads throttle, steering, jump and boost into shared fields (h, v, boosting), and FixedUpdate
 * uses them for a ground check, forces, sideways grip, extra gravity and a speed cap. While the
 * Animator is enabled during a hurt spin, input is zeroed. Inventory change events, subscribed in
 * Start, drive a timed weapon buff, a coin multiplier and the static events other scripts listen
 * to.
 */
using UnityEngine;

public class FireTruck : MonoBehaviour
{
    /// <summary>
    /// Reset to null in Awake, so any handler added before this truck wakes is dropped. Subscribers
    /// must attach afterwards.
    /// </summary>
    public static System.Action<int> onCoinCollected;
    public static System.Action<bool> onWeaponChanged;

    [SerializeField]
    private float accelerationForce = 300f;
    [SerializeField]
    private float gravityScale = 10f;
    [SerializeField]
    private float steerForce = 7f;
    [SerializeField]
    private float superTurnForce = 15f; 
    [SerializeField]
    private float tireGrip = 1500f;
    [SerializeField]
    private float maxSpeed = 75f;
    [SerializeField]
    private float boostSpeed = 150f;
    [SerializeField]
    private float jumpForce = 10f;
    [SerializeField]
    private Vector2 deadZone = new Vector2(0.5f, 0.5f);
    [SerializeField]
    private float tireSkidAngle = 30f;
    [SerializeField]
    private float turnSnapBack = 5f;

    [SerializeField]
    private int buffDuration = 20;
    [SerializeField]
    private float steerLift = 1000f;
    [SerializeField]
    private float weightOffset;
    [SerializeField]
    private ParticleSystem[] slideEmitters;

    /// <summary>
    /// Cached emission modules, one per slide emitter. Setting enabled on a stored module switches
    /// emission on its particle system.
    /// </summary>
    private ParticleSystem.EmissionModule[] slideEmission;
    private Animator anim;
    private Collider collider;
    private Rigidbody rigidbody;
    private CoinMagnet magnet;
    private FireTruckTurret weapon;
    private Suspension suspension;
    private Inventory inventory;
    private bool boosting;
    private bool grounded;
    /// <summary>
    /// h is steering and v is throttle, both after the dead zone. drag is the Rigidbody's drag
    /// captured in Awake, which ground drag eases back to after a boost.
    /// </summary>
    private float h, v, drag;
    private float lastDamageTime;
    /// <summary>
    /// Baseline steering force that steerForce returns to once boost is released.
    /// </summary>
    private float startSteer;
    private int multiLevel = 1;

    void Awake()
    {
        onCoinCollected = null;
        anim = GetComponentInChildren<Animator>();
        collider = GetComponent<Collider>();
        suspension = GetComponentInChildren<Suspension>();
        rigidbody = GetComponent<Rigidbody>();
        // Moves the centre of mass one unit down and along z to the first child's z minus
        // weightOffset. The truck needs at least one child.
        rigidbody.centerOfMass = new Vector3(0, -1, transform.GetChild(0).localPosition.z - weightOffset);
        drag = rigidbody.drag;
        startSteer = steerForce;
        inventory = GetComponent<Inventory>();
        magnet = GetComponentInChildren<CoinMagnet>();
        weapon = GetComponentInChildren<FireTruckTurret>();

        slideEmission = new ParticleSystem.EmissionModule[slideEmitters.Length];
        for (int i = 0; i < slideEmission.Length; i++)
        {
            slideEmission[i] = slideEmitters[i].emission;
        }
    }

    private void Start()
    {
        // Ammo slot 0 changes trigger the weapon buff, currency 0 changes the coin handler, and
        // currency 1 changes the multiplier buff timer.
        inventory.data.ammo[0].onAmountChanged += UpgradeWeapon;
        inventory.data.currency[0].onAmountChanged += OnCoinCollected;
        inventory.data.currency[1].onAmountChanged += Multiplier;
    }

    void Update()
    {
        Controls();
    }

    void FixedUpdate()
    {
        CheckGround();
        Acceleration(v);
        Steer(h);
        SteerCorrection();

        // Extra downward force of gravityScale times the truck's weight, applied every physics
        // step. With 10 this is ten times normal gravity.
        rigidbody.AddForce(Physics.gravity * rigidbody.mass * gravityScale);
        ClampVelocity();
    }

    private void Controls()
    {
        // Hurt enables the Animator only for the spin, and DisableAnimator turns it off again.
        // Until then input is cleared, so the truck coasts.
        if (anim.enabled)
        {
            h = v = 0;
            return;
        }

        v = Input.GetAxisRaw("Throttle");
        if (Mathf.Abs(v) < deadZone.y)
        {
            v = 0;
        }

        h = Input.GetAxisRaw("Steer");
        // In reverse the steering is mirrored so the truck turns the way a reversing car does. The
        // dead zone check below is unaffected because it uses the absolute value.
        if (v < 0)
        {
            h = -h;
        }

        if (Mathf.Abs(h) < deadZone.x)
        {
            h = 0;
        }

        // Uses the grounded flag from the most recent FixedUpdate ground check.
        if (grounded && Input.GetButtonDown("Jump"))
        {
            Jump();
        }

        boosting = Input.GetButton("Boost");
        if(boosting)
        {
            // Boost sets steering to superTurnForce at once. On release it eases back at
            // turnSnapBack per second, so 15 to 7 at 5 per second takes 1.6 s.
            steerForce = superTurnForce;
        }
        else
        {
            steerForce = Mathf.MoveTowards(steerForce, startSteer, Time.deltaTime * turnSnapBack);
        }

        // particle emission of tire slides
        bool enable = Mathf.Abs(transform.InverseTransformDirection(rigidbody.velocity).x) > tireSkidAngle;
        // All slide emitters switch on or off together, based on the truck's local sideways speed.
        for (int i = 0; i < slideEmission.Length; i++)
        {
            slideEmission[i].enabled = enable;
        }
    }

    private void Acceleration(float force)
    {
        // Thrust is flattened onto the horizontal plane, so a pitched nose does not push into or
        // away from the ground. Acceleration mode ignores mass: full throttle gives 300 units/s².
        rigidbody.AddForce(Vector3.ProjectOnPlane(transform.forward * force * accelerationForce, Vector3.up), ForceMode.Acceleration);
    }

    private void Steer(float force)
    {
        // Yaw torque scales with the steer input. A roll impulse in VelocityChange mode is then
        // added, independent of mass.
        rigidbody.AddRelativeTorque(Vector3.up * force * steerForce, ForceMode.Acceleration);
        rigidbody.AddRelativeTorque(Vector3.back * force * steerLift, ForceMode.VelocityChange);
    }

    private void SteerCorrection()
    {
        Vector3 vel = transform.InverseTransformDirection(rigidbody.velocity);
        // Pushes against sideways velocity in proportion to it. At 2 units/s sideways, tireGrip
        // 1500 and a 0.02 s step, the force is 2 × 210000 × 0.02 = 8400 back toward the centre
        // line.
        rigidbody.AddForce(transform.right * vel.x * -(tireGrip * 140f) * Time.deltaTime);
    }

    private void CheckGround()
    {
        RaycastHit hit;
        // The ray starts one unit above the pivot and reaches 3 units down, so ground up to 2
        // units below the pivot counts. Only the given layer mask is tested.
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 3f, 2049))
        {
            if(boosting)
            {
                // Boosting on the ground drops drag to 0.2 at once. Without boost it recovers
                // toward the original at that value per second, for example 0.2 to 1 in 0.8 s.
                rigidbody.drag = 0.2f;
            }
            else
            {
                rigidbody.drag = Mathf.MoveTowards(rigidbody.drag, drag, Time.deltaTime * drag);
            }
            
            grounded = true;
        }
        else
        {
            // In the air, throttle is cut to 1% before Acceleration runs later in the same step,
            // and drag is lowered to 0.1.
            v /= 100;
            rigidbody.drag = 0.1f;
            grounded = false;
        }
    }

    private void Jump()
    {
        // Clears spin and sets vertical speed directly to jumpForce, keeping horizontal speed.
        rigidbody.angularVelocity = Vector3.zero;
        Vector3 vel = rigidbody.velocity;
        vel.y = jumpForce;
        rigidbody.velocity = vel;
    }

    private void ClampVelocity()
    {
        // The cap applies to the full velocity, vertical included.
        Vector3 vel = Vector3.ClampMagnitude(rigidbody.velocity, maxSpeed);

        // Below about 2.83 units/s (squared 8) the truck is stopped dead instead of creeping; the
        // vertical speed is kept, so gravity still pulls a slow truck down.
        if (vel.sqrMagnitude < 8f)
        {
            vel = new Vector3(0f, vel.y, 0f);
        }

        rigidbody.velocity = vel;
    }

    private void Hurt()
    {
        if (anim.enabled)
        {
            return;
        }

        // OnTriggerStay calls Hurt every physics step inside a Danger zone. The 1.5 s gap limits
        // hits, and the enabled Animator already blocks repeats during the spin.
        if (Time.time - lastDamageTime > 1.5f)
        {
            anim.enabled = true;
            anim.SetTrigger("Spin");
            suspension.DisableWheels();
            lastDamageTime = Time.time;
            // DisableAnimator runs after one second, ending the spin and re-enabling the wheels.
            Invoke("DisableAnimator", 1f);

            // A coin is dropped only if one can be withdrawn. It spawns 15 units up and the magnet
            // ignores it, so it is not pulled straight back. Its horizontal speeds come from an
            // integer range from -100 up to but excluding 100.
            if (inventory.data.WithdrawCurrency(0, 1))
            {
                lastDamageTime = Time.time;
                GameObject coin = PrefabManager.Spawn(Spawnable.Coin, transform.position + Vector3.up * 15f);
                magnet.Ignore(coin);
                coin.GetComponent<Rigidbody>().velocity = new Vector3(Random.Range(-100, 100), 30f, Random.Range(-100, 100));
            }
        }
    }

    private void DisableAnimator()
    {
        anim.enabled = false;
        suspension.EnableWheels();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Scare")
        {
            // do scare
            Scare.Show();
            other.gameObject.SetActive(false);
        }
        else if(other.tag == "Bank")
        {
            // Banking moves the whole currency 0 balance into GameController.bankedCoins.
            int amount = inventory.data.currency[0].amount;
            inventory.data.currency[0].Remove(amount);
            GameController.bankedCoins += amount;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Danger")
        {
            Hurt();
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        // Only objects with a Rigidbody spawn the hit effect, placed at that object's position,
        // not at the contact point.
        if (other.transform.GetComponent<Rigidbody>())
        {
            PrefabManager.Spawn(Spawnable.HitFX, other.transform.position);
        }
    }

    private void OnCoinCollected(int amount)
    {
        // Currency 1 acts as the multiplier: each coin change adds multiplier minus one more. With
        // multiplier 3, one coin becomes 1 + 2 = 3.
        inventory.data.currency[0].amount += inventory.data.currency[1].amount - 1;
        if (onCoinCollected != null)
        {
            onCoinCollected(amount);
        }
    }

    private void UpgradeWeapon(int level)
    {
        // The level argument is ignored: any ammo change sets size 2. CancelInvoke first means a
        // new pickup restarts the buffDuration timer rather than scheduling a second downgrade.
        weapon.SetSize(2);
        UIBuffs.Show(0, buffDuration);
        CancelInvoke("DowngradeWeapon");
        Invoke("DowngradeWeapon", buffDuration);
        if (onWeaponChanged != null)
        {
            onWeaponChanged(true);
        }
    }

    private void DowngradeWeapon()
    {
        weapon.SetSize(1);
        if (onWeaponChanged != null)
        {
            onWeaponChanged(false);
        }
    }

    private void Multiplier(int amount)
    {
        // Each change restarts the timer. When it expires, the multiplier drops by one level only.
        UIBuffs.Show(1, buffDuration);
        CancelInvoke("DowngradeMultiplier");
        Invoke("DowngradeMultiplier", buffDuration);
    }

    private void DowngradeMultiplier()
    {
        inventory.data.currency[1].amount--;
    }
}
