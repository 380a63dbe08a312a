using UnityEngine;

/// <summary>
/// Cinematic bars: its children are shown while a cut-scene runs; needs one instance in the scene.
/// </summary>
public class UIWidescreen : MonoBehaviour
{
    private static UIWidescreen instance;

    private void Awake()
    {
        instance = this;
    }

    public static void Enable()
    {
        instance.Show(true);
    }

    public static void Disable()
    {
        instance.Show(false);
    }

    private void Show(bool show)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(show);
        }
    }
}
