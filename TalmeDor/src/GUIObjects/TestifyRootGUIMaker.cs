using UnityEngine;

namespace TalmeDor.GUIObjects
{
    public sealed class TestifyRootGUIMaker : MonoBehaviour
    {
		// This component should always be visible as the top level canvas
		// This script will replace the Z order to 1 higher than the highest
		// canvas, so that it is always on top.
        public bool AutoMakeRootOnEnable = true;

        void OnEnable()
        {
            if(AutoMakeRootOnEnable)
            {
                makeHighestCanvas();
            }
        }

        /// <summary>
        /// Raises this canvas above every active canvas found. Negative orders count as 0, so the
        /// result is at least 1. Calling it again while already on top still raises it by one.
        /// </summary>
        public void makeHighestCanvas()
        {
            Canvas[] allCanvases = FindObjectsOfType(typeof(Canvas)) as Canvas[];
            
            int maxZ = 0;

            foreach(Canvas thisCanvas in allCanvases)
            {
                if(thisCanvas.sortingOrder > maxZ)
                {
                    maxZ = thisCanvas.sortingOrder;
                }
            }

            // Now add one to ensure we are in front.
            GetComponent<Canvas>().sortingOrder = maxZ + 1;
        }
    }
}
