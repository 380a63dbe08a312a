/*
 * Splash sequence: for each sprite it fades a black overlay out, holds, fades it back in and
 * pauses briefly. It then loads the next scene by build index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UISplashScreen : MonoBehaviour 
{
	[SerializeField] Image fader, image;
	[SerializeField] Sprite[] elements;
	[SerializeField] float displayTime = 1;
	[SerializeField] float fadeDuration = 0.25f;

	void Start()
	{
		StartCoroutine("Anim");
	}

	IEnumerator Anim()
	{
		// Black at full alpha, so each sprite starts hidden under the fader.
		Color col = new Color(0, 0, 0, 1);

		for(int i = 0; i < elements.Length; i++)
		{
			image.sprite = elements[i];
			float activeTime = 0;

			// activeTime is fade progress from 0 to 1: at 60 fps with fadeDuration 0.25, one fade
			// lasts about 15 frames.
			while(activeTime < 1)
			{
				activeTime += Time.deltaTime / fadeDuration;
				// Lerp clamps its input, so overshooting past 1 on the last frame still gives
				// alpha 0.
				col.a = Mathf.Lerp(1, 0, activeTime);
				fader.color = col;
				yield return null;
			}

			yield return new WaitForSeconds(displayTime);

			activeTime = 0;

			while(activeTime < 1)
			{
				activeTime += Time.deltaTime / fadeDuration;
				col.a = Mathf.Lerp(0, 1, activeTime);
				fader.color = col;
				yield return null;
			}

			// A short black gap between sprites.
			yield return new WaitForSeconds(0.1f);
		}

		// With no sprites this runs straight away, skipping the splash.
		SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
	}
}
