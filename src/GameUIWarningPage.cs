/*
 * Shows a warning panel that cycles through its pages every two seconds until the player agrees or
 * goes home. StartA caches pages named Warning_0, Warning_1 and so on up to the child count, so
 * the names must run in order with no gaps. StartShow resets the result and starts the repeating
 * page switch. A click or key sets a result code for Proc, and Close stops the cycling and hides
 * the panel.
 */
using UnityEngine;

public class GameUIWarningPage : Singleton<GameUIWarningPage> {
    private GameObject m_goWarningPanel;
    private GameObject[] m_agoWarningObjects;
    private GameObject m_goWarningRootObject;
    private int m_nLoadingPageIndex;
    private int m_nRet;
    public void StartA() {
        m_goWarningPanel = GameObject.Find("WarningPanel");
        m_goWarningRootObject = m_goWarningPanel.transform.Find("WarningPages").gameObject;
        m_agoWarningObjects = new GameObject[m_goWarningRootObject.transform.childCount];
        for(int i = 0;i < m_goWarningRootObject.transform.childCount;i++)
        {
            // Pages are looked up by name, not by position, so child i must be named "Warning_" +
            // i or Find returns null.
            m_agoWarningObjects[i] = m_goWarningRootObject.transform.Find("Warning_" + i).gameObject;
        }
    }
    public void StartShow() {
        m_nRet = 0;
        m_goWarningPanel.SetActive(true);
        m_goWarningRootObject.SetActive(true);
        m_nLoadingPageIndex = 0;

        for (int i = 0; i < m_goWarningRootObject.transform.childCount; i++)
            m_agoWarningObjects[i].SetActive(false);
        m_agoWarningObjects[0].SetActive(true);

        // The first switch runs at once and then every 2 s; it keeps running until Close cancels
        // it.
        InvokeRepeating("RunWarningPage", 0, 2);
    }
    void RunWarningPage()
    {
        // With three pages the first call hides page 2 and shows 0, the next hides 0 and shows 1,
        // then hides 1 and shows 2, and the index wraps back to 0.
        int index = m_nLoadingPageIndex - 1;
        if (index < 0)
            index = m_goWarningRootObject.transform.childCount - 1;

        m_agoWarningObjects[index].SetActive(false);
        m_agoWarningObjects[m_nLoadingPageIndex].SetActive(true);
        m_nLoadingPageIndex++;
        if (m_nLoadingPageIndex > m_goWarningRootObject.transform.childCount - 1)
            m_nLoadingPageIndex = 0;
    }
    public void Close() {
        SingletonA<InputDisplay>.Instance.Clear();
        // CancelInvoke with no name stops every pending invoke on this component, including the
        // page cycle.
        CancelInvoke();
        m_goWarningRootObject.SetActive(false);
        m_goWarningPanel.SetActive(false);
    }

    public bool UIOnClick(float x,float y)
    {
        GameObject hitObject = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        // The hit test runs first, but a hidden panel ignores the click and shows no touch marker.
        if (!m_goWarningPanel.activeInHierarchy)
            return false;
        SingletonA<InputDisplay>.Instance.Display(x, y);
        if (hitObject == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }

        if (hitObject.name.Contains("Home"))
        {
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
        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goWarningPanel.activeInHierarchy)
            return;
        // S agrees and M goes home, the same codes that Agree and Home clicks give.
        if (keys.CompareTo("S") == 0)
        {
            m_nRet = 1;
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return;
        }
        if (keys.CompareTo("M") == 0)
        {
            m_nRet = 2;
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            return;
        }
    }

    public int Proc()
    {
        // 1 : Agree
        // 2 : Back
        // 0 : Normal
        return m_nRet;
    }
}
