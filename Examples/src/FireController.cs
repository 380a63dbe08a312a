/*
 * Drives the city fire loop through static state. Update spawns a fire at a random child of
 * pointContainer every spawnInterval seconds until maxFireCount fires exist. BurnCity drains
 * cityHealth by deltaTime divided by divider, and HealCity restores it and frees a fire slot.
 * Awake resets the statics, which otherwise keep their values across scene loads.
 */
using UnityEngine;

public class FireController : MonoBehaviour
{
	[SerializeField]
	private Transform pointContainer;
	[SerializeField]
	private Transform fire;
	[SerializeField]
	private float spawnInterval = 10f;
	[SerializeField]
	private int maxFireCount = 10;
	
	private float activeTime = 0f;
	private static FireController instance;
	public static float cityHealth = 100f;
	private float startHealth;
	public static float healthPercentage
	{
		get
		{
			return cityHealth / instance.startHealth;
		}
	}
	
	private int fireCount;
	public static int extinguishCount = 0;
	
	// Reduces damage taken
	public static int divider = 1;
	
	// Use this for initialization
	private void Awake()
	{
		instance = this;
		cityHealth = 100f;
		startHealth = 100f;
		divider = 1;
		extinguishCount = 0;
	}
	
	public Vector3 NewPoint()
	{
		return pointContainer.GetChild(Random.Range(0, pointContainer.childCount)).position;
	}
	
	private void Update()
	{
		activeTime += Time.deltaTime;
		if(activeTime >= spawnInterval)
		{
			// At the cap the timer is not reduced, so the next fire spawns on the first frame
			// after HealCity frees a slot.
			if(fireCount >= maxFireCount)
			{
				return;
			}
			
			NewFire();
			activeTime -= spawnInterval;
		}
	}
	
	private void NewFire()
	{
		PrefabManager.Spawn(Spawnable.Fire, NewPoint());
		fireCount++;
	}
	
	public static void BurnCity()
	{
		cityHealth = Mathf.Max(0, cityHealth - Time.deltaTime / divider);
	}
	
	public static void HealCity(float amount)
	{
		cityHealth = Mathf.Min(instance.startHealth, cityHealth + amount);
		instance.fireCount--;
	}
	
	/// <summary>
	/// Halves the burn rate for 20 seconds. Cancelling the pending Decay first makes a repeat call
	/// restart the full 20 seconds instead of ending early.
	/// </summary>
	public static void DecayDivider()
	{
		divider = 2;
		UIBuffs.Show(1, 20f);
		instance.CancelInvoke("Decay");
		instance.Invoke("Decay", 20f);
	}
	
	private void Decay()
	{
		divider = 1;
	}
}
