/*
 * Runs one slot-machine scene. Start loads the saved or tournament state, builds the pay lines,
 * the two reel sets and the symbol grid, and resumes an unfinished bonus or a pending win. A spin
 * starts at StartSpin. The reels report back through OnSymbolFinished, which fills m_Symbols, and
 * through OnSymbolStopped, which counts down until every symbol has landed. CheckPayLines then
 * prices the lines and scatters and adds to m_WinSum. Update steps through the won lines one by
 * one, and HideWonEffect decides what follows: free spins, the next bonus spin, an auto spin, or
 * waiting for Take or Risk. Credits, bet, lines and bonus state are persisted through
 * SavePlayerStates after each change that matters.
 */
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineMagicKingdom : CSlotMachineBase
{
	
	#region CDEV PROPERTIES
	
	/// <summary>
	/// World size of one reel cell. CoordToPos uses it to place cells, and the label offset methods
	/// use it to space labels.
	/// </summary>
	public static Vector2					CellSize							= new Vector2(1.4f, 1.28f);
	/// <summary>
	/// Number of label steps per cell height. The label step is CellSize.y / LabelOnSymbol, so 1.28
	/// / 5 = 0.256 units.
	/// </summary>
	public static int						LabelOnSymbol						= 5;
	
	public int								DefaultCredits						= 1000;
	public float							SpinSpeed							= 0.5f;
	public float							SpinTime							= 2.0f;
	public float							ScatterSpinSpeed					= 0.7f;
	public float							ScatterSpinTime						= 1.5f;
	/// <summary>
	/// Start replaces RandMin and RandMax with values from UserManager. Random.Range(int, int)
	/// excludes its upper bound, so the defaults give offsets from -5 to 4.
	/// </summary>
	public int								RandMin								= -5;
	public int								RandMax								= 5;
	/// <summary>
	/// Percent chance, out of 100, that a bonus spin keeps a reel's natural offset. With 2, only
	/// rolls 0 and 1 keep it. Every other roll swaps in an offset that lands without a scatter.
	/// </summary>
	public int								ChanceGetScatterInBonusGame			= 2;
	public float							ReelDelayTime						= 0.4f;
	/// <summary>
	/// Seconds a manual spin must run before the stop button appears.
	/// </summary>
	public float							ShowStopSpinButtonTimeOut			= 1.6f;
	/// <summary>
	/// Free spins awarded when a scatter win ends its display. The value sets the count in the base
	/// game and is added to the remaining spins during a bonus.
	/// </summary>
	public int								BonusSpinCount						= 10;
	public float							BonusSetingIconTimeout				= 0.25f;
	public float							BonusPlayEffectTimeout				= 0.3f;
	public float							AutoSpinTimeout						= 0.5f;
	public float							ExitTimeout							= 1.0f;
	
	public ECheckPayLinesType				CheckType;
																			
	public int								DefaultBetIndex						= 0;
																			
	public CReelMagicKingdom[]				BaseReel							= null;
	public CReelMagicKingdom[]				BonusReel							= null;
	public CPayLine							PayLineBase							= null;
	public CPayLineConfig					PayLinesConfig						= null;
	public CMenuInfo						m_MenuInfo							= null;
	
	public Image							BaseUIPanelImage					= null;
	public Text								LinesText							= null;
	public Text								CreditsText							= null;
	public Text								BetText								= null;
	public Text								BetLineText							= null;
	public Text								WinText								= null;
	public Button							InfoButton							= null;
	public Button							AutoButton							= null;
	public Button							StopAutoButton						= null;
	public Button							RiskButton							= null;
	public Button							CloseRiskButton						= null;
	public Button							DecBetLineButton					= null;
	public Button							IncBetLineButton					= null;
	public Button							DecLinesButton						= null;
	public Button							IncLinesButton						= null;
	public Button							TakeButton							= null;
	public Button							SpinButton							= null;
	public Button							StopSpinButton						= null;
	
	public Sprite							TakeButtonEnabledSprite				= null;
	public Sprite							TakeButtonDisabledSprite			= null;
	public Sprite							RiskButtonEnabledSprite				= null;
	public Sprite							RiskButtonDisabledSprite			= null;
	
	/// <summary>
	/// Lines of at most this many symbols use the short win sound. Lines shorter than
	/// ExtraWonEffectIconCount use the middle sound. Longer lines get the long sound and the extra
	/// effect with ExtraWonEffectTime.
	/// </summary>
	private int								ShortWonEffectIconCount				= 2;
	private int								ExtraWonEffectIconCount				= 5;
	/// <summary>
	/// Debounce window in seconds for IsButtonClickEnabled.
	/// </summary>
	private float							ButtonDisabledTime					= 0.3f;
	/// <summary>
	/// Display time per won line on every pass after the first. The first pass uses each line's own
	/// show time.
	/// </summary>
	private float							WonEffectShowSecondTime				= 1.0f;
	private float							WonEffectTime						= 2.0f;
	private float							ExtraWonEffectTime					= 4.0f;
	private float							ScatterEffectTime					= 6.0f;
	
	/// <summary>
	/// Anti-cheat obscured integers holding the balance, the bet index, the active line count and
	/// the pending, not yet taken, win.
	/// </summary>
	private ObscuredInt								m_Credits							= 0;
	private ObscuredInt								m_BetLineIndex						= 0;
	private ObscuredInt								m_ActivePayLinesCount				= 0;
	private ObscuredInt								m_WinSum							= 0;
																			
	/// <summary>
	/// Points at either m_Reels_Base or m_Reels_Bonus. Only SetCurrentReel switches it, so every
	/// spin and stop goes to the visible set.
	/// </summary>
	private CReelMagicKingdom[]						m_Reels								= null;
	private CReelMagicKingdom[]						m_Reels_Base						= null;
	private CReelMagicKingdom[]						m_Reels_Bonus						= null;
	private CPayLine[]								m_PayLines							= null;
	/// <summary>
	/// Landed symbols, indexed [reel, row]. OnSymbolFinished fills it as reels settle, and
	/// CheckPayLines reads it. Cells stay null until a first spin lands, so the effect loops check
	/// for null.
	/// </summary>
	private CSymbolMagicKingdom[,]					m_Symbols							= null;
	/// <summary>
	/// Countdown of symbols still moving. It is the sum of the counts returned by each reel's
	/// StartSpin and drops once per OnSymbolStopped. Zero triggers evaluation and lets the bet
	/// controls unlock.
	/// </summary>
	private int										m_SpinedSymbolsCount				= 0;
	/// <summary>
	/// Per-reel count of visible rows landed this spin. A reel is done when its count equals
	/// SymbolsCount.
	/// </summary>
	private int[]									m_SpinedReels						= null;
	/// <summary>
	/// Per-row counters for stacking pay-line labels. Only InitPayLines zeroes them, so each label
	/// request moves further along the fan-out sequence.
	/// </summary>
	private int[]									m_LeftLabelPositionYOffsets			= null;
	private int[]									m_RightLabelPositionYOffsets		= null;
	private List<CWonLineMagicKingdom>				m_WonLines							= null;
	private int										m_WonLinesIndex						= 0;
	private bool									m_IsWonEffectEnabled				= false;
	/// <summary>
	/// True for the first pass over the won lines, which plays each line's full effect and show
	/// time. Later passes are shorter.
	/// </summary>
	private bool									m_IsWonEffectShowFirstTime			= true;
																			
	/// <summary>
	/// Time since the last accepted button click. Update grows it up to ButtonDisabledTime.
	/// </summary>
	private float									m_ButtonDisabledTimeout				= 0.0f;
	private float									m_WonEffectTime						= 0.0f;
	private float									m_EffectTimeout						= 0.0f;
																			
	/// <summary>
	/// Armed by a manual base-game spin. Update shows StopSpinButton once m_ShowStopSpinButtonTime
	/// passes the timeout.
	/// </summary>
	private bool									m_CanShowStopSpinButton				= false;
	private float									m_ShowStopSpinButtonTime			= 0.0f;
																			
	private bool									m_IsAutoSpin						= false;
	/// <summary>
	/// Bonus state is kept obscured and persisted so that an interrupted bonus resumes in Init.
	/// </summary>
	private ObscuredBool							m_IsBonusGameActive					= false;
	private ObscuredInt								m_BonusIconType						= -1;
	private ObscuredInt								m_BonusSpinCount					= 0;
	/// <summary>
	/// Set when a bonus game ends and cleared by a paid spin. TryShowVideoAds consumes it, so at
	/// most one video follows each finished bonus.
	/// </summary>
	private bool									m_WasBonusGamePlaing				= false;
	private bool									m_IsRiskGameActive					= false;
	/// <summary>
	/// Scatters landed so far this spin. It drives the stop sound choice and the scatter spin
	/// extension.
	/// </summary>
	private int										m_ScatterCount						= 0;
	/// <summary>
	/// Lets the scatter extension fire at most once per spin. StopSpin clears it so a manual stop
	/// is not prolonged.
	/// </summary>
	private bool									m_CanContinueSpin					= false;
	private bool									m_IsWaitingEnabled					= false;
	/// <summary>
	/// Handle of the looping waiting-effect coroutine, so StopWaitingEfect can end the loop.
	/// </summary>
	private Coroutine								m_WaitingEffect;
	private float									PlayWaitingEffectTime               = 2.0f;
	/// <summary>
	/// Selects how non-winning symbols are dimmed: grey in SetGreyscaleIconMode or dark in
	/// SetDarkColor.
	/// </summary>
	private EEffectType								m_CheatEffectType					= EEffectType.ET_Grayscale;
	private AudioSource								m_Audio								= null;
	private AudioSource								m_BonusBackAudio					= null;
	
    [HideInInspector]
    public AudioSource                              m_ButtonsAudio                      = null;
    public CTournamentGame							m_TournamentGame					= null;
	public ObscuredBool								m_IsTournamentActive				= false;
	/// <summary>
	/// In tournament mode, GetBetByIndex returns this bet for every index in place of
	/// BetLineConfig.
	/// </summary>
	private int										m_TournamentBet						= 10;
	
	/// <summary>
	/// Bet per line, indexed by m_BetLineIndex. Its length bounds SetBetLineIndex and the
	/// increase-bet button.
	/// </summary>
	public int[]								    BetLineConfig						= null;
																			
	public CBonusGameMagicKingdom					m_BonusGame							= null;
	public CRiskGameMagicKingdom					m_RiskGame							= null;
																			
	public AudioClip								ReelSpin							= null;
	public AudioClip								ReelSpinBonus						= null;
	public AudioClip								ReelStop							= null;
    public AudioClip								AutoStart							= null;
    public AudioClip								AutoStop							= null;
    public AudioClip								BackClose							= null;
    public AudioClip								Bet									= null;
    public AudioClip								InfoClose							= null;
    public AudioClip								InfoNext							= null;
    public AudioClip								Lines								= null;
    public AudioClip								TakeWon								= null;
    public GameObject								ButtonsAudio						= null;
    public List<AudioClip>							Scatters							= null;
    public List<AudioClip>							IconsWonShort						= null;
    public List<AudioClip>							IconsWonMiddle						= null;
    public List<AudioClip>							IconsWonLong						= null;
    public AudioClip								IconsWonScatter						= null;
    public AudioClip								IconsWonScatterLong					= null;
    public AudioClip								RiskWon								= null;
    public AudioClip								RiskLost							= null;
    public AudioClip								WaitingTakeWon						= null;
	public GameObject								BonusBackgroundGroup				= null;
	
	public CAdsSystem                               m_AdsSystem                     	= null;
	public GameObject                               DebugPanel                          = null;
	#endregion
	
	#region CDEV OVERRIDING METHODS
	#region Unity methods
	private void Start()
	{
		// Keeps the screen awake and caps the frame rate at 10 while loading. Init raises it to 40
		// with vsync once setup is done.
		if(m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}
		
		Screen.sleepTimeout							= SleepTimeout.NeverSleep;

		QualitySettings.vSyncCount					= 0;
		Application.targetFrameRate					= 10;
		
		// All four cameras get the same aspect so that the icons, lines and UI layers line up.
		GameObject.Find("MainCamera"	).GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
		GameObject.Find("IconsCamera"	).GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
		GameObject.Find("LinesCamera"	).GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
		GameObject.Find("UICamera"		).GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
		
		m_Audio										= GetComponent<AudioSource>();
		m_BonusBackAudio							= BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio								= ButtonsAudio.GetComponent<AudioSource>();

		// These must be set before Init, because InitReels already uses RandMin and RandMax for
		// the first random reel positions.
		RandMin										= UserManager.Instance.SlotSpinRandMin;
		RandMax										= UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame					= UserManager.Instance.SlotChanceGetScatterInBonusGame;

		// The crypto key must be set before LoadPlayerStates reads any ObscuredPrefs value.
		CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
		LoadPlayerStates();
		
		Init();
	}
	
	/// <summary>
	/// Builds pay lines, reels and the grid first, then hands this machine to the sub-games. After
	/// that it restores whatever the saved state requires and refreshes the UI.
	/// </summary>
	private void Init()
	{
		InitPayLines();
		InitReels();
		InitSymbols();
		
		m_BonusGame.Init(this);
		m_RiskGame.Init(this);
		m_TournamentGame.Init(this);
		m_MenuInfo.Init(this);
		
		SetBaseGameControlsVisible(!m_IsTournamentActive);
		
		// A saved bonus with spins left resumes at once with a spin. A bonus with no spins left is
		// dropped and the base reels are shown.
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
		
		// A win left untaken outside a bonus is paid into credits on load, so the Take or Risk
		// choice is not restored.
		if(!m_IsBonusGameActive && m_WinSum > 0)
		{
			m_Credits				+= m_WinSum;
			AddTournamentsScore(m_WinSum);
			m_WinSum				 = 0;
		}
			
		WinText.text				 = m_WinSum.ToString();
		CreditsText.text			 = m_Credits.ToString();
		BetText.text					 = (GetBet() * m_ActivePayLinesCount).ToString();
		BetLineText.text				 = GetBet().ToString();
		UpdateBetLineControls();
		// CheckCredits is skipped during a bonus because bonus spins cost nothing.
		if(!m_IsBonusGameActive)
		{
			CheckCredits();
		}
		
		// The resume spin above can run before this list exists. HideAllWonEffects returns early
		// on a null list, and CheckPayLines only runs after the reels stop.
		m_WonLines					=  new List<CWonLineMagicKingdom>();
		m_IsAutoSpin					=  false;
		m_ScatterCount					=  0;
		
		QualitySettings.vSyncCount		=  1;
		Application.targetFrameRate		=  40;
	}

	/// <summary>
	/// Advances three timers each frame: the click debounce, the delayed stop button, and the
	/// display time of the current won line. Once that time passes m_EffectTimeout, HideWonEffect
	/// moves to the next line.
	/// </summary>
	private void Update()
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
				m_ShowStopSpinButtonTime	= 0.0f;				
				m_CanShowStopSpinButton		= false;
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
	#endregion
	#region Spin methods
	/// <summary>
	/// Clears the previous result and charges for the spin. The stake is taken from credits only in
	/// the base game. For example, bet 5 with 20 lines deducts 100. A bonus spin uses up a free
	/// spin instead, and tournament mode passes the spin to the tournament game.
	/// </summary>
	public void StartSpin()
	{
		m_ScatterCount = 0;
		m_CanContinueSpin = true;
		m_IsWonEffectEnabled = false;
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
			CreditsText.text						 = m_Credits.ToString();
			m_WasBonusGamePlaing = false;
		}
		
		SpinButton.interactable = false;
		
		// The stop and auto buttons are offered only on manual base-game spins.
		if(!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0.0f;
			AutoButton.gameObject.SetActive(true);
		}
		
		m_SpinedSymbolsCount = 0;
		int ReelsCount = m_Reels.Length;
		for(int i = 0; i < ReelsCount; ++i)
		{
			// With CPT_RightToLeft the reels start from the last one. The start delay uses the
			// loop position, so the reel read first by the pay-line check always starts first.
			int ReelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? ReelsCount - 1 - i : i;
			// Each reel lands a random number of symbols away from its normal stop, within
			// RandMin..RandMax-1.
			int SpinOffset = Random.Range(RandMin, RandMax);
			if(m_IsBonusGameActive)
			{
				if(Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
				{
					SpinOffset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(SpinOffset);
				}
			}
			// Reels start ReelDelayTime apart in loop order, so with 0.4 they start at 0, 0.4, 0.8
			// seconds and so on. The count each reel returns adds to the countdown that
			// OnSymbolStopped drains.
			m_SpinedSymbolsCount = m_SpinedSymbolsCount + m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
			m_SpinedReels[i] = 0;
		}
		
		UpdateBetLineControls();
		// Saved straight after the deduction, so the paid stake persists even if the scene closes
		// mid-spin.
		SavePlayerStates();
		
		if(!m_IsBonusGameActive)
		{
			m_Audio.PlayOneShot(ReelSpin);
		}
	}
	
	/// <summary>
	/// Stops all reels at once. Clearing m_CanContinueSpin keeps OnSymbolFinished from extending
	/// the spin for scatters after a manual stop.
	/// </summary>
	public void StopSpin()
	{
		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;
		foreach(CReelMagicKingdom Reel in m_Reels)
		{
			Reel.StopSpin();
		}
	}
	#endregion
	#region Get/Set methods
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
	/// Tournament mode ignores the index and always returns m_TournamentBet.
	/// </summary>
	public int GetBetByIndex(int BetIndex)
	{
		return m_IsTournamentActive ? m_TournamentBet : BetLineConfig[BetIndex];
	}
	
	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}
	
	public void SetBonusIconType(ESymbolTypeMagicKingdom _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}
	
	public ESymbolTypeMagicKingdom GetBonusIconType()
	{
		return (ESymbolTypeMagicKingdom)(int)m_BonusIconType;
	}
	
	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}
	#endregion
	#region Init methods
	/// <summary>
	/// Both reel sets are initialised, parented to this machine and shifted by a random offset, so
	/// each starts on a varied face. Only the set chosen by SetCurrentReel is visible and spun.
	/// </summary>
	private void InitReels()
	{
		m_Reels_Base = new CReelMagicKingdom[CSlotMachineBase.ReelsCount];
		m_Reels_Bonus = new CReelMagicKingdom[CSlotMachineBase.ReelsCount];
		m_SpinedReels = new int[CSlotMachineBase.ReelsCount];
		for (int i = 0 ; i < CSlotMachineBase.ReelsCount; ++i)
		{
			CReelMagicKingdom Reel									= BaseReel[i];
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels_Base[i] 										= Reel;
		}
		for (int i = 0 ; i < CSlotMachineBase.ReelsCount; ++i)
		{
			CReelMagicKingdom Reel									= BonusReel[i];
			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels_Bonus[i] 										= Reel;
		}
		SetCurrentReel(m_IsBonusGameActive);
	}

	/// <summary>
	/// Swapping the set changes which reels StartSpin and StopSpin drive. Visibility is changed per
	/// symbol object, not per reel.
	/// </summary>
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		if (IsBonusGameActive == false)
		{
			UnityEngine.Debug.Log("SET BASE REELS");
			m_Reels = m_Reels_Base;
			SetVisibleStatusReel(m_Reels_Base, true);
			SetVisibleStatusReel(m_Reels_Bonus, false);
		}
		else
		{
			UnityEngine.Debug.Log("SET BONUS REELS");
			m_Reels = m_Reels_Bonus;
			SetVisibleStatusReel(m_Reels_Base, false);
			SetVisibleStatusReel(m_Reels_Bonus, true);
		}
	}
	
	private void SetVisibleStatusReel(CReelMagicKingdom[] ReelList, bool IsVisible)
	{
		foreach(CReelMagicKingdom Reel in ReelList)
		{
			foreach(CSymbolMagicKingdom Symbol in Reel.m_Symbols)
			{
				Symbol.gameObject.SetActive(IsVisible);
			}
		}
	}
	
	/// <summary>
	/// The number of configured lines fixes the array size, which is the upper bound
	/// SetActivePayLinesCount accepts. Each line is cloned from PayLineBase and parented here.
	/// </summary>
	private void InitPayLines()
	{
		m_LeftLabelPositionYOffsets								= new int[CSlotMachineBase.SymbolsCount];
		m_RightLabelPositionYOffsets							= new int[CSlotMachineBase.SymbolsCount];
		for(int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}
		
		int PayLinesCount										= PayLinesConfig.GetLinesCount();
		m_PayLines												= new CPayLine[PayLinesCount];
		for(int i = 0; i< PayLinesCount; ++i)
		{
			CPayLine PayLine									= Instantiate<CPayLine>(PayLineBase);
			PayLine.Init(this, i, PayLinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
			PayLine.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i]										 = PayLine;
		}
	}

	/// <summary>
	/// Builds a one-off line through the given scatter cells in the configured scatter colour. It
	/// is not added to m_PayLines, so it is reached only through the won line that holds it.
	/// </summary>
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		CPayLine PayLine										= Instantiate<CPayLine>(PayLineBase);
		PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
		PayLine.GetComponent<Transform>().SetParent(transform);
		return PayLine;
	}
	
	private void InitSymbols()
	{
		m_Symbols												= new CSymbolMagicKingdom[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
	}
	#endregion
	#region Events methods
	/// <summary>
	/// Reels call this as each symbol settles. Indexes outside the visible rows are ignored. When a
	/// reel's last visible row arrives, it picks the stop sound and may lengthen the remaining
	/// reels' spin.
	/// </summary>
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolMagicKingdom _Symbol)
	{
		if (_SymbolIndex >= 0 && _SymbolIndex < CSlotMachineBase.SymbolsCount)
		{
			m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
			m_SpinedReels[_ReelIndex]++;
			
			if(_Symbol.GetSymbolType() == ESymbolTypeMagicKingdom.ST_SCATTER)
			{
				m_ScatterCount ++;
			}

			int ReelCount = m_Reels.Length;
			if(m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
			{
				bool HasScatter = false;
				for(int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
				{
					if(m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeMagicKingdom.ST_SCATTER)
					{
						HasScatter = true;
						break;
					}
				}
				
				// Counts the reels still to stop, in spin order. Left to right with five reels,
				// reel 1 finishing leaves 3, while right to left it leaves 1.
				int ReelsLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex : ReelCount - _ReelIndex - 1;
				// The scatter sound plays only if this reel shows a scatter and enough reels
				// remain to reach three scatters. For example, 2 scatters with 3 reels left gives
				// 5 ≥ 3, so Scatters[1] plays.
				AudioClip ReelStopSound = HasScatter == false || (m_ScatterCount + ReelsLeft) < 3 ? ReelStop : Scatters[m_ScatterCount - 1];
				m_Audio.PlayOneShot(ReelStopSound);
				
				// With two scatters down, the remaining reels keep spinning longer, each half a
				// ScatterSpinTime more than the previous one. With 1.5 that is 1.5, 2.25, 3.0
				// seconds. The bonus spin sound starts after the stop sound finishes.
				if(m_CanContinueSpin && m_ScatterCount >=2 && ReelsLeft > 0)
				{
					StartCoroutine(DelayAction(ReelStopSound.length, () => { m_Audio.Stop(); m_Audio.PlayOneShot(ReelSpinBonus); }));
					
					float SpinContinueTime = ScatterSpinTime;
					for(int i = 1; i <= ReelsLeft; ++i)
					{
						m_Reels[CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(SpinContinueTime, ScatterSpinSpeed);
						SpinContinueTime += ScatterSpinTime/2.0f;
					}
					
					m_CanContinueSpin = false;
				}
			}
		}
	}
	
	/// <summary>
	/// When the countdown reaches zero, evaluation waits one ReelStop clip length so the last stop
	/// sound finishes before results appear.
	/// </summary>
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolMagicKingdom _Symbol)
	{
		m_SpinedSymbolsCount--;
		if(m_SpinedSymbolsCount <= 0)
		{
			m_Audio.Stop();
			StartCoroutine(DelayAction(ReelStop.length, () => { CheckPayLines(); StopSpinButton.gameObject.SetActive(false); m_CanShowStopSpinButton = false;} ));
		}
	}
	#endregion
	#region Bonus Game event methods
	/// <summary>
	/// Called when the bonus panel closes. A finished bonus marks one video ad and starts the Take
	/// or Risk prompt. An ongoing bonus spins again, after the CheckBonusGameIcon delay if it was
	/// already active, or at once when it is just starting.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		// Keeps the incoming flag, because m_IsBonusGameActive is overwritten before the branches
		// run.
		bool Temp = _IsBonusGameActive;
		
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();
		
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		
		m_IsAutoSpin = false;
		
		if(_IsBonusGameFinished)
		{
			m_WasBonusGamePlaing = true;
			SetBonusIconType(ESymbolTypeMagicKingdom.ST_INVALID);
			PlayWaitingTakeWon();
		}
		else if(Temp == true)
		{
			float TimeOut = CheckBonusGameIcon();
			StartCoroutine(DelayAction(TimeOut, () => { StartSpin(); }));
		}
		else
		{
			StartSpin();
		}
	}
	#endregion
	#region Risk Game events methods
	/// <summary>
	/// While a card is being resolved, neither Take nor Risk can be pressed.
	/// </summary>
	public void OnRiskGameCardSelected()
	{
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}
	
	/// <summary>
	/// A loss wipes the pending win and leaves only the close button. A win doubles it, for example
	/// 40 to 80. A dead heat keeps the sum and simply re-enables Take.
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
				m_WinSum *= 2;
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
	#endregion
	#region Back button events methods
	/// <summary>
	/// The scene change waits ExitTimeout so the close sound can play, and banners are shut down
	/// before the new scene loads.
	/// </summary>
	public override void ExitToLobby()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => { if(m_AdsSystem != null) {m_AdsSystem.Shutdown();} SceneManager.LoadScene("Lobby"); }));
	}
	
	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		// Records the previous scene name in UserManager before loading the free-credits scene.
		StartCoroutine(DelayAction(ExitTimeout, () => { if(m_AdsSystem != null) {m_AdsSystem.Shutdown();} UserManager.Instance.SetPreviorsScene("Slot1"); SceneManager.LoadScene("FreeCredits"); } ));
	}
	
	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => { if(m_AdsSystem != null) {m_AdsSystem.Shutdown();} SceneManager.LoadScene("TournamentsMenu"); } ));
	}
	#endregion
	#region Bet line events methods
	/// <summary>
	/// The four step methods only propose a new value. SetActivePayLinesCount and SetBetLineIndex
	/// check the range and the debounce.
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
	#endregion
	#region Cheat buttons methods
	/// <summary>
	/// Forces a bonus of 5 spins. ShowPanel gets the flag from before it is set, so it can tell a
	/// fresh bonus from one already running. The tournament UI is hidden only when the bonus is
	/// entered fresh.
	/// </summary>
	public void OnCheatBonusButtonClick()
	{
		m_BonusSpinCount = 5;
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
	#endregion
	#region UI Buttons
	/// <summary>
	/// Clears the running win display before the info menu opens. TryUpdateMenuInfo then fills the
	/// pay table for the current bet and lines.
	/// </summary>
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
	/// Does not spin by itself. It only sets the flag that the end of CheckPayLines and
	/// HideWonEffect read to take the win and start the next spin.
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

	/// <summary>
	/// If wins are still on display, Take, Risk and Spin are handed back for a manual choice.
	/// Otherwise the auto button simply returns.
	/// </summary>
	public void OnStopAutoButtonClick()
	{
		if(IsButtonClickEnabled())
		{
			m_IsAutoSpin = false;
			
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
	/// Closes an open risk panel first, so its state is reset before the win is paid.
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
	/// Stops the blink and the win display before the risk panel opens. The pending m_WinSum is
	/// left for the risk game to double or wipe.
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
	
	/// <summary>
	/// Resets the Take, Risk and Close buttons to their idle state, then may show the post-bonus
	/// video.
	/// </summary>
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
	#endregion
	#endregion
	
	#region CDEV METHODS
	#region Credits, bet line and tournament methods
	/// <summary>
	/// Moves the pending win into credits. The sound, tournament score and save happen only for a
	/// non-zero win. The credit and tournament checks run either way and can end the game.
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
			CreditsText.text						 = m_Credits.ToString();
			AddTournamentsScore(m_WinSum);
			m_WinSum								 = 0;
			WinText.text							 = m_WinSum.ToString();
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
		}
		
		CheckCredits();
		CheckTournamentsGame();
	}
	
	/// <summary>
	/// Reduces the bet and then the line count until a spin is affordable, counting the pending win
	/// as funds. Returns false and calls GameOver when even one line at the chosen bet costs more
	/// than that.
	/// </summary>
	private bool CheckCredits()
	{
		if(m_IsTournamentActive)
		{
			return true;
		}
		
		bool CanBet										 = false;

		int Credits = m_Credits + m_WinSum;
		// First the bet index is lowered until bet * lines fits, then the line count is lowered.
		// Example: credits 50, 20 lines, bets {1, 5, 10} at index 2 ends at index 0 with 20 lines
		// (1 * 20 = 20). If no bet index fits, the lowest index 0 is taken.
		for(int i = m_BetLineIndex; i >= 0; --i)
		{
			if(i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= Credits)
			{
				m_BetLineIndex							 = i;
				break;
			}
		}
		
		// Lines are lowered one at a time from the current count. With credits 50, bet 1 and 20
		// lines, 20 ≤ 50, so 20 stays. With credits 3 and a lowest bet of 5, no count fits and the
		// game ends.
		for(int i = m_ActivePayLinesCount; i >= 1; --i)
		{
			if(GetBet() * i <= Credits)
			{
				m_ActivePayLinesCount						 = i;
				CanBet							 = true;
				break;
			}
		}
		
		UpdateBetLineControls();
		
		if(!CanBet)
		{
			GameOver();
			return false;
		}

		return true;
	}

	/// <summary>
	/// Locks every control. The base game shows the game-over menu, while a tournament ends its own
	/// game and shows the final score.
	/// </summary>
	public void GameOver()
	{
		InfoButton.interactable						 = false;
		AutoButton.gameObject.SetActive(false);
		AutoButton.interactable						 = false;
		StopAutoButton.gameObject.SetActive(false);
		RiskButton.interactable						 = false;
		DecBetLineButton.interactable				 = false;
		IncBetLineButton.interactable				 = false;
		DecLinesButton.interactable					 = false;
		IncLinesButton.interactable					 = false;
		TakeButton.interactable						 = false;
		SpinButton.interactable						 = false;
		StopSpinButton.interactable					 = false;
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
	/// The debounce check runs first, so even an out-of-range request restarts the debounce timer.
	/// Old lines are hidden before the new count is shown, so shrinking the count leaves no stale
	/// lines visible.
	/// </summary>
	private void SetActivePayLinesCount(int _Count)
	{
		if(IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
		{
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();
			
			for(int i = 0; i < m_ActivePayLinesCount; ++i)
			{
				m_PayLines[i].HideLine();
			}
			
			m_ActivePayLinesCount						= _Count;
			
			for(int i = 0; i < m_ActivePayLinesCount; ++i)
			{
				m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
			}
			
			UpdateBetLineControls();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(Lines);
			
			SavePlayerStates();
		}
	}
	
	/// <summary>
	/// Range 0..BetLineConfig.Length-1. Any win display is cleared because the shown amounts no
	/// longer match the bet.
	/// </summary>
	private void SetBetLineIndex(int _Index)
	{
		if(IsButtonClickEnabled() && _Index >= 0 && _Index < BetLineConfig.Length)
		{
			m_BetLineIndex						= _Index;
			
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
	/// Refreshes the bet texts and enables each step button only when it is affordable and the
	/// machine is idle. Idle means no auto spin, bonus, win display, risk game, moving reels or
	/// pending win.
	/// </summary>
	private void UpdateBetLineControls()
	{
		BetText.text						 = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text						 = m_ActivePayLinesCount.ToString();
		BetLineText.text					 = GetBet().ToString();
		
		// Affordability is checked against m_Credits alone. Credits 100, bet 5 and 19 lines gives
		// 5 × 20 = 100 ≤ 100, so one more line is allowed.
		bool CanBet							 = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);
		bool CanBetLine						 = m_BetLineIndex < BetLineConfig.Length - 1  && !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);
		bool CanModifyParamsWithControl		 = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
		IncLinesButton.interactable			 = CanModifyParamsWithControl && CanBet;
		IncBetLineButton.interactable		 = CanModifyParamsWithControl && CanBetLine;
		DecLinesButton.interactable			 = CanModifyParamsWithControl && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable		 = CanModifyParamsWithControl && m_BetLineIndex > 0;
		
		// Lines beyond the active count are always hidden here, so a lowered count never leaves
		// extra lines drawn.
		for(int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
		{
			m_PayLines[i].HideLine();
		}
	}
	
	/// <summary>
	/// Tournament mode hides the base-game stake and credit widgets and every pay line.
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
			for(int i = 0; i < m_PayLines.Length; ++i)
			{
				m_PayLines[i].HideLine();
			}
		}
	}
	
	/// <summary>
	/// Updated only while the info menu is open. Otherwise the menu refreshes on its next
	/// ShowInfoMenu.
	/// </summary>
	private void TryUpdateMenuInfo()
	{
		if(m_MenuInfo.isActiveAndEnabled)
		{
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
		}
	}
	#endregion
	#region Pay lines methods
	/// <summary>
	/// Centres the grid on the origin using integer halves. With five reels, reel 0 sits at (0 - 2)
	/// × 1.4 = -2.8, and reel 2 sits at 0.
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		return new Vector2
		(
			(_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x,
			(_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y
		);
	}

	/// <summary>
	/// Successive calls for one row fan labels out around the centre. Counter values 0, 1, 2, 3, 4
	/// map to 0, -1, +1, -2, +2 steps: odd values become -(n+1), then integer-halved. With a step
	/// of 0.256, the third label sits at +0.256.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float Step = CellSize.y / LabelOnSymbol;
		
		int Offset = m_LeftLabelPositionYOffsets[_SymbolIndex];
		m_LeftLabelPositionYOffsets[_SymbolIndex]++;
		
		if(Offset % 2 != 0)
		{
			Offset *= -1;
			Offset--;
		}
		
		return (Offset / 2) * Step;
	}
	
	/// <summary>
	/// Same fan-out sequence as the left labels, kept with a separate counter per row.
	/// </summary>
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float Step = CellSize.y / LabelOnSymbol;
		
		int Offset = m_RightLabelPositionYOffsets[_SymbolIndex];
		m_RightLabelPositionYOffsets[_SymbolIndex]++;
		
		if(Offset % 2 != 0)
		{
			Offset *= -1;
			Offset--;
		}
		
		return (Offset / 2) * Step;
	}
	
	/// <summary>
	/// Prices each active line from its first cell in check order, then all scatters on the grid.
	/// It adds to m_WinSum, records won lines for display and picks the next step. Bonus spins
	/// triple every payout.
	/// </summary>
	private void CheckPayLines()
	{
		int BonusGameWoinMul							= IsBonusGameActive() ? 3 : 1;

		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		
		m_WonLines.Clear();
		
		for(int i = 0; i < m_ActivePayLinesCount; ++i)
		{
			List<int>							SymbolIndexes = new List<int>();
			List<CSymbolMagicKingdom>			Symbols = new List<CSymbolMagicKingdom>();
			
			List<int>							DefaultScatterIndexes = new List<int>();
			List<CSymbolMagicKingdom>			DefaultScatters = new List<CSymbolMagicKingdom>();
			
			Vector2[]							Cells = PayLinesConfig.GetLineCells(i);
			// The line's symbol is fixed by the first non-wild cell, held in PrevSecondSymbolType,
			// which stays ST_INVALID while only wilds have been seen. Item ends as the last
			// non-wild symbol, or the first symbol if all are wild, and sets the price and minimum
			// length.
			int									StartIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? Cells.Length - 1 : 0;
			bool								HasWildInLine = false;
			CSymbolMagicKingdom					Item = m_Symbols[(int)Cells[StartIndex].x, (int)Cells[StartIndex].y];
			ESymbolTypeMagicKingdom				PrevSymbolType = Item.GetSymbolType();
			ESymbolTypeMagicKingdom				PrevSecondSymbolType = PrevSymbolType == ESymbolTypeMagicKingdom.ST_WILD ? ESymbolTypeMagicKingdom.ST_INVALID : PrevSymbolType;
			
			SymbolIndexes.Add(StartIndex);
			Symbols.Add(Item);
			
			if(PrevSymbolType == ESymbolTypeMagicKingdom.ST_WILD)
			{
				DefaultScatterIndexes.Add(StartIndex);
				DefaultScatters.Add(Item);
				HasWildInLine = true;
			}
			
			for(int j = 1; j < Cells.Length; ++j)
			{
				int Index								 = CheckType == ECheckPayLinesType.CPT_RightToLeft ? StartIndex - j : j;
				CSymbolMagicKingdom CurrentItem			 = m_Symbols[(int)Cells[Index].x, (int)Cells[Index].y];
				ESymbolTypeMagicKingdom CurrentSymbolType				 = CurrentItem.GetSymbolType();
				// The run stops at any scatter, after a leading scatter, or at a non-wild symbol
				// that differs from the line's symbol. For W A W A B the count is 4, with a wild
				// present.
				if(CurrentSymbolType == ESymbolTypeMagicKingdom.ST_SCATTER || PrevSecondSymbolType == ESymbolTypeMagicKingdom.ST_SCATTER || (PrevSecondSymbolType != ESymbolTypeMagicKingdom.ST_INVALID && PrevSecondSymbolType != CurrentSymbolType && CurrentSymbolType != ESymbolTypeMagicKingdom.ST_WILD))
				{
					break;
				}
				
				if(CurrentSymbolType != ESymbolTypeMagicKingdom.ST_WILD)
				{
					PrevSecondSymbolType = CurrentSymbolType;
					Item = CurrentItem;
				}
				else
				{
					HasWildInLine = true;
				}
				
				SymbolIndexes.Add(Index);
				Symbols.Add(CurrentItem);
				
				// The wild-run list grows only while every symbol so far and the current one are
				// wild. Any other symbol empties it for good, so it is non-empty only when the
				// counted line is all wilds.
				if(DefaultScatterIndexes.Count == j && CurrentSymbolType == ESymbolTypeMagicKingdom.ST_WILD)
				{
					DefaultScatterIndexes.Add(Index);
					DefaultScatters.Add(CurrentItem);
				}
				else
				{
					DefaultScatterIndexes.Clear();
					DefaultScatters.Clear();
				}
				
				PrevSymbolType							 = CurrentSymbolType;
			}
			
			// A line pays if its run reaches Item's minimum or a pure wild run reaches the wilds'
			// own minimum. Without a wild run the minimum stays at the reel count, which a count
			// of 0 cannot reach.
			int SymbolCount = SymbolIndexes.Count;
			int MinSize = Item.GetMinSize();
			int DefaultScatterCount = DefaultScatterIndexes.Count;
			int DefaultScatterMinSize = GetReelsCount();
			
			if(DefaultScatterCount != 0)
			{
				DefaultScatterMinSize = DefaultScatters[0].GetMinSize();
			}
			
			if(SymbolCount >= MinSize || DefaultScatterCount >= DefaultScatterMinSize)
			{
				// A wild in the line doubles the payout. Cost 10, bet 2, a wild and a bonus spin
				// gives 10 × 2 × 2 × 3 = 120. The pure wild run is priced without that doubling,
				// and on a tie the wild run is used.
				int		WildMultip		=	HasWildInLine ? 2 : 1;
				int		WinSum			=	Item.GetCost(SymbolCount) * GetBet() * WildMultip * BonusGameWoinMul;
				int		DefaultScatterWinSum	= 0;
				if(DefaultScatterCount != 0)
				{
					DefaultScatterWinSum		=	DefaultScatters[0].GetCost(DefaultScatterCount) * GetBet() * BonusGameWoinMul;
				}
				
				if(WinSum > DefaultScatterWinSum)
				{
					float	EffectTime					=	WonEffectTime;
					EWonType		WonType;
					AudioClip		Sound;
					if(SymbolCount <= ShortWonEffectIconCount)
					{
						EffectTime					=	WonEffectTime;
						WonType						=	EWonType.WT_BASE;
						// The sound lists are indexed by Item's symbol type, so each list
						// needs an entry at every symbol type value.
						Sound						=	IconsWonShort[(int)Item.GetSymbolType()];
					}
					else if(SymbolCount < ExtraWonEffectIconCount)
					{
						EffectTime					=	WonEffectTime;
						WonType						=	EWonType.WT_BASE;
						Sound						=	IconsWonMiddle[(int)Item.GetSymbolType()];
					}
					else
					{
						EffectTime					=	ExtraWonEffectTime;
						WonType						=	EWonType.WT_EXTRA;
						Sound						=	IconsWonLong[(int)Item.GetSymbolType()];
					}
					
					SetGreyscaleIconMode();
					
					foreach(CSymbolMagicKingdom WonSymbol in Symbols)
					{
						WonSymbol.ShowWonEffect(WonType);
					}
					
					m_WonLines.Add(new CWonLineMagicKingdom(WinSum, m_PayLines[i], SymbolIndexes, Symbols, EffectTime, WonType, m_Audio, Sound));
					
					m_WinSum									 +=  WinSum;
				}
				else
				{
					// Wild-run wins use index 11 of each sound list, picked by run length as for
					// normal lines.
					SetGreyscaleIconMode();

					AudioClip Sound = IconsWonShort[11];
					if(DefaultScatterCount <= ShortWonEffectIconCount)
					{
						Sound = IconsWonShort[11];
					}
					else if(DefaultScatterCount < ExtraWonEffectIconCount)
					{
						Sound = IconsWonMiddle[11];
					}
					else
					{
						Sound = IconsWonLong[11];
					}
					
					foreach(CSymbolMagicKingdom WonSymbol in Symbols)
					{
						WonSymbol.ShowWonEffect(EWonType.WT_BASE);
					}
					
					m_WonLines.Add(new CWonLineMagicKingdom(DefaultScatterWinSum, m_PayLines[i], DefaultScatterIndexes, DefaultScatters, WonEffectTime, EWonType.WT_BASE, m_Audio, Sound));
					m_WinSum								 +=  DefaultScatterWinSum;
				}
			}
		}
		
		// Scatters are counted over the whole grid, regardless of pay lines. Indexes just number
		// them in the order they are found.
		List<Vector2>	ScatterCells							= new List<Vector2>();
		List<int> 		Indexes							= new List<int>();
		List<CSymbolMagicKingdom>	Scatters							= new List<CSymbolMagicKingdom>();
		int				SymbolCounter					= 0;
		for(int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
		{
			for(int j = 0; j < CSlotMachineBase.SymbolsCount; ++j)
			{
				CSymbolMagicKingdom Symbol					= m_Symbols[i, j];
				if(Symbol.GetSymbolType() == ESymbolTypeMagicKingdom.ST_SCATTER)
				{
					ScatterCells.Add(new Vector2(i, j));
					Scatters.Add(Symbol);
					Indexes.Add(SymbolCounter++);
				}
			}
		}
		
		// Scatters pay on the total stake. Cost 5, bet 2 and 20 lines gives 200. Three or more
		// form a WT_SCATTER line and lock Take and Risk, because its display leads into free
		// spins.
		if(Scatters.Count > 0 && Scatters[0].GetMinSize() <= SymbolCounter)
		{
			SetGreyscaleIconMode();
			CPayLine ScatterLine						= CreateScatterLine(ScatterCells);
			int WinSum									= Scatters[0].GetCost(SymbolCounter) * GetBet() * m_ActivePayLinesCount * BonusGameWoinMul;
			AudioClip ScatterSound = SymbolCounter < 3 ? IconsWonScatter : IconsWonScatterLong;
			if(SymbolCounter >= 3)
			{
				m_WonLines.Add(new CWonLineMagicKingdom(WinSum, ScatterLine, Indexes, Scatters, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, ScatterSound));
				TakeButton.interactable = false;
				RiskButton.interactable = false;
			}
			else
			{
				m_WonLines.Add(new CWonLineMagicKingdom(WinSum, ScatterLine, Indexes, Scatters, ScatterEffectTime, EWonType.WT_BASE, m_Audio, ScatterSound));
				foreach(CSymbolMagicKingdom ScatterIcon in Scatters)
				{
					ScatterIcon.ShowWonEffect(EWonType.WT_BASE);
				}
			}
			m_WinSum									 +=  WinSum;
		}
		
		WinText.text						 = m_WinSum.ToString();
		SetTournamentsWin(m_WinSum);
		
		SavePlayerStates();
		
		// When credits cannot cover another spin, GameOver has already run, so nothing else is
		// offered.
		if((!m_IsTournamentActive && !CheckCredits()))
		{
			return;
		}
		
		if(m_IsBonusGameActive)
		{
			m_BonusGame.SetWinText(m_WinSum);
		}
		
		// With no wins, a tournament that cannot continue has already ended through GameOver.
		if(m_WonLines.Count == 0 && !CheckTournamentsGame())
		{
			return;
		}
		
		if(!m_IsAutoSpin)
		{
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive(false);
		}
		
		// Wins start the display cycle, with Take and Risk shown for manual play. With no wins, a
		// bonus moves to its next spin or finish, and auto play takes the zero win and spins again
		// after AutoSpinTimeout.
		if(m_WonLines.Count > 0)
		{
			if(!m_IsAutoSpin)
			{
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}
			
			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();
		}
	    else
	    {
			if(m_IsBonusGameActive)
			{
				float TimeOut = CheckBonusGameIcon();
				StartCoroutine(DelayAction(TimeOut, () => { OnBonusEffectFinished(); }));
			}
			else if(m_IsAutoSpin)
			{
				TakeWin();
				StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
			}
	    }
	}
	
	/// <summary>
	/// Acts only in grayscale mode and only before the first won line of this evaluation is added,
	/// so the grid is greyed once. Winning symbols then get their effect on top.
	/// </summary>
	private void SetGreyscaleIconMode()
	{
		if(m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count > 0)
		{
			return;
		}
		
		CSymbolMagicKingdom[,] Symbols = m_Symbols;
		int Row = Symbols.GetLength(0);
		int Column = Symbols.GetLength(1);
		for(int i = 0; i < Row; ++i)
		{
			for(int j = 0; j < Column; ++j)
			{
				CSymbolMagicKingdom Symbol							 = Symbols[i, j];
				if(Symbol != null)
				{
					Symbol.SetGrayScaleMode();
				}
			}
		}
	}

	/// <summary>
	/// Starts a pass from the first won line and pauses the bonus music so the win sounds stand
	/// out.
	/// </summary>
	private void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0.0f;
		m_WonLinesIndex = 0;
		
		if(m_IsBonusGameActive)
		{
			m_BonusBackAudio.Pause();
		}
		
		ShowWonEffect();
	}
	
	/// <summary>
	/// Stops audio and resets every pay line, every placed symbol and every recorded won line.
	/// Empty grid cells and a not-yet-created list are skipped.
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

		CSymbolMagicKingdom[,] Symbols							 = m_Symbols;
		int								Row						 = Symbols.GetLength(0);
		int								Column					 = Symbols.GetLength(1);
		for(int i = 0; i < Row; ++i)
		{
			for(int j = 0; j < Column; ++j)
			{
				CSymbolMagicKingdom Symbol						 = Symbols[i, j];
				if(Symbol != null)
				{
					Symbol.SetBaseColor();
					Symbol.HideWonEffect();
				}
			}
		}
		
		if(m_WonLines == null)
		{
			return;
		}
		
		foreach(CWonLineMagicKingdom WonLine in m_WonLines)
		{
			WonLine.HideWonEffect(false);
		}
	}

	/// <summary>
	/// Shows the line at m_WonLinesIndex and sets how long Update keeps it up. A scatter line first
	/// clears every symbol's effect so only the scatters stay highlighted.
	/// </summary>
	private void ShowWonEffect()
	{
		SetDarkColor();
		CWonLineMagicKingdom WonLine								 = m_WonLines[m_WonLinesIndex];
		m_EffectTimeout												 = m_IsWonEffectShowFirstTime == false ? WonEffectShowSecondTime : WonLine.GetShowTime();
		
		if(WonLine.IsScatter())
		{
			CSymbolMagicKingdom[,] Table 							 = m_Symbols;
			int Row													 = Table.GetLength(0);
			int Column												 = Table.GetLength(1);
			for(int i = 0; i < Row; ++i)
			{
				for(int j = 0; j < Column; ++j)
				{
					Table[i, j].HideWonEffect();
				}
			}
		}
		
		WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}
	
	/// <summary>
	/// Hides the current line and shows the next. After the last line, the pass ends and the next
	/// step is decided.
	/// </summary>
	private void HideWonEffect()
	{
		m_WonEffectTime = 0.0f;
		
		bool IsScatter						 = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);
		
		m_WonLinesIndex++;
		
		if(m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect();
		}
		else
		{
			m_IsWonEffectEnabled = false;
			bool IsFirstTime = m_IsWonEffectShowFirstTime;
			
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
			
			// The scatter line is appended after all pay lines, so a scatter win is always the
			// last line of a pass. Free spins are set to BonusSpinCount in the base game and added
			// during a bonus, for example 3 left plus 10 gives 13.
			if(IsScatter)
			{
				SetDarkColor();
				
				if(!m_IsBonusGameActive)
				{
					m_BonusSpinCount							 = BonusSpinCount;
				} 
				else
				{
					m_BonusSpinCount							 +=  BonusSpinCount;
				}
				m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
				if(m_IsTournamentActive && !m_IsBonusGameActive)
				{
					m_TournamentGame.SetUIVisible(false, true);
				}
				m_IsBonusGameActive							 = true;
				
				SavePlayerStates();
			} 
			else
			{
				// Without a scatter, a bonus goes on or finishes, and auto play takes the win and
				// spins unless the tournament is over. In manual play the pass repeats, and the
				// Take or Risk blink starts after the first pass.
				if(m_IsBonusGameActive)
				{
					float ShowBonusPanelTimeOut = CheckBonusGameIcon();
					StartCoroutine(DelayAction(ShowBonusPanelTimeOut, () => { OnBonusEffectFinished(); }));
				}
				else if(m_IsAutoSpin)
				{
					TakeWin();
					if(CheckTournamentsGame())
					{
						StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
					}
				}
				else
				{
					ShowAllWonEffects();
					if(IsFirstTime)
					{
						PlayWaitingTakeWon();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Symbols are darkened only in dark-colour mode, but pay-line labels are darkened in every
	/// mode.
	/// </summary>
	private void SetDarkColor()
	{
		if(m_CheatEffectType == EEffectType.ET_DarkColor)
		{
			CSymbolMagicKingdom[,] Symbols = m_Symbols;
			int Row = Symbols.GetLength(0);
			int Column = Symbols.GetLength(1);
			for(int i = 0; i < Row; ++i)
			{
				for(int j = 0; j < Column; ++j)
				{
					Symbols[i, j].SetDarkColor();
				}
			}
		}
		
		foreach(CPayLine PayLine in m_PayLines)
		{
			PayLine.SetLabelDarkColor();
		}
	}
	
	/// <summary>
	/// Shows the finished-bonus panel and offers Take or Risk for the bonus total. Auto play is
	/// switched off.
	/// </summary>
	private void FinishBonusGame()
	{
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		m_BonusSpinCount									 = 0;
		
		TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Runs the callback after the given seconds as a coroutine on this component, so it stops with
	/// this object.
	/// </summary>
	private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}
	
	/// <summary>
	/// Saves state and returns a zero delay, so callers run their follow-up action straight after
	/// the wait.
	/// </summary>
	private float CheckBonusGameIcon()
	{
		SavePlayerStates();
		return 0.0f;
	}
	
	private void OnBonusEffectFinished()
	{
		if(m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
		}
		else
		{
			StartSpin();
		}
	}
	#endregion
	#region Waiting methods
	/// <summary>
	/// Enables Take and Risk and starts the blinking prompt loop.
	/// </summary>
	private void PlayWaitingTakeWon()
	{
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}

	/// <summary>
	/// One cycle schedules four sprite states at 0, 0.5, 1.0 and 1.5 seconds for a 2 second period,
	/// alternating Take lit and Risk lit. The cycle then schedules itself again while waiting stays
	/// enabled.
	/// </summary>
	private void PlayWaitingEffect()
	{
		if(m_IsWaitingEnabled)
		{
			const int ButtonStatesCount = 4;
			float WaitingTime = 0;
			for(int i = 0; i < ButtonStatesCount; ++i)
			{
				WaitingTime = PlayWaitingEffectTime / ButtonStatesCount * i;
				bool IsTakeEnabled = i % 2 == 0;
				StartCoroutine(DelayAction(WaitingTime, () => SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled)));
			}
			
			m_Audio.PlayOneShot(WaitingTakeWon);
			m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => PlayWaitingEffect()));
		}
	}
	
	/// <summary>
	/// Both sprites are reset while m_IsWaitingEnabled is still true, because
	/// SetTakeRiskButtonSprite ignores calls once it is false. Pending sprite steps from the last
	/// cycle are then ignored too.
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
			TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
			RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
		}
	}
	#endregion
	#region Save and load states
	/// <summary>
	/// Base-game bonus state goes to ObscuredPrefs, and lines, bet index, win and credits go
	/// through UserManager. In a tournament everything goes to the tournament game, so the
	/// base-game save is left untouched.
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
	/// Missing keys fall back to defaults: DefaultCredits, DefaultBetIndex, no win and no bonus.
	/// The line count always starts at UserManager.Instance.MaxLines. A tournament starts from
	/// DefaultCredits and bet index 0 and uses the tournament's own bet, win and bonus data.
	/// </summary>
	private void LoadPlayerStates()
	{
		m_IsTournamentActive				 = ObscuredPrefs.GetBool("IsTournamentActive");
		
		if(!m_IsTournamentActive)
		{
			m_Credits						 = ObscuredPrefs.HasKey("Credits") == false ? DefaultCredits : ObscuredPrefs.GetInt("Credits");
			m_ActivePayLinesCount			 = UserManager.Instance.MaxLines;
			m_BetLineIndex					 = ObscuredPrefs.HasKey("BetIndex") == false ? DefaultBetIndex : ObscuredPrefs.GetInt("BetIndex");
			m_WinSum						 = ObscuredPrefs.HasKey("WinSum") == false ? 0 : ObscuredPrefs.GetInt("WinSum");
			m_IsBonusGameActive				 = ObscuredPrefs.HasKey("IsBonusGameActive") == false ? false : ObscuredPrefs.GetBool("IsBonusGameActive");
			m_BonusIconType					 = ObscuredPrefs.HasKey("BonusIconType") == false ? -1 : ObscuredPrefs.GetInt("BonusIconType");
			m_BonusSpinCount				 = ObscuredPrefs.HasKey("BonusSpinCount") == false ? 0 : ObscuredPrefs.GetInt("BonusSpinCount");
			
		}
		else
		{
			CCurrentTournamentData Data		 = UserManager.Instance.GetCurrentTournament();

			m_Credits						 = DefaultCredits;
			m_ActivePayLinesCount			 = UserManager.Instance.MaxLines;
			m_BetLineIndex					 = 0;
			
			m_TournamentBet					 = Data.m_Bet;
			m_WinSum						 = Data.m_WinSum;
			m_IsBonusGameActive				 = Data.m_IsBonusGameActive;
			m_BonusIconType					 = Data.m_BonusIconType;
			m_BonusSpinCount				 = Data.m_BonusSpinCount;
			
			m_TournamentGame.LoadPlayerStates(Data.m_ID, Data.m_Score, Data.m_SpinCount, Data.m_TimeLeft);
		}
	}
	#endregion
	#region Ads methods
	/// <summary>
	/// Shows at most one video after a finished bonus. The flag is cleared before the ad call.
	/// </summary>
	private void TryShowVideoAds()
	{
		if(m_WasBonusGamePlaing)
		{
			m_WasBonusGamePlaing = false;
			
			if(m_AdsSystem != null)
			{
				m_AdsSystem.ShowVideo();
			}
		}
	}
	#endregion
	#region Miscellaneous methods
	/// <summary>
	/// Accepts a click only if ButtonDisabledTime has passed since the last accepted one, then
	/// restarts the timer. A second click within 0.3 s is ignored.
	/// </summary>
	private bool IsButtonClickEnabled()
	{
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			return false;
		}
		
		m_ButtonDisabledTimeout = 0;
		return true;
	}
	#endregion
	#region Tournaments methods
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
	/// Ends the game when a tournament cannot continue, unless a bonus is running. Auto play is
	/// switched off first so no further spin is scheduled.
	/// </summary>
	private bool CheckTournamentsGame()
	{
		if(m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
		{
			m_IsAutoSpin = false;
			GameOver();
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Acts only when the machine is idle: reels stopped, no bonus, and no won lines listed. While
	/// wins are listed the index stays below their count, so an untaken win defers the check.
	/// </summary>
	public override void OnTournamentTimeFinushed()
	{
		if(m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
		{
			CheckTournamentsGame();
		}
	}
	#endregion
	#endregion
}
