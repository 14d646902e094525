/*
 * Runs one slot machine scene: it loads saved or tournament state, builds the pay lines and two
 * reel sets (base and bonus), and drives each spin cycle. StartSpin takes the stake, or counts
 * down a bonus or tournament spin, and starts every reel with a random offset. The reels report
 * each landed symbol back through OnSymbolFinished and OnSymbolStopped, and once every spinning
 * symbol has stopped, CheckPayLines scores line wins, wild runs and scatters into m_WinSum. Update
 * then steps through the win effects, and after the last one the code opens the bonus panel,
 * reveals bonus icons, auto-collects and spins again, or waits for Take or Risk. CheckCredits
 * shrinks the stake to what the player can afford, and state is saved to ObscuredPrefs and
 * UserManager, or to the tournament object while a tournament runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;


[RequireComponent(typeof(AudioSource))]
public class CSlotMachineBookOfStars : CSlotMachineBase
{
    //======================================================================
    // Custom fields
    public ECheckPayLinesType CheckType;
    /// <summary>
    /// Bet index used when no saved BetIndex exists; tournaments always start at index 0 instead.
    /// </summary>
    public int DefaultBetIndex;

    // Reels
    public CReelBookOfStars[] BaseReel;
    /// <summary>
    /// Bonus spins use this reel set and normal play uses BaseReel. SetCurrentReel points m_Reels
    /// at one set and hides the other set's symbols. InitReels reads ReelsCount entries from each
    /// array.
    /// </summary>
    public CReelBookOfStars[] BonusReel;

    // PayLines
    public CPayLine PayLineBase;
    /// <summary>
    /// Supplies the line count, colours, label X positions and cells of every pay line. Each cell
    /// is a (reel, row) pair that CheckPayLines uses directly as an m_Symbols index.
    /// </summary>
    public CPayLineConfig PayLinesConfig;

    // MenuInfo
    public CMenuInfo m_MenuInfo;

    // UI
    public Image BaseUIPanelImage;
    /// <summary>
    /// These texts and the controls below are hidden as a group by SetBaseGameControlsVisible when
    /// a tournament is active.
    /// </summary>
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

    /// <summary>
    /// During the waiting effect, PlayWaitingEffect alternates these enabled and disabled sprites
    /// on the Take and Risk buttons.
    /// </summary>
    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;

    // Spin params
    public float SpinSpeed = 0.5f;
    /// <summary>
    /// Base spin duration and speed handed to each reel's StartSpin.
    /// </summary>
    public float SpinTime = 2f;

    // Scatter params
    public float ScatterSpinSpeed = 0.7f;
    /// <summary>
    /// Extra time for the first reel that keeps spinning after two scatters have landed. Each reel
    /// after it gets half of this value more.
    /// </summary>
    public float ScatterSpinTime = 1.5f;

    /// <summary>
    /// Start overwrites these bounds from UserManager. They feed Random.Range(int, int), whose
    /// upper bound is exclusive, so -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// A percentage used only in bonus spins. A roll of Random.Range(0, 100) at or above it shifts
    /// the reel offset to avoid a scatter, so a value of 2 lets about 2 in 100 reels keep one.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// Start delay per reel in start order. Reels start at 0, 0.4 s, 0.8 s and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds after a manual spin starts before the stop button appears.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    // Bet data
    public int[] BetLineConfig;

    // BonusGame
    public CBonusGameBookOfStars m_BonusGame;

    // RiskGame
    public CRiskGameBookOfStars m_RiskGame;

    // Sounds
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
    /// Indexed by m_ScatterCount - 1 when a reel with a scatter stops, so the clip grows with the
    /// number of scatters seen.
    /// </summary>
    public List<AudioClip> Scatters;
    public List<AudioClip> IconsWonShort;
    /// <summary>
    /// Indexed by symbol type, like IconsWonShort, so both lists need an entry for every type that
    /// can win on a line.
    /// </summary>
    public List<AudioClip> IconsWonLong;
    public AudioClip IconsWonScatter;
    public AudioClip IconsWonBonus;
    public AudioClip IconsSetBonus;
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    public AudioClip WaitingTakeWon;

    public AudioClip ExtraBetActivation;
    public AudioClip ExtraBetDeactivation;

    [HideInInspector]
    public AudioSource m_ButtonsAudio;
    public GameObject BonusBackgroundGroup;

    [HideInInspector]
    public bool IsExtraBetActive = true;

    public CAdsSystem m_AdsSystem;

    public Image BottonPanel;
    public Sprite BottonPanelDefault;
    public Sprite BottonPanelExtraBet;

    public CTournamentGame m_TournamentGame;

    public int DefaultCredits = 1000;

    /// <summary>
    /// Free spins granted by a scatter win. Outside bonus play the count is set to this value, and
    /// during bonus play it is added on top.
    /// </summary>
    public int BonusSpinCount = 10;

    /// <summary>
    /// Delay added for each icon that CheckBonusGameIcon turns into the bonus icon, which staggers
    /// the conversions.
    /// </summary>
    public float BonusSetingIconTimeout = 0.25f;

    /// <summary>
    /// Gap between bonus line reveals, and the length of each reveal.
    /// </summary>
    public float BonusPlayEffectTimeout = 0.3f;

    public float AutoSpinTimeout = 0.5f;

    /// <summary>
    /// Subtracted from the ReelStop clip length to get the wait between the last stopped symbol and
    /// scoring.
    /// </summary>
    public float MinusDelayAfterSpin;

    /// <summary>
    /// Time allowed for the back sound before the scene changes.
    /// </summary>
    public float ExitTimeout = 1f;

    /// <summary>
    /// A won line covering at least this many cells uses the long effect, the long clip and
    /// ExtraWonEffectTime.
    /// </summary>
    private int ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Debounce window. IsButtonClickEnabled refuses clicks until this much time has passed since
    /// the last accepted one.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;

    /// <summary>
    /// Display time of each won line after the first full pass through all wins.
    /// </summary>
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    /// <summary>
    /// Display time of a scatter win on its first pass.
    /// </summary>
    private float ScatterEffectTime = 6f;

    /// <summary>
    /// True during the first pass through the win effects. It selects the long display times, and
    /// the waiting effect starts once that pass ends.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// Balance outside any win. Wins move into it only through TakeWin, or on load in Init.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;

    private ObscuredInt m_ActivePayLinesCount = 0;
    /// <summary>
    /// Unclaimed win. CheckCredits counts it as spendable, while UpdateBetLineControls looks only
    /// at m_Credits.
    /// </summary>
    private ObscuredInt m_WinSum = 0;

    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Symbol type whose icons are revealed during bonus play. The value is -1 or ST_INVALID when
    /// no bonus type is set.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    /// <summary>
    /// Bonus spins left. StartSpin decrements it before the reels start.
    /// </summary>
    private ObscuredInt m_BonusSpinCount = 0;
    private float PlayWaitingEffectTime = 2f;

    /// <summary>
    /// World-space size of one grid cell. CoordToPos and the label offsets use it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.42f, 1.28f);
    /// <summary>
    /// Number of label slots per cell height. The label step is CellSize.y divided by this value.
    /// </summary>
    public static int LabelOnSymbol = 5;

    public GameObject DebugPanel;
    /// <summary>
    /// Chooses between greyscale and darkening for non-winning icons. SetGreyscaleIconMode,
    /// SetDarkColor and CheckBonusGameIcon read it, and nothing in this class assigns it.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;





    // Reels
    private CReelBookOfStars[] m_Reels;
    /// <summary>
    /// m_Reels is the active set, and these two hold the base and bonus sets that InitReels built.
    /// </summary>
    private CReelBookOfStars[] m_Reels_Base;
    private CReelBookOfStars[] m_Reels_Bonus;

    // PayLines
    private CPayLine[] m_PayLines;

    // Symbols
    private CSymbolBookOfStars[,] m_Symbols;

    /// <summary>
    /// Sum of the symbol counts returned by every reel's StartSpin, minus one per OnSymbolStopped.
    /// At zero or below the machine is idle, and other checks treat it that way.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per-reel count of symbols that OnSymbolFinished accepted in the current spin. A reel has
    /// landed when its count reaches SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;

    /// <summary>
    /// Per-row counters of labels placed so far. The label offset methods turn them into
    /// alternating offsets.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    // Won lines
    private List<CWonLineBookOfStars> m_WonLines;
    /// <summary>
    /// Index into m_WonLines of the win currently on show.
    /// </summary>
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;

    /// <summary>
    /// Time since the last accepted click. It stops growing once it reaches ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    /// <summary>
    /// Elapsed time and the limit for the current win effect. Update compares them.
    /// </summary>
    private float m_WonEffectTime;
    private float m_EffectTimeout;

    /// <summary>
    /// Armed by a manual spin. Update shows the stop button once ShowStopSpinButtonTimeOut has
    /// passed.
    /// </summary>
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;

    private bool m_IsAutoSpin;

    /// <summary>
    /// Set when a bonus game finishes and cleared by the next TryShowVideoAds, which then shows a
    /// video ad.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;

    /// <summary>
    /// Scatters landed in the current spin, counted as symbols arrive for the stop sounds and the
    /// extended spin.
    /// </summary>
    private int m_ScatterCount;

    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Fixed bet per line in tournaments, loaded from the tournament data. It replaces
    /// BetLineConfig.
    /// </summary>
    private int m_TournamentBet = 10;

    /// <summary>
    /// Allows the scatter extension once per spin. StopSpin clears it.
    /// </summary>
    private bool m_CanContinueSpin;

    /// <summary>
    /// While true, the Take and Risk sprite animation keeps looping.
    /// </summary>
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingEffect;

    private AudioSource m_Audio;
    /// <summary>
    /// Bonus background music, paused while win effects show during bonus play.
    /// </summary>
    private AudioSource m_BonusBackAudio;


    //======================================================================
    // Unity events
    void Start()
    {
        // Ads are optional, so each use of m_AdsSystem is null-checked.
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }
        // Loading runs at 10 fps without vSync. Init raises this to vSync at 40 fps when it
        // finishes.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        // The cameras are found by object name, so renaming any of them makes these lines throw.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Server or user settings replace the inspector values before InitReels uses them for the
        // first reel offsets.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
        LoadPlayerStates();

        Init();
    }

    /// <summary>
    /// Builds lines, reels and symbol storage, hands this machine to the sub-games, resumes any
    /// saved bonus, settles a leftover win and refreshes the UI. LoadPlayerStates must run first
    /// because most steps read the loaded flags.
    /// </summary>
    void Init()
    {
        // Init field properties
        InitPayLines();
        // InitReels reads m_IsBonusGameActive to choose which reel set starts visible.
        InitReels();
        InitSymbols();
        
        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // In a tournament the base bet and credit controls are hidden.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes an interrupted bonus game. With spins left it goes straight into the next spin,
        // and with none left it drops back to the base reels.
        if (m_IsBonusGameActive)
        {
            if (m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();
                // StartSpin uses one of the remaining bonus spins.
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

        // A win left unclaimed in an earlier session is credited now, for example 900 credits and
        // a win of 50 become 950. During bonus play it stays pending.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();

        // This shows the stake without the extra bet factor, and UpdateBetLineControls on the next
        // lines rewrites it with the factor.
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = GetBet().ToString();
        UpdateBetLineControls();
        if (m_IsBonusGameActive == false)
        {
            // CheckCredits may lower the bet or the line count to fit the balance, or end the
            // game.
            CheckCredits();
        }
        // Win list, auto flag and scatter count are reset only after a resumed bonus spin may have
        // started above.
        m_WonLines = new List<CWonLineBookOfStars>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    void Update()
    {
        // Debounce clock for IsButtonClickEnabled. It stops counting once it is past the
        // threshold.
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

        // Moves to the next win effect each time the current one has shown for m_EffectTimeout.
        if (m_IsWonEffectEnabled == true)
        {
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout)
            {
                HideWonEffect();
            }
        }
    }

    //======================================================================
    // Base methods
    public void StartSpin()
    {
        // Clears the previous spin's counters and effects before anything is charged.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        
        // Each spin is paid one way: a free bonus spin, a tournament spin, or a stake taken from
        // credits.
        if (m_IsBonusGameActive)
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
            // Stake = bet per line × lines × 2 with extra bet. For example bet 5 on 10 lines costs
            // 100 with extra bet and 50 without.
            m_Credits -= GetBet() * m_ActivePayLinesCount* (IsExtraBetActive == false ? 1 : 2);
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;
        // Only manual spins get the delayed stop button.
        if (m_IsAutoSpin == false && m_IsBonusGameActive == false)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0f;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        for (int i = 0, imax = m_Reels.Length; i < imax; i++)
        {
            // i is the start order and l the reel, so the first reel checked for pay lines starts
            // first and stops first.
            int l = CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : imax - 1 - i;
            int randSpeed = Random.Range(RandMin, RandMax);
            // In bonus spins most reels get their offset shifted so that no scatter lands,
            // following ChanceGetScatterInBonusGame.
            if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                randSpeed = m_Reels[l].GetSpinOffsetWithoutScatter(randSpeed);
            }
           
            // Reels start ReelDelayTime apart, and each one returns the symbol count it will
            // report back through OnSymbolStopped.
            m_SpinedSymbolsCount += m_Reels[l].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, randSpeed);
            m_SpinedReels[i] = 0;
        }
        UpdateBetLineControls();
        // Saves right after the stake is taken, so a restart during the spin keeps the deduction
        // and the bonus spin count.
        SavePlayerStates();

        if (m_IsBonusGameActive == false)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops all reels early, hides the stop button and cancels any pending scatter extension for
    /// this spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach (CReelBookOfStars r in m_Reels)
        {
            r.StopSpin();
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

    // Get current used bet
    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    /// <summary>
    /// Tournaments ignore the index and always use m_TournamentBet.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (m_IsTournamentActive == false)
        {
            return BetLineConfig[BetIndex];
        }
        else
        {
            return m_TournamentBet;
        }
    }

    // Is bonus game active
    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    // Set icon type to unlock bonus
    public void SetBonusIconType(ESymbolTypeBookOfStars _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    // Get icon type to unlock bonus
    public ESymbolTypeBookOfStars GetBonusIconType()
    {
        // The type is stored as an int so that it can use the obscured int field.
        return (ESymbolTypeBookOfStars)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    //======================================================================
    // Init methods
    private void InitReels()
    {
        m_Reels_Base = new CReelBookOfStars[ReelsCount];
        m_Reels_Bonus = new CReelBookOfStars[ReelsCount];
        m_SpinedReels = new int[ReelsCount];
        
        for (int i = 0; i < ReelsCount; i++)
        {
            CReelBookOfStars Reel = BaseReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = Reel;
        }

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelBookOfStars Reel = BonusReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = Reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Makes m_Reels the chosen set and hides the symbols of the other set. Spins, stop sounds and
    /// the scatter extension use m_Reels.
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

    private void SetVisibleStatusReel(CReelBookOfStars[] ReelList, bool IsVisible)
    {
        foreach (CReelBookOfStars r in ReelList)
        {
            foreach (CSymbolBookOfStars s in r.m_Symbols)
            {
                s.gameObject.SetActive(IsVisible);
            }
        }
    }


    /// <summary>
    /// Resets the per-row label counters and creates one CPayLine object per configured line, in
    /// the order the config lists them. The lines are indexed 0 to count - 1, and the first
    /// m_ActivePayLinesCount of them are the active ones.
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

        int PayLineCount = PayLinesConfig.GetLinesCount();

        m_PayLines = new CPayLine[PayLineCount];
        for (int i = 0; i < PayLineCount; i++)
        {
            CPayLine PayLineObject = Instantiate<CPayLine>(PayLineBase);
            PayLineObject.Init(this, i, PayLineCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            PayLineObject.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = PayLineObject;
        }
    }

    /// <summary>
    /// A new line object is created for each scatter win, using the scatter colour and the
    /// scattered cells as its path.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine ScatterLine = Instantiate<CPayLine>(PayLineBase);
        ScatterLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        ScatterLine.GetComponent<Transform>().SetParent(transform);

        return ScatterLine;
    }

    private void InitSymbols()
    {
        // Filled by OnSymbolFinished as the reels land. It stays empty until the first spin
        // finishes, and the effect loops skip null entries.
        m_Symbols = new CSymbolBookOfStars[ReelsCount, SymbolsCount];
    }

    //======================================================================
    // SymbolsDelegate methods
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolBookOfStars _Symbol)
    {
        // Symbols outside the visible rows are ignored entirely.
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        // ST_WILD is the symbol counted as a scatter here and in CheckPayLines.
        if (_Symbol.GetSymbolType() == ESymbolTypeBookOfStars.ST_WILD)
        {
            m_ScatterCount++;
        }

        int ReelCount = m_Reels.Length;
        // Runs once per reel, when its last visible row arrives.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool IsScatter = false;
            for (int i = 0; i < SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeBookOfStars.ST_WILD)
                {
                    IsScatter = true;
                    break;
                }
            }
            
            bool IsRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
            // ReelsLeft is the number of reels after this one in stop order.
            int ReelsLeft = IsRightToLeft == true ? _ReelIndex : ReelCount - 1 - _ReelIndex;
            // The scatter clip plays only if this reel shows a scatter and three scatters are
            // still possible. For example, 2 scatters with 1 reel left gives 2 + 1 = 3 and plays
            // Scatters[1], while 1 scatter with 1 reel left plays ReelStop.
            AudioClip ReelStopClip = IsScatter == false || m_ScatterCount + ReelsLeft < 3 ? ReelStop : Scatters[m_ScatterCount - 1];
            m_Audio.PlayOneShot(ReelStopClip);

            // After a second scatter, every reel still to stop spins longer, once per spin.
            if (m_CanContinueSpin == true && m_ScatterCount >= 2 && ReelsLeft > 0)
            {
                // The bonus spin loop starts when the stop clip has finished.
                StartCoroutine(DelayAction(ReelStopClip.length, () => 
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));
                
                // Extension times grow by half a step per reel still spinning, in stop order. With
                // ScatterSpinTime 1.5 they are 1.5, 2.25, 3.0 s and so on.
                float deltaTime = ScatterSpinTime;
                for (int i = 1; i <= ReelsLeft; i++)
                {
                    // The reels are stepped in stop order, with ScatterSpinTime added on top of
                    // each reel's remaining time.
                    m_Reels[IsRightToLeft == true ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(deltaTime, ScatterSpinSpeed);
                    deltaTime += ScatterSpinTime / 2;
                }
                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Called once per symbol that comes to rest. When the count returned by the reels' StartSpin
    /// reaches zero, every reel is still and scoring is scheduled.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolBookOfStars _Symbol)
    {
        m_SpinedSymbolsCount--;
        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();

            // Scoring waits for the stop clip, shortened by MinusDelayAfterSpin.
            StartCoroutine(DelayAction(ReelStop.length - MinusDelayAfterSpin, () =>
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }


    //======================================================================
    // BonusGameDelegate methods
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool ActiveBonusGame = _IsBonusGameActive;
        // The flag is written and saved before any spin starts, so StartSpin sees the right mode.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;

        if(_IsBonusGameFinished == true)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeBookOfStars.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else
        {
            if (ActiveBonusGame == true)
            {
                // A retrigger during bonus play first reveals the current bonus icons, and the
                // next spin waits for the returned delay.
                float DelayActionTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(DelayActionTime, () => { StartSpin(); }));
            }
            else
            {
                StartSpin();
            }
        }
    }

    //======================================================================
    // RiskGameDelegate methods
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// A loss clears the win and leaves only the close button. A dead heat keeps the win unchanged,
    /// and any other result doubles it, for example 40 becomes 80.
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
                m_Audio.PlayOneShot(RiskWon);
            }
        }
        SavePlayerStates();
    }

    /// <summary>
    /// After the risk panel closes, the affordability and tournament checks run again.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    //======================================================================
    // SlotMachineBaseDelegate methods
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
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }
            // Records where FreeCredits should return to.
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

    // Pay lines
    public void IncActivePayLines()
    {
        if (m_ActivePayLinesCount == UserManager.Instance.MaxLines && IsExtraBetActive == false)
        {
            m_Audio.PlayOneShot(ExtraBetActivation);
            IsExtraBetActive = true;
            SetStatusExtraBetActive();

            UpdateBetLineControls();
            return;
        }

        SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }

    /// <summary>
    /// The minus button first turns extra bet off, and only later presses remove lines.
    /// </summary>
    public void DecActivePayLines()
    {
        if (IsExtraBetActive == true)
        {
            m_Audio.PlayOneShot(ExtraBetDeactivation);
            IsExtraBetActive = false;
            SetStatusExtraBetActive();

            UpdateBetLineControls();
            return;
        }

        SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }

    // Bet line
    public void IncBetLine()
    {
        SetBetLineIndex(m_BetLineIndex + 1);
    }

    public void DecBetLine()
    {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    // CheatButtons
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 3;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

        if (m_IsTournamentActive == true && m_IsBonusGameActive == false)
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

    // UI events
    public void OnInfoButtonClick()
    {
        if (IsButtonClickEnabled() == true)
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
    /// Only switches the mode. The next spin is started by the auto branches of CheckPayLines and
    /// HideWonEffect.
    /// </summary>
    public void OnAutoButtonClick()
    {
        if (IsButtonClickEnabled() == true)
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
    /// If win effects are still showing, Take, Risk and Spin come back so the win can be collected
    /// by hand.
    /// </summary>
    public void OnStopAutoButtonClick()
    {
        if (IsButtonClickEnabled() == true)
        {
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
    }

    /// <summary>
    /// Closes the risk game if it is open, stops the button animation, collects the win and may
    /// show a video ad after a bonus game.
    /// </summary>
    public void OnTakeButtonClick()
    {
        if (IsButtonClickEnabled() == true)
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
    /// Unlike most buttons, this one skips the debounce check.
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
    /// Resets Take and Risk to interactable but hidden, ready for the next win.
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

    //======================================================================
    // Other methods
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
    /// Returns false, after showing game over, when even one line at the lowest bet cannot be paid.
    /// Tournaments always pass because their stake is not taken from credits.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive == true)
        {
            return true;
        }
   
        bool IsFind = false;
        // The budget includes the unclaimed win. The bet index is lowered first, keeping the
        // current line count, and then the line count is lowered at the chosen bet. Extra bet
        // doubles each stake. Example with extra bet off:
        // budget 30, bets {1,2,5,10}, index 3, 10 lines: index drops to 1 (2 × 10 = 20). If no
        // index fits, the index drops to 0 and only lines shrink, for example budget 5 gives bet
        // 1 with 5 lines.
        int tmpCredits = m_Credits + m_WinSum;

        // Get bet index
        for (int BetIndex = m_BetLineIndex; BetIndex >= 0; BetIndex--)
        {
            // Index 0 always stops the search, so the line count below is computed at the lowest
            // bet.
            if (BetIndex == 0 || GetBetByIndex(BetIndex) * m_ActivePayLinesCount * (IsExtraBetActive == false ? 1 : 2) <= tmpCredits)
            {
                m_BetLineIndex = BetIndex;
                break;
            }
        }

        // Get lines count
        for (int ActiveLines = m_ActivePayLinesCount; ActiveLines >= 1; ActiveLines--)
        {
            if (GetBet() * ActiveLines * (IsExtraBetActive == false ? 1 : 2) <= tmpCredits)
            {
                m_ActivePayLinesCount = ActiveLines;
                IsFind = true;
                break;
            }
        }
        // Not even one line fits: extra bet goes off first, as DecActivePayLines does.
        if (IsFind == false && IsExtraBetActive == true)
        {
            IsExtraBetActive = false;
            SetStatusExtraBetActive();
            // The second pass runs with extra bet off, so the recursion goes at most one level
            // deep.
            return CheckCredits();
        }
        UpdateBetLineControls();
        if (IsFind == false)
        {
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables every control and shows the matching end menu. Tournaments also report the final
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
        if (m_IsTournamentActive == false)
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
    /// Accepts counts from 1 to the number of lines. IsButtonClickEnabled runs first, so an
    /// out-of-range press still uses up the debounce window.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() == true &&
           _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();
            // The old active lines are hidden before the new count is shown, so no line stays
            // visible after the count drops.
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
    /// Accepts any index inside BetLineConfig, clears the win effects and saves.
    /// </summary>
    private void SetBetLineIndex(int _Index)
    {
        if (IsButtonClickEnabled() == true &&
           _Index >= 0 && _Index < BetLineConfig.Length)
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
    /// Refreshes the bet texts and enables each plus or minus button only when the change is
    /// allowed and the machine is idle.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount * (IsExtraBetActive == false ? 1 : 2)).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();


        // Plus buttons require the bigger stake to fit m_Credits alone. For example, 95 credits
        // with bet 5 and 9 lines and extra bet off allows 10 lines, because 5 × 10 = 50.
        bool IsEnableIncLines = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) * (IsExtraBetActive == false ? 1 : 2) <= m_Credits;
        bool IsEnableIncBet = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount * (IsExtraBetActive == false ? 1 : 2) <= m_Credits;
        // All bet controls lock during auto play, bonus play, win effects, the risk game,
        // spinning, or while a win is unclaimed.
        bool IsEnableControl = m_IsAutoSpin == false && m_IsBonusGameActive == false && 
                               m_IsWonEffectEnabled == false && m_IsRiskGameActive == false &&
                               m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        // Max+extra
        if (m_ActivePayLinesCount == UserManager.Instance.MaxLines &&
            IsExtraBetActive == false)
        {
            // At MaxLines with extra bet off, plus stays available because it turns extra bet on.
            IsEnableIncLines = true;
        }

        IncLinesButton.interactable = IsEnableControl && IsEnableIncLines;
        IncBetLineButton.interactable = IsEnableControl && IsEnableIncBet;
        DecLinesButton.interactable = IsEnableControl && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = IsEnableControl && m_BetLineIndex > 0;

        // Lines past the active count are always hidden.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Shows or hides the base game's bet and credit UI, and hides every pay line when the UI is
    /// hidden.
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
    /// Updates the pay table only while the info menu is showing.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled == true)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    //======================================================================
    // SymbolsCommand methods
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call uses up one label slot for the row. Counter values 0, 1, 2, 3, 4 map to 0, -1, 1,
    /// -2, 2 steps, and with a step of 1.28 / 5 = 0.256 the labels spread out from the cell centre
    /// alternately below and above it.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float Step = CellSize.y / LabelOnSymbol;
        int Offset = m_LeftLabelPositionYOffsets[_SymbolIndex];

        m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        if (Offset % 2 != 0)
        {
            Offset = -Offset - 1;
        }

        return Offset / 2 * Step;
    }

    /// <summary>
    /// Same alternating slot sequence as the left side, with a separate counter per row.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float Step = CellSize.y / LabelOnSymbol;
        int Offset = m_RightLabelPositionYOffsets[_SymbolIndex];

        m_RightLabelPositionYOffsets[_SymbolIndex]++;
        if (Offset % 2 != 0)
        {
            Offset = Offset * -1 - 1;
        }

        return Offset / 2 * Step;
    }

    //======================================================================
    // WonEffect methods
    private void CheckPayLines()
    {
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            List<int> ReelIndices = new List<int>();
            List<CSymbolBookOfStars> Symbols = new List<CSymbolBookOfStars>();
            List<int> WildReelIndices = new List<int>();
            List<CSymbolBookOfStars> WildSymbols = new List<CSymbolBookOfStars>();
            Vector2[] PayLineCells = PayLinesConfig.GetLineCells(i);

            // Lines are read from either end of their cell list to match CheckType.
            int StartIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : PayLineCells.Length - 1;
            CSymbolBookOfStars CurSymbol = m_Symbols[(int)PayLineCells[StartIndex].x, (int)PayLineCells[StartIndex].y];
            ESymbolTypeBookOfStars FirstType = CurSymbol.GetSymbolType();
            // A leading wild leaves the type open, so the first non-wild cell decides which symbol
            // the run pays for.
            ESymbolTypeBookOfStars Type = FirstType == ESymbolTypeBookOfStars.ST_WILD ? ESymbolTypeBookOfStars.ST_INVALID : FirstType;
            ReelIndices.Add(StartIndex);
            Symbols.Add(CurSymbol);
            if (FirstType == ESymbolTypeBookOfStars.ST_WILD)
            {
                WildReelIndices.Add(StartIndex);
                WildSymbols.Add(CurSymbol);
            }

            for (int j = 1; j < PayLineCells.Length; j++)
            {
                int CurIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? j : StartIndex - j;
                CSymbolBookOfStars CurSymbol2 = m_Symbols[(int)PayLineCells[CurIndex].x, (int)PayLineCells[CurIndex].y];
                ESymbolTypeBookOfStars CurType = CurSymbol2.GetSymbolType();

                // The run stops at the first cell that is neither the run's type nor wild.
                if (Type != ESymbolTypeBookOfStars.ST_INVALID && Type != CurType && CurType != ESymbolTypeBookOfStars.ST_WILD)
                {
                    break;
                }

                // CurSymbol follows the last non-wild cell, and its cost table prices the run.
                if (CurType != ESymbolTypeBookOfStars.ST_WILD)
                {
                    Type = CurType;
                    CurSymbol = CurSymbol2;
                }

                ReelIndices.Add(CurIndex);
                Symbols.Add(CurSymbol2);

                // A cell joins the wild run only when it and every cell before it are wild. Any
                // other cell empties the list.
                if (WildReelIndices.Count == j && CurType == ESymbolTypeBookOfStars.ST_WILD)
                {
                    WildReelIndices.Add(CurIndex);
                    WildSymbols.Add(CurSymbol2);
                }
                else
                {
                    WildReelIndices.Clear();
                    WildSymbols.Clear();
                }

                FirstType = CurType;
            }

            int CurSize = ReelIndices.Count;
            int MinSize = CurSymbol.GetMinSize();
            int WildSize = WildReelIndices.Count;
            int ReelCount = GetReelsCount();

            // When the line opens with wilds, the threshold for a wild-only payout is the wild's
            // own minimum size.
            if (WildSize != 0)
            {
                ReelCount = WildSymbols[0].GetMinSize();
            }

            // For example, a symbol with minimum size 3 pays a run of 3 or more, and a run of 2
            // pays only if two leading wilds meet the wild's minimum.
            if (CurSize >= MinSize || WildSize >= ReelCount)
            {
                int Sum = CurSymbol.GetCost(CurSize) * GetBet();
                int WildSum = 0;
                if (WildSize != 0)
                {
                    // A wild run pays per line × the number of active lines, and the larger of the
                    // two payouts wins.
                    WildSum = WildSymbols[0].GetCost(WildSize) * GetBet() * m_ActivePayLinesCount;
                }

                if (Sum > WildSum)
                {
                    float WonEffectTime = this.WonEffectTime;
                    EWonType WonType = EWonType.WT_BASE;
                    AudioClip ac = IconsWonShort[(int)Type];

                    // Runs that reach ExtraWonEffectIconCount cells get the long effect and the
                    // long clip.
                    if (CurSize >= ExtraWonEffectIconCount)
                    {
                        WonEffectTime = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        ac = IconsWonLong[(int)Type];
                    }

                    SetGreyscaleIconMode();

                    foreach (CSymbolBookOfStars s in Symbols)
                    {
                        s.ShowWonEffect(WonType);
                    }

                    m_WonLines.Add(new CWonLineBookOfStars(Sum, m_PayLines[i], ReelIndices, Symbols, WonEffectTime, WonType, m_Audio, ac));
                    m_WinSum += Sum;
                }
                else
                {
                    SetGreyscaleIconMode();

                    foreach (CSymbolBookOfStars s in Symbols)
                    {
                        s.ShowWonEffect(EWonType.WT_BASE);
                    }

                    // When the wild run pays more, only the wild cells are credited, with the
                    // first short clip.
                    m_WonLines.Add(new CWonLineBookOfStars(WildSum, m_PayLines[i], WildReelIndices, WildSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
                    m_WinSum += WildSum;
                }
            }
        }

        // BonusCheck
        List<Vector2> SpecialPayLineCells = new List<Vector2>();
        // Any ST_WILD on the grid counts as a scatter, whether or not it lies on a pay line.
        List<int> SpecialReelIndices = new List<int>();
        List<CSymbolBookOfStars> SpecialSymbols = new List<CSymbolBookOfStars>();
        int ScatterCount = 0;

        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolBookOfStars CurSymbol = m_Symbols[i, j];
                if (CurSymbol.GetSymbolType() == ESymbolTypeBookOfStars.ST_WILD)
                {
                    SpecialPayLineCells.Add(new Vector2(i, j));
                    SpecialSymbols.Add(CurSymbol);
                    SpecialReelIndices.Add(ScatterCount++);
                }
            }
        }

        // The scatter threshold comes from the first scatter found. For example, a minimum of 3
        // with three scatters pays cost(3) × bet × lines, and on display it triggers bonus spins.
        if ((SpecialSymbols.Count > 0) && (SpecialSymbols[0].GetMinSize() <= ScatterCount))
        {
            SetGreyscaleIconMode();

            CPayLine ScatterLine = CreateScatterLine(SpecialPayLineCells);
            int Sum = SpecialSymbols[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount;

            m_WonLines.Add(new CWonLineBookOfStars(Sum, ScatterLine, SpecialReelIndices, SpecialSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
            m_WinSum += Sum;
            // A scatter win leads to the bonus panel, so Take and Risk stay locked.
            TakeButton.interactable = false;
            RiskButton.interactable = false;
        }

        // Show effects
        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // If credits cannot cover a new stake, CheckCredits has already shown game over.
        if (m_IsTournamentActive == false && CheckCredits() == false)
        {
            return;
        }

        if (m_IsBonusGameActive == true)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no wins and a tournament that cannot continue, GameOver has already been called.
        if (m_WonLines.Count == 0 && CheckTournamentsGame() == false)
        {
          return;
        }

        if (m_IsAutoSpin == false)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // If anything won, the win effects play and HideWonEffect decides what happens after them.
        // Otherwise a bonus spin reveals bonus icons and moves on, and auto play collects and
        // spins again.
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
        else if(m_IsBonusGameActive == true)
        {
            float DelayActionTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DelayActionTime, () => { OnBonusEffectFinished(); }));
        }
        else if (m_IsAutoSpin == true)
        {
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, () => StartSpin()));
        }
    }

    /// <summary>
    /// Greys the whole grid once per check, during bonus play before the first win is added,
    /// because later calls see a non-empty m_WonLines.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0 && IsBonusGameActive() == true)
        {
            CSymbolBookOfStars[,] allSymbols = m_Symbols;
            int rowLength = allSymbols.GetLength(0);
            int colLength = allSymbols.GetLength(1);
            for (int reel = 0; reel < rowLength; reel++)
            {
                for (int icon = 0; icon < colLength; icon++)
                {
                    CSymbolBookOfStars iconObj = allSymbols[reel, icon];
                    if (iconObj != null)
                    {
                        iconObj.SetGrayScaleMode();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the effect cycle at the first won line and pauses bonus music while it runs.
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
    /// Stops sounds and returns every line and symbol to normal. The null check covers rows that
    /// have not landed yet.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
            m_Audio.Stop();

        foreach (CPayLine line in m_PayLines)
        {
            line.HideOutLines();
            line.SetLabelBaseColor();
        }

        CSymbolBookOfStars[,] allSymbols = m_Symbols;
        int rowLength = allSymbols.GetLength(0);
        int colLength = allSymbols.GetLength(1);
        for (int reel = 0; reel < rowLength; reel++)
        {
            for (int icon = 0; icon < colLength; icon++)
            {
                CSymbolBookOfStars iconObj = allSymbols[reel, icon];
                if (iconObj != null)
                {
                    iconObj.SetBaseColor();                  
                    iconObj.HideWonEffect();
                }
            }
        }
    }

    /// <summary>
    /// Dims the grid, then shows the current won line. On the first pass the line's own duration is
    /// used, and later passes use WonEffectShowSecondTime.
    /// </summary>
    private void ShowWonEffect()
    {
        CSymbolBookOfStars[,] allSymbols;
        int rowLength;
        int colLength;

        SetDarkColor();

        CWonLineBookOfStars WonLine = m_WonLines[m_WonLinesIndex];

        m_EffectTimeout = m_IsWonEffectShowFirstTime == false ? WonEffectShowSecondTime : WonLine.GetShowTime();
        // A scatter win clears other symbols' effects first, since its cells span the whole grid.
        if (WonLine.IsScatter() == true)
        {
            allSymbols = m_Symbols;
            rowLength = allSymbols.GetLength(0);
            colLength = allSymbols.GetLength(1);
            for (int reel = 0; reel < rowLength; reel++)
            {
                for (int icon = 0; icon < colLength; icon++)
                {
                    allSymbols[reel, icon].HideWonEffect();
                }
            }
        }

        WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Called from Update when the current effect times out. It moves to the next won line, or
    /// after the last one decides what the machine does next.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;
        bool IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();

        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            bool IsFirsTimeEffect = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (CPayLine line in m_PayLines)
            {
                line.HideOutLines();
                line.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive == true)
            {
                m_BonusBackAudio.Play();
            }

            // CheckPayLines adds the scatter win last, so a scatter here means bonus spins were
            // won.
            if (IsScatter == true)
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

                // ShowPanel is called before the flag flips, so it can tell a first trigger from a
                // retrigger.
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
                if (m_IsTournamentActive == true && m_IsBonusGameActive == false)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }
                m_IsBonusGameActive = true;
                SavePlayerStates();
            }
            else if(m_IsBonusGameActive == true)
            {
                float DelayActionTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(DelayActionTime, () => { OnBonusEffectFinished(); }));
            }
            else if(m_IsAutoSpin == true)
            {
                TakeWin();
                if (CheckTournamentsGame() == true)
                {
                    StartCoroutine(DelayAction(AutoSpinTimeout, () => StartSpin()));
                }
               
            }
            else 
            {
                // With nothing else to do, the effects repeat. The waiting animation starts only
                // after the first full pass.
                ShowAllWonEffects();

                if (IsFirsTimeEffect == true)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    /// <summary>
    /// Symbols are darkened only when the greyscale mode is off. Line labels are always darkened.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale)
        {
            CSymbolBookOfStars[,] allSymbols = m_Symbols;
            int rowLength = allSymbols.GetLength(0);
            int colLength = allSymbols.GetLength(1);
            for (int reel = 0; reel < rowLength; reel++)
            {
                for (int icon = 0; icon < colLength; icon++)
                {
                    allSymbols[reel, icon].SetDarkColor();
                }
            }
        }

        foreach (CPayLine line in m_PayLines)
        {
            line.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the finish panel, clears the remaining spins and leaves Take and Risk as the only
    /// actions.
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
    /// Runs the callback after a delay in game time. It is a coroutine on this component, so Unity
    /// stops it if the object is deactivated or destroyed.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Reveals the bonus icon during bonus play. Matching reels turn fully into the bonus icon on a
    /// timed schedule, each active line pays once, and the return value is the total time the
    /// sequence needs, or 0 when nothing qualifies.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        HideAllWonEffects();

        CSymbolBookOfStars BonusSymbol = null;
        List<Vector2> SpecialPayLineCells = new List<Vector2>();
        List<int> SpecialReelIndices = new List<int>();
        List<CSymbolBookOfStars> SpecialSymbols = new List<CSymbolBookOfStars>();

        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolBookOfStars CurSymbol = m_Symbols[i, j];
                // Matches are the chosen bonus type, plus ring symbols while extra bet is active.
                // Their reels count towards Count, but rings cannot be the BonusSymbol.
                if (CurSymbol.GetSymbolType() == GetBonusIconType() || (IsExtraBetActive == true && CurSymbol.IsRingType == true))
                {
                    SpecialSymbols.Add(CurSymbol);
                    // The cells and reel indices hold one entry per reel that shows a match.
                    if (SpecialReelIndices.Contains(i) == false)
                    {
                        SpecialPayLineCells.Add(new Vector2(i, j));
                        SpecialReelIndices.Add(i);
                    }

                    if (CurSymbol.IsRingType == false)
                    {
                        BonusSymbol = CurSymbol;
                    }
                }
            }
        }

        // Ring symbols alone never trigger a reveal.
        if (BonusSymbol == null)
        {
            return 0f;
        }

        int Count = SpecialPayLineCells.Count;

        // Count is the number of reels showing a match. With a minimum size of 3, matches on reels
        // 0, 2 and 4 pay, and matches on two reels do not.
        if (Count == 0 || Count < BonusSymbol.GetMinSize())
        {
            return 0f;
        }

        CSymbolBookOfStars[,] allSymbols = m_Symbols;
                int rowLength = allSymbols.GetLength(0);
                int colLength = allSymbols.GetLength(1);
                for (int reel = 0; reel < rowLength; reel++)
                {
                    for (int icon = 0; icon < colLength; icon++)
                    {
                        allSymbols[reel, icon].HideWonEffect();
                    }
                }  

        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolBookOfStars s in SpecialSymbols)
            {
                s.SetDefaultMode(false);
            }
        }

        RuntimeAnimatorController runBonusAnimatorController = BonusSymbol.GetAnimatorController();
        float deltaTime = 0f;

        // Every non-matching icon turns grey at once, with a delay of 0.
        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolBookOfStars Icon = m_Symbols[i, j];
                if (Icon.GetSymbolType() != GetBonusIconType() && !(IsExtraBetActive == true && Icon.IsRingType == true))
                {
                    StartCoroutine(DelayAction(deltaTime, () =>
                    {
                        Icon.SetGrayScaleMode();
                    }));
                }
            }
        }

        // Each matching reel is converted cell by cell from the highest row index down. A reel
        // holding an active ring uses that ring's animator for its non-ring cells, and otherwise
        // the bonus icon's animator replaces every other cell.
        foreach (Vector2 item in SpecialPayLineCells)
        {
            RuntimeAnimatorController runBonusAnimatorController2 = runBonusAnimatorController;
            bool IsExistRingBonus = false;

            if (IsExtraBetActive == true)
            {
                // If a reel holds several rings, the ring at the lowest row index sets the
                // animator, because the loop counts down.
                for (int j = SymbolsCount - 1; j >= 0; j--)
                {
                    CSymbolBookOfStars Icon = m_Symbols[(int)item.x, j];
                    if (Icon.IsRingType == true)
                    {
                        IsExistRingBonus = true;
                        runBonusAnimatorController2 = Icon.GetAnimatorController();
                    }
                }
            }

            for (int j = SymbolsCount - 1; j >= 0; j--)
            {
                CSymbolBookOfStars Icon = m_Symbols[(int)item.x, j];
                if (Icon.GetSymbolType() != GetBonusIconType() && IsExistRingBonus == false)
                {
                    // Every conversion adds BonusSetingIconTimeout. For example, 3 reels × 2
                    // converted cells at 0.25 s each end at 1.5 s.
                    deltaTime += BonusSetingIconTimeout;

                    StartCoroutine(DelayAction(deltaTime, () =>
                    {
                        Icon.SetDefaultMode(false);
                    }));

                    StartCoroutine(DelayAction(deltaTime, () =>
                    {
                        Icon.SetBonusAnimatorController(runBonusAnimatorController2);
                    }));

                    StartCoroutine(DelayAction(deltaTime, () =>
                    {
                        m_Audio.PlayOneShot(IconsSetBonus);
                    }));
                }


                if (Icon.IsRingType == false && IsExistRingBonus == true)
                {
                    deltaTime += BonusSetingIconTimeout;

                    StartCoroutine(DelayAction(deltaTime, () =>
                    {
                        Icon.SetDefaultMode(false);
                    }));

                    StartCoroutine(DelayAction(deltaTime, () =>
                    {
                        Icon.SetBonusAnimatorController(runBonusAnimatorController2);
                    }));

                    StartCoroutine(DelayAction(deltaTime, () =>
                    {
                        m_Audio.PlayOneShot(IconsSetBonus);
                    }));
                }
            }
        }

        List<CWonLineBookOfStars> SpecialWonLines = new List<CWonLineBookOfStars>();
        // Each active line pays cost(Count) × bet once, so 10 lines at 20 each add 200 in total.
        int BonusIconSum = BonusSymbol.GetCost(Count) * GetBet();

        List<CSymbolBookOfStars> SpecialSymbols2 = new List<CSymbolBookOfStars>();
        // Each active line's cells on matching reels are gathered for its reveal.
        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {

            Vector2[] PayLineCells = PayLinesConfig.GetLineCells(i);
            List<CSymbolBookOfStars> concretSpecialSymbols = new List<CSymbolBookOfStars>();
            for (int j = 0; j < SpecialPayLineCells.Count; j++)
            {
                for (int k = 0; k < PayLineCells.Length; k++)
                {
                    if (SpecialPayLineCells[j].x == PayLineCells[k].x)
                    {
                        CSymbolBookOfStars MySymbol = m_Symbols[(int)PayLineCells[k].x, (int)PayLineCells[k].y];
                        concretSpecialSymbols.Add(MySymbol);
                        SpecialSymbols2.Add(MySymbol);
                    }
                }
            }

            SpecialWonLines.Add(new CWonLineBookOfStars(BonusIconSum, m_PayLines[i], SpecialReelIndices, concretSpecialSymbols, 0f, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
        }

        for (int i = 0; i < SpecialSymbols2.Count; i++)
        {
            CSymbolBookOfStars SpecialIcon = SpecialSymbols2[i];

            // Every line's cells start their bonus effect together, one step after the last
            // conversion.
            StartCoroutine(DelayAction(deltaTime + BonusPlayEffectTimeout, () =>
            {
                SpecialIcon.ShowWonEffect(EWonType.WT_BONUS);
            }));
        }

        // Lines are revealed one after another, BonusPlayEffectTimeout apart, and each one adds
        // its payout to the win when shown.
        for (int i = 0; i < SpecialWonLines.Count; i++)
        {
            CWonLineBookOfStars Line = SpecialWonLines[i];
            deltaTime += BonusPlayEffectTimeout;

            StartCoroutine(DelayAction(deltaTime, () =>
            {
                SetDarkColor();
            }));

            StartCoroutine(DelayAction(deltaTime, () =>
            {
                Line.ShowWonEffect(false);
                m_WinSum += BonusIconSum;
                WinText.text = m_WinSum.ToString();
                SetTournamentsWin(m_WinSum);
                m_BonusGame.SetWinText(m_WinSum);
            }));

            StartCoroutine(DelayAction(deltaTime + BonusPlayEffectTimeout, () =>
            {
                Line.HideWonEffect(false);
            }));
        }

        StartCoroutine(DelayAction(deltaTime + BonusPlayEffectTimeout, () =>
        {
            HideAllWonEffects();
        }));


        SavePlayerStates();
        // The caller waits this long before spinning again or finishing the bonus game.
        return deltaTime + BonusPlayEffectTimeout;
    }

    /// <summary>
    /// Runs after a bonus icon reveal. It ends bonus play when no spins are left and otherwise
    /// starts the next spin.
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

    // Buuton effects
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// One cycle has four steps over PlayWaitingEffectTime, at 0, 0.5, 1 and 1.5 s by default, and
    /// alternates which button shows the enabled sprite. Then the method schedules itself again.
    /// </summary>
    private void PlayWaitingEffect() 
    {
        if (m_IsWaitingEnabled == true)
        {
            int count = 4;
            float deltaTime = 0f;

            for (int i = 0; i < count; i++)
            {
                deltaTime = PlayWaitingEffectTime / count * i;
                bool IsTakeEnabled = i % 2 == 0;
                StartCoroutine(DelayAction(deltaTime, () =>
                {
                    SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
                }));
            }

            m_Audio.PlayOneShot(WaitingTakeWon);
            // Only the repeat is stored, so StopWaitingEfect ends the loop, while steps already
            // scheduled may still run and find the flag off.
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => PlayWaitingEffect()));
        }
    }

    private void StopWaitingEfect()
    {
        // Both enabled sprites are set before the flag is cleared, since SetTakeRiskButtonSprite
        // does nothing when the flag is off.
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    /// <summary>
    /// Sprites change only while the waiting effect is on, which lets late steps from a stopped
    /// loop do nothing.
    /// </summary>
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (m_IsWaitingEnabled == true)
        {
            TakeButton.image.sprite = _IsTakeEnabled == false ? TakeButtonDisabledSprite : TakeButtonEnabledSprite;
            RiskButton.image.sprite = _IsRiskEnabled == false ? RiskButtonDisabledSprite : RiskButtonEnabledSprite;
        }
    }

    /// <summary>
    /// Outside tournaments, the bonus state goes to ObscuredPrefs and the lines, bet, win and
    /// credits go through UserManager. In tournaments only the tournament object receives the
    /// state.
    /// </summary>
    public override void SavePlayerStates()
    {
        if (m_IsTournamentActive == false)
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

    /// <summary>
    /// Reads the tournament flag first and then loads either the saved session or the current
    /// tournament's data. Missing keys fall back to defaults.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("IsTournamentActive");

        if (m_IsTournamentActive == false)
        {
            m_Credits = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("Credits") == false ? DefaultCredits : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Credits");
            // The line count is always reset to MaxLines and is never read back from storage.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BetIndex") == false ? DefaultBetIndex : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BetIndex");
            m_WinSum = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("WinSum") == false ? 0 : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("WinSum");
            m_IsBonusGameActive = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("IsBonusGameActive") == true && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("IsBonusGameActive");
            m_BonusIconType = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BonusIconType") == false ? -1 : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BonusIconType");
            m_BonusSpinCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BonusSpinCount") == false ? 0 : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BonusSpinCount");
        }
        else
        {
            CCurrentTournamentData TournamentData = UserManager.Instance.GetCurrentTournament();
            // Tournament credits always start at DefaultCredits, because spins there do not take
            // from them.
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = TournamentData.m_Bet;
            m_WinSum = (int)TournamentData.m_WinSum;
            m_IsBonusGameActive = TournamentData.m_IsBonusGameActive;
            m_BonusIconType = TournamentData.m_BonusIconType;
            m_BonusSpinCount = TournamentData.m_BonusSpinCount;
            m_TournamentGame.LoadPlayerStates(TournamentData.m_ID, TournamentData.m_Score, TournamentData.m_SpinCount, TournamentData.m_TimeLeft);
        }

        // Extra bet is turned on after every load, whatever it was before.
        IsExtraBetActive = true;
        SetStatusExtraBetActive();
    }

    /// <summary>
    /// Shows one video ad after a finished bonus game, at the first Take or risk close that
    /// follows.
    /// </summary>
    private void TryShowVideoAds()
    {
        if (m_WasBonusGamePlaing == true)
        {
            m_WasBonusGamePlaing = false;
            if (m_AdsSystem != null)
            {
                m_AdsSystem.ShowVideo();
            }
        }
    }

    /// <summary>
    /// Checks and uses up the debounce window in one call, so a caller that passes resets the timer
    /// for every other button.
    /// </summary>
    private bool IsButtonClickEnabled() 
    {
        if (m_ButtonDisabledTimeout >= ButtonDisabledTime) 
        {
            m_ButtonDisabledTimeout = 0f;
            return true;
        }
        return false;
    }

    //======================================================================
    // Tournaments
    private void SetTournamentsWin(int _Win)
    {
        if (m_IsTournamentActive == true)
        {
            m_TournamentGame.SetWin(_Win);
        }
    }

    private void AddTournamentsScore(int _Score)
    {
        if (m_IsTournamentActive == true)
        {
            m_TournamentGame.AddScore(_Score);
        }
    }

    /// <summary>
    /// Ends the tournament game once it cannot continue, except during bonus play. It returns false
    /// after calling GameOver.
    /// </summary>
    private bool CheckTournamentsGame()
    {
        if (m_IsTournamentActive == true && m_IsBonusGameActive == false && m_TournamentGame.CanContinueGame() == false)
        {
            m_IsAutoSpin = false;
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Acts on the time limit only when the machine is idle, with no effects showing, no spin
    /// running and no bonus play.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && m_IsBonusGameActive == false)
        {
            CheckTournamentsGame();
        }
    }

    /// <summary>
    /// Swaps the bottom panel sprite and switches the ring state of every ring symbol in both reel
    /// sets to match the extra bet flag.
    /// </summary>
    public void SetStatusExtraBetActive()
    {
        if (IsExtraBetActive == true)
        {
            BottonPanel.sprite = BottonPanelExtraBet;
        }
        else 
        {
            BottonPanel.sprite = BottonPanelDefault;
        }

        foreach (CReelBookOfStars r in BaseReel)
        {
            foreach (CSymbolBookOfStars s in r.m_Symbols)
            {
                if (s.IsRingType == true)
                {
                    s.SetIsActiveRing(IsExtraBetActive);
                }
            }
        }

        foreach (CReelBookOfStars r in BonusReel)
        {
            foreach (CSymbolBookOfStars s in r.m_Symbols)
            {
                if (s.IsRingType == true)
                {
                    s.SetIsActiveRing(IsExtraBetActive);
                }
            }
        }
    }

}
