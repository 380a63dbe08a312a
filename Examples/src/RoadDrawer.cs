using UnityEngine;

/// <summary>
/// Editor view of the lanes: each child is a lane drawn as arrows between its children in sibling
/// order.
/// </summary>
public class RoadDrawer : MonoBehaviour
{
    [SerializeField] private Color leftColor = Color.green;
    [SerializeField] private Color rightColor = Color.red;

    //Draws the lines of the road, there are two lanes, the path of each car is decided by the user, so may be incorrect. (Not code wise)
    private void OnDrawGizmosSelected()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);

            if (child.childCount == 0)
            {
                continue;
            }

            // The first lane is drawn in leftColor and every other lane in rightColor.
            Gizmos.color = i == 0 ? leftColor : rightColor;

            Vector3 pos = child.GetChild(0).position;
            Gizmos.DrawIcon(pos, "sv_label_0", false);

            for (int c = 1; c < child.childCount; c++)
            {
                // The assignment inside the call moves pos on, so each arrow starts where the last
                // one ended.
                DrawArrowGizmo(pos, pos = child.GetChild(c).position);
            }
        }
    }

    //Draws an arrow direction.
    private void DrawArrowGizmo(Vector3 pointA, Vector3 pointB)
    {
        Gizmos.DrawLine(pointA, pointB);
        Gizmos.DrawIcon(pointB, "sv_label_0", false);
        DrawArrow.ForGizmo(Vector3.Lerp(pointA, pointB, .5f), (pointB - pointA).normalized, 7, 20);
    }
}
