/*
 * Defines a bullet kind as an asset. CreateInstance spawns the visual at the muzzle, faces it
 * toward the target and passes this asset and the target to the Bullet component. Behave moves a
 * Bullet to its stored hit point, either at once or at speed units per second, and calls Hit on
 * arrival. Hit damages a shootable object just ahead, spawns the death effect and destroys the
 * bullet.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Ammo Type", menuName = "DogGunnit/Ammo Type")]
public class AmmoType : ScriptableObject
{
    public TravelType travelType;
    public GameObject visual;
    public float speed = 50;
    public int damage = 1;

    public GameObject deathEffect;

    public void Behave(Bullet b)
    {
        switch (travelType)
        {
            case TravelType.Instant:
                b.transform.position = b.hit;
                Hit(b);
                return;

            case TravelType.Travel:
                // Moves toward the target without passing it, so the bullet lands on it and hits.
                b.transform.position = Vector3.MoveTowards(b.transform.position, b.hit, speed * Time.deltaTime);

                // Exact equality is reliable here because MoveTowards returns the target itself
                // once the remaining distance is within one step.
                if (b.transform.position == b.hit)
                {
                    Hit(b);
                }

                return;
        }
    }

    public void Hit(Bullet b)
    {
        RaycastHit hit;
        // The probe is only 0.1 units along the bullet's facing; with nothing there the bullet is
        // still destroyed, just without dealing damage.
        if (Physics.Raycast(b.transform.position, b.transform.forward, out hit, 0.1f, Globals.shootableLayer))
        {
            hit.transform.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
        }

        if (deathEffect != null)
        {
            Instantiate(deathEffect, b.transform.position, Quaternion.identity);
        }
        Destroy(b.gameObject);
    }

    public void CreateInstance(Vector3 from, Vector3 to)
    {
        var bullet = Instantiate(visual, from, Quaternion.LookRotation((to - from).normalized)) as GameObject;
        bullet.GetComponent<Bullet>().Setup(this, to);
        // Five-second lifetime removes bullets that never reach their point.
        Destroy(bullet, 5);
    }

    public enum TravelType
    {
        Instant,
        Travel
    }
}
