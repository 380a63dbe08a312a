/*
 * Builds a test from a server JSON node: its id and an array of survey questions, each with an id,
 * text and a list of possible answers. createSandbox gives a test with id 0 and no questions for
 * use when server data can't be retrieved.
 */
using TalmeDor.SimpleJSON;
using System;
using System.Collections.Generic;


namespace TalmeDor.SessionClasses {
    [Serializable]
    public sealed class TestifyTest {
        public int Id;
        public TestifyQuestion[] Questions;

        /// <summary>
        /// This private constructor is used only by createSandbox.
        /// </summary>
        private TestifyTest() {
        }

        public TestifyTest(JSONNode inputStructure) {
            Id = inputStructure["id"].AsInt;

            JSONArray surveyQuestions = inputStructure["survey_questions"].AsArray;

            int questionsCount = surveyQuestions.Count;
            Questions = new TestifyQuestion[questionsCount];
            for(int i = 0; i < questionsCount; i++) {
                TestifyQuestion question = new TestifyQuestion();
                question.QID = surveyQuestions[i]["id"].AsInt;
                question.Question = surveyQuestions[i]["text"].Value;
                List<string> possibleAnswers = new List<string>();
                // Answers are read from the numbered keys qd1, qd2 and so on until a value is
                // empty or the literal "null". For example, qd1="Yes", qd2="No", qd3="null" gives
                // two answers, and a missing qd2 would stop after one.
                int qDIterator = 1;
                string QDn = surveyQuestions[i]["qd" + qDIterator].Value;
                while(!string.IsNullOrEmpty(QDn) && QDn != "null") {
                    possibleAnswers.Add(QDn);
                    qDIterator++;
                    QDn = surveyQuestions[i]["qd" + qDIterator].Value;
                }
                question.PossibleAnswers = possibleAnswers.ToArray();
                Questions[i] = question;
            }
        }

        // Checks whether any critical session data is missing and returns true
        // if this is the case
        public bool isSessionDataIncomplete() {
           // Only a null Questions array counts as incomplete, so the sandbox's empty array
           // passes.
           return Questions == null;
        }

        // Creates a sandbox (mock) test object to be used in case of failure
        // to retrieve actual info from the server responce
        public static TestifyTest createSandbox() {
            TestifyTest test = new TestifyTest();
            test.Id = 0;
            test.Questions = new TestifyQuestion[0];
            return test;
        }
    }


    [Serializable]
    public class TestifyQuestion {
        /// <summary>
        /// -1 marks a question whose id was never set.
        /// </summary>
        public int QID = -1;
        public string Question;
        public string[] PossibleAnswers;

        public TestifyQuestion() {
        }

        public TestifyQuestion(int qid, string question, string[] possibleAnswers) {
            QID = qid;
            Question = question;
            PossibleAnswers = possibleAnswers;
        }
    }
}
