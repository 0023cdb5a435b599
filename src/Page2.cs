/*
 * Runs the target page. Touches on objects named with "Area" leave numbered, coloured markers on
 * the target paper, while the slide menu, opened on entry, takes the arcade keys and sets the
 * clear and pause flags. Update watches Define.bClaer to wipe the markers and reset the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class Page2 : MonoBehaviour
{
    [SerializeField]
    GameObject m_TargetPaper;

    /// <summary>
    /// Number of scored hits since entry or the last clear; each new marker shows it.
    /// </summary>
    int m_iBulletCount = 0;

    public void Initialize()
    {
        gameObject.SetActive(true);
        this.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        Game_Mgr.Instance.SlideMenu.GetComponent<SlideButton>().initialize();
        m_iBulletCount = 0;
        
        SoundMgr.Instance.Play_Eftsound(SoundMgr.eEFT_SOUND.eEFT_SOUND_BEEP);
    }

    private void Update()
    {
        // The clear flag is consumed here, and clearing bStopSlide also lets a paused slide menu
        // close.
        if(Define.bClaer)
        {
            Define.bClaer = false;
            Define.bStopSlide = false;
            BulletClaer();
            m_iBulletCount = 0;
        }
    }

    public void OnClickEvent(Vector3 worldpos)
    {
        string name = Define.GetObjName(worldpos);
        
        // While the menu is open or paused, a touch only leaves a plain fading marker and clears
        // the pause, without scoring.
        if(Define.bStopSlide || Define.bSlide)
        {

            Define.bStopSlide = false;
            GameObject bullet = Define.CreateBullet(m_TargetPaper.transform, worldpos);
            StartCoroutine(Singleton<IEnumerators>.Instance.FadeOutCoroutine(bullet, 0.5f));

            SoundMgr.Instance.Play_UIsound(SoundMgr.eUI_SOUND.eUI_SOUND_BTN);
            return;
        }
        if(name.Contains("Area"))
        {
            m_iBulletCount++;
            GameObject bullet = Define.CreateBullet(m_TargetPaper.transform, worldpos);
            bullet.transform.Find("Count").GetComponent<Text>().text = m_iBulletCount.ToString();
            
            // The sound alternates on the count's parity: hit 1 casts 1 and hit 2 casts 0.
            SoundMgr.Instance.Play_Eftsound((SoundMgr.eEFT_SOUND)(m_iBulletCount % 2));

            // The whole name is tested, "0" first: a name containing both digits, such as Area10,
            // turns green.
            if(name.Contains("0"))
            {
                bullet.transform.Find("Count").GetComponent<Text>().color = Color.green;
            }
            else if(name.Contains("1"))
            {
                bullet.transform.Find("Count").GetComponent<Text>().color = Color.red;
            }
        }
        else if(name.Contains("NULL"))
        {
            SoundMgr.Instance.Play_UIsound(SoundMgr.eUI_SOUND.eUI_SOUND_MISS);
        }
    }

    public void OnArcadePush(string keys)
    {
        // Keys reach the menu only while it is active.
        if(Game_Mgr.Instance.SlideMenu.activeSelf)
        {
            Game_Mgr.Instance.SlideMenu.GetComponent<SlideButton>().OnArcadePush(keys);           
        }        
    }

    public void Release()
    {
        Define.bUISound = false;

        foreach (GameObject obj in Define.BulletList)
        {
            GameObject.Destroy(obj);
        }
        Define.BulletList.RemoveAll(x => true);

        gameObject.SetActive(false);
    }

    private void BulletClaer()
    {
        foreach (GameObject obj in Define.BulletList)
        {
            GameObject.Destroy(obj);
        }
        Define.BulletList.RemoveAll(x => true);
    }
}
