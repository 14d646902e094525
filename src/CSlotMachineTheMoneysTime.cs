/*
 * Runs one slot-machine scene. It spins a row of reels, gathers the stopped symbols into a grid,
 * scores pay lines and scatters, then cycles won-line effects until the player takes the win,
 * risks it, or auto-spin continues. Start loads saved state and Init builds pay lines, both reel
 * sets and the symbol grid, then hands itself to the bonus, risk, tournament and info helpers. A
 * spin runs StartSpin, then the reels report landed symbols through OnSymbolFinished and
 * OnSymbolStopped, CheckPayLines runs after the last one, and Update's timers step through
 * HideWonEffect. Credits, win sum and bonus progress are saved through SavePlayerStates after most
 * changes, into the tournament record while a tournament is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;


/// <summary>
/// Unity adds the AudioSource that Start reads into m_Audio, which plays the reel, win, risk and
/// waiting sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineTheMoneysTime : CSlotMachineBase
{
	public int DefaultCredits =	1000;
	public float SpinSpeed =	0.5f;
	public float SpinTime =		2.0f;
	public float ScatterSpinSpeed = 	0.7f;
	public float ScatterSpinTime =	1.5f;
	/// <summary>
	/// Start overwrites RandMin and RandMax from UserManager. Random.Range with ints excludes its
	/// upper bound, so the defaults give offsets -5 to 4.
	/// </summary>
	public int RandMin =		-5;
	public int RandMax =		5;
	public int ChanceGetScatterInBonusGame = 2; //шанс получить скаттер (в процентах) во время бонусной игры
	public float ReelDelayTime =	0.4f;
	public float ShowStopSpinButtonTimeOut = 1.6f;

	/// <summary>
	/// Win tiers by cell count: up to 2 cells uses the short sound, 3 or 4 the middle sound, and 5
	/// or more the long sound with the extra effect type and time.
	/// </summary>
	private int ShortWonEffectIconCount =			2;
	private int ExtraWonEffectIconCount =			5; 
	private float ButtonDisabledTime =				0.3f;
	/// <summary>
	/// Time each won line stays up on every pass after the first; the first pass uses each line's
	/// own show time.
	/// </summary>
	private float WonEffectShowSecondTime =			1;
	private float WonEffectTime =					2;
	private float ExtraWonEffectTime =				4;
	private float ScatterEffectTime =				6;
	/// <summary>
	/// True while won lines are on their first pass. It picks each line's own time over
	/// WonEffectShowSecondTime, and it starts the take/risk blinking once that first pass ends.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime =		true;

	public int BonusSpinCount =			10;
	public float BonusSetingIconTimeout =	0.25f;
	public float BonusPlayEffectTimeout =	0.3f;
	public float AutoSpinTimeout =			0.5f;
	public float ExitTimeout =				1;
	/// <summary>
	/// CodeStage ObscuredInt and ObscuredBool keep these values encrypted in memory; they are read
	/// and written like plain ints and bools.
	/// </summary>
	private ObscuredInt m_Credits =			0;
	private ObscuredInt m_BetLineIndex =	0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	private ObscuredInt m_WinSum =			0;
	private ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// -1 is the value loaded when no bonus icon type was saved.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;
	private ObscuredInt m_BonusSpinCount = 0;
	/// <summary>
	/// Length of one blink cycle of the take and risk buttons, split into four sprite swaps.
	/// </summary>
	private float PlayWaitingEffectTime = 2;

	/// <summary>
	/// Selects the dimming used behind wins: ET_Grayscale enables SetGreyscaleIconMode and
	/// ET_DarkColor enables symbol darkening in SetDarkColor.
	/// </summary>
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
	/// <summary>
	/// Sets the scan direction of pay lines and the order reels start and stop in. Right-to-left
	/// walks the cells and reels from the last one down.
	/// </summary>
	public ECheckPayLinesType CheckType;

	public int DefaultBetIndex;

	public CReelTheMoneysTime[] BaseReel;
	public CReelTheMoneysTime[] BonusReel;

	/// <summary>
	/// Grid spacing shared by CoordToPos and the label offsets: one cell is 1.4 wide and 1.29 high.
	/// </summary>
	public static Vector2 CellSize =		new Vector2(1.4f, 1.29f);
	/// <summary>
	/// Number of label slots per cell height: 1.29 / 5 gives 0.258 per label step.
	/// </summary>
	public static int LabelOnSymbol =		5;
	public CPayLine PayLineBase;

	public CPayLineConfig PayLinesConfig;
	public CMenuInfo m_MenuInfo;
	public Image BaseUIPanelImage;

	public Text			LinesText;
	public Text			CreditsText;
	public Text			BetText;
	public Text			BetLineText;
	public Text			WinText;
	
	public Button		InfoButton;
	public Button		AutoButton;
	public Button		StopAutoButton;
	public Button		RiskButton;
	public Button		CloseRiskButton;
	public Button		DecBetLineButton;
	public Button		IncBetLineButton;
	public Button		DecLinesButton;
	public Button		IncLinesButton;
	public Button		TakeButton;
	public Button		SpinButton;
	public Button		StopSpinButton;

	public Sprite TakeButtonEnabledSprite;
	public Sprite TakeButtonDisabledSprite;
	public Sprite RiskButtonEnabledSprite;
	public Sprite RiskButtonDisabledSprite;

	/// <summary>
	/// Per-line bet table indexed by m_BetLineIndex; a tournament bet replaces it while a
	/// tournament is active.
	/// </summary>
	public int[]		BetLineConfig;
	public CBonusGameTheMoneysTime m_BonusGame;
	public CRiskGameTheMoneysTime m_RiskGame;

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

	/// <summary>
	/// Scatters is indexed by scatters landed so far minus one. The three IconsWon lists are
	/// indexed by the symbol type's integer value.
	/// </summary>
	public List<AudioClip> Scatters;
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
	/// Points at either m_Reels_Base or m_Reels_Bonus. StartSpin, StopSpin and OnSymbolFinished all
	/// go through it, so SetCurrentReel decides which set plays.
	/// </summary>
	private CReelTheMoneysTime[]		m_Reels;
	private CReelTheMoneysTime[]		m_Reels_Base;
	private CReelTheMoneysTime[]		m_Reels_Bonus;
	private CPayLine[]					m_PayLines;
	/// <summary>
	/// Landed symbols indexed [reel, row]. OnSymbolFinished fills it, and scoring, dimming and
	/// effect resets read it.
	/// </summary>
	private CSymbolTheMoneysTime[,]	m_Symbols;
	/// <summary>
	/// Sum of the symbol counts returned by each reel's StartSpin, minus one per stopped symbol.
	/// Zero or below means no reel is moving, which UpdateBetLineControls and
	/// OnTournamentTimeFinushed test.
	/// </summary>
	private int							m_SpinedSymbolsCount;
	/// <summary>
	/// Per-reel count of landed visible symbols. It reaching SymbolsCount marks that reel as
	/// settled.
	/// </summary>
	private int[]						m_SpinedReels;
	/// <summary>
	/// Per-row counters that GetLeftLabelPositionYOffset and GetRightLabelPositionYOffset advance
	/// on each call to hand out the next label slot.
	/// </summary>
	private int[]						m_LeftLabelPositionYOffsets;
	private int[]						m_RightLabelPositionYOffsets;
	private List<CWonLineTheMoneysTime>	m_WonLines;
	private int							m_WonLinesIndex		=	0;
	private bool						m_IsWonEffectEnabled;
	/// <summary>
	/// Grows in Update up to ButtonDisabledTime and is reset by each accepted click in
	/// IsButtonClickEnabled.
	/// </summary>
	private float						m_ButtonDisabledTimeout;
	private float						m_WonEffectTime		=	0;
	/// <summary>
	/// How long the current won line stays up, set by ShowWonEffect and compared in Update.
	/// </summary>
	private float						m_EffectTimeout;
	private bool						m_CanShowStopSpinButton = false;
	private float						m_ShowStopSpinButtonTime = 0;
	private bool						m_IsAutoSpin		=	false;
	private bool						m_WasBonusGamePlaing=	false;
	private bool						m_IsRiskGameActive;
	private int							m_ScatterCount;
	/// <summary>
	/// Allows the scatter slow-down extension at most once per spin; StopSpin clears it so a manual
	/// stop is not extended.
	/// </summary>
	private bool						m_CanContinueSpin;
	private bool						m_IsWaitingEnabled	= false;
	/// <summary>
	/// Holds only the coroutine that reschedules the next blink cycle, so StopWaitingEfect can
	/// cancel the loop.
	/// </summary>
	private Coroutine					m_WaitingEffect;
	private AudioSource					m_Audio;
	private AudioSource					m_BonusBackAudio;
	[HideInInspector]
	public AudioSource					m_ButtonsAudio;

	//tournament
	public ObscuredBool m_IsTournamentActive = false;
	public CTournamentGame m_TournamentGame;
	/// <summary>
	/// Bet used for every line while a tournament is active, loaded from the tournament record.
	/// </summary>
	private int m_TournamentBet = 10;

	/// <summary>
	/// Order matters here. The crypto key is set before LoadPlayerStates so the encrypted prefs
	/// read back, and the frame rate stays at 10 during setup until Init raises it to 40 with
	/// vsync.
	/// </summary>
	void Start()
	{
		if(m_AdsSystem != null)
			m_AdsSystem.ShowBanners();

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 10;
		// The scene must contain cameras with exactly these object names; each one gets the base
		// class's display aspect.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect; 
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect; 
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect; 

		m_Audio = GetComponent<AudioSource>();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

		// Server or user-level settings replace the inspector values for the spin offset range and
		// the bonus scatter chance.
		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;
		ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
		LoadPlayerStates(); 


		Init();
	}

	/// <summary>
	/// InitPayLines must run before anything that indexes m_PayLines, such as
	/// SetBaseGameControlsVisible and UpdateBetLineControls. Each helper is initialised before a
	/// saved bonus round is reloaded.
	/// </summary>
	void Init()
	{
		InitPayLines();
		InitReels();
		InitSymbols();

		m_BonusGame.Init(this);
		m_RiskGame.Init(this);
		m_TournamentGame.Init(this);
		m_MenuInfo.Init(this);

		SetBaseGameControlsVisible(!m_IsTournamentActive);
		// Resumes a saved bonus round. If spins remain, the bonus state is reloaded and the next
		// spin starts at once; otherwise the flag is cleared and the base reels come back, since
		// InitReels chose reels from the saved flag.
		if(m_IsBonusGameActive)
		{
			if(m_BonusSpinCount > 0)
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

		if(m_IsTournamentActive)
		{
			m_TournamentGame.StartGame();
		}

		// A win left untaken when the scene closed is banked on load; for example 900 credits with
		// a saved win of 50 become 950.
		if(!m_IsBonusGameActive && m_WinSum > 0)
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
		// Skipped in a bonus round because bonus spins do not charge credits.
		if(!m_IsBonusGameActive)
		{
			CheckCredits();
		}

		// The list is created after a possible resumed StartSpin above; HideAllWonEffects returns
		// early while it is still null.
		m_WonLines = new List<CWonLineTheMoneysTime>();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}
	
	/// <summary>
	/// Drives three timers from frame time: the click throttle, the delayed stop-spin button, and
	/// the won-line display. When the display time runs out, HideWonEffect moves on to the next
	/// line.
	/// </summary>
	void Update()
	{
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			m_ButtonDisabledTimeout += Time.deltaTime;
		}

		if(m_CanShowStopSpinButton)
		{
			m_ShowStopSpinButtonTime += Time.deltaTime;
			if(m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
			{
				StopSpinButton.gameObject.SetActive(true);
				m_ShowStopSpinButtonTime = 0;
				m_CanShowStopSpinButton = false;
			}
		}

		if(m_IsWonEffectEnabled)
		{
			m_WonEffectTime += Time.deltaTime;
			if(m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect();
			}
		}
	}

	//Control buttons events and line configuration
	public void StartSpin()
	{
		m_ScatterCount			= 0;
		m_CanContinueSpin		= true;
		m_IsWonEffectEnabled	= false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		if(m_IsBonusGameActive)
		{
			m_BonusSpinCount--;
			m_BonusGame.SetSpinCountText(m_BonusSpinCount);
		}
		else if(m_IsTournamentActive)
		{
			m_TournamentGame.Spin();
		}
		else
		{
			m_Credits -= GetBet() * m_ActivePayLinesCount;
			CreditsText.text = m_Credits.ToString();
			m_WasBonusGamePlaing = false;
		}

		SpinButton.interactable = false;

		// The stop button appears only on manual base spins, after ShowStopSpinButtonTimeOut
		// seconds counted in Update.
		if(!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0;
			AutoButton.gameObject.SetActive(true);
		}

		m_SpinedSymbolsCount = 0;
		int Count = m_Reels.Length;
		for(int i = 0; i < Count; i++)
		{
			// Reels are started in pay direction and each waits ReelDelayTime × i longer. With 0.4
			// s, the third reel in order starts 0.8 s after the first.
			int CurReelIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : Count - 1 - i;
			int Offset = Random.Range(RandMin, RandMax);
			if(m_IsBonusGameActive)
			{
				// Random.Range(0, 100) gives 0 to 99, so with a chance of 2 about 98 of 100 reel
				// draws in a bonus round ask the reel for an offset without a scatter.
				if(Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
				{
					Offset = m_Reels[CurReelIndex].GetSpinOffsetWithoutScatter(Offset);
				}
			}

			// Each reel returns how many symbols will report stopping, so the sum is what
			// OnSymbolStopped counts down to zero.
			m_SpinedSymbolsCount += m_Reels[CurReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, Offset);
			m_SpinedReels[i] = 0;
		}

		UpdateBetLineControls();	
		// Saved after the bet is deducted, so a restart mid-spin keeps the charge.
		SavePlayerStates();	

		if(!m_IsBonusGameActive)
			m_Audio.PlayOneShot(ReelSpin);
	}

	/// <summary>
	/// Clearing m_CanContinueSpin keeps OnSymbolFinished from adding the scatter extension after
	/// the player asked to stop.
	/// </summary>
	public void StopSpin()
	{
		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;

		foreach(CReelTheMoneysTime Reel in m_Reels)
		{
			Reel.StopSpin();
		}
	}

	public float GetSpinSpeed()
	{
		return SpinSpeed;
	}
	
	//Get winning info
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
	/// In a tournament the index is ignored and the fixed tournament bet is returned, so
	/// CheckCredits and UpdateBetLineControls work on that value.
	/// </summary>
	public int GetBetByIndex(int BetIndex)
	{
		if(!m_IsTournamentActive)
			return BetLineConfig[BetIndex];
		else return m_TournamentBet;

	}

	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}

	//Active bonus game actions
	public void SetBonusIconType(ESymbolTypeTheMoneysTime _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}

	/// <summary>
	/// The type is kept as an encrypted int and decrypted before being cast back to the enum.
	/// </summary>
	public ESymbolTypeTheMoneysTime GetBonusIconType()
	{
		return (ESymbolTypeTheMoneysTime)m_BonusIconType.GetDecrypted();
	}

	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}

	//Reels, Paylines and symbol initialization
	private void InitReels()
	{
		m_Reels_Base =			new CReelTheMoneysTime[ReelsCount];
		m_Reels_Bonus =			new CReelTheMoneysTime[ReelsCount];
		m_SpinedReels =			new int[ReelsCount];

		for(int i = 0; i < ReelsCount; i++)
		{
			CReelTheMoneysTime Reel = BaseReel[i];
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(this.transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels_Base[i] = Reel;
		}

		for(int i = 0; i < ReelsCount; i++)
		{
			CReelTheMoneysTime Reel = BonusReel[i];
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(this.transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels_Bonus[i] = Reel;
		}
		SetCurrentReel(m_IsBonusGameActive);
	}

	/// <summary>
	/// Switching m_Reels redirects spins and landing reports to the chosen set, and the other set's
	/// symbols are deactivated so only one grid shows.
	/// </summary>
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		if(!IsBonusGameActive)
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

	private void SetVisibleStatusReel(CReelTheMoneysTime[] ReelList, bool IsVisible)
	{
		foreach(CReelTheMoneysTime Reel in ReelList)
		{
			foreach(CSymbolTheMoneysTime	Symbol in Reel.m_Symbols)
			{
				Symbol.gameObject.SetActive(IsVisible);
			}
		}
	}

	/// <summary>
	/// Zeroes the label slot counters for each row, then creates one pay line per configured line,
	/// with that line's color and cells.
	/// </summary>
	private void InitPayLines()
	{
		m_LeftLabelPositionYOffsets =	new int[SymbolsCount];
		m_RightLabelPositionYOffsets =	new int[SymbolsCount];
		for(int i = 0; i < SymbolsCount; i++)
		{
			m_LeftLabelPositionYOffsets[i]	= 0;
			m_RightLabelPositionYOffsets[i]	= 0;
		}
		
		int CLinesCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[CLinesCount];
		for(int i = 0; i < CLinesCount; i++)
		{
			CPayLine PayLine = Instantiate(PayLineBase);
			PayLine.Init(this, i, CLinesCount, PayLinesConfig.GetLineColor(i),
				PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
			PayLine.GetComponent<Transform>().SetParent(this.transform);
			m_PayLines[i] = PayLine;
		}
	}

	/// <summary>
	/// Creates a separate pay line for each scoring scatter result, built from the scatter cell
	/// positions, and parents it to the machine.
	/// </summary>
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		CPayLine PayLine = Instantiate(PayLineBase);
		PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(),true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
		PayLine.GetComponent<Transform>().SetParent(this.transform);

		return PayLine;
	}

	private void InitSymbols()
	{
		m_Symbols = new CSymbolTheMoneysTime[ReelsCount, SymbolsCount];
	}

	//Start symbol actions
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolTheMoneysTime _Symbol)
	{
		if((_SymbolIndex < 0) || (_SymbolIndex >= SymbolsCount))
			return;

		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
		m_SpinedReels[_ReelIndex]++;

		if(_Symbol.GetSymbolType() == ESymbolTypeTheMoneysTime.ST_SCATTER)
		{
			m_ScatterCount++;
		}

		int ReelCount = m_Reels.Length;
		// The reel is settled once all its visible rows have reported.
		if(m_SpinedReels[_ReelIndex] == SymbolsCount)
		{
			bool ExistScatter = false;
			for(int i = 0; i < SymbolsCount; i++)
			{
				if(m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeTheMoneysTime.ST_SCATTER)
				{
					ExistScatter = true;
					break;
				}
			}

			AudioClip SoundToPlay;
			// Counts the reels still to stop. Left-to-right with 5 reels, reel 1 leaves 3 reels
			// still to stop.
			int ReelsLeft = CheckType == ECheckPayLinesType.CPT_LeftToRight ? ReelCount - _ReelIndex - 1 : _ReelIndex;
			// The scatter sound plays only when this reel shows a scatter and 3 scatters are still
			// reachable. Its clip is picked by count, so the second scatter plays Scatters[1].
			if(!ExistScatter || m_ScatterCount + ReelsLeft < 3)
			{
				SoundToPlay = ReelStop;
			}
			else
			{
				SoundToPlay = Scatters[m_ScatterCount - 1];
			}

			m_Audio.PlayOneShot(SoundToPlay);
			// With 2 or more scatters and reels still moving, the remaining reels keep spinning,
			// staggered by half of ScatterSpinTime: with 1.5 s and 3 reels left they stop after
			// 1.5, 2.25 and 3.0 s. The bonus spin loop starts once the settle sound ends.
			if(m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
			{
				StartCoroutine(DelayAction(SoundToPlay.length, () =>
				                           {
												m_Audio.Stop();
												m_Audio.PlayOneShot(ReelSpinBonus);
																			}));
				float DelayTime = ScatterSpinTime;
				for(int i = 1; i <= ReelsLeft; i++)
				{
					m_Reels[CheckType == ECheckPayLinesType.CPT_LeftToRight ? _ReelIndex + i : _ReelIndex - i].ContinueSpin(DelayTime, ScatterSpinSpeed);
					DelayTime += ScatterSpinTime / 2;
				}
				m_CanContinueSpin = false;
			}
		}
	}

	/// <summary>
	/// When the last symbol stops, scoring waits for the length of the stop clip so the sound
	/// finishes first. It then hides the stop button.
	/// </summary>
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolTheMoneysTime _Symbol)
	{
		m_SpinedSymbolsCount--;

		if(m_SpinedSymbolsCount <= 0)
		{
			m_Audio.Stop();
			StartCoroutine(DelayAction(ReelStop.length, () =>
			                           {
											CheckPayLines();
											StopSpinButton.gameObject.SetActive(false);
											m_CanShowStopSpinButton = false;
						                }));
		}
	}

	//Bonus Game event
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool BonusGameActive = _IsBonusGameActive;
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates(); 

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_IsAutoSpin = false;

		if(_IsBonusGameFinished)
		{
			m_WasBonusGamePlaing = true;
			SetBonusIconType(ESymbolTypeTheMoneysTime.ST_INVALID);
			PlayWaitingTakeWon();
			return;
		}

		if(BonusGameActive)
		{
			float DeltaTime = CheckBonusGameIcon();
			StartCoroutine(DelayAction(DeltaTime, () =>
			                           {
												StartSpin();
						                }));
		}
		else
		{
			StartSpin();
		}
	}

	//Risk game event
	public void OnRiskGameCardSelected()
	{
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}
	
	/// <summary>
	/// A loss zeroes the win and leaves only the close button. A win doubles it, for example 40 to
	/// 80. A dead heat keeps the sum and re-enables take.
	/// </summary>
	public void OnRiskGameFinished(ERiskResult _Result)
	{
		RiskButton.interactable = true;
		
		if(_Result == ERiskResult.RR_Lost)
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
			if(_Result != ERiskResult.RR_DeadHeat)
			{
				m_WinSum = m_WinSum * 2;
				WinText.text = m_WinSum.ToString();
				SetTournamentsWin(m_WinSum);
				SavePlayerStates();
				m_Audio.PlayOneShot(RiskWon);
			}
		}
	}

	public void OnRiskGameHided()
	{
		CheckCredits();
		CheckTournamentsGame();
	}

	//SlotMachine menu
	public override void ExitToLobby()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () =>
		                           {
										if(m_AdsSystem != null) m_AdsSystem.Shutdown();
										SceneManager.LoadScene("Lobby"); 
					                }));
	}

	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () =>
		                           {
										if(m_AdsSystem != null) m_AdsSystem.Shutdown();
										// Records this slot's scene name so the free-credits scene
										// can return to it.
										UserManager.Instance.SetPreviorsScene("Slot1");
										SceneManager.LoadScene("FreeCredits");
					                }));
	}

	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () =>
		                           {
										if(m_AdsSystem != null) m_AdsSystem.Shutdown();
										SceneManager.LoadScene("TournamentsMenu"); 
					                }));
	}

	/// <summary>
	/// The four step methods pass values that may be out of range; SetActivePayLinesCount and
	/// SetBetLineIndex reject those.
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
	/// Debug shortcut that forces one bonus spin. The panel gets the previous flag so it can tell a
	/// fresh entry from a retrigger, and tournament UI is hidden only on a fresh entry.
	/// </summary>
	public void OnCheatBonusButtonClick()
	{
		m_BonusSpinCount = 1;
		m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
		if(m_IsTournamentActive && !m_IsBonusGameActive)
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
		if(IsButtonClickEnabled())
		{
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();
			m_MenuInfo.ShowInfoMenu();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(InfoClose);
		}
	}
	
	/// <summary>
	/// Only sets the flag. The next automatic spins are chained from CheckPayLines and
	/// HideWonEffect once the current result has been handled.
	/// </summary>
	public void OnAutoButtonClick()
	{
		if(IsButtonClickEnabled())
		{
			m_IsAutoSpin = true;
			AutoButton.gameObject.SetActive(false);
			StopAutoButton.gameObject.SetActive(true);
			SpinButton.interactable = false;
			StopSpinButton.gameObject.SetActive(false);
			m_CanShowStopSpinButton = false;
			m_ButtonsAudio.PlayOneShot(AutoStart);
		}
	}

	public void OnStopAutoButtonClick()
	{
		if(IsButtonClickEnabled())
		{
			m_IsAutoSpin = false;

			// If won lines are still cycling, a win is pending, so take and risk are offered in
			// place of the auto button.
			if(m_IsWonEffectEnabled)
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

	/// <summary>
	/// Any open risk game is closed first, then the blinking stops and the win is banked. A video
	/// ad may follow if a bonus round just ended.
	/// </summary>
	public void OnTakeButtonClick()
	{
		if(IsButtonClickEnabled())
		{
			if(m_IsRiskGameActive)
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
	
	/// <summary>
	/// Unlike most handlers this one does not go through the click throttle. It stops the won-line
	/// display before the risk panel opens.
	/// </summary>
	public void OnRiskButtonClick()
	{
		m_IsRiskGameActive = true;
		StopWaitingEfect();
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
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
		TakeButton.gameObject.SetActive(false);
		TakeButton.interactable = true;
		TryShowVideoAds();
	}

	/// <summary>
	/// Banks the pending win, for example 950 credits plus 50 becomes 1000. It then checks
	/// affordability and whether the tournament may continue, even when nothing was won.
	/// </summary>
	private void TakeWin()
	{
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_Credits += m_WinSum;
		if(m_WinSum > 0)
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

	/// <summary>
	/// Counts the pending win as spendable, lowers the bet index until bet times lines fits, then
	/// lowers the line count. With credits 50, bets [1,2,5] at index 2 and 20 lines, index 2 costs
	/// 100 and index 1 costs 40, so the bet drops to index 1 and 20 lines stay. With 0 credits no
	/// line count fits, so GameOver runs.
	/// </summary>
	private bool CheckCredits()
	{
		if(m_IsTournamentActive)
			return true;

		bool IsCreditsEnabled = false;
		int WinCredits = m_Credits + m_WinSum;

		for(int i = m_BetLineIndex; i >= 0; i--)
		{
			if(i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= WinCredits)
			{
				m_BetLineIndex = i;
				break;
			}
		}
		
		for(int i = m_ActivePayLinesCount; i >= 1; i--)
		{
			if(GetBet() * i <= WinCredits)
			{
				m_ActivePayLinesCount = i;
				IsCreditsEnabled = true;
				break;
			}
		}

		UpdateBetLineControls();
		if(IsCreditsEnabled == false) 
		{
			GameOver();
			return false;
		}

		return true;
	}

	/// <summary>
	/// Disables every control and shows the game-over menu, or the tournament-over menu with the
	/// final score.
	/// </summary>
	public void GameOver()
	{
		InfoButton.interactable	= false;
		AutoButton.gameObject.SetActive(false);
		AutoButton.interactable = false;
		StopAutoButton.gameObject.SetActive(false);
		RiskButton.interactable = false;
		DecBetLineButton.interactable = false;
		IncBetLineButton.interactable		= false;
		DecLinesButton.interactable			= false;
		IncLinesButton.interactable			= false;
		TakeButton.interactable	= false;
		SpinButton.interactable			= false;
		StopSpinButton.interactable		= false;
		m_ButtonsAudio.PlayOneShot(InfoClose);

		if(!m_IsTournamentActive)
		{
			m_MenuInfo.ShowGameOverMenu();
		}
		else
		{
			m_TournamentGame.GameOver();
			m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
		}
	}

	/// <summary>
	/// The count must be between 1 and the number of pay lines. The lines that were active are
	/// hidden before the new range is shown.
	/// </summary>
	private void SetActivePayLinesCount(int _Count)
	{
		if(IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
		{
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();
			for(int i = 0; i < m_ActivePayLinesCount; i++)
			{
				m_PayLines[i].HideLine();
			}
			m_ActivePayLinesCount = _Count;
			for(int i = 0; i < m_ActivePayLinesCount; i++)
			{
				m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
			}
			UpdateBetLineControls();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(Lines);
			SavePlayerStates();
		}
	}

	private void SetBetLineIndex(int _Index)
	{
		if(IsButtonClickEnabled() && _Index >= 0 && _Index < BetLineConfig.Length)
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

	/// <summary>
	/// Raises are allowed only when affordable from current credits, not counting a pending win.
	/// All changes wait until the machine is idle with no pending win, and lines past the active
	/// count are hidden.
	/// </summary>
	private void UpdateBetLineControls()
	{
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = GetBet().ToString();

		bool IsCanIncLines = m_ActivePayLinesCount < m_PayLines.Length
			&& GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
		bool IsCanIncBet = m_BetLineIndex <  BetLineConfig.Length - 1 
			&& GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;
		bool IsControlsEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
		IncLinesButton.interactable = IsControlsEnabled && IsCanIncLines;
		IncBetLineButton.interactable = IsControlsEnabled && IsCanIncBet;
		DecLinesButton.interactable = IsControlsEnabled && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = IsControlsEnabled && m_BetLineIndex > 0;

		for(int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
		{
			m_PayLines[i].HideLine();
		}
	}

	/// <summary>
	/// Tournament play hides the base bet and credit controls and every pay line.
	/// </summary>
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

		if(!_IsVisible)
		{
			for(int i = 0; i < m_PayLines.Length; i++)
			{
				m_PayLines[i].HideLine();
			}
		}
	}

	private void TryUpdateMenuInfo()
	{
		if(m_MenuInfo.isActiveAndEnabled)
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
	}

	/// <summary>
	/// Centres the grid on the origin using integer halves. With 5 reels and 3 rows, cell (0,0)
	/// maps to (-2.8, -1.29) and cell (4,2) to (2.8, 1.29).
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
	}

	/// <summary>
	/// Each call for a row takes the next slot and alternates around the centre. Counter values
	/// 0,1,2,3,4 give steps 0,-1,1,-2,2, times 0.258. The counters are zeroed only in InitPayLines.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float LabelYOffset = CellSize.y / LabelOnSymbol;
		int Offset = m_LeftLabelPositionYOffsets[_SymbolIndex];
		m_LeftLabelPositionYOffsets[_SymbolIndex] = Offset + 1;

		if((Offset % 2) != 0)	Offset = (-Offset) - 1;
		return (Offset / 2 * LabelYOffset);
	}

	/// <summary>
	/// Same slot sequence as the left labels, kept in a separate counter per row.
	/// </summary>
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float LabelYOffset = CellSize.y / LabelOnSymbol;
		int Offset = m_RightLabelPositionYOffsets[_SymbolIndex];
		m_RightLabelPositionYOffsets[_SymbolIndex] = Offset + 1;

		if((Offset % 2) != 0) Offset = (Offset * -1) - 1;
		return (Offset / 2 * LabelYOffset);
	}

	//Win checking
	private void CheckPayLines()
	{
		int BetMul = IsBonusGameActive() ? 3 : 1;

		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		m_WonLines.Clear();
		for(int n = 0; n < m_ActivePayLinesCount; n++)
		{
			List<int> PayCells = new List<int>();
			List<CSymbolTheMoneysTime> PaySymbols = new List<CSymbolTheMoneysTime>();
			List<int> WildPayCells = new List<int>();
			List<CSymbolTheMoneysTime> WildPaySymbols = new List<CSymbolTheMoneysTime>();

			Vector2[] Cells = PayLinesConfig.GetLineCells(n);
			int Count = Cells.Length;

			int StartIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : Count - 1;
			bool IsWildContain = false;

			// The run starts at the first cell in scan direction. A leading wild leaves the run
			// type open (ST_INVALID) until a normal symbol fixes it.
			CSymbolTheMoneysTime LastSymbol = m_Symbols[(int)Cells[StartIndex].x, (int)Cells[StartIndex].y];
			ESymbolTypeTheMoneysTime LastType = LastSymbol.GetSymbolType();
			ESymbolTypeTheMoneysTime CurrentType  = LastType != ESymbolTypeTheMoneysTime.ST_WILD ? LastType : ESymbolTypeTheMoneysTime.ST_INVALID;

			PayCells.Add(StartIndex);
			PaySymbols.Add(LastSymbol);
			if(LastType == ESymbolTypeTheMoneysTime.ST_WILD)
			{
				WildPayCells.Add(StartIndex);
				WildPaySymbols.Add(LastSymbol);
				IsWildContain = true;
			}

			for(int i = 1; i < Cells.Length; i++)
			{
				int Index = CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : StartIndex - i;

				CSymbolTheMoneysTime Symbol = m_Symbols[(int)Cells[Index].x, (int)Cells[Index].y];
				ESymbolTypeTheMoneysTime SymbolType = Symbol.GetSymbolType();
				// Besides the existing rule, a line that begins with a scatter stops after its
				// first cell.
				if(SymbolType == ESymbolTypeTheMoneysTime.ST_SCATTER || CurrentType == ESymbolTypeTheMoneysTime.ST_SCATTER || 
				   (CurrentType != ESymbolTypeTheMoneysTime.ST_INVALID && CurrentType != SymbolType && SymbolType != ESymbolTypeTheMoneysTime.ST_WILD)) //если встречается скаттер или символ отличный от этого и wild
				{
					break;
				}

				if(SymbolType != ESymbolTypeTheMoneysTime.ST_WILD)
				{
					CurrentType = SymbolType;
					// LastSymbol is the last non-wild in the run, or the first cell on an all-wild
					// run; its minimum size and cost decide the line win.
					LastSymbol = Symbol;
				}
				else
				{
					IsWildContain = true;
				}

				PayCells.Add(Index);
				PaySymbols.Add(Symbol);

				// Any non-wild after the first cell empties the wild run for good. So an all-wild
				// line keeps every cell, while a mixed line leaves nothing in WildPayCells.
				if(WildPayCells.Count == i && SymbolType == ESymbolTypeTheMoneysTime.ST_WILD)
				{
					WildPayCells.Add(Index);
					WildPaySymbols.Add(Symbol);
				}
				else
				{
					WildPayCells.Clear();
					WildPaySymbols.Clear();
				}

				LastType = SymbolType;
			}

			int WinCellsCount = PayCells.Count;
			int MinSize = LastSymbol.GetMinSize();
			int WildSize = WildPayCells.Count;
			// With no wild run, MaxWildSize stays at the reel count, so only the normal run can
			// qualify.
			int MaxWildSize = GetReelsCount();
			if(WildSize > 0)
				MaxWildSize = WildPaySymbols[0].GetMinSize();

			if(WinCellsCount >= MinSize ||  WildSize >= MaxWildSize)
			{
				// Any wild in the run doubles the line. For example, A W A with cost 5 for 3 cells
				// and bet 2 in the base game pays 5 × 2 × 2 × 1 = 20.
				int IsWildMul = !IsWildContain ? 1 : 2;
				int Win = LastSymbol.GetCost(WinCellsCount) * GetBet() * IsWildMul * BetMul;
				int WildWin = 0;
				if(WildSize != 0) //Если на данной линии существует wild, то высчитываем его выигрыш
				{
					WildWin = WildPaySymbols[0].GetCost(WildSize) * GetBet() * BetMul;
				}

				// The bigger of the normal run and the wild-only run is paid; a tie goes to the
				// wild run.
				if(Win > WildWin)
				{
					float EffectTime = WonEffectTime;
					EWonType WonEffectType = EWonType.WT_BASE;
					AudioClip Sound = IconsWonShort[(int)LastSymbol.GetSymbolType()];

					if(WinCellsCount > ShortWonEffectIconCount && WinCellsCount < ExtraWonEffectIconCount)
					{
						EffectTime = WonEffectTime;
						WonEffectType = EWonType.WT_BASE;
						Sound = IconsWonMiddle[(int)LastSymbol.GetSymbolType()];
					}
					else if(WinCellsCount >= ExtraWonEffectIconCount)
					{
						EffectTime = ExtraWonEffectTime;
						WonEffectType = EWonType.WT_EXTRA;
						Sound = IconsWonLong[(int)LastSymbol.GetSymbolType()];
					}

					// Greys the whole grid only before the first win entry is added, because the
					// call checks that the won list is still empty.
					SetGreyscaleIconMode();
					foreach(CSymbolTheMoneysTime Symbol in PaySymbols)
					{
						Symbol.ShowWonEffect(WonEffectType);
					}

					m_WonLines.Add(new CWonLineTheMoneysTime(Win, m_PayLines[n], PayCells, PaySymbols, EffectTime, WonEffectType, m_Audio, Sound));
					m_WinSum += Win;
				}
				else
				{
					SetGreyscaleIconMode();
					AudioClip Sound = IconsWonShort[11];
					if(WildSize > ShortWonEffectIconCount && WildSize < ExtraWonEffectIconCount)
					{
						Sound = IconsWonMiddle[11];
					}
					else if(WildSize >= ExtraWonEffectIconCount)
					{
						Sound = IconsWonLong[11];
					}

					foreach(CSymbolTheMoneysTime Symbol in PaySymbols)
					{
						Symbol.ShowWonEffect(EWonType.WT_BASE);
					}

					// The entry keeps only the wild run's cells and symbols, while the base effect
					// above was started on every symbol in the run.
					m_WonLines.Add(new CWonLineTheMoneysTime(WildWin, m_PayLines[n], WildPayCells, WildPaySymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, Sound));
					m_WinSum += WildWin;
				}
			}
		}

		//Check scatter symbols
		List<Vector2> ScatterCells = new List<Vector2>();
		// These indexes are just 0 to n-1 in the order found, not grid positions.
		List<int> ScatterIndexes = new List<int>();
		List<CSymbolTheMoneysTime> ScatterSymbols = new List<CSymbolTheMoneysTime>();
		int ScatterCount = 0;
		// Scatters pay anywhere on the grid, regardless of pay lines or direction.
		for(int i = 0; i < ReelsCount; i++)
		{
			for(int j = 0; j < SymbolsCount; j++)
			{
				CSymbolTheMoneysTime Symbol = m_Symbols[i,j];
				if(Symbol.GetSymbolType() == ESymbolTypeTheMoneysTime.ST_SCATTER)
				{
					ScatterCells.Add(new Vector2(i, j));
					ScatterSymbols.Add(Symbol);
					ScatterIndexes.Add(ScatterCount++);
				}
			}
		}
		if(ScatterSymbols.Count > 0 && ScatterSymbols[0].GetMinSize() <= ScatterCount) //Если есть скаттер и он не меньше минимального значения выигрыша
		{
			SetGreyscaleIconMode();
			CPayLine PayLine = CreateScatterLine(ScatterCells);
			// The scatter win uses the total bet: cost 2 at bet 1 over 20 lines in the base game
			// pays 40.
			int Win = ScatterSymbols[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount * BetMul;
			AudioClip Sound = ScatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;
			// Three or more scatters make a scatter entry that later opens the bonus round, so
			// take and risk are locked until then.
			if(ScatterCount >= 3)
			{
				m_WonLines.Add(new CWonLineTheMoneysTime(Win, PayLine, ScatterIndexes, ScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, Sound));
				TakeButton.interactable = false;
				RiskButton.interactable = false;
			}
			else
			{
				m_WonLines.Add(new CWonLineTheMoneysTime(Win, PayLine, ScatterIndexes, ScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, Sound));
				foreach(CSymbolTheMoneysTime Symbol in ScatterSymbols)
				{
					Symbol.ShowWonEffect(EWonType.WT_BASE);
				}
			}

			// Wins are added rather than assigned, so bonus spins pile into one sum until it is
			// taken or lost.
			m_WinSum += Win;
		}

		//Win ShowUp
		WinText.text = m_WinSum.ToString();
		SetTournamentsWin(m_WinSum);
		SavePlayerStates();


		// A failed credit check has already shown game over, so nothing more happens.
		if(!m_IsTournamentActive && !CheckCredits())
			return;
		if(m_IsBonusGameActive)
		{
			m_BonusGame.SetWinText(m_WinSum);
		}

		if(m_WonLines.Count == 0 && !CheckTournamentsGame())
		{
			return;
		}

		if(!m_IsAutoSpin)
		{
			SpinButton.interactable = true;		
			AutoButton.gameObject.SetActive(false);
		}

		// With wins, effects begin cycling. With none, a bonus round continues or ends, and
		// auto-spin banks and spins again after AutoSpinTimeout.
		if(m_WonLines.Count > 0)
		{
			if(!m_IsAutoSpin)
			{
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}
			m_IsWonEffectShowFirstTime =  true;
			ShowAllWonEffects();
		}
		else if(m_IsBonusGameActive)
		{
			float DeltaTime = CheckBonusGameIcon();
			StartCoroutine(DelayAction(DeltaTime, () =>
			                           {
												OnBonusEffectFinished();
						                }));
		}
		else if(m_IsAutoSpin)
		{
			TakeWin();
			StartCoroutine(DelayAction(AutoSpinTimeout, () =>
			                           {
											StartSpin();
						                }));
		}
	}

	//Won effects
	private void SetGreyscaleIconMode()
	{
		if(m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
		{
			CSymbolTheMoneysTime[,] Symbols = m_Symbols;
			int RowsCount = Symbols.GetLength(0);
			int ColumnsCount = Symbols.GetLength(1);

			for(int Row = 0; Row < RowsCount; Row++)
			{
				for(int Column = 0; Column < ColumnsCount; Column++)
				{
					CSymbolTheMoneysTime Symbol = Symbols[Row, Column];
					if(Symbol != null)
					{
						Symbol.SetGrayScaleMode();
					}
				}
			}
		}
	}

	/// <summary>
	/// Restarts the cycle at the first won line, pausing bonus music while the wins play.
	/// </summary>
	private void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0;
		m_WonLinesIndex = 0;
		if(m_IsBonusGameActive)
		{
			m_BonusBackAudio.Pause();
		}
		
		ShowWonEffect();
	}

	/// <summary>
	/// Clears every outline, label color and symbol effect. It also hides each recorded won line,
	/// skipping that step while the list is still null during Init.
	/// </summary>
	private void HideAllWonEffects()
	{
		if(m_Audio.isPlaying)
		{
			m_Audio.Stop();
		}

		foreach(CPayLine PayLine in m_PayLines)
		{
			PayLine.HideOutLines();
			PayLine.SetLabelBaseColor();
		}
		
		CSymbolTheMoneysTime[,] Symbols = m_Symbols;
		int RowsCount = Symbols.GetLength(0);
		int ColumnsCount = Symbols.GetLength(1);
		
		for(int Row = 0; Row < RowsCount; Row++)
		{
			for(int Column = 0; Column < ColumnsCount; Column++)
			{
				CSymbolTheMoneysTime Symbol = Symbols[Row, Column];
				if(Symbol != null)
				{
					Symbol.SetBaseColor();
					Symbol.HideWonEffect();
				}
			}
		}

		if(m_WonLines == null)
			return;
		
		foreach(CWonLineTheMoneysTime  WonLine in m_WonLines)
		{
			WonLine.HideWonEffect(false);
		}
	}

	/// <summary>
	/// The first pass uses each line's own time and later passes use WonEffectShowSecondTime. A
	/// scatter entry clears all symbol effects first so only the scatters stand out.
	/// </summary>
	private void ShowWonEffect()
	{
		SetDarkColor();
		
		CWonLineTheMoneysTime WotLine =	m_WonLines[m_WonLinesIndex];
		m_EffectTimeout = m_IsWonEffectShowFirstTime ? WotLine.GetShowTime() : WonEffectShowSecondTime;
		if(WotLine.IsScatter())
		{
			CSymbolTheMoneysTime[,] Symbols = m_Symbols;
			int RowsCount = Symbols.GetLength(0);
			int ColumnsCount = Symbols.GetLength(1);
			
			for(int Row = 0; Row < RowsCount; Row++)
			{
				for(int Column = 0; Column < ColumnsCount; Column++)
				{
					Symbols[Row, Column].HideWonEffect();
				}
			}
		}
		WotLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

	/// <summary>
	/// Called from Update when a line's time is up; it moves on to the next entry. After the last
	/// one, the result is acted on.
	/// </summary>
	private void HideWonEffect()
	{
		m_WonEffectTime = 0;
		bool IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);
		m_WonLinesIndex++;
		if(m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect();
			return;
		}

		m_IsWonEffectEnabled = false;
		bool IsFrist = m_IsWonEffectShowFirstTime;
		m_IsWonEffectShowFirstTime = false;
		m_WonLinesIndex = 0;
		foreach(CPayLine PayLine in m_PayLines)
		{
			PayLine.HideOutLines();
			PayLine.SetLabelBaseColor();
		}

		if(m_IsBonusGameActive)
		{
			m_BonusBackAudio.Play();
		}

		// Scatter entries are appended after line wins, so this checks the last entry shown.
		// Entering sets BonusSpinCount spins, and a retrigger adds them, so 3 left becomes 13.
		if(IsScatter) //Если среди последнего вывода линий был скаттер, то показываем окно бонусной игры
		{			
			SetDarkColor();
			if(!m_IsBonusGameActive)
			{
				m_BonusSpinCount = BonusSpinCount;
			}
			else
			{
				m_BonusSpinCount += BonusSpinCount;
			}
			m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
			if(m_IsTournamentActive && !m_IsBonusGameActive)
			{
				m_TournamentGame.SetUIVisible(false, true);
			}
			m_IsBonusGameActive = true;
			SavePlayerStates();
		}
		else if(m_IsBonusGameActive)
		{
			float DeltaTime = CheckBonusGameIcon();
			StartCoroutine(DelayAction(DeltaTime, () =>
			                           {
												OnBonusEffectFinished();
						                }));
		}
		else if(m_IsAutoSpin)
		{
			// Auto play banks the win and continues only if the tournament still allows play.
			TakeWin();
			if(CheckTournamentsGame())
			{
				StartCoroutine(DelayAction(AutoSpinTimeout, () =>
				                           {
												StartSpin();
							                }));
			}
		}
		else
		{
			// Manual play loops the effects again with the shorter time, and starts the blinking
			// only after the first pass.
			ShowAllWonEffects();
			if(IsFrist)
			{
				PlayWaitingTakeWon();
			}
		}
	}

	/// <summary>
	/// Symbols darken only in dark-color mode, while pay line labels darken in either mode.
	/// </summary>
	private void SetDarkColor()
	{
		if(m_CheatEffectType == EEffectType.ET_DarkColor)
		{
			CSymbolTheMoneysTime[,] Symbols = m_Symbols;
			int RowsCount = Symbols.GetLength(0);
			int ColumnsCount = Symbols.GetLength(1);
			
			for(int Row = 0; Row < RowsCount; Row++)
			{
				for(int Column = 0; Column < ColumnsCount; Column++)
				{
					Symbols[Row, Column].SetDarkColor();
				}
			}
		}
		
		foreach(CPayLine PayLine in m_PayLines)
		{
			PayLine.SetLabelDarkColor();
		}
	}

	//Tournament time
	public override void OnTournamentTimeFinushed()
	{
		if(m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
		{
			CheckTournamentsGame();
		}
	}
	
	//Bonus Game
	private void FinishBonusGame()
	{
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		m_BonusSpinCount = 0;
		TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}

	//Game logic
	private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);

		_Callback();
	}

	/// <summary>
	/// Saves state and returns a zero delay, so callers continue on a following frame.
	/// </summary>
	private float CheckBonusGameIcon()
	{		
		SavePlayerStates();	
		return 0;
	}

	/// <summary>
	/// Runs the next bonus spin while any remain, otherwise closes the round.
	/// </summary>
	private void OnBonusEffectFinished()
	{
		if(m_BonusSpinCount > 0)
		{
			StartSpin();
		}
		else
		{
			FinishBonusGame();
		}
	}

	//Waiting effect
	private void PlayWaitingTakeWon()
	{
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}

	/// <summary>
	/// Schedules four sprite swaps over one cycle, at 0, 0.5, 1.0 and 1.5 s with the default 2 s.
	/// Even steps light take and odd steps light risk, and the method reschedules itself while
	/// waiting is enabled.
	/// </summary>
	private void PlayWaitingEffect()
	{
		if(m_IsWaitingEnabled)
		{
			int Count = 4;
			float Time =0 ;
			for(int i = 0; i < Count; i++)
			{
				Time = PlayWaitingEffectTime / Count * i;
				// Declared inside the loop so each scheduled callback keeps its own value.
				bool IsTakeEnabled = i % 2 == 0;
				StartCoroutine(DelayAction(Time, () =>
				                           {
												SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
							                }));	
			}

			m_Audio.PlayOneShot(WaitingTakeWon);
			m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () =>
			                           {
											PlayWaitingEffect();
						                }));	
		}
	}

	/// <summary>
	/// Sprites are reset to enabled before the flag is cleared, because SetTakeRiskButtonSprite
	/// ignores calls once waiting is off. Swaps still pending then do nothing.
	/// </summary>
	private void StopWaitingEfect()
	{
		SetTakeRiskButtonSprite(true, true);
		if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
		m_IsWaitingEnabled = false;
	}

	private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		if(m_IsWaitingEnabled)
		{
			TakeButton.image.sprite = _IsTakeEnabled ?  TakeButtonEnabledSprite : TakeButtonDisabledSprite;
			RiskButton.image.sprite =  _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
		}
	}

	/// <summary>
	/// Outside tournaments the bonus fields go to ObscuredPrefs and the rest through UserManager.
	/// In a tournament, everything goes to the tournament record.
	/// </summary>
	public override void SavePlayerStates()
	{
		if(!m_IsTournamentActive)
		{
			ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
			ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
			ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);
			ObscuredPrefs.Save();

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

	/// <summary>
	/// Missing keys fall back to defaults: DefaultCredits, DefaultBetIndex, no win, no bonus.
	/// Tournament play starts from DefaultCredits at bet index 0 with the tournament's bet and
	/// saved progress.
	/// </summary>
	private void LoadPlayerStates()
	{
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
		if(!m_IsTournamentActive)
		{
			m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
			m_ActivePayLinesCount =	UserManager.Instance.MaxLines;
			m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ?	ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
			m_WinSum = ObscuredPrefs.HasKey("WinSum") ?	ObscuredPrefs.GetInt("WinSum") : 0;
			m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
			m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType") ? -1 : ObscuredPrefs.GetInt("BonusIconType");
			m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
		}
		else
		{
			CCurrentTournamentData TournamentData = UserManager.Instance.GetCurrentTournament();

			m_Credits = DefaultCredits;
			m_ActivePayLinesCount =	UserManager.Instance.MaxLines;
			m_BetLineIndex = 0;
			m_TournamentBet = TournamentData.m_Bet;
			m_WinSum = TournamentData.m_WinSum;
			m_IsBonusGameActive = TournamentData.m_IsBonusGameActive;
			m_BonusIconType = TournamentData.m_BonusIconType;
			m_BonusSpinCount = TournamentData.m_BonusSpinCount;

			m_TournamentGame.LoadPlayerStates(TournamentData.m_ID, TournamentData.m_Score, TournamentData.m_SpinCount, TournamentData.m_TimeLeft);
		}
	}

	/// <summary>
	/// Shows at most one video per finished bonus round, because the flag is cleared before the ad.
	/// </summary>
	private void TryShowVideoAds()
	{
		if(m_WasBonusGamePlaing)
		{
			m_WasBonusGamePlaing = false;
			if(m_AdsSystem != null)
				m_AdsSystem.ShowVideo();
		}
	}

	/// <summary>
	/// An accepted click restarts the timer, so a second click within ButtonDisabledTime (0.3 s) is
	/// ignored.
	/// </summary>
	private bool IsButtonClickEnabled()
	{
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
			return false;

		m_ButtonDisabledTimeout = 0;
		return true;
	}

	//Tournaments game
	private void SetTournamentsWin(int _Win)
	{
		if(m_IsTournamentActive)
		{
			m_TournamentGame.SetWin(_Win);
		}
	}

	private void AddTournamentsScore(int _Score)
	{
		if(m_IsTournamentActive)
		{
			m_TournamentGame.AddScore(_Score);
		}
	}

	/// <summary>
	/// A tournament that can no longer continue stops auto-spin and ends the game, but a running
	/// bonus round is let finish first.
	/// </summary>
	private bool CheckTournamentsGame()
	{
		if(m_IsTournamentActive && !m_IsBonusGameActive &&!m_TournamentGame.CanContinueGame())
		{
			m_IsAutoSpin = false;
			GameOver();
			return false;
		}

		return true;
	}
}
