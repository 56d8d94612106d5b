// Stand-in for the Fastbuild.Res.UpdateView plug-in component, which main.cs only removes from the UI root.
using UnityEngine;

namespace Fastbuild.Res
{
    public class UpdateView : MonoBehaviour { }
}
