/*
 * Forwards selected Unity log messages and explicit journey events to the server as journey logs,
 * and throttles messages that repeat. init stores the test context, subscribes to the global log
 * event and builds a table of message counts for each log type; OnDestroy unsubscribes.
 * handlelogMessageReceived sends each new message once and afterwards reports it only in batches,
 * while Update resets a send budget every 60 unscaled seconds. sendJourneyLog posts the form and
 * tries again after a pause if the request fails with no response body.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TalmeDor.TestifyDataObjects;

namespace TalmeDor.Tools
{
	public class TestifyJourneyTracker : MonoBehaviour
	{
		/// <summary>
		/// Length of the rate window: Update resets the send budget once this many unscaled seconds
		/// have built up.
		/// </summary>
		const int _errorLogFrameDuration = 60; // Seconds
		const int _maxErrorLogsPerFrame = 10;
		/// <summary>
		/// A repeated message is reported again once its count passes this value, and past ten
		/// times this value it ignores the budget.
		/// </summary>
		const int _repeatedLogThreashold = 300;

		int _testId;
		TestifyTester _tester;
		string _apiDomian;

		// Custom Error Handler / Repeat Checker
		Dictionary<int, Dictionary<string, int>> _repeatedErrorLogs;
		int _numErrorLogsSentInFrame = 0;
		float _frameDuration = 0.0f;

		// Core Stuff
		public void init(string apiDomain, int testId, TestifyTester testerObj)
		{
			_apiDomian = apiDomain;
			_testId = testId;
			_tester = testerObj;

			Application.logMessageReceived += handlelogMessageReceived;
			initRepeatedLogDict ();
		}
		private void initRepeatedLogDict()
		{
			_repeatedErrorLogs = new Dictionary<int, Dictionary<string, int>> ();
			_repeatedErrorLogs [(int)TestifyJourneyMessages.EXCEPTION_THROWN] = new Dictionary<string, int> ();
			_repeatedErrorLogs [(int)TestifyJourneyMessages.ERROR_THROWN] = new Dictionary<string, int> ();
			_repeatedErrorLogs [(int)TestifyJourneyMessages.DEBUG_THROWN] = new Dictionary<string, int> ();
			_repeatedErrorLogs [(int)TestifyJourneyMessages.ASSERT_THROWN] = new Dictionary<string, int> ();
		}

		private void Update()
		{
			// Unscaled time keeps the window moving while the game is paused with a timeScale of
			// 0.
			_frameDuration += Time.unscaledDeltaTime;
			if (_frameDuration > _errorLogFrameDuration)
			{
				_numErrorLogsSentInFrame = 0;
				_frameDuration = 0;
			}
		}

		private void handlelogMessageReceived(string condition, string stackTrace, LogType type)
		{
			int errorLogId = -1;
			bool consider = false;
			switch (type)
			{
				case LogType.Assert:
					errorLogId = (int)TestifyJourneyMessages.ASSERT_THROWN;
					consider = true;
					break;
				case LogType.Error:
					errorLogId = (int)TestifyJourneyMessages.ERROR_THROWN;
					consider = true;
					break;
				case LogType.Exception:
					errorLogId = (int)TestifyJourneyMessages.EXCEPTION_THROWN;
					consider = true;
					break;
				case LogType.Warning:
					errorLogId = (int)TestifyJourneyMessages.DEBUG_THROWN;
					consider = true;
					break;
			}
            // Plain Log messages are ignored, and nothing is tracked inside the editor.
            if(!Application.isEditor && consider)
			{
				string key = "CONDITION: " + condition + " STACK TRACE: " + stackTrace;
                if (_repeatedErrorLogs[errorLogId].ContainsKey(key))
				{
                    int cnt = _repeatedErrorLogs[errorLogId][key];
					cnt++;
					
					// Example: when a repeated error reaches a count of 301, it is reported as
					// occurring 301 more times and its count starts again at 0. If the budget is
					// spent, the count keeps growing until the budget resets or the count passes
					// 3000.
					if (cnt > _repeatedLogThreashold)
					{
						if (_numErrorLogsSentInFrame < _maxErrorLogsPerFrame || cnt > 10 * _repeatedLogThreashold)
						{
							_numErrorLogsSentInFrame++;
							logRepeatedError(errorLogId, cnt, key);
							cnt = 0;
						}

					}
					_repeatedErrorLogs[errorLogId][key] = cnt;
				}
				else if (_numErrorLogsSentInFrame < _maxErrorLogsPerFrame)
				{
					_repeatedErrorLogs[errorLogId].Add(key, 1);
					_numErrorLogsSentInFrame++;
					
					// This happens when the tester did not play the initiated test and other logs appear.
					triggerJourneyUpdate(errorLogId, "CONDITION: " + condition + " STACK TRACE: " + stackTrace);
				}
			}
		}

		public void triggerJourneyUpdate(int journeyCode, string extraInformation = null)
		{
			// Nothing is sent without a positive test id and a non-empty tester hash.
			if (_testId > 0 && !string.IsNullOrEmpty(_tester.getHashedId()))
				StartCoroutine(sendJourneyLog(journeyCode, extraInformation));
		}

		public void flushRepeatedErrorLogs()
		{
			// Reports every message whose pending count is above 1, then drops all counts by
			// building a fresh table.
			foreach(int journeyId in _repeatedErrorLogs.Keys)
			{
				foreach(KeyValuePair<string, int> kvp in _repeatedErrorLogs[journeyId])
				{
					// Some imports of testify create logs for perpetuation. Hard to debug
					if(kvp.Value > 1)
					{
						logRepeatedError(journeyId, kvp.Value, kvp.Key);
					}
				}
			}

			initRepeatedLogDict();
		}

		private void logRepeatedError(int journeyCode, int numTimes, string message)
		{
			triggerJourneyUpdate(journeyCode, "OCCURED x" + numTimes + " more times - " + message);
		}
		
		private IEnumerator sendJourneyLog(int journeyCode, string extraInformation = null)
		{
			WWWForm form = new WWWForm();
			form.AddField("testId", _testId);
			form.AddField ("testerHash", _tester.getHashedId ());
			form.AddField ("logId", journeyCode);
			if (!string.IsNullOrEmpty (extraInformation)) {
				form.AddField ("logInfo", extraInformation);
			}

			WWW www = new WWW(_apiDomian + "/game/log-toolside-journey", form);

			yield return www;
			
			// Retries only on an error with no response text. Each retry waits 450 frames and then
			// starts a new coroutine with the same arguments, and this repeats for as long as the
			// request keeps failing that way.
			if (!string.IsNullOrEmpty(www.error) && string.IsNullOrEmpty (www.text)) {
				int numFramesWaited = 0;
				while (numFramesWaited < 450) // Around 10 seconds
				{
					yield return new WaitForEndOfFrame ();
					numFramesWaited++;
				}
				StartCoroutine(sendJourneyLog(journeyCode, extraInformation));
			}
			// Runs after any retry has been started and releases the request for this attempt.
			www.Dispose();
		}

		private void OnDestroy()
		{
			// Unsubscribes so that the global log event stops calling into this destroyed
			// component.
			Application.logMessageReceived -= handlelogMessageReceived;
		}
	}


}
