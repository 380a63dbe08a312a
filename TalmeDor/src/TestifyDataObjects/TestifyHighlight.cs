/*
 * Records a tester's highlight over a millisecond span, with title and note shortened through
 * TestifyTools.getTrimmedString, and writes a list of highlights into a submission node. The
 * static method reads the private fields directly and emits one JSON object per highlight into the
 * "highlights" array, in list order, with every value converted to a string.
 */
using System.Collections.Generic;
using TalmeDor.Tools;
using TalmeDor.SimpleJSON;

namespace TalmeDor.TestifyDataObjects
{
    public sealed class TestifyHighlight
    {
        /// <summary>
        /// Indicate the category described.
        /// </summary>
        public enum Categories
        {
            Bug = 1,
            Feature = 2,
            General = 3,
            Other = 4
        }

        /// <summary>
        /// Priorities a user can inject into the Test Session.
        /// </summary>
        public enum Priorities
        {
            High = 1,
            Medium = 2,
            Low = 3,
            Other = 2,
        }

        private string _title;
        private string _note;
        private Categories _category;
        private Priorities _priority;

        private bool _autoPin;

        private long _millisecondsStart;
        private long _millisecondsEnd;

        public TestifyHighlight(string title, string note, Categories category,
                               Priorities priority, bool autoPin,
                               long msStart, long msEnd)
        {
            // Title and note are cut through getTrimmedString with limits of 100 and 2000.
            _title = TestifyTools.getTrimmedString(title, 100);
            _note = TestifyTools.getTrimmedString(note, 2000);
            _category = category;
            _priority = priority;
            _autoPin = autoPin;
            // Start and end are stored as given; nothing checks that start comes before end.
            _millisecondsStart = msStart;
            _millisecondsEnd = msEnd;
        }


        /// <summary>
        /// Appends the highlights to submission journal.
        /// </summary>
        /// <param name="jsonObject">Submission.</param>
        /// <param name="highlights">List of Highlight objects.</param>
        public static void appendMomentsToSubmissionNode(JSONNode jsonObject, List<TestifyHighlight> highlights)
        {
            // AsArray on a missing key gives a new array attached to the node, so repeated calls
            // keep appending to the same "highlights" list.
            JSONArray highlightArray = jsonObject["highlights"].AsArray;

            foreach(TestifyHighlight highlight in highlights)
            {
                // Index -1 appends a new element, and AsObject makes it an object, so each
                // highlight lands in its own slot.
                JSONNode h = highlightArray[-1].AsObject;
                h["name"] = highlight._title;
                h["text"] = highlight._note;
                // Enums go out as numbers: Categories.Feature with Priorities.Low gives
                // category_id "2" and priority_id "3".
                h["category_id"] = ((int)highlight._category).ToString();
                h["priority_id"] = ((int)highlight._priority).ToString();
                // bool.ToString yields "True" or "False".
                h["autoPin"] = highlight._autoPin.ToString();
                h["start"] = highlight._millisecondsStart.ToString();
                h["end"] = highlight._millisecondsEnd.ToString();
            }
        }
    }
}
