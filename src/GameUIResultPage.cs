/*
 * Drives the end-of-game result screen: it shows the win, loss or draw icon and effect, shows the
 * captured screenshots, and turns clicks or keypad input on a three-button bar into a numeric
 * result code that callers read through Proc. StartA resets the code, shows the page and calls
 * ResultShow, which picks the effect from the pushed game data and may report that data to a
 * server. ChangeButton moves the button bar between this page and the shoot page, and sets the
 * code to 5 or back to 0. UIOnClick and OnKeypadBegan both use that code to decide how input is
 * handled and what Back means.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUIResultPage : SingletonA<GameUIResultPage>
{
    Text m_textPlayTime;
    Image m_imageScreenShoot;
    Image[] m_aimageScreenShoots;
    Transform m_tfScreenShootSub;
    Image imgWinnerImage;
    Image imageResultEffect;
    Animator animResultEffect;

    /// <summary>
    /// Result code polled through Proc: 0 idle, 1 Agree, 2 Home, 3 Back from the result page, 4
    /// Back while the bar sits on the shoot panel, 5 bar moved to the shoot panel.
    /// </summary>
    int m_nRet;

    bool m_bIsResultShow;

    GameObject m_goResultObject;
    GameObject m_goResultPage;

    GameObject m_goThreeBtn;
    GameObject[] m_goSelectImages;
    /// <summary>
    /// Highlighted button: the handlers pair 0 with Back, 1 with Agree and 2 with Home.
    /// </summary>
    int nSelectIndex = 0;

    Transform m_transBackImage;
    Vector3 backVector;
    Quaternion zeroQuaternion;

    private GameUIResultPage()
    {
        // Each Find in this chain returns null if the named object is absent, and the next call
        // then throws, so the scene must contain this exact hierarchy.
        Transform panelTransform = GameObject.Find("GameUIPanel").transform.Find("PlayerUI").Find("ResultPanel");

        m_goResultObject = panelTransform.Find("GameResult").gameObject;
        m_goResultPage = m_goResultObject.transform.Find("ResultPage").gameObject;

        imgWinnerImage = m_goResultPage.transform.Find("ResultWinnerImg").GetComponent<Image>();
        imageResultEffect = m_goResultPage.transform.Find("ResultEffect").GetComponent<Image>();
        animResultEffect = m_goResultPage.transform.Find("ResultEffect").GetComponent<Animator>();

        m_textPlayTime = MHGameObjectManager.GetFirstChildToHaveString(m_goResultPage, "PlayTime").GetComponent<Text>();
        
        GameObject goScreenShoot = m_goResultPage.transform.Find("ResultScreenShoot").gameObject;
        m_imageScreenShoot = goScreenShoot.GetComponent<Image>();

        m_goThreeBtn = m_goResultObject.transform.Find("ThreeBtn").gameObject;
        // Must run after m_goThreeBtn is assigned, because it reads that object's children.
        SetGameObjectSelectImage(3);
        m_transBackImage = m_goThreeBtn.transform.Find("Back");

        backVector = new Vector3(0, 180, 0);
        zeroQuaternion = new Quaternion(0, 0, 0, 0);
        m_transBackImage.localRotation = zeroQuaternion;
    }
	
    public void SetRet(int nRet)
    {
        m_nRet = nRet;
    }

    // 결과창이 보여지는지 리턴
    public bool GetIsResultShow()
    {
        return m_bIsResultShow;
    }

    // 현재 보여지는 페이지 리턴
    public bool GetActive()
    {
        return m_goResultPage.activeSelf;
    }
    // 게임 결과창을 보여주거나 숨김
    public void SetActive(bool bActive)
    {
        if (bActive)
        {            
            // Opening the page starts the MHTime count, and closing it stops the count.
            Singleton<MHTime>.Instance.CountSet(0, 0, 5, 0);            
        }
        else
        {
            Singleton<MHTime>.Instance.StopCount();
        }
        m_goResultPage.SetActive(bActive);
        m_goResultObject.SetActive(bActive);
    }

    // 게임결과창을 닫음
    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();
        SetActive(false);
    }

    // 결과창을 열고 결과를 보여줌
    public void StartA(int a = 0)
    {
        m_nRet = 0;
        SetActive(true);
        ResultShow(a);
    }

    // 승패 결과에 맞는 아이콘과 이펙트를 보여줌
    public void WinerEffect(int a)
    {
        Debug.Log("RESSHOW");
        SingletonA<AudioPlayer>.Instance.Play("Game", "fanfare1", false);
        try {
            //공통동작부
            int nWinPlayer = Mathf.RoundToInt(GameDataUtil.m_listPushData[a][8]);

            if (nWinPlayer == 1)
            {
                imgWinnerImage.sprite = Resources.Load<Sprite>("Image/Game/RESULT_RED-WIN-ICON");
                imageResultEffect.sprite = Resources.Load<Sprite>("Image/Game/RESULT_RED-WIN-EFEECT");
                animResultEffect.Play("CommonEffects_ScaleUp", -1, 0f);
            }
            if (nWinPlayer == 2)
            {
                imgWinnerImage.sprite = Resources.Load<Sprite>("Image/Game/RESULT_BLUE-WIN-ICON");
                imageResultEffect.sprite = Resources.Load<Sprite>("Image/Game/RESULT_BLUE-WIN-EFEECT");
                animResultEffect.Play("CommonEffects_ScaleUp", -1, 0f);
            }
            if (nWinPlayer == 3)
            {
                imgWinnerImage.sprite = Resources.Load<Sprite>("Image/Game/RESULT_DRAW-ICON");
                imageResultEffect.sprite = Resources.Load<Sprite>("Image/Game/RESULT_DRAW-EFEECT");
                animResultEffect.Play("CommonEffects_ScaleUp", -1, 0f);
            }
        }
		catch { }
    }

    // 승패 이펙트와 스크린샷을 보여줌
    public void ResultShow(int a)
    {
        // Each new result opens with Agree highlighted and the Back image's rotation reset,
        // whatever state the shoot panel left behind.
        nSelectIndex = 1;
        AllUnSelectImage();
        m_goSelectImages[nSelectIndex].SetActive(true);
        m_transBackImage.localRotation = zeroQuaternion;

        WinerEffect(a);
        ShowImage(a);

        // Only on a Windows player or the Windows editor, and only when the process check passes,
        // is the push data sent with column 6 of row a as an argument.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
        {
			if (MHFileManager.ProcessCheck(GameMainScript.strProcess)) {
				Singleton<HttpHandler>.Instance.SendDataServer("game14", 0f, (int)GameDataUtil.m_listPushData[a][6], 1, GameDataUtil.m_listPushData);
			}
        }
    }

    /// <summary>
    /// Texture 0 becomes the main screenshot. Textures 1 and 2 go to the first two sub images and
    /// are made fully opaque. Sub images from index 3 up to the child count are made transparent. A
    /// failure at any point stops the rest silently.
    /// </summary>
    void ShowImage(int a)
    {
        try
        {
            Rect rectLoc = new Rect(0, 0, GameDataUtil.m_ttTexture2Ds[0].width, GameDataUtil.m_ttTexture2Ds[0].height);
            m_imageScreenShoot.sprite = Sprite.Create(GameDataUtil.m_ttTexture2Ds[0], rectLoc, new Vector2(0.5f, 0.5f));
            for (int i = 1; i < 3; ++i)
            {
                Rect rect = new Rect(0, 0, GameDataUtil.m_ttTexture2Ds[i].width, GameDataUtil.m_ttTexture2Ds[i].height);
                m_aimageScreenShoots[i - 1].sprite = Sprite.Create(GameDataUtil.m_ttTexture2Ds[i], rect, new Vector2(0.5f, 0.5f));
                m_aimageScreenShoots[i - 1].color = new Color(m_aimageScreenShoots[i - 1].color.r, m_aimageScreenShoots[i - 1].color.g, m_aimageScreenShoots[i - 1].color.b, 1);
            }
            for (int i = 3; i < m_tfScreenShootSub.childCount; ++i)
            {
                m_aimageScreenShoots[i].color = new Color(m_aimageScreenShoots[i].color.r, m_aimageScreenShoots[i].color.g, m_aimageScreenShoots[i].color.b, 0);
            }
        }
        catch
        {
        }
    }

    // 버튼입력이 왔을 때 함수
    public bool UIOnClick(float x, float y, bool show)
    {
        GameObject goClickedBtn = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        // While the bar is on the shoot panel, this branch raycasts through every 2D collider
        // under the point and acts on the first one whose name matches. It shows no touch marker
        // and plays no miss sound.
        if (m_nRet == 5)
        {
            RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(new Vector2(x, y)), Vector2.zero, 0);
            if (hits == null)
            {
                return false;
            }
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].collider.gameObject.name.Contains("Back"))
                {
                    SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                    // Inside this branch m_nRet is 5, so Back always yields 4 here.
                    if (m_nRet == 0)
                    {
                        m_nRet = 3;
                    }
                    else if (m_nRet == 5)
                    {
                        m_nRet = 4;
                    }
                    AllUnSelectImage();
                    nSelectIndex = 0;
                    m_goSelectImages[nSelectIndex].SetActive(true);
                    return true;
                }
                else if (hits[i].collider.gameObject.name.Contains("Agree"))
                {
                    SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                    m_nRet = 1;
                    AllUnSelectImage();
                    nSelectIndex = 1;
                    m_goSelectImages[nSelectIndex].SetActive(true);
                    return true;
                }
                else if (hits[i].collider.gameObject.name.Contains("Home"))
                {
                    SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                    m_nRet = 2;
                    AllUnSelectImage();
                    nSelectIndex = 2;
                    m_goSelectImages[nSelectIndex].SetActive(true);
                    return true;
                }
            }
            return false;
        }
        else if (!m_goResultObject.activeInHierarchy) // 비활성화 상태일 때
        {
            return false;
        }

        if (show)
        {
            SingletonA<InputDisplay>.Instance.Display(x, y);
        }

        if (goClickedBtn == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }

        else if (goClickedBtn.name.Contains("Back"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            // Back yields 3 only when the code is still 0. After an Agree (1) or Home (2) the code
            // stays unchanged.
            if (m_nRet == 0)
            {
                m_nRet = 3;
            }
            else if (m_nRet == 5)
            {
                m_nRet = 4;
            }
            AllUnSelectImage();
            nSelectIndex = 0;
            m_goSelectImages[nSelectIndex].SetActive(true);
            return true;
        }
        else if (goClickedBtn.name.Contains("Agree"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            m_nRet = 1;
            AllUnSelectImage();
            nSelectIndex = 1;
            m_goSelectImages[nSelectIndex].SetActive(true);
            return true;
        }
        else if (goClickedBtn.name.Contains("Home"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            m_nRet = 2;
            AllUnSelectImage();
            nSelectIndex = 2;
            m_goSelectImages[nSelectIndex].SetActive(true);
            return true;
        }

        return false;
    }
    public void OnKeypadBegan(string keys)
    {
        // Keys are handled if the bar is on the shoot panel or the result page is visible.
        if (m_nRet != 5 && !m_goResultObject.activeInHierarchy)
        {
            return;
        }
        if (keys.CompareTo("S") == 0)
        {
            // S confirms the highlighted button with the same codes a click would give.
            if (nSelectIndex == 0)
            {
                if (m_nRet == 0)
                {
                    m_nRet = 3;
                }
                else if (m_nRet == 5)
                {
                    m_nRet = 4;
                }
            }
            else if (nSelectIndex == 1)
            {
                m_nRet = 1;
            }
            else if (nSelectIndex == 2)
            {
                m_nRet = 2;
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        }
        else if (keys.CompareTo("L") == 0) // Left
        {
            SelectButton(false);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
        }
        else if (keys.CompareTo("R") == 0)
        {
            SelectButton(true);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
        }
    }
    
    /// <summary>
    /// Cycles the highlight through 0 to 2 with wraparound. Going up from 2 gives 3 and wraps to 0.
    /// Going down from 0 gives -1 and wraps to 2.
    /// </summary>
    private void SelectButton(bool up)
    {
        AllUnSelectImage();
        if (up)
        {
            nSelectIndex++;
            if (nSelectIndex > 2)
            {
                nSelectIndex = 0;
            }
        }
        else
        {
            nSelectIndex--;
            if (nSelectIndex < 0)
            {
                nSelectIndex = 2;
            }
        }
        m_goSelectImages[nSelectIndex].SetActive(true);
    }

    private void AllUnSelectImage()
    {
        // Clears every highlight, so that exactly one can be turned on afterwards.
        for (int i = 0; i < m_goSelectImages.Length; ++i)
        {
            m_goSelectImages[i].SetActive(false);
        }
    }

    public void ChangeButton(bool bOnShootPanel)
    {
        if (bOnShootPanel)
        {
            // Rotate adds 180 degrees around Y to the current rotation, so two calls in a row
            // without the false branch between them bring the image back to its start.
            m_transBackImage.Rotate(backVector);
            // Reparents the bar under the shoot panel so that it shows there.
            m_goThreeBtn.transform.SetParent(Singleton<GameUIShootPage>.Instance.m_goShootPanel.transform);
            Singleton<GameUIShootPage>.Instance.HideMenuButton();
            m_nRet = 5;
        }
        else
        {
            m_transBackImage.localRotation = zeroQuaternion;
            m_goThreeBtn.transform.SetParent(m_goResultObject.transform);
            m_nRet = 0;
        }
    }

    private void SetGameObjectSelectImage(int count)
    {
        if (count == 3)
        {
            m_goSelectImages = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                // Each highlight is the first child of one of the first three children of
                // ThreeBtn, so child order sets which index belongs to which button. Any count
                // other than 3 leaves the array unassigned.
                m_goSelectImages[i] = m_goThreeBtn.transform.GetChild(i).GetChild(0).gameObject;
            }
        }
    }
    public int Proc()
    {
        return m_nRet;
    }
}
