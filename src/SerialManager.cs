/*
 * Turns text messages from a shared static serial connection into queued events that are delivered
 * to one callback per kind. Awake sets up a singleton, starts the serial check, subscribes
 * DataParsing and starts three polling coroutines. DataParsing sorts each message by which
 * substrings it contains, stores the key and board fields, and queues errors and keypad input.
 * Each coroutine passes on at most one queued item per frame.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SerialManager : MonoBehaviour
{
    public static SerialManager Instance;
    /// <summary>
    /// Being static, this one connection is shared by every manager; OnDestroy removes this
    /// object's handler from it.
    /// </summary>
    private static Serial serial = new Serial();
    public delegate void OnCallbackTouch(float x, float y, bool ismouse);
    public delegate void OnCallbackKeypad(string keys);

    public delegate void OnCallbackError(int code);

    [SerializeField]
    private Text logtext;

    /// <summary>
    /// Parsed messages wait here until a coroutine dequeues them on a later frame.
    /// </summary>
    private Queue<ReciveSensorPostion> listReciveSensor = new Queue<ReciveSensorPostion>();
    private Queue<ReciveKeypad> listReciveKeypad = new Queue<ReciveKeypad>();
    private Queue<ReciveError> listReciveError = new Queue<ReciveError>();

    public string inch;
    public string serialKey;
    public bool isSensorConnet = false;
    public bool isArcadeConnect = false;
    public bool isSerialKeyGet = false;
    public int inchNum;

    public int subtype;

    public bool oldSerialBoard;

    public struct ReciveSensorPostion
    {
        public float x;
        public float y;
    }
    public struct ReciveKeypad
    {
        public string keys;
    }
    public struct ReciveError
    {
        public int ErrorCode;
    }

    private event OnCallbackTouch CallbackTouchEnded;
    private event OnCallbackKeypad CallbackKeypadBegan;
    private event OnCallbackError CallbackErrorEnded;
    /// <summary>
    /// A duplicate instance is destroyed and returns at once, so serial setup and coroutines are
    /// not started again.
    /// </summary>
    private void Awake()
    {
        #region Singleton 
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        #endregion

        serial.StartSerialCheck();
        serial.onCallbackTest += Serial_onCallbackTest;
        StartCoroutine(CoProcSensor());
        StartCoroutine(CoProcKeypad());
        StartCoroutine(CoProcError());
    }

    // serial is static and outlives this object, so its handler goes with the object.
    private void OnDestroy()
    {
        serial.onCallbackTest -= Serial_onCallbackTest;
    }

    IEnumerator CoProcSensor()
    {
        while (true)
        {
            // A queue drains one item per frame, so three queued errors take three frames to
            // deliver.
            yield return null;
            if (listReciveSensor != null)
            {
                if (listReciveSensor.Count != 0)
                {
                    var reciveSensor = listReciveSensor.Dequeue();
                    // If no callback is set, the item is still dequeued and is dropped.
                    CallbackTouchEnded?.Invoke(reciveSensor.x, reciveSensor.y,false);
                }
            }
        }
    }

    IEnumerator CoProcKeypad()
    {
        while (true)
        {
            yield return null;
            if (listReciveKeypad != null)
            {
                if (listReciveKeypad.Count != 0)
                {
                    var reciveKeypad = listReciveKeypad.Dequeue();
                    CallbackKeypadBegan?.Invoke(reciveKeypad.keys);
                }
            }
        }
    }

    IEnumerator CoProcError()
    {
        while (true)
        {
            yield return null;
            if (listReciveError.Count != 0)
            {
                var reciveError = listReciveError.Dequeue();
                CallbackErrorEnded?.Invoke(reciveError.ErrorCode);
            }
        }
    }

    /// <summary>
    /// Assignment replaces any earlier subscriber instead of adding one; passing null stops
    /// delivery.
    /// </summary>
    public void SetCallbackTouchEnded(OnCallbackTouch callback)
    {
        CallbackTouchEnded = callback;
    }

    public void SetCallbackKeypadBegan(OnCallbackKeypad callback)
    {
        CallbackKeypadBegan = callback;
    }

    public void SetCallbackErrorCode(OnCallbackError callback)
    {
        CallbackErrorEnded = callback;
    }

    private void Serial_onCallbackTest(string keys)
    {
        DataParsing(keys);
    }

    public void SerialExit()
    {
        serial.SerialExit();
    }

    public void SerialReconnect()
    {
        serial.SerialReconnect();
    }
    public void SendCommandMessage(string value)
    {
        serial.SendCommand(value);
    }

    /// <summary>
    /// The order of the checks matters. KEY returns early, and the later tests form one else-if
    /// chain. A message containing DEV would also match the single-letter keypad test through its
    /// D, so the more specific tests must run first.
    /// </summary>
    public void DataParsing(string keys)
    {
        string shared = "";

        Debug.Log(keys);

        if (keys.Contains("KEY"))
        {
            shared = JObject.Parse(keys)["KEY"].ToString();
            // The inch value is the three characters starting at index 5, so "ABCDE055X" gives
            // "055". A value shorter than 8 characters throws ArgumentOutOfRangeException.
            inch = shared.Substring(5, 3);
            isSerialKeyGet = true;
            serialKey = shared;

            return;
        }
        // 옛날 시리얼 보드 인지 확인 하는 곳 
        if (keys.Contains("DEV"))
        {
            shared = JObject.Parse(keys)["DEV"].ToString();
            // Values 1 to 423 mark an old board; 0, negative values and anything from 424 up do
            // not. int.Parse throws on non-numeric text.
            if (0 < int.Parse(shared) && int.Parse(shared) < 424)
            {
                oldSerialBoard = true;
            }
            else
            {
                oldSerialBoard = false;
            }
        }
        // 터치센서 좌표값 리시브
        else if (keys.Contains("C1") || keys.Contains("C2") || keys.Contains("C3") || keys.Contains("C4"))
        {
        }

        // 오류 코드 
        else if (keys.Contains("E1")) // 오류 코드
        {
            // The cast throws if the E1 value can't be converted to an integer.
            int errorCode = (int)JObject.Parse(keys)["E1"];

            ReciveError er = new ReciveError();
            er.ErrorCode = errorCode;
            listReciveError.Enqueue(er);
        }

        // 터치 센서 엔터,엑서키트 값 리시브
        else if (keys.Contains("U") || keys.Contains("D") || keys.Contains("L") || keys.Contains("R") || keys.Contains("S") || keys.Contains("M"))
        {
            // Only braces are removed, so {"U":1} is queued as "U":1 with its quotes kept.
            keys = keys.Replace("{", "").Replace("}", "");

            ReciveKeypad keypad = new ReciveKeypad();
            keypad.keys = keys;
            listReciveKeypad.Enqueue(keypad);
        }
    }


}
