using UnityEngine;

/// <summary>
/// Coin or buff: the body with the Inventory that touches it collects what it holds, and it is
/// removed.
/// </summary>
public class Pickup : MonoBehaviour
{
	[SerializeField]
	private CurrencyType currency;
	[SerializeField]
	private AmmoType ammo;
	[SerializeField]
	private int amount = 1;
	[SerializeField]
	private bool damageBuff;

	private void OnTriggerEnter(Collider other)
	{
		// Only the collider beside the Inventory counts, so the truck's magnet field does not
		// collect.
		Inventory inventory = other.GetComponent<Inventory>();
		if(!inventory)
		{
			return;
		}

		if(currency)
		{
			inventory.data.Deposit(currency, amount);
		}
		if(ammo)
		{
			inventory.data.Deposit(ammo, amount);
		}
		if(damageBuff)
		{
			FireController.DecayDivider();
		}

		PrefabManager.Spawn(Spawnable.CollectEffect, transform.position);
		Destroy(gameObject);
	}
}
