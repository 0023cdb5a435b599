using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serial number page, shown when the sensor board still holds the factory key: the product serial
/// (from the cabinet's label) is typed on an on-screen keyboard, by touch or with the keypad
/// (U/D/L/R move, S presses). ENTER has the serial checked by the server
/// (LauncherUIProductPage.GetSerialKey gives the cabinet's key for it); SKIP leaves it for later.
/// Proc: 1 back to the boot flow (safety notices), 2 serial confirmed and 3 skipped when opened
/// from the settings (eGAME_STATE), which then calls productCheckEnd("pass" / "skip").
/// Objects: "SerialInputUIPanel" {"Serial Input Image/Serial InputField", "Info Text",
/// "Serial Keyboard" {"Key 0".."Key 39" (each with a "Text" label), "Qwerty Select Image"}}.
/// </summary>
public class LauncherUISerialInputPage : Singleton<LauncherUISerialInputPage>
{
    // 키보드: 4줄 x 10칸, 키 오브젝트 이름은 "Key <번호>"
    private string[] strKeys = new string[40]
    {
        "1", "2", "3", "4", "5", "6", "7", "8", "9", "0",
        "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P",
        "A", "S", "D", "F", "G", "H", "J", "K", "L", "-",
        "Z", "X", "C", "V", "B", "N", "M", "DEL", "SKIP", "ENTER"
    };

    private const int KEY_COLUMNS = 10;
    private const int KEY_DEL = 37;
    private const int KEY_SKIP = 38;
    private const int KEY_ENTER = 39;
    private const int MAX_SERIAL_LENGTH = 32;

    // 키 위치 (키보드 기준). 선택 이미지도 같은 자리로 옮긴다.
    private float[] fxLines = new float[10] { -405f, -315f, -225f, -135f, -45f, 45f, 135f, 225f, 315f, 405f };
    private float[] fyLines = new float[4] { -150f, -240f, -330f, -420f };
    private Vector2 keySize = new Vector2(80f, 80f);

    private string strInfoMessage = "THE PRODUCT SERIAL NUMBER IS NOT SET.\nENTER THE SERIAL NUMBER ON THE PRODUCT LABEL\nAND PRESS ENTER.\n(SKIP: LATER)";
    private string strEmptyMessage = "PLEASE ENTER THE SERIAL NUMBER.";
    private string strCheckMessage = "CHECKING THE SERIAL NUMBER...";
    private string strFailMessage = "THE SERIAL NUMBER COULD NOT BE CONFIRMED.\nPLEASE CHECK THE SERIAL NUMBER AND TRY AGAIN.";
    private string strNetErrorMessage = "COULD NOT CONNECT\nTO SERVER.";

    private GameObject m_goSerialInputPanel;
    private InputField m_inputfieldSerial;
    private Text m_txtInfo;
    private GameObject m_goKeyboardRoot;
    private RectTransform rectSelectKey;

    private int nKeySelectIndex;
    private int m_nRet;
    private bool bIsChecking;
    private Coroutine coSerialCheck;
    private WaitForSeconds keyWait = new WaitForSeconds(0.2f);

    // 이 화면을 연 상태: BOOT (부팅 중) 또는 SETTING (온라인 업데이트)
    public GAME_STATE eGAME_STATE = GAME_STATE.BOOT;

    // 설정 화면에서 열었을 때 끝나면 "pass" / "skip" 으로 불린다 (LauncherMainScript).
    public Action<string> productCheckEnd;

    public void StartA()
    {
        m_goSerialInputPanel = GameObject.Find("SerialInputUIPanel");
        m_goSerialInputPanel.transform.localPosition = Vector3.zero;

        m_inputfieldSerial = m_goSerialInputPanel.transform.Find("Serial Input Image/Serial InputField").GetComponent<InputField>();
        m_inputfieldSerial.interactable = false;
        m_txtInfo = m_goSerialInputPanel.transform.Find("Info Text").GetComponent<Text>();

        m_goKeyboardRoot = m_goSerialInputPanel.transform.Find("Serial Keyboard").gameObject;
        for (int i = 0; i < strKeys.Length; i++)
        {
            Transform transKey = m_goKeyboardRoot.transform.Find(string.Format("Key {0}", i));
            transKey.localPosition = GetKeyPosition(i);
            RectTransform rectKey = transKey as RectTransform;
            if (rectKey != null)
            {
                rectKey.sizeDelta = keySize;
            }
            transKey.Find("Text").GetComponent<Text>().text = strKeys[i];
        }
        rectSelectKey = m_goKeyboardRoot.transform.Find("Qwerty Select Image") as RectTransform;
        rectSelectKey.sizeDelta = keySize;

        m_nRet = 0;
    }

    private Vector3 GetKeyPosition(int index)
    {
        return new Vector3(fxLines[index % KEY_COLUMNS], fyLines[index / KEY_COLUMNS]);
    }

    public void SetActive(bool bIsActive)
    {
        m_goSerialInputPanel.SetActive(bIsActive);
    }

