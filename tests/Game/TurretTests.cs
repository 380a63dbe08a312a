/*
 * Checks the turret, bullets, Health, barrels, explodable crates and lock-on. Turret builds an
 * inactive MainCamera-tagged object with a TurretB and writes its gun and a shoot point at z 1 by
 * reflection. It then adds the weapons and activates the object last. Weapon makes an AmmoType and
 * WeaponType pair whose visual is a Bullet asset. Target places a Health box, and Shoot holds the
 * Shoot axis for a number of frames of a given length. Prefabs registers the explosion that deaths
 * and barrels spawn.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TurretTests
    {
        static void Set(object o, string f, object v) { o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, v); }

        static PrefabManager Prefabs()
        {
            var p = new GameObject("Prefabs").AddComponent<PrefabManager>();
            p.explosion = Engine.Asset("Explosion");
            return p;
        }

        static WeaponType Weapon(AmmoType.TravelType travel, int damage, float fireRate, float speed = 50f)
        {
            var bullet = Engine.Asset("Bullet");
            bullet.AddComponent<Bullet>();
            var ammo = ScriptableObject.CreateInstance<AmmoType>();
            ammo.travelType = travel; ammo.visual = bullet; ammo.damage = damage; ammo.speed = speed;
            var w = ScriptableObject.CreateInstance<WeaponType>();
            w.ammo = ammo; w.fireRate = fireRate;
            return w;
        }

        // First-person turret at the origin looking along +z; shoot point one unit ahead.
        static TurretB Turret(params WeaponType[] weapons)
        {
            var go = new GameObject("Turret") { tag = "MainCamera" };
            go.SetActive(false);
            go.AddComponent<Camera>();
            var t = go.AddComponent<TurretB>();
            var gun = new GameObject("Gun").transform;
            gun.SetParent(go.transform);
            var point = new GameObject("ShootPoint").transform;
            point.SetParent(go.transform);
            point.position = new Vector3(0, 0, 1);
            Set(t, "turret", gun);
            Set(t, "shootPoint", point);
            t.weapons.AddRange(weapons);
            go.SetActive(true);
            return t;
        }

        // A shootable box whose front face is at z = 5.
        static Health Target(int health)
        {
            var go = new GameObject("Target");
            go.SetActive(false);
            // A default BoxCollider is 1 unit, so centred at 5.5 it spans z 5 to 6.
            go.transform.position = new Vector3(0, 0, 5.5f);
            go.AddComponent<BoxCollider>();
            var h = go.AddComponent<Health>();
            h.health = health;
            go.SetActive(true);
            return h;
        }

        static Rigidbody Body(string name, Vector3 pos, Vector3 velocity)
        {
            var go = new GameObject(name);
            go.transform.position = pos;
            go.AddComponent<BoxCollider>();
            var r = go.AddComponent<Rigidbody>();
            r.useGravity = false;
            r.velocity = velocity;
            return r;
        }

        /// <summary>
        /// The default frame is 1/60 s, so 45 frames are 0.75 s.
        /// </summary>
        static void Shoot(int frames, float dt = 1f / 60f)
        {
            Input.SetAxis("Shoot", 1f);
            Engine.Run(frames, dt);
            Input.SetAxis("Shoot", 0f);
        }

        [Fact]
        public void HoldingShootFiresOnTheWeaponCooldownUntilTheTargetDies()
        {
            Engine.Reset();
            Prefabs();
            var target = Target(2);
            int deaths = 0;
            target.onDeath += () => deaths++;
            Turret(Weapon(AmmoType.TravelType.Instant, 1, 0.5f));
            // With a 0.5 s fire rate, exactly one hit lands in these 45 frames and the second in
            // the next 30, which kills the 2-health target.
            Shoot(45);
            Assert.Equal(1, target.health);
            Shoot(30);
            Assert.Equal(0, target.health);
            Assert.False(target.gameObject.activeSelf);
            Assert.Equal(1, deaths);
            // The explosion appears at the dead target's centre.
            Assert.Equal(new Vector3(0, 0, 5.5f), GameObject.Find("Explosion(Clone)").transform.position);
        }

        [Fact]
        public void HoldingShootFiresOnTheTurretCooldownWhenTheWeaponHasNone()
        {
            Engine.Reset();
            var target = Target(100);
            // A weapon fire rate of 0 falls back to the turret's own cooldown, giving five hits
            // over these 31 frames.
            Turret(Weapon(AmmoType.TravelType.Instant, 1, 0f));
            Shoot(30);
            Engine.Frame();
            Assert.Equal(95, target.health);
        }

        [Theory]
        [InlineData(AmmoType.TravelType.Instant, 2)]
        [InlineData(AmmoType.TravelType.Travel, 6)]
        public void BulletsHitAtOnceOrAfterTravellingToTheTarget(AmmoType.TravelType travel, int framesToHit)
        {
            Engine.Reset();
            var target = Target(5);
            Turret(Weapon(travel, 1, 0f, 3.5f));
            // Speed 3.5 with 0.25 s frames: the instant round lands on the second frame, the
            // travelling one on the sixth, and no bullet object is left either way.
            Shoot(1, 0.25f);
            Engine.Run(framesToHit - 2, 0.25f);
            Assert.Equal(5, target.health);
            Engine.Frame(0.25f);
            Assert.Equal(4, target.health);
            Assert.Null(GameObject.Find("Bullet(Clone)"));
        }

        [Fact]
        public void NextWeaponCyclesThroughTheWeaponsAndWraps()
        {
            Engine.Reset();
            var target = Target(100);
            Turret(Weapon(AmmoType.TravelType.Instant, 1, 0f), Weapon(AmmoType.TravelType.Instant, 10, 0f));
            // Damages 1, 10, 1 show the order: first weapon, second, then wrapped back to the
            // first.
            foreach (int damage in new[] { 1, 10, 1 })
            {
                int before = target.health;
                Shoot(1);
                Engine.Frame(0.1f); // past the turret's cooldown
                Assert.Equal(before - damage, target.health);
                // NextWeapon is held for one frame and released so each loop steps exactly once.
                Input.SetButton("NextWeapon", true);
                Engine.Frame();
                Input.SetButton("NextWeapon", false);
            }
        }

        [Fact]
        public void HealthRaisesItsEventsClampsAtZeroAndCapsHealing()
        {
            Engine.Reset();
            Prefabs();
            var h = Target(10);
            var log = new List<string>();
            h.onDamageTaken += () => log.Add("damage");
            h.onHealed += () => log.Add("healed");
            h.onHealthChanged += () => log.Add("changed:" + h.health);
            h.onDeath += () => log.Add("death:" + h.gameObject.activeSelf);
            h.TakeDamage(4);
            h.Heal(10);
            h.SendMessage("TakeDamage", 25);
            // Each damage or heal is followed by its change event. Healing 10 from 6 stops at 10,
            // and 25 damage stops at 0 with the object already inactive when onDeath runs.
            Assert.Equal(new[] { "damage", "changed:6", "healed", "changed:10", "damage", "changed:0", "death:False" }, log);
            Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        }

        [Fact]
        public void BarrelExplodesPushingBodiesInItsRadiusThenTheBlastPushesFarther()
        {
            Engine.Reset();
            // The Explosion component on the prefab supplies the blast that reaches the far body.
            Prefabs().explosion.AddComponent<Explosion>();
            var barrel = Body("Barrel", Vector3.forward, Vector3.zero).gameObject.AddComponent<RedBarrel>();
            var near = Body("Near", new Vector3(3, 0, 0), Vector3.zero);
            var far = Body("Far", new Vector3(15, 0, 0), Vector3.zero);
            // One point of damage makes the barrel explode at once, leaving it inactive and the
            // explosion at its own position.
            barrel.SendMessage("TakeDamage", 1);
            Assert.False(barrel.gameObject.activeSelf);
            Assert.Equal(Vector3.forward, GameObject.Find("Explosion(Clone)").transform.position);
            Engine.Run(2);
            // Near at 3 is pushed out and up; Far at 15 moves too, but slower than Near.
            Assert.True(near.velocity.x > 0f && near.velocity.y > 0f);
            Assert.True(far.velocity.x > 0f && far.velocity.x < near.velocity.x);
        }

        [Theory]
        [InlineData(5f, true)]
        [InlineData(15f, false)]
        public void BarrelStruckExplodesOnlyFasterThanTenUnitsASecond(float speed, bool intact)
        {
            Engine.Reset();
            Prefabs();
            var barrel = Body("Barrel", Vector3.zero, Vector3.zero).gameObject.AddComponent<RedBarrel>();
            // The ball starts 3 units away; at 5 the barrel stays intact, while at 15 it explodes.
            Body("Ball", new Vector3(-3, 0, 0), new Vector3(speed, 0, 0));
            Engine.Run(30);
            Assert.Equal(intact, barrel.gameObject.activeSelf);
        }

        [Fact]
        public void ExplodableSwapsItselfForGibsThrownUpFromItsCentre()
        {
            Engine.Reset();
            var gib = Engine.Asset("Gib");
            // The gibs have no gravity, so their upward speed can be checked exactly.
            gib.AddComponent<Rigidbody>().useGravity = false;
            var crate = new GameObject("Crate");
            crate.AddComponent<BoxCollider>().center = Vector3.up;
            // The same gib is listed twice, so two copies are spawned at the collider centre (0,
            // 1, 0).
            Set(crate.AddComponent<Explodable>(), "gibs", new[] { gib, gib });
            crate.SendMessage("Explode");
            // Only the gibs carry Rigidbodies here, which is what makes the count 2.
            var gibs = Object.FindObjectsOfType<Rigidbody>();
            Assert.False(crate.activeSelf);
            Assert.Equal(2, gibs.Length);
            Assert.All(gibs, g => Assert.Equal(Vector3.up, g.transform.position));
            Engine.Run(2);
            // Both gibs are thrown straight up at 50.
            Assert.All(gibs, g => Assert.Equal(50f, g.velocity.y, 3));
        }

        [Fact]
        public void LockOnHoldsTheTargetNearestTheCursorWithinReach()
        {
            Engine.Reset();
            var cam = new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            // LockOnController reads its own cam field, set by reflection to this camera.
            Set(new GameObject("LockOn").AddComponent<LockOnController>(), "cam", cam);
            Transform a = new GameObject("A").transform, b = new GameObject("B").transform;
            a.position = new Vector3(0, 0, 10);
            b.position = new Vector3(2, 0, 10);
            LockOnController.RegisterTargetable(a);
            LockOnController.RegisterTargetable(b);
            Vector2 onB = cam.WorldToViewportPoint(b.position);
            // The cursor is 20 pixels right of B at mid height; B is nearer to it than A, and the
            // lock reports B's viewport position.
            Input.mousePosition = new Vector3(onB.x * Screen.width + 20, Screen.height / 2f);
            for (int i = 0; i < 3; i++)
            {
                Engine.Frame();
                Assert.Equal(onB, LockOnController.GetLockOn());
            }
            LockOnController.UnregisterTargetable(a); // the lock follows B down the list
            Assert.Equal(onB, LockOnController.GetLockOn());
            Engine.Frame();
            Assert.Equal(onB, LockOnController.GetLockOn());
            LockOnController.UnregisterTargetable(b);
            // With no targets left, the lock returns the viewport centre (0.5, 0.5), and moving
            // the cursor to the corner does not change that.
            Assert.Equal(Vector2.one / 2f, LockOnController.GetLockOn());
            Input.mousePosition = Vector3.zero;
            Engine.Frame();
            Assert.Equal(Vector2.one / 2f, LockOnController.GetLockOn());
        }
    }
}
