// Stand-in for NGUI's UIRect: the common base of panels and widgets, whose alpha TweenAlpha drives.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}
