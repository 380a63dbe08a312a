/*
 * A free camera that starts disabled. When enabled, it copies the main camera's pose and field of
 * view, then glides over one second to the pose it had at Awake. After that, input pans it across
 * the horizontal plane.
 */
using UnityEngine;

public class LotCamera : MonoBehaviour
{
    [SerializeField]
    private float speed = 256f;

    private Camera cam;
    private bool inPlace = false;
    private float activeTime = 0f;
    private Quaternion enableRot, targetRot;
    private Vector3 enablePos, targetPos;

    void Awake()
    {
        cam = GetComponent<Camera>();

        targetPos = transform.position;
        targetRot = transform.rotation;

        // The target pose is captured first. Disabling stops Update until other code enables this
        // component.
        enabled = false;
    }

    private void OnEnable()
    {
        cam.orthographic = false;
        cam.fieldOfView = Camera.main.fieldOfView;
        transform.position = Camera.main.transform.position;
        transform.rotation = Camera.main.transform.rotation;
        enablePos = transform.position;
        enableRot = transform.rotation;
        inPlace = false;
        activeTime = 0f;
        cam.enabled = true;
    }

    void Update()
    {
        if (!inPlace)
        {
            activeTime += Time.deltaTime;
            // activeTime is the lerp factor itself, so the glide takes exactly one second and ends
            // on the target.
            transform.position = Vector3.Lerp(enablePos, targetPos, activeTime);
            transform.rotation = Quaternion.Lerp(enableRot, targetRot, activeTime);
            if (activeTime >= 1f)
            {
                inPlace = true;
            }
            else
            {
                return;
            }
        }

        float x = Input.GetAxisRaw("Horizontal");
        float y = Input.GetAxisRaw("Vertical");

        // Boost doubles the pan speed, from 256 to 512 units/s.
        float move = speed * Time.deltaTime * (Input.GetButton("Boost") ? 2 : 1);
        // Directions are flattened but not normalised, so panning slows as the camera pitches down
        // and stops when it looks straight down.
        transform.Translate(Vector3.ProjectOnPlane(transform.forward, Vector3.up) * y * move, Space.World);
        transform.Translate(Vector3.ProjectOnPlane(transform.right, Vector3.up) * x * move, Space.World);
    }
}
