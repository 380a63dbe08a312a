/*
 * Aims the turret each frame at what lies under the on-screen crosshair: the first shootable hit
 * within 250 units, or a point 250 units along the ray. While Shoot is held it emits a particle
 * stream and, on a spawnRate timer, splashes the hit point. FireTruck calls SetSize to switch
 * particle size for its weapon buff.
 */
using UnityEngine;

public class FireTruckTurret : MonoBehaviour
{
    [SerializeField]
    private GameObject particle;
    [SerializeField]
    private Transform shootPoint;
    [SerializeField]
    private float spawnRate = 0.1f;

    private ParticleSystem pSystem;
    private ParticleSystem.EmissionModule emission;
    private float activeTime;

    private void Awake()
    {
        pSystem = particle.GetComponent<ParticleSystem>();
        emission = pSystem.emission;
    }

    private void Update()
    {
        RaycastHit hit;
        Ray raycast = Camera.main.ScreenPointToRay(UICrosshair.position);
        Vector3 destination = raycast.origin + raycast.direction * 250f;
        if (Physics.Raycast(raycast, out hit, 250f, Globals.shootableLayer))
        {
            destination = hit.point;
        }

        transform.rotation = Quaternion.LookRotation(destination - shootPoint.position);

        bool shoot = Input.GetAxisRaw("Shoot") > 0.25f;
        if (shoot)
        {
            // The time is an accumulator: subtracting spawnRate keeps the remainder. At 0.1 s with
            // 0.016 s frames, a splash lands every 7th frame, and never more than one per frame.
            activeTime += Time.deltaTime;

            if (activeTime > spawnRate)
            {
                GameObject splash;
                // When the ray missed, hit is left at its default and has no transform, so nothing
                // is splashed.
                if (hit.transform)
                {
                    // A decal spawns only on layer 0. It faces into the surface and is parented to
                    // the hit object so it moves with it.
                    if (hit.transform.gameObject.layer == 0)
                    {
                        splash = PrefabManager.Spawn(Spawnable.Splash, hit.point);
                        splash.transform.forward = -hit.normal;
                        splash.transform.parent = hit.transform;
                    }

                    // Every object within the 5-unit sphere at the hit point gets a Splash
                    // message; receivers are optional. Those with a Rigidbody also get a small
                    // push along the aim direction.
                    RaycastHit[] hits = Physics.SphereCastAll(hit.point, 5f, Vector3.up, 2f, 3073);
                    for (int i = 0; i < hits.Length; i++)
                    {
                        Rigidbody r = hits[i].transform.GetComponent<Rigidbody>();
                        if (r)
                        {
                            r.ResetCenterOfMass();
                            r.AddForceAtPosition(raycast.direction * 5f, hit.point, ForceMode.Force);
                        }

                        hits[i].transform.SendMessage("Splash", SendMessageOptions.DontRequireReceiver);
                    }
                }

                activeTime -= spawnRate;
            }
        }

        // Emission follows the held state every frame, including frames with no splash.
        emission.enabled = shoot;
    }

    public void SetSize(int level)
    {
        // Size 1 is normal and 2 is the buffed stream.
        pSystem.startSize = level;
    }
}
