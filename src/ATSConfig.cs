/*
 * Keeps the ATS settings as one JsonObject that is loaded through MHFileManager when the singleton
 * is built and written back through Save. The constructor runs CheckATSKey, which adds any missing
 * keys and package entries with defaults and saves at once, so later reads can expect those keys
 * to exist. Getters and setters pass m_json and a key to the MHJsonParser singleton. Setters
 * change only the in-memory object, so Save must follow for a change to reach the file.
 */
using UnityEngine;
using System.Net.Json;
using Newtonsoft.Json.Linq;
using static Define;

//ATS 설정 정보가 들어 있는 Singleton class
public class ATSConfig : SingletonA<ATSConfig>
{
    /// <summary>
    /// Replace and Release swap this reference, so an object taken from this property earlier keeps
    /// pointing at the old settings.
    /// </summary>
    public JsonObject m_json { get; private set; }

    private ATSConfig()
    {
        m_json = MHFileManager.LoadATS();
        // Runs after the load because it reads m_json, and it also saves, so building the
        // singleton can write the file.
        CheckATSKey();
    }

    public void Release()
    {
        // Getters and setters called after this pass a null object to the parser.
        m_json = null;
    }

    public void Save()
    {
        MHFileManager.ATSWrite(m_json);
    }

    public bool GetValueBool(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetBoolValue(this.m_json, key);
    }

    public int GetValueInt(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetIntegerValue(this.m_json, key);
    }

    public string GetValueString(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetStringValue(this.m_json, key);
    }

    /// <summary>
    /// Reads element nIdx of the array under key. A null token gives 0, and a string that
    /// Convert.ToInt32 cannot parse throws FormatException.
    /// </summary>
    public int GetValueInt(string key, int nIdx)
    {
        JsonObject jsonObject = SingletonA<MHJsonParser>.Instance.GetJsonObject(this.m_json, key);
        string token = SingletonA<MHJsonParser>.Instance.GetArrayValue(jsonObject, nIdx);
        if (token == null)
            return 0;
        return System.Convert.ToInt32(token);
    }

    public double GetValueDouble(string key)
    {
        return SingletonA<MHJsonParser>.Instance.GetDoubleValue(this.m_json, key);
    }

    public void Load()
    {
    }

    /// <summary>
    /// Uses the same lookup as the indexed GetValueInt and gives 0.0 for a null token.
    /// </summary>
    public double GetValueDouble(string key, int nIdx)
    {
        JsonObject jsonObject = SingletonA<MHJsonParser>.Instance.GetJsonObject(this.m_json, key);
        string token = SingletonA<MHJsonParser>.Instance.GetArrayValue(jsonObject, nIdx);
        if (token == null)
            return 0.0;
        return System.Convert.ToDouble(token);
    }

    public void SetObjectValue(string key, string value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(this.m_json, key, value);
    }

    public void SetObjectValue(string key, int value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(this.m_json, key, value);
    }
    public void SetObjectValue(string key, bool value)
    {
        SingletonA<MHJsonParser>.Instance.SetObjectValue(this.m_json, key, value);
    }

    /// <summary>
    /// Does nothing when key has no object in m_json, so a missing key is not created here.
    /// </summary>
    public void SetArrayValue(string key, int nIdx, string value)
    {
        JsonObject jsonObject = SingletonA<MHJsonParser>.Instance.GetJsonObject(this.m_json, key);
        if (jsonObject == null)
            return;
        SingletonA<MHJsonParser>.Instance.SetArrayValue(jsonObject, nIdx, value);
    }

    public void SetArrayValue(string key, int nIdx, int value)
    {
        JsonObject jsonObject = SingletonA<MHJsonParser>.Instance.GetJsonObject(this.m_json, key);
        if (jsonObject == null)
            return;
        SingletonA<MHJsonParser>.Instance.SetArrayValue(jsonObject, nIdx, value);
    }

    internal void Replace(string v)
    {
        // Rebuilds m_json from text, and Save is still needed afterwards to persist it.
        this.m_json = SingletonA<MHJsonParser>.Instance.parse(v);
        
    }
    
