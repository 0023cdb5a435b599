/*
 * Drives a 1-Wire read cycle through static calls on an Android Java class and reacts to the
 * string messages that report back. A connect message starts a repeating SendData poll. A
 * disconnect or error message stops polling and schedules Connect five seconds later, so the cycle
 * keeps retrying. Read results are parsed, scaled by 0.001 and stored in the static
 * MHSerialMsgSensor.temp. Every native call is guarded by a null check on nu, so without that
 * class handle the methods only log and reschedule.
 */
using System.Text;
using UnityEngine;

public class GPIO1Wire : MonoBehaviour {
    AndroidJavaClass nu;
    AndroidJavaObject context;
    AndroidJavaClass unityPlayer;
    StringBuilder stringBuilder = new StringBuilder();
    private bool _buffer_check;

    public void Start()
    {
        Debug.Log("Run GPIO1Wire");
        // StartA runs only on an Android device; in the editor or on other platforms nothing is
        // set up here.
        if(Application.platform == RuntimePlatform.Android)
            StartA();
    }


    private void OnApplicationQuit()
    {
        // Polling is stopped before AppQuit so no SendData fires while the native side is shutting
        // down.
        CancelInvoke("SendData");
        if (nu != null)
        {
            nu.CallStatic("AppQuit");
        }
    }

    public void StartA()
    {
    }

    public void GPIO1WireInit()
    {
        if (nu != null)
        {
            nu.CallStatic("initialize");
        }
    }

    public void SendData()
    {
        if (nu != null)
        {
            nu.CallStatic("Read1Wire");
        }
    }

    public void MsgInitialize(string _sMsg)
    {
        Debug.Log(string.Format("gpio1wire uart init: {0}", _sMsg));
    }

    public void MsgDeviceInfo(string _sMsg)
    {
        Debug.Log(string.Format("gpio1wire uart device info: {0}", _sMsg));
    }

    public void MsgDeviceCount(string _sMsg)
    {
        Debug.Log(string.Format("gpio1wire uart device count: {0}", _sMsg));
    }

    public void MsgReadDataCount(string _sMsg)
    {
        Debug.Log(string.Format("gpio1wire uart data count: {0}", _sMsg));
    }

    public void MsgDeviceConnect(string _sMsg)
    {
        // bool.Parse accepts only "True" or "False" (case-insensitive, surrounding whitespace
        // allowed); any other text throws before anything is scheduled.
        bool isconnect = bool.Parse(_sMsg);
        Debug.Log(string.Format("gpio1wire uart : {0}", isconnect));
        if (isconnect)
        {
            // Cancelling first keeps a single repeating poll alive even when several connect
            // messages arrive.
            if (IsInvoking("SendData"))
            {
                CancelInvoke("SendData");
            }
            // The first read runs 3 s after connecting, then one runs every 10 s until cancelled.
            InvokeRepeating("SendData", 3f, 10f);
        }
        else
        {
            // Both timers are cleared so a stale retry or poll cannot run alongside the new 5 s
            // retry.
            if (IsInvoking("Connect"))
                CancelInvoke("Connect");

            if (IsInvoking("SendData"))
                CancelInvoke("SendData");

            Invoke("Connect", 5);
        }
    }
    public void Msg1WireError(string _sMsg)
    {
        if (IsInvoking("Connect"))
            CancelInvoke("Connect");

        if (IsInvoking("SendData"))
            CancelInvoke("SendData");

        // Disconnect also cancels SendData and tells the native side to close the link before the
        // retry is scheduled.
        Disconnect();
        Debug.Log(string.Format("gpio1wire uart error: {0}", _sMsg));
        // Cancelling again just before Invoke leaves exactly one pending Connect, whatever was
        // scheduled meanwhile.
        if (IsInvoking("Connect"))
            CancelInvoke("Connect");

        Invoke("Connect", 5);
    }
    public void MsgReadData(string _sMsg)
    {
        Debug.Log(string.Format("gpio1wire uart read data: {0}", _sMsg));

        try
        {
            // float.Parse follows the current culture, and the value is scaled by 0.001, so
            // "25375" becomes 25.375. On a parse failure the exception is logged and
            // MHSerialMsgSensor.temp keeps its previous value.
            float _mgt = float.Parse(_sMsg);
            float _temp = _mgt * 0.001f;
            MHSerialMsgSensor.temp = _temp;
            Debug.Log(_temp);
            Debug.Log("Save : " + MHSerialMsgSensor.temp);
        }
        catch(System.Exception error)
        {
            Debug.LogError(error);
        }
    }

    public void Connect()
    {
        if (nu != null)
        {
            nu.CallStatic("Connect");
        }
    }

    public void Disconnect()
    {
        CancelInvoke("SendData");
        if (nu != null)
        {
            nu.CallStatic("Disconnect");
        }
    }
}
