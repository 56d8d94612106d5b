// Stand-in for NGUI's UIButton with this game's additions (soundType, SetActive): runs onClick on the OnClick message.
using System.Collections.Generic;
using UnityEngine;

public enum ButtonClickSoundType { Normal, None }

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public ButtonClickSoundType soundType = ButtonClickSoundType.Normal;

    public void OnClick()
    {
        EventDelegate.Execute(onClick);
    }

    public void SetActive(bool state)
    {
        gameObject.SetActive(state);
    }
}
