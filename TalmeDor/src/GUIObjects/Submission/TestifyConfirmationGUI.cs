/*
 * Builds the upload confirmation text from the offline test count and an upload size in megabytes,
 * and writes it into TitleObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalmeDor.GUIObjects.Submission
{
	public class TestifyConfirmationGUI : MonoBehaviour
	{
		public Text TitleObject;
		public string MessagePrefix = "Your tests include";
		public float AssumedMegaBitPerSecond = 0.5f;
		public string MessageSuffix = "You can upload it now or later";

		public void setTitleForUploadSize(long sizeMB)
		{
            int numOfflineTests = Testify.getNumOfflineTests();
            string videoVideosText = (numOfflineTests == 1) ? "video" : "videos";

			string message = MessagePrefix+" "+Testify.getNumOfflineTests()+" "+ videoVideosText;
			
			// A size of zero or less reads as less than 1 MB, e.g. 3 tests at 0 MB gives "Your
			// tests include 3 videos (less than 1 MB)".
			if (sizeMB > 0)
			{
				message += " (" + sizeMB + "MB) ";
			}
            else
		    {
                message += " (less than 1 MB) ";
		    }
            message += "\n\n";
            message += MessageSuffix;
            TitleObject.text = message;
		}
	}
}
