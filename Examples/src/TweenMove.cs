/*
 * Eases local or world position from start to end over time seconds, then removes itself.
 */
using UnityEngine;

public class TweenMove  : TweenBase
{
	public Vector3 start;
	public Vector3 end;
	public float time;

	public Tween.EaseType easeType;
	public bool isLocal;

	private float timer;

	void Update () 
	{
		timer += Time.deltaTime;

		if(timer > time)
		{
			timer = time;
		}

		if(isLocal)
		{
			transform.localPosition = start + (end - start) * Tween.EaseValue(easeType,timer/time);
		}
		else
		{			
			transform.position = start + (end - start) * Tween.EaseValue(easeType,timer/time);
		}

		// Removal follows the final write, so the object ends exactly at end.
		if(timer >= time)
		{
			Destroy(this);
		}
	}
}
