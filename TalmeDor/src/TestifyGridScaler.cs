using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Testify helper script that sorts orientation for grids, as there is no GridLayout.PercentualX
/// When attached also needs Unity GridLayoutGroup
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(GridLayoutGroup))]
public class TestifyGridScaler : MonoBehaviour
{
	/// <summary>
	/// The percentage scaling to be used in potrait and landascape modes
	/// </summary>
	public Vector2 PercentageScaling = new Vector2(50, 100);

	/// <summary>
	/// Waits until the end of the frame so the layout has finished sizing the rect before the cells
	/// are recalculated.
	/// </summary>
	IEnumerator delayedRecalculate()
	{
		yield return new WaitForEndOfFrame();
		
		recalculateCellSize();
	}
	
	void OnRectTransformDimensionsChange()
	{
		recalculateCellSize();
	}
	
	public void recalculateCellSize()
	{
		GridLayoutGroup currentGrid = GetComponent<GridLayoutGroup>();

		RectTransform rect = GetComponent<RectTransform>();

		bool isLandscape = rect.rect.width > rect.rect.height;
		
		Vector2 scalingVector = Vector2.zero;

		// The percentages swap with orientation. For example, with (50, 100) on an 800×400
		// landscape rect, cells are 400×400; on a 400×800 portrait rect they are 400×400.
		scalingVector.x = rect.rect.width * (isLandscape ? PercentageScaling.x : PercentageScaling.y) / 100;
		scalingVector.y = rect.rect.height * (isLandscape ? PercentageScaling.y : PercentageScaling.x) / 100;

		// apply new size
		currentGrid.cellSize = scalingVector;
	}
}
