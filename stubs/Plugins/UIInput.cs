// Stand-in for NGUI's UIInput: a text field whose value is shown by its label (the first UILabel on or under it).
using UnityEngine;

public class UIInput : MonoBehaviour
{
    UILabel label;
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? "";
            if (label == null)
            {
                UILabel[] labels = GetComponentsInChildren<UILabel>(true);
                if (labels.Length > 0) label = labels[0];
            }
            if (label != null) label.text = mValue;
        }
    }
}
