/*
 * Runs a product registration and unregistration panel in the launcher. StartA finds the panel's
 * UI objects by fixed names and starts CoProcKey, so it must run before any other member. The user
 * moves with keypad keys (U, D, L, R, S) or with clicks, and types into ID, password and serial
 * fields through an on-screen keyboard; shared index fields track the focus, and coordinate tables
 * place the key highlight. A device serial arrives through Setkey, waits in a queue that CoProcKey
 * drains, and is checked against the stored "checkPcbSerial" before server lookups run. LoginCheck
 * posts that serial to the server, then updates config flags, shows a result or notice page, or
 * retries, while LoginSuccess starts a silent check every 15 seconds.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Keeps all panel state in instance fields. Most private methods take no arguments and work on the
/// shared indexes nGroupIndex, nSelectIndex, nInputIndex and nKeySelectIndex, so the order of calls
/// decides what gets highlighted or typed.
/// </summary>
public class LauncherUIProductPage : Singleton<LauncherUIProductPage>
{
    /// <summary>
    /// X positions for the ten keys of keyboard rows 0 and 1, 90 units apart. Key index 3 ('r')
    /// uses fLines[3] = -135, and key 13 uses fLines[13 - 10], the same column one row down.
    /// </summary>
    private float[] fLines = new float[10] { -405f, -315f, -225f, -135f, -45f, 45f, 135f, 225f, 315f, 405f };

    /// <summary>
    /// X positions for row 2, keys 20 to 28, read as f3Lines[index - 20]. The two ends (±382.5)
    /// belong to the wide keys 20 and 28, and the seven letter keys between them sit at -270 to
    /// 270.
    /// </summary>
    private float[] f3Lines = new float[9] { -382.5f, -270f, -180f, -90f, 0f, 90f, 180f, 270f, 382.5f };

    /// <summary>
    /// X positions for row 3, keys 29 to 32, read as f4Lines[index - 29]. The wide bar at key 30 is
    /// centred at -45.
    /// </summary>
    private float[] f4Lines = new float[4] { -382.5f, -45f, 270f, 382.5f };

    /// <summary>
    /// Y position of each keyboard row, 0 to 3, each row 90 units below the one before it.
    /// </summary>
    private float[] fyLines = new float[4] { -150f, -240f, -330f, -420f };

    /// <summary>
    /// Highlight sizes used by QwertySelect: [0] for ordinary keys, [1] for keys 20, 28, 29 and 32,
    /// and [2] for key 30.
    /// </summary>
    private Vector2[] sizes = new Vector2[3]
    {
        new Vector2(80f, 80f),
        new Vector2(125f, 80f),
        new Vector2(530f, 80f)
    };

    /// <summary>
    /// Lowercase layout, indexed by nKeySelectIndex: keys 0–9 are row 0, 10–19 row 1, 20–28 row 2
    /// and 29–32 row 3. QwertySelectChar handles keys 20, 28, 29 and 32 by index, so their labels
    /// are never appended. Key 30 is an empty entry, so appending it leaves the field text
    /// unchanged.
    /// </summary>
    private string[] strenskeys = new string[33]
    {
        "q", "w", "e", "r", "t", "y", "u", "i", "o", "p",
        "a", "s", "d", "f", "g", "h", "j", "k", "l", "/",
        "SHIFT", "z", "x", "c", "v", "b", "n", "m", "DEL", "123",
        "", ".", "ENTER"
    };

    /// <summary>
    /// Uppercase layout with the same index positions as strenskeys; it is used while
    /// nKeyboardIndex is 1.
    /// </summary>
    private string[] strenbkeys = new string[33]
    {
        "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P",
        "A", "S", "D", "F", "G", "H", "J", "K", "L", "/",
        "SHIFT", "Z", "X", "C", "V", "B", "N", "M", "DEL", "123",
        "", ".", "ENTER"
    };

    /// <summary>
    /// Symbol layout, used while nKeyboardIndex is 2. Key 20 is empty here, and QwertySelectChar's
    /// shift branch does nothing in this layout. Key 29 leads back to the lowercase layout.
    /// </summary>
    private string[] strsymbkeys = new string[33]
    {
        "1", "2", "3", "4", "5", "6", "7", "8", "9", "0",
        "@", "#", "$", "%", "&", "*", "(", ")", "-", "\\",
        "", "!", ";", ":", "'", "\"", "?", "/", "DEL", "ENG",
        "", ",", "ENTER"
    };

    /// <summary>
    /// One wait object is reused for every HideObjcet call, so each click hides the InputDisplay
    /// overlay after 0.2 seconds.
    /// </summary>
    private WaitForSeconds keyWait = new WaitForSeconds(0.2f);

    /// <summary>
    /// Device serial used by the server checks. It stays empty until CoProcKey, GetSerialKey or
    /// CoLoopLoginCheck fills it, and several loops poll its Length to know when a reply has come
    /// in.
    /// </summary>
    public string strKey { get; private set; } = "";

    private GameObject m_goProductPanel;

    private GameObject m_goProductLoginPanel;

    private GameObject m_goProductInfoText;

    private GameObject m_goProductInput;

    private GameObject m_goProductResultPanel;

    /// <summary>
    /// Result polled through Proc. It is reset to 0 when the page opens or closes; close paths set
    /// it to 3 while bIsSetting is true and to 1 otherwise.
    /// </summary>
    private int m_nRet;

    private RectTransform rectSelectKeyboards;

    /// <summary>
    /// Button mode for group 1. When it is 1, nSelectIndex switches between two buttons; any other
    /// value pins the highlight to the single close button at index 0.
    /// </summary>
    private int nSelectType;

    /// <summary>
    /// Highlighted button in group 1: 0 is close (or the unregister close), 1 is register or
    /// unregister, and 2 is set only by the "Later" click.
    /// </summary>
    private int nSelectIndex;

    /// <summary>
    /// Highlight objects in the order StartA fills them: 0 result close, 1 register, 2 later, 3
    /// unregister, 4 unregister close.
    /// </summary>
    private GameObject[] m_goSelectImages;

    /// <summary>
    /// Focus group: 0 is the three input fields and 1 is the button row. GroupIndexSelect(bool)
    /// wraps it between these two values.
    /// </summary>
    private int nGroupIndex;

    private int nLastDialKeyIndex;

    private InputField m_inputfieldUserID;

    private InputField m_inputfieldUserPassword;

    private InputField m_inputfieldUserSN;

    /// <summary>
    /// Field highlight objects indexed the same way as nInputIndex: 0 ID, 1 password, 2 serial.
    /// </summary>
    private GameObject[] m_goSelectInputField;

    public Transform[] m_transKeys;

    private Vector3 scales;

    private bool bIsSKeyChange;

    /// <summary>
    /// Field that the on-screen keyboard edits and that SelectInputField highlights: 0 ID, 1
    /// password, 2 serial.
    /// </summary>
    private int nInputIndex;

    /// <summary>
    /// When true, SelectInputField skips focusing the field for one call. Both SelectInputField
    /// overloads reset it to false at the end.
    /// </summary>
    private bool bIsShow;

    private string strPwd;

    private string tempPassword;

    private string tempId;

    private int checkCount;

    /// <summary>
    /// True while the on-screen keyboard is open. In that state OnKeypadBegan sends every key to
    /// SelectQwertyKey, and UIOnClick handles "Key N" objects.
    /// </summary>
    private bool bKeyboardLayout;

    private GameObject m_goKeyboardRoot;

    private GameObject[] m_goKeyboards;

    /// <summary>
    /// Current layout: 0 lowercase, 1 uppercase, 2 symbols. It selects both the m_goKeyboards
    /// object that is shown and the string table that is typed from.
    /// </summary>
    private int nKeyboardIndex;

    /// <summary>
    /// Keyboard cursor, 0 to 32, across four rows of 10, 10, 9 and 4 keys.
    /// </summary>
    private int nKeySelectIndex;

    private Text m_txtProductResult;

    private string strLater = "PRESS THE\nSETTING BUTTON\nAT THE\nCOMMAND POST.\nAND FIND \"REGISTER\"";

    private string strCheckMessage = "PLEASE CHECK YOUR ID, PASSWORD AND SERIAL NUMBER.";

    private string strInformationMessage = "REGISTER AS A MEMBER ON THE HOMEPAGE.\nLOG IN AND REGISTER YOUR PRODUCT SERIAL NUMBER.\nWHEN PRODUCT SERIAL NUMBER REGISTRATION IS COMPLETE, APPLY FOR PRODUCT REGISTRATION.\n\n(www.company.example)";

    private string strUnregisterMessage = "CANCEL LOGOUT AND PRODUCT REGISTRATION.\nTO CANCEL(DELETE) LOGOUT AND PRODUCT REGISTRATION,\nENTER YOUR ID AND PASSWORD,\nAND SERIAL NUMBER AND CLICK\nTHE UNREGISTRATION BUTTON.";

    private string strResultUnregisterMessage = "YOU CAN REGISTER AGAIN THROUGH\nPRODUCT REGISTRATION IN SETTINGS.";

    private string strAskMessage = "WOULD YOU LIKE TO \nREGISTER YOUR PRODUCT?";

    private string strUnregisterNetErrorMessage = "REQUEST TO LOG OUT AND PRODUCT UNREGISTER.";

    public string memberID = "";

    public string shortSerial = "";

    /// <summary>
    /// Coroutine handle that Close, ShowKeyboard and ProductResultShow stop before they change the
    /// panel.
    /// </summary>
    private Coroutine coDelayQwerty;

    /// <summary>
    /// Set by StartShow and cleared by Close. It decides whether close actions report 3 or 1
    /// through m_nRet.
    /// </summary>
    private bool bIsSetting;

    private GameObject[] m_goTitleTextImage;

    private GameObject[] m_goRegisterButtons;

    /// <summary>
    /// Register mode when true, unregister mode when false, as set by ProductRegister. ShowKeyboard
    /// does nothing in unregister mode.
    /// </summary>
    private bool bIsRegister;

    /// <summary>
    /// Keeps the 15-second loop in CoLoopLoginCheck running. A silent LoginCheck clears it when the
    /// server answers result true with code 1002.
    /// </summary>
    private bool checkLoop;

    /// <summary>
    /// Handle that lets LoopLoginCheck stop the previous loop, so only one periodic check runs at a
    /// time.
    /// </summary>
    private Coroutine coLoopLoginCheck;

    private bool bIsGetSerial;

    private GameObject closeBtn;

    /// <summary>
    /// Keys handed to Setkey wait here until CoProcKey handles them inside a coroutine, one key per
    /// frame.
    /// </summary>
    private Queue<string> m_listRecvKey;

    /// <summary>
    /// Fallback serial stored when no real serial could be obtained. LoginCheck and CheckKey treat
    /// it the same as an empty serial.
    /// </summary>
    private const string DEFAULT_KEY = "00NSMT00000000001JAN2000FENTADOR";

    /// <summary>
    /// Copy of the last key taken from the queue by CoProcKey.
    /// </summary>
    public string serialKey;

    /// <summary>
    /// Public IP address set by GetLocationCoroutine and sent with the unregistration request. A
    /// failed lookup leaves the earlier value in place.
    /// </summary>
    public string ipAddress = "";

    /// <summary>
    /// Moves focus between the two groups and wraps, so both directions toggle between 0 and 1. For
    /// example, with nGroupIndex 0, going up gives -1, which wraps to 1.
    /// </summary>
    private void GroupIndexSelect(bool up)
    {
        if (up)
        {
            nGroupIndex--;
            if (nGroupIndex < 0)
            {
                nGroupIndex = 1;
            }
            // Going up into the field group lands on the first field (ID).
            if (nGroupIndex == 0)
            {
                nInputIndex = 0;
            }
            else if (nGroupIndex == 1)
            {
                // Entering the button group resets to button 1 and drops focus from the fields, so
                // typed input stops going to a field.
                nSelectIndex = 1;
                InputFilesDeselect();
            }
        }
        else
        {
            nGroupIndex++;
            if (nGroupIndex > 1)
            {
                nGroupIndex = 0;
            }
            if (nGroupIndex == 0)
            {
                // Going down and wrapping into the field group lands on the last field (serial).
                nInputIndex = 2;
            }
            else if (nGroupIndex == 1)
            {
                nSelectIndex = 1;
                InputFilesDeselect();
            }
        }
        GroupIndexSelect();
    }

    /// <summary>
    /// Calls OnDeselect(null) on all three fields, so none of them keeps the focus state of an
    /// earlier selection.
    /// </summary>
    private void InputFilesDeselect()
    {
        m_inputfieldUserID.OnDeselect(null);
        m_inputfieldUserPassword.OnDeselect(null);
        m_inputfieldUserSN.OnDeselect(null);
    }

    /// <summary>
    /// Clears every highlight first, so exactly the current group's highlight is shown afterwards.
    /// The field group is highlighted through a coroutine, which delays the effect until its first
    /// yield.
    /// </summary>
    private void GroupIndexSelect()
    {
        GroupUnSelect();
        switch (nGroupIndex)
        {
            case 0:
                StartCoroutine(SelectInputField());
                break;
            case 1:
                // With two buttons, index 1 lights the register image and any other index lights
                // the later image. In single-button mode the index is forced to 0 and the close
                // image is lit.
                if (nSelectType == 1)
                {
                    if (nSelectIndex == 1)
                    {
                        m_goSelectImages[1].SetActive(true);
                        m_goSelectImages[2].SetActive(false);
                    }
                    else
                    {
                        m_goSelectImages[1].SetActive(false);
                        m_goSelectImages[2].SetActive(true);
                    }
                }
                else
                {
                    nSelectIndex = 0;
                    m_goSelectImages[0].SetActive(true);
                }

                break;
        }
    }

    private void GroupUnSelect()
    {
        AllUnSelectImage();
    }

    /// <summary>
    /// One-time setup. It caches every object by its fixed hierarchy path, so a renamed object
    /// makes Transform.Find return null, and the .gameObject access then throws.
    /// </summary>
    public void StartA()
    {
        strKey = "";

        m_goProductPanel = GameObject.Find("ProductUIPanel");
        // Moves the panel to its parent's origin.
        m_goProductPanel.transform.localPosition = Vector3.zero;

        m_goProductLoginPanel = m_goProductPanel.transform.Find("Product Login").gameObject;
        m_goProductInfoText = m_goProductLoginPanel.transform.Find("Product Info Text").gameObject;
        m_goProductInput = m_goProductLoginPanel.transform.Find("Product Input").gameObject;
        m_goProductResultPanel = m_goProductPanel.transform.Find("Product Result").gameObject;
        m_txtProductResult = m_goProductResultPanel.transform.Find("Box Image/Box Text").GetComponent<Text>();

        m_goTitleTextImage = new GameObject[2];
        m_goTitleTextImage[0] = m_goProductPanel.transform.Find("Title Register Image").gameObject;
        m_goTitleTextImage[1] = m_goProductPanel.transform.Find("Title UnRegister Image").gameObject;

        m_goRegisterButtons = new GameObject[2];
        m_goRegisterButtons[0] = m_goProductLoginPanel.transform.Find("Register Button").gameObject;
        m_goRegisterButtons[1] = m_goProductLoginPanel.transform.Find("UnRegister Button").gameObject;

        m_goSelectImages = new GameObject[5];
        m_goSelectImages[0] = m_goProductResultPanel.transform.Find("Close Btn Image/Close Select Image").gameObject;
        m_goSelectImages[1] = m_goRegisterButtons[0].transform.Find("Reg Btn Image/Reg Select Image").gameObject;
        m_goSelectImages[2] = m_goRegisterButtons[0].transform.Find("Later Btn Image/Later Select Image").gameObject;
        m_goSelectImages[3] = m_goRegisterButtons[1].transform.Find("UnReg Btn Image/UnReg Select Image").gameObject;
        m_goSelectImages[4] = m_goRegisterButtons[1].transform.Find("UnReg Close Btn Image/UnReg Close Select Image").gameObject;

        m_inputfieldUserID = m_goProductInput.transform.Find("ID Input Image/ID Button Image/User ID InputField").GetComponent<InputField>();
        m_inputfieldUserPassword = m_goProductInput.transform.Find("ID Input Image/PW Button Image/User PW InputField").GetComponent<InputField>();
        m_inputfieldUserSN = m_goProductInput.transform.Find("ID Input Image/SN Button Image/User SN InputField").GetComponent<InputField>();

        m_goSelectInputField = new GameObject[3];
        m_goSelectInputField[0] = m_goProductInput.transform.Find("ID Input Image/ID Button Image/ID Select Image").gameObject;
        m_goSelectInputField[1] = m_goProductInput.transform.Find("ID Input Image/PW Button Image/PW Select Image").gameObject;
        m_goSelectInputField[2] = m_goProductInput.transform.Find("ID Input Image/SN Button Image/SN Select Image").gameObject;

        m_goKeyboardRoot = m_goProductLoginPanel.transform.Find("Qwerty Keyboard").gameObject;
        m_goKeyboards = new GameObject[3];
        m_goKeyboards[0] = m_goKeyboardRoot.transform.Find("Keyboard eng s").gameObject;
        m_goKeyboards[1] = m_goKeyboardRoot.transform.Find("Keyboard eng b").gameObject;
        m_goKeyboards[2] = m_goKeyboardRoot.transform.Find("Keyboard symb").gameObject;

        // No result is pending until a close action sets one.
        m_nRet = 0;

        // The highlight is cast to RectTransform because QwertySelect changes its sizeDelta.
        rectSelectKeyboards = m_goKeyboardRoot.transform.Find("Qwerty key Select Image") as RectTransform;
        rectSelectKeyboards.gameObject.SetActive(false);

        closeBtn = m_goProductPanel.transform.Find("Close Btn Image").gameObject;

        // Must come after m_goSelectImages and m_goSelectInputField are filled, because
        // AllUnSelectImage loops over both arrays.
        GroupUnSelect();

        m_inputfieldUserPassword.interactable = true;
        m_inputfieldUserSN.interactable = true;
        m_inputfieldUserID.interactable = true;

        // The queue is created before CoProcKey starts and before any Setkey call can enqueue a
        // key.
        m_listRecvKey = new Queue<string>();
        StartCoroutine(CoProcKey());
    }

    public void SetActive(bool bIsActive)
    {
        m_goProductPanel.SetActive(bIsActive);
    }

    /// <summary>
    /// Resets the page for a fresh showing: login panel visible, result panel hidden, no result
    /// code, button group focused in single-button mode, and the LoginCheck retry counter set to
    /// zero. It sets bIsSetting, so close actions report 3 until Close clears it.
    /// </summary>
    public void StartShow(bool login, bool setting = false)
    {
        m_nRet = 0;
        nSelectType = 0;
        checkCount = 0;
        SetActive(true);
        m_goProductLoginPanel.SetActive(true);
        m_goProductResultPanel.SetActive(false);
        bIsSKeyChange = false;
        nGroupIndex = 1;
        nSelectType = 0;
        bIsSetting = true;
    }

    /// <summary>
    /// Sends a key request once a second through OnGetKey until strKey is filled by the reply
    /// arriving through Setkey and CoProcKey. The check runs before each wait, so no request is
    /// sent if strKey is already set.
    /// </summary>
    private IEnumerator CheckThisSerialItem()
    {
        while (true)
        {
            if (strKey.Length > 0)
            {
                break;
            }
            yield return new WaitForSeconds(1f);
            OnGetKey();
        }
    }

    /// <summary>
    /// Steps nInputIndex by one without wrapping; a value outside 0 to 2 highlights no field. It
    /// waits one frame between showing the highlight and calling Select. It sets
    /// TouchScreenKeyboard.hideInput, which hides the input line shown above the native mobile
    /// keyboard.
    /// </summary>
    private IEnumerator SelectInputField(bool down)
    {
        for (int a = 0; a < m_goSelectInputField.Length; a++)
        {
            m_goSelectInputField[a].SetActive(false);
        }
        if (down)
        {
            nInputIndex++;
        }
        else
        {
            nInputIndex--;
        }
        if (nInputIndex == 0)
        {
            m_goSelectInputField[0].SetActive(true);
            yield return null;
            if (!bIsShow)
            {
                m_inputfieldUserID.Select();
                TouchScreenKeyboard.hideInput = true;
            }
        }
        else if (nInputIndex == 1)
        {
            m_goSelectInputField[1].SetActive(true);
            yield return null;
            if (!bIsShow)
            {
                m_inputfieldUserPassword.Select();
                TouchScreenKeyboard.hideInput = true;
            }
        }
        else if (nInputIndex == 2)
        {
            m_goSelectInputField[2].SetActive(true);
            yield return null;
            if (!bIsShow)
            {
                m_inputfieldUserSN.Select();
                TouchScreenKeyboard.hideInput = true;
            }
        }
        bIsShow = false;
    }

    /// <summary>
    /// Highlights the field at nInputIndex, waits one frame, and resets bIsShow, without giving any
    /// field focus.
    /// </summary>
    private IEnumerator SelectInputField()
    {
        for (int a = 0; a < m_goSelectInputField.Length; a++)
        {
            m_goSelectInputField[a].SetActive(false);
        }
        if (nInputIndex == 0)
        {
            m_goSelectInputField[0].SetActive(true);
            yield return null;
            if (!bIsShow)
            {
            }
        }
        else if (nInputIndex == 1)
        {
            m_goSelectInputField[1].SetActive(true);
            yield return null;
            if (!bIsShow)
            {
            }
        }
        else if (nInputIndex == 2)
        {
            m_goSelectInputField[2].SetActive(true);
            yield return null;
            if (!bIsShow)
            {
            }
        }
        bIsShow = false;
    }

    /// <summary>
    /// Clears the result code, the click overlay and the highlights, stops the delayed keyboard
    /// coroutine if one is running, and hides the panel.
    /// </summary>
    public void Close()
    {
        m_nRet = 0;
        SingletonA<InputDisplay>.Instance.Clear();
        GroupUnSelect();
        if (coDelayQwerty != null)
        {
            StopCoroutine(coDelayQwerty);
        }
        SetActive(false);
        this.bIsSetting = false;
    }

    public bool GetActive()
    {
        return m_goProductPanel.activeSelf;
    }

    /// <summary>
    /// Hit-tests the screen point against 2D objects and acts on the object's name. It returns true
    /// only for the named panel buttons. It returns false when the panel is inactive, when nothing
    /// was hit, for keyboard keys and for unknown objects. The overlay is shown at the click point
    /// before any of these checks.
    /// </summary>
    public bool UIOnClick(float x, float y)
    {
        GameObject clickedObject2D = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        if (clickedObject2D != null)
        {
            Debug.Log(clickedObject2D.name);
        }
        if (!m_goProductPanel.activeInHierarchy)
        {
            return false;
        }
        SingletonA<InputDisplay>.Instance.Display(x, y);
        if (clickedObject2D == null)
        {
            // A miss plays a different sound and hides the overlay only while the keyboard is
            // open.
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
            if (bKeyboardLayout)
            {
                StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(keyWait));
            }
            return false;
        }
        StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(keyWait));
        // Keyboard key objects are named "Key N". For example, "Key 12" parses to 12, moves the
        // highlight to 'd' and types it. An unparsable name, or an index past 32 that makes the
        // table lookup throw, is caught and logged.
        if (bKeyboardLayout && clickedObject2D.name.Contains("Key "))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            try
            {
                nKeySelectIndex = int.Parse(clickedObject2D.name.Split(' ')[1]);
                QwertySelect();
                QwertySelectChar();
            }
            catch
            {
                Debug.LogError("key error");
            }
            return false;
        }
        // Each field button focuses the field group on that field and opens the keyboard.
        // ShowKeyboard still does nothing in unregister mode.
        if (clickedObject2D.name.Equals("ID Button Image"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            nGroupIndex = 0;
            nInputIndex = 0;
            InputFilesDeselect();
            GroupIndexSelect();
            ShowKeyboard();
            return true;
        }
        if (clickedObject2D.name.Equals("PW Button Image"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            nGroupIndex = 0;
            nInputIndex = 1;
            InputFilesDeselect();
            GroupIndexSelect();
            ShowKeyboard();
            return true;
        }
        if (clickedObject2D.name.Equals("SN Button Image"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            nGroupIndex = 0;
            nInputIndex = 2;
            InputFilesDeselect();
            GroupIndexSelect();
            ShowKeyboard();
            return true;
        }
        // Starts the asynchronous server check; the result arrives later through the result page
        // or the notice page.
        if (clickedObject2D.name.Equals("Reg Btn Image"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            CloseKeyboard();
            ProductLogin();
            m_goProductInfoText.GetComponent<Text>().text = strInformationMessage;
            return true;
        }
        // Stores the "later" flags and shows the result page with the instructions for registering
        // later.
        if (clickedObject2D.name.Equals("Later Btn Image"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            nGroupIndex = 1;
            nSelectIndex = 2;
            CloseKeyboard();
            GroupIndexSelect();
            LoginLater();
            ProductResultShow(strLater, true);
            return true;
        }
        // Reports 3 and brings the settings page back without hiding this panel here.
        if (clickedObject2D.name.Equals("Close Btn Image"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            m_nRet = 3;
            nSelectIndex = 0;
            GameSettingPage.Instance.gameObject.SetActive(true);
            return true;
        }
        // Only closes the keyboard and shows the unregistration instructions; no request is sent
        // from this click.
        if (clickedObject2D.name.Equals("UnReg Btn Image"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            CloseKeyboard();
            m_goProductInfoText.GetComponent<Text>().text = strUnregisterMessage;
            return true;
        }
        if (clickedObject2D.name.Equals("UnReg Close Btn Image"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            if (bIsSetting)
            {
                m_nRet = 3;
            }
            else
            {
                m_nRet = 1;
            }
            nSelectIndex = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keypad handler. While the keyboard is open, every key goes to SelectQwertyKey. Otherwise S
    /// acts on the focused item, U and D only play a sound, and L and R move between buttons only
    /// while the button group has focus.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (!m_goProductPanel.activeInHierarchy)
        {
            return;
        }
        if (bKeyboardLayout)
        {
            SelectQwertyKey(keys);
            return;
        }
        if (keys.CompareTo("S") == 0)
        {
            // S on the field group opens the keyboard instead of confirming anything.
            if (nGroupIndex == 0)
            {
                ShowKeyboard();
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
                return;
            }
            switch (nGroupIndex)
            {
                case 1:
                    SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
                    // In single-button mode S is a close and only sets the result code.
                    if (nSelectType == 0)
                    {
                        if (bIsSetting)
                        {
                            m_nRet = 3;
                        }
                        else
                        {
                            m_nRet = 1;
                        }
                    }
                    else if (nSelectIndex == 1)
                    {
                        if (bIsRegister)
                        {
                            CloseKeyboard();
                            nGroupIndex = 1;
                            nSelectIndex = 1;
                            GroupIndexSelect();
                            ProductLogin();
                            break;
                        }
                        CloseKeyboard();
                        nGroupIndex = 1;
                        nSelectIndex = 1;
                        GroupIndexSelect();
                    }
                    else
                    {
                        // The remaining button is "later" in register mode, or close in unregister
                        // mode. Both paths then show the settings page.
                        if (bIsRegister)
                        {
                            CloseKeyboard();
                            LoginLater();
                            ProductResultShow(strLater, true);
                        }
                        else if (bIsSetting)
                        {
                            m_nRet = 3;
                        }
                        else
                        {
                            m_nRet = 1;
                        }
                        GameSettingPage.Instance.gameObject.SetActive(true);
                    }
                    break;
            }
        }
        else if (keys.CompareTo("U") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
        }
        else if (keys.CompareTo("D") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
        }
        else if (keys.CompareTo("L") == 0 && nGroupIndex == 1)
        {
            SelectButton(false);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
        }
        else if (keys.CompareTo("R") == 0 && nGroupIndex == 1)
        {
            SelectButton(true);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
        }
    }

    /// <summary>
    /// Hides all five button highlights and all three field highlights.
    /// </summary>
    private void AllUnSelectImage()
    {
        for (int a = 0; a < m_goSelectImages.Length; a++)
        {
            m_goSelectImages[a].SetActive(false);
        }
        for (int b = 0; b < m_goSelectInputField.Length; b++)
        {
            m_goSelectInputField[b].SetActive(false);
        }
    }

    /// <summary>
    /// Moves the button highlight. With two buttons the index wraps between 0 and 1; for example, 1
    /// going up becomes 2, which wraps to 0 and lights "later" (or the unregister close). Register
    /// mode uses images 1 and 2, unregister mode images 3 and 4. In single-button mode the index is
    /// always 0 with the close image lit.
    /// </summary>
    private void SelectButton(bool up)
    {
        AllUnSelectImage();
        if (up)
        {
            nSelectIndex++;
            if (nSelectType == 1)
            {
                if (1 < nSelectIndex)
                {
                    nSelectIndex = 0;
                }
                if (nSelectIndex == 1)
                {
                    if (bIsRegister)
                    {
                        m_goSelectImages[1].SetActive(true);
                        m_goSelectImages[2].SetActive(false);
                    }
                    else
                    {
                        m_goSelectImages[3].SetActive(true);
                        m_goSelectImages[4].SetActive(false);
                    }
                }
                else if (bIsRegister)
                {
                    m_goSelectImages[1].SetActive(false);
                    m_goSelectImages[2].SetActive(true);
                }
                else
                {
                    m_goSelectImages[3].SetActive(false);
                    m_goSelectImages[4].SetActive(true);
                }
            }
            else
            {
                nSelectIndex = 0;
                m_goSelectImages[0].SetActive(true);
            }
        }
        else
        {
            nSelectIndex--;
            if (nSelectType == 1)
            {
                if (nSelectIndex < 0)
                {
                    nSelectIndex = 1;
                }
                if (nSelectIndex == 1)
                {
                    if (bIsRegister)
                    {
                        m_goSelectImages[1].SetActive(true);
                        m_goSelectImages[2].SetActive(false);
                    }
                    else
                    {
                        m_goSelectImages[3].SetActive(true);
                        m_goSelectImages[4].SetActive(false);
                    }
                }
                else if (bIsRegister)
                {
                    m_goSelectImages[1].SetActive(false);
                    m_goSelectImages[2].SetActive(true);
                }
                else
                {
                    m_goSelectImages[3].SetActive(false);
                    m_goSelectImages[4].SetActive(true);
                }
            }
            else
            {
                nSelectIndex = 0;
                m_goSelectImages[0].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Opens the keyboard in register mode only. It hides the info text, shows the lowercase layout
    /// and resets the cursor to key 0, placing the highlight at (-405, -150) with the ordinary key
    /// size.
    /// </summary>
    private void ShowKeyboard()
    {
        if (!bIsRegister)
        {
            return;
        }
        if (coDelayQwerty != null)
        {
            StopCoroutine(coDelayQwerty);
        }
        SingletonA<InputDisplay>.Instance.Clear();
        m_goProductInfoText.SetActive(false);
        rectSelectKeyboards.gameObject.SetActive(true);
        bKeyboardLayout = true;
        m_goKeyboardRoot.SetActive(true);
        m_goKeyboards[0].SetActive(true);
        m_goKeyboards[1].SetActive(false);
        m_goKeyboards[2].SetActive(false);
        nKeyboardIndex = 0;
        nKeySelectIndex = 0;
        rectSelectKeyboards.sizeDelta = sizes[0];
        rectSelectKeyboards.localPosition = new Vector3(fLines[nKeySelectIndex], fyLines[0]);
    }

    /// <summary>
    /// Hides the keyboard and shows the info text again. Resetting the layout and cursor makes the
    /// next ShowKeyboard start from lowercase key 0.
    /// </summary>
    private void CloseKeyboard()
    {
        SingletonA<InputDisplay>.Instance.Clear();
        m_goProductInfoText.SetActive(true);
        rectSelectKeyboards.gameObject.SetActive(false);
        bKeyboardLayout = false;
        m_goKeyboardRoot.SetActive(false);
        m_goKeyboards[0].SetActive(false);
        m_goKeyboards[1].SetActive(false);
        m_goKeyboards[2].SetActive(false);
        nKeyboardIndex = 0;
        nKeySelectIndex = 0;
    }

    /// <summary>
    /// Moves the cursor over the uneven four-row grid. U and D map between rows with different key
    /// counts, L and R wrap inside the current row, and S types or acts on the key under the
    /// cursor.
    /// </summary>
    private void SelectQwertyKey(string keys)
    {
        if (keys.CompareTo("U") == 0)
        {
            // Up from rows 1 and 2 moves to the same column ten keys back, for example 23 ('c')
            // goes to 13 ('f'). Row 0 does not move. The keys of row 3 map to fixed keys above
            // them: 28 to 19, 29 to 20, 30 to 24, and 31 or 32 to 27 or 28.
            if (9 < nKeySelectIndex && nKeySelectIndex < 20)
            {
                nKeySelectIndex -= 10;
            }
            else if (19 < nKeySelectIndex && nKeySelectIndex < 28)
            {
                nKeySelectIndex -= 10;
            }
            else if (nKeySelectIndex == 28)
            {
                nKeySelectIndex = 19;
            }
            else if (nKeySelectIndex == 29)
            {
                nKeySelectIndex = 20;
            }
            else if (nKeySelectIndex == 30)
            {
                nKeySelectIndex = 24;
            }
            else if (30 < nKeySelectIndex && nKeySelectIndex < 33)
            {
                nKeySelectIndex -= 4;
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
            QwertySelect();
        }
        else if (keys.CompareTo("D") == 0)
        {
            // Down from keys 0–18 adds 10. Key 19 goes to DEL (28), SHIFT (20) goes to 29, keys
            // 21–26 go to the bar (30), and 27 or 28 go to 31 or 32. Row 3 does not move.
            if (nKeySelectIndex < 10)
            {
                nKeySelectIndex += 10;
            }
            else if (nKeySelectIndex < 19)
            {
                nKeySelectIndex += 10;
            }
            else if (nKeySelectIndex == 19)
            {
                nKeySelectIndex += 9;
            }
            else if (nKeySelectIndex == 20)
            {
                nKeySelectIndex = 29;
            }
            else if (20 < nKeySelectIndex && nKeySelectIndex < 27)
            {
                nKeySelectIndex = 30;
            }
            else if (26 < nKeySelectIndex && nKeySelectIndex < 29)
            {
                nKeySelectIndex += 4;
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
            QwertySelect();
        }
        else if (keys.CompareTo("L") == 0)
        {
            // Left wraps inside the row: for example, 20 goes to 19, which is outside row 2, so it
            // is set to 28.
            if (nKeySelectIndex < 10)
            {
                nKeySelectIndex--;
                if (nKeySelectIndex == -1)
                {
                    nKeySelectIndex = 9;
                }
            }
            else if (nKeySelectIndex < 20)
            {
                nKeySelectIndex--;
                if (nKeySelectIndex == 9)
                {
                    nKeySelectIndex = 19;
                }
            }
            else if (nKeySelectIndex < 29)
            {
                nKeySelectIndex--;
                if (nKeySelectIndex == 19)
                {
                    nKeySelectIndex = 28;
                }
            }
            else if (nKeySelectIndex < 33)
            {
                nKeySelectIndex--;
                if (nKeySelectIndex == 28)
                {
                    nKeySelectIndex = 32;
                }
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
            QwertySelect();
        }
        else if (keys.CompareTo("R") == 0)
        {
            // Right wraps the same way: for example, 32 goes to 33 and becomes 29.
            if (nKeySelectIndex < 10)
            {
                nKeySelectIndex++;
                if (nKeySelectIndex == 10)
                {
                    nKeySelectIndex = 0;
                }
            }
            else if (nKeySelectIndex < 20)
            {
                nKeySelectIndex++;
                if (nKeySelectIndex == 20)
                {
                    nKeySelectIndex = 10;
                }
            }
            else if (nKeySelectIndex < 29)
            {
                nKeySelectIndex++;
                if (nKeySelectIndex == 29)
                {
                    nKeySelectIndex = 20;
                }
            }
            else if (nKeySelectIndex < 33)
            {
                nKeySelectIndex++;
                if (nKeySelectIndex == 33)
                {
                    nKeySelectIndex = 29;
                }
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
            QwertySelect();
        }
        else if (keys.CompareTo("S") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            QwertySelectChar();
        }
    }

    /// <summary>
    /// Turns nKeySelectIndex into a row and column and places and sizes the highlight. For example,
    /// 25 gives row 2, f3Lines[5] = 90, y = -330 at size 80x80, and 30 gives f4Lines[1] = -45, y =
    /// -420 at size 530x80. An index of 33 or more leaves the highlight where it is.
    /// </summary>
    private void QwertySelect()
    {
        if (nKeySelectIndex < 10)
        {
            rectSelectKeyboards.sizeDelta = sizes[0];
            rectSelectKeyboards.localPosition = new Vector3(fLines[nKeySelectIndex], fyLines[0]);
            return;
        }
        if (nKeySelectIndex < 20)
        {
            rectSelectKeyboards.sizeDelta = sizes[0];
            rectSelectKeyboards.localPosition = new Vector3(fLines[nKeySelectIndex - 10], fyLines[1]);
            return;
        }
        if (nKeySelectIndex < 29)
        {
            if (nKeySelectIndex == 20 || nKeySelectIndex == 28)
            {
                rectSelectKeyboards.sizeDelta = sizes[1];
            }
            else
            {
                rectSelectKeyboards.sizeDelta = sizes[0];
            }
            rectSelectKeyboards.localPosition = new Vector3(f3Lines[nKeySelectIndex - 20], fyLines[2]);
            return;
        }
        if (nKeySelectIndex < 33)
        {
            if (nKeySelectIndex == 29 || nKeySelectIndex == 32)
            {
                rectSelectKeyboards.sizeDelta = sizes[1];
            }
            else if (nKeySelectIndex == 30)
            {
                rectSelectKeyboards.sizeDelta = sizes[2];
            }
            else
            {
                rectSelectKeyboards.sizeDelta = sizes[0];
            }
            rectSelectKeyboards.localPosition = new Vector3(f4Lines[nKeySelectIndex - 29], fyLines[3]);
        }
    }

    /// <summary>
    /// Acts on the key under the cursor. Keys 20 (shift), 28 (backspace), 29 (layout switch) and 32
    /// (close) have fixed actions; any other key appends its string from the current layout's table
    /// to the field chosen by nInputIndex. For example, in layout 1, key 2 appends "E".
    /// </summary>
    private void QwertySelectChar()
    {
        if (nKeySelectIndex == 20)
        {
            // Shift toggles between lowercase and uppercase and does nothing in the symbol layout.
            if (nKeyboardIndex == 0)
            {
                nKeyboardIndex = 1;
                m_goKeyboards[0].SetActive(false);
                m_goKeyboards[1].SetActive(true);
            }
            else if (nKeyboardIndex == 1)
            {
                nKeyboardIndex = 0;
                m_goKeyboards[0].SetActive(true);
                m_goKeyboards[1].SetActive(false);
            }
        }
        else if (nKeySelectIndex == 28)
        {
            // Backspace removes the last character of the active field and does nothing on an
            // empty field.
            if (nInputIndex == 0)
            {
                if (0 < m_inputfieldUserID.text.Length)
                {
                    m_inputfieldUserID.text = m_inputfieldUserID.text.Substring(0, m_inputfieldUserID.text.Length - 1);
                }
            }
            else if (nInputIndex == 1)
            {
                if (0 < m_inputfieldUserPassword.text.Length)
                {
                    m_inputfieldUserPassword.text = m_inputfieldUserPassword.text.Substring(0, m_inputfieldUserPassword.text.Length - 1);
                }
            }
            else if (nInputIndex == 2 && 0 < m_inputfieldUserSN.text.Length)
            {
                m_inputfieldUserSN.text = m_inputfieldUserSN.text.Substring(0, m_inputfieldUserSN.text.Length - 1);
            }
        }
        else if (nKeySelectIndex == 29)
        {
            // Switches from either letter layout to symbols, and from symbols back to lowercase
            // rather than to the earlier case.
            if (nKeyboardIndex == 0 || nKeyboardIndex == 1)
            {
                m_goKeyboards[nKeyboardIndex].SetActive(false);
                nKeyboardIndex = 2;
                m_goKeyboards[nKeyboardIndex].SetActive(true);
            }
            else if (nKeyboardIndex == 2)
            {
                m_goKeyboards[nKeyboardIndex].SetActive(false);
                nKeyboardIndex = 0;
                m_goKeyboards[nKeyboardIndex].SetActive(true);
            }
        }
        else if (nKeySelectIndex == 32)
        {
            CloseKeyboard();
        }
        else if (nKeyboardIndex == 0)
        {
            if (nInputIndex == 0)
            {
                m_inputfieldUserID.text = string.Format("{0}{1}", m_inputfieldUserID.text, strenskeys[nKeySelectIndex]);
            }
            else if (nInputIndex == 1)
            {
                m_inputfieldUserPassword.text = string.Format("{0}{1}", m_inputfieldUserPassword.text, strenskeys[nKeySelectIndex]);
            }
            else if (nInputIndex == 2)
            {
                m_inputfieldUserSN.text = string.Format("{0}{1}", m_inputfieldUserSN.text, strenskeys[nKeySelectIndex]);
            }
        }
        else if (nKeyboardIndex == 1)
        {
            if (nInputIndex == 0)
            {
                m_inputfieldUserID.text = string.Format("{0}{1}", m_inputfieldUserID.text, strenbkeys[nKeySelectIndex]);
            }
            else if (nInputIndex == 1)
            {
                m_inputfieldUserPassword.text = string.Format("{0}{1}", m_inputfieldUserPassword.text, strenbkeys[nKeySelectIndex]);
            }
            else if (nInputIndex == 2)
            {
                m_inputfieldUserSN.text = string.Format("{0}{1}", m_inputfieldUserSN.text, strenbkeys[nKeySelectIndex]);
            }
        }
        else if (nInputIndex == 0)
        {
            m_inputfieldUserID.text = string.Format("{0}{1}", m_inputfieldUserID.text, strsymbkeys[nKeySelectIndex]);
        }
        else if (nInputIndex == 1)
        {
            m_inputfieldUserPassword.text = string.Format("{0}{1}", m_inputfieldUserPassword.text, strsymbkeys[nKeySelectIndex]);
        }
        else if (nInputIndex == 2)
        {
            m_inputfieldUserSN.text = string.Format("{0}{1}", m_inputfieldUserSN.text, strsymbkeys[nKeySelectIndex]);
        }
    }

    /// <summary>
    /// Replaces the login panel with the result panel showing txt. Setting single-button mode
    /// before SelectButton(false) leaves index 0 with the close highlight lit.
    /// </summary>
    private void ProductResultShow(string txt, bool later = true)
    {
        if (coDelayQwerty != null)
        {
            StopCoroutine(coDelayQwerty);
        }
        m_goProductLoginPanel.SetActive(false);
        m_goProductResultPanel.SetActive(true);
        nSelectIndex = 0;
        nSelectType = 0;
        m_txtProductResult.text = txt;
        SelectButton(false);
    }

    /// <summary>
    /// Starts the interactive check without waiting for it.
    /// </summary>
    private void ProductLogin()
    {
        StartCoroutine(LoginCheck());
    }

    /// <summary>
    /// Opens the keyboard after a two-second delay.
    /// </summary>
    private IEnumerator DelayQwertyKeyShow()
    {
        yield return new WaitForSeconds(2f);
        ShowKeyboard();
    }

    /// <summary>
    /// Checks the serial with the server. With show true it reports to the user through the result
    /// or notice page; with show false it is the silent periodic check, whose only effect is
    /// logging out on a result-true 1002 reply.
    /// </summary>
    private IEnumerator LoginCheck(bool show = true)
    {
        yield return StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());
        if (!Singleton<LauncherUIBootPage>.Instance.bIsInternet)
        {
            if (show)
            {
                Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.PRODUCT);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0);
            }
            yield break;
        }
        Debug.Log("User Login Check....");
        // Without a serial, only devices with nDevVer from 1 to 423 try to fetch one through
        // GetSerialKey. Any other version shows notice code 106 and stops.
        if (strKey.Equals("") || strKey.Length < 1)
        {
            if (MHSerialMsgSensor.nDevVer > 0 && MHSerialMsgSensor.nDevVer < 424)
            {
                yield return StartCoroutine(GetSerialKey());
                strKey = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");
                Debug.Log(strKey);
                // GetSerialKey stores the fallback or the fetched serial under "checkPcbSerial",
                // so reading that value back tells whether a real serial was obtained.
                if (strKey.Equals(DEFAULT_KEY) || strKey.Equals("") || strKey.Length == 0 || strKey == null)
                {
                    if (show)
                    {
                        SetActive(false);
                        string txt2 = string.Format("{0}\n\nCODE {1}", "PLEASE TRY AGAIN IN A FEW MINUTES.", 106);
                        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
                        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(txt2);
                        Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.PRODUCT);
                        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
                    }
                    yield break;
                }
            }
            else
            {
                if (MHSerialMsgSensor.nDevVer >= 424)
                {
                    if (show)
                    {
                        SetActive(false);
                        string txt2 = string.Format("{0}\n\nCODE {1}", "PLEASE TRY AGAIN IN A FEW MINUTES.", 106);
                        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
                        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(txt2);
                        Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.PRODUCT);
                        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
                    }
                    yield break;
                }
                if (show)
                {
                    SetActive(false);
                    string txt2 = string.Format("{0}\n\nCODE {1}", "PLEASE TRY AGAIN IN A FEW MINUTES.", 106);
                    Singleton<LauncherUINoticePage>.Instance.StartShow(false);
                    Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                    Singleton<LauncherUINoticePage>.Instance.SetNoticeText(txt2);
                    Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.PRODUCT);
                    Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
                }
                yield break;
            }
        }
        string url = Singleton<PackageManager>.Instance.GetBaseAddress();
        url = string.Format("{0}/smt/device/SMT.SerialCheck.php", url);
        List<IMultipartFormSection> datas = new List<IMultipartFormSection>
        {
            new MultipartFormDataSection("mb_pcbserial", strKey)
        };
        using UnityWebRequest uwr = UnityWebRequest.Post(url, datas);
        yield return uwr.SendWebRequest();
        while (!uwr.isDone)
        {
            yield return null;
        }
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            if (show)
            {
                Debug.Log(uwr.error);
                Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.PRODUCT);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0);
            }
            uwr.Dispose();
            yield break;
        }
        // The reply is JSON with "result" (bool), "txt" and "code"; a missing key or malformed
        // JSON throws here and ends the coroutine.
        JObject jObject = JObject.Parse(uwr.downloadHandler.text);
        bool flag = bool.Parse(jObject["result"].ToString());
        string text = jObject["txt"].ToString();
        int num = int.Parse(jObject["code"].ToString());
        Debug.LogFormat("result code : {0}", num);
        if (show)
        {
            // A result-true 1001 reply marks the product as passed, starts the periodic check and
            // shows the server text on the result page.
            if (flag && num == 1001)
            {
                LoginSuccess();
                ProductResultShow(text);
                yield break;
            }
            string txt = "";
            // Code 104 also counts as success, but only while "checkPass" is not already true.
            if (num == 104 && !SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"))
            {
                txt = string.Format("{0}\n\nCODE {1}", "THE PRODUCT HAS BEEN CONFIRMED.\nPLEASE CHECK ON THE HOMEPAGE.\n(www.company.example)", num);
                LoginSuccess();
                ProductResultShow(txt);
                yield break;
            }
            else
            {
                // For code 105 on devices with nDevVer 424 or higher, the serial is re-sent to the
                // server and a new check started, up to three times. StartCoroutine runs the new
                // check only up to its first yield, so checkCount is incremented before that check
                // reads it. With counts 0, 1 and 2 it retries, and at 3 it shows the notice.
                // StartShow resets the count.
                if (num == 105 && MHSerialMsgSensor.nDevVer >= 424)
                {
                    if (checkCount < 3)
                    {
                        yield return StartCoroutine(GetDev424SerialKey());
                        StartCoroutine(LoginCheck(show));
                        checkCount++;
                        yield break;
                    }
                    else
                    {
                        txt = string.Format("{0}\n\nCODE {1}", text, num);
                        SetActive(false);
                        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
                        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(txt);
                        Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.PRODUCT);
                        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
                        yield break;
                    }
                }
                // Code 1002 in the interactive path is shown as code 215 with a fixed message.
                if (num == 1002)
                {
                    text = "PLEASE CONTACT THE ADMINISTRATOR.";
                    num = 215;
                }
                txt = string.Format("{0}\n\nCODE {1}", text, num);
                SetActive(false);
                Singleton<LauncherUINoticePage>.Instance.StartShow(false);
                Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0);
                Singleton<LauncherUINoticePage>.Instance.SetNoticeText(txt);
                Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.PRODUCT);
                Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
                yield break;
            }
        }
        else if (flag && num == 1002)
        {
            checkLoop = false;
            LogoutSuccess();
            yield break;
        }
        uwr.Dispose();
    }

    /// <summary>
    /// Writes the logged-out flags. With check true it also clears the stored ID and password; with
    /// check false it marks the unregistration flag instead.
    /// </summary>
    private void LogoutSuccess(bool check)
    {
        if (check)
        {
            SingletonA<ATSConfig>.Instance.SetObjectValue("checkUserId", "");
            SingletonA<ATSConfig>.Instance.SetObjectValue("checkUserPassword", "");
            SingletonA<ATSConfig>.Instance.SetObjectValue("checkUnregistry", false);
        }
        else
        {
            SingletonA<ATSConfig>.Instance.SetObjectValue("checkUnregistry", true);
        }
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkFile", true);
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkPass", false);
        SingletonA<ATSConfig>.Instance.Save();
    }

    /// <summary>
    /// Marks the check as done but not passed, and clears the unregistration flag.
    /// </summary>
    private void LoginLater()
    {
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkFile", true);
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkPass", false);
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkUnregistry", false);
        SingletonA<ATSConfig>.Instance.Save();
    }

    /// <summary>
    /// Stores the passed flags together with the current strKey as "checkPcbSerial", clears
    /// "copyCheck", and restarts the periodic check through LoopLoginCheck.
    /// </summary>
    private void LoginSuccess()
    {
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkFile", true);
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkPass", true);
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkUnregistry", false);
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkPcbSerial", strKey);
        SingletonA<ATSConfig>.Instance.SetObjectValue("copyCheck", false);
        SingletonA<ATSConfig>.Instance.Save();

        LoopLoginCheck();
    }

    /// <summary>
    /// Stores the same flags as LoginLater, then turns off the boot page's availability and
    /// refreshes the registration state on the settings page.
    /// </summary>
    private void LogoutSuccess()
    {
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkFile", true);
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkPass", false);
        SingletonA<ATSConfig>.Instance.SetObjectValue("checkUnregistry", false);
        SingletonA<ATSConfig>.Instance.Save();
        Singleton<LauncherUIBootPage>.Instance.AvailableSetActive(false);

        GameSettingPage.Instance.CheckRegistration();
    }

    /// <summary>
    /// Compares a received serial v with the stored one, ignoring case. If nothing real is stored
    /// yet (empty or the fallback value), v is stored and nothing else happens. An equal value, for
    /// example stored "ABC" and v "abc", changes nothing. A different value is stored, becomes
    /// strKey, and starts IDCheck and GetShortSerial at the same time.
    /// </summary>
    private void CheckKey(string v)
    {
        string input = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");
        if (string.IsNullOrEmpty(input) || string.Equals(input, "00NSMT00000000001JAN2000FENTADOR", StringComparison.OrdinalIgnoreCase))
        {
            SingletonA<ATSConfig>.Instance.SetObjectValue("checkPcbSerial", v);
            SingletonA<ATSConfig>.Instance.Save();
        }
        else
        {
            if (string.Equals(input, v, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // A real serial that differs from the stored one sets "copyCheck", clears "checkPass",
            // runs CheckCopyDevice and turns on the boot page's availability. A fallback v skips
            // this step but is still stored.
            if (!string.Equals(v, "00NSMT00000000001JAN2000FENTADOR", StringComparison.OrdinalIgnoreCase))
            {
                SingletonA<ATSConfig>.Instance.SetObjectValue("copyCheck", true);
                SingletonA<ATSConfig>.Instance.SetObjectValue("checkPass", false);
                SingletonA<ATSConfig>.Instance.CheckCopyDevice();
                Singleton<LauncherUIBootPage>.Instance.AvailableSetActive(true);
            }
            SingletonA<ATSConfig>.Instance.SetObjectValue("checkPcbSerial", v);
            SingletonA<ATSConfig>.Instance.Save();
            strKey = v;
            StartCoroutine(IDCheck());
            StartCoroutine(GetShortSerial());
        }
    }

    /// <summary>
    /// Only queues the key; CoProcKey handles it on a later frame.
    /// </summary>
    internal void Setkey(string v)
    {
        m_listRecvKey.Enqueue(v);
    }

    /// <summary>
    /// Shows the panel again only when the notice page returns 10.
    /// </summary>
    private void NoticeButtonSelect(int select)
    {
        if (select != 11 && select == 10)
        {
            SetActive(true);
        }
    }

    /// <summary>
    /// Polled by the caller for the code set by close actions; 0 means nothing has been chosen yet.
    /// </summary>
    public int Proc()
    {
        return m_nRet;
    }

    /// <summary>
    /// Switches the title image, the visible button pair and the info text between register and
    /// unregister mode. Unregister mode also makes all three fields non-interactable.
    /// </summary>
    public void ProductRegister(bool b)
    {
        bIsRegister = b;
        if (b)
        {
            m_goTitleTextImage[1].SetActive(false);
            m_goTitleTextImage[0].SetActive(true);
            m_goRegisterButtons[0].SetActive(true);
            m_goRegisterButtons[1].SetActive(false);
            m_goProductInfoText.GetComponent<Text>().text = strInformationMessage;
        }
        else
        {
            m_goTitleTextImage[1].SetActive(true);
            m_goTitleTextImage[0].SetActive(false);
            m_goRegisterButtons[1].SetActive(true);
            m_goRegisterButtons[0].SetActive(false);
            m_goProductInfoText.GetComponent<Text>().text = strUnregisterMessage;
            m_inputfieldUserID.interactable = false;
            m_inputfieldUserPassword.interactable = false;
            m_inputfieldUserSN.interactable = false;
        }
    }

    /// <summary>
    /// Stops any running loop before starting a new one, so calling it again does not stack checks.
    /// </summary>
    public void LoopLoginCheck()
    {
        if (coLoopLoginCheck != null)
        {
            StopCoroutine(coLoopLoginCheck);
        }
        coLoopLoginCheck = StartCoroutine(CoLoopLoginCheck());
    }

    /// <summary>
    /// Waits one frame, makes sure a serial is known, then starts a silent LoginCheck every 15
    /// seconds until checkLoop is cleared. Each check is started without waiting for it, so a slow
    /// request can overlap the next one.
    /// </summary>
    private IEnumerator CoLoopLoginCheck()
    {
        yield return null;
        checkLoop = true;
        WaitForSeconds waitForSeconds = new WaitForSeconds(15f);
        WaitForSeconds waitForSeconds2 = new WaitForSeconds(1f);
        // Devices with nDevVer from 1 to 423 ask for the key at most three times, one second
        // apart. If no reply comes, count ends at 3 and, while "checkPass" is set, strKey is taken
        // from the stored "checkPcbSerial". If a key did arrive, it is stored instead.
        if (MHSerialMsgSensor.nDevVer > 0 && MHSerialMsgSensor.nDevVer < 424)
        {
            int count = 0;
            while (true)
            {
                if (strKey.Length > 0 || count > 2)
                {
                    break;
                }
                yield return new WaitForSeconds(1f);
                OnGetKey();
                count++;
            }
            yield return waitForSeconds2;
            if (SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"))
            {
                if (count > 2)
                {
                    strKey = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");
                }
                else
                {
                    SingletonA<ATSConfig>.Instance.SetObjectValue("checkPcbSerial", strKey);
                }
            }
        }
        else
        {
            // Other versions ask once a second with no limit and wait 15 seconds after the key
            // arrives before storing it, if "checkPass" is set.
            while (true)
            {
                if (strKey.Length > 0)
                {
                    break;
                }
                yield return new WaitForSeconds(1f);
                OnGetKey();
            }
            yield return waitForSeconds;
            if (SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"))
            {
                SingletonA<ATSConfig>.Instance.SetObjectValue("checkPcbSerial", strKey);
            }
        }
        while (checkLoop)
        {
            StartCoroutine(LoginCheck(show: false));
            yield return waitForSeconds;
        }
    }

    /// <summary>
    /// Gets the serial for devices with nDevVer from 1 to 423. With no serial entered by the user,
    /// strKey becomes the fallback. Otherwise "checkSerial" is set to the entered value, which is
    /// then posted with the warning type. The server's "serial" is used on a result-true reply, and
    /// the fallback on any other reply or on a request error. Without internet nothing is posted,
    /// strKey keeps its value and CheckKey is not called.
    /// </summary>
    public IEnumerator GetSerialKey()
    {
        Debug.Log("Old ver get serial key....");
        string baseAddress = Singleton<PackageManager>.Instance.GetBaseAddress();
        baseAddress = string.Format("{0}/smt/device/SMT.GetSerialCheck.php", baseAddress);
        int type = SingletonA<Warning>.Instance.type;
        string userInputSerialNumber = MHFileManager.GetUserInputSerialNumber();
        Debug.Log(userInputSerialNumber);
        if (userInputSerialNumber == null)
        {
            strKey = DEFAULT_KEY;
            SingletonA<ATSConfig>.Instance.SetObjectValue("checkPcbSerial", strKey);
        }
        else
        {
            // Both branches leave "checkSerial" equal to the entered serial; a write happens only
            // when the stored value is empty or different.
            string value = SingletonA<ATSConfig>.Instance.GetValueString("checkSerial");
            if (!value.Equals(""))
            {
                if (!userInputSerialNumber.Equals(value))
                {
                    SingletonA<ATSConfig>.Instance.SetObjectValue("checkSerial", userInputSerialNumber);
                }
            }
            else
            {
                SingletonA<ATSConfig>.Instance.SetObjectValue("checkSerial", userInputSerialNumber);
            }
            yield return StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());
            List<IMultipartFormSection> formData = new List<IMultipartFormSection>
        {
            new MultipartFormDataSection("mb_type", type.ToString()),
            new MultipartFormDataSection("mb_serial", userInputSerialNumber)
        };
            if (Singleton<LauncherUIBootPage>.Instance.bIsInternet)
            {
                using UnityWebRequest uwr = UnityWebRequest.Post(baseAddress, formData);
                yield return uwr.SendWebRequest();
                while (!uwr.isDone)
                {
                    yield return null;
                }
                if (uwr.isNetworkError || uwr.isHttpError)
                {
                    Debug.Log(uwr.error);
                    strKey = DEFAULT_KEY;
                    SingletonA<ATSConfig>.Instance.SetObjectValue("checkPcbSerial", strKey);
                    uwr.Dispose();
                }
                else
                {
                    JObject jObject = JObject.Parse(uwr.downloadHandler.text);
                    bool flag5 = bool.Parse(jObject["result"].ToString());
                    string text5 = jObject["txt"].ToString();
                    Debug.LogError(text5);
                    if (flag5)
                    {
                        strKey = jObject["serial"].ToString();
                    }
                    else
                    {
                        strKey = DEFAULT_KEY;
                    }
                    SingletonA<ATSConfig>.Instance.SetObjectValue("checkPcbSerial", strKey);
                    uwr.Dispose();
                }
                // Hands the result to the same comparison used for keys received from the device.
                CheckKey(strKey);
            }
        }
    }

    /// <summary>
    /// For devices with nDevVer 424 or higher, posts the current strKey with the entered serial and
    /// only logs the reply text. strKey is not changed, and with no entered serial nothing is sent.
    /// LoginCheck starts a new check after this returns.
    /// </summary>
    private IEnumerator GetDev424SerialKey()
    {
        Debug.Log("424 ver get serial key....");
        string baseAddress = Singleton<PackageManager>.Instance.GetBaseAddress();
        baseAddress = string.Format("{0}/smt/device/SMT.Get424SerialCheck.php", baseAddress);
        string userInputSerialNumber = MHFileManager.GetUserInputSerialNumber();
        if (userInputSerialNumber == null)
        {
        }
        else
        {
            string value = SingletonA<ATSConfig>.Instance.GetValueString("checkSerial");
            if (!value.Equals(""))
            {
                if (!userInputSerialNumber.Equals(value))
                {
                    SingletonA<ATSConfig>.Instance.SetObjectValue("checkSerial", userInputSerialNumber);
                }
            }
            else
            {
                SingletonA<ATSConfig>.Instance.SetObjectValue("checkSerial", userInputSerialNumber);
            }
            List<IMultipartFormSection> formData = new List<IMultipartFormSection>
        {
            new MultipartFormDataSection("mb_pcbserial", strKey),
            new MultipartFormDataSection("mb_serial", userInputSerialNumber)
        };
            using UnityWebRequest uwr = UnityWebRequest.Post(baseAddress, formData);
            yield return uwr.SendWebRequest();
            while (!uwr.isDone)
            {
                yield return null;
            }
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log(uwr.error);
                uwr.Dispose();
            }
            else
            {
                JObject jObject = JObject.Parse(uwr.downloadHandler.text);
                bool flag5 = bool.Parse(jObject["result"].ToString());
                string s7 = jObject["txt"].ToString();
                if (flag5)
                {
                    Debug.Log(s7);
                }
                uwr.Dispose();
            }
        }
    }

    /// <summary>
    /// Requests the device serial by sending "S\n", through NativeInternaluart on Android and
    /// through MHSerialInterface channel 1 elsewhere. The reply reaches this page through the
    /// callback that SetCallbackKeyRecv registers.
    /// </summary>
    public void OnGetKey()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Singleton<NativeInternaluart>.Instance.SendData("S\n");
        }
        else
        {
            Singleton<MHSerialInterface>.Instance.SendData(1, "S\n");
        }
    }

    /// <summary>
    /// Registers Setkey as the receiver for key data from MHSerialInterface; without it, replies on
    /// that path never reach the queue.
    /// </summary>
    public void SetCallbackKeyRecv()
    {
        Singleton<MHSerialInterface>.Instance.SetCallbackKeyData(new MHSerialInterface.OnCallbackKey(Setkey));
    }

    /// <summary>
    /// Runs for the life of the object once StartA starts it, handling at most one queued key per
    /// frame.
    /// </summary>
    private IEnumerator CoProcKey()
    {
        while (true)
        {
            yield return null;
            if (0 != m_listRecvKey.Count)
            {
                string temp = m_listRecvKey.Dequeue();
                // strKey is set before CheckKey, so a serial equal to the stored one still updates
                // strKey even though CheckKey then returns early.
                serialKey = strKey = temp;
                CheckKey(temp);
            }
        }
    }

    /// <summary>
    /// Asks the server which member ID is linked to strKey. The reply is plain text, not JSON.
    /// "Success" takes the text after "ID : ": for example, "Success ID : abc" gives "abc", and an
    /// empty value if the marker is missing. It then stores the passed flags and "registration"
    /// true. "Fail" stores the later flags and "registration" false.
    /// </summary>
    public IEnumerator IDCheck()
    {
        string uri = "https://company.example/smt/device/3.0_Test/SMT.GetProductConnect_ID.php";
        List<IMultipartFormSection> formData = new()
        {
            new MultipartFormDataSection("pcbSerialkey", strKey)
        };

        using UnityWebRequest uwr = UnityWebRequest.Post(uri, formData);
        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            uwr.Dispose();
            yield break;
        }

        string responseText = uwr.downloadHandler.text;

        // "Success" is tested first, so a reply containing both words counts as success. A reply
        // with neither word changes no flags but still refreshes the settings page.
        if (responseText.Contains("Success"))
        {
            string[] parts = responseText.Split(new string[] { "ID : " }, StringSplitOptions.None);
            memberID = "";
            if (parts.Length > 1)
            {
                memberID = parts[1].Trim();
                Debug.Log("Extracted ID: " + memberID);
            }
            LoginSuccess();

            SingletonA<ATSConfig>.Instance.SetObjectValue("registration", true);
            SingletonA<ATSConfig>.Instance.Save();
        }
        else if (responseText.Contains("Fail"))
        {
            LoginLater();
            SingletonA<ATSConfig>.Instance.SetObjectValue("registration", false);
            SingletonA<ATSConfig>.Instance.Save();
            Debug.Log("Fail : " + responseText);
        }
        GameSettingPage.Instance.CheckRegistration();
    }

    /// <summary>
    /// Posts strKey and sets shortSerial from the "ShortSerial" field of the JSON reply. A request
    /// error leaves shortSerial unchanged.
    /// </summary>
    public IEnumerator GetShortSerial()
    {
        string uri = "https://company.example/smt/device/3.0_Test/SMT.GetShortSerial.php";
        string serialkey = SingletonA<ATSConfig>.Instance.GetValueString("checkPcbSerial");
        List<IMultipartFormSection> formData = new()
        {
            new MultipartFormDataSection("pcbSerial", strKey)
        };

        using UnityWebRequest uwr = UnityWebRequest.Post(uri, formData);
        yield return uwr.SendWebRequest();

        if (uwr.isNetworkError || uwr.isHttpError)
        {
            uwr.Dispose();
            yield break;
        }

        string responseText = uwr.downloadHandler.text;

        JObject jsonObject = JObject.Parse(responseText);
        shortSerial = jsonObject["ShortSerial"].ToString();
        uwr.Dispose();
    }

    /// <summary>
    /// Looks up the public IP, the member ID and the short serial one after another, then sends the
    /// removal request. IDCheck runs LoginSuccess on a Success reply, so this sequence also writes
    /// the passed flags and restarts the periodic check before the removal is sent.
    /// </summary>
    public IEnumerator RunUnregistration()
    {
        yield return StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());
        if (!Singleton<LauncherUIBootPage>.Instance.bIsInternet)
        {
            Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.SETTING);
            Singleton<LauncherUINoticePage>.Instance.ErrorMessage(0);
            yield break;
        }
        yield return StartCoroutine(GetLocationCoroutine());
        yield return StartCoroutine(IDCheck());
        yield return StartCoroutine(GetShortSerial());
        // Stops without a request if either the member ID or the short serial is empty.
        if (!(memberID != "") || !(shortSerial != ""))
        {
            yield break;
        }
        // Places the member ID, short serial and IP address in the query string. The reply body is
        // not read, and a failed request just ends the coroutine.
        string uri = $"https://company.example/bbs/product_reg_ins.php?device_go=1&type=remove&mb_id={memberID}&device={shortSerial}&ip={ipAddress}";
        using UnityWebRequest uwr = UnityWebRequest.Get(uri);

        // Send the request and wait for a response
        yield return uwr.SendWebRequest();

        // Check for errors
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            uwr.Dispose();
            yield break;
        }
        uwr.Dispose();
    }

    /// <summary>
    /// Asks the public ip-api.com service for location data about the caller. Its "query" field
    /// holds the caller's public IP, which is stored in ipAddress. On failure the error is logged
    /// and the earlier value is kept.
    /// </summary>
    private IEnumerator GetLocationCoroutine()
    {
        string uri = "http://ip-api.com/json/";

        using (UnityWebRequest request = UnityWebRequest.Get(uri))
        {
            // Send the request and wait for a response
            yield return request.SendWebRequest();
            
            // Check for errors
            if (request.isNetworkError || request.isHttpError)
            {
                UnityEngine.Debug.LogError("Failed to retrieve location: " + request.error);
            }
            else
            {
                UnityEngine.Debug.Log("Location Info: " + request.downloadHandler.text);
                ipAddress = JObject.Parse(request.downloadHandler.text)["query"].ToString();
            }
        }
    }
}
