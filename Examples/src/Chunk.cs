/*
 * Holds a width value on the component and has no behaviour of its own.
 */
using UnityEngine;

public class Chunk : MonoBehaviour
{
	public float width;
}
