/*
 * Runs the app's top-level loop. On start it sets up the window, serial input, audio volume and
 * screen type, then keeps the loading screen up until a serial flag is set, after which it
 * requests the first page. Each frame it moves the fading cursor image, feeds keyboard keys and
 * mouse releases into the same handlers the serial callbacks use, and applies any pending page
 * change through StagePlay. OnClickEvent and OnArcadePush route input to whichever page
 * Define.eNowGameState names, and both drop input while that state is GAMESTATE_NONE or the
 * loading screen shows.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using UnityEngine;
using UnityEngine.UI;

public class Game_Mgr : MonoBehaviour
{
    /// <summary>
    /// Singleton reference read by Define.GetUIObj and the pages; it is set in Start, so other
    /// scripts rely on it only after that.
    /// </summary>
    public static Game_Mgr Instance;

    /// <summary>
    /// Define.GetUIObj takes its GraphicRaycaster from this canvas.
    /// </summary>
    public Canvas m_canvas;

    [System.NonSerialized] public Vector3 Bulletsize = Vector3.one;
    /// <summary>
    /// Last mouse position seen by CursorFadeInAndOut; any change from it counts as movement.
    /// </summary>
    [System.NonSerialized] public Vector3 preMousePos = Vector3.zero;
    [System.NonSerialized] public Vector3 vecOriginScale = new Vector3(1f, 1f, 1f);

    public Page1 page1;
    public Page2 page2;

    /// <summary>
    /// Slide menu root; OnClickEvent finds its buttons under the child paths Button/SlideArrow,
    /// Button/Clear and Button/CP.
    /// </summary>
    public GameObject SlideMenu; 
    
    public GameObject Page_Load;
    public Image img_Cursor;

    [System.NonSerialized] public static bool isInitgame = false;

    [System.NonSerialized]
    public bool isAning = false;

    private bool isSendRequest = false;

    private bool bIsInstallBootCheck = false;

    float fCursorTime = 0;

    void Awake()
    {
        // The screen never dims, and the window is forced to 1080 by 1920 fullscreen.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        //사이즈 Default 1080, 1920
        Screen.SetResolution(1080, 1920, true);
    }

    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        // The loading screen stays up until SeriaPortCheking hides it, and while it is active both
        // input handlers return at once.
        Page_Load.SetActive(true);
        SingletonA<MHAlwaysOnTop>.Instance.BringWindowToTop();

        Singleton<MHSerialInterface>.Instance.StartA();
        // Serial touch-end events reach OnClickEvent without the mouse flag and keypad presses
        // reach OnArcadePush, the same entry points the keyboard uses in Update.
        Singleton<MHSerialInterface>.Instance.SetCallbackTouchEnded(OnClickEvent);
        Singleton<MHSerialInterface>.Instance.SetCallbackKeypadBegan(OnArcadePush);

        MHLogManager.LoadLog();

        // The config volume is a percentage: a value of 80 gives a listener volume of 0.8.
        AudioListener.volume = SingletonA<Config>.Instance.GetValueInt("effectvolume") * 0.01f;

        Singleton<IEnumerators>.Instance.Initailze();

        Define.eSmt_Inch = (Define.SMT_INCH)SingletonA<Config>.Instance.GetValueInt("type");

        // Starting with both states at GAMESTATE_NONE means no page is initialized and input is
        // dropped until SeriaPortCheking requests PAGE1.
        Define.eNowGameState = Define.GAMESTATE.GAMESTATE_NONE;
        Define.eNewGameState = Define.GAMESTATE.GAMESTATE_NONE;

        img_Cursor.gameObject.SetActive(false);
        // The system cursor is hidden; img_Cursor stands in for it and is shown by
        // CursorFadeInAndOut when the mouse moves.
        Cursor.visible = false;

        //시리얼 연결 되어 있는 기계인지 판단
        SerialCheking();
        // SerialCheking runs first so that, when its file is present, the flag is already set and
        // the coroutine can leave the loading screen on its first pass.
        StartCoroutine(SeriaPortCheking());
    }

    void Update()
    {
        CursorFadeInAndOut();

        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            // Mouse releases arrive with isMouse true, and OnClickEvent returns before any hit
            // test, so only touch input drives clicks.
            OnClickEvent(Input.mousePosition.x, Input.mousePosition.y, true);
        }

        // The else-if chain sends at most one key per frame, with earlier keys winning; the
        // strings are those the pages compare against.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            OnArcadePush("U");
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            OnArcadePush("D");
        }
        else if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            OnArcadePush("L");
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            OnArcadePush("R");
        }
        else if (Input.GetKeyDown(KeyCode.Return)||
            Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            OnArcadePush("S");

        }
        else if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            OnArcadePush("M");
        }
        else if (Input.GetKeyDown(KeyCode.Space))
        {
            OnArcadePush("SPACE");
        }
        else if (Input.GetKeyDown(KeyCode.Backspace))
        {
            OnArcadePush("BACKSPACE");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1)||
            Input.GetKeyDown(KeyCode.Keypad1))
        {
            OnArcadePush("NUM_1");
        }
        else if(Input.GetKeyDown(KeyCode.Alpha2)||
            Input.GetKeyDown(KeyCode.Keypad2))
        {
            OnArcadePush("NUM_2");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3)||
            Input.GetKeyDown(KeyCode.Keypad3))
        {
            OnArcadePush("NUM_3");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4)||
            Input.GetKeyDown(KeyCode.Keypad4))
        {
            OnArcadePush("NUM_4");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5) ||
            Input.GetKeyDown(KeyCode.Keypad5))
        {
            OnArcadePush("NUM_5");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6) ||
            Input.GetKeyDown(KeyCode.Keypad6))
        {
            OnArcadePush("NUM_6");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7) ||
            Input.GetKeyDown(KeyCode.Keypad7))
        {
            OnArcadePush("NUM_7");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha8) ||
            Input.GetKeyDown(KeyCode.Keypad8))
        {
            OnArcadePush("NUM_8");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9) ||
            Input.GetKeyDown(KeyCode.Keypad9))
        {
            OnArcadePush("NUM_9");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha0)||
            Input.GetKeyDown(KeyCode.Keypad0))
        {
            OnArcadePush("NUM_0");
        }
        else if (Input.GetKeyDown(KeyCode.Delete))
        {
            OnArcadePush("DELETE");
        }

        // Runs after input, so a page change requested by this frame's click or key takes effect
        // in the same Update.
        StagePlay();
    }

    /// <summary>
    /// Rejects input when no page is active or the loading screen shows, converts the touch y, and
    /// hit-tests the UI. On a hit it leaves a fading marker and lets the slide menu's buttons take
    /// priority; otherwise it hands the world position to the current page.
    /// </summary>
    public void OnClickEvent(float pointx, float pointy, bool isMouse = false)
    {
        if (Define.eNowGameState == Define.GAMESTATE.GAMESTATE_NONE || Page_Load.gameObject.activeSelf)
        {
            return;
        }
        
        Vector2 mpos = new Vector3(pointx, pointy);
        //터치 스크린 , 마우스 스크린 서로 포지션값이 틀림으로
        //실제 클릭 좌표값에 Screen.height (1920)을 더해줌 (=> Null Pointer Error 수정됨)
        if (!isMouse)
        {
            // Touch y is shifted up by the screen height: with a height of 1920, a pointy of -100
            // becomes 1820 before the world conversion.
            mpos.y += Screen.height;
        }
        else
        {
            return;
        }

        Vector3 worldpos = Camera.main.ScreenToWorldPoint(mpos);
        worldpos.z = 0.0f;

        GameObject obj = Define.GetUIObj(worldpos);

        if (null != obj)
        {
            GameObject bullet = Define.CreateBullet(this.gameObject.transform, worldpos);
            StartCoroutine(Singleton<IEnumerators>.Instance.FadeOutCoroutine(bullet, 0.5f));

            // The slide arrow responds whether or not the menu is open, and invoking its Button
            // runs whatever handlers are set on it.
            if(obj.name.Contains("SlideArrow"))
            {
                SlideMenu.transform.Find("Button").transform.Find("SlideArrow").GetComponent<Button>().onClick.Invoke();
                return;
            }
            else
            {
                // While the menu is slid out, any UI hit other than Clear or CP is swallowed here
                // and never reaches the page.
                if(Define.bSlide)
                {
                    if (obj.name.Contains("Clear"))
                    {
                        SlideMenu.transform.Find("Button").transform.Find("Clear").GetComponent<Button>().onClick.Invoke();
                        return;
                    }
                    else if (obj.name.Contains("CP"))
                    {
                        SlideMenu.transform.Find("Button").transform.Find("CP").GetComponent<Button>().onClick.Invoke();
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
            }
        }

        // A touch on no UI, or on UI while the menu is closed, goes to the current page; other
        // states do nothing.
        switch (Define.eNowGameState)
        {
            case Define.GAMESTATE.GAMESTATE_PAGE1:
                page1.OnClickEvent(worldpos);
                break;
            case Define.GAMESTATE.GAMESTATE_PAGE2:
                page2.OnClickEvent(worldpos);
                break;
        }
    }

    /// <summary>
    /// 아케이드 버튼 누르는 이벤트 연결
    /// </summary>
    /// <param name="keys"></param>
    public void OnArcadePush(string keys)
    {
        if (Define.eNowGameState == Define.GAMESTATE.GAMESTATE_NONE || Page_Load.gameObject.activeSelf)
        {
            return;
        }

        switch (Define.eNowGameState)
        {
            case Define.GAMESTATE.GAMESTATE_PAGE1:
                page1.OnArcadePush(keys);
                break;
            case Define.GAMESTATE.GAMESTATE_PAGE2:
                page2.OnArcadePush(keys);
                break;
        }
    }

    public void QuitGame()
    {
        // The serial link and the log are shut before Application.Quit so their resources are
        // released first.
        Singleton<MHSerialInterface>.Instance.Release();
        MHLogManager.Destroy();
        Application.Quit();
    }

    IEnumerator FullScreenCheck()
    {
        yield return new WaitForSeconds(3f);

        Singleton<NativeInternaluart>.Instance.FullScreenCheck();

        yield return new WaitForSeconds(0.5f);

        bIsInstallBootCheck = true;
    }

    /// <summary>
    /// When the marker file exists in the launcher output folder, the machine ID is read from the
    /// JSON field checkPcbSerial and the serial flag is raised; otherwise nothing changes.
    /// </summary>
    private void SerialCheking()
    {
        const string fileName = "serial.txt";

        if (MHFileManager.IsFile("C:\\FentaDor\\Fentador\\Launcher\\Output", fileName))
        {
            MHSerialInterface.strMachineID = SingletonA<MHJsonParser>.Instance.GetStringValue(MHFileManager.LoadATS(), "checkPcbSerial");
            MHSerialInterface.bIsSeriaPort = true;
        }
    }

    private void StagePlay()
    {
        // Release runs before Initialize, so the old page destroys the shared marker list and
        // hides itself before the new page sets up; eNowGameState is committed last. Example:
        // Page1's Ready sets eNewGameState to PAGE2, and the next call releases page1, initializes
        // page2 and stores PAGE2.
        if (Define.eNowGameState != Define.eNewGameState)
        {
            switch (Define.eNowGameState)
            {
                case Define.GAMESTATE.GAMESTATE_PAGE1:
                    page1.Release();
                    break;
                case Define.GAMESTATE.GAMESTATE_PAGE2:
                    page2.Release();
                    break;
            }

            switch (Define.eNewGameState)
            {
                case Define.GAMESTATE.GAMESTATE_PAGE1:
                    page1.Initialize();
                    break;
                case Define.GAMESTATE.GAMESTATE_PAGE2:
                    page2.Initialize();
                    break;
            }

            Define.eNowGameState = Define.eNewGameState;
        }
    }

    private void CursorFadeInAndOut()
    {
        // Any movement moves the cursor image to the pointer and restarts the two-second timer.
        if(Input.mousePosition != preMousePos)
        {
            preMousePos = Input.mousePosition;

            Vector2 mpos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f);
            Vector3 worldpos = Camera.main.ScreenToWorldPoint(mpos);
            worldpos.z = 0.0f;

            img_Cursor.transform.position = worldpos;
            
            if (!img_Cursor.gameObject.activeSelf)
            {
                img_Cursor.gameObject.SetActive(true);
            }

            fCursorTime = 0f;
        }

        fCursorTime += Time.deltaTime;

        // After 2 seconds without movement the image is hidden; the cap keeps the timer from
        // growing without bound.
        if(fCursorTime >= 2f)
        {
            fCursorTime = 2f;
            
            if (img_Cursor.gameObject.activeSelf)
            {
                img_Cursor.gameObject.SetActive(false);
            }
        }
    }

    IEnumerator SeriaPortCheking()
    {
        while (true)
        {
            Input.GetKeyUp(KeyCode.Mouse0);

            // Polls once per frame; once the serial flag is set while loading, it hides the
            // loading screen, requests PAGE1 for StagePlay to apply, and ends.
            if (MHSerialInterface.bIsSeriaPort && Page_Load.activeSelf)
            {                
                Page_Load.SetActive(false);
                Define.eNewGameState = Define.GAMESTATE.GAMESTATE_PAGE1;
                break;
            }
            yield return null;
        }
    }
}
