// Stand-in for Unity's cameras, renderers and colliders: they hold the values the code sets and reads; nothing is drawn or simulated.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    // Cameras are treated as orthographic (the game is 2D): orthographicSize is half the view height in world units.
    public class Camera : Component
    {
        public float orthographicSize = 5;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public float aspect => (float)Screen.width / Screen.height;

        // The first active camera tagged "MainCamera".
        public static Camera main => StandIn.objects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var offset = new Vector3((p.x / Screen.width * 2 - 1) * orthographicSize * aspect, (p.y / Screen.height * 2 - 1) * orthographicSize, p.z);
            return transform.position + transform.rotation * offset;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((v.x / (orthographicSize * aspect) + 1) / 2 * Screen.width, (v.y / orthographicSize + 1) / 2 * Screen.height, v.z);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        [System.NonSerialized] Material own;   // like Unity, .material is this renderer's own copy, made on first use
        public Material sharedMaterial;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material material
        {
            get
            {
                if (own == null) { own = new Material { color = sharedMaterial?.color ?? Color.white }; sharedMaterial = own; }
                return own;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text;
    }

    public class BoxCollider : Component
    {
        public Vector3 size = Vector3.one;
    }

    public class CircleCollider2D : Component { }
}
