/*
 * Maps each Spawnable value to a prefab assigned in the inspector and instantiates it through
 * static methods. Those methods all reach the scene's object through the static instance, which
 * Awake sets, so they must not be called before that Awake has run. The parenting overload spawns
 * first and then reparents, while hats are created directly under their parent.
 */
using UnityEngine;

/// <summary>
/// Static prefab lookup keyed by Spawnable; needs one instance in the scene.
/// </summary>
public class PrefabManager : MonoBehaviour
{
	/// <summary>
	/// Each Awake overwrites this, so with several managers the last one to wake is used.
	/// </summary>
	private static PrefabManager instance;

	/// <summary>
	/// Must not be empty: Random.Range(0, 0) returns 0, and index 0 is then out of range.
	/// </summary>
	public GameObject[] hats;
	public GameObject collectEffect;
	public GameObject blueLight;
	public GameObject redLight;
	public GameObject yellowLight;
	public GameObject hitFX;
	public GameObject turretBullet;
	public GameObject explosion;
	public GameObject splashDecal;
	public GameObject fire;
	public GameObject coin;
	public GameObject hitMarker;
	public GameObject hydrantSpray;
	public GameObject carSmoke;
	public GameObject collectText;
	public GameObject leaves;
	public GameObject marketStuff;
	
	private GameObject GetSpawnable(Spawnable spawnable)
	{
		switch(spawnable)
		{
			case Spawnable.CollectEffect: return collectEffect;
			case Spawnable.BlueLight: return blueLight;
			case Spawnable.RedLight: return redLight;
			case Spawnable.YellowLight: return yellowLight;
			case Spawnable.HitFX: return hitFX;
			case Spawnable.TurretBullet: return turretBullet;
			case Spawnable.Explosion: return explosion;
			case Spawnable.Splash: return splashDecal;
			case Spawnable.Fire: return fire;
			case Spawnable.Coin: return coin;
			case Spawnable.HitMarker: return hitMarker;
			case Spawnable.HydrantSpray: return hydrantSpray;
			case Spawnable.CarSmoke: return carSmoke;
			case Spawnable.CollectText: return collectText;
			case Spawnable.Leaves: return leaves;
			case Spawnable.MarketStuff: return marketStuff;
		}
		
		// An unmapped value returns null, and Instantiate then throws.
		Debug.LogWarning("? Unknown Prefab ?");
		return null;
	}

	private void Awake()
	{
		instance = this;
	}
	
	public static GameObject Spawn(Spawnable spawnable, Vector3 position)
	{
		// The rotation is always identity, whatever the prefab's own rotation is.
		return Instantiate(instance.GetSpawnable(spawnable), position, Quaternion.identity) as GameObject;
	}
	
	public static GameObject Spawn(Spawnable spawnable, Vector3 position, Transform parent)
	{
		GameObject g = Spawn(spawnable, position);
		// Setting parent after spawning keeps the world position.
		g.transform.parent = parent;
		return g;
	}
	
	/// <summary>
	/// Integer Random.Range excludes its max, so with 3 hats the index is 0, 1 or 2.
	/// </summary>
	public static GameObject SpawnRandomHat(Transform parent, Vector3 localPosition)
	{
		// Local position, rotation and scale are reset so the hat sits on the parent's frame.
		GameObject g = Instantiate(instance.hats[Random.Range(0, instance.hats.Length)], parent) as GameObject;
		g.transform.localPosition = localPosition;
		g.transform.localEulerAngles = Vector3.zero;
		g.transform.localScale = Vector3.one;
		return g;
	}
}
