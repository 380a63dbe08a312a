/*
 * Each frame turns the object's forward axis toward the main camera, or directly away from it when
 * invert is set.
 */
using UnityEngine;

public class ForwardToCamera : MonoBehaviour
{
	[SerializeField]
	private bool invert;

	// Update is called once per frame
	void Update ()
	{
		if(invert)
		{
			transform.forward = (transform.position - Camera.main.transform.position).normalized;
		}
		else
		{
			transform.forward = (Camera.main.transform.position - transform.position).normalized;
		}
		
	}
}
