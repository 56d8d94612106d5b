// Stand-in for NGUI's UILabel: a text widget holding its text and effect colour; nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
    public string text = "";
    public Color effectColor = new Color(0f, 0f, 0f, 1f);
}
