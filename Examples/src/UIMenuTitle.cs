/*
 * Title screen that waits for any key in validInput. It then hides itself and activates every
 * object in enableOnProceed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIMenuTitle : MonoBehaviour 
{
	[SerializeField] GameObject[] enableOnProceed;
	[SerializeField] KeyCode[] validInput = new KeyCode[] {KeyCode.Escape, KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Joystick1Button6, KeyCode.Joystick1Button0};

	void Update()
	{
		for(int i = 0; i < validInput.Length; i++)
		{
			if(Input.GetKeyDown(validInput[i]))
			{
				// Hiding this object stops its Update, so the swap happens once.
				gameObject.SetActive(false);

				for(int j = 0; j < enableOnProceed.Length; j++)
				{
					enableOnProceed[j].SetActive(true);
				}

				// One match is enough, and later keys are not checked.
				break;
			}
		}
	}
}
