// Stand-in for NGUI's UITweener: once begun, plays over `duration` seconds of real time with an easing method, then stops.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseInOut, BounceIn }

    public Method method = Method.Linear;
    public float duration = 1f;
    float mFactor;
    float mLast;
    bool mPlaying;

    // Rewinds to the start value; an enabled tween plays on from there.
    public void ResetToBeginning()
    {
        mFactor = 0f;
        mLast = Time.realtimeSinceStartup;
        Sample(0f);
    }

    public void Update()
    {
        if (!mPlaying) return;
        float now = Time.realtimeSinceStartup;
        mFactor = duration > 0f ? Mathf.Clamp01(mFactor + (now - mLast) / duration) : 1f;
        mLast = now;
        Sample(Ease(mFactor));
        if (mFactor >= 1f) mPlaying = false;
    }

    float Ease(float t)
    {
        switch (method)
        {
            case Method.EaseIn: return t * t;
            case Method.EaseInOut: return t * t * (3f - 2f * t);
            case Method.BounceIn: return 1f - Bounce(1f - t);
            default: return t;
        }
    }

    // Eases out with three shrinking bounces: 0 at t=0, 1 at t=1.
    static float Bounce(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    protected abstract void Sample(float factor);

    // Gets or adds the tween on go and restarts it from now.
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tw = go.GetComponent<T>();
        if (tw == null) tw = go.AddComponent<T>();
        tw.duration = duration;
        tw.mFactor = 0f;
        tw.mLast = Time.realtimeSinceStartup;
        tw.mPlaying = true;
        tw.enabled = true;
        return tw;
    }

    // A duration of 0 jumps to the end value at once.
    protected void FinishIfInstant()
    {
        if (duration <= 0f) Update();
    }
}
