/*
 * Runs a sensor test screen with three pages: a start page, a shooting page that records five
 * shots, and an end page that reports which of four sensors never fired. Input arrives three ways:
 * UIOnClick for pointer clicks, OnKeypadBegan for keypad strings, and SetSensorChecker, which
 * StartSetting registers as the serial interface's callback. gameState picks the visible page and
 * which input counts, while arcadeState holds the keypad focus and decides what "S" selects.
 * Leaving through Back or CP sets m_nRet to 1 for Proc, passes 0 or 1 to
 * LauncherUISettingPage.SetProc and hides the object; the "SM" key does the same but skips
 * SetProc.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class LauncherUISensorPage : Singleton<LauncherUISensorPage>
{
    /// <summary>
    /// START shows the start page, SHOOTING is the only state in which shots are recorded, and END
    /// shows the results with retry.
    /// </summary>
    private enum GAMESTATE
    {
        GAMESTATE_START,
        GAMESTATE_SHOOTING,
        GAMESTATE_END
    }

    /// <summary>
    /// Each value is also an index into focusImage, 0 to 5 in declared order, so focusImage must
    /// list its highlights in this order. The first three belong to the start page, the last three
    /// to the end page.
    /// </summary>
    private enum ARCADE
    {
        ARCADE_STARTPAGEBACK,
        ARCADE_START,
        ARCADE_STARTCP,
        ARCADE_ENDBACK,
        ARCADE_RETRY,
        ARCADE_FINISHCP
    }

    private GAMESTATE gameState;
    private ARCADE arcadeState;
    [SerializeField] private GameObject startPage;
    [SerializeField] private GameObject shootingPage;
    [SerializeField] private GameObject shotEndPage;
    [SerializeField] private Image[] shotImages;
    [SerializeField] private Text shotCountText;
    [SerializeField] private Text shootSemicolonText;
    [SerializeField] private Text shotResult;
    [SerializeField] private GameObject resultPage;
    [SerializeField] private GameObject[] resultEffectImages;
    [SerializeField] private Image[] resultNumber;
    [SerializeField] private Text resultText;
    [SerializeField] private GameObject[] focusImage;

    /// <summary>
    /// hitColor marks shot slots already used; defaultColor, white at a quarter alpha, marks empty
    /// ones.
    /// </summary>
    private Color hitColor = new Color(1f, 1f, 0f, 1f);
    private Color missColor = Color.red;
    private Color defaultColor = new Color(1f, 1f, 1f, 0.25f);
    /// <summary>
    /// Green for a sensor seen in at least one shot; missColor colors the numbers of sensors never
    /// seen.
    /// </summary>
    private Color resultImageHitColor = new Color(0f, 0.8f, 0f, 1f);
    private int hitCount;
    /// <summary>
    /// Holds one four-digit binary string per shot, bit 0 last; every reset replaces it with a new
    /// list.
    /// </summary>
    private List<string> listHitResult = new List<string>();
    /// <summary>
    /// Read through Proc: 0 while the page is in use, 1 once it has been left.
    /// </summary>
    private int m_nRet = 0;

    /// <summary>
    /// Moves the root and the three pages to the world origin, builds the start state, then hides
    /// the object until StartShow.
    /// </summary>
    public void StartA()
    {
        gameState = GAMESTATE.GAMESTATE_START;
        gameObject.transform.position = Vector3.zero;
        startPage.transform.position = Vector3.zero;
        shootingPage.transform.position = Vector3.zero;
        shotEndPage.transform.position = Vector3.zero;
        StartSetting();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// PageChange runs with the current gameState, so in START it also puts the focus on Start.
    /// Once registered here, sensor reports reach SetSensorChecker at any time, but it drops them
    /// outside SHOOTING.
    /// </summary>
    private void StartSetting()
    {
        PageChange();
        startPage.SetActive(true);
        shootingPage.SetActive(false);
        shotEndPage.SetActive(false);
        for (int i = 0; i < shotImages.Length; i++)
        {
            shotImages[i].color = defaultColor;
        }
        shotCountText.gameObject.SetActive(false);
        shotResult.gameObject.SetActive(false);
        shootSemicolonText.gameObject.SetActive(false);
        hitCount = 0;
        listHitResult = new List<string>();
        m_nRet = 0;
        Singleton<MHSerialInterface>.Instance.SetCallbackErrorCode(SetSensorChecker);
       
        SingletonA<InputDisplay>.Instance.Clear();
    }

    /// <summary>
    /// Does the same slot and counter reset as StartSetting but opens the shooting page directly,
    /// without PageChange or re-registering the callback; each caller sets gameState to SHOOTING
    /// afterwards.
    /// </summary>
    private void RestartSensorCheck()
    {
        startPage.SetActive(false);
        shootingPage.SetActive(true);
        shotEndPage.SetActive(false);
        for (int i = 0; i < shotImages.Length; i++)
        {
            shotImages[i].color = defaultColor;
        }
        shotCountText.gameObject.SetActive(false);
        shotResult.gameObject.SetActive(false);
        shootSemicolonText.gameObject.SetActive(false);
        hitCount = 0;
        listHitResult = new List<string>();
        m_nRet = 0;
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        SingletonA<InputDisplay>.Instance.Clear();
    }

    public void Close()
    {

    }

    /// <summary>
    /// Back, CP and "SM" all set gameState to START before hiding, so after those exits the reset
    /// here opens on the start page.
    /// </summary>
    public void StartShow()
    {
        this.gameObject.SetActive(true);
        StartSetting();
    }

    /// <summary>
    /// Returns true only when a "Back" object was clicked. Names are matched by substring in a
    /// fixed order, so a name holding both "Back" and "Start" acts as Back. The touch marker is
    /// drawn on every page except the end page.
    /// </summary>
    public bool UIOnClick(float x, float y)
    {
        GameObject go = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);
        if (GAMESTATE.GAMESTATE_END != gameState)
            SingletonA<InputDisplay>.Instance.Display(x, y);
        if (null != go)
        {
            if (go.name.Contains("Back"))
            {
                SensorCheckEnd();
                return true;
            }
            else if (go.name.Contains("Start"))
            {
                SensorCheckStart();
            }
            else if (go.name.Contains("TryAgain") && gameState == GAMESTATE.GAMESTATE_END)
            {
                RestartSensorCheck();
                gameState = GAMESTATE.GAMESTATE_SHOOTING;
            }
            else if (go.name.Contains("CP"))
            {
                ClickCP();
            }
        }
        else
        {
            // A click that hits no object while shooting counts as a shot from all four sensors:
            // mask 15 becomes "1111".
            if (hitCount != 5 && gameState == GAMESTATE.GAMESTATE_SHOOTING)
                SetSensorChecker(15);
        }
        return false;
    }

    /// <summary>
    /// gameState is set before PageChange so that PageChange picks the shooting page; arcadeState
    /// is left as it was.
    /// </summary>
    private void SensorCheckStart()
    {
        gameState = GAMESTATE.GAMESTATE_SHOOTING;
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        PageChange();
        SingletonA<InputDisplay>.Instance.Clear();
        startPage.SetActive(false);
        shootingPage.SetActive(true);
        shotEndPage.SetActive(false);
    }

    /// <summary>
    /// Back exit: differs from ClickCP only in passing 0 to SetProc.
    /// </summary>
    private void SensorCheckEnd()
    {
        m_nRet = 1;
        Singleton<LauncherUISettingPage>.Instance.SetProc(0);
        gameState = GAMESTATE.GAMESTATE_START;
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        SingletonA<InputDisplay>.Instance.Clear();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// START and END also move the focus to that page's first highlight (Start, or the end page's
    /// Back); SHOOTING leaves the focus alone.
    /// </summary>
    private void PageChange()
    {
        switch (gameState)
        {
            case GAMESTATE.GAMESTATE_START:
                arcadeState = ARCADE.ARCADE_START;
                FocusEvent();

                startPage.SetActive(true);
                shootingPage.SetActive(false);
                shotEndPage.SetActive(false);
                break;
            case GAMESTATE.GAMESTATE_SHOOTING:
                startPage.SetActive(false);
                shootingPage.SetActive(true);
                shotEndPage.SetActive(false);
                break;
            case GAMESTATE.GAMESTATE_END:
                arcadeState = ARCADE.ARCADE_ENDBACK;
                SingletonA<InputDisplay>.Instance.Clear();
                FocusEvent();

                startPage.SetActive(false);
                shootingPage.SetActive(false);
                shotEndPage.SetActive(true);
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// "SM" must match exactly; the other keys are found by substring and tested as L, then R, then
    /// S, so a string holding both L and R only moves left.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (keys.CompareTo("SM") == 0)
        {
            m_nRet = 1;
            arcadeState = ARCADE.ARCADE_START;
            gameState = GAMESTATE.GAMESTATE_START;
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
            gameObject.SetActive(false);
            SingletonA<InputDisplay>.Instance.Clear();
            return;
        }
        if (keys.Contains("L"))
        {
            // L cycles the start page as Start, Back, CP, Start and the end page as Back, CP,
            // Retry, Back. While shooting nothing changes, but FocusEvent still runs.
            switch (gameState)
            {
                case GAMESTATE.GAMESTATE_START:
                    switch (arcadeState)
                    {
                        case ARCADE.ARCADE_STARTPAGEBACK:
                            arcadeState = ARCADE.ARCADE_STARTCP;
                            break;
                        case ARCADE.ARCADE_START:
                            arcadeState = ARCADE.ARCADE_STARTPAGEBACK;
                            break;
                        case ARCADE.ARCADE_STARTCP:
                            arcadeState = ARCADE.ARCADE_START;
                            break;
                    }
                    break;
                case GAMESTATE.GAMESTATE_END:
                    switch (arcadeState)
                    {
                        case ARCADE.ARCADE_ENDBACK:
                            arcadeState = ARCADE.ARCADE_FINISHCP;
                            break;
                        case ARCADE.ARCADE_RETRY:
                            arcadeState = ARCADE.ARCADE_ENDBACK;
                            break;
                        case ARCADE.ARCADE_FINISHCP:
                            arcadeState = ARCADE.ARCADE_RETRY;
                            break;

                    }
                    break;
            }

            FocusEvent();
            return;
        }
        if (keys.Contains("R"))
        {
            // R walks the same rings the other way: Back, Start, CP, Back on the start page and
            // Back, Retry, CP, Back on the end page.
            switch (gameState)
            {
                case GAMESTATE.GAMESTATE_START:
                    switch (arcadeState)
                    {
                        case ARCADE.ARCADE_STARTPAGEBACK:
                            arcadeState = ARCADE.ARCADE_START;
                            break;
                        case ARCADE.ARCADE_START:
                            arcadeState = ARCADE.ARCADE_STARTCP;
                            break;
                        case ARCADE.ARCADE_STARTCP:
                            arcadeState = ARCADE.ARCADE_STARTPAGEBACK;
                            break;
                    }
                    break;
                case GAMESTATE.GAMESTATE_END:
                    switch (arcadeState)
                    {
                        case ARCADE.ARCADE_ENDBACK:
                            arcadeState = ARCADE.ARCADE_RETRY;
                            break;
                        case ARCADE.ARCADE_RETRY:
                            arcadeState = ARCADE.ARCADE_FINISHCP;
                            break;
                        case ARCADE.ARCADE_FINISHCP:
                            arcadeState = ARCADE.ARCADE_ENDBACK;
                            break;
                            
                    }
                    break;
            }

            FocusEvent();
            return;
        }
        if (keys.Contains("S"))
        {
            // While shooting, "S" does nothing, so the keypad cannot start, leave or retry
            // mid-test.
            if (gameState != GAMESTATE.GAMESTATE_SHOOTING)
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
                SelectEvent();
            }
        }
    }

    /// <summary>
    /// Hides every highlight and shows the one at arcadeState's index, so focusImage needs at least
    /// six entries.
    /// </summary>
    private void FocusEvent()
    {
        for (int i = 0; i < focusImage.Length; i++)
        {
            focusImage[i].SetActive(false);
        }
        focusImage[(int)arcadeState].SetActive(true);
    }

    /// <summary>
    /// Runs the same action a click on the focused button would; retry sets SHOOTING after the
    /// reset, as UIOnClick does.
    /// </summary>
    private void SelectEvent()
    {
        switch (arcadeState)
        {
            case ARCADE.ARCADE_STARTPAGEBACK:
                SensorCheckEnd();
                break;
            case ARCADE.ARCADE_START:
                SensorCheckStart();
                break;
            case ARCADE.ARCADE_ENDBACK:
                SensorCheckEnd();
                break;
            case ARCADE.ARCADE_RETRY:
                RestartSensorCheck();
                gameState = GAMESTATE.GAMESTATE_SHOOTING;
                break;
            case ARCADE.ARCADE_STARTCP:
            case ARCADE.ARCADE_FINISHCP:
                ClickCP();
                break;
        }
    }

    /// <summary>
    /// Returns m_nRet: 0 while the test page is in use, 1 after it is left.
    /// </summary>
    public int Proc()
    {
        return m_nRet;
    }

    /// <summary>
    /// sensorMask is a bit mask of the sensors that reported this shot. It is turned into a
    /// zero-padded binary string whose last character is bit 0. Examples: sensorMask = 5 gives
    /// "101", then 101, then "0101"; sensorMask = 15 gives "1111".
    /// </summary>
    public void SetSensorChecker(int sensorMask)
    {
        if (gameState != GAMESTATE.GAMESTATE_SHOOTING)
            return;

        string bin = "";

        // The loop ends only through the sensorMask <= 0 break, after one pass per binary digit.
        while (true)
        {
            if (sensorMask <= 0)
                break;

            bin = (sensorMask % 2) + bin;
            sensorMask = sensorMask / 2;
        }

        // The "0" prefix keeps int.Parse from getting an empty string: a mask of 0 or less gives
        // "0000", a shot that sets no sensor.
        string hitResult = string.Format("{0:D4}", int.Parse("0" + bin));
        listHitResult.Add(hitResult);
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Hit", false);

        // The shot labels stay hidden after a reset until the first recorded shot.
        if (!shotCountText.gameObject.activeSelf || !shotResult.gameObject.activeSelf)
        {
            shotCountText.gameObject.SetActive(true);
            shotResult.gameObject.SetActive(true);
            shootSemicolonText.gameObject.SetActive(true);
        }

        // Shots 1 to 3 get st, nd and rd; shots 4 and 5 both take the th branch.
        if (hitCount == 0)
        {
            shotCountText.text = string.Format("{0}st shot", hitCount + 1);
        }
        else if (hitCount == 1)
        {
            shotCountText.text = string.Format("{0}nd shot", hitCount + 1);
        }
        else
        {
            shotCountText.text = string.Format(hitCount == 2 ? "{0}rd shot" : "{0}th shot", hitCount + 1);
        }

        // hitCount before the increment is the slot index, 0 to 4, so shotImages needs at least
        // five images.
        shotImages[hitCount].color = hitColor;
        shotResult.text = "Hit";
        hitCount++;
        // After the fifth shot, a sensor passes if its bit was set in any of the five shots.
        if (hitCount == 5)
        {
            resultPage.SetActive(true);
            resultPage.transform.position = Vector2.zero;
            resultText.text = "";
            List<bool> boolList = new List<bool>();
            bool sen1Check = false;
            bool sen2Check = false;
            bool sen3Check = false;
            bool sen4Check = false;

            // Character 3 of each string is bit 0 and character 0 is bit 3. With "SB" on, No. 1 to
            // No. 4 read bits 2, 3, 0 and 1; otherwise they read bits 0 to 3.
            if (SingletonA<Config>.Instance.GetValueBool("SB"))
            {
                foreach (string str in listHitResult)
                {
                    if (str[1] == '1')
                        sen1Check = true;
                    if (str[0] == '1')
                        sen2Check = true;
                    if (str[3] == '1')
                        sen3Check = true;
                    if (str[2] == '1')
                        sen4Check = true;
                }
            }
            else
            {
                foreach (string str in listHitResult)
                {
                    if (str[3] == '1')
                        sen1Check = true;
                    if (str[2] == '1')
                        sen2Check = true;
                    if (str[1] == '1')
                        sen3Check = true;
                    if (str[0] == '1')
                        sen4Check = true;
                }
            }

            boolList.Add(sen1Check);
            boolList.Add(sen2Check);
            boolList.Add(sen3Check);
            boolList.Add(sen4Check);

            // Index i stands for sensor No. i+1, so resultEffectImages and resultNumber each need
            // four entries.
            for (int i = 0; i < boolList.Count; i++)
            {
                if (false == boolList[i])
                {
                    resultEffectImages[i].SetActive(false);
                    resultNumber[i].color = missColor;
                }
                else
                {
                    resultEffectImages[i].SetActive(true);
                    resultNumber[i].color = resultImageHitColor;
                }
            }
            // Example: masks 1, 2, 4, 1, 2 never set bit 3. Without "SB" only No. 4 misses, giving
            // "No. 4 SENSOR ERROR"; with "SB" No. 2 misses, giving "No. 2, SENSOR ERROR".
            StringBuilder stringBuilder = new StringBuilder();
            if (!sen1Check)
            {
                stringBuilder.Append("No. 1, ");
            }
            if (!sen2Check)
            {
                stringBuilder.Append("No. 2, ");
            }
            if (!sen3Check)
            {
                stringBuilder.Append("No. 3, ");
            }
            if (!sen4Check)
            {
                stringBuilder.Append("No. 4 ");
            }

            if (stringBuilder.Length > 0)
                resultText.text = stringBuilder.ToString() + "SENSOR ERROR";
            else
                resultText.text = "SENSOR PASS";

            // Moving to END shows the end page with focus on Back, and the guard at the top then
            // drops any later sensor reports.
            gameState = GAMESTATE.GAMESTATE_END;
            PageChange();
        }
    }

    /// <summary>
    /// CP exit: the same steps as SensorCheckEnd but passes 1 to SetProc.
    /// </summary>
    private void ClickCP()
    {
        m_nRet = 1;
        Singleton<LauncherUISettingPage>.Instance.SetProc(1);
        gameState = GAMESTATE.GAMESTATE_START;
        SingletonA<AudioPlayer>.Instance.Play("Etc", "Button", false);
        SingletonA<InputDisplay>.Instance.Clear();
        gameObject.SetActive(false);
    }
}
