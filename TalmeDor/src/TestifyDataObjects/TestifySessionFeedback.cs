/*
 * Collects optional end-of-session ratings and survey answers, and writes only the parts that were
 * set into the submission JSON. setQAResults and setUserFeedback store the values and raise
 * private flags. appendFeedbackToSubmissionNode checks each flag, so a section whose setter was
 * never called is left out entirely.
 */
using UnityEngine;
using TalmeDor.SimpleJSON;
using TalmeDor.Tools;

namespace TalmeDor.TestifyDataObjects
{
    public sealed class TestifySessionFeedback
    {
        /// <summary>
        /// These fields are public, but they are written to JSON only after setQAResults has raised
        /// the QA flag.
        /// </summary>
        public int TargetMarket;
        public int ObjectivesMet;
        public int LearningCurve;

        private bool _includeQA;
        private bool _includeUserFeedback;
        private TestifyQuestionAnswer[] _userFeedbackResults;

        public TestifySessionFeedback()
        {
            _includeQA = false;
            _includeUserFeedback = false;
        }

        public void setQAResults(int targetMarket, int objectivesMet, int learningCurve)
        {
            TargetMarket = targetMarket;
            ObjectivesMet = objectivesMet;
            LearningCurve = learningCurve;

            _includeQA = true;
        }

        public void setUserFeedback(TestifyQuestionAnswer[] results)
        {
            // results must not be null, since appendFeedbackToSubmissionNode reads its Length; an
            // empty array sets the flag yet writes nothing.
            _userFeedbackResults = results;
            _includeUserFeedback = true;
        }

        public void appendFeedbackToSubmissionNode(JSONClass jsonObject)
        {
            if(_includeUserFeedback)
            {
                for(int i = 0; i < _userFeedbackResults.Length; i++)
                {
                    TestifyQuestionAnswer qa = _userFeedbackResults[i];
                    // Answers go under keys a0, a1, ... in array order, with the ID and the answer
                    // written as strings.
                    jsonObject["user_feedback"]["survey_answers"]["a" + i]["question_id"] = qa.QuestionID.ToString();
                    jsonObject["user_feedback"]["survey_answers"]["a" + i]["answer"] = qa.Answer.ToString();
                }
            }

            if(_includeQA)
            {
                jsonObject["qa_feedback"]["target_market"] = TargetMarket.ToString();
                jsonObject["qa_feedback"]["objectives_met"] = ObjectivesMet.ToString();
                jsonObject["qa_feedback"]["learning_curve"] = LearningCurve.ToString();
            }
        }
    }
}
