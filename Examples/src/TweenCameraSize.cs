/*
 * Eases the camera's orthographic size from its Awake value to end over time seconds, scaling the
 * transform to match, then removes itself.
 */
using UnityEngine;

public class TweenCameraSize  : TweenBase
{
	public Tween.EaseType easeType;
	public float end;
	public float time;

	private Camera cam;
	private float timer;
	private float start;

	void Awake()
	{
		cam = gameObject.GetComponent<Camera>();
		start = cam.orthographicSize;
	}

	void Update () 
	{
		timer += Time.deltaTime;

		if(timer > time)
		{
			timer = time;
		}

		cam.orthographicSize =  start + (end - start) * Tween.EaseValue(easeType,timer/time);

		// Scale stays proportional to the orthographic size on every frame.
		cam.transform.localScale = Vector3.one * (0.13333334f * cam.orthographicSize);

		if(timer >= time)
		{
			Destroy(this);
		}
	}
}
