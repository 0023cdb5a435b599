/*
 * Controls the wait panel shown during downloads, package installs and removals, and factory
 * resets. StartA must run first: it looks up the panel's texts and its three circle images, and it
 * builds the message table that the other methods index into. Showing the panel starts a coroutine
 * that spins the first and third circles until Close sets updateCompleted. SetText(text, type) and
 * SetDownload reopen the panel if it is hidden and restore the last message. DelayClose, Complete
 * and the removal coroutine show a result message, close the panel and hand over to the notice
 * page or the package manager page.
 */
using System.Collections;
using System.Net.Mime;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;

public class LauncherUIUpdatePage : Singleton<LauncherUIUpdatePage>
{
    private GameObject m_goWaitpage;

    private Text infoText;
    private float max = 0f;

    private string[] strTexts;

    private string nulls = "";

    private Image[] circleImages;

    public float fspeed1 = -300.0f;
    public float fspeed2 = 150.0f;

    private Text downloadCount;
    private Text downloadPercent;

    private bool downloadCompleted = false;

    /// <summary>
    /// Stop flag for CoUpdateProgress; setting it to true ends the spin loop on its next frame.
    /// </summary>
    private bool updateCompleted = false;

    /// <summary>
    /// Set by SetText(1) and read in Complete to choose the launcher-update notice, then cleared
    /// there.
    /// </summary>
    public bool bIsLauncherUpdate { get; private set; } = false;

    public Coroutine coUpdateProgress { get; private set; } = null;
    public void StartA()
    {
        m_goWaitpage = GameObject.Find("UpdateUIPanel");
        m_goWaitpage.transform.localPosition = Vector3.zero;
        infoText = m_goWaitpage.transform.Find("Info Text").GetComponent<Text>();
        circleImages = new Image[3];
        for (int i = 0; i < circleImages.Length; i++) 
        {
            circleImages[i] = m_goWaitpage.transform.Find(string.Format("Circle{0} Image", i+1)).GetComponent<Image>();
        }
        // Entries are used by index elsewhere: 0 and 1 for the launcher update; 3, 4, 6, 7 and 8
        // for package steps; 9 for completion; 10–12 for factory reset and install; 14 for the
        // long launcher-update notice.
        strTexts = new string[] {"LAUNCHER UPDATE DOWNLOAD" , "DOWNLOAD COMPLETE.\nTHE UPDATE WILL PROCEED ON THE NEXT BOOT.", "START CONTENT UPDATE.",
        "DOWNLOAD", "UPDATE PACKAGE", "CHECKING CONTENT", "INSTALL COMPLETE.",
        "INSTALLING", "DOWNLOAD COMPLETE", "DOWNLOAD AND UPDATE\nIS COMPLETE.", "FACTORY RESET PROGRESSING.",
        "FACTORY RESET COMPLETE.", "INSTALL BASIC CONTENT.\nDO NOT TURN OFF THE POWER.", "INITIALIZATION IS COMPLETE.",
        "DOWNLOAD AND\nUPDATE IS COMPLETE.\nI DOWNLOADED\nTHE LAUNCHER UPDATE FILE.\nTHE NEXT TIME THE SMT IS TURNED ON,\nTHE LAUNCHER UPDATE PROCEEDS.\n(IF YOU WANT TO UPDATE THE LAUNCHER IMMEDIATELY,\nSELECT CLOSE AND TURN THE SMT OFF AND ON)"};

        downloadCount = m_goWaitpage.transform.Find("Download Info Text").GetComponent<Text>();
        downloadPercent = m_goWaitpage.transform.Find("Download Percent Text").GetComponent<Text>();

        downloadCompleted = true;
        updateCompleted = true;
    }

    public void DownloadOnOff(bool value)
    {
        if(value)
        {
            downloadPercent.text = "0%";
            downloadCount.text = "0";
            downloadCount.gameObject.SetActive(true);
            downloadPercent.gameObject.SetActive(true);
            return;
        }

        downloadCount.gameObject.SetActive(false);
        downloadPercent.gameObject.SetActive(false);
        
    }

