using UnityEngine;

namespace TalmeDor.GUIObjects.Survey.Questions
{
    /// <summary>
    /// Keeps at most one of its buttons selected and reports which. The buttons are copies of
    /// ButtonTemplate, one per option, made by setOptions.
    /// </summary>
    public sealed class TestifyExclusiveButtonGroup : MonoBehaviour
    {
        public delegate void ButtonSelectedDel(int index);
        public event ButtonSelectedDel ButtonSelectedEvent;

        public TestifyExclusiveButton ButtonTemplate;
        private TestifyExclusiveButton[] _buttons = new TestifyExclusiveButton[0];

        public void setOptions(string[] labels)
        {
            // Destroy is deferred, so the old buttons are dropped from the array rather than
            // counted from the children.
            foreach (TestifyExclusiveButton button in _buttons)
            {
                Destroy(button.gameObject);
            }

            _buttons = new TestifyExclusiveButton[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                _buttons[i] = Instantiate(ButtonTemplate);
                _buttons[i].transform.SetParent(this.transform, false);
                _buttons[i].Index = i;
                _buttons[i].Parent = this;
                _buttons[i].TextLabel.text = labels[i];
                _buttons[i].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// A button that selected itself passes markButton false; every other button is unselected.
        /// </summary>
        public void selectButton(int index, bool markButton)
        {
            for (int i = 0; i < _buttons.Length; i++)
            {
                if (i != index)
                {
                    _buttons[i].markAsUnSelected();
                }
                else if (markButton)
                {
                    _buttons[i].markAsSelected();
                }
            }

            if (ButtonSelectedEvent != null)
            {
                ButtonSelectedEvent(index);
            }
        }
    }
}
