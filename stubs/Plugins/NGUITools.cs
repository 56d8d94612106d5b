// Stand-in for NGUI's NGUITools: the helpers this game calls (show/hide, add a prefab as a child, remove a component, set layers).
using UnityEngine;

public static class NGUITools
{
    public static void SetActive(Component c, bool state)
    {
        if (c != null) c.gameObject.SetActive(state);
    }

    public static void RemoveComponent<T>(GameObject go) where T : Component
    {
        T c = go != null ? go.GetComponent<T>() : null;
        if (c != null) Object.Destroy(c);
    }

    // A copy of prefab under parent, at the parent's origin and scale 1, on the parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            SetLayer(go, parent.layer);
        }
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        for (int i = 0; i < go.transform.childCount; i++) SetLayer(go.transform.GetChild(i).gameObject, layer);
    }
}
