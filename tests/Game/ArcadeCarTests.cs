/*
 * Tests ArcadeCar in a scene built in code: a wide flat ground box, and a car with four wheel
 * points under a Suspension child, whose private tuning fields are written through reflection.
 * Each test resets the engine, builds its car, runs frames with Input axes held or a preset
 * Rigidbody velocity, and then checks position, heading or velocity against ranges.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ArcadeCarTests
    {
        /// <summary>
        /// Only non-public instance fields are searched, so a misspelt or public name makes
        /// GetField return null and SetValue throw a NullReferenceException.
        /// </summary>
        static void Set(object o, string f, object v) { o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, v); }

        // Flat ground with its top at y = 0 and a car with four wheel rays just above it (out of their reach from 1.5).
        static Rigidbody Car(float tireGrip = 1f, float maxVelocity = 100f, float height = 0.9f)
        {
            var ground = new GameObject("Ground");
            ground.transform.position = new Vector3(0, -0.5f, 0);
            ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
            var car = new GameObject("Car");
            car.transform.position = new Vector3(0, height, 0);
            var body = car.AddComponent<Rigidbody>();
            body.drag = 1f;
            body.angularDrag = 5f;
            var sus = new GameObject("Suspension").transform;
            sus.SetParent(car.transform, false);
            foreach (var p in new[] { new Vector3(-1, 0, 1.5f), new Vector3(1, 0, 1.5f), new Vector3(-1, 0, -1.5f), new Vector3(1, 0, -1.5f) })
            {
                var wheel = new GameObject("Wheel").transform;
                wheel.SetParent(sus, false);
                wheel.localPosition = p;
            }
            var c = car.AddComponent<ArcadeCar>();
            Set(c, "gravityScale", 5f);
            Set(c, "suspensionForce", 0.5f);
            Set(c, "steerForce", 0.05f);
            Set(c, "steerUplift", 0f);
            Set(c, "tireGrip", tireGrip);
            Set(c, "maxVelocity", maxVelocity);
            return body;
        }

        [Fact]
        public void DroppedCarLandsThenThrottleDrivesItAlongTheGroundOnItsSuspensionAndSteerTurnsIt()
        {
            Engine.Reset();
            var car = Car(height: 1.5f);
            int errors = 0; // a force refused as not finite while airborne
            Application.LogCallback onLog = (c, s, type) => { if (type == LogType.Error) errors++; };
            Application.logMessageReceived += onLog;
            // Throttle is never released, so it stays at full through the steering phase below as
            // well.
            Input.SetAxis("Throttle", 1f);
            Engine.Run(180);
            Application.logMessageReceived -= onLog;
            Assert.Equal(0, errors);
            Vector3 p = car.transform.position;
            Assert.True(p.z > 5f, "z " + p.z);
            Assert.InRange(p.y, 0.2f, 1.5f);
            // x must stay within 0.1 of zero: full throttle alone must not make the car drift
            // sideways.
            Assert.InRange(p.x, -0.1f, 0.1f);
            Input.SetAxis("Steer", 1f);
            Engine.Run(30);
            Assert.True(car.transform.forward.x > 0.1f, "forward " + car.transform.forward);
            Assert.InRange(car.transform.position.y, 0.2f, 1.5f);
        }

        [Fact]
        public void TyreGripCancelsSidewaysSliding()
        {
            Engine.Reset();
            var car = Car();
            // A purely sideways push of 10 along x on a car facing +z; after 60 frames grip must
            // have brought it inside ±0.5.
            car.velocity = new Vector3(10, 0, 0);
            Engine.Run(60);
            Assert.InRange(car.velocity.x, -0.5f, 0.5f);
        }

        [Fact]
        public void SpeedIsCappedAtMaxVelocity()
        {
            Engine.Reset();
            var car = Car(maxVelocity: 20f);
            car.velocity = new Vector3(0, 0, 50);
            Engine.Run(3);
            // Only the z part is measured, so vertical motion from settling does not count; 50
            // must fall to at most 21, a small margin over the cap of 20.
            Assert.InRange(new Vector3(0, 0, car.velocity.z).magnitude, 15f, 21f);
        }
    }
}
