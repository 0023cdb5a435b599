using UnityEngine;

/// <summary>
/// 대기 시간 카운트, 경기 스톱워치, 시간 표시.
/// Everything runs on game time (Time.time), never the wall clock, so a run is repeatable.
/// </summary>
public class MHTime : Singleton<MHTime>
{
	/// <summary>
	/// Up reads the count as time gone by since CountSet, Down as time left until the limit; either
	/// way Count turns false when the limit is reached.
	/// </summary>
	public enum ECountType
	{
		Up,
		Down
	}

	// # 대기 시간 카운트
	bool m_bIsCount = false;
	float m_fCountStartTime = 0f;
	float m_fCountLimitTime = 0f;

	// # 스톱워치 (경기 시간)
	bool m_bIsStopWatch = false;
	float m_fStopWatchStartTime = 0f;

	public void StartA()
	{
		m_bIsCount = false;
		m_fCountStartTime = 0f;
		m_fCountLimitTime = 0f;
		m_bIsStopWatch = false;
		m_fStopWatchStartTime = 0f;
	}

	/// <summary>
	/// Starts the idle count of a page. The four numbers are read as (days, hours, minutes,
	/// seconds): the pages call CountSet(0, 0, 5, 0), i.e. 5 minutes of idle time on the ready and
	/// result pages. (Read as hours, minutes, seconds, milliseconds it would be 5 seconds, too short
	/// to read the results.)
	/// </summary>
	public void CountSet(int nDay, int nHour, int nMinute, int nSecond)
	{
		m_fCountLimitTime = (((nDay * 24f + nHour) * 60f) + nMinute) * 60f + nSecond;
		m_fCountStartTime = Time.time;
		m_bIsCount = true;
	}

	/// <summary>
	/// Polled each frame while a page waits: false once the time set by CountSet has run out, true
	/// while it runs and whenever no count is set (after StopCount).
	/// </summary>
	public bool Count(ECountType eType)
	{
		if (!m_bIsCount)
		{
			return true;
		}

		float fElapsed = Time.time - m_fCountStartTime;
		if (eType == ECountType.Down)
		{
			return m_fCountLimitTime - fElapsed > 0f;
		}
		return fElapsed < m_fCountLimitTime;
	}

	/// <summary>
	/// Ends the idle count. When a count was running, the page's wait has ended with a choice, and
	/// the stopwatch starts: the match starts this way, because the ready page's Close (ready code
	/// 1, GameMainScript SHOOTER) calls StopCount in the same frame as GameUIShootPage.CoStartA.
	/// A StopCount with no count running (the Clear button during play, the closes at boot) leaves
	/// the stopwatch alone, so RoundEnd reads the whole match.
	/// </summary>
	public void StopCount()
	{
		if (m_bIsCount)
		{
			m_bIsStopWatch = true;
			m_fStopWatchStartTime = Time.time;
		}
		m_bIsCount = false;
	}

	/// <summary>
	/// Milliseconds since the stopwatch started (see StopCount); 0 before any start.
	/// </summary>
	public float GetStopWatchElapsed()
	{
		if (!m_bIsStopWatch)
		{
			return 0f;
		}
		return (Time.time - m_fStopWatchStartTime) * 1000f;
	}

	/// <summary>
	/// Milliseconds as "mm:ss.ff" (minutes, seconds, hundredths). Example: 83456 gives "01:23.45".
	/// </summary>
	public static string DisplayTime(int nMilliSecond)
	{
		if (nMilliSecond < 0)
		{
			nMilliSecond = 0;
		}
		int nMinute = nMilliSecond / 60000;
		int nSecond = (nMilliSecond / 1000) % 60;
		int nHundredth = (nMilliSecond % 1000) / 10;
		return string.Format("{0:00}:{1:00}.{2:00}", nMinute, nSecond, nHundredth);
	}
}
