/*
 * Drives the launcher panel that offers a master package, a slave package and a back button for
 * one network key. StartA caches the panel's title, master and slave images plus the three
 * highlight objects, SetImages fills them from PackageManager slots 0, 1 and 2, and StartShow
 * highlights the first available entry and shows the panel. Clicks and keypad input move a shared
 * selection index over 0 master, 1 slave and 2 back. Choosing a package runs it through
 * PackageManager, while choosing back sets the result that Proc reports as 2. Close hides the
 * panel and clears both packages and the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class LauncherUIMasterCommand : Singleton<LauncherUIMasterCommand>
{
    private GameObject m_goMasterCommandPanel;
    /// <summary>
    /// Highlight objects indexed the same way as nSelectIndex (0 master, 1 slave, 2 back), so
    /// SelectIndex can switch one on directly.
    /// </summary>
    private GameObject[] m_goSelectImages;

    /// <summary>
    /// Index 0 is the title image, 1 the master image and 2 the slave image.
    /// </summary>
    private Image[] images;

    private int nSelectIndex = 0;
    /// <summary>
    /// Result polled through Proc: 2 means back was chosen or FocusClose was called, and 0 means no
    /// result yet.
    /// </summary>
    private int m_nRet = 0;

    /// <summary>
    /// Set by SetImages and read by keypad navigation, which skips entries whose package is absent.
    /// </summary>
    private bool bIsMaster = false;
    private bool bIsSalve = false;

    private PackageInformation masterPackage;
    private PackageInformation slavePackage;

    public void StartA()
    {
        m_goMasterCommandPanel = GameObject.Find("Network Packages");

        images = new Image[3];
        images[0] = m_goMasterCommandPanel.transform.Find("Title GameObject/Title Image").GetComponent<Image>();
        images[1] = m_goMasterCommandPanel.transform.Find("NetGame Object/Mater Image").GetComponent<Image>();
        images[2] = m_goMasterCommandPanel.transform.Find("NetGame Object/Slave Image").GetComponent<Image>();
        images[1].gameObject.SetActive(false);
        images[2].gameObject.SetActive(false);
        //Mater Image 안에 있는 Mater Select Image
        m_goSelectImages = new GameObject[3];
        m_goSelectImages[0] = images[1].transform.Find("Mater Select Image").gameObject;
        m_goSelectImages[1] = images[2].transform.Find("Slave Select Image").gameObject;
        m_goSelectImages[2] = m_goMasterCommandPanel.transform.Find("Network Back Btn Image/Network Back Select Image").gameObject;

        // Moves the panel to its parent's origin and starts with no highlight; StartShow picks one
        // later.
        m_goMasterCommandPanel.transform.localPosition = Vector3.zero;
        AllUnselect();
    }

    private void AllUnselect()
    {
        for (int i = 0; i < m_goSelectImages.Length; i++)
        {
            m_goSelectImages[i].SetActive(false);
        }
    }

    public void SetImages(string key)
    {
        // Slot 0 of the key is the master package; when it is absent its image is hidden and
        // bIsMaster is cleared so the U and D keys skip it.
        object package = PackageManager.Instance.GetPackage(key, 0);
        if(package != null)
        {
            masterPackage = package as PackageInformation;
            images[1].sprite = masterPackage.sprite;
            images[1].gameObject.SetActive(true);
            bIsMaster = true;
        }
        else
        {
            images[1].gameObject.SetActive(false);
            bIsMaster = false;
        }
        package = PackageManager.Instance.GetPackage(key, 1);
        if (package != null)
        {
            slavePackage = package as PackageInformation;
            images[2].sprite = slavePackage.sprite;
            images[2].gameObject.SetActive(true);
            bIsSalve = true;
        }
        else
        {
            images[2].gameObject.SetActive(false);
            bIsSalve = false;
        }
        package = PackageManager.Instance.GetPackage(key, 2);
        NetPackageInformation net = package as NetPackageInformation;
        images[0].sprite = net.titlesprite;
		images[0].SetNativeSize();
    }

    public void SetActive(bool isActive)
    {
        InputDisplay.Instance.Clear();
        m_goMasterCommandPanel.SetActive(isActive);
    }

    public void StartShow()
    {
        // Picks the first present entry in the order master, slave, back; for example, no master
        // but a slave gives index 1.
        m_nRet = 0;
        AllUnselect();
        if (masterPackage != null)
        {
            nSelectIndex = 0;
        }
        else if (slavePackage != null)
        {
            nSelectIndex = 1;
        }
        else
        {
            nSelectIndex = 2;
        }
        m_goSelectImages[nSelectIndex].SetActive(true);
        SetActive(true);
    }

    public void Close()
    {
        SetActive(false);
        // Tells the command post to drop the master and slave view before both package references
        // are cleared.
        LauncherUICommandPost.Instance.MasterSlaveShow(false);
        masterPackage = null;
        slavePackage = null;
        m_nRet = 0;
    }

    public bool UIOnClick(float x, float y)
    {
        // Input is ignored while the panel is hidden or while the command post's package check
        // object is showing.
        if (m_goMasterCommandPanel.activeInHierarchy == false)
        {
            return false;
        }
        if(LauncherUICommandPost.Instance.m_goPackageCheck.activeSelf == true)
        {
            return false;
        }
        // Each hit object is tested in order and the first whose name matches an entry wins;
        // Contains also matches the select-image children, so a hit on "Mater Select Image" counts
        // as the master.
        GameObject[] objs = MHGameObjectManager.GetClickedObjects2D(new Vector2(x, y), Camera.main);
        InputDisplay.Instance.Display(x, y);

        // A click that hits nothing plays the miss sound and reports false.
        if (objs == null)
        {
            AudioPlayer.Instance.Play("MissA", "MissA1");
            return false;
        }
        for (int i = 0; i < objs.Length; i++)
        {
            if (objs[i].name.Contains("Mater Image"))
            {
                AudioPlayer.Instance.Play("Etc", "Button");
                nSelectIndex = 0;
                SelectIndex();
                PackageManager.Instance.RunItem(masterPackage.name, masterPackage.package);
                return true;
            }
            else if (objs[i].name.Contains("Slave Image"))
            {
                AudioPlayer.Instance.Play("Etc", "Button");
                nSelectIndex = 1;
                SelectIndex();
                PackageManager.Instance.RunItem(slavePackage.name, slavePackage.package);
                return true;
            }
            else if (objs[i].name.Contains("Network Back Btn Image"))
            {
                AudioPlayer.Instance.Play("Etc", "Button");
                nSelectIndex = 2;
                SelectIndex();
                // Back only records the result, and the caller sees it through Proc.
                m_nRet = 2;
                return true;
            }
        }
        return false;
    }

    public void OnKeypadBegan(string keys)
    {
        if (m_goMasterCommandPanel.activeInHierarchy == false)
        {
            return;
        }
        if (LauncherUICommandPost.Instance.m_goPackageCheck.activeSelf == true)
        {
            return;
        }
        // S acts on the highlighted entry, the same as clicking it.
        if (keys.CompareTo("S") == 0)
        {
            AudioPlayer.Instance.Play("Etc", "Button");
            OnSelectItem();
            return;
        }
        if (keys.CompareTo("U") == 0)
        {
            AudioPlayer.Instance.Play("Etc", "Move");
            // Up skips absent entries and wraps below 0 to back. From 2 with no slave it goes to 0
            // if a master exists, otherwise to -1 and then 2. From 1 with no master it reaches -1
            // and wraps to 2.
            nSelectIndex--;
            if(nSelectIndex == 0)
            {
                if (!bIsMaster)
                    nSelectIndex--;
            }
            else if(nSelectIndex == 1)
            {
                if (!bIsSalve)
                    nSelectIndex -= bIsMaster ? 1 : 2;
            }
            if(nSelectIndex < 0)
            {
                nSelectIndex = 2;
            }
            SelectIndex();
            return;
        }
        if (keys.CompareTo("D") == 0)
        {
            AudioPlayer.Instance.Play("Etc", "Move");
            // Down skips a missing slave, and when it wraps past 2 it lands on 0, or on 1 if there
            // is no master, or back on 2 if neither exists.
            nSelectIndex++;
            if (nSelectIndex == 1)
            {
                if (!bIsSalve)
                    nSelectIndex++;
            }
            if (nSelectIndex > 2)
            {
                nSelectIndex = 0;
                if (!bIsMaster)
                    nSelectIndex += bIsSalve ? 1 : 2;
            }
            SelectIndex();
            return;
        }
    }

    private void SelectIndex()
    {
        // Clears all three highlights before lighting the one at nSelectIndex, which has to be 0
        // to 2.
        AllUnselect();
        m_goSelectImages[nSelectIndex].SetActive(true);
    }

    private void OnSelectItem()
    {
        // Indices 0 and 1 run their package, while index 2 only sets the back result.
        if(nSelectIndex == 0)
        {
            PackageManager.Instance.RunItem(masterPackage.name, masterPackage.package);
        }
        else if (nSelectIndex == 1)
        {
            PackageManager.Instance.RunItem(slavePackage.name, slavePackage.package);
        }
        else if (nSelectIndex == 2)
        {
            m_nRet = 2;
        }
    }

    public int Proc()
    {
        // Returns 2 once back or FocusClose has been requested, otherwise 0.
        return m_nRet;
    }

    internal void FocusClose()
    {
        // Requests the same result as choosing back, without touching the highlight.
        m_nRet = 2;
    }
}
