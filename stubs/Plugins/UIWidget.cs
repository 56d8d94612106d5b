// Stand-in for NGUI's UIWidget: a drawn UI element's colour (alpha is its a) and pixel size; nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
    public Color color = new Color(1f, 1f, 1f, 1f);
    public int width = 100;
    public int height = 100;

    public override float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }
}
