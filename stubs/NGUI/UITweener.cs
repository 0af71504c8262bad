// Stand-in for NGUI's UITweener: base of the tweens; plays once forward or backward on unscaled time.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float delay = 0f;

    float mFactor = 0f;
    float mDirection = 1f;   // +1 forward, -1 reverse
    float mDelayLeft = 0f;
    bool mStarted = false;


    /// <summary>The value at factor 0..1; subclasses apply it to their target.</summary>
    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>
    /// The factor reaches OnUpdate linearly here, whereas NGUI's UITweener first passes it through
    /// its animation curve, which eases by default.
    /// </summary>
    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    public void PlayForward() { Play(true); }


    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        mStarted = false;
        enabled = true;
    }

    protected void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= dt;
            if (mDelayLeft > 0f) return;
            dt = -mDelayLeft;
            mDelayLeft = 0f;
        }

        float step = duration > 0f ? dt / duration : 1f;
        mFactor = Mathf.Clamp01(mFactor + mDirection * step);
        bool finished = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
        Sample(mFactor, finished);
        if (finished)
        {
            mStarted = false;
            enabled = false;
        }
    }
}
