/*
 * Slides an icon along with the edge of a filling Image. It is shown only on frames where that
 * edge moved.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFireIcon : MonoBehaviour 
{
	[SerializeField] Image target;
	Image image;
	RectTransform rectTransform;
	float targetWidth, startX;

	void Awake()
	{
		// Width and start position are cached once, so later resizing of either Image is not
		// tracked.
		targetWidth = target.rectTransform.sizeDelta.x;
		image = GetComponent<Image>();
		rectTransform = GetComponent<RectTransform>();
		startX = rectTransform.anchoredPosition.x;
	}

	void Update()
	{
		Vector2 targetPos = rectTransform.anchoredPosition;
		float lastX = rectTransform.anchoredPosition.x;

		// Offset grows as the fill drops: width 200 and fill 0.75 give startX - 50.
		targetPos.x = startX - (targetWidth * (1f - target.fillAmount));

		// A moving edge shows the icon, and a still one hides it.
		if(targetPos.x != lastX)
		{
			rectTransform.anchoredPosition = targetPos;
			image.enabled = true;
		}
		else
		{
			image.enabled = false;
		}
	}
}
