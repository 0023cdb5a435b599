/*
 * Runs a settings screen that is navigated by keypad keys or by screen taps. It keeps one focused
 * item and turns a selection into either a local setting change or a hand-off to other launcher
 * pages and to update, registration, reset and exit flows. Keys enter through OnKeypadBegan and
 * taps through UIOnClick and SearchGameObjectEvent; both set btnStatus and end in FocusEvent or
 * SelectEvent, which repaint highlights through ResetControl. Each confirmation stores a question
 * code in nAsk and registers NoticeButtonSelect with the shared notice page, which later acts on
 * that code. Long tasks show spinner coroutines that loop while bIsUpdateCheck or a launcher-wide
 * flag stays true, so clearing that flag is what ends them.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net.Json;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds its own static Instance, set in Awake, alongside the Singleton base type that other
/// launcher code reaches it through.
/// </summary>
public class GameSettingPage : Singleton<GameSettingPage>
{
    /// <summary>
    /// Set by Awake to the first live instance; any later copy destroys its own GameObject.
    /// </summary>
    public static GameSettingPage Instance;
    /// <summary>
    /// Each value's number is also its index into texts, m_goSelects and m_goRoots, so reordering
    /// or inserting values changes which label, frame and root belong to which item. The key
    /// handlers treat the values as a grid: SENSOR_REVERSE alone on top (only for screen type 0),
    /// then ONLINE_UPDATE|USB_UPDATE, PRODUCT_REGI|CONTENT_MANAGEMENT, three full-width slider
    /// rows, FACTORY_RESET|SETTING_RESET, SENSOR_CHECK|EXIT_PROGRAM, and SAVE|CP at the bottom.
    /// </summary>
    enum BTNStatus
    {
        SENSOR_REVERSE = 0,
        ONLINE_UPDATE,
        USB_UPDATE,
        PRODUCT_REGI,
        CONTENT_MANAGEMENT,
        SHOT_POINT_SIZE,
        SOUND_VOLUME,
        BGM_VOLUME,
        FACTORY_RESET,
        SETTING_RESET,
        SENSOR_CHECK,
        EXIT_PROGRAM,
        SAVE,
        CP,
    }

    /// <summary>
    /// Prompt texts passed to the notice page. needRegisterText and unRegisterText are swapped onto
    /// the registration button by CheckRegistration, depending on the stored registration flag.
    /// </summary>
    string strFactoryReset = "FACTORY RESET?\n(THE SETTINGS ARE SAVED\nAS INITIAL VALUES.)";
    string strSettingReset = "SETTING RESET?\n(THE SETTINGS ARE SAVED\nAS INITIAL VALUES.)";
    string strUpdateCheck = "UPDATE CHECK?"; 
    string strProductCheck = "THE PRODUCT IS NOT REGISTERED.\nPLEASE REGISTER\nYOUR PRODUCT FIRST.";
    string exitProgramText = "EXIT PROGRAM?";
    string needRegisterText = "PRODUCT REGISTRATION";
    string unRegisterText = "PRODUCT UNREGITSER";
    string unRegisterRequestText = "PURCHASED SMT CONTENT IS DEPENDENT ON THE ID THAT REGISTERED THE DEVICE AND THE SERIAL NUMBER OF THE DEVICE. IF THE ID THAT REGISTERED THE DEVICE CHANGES, CONTENT PURCHASED WITH THE PREVIOUS ID CANNOT BE USED.\r\n\r\n구매한 SMT 콘텐츠는 기기를 등록한 ID와 기기의 일련번호에 종속됩니다. 기기를 등록한 ID가 변경되면 이전 ID로 구매한 콘텐츠는 사용할 수 없습니다.";

    [SerializeField]
    public GameObject m_goGameSettingPanel;

    /// <summary>
    /// Currently focused item. It decides both what FocusEvent highlights and what the "S" key or a
    /// tap activates.
    /// </summary>
    BTNStatus btnStatus;

    [SerializeField]
    Text txtCount;

    [SerializeField]
    GameObject[] m_goRoots;

    /// <summary>
    /// Highlight color parsed in StartA. Until StartA runs it is the default all-zero Color, so any
    /// highlight painted earlier is invisible.
    /// </summary>
    Color selectColor;
    [SerializeField]
    Dropdown dropdownLanguage;
    [SerializeField]
    Toggle toggleSensorReverse;
    [SerializeField]
    Toggle[] togglesScreenSize;
    [SerializeField]
    Slider sliderShotpoint;
    [SerializeField]
    GameObject m_goShotPoint;
    [SerializeField]
    Text textShotSize;
    [SerializeField]
    Slider sliderSoundvolume;
    [SerializeField]
    Text textSoundvolume;
    [SerializeField]
    Slider sliderBGMvolume;
    [SerializeField]
    Text textBGMvolume;
    /// <summary>
    /// Filled from 0 to 1 by CoSaveAction and reset to 0 by SetSaveImageActive.
    /// </summary>
    [SerializeField]
    Image imageSaveProgess;
    [SerializeField]
    GameObject imageSaveText;
    
    /// <summary>
    /// Indexed by BTNStatus. Entries may be null; every use checks for null first.
    /// </summary>
    [SerializeField]
    GameObject[] m_goSelects;

    /// <summary>
    /// Indexed by BTNStatus. Button items may have null entries, but FocusEvent uses the
    /// SENSOR_REVERSE and slider entries without a null check, so those must be assigned.
    /// </summary>
    [SerializeField]
    Text[] texts;
    [SerializeField]
    Text[] textsScreenSize;

    /// <summary>
    /// Two objects: [0] is shown at rest, and [1] is shown during the one-second pause after a
    /// save.
    /// </summary>
    [SerializeField]
    GameObject[] imagesSave;

    /// <summary>
    /// True while CoSaveAction runs. UIOnClick and OnKeypadBegan ignore all input while it is set.
    /// </summary>
    bool bIsRunSave;

    Coroutine coSaveAction;

    WaitForSeconds wait;
    [SerializeField]
    GameObject m_goUpdateCheck;
    /// <summary>
    /// Shared busy flag. CoLoadingProgess and FactoryResetCor loop while it is true. It is cleared
    /// by SetActive, by the offline branches, by MoveApkToPackageFolder and by the spinners' own
    /// timeouts.
    /// </summary>
    public bool bIsUpdateCheck;
    [SerializeField]
    Transform m_goProgressImage;

    [SerializeField]
    Image imageRegs;
    [SerializeField]
    Image imagePackage;
    /// <summary>
    /// Three bars in the order shot point, sound, BGM. ResetControl indexes 0 to 2 directly, so
    /// fewer than three entries throws.
    /// </summary>
    [SerializeField]
    Image[] imageSliders;
    [SerializeField]
    Text textReg;
    /// <summary>
    /// Only stopped here in Close, with temperRoopBreak set alongside it.
    /// </summary>
    Coroutine temperRoop;
    bool temperRoopBreak;
    /// <summary>
    /// Config "type", read once in StartA. Value 0 shows the SENSOR_REVERSE row and makes it
    /// reachable by the up and down keys.
    /// </summary>
    int inchType;
    [SerializeField]
    Text logtext;
    /// <summary>
    /// Cleared by ApkDownloadCompleteMethod on any result other than "Fail".
    /// </summary>
    bool isApkDownloading;

    [SerializeField]
    GameObject unregisterCheck;
    [SerializeField]
    Transform unregisterProgressImage;

    /// <summary>
    /// Set by WriteFile on its background thread, and only after a successful write.
    /// </summary>
    bool apkWriteDone;

    [SerializeField]
    GameObject factoryResetCheck;
    [SerializeField]
    Transform factoryResetProgressImage;

    /// <summary>
    /// Code of the question the notice page is currently asking: 0 setting reset, 1 factory reset,
    /// 2 update check, 3 exit, 4 unregistration, 5 reboot after unregistration, and -1 for none.
    /// NoticeButtonSelect branches on it.
    /// </summary>
    public int nAsk { get; private set; }

    void Awake()
    {
        if (Instance == null) {
            Instance = this;
        } else if (Instance != this) {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// One-time setup that must run before StartShow. It reads the screen type and the highlight
    /// color, sets the initial focus, hides overlays and the panel, and subscribes to the serial
    /// page's product-check event.
    /// </summary>
    public void StartA()
    {
        inchType = SingletonA<Config>.Instance.GetValueInt("type");

        // Screen type 0 starts on the SENSOR_REVERSE row; other types start on ONLINE_UPDATE
        // because that row is hidden.
        if (inchType == 0)
            btnStatus = BTNStatus.SENSOR_REVERSE;
        else
            btnStatus = BTNStatus.ONLINE_UPDATE;
        // Parsed before FocusEvent, because FocusEvent paints the focused item with this color.
        selectColor = HexToColor("BFFF55FF");
        FocusEvent();

        if (inchType == 0)
            m_goRoots[0].gameObject.SetActive(true);
        else
            m_goRoots[0].gameObject.SetActive(false);

        m_goUpdateCheck.SetActive(false);

        SetSaveImageActive(true);

        // Passing false only clears every screen-size label back to white and normal weight.
        OnSelectScreenToggle(false, 0);

        Close();

        // EventPass then runs each time the serial input page raises productCheckEnd.
        Singleton<LauncherUISerialInputPage>.Instance.productCheckEnd += EventPass;
    }

    /// <summary>
    /// Shows one of the two save images and empties the progress bar. Passing true gives the
    /// resting state, and passing false gives the "saved" state used for one second by
    /// CoSaveAction.
    /// </summary>
    void SetSaveImageActive(bool isActive)
    {
        if (isActive)
        {
            imagesSave[0].SetActive(true);
            imagesSave[1].SetActive(false);
        }
        else 
        {
            imagesSave[0].SetActive(false);
            imagesSave[1].SetActive(true);
        }

        imageSaveProgess.fillAmount = 0;
    }

    /// <summary>
    /// Paints every screen-size label white and normal, and then, only when isOn is true, bolds the
    /// label at index. The index must be inside textsScreenSize whenever isOn is true.
    /// </summary>
    void OnSelectScreenToggle(bool isOn, int index)
    {
        for (int i = 0; i < textsScreenSize.Length; i++)
        {
            textsScreenSize[i].color = Color.white;
            textsScreenSize[i].fontStyle = FontStyle.Normal;
        }

        if (isOn)
        {
            textsScreenSize[index].color = selectColor;
            textsScreenSize[index].fontStyle = FontStyle.Bold;
        }
    }

    /// <summary>
    /// Prepares the page each time it is shown. Resetting bIsRunSave here undoes a save coroutine
    /// that Close stopped midway, and nAsk -1 drops any stale question before SetActive(true)
    /// reloads the controls and shows the panel.
    /// </summary>
    public void StartShow()
    {
        SingletonA<InputDisplay>.Instance.Clear();

        if (inchType == 0)
            btnStatus = BTNStatus.SENSOR_REVERSE;
        else
            btnStatus = BTNStatus.ONLINE_UPDATE;
        bIsRunSave = false;
        nAsk = -1;
        FocusEvent();
        SetConfig();
        SetSaveImageActive(true);
        SetActive(true);
    }

    /// <summary>
    /// Sets the registration button label from the ATSConfig "registration" flag: registered
    /// devices see the unregister text, and others see the register text.
    /// </summary>
    public void CheckRegistration()
    {
        Color color = Color.white;
        imageRegs.color = color;
        color.a = 0.3f;

        bool registration = SingletonA<ATSConfig>.Instance.GetValueBool("registration");

        if (registration)
            textReg.text = unRegisterText;
        else
            textReg.text = needRegisterText;
    }

    public void SetActive()
    {
        SetActive(true);
    }

    /// <summary>
    /// Showing the page routes serial JSON replies to SetJsonData and asks for a fresh detection
    /// count. Hiding it removes the callback so replies stop reaching this page.
    /// </summary>
    public void SetActive(bool bIsActive )
    {
        if(bIsActive) 
        {
            Singleton<MHSerialInterface>.Instance.SetCallbackJsonData(SetJsonData);

            GetHitErrorCount();
        }
        else Singleton<MHSerialInterface>.Instance.SetCallbackJsonData(null);

        // Clearing the flag makes any running spinner loop exit on its next frame.
        // CoLoadingProgess then hides its overlay without an error notice, because isError stays
        // false.
        bIsUpdateCheck = false;
        m_goUpdateCheck.SetActive(false);
        m_goGameSettingPanel.SetActive(bIsActive);

        Singleton<LauncherUIBootPage>.Instance.VerSetActive(bIsActive);
    }

    /// <summary>
    /// Stops this page's coroutines, drops any pending question and hides the panel and the tap
    /// marker.
    /// </summary>
    public void Close()
    {
        // A save stopped midway leaves bIsRunSave true; StartShow clears it before the page
        // accepts input again.
        if (coSaveAction != null)
            StopCoroutine(coSaveAction);
        if (temperRoop != null) 
        {
            temperRoopBreak = true;
            StopCoroutine(temperRoop);
        }
        nAsk = -1;
        SetActive(false);
        SingletonA<InputDisplay>.Instance.Clear();
    }

    public bool GetActive()
    {
        return m_goGameSettingPanel.activeSelf;
    }

    /// <summary>
    /// Copies stored config values into the controls and labels. It applies both volumes to
    /// AudioPlayer right away, so the sound matches the sliders before anything is saved.
    /// </summary>
    void SetConfig()
    {
        toggleSensorReverse.isOn = SingletonA<Config>.Instance.GetValueBool("SB");

        int type = SingletonA<Config>.Instance.GetValueInt("type");
        // Maps config type to toggle index as 0→2, 1→3, 2→0, 3→1, 4→4 and 5→5. Any other type
        // leaves the toggles as they are.
        switch(type)
        {
            case 0:
                togglesScreenSize[2].isOn = true;
                break;
            case 1:
                togglesScreenSize[3].isOn = true;
                break;
            case 2:
                togglesScreenSize[0].isOn = true;
                break;
            case 3:
                togglesScreenSize[1].isOn = true;
                break;
            case 4:
                togglesScreenSize[4].isOn = true;
                break;
            case 5:
                togglesScreenSize[5].isOn = true;
                break;
        }

        sliderShotpoint.value = SingletonA<Config>.Instance.GetValueInt("shotpointsize");
        
        // The label reads back from the slider after the assignment, so it shows the value the
        // slider kept within its own range.
        textShotSize.text = sliderShotpoint.value.ToString();
        SetPoinsize(m_goShotPoint);

        sliderSoundvolume.value = SingletonA<Config>.Instance.GetValueInt("effectvolume");
        textSoundvolume.text = sliderSoundvolume.value.ToString();

        // Stored volumes are 0 to 100, and AudioPlayer takes 0 to 1. For example, 40 becomes 0.4.
        SingletonA<AudioPlayer>.Instance.fEffectVolume = SingletonA<Config>.Instance.GetValueInt("effectvolume") * 0.01f;

        sliderBGMvolume.value = SingletonA<Config>.Instance.GetValueInt("bgmvolume");
        textBGMvolume.text = sliderBGMvolume.value.ToString();

        SingletonA<AudioPlayer>.Instance.SetBGMVolume(SingletonA<Config>.Instance.GetValueInt("bgmvolume") * 0.01f);
    }

    /// <summary>
    /// Writes the current control state into Config. Slider values are cast to int, which drops any
    /// fraction. The "type" key goes through GetCheckType so it keeps Config's numbering.
    /// </summary>
    public void SaveGameConfig()
    {
        SingletonA<Config>.Instance.SetObjectValue("SB", toggleSensorReverse.isOn);

        int type = GetCheckType();
        SingletonA<Config>.Instance.SetObjectValue("type", type);

        SingletonA<Config>.Instance.SetObjectValue("shotpointsize", (int)sliderShotpoint.value);

        SingletonA<Config>.Instance.SetObjectValue("effectvolume", (int)sliderSoundvolume.value);

        SingletonA<Config>.Instance.SetObjectValue("bgmvolume", (int)sliderBGMvolume.value);
    }

    /// <summary>
    /// Takes the first toggle that is on and maps its index back to config type, the inverse of
    /// SetConfig's table. For example, toggle 3 on gives type 1, which SetConfig maps back to
    /// toggle 3. With no toggle on, the index stays 0 and the result is type 2.
    /// </summary>
    int GetCheckType()
    {
        int type = 0;
        for (int i = 0; i < togglesScreenSize.Length; i++) 
        {
            if (togglesScreenSize[i].isOn) 
            {
                type = i;
                break;
            }
        }

        switch(type)
        {
            case 0:
                type = 2;
                break;
            case 1:
                type = 3;
                break;
            case 2:
                type = 0;
                break;
            case 3:
                type = 1;
                break;
            case 4:
                type = 4;
                break;
            case 5:
                type = 5;
                break;
        }

        return type;
    }

    /// <summary>
    /// Handles a tap at screen coordinates. It returns true only when the tap hits an object while
    /// no overlay, confirmation or save is blocking input.
    /// </summary>
    public bool UIOnClick(float x, float y)
    {
        // Runs before the guards, so every tap refreshes the detection count, even one that is
        // then ignored.
        GetHitErrorCount();

        if (!m_goGameSettingPanel.activeInHierarchy)
            return false;

        if (m_goUpdateCheck.activeSelf)
            return false;

        if (factoryResetCheck.activeSelf)
            return false;

        if (bIsRunSave)
            return false;

        // Hit-tests the tap against 2D objects under the main camera. The tap marker is drawn
        // whether or not anything was hit.
        UnityEngine.GameObject target = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        SingletonA<InputDisplay>.Instance.Display(x, y);
        StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(wait));

        if (target == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }

        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        // The hit object's name decides the focused item and its action.
        SearchGameObjectEvent(target.name);

        return true;
    }

    /// <summary>
    /// Handles the keys "U", "D", "L", "R" and "S". It moves btnStatus around the grid described on
    /// BTNStatus, or changes slider values, or activates the focused item. It is ignored under the
    /// same conditions as UIOnClick.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (!m_goGameSettingPanel.activeInHierarchy)
            return;

        if (m_goUpdateCheck.activeSelf)
            return;

        if (factoryResetCheck.activeSelf)
            return;

        if (bIsRunSave)
            return;

        if (keys.Equals("U"))
        {
            switch (btnStatus)
            {
                // Up from the top row wraps to SAVE at the bottom.
                case BTNStatus.SENSOR_REVERSE: btnStatus = BTNStatus.SAVE; break;
                case BTNStatus.ONLINE_UPDATE:
                    // Up from ONLINE_UPDATE reaches SENSOR_REVERSE only when that row exists (type
                    // 0); otherwise it wraps to the bottom in the same column.
                    if (inchType == 0)
                        btnStatus = BTNStatus.SENSOR_REVERSE;
                    else
                        btnStatus = BTNStatus.SAVE;
                    break;
                case BTNStatus.USB_UPDATE:
                    {
                        if (inchType == 0)
                            btnStatus = BTNStatus.SENSOR_REVERSE;
                        else
                            btnStatus = BTNStatus.CP;
                    }
                    break;
                case BTNStatus.PRODUCT_REGI: btnStatus = BTNStatus.ONLINE_UPDATE; break;
                case BTNStatus.CONTENT_MANAGEMENT: btnStatus = BTNStatus.USB_UPDATE; break;
                case BTNStatus.SHOT_POINT_SIZE: btnStatus = BTNStatus.PRODUCT_REGI; break;
                case BTNStatus.SOUND_VOLUME: btnStatus = BTNStatus.SHOT_POINT_SIZE; break;
                case BTNStatus.BGM_VOLUME: btnStatus = BTNStatus.SOUND_VOLUME; break;
                case BTNStatus.FACTORY_RESET: btnStatus = BTNStatus.BGM_VOLUME; break;
                // Both reset buttons go up to the single BGM row, because the slider rows span the
                // full width.
                case BTNStatus.SETTING_RESET: btnStatus = BTNStatus.BGM_VOLUME; break;
                case BTNStatus.SENSOR_CHECK: btnStatus = BTNStatus.FACTORY_RESET; break;
                case BTNStatus.EXIT_PROGRAM: btnStatus = BTNStatus.SETTING_RESET; break;
                case BTNStatus.SAVE: btnStatus = BTNStatus.SENSOR_CHECK; break;
                case BTNStatus.CP: btnStatus = BTNStatus.EXIT_PROGRAM; break;
                default: break;
            }
        }
        else if (keys.Equals("D"))
        {
            // Down mirrors up. Both cells of the PRODUCT_REGI row enter the full-width shot point
            // slider, and the bottom row wraps to the top while keeping its column, so CP returns
            // to USB_UPDATE.
            switch (btnStatus)
            {
                case BTNStatus.SENSOR_REVERSE: btnStatus = BTNStatus.ONLINE_UPDATE; break;
                case BTNStatus.ONLINE_UPDATE: btnStatus = BTNStatus.PRODUCT_REGI; break;
                case BTNStatus.USB_UPDATE: btnStatus = BTNStatus.CONTENT_MANAGEMENT; break;
                case BTNStatus.PRODUCT_REGI: 
                case BTNStatus.CONTENT_MANAGEMENT: btnStatus = BTNStatus.SHOT_POINT_SIZE; break;
                case BTNStatus.SHOT_POINT_SIZE: btnStatus = BTNStatus.SOUND_VOLUME; break;
                case BTNStatus.SOUND_VOLUME: btnStatus = BTNStatus.BGM_VOLUME; break;
                case BTNStatus.BGM_VOLUME: btnStatus = BTNStatus.FACTORY_RESET; break;
                case BTNStatus.FACTORY_RESET: btnStatus = BTNStatus.SENSOR_CHECK; break;
                case BTNStatus.SETTING_RESET: btnStatus = BTNStatus.EXIT_PROGRAM; break;
                case BTNStatus.SENSOR_CHECK: btnStatus = BTNStatus.SAVE; break;
                case BTNStatus.EXIT_PROGRAM: btnStatus = BTNStatus.CP; break;
                case BTNStatus.SAVE:
                    if (inchType == 0)
                        btnStatus = BTNStatus.SENSOR_REVERSE;
                    else
                        btnStatus = BTNStatus.ONLINE_UPDATE;
                    break;
                case BTNStatus.CP:
                    if (inchType == 0)
                        btnStatus = BTNStatus.SENSOR_REVERSE;
                    else
                        btnStatus = BTNStatus.USB_UPDATE;
                    break;
                default: break;
            }
        }
        else if (keys.Equals("L"))
        {
            // Left and right behave the same: on two-cell rows they switch cells, and on slider
            // rows they change the value (left lowers, right raises). SENSOR_REVERSE does not
            // move.
            switch (btnStatus)
            {
                case BTNStatus.ONLINE_UPDATE: btnStatus = BTNStatus.USB_UPDATE; break;
                case BTNStatus.USB_UPDATE: btnStatus = BTNStatus.ONLINE_UPDATE; break;
                case BTNStatus.PRODUCT_REGI: btnStatus = BTNStatus.CONTENT_MANAGEMENT; break;
                case BTNStatus.CONTENT_MANAGEMENT: btnStatus = BTNStatus.PRODUCT_REGI; break;
                case BTNStatus.SHOT_POINT_SIZE:
                case BTNStatus.SOUND_VOLUME:
                case BTNStatus.BGM_VOLUME: SlideEvent(false); break;
                case BTNStatus.FACTORY_RESET: btnStatus = BTNStatus.SETTING_RESET; break;
                case BTNStatus.SETTING_RESET: btnStatus = BTNStatus.FACTORY_RESET; break;
                case BTNStatus.SENSOR_CHECK: btnStatus = BTNStatus.EXIT_PROGRAM; break;
                case BTNStatus.EXIT_PROGRAM: btnStatus = BTNStatus.SENSOR_CHECK; break;
                case BTNStatus.SAVE: btnStatus = BTNStatus.CP; break;
                case BTNStatus.CP: btnStatus = BTNStatus.SAVE; break;
                default: break;
            }
        }
        else if (keys.Equals("R"))
        {
            switch (btnStatus)
            {
                case BTNStatus.ONLINE_UPDATE: btnStatus = BTNStatus.USB_UPDATE; break;
                case BTNStatus.USB_UPDATE: btnStatus = BTNStatus.ONLINE_UPDATE; break;
                case BTNStatus.PRODUCT_REGI: btnStatus = BTNStatus.CONTENT_MANAGEMENT; break;
                case BTNStatus.CONTENT_MANAGEMENT: btnStatus = BTNStatus.PRODUCT_REGI; break;
                case BTNStatus.SHOT_POINT_SIZE:
                case BTNStatus.SOUND_VOLUME:
                case BTNStatus.BGM_VOLUME: SlideEvent(true); break;
                case BTNStatus.FACTORY_RESET: btnStatus = BTNStatus.SETTING_RESET; break;
                case BTNStatus.SETTING_RESET: btnStatus = BTNStatus.FACTORY_RESET; break;
                case BTNStatus.SENSOR_CHECK: btnStatus = BTNStatus.EXIT_PROGRAM; break;
                case BTNStatus.EXIT_PROGRAM: btnStatus = BTNStatus.SENSOR_CHECK; break;
                case BTNStatus.SAVE: btnStatus = BTNStatus.CP; break;
                case BTNStatus.CP: btnStatus = BTNStatus.SAVE; break;
                default: break;
            }
        }
        else if (keys.Equals("S"))
        {
            // Returns without reaching FocusEvent below, because SelectEvent repaints the focus
            // itself.
            SelectEvent();
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return;
        }

        // Runs after every move. A key that is not handled only repaints the current focus.
        FocusEvent();
    }

    /// <summary>
    /// Saves through the settings page, fills the progress bar over 1.5 seconds, then shows the
    /// "saved" image for one second. bIsRunSave blocks input throughout. At 60 frames per second
    /// each frame adds about 0.011 to the fill, so the bar is full after about 90 frames; the clamp
    /// stops any overshoot on the last frame.
    /// </summary>
    IEnumerator CoSaveAction()
    {
        bIsRunSave = true;
        float ft = 0f;

        Singleton<LauncherUISettingPage>.Instance.Save();

        imageSaveText.SetActive(true);

        while (ft < 1.5f)
        {
            imageSaveProgess.fillAmount += Time.deltaTime / 1.5f;
            ft += Time.deltaTime;
            if (imageSaveProgess.fillAmount >= 1f)
                imageSaveProgess.fillAmount = 1f;

            yield return null;
        }

        imageSaveText.SetActive(false);

        ft = 0f;
        SetSaveImageActive(false);

        while (ft < 1f)
        {
            ft += Time.deltaTime;
            yield return null;
        }

        SetSaveImageActive(true);
        bIsRunSave = false;
    }

    /// <summary>
    /// Acts on a notice-page answer using the stored question code. For select 11 it runs the asked
    /// action. For select 10, nAsk 2 only clears the update flag, nAsk 5 restarts Windows at once
    /// with "shutdown /r /t 0", and every other code drops the question and shows the settings page
    /// again.
    /// </summary>
    void NoticeButtonSelect(int select)
    {
        if (select == 11)
        {
            if (nAsk == 0)
            {
                RunSettingReset();
            }
            else if (nAsk == 1)
            {
                RunFactoryReset();
            }
            else if (nAsk == 2)
            {
                // Returns before any reset of nAsk, so it stays 2 while RunUpdateCheck registers
                // this method again for the update prompts.
                StartCoroutine(RunUpdateCheck());
                return;
            }
            else if (nAsk == 3)
            {
                ExitProgram();
            }
            else if (nAsk == 4)
            {
                StartCoroutine(Unregistration());
            }
        }
        else if (select == 10)
        {
            if (nAsk == 2)
                bIsUpdateCheck = false;
            else if (nAsk == 5)
                Process.Start("shutdown", "/r /t 0");

            // After the restart command the question is left at 5 and the settings page is not
            // shown again.
            if (nAsk == 5)
                return;

            nAsk = -1;
            Singleton<LauncherUISettingPage>.Instance.SetActive(true, GAME_STATE.SETTING);
        }
    }
    /// <summary>
    /// Asks before an update check. It first resets the update page flag and the download counters,
    /// then opens the notice with question code 2 and button set 1.
    /// </summary>
    void UpdateCheck()
    {
        Singleton<LauncherUIUpdatePage>.Instance.firstUpdateCheck = false;
        Singleton<PackageManager>.Instance.downloadCount = 0;
        Singleton<PackageManager>.Instance.downloadCountToReset = 0;
        Singleton<LauncherUIUpdatePage>.Instance.DownloadOnOff(true);
        nAsk = 2;
        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(strUpdateCheck);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
    }

    /// <summary>
    /// Handler for the serial page's productCheckEnd event. It refreshes the registration label and
    /// then reruns the online check with the event's value; "skip" bypasses the redirect to serial
    /// input.
    /// </summary>
    private void EventPass(string value)
    {
        CheckRegistration();
        
        StartCoroutine(OnlineUpdateCheck(value));
    }

    /// <summary>
    /// Online update path. It shows the spinner, waits for the network check and the ID check, then
    /// either redirects to serial input or starts a server update check. When offline it shows the
    /// no-network error instead.
    /// </summary>
    IEnumerator OnlineUpdateCheck(string value = "")
    {
        bIsUpdateCheck = true;

        // Not awaited. The spinner keeps turning until bIsUpdateCheck is cleared or its 60-second
        // timeout fires.
        StartCoroutine(CoLoadingProgess());

        yield return StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());
        yield return StartCoroutine(Singleton<LauncherUIProductPage>.Instance.IDCheck());

        // Redirects only when value is not "skip", the network is up and the serial interface's
        // isDefaultKeyCheck is set.
        if (value != "skip" && Singleton<LauncherUIBootPage>.Instance.bIsInternet && Singleton<MHSerialInterface>.Instance.isDefaultKeyCheck)
        {
            // After two seconds the launcher state switches to serial input, with SETTING as the
            // return state, and this page hides itself.
            yield return new WaitForSeconds(2f);
            LauncherMainScript.eGAME_STATE = GAME_STATE.SERIALINPUT;
            Singleton<LauncherUISerialInputPage>.Instance.eGAME_STATE = GAME_STATE.SETTING;
            Singleton<LauncherUISerialInputPage>.Instance.StartShow();
            SetActive(false);
            bIsUpdateCheck = false;
            yield break;
        }

        Singleton<LauncherUIUpdatePage>.Instance.firstUpdateCheck = false;

        Singleton<PackageManager>.Instance.onlineUpdate = true;

        Singleton<PackageManager>.Instance.downloadCount = 0;
        Singleton<PackageManager>.Instance.downloadCountToReset = 0;
        Singleton<LauncherUIUpdatePage>.Instance.DownloadOnOff(true);

        // Offline shows error 0 and clears the flag, which ends the spinner. Online leaves the
        // flag set, so the spinner runs until other code clears it or the 60-second timeout fires.
        if (!Singleton<LauncherUIBootPage>.Instance.bIsInternet)
        {
            Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.SETTING);
            Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0, null);
            bIsUpdateCheck = false;
        }
        else
        {
            Singleton<PackageManager>.Instance.ServerUpdateCheck(true, false);
        }
    }

    /// <summary>
    /// USB update path. Setting onlineUpdate to false makes a spinner timeout show the USB error
    /// text instead of the online one.
    /// </summary>
    void USBUpdateCheck()
    {
        bIsUpdateCheck = true;
        Singleton<PackageManager>.Instance.onlineUpdate = false;

        StartCoroutine(CoLoadingProgess());

        StartCoroutine(Singleton<PackageManager>.Instance.USBUpdateCheck_Test());
    }

    /// <summary>
    /// Runs after the update question is confirmed. It shows the settings page again, closes the
    /// notice, checks the network, then either shows the offline error or starts the server check
    /// and registers NoticeButtonSelect for the notices that follow.
    /// </summary>
    public IEnumerator RunUpdateCheck()
    {
        UnityEngine.Debug.Log("Run Update check");
        Singleton<LauncherUISettingPage>.Instance.SetActive(true, GAME_STATE.SETTING);
        Singleton<LauncherUINoticePage>.Instance.Close();

        bIsUpdateCheck = true;

        StartCoroutine(CoLoadingProgess());
        yield return StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());

        if (!Singleton<LauncherUIBootPage>.Instance.bIsInternet)
        {
            Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.SETTING);
            Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0, null);
            bIsUpdateCheck = false;
        }
        else
        {
            bIsUpdateCheck = true;
            Singleton<PackageManager>.Instance.ServerUpdateCheck(true, false);
            Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
        }
    }

    /// <summary>
    /// Asks before a setting reset: question code 0, button set 1, with the settings page hidden
    /// while the notice is open.
    /// </summary>
    void SettingReset()
    {
        nAsk = 0;
        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(strSettingReset);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
        Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
    }

    /// <summary>
    /// Resets Config and reloads Warning, then hands its JSON to NewMath. SetConfig then copies the
    /// reset values into the controls and the volumes before the notice closes and the settings
    /// page returns.
    /// </summary>
    public void RunSettingReset()
    {
        SingletonA<Config>.Instance.Reset();
        SingletonA<Warning>.Instance.Load();
        Singleton<NewMath>.Instance.SetMathConfig(SingletonA<Warning>.Instance.m_json);
        SetConfig();
        Singleton<LauncherUINoticePage>.Instance.Close();
        Singleton<LauncherUISettingPage>.Instance.SetActive(true, GAME_STATE.NONE);
    }

    /// <summary>
    /// Shows the unregister spinner, waits for the product page's unregistration, refreshes the
    /// label and removes two local data files. It then stops the spinner and shows the reboot
    /// notice with question code 5 and button set 4.
    /// </summary>
    IEnumerator Unregistration()
    {
        // UnregisterCor loops while this launcher-wide flag is true.
        LauncherMainScript.isUnregiRun = true;
        StartCoroutine(UnregisterCor());
        yield return StartCoroutine(Singleton<LauncherUIProductPage>.Instance.RunUnregistration());
        CheckRegistration();

        string file1 = @"C:\FentaDor\Fentador\Launcher\Output\ats.bin";
        string file2 = @"C:\FentaDor\Fentador\Launcher\Output\package.bin";
        // Each file is deleted only if it exists, so a missing file is skipped without error.
        if (System.IO.File.Exists(file1))
            System.IO.File.Delete(file1);
        if (System.IO.File.Exists(file2))
            System.IO.File.Delete(file2);

        string notice = $"PRODUCT UNREGISTRATION IS COMPLETE. SMT WILL BE REBOOTED.\r\n\r\n제품 등록 해제가 완료되었습니다. SMT를 재부팅합니다.";

        // Clearing the flag ends UnregisterCor on its next frame.
        LauncherMainScript.isUnregiRun = false;
        nAsk = 5;
        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(notice);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(4);
    }

    /// <summary>
    /// Needs the network before it asks. When offline it shows error 0; otherwise it shows the
    /// bilingual warning with question code 4 and button set 3.
    /// </summary>
    IEnumerator RequestUnregistration()
    {
        yield return StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());

        if (!Singleton<LauncherUIBootPage>.Instance.bIsInternet)
        {
            Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.SETTING);
            Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0, null);
            bIsUpdateCheck = false;
        }
        else
        {
            nAsk = 4;
            Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
            Singleton<LauncherUINoticePage>.Instance.StartShow(false);
            Singleton<LauncherUINoticePage>.Instance.SetNoticeText(unRegisterRequestText);
            Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(3);
        }
    }

    /// <summary>
    /// Does nothing while bIsUpdateCheck is already set. Otherwise it uses that flag to show
    /// FactoryResetCor while MoveApkToPackageFolder prepares the reset program, and then asks with
    /// question code 1.
    /// </summary>
    IEnumerator FactoryReset()
    {
        if (!bIsUpdateCheck)
        {
            bIsUpdateCheck = true;

            StartCoroutine(FactoryResetCor());
            // Waits one frame so the spinner is showing before the extraction starts.
            yield return null;

            // MoveApkToPackageFolder clears bIsUpdateCheck when it finishes, which ends the
            // spinner before the question appears.
            yield return StartCoroutine(MoveApkToPackageFolder());

            nAsk = 1;
            Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
            Singleton<LauncherUINoticePage>.Instance.StartShow(false);
            Singleton<LauncherUINoticePage>.Instance.SetNoticeText(strFactoryReset);
            Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
        }
    }

    public void RunFactoryReset()
    {
        FactoryResetTest();
    }

    /// <summary>
    /// Waits for PackageManager's own RemoveAllPackage coroutine to finish.
    /// </summary>
    IEnumerator RemoveAllPackage()
    {
        yield return StartCoroutine(Singleton<PackageManager>.Instance.RemoveAllPackage());
    }

    /// <summary>
    /// Stops the serial interface, resets the settings, starts the external reset program and quits
    /// the application.
    /// </summary>
    void FactoryResetTest()
    {
        try
        {
            // The serial interface is turned off first. The catch block turns it back on if
            // starting the program throws, but by then the settings reset has already been applied
            // and saved.
            Singleton<MHSerialInterface>.Instance.SetActive(false);
            RunSettingReset();
            // 프로세스 시작
            Process process = new Process();
            // 실행 파일 경로 설정
            process.StartInfo.FileName = @"C:/GunPower/Gunpower/FactoryReset/FactoryReset.exe";
            // 프로세스 시작
            process.Start();

            Application.Quit();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Failed to start process: " + e.Message);
            Singleton<MHSerialInterface>.Instance.SetActive(true);
        }
    }

    /// <summary>
    /// Asks before exiting: question code 3, button set 1, with the settings page hidden behind the
    /// notice.
    /// </summary>
    void ExitProgramRequest()
    {
        nAsk = 3;
        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(exitProgramText);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
        Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
    }

    void ExitProgram()
    {
        AppManager.Quit(0);
    }

    /// <summary>
    /// Parses an RRGGBBAA string of eight hex digits. For example, "FF000080" gives bytes 255, 0, 0
    /// and 128, and the alpha becomes about 0.502 after the Color32-to-Color conversion. A shorter
    /// string makes Substring throw, and non-hex digits make byte.Parse throw.
    /// </summary>
    public Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);

        return new Color32(r, g, b, a);
    }

    /// <summary>
    /// Scales the shot point preview from the slider value and the config "nMoSize": scale = value
    /// × 0.02 × 32 / nMoSize. For example, a value of 50 with nMoSize 32 gives scale 1.0, and with
    /// nMoSize 64 gives 0.5. An nMoSize of 0 makes the float division give infinity.
    /// </summary>
    void SetPoinsize(GameObject obj )
    {
        Transform targetTransform = obj.transform;
        targetTransform.localRotation = Quaternion.identity;

        int kind = GetCheckType();

        int Mosize = SingletonA<Config>.Instance.GetValueInt("nMoSize");
        float fRobj = 32f / Mosize;

        float scale = sliderShotpoint.value * 0.02f * fRobj;
        targetTransform.localScale = new Vector3(scale, scale, scale);
    }

    /// <summary>
    /// Centers and shows the loading overlay, turns it at 300 degrees per second while
    /// bIsUpdateCheck is true, and hides it when the flag clears.
    /// </summary>
    IEnumerator CoLoadingProgess()
    {
        float ft = 0.0f;
        bool isError = false;
        m_goUpdateCheck.transform.localPosition = Vector2.zero;
        m_goUpdateCheck.SetActive(true);
        while (bIsUpdateCheck)
        {
            m_goProgressImage.Rotate(0, 0, -300 * Time.deltaTime); ft += Time.deltaTime;
            yield return null;

            // After 60 seconds it clears the flag itself and marks the run as an error.
            if (ft >= 60f)
            {
                bIsUpdateCheck = false;
                isError = true;
                break;
            }
        }

        m_goUpdateCheck.SetActive(false);
        // Only a timeout shows an error notice. PackageManager.onlineUpdate picks the USB or the
        // online text, and button set 0 is used with the settings page hidden.
        if (isError && !Singleton<PackageManager>.Instance.onlineUpdate)
        {
            Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
            Singleton<LauncherUINoticePage>.Instance.StartShow(false);
            Singleton<LauncherUINoticePage>.Instance.SetNoticeText("USB update error. Please check the USB connection.");
            Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
            Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);                        
        }
        else if (isError && Singleton<PackageManager>.Instance.onlineUpdate)
        {
            Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
            Singleton<LauncherUINoticePage>.Instance.StartShow(false);
            Singleton<LauncherUINoticePage>.Instance.SetNoticeText("Online update error. Please check the network and try again.");            
            Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
            Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);                        
        }        
    }

    /// <summary>
    /// Sensor firmware below version 424 has its counts read straight from MHLogManager. Newer
    /// firmware is sent "X\n" over the serial interface, or over the native UART on Android, and
    /// the reply comes back through SetJsonData.
    /// </summary>
    void GetHitErrorCount()
    {
        if (MHSerialMsgSensor.nDevVer < 424)
        {
            int nHitCount = MHLogManager.GetDetection();
            int nErrorCount = MHLogManager.GetError();
            SetHitErrorCount(nHitCount, nErrorCount);
        }
        else
        {
            if (UnityEngine.Application.platform != RuntimePlatform.Android)
                Singleton<MHSerialInterface>.Instance.SendData(1, "X\n");
            else
                Singleton<NativeInternaluart>.Instance.SendData("X\n");
        }
    }

    /// <summary>
    /// Handles a serial JSON reply only when its first entry is named "HC". That entry is read as
    /// the hit count and the second entry as the error count, and each must parse as an int or
    /// int.Parse throws.
    /// </summary>
    void SetJsonData(JsonObject jsonObject)
    {
        JsonObjectCollection j = jsonObject as JsonObjectCollection;

        if (j[0].Name.Equals("HC"))
        {
            int nHitCount = int.Parse(j[0].GetValue().ToString());
            int nErrorCount = int.Parse(j[1].GetValue().ToString());
            SetHitErrorCount(nHitCount, nErrorCount);
        }
    }

    /// <summary>
    /// Only the hit count is written to the label.
    /// </summary>
    void SetHitErrorCount(int nHitCount, int nErrorCount)
    {
        txtCount.text = string.Format("DETECTION COUNT\n{0}", nHitCount);
    }
     

    /// <summary>
    /// Clears every highlight, then highlights the focused item. Slider items also tint their bar
    /// and value text, SENSOR_REVERSE tints only its label, and button items show their frame and
    /// label when those are assigned.
    /// </summary>
    void FocusEvent()
    {
        ResetControl();

        switch (btnStatus)
        {
            case BTNStatus.SENSOR_REVERSE:
            case BTNStatus.SHOT_POINT_SIZE:
            case BTNStatus.SOUND_VOLUME:
            case BTNStatus.BGM_VOLUME:
                switch (btnStatus)
                {
                    case BTNStatus.SHOT_POINT_SIZE: imageSliders[0].color = selectColor; textShotSize.color = selectColor; textShotSize.fontStyle = FontStyle.Bold; break;
                    case BTNStatus.SOUND_VOLUME: imageSliders[1].color = selectColor; textSoundvolume.color = selectColor; textSoundvolume.fontStyle = FontStyle.Bold; break;
                    case BTNStatus.BGM_VOLUME: imageSliders[2].color = selectColor; textBGMvolume.color = selectColor; textBGMvolume.fontStyle = FontStyle.Bold; break;
                }
                texts[(int)btnStatus].color = selectColor;
                texts[(int)btnStatus].fontStyle = FontStyle.Bold;
                break;

            case BTNStatus.ONLINE_UPDATE:
            case BTNStatus.USB_UPDATE:            
            case BTNStatus.PRODUCT_REGI:
            case BTNStatus.CONTENT_MANAGEMENT:
            case BTNStatus.FACTORY_RESET:
            case BTNStatus.SETTING_RESET:            
            case BTNStatus.SENSOR_CHECK:
            case BTNStatus.EXIT_PROGRAM:
            case BTNStatus.SAVE:
            case BTNStatus.CP:
                if (m_goSelects[(int)btnStatus] != null)
                    m_goSelects[(int)btnStatus].gameObject.SetActive(true);
                if (texts[(int)btnStatus] != null)
                {
                    texts[(int)btnStatus].color = selectColor;
                    texts[(int)btnStatus].fontStyle = FontStyle.Bold;
                }
                break;
        }
    }

    /// <summary>
    /// Changes the focused slider by one step: the shot point size by 2, up to 100, and each volume
    /// by 5, within 0 to 100. For example, a volume of 3 lowered by 5 gives -2, which is clamped to
    /// 0. Volume changes go to AudioPlayer at once, and the shot point change rescales the preview.
    /// </summary>
    void SlideEvent(bool isUP)
    {
        if (btnStatus == BTNStatus.SHOT_POINT_SIZE)
        {
            float value = sliderShotpoint.value;
            if (isUP)
            {
                value += 2f;
                if (value > 100f) { value = 100f; }
            }
            else
            {
                value -= 2f;
                if (value < 0) { value = 1f; }
            }
            sliderShotpoint.value = value;

            textShotSize.text = sliderShotpoint.value.ToString();
            SetPoinsize(m_goShotPoint);
        }
        else if (btnStatus == BTNStatus.SOUND_VOLUME)
        {
            float value = sliderSoundvolume.value;
            if (isUP)
            {
                value += 5f;
                if (value > 100f) { value = 100f; }
            }
            else
            {
                value -= 5f;
                if (value < 0f) { value = 0; }
            }
            sliderSoundvolume.value = value;
            textSoundvolume.text = sliderSoundvolume.value.ToString();

            SingletonA<AudioPlayer>.Instance.fEffectVolume = sliderSoundvolume.value * 0.01f;
        }
        else if (btnStatus == BTNStatus.BGM_VOLUME)
        {
            float value = sliderBGMvolume.value;
            if (isUP)
            {
                value += 5f;
                if (value > 100f) { value = 100f; }
            }
            else
            {
                value -= 5f;
                if (value < 0f) { value = 0; }
            }
            sliderBGMvolume.value = value;
            textBGMvolume.text = sliderBGMvolume.value.ToString();

            SingletonA<AudioPlayer>.Instance.SetBGMVolume(sliderBGMvolume.value * 0.01f);
        }
    }
    /// <summary>
    /// Activates the focused item. It repaints the focus first, so a tap that has just set
    /// btnStatus is highlighted before its action runs. isUP only matters for the sliders.
    /// </summary>
    void SelectEvent(bool isUP = false)
    {
        FocusEvent();
        switch (btnStatus)
        {
            case BTNStatus.SENSOR_REVERSE:
                toggleSensorReverse.isOn = !toggleSensorReverse.isOn;
                break;
            case BTNStatus.ONLINE_UPDATE:
                StartCoroutine(OnlineUpdateCheck()); break;
            case BTNStatus.USB_UPDATE: USBUpdateCheck(); break;
            case BTNStatus.PRODUCT_REGI:
                {
                    // Unregistered devices are sent to the product check step and this GameObject
                    // is hidden. Registered devices get the unregistration request instead.
                    if (!SingletonA<ATSConfig>.Instance.GetValueBool("registration"))
                    {
                        Singleton<LauncherUISettingPage>.Instance.SetProc((int)LauncherUISettingPage.PROC.PRODUCT_CHECK);
                        this.gameObject.SetActive(false);
                    }
                    else
                        StartCoroutine(RequestUnregistration());
                } break;
            case BTNStatus.CONTENT_MANAGEMENT: Singleton<LauncherUISettingPage>.Instance.SetProc((int)LauncherUISettingPage.PROC.CONTENT_LIST); break;
            case BTNStatus.SHOT_POINT_SIZE:
            case BTNStatus.SOUND_VOLUME:
            case BTNStatus.BGM_VOLUME: SlideEvent(isUP); break;
            case BTNStatus.FACTORY_RESET:
                StartCoroutine(FactoryReset());
                break;
            case BTNStatus.SETTING_RESET: SettingReset(); break;
            case BTNStatus.SENSOR_CHECK: Singleton<LauncherUISettingPage>.Instance.SetProc((int)LauncherUISettingPage.PROC.INCH); break;
            case BTNStatus.EXIT_PROGRAM: ExitProgramRequest(); break;
            case BTNStatus.SAVE:
                {
                    // A Save pressed again while a save is running is ignored. The old handle is
                    // stopped before a new run starts.
                    if (!bIsRunSave)
                    {
                        if (coSaveAction != null)
                            StopCoroutine(coSaveAction);

                        coSaveAction = StartCoroutine(CoSaveAction());
                    }
                }
                break;
            case BTNStatus.CP: Singleton<LauncherUISettingPage>.Instance.SetProc((int)LauncherUISettingPage.PROC.CONTENT_DISPLAY); break;
        }
    }

    /// <summary>
    /// Returns every frame, label, slider bar and value text to white and normal weight, then shows
    /// the frame of the focused item again if it has one.
    /// </summary>
    void ResetControl()
    {
        for (int i = 0; i < m_goSelects.Length; i++)
        {
            if (m_goSelects[i] != null)
                m_goSelects[i].SetActive(false);
        }
        for (int i = 0; i < texts.Length; i++)
        {
            if (texts[i] != null)
            {
                texts[i].color = Color.white;
                texts[i].fontStyle = FontStyle.Normal;
            }
        }

        for (int i = 0; i < 3; i++)
            imageSliders[i].color = Color.white;
        textShotSize.color = Color.white; textShotSize.fontStyle = FontStyle.Normal;
        textSoundvolume.color = Color.white; textSoundvolume.fontStyle = FontStyle.Normal;
        textBGMvolume.color = Color.white; textBGMvolume.fontStyle = FontStyle.Normal;

        if (m_goSelects[(int)btnStatus] != null)
            m_goSelects[(int)btnStatus].SetActive(true);
    }

    /// <summary>
    /// Maps a tapped object's name to a focused item and activates it. Names containing "Slider"
    /// pick a slider by "Shot", "Vol" or "Bgm", checked in that order, and pick the direction by
    /// "Up". For example, "SliderShotUp" picks SHOT_POINT_SIZE and raises it by 2.
    /// </summary>
    void SearchGameObjectEvent(string objName)
    {
        bool isUP = false;
        ResetControl();
        if (objName.Contains("Slider"))
        {
            if (objName.Contains("Shot")) btnStatus = BTNStatus.SHOT_POINT_SIZE;
            else if (objName.Contains("Vol")) btnStatus = BTNStatus.SOUND_VOLUME;
            else if (objName.Contains("Bgm")) btnStatus = BTNStatus.BGM_VOLUME;

            if (objName.Contains("Up")) isUP = true;
            else if (objName.Contains("Down")) isUP = false;
        }
        else
        {
            // Any root whose name contains the tapped name sets btnStatus to that root's index,
            // and the last match wins. With no match, btnStatus keeps its previous value and that
            // item is activated.
            for (int i = 0; i < m_goRoots.Length; i++)
            {
                if (m_goRoots[i].name.Contains(objName))
                    btnStatus = (BTNStatus)i;
            }
        }

        SelectEvent(isUP);
    }

    /// <summary>
    /// Unpacks the bundled reset program into its folder when the bundled version is newer or no
    /// installed version is found. It always clears bIsUpdateCheck at the end. Only the first
    /// TextAsset in the resource folder is used.
    /// </summary>
    public IEnumerator MoveApkToPackageFolder()
    {
        string destinationFilePath = $@"C:/GunPower/Gunpower/FactoryReset";
        string temp = $@"C:/GunPower/Gunpower/Launcher/temp";

        Version exisVer = null;
        bool isCopy = true;


        //resources폴더(pc)의 zip파일 로드
        var packages = UnityEngine.Resources.LoadAll<TextAsset>($"FactoryReset/PC");
        byte[] writefile = null;
        string resName = "";
        foreach (var package in packages)
        {
            resName = package.name;
            writefile = package.bytes;
            break;
        }
        // With no bundled resource, nothing is copied, but the flag is still cleared below.
        if (resName != "")
        {
            // Resource names are read as "FactoryReset_" plus a dotted version, compared part by
            // part, e.g. "FactoryReset_1.2.10" is newer than 1.2.9. A name without that form makes
            // the Version parse throw.
            Version resVer = new Version(resName.Replace("FactoryReset_", ""));
            resName += ".zip";

            //FactoryReset 폴더 존재여부 탐색.
            if (Directory.Exists(destinationFilePath))
            {
                foreach (string file in Directory.GetFiles(destinationFilePath))
                {
                    if (file.Contains("Ver"))
                    {
                        // The installed version comes from the first file whose path contains
                        // "Ver", read as "Ver_" plus a dotted version, e.g. "Ver_1.2.0".
                        exisVer = new Version(Path.GetFileName(file).Replace("Ver_", ""));
                        break;
                    }
                }

                //탐색된 폴더 버전 이름 추출.
                if (exisVer != null)
                {
                    // The bundled package is copied only when it is strictly newer than the
                    // installed one. When no version file is found, exisVer stays null and the copy
                    // always happens.
                    isCopy = resVer > exisVer ? true : false;
                }
            }
         
            if(isCopy)
            {
                //앱 내의 임시 경로에 우선 저장 후 압축 해제
                string destinationFilePath2 = Path.Combine(temp, resName);
                // The temp folder must already exist, because File.WriteAllBytes does not create
                // missing folders.
                File.WriteAllBytes(destinationFilePath2, writefile);

                //압축해제 및 destinationFilePath2 zip파일 삭제
                //기존 폴더가 존재한다면, 삭제후 재생성.
                if (Directory.Exists(destinationFilePath))
                {
                    // Wiping the folder first means files from the old package that are not in the
                    // new one do not remain.
                    Directory.Delete(destinationFilePath, true); //파일 전부 삭제
                    Directory.CreateDirectory(destinationFilePath);//다시 생성
                }

                PackageZip temppackZip = new PackageZip();
                // Unzips on a worker thread. The loop below checks the completion flag once per
                // frame, so the spinner keeps turning meanwhile.
                temppackZip.UnZipFileThread(destinationFilePath2, destinationFilePath);
                while (!temppackZip.isThreadRunComplete)
                    yield return null;

                File.Delete(destinationFilePath2); //temp zip 파일 삭제
            }
        }

        yield return null;
        // Cleared even when no copy happened, so the factory reset spinner ends and FactoryReset
        // can go on to ask its question.
        bIsUpdateCheck = false;
    }

    public void ApkDownloadCompleteMethod(string result)
    {
        if (!(result == "Fail"))
        {
            isApkDownloading = false;
        }
    }

    /// <summary>
    /// Writes the bytes on a new thread and returns at once. apkWriteDone is set only after a
    /// successful write and is not reset here.
    /// </summary>
    void SaveAPK(string destinationFilePath, byte[] apkData)
    {
        // 별도의 스레드에서 파일 쓰기 작업을 수행
        Thread wt = new Thread(() =>
        {
            WriteFile(destinationFilePath, apkData);
        });
        wt.Start();
    }

    /// <summary>
    /// Runs on the worker thread. A failed write is logged and leaves apkWriteDone unchanged.
    /// </summary>
    void WriteFile(string destinationFilePath, byte[] apkData)
    {
        try
        {
            File.WriteAllBytes(destinationFilePath, apkData);
            apkWriteDone = true;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("APK 파일 저장 중 오류 발생: " + e.Message);
        }
    }

    /// <summary>
    /// Centers and shows the factory reset overlay, turns it while bIsUpdateCheck is true, and
    /// hides it when the flag clears. After 180 seconds it clears the flag itself.
    /// </summary>
    IEnumerator FactoryResetCor()
    {
        float ft = 0.0f;
        factoryResetCheck.transform.localPosition = Vector2.zero;
        factoryResetCheck.SetActive(true);
        while (bIsUpdateCheck)
        {
            factoryResetProgressImage.Rotate(0, 0, -300 * Time.deltaTime);
            ft += Time.deltaTime;
            yield return null;

            if (ft >= 180f)
            {
                bIsUpdateCheck = false;
                break;
            }
        }

        factoryResetCheck.SetActive(false);
    }
    /// <summary>
    /// Shows the unregister overlay while the launcher-wide unregistration flag is true. After 180
    /// seconds it clears that flag itself, which also ends the wait for the flag in other code.
    /// </summary>
    IEnumerator UnregisterCor()
    {
        float ft = 0.0f;
        unregisterCheck.transform.localPosition = Vector2.zero;
        unregisterCheck.SetActive(true);

        while (LauncherMainScript.isUnregiRun)
        {
            unregisterProgressImage.Rotate(0, 0, -300 * Time.deltaTime);
            ft += Time.deltaTime;
            yield return null;

            if (ft >= 180f)
            {
                LauncherMainScript.isUnregiRun = false;
                break;
            }
        }

        unregisterCheck.SetActive(false);
    }
}
