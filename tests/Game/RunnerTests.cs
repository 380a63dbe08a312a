/*
 * Checks the truck's drive, boost fuel and metre, grounding and fall reset, and the triggers it
 * meets: boost rings, scares, cut-scene direction switches and teleport pairs. Truck builds a wide
 * ground box and a Rigidbody root with an Inventory holding one fuel type. Under that root it adds
 * a tagged Body collider and four suspension corners, then writes Player's private tuning through
 * Set. Trigger makes a 4-unit trigger box with a given tag. Each test resets the engine, sets
 * input axes and buttons, runs frames, and checks positions, velocities, fuel and UI state.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RunnerTests
    {
        /// <summary>
        /// Looks up a private instance field by name. GetField returns null for a wrong name, so
        /// SetValue then throws and the test fails during setup.
        /// </summary>
        static void Set(object o, string f, object v) { o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, v); }

        // Ground with its top at y = 0; the truck rests on its corner rays; its collider sits on a child.
        static Player Truck(float fuel, Vector3 pos, bool correctSteer = false)
        {
            var ground = new GameObject("Ground");
            ground.transform.position = new Vector3(0, -0.5f, 0);
            // At 1000 units wide, the ground stays under the truck for every run here.
            ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
            var data = ScriptableObject.CreateInstance<InventoryData>();
            var fuelType = ScriptableObject.CreateInstance<EnergyType>();
            // The starting fuel is the only entry, so the tests read it back as energy[0].
            data.Deposit(fuelType, fuel);
            var go = new GameObject("Truck");
            go.transform.position = pos;
            go.AddComponent<Rigidbody>();
            go.AddComponent<Inventory>().data = data;
            // The Player tag and layer 8 sit on the child that carries the collider, not on the
            // root that has the Rigidbody.
            var body = new GameObject("Body") { tag = "Player", layer = 8 };
            body.transform.SetParent(go.transform, false);
            body.AddComponent<BoxCollider>().size = new Vector3(2, 1, 3);
            var sus = new GameObject("Suspension").transform;
            sus.SetParent(go.transform, false);
            // The corners sit at x ±1 and z ±1.5, the ends of the Body's 2 × 3 footprint.
            foreach (var p in new[] { new Vector3(-1, 0, 1.5f), new Vector3(1, 0, 1.5f), new Vector3(-1, 0, -1.5f), new Vector3(1, 0, -1.5f) })
            {
                var corner = new GameObject("Corner").transform;
                corner.SetParent(sus, false);
                corner.localPosition = p;
            }
            var player = go.AddComponent<Player>();
            // These fields are written by name, so renaming one in Player only breaks here when
            // the test runs.
            Set(player, "boostFuel", fuelType);
            Set(player, "springCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
            Set(player, "forwardSpeed", 30f);
            Set(player, "boostForce", 60f);
            Set(player, "gravity", 0f);
            Set(player, "suspensionForce", 10f);
            Set(player, "correctSteer", correctSteer);
            return player;
        }

        static GameObject Trigger(string name, string tag, Vector3 pos)
        {
            var go = new GameObject(name) { tag = tag };
            go.transform.position = pos;
            var c = go.AddComponent<BoxCollider>();
            c.isTrigger = true;
            c.size = new Vector3(4, 4, 4);
            return go;
        }

        /// <summary>
        /// 0.68 is the start height the grounded cases use; the airborne case starts at 10.
        /// </summary>
        static readonly Vector3 Rest = new Vector3(0, 0.68f, 0);

        [Fact]
        public void DrivesAlongTheWorldDirectionAndBoostBurnsFuelThatTheMetreShows()
        {
            Engine.Reset();
            // The world direction is +x, and the truck is expected to travel along x with almost
            // no z.
            WorldController.UpdateDirection(Vector3.right);
            var metre = new GameObject("Metre").AddComponent<Image>();
            metre.gameObject.AddComponent<UIBoostMetre>();
            var truck = Truck(2f, Rest, correctSteer: true);
            Input.SetAxis("Throttle", 1f);
            Input.SetButton("Boost", true);
            Engine.Run(60);
            float fuel = truck.GetComponent<Inventory>().data.energy[0].amount;
            Assert.InRange(fuel, 0.95f, 1.05f);
            // The metre shows fuel over the starting 2, so about 1 left gives a fill of about 0.5.
            Assert.Equal(fuel / 2f, metre.fillAmount, 4);
            Vector3 p = truck.transform.position;
            Assert.True(p.x > 5f && Mathf.Abs(p.z) < 1f, "at " + p);
            Assert.InRange(p.y, 0.2f, 1.2f);
            Object.Destroy(metre.gameObject); // a destroyed metre takes no more changes
            Engine.Frame();
            // The fill read right after destruction is the baseline, and ten more frames of
            // burning fuel must leave it unchanged.
            float shown = metre.fillAmount;
            Engine.Run(10);
            Assert.Equal(shown, metre.fillAmount);
        }

        [Fact]
        public void EmptyFuelKeepsNormalDriveAndTheMetreDropsAtOnceButRefillsSlowly()
        {
            Engine.Reset();
            WorldController.UpdateDirection(Vector3.forward);
            var metre = new GameObject("Metre").AddComponent<Image>();
            metre.gameObject.AddComponent<UIBoostMetre>();
            var truck = Truck(0.5f, Rest);
            var energy = truck.GetComponent<Inventory>().data.energy[0];
            var body = truck.GetComponent<Rigidbody>();
            Input.SetAxis("Throttle", 1f);
            Input.SetButton("Boost", true);
            Engine.Run(30);
            // Read while the 0.5 fuel still lasts; it must be above 12, while normal drive later
            // settles at 8 to 11.
            float boosted = body.velocity.z;
            Engine.Run(120);
            Assert.InRange(energy.amount, 0f, 0.02f);
            Assert.Equal(energy.amount / 2f, metre.fillAmount, 4);
            Assert.InRange(body.velocity.z, 8f, 11f);
            Assert.True(boosted > 12f, "boosted " + boosted);
            // Adding 1 brings the fuel to about 1, a target fill near 0.5. One frame later the
            // fill is only 0.01 to 0.1, and it matches after 30 frames.
            energy.Add(1f);
            Engine.Frame();
            Assert.InRange(metre.fillAmount, 0.01f, 0.1f);
            Engine.Run(30);
            Assert.Equal(energy.amount / 2f, metre.fillAmount, 4);
        }

        [Theory]
        [InlineData(0.68f, true)]
        [InlineData(10f, false)]
        public void JumpAndFullThrustOnlyOnTheGround(float height, bool grounded)
        {
            Engine.Reset();
            var body = Truck(2f, new Vector3(0, height, 0)).GetComponent<Rigidbody>();
            Input.SetAxis("Throttle", 1f);
            Engine.Run(30);
            // Full throttle for 30 frames passes 1 unit/s forward only when grounded; at height 10
            // the truck stays below that.
            Assert.Equal(grounded, body.velocity.z > 1f);
            Input.SetButton("Jump", true);
            Engine.Frame();
            // One frame of Jump sets vertical speed to exactly 20 only when grounded.
            Assert.Equal(grounded, body.velocity.y == 20f);
        }

        [Fact]
        public void FallingBelowMinus70ReloadsTheSceneFacingForwardAgain()
        {
            Engine.Reset();
            // Any scene load writes its index here; starting at -1 makes a missing load fail the
            // check.
            int built = -1;
            Engine.SceneBuilder = i => built = i;
            WorldController.UpdateDirection(Vector3.right);
            // Starting just above -70 leaves ten frames to fall past it.
            var truck = Truck(2f, new Vector3(0, -69.9f, 0));
            Engine.Run(10);
            Engine.SceneBuilder = null;
            Assert.Equal(0, built);
            Assert.Equal(Vector3.forward, WorldController.targetDirection);
            // Unity's == null is true for a destroyed object, so this checks that the reload
            // removed the truck.
            Assert.True(truck == null);
        }

        [Fact]
        public void BoostRingLogsAKitMomentAndLaunchesOnceAndScareShowsBriefly()
        {
            Engine.Reset();
            var logs = new List<string>();
            // Log lines are collected so the ring's moment report can be found, and the handler is
            // removed right after the run.
            Application.LogCallback onLog = (text, stack, type) => logs.Add(text);
            Application.logMessageReceived += onLog;
            var audio = new GameObject("Audio").AddComponent<AudioManager>();
            var scream = AudioClip.Create("Scream", 44100, 1, 44100, false);
            Set(audio, "scream", scream);
            var scare = new GameObject("Scare").AddComponent<Scare>();
            var picture = new GameObject("Picture");
            // The picture starts hidden; the scare shows it, and it hides again within 60 more
            // frames.
            picture.SetActive(false);
            Set(scare, "picture", picture);
            var body = Truck(2f, Rest).GetComponent<Rigidbody>();
            var ring = Trigger("Ring", "Boost", Rest);
            // The ring faces +x, and the launch follows that facing with x velocity above 50.
            ring.transform.forward = Vector3.right;
            var scareTrigger = Trigger("ScareTrigger", "Scare", Rest);
            Engine.Run(4);
            Application.logMessageReceived -= onLog;
            Assert.Contains(logs, l => l.EndsWith("No session running, cannot logMoment"));
            // Both triggers are inactive after use, which is what keeps the launch to once.
            Assert.False(ring.activeSelf);
            Assert.True(body.velocity.x > 50f, "velocity " + body.velocity);
            Assert.False(scareTrigger.activeSelf);
            Assert.True(picture.activeSelf);
            Assert.Contains(audio.GetComponents<AudioSource>(), s => s.clip == scream && s.isPlaying);
            Engine.Run(60);
            Assert.False(picture.activeSelf);
        }

        [Fact]
        public void CutSceneTurnsTheTruckAndCameraToTheNewWorldDirection()
        {
            Engine.Reset();
            WorldController.UpdateDirection(Vector3.forward);
            var bars = new GameObject("Widescreen");
            bars.AddComponent<UIWidescreen>();
            var bar = new GameObject("Bar");
            bar.transform.SetParent(bars.transform);
            bar.SetActive(false);
            var truck = Truck(2f, Rest);
            var camGo = new GameObject("Camera");
            // The camera stays inactive until RailCamera's target is written, so its start-up code
            // finds the target already set.
            camGo.SetActive(false);
            var cam = camGo.AddComponent<Camera>();
            Set(camGo.AddComponent<RailCamera>(), "target", truck.transform);
            camGo.SetActive(true);
            var go = Trigger("Switch", "Untagged", Rest);
            var sw = go.AddComponent<DirectionSwitchTrigger>();
            // From matches the truck's start and faces +x, To faces +x, and Shot is the cinematic
            // camera's spot.
            Transform from = new GameObject("From").transform, to = new GameObject("To").transform, shot = new GameObject("Shot").transform;
            from.position = Rest;
            from.forward = Vector3.right;
            to.forward = Vector3.right;
            shot.position = new Vector3(10, 5, 0);
            Set(sw, "fromPoint", from);
            Set(sw, "toPoint", to);
            Set(sw, "cinematicCamPoint", shot);
            Engine.Run(3);
            // Within three frames the bar shows, the field of view is 50, the switch's collider is
            // off and the truck moves along +x above 25.
            Assert.True(bar.activeSelf);
            Assert.Equal(50f, cam.fieldOfView);
            Assert.False(go.GetComponent<Collider>().enabled);
            var v = truck.GetComponent<Rigidbody>().velocity;
            Assert.True(Vector3.Angle(Vector3.right, v) < 1f && v.magnitude > 25f, "velocity " + v);
            Engine.Run(90);
            // After 90 more frames the world direction is +x, the switch is inactive and the truck
            // faces +x.
            Assert.True(Vector3.right == WorldController.targetDirection);
            Assert.False(go.activeSelf);
            Assert.True(truck.transform.forward.x > 0.9f, "forward " + truck.transform.forward);
            Engine.Run(70);
            // 70 frames later the bar hides, the field of view is back to 60 and the camera looks
            // along +x.
            Assert.False(bar.activeSelf);
            Assert.Equal(60f, cam.fieldOfView);
            Assert.True(cam.transform.forward == Vector3.right);
        }

        [Fact]
        public void TeleportPairMovesThePlayerAcrossAndNotBackUntilItLeaves()
        {
            Engine.Reset();
            // Each pad names the other as receiver. B faces +x, and the player arriving there
            // takes B's rotation.
            var a = Trigger("A", "Untagged", Vector3.zero).AddComponent<Teleport>();
            var b = Trigger("B", "Untagged", new Vector3(50, 0, 0)).AddComponent<Teleport>();
            b.transform.forward = Vector3.right;
            Set(a, "receiver", b);
            Set(b, "receiver", a);
            var player = new GameObject("Player");
            // The kinematic Rigidbody lets the triggers fire while the test moves the player by
            // hand.
            player.AddComponent<Rigidbody>().isKinematic = true;
            var body = new GameObject("Body") { tag = "Player" };
            body.transform.SetParent(player.transform, false);
            body.AddComponent<BoxCollider>();
            Engine.Run(4);
            Assert.Equal(b.transform.position, player.transform.position);
            Assert.Equal(b.transform.rotation, player.transform.rotation);
            // Staying inside B for four frames does not send the player back.
            Engine.Run(4);
            Assert.Equal(b.transform.position, player.transform.position);
            // At z 20 the player is outside B's 4-unit box, which spans z -2 to 2; coming back in
            // then sends it to A.
            player.transform.position = new Vector3(50, 0, 20);
            Engine.Run(4);
            player.transform.position = new Vector3(50, 0, 0);
            Engine.Run(4);
            Assert.Equal(a.transform.position, player.transform.position);
        }
    }
}
