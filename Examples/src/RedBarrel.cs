using UnityEngine;

public class RedBarrel : ShootableBase
{
    [SerializeField]
    private float explosionForce = 1000f;
    [SerializeField]
    private float explosionRadius = 10f;

    private Collider collider;
    private Rigidbody rigidbody;
    
    void Awake()
    {
        collider = GetComponent<Collider>();
        rigidbody = GetComponent<Rigidbody>();
    }

    void Start ()
    {
		
	}

    public void TakeDamage(int amount)
    {
        // The explosion is placed while the collider is enabled, as a disabled one has empty
        // bounds. Then it is disabled so the sphere cast skips this barrel and further collisions
        // cannot re-trigger it.
        PrefabManager.Spawn(Spawnable.Explosion, collider.bounds.center);
        collider.enabled = false;

        // apply physics to nearby objects
        RaycastHit[] hits = Physics.SphereCastAll(transform.position, explosionRadius, Vector3.up, explosionRadius);
        for (int i = 0; i < hits.Length; i++)
        {
            Rigidbody r = hits[i].transform.GetComponent<Rigidbody>();
            if(r)
            {
                // Falls off with distance. Upward modifier 1 lifts objects. VelocityChange ignores
                // their mass.
                r.AddExplosionForce(explosionForce, transform.position, explosionRadius, 1f, ForceMode.VelocityChange);
            }
        }

        gameObject.SetActive(false);
    }

    private void OnCollisionEnter(Collision other)
    {
        // Squared 100 means faster than 10 units/s. Either body moving that fast sets it off.
        if(rigidbody.velocity.sqrMagnitude > 100f)
        {
            TakeDamage(1);
        }
        else
        {
            Rigidbody r = other.gameObject.GetComponent<Rigidbody>();
            if(r)
            {
                if(r.velocity.sqrMagnitude > 100f)
                {
                    TakeDamage(1);
                }
            }
        }
    }
}
