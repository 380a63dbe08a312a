/*
 * Destroys its object after the child particle system's duration, or immediately if there is none.
 */
using UnityEngine;

public class ParticleDestroyAfterPlay : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
	{
		ParticleSystem p = GetComponentInChildren<ParticleSystem>();
		Destroy(gameObject, p ? p.duration : 0f);
	}
}
