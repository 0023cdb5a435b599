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
    /// fFade is used both as the wait between steps and as the alpha removed per step; for 0.5
    /// seconds it is about 0.0078, so 128 steps of about 7.8 ms each.
    /// </summary>
    public IEnumerator FadeOutCoroutine(GameObject Obj, float fSeconds)
    {
        float fFade = 1f / 255f / fSeconds;

        Color objColor;

        while(true)
        {
            yield return new WaitForSeconds(fFade);

            // The object may already be gone through Clear or a page Release, so the coroutine
            // stops without touching it.
            if(Obj == null)
            {
                yield break;
            }
            
            objColor = Obj.GetComponent<Image>().color;
            objColor.a = objColor.a - fFade;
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
