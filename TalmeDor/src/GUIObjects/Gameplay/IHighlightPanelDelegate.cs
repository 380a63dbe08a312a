/*
 * Callback interface that is notified when a highlight window is dismissed.
 */
using UnityEngine;

namespace TalmeDor.GUIObjects.Gameplay
{
	public interface IHighlightPanelDelegate 
	{
		void highlightWindowDismissed();
	}
}
