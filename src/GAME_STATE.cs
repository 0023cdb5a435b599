/// <summary>
/// Launcher states for LauncherMainScript.CoProc, one page each. NONE means "no state given"
/// (LauncherUISettingPage.SetActive, LauncherUINoticePage.SetLastState); NONE, WAITING and
/// UPDATEPANEL leave the loop idle. GameMainScript.GAME_STATE is the game's own, nested one.
/// </summary>
public enum GAME_STATE
{
	NONE,
	PORTOPEN,
	BOOT,
	WARNING,
	PRODUCT,
	COMMANDPOST,
	ANNOUNCEMENT,
	MASTERCOMMAND,
	SETTING,
	SENSORCHECK,
	NOTICE,
	PACKAGEMANAGER,
	SERIALINPUT,
	RUNAPP,
	UPDATEPANEL,
	WAITING,
	END
}
