/*
 * Blinks a UI Text by toggling its visibility on each blink, with an optional hidden start.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkText : BlinkBase
{
	[SerializeField]
	private float startDelay = 1f;
	[SerializeField]
	private bool useStartDelay;
	private Text text;

	// Use this for initialization
	protected override void Setup ()
	{
		text = GetComponent<Text>();
		
		if(useStartDelay)
		{
			text.enabled = false;
			// A negative starting time delays the first toggle. With startDelay 1 and interval
			// 0.25, the text first appears after 1.25 seconds.
			activeTime -= startDelay;
		}
	}

	protected override void OnBlink()
	{
		text.enabled = !text.enabled;
	}
}
