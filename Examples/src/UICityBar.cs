using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the bar's fill at the city's health, which UIFireIcon follows.
/// </summary>
public class UICityBar : MonoBehaviour 
{
	Image image;

	void Awake()
	{
		image = GetComponent<Image>();
	}

	void Update()
	{
		image.fillAmount = FireController.healthPercentage;
	}
}
