/*
 * Label naming the scoreboard on screen, changed by UIGameOver.onScoreboardSwitch. It hides when
 * no GameJolt user is signed in.
 */
using UnityEngine;
using UnityEngine.UI;
using GameJolt.API.Core;

public class UIScoreBoardTabText : MonoBehaviour 
{
	void Awake()
	{
		if(MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser == null)
		{
			// Switching boards needs a signed-in user, so the label is hidden without one.
			gameObject.SetActive(false);
		}
	}

	void Start()
	{
		UIGameOver.onScoreboardSwitch += OnSwitch;
	}

	void OnDestroy()
	{
		UIGameOver.onScoreboardSwitch -= OnSwitch;
	}

	void OnSwitch(string board)
	{
		// Looks up the Text on each call rather than caching it.
		GetComponent<Text>().text = board;
	}
}
