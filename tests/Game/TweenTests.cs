using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TweenTests
    {
        static void Set(object o, string f, object v) { o.GetType().GetField(f, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, v); }

        // Adds a component whose Awake needs its fields, as a scene loads it: fields first, then the object wakes.
        static T Add<T>(GameObject g, params object[] fields) where T : Component
        {
            bool active = g.activeSelf;
            g.SetActive(false);
            T c = g.AddComponent<T>();
            for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
            g.SetActive(active);
            return c;
        }

        // Job 13: Y squashes the bank at once, then the elastic tween brings it back to one and removes itself.
        [Fact]
        public void BankSquashesAndTweensBack()
        {
            Engine.Reset();
            var bank = new GameObject("Bank").AddComponent<Bank>();
            Engine.Frame();
            Input.SetKey(KeyCode.Y, true);
            Engine.Frame();
            Assert.Equal(new Vector3(1.5f, 1.25f, 1.5f), bank.transform.localScale);
            Assert.NotNull(bank.GetComponent<TweenScale>());
            Engine.Run(55);
            Assert.NotNull(bank.GetComponent<TweenScale>());
            Engine.Run(10);
            Assert.Equal(Vector3.one, bank.transform.localScale);
            Assert.Null(bank.GetComponent<TweenScale>());
        }

        // Each ease shapes the way (Back and Elastic overshoot), and the move lands exactly on end, then the tween goes.
        [Theory]
        [InlineData(Tween.EaseType.Linear, 5f)]
        [InlineData(Tween.EaseType.SineOut, 7.071f)]
        [InlineData(Tween.EaseType.BackIn, -0.877f)]
        [InlineData(Tween.EaseType.BackOut, 10.877f)]
        [InlineData(Tween.EaseType.ElasticOut, 10.156f)]
        public void MoveFollowsEaseAndLandsOnEnd(Tween.EaseType ease, float half)
        {
            Engine.Reset();
            var move = new GameObject("Mover").AddComponent<TweenMove>();
            move.end = new Vector3(10, 0, 0);
            move.time = 1f;
            move.easeType = ease;
            Engine.Run(4, 0.125f);
            Assert.Equal(half, move.transform.position.x, 2);
            Engine.Run(5, 0.125f);
            Assert.Equal(move.end, move.transform.position);
            Assert.False(move);
        }

        // Colour, sprite colour, rotation and camera size tweens land on their end values and remove themselves.
        [Fact]
        public void TimedTweensLandOnEndAndRemoveThemselves()
        {
            Engine.Reset();
            var g = new GameObject("Thing");
            g.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
            var cam = new GameObject("Cam").AddComponent<Camera>();
            var color = g.AddComponent<TweenColor>();
            color.colorName = "_RimColor"; color.end = Color.red; color.time = 0.5f;
            var rot = g.AddComponent<TweenRotate>();
            rot.end = Quaternion.Euler(0, 90, 0); rot.time = 0.5f; rot.isLocal = true;
            var spriteColor = sprite.gameObject.AddComponent<TweenSpriteColor>();
            spriteColor.end = Color.cyan; spriteColor.time = 0.5f;
            var size = cam.gameObject.AddComponent<TweenCameraSize>();
            size.end = 7.5f; size.time = 0.5f;
            Engine.Run(40);
            Assert.Equal(Color.red, g.GetComponent<Renderer>().material.GetColor("_RimColor"));
            Assert.True(rot.end == g.transform.localRotation);
            Assert.Equal(Color.cyan, sprite.color);
            Assert.Equal(7.5f, cam.orthographicSize);
            Assert.Equal(1f, cam.transform.localScale.x, 4);
            Assert.Empty(Object.FindObjectsOfType<TweenBase>());
        }

        // The spin speeds up to its maximum, coasts for its time, slows to a stop and then removes itself.
        [Fact]
        public void SpinAcceleratesCoastsAndStops()
        {
            Engine.Reset();
            var spin = new GameObject("Spinner").AddComponent<TweenSpin>();
            spin.maxAngularSpeed = 90f; spin.acceleration = 90f; spin.deceleration = 90f; spin.time = 1f; spin.axis = Vector3.up;
            Engine.Run(15, 0.1f);
            Assert.Equal(90f, spin.angularSpeed);
            Assert.True(spin.time < 1f);
            Engine.Run(20, 0.1f);
            Assert.False(spin);
            Assert.True(spin.time < 0f);
        }

        // With a start delay the text starts hidden and first shows 1.25 s in, then toggles every 0.25 s.
        [Fact]
        public void BlinkTextWaitsForItsDelayThenToggles()
        {
            Engine.Reset();
            var g = new GameObject("Blink");
            var text = g.AddComponent<Text>();
            Add<BlinkText>(g, "useStartDelay", true);
            Assert.False(text.enabled);
            Engine.Run(9, 0.125f);
            Assert.False(text.enabled);
            Engine.Frame(0.125f);
            Assert.True(text.enabled);
            Engine.Run(2, 0.125f);
            Assert.False(text.enabled);
        }

        // The wobbler stretches x while it squashes y, fading out to its start scale.
        [Fact]
        public void WobblerSquashesAndStretchesThenSettles()
        {
            Engine.Reset();
            var w = Add<TweenWobbler>(new GameObject("Wobble"), "amount", 1f, "start", Vector3.one, "time", 1f);
            Engine.Frame(0.25f);
            Assert.Equal(new Vector3(1.75f, 0.25f, 1f), w.transform.localScale);
            Engine.Run(4, 0.25f);
            Assert.Equal(Vector3.one, w.transform.localScale);
        }

        // The pendulum swings ±amp degrees about Z with the sine of time × frequency.
        [Fact]
        public void PendulumSwingsWithTime()
        {
            Engine.Reset();
            var p = Add<Pendulum>(new GameObject("Pendulum"), "amp", 30f, "frequency", 2f);
            Engine.Run(4, 0.125f);
            float z = p.transform.localEulerAngles.z;
            Assert.Equal(Mathf.Sin(1f) * 30f, z > 180f ? z - 360f : z, 2);
        }

        // Each slot sets and reads its own colour on this renderer's copy; the shared material is untouched.
        [Fact]
        public void ChangeColorSetsEachSlotOnItsOwnMaterial()
        {
            Engine.Reset();
            var shared = new Material(Shader.Find("Rim"));
            var g = new GameObject("Car");
            g.AddComponent<MeshRenderer>().sharedMaterial = shared;
            var c = g.AddComponent<ChangeColor>();
            c.SetColorMain(Color.red, Col.Main);
            c.SetColorMain(Color.green, Col.Rim);
            c.SetColorMain(Color.cyan, Col.Spec);
            Assert.Equal(new[] { Color.red, Color.green, Color.cyan }, new[] { Col.Main, Col.Rim, Col.Spec }.Select(c.GetColorMain));
            Assert.Equal(new Color(0, 0, 0, 0), shared.color);
        }

        // All child renderers wear the one material picked from the visual controller.
        [Fact]
        public void RandomizeColorGivesChildrenOneListedMaterial()
        {
            Engine.Reset();
            var mats = new[] { new Material(Shader.Find("A")), new Material(Shader.Find("B")) };
            Add<VisualController>(new GameObject("Visuals"), "materials", mats);
            var prop = new GameObject("Prop");
            for (int i = 0; i < 3; i++) new GameObject("Part").AddComponent<MeshRenderer>().transform.SetParent(prop.transform);
            prop.AddComponent<RandomizeColor>();
            Engine.Frame();
            var worn = prop.GetComponentsInChildren<MeshRenderer>().Select(r => r.sharedMaterial).Distinct().ToArray();
            Assert.Single(worn);
            Assert.Contains(worn[0], mats);
        }

        // nullPercentage 1 always leaves no mesh; 0 always picks one of the meshes.
        [Theory]
        [InlineData(1f)]
        [InlineData(0f)]
        public void RandomizeMeshPicksAMeshOrNone(float nullPercentage)
        {
            Engine.Reset();
            var meshes = new[] { new Mesh(), new Mesh() };
            var g = new GameObject("Prop");
            var filter = g.AddComponent<MeshFilter>();
            Add<RandomizeMesh>(g, "meshes", meshes, "nullPercentage", nullPercentage);
            if (nullPercentage == 1f) Assert.Null(filter.mesh);
            else Assert.Contains(filter.mesh, meshes);
        }

        // The effect goes after its particle system's duration, or at once when it has none.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ParticleEffectDestroysItselfAfterPlay(bool particles)
        {
            Engine.Reset();
            var fx = new GameObject("FX");
            var child = new GameObject("Particles");
            child.transform.SetParent(fx.transform);
            if (particles) child.AddComponent<ParticleSystem>().duration = 2f;
            fx.AddComponent<ParticleDestroyAfterPlay>();
            Engine.Run(19, 0.1f);
            Assert.Equal(particles, (bool)fx);
            Engine.Run(2, 0.1f);
            Assert.False(fx);
        }

        // The spawner drops a prefab 50 units above a random child every interval, again and again.
        [Fact]
        public void SpawnerDropsPrefabsAboveItsChildrenEachInterval()
        {
            Engine.Reset();
            var crate = Engine.Asset("Crate");
            var g = new GameObject("Spawner");
            var point = new GameObject("Point");
            point.transform.SetParent(g.transform);
            point.transform.position = new Vector3(5, 0, 0);
            Add<Spawner>(g, "toSpawn", new[] { crate }, "useRandomChild", true, "interval", 1f);
            Engine.Run(9, 0.1f);
            Assert.Null(GameObject.Find("Crate(Clone)"));
            Engine.Run(12, 0.1f);
            var spawned = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Crate(Clone)").ToArray();
            Assert.Equal(2, spawned.Length);
            Assert.All(spawned, t => Assert.Equal(new Vector3(5, 50, 0), t.position));
        }

        // Every Spawnable spawns its own prefab; under a parent it keeps its world position; hats sit on the parent's frame.
        [Fact]
        public void PrefabManagerSpawnsTheMappedPrefab()
        {
            Engine.Reset();
            var pm = new GameObject("Prefabs").AddComponent<PrefabManager>();
            var fields = typeof(PrefabManager).GetFields().Where(f => f.FieldType == typeof(GameObject)).ToArray();
            var values = (Spawnable[])System.Enum.GetValues(typeof(Spawnable));
            for (int i = 0; i < values.Length; i++) fields[i].SetValue(pm, Engine.Asset(values[i].ToString()));
            foreach (Spawnable s in values) Assert.Equal(s + "(Clone)", PrefabManager.Spawn(s, Vector3.zero).name);
            var parent = new GameObject("Parent").transform;
            parent.position = new Vector3(1, 2, 3);
            parent.localScale = Vector3.one * 2f;
            Assert.Equal(new Vector3(4, 4, 4), PrefabManager.Spawn(Spawnable.Coin, new Vector3(4, 4, 4), parent).transform.position);
            var hatAsset = Engine.Asset("Hat");
            hatAsset.transform.localScale = Vector3.one * 3f;
            pm.hats = new[] { hatAsset };
            var hat = PrefabManager.SpawnRandomHat(parent, Vector3.up);
            Assert.Same(parent, hat.transform.parent);
            Assert.Equal(Vector3.up, hat.transform.localPosition);
            Assert.Equal(Vector3.one, hat.transform.localScale);
        }

        // Each sound plays its clip on a free source; when all 16 are busy source 0 is cut off and reused.
        [Fact]
        public void AudioManagerPlaysOnFreeSourcesThenReusesTheFirst()
        {
            Engine.Reset();
            AudioClip boost = AudioClip.Create("boost", 44100, 1, 44100, false), coin = AudioClip.Create("coin", 44100, 1, 44100, false), scream = AudioClip.Create("scream", 44100, 1, 44100, false);
            var am = Add<AudioManager>(new GameObject("Audio"), "boostCollected", boost, "coinCollected", coin, "scream", scream);
            var sources = am.GetComponents<AudioSource>();
            var played = Enumerable.Range(0, 16).Select(i => AudioManager.Play(i == 0 ? AudioManager.Sounds.CoinCollected : i == 1 ? AudioManager.Sounds.Scare : AudioManager.Sounds.BoostCollected)).ToArray();
            Assert.Equal(sources, played);
            Assert.Equal(new[] { coin, scream, boost }, sources.Take(3).Select(s => s.clip));
            Assert.Same(sources[0], AudioManager.Play(AudioManager.Sounds.BoostCollected));
            Assert.Same(boost, sources[0].clip);
        }

        // The object faces the main camera, or away from it when inverted.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ForwardToCameraFacesTheCamera(bool invert)
        {
            Engine.Reset();
            var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            cam.transform.position = new Vector3(0, 0, -10);
            var sign = Add<ForwardToCamera>(new GameObject("Sign"), "invert", invert);
            Engine.Frame();
            Assert.True((invert ? Vector3.forward : Vector3.back) == sign.transform.forward);
        }

        // The arrow points along the flat direction to its target, ignoring height.
        [Fact]
        public void DirectionArrowPointsFlatAtTarget()
        {
            Engine.Reset();
            var target = new GameObject("Target").transform;
            target.position = new Vector3(10, 30, 0);
            var arrow = Add<UIDirectionArrow>(new GameObject("Arrow"), "target", target);
            Engine.Run(2);
            Assert.True(Vector3.right == arrow.transform.forward);
        }
    }
}
