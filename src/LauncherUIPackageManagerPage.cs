/*
 * Runs the content-management page. SetItems copies PackageManager's install list into a local
 * snapshot and fills pooled rows. SelectIndex marks one row or the back button and scrolls the
 * list, and touches (UIOnClick) or keys (OnKeypadBegan) move that choice. Choosing a row puts a
 * question on the notice page; its confirm callback starts the work on the update page and locks
 * input through bIsItemRun. StartShow, which the update page calls when done, lifts the lock, as
 * does CoItemRun after 3 s idle; StartA must run before any other method, since they all use the
 * objects it finds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Content manager (settings, CONTENT MANAGEMENT): lists PackageManager.listPackageInstallInformation
/// with thumbnails, one row per content this cabinet may have, installed or not. Choosing a row asks
/// on the notice page, then installs or uninstalls it through LauncherUIUpdatePage.InstallPackageItem
/// (PackageManager.InstallItem / RemoveItem); the update page shows the work and opens this page
/// again (StartShow) when it is done. U/D move among the rows and the back button, S chooses;
/// Proc returns 1 for back to the settings.
/// Objects: "PackageManagerUIPanel" {"Item View/Viewport/Item Root", "Back Btn Image/Back Select Image",
/// "Info Text"}; rows are copies of Prefab/PackageInstallItem {"Thumbnail Image", "Name Text",
/// "State Text", "Select Image"} named "InstallItem 000"...
/// </summary>
public class LauncherUIPackageManagerPage : Singleton<LauncherUIPackageManagerPage>
{
    private GameObject m_goPackageManagerPanel;
    private GameObject m_goItemRoot;
    private GameObject m_goItemPrefab;
    private GameObject m_goBackSelectImage;
    private Text m_txtInfo;

    // 줄 오브젝트 (재사용), 이름은 "InstallItem 000"
    private List<GameObject> m_listItems = new List<GameObject>();
    /// <summary>
    /// Snapshot taken in SetItems; row indexes, row names and nSelectIndex all refer to it, so
    /// changes in PackageManager's list show only after the next SetItems.
    /// </summary>
    private List<PackageInstallInformation> packages = new List<PackageInstallInformation>();

    // 0..Count-1 은 목록의 줄, Count 는 뒤로 버튼
    private int nSelectIndex;
    /// <summary>
    /// Index of the first row in view; SelectIndex keeps it within 0 to max(0, Count - 7).
    /// </summary>
    private int nTopIndex;
    /// <summary>
    /// Read by Proc: 0 stays on this page, 1 goes back; StartShow and Close reset it to 0.
    /// </summary>
    private int m_nRet;

    // 설치/삭제를 시작한 뒤 끝날 때까지 입력을 막는다.
    private bool bIsItemRun;
    /// <summary>
    /// The row waiting on the notice page's answer; the callback gets only a button code, so the
    /// item is kept here.
    /// </summary>
    private PackageInstallInformation askItem;

    private Coroutine coThumbnail;
    private Coroutine coItemRun;
    /// <summary>
    /// One shared 0.2 s wait: the thumbnail poll interval and the delay before the touch mark
    /// hides.
    /// </summary>
    private WaitForSeconds wait = new WaitForSeconds(0.2f);

    // 한 화면에 보이는 줄 수, 줄 간격 (커맨드 포스트와 같은 165)
    private const int VISIBLE_ITEM_COUNT = 7;
    /// <summary>
    /// Row i sits at -i times this under Item Root, and the root is raised by nTopIndex times it,
    /// so the top row in view takes row 0's place.
    /// </summary>
    public Vector3 vector3Move = new Vector3(0f, 165f, 0f);

    /// <summary>
    /// {0} takes the package name; the uninstall question is used for installed items.
    /// </summary>
    private string strInstallAsk = "WOULD YOU LIKE TO INSTALL\n{0}?";
    private string strUninstallAsk = "WOULD YOU LIKE TO UNINSTALL\n{0}?";
    private string strNoContent = "THERE IS NO CONTENT TO MANAGE.";
    private string strUninstallError = "IT CANNOT\nBE UNINSTALLED.";
    private string strInstalled = "INSTALLED";
    private string strNotInstalled = "NOT INSTALLED";

    public void StartA()
    {
        m_goPackageManagerPanel = GameObject.Find("PackageManagerUIPanel");
        m_goPackageManagerPanel.transform.localPosition = Vector3.zero;
        m_goItemRoot = m_goPackageManagerPanel.transform.Find("Item View/Viewport/Item Root").gameObject;
        m_goItemPrefab = Resources.Load("Prefab/PackageInstallItem") as GameObject;
        m_goBackSelectImage = m_goPackageManagerPanel.transform.Find("Back Btn Image/Back Select Image").gameObject;
        m_txtInfo = m_goPackageManagerPanel.transform.Find("Info Text").GetComponent<Text>();
        m_goBackSelectImage.SetActive(false);
        m_nRet = 0;
    }

    public void SetActive(bool isActive)
    {
        // Clears the touch marks on every show and hide, including the hide in AskItem.
        SingletonA<InputDisplay>.Instance.Clear();
        m_goPackageManagerPanel.SetActive(isActive);
    }

    public bool GetActive()
    {
        return m_goPackageManagerPanel.activeSelf;
    }

    /// <summary>
    /// Shows the list as PackageManager holds it now; also called by the update page when an
    /// install or uninstall started here has ended.
    /// </summary>
    public void StartShow()
    {
        m_nRet = 0;
        bIsItemRun = false;
        if (coItemRun != null)
        {
            StopCoroutine(coItemRun);
            coItemRun = null;
        }
        SetActive(true);
        SetItems();
        // If the list shrank since the last visit the index could point past the end, so it is
        // pulled to Count, the back button; e.g. row 4 of 5 chosen, then 3 rows left: the back
        // button is chosen.
        if (nSelectIndex > packages.Count)
        {
            nSelectIndex = packages.Count;
        }
        SelectIndex();
        if (coThumbnail != null)
        {
            StopCoroutine(coThumbnail);
        }
        // Stopped before restarting, so only one thumbnail poll runs at a time.
        coThumbnail = StartCoroutine(CoThumbnailCheck());
    }

    public void Close()
    {
        m_nRet = 0;
        bIsItemRun = false;
        askItem = null;
        // Unlike StartShow, Close forgets the choice, so the next visit starts on row 0.
        nSelectIndex = 0;
        if (coThumbnail != null)
        {
            StopCoroutine(coThumbnail);
            coThumbnail = null;
        }
        if (coItemRun != null)
        {
            StopCoroutine(coItemRun);
            coItemRun = null;
        }
        SetActive(false);
    }

    private void SetItems()
    {
        packages.Clear();
        if (PackageManager.Instance.listPackageInstallInformation != null)
        {
            packages.AddRange(PackageManager.Instance.listPackageInstallInformation);
        }
        for (int i = 0; i < packages.Count; i++)
        {
            // Rows are made one at a time as i reaches the pool size, so row i always carries the
            // number i in its name.
            if (m_listItems.Count == i)
            {
                CreateItem(i);
            }
            GameObject goItem = m_listItems[i];
            goItem.SetActive(true);
            goItem.transform.localPosition = -vector3Move * i;
            goItem.transform.Find("Thumbnail Image").GetComponent<Image>().sprite = packages[i].sprite;
            goItem.transform.Find("Name Text").GetComponent<Text>().text = packages[i].name;
            goItem.transform.Find("State Text").GetComponent<Text>().text = packages[i].install ? strInstalled : strNotInstalled;
            goItem.transform.Find("Select Image").gameObject.SetActive(false);
        }
        // Rows past the list stay in the pool, hidden, for a later, longer list.
        for (int i = packages.Count; i < m_listItems.Count; i++)
        {
            m_listItems[i].SetActive(false);
        }
        m_txtInfo.text = packages.Count == 0 ? strNoContent : "";
    }

    private void CreateItem(int i)
    {
        GameObject goItem = Object.Instantiate(m_goItemPrefab, m_goItemRoot.transform);
        // 터치한 줄은 이름의 번호로 찾는다.
        goItem.name = string.Format("InstallItem {0:D3}", i);
        m_listItems.Add(goItem);
    }

    // 썸네일은 PackageManager 가 나중에 받아 오므로 보이는 동안 채워 넣는다.
    private IEnumerator CoThumbnailCheck()
    {
        while (true)
        {
            yield return wait;
            // Bounded by both counts; the loop never ends by itself and stops only through
            // StopCoroutine in StartShow or Close.
            for (int i = 0; i < packages.Count && i < m_listItems.Count; i++)
            {
                Image image = m_listItems[i].transform.Find("Thumbnail Image").GetComponent<Image>();
                if (image.sprite != packages[i].sprite)
                {
                    image.sprite = packages[i].sprite;
                }
            }
        }
    }

    private void SelectIndex()
    {
        for (int i = 0; i < packages.Count; i++)
        {
            m_listItems[i].transform.Find("Select Image").gameObject.SetActive(i == nSelectIndex);
        }
        // Count itself stands for the back button, which has no row.
        m_goBackSelectImage.SetActive(nSelectIndex == packages.Count);

        // 선택한 줄이 보이도록 목록을 올리고 내린다.
        if (nSelectIndex < packages.Count)
        {
            if (nSelectIndex < nTopIndex)
            {
                nTopIndex = nSelectIndex;
            }
            else if (nSelectIndex >= nTopIndex + VISIBLE_ITEM_COUNT)
            {
                nTopIndex = nSelectIndex - VISIBLE_ITEM_COUNT + 1;
            }
        }
        // The top is capped so the last page stays full; with 10 rows the top is at most 3, and
        // with 7 or fewer it is 0.
        if (nTopIndex > Mathf.Max(0, packages.Count - VISIBLE_ITEM_COUNT))
        {
            nTopIndex = Mathf.Max(0, packages.Count - VISIBLE_ITEM_COUNT);
        }
        m_goItemRoot.transform.localPosition = vector3Move * nTopIndex;
    }

    public bool UIOnClick(float x, float y)
    {
        if (!m_goPackageManagerPanel.activeInHierarchy)
        {
            return false;
        }
        GameObject[] objs = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);
        SingletonA<InputDisplay>.Instance.Display(x, y);
        StartCoroutine(SingletonA<InputDisplay>.Instance.HideObjcet(wait));
        if (objs == null)
        {
            SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
            return false;
        }
        // While work runs the touch mark still shows, but nothing is chosen and no miss sound
        // plays.
        if (bIsItemRun)
        {
            return false;
        }
        // Objects are checked in the order returned; the first back button or valid row wins.
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i].name.Contains("Back Btn Image"))
            {
                SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
                nSelectIndex = packages.Count;
                SelectIndex();
                m_nRet = 1;
                return true;
            }
            if (objs[i].name.StartsWith("InstallItem "))
            {
                int index;
                // A row number at or past Count is no choice and falls through to the miss sound.
                if (int.TryParse(objs[i].name.Split(' ')[1], out index) && index < packages.Count)
                {
                    SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
                    nSelectIndex = index;
                    SelectIndex();
                    AskItem(packages[index]);
                    return true;
                }
            }
        }
        SingletonA<AudioPlayer>.Instance.Play("MissA", "MissA1");
        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (!m_goPackageManagerPanel.activeInHierarchy || bIsItemRun)
        {
            return;
        }
        if (keys.CompareTo("S") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            if (nSelectIndex < packages.Count)
            {
                AskItem(packages[nSelectIndex]);
            }
            else
            {
                m_nRet = 1;
            }
        }
        else if (keys.CompareTo("U") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
            // Up from row 0 wraps to the back button (Count), and down from the back button wraps
            // to row 0; with 3 rows the cycle is 0, 1, 2, 3.
            nSelectIndex--;
            if (nSelectIndex < 0)
            {
                nSelectIndex = packages.Count;
            }
            SelectIndex();
        }
        else if (keys.CompareTo("D") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
            nSelectIndex++;
            if (nSelectIndex > packages.Count)
            {
                nSelectIndex = 0;
            }
            SelectIndex();
        }
        else if (keys.CompareTo("SM") == 0)
        {
            SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
            m_nRet = 1;
        }
    }

    private void AskItem(PackageInstallInformation item)
    {
        askItem = item;
        // This page is hidden while the question is up; NoticeButtonSelect shows it again.
        SetActive(false);
        Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.PACKAGEMANAGER);
        Singleton<LauncherUINoticePage>.Instance.SetCallbackRetEnded(NoticeButtonSelect);
        Singleton<LauncherUINoticePage>.Instance.StartShow(false);
        Singleton<LauncherUINoticePage>.Instance.SetNoticeText(string.Format(item.install ? strUninstallAsk : strInstallAsk, item.name));
        Singleton<LauncherUINoticePage>.Instance.SetNoticeButton(1);
    }

    // 알림 버튼: 11 확인, 10 취소 (취소는 알림 창이 스스로 닫는다)
    private void NoticeButtonSelect(int select)
    {
        PackageInstallInformation item = askItem;
        // Cleared at once, so a repeated callback finds no item and starts nothing.
        askItem = null;
        // Any code other than 11 or 10 only clears the item and leaves this page hidden.
        if (select == 11)
        {
            Singleton<LauncherUINoticePage>.Instance.Close();
            SetActive(true);
            if (item != null)
            {
                RunItem(item);
            }
        }
        else if (select == 10)
        {
            SetActive(true);
        }
    }

    private void RunItem(PackageInstallInformation item)
    {
        if (item.install)
        {
            // 설치 경로가 없으면 커맨드 포스트 목록에서 찾는다.
            string package = item.package;
            // Without a path of its own, an installed item takes the path of the same-named entry
            // in the installed list.
            if (string.IsNullOrEmpty(package) && PackageManager.Instance.listPackageInformation != null)
            {
                PackageInformation installed = PackageManager.Instance.listPackageInformation.Find(p => p.name.Equals(item.name));
                if (installed != null)
                {
                    package = installed.package;
                }
            }
            // An empty path or one without a backslash gets error notice 4 and takes no lock, so
            // input stays open.
            if (string.IsNullOrEmpty(package) || package.IndexOf('\\') < 0)
            {
                Singleton<LauncherUINoticePage>.Instance.SetLastState(GAME_STATE.PACKAGEMANAGER);
                Singleton<LauncherUINoticePage>.Instance.ErrorMessage(4, strUninstallError);
                return;
            }
            // The lock comes before the call; if the update page ends at once and calls StartShow,
            // that reset then comes after the lock rather than being undone by it.
            StartItemRun();
            // The two calls differ in the path they pass and in the last argument: false here for
            // the uninstall, true below for the install.
            Singleton<LauncherUIUpdatePage>.Instance.InstallPackageItem(item.name, package, false, false);
        }
        else
        {
            StartItemRun();
            Singleton<LauncherUIUpdatePage>.Instance.InstallPackageItem(item.name, item.package, false, true);
        }
    }

    private void StartItemRun()
    {
        bIsItemRun = true;
        if (coItemRun != null)
        {
            StopCoroutine(coItemRun);
        }
        coItemRun = StartCoroutine(CoItemRun());
    }

    /// <summary>
    /// An install or uninstall normally ends in StartShow (from the update page). When it ends
    /// without the update page (a server error notice, nothing to install), input comes back once
    /// this page has been in front for 3 s with neither the update page nor a notice up.
    /// </summary>
    private IEnumerator CoItemRun()
    {
        float fIdleTime = 0f;
        while (bIsItemRun)
        {
            yield return null;
            // The idle timer restarts whenever the update page is up or the launcher has left this
            // state, so only 3 s straight of this page alone in front count.
            if (Singleton<LauncherUIUpdatePage>.Instance.GetActive() || LauncherMainScript.eGAME_STATE != GAME_STATE.PACKAGEMANAGER)
            {
                fIdleTime = 0f;
                continue;
            }
            fIdleTime += Time.deltaTime;
            if (fIdleTime > 3f)
            {
                // The list is read again because the work may have changed PackageManager's list
                // before it failed.
                bIsItemRun = false;
                SetActive(true);
                SetItems();
                SelectIndex();
            }
        }
        // Reached only when the loop ends by itself; StartShow and Close clear the handle when
        // they stop it.
        coItemRun = null;
    }

    public int Proc()
    {
        return m_nRet;
    }
}
