/*
 * Main-menu navigation. Awake parks every slide except the first half a reference width to the
 * right. Select tweens the previous slide out and the chosen one in, then focuses its first child.
 * Update steps through the main buttons with the vertical axis, Escape calls Back, and Alpha2
 * saves a screenshot. The step index and the open slide are kept apart and only come together in
 * Back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;

public class UIMenuController : MonoBehaviour 
{
	[SerializeField] CanvasScaler canvas;
	[SerializeField] RectTransform mainHolder;
	[SerializeField] RectTransform slidesHolder;
	[SerializeField] EventSystem eventSystem;
	Button[] mainButtons;
	RectTransform[] slides;
	/// <summary>
	/// Set after each step and cleared once the axis returns near rest, so holding the stick moves
	/// one button only.
	/// </summary>
	bool waitingForReset;
	float slideOffset, slideStart;
	/// <summary>
	/// current is the open slide and previous the one being moved out.
	/// </summary>
	int current, previous;
	/// <summary>
	/// Button focused by axis stepping, clamped to mainButtons.
	/// </summary>
	int index;

	void Awake()
	{
		// Half the canvas reference width: with 1920 reference, slides sit 960 units to the right.
		slideOffset = canvas.referenceResolution.x * 0.5f;

		slides = new RectTransform[slidesHolder.childCount];

		slides[0] = slidesHolder.GetChild(0).GetComponent<RectTransform>();
		// The first slide's x is the shown position that every slide returns to.
		slideStart = slides[0].anchoredPosition.x;
		
		for(int i = 1; i < slidesHolder.childCount; i++)
		{
			slides[i] = slidesHolder.GetChild(i).GetComponent<RectTransform>();
			slides[i].anchoredPosition += Vector2.right * slideOffset;
		}

		mainButtons = mainHolder.GetComponentsInChildren<Button>();
	}

	public void Select(int index)
	{	
		previous = current;
		current = index;

		// Both tweens take 0.25 s, so one slide leaves while the other arrives.
		Tween.TweenMoveAnchorPosition(slides[previous].gameObject, new Vector2(slideStart + slideOffset, slides[previous].anchoredPosition.y), 0.25f, Tween.EaseType.SineOut);
		Tween.TweenMoveAnchorPosition(slides[current].gameObject, new Vector2(slideStart, slides[current].anchoredPosition.y), 0.25f, Tween.EaseType.SineOut);
		// Each slide's first child must be selectable for the focus to land.
		eventSystem.SetSelectedGameObject(slides[current].GetChild(0).gameObject);
	}

	public void Back()
	{
		// Returns focus to the main button for the open slide, so main buttons and slides must be
		// children in the same order. The stepping index follows, so up/down moves on from there.
		index = current;
		eventSystem.SetSelectedGameObject(mainHolder.GetChild(current).gameObject);
	}

	void UpdateSelection()
	{
		eventSystem.SetSelectedGameObject(mainButtons[index].gameObject);
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			// The file is named by the current tick count, so each press makes a new name.
			Application.CaptureScreenshot(DateTime.Now.Ticks.ToString());
			Application.OpenURL(Application.persistentDataPath);
		}

		if(waitingForReset)
		{
			// Below a quarter deflection counts as released.
			if(Mathf.Abs(Input.GetAxisRaw("Vertical")) < 0.25f)
			{
				waitingForReset = false;
			}
		}
		else
		{
			float vAxis = Input.GetAxisRaw("Vertical");

			// Up moves to the previous button and down to the next.
			if(vAxis > 0.5f)
			{
				PrevIndex();
				waitingForReset = true;
			}
			else if(vAxis < -0.5f)
			{
				NextIndex();
				UpdateSelection();
				waitingForReset = true;
			}
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Back();
		}
	}

	void NextIndex()
	{
		// Stops at the last button rather than wrapping.
		if(index >= mainButtons.Length - 1)
			return;

		index ++;
		UpdateSelection();
	}

	void PrevIndex()
	{
		// Stops at the first button rather than wrapping.
		if(index == 0)
			return;

		index --;
		UpdateSelection();
	}
}
