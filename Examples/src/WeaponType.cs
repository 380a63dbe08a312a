/*
 * Weapon asset that fires its ammo type from the shoot point given to Setup, at most once per
 * fireRate seconds.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Weapon", menuName = "DogGunnit/Weapon")]
public class WeaponType : ScriptableObject
{
    public AmmoType ammo;
    public int startAmmo = 100;
    public float fireRate;

    private Transform position;
    private float lastFireTime;

    public void Setup(Transform shootPoint)
    {
        position = shootPoint;
    }

    public void Fire(Vector3 hit)
    {
        // Example with fireRate 0.5 after a shot at t=1.0: a call at 1.3 is ignored and one at 1.5
        // fires. The timer lives on the asset, so all users of the asset share it.
        if (Time.time - lastFireTime < fireRate)
        {
            return;
        }

        ammo.CreateInstance(position.position, hit);
        lastFireTime = Time.time;
    }
}
