/*
 * On Awake, leaves the MeshFilter empty with probability nullPercentage and otherwise assigns a
 * uniformly chosen mesh. For example, a value of 0.25 empties about a quarter of copies.
 */
using UnityEngine;

public class RandomizeMesh : MonoBehaviour
{
	[SerializeField]
	private Mesh[] meshes;
	[SerializeField]
	[Range(0f, 1f)]
	private float nullPercentage = 0f;
	
	private void Awake()
	{
		MeshFilter mFilter = GetComponent<MeshFilter>();
		
		if(Random.Range(0f, 1f) < nullPercentage)
		{
			mFilter.mesh = null;
			return;
		}
		
		mFilter.mesh = meshes[Random.Range(0, meshes.Length)];
	}
}
