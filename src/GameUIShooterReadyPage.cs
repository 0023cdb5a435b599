/*
 * Runs the ready screen shown before shooting, with a two-button or a three-button bar that can be
 * driven by touch or by the S, L and R keys. StartA must run first to cache the panel, both button
 * bars and the version label. StartShow builds the list of highlight images for the active bar and
 * selects index 1, L and R move the highlight with wrap-around, and S or a click stores a result
 * code that callers poll through Proc. While the panel is shown an MHTime count runs, and it is
 * stopped when the panel closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUIShooterReadyPage : Singleton<GameUIShooterReadyPage> {
    private GameObject m_goShooterReadyPanel;
    private GameObject m_goTwoBtn;
    private GameObject m_goThreeBtn;
    private Text verText;
    private int m_nRet;
    /// <summary>
    /// Chooses between the two-button and the three-button bar; Close sets it to true, so every
    /// show after the first close uses three buttons.
    /// </summary>
    public bool bIsThree;
    /// <summary>
    /// Index into m_goSelectImages of the highlighted button; it stays within 0..1 for two buttons
    /// and 0..2 for three.
    /// </summary>
    private int nSelectIndex;
    /// <summary>
    /// Highlight images, one per button, each being the first child of that button.
    /// </summary>
    private GameObject[] m_goSelectImages;
    public void StartA() {
        m_goShooterReadyPanel = GameObject.Find("ShooterPanel");
        m_goTwoBtn = m_goShooterReadyPanel.transform.Find("TwoBtn").gameObject;
        m_goThreeBtn = m_goShooterReadyPanel.transform.Find("ThreeBtn").gameObject;
        verText = GameObject.Find("Ver Text").GetComponent<Text>();
        verText.text = string.Format("VER : {0}", Application.version);
        m_nRet = 0;
        bIsThree = false;
    }
    public void SetActive(bool bIsActive) {
        // Showing starts the MHTime count and hiding stops it, so the timer runs only while the
        // panel is open.
        if(bIsActive)
            Singleton<MHTime>.Instance.CountSet(0,0,5,0);
        else
            Singleton<MHTime>.Instance.StopCount();
        m_goShooterReadyPanel.SetActive(bIsActive);
    }
    public void StartShow() {
        SingletonA<InputDisplay>.Instance.Clear();
        // The result is cleared on each show; until then Proc keeps returning the last choice.
        m_nRet = 0;
        nSelectIndex = 1;
        SetActive(true);
        if(!bIsThree) {
            m_goTwoBtn.SetActive(true);
            m_goThreeBtn.SetActive(false);
            SetGameObjectSelectImage(2);
        }
        else {
            m_goThreeBtn.SetActive(true);
            m_goTwoBtn.SetActive(false);
            // The three-button list is rebuilt only while the cached list still holds the
            // two-button images.
            if(m_goSelectImages.Length <= 2) {
                m_goSelectImages = null;
                SetGameObjectSelectImage(3);
            }
        }
        // Every highlight is hidden first so only the middle entry, index 1, is lit.
        AllUnSelectImage();
        m_goSelectImages[nSelectIndex].SetActive(true);
    }
    void AllUnSelectImage() {
        for (int i = 0; i < m_goSelectImages.Length; i++) {
            m_goSelectImages[i].SetActive(false);
        }
    }
    /// <summary>
    /// Child i of the chosen bar supplies highlight i; any count other than 2 or 3 leaves the array
    /// as it was.
    /// </summary>
    void SetGameObjectSelectImage(int count) {
        if(count == 2) {
            m_goSelectImages = new GameObject[count];
            for(int i = 0;i < count;i++) {
                m_goSelectImages[i] = m_goTwoBtn.transform.GetChild(i).GetChild(0).gameObject;
            }
        }
        else if (count == 3) {
            m_goSelectImages = new GameObject[count];
            for (int i = 0; i < count; i++) {
                m_goSelectImages[i] = m_goThreeBtn.transform.GetChild(i).GetChild(0).gameObject;
            }
        }
    }
    public void Close() {
        SingletonA<InputDisplay>.Instance.Clear();
        if (m_goSelectImages != null) {
            AllUnSelectImage();
            // Once highlights exist, closing switches the page to three-button mode for later
            // shows.
            if(!bIsThree)
                bIsThree = true;
        }
        SetActive(false);
    }
    public bool GetActive() {
        return m_goShooterReadyPanel.activeSelf;
    }
    public bool UIOnClick(float x,float y,bool show)
    {
        // The hit test runs before the active check, but its result is used only while the panel
        // is visible.
        GameObject hitObject = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        
        if (!m_goShooterReadyPanel.activeInHierarchy)
            return false;
        // show only controls the touch marker; the click is handled either way.
        if (show)
            SingletonA<InputDisplay>.Instance.Display(x, y);
        if(hitObject == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }

        // Names are checked in the order Back, Agree, Home, so a name containing both Back and
        // Home counts as Back. Back gives 3 with three buttons and 2 with two, while Home always
        // gives 2.
        if (hitObject.name.Contains("Back"))
        {
            if (bIsThree)
                m_nRet = 3;
            else
                m_nRet = 2;
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return true;
        }
        if (hitObject.name.Contains("Agree"))
        {
            m_nRet = 1;
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return true;
        }
        if (hitObject.name.Contains("Home"))
        {
            m_nRet = 2;
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return true;
        }
        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goShooterReadyPanel.activeInHierarchy)
            return;
        // S confirms the highlighted button. With three buttons index 0, 1, 2 maps to 3, 1, 2;
        // with two buttons index 0, 1 maps to 2, 1, matching the codes set by clicks.
        if (keys.CompareTo("S") == 0)
        {
            if (bIsThree)
            {
                if (nSelectIndex == 0)
                    m_nRet = 3;
                else if (nSelectIndex == 1)
                    m_nRet = 1;
                else if (nSelectIndex == 2)
                    m_nRet = 2;
            }
            else
            {
                if (nSelectIndex == 0)
                    m_nRet = 2;
                else if (nSelectIndex == 1)
                    m_nRet = 1;
            }
            
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return;
        }
        if (keys.CompareTo("L") == 0) // left
        {
            SelectButton(false);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
            return;
        }

        if (keys.CompareTo("R") == 0) // right
        {
            SelectButton(true);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move", false);
            return;
        }
    }

    void SelectButton(bool up)
    {
        AllUnSelectImage();

        if (up)
        {
            // Moving right wraps past the end: with three buttons 2 becomes 3, which resets to 0.
            nSelectIndex = nSelectIndex + 1;

            if (bIsThree)
            {
                if (nSelectIndex > 2)
                    nSelectIndex = 0;
            }
            else
            {
                if (nSelectIndex > 1)
                    nSelectIndex = 0;
            }
            
        }
        else
        {
            // Moving left wraps below zero: with three buttons 0 becomes -1, which resets to 2,
            // and with two buttons it resets to 1.
            nSelectIndex = nSelectIndex - 1;

            if (bIsThree)
            {
                if (nSelectIndex < 0)
                    nSelectIndex = 2;
            }
            else
            {
                if (nSelectIndex < 0)
                    nSelectIndex = 1;
            }
        }

        m_goSelectImages[nSelectIndex].SetActive(true);
    }

    /// <summary>
    /// Besides the codes listed below, 3 comes from Back in three-button mode.
    /// </summary>
    public int Proc()
    {
        // 1 : Agree
        // 2 : Back
        // 0 : Normal
        return m_nRet;
    }
}
