/*
 * Exercises pedestrians on a sidewalk loop. Each person walks toward a target node. A crate that
 * hits them makes them slip, and once they get up they walk back the other way. A splash knocks
 * off their hat, and they stand again only after their body stops moving. The gizmo drawer
 * outlines the closed loop. Walking direction is measured from the sibling indices of the nodes a
 * person targets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PedestrianTests
    {
        // A square loop of four nodes, 20 apart, and the hats PrefabManager hands out.
        static Transform[] Sidewalk()
        {
            // PrefabManager supplies the only hat prefab a person can get.
            new GameObject("Prefabs").AddComponent<PrefabManager>().hats = new[] { Engine.Asset("Hat") };
            var walk = new GameObject("Sidewalk");
            var nodes = new[] { Vector3.zero, new Vector3(20, 0, 0), new Vector3(20, 0, 20), new Vector3(0, 0, 20) }.Select(p =>
            {
                var t = new GameObject("Node").transform;
                t.SetParent(walk.transform);
                t.position = p;
                return t;
            }).ToArray();
            // Nodes are parented before Sidewalk is added, and their sibling order 0 to 3 is the
            // loop order.
            walk.AddComponent<Sidewalk>();
            return nodes;
        }

        static Person Walker(Vector3 pos)
        {
            var go = new GameObject("Person");
            go.transform.position = pos;
            // Person finds its Animator on child 0 and its hat anchor on child 1; the tests rely
            // on that order.
            new GameObject("Model").AddComponent<Animator>().transform.SetParent(go.transform, false);
            var hatPosition = new GameObject("HatPosition").transform;
            hatPosition.SetParent(go.transform, false);
            // A kinematic trigger body lets the person walk without physics; a hit switches it to
            // a dynamic, solid body.
            go.AddComponent<BoxCollider>().isTrigger = true;
            var rb = go.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            rb.useGravity = false;
            var p = go.AddComponent<Person>();
            typeof(Person).GetField("hatPosition", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(p, hatPosition);
            return p;
        }

        // The loop step (1 forward, 3 backward) between the nodes the person heads for; one way only.
        static int Way(Person p, int frames)
        {
            var seen = new List<int>();
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
                // Consecutive repeats are dropped, so "seen" lists each node change once.
                int node = p.target.GetSiblingIndex();
                if (seen.Count == 0 || seen[seen.Count - 1] != node) seen.Add(node);
            }
            // Steps are taken mod 4: 0 to 1 gives 1, and 0 to 3 gives (3 - 0 + 4) % 4 = 3.
            var steps = seen.Zip(seen.Skip(1), (a, b) => (b - a + 4) % 4).Distinct().ToList();
            Assert.Single(steps);
            return steps[0];
        }

        [Fact]
        public void PersonWalksTheLoopSlipsWhenStruckThenStandsAndWalksBack()
        {
            Engine.Reset();
            var nodes = Sidewalk();
            var p = Walker(nodes[0].position);
            int way = Way(p, 240);
            var crate = new GameObject("Crate");
            // The crate overlaps the person and has a dynamic body, so the physics step counts it
            // as a hit.
            crate.transform.position = p.transform.position;
            crate.AddComponent<BoxCollider>();
            crate.AddComponent<Rigidbody>().useGravity = false;
            Engine.Run(3);
            // Turning the crate off stops further hits while the person recovers.
            crate.SetActive(false);
            Assert.False(p.enabled || p.GetComponent<Rigidbody>().isKinematic || p.GetComponent<Collider>().isTrigger);
            Assert.True(p.transform.GetChild(0).GetComponent<Animator>().GetBool("Slip"));
            Engine.Run(70);
            Assert.True(p.enabled && p.GetComponent<Rigidbody>().isKinematic);
            // After getting up the direction reverses: a step of 1 becomes 3 and 3 becomes 1, that
            // is 4 - way.
            Assert.Equal(4 - way, Way(p, 240));
        }

        [Fact]
        public void OneInFiveWearsAHatThatFliesOffWhenSplashedAndStandsOnlyWhenStill()
        {
            Engine.Reset();
            Sidewalk();
            // Sixty walkers spaced 3 apart are enough to expect several hats; the bound 2 to 30
            // only checks a rough share.
            var people = Enumerable.Range(0, 60).Select(i => Walker(new Vector3(3 * i, 0, -5))).ToArray();
            Engine.Frame();
            var hatted = people.Where(x => x.transform.GetChild(1).childCount == 1).ToArray();
            Assert.InRange(hatted.Length, 2, 30);
            var p = hatted[0];
            // Only the chosen walker stays active, so nothing else can hit it.
            foreach (var x in people) x.gameObject.SetActive(x == p);
            var hat = p.transform.GetChild(1).GetChild(0);
            var body = p.GetComponent<Rigidbody>();
            p.SendMessage("Splash");
            // The body is still moving when the hat comes off, and the loose hat takes that same 3
            // on x.
            body.velocity = new Vector3(3, 0, 0);
            Engine.Run(12);
            Assert.Null(hat.parent);
            Assert.NotNull(hat.GetComponent<BoxCollider>());
            Assert.Equal(3f, hat.GetComponent<Rigidbody>().velocity.x, 3);
            // While the body keeps its speed the person stays down.
            Engine.Run(60);
            Assert.False(p.enabled);
            body.velocity = Vector3.zero;
            Engine.Run(60);
            Assert.True(p.enabled && body.isKinematic && p.GetComponent<Collider>().isTrigger);
            // The loose hat has been destroyed by the time the person stands again, and Unity's ==
            // treats it as null.
            Assert.True(hat == null);
        }

        [Fact]
        public void SidewalkDrawerDrawsTheClosedLoop()
        {
            Engine.Reset();
            Gizmos.lines.Clear();
            Gizmos.icons.Clear();
            var nodes = Sidewalk();
            // The drawer records lines and icons into the test Gizmos lists, which were cleared
            // above.
            nodes[0].parent.gameObject.AddComponent<SidewalkDrawer>().SendMessage("OnDrawGizmosSelected");
            Assert.Equal(16, Gizmos.lines.Count);
            Assert.Equal(5, Gizmos.icons.Count);
            Assert.All(Gizmos.lines, l => Assert.Equal(Color.cyan, l.color));
            // The line from the last node back to the first closes the loop.
            Assert.Contains((Color.cyan, nodes[3].position, nodes[0].position), Gizmos.lines);
        }
    }
}
