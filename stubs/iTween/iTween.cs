// Stand-in for the iTween plug-in: RotateAdd turns an object by an amount over a time.
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 amount;
    float time;
    float elapsed;
    float appliedFraction;

    /// <summary>Turns target by amount (euler degrees, self space) spread over time seconds of scaled time.</summary>
    public static void RotateAdd(GameObject target, Vector3 amount, float time)
    {
        if (target == null) return;
        iTween tween = target.AddComponent<iTween>();
        tween.amount = amount;
        tween.time = time;
        tween.elapsed = 0f;
        tween.appliedFraction = 0f;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        float step = t - appliedFraction;
        if (step > 0f)
        {
            transform.Rotate(amount * step);
            appliedFraction = t;
        }
        if (t >= 1f) Destroy(this);
    }
}
