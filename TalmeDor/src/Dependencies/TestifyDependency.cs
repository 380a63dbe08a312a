/*
 * Contract for a startup dependency that is initialised by a fire-and-forget call or by a waitable
 * coroutine, each reporting success or a failure message through a callback.
 */
using UnityEngine;
using System.Collections;

namespace TalmeDor.Dependencies
{

    /// <summary>
    /// Testify dependency result.
    /// </summary>
    public delegate void TestifyDependencyResultDel( bool success, string message );

	public interface ITestifyDependency
	{
        void initImmediate( TestifyDependencyResultDel callback );

        IEnumerator initWithWait( TestifyDependencyResultDel callback );

        string getDependencyDescriptionText();

	}

}
