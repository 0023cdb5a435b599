/*
 * Holds the static state the pages share (the requested and current page, the screen type, the
 * slide-menu flags and the marker list), plus helpers to hit-test, frame a selected button and
 * spawn markers. Awake must run before CreateBullet, because CreateBullet clones the prefab that
 * Awake loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Define : MonoBehaviour
{    
    public enum GAMESTATE
    {
        GAMESTATE_NONE = 0,     //없음      : Logo or Operating
        GAMESTATE_PAGE1,     //1
        GAMESTATE_PAGE2,     //2
        GAMESTATE_END,      //종료
    }

    /// <summary>
    /// The config integer "type" is cast straight into this enum, so 0 means SMT_INCH_32 and 2
    /// means SMT_INCH_20.
    /// </summary>
    public enum SMT_INCH
    {
        SMT_INCH_32,
        SMT_INCH_50,
        SMT_INCH_20,
        SMT_INCH_24,
        SMT_INCH_27
    }

    /// <summary>
    /// eNewGameState is only a request; Game_Mgr.StagePlay releases the old page, initializes the
    /// new one and then copies the request into eNowGameState.
    /// </summary>
    public static GAMESTATE eNowGameState;
    public static GAMESTATE eNewGameState;

    public static GAMESTATE eSaveGameState;

    //대형 중형 소형 타입
    public static SMT_INCH eSmt_Inch;

    /// <summary>
    /// Set by PlayUISound; Page1.OnClickEvent uses it to skip one miss sound and then clears it.
    /// </summary>
    public static bool bUISound = false;

    /// <summary>
    /// bSlide is true while the slide menu is open; bStopSlide holds the menu paused, and clearing
    /// it lets SlideButton close the menu.
    /// </summary>
    public static bool bSlide = false;
    public static bool bStopSlide = false;

    /// <summary>
    /// Raised by SlideButton.Clear and consumed by Page2.Update, which wipes the markers.
    /// </summary>
    public static bool bClaer = false;

    public static GameObject Bullet;
    /// <summary>
    /// Every marker made by CreateBullet is added here; page Release and Page2's clear destroy them
    /// and empty the list.
    /// </summary>
    public static List<GameObject> BulletList = new List<GameObject>();

    void Awake()
    {
        Bullet = Resources.Load<GameObject>("Prefabs/Bullet");
    }

    public static string GetObjName(Vector3 worldpos)
    {
        // A zero-length ray acts as a point test at worldpos; a miss returns the text "NULL",
        // which Page2 matches by name.
        RaycastHit2D hit = Physics2D.Raycast(worldpos, Vector2.zero, 0f);

        if (hit.collider == null)
        {
            Debug.Log("CLICK NULL");
            return "NULL";
        }
        else
        {
            Debug.Log("MOUSE CLICK OBJECT NAME : " + hit.collider.gameObject.name);
            return hit.collider.gameObject.name;
        }
    }

    public static void ButtonSelected(GameObject Img_ButtonSelect ,GameObject Btn_Obj, float fWidth = 12f, float fHeight = 12f)
    {
        // With the default 12 and 12, a button at local (100, 50) sized 200 by 80 gets a frame at
        // (94, 56) sized 212 by 92, at the button's own scale.
        Img_ButtonSelect.GetComponent<RectTransform>().transform.localPosition = new Vector2(Btn_Obj.GetComponent<RectTransform>().transform.localPosition.x - fWidth / 2,
            Btn_Obj.GetComponent<RectTransform>().transform.localPosition.y + fHeight / 2);
        Img_ButtonSelect.GetComponent<RectTransform>().transform.localScale = Btn_Obj.GetComponent<RectTransform>().transform.localScale;
        Img_ButtonSelect.GetComponent<RectTransform>().sizeDelta = new Vector2(Btn_Obj.GetComponent<RectTransform>().sizeDelta.x + fWidth,
        Btn_Obj.GetComponent<RectTransform>().sizeDelta.y + fHeight);
    }

    public static void PlayUISound()
    {
        SoundMgr.Instance.Play_UIsound(SoundMgr.eUI_SOUND.eUI_SOUND_BTN);
        Define.bUISound = true;
    }

    public static GameObject CreateBullet(Transform Parent, Vector3 worldpos)
    {
        GameObject bullet = GameObject.Instantiate(Bullet);
        Define.BulletList.Add(bullet);
        bullet.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/Bullet/Bullet");

        // Parenting with worldPositionStays false, then setting only the world x and y, keeps the
        // prefab's own z.
        bullet.transform.SetParent(Parent, false);
        bullet.GetComponent<RectTransform>().position = new Vector3(worldpos.x, worldpos.y, bullet.GetComponent<RectTransform>().position.z);

        bullet.transform.Find("BulletEffect").gameObject.SetActive(true);
        bullet.transform.Find("BulletEffect").GetComponent<Animator>().Play("BulletEffect");
        return bullet;
    }

    /// <summary>
    /// 월드 좌표로 UI가 없다면 null, 있다면 해당 UI Object Return
    /// </summary>
    /// <param name="worldpos"></param>
    /// <returns></returns>
    public static GameObject GetUIObj(Vector3 worldpos)
    {
        //-> 터치한 곳에 UI가 있는지 판단 준비
        GraphicRaycaster gr = Game_Mgr.Instance.m_canvas.GetComponent<GraphicRaycaster>();

        //-> Raycast 결과를 받아올 객체.
        PointerEventData ped = new PointerEventData(null);

        //-> Raycast 결과를 저장할 리스트
        List<RaycastResult> results = new List<RaycastResult>();

        //-> ScreenPoint에 마우스 position 저장
        //-> WorldPoint가 터치한 World Point
        ped.position = Camera.main.WorldToScreenPoint(worldpos);

        //-> GraphicRaycaster 판단
        gr.Raycast(ped, results);

        //-> 결과 리턴
        if (results.Count == 0) return null;
        else return results[0].gameObject;
    }
}