    public void SetTextDownloadPercent(float value)
    {
        // value is a 0–1 fraction; 0.456 becomes 45.6, which {0:0} rounds to "46 %".
        downloadPercent.text = string.Format("{0:0} %", value * 100);
        
    }

    public void UpdateDonwloadCount(int value)
    {
        // Shows progress against totalDownloadCount; for example, 3 of 10 reads "3 / 10".
        downloadCount.text = string.Format("{0} / {1}", value, totalDownloadCount);
    }

    public int currentDownloadCount;
    public int totalDownloadCount;

    public void LauncherUpdate(bool value)
    {
        // true hides the count text and false shows it; the percent text is left unchanged either
        // way.
        if(value)
        {
            downloadCount.gameObject.SetActive(false);
            return;
        }

        downloadCount.gameObject.SetActive(true);
    }

    public void SetActive(bool isActive)
    {
        m_goWaitpage.SetActive(isActive);
        // The input marker is cleared on both show and hide.
        InputDisplay.Instance.Clear();
    }
    public void StartShow()
    {
        SetActive(true);
        downloadCompleted = true;
        updateCompleted = true;
        // A running spinner is stopped before a new one starts, so repeated shows never stack
        // rotation coroutines.
        if (coUpdateProgress != null)
            StopCoroutine(coUpdateProgress);
        coUpdateProgress = StartCoroutine(CoUpdateProgress());
    }
    public void Close()
    {
        SetActive(false);
        updateCompleted = true;
        if (coUpdateProgress != null)
            StopCoroutine(coUpdateProgress);
        downloadCompleted = true;
    }

    public void SetText(string text)
    {
        infoText.text = text;
    }

    /// <summary>
    /// A hidden panel is reopened showing the previous message first. Type 0 starts a package
    /// message and remembers the name. Types 1, 2 and 3 reuse that name for installing, install
    /// complete and download complete. Any other type leaves the text unchanged. Each handled type
    /// stores its text in lastInfoText so a reopened panel can restore it.
    /// </summary>
    public void SetText(string text, int type)
    {
        if (!m_goWaitpage.activeSelf)
        {
            StartShow();
            infoText.text = lastInfoText;
        }

        if (type == 0)
        {
            infoText.text = $"{strTexts[3]} {text} {strTexts[4]}";
            packageName = text;
            lastInfoText = infoText.text;
        }
        else if (type == 1)
        {
            infoText.text = $"{packageName} {strTexts[7]}";
            lastInfoText = infoText.text;
        }
        else if (type == 2)
        {
            infoText.text = $"{packageName} {strTexts[6]}";
            lastInfoText = infoText.text;
        }
        else if (type == 3)
        {
            infoText.text = $"{packageName} {strTexts[8]}";
            lastInfoText = infoText.text;
            downloadCompleted = true;
        }
    }

    private string lastInfoText = "";

    private string packageName = "";

    public void CheckMessage()
    {
        
    }

    public void LauncherUpdateDownloadText()
    {
        infoText.text = strTexts[0];
    }

    public void LauncherDownloadCompleteText()
    {
        infoText.text = strTexts[1];
    }

    public void SetText(int index)
    {
        // Index 1 is the launcher download-complete message, so it also marks a launcher update
        // for Complete to report.
        if (index == 1)
            bIsLauncherUpdate = true;
        infoText.text = strTexts[index];
    }

    public void SetUpdatePackage(float p)
    {
    }

    /// <summary>
    /// p is unused; the call only reopens a hidden panel with its last message.
    /// </summary>
    public void SetDownload(float p)
    {
        if (!m_goWaitpage.activeSelf)
        {
            StartShow();
            infoText.text = lastInfoText;
        }
    }

    public bool firstUpdateCheck = false;

