using UnityEngine;

/// <summary>
/// Bridge to the native UART of the Android cabinets, like GPIO1Wire; every call is skipped
/// while nu is null, which it is on every other platform.
/// </summary>
public class NativeInternaluart : Singleton<NativeInternaluart>
{
    AndroidJavaClass nu;

    public void Connect()
    {
        if (nu != null)
            nu.CallStatic("Connect");
    }

    public void Disconnect()
    {
        if (nu != null)
            nu.CallStatic("Disconnect");
    }

    public void SendData(string strData)
    {
        if (nu != null)
            nu.CallStatic("SendData", strData);
    }

    public void StopSerialCheck(bool bStop = true)
    {
        if (nu != null)
            nu.CallStatic("StopSerialCheck", bStop);
    }

    public void FullScreenCheck()
    {
        if (nu != null)
            nu.CallStatic("FullScreenCheck");
    }

    public void AppQuit()
    {
        if (nu != null)
            nu.CallStatic("AppQuit");
    }
}
