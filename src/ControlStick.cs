/*
 * Turns touch, mouse and WASD input into a movement direction and strength for World.myself, and
 * draws a floating on-screen stick. A press (OnPress or FakePress) records the finger and centres
 * the stick there. Each Update then reads that finger, clamps the knob to actualRangeStick, and
 * feeds speed and facing to the player. Held keys build a bitmask that overrides touch. On desktop
 * an idle mouse steers by pointing from the player to the cursor. Reset ends a drag and restores
 * the resting layout. Touch positions use a top-left origin, so y is negated before it reaches the
 * player.
 */
using Com.Data;
using System.Collections.Generic;
using UnityEngine;

public class ControlStick : MonoBehaviour
{
    /// <summary>
    /// Last instance to run Awake; other code reaches the stick through it.
    /// </summary>
    public static ControlStick Instance;
    public Camera RelatedCamera;

    private float actualRadiusBg;
    private float actualRadiusStick;

    private Rect rectCanTouch;
    /// <summary>
    /// Stick reach as a fraction of the longer screen side; InitSize turns it into actualRangeStick
    /// pixels, e.g. 0.08 × 1920 = 153.6.
    /// </summary>
    public float rangeStick = 0.08f;
    private float actualRangeStick;

    /// <summary>
    /// Centres in pixels with y measured from the top of the screen, matching what GetTouchPosition
    /// returns.
    /// </summary>
    private Vector2 actualCenterBg;
    private Vector2 actualCenterStick;
    private Rect actualRectBg;
    private Rect actualRectStick;
    public Vector2 direction = Vector2.zero;

    /// <summary>
    /// isKeyMove is true while any WASD key is held; it stops Update from reading the touch stick.
    /// </summary>
    private bool isKeyMove = false;
    private bool isFirstMove = false;

    public bool IsKeyboard { set; get; }

    private float strength;

    private Transform m_tranControllerButton; 
    private Transform m_tranControllerBg; 
    private Transform m_tranControllerBtnOriginalPos;    	

    private UISprite m_spControllerBG;
    private UISprite m_spControllerButtonBG;

    /// <summary>
    /// -100 marks that no finger is tracked; Reset puts it back.
    /// </summary>
    private int fingerId = -100;
    bool _isFirstLanuch = true;
    /// <summary>
    /// Screen size cached so InitSize can skip work when it is unchanged; it is also used to flip
    /// touch y.
    /// </summary>
    int screenWidth = Screen.width;
    int screenHeight = Screen.height;
    bool _isActive = true;

    /// <summary>
    /// Resting local position, restored by Reset after a press has moved the control to the touch
    /// point.
    /// </summary>
    Vector3 defaultPos = Vector3.one;
    Vector2 touchScreenPos = Vector2.one;




    public bool canMove { get; protected set; }
    public bool isDraging { set; get; }
    /// <summary>
    /// Mouse state: longPressMouseTime counts from the last Fire1 press, while clickCheckOpen and
    /// clickCheckTime time a drag to tell a short tap from a steer.
    /// </summary>
    bool isPhone = false;    
    bool isMouseClick = false;
    float longPressMouseTime = 0; 
    float pressMouseTime = 0;
    bool clickCheckOpen = false;
    float clickCheckTime = 0;

    public ControlStick()
    {        
        isDraging = false;
        canMove = false;
    }

    void Awake()
    {
        Instance = this;
        RelatedCamera = World.cameraUI2;
        // InitSize is deferred 0.1 s, so the pixel centres and actualRangeStick stay zero until it
        // runs.
        Invoke("InitSize", 0.1f);
        defaultPos.x = this.transform.localPosition.x;
        defaultPos.y = this.transform.localPosition.y;
        defaultPos.z = this.transform.localPosition.z;

        m_tranControllerButton = this.transform.Find("Button");
        m_tranControllerBg = this.transform.Find("Background");        
        m_tranControllerBtnOriginalPos = this.transform.Find("ButtonPos");
        m_tranControllerBg.gameObject.SetActive(true);
        m_tranControllerButton.gameObject.SetActive(true);

        // Takes the first UISprite under each child, inactive ones included, so the children
        // Background, Button and ButtonPos must exist.
        m_spControllerBG = this.transform.Find("Background").GetComponentsInChildren<UISprite>(true)[0];
        m_spControllerButtonBG = this.transform.Find("Button").GetComponentsInChildren<UISprite>(true)[0];

        // Starts dimmed, which also sets isFirstMove through SetControllerAlpha(false).
        SetControllerAlpha(false);        
    }

