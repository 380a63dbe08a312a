/*
 * Each physics step, trails the target at its starting offset along
 * WorldController.targetDirection; a static cinematic call instead parks the camera at a given
 * pose looking at the target, then restores normal mode after a delay.
 */
using UnityEngine;

public class RailCamera : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; CinematicEvent needs an awakened camera.
	/// </summary>
	private static RailCamera instance;

	public enum State
	{
		Normal,
		Cinematic
	}

	[SerializeField]
	private Transform target;

	private State state; 

	private Camera camera;

	[SerializeField]
	private float speed = 10f;

	private Vector3 offset;

	void Awake()
	{
		instance = this;
		camera = GetComponent<Camera> ();
		offset = target.position - transform.position;
	}

	void FixedUpdate()
	{
		if (state == State.Normal) {
			NormalState ();
		} else {
			transform.LookAt (target);
		}
	}

	void NormalState()
	{
		transform.forward = WorldController.targetDirection;
		// Places the camera offset.z behind and offset.y below the target along the new axes.
		transform.position = target.position - (transform.forward * offset.z) + (transform.up * - offset.y);
	}

	public static void CinematicEvent(Transform position, float duration)
	{
		instance.state = State.Cinematic;
		instance.transform.position = position.position;
		instance.transform.rotation = position.rotation;
		// Invoked by name, so renaming SetNormalState silently breaks the return.
		instance.Invoke ("SetNormalState", duration);
		instance.camera.fieldOfView = 50;
	}

	void SetNormalState()
	{
		state = State.Normal;
		camera.fieldOfView = 60;
	}
}
