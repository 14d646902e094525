/*
 * Runs a slot-machine scene from saved state through spins, scoring, win display, the bonus round
 * and the double-or-nothing risk game. Start loads credits, bet and bonus state from prefs, or
 * from the current tournament. Init then builds paylines, both reel sets and the symbol grid, and
 * resumes a saved bonus round. StartSpin charges the bet or counts down a free spin and launches
 * each reel. The reels call back into OnSymbolFinished as symbols land and OnSymbolStopped as they
 * stop, and the last stop leads to CheckPayLines, which fills m_WonLines and m_WinSum. Update's
 * timer then cycles the won lines through ShowWonEffect and HideWonEffect, and the end of a cycle
 * opens the bonus panel, starts the next free or auto spin, or waits for Take or Risk. Most state
 * changes are persisted through SavePlayerStates, to ObscuredPrefs and UserManager, or to the
 * tournament game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineEmperorOfChina : CSlotMachineBase
{
	/// <summary>
	/// Grid spacing in world units. CoordToPos multiplies centred cell coordinates by it, and the
	/// label offset methods split its height into LabelOnSymbol steps.
	/// </summary>
	public static Vector2			CellSize						= new Vector2(1.395f, 1.28f);
	/// <summary>
	/// Label slots per symbol height. With CellSize.y 1.28, each label step is 1.28 / 5 = 0.256.
	/// </summary>
	public static int				LabelOnSymbol					= 5;

	// PUBLIC VARIABLE
	public ECheckPayLinesType		CheckType;
	/// <summary>
	/// Index into BetLineConfig, used when no saved BetIndex key exists.
	/// </summary>
	public int						DefaultBetIndex;

	/// <summary>
	/// Base and bonus reel sets. InitReels initialises both, and SetCurrentReel shows one set and
	/// points m_Reels at it.
	/// </summary>
	public CReelEmperorOfChina[]	BaseReel;
	public CReelEmperorOfChina[]	BonusReel;
	public CPayLine					PayLineBase;
	public CPayLineConfig			PayLinesConfig;

	public CMenuInfo				m_MenuInfo;
	public Image		    		BaseUIPanelImage;
	public Text						LinesText;
	public Text						CreditsText;
	public Text						BetText;
	public Text						BetLineText;
	public Text						WinText;
	public Button                   InfoButton;
	public Button					AutoButton;
	public Button					StopAutoButton;
	public Button                   RiskButton;
	public Button                   CloseRiskButton;
	public Button                   DecBetLineButton;
	public Button                   IncBetLineButton;
	public Button                   DecLinesButton;
	public Button                   IncLinesButton;
	public Button					TakeButton;
	public Button                   SpinButton;
	public Button					StopSpinButton;

    public Sprite                   TakeButtonEnabledSprite;
    public Sprite                   TakeButtonDisabledSprite;
    public Sprite                   RiskButtonEnabledSprite;
    public Sprite                   RiskButtonDisabledSprite;

	/// <summary>
	/// Per-line bet values indexed by m_BetLineIndex; the total stake is the entry times the active
	/// line count. In tournaments GetBetByIndex returns m_TournamentBet instead.
	/// </summary>
	public int[]					BetLineConfig;
	public CBonusGameEmperorOfChina	m_BonusGame;
	public CRiskGameEmperorOfChina	m_RiskGame;

	public AudioClip				ReelSpin;
	public AudioClip				ReelSpinBonus;
	public AudioClip				ReelStop;

	public AudioClip				AutoStart;
	public AudioClip				AutoStop;
	public AudioClip				BackClose;
	public AudioClip				Bet;
	public AudioClip				InfoClose;
	public AudioClip				InfoNext;
	public AudioClip				Lines;
	public AudioClip				TakeWon;
	public GameObject				ButtonsAudio;

	public List<AudioClip>			Scatters;
	public List<AudioClip>			IconsWonShort;
	public List<AudioClip>			IconsWonMiddle;
	public List<AudioClip>			IconsWonLong;
	public AudioClip				IconsWonScatter;
	public AudioClip				IconsWonScatterLong;
	public AudioClip				RiskWon;
	public AudioClip				RiskLost;
	public AudioClip				WaitingTakeWon;

	public int						DefaultCredits					= 1000;
	public float					SpinSpeed						= 0.5f;
	public float					SpinTime						= 2.0f;
	public float					ScatterSpinSpeed				= 0.7f;
	public float					ScatterSpinTime					= 1.5f;
	/// <summary>
	/// Bounds for each reel's random offset, replaced in Start by UserManager values. Random.Range
	/// with ints excludes the upper bound, so the defaults give offsets from -5 to 4.
	/// </summary>
	public int						RandMin							= -5;
	public int						RandMax							= 5;
	/// <summary>
	/// Percent chance per reel during bonus spins: a roll of 0 to 99 at or above this value swaps
	/// the offset for one from GetSpinOffsetWithoutScatter. The default 2 leaves that offset
	/// untouched on about 2 reel spins in 100.
	/// </summary>
	public int						ChanceGetScatterInBonusGame		= 2;
	public float					ReelDelayTime					= 0.4f;
	/// <summary>
	/// Seconds into a manual base spin before Update reveals the stop button.
	/// </summary>
	public float					ShowStopSpinButtonTimeOut		= 1.6f;
	/// <summary>
	/// Free spins granted when scatters trigger the bonus. A retrigger during the bonus adds this
	/// amount instead of resetting the count.
	/// </summary>
	public int						BonusSpinCount					= 10;
	public float					BonusSetingIconTimeout			= 0.25f;
	public float					BonusPlayEffectTimeout			= 0.3f;
	public float					AutoSpinTimeout					= 0.5f;
	public float					ExitTimeout						= 1.0f;
	public GameObject				BonusBackgroundGroup;
	public CAdsSystem				m_AdsSystem;
	public GameObject				DebugPanel;

	/// <summary>
	/// Run-length thresholds for win clips and effects: 2 or fewer symbols use the short clip, 3 or
	/// 4 use the middle clip, and 5 or more use the long clip with ExtraWonEffectTime.
	/// </summary>
	private int						ShortWonEffectIconCount			= 2;
	private int						ExtraWonEffectIconCount			= 5;
	/// <summary>
	/// Debounce window for button handlers. Update counts m_ButtonDisabledTimeout up to it, and
	/// IsButtonClickEnabled resets it.
	/// </summary>
	private float					ButtonDisabledTime				= 0.3f;
	/// <summary>
	/// Display time per won line on every pass after the first; the first pass uses each line's own
	/// show time.
	/// </summary>
	private float					WonEffectShowSecondTime			= 1.0f;
	private float					WonEffectTime					= 2.0f;
	private float					ExtraWonEffectTime				= 4.0f;
	private float					ScatterEffectTime				= 6.0f;

	/// <summary>
	/// The reel set in play, either m_Reels_Base or m_Reels_Bonus.
	/// </summary>
	private CReelEmperorOfChina[]	m_Reels;
	private CReelEmperorOfChina[]	m_Reels_Base;
	private CReelEmperorOfChina[]	m_Reels_Bonus;
	private CPayLine[]				m_PayLines;
	/// <summary>
	/// Landed symbols indexed [reel, row], filled by OnSymbolFinished. Cells stay null until the
	/// first spin lands, which is why some loops check for null.
	/// </summary>
	private CSymbolEmperorOfChina[,] m_Symbols;

	/// <summary>
	/// Sum of the symbol counts returned by each reel's StartSpin, decremented by OnSymbolStopped.
	/// A value of zero or less means no reel is moving.
	/// </summary>
	private int						m_SpinedSymbolsCount;
	/// <summary>
	/// Landed symbols per reel in the current spin. StartSpin zeroes every entry, and a reel counts
	/// as complete when its entry reaches SymbolsCount.
	/// </summary>
	private int[]					m_SpinedReels;
	/// <summary>
	/// Per-row counters that hand out successive label slots in GetLeft/RightLabelPositionYOffset.
	/// </summary>
	private int[]					m_LeftLabelPositionYOffsets;
	private int[]					m_RightLabelPositionYOffsets;

	/// <summary>
	/// Won lines from the last scoring pass, shown one at a time; m_WonLinesIndex is the line on
	/// display.
	/// </summary>
	private List<CWonLineEmperorOfChina> m_WonLines;
	private int						m_WonLinesIndex;
	/// <summary>
	/// While set, Update adds frame time to m_WonEffectTime and calls HideWonEffect once it passes
	/// m_EffectTimeout.
	/// </summary>
	private bool					m_IsWonEffectEnabled;
	private float					m_ButtonDisabledTimeout;
	private float					m_WonEffectTime;
	private float					m_EffectTimeout;
	/// <summary>
	/// Arms Update's countdown to show the stop button; it is cleared when the button appears or
	/// the spin ends.
	/// </summary>
	private bool					m_CanShowStopSpinButton;
	private float					m_ShowStopSpinButtonTime;
	/// <summary>
	/// True for the first display pass after a scoring; HideWonEffect clears it so later passes use
	/// the shorter per-line time.
	/// </summary>
	private bool					m_IsWonEffectShowFirstTime	= true;
	private bool					m_IsAutoSpin;
	/// <summary>
	/// Set when a bonus round finishes and cleared by each paid spin; TryShowVideoAds uses it up.
	/// </summary>
	private bool					m_WasBonusGamePlaing;
	private bool					m_IsRiskGameActive;
	private int						m_ScatterCount;
	/// <summary>
	/// Allows the scatter spin extension once per spin. StartSpin sets it, and OnSymbolFinished or
	/// StopSpin clears it.
	/// </summary>
	private bool					m_CanContinueSpin;

	/// <summary>
	/// Keeps PlayWaitingEffect rescheduling itself; m_WaitingEffect holds only the rescheduling
	/// coroutine.
	/// </summary>
	private bool					m_IsWaitingEnabled;
	private Coroutine				m_WaitingEffect;
	private float					PlayWaitingEffectTime			= 2.0f;

	/// <summary>
	/// Game values held in the anti-cheat library's obscured types and written out by
	/// SavePlayerStates.
	/// </summary>
	private ObscuredInt				m_Credits						= 0;
	private ObscuredInt				m_BetLineIndex					= 0;
	private ObscuredInt				m_ActivePayLinesCount			= 0;
	private ObscuredInt				m_WinSum						= 0;
	private ObscuredBool			m_IsBonusGameActive				= false;
	private ObscuredInt				m_BonusIconType					= -1;
	private ObscuredInt				m_BonusSpinCount				= 0;

	/// <summary>
	/// Not reassigned in this class; while it is ET_Grayscale, symbols are greyed and darkened
	/// during win display.
	/// </summary>
	private EEffectType				m_CheatEffectType				= EEffectType.ET_Grayscale;

	private AudioSource				m_Audio;
	private AudioSource				m_BonusBackAudio;
	[HideInInspector]
	public AudioSource				m_ButtonsAudio;

	// Tournaments
	public ObscuredBool				m_IsTournamentActive			= false;
	public CTournamentGame			m_TournamentGame;
	/// <summary>
	/// Fixed per-line bet used in tournaments, replaced in LoadPlayerStates by the tournament data.
	/// </summary>
	private int						m_TournamentBet					= 10;

	void Start()
	{
		if (m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}
		
		// Setup runs with vsync off and a 10 fps cap; Init ends by restoring vsync and raising the
		// cap to 40 fps.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 10;

		// Gives all four cameras the aspect ratio supplied by the base class.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;
		m_Audio = GetComponent<AudioSource>();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

		// Spin tuning comes from UserManager, overriding the inspector values.
		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

		// The key must be set before LoadPlayerStates reads any ObscuredPrefs value.
		ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

		// Loading must come first, because Init reads the bonus, credit, bet and tournament state
		// it sets.
		LoadPlayerStates();

		Init();
	}

	private void Init()
	{
		// Paylines and reels are created before the sub-games receive this controller, and before
		// any resumed spin needs m_PayLines and m_Reels.
		InitPayLines();
		InitReels();
		InitSymbols();
		m_BonusGame.Init(this);
		m_RiskGame.Init(this);
		m_TournamentGame.Init(this);
		m_MenuInfo.Init(this);

		// Tournaments hide the base bet, line and credit controls.
		SetBaseGameControlsVisible(!m_IsTournamentActive);

		// Resumes an interrupted bonus round. With no spins left, the flag is cleared and the
		// display switches back from the bonus reels that InitReels selected.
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

		// A win saved from an unfinished session is credited on load, for example 900 credits plus
		// a saved win of 40 gives 940. During a resumed bonus round the win stays pending.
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
		// Bonus spins cost nothing, so affordability is only checked outside the bonus round.
		if (!m_IsBonusGameActive)
		{
			CheckCredits();
		}

		// m_WonLines is first created here, after a resumed bonus spin may already have run
		// HideAllWonEffects; that method returns early on null for this reason.
		m_WonLines = new List<CWonLineEmperorOfChina>();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}

	void Update()
	{
		// Counts up to the debounce window and then stops, so IsButtonClickEnabled sees a value at
		// or above ButtonDisabledTime.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			m_ButtonDisabledTimeout += Time.deltaTime;
		}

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

		// Each won line stays on screen for m_EffectTimeout seconds before HideWonEffect moves to
		// the next one.
		if (m_IsWonEffectEnabled)
		{
            m_WonEffectTime += Time.deltaTime;
			if (m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect();
			}
		}
	}

	public void StartSpin()
	{
		// Clears the previous spin's scatter count, win display and extension permission before
		// any reel moves.
		m_ScatterCount = 0;
		m_CanContinueSpin = true;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		// Bonus spins spend a free spin, tournament spins are handled by the tournament game, and
		// base spins deduct the full stake. For example, a bet of 5 on 20 lines deducts 100.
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
		
		SpinButton.interactable = false;
		// The delayed stop button and the auto button are offered only on manual spins outside the
		// bonus round.
		if (!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0.0f;
			AutoButton.gameObject.SetActive(true);
		}
		m_SpinedSymbolsCount = 0;

		int ReelsCount = m_Reels.Length;
		for (int i = 0; i < ReelsCount; ++i)
		{
			// Reels start in checking order, so in right-to-left mode the last reel starts first.
			// Start delays grow by ReelDelayTime per reel: 0, 0.4, 0.8 and so on.
			int ReelIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : (ReelsCount - 1 - i));
			int Offset = Random.Range(RandMin, RandMax);

			// During bonus spins, most reels get an offset from GetSpinOffsetWithoutScatter, which
			// limits scatter retriggers.
			if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
			{
				Offset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(Offset);
			}

			// Each reel returns how many symbol stops it will report; their total is what
			// OnSymbolStopped counts down to zero.
			m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed , ReelDelayTime * i, Offset);
			m_SpinedReels[i] = 0;
		}
		UpdateBetLineControls();

		// Saving after the deduction means a restarted session does not get the stake back.
		SavePlayerStates();

		if (!m_IsBonusGameActive)
		{
			m_Audio.PlayOneShot(ReelSpin);
		}
	}

	public void StopSpin()
	{
		// Forces every reel to stop and cancels the scatter extension for this spin by clearing
		// m_CanContinueSpin.
		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;
		foreach (CReelEmperorOfChina Reel in m_Reels)
		{
			Reel.StopSpin();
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
		return CSlotMachineBase.ReelsCount;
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
	/// In tournaments the index is ignored and every step returns m_TournamentBet.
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

	public void SetBonusIconType(ESymbolTypeEmperorOfChina _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}

	public ESymbolTypeEmperorOfChina GetBonusIconType()
	{
		// The obscured value is read as an int and cast back to the enum.
		return (ESymbolTypeEmperorOfChina)(int)m_BonusIconType;
	}

	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}



	// PRIVATE FUNCTION
	private void InitReels()
	{
		m_Reels_Base = new CReelEmperorOfChina[CSlotMachineBase.ReelsCount];
		m_Reels_Bonus = new CReelEmperorOfChina[CSlotMachineBase.ReelsCount];
		m_SpinedReels = new int[CSlotMachineBase.ReelsCount];

		for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
		{
			CReelEmperorOfChina Reel = BaseReel[i];
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels_Base[i] = Reel;
		}

		for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
		{
			CReelEmperorOfChina Reel = BonusReel[i];
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels_Bonus[i] = Reel;
		}

		SetCurrentReel(m_IsBonusGameActive);
	}

	/// <summary>
	/// Swaps the active reel set and hides the other by toggling each of its symbol GameObjects.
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

	private void SetVisibleStatusReel(CReelEmperorOfChina[] ReelList, bool IsVisible)
	{
		foreach (CReelEmperorOfChina Reel in ReelList)
		{
			foreach (CSymbolEmperorOfChina Symbol in Reel.m_Symbols)
			{
				Symbol.gameObject.SetActive(IsVisible);
			}
		}
	}

	private void InitPayLines()
	{
		// Label slot counters start at zero for every row.
		m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
		m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
		
		for (int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		int LinesCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[LinesCount];
		// Paylines are instantiated in config order, so m_PayLines[i] matches PayLinesConfig line
		// i, which CheckPayLines relies on.
		for (int i = 0; i < LinesCount; ++i)
		{
			CPayLine PayLine = Instantiate(PayLineBase);
			PayLine.Init(	this,
							i,
							LinesCount,
							PayLinesConfig.GetLineColor(i),
							PayLinesConfig.GetLineCells(i),
							false,
							PayLinesConfig.LeftLabelX,
							PayLinesConfig.RighLabelX,
							true,
							true);
			PayLine.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i] = PayLine;
		}
	}

	/// <summary>
	/// Builds a new line from the template through the given scatter cells, coloured with the
	/// config's scatter colour. CheckPayLines creates one each time scatters pay.
	/// </summary>
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		CPayLine PayLine = Instantiate(PayLineBase);
		PayLine.Init(this,
						0,
						0,
						PayLinesConfig.GetScatterColor(),
						_Cells.ToArray(),
						true,
						PayLinesConfig.LeftLabelX,
						PayLinesConfig.RighLabelX,
						true,
						true);
		PayLine.GetComponent<Transform>().SetParent(transform);
		return PayLine;
	}

	private void InitSymbols()
	{
		m_Symbols = new CSymbolEmperorOfChina[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
	}

	/// <summary>
	/// Reels report each landing symbol here; rows outside 0 to SymbolsCount - 1 are ignored and
	/// not counted.
	/// </summary>
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolEmperorOfChina _Symbol)
	{
		if (_SymbolIndex < 0 || _SymbolIndex >= CSlotMachineBase.SymbolsCount)
		{
			return;
		}

		// Records the landed symbol in the grid that CheckPayLines and the effect methods read.
		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
		++m_SpinedReels[_ReelIndex];

		// Counts scatters across the whole spin so far.
		if (_Symbol.GetSymbolType() == ESymbolTypeEmperorOfChina.ST_SCATTER)
		{
			++m_ScatterCount;
		}

		int ReelsCount = m_Reels.Length;
		// Runs once per reel, when its last visible row lands.
		if (m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
		{
			AudioClip Clip;
			bool bHasScatter = false;
			for (int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
			{
				if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeEmperorOfChina.ST_SCATTER)
				{
					bHasScatter = true;
					break;
				}
			}

			// Plays the plain stop sound when this reel has no scatter, or when three scatters can
			// no longer be reached even if every reel still to stop shows one. With 5 reels, reel 2
			// stopping and one scatter so far gives 1 + 5 - 2 - 1 = 3, so Scatters[0] plays.
			int ReelsLeft = (CheckType == ECheckPayLinesType.CPT_LeftToRight ? ReelsCount - _ReelIndex - 1 : _ReelIndex);
			if (!bHasScatter || ((m_ScatterCount + ReelsLeft) < 3))
			{
				Clip = ReelStop;
			}
			else
			{
				// Picks the clip by the number of scatters so far, so the first scatter plays
				// Scatters[0].
				Clip = Scatters[m_ScatterCount - 1];
			}

			m_Audio.PlayOneShot(Clip);

			// After two scatters, every reel still to stop keeps spinning with a staggered extra time.
			// With ScatterSpinTime 1.5 the next reels get 1.5, 2.25, 3.0 and so on. Clearing
			// m_CanContinueSpin limits this to once per spin, and a manual StopSpin prevents it.
			if (m_CanContinueSpin && (m_ScatterCount >= 2) && (ReelsLeft > 0))
			{
				// Once the stop clip has finished, switches to the bonus-spin sound for the
				// extended reels.
				StartCoroutine(DelayAction(Clip.length, () =>
				{
					m_Audio.Stop();
					m_Audio.PlayOneShot(ReelSpinBonus);
				}));

				float Offset = ScatterSpinTime;
				for (int i = 1; i <= ReelsLeft; ++i)
				{
					m_Reels[(CheckType == ECheckPayLinesType.CPT_LeftToRight ? _ReelIndex + i : _ReelIndex - i)].ContinueSpin(Offset, ScatterSpinSpeed);
					Offset += ScatterSpinTime / 2;
				}
				m_CanContinueSpin = false;
			}
		}
	}

	/// <summary>
	/// When the last moving symbol stops, scoring waits one ReelStop clip length so the stop sound
	/// completes first.
	/// </summary>
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolEmperorOfChina _Symbol)
	{
		--m_SpinedSymbolsCount;
		if (m_SpinedSymbolsCount <= 0)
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

	/// <summary>
	/// Called when the bonus panel closes. _IsBonusGameActive says whether a bonus round was
	/// already running when the panel opened. The bonus flag is updated and saved before anything
	/// else.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool WasBonusGameActive = _IsBonusGameActive;
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();

		// Reset WonEffectSettigns
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_IsAutoSpin = false;

		// A finished bonus leaves its total win pending and starts the Take/Risk prompt. It also
		// marks that a video ad may follow.
		if (_IsBonusGameFinished)
		{
			m_WasBonusGamePlaing = true;
			SetBonusIconType(ESymbolTypeEmperorOfChina.ST_INVALID);
			PlayWaitingTakeWon();
			return;
		}
		else
		{
			// After a retrigger inside a running bonus, the next spin goes through
			// CheckBonusGameIcon, which saves and returns no delay. On first entry the spin starts
			// at once.
			if (WasBonusGameActive)
			{
				float DelayTime = CheckBonusGameIcon();
				StartCoroutine(DelayAction(DelayTime, () =>
				{
					StartSpin();
				}));
				return;
			}
			StartSpin();
		}
	}

	/// <summary>
	/// Take and Risk stay locked while a risk card is being resolved.
	/// </summary>
	public void OnRiskGameCardSelected()
	{
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	/// <summary>
	/// A loss zeroes the pending win and swaps Risk for Close. A win doubles it, for example 40
	/// becomes 80. A dead heat keeps the win unchanged but re-enables Take.
	/// </summary>
	public void OnRiskGameFinished(ERiskResult _Result)
	{
		RiskButton.interactable = true;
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

	/// <summary>
	/// After the risk panel closes, credits and tournament limits are checked again, since the win
	/// may have been lost.
	/// </summary>
	public void OnRiskGameHided()
	{
		CheckCredits();
		CheckTournamentsGame();
	}

	/// <summary>
	/// The exit waits ExitTimeout seconds so the close sound can play, then shuts down ads and
	/// loads the target scene.
	/// </summary>
	public override void ExitToLobby()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () =>
		{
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
		StartCoroutine(DelayAction(ExitTimeout, () =>
		{
			if (m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
            // Records this scene so the free-credits scene knows where the player came from.
            UserManager.Instance.SetPreviorsScene("Slot1");
			SceneManager.LoadScene("FreeCredits");
		}));
	}

	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () =>
		{
			if (m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
			SceneManager.LoadScene("TournamentsMenu");
		}));
	}

	/// <summary>
	/// These step the line count or bet index by one; the setters reject values out of range.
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
	/// Grants 5 free spins and opens the bonus panel the way a scatter trigger does, without
	/// calling SavePlayerStates.
	/// </summary>
	public void OnCheatBonusButtonClick()
	{
		m_BonusSpinCount = 5;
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

	/// <summary>
	/// Clears any win display before the info menu opens, then syncs its pay table with the current
	/// bet and lines.
	/// </summary>
	public void OnInfoButtonClick()
	{
		if (IsButtonClickEnabled())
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
	/// Only sets the auto flag. The auto button is shown during a spin, so the next spin starts
	/// when scoring or the win display finishes.
	/// </summary>
	public void OnAutoButtonClick()
	{
		if (IsButtonClickEnabled())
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

	/// <summary>
	/// If a win display is running, the Take, Risk and Spin controls that auto mode kept hidden are
	/// restored.
	/// </summary>
	public void OnStopAutoButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			m_IsAutoSpin = false;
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

	/// <summary>
	/// Closes an open risk game first, so the win credited is whatever the risk rounds left.
	/// </summary>
	public void OnTakeButtonClick()
	{
		if (IsButtonClickEnabled())
		{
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

	/// <summary>
	/// Risk has no debounce check; the win display and waiting blink stop before the risk panel
	/// opens.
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
	/// Moves the pending win into credits, for example 940 + 80 = 1020. The sound, display update
	/// and save only happen when there was a win.
	/// </summary>
	private void TakeWin()
	{
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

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

	/// <summary>
	/// Fits the stake to credits plus the pending win: first lower the bet index, then the line
	/// count. With BetLineConfig {1, 2, 5}, index 2, 20 lines and 30 available, the bet drops to
	/// index 0 (20 &lt;= 30) and 20 lines stay. Index 0 is always accepted. With 0 available no
	/// line count fits, so the game ends and false is returned. IsLinesChanged also becomes true
	/// when the count stays the same.
	/// </summary>
	private bool CheckCredits()
	{
		if (m_IsTournamentActive)
		{
			return true;
		}

		bool IsLinesChanged = false;
		int AvailabeCredits = m_Credits + m_WinSum;

		for (int i = m_BetLineIndex; i >= 0; i--)
		{
			if (GetBetByIndex(i) * m_ActivePayLinesCount <= AvailabeCredits || i == 0)
			{
				m_BetLineIndex = i;
				break;
			}
		}

		for (int i = m_ActivePayLinesCount; i >= 1; i--)
		{
			if (GetBet() * i <= AvailabeCredits)
			{
				m_ActivePayLinesCount = i;
				IsLinesChanged = true;
				break;
			}
		}

		UpdateBetLineControls();

		if (!IsLinesChanged)
		{
			GameOver();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Disables every play control and opens the game-over menu, or the tournament summary with its
	/// score.
	/// </summary>
	public void GameOver()
	{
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

	private void SetActivePayLinesCount(int _Count)
	{
		// The debounce check runs first, so even an out-of-range request restarts the debounce
		// window. Valid counts run from 1 to the number of paylines.
		if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
		{
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();

			// The old line set is hidden before the new count's lines are shown; ShowLine gets
			// whether the info menu is open.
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

	private void SetBetLineIndex(int _Index)
	{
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

	/// <summary>
	/// Refreshes the bet texts and enables the step buttons. Steps up are allowed only if the
	/// larger stake is within credits, not counting the pending win. For example, 100 credits with
	/// bet 5 and 19 lines allows a 20th line (5 × 20 = 100). All four buttons need the game to be
	/// idle with no pending win.
	/// </summary>
	private void UpdateBetLineControls()
	{
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = GetBet().ToString();
		bool bIncLines = (m_ActivePayLinesCount < m_PayLines.Length)
			&& !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);
		bool bIncBet = (m_BetLineIndex < BetLineConfig.Length - 1)
			&& !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);
		bool bAvail = !m_IsAutoSpin
			&& !m_IsBonusGameActive
			&& !m_IsWonEffectEnabled
			&& !m_IsRiskGameActive
			&& m_SpinedSymbolsCount <= 0
			&& m_WinSum == 0;
		IncLinesButton.interactable = bAvail && bIncLines;
		IncBetLineButton.interactable = bAvail && bIncBet;
		DecLinesButton.interactable = bAvail && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = bAvail && m_BetLineIndex > 0;
		// Lines beyond the active count are always hidden.
		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
		{
			m_PayLines[i].HideLine();
		}
	}

	/// <summary>
	/// In tournaments the base panel, texts and step buttons are hidden, along with every payline.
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

		if (!_IsVisible)
		{
			for (int i = 0; i < m_PayLines.Length; ++i)
			{
				m_PayLines[i].HideLine();
			}
		}
	}

	private void TryUpdateMenuInfo()
	{
		if (m_MenuInfo.isActiveAndEnabled)
		{
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
		}
	}

	/// <summary>
	/// Centres the grid on the origin using integer halves of the counts. With 5 reels and 3 rows,
	/// cell (0, 0) maps to (-2 × 1.395, -1 × 1.28) = (-2.79, -1.28).
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		return new Vector2((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x, (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
	}

	/// <summary>
	/// Each call takes the row's next slot and alternates around the centre. Successive indices 0,
	/// 1, 2, 3, 4 map to steps 0, -1, 1, -2, 2, which is 0, -0.256, 0.256, -0.512, 0.512 in world
	/// units.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float Offset = CellSize.y / CSlotMachineEmperorOfChina.LabelOnSymbol;
		int Index = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
		if ((Index % 2) != 0)
		{
			Index = -Index - 1;
		}
		return (float)((int)(Index / 2)) * Offset;
	}

	/// <summary>
	/// Same alternating sequence as the left side, with its own counters.
	/// </summary>
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float Offset = CellSize.y / CSlotMachineEmperorOfChina.LabelOnSymbol;
		int Index = m_RightLabelPositionYOffsets[_SymbolIndex]++;
		if ((Index % 2) != 0)
		{
			Index = Index * (-1) - 1;
		}
		return (float)((int)(Index / 2)) * Offset;
	}

	private void CheckPayLines()
	{
		// Every payout during bonus spins is tripled.
		int BonusIconMultiplier = !IsBonusGameActive() ? 1 : 3;

		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;

		m_WonLines.Clear();

		for (int i = 0; i < m_ActivePayLinesCount; ++i)
		{
			List<int> ApplyingReels = new List<int>();
			List<CSymbolEmperorOfChina> ApplyingSymbols = new List<CSymbolEmperorOfChina>();
			List<int> ApplyingWildReels = new List<int>();
			List<CSymbolEmperorOfChina> ApplyingWildSymbols = new List<CSymbolEmperorOfChina>();

			Vector2[] Cells = PayLinesConfig.GetLineCells(i);
			// Cells hold one position per reel. Checking starts at the first cell for
			// left-to-right and at the last cell otherwise.
			int ReelIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : Cells.Length - 1;
			bool IsWild = false;

			CSymbolEmperorOfChina FirstSymbol = m_Symbols[(int)Cells[ReelIndex].x, (int)Cells[ReelIndex].y];
			ESymbolTypeEmperorOfChina FirstSymbolType = FirstSymbol.GetSymbolType();
			// A leading wild leaves the line's type undecided (ST_INVALID) until the first
			// non-wild fixes it.
			ESymbolTypeEmperorOfChina SymbolType = FirstSymbolType == ESymbolTypeEmperorOfChina.ST_WILD ? ESymbolTypeEmperorOfChina.ST_INVALID : FirstSymbolType;

			ApplyingReels.Add(ReelIndex);
			ApplyingSymbols.Add(FirstSymbol);

			if (FirstSymbolType == ESymbolTypeEmperorOfChina.ST_WILD)
			{
				ApplyingWildReels.Add(ReelIndex);
				ApplyingWildSymbols.Add(FirstSymbol);
				IsWild = true;
			}

			for (int j = 1; j < Cells.Length; ++j)
			{
				int CheckReelIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? j : ReelIndex - j;
				CSymbolEmperorOfChina Symbol = m_Symbols[(int)Cells[CheckReelIndex].x, (int)Cells[CheckReelIndex].y];
				ESymbolTypeEmperorOfChina SymbolTypeTmp = Symbol.GetSymbolType();

				// The run ends at any scatter, including a scatter as the first symbol, which
				// leaves a run of 1. It also ends at a non-wild whose type differs from the type
				// already fixed.
				if (SymbolTypeTmp == ESymbolTypeEmperorOfChina.ST_SCATTER ||
					SymbolType == ESymbolTypeEmperorOfChina.ST_SCATTER ||
					(SymbolType != ESymbolTypeEmperorOfChina.ST_INVALID &&
					SymbolType != SymbolTypeTmp &&
					SymbolTypeTmp != ESymbolTypeEmperorOfChina.ST_WILD))
				{
					break;
				}

				// The latest non-wild becomes the paying symbol; it always has the fixed type.
				if (SymbolTypeTmp != ESymbolTypeEmperorOfChina.ST_WILD)
				{
					SymbolType = SymbolTypeTmp;
					FirstSymbol = Symbol;
				}
				else
				{
					IsWild = true;
				}

				ApplyingReels.Add(CheckReelIndex);
				ApplyingSymbols.Add(Symbol);

				// The wild list length equals j only while every cell so far was wild. For W W A,
				// j = 1 adds the second wild, and j = 2 reaches the clear below.
				if (ApplyingWildReels.Count == j && SymbolTypeTmp == ESymbolTypeEmperorOfChina.ST_WILD)
				{
					ApplyingWildReels.Add(CheckReelIndex);
					ApplyingWildSymbols.Add(Symbol);
				}
				else
				{
					// Any non-wild in the run empties the wild list for good, so the wild payout
					// only counts wilds from the line's start.
					ApplyingWildReels.Clear();
					ApplyingWildSymbols.Clear();
				}

				FirstSymbolType = SymbolTypeTmp;
			}

			int SymbolsCount = ApplyingReels.Count;
			int MinSymbols = FirstSymbol.GetMinSize();
			int WildSymbolsCount = ApplyingWildReels.Count;
			// With no leading wilds, the wild threshold is the reel count, which a wild count of 0
			// cannot reach.
			int MinWildSymbols = GetReelsCount();

			if (WildSymbolsCount > 0)
			{
				MinWildSymbols = ApplyingWildSymbols[0].GetMinSize();
			}

			// A line pays if the symbol run or the leading wild run reaches its symbol's minimum
			// size.
			if (SymbolsCount >= MinSymbols || WildSymbolsCount >= MinWildSymbols)
			{
				// Any wild in the run doubles the line payout. For example, A W A A with cost(4) =
				// 20 and bet 2 pays 80, or 240 during bonus spins.
				int LinesFactor = IsWild ? 2 : 1;
				int Gain = (FirstSymbol.GetCost(SymbolsCount) * GetBet()) * LinesFactor * BonusIconMultiplier;

				int WildWon = 0;
				if (WildSymbolsCount > 0)
				{
					WildWon = ApplyingWildSymbols[0].GetCost(WildSymbolsCount) * GetBet() * BonusIconMultiplier;
				}

				// Only the larger of the two payouts is kept. For W W W A with wild cost(3) = 50,
				// A cost(4) = 10 and bet 1, the wilds win 50 against 20, and only the three wild
				// cells are recorded.
				if (Gain > WildWon)
				{
					float ShowTime = WonEffectTime;
					EWonType WonType = EWonType.WT_BASE;

					// The win clip lists are indexed by the symbol type's enum value, so they need
					// an entry for every type that can pay.
					AudioClip ClipTmp = IconsWonShort[(int)FirstSymbol.GetSymbolType()];
					if (SymbolsCount > ShortWonEffectIconCount && SymbolsCount < ExtraWonEffectIconCount)
					{
						ShowTime = WonEffectTime;
						WonType = EWonType.WT_BASE;

						ClipTmp = IconsWonMiddle[(int)FirstSymbol.GetSymbolType()];
					}
					else if (SymbolsCount >= ExtraWonEffectIconCount)
					{
						ShowTime = ExtraWonEffectTime;
						WonType = EWonType.WT_EXTRA;

						ClipTmp = IconsWonLong[(int)FirstSymbol.GetSymbolType()];
					}
					// Only the first won line of a scoring pass greys the whole grid.
					SetGreyscaleIconMode();
					foreach (CSymbolEmperorOfChina Symbol in ApplyingSymbols)
					{
						Symbol.ShowWonEffect(WonType);
					}

					m_WonLines.Add(new CWonLineEmperorOfChina(Gain, m_PayLines[i], ApplyingReels, ApplyingSymbols, ShowTime, WonType, m_Audio, ClipTmp));
					m_WinSum += Gain;
				}
				else
				{
					SetGreyscaleIconMode();
					AudioClip ClipTmp = IconsWonShort[(int)ESymbolTypeEmperorOfChina.ST_WILD];
					if (WildSymbolsCount > ShortWonEffectIconCount && WildSymbolsCount < ExtraWonEffectIconCount)
					{
						ClipTmp = IconsWonMiddle[(int)ESymbolTypeEmperorOfChina.ST_WILD];
					}
					else if (WildSymbolsCount >= ExtraWonEffectIconCount)
					{
						ClipTmp = IconsWonLong[(int)ESymbolTypeEmperorOfChina.ST_WILD];
					}
					// The effect is shown on the whole run, but the recorded line holds only the
					// leading wild cells.
					foreach (CSymbolEmperorOfChina Symbol in ApplyingSymbols)
					{
						Symbol.ShowWonEffect(EWonType.WT_BASE);
					}

					m_WonLines.Add(new CWonLineEmperorOfChina(WildWon, m_PayLines[i], ApplyingWildReels, ApplyingWildSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, ClipTmp));

					m_WinSum += WildWon;
				}
			}
		}

		// Scatters
		List<Vector2> ApplyingReelsScatter = new List<Vector2>();
		List<int> ApplyingSymbolsIndex = new List<int>();
		List<CSymbolEmperorOfChina> ApplyingSymbolsScatter = new List<CSymbolEmperorOfChina>();
		int ScatterSymbolsCount = 0;
		// Scatters pay anywhere in the grid, regardless of paylines.
		for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
		{
			for (int j = 0; j < CSlotMachineBase.SymbolsCount; ++j)
			{
				CSymbolEmperorOfChina Symbol = m_Symbols[i, j];

				if (Symbol.GetSymbolType() == ESymbolTypeEmperorOfChina.ST_SCATTER)
				{
					ApplyingReelsScatter.Add(new Vector2(i, j));
					ApplyingSymbolsScatter.Add(Symbol);
					ApplyingSymbolsIndex.Add(ScatterSymbolsCount++);
				}
			}
		}

		if (ApplyingSymbolsScatter.Count > 0 && ApplyingSymbolsScatter[0].GetMinSize() <= ScatterSymbolsCount)
		{
			SetGreyscaleIconMode();
			CPayLine PayLineScatter = CreateScatterLine(ApplyingReelsScatter);

			// Scatters pay on the total stake. For example, cost 5 with bet 2 on 20 lines gives
			// 200.
			int ScatterGain = ApplyingSymbolsScatter[0].GetCost(ScatterSymbolsCount) * GetBet() * m_ActivePayLinesCount * BonusIconMultiplier;
			AudioClip ClipTmp = ScatterSymbolsCount < 3 ? IconsWonScatter : IconsWonScatterLong;
			// Three or more scatters make a WT_SCATTER line, which opens the bonus once its
			// display ends; Take and Risk stay locked until then. Fewer scatters pay like a normal
			// line.
			if (ScatterSymbolsCount >= 3)
			{
				m_WonLines.Add(new CWonLineEmperorOfChina(ScatterGain, PayLineScatter, ApplyingSymbolsIndex, ApplyingSymbolsScatter, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, ClipTmp));
				TakeButton.interactable = false;
				RiskButton.interactable = false;
			}
			else
			{
				m_WonLines.Add(new CWonLineEmperorOfChina(ScatterGain, PayLineScatter, ApplyingSymbolsIndex, ApplyingSymbolsScatter, ScatterEffectTime, EWonType.WT_BASE, m_Audio, ClipTmp));
				foreach (CSymbolEmperorOfChina Symbol in ApplyingSymbolsScatter)
				{
					Symbol.ShowWonEffect(EWonType.WT_BASE);
				}
			}

			// The scatter line is added after all paylines, so it is always last in m_WonLines.
			m_WinSum += ScatterGain;
		}

		// The win is shown and saved before the affordability and tournament checks, which may end
		// the game.
		WinText.text = m_WinSum.ToString();
		SetTournamentsWin(m_WinSum);
		SavePlayerStates();

		// CheckCredits counts the new win, so play continues whenever the win alone covers a spin.
		if (!m_IsTournamentActive && !CheckCredits())
		{
			return;
		}

		if (m_IsBonusGameActive)
		{
			m_BonusGame.SetWinText(m_WinSum);
		}

		// With no win and the tournament unable to continue, GameOver has already run.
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
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}
			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();
		}
		else
		{
			// With no win, the bonus round moves to its next spin and auto mode respins after
			// AutoSpinTimeout. A manual spin simply leaves the spin button enabled.
			if (m_IsBonusGameActive)
			{
				float DelayTime = CheckBonusGameIcon();
				StartCoroutine(DelayAction(DelayTime, () =>
				{
					OnBonusEffectFinished();
				}));
			}
			else if (m_IsAutoSpin)
			{
				TakeWin();
				StartCoroutine(DelayAction(AutoSpinTimeout, () =>
				{
					StartSpin();
				}));
			}
		}
	}

	/// <summary>
	/// Greys every landed symbol, but only before the first won line is added.
	/// </summary>
	private void SetGreyscaleIconMode()
	{
		if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
		{
			int IndexMax1 = m_Symbols.GetLength(0);
			int IndexMax2 = m_Symbols.GetLength(1);

			for (int i = 0; i < IndexMax1; ++i)
			{
				for (int j = 0; j < IndexMax2; ++j)
				{
					CSymbolEmperorOfChina Symbol = m_Symbols[i, j];
					if (Symbol != null)
					{
						Symbol.SetGrayScaleMode();
					}
				}
			}
		}
	}

	/// <summary>
	/// Restarts the display cycle at the first won line and pauses the bonus background music until
	/// the cycle ends.
	/// </summary>
	private void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0.0f;
		m_WonLinesIndex = 0;

		if (m_IsBonusGameActive)
		{
			m_BonusBackAudio.Pause();
		}

		ShowWonEffect();
	}

	/// <summary>
	/// Stops the current clip and returns paylines and symbols to their base look. This can run
	/// before any spin, so null symbols are skipped and a null m_WonLines ends it early.
	/// </summary>
	private void HideAllWonEffects()
	{
		if (m_Audio.isPlaying)
		{
			m_Audio.Stop();
		}

		foreach (CPayLine PayLine in m_PayLines)
		{
			PayLine.HideOutLines();
			PayLine.SetLabelBaseColor();
		}

		int IndexMax1 = m_Symbols.GetLength(0);
		int IndexMax2 = m_Symbols.GetLength(1);

		for (int i = 0; i < IndexMax1; ++i)
		{
			for (int j = 0; j < IndexMax2; ++j)
			{
				CSymbolEmperorOfChina Symbol = m_Symbols[i, j];
				if (Symbol != null)
				{
					Symbol.SetBaseColor();
					Symbol.HideWonEffect();
				}
			}
		}

		if (m_WonLines == null)
		{
			return;
		}

		foreach (CWonLineEmperorOfChina WonLine in m_WonLines)
		{
			WonLine.HideWonEffect(false);
		}
	}

	private void ShowWonEffect()
	{
		SetDarkColor();
		CWonLineEmperorOfChina Line = m_WonLines[m_WonLinesIndex];
		// The first pass uses the line's own time (2, 4 or 6 seconds); later passes give each line
		// WonEffectShowSecondTime.
		m_EffectTimeout = !m_IsWonEffectShowFirstTime ? WonEffectShowSecondTime : Line.GetShowTime();

		// A scatter line first clears every symbol's effect, so only its own cells animate.
		if (Line.IsScatter())
		{
			int IndexMax1 = m_Symbols.GetLength(0);
			int IndexMax2 = m_Symbols.GetLength(1);

			for (int i = 0; i < IndexMax1; ++i)
			{
				for (int j = 0; j < IndexMax2; ++j)
				{
					m_Symbols[i, j].HideWonEffect();
				}
			}
		}

		Line.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

	private void HideWonEffect()
	{
		m_WonEffectTime = 0.0f;
		// Read before advancing; at the end of the list it tells whether the final line shown was
		// the scatter line.
		bool IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);
		++m_WonLinesIndex;

		if (m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect();
		}
		else
		{
			// Reset wonsettings
			m_IsWonEffectEnabled = false;
			// Kept so the Take/Risk blink starts only after the first full pass.
			bool IsWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
			m_IsWonEffectShowFirstTime = false;
			m_WonLinesIndex = 0;
			foreach (CPayLine PayLine in m_PayLines)
			{
				PayLine.HideOutLines();
				PayLine.SetLabelBaseColor();
			}

			if (m_IsBonusGameActive)
			{
				m_BonusBackAudio.Play();
			}

			if (IsScatter)
			{
				SetDarkColor();

				// A new bonus grants BonusSpinCount spins, and a retrigger adds them, for example
				// 3 left becomes 13. The panel is passed the old flag before it is set, so it
				// learns whether a round was already running.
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
			else
			{
				// After a normal pass: the bonus round moves to its next spin, auto mode takes the
				// win and respins if the tournament allows, and manual play repeats the display
				// with shorter times.
				if (m_IsBonusGameActive)
				{
					float DelayTime = CheckBonusGameIcon();
					StartCoroutine(DelayAction(DelayTime, () =>
					{
						OnBonusEffectFinished();
					}));
				}
				else if (m_IsAutoSpin)
				{
					TakeWin();
					if (CheckTournamentsGame())
					{
						StartCoroutine(DelayAction(AutoSpinTimeout, () =>
						{
							StartSpin();
						}));
					}
				}
				else
				{
					ShowAllWonEffects();
					if (IsWonEffectShowFirstTime)
					{
						PlayWaitingTakeWon();
					}
				}
			}
		}
	}

	private void SetDarkColor()
	{
		if (m_CheatEffectType == EEffectType.ET_Grayscale)
		{
			int IndexMax1 = m_Symbols.GetLength(0);
			int IndexMax2 = m_Symbols.GetLength(1);

			for (int i = 0; i < IndexMax1; ++i)
			{
				for (int j = 0; j < IndexMax2; ++j)
				{
					m_Symbols[i, j].SetDarkColor();
				}
			}
		}

		foreach (CPayLine PayLine in m_PayLines)
		{
			PayLine.SetLabelDarkColor();
		}
	}

	/// <summary>
	/// Opens the bonus panel in finished mode; OnHidedBonusPanel handles what follows once it
	/// closes.
	/// </summary>
	private void FinishBonusGame()
	{
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		m_BonusSpinCount = 0;
		TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs the callback after _DeltaTime seconds of scaled game time.
	/// </summary>
	IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}

	/// <summary>
	/// Saves state and returns no delay, so its callers' actions run after a zero-second wait.
	/// </summary>
	float CheckBonusGameIcon()
	{
		SavePlayerStates();
		return 0.0f;
	}

	/// <summary>
	/// Ends the bonus round when no free spins remain, otherwise starts the next one.
	/// </summary>
	private void OnBonusEffectFinished()
	{
		if (m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
		}
		else
		{
			StartSpin();
		}
	}

	private void PlayWaitingTakeWon()
	{
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}

	/// <summary>
	/// Schedules four sprite flips at 0, 0.5, 1.0 and 1.5 seconds: even steps light Take and odd
	/// steps light Risk. It then reschedules itself every 2 seconds while enabled. The flip
	/// coroutines are not stored, and they do nothing once waiting is disabled.
	/// </summary>
	private void PlayWaitingEffect()
	{
		if (m_IsWaitingEnabled)
		{
			float DelayTime = 0.0f;
			int MaxIndex = 4;
			for (int i = 0; i < MaxIndex; ++i)
			{
				DelayTime = PlayWaitingEffectTime / MaxIndex * i;
				bool IsTakeEnabled = i % 2 == 0;
				StartCoroutine(DelayAction(DelayTime, () =>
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

	private void StopWaitingEfect()
	{
		// Both sprites are restored before the flag is cleared, because SetTakeRiskButtonSprite
		// only acts while waiting is enabled.
		SetTakeRiskButtonSprite(true, true);
		if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
		m_IsWaitingEnabled = false;
	}

	private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		if (m_IsWaitingEnabled)
		{
			TakeButton.image.sprite = !_IsTakeEnabled ? TakeButtonDisabledSprite : TakeButtonEnabledSprite;
			RiskButton.image.sprite = !_IsRiskEnabled ? RiskButtonDisabledSprite : RiskButtonEnabledSprite;
		}
	}

	/// <summary>
	/// Outside tournaments, bonus state goes to ObscuredPrefs and lines, bet index, win and credits
	/// go to UserManager. In a tournament, only win and bonus state are handed to the tournament
	/// game.
	/// </summary>
	public override void SavePlayerStates()
	{
		if (!m_IsTournamentActive)
		{
			ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
			ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
			ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);
			ObscuredPrefs.Save();
			
			UserManager.Instance.SetLinesCount(m_ActivePayLinesCount);
			UserManager.Instance.SetBetIndex(m_BetLineIndex);
			UserManager.Instance.SetWinSum(m_WinSum);
			UserManager.Instance.SaveUserStates((int)m_Credits);
		}
		else
		{
			m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
		}
	}

	private void LoadPlayerStates()
	{
		// The tournament flag decides which store the rest of the state is read from.
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
		if (!m_IsTournamentActive)
		{
			m_Credits = !ObscuredPrefs.HasKey("Credits") ? (int)DefaultCredits : (int)ObscuredPrefs.GetInt("Credits");
			// The line count always starts at UserManager's maximum rather than a saved value;
			// other values fall back to defaults when their keys are missing.
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = !ObscuredPrefs.HasKey("BetIndex") ? DefaultBetIndex : (int)ObscuredPrefs.GetInt("BetIndex");
			m_WinSum = !ObscuredPrefs.HasKey("WinSum") ? 0 : (int)ObscuredPrefs.GetInt("WinSum");
			m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && ObscuredPrefs.GetBool("IsBonusGameActive");
			m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType") ? -1 : (int)ObscuredPrefs.GetInt("BonusIconType");
			m_BonusSpinCount = !ObscuredPrefs.HasKey("BonusSpinCount") ? 0 : (int)ObscuredPrefs.GetInt("BonusSpinCount");
		}
		else
		{
			CCurrentTournamentData Data = UserManager.Instance.GetCurrentTournament();

			// Tournament play uses fixed starting credits and bet index 0, while win and bonus
			// state come from the tournament record.
			m_Credits = (int)DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = 0;
			// Bet on tournament
			m_TournamentBet = Data.m_Bet;
			m_WinSum = (int)Data.m_WinSum;
			m_IsBonusGameActive = Data.m_IsBonusGameActive;
			m_BonusIconType = Data.m_BonusIconType;
			m_BonusSpinCount = Data.m_BonusSpinCount;

			m_TournamentGame.LoadPlayerStates(Data.m_ID, Data.m_Score, Data.m_SpinCount, Data.m_TimeLeft);
		}
	}

	/// <summary>
	/// Shows at most one video ad per finished bonus round, since the flag is cleared first.
	/// </summary>
	private void TryShowVideoAds()
	{
		if (m_WasBonusGamePlaing)
		{
			m_WasBonusGamePlaing = false;
			if (m_AdsSystem != null)
			{
				m_AdsSystem.ShowVideo();
			}
		}
	}

	private bool IsButtonClickEnabled()
	{
		// Rejects clicks inside the debounce window. An accepted click restarts the window, so a
		// second click 0.1 seconds later is refused.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			return false;
		}
		m_ButtonDisabledTimeout = 0.0f;
		return true;
	}

	private void SetTournamentsWin(int _Win)
	{
		if (m_IsTournamentActive)
		{
			m_TournamentGame.SetWin(_Win);
		}
	}

	private void AddTournamentsScore(int _Score)
	{
		if (m_IsTournamentActive)
		{
			m_TournamentGame.AddScore(_Score);
		}
	}

	/// <summary>
	/// Returns true unless a tournament is running outside the bonus round and cannot continue. In
	/// that case auto mode stops and GameOver runs.
	/// </summary>
	private bool CheckTournamentsGame()
	{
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
		// The index test holds only when the last scoring recorded no won lines, because the index
		// resets to 0 after every pass. Time running out ends the game only while the reels are
		// idle and no bonus round is running.
		if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
		{
			CheckTournamentsGame();
		}
	}	
};
