// Stand-in for NGUI's TweenAlpha: tweens the alpha of the panel or widget on its object (else the first under it).
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect Target()
    {
        UIRect r = GetComponent<UIRect>();
        if (r != null) return r;
        UIRect[] rs = GetComponentsInChildren<UIRect>(true);
        return rs.Length > 0 ? rs[0] : null;
    }

    protected override void Sample(float factor)
    {
        UIRect r = Target();
        if (r != null) r.alpha = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tw = Begin<TweenAlpha>(go, duration);
        UIRect r = tw.Target();
        tw.from = r != null ? r.alpha : 1f;
        tw.to = alpha;
        tw.FinishIfInstant();
        return tw;
    }
}
