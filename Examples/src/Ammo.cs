/*
 * Keeps a running ammo count per type, starting a type at zero on its first deposit.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ammo : MonoBehaviour 
{
	[SerializeField]
	private Dictionary<AmmoType, int> inventory = new Dictionary<AmmoType, int>();

	public void Deposit(AmmoType type, int amount)
	{
		if(!inventory.ContainsKey(type))
		{
			inventory.Add(type, 0);
		}
		inventory[type]+=amount;
	}
}
