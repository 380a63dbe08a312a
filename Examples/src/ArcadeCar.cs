/*
 * Drives a Rigidbody car with arcade-style forces. Update samples the raw Steer and Throttle axes
 * into h and v, and FixedUpdate turns them into forces each physics step: acceleration along the
 * ground plane, then steering torque with a sideways lift, then per-wheel suspension. Suspension
 * raycasts down from each child of "Suspension", pushes the body up and cancels sideways slip. It
 * also averages the hit normals into groundNormal, which the next step's Acceleration uses. Awake
 * must run first to fetch the Rigidbody and collect the wheel points.
 */
using UnityEngine;
using System;

public class ArcadeCar : MonoBehaviour
{
    [SerializeField]
    float accelerationForce = 5f;

    [SerializeField]
    float gravityScale = 1f;

    [SerializeField]
    float maxVelocity = 100f;

    [SerializeField]
    float suspensionLength = 1f;

    [SerializeField]
    float suspensionForce = 5f;

    [SerializeField]
    float steerForce = 1f;

    [SerializeField]
    float steerUplift = 1f;

    [SerializeField]
    float tireGrip = 1f;

    new Rigidbody rigidbody;
    Transform[] suspension;
    float h, v;

    Vector3 groundNormal;

    void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
        rigidbody.centerOfMass = Vector3.down * 5f;   // To keep the car stable, this needs to be fairly low
        LinkSuspension();
    }

    void LinkSuspension()
    {
        Transform sus = transform.Find("Suspension");
        suspension = new Transform[sus.childCount];

        for(int i = 0; i < suspension.Length; i++)
            suspension[i] = sus.GetChild(i);
    }

    void Update()
    {
        h = Input.GetAxisRaw("Steer");
        v = Input.GetAxisRaw("Throttle");
    }

    void FixedUpdate()
    {
        Acceleration();
        Steer();
        Suspension();

        rigidbody.AddForce(Physics.gravity * rigidbody.mass * gravityScale);

        if(rigidbody.velocity.sqrMagnitude > maxVelocity)
            rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, maxVelocity);
    }

    void Acceleration()
    {
        Vector3 acc = Vector3.ProjectOnPlane(transform.forward * v * accelerationForce, groundNormal);
        rigidbody.AddForce(acc, ForceMode.Acceleration);
    }

    void Steer()
    {
        rigidbody.AddRelativeTorque(Vector3.up * h * steerForce, ForceMode.VelocityChange);

        // Math.Sign(h) is -1, 0 or 1, so the lift acts steerUplift to the turning side, or at the
        // centre with no steer input.
        rigidbody.AddForceAtPosition(Vector3.up, transform.position + transform.right * (float)Math.Sign(h) * steerUplift, ForceMode.VelocityChange);
    }

    void Suspension()
    {
        RaycastHit hit;

        Vector3 normal = Vector3.zero;
        int grounded = 0;

        for(int i = 0; i < suspension.Length; i++)
        {
            // Layer mask 1 limits hits to layer 0; rays longer than suspensionLength miss.
            if(Physics.Raycast(suspension[i].position, -suspension[i].up, out hit, suspensionLength, 1))
            {
                // Example: a hit at 0.25 with length 1 gives compression 0.75; near full length it
                // drops toward 0.
                float compression = 1f - (hit.distance/suspensionLength);

                rigidbody.AddForceAtPosition(suspension[i].up * compression * suspensionForce, suspension[i].position, ForceMode.VelocityChange);

                float lateralVelocity = transform.InverseTransformDirection(rigidbody.velocity).x;

                // Pushes against local sideways velocity. It runs once per grounded wheel, so four
                // contacts give four times the grip.
                rigidbody.AddForce(transform.right * lateralVelocity * -(tireGrip * 140f) * Time.deltaTime);

                normal += hit.normal;

                grounded++;
            }
        }

        // In the air no ray hits, so the last ground normal is kept rather than divided by zero.
        if(grounded > 0)
            groundNormal = normal/(float)grounded;
    }
}
