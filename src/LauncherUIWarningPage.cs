/*
 * Runs the warning pages shown at boot. StartShow resets the pages and chooses a shorter or longer
 * page cycle from the registration and skipNotice settings. It then auto-advances every 2 seconds
 * while ID and network checks start alongside. Touch (UIOnClick) and keypad (OnKeypadBegan) input
 * step left or right or agree, and each of these stops the auto-advance. Agreeing sets Proc to 1
 * once, and no input is handled after that. PackageCheck shows a spinning boot-check overlay that
 * blocks input while visible. StartA must run first to find the panel's children and load the
 * progress sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LauncherUIWarningPage : Singleton<LauncherUIWarningPage>
{
    private GameObject m_goWarningPanel;
    private GameObject[] m_agoWarningObjects;
    private GameObject m_goWarningRootObject;
    private GameObject m_goAgreeButton;

    private GameObject selectAgree;

    private GameObject shutdownBtnTest;

    private int m_nLoadingPageIndex;

    private int m_nRet = 0;

    /// <summary>
    /// Loop condition for CoLoadingProgess; PackageCheck(false) clears it, and the coroutine then
    /// hides the overlay on its next frame.
    /// </summary>
    private bool bIsCheckRun =false;

    private Coroutine coLoadingProgess;
    private Image m_goLodingImage;
    private GameObject m_goBootPackageCheck;

    private GameObject threeProgress;
    private GameObject[] threeProgressBars;
    private GameObject fourProgress;
    private GameObject[] fourProgressBars;

    private Sprite selectedSprite;
    private Sprite unSelectedSprite;

    private GameObject warningBtn;

    private GameObject leftBtn;
    private GameObject leftSelectImg;
    private GameObject rightBtn;
    private GameObject rightSelectImg;
    private bool isAgree;
    public void StartA()
    {
        m_goWarningPanel = GameObject.Find("WarningPanel");
        m_goWarningPanel.transform.localPosition = Vector3.zero;
        m_goWarningRootObject = m_goWarningPanel.transform.Find("WarningPages").gameObject;
        m_agoWarningObjects = new GameObject[m_goWarningRootObject.transform.childCount];
        warningBtn = m_goWarningPanel.transform.Find("Warning_BTN").gameObject;
        m_goAgreeButton = warningBtn.transform.Find("Agree").gameObject;
        selectAgree = m_goAgreeButton.transform.Find("Agree Select Image").gameObject;

        for (int i = 0; i < m_goWarningRootObject.transform.childCount; i++)
        {
            // Pages must be named Warning_0 upward; the array is sized by the child count.
            m_agoWarningObjects[i] = m_goWarningRootObject.transform.Find("Warning_" + i).gameObject;
        }
        threeProgress = m_goWarningPanel.transform.Find("3 In progress").gameObject;
        threeProgressBars = new GameObject[threeProgress.transform.childCount];
        for (int i = 0; i < threeProgress.transform.childCount; i++)
        {
            threeProgressBars[i] = threeProgress.transform.Find("Progress_" + (i + 1)).gameObject;
        }

        fourProgress = m_goWarningPanel.transform.Find("4 In progress").gameObject;
        fourProgressBars = new GameObject[fourProgress.transform.childCount];
        for (int i = 0; i < fourProgress.transform.childCount; i++)
        {
            fourProgressBars[i] = fourProgress.transform.Find("Progress_" + (i + 1)).gameObject;
        }

        selectedSprite = Resources.Load<Sprite>("Image/WarningPage/Warning_Selected");
        unSelectedSprite = Resources.Load<Sprite>("Image/WarningPage/Warning_NotSelected");

        m_goBootPackageCheck = m_goWarningPanel.transform.Find("Boot Check Image").gameObject;
        m_goLodingImage = m_goBootPackageCheck.transform.Find("Loading Image").GetComponent<Image>();

        // The last page starts hidden; the shorter cycle wraps at Length - 2, so it never reaches
        // that page.
        m_agoWarningObjects[m_goWarningRootObject.transform.childCount - 1].gameObject.SetActive(false);
        leftBtn = warningBtn.transform.Find("Left_Btn").gameObject;
        leftSelectImg = leftBtn.transform.GetChild(0).gameObject;
        rightBtn = warningBtn.transform.Find("Right_Btn").gameObject;
        rightSelectImg = rightBtn.transform.GetChild(0).gameObject;
        isAgree = false;
        // The agreement state starts cleared and the agree highlight starts on.
        selectAgree.SetActive(true);
    }
    public void StartShow()
    {
        m_nRet = 0;
        m_goWarningPanel.SetActive(true);
        m_goWarningRootObject.SetActive(true);

        m_nLoadingPageIndex = 0;
        
        var registration = ATSConfig.Instance.GetValueBool("registration");
        var skipNotice = ATSConfig.Instance.GetValueBool("skipNotice");
        // True when registration is on or skipNotice is on; this picks the shorter three-page
        // cycle.
        regiOrSkip = registration || skipNotice;
        // Every page is hidden and then page 0 is shown, so each show starts from the first page.
        for (int i = 0; i < m_goWarningRootObject.transform.childCount; i++)
            m_agoWarningObjects[i].SetActive(false);

        m_agoWarningObjects[0].SetActive(true);

        
        warningImageRotation = WarningFirstRotation();
        // The IEnumerator is kept in a field so the input handlers can stop this exact coroutine
        // instance.
        StartCoroutine(warningImageRotation);
        StartCoroutine(LauncherUIProductPage.Instance.IDCheck());
        StartCoroutine(LauncherUIBootPage.Instance.CoNetCheck());
    }

    private IEnumerator warningImageRotation;
    private IEnumerator WarningFirstRotation()
    {
        
        // Shorter cycle: page 0 is already up, so pages 1 and 2 follow at 2 s and 4 s, and the
        // cycle stops there. Longer cycle: it advances childCount - 1 times; with 4 pages, pages
        // 1, 2 and 3 appear at 2, 4 and 6 s.
        if (regiOrSkip)
        {
            threeProgress.SetActive(true);
            for(int i = 0; i < 2; i++)
            {
                yield return new WaitForSeconds(2);
                RunWarningPage(i + 1, regiOrSkip);
                AudioPlayer.Instance.Play("Etc", "Next");
            }
                
        }
        else
        {
            for (int i = 0; i < m_goWarningRootObject.transform.childCount - 1; i++)
            {
                fourProgress.SetActive(true);
                yield return new WaitForSeconds(2);
                RunWarningPage(i + 1, regiOrSkip);
                AudioPlayer.Instance.Play("Etc", "Next");
            }
                
        }
            
    }

    private bool regiOrSkip;
    /// <summary>
    /// Wraps the index one step at either end: past the last allowed page goes to 0, and below 0
    /// goes to the last allowed page. With 4 pages in the shorter cycle the last allowed index is
    /// 2, so 3 becomes 0 and -1 becomes 2; in the longer cycle it is 3. The wrapped index is also
    /// stored in selectIndex.
    /// </summary>
    private void RunWarningPage(int selectedNum, bool checkRegiOrSkip)
    {
        if(checkRegiOrSkip)
        {
            if (selectedNum > m_agoWarningObjects.Length - 2)
                selectedNum = 0;
            else if (selectedNum < 0)
                selectedNum = m_agoWarningObjects.Length - 2;
        }
        else
        {
            if (selectedNum > m_agoWarningObjects.Length - 1)
                selectedNum = 0;
            else if (selectedNum < 0)
                selectedNum = m_agoWarningObjects.Length - 1;
        }

        for (int i = 0; i < m_agoWarningObjects.Length; i++)
            m_agoWarningObjects[i].SetActive(false);

        if(checkRegiOrSkip)
        {
            for (int i = 0; i < threeProgressBars.Length; i++)
                threeProgressBars[i].GetComponent<Image>().sprite = unSelectedSprite;
            // Bars are indexed by page index, so each progress row needs a bar for every page its
            // cycle visits.
            threeProgressBars[selectedNum].GetComponent<Image>().sprite = selectedSprite;
        }
        else
        {
            for (int i = 0; i < fourProgressBars.Length; i++)
                fourProgressBars[i].GetComponent<Image>().sprite = unSelectedSprite;
            fourProgressBars[selectedNum].GetComponent<Image>().sprite = selectedSprite;
        }    
        
        selectIndex = selectedNum;

        m_agoWarningObjects[selectedNum].SetActive(true);
    }

    public void Close()
    {
        InputDisplay.Instance.Clear();
        CancelInvoke();
        m_goWarningRootObject.SetActive(false);
        m_goWarningPanel.SetActive(false);
    }
    private int selectIndex;
    

    public bool UIOnClick(float x, float y)
    {
        if (isAgree)
            return false;

        GameObject obj = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        if (!m_goWarningPanel.activeInHierarchy)
            return false;

        if (m_goBootPackageCheck.activeSelf)
            return false;
        
        // The input marker is drawn only after the agree, panel-active and boot-check guards pass.
        InputDisplay.Instance.Display(x, y);

        if (null == obj)
        {
            AudioPlayer.Instance.Play("MissA", "MissA1");
            return false;
        }

        // Matching is by substring of the hit object's name, and Agree is tested before Left_Btn
        // and Right_Btn.
        if (obj.name.Contains("Agree"))
        {
            OnAgree();
            StopCoroutine(warningImageRotation);
            return true;
        }
        else if (obj.name.Contains("Left_Btn"))
        {
            OnLeft();
            StopCoroutine(warningImageRotation);
            return true;
        }
        else if (obj.name.Contains("Right_Btn"))
        {
            OnRight();
            StopCoroutine(warningImageRotation);
            return true;
        }

        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (isAgree)
            return;

        if (!m_goWarningPanel.activeInHierarchy)
            return;

        if (m_goBootPackageCheck.activeSelf)
            return;

        // Keypad input is ignored entirely while the left button is hidden.
        if (!leftBtn.activeSelf)
            return;

        // S agrees, L and R step pages, and any other key is ignored.
        if (keys.CompareTo("S") == 0)
        {
            OnAgree();
            StopCoroutine(warningImageRotation);
            return;
        }
        else if (keys.CompareTo("L") == 0)
        {
            if(leftBtn.activeSelf)
            {
                OnLeft();
                StopCoroutine(warningImageRotation);
            }
            return;
        }
        else if (keys.CompareTo("R") == 0)
        {
            if(rightBtn.activeSelf)
            {
                StopCoroutine(warningImageRotation);
                OnRight();
            }
            return;
        }
    }

    public int Proc()
    {
        return m_nRet;
    }

    public void PackageCheck(bool start)
    {
        // Starting restarts the spinner coroutine. Stopping only clears the flag and lets the
        // coroutine end itself. The overlay is hidden directly only when no spinner coroutine was
        // ever started.
        bIsCheckRun = start;
        if (bIsCheckRun)
        {
            if(coLoadingProgess!=null)
                StopCoroutine(coLoadingProgess);
            coLoadingProgess = StartCoroutine(CoLoadingProgess());
        }
        else
        {
            if(coLoadingProgess == null)
                m_goBootPackageCheck.SetActive(false);
        }
    }

    private IEnumerator CoLoadingProgess()
    {
        m_goBootPackageCheck.SetActive(true);
        while (bIsCheckRun) {
            // The spin is a fixed 300 degrees per second, independent of frame rate.
            m_goLodingImage.transform.Rotate(0f, 0f, -300.0f * Time.deltaTime);
            yield return null;
        }
        m_goBootPackageCheck.SetActive(false);
    }

    private void OnLeft()
    {
        CancelInvoke();
        AudioPlayer.Instance.Play("Etc", "Next");
        // The pre-decrement passes the new index, and RunWarningPage writes the wrapped value back
        // to selectIndex.
        RunWarningPage(--selectIndex, regiOrSkip);
    }

    private void OnRight()
    {
        CancelInvoke();
        AudioPlayer.Instance.Play("Etc", "Next");
        RunWarningPage(++selectIndex, regiOrSkip);
    }

    private void OnAgree()
    {
        // Agreeing is one-shot; Proc stays 1 until the next StartShow resets it.
        if (isAgree)
            return;
        isAgree = true;
        CancelInvoke();
        AudioPlayer.Instance.Play("Etc", "Button");
        m_nRet = 1;
    }
}
