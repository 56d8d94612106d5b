// Stand-in for NGUI's UISprite: an atlas image widget, known by its sprite name; nothing is drawn.
public class UISprite : UIWidget
{
    public string spriteName = "";
}
