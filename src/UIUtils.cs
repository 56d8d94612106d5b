using UnityEngine;

public class UIUtils
{
    /// <summary>
    /// The descendant at path ("a/b"), or null with an error logged.
    /// </summary>
    public static GameObject Find(GameObject parent, string path)
    {
        Transform child = parent.transform.Find(path);
        if (child == null)
        {
            OutLog.Error(parent.name, "cannot find " + path);
            return null;
        }
        return child.gameObject;
    }

    /// <summary>
    /// Puts go and all its children on the UI camera's layer, so that the camera draws them and
    /// NGUI delivers their touches. Depth within the view layer is ViewManager's job.
    /// </summary>
    public static void SetLayer(GameObject go, ViewLayer layer)
    {
        if (ViewTree.go != null)
        {
            NGUITools.SetLayer(go, ViewTree.go.layer);
        }
    }
}
