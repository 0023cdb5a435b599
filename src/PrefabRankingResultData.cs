using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Fills one row of a ranking result list with a two-digit rank, time and split in seconds, a
/// compare icon, a HIT or MISS label, and an optional best marker. Setting looks up the row's texts
/// and images and loads the sprites each time it runs, and ChangeText, BestChange and Hide each
/// call it first. ReSetChange does not call it, so it relies on an earlier BestChange or Hide for
/// both the icons and the cached best line.
/// </summary>
public class PrefabRankingResultData : MonoBehaviour
{
    /// <summary>
    /// Colours written as RRGGBBAA hex strings for HexToColor; MISS uses entry 6 and HIT uses entry
    /// 5.
    /// </summary>
    private string[] TextColor = { "FF001FFF", "FFFFFFFF", "464545FF", "D1D1D1FF", "00000000", "61B0FFFF", "FFA922FF", "79C12FFF" };
    private Text[] m_aTexts;
    private Image m_Image;
    private Image m_ImageBest;
    private Image m_imageBoxBg;
    private Sprite[] m_spriteBoxBg = new Sprite[2];
    private Sprite[] m_spriteIcons = new Sprite[4];
    private GameObject _this_best_line;
    private Sprite _tempSprite;
    private int _nTempSpriteIndex;
    private Color HexToColor (string hex)
    {
        // Each pair of hex digits becomes one byte, so "FF8000FF" gives r 255, g 128, b 0, a 255.
        // The string needs at least eight hex characters or Substring or Parse throws.
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, a);
    }
    private void Setting()
    {
        GameObject dataList = gameObject.transform.Find("DataList").gameObject;
        // Texts come back in hierarchy order, and ChangeText uses them as 0 rank, 1 time, 2 split
        // and 3 result.
        m_aTexts = dataList.transform.GetComponentsInChildren<Text>();
        m_Image = dataList.transform.Find("Compare Image").gameObject.GetComponent<Image>();
        m_ImageBest = dataList.transform.parent.Find("Best Image").gameObject.GetComponent<Image>();
        m_imageBoxBg = dataList.GetComponent<Image>();
        m_spriteBoxBg[0] = Resources.Load<Sprite>("Image/Game07Result/ResultDataBox/ResultDataBoxBox2");
        m_spriteBoxBg[1] = Resources.Load<Sprite>("Image/Game07Result/ResultDataBox/ResultDataBoxBox1");
        m_spriteIcons[0] = Resources.Load<Sprite>("Image/Game07Result/Game07ResultSame");
        m_spriteIcons[1] = Resources.Load<Sprite>("Image/Game07Result/Game07ResultUp");
        m_spriteIcons[2] = Resources.Load<Sprite>("Image/Game07Result/Game07ResultDown");
        m_spriteIcons[3] = Resources.Load<Sprite>("Image/Game07Result/Game07ResultBest");
    }
    public void ChangeText(int num, float time, float split, int img_idx, int mission)
    {
        Setting();
        // D2 pads the rank to two digits, so 7 shows as "07".
        m_aTexts[0].text = string.Format("{0:D2}", num);
        // Time and split are given in milliseconds and shown as seconds with two decimals, so
        // 12340 shows as "12.34".
        m_aTexts[1].text = string.Format("{0:F2}", time * .001f);
        m_aTexts[2].text = string.Format("{0:F2}", split * .001f);
        // Even ranks use the first box sprite and odd ranks the second, which alternates the rows.
        m_imageBoxBg.sprite = m_spriteBoxBg[num % 2];
        // Only icons 0 to 2 are stored and remembered for ReSetChange; icon 3 is set only by
        // BestChange.
        if (img_idx < 3)
        {
            _nTempSpriteIndex = img_idx;
            m_Image.sprite = m_spriteIcons[img_idx];
        }
        // A mission value other than 0 or 1 leaves the result text and its colour as they were.
        if (mission == 0)
        {
            m_aTexts[3].text = "MISS";
            m_aTexts[3].color = HexToColor(TextColor[6]);
        }
        else if (mission == 1)
        {
            m_aTexts[3].text = "HIT";
            m_aTexts[3].color = HexToColor(TextColor[5]);
        }
        if (this.gameObject != null)
            this.gameObject.SetActive(true);
    }
    public void BestChange()
    {
        Setting();
        m_Image.sprite = m_spriteIcons[3];
        if (_this_best_line == null)
        {
            _this_best_line = m_ImageBest.gameObject;
        }
        _this_best_line.SetActive(true);
    }
    public void ReSetChange()
    {
        // Restores the icon saved by the last ChangeText and hides the best line that BestChange
        // cached.
        m_Image.sprite = m_spriteIcons[_nTempSpriteIndex];
        _this_best_line.SetActive(false);
    }
    public void Hide()
    {
        Setting();
        if (this.gameObject != null)
            this.gameObject.SetActive(false);
        if (_this_best_line == null)
        {
            _this_best_line = m_ImageBest.gameObject;
        }
        _this_best_line.SetActive(false);
    }
}
