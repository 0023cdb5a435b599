/*
 * Shows a square that jumps between six text positions every 0.1 seconds while a run is active. On
 * stop, it either shows a red "UP" until told otherwise or hides the text. StartBoxTimer creates
 * the TimerRun coroutine and stores it, so that StopBoxTimer can stop that same coroutine before
 * it starts TimerEnd. bIsUpView links the two: TimerRun sets it true, and TimerEnd waits until
 * SetUpView(false) clears it before hiding the text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class BoxTimer : Singleton<BoxTimer>
{
    private Text m_txTimer;
    private int m_nPreviousPosition = 0;
    private IEnumerator m_ieTimer;

    /// <summary>
    /// Expects eight hex digits as RRGGBBAA, so "D1D1D1FF" gives 209, 209, 209 with alpha 255.
    /// Fewer than eight characters make Substring throw.
    /// </summary>
    private Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        byte a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, a);
    }

    /// <summary>
    /// A click-started run turns off the "UP" display, so StopBoxTimer then simply hides the text;
    /// a normal start turns it on again.
    /// </summary>
    public void StartBoxTimer(bool bIsClickRun = false)
    {
        bIsRunLock = bIsClickRun;
        bUseUp = !bIsClickRun;
        m_ieTimer = TimerRun();

        // The text is looked up once and cached. GameObject.Find only finds active objects, so
        // BoxTimerText must be active on the first start.
        if (m_txTimer == null)
        {
            m_txTimer = GameObject.Find("BoxTimerText").GetComponent<Text>();
        }
        
        m_txTimer.gameObject.SetActive(true);
        StartCoroutine(m_ieTimer);
    }

    public void SetRunLock(bool bIsRunLock)
    {
        this.bIsRunLock = bIsRunLock;
    }

    public bool GetRunLock()
    {
        return bIsRunLock;
    }

    public void StopBoxTimer()
    {
        StopCoroutine(m_ieTimer);
        StartCoroutine(TimerEnd());
    }

    private bool bIsUpView = false;
    private bool bIsRunLock = false;
    private bool bUseUp = true;
    public bool IsUpView() 
    {
        return bIsUpView; 
    }
    public void SetUpView(bool bRun)
    { 
        bIsUpView = bRun;
    }

    private IEnumerator TimerRun()
    {
        bIsUpView = true;
        m_txTimer.color = HexToColor("D1D1D1FF");
        while (true)
        {
            // The int overload excludes the upper bound, so this yields 0 to 5.
            int nPosition = Random.Range(0, 6);
            // A roll equal to the last position loops again without yielding, so every visible
            // step moves the square.
            if (m_nPreviousPosition != nPosition)
            {
                m_nPreviousPosition = nPosition;

                switch (nPosition)
                {
                    case 0:
                        m_txTimer.text = "■       ";
                        break;
                    case 1:
                        m_txTimer.text = "■";
                        break;
                    case 2:
                        m_txTimer.text = "       ■";
                        break;
                    case 3:
                        // Positions 3 to 5 repeat positions 0 to 2 one line lower.
                        m_txTimer.text = "\r\n■       ";
                        break;
                    case 4:
                        m_txTimer.text = "\r\n■";
                        break;
                    case 5:
                        m_txTimer.text = "\r\n       ■";
                        break;
                }

                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    public void ChangeColor()
    {
        m_txTimer.color = HexToColor("DB1A1AFF");
    }

    private IEnumerator TimerEnd()
    {
        if (bUseUp)
        {
            m_txTimer.color = HexToColor("DB1A1AFF");
            m_txTimer.text = "UP";

            // Checks once per frame, so "UP" stays on screen until SetUpView(false) is called.
            while(bIsUpView)
                yield return null;

            m_txTimer.gameObject.SetActive(false);
        }
        else
        {
            m_txTimer.gameObject.SetActive(false);
        }
    }

}
