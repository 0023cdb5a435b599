using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IEnumerators : Singleton<IEnumerators>
{
    /// <summary>
    /// 코루틴 사용으로 초기화
    /// </summary>
    public void Initailze()
    {

    }

    /// <summary>
    /// fFade is the alpha removed per second, taken off each frame by the frame's time; for 0.5
    /// seconds it is 2, so a mark of alpha 1 is gone after half a second.
    /// </summary>
    public IEnumerator FadeOutCoroutine(GameObject Obj, float fSeconds)
    {
        float fFade = 1f / fSeconds;

        Color objColor;

        while(true)
        {
            yield return null;

            // The object may already be gone through Clear or a page Release, so the coroutine
            // stops without touching it.
            if(Obj == null)
            {
                yield break;
            }
            
            objColor = Obj.GetComponent<Image>().color;
            objColor.a = objColor.a - fFade * Time.deltaTime;
            Obj.GetComponent<Image>().color = objColor;

            if (objColor.a <= 0)
            {
                break;
            }
        }
        GameObject.Destroy(Obj);
    }

    /// <summary>
    /// The short delay lets the highlight move onto the button before its action runs.
    /// </summary>
    public IEnumerator DelayButtonOnClick(GameObject Btn_Obj)
    {
        yield return new WaitForSeconds(0.2f);
        Btn_Obj.GetComponent<Button>().onClick.Invoke();
    }
}
