/*
 * Full-screen top-layer loading screen. Update drives a simulated progress bar each frame, and a
 * separate confirm panel is used for login prompts. Callers open the view, then call LoadFinish so
 * the bar runs to 100% and closes; isStopLoading freezes progress. The login button and the
 * confirm button both start SDK login. In the Windows editor they call the platform-server login
 * directly instead.
 */
using Com.Data;
using UnityEngine;
using Com.SDK;

public class LoadingView : BaseView<LoadingView> {
    /// <summary>
    /// Width of the progress bar in local units. Both the clip offset and the star's position are
    /// scaled by it.
    /// </summary>
    private const int FG_LEN = 754;

	private float loadingNum;
	private bool isShouldClose;
    // Loading界面绑定
    public bool isLogin { get; set; }
	private GameObject goLoading;
	private GameObject goConfirm;
    private UILabel lblConfirm;
    private Button btnConfirm;

    private UILabel loadingInfo;
	private Button loginSdkBtn;
    private UIPanel loadingFgMark;
    private UISprite loadingStar;
    private Vector3 loadingStarPos;
    public bool isStopLoading { get; set; }//加载资源失败的时候需要停止加载




    private float closeDuration;
	
	public override string prefabName{
		get{
			return "LoadingView";
		}
	}
	
	public override bool isFullUI{
		get{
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

    protected override void Init()
    {
        loadingInfo = FindComponent<UILabel>("loading_info2");
        loadingFgMark = FindComponent<UIPanel>("loading_fgcontain");
        loadingStar = FindComponent<UISprite>("loadingStar");
		// The star's starting position is saved so that each frame places the star relative to it
		// instead of adding up offsets.
		loadingStarPos = this.loadingStar.gameObject.transform.localPosition;

        this.goLoading = FindTransform("Loading2").gameObject;

        loginSdkBtn = FindComponent<Button>("loginSdk_button");
        this.loginSdkBtn.onClick+=this.ClickSdkLogin;
        this.loginSdkBtn.SetActive(false);

        this.goConfirm = FindTransform("Confirm").gameObject;
        this.lblConfirm = FindComponent<UILabel>("LblConfirm");
        this.btnConfirm = FindComponent<Button>("BtnConfirm");
        this.btnConfirm.onClick += this.ClickSdkLogin;


    }
	
	/// <summary>
	/// Each open resets progress, hides ViewTree.defaultui and shows the loading panel rather than
	/// the confirm panel.
	/// </summary>
	protected override void HanderAfterOpenView() {
		loadingNum = 0;
		isShouldClose = false;
		// 进度
		loadingInfo.text = "游戏资源正在加载：0%";
        ViewTree.defaultui.SetActive(false);
        this.goLoading.SetActive(true);
        this.goConfirm.SetActive(false);
    }
	
	public override void CloseView(float duration = 0) {
		loadingNum = 0;
        this.loginSdkBtn.gameObject.SetActive(false);
		base.CloseView(duration);
	}

    public override void Update() {
        // While the view is closed or stopped, progress does not advance. A pending LoadFinish
        // still closes an open view here.
        if (this.isOpened == false || isStopLoading == true)
        {
           


            if (isShouldClose && this.isOpened) {
                CloseView(closeDuration);
            }
            return;
        }
        // Progress rises by 0.008 per frame below 0.4, 0.004 between 0.4 and 0.7 and 0.002 above,
        // or by 0.1 per frame after LoadFinish. For example, from 0 it takes about 50 frames to
        // reach 0.4, then about 75 more to reach 0.7.
        if (isShouldClose) {
            loadingNum += 0.1f;
        } else if (loadingNum < 0.4f) {
            loadingNum += 0.008f;
        } else if (loadingNum > 0.7f) {
            loadingNum += 0.002f;
        } else {
            loadingNum += 0.004f;
        }
        loadingNum = loadingNum > 1 ? 1 : loadingNum;
        
        // Without LoadFinish the bar holds at 99%, so it never shows complete on its own.
        if (loadingNum >= 0.99f && isShouldClose == false) {
            loadingNum = 0.99f;
        }
		// The clip offset runs from -754 at 0 to 0 at 1; for example, 0.5 gives -377. The bar is
		// revealed from left to right.
		loadingFgMark.clipOffset = new Vector2(FG_LEN * loadingNum - FG_LEN , 0);
		loadingStar.gameObject.transform.localPosition = loadingStarPos + new Vector3(FG_LEN * loadingNum, 0, 0);
        // 进度
        loadingInfo.text = "游戏资源正在加载：" + (int)(loadingNum * 100) + "%";
        // The flag is cleared before closing, so reaching 1 triggers exactly one CloseView.
        if (loadingNum >= 1 && isShouldClose) {
            isShouldClose = false;
            
            CloseView(closeDuration);
        }
    }

    /// <summary>
    /// 资源加载完成，可以关闭界面
    /// </summary>
    public void LoadFinish(float closeAplhaDuration = 0) {
		// The call is ignored while the view is closed, so it cannot schedule a close before the
		// view opens.
		if (this.isOpened) {
			this.closeDuration = closeAplhaDuration;
			isShouldClose = true;
		}
	}

	/// <summary>
	/// SDKs the login stats.
	/// </summary>
	/// <param name="isSdkLogin">If set to <c>true</c> is sdk login.</param>
	public void SdkLoginStats(bool isSdkLogin)
	{
		this.isLogin = isSdkLogin;
 
       
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            World.main.PlatformServerLogin();
        }
        else 
        {
            SDKManager.SDKLogin();
        }
	}
    private void ClickSdkLogin(GameObject obj)
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            World.main.PlatformServerLogin();
        }
        else
        {
            SDKManager.SDKLogin();
        }
       this.loginSdkBtn.gameObject.SetActive(false);
       this.goConfirm.SetActive(false); 
    }

    /// <summary>
    /// Opens the view straight onto the confirm panel. Empty text shows the default logged-out
    /// message.
    /// </summary>
    public void ShowLoginOutUI(string text="")
    {
        this.OpenView(0);
        
        this.goLoading.SetActive(false);
        this.goConfirm.SetActive(true);
        if(string.IsNullOrEmpty(text))
        {
            this.lblConfirm.text = "账号已退出，请重新登录";
        }
        else
        {
            this.lblConfirm.text = text;
        }
    }

    public void UpdateConfirmText(string text)
    {
        this.lblConfirm.text = text;
    }
}
