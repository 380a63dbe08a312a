/*
 * Keeps a fill-type Image in step with the player's boost. Drops show at once, and rises animate
 * toward the new fraction. It subscribes to the static Player.onBoostChanged in Start and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIBoostMetre : MonoBehaviour
{
	Image image;
	/// <summary>
	/// Last fraction reported, which decides whether the next update is a drop or a rise.
	/// </summary>
	float realFill = 1;

	void Start()
	{
		image = GetComponent<Image>();
		Player.onBoostChanged += UpdateMe;
	}

	void OnDestroy()
	{
		Player.onBoostChanged -= UpdateMe;
	}

	void UpdateMe(float amount, float maxAmount)
	{
		float normalized = amount / maxAmount;

		// Cancels any grow still running, so a newer value is not overwritten by an older
		// animation.
		StopCoroutine("FillAnim");

		if(normalized < realFill) // Shrink instantly
		{
			image.fillAmount = amount / maxAmount;
		}
		else // Grow slowly
		{
			StartCoroutine("FillAnim", normalized);
		}

		realFill = amount / maxAmount;
	}

	IEnumerator FillAnim(float targetFill)
	{
		float currentFill = image.fillAmount;

		while(currentFill != targetFill)
		{
			yield return null;

			// Rises at 2 fill units per second, so going from empty to full takes 0.5 s.
			// MoveTowards lands exactly on the target, which ends the loop.
			currentFill = Mathf.MoveTowards(currentFill, targetFill, Time.deltaTime * 2f);
			image.fillAmount = currentFill;
		}
	}
}
