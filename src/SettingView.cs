/*
 * Settings popup with two tabs: game options (music, sound and spore toggles) and the size and
 * opacity of the spore and split buttons. Init finds the widgets, wires their events, and loads
 * the current values from SettingModel through initPanel. Toggles write to SettingModel on change.
 * The three sliders preview on this view's own icons while dragged, and write to SettingModel only
 * when a drag finishes or on reset, refreshing MainView if it is open. panelIndex picks the
 * visible tab in updatePanel.
 */
using Com.Data;
using UnityEngine;

public class SettingView : BaseView<SettingView>
{
    private Button btnGameSet;
    private Button btnOperSet;
    private UIButton btnClose;
    private UIButton btnReset;
    private Transform btnGroup;   

    private UIToggle musicCheck;
    private UIToggle soundCheck;
    private UIToggle sporeCheck;

    private GameObject gameSetPanel;
    private GameObject operSetPanel;
    
    private int panelIndex = 0;

    private GameObject SporeBtn;
    private GameObject SplitBtn;
    private UISprite SporeBtnSprite;
    private UISprite SplitBtnSprite;
    private Vector3 sporeBtnDefaultPos;
    private Vector3 splitBtnDefaultPos;
    private float sporeBtnDefaultRadius;
    private float splitBtnDefaultRadius;
    private float btnDistance;

    private UISlider sporeSizeSlider;
    private UISlider splitSizeSlider;
    private UISlider alphaSlider;
    
    private Button btnQQ;
    private UILabel lblQQ;

    private float sporeBtnNowScale;
    private float splitBtnNowScale;
    private float sporeBtnNowPosX;
    private float sporeBtnNowPosY;
    private float splitBtnNowPosX;
    private float splitBtnNowPosY;

    /// <summary>
    /// Opens as a non-full, normal view on the top UI layer, loaded from the SettingView prefab.
    /// </summary>
    public override string prefabName
    {
        get
        {
            return "SettingView";
        }
    }

    public override bool isFullUI
    {
        get
        {
            return false;
        }
    }

