/*
 * Runs a two-player tile-capture shooting game on a UI panel: shots arrive as screen points and
 * are hit-tested against target tiles, and on each turn a player tries to shoot a randomly
 * highlighted tile within a time limit to claim it. StartA must run once first to bind scene
 * objects, load resources and build the tiles. CoStartA then resets state, splits the tiles
 * between the players and starts the Round coroutine. Round runs two PlayerTurn coroutines per
 * round, red then blue, each gated by a ready press from Shooting or OnKeypadBegan. RoundCheck
 * chains rounds until RoundEnd writes a summary row and sets the code that Proc returns. Tile
 * ownership lives in three lists plus one highlighted tile, which CreateHighLight takes out of its
 * list and RemoveCurHighLight puts back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameUIShootPage : Singleton<GameUIShootPage>
{
	/// <summary>
	/// Parent of the bullet marks created per shot; BulletDestroy, BulletAnimHide and
	/// DisableBulletByTime work on its children.
	/// </summary>
	GameObject m_goBulletList;
	GameObject m_goBulletPrefab;
	GameObject goTargets;
	Transform tfBG;
	/// <summary>
	/// Neutral TargetPlate objects that no player owns and that are not currently highlighted.
	/// </summary>
	List<GameObject> listGoTargets;
	/// <summary>
	/// Owner lists: this one holds player 1's red tiles and listGoBlueGot holds player 2's blue
	/// tiles; CreateHighLight draws rival tiles from them once listGoTargets is empty.
	/// </summary>
	List<GameObject> listGoOrangeGot;
	List<GameObject> listGoBlueGot;
	GameObject goTilePrefab;
	GameObject goChancePrefab;
	Transform m_tfTargets;
	RectTransform m_tfCanvas;
	GameObject goRoundUI;
	Transform tfChanceUI;
	/// <summary>
	/// Chance icons, each the first child of a ChanceUI child; DecreaseChanceDisplay hides them
	/// from index 0 upward.
	/// </summary>
	GameObject[] playerChanceArray;
	Transform tfTurnSign;
	Text player1ScoreText;
	Text player2ScoreText;
	GameObject goPressButtonPanel;
	RectTransform rtfPressButtonLine;
	Text textTime;
	RectTransform rtfScoreDisplayRedBar;
	RectTransform rtfScoreDisplayIcon;
	Image imageHitOutlineEffect;
	Animator animHitOutlineEffect;
	GameObject goLineMask;
	Animator animLineMask;
	Transform tfCurRound;
	Image curRoundImage;
	MovedHitEFF movedText;

	bool bIsHitSign;
	bool bIsHideBullet;
	float fHideBulletTime;

	/// <summary>
	/// Full red-bar width, read from the layout in StartA; UpdateScoreDisplay scales the bar
	/// against it.
	/// </summary>
	float SCORE_DISPLAY_BAR_WIDTH;
	/// <summary>
	/// Chances per turn, equal to the ChanceUI child count after InitObject adds its icons.
	/// </summary>
	int bulletSizePerRound;

	/// <summary>
	/// True only while a player turn accepts shots; Shooting treats any shot made while it is false
	/// as the ready press.
	/// </summary>
	public bool m_bIsRound = false;
	int nCurRound = 1;
	/// <summary>
	/// Set by a shot or key while no turn is running; Round waits on it before each turn and clears
	/// it again.
	/// </summary>
	bool pressReadyButton = false;

	/// <summary>
	/// 0 means no turn, 1 means player 1 (red), 2 means player 2 (blue).
	/// </summary>
	int playerTurn = 0;
	int playerChance;

	/// <summary>
	/// The tile currently highlighted; it is held outside all three lists until RemoveCurHighLight
	/// or a capture puts it into one.
	/// </summary>
	GameObject goCurHighLight = null;
	/// <summary>
	/// Which list goCurHighLight came from: "default" for neutral, "blue", "orange", or empty when
	/// nothing is highlighted.
	/// </summary>
	string curHighLightBeforeState = "";

	int player1Score = 0;
	int player2Score = 0;
	bool isPenaltyPopUpPlaying = false;
	bool m_bTimeOut = false;
	int m_nRoundIndex = 0;

	// Etc
	int m_nRet = 0;

	/// <summary>
	/// Per-game tallies for the result row: hits on a highlight, shots on a non-highlighted tile,
	/// and shots on nothing.
	/// </summary>
	int totalRoundHitBulletCount = 0;
	int totalRoundMissBulletCount = 0;
	int totalMissTargetCount = 0;
	float timer = 0f;
	/// <summary>
	/// Seconds left to shoot the current highlight; CreateHighLight and DecreaseChance reset it to
	/// fLimitShootTime, and PlayerTurn counts it down.
	/// </summary>
	float shootTimer = 0f;
	int nLimitBulletCount = 5; // 라운드당 탄환 개수
	float fLimitShootTime = 3f;// 라운드당 사격 시간 (초)
	int nMaxRound = 3;         // 라운드 수
	string m_sNotifyMessage = "";

	public float lineSpeed = 20f;
	public int frameRate = 20;

	/// <summary>
	/// Handles kept so StopCorRound and RoundCheck can stop a running turn or round; isPlayerTurn
	/// and isRound record whether each is live.
	/// </summary>
	Coroutine corTimer;
	Coroutine corPlayerTurn;
	Coroutine corRound;

	bool isPlayerTurn;
	bool isRound;
	bool isMadeTile = false;

	bool isPressButtonAudio = false;
	//UI Resource Load
	Sprite[] BLUE_ROUND;
	Sprite[] RED_ROUND;
	Sprite OUTLINE_RED;
	Sprite OUTLINE_BLUE;
	Color COLOR_RED;
	Color COLOR_BLUE;
	Color COLOR_MISS;

	//게임 종료 후 결과 
	int totalWinner;
	//게임의 타겟 갯수 타입
	int gameType;

	bool isMenuOn;
	Animator animMenuButton;
	Transform transformMenuButton;

	/// <summary>
	/// Menu selection highlights: index 0 is the Clear item and index 1 the CP item; nSelectIndex
	/// points at the one shown.
	/// </summary>
	GameObject[] m_goSelectImages;
	int nSelectIndex = 0;

	/// <summary>
	/// Shots that landed on the Menu Button this game; RoundEnd subtracts them from the bullet
	/// total.
	/// </summary>
	int nMenuHitCount;

	public GameObject m_goShootPanel { get; private set; }

	/// <summary>
	/// Must run once before CoStartA: it caches every UI object by path, loads prefabs and sprites,
	/// builds the chance icons and tiles, and sizes the bullet prefab. Lookups use fixed child
	/// names, so a renamed scene object makes the matching Find return null.
	/// </summary>
	public void StartA()
	{
		Debug.Log("GameUIShootPage StartA");

		// 필요한 오브젝트 연결
		m_goShootPanel = GameObject.Find("PlayerUI").transform.Find("ShootPanel").gameObject;
		Transform tfShootPanel = m_goShootPanel.transform;

		m_goBulletList = tfShootPanel.Find("BulletList").gameObject;

		Transform tfTarget = tfShootPanel.Find("Target");
		goTargets = tfTarget.Find("Targets").gameObject;
		tfBG = tfTarget.Find("BG");

		m_tfTargets = tfShootPanel.Find("Target").Find("Targets");

		Transform tfScoreCountUI = tfShootPanel.Find("ScoreCountUI");
		goRoundUI = tfScoreCountUI.Find("RoundUI").gameObject;
		movedText = tfShootPanel.Find("HIT").GetComponent<MovedHitEFF>();
		textTime = goRoundUI.transform.Find("TimeText").GetComponent<Text>();

		Transform tfScoreDisplay = goRoundUI.transform.Find("ScoreDisplay");
		rtfScoreDisplayRedBar = tfScoreDisplay.Find("RedBar").GetComponent<RectTransform>();
		rtfScoreDisplayIcon = tfScoreDisplay.Find("Icon").GetComponent<RectTransform>();
		// Read before any score update so it holds the full layout width.
		SCORE_DISPLAY_BAR_WIDTH = rtfScoreDisplayRedBar.sizeDelta.x;
		tfTurnSign = tfScoreDisplay.Find("TurnSign");

		Transform tfHitOutlineEffect = goRoundUI.transform.Find("HitOutlineEffect");
		imageHitOutlineEffect = tfHitOutlineEffect.GetComponent<Image>();
		animHitOutlineEffect = tfHitOutlineEffect.GetComponent<Animator>();

		Transform tfPlayerScoreUI = tfScoreCountUI.Find("PlayerScoreUI");
		player1ScoreText = tfPlayerScoreUI.Find("Player1ScoreText").GetComponent<Text>();
		player2ScoreText = tfPlayerScoreUI.Find("Player2ScoreText").GetComponent<Text>();

		tfChanceUI = goRoundUI.transform.Find("ChanceUI");

		tfCurRound = goRoundUI.transform.Find("CurRound");
		curRoundImage = tfCurRound.GetComponent<Image>();

		goPressButtonPanel = m_goShootPanel.transform.Find("PressButtonPanel").gameObject;
		rtfPressButtonLine = goPressButtonPanel.transform.Find("Line Mask").GetComponent<RectTransform>();
		goLineMask = rtfPressButtonLine.gameObject;
		animLineMask = goLineMask.GetComponent<Animator>();

		// Resouece Load
		goTilePrefab = Resources.Load<GameObject>("Prefab/Game/Target");
		goChancePrefab = Resources.Load<GameObject>("Prefab/Game/Chance");
		m_goBulletPrefab = Resources.Load<GameObject>("Prefab/Bullet");

		m_tfCanvas = GameObject.Find("Canvas").GetComponent<RectTransform>();
		OUTLINE_RED = Resources.Load<Sprite>("Image/Game/RED_HIT-EFFECT");
		OUTLINE_BLUE = Resources.Load<Sprite>("Image/Game/BLUE_HIT-EFFECT");

		BLUE_ROUND = new Sprite[3];
		RED_ROUND = new Sprite[3];
		BLUE_ROUND[0] = Resources.Load<Sprite>("Image/Game/blue1r");
		BLUE_ROUND[1] = Resources.Load<Sprite>("Image/Game/blue2r");
		BLUE_ROUND[2] = Resources.Load<Sprite>("Image/Game/blue3r");

		RED_ROUND[0] = Resources.Load<Sprite>("Image/Game/red1r");
		RED_ROUND[1] = Resources.Load<Sprite>("Image/Game/red2r");
		RED_ROUND[2] = Resources.Load<Sprite>("Image/Game/red3r");

		COLOR_RED = new Color(1f, 0.2745098f, 0.1176471f);
		COLOR_BLUE = new Color(0.2745098f, 0.7450981f, 1f);
		COLOR_MISS = new Color(0.75f, 0.75f, 0.75f);

		// InitObject needs tfChanceUI, tfCurRound, tfBG and both prefabs, so it runs after all the
		// lookups and loads above.
		InitObject();

		// 라운드당 탄환 개수
		bulletSizePerRound = tfChanceUI.childCount;
		// Counted after InitObject so that the icons it just created are included.
		playerChanceArray = new GameObject[bulletSizePerRound];

		for ( int i = 0; i < tfChanceUI.childCount; i++ )
		{
			if ( tfChanceUI.GetChild(i) )
			{
				playerChanceArray[i] = tfChanceUI.GetChild(i).GetChild(0).gameObject;
			}
		}

		Debug.Log("GameUIShootPage /StartA");
		// ReSize needs m_goBulletPrefab loaded above; it scales the prefab so every later bullet
		// mark inherits the size.
		ReSize();

		animMenuButton = m_goShootPanel.transform.Find("Buttons").GetComponent<Animator>();
		transformMenuButton = m_goShootPanel.transform.Find("Buttons/Menu Button");
		m_goSelectImages = new GameObject[2];
		m_goSelectImages[0] = transformMenuButton.Find("Clear Button/Clear Select Image").gameObject;
		m_goSelectImages[1] = transformMenuButton.Find("CP Button/CP Select Image").gameObject;
	}

	/// <summary>
	/// Scales bullet marks to keep their size relative to the tiles: size = 0.02 × shotpointsize ×
	/// 32 / nMoSize. With shotpointsize 50, nMoSize 32 gives 1.0 and nMoSize 24 gives about 1.33.
	/// </summary>
	void ReSize()
	{
		int nBlockSize = SingletonA<Config>.Instance.GetValueInt("nMoSize");
		float rate = 32f / nBlockSize;

		int effectSize = SingletonA<Config>.Instance.GetValueInt("shotpointsize");

		float size = 1f * 0.02f * effectSize * rate;

		m_goBulletPrefab.transform.localScale = new Vector3(size, size, size);

	}

	/// <summary>
	/// Runs at the start of every game, so changed settings for hit text and bullet hiding take
	/// effect on the next CoStartA.
	/// </summary>
	void SetSetting()
	{
		// 라운드당 탄환 개수
		nLimitBulletCount = 10;

		// 라운드당 사격 시간 (초)
		fLimitShootTime = 3f;

		// 라운드 수
		nMaxRound = 3;

		// 타격 성공/실패시 표시
		bIsHitSign = SingletonA<Setting>.Instance.GetValueBool("bIsHitEffect");

		// 탄환 흔적 숨김
		bIsHideBullet = SingletonA<Setting>.Instance.GetValueBool("bIsSoonBullet", 0);

		// 탄환 흔적 숨김 지연 시간 (초)
		fHideBulletTime = SingletonA<Setting>.Instance.GetValueFloat("fSoonBulletTime"); ;
	}

	/// <summary>
	/// Walks the bullet marks from last to first and calls Hide on each one's PrefabBulletAnim,
	/// skipping marks that have none.
	/// </summary>
	void BulletAnimHide()
	{
		Transform tfBulletList = m_goBulletList.transform;

		for ( int i = tfBulletList.childCount - 1; i >= 0; i-- )
		{
			if ( tfBulletList.childCount > 0 )
			{
				if ( tfBulletList.GetChild(i).GetComponentInChildren<PrefabBulletAnim>() )
				{
					tfBulletList.GetChild(i).GetComponentInChildren<PrefabBulletAnim>().Hide();
				}

			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Removes all bullet marks when any exist; it is started at game start and at the start of
	/// each turn.
	/// </summary>
	IEnumerator BulletDestroy()
	{
		if ( m_goBulletList.transform.childCount > 0 )
		{
			MHGameObjectManager.AllChildDestroy(m_goBulletList);
		}

		yield return null;
	}

	/// <summary>
	/// Used when bullet hiding is on: after the delay it deactivates whichever mark is the last
	/// child of the bullet list at that moment.
	/// </summary>
	IEnumerator DisableBulletByTime(float time, float fNowBulletNumber)
	{
		yield return new WaitForSeconds(time);

		if ( m_goBulletList.transform.childCount > 0 )
		{
			m_goBulletList.transform.GetChild(m_goBulletList.transform.childCount - 1).gameObject.SetActive(false);
		}

		yield return null;
	}

	/// <summary>
	/// Clears the scores and the timeout flag; RoundEnd calls it only after the result row has been
	/// built from those scores.
	/// </summary>
	void DataReset()
	{
		Debug.Log("DataReset");

		m_bTimeOut = false;
		player1Score     = 0;
		player2Score     = 0;
	}

	/// <summary>
	/// Maps a result string to audio clips; Shooting passes "Shoot", "Miss" or "Loss", and an empty
	/// or unknown string plays nothing.
	/// </summary>
	void ShootSound(string sType)
	{
		if ( sType.Equals("Shoot") )
		{
			SingletonA<AudioPlayer>.Instance.Play("Game", "LOSS_ATS");
			SingletonA<AudioPlayer>.Instance.Play("Game", "Commantative");
		}
		else if ( sType.Equals("Miss") )
		{
			SingletonA<AudioPlayer>.Instance.Play("Game", "Miss");

		}
		else if ( sType.Equals("Loss") )
		{
			SingletonA<AudioPlayer>.Instance.Play("Game", "Whip");
			SingletonA<AudioPlayer>.Instance.Play("Game", "HIT_ATS");
		}
		// HitSound
		else if ( sType.Equals("HitA") )
		{
			SingletonA<AudioPlayer>.Instance.Play("HitA", "HitA1");
		}
		else if ( sType.Equals("HitD") )
		{
			SingletonA<AudioPlayer>.Instance.Play("HitD", "HitD1");
		}
		else if ( sType.Equals("HitE") )
		{
			SingletonA<AudioPlayer>.Instance.Play("HitE", "HitE1");
		}
		else if ( sType.Equals("HitF") )
		{
			SingletonA<AudioPlayer>.Instance.Play("HitF", "HitF1");
		}
		else if ( sType.Equals("HitH") )
		{
			SingletonA<AudioPlayer>.Instance.Play("HitH", "HitH1");
		}
		else if ( sType.Equals("MissB") )
		{
			SingletonA<AudioPlayer>.Instance.Play("MissB", "MissB1");
		}
	}

	public bool GetActive()
	{
		return m_goShootPanel.activeSelf;
	}

	public void SetActive(bool bIsActive)
	{
		Debug.Log("SetActive");
		m_goShootPanel.SetActive(bIsActive);
	}

	/// <summary>
	/// Leaves the turn state and hides the notify page; the panel itself is hidden only when
	/// bHidePanel is true.
	/// </summary>
	public void Close(bool bHidePanel = false)
	{
		SingletonA<GameUINotifyPage>.Instance.SetActive(false);
		m_bIsRound = false;
		if ( bHidePanel )
		{
			SetActive(false);
		}
	}


	/// <summary>
	/// Entry point for each new game; StartA must already have run.
	/// </summary>
	public void CoStartA()
	{
		StartCoroutine(StartGame());
	}

	/// <summary>
	/// Resets all per-game state, rebuilds the neutral list from every tile's TargetPlate, gives
	/// half the tiles to each player and starts round 1. It finishes within one frame.
	/// </summary>
	IEnumerator StartGame()
	{
		Debug.Log("StartGame");

		SetSetting();

		//다시할 경우 초기화
		GameDataPlayer.ResetNowData();

		StartCoroutine(BulletDestroy());
		isMenuOn = false;
		animMenuButton.gameObject.SetActive(true);
		nMenuHitCount = 0;
		m_nRet = 0;
		nCurRound = 1;
		m_nRoundIndex = 0;
		m_bIsRound = false;
		totalRoundHitBulletCount = 0;
		totalRoundMissBulletCount = 0;
		totalMissTargetCount = 0;

		timer = 0f;
		m_bTimeOut = false;
		textTime.text = String.Format("{0:f2}", 0f);

		// Every TargetPlate starts neutral here, whatever colour it had in the last game;
		// GiveHalfTiles then recolours them.
		listGoTargets = new List<GameObject>();
		listGoOrangeGot = new List<GameObject>();
		listGoBlueGot = new List<GameObject>();
		foreach ( Transform child in goTargets.transform )
		{
			listGoTargets.Add(child.Find("TargetPlate").gameObject);
		}

		RecoverChance(nLimitBulletCount);
		playerTurn = 0;
		isPlayerTurn = false;
		player1ScoreText.text = "0";
		player2ScoreText.text = "0";
		player1Score = 0;
		player2Score = 0;

		movedText.StartA();
		ResetChanceDisplay();

		GameDataPlayer.ResetTotalData();
		GameDataUtil.DataReset();
		StartCoroutine(BulletDestroy());

		SetActive(true);

		GiveHalfTiles();

		// Draws the bar for the even split GiveHalfTiles just made, with the red turn icon.
		UpdateScoreDisplay(1);

		// Stops a Round left over from an earlier game before starting the new one, so only one
		// Round drives the turns.
		if ( isRound )
		{
			StopCoroutine(corRound);
		}
		corRound = StartCoroutine(Round());

		yield break;
	}

	/// <summary>
	/// Handles one shot at a screen point and returns the chosen sound key ("" when nothing
	/// scored). Outside a turn the shot only counts as the ready press. Otherwise it draws a bullet
	/// mark when show is true, handles menu buttons, then scores: the highlighted tile is captured,
	/// while a shot elsewhere costs a chance and moves the highlight. Non-menu shots end by
	/// refreshing the score texts and bar.
	/// </summary>
	public string Shooting(float fPointX, float fPointY, bool show)
	{
		if ( m_bIsRound )
		{
			if ( Singleton<BoxTimer>.Instance.IsUpView() )
			{
				Singleton<BoxTimer>.Instance.SetUpView(false);
			}

		}
		else
		{
			// A shot while no turn runs releases Round's wait and returns before the bullet count
			// is increased.
			pressReadyButton = true;
			return "";
		}

		GameObject objItem = MHGameObjectManager.GetClickedObject2D(new Vector2(fPointX, fPointY), Camera.main);
		// Canvas units per screen pixel; the mark is placed at the offset from screen centre. On a
		// 3840×2160 screen with a 1920-wide canvas the scale is 0.5, so a click at (2920, 1080)
		// lands at (500, 0).
		float fCanvasScale = m_tfCanvas.rect.width / Screen.width;
		// Counted before the menu checks, so menu presses are included here and RoundEnd removes
		// them later.
		GameDataPlayer.fBulletCount++;

		int nNowBulletNumber = (int)GameDataPlayer.fBulletCount - 1 - (int)GameDataPlayer.fMouseBulletCount; // -1 : 0부터 시작 시키기 위해서, -fMouseBulletCount : 마우스 클릭 수 만큼 빼서 탄환 숨김 기능을 구현
		if ( show )
		{
			MHGameObjectManager.CreateGameObject(m_goBulletList, m_goBulletPrefab, new Vector2((fPointX - Screen.width / 2) * fCanvasScale, (fPointY - Screen.height / 2) * fCanvasScale));
		}

		// Any shot collapses an open menu; the menu branches below reopen it or act on it.
		if ( isMenuOn )
		{
			animMenuButton.Play("MenuButton_Back", -1, 0);
			isMenuOn = !isMenuOn;
		}

		if ( bIsHideBullet )
		{
			// 탄환 제거 제어
			if ( show )
			{
				StartCoroutine(DisableBulletByTime(fHideBulletTime, nNowBulletNumber));
			}
		}
		else
		{
			// 탄환 숨김 개수 제어를 위해 1 증가
			GameDataPlayer.fMouseBulletCount++;
		}

		// 대상 착탄시 소리 출력의 제어를 위한 문자열 사용
		string sShootSound = "";

		// 상황 변수
		bool isNothingHit = false;
		bool isTargetHit = false;

		// Only names are checked, with Menu Button tested before Clear and CP; any other object,
		// or no object at all, counts as hitting nothing.
		if ( objItem == null )
		{
			isNothingHit = true;
		}
		else
		{
			// Menu hits return before scoring, so they never cost a chance or change the score
			// display.
			if ( objItem.name.Contains("Menu Button") )
			{
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

				nMenuHitCount++;
				// isMenuOn was already cleared above if the menu was open, so hitting the Menu
				// Button while open leaves it open.
				if ( !isMenuOn )
				{
					animMenuButton.Play("MenuButton_Spread", -1, 0);
				}
				isMenuOn = !isMenuOn;

				AllUnSelectImage();

				nSelectIndex = 0;
				m_goSelectImages[nSelectIndex].SetActive(true);

				return sShootSound;
			}
			else if ( objItem.name.Contains("Clear") )
			{
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

				AllUnSelectImage();

				nSelectIndex = 0;
				m_goSelectImages[nSelectIndex].SetActive(true);

				// Ends the game at once through RoundEnd.
				ClearButtonAction();
				return sShootSound;
			}
			else if ( objItem.name.Contains("CP") )
			{
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");

				AllUnSelectImage();

				nSelectIndex = 1;
				m_goSelectImages[nSelectIndex].SetActive(true);

				// Reported to the caller through Proc.
				m_nRet = 4;

				return sShootSound;
			}
			else if ( objItem.name.Contains("TargetPlate") )
			{
				isTargetHit = true;
			}
			else
			{
				isNothingHit = true;
			}
		}

		// Shots outside a player's turn, or after the last chance, skip scoring and only refresh
		// the displays.
		if ( playerChance > 0 && playerTurn != 0 )
		{
			if ( isTargetHit )
			{
				// Whether a tile is the highlight is read from its playing clip, and all three
				// highlight clips contain "GamePersonalTarget_HighLight", so neutral, blue and red
				// highlights all count as a hit.
				AnimatorClipInfo[] objAnimInfo = objItem.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0);
				if ( objAnimInfo[0].clip.name.Contains("GamePersonalTarget_HighLight") )
				{
					DecreaseChance();
					GameDataPlayer.fHitBullet++;
					totalRoundHitBulletCount++;

					// Capture: the shooter gains one point, and if the tile was the rival's the
					// rival loses one; at 21–21, player 1 taking a blue highlight makes it 22–20.
					if ( playerTurn == 1 )
					{
						objItem.GetComponent<Animator>().Play("GamePersonalTarget_SpinToRed", -1, 0);
						listGoOrangeGot.Add(objItem);
						player1Score += 1;

						if ( curHighLightBeforeState == "blue" )
						{
							player2Score -= 1;
						}
					}
					else if ( playerTurn == 2 )
					{
						objItem.GetComponent<Animator>().Play("GamePersonalTarget_SpinToBlue", -1, 0);
						listGoBlueGot.Add(objItem);
						player2Score += 1;

						if ( curHighLightBeforeState == "orange" )
						{
							player1Score -= 1;
						}
					}

					// Cleared first so that CreateHighLight's call to RemoveCurHighLight does not
					// put the captured tile back into its old list.
					goCurHighLight = null;
					curHighLightBeforeState = "";

					// Draws the next highlight and resets shootTimer.
					CreateHighLight();

					sShootSound = "Shoot";

					if ( bIsHitSign )
					{
						movedText.StartMovingText(fPointX, fPointY, "HIT", Color.yellow, m_bIsRound);
					}

					// CreateHighLight leaves goCurHighLight null when neither neutral tiles nor
					// rival tiles remain, so the round and its turn end at once instead of waiting
					// for chances to run out.
					if ( goCurHighLight == null )
					{
						Debug.Log("타겟이 없어 종료");
						StopCorRound();
						m_bIsRound = false;
						RoundCheck();
					}

				} // if ( objAnimInfo[0].clip.name.Contains("GamePersonalTarget_HighLight") )
				else
				{
					// Grace window: a wrong shot within 0.2 s of a new highlight costs nothing, so
					// with a 3 s limit it counts only once shootTimer is below 2.8. The miss
					// statistics below are still counted.
					if ( fLimitShootTime > shootTimer + 0.2f )
					{
						DecreaseChance();
						// Shooting your own tile hands it over only when the current highlight is
						// not a neutral tile.
						if ( curHighLightBeforeState != "default" )
						{
							// Player 1 shooting one of their own red tiles gives it to player 2:
							// it flips blue, changes lists, and the score shifts by one each way,
							// so 24–18 becomes 23–19.
							if ( playerTurn == 1 && objAnimInfo[0].clip.name.Contains("GamePersonalTarget_SpinToRed") )
							{
								sShootSound = "Loss";
								objItem.GetComponent<Animator>().Play("GamePersonalTarget_SpinToBlue", -1, 0);
								listGoBlueGot.Add(objItem);

								// Drops the tile from player 1's list now that player 2 owns it.
								for ( int i = 0; i < listGoOrangeGot.Count; i++ )
								{
									if ( listGoOrangeGot[i].Equals(objItem) )
									{
										listGoOrangeGot.RemoveAt(i);
									}
								}
								player2Score += 1; ;
								player1Score -= 1;

								if ( bIsHitSign )
								{
									movedText.StartMovingText(fPointX, fPointY, "LOSS", COLOR_MISS, m_bIsRound);
								}
							}
							else if ( playerTurn == 2 && objAnimInfo[0].clip.name.Contains("GamePersonalTarget_SpinToBlue") )
							{
								sShootSound = "Loss";
								objItem.GetComponent<Animator>().Play("GamePersonalTarget_SpinToRed", -1, 0);
								listGoOrangeGot.Add(objItem);

								for ( int i = 0; i < listGoBlueGot.Count; i++ )
								{
									if ( listGoBlueGot[i].Equals(objItem) )
									{
										listGoBlueGot.RemoveAt(i);
									}
								}
								player1Score += 1;
								player2Score -= 1;

								if ( bIsHitSign )
								{
									movedText.StartMovingText(fPointX, fPointY, "LOSS", COLOR_MISS, m_bIsRound);
								}
							}
							else
							{
								sShootSound = "Miss";
								if ( bIsHitSign )
								{
									movedText.StartMovingText(fPointX, fPointY, "MISS", COLOR_MISS, m_bIsRound);
								}
							}
						}
						else
						{
							sShootSound = "Miss";
							if ( bIsHitSign )
							{
								movedText.StartMovingText(fPointX, fPointY, "MISS", COLOR_MISS, m_bIsRound);
							}
						}

						// A wrong shot costs a chance and moves the highlight to another tile,
						// returning the old one to its list.
						RemoveCurHighLight();
						CreateHighLight();
					}
					// end of 반응 시간 체크 메커니즘
					else
					{
						Debug.Log("봐줌");
					}

					GameDataPlayer.fMissBullet++;
					totalRoundMissBulletCount++;
				}
			}

			// A shot on nothing follows the same grace rule but is tallied separately in
			// totalMissTargetCount.
			if ( isNothingHit )
			{
				if ( fLimitShootTime > shootTimer + 0.2f )
				{
					DecreaseChance();
					RemoveCurHighLight();
					CreateHighLight();
					if ( bIsHitSign )
					{
						movedText.StartMovingText(fPointX, fPointY, "MISS", Color.gray, m_bIsRound);
					}
				}
				else
				{
					Debug.Log("봐줌");
				}

				GameDataPlayer.fMissBullet++;
				totalMissTargetCount++;
				sShootSound = "Miss";
			}
		}
		player1ScoreText.text = player1Score.ToString();
		player2ScoreText.text = player2Score.ToString();
		UpdateScoreDisplay(playerTurn);
		animHitOutlineEffect.Play("CommonEffects_AlphaFadeOut", -1, 0);

		// The sound key is chosen even when show is false, so callers can use the return value
		// without audio being played here.
		if ( show )
		{
			ShootSound(sShootSound);
		}

		return sShootSound;
	}

	/// <summary>
	/// Stops the current turn and round coroutines, hides the ready panel if its wait was still
	/// open, returns the highlighted tile to its list and hides the notify page. Called when
	/// targets run out, at game end and on the forced-end key.
	/// </summary>
	public void StopCorRound()
	{
		if(!pressReadyButton)
		{
			StartCoroutine(PressButtonWindow(false, 0));
		}
		if ( isPlayerTurn )
		{
			StopCoroutine(corPlayerTurn);
			isPlayerTurn = false;
		}
		if ( isRound )
		{
			StopCoroutine(corRound);
			isRound = false;
		}
		RemoveCurHighLight();

		SingletonA<GameUINotifyPage>.Instance.SetActive(false);
	}

	/// <summary>
	/// Adds elapsed frame time to timer each frame until m_nRet becomes 2.
	/// </summary>
	IEnumerator Timer()
	{
		while ( m_nRet != 2 )
		{
			yield return null;
			timer += Time.deltaTime;
		}
	}

	/// <summary>
	/// Starts the next round while nCurRound is below nMaxRound, and the end sequence otherwise.
	/// PlayerTurn indexes the three loaded round sprites with nCurRound − 1, so nMaxRound must not
	/// exceed 3.
	/// </summary>
	void RoundCheck()
	{
		// 다음 라운드 변경
		if ( nCurRound < nMaxRound )
		{
			nCurRound += 1;

			// Stops the current Round before replacing it; when called from the end of Round
			// itself, isRound is already false.
			if ( isRound )
			{
				StopCoroutine(corRound);
			}
			corRound = StartCoroutine(Round());

		}
		else
		{
			// 종료 연출
			StartCoroutine(RoundEnd());

		}
	}

	/// <summary>
	/// One player's turn: shows the ready notice for about 2 s (1 + 0.2 + 0.2 + 0.2 + 0.4), then
	/// opens shooting, refills chances and counts shootTimer down each frame. The loop ends when
	/// playerChance reaches 0, whether Shooting or timeouts spent the chances. Two seconds later it
	/// clears m_bIsRound and isPlayerTurn, which Round polls.
	/// </summary>
	IEnumerator PlayerTurn()
	{
		isPlayerTurn = true;
		// Returns any highlight left from the previous turn so none is shown during the ready
		// notice.
		RemoveCurHighLight();

		if ( playerTurn == 1 )
		{
			// nCurRound is 1-based, so round 1 uses index 0.
			curRoundImage.sprite = RED_ROUND[nCurRound - 1];
			curRoundImage.SetNativeSize();
		}
		else if ( playerTurn == 2 )
		{
			curRoundImage.sprite = BLUE_ROUND[nCurRound - 1];
			curRoundImage.SetNativeSize();
		}

		string turn = "";

		if ( playerTurn == 1 )
		{
			turn = "Player1";
		}
		else if ( playerTurn == 2 )
		{
			turn = "Player2";
		}

		string playerReadyText = turn + "ReadyText";
		string playerReadyBGText = turn + "ReadyBGText";
		string shootText = turn + "ShootText";

		StartCoroutine(BulletDestroy());

		SingletonA<GameUINotifyPage>.Instance.SetActive(true);
		SingletonA<GameUINotifyPage>.Instance.SetNotifyText(playerReadyText);
		SingletonA<GameUINotifyPage>.Instance.SetNotifyTextLayer(shootText, false);
		SingletonA<AudioPlayer>.Instance.Play("Etc", "Ready");

		yield return new WaitForSeconds(1f);

		// Alternates the ready text and its background layer twice, 0.2 s apart, as a blink.
		SingletonA<GameUINotifyPage>.Instance.SetNotifyTextLayer(playerReadyText, false);
		SingletonA<GameUINotifyPage>.Instance.SetNotifyTextLayer(playerReadyBGText, true);
		SingletonA<AudioPlayer>.Instance.Play("Game", "Reload");

		yield return new WaitForSeconds(0.2f);

		SingletonA<GameUINotifyPage>.Instance.SetNotifyTextLayer(playerReadyText, true);
		SingletonA<GameUINotifyPage>.Instance.SetNotifyTextLayer(playerReadyBGText, false);

		yield return new WaitForSeconds(0.2f);

		SingletonA<GameUINotifyPage>.Instance.SetNotifyTextLayer(playerReadyText, false);
		SingletonA<GameUINotifyPage>.Instance.SetNotifyTextLayer(playerReadyBGText, true);

		yield return new WaitForSeconds(0.2f);

		SingletonA<GameUINotifyPage>.Instance.SetNotifyTextLayer(playerReadyText, true);
		SingletonA<GameUINotifyPage>.Instance.SetNotifyTextLayer(playerReadyBGText, false);

		yield return new WaitForSeconds(0.4f);

		SingletonA<AudioPlayer>.Instance.Play("Etc", "Beep2");
		SingletonA<GameUINotifyPage>.Instance.SetActive(false);

		// Shots are scored from here on.
		m_bIsRound = true;

		CreateHighLight(); // 관리 부분 공유시 강제로 켜야 함. 위에서 RemoveHighLight와 짝을 이루기도 하지만 첫 턴 공유 버그 수정

		RecoverChance(nLimitBulletCount);


		// Frame loop; shootTimer was just set by CreateHighLight.
		while ( playerChance > 0 )
		{
			// case. 탄환을 전부 소모 못한 채 제한 시간 초과
			if ( shootTimer <= 0 )
			{
				// Time ran out with chances left: one chance is lost, the highlight returns to its
				// list, and a new one is drawn after a 1 s pause. DecreaseChance has already reset
				// shootTimer, so the next tile gets the full limit.
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Beep");
				RemoveCurHighLight();
				DecreaseChance();

				animHitOutlineEffect.Play("CommonEffects_AlphaFadeOut", -1, 0);
				UpdateScoreDisplay(playerTurn);

				yield return new WaitForSeconds(1f);

				CreateHighLight();
			}
			else
			{
				shootTimer -= Time.deltaTime;
				// The countdown text is clamped to 0.00 so that it never shows a negative value.
				if ( shootTimer < 0 )
				{
					textTime.text = String.Format("{0:f2}", 0);
				}
				else
				{
					textTime.text = String.Format("{0:f2}", shootTimer);
				}
			}

			yield return null;

		}
		RemoveCurHighLight();
		yield return new WaitForSeconds(2f);

		m_bIsRound = false;
		isPlayerTurn = false;
	}

	/// <summary>
	/// One round, player 1 (red) then player 2 (blue). For each player it shows the ready panel and
	/// line animation, waits until a shot or key sets pressReadyButton, and runs PlayerTurn until
	/// it ends. It then resets playerTurn and hands over to RoundCheck, which starts the next Round
	/// or the end sequence.
	/// </summary>
	IEnumerator Round()
	{
		Debug.Log("Round " + nCurRound);
		WaitForSeconds waitFrame = new WaitForSeconds(1 / frameRate);
		WaitForSeconds waitPerSecond = new WaitForSeconds(1);
		isRound = true;
		// Cleared because the press that opened the previous turn is still set and would otherwise
		// skip this wait.
		pressReadyButton = false;

		player1ScoreText.color = Color.white;
		player2ScoreText.color = Color.gray;

		playerTurn = 1;

		UpdateScoreDisplay(playerTurn);

		//원활한 UI2D를 위해서 이펙트 처리
		StartCoroutine(PressButtonWindow(true, playerTurn));

		yield return new WaitForEndOfFrame();
		goLineMask.SetActive(true);
		animLineMask.Play("PressButtonMask_red", -1, 0);

		while ( !pressReadyButton )
		{
			yield return waitFrame;
		}

		goLineMask.SetActive(false);

		StartCoroutine(PressButtonWindow(false, playerTurn));

		corPlayerTurn = StartCoroutine(PlayerTurn());

		while ( isPlayerTurn )
		{
			yield return null;
		}

		// One-second gap before player 2's ready window; pressReadyButton is cleared after it, so
		// presses made during the gap do not count.
		yield return waitPerSecond;

		pressReadyButton = false;
		player2ScoreText.color = Color.white;
		player1ScoreText.color = Color.gray;

		playerTurn = 2;

		StartCoroutine(PressButtonWindow(true, playerTurn));
		UpdateScoreDisplay(playerTurn);

		yield return new WaitForEndOfFrame();

		SingletonA<AudioPlayer>.Instance.Play("Game", "Reload");
		goLineMask.SetActive(true);
		animLineMask.Play("PressButtonMask_blue", -1, 0);

		while ( !pressReadyButton )
		{
			yield return waitFrame;
		}
		goLineMask.SetActive(false);

		StartCoroutine(PressButtonWindow(false, playerTurn));

		corPlayerTurn = StartCoroutine(PlayerTurn());

		while ( isPlayerTurn )
		{
			yield return null;
		}

		yield return null;

		// playerTurn 0 disables scoring in Shooting until the next turn starts.
		playerTurn = 0;
		isRound = false;

		RoundCheck();
	}

	/// <summary>
	/// Captures a 9:16 strip centred on screen into the texture slot for m_nRoundIndex: width =
	/// height / 1.7777778, so on 1920×1080 it reads about 607×1080 starting near x = 656.
	/// ReadPixels reads the current render target, so this needs to run after rendering, such as
	/// after WaitForEndOfFrame.
	/// </summary>
	void ScreenShot()
	{
		GameDataUtil.m_ttTexture2Ds[m_nRoundIndex] = new Texture2D((int)(Screen.height / 1.7777778f), Screen.height, TextureFormat.RGB24, false);
		GameDataUtil.m_ttTexture2Ds[m_nRoundIndex].ReadPixels(new Rect(Screen.width / 2 - (Screen.height / 1.7777778f) / 2, 0, (Screen.height / 1.7777778f), Screen.height), 0, 0);
		GameDataUtil.m_ttTexture2Ds[m_nRoundIndex].Apply();
	}

	/// <summary>
	/// Ends the game: stops turns, closes the menu and hides bullet marks. After the frame ends it
	/// builds a 9-value result row, inserts it into GameDataUtil.m_listPushData and sets m_nRet to
	/// 1 for Proc. Reached from the last RoundCheck, the Clear menu item and the forced-end key.
	/// </summary>
	IEnumerator RoundEnd()
	{
		SetScoreDisplayForResult();

		StopCorRound();

		m_bIsRound = false;
		if(isMenuOn)
		{
			animMenuButton.Play("MenuButton_Default");
			isMenuOn = false;
		}

		BulletAnimHide();

		yield return new WaitForEndOfFrame();

		float ScoreTime = Singleton<MHTime>.Instance.GetStopWatchElapsed(); // 스톱워치 시간

		if(m_bTimeOut)
		{
			// On timeout the recorded time is the nLimitTime setting multiplied by 1000, in place
			// of the stopwatch value.
			ScoreTime = SingletonA<Setting>.Instance.GetValueInt("nLimitTime") * 1000;
		}

		GameDataPlayer.fTotalTime      = ScoreTime;
		GameDataPlayer.fTotalHitBullet += GameDataPlayer.fHitBullet;
		GameDataPlayer.fTotalMissBullet += GameDataPlayer.fMissBullet;
		GameDataPlayer.fTotalBulletCount += GameDataPlayer.fBulletCount - nMenuHitCount; // Total 탄환의 갯수는 메뉴버튼 히트수를 포함하지 않는다.

		float m_fScoreTime = GameDataPlayer.fTotalTime;
		// 1 means player 1 is ahead, 2 means player 2 is ahead, 3 means a tie.
		totalWinner = 0;

		if (player1Score > player2Score)
		{
			totalWinner = 1;
		}
		else if (player1Score < player2Score)
		{
			totalWinner = 2;
		}
		else if (player1Score == player2Score)
		{
			totalWinner = 3;
		}

		int nLayerNo = 0;
		int nTypeNo = 14;
		// Shots that reached scoring: hits plus both kinds of miss; menu hits and ready presses
		// are not part of this count.
		int nTotalBulletCount = totalRoundHitBulletCount + totalRoundMissBulletCount + totalMissTargetCount;
		int nTotalHitCount = totalRoundHitBulletCount;
		int nTotalMissCount = totalRoundMissBulletCount + totalMissTargetCount;
		float nTotalTouchCount = GameDataPlayer.fTotalBulletCount;
		float fTotalPunishTime = GameDataPlayer.fTotalTime;
		float fTotalRecordTime = m_fScoreTime;
		int nTotalWinner = totalWinner;

		// Fixed field order: layer, type 14, shots, hits, misses, touches, two times and the
		// winner; both time fields carry fTotalTime.
		float[] pushData = new float[]{
				(float)nLayerNo, (float)nTypeNo, (float)nTotalBulletCount,
				(float)nTotalHitCount, (float)nTotalMissCount, nTotalTouchCount,
				fTotalPunishTime, fTotalRecordTime, (float)nTotalWinner
		};


		DataReset();

		// Inserted at index 0, so the newest game's row comes first.
		GameDataUtil.m_listPushData.Insert(0, pushData);
		m_nRet = 1;
	}

	/// <summary>
	/// Shows the notify page with the "None" text once the frame ends; used by the forced-end key.
	/// </summary>
	IEnumerator AdminEndGame()
	{
		yield return new WaitForEndOfFrame();
		SingletonA<GameUINotifyPage>.Instance.SetNotifyText("None");
		SingletonA<GameUINotifyPage>.Instance.SetActive(true);
	}

	/// <summary>
	/// Handles remote keys only while the panel is active and no notice is showing. Until a turn's
	/// ready press, any listed single key acts as that press. Afterwards S opens the menu or runs
	/// the selected item, M closes the menu, L and R move the selection, and U and D only click.
	/// "SM" ends the game whatever the ready state.
	/// </summary>
	public void OnKeypadBegan(string keys)
	{
		if ( SingletonA<GameUINotifyPage>.Instance.GetActive() )
		{
			return;
		}

		if ( !m_goShootPanel.activeInHierarchy )
		{
			return;
		}

		if ( keys.CompareTo("S") == 0 )
		{
			if ( pressReadyButton )
			{
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
				if ( isMenuOn )
				{
					if ( nSelectIndex == 0 )
					{
						// 일시 정지
						ClearButtonAction();
					}
					else if ( nSelectIndex == 1 )
					{
						// 연습 종료
						m_nRet = 4;
					}
				}
				else
				{
					animMenuButton.Play("MenuButton_Spread", -1, 0);
					isMenuOn = !isMenuOn;

					nSelectIndex = 0;

					AllUnSelectImage();
					m_goSelectImages[nSelectIndex].SetActive(true);
				}
			}
			else
			{
				pressReadyButton = true;
			}

			return;
		}
		else if ( keys.CompareTo("M") == 0 )
		{
			if ( pressReadyButton )
			{
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
				if ( isMenuOn )
				{
					animMenuButton.Play("MenuButton_Back", -1, 0);
					isMenuOn = !isMenuOn;
				}
			}
			else
			{
				pressReadyButton = true;
			}

			return;
		}
		else if ( keys.CompareTo("U") == 0 )
		{
			if ( pressReadyButton )
			{
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
			}
			else
			{
				pressReadyButton = true;
			}

			return;
		}
		else if ( keys.CompareTo("D") == 0 )
		{
			if ( pressReadyButton )
			{
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
			}
			else
			{
				pressReadyButton = true;
			}

			return;
		}
		else if ( keys.CompareTo("L") == 0 )
		{
			if ( pressReadyButton )
			{
				SelectButton(false);
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
			}
			else
			{
				pressReadyButton = true;
			}

			return;
		}
		else if ( keys.CompareTo("R") == 0 )
		{
			if ( pressReadyButton )
			{
				SelectButton(true);
				SingletonA<AudioPlayer>.Instance.Play("Etc", "Move");
			}
			else
			{
				pressReadyButton = true;
			}

			return;
		}
		else if ( keys.CompareTo("SM") == 0 )
		{
			SingletonA<AudioPlayer>.Instance.Play("Etc", "Button");
			totalWinner = 3;
			StopCorRound();

			StartCoroutine(AdminEndGame());
			StartCoroutine(RoundEnd());
			return;
		}
	}

	/// <summary>
	/// Polled by the caller: 0 while playing, 1 after RoundEnd, 3 from BackButtonAction, 4 from the
	/// CP item.
	/// </summary>
	public int Proc()
	{
		return m_nRet;
	}

	/// <summary>
	/// Builds the chance icons and target tiles once, guarded by isMadeTile. nMoSize picks the
	/// layout: 32 or more gives 42 tiles in ten columns, below 32 gives 18 larger tiles. Each tile
	/// is parented with worldPositionStays false, so the positions given become local to Targets.
	/// </summary>
	void InitObject()
	{
		if(isMadeTile)
		{
			return;
		}

		gameType = SingletonA<Config>.Instance.GetValueInt("nMoSize");

		// Smaller layouts use a larger round sprite.
		if(32 <= gameType)
		{
			tfCurRound.localScale = new Vector3(1f, 1f, 1f);
		}
		else if(gameType < 32)
		{
			tfCurRound.localScale = new Vector3(1.4f, 1.4f, 1f);
		}

		// Number of chance icons: 3 for nMoSize 24 and 5 for every other value.
		int BulletSize = 5;

		if ( gameType == 32 || gameType == 50 || gameType == 49 ) // 이전 로그에 25 개수가 50 과의 처리 차이 없음 하드 코딩 제거
		{
			BulletSize = 5;
		}
		else if ( gameType == 24 )
		{
			BulletSize = 3;
		}

		Vector3 Space = new Vector3(-68, 0, 0);
		// Centres the icons on x = 0: for 5 icons BulletSize / 2 is 2, so they sit at x = 136, 68,
		// 0, −68, −136 on y = −820; for 3 icons at 68, 0, −68.
		Vector3 FirstPosition = new Vector3(0, -820, 0) - Space * (BulletSize / 2);

		for ( int i = 0; i < BulletSize; ++i )
		{
			GameObject tile = Instantiate(goChancePrefab, tfChanceUI);
			tile.transform.localPosition = FirstPosition + (Space * i);
		}

		if ( 32 <= gameType )
		{

			tfBG.Find("Background_24").gameObject.SetActive(false);
			tfBG.Find("Background_32").gameObject.SetActive(true);

			Debug.Log("gameType " + gameType);

			// Set on the prefab before any Instantiate so that every tile copies this scale.
			goTilePrefab.transform.localScale = new Vector3(1f, 1f, 1f);

			// Columns are 103 apart from x = −412 to 412, with tiles 118 apart downward; column
			// sizes 1, 4, 7, 6, 3 + 3, 6, 7, 4, 1 make 42 tiles.
			Vector3 FTPosition = new Vector3(-412, -21, -10);
			Vector3 Space1 = new Vector3(0, -118, 0);

			var tile1 = Instantiate(goTilePrefab, FTPosition, Quaternion.identity);
			tile1.transform.SetParent(goTargets.transform, false);


			FTPosition = new Vector3(-309, 157, -10);

			for ( int i = 0; i < 4; ++i )
			{
				var tile2 = Instantiate(goTilePrefab, FTPosition + Space1 * i, Quaternion.identity);
				tile2.transform.SetParent(goTargets.transform, false);
			}

			FTPosition = new Vector3(-206, 333, -10);

			for ( int i = 0; i < 7; ++i )
			{
				var tile3 = Instantiate(goTilePrefab, FTPosition + Space1 * i, Quaternion.identity);
				tile3.transform.SetParent(goTargets.transform, false);
			}

			FTPosition = new Vector3(-103, 276, -10);

			for ( int i = 0; i < 6; ++i )
			{
				var tile4 = Instantiate(goTilePrefab, FTPosition + Space1 * i, Quaternion.identity);
				tile4.transform.SetParent(goTargets.transform, false);
			}

			FTPosition = new Vector3(0, 333, -10);

			for ( int i = 0; i < 3; ++i )
			{
				var tile5 = Instantiate(goTilePrefab, FTPosition + Space1 * i, Quaternion.identity);
				tile5.transform.SetParent(goTargets.transform, false);
			}

			// The centre column skips i = 3, leaving a gap at y = −21.
			for ( int i = 4; i < 7; ++i )
			{
				var tile6 = Instantiate(goTilePrefab, FTPosition + Space1 * i, Quaternion.identity);
				tile6.transform.SetParent(goTargets.transform, false);
			}

			FTPosition = new Vector3(103 , 276, -10);

			for ( int i = 0; i < 6; ++i )
			{
				var tile7 = Instantiate(goTilePrefab, FTPosition + Space1 * i, Quaternion.identity);
				tile7.transform.SetParent(goTargets.transform, false);
			}

			FTPosition = new Vector3(206, 333, -10);

			for ( int i = 0; i < 7; ++i )
			{
				var tile8 = Instantiate(goTilePrefab, FTPosition + Space1 * i, Quaternion.identity);
				tile8.transform.SetParent(goTargets.transform, false);
			}

			FTPosition = new Vector3(309, 157, -10);

			for ( int i = 0; i < 4; ++i )
			{
				var tile9 = Instantiate(goTilePrefab, FTPosition + Space1 * i, Quaternion.identity);
				tile9.transform.SetParent(goTargets.transform, false);
			}

			FTPosition = new Vector3(412, -21, -10);

			var tile10 = Instantiate(goTilePrefab, FTPosition, Quaternion.identity);
			tile10.transform.SetParent(goTargets.transform, false);
		}
		else if ( gameType < 32 )
		{
			Debug.Log("gameType " + gameType);

			tfBG.Find("Background_24").gameObject.SetActive(true);
			tfBG.Find("Background_32").gameObject.SetActive(false);

			goTilePrefab.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);

			// Staggered grid: each column origin is 144 right and 82 up from the last, with tiles
			// 164 apart downward; after the offsets below, column sizes 3, 4, 2 + 2, 4, 3 make 18
			// tiles.
			Vector3 FTPosition = new Vector3(-288, 140, -10);
			Vector3 NewFTPosition = FTPosition;

			Vector3 Space1 = new Vector3(144, 82, 0);
			Vector3 Space2 = new Vector3(0, -164, 0);

			for ( int i = 0; i < 3; ++i )
			{
				var tile1 = Instantiate(goTilePrefab, NewFTPosition + Space2 * i, Quaternion.identity);
				tile1.transform.SetParent(goTargets.transform, false);
			}

			NewFTPosition = FTPosition + Space1;

			for ( int i = 0; i < 4; ++i )
			{
				var tile2 = Instantiate(goTilePrefab, NewFTPosition + Space2 * i, Quaternion.identity);
				tile2.transform.SetParent(goTargets.transform, false);
			}

			NewFTPosition = FTPosition + Space1 * 2;

			for ( int i = 0; i < 2; ++i )
			{
				var tile3 = Instantiate(goTilePrefab, NewFTPosition + Space2 * i, Quaternion.identity);
				tile3.transform.SetParent(goTargets.transform, false);
			}

			// The middle column skips i = 2, leaving its slot at y = −24 empty.
			for ( int i = 3; i < 5; ++i )
			{
				var tile6 = Instantiate(goTilePrefab, NewFTPosition + Space2 * i, Quaternion.identity);
				tile6.transform.SetParent(goTargets.transform, false);
			}

			// Moves the origins of the last two columns down one and two tile steps, to (144, 222)
			// and (288, 140).
			NewFTPosition = FTPosition + Space1 * 3 - new Vector3(0, 1 * 164, 0);

			for ( int i = 0; i < 4; ++i )
			{
				var tile8 = Instantiate(goTilePrefab, NewFTPosition + Space2 * i, Quaternion.identity);
				tile8.transform.SetParent(goTargets.transform, false);
			}

			NewFTPosition = FTPosition + Space1 * 4 - new Vector3(0, 2 * 164, 0);

			for ( int i = 0; i < 3; ++i )
			{
				var tile9 = Instantiate(goTilePrefab, NewFTPosition + Space2 * i, Quaternion.identity);
				tile9.transform.SetParent(goTargets.transform, false);
			}
		}

		isMadeTile = true;
	}

	/// <summary>
	/// Sets every tile back to neutral with the default clip and empties both owner lists and the
	/// highlight.
	/// </summary>
	void ClearTiles()
	{
		curHighLightBeforeState = "";
		goCurHighLight = null;

		listGoTargets.Clear();
		listGoBlueGot.Clear();
		listGoOrangeGot.Clear();

		foreach ( Transform child in goTargets.transform )
		{
			listGoTargets.Add(child.gameObject);
			child.Find("TargetPlate").GetComponent<Animator>().Play("GamePersonalTarget_Default", -1, 0);
		}


	}

	// 타겟 순회 하이라이트 생성
	bool CreateHighLight()
	{
		// Picks the next target at random: neutral tiles first, then, once none remain, a tile of
		// the player not on turn (blue for player 1, red for player 2). The chosen tile leaves its
		// list while highlighted, and shootTimer restarts. It returns false with nothing
		// highlighted when the needed pool is empty; any current highlight is returned to its list
		// first.
		RemoveCurHighLight();

		List<GameObject> listTarget = null;
		string highlightAnimTrigger = "";

		if ( listGoTargets.Count > 0 )
		{
			curHighLightBeforeState = "default";
			listTarget = listGoTargets;
			highlightAnimTrigger = "GamePersonalTarget_HighLight";
		}
		else if ( playerTurn == 1 )
		{
			if ( listGoBlueGot.Count > 0 )
			{
				curHighLightBeforeState = "blue";
				listTarget = listGoBlueGot;
				highlightAnimTrigger = "GamePersonalTarget_HighLightBlue";
			}
			else
			{
				return false;
			}
		}
		else if ( playerTurn == 2 )
		{
			if ( listGoOrangeGot.Count > 0 )
			{
				curHighLightBeforeState = "orange";
				listTarget = listGoOrangeGot;
				highlightAnimTrigger = "GamePersonalTarget_HighLightRed";
			}
			else
			{
				return false;
			}
		}

		// Random.Range with int bounds excludes the upper bound, so index runs from 0 to Count −
		// 1.
		int index = UnityEngine.Random.Range(0, listTarget.Count);
		GameObject target = listTarget[index];

		target.GetComponent<Animator>().Play(highlightAnimTrigger, -1, 0);
		goCurHighLight = target;

		// Taken out of the list so it cannot be picked twice; RemoveCurHighLight or a capture puts
		// it into a list again.
		listTarget.RemoveAt(index);
		shootTimer = fLimitShootTime;

		return true;
	}

	/// <summary>
	/// Every spent chance also restarts the shot timer and refreshes its text.
	/// </summary>
	void DecreaseChance()
	{
		playerChance -= 1;
		shootTimer = fLimitShootTime;
		textTime.text = String.Format("{0:f2}", shootTimer);
		DecreaseChanceDisplay();
	}

	/// <summary>
	/// Refills playerChance to bulletSizePerRound, the number of chance icons, and shows all the
	/// icons.
	/// </summary>
	void RecoverChance(int nLimitBulletCount)
	{
		playerChance = bulletSizePerRound;
		ResetChanceDisplay();
	}

	/// <summary>
	/// Returns the highlighted tile to the list named by curHighLightBeforeState and jumps its
	/// animator to the end of that colour's clip (normalized time 1), so it shows its owner colour
	/// at once. Does nothing when no tile is highlighted.
	/// </summary>
	void RemoveCurHighLight()
	{
		if ( goCurHighLight )
		{
			if ( curHighLightBeforeState == "default" )
			{
				goCurHighLight.GetComponent<Animator>().Play("GamePersonalTarget_Default", -1, 1);
				listGoTargets.Add(goCurHighLight);
			}
			else if ( curHighLightBeforeState == "blue" )
			{
				goCurHighLight.GetComponent<Animator>().Play("GamePersonalTarget_SpinToBlue", -1, 1);
				listGoBlueGot.Add(goCurHighLight);
			}
			else if ( curHighLightBeforeState == "orange" )
			{
				goCurHighLight.GetComponent<Animator>().Play("GamePersonalTarget_SpinToRed", -1, 1);
				listGoOrangeGot.Add(goCurHighLight);
			}

			curHighLightBeforeState = "";
			goCurHighLight = null;
		}
	}

	/// <summary>
	/// Deals the opening split: each player gets half the neutral count, rounded down. With 42
	/// tiles each player takes 21 and both scores become 21; with 18 tiles it is 9 each. The half
	/// is computed before any highlight takes a tile from the list.
	/// </summary>
	void GiveHalfTiles()
	{
		int PrevHalfTargetSize = listGoTargets.Count / 2;

		playerTurn = 1;
		CreateHighLight();

		for ( int i = 0; i < PrevHalfTargetSize; i++ )
		{
			ShootHighlightTile();
		}

		playerTurn = 2;
		// Returns player 1's leftover highlight to neutral and draws a new one for player 2.
		CreateHighLight();

		for ( int i = 0; i < PrevHalfTargetSize; i++ )
		{
			ShootHighlightTile();
		}

		// With playerTurn 0 the last highlight goes back to its list; for an even tile count that
		// is a red tile, because the neutral pool is empty by then.
		playerTurn = 0;
		RemoveCurHighLight();

		player1ScoreText.text = player1Score.ToString();
		player2ScoreText.text = player2Score.ToString();
	}

	/// <summary>
	/// Captures the current highlight for playerTurn without a shot, starting the spin clip at its
	/// end so the colour shows at once, then draws the next highlight. Needs a highlighted tile;
	/// scoring matches a hit in Shooting.
	/// </summary>
	void ShootHighlightTile()
	{
		GameObject objItem = goCurHighLight;

		if ( playerTurn == 1 )
		{
			objItem.GetComponent<Animator>().Play("GamePersonalTarget_SpinToRed", -1, 1);
			listGoOrangeGot.Add(objItem);

			player1Score += 1;

			if ( curHighLightBeforeState == "blue" )
			{
				player2Score -= 1;
			}
		}
		else if ( playerTurn == 2 )
		{
			objItem.GetComponent<Animator>().Play("GamePersonalTarget_SpinToBlue", -1, 1);
			listGoBlueGot.Add(objItem);
			player2Score += 1;

			if ( curHighLightBeforeState == "orange" )
			{
				player1Score -= 1;
			}
		}

		goCurHighLight = null;
		curHighLightBeforeState = "";
		CreateHighLight();
	}

	/// <summary>
	/// Shows the ready panel with the current player's text, or hides it and stops the PressButton
	/// sound. The hide path waits 0.7 s before stopping the sound only while isPressButtonAudio is
	/// true.
	/// </summary>
	IEnumerator PressButtonWindow(bool bShow, int player)
	{
		Transform tfP1TurnText = goPressButtonPanel.transform.Find("P1Text");
		Transform tfP2TurnText = goPressButtonPanel.transform.Find("P2Text");

		Transform lineMask = goPressButtonPanel.transform.Find("Line Mask");

		goPressButtonPanel.SetActive(bShow);

		if ( bShow )
		{
			isPressButtonAudio = true;

			if ( player == 1 )
			{
				if ( tfP1TurnText )
				{
					tfP1TurnText.gameObject.SetActive(bShow);
				}

				if ( tfP2TurnText )
				{
					tfP2TurnText.gameObject.SetActive(false);
				}
			}
			else if ( player == 2 )
			{
				if ( tfP2TurnText )
				{
					tfP2TurnText.gameObject.SetActive(bShow);
				}

				if ( tfP1TurnText )
				{
					tfP1TurnText.gameObject.SetActive(false);
				}
			}

			isPressButtonAudio = false;
		}
		else
		{
			if ( isPressButtonAudio )
			{
				yield return new WaitForSeconds(0.7f);
			}
			SingletonA<AudioPlayer>.Instance.Stop("Game", "PressButton");
		}

	}

	/// <summary>
	/// Shows the icon and turn sign of the given player (1 red, 2 blue; other values leave them as
	/// they are), swaps the hit outline sprite, and sizes the red bar to player 1's share of the
	/// total score.
	/// </summary>
	void UpdateScoreDisplay(int _playerTurn)
	{
		Transform tfScoreDisplayIconRed = rtfScoreDisplayIcon.transform.Find("Icon_red");
		Transform tfScoreDisplayIconBlue = rtfScoreDisplayIcon.transform.Find("Icon_blue");
		Transform tfScoreDisplayTurnSignRed = tfTurnSign.Find("Turn_red");
		Transform tfScoreDisplayTurnSignBlue = tfTurnSign.Find("Turn_blue");

		if ( _playerTurn == 1 )
		{
			if ( tfScoreDisplayIconRed )
			{
				tfScoreDisplayIconRed.gameObject.SetActive(true);
			}

			if ( tfScoreDisplayIconBlue )
			{
				tfScoreDisplayIconBlue.gameObject.SetActive(false);
			}

			if ( tfScoreDisplayTurnSignRed )
			{
				tfScoreDisplayTurnSignRed.gameObject.SetActive(true);
			}

			if ( tfScoreDisplayTurnSignBlue )
			{
				tfScoreDisplayTurnSignBlue.gameObject.SetActive(false);
			}

			imageHitOutlineEffect.sprite = OUTLINE_RED;
		}
		else if ( _playerTurn == 2 )
		{
			if ( tfScoreDisplayIconRed )
			{
				tfScoreDisplayIconRed.gameObject.SetActive(false);
			}

			if ( tfScoreDisplayIconBlue )
			{
				tfScoreDisplayIconBlue.gameObject.SetActive(true);
			}

			if ( tfScoreDisplayTurnSignRed )
			{
				tfScoreDisplayTurnSignRed.gameObject.SetActive(false);
			}

			if ( tfScoreDisplayTurnSignBlue )
			{
				tfScoreDisplayTurnSignBlue.gameObject.SetActive(true);
			}

			imageHitOutlineEffect.sprite = OUTLINE_BLUE;
		}

		animHitOutlineEffect.Play("CommonEffects_AlphaFadeOut", -1, 0);
		if ( rtfScoreDisplayRedBar == null )
		{
			return;
		}

		int nTotalScore = player1Score + player2Score;

		// A score of 25 to 17 gives 25 / 42 ≈ 0.595, so a 600-wide bar is drawn about 357 wide;
		// rates outside 0 to 1 are clamped.
		float nRedBarRate = (float)player1Score / (float)nTotalScore;
		Vector2 barWidth = rtfScoreDisplayRedBar.sizeDelta;

		if ( nRedBarRate < 0 )
		{
			barWidth = new Vector2(0, barWidth.y);
		}
		else if ( nRedBarRate > 1 )
		{
			barWidth = new Vector2(SCORE_DISPLAY_BAR_WIDTH, barWidth.y);
		}
		else
		{
			barWidth = new Vector2(nRedBarRate * SCORE_DISPLAY_BAR_WIDTH, barWidth.y);
		}

		rtfScoreDisplayRedBar.sizeDelta = barWidth;

		float iconHalfWidth = SCORE_DISPLAY_BAR_WIDTH / 2;
		// The icon sits at the bar's end, measured from the centre: at an even score it is at 0,
		// and at 357 of 600 it is at 57.
		rtfScoreDisplayIcon.anchoredPosition = Vector2.right * (barWidth.x - iconHalfWidth);
	}

	/// <summary>
	/// Hides the first icon that is still visible, so icons disappear from index 0 upward; with
	/// none left it does nothing.
	/// </summary>
	void DecreaseChanceDisplay()
	{
		for ( int i = 0; i < bulletSizePerRound; i++ )
		{
			if ( playerChanceArray[i].gameObject.activeSelf )
			{
				playerChanceArray[i].SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// Shows every icon again and skips null slots.
	/// </summary>
	void ResetChanceDisplay()
	{
		for ( int i = 0; i < bulletSizePerRound; i++ )
		{
			if ( playerChanceArray[i] != null )
			{
				playerChanceArray[i].SetActive(true);
			}

		}
	}

	/// <summary>
	/// Shows the winner's icon for the final screen; on a tie the icons stay as the last turn left
	/// them. The turn sign is set to red and both score texts to white.
	/// </summary>
	void SetScoreDisplayForResult()
	{
		int nTrueWinner = 0;

		if ( player1Score > player2Score )
		{
			nTrueWinner = 1;
		}
		else if ( player1Score < player2Score )
		{
			nTrueWinner = 2;
		}

		Transform tfScoreDisplayIconRed = rtfScoreDisplayIcon.transform.Find("Icon_red");
		Transform tfScoreDisplayIconBlue = rtfScoreDisplayIcon.transform.Find("Icon_blue");
		Transform tfScoreDisplayTurnSignRed = tfTurnSign.Find("Turn_red");
		Transform tfScoreDisplayTurnSignBlue = tfTurnSign.Find("Turn_blue");

		if ( nTrueWinner == 1 )
		{
			if ( tfScoreDisplayIconRed )
			{
				tfScoreDisplayIconRed.gameObject.SetActive(true);
			}

			if ( tfScoreDisplayIconBlue )
			{
				tfScoreDisplayIconBlue.gameObject.SetActive(false);
			}
		}

		if ( nTrueWinner == 2 )
		{
			if ( tfScoreDisplayIconRed )
			{
				tfScoreDisplayIconRed.gameObject.SetActive(false);
			}

			if ( tfScoreDisplayIconBlue )
			{
				tfScoreDisplayIconBlue.gameObject.SetActive(true);
			}
		}

		if ( tfScoreDisplayTurnSignRed )
		{
			tfScoreDisplayTurnSignRed.gameObject.SetActive(true);
		}

		if ( tfScoreDisplayTurnSignBlue )
		{
			tfScoreDisplayTurnSignBlue.gameObject.SetActive(false);
		}

		player1ScoreText.color = Color.white;
		player2ScoreText.color = Color.white;
	}

	/// <summary>
	/// Stops the MHTime count, then ends the game through RoundEnd, which reads the stopwatch.
	/// </summary>
	void ClearButtonAction()
	{
		animMenuButton.Play("MenuButton_Default");
		Singleton<MHTime>.Instance.StopCount();

		m_sNotifyMessage = "End";
		StartCoroutine(RoundEnd());
	}

	/// <summary>
	/// Closes the menu and reports 3 through Proc.
	/// </summary>
	IEnumerator BackButtonAction()
	{
		animMenuButton.Play("MenuButton_Default");
		isMenuOn = false;
		m_nRet = 3;

		yield return null;
	}

	/// <summary>
	/// Clears both selection highlights before one is shown.
	/// </summary>
	void AllUnSelectImage()
	{
		for ( int i = 0; i < m_goSelectImages.Length; i++ )
		{
			m_goSelectImages[i].SetActive(false);
		}
	}


	/// <summary>
	/// Moves the menu selection between its two items with wrap-around: R (up true) goes 0→1→0 and
	/// L goes the other way. Ignored while the menu is closed.
	/// </summary>
	void SelectButton(bool up)
	{
		if(!isMenuOn)
		{
			return;
		}
		AllUnSelectImage();

		if(up)
		{
			nSelectIndex++;

			if (nSelectIndex > 1)
			{
				nSelectIndex = 0;
			}
		}
		else
		{
			nSelectIndex--;

			if ( nSelectIndex < 0 )
			{
				nSelectIndex = 1;
			}
		}

		m_goSelectImages[nSelectIndex].SetActive(true);
	}

    /// <summary>
    /// Hides the whole menu button group; StartGame shows it again for the next game.
    /// </summary>
    internal void HideMenuButton()
    {
        animMenuButton.gameObject.SetActive(false);
    }
}
