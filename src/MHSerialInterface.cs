using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Net.Json;
using System.Threading;
using UnityEngine;

/// <summary>
/// Front end of the sensor board on its serial port. A worker thread reads the board's lines and
/// Update hands them to the callbacks on the main thread.
/// The board sends one message a line:
///   {"T":"x,y"}     a touch, x and y in screen pixels from the top-left corner
///   {"S"} {"SM"}    keys (U D L R S M and their combinations)
///   {"E1":n}        the sensor mask of a shot (bit i: sensor i+1 saw it)
///   {"DEV":"n"}     the board's version, the answer to "Q\n"
///   {"KEY":"..."}   the cabinet's key, the answer to "S\n"
///   {"HC":n,...}    the detection count, the answer to "X\n"
/// </summary>
public class MHSerialInterface : Singleton<MHSerialInterface>
{
    public delegate void OnCallbackTouch(float x, float y);
    public delegate void OnCallbackTouchMouse(float x, float y, bool isMouse);
    public delegate void OnCallbackKeypad(string keys);
    public delegate void OnCallbackError(int code);
    public delegate void OnCallbackJson(JsonObject json);
    public delegate void OnCallbackKey(string key);

    // 보드가 아직 출하 키를 가지고 있으면 시리얼 입력 화면으로 간다.
    const string DEFAULT_KEY = "00NSMT00000000001JAN2000FENTADOR";

    public static bool bIsSeriaPort = false;
    public static string strMachineID = "";

    OnCallbackTouch m_callbackTouchEnded;
    OnCallbackTouchMouse m_callbackTouchEndedMouse;
    OnCallbackKeypad m_callbackKeypadBegan;
    OnCallbackError m_callbackErrorCode;
    OnCallbackJson m_callbackJsonData;
    OnCallbackKey m_callbackKeyData;

    SerialPort m_port;
    Thread m_thread;
    volatile bool m_bRun = false;
    bool m_bActive = true;
    readonly ConcurrentQueue<string> m_queueRecv = new ConcurrentQueue<string>();

    public string strKey { get; private set; } = "";

    public bool isDefaultKeyCheck
    {
        get { return IsDefaultKey(strKey); }
    }

    // 출하 키인지 (서버가 시리얼에 대해 돌려준 키를 볼 때도 쓴다)
    public static bool IsDefaultKey(string key)
    {
        return string.Equals(key, DEFAULT_KEY, StringComparison.OrdinalIgnoreCase);
    }

    // 포트 이름은 설정(BOARD_PORT)에서 읽는다.
    public void StartA()
    {
        if (m_bRun)
            return;
        string strPortName = Environment.GetEnvironmentVariable("BOARD_PORT") ?? "COM3";
        try
        {
            m_port = new SerialPort(strPortName, 115200);
            m_port.NewLine = "\n";
            m_port.ReadTimeout = 200;
            m_port.Open();
            m_bRun = true;
            m_thread = new Thread(ReadThread);
            m_thread.IsBackground = true;
            m_thread.Start();
        }
        catch (Exception e)
        {
            Debug.LogError("serial port " + strPortName + ": " + e.Message);
        }
    }

    void ReadThread()
    {
        while (m_bRun)
        {
            try
            {
                string strLine = m_port.ReadLine().Trim();
                if (strLine.Length > 0)
                    m_queueRecv.Enqueue(strLine);
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
                if (m_bRun)
                    Thread.Sleep(100);
            }
        }
    }

    void Update()
    {
        string strLine;
        while (m_queueRecv.TryDequeue(out strLine))
            Parse(strLine);
    }

    void Parse(string strLine)
    {
        if (!strLine.Contains(":"))
        {
            // 키 입력: {"S"} -> S
            string keys = strLine.Trim('{', '}', ' ').Replace("\"", "");
            if (m_bActive && m_callbackKeypadBegan != null)
                m_callbackKeypadBegan(keys);
            return;
        }

        JsonObjectCollection json;
        try
        {
            json = SingletonA<MHJsonParser>.Instance.parse(strLine) as JsonObjectCollection;
        }
        catch (Exception)
        {
            Debug.LogError("serial: " + strLine);
            return;
        }
        if (json == null || json.Count == 0)
            return;

        string strName = json[0].Name;
        string strValue = json[0].GetValue().ToString();
        switch (strName)
        {
            case "T":
                string[] xy = strValue.Split(',');
                float x = float.Parse(xy[0]);
                float y = float.Parse(xy[1]);
                MHLogManager.AddDetection();
                if (!m_bActive)
                    return;
                // y 는 위에서부터의 음수 거리로 넘긴다. 받는 쪽에서 Screen.height 를 더한다.
                if (m_callbackTouchEnded != null)
                    m_callbackTouchEnded(x, -y);
                if (m_callbackTouchEndedMouse != null)
                    m_callbackTouchEndedMouse(x, -y, false);
                return;
            case "E1":
                if (m_bActive && m_callbackErrorCode != null)
                    m_callbackErrorCode(int.Parse(strValue));
                return;
            case "DEV":
                MHSerialMsgSensor.nDevVer = int.Parse(strValue);
                break;
            case "KEY":
                strKey = strValue;
                if (m_callbackKeyData != null)
                    m_callbackKeyData(strValue);
                break;
        }
        if (m_callbackJsonData != null)
            m_callbackJsonData(json);
    }

    public void SendData(int nPort, string strData)
    {
        try
        {
            if (m_port != null && m_port.IsOpen)
                m_port.Write(strData);
        }
        catch (Exception e)
        {
            Debug.LogError("serial send: " + e.Message);
        }
    }

    // 런처가 게임을 띄우는 동안에는 보드 입력을 받지 않는다.
    public void SetActive(bool bActive)
    {
        m_bActive = bActive;
    }

    public void Release()
    {
        m_bRun = false;
        try
        {
            if (m_port != null && m_port.IsOpen)
                m_port.Close();
        }
        catch (Exception)
        {
        }
        m_port = null;
    }

    public void SetCallbackTouchEnded(OnCallbackTouch callback)
    {
        m_callbackTouchEnded = callback;
    }

    public void SetCallbackTouchEnded(OnCallbackTouchMouse callback)
    {
        m_callbackTouchEndedMouse = callback;
    }

    public void SetCallbackKeypadBegan(OnCallbackKeypad callback)
    {
        m_callbackKeypadBegan = callback;
    }

    public void SetCallbackErrorCode(OnCallbackError callback)
    {
        m_callbackErrorCode = callback;
    }

    public void SetCallbackJsonData(OnCallbackJson callback)
    {
        m_callbackJsonData = callback;
    }

    public void SetCallbackKeyData(OnCallbackKey callback)
    {
        m_callbackKeyData = callback;
    }
}
