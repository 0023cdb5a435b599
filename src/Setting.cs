using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// 게임별 설정 (예: "setting_game14").
/// The shipped defaults are the TextAsset Resources/&lt;name&gt;.json. A saved copy lives at
/// Application.persistentDataPath/&lt;name&gt;.json; Load prefers it, and keys missing from the saved
/// copy keep their shipped default.
/// </summary>
public class Setting : SingletonA<Setting>
{
	string m_strName = "";
	JObject m_json = new JObject();

	private Setting()
	{
	}

	string GetSavePath()
	{
		return Path.Combine(Application.persistentDataPath, m_strName + ".json");
	}

	/// <summary>
	/// Reads the shipped defaults, then lays the saved copy (if any) over them. A broken saved copy
	/// is logged and the defaults are used.
	/// </summary>
	public void Load(string strName)
	{
		m_strName = strName;
		m_json = new JObject();

		// # 기본값 (Resources)
		TextAsset textAsset = Resources.Load<TextAsset>(strName);
		if (textAsset != null && !string.IsNullOrEmpty(textAsset.text))
		{
			try
			{
				m_json = JObject.Parse(textAsset.text);
			}
			catch (Exception e)
			{
				Debug.LogError("Setting default " + strName + " : " + e.Message);
			}
		}
		else
		{
			Debug.LogError("Setting default " + strName + " not found");
		}

		// # 저장된 값
		string strPath = GetSavePath();
		if (File.Exists(strPath))
		{
			try
			{
				JObject jsonSaved = JObject.Parse(File.ReadAllText(strPath));
				foreach (JProperty prop in jsonSaved.Properties())
				{
					m_json[prop.Name] = prop.Value;
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Setting " + strPath + " : " + e.Message);
			}
		}
	}

	public void Save()
	{
		if (string.IsNullOrEmpty(m_strName))
		{
			return;
		}

		string strPath = GetSavePath();
		string strDir = Path.GetDirectoryName(strPath);
		if (!string.IsNullOrEmpty(strDir))
		{
			Directory.CreateDirectory(strDir);
		}
		File.WriteAllText(strPath, m_json.ToString(Formatting.Indented));
	}

	public bool GetValueBool(string strKey)
	{
		return ToBool(m_json[strKey]);
	}

	/// <summary>
	/// Element nIdx of an array value. A plain (non-array) value counts as index 0.
	/// </summary>
	public bool GetValueBool(string strKey, int nIdx)
	{
		return ToBool(GetArrayToken(strKey, nIdx));
	}

	public float GetValueFloat(string strKey)
	{
		return (float)ToDouble(m_json[strKey]);
	}

	public int GetValueInt(string strKey)
	{
		return (int)Math.Round(ToDouble(m_json[strKey]));
	}

	JToken GetArrayToken(string strKey, int nIdx)
	{
		JToken token = m_json[strKey];
		if (token == null)
		{
			return null;
		}
		if (token.Type == JTokenType.Array)
		{
			JArray array = (JArray)token;
			if (nIdx < 0 || nIdx >= array.Count)
			{
				return null;
			}
			return array[nIdx];
		}
		return nIdx == 0 ? token : null;
	}

	// 없는 키는 false
	static bool ToBool(JToken token)
	{
		if (token == null)
		{
			return false;
		}
		switch (token.Type)
		{
			case JTokenType.Boolean:
				return (bool)token;
			case JTokenType.Integer:
			case JTokenType.Float:
				return (double)token != 0.0;
			case JTokenType.String:
				string str = ((string)token).Trim();
				bool b;
				if (bool.TryParse(str, out b))
				{
					return b;
				}
				return str == "1";
		}
		return false;
	}

	// 없는 키는 0
	static double ToDouble(JToken token)
	{
		if (token == null)
		{
			return 0.0;
		}
		switch (token.Type)
		{
			case JTokenType.Boolean:
				return (bool)token ? 1.0 : 0.0;
			case JTokenType.Integer:
			case JTokenType.Float:
				return (double)token;
			case JTokenType.String:
				double d;
				if (double.TryParse((string)token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					return d;
				}
				return 0.0;
		}
		return 0.0;
	}
}
