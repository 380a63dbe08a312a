/*
 * Serializable data describing a weapon's name, ownership flag, ammo object and fire rate.
 */
using UnityEngine;


[System.Serializable]
public class Weapon
{
	public string name;
	public bool hasWeapon = false;
	public GameObject ammo;
	public float fireRate = 0.1f;
}
