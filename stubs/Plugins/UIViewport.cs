// Stand-in for NGUI's UIViewport (fits a camera's view rect to UI corners): only held, never called, by UIModel.
using UnityEngine;

public class UIViewport : MonoBehaviour { }
