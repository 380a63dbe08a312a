/*
 * Wobbles X and Y scale about start in opposite phase, fading linearly to rest over time seconds.
 */
using UnityEngine;

public class TweenWobbler : TweenBase
{
	public float amount;
	public Vector3 axis;
	public Vector3 start;
	public float time;

	private float timer;

	void Update () 
	{
		timer += Time.deltaTime;

		if(timer > time)
		{
			timer = time;
		}

		float progress = timer / time;

		// At progress 0.25, X gains 0.75·amount and Y loses 0.75·amount.
		transform.localScale = start + (Mathf.Sin(progress * Mathf.PI*2) * Vector3.right * (1 - progress) + Mathf.Sin((progress) * Mathf.PI*2 + Mathf.PI) * Vector3.up * (1-progress)) * amount;
	}
}
