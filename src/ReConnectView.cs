using UnityEngine;
using Com.Net;
/// <summary>
/// 等待界面
/// </summary>
public class ReConnectView : BaseView<ReConnectView>
{
    public override string prefabName
    {
        get
        {
            return "ReConnectView";
        }
    }
	public override bool isFullUI {
		get {
			return false;
		}
	}
	public virtual bool isMutexUI{
		get{ return true;}
	}
	
	public override ViewType viewType
	{
		get
		{
			return ViewType.NormalView;
		}
	}
	public override ViewLayer layerType
	{
		get 
        {
            return ViewLayer.TopUI;
		}
	}
    private UILabel lblText;
	float closeDuration;
	private UIPanel panel;
    protected override void Init()
    {
        base.Init();
        lblText = FindComponent<UILabel>("LblMiddleText");
		panel = FindComponent<UIPanel>("Loadingbar");
    }
	float sweepProgress =0.1f;
	public override void Update ()
	{
		// Steps the clip offset by 0.03 each frame and wraps it at 1, so the loading bar sweeps
		// across again and again.
		sweepProgress+=0.03f;
		
		if(sweepProgress>1f){
			sweepProgress = 0.1f;
		}
		// When sweepProgress is 1 the offset is 0; smaller values shift the clip window to the left by part
		// of the panel's width.
		panel.clipOffset = new Vector2(panel.width * (sweepProgress-1),0);
	}
    public void ShowMiddleDontClose(string content)
    {
        // OpenView runs before the text is set, so the label exists from Init.
        OpenView();
        lblText.text = content;
    }
}
