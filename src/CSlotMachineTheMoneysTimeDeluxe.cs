/*
 * Runs one slot machine scene: it loads saved state, builds the pay lines and two reel sets (base
 * and bonus), spins the reels, scores the result and lets the player take or risk the win. Reels
 * report back through OnSymbolFinished and OnSymbolStopped, which fill the m_Symbols grid and
 * count down m_SpinedSymbolsCount; when that count reaches zero, CheckPayLines scores the grid
 * into m_WonLines and m_WinSum. Update then steps through m_WonLines on a timer, and HideWonEffect
 * decides what comes next: another auto spin, a bonus round, the next bonus spin or a wait for
 * Take/Risk. In tournament mode the bet comes from the tournament data, credits are not charged,
 * and saves go to the tournament object instead of ObscuredPrefs.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineTheMoneysTimeDeluxe : CSlotMachineBase
{
    /// <summary>
    /// Starting credits, used when no "Credits" key is saved and always when a tournament is
    /// loaded.
    /// </summary>
    public int DefaultCredits = 1000;
    /// <summary>
    /// Static, so it is shared by every instance; CoordToPos and both label offset methods scale by
    /// it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.29f);
    /// <summary>
    /// Number of label slots stacked in one cell height; with the defaults each slot is 1.29 / 5 =
    /// 0.258 units tall.
    /// </summary>
    public static int LabelOnSymbol = 5;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Start overwrites RandMin and RandMax from UserManager. They feed the integer Random.Range,
    /// whose upper bound is exclusive, so the defaults give offsets -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent chance that a bonus spin leaves scatters possible. StartSpin rolls 0 to 99 per reel
    /// and removes scatters when the roll is at least this value, so with 2 that happens on 98 of
    /// 100 rolls.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// Reel i starts i times this late: 0, 0.4, 0.8 seconds and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    public float ShowStopSpinButtonTimeOut = 1.6f;
    /// <summary>
    /// Free spins awarded per scatter trigger; a trigger inside a bonus round adds them to the
    /// spins still left.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1f;
    /// <summary>
    /// Direction in which reels stop and pay lines are read; any value other than CPT_LeftToRight
    /// reverses both.
    /// </summary>
    public ECheckPayLinesType CheckType;
    public int DefaultBetIndex;
    public CReelTheMoneysTimeDeluxe[] BaseReel;
    public CReelTheMoneysTimeDeluxe[] BonusReel;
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
    /// Bet per line for each bet step, indexed by m_BetLineIndex; GetBetByIndex ignores it in
    /// tournaments.
    /// </summary>
    public int[] BetLineConfig;

    public CBonusGameTheMoneysTimeDeluxe m_BonusGame;
    public CRiskGameTheMoneysTimeDeluxe m_RiskGame;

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
    /// Indexed by the running scatter count minus one, so the third scatter plays Scatters[2].
    /// </summary>
    public List<AudioClip> Scatters;
    /// <summary>
    /// These three lists are indexed by the int value of the paying symbol's type and chosen by run
    /// length in CheckPayLines.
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
    /// Points to either m_Reels_Base or m_Reels_Bonus; SetCurrentReel switches it, and StartSpin
    /// and StopSpin drive only the set it points to.
    /// </summary>
    private CReelTheMoneysTimeDeluxe[] m_Reels;
    private CReelTheMoneysTimeDeluxe[] m_Reels_Base;
    private CReelTheMoneysTimeDeluxe[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Visible symbols indexed [reel, row]; OnSymbolFinished fills it while reels land and
    /// CheckPayLines reads it after all have stopped.
    /// </summary>
    private CSymbolTheMoneysTimeDeluxe[,] m_Symbols;
    /// <summary>
    /// Sum of the symbol counts returned by each reel's StartSpin; OnSymbolStopped counts it down,
    /// and zero or less means every reel is idle.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Landed visible symbols per reel; a reel is treated as finished once its entry equals
    /// SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters of labels already placed, advanced by the label offset methods so each new
    /// label takes the next slot.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    private List<CWonLineTheMoneysTimeDeluxe> m_WonLines;
    private int m_WonLinesIndex;
    /// <summary>
    /// True for the first pass through m_WonLines, which uses each line's own show time; later
    /// passes use WonEffectShowSecondTime.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Runs longer than 2 symbols get the middle sound, and runs of 5 or more get the long sound
    /// and extra effect.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;
    /// <summary>
    /// Debounce window: IsButtonClickEnabled rejects clicks until m_ButtonDisabledTimeout has grown
    /// past this value.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    private float m_ButtonDisabledTimeout;
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;

    /// <summary>
    /// CodeStage ObscuredInt values keep money and bet state obscured in memory while acting as
    /// ints in arithmetic.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;
    private bool m_IsAutoSpin;

    private ObscuredBool m_IsBonusGameActive = false;
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;
    /// <summary>
    /// Set when a bonus round finishes and cleared when a paid spin starts; TryShowVideoAds reads
    /// and clears it.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    private int m_ScatterCount;
    /// <summary>
    /// Allows the scatter extension of the remaining reels at most once per spin; StopSpin also
    /// clears it.
    /// </summary>
    private bool m_CanContinueSpin;
    private bool m_IsWaitingEnabled;
    /// <summary>
    /// Only the latest self-rescheduling coroutine of the waiting effect is kept, so
    /// StopWaitingEfect can stop it.
    /// </summary>
    private Coroutine m_WaitingEffect;
    private float PlayWaitingEffectTime = 2f;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    /// <summary>
    /// Assigned only here in this class, so the grayscale and dark-color paths in
    /// SetGreyscaleIconMode and SetDarkColor run every time.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    //Tournament
    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Flat bet per line in tournaments; LoadPlayerStates replaces it with the bet from the
    /// tournament data.
    /// </summary>
    private int m_TournamentBet = 10;

    public CTournamentGame m_TournamentGame;

    // Use this for initialization
    void Start()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }
        // Keeps the device screen awake while the machine is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        // Frame rate is held low during setup; Init restores vSync and 40 fps as its last step.
        Application.targetFrameRate = 10;
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Spin offset range and bonus scatter chance come from UserManager and replace the
        // inspector values.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The crypto key has to be set before LoadPlayerStates reads ObscuredPrefs, and loading
        // must come before Init, which reads the loaded bonus, tournament and win state.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();
        Init();
    }

    private void Init()
    {
        // Pay lines, reels and the symbol grid are built first because resuming a bonus at the
        // StartSpin below needs m_PayLines, m_Reels, m_SpinedReels and m_Symbols.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // Tournaments hide the base bet, line and credit controls.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes a saved bonus round. With spins left it spins at once; with none left it drops
        // the bonus flag and switches back to the base reels.
        if (m_IsBonusGameActive )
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

        // A win that was not banked in the last session goes into credits on load, unless a bonus
        // round is still collecting it.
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
        // Bonus spins cost nothing, so the affordability check only runs outside a bonus round.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // Created after the possible StartSpin above; HideAllWonEffects returns early while this
        // list is still null.
        m_WonLines = new List<CWonLineTheMoneysTimeDeluxe>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    // Update is called once per frame
    void Update()
    {
        // Debounce timer: it climbs until ButtonDisabledTime, and each accepted click resets it to
        // zero.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // A manual spin shows the stop button only after it has run for ShowStopSpinButtonTimeOut
        // seconds.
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

        // Each won line stays on screen for m_EffectTimeout seconds, after which HideWonEffect
        // moves to the next one.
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
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        // A bonus spin only uses up one free spin and a tournament spin is handed to the
        // tournament object. A paid spin charges bet times lines, for example 2 × 20 = 40 credits.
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

        // The stop button timer and the Auto button are offered only for manual spins outside a
        // bonus round.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int ReelsCount = m_Reels.Length;
        for (int i = 0; i < ReelsCount; i++)
        {
            // For right-to-left play the reels are visited from the last one, so the first start
            // delay and first stop fall on the rightmost reel.
            int l_ReelId = (((int)CheckType == (int)ECheckPayLinesType.CPT_LeftToRight) ? i : ReelsCount - 1 - i);

            int SpinOffset = UnityEngine.Random.Range(RandMin, RandMax);
            // In a bonus spin a roll of at least ChanceGetScatterInBonusGame asks the reel for an
            // offset that lands no scatter.
            if(m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                SpinOffset = m_Reels[l_ReelId].GetSpinOffsetWithoutScatter(SpinOffset);
            }

            // The delays are 0, ReelDelayTime, 2 × ReelDelayTime and so on in stopping order. The
            // counts returned by the reels add up to the total that OnSymbolStopped counts down.
            m_SpinedSymbolsCount += m_Reels[l_ReelId].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        // Saving here keeps the lowered bonus spin count and the charged credits if the app closes
        // mid-spin.
        SavePlayerStates();
        // Bonus spins play no reel spin sound.
        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    public void StopSpin()
    {
        // Cancels the spin sound and the one-time scatter extension, then makes every reel of the
        // current set stop.
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;
        foreach (CReelTheMoneysTimeDeluxe ReelItem in m_Reels)
        {
            ReelItem.StopSpin();
        }
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    /// <summary>
    /// Centres the grid on the origin. For 5 reels, column 0 maps to (0 - 5 / 2) × 1.4 = -2.8
    /// because the division is an integer one.
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2
        {
            x = (_Coord.x - ReelsCount / 2) * CellSize.x,
            y = (_Coord.y - SymbolsCount / 2) * CellSize.y
        };
    }

    /// <summary>
    /// Each call takes the next label slot for that row and advances the row counter. Slot indexes
    /// 0, 1, 2, 3, 4 become 0, -2, 2, -4, 4 and then 0, -1, 1, -2, 2 after halving, so labels
    /// alternate below and above the row centre in steps of 0.258.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float YOffset = CellSize.y / (float)LabelOnSymbol;
        int LabelIndex = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex] = LabelIndex + 1;
        if (LabelIndex % 2 != 0)
        {
            LabelIndex = -LabelIndex - 1;
        }
        return LabelIndex / 2 * YOffset;
    }

    /// <summary>
    /// Same slot scheme as the left side, with its own counters so the two sides fill
    /// independently.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float YOffset = CellSize.y / (float)LabelOnSymbol;
        int LabelIndex = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex] = LabelIndex + 1;
        if (LabelIndex % 2 != 0)
        {
            LabelIndex = LabelIndex * -1 - 1;
        }
        return LabelIndex / 2 * YOffset;
    }

    /// <summary>
    /// Stored as an int so it can be saved with ObscuredPrefs; ST_INVALID clears it when a bonus
    /// round ends.
    /// </summary>
    public void SetBonusIconType(ESymbolTypeTheMoneysTimeDeluxe _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeTheMoneysTimeDeluxe GetBonusIconType()
    {
        return (ESymbolTypeTheMoneysTimeDeluxe)(int)m_BonusIconType;
    }

    public int GetReelsCount()
    {
        return ReelsCount;
    }

    public float GetSpinSpeed()
    {
        return SpinSpeed;
    }

    public Vector2 GetCellSize()
    {
        return CellSize;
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
    /// In a tournament every bet step resolves to the tournament bet, so the index has no effect
    /// there.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (!m_IsTournamentActive)
        {
            return BetLineConfig[BetIndex];
        }

        return m_TournamentBet;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Both reel sets are created for the whole scene. Each reel is initialised with its column
    /// index, parented to this machine and moved by a random offset so the first screen differs
    /// between launches.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelTheMoneysTimeDeluxe[ReelsCount];
        m_Reels_Bonus = new CReelTheMoneysTimeDeluxe[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelTheMoneysTimeDeluxe Reel = BaseReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Base[i] = Reel;
        }

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelTheMoneysTimeDeluxe Reel = BonusReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Bonus[i] = Reel;
        }

        // Only one reel set is visible at a time; the saved bonus flag decides which one appears
        // on load.
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Swapping m_Reels changes which reels later spins drive, and hiding the other set's symbols
    /// keeps only one grid on screen.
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

    private void SetVisibleStatusReel(CReelTheMoneysTimeDeluxe[] ReelList, bool IsVisible)
    {
        foreach(CReelTheMoneysTimeDeluxe Reel in ReelList)
        {
            foreach (CSymbolTheMoneysTimeDeluxe Symbol in Reel.m_Symbols)
            {
                Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Every row starts with zero placed labels on both sides.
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

        // Line i in m_PayLines matches PayLinesConfig line i; CheckPayLines depends on this when
        // it reads the cells and the CPayLine with the same index.
        int count = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[count];
        for (int i = 0; i < count; i++)
        {
            CPayLine PayLine = Instantiate(PayLineBase);
            PayLine.Init(this, i, count, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false
                , PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            PayLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = PayLine;
        }
    }

    /// <summary>
    /// A scatter win gets a new CPayLine built from the scatter cell positions, with index 0, count
    /// 0 and the scatter colour.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine PayLine = Instantiate(PayLineBase);
        PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray()
            , true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        PayLine.GetComponent<Transform>().SetParent(transform);
        return PayLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolTheMoneysTimeDeluxe[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Called for each symbol that lands. Rows outside 0 to SymbolsCount - 1 are ignored, so only
    /// visible cells fill the grid.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolTheMoneysTimeDeluxe _Symbol)
    {
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
            return;

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;
        if(_Symbol.GetSymbolType() == ESymbolTypeTheMoneysTimeDeluxe.ST_SCATTER)
        {
            // The scatter count runs across all reels of the spin; StartSpin resets it to zero.
            m_ScatterCount++;
        }
        int ReelsCount = m_Reels.Length;
        // The rest runs once per reel, when its last visible symbol has landed.
        if (m_SpinedReels[_ReelIndex] != SymbolsCount)
        {
            return;
        }
        bool HasScatter = false;
        for(int i = 0; i < SymbolsCount; i++)
        {
            if(m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeTheMoneysTimeDeluxe.ST_SCATTER)
            {
                HasScatter = true;
                break;
            }
        }

        // Reels still to stop after this one. Left to right with 5 reels, reel 1 leaves 3; right
        // to left, reel 1 leaves 1.
        int ReelsLeft = ((int)CheckType == (int)ECheckPayLinesType.CPT_LeftToRight) ? ReelsCount - _ReelIndex - 1 : _ReelIndex;
        // The scatter sound plays only when this reel shows a scatter and the remaining reels
        // could still bring the total to three. With 2 scatters and 1 reel left, 2 + 1 = 3 plays
        // Scatters[1].
        AudioClip sound = (!HasScatter || m_ScatterCount + ReelsLeft < 3) ?  ReelStop : Scatters[m_ScatterCount - 1];
        m_Audio.PlayOneShot(sound);

        // Two scatters with reels still turning extend those reels once, so the third scatter
        // takes longer to land. The bonus spin sound starts after the scatter sound has played
        // out.
        if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
        {
            StartCoroutine(DelayAction(sound.length, () => {
                m_Audio.Stop();
                m_Audio.PlayOneShot(ReelSpinBonus);
            }));

            float Offset = ScatterSpinTime;

            // Each reel still to stop waits another half ScatterSpinTime. With the defaults the
            // next reels get 1.5, 2.25 and 3.0 seconds.
            for (int i = 1; i <= ReelsLeft; i++)
            {
                // The reels that are extended are the ones after this reel in stopping order.
                m_Reels[((int)CheckType == (int)ECheckPayLinesType.CPT_LeftToRight) ? _ReelIndex + i : _ReelIndex - i].ContinueSpin(Offset, ScatterSpinSpeed);
                Offset += ScatterSpinTime / 2;
            }

            m_CanContinueSpin = false;
        }
    }

    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolTheMoneysTimeDeluxe _Symbol)
    {
        // When the last symbol stops, scoring waits for the reel stop sound to finish and then
        // hides the stop button.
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
    /// Called when the bonus panel closes. A finished round queues the ads flag and the Take/Risk
    /// wait. A retrigger spins again after the CheckBonusGameIcon delay, and a first entry spins at
    /// once.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool IsBonusGameWasActive = _IsBonusGameActive;
        // The new bonus flag is set before saving so the stored state matches the round that
        // follows.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeTheMoneysTimeDeluxe.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (IsBonusGameWasActive)
        {
            float DelayTimeout = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DelayTimeout, () => 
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
    /// Take and Risk stay locked while a risk card is being resolved.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// A loss zeroes the win and replaces Risk with Close. A win doubles the sum, for example 40
    /// becomes 80. A dead heat keeps the sum, and every result except a loss starts the Take/Risk
    /// wait again.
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
                m_WinSum = m_WinSum * 2;
                WinText.text = m_WinSum.ToString();
                SetTournamentsWin(m_WinSum);
                SavePlayerStates();
                m_Audio.PlayOneShot(RiskWon);
            }
        }            
    }

    /// <summary>
    /// After the risk panel closes, bet and lines are trimmed to the credits left and the
    /// tournament is checked for its end.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// The scene load waits ExitTimeout seconds so the close sound can play first.
    /// </summary>
    public override void ExitToLobby() {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, ()=> { Exit(); } ));        
    }

    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () => { ExitToFreeCreditsPage(); }));
    }

    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () => { ExitToTournamentsPage(); }));
    }

    /// <summary>
    /// Ads are shut down before the scene is replaced.
    /// </summary>
    private void Exit()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.Shutdown();
        }
        SceneManager.LoadScene("Lobby");
    }

    private void ExitToFreeCreditsPage()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.Shutdown();
        }
        UserManager.Instance.SetPreviorsScene("Slot1");
        SceneManager.LoadScene("FreeCredits");
    }

    private void ExitToTournamentsPage()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.Shutdown();
        }
        SceneManager.LoadScene("TournamentsMenu");
    }

    /// <summary>
    /// These four step methods only pass the next value on; range checks, debounce, sound and
    /// saving happen in the setters.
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
    /// Debug entry into a bonus round with one spin. The panel receives the old bonus flag before
    /// it is set, which is the same order HideWonEffect uses.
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

    /// <summary>
    /// Toggles the debug panel.
    /// </summary>
    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    /// <summary>
    /// Won effects are cleared before the info menu opens. TryUpdateMenuInfo is called after
    /// ShowInfoMenu because it updates the pay table only while the menu is active and enabled.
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
    /// Auto does not start a spin by itself. It sets the flag that CheckPayLines and HideWonEffect
    /// read to bank the win and spin again.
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
    /// If win effects are running, auto mode had skipped the Take and Risk buttons, so they are
    /// shown here and Spin is enabled again.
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
    /// An open risk game is closed first. The waiting effect is stopped, the win is banked and a
    /// pending post-bonus video ad may be shown.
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
    /// Entering the risk game stops the waiting flash and the win effects, and Risk stays
    /// non-interactable until the card resolves.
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
    /// Take and Risk are hidden but made interactable again so they work the next time they appear.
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
    /// Moves the win into credits. The sound, displays, tournament score and save run only when
    /// there was a win; the checks after it run every time.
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
    /// Tournament play never fails this check. Otherwise an unbanked win counts as spendable, so
    /// both loops compare against credits plus the win sum.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool HasCredits = false;
        int CreditsAndWinSum = m_Credits + m_WinSum;
        // First lowers the bet step to the highest one that covers the current line count.
        // Example: 50 to spend, 20 lines and steps {1, 2, 5, 10} leave step 2 (2 * 20 = 40). If no
        // step fits, the lowest index 0 is taken.
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if(i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= CreditsAndWinSum)
            {
                m_BetLineIndex = i;
                break;
            }
        }
        // Then lines are cut to what the chosen step allows. With 30 to spend, bet 2 and 20 lines,
        // the loop stops at 15 lines; if even one line is too expensive, the game ends.
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= CreditsAndWinSum)
            {
                m_ActivePayLinesCount = i;
                HasCredits = true;
                break;
            }
        }
        UpdateBetLineControls();

        if(!HasCredits)
        {
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables every betting and spin control, then shows the game over menu or, in a tournament,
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
    /// Accepts 1 to the number of configured lines. The old set of lines is hidden before the new
    /// first _Count lines are drawn.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled())
        {
            if (_Count >= 1 && _Count <= m_PayLines.Length)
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
    }

    /// <summary>
    /// Accepts any index inside BetLineConfig and clears running win effects before showing the new
    /// bet.
    /// </summary>
    private void SetBetLineIndex(int _Index)
    {
        if (IsButtonClickEnabled())
        {
            if (_Index >= 0 && _Index < BetLineConfig.Length)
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
    /// Raising lines or bet is allowed only if the next step fits in credits alone. With 100
    /// credits, bet 5 and 20 lines, a 21st line needs 105 and is refused.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool HasCreditsLine = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);
        bool HasCreditsBet = m_BetLineIndex < BetLineConfig.Length - 1 && !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);
        // All four bet and line buttons need an idle machine: no auto spin, bonus, win effect,
        // risk game, turning reel or unbanked win.
        bool IsDefaultCondition = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
        IncLinesButton.interactable = IsDefaultCondition && HasCreditsLine;
        IncBetLineButton.interactable = IsDefaultCondition && HasCreditsBet;
        DecLinesButton.interactable = IsDefaultCondition && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = IsDefaultCondition && m_BetLineIndex > 0;

        // Lines beyond the active count are always hidden.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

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
            for (int i = 0; i < m_PayLines.Length; i++)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    private void TryUpdateMenuInfo()
    {
        if(m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Scores every active pay line, then all scatters on the grid, adds the wins to m_WinSum, and
    /// chooses the follow-up: win cycle, next bonus spin, next auto spin or idle.
    /// </summary>
    private void CheckPayLines()
    {
        // Every win in a bonus round pays triple.
        int BonusIconPayMul = IsBonusGameActive() ? 3 : 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            List<int> Indexes = new List<int>();
            List<CSymbolTheMoneysTimeDeluxe> SymbolParts = new List<CSymbolTheMoneysTimeDeluxe>();
            List<int> WildIndexes = new List<int>();
            List<CSymbolTheMoneysTimeDeluxe> WildSymbolParts = new List<CSymbolTheMoneysTimeDeluxe>();

            Vector2[] PayLineCells = PayLinesConfig.GetLineCells(i);
            // The line is read from its first cell, or from its last cell when play runs right to
            // left.
            int CheckIndex = ((int)CheckType != (int)ECheckPayLinesType.CPT_LeftToRight) ? PayLineCells.Length - 1 : 0;

            bool HasWild = false;
            CSymbolTheMoneysTimeDeluxe LeftSymbol = m_Symbols[(int)PayLineCells[CheckIndex].x, (int)PayLineCells[CheckIndex].y];
            ESymbolTypeTheMoneysTimeDeluxe LeftType = LeftSymbol.GetSymbolType();
            // A leading wild leaves the run's type open (ST_INVALID) until the first non-wild
            // symbol sets it.
            ESymbolTypeTheMoneysTimeDeluxe AccamulatedType = (LeftType == ESymbolTypeTheMoneysTimeDeluxe.ST_WILD) ?
                ESymbolTypeTheMoneysTimeDeluxe.ST_INVALID : LeftType;

            Indexes.Add(CheckIndex);
            SymbolParts.Add(LeftSymbol);
            if (LeftType == ESymbolTypeTheMoneysTimeDeluxe.ST_WILD)
            {
                WildIndexes.Add(CheckIndex);
                WildSymbolParts.Add(LeftSymbol);
                HasWild = true;
            }

            for (int j = 1; j < PayLineCells.Length; j++)
            {
                int Index = ((int)CheckType != (int)ECheckPayLinesType.CPT_LeftToRight) ? CheckIndex - j : j;
                CSymbolTheMoneysTimeDeluxe NextSymbol = m_Symbols[(int)PayLineCells[Index].x, (int)PayLineCells[Index].y];
                ESymbolTypeTheMoneysTimeDeluxe NextType = NextSymbol.GetSymbolType();
                // The run ends at any scatter, or at a non-wild symbol that differs from the type
                // already set. For the cells A, wild, A, B the run covers the first three.
                if (NextType == ESymbolTypeTheMoneysTimeDeluxe.ST_SCATTER || AccamulatedType == ESymbolTypeTheMoneysTimeDeluxe.ST_SCATTER
                    || (AccamulatedType != ESymbolTypeTheMoneysTimeDeluxe.ST_INVALID && AccamulatedType != NextType
                        && NextType != ESymbolTypeTheMoneysTimeDeluxe.ST_WILD))
                {
                    break;   
                }
                if (NextType != ESymbolTypeTheMoneysTimeDeluxe.ST_WILD)
                {
                    AccamulatedType = NextType;
                    // LeftSymbol follows the last non-wild in the run, so its minimum size and
                    // cost price the line. In an all-wild run it stays the first wild.
                    LeftSymbol = NextSymbol;
                }
                else
                {
                    HasWild = true;
                }

                Indexes.Add(Index);
                SymbolParts.Add(NextSymbol);

                // WildIndexes only gains a wild while every symbol before it is a wild, and every
                // other step empties it for good. A line that opens with wilds keeps that leading
                // run until the first non-wild.
                if (WildIndexes.Count == j && NextType == ESymbolTypeTheMoneysTimeDeluxe.ST_WILD)
                {
                    WildIndexes.Add(Index);
                    WildSymbolParts.Add(NextSymbol);
                }
                else
                {
                    WildIndexes.Clear();
                    WildSymbolParts.Clear();
                }

                LeftType = NextType;
            }

            int Count = Indexes.Count;
            int MinCountSymbol = LeftSymbol.GetMinSize();
            int WildCount = WildIndexes.Count;
            // Without leading wilds the wild-only check needs the full reel count. With them it
            // uses the wild symbol's own minimum.
            int MinCountReel = GetReelsCount();

            if (WildCount != 0)
            {
                MinCountReel = WildSymbolParts[0].GetMinSize();
            }
            // The line pays if the run reaches its symbol's minimum, or if the leading wilds reach
            // theirs.
            if (Count >= MinCountSymbol || WildCount >= MinCountReel)
            {
                // Any wild in the run doubles the symbol pay, for example cost 10 × bet 2 × 2 =
                // 40. The wild-only price is not doubled, and the larger of the two is paid.
                int MulWin = HasWild ? 2 : 1;
                int CostSymbols = LeftSymbol.GetCost(Count) * GetBet() * MulWin * BonusIconPayMul;         
                int CostWild = 0;
                if (WildCount != 0)
                {
                    CostWild = WildSymbolParts[0].GetCost(WildCount) * GetBet() * BonusIconPayMul;
                }
                if (CostSymbols > CostWild)
                {
                    float ShowTime = WonEffectTime;               
                    EWonType WonType = EWonType.WT_BASE;
                    AudioClip sound = IconsWonShort[(int)LeftSymbol.GetSymbolType()];
                    // Runs of 3 or 4 use the middle sound, runs of 5 or more the long sound with
                    // the extra effect and ExtraWonEffectTime, and shorter runs the short sound.
                    if (Count > ShortWonEffectIconCount && Count < ExtraWonEffectIconCount)
                    {
                        ShowTime = WonEffectTime;
                        WonType = EWonType.WT_BASE;
                        sound = IconsWonMiddle[(int)LeftSymbol.GetSymbolType()];
                    }
                    else if (Count >= ExtraWonEffectIconCount)
                    {
                        ShowTime = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        sound = IconsWonLong[(int)LeftSymbol.GetSymbolType()];
                    }

                    // SetGreyscaleIconMode returns once m_WonLines has an entry, so only the first
                    // winning line greys the grid.
                    SetGreyscaleIconMode();

                    foreach (CSymbolTheMoneysTimeDeluxe SymbolPart in SymbolParts)
                    {
                        SymbolPart.ShowWonEffect(WonType);
                    }

                    m_WonLines.Add(new CWonLineTheMoneysTimeDeluxe(CostSymbols, m_PayLines[i], Indexes, SymbolParts, ShowTime
                        , WonType, m_Audio, sound));
                    m_WinSum += CostSymbols;
                }
                else
                {
                    SetGreyscaleIconMode();

                    AudioClip sound = IconsWonShort[11];
                    if (WildCount > ShortWonEffectIconCount && WildCount < ExtraWonEffectIconCount)
                    {
                        sound = IconsWonMiddle[11];
                    }
                    else if (WildCount >= ExtraWonEffectIconCount)
                    {
                        sound = IconsWonLong[11];
                    }
                    foreach (CSymbolTheMoneysTimeDeluxe SymbolPart in SymbolParts)
                    {
                        SymbolPart.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLineTheMoneysTimeDeluxe(CostWild, m_PayLines[i], WildIndexes, WildSymbolParts, WonEffectTime
                        , EWonType.WT_BASE, m_Audio, sound));
                    m_WinSum += CostWild;
                }
            }
        }

        //CheckBonusIcon
        List<Vector2> ScatterParts = new List<Vector2>();
        // Scatters pay anywhere on the grid, not along lines, and each one gets the next index 0,
        // 1, 2 and so on.
        List<int> ScatterIndexes = new List<int>();
        List<CSymbolTheMoneysTimeDeluxe> ScatterSymbolsParts = new List<CSymbolTheMoneysTimeDeluxe>();
        int SameBoxCount = 0;
        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolTheMoneysTimeDeluxe Box = m_Symbols[i, j];
                if (Box.GetSymbolType() == ESymbolTypeTheMoneysTimeDeluxe.ST_SCATTER)
                {
                    ScatterParts.Add(new Vector2
                    {
                        x = i,
                        y = j
                    });
                    ScatterSymbolsParts.Add(Box);
                    ScatterIndexes.Add(SameBoxCount++);
                }
            }
        }
        if (ScatterSymbolsParts.Count > 0 && ScatterSymbolsParts[0].GetMinSize() <= SameBoxCount)
        {
            SetGreyscaleIconMode();

            CPayLine ScatterPayLine = CreateScatterLine(ScatterParts);
            // Scatter pay scales with the whole stake: cost 5 × bet 2 × 20 lines = 200.
            int Cost = ScatterSymbolsParts[0].GetCost(SameBoxCount) * GetBet() * m_ActivePayLinesCount * BonusIconPayMul;
            AudioClip sound = (SameBoxCount < 3) ? IconsWonScatter : IconsWonScatterLong;
            // Three or more scatters make a WT_SCATTER entry and lock Take and Risk until the
            // bonus round. The entry is added after every pay line, so it is the last one
            // HideWonEffect reaches.
            if (SameBoxCount >= 3)
            {
                m_WonLines.Add(new CWonLineTheMoneysTimeDeluxe(Cost, ScatterPayLine, ScatterIndexes, ScatterSymbolsParts
                    , ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, sound));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineTheMoneysTimeDeluxe(Cost, ScatterPayLine, ScatterIndexes, ScatterSymbolsParts
                        , ScatterEffectTime, EWonType.WT_BASE, m_Audio, sound));
                 foreach (CSymbolTheMoneysTimeDeluxe SymbolPart in ScatterSymbolsParts)
                 {
                    SymbolPart.ShowWonEffect(EWonType.WT_BASE);
                 }           
            }
            m_WinSum += Cost;
        }

        WinText.text = m_WinSum.ToString();

        SetTournamentsWin(m_WinSum);

        // The result is saved before the checks below, which may end the game.
        SavePlayerStates();

        // If CheckCredits ends the game, nothing else runs after scoring.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if(m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // A spin with no win in a tournament that can no longer continue stops here, because
        // CheckTournamentsGame has already ended the game.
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
            // With nothing to show, a bonus round moves on to the next spin or to its finish, and
            // auto play banks and spins again after AutoSpinTimeout. A manual spin just waits with
            // Spin enabled.
            if (m_IsBonusGameActive)
            {
                float DelayTimeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(DelayTimeout, () => 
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
    /// Greys every landed symbol, but only before the first win of this spin has been recorded.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count > 0)
        {
            return;
        }
        CSymbolTheMoneysTimeDeluxe[,] Symbols = m_Symbols;
        int ReelsCount = Symbols.GetLength(0);
        int SymbolsCount = Symbols.GetLength(1);

        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolTheMoneysTimeDeluxe Symbol = Symbols[i, j];
                if (Symbol != null)
                {
                    Symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts a pass through m_WonLines from the first entry. Bonus background music is paused and
    /// resumes when the pass ends.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0;
        m_WonLinesIndex = 0;
        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }
        ShowWonEffect();
    }

    /// <summary>
    /// Stops audio, resets all line outlines and labels and all symbol colours, then each recorded
    /// won line. The null check covers a StartSpin that runs from Init before m_WonLines exists.
    /// </summary>
    private void HideAllWonEffects()
    {
        if(m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }
        foreach (CPayLine PayLineItem in m_PayLines)
        {
            PayLineItem.HideOutLines();
            PayLineItem.SetLabelBaseColor();
        }
        CSymbolTheMoneysTimeDeluxe[,] Symbols = m_Symbols;
        int ReelsCount = Symbols.GetLength(0);
        int SymbolsCount = Symbols.GetLength(1);
        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolTheMoneysTimeDeluxe Symbol = Symbols[i, j];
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
        foreach (CWonLineTheMoneysTimeDeluxe WonLine in m_WonLines)
        {
            WonLine.HideWonEffect(false);
        }
    }

    /// <summary>
    /// Darkens the grid and labels, then highlights the current won line. On a scatter entry every
    /// symbol effect is cleared first so only the scatters stand out.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineTheMoneysTimeDeluxe WonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = (m_IsWonEffectShowFirstTime) ? WonLine.GetShowTime() : WonEffectShowSecondTime;
        if (WonLine.IsScatter())
        {
            CSymbolTheMoneysTimeDeluxe[,] Symbols = m_Symbols;
            int ReelsCount = Symbols.GetLength(0);
            int SymbolsCount = Symbols.GetLength(1);
            for (int i = 0; i < ReelsCount; i++)
            {
                for (int j = 0; j < SymbolsCount; j++)
                {
                    Symbols[i, j].HideWonEffect();
                }
            }
        }
        WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Ends the current line's display and shows the next one. After the last entry it decides what
    /// follows from the last entry and the current mode.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0;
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
            bool IsFirstTimeShow = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (CPayLine PayLineItem in m_PayLines)
            {
                PayLineItem.HideOutLines();
                PayLineItem.SetLabelBaseColor();
            }

            if(m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            // A scatter trigger gives BonusSpinCount spins, or adds them inside a bonus round,
            // where 3 spins left become 13. The panel receives the old bonus flag before the flag
            // is set.
            if (IsScatter)
            {
                SetDarkColor();
                if (!m_IsBonusGameActive)
                {
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount = m_BonusSpinCount + BonusSpinCount;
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
                float DelayTimeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(DelayTimeout, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin)
            {
                // Auto play banks the win and spins again only if the tournament, when one is
                // running, can continue.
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
                // A manual win repeats its pass until Take, Risk or another action interrupts it.
                // Only the end of the first pass starts the Take/Risk flash.
                ShowAllWonEffects();
                if (IsFirstTimeShow)
                {
                    PlayWaitingTakeWon();
                }
            }           
        }
    }

    /// <summary>
    /// Symbols are darkened only in grayscale mode, while line labels are darkened every time.
    /// </summary>
    private void SetDarkColor() {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            int ReelsCount = m_Symbols.GetLength(0);
            int SymbolsCount = m_Symbols.GetLength(1);
            for (int i = 0; i < ReelsCount; i++)
            {
                for (int j = 0; j < SymbolsCount; j++)
                {
                    m_Symbols[i, j].SetDarkColor();
                }
            }
        }
        foreach (CPayLine PayLineItem in m_PayLines)
        {
            PayLineItem.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the panel in its finished state with the spin count zeroed. Take and Risk appear so
    /// the bonus winnings wait to be banked or risked, and auto controls are hidden.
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
    /// Runs a callback after a delay as a Unity coroutine on this component; nothing cancels it
    /// except the waiting effect handle.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns a zero delay for the callers that wait on it.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();
        return 0f;
    }

    /// <summary>
    /// Called after a bonus spin's effects. It ends the round when no spins are left and otherwise
    /// spins again.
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
    /// Enables Take and Risk and starts their alternating flash.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Over PlayWaitingEffectTime the sprites switch at 0, 0.5, 1.0 and 1.5 seconds, alternating
    /// Take lit and Risk lit. The sound plays, and the method reschedules itself while waiting
    /// stays enabled.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            float Offset;
            int k = 4;
            for (int i = 0; i < k; i++)
            {
                Offset = (PlayWaitingEffectTime / (float)k) * i;
                bool IsTakeEnabled = (i % 2 == 0);
                StartCoroutine(DelayAction(Offset, () => 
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
    /// The sprite reset has to run before the flag is cleared, because SetTakeRiskButtonSprite does
    /// nothing once waiting is off. Already queued flash steps then do nothing either.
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
            TakeButton.image.sprite = (_IsTakeEnabled) ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = (_IsRiskEnabled) ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    /// <summary>
    /// Outside tournaments, bonus state goes to ObscuredPrefs and lines, bet, win and credits go to
    /// UserManager. In a tournament everything is handed to the tournament object.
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
    /// The tournament flag decides the source. Missing keys fall back to the defaults, and
    /// tournaments always start from DefaultCredits with bet step 0 and the tournament bet.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            m_Credits = !ObscuredPrefs.HasKey("Credits") ? DefaultCredits : ObscuredPrefs.GetInt("Credits");
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = !ObscuredPrefs.HasKey("BetIndex") ? DefaultBetIndex : ObscuredPrefs.GetInt("BetIndex");
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && ObscuredPrefs.GetBool("IsBonusGameActive");
            m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType") ? -1 : ObscuredPrefs.GetInt("BonusIconType");
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData TournamentData = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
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
    /// Shows at most one video ad per finished bonus round, because the flag is cleared here.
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
    /// A click is accepted only once ButtonDisabledTime has passed since the last accepted click,
    /// and acceptance restarts the window.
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
    /// When a tournament outside a bonus round cannot go on, auto play stops and the game ends; the
    /// false result tells callers to stop.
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
    /// Acts only when the won-line index has reached the count, no symbol is still spinning and no
    /// bonus round is on. Otherwise the end is caught later by TakeWin, CheckPayLines or
    /// HideWonEffect, which check the tournament themselves.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
