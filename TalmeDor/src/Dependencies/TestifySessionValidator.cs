/*
 * Asks the server whether the configured tester may run the configured test, and reports the
 * answer through a dependency callback. setupTestInformation must be called first. Both init
 * methods then run the same coroutine, which either skips the server for sandbox tests or posts a
 * form and reads the JSON reply.
 */
using UnityEngine;
using System.Collections;
using TalmeDor.SimpleJSON;
using TalmeDor.SessionClasses;

namespace TalmeDor.Dependencies
{
    public class TestifySessionValidator : MonoBehaviour, ITestifyDependency
	{
        string _testerHash;
        int _testId;
        string _apiKey;
        string _apiDomain;

        public void setupTestInformation(string apiDomain, string testerHash, int testId, string apiKey )
        {
            _testerHash = testerHash;
            _testId = testId;
            _apiKey = apiKey;
            _apiDomain = apiDomain;
        }

        public void initImmediate( TestifyDependencyResultDel callback )
		{
            // Fire-and-forget: this returns before the check finishes, and the result arrives only
            // through the callback.
            StartCoroutine(checkSessionWillBeValid(callback));
		}

        public IEnumerator initWithWait( TestifyDependencyResultDel callback )
        {
            // Yields until the check coroutine, including its callback, has completed.
            yield return StartCoroutine(checkSessionWillBeValid(callback));
        }

		private IEnumerator checkSessionWillBeValid(TestifyDependencyResultDel callback)
		{
			// A test id of 0 with the sandbox key skips the server, and success is reported after
			// the end of the current frame, so the callback still runs after this call returns.
			if (_testId == 0 && _apiKey == "sandbox")
			{
				yield return new WaitForEndOfFrame();
				callback(true, null);
				yield break;
			}

			WWWForm form = new WWWForm();
			// testerHash is optional, but testId is always posted, even when it is 0.
			if (!string.IsNullOrEmpty(_testerHash))
			{
				form.AddField("testerHash", _testerHash);
			}
			form.AddField("testId", _testId);
			
			string URL = _apiDomain + "/game/check-can-test";
			WWW www = new WWW(URL, form);

			yield return www;
			
			// A transport error and an empty body are both treated as a connection failure.
			if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
			{
				callback(false, "Failed to communicate with the Testify server. Please check your connection");
			}
			else
			{
				JSONNode jsonData = JSON.Parse(www.text);
				string queryOk = jsonData["success"].Value;
				// Both flags are compared with the string "true", so any other value counts as
				// false.
				if (queryOk.Equals("true"))
				{
					string canPlayTest = jsonData["canTest"].Value;
					if (canPlayTest.Equals("true"))
					{
                        callback(true, null);
					}
					else
					{
						string message = jsonData["message"].Value;
                        callback(false, message);
					}
				}
				else
				{
					callback(false, "There is a problem with the Testify Server. Please try again later");
				}
			}
		}

        public string getDependencyDescriptionText()
        {
            return "Test Checker";
        }

	}
}
