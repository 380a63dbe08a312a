/*
 * One end of a paired trigger teleporter. An entering Player's parent jumps to the receiver's
 * position and rotation, and both ends ignore entries until the Player leaves, so arriving does
 * not send it straight back.
 */
using UnityEngine;

public class Teleport : MonoBehaviour
{
	[SerializeField]
	private Teleport receiver;
	private bool awaitingExit = false;
	public void Use()
	{
		awaitingExit = true;
	}

	private void OnTriggerEnter(Collider other)
	{
		if(awaitingExit)
		{
			return;
		}
		
		if(other.tag == "Player")
		{
			Use();
			receiver.Use();
			other.transform.parent.position = receiver.transform.position;
			other.transform.parent.rotation = receiver.transform.rotation;
		}
	}
	
	private void OnTriggerExit(Collider other)
	{
		if(!awaitingExit)
		{
			return;
		}
		
		if(other.tag == "Player")
		{
			awaitingExit = false;
		}
	}
}
