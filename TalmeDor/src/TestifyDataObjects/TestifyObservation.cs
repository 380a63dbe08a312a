/*
 * Holds one tester observation with a category, a priority and free text, and appends it as a new
 * object to the submission's "observations" array each time appendObservationToSubmisionJSON is
 * called, so calling it twice adds it twice.
 */
using TalmeDor.SimpleJSON;

namespace TalmeDor.TestifyDataObjects
{
    public sealed class TestifyObservation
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

        private Priorities _priority;
        private Categories _category;
        private string _text;

        public TestifyObservation(Categories category, Priorities priority, string text)
        {
            _category = category;
            _priority = priority;
            // Unlike the other submission records, the text is stored without any trimming.
            _text = text;
        }

        public void appendObservationToSubmisionJSON(JSONNode jsonObject)
        {
            JSONArray observationsArray;
            JSONNode observation;

            observationsArray = jsonObject["observations"].AsArray;
            observation = observationsArray[-1].AsObject;

            // Enums are written as numbers under short keys: Bug with High gives cat "1" and pri
            // "1".
            observation["cat"] = ((int)_category).ToString();
            observation["pri"] = ((int)_priority).ToString();
            observation["text"] = _text;
        }
    }
}