	void InitSize()
	{		
		// Only the first call or a changed screen size recomputes the layout.
		if (screenWidth == Screen.width && screenHeight == Screen.height && !_isFirstLanuch)  {
			return;
		}
		
		screenWidth = Screen.width;
		screenHeight = Screen.height;

        // Background local position is scaled to pixels by the orthographic size, with the height
        // term further divided by aspect, then flipped to a top-left origin below.
        actualCenterBg.x = m_tranControllerBg.localPosition.x * Screen.width / RelatedCamera.orthographicSize;
        actualCenterBg.y = m_tranControllerBg.localPosition.y * Screen.height / (RelatedCamera.orthographicSize / RelatedCamera.aspect);

        // Example: 0.08 on a 1920×1080 screen gives 153.6 px.
        actualRangeStick = rangeStick * Mathf.Max(Screen.width, Screen.height);

		//坐标系转换
		actualCenterBg = new Vector2(actualCenterBg.x, Screen.height - actualCenterBg.y);
		actualCenterStick = new Vector2(actualCenterStick.x, Screen.height - actualCenterStick.y);

		actualRectBg = new Rect(actualCenterBg.x - actualRadiusBg, actualCenterBg.y - actualRadiusBg, actualRadiusBg * 2, actualRadiusBg * 2);
		actualRectStick = new Rect(actualCenterStick.x - actualRadiusStick, actualCenterStick.y - actualRadiusStick, actualRadiusStick * 2, actualRadiusStick * 2);
		
		BoxCollider touchReact = GetComponent<BoxCollider>();
		// Integer division: 1080 gives 1, 1440 gives 2, and any height under 720 gives 0.
		int koef = Screen.height / 720;
		rectCanTouch = new Rect(0, Screen.height - (touchReact.size.y * koef), touchReact.size.x * koef, touchReact.size.y * koef);
		
		_isFirstLanuch = false;

		isDraging = false;
        canMove = false;

        // Platform decides isPhone, which switches the desktop mouse code in Update on or off.
        switch (Application.platform) {
        case RuntimePlatform.Android:
        case RuntimePlatform.IPhonePlayer:
            isPhone = true;
            break;
        default:
			isPhone = false;
			break;
		}		
	}    

    void OnDisable()
    {
        this.canMove = false;
    }
       
