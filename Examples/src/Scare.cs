using UnityEngine;

/// <summary>
/// Jump scare: shows its picture for a moment with a scream; needs one instance in the scene.
/// </summary>
public class Scare : MonoBehaviour
{
    private static Scare instance;

    [SerializeField] private GameObject picture;
    [SerializeField] private float duration = 1f;

    private void Awake()
    {
        instance = this;
    }

    public static void Show()
    {
        instance.picture.SetActive(true);
        instance.CancelInvoke("Hide");
        instance.Invoke("Hide", instance.duration);
        AudioManager.Play(AudioManager.Sounds.Scare);
    }

    private void Hide()
    {
        picture.SetActive(false);
    }
}
