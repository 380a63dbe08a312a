/*
 * Shows the intro guide and, once the user pages to the last screen of HorizontalPanel, listens
 * for a shake that starts the session the same way the start button does. _isListening tracks the
 * shake subscription, and every path that ends or restarts listening removes the handler and
 * clears the flag together, so this screen holds at most one subscription.
 */
using TalmeDor.GUIObjects.Pagination;
using TalmeDor.SessionClasses;
using UnityEngine;

namespace TalmeDor.GUIObjects
{
    [RequireComponent(typeof(AudioSource))]
    public sealed class TestifyIntroScreen : TestifyMainGUIWindow
    {
        public UnityEngine.GameObject GuidePanel;
        public TestifyHorizontalScrollSnap HorizontalPanel;
        private bool _isListening = false;

        private void Awake()
        {
            Tools.TestifyTools.assertIfNull("Intro Screen", GuidePanel, HorizontalPanel);
            Tools.TestifyTools.replaceAllMergeTagsUnderGameObject(this.gameObject);
            HorizontalPanel.ChangedPageEvent += handleChangedPageEvent;
        }

        private void Start()
        {
            GuidePanel.SetActive(true);
        }

        private void OnEnable()
        {

        }


        private void handleChangedPageEvent(int page)
        {
            // Pages are zero-based, so with 4 screens the shake handler is attached on page 3.
            if (!_isListening && page+1 == HorizontalPanel.getMaxScreens())
            {
                _isListening = true;
                TestifyActivationListener.ShakeActivationEvent += handleShakeActivationEvent;
            }
        }


        public void reset()
        {
            GuidePanel.SetActive(true);
            HorizontalPanel.resetToFirstPage();
        }

        public void setupForSessionReady()
        {
            // The handler goes with the flag, so reaching the last page again subscribes it once.
            TestifyActivationListener.ShakeActivationEvent -= handleShakeActivationEvent;
            _isListening = false;
            GuidePanel.SetActive(true);
        }

        private void handleShakeActivationEvent()
        {
            // Unsubscribing before starting gameplay keeps a second shake from starting another
            // session.
            TestifyActivationListener.ShakeActivationEvent -= handleShakeActivationEvent;
            _isListening = false;
            OnClickStartGameplay();
        }

        public void OnClickStartGameplay()
        {
            // A tapped start also ends the shake listening, so a later shake starts no session.
            TestifyActivationListener.ShakeActivationEvent -= handleShakeActivationEvent;
            _isListening = false;
            this.gameObject.SetActive(false);
            Testify.startSession();
        }

        private void OnDestroy()
        {
            // The event is static, so without this the destroyed screen would stay subscribed.
            TestifyActivationListener.ShakeActivationEvent -= handleShakeActivationEvent;
        }
    }
}
