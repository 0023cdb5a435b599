using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the command post's content list, added by LauncherUICommandPost to each copy of the
/// prefab Prefab/UserPackageGame. Rows are pooled: ResetItem hides a row, SetItem fills and shows
/// it. Children of the prefab: "Background Image", "Thumbnail Image", "Name Text",
/// "Bookmark Image", "Select Image".
/// </summary>
public class PrefabPackageItem : MonoBehaviour
{
    private Image m_imgBackground;
    private Image m_imgThumbnail;
    private Text m_txtName;
    private Image m_imgBookmark;
    private GameObject m_goSelectImage;

    // [0] 즐겨찾기 켜짐, [1] 꺼짐
    private Sprite[] m_spritesBookmark;
    // 줄 배경 두 가지 (짝수, 홀수 줄)
    private Sprite[] m_spritesBackground;

    private PackageInformation m_info;

    // 목록에서의 순서. 터치한 줄을 커맨드 포스트의 선택 번호로 바꿀 때 쓴다.
    public int index { get; private set; } = -1;

    public bool bookmark { get; private set; }

    private void Awake()
    {
        FindChildren();
    }

    private void FindChildren()
    {
        m_imgBackground = transform.Find("Background Image").GetComponent<Image>();
        m_imgThumbnail = transform.Find("Thumbnail Image").GetComponent<Image>();
        m_txtName = transform.Find("Name Text").GetComponent<Text>();
        m_imgBookmark = transform.Find("Bookmark Image").GetComponent<Image>();
        m_goSelectImage = transform.Find("Select Image").gameObject;
    }

    public void SetSprite(Sprite[] bookmarkImages, Sprite[] backgroundImages)
    {
        if (m_imgBackground == null)
        {
            FindChildren();
        }
        m_spritesBookmark = bookmarkImages;
        m_spritesBackground = backgroundImages;
    }

    /// <summary>
    /// Empties the row and hides it; a pooled row beyond the current list stays hidden.
    /// </summary>
    public void ResetItem()
    {
        m_info = null;
        index = -1;
        bookmark = false;
        m_imgThumbnail.sprite = null;
        m_txtName.text = "";
        m_goSelectImage.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the package in row i. Rows sit one LauncherUICommandPost.vector3Move (165) apart
    /// under the list root, the step by which the command post scrolls the list.
    /// </summary>
    public void SetItem(int i, PackageInformation info)
    {
        m_info = info;
        index = i;
        m_imgThumbnail.sprite = info.sprite;
        m_txtName.text = info.name;
        BookMakrCheck(info.book, false);
        transform.localPosition = -LauncherUICommandPost.Instance.vector3Move * i;
        gameObject.SetActive(true);
    }

    public void SetBackground(int n)
    {
        m_imgBackground.sprite = m_spritesBackground[n];
    }

    public void SelectItem()
    {
        m_goSelectImage.SetActive(true);
    }

    public void UnSelectItem()
    {
        m_goSelectImage.SetActive(false);
    }

    /// <summary>
    /// Network games (MASTER / SLAVE builds) open the master command page to choose the build;
    /// other contents are run by PackageManager, which checks that the content is registered.
    /// </summary>
    public void RunItem()
    {
        if (m_info == null)
        {
            return;
        }
        if ((m_info.name.Contains("(MASTER)") || m_info.name.Contains("(SLAVE)"))
            && PackageManager.Instance.listNetPackageInformation != null)
        {
            string key = m_info.name.Replace("(MASTER)", "").Replace("(SLAVE)", "");
            if (PackageManager.Instance.GetPackage(key, 2) != null)
            {
                LauncherUIMasterCommand.Instance.SetImages(key);
                LauncherUIMasterCommand.Instance.StartShow();
                // Proc 10: LauncherMainScript moves to MASTERCOMMAND.
                LauncherUICommandPost.Instance.MasterSlaveShow(true);
                return;
            }
        }
        PackageManager.Instance.RunItem(m_info.name, m_info.package);
    }

    /// <summary>
    /// Turns the bookmark on or off; with save, PackageManager keeps it in package.bin.
    /// </summary>
    public void BookMakrCheck(bool on, bool save)
    {
        bookmark = on;
        m_imgBookmark.sprite = m_spritesBookmark[on ? 0 : 1];
        if (m_info == null)
        {
            return;
        }
        m_info.book = on;
        if (save)
        {
            PackageManager.Instance.BookmarkCheck(m_info.name, on);
        }
    }
}
