/*
 * Places the wheel at a contact point, shifted wheelHeight back along its own forward axis.
 */
using UnityEngine;

public class SuspensionWheel : MonoBehaviour
{
	public float wheelHeight;
	
	public void Set(Vector3 position)
	{
		transform.position = position + -transform.forward * wheelHeight;
	}
}
