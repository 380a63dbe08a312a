using UnityEngine;

/// <summary>
/// The direction the world runs in. It is static, so it survives scene reloads.
/// </summary>
public static class WorldController
{
    public static Vector3 targetDirection = Vector3.forward;

    public static void UpdateDirection(Vector3 direction)
    {
        targetDirection = direction;
    }
}
