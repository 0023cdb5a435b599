/*
 * Shows a short floating label such as HIT, MISS, a number or any text at a screen point,
 * optionally rising before it hides. StartA must run first to cache the transform and the
 * canvas-to-screen scale. Each StartMovingText overload places the label and starts a coroutine
 * that sets text and colour, forces full alpha, lifts the label in steps while m_bIsRound is true
 * and then lowers alpha by one to hide it. The fields isMovingText and t are shared by all three
 * coroutines, so a new call made while one is running only restarts the timer of the running one.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MovedHitEFF : MonoBehaviour {
    private RectTransform objHIT;
    private float fMag;
    private bool m_bIsRound;
    private bool isMovingText;
    private float t;

    public void StartA() {
        m_bIsRound = false;
        isMovingText = false;
        t = 0f;
        objHIT = (RectTransform)transform;
        RectTransform rtCanvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
        // Ratio of canvas width to screen width, used to turn pixel positions into canvas units; a
        // 1280-wide canvas on a 1920-pixel screen gives about 0.667.
        fMag = rtCanvas.rect.width / Screen.width;
        // Starts the label 100 pixels left of and below the screen corner, outside the visible
        // area.
        MoveHitPos(-100f, -100f);
    }

    public void StartMovingText(float fPointX, float fPointY, bool isHIT, bool m_bIsRound)
    {
        // The parameter shares the field's name, so this. is needed to store it.
        this.m_bIsRound = m_bIsRound;
        MoveHitPos(fPointX, fPointY);
        StartCoroutine(MovingText(isHIT));
    }

    public void StartMovingText(float fPointX, float fPointY, Color color, int num, bool m_bIsRound)
    {
        this.m_bIsRound = m_bIsRound;
        MoveHitPos(fPointX, fPointY);
        StartCoroutine(MovingText(color, num));
    }

    public void StartMovingText(float fPointX, float fPointY, string stringValue, Color color, bool m_bIsRound)
    {
        this.m_bIsRound = m_bIsRound;
        MoveHitPos(fPointX, fPointY);
        StartCoroutine(MovingText(stringValue, color));
    }

    public void MoveHitPos(float fPointX, float fPointY) {
        // Moves the origin from the screen corner to its centre and scales by fMag: on a 1920x1080
        // screen the point (960, 540) maps to (0, 0). Screen.width / 2 is integer division, and z
        // is -1.
        objHIT.transform.localPosition = new Vector3((fPointX - Screen.width / 2) * fMag, (fPointY - Screen.height / 2) * fMag, -1f);
    }

    IEnumerator MovingText(bool isHIT)
    {
        if (isHIT)
        {
            objHIT.GetComponent<TextMeshProUGUI>().color = new Color(1f,0f,0f,1);
            objHIT.GetComponent<TextMeshProUGUI>().text = "HIT";
        }
        else
        {
            objHIT.GetComponent<TextMeshProUGUI>().color = new Color(0f, 0.27f, 1f, 1);
            objHIT.GetComponent<TextMeshProUGUI>().text = "MISS";
        }
        if (objHIT.GetComponent<TextMeshProUGUI>().color.a < 1)
        {
            objHIT.GetComponent<TextMeshProUGUI>().color += new Color(0, 0, 0, 1);
        }
        // When another label is already rising, resetting t extends that loop and this coroutine
        // ends without moving or hiding anything.
        if (isMovingText)
        {
            t = 0;
        }
        else if(isMovingText == false)
        {
            isMovingText = true;
            // Each step lifts the label 60 units and waits 0.1 s until t reaches 0.2, normally two
            // steps for 120 units. When m_bIsRound is false the loop is skipped, so alpha is
            // lowered in the same call that set the text.
            while (t < 0.2f && m_bIsRound)
            {
                objHIT.transform.localPosition += new Vector3(0, 60, 0);
                yield return new WaitForSeconds(0.1f);
                t += 0.1f;
            }
            t = 0;
            objHIT.GetComponent<TextMeshProUGUI>().color -= new Color(0, 0, 0, 1);
            isMovingText = false;
        }
    }
    IEnumerator MovingText(Color color, int num)
    {
        objHIT.GetComponent<TextMeshProUGUI>().color = color;
        objHIT.GetComponent<TextMeshProUGUI>().text = num.ToString();
        if (objHIT.GetComponent<TextMeshProUGUI>().color.a < 1)
        {
            // Adding 1 - color.a raises alpha to exactly 1, so a colour with alpha 0.4 becomes
            // fully opaque.
            objHIT.GetComponent<TextMeshProUGUI>().color += new Color(0, 0, 0, 1 - color.a);
        }
        if (isMovingText)
        {
            t = 0;
        }
        else if (isMovingText == false)
        {
            isMovingText = true;
            while (t < 0.2f && m_bIsRound)
            {
                objHIT.transform.localPosition += new Vector3(0, 60, 0);
                yield return new WaitForSeconds(0.1f);
                t += 0.1f;
            }
            t = 0;
            objHIT.GetComponent<TextMeshProUGUI>().color -= new Color(0, 0, 0, 1);
            isMovingText = false;
        }
    }
    IEnumerator MovingText(string stringValue, Color color)
    {
        objHIT.GetComponent<TextMeshProUGUI>().text = stringValue;
        objHIT.GetComponent<TextMeshProUGUI>().color = color;
        if (objHIT.GetComponent<TextMeshProUGUI>().color.a < 1)
        {
            objHIT.GetComponent<TextMeshProUGUI>().color += new Color(0, 0, 0, 1 - color.a);
        }
        if (isMovingText)
        {
            t = 0;
        }
        else if (isMovingText == false)
        {
            isMovingText = true;
            while (t < 0.2f && m_bIsRound)
            {
                objHIT.transform.localPosition += new Vector3(0, 60, 0);
                yield return new WaitForSeconds(0.1f);
                t += 0.1f;
            }
            t = 0;
            objHIT.GetComponent<TextMeshProUGUI>().color -= new Color(0, 0, 0, 1);
            isMovingText = false;
        }
    }
}
