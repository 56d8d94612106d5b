using System;
using UnityEngine;

/// <summary>
/// The game's own NGUI button. NGUI's OnClick/OnPress messages on this object reach onClick and
/// onPress with the button's GameObject. The labels are the children named "Label" and
/// "LabelClick" (without a "Label" child, the first UILabel below the button), looked up on first
/// use; a child named "HighLight" is what SetHighLightState shows.
/// </summary>
public class Button : MonoBehaviour
{
    public Action<GameObject> onClick;
    public Action<GameObject, bool> onPress;

    private UILabel _label;
    private UILabel _labelClick;
    private GameObject highLight;
    private bool partsFound;

    public UILabel label
    {
        get { FindParts(); return _label; }
    }

    public UILabel labelClick
    {
        get { FindParts(); return _labelClick; }
    }

    private void FindParts()
    {
        if (partsFound)
        {
            return;
        }
        partsFound = true;
        Transform t = transform.Find("Label");
        UILabel[] labels = GetComponentsInChildren<UILabel>(true);
        _label = t != null ? t.GetComponent<UILabel>() : (labels.Length > 0 ? labels[0] : null);
        Transform tc = transform.Find("LabelClick");
        _labelClick = tc != null ? tc.GetComponent<UILabel>() : null;
        Transform hl = transform.Find("HighLight");
        highLight = hl != null ? hl.gameObject : null;
    }

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    private void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetHighLightState(bool isHighLight)
    {
        FindParts();
        if (highLight != null)
        {
            highLight.SetActive(isHighLight);
        }
    }
}
