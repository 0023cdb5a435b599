/*
 * Shows a page of notice images that the user steps through with prev and next controls and leaves
 * with a back control. StartA caches the panel's child objects and must run first. StartShow then
 * takes one of two paths. If LauncherUICommandPost reports no internet, it shows a bundled image.
 * Otherwise it starts a loading routine that repeatedly probes a check URL and then downloads
 * numbered PNG notices into notice_Texture2D_List. Clicks (UIOnClick) and keys (OnKeypadBegan)
 * move the highlight among three select images and change toggle_Index, and choosing back sets the
 * result read through Proc to 2. Close destroys the downloaded textures and disposes pending
 * request routines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class LauncherUIAnnouncementPage : Singleton<LauncherUIAnnouncementPage>
{
    GameObject m_goAnnouncementUIPanel;

    /// <summary>
    /// Downloaded notice textures in index order; the page owns them and Close destroys them.
    /// </summary>
    List<Texture2D> notice_Texture2D_List;

    /// <summary>
    /// Highlight images for prev (0), next (1) and back (2); the index matches nSelectIndex, and
    /// Btn_Focus keeps exactly one of them visible.
    /// </summary>
    GameObject[] select_Img_Obj_Array;

    // 공지사항 텍스쳐
    RawImage texture_RawImg;
    // 공지사항 개수
    Text announcementNum_Num_Txt;
    Text announcementNum_Left_Txt;
    Text announcementNum_Right_Txt;
    GameObject try_Again_TXT_Obj;

    // 로드 이미지
    GameObject loading_Back_Img;
    GameObject loading_Img_Obj;

    /// <summary>
    /// Every InternetCheck routine started during the current loading, kept so all of them can be
    /// stopped and disposed together.
    /// </summary>
    List<IEnumerator> co_NoticeTexture_Internet_Check_List;
    /// <summary>
    /// The notice download routine, kept so Close can dispose it.
    /// </summary>
    IEnumerator co_NoticeTexture_WebRequest;

    // 공지사항 이미지 개수
    int notice_Num;

    // 인터넷 상태 확인
    bool b_Internet_Check;

    // 로딩 타임 아웃 시간
    float loading_TimeOut_Num;

    /// <summary>
    /// Result returned by Proc: 0 while the page is open, 2 once back is chosen.
    /// </summary>
    int m_nRet;

    /// <summary>
    /// Focused control: 0 prev, 1 next, 2 back. The S key acts on it.
    /// </summary>
    int nSelectIndex;

    // 토글
    int toggle_Index;


    /// <summary>
    /// Must run once before any other member, since every other method uses the objects cached
    /// here.
    /// </summary>
    public void StartA()
    {
        // 게임 오브젝트
        m_goAnnouncementUIPanel = GameObject.Find("AnnouncementUIPanel");
        m_goAnnouncementUIPanel.transform.localPosition = Vector3.zero;

        co_NoticeTexture_Internet_Check_List = new List<IEnumerator>();

        // 로딩 타임 아웃 시간
        loading_TimeOut_Num = 7.0f;

        // 공지사항 이미지
        texture_RawImg = m_goAnnouncementUIPanel.transform.Find("Content_RAWIMG").GetComponent<RawImage>();

        // 공지사항 개수
        announcementNum_Num_Txt = m_goAnnouncementUIPanel.transform.Find("Announcement_Num_TXT").GetComponent<Text>();
        announcementNum_Left_Txt = announcementNum_Num_Txt.transform.Find("Left_TXT").GetComponent<Text>();
        announcementNum_Right_Txt = announcementNum_Num_Txt.transform.Find("Right_TXT").GetComponent<Text>();

        // 로딩 백 이미지 ( + 로딩 이미지 )
        loading_Back_Img = m_goAnnouncementUIPanel.transform.Find("Loading_BackIMG").gameObject;
        loading_Img_Obj = loading_Back_Img.transform.Find("Loading Image").gameObject;

        // 다시 시도 하세요.
        try_Again_TXT_Obj = m_goAnnouncementUIPanel.transform.Find("Try_Again_Notice_TXT").gameObject;

        texture_RawImg.gameObject.SetActive(false);
        try_Again_TXT_Obj.SetActive(false);

        // 공지사항 텍스쳐 리스트 생성
        notice_Texture2D_List = new List<Texture2D>();


        // The texture list is created just above because Init_List clears it.
        Init_List();

        // 선택 표시 이미지
        select_Img_Obj_Array = new GameObject[3];
        select_Img_Obj_Array[0] = GameObject.Find("AnnouncementUIPanel/Prev_Img/Select Image").gameObject;
        select_Img_Obj_Array[1] = GameObject.Find("AnnouncementUIPanel/Next_Img/Select Image").gameObject;
        select_Img_Obj_Array[2] = GameObject.Find("AnnouncementUIPanel/Back Image/Select Image").gameObject;

        // 토글 인덱스
        toggle_Index = 0;
    }

    /// <summary>
    /// Forgets the textures without destroying them; Close destroys them before calling this.
    /// </summary>
    void Init_List()
    {
        texture_RawImg.texture = null;
        notice_Texture2D_List.Clear();
        toggle_Index = 0;
    }

    /// <summary>
    /// Both showing and hiding empty the notice list, so a reopened page starts without textures.
    /// </summary>
    public void SetActive(bool bIsActive)
    {
        Init_List();

        m_goAnnouncementUIPanel.SetActive(bIsActive);
    }

    /// <summary>
    /// On the offline path, b_Internet_Check stays false, which limits OnKeypadBegan to the S key,
    /// and back is focused so S leaves. The online path shows the spinner, focuses next and starts
    /// the probe loop.
    /// </summary>
    public void StartShow()
    {
        m_nRet = 0;

        SetActive(true);


        if (Singleton<LauncherUICommandPost>.Instance.b_Internet_Check == false)
        {
            b_Internet_Check = false;
            loading_Back_Img.SetActive(false);

            // 공지사항 개수
            announcementNum_Num_Txt.gameObject.SetActive(false);

            select_Img_Obj_Array[0].transform.parent.gameObject.SetActive(false);     // 이전 버튼
            select_Img_Obj_Array[1].transform.parent.gameObject.SetActive(false);    // 다음 버튼


            // 돌아가기 버튼
            Btn_Focus(2);

            texture_RawImg.gameObject.SetActive(true);
            texture_RawImg.texture = Resources.Load<Texture2D>("Image/Notice/Notice0");
            return;
        }

        loading_Back_Img.SetActive(true);

        // 공지사항 개수
        announcementNum_Num_Txt.gameObject.SetActive(true);

        select_Img_Obj_Array[0].transform.parent.gameObject.SetActive(true);     // 이전 버튼
        select_Img_Obj_Array[1].transform.parent.gameObject.SetActive(true);    // 다음 버튼

        // 더보기 버튼
        Btn_Focus(1);

        texture_RawImg.gameObject.SetActive(false);

        StartCoroutine(Notice_Internet_Check_Loading());
    }

    /// <summary>
    /// Probes the check URL while spinning the loading image, for at most loading_TimeOut_Num
    /// seconds.
    /// </summary>
    IEnumerator Notice_Internet_Check_Loading()
    {
        loading_Back_Img.SetActive(true);

        b_Internet_Check = false;
        string uri = "https://launcher-server.example/smt/core/SMT.Netcheck.php";
        float time_Cnt = 0;
        bool b_Time_Check = false;

        do
        {
            // Ends quietly if the panel has been hidden, for example by Close.
            if (!m_goAnnouncementUIPanel.activeSelf)
                yield break;

            yield return null;

            // 300 degrees per second, scaled by frame time so the speed does not depend on frame
            // rate.
            loading_Img_Obj.transform.Rotate(0f, 0f, -300f * Time.deltaTime);

            time_Cnt += Time.deltaTime;

            // The latch starts one probe per even whole second. At time_Cnt 0.02 the integer part
            // 0 is even, so a probe starts; the latch clears during second 1, and the next probe
            // starts at 2.0. With the 7 second limit, probes start near 0, 2, 4 and 6 seconds,
            // four at most.
            if ((int)time_Cnt % 2 == 0 && b_Time_Check == false)
            {
                co_NoticeTexture_Internet_Check_List.Add(InternetCheck(uri));
                StartCoroutine(co_NoticeTexture_Internet_Check_List[co_NoticeTexture_Internet_Check_List.Count - 1]);

                b_Time_Check = true;
            }


            if ((int)time_Cnt % 2 == 1 && b_Time_Check == true)
                b_Time_Check = false;

            // Any probe that got the expected reply ends the loop and moves on to downloading
            // notices.
            if (b_Internet_Check == true)
            {
                // Stops the checks still running so a late reply cannot set the flag again, and
                // disposes their requests (a stopped routine never leaves its using block).
                for (int ii = 0; ii < co_NoticeTexture_Internet_Check_List.Count; ii++)
                {
                    StopCoroutine(co_NoticeTexture_Internet_Check_List[ii]);
                    ((System.IDisposable)co_NoticeTexture_Internet_Check_List[ii]).Dispose();
                }

                StartCoroutine(co_NoticeTexture_WebRequest = AnnouncementTextureWebRequest());
                yield break;
            }


        } while (time_Cnt <= loading_TimeOut_Num);



        // 인터넷 확인을 취소시키세. ( 응답이 없을 때, time_out )
        for (int ii = 0; ii < co_NoticeTexture_Internet_Check_List.Count; ii++)
        {
            StopCoroutine(co_NoticeTexture_Internet_Check_List[ii]);
            ((System.IDisposable)co_NoticeTexture_Internet_Check_List[ii]).Dispose();
        }



        // 로딩 끄기 비활성화
        loading_Back_Img.SetActive(false);

        // 인터넷 확인 초기화
        b_Internet_Check = false;



        // 공지사항 개수 비활성화
        announcementNum_Num_Txt.gameObject.SetActive(false);

        // 이전 버튼
        select_Img_Obj_Array[0].transform.parent.gameObject.SetActive(false);
        // 다음 버튼
        select_Img_Obj_Array[1].transform.parent.gameObject.SetActive(false);

        // 다시 시도 하세요.
        try_Again_TXT_Obj.SetActive(true);

        // 돌아가기 버튼 선택
        nSelectIndex = 2;
        // Focuses back, so S, the only key accepted while b_Internet_Check is false, leaves the
        // page.
        Btn_Focus(nSelectIndex);
        // Also stops any other routine this page started.
        StopAllCoroutines();
    }

    /// <summary>
    /// Sets b_Internet_Check only when the body exactly equals the expected text. A network or HTTP
    /// error leaves the string empty, so this routine only ever sets the flag and never clears it.
    /// </summary>
    IEnumerator InternetCheck(string uri)
    {
        string str_Internet_Check = "";

        using (UnityWebRequest www = UnityWebRequest.Get(uri))
        {
            yield return www.SendWebRequest();

            if (!www.isNetworkError && !www.isHttpError)
            {
                str_Internet_Check = www.downloadHandler.text;
            }

        }

        if (str_Internet_Check == "web check ok")
        {
            b_Internet_Check = true;
        }

    }

    /// <summary>
    /// Destroys the textures before Init_List forgets them, so this order matters. CancelInvoke
    /// cancels any Invoke scheduled on this behaviour.
    /// </summary>
    public void Close()
    {
        // 텍스쳐 소멸
        if (notice_Texture2D_List != null)
        {
            for (int ii = 0; ii < notice_Texture2D_List.Count; ii++)
            {
                DestroyImmediate(notice_Texture2D_List[ii]);
            }
        }

        announcementNum_Left_Txt.text = "00";
        announcementNum_Right_Txt.text = "00";
        texture_RawImg.gameObject.SetActive(false);
        try_Again_TXT_Obj.SetActive(false);

        Init_List();

        // Back stops every routine in the middle of its request; the requests are disposed here,
        // and the list is emptied so that the next opening keeps only its own.
        for (int ii = 0; ii < co_NoticeTexture_Internet_Check_List.Count; ii++)
            ((System.IDisposable)co_NoticeTexture_Internet_Check_List[ii]).Dispose();
        co_NoticeTexture_Internet_Check_List.Clear();
        if (co_NoticeTexture_WebRequest != null)
            ((System.IDisposable)co_NoticeTexture_WebRequest).Dispose();

        InputDisplay.Instance.Clear();

        CancelInvoke();
        SetActive(false);

        // Resets the result so Proc does not keep returning 2 after closing.
        m_nRet = 0;
    }

    /// <summary>
    /// Returns true when the click hits back, prev or next, and the first matching object in the
    /// hit list wins. Points outside 0..1080 by 0..1920 and clicks that hit nothing play the miss
    /// sound and return false. Prev and next do nothing while the loading image is shown.
    /// </summary>
    public bool UIOnClick(float x, float y)
    {
        if (!m_goAnnouncementUIPanel.activeInHierarchy)
            return false;


        if (!(0f <= x && x <= 1080))
        {
            AudioPlayer.Instance.Play("MissA", "MissA1");

            return false;
        }
        if (!(0f <= y && y <= 1920))
        {
            AudioPlayer.Instance.Play("MissA", "MissA1");

            return false;
        }

        GameObject[] clickobjs = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);

        InputDisplay.Instance.Display(x, y);

        if (clickobjs == null)
        {
            AudioPlayer.Instance.Play("MissA", "MissA1");

            return false;
        }

        for (int ii = 0; ii < clickobjs.Length; ii++)
        {
            GameObject clickobj = clickobjs[ii];

            // 돌아가기 버튼
            if (clickobj.name.Equals("Back Image"))
            {
                AudioPlayer.Instance.Play("Etc", "Button");

                // 돌아가기 버튼
                nSelectIndex = 2;
                Btn_Focus(nSelectIndex);

                // Stops the probe and download routines so nothing changes the page after back is
                // chosen.
                StopAllCoroutines();

                m_nRet = 2;

                return true;
            }

            // 이전 ( 공지 - 좌 )
            if (clickobj.name.Equals("Prev_Img") && loading_Back_Img.activeSelf == false)
            {
                AudioPlayer.Instance.Play("Etc", "Button");

                // 선택 표시 처리 해주어야 한다.
                nSelectIndex = 0;
                Btn_Focus(nSelectIndex);

                // Moves only if an earlier notice exists; at toggle_Index 0 nothing changes.
                if ((toggle_Index - 1) >= 0)
                    Notice_Toggle_On(toggle_Index - 1);

                return true;
            }

            // 더보기 버튼 ( 공지사항 우 )
            if (clickobj.name.Equals("Next_Img") && loading_Back_Img.activeSelf == false)
            {
                AudioPlayer.Instance.Play("Etc", "Button");

                // 선택 표시 처리 해주어야 한다.
                nSelectIndex = 1;
                Btn_Focus(nSelectIndex);

                // toggle_Index + 2 <= notice_Num means the next index is still in the list. With 3
                // notices, index 1 moves to 2, while index 2 stays because 4 > 3.
                if ((toggle_Index + 2) <= notice_Num)
                    Notice_Toggle_On(toggle_Index + 1);

                return true;
            }
        }


        AudioPlayer.Instance.Play("MissA", "MissA1");
        return false;
    }

    /// <summary>
    /// S acts on the focused control, while L and R move the focus.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (!m_goAnnouncementUIPanel.activeInHierarchy)
            return;

        if (b_Internet_Check == false && keys.CompareTo("S") != 0)
            return;



        if (keys.CompareTo("S") == 0) // 선택 버튼
        {
            // Re-shows the highlight for the current focus before acting on it.
            Btn_Focus(nSelectIndex);

            // 공지사항 선택
            switch (nSelectIndex)
            {
                // ( 공지사항 좌 )
                case 0:
                    if (loading_Back_Img.activeSelf == false && (toggle_Index - 1) >= 0)
                        Notice_Toggle_On(toggle_Index - 1);

                    break;

                // ( 공지사항 우 )
                case 1:
                    if (loading_Back_Img.activeSelf == false && (toggle_Index + 2) <= notice_Num)
                        Notice_Toggle_On(toggle_Index + 1);

                    break;

                // 돌아가기 버튼
                case 2:
                    StopAllCoroutines();
                    m_nRet = 2;
                    break;
            }

            AudioPlayer.Instance.Play("Etc", "Button");
            return;
        }

        //좌,우 누를때
        if (loading_Back_Img.activeSelf == false)
        {
            if (keys.CompareTo("L") == 0) // 좌
            {
                if (nSelectIndex == 0)
                    return;
                else
                    nSelectIndex--;

                Btn_Focus(nSelectIndex);
            }

            if (keys.CompareTo("R") == 0) // 우
            {
                if (nSelectIndex == 2)
                    return;
                else
                    nSelectIndex++;

                Btn_Focus(nSelectIndex);
            }

            AudioPlayer.Instance.Play("Etc", "Move");
        }
    }

    /// <summary>
    /// Also stores the index in nSelectIndex, so callers pass a constant and the focus state stays
    /// in sync; the index must be 0, 1 or 2.
    /// </summary>
    void Btn_Focus(int selectIndex)
    {
        nSelectIndex = selectIndex;

        for (int ii = 0; ii < select_Img_Obj_Array.Length; ii++)
        {
            select_Img_Obj_Array[ii].SetActive(false);
        }

        select_Img_Obj_Array[selectIndex].SetActive(true);
    }


    // 공지사항 이미지 불러오기 ( 웹 )
    IEnumerator AnnouncementTextureWebRequest()
    {
        // url 공지사항 기본 주소
        string baseUrl = "https://launcher-server.example/smt/notice/Notice";

        // 공지사항 이미지 개수
        notice_Num = 0;

        // 공지사항 목록을 읽어온 경우
        while (true)
        {
            // Indices are tried in order with no fixed upper limit. The first failed request ends
            // the loop, so notice_Num ends as the number of consecutive images found from 0.
            string url = baseUrl + notice_Num + ".png";// Notice0.png / Notice1.png / Notice2.png / ... Notice5.png

            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
            {
                yield return www.SendWebRequest();

                // Network Check
                if (www.isNetworkError || www.isHttpError)
                {
                    // 최소 notice 하나는 있어야한다.
                    if (notice_Num < 1)
                    {
                        // If even the first image fails, the retry text shows, loading is hidden
                        // and no notice is displayed.
                        try_Again_TXT_Obj.SetActive(true);
                        loading_Back_Img.SetActive(false);
                        yield break;
                    }
                    else
                        break;
                }
                else
                {
                    // The texture stays in the list after the request is disposed, until Close
                    // destroys it.
                    notice_Texture2D_List.Add(((DownloadHandlerTexture)www.downloadHandler).texture);
                }
            }



            // 공지사항 이미지 개수
            notice_Num++;
        }

        // 공지사항 첫 번째 화면 표시
        Notice_Toggle_On(0); // 0 부터 시작

        // 공지사항 개수
        announcementNum_Right_Txt.text = notice_Num.ToString();

        // 로딩 끄기
        loading_Back_Img.SetActive(false);
    }

    /// <summary>
    /// Shows the notice at toggleIdx and its 1-based position in the counter, so index 2 shows 3.
    /// toggleIdx must be below notice_Num.
    /// </summary>
    void Notice_Toggle_On(int toggleIdx)
    {
        texture_RawImg.gameObject.SetActive(true);
        toggle_Index = toggleIdx;
        texture_RawImg.texture = null;
        texture_RawImg.texture = notice_Texture2D_List[toggleIdx];
        announcementNum_Left_Txt.text = (toggle_Index + 1).ToString();
    }


    /// <summary>
    /// Returns the current result without resetting it.
    /// </summary>
    public int Proc()
    {
        return m_nRet;
    }
}
