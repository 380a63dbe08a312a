/*
 * Shows buff icons that drain while they count down. Static Show reaches the single instance
 * registered in Awake, and Update then ticks down each visible icon and hides its parent at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuffs : MonoBehaviour
{
	static UIBuffs instance;
	[SerializeField] Image[] icons;
	float[] times;

	void Awake()
	{
		instance = this;
		// One timer per icon, indexed like icons.
		times = new float[icons.Length];
	}

	public static void Show(int index, float duration)
	{
		instance.SetActive(index, duration);
	}

	void SetActive(int index, float duration)
	{
		icons[index].transform.parent.gameObject.SetActive(true);
		times[index] = duration;
		icons[index].fillAmount = 1;
	}

	void Update()
	{
		for(int i = 0; i < icons.Length; i++)
		{
			// Only icons whose parent is shown count down.
			if(icons[i].isActiveAndEnabled)
			{
				times[i] -= Time.deltaTime;

				// Fill is remaining seconds over 20, so 10 s left shows 0.5.
				icons[i].fillAmount = times[i] / 20f;

				if(times[i] <= 0)
				{
					icons[i].transform.parent.gameObject.SetActive(false);
				}
			}
		}
	}
}
