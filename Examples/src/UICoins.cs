/*
 * Writes the coin total passed by FireTruck.onCoinCollected into this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICoins : MonoBehaviour 
{
	Text text;

	void Start()
	{
		text = GetComponent<Text>();
		FireTruck.onCoinCollected += UpdateMe;
	}

	void OnDestroy()
	{
		// Unsubscribes so the static event never calls a destroyed component.
		FireTruck.onCoinCollected -= UpdateMe;
	}

	void UpdateMe(int amount)
	{
		text.text = amount.ToString();
	}
}
