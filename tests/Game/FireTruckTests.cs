/*
 * Tests the fire truck's driving, suspension and helper components, and provides the scene
 * builders the other test classes import with using static. Truck assembles the truck inactive,
 * writes private fields by reflection and then activates it so its components wake fully
 * configured. Single-frame tests step a fixed 0.02 s and compare velocities to hand-computed
 * values.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FireTruckTests
    {
        /// <summary>
        /// Searches public as well as non-public instance fields; a name matching neither makes
        /// GetField return null and SetValue throw.
        /// </summary>
        internal static void Set(object o, string f, object v) { o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, v); }

        internal static InventoryData Data(int coins = 0)
        {
            var d = ScriptableObject.CreateInstance<InventoryData>();
            d.ammo.Add(new InventoryData.Ammo(ScriptableObject.CreateInstance<AmmoType>(), 0));
            d.currency.Add(new InventoryData.Currency(ScriptableObject.CreateInstance<CurrencyType>(), coins));
            // Every truck gets a second currency starting at 1, which the coin tests use as the
            // coin multiplier level.
            d.currency.Add(new InventoryData.Currency(ScriptableObject.CreateInstance<CurrencyType>(), 1));
            return d;
        }

        internal static GameObject Child(GameObject parent, string name, Vector3 local)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = local;
            return go;
        }

        internal static GameObject Ground(float top = 0f)
        {
            var g = new GameObject("Ground");
            g.AddComponent<BoxCollider>().size = new Vector3(500, 1, 500);
            // The box is 1 high, so centring it half a unit below top puts its upper face exactly
            // at top.
            g.transform.position = new Vector3(0, top - 0.5f, 0);
            return g;
        }

        // The truck as the scene holds it (layer 8, animator off, four springs, magnet); extra adds parts before Awake.
        internal static FireTruck Truck(Vector3 position, int coins = 0, Action<GameObject> extra = null, float spring = 0f)
        {
            var go = new GameObject("Truck");
            // Built inactive so no component wakes before the fields below are written; activation
            // at the end wakes them all at once.
            go.SetActive(false);
            go.layer = 8;
            go.transform.position = position;
            var rb = go.AddComponent<Rigidbody>();
            rb.mass = 100f;
            rb.useGravity = false;
            go.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
            go.AddComponent<Inventory>().data = Data(coins);
            Child(go, "Body", Vector3.zero).AddComponent<Animator>().enabled = false;
            var magnet = Child(go, "Magnet", Vector3.zero);
            magnet.AddComponent<CoinMagnet>();
            var field = magnet.AddComponent<SphereCollider>();
            field.isTrigger = true;
            field.radius = 20f;
            var springs = Child(go, "Suspension", Vector3.zero);
            foreach (var p in new[] { new Vector3(-1, -0.5f, 2), new Vector3(1, -0.5f, 2), new Vector3(-1, -0.5f, -2), new Vector3(1, -0.5f, -2) })
                Child(springs, "Spring", p);
            var s = springs.AddComponent<Suspension>();
            // Keys (0,0) and (1,1) with tangents 1 make the curve the identity on 0 to 1, so the
            // spring force is linear in compression.
            Set(s, "springCurve", new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)));
            Set(s, "attachedRigidbody", rb);
            // With the default spring of 0 the springs push nothing and the truck rests only on
            // its box collider.
            Set(s, "strength", spring);
            Set(s, "attachedWheels", new SuspensionWheel[0]);
            // Runs before FireTruck is added, so parts such as a turret exist when the truck
            // wakes.
            extra?.Invoke(go);
            var truck = go.AddComponent<FireTruck>();
            Set(truck, "slideEmitters", new ParticleSystem[0]);
            Set(truck, "gravityScale", 0f);
            Set(truck, "steerLift", 0f);
            go.SetActive(true);
            return truck;
        }

        [Fact]
        public void Throttle_And_Steer_Drive_And_Turn_The_Truck_On_Its_Suspension()
        {
            Engine.Reset();
            Ground();
            var truck = Truck(new Vector3(0, 1, 0), 0, null, 500f);
            truck.GetComponent<Rigidbody>().useGravity = true;
            Engine.Run(60);
            Assert.InRange(truck.transform.position.y, 0.5f, 1.5f);

            Input.SetAxis("Throttle", 1f);
            Engine.Run(30);
            Assert.True(truck.transform.position.z > 5f);
            Assert.InRange(truck.transform.position.y, 0.5f, 1.5f);

            Input.SetAxis("Steer", 1f);
            Engine.Run(30);
            Assert.True(truck.transform.forward.x > 0.3f);
        }

        [Theory]
        [InlineData(2f, 0f)]     // below ~2.83: stopped dead
        [InlineData(3f, 3f)]
        [InlineData(200f, 75f)]  // clamped to maxSpeed
        public void Speed_Is_Clamped_And_Slow_Speed_Stopped_Dead(float speed, float expected)
        {
            Engine.Reset();
            Ground();
            // At y 1 the 1-high box's bottom is 0.5 above the ground; gravity is off, so only the
            // truck's own clamping changes the velocity in one 0.02 s frame.
            var rb = Truck(new Vector3(0, 1, 0)).GetComponent<Rigidbody>();
            rb.velocity = new Vector3(0, 0, speed);
            Engine.Frame(0.02f);
            Assert.Equal(expected, rb.velocity.magnitude, 3);
        }

        [Fact]
        public void A_Slow_Truck_In_The_Air_Keeps_Falling()
        {
            Engine.Reset();
            var rb = Truck(new Vector3(0, 10, 0)).GetComponent<Rigidbody>();
            rb.useGravity = true;
            // With gravity on, 25 frames of falling from y 10 must reach below -3 in y: the
            // slow-speed stop must not hold an airborne truck.
            Engine.Run(25);
            Assert.True(rb.velocity.y < -3f, "vy " + rb.velocity.y);
        }

        [Theory]
        [InlineData(true, 6f)]
        [InlineData(false, 0.06f)]  // airborne thrust is a hundredth
        public void Thrust_Is_Cut_In_The_Air(bool ground, float expected)
        {
            Engine.Reset();
            if (ground) Ground();
            var rb = Truck(new Vector3(0, 1, 0)).GetComponent<Rigidbody>();
            Input.SetAxis("Throttle", 1f);
            Engine.Frame(0.02f);
            Engine.Frame(0.02f);
            Assert.Equal(expected, rb.velocity.z, 2);
        }

        [Theory]
        [InlineData(true, 10f)]
        [InlineData(false, 0f)]
        public void Jump_Only_When_Grounded(bool ground, float expected)
        {
            Engine.Reset();
            if (ground) Ground();
            var rb = Truck(new Vector3(0, 1, 0)).GetComponent<Rigidbody>();
            // One frame runs before the button goes down, and gravity stays off, so the y velocity
            // after the second frame is the jump alone.
            Engine.Frame(0.02f);
            Input.SetButton("Jump", true);
            Engine.Frame(0.02f);
            Assert.Equal(expected, rb.velocity.y, 3);
        }

        [Fact]
        public void Boost_Raises_Steering_And_It_Eases_Back_On_Release()
        {
            Engine.Reset();
            Ground();
            var rb = Truck(new Vector3(0, 1, 0)).GetComponent<Rigidbody>();
            Input.SetAxis("Steer", 1f);
            Input.SetButton("Boost", true);
            Engine.Frame(0.02f);
            Engine.Frame(0.02f);
            // The expected yaw 15 × 0.02 = 0.3 reflects a boosted steering value of 15 over a 0.02
            // s step; boost also sets drag to 0.2.
            Assert.Equal(15f * 0.02f, rb.angularVelocity.y, 2);
            Assert.Equal(0.2f, rb.drag, 3);

            Input.SetButton("Boost", false);
            // 50 frames of 0.02 s make 1 s, so easing at 5 per second lowers 15 by 5 to 10.
            Engine.Run(50, 0.02f);  // 50 updates at 5 per second: 15 eases to 10
            rb.angularVelocity = Vector3.zero;
            Engine.Frame(0.02f);
            Assert.Equal(10f * 0.02f, rb.angularVelocity.y, 2);
        }

        [Theory]
        [InlineData(0f, 0.15f, 0.5f)]   // compression 0.75 x strength 10 for one step; wheel set on the hit
        [InlineData(70f, 0f, 5f)]       // steeper than angleLimit: no support
        public void Suspension_Pushes_By_Compression_And_Sets_Its_Wheel(float tilt, float speed, float wheelY)
        {
            Engine.Reset();
            var ground = Ground();
            ground.transform.rotation = Quaternion.Euler(0, 0, tilt);
            // Dividing the half thickness by cos(tilt) keeps the tilted box's upper face passing
            // through y 0 under the spring; at 0 degrees the centre is at -0.5.
            ground.transform.position = new Vector3(0, -0.5f / (float)Math.Cos(tilt * Math.PI / 180), 0);
            var body = new GameObject("Body");
            body.transform.position = new Vector3(0, 0.25f, 0);
            var rb = body.AddComponent<Rigidbody>();
            rb.useGravity = false;
            var springs = Child(body, "Suspension", Vector3.zero);
            Child(springs, "Spring", Vector3.zero);
            var wheel = new GameObject("Wheel").AddComponent<SuspensionWheel>();
            wheel.wheelHeight = 0.5f;
            wheel.transform.position = new Vector3(0, 5, 0);
            wheel.transform.rotation = Quaternion.Euler(90, 0, 0);
            var s = springs.AddComponent<Suspension>();
            Set(s, "springCurve", new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1)));
            Set(s, "attachedRigidbody", rb);
            Set(s, "strength", 10f);
            Set(s, "forceMode", ForceMode.Acceleration);
            Set(s, "attachedWheels", new[] { wheel });
            Engine.Frame(0.02f);
            // One 0.02 s step of acceleration: 0.75 × 10 × 0.02 = 0.15 up; the wheel ends at the
            // hit point 0 plus its wheelHeight 0.5.
            Assert.Equal(speed, rb.velocity.y, 3);
            Assert.Equal(wheelY, wheel.transform.position.y, 3);
        }

        [Fact]
        public void AmplifyGravity_Adds_Gravity_Only_With_A_Body()
        {
            Engine.Reset();
            var rb = new GameObject("Falling").AddComponent<Rigidbody>();
            rb.gameObject.AddComponent<AmplifyGravity>();
            var lone = new GameObject("Lone").AddComponent<AmplifyGravity>();
            // Added to an object without a Rigidbody, AmplifyGravity has already disabled itself
            // by the time AddComponent returns.
            Assert.False(lone.enabled);
            Engine.Frame(0.02f);
            Assert.Equal(-9.81f * 2f * 0.02f, rb.velocity.y, 3);
        }

        [Fact]
        public void AdjustCenterOfMass_Uses_The_Collider_Bottom_Until_A_Body_Hits()
        {
            Engine.Reset();
            var car = new GameObject("Car");
            car.SetActive(false);
            car.transform.position = new Vector3(0, 0.5f, 0);
            var rb = car.AddComponent<Rigidbody>();
            rb.useGravity = false;
            car.AddComponent<BoxCollider>().size = new Vector3(2, 1, 4);
            Set(car.AddComponent<AdjustCenterOfMass>(), "useColliderBottom", true);
            car.SetActive(true);
            // The 2 by 1 by 4 box is centred on the body, so its bottom is 0.5 below: the centre
            // of mass is moved there as soon as the car activates.
            Assert.Equal(new Vector3(0, -0.5f, 0), rb.centerOfMass);
            var ball = new GameObject("Ball");
            ball.AddComponent<Rigidbody>().useGravity = false;
            // A sphere at the origin overlaps the car's box, which spans y 0 to 1, so the next
            // physics step reports a body touching it.
            ball.AddComponent<SphereCollider>();
            Engine.Frame(0.02f);
            Assert.Equal(Vector3.zero, rb.centerOfMass);
        }
    }
}
