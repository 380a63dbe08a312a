using System;
using UnityEngine;
using System.Collections;

public class Fire : MonoBehaviour
{
    public Action onExtinguished;

    [SerializeField]
    private SphereCollider danger;

    private Light pointLight;

    private bool destroyQueued;

    private float activeTime;   // Keeps track of how long the fire has been alive
    private float extinguishTime;   // Time since last extinguisher effect triggered

    [SerializeField]
    private float smallFireHeal = 4f;
    [SerializeField]
    private float bigFireHeal = 2f;

    [SerializeField]
    private float smallFireDuration = 5f;

    [SerializeField]
    private int coinCount = 10;
    [SerializeField]
    private int health = 50;
    private int startHealth;

    private int phase = 0;
    private FireObject fire = new FireObject();
    private FireObject weeFire = new FireObject();

    public class FireObject
    {
        public ParticleSystem.EmissionModule fire;
        public ParticleSystem.EmissionModule extinguish;
        public ParticleSystem.EmissionModule smoke;

        public void Begin()
        {
            fire.enabled = true;
            smoke.enabled = true;
        }

        public void End()
        {
            fire.enabled = false;
            smoke.enabled = false;
        }
    }

    void Awake()
    {
        onExtinguished = null;
        startHealth = health;

        pointLight = GetComponent<Light>();
        // Child order is fixed: 0 to 2 are the big fire's flames, extinguish and smoke, and 3 to 5
        // are the same for the small fire.
        fire.fire = transform.GetChild(0).GetComponent<ParticleSystem>().emission;
        fire.extinguish = transform.GetChild(1).GetComponent<ParticleSystem>().emission;
        fire.smoke = transform.GetChild(2).GetComponent<ParticleSystem>().emission;
        weeFire.fire = transform.GetChild(3).GetComponent<ParticleSystem>().emission;
        weeFire.extinguish = transform.GetChild(4).GetComponent<ParticleSystem>().emission;
        weeFire.smoke = transform.GetChild(5).GetComponent<ParticleSystem>().emission;
    }

    void OnParticleCollision(GameObject other)
    {
        // Particles keep hitting during the 2-second Destroy delay. Without this guard,
        // onExtinguished, the heal and the coins would fire again on each hit.
        if(destroyQueued)
            return;

        // Whenever an extinguisher particle is fired at this fire it
        // takes a point on its life.
        health--;

        // I know there are a thousand ways to do this - and if there
        // -was- onTriggerStay stuff I'd probably use something like that
        // -but- this system works well, and destroying the fire while
        // it's still hitting the extinguisher looks wonky - so I set
        // extinguishTime to zero; and continue to keep it at zero
        // (effectively an if(buttonIsDown ... it would be complicated)
        // -as long- as extinguising particles are colliding with it
        // and iff after 0.25s we're -no longer- colliding with anything
        // do we deactivate all of the extinguish particles.
        extinguishTime = 0f;

        // Phase 0 is the small fire and phase 1 the big one. Only the active one shows extinguish
        // particles.
        if(phase == 0)
            weeFire.extinguish.enabled = true;
        else
            fire.extinguish.enabled = true;

        // Health counts particle hits, so the default of 50 needs 50 hits.
        if(health <= 0)
        {
            // Fire is out; do death anim and destroy particle systems
            // as well as itself.
            if(onExtinguished != null)
                onExtinguished();

            // Stop the fires from doing their hurty thing
            if(phase == 0)
                weeFire.fire.enabled = false;
            else
                fire.fire.enabled = false;

            Destroy(gameObject, 2f);
            destroyQueued = true;

            StartCoroutine("DeathAnim");

            // By default a small fire heals 4 and a big one 2.
            FireController.HealCity(phase == 0 ? smallFireHeal : bigFireHeal);
            FireController.extinguishCount++;

            // Stop doing stuff
            danger.enabled = false;

            // Turns off every child collider so no further hits register.
            foreach(Collider c in GetComponentsInChildren<Collider>())
                c.enabled = false;
        }
    }

    IEnumerator DeathAnim()
    {
        // Each fire has 10 coins, although they will only
        // give half the coins if puts out >5s < 10s
        // and only 3/10 of the coins if set for 10s
        float count = coinCount;

        // With coinCount 10: under 5 s gives 10 coins, 5 to 10 s gives 5, and 10 s or more gives
        // 3.
        if(activeTime >= 10f)
            count *= .3f;
        else if(activeTime >= 5f)
            count *= .5f;

        // A fractional count rounds up here: 7 * 0.3 = 2.1 spawns 3 coins.
        for(int i = 0; i < count; i++)
        {
            // Spawn a wee coin
            PrefabManager.Spawn(Spawnable.Coin, transform.position + UnityEngine.Random.insideUnitSphere);
        }

        // All coins spawn before this first yield, in the frame the coroutine starts.
        yield return null;
    }

    void Update()
    {
        activeTime += Time.deltaTime;
        extinguishTime += Time.deltaTime;

        // A caseful check to disable extinguish particles
        // if they're hitting but don't actually hurt the fire
        // otherwise it looks a bit weird to have the extinguisher
        // jet drawn over the top.
        if(extinguishTime > .25f)
        {
            // enabled is technically a state, but if it's left on
            // then unity will try to update the emission rate every
            // frame - which I guess is maybe not the worst thing
            // in the world, but I can't figure out what's gumming
            // up physics - so I'd rather make sure it doesn't use
            // perf to run a bunch of code that's not even used
            if(phase == 0)
                weeFire.extinguish.enabled = false;
            else
                fire.extinguish.enabled = false;
        }

        // Fades by a fraction each frame, so the light nears 0 but never reaches it before the
        // object is destroyed.
        if(destroyQueued)
            pointLight.intensity = Mathf.Lerp(pointLight.intensity, 0f, Time.deltaTime * 4f);
        else if(phase == 0)
        {
            // Runs once: phase leaves 0, and the danger radius doubles only this one time.
            if(activeTime > smallFireDuration)
            {
                phase++;
                weeFire.End();
                fire.Begin();

                // The big fire burns the city every frame until it is put out.
                danger.radius *= 2f;
            }
        }
        else
            FireController.BurnCity();
    }
}
