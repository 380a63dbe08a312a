/*
 * When the Player enters, runs a one-shot cutscene. It snaps the player to fromPoint and revokes
 * control, waits turnWait, then turns the player and sets the world direction to toPoint's
 * forward. Control returns after postTurnWait. Widescreen bars and the cinematic camera move only
 * happen when a camera point is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirectionSwitchTrigger : MonoBehaviour
{
	[SerializeField]
	private Transform cinematicCamPoint;
	[SerializeField]
	private Transform fromPoint;
	[SerializeField]
	private Transform toPoint;
	[SerializeField]
	private float turnWait = 1f;
	[SerializeField]
	private float postTurnWait = 1.5f;
	private Collider collider;
	private void Awake()
	{
		collider = GetComponent<Collider>();
	}
	
	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			StartCoroutine("CutScene");
			// Disabling the collider stops another entry from starting the cutscene a second time.
			collider.enabled = false;
		}
	}
	
	private IEnumerator CutScene()
	{
		if(cinematicCamPoint)
		{
			UIWidescreen.Enable();
			RailCamera.CinematicEvent(cinematicCamPoint, 2f);
		}
		
		Player.SetToTransform(fromPoint);
		Player.RevokeControl();
		
		yield return new WaitForSeconds(turnWait);
		
		Player.RotateTowardsWorldDirection();
		WorldController.UpdateDirection(toPoint.forward);
		
		Invoke("EndEvent", postTurnWait);
		
		gameObject.SetActive(false);
	}
	
	private void EndEvent()
	{
		Player.ResumePlayerControl();
		UIWidescreen.Disable();
	}
}
