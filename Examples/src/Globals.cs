/*
 * Holds static input settings plus a layer mask selecting layers 0 and 11.
 */
using UnityEngine;

public class Globals
{
	public static bool isMouse = true;

	public static int inversion = 1;
	public static int shootableLayer = (1 << 0) | (1 << 11);
}