    public void DelayClose(bool reset = false)
    {
        // With no item check pending, the completion sequence runs, and a non-reset finish also
        // starts the package manager's install-data check alongside it. Otherwise the pending flag
        // is consumed and the package manager page opens immediately.
        if (!PackageManager.Instance.bIsItemCheck)
        {
            StartCoroutine(Complete(reset));
            if (!reset)
                StartCoroutine(PackageManager.Instance.OnInstallDataCheck()); 
        }
        else
        {
            PackageManager.Instance.bIsItemCheck = false;
            Close();
            LauncherUIPackageManagerPage.Instance.StartShow();
        }
        
    }

    /// <summary>
    /// A normal finish shows message 9 for 5 s and then 2 s more, 7 s in total. A reset shows
    /// message 11 for 2 s. The panel then closes and the notice page opens, using message 14
    /// instead of 9 when a launcher update was downloaded.
    /// </summary>
    public IEnumerator Complete(bool reset)
    {
        if (!reset)
        {
            infoText.text = strTexts[9];
            yield return new WaitForSeconds(5f);
        }    
        else
        {
            infoText.text = strTexts[11];
        }
        yield return new WaitForSeconds(2);
        Close();
        if(bIsLauncherUpdate)
            LauncherUINoticePage.Instance.StartShow(true);
        else
            LauncherUINoticePage.Instance.StartShow(false);
        LauncherUINoticePage.Instance.SetNoticeButton(0);
        if (!reset)
        {
            string str = strTexts[9];
            if (bIsLauncherUpdate)
            {
                // Cleared here so the next completion uses the ordinary message.
                bIsLauncherUpdate = false;
                str = strTexts[14];
                LauncherUINoticePage.Instance.SetNoticeText(str);
            }
            else
                LauncherUINoticePage.Instance.SetNoticeText(str);
                
            
        }
        else
            LauncherUINoticePage.Instance.SetNoticeText(strTexts[11]);
        
        yield break;
    }

    public void SetFactoryResetText()
    {
        infoText.text = strTexts[10];
    }

    public bool GetActive()
    {
        return m_goWaitpage.activeSelf;
    }

    public void SetFactoryInstallText()
    {
        infoText.text = strTexts[12];
    }

    private IEnumerator CoUpdateProgress()
    {
        updateCompleted = false;
        // Rotation is scaled by frame time, so the fspeed values are degrees per second; the
        // second circle is never rotated.
        while (!updateCompleted)
        {
            circleImages[0].transform.Rotate(0f, 0f, fspeed1 * Time.deltaTime);
            circleImages[2].transform.Rotate(0f, 0f, fspeed2 * Time.deltaTime);
            yield return null;
        }
    }

    public void InstallPackageItem(string name, string package, bool complete, bool install = false)
    {
        // true hands the item straight to PackageManager; otherwise removal runs as a coroutine on
        // this page.
        if (install)
        {
            PackageManager.Instance.InstallItem(name);
        }
        else
        {
            StartCoroutine(CoRemovePackageItem(name, package, complete));
        }
        
    }

    /// <summary>
    /// With complete false, it shows the uninstalling message, waits one frame, then asks
    /// PackageManager to remove the item. With complete true, it waits about 5 s, shows the
    /// uninstall-complete message for about 2 s, closes and returns to the package manager page.
    /// </summary>
    private IEnumerator CoRemovePackageItem(string name, string package, bool complete)
    {
        if (!m_goWaitpage.activeSelf)
        {
            StartShow();
        }

        if (complete)
        {
            float ftime = 0f;
            while (true)
            {
                ftime += Time.deltaTime;
                // Time is accumulated frame by frame, and the loop exits on the first frame past 5
                // s.
                if (ftime > 5.0f)
                    break;
                yield return null;
            }
            infoText.text = string.Format("{0}\n{1}", name, "UNINSTALL COMPLETE.");
            ftime = 0f;
            while (true)
            {
                ftime += Time.deltaTime;
                if (ftime > 2.0f)
                    break;
                yield return null;
            }
            Close();
            LauncherUIPackageManagerPage.Instance.StartShow();
            yield break;
        }
        else
        {
            infoText.text = string.Format("{0}\n{1}", "UNINSTALLING", name);
            yield return null;
            PackageManager.Instance.RemoveItem(name, package, false);
        }
        
    }
}
