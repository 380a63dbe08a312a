/*
 * One selectable option in a group: it tints its Image with SelectedColor or UnSelectedColor and,
 * when clicked while unselected, selects itself and reports its Index to the Parent group.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TalmeDor.GUIObjects.Survey.Questions
{
    [RequireComponent(typeof(Image))]
    public sealed class TestifyExclusiveButton : MonoBehaviour
    {
        private Image _displayImage;
        public Text TextLabel;

        /// <summary>
        /// Channels are written as 0-255 values divided by 255 to fit Unity's 0-1 colour range.
        /// </summary>
        public Color SelectedColor = new Color(231/255.0f, 163 / 255.0f, 0 / 255.0f, 1.0f);
        public Color UnSelectedColor = new Color(187 / 255.0f, 191 / 255.0f, 195 / 255.0f);
        private bool _isSelected = false;
        /// <summary>
        /// Index defaults to -1 and is the value OnClick passes to the group, so each button needs
        /// its own.
        /// </summary>
        public int Index =-1;

        [HideInInspector]
        public TestifyExclusiveButtonGroup Parent;

        private void Awake()
        {
            if (_displayImage == null)
            {
                assignDisplayImage();
            }
        }

        private void Start()
        {

        }

        private void assignDisplayImage()
        {
            _displayImage = GetComponent<Image>();
                _displayImage.color = UnSelectedColor;
        }

        public void markAsSelected()
        {
            _isSelected = true;

            // The image may not be fetched yet if this runs before Awake, so it is looked up here.
            if (_displayImage == null)
                assignDisplayImage();

            _displayImage.color = SelectedColor;
        }

        public void markAsUnSelected()
        {
            // Skipping unselected buttons means _displayImage is touched only after markAsSelected
            // has assigned it.
            if (isSelected())
            {
                _isSelected = false;
                _displayImage.color = UnSelectedColor;
            }
        }

        public void OnClick()
        {
            if (!_isSelected)
            {
                markAsSelected();
                Parent.selectButton(Index, false);
            }
        }

        public bool isSelected()
        {
            return _isSelected;
        }

    }
}