    private void CheckATSKey()
    {
        // These are the six package names that CheckATSKey makes sure both arrays contain;
        // CheckCopyDevice keeps its own copy of the same list.
        string[] packageNames = new string[6] { "ZEROING", "TARGET", "FLIPFLOP", "AIMING", "TRAINING II(SLAVE)", "TRAINING II(MASTER)" };
        // The position of a key picks its default: indices 0 to 3 get an empty string, 4 to 6 get
        // false, and 7 and 8 get an empty array. For example, checkFile (index 4) defaults to
        // false and checkpackage (index 7) to [], so reordering this list changes the defaults.
        string[] keys = new string[9] { "checkUserId", "checkUserPassword", "checkSerial", "checkPcbSerial", "checkFile", "checkPass", "checkUnregistry", "checkpackage", "basepackage"};

        // Converts to Newtonsoft's JObject for ContainsKey and JArray editing, then converts back
        // through Replace at the end.
        JObject json = JObject.Parse(m_json.ToString());

        for (int i = 0; i < keys.Length; i++)
        {
            if (!json.ContainsKey(keys[i]))
            {
                if (i < 4)
                {
                    json.Add(keys[i], "");
                }
                else if (i < 7)
                {
                    json.Add(keys[i], false);
                }
                else
                {
                    json.Add(keys[i], new JArray());
                }
            }
        }

        if (!json.ContainsKey("copyCheck"))
        {
            json.Add("copyCheck", false);
        }
        if (!json.ContainsKey("joystick"))
        {
            json.Add("joystick", false);
        }
        if (!json.ContainsKey("skipNotice"))
        {
            json.Add("skipNotice", false);
        }
        if (!json.ContainsKey("registration"))
        {
            json.Add("registration", false);
        }

        // Both package loops expect each entry to be an object with a name. A package whose name
        // is missing is appended as a new object holding only that name, and existing entries keep
        // their place.
        JArray checkPackageArray = json["checkpackage"] as JArray;
        for (int i = 0; i < packageNames.Length; i++)
        {
            bool flag = false;

            for (int j = 0; j < checkPackageArray.Count; j++)
            {
                if (((checkPackageArray[j] as JObject)["name"]).ToString().Equals(packageNames[i]))
                {
                    flag = true;
                    break;
                }
            }
            
            if (!flag)
            {
                JObject temp = new JObject { { "name", packageNames[i] } };

                checkPackageArray.Add(temp);
            }
        }
        json["checkpackage"] = checkPackageArray;

        var basePackage = json["basepackage"] as JArray;
        for (int i = 0; i < packageNames.Length; i++)
        {
            bool flag = false;

            for (int j = 0; j < basePackage.Count; j++)
            {
                if (((basePackage[j] as JObject)["name"]).ToString().Equals(packageNames[i]))
                {
                    flag = true;
                    break;
                }
            }

            if (!flag)
            {
                JObject temp = new JObject { { "name", packageNames[i] } };

                basePackage.Add(temp);
            }
        }
        json["basepackage"] = basePackage;

        Replace(json.ToString());
        // Saves even when nothing was added.
        Save();
    }

    /// <summary>
    /// Turns the joystick setting off through Config, drops basepackage entries whose name is not
    /// one of the six known packages, then makes checkpackage the same list as basepackage.
    /// </summary>
    public void CheckCopyDevice()
    {
        SingletonA<Config>.Instance.CheckUsingJoystick(false);

        string[] packageNames = new string[6] { "ZEROING", "TARGET", "FLIPFLOP", "AIMING", "TRAINING II(SLAVE)", "TRAINING II(MASTER)" };

        JObject json = JObject.Parse(m_json.ToString());

        JArray basePackageArray = json["basepackage"] as JArray;

        // Walks backwards so RemoveAt(i) only shifts entries already checked. For [A, X, B] with X
        // unknown, i=1 removes X and i=0 still reaches A.
        for (int i = basePackageArray.Count - 1; i >= 0; i--)
        {
            bool flag = false;

            string basePackageName = basePackageArray[i]["name"].ToString();

            for (int j = packageNames.Length - 1; j >= 0; j--)
            {
                string packageName = packageNames[j];

                if (basePackageName.Equals(packageName))
                {
                    flag = true;
                    break;
                }
            }

            if (!flag)
            {
                basePackageArray.RemoveAt(i);
            }
        }

        json["basepackage"] = basePackageArray;
        // Entries in checkpackage that basepackage lacks are lost here.
        json["checkpackage"] = json["basepackage"];

        Replace(json.ToString());
        Save();
    }
}
