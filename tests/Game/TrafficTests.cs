/*
 * Checks the traffic system: cars following lane nodes, lights and junctions, crashes and
 * respawns, splash despawning, the TrafficController, and the editor road drawing. Node places a
 * named child at a given x and z. Road builds one lane under an inactive Traffic object, links its
 * dead end back to the start, adds one respawn point, then activates Traffic. Box makes a
 * gravity-free collider body, on layer 11 unless told otherwise. Car turns a Box into a trigger,
 * kinematic Vechicle with a Model child that spawns car smoke on collision.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TrafficTests
    {
        static void Set(object o, string f, object v) { o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, v); }

        static Transform Node(string name, Transform parent, float z, float x = 0f)
        {
            var t = new GameObject(name).transform;
            t.SetParent(parent);
            t.position = new Vector3(x, 0, z);
            return t;
        }

        // One lane N0 (z 0), N1 (20), N2 (40), End (60, a dead end back to N0); one respawn point at x = 100.
        static Transform[] Road()
        {
            new GameObject("Player") { tag = "Player" };
            var traffic = new GameObject("Traffic");
            // Traffic stays inactive until its respawn holder is written, so its start-up code
            // sees the holder.
            traffic.SetActive(false);
            var lane = Node("Lane", traffic.transform, 0);
            var n = new[] { Node("N0", lane, 0), Node("N1", lane, 20), Node("N2", lane, 40), Node("End", lane, 60) };
            // End's DeadEnd connects to N0, so a car reaching z 60 turns back toward z 0.
            Set(n[3].gameObject.AddComponent<DeadEnd>(), "connection", n[0]);
            var holder = new GameObject("Respawns").transform;
            // The point at x 100 joins the lane at N0; respawned cars are later checked against x
            // ≤ 100.
            Set(Node("Point", holder, 0, 100).gameObject.AddComponent<RespawnPoint>(), "connectingNode", n[0]);
            Set(traffic.AddComponent<Traffic>(), "respawnHolder", holder);
            traffic.SetActive(true);
            return n;
        }

        static GameObject Box(string name, Vector3 pos, bool trigger, bool kinematic, int layer = 11)
        {
            var go = new GameObject(name) { layer = layer };
            go.transform.position = pos;
            var c = go.AddComponent<BoxCollider>();
            c.isTrigger = trigger;
            // The box is 4 long in z, so a box centred at z 8 reaches back to z 6.
            c.size = new Vector3(2, 3, 4);
            var rb = go.AddComponent<Rigidbody>();
            rb.isKinematic = kinematic;
            rb.useGravity = false;
            return go;
        }

        static Vechicle Car(Vector3 pos, Transform target)
        {
            var go = Box("Car", pos, true, true);
            // The Model is the car's only child at first; a splash adds smoke as a second child.
            new GameObject("Model").transform.SetParent(go.transform, false);
            var s = go.AddComponent<SpawnOnCollision>();
            Set(s, "toSpawn", Spawnable.CarSmoke);
            Set(s, "shouldParent", true);
            var v = go.AddComponent<Vechicle>();
            Set(v, "target", target);
            return v;
        }

        [Fact]
        public void CarsWaitBehindACarThenFollowTheLaneNodesAndTurnBackAtTheDeadEnd()
        {
            Engine.Reset();
            var n = Road();
            // The target is null, yet this car still finds the lane from N0 once the way is clear.
            var car = Car(n[0].position, null);
            // A solid kinematic box 8 units ahead holds the car at exactly z 0 for 30 frames.
            var stopped = Box("Stopped", new Vector3(0, 0, 8), false, true);
            Engine.Run(30);
            Assert.Equal(0f, car.transform.position.z);
            stopped.SetActive(false);
            Engine.Run(60);
            // With the box gone, 60 frames take the car to z 45 to 55 facing +z; 30 more take it
            // past End, facing -z on the way back.
            Assert.InRange(car.transform.position.z, 45f, 55f);
            Assert.True(car.transform.forward.z > 0.9f);
            Engine.Run(30);
            Assert.InRange(car.transform.position.z, 38f, 52f);
            Assert.True(car.transform.forward.z < -0.9f);
        }

        [Fact]
        public void LightsCycleAndACarWaitsAtItsRedJunctionUntilGreen()
        {
            Engine.Reset();
            Material green = new Material((Shader)null), yellow = new Material((Shader)null), red = new Material((Shader)null);
            var lightGo = new GameObject("Light");
            // The light is built inactive so its properties and materials are in place before it
            // starts.
            lightGo.SetActive(false);
            var lamps = Enumerable.Range(0, 4).Select(i => Node("Lamp", lightGo.transform, 0).gameObject.AddComponent<MeshRenderer>()).ToArray();
            var light = lightGo.AddComponent<TrafficLight>();
            Set(light, "properties", new TrafficLight.Properties());
            Set(light, "green", green);
            Set(light, "yellow", yellow);
            Set(light, "red", red);
            lightGo.SetActive(true);
            var lane = new GameObject("Lane").transform;
            // The east lane runs A at z 0 to junction X at z 10, then straight to S at z 30, whose
            // dead end returns to A.
            Transform a = Node("A", lane, 0), x = Node("X", lane, 10), s = Node("S", lane, 30);
            var junction = x.gameObject.AddComponent<XJunction>();
            junction.direction = Direction.East;
            junction.straight = s;
            Set(junction, "trafficLight", light);
            Set(s.gameObject.AddComponent<DeadEnd>(), "connection", a);
            var car = Car(a.position, a);
            var northLane = new GameObject("NorthLane").transform;
            // A second lane at x 20 shares the same light through junction Y, whose direction is
            // left unset.
            Transform b = Node("B", northLane, 0, 20), y = Node("Y", northLane, 10, 20), t = Node("T", northLane, 30, 20);
            var north = y.gameObject.AddComponent<XJunction>();
            north.straight = t;
            Set(north, "trafficLight", light);
            Set(t.gameObject.AddComponent<DeadEnd>(), "connection", b);
            var first = Car(b.position, b);
            Engine.Run(30);
            // The north car passes Y within 30 frames, so the light's opening phase lets it
            // through.
            Assert.True(first.transform.position.z > 15f, "green at start passes at once");
            Engine.Run(30);
            Assert.Same(green, lamps[0].sharedMaterial);
            Engine.Run(150);
            // After 210 frames lamps[0] is red, lamps[1] is yellow, East is not free, and the east
            // car is held at exactly z 10.
            Assert.Equal(10f, car.transform.position.z);
            Assert.Same(red, lamps[0].sharedMaterial);
            Assert.Same(yellow, lamps[1].sharedMaterial);
            Assert.False(light.IsFree(Direction.East));
            Engine.Run(60);
            // 60 frames later lamps[1] is green, East is free, and the car has gone on past the
            // junction.
            Assert.Same(green, lamps[1].sharedMaterial);
            Assert.True(light.IsFree(Direction.East));
            Assert.True(car.transform.position.z > 15f);
        }

        [Fact]
        public void JunctionsPickTheirExits()
        {
            Engine.Reset();
            Transform turn = new GameObject("Turn").transform, straight = new GameObject("Straight").transform;
            var dead = new GameObject("Dead").AddComponent<DeadEnd>();
            Set(dead, "connection", turn);
            Assert.Same(turn, dead.GetNextNode());
            var t = new GameObject("T").AddComponent<TJunction>();
            Set(t, "turn", turn);
            // With no straight exit set, the T junction returns its turn.
            Assert.Same(turn, t.GetNextNode());
            Set(t, "straight", straight);
            var picks = Enumerable.Range(0, 500).Select(i => t.GetNextNode()).ToList();
            // With both exits set, 500 picks give 50 to 150 turns, and every pick is one of the
            // two exits.
            Assert.InRange(picks.Count(p => p == turn), 50, 150);
            Assert.Equal(500, picks.Count(p => p == turn || p == straight));
        }

        [Fact]
        public void StruckCarsCrashThenRespawnOneAtATime()
        {
            Engine.Reset();
            var n = Road();
            // The cars sit off the road at x 200 and 300, each overlapping a solid, dynamic crate
            // on layer 0.
            var cars = new[] { Car(new Vector3(200, 0, 0), n[0]), Car(new Vector3(300, 0, 0), n[0]) };
            foreach (var c in cars) Box("Crate", c.transform.position, false, false, 0);
            Engine.Run(3);
            // Within three frames each struck car is disabled, is no longer a trigger, and is no
            // longer kinematic.
            Assert.All(cars, c => Assert.False(c.enabled || c.GetComponent<Collider>().isTrigger || c.GetComponent<Rigidbody>().isKinematic));
            Engine.Run(62);
            // 62 frames later exactly one car is back: enabled, kinematic, and at x ≤ 100. The
            // other returns within 30 more frames, so respawns come one at a time.
            Assert.Single(cars, c => c.gameObject.activeSelf);
            var first = cars.Single(c => c.gameObject.activeSelf);
            Assert.True(first.enabled && first.GetComponent<Rigidbody>().isKinematic && first.transform.position.x <= 100f);
            Engine.Run(30);
            Assert.All(cars, c => Assert.True(c.gameObject.activeSelf && c.enabled));
        }

        [Fact]
        public void SplashedCarDespawnsOnlyWhenStillAndLosesItsSmoke()
        {
            Engine.Reset();
            var n = Road();
            // The PrefabManager supplies the smoke that the splash spawns.
            new GameObject("Prefabs").AddComponent<PrefabManager>().carSmoke = Engine.Asset("Smoke");
            var car = Car(new Vector3(200, 0, 0), n[0]);
            Engine.Run(2);
            car.SendMessage("Splash");
            Assert.Equal(2, car.transform.childCount);
            var body = car.GetComponent<Rigidbody>();
            // At 3 units/s for 90 frames the car stays active but disabled; it only goes back to
            // service once its velocity is zero.
            body.velocity = new Vector3(3, 0, 0);
            Engine.Run(90);
            Assert.True(car.gameObject.activeSelf && !car.enabled);
            body.velocity = Vector3.zero;
            Engine.Run(60);
            // On return the car is kinematic and a trigger again, has dropped its smoke child, can
            // spawn again, and stands between x 0 and 100.
            Assert.True(car.enabled && body.isKinematic && car.GetComponent<Collider>().isTrigger);
            Assert.Equal(1, car.transform.childCount);
            Assert.False(car.GetComponent<SpawnOnCollision>().hasSpawned);
            Assert.InRange(car.transform.position.x, 0f, 100f);
        }

        [Fact]
        public void TrafficControllerDrivesRegisteredCarsUntilThePlayerHitsThem()
        {
            Engine.Reset();
            Road();
            new GameObject("Control").AddComponent<TrafficController>();
            // A bare VechicleBase at z -10 is driven by the TrafficController along the Road lane.
            var car = Box("Car", new Vector3(0, 0, -10), true, true);
            car.AddComponent<VechicleBase>();
            // The player is a solid kinematic box on layer 0, off the road at x 50 until it is
            // moved onto the car.
            var player = Box("Truck", new Vector3(50, 0, 0), false, true, 0);
            player.tag = "Player";
            Engine.Run(30);
            Assert.InRange(car.transform.position.z, 10f, 20f);
            player.transform.position = car.transform.position;
            Engine.Run(3);
            // Three frames after the hit the car's z is sampled; it must not change afterwards,
            // and the car must have dropped below y -0.5 as a solid collider.
            float z = car.transform.position.z;
            Engine.Run(30);
            Assert.Equal(z, car.transform.position.z, 3);
            Assert.True(car.transform.position.y < -0.5f && !car.GetComponent<Collider>().isTrigger);
        }

        [Fact]
        public void RoadDrawerDrawsEachLaneAsArrowsTheFirstInItsOwnColour()
        {
            Engine.Reset();
            // Gizmos.lines and icons collect everything drawn, so they are emptied before drawing.
            Gizmos.lines.Clear();
            Gizmos.icons.Clear();
            var road = new GameObject("Road").AddComponent<RoadDrawer>();
            // L0 has three nodes going +z, L1 has two going back along -z at x 5, and Empty has
            // none.
            Transform l0 = Node("L0", road.transform, 0), l1 = Node("L1", road.transform, 0);
            Node("Empty", road.transform, 0);
            Node("A", l0, 0); Node("B", l0, 10); Node("C", l0, 20);
            Node("D", l1, 20, 5); Node("E", l1, 0, 5);
            road.SendMessage("OnDrawGizmosSelected");
            // Five icons match the five nodes A to E, so the lanes and Empty add no icon. B to C
            // is drawn green and D to E red.
            Assert.Equal(12, Gizmos.lines.Count);
            Assert.Equal(5, Gizmos.icons.Count);
            Assert.Contains((Color.green, new Vector3(0, 0, 10), new Vector3(0, 0, 20)), Gizmos.lines);
            Assert.Contains((Color.red, new Vector3(5, 0, 20), new Vector3(5, 0, 0)), Gizmos.lines);
        }
    }
}
