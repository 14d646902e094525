/*
 * Runs a reel slot machine that spins reels, scores pay lines and scatters, pays wins into credits
 * and leads into free bonus spins, a double-or-nothing risk game and a tournament mode. Start
 * loads saved state, then Init builds the pay lines, the base and bonus reel sets and the symbol
 * grid. During a spin, StartSpin starts the reels, which call back OnSymbolFinished as each symbol
 * lands and OnSymbolStopped as each one stops. After the last stop, CheckPayLines fills m_WonLines
 * and m_WinSum, and Update steps through those wins via HideWonEffect, which may open the bonus
 * panel, run the next bonus spin or auto-spin again. State is saved through SavePlayerStates after
 * most changes, into prefs normally or into the tournament object in tournament mode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineDragonsDeep : CSlotMachineBase
{
    /// <summary>
    /// Starting balance when no "Credits" key is saved, and the fixed starting balance in
    /// tournament mode.
    /// </summary>
    public int DefaultCredits = 1000;

	/// <summary>
	/// Sets both the order in which reels start, and so land, and the direction pay lines are read;
	/// CPT_RightToLeft reverses both.
	/// </summary>
	public ECheckPayLinesType CheckType = ECheckPayLinesType.CPT_LeftToRight;
    public float SpinSpeed = 0.5f;
	/// <summary>
	/// Passed to every reel's StartSpin together with SpinSpeed.
	/// </summary>
	public float SpinTime = 2;

    /// <summary>
    /// Speed and time used when reels are kept spinning for scatter suspense in OnSymbolFinished.
    /// </summary>
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;

	/// <summary>
	/// Bounds for the random reel offset, overwritten from UserManager in Start. Random.Range with
	/// ints excludes the upper bound, so -5 and 5 give offsets -5 to 4.
	/// </summary>
	public int RandMin = -5;
	public int RandMax = 5;

    /// <summary>
    /// Percent chance that a reel keeps a raw offset during bonus spins. Each reel draws 0 to 99,
    /// and draws at or above this value take an offset without a scatter; with 2, about 98 of 100
    /// reels are moved off scatters.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// Start delay step between reels: the reel started i-th waits ReelDelayTime * i, so with 0.4
    /// the fifth one starts 1.6 s after the first.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    public int DefaultBetIndex = 0;
	
	/// <summary>
	/// World size of one symbol cell, used by CoordToPos and by the label offset steps.
	/// </summary>
	public static Vector2 CellSize = new Vector2(1.415f, 1.28f);
	/// <summary>
	/// Number of label slots that fit in one cell height; one slot is 1.28 / 5 = 0.256 units.
	/// </summary>
	public static int LabelOnSymbol = 5;

    /// <summary>
    /// Seconds after a manual spin starts before Update reveals the stop button.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;

    /// <summary>
    /// Pause between taking a win and the next automatic spin.
    /// </summary>
    public float AutoSpinTimeout = 0.5f;

    /// <summary>
    /// Delay between the close sound and loading the next scene in the Exit methods.
    /// </summary>
    public float ExitTimeout = 1f;

	public CSlotMachineDragonsDeep() 
	{
	}
	
	/// <summary>
	/// Scene-assigned reels; InitReels reads the first ReelsCount entries of each array.
	/// </summary>
	public CReelDragonsDeep[] BaseReel;
	public CReelDragonsDeep[] BonusReel;
	/// <summary>
	/// Template cloned once per configured pay line and again for every scatter win.
	/// </summary>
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

    /// <summary>
    /// Per-line bet for each bet step, indexed by m_BetLineIndex outside tournament mode.
    /// </summary>
    public int[] BetLineConfig;
	/// <summary>
	/// Display time per won line on the repeat passes, after the first pass used each line's own
	/// time.
	/// </summary>
	private float WonEffectShowSecondTime = 1f;
	private float WonEffectTime = 2;
    private float ExtraWonEffectTime = 4;
    private float ScatterEffectTime = 6;
    /// <summary>
    /// Won counts up to 2 use the short clip, 3 and 4 the middle clip, and 5 or more the long clip
    /// with the extra effect and ExtraWonEffectTime.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;

	public CBonusGameDragonsDeep m_BonusGame;
    public CRiskGameDragonsDeep m_RiskGame;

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
    /// Indexed by m_ScatterCount - 1 when a reel lands showing a scatter, so it needs one clip per
    /// scatter that can land in a spin.
    /// </summary>
    public List<AudioClip> Scatters;
    /// <summary>
    /// Indexed by the symbol type cast to int, so each list needs an entry for every payable type.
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
    /// Points at either the base or the bonus array; SetCurrentReel swaps it.
    /// </summary>
    private CReelDragonsDeep[] m_Reels = null;

    private CReelDragonsDeep[] m_Reels_Base = null;
    private CReelDragonsDeep[] m_Reels_Bonus = null;

	private CPayLine[] m_PayLines = null;
	/// <summary>
	/// Visible grid indexed [reel, row], filled by OnSymbolFinished as symbols land and read by all
	/// scoring and effect code.
	/// </summary>
	private CSymbolDragonsDeep[,] m_Symbols = null;
	/// <summary>
	/// Sum of the symbol counts returned by each reel's StartSpin, counted down by OnSymbolStopped;
	/// above zero it means reels are still moving.
	/// </summary>
	private int m_SpinedSymbolsCount = 0;
	/// <summary>
	/// Per reel count of landed rows this spin; a reel is complete when it equals SymbolsCount.
	/// </summary>
	private int[] m_SpinedReels = null;

	/// <summary>
	/// Per row counters of labels already placed on each side; each offset query takes the next
	/// slot.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets = null;
	private int[] m_RightLabelPositionYOffsets = null;

	private List<CWonLineDragonsDeep> m_WonLines = null;
	/// <summary>
	/// Position of the won line currently shown while Update cycles through m_WonLines.
	/// </summary>
	private int m_WonLinesIndex = 0;

	private bool m_IsWonEffectEnabled = false;
	/// <summary>
	/// True on the first pass over the wins, when each line uses its own show time; later passes
	/// use WonEffectShowSecondTime.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;

	/// <summary>
	/// Time since the last accepted click, used as a debounce of ButtonDisabledTime seconds.
	/// </summary>
	private float m_ButtonDisabledTimeout = 0f;
	private float m_WonEffectTime = 0f;
	private float m_EffectTimeout = 0f;
	private float ButtonDisabledTime = 0.3f;

	private bool m_CanShowStopSpinButton = false;
	private float m_ShowStopSpinButtonTime = 0f;

    /// <summary>
    /// CodeStage ObscuredInt keeps these values encoded in memory and converts implicitly to int.
    /// </summary>
    private ObscuredInt m_Credits = 0;
	private ObscuredInt m_BetLineIndex = 0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	private ObscuredInt m_WinSum = 0;

    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Saved bonus icon type; -1 and ST_INVALID both mark no icon.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    /// <summary>
    /// Free spins left; StartSpin takes one per bonus spin and HideWonEffect adds more on a scatter
    /// trigger.
    /// </summary>
    private ObscuredInt m_BonusSpinCount = 0;

    private bool m_IsAutoSpin = false;

    /// <summary>
    /// Set when a bonus round finishes and cleared by the next paid spin or when TryShowVideoAds
    /// shows a video.
    /// </summary>
    private bool m_WasBonusGamePlaing = false;

    private bool m_IsRiskGameActive = false;

    /// <summary>
    /// Scatters landed so far in the current spin.
    /// </summary>
    private int m_ScatterCount = 0;
    /// <summary>
    /// Allows the scatter suspense extension once per spin; StartSpin sets it, StopSpin and the
    /// extension clear it.
    /// </summary>
    private bool m_CanContinueSpin = false;

    /// <summary>
    /// While set, the take and risk buttons blink through PlayWaitingEffect.
    /// </summary>
    private bool m_IsWaitingEnabled = false;
    private Coroutine m_WaitingEffect;
    private float PlayWaitingEffectTime = 2f;

    /// <summary>
    /// Scatters that triggered the current bonus round, summed over retriggers.
    /// </summary>
    private int TotalQtyWinScatters = 0;

    /// <summary>
    /// Only ET_Grayscale enables the grey and dark symbol tints during win display.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

	private AudioSource m_Audio = null;
    private AudioSource m_BonusBackAudio = null;
    [HideInInspector]
    public AudioSource m_ButtonsAudio = null;

    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Fixed per-line bet in tournament mode, loaded from the tournament data.
    /// </summary>
    private int m_TournamentBet = 10;
    public CTournamentGame m_TournamentGame;

	void Start()
	{
        TotalQtyWinScatters = 0;
        if(m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }
        // Frame rate stays at 10 with vsync off until Init finishes and raises it to 40 with vsync
        // on.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        // Each camera is looked up by name; if one is absent, Find returns null and the
        // GetComponent call throws.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;
        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();
        // Spin bounds and the bonus scatter chance come from UserManager and replace the inspector
        // values.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key is set before LoadPlayerStates so prefs are read with it.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
		LoadPlayerStates();

		// Init must follow LoadPlayerStates, since it reads the loaded bonus, tournament, win and
		// bet values.
		Init();
	}

	private void Init()
	{
		// Pay lines come first because UpdateBetLineControls and CheckCredits read m_PayLines;
		// InitReels then picks the reel set from the loaded bonus flag.
		InitPayLines();
		InitReels();
		InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // Tournament mode hides the base bet, line and balance controls.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes an interrupted bonus round: with spins left it restores the bonus panel and
        // spins right away; with none it drops the bonus and shows the base reels.
        if(m_IsBonusGameActive)
        {
            if(m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();
                // m_WonLines is still null at this point; HideAllWonEffects checks for null before
                // using it.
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

        // A win left unpaid in the last session is paid on load, for example 500 credits and 40
        // won give 540.
        if(!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
		CreditsText.text = m_Credits.ToString();

		// Total bet is the per-line bet times active lines, for example 10 * 20 = 200.
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = GetBet().ToString();
        UpdateBetLineControls();
        // Funds are not checked during bonus spins, which cost nothing.
        if(!m_IsBonusGameActive)
        {
            CheckCredits();
        }

		m_WonLines = new List<CWonLineDragonsDeep>();

        m_IsAutoSpin = false;

        m_ScatterCount = 0;
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

	void Update()
	{
		// Counts up only to ButtonDisabledTime, which is all IsButtonClickEnabled needs.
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
				m_ShowStopSpinButtonTime = 0f;
				m_CanShowStopSpinButton = false;
			}
		}
		// Each won line stays on screen for m_EffectTimeout, then HideWonEffect shows the next one
		// or ends the cycle.
		if(m_IsWonEffectEnabled)
		{
			m_WonEffectTime += Time.deltaTime;
			if(m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect();
			}
		}
    }

	/// <summary>
	/// Takes the cost of a spin and starts every reel: a bonus spin uses one free spin, a
	/// tournament spin goes to the tournament object, and otherwise total bet is taken from
	/// credits, for example 10 per line on 20 lines takes 200.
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
			m_Credits -= (GetBet() * m_ActivePayLinesCount);
			CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
		}
        

		SpinButton.interactable = false;
		// The delayed stop button and the auto button appear only for manual spins outside a bonus
		// round.
		if(!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0f;
			AutoButton.gameObject.SetActive(true);
		}

		m_SpinedSymbolsCount = 0;
		int ReelCount = m_Reels.Length;
		for(int i = 0; i < ReelCount; ++i)
		{
			// Reels are started in landing order, so with CPT_RightToLeft the last reel gets delay
			// 0 and the first the longest delay.
			int CurReel = CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : ReelCount - i - 1;
			int RandSpin = Random.Range(RandMin, RandMax);

            // Random.Range(0, 100) yields 0 to 99; only draws below ChanceGetScatterInBonusGame
            // keep an offset that may show a scatter.
            if(m_IsBonusGameActive && (Random.Range(0, 100) >= ChanceGetScatterInBonusGame))
            {
                RandSpin = m_Reels[CurReel].GetSpinOffsetWithoutScatter(RandSpin);
            }

            // Each reel returns how many symbol stops it will report; OnSymbolStopped counts these
            // down.
            m_SpinedSymbolsCount += m_Reels[CurReel].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, RandSpin);
			
			// Clears the landed row count for the next OnSymbolFinished round; all entries are
			// reset since i covers every index.
			m_SpinedReels[i] = 0;
		}

        UpdateBetLineControls();
        // Saved after credits or free spins have been reduced, so a restart mid-spin keeps the
        // charge.
        SavePlayerStates();

        if(!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

	/// <summary>
	/// Cuts the spin sound, hides the stop button and cancels any scatter suspense before asking
	/// every reel to stop; scoring still runs through the normal stop callbacks.
	/// </summary>
	public void StopSpin()
	{
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach(CReelDragonsDeep Reel in m_Reels)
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
	/// In tournament mode the index is ignored and the fixed tournament bet is returned.
	/// </summary>
	public int GetBetByIndex(int BetIndex)
	{
        if(!m_IsTournamentActive)
        {
            return BetLineConfig[BetIndex];
        }

        return m_TournamentBet;
	}

	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}

	public void SetBonusIconType( ESymbolTypeDragonsDeep _BonusType )
	{
		m_BonusIconType = (int)_BonusType;
	}

	public ESymbolTypeDragonsDeep GetBonusIconType()
	{
		// The obscured value is converted to int before the enum cast.
		return (ESymbolTypeDragonsDeep)(int)m_BonusIconType;
	}
		
	/// <summary>
	/// Free spins for a scatter count: 3 gives 5, 4 gives 10 and any other count gives 25; callers
	/// only pass counts of 3 or more.
	/// </summary>
	public int GetBonusSpinCount(int QtyWinScatter)
	{
        switch(QtyWinScatter)
        {
            case 3: 
                return 5;

            case 4: 
                return 10;

            default:
                return 25;
        }
	}

	/// <summary>
	/// Both reel sets are built, each reel told its index, reparented and moved by a random offset;
	/// SetCurrentReel then shows one set and hides the other.
	/// </summary>
	private void InitReels()
	{
		m_Reels_Base = new CReelDragonsDeep[ReelsCount];
        m_Reels_Bonus = new CReelDragonsDeep[ReelsCount];

        m_SpinedReels = new int[ReelsCount];
		for(int i = 0; i < ReelsCount; ++i)
		{
			CReelDragonsDeep Reel = BaseReel[i];
			Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
			Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = Reel;
		}

        for (int i = 0; i < ReelsCount; ++i)
        {
            CReelDragonsDeep Reel = BonusReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = Reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Swaps m_Reels, which every spin and callback uses, and toggles the symbol objects of both
    /// sets so only the active one is visible.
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

    private void SetVisibleStatusReel(CReelDragonsDeep[] ReelList, bool IsVisible)
    {
        foreach (CReelDragonsDeep Reel in ReelList)
        {
            foreach (CSymbolDragonsDeep Symbol in Reel.m_Symbols)
            {
                Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

	/// <summary>
	/// Zeroes the per row label counters, then makes one CPayLine per configured line, passing its
	/// index, total count, colour and cells.
	/// </summary>
	private void InitPayLines()
	{
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		for(int i = 0; i < SymbolsCount; ++i)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		int LinesCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[LinesCount];
		for(int i = 0; i < LinesCount; ++i)
		{
			CPayLine PayLine = Instantiate(PayLineBase);
			PayLine.Init(this, i, LinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
			PayLine.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i] = PayLine;
		}
	}

    /// <summary>
    /// Builds an extra line through the actual scatter cells for one scatter win; it is not stored
    /// in m_PayLines.
    /// </summary>
    private CPayLine CreateScatterLine( List<Vector2> _Cells )
    {
        CPayLine PayLine = Instantiate(PayLineBase);
        PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        PayLine.GetComponent<Transform>().SetParent(transform);

        return PayLine;
    }

    private void InitSymbols()
    {
        // Sized [reels, rows]; stays empty until the first spin lands, which is why effect code
        // checks for null symbols.
        m_Symbols = new CSymbolDragonsDeep[ReelsCount, SymbolsCount];
    }

	/// <summary>
	/// Called by a reel as one of its symbols lands. Rows outside 0 to SymbolsCount - 1 are
	/// ignored, so only visible rows fill the grid and count towards a complete reel.
	/// </summary>
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolDragonsDeep _Symbol)
	{
		if(_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
		{
			return;
		}
			
		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        if (_Symbol.GetSymbolType() == ESymbolTypeDragonsDeep.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int ReelCount = m_Reels.Length;
        // Runs once per reel, when its last visible row lands.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
		{
            bool IsScatterReelStoped = false;
            for (int i = 0; i < SymbolsCount; i++)
            {
                if(m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeDragonsDeep.ST_SCATTER)
                {
                    IsScatterReelStoped = true;
                    break;
                }
            }

            // The scatter sound plays only if this reel shows a scatter and 3 scatters are still
            // reachable. m_ScatterCount plus the reels left must be at least 3. Example: 5 reels,
            // reel 1 lands with the first scatter, 1 + 5 - 1 - 1 = 4, so Scatters[0] plays. The
            // reels left are counted in the check direction, the order in which the reels land.
            bool IsRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
            int ReelsLeft = IsRightToLeft ? _ReelIndex : ReelCount - 1 - _ReelIndex;
            AudioClip ReelStoped = IsScatterReelStoped && (m_ScatterCount + ReelsLeft >= 3) ? Scatters[m_ScatterCount - 1] : ReelStop;
            m_Audio.PlayOneShot(ReelStoped);

            // Suspense: once 2 scatters are showing, every reel still to stop spins longer. The
            // extra times are ScatterSpinTime, then 1.5 times it, then 2 times it (1.5, 2.25, 3.0
            // s). The flag limits this to once per spin.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
            {
                // After the scatter clip ends, the normal stop sound is replaced by the bonus spin
                // loop for the reels still turning.
                StartCoroutine(DelayAction(ReelStoped.length, () => {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));
                float SpinTime = ScatterSpinTime;
                for (int i = 1; i <= ReelsLeft; i++)
                {
                    // Moves one reel per step in landing order from the reel that just stopped, so
                    // each remaining reel gets a longer extension.
                    m_Reels[IsRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(SpinTime, ScatterSpinSpeed);
                    SpinTime += ScatterSpinTime / 2;
                }
                m_CanContinueSpin = false;
            }
		}
	}

	/// <summary>
	/// Counts down the symbol stops from StartSpin. At zero, it waits one ReelStop clip, then
	/// scores the spin and hides the stop button.
	/// </summary>
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolDragonsDeep _Symbol)
	{
		m_SpinedSymbolsCount--;
		if(m_SpinedSymbolsCount <= 0)
		{
            m_Audio.Stop();
            StartCoroutine(DelayAction(ReelStop.length, () => { CheckPayLines(); StopSpinButton.gameObject.SetActive(false); m_CanShowStopSpinButton = false; }));
        }
	}

    /// <summary>
    /// Handles the bonus panel closing. A finished round clears the bonus icon, marks that a bonus
    /// was played and starts the take or risk blinking. A retrigger during a bonus resumes spins
    /// after CheckBonusGameIcon's zero delay, and the first entry spins at once.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool WasBonusGameActive = _IsBonusGameActive;
        // The bonus stays active unless the panel reports that it finished.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeDragonsDeep.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (WasBonusGameActive)
        {
            float Timeout = CheckBonusGameIcon();
            StartCoroutine(DelayAction(Timeout, () => { StartSpin(); }));
        }
        else
        {
            StartSpin();
        }
    }

    /// <summary>
    /// Take and risk stay locked while a risk card is being revealed.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// A lost risk zeroes the win and leaves only the close button. A won risk doubles it, for
    /// example 150 becomes 300, and a dead heat keeps the sum; both re-enable take and restart the
    /// blinking.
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
    /// After the risk panel closes, funds and tournament limits are checked again.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Each exit plays the close sound, waits ExitTimeout, shuts down ads if present and loads its
    /// scene.
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () => {
            if(m_AdsSystem != null)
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
            if(m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }
            // Stores this scene's name before switching to the free credits scene.
            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
        }));
    }

    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () => {
            if(m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }
            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// Range checks live in SetActivePayLinesCount and SetBetLineIndex; steps past either end do
    /// nothing.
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
    /// Debug shortcut that grants 5 free spins as if 3 scatters had landed; the panel gets the
    /// bonus flag as it was before it is set to true.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 5;
        TotalQtyWinScatters = 3;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false, TotalQtyWinScatters);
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
	/// Debounced; clears the win display and opens the info menu with pay values for the current
	/// bet and lines.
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
	/// Only sets the flag and swaps buttons; the automatic spins start where a spin's scoring ends,
	/// in CheckPayLines or HideWonEffect.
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
	/// If wins are being shown when auto stops, take, risk and spin come back so the player can
	/// collect; otherwise the auto button returns.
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
	/// Closes an open risk panel first, stops the blinking, hides take and risk, pays the win and
	/// may show a video after a bonus round.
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
	/// Not debounced; the risk button stays non-interactable until OnRiskGameFinished or the close
	/// button.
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
    /// Resets the risk controls to their normal state and hides take and risk; the close button is
    /// the only way back after a lost risk.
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

    /// <summary>
    /// Pays m_WinSum into credits; with a win of 0 only the funds and tournament checks run.
    /// Example: 500 credits and a win of 120 give 620, and the win shows 0.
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
	/// Lowers bet and then lines until total bet fits credits plus unpaid win. The bet index walks
	/// down to the first affordable step, index 0 always being accepted; lines then walk down from
	/// the current count. With steps {1, 2, 5, 10}, 20 lines and 150 in hand, bet 10 costs 200, so
	/// bet 5 is chosen (100), keeping 20 lines. If not even one line fits, the game ends.
	/// </summary>
	private bool CheckCredits()
	{
        if(m_IsTournamentActive)
        {
            return true;
        }
        bool IsGameAllowed = false;

		int TotalMoney = m_Credits + m_WinSum;
		for(int BetIndex = m_BetLineIndex; BetIndex >= 0; --BetIndex)
		{
			if(BetIndex == 0 || GetBetByIndex(BetIndex) * m_ActivePayLinesCount <= TotalMoney)
			{
				m_BetLineIndex = BetIndex;
				break;
			}
		}
		for(int LineCount = m_ActivePayLinesCount; LineCount >= 1; --LineCount)
		{
			if(GetBet() * LineCount <= TotalMoney)
			{
                m_ActivePayLinesCount = LineCount;
                IsGameAllowed = true;
                break;
			}
		}

		UpdateBetLineControls();

		if(!IsGameAllowed)
		{
			GameOver();
            return false;
		}

        return true;
	}

	/// <summary>
	/// Disables every control; outside a tournament it shows the game over menu, in a tournament it
	/// ends the tournament and shows its score.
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

    /// <summary>
    /// Debounced; accepts 1 to m_PayLines.Length lines, hides the old active lines and shows the
    /// new ones.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
	{
		if(IsButtonClickEnabled())
		{
			if(_Count >= 1 && _Count <= m_PayLines.Length)
			{
				m_IsWonEffectEnabled = false;
				m_WonLinesIndex = 0;
				HideAllWonEffects();

				for(int i = 0; i < m_ActivePayLinesCount; ++i)
				{
					m_PayLines[i].HideLine();
				}
				
				m_ActivePayLinesCount = _Count;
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
	}

	/// <summary>
	/// Debounced; accepts an index inside BetLineConfig and clears the win display.
	/// </summary>
	private void SetBetLineIndex(int _Index)
	{
		if(IsButtonClickEnabled())
		{
			if(_Index >= 0 && _Index < BetLineConfig.Length)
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
	}

	/// <summary>
	/// Refreshes bet texts and which step buttons work. Raise buttons check the next step against
	/// credits alone; for example 190 credits, bet 10 and 18 lines allow 19 lines, since 10 * 19 =
	/// 190. All four buttons lock during auto, bonus, win display, risk, spinning or while a win is
	/// unpaid.
	/// </summary>
	private void UpdateBetLineControls()
	{
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

		bool IsNextButtonEnabled = m_ActivePayLinesCount < m_PayLines.Length && (GetBet() * (m_ActivePayLinesCount + 1) > m_Credits) == false;
		bool IsBetButtonEnabled =  m_BetLineIndex < BetLineConfig.Length - 1 && (GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits) == false;

        bool IsAllControllsEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
        IncLinesButton.interactable = IsAllControllsEnabled && IsNextButtonEnabled;
		IncBetLineButton.interactable = IsAllControllsEnabled && IsBetButtonEnabled;
		DecLinesButton.interactable = IsAllControllsEnabled && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = IsAllControllsEnabled && m_BetLineIndex > 0;

		// Lines above the active count are always kept hidden.
		for(int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
		{
			m_PayLines[i].HideLine();
		}
	}

	/// <summary>
	/// Shows or hides the base panel, texts and step buttons; hiding also hides every pay line.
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
	/// Only updates the pay table while the info menu is open.
	/// </summary>
	private void TryUpdateMenuInfo()
	{
		if(m_MenuInfo.isActiveAndEnabled)
		{
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
		}
	}

	/// <summary>
	/// Places cell (0, 0) relative to the grid centre using whole-number halves; with 5 reels and 3
	/// rows, (0, 0) maps to (-2 * 1.415, -1 * 1.28) = (-2.83, -1.28).
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
	}

	/// <summary>
	/// Each call on a row takes the next slot and fans labels out around the cell centre. Calls 0
	/// to 4 give indexes 0, -2, 2, -4, 4, halved to 0, -1, 1, -2, 2 slots, which is 0, -0.256,
	/// 0.256, -0.512, 0.512 units. The counters are only zeroed in InitPayLines.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float LabelSize = CellSize.y / LabelOnSymbol;

		int LabelIndex = m_LeftLabelPositionYOffsets[_SymbolIndex];
		m_LeftLabelPositionYOffsets[_SymbolIndex] = LabelIndex + 1;

		if(LabelIndex % 2 != 0)
		{
			LabelIndex = -LabelIndex - 1;
		}

		return (LabelIndex / 2) * LabelSize;
	}

	/// <summary>
	/// Same fan-out as the left side, using its own counters.
	/// </summary>
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float LabelSize = CellSize.y / LabelOnSymbol;

		int LabelIndex = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex] = LabelIndex + 1;

		if(LabelIndex % 2 != 0)
		{
			LabelIndex = LabelIndex * -1 - 1;
		}

		return (LabelIndex / 2) * LabelSize;
	}

	/// <summary>
	/// Scores each active line along its cells in check direction and then scatters anywhere on the
	/// grid. Each paying line adds a CWonLineDragonsDeep and its pay to m_WinSum. Finally it checks
	/// funds and chooses what follows: win display, the next bonus spin, the next auto spin, or
	/// nothing for a manual spin without a win.
	/// </summary>
	private void CheckPayLines()
    {
        int WinMultipler = 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();
        for (int IPayLine = 0; IPayLine < m_ActivePayLinesCount; ++IPayLine)
        {
            List<int> WonIndexes = new List<int>();
            List<CSymbolDragonsDeep> WonSymbols = new List<CSymbolDragonsDeep>();

            List<int> WonWilsIndexes = new List<int>();
            List<CSymbolDragonsDeep> WonWilsSymbols = new List<CSymbolDragonsDeep>();

            Vector2[] PayLineCells = PayLinesConfig.GetLineCells(IPayLine);

            int First = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : PayLineCells.Length - 1;
            CSymbolDragonsDeep FirstSymbol = m_Symbols[(int)PayLineCells[First].x, (int)PayLineCells[First].y];

            ESymbolTypeDragonsDeep PreviousIconType = FirstSymbol.GetSymbolType();
			// A leading wild leaves the line type unset, so the first non-wild symbol sets it.
			ESymbolTypeDragonsDeep CurrentIconType = PreviousIconType != ESymbolTypeDragonsDeep.ST_WILD ? PreviousIconType : ESymbolTypeDragonsDeep.ST_INVALID;

            WonIndexes.Add(First);
            WonSymbols.Add(FirstSymbol);
            if (PreviousIconType == ESymbolTypeDragonsDeep.ST_WILD)
            {
				WonWilsIndexes.Add(First);
				WonWilsSymbols.Add(FirstSymbol);
            }

			for (int Reel = 1; Reel < PayLineCells.Length; ++Reel)
			{
				// For right to left, cells are read from the last one backwards.
				int CurReel = CheckType == ECheckPayLinesType.CPT_LeftToRight ? Reel : First - Reel;

				CSymbolDragonsDeep CurrentSymbol = m_Symbols[(int)PayLineCells[CurReel].x, (int)PayLineCells[CurReel].y];
				ESymbolTypeDragonsDeep PreCurType = CurrentSymbol.GetSymbolType();

				// The run stops at any scatter, after a scatter-typed start, or at a non-wild
				// symbol of a different type once the type is set.
				if (PreCurType == ESymbolTypeDragonsDeep.ST_SCATTER
					|| CurrentIconType == ESymbolTypeDragonsDeep.ST_SCATTER
					|| (CurrentIconType != ESymbolTypeDragonsDeep.ST_INVALID
						&& CurrentIconType != PreCurType	
						&& PreCurType != ESymbolTypeDragonsDeep.ST_WILD))
				{
					break;
				}

				if (PreCurType != ESymbolTypeDragonsDeep.ST_WILD)
				{
					CurrentIconType = PreCurType;
                    // The run's paying symbol becomes the last non-wild symbol matched, or stays
                    // the first cell if all are wild.
                    FirstSymbol = CurrentSymbol;
				}

				WonIndexes.Add(CurReel);
				WonSymbols.Add(CurrentSymbol);

				// Holds a run of wilds from the first cell. Any step that is not wild after only
				// wilds empties it.
				if (WonWilsIndexes.Count == Reel
					&& PreCurType == ESymbolTypeDragonsDeep.ST_WILD)
				{
					WonWilsIndexes.Add(CurReel);
					WonWilsSymbols.Add(CurrentSymbol);
				}
				else
				{
					WonWilsIndexes.Clear();
					WonWilsSymbols.Clear();
				}

				PreviousIconType = PreCurType;
			}

            // The wild list is non-empty only if every matched cell was wild, for example W, W,
            // then a scatter gives 2 wilds, while W, W, A, A gives an A run of 4.
            int WonIconsCount = WonIndexes.Count;
            int FirstMinSize = FirstSymbol.GetMinSize();
            int CurWonIconsCount = WonWilsIndexes.Count;
            // Outside a wild run, this local bound is the reel count and cannot be met by a count
            // of 0; with a wild run it becomes the wild symbol's minimum size.
            int ReelsCount = GetReelsCount();
            if(CurWonIconsCount != 0)
            {
                ReelsCount = WonWilsSymbols[0].GetMinSize();
            }

            // A line pays if its run reaches its symbol's minimum or an all-wild run reaches the
            // wild minimum.
            if (WonIconsCount >= FirstMinSize || CurWonIconsCount >= ReelsCount)
            {
                int ExtraMultipler = 1;

                // Pay is symbol cost for the run length times the per-line bet; both multipliers
                // are 1 here.
                int WinQty = FirstSymbol.GetCost(WonIconsCount) * GetBet() * ExtraMultipler * WinMultipler;
                int WinQtyForWilds = 0;
                if(CurWonIconsCount != 0)
                {
                    WinQtyForWilds = WonWilsSymbols[0].GetCost(CurWonIconsCount) * GetBet() * WinMultipler;
                }
                // The higher of the symbol pay and the all-wild pay is used; a tie goes to the
                // wild branch.
                if (WinQty > WinQtyForWilds)
                {
                    float WonIconsTime = WonEffectTime;
                    EWonType SymbolWonType = EWonType.WT_BASE;
                    AudioClip SoundClip = IconsWonShort[(int)CurrentIconType];

                    // For example 2 matched cells use the short clip and WonEffectTime, 4 the
                    // middle clip, and 5 the long clip with WT_EXTRA and ExtraWonEffectTime.
                    if (WonIconsCount > ShortWonEffectIconCount && WonIconsCount < ExtraWonEffectIconCount)
                    {
                        WonIconsTime = WonEffectTime;
                        SymbolWonType = EWonType.WT_BASE;
                        SoundClip = IconsWonMiddle[(int)CurrentIconType];
                    }
                    else if (WonIconsCount >= ExtraWonEffectIconCount)
                    {
                        WonIconsTime = ExtraWonEffectTime;
                        SymbolWonType = EWonType.WT_EXTRA;
                        SoundClip = IconsWonLong[(int)CurrentIconType];
                    }
                    // Greys the grid only before the first win of the spin has been added.
                    SetGreyscaleIconMode();

                    foreach (CSymbolDragonsDeep Symbol in WonSymbols)
                    {
                        Symbol.ShowWonEffect(SymbolWonType);
                    }

                    m_WonLines.Add(new CWonLineDragonsDeep(WinQty, m_PayLines[IPayLine], WonIndexes, WonSymbols, WonIconsTime, SymbolWonType, m_Audio, SoundClip));

                    m_WinSum += WinQty;
                }
                else
                {
                    SetGreyscaleIconMode();

                    AudioClip SoundClip = IconsWonShort[11];//Wild Sound Clip
                    if (CurWonIconsCount > ShortWonEffectIconCount && CurWonIconsCount < ExtraWonEffectIconCount)
                    {
                        SoundClip = IconsWonMiddle[11];//Wild Sound Clip
                    }
                    else if (CurWonIconsCount >= ExtraWonEffectIconCount)
                    {
                        SoundClip = IconsWonLong[11];//Wild Sound Clip
                    }

                    // All matched cells are highlighted, while the stored line only holds the wild
                    // cells.
                    foreach (CSymbolDragonsDeep Symbol in WonSymbols)
                    {
                        Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLineDragonsDeep(WinQtyForWilds, m_PayLines[IPayLine], WonWilsIndexes, WonWilsSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, SoundClip));

                    m_WinSum += WinQtyForWilds;
                }
            }
        }

        // Scatters are counted on the whole grid; their indexes are just 0 to n - 1.
        List<Vector2> ScatterCoords = new List<Vector2>();
        List<int> ScatterWonIconsIndexes = new List<int>();
        List<CSymbolDragonsDeep> ScatterWonSymbols = new List<CSymbolDragonsDeep>();
        int WonScatters = 0;
        for (int IReel = 0; IReel < GetReelsCount(); ++IReel)
        {
            for (int ISYmbol = 0; ISYmbol < SymbolsCount; ++ISYmbol)
            {
                CSymbolDragonsDeep Symbol = m_Symbols[IReel, ISYmbol];
                if (Symbol.GetSymbolType() == ESymbolTypeDragonsDeep.ST_SCATTER)
                {
                    ScatterCoords.Add(new Vector2(IReel, ISYmbol));
                    ScatterWonSymbols.Add(Symbol);
                    ScatterWonIconsIndexes.Add(WonScatters);
                    WonScatters++;
                }
            }
        }

        if (ScatterWonSymbols.Count > 0)
        {
            int FirstMinSize = ScatterWonSymbols[0].GetMinSize();
            if (FirstMinSize <= WonScatters)
            {
                SetGreyscaleIconMode();

                CPayLine NewPayLine = CreateScatterLine(ScatterCoords);
                // Scatter pay scales with total bet: cost times per-line bet times active lines,
                // for example 5 * 2 * 20 = 200.
                int WinQty = ScatterWonSymbols[0].GetCost(WonScatters) * GetBet() * m_ActivePayLinesCount * WinMultipler;
                AudioClip SoundClip = WonScatters < 3 ? IconsWonScatter : IconsWonScatterLong;

                // Three or more scatters are stored as WT_SCATTER and lock take and risk, since
                // HideWonEffect will start a bonus; fewer get a base effect shown now.
                if (WonScatters >= 3)
                {
                    m_WonLines.Add(new CWonLineDragonsDeep(WinQty, NewPayLine, ScatterWonIconsIndexes, ScatterWonSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, SoundClip));
                    TakeButton.interactable = false;
                    RiskButton.interactable = false;
                }
                else
                {
                    m_WonLines.Add(new CWonLineDragonsDeep(WinQty, NewPayLine, ScatterWonIconsIndexes, ScatterWonSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, SoundClip));
                    foreach (CSymbolDragonsDeep Symbol in ScatterWonSymbols)
                    {
                        Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                }

                m_WinSum += WinQty;
            }
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // CheckCredits may lower bet or lines or end the game; in a tournament it is skipped.
        if (m_IsTournamentActive || CheckCredits())
        {
            if (m_IsBonusGameActive)
            {
                m_BonusGame.SetWinText(m_WinSum);
            }

            if (m_WonLines.Count != 0 || CheckTournamentsGame())
            {
                // Manual play gets the spin button back; it is not re-enabled during auto.
                if (!m_IsAutoSpin)
                {
                    SpinButton.interactable = true;
                    AutoButton.gameObject.SetActive(false);
                }

				// Wins start the display cycle with take and risk shown unless auto is on; without
				// a win, a bonus round moves on, auto pays and spins again after AutoSpinTimeout,
				// and a manual spin just waits.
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
				else if (m_IsBonusGameActive)
				{
					float Timeout = CheckBonusGameIcon();
					StartCoroutine(DelayAction(Timeout, () => { OnBonusEffectFinished(); }));
				}
				else if(m_IsAutoSpin)
                {
                    TakeWin();
                    StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
                }
            }
        }
	}

    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            if (m_WonLines.Count == 0)
            {
                for (int IReel = 0; IReel < GetReelsCount(); ++IReel)
                {
                    for (int ISYmbol = 0; ISYmbol < SymbolsCount; ++ISYmbol)
                    {
                        CSymbolDragonsDeep Symbol = m_Symbols[IReel, ISYmbol];
                        if (Symbol != null)
                            Symbol.SetGrayScaleMode();
                    }
                }
            }
        }
    }

	/// <summary>
	/// Starts a display cycle from the first won line; bonus music pauses until the cycle ends in
	/// HideWonEffect.
	/// </summary>
	private void ShowAllWonEffects()
	{
        m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0f;
		m_WonLinesIndex = 0;

		if(m_IsBonusGameActive)
		{
            m_BonusBackAudio.Pause();
        }
		ShowWonEffect();
	}

	/// <summary>
	/// Clears every display trace: audio, line outlines and label colours, symbol tints and
	/// effects, and each stored won line.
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

		for (int IReel = 0; IReel < GetReelsCount(); ++IReel)
		{
			for (int ISYmbol = 0; ISYmbol < SymbolsCount; ++ISYmbol)
			{
				CSymbolDragonsDeep Symbol = m_Symbols[IReel, ISYmbol];
                if (Symbol != null)
                {
                    Symbol.SetBaseColor();
					Symbol.HideWonEffect();
				}
			}
		}

        if (m_WonLines != null)
        {
            foreach (CWonLineDragonsDeep WonLine in m_WonLines)
            {
                WonLine.HideWonEffect(false);
            }
        }
    }

	/// <summary>
	/// Dims the grid and labels, then shows the current line for its own time on the first pass or
	/// WonEffectShowSecondTime later. A scatter line first clears all symbol effects so only
	/// scatters stand out.
	/// </summary>
	private void ShowWonEffect()
	{
        SetDarkColor();

        CWonLineDragonsDeep CurrentWonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? CurrentWonLine.GetShowTime() : WonEffectShowSecondTime;

        if (CurrentWonLine.IsScatter())
        {
            for (int IReel = 0; IReel < GetReelsCount(); ++IReel)
            {
                for (int ISYmbol = 0; ISYmbol < SymbolsCount; ++ISYmbol)
                {
                    CSymbolDragonsDeep Symbol = m_Symbols[IReel, ISYmbol];
                    Symbol.HideWonEffect();
                }
            }
        }
        CurrentWonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

	/// <summary>
	/// Hides the current line and moves to the next. After the last one, the pass ends and the code
	/// chooses the next step.
	/// </summary>
	private void HideWonEffect()
    {
        m_WonEffectTime = 0f;
        // The scatter count is read before advancing, so at the end of a pass it comes from the
        // last line, where CheckPayLines puts any scatter win.
        int TotalQtyScatter = m_WonLines[m_WonLinesIndex].GetWinQtyScatters();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        if (m_WonLinesIndex >= m_WonLines.Count)
        {
            m_IsWonEffectEnabled = false;
            // Records whether the pass just finished was the first one.
            bool IsAnyScatterShowed = m_IsWonEffectShowFirstTime;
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

            // Three or more scatters award spins: a first trigger sets the count, a retrigger adds
            // to it, for example 2 left plus 4 scatters gives 12. The panel gets the bonus flag as
            // it was before the trigger.
            if (TotalQtyScatter >= 3)
            {
                SetDarkColor();

                if (!m_IsBonusGameActive)
                {
                    m_BonusSpinCount = GetBonusSpinCount(TotalQtyScatter);
                    TotalQtyWinScatters = TotalQtyScatter;
                }
                else
                {
                    m_BonusSpinCount += GetBonusSpinCount(TotalQtyScatter);
                    TotalQtyWinScatters += TotalQtyScatter;
                }

                m_BonusGame.ShowPanel(m_IsBonusGameActive, false, TotalQtyScatter);
                if (m_IsTournamentActive && !m_IsBonusGameActive)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }
                m_IsBonusGameActive = true;
                SavePlayerStates();
            }
            else if (m_IsBonusGameActive)
            {
                float Timeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(Timeout, () => { OnBonusEffectFinished(); }));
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

                if (IsAnyScatterShowed)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
        else
        {
            ShowWonEffect();
        }
            
    }

    /// <summary>
    /// Dark symbol tint applies only in grayscale mode; pay line labels are always darkened.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
			for (int IReel = 0; IReel < GetReelsCount(); ++IReel)
			{
				for (int ISYmbol = 0; ISYmbol < SymbolsCount; ++ISYmbol)
				{
                    m_Symbols[IReel, ISYmbol].SetDarkColor();
				}
			}
		}

        foreach (CPayLine PayLine in m_PayLines)
        {
            PayLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the bonus panel in its finished state, zeroes the spins and brings back take and risk
    /// so bonus winnings can be collected or risked.
    /// </summary>
    private void FinishBonusGame()
    {
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true, 0);    
        m_BonusSpinCount = 0;
        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits the given scaled time on this component's coroutine runner, then runs the callback.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns a zero delay for the callers' DelayAction.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();
        return 0;
    }

    /// <summary>
    /// Ends the bonus round when no free spins are left, otherwise spins again.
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

    /// <summary>
    /// Makes take and risk usable and starts their alternating blink.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Each 2 s cycle schedules 4 swaps at 0, 0.5, 1.0 and 1.5 s, with take lit on the even steps
    /// and risk on the odd steps, plays the waiting clip and reschedules itself. IsTakeEnabled is
    /// declared inside the loop, so each callback keeps its own value.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if(m_IsWaitingEnabled)
        {
            float TimeForEffect = 0;
            int EffectsCount = 4;
            for(int IEfect = 0; IEfect < EffectsCount; IEfect++)
            {
                TimeForEffect = PlayWaitingEffectTime / EffectsCount * IEfect;
                bool IsTakeEnabled = (IEfect % 2 == 0);
                StartCoroutine(DelayAction(TimeForEffect, () => {
                    SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
                }));
            }
            m_Audio.PlayOneShot(WaitingTakeWon);
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => { PlayWaitingEffect(); }));
        }
    }

    /// <summary>
    /// Sprites are restored before the flag is cleared, because SetTakeRiskButtonSprite only acts
    /// while the flag is set. Swaps still pending find the flag cleared and do nothing.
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

    /// <summary>
    /// Normal play writes bonus state to ObscuredPrefs and lines, bet, win and credits through
    /// UserManager; tournament play sends win and bonus state to the tournament object.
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
    /// Reads the tournament flag first. Normal play restores saved keys with defaults, but lines
    /// always start at UserManager's MaxLines. Tournament play starts at DefaultCredits, bet index
    /// 0 and the tournament's fixed bet, with win and bonus state from its data.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;

            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData Data = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = Data.m_Bet;
            m_WinSum = Data.m_WinSum;

            m_IsBonusGameActive = Data.m_IsBonusGameActive;
            m_BonusIconType = Data.m_BonusIconType;
            m_BonusSpinCount = Data.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(Data.m_ID, Data.m_Score, Data.m_SpinCount, Data.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows at most one video per finished bonus round, since the flag is cleared first.
    /// </summary>
    private void TryShowVideoAds()
    {
        if (m_WasBonusGamePlaing)
        {
            m_WasBonusGamePlaing = false;
            if(m_AdsSystem != null)
            {
                m_AdsSystem.ShowVideo();
            }
        }
    }

    /// <summary>
    /// Returns false within ButtonDisabledTime of the last accepted click; an accepted click
    /// restarts the timer.
    /// </summary>
    private bool IsButtonClickEnabled()
	{
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			return false;
		}

		m_ButtonDisabledTimeout = 0f;
		return true;
	}

    private void SetTournamentsWin(int _Win)
    {
        if(m_IsTournamentActive)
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
    /// Only in tournament mode outside a bonus: when the tournament cannot go on, auto stops and
    /// the game ends. Returns true in every other case.
    /// </summary>
    private bool CheckTournamentsGame()
    {
        if (m_IsTournamentActive && !m_IsBonusGameActive)
        {
            if (!m_TournamentGame.CanContinueGame())
            {
                m_IsAutoSpin = false;
                GameOver();
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Acts only when idle: no won line left to show, all reels stopped and no bonus running.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
