/*
 * Pairs a survey question ID with its chosen answer; the constructor always overwrites the -1
 * default.
 */
using UnityEngine;

namespace TalmeDor.TestifyDataObjects
{
    public class TestifyQuestionAnswer
    {
        public int QuestionID;

        public int Answer = -1;

        public TestifyQuestionAnswer(int qid, int answer)
        {
            QuestionID = qid;
            Answer = answer;
        }
    }
}
