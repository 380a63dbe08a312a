/*
 * Editor-only gizmo that draws the child nodes as one closed loop, with arrows showing the walking
 * order.
 */
using UnityEngine;

public class SidewalkDrawer : MonoBehaviour
{
    //Draws the sidewalk.
    private void OnDrawGizmosSelected()
    {
        if (transform.childCount == 0)
        {
            return;
        }

        Gizmos.color = Color.cyan;

        Vector3 pos = transform.GetChild(0).position;
        Gizmos.DrawIcon(pos, "sv_label_0", false);

        for (int c = 1; c < transform.childCount; c++)
        {
            // The assignment inside the call runs after the old pos is passed, so each arrow
            // starts at the previous child and pos advances to the current one.
            DrawArrowGizmo(pos, pos = transform.GetChild(c).position);
        }

        // Closing segment from the last child back to the first, matching the wrap Person
        // performs.
        DrawArrowGizmo(pos, transform.GetChild(0).position);
    }

    //Draws the arrow direction.
    private void DrawArrowGizmo(Vector3 pointA, Vector3 pointB)
    {
        Gizmos.DrawLine(pointA, pointB);
        Gizmos.DrawIcon(pointB, "sv_label_0", false);
        DrawArrow.ForGizmo(Vector3.Lerp(pointA, pointB, .5f), (pointB - pointA).normalized, 7, 20);
    }
}
