using UnityEngine;

/// <summary>
/// Holds the materials that props may wear; needs one instance in the scene.
/// </summary>
public class VisualController : MonoBehaviour
{
    private static VisualController instance;

    [SerializeField] private Material[] materials;

    private void Awake()
    {
        instance = this;
    }

    public static Material GetRandom()
    {
        return instance.materials[Random.Range(0, instance.materials.Length)];
    }
}
