/*
 * Eases a named material color from start to end over time seconds, then removes itself.
 */
using UnityEngine;

public class TweenColor  : TweenBase
{
	public Color start;
	public Color end;
	public float time;

	public Tween.EaseType easeType;
	public string colorName;
	private float timer;

	void Update () 
	{
		timer += Time.deltaTime;

		// Clamping makes the last frame land exactly on end.
		if(timer > time)
		{
			timer = time;
		}

		GetComponent<Renderer>().material.SetColor(colorName,start + (end - start) * Tween.EaseValue(easeType,timer/time));

		if(timer >= time)
		{
			Destroy(this);
		}
	}
}
