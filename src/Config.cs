/*
 * Keeps the cabinet settings as one JSON object, built from the built-in defaults and then the
 * saved file at a fixed path. Load starts from the defaults, writes them out when the file is
 * missing, and otherwise adds every saved entry to the default collection. The getters and setters
 * all go through the shared MHJsonParser on m_json. The setters change only memory, so Save must
 * follow for a change to reach the file; Reset replaces every saved value with the defaults and
 * writes them.
 */
using System.IO;
using System.Net.Json;

// 캐비닛 설정 파일(JSON). 없으면 기본값으로 만든다. 런처와 게임이 같은 파일을 쓴다.
public class Config : SingletonA<Config>
{
    const string CONFIG_PATH = "C:/FentaDor/Fentador/Launcher/Output/config.json";

    // 출하 시 기본값
    const string DEFAULT_CONFIG = "{\"type\":0,\"nMoSize\":32,\"shotpointsize\":50,\"effectvolume\":100,\"bgmvolume\":100,\"SB\":false,\"joystick\":false}";

    public JsonObject m_json { get; private set; }

    public bool bIsUsingJoystick { get { return GetValueBool("joystick"); } }

    private Config()
    {
        Load();
    }

    // 파일을 다시 읽는다. 빠진 키는 기본값으로 채운다.
    public void Load()
    {
        // Each Load starts again from the defaults, so any unsaved change in memory is lost and
        // any key missing from the file keeps its default.
        m_json = SingletonA<MHJsonParser>.Instance.parse(DEFAULT_CONFIG);
        if (!File.Exists(CONFIG_PATH))
        {
            // On first run the defaults are written out, so the next Load reads them back from the
            // file.
            Save();
            return;
        }
        JsonObjectCollection saved = SingletonA<MHJsonParser>.Instance.parse(File.ReadAllText(CONFIG_PATH)) as JsonObjectCollection;
        foreach (JsonObject item in saved)
            ((JsonObjectCollection)m_json).Add(item);
    }

    public void Save()
    {
        // CreateDirectory makes any missing folders on the path and does nothing if they already
        // exist.
        Directory.CreateDirectory(Path.GetDirectoryName(CONFIG_PATH));
        File.WriteAllText(CONFIG_PATH, m_json.ToString());
    }

    // 출하 시 기본값으로 되돌리고 저장한다.
    public void Reset()
    {
        m_json = SingletonA<MHJsonParser>.Instance.parse(DEFAULT_CONFIG);
        Save();
    }

    public void CheckUsingJoystick(bool bUsing)
    {
        // Unlike the plain setters, this one writes the file at once.
        SetObjectValue("joystick", bUsing);
        Save();
    }

    public bool GetValueBool(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetBoolValue(m_json, key);
    }

    public int GetValueInt(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetIntegerValue(m_json, key);
    }

    public string GetValueString(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetStringValue(m_json, key);
    }

    public void SetObjectValue(string key, string value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }

    public void SetObjectValue(string key, int value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }

    public void SetObjectValue(string key, bool value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(m_json, key, value);
    }
}
