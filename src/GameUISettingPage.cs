/*
 * Controls the settings panel: the Game and Level title tabs, the highlight on the save button,
 * and a result code that callers read through Proc. It hands config loading, display and saving to
 * GameSettingPage and Setting. StartA must run before anything else, because it caches every panel
 * object by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUISettingPage : Singleton<GameUISettingPage>
{
    GameObject _objSettingPanel;
    int m_nRet;
    public int _nPage { get; private set; }

    GameObject _objSelectSaveBtn;
    Text _txtGame;
    Text _txtLevel;

    public void StartA()
    {
        // GameObject.Find only finds active objects, so this panel must be active when StartA
        // runs.
        _objSettingPanel = GameObject.Find("Setting Panel");
        _objSelectSaveBtn = _objSettingPanel.transform.Find("SaveBtn/Save Select Image").gameObject;
        _txtGame = _objSettingPanel.transform.Find("Game Title Text").GetComponent<Text>();
        _txtLevel = _objSettingPanel.transform.Find("Level Title Text").GetComponent<Text>();

        Singleton<GameSettingPage>.Instance.StartA();
        _objSelectSaveBtn.SetActive(false);
    }

    public void ChangePage(int n)
    {
        // The chosen tab is white and the other is grey. Page 0 is Game, and any other value is
        // Level.
        if (n == 0)
        {
            _txtGame.color = Color.white;
            _txtLevel.color = Color.grey;
        }
        else
        {
            _txtLevel.color = Color.white;
            _txtGame.color = Color.grey;
        }
        _nPage = n;
    }

    public void SelectTitle(int page, bool select)
    {
        if (page == 0)
        {
            if (select)
            {
                // A selected title gets a fixed hex color, and an unselected one returns to white.
                _txtGame.color = GameDataUtil.HexToColor("175F04FF");
            }
            else
            {
                _txtGame.color = Color.white;
            }
        }
        else
        {
            if (select)
            {
                _txtLevel.color = GameDataUtil.HexToColor("175F04FF");
            }
            else
            {
                _txtLevel.color = Color.white;
            }
        }
    }

    public void SelectSaveButton(bool isOn)
    {
        _objSelectSaveBtn.SetActive(isOn);
    }

    public void StartShow()
    {
        m_nRet = 0;
        // Opening the panel resets both the result code and the page to 0 before showing the game
        // settings.
        _nPage = 0;
        
        SetActive(true);
        Singleton<GameSettingPage>.Instance.StartShow();
    }

    public void SetActive(bool bIsActive)
    {
        _objSettingPanel.SetActive(bIsActive);
    }
    public bool GetActive()
    {
        return _objSettingPanel.activeSelf;
    }
    public void Close()
    {
        _objSelectSaveBtn.SetActive(false);
        Singleton<GameSettingPage>.Instance.Close();
        SetActive(false);
    }

    public void Save()
    {
        // Writes the game config first, then the general settings, then sets code 1 so that
        // callers can see the save happened.
        Singleton<GameSettingPage>.Instance.SaveGameConfig();
        SingletonA<Setting>.Instance.Save();
        m_nRet = 1;
    }

    public void SetProc(int n)
    {
        // Lets other code set the result code directly, for example to signal leaving the panel.
        m_nRet = n;
    }

    public int Proc()
    {
        return m_nRet;
    }
}
