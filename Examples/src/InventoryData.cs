/*
 * Holds ammo, currency, energy and weapon entries as an asset, each matched to its type asset by
 * reference. Deposit by type adds to the first matching entry or appends a new one, and weapon
 * deposits also deposit the weapon's starting ammo. Withdraw by type finds the first match and
 * delegates to the index-based method, which refuses when the stored amount is short. The Get
 * methods return a list index or -1, and the index-based methods need a valid index, so -1 must be
 * checked first. Entries report their new total through onAmountChanged after each Add or Remove.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New Inventory", menuName = "DogGunnit/Inventory")]
public class InventoryData : ScriptableObject
{
    public List<Ammo> ammo = new List<Ammo>();
    public List<Currency> currency = new List<Currency>();
    public List<Energy> energy = new List<Energy>();
    public List<Weapon> weapons = new List<Weapon>();

    #region Deposit

    /// <summary>
    /// Example: with an entry (Pistol, 10), Deposit(Pistol, 5) makes it 15. Deposit(Rifle, 5)
    /// appends (Rifle, 5), whose callback is still unset, so the starting amount raises no
    /// notification.
    /// </summary>
    public void Deposit(AmmoType type, int amount)
    {
        for (int i = 0; i < ammo.Count; i++)
        {
            if (ammo[i].type == type)
            {
                ammo[i].Add(amount);
                return;
            }
        }

        ammo.Add(new Ammo(type, amount));
    }

    public void Deposit(CurrencyType type, int amount)
    {
        for (int i = 0; i < currency.Count; i++)
        {
            if (currency[i].type == type)
            {
                currency[i].Add(amount);
                return;
            }
        }

        currency.Add(new Currency(type, amount));
    }

    public void Deposit(EnergyType type, float amount)
    {
        for (int i = 0; i < energy.Count; i++)
        {
            if (energy[i].type == type)
            {
                energy[i].Add(amount);
                return;
            }
        }

        energy.Add(new Energy(type, amount));
    }

    /// <summary>
    /// Example with startAmmo 100: the first deposit adds the weapon plus 100 ammo. A second
    /// deposit adds no duplicate weapon but raises that ammo to 200.
    /// </summary>
    public void Deposit(WeaponType type)
    {
        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].type == type)
            {
                Deposit(type.ammo, type.startAmmo); // Add the ammo even if they already have the weapon
                return;
            }
        }

        weapons.Add(new Weapon(type));
        Deposit(type.ammo, type.startAmmo);
    }

    /// <summary>
    /// Indexes the list directly, so the index must come from GetAmmo and not be -1.
    /// </summary>
    public void DepositAmmo(int index, int amount)
    {
        ammo[index].Add(amount);
    }

    public void DepositCurrency(int index, int amount)
    {
        currency[index].Add(amount);
    }

    public void DepositEnergy(int index, float amount)
    {
        energy[index].Add(amount);
    }

    #endregion

    #region Withdraw

    /// <summary>
    /// Returns false when no entry has this type, leaving everything unchanged.
    /// </summary>
    public bool Withdraw(AmmoType type, int amount)
    {
        for (int i = 0; i < ammo.Count; i++)
        {
            if (ammo[i].type == type)
            {
                return WithdrawAmmo(i, amount);
            }
        }

        return false;
    }

    public bool Withdraw(CurrencyType type, int amount)
    {
        for (int i = 0; i < currency.Count; i++)
        {
            if (currency[i].type == type)
            {
                return WithdrawCurrency(i, amount);
            }
        }

        return false;
    }

    public bool Withdraw(EnergyType type, float amount)
    {
        for (int i = 0; i < energy.Count; i++)
        {
            if (energy[i].type == type)
            {
                return WithdrawEnergy(i, amount);
            }
        }

        return false;
    }

    public bool Withdraw(WeaponType type)
    {
        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].type == type)
            {
                return WithdrawWeapon(i);
            }
        }

        return false;
    }

    /// <summary>
    /// Example: with 10 stored, withdrawing 10 succeeds and leaves 0. Withdrawing 11 returns false,
    /// changes nothing and fires no callback.
    /// </summary>
    public bool WithdrawAmmo(int index, int amount)
    {
        if (ammo[index].amount >= amount)
        {
            ammo[index].Remove(amount);
            return true;
        }

        return false;
    }

    public bool WithdrawCurrency(int index, int amount)
    {
        if (currency[index].amount >= amount)
        {
            currency[index].Remove(amount);
            return true;
        }

        return false;
    }

    public bool WithdrawEnergy(int index, float amount)
    {
        if (energy[index].amount >= amount)
        {
            energy[index].Remove(amount);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes only the weapon entry and always reports success; the ammo deposited with it stays
    /// in the ammo list.
    /// </summary>
    public bool WithdrawWeapon(int index)
    {
        weapons.RemoveAt(index);
        return true;
    }

    #endregion

    #region Getting Info

    /// <summary>
    /// Returns the index of the first entry with this type, or -1 when there is none.
    /// </summary>
    public int GetAmmo(AmmoType type)
    {
        for (int i = 0; i < ammo.Count; i++)
        {
            if (ammo[i].type == type)
            {
                return i;
            }
        }

        return -1;
    }

    public int GetCurrency(CurrencyType type)
    {
        for (int i = 0; i < currency.Count; i++)
        {
            if (currency[i].type == type)
            {
                return i;
            }
        }

        return -1;
    }

    public int GetEnergy(EnergyType type)
    {
        for (int i = 0; i < energy.Count; i++)
        {
            if (energy[i].type == type)
            {
                return i;
            }
        }

        return -1;
    }

    public int GetWeapon(WeaponType type)
    {
        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].type == type)
            {
                return i;
            }
        }

        return -1;
    }

    #endregion

    /// <summary>
    /// One ammo stack. The amount field holds the total and the callback receives it after every
    /// change.
    /// </summary>
    [Serializable]
    public class Ammo
    {
        public AmmoType type;
        public int amount;

        public System.Action<int> onAmountChanged;

        public Ammo(AmmoType type, int amount)
        {
            this.type = type;
            this.amount = amount;
        }

        /// <summary>
        /// No upper bound is enforced; the new total is passed to any subscriber after the change.
        /// </summary>
        public void Add(int amount)
        {
            this.amount += amount;
            if (onAmountChanged != null)
            {
                onAmountChanged(this.amount);
            }
        }

        /// <summary>
        /// Subtracts without its own check; WithdrawAmmo does the sufficiency test before calling
        /// this.
        /// </summary>
        public void Remove(int amount)
        {
            this.amount -= amount;
            if (onAmountChanged != null)
            {
                onAmountChanged(this.amount);
            }
        }
    }

    [Serializable]
    public class Currency
    {
        public CurrencyType type;
        public int amount;

        public System.Action<int> onAmountChanged;

        public Currency(CurrencyType type, int amount)
        {
            this.type = type;
            this.amount = amount;
        }

        public void Add(int amount)
        {
            this.amount += amount;
            if (onAmountChanged != null)
            {
                onAmountChanged(this.amount);
            }
        }

        public void Remove(int amount)
        {
            this.amount -= amount;
            if (onAmountChanged != null)
            {
                onAmountChanged(this.amount);
            }
        }
    }

    [Serializable]
    public class Energy
    {
        public EnergyType type;
        public float amount;

        public System.Action<float> onAmountChanged;

        public Energy(EnergyType type, float amount)
        {
            this.type = type;
            this.amount = amount;
        }

        public void Add(float amount)
        {
            this.amount += amount;
            if (onAmountChanged != null)
            {
                onAmountChanged(this.amount);
            }
        }

        public void Remove(float amount)
        {
            this.amount -= amount;
            if (onAmountChanged != null)
            {
                onAmountChanged(this.amount);
            }
        }
    }

    /// <summary>
    /// Ownership record that holds only the weapon's type.
    /// </summary>
    [Serializable]
    public class Weapon
    {
        public WeaponType type;

        public Weapon(WeaponType type)
        {
            this.type = type;
        }
    }
}
