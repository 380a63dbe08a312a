/*
 * Eases local scale from start to end over time seconds, then removes the component.
 */
using UnityEngine;

public class TweenScale  : TweenBase
{
	public Vector3 start;
	public Vector3 end;
	public float time;

	public Tween.EaseType easeType;
	private float timer;

	void Update () 
	{
		timer += Time.deltaTime;

		if(timer > time)
		{
			// Caps the overshoot from the last frame's delta.
			timer = time;
		}

		transform.localScale =  start + (end - start) * Tween.EaseValue(easeType,timer/time);

		if(timer >= time)
		{
			Destroy(this);
		}
	}
}
