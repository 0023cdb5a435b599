/*
 * Runs the launcher's startup and screen flow as a Unity component. On wake it sets the screen,
 * then a coroutine checks the NewMath sensor library in the local output folder against the
 * version the server reports, or the version bundled in Resources when offline. If the library is
 * older or too small, the coroutine downloads or unpacks a zip, and then hands a config to
 * NewMath. Start initialises and then closes the launcher pages, wires touch, serial and keypad
 * callbacks, and starts CoProc, a per-frame state machine driven by the static eGAME_STATE that
 * polls the active page's Proc result and switches pages. Touch and keypad input, including keys
 * built from a joystick or keyboard in Update, is routed to the page that matches eGAME_STATE.
 */
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LauncherMainScript : MonoBehaviour
{
	/// <summary>
	/// Shared current screen state; CoProc reads it every frame to pick which page's Proc to poll,
	/// and the touch and keypad handlers read it to choose which page receives input.
	/// </summary>
	public static GAME_STATE eGAME_STATE;

	private Coroutine checkTemperature;

	private float cleanTime;

	/// <summary>
	/// Set at the end of Start; until then OnApplicationFocus ignores focus changes, so focus
	/// events raised during startup do not reach pages that are not yet initialised.
	/// </summary>
	private bool bIsRunLauncher;

	/// <summary>
	/// Becomes true 3 seconds after Start through FullScreenCheck; while false, OnTouchesEnded and
	/// OnKeypadBegan drop all input.
	/// </summary>
	private bool bIsInstallBootCheck;

	/// <summary>
	/// Last seen mouse position, compared each frame in Update to detect movement.
	/// </summary>
	private Vector3 vector3MousePosition;

	public static string strOS;

	/// <summary>
	/// Seconds a joystick press blocks further joystick reads; once it has elapsed, the pressed
	/// flags are cleared.
	/// </summary>
	private float fKeyMaxDelay = 0.3f;

	/// <summary>
	/// Parallel to strCharArray: a true at index i puts the letter strCharArray[i] into the next
	/// joystick key string, so both arrays must keep the same length and order.
	/// </summary>
	private bool[] bIsCheckKeyArray = new bool[6] { false, false, false, false, false, false };

	private string[] strCharArray = new string[6] { "S", "L", "U", "R", "D", "M" };

	/// <summary>
	/// Time accumulated since the last joystick press; reset to 0 when the hold-off ends.
	/// </summary>
	private float fKeyDelay;

	private bool bIsJoystickKeyDown;

	/// <summary>
	/// Tracks whether Update has seen any joystick names; joystick keys are read only while it is
	/// true.
	/// </summary>
	private bool bIsJoystickConnected;

	private bool bIsUsingJoystick;

	/// <summary>
	/// Cursor object that Update moves to the mouse and hides after a second without movement.
	/// </summary>
	[SerializeField]
	private GameObject cursorObj;

	[SerializeField]
	private Text logtext;

	/// <summary>
	/// When true, OnKeypadBegan drops every key; touches are not gated by it.
	/// </summary>
	public static bool isUnregiRun;

	/// <summary>
	/// Seconds left before the cursor object is hidden; reset to 1 on each mouse move.
	/// </summary>
	private float cursorVisibleTime;

	/// <summary>
	/// Result of the last InternetCheck; NewMathDllSearch reads it only after awaiting that check.
	/// </summary>
	private bool isInternet;

	/// <summary>
	/// Threshold for SmtDB.dll: once the local NewMath version is above this, the file is deleted.
	/// </summary>
	private Version notNeedSmtDBVer = new Version("2.0.0.3");

	/// <summary>
	/// Assigned at the start of NewMathDllSearch; GetVersionFromTxt reads it, so calling that
	/// method before the search has started finds no file and returns null.
	/// </summary>
	private string dllVerPath;

	/// <summary>
	/// Reads the local version from DllVer.txt and gets a reference version from the server, or
	/// from Resources when offline. It replaces the library when the reference is newer or the
	/// local copy is missing or too small, and it calls SetMathConfig in every branch.
	/// </summary>
	private IEnumerator NewMathDllSearch()
	{
		dllVerPath = "C:\\FentaDor\\Fentador\\Launcher\\Output\\Sensor_dll\\DllVer.txt";
		string newMathDownloadUrl = string.Empty;
		Version localNewmathDllVer = new Version("1.0.0.0");
		Version cloudNewmathDllVer = null;
		// Awaited so that isInternet reflects this run before the download branches read it.
		yield return StartCoroutine(InternetCheck());

		bool isSmtDBExist = false;

		bool isPrevDllExist = false;

		bool isNeedUpdate = false;

		string smtdbPath = "C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/SmtDB.dll"; 
		string PHP_GETMATHisDLLVersion = "https://updates.example/smt/core/NewmathDllVer.php";
		string outputDir = "C:/FentaDor/Fentador/Launcher/Output/Sensor_dll"; // 다운로드 폴더
		// Creating the folder first keeps the later File.Delete and File.WriteAllBytes calls from
		// failing on a missing directory.
		if(!Directory.Exists(outputDir))
		{
			Directory.CreateDirectory(outputDir);
		}

		if(File.Exists(smtdbPath))
		{
			isSmtDBExist = true;
		}
		
		
		// A library under 50 * 1024 = 51200 bytes, including a missing one counted as 0, is
		// treated as broken: both it and DllVer.txt are removed and an update is forced. E.g. a
		// 30000-byte NewMath.dll is deleted, while a 60000-byte one keeps the version read from
		// the text.
		if(File.Exists(dllVerPath))
		{
			string DllPath = "C:\\FentaDor\\Fentador\\Launcher\\Output\\Sensor_dll\\NewMath.dll";
			FileInfo dllInfo = new FileInfo(DllPath);

			long fileSizeInBytes = dllInfo.Exists ? dllInfo.Length : 0;

			if (fileSizeInBytes < 50 * 1024)
			{
				Debug.Log($"[{dllInfo.Name}] 크기({fileSizeInBytes} 바이트)가 50KB 미만이므로 삭제합니다.");

				if (File.Exists(DllPath))
				{
					File.Delete(DllPath);
				}
				File.Delete(dllVerPath);
				isPrevDllExist = false;
				
				isNeedUpdate = true;

			}
			else
			{
				localNewmathDllVer = GetVersionFromTxt();
				isPrevDllExist = true;
			}
		}
		else
		{
			isPrevDllExist = false;
		}

		// Without a usable previous DLL the update flag is forced here, but it is recomputed below
		// whenever both versions are known.
		if (isPrevDllExist)
		{
			localNewmathDllVer = GetVersionFromTxt();
		}
		else
		{
			isNeedUpdate = true;
		}

		if (isInternet)
		{
			// The server reply is JSON with NewmathDllVer and DownloadURL. On a network or HTTP
			// error, or a parse failure caught by the empty catch, cloudNewmathDllVer stays null
			// and newMathDownloadUrl stays empty, which routes any needed update to the bundled
			// copy.
			using (UnityWebRequest www = UnityWebRequest.Get(PHP_GETMATHisDLLVersion))
			{
				yield return www.SendWebRequest();

				if (www.isNetworkError || www.isHttpError)
				{
					www.Dispose();
				}
				else
				{
					try
					{
						JObject jsonResult = JObject.Parse(www.downloadHandler.text);

						string versionStr = jsonResult["NewmathDllVer"]?.ToString();
						newMathDownloadUrl = jsonResult["DownloadURL"]?.ToString();
						
						Version.TryParse(versionStr, out cloudNewmathDllVer);
						www.Dispose();
					}
					catch (Exception)
					{
						
					}
				}
			}
			
		}
		else
		{
			// Offline, the version named by the bundled Resources asset is used as the reference.
			cloudNewmathDllVer = GetVersionFromResources();
		}
		
		//서버, 로컬 버전이 다를 시 새로 덮어씀
		if (localNewmathDllVer != null && cloudNewmathDllVer != null)
		{
			isNeedUpdate = CompareVersion(localNewmathDllVer, cloudNewmathDllVer);
		}
		
		if (isNeedUpdate)
		{
			// File.Delete does not throw for an absent file, so this succeeds even when the size
			// check already removed it.
			File.Delete("C:/FentaDor/Fentador/Launcher/Output/Sensor_dll/NewMath.dll");
			
			// The download path needs both a live connection and a URL from the server reply;
			// otherwise the bundled zip in Resources is unpacked instead.
			if (isInternet && !string.IsNullOrEmpty(newMathDownloadUrl))
			{
				using (UnityWebRequest www = UnityWebRequest.Get(newMathDownloadUrl))
				{
					yield return www.SendWebRequest();

					
					if (www.isNetworkError || www.isHttpError)
					{
						www.Dispose();
					}
					else
					{
						// The response bytes are written as NewMath.zip in the output folder,
						// unpacked there, and the zip is removed, leaving whatever files the
						// archive contains.
						byte[] zipBytes = www.downloadHandler.data;
						string zipFilePath = $"{outputDir}/NewMath.zip";

						File.WriteAllBytes(zipFilePath, zipBytes);

						PackageZip package = new PackageZip();
						package.UnZipFile(zipFilePath,outputDir);

						File.Delete(zipFilePath);
						www.Dispose();
					}
				}
				
				// Re-read so that the SmtDB check below sees the version just installed; if the
				// download failed, this reads whatever DllVer.txt remains, which can be null after
				// the size-check deletion.
				localNewmathDllVer = GetVersionFromTxt();
				Singleton<NewMath>.Instance.SetMathConfig(SingletonA<Warning>.Instance.m_json);
			}
			else
			{
				CopyAndExtractDll(outputDir);
				localNewmathDllVer = GetVersionFromTxt();
				Singleton<NewMath>.Instance.SetMathConfig(SingletonA<Warning>.Instance.m_json);
			}
			

		}
		else
		{
			Singleton<NewMath>.Instance.SetMathConfig(SingletonA<Warning>.Instance.m_json);
		}
		
		
		if (isSmtDBExist)
		{
			if (CompareVersion(notNeedSmtDBVer, localNewmathDllVer)) //2.0.0.3 보다 높으면 SMT.DB는 더이상 사용하지 않기때문에 지움
			{
				Debug.Log("SMT DB 삭제");
				if (isSmtDBExist)
				{
					File.Delete(smtdbPath);
				}
			}
			else
			{
				Debug.Log("SMT DB 있어야 되는 버전임");
			}
		}
	}

	/// <summary>
	/// Returns true only when InputVer2 is strictly greater than InputVer1, and false for equal or
	/// older, after logging which side is larger. InputVer1 must not be null or CompareTo throws.
	/// </summary>
	private bool CompareVersion(Version InputVer1, Version InputVer2)
	{
		int result = InputVer1.CompareTo(InputVer2);

		if (result > 0)
		{
			Debug.Log($"InputVer1 가 더 큼.");
			return false;
		}

		if (result < 0)
		{
			Debug.Log("InputVer2가 더 큼");
			return true;
		}

		Debug.Log("두 파일의 버전이 동일합니다.");
		return false;
	}

	/// <summary>
	/// Builds a Version from the file's embedded FileVersion string; the Version constructor throws
	/// if that string is null or not dotted numbers.
	/// </summary>
	private Version GetFileVersion(string filePath)
	{
		System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(filePath);
		return new Version(versionInfo.FileVersion);
	}

	/// <summary>
	/// Requests the netcheck script on the PackageManager base address with a 3-second timeout; any
	/// network or HTTP error, including a timeout, sets isInternet false.
	/// </summary>
	private IEnumerator InternetCheck()
	{
		string php = $"{Singleton<PackageManager>.Instance.GetBaseAddress()}/smt/core/SMT.Netcheck.php";
		using (UnityWebRequest uwr = UnityWebRequest.Get(php))
		{
			uwr.timeout = 3;
			yield return uwr.SendWebRequest();

			if (uwr.isNetworkError || uwr.isHttpError)
			{
				isInternet = false;
				uwr.Dispose();
			}
			else
			{
				isInternet = true;
				uwr.Dispose();
			}
		}
        
	}

	private Version GetVersionFromResources()
	{
		try
		{
			TextAsset[] mathAssets = Resources.LoadAll<TextAsset>("NewMath");
			foreach (TextAsset asset in mathAssets)
			{
				Match match = Regex.Match(asset.name, @"NewMath_(\d+\.\d+\.\d+\.\d+)");
				if (match.Success)
				{
					string versionStr = match.Groups[1].Value;
					Debug.Log("🔹 파일명에서 추출된 버전: " + versionStr);
					return new Version(versionStr);
				}
			}

			Debug.LogError("🔹 버전 정보를 포함한 파일을 찾을 수 없습니다.");
			return null;
		}
		catch (Exception e)
		{
			Debug.LogError("🔹 버전 가져오는 중 오류 발생: " + e.Message);
			return null;
		}
	}

	/// <summary>
	/// Reads DllVer.txt, trimmed of surrounding whitespace and newlines, as a Version; returns null
	/// when the file is missing or the text does not parse, so callers must handle null.
	/// </summary>
	Version GetVersionFromTxt()
	{
		if (!File.Exists(dllVerPath))
		{
			Debug.LogError("🔹 버전 파일이 존재하지 않습니다: " + dllVerPath);
			return null;
		}

		try
		{
			string versionStr = File.ReadAllText(dllVerPath).Trim();
			return new Version(versionStr);
		}
		catch (Exception e)
		{
			Debug.LogError("🔹 버전 파일 읽기 중 오류 발생: " + e.Message);
			return null;
		}
	}

	/// <summary>
	/// Writes the bytes of the matching bundled TextAsset to NewMath.zip in zipTempPath, unzips it
	/// there and deletes the zip. Errors are logged and not rethrown, so after a failure the
	/// caller's re-read of DllVer.txt sees the file as it was left.
	/// </summary>
	void CopyAndExtractDll(string zipTempPath)
	{
		try
		{
			// Resources에서 NewMath 폴더 내의 모든 텍스트 에셋 로드
			TextAsset[] mathAssets = Resources.LoadAll<TextAsset>("NewMath");
			TextAsset selectedTextAsset = null;
			string versionStr = null;

			// 포맷에 맞는 리소스 파일을 찾음 (예: NewMath_4.34.05.16)
			foreach (TextAsset asset in mathAssets)
			{
				System.Text.RegularExpressions.Match match =
				System.Text.RegularExpressions.Regex.Match(asset.name, @"NewMath_(\d+\.\d+\.\d+\.\d+)");
				if (match.Success)
				{
					selectedTextAsset = asset;
					versionStr = match.Groups[1].Value; // 버전 정보 추출
					break;
				}
			}

			if (selectedTextAsset == null || versionStr == null)
			{
				Debug.LogError("🔹 버전 정보를 포함한 파일을 찾을 수 없습니다.");
				return;
			}

			Debug.Log("🔹 선택된 파일: " + selectedTextAsset.name + ", 버전: " + versionStr);

			// 압축 파일을 그대로 임시 폴더에 복사
			string tempZipFilePath = Path.Combine(zipTempPath, "NewMath.zip");
			File.WriteAllBytes(tempZipFilePath, selectedTextAsset.bytes);
			Debug.Log("✅ 파일 복사 완료: " + tempZipFilePath);

			PackageZip mathPackage = new PackageZip();
			mathPackage.UnZipFile(tempZipFilePath, zipTempPath);
			File.Delete(tempZipFilePath);
		}
		catch (Exception ex)
		{
			Debug.LogError("❌ 파일 복사 및 압축 해제 중 오류 발생: " + ex.Message);
		}
	}

	/// <summary>
	/// Sets a 1080x1920 fullscreen mode, keeps the screen awake, brings the window to the top and
	/// starts the library check, which runs alongside Start rather than blocking it.
	/// </summary>
	private void Awake()
	{
		Screen.SetResolution(1080, 1920, true);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.runInBackground = false;
		strOS = "1";
		SingletonA<MHAlwaysOnTop>.Instance.BringWindowToTop();
		StartCoroutine(NewMathDllSearch());

	}

	/// <summary>
	/// Every page gets StartA before any Close, and eGAME_STATE is set to PORTOPEN before CoProc
	/// starts, so CoProc's first iteration runs the boot sequence. Setting bIsRunLauncher last
	/// enables focus handling only after all of this.
	/// </summary>
	private void Start()
	{
		Cursor.visible = false;
		cursorObj.SetActive(false);
		SingletonA<Config>.Instance.Load();
		SingletonA<ATSConfig>.Instance.Load();
		MHLogManager.LoadLog();
		Singleton<LauncherUIBootPage>.Instance.StartA();
		Singleton<LauncherUIWarningPage>.Instance.StartA();
		Singleton<LauncherUIMasterCommand>.Instance.StartA();
		Singleton<LauncherUICommandPost>.Instance.StartA();
		Singleton<LauncherUIAnnouncementPage>.Instance.StartA();
		Singleton<LauncherUISettingPage>.Instance.StartA();
		Singleton<LauncherUISensorPage>.Instance.StartA();
		Singleton<LauncherUIUpdatePage>.Instance.StartA();
		Singleton<LauncherUINoticePage>.Instance.StartA();
		Singleton<LauncherUIProductPage>.Instance.StartA();
		Singleton<LauncherUIPackageManagerPage>.Instance.StartA();
		Singleton<LauncherUISerialInputPage>.Instance.StartA();
		
		Singleton<MHTime>.Instance.StartA();
		SingletonA<AudioPlayer>.Instance.Load("Etc");
		SingletonA<AudioPlayer>.Instance.Load("MissA");
		SingletonA<AudioPlayer>.Instance.Load("BGM");
		Singleton<MHTouchesEvent>.Instance.SetCallbackTouchBegan(OnTouchesBegan);
		Singleton<MHTouchesEvent>.Instance.SetCallbackTouchEnded(OnTouchesEnded);
		Singleton<MHTouchesEvent>.Instance.SetCallbackTouchMoved(OnTouchesMoved);
		Singleton<PackageManager>.Instance.StartA();
		Singleton<LauncherUIBootPage>.Instance.Close();
		Singleton<LauncherUISettingPage>.Instance.Close();
		Singleton<LauncherUISensorPage>.Instance.Close();
		Singleton<LauncherUIWarningPage>.Instance.Close();
		Singleton<LauncherUIMasterCommand>.Instance.Close();
		Singleton<LauncherUICommandPost>.Instance.Close();
		Singleton<LauncherUIAnnouncementPage>.Instance.Close();
		Singleton<LauncherUIUpdatePage>.Instance.Close();
		Singleton<LauncherUINoticePage>.Instance.Close();
		Singleton<LauncherUIProductPage>.Instance.Close();
		Singleton<LauncherUIPackageManagerPage>.Instance.Close();
		Singleton<LauncherUISerialInputPage>.Instance.Close();
		
		Singleton<MHSerialInterface>.Instance.StartA();
		Singleton<MHSerialInterface>.Instance.SetCallbackTouchEnded(OnTouchesEndedPort);
		Singleton<MHSerialInterface>.Instance.SetCallbackKeypadBegan(OnKeypadBegan);
		// The config value is scaled by 0.01, e.g. 70 becomes 0.7.
		SingletonA<AudioPlayer>.Instance.SetBGMVolume(SingletonA<Config>.Instance.GetValueInt("bgmvolume") * 0.01f);
		eGAME_STATE = GAME_STATE.PORTOPEN;
		Singleton<LauncherUIBootPage>.Instance.SetCallbackJsonData();
		Singleton<LauncherUIProductPage>.Instance.SetCallbackKeyRecv();
		StartCoroutine(CoProc());
		StartCoroutine(FullScreenCheck());
		Singleton<PackageManager>.Instance.CheckFileNotDown();
		Resources.UnloadUnusedAssets();
		bIsRunLauncher = true;
	}

	private void OnApplicationQuit()
	{
		Singleton<MHSerialInterface>.Instance.Release();
        MHLogManager.Release();
    }

	/// <summary>
	/// Once running, regaining focus calls MHFileManager.ProcessKill, re-enables serial input,
	/// clears the input display and closes the master command page if that state is active. Losing
	/// focus pauses serial input and, unless PackageManager reports gameFocus, has FocusWindow
	/// click at (0, 0).
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if (!bIsRunLauncher)
		{
			return;
		}
		if (focus)
		{
			MHFileManager.ProcessKill();
			Singleton<MHSerialInterface>.Instance.SetActive(true);
			SingletonA<InputDisplay>.Instance.Clear();
			Singleton<LauncherUICommandPost>.Instance.DelayPackageCheck(false);
			if (eGAME_STATE == GAME_STATE.MASTERCOMMAND)
			{
				Singleton<LauncherUIMasterCommand>.Instance.FocusClose();
			}
			MHLogManager.LoadLog();
		}
		else
		{
			Singleton<MHSerialInterface>.Instance.SetActive(false);
			if (!Singleton<PackageManager>.Instance.gameFocus)
			{
				FocusWindow.instance.MouseClick(0, 0);
			}
		}
	}
	/// <summary>
	/// Shows the cursor object at the mouse's world position whenever the mouse moves and hides it
	/// after 1 second without movement; joystick mode is re-read from Config each frame.
	/// </summary>
	private void Update()
	{
		bIsUsingJoystick = SingletonA<Config>.Instance.bIsUsingJoystick;
		
		
		if (Input.mousePosition != vector3MousePosition)
		{
			cursorObj.SetActive(true);
			Vector3 MousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			cursorObj.transform.position = new Vector3(MousePosition.x,MousePosition.y);
			vector3MousePosition = Input.mousePosition;
			cursorVisibleTime = 1f;
			
		}else if (cursorVisibleTime > 0f)
		{
			cursorVisibleTime -= Time.deltaTime;

			if (cursorVisibleTime <= 0f)
			{
				cursorObj.SetActive(false);
			}
		}
		
		
		
		
		// In the frame a joystick appears, only the flag is set, and key reads start the next
		// frame; when it disappears, the method returns before reading keys. With joystick mode
		// off, keyboard keys are read instead.
		if (bIsUsingJoystick)
		{
			var controllers = Input.GetJoystickNames();

			if (bIsJoystickConnected)
			{
				if (controllers.Length == 0)
				{
					bIsJoystickConnected = false;
					return;
				}
				
				JoystickKeyCheck(true);
			}
			else
			{
				if (controllers.Length != 0)
				{
					bIsJoystickConnected = true;
				}
			}
 

		}
		else
		{
			JoystickKeyCheck(false);
		}
	}

	private void OnTouchesMoved(float x, float y)
	{
	}

	private void OnTouchesBegan(float x, float y)
	{
	}

	/// <summary>
	/// Touches are ignored for the first 3 seconds and while the update page is active; otherwise
	/// they go to the page matching eGAME_STATE, with SETTING forwarding only when _nPage is 0.
	/// States without a case, such as BOOT, drop the touch.
	/// </summary>
	private void OnTouchesEnded(float x, float y)
	{
		if (!bIsInstallBootCheck)
		{
			return;
		}
		
		if (Singleton<LauncherUIUpdatePage>.Instance.GetActive())
		{
			return;
		}
		
		switch (eGAME_STATE)
		{
		case GAME_STATE.WARNING:
			Singleton<LauncherUIWarningPage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.PRODUCT:
			Singleton<LauncherUIProductPage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.COMMANDPOST:
			Singleton<LauncherUICommandPost>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.ANNOUNCEMENT:
			Singleton<LauncherUIAnnouncementPage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.SETTING:
			if (Singleton<LauncherUISettingPage>.Instance._nPage == 0)
			{
				GameSettingPage.Instance.UIOnClick(x, y);
			}
			break;
		case GAME_STATE.SENSORCHECK:
			Singleton<LauncherUISensorPage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.NOTICE:
			Singleton<LauncherUINoticePage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.MASTERCOMMAND:
			Singleton<LauncherUIMasterCommand>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.PACKAGEMANAGER:
			Singleton<LauncherUIPackageManagerPage>.Instance.UIOnClick(x, y);
			break;
		case GAME_STATE.SERIALINPUT:
			Singleton<LauncherUISerialInputPage>.Instance.UIOnClick(x, y);
			break;
		}
	}

	/// <summary>
	/// Serial touches have Screen.height added to y before dispatch, e.g. y 100 on a 1920-high
	/// screen reaches the pages as 2020.
	/// </summary>
	private void OnTouchesEndedPort(float x, float y)
	{
		OnTouchesEnded(x, y + Screen.height);
	}

	/// <summary>
	/// Same routing as OnTouchesEnded, with an extra gate on isUnregiRun; receives serial keypad
	/// strings and the strings built in JoystickKeyCheck.
	/// </summary>
	private void OnKeypadBegan(string keys)
	{
		if (isUnregiRun)
		{
			return;
		}
		
		if (!bIsInstallBootCheck)
		{
			return;
		}

		if (Singleton<LauncherUIUpdatePage>.Instance.GetActive())
		{
			return;
		}
		
		switch (eGAME_STATE)
		{
		case GAME_STATE.WARNING:
			Singleton<LauncherUIWarningPage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.PRODUCT:
			Singleton<LauncherUIProductPage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.COMMANDPOST:
			Singleton<LauncherUICommandPost>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.ANNOUNCEMENT:
			Singleton<LauncherUIAnnouncementPage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.SETTING:
			if (Singleton<LauncherUISettingPage>.Instance._nPage == 0)
			{
				GameSettingPage.Instance.OnKeypadBegan(keys);
			}
			break;
		case GAME_STATE.SENSORCHECK:
			Singleton<LauncherUISensorPage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.NOTICE:
			Singleton<LauncherUINoticePage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.MASTERCOMMAND:
			Singleton<LauncherUIMasterCommand>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.PACKAGEMANAGER:
			Singleton<LauncherUIPackageManagerPage>.Instance.OnKeypadBegan(keys);
			break;
		case GAME_STATE.SERIALINPUT:
			Singleton<LauncherUISerialInputPage>.Instance.OnKeypadBegan(keys);
			break;
		}
	}

	/// <summary>
	/// Polls once per frame: each state calls its page's Proc, and a returned code with no branch
	/// keeps the state. A listed code closes or hides the current page, opens the next and sets
	/// eGAME_STATE; on most pages code 2 moves to END, which quits through AppManager.Quit(1).
	/// </summary>
	private IEnumerator CoProc()
	{
		while (true)
		{
			yield return null;
			switch (eGAME_STATE)
			{
			// PORTOPEN runs once: it shows the boot page, starts the net and install-data checks
			// and sends "Q\n" over serial or the Android internal UART. It then waits for
			// SerialVerCheck, at most about 1 second, plus 2 seconds before moving to BOOT.
			case GAME_STATE.PORTOPEN:
				Singleton<LauncherUIBootPage>.Instance.SetActive(true);
				StartCoroutine(Singleton<LauncherUIBootPage>.Instance.CoNetCheck());
				StartCoroutine(Singleton<PackageManager>.Instance.OnInstallDataCheck());
				Singleton<LauncherUIBootPage>.Instance.SetVerText();
				if (Application.platform != RuntimePlatform.Android)
				{
					Singleton<MHSerialInterface>.Instance.SendData(1, "Q\n");
				}
				else
				{
					Singleton<NativeInternaluart>.Instance.SendData("Q\n");
				}

				yield return StartCoroutine(SerialVerCheck());
				yield return new WaitForSeconds(2f);
				Singleton<LauncherUIBootPage>.Instance.CheckSensorType();
				eGAME_STATE = GAME_STATE.BOOT;
				Singleton<LauncherUIBootPage>.Instance.StartShow();
				Debug.LogError(SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"));
				if (SingletonA<ATSConfig>.Instance.GetValueBool("checkPass"))
				{
					Singleton<LauncherUIProductPage>.Instance.LoopLoginCheck();
				}
				break;
			case GAME_STATE.PRODUCT:
			{
				int num3 = Singleton<LauncherUIProductPage>.Instance.Proc();
				if (num3 == 1)
				{
					eGAME_STATE = GAME_STATE.BOOT;
					Singleton<LauncherUIProductPage>.Instance.Close();
					Singleton<LauncherUIBootPage>.Instance.StartShow();
				}
				else if (num3 == 2)
				{
					eGAME_STATE = GAME_STATE.END;
				}
				else if (num3 == 3)
				{
					eGAME_STATE = GAME_STATE.SETTING;
					Singleton<LauncherUIProductPage>.Instance.Close();
					Singleton<LauncherUISettingPage>.Instance.SetActive(true, GAME_STATE.NONE);
				}
				break;
			}
			case GAME_STATE.BOOT:
			{
				int nProcBoot = Singleton<LauncherUIBootPage>.Instance.Proc();
				if (nProcBoot == 1)
				{
					eGAME_STATE = GAME_STATE.WARNING;
					Singleton<LauncherUIBootPage>.Instance.Close();
					Singleton<LauncherUIWarningPage>.Instance.StartShow();
				}
				else if (nProcBoot == 2)
				{
					eGAME_STATE = GAME_STATE.END;
				}
				else if (nProcBoot == 3)
				{
					eGAME_STATE = GAME_STATE.SERIALINPUT;
					Singleton<LauncherUIBootPage>.Instance.Close();
					Singleton<LauncherUISerialInputPage>.Instance.eGAME_STATE = GAME_STATE.BOOT;
					Singleton<LauncherUISerialInputPage>.Instance.StartShow();
				}
				break;
			}
			case GAME_STATE.WARNING:
			{
				int nProcWarning = Singleton<LauncherUIWarningPage>.Instance.Proc();
				if (nProcWarning == 1)
				{
					// This wait suspends the whole loop, so no state is polled and the warning
					// page stays open until it ends.
					yield return new WaitForSeconds(1f);
					eGAME_STATE = GAME_STATE.COMMANDPOST;
					Singleton<LauncherUIWarningPage>.Instance.Close();
					Singleton<LauncherUICommandPost>.Instance.StartShow();
				}
				else if (nProcWarning == 2)
				{
					eGAME_STATE = GAME_STATE.END;
				}
				break;
			}
			case GAME_STATE.COMMANDPOST:
			{
				int nProcCommandPost = Singleton<LauncherUICommandPost>.Instance.Proc();
				if (nProcCommandPost == 1)
				{
					eGAME_STATE = GAME_STATE.SETTING;
					Singleton<LauncherUICommandPost>.Instance.Close();
					Singleton<LauncherUISettingPage>.Instance.StartShow();
				}
				else if (nProcCommandPost == 2)
				{
					eGAME_STATE = GAME_STATE.END;
				}
				else if (nProcCommandPost == 3)
				{
					eGAME_STATE = GAME_STATE.ANNOUNCEMENT;
					Singleton<LauncherUICommandPost>.Instance.Close();
					Singleton<LauncherUIAnnouncementPage>.Instance.StartShow();
				}
				else if (nProcCommandPost == 10)
				{
					// Code 10 only hides the command post, and MASTERCOMMAND brings it back with
					// SetActive(true) on its code 2, as ANNOUNCEMENT does.
					eGAME_STATE = GAME_STATE.MASTERCOMMAND;
					Singleton<LauncherUICommandPost>.Instance.SetActive(false);
				}
				break;
			}
			case GAME_STATE.ANNOUNCEMENT:
			{
				int nProcAnnouncement = Singleton<LauncherUIAnnouncementPage>.Instance.Proc();
				if (nProcAnnouncement == 2)
				{
					eGAME_STATE = GAME_STATE.COMMANDPOST;
					Singleton<LauncherUIAnnouncementPage>.Instance.Close();
					Singleton<LauncherUICommandPost>.Instance.SetActive(true);
				}
				break;
			}
			case GAME_STATE.MASTERCOMMAND:
			{
				int nProcMasterCommand = Singleton<LauncherUIMasterCommand>.Instance.Proc();
				if (nProcMasterCommand == 2)
				{
					eGAME_STATE = GAME_STATE.COMMANDPOST;
					Singleton<LauncherUIMasterCommand>.Instance.Close();
					Singleton<LauncherUICommandPost>.Instance.SetActive(true);
				}
				break;
			}
			case GAME_STATE.SETTING:
			{
				int nProcSetting = Singleton<LauncherUISettingPage>.Instance.Proc();
				if (nProcSetting == 1)
				{
					eGAME_STATE = GAME_STATE.COMMANDPOST;
					Singleton<LauncherUISettingPage>.Instance.Close();
					Singleton<LauncherUICommandPost>.Instance.SetActive(true);
				}
				else if (nProcSetting == 2)
				{
					eGAME_STATE = GAME_STATE.END;
				}
				else if (nProcSetting == 3)
				{
					eGAME_STATE = GAME_STATE.SENSORCHECK;
					Singleton<LauncherUISettingPage>.Instance.Close();
					Singleton<LauncherUISensorPage>.Instance.StartShow();
				}
				else if (nProcSetting == 11)
				{
					eGAME_STATE = GAME_STATE.PRODUCT;
					Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
					// Codes 11 and 12 both open the product page and differ only in the
					// ProductRegister argument.
					Singleton<LauncherUIProductPage>.Instance.StartShow(true, true);
					Singleton<LauncherUIProductPage>.Instance.ProductRegister(true);
					Singleton<LauncherUISettingPage>.Instance.SetProc(0);
				}
				else if (nProcSetting == 12)
				{
					eGAME_STATE = GAME_STATE.PRODUCT;
					Singleton<LauncherUISettingPage>.Instance.SetActive(false, GAME_STATE.NONE);
					Singleton<LauncherUIProductPage>.Instance.StartShow(true, true);
					Singleton<LauncherUIProductPage>.Instance.ProductRegister(false);
					Singleton<LauncherUISettingPage>.Instance.SetProc(0);
				}
				else if (nProcSetting == 13)
				{
					eGAME_STATE = GAME_STATE.PACKAGEMANAGER;
					Singleton<LauncherUISettingPage>.Instance.Close();
					Singleton<LauncherUIPackageManagerPage>.Instance.StartShow();
				}
				break;
			}
			case GAME_STATE.SENSORCHECK:
			{
				if (Singleton<LauncherUISensorPage>.Instance.Proc() == 1)
				{
					eGAME_STATE = GAME_STATE.SETTING;
					Singleton<LauncherUISensorPage>.Instance.Close();
					Singleton<LauncherUISettingPage>.Instance.SetActive(true, GAME_STATE.NONE);
					GameSettingPage.Instance.SetActive();
				}
				break;
			}
			case GAME_STATE.RUNAPP:
				// RUNAPP and END both switch to WAITING, where the loop idles, so END calls Quit a
				// single time.
				eGAME_STATE = GAME_STATE.WAITING;
				break;
			case GAME_STATE.END:
				eGAME_STATE = GAME_STATE.WAITING;
				AppManager.Quit(1);
				break;
			case GAME_STATE.NOTICE:
			{
				Singleton<LauncherUINoticePage>.Instance.Proc();
				break;
			}
			case GAME_STATE.PACKAGEMANAGER:
			{
				int nProcPackageManager = Singleton<LauncherUIPackageManagerPage>.Instance.Proc();
				if (nProcPackageManager == 1)
				{
					eGAME_STATE = GAME_STATE.SETTING;
					Singleton<LauncherUIPackageManagerPage>.Instance.Close();
					Singleton<LauncherUISettingPage>.Instance.SetActive(true, GAME_STATE.NONE);
					GameSettingPage.Instance.SetActive();
				}
				break;
			}
			case GAME_STATE.SERIALINPUT:
			{
				int num = Singleton<LauncherUISerialInputPage>.Instance.Proc();
				if (num == 1)
				{
					eGAME_STATE = GAME_STATE.WARNING;
					Singleton<LauncherUISerialInputPage>.Instance.Close();
					Singleton<LauncherUIWarningPage>.Instance.StartShow();
				}
				else if (num == 2)
				{
					eGAME_STATE = GAME_STATE.SETTING;
					Singleton<LauncherUISerialInputPage>.Instance.Close();
					GameSettingPage.Instance.StartShow();
					// productCheckEnd receives "pass" for code 2 and "skip" for code 3, and only
					// when a listener is set.
					Singleton<LauncherUISerialInputPage>.Instance.productCheckEnd?.Invoke("pass");
				}

				else if (num == 3)
				{
					eGAME_STATE = GAME_STATE.SETTING;
					
					Singleton<LauncherUISerialInputPage>.Instance.Close();
					GameSettingPage.Instance.StartShow();
					Singleton<LauncherUISerialInputPage>.Instance.productCheckEnd?.Invoke("skip");
				}

			
				break;
			}
			case GAME_STATE.NONE:
			case GAME_STATE.WAITING:
			case GAME_STATE.UPDATEPANEL:
				break;
			}
		}
	}

	/// <summary>
	/// Enables touch and keypad input 3 seconds after Start.
	/// </summary>
	private IEnumerator FullScreenCheck()
	{
		yield return new WaitForSeconds(3.0f);
		bIsInstallBootCheck = false;
		bIsInstallBootCheck = true;
	}
	
	/// <summary>
	/// With a joystick, a press sets a flag for each active direction or button and builds one
	/// string in strCharArray order S, L, U, R, D, M, so down with Fire3 gives "SD" and left plus
	/// up gives "LU". Further reads wait until fKeyMaxDelay (0.3 s) has passed, then all flags
	/// clear. Without one, the else-if chain sends at most one key per frame.
	/// </summary>
	private void JoystickKeyCheck(bool joystick)
	{
		if (joystick)
		{
			if (bIsJoystickKeyDown == false)
			{
				float ax_UpDown = Input.GetAxis("Vertical");
				if (ax_UpDown < 0)
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[4] = true;
				}
				else if (ax_UpDown > 0)
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[2] = true;
				}
					
				float ax_LeftRight = Input.GetAxis("Horizontal");
				if (ax_LeftRight < 0)
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[1] = true;
				}
				else if (ax_LeftRight > 0)
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[3] = true;
				}
				
				if (Input.GetButton("Fire2"))
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[5] = true;
				}

				if (Input.GetButton("Fire3"))
				{
					bIsJoystickKeyDown = true;
					bIsCheckKeyArray[0] = true;
				}
				
				string key = "";
                
				for (int i = 0; i < bIsCheckKeyArray.Length; i++)
				{
					if (bIsCheckKeyArray[i])
					{
						if (i == 0)
						{
							key = $"{strCharArray[i]}";
						}
						else
						{
							key = $"{key}{strCharArray[i]}"; 
						}
					}
				}
				
				if (key.Length > 0)
				{
					OnKeypadBegan(key);
				}
			}
			else
			{
				fKeyDelay += Time.deltaTime;
				if (fKeyDelay > fKeyMaxDelay)
				{
					for (int i = 0; i < bIsCheckKeyArray.Length; i++)
					{
						bIsCheckKeyArray[i] = false; 
					}

					fKeyDelay = 0;
					bIsJoystickKeyDown = false;
				}
			}
   
		}
		else
		{
			if (Input.GetKeyDown(KeyCode.UpArrow))
			{
				OnKeypadBegan("U");
			}
			else if (Input.GetKeyDown(KeyCode.DownArrow))
			{
				OnKeypadBegan("D");
			}
			else if (Input.GetKeyDown(KeyCode.LeftArrow))
			{
				OnKeypadBegan("L");
			}
			else if (Input.GetKeyDown(KeyCode.RightArrow))
			{
				OnKeypadBegan("R");
			}
			else if (Input.GetKeyDown(KeyCode.Return))
			{
				OnKeypadBegan("S");
			}
			else if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftAlt) &&
			         Input.GetKeyDown(KeyCode.LeftControl))
			{
				// Tested before Alt+Ctrl and plain Ctrl, because with LeftControl alone checked
				// first these combinations could never match.
				OnKeypadBegan("SLR");
			}
			else if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.LeftControl))
			{
				OnKeypadBegan("SM");
			}
			else if (Input.GetKeyDown(KeyCode.LeftControl))
			{
				OnKeypadBegan("M");
			}
		}
	}
	
	
	/// <summary>
	/// Resends "Q\n" every 0.1 s until MHSerialMsgSensor.nDevVer becomes nonzero or 10 sends have
	/// been made, so it sends at least once and waits at most about 1 second.
	/// </summary>
	private IEnumerator SerialVerCheck()
	{
		int count = 0;
        
		do
		{
			
			if (Application.platform != RuntimePlatform.Android)
			{
				Singleton<MHSerialInterface>.Instance.SendData(1, "Q\n");
			}
			else
			{
				Singleton<NativeInternaluart>.Instance.SendData("Q\n");
			}

			count++;
			yield return new WaitForSeconds(0.1f);
		} while (count != 10 && MHSerialMsgSensor.nDevVer == 0);
		
	}

}
