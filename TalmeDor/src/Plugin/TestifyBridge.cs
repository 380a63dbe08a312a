/*
 * Supplies an API key, a test id and a hashed tester id. Desktop players read them from a
 * key:value text file in the data folder. Other platforms broadcast a message to components on the
 * same GameObject, which are expected to answer through the private JSON callbacks. Each trigger
 * stores the caller's delegate in a field and calls it once the values arrive, and an API request
 * chains into a tester id request so that a single callback gets all three values.
 */
using TalmeDor.SimpleJSON;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
namespace TalmeDor.Plugin {

	public sealed class TestifyBridge : MonoBehaviour {
		private AssignAPICallbackDel _apiCallback;
		private AssignTesterCallbackDel _testerCallback;
		public delegate void AssignAPICallbackDel(string apiKey, int test, string testerHashedId);

		public delegate void AssignTesterCallbackDel(string testerHashedId);

		public void triggerSetupEnvironment() {
			this.gameObject.BroadcastMessage("setupEnvironment");
		}

		private string getTextFromDesktopSetupFile() {
			string fpath = Application.dataPath + Path.DirectorySeparatorChar + "TestifyTestSetup.tf";
			if(File.Exists(fpath)) {
				return File.ReadAllText(fpath);
			}
			// If the file is missing, the text is empty, so every key lookup returns null.
			return string.Empty;
		}

		private string getValueForKeyInDesktopSetupFile(string key) {
			// The lookbehind takes the rest of the line after "key:", ignoring case, and only the
			// first match is used; for example "TestID: 42" gives "42" after trimming.
			var regex = new Regex("(?<=" + key + ":)(.*)", RegexOptions.IgnoreCase);
			MatchCollection matches = regex.Matches(getTextFromDesktopSetupFile());
			if(matches.Count > 0) {
				return matches[0].Value.Trim();
			}
			else {
				return null;
			}
		}

		public void triggerAssignTID(AssignTesterCallbackDel callback) {
			_testerCallback = callback;
			// Windows and macOS players answer at once from the file, without a broadcast.
			if(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer) {
				_testerCallback(getValueForKeyInDesktopSetupFile("TesterID"));
			}
			else {
				this.gameObject.BroadcastMessage("assignTID");
			}
		}

		private void assignTIDCallback(string result) {
			var resultParsed = JSON.Parse(result);
			// The reply must be a JSON object whose "value" field holds the hashed tester id.
			_testerCallback(resultParsed["value"]);
		}

		public void triggerRetrieveAPIAndTesterHash(AssignAPICallbackDel callback) {
			_apiCallback = callback;
			// Only Windows reads the file here; a macOS player broadcasts assignAPI, but its
			// tester id still comes from the file in triggerAssignTID.
			if(Application.platform == RuntimePlatform.WindowsPlayer) {
				string testID = getValueForKeyInDesktopSetupFile("TestID");
				int test = -1;
				if(!string.IsNullOrEmpty(testID)) {
					// A missing TestID leaves the test id at -1; a value that is not a number
					// makes int.Parse throw.
					test = int.Parse(testID);
				}
				string api = getValueForKeyInDesktopSetupFile("API");
				triggerAssignTID(delegate (string hashedId) {
					_apiCallback(api, test, hashedId);
				});
			}
			else {
				this.gameObject.BroadcastMessage("assignAPI");
			}
		}

		private void assignAPICallback(string result) {
			var resultParsed = JSON.Parse(result);
			triggerAssignTID(delegate (string hashedId) {
				// The parsed API reply is held in this closure until the tester id arrives, and
				// the coroutine delays the final callback to the end of the frame.
				StartCoroutine(delayedAPICallback(resultParsed["api"], resultParsed["test"].AsInt, hashedId));
			});
		}

		private IEnumerator delayedAPICallback(string apiKey, int test, string testerHashedId) {
			yield return new WaitForEndOfFrame();
			_apiCallback(apiKey, test, testerHashedId);
		}
	}
}
