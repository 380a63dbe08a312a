using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalmeDor.GUIObjects.Pagination
{
    /// <summary>
    /// This is a specialized type of Scroll Rect which can be easily hijacked (disabled) by other systems
    /// (like the TestifyHorizontalScrollSnap) when it would try to handle the Drag. For the snap, you would disable
    /// this even before SOME dragging above a threshold should occur and trigger a snap instead, based on how much you drag.
    /// </summary>
    public class TestifyScrollRect : ScrollRect
    {
        /// <summary>
        /// Set this flag to true, to disable the next drag event. This method is used by certain other systems that need to hijack the drag
        /// and use a threshold or similar to determine WHEN the drag should start. WHEN it starts, the other system should enable drag.
        /// </summary>
        public bool DisableDragFrame;

        public override void OnDrag(PointerEventData eventData)
        {
            // The flag swallows exactly one drag event and then clears itself. To keep suppressing
            // the drag, the owner must set it again before each event.
            if (DisableDragFrame)
            {
                DisableDragFrame = false;
                return;
            }
            base.OnDrag(eventData);
        }
    }
}