    public void StartShow()
    {
        m_nRet = 0;
        bIsChecking = false;
        SetActive(true);
        // 전에 입력해 확인에 쓴 시리얼이 있으면 다시 보여 준다.
        string strSerial = MHFileManager.GetUserInputSerialNumber();
        if (string.IsNullOrEmpty(strSerial))
        {
            strSerial = SingletonA<ATSConfig>.Instance.GetValueString("checkSerial");
        }
        m_inputfieldSerial.text = strSerial ?? "";
        m_txtInfo.text = strInfoMessage;
        nKeySelectIndex = 0;
        QwertySelect();
    }

    public void Close()
    {
        m_nRet = 0;
        SingletonA<InputDisplay>.Instance.Clear();
        if (coSerialCheck != null)
        {
            StopCoroutine(coSerialCheck);
            coSerialCheck = null;
        }
        bIsChecking = false;
        SetActive(false);
    }

    public bool GetActive()
    {
        return m_goSerialInputPanel.activeSelf;
    }

    public bool UIOnClick(float x, float y)
    {
        if (!m_goSerialInputPanel.activeInHierarchy)
        {
            return false;
        }
        GameObject clickedObject2D = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        SingletonA<InputDisplay>.Instance.Display(x, y);
        StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(keyWait));
        if (clickedObject2D == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
            return false;
        }
        if (bIsChecking)
        {
            return false;
        }
        if (clickedObject2D.name.StartsWith("Key "))
        {
            int index;
            if (int.TryParse(clickedObject2D.name.Split(' ')[1], out index) && 0 <= index && index < strKeys.Length)
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
                nKeySelectIndex = index;
                QwertySelect();
                QwertySelectChar();
                return true;
            }
        }
        SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goSerialInputPanel.activeInHierarchy || bIsChecking)
        {
            return;
        }
        int nRow = nKeySelectIndex / KEY_COLUMNS;
        int nColumn = nKeySelectIndex % KEY_COLUMNS;
        int nRows = strKeys.Length / KEY_COLUMNS;
        if (keys.CompareTo("S") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            QwertySelectChar();
            return;
        }
        if (keys.CompareTo("U") == 0)
        {
            nRow = (nRow + nRows - 1) % nRows;
        }
        else if (keys.CompareTo("D") == 0)
        {
            nRow = (nRow + 1) % nRows;
        }
        else if (keys.CompareTo("L") == 0)
        {
            nColumn = (nColumn + KEY_COLUMNS - 1) % KEY_COLUMNS;
        }
        else if (keys.CompareTo("R") == 0)
        {
            nColumn = (nColumn + 1) % KEY_COLUMNS;
        }
        else
        {
            return;
        }
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
        nKeySelectIndex = nRow * KEY_COLUMNS + nColumn;
        QwertySelect();
    }

    private void QwertySelect()
    {
        rectSelectKey.localPosition = GetKeyPosition(nKeySelectIndex);
    }

    private void QwertySelectChar()
    {
        string strSerial = m_inputfieldSerial.text;
        if (nKeySelectIndex == KEY_DEL)
        {
            if (0 < strSerial.Length)
            {
                m_inputfieldSerial.text = strSerial.Substring(0, strSerial.Length - 1);
            }
        }
        else if (nKeySelectIndex == KEY_SKIP)
        {
            // 나중에: 부팅 중이면 안전 안내로, 설정에서 왔으면 "skip"
            m_nRet = eGAME_STATE == GAME_STATE.BOOT ? 1 : 3;
        }
        else if (nKeySelectIndex == KEY_ENTER)
        {
            strSerial = strSerial.Trim();
            if (strSerial.Length == 0)
            {
                m_txtInfo.text = strEmptyMessage;
                return;
            }
            coSerialCheck = StartCoroutine(CoSerialCheck(strSerial));
        }
        else if (strSerial.Length < MAX_SERIAL_LENGTH)
        {
            m_inputfieldSerial.text = strSerial + strKeys[nKeySelectIndex];
        }
    }

    /// <summary>
    /// The typed serial becomes MHFileManager's user serial; the server gives the cabinet's key
    /// for it (stored as the ATS checkPcbSerial by GetSerialKey). A refused serial leaves the
    /// factory key and the page stays open for another try.
    /// </summary>
    private IEnumerator CoSerialCheck(string strSerial)
    {
        bIsChecking = true;
        m_txtInfo.text = strCheckMessage;
        MHFileManager.SetUserInputSerialNumber(strSerial);

        yield return StartCoroutine(Singleton<LauncherUIProductPage>.Instance.GetSerialKey());

        bIsChecking = false;
        coSerialCheck = null;
        if (!Singleton<LauncherUIBootPage>.Instance.bIsInternet)
        {
            m_txtInfo.text = strNetErrorMessage;
            yield break;
        }
        string strKey = Singleton<LauncherUIProductPage>.Instance.strKey;
        if (string.IsNullOrEmpty(strKey) || MHSerialInterface.IsDefaultKey(strKey))
        {
            m_txtInfo.text = strFailMessage;
            yield break;
        }
        m_nRet = eGAME_STATE == GAME_STATE.BOOT ? 1 : 2;
    }

    public int Proc()
    {
        return m_nRet;
    }
}
