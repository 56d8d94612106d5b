// Stand-in for NGUI's TweenScale: tweens its object's local scale.
using UnityEngine;

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float factor)
    {
        transform.localScale = from + (to - from) * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tw = Begin<TweenScale>(go, duration);
        tw.from = go.transform.localScale;
        tw.to = scale;
        tw.FinishIfInstant();
        return tw;
    }
}
