/*
 * Slerps local or world rotation from start to end by eased progress, then removes itself after
 * time seconds.
 */
using UnityEngine;

public class TweenRotate : TweenBase
{
	public Quaternion start;
	public Quaternion end;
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
			// Slerp clamps t to 0..1, so eased values outside that range are cut.
			transform.localRotation = Quaternion.Slerp(start,end,Tween.EaseValue(easeType,timer/time));
		}
		else
		{			
			transform.rotation = Quaternion.Slerp(start,end,Tween.EaseValue(easeType,timer/time));
		}

		if(timer >= time)
		{
			Destroy(this);
		}
	}
}