    void Update()
    {
        // Nothing runs while MainView is closed, key handling included.
        _isActive = Singleton<MainView>.Instance.isOpened;
        if (!_isActive) return;

        // A press counts as a tap only while the knob stays within the 25 px dead zone. Each frame
        // past it clears clickCheckOpen, and the next frame re-arms it with a fresh timer.
        if (isDraging && !clickCheckOpen)
        {
            clickCheckOpen = true;
            clickCheckTime = 0;
        }
        if (!isDraging && clickCheckOpen)
        {
            if (clickCheckTime < 0.4f)
            {
                // Released within 0.4 s without leaving the dead zone: treated as a tap that stops
                // the player.
                World.myself.ReqStop();
            }          
            clickCheckTime = 0;
            clickCheckOpen = false;
        }

        // Stick visuals are shown only while a touch or key drag is active.
        m_tranControllerBg.gameObject.SetActive(isDraging);
        m_tranControllerButton.gameObject.SetActive(isDraging);
		if (isDraging && !isKeyMove) {			
			Vector2 touchPosition = GetTouchPosition();
						
			ChangeStickPositon(touchPosition);
      
			float distanceCenters = Vector2.Distance(actualCenterStick, actualCenterBg);
			// 25 px dead zone around the drag start.
			canMove = distanceCenters > 25;
			if (canMove) {               
                clickCheckOpen = false;
                direction = actualCenterStick - actualCenterBg;
				// The knob is clamped to actualRangeStick, so strength stays in 0..1. For example,
				// 76.8 of 153.6 px gives 0.5, and stickDistance becomes half of stickMoveRadius.
				strength = direction.magnitude / actualRangeStick;				
				direction = direction.normalized;

                float stickDistance = World.cfg.stickMoveRadius * this.strength;
                World.myself.UpdateSpeedAdj(stickDistance);
                // y is negated because touch positions use a top-left origin.
                World.myself.UpdateStickFace(EntityUtils.GetEulerAngle(new Vector2(direction.x, -direction.y)));                              
                // The knob is drawn stickDistance from its rest point, so its visual offset
                // follows World.cfg.stickMoveRadius rather than the finger's pixel offset.
                m_tranControllerButton.localPosition = m_tranControllerBtnOriginalPos.localPosition + new Vector3(direction.x * stickDistance, -direction.y * stickDistance, 0);                
				if (this.isFirstMove) {					
					this.isFirstMove = false;					
				}
            }
            else if (clickCheckOpen)
            {
                clickCheckTime += Time.deltaTime;
            }
        }
        else {
            SetControllerAlpha(false);
        }

		// Each key press or release sets or clears one bit in curKeyCode, and every change
		// recomputes the direction.
		if (Input.GetKeyDown(KeyCode.W))
		{
			this.curKeyCode |= ControlStick.responseKeys[KeyCode.W];
			UpdateKeyMove();
		}
		if (Input.GetKeyDown(KeyCode.S))
		{
			this.curKeyCode |= ControlStick.responseKeys[KeyCode.S];
			UpdateKeyMove();
		}
		if (Input.GetKeyDown(KeyCode.A))
		{
			this.curKeyCode |= ControlStick.responseKeys[KeyCode.A];
			UpdateKeyMove();
		}
		if (Input.GetKeyDown(KeyCode.D))
		{
			this.curKeyCode |= ControlStick.responseKeys[KeyCode.D];
			UpdateKeyMove();
		}
		
		if (Input.GetKeyUp(KeyCode.W))
		{
			this.curKeyCode &= ~ControlStick.responseKeys[KeyCode.W];
			UpdateKeyMove();
		}
		if (Input.GetKeyUp(KeyCode.S))
		{
			this.curKeyCode &= ~ControlStick.responseKeys[KeyCode.S];
			UpdateKeyMove();
		}
		if (Input.GetKeyUp(KeyCode.A))
		{
			this.curKeyCode &= ~ControlStick.responseKeys[KeyCode.A];
			UpdateKeyMove();
		}
		if (Input.GetKeyUp(KeyCode.D))
		{
			this.curKeyCode &= ~ControlStick.responseKeys[KeyCode.D];
			UpdateKeyMove();
		}

        // Counts every frame; a Fire1 press resets it, so it measures time since the last press.
        longPressMouseTime += Time.deltaTime;

        if (!isPhone)
        {
            if (isMouseClick)
            {
                // Holding for more than 0.13 s counts as a speed-up request.
                if (!isReqSpeedUp && longPressMouseTime > 0.13f)
                {                    
                    isReqSpeedUp = true;
                }
            }
            else
            {
                // After release, the request stays on until snakeSpeedUpTime ms have passed since
                // the press; e.g. 500 gives 0.5 s.
                if (isReqSpeedUp && longPressMouseTime >= (float)World.cfg.snakeSpeedUpTime / 1000f)
                {
                    longPressMouseTime = 0;
                    isReqSpeedUp = false;
                }
            }            

            // Mouse steering applies only with no drag and no keys held.
            if (!isDraging && !isKeyMove)
            {            
                if (World.myself != null && World.myself.isLoadedRes && Camera.main != null) {
                    if (Input.GetButtonDown("Fire1")) {
                        isMouseClick = true;
                        longPressMouseTime = 0;                   
                    }
                    if (Input.GetButtonUp("Fire1")) {
                        isMouseClick = false;
                    }						
                    
                    GetTouchPosition();
                    // A cursor at or past the right or top screen edge ends this Update early.
                    if (touchScreenPos.x >= screenWidth || touchScreenPos.y >= screenHeight)
                        return; 
                    Vector3 mousePosition = Camera.main.ScreenToWorldPoint(
                        new Vector3(touchScreenPos.x, touchScreenPos.y, 0)
                    );

                    // Points from the player to the cursor in world space; strength and canMove
                    // are left unchanged here.
                    direction = (mousePosition - World.myself.position).normalized;

                }
            }        
        }
    }	

