// Stand-in for NGUI's UISlider: a 0..1 value; a changed value runs onChange, the end of a drag calls onDragFinished.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public delegate void OnDragFinished();

    public List<EventDelegate> onChange = new List<EventDelegate>();
    public OnDragFinished onDragFinished;
    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            value = Mathf.Clamp01(value);
            if (mValue == value) return;
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }
}