    public virtual bool isMutexUI
    {
        get
        {
            return true;
        }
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

    /// <summary>
    /// 初始化
    /// </summary>
    protected override void Init()
    {
        base.Init();

        btnGameSet = FindComponent<Button>("GameSetBtn");
        // Tab buttons take a handler that receives the clicked GameObject; close and reset are
        // added through EventDelegate.
        btnGameSet.onClick += SelectGameSetPanel;
        btnOperSet = FindComponent<Button>("OperSetBtn");
        btnOperSet.onClick += SelectOperSetPanel;
        btnClose = FindComponent<UIButton>("CloseBtn");
        EventDelegate.Add(btnClose.onClick, ClosePanel);
        btnReset = FindComponent<UIButton>("ResetBtn");
        EventDelegate.Add(btnReset.onClick, ResetOperPanel);

        gameSetPanel = FindTransform("GameSet").gameObject;
        operSetPanel = FindTransform("OperSet").gameObject;

        //游戏设置
        musicCheck = FindComponent<UIToggle>("MusicCheckBox");
        EventDelegate.Add(musicCheck.onChange, MusicCheckChange);
        soundCheck = FindComponent<UIToggle>("SoundCheckBox");
        EventDelegate.Add(soundCheck.onChange, SoundCheckChange);
        sporeCheck = FindComponent<UIToggle>("SporeCheckBox");
        EventDelegate.Add(sporeCheck.onChange, SporeCheckChange);

        //操作设置
        SporeBtn = FindTransform("sporeicon").gameObject;
        // Icon positions read here are the rest layout that UpdateBtnsPos scales from.
        sporeBtnDefaultPos = SporeBtn.transform.localPosition;
        SplitBtn = FindTransform("spliticon").gameObject;
        splitBtnDefaultPos = SplitBtn.transform.localPosition;
        // Both icons are treated as radius 53 at scale 1.
        sporeBtnDefaultRadius = splitBtnDefaultRadius = 53;
        // Gap between the icons' edges at rest; e.g. icons at x 50 and 200 leave 200 - 50 - 106 =
        // 44. UpdateBtnsPos keeps this gap as sizes change.
        btnDistance = (splitBtnDefaultPos.x - sporeBtnDefaultPos.x) - splitBtnDefaultRadius - sporeBtnDefaultRadius;
        SporeBtnSprite = SporeBtn.gameObject.GetComponent<UISprite>();
        SplitBtnSprite = SplitBtn.gameObject.GetComponent<UISprite>();

        sporeSizeSlider = FindComponent<UISlider>("SporeSlider");
        EventDelegate.Add(sporeSizeSlider.onChange, SporeSizeSliderDrag);
        // onChange drives the live preview, while onDragFinished, assigned rather than added,
        // saves the value.
        sporeSizeSlider.onDragFinished = SporeSizeSliderChange;
        splitSizeSlider = FindComponent<UISlider>("SplitSlider");
        EventDelegate.Add(splitSizeSlider.onChange, SplitSizeSliderDrag);
        splitSizeSlider.onDragFinished = SplitSizeSliderChange;
        alphaSlider = FindComponent<UISlider>("alphaSlider");
        EventDelegate.Add(alphaSlider.onChange, AlphaSliderDrag);
        alphaSlider.onDragFinished = AlphaSliderChange;



        btnQQ = FindComponent<Button>("qq");
        btnQQ.onClick += ClickBtnQQ;
        lblQQ = FindComponent<UILabel>("lblqq");
        // The label text comes from World.cfg.qq, so the config must be loaded before Init.
        lblQQ.text = string.Format("点击加群:\n{0}", World.cfg.qq);

        initPanel();
    }

    private void ClickBtnQQ(GameObject go)
    {
        // Does nothing when no URL is configured.
        if (!string.IsNullOrEmpty(World.cfg.qqUrl))
        {
            Application.OpenURL(World.cfg.qqUrl);
        }
    }

    private void initPanel()
    {
        // Sets tab visibility from panelIndex (0 on first open), then copies the saved settings
        // into the controls.
        updatePanel();
        musicCheck.value = Singleton<SettingModel>.Instance.IsMusicCheck();
        soundCheck.value = Singleton<SettingModel>.Instance.IsSoundCheck();
        sporeCheck.value = Singleton<SettingModel>.Instance.IsSporeCheck();

        sporeSizeSlider.value = Singleton<SettingModel>.Instance.SporeSize;
        splitSizeSlider.value = Singleton<SettingModel>.Instance.SplitSize;
        alphaSlider.value = Singleton<SettingModel>.Instance.BtnAlpha;
    }

    private void UpdateBtnsPos()
    {
        // The slider's 0..1 maps to scale 0.5..1.5, drawn at half size; e.g. 0.5 gives scale 1
        // (local scale 0.5), and 1 gives 1.5 (local scale 0.75).
        splitBtnNowScale = 0.5f + splitSizeSlider.value;
        SplitBtn.transform.localScale = Vector3.one * (splitBtnNowScale) * 0.5f;
        // Growing past 1 moves the split icon left and up by (scale-1)*53, e.g. 26.5 at scale 1.5;
        // smaller sizes keep the rest position.
        if (splitBtnNowScale > 1)
        {
            splitBtnNowPosX = splitBtnDefaultPos.x + (1 - splitBtnNowScale) * splitBtnDefaultRadius;
            splitBtnNowPosY = splitBtnDefaultPos.y + (splitBtnNowScale - 1) * splitBtnDefaultRadius;
        }
        else
        {
            splitBtnNowPosX = splitBtnDefaultPos.x;
            splitBtnNowPosY = splitBtnDefaultPos.y;
        }
        
        sporeBtnNowScale = 0.5f + sporeSizeSlider.value;
        SporeBtn.transform.localScale = Vector3.one * (sporeBtnNowScale) * 0.5f;
        // The spore icon sits left of the split icon by both scaled radii plus btnDistance, so the
        // edge gap stays the same for any pair of sizes.
        sporeBtnNowPosX = splitBtnNowPosX - splitBtnNowScale * splitBtnDefaultRadius - btnDistance - sporeBtnNowScale * sporeBtnDefaultRadius;
        if (sporeBtnNowScale > 1)
        {
            sporeBtnNowPosY = sporeBtnDefaultPos.y + (sporeBtnNowScale - 1) * sporeBtnDefaultRadius;
        }
        else
        {
            sporeBtnNowPosY = sporeBtnDefaultPos.y;
        }
        
        SplitBtn.transform.localPosition = new Vector3(splitBtnNowPosX, splitBtnNowPosY, 0);
        SporeBtn.transform.localPosition = new Vector3(sporeBtnNowPosX, sporeBtnNowPosY, 0);
    }

    private void UpdateBtnsAlpha()
    {
        // Maps the slider's 0..1 onto alpha 0.2..1, so the icons never fully vanish; e.g. 0.5
        // gives 0.6.
        SporeBtnSprite.alpha = alphaSlider.value * 0.8f + 0.2f;
        SplitBtnSprite.alpha = alphaSlider.value * 0.8f + 0.2f;
    }

    #region Slider事件
    /// <summary>
    /// Drag handlers only preview on the local icons; nothing is saved until the matching Change
    /// handler runs.
    /// </summary>
    private void SporeSizeSliderDrag()
    {
        UpdateBtnsPos();
    }

    private void SplitSizeSliderDrag()
    {
        UpdateBtnsPos();
    }

    private void AlphaSliderDrag()
    {
        UpdateBtnsAlpha();
    }

    /// <summary>
    /// Saves the value and lets MainView redraw its buttons when it is open.
    /// </summary>
    private void SporeSizeSliderChange()
    {
        Singleton<SettingModel>.Instance.SporeSize = sporeSizeSlider.value;
        if (Singleton<MainView>.Instance.isOpened) Singleton<MainView>.Instance.UpdateBtnsPos();
    }

    private void SplitSizeSliderChange()
    {
        Singleton<SettingModel>.Instance.SplitSize = splitSizeSlider.value;
        if (Singleton<MainView>.Instance.isOpened) Singleton<MainView>.Instance.UpdateBtnsPos();
    }

    private void AlphaSliderChange()
    {
        Singleton<SettingModel>.Instance.BtnAlpha = alphaSlider.value;
        if (Singleton<MainView>.Instance.isOpened) Singleton<MainView>.Instance.UpdateBtnsAlpha();
    }

    private void MusicCheckChange()
    {
        Singleton<SettingModel>.Instance.SetMusicCheck(musicCheck.value);
    }

    private void SoundCheckChange()
    {
        Singleton<SettingModel>.Instance.SetSoundCheck(soundCheck.value);
    }

    private void SporeCheckChange()
    {
        Singleton<SettingModel>.Instance.SetSporeCheck(sporeCheck.value);
    }

    #endregion

    private void SelectGameSetPanel(GameObject go)
    {  
        panelIndex = 0;       
        updatePanel();        
    }


    private void ClosePanel()
    {        
        // Closes with zero delay.
        base.CloseView(0f);
    }

    private void ResetOperPanel()
    {
        // Defaults are size 0.5 for both icons (scale 1) and full alpha. Each Change call saves
        // its default and refreshes MainView.
        sporeSizeSlider.value = 0.5f;
        SporeSizeSliderChange();
        splitSizeSlider.value = 0.5f;
        SplitSizeSliderChange();
        alphaSlider.value = 1f;
        AlphaSliderChange();

        // Redraws the preview from the new slider values.
        UpdateBtnsPos();
        UpdateBtnsAlpha();
    }

    private void SelectOperSetPanel(GameObject go)
    {              
        panelIndex = 1;
        updatePanel();
    }

    /// <summary>
    /// panelIndex 0 shows the game tab; any other value shows the operation tab. The reset button
    /// appears only on the operation tab. The selected tab's button is lit and shows its LabelClick.
    /// </summary>
    private void updatePanel()
    {
        gameSetPanel.SetActive(panelIndex == 0);
        operSetPanel.SetActive(panelIndex != 0);
        btnReset.SetActive(panelIndex != 0);

        btnGameSet.SetHighLightState(panelIndex == 0);
        btnGameSet.label.gameObject.SetActive(panelIndex != 0);
        btnGameSet.labelClick.gameObject.SetActive(panelIndex == 0);

        btnOperSet.SetHighLightState(panelIndex != 0);
        btnOperSet.label.gameObject.SetActive(panelIndex == 0);
        btnOperSet.labelClick.gameObject.SetActive(panelIndex != 0);
    }
}
