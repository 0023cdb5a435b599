/*
 * Holds shared static data: three texture slots, a list of float-array records, and colour tables
 * written as RRGGBBAA hex strings that HexToColor turns into Colors. DataReset destroys the
 * textures, nulls their slots and clears the list, so any reference kept to one of those textures
 * no longer works afterwards.
 */
using System.Globalization;
using UnityEngine;

public class GameDataUtil
{
	public static Texture2D[] m_ttTexture2Ds = new Texture2D[3];
	public static BetterList<float[]> m_listPushData = new BetterList<float[]>();

	public static string[] _m_colors =
	{
		"5A5A5AFF",
		"B04D9AFF",
		"40FF00FF",
		"FF4500FF",
		"FFA500FF",

		"000000FF",
		"FF001FFF",
		"688EF0FF",
		"FFFFFFFF",
		"FFFFFF64",
		"E433E5FF",
		"00000000"
	};

	public static string[] TextColor =
	{
		"FF001FFF",
		"FFFFFFFF",
		"464545FF",
		"D1D1D1FF",
		"00000000",
		"61B0FFFF",
		"FFA922FF",
		"79C12FFF",
	};

	public static string[] _sArrColor =
	{
		"FFFFFFFF",
		"3F8A4AFF",
		"3F8A4A46"
	};

	public static void DataReset()
	{
		for (int i = 0; i < m_ttTexture2Ds.Length; i++)
		{
			GameObject.Destroy(m_ttTexture2Ds[i]);
			m_ttTexture2Ds[i] = null;
		}
		m_listPushData.Clear();
	}

	/// <summary>
	/// Each two-digit pair is parsed as a byte, so a string shorter than eight characters throws
	/// from Substring, and non-hex digits throw FormatException.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
		byte a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r, g, b, a);
	}
}
