/*
 * Runs one slot machine screen. It takes a bet across a chosen number of pay lines, spins a row of
 * reels, scores the landed grid line by line and then by scatters, and lets the player take the
 * win or double it in a risk game. It also handles free-spin bonus rounds and a separate
 * tournament mode. Reels report back through OnSymbolFinished and OnSymbolStopped; when the last
 * symbol stops, CheckPayLines fills m_WonLines and m_WinSum, and the Update timer steps through
 * the won lines via ShowWonEffect and HideWonEffect. The end of that cycle decides what comes
 * next: a bonus panel, the next free or auto spin, or waiting for Take or Risk. Credits, bet,
 * lines, win and bonus state are saved after each change and reloaded in Start before Init builds
 * the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Needs an AudioSource on the same object. Start takes it as the main channel for reel, win and
/// risk sounds, separate from the bonus background channel and the button channel.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachinePharaohsGold : CSlotMachineBase
{
    /// <summary>
    /// Starting credits when no saved credits exist, and the fixed starting credits of every
    /// tournament session.
    /// </summary>
    public int DefaultCredits = 1000;
    /// <summary>
    /// Width and height of one grid cell in world units; CoordToPos and the label offsets scale by
    /// it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);
    /// <summary>
    /// Number of label slots one cell height is split into. Label offsets step by CellSize.y /
    /// LabelOnSymbol, which is 1.28 / 5 = 0.256 with the defaults.
    /// </summary>
    public static int LabelOnSymbol = 5;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Bounds of the random offset given to each reel per spin; Start overwrites both from
    /// UserManager. Random.Range with ints excludes the upper bound, so -5 and 5 give -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent chance, out of draws 0..99, that a bonus-game spin keeps a reel's random offset;
    /// otherwise the reel's scatter-free offset is used. Start also overwrites this value.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// Extra start delay per reel position, so the reels start one after another at 0, 0.4, 0.8 s
    /// and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    public float ShowStopSpinButtonTimeOut = 1.6f;
    /// <summary>
    /// Free spins granted when a scatter win starts the bonus game, and added again on a retrigger.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1.0f;
    public ECheckPayLinesType CheckType;
    public int DefaultBetIndex;
    /// <summary>
    /// BaseReel and BonusReel are two separate reel sets of ReelsCount each. Only the set chosen by
    /// SetCurrentReel is visible and spun.
    /// </summary>
    public CReelPharaohsGold[] BaseReel;
    public CReelPharaohsGold[] BonusReel;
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
    /// Bet per line for each bet index; m_BetLineIndex selects from it outside tournaments.
    /// </summary>
    public int[] BetLineConfig;
    public CBonusGamePharaohsGold m_BonusGame;
    public CRiskGamePharaohsGold m_RiskGame;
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
    /// Holds either m_Reels_Base or m_Reels_Bonus; spins, stops and landing checks work on
    /// whichever set it holds.
    /// </summary>
    private CReelPharaohsGold[] m_Reels;
    private CReelPharaohsGold[] m_Reels_Base;
    private CReelPharaohsGold[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Landed grid, indexed [reel, row] and filled by OnSymbolFinished as symbols land. Pay line
    /// and scatter checks read it after the last symbol stops.
    /// </summary>
    private CSymbolPharaohsGold[,] m_Symbols;
    /// <summary>
    /// Symbols still moving in the current spin. It is set to the sum of the reels' StartSpin
    /// results and decremented in OnSymbolStopped; at zero or below the spin is over.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Symbols landed so far on each reel this spin; a reel is complete when its count reaches
    /// SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters of labels placed so far on each side, used to fan labels out around the row
    /// centre.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    /// <summary>
    /// Lines won in the last spin, in the order they are shown. A scatter win, if any, is added
    /// last.
    /// </summary>
    private List<CWonLinePharaohsGold> m_WonLines;
    /// <summary>
    /// Index of the won line currently shown in the display cycle.
    /// </summary>
    private int m_WonLinesIndex;
    /// <summary>
    /// Obscured types from the anti-cheat library; the code reads and writes them as plain int or
    /// bool through implicit conversion.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    /// <summary>
    /// Unclaimed win of the last spin or bonus round. It moves into m_Credits only in TakeWin, or
    /// when Init resumes a session outside a bonus game.
    /// </summary>
    private ObscuredInt m_WinSum = 0;
    /// <summary>
    /// True on the first pass through the won lines, which shows each line for its own time; later
    /// passes use WonEffectShowSecondTime.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Time since the last accepted button click. Update counts it up to ButtonDisabledTime and
    /// IsButtonClickEnabled resets it to zero.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    /// <summary>
    /// Set when a manual spin starts, so Update shows the stop button after
    /// ShowStopSpinButtonTimeOut seconds.
    /// </summary>
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private float ButtonDisabledTime = 0.3f;
    private float WonEffectShowSecondTime = 1.0f;
    private bool m_IsAutoSpin;
    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Saved and loaded with the rest of the bonus state; -1 when no saved value exists.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;
    /// <summary>
    /// Set when a bonus game ends and cleared by the next paid spin; TryShowVideoAds uses it to
    /// show one video after a bonus game.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    private float WonEffectTime = 2.0f;
    private float ExtraWonEffectTime = 4.0f;
    private float ScatterEffectTime = 6.0f;
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;
    private int m_ScatterCount;
    /// <summary>
    /// Allows the remaining reels to be extended once per spin after two scatters land; StopSpin
    /// and the first extension clear it.
    /// </summary>
    private bool m_CanContinueSpin;
    /// <summary>
    /// While true, PlayWaitingEffect keeps rescheduling itself and SetTakeRiskButtonSprite may
    /// change the button sprites.
    /// </summary>
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingEffect;
    private float PlayWaitingEffectTime = 2.0f;
    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;
    /// <summary>
    /// Chooses how symbols are marked during the win display: ET_Grayscale acts in
    /// SetGreyscaleIconMode, ET_DarkColor in SetDarkColor. It starts as ET_Grayscale.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
    public CTournamentGame m_TournamentGame;
    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Per-line bet in tournaments, replaced from the tournament data in LoadPlayerStates;
    /// GetBetByIndex returns it for every index.
    /// </summary>
    private int m_TournamentBet = 10;

    /// <summary>
    /// The order of steps matters. The audio sources and spin tuning values must be set and
    /// LoadPlayerStates must have run, because Init reads the loaded credits, bet and bonus state
    /// to build the reels and resume a bonus game. The crypto key is set before loading so the
    /// obscured prefs are read with it.
    /// </summary>
    private void Start()
    {
        if(m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Keeps the screen awake and runs at 10 frames per second while loading; Init raises this
        // to 40 with vsync at its end.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // GameObject.Find looks these cameras up by name, so each must exist in the scene under
        // exactly that name. All four get the same aspect from DisplayAspect.
        Camera _MainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
        Camera _IconCamera = GameObject.Find("IconsCamera").GetComponent<Camera>();
        Camera _LineCamera = GameObject.Find("LinesCamera").GetComponent<Camera>();
        Camera _UICamera = GameObject.Find("UICamera").GetComponent<Camera>();

        _MainCamera.aspect = DisplayAspect;
        _IconCamera.aspect = DisplayAspect;
        _LineCamera.aspect = DisplayAspect;
        _UICamera.aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();

        Init();
    }

    /// <summary>
    /// Builds the pay lines, reels and symbol grid first, because the sub-games and the bonus
    /// resume below spin reels and show lines. A saved bonus game with spins left resumes with an
    /// immediate spin. One with no spins left is dropped and the base reels are shown.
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

        // Outside a bonus game, a win left from the last session is paid in. For example, saved
        // credits 900 and a saved win 40 give 940 credits and a shown win of 0.
        if(!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += (int)m_WinSum;
            AddTournamentsScore((int)m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();

        BetText.text = (GetBet()* m_ActivePayLinesCount).ToString();
        BetLineText.text = GetBet().ToString();
        UpdateBetLineControls();
        // Skipped during a bonus game, since free spins need no credits. Otherwise the bet and
        // line count are lowered to what the credits cover, or the game ends.
        if(!m_IsBonusGameActive)
        {
            CheckCredits();
        }
        m_WonLines = new List<CWonLinePharaohsGold>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    /// <summary>
    /// Advances three timers by frame time: the click debounce, the delayed display of the stop
    /// button, and the display time of the current won line. When that display time passes,
    /// HideWonEffect moves to the next line, so this method drives the won-line cycle.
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

    /// <summary>
    /// Entry point for every spin: manual, auto, free or tournament. It clears the previous win
    /// display and then charges the spin. A bonus spin uses one free spin, a tournament spin is
    /// handed to the tournament object, and a normal spin takes bet times active lines from
    /// credits; 5 per line on 9 lines costs 45. Each reel then starts, and the number of symbols it
    /// will move is added to m_SpinedSymbolsCount so OnSymbolStopped can tell when all have
    /// stopped.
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
            m_BonusGame.SetSpinCountText((int)m_BonusSpinCount);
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

        // The stop button appears only on manual base-game spins, after a delay counted in Update.
        if(!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int _ReelsCount = m_Reels.Length;

        for(int _ReelIndex = 0; _ReelIndex < _ReelsCount; _ReelIndex++)
        {
            // For right-to-left play the reels start from the last one, so the delay ReelDelayTime
            // * _ReelIndex follows play order. With five reels and 0.4 s, reel 4 starts at 0 s and
            // reel 0 at 1.6 s.
            int _CheckReelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelsCount - _ReelIndex - 1 : _ReelIndex;
            int _BaseOffset = Random.Range(RandMin, RandMax);

            if(m_IsBonusGameActive)
            {
                // Random.Range(0, 100) gives 0 to 99. With a chance of 2, only draws 0 and 1 keep
                // the random offset; every other draw takes the reel's GetSpinOffsetWithoutScatter
                // result.
                int _ScatterGetedChance = Random.Range(0, 100);

                if(_ScatterGetedChance >= ChanceGetScatterInBonusGame)
                {
                    _BaseOffset = m_Reels[_CheckReelIndex].GetSpinOffsetWithoutScatter(_BaseOffset);
                }
            }

            m_SpinedSymbolsCount += m_Reels[_CheckReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * _ReelIndex, _BaseOffset);
            // Reset for every index, so the landing counts in OnSymbolFinished start from zero on
            // each spin.
            m_SpinedReels[_ReelIndex] = 0;
        }

        UpdateBetLineControls();
        // Saved right after charging, so a restart finds the reduced credits or spin count.
        SavePlayerStates();

        if(!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }
    
    /// <summary>
    /// Stops the spin sound, hides the stop button and stops each reel. Clearing m_CanContinueSpin
    /// keeps the scatter extension in OnSymbolFinished from restarting reels the player just
    /// stopped.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach(CReelPharaohsGold _Reel in m_Reels)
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
    /// Outside tournaments the index selects from BetLineConfig and must be within its bounds. In a
    /// tournament the index is ignored and the fixed tournament bet is returned.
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


    public void SetBonusIconType(ESymbolTypePharaohsGold _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypePharaohsGold GetBonusIconType()
    {
        return (ESymbolTypePharaohsGold)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }


    #region Инициализация

    /// <summary>
    /// Initializes both reel sets with their index and parents them under this object. Each reel is
    /// turned by a random offset in [RandMin, RandMax) so it starts at a random position. The set
    /// that matches the loaded bonus state then becomes current.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelPharaohsGold[ReelsCount];
        m_Reels_Bonus = new CReelPharaohsGold[ReelsCount];

        m_SpinedReels = new int[ReelsCount];

        for(int _ReelIndex = 0; _ReelIndex < ReelsCount; _ReelIndex++)
        {
            CReelPharaohsGold _Reel = BaseReel[_ReelIndex];
            _Reel.Init(this, _ReelIndex);
            _Reel.GetComponent<Transform>().SetParent(transform);
            _Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[_ReelIndex] = _Reel;
        }

        for(int _ReelIndex = 0; _ReelIndex < ReelsCount; _ReelIndex++)
        {
            CReelPharaohsGold _Reel = BonusReel[_ReelIndex];
            _Reel.Init(this, _ReelIndex);
            _Reel.GetComponent<Transform>().SetParent(transform);
            _Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[_ReelIndex] = _Reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Only the set held in m_Reels is spun and checked. The other set's symbols are hidden so the
    /// two sets do not overlap on screen.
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

    private void SetVisibleStatusReel(CReelPharaohsGold[] ReelList, bool IsVisible)
    {
        foreach(var _Reel in ReelList)
        {
            foreach(var _Symbol in _Reel.m_Symbols)
            {
                _Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Clears the label counters for each row and creates one pay line per configured line by
    /// cloning PayLineBase with its index, the total count, its color and its cells. Line i here
    /// matches configuration line i, which CheckPayLines relies on when it reads
    /// PayLinesConfig.GetLineCells(i) and pays through m_PayLines[i].
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for(int _SymbolIndex = 0; _SymbolIndex < SymbolsCount; _SymbolIndex++)
        {
            m_LeftLabelPositionYOffsets[_SymbolIndex] = 0;
            m_RightLabelPositionYOffsets[_SymbolIndex] = 0;
        }

        int _PayLinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[_PayLinesCount];

        for(int _LineIndex = 0; _LineIndex < _PayLinesCount; _LineIndex++)
        {
            CPayLine _Line = Instantiate(PayLineBase);
            _Line.Init(this, _LineIndex, _PayLinesCount, PayLinesConfig.GetLineColor(_LineIndex), PayLinesConfig.GetLineCells(_LineIndex), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            _Line.GetComponent<Transform>().SetParent(transform);
            m_PayLines[_LineIndex] = _Line;
        }
    }

    /// <summary>
    /// Builds a pay-line object through the landed scatter cells in the scatter color; a new
    /// instance is made for each scatter win.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine _Line = Instantiate(PayLineBase);
        _Line.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        _Line.GetComponent<Transform>().SetParent(transform);
        return _Line;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolPharaohsGold[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Reels call this as each symbol lands; rows outside 0..SymbolsCount-1 are ignored. It records
    /// the symbol in the grid and counts scatters. When a reel has all its rows, a stop sound
    /// plays, replaced by a scatter sound while three scatters can still be reached. If two
    /// scatters have already landed, the remaining reels' spin is extended once.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolPharaohsGold _Symbol)
    {
        if(_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        if(_Symbol.GetSymbolType() == ESymbolTypePharaohsGold.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int _ReelsCount = m_Reels.Length;

        if(m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool _IsAnySymbolScatter = false;

            for(int i = 0; i < SymbolsCount; i++)
            {
                if(m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypePharaohsGold.ST_SCATTER)
                {
                    _IsAnySymbolScatter = true;
                    break;
                }
            }

            AudioClip _ReelAudioClip = ReelStop;
            // Reels still to land after this one, in play order. Left to right with five reels,
            // reel 1 leaves 5 - 1 - 1 = 3; right to left, reel 1 leaves 1.
            int _ReelsLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex : _ReelsCount - _ReelIndex - 1;

            // Example: the first scatter on reel 1 with 3 reels left gives 1 + 3 >= 3, so
            // Scatters[0] plays. The scatter count picks the clip, so Scatters needs an entry for
            // every count that can reach this line.
            if(_IsAnySymbolScatter && m_ScatterCount + _ReelsLeft >= 3)
            {
                _ReelAudioClip = Scatters[m_ScatterCount - 1];
            }

            m_Audio.PlayOneShot(_ReelAudioClip);

            // With two scatters landed, the next reel spins on for ScatterSpinTime and each
            // further reel for half of that more. With 1.5 s, three remaining reels get delays of
            // 1.5, 2.25 and 3.0 s. The bonus spin sound starts after the stop clip has ended.
            if(m_CanContinueSpin && m_ScatterCount >= 2 && _ReelsLeft > 0)
            {
                StartCoroutine(DelayAction(_ReelAudioClip.length, delegate()
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));
            
                float _Delay = ScatterSpinTime;

                for(int i = 1; i <= _ReelsLeft; i++)
                {
                    m_Reels[CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(_Delay, ScatterSpinSpeed);
                    _Delay += ScatterSpinTime / 2;
                }
            
                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Reels call this for each symbol that stops. When no moving symbols remain, the result is
    /// checked only after the stop clip's length, so the last reel's stop sound is heard before any
    /// win sound.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolPharaohsGold _Symbol)
    {
        m_SpinedSymbolsCount--;

        if(m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();

            StartCoroutine(DelayAction(ReelStop.length, delegate()
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }

    /// <summary>
    /// Called when the bonus panel closes. The bonus state becomes the opposite of
    /// _IsBonusGameFinished and is saved at once. A finished bonus game leaves its win waiting for
    /// Take or Risk and sets m_WasBonusGamePlaing for TryShowVideoAds. Otherwise the next spin
    /// starts after CheckBonusGameIcon's delay when _IsBonusGameActive is true, and immediately
    /// when it is false.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool _TmpBonusGameActive = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;

        if(_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypePharaohsGold.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if(_TmpBonusGameActive)
        {
            float _Delay = CheckBonusGameIcon();

            StartCoroutine(DelayAction(_Delay, delegate()
            {
                StartSpin();
            }));
        }
        else
        {
            StartSpin();
        }
    }

    /// <summary>
    /// Locks Take and Risk while a risk card is being resolved; OnRiskGameFinished unlocks them
    /// according to the result.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// A loss sets the win to zero and leaves only the close button. A win doubles it, so 40
    /// becomes 80. A dead heat keeps the amount but enables Take again. Each changed win is saved
    /// at once, so a restart finds the new amount.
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
            SetTournamentsWin((int)m_WinSum);
            SavePlayerStates();

            m_Audio.PlayOneShot(RiskLost);
        }
        else
        {
            TakeButton.interactable = true;
            PlayWaitingTakeWon();

            if(_Result != ERiskResult.RR_DeadHeat) {
                m_WinSum = m_WinSum * 2;
                WinText.text = m_WinSum.ToString();
                SetTournamentsWin((int)m_WinSum);
                SavePlayerStates();

                m_Audio.PlayOneShot(RiskWon);
            }
        }
    }

    /// <summary>
    /// Credits and the tournament are checked again once the risk panel hides, since a lost risk
    /// can leave too little to place a bet.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Plays the close sound and waits ExitTimeout so it can be heard before the scene changes. The
    /// ad system is shut down before the next scene loads; the two exit methods below follow the
    /// same pattern.
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, delegate()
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
        StartCoroutine(DelayAction(ExitTimeout, delegate()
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
        StartCoroutine(DelayAction(ExitTimeout, delegate() {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// Line and bet steps go through the setters, which check bounds and the click debounce, so a
    /// step out of range is ignored.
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
    /// Starts a bonus game with five free spins directly. The panel receives the current bonus
    /// state before the flag is set, the same order a scatter trigger uses in HideWonEffect. In a
    /// tournament the tournament UI is hidden only when entering from the base game.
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

    /// <summary>
    /// Shows or hides the debug panel.
    /// </summary>
    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    /// <summary>
    /// Stops the won-line display before opening the info menu, then refreshes its pay table with
    /// the current bet and line count.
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
    /// Only switches auto mode on and hides the manual spin controls. It takes effect when the
    /// current result is handled, because CheckPayLines and HideWonEffect check m_IsAutoSpin to
    /// start the next spin.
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
    /// If won lines are still being shown, the player gets Take, Risk and Spin for the current win;
    /// otherwise only the auto button comes back.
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
    /// An open risk game is closed first. Then the waiting effect stops, the win moves to credits,
    /// and a video may follow if a bonus game just ended.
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
    /// Stops the won-line display and the waiting effect and opens the risk panel. Risk stays
    /// disabled until a card result comes back.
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
    /// Closes the risk panel and hides Take and Risk, but leaves them interactable for the next
    /// win. OnTakeButtonClick also runs this when a risk game is open.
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

    #region Методы

    /// <summary>
    /// Adds the pending win to credits. Only a positive win plays the take sound, scores in a
    /// tournament and saves. Credits and the tournament are checked either way, which may end the
    /// game.
    /// </summary>
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_Credits += (int)m_WinSum;

        // Win, score and save are updated only when something was won.
        if(m_WinSum > 0)
        {
            m_Audio.PlayOneShot(TakeWon);
            CreditsText.text = m_Credits.ToString();
            AddTournamentsScore((int)m_WinSum);
            m_WinSum = 0;
            WinText.text = m_WinSum.ToString();
            SetTournamentsWin((int)m_WinSum);
            SavePlayerStates();
        }

        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Outside tournaments, fits the bet to credits plus the pending win. The bet index steps down
    /// until bet times lines fits, stopping at 0 whatever the cost; then the line count steps down
    /// until it fits. With bets {1, 2, 5}, index 2, 20 lines and 50 to spend: 5*20 = 100 is too
    /// much and 2*20 = 40 fits, giving index 1 with 20 lines. With 5 to spend: index 0 and 5 lines.
    /// With 0, no line count fits, GameOver runs and false is returned.
    /// </summary>
    private bool CheckCredits()
    {
        if(m_IsTournamentActive)
        {
            return true;
        }

        bool _IsEnoughMoney = false;
        int _TmpMoney = (int)m_Credits + (int)m_WinSum;

        for(int _BetIndex = m_BetLineIndex; _BetIndex >= 0; _BetIndex--)
        {
            if(_BetIndex == 0 || GetBetByIndex(_BetIndex)* m_ActivePayLinesCount <= _TmpMoney)
            {
                m_BetLineIndex = _BetIndex;
                break;
            }
        }

        for(int _LinesCount = m_ActivePayLinesCount; _LinesCount >= 1; _LinesCount--)
        {
            if(GetBet() * _LinesCount <= _TmpMoney)
            {
                m_ActivePayLinesCount = _LinesCount;
                _IsEnoughMoney = true;
                break;
            }
        }

        UpdateBetLineControls();

        if(!_IsEnoughMoney)
        {
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables every game control. It then shows the game over menu, or in a tournament ends the
    /// tournament and shows its final score.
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

    private void SetActivePayLinesCount(int _Count)
    {
        if(IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

            for(int _LineIndex = 0; _LineIndex < m_ActivePayLinesCount; _LineIndex++)
            {
                m_PayLines[_LineIndex].HideLine();
            }

            m_ActivePayLinesCount = _Count;

            for(int _LineIndex = 0; _LineIndex < m_ActivePayLinesCount; _LineIndex++)
            {
                m_PayLines[_LineIndex].ShowLine(m_MenuInfo.isActiveAndEnabled);
            }

            UpdateBetLineControls();
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(Lines);
            SavePlayerStates();
        }
    }

    /// <summary>
    /// Accepts indexes inside BetLineConfig, after the debounce. Credits are not checked here;
    /// UpdateBetLineControls disables the increase button when the next bet is too costly.
    /// </summary>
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
    /// Refreshes the bet texts and enables the four step buttons. They work only when the game is
    /// idle: no auto spin, bonus game, won-line display, risk game, moving reel or pending win. An
    /// increase must also be affordable from credits alone; with bet 2 on 9 lines and 20 credits,
    /// 10 lines cost 20 and are allowed.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool _IsIncButtonsAvialable = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
        bool _IsIncBetLineButtonsAvaliable = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1)* m_ActivePayLinesCount <= m_Credits;
        bool _IsButtonsActive = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
        IncLinesButton.interactable = _IsButtonsActive && _IsIncButtonsAvialable;
        IncBetLineButton.interactable = _IsButtonsActive && _IsIncBetLineButtonsAvaliable;
        DecLinesButton.interactable = _IsButtonsActive && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = _IsButtonsActive && m_BetLineIndex > 0;

        // Lines beyond the active count are hidden, which also covers lines left visible after
        // CheckCredits lowered the count.
        for(int LineIndex = (int)m_ActivePayLinesCount; LineIndex < m_PayLines.Length; LineIndex++)
        {
            m_PayLines[LineIndex].HideLine();
        }
    }

    /// <summary>
    /// Init calls this with the inverse of the tournament flag, so tournaments hide the base bet,
    /// line, credit and win controls along with every pay line.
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
            for(int _LineIndex = 0; _LineIndex < m_PayLines.Length; _LineIndex++)
            {
                m_PayLines[_LineIndex].HideLine();
            }
        }
    }

    /// <summary>
    /// Refreshes only while the info menu is shown.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if(m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Maps a grid coordinate to a local position centred on the grid. With five reels and integer
    /// counts, ReelsCount / 2 is 2, so reel 0 sits at (0 - 2) * 1.4 = -2.8 and reel 2 at 0.
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2(
          (_Coord.x - ReelsCount / 2) * CellSize.x,
          (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call for a row takes the next slot in steps of CellSize.y / LabelOnSymbol, in the order
    /// 0, -1, +1, -2, +2, so labels of several lines on one row spread around its centre. Trace:
    /// iteration 1 is odd and becomes -2, and -2 / 2 = -1; iteration 2 gives 2 / 2 = +1. The row's
    /// counter advances on every call and is reset only in InitPayLines.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float _Offset = CellSize.y / LabelOnSymbol;
        int _Iteration = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex] = _Iteration + 1;

        if(_Iteration % 2 != 0)
        {
            _Iteration = -_Iteration - 1;
        }

        return (_Iteration / 2) * _Offset;
    }

    /// <summary>
    /// Uses the same stepping as the left side but its own per-row counters, so left and right
    /// labels spread independently.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float _Offset = CellSize.y / LabelOnSymbol;
        int _Iteration = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex] = _Iteration + 1;

        if(_Iteration % 2 != 0)
        {
            _Iteration = _Iteration * -1 - 1;
        }

        return (_Iteration / 2) * _Offset;
    }

    /// <summary>
    /// Scores the landed grid after the last symbol stops. Each active line is walked in play order
    /// and its pay is added to m_WonLines and m_WinSum; scatters anywhere on the grid are scored
    /// after that, and bonus spins pay three times. The result is then saved and the credits
    /// checked again. With wins the won-line display starts; without any, a bonus or auto sequence
    /// continues.
    /// </summary>
    private void CheckPayLines()
    {
        int _BonusFactor = !IsBonusGameActive() ? 1 : 3;
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for(int _ActiveLinesIndex = 0; _ActiveLinesIndex < m_ActivePayLinesCount; _ActiveLinesIndex++)
        {
            List<CSymbolPharaohsGold> _WonSymbols = new List<CSymbolPharaohsGold>();
            List<int> _WonSymbolIndexs = new List<int>();
            List<CSymbolPharaohsGold> _WildCardsWonSymbols = new List<CSymbolPharaohsGold>();
            List<int> _WildCardsWonSymbolIndexs = new List<int>();
            Vector2[] _LineCells = PayLinesConfig.GetLineCells(_ActiveLinesIndex);
            int _LineCellsLength = _LineCells.Length;

            int _StartIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _LineCellsLength - 1 : 0;
            bool _IsWilcdCardsRulesUsed = false;
            // The walk starts at the line's first cell in play order. A leading wild leaves the
            // active type unset, so the first non-wild symbol fixes it later.
            CSymbolPharaohsGold _FirstSymbol = m_Symbols[(int)_LineCells[_StartIndex].x, (int)_LineCells[_StartIndex].y];
            ESymbolTypePharaohsGold _FirstSymbolTitleIndex = _FirstSymbol.GetSymbolType();
            ESymbolTypePharaohsGold _ActiveIconTypeIndex = (_FirstSymbolTitleIndex == ESymbolTypePharaohsGold.ST_WILD) ? ESymbolTypePharaohsGold.ST_INVALID : _FirstSymbolTitleIndex;
            _WonSymbols.Add(_FirstSymbol);
            _WonSymbolIndexs.Add(_StartIndex);

            if(_FirstSymbolTitleIndex == ESymbolTypePharaohsGold.ST_WILD)
            {
                _WildCardsWonSymbols.Add(_FirstSymbol);
                _WildCardsWonSymbolIndexs.Add(_StartIndex);
                _IsWilcdCardsRulesUsed = true;
            }

            for(int _LineIndex = 1; _LineIndex < _LineCellsLength; _LineIndex++)
            {
                int _CheckIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _StartIndex - _LineIndex : _LineIndex;
                CSymbolPharaohsGold _NextSymbol = m_Symbols[(int)_LineCells[_CheckIndex].x, (int)_LineCells[_CheckIndex].y];
                ESymbolTypePharaohsGold _NextSymbolTitleIndex = _NextSymbol.GetSymbolType();

                // The run ends at a scatter, after a scatter start, or at a symbol that differs
                // from the fixed type and is not wild. Trace for W W A A B left to right: the
                // wilds keep the type unset, the first A fixes it, the second A matches and B
                // stops the run. That gives four symbols paid as A at the doubled wild rate.
                if(_NextSymbolTitleIndex == ESymbolTypePharaohsGold.ST_SCATTER || _ActiveIconTypeIndex == ESymbolTypePharaohsGold.ST_SCATTER ||
                    _ActiveIconTypeIndex != ESymbolTypePharaohsGold.ST_INVALID && _ActiveIconTypeIndex != _NextSymbolTitleIndex && _NextSymbolTitleIndex != ESymbolTypePharaohsGold.ST_WILD)
                {
                    break;
                }

                if(_NextSymbolTitleIndex != ESymbolTypePharaohsGold.ST_WILD)
                {
                    _ActiveIconTypeIndex = _NextSymbolTitleIndex;
                    // _FirstSymbol becomes the latest non-wild symbol, whose type sets the minimum
                    // count and the cost below; for an all-wild run it stays the wild.
                    _FirstSymbol = _NextSymbol;
                }
                else
                {
                    _IsWilcdCardsRulesUsed = true;
                }

                _WonSymbols.Add(_NextSymbol);
                _WonSymbolIndexs.Add(_CheckIndex);

                // The wild run grows only while every cell so far is wild, so it holds the wilds
                // consecutive from the start. The first non-wild empties it for good.
                if(_WildCardsWonSymbols.Count == _LineIndex && _NextSymbolTitleIndex == ESymbolTypePharaohsGold.ST_WILD)
                {
                    _WildCardsWonSymbols.Add(_NextSymbol);
                    _WildCardsWonSymbolIndexs.Add(_CheckIndex);
                }
                else
                {
                    _WildCardsWonSymbols.Clear();
                    _WildCardsWonSymbolIndexs.Clear();
                }

                _FirstSymbolTitleIndex = _NextSymbolTitleIndex;
            }

            int _WonSymbolsCount = _WonSymbols.Count;
            int _MinGetIconSize = _FirstSymbol.GetMinSize();
            int _WildCardsWonSymbolsCount = _WildCardsWonSymbols.Count;
            int _ReelsCount = GetReelsCount();

            if(_WildCardsWonSymbolsCount != 0)
            {
                // With a leading wild run, the wild's own minimum count becomes its threshold.
                // With no such run the threshold stays the reel count, which an empty run never
                // reaches.
                _ReelsCount = _WildCardsWonSymbols[0].GetMinSize();
            }

            if(_WonSymbolsCount >= _MinGetIconSize || _WildCardsWonSymbolsCount >= _ReelsCount)
            {
                // A run that used any wild pays double, and a bonus spin pays triple: a cost of 10
                // at bet 2 becomes 10 * 2 * 2 * 3 = 120.
                int _BonusRateFactor = !_IsWilcdCardsRulesUsed ? 1 : 2;
                int _Cost = _FirstSymbol.GetCost(_WonSymbolsCount) * GetBet() * _BonusRateFactor * _BonusFactor;
                int _WilcdCardsCost = 0;

                if(_WildCardsWonSymbolsCount != 0)
                {
                    _WilcdCardsCost = _WildCardsWonSymbols[0].GetCost(_WildCardsWonSymbolsCount) * GetBet() * _BonusFactor;
                }

                // The line pays either the full run or the leading wild run, whichever is worth
                // more; on a tie the wild run is paid.
                if(_Cost > _WilcdCardsCost)
                {
                    float _EffectTime = WonEffectTime;
                    EWonType _WonType = EWonType.WT_BASE;
                    AudioClip _WonAudioClip = IconsWonShort[(int)_FirstSymbol.GetSymbolType()];

                    // Sound and effect length follow the run length. Up to ShortWonEffectIconCount
                    // symbols get the short clip, counts between that and ExtraWonEffectIconCount
                    // get the middle clip, and from ExtraWonEffectIconCount on the long clip with
                    // the longer effect. With 2 and 5, 3 or 4 symbols are middle and 5 is long.
                    // Clips are picked by the symbol type's int value.
                    if(_WonSymbolsCount > ShortWonEffectIconCount && _WonSymbolsCount < ExtraWonEffectIconCount)
                    {
                        _EffectTime = WonEffectTime;
                        _WonType = EWonType.WT_BASE;
                        _WonAudioClip = IconsWonMiddle[(int)_FirstSymbol.GetSymbolType()];
                    }
                    else if(_WonSymbolsCount >= ExtraWonEffectIconCount)
                    {
                        _EffectTime = ExtraWonEffectTime;
                        _WonType = EWonType.WT_EXTRA;
                        _WonAudioClip = IconsWonLong[(int)_FirstSymbol.GetSymbolType()];
                    }

                    SetGreyscaleIconMode();

                    foreach(CSymbolPharaohsGold _Symbol in _WonSymbols)
                    {
                        _Symbol.ShowWonEffect(_WonType);
                    }

                    m_WonLines.Add(new CWonLinePharaohsGold(_Cost, m_PayLines[_ActiveLinesIndex], _WonSymbolIndexs, _WonSymbols, _EffectTime, _WonType, m_Audio, _WonAudioClip));
                    m_WinSum += _Cost;
                }
                else
                {
                    SetGreyscaleIconMode();
                    // Wild-run sounds come from index 11 of each clip list, graded by run length
                    // the same way. All won symbols of the line flash, but only the wild cells are
                    // recorded for the line.
                    AudioClip _WonAudioClip = IconsWonShort[11];

                    if(_WildCardsWonSymbolsCount > ShortWonEffectIconCount && _WildCardsWonSymbolsCount < ExtraWonEffectIconCount)
                    {
                        _WonAudioClip = IconsWonMiddle[11];
                    }
                    else if(_WildCardsWonSymbolsCount >= ExtraWonEffectIconCount)
                    {
                        _WonAudioClip = IconsWonLong[11];
                    }

                    foreach(CSymbolPharaohsGold _Symbol in _WonSymbols)
                    {
                        _Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }

                    m_WonLines.Add(new CWonLinePharaohsGold(_WilcdCardsCost, m_PayLines[_ActiveLinesIndex], _WildCardsWonSymbolIndexs, _WildCardsWonSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, _WonAudioClip));
                    m_WinSum += _WilcdCardsCost;
                }
            }
        }
        // Scatters pay anywhere. Every grid cell is scanned in reel, then row order, and
        // _ScatterIndex ends equal to the number found.
        List<Vector2> _ScatterIndexCoords = new List<Vector2>();
        List<int> _ScatterIndexs = new List<int>();
        List<CSymbolPharaohsGold> _ScatterSymbols = new List<CSymbolPharaohsGold>();
        int _ScatterIndex = 0;

        for(int i = 0; i < ReelsCount; i++)
        {
            for(int j = 0; j < SymbolsCount; j++)
            {
                CSymbolPharaohsGold _Symbol = m_Symbols[i, j];

                if(_Symbol.GetSymbolType() == ESymbolTypePharaohsGold.ST_SCATTER)
                {
                    _ScatterIndexCoords.Add(new Vector2(i, j));
                    _ScatterSymbols.Add(_Symbol);
                    _ScatterIndexs.Add(_ScatterIndex++);
                }
            }
        }

        // Scatter pay scales with the total bet, bet times active lines: at 9 lines of 2, a cost
        // of 5 pays 5 * 2 * 9 = 90, tripled in a bonus spin. Three or more scatters make a
        // WT_SCATTER line and lock Take and Risk, because the bonus panel opens once the line has
        // been shown.
        if(_ScatterSymbols.Count > 0 && _ScatterSymbols[0].GetMinSize() <= _ScatterIndex)
        {
            SetGreyscaleIconMode();

            CPayLine _ScatterLine = CreateScatterLine(_ScatterIndexCoords);
            int _Cost = _ScatterSymbols[0].GetCost(_ScatterIndex) * GetBet() * m_ActivePayLinesCount * _BonusFactor;
            AudioClip _IconsWonCatterLoop = _ScatterIndex < 3 ? IconsWonScatter : IconsWonScatterLong;

            if(_ScatterIndex >= 3)
            {
                m_WonLines.Add(new CWonLinePharaohsGold(_Cost, _ScatterLine, _ScatterIndexs, _ScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, _IconsWonCatterLoop));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLinePharaohsGold(_Cost, _ScatterLine, _ScatterIndexs, _ScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, _IconsWonCatterLoop));

                foreach(CSymbolPharaohsGold _Symbol in _ScatterSymbols)
                {
                    _Symbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }

            m_WinSum += _Cost;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin((int)m_WinSum);
        SavePlayerStates();

        // When credits plus this win can no longer cover a bet, the game is over and nothing
        // further is shown.
        if(!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if(m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no win, a tournament that cannot continue ends the game here.
        if(m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        if(!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        if(m_WonLines.Count > 0)
        {
            if(!m_IsAutoSpin)
            {
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);
            }

            // The first pass shows each line for its full time; HideWonEffect then repeats shorter
            // passes until the player acts.
            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();
        }
        else
        {
            // Without wins, a bonus game moves to its next free spin or to its end, and auto play
            // takes the zero win and spins again after AutoSpinTimeout.
            if(m_IsBonusGameActive)
            {
                float _Delay = CheckBonusGameIcon();

                StartCoroutine(DelayAction(_Delay, delegate()
                {
                    OnBonusEffectFinished();
                }));
            }
            else if(m_IsAutoSpin)
            {
                TakeWin();

                StartCoroutine(DelayAction(AutoSpinTimeout, delegate()
                {
                    StartSpin();
                }));
            }
        }
    }

    /// <summary>
    /// Greys all landed symbols once per result. It acts only in ET_Grayscale mode and only while
    /// m_WonLines is still empty, and each caller runs it just before adding a won line. Empty grid
    /// cells are skipped.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if(m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
        {
            return;
        }

        CSymbolPharaohsGold[,] _AllSymbols = m_Symbols;
        int _ReelsLen = _AllSymbols.GetLength(0);
        int _SymbolsLen = _AllSymbols.GetLength(1);

        for(int _ReelIndex = 0; _ReelIndex < _ReelsLen; _ReelIndex++)
        {
            for(int _SymbolIndex = 0; _SymbolIndex < _SymbolsLen; _SymbolIndex++)
            {
                CSymbolPharaohsGold _Symbol = _AllSymbols[_ReelIndex, _SymbolIndex];

                if(_Symbol != null)
                {
                    _Symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts a pass through m_WonLines from the first line. The bonus background music pauses
    /// while wins are shown and resumes at the end of the pass in HideWonEffect. Callers must have
    /// at least one won line, since ShowWonEffect reads m_WonLines[0].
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
    /// Stops the main audio channel and resets every pay line, grid symbol and won line to its
    /// plain state. It runs before each spin and whenever a control interrupts the win display. The
    /// null checks allow calls before the grid cells or m_WonLines are filled.
    /// </summary>
    private void HideAllWonEffects()
    {
        if(m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach(CPayLine _Line in m_PayLines)
        {
            _Line.HideOutLines();
            _Line.SetLabelBaseColor();
        }

        CSymbolPharaohsGold[,] _AllSymbols = m_Symbols;
        int _ReelsLen = _AllSymbols.GetLength(0);
        int _SymbolsLen = _AllSymbols.GetLength(1);

        for(int _ReelIndex = 0; _ReelIndex < _ReelsLen; _ReelIndex++)
        {
            for(int _SymbolIndex = 0; _SymbolIndex < _SymbolsLen; _SymbolIndex++)
            {
                CSymbolPharaohsGold _Symbol = _AllSymbols[_ReelIndex, _SymbolIndex];

                if(_Symbol != null)
                {
                    _Symbol.SetBaseColor();
                    _Symbol.HideWonEffect();
                }
            }
        }

        if(m_WonLines != null)
        {
            foreach(CWonLinePharaohsGold _WonLine in m_WonLines)
            {
                _WonLine.HideWonEffect(false);
            }
        }
    }

    /// <summary>
    /// Shows the current won line, for its own time on the first pass and for
    /// WonEffectShowSecondTime after that. For a scatter line, every symbol effect is cleared first
    /// so only that line's effect remains.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLinePharaohsGold _WonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = !m_IsWonEffectShowFirstTime ? WonEffectShowSecondTime : _WonLine.GetShowTime();

        if(_WonLine.IsScatter())
        {
            CSymbolPharaohsGold[,] _AllSymbols = m_Symbols;
            int _ReelsLen = _AllSymbols.GetLength(0);
            int _SymbolsLen = _AllSymbols.GetLength(1);

            for(int _ReelIndex = 0; _ReelIndex < _ReelsLen; _ReelIndex++)
            {
                for(int _SymbolIndex = 0; _SymbolIndex < _SymbolsLen; _SymbolIndex++)
                {
                    _AllSymbols[_ReelIndex, _SymbolIndex].HideWonEffect();
                }
            }
        }

        _WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Update calls this when the current line's time is up; it moves to the next line and, after
    /// the last one, decides what follows. A scatter line at the end grants or adds free spins and
    /// opens the bonus panel. A bonus spin otherwise continues, and auto play takes the win and
    /// spins again if the tournament allows. In manual play the pass repeats, and after the first
    /// pass only, Take and Risk start flashing.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0;
        bool _IsWonLineScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        if(m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            bool IsFirstWonLoopEnabled = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;

            foreach(CPayLine _Line in m_PayLines)
            {
                _Line.HideOutLines();
                _Line.SetLabelBaseColor();
            }

            if(m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            if(_IsWonLineScatter)
            {
                SetDarkColor();

                if(!m_IsBonusGameActive)
                {
                    // A fresh trigger sets 10 spins with the default; a retrigger adds 10 to the
                    // spins left, so 3 remaining become 13.
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount += BonusSpinCount;
                }

                // The panel receives the state from before this trigger; the flag is set only
                // after it.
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
                float _Delay = CheckBonusGameIcon();

                StartCoroutine(DelayAction(_Delay, delegate()
                {
                    OnBonusEffectFinished();
                }));
            }
            else if(m_IsAutoSpin)
            {
                TakeWin();

                if(CheckTournamentsGame())
                {
                    StartCoroutine(DelayAction(AutoSpinTimeout, delegate()
                    {
                        StartSpin();
                    }));
                }
            }
            else
            {
                ShowAllWonEffects();

                if(IsFirstWonLoopEnabled)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    /// <summary>
    /// Runs at the start of every won-line display and when a scatter pass ends.
    /// </summary>
    private void SetDarkColor()
    {
        // Symbols are darkened only when ET_DarkColor mode is set. Labels are always darkened.
        if(m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            CSymbolPharaohsGold[,] _AllSymbols = m_Symbols;
            int _ReelsLen = _AllSymbols.GetLength(0);
            int _SymbolsLen = _AllSymbols.GetLength(1);

            for(int _ReelIndex = 0; _ReelIndex < _ReelsLen; _ReelIndex++)
            {
                for(int _SymbolIndex = 0; _SymbolIndex < _SymbolsLen; _SymbolIndex++)
                {
                    _AllSymbols[_ReelIndex, _SymbolIndex].SetDarkColor();
                }
            }
        }

        foreach(CPayLine _Line in m_PayLines)
        {
            _Line.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the bonus panel's finished state, sets the spin count to zero and brings back Take and
    /// Risk for the collected win. The auto controls are hidden so the win waits for the player.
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
    /// Runs the callback after the given seconds of scaled game time, as a coroutine on this
    /// component. The coroutine ends without calling back if the object is deactivated or destroyed
    /// first.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves the state and returns a delay of zero, so the callers' delayed steps run after a
    /// zero-second wait.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();

        return 0;
    }

    /// <summary>
    /// Ends the bonus game when no free spins are left; otherwise starts the next spin.
    /// </summary>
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

    /// <summary>
    /// Enables Take and Risk and starts the flashing loop that prompts the player to choose.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Every PlayWaitingEffectTime seconds, schedules four sprite swaps; with the default 2 s they
    /// fall at 0, 0.5, 1.0 and 1.5 s. Even steps light Take and odd steps light Risk. The
    /// rescheduling coroutine is kept in m_WaitingEffect so StopWaitingEfect can stop the loop.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if(m_IsWaitingEnabled)
        {
            float _SubTimeout = 0;
            int _Iterations = 4;

            for(int i = 0; i < _Iterations; i++)
            {
                _SubTimeout = PlayWaitingEffectTime / _Iterations * i;
                // Declared inside the loop, so each delayed callback captures its own value and
                // not the loop's last one.
                bool _IsTakeEnabled = i % 2 == 0;

                StartCoroutine(DelayAction(_SubTimeout, delegate()
                {
                    SetTakeRiskButtonSprite(_IsTakeEnabled, !_IsTakeEnabled);
                }));
            }

            m_Audio.PlayOneShot(WaitingTakeWon);

            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, delegate()
            {
                PlayWaitingEffect();
            }));
        }
    }

    /// <summary>
    /// Restores both enabled sprites before clearing the flag, since SetTakeRiskButtonSprite does
    /// nothing once m_IsWaitingEnabled is false. Swaps already scheduled then also do nothing.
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
            TakeButton.image.sprite = !_IsTakeEnabled ? TakeButtonDisabledSprite : TakeButtonEnabledSprite;
            RiskButton.image.sprite = !_IsRiskEnabled ? RiskButtonDisabledSprite : RiskButtonEnabledSprite;
        }
    }

    /// <summary>
    /// Outside tournaments, the bonus state goes to obscured prefs, and lines, bet index, win and
    /// credits go to the user manager. In a tournament only the win and the bonus state are saved,
    /// through the tournament object.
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
    /// The tournament flag is read first and chooses the source. Normal play reads saved values,
    /// with defaults for missing keys, and always starts at UserManager.Instance.MaxLines lines. A
    /// tournament starts with DefaultCredits, bet index 0 and its own per-line bet, and restores
    /// its win, bonus state and progress from the current tournament data.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if(!m_IsTournamentActive)
        {
            m_Credits = !ObscuredPrefs.HasKey("Credits") ? DefaultCredits : ObscuredPrefs.GetInt("Credits");
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = !ObscuredPrefs.HasKey("BetIndex") ? DefaultBetIndex : ObscuredPrefs.GetInt("BetIndex");
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType") ? -1 : ObscuredPrefs.GetInt("BonusIconType");
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData _TournamentData = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = _TournamentData.m_Bet;
            m_WinSum = (int)_TournamentData.m_WinSum;
            m_IsBonusGameActive = _TournamentData.m_IsBonusGameActive;
            m_BonusIconType = (int)_TournamentData.m_BonusIconType;
            m_BonusSpinCount = (int)_TournamentData.m_BonusSpinCount;
            m_TournamentGame.LoadPlayerStates(_TournamentData.m_ID, _TournamentData.m_Score, _TournamentData.m_SpinCount, _TournamentData.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows at most one video after a finished bonus game, clearing the flag before showing it.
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

    /// <summary>
    /// Debounces clicks. Within ButtonDisabledTime, 0.3 s, of the last accepted click it returns
    /// false; otherwise it accepts and restarts the timer, so each call that returns true counts as
    /// a click.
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
    /// Returns true outside tournaments and during a bonus game. Otherwise, when the tournament
    /// object reports that play cannot continue, auto play stops, the game ends and false is
    /// returned.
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
    /// Ends the tournament on time-out only when nothing is pending: no won lines to show, all
    /// symbols stopped and no bonus game. In any other case the later checks in TakeWin or
    /// CheckPayLines handle it.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if(m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }

    #endregion
}
