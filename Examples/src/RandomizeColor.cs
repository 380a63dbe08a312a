/*
 * On Start, gives every child MeshRenderer the same material from VisualController.GetRandom.
 */
using UnityEngine;

public class RandomizeColor : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		MeshRenderer[] mRenderers = GetComponentsInChildren<MeshRenderer>();
		
		Material m = VisualController.GetRandom();
		
		for(int i = 0; i < mRenderers.Length; i++)
		{
			mRenderers[i].material = m;
		}
	}
}