    private int curKeyCode = 0;
    /// <summary>
    /// One bit per key, so any combination fits in curKeyCode.
    /// </summary>
    private static readonly Dictionary<KeyCode, int> responseKeys = 
        new Dictionary<KeyCode, int>
    {
        {KeyCode.W, 1},
        {KeyCode.S, 2},
        {KeyCode.A, 4},
        {KeyCode.D, 8},
    };

	void UpdateKeyMove() 
	{
		if (this.curKeyCode > 0)
		{
			// Each masked bit is shifted down to 0 or 1 and scales a unit vector; W maps to (0,-1)
			// because y grows downward. Opposite keys cancel, e.g. W+S gives a zero direction that
			// still counts as a move.
			direction = ((float)(this.curKeyCode & ControlStick.responseKeys[KeyCode.W])) * new Vector2(0, -1)
				+ ((float)((this.curKeyCode & ControlStick.responseKeys[KeyCode.S]) >> 1)) * new Vector2(0, 1)
				+ ((float)((this.curKeyCode & ControlStick.responseKeys[KeyCode.A]) >> 2)) * new Vector2(-1, 0)
				+ ((float)((this.curKeyCode & ControlStick.responseKeys[KeyCode.D]) >> 3)) * new Vector2(1, 0);
			
			// Two perpendicular keys give the diagonal between them, at unit length.
			if (direction.x != 0 && direction.y != 0) {
				direction = direction.normalized;
			}
            World.myself.UpdateStickFace(EntityUtils.GetEulerAngle(new Vector2(direction.x, -direction.y)));
			
			// Held keys act like a full drag: strength is 1, and isKeyMove blocks touch reading.
			isDraging = true;
			canMove = true;
			isKeyMove = true;
			this.strength = 1;
			if (isFirstMove) {
				isFirstMove = false;
			}
		} else {
			// All keys released: movement stops and isFirstMove is armed again.
			isDraging = false;
			canMove = false;
			isKeyMove = false;
			this.isFirstMove = true;
			this.strength = 0;
		}
	}
	
	/// <summary>
	/// Centres both background and knob on the touch point, so the stick floats to wherever the
	/// press lands.
	/// </summary>
	void TouchBegin(Vector2 touchPosition)
	{			        
        isDraging = true;
        actualRectBg.center = touchPosition;
		actualCenterBg = touchPosition;
        actualRectStick.center = touchPosition;
		actualCenterStick = touchPosition;

		m_tranControllerButton.gameObject.SetActive(true);
		m_tranControllerBg.gameObject.SetActive(true);

		SetControllerAlpha(true);	
	}

	/// <summary>
	/// Puts the knob at the touch point, or on the circle of radius actualRangeStick toward it when
	/// the touch is farther out; e.g. a 300 px drag with a range of 153.6 stops at 153.6.
	/// </summary>
	void ChangeStickPositon(Vector2 touchPosition)
	{
		Vector2 dirFromCenter = touchPosition - actualRectBg.center;
		
		if (dirFromCenter.magnitude > actualRangeStick)
		{								
			dirFromCenter = dirFromCenter.normalized;
			dirFromCenter *= actualRangeStick;
			dirFromCenter = actualRectBg.center + dirFromCenter;			
			
			actualRectStick.center = dirFromCenter;
			actualCenterStick = dirFromCenter;
			
		} else {
            actualRectStick.center = touchPosition;
            actualCenterStick = touchPosition;
		}
	}

