using UnityEngine;

namespace TalmeDor.GUIObjects
{
    [RequireComponent(typeof(TestifyRootGUIMaker))]
    /// <summary>
    /// Base class for the main GUI objects excluding those displayed on the main game screen, 
    /// for example the Testify message board
    /// </summary>
    public abstract class TestifyMainGUIWindow : TestifyLinkedGUI
    {
        /// <summary>
        /// The component is added at runtime as well, in case the object was built without the
        /// required attribute taking effect.
        /// </summary>
        public override void initWithTestify(Testify instance)
        {
            base.initWithTestify(instance);
            
            if(gameObject.GetComponent<TestifyRootGUIMaker>() == null)
            {
                gameObject.AddComponent<TestifyRootGUIMaker>();
            }
        }

        /// <summary>
        /// This function will ensure that this window will appear in front of all others
        /// </summary>
        protected void makeHighestCanvas()
        {
            gameObject.GetComponent<TestifyRootGUIMaker>().makeHighestCanvas();
        }
    }
}
