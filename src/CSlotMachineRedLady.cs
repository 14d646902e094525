/*
 * Runs one slot machine scene: it spins the active reel set, collects each landed symbol into a
 * reel-by-row grid through the reels' callbacks, and pays matching runs on the active pay lines
 * plus ST_WILD symbols counted anywhere as scatters. A spin goes StartSpin, then OnSymbolFinished
 * per symbol and OnSymbolStopped until its counter reaches zero, then CheckPayLines after the stop
 * clip. Update times each won line while HideWonEffect steps through them and picks what follows:
 * free-spin bonus, bonus-icon expansion, auto spin or another display pass. Credits, win, bet and
 * bonus state are persisted by SavePlayerStates, through ObscuredPrefs and UserManager or, in a
 * tournament, the tournament game.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;

//---------------------------------------------------------------------
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineRedLady : CSlotMachineBase
{
    /// <summary>
    /// World-space width and height of one reel cell; CoordToPos spaces the grid by it and the
    /// label offsets step by CellSize.y / LabelOnSymbol.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.42f, 1.28f);

    /// <summary>
    /// CPT_RightToLeft reverses three things: which reel starts first, which reels count as still
    /// to stop for scatter anticipation, and the direction each pay line is read. Any other value
    /// reads left to right.
    /// </summary>
    public ECheckPayLinesType CheckType;

    //DEFAULT SETTINGS
    public int DefaultCredits = 1000;
    /// <summary>
    /// SpinSpeed and SpinTime go to every reel's StartSpin; GetSpinSpeed exposes the speed.
    /// </summary>
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    /// <summary>
    /// Speed and base duration of the extended spin given to the remaining reels once two scatters
    /// have landed; see OnSymbolFinished.
    /// </summary>
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Inclusive lower and exclusive upper bound of the random reel offset (Unity's integer
    /// Random.Range), so the defaults give -5 to 4. Start replaces both with values from
    /// UserManager.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent chance per reel, in a bonus spin, of keeping the raw random offset; on the other
    /// draws the offset goes through GetSpinOffsetWithoutScatter. With 2, only draws 0 and 1 of
    /// 0–99 keep it. Start overwrites this from UserManager.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Bet index used when no BetIndex key is saved.
    /// </summary>
    public int DefaultBetIndex = 0;
    /// <summary>
    /// Seconds after a manual base-game spin starts before Update reveals the stop button.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;
    /// <summary>
    /// Free spins granted when a scatter win finishes displaying; it replaces the count in the base
    /// game and is added to it during a bonus.
    /// </summary>
    public int BonusSpinCount = 10;
    /// <summary>
    /// Gap between successive icon conversions in CheckBonusGameIcon.
    /// </summary>
    public float BonusSetingIconTimeout = 0.25f;
    /// <summary>
    /// Gap between successive bonus pay-line displays in CheckBonusGameIcon, and the wait before
    /// the converted icons start their effect.
    /// </summary>
    public float BonusPlayEffectTimeout = 0.3f;
    /// <summary>
    /// Wait before the next automatic spin.
    /// </summary>
    public float AutoSpinTimeout = 0.5f;
    /// <summary>
    /// Wait before a scene change so the BackClose clip can play.
    /// </summary>
    public float ExitTimeout = 1.0f;
    //------------------

    //UPLOADING DATA
    public CReelRedLady[] BaseReel;
    /// <summary>
    /// One reel per index for the base game and for the bonus game; InitReels reads the first
    /// ReelsCount entries of each and SetCurrentReel shows one set at a time.
    /// </summary>
    public CReelRedLady[] BonusReel;
    /// <summary>
    /// Prefab cloned once per configured pay line and once more for every scatter win.
    /// </summary>
    public CPayLine PayLineBase;
    public static int LabelOnSymbol = 5;
    /// <summary>
    /// Source of line cells, colours and label X positions; each line's cells are (reel, row) pairs
    /// that index m_Symbols directly.
    /// </summary>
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
    /// <summary>
    /// Sprites swapped by the waiting blink on Take and Risk.
    /// </summary>
    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;
    /// <summary>
    /// Per-line bet for each bet index; outside a tournament GetBet reads it at m_BetLineIndex, so
    /// the index must stay within its length.
    /// </summary>
    public int[] BetLineConfig;
    public CBonusGameRedLady m_BonusGame;
    public CRiskGameRedLady m_RiskGame;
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
    /// <summary>
    /// Object whose AudioSource plays button clicks; Start stores it in m_ButtonsAudio.
    /// </summary>
    public GameObject ButtonsAudio;
    /// <summary>
    /// Scatter landing clips indexed by scatter count minus one.
    /// </summary>
    public List<AudioClip> Scatters;
    /// <summary>
    /// Line win clips indexed by the paying symbol's type value: the short list for runs under
    /// m_ExtraWonEffectIconCount symbols, the long list at or above it. Short entry 0 also plays
    /// for every wild line win.
    /// </summary>
    public List<AudioClip> IconsWonShort;
    public List<AudioClip> IconsWonLong;
    public AudioClip IconsWonScatter;
    public AudioClip IconsWonBonus;
    public AudioClip IconsSetBonus;
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    public AudioClip WaitingTakeWon;
    /// <summary>
    /// Its AudioSource carries the bonus background music, paused while wins display and resumed
    /// after each pass during a bonus.
    /// </summary>
    public GameObject BonusBackgroundGroup;
    /// <summary>
    /// Optional; each use is null-checked.
    /// </summary>
    public CAdsSystem m_AdsSystem;
    public GameObject DebugPanel;
    //------------------

    //MAIN DATA
    private CReelRedLady[] m_Reels;
    /// <summary>
    /// m_Reels points at either the base or the bonus array, chosen by SetCurrentReel; StartSpin,
    /// StopSpin and the scatter extension all go through it.
    /// </summary>
    private CReelRedLady[] m_Reels_Base;
    private CReelRedLady[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Landed symbols indexed [reel, row]; entries stay null until the first spin fills them, which
    /// is why HideAllWonEffects and SetGreyscaleIconMode skip nulls.
    /// </summary>
    private CSymbolRedLady[,] m_Symbols;
    /// <summary>
    /// Symbols still to report a stop in the current spin; zero or below means the reels are idle,
    /// which UpdateBetLineControls and OnTournamentTimeFinushed test.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per-reel count of visible symbols reported by OnSymbolFinished; reaching SymbolsCount marks
    /// that reel as landed.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters that hand out successive label offsets; they are only zeroed in
    /// InitPayLines.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    /// <summary>
    /// Wins of the last evaluation in display order; a scatter win, if any, is always appended
    /// last. m_WonLinesIndex is the one currently displayed.
    /// </summary>
    private List<CWonLineRedLady> m_WonLines;
    private int m_WonLinesIndex;
    /// <summary>
    /// True for the first display pass after an evaluation, which uses each line's own show time;
    /// later passes use m_WonEffectShowSecondTime.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Seconds since the last accepted click; Update grows it until it reaches
    /// m_ButtonDisabledTime, and IsButtonClickEnabled compares and resets it.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    /// <summary>
    /// Time spent on the current won line, compared against m_EffectTimeout in Update.
    /// </summary>
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    /// <summary>
    /// Obscured values from the anti-cheat library; they convert implicitly to int, as the
    /// arithmetic throughout relies on.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;
    /// <summary>
    /// While set, Update counts m_ShowStopSpinButtonTime up to ShowStopSpinButtonTimeOut and then
    /// shows the stop button once.
    /// </summary>
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    /// <summary>
    /// Minimum seconds between accepted clicks.
    /// </summary>
    private float m_ButtonDisabledTime = 0.3f;
    private float m_WonEffectShowSecondTime = 1f;
    /// <summary>
    /// First-pass show time per won line: m_WonEffectTime_ for runs shorter than
    /// m_ExtraWonEffectIconCount symbols, m_ExtraWonEffectTime_ for longer ones,
    /// m_ScatterEffectTime for a scatter win.
    /// </summary>
    private float m_WonEffectTime_ = 2f;
    private float m_ExtraWonEffectTime_ = 4f;
    private float m_ScatterEffectTime = 6f;
    private int m_ExtraWonEffectIconCount = 5;
    private ObscuredBool m_IsBonusGameActive;
    /// <summary>
    /// Symbol type value of the bonus icon; -1 when none was saved.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    /// <summary>
    /// Free spins left; StartSpin decrements it during a bonus.
    /// </summary>
    private ObscuredInt m_BonusSpinCount;
    /// <summary>
    /// Set when a bonus ends so that the next Take or risk close shows one video ad.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    /// <summary>
    /// ST_WILD symbols landed so far in this spin, counted as each symbol reports; it picks the
    /// scatter clips and triggers the spin extension.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// Allows the scatter spin extension; StartSpin sets it, and the extension itself or StopSpin
    /// clears it.
    /// </summary>
    private bool m_CanContinueSpin;
    /// <summary>
    /// While true, the waiting blink re-arms itself and SetTakeRiskButtonSprite applies sprites.
    /// </summary>
    private bool m_IsWaitingEnabled;
    /// <summary>
    /// Handle of the pending re-arm coroutine, kept so StopWaitingEfect can cancel it.
    /// </summary>
    private Coroutine m_WaitingEffect;
    private float m_PlayWaitingEffectTime = 2.0f;
    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;
    /// <summary>
    /// Chooses how non-winning icons are dimmed: ET_Grayscale greys the grid when an evaluation
    /// records its first win, ET_DarkColor darkens it whenever a won line is shown.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    //TOURNAMENT DATA
    public ObscuredBool m_IsTournamentActive;
    /// <summary>
    /// m_IsTournamentActive, loaded from ObscuredPrefs, moves bet, credit checks, saving and spin
    /// accounting over to the tournament game.
    /// </summary>
    public CTournamentGame m_TournamentGame;
    /// <summary>
    /// Fixed per-line bet in a tournament; LoadPlayerStates replaces it with the current
    /// tournament's bet.
    /// </summary>
    private int m_TournamentBet = 10;

    //--------------------------------------------------------------------
    private void Start()
    {
        // Ads are optional here and in every exit path.
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Keeps the screen awake for the whole scene.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;           // VSync must be disabled
        // Runs at 10 fps while loading; Init switches to vSync 1 and 40 at its end. Unity ignores
        // targetFrameRate while vSyncCount is non-zero, hence vSync is turned off first.
        Application.targetFrameRate = 10;

        // Set aspect for cameras
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        // m_Audio plays spin, stop, win and risk sounds; stopping it also cuts any one-shot still
        // playing on it.
        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Values from UserManager override the inspector values for the random offset range and
        // the bonus scatter chance.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;

        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        LoadPlayerStates();
        Init();
    }

    //--------------------------------------------------------------------
    private void Init()
    {
        // Pay lines, reels and the empty symbol grid must exist before the sub-games start and
        // before SetBaseGameControlsVisible and UpdateBetLineControls touch m_PayLines.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // Tournament mode hides the base bet and credit controls and every pay line.
        SetBaseGameControlsVisible(m_IsTournamentActive ? false : true);

        // Resumes a saved bonus: with spins left the bonus UI reloads and a spin starts at once;
        // with none the flag is cleared and the base reels replace the bonus reels that InitReels
        // chose.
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

        // A win left over from the previous session is credited on load, unless a bonus is still
        // running and owns it.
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
        // Skipped in a bonus because free spins cost no credits.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        m_WonLines = new List<CWonLineRedLady>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    //--------------------------------------------------------------------
    private void Update()
    {
        // Debounce timer; it stops growing once it reaches m_ButtonDisabledTime.
        if (m_ButtonDisabledTimeout < m_ButtonDisabledTime)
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

        // Each won line stays on screen for m_EffectTimeout; HideWonEffect then moves on to the
        // next.
        if (m_IsWonEffectEnabled)
        {
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout)
            {
                HideWonEffect();
            }
        }
    }

	//--------------------------------------------------------------------
	public void StartSpin()
	{
        // Clears the previous spin's scatter tally and win display before the reels move.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
                              
        // Only base-game spins cost credits, bet × lines, e.g. 5 × 20 = 100. Bonus spins spend one
        // free spin, and tournament spins are counted by the tournament game.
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

        // Spin stays locked until CheckPayLines re-enables it.
        SpinButton.interactable = false;

        // The stop button and Auto appear only on manual base-game spins; Update reveals the stop
        // button after ShowStopSpinButtonTimeOut.
        if (!m_IsAutoSpin && m_IsBonusGameActive == false)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int ReelsCount = m_Reels.Length;

        for (int i = 0; i < ReelsCount; i++)
        {
            // With CPT_RightToLeft reels start from the highest index. Loop position i sets the
            // start delay: ReelDelayTime × i gives 0, 0.4, … 1.6 s for 5 reels.
            var ReelIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft ? ReelsCount - 1 - i : i);
            // Unity's integer Random.Range excludes RandMax.
            int SpinOffset = Random.Range(RandMin, RandMax);
            if (m_IsBonusGameActive)
            {
                if (Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
                {
                    SpinOffset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(SpinOffset);
                }
            }
            // The reels' StartSpin return values are summed; OnSymbolStopped counts one down per
            // stopped symbol and ends the spin at zero.
            m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
            // m_SpinedReels is cleared by loop position, which still covers every reel once.
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        // Saves after the bet is taken, so the deduction and the new bonus count persist even if
        // the scene closes mid-spin.
        SavePlayerStates();
        if (m_IsBonusGameActive == false)
        {
            // Bonus spins rely on the bonus background music instead of the spin clip.
            m_Audio.PlayOneShot(ReelSpin);
        }
	}

    //--------------------------------------------------------------------
    public void StopSpin()
    {      
        // Clearing m_CanContinueSpin keeps a scatter extension from starting; then every reel's
        // StopSpin is called.
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;
        
        foreach (var Reel in m_Reels)
        {
            Reel.StopSpin();
        }
    }

    //--------------------------------------------------------------------
    public float GetSpinSpeed()
    {
        return SpinSpeed;
    }

    //--------------------------------------------------------------------
    public Vector2 GetCellSize()
    {
        return CellSize;
    }

    //--------------------------------------------------------------------
    public int GetReelsCount()
    {
        return ReelsCount;
    }

    //--------------------------------------------------------------------
    public int GetWinSum()
    {
        return m_WinSum;
    }

    //--------------------------------------------------------------------
    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    //--------------------------------------------------------------------
    public int GetBetByIndex(int BetIndex)
    {
        // In a tournament every index maps to m_TournamentBet, so the bet index has no effect
        // there.
        if (m_IsTournamentActive == false)
        {
            return BetLineConfig[BetIndex];
        }
        else
        {
            return m_TournamentBet;
        }
    }

    //--------------------------------------------------------------------
    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    //--------------------------------------------------------------------
    public void SetBonusIconType(ESymbolTypeRedLady _BonusType)
    {   
        m_BonusIconType = (int)_BonusType;
    }

    //--------------------------------------------------------------------
    public ESymbolTypeRedLady GetBonusIconType()
    {
        // m_BonusIconType is an ObscuredInt, so it goes through int before the enum cast.
        return (ESymbolTypeRedLady)(int)m_BonusIconType;
    }

    //--------------------------------------------------------------------
    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    //--------------------------------------------------------------------
    private void InitReels()
    {
        // Both arrays hold ReelsCount reels, so BaseReel and BonusReel need at least that many
        // entries.
        m_Reels_Base = new CReelRedLady[ReelsCount];
        m_Reels_Bonus = new CReelRedLady[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        //Инициализация базовых роликов
        for (int i = 0; i < ReelsCount; i++)
        {
            CReelRedLady Reel = BaseReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            // Starts each reel at a random position so the first screen varies.
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = Reel;
        }

        //Инициализация бонусных роликов
        for (int i = 0; i < ReelsCount; i++)
        {
            CReelRedLady Reel = BonusReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = Reel;
        }

        // Shows the reel set matching the loaded bonus state.
        SetCurrentReel(m_IsBonusGameActive);
    }

    //--------------------------------------------
    public void SetCurrentReel(bool IsBonusGameActive)
    {
        // Switches which array m_Reels points to and hides the other set's symbols; m_Symbols
        // keeps what the previous set reported until the next spin overwrites it.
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

    //--------------------------------------------
    private void SetVisibleStatusReel(CReelRedLady[] ReelList, bool IsVisible)
    {
        // Toggles each symbol's GameObject, not the reel itself.
        foreach (CReelRedLady Reel in ReelList)
        {
            foreach (CSymbolRedLady Symbol in Reel.m_Symbols)
            {
                Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    //--------------------------------------------------------------------
    private void InitPayLines()
    {
        // One offset counter per row, shared by every pay line label on that side.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for (int i = 0; i < SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        // Every configured line gets a CPayLine now; only the first m_ActivePayLinesCount are
        // shown, and UpdateBetLineControls hides the rest.
        int LinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[LinesCount];

        //Инициализация обычных линий
        for (int i = 0; i < LinesCount; i++)
        {
            var PayLine = Instantiate(PayLineBase);
            PayLine.Init(this, i, LinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            PayLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = PayLine;
        }
    }

    //--------------------------------------------------------------------
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        // Builds a new line through the scatter cells for each scatter win, coloured with the
        // scatter colour and created with the scatter flag set.
        var ScatterPayLine = Instantiate(PayLineBase);
        ScatterPayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        ScatterPayLine.GetComponent<Transform>().SetParent(transform);

        return ScatterPayLine;
    }

    //--------------------------------------------------------------------
    private void InitSymbols()
    {
        // Empty grid; OnSymbolFinished fills it during the first spin.
        m_Symbols = new CSymbolRedLady[ReelsCount, SymbolsCount];
    }

    //--------------------------------------------------------------------
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolRedLady _Symbol)
    {
        // Symbols outside the visible rows are ignored and do not count toward the reel landing.
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

        m_SpinedReels[_ReelIndex]++;

        // Counted as each symbol reports, so the tally grows in landing order.
        if (_Symbol.GetSymbolType() == ESymbolTypeRedLady.ST_WILD)
        {
            m_ScatterCount++;
        }

        var ReelCount = m_Reels.Length;

        // Runs once per reel, when its last visible row has reported.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool IsScatter = false;
            for (int i = 0; i < SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeRedLady.ST_WILD)
                {
                    IsScatter = true;
                    break;
                }
            }

            // The scatter clip plays only if this reel holds a scatter and three are still
            // reachable. Reachable means the count so far plus the reels still to stop.
            // Example: with 5 reels, reel 1 with count 1 gives 1 + 3 = 4, which plays Scatters[0].
            // Reel 4 with count 1 gives 1, which plays ReelStop. Scatters needs a clip for each
            // count this can reach.
            var ReelsLeft = (CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex : ReelCount - _ReelIndex - 1);
            var Clip = (IsScatter == true && m_ScatterCount + ReelsLeft >= 3 ? Scatters[m_ScatterCount - 1] : ReelStop);

            m_Audio.PlayOneShot(Clip);
             
            // Two scatters with reels still to land extend every reel still to stop. Each extension
            // is half a ScatterSpinTime longer than the last: 1.5, 2.25, 3.0 s. Clearing
            // m_CanContinueSpin limits this to once per spin. StopSpin also blocks it.
            if (m_CanContinueSpin == true && m_ScatterCount >= 2 && ReelsLeft > 0)
            {       
                // After the scatter or stop clip ends, m_Audio is stopped and the bonus spin sound
                // starts.
                StartCoroutine(DelayAction(Clip.length, delegate ()
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));
                float TempSpinTime = ScatterSpinTime;
                for (int i = 1; i <= ReelsLeft; i++)
                {
                    // Reels further along the spin direction get longer extensions.
                    m_Reels[(CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex - i : _ReelIndex + i)].ContinueSpin(TempSpinTime, ScatterSpinSpeed);
                    TempSpinTime += ScatterSpinTime / 2;
                }

                m_CanContinueSpin = false;
            }
        }
    }

    //--------------------------------------------------------------------
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolRedLady _Symbol)
    {
        // Counts the spin's reported symbols down; the last one ends the spin.
        m_SpinedSymbolsCount--;

        if (m_SpinedSymbolsCount <= 0)
        {           
            m_Audio.Stop();

            // Waits one ReelStop clip so the final stop sound finishes, then evaluates and clears
            // the stop button.
            StartCoroutine(DelayAction(ReelStop.length, delegate ()
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }

    //-------------------------------------------
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        // When _IsBonusGameFinished is false the bonus stays active; otherwise it ends here and
        // the state is saved at once.
        bool WasBonusGameActive = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Auto spin is switched off whenever the bonus panel closes.
        m_IsAutoSpin = false;

        // On finish the bonus icon is cleared, the next Take or risk close shows a video, and Take
        // and Risk start blinking.
        if (_IsBonusGameFinished == true)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeRedLady.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else
        {
            // A retrigger during a running bonus first plays the bonus-icon expansion on the
            // current grid and spins after its returned delay; a fresh bonus spins at once.
            if (WasBonusGameActive == true)
            {
                float Delay = CheckBonusGameIcon();
                StartCoroutine(DelayAction(Delay, delegate ()
                {
                    StartSpin();
                }));
            }
            else
            {
                StartSpin();
            }
        }
    }

    //---------------------------------------------
    public void OnRiskGameCardSelected()
    {
        // Locks Take and Risk while a card choice resolves; OnRiskGameFinished unlocks them.
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    //---------------------------------------------
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true;

        // A loss zeroes the win and leaves only the close button.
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
            // A win doubles the sum, e.g. 150 becomes 300; a dead heat keeps it unchanged. In both
            // cases Take is re-enabled and starts blinking.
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

    //---------------------------------------------
    public void OnRiskGameHided()
    {
        // Re-checks affordability and the tournament after the risk panel closes.
        CheckCredits();
        CheckTournamentsGame();
    }

    //---------------------------------------------
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        // Waits ExitTimeout so the BackClose clip can play, and shuts ads down before the scene
        // changes.
        StartCoroutine(DelayAction(ExitTimeout, delegate ()
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            SceneManager.LoadScene("Lobby");
        }));
    }

    //---------------------------------------------
    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, delegate ()
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
        }));
    }

    //----------------------------------------------
    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, delegate ()
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    //-------------------------------------------
    public void IncActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }

    //-------------------------------------------
    public void DecActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }

    //-------------------------------------------
    public void IncBetLine()
    {
        SetBetLineIndex(m_BetLineIndex + 1);
    }

    //-------------------------------------------
    public void DecBetLine()
    {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    //-------------------------------------------
    public void OnCheatBonusButtonClick()
    {
        // Debug entry into the bonus with 5 free spins. ShowPanel gets the flag from before it is
        // set, the same order as the scatter path in HideWonEffect.
        m_BonusSpinCount = 5;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
        if (m_IsTournamentActive == true && m_IsBonusGameActive == false)
        {
            m_TournamentGame.SetUIVisible(false, true);
        }
        m_IsBonusGameActive = true;
    }
    public void OnCheatSwitchEffectButtonClick()
    {
        // Shows or hides the debug panel.
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    //-------------------------------------------
    public void OnInfoButtonClick()
    {
        if (IsButtonClickEnabled() == true)
        {
            // The win display cycle is stopped before the info menu opens.
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();
            m_MenuInfo.ShowInfoMenu();
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(InfoClose);
        }
    }

    //-------------------------------------------
    public void OnAutoButtonClick()
    {
        if (IsButtonClickEnabled() == true)
        {
            // Only sets the flag; the next spin is scheduled by CheckPayLines or HideWonEffect
            // once the current spin resolves, and both of those also take the win first.
            m_IsAutoSpin = true;
            AutoButton.gameObject.SetActive(false);
            StopAutoButton.gameObject.SetActive(true);
            SpinButton.interactable = false;

            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;
            m_ButtonsAudio.PlayOneShot(AutoStart);
        }
    }

    //-------------------------------------------
    public void OnStopAutoButtonClick()
    {
        if(IsButtonClickEnabled() == true)
        {
            m_IsAutoSpin = false;
            // During a win display the auto path had left Take and Risk hidden and Spin locked, so
            // they are restored here; otherwise Auto simply returns.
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

    //-------------------------------------------
    public void OnTakeButtonClick()
    {
        if (IsButtonClickEnabled() == true)
        {
            // Closes an open risk game first, then credits the current win.
            if(m_IsRiskGameActive == true)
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

    //-------------------------------------------
    public void OnRiskButtonClick()
    {
        // Not debounced. Stops the blink and the win display before the risk panel opens; Risk
        // stays locked until OnRiskGameFinished.
        m_IsRiskGameActive = true;
        StopWaitingEfect();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        RiskButton.interactable = false;
        m_RiskGame.ShowPanel();
    }

    //-------------------------------------------
    public void OnCloseRiskButtonClick()
    {
        // Closing credits nothing: after a loss the win is already zero, and the Take path credits
        // the win itself right after this call.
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

    //---------------------------------------------
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        // Moves the whole win into credits; sound, text, tournament score and saving only run for
        // a non-zero win.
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

        // Afterwards bet and lines may shrink to what the new balance covers, or the game ends.
        CheckCredits();
        CheckTournamentsGame();
    }

    //---------------------------------------------
    private bool CheckCredits()
    {
        // Tournament credits are not checked.
        if(m_IsTournamentActive == true)
        {
            return true;
        }

        bool IsCheck = false;

        // The pending win counts as spendable here.
        int TotalCredits = m_Credits + m_WinSum;

        // First lowers the bet index until bet × lines fits, stopping at index 0 regardless; then
        // lowers the line count until it fits, ending the game if even one line does not. Example:
        // balance 30, bets {1, 2, 5} at index 2, 10 lines: 50 is too much, 20 fits at index 1, and
        // the 10 lines stay.
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= TotalCredits)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= TotalCredits)
            {
                m_ActivePayLinesCount = i;
                IsCheck = true;
                break;
            }
        }
        // Also hides any lines beyond the new count.
        UpdateBetLineControls();

        if (IsCheck == false)
        {
            GameOver();
            return false;
        }

        return true;
    }

    //-------------------------------------------
    public void GameOver()
    {
        // Locks every control; outside a tournament the game-over menu opens, inside one the
        // tournament ends and its score is shown.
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

    //-------------------------------------------
    private void SetActivePayLinesCount(int _Count)
    {
        // Debounced; the click is consumed even when the count falls outside 1..m_PayLines.Length
        // and is rejected.
        if(IsButtonClickEnabled() == true)
        {
            if (_Count < 1 || _Count > m_PayLines.Length)
            {
                return;
            }

            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

            // Hides the old set before showing the new one, so shrinking the count leaves no stray
            // lines.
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

    //-------------------------------------------
    private void SetBetLineIndex(int _Index)
    {
        if(IsButtonClickEnabled() == true)
        {
            // Rejects indexes outside BetLineConfig.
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
    }

    //------------------------------------------------
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        // An increase is offered only if the raised total bet still fits the current credits.
        // Example: bet 2, 9 lines and 20 credits allow a 10th line (20 ≤ 20) but not an 11th.
        bool IsIncLinesEnabled = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
        bool IsIncBetLineEnabled = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;

        // All four controls lock during auto spin, a bonus, a win display, the risk game, a
        // running spin, or while a win is unclaimed.
        bool IsControlsEnabled = m_IsAutoSpin == false && m_IsBonusGameActive == false && m_IsWonEffectEnabled == false && m_IsRiskGameActive == false
            && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = IsControlsEnabled && IsIncLinesEnabled;
        IncBetLineButton.interactable = IsControlsEnabled && IsIncBetLineEnabled;

        DecLinesButton.interactable = IsControlsEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = IsControlsEnabled && m_BetLineIndex > 0;

        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

    //-------------------------------------------------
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

        // Hiding also hides every pay line; showing does not bring them back.
        if (_IsVisible == false)
        {
            for (int i = 0; i < m_PayLines.Length; i++)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    //-------------------------------------------
    private void TryUpdateMenuInfo()
    {
        // The pay table refreshes only while the info menu is shown.
        if (m_MenuInfo.isActiveAndEnabled == true)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    //---------------------------------------------------
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Centres the grid on the origin using integer halves. Example with 5 reels and 3 rows:
        // cell (0, 0) maps to (-2 × 1.42, -1 × 1.28) = (-2.84, -1.28).
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    //----------------------------------------------------
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        // Each call for a row takes that row's next counter value r and yields steps 0, -1, +1,
        // -2, +2, … of CellSize.y / LabelOnSymbol: odd r becomes -(r+1), then integer halving.
        // With the defaults a step is 1.28 / 5 = 0.256.
        float Offset = CellSize.y / LabelOnSymbol;
        int Result = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (Result % 2 != 0)
        {
            Result = (Result + 1) * (-1);
        }

        return (Result / 2) * Offset;
    }

    //----------------------------------------------------
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        // Same sequence as the left side, with its own per-row counters.
        float Offset = CellSize.y / LabelOnSymbol;
        int Result = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (Result % 2 != 0)
        {
            Result = (Result * (-1)) - 1;
        }

        return (Result / 2) * Offset;
    }

    //-------------------------------------------------
    private void CheckPayLines()
    {
        // Evaluates the landed grid; the win list is reset but m_WinSum is added to, since it may
        // already hold an unclaimed or bonus win.
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int LineIndex = 0; LineIndex < m_ActivePayLinesCount; LineIndex++)
        {
            var DefaultCellIndexList = new List<int>();
            var DefaultSymbolList = new List<CSymbolRedLady>();
            var WildCellIndexList = new List<int>();
            var WildSymbolList = new List<CSymbolRedLady>();

            var LineCells = PayLinesConfig.GetLineCells(LineIndex);
            // With CPT_RightToLeft the line is walked from its last cell back to its first.
            // Otherwise it is walked from cell 0.
            int Index = (CheckType == ECheckPayLinesType.CPT_RightToLeft ? LineCells.Length - 1 : 0);
            // The first cell sets the symbol to match; a leading ST_WILD leaves the type open
            // (ST_INVALID) so the next non-wild symbol decides it.
            CSymbolRedLady Symbol = m_Symbols[(int)LineCells[Index].x, (int)LineCells[Index].y];
            ESymbolTypeRedLady SymbolType = Symbol.GetSymbolType();
            ESymbolTypeRedLady LastSymbolType = (SymbolType == ESymbolTypeRedLady.ST_WILD ? ESymbolTypeRedLady.ST_INVALID : SymbolType);
            DefaultCellIndexList.Add(Index);
            DefaultSymbolList.Add(Symbol);
            if (SymbolType == ESymbolTypeRedLady.ST_WILD)
            {
                WildCellIndexList.Add(Index);
                WildSymbolList.Add(Symbol);
            }

            // Extends the run while cells match the decided type or are ST_WILD, and stops at the
            // first other symbol. Example: W W K K Q gives a run of 4 paid as K; the wild run of 2
            // is cleared at the first K, so only the K run can pay.
            for (int CellIndex = 1; CellIndex < LineCells.Length; CellIndex++)
            {
                int NextIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft ? Index - CellIndex : CellIndex);

                CSymbolRedLady NewSymbol = m_Symbols[(int)LineCells[NextIndex].x, (int)LineCells[NextIndex].y];
                ESymbolTypeRedLady NewSymbolType = NewSymbol.GetSymbolType();

                if (LastSymbolType != ESymbolTypeRedLady.ST_INVALID && LastSymbolType != NewSymbolType && NewSymbolType != ESymbolTypeRedLady.ST_WILD)
                {
                    break;
                }
                if (NewSymbolType != ESymbolTypeRedLady.ST_WILD)
                {
                    LastSymbolType = NewSymbolType;
                    // Symbol ends as the last non-wild in the run, or the first wild when the
                    // whole line is wild; its min size and cost price the run.
                    Symbol = NewSymbol;
                }

                DefaultCellIndexList.Add(NextIndex);
                DefaultSymbolList.Add(NewSymbol);

                // A cell joins the wild list only when it and every cell before it are ST_WILD.
                // Any other cell empties the list for good.
                if (WildCellIndexList.Count == CellIndex && NewSymbolType == ESymbolTypeRedLady.ST_WILD)
                {
                    WildCellIndexList.Add(NextIndex);
                    WildSymbolList.Add(NewSymbol);
                }
                else
                {
                    WildCellIndexList.Clear();
                    WildSymbolList.Clear();
                }
                SymbolType = NewSymbolType;
            }

            int DefaultSymbolCount = DefaultCellIndexList.Count;
            int DefaultSymbolMinSize = Symbol.GetMinSize();
            int WildSymbolCount = WildCellIndexList.Count;
            // With no wild run the wild minimum is the reel count, so only the normal run can
            // qualify.
            int WildSymbolMinSize = GetReelsCount();
            if (WildSymbolCount != 0)
            {
                WildSymbolMinSize = WildSymbolList[0].GetMinSize();
            }

            // The line is skipped only when neither the run nor the leading wild run reaches its
            // minimum.
            if (DefaultSymbolCount < DefaultSymbolMinSize && WildSymbolCount < WildSymbolMinSize)
            {
                continue;
            }
            // A normal run pays cost × line bet; a wild run pays cost × line bet × active lines,
            // the whole stake.
            int DefaultWonSum = Symbol.GetCost(DefaultSymbolCount) * GetBet();
            int WildWonSum = 0;
            if (WildSymbolCount != 0)
            {
                WildWonSum = WildSymbolList[0].GetCost(WildSymbolCount) * GetBet() * m_ActivePayLinesCount;
            }

            // The larger payout wins and ties go to the wild branch. An all-wild line always lands
            // there, since its wild payout is its normal payout times the line count, so
            // LastSymbolType is a real type in this branch.
            if (DefaultWonSum > WildWonSum)
            {
                float ShowWonEffectTime = m_WonEffectTime_;
                EWonType WonType = EWonType.WT_BASE;
                AudioClip WonClip = IconsWonShort[(int)LastSymbolType];
                // Runs of m_ExtraWonEffectIconCount (5) or more use the extra effect, the long
                // clip and the longer show time.
                if (DefaultSymbolCount >= m_ExtraWonEffectIconCount)
                {
                    ShowWonEffectTime = m_ExtraWonEffectTime_;
                    WonType = EWonType.WT_EXTRA;
                    WonClip = IconsWonLong[(int)LastSymbolType];
                }

                SetGreyscaleIconMode();
                foreach (CSymbolRedLady TempSymbol in DefaultSymbolList)
                {
                    TempSymbol.ShowWonEffect(WonType);
                }
                m_WonLines.Add(new CWonLineRedLady(DefaultWonSum, m_PayLines[LineIndex], DefaultCellIndexList, DefaultSymbolList, ShowWonEffectTime, WonType, m_Audio, WonClip));
                m_WinSum += DefaultWonSum;
            }
            else
            {
                SetGreyscaleIconMode();
                foreach (CSymbolRedLady TempSymbol in DefaultSymbolList)
                {
                    TempSymbol.ShowWonEffect(EWonType.WT_BASE);
                }
                m_WonLines.Add(new CWonLineRedLady(WildWonSum, m_PayLines[LineIndex], WildCellIndexList, WildSymbolList, m_WonEffectTime_, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
                m_WinSum += WildWonSum;
            }
        }

        //Проверка выигрышей на скаттеры
        var ScatterCellList = new List<Vector2>();
        // Scatter check: every ST_WILD on the grid counts, on any reel and row, and
        // ScatterIndexList simply numbers them 0, 1, 2 and so on.
        var ScatterIndexList = new List<int>();
        var ScatterSymbolList = new List<CSymbolRedLady>();
        int ScatterCount = 0;
        for (int Reel = 0; Reel < ReelsCount; Reel++)
        {
            for (int Symbol = 0; Symbol < SymbolsCount; Symbol++)
            {
                var TempSymbol = m_Symbols[Reel, Symbol];
                if (TempSymbol.GetSymbolType() == ESymbolTypeRedLady.ST_WILD)
                {
                    ScatterCellList.Add(new Vector2(Reel, Symbol));
                    ScatterSymbolList.Add(TempSymbol);
                    ScatterIndexList.Add(ScatterCount++);
                }
            }
        }

        // Pays cost × line bet × active lines once the count reaches the scatter minimum, and
        // locks Take and Risk. Being appended last, this is the win HideWonEffect sees at the end
        // of the pass, which opens the bonus.
        if (ScatterSymbolList.Count > 0 && ScatterSymbolList[0].GetMinSize() <= ScatterCount)
        {
            SetGreyscaleIconMode();
            CPayLine ScatterLine = CreateScatterLine(ScatterCellList);
            int WonSum = ScatterSymbolList[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount;
            m_WonLines.Add(new CWonLineRedLady(WonSum, ScatterLine, ScatterIndexList, ScatterSymbolList, m_ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
            m_WinSum += WonSum;
            TakeButton.interactable = false;
            RiskButton.interactable = false;
        }
        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // Outside a tournament CheckCredits can shrink bet and lines or end the game; after a game
        // over nothing below runs.
        bool IsCredits = (m_IsTournamentActive == true || CheckCredits() == true);

        if (IsCredits == true)
        {
            if (m_IsBonusGameActive == true)
            {
                m_BonusGame.SetWinText(m_WinSum);
            }

            // With no wins CheckTournamentsGame decides; it is true outside a tournament, so there
            // a manual player always gets Spin back. With wins the tournament check waits for the
            // win display.
            if (m_WonLines.Count > 0 || CheckTournamentsGame() == true)
            {
                if (m_IsAutoSpin == false)
                {
                    SpinButton.interactable = true;
                    AutoButton.gameObject.SetActive(false);
                }

                if (m_WonLines.Count > 0)
                {
                    m_IsWonEffectEnabled = true;
                    if (m_IsAutoSpin == false)
                    {
                        TakeButton.gameObject.SetActive(true);
                        RiskButton.gameObject.SetActive(true);
                    }

                    // The first pass of the display uses each line's own show time.
                    m_IsWonEffectShowFirstTime = true;

                    ShowAllWonEffects();
                }
                else
                {
                    // A bonus spin without wins still runs the bonus-icon expansion, then
                    // continues or ends the bonus.
                    if (m_IsBonusGameActive == true)
                    {
                        float Delay = CheckBonusGameIcon();
                        StartCoroutine(DelayAction(Delay, delegate ()
                        {
                            OnBonusEffectFinished();
                        }));
                    }
                    else
                    {
                        //Таймер для авто игры
                        if (m_IsAutoSpin == true)
                        {
                            // Auto spin with no win banks any pending sum and spins again after
                            // AutoSpinTimeout; a manual player just gets the Spin button.
                            TakeWin();
                            StartCoroutine(DelayAction(AutoSpinTimeout, delegate ()
                            {
                                StartSpin();
                            }));
                        }
                    }
                }
            }
        }
    }

    //----------------------------------------------
    private void SetGreyscaleIconMode()
    {
        // Greys the whole grid only before the first win of an evaluation is recorded, so it runs
        // once per evaluation and only in grayscale mode.
        if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
        {
            CSymbolRedLady[,] Symbols = m_Symbols;
            int SymbolRows = Symbols.GetLength(0);
            int SymbolCols = Symbols.GetLength(1);

            for (int Row = 0; Row < SymbolRows; Row++)
            {
                for (int Col = 0; Col < SymbolCols; Col++)
                {
                    CSymbolRedLady Symbol = Symbols[Row, Col];
                    if (Symbol != null)
                    {
                        Symbol.SetGrayScaleMode();
                    }
                }
            }
        }
    }

    //-------------------------------------------
    private void ShowAllWonEffects()
    {             
        // Restarts the display at the first won line; bonus music pauses until HideWonEffect
        // finishes the pass.
        m_IsWonEffectEnabled = true;

        m_WonEffectTime = 0;
        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive == true)
        {
            m_BonusBackAudio.Pause();
        }
        ShowWonEffect();
    }

    //-------------------------------------------
    private void HideAllWonEffects()
    {
        // Full reset of the display: stops m_Audio, restores pay line outlines and labels, and
        // returns every landed symbol to its base look.
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (CPayLine Line in m_PayLines)
        {
            Line.HideOutLines();
            Line.SetLabelBaseColor();
        }

        CSymbolRedLady[,] Symbols = m_Symbols;
        int SymbolRows = Symbols.GetLength(0);
        int SymbolCols = Symbols.GetLength(1);

        for (int Row = 0; Row < SymbolRows; Row++)
        {
            for (int Col = 0; Col < SymbolCols; Col++)
            {
                CSymbolRedLady Symbol = Symbols[Row, Col];
                // Grid cells are null before the first spin fills them.
                if (Symbol != null)
                {
                    Symbol.SetBaseColor();
                    Symbol.HideWonEffect();
                }
            }
        }
    }

    //---------------------------------------------
    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineRedLady WonLine = m_WonLines[m_WonLinesIndex];
        // The first pass uses the line's own time (2, 4 or 6 s with the defaults); later passes
        // show each line for m_WonEffectShowSecondTime (1 s).
        m_EffectTimeout = (m_IsWonEffectShowFirstTime == false ? m_WonEffectShowSecondTime : WonLine.GetShowTime());

        // A scatter win first clears every symbol's effect, since its cells can sit anywhere on
        // the grid.
        if (WonLine.IsScatter() == true)
        {
            CSymbolRedLady[,] Symbols = m_Symbols;
            int SymbolRows = Symbols.GetLength(0);
            int SymbolCols = Symbols.GetLength(1);

            for (int Row = 0; Row < SymbolRows; Row++)
            {
                for (int Col = 0; Col < SymbolCols; Col++)
                {
                    Symbols[Row, Col].HideWonEffect();
                }
            }
        }

        WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    //--------------------------------------------------
    private void HideWonEffect()
    {
        // Called by Update when the current line's time is up; shows the next line or ends the
        // pass.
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
            // End of a pass: the following passes use the short time, and pay line labels return
            // to their base colour.
            m_IsWonEffectEnabled = false;
            bool IsWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;

            foreach (CPayLine Line in m_PayLines)
            {
                Line.HideOutLines();
                Line.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive == true)
            {
                m_BonusBackAudio.Play();
            }

            // The last line of a pass is the scatter win when there is one. It grants free spins,
            // e.g. 3 left + 10 = 13 during a bonus or 10 from the base game, opens the bonus panel
            // with the previous bonus flag and then marks the bonus active.
            if (IsScatter == true)
            {
                SetDarkColor();

                if (m_IsBonusGameActive == false)
                {
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount = m_BonusSpinCount + BonusSpinCount;
                }

                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

                if(m_IsTournamentActive == true && m_IsBonusGameActive == false)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }

                m_IsBonusGameActive = true;
                SavePlayerStates();
            }
            else
            {
                // During a bonus the wins are followed by the bonus-icon expansion and then the
                // next free spin or the end.
                if (m_IsBonusGameActive == true)
                {
                    float Delay = CheckBonusGameIcon();
                    StartCoroutine(DelayAction(Delay, delegate ()
                    {
                        OnBonusEffectFinished();
                    }));
                }
                else
                {
                    // Auto spin banks the win and spins again unless the tournament has ended; for
                    // a manual player the pass repeats until a control stops it, and Take and Risk
                    // start blinking after the first pass.
                    if (m_IsAutoSpin == true)
                    {
                        TakeWin();
                        if (CheckTournamentsGame() == true)
                        {
                            StartCoroutine(DelayAction(AutoSpinTimeout, delegate ()
                            {
                                StartSpin();
                            }));
                        }
                    }
                    else
                    {
                        ShowAllWonEffects();
                        if (IsWonEffectShowFirstTime == true)
                        {
                            PlayWaitingTakeWon();
                        }
                    }
                }
            }
        }
    }

    //----------------------------------------------
    private void SetDarkColor()
    {
        // Symbols darken only in ET_DarkColor mode; pay line labels darken in every mode.
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            CSymbolRedLady[,] Symbols = m_Symbols;
            int SymbolRows = Symbols.GetLength(0);
            int SymbolCols = Symbols.GetLength(1);

            for (int Row = 0; Row < SymbolRows; Row++)
            {
                for (int Col = 0; Col < SymbolCols; Col++)
                {
                    Symbols[Row, Col].SetDarkColor();
                }
            }
        }

        foreach (CPayLine Line in m_PayLines)
        {
            Line.SetLabelDarkColor();
        }
    }

    //------------------------------------------
    private void FinishBonusGame()
    {
        // Shows the bonus panel in its finished state and zeroes the spins; Take and Risk appear
        // so the player can claim the bonus total.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        m_BonusSpinCount = 0;
        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    //------------------------------------------
    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        // Runs the callback once after the delay in scaled time. Coroutines on this component stop
        // when its GameObject is deactivated or destroyed, as on a scene change, so pending
        // callbacks then never run.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    //------------------------------------------
    private float CheckBonusGameIcon()
    {
        // Plays the bonus-icon expansion after a bonus spin: every reel showing the chosen bonus
        // icon turns entirely into it, and each active line then pays the icon's line win. Returns
        // the seconds the animation takes, so callers wait that long before continuing.
        HideAllWonEffects();

        var DefaultCellIndexList = new List<Vector2>();
        var DefaultIndexList = new List<int>();
        var DefaultSymbolList = new List<CSymbolRedLady>();

        for (int Reel = 0; Reel < ReelsCount; Reel++)
        {
            for (int Symbol = 0; Symbol < SymbolsCount; Symbol++)
            {
                var TempSymbol = m_Symbols[Reel, Symbol];
                // Matches against the icon type chosen for this bonus.
                if (TempSymbol.GetSymbolType() == GetBonusIconType())
                {
                    DefaultSymbolList.Add(TempSymbol);
                    // The cell and reel index lists hold one entry per reel that shows the icon.
                    if (!DefaultIndexList.Contains(Reel))
                    {
                        DefaultCellIndexList.Add(new Vector2(Reel, Symbol));
                        DefaultIndexList.Add(Reel);
                    }
                }
            }
        }

        // Counts reels with a hit, not icons.
        int DefaultSymbolCount = DefaultCellIndexList.Count;
        // Returns 0 when no bonus icon type is set or fewer reels than its minimum show it, so
        // callers continue at once.
        if (DefaultSymbolCount == 0 || DefaultSymbolCount < DefaultSymbolList[0].GetMinSize())
        {
            return 0;
        }

        CSymbolRedLady[,] Symbols = m_Symbols;
        int SymbolRows = Symbols.GetLength(0);
        int SymbolCols = Symbols.GetLength(1);

        for (int Row = 0; Row < SymbolRows; Row++)
        {
            for (int Col = 0; Col < SymbolCols; Col++)
            {
                Symbols[Row, Col].HideWonEffect();
            }
        }

        // In grayscale mode the hits are restored to colour while everything else greys below.
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolRedLady s in DefaultSymbolList)
            {
                s.SetDefaultMode();
            }
        }

        // Converted icons take the first hit's animator controller.
        RuntimeAnimatorController BonusAnimatorController = DefaultSymbolList[0].GetAnimatorController();
        // This is the per-line payout. Example: 3 reels with cost 10 at bet 5 give 50 per line, so
        // 20 active lines add 1000 in total.
        int BonusIconSum = DefaultSymbolList[0].GetCost(DefaultSymbolCount) * GetBet();
        float CommonDelayTime = 0;

        // CommonDelayTime is still 0 here, so all non-bonus icons grey at once.
        for (int Reel = 0; Reel < ReelsCount; Reel ++)
        {
            for(int Symbol = 0; Symbol < SymbolsCount; Symbol ++)
            {
                var Icon = m_Symbols[Reel, Symbol];
                if(Icon.GetSymbolType() != GetBonusIconType())
                {
                    StartCoroutine(DelayAction(CommonDelayTime, delegate ()
                    {
                        Icon.SetGrayScaleMode();
                    }));
                }
            }
        }

        // Each reel with a bonus icon has every other icon converted, from the top row index down.
        // Each conversion lands BonusSetingIconTimeout later than the previous one. Example: one
        // hit on a reel of 3 rows gives 2 conversions, at 0.25 s and 0.5 s. Two hits on one reel
        // walk that reel once.
        foreach (Vector2 _Cell in DefaultCellIndexList)
        {
            for (int Symbol = SymbolsCount - 1; Symbol >= 0; Symbol--)
            {
                var Icon = m_Symbols[(int)_Cell.x, Symbol];
                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    CommonDelayTime += BonusSetingIconTimeout;
                    StartCoroutine(DelayAction(CommonDelayTime, delegate ()
                    {
                        Icon.SetDefaultMode();
                    }));

                    StartCoroutine(DelayAction(CommonDelayTime, delegate ()
                    {
                        Icon.SetBonusAnimatorController(BonusAnimatorController);
                    }));

                    StartCoroutine(DelayAction(CommonDelayTime, delegate ()
                    {
                        m_Audio.PlayOneShot(IconsSetBonus);
                    }));
                }
            }
        }

        var BonusWonLines = new List<CWonLineRedLady>();
        var SpecialIcons = new List<CSymbolRedLady>();

        // For each active line, collects that line's cells on the hit reels; these icons animate
        // and the line pays BonusIconSum.
        for (int LineIndex = 0; LineIndex < m_ActivePayLinesCount; LineIndex++)
        {
            var Cells = PayLinesConfig.GetLineCells(LineIndex);
            var Symbols1 = new List<CSymbolRedLady>();

            foreach (Vector2 _Cell in DefaultCellIndexList)
            {
                foreach(Vector2 _Cell1 in Cells)
                {
                    if(_Cell.x == _Cell1.x)
                    {
                        var Symbol = m_Symbols[(int)_Cell1.x, (int)_Cell1.y];
                        Symbols1.Add(Symbol);
                        SpecialIcons.Add(Symbol);
                    }
                }
            }
            // DefaultIndexList holds one reel index per reel with a hit, so it never repeats a
            // reel.
            BonusWonLines.Add(new CWonLineRedLady(BonusIconSum, m_PayLines[LineIndex], DefaultIndexList, Symbols1, 0, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
        }

        // Every collected icon starts its bonus effect together, one BonusPlayEffectTimeout after
        // the last conversion; an icon on several lines is scheduled once per line.
        for(int i = 0; i < SpecialIcons.Count; i ++)
        {
            var SpecialIcon = SpecialIcons[i];
            StartCoroutine(DelayAction(CommonDelayTime + BonusPlayEffectTimeout, delegate ()
            {
                SpecialIcon.ShowWonEffect(EWonType.WT_BONUS);
            }));
        }

        // Lines then display one at a time, each adding BonusIconSum to the win at its moment.
        // Example: conversions ending at 0.5 s with 20 lines show lines at 0.8 to 6.5 s, and 6.8 s
        // is returned.
        for (int i = 0; i < BonusWonLines.Count; i++)
        {
            var Line = BonusWonLines[i];
            CommonDelayTime += BonusPlayEffectTimeout;
            StartCoroutine(DelayAction(CommonDelayTime, delegate ()
            {
                SetDarkColor();
            }));

            StartCoroutine(DelayAction(CommonDelayTime, delegate ()
            {
                Line.ShowWonEffect(false);
                m_WinSum += BonusIconSum;
                WinText.text = m_WinSum.ToString();
                SetTournamentsWin(m_WinSum);
                m_BonusGame.SetWinText(m_WinSum);
            }));

            StartCoroutine(DelayAction(CommonDelayTime + BonusPlayEffectTimeout, delegate ()
            {
                Line.HideWonEffect(false);
            }));
        }

        CommonDelayTime += BonusPlayEffectTimeout;

        StartCoroutine(DelayAction(CommonDelayTime, delegate ()
        {
            HideAllWonEffects();
        }));

        // Saves now, before the delayed per-line additions to m_WinSum have run.
        SavePlayerStates();
        return CommonDelayTime;
    }

    //-------------------------------
    private void OnBonusEffectFinished()
    {
        // Ends the bonus when no free spins remain, otherwise spins again.
        if (m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
        }
        else
        {
            StartSpin();
        }
    }
    
    //-------------------------------------------------------
    private void PlayWaitingTakeWon()
    {
        // Enables Take and Risk and starts the blink loop that runs until StopWaitingEfect.
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    //-------------------------------------------------------
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled == true)
        {
            float CurrentTime = 0;
            int Count = 4;
            for (int i = 0; i < Count; i++)
            {
                // Four steps 0.5 s apart (0, 0.5, 1.0, 1.5 s) alternate which of Take and Risk
                // shows its enabled sprite, starting with Take.
                CurrentTime = (m_PlayWaitingEffectTime / Count) * i;
                bool IsTakeEnabled = (i % 2 == 0);
                StartCoroutine(DelayAction(CurrentTime, delegate ()
                {
                    SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
                }));
            }

            m_Audio.PlayOneShot(WaitingTakeWon);

            // The loop re-arms itself every 2 s while m_IsWaitingEnabled is true. Stopping cancels
            // the pending re-arm.
            m_WaitingEffect = StartCoroutine(DelayAction(m_PlayWaitingEffectTime, delegate ()
            {
                PlayWaitingEffect();
            }));
        }
    }

    //-------------------------------------------------------
    private void StopWaitingEfect()
    {
        // Sprites reset to enabled while the flag is still set, because SetTakeRiskButtonSprite
        // does nothing once it is cleared. Blink steps already queued are not stopped, but for the
        // same reason they do nothing.
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    //-------------------------------------------------------
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if(m_IsWaitingEnabled == true)
        {
            TakeButton.image.sprite = (_IsTakeEnabled == false ? TakeButtonDisabledSprite : TakeButtonEnabledSprite);
            RiskButton.image.sprite = (_IsRiskEnabled == false ? RiskButtonDisabledSprite : RiskButtonEnabledSprite);
        }
    }

    //------------------------------------------
    public override void SavePlayerStates()
    {
        // Outside a tournament, bonus state goes to ObscuredPrefs directly and lines, bet index,
        // win and credits go through UserManager; in a tournament everything goes to the
        // tournament game instead.
        if (m_IsTournamentActive == false)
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

    //------------------------------------------
    private void LoadPlayerStates()
    {
        // The tournament flag decides which store the rest is read from.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (m_IsTournamentActive == false)
        {
            // Missing keys fall back to DefaultCredits, DefaultBetIndex, no win, no bonus and icon
            // type -1; the line count always starts at UserManager.MaxLines.
            m_Credits = (ObscuredPrefs.HasKey("Credits") == false ? DefaultCredits : ObscuredPrefs.GetInt("Credits"));
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = (ObscuredPrefs.HasKey("BetIndex") == false ? DefaultBetIndex : ObscuredPrefs.GetInt("BetIndex"));
            m_WinSum = (ObscuredPrefs.HasKey("WinSum") == true ? ObscuredPrefs.GetInt("WinSum") : 0);
            m_IsBonusGameActive = (ObscuredPrefs.HasKey("IsBonusGameActive") == true ? ObscuredPrefs.GetBool("IsBonusGameActive") : false);
            m_BonusIconType = (ObscuredPrefs.HasKey("BonusIconType") == false ? -1 : ObscuredPrefs.GetInt("BonusIconType"));
            m_BonusSpinCount = (ObscuredPrefs.HasKey("BonusSpinCount") == true ? ObscuredPrefs.GetInt("BonusSpinCount") : 0);
        }
        else
        {
            // A tournament load starts with DefaultCredits and bet index 0, and takes its fixed
            // bet, win and bonus state from the current tournament.
            var CurrentTournament = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = CurrentTournament.m_Bet;
            m_WinSum = CurrentTournament.m_WinSum;
            m_IsBonusGameActive = CurrentTournament.m_IsBonusGameActive;
            m_BonusIconType = CurrentTournament.m_BonusIconType;
            m_BonusSpinCount = CurrentTournament.m_BonusSpinCount;
            m_TournamentGame.LoadPlayerStates(CurrentTournament.m_ID, CurrentTournament.m_Score, CurrentTournament.m_SpinCount, CurrentTournament.m_TimeLeft);
        }
    }

    //------------------------------------------
    private void TryShowVideoAds()
    {
        // Shows at most one video per finished bonus; the flag is consumed even when no ad system
        // is set.
        if(m_WasBonusGamePlaing == true)
        {
            m_WasBonusGamePlaing = false;
            if (m_AdsSystem != null)
            {
                m_AdsSystem.ShowVideo();
            }
        }
    }

    //---------------------------------
    private bool IsButtonClickEnabled()
    {
        // Rejects clicks within m_ButtonDisabledTime of the last accepted one; accepting resets
        // the timer, so every call site consumes the click.
        if(m_ButtonDisabledTimeout < m_ButtonDisabledTime)
        {
            return false;
        }

        m_ButtonDisabledTimeout = 0;

        return true;
    }

    //---------------------------------
    private void SetTournamentsWin(int _Win)
    {
        if(m_IsTournamentActive == true)
        {
            m_TournamentGame.SetWin(_Win);
        }
    }

    //---------------------------------
    private void AddTournamentsScore(int _Score)
    {
        if(m_IsTournamentActive == true)
        {
            m_TournamentGame.AddScore(_Score);
        }
    }

    //---------------------------------
    private bool CheckTournamentsGame()
    {
        // Ends a tournament that can no longer continue, but never during a bonus; returns true in
        // every other case, including outside tournaments.
        if(m_IsTournamentActive == true && m_IsBonusGameActive == false && m_TournamentGame.CanContinueGame() == false)
        {
            m_IsAutoSpin = false;
            GameOver();
            return false;
        }
        return true;
    }

    //------------------------------------
    public override void OnTournamentTimeFinushed()
    {
        // Acts only when idle. m_WonLinesIndex returns to 0 after every pass, so the first test
        // holds only when the last evaluation produced no won lines.
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && m_IsBonusGameActive == false)
        {
            CheckTournamentsGame();
        }
    }
}
