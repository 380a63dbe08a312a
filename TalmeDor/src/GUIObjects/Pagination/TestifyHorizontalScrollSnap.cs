using UnityEngine;
using UnityEngine.EventSystems;

namespace TalmeDor.GUIObjects.Pagination
{
    /// <summary>
    /// Pages are the children of the scroll rect's content, laid side by side one screen apart. A drag
    /// shorter than SwipeThreshold is swallowed; a longer one turns one page in its direction.
    /// </summary>
    [RequireComponent(typeof(TestifyScrollRect))]
    public class TestifyHorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public delegate void ChangedPageDel(int page);
        public event ChangedPageDel ChangedPageEvent;

        public float SwipeThreshold = 50;

        private TestifyScrollRect _scrollRect;
        private int _currentScreen;
        private float _dragStartX;

        private void Awake()
        {
            _scrollRect = GetComponent<TestifyScrollRect>();

            for (int i = 0; i < getMaxScreens(); i++)
            {
                ((RectTransform)_scrollRect.content.GetChild(i)).anchoredPosition = new Vector2(i * Screen.width, 0);
            }
        }

        public int getMaxScreens()
        {
            return _scrollRect.content.childCount;
        }

        public void resetToFirstPage()
        {
            goToScreen(0);
        }

        private void goToScreen(int page)
        {
            page = Mathf.Clamp(page, 0, getMaxScreens() - 1);
            _scrollRect.content.anchoredPosition = new Vector2(-page * Screen.width, 0);

            if (page != _currentScreen)
            {
                _currentScreen = page;

                if (ChangedPageEvent != null)
                {
                    ChangedPageEvent(page);
                }
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            _dragStartX = eventData.position.x;
            // The scroll rect receives each drag before this component, so the flag set here
            // covers the first drag event and the one set in OnDrag the next.
            _scrollRect.DisableDragFrame = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            _scrollRect.DisableDragFrame = Mathf.Abs(eventData.position.x - _dragStartX) < SwipeThreshold;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            float distance = eventData.position.x - _dragStartX;

            if (distance <= -SwipeThreshold)
            {
                goToScreen(_currentScreen + 1);
            }
            else if (distance >= SwipeThreshold)
            {
                goToScreen(_currentScreen - 1);
            }
            else
            {
                goToScreen(_currentScreen);
            }
        }
    }
}
