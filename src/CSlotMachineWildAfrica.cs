/*
 * Drives a reel slot machine scene. A spin takes the stake and starts every reel with a random
 * offset. The reel callbacks (OnSymbolFinished, OnSymbolStopped) fill a reel-by-row symbol grid,
 * and when the last symbol stops, CheckPayLines scores the active pay lines and the scatters.
 * Winning lines are then shown one at a time, driven by Update's timer and HideWonEffect, which
 * also decides what comes next: starting or continuing the free-spin bonus, the next automatic
 * spin, or waiting for the player to take the win or gamble it in the risk game. Credits, bet
 * index, line count, pending win and bonus state are saved through ObscuredPrefs and UserManager
 * after most changes, or passed to the tournament object when a tournament is active, where a
 * fixed bet replaces the bet table. Start must run LoadPlayerStates before Init, because Init
 * resumes a saved bonus round and pays out a pending win from the loaded values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;


/// <summary>
/// Start fetches this object's AudioSource with GetComponent, so the attribute keeps that lookup
/// from failing.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineWildAfrica : CSlotMachineBase
{
    /// <summary>
    /// Starting balance when no "Credits" key has been saved, and the balance always used in
    /// tournament mode.
    /// </summary>
    public int DefaultCredits = 1000; 
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Start overwrites both limits from UserManager. Unity's integer Random.Range excludes its
    /// upper bound, so the defaults of -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// A percentage. During the bonus, a draw of 0..99 below this value keeps the reel's random
    /// offset; any other draw replaces it with GetSpinOffsetWithoutScatter. With the default of 2,
    /// that is 98 spins in 100.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// The reel that is i-th in start order waits ReelDelayTime * i before spinning, so with 0.4
    /// the reels start at 0, 0.4, 0.8 s and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds a manual spin must run before Update shows the stop button.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Free spins granted per scatter trigger. A trigger during the bonus adds this many to the
    /// spins left instead of resetting the count.
    /// </summary>
    public int BonusSpinCount = 10;

    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1.0f;

    /// <summary>
    /// Thresholds on the length of a winning run. Runs of 2 or fewer get the short clip, 3 and 4
    /// the middle clip, and 5 or more the long clip, the extra effect and ExtraWonEffectTime.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;
    /// <summary>
    /// Minimum gap in seconds between two accepted clicks, enforced by IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    /// <summary>
    /// After the first pass through the winning lines, each line is shown for this long instead of
    /// its own show time.
    /// </summary>
    private float WonEffectShowSecondTime = 1.0f;
    private float WonEffectTime = 2.0f;
    private float ExtraWonEffectTime = 4.0f;
    private float ScatterEffectTime = 6.0f;

    /// <summary>
    /// Persisted game state, held in the imported anti-cheat wrapper types and written out by
    /// SavePlayerStates.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;

    /// <summary>
    /// While true, spins cost nothing and use the bonus reels, pay lines and scatters pay three
    /// times, and each spin takes one from m_BonusSpinCount.
    /// </summary>
    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Stored as an int, and -1 when no bonus icon is set. The getter and setter cast to and from
    /// ESymbolTypeWildAfrica.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    /// <summary>
    /// Length of one cycle of the Take/Risk sprite flashing that PlayWaitingEffect repeats.
    /// </summary>
    private float PlayWaitingEffectTime = 2.0f;
    public ECheckPayLinesType CheckType;
    private bool m_IsWonEffectShowFirstTime = true;
    public int DefaultBetIndex;

    /// <summary>
    /// Decides how non-winning symbols are dimmed. Grayscale turns the grid grey on the first win,
    /// while DarkColor makes SetDarkColor darken every symbol as well as the labels.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    public CReelWildAfrica[] BaseReel;
    public CReelWildAfrica[] BonusReel;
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
    public int[] BetLineConfig;

    public CBonusGameWildAfrica m_BonusGame;
    public CRiskGameWildAfrica m_RiskGame;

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
    public List<AudioClip> IconsWonMiddle;
    public List<AudioClip> IconsWonLong;
    public AudioClip IconsWonScatter;
    public AudioClip IconsWonScatterLong;
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    public AudioClip WaitingTakeWon;

    public GameObject BonusBackgroundGroup;

    /// <summary>
    /// Always refers to either m_Reels_Base or m_Reels_Bonus, as set by SetCurrentReel. Spin start,
    /// stop and scatter extension use whichever set it holds.
    /// </summary>
    private CReelWildAfrica[] m_Reels;
    private CReelWildAfrica[] m_Reels_Base;
    private CReelWildAfrica[] m_Reels_Bonus;                  
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Landed symbols indexed [reel, row], filled by OnSymbolFinished. Entries are null until a
    /// reel first lands, which is why the effect helpers check for null.
    /// </summary>
    private CSymbolWildAfrica[,] m_Symbols;

    /// <summary>
    /// Number of symbols still moving in the current spin. It is the sum of the reel StartSpin
    /// return values, lowered once per OnSymbolStopped; zero or less means idle.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// How many symbols of each reel have landed in this spin. When an entry reaches SymbolsCount,
    /// that reel is complete.
    /// </summary>
    private int[] m_SpinedReels;

    /// <summary>
    /// Per-row counters used by the label offset methods. Each call takes the next position in that
    /// row's fan of labels.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    /// <summary>
    /// Results of the last evaluation in the order they are shown. A scatter win, when present, is
    /// always added last.
    /// </summary>
    private List<CWonLineWildAfrica> m_WonLines;
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;

    /// <summary>
    /// Time since the last accepted click, counted up by Update until it reaches
    /// ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout;

    /// <summary>
    /// Time the current winning line has been on screen, compared with m_EffectTimeout in Update.
    /// </summary>
    private float m_WonEffectTime;
    private float m_EffectTimeout;

    /// <summary>
    /// Armed by a manual, non-bonus spin. Update counts m_ShowStopSpinButtonTime up to
    /// ShowStopSpinButtonTimeOut and then shows the stop button once.
    /// </summary>
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;

    private bool m_IsAutoSpin;

    /// <summary>
    /// Set when a bonus round finishes and cleared when a paid base spin starts or when
    /// TryShowVideoAds uses it, so at most one video follows each bonus.
    /// </summary>
    private bool m_WasBonusGamePlaing;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]public AudioSource m_ButtonsAudio;

    private bool m_IsRiskGameActive;

    /// <summary>
    /// Scatters landed so far in this spin, counted symbol by symbol. It drives the landing sounds
    /// and the spin extension in OnSymbolFinished.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// Allows the scatter spin extension once per spin. StartSpin sets it, and the extension or
    /// StopSpin clears it.
    /// </summary>
    private bool m_CanContinueSpin;

    /// <summary>
    /// True while the Take/Risk flashing loop should keep rescheduling itself. m_WaitingEffect
    /// holds the coroutine that schedules the next cycle.
    /// </summary>
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingEffect;
    public CTournamentGame m_TournamentGame;
    public ObscuredBool m_IsTournamentActive = false;

    /// <summary>
    /// Bet used for every line while a tournament is active, loaded from the current tournament's
    /// data.
    /// </summary>
    private int m_TournamentBet = 10;

    public CAdsSystem m_AdsSystem;

    public GameObject DebugPanel;

    /// <summary>
    /// World size of one reel cell, used for symbol positions and label spacing.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.29f);
    /// <summary>
    /// Number of label steps per cell height. Label offsets move in steps of CellSize.y /
    /// LabelOnSymbol, or 0.258 with the defaults.
    /// </summary>
    public static int LabelOnSymbol = 5;

    /// <summary>
    /// Sets up the display and audio, loads saved state and then builds the machine. The anti-cheat
    /// key has to be set before LoadPlayerStates reads any ObscuredPrefs value.
    /// </summary>
    private void Start()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Setup runs at a low frame rate with vSync off. Init restores vSync and a 40 fps target
        // as its last step.
        QualitySettings.vSyncCount = 0; 
        Application.targetFrameRate = 10;

        // All four cameras are found by object name and given the base class display aspect, so
        // the scene must contain objects with exactly these names.
        Camera mainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
        mainCamera.aspect = DisplayAspect;
        Camera iconsCamera = GameObject.Find("IconsCamera").GetComponent<Camera>();
        iconsCamera.aspect = DisplayAspect;
        Camera linesCamera = GameObject.Find("LinesCamera").GetComponent<Camera>();
        linesCamera.aspect = DisplayAspect;
        Camera uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
        uiCamera.aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();
        // Values from UserManager replace the inspector values before InitReels uses them for the
        // starting reel positions.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();

        Init();
    }

    /// <summary>
    /// Pay lines are built before the reels and the symbol grid, and the sub-panels get this
    /// controller before any saved state is acted on. Everything after the sub-panel setup depends
    /// on the state LoadPlayerStates restored.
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

        // In a tournament, the base game's credit, bet and line controls are hidden, and so are
        // all pay lines.
        bool _IsBaseGameSetVisible = !m_IsTournamentActive;
        SetBaseGameControlsVisible(_IsBaseGameSetVisible);

        // Resumes a saved bonus round right away if spins are left. A bonus with no spins left is
        // cleared, and the base reels are shown.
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
        // A win that was never taken before the scene closed is added to credits here, unless a
        // bonus is still running. For example, credits 500 with a stored win of 40 become 540 and
        // the win becomes 0.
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
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // Created only here, after the possible StartSpin above. That is why HideAllWonEffects
        // checks m_WonLines for null.
        m_WonLines = new List<CWonLineWildAfrica>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    /// <summary>
    /// Advances three timers each frame: the click debounce, the delay before the stop button
    /// appears, and the display time of the current winning line. The last one hands over to
    /// HideWonEffect, which drives the rest of the win sequence.
    /// </summary>
    private void Update()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        if (m_CanShowStopSpinButton == true)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;
            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0f;
                m_CanShowStopSpinButton = false;
            }
        }
        if (m_IsWonEffectEnabled == true)
        {
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout)
            {
                HideWonEffect();
            }
        }
    }

    /// <summary>
    /// Clears the previous results, charges the spin and starts every current reel. The reels
    /// report back through OnSymbolFinished and OnSymbolStopped, and the last stop leads to
    /// CheckPayLines.
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Bonus spins charge nothing and use up one free spin, and tournament spins are charged by
        // the tournament object. Only the base game takes bet × lines from credits; for example,
        // bet 5 on 20 lines removes 100.
        if (m_IsBonusGameActive == true)
        {
            m_BonusSpinCount--;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        else if (m_IsTournamentActive == true)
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
        // Auto spins and bonus spins never offer the stop button. A manual spin offers it after
        // the delay and shows the Auto button so auto play can be switched on mid-spin.
        if (m_IsAutoSpin == false && m_IsBonusGameActive == false)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0f;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int _ReelArrayLength = m_Reels.Length;
        // Reels start in pay direction. Left-to-right starts reel 0 first, while the other mode
        // walks from the last reel down, and i still sets the delay.
        for (int i = 0; i < _ReelArrayLength; i++)
        {
            int _ReelIndex = i;
            if (CheckType != ECheckPayLinesType.CPT_LeftToRight)
            {
                _ReelIndex = _ReelArrayLength - 1 - i;
            }
            // Each reel gets its own offset from RandMin up to RandMax - 1, passed to the reel's
            // StartSpin.
            int _SpinOffset = Random.Range(RandMin, RandMax);
            if (m_IsBonusGameActive == true && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                _SpinOffset = m_Reels[_ReelIndex].GetSpinOffsetWithoutScatter(_SpinOffset);
            }
            // The reel returns how many symbol stops it will report, and OnSymbolStopped counts
            // those down to detect the end of the spin.
            m_SpinedSymbolsCount += m_Reels[_ReelIndex].StartSpin(SpinTime,
                                                                  SpinSpeed,
                                                                  ReelDelayTime * i,
                                                                  _SpinOffset);
            m_SpinedReels[i] = 0;
        }
        UpdateBetLineControls();
        // State is saved after the stake is taken, so the charge or the bonus spin used is kept
        // even if the scene closes mid-spin.
        SavePlayerStates();

        if (m_IsBonusGameActive == false)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops every reel at once. Clearing m_CanContinueSpin keeps OnSymbolFinished from extending
    /// the reels that are still spinning after a manual stop.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;
        foreach (CReelWildAfrica _Reel in m_Reels)
        {
            _Reel.StopSpin();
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
    /// In a tournament the index is ignored and every position costs m_TournamentBet, so the bet
    /// controls never change the stake there.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (!m_IsTournamentActive)
        {
            return BetLineConfig[BetIndex];
        }
        return m_TournamentBet;
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeWildAfrica _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeWildAfrica GetBonusIconType()
    {
        return (ESymbolTypeWildAfrica)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Both reel sets are initialised, parented to the machine and moved to a random start
    /// position. Only the set chosen by SetCurrentReel is visible.
    /// </summary>
    private void InitReels()
    {    
        m_Reels_Base = new CReelWildAfrica[ReelsCount];
        m_Reels_Bonus = new CReelWildAfrica[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int _ReelIndex = 0; _ReelIndex < ReelsCount; _ReelIndex++)
        {
            CReelWildAfrica _Reel = BaseReel[_ReelIndex];
            _Reel.Init(this, _ReelIndex);
            _Reel.GetComponent<Transform>().SetParent(transform);
            _Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[_ReelIndex] = _Reel;
        }

        for (int _ReelIndex = 0; _ReelIndex < ReelsCount; _ReelIndex++)
        {
            CReelWildAfrica _Reel = BonusReel[_ReelIndex];
            _Reel.Init(this, _ReelIndex);
            _Reel.GetComponent<Transform>().SetParent(transform);
            _Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[_ReelIndex] = _Reel;
        }
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Switches which reel set spins and is visible. Visibility is set by turning each reel's
    /// symbol objects on or off.
    /// </summary>
    public void SetCurrentReel(bool IsBonusGameActive)
    {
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

    private void SetVisibleStatusReel(CReelWildAfrica[] ReelList, bool IsVisible)
    {
        foreach (CReelWildAfrica _Reel in ReelList)
        {
            foreach (CSymbolWildAfrica _Symbol in _Reel.m_Symbols)
            {
                _Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Resets the per-row label counters and creates one CPayLine per configured line. Lines are
    /// used in index order, so N active lines are always entries 0 to N-1.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];
        for (int _SymbolIndex = 0; _SymbolIndex < SymbolsCount; _SymbolIndex++)
        {
            m_LeftLabelPositionYOffsets[_SymbolIndex] = 0;
            m_RightLabelPositionYOffsets[_SymbolIndex] = 0;
        }

        int _LinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[_LinesCount];

        for (int _LineIndex = 0; _LineIndex < _LinesCount; _LineIndex++)
        {
            CPayLine _PayLine = Instantiate(PayLineBase);
            _PayLine.Init(this,
                          _LineIndex,
                          _LinesCount,
                          PayLinesConfig.GetLineColor(_LineIndex),
                          PayLinesConfig.GetLineCells(_LineIndex), 
                          false, 
                          PayLinesConfig.LeftLabelX,
                          PayLinesConfig.RighLabelX,
                          true,
                          true); 
            _PayLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[_LineIndex] = _PayLine;
        }
    }

    /// <summary>
    /// Creates a new pay line through the scatter cells found in CheckPayLines, with the scatter
    /// colour and the flag set to true. A new instance is made for every scatter win.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine _PayLine = Instantiate(PayLineBase);
        _PayLine.Init(this,
                      0,
                      0,
                      PayLinesConfig.GetScatterColor(),
                      _Cells.ToArray(),
                      true,
                      PayLinesConfig.LeftLabelX,
                      PayLinesConfig.RighLabelX,
                      true,
                      true);
        _PayLine.GetComponent<Transform>().SetParent(transform);
        return _PayLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolWildAfrica[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Called for each symbol that lands. It records the symbol in the grid, counts scatters and,
    /// once a reel is complete, plays its landing sound and may extend the remaining reels. Row
    /// indexes outside 0..SymbolsCount-1 are ignored.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolWildAfrica _Symbol)
    {
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount) 
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        if (_Symbol.GetSymbolType() == ESymbolTypeWildAfrica.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int _ReelsLen = m_Reels.Length;
        // Runs once per reel, when its last row has landed and the grid column is complete.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount) 
        {
            bool isNextReelScatter = false;
            for (int _CheckSymbolIndex = 0; _CheckSymbolIndex < SymbolsCount; _CheckSymbolIndex++)
            {
                if (m_Symbols[_ReelIndex, _CheckSymbolIndex].GetSymbolType() == ESymbolTypeWildAfrica.ST_SCATTER)
                {
                    isNextReelScatter = true;
                    break;
                }
            }

            // Reels still to stop after this one, in pay direction. With five reels left-to-right,
            // reel 1 has 3 left; in the other mode, reel 1 has 1 left.
            int _ReelsLeft = CheckType != ECheckPayLinesType.CPT_LeftToRight ? _ReelIndex : _ReelsLen - _ReelIndex - 1;
            // The scatter clip plays only if this reel has a scatter and three scatters are still
            // possible. For example, with one scatter so far and 4 reels left, 1+4 ≥ 3 plays
            // Scatters[0]; with one scatter and 1 reel left, ReelStop plays.
            AudioClip _ReelSoundEffect= 
                (!isNextReelScatter || m_ScatterCount + _ReelsLeft < 3) ? ReelStop : Scatters[m_ScatterCount - 1];
            
            m_Audio.PlayOneShot(_ReelSoundEffect);
            // Once two scatters have landed and at least one reel is still to stop, every reel
            // still to stop is kept spinning longer. m_CanContinueSpin limits this to once per spin, and
            // StopSpin clears it so a manual stop is not extended.
            if (m_CanContinueSpin == true && m_ScatterCount >= 2 && _ReelsLeft > 0)
            {
                // Once the landing clip has finished, the regular audio is stopped and the bonus
                // spin clip plays over the extended reels.
                StartCoroutine(DelayAction(_ReelSoundEffect.length, () =>
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));
                // Each later reel spins half a ScatterSpinTime longer than the one before. With
                // 1.5 s, the next reels get 1.5, 2.25 and 3.0 s.
                float _SpinTime = ScatterSpinTime;
                for (int _ChangeReelIndex = 1; _ChangeReelIndex <= _ReelsLeft; _ChangeReelIndex++)
                {
                    m_Reels[CheckType != ECheckPayLinesType.CPT_LeftToRight ? _ReelIndex - _ChangeReelIndex : _ReelIndex + _ChangeReelIndex].ContinueSpin(_SpinTime, ScatterSpinSpeed);
                    _SpinTime += ScatterSpinTime / 2;
                }
                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Counts down the symbols still moving. When the count reaches zero, results are evaluated
    /// after one ReelStop clip length, so the last landing sound can finish first.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolWildAfrica _Symbol)
    {
        m_SpinedSymbolsCount--;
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
    /// Called when the bonus panel closes. A finished bonus leaves the player choosing Take or
    /// Risk. A running bonus continues with the next free spin, after the zero delay from
    /// CheckBonusGameIcon. A bonus that has just started spins at once.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool _WasBonusGameActive = _IsBonusGameActive;

        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        if (_IsBonusGameFinished == true)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeWildAfrica.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (_WasBonusGameActive == true)
        {
            float _DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(_DeltaTime, () => 
            {
                StartSpin();
            }));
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
    /// Handles the outcome of the risk game. A loss clears the pending win and leaves only the
    /// close button. A win doubles the win, for example 40 becomes 80. A dead heat keeps the win,
    /// and in both of these cases Take is enabled again.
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
    /// Once the risk panel is gone, checks whether the player can still afford a spin and whether a
    /// tournament may continue.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }
    /// <summary>
    /// Each exit plays the close sound and waits ExitTimeout before shutting down ads and loading
    /// the next scene.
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
            // Records this scene's name with UserManager before leaving for the free-credits
            // scene.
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
    /// These four step methods only compute the new value. The setters check the click debounce and
    /// the limits.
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
    /// Debug entry into the bonus with one free spin. The panel is shown with the old bonus flag
    /// before the flag is set, the same order HideWonEffect uses for a scatter trigger.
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
    /// Stops the win display before opening the info menu, then sends the current bet and lines to
    /// the pay table.
    /// </summary>
    public void OnInfoButtonClick()
    {
        if (IsButtonClickEnabled() == false)
        {
            return;
        }
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_MenuInfo.ShowInfoMenu();

        TryUpdateMenuInfo();

        m_ButtonsAudio.PlayOneShot(InfoClose);
    }

    /// <summary>
    /// Only sets the flag and swaps the buttons; it does not start a spin. The flag is read when
    /// the current spin's results are processed in CheckPayLines or HideWonEffect.
    /// </summary>
    public void OnAutoButtonClick()
    {
        if (IsButtonClickEnabled() == false)
        {
            return;
        }
        m_IsAutoSpin = true;
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(true);
        SpinButton.interactable = false;
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_ButtonsAudio.PlayOneShot(AutoStart);
    }

    /// <summary>
    /// If wins are being shown when auto play stops, the Take, Risk and Spin controls come back so
    /// the player can act on that win.
    /// </summary>
    public void OnStopAutoButtonClick()
    {
        if (IsButtonClickEnabled() == false)
        {
            return;
        }
        m_IsAutoSpin = false;
        if (m_IsWonEffectEnabled == true)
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

    /// <summary>
    /// Closes the risk panel first if it is open, then pays the win. TryShowVideoAds clears its
    /// flag on use, so at most one video is shown even though both paths call it.
    /// </summary>
    public void OnTakeButtonClick()
    {
        if (IsButtonClickEnabled() == false)
        {
            return;
        }

        if (m_IsRiskGameActive == true)
        {
            OnCloseRiskButtonClick();
        }

        StopWaitingEfect();
        TakeButton.gameObject.SetActive(false);
        RiskButton.gameObject.SetActive(false);
        TakeWin();

        TryShowVideoAds();
    }

    /// <summary>
    /// Opens the risk game for the pending win. The win display and the Take/Risk flashing stop,
    /// and Risk stays disabled until OnRiskGameFinished.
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
    /// Closes the risk panel, hides the Take and Risk buttons and restores their interactable state
    /// for the next win.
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
    /// Moves the pending win into credits and clears the win display.
    /// </summary>
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_Credits += m_WinSum;
        // The credit display, tournament score and save are updated only when there was a win.
        // CheckCredits still runs either way.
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
    /// Lowers the bet index, then the line count, until a spin fits within credits plus the pending
    /// win, and ends the game if no line count fits. The check is skipped in tournaments. It
    /// returns false only when the game is over.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool _IsPayLineEnabled = false;

        int _LocalCredits = m_Credits + m_WinSum;

        // The bet index drops until bet × lines fits, and stops at 0 even if that still does not
        // fit. For example, with bets {1,2,5,10}, 20 lines and 100 credits, index 3 costs 200 and
        // index 2 costs 100, so index 2 is kept.
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= _LocalCredits || i == 0)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // The line count then drops until at least one line fits at the chosen bet. With 0
        // credits, no count from m_ActivePayLinesCount down to 1 fits, and GameOver runs.
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= _LocalCredits)
            {
                m_ActivePayLinesCount = i;
                _IsPayLineEnabled = true;
                break;
            }
        }
        UpdateBetLineControls();

        if (_IsPayLineEnabled == false)
        {
            GameOver();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Disables every play control and shows either the game-over menu or, in a tournament, the
    /// tournament result with its score.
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
    /// Rejects counts outside 1..number of lines. It hides the old first lines, shows the first
    /// _Count lines and saves.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() == false)
        {
            return;
        }

        if (_Count < 1 || _Count > m_PayLines.Length)
        {
            return;
        }

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Lines are always the first N entries, so hiding the old count and showing the new count
        // covers every line that changes.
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

    /// <summary>
    /// Rejects indexes outside BetLineConfig, then refreshes the controls and the pay table and
    /// saves.
    /// </summary>
    private void SetBetLineIndex(int _Index)
    {
        if (IsButtonClickEnabled() == false)
        {
            return;
        }

        if (_Index < 0 || _Index >= BetLineConfig.Length)
        {
            return;
        }

        m_BetLineIndex = _Index;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        UpdateBetLineControls();

        TryUpdateMenuInfo();

        m_ButtonsAudio.PlayOneShot(Bet);
        SavePlayerStates();
    }

    /// <summary>
    /// Refreshes the bet texts and enables the +/- buttons. Increases must also fit within credits
    /// alone; for example, bet 5 with 19 lines and 100 credits allows a 20th line because 5×20 ≤
    /// 100.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();
        bool _IsIncPayLinesEnabled = (m_ActivePayLinesCount < m_PayLines.Length) &&
                                     ((GetBet() * (m_ActivePayLinesCount + 1)) <= m_Credits);
        bool _IsIncBetEnabled = (m_BetLineIndex < BetLineConfig.Length - 1) &&
                                ((GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount) <= m_Credits);
        // Betting changes are blocked during auto play, the bonus, the win display, the risk game,
        // a spin in progress, or while a win is waiting to be taken.
        bool _IsBetEnabled = m_IsAutoSpin == false &&
                             m_IsBonusGameActive == false &&
                             m_IsWonEffectEnabled == false &&
                             m_IsRiskGameActive == false &&
                             m_SpinedSymbolsCount <= 0 &&
                             m_WinSum == 0;
        IncLinesButton.interactable = _IsBetEnabled && _IsIncPayLinesEnabled;
        IncBetLineButton.interactable = _IsBetEnabled && _IsIncBetEnabled;
        DecLinesButton.interactable = _IsBetEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = _IsBetEnabled && m_BetLineIndex > 0;

        // Lines beyond the active count are hidden each time, so a lower count never leaves extra
        // lines on screen.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Hides or shows the base game's credit, bet and line controls. When hiding, all pay lines are
    /// hidden too.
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
        if (_IsVisible == false)
        {
            for (int i = 0; i < m_PayLines.Length; i++)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    /// <summary>
    /// The pay table is refreshed only while the info menu is active.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled == true)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Maps a (reel, row) coordinate to a position around the grid centre, with integer halving of
    /// the counts. For example, with five reels, reel 0 maps to x = (0-2) × 1.4 = -2.8.
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x,
                           (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call for a row returns the next label slot and advances that row's counter. Integer
    /// halving gives 0, -1, +1, -2, +2 steps for calls 0 to 4: call 1 becomes -2/2 = -1, and call 2
    /// becomes 2/2 = 1.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float _Step = CellSize.y / LabelOnSymbol;
        int _Index = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        if (_Index % 2 != 0) 
        {
            _Index *= -1;
            _Index -= 1;
        }
        return _Index / 2 * _Step;
    }

    /// <summary>
    /// Same fan-out as the left labels, kept with its own counters.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float _Step = CellSize.y / LabelOnSymbol;
        int _Index = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;
        if (_Index % 2 != 0) 
        {   
            _Index *= -1;
            _Index -= 1;
        }
        return _Index / 2 * _Step;
    }

    /// <summary>
    /// Scores the stopped grid. First each active line is scored from its first cell in pay
    /// direction, then scatters are counted anywhere on the grid. It then updates the win, checks
    /// funds and tournament state, and either starts the win display or moves to the next bonus or
    /// auto spin.
    /// </summary>
    private void CheckPayLines()
    {
        // Every line and scatter payout is tripled during bonus spins.
        int bonusMultiply = IsBonusGameActive()? 3 : 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int _PayLineIndex = 0; _PayLineIndex < m_ActivePayLinesCount; _PayLineIndex++)
        {
            List<int> _SymbolIndex = new List<int>();
            List<CSymbolWildAfrica> _Symbol = new List<CSymbolWildAfrica>(); 

            List<int> _WildSymbolIndex = new List<int>();
            List<CSymbolWildAfrica> _WildSymbol = new List<CSymbolWildAfrica>();
            Vector2[] _PayLineCells = PayLinesConfig.GetLineCells(_PayLineIndex);
            // Index into the line's cells where the run starts: the first cell left-to-right, the
            // last cell otherwise.
            int _FirstPayLinePos = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : _PayLineCells.Length - 1;
            
            bool _CellWithregularExistence = false;

            CSymbolWildAfrica _StartSymbol = m_Symbols[(int)_PayLineCells[_FirstPayLinePos].x,
                                              (int)_PayLineCells[_FirstPayLinePos].y];

            // A leading wild leaves the run type as ST_INVALID, so the next non-wild symbol sets
            // it. A leading scatter ends the run after one cell.
            ESymbolTypeWildAfrica _PrevTemplateType = _StartSymbol.GetSymbolType();
            ESymbolTypeWildAfrica _StartSymbolType =
                (_PrevTemplateType == ESymbolTypeWildAfrica.ST_WILD) ? ESymbolTypeWildAfrica.ST_INVALID : _PrevTemplateType;

            _SymbolIndex.Add(_FirstPayLinePos);
            _Symbol.Add(_StartSymbol);

            if (_PrevTemplateType == ESymbolTypeWildAfrica.ST_WILD)
            {
                _WildSymbolIndex.Add(_FirstPayLinePos);
                _WildSymbol.Add(_StartSymbol);
                _CellWithregularExistence = true;
            }
            int _PayLineCellsLen = _PayLineCells.Length;
            for (int _SymbolOnPayLineIndex = 1; _SymbolOnPayLineIndex < _PayLineCellsLen; _SymbolOnPayLineIndex++)
            {
                // Walks the line's cells from the starting end, moving one cell per step.
                int _ReelIndex = _FirstPayLinePos == 0? _SymbolOnPayLineIndex : (_PayLineCellsLen - 1) - _SymbolOnPayLineIndex;
                CSymbolWildAfrica _Symbol2 = m_Symbols[(int)_PayLineCells[_ReelIndex].x,
                                                          (int)_PayLineCells[_ReelIndex].y];
            
                ESymbolTypeWildAfrica _Symbol2Type = _Symbol2.GetSymbolType();
                
                // The run ends at any scatter, and also when a non-wild symbol differs from the
                // symbol type already set. For example, the sequence WILD, A, A, WILD, B gives a
                // run of four cells paid as symbol A.
                if (_Symbol2Type == ESymbolTypeWildAfrica.ST_SCATTER || _StartSymbolType == ESymbolTypeWildAfrica.ST_SCATTER
                        || (_StartSymbolType != ESymbolTypeWildAfrica.ST_INVALID 
                                && _StartSymbolType != _Symbol2Type && _Symbol2Type != ESymbolTypeWildAfrica.ST_WILD))
                {
                    break;
                }

                // The payout symbol is the latest non-wild cell. Any wild in the run, leading or
                // not, sets the flag that doubles the payout.
                if (_Symbol2Type != ESymbolTypeWildAfrica.ST_WILD)
                {
                    _StartSymbolType = _Symbol2Type;
                    _StartSymbol = _Symbol2;
                }
                else
                {
                    _CellWithregularExistence = true;
                }

                _SymbolIndex.Add(_ReelIndex);
                _Symbol.Add(_Symbol2);
                
                // The wild list is appended to only while every cell so far is a wild and is
                // emptied as soon as a non-wild follows. It is therefore non-empty only if the
                // whole run is wilds.
                if (_WildSymbolIndex.Count == _SymbolOnPayLineIndex && _Symbol2Type == ESymbolTypeWildAfrica.ST_WILD)
                {
                    _WildSymbolIndex.Add(_ReelIndex);
                    _WildSymbol.Add(_Symbol2);
                }
                else 
                {
                    _WildSymbolIndex.Clear();
                    _WildSymbol.Clear();
                }

                _PrevTemplateType = _Symbol2Type;
            }

            // _StartSymbol's own minimum run length decides whether the run pays. The wild minimum
            // from GetMinSize applies only when the whole run is wilds.
            int _SymbolCount = _SymbolIndex.Count;
            int _RequiredSizeForDefaultWinds = _StartSymbol.GetMinSize();
            int _RequiredSizeForWinds = _WildSymbolIndex.Count;
            int _TotalReeles = GetReelsCount();
            if (_RequiredSizeForWinds != 0)
            {
                _TotalReeles = _WildSymbol[0].GetMinSize();
            }
            
            // The line pays if the run reaches the paying symbol's minimum, or if an all-wild run
            // reaches the wild minimum.
            if (_SymbolCount >= _RequiredSizeForDefaultWinds || _RequiredSizeForWinds >= _TotalReeles)
            {
                // Symbol payout = cost for the run length × bet × 2 if a wild took part × bonus
                // factor. For example, if GetCost(4) is 10, with bet 2, a wild present and the
                // bonus active: 10×2×2×3 = 120.
                int _WildMultiply = _CellWithregularExistence == false ? 1 : 2;
                int _Base2WonSum = _StartSymbol.GetCost(_SymbolCount) * GetBet() * _WildMultiply * bonusMultiply;
                int _Base3WonSum = 0;
                if (_RequiredSizeForWinds != 0)
                {
                    _Base3WonSum = _WildSymbol[0].GetCost(_RequiredSizeForWinds) * GetBet() * bonusMultiply;
                }

                // The larger payout wins. On a tie, or when the symbol payout is 0, the all-wild
                // branch is taken.
                if (_Base2WonSum > _Base3WonSum)
                {
                    float _ShowTime = WonEffectTime;
                    EWonType _WonType = EWonType.WT_BASE;
                    AudioClip _WonSoundEffect = IconsWonShort[(int)_StartSymbol.GetSymbolType()];
                    if (_SymbolCount > ShortWonEffectIconCount && _SymbolCount < ExtraWonEffectIconCount)
                    {
                        _ShowTime = WonEffectTime;
                        _WonType = EWonType.WT_BASE;
                        _WonSoundEffect = IconsWonMiddle[(int)_StartSymbol.GetSymbolType()];
                    }
                    else if (_SymbolCount >= ExtraWonEffectIconCount)
                    {
                        _ShowTime = ExtraWonEffectTime;
                        _WonType = EWonType.WT_EXTRA;
                        _WonSoundEffect = IconsWonLong[(int)_StartSymbol.GetSymbolType()];
                    }
                    // SetGreyscaleIconMode acts only while m_WonLines is empty, so the grid greys
                    // once, on the first win of the evaluation.
                    SetGreyscaleIconMode();
                    foreach (CSymbolWildAfrica _SymbolWon in _Symbol)
                    {
                        _SymbolWon.ShowWonEffect(_WonType);
                    }
                    m_WonLines.Add(new CWonLineWildAfrica(
                        _Base2WonSum, m_PayLines[_PayLineIndex], _SymbolIndex, 
                        _Symbol,_ShowTime,_WonType, m_Audio, _WonSoundEffect));
                    m_WinSum += _Base2WonSum;
                }
                else
                {
                    SetGreyscaleIconMode();
                    // All-wild wins pick their clip by run length, using the same thresholds as
                    // the symbol branch.
                    AudioClip _WonSoundEffect = IconsWonShort[(int)ESymbolTypeWildAfrica.ST_WILD];
                    if (_RequiredSizeForWinds > ShortWonEffectIconCount && _RequiredSizeForWinds < ExtraWonEffectIconCount)
                    {
                        _WonSoundEffect = IconsWonMiddle[(int)ESymbolTypeWildAfrica.ST_WILD];
                    }
                    else if (_RequiredSizeForWinds >= ExtraWonEffectIconCount)
                    {
                        _WonSoundEffect = IconsWonLong[(int)ESymbolTypeWildAfrica.ST_WILD];
                    }
                    foreach (CSymbolWildAfrica _SymbolWon in _Symbol)
                    {
                        _SymbolWon.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLineWildAfrica(
                        _Base3WonSum, m_PayLines[_PayLineIndex], _WildSymbolIndex,
                        _WildSymbol, WonEffectTime, EWonType.WT_BASE, m_Audio, _WonSoundEffect));
                    m_WinSum += _Base3WonSum;
                }
            }
        }

        // Scatters pay anywhere on the grid. Cells are collected reel by reel, and each scatter
        // gets an increasing index in the list passed to the won line.
        List<Vector2> _ScatterCells = new List<Vector2>();
        List<int> _ScatterSymbolIndex = new List<int>();
        List<CSymbolWildAfrica> _ScatterSymbol = new List<CSymbolWildAfrica>();
        int _ScatterCount = 0;
        for (int _ReelIndex = 0; _ReelIndex < ReelsCount; _ReelIndex++)
        {
            for (int _SymbolIndex = 0; _SymbolIndex < SymbolsCount; _SymbolIndex++)
            {
                CSymbolWildAfrica _Symbol = m_Symbols[_ReelIndex, _SymbolIndex];
                if (_Symbol.GetSymbolType() == ESymbolTypeWildAfrica.ST_SCATTER)
                {
                    _ScatterCells.Add(new Vector2(_ReelIndex, _SymbolIndex));
                    _ScatterSymbol.Add(_Symbol);
                    _ScatterSymbolIndex.Add(_ScatterCount++);
                }
            }
        }
        if (_ScatterSymbol.Count > 0 && _ScatterSymbol[0].GetMinSize() <= _ScatterCount)
        {
            SetGreyscaleIconMode();
            CPayLine _ScatterPayLine = CreateScatterLine(_ScatterCells);
            // The scatter payout is multiplied by the number of active lines. For example, if
            // GetCost(3) is 5, with bet 2, 20 lines and no bonus: 5×2×20 = 200.
            int _WonSumScatter = _ScatterSymbol[0].GetCost(_ScatterCount) * GetBet() * m_ActivePayLinesCount * bonusMultiply;
            AudioClip _WonSoundEffect = _ScatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;
            

            // Three or more scatters make a WT_SCATTER line, which is always last in m_WonLines.
            // Take and Risk stay disabled because the bonus follows the display.
            if (_ScatterCount >= 3)
            {
                m_WonLines.Add(new CWonLineWildAfrica(
                _WonSumScatter, _ScatterPayLine, _ScatterSymbolIndex, _ScatterSymbol,
                ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, _WonSoundEffect));
                m_WinSum += _WonSumScatter;
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineWildAfrica(
                _WonSumScatter, _ScatterPayLine, _ScatterSymbolIndex, _ScatterSymbol,
                ScatterEffectTime, EWonType.WT_BASE, m_Audio, _WonSoundEffect));
                foreach (CSymbolWildAfrica _SymbolWon in _ScatterSymbol)
                {
                    _SymbolWon.ShowWonEffect(EWonType.WT_BASE);
                }
                m_WinSum += _WonSumScatter;
            }

            
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // If credits plus the win cannot pay for any spin, CheckCredits has already ended the game
        // and the rest is skipped.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if (m_IsBonusGameActive == true)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no win, a tournament that may not continue is ended here, and nothing else runs.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        // After a manual spin, Spin is enabled again and Auto is hidden until the next spin shows
        // it.
        if (m_IsAutoSpin == false)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        if (m_WonLines.Count > 0)
        {
            if (m_IsAutoSpin == false)
            {
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);
            }

            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();
        }
        else
        {
            // With no win, the bonus moves on to its next spin or finishes, and auto play pays the
            // empty result and spins again after AutoSpinTimeout.
            if (m_IsBonusGameActive == true)
            {
                float _DeltaTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(_DeltaTime, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else
            {
                if (m_IsAutoSpin == true)
                {
                    TakeWin();
                    StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                    {
                        StartSpin();
                    }));
                }
            }
        }
    }

    /// <summary>
    /// Turns every landed symbol grey, but only in greyscale mode and only before the first won
    /// line is added.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
        {
            return;
        }

        int _ReelsLen = m_Symbols.GetLength(0);
        int _SymbolsLen = m_Symbols.GetLength(1);
        for (int _ReelIndex = 0; _ReelIndex < _ReelsLen; _ReelIndex++)
        {
            for (int _SymbolIndex = 0; _SymbolIndex < _SymbolsLen; _SymbolIndex++)
            {
                CSymbolWildAfrica _Symbol = m_Symbols[_ReelIndex, _SymbolIndex];
                if(_Symbol != null)
                {
                    _Symbol.SetGrayScaleMode();
                }
            }
        }       
    }

    /// <summary>
    /// Starts cycling from the first winning line. The bonus background audio pauses until the
    /// cycle ends.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0f;  
        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive == true)
        {
            m_BonusBackAudio.Pause();
        }
        ShowWonEffect();
    }

    /// <summary>
    /// Stops the current clip, resets all pay line outlines and labels, and clears symbol colours
    /// and effects.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying == true)
        {
            m_Audio.Stop();
        }         
        
        foreach (CPayLine _PayLine in m_PayLines)
        {
            _PayLine.HideOutLines();
            _PayLine.SetLabelBaseColor();
        }

        CSymbolWildAfrica[,] _Symbols = m_Symbols;
        int _ReelsLen = _Symbols.GetLength(0);
        int _SymbolsLen = _Symbols.GetLength(1);
        for (int _ReelIndex = 0; _ReelIndex < _ReelsLen; _ReelIndex++)
        {
            for (int _SymbolIndex = 0; _SymbolIndex < _SymbolsLen; _SymbolIndex++)
            {
                CSymbolWildAfrica _Symbol = _Symbols[_ReelIndex, _SymbolIndex];
                
                // Symbols are null before a reel's first landing, for example when Init resumes a
                // bonus before any spin has finished.
                if (_Symbol != null)
                {
                    _Symbol.SetBaseColor();
                    _Symbol.HideWonEffect();
                }
            }
        }

        // Init can reach this through StartSpin before m_WonLines is created.
        if (m_WonLines == null)
        {
            return;
        }

        foreach (CWonLineWildAfrica _WonLine in m_WonLines)
        {
            _WonLine.HideWonEffect(false);
        }
    }

    /// <summary>
    /// Shows the line at m_WonLinesIndex and sets how long Update keeps it. On the first pass that
    /// is the line's own show time, and later 1 s.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineWildAfrica _WonLine = m_WonLines[m_WonLinesIndex];

        m_EffectTimeout = m_IsWonEffectShowFirstTime ? 
            _WonLine.GetShowTime() : WonEffectShowSecondTime;

        // Before a scatter line is shown, the effects of all grid symbols are hidden.
        if (_WonLine.IsScatter() == true)
        {
            CSymbolWildAfrica[,] _Symbols = m_Symbols;
            int _ReelsLen = _Symbols.GetLength(0);
            int _SymbolsLen = _Symbols.GetLength(1);
            for (int _ReelIndex = 0; _ReelIndex < _ReelsLen; _ReelIndex++)
            {
                for (int _SymbolIndex = 0; _SymbolIndex < _SymbolsLen; _SymbolIndex++)
                {
                    _Symbols[_ReelIndex, _SymbolIndex].HideWonEffect();
                }
            }
        }
        _WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Called by Update when the current line's time is up. It moves to the next line or, after the
    /// last one, decides what follows.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;
        // The scatter flag is read from the last line shown. A scatter win is always added last,
        // so it is the one checked when the cycle ends.
        bool _IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            // After a full pass, later passes use the shorter show time. The previous value is
            // kept so the waiting effect starts only after the first pass.
            m_IsWonEffectEnabled = false;
            bool _WasIsWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (CPayLine _PayLine in m_PayLines)
            {
                _PayLine.HideOutLines();
                _PayLine.SetLabelBaseColor();
            }

            
            if (m_IsBonusGameActive == true)
            {
                m_BonusBackAudio.Play();
            }
            // A scatter win either starts the bonus with BonusSpinCount spins or adds that many to
            // the spins left. The bonus panel is shown with the old flag before the flag is set.
            if (_IsScatter == true)
            {
                SetDarkColor();
                if (m_IsBonusGameActive == false)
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
            else if (m_IsBonusGameActive == true)
            {
                // During the bonus, a finished display leads to the next free spin, or ends the
                // round when no spins are left.
                float _DeltaTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(_DeltaTime, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin == true)
            {
                // Auto play pays the win and spins again after AutoSpinTimeout, unless the
                // tournament check ends the game.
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
                // Otherwise the wins repeat until the player acts, and the Take/Risk flashing
                // starts once, after the first pass.
                ShowAllWonEffects();
                if (_WasIsWonEffectShowFirstTime)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    /// <summary>
    /// The labels on every pay line are always darkened. The symbols are darkened only in
    /// dark-colour mode.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            CSymbolWildAfrica[,] _Symbols = m_Symbols;
            int _ReelsLen = _Symbols.GetLength(0);
            int _SymbolsLen = _Symbols.GetLength(1);
            for (int _ReelIndex = 0; _ReelIndex < _ReelsLen; _ReelIndex++)
            {
                for (int _SymbolIndex = 0; _SymbolIndex < _SymbolsLen; _SymbolIndex++)
                {
                    m_Symbols[_ReelIndex, _SymbolIndex].SetDarkColor();
                }
            }
        }

        foreach (CPayLine _PayLine in m_PayLines)
        {
            _PayLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the bonus panel in its finished state, zeroes the free spins and leaves Take and Risk
    /// as the next choice.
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
    /// Runs the callback after a delay in scaled seconds. Callers use it for every timed step, and
    /// a zero delay still postpones the callback.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns 0, so callers that wait for its result continue after a zero-second
    /// wait.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();
        float _DeltaTime = 0f; 
        return _DeltaTime;
    }

    /// <summary>
    /// Decides what follows a bonus spin: the closing panel when no spins are left, otherwise
    /// another spin.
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
    /// Makes Take and Risk clickable and starts the repeating flashing that invites the player to
    /// choose.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Each cycle plays the waiting clip, queues four sprite swaps spread over
    /// PlayWaitingEffectTime, and schedules itself again. With 2 s, the swaps run at 0, 0.5, 1.0
    /// and 1.5 s.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled == true)
        {
            float _DeltaTime = 0f;
            const int _WaitingCount = 4;
            for (int i = 0; i < _WaitingCount; i++)
            {
                _DeltaTime = (PlayWaitingEffectTime / _WaitingCount) * i;
                // Even steps show Take lit and Risk dim, and odd steps the reverse. The local
                // variable is declared inside the loop, so each lambda captures its own value.
                bool _IsTakeEnabled = i % 2 == 0;
                StartCoroutine(DelayAction(_DeltaTime, () => 
                {
                    SetTakeRiskButtonSprite(_IsTakeEnabled, !_IsTakeEnabled);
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
    /// Only the rescheduling coroutine is stopped. Sprite swaps already queued still run, but
    /// SetTakeRiskButtonSprite ignores them once the flag is cleared.
    /// </summary>
    private void StopWaitingEfect()
    {
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    /// <summary>
    /// Changes sprites only while the waiting effect is enabled. This lets queued swaps fade out
    /// and also ignores the reset call made before StopWaitingEfect clears the flag.
    /// </summary>
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (m_IsWaitingEnabled == true)
        {
            TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    /// <summary>
    /// In the base game, bonus state goes to ObscuredPrefs and the lines, bet, win and credits go
    /// to UserManager. In a tournament, everything except credits is passed to the tournament
    /// object.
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
    /// The saved tournament flag chooses the source. The base game reads each ObscuredPrefs key
    /// with a fallback default; a tournament uses default credits, bet index 0 and its own bet, win
    /// and bonus data.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            bool _HasCreditsKey = ObscuredPrefs.HasKey("Credits");
            m_Credits = _HasCreditsKey ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;

            // The line count always starts at UserManager's maximum, not at a saved value.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;

            bool _HasBetIndexKey = ObscuredPrefs.HasKey("BetIndex");
            m_BetLineIndex = _HasBetIndexKey ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;

            bool _HasWinSumKey = ObscuredPrefs.HasKey("WinSum");
            m_WinSum = _HasWinSumKey ? ObscuredPrefs.GetInt("WinSum") : 0;

            bool _HasIsBonusGameActiveKey = ObscuredPrefs.HasKey("IsBonusGameActive");
            m_IsBonusGameActive = _HasIsBonusGameActiveKey ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;

            bool _HasBonusIconTypeKey = ObscuredPrefs.HasKey("BonusIconType");
            m_BonusIconType = _HasBonusIconTypeKey ? ObscuredPrefs.GetInt("BonusIconType") : -1;

            bool _HasBonusSpinCountKey = ObscuredPrefs.HasKey("BonusSpinCount");
            m_BonusSpinCount = _HasBonusSpinCountKey ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            // The tournament's id, score, spin count and remaining time are passed on for the
            // tournament object to track.
            CCurrentTournamentData CurrentTournament = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = CurrentTournament.m_Bet;

            m_WinSum = CurrentTournament.m_WinSum;
            m_IsBonusGameActive = CurrentTournament.m_IsBonusGameActive;
            m_BonusIconType = CurrentTournament.m_BonusIconType;
            m_BonusSpinCount = CurrentTournament.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(CurrentTournament.m_ID, 
                                              CurrentTournament.m_Score, 
                                              CurrentTournament.m_SpinCount, 
                                              CurrentTournament.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows one video if a bonus round ended since the last base spin, and consumes the flag so
    /// later calls do nothing.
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
    /// Accepts a click only when ButtonDisabledTime has passed since the last accepted one, and
    /// restarts the timer on acceptance.
    /// </summary>
    private bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }
        m_ButtonDisabledTimeout = 0f;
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
    /// Ends the game when a tournament may not continue. A running bonus is always allowed to
    /// finish first.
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
    /// Acts only when the game is idle: no win display in progress, no reels moving and no bonus
    /// running. Otherwise the tournament check runs later through the normal flow.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
