using UnityEngine;

namespace TalmeDor.GUIObjects
{
    /// <summary>
    /// Base class for all GUI classes that are managed by an instance of Testify
    /// </summary>
    public abstract class TestifyLinkedGUI : MonoBehaviour
    {
        /// <summary>
        /// The managing instance of Testify
        /// </summary>
        protected Testify TestifyInstance;

        /// <summary>
        /// Overrides must call the base method so TestifyInstance is set.
        /// </summary>
        public virtual void initWithTestify(Testify instance)
        {
            TestifyInstance = instance;
        }
    }
}
