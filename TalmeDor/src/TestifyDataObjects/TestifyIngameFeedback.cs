/*
 * Holds one in-game feedback prompt (category, event name, title and body) and the timed answers a
 * tester gives to it, then writes them into the submission's "ingame_feedback" array. The
 * constructor stores the four strings and then trims them in place by reference. Responses are
 * trimmed and collected through addResponse, and appendEventToSubmisionJSON emits the prompt only
 * once it has at least one response.
 */
using System.Collections.Generic;
using TalmeDor.Tools;
using TalmeDor.SimpleJSON;

namespace TalmeDor.TestifyDataObjects
{
    /// <summary>
    /// Pairs one response text with the epoch time in milliseconds at which it was given.
    /// </summary>
    struct IngameFeedbackResponse
    {
        public string Response;
        public long EpochMilliseconds;

        public IngameFeedbackResponse(string r, long t)
        {
            Response = r;
            EpochMilliseconds = t;
        }
    }

    public sealed class TestifyIngameFeedback
    {
        private string _title;
        private string _body;
        private string _category;
        private string _name;
        private List<IngameFeedbackResponse> _responses;

        public TestifyIngameFeedback(string category, string name, string title, string body)
        {
            _title = title;
            _body = body;
            _category = category;
            _name = name;

            // Trimming works on the fields by reference, so it must follow the assignments above;
            // the limits are 50 for title, category and name and 255 for body.
            TestifyTools.trimStringIfNecessary(ref _title, 50);
            TestifyTools.trimStringIfNecessary(ref _category, 50);
            TestifyTools.trimStringIfNecessary(ref _name, 50);
            TestifyTools.trimStringIfNecessary(ref _body, 255);

            _responses = new List<IngameFeedbackResponse>();
        }

        public void addResponse(string result, long epochTime)
        {
            // Only the local copy of result is trimmed, to 900, before it is stored; the caller's
            // string is unchanged.
            TestifyTools.trimStringIfNecessary(ref result, 900);
            _responses.Add(new IngameFeedbackResponse(result, epochTime));
        }

        public string getTitle()
        {
            return _title;
        }

        public string getBody()
        {
            return _body;
        }

        public string getCategory()
        {
            return _category;
        }

        public string getName()
        {
            return _name;
        }

        public void appendEventToSubmisionJSON(JSONNode jsonObject)
        {
            // A prompt with no responses adds nothing to the JSON.
            if (_responses.Count != 0)
            {
                JSONArray feedbackArray;
                JSONNode feedback;

                feedbackArray = jsonObject["ingame_feedback"].AsArray;
                feedback = feedbackArray[-1].AsObject;

                feedback["category_tag"] = _category;
                feedback["event_tag"] = _name;
                feedback["title"] = _title;
                feedback["body"] = _body;

                for (int i = 0; i < _responses.Count; i++)
                {
                    // Responses become keys of an object rather than array items: two responses
                    // give responses.r0 and responses.r1, each holding response and time_occurred.
                    feedback["responses"]["r" + i]["response"] = _responses[i].Response;
                    feedback["responses"]["r" + i]["time_occurred"] = _responses[i].EpochMilliseconds.ToString();
                }
            }
        }
    }
}
