/*
 * Top-layer waiting indicator whose pointer is turned -45 degrees about z on each TimerHeap tick.
 * Each time the view opens, a timer is armed that closes it automatically. A collider child that
 * covers the screen takes touches over the area beneath it.
 */
using UnityEngine;

public class WaitingView : BaseView<WaitingView> {
	private Transform _pointer;
	private UILabel lblText;
	
	private uint _timerId = 0;
	
	public override string prefabName{
		get{
			return "WaitingView";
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
			return ViewLayer.TopUI;
		}
	}
	
	protected override void Init(){
		base.Init ();
		
		_pointer = FindTransform("pointer");
		lblText = FindComponent<UILabel> ("LblText");
		
		// This rotation timer is started once in Init. Cirling does nothing while the view is
		// closed.
		TimerHeap.AddTimer(0, 100, Cirling);
		//设置屏蔽层
		var go = new GameObject();
		go.name = "bg_mark";
		go.transform.parent = transform;
		go.transform.localScale = new Vector3(Screen.width * 1.5f, Screen.height * 1.5f);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UISprite>();
		go.transform.localPosition = Vector3.zero;
		UIUtils.SetLayer(go, layerType);
		
		// The view is not open yet at this point, so no close timer is armed. The arming happens
		// through HanderAfterOpenView.
		SetActive(false);
	}

	/// <summary>
	/// 打开视图后事件处理器
	/// </summary>
	protected override void HanderAfterOpenView(){
		base.HanderAfterOpenView ();
		SetActive (true);
	}
	
	/// <summary>
	/// 关闭视图之前
	/// </summary>
	protected override void HanderBeforeCloseView(){
		base.HanderBeforeCloseView ();
		// Closing removes the pending auto-close timer.
		TimerHeap.DelTimer(_timerId);
	}
	
	// 旋转
	private void Cirling(){
		if(isOpened && _pointer!= null){
			_pointer.Rotate(0f, 0f, -45f);
		}
	}
	
	private void SetActive(bool isShow) {
		// The previous timer is deleted first, so opening again restarts the countdown instead of
		// stacking timers. The new timer has a delay of 30000 and calls CloseView.
		TimerHeap.DelTimer(_timerId);
		if (isOpened) {
			_timerId = TimerHeap.AddTimer(30000, 0, ()=>{
				CloseView();
			});
		} 
	}
	
	public void SetText(string text) {
		lblText.text = text;
	}
}
