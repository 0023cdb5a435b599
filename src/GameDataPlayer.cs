using System;

public class GameDataPlayer
{
	/// <summary>
	/// Counts are floats so that ratios such as hits over shots divide without integer truncation.
	/// </summary>
	public static float fBulletCount = 0.0f;		// 총총
	public static float fHitBullet = 0.0f;			// 명중한총
	public static float fMissBullet = 0.0f;		// 명중되지 않은 총
	public static float fMouseBulletCount = 0.0f;	// 마우스 총 쏜 수

	public static bool bIsHit = false;
	public static int	nBestShootNum = 1;

	public static float fTotalTime = 0.0f;
	public static float fLevel = 0.0f;

	public static float fTotalBulletCount = 0.0f;
	public static float fTotalHitBullet = 0.0f;
	public static float fTotalMissBullet = 0.0f;

	public static DateTime tTimeOfShoot = DateTime.Now;  // 마우스 딜레이를 위한 변수
	public static DateTime tLastShootTime = DateTime.Now;  // 마우스 딜레이를 위한 변수

	public static float fShootTimeInterval = 0;		// 방금 쏜 탄알과 이전 탄알 사이의 시간 간격
	/// <summary>
	/// Starts at 0.35 seconds and is expected to change during play.
	/// </summary>
	public static float fBestTimeInterval = 0.35f;	// 두 발 연사에 필요한 평균 시간. 실시간으로 변함.

	/// <summary>
	/// Clears only the current round. Totals, the hit flag, the best shot number and the shot
	/// timestamps keep their values.
	/// </summary>
	public static void ResetNowData()
	{
		fBulletCount = 0.0f;
		fHitBullet = 0.0f;
		fMissBullet = 0.0f;
		fMouseBulletCount = 0.0f;
	}

	/// <summary>
	/// Clears the totals across rounds together with the level and the total time.
	/// </summary>
	public static void ResetTotalData()
	{
		fTotalBulletCount = 0.0f;
		fTotalHitBullet = 0.0f;
		fTotalMissBullet = 0.0f;
		fLevel = 0.0f;
		fTotalTime = 0.0f;
	}
}
