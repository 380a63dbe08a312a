/*
 * Tracks integer health between zero and its starting value, raising events on damage, healing,
 * any change and death. Awake clears every delegate, so listeners must subscribe after it runs; it
 * also records the cap that Heal clamps to.
 */
using UnityEngine;
using System;

public class Health : MonoBehaviour
{
	private int startHealth;
	public int health = 100;
	
	public Action onDamageTaken;
	public Action onDeath;
	public Action onHealed;
	public Action onHealthChanged;
	
	private void Awake()
	{
		onDamageTaken = null;
		onDeath = null;
		onHealed = null;
		onHealthChanged = null;
		
		startHealth = health;
	}
	
	public void TakeDamage(int amount)
	{
		health = Mathf.Max(health - amount, 0);
		
		if(onDamageTaken != null)
		{
			onDamageTaken(); // Raise damage taken event
		}
		
		if(onHealthChanged != null)
		{
			onHealthChanged(); // Raise health event
		}
		
		if(health <= 0)
		{
			Die();
		}
	}
	
	public void Heal(int amount)
	{
		health = Mathf.Min(health + amount, startHealth);
		
		if(onHealed != null)
		{
			onHealed(); // Raise healed event
		}
		
		if(onHealthChanged != null)
		{
			onHealthChanged(); // Raise health event
		}
	}
	
	/// <summary>
	/// Spawns an explosion and deactivates the object before raising onDeath. A fatal hit raises
	/// the damage and change events before this runs.
	/// </summary>
	public void Die()
	{
		health = 0;
		PrefabManager.Spawn(Spawnable.Explosion, transform.position);
		gameObject.SetActive(false);
		if(onDeath != null)
		{
			onDeath(); // Raise death event
		}
	}
}
