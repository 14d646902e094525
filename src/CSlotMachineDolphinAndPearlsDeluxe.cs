/*
 * Drives a slot machine scene. It loads saved or tournament state, spins the base or bonus reel
 * set, and records each symbol as its reel reports it. Once every symbol has stopped it scores the
 * active pay lines and the scatters, then cycles the win animations before handing control to the
 * player, to auto-spin or to the bonus sequence. Reels call back into OnSymbolFinished and
 * OnSymbolStopped, and the bonus, risk, info and tournament objects call the public On… and Set…
 * methods, so most of the flow runs through callbacks and DelayAction coroutines. Credits, win
 * sum, bet index, line count and bonus state are shared fields: LoadPlayerStates restores them
 * before Init builds lines and reels, and SavePlayerStates writes them after most changes. Update
 * drives three timers: the click debounce, the delayed Stop button, and the per-line win-effect
 * timeout that steps through m_WonLines.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The required AudioSource on this object is fetched into m_Audio in Start and carries the reel,
/// win, risk and waiting sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineDolphinAndPearlsDeluxe : CSlotMachineBase
{
	/// <summary>
	/// Size of one grid cell in world units. CoordToPos scales cell coordinates by it, and the
	/// label offset methods divide its height.
	/// </summary>
	public static Vector2 CellSize = new Vector2(1.4f, 1.29f);
	/// <summary>
	/// Number of label steps per cell height. Each label step is CellSize.y / LabelOnSymbol, which
	/// is 1.29 / 5 = 0.258 units with the defaults.
	/// </summary>
	public static int LabelOnSymbol = 5;

	/// <summary>
	/// Sets which end of each pay line is read first, the order in which StartSpin staggers the
	/// reels, and which reels count as still to stop in OnSymbolFinished.
	/// </summary>
	public ECheckPayLinesType CheckType = ECheckPayLinesType.CPT_LeftToRight;
	public int DefaultCredits = 1000;
	public int DefaultBetIndex = 0;

	/// <summary>
	/// Inspector-assigned reel sets. InitReels copies the first ReelsCount of each into
	/// m_Reels_Base and m_Reels_Bonus, and SetCurrentReel points m_Reels at one of them.
	/// </summary>
	public CReelDolphinAndPearlsDeluxe[] BaseReel;
	public CReelDolphinAndPearlsDeluxe[] BonusReel;

	public CPayLine PayLineBase;
	public CPayLineConfig PayLinesConfig;

	public CMenuInfo m_MenuInfo;
	public Image BaseUIPanelImage;
	public Text LinesText;
	public Text CreditsText;
	public Text BetText;
	public Text BetLineText;
	public Text WinText;
	public Button InfoButton;
	public Button AutoButton;
	public Button StopAutoButton;
	public Button RiskButton;
	public Button CloseRiskButton;
	public Button DecBetLineButton;
	public Button IncBetLineButton;
	public Button DecLinesButton;
	public Button IncLinesButton;
	public Button TakeButton;
	public Button SpinButton;
	public Button StopSpinButton;
	public Sprite TakeButtonEnabledSprite;
	public Sprite TakeButtonDisabledSprite;
	public Sprite RiskButtonEnabledSprite;
	public Sprite RiskButtonDisabledSprite;
	
	public float SpinSpeed = 0.5f;
	public float SpinTime = 2;
	public float ScatterSpinSpeed = 0.7f;
	public float ScatterSpinTime = 1.5f;
	/// <summary>
	/// Bounds for Random.Range(int, int), whose upper bound is exclusive, so the defaults give
	/// offsets from -5 to 4. Start overwrites both with values from UserManager.
	/// </summary>
	public int RandMin = -5;
	public int RandMax = 5;
	/// <summary>
	/// Percent chance per reel in a bonus spin that its offset is left unadjusted. StartSpin rolls
	/// 0 to 99, so with 2 only rolls of 0 or 1 skip GetSpinOffsetWithoutScatter.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;
	public float ReelDelayTime = 0.4f;
	public float ShowStopSpinButtonTimeOut = 1.6f;
	/// <summary>
	/// Per-line bet values indexed by m_BetLineIndex. GetBetByIndex reads from here outside
	/// tournaments, and SetBetLineIndex keeps the index within this array.
	/// </summary>
	public int[] BetLineConfig;

	public CBonusGameDolphinAndPearlsDeluxe m_BonusGame;
	public CRiskGameDolphinAndPearlsDeluxe m_RiskGame;
	/// <summary>
	/// Free spins granted when a scatter line ends a win pass. HideWonEffect either sets
	/// m_BonusSpinCount to this value or adds it.
	/// </summary>
	public int BonusSpinCount = 10;
	public float BonusSetingIconTimeout = 0.25f;
	public float BonusPlayEffectTimeout = 0.3f;
	public float AutoSpinTimeout = 0.5f;
	public float ExitTimeout = 1;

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

	/////////////////// Sounds
	public List<AudioClip> Scatters;

	/// <summary>
	/// Win clips indexed by the winning symbol's type cast to int. CheckPayLines picks the list by
	/// run length: short for up to 2 symbols, middle for 3 or 4, long from 5.
	/// </summary>
	public List<AudioClip> IconsWonShort;
	public List<AudioClip> IconsWonMiddle;
	public List<AudioClip> IconsWonLong;

	public AudioClip IconsWonScatter;
	public AudioClip IconsWonScatterLong;

	public AudioClip RiskWon;
	public AudioClip RiskLost;

	public AudioClip WaitingTakeWon;

	public GameObject BonusBackgroundGroup;

	public CAdsSystem m_AdsSystem;

	public GameObject DebugPanel;

	/// <summary>
	/// m_Reels always refers to one of the other two arrays, so any code indexing it sees whichever
	/// set SetCurrentReel chose last.
	/// </summary>
	private CReelDolphinAndPearlsDeluxe[] m_Reels, m_Reels_Base, m_Reels_Bonus;
	private CPayLine[] m_PayLines;
	/// <summary>
	/// Visible grid indexed [reel, row]. OnSymbolFinished fills it as symbols land and
	/// CheckPayLines reads it. Cells stay null until a spin reports them, which is why
	/// HideAllWonEffects and SetGreyscaleIconMode check for null.
	/// </summary>
	private CSymbolDolphinAndPearlsDeluxe[,] m_Symbols;
	/// <summary>
	/// Balance and pending win are held as ObscuredInt from the anti-cheat library, and are
	/// converted to int where arithmetic, saving or display needs them.
	/// </summary>
	private ObscuredInt m_Credits = 0;
	private ObscuredInt m_WinSum = 0;
	/// <summary>
	/// Number of symbols still expected to call OnSymbolStopped in the current spin. StartSpin sums
	/// the reels' return values into it, and scoring begins when it reaches zero.
	/// UpdateBetLineControls treats a positive value as a spin in progress.
	/// </summary>
	private int m_SpinedSymbolsCount;
	/// <summary>
	/// Per-reel count of landed grid cells, reset by StartSpin. When a reel's count reaches
	/// SymbolsCount, OnSymbolFinished treats that reel as fully stopped.
	/// </summary>
	private int[] m_SpinedReels;
	private ObscuredInt m_BetLineIndex = 0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	/// <summary>
	/// Per-row counters of how many labels have asked for a vertical offset. Each request advances
	/// the counter, so labels sharing a row fan out instead of overlapping.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets, m_RightLabelPositionYOffsets;

	/// <summary>
	/// Won lines from the last check, shown one at a time; m_WonLinesIndex points at the line
	/// currently on screen.
	/// </summary>
	private List<CWonLineDolphinAndPearlsDeluxe> m_WonLines;
	private int m_WonLinesIndex;
	private bool m_IsWonEffectEnabled;
	/// <summary>
	/// Run-length thresholds for win effects: a run longer than 2 uses the middle clip, and a run
	/// of 5 or more uses the long clip with ExtraWonEffectTime and WT_EXTRA.
	/// </summary>
	private int ShortWonEffectIconCount = 2;
	private int ExtraWonEffectIconCount = 5;

	/// <summary>
	/// Seconds since the last accepted click. IsButtonClickEnabled refuses clicks until this
	/// reaches ButtonDisabledTime, and Update stops counting once it gets there.
	/// </summary>
	private float m_ButtonDisabledTimeout = 0;
	private float ButtonDisabledTime = 0.3f;
	/// <summary>
	/// On the first pass each won line shows for its own GetShowTime, and on later passes for
	/// WonEffectShowSecondTime. Update compares m_WonEffectTime against m_EffectTimeout.
	/// </summary>
	private float m_WonEffectTime = 0;
	private bool m_IsWonEffectShowFirstTime = true;
	private float m_EffectTimeout = 0;
	private float WonEffectShowSecondTime = 1;
	private float WonEffectTime = 2;
	private float ExtraWonEffectTime = 4;
	private float ScatterEffectTime = 6;

	private ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// Kept as an int so ObscuredPrefs can save it. LoadPlayerStates uses -1 when no saved key
	/// exists.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;
	private ObscuredInt m_BonusSpinCount = 0;
	private bool m_CanShowStopSpinButton;
	private float m_ShowStopSpinButtonTime;
	private bool m_IsAutoSpin;
	private bool m_WasBonusGamePlaing;
	private bool m_IsRiskGameActive;
	private int m_ScatterCount;
	/// <summary>
	/// Lets the scatter spin extension in OnSymbolFinished run at most once per spin. StartSpin
	/// sets it, and StopSpin or the extension itself clear it.
	/// </summary>
	private bool m_CanContinueSpin;
	private bool m_IsWaitingEnabled;
	/// <summary>
	/// Handle of the pending repeat of PlayWaitingEffect, so that StopWaitingEfect can cancel it.
	/// </summary>
	private Coroutine m_WaitingEffect;
	private float PlayWaitingEffectTime = 2;
	private AudioSource m_Audio, m_BonusBackAudio;
	[HideInInspector] public AudioSource m_ButtonsAudio;

	/// <summary>
	/// Only assigned here, so the symbol loops in SetGreyscaleIconMode and SetDarkColor run.
	/// OnCheatSwitchEffectButtonClick toggles the debug panel and leaves this value alone.
	/// </summary>
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

	public ObscuredBool m_IsTournamentActive = false;
	public CTournamentGame m_TournamentGame;
	/// <summary>
	/// Per-line bet for every tournament spin; LoadPlayerStates replaces it with the tournament's
	/// saved bet.
	/// </summary>
	private int m_TournamentBet = 10;

	//**************************************************************************
	private void Start()
	{
		// Every ads call in this class is guarded like this one, so the scene runs without an ads
		// system assigned.
		if (m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}

		Screen.sleepTimeout = SleepTimeout.NeverSleep; //Disable sleep on phone
		// The frame rate is held low with vsync off while the scene loads; Init raises both once
		// setup is done.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 10;

		// Each camera is found by object name and forced to the base class's DisplayAspect so all
		// four render layers share one aspect. A renamed camera makes Find return null and Start
		// throws here.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

		m_Audio = GetComponent<AudioSource>();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

		// Spin tuning from UserManager replaces the inspector values before InitReels moves any
		// reel.
		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;
		// The key is set before LoadPlayerStates so that the reads there and every later save use
		// the same key.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

		// State must load before Init, which reads the tournament flag, bonus state, win sum, bet
		// index and line count that LoadPlayerStates fills in.
		LoadPlayerStates();
		Init();
	}

	//**************************************************************************
	private void Init()
	{
		// Pay lines are built first because SetBaseGameControlsVisible and UpdateBetLineControls
		// further down index m_PayLines.
		InitPayLines();
		InitReels();
		InitSymbols();
		m_BonusGame.Init(this);
		m_RiskGame.Init(this);
		m_TournamentGame.Init(this);
		m_MenuInfo.Init(this);

		SetBaseGameControlsVisible(!m_IsTournamentActive);
		// Resumes a saved bonus. With spins left it reloads the bonus panel state and spins at
		// once. With none it drops the flag and switches back to the base reels, because InitReels
		// picked the set from the saved flag.
		if (m_IsBonusGameActive)
		{
			if (m_BonusSpinCount > 0)
			{
				m_BonusGame.LoadGame();
				StartSpin();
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

		// A win saved while no bonus is running is credited at load, and is also added to the
		// tournament score when a tournament is running.
		if (!m_IsBonusGameActive && m_WinSum > 0)
		{
			m_Credits += m_WinSum;
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;
		}
		
		WinText.text = m_WinSum.ToString();
		CreditsText.text = m_Credits.ToString();
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		BetLineText.text = GetBet().ToString();

		UpdateBetLineControls();
		// CheckCredits is skipped during a bonus because free spins cost nothing. Otherwise it may
		// lower the bet and line count to what the balance covers, or end the game.
		if (!m_IsBonusGameActive)
		{
			CheckCredits();
		}

		// The list is created only here, after the resumed bonus StartSpin above has already run
		// HideAllWonEffects; that method checks m_WonLines for null for this reason.
		m_WonLines = new List<CWonLineDolphinAndPearlsDeluxe>();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;

		// Full frame rate with vsync is restored once setup is done.
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}

	//**************************************************************************
	private void Update()
	{
		// Debounce clock for IsButtonClickEnabled. It stops growing at ButtonDisabledTime, since
		// only reaching that threshold matters.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			m_ButtonDisabledTimeout += Time.deltaTime;
		}

		// The Stop button appears only after ShowStopSpinButtonTimeOut seconds (1.6 s by default)
		// of a manual non-bonus spin. StopSpin, auto mode and the end of the spin cancel it.
		if (m_CanShowStopSpinButton)
		{
			m_ShowStopSpinButtonTime += Time.deltaTime;
			if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
			{
				StopSpinButton.gameObject.SetActive(true);
				m_ShowStopSpinButtonTime = 0;
				m_CanShowStopSpinButton = false;
			}
		}

		// Each won line stays on screen for m_EffectTimeout seconds. HideWonEffect then moves to
		// the next line or ends the pass.
		if (m_IsWonEffectEnabled)
		{
			m_WonEffectTime += Time.deltaTime;
			if (m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect();
			}
		}
	}

	//**************************************************************************
	public void StartSpin() //SPIN BUTTON PRESESED
	{
		// Clears the scatter count, the extension permission and any win animation from the
		// previous spin before charging or counting anything.
		m_ScatterCount = 0;
		m_CanContinueSpin = true;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		// Only base-game spins cost credits: bet × active lines, e.g. 2 × 10 = 20. A bonus spin
		// uses up one free spin instead, and tournament spins are counted by m_TournamentGame.
		if (m_IsBonusGameActive)
		{
			m_BonusSpinCount--;
			m_BonusGame.SetSpinCountText(m_BonusSpinCount);
		}
		else if (m_IsTournamentActive)
		{
			m_TournamentGame.Spin();
		}
		else
		{
			m_Credits -= GetBet() * m_ActivePayLinesCount;
			CreditsText.text = m_Credits.ToString();
			m_WasBonusGamePlaing = false;
		}

		// Spin stays disabled until CheckPayLines re-enables it for a manual player.
		SpinButton.interactable = false;

		// During a manual spin the Auto button is offered, and the delayed Stop button is armed
		// for Update to show.
		if (!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0;
			AutoButton.gameObject.SetActive(true);
		}

		m_SpinedSymbolsCount = 0;
		// Reels start in check order, ReelDelayTime × i apart. With CPT_LeftToRight and the
		// default 0.4 s, reel 0 starts at once, reel 1 at 0.4 s, reel 2 at 0.8 s, and so on.
		for (int i = 0, c = m_Reels.Length; i < c; ++i)
		{
			int ReelIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : c - 1 - i;
			int Offset = Random.Range(RandMin, RandMax);

			// In a bonus spin the reel's offset passes through GetSpinOffsetWithoutScatter unless
			// the 0–99 roll is below ChanceGetScatterInBonusGame.
			if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
			{
				Offset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(Offset);
			}

			// Each reel returns how many symbols it will report through OnSymbolStopped, and the
			// sum becomes the countdown that triggers scoring.
			m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, Offset);
			m_SpinedReels[i] = 0;
		}
		UpdateBetLineControls();
		// Saving right after the charge stores the reduced balance, or in a bonus the reduced
		// free-spin count.
		SavePlayerStates();

		// Bonus spins play no ReelSpin clip here.
		if (!m_IsBonusGameActive)
		{
			m_Audio.PlayOneShot(ReelSpin);
		}
	}

	//**************************************************************************
	public void StopSpin() //SPIN BUTTON PRESESED TO STOp(STOP SPIN BUTTON)
	{
		// Stops every reel at once. Clearing m_CanContinueSpin keeps a scatter extension from
		// starting after a manual stop, and hiding the Stop button prevents a second press.
		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;

		foreach (var Reel in m_Reels)
		{
			Reel.StopSpin();
		}
	}

	//**************************************************************************
	public float GetSpinSpeed()
	{
		return SpinSpeed;
	}

	//**************************************************************************
	public Vector2 GetCellSize()
	{
		return CellSize;
	}

	//**************************************************************************
	public int GetReelsCount()
	{
		return ReelsCount;
	}

	//**************************************************************************
	public int GetWinSum()
	{
		return m_WinSum;

	}

	//**************************************************************************
	public int GetBet()
	{
		return GetBetByIndex(m_BetLineIndex);
	}

	//**************************************************************************
	public int GetBetByIndex(int BetIndex)
	{
		// In a tournament the index is ignored and every bet equals m_TournamentBet, so the bet
		// controls change nothing there.
		if (!m_IsTournamentActive)
		{
			return BetLineConfig[BetIndex];
		}

		return m_TournamentBet;
	}

	//**************************************************************************
	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}

	//**************************************************************************
	public void SetBonusIconType(ESymbolTypeDolphinAndPearlsDeluxe _BonusType)
	{
		// Stored as an int for saving; GetBonusIconType casts it back, so ST_INVALID and the -1
		// default both round-trip unchanged.
		m_BonusIconType = (int)_BonusType;
	}

	//**************************************************************************
	public ESymbolTypeDolphinAndPearlsDeluxe GetBonusIconType()
	{
		return (ESymbolTypeDolphinAndPearlsDeluxe)(int)m_BonusIconType;
	}

	//**************************************************************************
	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}

	//**************************************************************************
	private void InitReels()
	{
		m_Reels_Base = new CReelDolphinAndPearlsDeluxe[ReelsCount];
		m_Reels_Bonus = new CReelDolphinAndPearlsDeluxe[ReelsCount];
		m_SpinedReels = new int[ReelsCount];

		// Both sets get the same reel indices, are reparented under this object and moved by a
		// random MoveOn offset in RandMin..RandMax-1 before either is shown.
		for (int i = 0; i < ReelsCount; ++i)
		{
			CReelDolphinAndPearlsDeluxe Reel = this.BaseReel[i];
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels_Base[i] = Reel;
		}

		for (int i = 0; i < ReelsCount; ++i)
		{
			CReelDolphinAndPearlsDeluxe Reel = this.BonusReel[i];
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels_Bonus[i] = Reel;
		}

		// Selects the set matching the loaded bonus flag; Init may switch back if the saved bonus
		// has no spins left.
		SetCurrentReel(m_IsBonusGameActive);
	}

	//**************************************************************************
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		// Switching only replaces the m_Reels reference and toggles symbol objects. m_Symbols
		// keeps the previous grid until the next spin overwrites its cells.
		if (IsBonusGameActive == false)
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

	//**************************************************************************
	private void SetVisibleStatusReel(CReelDolphinAndPearlsDeluxe[] ReelList, bool IsVisible)
	{
		// Visibility is set on each symbol object through the reel's public m_Symbols, not on the
		// reel object itself.
		foreach (var Reel in ReelList)
		{
			foreach (var symbol in Reel.m_Symbols)
			{
				symbol.gameObject.SetActive(IsVisible);
			}
		}
	}

	//**************************************************************************
	private void InitPayLines()
	{
		// Label offset counters start at zero for every row and advance through
		// GetLeftLabelPositionYOffset and GetRightLabelPositionYOffset.
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		for (int i = 0; i < SymbolsCount; ++i)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		// One CPayLine clone per configured line, in config order, so m_PayLines[i] and
		// PayLinesConfig.GetLineCells(i) describe the same line when CheckPayLines scores it.
		int LinesCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[LinesCount];
		for (int i = 0; i < LinesCount; ++i)
		{
			CPayLine PayLine = Instantiate(PayLineBase);
			PayLine.Init(this, i,
				LinesCount,
				PayLinesConfig.GetLineColor(i),
				PayLinesConfig.GetLineCells(i),
				false, //Scatter Line
				PayLinesConfig.LeftLabelX,
				PayLinesConfig.RighLabelX,
				true,
				true);
			PayLine.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i] = PayLine;
		}
	}

	//**************************************************************************
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		// A new line object is cloned each time scatters pay. It is drawn through the cells where
		// scatters landed, flagged as a scatter line, and not stored in m_PayLines.
		CPayLine ScatterLine = Instantiate(PayLineBase);
		ScatterLine.Init(this, 0, 0,
			PayLinesConfig.GetScatterColor(),
			_Cells.ToArray(),
			true, //Scatter Line
			PayLinesConfig.LeftLabelX,
			PayLinesConfig.RighLabelX,
			true,
			true);
		ScatterLine.GetComponent<Transform>().SetParent(transform);

		return ScatterLine;
	}

	//**************************************************************************
	private void InitSymbols()
	{
		// Sized once; cells are filled only as OnSymbolFinished reports symbols.
		m_Symbols = new CSymbolDolphinAndPearlsDeluxe[ReelsCount, SymbolsCount];
	}

	//**************************************************************************
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolDolphinAndPearlsDeluxe _Symbol)
	{
		// Row indices outside 0..SymbolsCount-1 are ignored, so only cells inside the grid are
		// stored, counted toward their reel, and checked for scatters.
		if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
		{
			return;
		}

		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
		m_SpinedReels[_ReelIndex]++;

		if (_Symbol.GetSymbolType() == ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER)
		{
			m_ScatterCount++;
		}

		// This local hides the base ReelsCount and uses the current set's length for the ReelsLeft
		// calculation below.
		int ReelsCount = m_Reels.Length;
		// Runs once per reel, when the reel's last grid cell has been reported.
		if (m_SpinedReels[_ReelIndex] == SymbolsCount)
		{
			bool IsScatterInsymbols = false;
			for (int i = 0; i < SymbolsCount; ++i)
			{
				if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER)
				{
					IsScatterInsymbols = true;
					break;
				}
			}

			// ReelsLeft counts the reels still to stop in check order. With 5 reels left to right,
			// reel 1 leaves 3; right to left, reel 1 leaves 1.
			int ReelsLeft = CheckType == ECheckPayLinesType.CPT_LeftToRight ? ReelsCount - _ReelIndex - 1 : _ReelIndex;
			// The scatter clip plays only if this reel holds a scatter and three scatters are
			// still reachable. One scatter on the first of 5 reels gives 1 + 4 ≥ 3 and picks
			// Scatters[0]; two scatters with no reel left give 2 + 0 < 3 and pick ReelStop.
			AudioClip SymbolStopedClip = (!IsScatterInsymbols || m_ScatterCount + ReelsLeft < 3)
				? ReelStop
				: Scatters[m_ScatterCount - 1];
			m_Audio.PlayOneShot(SymbolStopedClip);

			// Once two scatters have landed before the last reel, every reel still to stop keeps
			// spinning longer, each half a ScatterSpinTime after the one before. With 1.5 s and reel index
			// 1 that gives 1.5, 2.25 and 3.0 s. Clearing m_CanContinueSpin limits this to once per
			// spin, and StopSpin clears it so a manual stop skips it.
			if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
			{
				// After the stop or scatter clip has played its full length, it is replaced by the
				// bonus spin sound.
				StartCoroutine(DelayAction(SymbolStopedClip.length, 
					() => 
					{
						m_Audio.Stop();
						m_Audio.PlayOneShot(ReelSpinBonus); 
					}));

				float SpinTime = ScatterSpinTime;
				for (int i = 1; i <= ReelsLeft; ++i)
				{
					m_Reels[CheckType == ECheckPayLinesType.CPT_LeftToRight ? _ReelIndex + i : _ReelIndex - i].ContinueSpin(SpinTime, ScatterSpinSpeed);
					SpinTime += (ScatterSpinTime / 2);
				}

				m_CanContinueSpin = false;
			}
		}
	}

	//**************************************************************************
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolDolphinAndPearlsDeluxe _Symbol)
	{
		// Countdown set by StartSpin. When the last expected symbol stops, scoring waits one
		// ReelStop clip length so the final stop sound finishes first.
		m_SpinedSymbolsCount--;
		if (m_SpinedSymbolsCount <= 0)
		{
			m_Audio.Stop();
			StartCoroutine(DelayAction(ReelStop.length, 
				() => 
				{
					CheckPayLines();

					//IF PLAYER PRESS DOWN STOP BUTTON THE STOP SPIN BUTTON IS START TO APPEAR, Disable it 
					StopSpinButton.gameObject.SetActive(false);
					m_CanShowStopSpinButton = false;
				}));
		}
	}

	//**************************************************************************
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		// Callback from the bonus panel when it closes. _IsBonusGameFinished decides whether the
		// bonus flag stays on, and the result is saved before anything else runs.
		bool WasBonusGameActive = _IsBonusGameActive;
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		// Auto spin is always switched off when the bonus panel closes.
		m_IsAutoSpin = false;

		// A finished bonus marks m_WasBonusGamePlaing for TryShowVideoAds and leaves the total win
		// waiting for Take or Risk.
		if (_IsBonusGameFinished)
		{
			m_WasBonusGamePlaing = true;
			SetBonusIconType(ESymbolTypeDolphinAndPearlsDeluxe.ST_INVALID);

			PlayWaitingTakeWon();
		}
		else
		{
			// Inside a running bonus, the next spin comes from OnBonusEffectFinished after
			// CheckBonusGameIcon's delay, which is zero. When the panel closes on entering the
			// bonus, the first free spin starts directly.
			if (WasBonusGameActive)
			{
				//Play spin bonus game
				float CheckTime = CheckBonusGameIcon();
				StartCoroutine(DelayAction(CheckTime, () => OnBonusEffectFinished()));
			}
			else
			{
				StartSpin();
			}
		}
	}

	//**************************************************************************
	public void OnRiskGameCardSelected()
	{
		// Take and Risk stay locked while a card is resolved; OnRiskGameFinished unlocks them
		// again.
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	//**************************************************************************
	public void OnRiskGameFinished(ERiskResult _Result)
	{
		RiskButton.interactable = true;
		// A loss clears the win and leaves only the close button. A win doubles the sum, e.g. 40
		// becomes 80. RR_DeadHeat keeps the sum and re-enables Take. Each change to the sum is
		// mirrored to the tournament and saved.
		if (_Result == ERiskResult.RR_Lost)
		{
			TakeButton.interactable = false;
			RiskButton.gameObject.SetActive(false);
			CloseRiskButton.gameObject.SetActive(true);
			m_WinSum = 0;
			WinText.text = m_WinSum.ToString();
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
			m_Audio.PlayOneShot(RiskLost);
		}
		else
		{
			TakeButton.interactable = true;
			PlayWaitingTakeWon();

			if (_Result != ERiskResult.RR_DeadHeat)
			{
				m_WinSum *= 2;
				WinText.text = m_WinSum.ToString();
				SetTournamentsWin(m_WinSum);
				SavePlayerStates();
				m_Audio.PlayOneShot(RiskWon);
			}
		}
	}

	//**************************************************************************
	public void OnRiskGameHided()
	{
		// After the risk panel closes, the balance and tournament limits are checked again, which
		// may end the game.
		CheckCredits();
		CheckTournamentsGame();
	}

	//**************************************************************************
	public override void ExitToLobby()
	{
		// The close sound plays, then after ExitTimeout seconds the ads system is shut down and
		// the scene changes. The two exits below follow the same pattern; ExitToFreeCredits also
		// records "Slot1" as the previous scene.
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, 
			() => 
			{
				if (m_AdsSystem != null)
				{
					m_AdsSystem.Shutdown();
				}
				SceneManager.LoadScene("Lobby"); 
			}));
	}

	//**************************************************************************
	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, 
			() => 
			{
				if (m_AdsSystem != null)
				{
					m_AdsSystem.Shutdown();
				}
				UserManager.Instance.SetPreviorsScene("Slot1");
				SceneManager.LoadScene("FreeCredits");
			}));
	}

	//**************************************************************************
	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, 
			() => 
			{
				if (m_AdsSystem != null)
				{
					m_AdsSystem.Shutdown();
				}
				SceneManager.LoadScene("TournamentsMenu");
			}));
	}

	//**************************************************************************
	public void IncActivePayLines()
	{
		// SetActivePayLinesCount does the range checks, so these may pass 0 or one past the last
		// line, in which case nothing changes.
		SetActivePayLinesCount(m_ActivePayLinesCount + 1);
	}

	//**************************************************************************
	public void DecActivePayLines()
	{
		SetActivePayLinesCount(m_ActivePayLinesCount - 1);
	}

	//**************************************************************************
	public void IncBetLine()
	{
		SetBetLineIndex(m_BetLineIndex + 1);
	}

	//**************************************************************************
	public void DecBetLine()
	{
		SetBetLineIndex(m_BetLineIndex - 1);
	}

	//**************************************************************************
	public void OnCheatBonusButtonClick()
	{
		// Debug path into the bonus with a single spin. ShowPanel receives the flag as it was
		// before the switch, the same way HideWonEffect calls it.
		m_BonusSpinCount = 1;
		m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

		if (m_IsTournamentActive && !m_IsBonusGameActive)
		{
			m_TournamentGame.SetUIVisible(false, true);
		}

		m_IsBonusGameActive = true;
	}

	//**************************************************************************
	public void OnCheatSwitchEffectButtonClick()
	{
		// Only toggles the DebugPanel object.
		DebugPanel.SetActive(!DebugPanel.activeSelf);
	}

	//**************************************************************************
	public void OnInfoButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			// Win animations stop before the info menu opens, and its pay table is then refreshed
			// for the current bet and line count.
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();

			m_MenuInfo.ShowInfoMenu();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(InfoClose);
		}
	}

	//**************************************************************************
	public void OnAutoButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			// The Auto button is shown only while a manual spin runs, so auto takes effect when
			// that spin's result is handled. CheckPayLines and HideWonEffect then start further
			// spins by themselves.
			m_IsAutoSpin = true;
			AutoButton.gameObject.SetActive(false);
			StopAutoButton.gameObject.SetActive(true);
			SpinButton.interactable = false;
			StopSpinButton.gameObject.SetActive(false);
			m_CanShowStopSpinButton = false;

			m_ButtonsAudio.PlayOneShot(AutoStart);
		}
	}

	//**************************************************************************
	public void OnStopAutoButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			m_IsAutoSpin = false;
			// If auto ends while win lines are still cycling, Take and Risk are brought back
			// because CheckPayLines skipped them under auto, and Spin is enabled again.
			if (m_IsWonEffectEnabled)
			{
				AutoButton.gameObject.SetActive(false);
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
				SpinButton.interactable = true;
			}
			else
			{
				AutoButton.gameObject.SetActive(true);
			}
			StopAutoButton.gameObject.SetActive(false);

			m_ButtonsAudio.PlayOneShot(AutoStop);
		}
	}

	//**************************************************************************
	public void OnTakeButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			// An open risk panel is closed first and the waiting blink stopped before the win
			// moves to credits. A video ad may follow if a bonus was just played.
			if (m_IsRiskGameActive)
			{
				OnCloseRiskButtonClick();
			}
			StopWaitingEfect();

			TakeButton.gameObject.SetActive(false);
			RiskButton.gameObject.SetActive(false);
			TakeWin();
			TryShowVideoAds();
		}
	}

	//**************************************************************************
	public void OnRiskButtonClick()
	{
		// The waiting blink and win animations stop before the risk panel opens; Risk stays
		// non-interactable until a card result comes back.
		m_IsRiskGameActive = true;
		StopWaitingEfect();
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		RiskButton.interactable = false;
		m_RiskGame.ShowPanel();
	}

	//**************************************************************************
	public void OnCloseRiskButtonClick()
	{
		m_ButtonsAudio.PlayOneShot(InfoClose);
		// Closing hides both buttons but leaves them interactable, so they are usable when the
		// next win shows them.
		m_IsRiskGameActive = false;
		m_RiskGame.HidePanel();
		RiskButton.gameObject.SetActive(false);
		RiskButton.interactable = true;
		CloseRiskButton.gameObject.SetActive(false);
		TakeButton.gameObject.SetActive(false);
		TakeButton.interactable = true;

		TryShowVideoAds();
	}

	//**************************************************************************
	private void TakeWin()
	{
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		// Adding a zero win changes nothing, so only a positive win plays the sound, updates the
		// tournament and saves. The credit and tournament checks run either way and may end the
		// game.
		m_Credits += m_WinSum;

		if (m_WinSum > 0)
		{
			m_Audio.PlayOneShot(TakeWon);
			CreditsText.text = m_Credits.ToString();
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;
			WinText.text = m_WinSum.ToString();
			SetTournamentsWin(m_WinSum);

			SavePlayerStates();
		}

		CheckCredits();
		CheckTournamentsGame();
	}

	//**************************************************************************
	private bool CheckCredits()
	{
		// A tournament never runs out of credits here; its end is decided by CheckTournamentsGame.
		if (m_IsTournamentActive)
		{
			return true;
		}

		bool IsPossibleBet = false;
		// Credits plus the pending win count as spendable. The bet index steps down until bet ×
		// lines fits or index 0 is reached, then the line count steps down until bet × lines fits.
		// If BetLineConfig were {1, 2, 5} at index 2 with 10 lines and 30 credits: 50 fails, 20
		// fits, giving index 1 with 10 lines.
		int MaxPossibleCredits = m_Credits + m_WinSum;
		for (int i = m_BetLineIndex; i >= 0; i--)
		{
			if (GetBetByIndex(i) * m_ActivePayLinesCount <= MaxPossibleCredits || i == 0)
			{
				m_BetLineIndex = i;
				break;
			}
		}

		for (int i = m_ActivePayLinesCount; i >= 1; --i)
		{
			if (GetBet() * i <= MaxPossibleCredits)
			{
				m_ActivePayLinesCount = i;
				IsPossibleBet = true;
				break;
			}
		}

		UpdateBetLineControls();
		// If even one line at the chosen bet exceeds the balance, the game ends and the caller
		// gets false so it stops its spin flow.
		if (!IsPossibleBet)
		{
			GameOver();
			return false;
		}

		return true;
	}

	//**************************************************************************
	public void GameOver()
	{
		// Locks every control. The non-tournament path shows the game-over menu; the tournament
		// path ends the tournament and shows its final score.
		InfoButton.interactable = false;
		AutoButton.gameObject.SetActive(false);
		AutoButton.interactable = false;
		StopAutoButton.gameObject.SetActive(false);
		RiskButton.interactable = false;
		DecBetLineButton.interactable = false;
		IncBetLineButton.interactable = false;
		DecLinesButton.interactable = false;
		IncLinesButton.interactable = false;
		TakeButton.interactable = false;
		SpinButton.interactable = false;
		StopSpinButton.interactable = false;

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

	//**************************************************************************
	private void SetActivePayLinesCount(int _Count) 
	{
		// Accepted only after the click debounce and for counts from 1 up to the configured line
		// total. The old lines are hidden before the new count is drawn, so lowering the count
		// leaves no stale line; ShowLine receives whether the info menu is open.
		if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
		{
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();

			for (int i = 0; i < m_ActivePayLinesCount; i++)
			{
				m_PayLines[i].HideLine();
			}

			m_ActivePayLinesCount = _Count;
			for (int i = 0; i < m_ActivePayLinesCount; i++)
			{
				m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
			}

			UpdateBetLineControls();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(Lines);

			SavePlayerStates();
		}
	}

	//**************************************************************************
	private void SetBetLineIndex(int _Index)
	{
		// Same guards as the line count; the index must stay inside BetLineConfig.
		if (IsButtonClickEnabled() && _Index >= 0 && _Index < BetLineConfig.Length)
		{
			m_BetLineIndex = _Index;
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();

			UpdateBetLineControls();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(Bet);

			SavePlayerStates();
		}
	}

	//**************************************************************************
	private void UpdateBetLineControls()
	{
		// Prise for lines
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();

		// Count lines
		LinesText.text = m_ActivePayLinesCount.ToString();

		// Prise for line
		BetLineText.text = GetBet().ToString();

		// Buttons
		bool IsLinesButtonEnabled = m_ActivePayLinesCount < m_PayLines.Length
			&& GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;

		// As with the line check above, an increase is offered only if the next step is affordable
		// from credits alone. Unlike CheckCredits, the pending win is not counted.
		bool IsBetLineButtonEnabled = m_BetLineIndex < BetLineConfig.Length - 1
			&& GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;

		// All four bet and line buttons lock during auto, a bonus, a win animation, the risk game,
		// a spin in progress, or while a win waits to be taken.
		bool IsButtonEnabled = !m_IsAutoSpin
			&& !m_IsBonusGameActive
			&& !m_IsWonEffectEnabled
			&& !m_IsRiskGameActive
			&& m_SpinedSymbolsCount <= 0
			&& m_WinSum == 0;

		IncLinesButton.interactable = IsButtonEnabled && IsLinesButtonEnabled;
		IncBetLineButton.interactable = IsButtonEnabled && IsBetLineButtonEnabled;
		DecLinesButton.interactable = IsButtonEnabled && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = IsButtonEnabled && m_BetLineIndex > 0;

		// Lines beyond the active count are hidden on every update, so a count lowered by
		// CheckCredits also clears their drawings.
		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
		{
			m_PayLines[i].HideLine();
		}
	}

	//**************************************************************************
	private void SetBaseGameControlsVisible(bool _IsVisible)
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

		// Tournaments hide the base panel, and hiding it also removes every drawn pay line.
		if (!_IsVisible)
		{
			for (int i = 0; i < m_PayLines.Length; i++)
			{
				m_PayLines[i].HideLine();
			}
		}
	}

	//**************************************************************************
	private void TryUpdateMenuInfo()
	{
		// The pay table is refreshed only while the info menu is open.
		if (m_MenuInfo.isActiveAndEnabled)
		{
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
		}
	}

	//**************************************************************************
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		// Centres the grid using integer halves. If ReelsCount were 5 and SymbolsCount 3, cell (0,
		// 0) would map to (−2 × 1.4, −1 × 1.29) = (−2.8, −1.29).
		return new Vector2(
			(_Coord.x - ReelsCount / 2) * CellSize.x,
			(_Coord.y - SymbolsCount / 2) * CellSize.y);
	}

	//**************************************************************************
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		// Successive calls for one row return 0, −1, +1, −2, +2 steps of CellSize.y /
		// LabelOnSymbol. For example, counter 3 becomes −4 and −4 / 2 = −2, so the fourth label
		// sits at −0.516 with the default sizes.
		float SymbolUnitLength = CellSize.y / LabelOnSymbol;

		int CountMove = m_LeftLabelPositionYOffsets[_SymbolIndex];
		m_LeftLabelPositionYOffsets[_SymbolIndex] += 1;

		if (CountMove % 2 != 0)
		{
			CountMove = -CountMove - 1;
		}

		return (CountMove / 2) * SymbolUnitLength;
	}

	//**************************************************************************
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		// Same alternating sequence as the left side, with separate counters, so each side fans
		// out on its own.
		float SymbolUnitLength = CellSize.y / LabelOnSymbol;

		int CountMove = m_RightLabelPositionYOffsets[_SymbolIndex];
		m_RightLabelPositionYOffsets[_SymbolIndex] += 1;

		if (CountMove % 2 != 0)
		{
			CountMove = CountMove * -1 - 1;
		}

		return (CountMove / 2) * SymbolUnitLength;
	}

	//**************************************************************************
	private void CheckPayLines()
	{
		// Bonus spins pay triple on both lines and scatters.
		int BetMul = IsBonusGameActive() ? 3 : 1;
		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		m_WonLines.Clear();
		// Only the first m_ActivePayLinesCount configured lines are scored.
		for (int i = 0; i < m_ActivePayLinesCount; ++i)
		{
			List<int> LineCellsWithoutWild = new List<int>();
			List<CSymbolDolphinAndPearlsDeluxe> lineSymbolsWithoutWild = new List<CSymbolDolphinAndPearlsDeluxe>();
			List<int> LineCellsOnlyWild = new List<int>();
			List<CSymbolDolphinAndPearlsDeluxe> LineSymbolsOnlyWild = new List<CSymbolDolphinAndPearlsDeluxe>();

			Vector2[] PayLineCells = PayLinesConfig.GetLineCells(i);
			// k is the starting cell: index 0 left to right, or the last index right to left.
			// Later cells are read as j or k − j accordingly.
			int k = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : PayLineCells.Length - 1;
			bool IsWildFirst = false;
			CSymbolDolphinAndPearlsDeluxe OldSymbol = m_Symbols[(int)PayLineCells[k].x, (int)PayLineCells[k].y];
			ESymbolTypeDolphinAndPearlsDeluxe OldSymbolType = OldSymbol.GetSymbolType();
			// A leading wild leaves the line's symbol undecided as ST_INVALID; the first non-wild
			// cell after it decides the symbol.
			ESymbolTypeDolphinAndPearlsDeluxe FirstSymbol = OldSymbolType != ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD ? OldSymbolType : ESymbolTypeDolphinAndPearlsDeluxe.ST_INVALID;
			LineCellsWithoutWild.Add(k);
			lineSymbolsWithoutWild.Add(OldSymbol);

			if (OldSymbolType == ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD)
			{
				LineCellsOnlyWild.Add(k);
				LineSymbolsOnlyWild.Add(OldSymbol);
				IsWildFirst = true;
			}

			for (int j = 1; j < PayLineCells.Length; ++j)
			{
				int CheckIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? j : k - j;
				CSymbolDolphinAndPearlsDeluxe Symbol = m_Symbols[(int)PayLineCells[CheckIndex].x, (int)PayLineCells[CheckIndex].y];
				ESymbolTypeDolphinAndPearlsDeluxe SymbolType = Symbol.GetSymbolType();

				// The run stops at any scatter, right after the first cell if that cell was a
				// scatter, or at the first non-wild symbol that differs from the decided one. Left
				// to right, A A W A B counts A, A, W and A, then B breaks the run at 4.
				if (SymbolType == ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER
				|| FirstSymbol == ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER
				|| (FirstSymbol != ESymbolTypeDolphinAndPearlsDeluxe.ST_INVALID
				&& FirstSymbol != SymbolType
				&& SymbolType != ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD))
				{
					break;
				}

				// OldSymbol ends as the last non-wild symbol in the run, or stays the first cell
				// if the whole run is wild, and its type sets the payout. IsWildFirst becomes true
				// when any wild is in the run, which doubles the line payout.
				if (SymbolType != ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD)
				{
					FirstSymbol = SymbolType;
					OldSymbol = Symbol;
				}
				else
				{
					IsWildFirst = true;
				}

				LineCellsWithoutWild.Add(CheckIndex);
				lineSymbolsWithoutWild.Add(Symbol);

				// A cell joins the wild-only run only when it and every cell before it are wild.
				// Any other cell clears the run.
				if (LineCellsOnlyWild.Count == j && SymbolType == ESymbolTypeDolphinAndPearlsDeluxe.ST_WILD)
				{
					LineCellsOnlyWild.Add(CheckIndex);
					LineSymbolsOnlyWild.Add(Symbol);
				}
				else
				{
					LineCellsOnlyWild.Clear();
					LineSymbolsOnlyWild.Clear();
				}

				OldSymbolType = SymbolType;
			}

			//Calculate count symbols
			int SymbolCount = LineCellsWithoutWild.Count;
			int SymbolMinSize = OldSymbol.GetMinSize();

			// The wild-only run survives only when every counted cell is wild, so WildCount is
			// either 0 or equal to SymbolCount. When it is 0, WildMinSize falls back to the reel
			// count.
			int WildCount = LineCellsOnlyWild.Count;
			int WildMinSize = GetReelsCount();
			if (WildCount != 0)
			{
				WildMinSize = LineSymbolsOnlyWild[0].GetMinSize();
			}

			// A line pays once either run reaches its minimum. With bet 2 outside a bonus, the run
			// A A W A pays A's GetCost(4) × 2 × 2 × 1, the second 2 coming from the wild.
			if (SymbolCount >= SymbolMinSize || WildCount >= WildMinSize)
			{
				float Mul = IsWildFirst ? 2 : 1;
				int WonWithoutWild = OldSymbol.GetCost(SymbolCount) * GetBet() * (int)Mul * BetMul;
				int WonOnlyWild = 0;
				if (WildCount != 0)
				{
					WonOnlyWild = LineSymbolsOnlyWild[0].GetCost(WildCount) * GetBet() * BetMul;
				}

				// The larger payout is recorded; on a tie the wild-only branch is taken.
				if (WonWithoutWild > WonOnlyWild)
				{
					// Clip and duration follow run length: 2 or fewer symbols use the short clip
					// with WonEffectTime, 3 or 4 the middle clip, and 5 or more the long clip with
					// ExtraWonEffectTime and WT_EXTRA.
					float Timeout = WonEffectTime;
					EWonType WonType = EWonType.WT_BASE;
					AudioClip IconsWonClip = IconsWonShort[(int)OldSymbol.GetSymbolType()];
					if (SymbolCount > ShortWonEffectIconCount && SymbolCount < ExtraWonEffectIconCount)
					{
						Timeout = WonEffectTime;
						WonType = EWonType.WT_BASE;
						IconsWonClip = IconsWonMiddle[(int)OldSymbol.GetSymbolType()];
					}
					else if (SymbolCount >= ExtraWonEffectIconCount)
					{
						Timeout = ExtraWonEffectTime;
						WonType = EWonType.WT_EXTRA;
						IconsWonClip = IconsWonLong[(int)OldSymbol.GetSymbolType()];
					}

					// Has an effect only before the first won line is added, so the grid is greyed
					// once per check.
					SetGreyscaleIconMode();
					foreach (var Symbol in lineSymbolsWithoutWild)
					{
						Symbol.ShowWonEffect(WonType);
					}
					m_WonLines.Add(new CWonLineDolphinAndPearlsDeluxe(WonWithoutWild, m_PayLines[i], LineCellsWithoutWild, lineSymbolsWithoutWild,
						Timeout, WonType, m_Audio, IconsWonClip));

					m_WinSum += WonWithoutWild;
				}
				else
				{
					SetGreyscaleIconMode();
					// Wild-only wins take their clips from fixed slot 11 of each list rather than
					// indexing by OldSymbol's type.
					AudioClip IconsWonClip = IconsWonShort[11];
					if (WildCount > ShortWonEffectIconCount && WildCount < ExtraWonEffectIconCount)
					{
						IconsWonClip = IconsWonMiddle[11];
					}
					else if (WildCount >= ExtraWonEffectIconCount)
					{
						IconsWonClip = IconsWonLong[11];
					}

					foreach (var Wild in lineSymbolsWithoutWild)
					{
						Wild.ShowWonEffect(EWonType.WT_BASE);
					}
					m_WonLines.Add(new CWonLineDolphinAndPearlsDeluxe(WonOnlyWild, m_PayLines[i], LineCellsOnlyWild, LineSymbolsOnlyWild,
						WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonClip));

					m_WinSum += WonOnlyWild;
				}
			}
		}

		//Calculate scatters
		List<Vector2> ScatterCells = new List<Vector2>();
		List<int> ScatterCellsIndex = new List<int>();
		List<CSymbolDolphinAndPearlsDeluxe> ScatterSymbols = new List<CSymbolDolphinAndPearlsDeluxe>();
		int ScatterCount = 0;
		// Scatters pay anywhere on the grid, independent of pay lines. They are collected reel by
		// reel, and ScatterCellsIndex simply numbers them 0, 1, 2 in that order.
		for (int x = 0; x < ReelsCount; ++x)
		{
			for (int y = 0; y < SymbolsCount; ++y)
			{
				CSymbolDolphinAndPearlsDeluxe Symbol = m_Symbols[x, y];

				if (Symbol.GetSymbolType() == ESymbolTypeDolphinAndPearlsDeluxe.ST_SCATTER)
				{
					ScatterCells.Add(new Vector2(x, y));
					ScatterSymbols.Add(Symbol);
					ScatterCellsIndex.Add(ScatterCount++);
				}
			}
		}

		// Scatter pay is based on the total bet: GetCost(count) × bet × active lines × BetMul.
		if (ScatterSymbols.Count > 0 && ScatterSymbols[0].GetMinSize() <= ScatterCount) //Wins
		{
			SetGreyscaleIconMode();
			CPayLine ScatterLine = CreateScatterLine(ScatterCells);
			int ScatterCost = ScatterSymbols[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount * BetMul;

			AudioClip IconsWonClip = ScatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;
			// Three or more scatters record a WT_SCATTER line and lock Take and Risk. Fewer
			// scatters record a WT_BASE line and light their symbols now.
			if (ScatterCount >= 3)
			{
				m_WonLines.Add(new CWonLineDolphinAndPearlsDeluxe(ScatterCost, ScatterLine, ScatterCellsIndex, ScatterSymbols,
					ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonClip));
				TakeButton.interactable = false;
				RiskButton.interactable = false;
			}
			else
			{
				m_WonLines.Add(new CWonLineDolphinAndPearlsDeluxe(ScatterCost, ScatterLine, ScatterCellsIndex, ScatterSymbols,
					ScatterEffectTime, EWonType.WT_BASE, m_Audio, IconsWonClip));
				foreach (var Scatter in ScatterSymbols)
				{
					Scatter.ShowWonEffect(EWonType.WT_BASE);
				}
			}

			// The scatter line is added after every pay line, so it is the last entry in
			// m_WonLines and the one HideWonEffect inspects when a pass ends.
			m_WinSum += ScatterCost;
		}

		WinText.text = m_WinSum.ToString();
		SetTournamentsWin(m_WinSum);
		SavePlayerStates();

		// Outside tournaments, a balance that cannot cover a single line stops the flow here after
		// GameOver.
		if (!m_IsTournamentActive && !CheckCredits())
		{
			return;
		}

		if (m_IsBonusGameActive)
		{
			m_BonusGame.SetWinText(m_WinSum);
		}

		// With nothing won, a tournament that can no longer continue ends here.
		if (m_WonLines.Count == 0 && !CheckTournamentsGame())
		{
			return;
		}

		// A manual player gets Spin back, and the Auto button stays hidden until the next spin
		// shows it again.
		if (!m_IsAutoSpin)
		{
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive(false);
		}

		if (m_WonLines.Count > 0)
		{
			if (!m_IsAutoSpin)
			{
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}

			// A fresh result starts a first pass, in which each line uses its own show time.
			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();
		}
		else
		{
			// With nothing won, a bonus moves on to its next spin or its finish. In auto mode the
			// zero win is taken and the next spin starts after AutoSpinTimeout.
			if (m_IsBonusGameActive)
			{
				float CheckTime = CheckBonusGameIcon();
				StartCoroutine(DelayAction(CheckTime, () => OnBonusEffectFinished()));
			}
			else if (m_IsAutoSpin)
			{
				TakeWin();
				StartCoroutine(DelayAction(AutoSpinTimeout, () => StartSpin()));
			}
		}
	}

	//**************************************************************************
	private void SetGreyscaleIconMode()
	{
		// Skips the work once any won line exists, so the whole grid is greyed once, before the
		// first win is recorded.
		if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
		{
			return;
		}

		var Array = m_Symbols;
		int x = Array.GetLength(0);
		int y = Array.GetLength(1);
		for (int k = 0; k < x; k++)
		{
			for (int z = 0; z < y; z++)
			{
				CSymbolDolphinAndPearlsDeluxe ArrayItem = Array[k, z];
				if (ArrayItem != null)
				{
					ArrayItem.SetGrayScaleMode();
				}
			}
		}
	}
		
	//**************************************************************************
    private void ShowAllWonEffects()
    {
        // Restarts the cycle from the first won line; during a bonus the background music pauses
        // while win clips play.
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0;
        m_WonLinesIndex = 0;
        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }
        ShowWonEffect();
    }

    //**************************************************************************
    private void HideAllWonEffects()
    {
        // Returns every pay line and grid symbol to its base look and hides each won line's
        // effect. Runs before a spin, a bet or line change, the info menu and the risk panel.
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (var Line in m_PayLines)
        {
            Line.HideOutLines();
            Line.SetLabelBaseColor();
        }

        var Array = m_Symbols;
        int x = Array.GetLength(0);
        int y = Array.GetLength(1);
        for (int k = 0; k < x; k++)
        {
            for (int z = 0; z < y; z++)
            {
                CSymbolDolphinAndPearlsDeluxe ArrayItem = Array[k, z];
                if (ArrayItem != null)
                {
                    ArrayItem.SetBaseColor();
                    ArrayItem.HideWonEffect();
                }
            }
        }

        if (m_WonLines != null)
        {
            foreach (var Line in m_WonLines)
            {
                Line.HideWonEffect(false);
            }
        }
    }

    //**************************************************************************
    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineDolphinAndPearlsDeluxe Line = m_WonLines[m_WonLinesIndex];
        // The first pass uses the line's own show time; later passes use WonEffectShowSecondTime,
        // one second by default.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? Line.GetShowTime() : WonEffectShowSecondTime;

        // Before a scatter line is shown, every grid symbol's own effect is hidden.
        if (Line.IsScatter())
        {
            var Array = m_Symbols;
            int x = Array.GetLength(0);
            int y = Array.GetLength(1);
            for (int k = 0; k < x; k++)
            {
                for (int z = 0; z < y; z++)
                {
                    Array[k, z].HideWonEffect();
                }
            }
        }

        Line.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    //**************************************************************************
    private void HideWonEffect()
    {
        m_WonEffectTime = 0;
        // The scatter flag is read before the index advances, because it decides what happens
        // after the last line.
        bool IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);

        m_WonLinesIndex++;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            // End of a pass: the first-pass flag is copied, then cleared, so later passes run at
            // the shorter time and the waiting blink starts only once.
            m_IsWonEffectEnabled = false;
            bool IsWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;

            foreach (var Line in m_PayLines)
            {
                Line.HideOutLines();
                Line.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            // A scatter line closing the pass opens the bonus panel. A new bonus gets
            // BonusSpinCount spins and a running one adds them, e.g. 3 left plus 10 gives 13.
            // ShowPanel receives the bonus flag as it was before being set.
            if (IsScatter)
            {
                SetDarkColor();

                if (!m_IsBonusGameActive)
                {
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

                m_IsBonusGameActive = true;
                SavePlayerStates();
            }
            else if (m_IsBonusGameActive)
            {
                float CheckTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(CheckTime, () => OnBonusEffectFinished()));
            }
            else if (m_IsAutoSpin)
            {
                // Auto mode takes the win and spins again after AutoSpinTimeout, unless the
                // tournament check ends the game.
                TakeWin();
                if (CheckTournamentsGame())
                {
                    StartCoroutine(DelayAction(AutoSpinTimeout, () => StartSpin()));
                }
            }
            else
            {
                // For a manual player the lines keep looping until Take, Risk or Spin; the
                // blinking prompt starts after the first pass only.
                ShowAllWonEffects();

                if (IsWonEffectShowFirstTime)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    //**************************************************************************
    private void SetDarkColor()
    {
        // Darkens every symbol when the effect type is grayscale, and always dims all pay line
        // labels.
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            var Array = m_Symbols;
            int x = Array.GetLength(0);
            int y = Array.GetLength(1);
            for (int k = 0; k < x; k++)
            {
                for (int z = 0; z < y; z++)
                {
                    Array[k, z].SetDarkColor();
                }
            }
        }

        foreach (var Line in m_PayLines)
        {
            Line.SetLabelDarkColor();
        }
    }

    //**************************************************************************
    private void FinishBonusGame()
    {
        // Shows the bonus panel in its finished state and zeroes the free spins; Take and Risk
        // appear for the total while the auto controls are hidden.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        m_BonusSpinCount = 0;
        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    //**************************************************************************
    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback) 
    {
        // Runs the callback after the delay. Coroutines started on this component stop with it, so
        // callbacks still pending at a scene change never run.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback.Invoke();
    }

    //**************************************************************************
	private float CheckBonusGameIcon()
	{
		// Saves state and returns a zero delay, which callers wait before OnBonusEffectFinished.
		SavePlayerStates();
		return 0;
	}

	//**************************************************************************
	private void OnBonusEffectFinished()
	{
		// Ends the bonus when no free spins remain, otherwise starts the next one.
		if (m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
		}
		else
		{
			StartSpin();
		}
	}

	//**************************************************************************
	private void PlayWaitingTakeWon()
	{
		// Unlocks Take and Risk and starts the blinking prompt, which repeats until
		// StopWaitingEfect.
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;

		PlayWaitingEffect();
	}

	//**************************************************************************
	private void PlayWaitingEffect()
	{
		if (m_IsWaitingEnabled)
		{
			// Schedules four sprite swaps at 0, 0.5, 1.0 and 1.5 s of the 2 s period. Even steps
			// light Take and dim Risk, odd steps do the reverse. The method then plays the prompt
			// clip and schedules itself one period later.
			float TimeOut = 0;
			for (int i = 0, FrameCount = 4; i < FrameCount; ++i)
			{
				TimeOut = PlayWaitingEffectTime / FrameCount * i;
				bool IsTakeEnabled = i % 2 == 0;
				StartCoroutine(DelayAction(TimeOut, () => SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled)));
			}

			m_Audio.PlayOneShot(WaitingTakeWon);
			m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => PlayWaitingEffect()));
		}
	}

	//**************************************************************************
	private void StopWaitingEfect()
	{
		// Both sprites are reset to enabled before the flag is cleared, because
		// SetTakeRiskButtonSprite ignores calls once waiting is off. That same check turns any
		// swaps still scheduled into no-ops.
		SetTakeRiskButtonSprite(true, true);
		if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
		m_IsWaitingEnabled = false;
	}

	//**************************************************************************
	private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		if (m_IsWaitingEnabled)
		{
			TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
			RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
		}
	}

	//**************************************************************************
	public override void SavePlayerStates()
	{
		// Outside tournaments, the bonus state goes to ObscuredPrefs and bet, lines, win and
		// credits to UserManager. In a tournament everything goes to m_TournamentGame instead,
		// leaving the regular balance untouched.
		if (!m_IsTournamentActive)
		{
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);
			CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

			UserManager.Instance.SetLinesCount(m_ActivePayLinesCount);
			UserManager.Instance.SetBetIndex(m_BetLineIndex);
			UserManager.Instance.SetWinSum(m_WinSum);
			UserManager.Instance.SaveUserStates(m_Credits);
		}
		else
		{
			m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
		}
	}

	//**************************************************************************
	private void LoadPlayerStates()
	{
		// The tournament flag is read first because it decides where every other value comes from.
		m_IsTournamentActive = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("IsTournamentActive");

		if (!m_IsTournamentActive)
		{
			// Missing keys fall back to the inspector defaults. The active line count always
			// starts at UserManager.MaxLines rather than at a saved value.
			m_Credits = !CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("Credits")
				? DefaultCredits
				: CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Credits");

			m_ActivePayLinesCount = UserManager.Instance.MaxLines;

			m_BetLineIndex = !CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BetIndex")
				? DefaultBetIndex
				: CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BetIndex");

			m_WinSum = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("WinSum")
				? CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("WinSum")
				: 0;

			m_IsBonusGameActive = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("IsBonusGameActive")
				&& CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("IsBonusGameActive");

			m_BonusIconType = !CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BonusIconType")
				? -1
				: CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BonusIconType");

			m_BonusSpinCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BonusSpinCount")
				? CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BonusSpinCount")
				: 0;
		}
		else
		{
			// A tournament starts from DefaultCredits, which StartSpin never charges, and takes
			// its bet, pending win and bonus state from the tournament record.
			CCurrentTournamentData TournamentData = UserManager.Instance.GetCurrentTournament();
			m_Credits = DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = 0;
			m_TournamentBet = TournamentData.m_Bet;
			m_WinSum = TournamentData.m_WinSum;
			m_IsBonusGameActive = TournamentData.m_IsBonusGameActive;
			m_BonusIconType = TournamentData.m_BonusIconType;
			m_BonusSpinCount = TournamentData.m_BonusSpinCount;

			m_TournamentGame.LoadPlayerStates(TournamentData.m_ID, TournamentData.m_Score,
				TournamentData.m_SpinCount, TournamentData.m_TimeLeft);
		}
	}

	//**************************************************************************
	private void TryShowVideoAds()
	{
		// The flag is cleared whether or not an ads system exists, so each finished bonus leads to
		// at most one video request.
		if (m_WasBonusGamePlaing)
		{
			m_WasBonusGamePlaing = false;
			if (m_AdsSystem != null)
			{
				m_AdsSystem.ShowVideo();
			}
		}
	}

	//**************************************************************************
	private bool IsButtonClickEnabled()
	{
		// A click is accepted only once ButtonDisabledTime (0.3 s) has passed since the last
		// accepted click, and accepting it restarts the timer. Two taps 0.1 s apart therefore
		// count once.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			return false;
		}

		m_ButtonDisabledTimeout = 0;
		return true;
	}

	//**************************************************************************
	private void SetTournamentsWin(int _Win)
	{
		if (m_IsTournamentActive)
		{
			m_TournamentGame.SetWin(_Win);
		}
	}

	//**************************************************************************
	private void AddTournamentsScore(int _Score)
	{
		if (m_IsTournamentActive)
		{
			m_TournamentGame.AddScore(_Score);
		}
	}

	//**************************************************************************
	private bool CheckTournamentsGame()
	{
		// Only a running tournament outside a bonus can end here; ending it stops auto spin and
		// shows the tournament-over menu.
		if (m_IsTournamentActive && !m_IsBonusGameActive)
		{
			if (m_TournamentGame.CanContinueGame() == false)
			{
				m_IsAutoSpin = false;
				GameOver();
				return false;
			}
		}

		return true;
	}
	//**************************************************************************
	public override void OnTournamentTimeFinushed()
	{
		// Acts only when no win line is mid-display (the index has reached the list's end, as with
		// an empty list), no symbols are still spinning and no bonus is running.
		if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
		{
			CheckTournamentsGame();
		}
	}
	//**************************************************************************
}