    /// <summary>
    /// Returns the tracked pointer with y flipped to a top-left origin and stores the raw position
    /// in touchScreenPos. With touchBegin it also moves this control to the pointer, and on phones
    /// it picks the first touch in Began phase and records its fingerId. Otherwise it follows that
    /// fingerId. It returns Vector2.zero if that finger is gone or the platform is not listed.
    /// </summary>
    Vector2 GetTouchPosition(bool touchBegin = false)
    {
        Vector2 touchPosition = Vector2.zero;
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
                isPhone = true;
                if (touchBegin)
                {
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        Touch t = Input.GetTouch(i);
                        if (t.phase == TouchPhase.Began)
                        {
                            touchScreenPos = t.position;
                            Vector3 pos = RelatedCamera.ScreenToWorldPoint(t.position);
							this.transform.position = pos;
							touchPosition = new Vector2(t.position.x, screenHeight - t.position.y);
                            fingerId = t.fingerId;
                            break;
                        }
                    }
                }
                else {
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        Touch t = Input.GetTouch(i);
                        if (t.fingerId == fingerId)
                        {
                            touchScreenPos = t.position;
						    touchPosition = new Vector2(t.position.x, screenHeight - t.position.y);
                            break;
                        }
                    }
                }
                break;
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
            case RuntimePlatform.WindowsEditor:
                isPhone = false;
                if (touchBegin)
                {
                    Vector3 pos = RelatedCamera.ScreenToWorldPoint(Input.mousePosition);
                    this.transform.position = pos;
                }
                touchScreenPos = Input.mousePosition;

                touchPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				touchPosition.y = Screen.height - touchPosition.y;
                break;
            default:
                break;
        }

        return touchPosition;
    }
		
	/// <summary>
	/// Ends any drag or key move and returns the control to its resting layout.
	/// </summary>
	public void Reset()
	{
        actualRectStick.center = actualRectBg.center;
		actualCenterStick = actualRectBg.center;

        isDraging = false;
        canMove = false;
        this.curKeyCode = 0;

        fingerId = -100;

        strength = 0;
		// Exceptions here are swallowed so the deactivation below still runs.
		try {
			this.transform.localPosition = defaultPos;
			m_tranControllerButton.position = m_tranControllerBtnOriginalPos.position;
			SetControllerAlpha(false);
		} catch {
			
		}

		m_tranControllerBg.gameObject.SetActive(isDraging);
		m_tranControllerButton.gameObject.SetActive(isDraging);
	}

    private bool isReqSpeedUp;

    /// <summary>
    /// UI press callback: a press starts a drag at the pointer and a release resets it. It is
    /// ignored entirely when IsKeyboard is set.
    /// </summary>
    public void OnPress(bool isPressed)
    {        
        if (!IsKeyboard)
        {
            if (isPressed)
            {
                Vector2 touchPosition = GetTouchPosition(true);
                TouchBegin(touchPosition);
            }
            else
            {
                Reset();
            }
        }
    }

	/// <summary>
	/// Starts a drag at the current pointer, whatever IsKeyboard holds.
	/// </summary>
	public void FakePress() 
	{
		Vector2 touchPosition = GetTouchPosition(true);
		TouchBegin(touchPosition);
	}

    /// <summary>
    /// true shows the stick fully opaque. false sets isFirstMove and dims both sprites to
    /// World.cfg.stickAlpha, leaving alpha unchanged when no config is loaded.
    /// </summary>
    void SetControllerAlpha(bool isPress)
    {
        if (isPress)
        {
            m_spControllerBG.alpha = 1;
            m_spControllerButtonBG.alpha = 1;
        }
        else
        {
            if (!isFirstMove)
            {
                isFirstMove = true;
            }            
            if (World.cfg != null)
            {
                m_spControllerBG.alpha = World.cfg.stickAlpha;
                m_spControllerButtonBG.alpha = World.cfg.stickAlpha;
            }			
        }        
    }

    /// <summary>
    /// Makes the stick invisible; the next SetControllerAlpha call restores it.
    /// </summary>
    public void HideController()
    {
        m_spControllerBG.alpha = 0;
        m_spControllerButtonBG.alpha = 0;
    }
}
