using TalmeDor.GUIObjects.Survey.Questions;
using TalmeDor.SessionClasses;
using TalmeDor.TestifyDataObjects;
using UnityEngine.UI;

namespace TalmeDor.GUIObjects
{
    /// <summary>
    /// Shows the test's survey one question per page. Choosing an answer turns the page, and the
    /// answer to the last question steps the journey on.
    /// </summary>
    public sealed class TestifyTesterSurveyGUI : TestifyMainGUIWindow
    {
        public Text QuestionText;
        public TestifyExclusiveButtonGroup AnswerGroup;

        private TestifyQuestion[] _questions;
        private TestifyQuestionAnswer[] _answers = new TestifyQuestionAnswer[0];
        private int _currentQuestion;

        private void Awake()
        {
            Tools.TestifyTools.assertIfNull("TestifyTesterSurveyGUI", QuestionText, AnswerGroup);
            AnswerGroup.ButtonSelectedEvent += handleAnswerSelected;
        }

        public void initWithQuestions(TestifyQuestion[] questions)
        {
            _questions = questions;
            _answers = new TestifyQuestionAnswer[questions.Length];
            for (int i = 0; i < questions.Length; i++)
            {
                _answers[i] = new TestifyQuestionAnswer(questions[i].QID, -1);
            }
            showQuestion(0);
        }

        private void showQuestion(int index)
        {
            _currentQuestion = index;
            QuestionText.text = _questions[index].Question;
            AnswerGroup.setOptions(_questions[index].PossibleAnswers);
        }

        private void handleAnswerSelected(int answer)
        {
            _answers[_currentQuestion].Answer = answer;

            if (_currentQuestion + 1 < _questions.Length)
            {
                showQuestion(_currentQuestion + 1);
            }
            else
            {
                TestifyInstance.transitionToNextUserJourneyState();
            }
        }

        /// <summary>
        /// True as well when there are no questions, before any survey is shown.
        /// </summary>
        public bool isAllQuestionsAnswered()
        {
            return System.Array.TrueForAll(_answers, answer => answer.Answer != -1);
        }

        public TestifyQuestionAnswer[] getAnswers()
        {
            return _answers;
        }
    }
}
