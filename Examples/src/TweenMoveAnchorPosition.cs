/*
 * Eases a RectTransform's anchored position from its value at Awake to end over time seconds, then
 * removes itself.
 */
using UnityEngine;

public class TweenMoveAnchorPosition  : TweenBase
{
	public Tween.EaseType easeType;
	public Vector2 end;
	public float time;

	private RectTransform rectTransform;
	private float timer;
	private Vector2 start;

	void Awake()
	{
		rectTransform = gameObject.GetComponent<RectTransform>();
		// Changes made to anchoredPosition after Awake don't move the tween's origin.
		start = rectTransform.anchoredPosition;
	}

	void Update () 
	{
		timer += Time.deltaTime;

		if(timer > time)
		{
			timer = time;
		}

		rectTransform.anchoredPosition =  start + (end - start) * Tween.EaseValue(easeType,timer/time);

		if(timer >= time)
		{
			Destroy(this);
		}
	}
}
