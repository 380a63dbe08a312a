using UnityEngine;
using UnityEngine.UI;

namespace TalmeDor.GUIObjects.Pagination
{
    [RequireComponent(typeof(HorizontalOrVerticalLayoutGroup))]
    [ExecuteInEditMode]
    public class TestifyPaginationManager : MonoBehaviour
    {
        /// <summary>
        /// Setting EditorPopulate in the inspector works as a one-shot button: Update clears it and
        /// rebuilds StartingObjects indicators, in edit mode too, since the class runs in edit
        /// mode.
        /// </summary>
        public GameObject PageIndicatorPrefab;
        public bool EditorPopulate;
        public int StartingObjects;
        public bool FillUpToSelectedIndex = true;

        void Start()
        {
            setNumObjectsTo(StartingObjects);
        }

        void Update()
        {
            if (EditorPopulate)
            {
                EditorPopulate = false;
                setNumObjectsTo(StartingObjects);
            }
        }

        /// <summary>
        /// Destroys all indicating objects and recreates them. 
        /// Because they're layed out with a layout group, it sets up their position
        /// </summary>
        /// <param name="n">number of objects</param>
        public void setNumObjectsTo(int n)
        {
            StartingObjects = n;
            if (Application.isEditor)
            {//It's messing us up because immediate doesn't consider the child count when not in editor mode. If you don't check, it will keep destroying children after the first pass/
                while (this.transform.childCount > 0)
                {
                    GameObject toDestroy = this.transform.GetChild(0).gameObject;
                    DestroyImmediate(toDestroy);
                }
            }
            else
            {
                // Destroy is deferred to the end of the frame, so childCount does not drop here. A
                // single pass over the children is needed, because a childCount loop would never
                // end.
                foreach (Transform t in this.transform)
                {
                    GameObject toDestroy = t.gameObject;
                    Destroy(toDestroy);
                }
            }
            // New indicators are added after the old ones, and the layout group positions them in
            // order. If n is zero or negative, no indicators are created.
            while (n > 0)
            {
                n--;
                GameObject newObj = Instantiate(PageIndicatorPrefab);
                newObj.transform.SetParent(this.transform, false);
            }
        }

        /// <summary>
        /// Updates the selected index with new toggles
        /// </summary>
        /// <param name="index"></param>
        public void updateSelectedIndexTo(int index)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                // Example with index 2: when filling, children 0, 1 and 2 are on; otherwise only
                // child 2. A negative index turns every child off.
                bool on = (i == index || (FillUpToSelectedIndex && i < index));
                // Every child must carry a Toggle, or this throws.
                transform.GetChild(i).GetComponent<Toggle>().isOn = on;
            }
        }
    }
}
