/*
 * Each frame, aims the turret along the camera's view and, while the shoot axis is held, fires at
 * the point under the camera's centre.
 */
using UnityEngine;

/// <summary>
/// TurretB deals with the first person camera
/// </summary>
public class TurretB : TurretBase
{
    protected override void Awake()
    {
        base.Awake();
        // The camera must be on the same GameObject.
        cam = GetComponent<Camera>();
    }

    protected override void Update()
    {
        base.Update();
        Gun();
    }

    private void Gun()
    {
        turret.forward = cam.transform.forward;

        //Check input
        if (Input.GetAxisRaw("Shoot") > .3f)
        {
            //Calc bullet's direction
            Vector3 target = cam.transform.position + cam.transform.forward * 1000f;
            RaycastHit hit;
            // Mask 1 tests only layer 0; on a miss the target stays 1000 units ahead.
            if (Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 1000f, 1))
            {
                target = hit.point;
            }
            // Unscaled time keeps the cooldown independent of Time.timeScale.
            if (Time.unscaledTime - lastFire < fireRate)
                return;

            //Instantiate the bullet
            lastFire = Time.unscaledTime;
            Shoot(target);
        }
    }
}
