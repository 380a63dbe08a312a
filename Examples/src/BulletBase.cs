/*
 * Bullet base: subclasses define Fire, and each bullet is destroyed five seconds after Start.
 */
using UnityEngine;

public abstract class BulletBase : MonoBehaviour
{
    public abstract void Fire(Vector3 hitPos);

    protected virtual void Start()
    {
        Destroy(gameObject, 5f);
    }
}
