/*
 * Eases a SpriteRenderer's color from start to end over time seconds, then removes itself.
 */
using UnityEngine;

public class TweenSpriteColor  : TweenBase
{
	public Color start;
	public Color end;
	public float time;

	public Tween.EaseType easeType;
	private float timer;
	private SpriteRenderer spriteRenderer;

	void Awake()
	{
		// Cached once so Update avoids a component lookup every frame.
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	void Update () 
	{
		timer += Time.deltaTime;

		if(timer > time)
		{
			timer = time;
		}

		spriteRenderer.color = start + (end - start) * Tween.EaseValue(easeType,timer/time);

		if(timer >= time)
		{
			Destroy(this);
		}
	}
}
