/*
 * Top-layer dialog that shows a text with either one button (ShowSure) or a sure/cancel pair
 * (ShowSureCancel). Each Show method sets which buttons are visible, fills the labels from the
 * language table and stores the callbacks. Each click handler runs its stored callback, closes the
 * view with the stored duration, then resets that duration to zero.
 */
using UnityEngine;
using System;
using Com.Data;

public class ConfirmView : BaseView<ConfirmView> {
	/// <summary>按钮</summary>
	private Button btnOk, btnSure, btnCancel;
	/// <summary>文本内容</summary>
	private UILabel lblText;
	// action可选
	private Action actionOk, actionSure, actionCancel;
	
	/// <summary>
	/// Close delay for the next button click. It is set to 1 only by the single-button Relive case,
	/// and every click handler resets it to 0.
	/// </summary>
	private float closeDuration;
	
	public override string prefabName{
		get{
			return "ConfirmView";
		}
	}
	
	public override bool isFullUI{
		get{
			return false;
		}
	}
	
	public virtual bool isMutexUI {
		get {
			return true;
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
		// 按钮
		btnOk = FindComponent<Button> ("BtnOk");
		btnSure = FindComponent<Button> ("BtnSure");
		btnCancel = FindComponent<Button> ("BtnCancel");
		lblText = FindComponent<UILabel> ("LblText");
		
		// 按钮绑定函数事件
		btnOk.onClick += ClickBtnOk;
		btnSure.onClick += ClickBtnSure;
		btnCancel.onClick += ClickBtnCancel;
	}
	//提示确定
	public void ShowSure(int chineseId, ConfirmBtnType btn = ConfirmBtnType.Sure, Action sureAction = null) {
		ShowSure (TLanguage.GetContent (chineseId), btn, sureAction);
	}
	/// <summary>
	/// 显示确认
	/// </summary>
	/// <param name="content">Content.</param>
	/// <param name="btn">Button.</param>
	/// <param name="sureAction">Sure action.</param>
	public void ShowSure(string content, ConfirmBtnType btn = ConfirmBtnType.Sure, Action sureAction = null) {
		// Single-button mode shows only BtnOk, so only actionOk can fire.
		btnOk.SetActive (true);
		btnSure.SetActive (false);
		btnCancel.SetActive (false);
		
		lblText.text = content;
		btnOk.label.text = GetBtnText (btn);
		
		this.actionOk = sureAction;
		// Relive opens with a duration of 1 and also closes with 1, because closeDuration is kept
		// until the click.
		if (btn == ConfirmBtnType.Relive) {
			this.closeDuration = 1;
			OpenView (1);
		} else {
			OpenView (0);
		}
	}

	//两个按钮
	public void ShowSureCancel(int chineseId, ConfirmBtnType sureBtn = ConfirmBtnType.Sure, Action sureAction = null,
		ConfirmBtnType cancelBtn = ConfirmBtnType.Cancel, Action cancelAction = null){
		ShowSureCancel (TLanguage.GetContent (chineseId), sureBtn, sureAction, cancelBtn, cancelAction);
	}

	/// <summary>
	/// 显示确认和取消
	/// </summary>
	/// <param name="content">Content.</param>
	/// <param name="sureBtn">Sure button.</param>
	/// <param name="sureAction">Sure action.</param>
	/// <param name="cancelBtn">Cancel button.</param>
	/// <param name="cancelAction">Cancel action.</param>
	public void ShowSureCancel(string content, ConfirmBtnType sureBtn = ConfirmBtnType.Sure, Action sureAction = null, 
	                  ConfirmBtnType cancelBtn = ConfirmBtnType.Cancel, Action cancelAction = null) {
		btnOk.SetActive (false);
		btnSure.SetActive (true);
		btnCancel.SetActive (true);
		
		lblText.text = content;
		btnSure.label.text = GetBtnText (sureBtn);
		btnCancel.label.text = GetBtnText (cancelBtn);
		
		// actionOk is cleared because BtnOk is hidden in this mode.
		this.actionOk = null;
		this.actionSure = sureAction;
		this.actionCancel = cancelAction;
		this.closeDuration = 0;
		OpenView (0);
	}
	
	/// <summary>
	/// 获取按钮文本
	/// </summary>
	/// <returns>The button text.</returns>
	/// <param name="btn">Button.</param>
	private string GetBtnText(ConfirmBtnType btn) {
		int id = 0;
		// Ok and Sure share the same text id.
		switch (btn) {
		case ConfirmBtnType.Ok: id = 230402; break;
		case ConfirmBtnType.Sure: id = 230402; break;
		case ConfirmBtnType.Relive: id = 230602; break;
		case ConfirmBtnType.Cancel: id = 230403; break;
		case ConfirmBtnType.Continue: id = 230405; break;
		}
		// An enum value without a case keeps id 0 and falls back to the enum member's name as its
		// text.
		if (id > 0) {
			return TLanguage.GetContent (id);
		}
		return btn + string.Empty;
	}

	/// <summary>
	/// The callback runs before the view closes. The duration is reset afterwards so that a later
	/// dialog does not inherit it.
	/// </summary>
	private void ClickBtnOk (GameObject go) {
		if (actionOk != null) {
			actionOk ();
		}
		CloseView (this.closeDuration);
		this.closeDuration = 0;
	}
	private void ClickBtnSure (GameObject go) {
		if (actionSure != null) {
			actionSure ();
		}
		CloseView (this.closeDuration);
		this.closeDuration = 0;
	}
	private void ClickBtnCancel (GameObject go) {
		if (actionCancel != null) {
			actionCancel ();
		}
		CloseView (this.closeDuration);
		this.closeDuration = 0;
	}
}
