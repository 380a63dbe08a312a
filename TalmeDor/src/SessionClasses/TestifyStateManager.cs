using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TalmeDor.SessionClasses
{
	public class TestifyStateManager
	{
		/// <summary>
		/// Holds the time scale in effect before each Testify pause. Nested pauses push 0, so the
		/// bottom entry is the scale from before Testify paused.
		/// </summary>
		Stack<float> _pauseStack;			// In case we have pauses when game goes paused normally
		/// <summary>
		/// Pushed and popped together with _cursorVisibleStack, so both must always have the same
		/// depth.
		/// </summary>
		Stack<CursorLockMode> _cursorModeStack;
		Stack<bool> _cursorVisibleStack;

		float _lastSuspendedTimestamp = -1;

		public TestifyStateManager ()
		{
			// Init stacks
			_pauseStack = new Stack<float>();
			_cursorModeStack = new Stack<CursorLockMode>();
			_cursorVisibleStack = new Stack<bool>();
		}

		public void initDefaultValues()
		{
		}

		public void update()
		{
			// While any pause is held, the menu cursor is applied again every frame. This
			// overrides the game if it locks or hides the cursor meanwhile.
			if (_pauseStack.Count > 0)
				setCursorForTestifyMenu ();
		}

		public void setLastSuspendedTimestamp()
		{
			_lastSuspendedTimestamp = UnityEngine.Time.unscaledTime;
		}

		// Returns true if we just initiated the pause state
		public bool updateTimeScaleForTestifyPausing()
		{
			_pauseStack.Push(Time.timeScale);
			Time.timeScale = 0;
			// True only for the outermost pause.
			return _pauseStack.Count == 1;
		}

		//Returns true if we've come out of all the pauses
		public bool updateTimeScaleForTestifyUnpausing()
		{
			// Each call must match an earlier push; Pop on an empty stack throws.
			float oldScale = _pauseStack.Pop();
			// If the game set a non-zero scale while paused, that value is kept instead of the
			// saved one.
			if (Time.timeScale != 0 && oldScale != Time.timeScale)
			{
				oldScale = Time.timeScale;
			}
			Time.timeScale = oldScale;
			return _pauseStack.Count == 0;
		}

		public void pushCursorForTestifyMenu()
		{
			_cursorModeStack.Push(Cursor.lockState);	
			_cursorVisibleStack.Push(Cursor.visible);	
			setCursorForTestifyMenu ();
		}

		public void popCursorStatesForExitingTestifyMenu()
		{
			Cursor.lockState = _cursorModeStack.Pop();
			Cursor.visible = _cursorVisibleStack.Pop();
		}

		public void setCursorForTestifyMenu()
		{
			// We display the cursor, confined to the game window.
			Cursor.lockState = CursorLockMode.Confined;
			Cursor.visible = true;
		}

		public float getLastSuspendedTimestamp()
		{
			return _lastSuspendedTimestamp;
		}

				///	Utility method to reset the cursor
		// After the testify state goes down, we can not control
		// if the state was optained if the game was initialized
		// while running Testify, or inside runtime. The user may 
		// be a few login screens away. As so, any hacky way to 
		// change cursor modes will fail.
		private T popStackToBottom<T>(Stack<T> stack, T defaultValue)
		{
			// Returns the bottom entry, which is the state before the first push. An empty stack
			// yields defaultValue. Example: pushes of 1 then 0 return 1.
			T toReturnValue = defaultValue;
			while (stack.Count > 0)
			{
				toReturnValue = stack.Pop ();
			}
			return toReturnValue;
		}

		/// <summary>
		/// Resets all the timescale states. Before a normal game session starts,
		/// we follow this method to predict the timescale and cursor lock state to assume
		/// This should not happen when tests are running.
		/// </summary>
		public void resetTimescale()
		{
			Time.timeScale = popStackToBottom<float>(_pauseStack, Time.timeScale);
		}

		/// <summary>
		/// Resets all the cursor states. Before a normal game session starts,
		/// we follow this method to predict the timescale and cursor lock state to assume
		/// This should not happen when tests are running.
		/// </summary>
		public void resetCursor()
		{
			Cursor.visible = popStackToBottom<bool>(_cursorVisibleStack, Cursor.visible);
			Cursor.lockState = popStackToBottom<CursorLockMode>(_cursorModeStack, Cursor.lockState);
		}

	}
}
