using System;
using System.IO;
using System.Net.Json;
using UnityEngine;

/// <summary>
/// 게임별 설정 (예: "setting_game14").
/// The shipped defaults are the TextAsset Resources/&lt;name&gt;.json. A saved copy lives at
/// Application.persistentDataPath/&lt;name&gt;.json; Load prefers it, and keys missing from the saved
/// copy keep their shipped default. Read through MHJsonParser, like Config and ATSConfig.
/// </summary>
public class Setting : SingletonA<Setting>
{
	string m_strName = "";
	JsonObject m_json = new JsonObjectCollection();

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
		m_json = new JsonObjectCollection();

		// # 기본값 (Resources)
		TextAsset textAsset = Resources.Load<TextAsset>(strName);
		try
		{
			m_json = SingletonA<MHJsonParser>.Instance.parse(textAsset.text);
		}
		catch (Exception e)
		{
			Debug.LogError("Setting default " + strName + " : " + e.Message);
		}

		// # 저장된 값
		string strPath = GetSavePath();
		if (File.Exists(strPath))
		{
			try
			{
				foreach (JsonObject item in (JsonObjectCollection)SingletonA<MHJsonParser>.Instance.parse(File.ReadAllText(strPath)))
				{
					((JsonObjectCollection)m_json).Add(item);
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
		Directory.CreateDirectory(Path.GetDirectoryName(strPath));
		File.WriteAllText(strPath, m_json.ToString());
	}

	public bool GetValueBool(string strKey)
	{
		return SingletonA<MHJsonParser>.Instance.GetBoolValue(m_json, strKey);
	}

	/// <summary>
	/// Element nIdx of an array value; a missing key or index is false.
	/// </summary>
	public bool GetValueBool(string strKey, int nIdx)
	{
		JsonObject jsonObject = SingletonA<MHJsonParser>.Instance.GetJsonObject(m_json, strKey);
		bool b;
		return bool.TryParse(SingletonA<MHJsonParser>.Instance.GetArrayValue(jsonObject, nIdx), out b) && b;
	}

	public float GetValueFloat(string strKey)
	{
		return (float)SingletonA<MHJsonParser>.Instance.GetDoubleValue(m_json, strKey);
	}

	public int GetValueInt(string strKey)
	{
		return SingletonA<MHJsonParser>.Instance.GetIntegerValue(m_json, strKey);
	}
}
