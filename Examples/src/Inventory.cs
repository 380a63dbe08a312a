/*
 * Awake replaces the assigned data with its own clone, so edits made at run time leave the
 * original untouched.
 */
using UnityEngine;

public class Inventory : MonoBehaviour
{
	public InventoryData data;

	private void Awake()
	{
		data = Instantiate(data);
	}
}
