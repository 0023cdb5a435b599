using System;
using System.IO;
using System.Net.Json;
using UnityEngine;

/// <summary>
/// The sensor's calibration file, Output/warning_SENSOR (SENSOR = 32, 49, 20, 24, 27 or 32A, the
/// launcher's device suffixes), one JSON object that NewMath works with. The cabinet keeps one such
/// file: its name says which sensor the board is. The board's key chooses it (CheckSensorData);
/// until a key has chosen one, the screen type of the settings (Config "type") stands for it.
/// </summary>
public class Warning : SingletonA<Warning>
{
    // 센서 번호 = Config "type" 번호: 0=32, 1=49(50), 2=20, 3=24, 4=27, 5=32A
    static readonly string[] SENSOR_NAMES = { "32", "49", "20", "24", "27", "32A" };
    const string FILE_PREFIX = "Output/warning_";

    public JsonObject m_json { get; private set; }

    // 센서 번호 (서버에는 mb_type 으로 보낸다)
    public int type { get; private set; }

    private Warning()
    {
        Load();
    }

    static string GetPath(int nType)
    {
        return MHFileManager.PathForDocumentsFile(FILE_PREFIX + SENSOR_NAMES[nType]);
    }

    // 보정 파일이 없을 때의 값: 보정 없음(오프셋 0, 배율 1)
    static string GetDefaultText(int nType)
    {
        return string.Format("{{\"sensor\":\"{0}\",\"offsetX\":0,\"offsetY\":0,\"scaleX\":1,\"scaleY\":1}}", SENSOR_NAMES[nType]);
    }

    /// <summary>
    /// Reads the sensor file again (defaults when it is missing or unreadable) and adds what the
    /// settings say about the sensor: "type" and "SB" (sensor wiring reversed). Called after the
    /// settings are saved or reset, so it picks up their new values.
    /// </summary>
    public void Load()
    {
        type = FindSensorType();

        JsonObject json = null;
        string strPath = GetPath(type);
        if (File.Exists(strPath))
        {
            try
            {
                json = SingletonA<MHJsonParser>.Instance.parse(File.ReadAllText(strPath));
            }
            catch (Exception e)
            {
                Debug.LogError("warning file " + strPath + ": " + e.Message);
            }
        }
        if (!(json is JsonObjectCollection))
        {
            json = SingletonA<MHJsonParser>.Instance.parse(GetDefaultText(type));
        }
        SingletonA<MHJsonParser>.Instance.SetObjectValue(json, "type", type);
        SingletonA<MHJsonParser>.Instance.SetObjectValue(json, "SB", SingletonA<Config>.Instance.GetValueBool("SB"));
        m_json = json;
    }

    /// <summary>
    /// The board's key (its answer to "S") names the sensor in the three characters from index 5
    /// ("32A", "032", "049" ...). A known sensor that differs from the current one gets its file
    /// (the other sensors' files are removed), the file is read and handed to NewMath. The factory
    /// key and unknown keys change nothing.
    /// </summary>
    public void CheckSensorData(string key)
    {
        int nType = GetSensorTypeFromKey(key);
        if (nType < 0)
        {
            return;
        }
        string strPath = GetPath(nType);
        if (nType == type && File.Exists(strPath))
        {
            return;
        }

        for (int i = 0; i < SENSOR_NAMES.Length; i++)
        {
            if (i != nType && File.Exists(GetPath(i)))
            {
                File.Delete(GetPath(i));
            }
        }
        if (!File.Exists(strPath))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            File.WriteAllText(strPath, GetDefaultText(nType));
        }
        Debug.Log("sensor " + SENSOR_NAMES[nType] + " (key " + key + ")");

        Load();
        Singleton<NewMath>.Instance.SetMathConfig(m_json);
    }

    // 파일이 있으면 그 센서, 없으면 설정 화면의 화면 종류
    static int FindSensorType()
    {
        for (int i = 0; i < SENSOR_NAMES.Length; i++)
        {
            if (File.Exists(GetPath(i)))
            {
                return i;
            }
        }
        int nType = SingletonA<Config>.Instance.GetValueInt("type");
        if (nType < 0 || nType >= SENSOR_NAMES.Length)
        {
            nType = 0;
        }
        return nType;
    }

    // 키의 5번째부터 세 글자 (SerialManager 와 같은 자리). 모르는 값은 -1
    static int GetSensorTypeFromKey(string key)
    {
        if (string.IsNullOrEmpty(key) || key.Length < 8)
        {
            return -1;
        }
        string strCode = key.Substring(5, 3).Trim('_', ' ').ToUpper();
        if (strCode.EndsWith("A"))
        {
            return strCode.TrimStart('0').Equals("32A") ? 5 : -1;
        }
        int nInch;
        if (!int.TryParse(strCode, out nInch))
        {
            return -1;
        }
        switch (nInch)
        {
            case 32: return 0;
            case 49:
            case 50: return 1;
            case 20: return 2;
            case 24: return 3;
            case 27: return 4;
        }
        return -1;
    }
}
