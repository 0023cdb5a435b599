/*
 * Drives the game from one MonoBehaviour. Start loads settings, log, audio and UI pages, hooks the
 * touch and serial callbacks, and launches CoProc. CoProc is a per-frame loop that polls the
 * active page's Proc result and moves the static eGAME_STATE through PORTOPEN, SHOOTER, START,
 * RESULT, END and WAITING. Mouse, arrow-key and serial input all go through OnTouchesEnded and
 * OnKeypadBegan, which pick the page that matches the state. On Windows, when the process named by
 * strProcess is found, HttpHandler's play count decides whether another round may start.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Threading;

public class GameMainScript : MonoBehaviour
{
	public enum GAME_STATE
	{
		PORTOPEN,
		WARNING,
		RULES,
		START,
		SETTING,
		SHOOTER,
		RESULT,
		WAITING,
		END,
		TIMER
	}

	/// <summary>
	/// Process name passed to MHFileManager.ProcessCheck; play-count reads and writes happen only
	/// when that check returns true.
	/// </summary>
	public static readonly string strProcess = "GPCalculate";
	/// <summary>
	/// Public and static, so one state is shared by every instance and is visible to other classes.
	/// </summary>
	public static GAME_STATE eGAME_STATE = GAME_STATE.PORTOPEN;

	// ## 퓰스크린제어하기(윈도우창형태 사용 빌드해야 초기부팅될때 체크 시작
	bool bIsInstallBootCheck = false;

	// ## 마우스 보이기 안보이기 모니터 회전시 마우스제어용
	[SerializeField]
	GameObject cursorObj;
	/// <summary>
	/// Seconds left before the in-scene cursor object hides; set to 1 on each mouse move.
	/// </summary>
	float cursorVisibleTime;
	/// <summary>
	/// Mouse position from the last frame in which movement was seen; comparing against it detects
	/// movement.
	/// </summary>
	Vector3 vector3MousePosition;

	void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Portrait 1080x1920, full screen.
		Screen.SetResolution(1080, 1920, true);
	}

	void Start()
	{
		Cursor.visible = false;
		cursorObj.SetActive(false);

		SingletonA<Setting>.Instance.Load("setting_game14");

		MHLogManager.LoadLog();

		Singleton<GameUIShootPage>.Instance.StartA();
		Singleton<GameUIShooterReadyPage>.Instance.StartA();

		Singleton<MHTime>.Instance.StartA();
		SingletonA<MHAlwaysOnTop>.Instance.BringWindowToTop();

		// Audio.
		SingletonA<AudioPlayer>.Instance.Load("Etc");
		SingletonA<AudioPlayer>.Instance.Load("HitA");	//hit
		SingletonA<AudioPlayer>.Instance.Load("HitD");	//hit4
		SingletonA<AudioPlayer>.Instance.Load("HitE");	//headShot
		SingletonA<AudioPlayer>.Instance.Load("HitF");	//hit5
		SingletonA<AudioPlayer>.Instance.Load("HitH");	//hit3
		SingletonA<AudioPlayer>.Instance.Load("MissA");	//miss
		SingletonA<AudioPlayer>.Instance.Load("MissB");	//miss2
		SingletonA<AudioPlayer>.Instance.Load("Game");

		// ## 터치처리
		Singleton<MHTouchesEvent>.Instance.SetCallbackTouchBegan(this.OnTouchesBegan);
		Singleton<MHTouchesEvent>.Instance.SetCallbackTouchMoved(this.OnTouchesMoved);

		// # 초기화
		SingletonA<GameUINotifyPage>.Instance.Close();

		// Every page starts closed, and CoProc's PORTOPEN branch opens the ready page on its first
		// pass.
		Singleton<GameUIShootPage>.Instance.Close(true);
		SingletonA<GameUIResultPage>.Instance.Close();
		Singleton<GameUIShooterReadyPage>.Instance.Close();

		// Serial touches and keypad codes are routed to the same handlers as mouse and keyboard
		// input.
		Singleton<MHSerialInterface>.Instance.StartA();
		Singleton<MHSerialInterface>.Instance.SetCallbackTouchEnded(this.OnTouchesEndedPort);
		Singleton<MHSerialInterface>.Instance.SetCallbackKeypadBegan(this.OnKeypadBegan);

		// The stored effect volume is scaled by 0.01, so a value of 80 sets the listener volume to
		// 0.8.
		AudioListener.volume = SingletonA<Config>.Instance.GetValueInt("effectvolume") * 0.01f;

		// Shows the disconnect overlay; the first later input hides it through ConnectSerialPort.
		Singleton<ConnectPanel>.Instance.StartA();

		if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
		{
			// Play-count data is loaded only on Windows with the named process running, and CoProc
			// applies count checks under the same condition.
			if (MHFileManager.ProcessCheck(strProcess))
			{
				Singleton<HttpHandler>.Instance.ReadCount();
				Singleton<HttpHandler>.Instance.ReadLocalData("14emag");
			}
		}


		eGAME_STATE = GAME_STATE.PORTOPEN;

		StartCoroutine(CoProc());

		// ## 초기부팅
		bIsInstallBootCheck = true;


	}


    void OnApplicationQuit()
    {
		// On Android the native UART is shut down, elsewhere the serial interface is released,
		// before the application quits.
		if(Application.platform == RuntimePlatform.Android)
        {
			Singleton<NativeInternaluart>.Instance.AppQuit();
        }
		else
        {
			Singleton<MHSerialInterface>.Instance.Release();
		}

		/// utility 에서 window 최대화하였다가 다시 종료할 때 process 가 3개 남아있어 강제종료함
		Application.Quit();
    }

	private void OnTouchesMoved(float x, float y)
	{

	}

	private void OnTouchesBegan(float x, float y)
	{


	}

	/// <summary>
	/// Serial-port form; it behaves like the overload below with show fixed to true.
	/// </summary>
	private void OnTouchesEnded(float x, float y)
	{
		// Any input hides the disconnect overlay first, even when the rest of the event is then
		// dropped.
		Singleton<ConnectPanel>.Instance.ConnectSerialPort();

		// Input is dropped until Start has finished and set bIsInstallBootCheck.
		if (bIsInstallBootCheck == false)
		{
			return;
		}

		// While the notify panel is open, every touch is swallowed.
		if (SingletonA<GameUINotifyPage>.Instance.GetActive() == true)
		{
			return;
		}

		// Only the page matching the current state gets the event; other states ignore it.
		if (eGAME_STATE == GAME_STATE.SHOOTER)	// # 조종기누를때
		{
			Singleton<GameUIShooterReadyPage>.Instance.UIOnClick(x, y, true);
			return;
		}

		if (eGAME_STATE == GAME_STATE.START)	// # 총쏘기
		{
			Singleton<GameUIShootPage>.Instance.Shooting(x, y, true);
			return;
		}
		if (eGAME_STATE == GAME_STATE.RESULT)
		{
			SingletonA<GameUIResultPage>.Instance.UIOnClick(x, y, true);
		}
	}

	/// <summary>
	/// Mouse form, called from Update with show false.
	/// </summary>
	private void OnTouchesEnded(float x, float y, bool show)
	{
		Singleton<ConnectPanel>.Instance.ConnectSerialPort();

		if (bIsInstallBootCheck == false)
		{
			return;
		}

		if (SingletonA<GameUINotifyPage>.Instance.GetActive() == true)
		{
			return;
		}

		if (eGAME_STATE == GAME_STATE.SHOOTER)	// # 조종기누를때
		{
			Singleton<GameUIShooterReadyPage>.Instance.UIOnClick(x, y, show);
			return;
		}

		if (eGAME_STATE == GAME_STATE.START)	// # 총쏘기
		{
			Singleton<GameUIShootPage>.Instance.Shooting(x, y, show);
			return;
		}
		if (eGAME_STATE == GAME_STATE.RESULT)
		{
			SingletonA<GameUIResultPage>.Instance.UIOnClick(x, y, show);
		}
	}

	/// <summary>
	/// Shifts y by one screen height before handling; on a 1920-pixel-high screen a port y of 100
	/// arrives as 2020.
	/// </summary>
	private void OnTouchesEndedPort(float x, float y)
	{
		OnTouchesEnded(x, y + Screen.height);
	}

	/// <summary>
	/// Cursor-lock codes are checked before the notify and state checks, so UD and LR still reach
	/// the page afterwards.
	/// </summary>
	private void OnKeypadBegan(string keys)
	{
		Singleton<ConnectPanel>.Instance.ConnectSerialPort();

		if (bIsInstallBootCheck == false)
		{
			return;
		}

		// Lock cursor.
		if (keys.Equals("UD"))
		{
			Singleton<ConnectPanel>.Instance.LockCursor(true);
		}	// Unlock cursor.
		else if (keys.Equals("LR"))
		{
			Singleton<ConnectPanel>.Instance.LockCursor(false);
		}

		if (SingletonA<GameUINotifyPage>.Instance.GetActive() == true)
		{
			return;
		}
		if (eGAME_STATE == GAME_STATE.SHOOTER)
		{
			Singleton<GameUIShooterReadyPage>.Instance.OnKeypadBegan(keys);
			return;
		}
		if (eGAME_STATE == GAME_STATE.START)
		{
			Singleton<GameUIShootPage>.Instance.OnKeypadBegan(keys);
			return;
		}
		if (eGAME_STATE == GAME_STATE.RESULT)
		{
			SingletonA<GameUIResultPage>.Instance.OnKeypadBegan(keys);
		}
	}

	/// <summary>
	/// Runs for the whole app, one state step per frame; the yield at the top means a state set in
	/// one pass is handled on the next frame.
	/// </summary>
	private IEnumerator CoProc()
	{
		while (true)
		{
			yield return null;

			if (eGAME_STATE == GAME_STATE.PORTOPEN)
			{
				Singleton<GameUIShooterReadyPage>.Instance.StartShow();
				eGAME_STATE = GAME_STATE.SHOOTER;
			}
			else if (eGAME_STATE == GAME_STATE.SHOOTER)
			{
				// Ready-page result: 0 idles on the timer, 1 starts a round, 2 ends, 3 jumps to
				// the result page.
				int nProcShooter = Singleton<GameUIShooterReadyPage>.Instance.Proc();
				if (nProcShooter == 0)
				{
					// While idling, the timer counts up, and once Count returns false the state
					// moves to END.
					if (Singleton<MHTime>.Instance.Count(MHTime.ECountType.Up) == false)
					{
						eGAME_STATE = GAME_STATE.END;
					}
				}
				else if (nProcShooter == 1)
				{
					Singleton<GameUIShooterReadyPage>.Instance.Close();
					// With bIsThree set, the shoot page is closed with false before CoStartA
					// starts the round.
					if(Singleton<GameUIShooterReadyPage>.Instance.bIsThree == true)
                    {
						Singleton<GameUIShootPage>.Instance.Close(false);
					}
					
					Singleton<GameUIShootPage>.Instance.CoStartA();
					if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
					{
						if (MHFileManager.ProcessCheck(strProcess))
						{
							// Each started round writes one play; if the count is below zero
							// afterwards, the app ends instead of entering START.
							Singleton<HttpHandler>.Instance.WriteCount(1);
							if (Singleton<HttpHandler>.Instance.playCount < 0)
							{
								eGAME_STATE = GAME_STATE.END;
							}
							else
							{
								eGAME_STATE = GAME_STATE.START;
							}
							
						}
						else
						{
							eGAME_STATE = GAME_STATE.START;
						}
					}
					else
					{
						eGAME_STATE = GAME_STATE.START;
					}
				}
				else if (nProcShooter == 2)
				{
					eGAME_STATE = GAME_STATE.END;
				}
				else if (nProcShooter == 3)
				{
					eGAME_STATE = GAME_STATE.RESULT;
					SingletonA<GameUIResultPage>.Instance.SetActive(true);
					SingletonA<GameUIResultPage>.Instance.WinerEffect(0);	// 종료
					Singleton<GameUIShooterReadyPage>.Instance.Close();
				}

			}
			else if (eGAME_STATE == GAME_STATE.START)
			{
				int nProcShoot = Singleton<GameUIShootPage>.Instance.Proc();
				if (nProcShoot == 1)
				{
					// Setting RESULT before the one-second pause makes touches and keys during the
					// pause go to the result page rather than the shoot page; result 2 takes the
					// same path.
					eGAME_STATE = GAME_STATE.RESULT;
					yield return new WaitForSeconds(1.0f);
					Singleton<GameUIShootPage>.Instance.Close(false);
					SingletonA<GameUIResultPage>.Instance.StartA(0);
				}
				else if (nProcShoot == 2)
				{
					eGAME_STATE = GAME_STATE.RESULT;
					yield return new WaitForSeconds(1.0f);
					Singleton<GameUIShootPage>.Instance.Close(false);
					SingletonA<GameUIResultPage>.Instance.StartA(0);
				}
				else if (nProcShoot == 4)
				{
					eGAME_STATE = GAME_STATE.END;
				}
			}
			else if (eGAME_STATE == GAME_STATE.RESULT)
			{
				// Result-page codes: 0 and 5 idle on the same timer check as the ready page, 1
				// returns to the ready page, 2 ends, and 3 and 4 switch the panel and its buttons.
				int nProcResult = SingletonA<GameUIResultPage>.Instance.Proc();
				if (nProcResult == 0 || nProcResult == 5)
				{
					if (Singleton<MHTime>.Instance.Count(MHTime.ECountType.Up) == false)
					{
						eGAME_STATE = GAME_STATE.END;
					}
				}
				else if (nProcResult == 1)
				{
					SingletonA<GameUIResultPage>.Instance.Close();
					SingletonA<GameUIResultPage>.Instance.ChangeButton(false);
					Singleton<GameUIShooterReadyPage>.Instance.StartShow();

					if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
					{
						if (MHFileManager.ProcessCheck(strProcess))
						{
							// A play count of exactly 0 ends the app instead of allowing another
							// round.
							int _curem = Singleton<HttpHandler>.Instance.playCount;
							if (_curem == 0)
							{
								eGAME_STATE = GAME_STATE.END;
							}
							else
							{
								eGAME_STATE = GAME_STATE.SHOOTER;
							}
							
						}
						else
						{
							eGAME_STATE = GAME_STATE.SHOOTER;
						}
					}
					else
					{
						eGAME_STATE = GAME_STATE.SHOOTER;
					}
				}
				else if (nProcResult == 2)
				{
					eGAME_STATE = GAME_STATE.END;
				}
				// ## 네트웍통신으로 결과창 정보를 받을때처리
				else if (nProcResult == 3)
				{
					SingletonA<GameUIResultPage>.Instance.SetActive(false);
					SingletonA<GameUIResultPage>.Instance.ChangeButton(true);
				}
				else if (nProcResult == 4)
				{

					SingletonA<GameUIResultPage>.Instance.SetActive(true);
					SingletonA<GameUIResultPage>.Instance.WinerEffect(0);	// 종료
					SingletonA<GameUIResultPage>.Instance.ChangeButton(false);
				}
			}
			else if (eGAME_STATE == GAME_STATE.END)
			{
				if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
				{
					if (MHFileManager.ProcessCheck(strProcess))
					{
						// When the count is zero at END, WriteCount(1) is called once before
						// quitting.
						int _curem = Singleton<HttpHandler>.Instance.playCount;
						if (_curem == 0)
						{
							Singleton<HttpHandler>.Instance.WriteCount(1);
						}
					}
				}


				// WAITING has no branch in this loop, so after AppManager.Quit the loop idles
				// instead of repeating END.
				eGAME_STATE = GAME_STATE.WAITING;
				yield return new WaitForSeconds(0.3f);
				AppManager.Quit();
			}
		}
	}

	/// <summary>
	/// Each mouse move shows the in-scene cursor at the pointer's world position with z set to 0;
	/// with no movement, cursorVisibleTime counts down from 1, so at 60 fps the object hides after
	/// about 60 still frames.
	/// </summary>
	void Update()
	{
		if(Input.mousePosition != vector3MousePosition)
        {
			cursorObj.SetActive(true);
			Vector3 _tempTargetPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			cursorObj.transform.position = new Vector3(_tempTargetPosition.x, _tempTargetPosition.y, 0);
			vector3MousePosition = Input.mousePosition;
			cursorVisibleTime = 1f;
        }
		else if(cursorVisibleTime > 0)
        {
			cursorVisibleTime -= Time.deltaTime;
			if (cursorVisibleTime <= 0)
			{
				cursorObj.SetActive(false);
			}
		}


		if (Input.mousePosition != vector3MousePosition)
		{
			Cursor.visible = true;
			vector3MousePosition = Input.mousePosition;
		}
		else
		{
			Cursor.visible = false;
		}

		// A left-button release acts as a touch at the mouse position.
		if (Input.GetKeyUp(KeyCode.Mouse0))
		{
			OnTouchesEnded(Input.mousePosition.x, Input.mousePosition.y, false);
		}

		// At most one key code is sent per frame, and earlier branches win: Up and Return pressed
		// in the same frame send only U.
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
		else if (Input.GetKeyDown(KeyCode.LeftControl))
		{
			OnKeypadBegan("M");
		}
		else if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftControl))
		{
			// 2줄 처리
			OnKeypadBegan("SM");
		}
		else if (Input.GetKeyDown(KeyCode.LeftShift))
		{
			// Left Shift unlocks the cursor directly, bypassing OnKeypadBegan and its boot and
			// notify checks.
			Singleton<ConnectPanel>.Instance.LockCursor(false);
		}
	}

	// # 조끼시작시 각종 처리
	private IEnumerator FullScreenCheck()
	{
		yield return new WaitForSeconds(3.0f);

		bIsInstallBootCheck = false;

		// # 파일이 존재할때만 (익스플로러, 다른 창 손봐주기)
		if (MHFileManager.CreateFile == true)
		{
			Singleton<NativeInternaluart>.Instance.FullScreenCheck();    // # 네츄레 코드 넣어주기
			yield return new WaitForSeconds(0.5f);
			SingletonA<InputDisplay>.Instance.Clear();
		}

		bIsInstallBootCheck = true;
	}
}
