/*
 * Moves the crosshair from either the mouse or the aim stick and switches modes by itself. It
 * swaps the reticle sprite when FireTruck reports a weapon change, and it publishes the final
 * screen and anchored positions in statics for other code.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICrosshair : MonoBehaviour 
{
	/// <summary>
	/// Written at the end of every Update, so readers see this frame's crosshair spot.
	/// </summary>
	public static Vector2 position, anchorPos;
	Canvas canvas;
	Image image;
	RectTransform rectTransform;
	[SerializeField] Sprite upgradedRecticle;
	Sprite normalRecticle;
	Vector2 mousePos;
	[SerializeField] float sensitivity = 8f;
	/// <summary>
	/// Copied from the serialized value in Awake.
	/// </summary>
	public static float lerpSensitivity = 8f;

	void Awake()
	{
		canvas = GetComponentInParent<Canvas>();

		// Seeds the last mouse position so stick mode does not mistake the first frame for a mouse
		// move.
		mousePos = Input.mousePosition;

		image = GetComponent<Image>();
		// Keeps the starting sprite so ChangeSprite(false) can restore it.
		normalRecticle = image.sprite;

		rectTransform = GetComponent<RectTransform>();

		lerpSensitivity = sensitivity;
	}

	void Start()
	{
		FireTruck.onWeaponChanged += ChangeSprite;
	}

	void OnDestroy()
	{
		FireTruck.onWeaponChanged -= ChangeSprite;
	}

	void ChangeSprite(bool upgrade)
	{
		image.sprite = upgrade ? upgradedRecticle : normalRecticle;
	}

	void Update()
	{
		if(Globals.isMouse)
		{
			mousePos = Input.mousePosition;

			// Pushing the stick past half deflection hands control to the stick from the next
			// frame.
			if(Mathf.Abs(Input.GetAxisRaw("AimH")) > 0.5f || Mathf.Abs(Input.GetAxisRaw("AimV")) > 0.5f)
			{
				Globals.isMouse = false;
			}

			transform.position = mousePos;
		}
		else
		{
			Vector2 target;

			float hAxis = Input.GetAxisRaw("AimH");
			// Globals.inversion is set to -1 or 1 by UIPauseMenu.ToggleInversion to flip vertical
			// aim.
			float vAxis = Input.GetAxis("AimV") * Globals.inversion;

			// Maps axes from -1..1 onto the whole screen: on a 1920-wide screen, hAxis 0.5 gives
			// 960*0.5+960 = 1440.
			target = new Vector2(Screen.width * hAxis / 2 + Screen.width / 2f, Screen.height * vAxis / 2 + Screen.height / 2f);

			// A mouse move of more than 4 pixels since last frame switches back to mouse mode.
			if(Vector2.Distance(Input.mousePosition, mousePos) > 4)
			{
				Globals.isMouse = true;
			}

			mousePos = Input.mousePosition;

			// Eases toward the stick target instead of snapping, at a rate scaled by sensitivity.
			transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * sensitivity);
		}

		position = transform.position;
		anchorPos = rectTransform.anchoredPosition;
	}
}
