using UnityEngine;

public class Bank : MonoBehaviour
{

    /// <summary>
    /// The scale jumps at once, then the tween brings it back to one.
    /// </summary>
    void CollectCoin()
    {
        // Squash property
        transform.localScale = new Vector3(1.5f, 1.25f, 1.5f);

        // Begins an animation that interpolates the scale vector.
        Tween.ScaleTo(gameObject, Vector3.one, 1f, Tween.EaseType.ElasticOut);
    }

    void Update()
    {
        // Pressing Y runs the squash.
        if(Input.GetKeyDown(KeyCode.Y))
            CollectCoin();
    }

}
