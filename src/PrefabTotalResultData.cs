using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Fills a total-result row with a thumbnail and values taken from fixed indexes of a float array.
/// </summary>
public class PrefabTotalResultData : MonoBehaviour
{
    public void SetText(Sprite img, float[] datas)
    {
        // Text order follows the hierarchy; datas needs at least nine entries and the row at least
        // eight Text children.
        Text[] texts = transform.GetComponentsInChildren<Text>();
        Image thumbnail = transform.Find("Thumbnail").GetComponent<Image>();
        thumbnail.sprite = img;
        texts[0].text = datas[0].ToString();
        texts[1].text = MHTime.DisplayTime(Mathf.RoundToInt(datas[7]));
        texts[2].text = MHTime.DisplayTime(Mathf.RoundToInt(datas[6]));
        texts[3].text = datas[3].ToString();
        texts[4].text = datas[4].ToString();
        texts[5].text = datas[5].ToString();
        // Shows the product of datas[4] and datas[8] with a plus sign, then both factors, so 3 and
        // 10 give "+30" and "10x3".
        texts[6].text = string.Format("+{0}",datas[4] * datas[8]);
        texts[7].text = string.Format("{0}x{1}", datas[8], datas[4]);
    }
}
