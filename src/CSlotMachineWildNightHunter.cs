/*
 * Runs one slot-machine scene: it restores saved or tournament state, builds the pay lines and two
 * reel sets (base and bonus), and then drives each spin from StartSpin through reel callbacks to
 * CheckPayLines. Reels report each symbol twice, through OnSymbolFinished, which fills the
 * m_Symbols grid and may extend later reels after scatters, and through OnSymbolStopped, which
 * counts down m_SpinedSymbolsCount until the last stop schedules evaluation. Wins collect in
 * m_WonLines and are shown one by one on Update's timer through ShowWonEffect and HideWonEffect,
 * which then start free spins, auto-spin again, or wait for Take or Risk. Credits, bet index, line
 * count, pending win and bonus state are shared fields written by SavePlayerStates.
 * LoadPlayerStates must run before Init, because Init reads the loaded bonus and win values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// m_Audio is taken from this object in Start, so the component must exist here.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineWildNightHunter : CSlotMachineBase
{
	// Config vars -------------------------------
	public ECheckPayLinesType CheckType;
	public int				DefaultCredits = 1000;
    public int              DefaultBetIndex;
    public CReelWildNightHunter[]              BaseReel;
    public CReelWildNightHunter[]              BonusReel;
	public CPayLine			PayLineBase;
	public CPayLineConfig	PayLinesConfig;
	public CMenuInfo		m_MenuInfo;
	public Image			BaseUIPanelImage;
	public Text				LinesText, CreditsText, BetText, BetLineText, WinText;
	public Button			InfoButton, AutoButton, StopAutoButton, RiskButton, CloseRiskButton;
	public Button			DecBetLineButton, IncBetLineButton, DecLinesButton, IncLinesButton;
	public Button			TakeButton, SpinButton, StopSpinButton;
	public Sprite           TakeButtonEnabledSprite;
	public Sprite           TakeButtonDisabledSprite;
	public Sprite           RiskButtonEnabledSprite;
	public Sprite           RiskButtonDisabledSprite;
	/// <summary>
	/// Per-line bet amounts indexed by m_BetLineIndex; GetBetByIndex reads this only outside
	/// tournaments.
	/// </summary>
	public int[]			BetLineConfig;
	public float			SpinSpeed = 0.5f;
	public float			SpinTime = 2.0f;
	public float			ScatterSpinSpeed = 0.7f;
	public float			ScatterSpinTime = 1.5f;
	/// <summary>
	/// Start overwrites both bounds from the user manager. They feed Random.Range(int, int), whose
	/// upper bound is exclusive, so -5 and 5 give offsets from -5 to 4.
	/// </summary>
	public int				RandMin = -5;
	public int 				RandMax = 5;
	/// <summary>
	/// Percent chance that a bonus-game spin keeps its normal offset. StartSpin rolls 0..99, and a
	/// roll at or above this value asks the reel for a scatter-free offset; with 2, only rolls 0
	/// and 1 keep the plain offset.
	/// </summary>
	public int              ChanceGetScatterInBonusGame = 2;
	public float			ReelDelayTime = 0.4f;
	/// <summary>
	/// Seconds Update waits after a manual spin starts before it shows StopSpinButton.
	/// </summary>
	public float			ShowStopSpinButtonTimeOut = 1.6f;
	public CBonusGameWildNightHunter m_BonusGame;
    public CRiskGameWildNightHunter m_RiskGame;
    /// <summary>
    /// Free spins granted by a scatter trigger; during a running bonus they are added to the spins
    /// still left.
    /// </summary>
    public int              BonusSpinCount = 10;
    public float            BonusSetingIconTimeout = 0.25f;
    public float            BonusPlayEffectTimeout = 0.3f;
    public float            AutoSpinTimeout = 0.5f;
    public float            ExitTimeout = 1.0f;
    public AudioClip        ReelSpin;
    public AudioClip        ReelSpinBonus;
    public AudioClip        ReelStop;
    public AudioClip        AutoStart;
    public AudioClip        AutoStop;
    public AudioClip        BackClose;
    public AudioClip        Bet;
    public AudioClip        InfoClose;
    public AudioClip        InfoNext;
    public AudioClip        Lines;
    public AudioClip        TakeWon;
    public GameObject       ButtonsAudio;
    /// <summary>
    /// Picked in OnSymbolFinished by m_ScatterCount - 1, so entry 0 plays for the first scatter.
    /// </summary>
    public List<AudioClip>  Scatters;
    /// <summary>
    /// The three IconsWon lists are indexed by the integer value of the symbol type.
    /// </summary>
    public List<AudioClip>  IconsWonShort;
    public List<AudioClip>  IconsWonMiddle;
    public List<AudioClip>  IconsWonLong;
    public AudioClip        IconsWonScatter;
    public AudioClip        IconsWonScatterLong;
    public AudioClip        RiskWon;
    public AudioClip        RiskLost;
    public AudioClip        WaitingTakeWon;
    public GameObject       BonusBackgroundGroup;
    public CAdsSystem       m_AdsSystem;
	public GameObject       DebugPanel;

	/// <summary>
	/// Run-length thresholds: a run of 2 keeps the short clip, 3 or 4 uses the middle clip, and 5
	/// or more uses the long clip with the extra effect and ExtraWonEffectTime.
	/// </summary>
	private int						ShortWonEffectIconCount = 2;
	private int						ExtraWonEffectIconCount = 5;
	/// <summary>
	/// Minimum seconds between clicks that IsButtonClickEnabled accepts.
	/// </summary>
	private float					ButtonDisabledTime = 0.3f;
	/// <summary>
	/// Display time per won line on every pass after the first one.
	/// </summary>
	private float					WonEffectShowSecondTime = 1.0f;
	private float					WonEffectTime = 2.0f;
	private float					ExtraWonEffectTime = 4.0f;
	private float					ScatterEffectTime = 6.0f;
	/// <summary>
	/// True during the first pass over m_WonLines, where each line uses its own show time;
	/// HideWonEffect clears it after the last line.
	/// </summary>
	private bool					m_IsWonEffectShowFirstTime = true;
	private ObscuredInt				m_Credits = 0;
	private ObscuredInt				m_BetLineIndex = 0;
	private ObscuredInt				m_ActivePayLinesCount = 0;
	/// <summary>
	/// Win not yet moved to credits: Take adds it, Risk doubles or zeroes it, and Init credits a
	/// leftover value outside the bonus game.
	/// </summary>
	private ObscuredInt				m_WinSum = 0;
	private ObscuredBool			m_IsBonusGameActive = false;
	/// <summary>
	/// -1 stands for no bonus icon, the value used when nothing is saved.
	/// </summary>
	private ObscuredInt				m_BonusIconType = -1;
	private ObscuredInt				m_BonusSpinCount = 0;
    private float                   PlayWaitingEffectTime = 2.0f;
    /// <summary>
    /// Never reassigned in this class, so the grayscale and dark-colour branches always run.
    /// </summary>
    private EEffectType             m_CheatEffectType = EEffectType.ET_Grayscale;
    public ObscuredBool				m_IsTournamentActive = false;
    /// <summary>
    /// Used for every bet while a tournament runs, in place of BetLineConfig; loaded from the
    /// tournament data.
    /// </summary>
    private int						m_TournamentBet = 10;
    /// <summary>
    /// Points at m_Reels_Base or m_Reels_Bonus; only SetCurrentReel switches it.
    /// </summary>
    private CReelWildNightHunter[]             m_Reels ;
    private CReelWildNightHunter[]             m_Reels_Base ;
    private CReelWildNightHunter[]             m_Reels_Bonus ;
    private CPayLine[]                         m_PayLines;
    /// <summary>
    /// Final symbol per [reel, row], written by OnSymbolFinished and read by CheckPayLines and the
    /// effect helpers; entries stay null until a reel first reports.
    /// </summary>
    private CSymbolWildNightHunter[,]          m_Symbols;
    /// <summary>
    /// Sum of the values returned by each reel's StartSpin, counted down in OnSymbolStopped; zero
    /// or less means no spin is running, which UpdateBetLineControls and OnTournamentTimeFinushed
    /// rely on.
    /// </summary>
    private int                         m_SpinedSymbolsCount;
    /// <summary>
    /// Per reel, how many visible rows have reported this spin; reaching SymbolsCount marks that
    /// reel as landed.
    /// </summary>
    private int[]                       m_SpinedReels;
    /// <summary>
    /// Per-row counters used to fan out pay-line labels; they only grow and are reset only by
    /// InitPayLines.
    /// </summary>
    private int[]                       m_LeftLabelPositionYOffsets;
    private int[]                       m_RightLabelPositionYOffsets;
	private List<CWonLineWildNightHunter>		m_WonLines;	
	private int							m_WonLinesIndex;
    private bool                        m_IsWonEffectEnabled;
    /// <summary>
    /// Grows in Update up to ButtonDisabledTime and is set to zero by each accepted click.
    /// </summary>
    private float                       m_ButtonDisabledTimeout;
    private float                       m_WonEffectTime;
    private float                       m_EffectTimeout;
    private bool                        m_CanShowStopSpinButton;
    private float                       m_ShowStopSpinButtonTime;
    private bool                        m_IsAutoSpin;
    private bool                        m_WasBonusGamePlaing;
    private bool                        m_IsRiskGameActive;
    private int                         m_ScatterCount;
    /// <summary>
    /// Allows at most one scatter extension per spin; cleared by StopSpin and once an extension
    /// starts.
    /// </summary>
    private bool                        m_CanContinueSpin;
    private bool						m_IsWaitingEnabled;
    /// <summary>
    /// Handle of the pending repeat of PlayWaitingEffect, kept so StopWaitingEfect can cancel it.
    /// </summary>
    private Coroutine						m_WaitingEffect;
    public static Vector2 CellSize = new Vector2(1.4f, 1.27f);
    /// <summary>
    /// Labels per cell height; the label step is CellSize.y / 5 = 0.254 world units.
    /// </summary>
    public static int LabelOnSymbol = 5;
    private AudioSource             m_Audio;
    private AudioSource             m_BonusBackAudio;
    [HideInInspector]
    public AudioSource              m_ButtonsAudio;
    public CTournamentGame          m_TournamentGame;

    /// <summary>
    /// Loads with vsync off and 10 frames per second; Init restores vsync and 40 frames per second
    /// once setup ends.
    /// </summary>
    private void Start()
    {
	    if (m_AdsSystem != null)
	    {
		    m_AdsSystem.ShowBanners();
	    }
	  
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // All four cameras are found by name and get the aspect from the base class, so each named
        // object must be in the scene.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Spin randomness and the bonus scatter chance come from the user manager and replace the
        // inspector values.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;
        // The key is set before LoadPlayerStates so every ObscuredPrefs read uses it.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        LoadPlayerStates();
        Init();
    }

    /// <summary>
    /// Pay lines and reels come first, because SetCurrentReel, the sub-games and
    /// UpdateBetLineControls all use them.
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
        // In a tournament the base panel and every pay line are hidden.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes a saved bonus game: with spins left, the bonus panel is restored and a spin
        // starts at once.
        if (m_IsBonusGameActive)
        {
	        if (m_BonusSpinCount > 0)
	        {
		        m_BonusGame.LoadGame();
		        StartSpin();
	        }
	        else //cheat case
	        {
		        // A saved bonus flag with no spins left is dropped, and the base reels are shown
		        // again.
		        m_IsBonusGameActive = false;
		        SetCurrentReel(false);
	        }
        }

        if (m_IsTournamentActive)
        {
            m_TournamentGame.StartGame();
        }

        // A win left pending outside the bonus game is credited at once, and it counts toward the
        // tournament score.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text      = m_WinSum.ToString();
        CreditsText.text  = m_Credits.ToString();
        BetText.text      = (GetBet() *  m_ActivePayLinesCount).ToString();
        BetLineText.text  = GetBet().ToString();
        UpdateBetLineControls();
        // CheckCredits can lower the bet or line count, or end the game; it is skipped in the
        // bonus game, whose spins cost nothing.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // Created after any resumed bonus spin above has started; HideAllWonEffects returns early
        // on the null list in that case.
        m_WonLines         = new List<CWonLineWildNightHunter>();
        m_IsAutoSpin       = false;
        m_ScatterCount     = 0;
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    void Update()
    {
        // Click throttle: time builds up until it reaches ButtonDisabledTime.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }
        // Shows the stop button once, after the timeout, for manual spins only.
        if (m_CanShowStopSpinButton)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;
            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0.0f;
                m_CanShowStopSpinButton = false;
            }
        }
        // Each won line stays up for m_EffectTimeout seconds, and then HideWonEffect moves on to
        // the next line.
        if(m_IsWonEffectEnabled)
        {
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout)
            {
                HideWonEffect();
            }
        }
    }

    /// <summary>
    /// Clears the last result and charges the bet unless this is a bonus or tournament spin, then
    /// starts every reel with a stagger. For example, a bet of 5 per line on 20 lines takes 100
    /// credits.
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        if (m_IsBonusGameActive)
        {
            // Bonus spins use up the free-spin counter instead of credits.
            m_BonusSpinCount--;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        else if (m_IsTournamentActive)
        {
            // Tournament spins are counted by the tournament game, and no credits are taken.
            m_TournamentGame.Spin();
        }
        else
        {
            m_Credits -= GetBet() * m_ActivePayLinesCount;
            CreditsText.text = m_Credits.ToString();
            // A paid spin clears the flag, so TryShowVideoAds fires only after a finished bonus
            // game.
            m_WasBonusGamePlaing = false;
        }
        SpinButton.interactable = false;

        // Only manual spins outside the bonus game offer the stop button.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0.0f;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int ReelsCount = m_Reels.Length;
        for (int i = 0; i < ReelsCount; i++)
        {
            // With right-to-left checking, i = 0 starts the last reel, so reels start and stop
            // from the right.
            int CurrReelNumber = CheckType == ECheckPayLinesType.CPT_RightToLeft ? ReelsCount - (1 + i) : i;
            int SpinOffset = UnityEngine.Random.Range(RandMin, RandMax);
            // Range(0, 100) yields 0..99; when the roll is at or above the chance, the reel is
            // asked for an offset that lands no scatter.
            if(m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                SpinOffset = m_Reels[CurrReelNumber].GetSpinOffsetWithoutScatter(SpinOffset);
            }
            // Each reel waits ReelDelayTime * i before it starts (0, 0.4, 0.8 s ...). Its return
            // value is added to the count that OnSymbolStopped counts down.
            m_SpinedSymbolsCount += m_Reels[CurrReelNumber].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
            // Resets the landed-row counter for every index, since the loop covers all of them.
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        // Saves the reduced credits before the outcome is known.
        SavePlayerStates();

        // Bonus spins play no spin sound here.
        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Cancels any pending scatter extension and asks every reel to stop early; the normal
    /// callbacks still finish the spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach (CReelWildNightHunter Reel in m_Reels)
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
    /// A tournament uses its fixed bet for every index; otherwise BetIndex must be within
    /// BetLineConfig.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        return m_IsTournamentActive ? m_TournamentBet : BetLineConfig[BetIndex];
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeWildNightHunter _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeWildNightHunter GetBonusIconType()
    {
        // The type is stored as an int so it fits ObscuredInt and the saved prefs.
        return (ESymbolTypeWildNightHunter)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Both reel sets are set up, placed under this object and given a random start offset. The
    /// loaded bonus flag then decides which set is visible and active. BaseReel and BonusReel each
    /// need at least ReelsCount entries.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelWildNightHunter[ReelsCount];
        m_Reels_Bonus = new CReelWildNightHunter[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelWildNightHunter Reel = BaseReel[i];

            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Base[i] = Reel;
        }

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelWildNightHunter Reel = BonusReel[i];

            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Bonus[i] = Reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Swaps the active set and turns the symbols of the other set off, so only one set is ever
    /// visible.
    /// </summary>
    public void SetCurrentReel(bool IsBonusGameActive)
    {
        if (!IsBonusGameActive )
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

    private void SetVisibleStatusReel(CReelWildNightHunter[] ReelList, bool IsVisible)
    {
        foreach(CReelWildNightHunter Reel in ReelList)
        {
            foreach(CSymbolWildNightHunter symbol in Reel.m_Symbols)
            {
                 symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Clears the label counters, then makes one CPayLine per configured line. Lines are kept in
    /// config order, so the first N are the active ones.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];
        for (int i = 0; i < SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int LinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[LinesCount];
        for (int i = 0; i < LinesCount; i++)
        {
            CPayLine Line = Instantiate(PayLineBase);
            Line.Init(this, i, LinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false
                , PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            Line.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = Line;
        }
    }

    /// <summary>
    /// Builds a scatter line over the given cells with index 0 and count 0; it is parented like the
    /// regular lines.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine Line = Instantiate(PayLineBase);
        Line.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true
            , PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        Line.GetComponent<Transform>().SetParent(transform);
        return Line;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolWildNightHunter[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Rows outside 0..SymbolsCount-1 are ignored; only visible rows fill the grid and count toward
    /// a landed reel.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolWildNightHunter _Symbol)
    {
        if(_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        ++m_SpinedReels[_ReelIndex];
        // m_ScatterCount counts scatters over all reels landed so far in this spin.
        if (_Symbol.GetSymbolType() == ESymbolTypeWildNightHunter.ST_SCATTER)
        {
            ++m_ScatterCount;
        }

        int ReelsCount = m_Reels.Length;
        // Runs once per reel, when its last visible row has landed.
        if(m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool IsScatterEnabled = false;
            for(int i = 0; i < SymbolsCount; i++)
            {
                if(m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeWildNightHunter.ST_SCATTER)
                {
                    IsScatterEnabled = true;
                    break;
                }
            }
            // Reels still to land after this one in spin order. With 5 reels left to right, reel
            // index 1 leaves 3.
            int ReelsLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex : ReelsCount - 1 - _ReelIndex;
            // A scatter sound plays only if this reel shows a scatter and three scatters are still
            // reachable. For example, one scatter on index 1 with 3 reels left gives 1 + 3 >= 3,
            // so Scatters[0] plays.
            AudioClip Clip = IsScatterEnabled && m_ScatterCount + ReelsLeft >= 3 ? Scatters[m_ScatterCount - 1] : ReelStop;
            m_Audio.PlayOneShot(Clip);

            // Two scatters with reels still spinning extend the remaining reels, once per spin and
            // never after StopSpin.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
            {
                // Swaps to the bonus spin sound after the current clip ends.
                StartCoroutine(DelayAction(Clip.length, 
                        () => 
                        { 
                            m_Audio.Stop();
                            m_Audio.PlayOneShot(ReelSpinBonus);
                        }));  

                float ScatterTime = ScatterSpinTime;
                // Later reels get longer extra spins: with ScatterSpinTime 1.5 the next reels
                // receive 1.5, 2.25 and 3.0 seconds.
                for (int i = 1; i <= ReelsLeft; i++)
                {
                    m_Reels[CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(ScatterTime, ScatterSpinSpeed);
                    ScatterTime += ScatterSpinTime / 2.0f;
                }
                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// When the last counted symbol stops, waits the length of the reel-stop clip and then scores
    /// the spin.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolWildNightHunter _Symbol)
    {
        m_SpinedSymbolsCount--;
        if(m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();
            StartCoroutine(DelayAction( ReelStop.length, () =>
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }

    /// <summary>
    /// Handles the bonus panel closing in three cases: finished, already running (a retrigger) and
    /// just started.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool WasBonusGameEnabled = _IsBonusGameActive;
        // The bonus stays active unless the panel reports it finished.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;
        if (_IsBonusGameFinished)
        {
            // Marks a video ad for the next Take or risk close, clears the bonus icon and starts
            // the Take/Risk blinking.
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeWildNightHunter.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (WasBonusGameEnabled)
        {
            // CheckBonusGameIcon saves state and returns 0, so the next spin follows with no added
            // delay.
            float DelayTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DelayTime , () => StartSpin()));
        }
        else
        {
            StartSpin();
        }
    }

    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// Lost sets the win to 0 and leaves only the close button; dead heat keeps the win; any other
    /// result doubles it, so 40 becomes 80.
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
    /// After the risk panel closes, checks again whether play can go on.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// The delay lets the click sound play; ads are shut down before the scene changes.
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

    public void IncActivePayLines()
    {
        // The setters check the range and the click throttle, so out-of-range steps are ignored.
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
    /// Forces a bonus game with a single spin. The panel is shown with the old flag before it is
    /// set, as in the scatter trigger.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 1;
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
    /// Stops the win display before opening the info menu and syncs its pay table to the current
    /// bet.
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
    /// Only switches auto mode on; the next spin comes from the end of CheckPayLines or
    /// HideWonEffect.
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
    /// While wins are on display, Take, Risk and Spin return so the player can settle the win by
    /// hand.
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
    /// Closes an open risk game first, so its state is cleared before the win is credited.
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
    /// Unlike most handlers, this click is not throttled.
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
    /// Adds the win to credits even when it is 0; sound, text and saving happen only for a positive
    /// win. The credit and tournament checks run either way.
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
    /// Shrinks the bet and then the line count to fit credits plus the pending win. With
    /// BetLineConfig {1,2,5,10}, index 3, 20 lines and 50 available: 200 and 100 don't fit, 40
    /// does, so the index becomes 1 and 20 lines stay. If no line count fits, the game ends.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool CanIncActiveLinesCount = false;
        int NewCredits = m_Credits + m_WinSum;
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            // Index 0 is always accepted, so the search always stops on a valid index.
            if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= NewCredits)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Only lowers the count; it never raises it above the current value.
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= NewCredits)
            {
                m_ActivePayLinesCount = i;
                CanIncActiveLinesCount = true;
                break;
            }
        }
        UpdateBetLineControls();
        if (!CanIncActiveLinesCount)
        {
            GameOver();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Disables every control; in a tournament it also ends the tournament and shows its score.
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
    /// Accepts counts from 1 to the number of pay lines. It hides the lines shown before, then
    /// shows the first _Count lines.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if ( IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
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

    /// <summary>
    /// Accepts indices within BetLineConfig; the new bet is saved at once.
    /// </summary>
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
    /// Increases are allowed only if the new total bet fits current credits, without the pending
    /// win. For example, bet 2 on 10 lines with 21 credits: one more line costs 22, so that button
    /// is disabled.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool CanIncLines = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);
        bool CanInBet = m_BetLineIndex < BetLineConfig.Length - 1 && !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);
        
        // Bet and line controls work only when idle: no auto, bonus, win display, risk or spin,
        // and no pending win.
        bool ButtonCanBeUsed =  !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive 
        						&& m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
        IncLinesButton.interactable = ButtonCanBeUsed && CanIncLines;
        IncBetLineButton.interactable = ButtonCanBeUsed && CanInBet;
        DecLinesButton.interactable = ButtonCanBeUsed && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = ButtonCanBeUsed && m_BetLineIndex > 0;

        // Lines past the active count are hidden on every refresh.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Turns the base panel on or off; hiding it also hides all pay lines.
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
            for (int i = 0; i < m_PayLines.Length; i++)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    /// <summary>
    /// Refreshes the pay table only while the info menu is open.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Centers the grid with integer halves. With 5 reels and 3 rows, cell (0,0) maps to (-2.8,
    /// -1.27) and cell (2,1) maps to the origin.
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call takes the next slot for that row and fans labels out around the centre. Counters
    /// 0,1,2,3,4 map to 0,-1,1,-2,2 steps, which is 0, -0.254, 0.254, -0.508 and 0.508.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float symbolSize = CellSize.y / LabelOnSymbol;
        int counter = m_LeftLabelPositionYOffsets[_SymbolIndex];
        ++m_LeftLabelPositionYOffsets[_SymbolIndex];
        if (counter % 2 != 0)
        {
            counter = (-counter) - 1;
        }
        return (counter / 2) * symbolSize;
    }

    /// <summary>
    /// Same fan-out as the left side, with its own counters.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float symbolSize = CellSize.y / LabelOnSymbol;
        int counter = m_RightLabelPositionYOffsets[_SymbolIndex];
        ++m_RightLabelPositionYOffsets[_SymbolIndex];
        if (counter % 2 != 0)
        {
           counter = (counter * -1) - 1;
        }
        return (counter / 2) * symbolSize;
    }

    /// <summary>
    /// Scores the landed grid: each active line is walked from its start cell, then scatters
    /// anywhere on the grid. The total goes into m_WinSum and won-line entries are built for
    /// display. Bonus spins pay triple.
    /// </summary>
    private void CheckPayLines()
    {
        int BonusMultiplier = IsBonusGameActive() ? 3 : 1;
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();
        for (int CurrLineIndex = 0; CurrLineIndex < m_ActivePayLinesCount; CurrLineIndex++)
        {
            List<int> WonLineIndeces = new List<int>();
            List<CSymbolWildNightHunter> WonSymbols = new List<CSymbolWildNightHunter>();
            List<int> WonLineWildIndeces = new List<int>();
            List<CSymbolWildNightHunter> WonWildSymbols = new List<CSymbolWildNightHunter>();

            Vector2[] CurrLineCells = PayLinesConfig.GetLineCells(CurrLineIndex);
            // Right-to-left lines start at their last cell.
            int StartIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? CurrLineCells.Length - 1 : 0;
            bool IsExtraMultiEnabled = false;
            CSymbolWildNightHunter CurrSymbol = m_Symbols[(int)CurrLineCells[StartIndex].x
                , (int)CurrLineCells[StartIndex].y];
            ESymbolTypeWildNightHunter CurrSymbolType = CurrSymbol.GetSymbolType();
            // A leading wild leaves the reference type unset (ST_INVALID); the first non-wild
            // fixes it.
            ESymbolTypeWildNightHunter RefSymbolType = CurrSymbolType == ESymbolTypeWildNightHunter.ST_WILD ? ESymbolTypeWildNightHunter.ST_INVALID : CurrSymbolType; 
            WonLineIndeces.Add(StartIndex);
            WonSymbols.Add(CurrSymbol);
            if (CurrSymbolType == ESymbolTypeWildNightHunter.ST_WILD)
            {
                WonLineWildIndeces.Add(StartIndex);
                WonWildSymbols.Add(CurrSymbol);
                IsExtraMultiEnabled = true;
            }

            for (int i = 1; i < CurrLineCells.Length; i++)
            {
                int CurrWonSymbolIdx = CheckType == ECheckPayLinesType.CPT_RightToLeft ? StartIndex - i : i;
                CSymbolWildNightHunter WonSymbol = m_Symbols[(int)CurrLineCells[CurrWonSymbolIdx].x
                    , (int)CurrLineCells[CurrWonSymbolIdx].y];
                ESymbolTypeWildNightHunter WonSymbolType = WonSymbol.GetSymbolType();
                // The run ends at any scatter, when the run began on a scatter, or at a non-wild
                // that differs from the fixed type.
                if (WonSymbolType == ESymbolTypeWildNightHunter.ST_SCATTER || RefSymbolType == ESymbolTypeWildNightHunter.ST_SCATTER
                    || (RefSymbolType != ESymbolTypeWildNightHunter.ST_INVALID && RefSymbolType != WonSymbolType && WonSymbolType != ESymbolTypeWildNightHunter.ST_WILD))
                {
                    break;
                }
                if (WonSymbolType != ESymbolTypeWildNightHunter.ST_WILD )
                {
                    RefSymbolType = WonSymbolType;
                    CurrSymbol = WonSymbol;
                }
                else
                {
                    IsExtraMultiEnabled = true;
                }
                WonLineIndeces.Add(CurrWonSymbolIdx);
                WonSymbols.Add(WonSymbol);

                // The wild list survives only while every matched symbol is wild; the first
                // non-wild empties it for good, since its count can no longer equal i.
                if (WonLineWildIndeces.Count == i && WonSymbolType == ESymbolTypeWildNightHunter.ST_WILD)
                {
                    WonLineWildIndeces.Add(CurrWonSymbolIdx);
                    WonWildSymbols.Add(WonSymbol);
                }
                else
                {
                    WonLineWildIndeces.Clear();
                    WonWildSymbols.Clear();
                }
                
                CurrSymbolType = WonSymbolType;
            }
            int WonSymbolsCount = WonLineIndeces.Count;

            // CurrSymbol is the last non-wild in the run, or the first symbol when all are wild;
            // its minimum size decides whether the line pays.
            int RefsetSize = CurrSymbol.GetMinSize();
            int RefWildsetSize = WonLineWildIndeces.Count;
            int RefMaxReelCount = GetReelsCount();
            // An all-wild run is judged by the wild symbol's own minimum size; otherwise the
            // threshold is the reel count.
            if (RefWildsetSize > 0)
            {
                RefMaxReelCount = WonWildSymbols[0].GetMinSize();
            }

            if (WonSymbolsCount >= RefsetSize || RefWildsetSize >= RefMaxReelCount)
            {
                // Any wild in the run doubles the line. If GetCost(4) returned 20 at bet 2 in the
                // base game, a 4-run with a wild pays 20*2*2*1 = 80.
                int n = !IsExtraMultiEnabled ? 1 : 2;
                int WonSum = CurrSymbol.GetCost(WonSymbolsCount) * GetBet() * n * BonusMultiplier;
                int WildWonSum = 0;
                if (RefWildsetSize > 0)
                {
                    WildWonSum = WonWildSymbols[0].GetCost(RefWildsetSize) * GetBet() * BonusMultiplier;
                }

                // The larger of the symbol payout and the wild-only payout is recorded; a tie goes
                // to the wild payout.
                if (WonSum > WildWonSum)
                {
                    float ShowTime = WonEffectTime;
                    EWonType WonEffectType = EWonType.WT_BASE;
                    AudioClip WonClip = IconsWonShort[(int)CurrSymbol.GetSymbolType()];

                    if (WonSymbolsCount > ShortWonEffectIconCount && WonSymbolsCount < ExtraWonEffectIconCount)
                    {
                        ShowTime = WonEffectTime;
                        WonEffectType = EWonType.WT_BASE;
                        WonClip = IconsWonMiddle[(int)CurrSymbol.GetSymbolType()];
                    }
                    else if(WonSymbolsCount >= ExtraWonEffectIconCount)
                    {
                        ShowTime = ExtraWonEffectTime;
                        WonEffectType = EWonType.WT_EXTRA;
                        WonClip = IconsWonLong[(int)CurrSymbol.GetSymbolType()];
                    }
                    // Grays the grid only before the first won line is added.
                    SetGreyscaleIconMode();
                    foreach (CSymbolWildNightHunter Symbol in WonSymbols)
                    {
                        Symbol.ShowWonEffect(WonEffectType);
                    }
                    m_WonLines.Add(new CWonLineWildNightHunter(WonSum, m_PayLines[CurrLineIndex], WonLineIndeces, WonSymbols, ShowTime, WonEffectType, m_Audio, WonClip));
                    m_WinSum += WonSum;
                }
                else
                {
                    SetGreyscaleIconMode();
                    AudioClip WonClip = IconsWonShort[(int)ESymbolTypeWildNightHunter.ST_WILD];

                    if (RefWildsetSize > ShortWonEffectIconCount && RefWildsetSize < ExtraWonEffectIconCount)
                    {
                        WonClip = IconsWonMiddle[(int)ESymbolTypeWildNightHunter.ST_WILD];
                    }
                    else if (RefWildsetSize >= ExtraWonEffectIconCount)
                    {
                        WonClip = IconsWonLong[(int)ESymbolTypeWildNightHunter.ST_WILD];
                    }

                    foreach (CSymbolWildNightHunter Symbol in WonSymbols)
                    {
                        Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLineWildNightHunter(WildWonSum, m_PayLines[CurrLineIndex], WonLineWildIndeces, WonWildSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, WonClip));
                    m_WinSum += WildWonSum;
                }
            }
        }

        //Scatter check-up
        List<Vector2> ScatterWonCoords = new List<Vector2>();
        List<int> ScatterWonIndecies = new List<int>();
        List<CSymbolWildNightHunter> ScatterWonSymbols = new List<CSymbolWildNightHunter>();
        int ScatterCount = 0;
        // Scatters are counted over every reel and row, not along pay lines.
        for (int ReelNum = 0; ReelNum < ReelsCount; ReelNum++)
        {
            for (int i = 0; i < SymbolsCount; i++)
            {
                CSymbolWildNightHunter CurrSymbol = m_Symbols[ReelNum, i];
                if (CurrSymbol.GetSymbolType() == ESymbolTypeWildNightHunter.ST_SCATTER)
                {
                    ScatterWonCoords.Add(new Vector2(ReelNum, i));
                    ScatterWonSymbols.Add(CurrSymbol);
                    ScatterWonIndecies.Add(ScatterCount++);
                }
            }
        }

        // Scatters pay once the count reaches the first scatter's minimum size, scaled by the
        // active line count. If GetCost(3) were 5 at bet 2 on 20 lines, that gives 200.
        if (ScatterWonSymbols.Count > 0 && ScatterWonSymbols[0].GetMinSize() <= ScatterCount)
        {
            SetGreyscaleIconMode();
            CPayLine Line = CreateScatterLine(ScatterWonCoords);
            int WonSum = ScatterWonSymbols[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount * BonusMultiplier;
            AudioClip WonClip = ScatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;
            // Three or more scatters make a WT_SCATTER line, and Take and Risk stay disabled until
            // the bonus game takes over.
            if (ScatterCount >= 3)
            {
                m_WonLines.Add(new CWonLineWildNightHunter(WonSum, Line, ScatterWonIndecies, ScatterWonSymbols
                    , ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, WonClip));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineWildNightHunter(WonSum, Line, ScatterWonIndecies
                    , ScatterWonSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, WonClip));
                foreach(CSymbolWildNightHunter Symbol in ScatterWonSymbols)
                {
                    Symbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }
            m_WinSum += WonSum;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();
        // If credits no longer cover a bet, CheckCredits has ended the game and nothing more is
        // shown.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }
        // With no wins, a tournament that cannot continue has already ended here.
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
            // A losing bonus spin moves to the next spin or the bonus end. A losing auto spin
            // takes the zero win and spins again after AutoSpinTimeout.
            if (m_IsBonusGameActive)
            {
                float DelayTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(DelayTime, () => OnBonusEffectFinished()));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();
                StartCoroutine(DelayAction(AutoSpinTimeout, () => StartSpin()));
            }
        }
    }

    /// <summary>
    /// The grid is grayed once per evaluation, while m_WonLines is still empty.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count > 0)
        {
            return;
        }

        CSymbolWildNightHunter[,] array = m_Symbols;
        int length1 = array.GetLength(0);
        int length2 = array.GetLength(1);
        for (int i = 0; i < length1; i++)
        {
            for (int j = 0; j < length2; j++)
            {
                CSymbolWildNightHunter symbol = array[i, j];
                if (symbol != null)
                {
                    symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts the display cycle at the first won line and pauses the bonus music until the cycle
    /// ends.
    /// </summary>
    private void ShowAllWonEffects()
    {
		m_IsWonEffectEnabled = true; 
        m_WonEffectTime       = 0.0f;
        m_WonLinesIndex        = 0;
        if (m_IsBonusGameActive)
        {
	        m_BonusBackAudio.Pause();
        }
        ShowWonEffect();
    }

    /// <summary>
    /// Null checks cover grid cells no reel has reported yet, and a m_WonLines list not yet created
    /// during Init.
    /// </summary>
    private void HideAllWonEffects()
    {
        if(m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }
		foreach (CPayLine PayLine in m_PayLines)
		{
			PayLine.HideOutLines();
			PayLine.SetLabelBaseColor();
		}

        CSymbolWildNightHunter[,] array = m_Symbols;
        int length1 = array.GetLength(0);
        int length2 = array.GetLength(1);
        for (int i = 0; i < length1; i++)
        {
            for (int j = 0; j < length2; j++)
            {
                CSymbolWildNightHunter symbol = array[i, j];
                if (symbol != null)
                {
                    symbol.SetBaseColor();
					symbol.HideWonEffect();
                }
            }
        }
        
		if (m_WonLines == null)
		{
			return;
		}
		foreach (CWonLineWildNightHunter Line in m_WonLines)
		{
			Line.HideWonEffect(false);
		}
    }

    /// <summary>
    /// The first pass uses the line's own time and later passes use WonEffectShowSecondTime. A
    /// scatter line first clears every symbol's effect.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineWildNightHunter Line = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? Line.GetShowTime() : WonEffectShowSecondTime;
        if (Line.IsScatter())
        {
            CSymbolWildNightHunter[,] array = m_Symbols;
            int length1 = array.GetLength(0);
            int length2 = array.GetLength(1);
            for (int i = 0; i < length1; i++)
            {
                for (int j = 0; j < length2; j++)
                {
                    array[i, j].HideWonEffect();
                }
            }
        }
        Line.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Hides the current line and moves on. After the last one it decides what follows: a bonus
    /// trigger, the next bonus spin, an auto spin, or another display pass.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0.0f;
        bool WasScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;
        if (m_WonLinesIndex >= m_WonLines.Count)
        {
            m_IsWonEffectEnabled = false;
            bool WasFirstShowing = m_IsWonEffectShowFirstTime;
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
            // The scatter line is added after all pay lines, so it is the last one shown before
            // this check.
            if (WasScatter)
            {
                SetDarkColor();
                if (!m_IsBonusGameActive)
                {
                    // A new bonus gets BonusSpinCount spins, and a retrigger adds them: 3 left +
                    // 10 = 13.
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount += BonusSpinCount;
                }
                // The panel gets the old flag so it can tell a new bonus from a retrigger; the
                // flag is set afterwards.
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
                if (m_IsBonusGameActive)
                {
                    float DelayTime = CheckBonusGameIcon();
                    StartCoroutine(DelayAction(DelayTime, () => OnBonusEffectFinished()));
                }
                else if (m_IsAutoSpin)
                {
                    // Auto mode credits the win and spins again only while the tournament allows.
                    TakeWin();
                    if (CheckTournamentsGame())
                    {
                        StartCoroutine(DelayAction(AutoSpinTimeout, () => StartSpin()));
                    }
                }
                else
                {
                    // Manual play loops the display with the shorter time; the Take/Risk blinking
                    // starts only after the first full pass.
                    ShowAllWonEffects();
                    if (WasFirstShowing)
                    {
                        PlayWaitingTakeWon();
                    }
                }
            }
        }
        else
        {
            ShowWonEffect();
        }
    }

    /// <summary>
    /// Darkens every grid cell, so all of them must be set, and dims every pay-line label.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            CSymbolWildNightHunter[,] array = m_Symbols;
            int length1 = array.GetLength(0);
            int length2 = array.GetLength(1);
            for (int i = 0; i < length1; i++)
            {
                for (int j = 0; j < length2; j++)
                {
                    array[i, j].SetDarkColor();
                }
            }
        }

        foreach (CPayLine PayLine in m_PayLines)
        {
            PayLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Ends the bonus game: the panel is told it finished, the counter is cleared and Take/Risk
    /// come back in place of auto.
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
    /// Runs the callback after a delay in scaled game time, through WaitForSeconds.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
    /// <summary>
    /// Saves state and asks for no added delay before the caller's next step.
    /// </summary>
    private float CheckBonusGameIcon()
	{
		SavePlayerStates();
        return 0.0f;
    }

    /// <summary>
    /// Ends the bonus when no spins are left, otherwise spins again.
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
	/// Enables Take and Risk and starts the blinking loop that StopWaitingEfect ends.
	/// </summary>
	private void PlayWaitingTakeWon()
	{
        TakeButton.interactable = true;
        RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}
	/// <summary>
	/// Each 2-second cycle runs four steps at 0, 0.5, 1.0 and 1.5 s, lighting Take and Risk in
	/// turn. It plays the waiting sound and then schedules itself again.
	/// </summary>
	private void PlayWaitingEffect()
	{
		if (m_IsWaitingEnabled == false)
		{
			return;
		}
		
        float WaitingTime = 0.0f;
        int SeltCount = 4;
		for (int i = 0; i < SeltCount; ++i)
		{
            WaitingTime = (PlayWaitingEffectTime / SeltCount) * i;
            bool IsTakeEnabled = i % 2 == 0;
            StartCoroutine(DelayAction(WaitingTime, () => SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled)));
		}

		m_Audio.PlayOneShot(WaitingTakeWon);
		m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => PlayWaitingEffect()));
	}

	/// <summary>
	/// Sprites are restored while the flag is still true, because SetTakeRiskButtonSprite does
	/// nothing once it is false. Step coroutines already queued then do nothing.
	/// </summary>
	private void StopWaitingEfect()
	{
		SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
	}

	private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		if (m_IsWaitingEnabled)
		{
			TakeButton.image.sprite		= _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
			RiskButton.image.sprite		= _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
		}
	}

    /// <summary>
    /// Outside tournaments the bonus state goes to ObscuredPrefs and the rest to the user manager;
    /// in a tournament all of it goes to the tournament game.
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
            UserManager.Instance.SaveUserStates(m_Credits);
        }
        else
        {
            m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
        }
    }

    /// <summary>
    /// Line count always starts at the user manager's MaxLines. Missing keys fall back to the
    /// defaults; a tournament starts from DefaultCredits with bet index 0.
    /// </summary>
    private void LoadPlayerStates()
	{
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ?  ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && ObscuredPrefs.GetBool("IsBonusGameActive");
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
    /// Shows one video after a finished bonus game and clears the flag, so the ad is not repeated.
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

    /// <summary>
    /// An accepted check also restarts the throttle, so with 0.3 s a second click 0.1 s later is
    /// refused.
    /// </summary>
    private bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }

        m_ButtonDisabledTimeout = 0;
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
    /// Ends the game when a tournament can't continue, except during a bonus game; returns false in
    /// that case.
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

    /// <summary>
    /// Acts only when idle: no won lines being cycled, no reels spinning and no bonus game.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
