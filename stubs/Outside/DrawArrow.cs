// Stand-in for DrawArrow (the common gizmo arrow helper): a line with a two-stroke arrow head.
using UnityEngine;

public static class DrawArrow
{
    // Draws direction from pos, and a head of headLength whose strokes open headAngle degrees either side.
    public static void ForGizmo(Vector3 pos, Vector3 direction, float headLength = 0.25f, float headAngle = 20f)
    {
        Vector3 tip = pos + direction;
        Gizmos.DrawLine(pos, tip);
        Quaternion look = Quaternion.LookRotation(direction);
        Gizmos.DrawLine(tip, tip + look * Quaternion.Euler(0, 180 + headAngle, 0) * Vector3.forward * headLength);
        Gizmos.DrawLine(tip, tip + look * Quaternion.Euler(0, 180 - headAngle, 0) * Vector3.forward * headLength);
    }
}
