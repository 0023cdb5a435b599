/*
 * Drives the settings panel. StartA must run first, because it finds and centres the panel that
 * SetActive, GetActive and Close use. StartShow resets the proc value and the page, shows the
 * panel and passes control to GameSettingPage. Close and Save pass the config work on to
 * GameSettingPage and Config. The owner polls Proc for the value stored by SetProc, which is reset
 * to 0 on every show and every close.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LauncherUISettingPage : Singleton<LauncherUISettingPage>
{
    /// <summary>
    /// Values for SetProc, read back by LauncherMainScript's SETTING branch: 1 back to the command
    /// post, 3 sensor check, 11 product registration, 13 content (package) manager.
    /// </summary>
    public enum PROC
    {
        CONTENT_DISPLAY = 1,
        INCH = 3,
        PRODUCT_CHECK = 11,
        CONTENT_LIST = 13
    }

    private GameObject _objSettingPanel;
    private int m_nRet = 0;
    private GameObject[] _objSelects;

    public int _nPage { get; private set; } = 0;

    public void StartA()
    {
        _objSettingPanel = GameObject.Find("Setting Panel");
        _objSettingPanel.transform.localPosition = Vector3.zero;
        GameSettingPage.Instance.StartA();
    }

    public void ChangePage(int n)
    {
        _nPage = n;
    }

    public void SelectTitle(int page, bool select)
    {
    }

    public void SelectSaveButton(bool isOn)
    {
        _objSelects[2].SetActive(isOn);
    }

    /// <summary>
    /// Exclusive highlight: the three entries are cleared first, then only the chosen one is lit.
    /// The index is expected to be 0–2 so that UnselectButton can clear it again.
    /// </summary>
    public void SelectButton(int index)
    {
        UnselectButton();
        _objSelects[index].SetActive(true);
    }

    public string SelectColor = "BFFF55FF";

    public void StartShow()
    {
        m_nRet = 0;
        _nPage = 0;
        SetActive(true);
        GameSettingPage.Instance.StartShow();
    }

    /// <summary>
    /// When showing, records the state to return to: the given state, or the launcher's current
    /// state when e is left at NONE.
    /// </summary>
    public void SetActive(bool bIsActive, GAME_STATE e = GAME_STATE.NONE)
    {
        if (bIsActive)
        {
            GameSettingPage.Instance.CheckRegistration();
            if (e == GAME_STATE.NONE)
                LauncherUINoticePage.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
            else
                LauncherUINoticePage.Instance.SetLastState(e);
        }

        _objSettingPanel.SetActive(bIsActive);
    }
    public bool GetActive()
    {
        return _objSettingPanel.activeSelf;
    }

    public void Close() 
    {
        InputDisplay.Instance.Clear();
        GameSettingPage.Instance.Close();
        // Reapplies the effect volume from config, which is stored as a percentage and scaled to
        // 0–1; for example, 80 becomes 0.8.
        AudioPlayer.Instance.fEffectVolume = Config.Instance.GetValueInt("effectvolume") * 0.01f;
        SetActive(false);
        m_nRet = 0;
    }
    /// <summary>
    /// Game settings are written into config before Config.Save. Warning is reloaded after that
    /// write, and only then is its json passed on to NewMath.
    /// </summary>
    public void Save()
    {
        GameSettingPage.Instance.SaveGameConfig();
        Config.Instance.Save();
        Warning.Instance.Load();
        NewMath.Instance.SetMathConfig(Warning.Instance.m_json);
    }

    public void UnselectButton()
    {
        // Clears only the first three entries; entry 2 is the save-button highlight that
        // SelectSaveButton toggles.
        for (int i = 0; i < 3; i++)
        {
            _objSelects[i].SetActive(false) ;
        }
    }

    /// <summary>
    /// Stores one of the PROC values for the owner to read back through Proc.
    /// </summary>
    public void SetProc(int n)
    {
        m_nRet = n;
    }

    public int Proc()
    {
        return m_nRet;
    }
}
