/*
 * Runs the launcher's command post screen, a tabbed and scrolling list of package items with a
 * settings icon and a notice banner, driven by clicks through UIOnClick and keypad strings through
 * OnKeypadBegan. StartA must run first, because it finds the scene objects, loads the sprites and
 * creates the lists that every other method uses. ChangePackage must then supply the packages
 * before keypad navigation or the arrow refresh reads packages.Count. Focus is shared state:
 * nSelectIndex picks the area, nSelectItemIndex picks the item, and the list scrolls by moving
 * m_goPackageRoot in steps of vector3Move. Outcomes are reported through m_nRet, which Proc
 * returns. Coroutines run the notice and connection loop, the scrolling banner text, and a loading
 * overlay that blocks input while bIsCheckRun is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// The singleton instance holds all screen state, so every public method acts on the same panel,
/// focus and result code.
/// </summary>
public class LauncherUICommandPost : Singleton<LauncherUICommandPost>
{
    /// <summary>
    /// Two bookmark sprites, on then off, handed to each pooled item by CreatePackageItem.
    /// </summary>
    private Sprite[] bookmarkImages;

    private GameObject m_goCommandPostPanel;

    private GameObject m_goPackageRoot;

    /// <summary>
    /// Background objects for the three tabs, indexed 0 to 2 like nSelectTabIndex; ChangeTab shows
    /// only the one that matches its sort index.
    /// </summary>
    private GameObject[] m_goTabBackgroundImages;
    /// <summary>
    /// Two row sprites; ChangePackage picks one per item with i % 2, so the rows alternate.
    /// </summary>
    public Sprite[] backgroundImages { get; private set; }

    private GameObject m_goPackageItem;

    /// <summary>
    /// Result code that Proc returns: 1 for settings, 2 for the SLR key string, 3 for the notice
    /// banner and 10 from MasterSlaveShow(true); StartShow, Close and MasterSlaveShow(false) set it
    /// back to 0.
    /// </summary>
    private int m_nRet;

    /// <summary>
    /// Loading overlay shown during package checks; while it is active, UIOnClick and OnKeypadBegan
    /// ignore input.
    /// </summary>
    public GameObject m_goPackageCheck { get; private set; }

    /// <summary>
    /// Pool of item components in list order, so after ChangePackage pool index i shows
    /// packages[i]; this class only adds to it and resets it, never removes entries.
    /// </summary>
    private List<PrefabPackageItem> prefabPackageItems;

    /// <summary>
    /// Shared 0.5 second wait passed to InputDisplay.HideObjcet after a tab click.
    /// </summary>
    private WaitForSeconds wait;

    /// <summary>
    /// Current list from ChangePackage; its Count bounds keypad navigation and arrow visibility, so
    /// it must be set before those run.
    /// </summary>
    private List<PackageInformation> packages;

    private Image m_imgSetting;
    
    /// <summary>
    /// Focus area in click and keypad handling: -1 is the settings icon, 0 the notice banner and 1
    /// the package list. OnUpAction, OnDownAction and OnSelectIndex also use 2, with their own
    /// meanings.
    /// </summary>
    private int nSelectIndex = 1;

    private int nSelectPageIndex;

    /// <summary>
    /// Index of the focused item in prefabPackageItems; NextItem derives the scroll position from
    /// it.
    /// </summary>
    public int nSelectItemIndex;

    private int nLastItemIndex;

    private int nTempChecked;

    /// <summary>
    /// Scroll step of one row; NextItem moves the root by multiples of it, and each arrow click
    /// moves it by seven steps, 1155 units.
    /// </summary>
    public Vector3 vector3Move = new Vector3(0f, 165f, 0f);

    /// <summary>
    /// Eight hex digits that HexToColor parses for the settings highlight.
    /// </summary>
    private string strSelectColor = "BFFF55FF";

    /// <summary>
    /// Handle of the CoClockwise spin, kept so SelectSetting can stop it before starting another.
    /// </summary>
    private Coroutine clockwise;

    private GameObject m_goLodingImage;

    private Text m_goRunText;

    /// <summary>
    /// Handle of the latest CoLoadingProgess run, which PackageCheck restarts; it is not cleared
    /// when that run ends.
    /// </summary>
    private Coroutine coLoadingProgess;

    /// <summary>
    /// Overlay texts that PackageCheck uses when no text is given, or when StartShow starts a
    /// check.
    /// </summary>
    private string strIsRunContent = "";

    private string strIsCheckingContent = "";

    private string strRunError = "CONTENT CANNOT BE RUN.\n(THIS CONTENT IS NOT REGISTERED.)";

    /// <summary>
    /// True while a check is in progress: it keeps the loading spinners turning and holds
    /// NoticeInternetCheck back until it turns false.
    /// </summary>
    public bool bIsCheckRun;

    /// <summary>
    /// Pending DelayPackageCheck timer; a new call cancels it, so only the latest request takes
    /// effect.
    /// </summary>
    private Coroutine coCheckTimer;

    /// <summary>
    /// On and off images per tab; SelectTabAction shows at most one On image.
    /// </summary>
    private GameObject[] m_gosTabOn;
    private GameObject[] m_gosTabOff;

    /// <summary>
    /// ChangePackage writes the last package index here.
    /// </summary>
    private int nShowItemCount { get; set; }

    /// <summary>
    /// Top and bottom indices of the visible window, written by tab clicks and by OnUpAction and
    /// OnDownAction.
    /// </summary>
    [SerializeField]
    private int nLastBottomIndex { get; set; }

    [SerializeField]
    private int nLastTopIndex { get; set; }

    /// <summary>
    /// Active tab, 0 to 2; OnLeftAction, OnRightAction and OnChangeMenu wrap it, and StartShow sets
    /// it to 1.
    /// </summary>
    public int nSelectTabIndex { get; private set; }

    private GameObject[] m_gosArrowButtons;
    public bool isBooting = true;

    /// <summary>
    /// Rebinds the pool to a new list. It resets every pooled item and creates an item whenever the
    /// pool length equals the index, then fills each item, alternates the backgrounds and moves
    /// focus to the first item at the top. With 12 packages and 10 pooled items, items 10 and 11
    /// are created on those passes. An empty list leaves nShowItemCount unchanged.
    /// </summary>
    public void ChangePackage(List<PackageInformation> packages)
    {
        // Resetting first means pooled items beyond the new Count stop showing earlier packages.
        ResetPackage();
        this.packages = packages;
        for (int i = 0; i < packages.Count; i++)
        {
            if (prefabPackageItems.Count == i)
            {
                CreatePackageItem(i);
            }

            prefabPackageItems[i].SetItem(i, packages[i]);
            prefabPackageItems[i].UnSelectItem();
            prefabPackageItems[i].SetBackground(i % 2);
            nShowItemCount = i;
        }

        nSelectPageIndex = 0;
        nSelectItemIndex = 0;
        nLastItemIndex = 0;
        m_goPackageRoot.transform.localPosition = Vector3.zero;
        // In the update panel state the first item is selected. Otherwise it is selected only when
        // the settings icon is not focused, so settings keeps its focus after a reload.
        if (LauncherMainScript.eGAME_STATE == GAME_STATE.UPDATEPANEL)
        {
            SelectItem();
            ShowUpDownArrowButton();
            return;
        }
        if (nSelectIndex != -1)
        {
            SelectItem();
            ShowUpDownArrowButton();
        }
    }

    /// <summary>
    /// True sets the result code to 10, false sets it to 0.
    /// </summary>
    public void MasterSlaveShow(bool show)
    {
        if (show)
        {
            m_nRet = 10;
            return;
        }
        m_nRet = 0;
    }

    /// <summary>
    /// Sets the list scroll from nSelectItemIndex so the focused item is in view, then highlights
    /// it. Items 0 to 8 fit on the first screen; after that the root moves in pages of eight rows:
    /// items 9 to 16 give 8 rows, items 17 to 24 give 16 rows, and so on. Exceptions are logged and
    /// swallowed, so a missing package list only produces a log entry.
    /// </summary>
    public void NextItem(bool up)
    {
        try
        {
            if (up)
            {
                // Size of the last, partial page: with 20 packages it is (20 - 17) % 8 = 3. C#
                // keeps the sign of the dividend, so with fewer than 17 packages the result is
                // negative and the bound below rises past Count.
                var RemainderOfDividing = (packages.Count - 16 - 1) % 8;
                // Moving up repositions only the items before the last partial page. With 20
                // packages that bound is 17, so items 17 to 19 keep the current scroll.
                if (packages.Count - 1 - RemainderOfDividing + 1 > nSelectItemIndex)
                {
                    if (nSelectItemIndex < 9)
                    {
                        m_goPackageRoot.transform.localPosition = Vector3.zero;
                    }
                    else if (packages.Count - 1 - RemainderOfDividing == nSelectItemIndex)
                    {
                        // With 20 packages this is item 16, scrolled 16 - 8 = 8 rows.
                        m_goPackageRoot.transform.localPosition = vector3Move * (nSelectItemIndex - 8);
                    }
                    else
                    {
                        var tempPosition = (nSelectItemIndex - 9) / 8 + 2; // 몇번 넘어 갈건지 계산
                        // For item 12: (12 - 9) / 8 + 2 = 2, and 2 * 8 - 8 = 8 rows of
                        // vector3Move.
                        m_goPackageRoot.transform.localPosition = vector3Move * (tempPosition * 8 - 8);
                    }
                }
            }
            else
            {
                // Moving down leaves items 0 to 8 at the current scroll; item 17 gives ((17 - 9) /
                // 8 + 2) * 8 - 8 = 16 rows.
                if (nSelectItemIndex > 8)
                {
                    if (nSelectItemIndex == 9)
                    {
                        // Item 9 is the first item past the first screen: 9 - 1 = 8 rows, the same
                        // result the page formula below gives.
                        m_goPackageRoot.transform.localPosition = vector3Move * (nSelectItemIndex - 1);
                    }
                    else
                    {
                        var tempPosition = (nSelectItemIndex - 9) / 8 + 2; // 몇번 넘어 갈건지 계산
                        m_goPackageRoot.transform.localPosition = vector3Move * (tempPosition * 8 - 8);
                    }
                }
            }

            SelectItem();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Clears the content of every pooled item without destroying it, so the pool can be refilled.
    /// </summary>
    private void ResetPackage()
    {
        for (int i = 0; i < prefabPackageItems.Count; i++)
        {
            prefabPackageItems[i].ResetItem();
        }
    }

    /// <summary>
    /// Instantiates ten items under the root, 173 units apart, with the first at y 705. Unlike
    /// CreatePackageItem it does not rename them.
    /// </summary>
    private void CreatePackageList()
    {
        for (int i = 0; i < 10; i++)
        {
            var packageItem = UnityEngine.Object.Instantiate(m_goPackageItem, m_goPackageRoot.transform);
            var item = packageItem.AddComponent<PrefabPackageItem>();
            item.SetSprite(bookmarkImages, backgroundImages);
            item.ResetItem();
            prefabPackageItems.Add(item);

            packageItem.transform.localPosition = new Vector3(0, 60 + 645 - i * 173, 1);
        }
    }

    /// <summary>
    /// Appends one pooled item. ChangePackage calls it only when the pool length equals i, so the
    /// new item lands at index i. UIOnClick recognises items by the text UserPackageGame, and D3
    /// gives names such as UserPackageGame 007.
    /// </summary>
    private void CreatePackageItem(int i)
    {
        var packageItem = UnityEngine.Object.Instantiate(m_goPackageItem, m_goPackageRoot.transform);
        packageItem.name = string.Format("UserPackageGame {0:D3}", i);
        var item = packageItem.AddComponent<PrefabPackageItem>();
        item.SetSprite(bookmarkImages, backgroundImages);
        item.ResetItem();
        prefabPackageItems.Add(item);
    }

    /// <summary>
    /// One-time setup that must run before anything else here. It locates the panel parts by
    /// hierarchy path, loads the sprites and the item prefab from Resources, and leaves the
    /// Favorites tab (index 1) as the only lit tab. It also creates the lists and sets the notice
    /// and overlay values.
    /// </summary>
    public void StartA()
    {
        m_goCommandPostPanel = GameObject.Find("CommandPostUIPanel");
        m_goCommandPostPanel.transform.localPosition = Vector3.zero;
        m_goPackageRoot = m_goCommandPostPanel.transform.Find("Tab Background Image/Item View/Viewport/Thumbnail Root").gameObject;
        m_imgSetting = m_goCommandPostPanel.transform.Find("Setting Image").GetComponent<Image>();

        // Template for CreatePackageItem; the as cast yields null if the resource is not a
        // GameObject.
        m_goPackageItem = Resources.Load("Prefab/UserPackageGame") as GameObject;

        //bookmark arts
        bookmarkImages = new Sprite[2];
        bookmarkImages[0] = Resources.Load<Sprite>("Image/Bookmark/Bookmark_On_Icon");
        bookmarkImages[1] = Resources.Load<Sprite>("Image/Bookmark/Bookmark_Off_Icon");

        //background images
        backgroundImages = new Sprite[2];
        backgroundImages[0] = Resources.Load<Sprite>("Image/ItemBackground/Gudie1");
        backgroundImages[1] = Resources.Load<Sprite>("Image/ItemBackground/Gudie2");

        m_goTabBackgroundImages = new GameObject[3];
        m_goTabBackgroundImages[0] = m_goCommandPostPanel.transform.Find("Tab Background Image/Recent Tab Image").gameObject;
        m_goTabBackgroundImages[1] = m_goCommandPostPanel.transform.Find("Tab Background Image/Favorites Tab Image").gameObject;
        m_goTabBackgroundImages[2] = m_goCommandPostPanel.transform.Find("Tab Background Image/A-Z Tab Image").gameObject;
        // Only the Favorites background stays visible, matching the nSelectTabIndex of 1 that
        // StartShow sets.
        m_goTabBackgroundImages[0].SetActive(false);
        m_goTabBackgroundImages[2].SetActive(false);

        m_gosTabOn = new GameObject[3];
        m_gosTabOff = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            m_gosTabOn[i] = m_goTabBackgroundImages[i].transform.Find("On").gameObject;
            m_gosTabOff[i] = m_goTabBackgroundImages[i].transform.Find("Off").gameObject;
            m_gosTabOn[i].SetActive(false);
            m_gosTabOff[i].SetActive(true);
        }
        m_gosTabOn[1].SetActive(true);
        m_gosTabOff[1].SetActive(false);

        // Lets FirstInCPSelectFocus act once after this setup.
        firstInCP = true;

        co_Notice_Internet_Check_List = new List<Coroutine>();
        txt_Content = m_goCommandPostPanel.transform.Find("NOTICE_Banner/MASK_Content/TXT_Content").GetComponent<Text>();
        selectAnnouncement = m_goCommandPostPanel.transform.Find("NOTICE_Banner/Notice_SelectImg").gameObject;
        notice_Flag = false;
        // Stored as a Vector2, so later resets assign it back with z set to 0.
        start_Txt_Content_Pos = txt_Content.transform.position;
        loading_Back_Img = m_goCommandPostPanel.transform.Find("NOTICE_Banner/MASK_Content/Loading_BackIMG").gameObject;
        loading_Img_Obj = loading_Back_Img.transform.Find("Loading Image").gameObject;
        // Notice_Internet_Check_Loading gives up after 15 seconds. The text scrolls at 0.3 units
        // per second, and 37 units of padding extend its wrap limit.
        loading_TimeOut_Num = 15f;
        txt_Content_Spd = 0.3f;
        padding_Txt_Content = 37;
        b_Internet_Check = false;
        str_Network_Disconnect = "INTERNET CONNECTION IS REQUIRED.          인터넷 연결이 필요합니다.";

        prefabPackageItems = new List<PrefabPackageItem>();
        wait = new WaitForSeconds(0.5f);

        // GameObject.Find returns only active objects, so the overlay must be active in the scene
        // when this runs; it is hidden a few lines below.
        m_goPackageCheck = GameObject.Find("Package Run Check Image").gameObject;
        m_goLodingImage = m_goPackageCheck.transform.Find("Loding Image").gameObject;
        m_goRunText = m_goPackageCheck.transform.Find("Run Text").GetComponent<Text>();
        m_goPackageCheck.transform.localPosition = Vector3.zero;
        m_goPackageCheck.SetActive(false);

        // Index 0 is the up arrow and index 1 the down arrow, as CheckPosition expects.
        m_gosArrowButtons = new GameObject[2];
        m_gosArrowButtons[0] = m_goCommandPostPanel.transform.Find("Up Arrow Background").gameObject;
        m_gosArrowButtons[1] = m_goCommandPostPanel.transform.Find("Down Arrow Background").gameObject;
    }

    /// <summary>
    /// Shows or hides the panel. Each show starts the notice loop and the text scroll, but each
    /// returns at once if it is already running, guarded by isRunningNotice and
    /// isRunningMoveNotice. Hiding stops neither; Close clears the flags that end the scroll.
    /// </summary>
    public void SetActive(bool bIsActive)
    {
        m_goCommandPostPanel.SetActive(bIsActive);
        if (bIsActive)
        {
            StartCoroutine(NoticeInternetCheck());
            cpActiveCheck = bIsActive;
            StartCoroutine(NoticeTextRotate());
        }
    }

    /// <summary>
    /// Opens the screen. It switches the music, resets to the Favorites tab and the first item, and
    /// starts the panel coroutines, then decides what blocks input. A USB update runs under the
    /// spinner; online and registered, the update check runs under the overlay; offline, the
    /// overlay is hidden and first-entry focus moves to the notice banner. Online but unregistered,
    /// none of these run.
    /// </summary>
    public void StartShow()
    {
        SingletonA<AudioPlayer>.Instance.Stop("BGM", "Opening_BGM");
        SingletonA<AudioPlayer>.Instance.Play("BGM", "CommandPost_BGM", true);
        nSelectTabIndex = 1;
        cpActiveCheck = true;
        try
        {
            m_nRet = 0;
            SetActive(true);
            StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());
            nSelectItemIndex = 0;
            // With index 0, NextItem(false) leaves the scroll unchanged and highlights the first
            // item.
            NextItem(false);
        }
        catch (Exception e)
        {
            // On failure the same state is set, without the item highlight.
            Debug.Log(e);
            m_nRet = 0;
            SetActive(true);
            nSelectItemIndex = 0;
        }

        if (Singleton<PackageManager>.Instance.USBUpdateCheck())
        {
            // Set before starting the spinner so the loop in CoLoadingUSBUpdate runs; the spinner
            // stops when something clears bIsCheckRun.
            bIsCheckRun = true;
            StartCoroutine(CoLoadingUSBUpdate());
            StartCoroutine(Singleton<PackageManager>.Instance.CheckUSB(true, true));
        }
        else
        {
            if (Singleton<LauncherUIBootPage>.Instance.bIsInternet)
            {
                if (SingletonA<ATSConfig>.Instance.GetValueBool("registration"))
                {
                    // strIsCheckingContent is a string rather than null, so PackageCheck shows it
                    // instead of strIsRunContent.
                    PackageCheck(true, strIsCheckingContent);
                    Singleton<PackageManager>.Instance.UpdateCheck(true, true);
                }
            }
            else
            {
                PackageCheck(false, null);
                FirstInCPSelectFocus();
            }
        }
    }
    /// <summary>
    /// True from StartA until FirstInCPSelectFocus first runs.
    /// </summary>
    bool firstInCP;

    /// <summary>
    /// On its first call after StartA, steps focus up by one item. From item 0 it lands on the
    /// notice banner, with the tabs unlit and the list at the top, as the U key does.
    /// </summary>
    public void FirstInCPSelectFocus()
    {
        if (firstInCP)
        {
            firstInCP = false;
            nSelectItemIndex--;
            if (nSelectItemIndex < 0)
            {
                nSelectIndex = 0;
                nSelectItemIndex = 0;
                selectAnnouncement.SetActive(true);
                SelectTabAction(nSelectTabIndex, false);
                UnSelectItem();
                m_goPackageRoot.transform.localPosition = Vector3.zero;
            }
        }
    }

    #region 공지 및 인터넷 체크
    /// <summary>
    /// Scrolling notice text; it holds either the downloaded notice or str_Network_Disconnect.
    /// </summary>
    private Text txt_Content;
    private GameObject selectAnnouncement;
    private GameObject loading_Back_Img;
    private GameObject loading_Img_Obj;
    /// <summary>
    /// Handles of the InternetCheck runs started by Notice_Internet_Check_Loading. They are stopped
    /// together when one succeeds, on timeout, or when S runs a package.
    /// </summary>
    List<Coroutine> co_Notice_Internet_Check_List;
    Vector2 start_Txt_Content_Pos;
    float loading_TimeOut_Num;
    float width_Txt_Content;
    float txt_Content_Spd;
    int padding_Txt_Content;
    /// <summary>
    /// Left limit of the scroll, -(text width + 37 + 1050). With a text 2000 units wide this is
    /// -3087; once the text's local x passes it, the text jumps back to start_Txt_Content_Pos.
    /// </summary>
    float posX_Destination_Txt_Content;
    string str_Network_Disconnect;
    /// <summary>
    /// InternetCheck sets this true only when the body is exactly the expected reply;
    /// Notice_Internet_Check_Loading resets it.
    /// </summary>
    public bool b_Internet_Check;
    /// <summary>
    /// MoveTxtContent runs while this is true; selecting an item, the S key, Close and the update
    /// page clear it.
    /// </summary>
    private bool notice_Flag = false;
    Coroutine packageCheckAfterCo;
    Coroutine runningNotice;
    /// <summary>
    /// Last downloaded notice with its line feeds replaced, compared with the shown text to detect
    /// a change.
    /// </summary>
    private string noticeText = "";

    /// <summary>
    /// Long-running notice and connection loop. It waits in 0.1 second steps until bIsCheckRun is
    /// false, so it starts only after the loading overlay closes, then checks the connection once
    /// and enters a loop with no exit. Online, it refreshes the notice and, if the product is not
    /// yet registered, retries the ID check and shows a completion notice when that succeeds.
    /// Offline, it shows the disconnect text. Each pass then waits 5 seconds and checks again.
    /// </summary>
    IEnumerator NoticeInternetCheck()
    {
        do
        {
            yield return new WaitForSeconds(0.1f);
        } while (bIsCheckRun);
        // This class sets isRunningNotice here and never clears it, so later SetActive(true) calls
        // do not start a second loop.
        if(!isRunningNotice)
        {
            isRunningNotice = true;
            loading_Back_Img.SetActive(true);
            string uri = "https://launcher.example/smt/core/SMT.Netcheck.php";
            yield return StartCoroutine(InternetCheck(uri));
            if (!internetOk)
            {
                txt_Content.text = str_Network_Disconnect;
                width_Txt_Content = txt_Content.preferredWidth;
                posX_Destination_Txt_Content = -(width_Txt_Content + padding_Txt_Content + 1050f);
            }
            loading_Back_Img.SetActive(false);

            while (true)
            {
                if (internetOk)
                {
                    Debug.Log("공지 확인");
                    // GetNoticeNum also starts its own GetNotice without waiting for it, so each
                    // online pass requests the notice text twice.
                    yield return StartCoroutine(GetNoticeNum());
                    yield return StartCoroutine(GetNotice());
                    if (!SingletonA<ATSConfig>.Instance.GetValueBool("registration"))
                    {
                        yield return StartCoroutine(Singleton<LauncherUIProductPage>.Instance.IDCheck());
                        if (SingletonA<ATSConfig>.Instance.GetValueBool("registration"))
                        {
                            Singleton<LauncherUINoticePage>.Instance.SetLastState(LauncherMainScript.eGAME_STATE);
                            Singleton<LauncherUINoticePage>.Instance.StartShow(false);
                            Singleton<LauncherUINoticePage>.Instance.SetNoticeText("PRODUCT REGISTRATION COMPLETED" + "\r\n\r\n" + "제품 등록 완료.");
                            Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0); // 확인 버튼만 , 5 = 확인버튼 + 뒤로가기버튼
                        }
                    }
                }
                else
                {
                    // An offline pass waits 3 seconds here and 5 more below, 8 seconds in all,
                    // before the next check.
                    yield return new WaitForSeconds(3.0f);
                    // 기본 정보
                    if (txt_Content.text != str_Network_Disconnect)
                    {
                        // Limit and position are reset only when the text actually changes, so the
                        // disconnect text keeps scrolling smoothly across repeated offline passes.
                        txt_Content.text = str_Network_Disconnect;
                        width_Txt_Content = txt_Content.preferredWidth;
                        posX_Destination_Txt_Content = -(width_Txt_Content + padding_Txt_Content + 1050f);
                        txt_Content.transform.position = start_Txt_Content_Pos;
                    }
                }
                
                yield return new WaitForSeconds(5.0f);
                yield return StartCoroutine(InternetCheck(uri));
                Debug.Log("공지 및 인터넷 확인, 인터넷 : " + internetOk);
            }
        }
        else
        {
            Debug.Log("이미 공지가 있음");
        }

    }

    /// <summary>
    /// isRunningNotice and isRunningMoveNotice each keep one instance of their loop; cpActiveCheck
    /// is the run condition of the scroll loop.
    /// </summary>
    bool isRunningNotice = false;
    bool isRunningMoveNotice = false;
    bool cpActiveCheck;
    /// <summary>
    /// Scrolls the notice text left every frame while cpActiveCheck is true, and jumps it back to
    /// the start once it passes posX_Destination_Txt_Content. The wrap test comes before the move,
    /// so the text can sit one frame past the limit.
    /// </summary>
    IEnumerator NoticeTextRotate()
    {
        if(!isRunningMoveNotice)
        {
            isRunningMoveNotice = true;
            while (true)
            {
                if (!cpActiveCheck)
                {
                    // Leaving the loop does not clear isRunningMoveNotice; Close resets it so the
                    // next SetActive(true) can start the scroll again.
                    break;
                }

                if (posX_Destination_Txt_Content > txt_Content.transform.localPosition.x)
                {
                    txt_Content.transform.position = start_Txt_Content_Pos;
                }
                txt_Content.transform.Translate(-(Time.deltaTime * txt_Content_Spd), 0, 0);
                yield return null;
            }
        }
      
    }

    /// <summary>
    /// Connection wait driven by a spinner, with a 15 second limit. One InternetCheck starts in
    /// each even second (0, 2 and so on up to 14, so at most eight), with b_Time_Check as a latch
    /// that odd seconds clear. The expected reply stops the checks and loads the notice. On timeout
    /// the checks are stopped, the scroll limit is set for the current text and MoveTxtContent is
    /// started once. If the panel is hidden the coroutine ends at once and leaves the spinner
    /// visible.
    /// </summary>
    IEnumerator Notice_Internet_Check_Loading()
    {
        loading_Back_Img.SetActive(true);
        b_Internet_Check = false;
        string uri = "https://launcher.example/smt/core/SMT.Netcheck.php";

        float time_Cnt = 0f;

        bool b_Time_Check = false;

        do
        {
            if (!m_goCommandPostPanel.activeSelf)
            {
                yield break;
            }

            yield return null;
            loading_Img_Obj.transform.Rotate(0f, 0f, -300f * Time.deltaTime);

            time_Cnt += Time.deltaTime;

            // Casting to int gives whole seconds: at 2.4 seconds, 2 % 2 = 0, so one check starts
            // and the latch blocks further checks until second 3 clears it.
            if ((int)time_Cnt % 2 == 0 && !b_Time_Check)
            {
                co_Notice_Internet_Check_List.Add(StartCoroutine(InternetCheck(uri)));
                b_Time_Check = true;

            }

            if ((int)time_Cnt % 2 == 1)
            {
                if (b_Time_Check)
                {
                    b_Time_Check = false;
                }

            }

            if (b_Internet_Check)
            {
                for (int i = 0; i < co_Notice_Internet_Check_List.Count; i++)
                {
                    StopCoroutine(co_Notice_Internet_Check_List[i]);
                }
                // The spinner is hidden later, by GetNotice or by GetNoticeNum on an error.
                StartCoroutine(GetNoticeNum());
                yield break;

            }

        } while (time_Cnt <= loading_TimeOut_Num);

        for (int i = 0; i < co_Notice_Internet_Check_List.Count; i++)
        {
            StopCoroutine(co_Notice_Internet_Check_List[i]);
        }

        width_Txt_Content = txt_Content.preferredWidth;
        posX_Destination_Txt_Content = -(width_Txt_Content + padding_Txt_Content + 1050f);

        // notice_Flag keeps MoveTxtContent to a single instance.
        if (!notice_Flag)
        {
            notice_Flag = true;
            StartCoroutine(MoveTxtContent());
        }

        loading_Back_Img.SetActive(false);
    }

    private bool internetOk = false;
    /// <summary>
    /// Sends a GET request with a 3 second timeout. internetOk follows only network and HTTP
    /// errors, so any successful reply counts as online. b_Internet_Check also needs the exact
    /// body, and this method only ever sets it, never clears it.
    /// </summary>
    IEnumerator InternetCheck(string uri)
    {
        string str_Internet_Check = "";
        using (UnityWebRequest www = UnityWebRequest.Get(uri))
        {
            www.timeout = 3;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                internetOk = false;
            }
            else
            {
                str_Internet_Check = www.downloadHandler.text;
                internetOk = true;
            }
        }
        if (str_Internet_Check == "web check ok")
        {
            b_Internet_Check = true;
        }
    }

    /// <summary>
    /// The response body is not used: an error hides the spinner, and GetNotice is started either
    /// way.
    /// </summary>
    IEnumerator GetNoticeNum()
    {
        string txtUrl = "";
        txtUrl = "https://launcher.example/smt/notice/Notice0.png";
        using (UnityWebRequest www = UnityWebRequest.Get(txtUrl))
        {
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                loading_Back_Img.SetActive(false);
            }
        }
        StartCoroutine(GetNotice()); // 공지 텍스트 불러오기 Coroutine
    }

    /// <summary>
    /// Downloads the notice text, decodes it as UTF-8 and replaces each line feed with ten spaces
    /// so the whole notice scrolls as one line; carriage returns stay. A changed text resets the
    /// scroll limit and position. On failure the disconnect text is shown, but the limit and
    /// position are kept.
    /// </summary>
    IEnumerator GetNotice()
    {
        bool newNotice = false;
        string txtUrl = "";
        txtUrl = "https://launcher.example/smt/notice/Notice.txt";
        using (UnityWebRequest www = UnityWebRequest.Get(txtUrl))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            { //공지 불러오기 실패
                txt_Content.text = str_Network_Disconnect;
            }
            else
            {
                byte[] results = www.downloadHandler.data;

                string str = System.Text.Encoding.UTF8.GetString(results);
                noticeText = str.Replace("\n", "          ");
                if(txt_Content.text != noticeText)
                {
                    newNotice = true;
                }
                txt_Content.text = str.Replace("\n", "          ");

            }
            if (newNotice)
            {
                width_Txt_Content = txt_Content.preferredWidth;
                posX_Destination_Txt_Content = -(width_Txt_Content + padding_Txt_Content + 1050f);
                txt_Content.transform.position = start_Txt_Content_Pos;
            }

        }
        loading_Back_Img.SetActive(false);
    }

    /// <summary>
    /// Second scroll loop, running while notice_Flag is true. It moves the text, wraps it as
    /// NoticeTextRotate does, and stops once the update page is active. When it ends, the text is
    /// put back at its start.
    /// </summary>
    IEnumerator MoveTxtContent()
    {

        while (notice_Flag)
        {
            yield return null;
            txt_Content.transform.Translate(-(Time.deltaTime * txt_Content_Spd), 0, 0);
            if (posX_Destination_Txt_Content > txt_Content.transform.localPosition.x)
            {
                txt_Content.transform.position = start_Txt_Content_Pos;
            }

            if (Singleton<LauncherUIUpdatePage>.Instance.GetActive())
            {
                notice_Flag = false;
            }

        }

        txt_Content.transform.position = start_Txt_Content_Pos;
    }
    #endregion
    /// <summary>
    /// Destroys every child of the list root. Object.Destroy takes effect after the current frame's
    /// update, so childCount stays fixed while the loop indexes children.
    /// </summary>
    private void RemovePackage()
    {
        for (int i = 0; i < m_goPackageRoot.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(m_goPackageRoot.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Stops both scroll loops by clearing their flags and lets NoticeTextRotate start again later;
    /// the notice and connection loop keeps running. It also cancels pending Invoke calls on this
    /// component, clears the input marker, hides the panel and resets the result code to 0.
    /// </summary>
    public void Close()
    {
        notice_Flag = false;
        cpActiveCheck = false;
        isRunningMoveNotice = false;
        SingletonA<InputDisplay>.Instance.Clear();
        CancelInvoke();
        SetActive(false);
        m_nRet = 0;
    }

    /// <summary>
    /// Handles a click at screen coordinates and returns whether it hit a control. Clicks are
    /// ignored silently while the panel is hidden or the overlay is up. Points outside 0 to 1080 by
    /// 0 to 1920, or clicks that hit nothing, play the miss sound. Objects are tested in the order
    /// returned, and the first one handled ends the search.
    /// </summary>
    public bool UIOnClick(float x, float y)
    {
        if (!m_goCommandPostPanel.activeInHierarchy) return false;

        if (m_goPackageCheck.activeSelf) return false;

        if (0 > x || x > 1080)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
            return false;
        }
        if (0 > y || y > 1920)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
            return false;
        }

        GameObject[] clickedObjects = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);
        SingletonA<InputDisplay>.Instance.Display(x, y);
        if (clickedObjects == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
            return false;
        }
        for (int i = 0; i<clickedObjects.Length; i++)
        {
            GameObject me = clickedObjects[i];
            // Tab objects carry their index as the second space-separated word of their name.
            // int.Parse throws if that word is not a number, and ChangeTab and SelectTabAction
            // need it to be 0 to 2.
            if (me.name.Contains("Tab"))
            {
                var nameParts = me.name.Split(' ');
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
                StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(wait));
                nSelectTabIndex = int.Parse(nameParts[1]);
                nSelectItemIndex = 0;
                // A tab click resets the visible window to items 0 to 8 and starts a sort through
                // ChangeTab.
                nLastTopIndex = 0;
                nLastBottomIndex = 8;
                StartCoroutine(ChangeTab(nSelectTabIndex));
                StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(null));
                return true;
            }
            if (me.name.Contains("UserPackageGame"))
            {
                bool bIsNotApply = false;
                // An item that lies under a tab, the settings icon, a dummy image or an arrow is
                // not selected. The loop goes on, so an overlapping control that comes later in
                // the array handles the click.
                for (int j = 0; j < clickedObjects.Length; j++)
                {
                    var temp = clickedObjects[j].name;
                    if (temp.Contains("Tab") || temp.Contains("Setting") || temp.Contains("Dummy Image") || temp.Contains("Arrow"))
                    {
                        bIsNotApply = true;
                    }
                }
                if (!bIsNotApply)
                {
                    SelectSetting(false);
                    selectAnnouncement.SetActive(false);
                    SelectTabAction(nSelectTabIndex, true);

                    SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
                    PrefabPackageItem component = me.GetComponent<PrefabPackageItem>();
                    nSelectIndex = 1;
                    // Both branches set the index to the clicked item, so focus follows the click.
                    if (nSelectItemIndex > component.index)
                    {
                        nSelectItemIndex = component.index;
                    } else if (nSelectItemIndex < component.index)
                    {
                        nSelectItemIndex = component.index;
                    }
                    SelectItem();
                    // The item runs at once rather than only being highlighted; notice_Flag is
                    // cleared so MoveTxtContent stops.
                    component.RunItem();
                    ShowUpDownArrowButton();
                    notice_Flag = false;
                    return true;
                }
            }
            else if (me.name.Contains("Setting Image"))
            {
                // OnSelectIndex treats -1 as no special area: it only clears highlights and does
                // not light the settings icon, while result 1 reports the click.
                nSelectIndex = -1;
                OnSelectIndex();
                selectAnnouncement.SetActive(false);
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
                SelectTabAction(nSelectTabIndex, false);
                m_nRet = 1;

                return true;
            }
            else if (me.name.Contains("NOTICE_Banner"))
            {
                nSelectIndex = 0;
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
                selectAnnouncement.SetActive(true);
                SelectSetting(false);
                UnSelectItem();
                m_nRet = 3;

                return true;
            }
            else if (me.name.Contains("Down Arrow"))
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
                // Adding seven rows raises the root and brings later items into view; the up arrow
                // subtracts the same 1155 units. Neither move is clamped, and CheckPosition
                // updates the arrows a frame later.
                m_goPackageRoot.transform.localPosition += (vector3Move * 7);
                ShowUpDownArrowButton();
                StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(null));
                return true;
            }
            else if (me.name.Contains("Up Arrow"))
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
                m_goPackageRoot.transform.localPosition -= (vector3Move * 7);
                ShowUpDownArrowButton();
                StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(null));
                return true;
            }
        }
        // Objects whose names match none of these cases end here with the miss sound.
        SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
        return false;
    }

    /// <summary>
    /// Handles a keypad string, with focus moving round a ring: settings, notice banner, first item
    /// through last item, then back to settings. U moves backwards round the ring, D moves
    /// forwards, S activates the focused area and M toggles the bookmark of the focused item. L and
    /// R change the tab, and SLR reports result 2. Input is ignored while the panel is hidden or
    /// the overlay is shown.
    /// </summary>
    public void OnKeypadBegan(string keys)
    {
        if (!m_goCommandPostPanel.activeInHierarchy)
        {
            return;
        }
        if (m_goPackageCheck.activeSelf)
        {
            return;
        }
        if (keys.CompareTo("S") == 0)
        {
            if (nSelectIndex == -1)
            {
                m_nRet = 1;
            }
            else if (nSelectIndex == 0)
            {
                m_nRet = 3;
            }
            else if (nSelectIndex == 1 && prefabPackageItems[nSelectItemIndex] != null)
            {
                // The pool index must be valid, because indexing happens before the null test.
                // Running a package also stops the banner scroll and any pending connection
                // checks.
                notice_Flag = false;
                for (int i = 0; i < co_Notice_Internet_Check_List.Count; i++)
                {
                    StopCoroutine(co_Notice_Internet_Check_List[i]);
                }
                prefabPackageItems[nSelectItemIndex].RunItem();
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
        }
        else if (keys.CompareTo("U") == 0)
        {
            if (nSelectIndex == -1)
            {
                nSelectIndex = 1;
                nSelectItemIndex = 0;
                SelectSetting(false);
                SelectTabAction(nSelectTabIndex, true);
                // Starting from 0, the decrement gives -1, so focus goes to the last package and
                // NextItem(false) scrolls to its page; with 20 packages, item 19 gives 16 rows.
                nSelectItemIndex--;
                if (nSelectItemIndex < 0)
                {
                    nSelectItemIndex = packages.Count - 1;

                    NextItem(false);
                    ShowUpDownArrowButton();
                }
                else
                {
                    //서랍이동
                    NextItem(true);
                    ShowUpDownArrowButton();
                }
            }
            else if (nSelectIndex == 0)
            {
                nSelectIndex = -1;
                selectAnnouncement.SetActive(false);
                SelectSetting(true);
                SelectTabAction(nSelectTabIndex, false);
            }
            else
            {
                // Stepping above the first item leaves the list for the notice banner and resets
                // the scroll.
                nSelectItemIndex--;
                if (nSelectItemIndex < 0)
                {
                    //대시보드
                    nSelectIndex = 0;
                    nSelectItemIndex = 0;
                    selectAnnouncement.SetActive(true);
                    SelectTabAction(nSelectTabIndex, false);
                    UnSelectItem();
                    m_goPackageRoot.transform.localPosition = Vector3.zero;
                }
                else
                {
                    //서랍이동
                    NextItem(true);
                    ShowUpDownArrowButton();
                }
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
        }
        else if (keys.CompareTo("D") == 0)
        {
            if (nSelectIndex == -1)
            {
                nSelectIndex = 0;
                SelectSetting(false);
                SelectTabAction(nSelectTabIndex, false);
                selectAnnouncement.SetActive(true);
            }
            else if (nSelectIndex == 0)
            {
                // Starting from Count - 1, the increment passes the end, so focus lands on item 0
                // at the top; with an empty list the index also becomes 0.
                nSelectItemIndex = packages.Count - 1;
                nSelectIndex = 1;
                selectAnnouncement.SetActive(false);
                SelectTabAction(nSelectTabIndex, true);
                nSelectItemIndex++;
                if (nSelectItemIndex > packages.Count - 1)
                {
                    //처음으로
                    nSelectItemIndex = 0;
                    m_goPackageRoot.transform.localPosition = Vector3.zero;

                    NextItem(true);
                    ShowUpDownArrowButton();
                }
                else
                {
                    //서랍이동
                    NextItem(false);
                    ShowUpDownArrowButton();
                }
            }
            else
            {
                // Past the last item, focus moves to the spinning settings icon, and the index
                // stays on the last package.
                nSelectItemIndex++;
                if (nSelectItemIndex > packages.Count - 1)
                {
                    //대시보드
                    nSelectIndex = -1;
                    nSelectItemIndex = packages.Count - 1;
                    SelectSetting(true);
                    SelectTabAction(nSelectTabIndex, false);
                    UnSelectItem();
                    m_goPackageRoot.transform.localPosition = Vector3.zero;
                }
                else
                {
                    //서랍이동
                    NextItem(false);
                    ShowUpDownArrowButton();
                }
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");

        }
        else if (keys.CompareTo("M") == 0)
        {
            // Bookmarks apply only while the list has focus.
            if (nSelectIndex == 0 || nSelectIndex == -1)
            {
                return;
            }
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            BookMarkCheck();
        }
        // This chain is separate from the one above, but each key string matches at most one
        // branch.
        if (keys.CompareTo("L") == 0)
        {
            OnChangeMenu(true);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
        }
        else if (keys.CompareTo("R") == 0)
        {
            OnChangeMenu(false);
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
        }
        else
        {
            if (keys.CompareTo("SLR") == 0)
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
                m_nRet = 2;
            }
        }
    }

    /// <summary>
    /// Clears every highlight first, so at most one item shows as selected.
    /// </summary>
    private void SelectItem()
    {
        UnSelectItem();
        // The item must be pooled, since an empty list creates none, and active, because pooled
        // items beyond the current list are reset and may be hidden.
        if (nSelectItemIndex < prefabPackageItems.Count && prefabPackageItems[nSelectItemIndex] != null && prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy)
        {
            prefabPackageItems[nSelectItemIndex].SelectItem();
        }
    }

    /// <summary>
    /// Only active items are touched; inactive pooled items keep their state.
    /// </summary>
    private void UnSelectItem()
    {
        for (int i = 0; i < prefabPackageItems.Count; i++)
        {
            if (prefabPackageItems[i].gameObject.activeInHierarchy)
            {
                prefabPackageItems[i].UnSelectItem();
            }
        }
    }

    /// <summary>
    /// True highlights the settings icon with strSelectColor and restarts its spin; false restores
    /// white, stops the spin and resets rotation and scale. The old spin is stopped first, so only
    /// one runs at a time.
    /// </summary>
    private void SelectSetting(bool select)
    {
        if (select)
        {
            m_imgSetting.color = HexToColor(strSelectColor);
            if (clockwise != null)
            {
                StopCoroutine(clockwise);
            }
            clockwise = StartCoroutine(CoClockwise());
        }
        else
        {
            m_imgSetting.color = Color.white;
            if (clockwise != null) StopCoroutine(clockwise);
            m_imgSetting.transform.localRotation = new Quaternion(0, 0, 0, 0);
            m_imgSetting.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Enlarges the icon by 1.5 and turns it about z at 50 degrees per second until SelectSetting
    /// stops it; only SelectSetting(false) restores the scale.
    /// </summary>
    private IEnumerator CoClockwise()
    {
        m_imgSetting.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        while (true)
        {
            yield return null;
            m_imgSetting.transform.Rotate((new Vector3(0, 0, -1)) * Time.deltaTime * 50);
        }
    }

    /// <summary>
    /// Steps nSelectIndex backwards through 2, 1, 0 and -1, wrapping -1 to 2. Entering 2 focuses
    /// the last package in a nine-item window ending on it, at 141 units per row: with 20 packages
    /// the root moves to y 141 * 11 = 1551, with top 11 and bottom 19.
    /// </summary>
    private void OnUpAction()
    {
        nSelectIndex--;
        if (nSelectIndex < -1)
        {
            nSelectIndex = 2;
        }
        if (nSelectIndex == 2)
        {
            nSelectItemIndex = packages.Count - 1;
            m_goPackageRoot.transform.localPosition = new Vector3(0, 141 * (nSelectItemIndex - 8), 0);
            nLastTopIndex = nSelectItemIndex - 8;
            nLastBottomIndex = nSelectItemIndex;
        }
        OnSelectIndex();
    }

    /// <summary>
    /// Steps nSelectIndex forwards: -1 to 0, 0 to 1, 1 to 2 and 2 back to 0; only a starting value
    /// of 3 gives -1. Entering 2 focuses the first package at the top, with window 0 to 8.
    /// </summary>
    private void OnDownAction()
    {
        nSelectIndex++;
        if (nSelectIndex > 3)
        {
            nSelectIndex = -1;
        }
        else if (nSelectIndex > 2)
        {
            nSelectIndex = 0;
        }
        if (nSelectIndex == 2)
        {
            nSelectItemIndex = 0;
            m_goPackageRoot.transform.localPosition = Vector3.zero;
            nLastTopIndex = 0;
            nLastBottomIndex = 8;
        }
        OnSelectIndex();
    }

    /// <summary>
    /// With the tabs focused (1) it moves to the previous tab, wrapping 0 to 2, and starts a sort.
    /// With an item focused (2) it toggles that item's bookmark if the item is active.
    /// </summary>
    private void OnLeftAction()
    {
        if (nSelectIndex == 1)
        {
            nSelectTabIndex--;
            if (nSelectTabIndex < 0)
            {
                nSelectTabIndex = 2;
            }
            StartCoroutine(ChangeTab(nSelectTabIndex));
            return;
        }
        if (nSelectIndex == 2 && prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy)
        {
            if (prefabPackageItems[nSelectItemIndex].bookmark)
            {
                prefabPackageItems[nSelectItemIndex].BookMakrCheck(false, true);
                return;
            }
            prefabPackageItems[nSelectItemIndex].BookMakrCheck(true, true);
        }
    }

    /// <summary>
    /// Mirror of OnLeftAction that moves to the next tab, wrapping 2 to 0. From 0 it only advances
    /// the focus index to 1 and does not update the highlights.
    /// </summary>
    private void OnRightAction()
    {
        if (nSelectIndex == 0)
        {
            nSelectIndex++;
            return;
        }
        if (nSelectIndex == 1)
        {
            nSelectTabIndex++;
            if (nSelectTabIndex > 2)
            {
                nSelectTabIndex = 0;
            }
            StartCoroutine(ChangeTab(nSelectTabIndex));
            return;
        }
        if (nSelectIndex == 2 && prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy)
        {
            if (prefabPackageItems[nSelectItemIndex].bookmark)
            {
                prefabPackageItems[nSelectItemIndex].BookMakrCheck(false, true);
                return;
            }
            prefabPackageItems[nSelectItemIndex].BookMakrCheck(true, true);
        }
    }

    private void OnChangeMenu(bool left)
    {
        // On the left, ChangeTab is started once with the raw index, which may be -1 and is then
        // ignored, and again with the corrected index, so a sort may run twice.
        if (left)
        {
            nSelectTabIndex--;
            nSelectIndex = 1;
            SelectSetting(false);
            selectAnnouncement.SetActive(false);
            StartCoroutine(ChangeTab(nSelectTabIndex));
            if (nSelectTabIndex < 0)
            {
                nSelectTabIndex = 2;
                StartCoroutine(ChangeTab(nSelectTabIndex));
                return;
            }
            StartCoroutine(ChangeTab(nSelectTabIndex));
            return;
        }
        // Moving right wraps 2 to 0 and starts ChangeTab once. Both directions put focus on the
        // list and turn off the settings and banner highlights.
        nSelectTabIndex++;
        nSelectIndex = 1;
        SelectSetting(false);
        selectAnnouncement.SetActive(false);
        if (nSelectTabIndex > 2)
        {
            nSelectTabIndex = 0;
            StartCoroutine(ChangeTab(nSelectTabIndex));
            return;
        }
        StartCoroutine(ChangeTab(nSelectTabIndex));
    }

    /// <summary>
    /// Toggles the bookmark of the focused item when it is active; inactive items are skipped.
    /// </summary>
    private void BookMarkCheck()
    {
        if (prefabPackageItems[nSelectItemIndex].gameObject.activeInHierarchy)
        {
            if (prefabPackageItems[nSelectItemIndex].bookmark)
            {
                prefabPackageItems[nSelectItemIndex].BookMakrCheck(false, true);
                return;
            }
            prefabPackageItems[nSelectItemIndex].BookMakrCheck(true, true);
        }
    }

    /// <summary>
    /// Refreshes highlights for the mapping used by OnUpAction and OnDownAction: 0 lights the
    /// settings icon, 1 relights the current tab without sorting and 2 highlights the focused item;
    /// other values only clear highlights. The ChangeTab(-1) and ChangeTab(-2) calls return after
    /// one frame and change nothing.
    /// </summary>
    private void OnSelectIndex()
    {
        SelectSetting(false);
        if (nSelectIndex != 2)
        {
            StartCoroutine(ChangeTab(-1));
        }
        else
        {
            StartCoroutine(ChangeTab(-2));
        }
        UnSelectItem();
        if (nSelectIndex == 0)
        {
            SelectSetting(true);
            return;
        }
        if (nSelectIndex == 1)
        {
            StartCoroutine(ChangeTab(nSelectTabIndex, false));
            return;
        }
        if (nSelectIndex == 2)
        {
            SelectItem();
        }
    }

    /// <summary>
    /// Returns the last result code without clearing it, so every poll sees the same value until
    /// this class resets it.
    /// </summary>
    public int Proc()
    {
        return m_nRet;
    }

    /// <summary>
    /// Works over several frames. After one frame it shows only the background of tab sort and
    /// lights that tab; after another, if change is true, it starts
    /// PackageManager.SortPackageList(sort). -1 and -2 end after the first frame with no effect;
    /// any other value must be 0 to 2 for SelectTabAction.
    /// </summary>
    private IEnumerator ChangeTab(int sort, bool change = true)
    {
        yield return null;
        if (sort == -1)
        {
            yield break;
        }
        else if (sort == -2)
        {
            yield break;
        }
        for (int i = 0; i < m_goTabBackgroundImages.Length; i++)
        {
            if (i == sort)
            {
                m_goTabBackgroundImages[i].SetActive(true);
            }
            else
            {
                m_goTabBackgroundImages[i].SetActive(false);
            }
        }
        SelectTabAction(sort, true);
        yield return null;
        if (change)
        {
            StartCoroutine(Singleton<PackageManager>.Instance.SortPackageList(sort));
        }

        yield break;
    }

    /// <summary>
    /// Reads four hex byte pairs in the order red, green, blue, alpha; the string needs at least
    /// eight characters, or Substring throws. For example, 80FF0040 gives Color32(128, 255, 0, 64).
    /// </summary>
    public Color HexToColor(string hex)
    {
        byte byte_R = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte byte_G = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte byte_B = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        byte byte_A = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
        return new Color32(byte_R, byte_G, byte_B, byte_A);
    }
    
    /// <summary>
    /// Starts or stops the blocking overlay. Starting sets the text, txt or strIsRunContent when
    /// txt is null, and restarts CoLoadingProgess, which shows the overlay and spins until
    /// bIsCheckRun turns false. Stopping clears bIsCheckRun, so a running spinner hides the overlay
    /// on its next frame; this method hides it directly only if no spinner was ever started.
    /// </summary>
    public void PackageCheck(bool start, string txt = null)
    {
        bIsCheckRun = start;
        if (bIsCheckRun)
        {
            if (txt == null)
            {
                m_goRunText.text = strIsRunContent;
            }
            else
            {
                m_goRunText.text = txt;
            }
            if (coLoadingProgess != null)
            {
                StopCoroutine(coLoadingProgess);
            }
            coLoadingProgess = StartCoroutine(CoLoadingProgess());
        }
        else if (coLoadingProgess == null)
        {
            m_goPackageCheck.SetActive(false);
        }
    }

    /// <summary>
    /// Applies PackageCheck after 3 seconds; a new call restarts the timer. Two calls one second
    /// apart therefore give a single change, 3 seconds after the second call.
    /// </summary>
    public void DelayPackageCheck(bool start, string txt = null)
    {
        if (coCheckTimer != null)
        {
            StopCoroutine(coCheckTimer);
        }
        coCheckTimer = StartCoroutine(CheckTimer(3.0f, start, txt));
    }

    /// <summary>
    /// Adds up frame times instead of using WaitForSeconds, so the check runs on the first frame at
    /// or past the limit.
    /// </summary>
    private IEnumerator CheckTimer(float time, bool start, string txt)
    {
        float ftime = 0f;
        while (ftime < time)
        {
            ftime += Time.deltaTime;
            yield return null;
        }
        PackageCheck(start, txt);
        yield break;
    }

    private IEnumerator CoLoadingProgess()
    {
        m_goPackageCheck.SetActive(true);
        while (bIsCheckRun)
        {
            m_goLodingImage.transform.Rotate(0f, 0f, -300f * Time.deltaTime);
            yield return null;
        }
        m_goPackageCheck.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Same spinner as CoLoadingProgess, but not stored in coLoadingProgess, so PackageCheck cannot
    /// restart it; it ends when bIsCheckRun turns false.
    /// </summary>
    private IEnumerator CoLoadingUSBUpdate()
    {
        m_goPackageCheck.SetActive(true);
        while (bIsCheckRun)
        {
            m_goLodingImage.transform.Rotate(0f, 0f, -300f * Time.deltaTime);
            yield return null;
        }
        m_goPackageCheck.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Hides the panel and shows the run error on the notice page, which returns to the command
    /// post state. NoticeButtonSelect receives the chosen button.
    /// </summary>
    public void SetRunErrorNotice()
    {
        SetActive(false);
        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(strRunError);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(0); // 확인 버튼만 , 5 = 확인버튼 + 뒤로가기버튼
        Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.COMMANDPOST);
        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(new LauncherUINoticePage.OnCallbackRet(NoticeButtonSelect));
    }

    /// <summary>
    /// Shows the panel again only for result 10; any other value leaves it hidden.
    /// </summary>
    private void NoticeButtonSelect(int select)
    {
        if (select == 10)
        {
            SetActive(true);
        }
    }

    /// <summary>
    /// Unlights all three tabs, then lights tab k when on is true; k is used only in that case and
    /// must be 0 to 2. The arrows are refreshed either way.
    /// </summary>
    private void SelectTabAction(int k, bool on)
    {
        for (int i = 0; i < 3; i++)
        {
            m_gosTabOn[i].SetActive(false);
            m_gosTabOff[i].SetActive(true);
        }
        if (on) {
            m_gosTabOn[k].SetActive(true);
            m_gosTabOff[k].SetActive(false);
        }

        ShowUpDownArrowButton();
    }

    private void ShowUpDownArrowButton()
    {
        StartCoroutine(CheckPosition());
    }

    /// <summary>
    /// Sets arrow visibility one frame after a move, comparing the root's y with its height using a
    /// 10 unit margin. At the top the up arrow hides, and the down arrow shows only with 10 or more
    /// packages; at the bottom only the up arrow shows; in between both show. With a height of
    /// 3000, y 2995 counts as the bottom. packages must already be set whenever the root is at the
    /// top.
    /// </summary>
    private IEnumerator CheckPosition()
    {
        yield return null;
        float tabY = m_goPackageRoot.transform.localPosition.y;
        float tabHeight = (m_goPackageRoot.transform as RectTransform).sizeDelta.y;
        if (tabY <= 10)
        {
            if (m_gosArrowButtons[0].activeSelf)
            {
                m_gosArrowButtons[0].SetActive(false);
            }
            if (packages.Count < 10)
            {
                if (m_gosArrowButtons[1].activeSelf)
                {
                    m_gosArrowButtons[1].SetActive(false);
                }
            }
            else
            {
                if (!m_gosArrowButtons[1].activeSelf)
                {
                    m_gosArrowButtons[1].SetActive(true);
                }
            }
        }
        else if (tabY >= tabHeight - 10)
        {
            if (m_gosArrowButtons[1].activeSelf)
            {
                m_gosArrowButtons[1].SetActive(false);
            }
            if (!m_gosArrowButtons[0].activeSelf)
            {
                m_gosArrowButtons[0].SetActive(true);
            }
        }
        else
        {
            if (!m_gosArrowButtons[0].activeSelf)
            {
                m_gosArrowButtons[0].SetActive(true);
            }
            if (!m_gosArrowButtons[1].activeSelf)
            {
                m_gosArrowButtons[1].SetActive(true);
            }
        }
    }
}
