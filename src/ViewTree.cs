/*
 * Static mount points for views: Awake stores this object as the default parent, and
 * GetParentObject returns mainui for MainView and that default for every other type.
 */
using UnityEngine;

public class ViewTree : MonoBehaviour
{
    public static GameObject go;
    public static GameObject mainui;
    public static GameObject defaultui;

    void Awake()
    {
        go = base.gameObject;
    }
    /// <summary>
    /// 根据界面类型获取UI挂载点
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static GameObject GetParentObject(ViewType type)
    {
        switch (type)
        {
            case ViewType.MainView:
                return mainui;
            default:
                return go;
        }
    }
}
