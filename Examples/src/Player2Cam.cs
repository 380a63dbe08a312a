/*
 * A look camera driven by mouse or controller. Each frame it uses whichever device last moved past
 * a threshold, scales and smooths that input, and adds it to clamped yaw and pitch totals. It then
 * builds the local rotation from pitch about the base orientation's right axis, the base
 * orientation itself, and yaw about world up. Start captures the base orientation.
 */
using UnityEngine;

public class Player2Cam : MonoBehaviour
{
    [SerializeField]
    private Vector2 controllerSensitivity = Vector2.one;
    [SerializeField]
    private Vector2 sensitivity = new Vector2(2f, 2f);
    [SerializeField]
    private Vector2 smoothing = new Vector2(3f, 3f); // the degree of smoothing applied to the mouse movement
    [SerializeField]
    private float xClamp = 180f;
    [SerializeField]
    private Vector2 yClamp = new Vector2(-90f, 90f);

    [SerializeField]
    private Vector2 targetDirection;
    [SerializeField]
    private Vector2 targetCharacterDirection;

    private Vector2 _mouseAbsolute;                            // the overall rotation of the mouse
    private Vector2 _smoothMouse;                              // the current (smoothed) movement of the mouse
    private bool usingMouse = true;

    private void Start()
    {
        targetDirection = transform.localRotation.eulerAngles;
    }

    private void Update()
    {
        Vector2 look;
        Vector2 mouse = new Vector2(Input.GetAxisRaw("Mouse X"), Input.GetAxisRaw("Mouse Y"));
        // Controller pitch is multiplied by Globals.inversion.
        Vector2 controller = new Vector2(Input.GetAxisRaw("AimH") * controllerSensitivity.x, Input.GetAxisRaw("AimV") * controllerSensitivity.y * Globals.inversion);

        // The device in use stays active until the other exceeds 0.3 in squared length, about 0.55
        // in magnitude.
        if (usingMouse)
        {
            look = mouse;
            if (controller.sqrMagnitude > 0.3f)
            {
                usingMouse = false;
            }
        }
        else
        {
            look = controller;
            if (mouse.sqrMagnitude > 0.3f)
            {
                usingMouse = true;
            }
        }

        Quaternion targetOrientation = Quaternion.Euler(targetDirection);
        // Input is scaled by sensitivity times smoothing, then closes a third of the gap per frame
        // with smoothing 3. A steady raw 1 at sensitivity 2 gives targets of 6: first 2, then
        // 3.33, converging on 6.
        look = Vector2.Scale(look, new Vector2(sensitivity.x * smoothing.x, sensitivity.y * smoothing.y));
        _smoothMouse.x = Mathf.Lerp(_smoothMouse.x, look.x, 1f / smoothing.x);
        _smoothMouse.y = Mathf.Lerp(_smoothMouse.y, look.y, 1f / smoothing.y);
        _mouseAbsolute += _smoothMouse;

        // 360 or more leaves yaw unlimited; 180 limits it to ±90.
        if (xClamp < 360f)
        {
            _mouseAbsolute.x = Mathf.Clamp(_mouseAbsolute.x, -xClamp * 0.5f, xClamp * 0.5f);
        }

        // Limits are halved, so the default -90..90 allows pitch of ±45.
        _mouseAbsolute.y = Mathf.Clamp(_mouseAbsolute.y, yClamp.x * 0.5f, yClamp.y * 0.5f);

        // Order matters: pitch, then base orientation, then yaw, so yaw is not tilted by pitch.
        Quaternion xRotation = Quaternion.AngleAxis(-_mouseAbsolute.y, targetOrientation * Vector3.right);
        transform.localRotation = xRotation;
        transform.localRotation *= targetOrientation;

        // rotate whole body around on the Y-axis
        Quaternion yRotation = Quaternion.AngleAxis(_mouseAbsolute.x, transform.InverseTransformDirection(Vector3.up));
        transform.localRotation *= yRotation;
    }
}
