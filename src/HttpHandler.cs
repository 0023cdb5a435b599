using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 유료 플레이 횟수와 결과 전달 (the game's side of the billing program "GPCalculate").
/// The game calls this only on a Windows player while GPCalculate runs. The billing program keeps
/// the remaining plays as a whole number in a local count file; this class reads it, takes plays
/// off it and hands each result over. playCount: above 0 plays left, 0 the last play is used,
/// below 0 no credit (also when there is no count file: no free plays).
/// </summary>
public class HttpHandler : Singleton<HttpHandler>
{
	const string DATA_DIR = "C:/FentaDor/Fentador/GPCalculate";
	const string COUNT_FILE = "count.txt";
	const string RESULT_FILE = "result.txt";

	const int NO_CREDIT = -1;

	public int playCount = NO_CREDIT;

	string m_strLocalData = "";

	string GetPath(string strFileName)
	{
		return Path.Combine(DATA_DIR, strFileName);
	}

	/// <summary>
	/// Reads the remaining plays from the count file. A missing or unreadable file means no credit.
	/// </summary>
	public void ReadCount()
	{
		playCount = NO_CREDIT;
		string strPath = GetPath(COUNT_FILE);
		try
		{
			if (!File.Exists(strPath))
			{
				Debug.Log("HttpHandler no count file " + strPath);
				return;
			}
			int nCount;
			if (int.TryParse(File.ReadAllText(strPath).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out nCount))
			{
				playCount = nCount;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("HttpHandler ReadCount : " + e.Message);
			playCount = NO_CREDIT;
		}
		Debug.Log("HttpHandler playCount " + playCount);
	}

	/// <summary>
	/// Reads the game's local data item (a file named after the key, e.g. "14emag", in the billing
	/// program's folder). Its text goes with every result sent; none gives an empty text.
	/// </summary>
	public void ReadLocalData(string strKey)
	{
		m_strLocalData = "";
		string strPath = GetPath(strKey);
		try
		{
			if (File.Exists(strPath))
			{
				m_strLocalData = File.ReadAllText(strPath).Trim();
			}
		}
		catch (Exception e)
		{
			Debug.LogError("HttpHandler ReadLocalData : " + e.Message);
		}
	}

	/// <summary>
	/// Takes nCount plays off the billing program's current count and writes the rest back. With no
	/// count file there is no credit: playCount stays negative and nothing is written.
	/// </summary>
	public void WriteCount(int nCount)
	{
		ReadCount();
		if (!File.Exists(GetPath(COUNT_FILE)))
		{
			return;
		}

		playCount -= nCount;
		try
		{
			File.WriteAllText(GetPath(COUNT_FILE), playCount.ToString(CultureInfo.InvariantCulture));
		}
		catch (Exception e)
		{
			Debug.LogError("HttpHandler WriteCount : " + e.Message);
		}
		Debug.Log("HttpHandler WriteCount " + nCount + " -> playCount " + playCount);
	}

	/// <summary>
	/// Hands a game's result to the billing program: one line appended to its result file, e.g.
	/// "game14,0,83456,1,&lt;local data&gt;,0;14;4;3;1;12;83456;83456;1". Each record is its fields joined
	/// by ';', records after the fifth field, newest first.
	/// </summary>
	public void SendDataServer(string strGame, float fScore, int nPlayTime, int nPlayer, BetterList<float[]> listRecords)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(strGame).Append(',');
		sb.Append(fScore.ToString(CultureInfo.InvariantCulture)).Append(',');
		sb.Append(nPlayTime.ToString(CultureInfo.InvariantCulture)).Append(',');
		sb.Append(nPlayer.ToString(CultureInfo.InvariantCulture)).Append(',');
		sb.Append(m_strLocalData);

		if (listRecords != null)
		{
			for (int i = 0; i < listRecords.size; i++)
			{
				float[] record = listRecords[i];
				sb.Append(',');
				if (record == null)
				{
					continue;
				}
				for (int j = 0; j < record.Length; j++)
				{
					if (j > 0)
					{
						sb.Append(';');
					}
					sb.Append(record[j].ToString(CultureInfo.InvariantCulture));
				}
			}
		}

		string strLine = sb.ToString();
		Debug.Log("HttpHandler SendDataServer " + strLine);
		try
		{
			Directory.CreateDirectory(DATA_DIR);
			File.AppendAllText(GetPath(RESULT_FILE), strLine + "\n");
		}
		catch (Exception e)
		{
			Debug.LogError("HttpHandler SendDataServer : " + e.Message);
		}
	}
}
