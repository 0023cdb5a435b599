/*
 * Runs the boot screen. StartA caches its objects, picks the title sprite by the configured type
 * and starts a loop that shows a sensor error popup whenever bIsCheckTempError is set. StartShow
 * plays the opening music and starts LoopTransformImage, which fills a line image over about 14
 * seconds. It then runs a network check and LauncherUIProductPage's ID check, and sets the result
 * read by Proc to 3 or 1. Close stops the music, hides the panel and unregisters the serial JSON
 * callback that SetCallbackJsonData installs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Net.Json;

public class LauncherUIBootPage : Singleton<LauncherUIBootPage>
{
    GameObject m_goBootPanel;
    Text verText;
    Transform m_transQuadrangle;
    Image image;
    Image imageLine;
    Sprite[] sprites;

    int m_nRet;

    public bool bIsInternet
    {
        get;
        private set;
    }

    /// <summary>
    /// Set from outside to request the error popup; CoTempError clears it after showing.
    /// </summary>
    public bool bIsCheckTempError = false;
    GameObject m_goMessagePanel;
    Text m_messageText;
    Image SensorErrorImage;


    GameObject m_AvailableText;


    /// <summary>
    /// Polls every frame for the life of this behaviour, and a request shows the popup for 2.5
    /// seconds. A request made while the popup is shown is cleared with it rather than shown again.
    /// </summary>
    IEnumerator CoTempError()
    {
        yield return null;

        while (true)
        {
            yield return null;

            if (bIsCheckTempError)
            {
                m_goMessagePanel.SetActive(true);
                SensorErrorImage.gameObject.SetActive(true);

                yield return new WaitForSeconds(2.5f);

                m_goMessagePanel.SetActive(false);
                SensorErrorImage.gameObject.SetActive(false);

                bIsCheckTempError = false;
            }
        }
    }


    public void StartA()
    {
        // 게임 오브젝트
        m_goBootPanel = GameObject.Find("BootPanel");
        m_goBootPanel.transform.localPosition = Vector3.zero;

        // 버전 텍스트
        verText = GameObject.Find("Ver Text").GetComponent<Text>();

        m_transQuadrangle = m_goBootPanel.transform.Find("Quadrangle Image").transform;

        // 인치 타입 이미지
        image = m_goBootPanel.transform.Find("Inch Image").GetComponent<Image>();
        // 선 이미지
        imageLine = m_goBootPanel.transform.Find("Line Image").GetComponent<Image>();

        // 스프라이트 불러오기
        sprites = new Sprite[6];

        sprites[0] = Resources.Load<Sprite>("Image/Opening/Opening_Title_32");
        sprites[1] = Resources.Load<Sprite>("Image/Opening/Opening_Title_50");
        sprites[2] = Resources.Load<Sprite>("Image/Opening/Opening_Title_20");
        sprites[3] = Resources.Load<Sprite>("Image/Opening/Opening_Title_24");
        sprites[4] = Resources.Load<Sprite>("Image/Opening/Opening_Title_27");
        sprites[5] = Resources.Load<Sprite>("Image/Opening/Opening_Title_32");

        // The configured type indexes the sprite array, so it must be 0 to 5.
        image.sprite = sprites[Config.Instance.GetValueInt("type")];
        imageLine.fillAmount = 0.0f;

        m_goMessagePanel = GameObject.Find("Popup Message Panel");
        SensorErrorImage = m_goMessagePanel.GetComponent<Image>();

        m_AvailableText = GameObject.Find("Available Text");

        AvailableSetActive(false);

        // Started once here; calling StartA again would start a second loop.
        StartCoroutine(CoTempError());
    }

    public void SetVerText()
    {
        // Uses only the first three characters of the version string, so the version must be at
        // least three characters long.
        verText.text = string.Format("VER : {0:0.00}", Application.version.Substring(0, 3));
    }

    public void StartShow()
    {
        m_nRet = 0;

        SetActive(true);

        verText.text = string.Format("VER : {0:0.00}", Application.version);

        AudioPlayer.Instance.SetBGMVolume(Config.Instance.GetValueInt("bgmvolume") * 0.01f);
        AudioPlayer.Instance.Play("BGM", "Opening_BGM");

        StartCoroutine(LoopTransformImage());

        verText.gameObject.SetActive(true);
    }

    public void SetActive(bool bIsActive)
    {
        m_goBootPanel.SetActive(bIsActive);
    }

    public void Close()
    {
        AudioPlayer.Instance.Stop("BGM", "Opening_BGM");
        AudioPlayer.Instance.SetBGMVolume(Config.Instance.GetValueInt("bgmvolume") * 0.01f);
        InputDisplay.Instance.Clear();
        SetActive(false);

        VerSetActive(false);

        MHSerialInterface.Instance.SetCallbackJsonData(null);
    }
    public void VerSetActive(bool active)
    {
        verText.gameObject.SetActive(active);
    }

    public void AvailableSetActive(bool active)
    {
        m_AvailableText.SetActive(active);
    }

    /// <summary>
    /// The line fills at 0.08 per second, so it reaches full after 12.5 seconds, before the 14.2
    /// second wait ends. It is then set to exactly 1 to drop any overshoot.
    /// </summary>
    IEnumerator LoopTransformImage()
    {
        float fRemainTime = 14.2f;
        while (fRemainTime > 0)
        {
            fRemainTime -= Time.deltaTime;

            if (imageLine.fillAmount < 1.0f)
            {
                imageLine.fillAmount += (Time.deltaTime * 0.08f);
            }

            yield return null;
        }

        imageLine.fillAmount = 1f;

        // 인터넷 체크
        yield return StartCoroutine(LauncherUIBootPage.Instance.CoNetCheck());

        // ID 체크
        yield return StartCoroutine(LauncherUIProductPage.Instance.IDCheck());

        // Both checks finish before the result is set, so Proc stays 0 until then. Online with the
        // default key flag set gives 3, and every other case gives 1.
        if (bIsInternet)
        {
            if (MHSerialInterface.Instance.isDefaultKeyCheck)
                m_nRet = 3; // 임시 키
            else
                m_nRet = 1; // 동기화 화면
        }
        else
        {
            m_nRet = 1;
        }
    }

    public bool UIOnClick(float x, float y)
    {
        // Only shows the touch marker and never consumes a click.
        GameObject clickobj = MHGameObjectManager.GetClickedObject2D(new Vector2(x, y), Camera.main);

        if (!m_goBootPanel.activeInHierarchy)
            return false;


        InputDisplay.Instance.Display(x, y);

        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goBootPanel.activeInHierarchy)
            return;
    }

    public int Proc()
    {
        return m_nRet;
    }


    // 부트 인터넷 체크
    IEnumerator BootNetworkCheck()
    {
        string uri = string.Format("{0}/smt/core/SMT.Netcheck.php", Singleton<PackageManager>.Instance.GetBaseAddress());

        using (UnityWebRequest uwr = UnityWebRequest.Get(uri))
        {
            // Allows the request 3 seconds. Any network or HTTP error means offline, and any other
            // reply counts as online whatever its body.
            uwr.timeout = 3;
            yield return uwr.SendWebRequest();

            if (uwr.isNetworkError || uwr.isHttpError)
            {
                bIsInternet = false;
                uwr.Dispose();
                yield break;
            }

            bIsInternet = true;

            uwr.Dispose();
        }
    }


    //부트 아이콘 체크
    public void IconCheck()
    {
        // Calls PackageManager only when the last network check found no internet.
        if (!bIsInternet)
            Singleton<PackageManager>.Instance.GetATSIconFolder();
    }



    /// <summary>
    /// Lets other classes wait for the boot network check; bIsInternet holds the answer when it
    /// finishes.
    /// </summary>
    internal IEnumerator CoNetCheck()
    {
        yield return StartCoroutine(BootNetworkCheck());
    }


    public void SetCallbackJsonData()
    {
        // Close clears this callback again by passing null.
        Singleton<MHSerialInterface>.Instance.SetCallbackJsonData(new MHSerialInterface.OnCallbackJson(SetJsonData));
    }

    void SetJsonData(JsonObject jsonObject)
    {
        // Reads only the first entry, so the collection must hold at least one. When that entry is
        // named KEY, its value goes to Warning as text.
        JsonObjectCollection jsonCollection = jsonObject as JsonObjectCollection;

        if (jsonCollection[0].Name.Equals("KEY"))
        {
            var key = jsonCollection[0].GetValue().ToString();

            Warning.Instance.CheckSensorData(key);
        }
    }

    public void CheckSensorType()
    {
        UnityEngine.Debug.LogError(MHSerialMsgSensor.nDevVer);

        // Sensor versions below 424 get the key through a coroutine, and later versions through a
        // direct call.
        if (MHSerialMsgSensor.nDevVer < 424)
        {
            StartCoroutine(LauncherUIProductPage.Instance.GetSerialKey());
        }
        else
        {
            LauncherUIProductPage.Instance.OnGetKey();
        }
    }
}
