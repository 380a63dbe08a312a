using UnityEngine;

/// <summary>
/// Static helpers that start the Tween* components on an object and remove them again.
/// </summary>
public static class Tween
{
    public enum EaseType
    {
        Linear,
        SineOut,
        BackIn,
        BackOut,
        ElasticOut
    }

    private const float Back = 1.70158f;

    // Maps progress t (0..1) onto the eased progress; Back and Elastic overshoot on the way.
    public static float EaseValue(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.SineOut:
                return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.BackIn:
                return t * t * ((Back + 1f) * t - Back);
            case EaseType.BackOut:
                t -= 1f;
                return 1f + t * t * ((Back + 1f) * t + Back);
            case EaseType.ElasticOut:
                if (t <= 0f || t >= 1f)
                    return t <= 0f ? 0f : 1f;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * (2f * Mathf.PI / 3f)) + 1f;
            default:
                return t;
        }
    }

    // Scales from the present local scale to end.
    public static TweenScale ScaleTo(GameObject target, Vector3 end, float time, EaseType easeType)
    {
        return Scale(target, target.transform.localScale, end, time, easeType);
    }

    // Jumps to start and scales back to the present local scale.
    public static TweenScale ScaleFrom(GameObject target, Vector3 start, float time, EaseType easeType)
    {
        Vector3 end = target.transform.localScale;
        target.transform.localScale = start;
        return Scale(target, start, end, time, easeType);
    }

    private static TweenScale Scale(GameObject target, Vector3 start, Vector3 end, float time, EaseType easeType)
    {
        TweenScale tween = target.AddComponent<TweenScale>();
        tween.start = start;
        tween.end = end;
        tween.time = time;
        tween.easeType = easeType;
        return tween;
    }

    // Moves the RectTransform's anchored position from where it is now to end.
    public static TweenMoveAnchorPosition TweenMoveAnchorPosition(GameObject target, Vector2 end, float time, EaseType easeType)
    {
        TweenMoveAnchorPosition tween = target.AddComponent<TweenMoveAnchorPosition>();
        tween.end = end;
        tween.time = time;
        tween.easeType = easeType;
        return tween;
    }

    // Removes every tween running on the object; the values stay where they are.
    public static void Stop(GameObject target)
    {
        foreach (TweenBase tween in target.GetComponents<TweenBase>())
        {
            Object.Destroy(tween);
        }
    }
}
