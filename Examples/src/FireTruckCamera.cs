/*
 * Samples the horizontal and vertical axes each frame into a local vector.
 */
using UnityEngine;

public class FireTruckCamera : MonoBehaviour
{
    private void Update()
    {
        Vector2 joystick = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
    }
}
