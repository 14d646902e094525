/*
 * Runs one slot machine scene: it loads saved or tournament state, spins either a base or a bonus
 * set of reels, gathers each landed symbol into a grid, then scores pay lines and scatters and
 * cycles the winning-line effects until the player takes or risks the win. Reels report back
 * through OnSymbolFinished and OnSymbolStopped, and when the stopped-symbol count reaches zero
 * CheckPayLines runs after a short delay. Credits, bet index, line count, pending win and bonus
 * state are shared fields that many handlers read, and SavePlayerStates writes them either to
 * prefs or to the tournament object. Start must call LoadPlayerStates before Init, because Init
 * builds pay lines, reels and the child games from the loaded values.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start reads this object's AudioSource into m_Audio, so Unity adds one whenever this component is
/// added.
/// </summary>
[RequireComponent( typeof ( AudioSource ) )]
public class CSlotMachineGryphonTreasures : CSlotMachineBase
{
    /// <summary>
    /// World spacing between reel columns (x) and symbol rows (y). CoordToPos and the label offset
    /// methods scale by it.
    /// </summary>
    public static Vector2 CellSize = new Vector2( 1.4f, 1.28f );
    /// <summary>
    /// Number of label slots per cell height. With the default cell height, 1.28 / 5 gives 0.256
    /// world units between stacked labels.
    /// </summary>
    public static int LabelOnSymbol = 5;

    public ECheckPayLinesType CheckType;

    public int DefaultCredits = 1000;

    public float SpinSpeed = 0.5f;
    public float SpinTime = 2;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;

    /// <summary>
    /// Range for random reel offsets, overwritten from UserManager in Start. Random.Range with ints
    /// excludes the maximum, so the defaults give -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax =  5;
    /// <summary>
    /// Percent chance, in a bonus spin, that a reel keeps an offset able to show a scatter. With 2,
    /// Random.Range(0, 100) falls below 2 for 2 of its 100 values; otherwise the offset goes
    /// through GetSpinOffsetWithoutScatter.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;

    public int DefaultBetIndex = 0;

    public float ReelDelayTime = 0.4f;
    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Spins granted when a scatter win's effects end, or added to the spins left if a bonus is
    /// already running.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;

    public float AutoSpinTimeout = 0.5f;

    public CReelGryphonTreasures[] BaseReel;
    public CReelGryphonTreasures[] BonusReel;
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
    /// Per-line bets, indexed by m_BetLineIndex. The total stake is the entry times the active line
    /// count; it is not used while a tournament is active.
    /// </summary>
    public int[] BetLineConfig;

    public CBonusGameGryphonTreasures m_BonusGame;
    public CRiskGameGryphonTreasures m_RiskGame;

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
    /// Points at either m_Reels_Base or m_Reels_Bonus, as chosen by SetCurrentReel. Spinning,
    /// stopping and the scatter extension all act through this array.
    /// </summary>
    private CReelGryphonTreasures[] m_Reels;
    private CReelGryphonTreasures[] m_Reels_Base;
    private CReelGryphonTreasures[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Grid indexed [reel, row], filled by OnSymbolFinished. Cells stay null until a symbol first
    /// lands there, which is why the hide and greyscale loops check for null.
    /// </summary>
    private CSymbolGryphonTreasures[,] m_Symbols;
    /// <summary>
    /// Sum of the symbol counts returned by each reel's StartSpin, counted down by OnSymbolStopped.
    /// A positive value also blocks the bet and line buttons in UpdateBetLineControls.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per-reel count of symbols landed this spin. When a count reaches SymbolsCount, that reel has
    /// fully landed.
    /// </summary>
    private int[] m_SpinedReels;

    /// <summary>
    /// Counters of labels already placed at each row on each side. They are only zeroed in
    /// InitPayLines, so each call places the next label further from the row centre.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    /// <summary>
    /// Wins found by the last CheckPayLines, in order, with any scatter win always appended last.
    /// m_WonLinesIndex is the entry whose effect is currently shown.
    /// </summary>
    private List<CWonLineGryphonTreasures> m_WonLines;
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Seconds since the last accepted click. Update grows it until it reaches
    /// m_ButtonDisabledTime, and IsButtonClickEnabled rejects clicks that come sooner.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    private float m_ButtonDisabledTime =  0.3f;

    private float m_WonEffectTime;
    private float m_EffectTimeout;

    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;

    private bool m_IsAutoSpin;
    private bool m_WasBonusGamePlaing;

    /// <summary>
    /// In the first effect cycle each line is shown for its own time (WonEffectTime,
    /// m_ExtraWonEffectTime or m_ScatterEffectTime); in later cycles every line is shown for
    /// WonEffectShowSecondTime.
    /// </summary>
    private float WonEffectShowSecondTime = 1;
    private float WonEffectTime = 2;
    private float m_ExtraWonEffectTime = 4;
    private float m_ScatterEffectTime = 6;

    private bool m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// A run of 2 or fewer symbols uses the short clip, 3 or 4 the middle clip, and 5 or more the
    /// long clip, WT_EXTRA and m_ExtraWonEffectTime.
    /// </summary>
    private int m_ShortWonEffectIconCount = 2;
    private int m_ExtraWonEffectIconCount = 5;

    /// <summary>
    /// State written by SavePlayerStates and read back by LoadPlayerStates. m_BonusIconType holds
    /// -1 until a bonus icon is set.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;
    private ObscuredBool m_IsBonusGameActive = false;
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    private bool m_IsRiskGameActive = false;

    /// <summary>
    /// Scatters landed so far in the current spin, used for landing sounds and the suspense
    /// extension. CheckPayLines recounts scatters from the grid on its own.
    /// </summary>
    private int m_ScatterCount = 0;
    /// <summary>
    /// Set at spin start and cleared by a manual stop or once the scatter extension has run, so the
    /// extension fires at most once per spin.
    /// </summary>
    private bool m_CanContinueSpin;

    private float PlayWaitingEffectTime = 2.0f;
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingEffect;

    /// <summary>
    /// Chooses how the grid is dimmed: SetGreyscaleIconMode acts only with ET_Grayscale, and
    /// SetDarkColor darkens symbols only with ET_DarkColor.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    //Tournaments
    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Per-line bet that replaces the BetLineConfig lookup while a tournament is active;
    /// LoadPlayerStates sets it from the tournament data.
    /// </summary>
    private int m_TournamentBet = 10;
    public CTournamentGame m_TournamentGame;

    private void Start()
    {
        if(m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Keeps the screen awake and caps the frame rate at 10 while loading; Init raises it to 40
        // with vsync once setup is done.
        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // Each camera is found by object name, so objects with exactly these names must exist in
        // the scene or these lines throw.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Read before Init because InitReels already uses RandMin and RandMax for the starting
        // offsets.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key is set before LoadPlayerStates so that saved values are read with the same key
        // SavePlayerStates uses.
        ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
        LoadPlayerStates();
        Init();
    }

    private void Init()
    {
        // Pay lines are built first because SetBaseGameControlsVisible and UpdateBetLineControls,
        // called later in Init, iterate m_PayLines.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init( this );
        m_RiskGame.Init( this );
        m_TournamentGame.Init( this );

        m_MenuInfo.Init( this );

        // In a tournament the bet, line, credit and win displays are hidden, since the bet comes
        // from the tournament.
        SetBaseGameControlsVisible( !m_IsTournamentActive );

        // Resumes a saved bonus: with spins left, the bonus UI is reloaded and a spin starts at
        // once; with zero spins the stale flag is cleared and the base reels are shown.
        if( m_IsBonusGameActive )
        {
            if( m_BonusSpinCount > 0 )
            {
                m_BonusGame.LoadGame();
                StartSpin();
            }
            else
            {
                m_IsBonusGameActive = false;
                SetCurrentReel( false );
            }
        }

        if( m_IsTournamentActive  )
        {
            m_TournamentGame.StartGame();
        }

        // A win left pending outside a bonus is credited on load, so the scene starts with a zero
        // win and no Take or Risk choice. In a tournament it is also added to the score.
        if( !m_IsBonusGameActive && m_WinSum > 0 )
        {
            m_Credits += m_WinSum;
            AddTournamentsScore( m_WinSum );
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();

        // Total stake is the per-line bet times the line count, for example 2 × 10 = 20.
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = (GetBet()).ToString();

        UpdateBetLineControls();
        // Skipped during a resumed bonus because bonus spins do not cost credits.
        if( !m_IsBonusGameActive )
        {
            CheckCredits();
        }

        // The list is created only here, after the resumed StartSpin above; HideAllWonEffects
        // null-checks m_WonLines for that call.
        m_WonLines = new List<CWonLineGryphonTreasures>( );
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    private void Update()
    {
        // The debounce timer only grows until it reaches the limit, so it cannot grow without
        // bound between clicks.
        if( m_ButtonDisabledTimeout < m_ButtonDisabledTime )
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // During a manual spin, the stop button appears once ShowStopSpinButtonTimeOut seconds
        // (1.6 by default) have passed.
        if( m_CanShowStopSpinButton )
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;

            if( m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut )
            {
                StopSpinButton.gameObject.SetActive( true );
                m_ShowStopSpinButtonTime = 0;
                m_CanShowStopSpinButton = false;
            }
        }

        // Drives the won-effect cycle: once the current line has been shown for m_EffectTimeout
        // seconds, HideWonEffect moves to the next line.
        if( m_IsWonEffectEnabled )
        {
            m_WonEffectTime += Time.deltaTime;

            if( m_WonEffectTime > m_EffectTimeout )
            {
                HideWonEffect();
            }
        }
    }

    public void StartSpin()
    {
        // Resets the landing scatter count and re-arms the one-time scatter extension for this
        // spin.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        // Bonus spins cost nothing but count down; tournament spins are handled by the tournament
        // game; a base spin deducts bet times lines (2 × 10 = 20 credits) and clears the ad flag
        // set by a finished bonus.
        if( m_IsBonusGameActive )
        {
            m_BonusSpinCount--;
            m_BonusGame.SetSpinCountText( m_BonusSpinCount );
        }
        else
        {
            if( m_IsTournamentActive )
            {
                m_TournamentGame.Spin();
            }
            else
            {
                m_Credits -= GetBet() * m_ActivePayLinesCount;
                CreditsText.text = m_Credits.ToString();
                m_WasBonusGamePlaing = false;
            }
        }

        SpinButton.interactable = false;

        // Only manual base spins arm the stop button timer and show Auto, which lets the player
        // switch to auto mid-spin.
        if( !m_IsAutoSpin && !m_IsBonusGameActive )
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive( true );
        }           

        m_SpinedSymbolsCount = 0;
        int _ReelCount = m_Reels.Length;

        // Reels start in checking order: unless the type is left-to-right the index is reversed,
        // so the last reel starts first. Each start is delayed by ReelDelayTime times its
        // position, for example 0, 0.4 and 0.8 seconds.
        for( int _Index = 0, _Index2 = 0; _Index < _ReelCount; _Index++, _Index2++ )
        {
            int _ReelIndex = ( CheckType != ECheckPayLinesType.CPT_LeftToRight ? _ReelCount - 1 - _Index : _Index );
            // In a bonus spin the offset is replaced by a scatter-free one unless the roll falls
            // under ChanceGetScatterInBonusGame.
            int _Offset = UnityEngine.Random.Range( RandMin, RandMax );

            if( m_IsBonusGameActive && UnityEngine.Random.Range( 0, 100 ) >= ChanceGetScatterInBonusGame )
            {
                _Offset = m_Reels[ _ReelIndex ].GetSpinOffsetWithoutScatter( _Offset );
            }

            // Each reel returns how many symbols will report stopping; the total is what
            // OnSymbolStopped counts down to zero.
            m_SpinedSymbolsCount += m_Reels[ _ReelIndex ].StartSpin( SpinTime, SpinSpeed, ReelDelayTime * _Index2, _Offset );
            m_SpinedReels[ _Index ] = 0;
        }

        // With m_SpinedSymbolsCount now positive, the refresh disables the bet and line buttons,
        // and the save records the deducted credits or the reduced bonus spin count before any
        // result.
        UpdateBetLineControls();
        SavePlayerStates();

        // Bonus spins play no reel-spin clip here.
        if( !m_IsBonusGameActive )
        {
            m_Audio.PlayOneShot( ReelSpin );
        }
    }

    /// <summary>
    /// Clearing m_CanContinueSpin keeps OnSymbolFinished from extending the remaining reels after a
    /// manual stop.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();

        StopSpinButton.gameObject.SetActive( false );
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach( CReelGryphonTreasures _Reel in m_Reels )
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
        return GetBetByIndex( m_BetLineIndex );
    }

    /// <summary>
    /// While a tournament is active the index is ignored and every call returns m_TournamentBet.
    /// </summary>
    public int GetBetByIndex( int BetIndex )
    {
        if( !m_IsTournamentActive )
        {
            return BetLineConfig[ BetIndex ];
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

    public void SetBonusIconType( ESymbolTypeGryphonTreasures _BonusType )
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeGryphonTreasures GetBonusIconType()
    {
        return ( ESymbolTypeGryphonTreasures )(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Both reel sets are given the same reel indexes, so their callbacks address the same grid
    /// columns. Each reel is parented under the machine, moved to a random start offset, and then
    /// the active set is chosen from the loaded bonus flag.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelGryphonTreasures[ReelsCount];
        m_Reels_Bonus = new CReelGryphonTreasures[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for( int _Index = 0; _Index < ReelsCount; _Index++ )
        {
            CReelGryphonTreasures _Reel = BaseReel[ _Index ];

            _Reel.Init(  this, _Index );
            _Reel.GetComponent<Transform>().SetParent( transform );
            _Reel.MoveOn( UnityEngine.Random.Range( RandMin, RandMax ) );
            m_Reels_Base[ _Index ] = _Reel;
        }

        for( int _Index = 0; _Index < ReelsCount; _Index++ )
        {
            CReelGryphonTreasures _Reel = BonusReel[ _Index ];

            _Reel.Init(  this, _Index );
            _Reel.GetComponent<Transform>().SetParent( transform );
            _Reel.MoveOn( UnityEngine.Random.Range( RandMin, RandMax ) );
            m_Reels_Bonus[ _Index ] = _Reel;
        }

        SetCurrentReel( m_IsBonusGameActive );
    }
    
    /// <summary>
    /// Switching m_Reels also changes which set StartSpin, StopSpin and the scatter extension act
    /// on; the hidden set's symbol objects are deactivated.
    /// </summary>
    public void SetCurrentReel( bool IsBonusGameActive )
    {
        if( !IsBonusGameActive )
        {
            Debug.Log("SET BASE REELS");
            m_Reels = m_Reels_Base;
            SetVisibleStatusReel( m_Reels_Base, true );
            SetVisibleStatusReel( m_Reels_Bonus, false );
        }
        else
        {
            Debug.Log("SET BONUS REELS");
            m_Reels = m_Reels_Bonus;
            SetVisibleStatusReel( m_Reels_Base, false );
            SetVisibleStatusReel( m_Reels_Bonus, true );
        }
    }

    /// <summary>
    /// Toggles each symbol's object rather than the reel object itself.
    /// </summary>
    private void SetVisibleStatusReel( CReelGryphonTreasures[] ReelList, bool IsVisible )
    {
        foreach( var _Reel in ReelList )
        {
            foreach( var _Symbol in _Reel.m_Symbols )
            {
                _Symbol.gameObject.SetActive( IsVisible );
            }
        }
    }

    /// <summary>
    /// Zeroes the label stack counters, then makes one pay line per configured line, passing its
    /// index and the total so each line can place its labels.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for( int _Index = 0; _Index < SymbolsCount; _Index++ )
        {
            m_LeftLabelPositionYOffsets[ _Index ] = 0;
            m_RightLabelPositionYOffsets[ _Index ] = 0;
        }

        int _Count = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[_Count];

        for( int _Index = 0; _Index < _Count; _Index++ )
        {
            CPayLine _PayLine = Instantiate( PayLineBase );

            _PayLine.Init( this, _Index, _Count, PayLinesConfig.GetLineColor( _Index ), PayLinesConfig.GetLineCells( _Index ), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true );
            _PayLine.GetComponent<Transform>().SetParent( transform );

            m_PayLines[ _Index ] = _PayLine;
        }
    }

    /// <summary>
    /// A new pay line is created for each scatter win from the scatter grid cells, with the scatter
    /// flag set and index and count zero.
    /// </summary>
    private CPayLine CreateScatterLine( List<Vector2> _Cells )
    {
        CPayLine _PayLine = Instantiate( PayLineBase );

        _PayLine.Init( this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true );
        _PayLine.GetComponent<Transform>().SetParent( transform );

        return _PayLine;
    }

    /// <summary>
    /// Sized reels × rows; every cell is null until OnSymbolFinished fills it.
    /// </summary>
    private void InitSymbols()
    {
        m_Symbols = new CSymbolGryphonTreasures[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Row indexes outside 0 to SymbolsCount - 1 are ignored, so only symbols landing in visible
    /// rows are recorded and counted.
    /// </summary>
    public void OnSymbolFinished( int _ReelIndex, int _SymbolIndex, CSymbolGryphonTreasures _Symbol )
    {
        if( ( _SymbolIndex >= 0 ) && ( _SymbolIndex < SymbolsCount ) )
        {
            m_Symbols[ _ReelIndex, _SymbolIndex ] = _Symbol;
            m_SpinedReels[ _ReelIndex ]++;

            if( _Symbol.GetSymbolType() == ESymbolTypeGryphonTreasures.ST_SCATTER )
            {
                m_ScatterCount++;
            }

            int _ReelCount = m_Reels.Length;

            // Once all visible rows of this reel have landed, the reel is checked for a scatter to
            // choose its stop sound.
            if( m_SpinedReels[ _ReelIndex ] == SymbolsCount )
            {
                bool _IsNextScatter = false;

                for( int _Index = 0; _Index < SymbolsCount; _Index++ )
                {
                    if( m_Symbols[ _ReelIndex, _Index ].GetSymbolType() == ESymbolTypeGryphonTreasures.ST_SCATTER )
                    {
                        _IsNextScatter = true;
                        break;
                    }
                }

                AudioClip _Clip = ReelStop;

                // _ReelsLeft counts the reels still to stop after this one. With 5 reels, reel 1
                // leaves 3 when checking left to right and 1 when checking right to left.
                bool _IsRightToLeft = ( CheckType == ECheckPayLinesType.CPT_RightToLeft );
                int _ReelsLeft = ( _IsRightToLeft ? _ReelIndex : _ReelCount - _ReelIndex - 1 );
                // A scatter sound plays only when this reel shows a scatter and three scatters are
                // still reachable. The clip index is scatters so far minus one, so the second
                // scatter picks Scatters[1].
                if( ( _IsNextScatter ) && ( m_ScatterCount + _ReelsLeft >= 3 ) )
                {
                    _Clip = Scatters[ (int)m_ScatterCount - 1];
                }
                    
                m_Audio.PlayOneShot( _Clip );

                // After two scatters, every reel still to stop spins longer to build suspense. This
                // happens once per spin, and never after a manual stop, because both paths clear
                // m_CanContinueSpin.
                if( ( ( m_CanContinueSpin ) && ( m_ScatterCount >= 2 ) && ( _ReelsLeft > 0 ) ) )
                {
                    // After the stop clip finishes, the normal spin sound is replaced by the bonus
                    // spin clip for the extended reels.
                    StartCoroutine( DelayAction( _Clip.length, () =>
                    {
                        m_Audio.Stop();
                        m_Audio.PlayOneShot( ReelSpinBonus );
                    } ) );

                    // With the defaults, the following reels keep spinning for 1.5, 2.25 and 3.0
                    // seconds, each half a ScatterSpinTime longer than the one before.
                    float _Timer = ScatterSpinTime;

                    for( int _Index = 1; _Index <= _ReelsLeft; _Index++ )
                    {
                        // Steps to the next reel in stopping order: upward for left-to-right,
                        // downward for right-to-left.
                        m_Reels[ _IsRightToLeft ? _ReelIndex - _Index : _ReelIndex + _Index ].ContinueSpin( _Timer, ScatterSpinSpeed );
                        _Timer += ScatterSpinTime / 2;
                    }

                    m_CanContinueSpin = false;
                }
            }
        }
    }

    public void OnSymbolStopped( int _ReelIndex, int _SymbolIndex, CSymbolGryphonTreasures _Symbol )
    {
        // Each reported symbol counts down the total collected in StartSpin; when it reaches zero
        // every reel has stopped.
        m_SpinedSymbolsCount--;

        if( m_SpinedSymbolsCount <= 0 )
        {
            m_Audio.Stop();

            // Scoring waits one ReelStop clip length so the last stop sound is heard before the
            // win effects start.
            StartCoroutine( DelayAction( ReelStop.length, () =>
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive( false );
                m_CanShowStopSpinButton = false;
            }
            ) );
        }
    }

    public void OnHidedBonusPanel( bool _IsBonusGameActive, bool _IsBonusGameFinished )
    {
        // The first argument says whether a bonus was already running when the panel opened; the
        // bonus flag then becomes the opposite of finished.
        bool _PrevIsBonusGameActive = _IsBonusGameActive;

        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();
        m_IsAutoSpin = false;

        // A finished bonus marks that an ad may follow Take or Close, clears the bonus icon and
        // starts the Take/Risk blinking. Otherwise the next spin starts, after
        // CheckBonusGameIcon's delay when a bonus was already running.
        if( _IsBonusGameFinished )
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType( ESymbolTypeGryphonTreasures.ST_INVALID );

            PlayWaitingTakeWon();
        }
        else
        {
            if( _PrevIsBonusGameActive )
            {
                float _Timeout = CheckBonusGameIcon();

                StartCoroutine( DelayAction( _Timeout, () =>
                {
                    StartSpin();
                }
                ) );
            }
            else
            {
                StartSpin();
            }
        }
    }

    public void OnRiskGameCardSelected()
    {
        // Take and Risk stay locked until OnRiskGameFinished reports the card result.
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    public void OnRiskGameFinished( ERiskResult _Result )
    {
        RiskButton.interactable = true;

        // A loss zeroes the win, hides Risk and shows Close. A win doubles the sum, for example 40
        // becomes 80; a dead heat keeps it unchanged. Both non-losing results re-enable Take and
        // restart the blinking.
        if( _Result == ERiskResult.RR_Lost )
        {
            TakeButton.interactable = false;
            RiskButton.gameObject.SetActive(false);
            CloseRiskButton.gameObject.SetActive(true);
            m_WinSum = 0;
            WinText.text = m_WinSum.ToString();
            SetTournamentsWin( m_WinSum );
            SavePlayerStates();
            m_Audio.PlayOneShot( RiskLost );
        }
        else
        {
            TakeButton.interactable = true;
            PlayWaitingTakeWon();

            if( _Result != ERiskResult.RR_DeadHeat )
            {
                m_WinSum *= 2;
                WinText.text = m_WinSum.ToString();
                SetTournamentsWin( m_WinSum );
                SavePlayerStates();
                m_Audio.PlayOneShot( RiskWon );
            }
        }
    }

    public void OnRiskGameHided()
    {
        // A lost risk can leave too few credits, so credits and the tournament are checked again
        // once the panel closes.
        CheckCredits();
        CheckTournamentsGame();
    }

    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        // Each exit waits ExitTimeout so the close sound can play, shuts down ads if present, then
        // loads the target scene by name.
        StartCoroutine( DelayAction( ExitTimeout, () =>
        {
            if( m_AdsSystem != null )
            {
                m_AdsSystem.Shutdown();
            }

            SceneManager.LoadScene( "Lobby" );
        }
        ) );
    }

    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine( DelayAction( ExitTimeout, () =>
        {
            if( m_AdsSystem != null )
            {
                m_AdsSystem.Shutdown();
            }

            UserManager.Instance.SetPreviorsScene( "Slot1" );
            SceneManager.LoadScene( "FreeCredits" );
        }
        ) );
    }

    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine( DelayAction( ExitTimeout, () =>
        {
            if( m_AdsSystem != null )
            {
                m_AdsSystem.Shutdown();
            }

            SceneManager.LoadScene( "TournamentsMenu" );
        }
        ) );
    }

    public void IncActivePayLines()
    {
        // The four Inc/Dec methods only propose a new value; SetActivePayLinesCount and
        // SetBetLineIndex check range and debounce, so out-of-range clicks do nothing.
        SetActivePayLinesCount( m_ActivePayLinesCount + 1 );
    }

    public void DecActivePayLines()
    {
        SetActivePayLinesCount( m_ActivePayLinesCount - 1 );
    }

    public void IncBetLine()
    {
        SetBetLineIndex( m_BetLineIndex + 1 );
    }

    public void DecBetLine()
    {
        SetBetLineIndex( m_BetLineIndex - 1 );
    }
        
    public void OnCheatBonusButtonClick()
    {
        // Debug shortcut that grants 5 bonus spins and opens the bonus panel. ShowPanel gets the
        // flag from before it is set to true, in the same order as the scatter path in
        // HideWonEffect.
        m_BonusSpinCount = 5;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

        if( m_IsTournamentActive && !m_IsBonusGameActive )
        {
            m_TournamentGame.SetUIVisible( false, true );
        }

        m_IsBonusGameActive = true;
    }

    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    public void OnInfoButtonClick()
    {
        // Clears the win effects before opening the info menu, then refreshes the pay table with
        // the current bet and line count.
        if( IsButtonClickEnabled() )
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;

            HideAllWonEffects();

            m_MenuInfo.ShowInfoMenu( );
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(InfoClose);
        }
    }

    public void OnAutoButtonClick()
    {
        // Turns on auto mode without starting a spin; the next spin is started by the
        // CheckPayLines or HideWonEffect paths once the current result finishes.
        if( IsButtonClickEnabled() )
        {
            m_IsAutoSpin = true;

            AutoButton.gameObject.SetActive( false );
            StopAutoButton.gameObject.SetActive( true );

            SpinButton.interactable = false;
            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;
            m_ButtonsAudio.PlayOneShot(AutoStart);
        }
    }

    public void OnStopAutoButtonClick()
    {
        if( IsButtonClickEnabled() )
        {
            m_IsAutoSpin = false;

            // When a win is on show, stopping auto brings back Take and Risk and re-enables Spin;
            // otherwise only Auto is shown again.
            if( m_IsWonEffectEnabled )
            {
                AutoButton.gameObject.SetActive( false );
                TakeButton.gameObject.SetActive( true );
                RiskButton.gameObject.SetActive( true );

                SpinButton.interactable = true;
            }
            else
            {
                AutoButton.gameObject.SetActive( true );
            }

            StopAutoButton.gameObject.SetActive( false );
            m_ButtonsAudio.PlayOneShot(AutoStop);
        }
    }

    public void OnTakeButtonClick()
    {
        if( IsButtonClickEnabled() )
        {
            // An open risk panel is closed first, then the blinking stops and the pending win is
            // credited.
            if( m_IsRiskGameActive )
            {
                OnCloseRiskButtonClick();
            }

            StopWaitingEfect();

            TakeButton.gameObject.SetActive( false );
            RiskButton.gameObject.SetActive( false );
            TakeWin();
            TryShowVideoAds();
        }
    }

    public void OnRiskButtonClick()
    {
        // This handler skips the debounce check; it stops the blinking and effects before opening
        // the risk panel.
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
        // Hides Take, Risk and Close but leaves them interactable for the next win.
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

    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        // Adding happens even for a zero win, but the sound, display, score and save run only for
        // a positive one; the credit and tournament checks always run.
        m_Credits += m_WinSum;

        if( m_WinSum > 0 )
        {
            m_Audio.PlayOneShot( TakeWon );
            CreditsText.text = m_Credits.ToString();
            AddTournamentsScore( m_WinSum );
            m_WinSum = 0;
            WinText.text = m_WinSum.ToString();
            SetTournamentsWin( m_WinSum );
            SavePlayerStates();
        }

        CheckCredits();
        CheckTournamentsGame();
    }

    private bool CheckCredits()
    {
        // Tournament credits are not limited here. For example, with bets {1, 2, 5}, index 2, 10
        // lines and 30 credits plus win, the bet drops to index 1 (20 ≤ 30) and 10 lines stay.
        if( m_IsTournamentActive )
        {
            return true;
        }

        bool _IsEnoughCredits = false;
        int _TotalCredits = m_Credits + m_WinSum;

        // The bet index steps down to the highest affordable bet for the current lines; index 0 is
        // accepted even if it is not affordable.
        for( int _Index = m_BetLineIndex; _Index >= 0; _Index-- )
        {
            if( GetBetByIndex( _Index ) * m_ActivePayLinesCount <= _TotalCredits || _Index == 0 )
            {
                m_BetLineIndex = _Index;
                break;
            }
        }

        // The line count then steps down to what the chosen bet affords; with 5 credits at bet 1,
        // 10 lines become 5. If not even one line fits, the game ends.
        for( int _Index = m_ActivePayLinesCount; _Index >= 1; _Index-- )
        {
            if( GetBet() * _Index <= _TotalCredits )
            {
                m_ActivePayLinesCount = _Index;
                _IsEnoughCredits = true;
                break;
            }
        }

        UpdateBetLineControls();

        if( !_IsEnoughCredits )
        {
            GameOver();
            return false;
        }

        return true;
    }

    public void GameOver()
    {
        // Locks every control, then shows the game-over menu, or in a tournament ends it and shows
        // the final score.
        InfoButton.interactable = false;
        AutoButton.gameObject.SetActive( false );
        AutoButton.interactable = false;
        StopAutoButton.gameObject.SetActive( false );
        RiskButton.interactable = false;       
        DecBetLineButton.interactable = false;
        IncBetLineButton.interactable = false;
        DecLinesButton.interactable = false;
        IncLinesButton.interactable = false;
        TakeButton.interactable = false;
        SpinButton.interactable = false;
        StopSpinButton.interactable = false;

        m_ButtonsAudio.PlayOneShot(InfoClose);

        if( !m_IsTournamentActive )
        {
            m_MenuInfo.ShowGameOverMenu();
        }
        else
        {
            m_TournamentGame.GameOver();
            m_MenuInfo.ShowTournamentOverMenu( m_TournamentGame.GetScore() );
        }
    }

    private void SetActivePayLinesCount( int _Count )
    {
        // Accepts only 1 to m_PayLines.Length lines. The old active lines are hidden before the
        // new set is shown, and ShowLine is told whether the info menu is open.
        if( ( IsButtonClickEnabled() ) && ( _Count >= 1 ) && ( _Count <= m_PayLines.Length ) )
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;

            HideAllWonEffects();

            for( int _Index = 0; _Index < m_ActivePayLinesCount; _Index++ )
            {
                m_PayLines[ _Index ].HideLine();
            }

            m_ActivePayLinesCount = _Count;

            for( int _Index = 0; _Index < m_ActivePayLinesCount; _Index++ )
            {
                m_PayLines[ _Index ].ShowLine( m_MenuInfo.isActiveAndEnabled );
            }

            UpdateBetLineControls();
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(Lines);

            SavePlayerStates();
        }
    }

    private void SetBetLineIndex( int _Index )
    {
        // Accepts only indexes inside BetLineConfig; the change clears the win effects and is
        // saved straight away.
        if( ( IsButtonClickEnabled() ) && ( _Index >= 0 ) && ( _Index < BetLineConfig.Length ) )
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

    private void UpdateBetLineControls()
    {
        BetText.text = ( GetBet() * m_ActivePayLinesCount ).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = ( GetBet() ).ToString();

        // Increases are allowed only if the new stake fits the credits alone, without the pending
        // win. At bet 2 with 10 lines and 21 credits, an 11th line needs 22, so that button is
        // disabled.
        bool _CanIncLinesParam = ( m_ActivePayLinesCount < m_PayLines.Length ) && ( ( GetBet() * ( m_ActivePayLinesCount + 1 ) ) <= m_Credits );
        bool _CanIncBetLineParam = ( m_BetLineIndex < BetLineConfig.Length - 1 ) && ( ( GetBetByIndex( m_BetLineIndex + 1 ) * m_ActivePayLinesCount ) <= m_Credits );

        // Auto, a bonus, a shown win, an open risk game, spinning reels or an untaken win each
        // block all four buttons.
        bool _AllowInteraction = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = _AllowInteraction && _CanIncLinesParam;
        IncBetLineButton.interactable = _AllowInteraction && _CanIncBetLineParam;
        DecLinesButton.interactable = _AllowInteraction && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = _AllowInteraction && m_BetLineIndex > 0;

        // Lines beyond the active count are hidden so that only active lines stay visible.
        for( int _Index = m_ActivePayLinesCount; _Index < m_PayLines.Length; _Index++ )
        {
            m_PayLines[ _Index ].HideLine();
        }
    }

    private void SetBaseGameControlsVisible( bool _IsVisible )
    {
        BaseUIPanelImage.gameObject.SetActive( _IsVisible );
        LinesText.gameObject.SetActive( _IsVisible );
        BetText.gameObject.SetActive( _IsVisible );
        BetLineText.gameObject.SetActive( _IsVisible );
        CreditsText.gameObject.SetActive( _IsVisible );
        WinText.gameObject.SetActive( _IsVisible );
        DecBetLineButton.gameObject.SetActive( _IsVisible );
        IncBetLineButton.gameObject.SetActive( _IsVisible );
        DecLinesButton.gameObject.SetActive( _IsVisible );
        IncLinesButton.gameObject.SetActive( _IsVisible );
      
        // Hiding the base controls also hides every pay line.
        if( !_IsVisible )
        {
            for( int _Index = 0; _Index < m_PayLines.Length; _Index++ )
            {
                m_PayLines[ _Index ].HideLine();
            }
        }
    }

    private void TryUpdateMenuInfo()
    {
        // The pay table is only refreshed while the info menu is active.
        if( m_MenuInfo.isActiveAndEnabled )
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls( GetBet(), ( int )m_ActivePayLinesCount );
        }
    }

    public override Vector2 CoordToPos( Vector2 _Coord )
    {
        // Centres the grid on the origin using integer halves. With 5 reels, column 0 maps to (0 -
        // 2) × 1.4 = -2.8 and column 4 to 2.8; with 3 rows, row 0 maps to -1.28.
        return new Vector2( ( _Coord.x - ReelsCount / 2 ) * CellSize.x, ( _Coord.y - SymbolsCount / 2 ) * CellSize.y );
    }

    public override float GetLeftLabelPositionYOffset( int _SymbolIndex )
    {
        // Successive calls for a row return 0, -d, +d, -2d, +2d and so on, where d = 0.256. The
        // odd counter 3 becomes -4, then the integer division gives -2, so the result is -0.512.
        float _Delta = CellSize.y / LabelOnSymbol;
        int _Temp = m_LeftLabelPositionYOffsets[ _SymbolIndex ];

        m_LeftLabelPositionYOffsets[ _SymbolIndex ]++;

        if( _Temp % 2 != 0 )
        {
            _Temp = -_Temp - 1;
        }

        return _Temp / 2 * _Delta;
    }

    public override float GetRightLabelPositionYOffset( int _SymbolIndex )
    {
        // Same alternating stacking as the left side, using its own counters.
        float _Delta = CellSize.y / LabelOnSymbol;
        int _Temp = m_RightLabelPositionYOffsets[ _SymbolIndex ];;

        m_RightLabelPositionYOffsets[ _SymbolIndex ]++;

        if( _Temp % 2 != 0 ) 
        {
            _Temp = _Temp * ( -1 ) - 1;
        }

        return _Temp / 2 * _Delta;
    }

    private void CheckPayLines()
    {
        // Every line, wild and scatter payout is tripled during a bonus.
        int _SumMultiplier = IsBonusGameActive() ? 3 : 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for( int _Index = 0; _Index < m_ActivePayLinesCount; _Index++ )
        {
			List<int> _SymbolIndexes = new List<int>( );
			List<CSymbolGryphonTreasures> _Symbols = new List<CSymbolGryphonTreasures>( );
			List<int> _WildSymbolIndexes = new List<int>( );
			List<CSymbolGryphonTreasures> _WildSymbols = new List<CSymbolGryphonTreasures>( );
            // Line cells are (reel, row) pairs. The walk starts at the first cell in checking
            // order, which is the last cell unless checking is left-to-right.
            Vector2[] _WinCells = PayLinesConfig.GetLineCells( _Index );
            int _ReelsCount = _WinCells.Length;

            int _FirstSymbolIndex = ( CheckType != ECheckPayLinesType.CPT_LeftToRight ? _ReelsCount - 1 : 0 );
			bool _IsFindWild = false;
			CSymbolGryphonTreasures _FirstSymbol = m_Symbols[ ( int )_WinCells[ _FirstSymbolIndex ].x, ( int )_WinCells[ _FirstSymbolIndex ].y ];
			ESymbolTypeGryphonTreasures _FirstSymbolType = _FirstSymbol.GetSymbolType( );
			// A leading wild leaves the line type undetermined (ST_INVALID), so the first non-wild
			// after it sets the type.
			ESymbolTypeGryphonTreasures _CurrentSymbolType = ( _FirstSymbolType != ESymbolTypeGryphonTreasures.ST_WILD ?  _FirstSymbolType : ESymbolTypeGryphonTreasures.ST_INVALID );

			_SymbolIndexes.Add( _FirstSymbolIndex );
			_Symbols.Add( _FirstSymbol );

			if( _FirstSymbolType == ESymbolTypeGryphonTreasures.ST_WILD )
			{
				_WildSymbolIndexes.Add( _FirstSymbolIndex );
				_WildSymbols.Add( _FirstSymbol );
				_IsFindWild = true;
			}

			for( int _Index1 = 1; _Index1 < _WinCells.Length; _Index1++ )
            {
                int _CellIndex = ( CheckType != ECheckPayLinesType.CPT_LeftToRight ? _FirstSymbolIndex - _Index1 : _Index1 );
                CSymbolGryphonTreasures _Symbol = m_Symbols[ ( int )_WinCells[ _CellIndex ].x, ( int )_WinCells[ _CellIndex ].y ];
				ESymbolTypeGryphonTreasures _SymbolType = _Symbol.GetSymbolType( );

				// The run ends at a scatter, after a leading scatter, or at a different non-wild
				// once the type is known. For example, W W A A B gives a run of 4 paid as A.
				if( ( _SymbolType == ESymbolTypeGryphonTreasures.ST_SCATTER ) || ( _CurrentSymbolType == ESymbolTypeGryphonTreasures.ST_SCATTER ) ||
                    ( _CurrentSymbolType != ESymbolTypeGryphonTreasures.ST_INVALID && _CurrentSymbolType != _SymbolType && _SymbolType != ESymbolTypeGryphonTreasures.ST_WILD ) )
                {
                    break;
                }

				// _FirstSymbol ends up as the last non-wild in the run; its GetMinSize and GetCost
				// price the line.
				if( _SymbolType != ESymbolTypeGryphonTreasures.ST_WILD )
				{
					_CurrentSymbolType = _SymbolType;
					_FirstSymbol = _Symbol;
				}
				else
				{
					_IsFindWild = true;
				}

				_SymbolIndexes.Add( _CellIndex );
				_Symbols.Add( _Symbol );

				// A wild is added to the wild run only when every symbol before it was also wild;
				// any other symbol empties the list. So the list holds the whole run only if it
				// contains no non-wild.
				if( ( _WildSymbolIndexes.Count == _Index1 ) && ( _SymbolType == ESymbolTypeGryphonTreasures.ST_WILD ) )
				{
					_WildSymbolIndexes.Add( _CellIndex );
					_WildSymbols.Add( _Symbol );
				}
				else
				{
					_WildSymbolIndexes.Clear( );
					_WildSymbols.Clear( );
				}

				// From here on this holds the previous symbol's type.
				_FirstSymbolType = _SymbolType;
            }

			// Without wilds, the wild minimum is the reel count, so an empty wild run can never
			// meet it.
			int _CurrentSymbolCount = _SymbolIndexes.Count;
			int _MinCurrentSymbolCount = _FirstSymbol.GetMinSize();
			int _WildSymbolCount = _WildSymbolIndexes.Count;
			int _MinWildSymbolCount = GetReelsCount();

			if( _WildSymbolCount > 0 )
			{
				_MinWildSymbolCount = _WildSymbols[ 0 ].GetMinSize();
			}

			// The line pays if the full run or the leading-wild run reaches its own minimum
			// length.
			if( ( _CurrentSymbolCount >= _MinCurrentSymbolCount ) || ( _WildSymbolCount >= _MinWildSymbolCount ) )
			{
                // Any wild in the run doubles the payout. If GetCost(3) returned 10 at a bet of 2
                // with one wild in the base game, the cost would be 10 × 2 × 2 × 1 = 40.
                int _SymbolWonMultiplier = ( _IsFindWild ? 2 : 1 );
				int _Cost = _FirstSymbol.GetCost( _SymbolIndexes.Count ) * GetBet() * _SymbolWonMultiplier * _SumMultiplier;
				int _WildCost = 0;

				if( _WildSymbolCount > 0 )
				{
					_WildCost = _WildSymbols[ 0 ].GetCost( _WildSymbolIndexes.Count ) * GetBet() * _SumMultiplier;
				}

				// The higher payout wins; on a tie the wild-only payout is used.
				if( _Cost > _WildCost )
				{
                    float _EffectTime = WonEffectTime;
                    EWonType _WonType = EWonType.WT_BASE;
                    // The clip lists are indexed by the paying symbol's type value.
                    AudioClip _WonAudio =  IconsWonShort[(int)_FirstSymbol.GetSymbolType()];

                    if( _CurrentSymbolCount > m_ShortWonEffectIconCount && _CurrentSymbolCount < m_ExtraWonEffectIconCount )
                    {
                        _EffectTime = WonEffectTime;
                        _WonType = EWonType.WT_BASE;
                        _WonAudio = IconsWonMiddle[(int)_FirstSymbol.GetSymbolType()];
                    }
                    else if( _CurrentSymbolCount >= m_ExtraWonEffectIconCount )
                    {
                        _EffectTime = m_ExtraWonEffectTime;
                        _WonType = EWonType.WT_EXTRA;
                        _WonAudio = IconsWonLong[(int)_FirstSymbol.GetSymbolType()];
                    }

                    // Greys the grid only before the first win is recorded, so later wins do not
                    // reset it.
                    SetGreyscaleIconMode();

                    foreach( var _SymbolItem in _Symbols )
                    {
                        _SymbolItem.ShowWonEffect( _WonType );
                    }

					// Records the payout, the pay line, the run's cells and symbols, its show time
					// and its clips, and adds the payout to the pending win.
					m_WonLines.Add( new CWonLineGryphonTreasures( _Cost, m_PayLines[ _Index ], _SymbolIndexes, _Symbols, _EffectTime, _WonType, m_Audio ,_WonAudio ) );
                    m_WinSum += _Cost;
				}
				else
				{
                    SetGreyscaleIconMode();

                    AudioClip _WonWildAudio =  IconsWonShort[11];

                    if( _WildSymbolCount > m_ShortWonEffectIconCount && _WildSymbolCount < m_ExtraWonEffectIconCount )
                    {
                        _WonWildAudio = IconsWonMiddle[11];
                    }
                    else if( _WildSymbolCount >= m_ExtraWonEffectIconCount )
                    {
                        _WonWildAudio = IconsWonLong[11];
                    }

                    foreach( var _SymbolItem in _Symbols )
                    {
                        _SymbolItem.ShowWonEffect( EWonType.WT_BASE );
                    }

                    // The wild-only win records only the leading wild cells, although every symbol
                    // of the run gets the base effect above.
                    m_WonLines.Add( new CWonLineGryphonTreasures( _WildCost, m_PayLines[ _Index ], _WildSymbolIndexes, _WildSymbols, WonEffectTime, EWonType.WT_BASE , m_Audio, _WonWildAudio ) );
                    m_WinSum += _WildCost;
				}
			}
        }
			
		// Scatters are counted across the whole grid, whatever the pay lines are.
		List<Vector2> _ScatterCells = new List<Vector2>( );
		List<int> _ScatterIndexes = new List<int>( );
		List<CSymbolGryphonTreasures> _ScatterSymbols = new List<CSymbolGryphonTreasures>( ); ;
		int _ScatterCount = 0;

		for( int _ReelIndex = 0; _ReelIndex < ReelsCount; _ReelIndex++ )
        {
            for( int _SymbolIndex = 0; _SymbolIndex < SymbolsCount; _SymbolIndex++ )
            {
                CSymbolGryphonTreasures _Symbol = m_Symbols [ _ReelIndex, _SymbolIndex ];

                if( _Symbol.GetSymbolType() == ESymbolTypeGryphonTreasures.ST_SCATTER )
                {
                    _ScatterCells.Add( new Vector2( _ReelIndex, _SymbolIndex ) );
                    _ScatterSymbols.Add( _Symbol );
                    // These indexes are 0 to n - 1 in scan order, not grid positions.
                    _ScatterIndexes.Add( _ScatterCount++ );
                }
            }
        }
        
        // Pays when the scatter count reaches the first scatter's minimum size.
        if( ( _ScatterSymbols.Count > 0 ) && ( _ScatterSymbols [ 0 ].GetMinSize() <= _ScatterCount ) )
        {
            SetGreyscaleIconMode();

            CPayLine _ScatterLine = CreateScatterLine( _ScatterCells );
            // The scatter payout is multiplied by every active line: a cost of 5 at bet 1 with 10
            // lines gives 50, or 150 in a bonus.
            int _ScatterWinSum = _ScatterSymbols [ 0 ].GetCost( _ScatterCount ) * GetBet() * m_ActivePayLinesCount * _SumMultiplier;
            AudioClip _WonScatterAudio =  _ScatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;

            
            // Fewer than 3 scatters show the base effect right away. With 3 or more the line is
            // WT_SCATTER and Take and Risk are locked, because its effect ends by opening the
            // bonus.
            if( _ScatterCount < 3 )
            {
                m_WonLines.Add( new CWonLineGryphonTreasures( _ScatterWinSum, _ScatterLine, _ScatterIndexes, _ScatterSymbols, m_ScatterEffectTime, EWonType.WT_BASE, m_Audio, _WonScatterAudio ) );
                
                foreach( var _SymbolItem in _ScatterSymbols )
                {
                    _SymbolItem.ShowWonEffect( EWonType.WT_BASE );
                }
            }
            else
            {
                m_WonLines.Add( new CWonLineGryphonTreasures( _ScatterWinSum, _ScatterLine, _ScatterIndexes, _ScatterSymbols, m_ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, _WonScatterAudio ) );
            
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }

            m_WinSum += _ScatterWinSum;
		}

        // The total is shown and saved before the credit check can end the game.
        WinText.text = m_WinSum.ToString();
        SetTournamentsWin( m_WinSum );
        SavePlayerStates();

        // In the base game, CheckCredits has already shown game over when it returns false.
        if( ( !m_IsTournamentActive && !CheckCredits() ) )
        {
            return;
        }

        if( m_IsBonusGameActive )
        {
            m_BonusGame.SetWinText( m_WinSum );
        }

        // A spin with no win in a tournament may end the tournament here.
        if( m_WonLines.Count == 0 )
        {
            if( !CheckTournamentsGame() )
            {
                return;
            }
        }

        if( !m_IsAutoSpin )
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive( false );
        }

        // Any win shows Take and Risk in manual mode and starts the effect cycle with each line's
        // own show time.
        if( m_WonLines.Count > 0 )
        {
            if( !m_IsAutoSpin )
            {
                TakeButton.gameObject.SetActive( true );
                RiskButton.gameObject.SetActive( true );
            }

            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();
        }
        else
        {
            // With no win, a bonus moves to its next spin or its finish, and auto mode credits the
            // zero win and spins again after AutoSpinTimeout.
            if( m_IsBonusGameActive )
            {
                float _Timeout = CheckBonusGameIcon();

                StartCoroutine( DelayAction( _Timeout, () =>
                {
                    OnBonusEffectFinished();
                }
                ) );
            }
            else
            { 
                if( m_IsAutoSpin )
                {
                    TakeWin();

                    StartCoroutine( DelayAction( AutoSpinTimeout, () =>
                    {
                        StartSpin();
                    }
                    ) );
                }
            }
        }
    }

    private void SetGreyscaleIconMode()
    {
        // Acts only in greyscale mode and only before any win is recorded, so the grid is greyed
        // once per check.
        if( m_CheatEffectType != EEffectType.ET_Grayscale )
        {
            return;
        }

        if( m_WonLines.Count != 0 )
        {
            return;
        }

        CSymbolGryphonTreasures[ , ] _Symbols = m_Symbols;
        int _Width = _Symbols.GetLength(0);
        int _Height = _Symbols.GetLength(1);

        for( int x = 0; x < _Width; x++ )
        {
            for( int y = 0; y < _Height; y++ )
            {
                CSymbolGryphonTreasures _Symbol = _Symbols[x, y];

                if( _Symbol != null )
                {
                    _Symbol.SetGrayScaleMode();
                }
            }
        }
    }

    private void ShowAllWonEffects()
    {
        // Starts a cycle at the first won line and pauses the bonus background music while effects
        // play.
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0;
        m_WonLinesIndex = 0;

        if( m_IsBonusGameActive )
        {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
    }

    private void HideAllWonEffects()
    {
        // Called from StartSpin during Init's resumed bonus, before m_WonLines exists and before
        // any symbol has landed, hence the null checks below.
        if( m_Audio.isPlaying )
        {
            m_Audio.Stop();
        }

        foreach( CPayLine _PayLine in m_PayLines )
        {
            _PayLine.HideOutLines();
            _PayLine.SetLabelBaseColor();
        }

        CSymbolGryphonTreasures[ , ] _Symbols = m_Symbols;
        int _Width = _Symbols.GetLength(0);
        int _Height = _Symbols.GetLength(1);

        for( int x = 0; x < _Width; x++ )
        {
            for( int y = 0; y < _Height; y++ )
            {
                CSymbolGryphonTreasures _Symbol = _Symbols[x, y];
           
                if( _Symbol != null )
                {
                    _Symbol.SetBaseColor();
                    _Symbol.HideWonEffect();
                }
            }
        }

		if( m_WonLines != null )
		{
			foreach( CWonLineGryphonTreasures _WonLine in m_WonLines )
			{
				_WonLine.HideWonEffect( false );
			}
		}
    }

    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineGryphonTreasures _WonLine = m_WonLines[ m_WonLinesIndex ];
       
        // The first cycle uses each line's own show time; later cycles use the shorter
        // WonEffectShowSecondTime.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? _WonLine.GetShowTime() : WonEffectShowSecondTime;

        // A scatter line first clears every symbol's effect so that only the scatters are
        // highlighted.
        if( _WonLine.IsScatter() != false )
        {
            CSymbolGryphonTreasures[ , ] _Symbols = m_Symbols;
            int _Width = _Symbols.GetLength(0);
            int _Height = _Symbols.GetLength(1);

            for( int x = 0; x < _Width; x++ )
            {
                for( int y = 0; y < _Height; y++ )
                {
                    _Symbols[x, y].HideWonEffect();
                }
            }
        }

        _WonLine.ShowWonEffect( m_IsWonEffectShowFirstTime );
    }

    private void HideWonEffect()
    {
        m_WonEffectTime = 0;
        // The type of the line being left is read before the index advances; at the end of a cycle
        // this is the last line, where any scatter win sits.
        bool _IsScatter = m_WonLines[ m_WonLinesIndex ].IsScatter();

        m_WonLines[ m_WonLinesIndex ].HideWonEffect( false );
        m_WonLinesIndex++;

        if( m_WonLinesIndex < m_WonLines.Count )
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            
            // Later cycles run with the shorter show time, and the Take blinking starts only after
            // the first full cycle.
            bool _WasFirshShow = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;

            m_WonLinesIndex = 0;

            foreach( CPayLine _PayLine in m_PayLines )
            {
                _PayLine.HideOutLines();
                _PayLine.SetLabelBaseColor();
             }

            if( m_IsBonusGameActive )
            {
                m_BonusBackAudio.Play();
            }

            // A scatter line ends by starting a bonus: a new bonus gets BonusSpinCount spins, a
            // running one adds them (3 left plus 10 gives 13). ShowPanel receives the flag from
            // before it is set to true.
            if( _IsScatter )
            {  
                SetDarkColor();

                if( !m_IsBonusGameActive )
                {
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount += BonusSpinCount;
                }

                m_BonusGame.ShowPanel( m_IsBonusGameActive, false );

                if( m_IsTournamentActive && !m_IsBonusGameActive )
                {
                    m_TournamentGame.SetUIVisible( false, true );
                }

                m_IsBonusGameActive = true;
                SavePlayerStates();
			}
			else
			{
				// Otherwise a bonus moves on to its next spin or finish, auto mode credits the win
				// and spins again if the tournament allows, and manual mode replays the effects
				// until Take or Risk.
				if( m_IsBonusGameActive )
				{
					float _Timeout = CheckBonusGameIcon();

                    StartCoroutine( DelayAction( _Timeout, () =>
                    {
                        OnBonusEffectFinished();
                    }
					) );
				}
				else
				{
					if( m_IsAutoSpin )
					{
						TakeWin();

						if( CheckTournamentsGame() )
						{
							StartCoroutine( DelayAction( AutoSpinTimeout, () =>
							{
								StartSpin();
							}
							) );
						}
					}
					else
					{
                        ShowAllWonEffects();

                        if(_WasFirshShow)
                        {
                            PlayWaitingTakeWon();
                        }
					}
				}
			}
        }
    }

    /// <summary>
    /// Symbols darken only with ET_DarkColor; pay-line labels darken in every mode.
    /// </summary>
    private void SetDarkColor()
    {
        if( m_CheatEffectType == EEffectType.ET_DarkColor )
        {
            CSymbolGryphonTreasures[ , ] _Symbols = m_Symbols;
            int _Width = _Symbols.GetLength(0);
            int _Height = _Symbols.GetLength(1);

            for( int x = 0; x < _Width; x++ )
            {
                for( int y = 0; y < _Height; y++ )
                {
                    _Symbols[x, y].SetDarkColor();
                }
            }
        }

        foreach( CPayLine _PayLine in m_PayLines )
        {
            _PayLine.SetLabelDarkColor();
        }
    }

    private void FinishBonusGame()
    {
        // Shows the finished bonus panel, zeroes the spins and offers Take and Risk with auto
        // controls hidden.
        m_BonusGame.ShowPanel( m_IsBonusGameActive, true );
        m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive( true );
        RiskButton.gameObject.SetActive( true );

        AutoButton.gameObject.SetActive( false );
        StopAutoButton.gameObject.SetActive( false );
    }

    private IEnumerator DelayAction( float _DeltaTime, Action _Callback )
    {
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds( _DeltaTime );

        _Callback();
    }

    private float CheckBonusGameIcon()
    {
        // Saves state and returns a zero delay for its callers.
        SavePlayerStates();
        return 0;
    }

    private void OnBonusEffectFinished()
    {
        // Spins left continue the bonus; none finish it.
        if( m_BonusSpinCount <= 0 )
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
        // Enables Take and Risk and starts the repeating blink.
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    private void PlayWaitingEffect()
    {
        if( m_IsWaitingEnabled )
        {
            float _DeltaTime = 0;
            const int _Count = 4;

            // With the default 2 seconds, the four steps fall at 0, 0.5, 1.0 and 1.5 seconds; even
            // steps light Take and dim Risk, odd steps do the reverse.
            for( int _Index = 0; _Index < _Count; _Index++ )
            {
                _DeltaTime = PlayWaitingEffectTime / _Count * _Index;
                bool _IsTakeEnabled = _Index % 2 == 0;

                StartCoroutine( DelayAction( _DeltaTime, () =>
                    {
                        SetTakeRiskButtonSprite( _IsTakeEnabled, !_IsTakeEnabled );
                    }
                ) );
            }

            m_Audio.PlayOneShot( WaitingTakeWon );

            // Re-schedules itself every PlayWaitingEffectTime while waiting is enabled; only this
            // coroutine is kept for stopping.
            m_WaitingEffect = StartCoroutine( DelayAction( PlayWaitingEffectTime, () =>
                {
                    PlayWaitingEffect( );
                }
            ) );
        }
    }

    private void StopWaitingEfect()
    {
        // Sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite ignores
        // calls once waiting is off; that same check silences sprite steps already scheduled.
        SetTakeRiskButtonSprite( true, true );
        if( m_WaitingEffect != null ) StopCoroutine( m_WaitingEffect );
        m_IsWaitingEnabled = false;
    }

    private void SetTakeRiskButtonSprite( bool _IsTakeEnabled, bool _IsRiskEnabled )
    {
        if( m_IsWaitingEnabled )
        {
            TakeButton.image.sprite = ( _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite );
            RiskButton.image.sprite = ( _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite );
        }
    }

    public override void SavePlayerStates()
    {
        // Outside a tournament the bonus state goes to prefs and the credits, lines, bet and win
        // go to UserManager; in a tournament everything goes to the tournament game.
        if( !m_IsTournamentActive  )
        {
            ObscuredPrefs.SetBool( "IsBonusGameActive", m_IsBonusGameActive );
            ObscuredPrefs.SetInt( "BonusIconType", m_BonusIconType );
            ObscuredPrefs.SetInt( "BonusSpinCount", m_BonusSpinCount );
            ObscuredPrefs.Save();

            UserManager.Instance.SetLinesCount( m_ActivePayLinesCount );
            UserManager.Instance.SetBetIndex( m_BetLineIndex );
            UserManager.Instance.SetWinSum( m_WinSum );
            UserManager.Instance.SaveUserStates( m_Credits );
        }
        else
        {
            m_TournamentGame.SavePlayerStates( m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount );
        }
    }

    private void LoadPlayerStates()
    {
        // The tournament flag decides which store is read. The line count always starts at
        // UserManager's maximum, and missing keys fall back to defaults.
        m_IsTournamentActive = ObscuredPrefs.GetBool( "IsTournamentActive" );

        if( !m_IsTournamentActive )
        {
            m_Credits = ( ObscuredPrefs.HasKey( "Credits" ) ? ObscuredPrefs.GetInt( "Credits" ) : DefaultCredits );
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ( ObscuredPrefs.HasKey( "BetIndex" ) ? ObscuredPrefs.GetInt( "BetIndex" ) : DefaultBetIndex );
            m_WinSum = ( ObscuredPrefs.HasKey( "WinSum" ) ? ObscuredPrefs.GetInt( "WinSum" ) : 0 );
            m_IsBonusGameActive = ( ObscuredPrefs.HasKey( "IsBonusGameActive" ) && ObscuredPrefs.GetBool( "IsBonusGameActive" ) );
            m_BonusIconType = ( ObscuredPrefs.HasKey( "BonusIconType" ) ? ObscuredPrefs.GetInt( "BonusIconType" ) : -1 );
            m_BonusSpinCount = ( ObscuredPrefs.HasKey( "BonusSpinCount" ) ? ObscuredPrefs.GetInt( "BonusSpinCount" ) : 0 );
        }
        else
        {
            CCurrentTournamentData _Data = UserManager.Instance.GetCurrentTournament();

            // A tournament starts from default credits and bet index 0, with the bet and the win
            // and bonus state taken from the tournament data.
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = _Data.m_Bet;
            m_WinSum = _Data.m_WinSum;
            m_IsBonusGameActive = _Data.m_IsBonusGameActive;
            m_BonusIconType = _Data.m_BonusIconType;
            m_BonusSpinCount = _Data.m_BonusSpinCount;
            m_TournamentGame.LoadPlayerStates( _Data.m_ID, _Data.m_Score, _Data.m_SpinCount, _Data.m_TimeLeft ); ;
        }
    }

    private void TryShowVideoAds()
    {
        // An ad plays at most once per finished bonus, because the flag is cleared before showing
        // it.
        if( m_WasBonusGamePlaing )
        {
            m_WasBonusGamePlaing = false;

            if( m_AdsSystem != null )
            {
                m_AdsSystem.ShowVideo();
            }
        }
    }

    private bool IsButtonClickEnabled()
    {
        // A click inside the debounce window is rejected; an accepted click restarts the window,
        // so a check consumes it.
        if( m_ButtonDisabledTimeout < m_ButtonDisabledTime )
        { 
            return false;
        }

        m_ButtonDisabledTimeout = 0;
        return true;
    }

    private void SetTournamentsWin( int _Win )
    {
        if( m_IsTournamentActive )
        {
            m_TournamentGame.SetWin( _Win );
        }
    }

    private void AddTournamentsScore( int _Score )
    {
        if( m_IsTournamentActive )
        {
            m_TournamentGame.AddScore( _Score );
        }
    }

    private bool CheckTournamentsGame()
    {
        // A tournament outside a bonus that can no longer continue stops auto mode and ends the
        // game.
        if( ( m_IsTournamentActive == true ) && ( m_IsBonusGameActive == false ) && ( m_TournamentGame.CanContinueGame() ) == false )
        {
            m_IsAutoSpin = false;
            GameOver();

            return false;
        }

        return true;
    }

    public override void OnTournamentTimeFinushed()
    { 
        // The index is reset to zero whenever it reaches the end, so this holds only when the last
        // check found no won lines, all reels have stopped and no bonus is running.
        if( m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && m_IsBonusGameActive == false )
        {
            CheckTournamentsGame();
        }
    }
}
