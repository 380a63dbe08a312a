/*
 * Checks the inventory containers. Each instance must get its own copy of the shared asset.
 * Withdrawals either take the full amount or nothing. Deposits add to the existing stack of the
 * same type or append a new one. A weapon is held once but adds its starting ammo on every
 * deposit.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class InventoryTests
    {
        /// <summary>
        /// Creates a ScriptableObject of the given type that belongs to no asset, so every call
        /// gives a distinct type key.
        /// </summary>
        static T New<T>() where T : ScriptableObject { return ScriptableObject.CreateInstance<T>(); }

        [Fact]
        public void Each_Inventory_Works_On_Its_Own_Copy_Of_The_Asset()
        {
            Engine.Reset();
            // The asset starts with 5 of its first currency; later checks compare against that 5.
            var asset = FireTruckTests.Data(5);
            var coin = asset.currency[0].type;
            var prefab = Engine.Asset("Truck");
            prefab.AddComponent<Inventory>().data = asset;
            prefab.AddComponent<Ammo>();
            // Both trucks come from the same prefab and its shared asset, so any shared state
            // would show up as a change in b or in the asset.
            GameObject truckA = Object.Instantiate(prefab), truckB = Object.Instantiate(prefab);
            var a = truckA.GetComponent<Inventory>().data;
            var b = truckB.GetComponent<Inventory>().data;
            truckA.GetComponent<Ammo>().Deposit(New<AmmoType>(), 15);
            // The private ammo dictionary is read through reflection to show each Ammo component
            // holds its own.
            var pouch = typeof(Ammo).GetField("inventory", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Assert.Single((System.Collections.IDictionary)pouch.GetValue(truckA.GetComponent<Ammo>()));
            Assert.Empty((System.Collections.IDictionary)pouch.GetValue(truckB.GetComponent<Ammo>()));
            Assert.Empty((System.Collections.IDictionary)pouch.GetValue(prefab.GetComponent<Ammo>()));
            a.Deposit(coin, 3);
            // 5 from the asset plus the deposit of 3 gives 8.
            Assert.Equal(8, a.currency[a.GetCurrency(coin)].amount);
            Assert.True(a.Withdraw(coin, 8));
            Assert.Equal(0, a.currency[0].amount);
            // After a's withdrawal the other copy and the asset still hold their starting 5.
            Assert.Equal(5, b.currency[0].amount);
            Assert.Equal(5, asset.currency[0].amount);
        }

        [Fact]
        public void Withdraw_Is_All_Or_Nothing()
        {
            Engine.Reset();
            var d = New<InventoryData>();
            AmmoType shells = New<AmmoType>();
            CurrencyType coin = New<CurrencyType>();
            EnergyType fuel = New<EnergyType>();
            d.Deposit(shells, 30);
            d.Deposit(coin, 3);
            d.Deposit(fuel, 1.5f);
            // Asking for 50 of 30 fails and leaves the stack at 30 untouched.
            Assert.False(d.Withdraw(shells, 50));
            Assert.Equal(30, d.ammo[0].amount);
            Assert.True(d.Withdraw(shells, 30));
            Assert.Equal(0, d.ammo[0].amount);
            // A type never deposited fails even for zero.
            Assert.False(d.Withdraw(New<AmmoType>(), 0));
            Assert.False(d.Withdraw(coin, 4));
            Assert.Equal(3, d.currency[0].amount);
            Assert.True(d.Withdraw(coin, 3));
            // Energy is fractional, so 2 of 1.5 fails while exactly 1.5 empties the stack to 0.
            Assert.False(d.Withdraw(fuel, 2f));
            Assert.Equal(1.5f, d.energy[0].amount);
            Assert.True(d.Withdraw(fuel, 1.5f));
            Assert.Equal(0f, d.energy[0].amount);
        }

        [Fact]
        public void Deposit_Adds_To_The_Stack_Of_Its_Type_Or_Appends_One()
        {
            Engine.Reset();
            var d = New<InventoryData>();
            AmmoType shells = New<AmmoType>(), bullets = New<AmmoType>();
            CurrencyType coin = New<CurrencyType>();
            EnergyType fuel = New<EnergyType>();
            d.Deposit(shells, 10);
            int seen = 0;
            // The handler receives the stack's new total, 10 + 5 = 15.
            d.ammo[0].onAmountChanged += n => seen = n;
            d.Deposit(shells, 5);
            Assert.Single(d.ammo);
            Assert.Equal(15, seen);
            d.Deposit(bullets, 2);
            // A second ammo type is appended at index 1, and an unknown type returns -1.
            Assert.Equal(1, d.GetAmmo(bullets));
            Assert.Equal(-1, d.GetAmmo(New<AmmoType>()));
            // Deposit by index: the bullet stack at index 1 goes from 2 to 2 + 3 = 5.
            d.DepositAmmo(1, 3);
            Assert.Equal(5, d.ammo[1].amount);
            d.Deposit(coin, 1);
            d.Deposit(coin, 1);
            Assert.Equal(2, d.currency[d.GetCurrency(coin)].amount);
            d.Deposit(fuel, 0.5f);
            d.Deposit(fuel, 0.5f);
            Assert.Single(d.energy);
            Assert.Equal(1f, d.energy[d.GetEnergy(fuel)].amount);
        }

        [Fact]
        public void A_Weapon_Brings_Its_Ammo_And_Is_Owned_Once()
        {
            Engine.Reset();
            var d = New<InventoryData>();
            var rifle = New<WeaponType>();
            rifle.ammo = New<AmmoType>();
            rifle.startAmmo = 100;
            d.Deposit(rifle);
            d.Deposit(rifle);
            Assert.Single(d.weapons);
            Assert.Equal(0, d.GetWeapon(rifle));
            // Each of the two deposits adds startAmmo, 100 + 100 = 200, although the weapon itself
            // is listed once.
            Assert.Equal(200, d.ammo[d.GetAmmo(rifle.ammo)].amount);
            Assert.True(d.Withdraw(rifle));
            Assert.Equal(-1, d.GetWeapon(rifle));
            Assert.False(d.Withdraw(rifle));
            // Removing the weapon leaves the ammo it brought.
            Assert.Equal(200, d.ammo[0].amount);
        }
    }
}
