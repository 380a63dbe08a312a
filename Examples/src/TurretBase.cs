/*
 * Holds a turret's weapon list and the index of the selected one. Awake replaces each weapon with
 * a copy bound to the shoot point, and Shoot fires the selected weapon at a position. The
 * NextWeapon input cycles the index, and a received weapon is appended and selected.
 */
using UnityEngine;
using System.Collections.Generic;

public class TurretBase : MonoBehaviour 
{
	[SerializeField]
	protected Transform turret;
	[SerializeField]
	protected Transform shootPoint;
	[SerializeField]
	protected float fireRate = 0.1f;

	public List<WeaponType> weapons = new List<WeaponType>();
	[SerializeField]
	protected int currentWeapon;

	protected float lastFire = -10;
	protected Camera cam;

	protected virtual void Awake()
	{
		cam = Camera.main;
		for(int i = 0; i < weapons.Count; i++)
		{
			// Setup then acts on the copy, leaving the originally referenced object unchanged.
			weapons[i] = Instantiate(weapons[i]);
			weapons[i].Setup(shootPoint);
		}
	}

	protected virtual void Shoot(Vector3 pos)
	{
		weapons[currentWeapon].Fire(pos);
	}

	protected void ToggleCursor()
	{
		if(Cursor.visible)
		{
			Cursor.lockState = CursorLockMode.Locked;
		}
		else
		{
			Cursor.lockState = CursorLockMode.None;
		}
		Cursor.visible = !Cursor.visible;	
	}

	protected virtual void Update()
	{
		if(Input.GetButtonDown("NextWeapon"))
		{			
			NextWeapon();
		}
	}


	protected virtual void NextWeapon()
	{
		currentWeapon++;
		// With three weapons, index 2 advances to 3 and wraps to 0.
		if(currentWeapon >= weapons.Count)
		{
			currentWeapon = 0;
		}		
	}

	public virtual int GetWeapon(string name)
	{
		for(int i = 0; i < weapons.Count;i++)
		{
			if(weapons[i].name == name)
			{
				return i;
			}
		}
		return -1;
	}

	public virtual void RecieveWeapon(WeaponType weapon)
	{
		weapons.Add(weapon);
		SelectWeapon(weapons.Count-1);
	}

	public virtual void SelectWeapon(int index)
	{
		currentWeapon = index;
	}
}
