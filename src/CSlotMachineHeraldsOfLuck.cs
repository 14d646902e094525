/*
 * Runs a reel slot game. It spins the active reel set, gathers each landed symbol through
 * callbacks from the reels, and scores pay lines and scatters once every symbol has stopped. It
 * then cycles the win effects and moves play on to take, risk, bonus free spins or the next auto
 * spin. Credits, bet index, active line count, win sum and bonus state are kept in obscured
 * fields; they are saved through ObscuredPrefs and UserManager in normal play, and through the
 * tournament game while a tournament is active. Start must run first, because it loads the saved
 * state that Init then uses to build pay lines, reels and the symbol grid. Timers advance in
 * Update, and delayed steps run as DelayAction coroutines.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity adds an AudioSource when this component is attached; Start fetches it as m_Audio, which
/// plays the reel, win and risk sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineHeraldsOfLuck : CSlotMachineBase
{
    /// <summary>
    /// Width and height of one grid cell in world units, shared by all instances; CoordToPos and
    /// the label offset methods scale by it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);

    /// <summary>
    /// Divides the cell height into label steps: with a height of 1.28 and a value of 5, each label
    /// step is 0.256.
    /// </summary>
    public static int LabelOnSymbol = 5;

    /// <summary>
    /// Sets the direction for both the order in which reels start spinning and the direction in
    /// which pay lines are read; anything other than CPT_LeftToRight is handled as right to left in
    /// StartSpin and CheckPayLines.
    /// </summary>
    public ECheckPayLinesType CheckType;

    /// <summary>
    /// Starting credits, used when no "Credits" key is saved and always at the start of a
    /// tournament session.
    /// </summary>
    public int DefaultCredits = 1000;

    public float SpinSpeed = 0.5f;

    public float SpinTime = 2.0f;

    public float ScatterSpinSpeed = 0.7f;

    public float ScatterSpinTime = 1.5f;

    /// <summary>
    /// Start replaces both bounds with values from UserManager. Random.Range with ints excludes the
    /// upper bound, so -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;

    public int RandMax = 5;

    /// <summary>
    /// Percent chance that a bonus spin keeps its raw offset. StartSpin switches to a scatter-free
    /// offset when Random.Range(0, 100) is at least this value, so 2 lets about 2 spins in 100 keep
    /// a possible scatter.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;

    /// <summary>
    /// Index into BetLineConfig, used when no "BetIndex" key is saved.
    /// </summary>
    public int DefaultBetIndex;

    /// <summary>
    /// Multiplied by the start order, so the reel started third (order 2) waits 0.8 s with the
    /// default of 0.4.
    /// </summary>
    public float ReelDelayTime = 0.4f;

    /// <summary>
    /// Update shows the stop button once more than this many seconds have passed since a manual
    /// spin started.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Free spins granted when a scatter win cycle ends. The count is set when the bonus starts and
    /// added to the remaining spins when it retriggers.
    /// </summary>
    public int BonusSpinCount = 10;

    public float BonusSetingIconTimeout = 0.25f;

    public float BonusPlayEffectTimeout = 0.3f;

    /// <summary>
    /// Pause before an auto spin starts the next spin.
    /// </summary>
    public float AutoSpinTimeout = 0.5f;

    /// <summary>
    /// Delay before loading another scene, which gives the BackClose sound time to play.
    /// </summary>
    public float ExitTimeout = 1f;

    /// <summary>
    /// Both reel arrays must hold at least ReelsCount entries, because InitReels reads indices 0 to
    /// ReelsCount - 1 from each.
    /// </summary>
    public CReelHeraldsOfLuck[] BaseReel;

    public CReelHeraldsOfLuck[] BonusReel;

    /// <summary>
    /// Prefab cloned once per configured pay line in InitPayLines, and again for each scatter win
    /// in CreateScatterLine.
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
    /// Per-line bet amounts, one per bet level; the total stake is the selected amount times the
    /// active line count.
    /// </summary>
    public int[] BetLineConfig;

    public CBonusGameHeraldsOfLuck m_BonusGame;

    public CRiskGameHeraldsOfLuck m_RiskGame;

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
    /// Indexed by the number of scatters landed so far minus one, so it needs an entry for every
    /// scatter count that can occur in one spin.
    /// </summary>
    public List<AudioClip> Scatters;
    /// <summary>
    /// The three win-sound lists are indexed by the symbol type cast to int. The leading-wild
    /// payout uses entry 11 of each list, so every list needs at least 12 entries.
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

    // Для отладки
    public GameObject DebugPanel;

    /// <summary>
    /// Points at either m_Reels_Base or m_Reels_Bonus; only SetCurrentReel swaps it. StartSpin,
    /// StopSpin and OnSymbolFinished all work through it.
    /// </summary>
    private CReelHeraldsOfLuck[] m_Reels;

    private CReelHeraldsOfLuck[] m_Reels_Base;

    private CReelHeraldsOfLuck[] m_Reels_Bonus;

    private CPayLine[] m_PayLines;

    /// <summary>
    /// Landed symbols by [reel, row], filled by OnSymbolFinished and read by CheckPayLines and the
    /// effect methods. Cells stay null until a symbol reports for them.
    /// </summary>
    private CSymbolHeraldsOfLuck[,] m_Symbols;

    /// <summary>
    /// Sum of the counts returned by each reel's StartSpin; every OnSymbolStopped lowers it by one,
    /// and reaching zero starts scoring. While above zero, UpdateBetLineControls keeps the bet and
    /// line buttons locked.
    /// </summary>
    private int m_SpinedSymbolsCount;

    /// <summary>
    /// Finished symbols per reel in the current spin; a reel counts as settled when its entry
    /// reaches SymbolsCount. StartSpin resets every entry.
    /// </summary>
    private int[] m_SpinedReels;

    // Задают смещение по Y в правой и списке панели с выигрышной комбинаций 
    private int[] m_LeftLabelPositionYOffsets;

    /// <summary>
    /// Same per-row placement counter as m_LeftLabelPositionYOffsets, for labels on the right side.
    /// </summary>
    private int[] m_RightLabelPositionYOffsets;

    // Индекс текущей выиграшной комбинации (используется при показе эффектов этих комбинаций)
    private int m_WonLinesIndex;

    // Проигрывается ли в данные момент эффект показа выигранных комбимнаций
    private bool m_IsWonEffectEnabled;

    /// <summary>
    /// Debounce timer. Update raises it up to ButtonDisabledTime, and IsButtonClickEnabled sets it
    /// back to zero when it allows a click.
    /// </summary>
    private float m_ButtonDisabledTimeout;

    /// <summary>
    /// Time the current win line has been shown; once it passes m_EffectTimeout, Update moves on to
    /// the next line.
    /// </summary>
    private float m_WonEffectTime;

    private float m_EffectTimeout;

    private bool m_CanShowStopSpinButton;

    private float m_ShowStopSpinButtonTime;

    private bool m_IsAutoSpin;

    /// <summary>
    /// While true, each win line is shown for its own full show time; after the first full cycle,
    /// every line gets WonEffectShowSecondTime instead.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// Set when a bonus game finishes and cleared when a paid spin starts; TryShowVideoAds uses it
    /// up to show one video after a bonus.
    /// </summary>
    private bool m_WasBonusGamePlaing;

    private bool m_IsRiskGameActive;

    /// <summary>
    /// Win tiers by run length: 2 or fewer symbols use the short sound, 3 or 4 the middle sound,
    /// and 5 or more the long sound with ExtraWonEffectTime.
    /// </summary>
    private int ShortWonEffectIconCount = 2;

    private int ExtraWonEffectIconCount = 5;

    private float ButtonDisabledTime = 0.3f;

    private float WonEffectShowSecondTime = 1f;

    private float WonEffectTime = 2f;

    private float ExtraWonEffectTime = 4f;

    private float ScatterEffectTime = 6f;
    /// <summary>
    /// Scatters landed so far in the current spin, counted as each visible symbol reports in.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// Lets the scatter suspense extension run at most once per spin; StartSpin sets it and
    /// StopSpin or the extension itself clears it.
    /// </summary>
    private bool m_CanContinueSpin;

    // Состояния выграшных комбинаций
    private List<CWonLineHeraldsOfLuck> m_WonLines;

    /// <summary>
    /// Obscured types from the anti-cheat library keep the value encoded in memory while taking
    /// part in normal int and bool arithmetic through implicit conversion.
    /// </summary>
    ObscuredInt m_Credits = 0;

    ObscuredInt m_BetLineIndex = 0;

    ObscuredInt m_ActivePayLinesCount = 0;

    // Сумма текущего выигрыша
    ObscuredInt m_WinSum = 0;

    ObscuredBool m_IsBonusGameActive = false;

    /// <summary>
    /// Holds -1 when no bonus icon is set; SetBonusIconType stores the enum cast to int.
    /// </summary>
    ObscuredInt m_BonusIconType = -1;

    ObscuredInt m_BonusSpinCount = 0;

    // Включен ли на данный момент эффект ожидания кнопки TAKE
    private bool m_IsWaitingEnabled;
    /// <summary>
    /// Only the latest repeat coroutine of the waiting effect is kept, so StopWaitingEfect can stop
    /// that one and no other.
    /// </summary>
    private Coroutine m_WaitingEffect;

    private float PlayWaitingEffectTime = 2f;

    private AudioSource m_Audio;

    /// <summary>
    /// Background sound of the bonus group, paused while win effects play during a bonus and
    /// resumed when the cycle ends.
    /// </summary>
    private AudioSource m_BonusBackAudio;

    // Для эффектов отладки
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    /// <summary>
    /// Filled in Start from the ButtonsAudio object; it plays button sounds apart from the reel and
    /// win audio.
    /// </summary>
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    // Для турниров
    public ObscuredBool m_IsTournamentActive = false;

    public CTournamentGame m_TournamentGame;

    /// <summary>
    /// Fixed per-line bet for tournaments. While a tournament is active, GetBetByIndex returns it
    /// for every index. It is loaded from the current tournament.
    /// </summary>
    private int m_TournamentBet = 10;

    // Use this for initialization
    private void Start()
    {

        // Banners are shown only when an ads system is assigned; every later use of m_AdsSystem is
        // guarded the same way.
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Keeps the screen awake during play. Vsync is turned off and the frame rate is capped low
        // while loading, and Init restores vsync 1 and 40 fps as its last step.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // Each named camera must exist and be active, since GameObject.Find returns null otherwise
        // and the GetComponent call would then throw.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Values from UserManager replace the inspector spin offset bounds and bonus scatter
        // chance.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;

        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The crypto key must be set before LoadPlayerStates reads any ObscuredPrefs value, or the
        // stored values would be read with a different key.
        ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;

        // Loading comes before Init, because Init reads the restored bonus flag, spin count, win
        // sum, credits and bet state.
        LoadPlayerStates();
        Init();
    }

    private void Init()
    {
        // Pay lines are built first because UpdateBetLineControls and SetBaseGameControlsVisible
        // index m_PayLines. InitReels then picks the reel set from the loaded bonus flag.
        InitPayLines();
        InitReels();
        InitSymbols();
        m_BonusGame.Init(this);
        m_RiskGame.Init(this);

        m_TournamentGame.Init(this);

        m_MenuInfo.Init(this);

        // Tournaments hide the normal credit, bet and line controls, as well as every pay line.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes a saved bonus game: with spins left, it restores the bonus panel and spins at
        // once; with none left, it clears the flag and switches back to the base reels.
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

        // A win still unclaimed when the game last closed is credited on load, outside bonus
        // games. For example, 500 credits and a saved win of 40 become 540 credits with a win of
        // 0.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            // Добавление очков в турнир
            AddTournamentsScore(m_WinSum);

            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = GetBet().ToString();
        UpdateBetLineControls();
        // Outside a bonus, CheckCredits lowers the bet and line count to what the player can
        // afford and calls GameOver if even one line at the lowest level is out of reach.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // The list is created only here, after a resumed bonus spin may already have run, which is
        // why HideAllWonEffects checks it for null. Auto spin is also cleared after such a spin.
        m_WonLines = new List<CWonLineHeraldsOfLuck>();

        m_IsAutoSpin = false;

        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    private void Update()
    {
        // The counter stops at the threshold instead of growing without bound, so one click is
        // allowed as soon as it is reached.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // The stop button appears only after a delay, so a manual spin can't be cut short at once.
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

        // HideWonEffect ends the current line, then shows the next one or finishes the cycle.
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
        // Per-spin scatter state is reset before the reels start, because OnSymbolFinished adds to
        // it as symbols land.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // A bonus spin uses up a free spin and a tournament spin is handed to the tournament game;
        // only normal play takes credits. For example, a bet of 5 on 10 lines deducts 50.
        if (m_IsBonusGameActive)
        {
            --m_BonusSpinCount;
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
            // A paid spin clears the pending video-ad flag, so an ad follows only the take or
            // close right after a bonus.
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;

        // The delayed stop button and the Auto button are offered only on manual spins outside a
        // bonus.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0.0f;
            AutoButton.gameObject.SetActive(true);
        }
        // Reset before the loop adds up the counts returned by each reel.
        m_SpinedSymbolsCount = 0;

        int reelsCount = m_Reels.Length;

        for (int i = 0; i < reelsCount; ++i)
        {
            // Loop order i is the start order, and reelIndex maps it onto the reel in the pay
            // direction. With five reels read right to left, order 0 starts reel 4 at once and
            // order 1 starts reel 3 after ReelDelayTime.
            int reelIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : reelsCount - 1 - i;
            // Random extra offset in [RandMin, RandMax) passed to the reel as part of its spin
            // distance.
            int randValue = Random.Range(RandMin, RandMax);
            if (m_IsBonusGameActive)
            {
                // During bonus spins, unless the roll falls below ChanceGetScatterInBonusGame, the
                // reel replaces the offset with one that gives no scatter.
                if (Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
                {
                    // Защита от скаттеров
                    int newVal = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(randValue);

                    randValue = newVal;
                }
            }

            // Each reel returns how many OnSymbolStopped calls it will make; the total has to
            // reach zero before scoring runs.
            m_SpinedSymbolsCount += m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, randValue);
            // Indexed by start order here, but since i covers every index, all per-reel counters
            // are reset.
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();

        // Saved after the stake is deducted, so the lower credit total is stored even if the game
        // closes mid-spin.
        SavePlayerStates();

        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stopping clears m_CanContinueSpin, so no scatter extension can start afterwards. Scoring
    /// still waits for the reels to report through OnSymbolStopped.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        m_CanContinueSpin = false;

        foreach (var reel in m_Reels)
            reel.StopSpin();
    }

    // Инициализирует барабаны и переходит к включенной игре
    private void InitReels()
    {
        // Both reel sets are set up with the same index i and parented to this machine. Each is
        // moved to a random starting offset so the first screen varies.
        m_Reels_Base = new CReelHeraldsOfLuck[CSlotMachineBase.ReelsCount];
        m_Reels_Bonus = new CReelHeraldsOfLuck[CSlotMachineBase.ReelsCount];
        m_SpinedReels = new int[CSlotMachineBase.ReelsCount];

        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            CReelHeraldsOfLuck reel = BaseReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = reel;
        }

        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            CReelHeraldsOfLuck reel = BonusReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = reel;
        }

        // Shows the set that matches the restored bonus flag and hides the other.
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Switches which reel array m_Reels points to; visibility works by turning each symbol object
    /// of a reel on or off, not the reel itself.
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

    private void SetVisibleStatusReel(CReelHeraldsOfLuck[] ReelList, bool IsVisible)
    {
        foreach (var reel in ReelList)
            foreach (var symbol in reel.m_Symbols)
            {
                symbol.gameObject.SetActive(IsVisible);
            }
    }

    // Инициализирует выигрышные комбинации и переход к включенной игре
    private void InitPayLines()
    {
        // Each visible row has a placement counter starting at zero; the label offset methods
        // raise it on every call to spread stacked labels apart.
        m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];

        for (int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        // One CPayLine per configured line. Index i matches PayLinesConfig.GetLineCells(i) in
        // CheckPayLines, and the active lines are always the first m_ActivePayLinesCount entries.
        int payLinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[payLinesCount];

        for (int i = 0; i < payLinesCount; ++i)
        {
            CPayLine payLine = Instantiate(PayLineBase);
            payLine.Init(this, i, payLinesCount, PayLinesConfig.GetLineColor(i),
                PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX,
                PayLinesConfig.RighLabelX, true, true);
            payLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = payLine;
        }
    }

    /// <summary>
    /// Builds a new line object for each scatter win, with index 0, count 0 and the scatter flag
    /// set. Its cells are the (reel, row) grid positions of the scatters found.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine payLine = Instantiate(PayLineBase);
        payLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(),
            _Cells.ToArray(), true, PayLinesConfig.LeftLabelX,
            PayLinesConfig.RighLabelX, true, true);
        payLine.GetComponent<Transform>().SetParent(transform);
        return payLine;
    }

    // Инициализирует массив для текущих иконок
    private void InitSymbols()
    {
        // Sized [ReelsCount, SymbolsCount]; every cell starts null and is filled as symbols
        // finish.
        m_Symbols = new CSymbolHeraldsOfLuck[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
    }

    // Обратный вызов со стороная сивмолов (иконок)
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolHeraldsOfLuck _Symbol)
    {
        // Symbol indices outside 0 to SymbolsCount - 1 are ignored, so they neither fill the grid
        // nor count toward a reel being settled.
        if (_SymbolIndex < 0 || _SymbolIndex >= CSlotMachineBase.SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

        ++m_SpinedReels[_ReelIndex];

        if (_Symbol.GetSymbolType() == ESymbolTypeHeraldsOfLuck.ST_SCATTER)
        {
            m_ScatterCount += 1;
        }
        int reelsCount = m_Reels.Length;

        // This reel counts as settled once all of its visible rows have reported.
        if (m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
        {
            bool isContinueSpin = false;
            AudioClip clip;
            // Checks whether this settled reel holds at least one scatter.
            for (int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeHeraldsOfLuck.ST_SCATTER)
                {
                    isContinueSpin = true;
                    break;
                }

            }
            // reelsLeft is the number of reels still to stop after this one in the stopping
            // direction. Reading left to right with five reels, reel 1 leaves 3.
            bool isRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
            int reelsLeft = isRightToLeft ? _ReelIndex : reelsCount - 1 - _ReelIndex;
            // The scatter sound plays only if this reel holds a scatter and enough reels remain to
            // reach three. With 1 scatter so far and 1 reel left, 1 + 1 < 3, so the normal stop
            // sound plays.
            if (!isContinueSpin || m_ScatterCount + reelsLeft < 3)
            {
                clip = ReelStop;
            }
            else
            {

                clip = Scatters[m_ScatterCount - 1];
            }
            m_Audio.PlayOneShot(clip);

            if (m_CanContinueSpin)
            {
                // Once two scatters have landed, every reel still to stop spins on, each stopping
                // half a ScatterSpinTime after the previous one. Example with ScatterSpinTime 1.5
                // and this being reel 1: reels 2, 3 and 4 get 1.5, 2.25 and 3.0. Clearing
                // m_CanContinueSpin limits this to once per spin, and StopSpin clears it too.
                if (m_ScatterCount >= 2 && reelsLeft > 0)
                {
                    // Once the stop or scatter clip has finished, the bonus spin sound replaces it
                    // for the extended reels.
                    StartCoroutine(DelayAction(clip.length, () =>
                    {
                        m_Audio.Stop();
                        m_Audio.PlayOneShot(ReelSpinBonus);
                    }));

                    float time = ScatterSpinTime;
                    for (int i = 1; i <= reelsLeft; i++)
                    {
                        m_Reels[isRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(time, ScatterSpinSpeed);
                        time += ScatterSpinTime / 2;
                    }

                    m_CanContinueSpin = false;
                }
            }
        }
    }

    // Обратный вызов со стороная сивмолов (иконок)
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolHeraldsOfLuck _Symbol)
    {
        // Each stopped symbol lowers the count; when it reaches zero, scoring waits the length of
        // the stop sound so the last stop can be heard.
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

    // Обратный вызов при скрытии бонусной панели
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        // The bonus flag after this call is simply "not finished", and it is saved right away so a
        // restart resumes in the right mode.
        bool wasBonusGame = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;

        // A finished bonus sets up the post-bonus video, clears the bonus icon and starts the
        // blinking Take/Risk prompt for the bonus winnings.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeHeraldsOfLuck.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else
        {
            // When a bonus was already running, as on a retrigger, play goes through
            // OnBonusEffectFinished, which spins again or ends the bonus. When the bonus is just
            // starting, the first free spin starts here.
            if (wasBonusGame)
            {
                float timeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(timeout, () => OnBonusEffectFinished()));
            }
            else
            {
                StartSpin();
            }
        }
    }

    // Обратный вызов при удачном старте игры рискфунд
    public void OnRiskGameCardSelected()
    {
        // Take and Risk stay locked while a risk card is being resolved.
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    // Обратный вызов при окончании игры рискфунд
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        // A loss wipes the win, hides Risk and offers Close instead. A win doubles the amount, so
        // 40 becomes 80. A dead heat keeps the amount but restores Take and the waiting prompt.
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
            SavePlayerStates();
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
                SavePlayerStates();
            }
        }
    }

    public void OnRiskGameHided()
    {
        // After the risk panel closes, credits and tournament limits are checked again, and either
        // may end the game.
        CheckCredits();
        CheckTournamentsGame();
    }

    public override void ExitToLobby()
    {
        // The scene loads only after ExitTimeout, so the close sound can play. Ads are shut down
        // first when present.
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
        // Same delayed exit as ExitToLobby. "Slot1" is passed to UserManager.SetPreviorsScene
        // before the FreeCredits scene loads.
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
        // Same delayed exit as ExitToLobby, but to the tournaments menu.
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
        // Range and debounce checks are done in SetActivePayLinesCount, so stepping past 1 or the
        // number of lines does nothing.
        SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }

    public void DecActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }

    public void IncBetLine()
    {
        // Range and debounce checks are done in SetBetLineIndex, so stepping past either end of
        // BetLineConfig does nothing.
        SetBetLineIndex(m_BetLineIndex + 1);
    }

    public void DecBetLine()
    {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    // Для тестов, ------------------
    public void OnCheatBonusButtonClick()
    {
        // Test path: grants 5 free spins and opens the bonus panel using the flag from before the
        // change, then marks the bonus active, in the same way the scatter branch of HideWonEffect
        // starts a bonus.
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
        // Toggles the debug panel on and off.
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }
    // Для тестов, конец ------------

    public void OnInfoButtonClick()
    {
        // Debounced. Stops the win cycle before opening the info menu, then passes the current bet
        // and line count to its pay table.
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

    public void OnAutoButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            // With auto on, scoring leaves the spin button locked, and the end of each result
            // chains the next spin after AutoSpinTimeout.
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
        if (IsButtonClickEnabled())
        {
            // If a win cycle is still playing, the player gets Take, Risk and Spin back at once;
            // otherwise Auto is offered again.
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

    public void OnTakeButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            // An open risk panel is closed first, so taking a win can't leave the risk game
            // showing.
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
    /// Marking risk as active keeps the bet and line buttons locked in UpdateBetLineControls while
    /// the panel is open.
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
        // Returns the Take, Risk and Close buttons to their idle state and lets a pending
        // post-bonus video play.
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

        // The win is always added, but sound, display, tournament score and saving happen only for
        // a non-zero win. The credit and tournament checks that follow may end the game.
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

    // Проверяет текущее состояние средств
    private bool CheckCredits()
    {
        // Tournaments use a fixed bet and skip this check, always reporting that play can go on.
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool hasAccess = false;

        // Affordability counts the unclaimed win, so a pending win can fund the next bet.
        ObscuredInt curCredits = m_Credits + m_WinSum;

        // Steps the bet level down to the highest one affordable at the current line count, and
        // stops at level 0 even if that is too much. With levels {1, 2, 5} at level 2, 10 lines
        // and 30 credits, 50 is too much and 20 fits, so level 1 is chosen.
        for (int i = m_BetLineIndex; i >= 0; --i)
        {
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= curCredits || i == 0)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Then lowers the line count until the stake fits. With 5 credits at level 0 (a bet of 1),
        // 10 lines become 5; if no count from the current one down to 1 fits, play ends.
        for (int i = m_ActivePayLinesCount; i >= 1; --i)
        {
            if (GetBet() * i <= curCredits)
            {
                m_ActivePayLinesCount = i;
                hasAccess = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (!hasAccess)
        {
            GameOver();
        }

        return hasAccess;
    }

    // Вызываеться при окончании игры или турнира
    public void GameOver()
    {
        // Every control is disabled, and normal play shows the game-over menu while tournaments
        // report their final score.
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
        // Accepts counts from 1 to the number of pay lines. The old active lines are hidden before
        // the first _Count lines are shown, and ShowLine is told whether the info menu is visible.
        if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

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
        // Accepts indices inside BetLineConfig. It also clears any running win cycle, refreshes
        // the controls and saves the new bet level.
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

    private void UpdateBetLineControls()
    {
        // Raising lines or the bet is allowed only if the next stake fits m_Credits alone, while
        // CheckCredits also counts the pending win.
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool canIncLines = m_ActivePayLinesCount < m_PayLines.Length &&
                            GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;

        bool canIncBet = m_BetLineIndex < BetLineConfig.Length - 1 &&
                            GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;

        // Bet and line buttons stay locked during auto spin, a bonus, a win cycle, the risk game,
        // a running spin, or while a win is unclaimed.
        bool canModifyCtl = (!m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0  && m_WinSum == 0);

        IncLinesButton.interactable = canModifyCtl && canIncLines;
        IncBetLineButton.interactable = canModifyCtl && canIncBet;
        DecLinesButton.interactable = canModifyCtl && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = canModifyCtl && m_BetLineIndex > 0;

        // Lines beyond the active count are hidden, so only the first m_ActivePayLinesCount lines
        // can stay visible.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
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

        // When the controls are hidden, every pay line is hidden as well.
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
        // The pay table is refreshed only while the info menu is active, since that is the only
        // time it is shown.
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Centres the grid on the origin using integer halves. With 5 reels and 3 rows, cell (0, 0)
    /// maps to (-2 × 1.4, -1 × 1.28) = (-2.8, -1.28).
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2(
            (_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x,
            (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call uses the row's next counter value and spreads labels out from the centre in turns:
    /// counter values 0, 1, 2, 3, 4 give 0, -1, +1, -2, +2 steps, which is 0, -0.256, 0.256, -0.512
    /// and 0.512 with the default sizes.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float baseOffset = CellSize.y / LabelOnSymbol;

        int index = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex] = index + 1;
        if (index % 2 != 0)
        {
            index = -index - 1;
        }

        return (index / 2) * baseOffset;
    }

    /// <summary>
    /// Same centred, alternating spread as GetLeftLabelPositionYOffset, using the right-side
    /// counters.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float baseOffset = CellSize.y / LabelOnSymbol;

        int index = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex] = index + 1;
        if (index % 2 != 0)
        {
            index = index * -1 - 1;
        }

        return (index / 2) * baseOffset;
    }

    // Проверка выигрыша
    private void CheckPayLines()
    {
        // Every line and scatter payout is tripled during bonus spins.
        int curActiveBetRate = 1;
        if (IsBonusGameActive())
        {
            curActiveBetRate = 3;
        }
        // Effects and results from the previous spin are cleared before the new results are
        // recorded.
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int i = 0; i < m_ActivePayLinesCount; ++i)
        {
            // The "left" lists hold the run read from the first cell in the check direction and
            // pay as the first non-wild symbol. The "right" lists hold only the unbroken run of
            // leading wilds, which pays at the wild's own cost.
            List<int> leftWonIndices = new List<int>();
            List<CSymbolHeraldsOfLuck> leftWonSymbols = new List<CSymbolHeraldsOfLuck>();
            List<int> rightWonIndices = new List<int>();
            List<CSymbolHeraldsOfLuck> rightWonSymbols = new List<CSymbolHeraldsOfLuck>();

            Vector2[] payLineCells = PayLinesConfig.GetLineCells(i);

            // The line's cell array is read from its first or last entry depending on CheckType;
            // each cell holds a (reel, row) grid position.
            int reelIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : payLineCells.Length - 1;
            bool isContainWildSymbol = false;

            CSymbolHeraldsOfLuck symbol = m_Symbols[(int)payLineCells[reelIndex].x, (int)payLineCells[reelIndex].y];
            ESymbolTypeHeraldsOfLuck symbolType = symbol.GetSymbolType();
            // ST_INVALID means no paying symbol is fixed yet, which is true while the run so far
            // is all wilds.
            ESymbolTypeHeraldsOfLuck matchType = (symbolType != ESymbolTypeHeraldsOfLuck.ST_WILD) ?
                symbolType : ESymbolTypeHeraldsOfLuck.ST_INVALID;

            leftWonIndices.Add(reelIndex);
            leftWonSymbols.Add(symbol);

            // A wild in the first cell also starts the wild run and makes the line count as
            // holding a wild.
            if (symbolType == ESymbolTypeHeraldsOfLuck.ST_WILD)
            {
                rightWonIndices.Add(reelIndex);
                rightWonSymbols.Add(symbol);
                isContainWildSymbol = true;
            }

            // Left list
            for (int j = 1; j < payLineCells.Length; ++j)
            {
                // The run grows while cells match the fixed symbol or are wild. For example, WILD,
                // A, A, B fixes A on the second cell and stops at B, giving a run of 3 As that
                // holds a wild.
                int curReelIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? reelIndex + j : reelIndex - j;
                CSymbolHeraldsOfLuck nextSymbol = m_Symbols[(int)payLineCells[curReelIndex].x, (int)payLineCells[curReelIndex].y];
                ESymbolTypeHeraldsOfLuck nextSymbolType = nextSymbol.GetSymbolType();

                // Те места где включены скаттеры, приходиться на ходу менять алгоритм
                if (nextSymbolType == ESymbolTypeHeraldsOfLuck.ST_SCATTER ||
                    symbolType == ESymbolTypeHeraldsOfLuck.ST_SCATTER ||
                    (matchType != ESymbolTypeHeraldsOfLuck.ST_INVALID &&
                    matchType != nextSymbolType &&
                    nextSymbolType != ESymbolTypeHeraldsOfLuck.ST_WILD))
                {
                    // A scatter in the current or previous cell ends the run, as does a non-wild
                    // that differs from the fixed symbol.
                    break;
                }

                // The first non-wild cell fixes the paying symbol; wilds leave it as it is and
                // only mark the line for double pay.
                if (nextSymbolType != ESymbolTypeHeraldsOfLuck.ST_WILD)
                {
                    matchType = nextSymbolType;
                    symbol = nextSymbol;
                }
                else
                {
                    isContainWildSymbol = true;
                }

                // Добавляем в списки
                leftWonIndices.Add(curReelIndex);
                leftWonSymbols.Add(nextSymbol);

                // Работа с вайлд символами
                if (rightWonIndices.Count == j &&
                    nextSymbolType == ESymbolTypeHeraldsOfLuck.ST_WILD)
                {
                    // The wild run grows only while every earlier cell joined it, since its count
                    // equals j only then. Once cleared, it can't restart, because j is at least 1.
                    rightWonIndices.Add(curReelIndex);
                    rightWonSymbols.Add(nextSymbol);
                }
                else
                {
                    rightWonIndices.Clear();
                    rightWonSymbols.Clear();
                }

                symbolType = nextSymbolType;
            }

            int leftSymbolCount = leftWonIndices.Count;
            // The minimum run comes from the paying symbol; if the whole run is wild, that symbol
            // is still the first wild.
            int symbolMinSize = symbol.GetMinSize();

            int rightSymbolCount = rightWonIndices.Count;
            // The wild run has to reach the wild's own minimum size. With no wild run, the bar is
            // the reel count, which a count of zero can't meet.
            int maxReelsCount = GetReelsCount();

            if (rightSymbolCount > 0)
            {
                maxReelsCount = rightWonSymbols[0].GetMinSize();
            }

            if (leftSymbolCount >= symbolMinSize || rightSymbolCount >= maxReelsCount)
            {
                // Any wild in the run doubles the line pay. For example, a cost of 10, a bet of 2,
                // a wild and a bonus spin give 10 × 2 × 2 × 3 = 120. The wild-only payout is never
                // doubled.
                int multiply = (isContainWildSymbol) ? 2 : 1;
                int leftWinSum = symbol.GetCost(leftSymbolCount) * GetBet() * multiply * curActiveBetRate;

                int rightWinSum = 0;
                if (rightSymbolCount > 0)
                {
                    rightWinSum = rightWonSymbols[0].GetCost(rightSymbolCount) * GetBet() * curActiveBetRate;
                }

                // Only the larger of the two payouts is recorded; on a tie, the wild run is
                // recorded.
                if (leftWinSum > rightWinSum)
                {
                    float symbolShowTime = WonEffectTime;
                    EWonType wonType = EWonType.WT_BASE;
                    AudioClip wonSoundEffect = IconsWonShort[(int)symbol.GetSymbolType()];
                    if (leftSymbolCount > ShortWonEffectIconCount && leftSymbolCount < ExtraWonEffectIconCount)
                    {
                        symbolShowTime = WonEffectTime;
                        wonType = EWonType.WT_BASE;
                        wonSoundEffect = IconsWonMiddle[(int)symbol.GetSymbolType()];
                    }
                    else if (leftSymbolCount >= ExtraWonEffectIconCount)
                    {
                        symbolShowTime = ExtraWonEffectTime;
                        wonType = EWonType.WT_EXTRA;
                        wonSoundEffect = IconsWonLong[(int)symbol.GetSymbolType()];
                    }

                    // Greys the screen once, before the first win line is recorded in this check.
                    SetGreyscaleIconMode();
                    foreach (var symbolItem in leftWonSymbols)
                    {
                        symbolItem.ShowWonEffect(wonType);
                    }

                    // The recorded line keeps its payout, the pay line, the cells and symbols, how
                    // long to show it, its tier and its sound; the effect cycle plays it later.
                    m_WonLines.Add(new CWonLineHeraldsOfLuck(
                        leftWinSum, m_PayLines[i], leftWonIndices,
                        leftWonSymbols,
                        symbolShowTime, wonType,
                        m_Audio, wonSoundEffect));

                    m_WinSum += leftWinSum;
                }
                else
                {
                    SetGreyscaleIconMode();

                    // The wild-run payout takes its sound from the fixed entry 11 of each list,
                    // whatever symbol starts the line.
                    AudioClip wonSoundEffectEnd = IconsWonShort[11];

                    if (rightSymbolCount > ShortWonEffectIconCount && rightSymbolCount < ExtraWonEffectIconCount)
                    {
                        wonSoundEffectEnd = IconsWonMiddle[11];
                    }
                    else if (rightSymbolCount >= ExtraWonEffectIconCount)
                    {
                        wonSoundEffectEnd = IconsWonLong[11];
                    }


                    foreach (var symbolItem in leftWonSymbols)
                    {
                        symbolItem.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLineHeraldsOfLuck(
                        rightWinSum, m_PayLines[i],
                        rightWonIndices, rightWonSymbols,
                        WonEffectTime, EWonType.WT_BASE, m_Audio, wonSoundEffectEnd));

                    m_WinSum += rightWinSum;
                }
            }
        }

        // Проверка выигрышных скаттеров
        List<Vector2> scatterCells = new List<Vector2>();
        // Scatters are counted over the whole grid, not along pay lines; scatterIndices just
        // numbers them from 0 to count - 1.
        List<int> scatterIndices = new List<int>();
        List<CSymbolHeraldsOfLuck> scatterSymbols = new List<CSymbolHeraldsOfLuck>();

        int scatterCount = 0;

        for (int reelIndex = 0; reelIndex < CSlotMachineBase.ReelsCount; ++reelIndex)
        {
            for (int symbolIndex = 0; symbolIndex < CSlotMachineBase.SymbolsCount; ++symbolIndex)
            {
                CSymbolHeraldsOfLuck symbol = m_Symbols[reelIndex, symbolIndex];
                if (symbol.GetSymbolType() == ESymbolTypeHeraldsOfLuck.ST_SCATTER)
                {
                    scatterCells.Add(new Vector2(reelIndex, symbolIndex));
                    scatterSymbols.Add(symbol);
                    scatterIndices.Add(scatterCount++);
                }
            }
        }

        if (scatterSymbols.Count > 0)
        {
            var scatterSymbol = scatterSymbols[0];
            int scatterMinSize = scatterSymbol.GetMinSize();
            // The minimum count comes from the first scatter found.
            if (scatterMinSize <= scatterCount)
            {
                SetGreyscaleIconMode();
                CPayLine scatterLine = CreateScatterLine(scatterCells);

                // Scatter pay is scaled by the total stake, not by one line: a cost of 5, a bet of
                // 2 and 10 lines give 100.
                int scatterWinSum = scatterSymbol.GetCost(scatterCount) * GetBet() * m_ActivePayLinesCount * curActiveBetRate;

                var wonSoundEffect = (scatterCount >= 3) ? IconsWonScatterLong : IconsWonScatter;

                // Three or more scatters are recorded as a scatter-type win and lock Take and
                // Risk. Fewer are recorded as a base win and highlighted at once.
                if (scatterCount >= 3)
                {
                    m_WonLines.Add(new CWonLineHeraldsOfLuck(scatterWinSum, scatterLine,
                        scatterIndices, scatterSymbols,
                        ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, wonSoundEffect));

                    TakeButton.interactable = false;
                    RiskButton.interactable = false;
                }
                else
                {
                    m_WonLines.Add(new CWonLineHeraldsOfLuck(scatterWinSum, scatterLine,
                        scatterIndices, scatterSymbols,
                        ScatterEffectTime, EWonType.WT_BASE, m_Audio, wonSoundEffect));
                    foreach (var symbolItem in scatterSymbols)
                    {
                        symbolItem.ShowWonEffect(EWonType.WT_BASE);
                    }
                }
                m_WinSum += scatterWinSum;
            }
        }
        // The total, including any win carried from earlier steps, is displayed, sent to the
        // tournament and saved before anything else is decided.
        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // If the player can no longer afford any stake, CheckCredits has already called GameOver,
        // so nothing more is done.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // The tournament check runs only when there is no win; if the tournament can't go on, it
        // has already ended the game.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // Пробуем показать выигрышные линии
        if (m_WonLines.Count > 0)
        {
            if (!m_IsAutoSpin)
            {
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);
            }
            // A new set of wins starts its first cycle with each line's full show time.
            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();
        }
        else
        {
            // With no win, a bonus moves straight on to its next spin or its end, and auto spin
            // takes the (zero) win and schedules the next spin.
            if (m_IsBonusGameActive)
            {
                float timeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(timeout, () => OnBonusEffectFinished()));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();
                StartCoroutine(DelayAction(AutoSpinTimeout, () => StartSpin()));
            }
        }
    }

    private void SetGreyscaleIconMode()
    {
        // Для эффектов отладки
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            // Symbols are greyed only in the greyscale effect mode and only before the first win
            // line of this check is recorded; empty cells are skipped.
            if (m_WonLines.Count == 0)
            {
                for (int i = 0; i < m_Symbols.GetLength(0); ++i)
                {
                    for (int j = 0; j < m_Symbols.GetLength(1); ++j)
                    {
                        CSymbolHeraldsOfLuck symbol = m_Symbols[i, j];
                        if (symbol != null)
                        {
                            symbol.SetGrayScaleMode();
                        }
                    }
                }
            }
        }
    }

    // Показывает все выигрышные эффекты
    private void ShowAllWonEffects()
    {
        // Starts the cycle at the first recorded line and pauses the bonus background sound so the
        // win sounds can be heard.
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0.0f;
        m_WonLinesIndex = 0;
        if (m_IsBonusGameActive)
            m_BonusBackAudio.Pause();
        ShowWonEffect();
    }

    private void HideAllWonEffects()
    {
        // Stops any playing win sound, resets every pay line and symbol, and ends the effect of
        // each recorded line. The null check covers calls made before Init creates the list.
        if (m_Audio.isPlaying)
            m_Audio.Stop();
        // Скрываем линии и иконки
        foreach (var payLine in m_PayLines)
        {
            payLine.HideOutLines();
            payLine.SetLabelBaseColor();
        }

        for (int i = 0; i < m_Symbols.GetLength(0); ++i)
        {
            for (int j = 0; j < m_Symbols.GetLength(1); ++j)
            {
                CSymbolHeraldsOfLuck symbol = m_Symbols[i, j];
                if (symbol != null)
                {
                    symbol.SetBaseColor();
                    symbol.HideWonEffect();
                }
            }
        }
        if (m_WonLines != null)
            foreach (var wonLine in m_WonLines)
            {
                wonLine.HideWonEffect(false);
            }
    }

    private void ShowWonEffect()
    {
        // Expects at least one recorded line and a valid index; both callers ensure this.
        SetDarkColor();
        CWonLineHeraldsOfLuck wonLine = m_WonLines[m_WonLinesIndex];
        // The first cycle uses each line's own show time; later cycles use
        // WonEffectShowSecondTime.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? wonLine.GetShowTime() : WonEffectShowSecondTime;
        // Before a scatter line is shown, every symbol's own win effect is cleared.
        if (wonLine.IsScatter())
        {
            for (int i = 0; i < m_Symbols.GetLength(0); ++i)
            {
                for (int j = 0; j < m_Symbols.GetLength(1); ++j)
                {
                    m_Symbols[i, j].HideWonEffect();
                }
            }
        }
        wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    private void HideWonEffect()
    {
        m_WonEffectTime = 0.0f;
        // Whether the line just shown is a scatter is read before moving on. The scatter line is
        // recorded last, so at the end of a cycle this tells whether a scatter win was present.
        bool scatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        ++m_WonLinesIndex;
        
        // The rest runs only when the last line has been shown.
        if (m_WonLinesIndex >= m_WonLines.Count)
        {
            m_IsWonEffectEnabled = false;
            bool isWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (var payLine in m_PayLines)
            {
                payLine.HideOutLines();
                payLine.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            // A scatter win starts or extends the bonus: 10 new spins when entering, or 3 left
            // plus 10 giving 13 on a retrigger. The panel is shown with the flag from before the
            // change, and then the flag is set.
            if (scatter)
            {
                SetDarkColor();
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
            else if (m_IsBonusGameActive)
            {
                float timeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(timeout, () => OnBonusEffectFinished()));
            }
            else if (m_IsAutoSpin)
            {
                // Auto spin takes the win, and the next spin is scheduled only if the tournament,
                // when active, can go on.
                TakeWin();
                if (CheckTournamentsGame())
                {
                    StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                        { StartSpin(); }));
                }
            }
            else
            {
                // Manual play loops the cycle with the shorter show time; after the first cycle
                // only, the blinking Take/Risk prompt starts.
                ShowAllWonEffects();
                if (isWonEffectShowFirstTime)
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

    private void SetDarkColor()
    {
        // Для эффектов отладки
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            for (int i = 0; i < m_Symbols.GetLength(0); ++i)
            {
                for (int j = 0; j < m_Symbols.GetLength(1); ++j)
                {
                    m_Symbols[i, j].SetDarkColor();
                }
            }
        }

        // Labels are always dimmed. Symbols are dimmed only in the ET_DarkColor effect mode.
        foreach (var payLine in m_PayLines)
        {
            payLine.SetLabelDarkColor();
        }
    }

    private void FinishBonusGame()
    {
        // Shows the bonus panel in its finished mode, zeroes the free spins and offers Take and
        // Risk for the bonus winnings.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        // WaitForSeconds uses scaled game time, and the callback runs in a later frame; the
        // coroutine ends if this object is disabled or destroyed.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    private float CheckBonusGameIcon()
    {
        // Saves the state and returns a zero delay, so callers go on to OnBonusEffectFinished
        // without extra wait.
        SavePlayerStates();
        return 0;
    }

    private void OnBonusEffectFinished()
    {
        // With no free spins left, the bonus ends; otherwise the next free spin starts.
        if (m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
        }
        else
        {
            StartSpin();
        }
    }

    // Проигрывает эффект ожидания нажатия клавиши
    private void PlayWaitingTakeWon()
    {
        // Take and Risk become clickable before the blinking starts.
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    // Проигрывает эффект ожидания нажатия клавиши, для выбора момента окончания игры
    private void PlayWaitingEffect()
    {
        // Schedules four sprite swaps at 0, 0.5, 1.0 and 1.5 s of the 2 s period. Even steps light
        // Take and dim Risk, and odd steps do the reverse. It then plays the prompt sound and
        // schedules itself again, and the loop ends once m_IsWaitingEnabled is false.
        if (m_IsWaitingEnabled)
        {
            float curTime = 0f;
            const int kWaitingIterations = 4;

            for (int i = 0; i < kWaitingIterations; ++i)
            {
                curTime = (PlayWaitingEffectTime / kWaitingIterations) * i;
                bool isTakeEnabled = i % 2 == 0;
                StartCoroutine(DelayAction(curTime, () => SetTakeRiskButtonSprite(isTakeEnabled, !isTakeEnabled)));
            }

            m_Audio.PlayOneShot(WaitingTakeWon);
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => PlayWaitingEffect()));
        }
    }

    // Отключает эффект ожидания нажатия кнопок
    private void StopWaitingEfect()
    {
        // Both sprites are reset to enabled while the flag is still true, because
        // SetTakeRiskButtonSprite does nothing once it is cleared. Swaps already scheduled become
        // no-ops for the same reason.
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        // Sprites are changed only while the waiting prompt is active.
        if (m_IsWaitingEnabled)
        {
            TakeButton.image.sprite = (_IsTakeEnabled) ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = (_IsRiskEnabled) ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    public override void SavePlayerStates()
    {
        // Normal play writes the bonus keys to ObscuredPrefs and passes lines, bet, win and
        // credits to UserManager. A tournament passes only the win and bonus state to the
        // tournament game.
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

    public int GetWinSum()
    {
        return m_WinSum;
    }

    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    public int GetBetByIndex(int BetIndex)
    {
        // In tournaments, every index gives the tournament bet. Otherwise, the index must be
        // inside BetLineConfig.
        if (!m_IsTournamentActive)
        {
            return BetLineConfig[BetIndex];
        }
        else
        {
            return m_TournamentBet;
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

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeHeraldsOfLuck _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeHeraldsOfLuck GetBonusIconType()
    {
        // Converts back from the stored int; -1 is not checked here.
        return (ESymbolTypeHeraldsOfLuck)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    private void LoadPlayerStates()
    {
        // The tournament flag decides where everything else comes from.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            // Each value falls back to a default when its key is absent. The line count is always
            // set to UserManager.MaxLines rather than restored.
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
            CCurrentTournamentData currentTournament = UserManager.Instance.GetCurrentTournament();

            // Tournament sessions start with default credits and bet level 0 at the tournament's
            // fixed bet. The win and bonus state come from the saved tournament, and its ID,
            // score, spin count and time left go to the tournament game.
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = currentTournament.m_Bet;
            m_WinSum = currentTournament.m_WinSum;
            m_IsBonusGameActive = currentTournament.m_IsBonusGameActive;
            m_BonusIconType = currentTournament.m_BonusIconType;
            m_BonusSpinCount = currentTournament.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(currentTournament.m_ID, currentTournament.m_Score,
                currentTournament.m_SpinCount, currentTournament.m_TimeLeft);
        }
    }

    private void TryShowVideoAds()
    {
        // Shows at most one video per finished bonus, because the flag is cleared before the ad is
        // requested.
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
        // Each allowed click resets the timer, so clicks are accepted at most once every
        // ButtonDisabledTime (0.3 s) and checking the timer counts as a click.
        if (m_ButtonDisabledTimeout >= ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout = 0f;
            return true;
        }

        return false;
    }

    // Функции для работы с турнирами
    private void SetTournamentsWin(int _Win)
    {
        // Does nothing outside tournaments.
        if (m_IsTournamentActive)
        {
            m_TournamentGame.SetWin(_Win);
        }
    }

    private void AddTournamentsScore(int _Score)
    {
        // Does nothing outside tournaments.
        if (m_IsTournamentActive)
        {
            m_TournamentGame.AddScore(_Score);
        }
    }

    private bool CheckTournamentsGame()
    {
        // Ends the game and stops auto spin only when a tournament is active, no bonus is running
        // and the tournament can't go on; otherwise it returns true.
        if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
        {
            m_IsAutoSpin = false;
            GameOver();
            return false;
        }

        return true;
    }

    // Проверка окончания таймера игровой сессии турнира
    public override void OnTournamentTimeFinushed()
    {
        // Допустимо окончание турнира только при остановке барабанов
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            // The index test passes only when the last scoring recorded no win lines, since the
            // index is reset to 0 whenever it reaches the count.
            CheckTournamentsGame();
        }
    }
}
