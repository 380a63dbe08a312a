/*
 * Shows and hides the pause menu with the "Pause" button by fading its CanvasGroup and turning off
 * its input. It also sets the aim inversion that UICrosshair reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPauseMenu : MonoBehaviour 
{
	CanvasGroup group;
	/// <summary>
	/// Static, so a new instance starts in the state the last one left.
	/// </summary>
	public static bool showing = true;

	public void ToggleInversion(bool on)
	{
		// -1 flips the vertical aim axis in UICrosshair, and 1 leaves it as is.
		Globals.inversion = on ? -1 : 1;
	}

	void Awake()
	{
		group = GetComponent<CanvasGroup>();

		// A hidden state carried over from the last instance is applied at once.
		if(!showing)
		{
			group.alpha = 0;
			group.interactable = false;
			// Along with alpha 0, this lets clicks pass through the hidden menu.
			group.blocksRaycasts = false;
		}
	}

	void Update()
	{
		if(Input.GetButtonDown("Pause"))
		{
			if(showing)
			{
				group.alpha = 0;
				group.interactable = false;
				group.blocksRaycasts = false;
			}
			else
			{
				group.alpha = 1;
				group.interactable = true;
				group.blocksRaycasts = true;
			}

			showing = !showing;
		}
	}
}
