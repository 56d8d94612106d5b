// Stand-in for NGUI's UIPanel: the alpha, draw depth and clipping window of a group of widgets.
using UnityEngine;

public class UIPanel : UIRect
{
    public int depth;
    public Vector2 clipOffset;
    public float width = 100f;
    float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}
