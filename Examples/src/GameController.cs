/*
 * Awake clears the static coin bank and game-end listeners. Each frame the component reloads the
 * active scene on Restart, flips the global inversion on F1, and raises onGameEnd once when city
 * health reaches zero.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
	public static Action onGameEnd;
	public static int bankedCoins;
	
	private bool ended = false;
	// Use this for initialization
	void Awake()
	{
		bankedCoins = 0;
		onGameEnd = null;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(Input.GetButtonDown("Restart"))
		{
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
		}
		
		if(Input.GetKeyDown(KeyCode.F1))
		{
			Globals.inversion *= -1;
		}
		
		if(!ended)
		{
			if(FireController.healthPercentage <= 0f)
			{
				CityDestroyed();
			}
		}
	}
	
	private void CityDestroyed()
	{
		ended = true;
		
		if(onGameEnd != null)
		{
			onGameEnd();
		}
	}
}
