// Builds the scene Unity would load for the game: the `driver` object (AppStart, Main) with body_free, body_clone and uiroot.
using UnityEngine;

namespace Host
{
    public static class Scene
    {
        /// <summary>Builds the scene; runMode fills AppStart's run-mode field as the scene would (0 = develop).</summary>
        public static GameObject Build(int runMode = 0)
        {
            var root = new GameObject("driver");
            root.SetActive(false); // Awake waits until the scene is complete and its fields are set, as on a scene load
            root.AddComponent<AppStart>().runMode = runMode;
            Node(root, "body_free");
            Node(root, "body_clone");
            var uiroot = Node(root, "uiroot");
            var ui = Node(uiroot, "camera_ui");
            ui.AddComponent<Camera>();
            ui.AddComponent<ViewTree>();
            Node(ui, "main_ui");
            Node(ui, "default_ui").AddComponent<Fastbuild.Res.UpdateView>();
            Node(uiroot, "camera_billboard").AddComponent<Camera>();
            Node(uiroot, "camera_ui_model").AddComponent<Camera>();
            root.AddComponent<Main>();
            root.SetActive(true);
            return root;
        }

        static GameObject Node(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parent = parent.transform;
            return go;
        }
    }
}
