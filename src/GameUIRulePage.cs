/*
 * Shows the rule panel and turns clicks or the S, M and LM keys into a result code (1 start, 2
 * home, 3 settings), which callers poll through Proc. StartA must run first, because it caches the
 * panel that every other method uses.
 */
using UnityEngine;

public class GameUIRulePage : Singleton<GameUIRulePage>
{
    GameObject m_goRulePanel;
    GameObject[] m_agoRuleObjects;

    GameObject m_goRuleRootObject;
    int m_nRulePageIndex;

    int m_nRet;

    public void StartA()
    {
        // GameObject.Find only finds active objects, so the panel must be active when this runs.
        // Close then hides it.
        m_goRulePanel = GameObject.Find("RulePanel");
        Close();
    }
    public void StartShow()
    {
        m_nRet = 0;
        m_goRulePanel.SetActive(true);
    }
    public void Close()
    {
        SingletonA<InputDisplay>.Instance.Clear();
        m_goRulePanel.SetActive(false);
    }

    public bool UIOnClick(float x, float y)
    {
        // The clicked object is looked up before the visibility check, but it is only used when
        // the panel is active.
        GameObject goClickedBtn = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        if (!m_goRulePanel.activeInHierarchy)
        {
            return false;
        }

        SingletonA<InputDisplay>.Instance.Display(x, y);

        if (goClickedBtn == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1", false);
            return false;
        }

        else if (goClickedBtn.name.Equals("Start"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            m_nRet = 1;
            return true;
        }
        else if (goClickedBtn.name.Contains("Home"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            m_nRet = 2;
            return true;
        }
        else if (goClickedBtn.name.Equals("SettingButton"))
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            m_nRet = 3;
            return true;
        }

        return false;
    }
    public void OnKeypadBegan(string keys)
    {
        if (!m_goRulePanel.activeInHierarchy)
        {
            return;
        }
        // The keys mirror the clicks: S is Start, M is Home and LM is settings.
        if (keys.CompareTo("S") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            m_nRet = 1;
        }
        else if (keys.CompareTo("M") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            m_nRet = 2;
        }
        else if (keys.CompareTo("LM") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            m_nRet = 3;
        }
    }
    public int Proc()
    {
        return m_nRet;
    }
}
