/*
 * Tests the coin and buff loop: coins spawned through PrefabManager, pickups on trigger boxes, the
 * CoinMagnet, the Inventory currency counts, the UICoins and UIBuffs displays and the bank. Scenes
 * come from the FireTruckTests and FiresTests helpers, so each truck carries its magnet and
 * inventory data with a second currency starting at 1, and the static counters
 * GameController.bankedCoins and FireController.divider hold what the assertions read.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.FireTruckTests;

namespace Tests
{
    public class CoinsTests
    {
        // UIBuffs with two icons, each under a hidden holder.
        static Image[] Buffs()
        {
            var go = new GameObject("Buffs");
            // The root stays inactive until the end, so UIBuffs is only enabled after its icons
            // field has been filled by reflection.
            go.SetActive(false);
            var icons = new Image[2];
            for (int i = 0; i < 2; i++)
            {
                var holder = Child(go, "Buff" + i, Vector3.zero);
                holder.SetActive(false);
                icons[i] = Child(holder, "Icon", Vector3.zero).AddComponent<Image>();
            }
            Set(go.AddComponent<UIBuffs>(), "icons", icons);
            go.SetActive(true);
            return icons;
        }

        static GameObject Trigger(string tag, Vector3 at)
        {
            var go = new GameObject(tag);
            go.tag = tag;
            go.transform.position = at;
            var box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = Vector3.one * 4f;
            return go;
        }

        [Fact]
        public void Coins_And_Buffs_Are_Collected_Coins_Shown_And_The_Bank_Takes_Them_All()
        {
            Engine.Reset();
            // bankedCoins is static and survives between tests, so it is zeroed for the exact
            // count checked at the bank.
            GameController.bankedCoins = 0;
            Buffs();
            // Interval 1000 and cap 0 give the PrefabManager and coin prefab without any fire
            // spawning during the test.
            FiresTests.Scene(1000f, 0);
            var truck = Truck(new Vector3(0, 1, 0));
            var text = new GameObject("Coins").AddComponent<Text>();
            text.gameObject.AddComponent<UICoins>();
            var bank = Trigger("Bank", new Vector3(0, 1, 30));
            Engine.Run(2);
            var data = truck.GetComponent<Inventory>().data;
            // The Pickup goes on the prefab asset, so every coin spawned afterwards pays out in
            // the truck's first currency.
            Set(Object.FindObjectOfType<PrefabManager>().coin.AddComponent<Pickup>(), "currency", data.currency[0].type);
            for (int i = 0; i < 3; i++)
                PrefabManager.Spawn(Spawnable.Coin, new Vector3(i - 1, 1, 8));  // pulled in by the magnet
            // This pickup grants the damage buff; it is not tagged Coin, and the divider stays 1
            // until the truck is moved onto it.
            Set(Trigger("Untagged", new Vector3(0, 1, -8)).AddComponent<Pickup>(), "damageBuff", true);
            Engine.Run(30);
            Assert.Equal("3", text.text);
            Assert.Empty(GameObject.FindGameObjectsWithTag("Coin"));
            Assert.NotNull(GameObject.Find("Collect(Clone)"));
            Assert.Equal(1, FireController.divider);
            truck.transform.position = new Vector3(0, 1, -8);
            Engine.Run(3);
            Assert.Equal(2, FireController.divider);

            truck.transform.position = bank.transform.position;
            Engine.Run(3);
            Assert.Equal(3, GameController.bankedCoins);
            Assert.Equal(0, data.currency[0].amount);
            Assert.Equal("0", text.text);
            Object.Destroy(text.gameObject); // a destroyed counter takes no more counts
            Engine.Frame();
            data.DepositCurrency(0, 1);
            Assert.Equal("0", text.text);
        }

        [Fact]
        public void Multiplier_Adds_Extra_Coins_And_Drops_One_Level_When_It_Runs_Out()
        {
            Engine.Reset();
            var icons = Buffs();
            var data = Truck(new Vector3(0, 1, 0)).GetComponent<Inventory>().data;
            Engine.Run(2);
            // The second currency starts at 1 from FireTruckTests.Data, so two deposits raise it
            // to 3 and its buff icon shows; a single coin then counts three times, giving 3.
            data.DepositCurrency(1, 1);
            data.DepositCurrency(1, 1);
            Assert.True(icons[1].isActiveAndEnabled);
            data.DepositCurrency(0, 1);
            Assert.Equal(3, data.currency[0].amount);
            // 21 seconds of frames: the multiplier loses one level, 3 to 2, and its icon is hidden
            // again.
            Engine.Run(60 * 21);
            Assert.Equal(2, data.currency[1].amount);
            Assert.False(icons[1].isActiveAndEnabled);
        }

        [Fact]
        public void Weapon_Buff_Restarts_On_A_Repeat_Pickup()
        {
            Engine.Reset();
            var icons = Buffs();
            new GameObject("Camera").AddComponent<Camera>().tag = "MainCamera";
            ParticleSystem water = null;
            var truck = Truck(new Vector3(0, 1, 0), 0, go =>
            {
                var turret = Child(go, "Turret", Vector3.up);
                water = Child(turret, "Water", Vector3.zero).AddComponent<ParticleSystem>();
                water.emissionEnabled = false;
                var t = turret.AddComponent<FireTruckTurret>();
                Set(t, "particle", water.gameObject);
                Set(t, "shootPoint", turret.transform);
            });
            var data = truck.GetComponent<Inventory>().data;
            Engine.Run(2);
            data.DepositAmmo(0, 1);
            Assert.Equal(2f, water.startSize);
            Engine.Run(60 * 15);
            data.DepositAmmo(0, 1);
            Engine.Run(60 * 10);
            // 25 s after the first pickup the buff is still on; since the last check shows it ends
            // within 21 s of a pickup, only the repeat pickup at 15 s can keep it.
            Assert.Equal(2f, water.startSize);
            Assert.True(icons[0].isActiveAndEnabled);
            Engine.Run(60 * 11);
            Assert.Equal(1f, water.startSize);
            Assert.False(icons[0].isActiveAndEnabled);
        }

        [Fact]
        public void Danger_Spins_The_Truck_With_A_Cooldown_And_Drops_A_Coin_The_Magnet_Ignores()
        {
            Engine.Reset();
            FiresTests.Scene(1000f, 0);
            var truck = Truck(new Vector3(0, 1, 0), 5);
            var data = truck.GetComponent<Inventory>().data;
            var anim = truck.GetComponentInChildren<Animator>();
            Engine.Run(120);
            // The Danger trigger stays on the truck throughout, so every hit after the first
            // depends on the cooldown alone.
            Trigger("Danger", truck.transform.position);
            Engine.Run(5);
            Assert.True(anim.enabled);
            Assert.True(anim.GetBool("Spin"));
            Assert.Equal(4, data.currency[0].amount);
            var dropped = GameObject.Find("Coin(Clone)");
            Engine.Run(60);
            Assert.False(anim.enabled);  // spin over after 1 s
            // The dropped coin keeps a dynamic body: the magnet, which turns the coins it pulls
            // kinematic, leaves it alone.
            Assert.False(dropped.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(4, data.currency[0].amount);
            Engine.Run(40);  // 1.5 s cooldown passed
            Assert.Equal(3, data.currency[0].amount);
        }

        [Fact]
        public void The_Magnet_Pulls_Coins_In()
        {
            Engine.Reset();
            FiresTests.Scene(1000f, 0);
            var truck = Truck(new Vector3(0, 1, 0));
            var gone = PrefabManager.Spawn(Spawnable.Coin, new Vector3(-10, 1, 0));
            var coin = PrefabManager.Spawn(Spawnable.Coin, new Vector3(10, 1, 0));
            Engine.Run(3);
            Assert.True(coin.GetComponent<Rigidbody>().isKinematic);
            // The coin at -10 is destroyed while the magnet is pulling both, and the one after it
            // must still be pulled on the following frames.
            Object.Destroy(gone);
            Engine.Frame();
            var before = coin.transform.position;
            Engine.Frame();
            Assert.True(before != coin.transform.position, "the coin after a destroyed one moves");
            Engine.Run(60);
            Assert.True(Vector3.Distance(coin.transform.position, truck.transform.position) < 0.1f);
        }
    }
}
