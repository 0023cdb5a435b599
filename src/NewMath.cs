using System.Net.Json;
using UnityEngine;

/// <summary>
/// Unity-side front of the sensor maths (Output/Sensor_dll/NewMath.dll, kept up to date by
/// LauncherMainScript). It holds the sensor's config (Warning.m_json) that the maths works with;
/// the config is handed over again whenever the sensor file or the settings change.
/// </summary>
public class NewMath : Singleton<NewMath>
{
    // 센서 계산에 쓰는 설정 (Warning.m_json)
    JsonObject m_jsonMathConfig;

    public void SetMathConfig(JsonObject json)
    {
        if (json == null)
        {
            Debug.LogError("NewMath: no sensor config");
            return;
        }
        m_jsonMathConfig = json;
        Debug.Log("NewMath config: " + json.ToString());
    }
}
