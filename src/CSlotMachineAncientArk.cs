/*
 * Runs one slot machine scene. It loads saved or tournament state, spins either the base or the
 * bonus reel set, and scores pay lines and scatter symbols once every symbol has stopped. It then
 * cycles won-line effects and hands control to the risk, bonus and tournament components. Reels
 * report back through OnSymbolFinished and OnSymbolStopped, and a count of moving symbols decides
 * when scoring runs. Credits, win sum, bet index, line count and bonus state are shared fields,
 * saved after most changes. Much of the sequencing runs through DelayAction coroutines and the
 * Update timers rather than direct calls, and Start must load state before Init builds pay lines
 * and reels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start reads this AudioSource into m_Audio, which plays reel, win, risk and bonus-icon sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineAncientArk : CSlotMachineBase
{
	// Settings
	public int DefaultCredits = 1000;
	/// <summary>
	/// World size of one grid cell; CoordToPos multiplies grid coordinates by it, and the label
	/// offset methods split its height into LabelOnSymbol steps.
	/// </summary>
	public static Vector2 CellSize = new Vector2(1.42f, 1.28f);
	/// <summary>
	/// Number of label steps per cell height, for example 1.28 / 5 = 0.256 world units per step.
	/// </summary>
	public static int LabelOnSymbol = 5;

	/// <summary>
	/// Spin speed and duration are passed to every reel's StartSpin for a normal spin.
	/// </summary>
	public float SpinSpeed         = 0.5f;
	public float SpinTime          = 2f;
	/// <summary>
	/// Speed and base duration for the extra spin given to the reels still running after a second
	/// scatter symbol lands.
	/// </summary>
	public float ScatterSpinSpeed  = 0.7f;
	public float ScatterSpinTime   = 1.5f;
	/// <summary>
	/// Bounds for Random.Range(int, int), which excludes the maximum, so the defaults give offsets
	/// from -5 to 4. Start overwrites both from UserManager.
	/// </summary>
	public int   RandMin           = -5;
	public int   RandMax           = 5;
	/// <summary>
	/// Percent chance that a bonus-game reel keeps its raw offset. StartSpin replaces the offset
	/// with a scatter-free one when a 0..99 roll is at least this value, which happens 98 times in
	/// 100 with the default of 2.
	/// </summary>
	public int   ChanceGetScatterInBonusGame = 2;
	/// <summary>
	/// Stagger between reel starts, multiplied by the reel's position in spin order.
	/// </summary>
	public float ReelDelayTime     = 0.4f;

	/// <summary>
	/// Seconds a manual spin must run before Update shows the stop button.
	/// </summary>
	public float ShowStopSpinButtonTimeOut = 1.6f;

	/// <summary>
	/// Bonus spins granted by a scatter win: assigned on entry to the bonus game, added on a
	/// retrigger.
	/// </summary>
	public int BonusSpinCount = 10;
	/// <summary>
	/// Delay between successive cells turned into the bonus icon in CheckBonusGameIcon.
	/// </summary>
	public float BonusSetingIconTimeout = 0.25f;
	/// <summary>
	/// Spacing between bonus line effects in CheckBonusGameIcon.
	/// </summary>
	public float BonusPlayEffectTimeout = 0.3f;

	/// <summary>
	/// Pause before the next automatic spin.
	/// </summary>
	public float AutoSpinTimeout = 0.5f;

	/// <summary>
	/// Right-to-left reverses the reel start order, the direction each pay line is read, and which
	/// reels count as still to stop.
	/// </summary>
	public ECheckPayLinesType CheckType;

	// Scene variables
	public int            DefaultBetIndex;

	/// <summary>
	/// Delay before a scene change so the BackClose sound can play.
	/// </summary>
	public float ExitTimeout = 1.0f;

	/// <summary>
	/// A base win whose run has at least this many symbols uses the extra effect time and the long
	/// clip.
	/// </summary>
	const int ExtraWonEffectIconCount = 5;
	/// <summary>
	/// Minimum seconds between accepted button clicks; see IsButtonClickEnabled.
	/// </summary>
	const float ButtonDisabledTime	     = 0.3f;
	
	/// <summary>
	/// Time each won line is shown on the second and later passes of the effect cycle.
	/// </summary>
	const float WonEffectShowSecondTime  = 1.0f;
	const float WonEffectTime            = 2.0f;
	const float ExtraWonEffectTime       = 4.0f;
	const float ScatterEffectTime        = 6.0f;
	const float PlayWaitingEffectTime	 = 2.0f;

	/// <summary>
	/// Credits, bet index, line count, win sum and bonus state are kept as obscured values and
	/// persisted by SavePlayerStates.
	/// </summary>
	ObscuredInt m_Credits                = (ObscuredInt)0;
	ObscuredInt m_BetLineIndex           = (ObscuredInt)0;
	ObscuredInt m_ActivePayLinesCount    = (ObscuredInt)0;
	ObscuredInt m_WinSum                 = (ObscuredInt)0;
	ObscuredBool m_IsBonusGameActive     = (ObscuredBool)false;
	/// <summary>
	/// -1 means no bonus icon chosen; LoadPlayerStates uses the same default.
	/// </summary>
	ObscuredInt m_BonusIconType          = (ObscuredInt)(-1);
	ObscuredInt m_BonusSpinCount         = (ObscuredInt)0;
	/// <summary>
	/// True for the first pass of the won-line cycle, which uses each line's own show time.
	/// </summary>
	bool m_IsWonEffectShowFirstTime      = true;

	/// <summary>
	/// Visual mode for non-winning icons; SetGreyscaleIconMode, SetDarkColor and CheckBonusGameIcon
	/// branch on it.
	/// </summary>
	EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

	public Image     BaseUIPanelImage;

	public Text      	  LinesText;
	public Text      	  CreditsText;
	public Text      	  BetText;
	public Text      	  BetLineText;
	public Text      	  WinText;

	public Button 	  InfoButton;
	public Button 	  AutoButton;
	public Button	  StopAutoButton;
	public Button	  RiskButton;
	public Button	  CloseRiskButton;
	public Button     DecBetLineButton;
	public Button     IncBetLineButton;
	public Button     DecLinesButton;
	public Button     IncLinesButton;
	public Button     SpinButton;
	public Button     StopSpinButton;

	public Sprite TakeButtonEnabledSprite;
	public Sprite TakeButtonDisabledSprite;

	public Sprite RiskButtonEnabledSprite;
	public Sprite RiskButtonDisabledSprite;

	/// <summary>
	/// Each array needs at least ReelsCount entries; InitReels reads them by reel index.
	/// </summary>
	public CReelAncientArk[] BaseReel;
	public CReelAncientArk[] BonusReel;

	public CPayLine  PayLineBase;

	public CPayLineConfig PayLinesConfig;

	public CMenuInfo m_MenuInfo;

	/// <summary>
	/// Bet per line for each bet index; m_BetLineIndex indexes it outside tournaments.
	/// </summary>
	public int[] BetLineConfig;

	public CBonusGameAncientArk m_BonusGame;
	public CRiskGameAncientArk m_RiskGame;


	public AudioClip ReelSpin;
	public AudioClip ReelSpinBonus;
	public AudioClip ReelStop;
	public AudioClip AutoStart;
	public AudioClip AutoStop;
	public AudioClip BackClose;
	public AudioClip Bet;
	public AudioClip InfoClose;
	public AudioClip InfoNext;
	public AudioClip Lines;
	public AudioClip TakeWon;
	public GameObject ButtonsAudio;

	public List<AudioClip> Scatters;
	public List<AudioClip> IconsWonShort;
	public List<AudioClip> IconsWonLong;
	public AudioClip IconsWonScatter;
	public AudioClip IconsWonBonus;
	public AudioClip IconsSetBonus;

	public AudioClip RiskWon;
	public AudioClip RiskLost;
	public AudioClip WaitingTakeWon;

	public GameObject BonusBackgroundGroup;

	public CAdsSystem   m_AdsSystem;
	public GameObject   DebugPanel;


	/// <summary>
	/// Points at either m_Reels_Base or m_Reels_Bonus, as chosen by SetCurrentReel.
	/// </summary>
	CReelAncientArk[] m_Reels;
	CReelAncientArk[] m_Reels_Base;
	CReelAncientArk[] m_Reels_Bonus;
	CPayLine[]  m_PayLines;
	/// <summary>
	/// Landed symbols indexed [reel, row]. OnSymbolFinished fills it, and all scoring and effects
	/// read it.
	/// </summary>
	CSymbolAncientArk[,] m_Symbols;

	/// <summary>
	/// Symbols still moving: the sum of the reels' StartSpin return values. Reaching zero triggers
	/// scoring, and a positive value blocks the bet and line buttons.
	/// </summary>
	int m_SpinedSymbolsCount  = 0;
	/// <summary>
	/// Landed visible symbols per reel, used to detect when a reel has fully stopped.
	/// </summary>
	int[] m_SpinedReels;

	/// <summary>
	/// Per-row counters advanced by the label offset methods so that successive labels fan out
	/// around the row centre.
	/// </summary>
	int[] m_LeftLabelPositionYOffsets;
	int[] m_RightLabelPositionYOffsets;

	List<CWonLineAncientArk> m_WonLines;
	/// <summary>
	/// Index of the won line whose effect is currently shown.
	/// </summary>
	int m_WonLinesIndex  = 0;

	bool  m_IsWonEffectEnabled = false;

	/// <summary>
	/// Time since the last accepted click, capped at ButtonDisabledTime by Update.
	/// </summary>
	float m_ButtonDisabledTimeout = 0.0f;
	float m_WonEffectTime         = 0.0f;
	/// <summary>
	/// Show time for the current won line, set by ShowWonEffect and compared with m_WonEffectTime
	/// in Update.
	/// </summary>
	float m_EffectTimeout         = 0.0f;

	bool m_CanShowStopSpinButton = false;
	float m_ShowStopSpinButtonTime = 0.0f;

	bool  m_IsAutoSpin           = false;
	/// <summary>
	/// Set when a bonus game ends and cleared on the next paid spin; TryShowVideoAds consumes it.
	/// </summary>
	bool  m_WasBonusGamePlaing   = false;

	bool m_IsRiskGameActive = false;

	AudioSource m_Audio;
	AudioSource m_BonusBackAudio;

	[HideInInspector]
	public AudioSource m_ButtonsAudio;

	/// <summary>
	/// Scatter (wild-type) symbols landed in the current spin; it selects scatter sounds and
	/// triggers spin extension.
	/// </summary>
	int m_ScatterCount = 0;
	/// <summary>
	/// Allows at most one scatter spin extension per spin, and StopSpin cancels it.
	/// </summary>
	bool m_CanContinueSpin = false;

	public CTournamentGame m_TournamentGame;
	public ObscuredBool m_IsTournamentActive = (ObscuredBool) false;

	/// <summary>
	/// Fixed bet used instead of BetLineConfig while a tournament is active.
	/// </summary>
	int m_TournamentBet = 10;

	// Start ()
	void Start()
	{
		if (m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		QualitySettings.vSyncCount = 0;
		// Frame rate stays low while the scene initialises; Init ends by turning vsync back on and
		// setting 40.
		Application.targetFrameRate = 10;

		// Camera aspect
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect    = DisplayAspect;
		
		m_Audio = GetComponent<AudioSource>();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

		// Spin randomness is taken from UserManager, replacing the inspector values.
		RandMin                 = UserManager.Instance.SlotSpinRandMin;
		RandMax 				= UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

		// The key must be set before LoadPlayerStates reads ObscuredPrefs.
		ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
		LoadPlayerStates();

		Init();
	}
	
	void Init()
	{
		// Pay lines and reels come first because the game components and HideAllWonEffects use
		// them. m_Symbols must also exist before the StartSpin below.
		InitPayLines();
		InitReels();

		InitSymbols();

		m_BonusGame.Init(this);
		m_RiskGame.Init(this);
		m_TournamentGame.Init(this);
		m_MenuInfo.Init(this);
		SetBaseGameControlsVisible(!m_IsTournamentActive);

		// Resumes a saved bonus game: with spins left it reopens the bonus panel and spins at
		// once, otherwise it clears the flag and switches back to the base reels.
		if (m_IsBonusGameActive)
		{
			if (m_BonusSpinCount > 0)
			{
				m_BonusGame.LoadGame();
				StartSpin ();
			}
			else
			{
				m_IsBonusGameActive = false;
				SetCurrentReel(false);
			}
		}

		if (m_IsTournamentActive)
		{
			m_TournamentGame.StartGame();
		}
		
		// A win left unclaimed outside the bonus game is credited on load, for example 500 credits
		// and a 40 win become 540 and 0.
		if (!m_IsBonusGameActive && m_WinSum > 0)
		{
			m_Credits += m_WinSum;
			AddTournamentsScore((int)m_WinSum);
			m_WinSum = 0;
		}
		WinText.text = m_WinSum.ToString();
		CreditsText.text = m_Credits.ToString();
		BetText.text     = (GetBet() * m_ActivePayLinesCount).ToString();
		BetLineText.text = GetBet().ToString();


		UpdateBetLineControls();
		// Bonus spins cost nothing, so the affordability check is skipped during the bonus game.
		if (!m_IsBonusGameActive)
		{
			CheckCredits();
		}
		
		m_WonLines       = new List<CWonLineAncientArk>();
		m_IsAutoSpin     = false;
		m_ScatterCount   = 0;

		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}

	// Update ()
	void Update ()
	{
		// The timer stops growing at the limit; IsButtonClickEnabled resets it to zero when it
		// accepts a click.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			m_ButtonDisabledTimeout += Time.deltaTime;
		}

		// Runs only during a manual spin; StopSpin and scoring clear the flag so the button does
		// not appear late.
		if (m_CanShowStopSpinButton)
		{
			m_ShowStopSpinButtonTime += Time.deltaTime;
			if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
			{
				StopSpinButton.gameObject.SetActive (true);
				m_ShowStopSpinButtonTime = 0.0f;
				m_CanShowStopSpinButton  = false;
			}
		}
		
		// When the current line's show time expires, HideWonEffect moves to the next won line.
		// This is what paces the effect cycle.
		if (m_IsWonEffectEnabled)
		{
		    m_WonEffectTime += Time.deltaTime;
			if (m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect ();
			}
		}
    }

	public void StartSpin()
	{
		m_ScatterCount         = 0;
		m_CanContinueSpin      = true;
		
		m_IsWonEffectEnabled   = false;
		m_WonLinesIndex        = 0;
		HideAllWonEffects();
		
		// Payment depends on mode. A bonus spin uses up one free spin, a tournament spin is
		// handled by the tournament, and a base spin deducts bet times lines, for example 2 x 9 =
		// 18.
		if(m_IsBonusGameActive)
		{
			--m_BonusSpinCount;
			m_BonusGame.SetSpinCountText((int) m_BonusSpinCount);
		}
		else if (m_IsTournamentActive)
		{
			m_TournamentGame.Spin();
		}
		else
		{
			m_Credits -= GetBet()  * m_ActivePayLinesCount;
			CreditsText.text = m_Credits.ToString();
			m_WasBonusGamePlaing = false;
		}

		SpinButton.interactable = false;
		// Only manual base spins arm the delayed stop button and show the auto button.
		if (!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0.0f;
			AutoButton.gameObject.SetActive (true);
		}

		m_SpinedSymbolsCount = 0;

		int reelCount = m_Reels.Length;
		for(int i = 0; i < reelCount; i++)
		{
			// Reels start in reading order, so with right-to-left checking the last reel gets
			// delay zero.
			int reelNum = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? reelCount - 1 - i : i;

			int spinOffset = Random.Range (RandMin, RandMax);
			// In the bonus game the offset is usually replaced with one that lands no scatter
			// symbol; see ChanceGetScatterInBonusGame.
			if (m_IsBonusGameActive && Random.Range (0, 100) >= ChanceGetScatterInBonusGame)
			{
				spinOffset = m_Reels[reelNum].GetSpinOffsetWithoutScatter(spinOffset);
			}

			// Each reel returns how many symbols it will stop, and the total is counted down in
			// OnSymbolStopped.
			m_SpinedSymbolsCount += m_Reels[reelNum].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, spinOffset);
			// All per-reel landing counters are reset; the loop covers every index, so the
			// reversed order does not matter.
			m_SpinedReels[i] = 0;
		}
		
		UpdateBetLineControls();

		// Saved after the bet is deducted, so the stake is persisted before the outcome.
		SavePlayerStates();

		// The bonus game has its own background audio, so no spin sound is played there.
		if(!m_IsBonusGameActive)
		{
			m_Audio.PlayOneShot(ReelSpin);
		}
	}

	public void StopSpin()
	{
		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		// Prevents OnSymbolFinished from granting a scatter extension after a manual stop.
		m_CanContinueSpin = false;
		foreach(CReelAncientArk reel in m_Reels)
		{
			reel.StopSpin();
		}
	}

	public float GetSpinSpeed()
	{
		return SpinSpeed;
	}

	public Vector2 GetCellSize()
	{
		return CellSize;
	}

	public int GetReelsCount()
	{
		return ReelsCount;
	}


	public int GetWinSum()
	{
		return m_WinSum;
	}

	public int GetBet()
	{
		return GetBetByIndex(m_BetLineIndex);
	}

	/// <summary>
	/// Tournaments ignore the index and always use the tournament bet.
	/// </summary>
	public int GetBetByIndex(int BetIndex)
	{
		if (!m_IsTournamentActive)
		{
			return BetLineConfig[BetIndex];
		}
		else
		{
			return m_TournamentBet;
		}
	}

	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}

	public void SetBonusIconType(ESymbolTypeAncientArk _BonusType)
	{
		m_BonusIconType = (int) _BonusType;
	}

	public ESymbolTypeAncientArk GetBonusIconType()
	{
		// The obscured value is read as int before the cast to the enum.
		return (ESymbolTypeAncientArk) (int) m_BonusIconType;
	}

	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}

	void InitReels()
    {
		m_SpinedReels = new int[ReelsCount];

		// Base reels
		m_Reels_Base = new CReelAncientArk[ReelsCount];
		for (int i = 0; i < ReelsCount; i++)
		{
			CReelAncientArk reel = BaseReel[i];
			reel.Init(this, i);
			// Reels are reparented under this machine; the bonus set is hidden later by
			// SetCurrentReel.
			reel.GetComponent<Transform>().SetParent(this.transform);

			// Each reel starts at a random position so the first screen varies.
			reel.MoveOn(Random.Range (RandMin, RandMax));
			m_Reels_Base[i] = reel;
		}

		// Bonus reels
		m_Reels_Bonus = new CReelAncientArk[ReelsCount];
		for (int i = 0; i < ReelsCount; i++)
		{
			CReelAncientArk reel = BonusReel[i];
			reel.Init(this, i);
			reel.GetComponent<Transform>().SetParent(this.transform);

			reel.MoveOn(Random.Range (RandMin, RandMax));
			m_Reels_Bonus[i] = reel;
		}
		
		SetCurrentReel(m_IsBonusGameActive);
    }

	/// <summary>
	/// Switches which reel array spins and is scored, and hides the symbols of the other set.
	/// </summary>
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		if (!IsBonusGameActive)
		{
			Debug.Log("SET BASE REELS");
			m_Reels = m_Reels_Base;
			SetVisibleStatusReel(m_Reels_Base, true);
			SetVisibleStatusReel(m_Reels_Bonus, false);
		}
		else
		{
			Debug.Log("SET BONUS REELS");
			m_Reels = m_Reels_Bonus;
			SetVisibleStatusReel(m_Reels_Base, false);
			SetVisibleStatusReel(m_Reels_Bonus, true);
		}
	}

	void SetVisibleStatusReel(CReelAncientArk[] ReelList, bool IsVisible)
	{
		foreach (CReelAncientArk reel in ReelList)
		{
			foreach (CSymbolAncientArk item in reel.m_Symbols)
			{
				item.gameObject.SetActive(IsVisible);
			}
		}
	}

	void InitPayLines()
	{
		// Per-row label counters start at zero before any pay line is created.
		m_LeftLabelPositionYOffsets  = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		for (int i = 0; i < SymbolsCount; i++)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;

		}

		int payLineCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[payLineCount];
		for (int i = 0; i < payLineCount; i++)
		{
			CPayLine payLine = Instantiate(PayLineBase);
			// Pay line i uses configuration line i, so StartSpin, scoring and the bet controls
			// treat the first m_ActivePayLinesCount configuration lines as active.
			payLine.Init(this, i, payLineCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
			payLine.GetComponent<Transform>().SetParent(this.transform);
			m_PayLines[i] = payLine;
		}
	}

	/// <summary>
	/// Builds a one-off line through every scatter cell, with index and count 0 and the flag set to
	/// true, for the scatter win effect.
	/// </summary>
	CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		CPayLine payLine = Instantiate(PayLineBase);
		payLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
		payLine.GetComponent<Transform>().SetParent(this.transform);
		return payLine;
	}

	void InitSymbols()
	{
		m_Symbols = new CSymbolAncientArk[ReelsCount, SymbolsCount];
	}

	/// <summary>
	/// Called by reels as each symbol lands. Indices outside 0..SymbolsCount-1 are neither stored
	/// nor counted.
	/// </summary>
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolAncientArk _Symbol)
	{
		if(_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
			return;

		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

		m_SpinedReels[_ReelIndex]++;
		// Wild-type symbols are the ones counted as scatters here and in CheckPayLines.
		if(_Symbol.GetSymbolType() == ESymbolTypeAncientArk.ST_WILD)
		{
			m_ScatterCount++;
		}

		int reelCount = m_Reels.Length;

		// Runs once per reel, when its last visible symbol lands.
		if(m_SpinedReels[_ReelIndex] == SymbolsCount)
		{
			bool scatterOnReel = false;
			for (int j = 0; j < SymbolsCount; ++j)
			{
				if (m_Symbols[_ReelIndex, j].GetSymbolType() == ESymbolTypeAncientArk.ST_WILD)
				{
					scatterOnReel = true;
					break;
				}
			}

			AudioClip clip = ReelStop;
			bool isRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
			// Reels still to stop after this one in spin order, for example reel 1 of 5 read left
			// to right leaves 3.
			int reelsLeft = isRightToLeft ? _ReelIndex : reelCount - 1 - _ReelIndex;
			// The scatter clip plays only while three scatters are still reachable, and it is
			// chosen by the running count, for example the first scatter plays Scatters[0].
			if (scatterOnReel && m_ScatterCount + reelsLeft >= 3)
			{
				clip = Scatters [m_ScatterCount - 1];
			}

			m_Audio.PlayOneShot (clip);
			
			// After the second scatter, each remaining reel spins longer, by ScatterSpinTime plus
			// a half step per reel: 1.5, 2.25 and 3.0 seconds with the default. This happens once
			// per spin.
			if (m_CanContinueSpin && m_ScatterCount >= 2 && reelsLeft > 0)
			{
				// The bonus spin sound starts after the stop or scatter clip finishes.
				StartCoroutine (DelayAction (clip.length, () => { m_Audio.Stop (); m_Audio.PlayOneShot (ReelSpinBonus); }));
				float deltaTime = ScatterSpinTime;
				for (int i = 1; i <= reelsLeft; ++i)
				{
					m_Reels [isRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin (deltaTime, ScatterSpinSpeed);
					deltaTime += ScatterSpinTime / 2.0f;
				}
				m_CanContinueSpin = false;
			}
		}
	}

	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolAncientArk _Symbol)
	{
		m_SpinedSymbolsCount--;
		// The last stop waits for the ReelStop clip before scoring and hides the stop button.
		if(m_SpinedSymbolsCount <= 0)
		{
			m_Audio.Stop();
			StartCoroutine (DelayAction (ReelStop.length, () => 
			{ 
				CheckPayLines(); 
				StopSpinButton.gameObject.SetActive(false);
				m_CanShowStopSpinButton = false;
			}));
		}
	}

	/// <summary>
	/// Called when the bonus panel hides. A finished bonus arms the ad flag, clears the icon type
	/// and starts the take/risk prompt. A first entry spins at once. A retrigger during the bonus
	/// plays the bonus icon animation first and spins when it ends.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool lastBonusState = _IsBonusGameActive;
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();
		
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex      = 0;
		HideAllWonEffects();
		
		m_IsAutoSpin         = false;

		if (_IsBonusGameFinished)
		{
			m_WasBonusGamePlaing = true;

			SetBonusIconType(ESymbolTypeAncientArk.ST_INVALID);
			PlayWaitingTakeWon ();
		}
		else if(!lastBonusState)
		{
			StartSpin();
		}
		else
		{
			float animatorTime = CheckBonusGameIcon();
			StartCoroutine(DelayAction(animatorTime, () => { StartSpin(); }));
		}
	}

	public void OnRiskGameCardSelected()
	{
		RiskButton.interactable = false;
	}

	/// <summary>
	/// A loss zeroes the win and swaps the risk button for the close button. A win doubles it, for
	/// example 30 becomes 60, and a dead heat keeps it; both of the latter restart the waiting
	/// prompt.
	/// </summary>
	public void OnRiskGameFinished(ERiskResult _Result)
	{
		RiskButton.interactable = true;
		if (_Result == ERiskResult.RR_Lost)
		{
			RiskButton.gameObject.SetActive(false);
			CloseRiskButton.gameObject.SetActive(true);
			m_WinSum = 0;
			WinText.text = m_WinSum.ToString();
			SetTournamentsWin((int) m_WinSum);
			
			m_Audio.PlayOneShot(RiskLost);
		}
		else
		{
			PlayWaitingTakeWon ();
			if (_Result != ERiskResult.RR_DeadHeat)
			{
				m_WinSum *= 2;
				WinText.text = m_WinSum.ToString();
				SetTournamentsWin((int) m_WinSum);
				
				m_Audio.PlayOneShot(RiskWon);
			}
		}
	}

	public void OnRiskGameHided()
	{
		CheckCredits();
		CheckTournamentsGame();
	}

	public override void ExitToLobby()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => { 
			if (m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown(); 
			}
			SceneManager.LoadScene("Lobby");
		}));
	}
	
	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => { 
			if (m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown(); 
			}
			// Records the scene to return to before loading the free credits scene.
			UserManager.Instance.SetPreviorsScene("Slot1");
			SceneManager.LoadScene("FreeCredits");
		}));
	}
	
	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => { 
			if (m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown(); 
			}
			SceneManager.LoadScene("TournamentsMenu");
		}));
	}

	/// <summary>
	/// Range and debounce checks happen in SetActivePayLinesCount and SetBetLineIndex.
	/// </summary>
	public void IncActivePayLines()
	{
		SetActivePayLinesCount(m_ActivePayLinesCount + 1);
	}

	public void DecActivePayLines()
	{
		SetActivePayLinesCount(m_ActivePayLinesCount - 1);
	}

	public void IncBetLine()
	{
		SetBetLineIndex(m_BetLineIndex + 1);
	}

	public void DecBetLine()
	{
		SetBetLineIndex(m_BetLineIndex - 1);
	}

	/// <summary>
	/// Debug path: it opens the bonus panel with 3 spins, like a scatter win, without saving.
	/// </summary>
	public void OnCheatBonusButtonClick()
	{
		m_BonusSpinCount = 3;
		m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

		if (m_IsTournamentActive && !m_IsBonusGameActive)
		{
			m_TournamentGame.SetUIVisible(false, true);
		}
		m_IsBonusGameActive = true;
	}

	public void OnCheatSwitchEffectButtonClick()
	{
		DebugPanel.SetActive(!DebugPanel.activeSelf);
	}

	public void OnInfoButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex      = 0;
			HideAllWonEffects();

			m_MenuInfo.ShowInfoMenu();
			TryUpdateMenuInfo();
			
			m_ButtonsAudio.PlayOneShot(InfoClose);
		}
	}

	public void OnAutoButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			m_IsAutoSpin = true;
			AutoButton.gameObject.SetActive (false);
			StopAutoButton.gameObject.SetActive (true);
			
			SpinButton.interactable = false;
			StopSpinButton.gameObject.SetActive(false);
			m_CanShowStopSpinButton = false;
			
			m_ButtonsAudio.PlayOneShot(AutoStart);
		}
	}

	public void OnStopAutoButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			m_IsAutoSpin = false;

			// While a win is showing, stopping auto play takes the win and offers risk. The
			// debounce is forced to ready because this handler's own IsButtonClickEnabled call has
			// just reset it, and OnTakeButtonClick checks it again.
			if (m_IsWonEffectEnabled)
			{
				AutoButton.gameObject.SetActive(false);
				m_ButtonDisabledTimeout = ButtonDisabledTime;
				OnTakeButtonClick();
				RiskButton.gameObject.SetActive(true);
				SpinButton.interactable = true;
			}
			else
			{
				AutoButton.gameObject.SetActive (true);
			}

			StopAutoButton.gameObject.SetActive (false);
			
			m_ButtonsAudio.PlayOneShot(AutoStop);
		}
	}

	public void OnTakeButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			// An open risk game is closed before its win is taken.
			if (m_IsRiskGameActive)
			{
				OnCloseRiskButtonClick();
			}

			StopWaitingEfect();

			RiskButton.gameObject.SetActive(false);
			TakeWin();
			TryShowVideoAds();
		}
	}

	/// <summary>
	/// Not debounced; it hides the win effects and opens the risk panel.
	/// </summary>
	public void OnRiskButtonClick()
	{
		m_IsRiskGameActive = true;

		StopWaitingEfect();

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex		 = 0;
		HideAllWonEffects();
		
		RiskButton.interactable = false;
		m_RiskGame.ShowPanel();
	}

	public void OnCloseRiskButtonClick()
	{
		m_ButtonsAudio.PlayOneShot(InfoClose);
		m_IsRiskGameActive = false;
		m_RiskGame.HidePanel();
		RiskButton.gameObject.SetActive(false);
		RiskButton.interactable = true;
		CloseRiskButton.gameObject.SetActive(false);
		TryShowVideoAds();
	}

	/// <summary>
	/// Adds the win to credits. Sound, display, score and save follow only for a positive win, and
	/// the credit and tournament checks always run.
	/// </summary>
	void TakeWin()
	{
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex      = 0;
		HideAllWonEffects();

		m_Credits = m_Credits + m_WinSum;
		if (m_WinSum > 0)
		{
			m_Audio.PlayOneShot(TakeWon);
			CreditsText.text = m_Credits.ToString();
			AddTournamentsScore((int) m_WinSum);

			m_WinSum = 0;
			WinText.text = m_WinSum.ToString();
			SetTournamentsWin((int) m_WinSum);
			SavePlayerStates();
		}

		CheckCredits();
		CheckTournamentsGame();
	}

	bool CheckCredits()
	{
		// Tournaments have their own end condition, checked by CheckTournamentsGame.
		if (m_IsTournamentActive)
		{
			return true;
		}

		// Credits plus the unclaimed win. The bet index is lowered first to the highest one that
		// fits the current line count, or to the lowest if none fits. Then lines are lowered to
		// the most that fit the chosen bet. For example, bets {1, 2, 5} at index 2 with 9 lines
		// and 20 available: 45 is too much, 18 fits, so the bet becomes 2 and the lines stay 9.
		bool validBet = false;
		int currentCredits = m_Credits + m_WinSum;

		// BET LINE
		for (int i = m_BetLineIndex; i >= 0; --i)
		{
			if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= currentCredits)
			{
				m_BetLineIndex = i;
				break;
			}
		}

		// PAY LINE
		for (int i = m_ActivePayLinesCount; i >= 1; --i)
		{
			if (GetBet() * i  <= currentCredits)
			{
				m_ActivePayLinesCount = i;
				validBet = true;
				break;
			}
		}

		UpdateBetLineControls();
		if (!validBet)
		{
			GameOver();
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Disables every play control; tournaments show their final score instead of the normal game
	/// over menu.
	/// </summary>
	public void GameOver()
	{
		InfoButton.interactable = false;

		AutoButton.gameObject.SetActive(false);
		AutoButton.interactable     = false;
		StopAutoButton.gameObject.SetActive(false);
		RiskButton.interactable     = false;

		DecBetLineButton.interactable = false;
		IncBetLineButton.interactable = false;
		DecLinesButton.interactable   = false;
		IncLinesButton.interactable   = false;
		SpinButton.interactable       = false;
		StopSpinButton.interactable   = false;

		m_ButtonsAudio.PlayOneShot(InfoClose);

		if (!m_IsTournamentActive)
		{
			m_MenuInfo.ShowGameOverMenu();
		}
		else
		{
			m_TournamentGame.GameOver();
			m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
		}
	}

	void SetActivePayLinesCount(int _Count)
	{
		// Accepts 1..number of pay lines, subject to the click debounce. Old lines are hidden
		// before the new count is shown.
		if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
		{
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex      = 0;
			HideAllWonEffects();

			for (int i = 0; i < m_ActivePayLinesCount; ++i)
			{
				m_PayLines[i].HideLine();
			}
			
			m_ActivePayLinesCount = _Count;

			for (int i = 0; i < m_ActivePayLinesCount; ++i)
			{
				m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
			}

			UpdateBetLineControls();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(Lines);

			SavePlayerStates();
		}
	}

	void SetBetLineIndex(int _Index)
	{
		if (IsButtonClickEnabled() && _Index >= 0 && _Index < BetLineConfig.Length)
		{
			m_BetLineIndex = _Index;
			
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex      = 0;
			HideAllWonEffects();
			
			UpdateBetLineControls();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(Bet);

			SavePlayerStates();
		}
	}

	void UpdateBetLineControls()
	{
		BetText.text     = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text   = m_ActivePayLinesCount.ToString();
		BetLineText.text = GetBet().ToString();

		 
		// An increase button is enabled only if the next step is affordable from credits,
		// excluding any unclaimed win.
		bool pLinesCond  = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
		bool betLineCond = m_BetLineIndex < BetLineConfig.Length - 1  && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;
	
		// Bet and line changes are blocked while spinning, auto spinning, in the bonus or risk
		// game, during win effects, or while a win is unclaimed.
		bool cond = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive
					&& m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

		IncLinesButton.interactable  = cond && pLinesCond;
		IncBetLineButton.interactable = cond  && betLineCond;
		DecLinesButton.interactable   = cond && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = cond && m_BetLineIndex > 0;


		// Lines beyond the active count are always hidden.
		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
		{
			m_PayLines[i].HideLine();
		}
	}

	void SetBaseGameControlsVisible(bool _IsVisible)
	{
		BaseUIPanelImage.gameObject.SetActive(_IsVisible);

		LinesText.gameObject.SetActive(_IsVisible);
		BetText.gameObject.SetActive(_IsVisible);
		BetLineText.gameObject.SetActive(_IsVisible);
		CreditsText.gameObject.SetActive(_IsVisible);
		WinText.gameObject.SetActive(_IsVisible);

		DecBetLineButton.gameObject.SetActive(_IsVisible);
		IncBetLineButton.gameObject.SetActive(_IsVisible);
		DecLinesButton.gameObject.SetActive(_IsVisible);
		IncLinesButton.gameObject.SetActive(_IsVisible);
		
		if (!_IsVisible)
		{
			for (int i = 0; i < m_PayLines.Length; i++)
			{
				m_PayLines[i].HideLine();
			}
		}
	}

	void TryUpdateMenuInfo()
	{
		if (m_MenuInfo.isActiveAndEnabled)
		{
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
		}
	}

	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		// Integer division centres the grid: with 5 reels and 3 rows, coordinate (0, 0) maps to
		// (-2 x 1.42, -1 x 1.28) = (-2.84, -1.28).
		return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
	}

	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float posYIncrement = CellSize.y / LabelOnSymbol;
		// Successive calls for a row give k = 0, 1, 2, 3, 4. Odd k becomes -k-1, and integer
		// halving yields steps of 0, -1, +1, -2, +2 times the increment.
		int k = m_LeftLabelPositionYOffsets[_SymbolIndex]++;

		if (k % 2 != 0)
		{
			k = -k - 1;
		}

		return k / 2 * posYIncrement;
	}

	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float posYIncrement = CellSize.y / LabelOnSymbol;
		// Same fan-out sequence as the left labels, with a separate counter per row.
		int k = m_RightLabelPositionYOffsets[_SymbolIndex]++;

		if (k % 2 != 0)
		{
			k = k * -1 - 1;
		}

		return k / 2 * posYIncrement;
	}

	void CheckPayLines()
	{
		m_WonLines.Clear();

		m_WonLinesIndex      = 0;
		m_IsWonEffectEnabled = false;

		// Only the first m_ActivePayLinesCount configured lines are scored.
		for (int i = 0; i < m_ActivePayLinesCount; ++i)
		{
			List<int> indexes = new List<int>();
			List<CSymbolAncientArk> symbols = new List<CSymbolAncientArk>();

			List<int> indexes_wild = new List<int>();
			List<CSymbolAncientArk> symbols_wild = new List<CSymbolAncientArk>();

			Vector2[] cells = PayLinesConfig.GetLineCells(i);

			int firstStepIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? cells.Length - 1 : 0;
			CSymbolAncientArk firstSymbol = m_Symbols[(int)cells[firstStepIndex].x, (int)cells[firstStepIndex].y];
			ESymbolTypeAncientArk firstIconType = firstSymbol.GetSymbolType();
			// A line that starts with a wild has no fixed symbol type until its first non-wild
			// symbol.
			ESymbolTypeAncientArk iconType = firstIconType == ESymbolTypeAncientArk.ST_WILD ? ESymbolTypeAncientArk.ST_INVALID : firstIconType;

			indexes.Add(firstStepIndex);
			symbols.Add(firstSymbol);
			if (firstIconType == ESymbolTypeAncientArk.ST_WILD)
			{
				indexes_wild.Add(firstStepIndex);
				symbols_wild.Add(firstSymbol);
			}

			// The run continues while cells match the fixed type or are wild. The first other type
			// ends it, and firstSymbol follows the last non-wild symbol, which supplies the
			// minimum length and cost.
			for (int j = 1; j < cells.Length; ++j)
			{
				int stepIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? firstStepIndex - j : j;

				CSymbolAncientArk symbol = m_Symbols[(int)cells[stepIndex].x, (int)cells[stepIndex].y];
				ESymbolTypeAncientArk currentIconType = symbol.GetSymbolType();
				if (iconType != ESymbolTypeAncientArk.ST_INVALID && iconType != currentIconType && currentIconType != ESymbolTypeAncientArk.ST_WILD)
				{
					break;
				}
				else
				{
					if (currentIconType != ESymbolTypeAncientArk.ST_WILD)
					{
						iconType = currentIconType;
						firstSymbol = symbol;
					}

					indexes.Add(stepIndex);
					symbols.Add(symbol);

					// The wild run grows only while every step so far has been wild; any non-wild
					// clears it for good, so it is non-empty only when every cell of the line is
					// wild.
					if (indexes_wild.Count == j && currentIconType == ESymbolTypeAncientArk.ST_WILD)
					{
						indexes_wild.Add(stepIndex);
						symbols_wild.Add(symbol);
					}
					else
					{
						indexes_wild.Clear();
						symbols_wild.Clear();
					}
					// firstIconType now holds the previous step's type.
					firstIconType = currentIconType;
				}
			}
			
			int foundIconCount   = indexes.Count;
			int minIconCount     = firstSymbol.GetMinSize();
			int foundIconCount_wild = indexes_wild.Count;
			// With no wild run, the minimum becomes the reel count and a count of 0 cannot reach
			// it.
			int minIconCount_wild = GetReelsCount();
			if (foundIconCount_wild != 0)
			{
				 minIconCount_wild = symbols_wild[0].GetMinSize();
			}


			if (foundIconCount >= minIconCount || foundIconCount_wild >= minIconCount_wild)
			{
				// Base pay is the run cost times the bet per line; all-wild pay is also multiplied
				// by the active lines. For example cost 10, bet 2, 9 lines gives 20 or 180.
				int baseIconSum = firstSymbol.GetCost(foundIconCount) * GetBet();
				int wildIconSum = 0;
				if (foundIconCount_wild != 0)
				{
					wildIconSum = symbols_wild[0].GetCost(foundIconCount_wild) * GetBet() * m_ActivePayLinesCount;
				}

				// The larger payout wins, and ties go to the wild branch.
				if (baseIconSum > wildIconSum)
				{
					float effectTime = WonEffectTime;
					EWonType wonType = EWonType.WT_BASE;
					AudioClip audioClip = IconsWonShort[(int) iconType];
					// Runs of ExtraWonEffectIconCount or more get the longer effect and the long
					// clip.
					if (foundIconCount >= ExtraWonEffectIconCount)
					{
						effectTime = ExtraWonEffectTime;
						wonType = EWonType.WT_EXTRA;
						audioClip = IconsWonLong[(int) iconType];
					}

					// Greys the grid only before the first won line is recorded.
					SetGreyscaleIconMode();

					foreach (CSymbolAncientArk item in symbols)
					{
						item.ShowWonEffect(wonType);
					}
					
					m_WonLines.Add(new CWonLineAncientArk(baseIconSum, m_PayLines[i], indexes, symbols, effectTime, wonType, m_Audio, audioClip));
					m_WinSum += baseIconSum;
				}
				else
				{
					SetGreyscaleIconMode();

					foreach (CSymbolAncientArk item in symbols)
					{
						item.ShowWonEffect(EWonType.WT_BASE);
					}

					m_WonLines.Add(new CWonLineAncientArk(wildIconSum, m_PayLines[i], indexes_wild, symbols_wild, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
					m_WinSum += wildIconSum;
				}
			}
		}

		// Scatters are counted across the whole grid, independent of pay lines; currentSymbolIndex
		// ends equal to their count.
		List<Vector2> ScatterCells = new List<Vector2>();
		List<int> ScatterIndexes = new List<int>();
		List<CSymbolAncientArk> ScatterSymbols = new List<CSymbolAncientArk>();
		int currentSymbolIndex = 0;
		for (int x = 0; x < ReelsCount; x++) 
		{
			for (int y = 0; y < SymbolsCount; y++)
			{
				CSymbolAncientArk symbol = m_Symbols[x, y];
				if (symbol.GetSymbolType () == ESymbolTypeAncientArk.ST_WILD)
				{
					ScatterCells.Add (new Vector2 (x, y));
					ScatterSymbols.Add (symbol);
					ScatterIndexes.Add (currentSymbolIndex++);
				}
			}
		}

		// Scatter pay is the cost for the count times bet times active lines. Risk is disabled
		// because this win leads into the bonus game.
		if (ScatterSymbols.Count > 0 && ScatterSymbols[0].GetMinSize () <= currentSymbolIndex) 
		{
			SetGreyscaleIconMode ();
			CPayLine payLine = CreateScatterLine (ScatterCells);
			int scatterPayLines = ScatterSymbols [0].GetCost (currentSymbolIndex) * GetBet () * m_ActivePayLinesCount;
			m_WonLines.Add(new CWonLineAncientArk(scatterPayLines, payLine, ScatterIndexes, ScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
			m_WinSum += scatterPayLines;
			RiskButton.interactable = false;
		}

		WinText.text = m_WinSum.ToString ();
		SetTournamentsWin((int)m_WinSum);

		SavePlayerStates();

		// Outside tournaments CheckCredits may end the game, and then nothing further happens.
		bool isValid = m_IsTournamentActive || CheckCredits();

		if (!isValid)
		{
			return;
		}
		
		if (m_IsBonusGameActive)
		{
			m_BonusGame.SetWinText(m_WinSum);
		}

		// With no win, CheckTournamentsGame has already ended a finished tournament.
		if (m_WonLines.Count == 0 && !CheckTournamentsGame())
		{
			return;
		}
		
		if (!m_IsAutoSpin)
		{
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive(false);
		}

		if (m_WonLines.Count > 0)
		{
			if (!m_IsAutoSpin)
			{
				// Manual play runs the take handler, subject to its debounce, before offering risk
				// and starting the effect cycle.
				OnTakeButtonClick();
				RiskButton.gameObject.SetActive(true);
			}

			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();
		}
		else if(m_IsBonusGameActive)
		{
			float animatorTime = CheckBonusGameIcon();
			StartCoroutine(DelayAction(animatorTime, () => { OnBonusEffectFinished(); }));
		}
		else if (m_IsAutoSpin)
		{
			// A losing auto spin still goes through TakeWin for the credit checks before the next
			// timed spin.
			TakeWin();
			StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
		}
	}

	void SetGreyscaleIconMode()
	{
		// Acts only in grayscale mode and only before any won line is recorded, so the grid greys
		// once per scoring.
		if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
		{
			return;
		}
		
		CSymbolAncientArk[,] icons = m_Symbols;
		int reelCount = icons.GetLength(0);
		int symbolCount = icons.GetLength(1);
		for(int i = 0; i < reelCount; i++)
		{
			for(int j = 0; j < symbolCount; j++)
			{
				CSymbolAncientArk icon = icons[i, j];
				if (icon != null)
				{
					icon.SetGrayScaleMode();
				}
			}
		}
	}
	
	void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled = true;
		m_WonEffectTime  	 = 0.0f;
		m_WonLinesIndex      = 0;

		// Bonus music pauses during win effects and resumes in HideWonEffect.
		if(m_IsBonusGameActive)
		{
			m_BonusBackAudio.Pause();
		}

		ShowWonEffect ();
	}
	
	void HideAllWonEffects()
	{
		// Stops any win or scatter sound, then resets all lines and symbols. Null cells are
		// skipped because m_Symbols is empty until symbols land.
		if(m_Audio.isPlaying)
		{
			m_Audio.Stop();
		}
		foreach(CPayLine payLine in m_PayLines)
		{
			payLine.HideOutLines();
			payLine.SetLabelBaseColor();
		}

		CSymbolAncientArk[,] icons = m_Symbols;
		int reelCount = icons.GetLength(0);
		int symbolCount = icons.GetLength(1);
		for(int i = 0; i < reelCount; i++)
		{
			for(int j = 0; j < symbolCount; j++)
			{
				CSymbolAncientArk icon = icons[i, j];
				if (icon != null)
				{
					icon.SetBaseColor();
					icon.HideWonEffect();
				}
			}
		}
	}

	void ShowWonEffect()
	{
		SetDarkColor();

		CWonLineAncientArk wonLine = m_WonLines[m_WonLinesIndex];
		// The first pass uses the line's own time, for example 4 seconds for an extra win; later
		// passes use 1 second each. m_WonLines must be non-empty.
		m_EffectTimeout = m_IsWonEffectShowFirstTime ? wonLine.GetShowTime () : WonEffectShowSecondTime;

		// Before a scatter effect, per-symbol effects from earlier lines are cleared.
		if (wonLine.IsScatter())
		{
			CSymbolAncientArk[,] icons = m_Symbols;
			int reelCount = icons.GetLength(0);
			int symbolCount = icons.GetLength(1);
			for(int i = 0; i < reelCount; i++)
			{
				for(int j = 0; j < symbolCount; j++)
				{
					icons[i, j].HideWonEffect();
				}
			}
		}

		wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

	void HideWonEffect()
	{
	    m_WonEffectTime = 0.0f;
		
		// The scatter line is appended last in CheckPayLines, so after the final line this flag
		// tells whether the spin won a scatter.
		bool isScatter = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);
		
		++m_WonLinesIndex;
		if(m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect();
		}
		else
		{
			m_IsWonEffectEnabled = false;
			bool isFirstShow = m_IsWonEffectShowFirstTime;
			m_IsWonEffectShowFirstTime = false;
			m_WonLinesIndex = 0;

			foreach(CPayLine payLine in m_PayLines)
			{
				payLine.HideOutLines();
				payLine.SetLabelBaseColor();
			}

			if(m_IsBonusGameActive)
			{
				m_BonusBackAudio.Play();
			}

			// After the last line, the next step is chosen in order: a scatter grants bonus spins,
			// a bonus spin plays the icon animation, auto play takes the win and spins, and manual
			// play loops the effects, starting the take/risk prompt after the first pass only.
			if(isScatter)
			{
				SetDarkColor();

				if (!m_IsBonusGameActive)
				{
					// Entry sets the spins to BonusSpinCount; a retrigger adds to what is left,
					// for example 3 becomes 13.
					m_BonusSpinCount = BonusSpinCount;
				}
				else
				{
					m_BonusSpinCount += BonusSpinCount;
				}

				m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

				if (m_IsTournamentActive && !m_IsBonusGameActive)
				{
					m_TournamentGame.SetUIVisible(false, true);
				}
				
				// Set after ShowPanel so the panel receives the prior state, which
				// OnHidedBonusPanel later reports back.
				m_IsBonusGameActive = true;

				SavePlayerStates();
			}
			else if(m_IsBonusGameActive)
			{
				float animatorTime = CheckBonusGameIcon();
				StartCoroutine(DelayAction(animatorTime, () => { OnBonusEffectFinished(); }));
			}
			else if (m_IsAutoSpin)
			{
				TakeWin();
				if (CheckTournamentsGame())
				{
					StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
				}
			}
			else
			{
				ShowAllWonEffects();
				if (isFirstShow)
				{
					PlayWaitingTakeWon();
				}
			}
		}
	}

	void SetDarkColor()
	{
		// Icons darken only in dark-color mode; pay line labels always darken.
		if (m_CheatEffectType == EEffectType.ET_DarkColor)
		{
			CSymbolAncientArk[,] icons = m_Symbols;
			int reelCount = icons.GetLength(0);
			int symbolCount = icons.GetLength(1);

			for(int i = 0; i < reelCount; i++)
			{
				for(int j = 0; j < symbolCount; j++)
				{
					icons[i, j].SetDarkColor();
				}
			}
		}

		foreach(CPayLine payLine in m_PayLines)
		{
			payLine.SetLabelDarkColor();
		}
	}

	void FinishBonusGame()
	{
		// Shows the panel in its finished state; its hide callback then sets the ad flag and
		// starts the take/risk prompt.
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		m_BonusSpinCount = 0;

		OnTakeButtonClick();
		RiskButton.gameObject.SetActive(true);

		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs the callback after the delay. Unity stops it if this object is destroyed or deactivated
	/// first.
	/// </summary>
	System.Collections.IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		        yield return new    WaitForSeconds(_DeltaTime);
		_Callback();
	}

	/// <summary>
	/// Returns the seconds the scheduled animation takes, or 0 when too few reels show the bonus
	/// icon. Callers delay the next spin by this value.
	/// </summary>
	float CheckBonusGameIcon()
	{
		// Clears effects before the bonus icon sequence is scheduled.
		HideAllWonEffects();

        List<Vector2> PositionList = new List<Vector2>();
        List<int> IndexList = new List<int>();
        List<CSymbolAncientArk> IconsList = new List<CSymbolAncientArk>();

        for (int x = 0; x < ReelsCount; x++)
        {
            for (int y = 0; y < SymbolsCount; y++)
            {
                CSymbolAncientArk symbol = m_Symbols[x, y];
                if (symbol.GetSymbolType() == GetBonusIconType())
                {
                    IconsList.Add(symbol);
                    // PositionList and IndexList hold one entry per reel that shows the icon.
                    if (!IndexList.Contains(x))
                    {
                        PositionList.Add(new Vector2(x, y));
                        IndexList.Add(x);
                    }
                }
            }
        }

        int countIcons = PositionList.Count;
        // The threshold counts distinct reels that show the icon, using the minimum length of the
        // first matching symbol.
        if (countIcons == 0 || countIcons < IconsList[0].GetMinSize())
        {
            return 0;
        }

		CSymbolAncientArk[,] icons = m_Symbols;
		int reelCount = icons.GetLength(0);
		int symbolCount = icons.GetLength(1);
        for (int x = 0; x < reelCount; x++)
        {
            for (int y = 0; y < symbolCount; y++)
            {
                icons[x, y].HideWonEffect();
            }
        }

        if (m_CheatEffectType == EEffectType.ET_Grayscale)
		{
			foreach(CSymbolAncientArk icon in IconsList)
			{
				icon.SetDefaultMode();
			}
		}

        // The bonus icon's animator is copied onto the cells that get converted.
        RuntimeAnimatorController bonusAnimatorController = IconsList[0].GetAnimatorController();

		float deltaTime = 0;
        // Set Grayscale for base icons
        for (int x = 0; x < ReelsCount; x++)
        {
            for (int y = 0; y < SymbolsCount; y++)
            {
                CSymbolAncientArk Icon = m_Symbols[x, y];
                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    // All other icons are scheduled to grey immediately, since the delay is still
                    // zero here.
                    StartCoroutine(DelayAction(deltaTime, () => { Icon.SetGrayScaleMode(); }));
                }

            }
        }

       // on set icon in cell
        foreach (Vector2 PosValue in PositionList)
        {
            // On each reel with the icon, every other cell converts from the highest row down,
            // each one BonusSetingIconTimeout after the last, for example +0.25 and +0.5 seconds
            // for two cells.
            for (int y = SymbolsCount - 1; y >= 0; --y)
            {
                CSymbolAncientArk Icon = m_Symbols[(int)PosValue.x, y];
                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    deltaTime += BonusSetingIconTimeout;
                    StartCoroutine(DelayAction(deltaTime, () => { Icon.SetDefaultMode(); }));
                    StartCoroutine(DelayAction(deltaTime, () => { Icon.SetBonusAnimatorController(bonusAnimatorController); }));
                    StartCoroutine(DelayAction(deltaTime, () => { m_Audio.PlayOneShot(IconsSetBonus); }));
                }
            }

        }

		// winline
		List<CWonLineAncientArk> bonusLines = new List<CWonLineAncientArk>();
		// Pay per line is the cost for the reel count times the bet, and it is added once per
		// active line: cost 5, bet 2, 9 lines adds 10 nine times.
		int BonusIconSum = IconsList[0].GetCost(countIcons) * GetBet();

		List<CSymbolAncientArk> SpecialSymbols = new List<CSymbolAncientArk>();
		int activeLines = (int) m_ActivePayLinesCount;
		for (int i = 0; i < activeLines; ++i)
		{
			Vector2[] cells = PayLinesConfig.GetLineCells(i);

			List<CSymbolAncientArk> symbols = new List<CSymbolAncientArk>();
			// Collects, for each bonus reel, the cell this pay line crosses on that reel.
			for (int j = 0; j < PositionList.Count; ++j)
			{
				for (int v = 0; v < cells.Length; ++v)
				{
					if (PositionList[j].x == cells[v].x)
					{
						CSymbolAncientArk symbol = m_Symbols[(int)cells[v].x, (int)cells[v].y];
						symbols.Add(symbol);
						SpecialSymbols.Add(symbol);
					}
				}
			}

			// Effect time 0, because this method schedules showing and hiding itself.
			bonusLines.Add(new CWonLineAncientArk(BonusIconSum, m_PayLines[i], IndexList, symbols, 0, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
		}

		// effect for special symbols
		for (int i = 0; i < SpecialSymbols.Count; ++i)
		{
			CSymbolAncientArk SpecialIcon = SpecialSymbols[i];
			StartCoroutine(DelayAction(deltaTime + BonusPlayEffectTimeout, () => { SpecialIcon.ShowWonEffect(EWonType.WT_BONUS); }));
		}

		// show effect
		for (int i = 0; i < bonusLines.Count; ++i)
		{
			var Line = bonusLines[i];
			// Lines play one after another, each adding its pay to the win when shown and hiding
			// one step later.
			deltaTime += BonusPlayEffectTimeout;
			StartCoroutine(DelayAction(deltaTime, () => { SetDarkColor(); }));
			StartCoroutine(DelayAction(deltaTime, () => { Line.ShowWonEffect(false); m_WinSum += BonusIconSum; WinText.text = m_WinSum.ToString (); SetTournamentsWin((int)m_WinSum); m_BonusGame.SetWinText(m_WinSum); }));
			StartCoroutine(DelayAction(deltaTime + BonusPlayEffectTimeout, () => { Line.HideWonEffect(false); }));
		}

		// Total length: for example 4 conversions at 0.25 seconds, 9 lines at 0.3 seconds and a
		// final 0.3 give 4.0 seconds.
		deltaTime += BonusPlayEffectTimeout;
		StartCoroutine(DelayAction(deltaTime, () => { HideAllWonEffects(); }));

		SavePlayerStates();

        return deltaTime;
    }

    void OnBonusEffectFinished()
	{
		// The bonus ends once its spins are used up; otherwise the next free spin starts.
		if(m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
		}
		else
		{
			StartSpin();
		}
	}

	void PlayWaitingTakeWon()
	{
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}

	bool m_IsWaitingEnabled = false;
	Coroutine m_WaitingEffect;
	/// <summary>
	/// While the flag is set, it schedules four alternating sprite changes at 0, 0.5, 1.0 and 1.5
	/// seconds and restarts itself every PlayWaitingEffectTime seconds.
	/// </summary>
	void PlayWaitingEffect()
	{
		if (m_IsWaitingEnabled)
		{
			float deltaTime = 0;
			int count = 4;
			for (int i = 0; i < count; i++)
			{
				deltaTime = PlayWaitingEffectTime / (float)count * i;
				bool IsTakeEnabled = i % 2 == 0;
				StartCoroutine(DelayAction(deltaTime, () => { SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled); }));
			}

			m_Audio.PlayOneShot(WaitingTakeWon);

			// Only the restart coroutine is stored. Pending sprite changes become no-ops through
			// the flag check in SetTakeRiskButtonSprite.
			m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => { PlayWaitingEffect(); }));
		}
	}
	void StopWaitingEfect()
	{
		// The sprite is reset before the flag is cleared, because SetTakeRiskButtonSprite ignores
		// calls once the flag is false.
		SetTakeRiskButtonSprite(true, true);
		if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
		m_IsWaitingEnabled = false;
	}
	void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		if (m_IsWaitingEnabled)
		{
			RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
		}
	}

	public override void SavePlayerStates()
	{
		if (!m_IsTournamentActive)
		{
			ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
			ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
			ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);
			ObscuredPrefs.Save();
			UserManager.Instance.SetLinesCount(this.m_ActivePayLinesCount);
			UserManager.Instance.SetBetIndex(this.m_BetLineIndex);
			UserManager.Instance.SetWinSum(m_WinSum);
			UserManager.Instance.SaveUserStates(this.m_Credits);
		}
		else
		{
			// During a tournament the state goes to the tournament component instead of
			// ObscuredPrefs and UserManager.
			m_TournamentGame.SavePlayerStates((int)m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
		}
	}

	private void LoadPlayerStates()
	{
		Debug.Log("m_ActivePayLinesCount=" + m_ActivePayLinesCount);
		// The tournament flag is read first and selects the source for every other value.
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
		
		if (!m_IsTournamentActive)
		{
			m_Credits                = ObscuredPrefs.HasKey("Credits")            ? ObscuredPrefs.GetInt("Credits")       : DefaultCredits;
			// The active line count is always set to 9 on load, whatever was saved.
			m_ActivePayLinesCount    = 9;
			m_BetLineIndex           = ObscuredPrefs.HasKey("BetIndex")           ? ObscuredPrefs.GetInt("BetIndex")      : DefaultBetIndex;
			m_WinSum                 = ObscuredPrefs.HasKey("WinSum")             ? ObscuredPrefs.GetInt("WinSum")        : 0;
			m_IsBonusGameActive      = ObscuredPrefs.HasKey("IsBonusGameActive")  ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
			m_BonusIconType          = ObscuredPrefs.HasKey("BonusIconType")      ? ObscuredPrefs.GetInt("BonusIconType")         : -1;
			m_BonusSpinCount         = ObscuredPrefs.HasKey("BonusSpinCount")     ? ObscuredPrefs.GetInt("BonusSpinCount")        : 0;
		}
		else
		{
			CCurrentTournamentData Data = UserManager.Instance.GetCurrentTournament();
			m_Credits                = DefaultCredits;
			m_ActivePayLinesCount    = 9;
			m_BetLineIndex           = 0;
			m_TournamentBet          = Data.m_Bet;
			m_WinSum                 = Data.m_WinSum;
			m_IsBonusGameActive      = Data.m_IsBonusGameActive;
			m_BonusIconType          = Data.m_BonusIconType;
			m_BonusSpinCount         = Data.m_BonusSpinCount;
		
			// Tournament id, score, spin count and remaining time are restored into the tournament
			// component.
			m_TournamentGame.LoadPlayerStates(Data.m_ID, Data.m_Score, Data.m_SpinCount, Data.m_TimeLeft);
		}
	}


	void TryShowVideoAds()
	{
		// Shows at most one video per finished bonus game, because the flag is cleared here.
		if (m_WasBonusGamePlaing)
		{
			m_WasBonusGamePlaing = false;
			if (m_AdsSystem != null)
			{
				m_AdsSystem.ShowVideo();
			}
		}
	}

	/// <summary>
	/// Accepts at most one click per ButtonDisabledTime and restarts the timer; for example the
	/// second of two clicks 0.1 seconds apart is ignored.
	/// </summary>
	bool IsButtonClickEnabled()
	{
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			return false;
		}
		else
		{
			m_ButtonDisabledTimeout = 0;
			return true;
		}
	}

	void SetTournamentsWin(int _Win)
	{
		if (m_IsTournamentActive)
		{
			m_TournamentGame.SetWin(_Win);
		}
	}
		
	void AddTournamentsScore(int _Score)
	{
		if (m_IsTournamentActive)
		{
			m_TournamentGame.AddScore(_Score);
		}
	}

	private bool CheckTournamentsGame()
	{
		// Ends a tournament that cannot continue, except during its bonus game, and stops auto
		// play. It returns false when the game ended.
		if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
		{
			m_IsAutoSpin = false;
			GameOver();
			return false;
		}
		return true;
	}
	
	public override void OnTournamentTimeFinushed()
	{
		// Acts only when the reels have stopped, no bonus is active and the won-line index is past
		// the list, as it is when the list is empty.
		if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
		{
			CheckTournamentsGame();
		}
	}
}
