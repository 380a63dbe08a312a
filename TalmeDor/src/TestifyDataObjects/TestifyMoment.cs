/*
 * Records a named game event with its time in milliseconds, storing category and value shortened
 * through getTrimmedString to 50 and 250. The static method writes a list of them into the
 * submission's "moments" array, one object per moment in list order.
 */
using System.Collections.Generic;
using TalmeDor.Tools;
using TalmeDor.SimpleJSON;

namespace TalmeDor.TestifyDataObjects
{
    public sealed class TestifyMoment
    {
        private string _category;
        private string _value;
        private long _timeOccuredMS;

        public TestifyMoment(string category, string value, long timeOccuredMS)
        {
            _category = TestifyTools.getTrimmedString(category, 50);
            _value = TestifyTools.getTrimmedString(value, 250);
            _timeOccuredMS = timeOccuredMS;
        }

        /// <summary>
        /// Appends the moments to submission journal.
        /// </summary>
        /// <param name="jsonObject">Submission.</param>
        /// <param name="moments">List of Moment objects.</param>
        public static void appendMomentsToSubmissionNode(JSONNode jsonObject, List<TestifyMoment> moments)
        {
            JSONArray momentsArray = jsonObject["moments"].AsArray;

            foreach(TestifyMoment moment in moments)
            {
                // Index -1 appends a fresh element to the array, which is turned into an object
                // for this moment's fields.
                JSONNode m = momentsArray[-1].AsObject;
                m["category"] = moment._category;
                m["value"] = moment._value;
                m["time_occurred"] = moment._timeOccuredMS.ToString();
            }
        }
    }
}
