/*
 * Sign-in screen for GameJolt. Once a user is signed in, whether already at start, through the
 * sign-in dialog or later, it greets them and loads the next scene by build index. Continue asks
 * whether to go on without online scores. Both buttons remember the selected UI object so that
 * cancelling restores focus to it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using GameJolt.API.Core;

public class UIGameJoltScreen : MonoBehaviour 
{
	GameObject selectionCache;

	void Awake()
	{
		// An already signed-in user skips the screen on the first frame.
		if(MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser != null)
			OnLogIn(true);
	}

	void Update()
	{
		// Polls each frame so a sign-in finished outside OnLogIn is still caught.
		if(MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser != null)
			OnLogIn(true);
	}

	public void LogIn()
	{
		// Remembers the focused button so a cancelled sign-in can give focus back.
		selectionCache = EventSystem.current.currentSelectedGameObject;
		MonoSingleton<GameJolt.UI.Manager>.Instance.ShowSignIn(OnLogIn);
	}

	public void Continue()
	{
		selectionCache = EventSystem.current.currentSelectedGameObject;
		UIDialog.ShowYesNo("Continue?", "Online Scores will be unavailable!\nDo you still want to continue?", OfflineDialogChoice);	
	}

	void OfflineDialogChoice(bool result)
	{
		if(result)
		{
			// Going offline loads the same next scene as a sign-in.
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
		}
		else
		{
			// On "no", focus returns to the button that opened the dialog.
			EventSystem.current.SetSelectedGameObject(selectionCache);
		}
	}

	void OnLogIn(bool result)
	{
		if(result)
		{
			MonoSingleton<GameJolt.UI.Manager>.Instance.QueueNotification("Hey " + MonoSingleton<GameJolt.API.Manager>.Instance.CurrentUser.Name + "!");
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
			// Update stops polling, so the greeting and the load happen once.
			enabled = false;
		}
		else
		{
			EventSystem.current.SetSelectedGameObject(selectionCache);
		}
	}
}
