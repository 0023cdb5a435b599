/*
 * Shows a modal notice, either a scrolling long text box or a short one, with a button layout
 * chosen by type, and reports the user's choice to a single registered callback as 10 or 11.
 * StartShow has to run first, since SetNoticeText, SetNoticeButton and SelectIndex all branch on
 * the long or short flag it sets; after it come the text, the button type and the callback.
 * ErrorMessage runs this sequence with fixed error texts. StartShow switches the launcher state to
 * NOTICE, and Close restores the state saved by SetLastState, hides both panels and drops the
 * callback. Clicks match hit objects by name, while keypad S, U, D, L and R select, scroll and
 * move between two buttons.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LauncherUINoticePage : Singleton<LauncherUINoticePage>
{
    public delegate void OnCallbackRet(int nRet);
    /// <summary>
    /// Single subscriber: SetCallbackRetEnded replaces it rather than adding to it, and Close sets
    /// it to null, so it has to be set again for each showing.
    /// </summary>
    private event OnCallbackRet OnCallbackRetEnded;

    public GameObject m_goNoticePanel;

    private GameObject m_goNoticeShortPanel;
    private GameObject m_goNoticeLongPanel;
    //ok cancel ok_cancel
    private GameObject[] m_goNoticeLongButtons;
    //select image
    private GameObject[] m_goNoticeLongSelectImages;


    //ok cancel ok_cancel
    private GameObject[] m_goNoticeShortButtons;
    //select image
    private GameObject[] m_goNoticeShortSelectImages;

    private Transform m_transNoticeLongContent;
    private Text m_txtNoticeLong;
    private Text m_txtNoticeShort;

    /// <summary>
    /// Button layout chosen by SetNoticeButton: 0 is one button, 3 and 4 are the extra short
    /// layouts, and any other value gives two buttons.
    /// </summary>
    private int nSelectType;
    /// <summary>
    /// Either 0 or 1 within the two-button layouts; index 0 highlights button 2 (button 3 for type
    /// 3), and index 1 highlights button 1.
    /// </summary>
    private int nSelectIndex;

    public bool b_Go_SensorCheck = false;

    /// <summary>
    /// State restored by Close; NONE means Close leaves the launcher state as it is.
    /// </summary>
    private GAME_STATE eLastGAME_STATE;
    private bool bIsLongTextBox;

    /// <summary>
    /// Scroll step per key press for the long text content: 60 units on y.
    /// </summary>
    private Vector3 vector3ContentMove;
    private int m_nRet = 0;

    public bool firstBootComplete = false ;
    public void StartA()
    {
        m_goNoticePanel = GameObject.Find("NoticeUIPanel");

        m_goNoticeLongPanel = m_goNoticePanel.transform.Find("Long Notice").gameObject;
        m_goNoticeShortPanel = m_goNoticePanel.transform.Find("Short Notice").gameObject;

        m_goNoticePanel.transform.localPosition = Vector3.zero;
        m_goNoticeLongPanel.SetActive(false);
        m_goNoticeShortPanel.SetActive(false);

        m_goNoticeLongButtons = new GameObject[3];
        m_goNoticeLongSelectImages = new GameObject[3];

        m_goNoticeShortButtons = new GameObject[5];
        m_goNoticeShortSelectImages = new GameObject[5];

        b_Go_SensorCheck = false;


        // Each button is a child of its panel's button container by position, and each button's
        // first child is its select image; the first three buttons of each panel are hidden here.
        for (int i = 0; i < 3; i++)
        {
            m_goNoticeLongButtons[i] = m_goNoticeLongPanel.transform.Find("Button GameObjects").GetChild(i).gameObject;
            m_goNoticeLongSelectImages[i] = m_goNoticeLongButtons[i].transform.GetChild(0).gameObject;

            m_goNoticeShortButtons[i] = m_goNoticeShortPanel.transform.Find("Background Image Mask/Button GameObjects").GetChild(i).gameObject;
            m_goNoticeShortSelectImages[i] = m_goNoticeShortButtons[i].transform.GetChild(0).gameObject;


            m_goNoticeLongButtons[i].SetActive(false);
            m_goNoticeLongSelectImages[i].SetActive(false);

            m_goNoticeShortButtons[i].SetActive(false);
            m_goNoticeShortSelectImages[i].SetActive(false);
        }
        // Short buttons 3 and 4 are cached but not hidden here; HideAllButtons hides them once
        // SetNoticeButton runs.
        m_goNoticeShortButtons[3] = m_goNoticeShortPanel.transform.Find("Background Image Mask/Button GameObjects").GetChild(3).gameObject;
        m_goNoticeShortSelectImages[3] = m_goNoticeShortButtons[3].transform.GetChild(0).gameObject;

        m_goNoticeShortButtons[4] = m_goNoticeShortPanel.transform.Find("Background Image Mask/Button GameObjects").GetChild(4).gameObject;
        m_goNoticeShortSelectImages[4] = m_goNoticeShortButtons[4].transform.GetChild(0).gameObject;


        m_transNoticeLongContent = m_goNoticeLongPanel.transform.Find("Scroll View/Viewport/Content");
        m_txtNoticeLong = m_goNoticeLongPanel.transform.Find("Scroll View/Viewport/Content/Long Info Text").GetComponent<Text>();
        m_txtNoticeShort = m_goNoticeShortPanel.transform.Find("Background Image Mask/Short InfoText").GetComponent<Text>();

        vector3ContentMove = new Vector3(0,60, 0);
    }

    public void SetActive(bool isActive)
    {
        InputDisplay.Instance.Clear();
        m_goNoticePanel.SetActive(isActive);
    }

    public void SetLastState(GAME_STATE eGAME_STATE)
    {
        eLastGAME_STATE = eGAME_STATE;
    }
    
    public void StartShow(bool isLong)
    {
		m_nRet = 0;
		nSelectType = 0;
        nSelectIndex = 0;
        SetActive(true);

        m_goNoticeLongPanel.SetActive(false);
        m_goNoticeShortPanel.SetActive(false);
        bIsLongTextBox = isLong;
        // Resets the long text scroll so each showing starts from a zero offset.
        m_transNoticeLongContent.localPosition = Vector3.zero;
        if (isLong)
        {
            m_goNoticeLongPanel.SetActive(true);
        }
        else
        {
            m_goNoticeShortPanel.SetActive(true);
        }
        // Close later replaces this with eLastGAME_STATE.
        LauncherMainScript.eGAME_STATE = GAME_STATE.NOTICE;
    }

    public void Close()
    {
        SetActive(false);
        m_goNoticeLongPanel.SetActive(false);
        m_goNoticeShortPanel.SetActive(false);
        m_nRet = 0;
        // Returning to the command post also clears its package check.
        if(eLastGAME_STATE == GAME_STATE.COMMANDPOST)
        {
            LauncherUICommandPost.Instance.PackageCheck(false);
        }
        // m_goNoticePanel was deactivated just above, so this restores the saved state whenever
        // that state is not NONE.
        if (eLastGAME_STATE != GAME_STATE.NONE && !m_goNoticePanel.activeSelf)
        {
            LauncherMainScript.eGAME_STATE = eLastGAME_STATE;
        }

        // Any later notice reaches a callback only if one is set again.
        OnCallbackRetEnded = null;
    }
    public bool UIOnClick(float x, float y)
    {
        // Hits are collected before the panel check, but an inactive panel still returns false.
        GameObject[] objs = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);
        if (m_goNoticePanel.activeInHierarchy == false)
        {
            return false;
        }
        InputDisplay.Instance.Display(x, y);
        StartCoroutine(InputDisplay.Instance.HideObjcet());

        if (objs == null)
        {
            AudioPlayer.Instance.Play("MissA", "MissA1");
            return false;
        }
        for (int i = 0; i < objs.Length; i++)
        {
            // Close and Back report 10 before Close runs, because Close clears the callback; when
            // GameSettingPage.Instance.nAsk is 5 the panel stays up with the callback still set.
            if (objs[i].name.Contains("Close")  || objs[i].name.Contains("Back"))
            {
                AudioPlayer.Instance.Play("Etc", "Button");
                OnCallbackRetEnded?.Invoke(10);
                if (GameSettingPage.Instance.nAsk != 5)
                {
                    Close();
                }
                
                return true;
            }
            else if (objs[i].name.Contains("Restart"))
            {
                // Restart reports 10 but leaves the panel open.
                AudioPlayer.Instance.Play("Etc", "Button");
                OnCallbackRetEnded?.Invoke(10);
                return true;
            }
            else if (objs[i].name.Contains("Unregister"))
            {
                AudioPlayer.Instance.Play("Etc", "Button");
                OnCallbackRetEnded?.Invoke(11);
                return true;
            }
            else if (bIsLongTextBox)
            {
                if (objs[i].name.Contains("Update") )
                {
                    if(!objs[i].name.Contains("Online") && !objs[i].name.Contains("USB"))
                    {
						AudioPlayer.Instance.Play("Etc", "Button");
						if (PackageManager.Instance.onlineUpdate)
						{
							PackageManager.Instance.UpdateStart();
						}
						else
						{
							OnCallbackRetEnded?.Invoke(11);
						}
						return true;
					}
                    
					
                }
            }
            else if (objs[i].name.Contains("Ok"))
            {
                AudioPlayer.Instance.Play("Etc", "Button");
                OnCallbackRetEnded?.Invoke(11);
                return true;
            }
        }
        return false;
    }
    public void OnKeypadBegan(string keys)
    {
        if (!m_goNoticePanel.activeInHierarchy)
        {
            return;
        }

        // Select handling depends on nSelectType. Types 0, 3 and 4 are handled here; the
        // two-button types go on to the long or short handling below.
        if (keys.CompareTo("S") == 0)
        {
            // Type 0 reports 10 and closes unless nAsk is 5, matching the Close click.
            if (nSelectType == 0)
            {
                AudioPlayer.Instance.Play("Etc", "Button");
                OnCallbackRetEnded?.Invoke(10);
                if (GameSettingPage.Instance.nAsk != 5)
                {
                    Close();
                }
                return;
            }
            else if(nSelectType == 3)
            {
                // Type 3: index 0 reports 11 and keeps the panel open, while index 1 reports 10
                // and closes.
                AudioPlayer.Instance.Play("Etc", "Button");
                if (nSelectIndex == 0)
                {
                    OnCallbackRetEnded?.Invoke(11);
                    return;
                }
                else
                {
                    OnCallbackRetEnded?.Invoke(10);
                    Close();
                    return;
                }
            }
            else if (nSelectType == 4)
            {
                // Type 4 reports 10 without closing the panel.
                AudioPlayer.Instance.Play("Etc", "Button");
                OnCallbackRetEnded?.Invoke(10);
                return;
            }
            // Update Notice
            if (bIsLongTextBox)
            {
                // Index 0 is the highlighted button 2. With onlineUpdate set it starts the update
                // directly and no callback runs.
                AudioPlayer.Instance.Play("Etc", "Button");
                if (nSelectIndex == 0)
                {
					if (PackageManager.Instance.onlineUpdate)
					{
						PackageManager.Instance.UpdateStart();
					}
					else
					{
						OnCallbackRetEnded?.Invoke(11);
					}
					return;
                }
                else
                {
                    OnCallbackRetEnded?.Invoke(10);
                    Close();
                    return;
                }
            }
            // Game Stop Notice
            else
            {
                // Index 0 reports 11 and keeps the panel open; index 1 reports 10 and closes.
                AudioPlayer.Instance.Play("Etc", "Button");
                if (nSelectIndex == 0)
                {
                    OnCallbackRetEnded?.Invoke(11);
                    return;
                }
                else
                {
                    OnCallbackRetEnded?.Invoke(10);
                    Close();
                    return;
                }
            }
        }
        if (keys.CompareTo("U") == 0)
        {
            AudioPlayer.Instance.Play("Etc", "Move");
            // U and D only scroll the long text, moving it by 60 per press with no bound applied
            // here; for example, three D presses from the start put the content at y 180.
            if (bIsLongTextBox)
            {
                m_transNoticeLongContent.localPosition -= vector3ContentMove;
            }
            return;
        }
        if (keys.CompareTo("D") == 0)
        {
            AudioPlayer.Instance.Play("Etc", "Move");
            if (bIsLongTextBox)
            {
                m_transNoticeLongContent.localPosition += vector3ContentMove;
            }
            return;
        }
        if (keys.CompareTo("L") == 0)
        {
            AudioPlayer.Instance.Play("Etc", "Move");
            // Only types 1 and 3 toggle between 0 and 1, wrapping either way; other types keep
            // their index, but SelectIndex still refreshes the highlight.
            if (nSelectType == 1)
            {
                nSelectIndex--;
                if (nSelectIndex < 0)
                {
                    nSelectIndex = 1;
                }
            }
            else if (nSelectType == 3)
            {
                nSelectIndex--;
                if (nSelectIndex < 0)
                {
                    nSelectIndex = 1;
                }
            }
            SelectIndex();
            return;
        }
        if (keys.CompareTo("R") == 0)
        {
            AudioPlayer.Instance.Play("Etc", "Move");
            if (nSelectType == 1)
            {
                nSelectIndex++;
                if (nSelectIndex > 1)
                {
                    nSelectIndex = 0;
                }
            }
            else if (nSelectType == 3)
            {
                nSelectIndex++;
                if (nSelectIndex > 1)
                {
                    nSelectIndex = 0;
                }
            }
            SelectIndex();
            return;
        }
    }

    public int Proc()
    {
        // Reports m_nRet, which StartShow and Close reset to 0.
        return m_nRet;
    }

    public void SetCallbackRetEnded(OnCallbackRet callback)
    {
        // Replaces any earlier callback, and Close clears it again.
        OnCallbackRetEnded = callback;
    }

    public void SetNoticeText(string txt)
    {
        // Writes to whichever box StartShow chose, so StartShow has to run before this.
        if (bIsLongTextBox){
            m_txtNoticeLong.text = txt;
            
        }
        else{
            m_txtNoticeShort.text = txt;
            
        }
        if (!bIsLongTextBox){

            StartCoroutine(DealyPopShow());
        }
            
    }

    /// <summary>
    /// Waits a frame, hides the short panel, waits another frame and shows it again; this runs only
    /// for the short box after its text is set.
    /// </summary>
    IEnumerator DealyPopShow(){
        yield return null;
        m_goNoticeShortPanel.SetActive(false);
        yield return null;
         m_goNoticeShortPanel.SetActive(true);

    }
    void HideAllButtons()
    {
        // Hides the buttons of the box in use only; select images are not touched here.
        if (bIsLongTextBox)
        {
            for (int i = 0; i < m_goNoticeLongButtons.Length; i++)
            {
                m_goNoticeLongButtons[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < m_goNoticeShortButtons.Length; i++)
            {
                m_goNoticeShortButtons[i].SetActive(false);
            }
        }
    }
    public void SetNoticeButton(int type)
    {
        nSelectType = type;
        // Index resets to 0, so the highlight starts on button 2, on button 3 for type 3, or on
        // button 0 for type 0.
        nSelectIndex = 0;
        HideAllButtons();
        // 3 - ok
        if(type == 3)
        {
            m_goNoticeShortButtons[1].SetActive(true);
            m_goNoticeShortButtons[3].SetActive(true);
        }
        else if(type == 4)
        {
            m_goNoticeShortButtons[4].SetActive(true);

        }
        // updatenotice or game stop notice
        else
        {
            // Types other than 3 and 4 use the current box: type 0 shows button 0, and any other
            // type shows buttons 1 and 2.
            if (bIsLongTextBox)
            {
                if (nSelectType == 0)
                {
                    m_goNoticeLongButtons[0].SetActive(true);
                }
                else
                {
                    m_goNoticeLongButtons[2].SetActive(true);
                    m_goNoticeLongButtons[1].SetActive(true);
                }
            }
            else
            {
                if (nSelectType == 0)
                {
                    m_goNoticeShortButtons[0].SetActive(true);
                }
                else
                {
                    m_goNoticeShortButtons[2].SetActive(true);
                    m_goNoticeShortButtons[1].SetActive(true);
                }
            }
        }

        SelectIndex();
    }

    private void SelectIndex()
    {
        // Only switches highlights and never clears them all. Type 0 lights select image 0, and
        // type 4 falls into the last short branch, which toggles images 1 and 2.
        if (bIsLongTextBox)
        {
            if (nSelectType == 0)
            {
                m_goNoticeLongSelectImages[0].SetActive(true);
            }
            else
            {
                if (nSelectIndex == 0)
                {
                    m_goNoticeLongSelectImages[1].SetActive(false);
                    m_goNoticeLongSelectImages[2].SetActive(true);
                }
                else
                {
                    m_goNoticeLongSelectImages[2].SetActive(false);
                    m_goNoticeLongSelectImages[1].SetActive(true);
                }
            }
        }
        else
        {
            if (nSelectType == 0)
            {
                m_goNoticeShortSelectImages[0].SetActive(true);
            }
            else if(nSelectType == 3)
            {
                if (nSelectIndex == 0)
                {
                    m_goNoticeShortSelectImages[1].SetActive(false);
                    m_goNoticeShortSelectImages[3].SetActive(true);
                }
                else
                {
                    m_goNoticeShortSelectImages[1].SetActive(true);
                    m_goNoticeShortSelectImages[3].SetActive(false);
                }
            }
            else
            {
                if (nSelectIndex == 0)
                {
                    m_goNoticeShortSelectImages[1].SetActive(false);
                    m_goNoticeShortSelectImages[2].SetActive(true);
                }
                else
                {
                    m_goNoticeShortSelectImages[2].SetActive(false);
                    m_goNoticeShortSelectImages[1].SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Fixed texts for ErrorMessage error types 0, 1 and 2.
    /// </summary>
    string strNetUpdateError = "COULD NOT CONNECT\nTO SERVER.";
    string strRegistrationCheckError = "PRODUCT REGISTRATION\nIS REQUIRED.";
    string strInstallCheckError = "IT CANNOT\nBE INSTALLED.";

    // Error Type  INSTALL_NETERROR 0 , INSTALL_REGIST_ERROR 1 , INSTALL_FLASH_ERROR 2
    internal void ErrorMessage(int errorType ,string text =null)
    {
        // Always uses the short box with button type 0. Any other errorType shows text when it is
        // given, and with null text the box keeps whatever text it last had.
        StartShow(false);

        if (errorType == 0)
        {
            SetNoticeText(strNetUpdateError);
        }
        else if (errorType == 1)
        {
            SetNoticeText(strRegistrationCheckError);
        }
        else if (errorType == 2)
        {
            SetNoticeText(strInstallCheckError);
        }else{
            if (text != null) { 
                SetNoticeText(text);
            }
        }

        SetNoticeButton(0);
    }
}
