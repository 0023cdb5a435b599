using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Define;

public class InputDisplay : SingletonA<InputDisplay>
{
    private GameObject m_goInputDisplay;
    private GameObject m_goBulletPrefab;
    private float m_fScale;

    // 생성자
    private InputDisplay()
    {
        var rect = GameObject.Find("Canvas").GetComponent<RectTransform>();
        // Canvas units per screen pixel. For example, a canvas 1920 wide on a 960-pixel screen
        // gives 2.
        m_fScale = rect.rect.width / Screen.width;
        m_goInputDisplay = GameObject.Find("InputDisplay");
        m_goBulletPrefab = Resources.Load<GameObject>("Prefab/Bullet");
    }

    /// <summary>
    /// InputDisplay 메모리 해제 함수
    /// </summary>
    public void Release()
    {
        
    }

    /// <summary>
    /// A single shared wait object is reused, so no new one is allocated on each call.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(0.2f);

    /// <summary>
    /// 오브젝트 자식을 삭제하는 함수
    /// </summary>
    public void Clear()
    {
        MHGameObjectManager.AllChildDestroy(m_goInputDisplay);
    }

    Vector2 m_vec;

    /// <summary>
    /// 표적지 Display 생성 함수
    /// </summary>
    /// <param name="fPointX"> 포인팅 X 좌표 </param>
    /// <param name="fPointY"> 포인팅 Y 좌표 </param>
    public void Display(float fPointX, float fPointY)
    {
        // Moves the origin from the bottom-left pixel to the screen centre, then scales to canvas
        // units. For example, x=960 on width 1920 gives 0. The halving uses integer division.
        m_vec.x = (fPointX - Screen.width / 2) * m_fScale;
        m_vec.y = (fPointY - Screen.height / 2) * m_fScale;
        MHGameObjectManager.CreateGameObject(m_goInputDisplay, m_goBulletPrefab, m_vec);
    }

    /// <summary>
    /// 표적지 Display 숨기는 함수
    /// </summary>
    public IEnumerator HideObjcet(WaitForSeconds wait = null)
    {
        if (wait == null)
        {
            wait = this.wait;
        }

        // Only the newest mark is hidden. It is picked before the wait, so marks added during the
        // wait are left alone.
        int count = m_goInputDisplay.transform.childCount;
        if (count > 0)
        {
            GameObject gobject = m_goInputDisplay.transform.GetChild(count - 1).gameObject;
            yield return wait;
            // A mark destroyed by Clear during the wait compares equal to null here, so it is
            // skipped.
            if (null != gobject)
            {
                gobject.SetActive(false);
            }
        }
        else
        {
            yield break;
        }
    }

}
