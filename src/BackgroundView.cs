/*
 * Shows a non-full-screen view on the base UI layer. Once its prefab loads, the view's object is
 * registered as ViewManager.background. Init adds an oversized child with a collider, so touches
 * anywhere on screen land on this view.
 */
using UnityEngine;

public class BackgroundView : BaseView<BackgroundView> {
	private Transform _pointer;
	private UILabel lblText;
	
	private uint _timerId = 0;
	
	public override string prefabName{
		get{
			return "BackgroundView";
		}
	}
	
	public override bool isFullUI{
		get{
			return false;
		}
	}
	
	public override ViewType viewType {
		get{
			return ViewType.NormalView;
		}
	}
	
	public override ViewLayer layerType {
		get{
			return ViewLayer.BaseUI;
		}
	}
	
	protected override void Init(){
		base.Init ();
		
		//设置屏蔽层
		GameObject go = new GameObject();
		go.name = "bg_mark";
		go.transform.parent = transform;
		// The child is scaled to 1.5 times the screen size, so the collider still covers the whole
		// screen, with margin to spare, from its centred position.
		go.transform.localScale = new Vector3(Screen.width * 1.5f, Screen.height * 1.5f);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UISprite>();
		go.transform.localPosition = Vector3.zero;
		UIUtils.SetLayer(go, layerType);
	}

	protected override void LoadViewCallback(GameObject prefab) {
		base.LoadViewCallback(prefab);
		ViewManager.background = gameObject;
	}
}
