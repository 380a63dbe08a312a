/*
 * Tests fires: how FireController spawns them at its single point, how they grow and burn the
 * static city health, and how water particles put them out for coins and healing. Scene builds the
 * prefab assets and controller in code; tests passing an interval of 1000 get no scheduled fire
 * and place one with NewFire, then spray it with a Hose.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.FireTruckTests;

namespace Tests
{
    public class FiresTests
    {
        // PrefabManager with fire, coin and splash prefabs, and a FireController with one spawn point.
        internal static FireController Scene(float interval, int cap, int fireHealth = 1, int coinCount = 10)
        {
            var fire = Engine.Asset("Fire");
            for (int i = 0; i < 6; i++)
                Child(fire, "Particles" + i, Vector3.zero).AddComponent<ParticleSystem>().emissionEnabled = false;
            fire.AddComponent<Light>();
            fire.AddComponent<BoxCollider>().size = Vector3.one * 2f;
            // The danger trigger of radius 3 is the small fire's reach; the growth test sees it
            // doubled to 6.
            var danger = fire.AddComponent<SphereCollider>();
            danger.isTrigger = true;
            danger.radius = 3f;
            var f = fire.AddComponent<Fire>();
            Set(f, "danger", danger);
            Set(f, "health", fireHealth);
            Set(f, "coinCount", coinCount);
            var coin = Engine.Asset("Coin");
            coin.tag = "Coin";
            coin.AddComponent<Rigidbody>().useGravity = false;
            coin.AddComponent<SphereCollider>().isTrigger = true;
            var prefabs = new GameObject("Prefabs").AddComponent<PrefabManager>();
            prefabs.fire = fire;
            prefabs.coin = coin;
            prefabs.splashDecal = Engine.Asset("Splash");
            prefabs.collectEffect = Engine.Asset("Collect");
            var points = new GameObject("Points");
            // The only spawn point, at z 20: every fire the controller makes appears there.
            Child(points, "Point", new Vector3(0, 1, 20));
            var fc = new GameObject("Fires").AddComponent<FireController>();
            Set(fc, "pointContainer", points.transform);
            Set(fc, "spawnInterval", interval);
            Set(fc, "maxFireCount", cap);
            return fc;
        }

        static ParticleSystem Hose(Vector3 at)
        {
            var ps = new GameObject("Hose").AddComponent<ParticleSystem>();
            ps.transform.position = at;
            ps.emissionEnabled = false;
            return ps;
        }

        static Fire NewFire() { return PrefabManager.Spawn(Spawnable.Fire, new Vector3(0, 1, 20)).GetComponent<Fire>(); }
        static int Coins() { return GameObject.FindGameObjectsWithTag("Coin").Length; }

        [Fact]
        public void A_Fire_Appears_Burns_The_City_And_The_Spray_Puts_It_Out_For_Coins()
        {
            Engine.Reset();
            // Interval 1, cap 1 and health 10: one fire appears after about a second and needs
            // repeated hits.
            Scene(1f, 1, 10);
            var cam = new GameObject("Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 1, -10);
            var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
            var cross = new GameObject("Crosshair", typeof(RectTransform));
            cross.transform.SetParent(canvas.transform, false);
            cross.AddComponent<Image>();
            cross.AddComponent<UICrosshair>();
            var bar = new GameObject("CityBar", typeof(RectTransform)).AddComponent<Image>();
            bar.gameObject.AddComponent<UICityBar>();
            var turret = new GameObject("Turret");
            turret.SetActive(false);
            turret.transform.position = new Vector3(0, 1, 0);
            Child(turret, "Water", Vector3.zero).AddComponent<ParticleSystem>().emissionEnabled = false;
            var t = turret.AddComponent<FireTruckTurret>();
            Set(t, "particle", turret.transform.GetChild(0).gameObject);
            Set(t, "shootPoint", turret.transform);
            turret.SetActive(true);
            Globals.isMouse = true;
            Input.mousePosition = new Vector3(640, 360, 0);

            Engine.Run(60 * 8);
            var fire = Object.FindObjectOfType<Fire>();
            Assert.Equal(new Vector3(0, 1, 20), fire.transform.position);
            float burnt = FireController.cityHealth;
            Assert.True(burnt < 99f);
            // The bar fills by city health over 100.
            Assert.Equal(burnt / 100f, bar.fillAmount, 3);

            Input.SetAxis("Shoot", 1f);
            // Up to 30 frames of spraying, stopping as soon as the first fire counts as put out.
            for (int i = 0; i < 30 && FireController.extinguishCount == 0; i++) Engine.Frame();
            Assert.Equal(1, FireController.extinguishCount);
            Assert.Equal(5, Coins());  // put out 7 s after it appeared: half the coins
            // The big fire heals 2, less the burning in the frames spent spraying, so the gain
            // lies between 1.5 and 2.
            Assert.InRange(FireController.cityHealth, burnt + 1.5f, burnt + 2f);
            Assert.NotNull(GameObject.Find("Splash(Clone)"));
            Object.Destroy(cross);
            Engine.Frame();
            // After the crosshair is destroyed the static weapon event must be empty, so its
            // handler was removed.
            Assert.Null(FireTruck.onWeaponChanged);
        }

        [Fact]
        public void Fires_Spawn_Each_Interval_Up_To_The_Cap_And_Refill_At_Once()
        {
            Engine.Reset();
            Scene(1f, 2);
            Engine.Run(60 * 5);
            Assert.Equal(2, Object.FindObjectsOfType<Fire>().Length);
            // With two fires at the cap, HealCity(0) must still bring a third one on the very next
            // frame.
            FireController.HealCity(0f);
            Engine.Frame();
            Assert.Equal(3, Object.FindObjectsOfType<Fire>().Length);
        }

        [Fact]
        public void A_Fire_Grows_Once_After_Its_Small_Phase_Then_Burns_The_City()
        {
            Engine.Reset();
            Scene(1000f, 10);
            var fire = NewFire();
            var danger = fire.GetComponent<SphereCollider>();
            // 240 frames in, the fire is still small: radius 3 and the city untouched.
            Engine.Run(240);
            Assert.Equal(100f, FireController.cityHealth);
            Assert.Equal(3f, danger.radius);
            Engine.Run(120);
            Assert.Equal(6f, danger.radius);
            Assert.True(fire.transform.GetChild(0).GetComponent<ParticleSystem>().emission.enabled);
            // Grown by 360 frames, it has burnt about 1 point, and about 1 more over the next 60
            // frames, while the radius stays 6.
            Assert.InRange(FireController.cityHealth, 98.9f, 99.1f);
            Engine.Run(60);
            Assert.Equal(6f, danger.radius);
            Assert.InRange(FireController.cityHealth, 97.9f, 98.1f);
        }

        [Theory]
        [InlineData(1, 10, 10, 4f)]  // small fire: all coins, heals 4
        [InlineData(6, 10, 5, 2f)]   // 5 to 10 s: half, big fire heals 2
        [InlineData(11, 7, 3, 2f)]   // 10 s or more: 7 x 0.3 = 2.1 rounds up to 3
        public void Coins_By_Age_And_Heal_By_Phase(int seconds, int coinCount, int coins, float heal)
        {
            Engine.Reset();
            Scene(1000f, 10, 1, coinCount);
            NewFire();
            var hose = Hose(new Vector3(0, 1, 10));
            Engine.Run(60 * seconds);
            // A fixed 50 lets the heal be read as an exact gain, whatever the fire burned before.
            FireController.cityHealth = 50f;
            hose.emissionEnabled = true;
            // Health 1 means a single 0.02 s frame of spray is enough to put the fire out.
            Engine.Frame(0.02f);
            Assert.Equal(coins, Coins());
            Assert.Equal(50f + heal, FireController.cityHealth);
        }

        [Fact]
        public void A_Fire_Is_Put_Out_Once_And_Removed_After_Two_Seconds()
        {
            Engine.Reset();
            Scene(1000f, 10, 2);
            var fire = NewFire();
            int calls = 0;
            fire.onExtinguished += () => calls++;
            var hose = Hose(new Vector3(0, 1, 10));
            hose.emissionEnabled = true;
            Engine.Run(10);
            fire.SendMessage("OnParticleCollision", hose.gameObject);  // a particle still in flight
            Engine.Run(60);
            // Unity's object truth test: still true 60 frames after being put out, false once it
            // is destroyed.
            Assert.True(fire);
            Assert.Equal(1, calls);
            Assert.Equal(1, FireController.extinguishCount);
            Assert.Equal(10, Coins());
            // Being put out disables the danger trigger at once, while the object lingers.
            Assert.False(fire.GetComponent<SphereCollider>().enabled);
            Engine.Run(70);
            Assert.False(fire);
        }
    }
}
