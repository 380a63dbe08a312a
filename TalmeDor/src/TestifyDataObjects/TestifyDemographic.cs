/*
 * Writes the current device's operating system, model, device type, platform and screen size into
 * a submission JSON object, all as strings, with width and height nested under "resolution"; the
 * Screen values are read at the moment of the call.
 */
using UnityEngine;
using TalmeDor.Tools;
using TalmeDor.SimpleJSON;

namespace TalmeDor.TestifyDataObjects
{
    public static class TestifyDemographic
    {
        public static void appendDeviceInfoToJSON(JSONClass jsonObject)
        {
            jsonObject["os"] = SystemInfo.operatingSystem;
            jsonObject["model"] = SystemInfo.deviceModel;
            jsonObject["type"] = SystemInfo.deviceType.ToString();
            jsonObject["platform"] = Application.platform.ToString();

            jsonObject["resolution"]["width"] = Screen.width.ToString();
            jsonObject["resolution"]["height"] = Screen.height.ToString();
        }
    }
}
