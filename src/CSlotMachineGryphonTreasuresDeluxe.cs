/*
 * Runs one slot machine scene: it restores saved or tournament state, builds the pay lines and two
 * reel sets (base and bonus), and drives each spin from start to payout. A spin charges the bet,
 * starts every reel, and then relies on the reels calling OnSymbolFinished as each symbol lands
 * and OnSymbolStopped as each one halts. When the last symbol stops, CheckPayLines scores the
 * lines and scatters into m_WinSum and m_WonLines. Update then steps through those wins with
 * ShowWonEffect and HideWonEffect, and this is where bonus spins, auto spins and the take/risk
 * wait branch off. Credits, bet, lines, win and bonus progress are saved through SavePlayerStates
 * after nearly every change. Start must set the crypto key and load state before Init builds
 * anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start fetches this AudioSource with GetComponent, and it plays the reel, win and risk sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineGryphonTreasuresDeluxe : CSlotMachineBase
{
    /// <summary>
    /// Used as the starting balance when no "Credits" key is saved, and always as the balance in
    /// tournament mode.
    /// </summary>
    public int DefaultCredits = 1000;

    /// <summary>
    /// Replaced in LoadPlayerStates. It decides whether bets come from BetLineConfig or
    /// m_TournamentBet, whether spins cost credits, and where state is saved.
    /// </summary>
    public ObscuredBool m_IsTournamentActive = false;

    /// <summary>
    /// LeftToRight checks lines from cell 0 and starts reel 0 first. Any other value checks from
    /// the last cell and starts the last reel first.
    /// </summary>
    public ECheckPayLinesType CheckType;
    /// <summary>
    /// Used only when no "BetIndex" key is saved.
    /// </summary>
    public int DefaultBetIndex;

    /// <summary>
    /// Passed to every reel's StartSpin for a normal spin.
    /// </summary>
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2f;

    /// <summary>
    /// Speed and base duration for the longer spin of the reels still turning once two scatters
    /// have landed.
    /// </summary>
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;

    /// <summary>
    /// Start overwrites both bounds from UserManager. Random.Range with ints excludes the upper
    /// bound, so -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// A percentage checked per reel on bonus spins. A draw of 0..99 at or above it swaps in a
    /// scatter-free offset, so with 2 only draws 0 and 1 keep a scatter possible.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;

    /// <summary>
    /// Both arrays need at least ReelsCount entries, because InitReels indexes them up to that
    /// count.
    /// </summary>
    public CReelGryphonTreasuresDeluxe[] BaseReel;
    public CReelGryphonTreasuresDeluxe[] BonusReel;
    /// <summary>
    /// In StartSpin, the i-th reel to start waits i times this delay: 0, 0.4, 0.8 s and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;

    /// <summary>
    /// Static, so it is shared by every instance. CoordToPos and the label offset methods use it to
    /// turn grid cells into world units.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.29f);
    /// <summary>
    /// A cell's height is split into this many label steps: 1.29 / 5 = 0.258 units per step.
    /// </summary>
    public static int LabelOnSymbol = 5;

    /// <summary>
    /// Seconds a manual spin must run before Update shows the stop button.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Prefab cloned once per configured pay line and once more for each scatter win.
    /// </summary>
    public CPayLine PayLineBase;
    public CPayLineConfig PayLinesConfig;

    public CMenuInfo m_MenuInfo;
    public Image BaseUIPanelImage;
    public Text LinesText, CreditsText, BetText, BetLineText, WinText;
    public Button InfoButton, AutoButton, StopAutoButton, RiskButton, CloseRiskButton, DecBetLineButton, IncBetLineButton, DecLinesButton, IncLinesButton, TakeButton, SpinButton, StopSpinButton;

    public Sprite TakeButtonEnabledSprite, TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite, RiskButtonDisabledSprite;
    /// <summary>
    /// Per-line bet values, chosen by m_BetLineIndex. GetBetByIndex ignores this array in
    /// tournament mode.
    /// </summary>
    public int[] BetLineConfig;
    public CBonusGameGryphonTreasuresDeluxe m_BonusGame;
    /// <summary>
    /// Free spins granted by a scatter trigger. HideWonEffect sets the count to this outside a
    /// bonus and adds it during one.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;

    public CRiskGameGryphonTreasuresDeluxe m_RiskGame;

    public AudioClip ReelSpin, ReelSpinBonus, ReelStop, AutoStart, AutoStop, BackClose, Bet, InfoClose, InfoNext, Lines, TakeWon;
    public GameObject ButtonsAudio;
    /// <summary>
    /// Pause between handling one auto spin's result and starting the next spin.
    /// </summary>
    public float AutoSpinTimeout = 0.5f;

    /// <summary>
    /// The win clip lists are indexed by the symbol type cast to int, so each type that can pay,
    /// wild included, needs an entry. Scatters is indexed by scatter count minus one.
    /// </summary>
    public List<AudioClip> Scatters, IconsWonShort, IconsWonMiddle, IconsWonLong;
    public AudioClip IconsWonScatter, IconsWonScatterLong, RiskWon, RiskLost;

    /// <summary>
    /// Delay before a scene change, so the BackClose sound can play first.
    /// </summary>
    public float ExitTimeout = 1f;

    /// <summary>
    /// Replayed every PlayWaitingEffectTime seconds while a win waits to be taken.
    /// </summary>
    public AudioClip WaitingTakeWon;
    public GameObject BonusBackgroundGroup;

    public CAdsSystem m_AdsSystem;

    public GameObject DebugPanel;

    /// <summary>
    /// A run of 2 cells or fewer uses the short clip, 3 or 4 cells the middle clip, and 5 or more
    /// the long clip with the extra effect.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Points at either m_Reels_Base or m_Reels_Bonus. SetCurrentReel chooses which, and the spin
    /// and stop code only touch this set.
    /// </summary>
    private CReelGryphonTreasuresDeluxe[] m_Reels;
    private CReelGryphonTreasuresDeluxe[] m_Reels_Base;
    private CReelGryphonTreasuresDeluxe[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Landed symbols indexed [reel, row]. OnSymbolFinished fills it, and the payout, greyscale and
    /// highlight code read it.
    /// </summary>
    private CSymbolGryphonTreasuresDeluxe[,] m_Symbols;
    /// <summary>
    /// Count of symbols still moving across all reels. StartSpin adds up each reel's count and
    /// OnSymbolStopped subtracts one per stop; zero or less means the reels are idle.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Landed-symbol count per reel. When a reel's count reaches SymbolsCount, that reel has
    /// stopped completely.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters used by the label offset methods. Each call advances the counter, so labels
    /// sharing a row are spread apart.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    /// <summary>
    /// Wins from the last CheckPayLines, shown in order. m_WonLinesIndex points at the one on
    /// display.
    /// </summary>
    private List<CWonLineGryphonTreasuresDeluxe> m_WonLines;
    private int m_WonLinesIndex;
    /// <summary>
    /// While true, Update advances the win display timer, and UpdateBetLineControls locks the bet
    /// and line buttons.
    /// </summary>
    private bool m_IsWonEffectEnabled;

    /// <summary>
    /// Obscured values keep the anti-cheat library's in-memory encoding. Arithmetic on them works
    /// like plain ints.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    /// <summary>
    /// Win of the current spin or bonus that has not been added to credits. TakeWin adds it, and
    /// Init adds a leftover amount at load when no bonus is active.
    /// </summary>
    private ObscuredInt m_WinSum = 0;

    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Stored as an int; -1 when no saved value exists.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    /// <summary>
    /// Debounce timer. Update counts it up to ButtonDisabledTime, and each accepted click resets
    /// it, so clicks within 0.3 s of an accepted one are ignored.
    /// </summary>
    private float m_ButtonDisabledTimeout = 0f;
    private float ButtonDisabledTime = 0.3f;
    /// <summary>
    /// Each won line shows for its own time (2, 4 or 6 s) on the first pass and for this 1 s on
    /// later passes.
    /// </summary>
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;
    /// <summary>
    /// Elapsed time and limit for the won line currently on display.
    /// </summary>
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    /// <summary>
    /// True during the first pass over m_WonLines. It picks the display time, and the waiting blink
    /// starts only once that pass ends.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// Set when a manual base spin starts. Update shows the stop button once the timer passes
    /// ShowStopSpinButtonTimeOut.
    /// </summary>
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;

    private bool m_IsAutoSpin;
    /// <summary>
    /// Set when a bonus finishes and cleared by a paid spin or by TryShowVideoAds, so at most one
    /// video ad follows each bonus.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    /// <summary>
    /// Scatters landed so far in the current spin, as reported by OnSymbolFinished. StartSpin
    /// resets it.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// m_CanContinueSpin allows the scatter-extended spin once per spin, and StopSpin clears it.
    /// m_IsWaitingEnabled keeps the take/risk blink loop going.
    /// </summary>
    private bool m_CanContinueSpin, m_IsWaitingEnabled;
    /// <summary>
    /// Handle of the next loop step, kept so StopWaitingEfect can cancel the loop.
    /// </summary>
    private Coroutine m_WaitingEffect;
    private float PlayWaitingEffectTime = 2f;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    /// <summary>
    /// Only ET_Grayscale is checked. With it, the grid is greyed and darkened around wins.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    public CTournamentGame m_TournamentGame;
    /// <summary>
    /// Replaced from the tournament data at load. In tournaments it is the per-line bet for every
    /// bet index.
    /// </summary>
    private int m_TournamentBet = 10;

    /// <summary>
    /// Setup order matters: the crypto key must be set before LoadPlayerStates reads ObscuredPrefs,
    /// and Init needs the loaded state.
    /// </summary>
    void Start()
    {
        if (m_AdsSystem != null)
            m_AdsSystem.ShowBanners();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Vsync off and 10 fps during setup. Init restores vsync 1 and 40 fps at its end.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // Each camera is found by name, so a missing object makes Find return null and the
        // GetComponent call throw.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Randomness settings come from UserManager and replace the values set in the inspector.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        LoadPlayerStates();

        Init();
    }

    private void Init()
    {
        // Pay lines come first because SetBaseGameControlsVisible and UpdateBetLineControls loop
        // over m_PayLines. InitReels picks the reel set from the loaded bonus flag.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);

        m_MenuInfo.Init(this);

        // Tournament mode hides the base-game bet, line and credit controls.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes a saved bonus. With spins left it reloads the panel and spins at once; with none
        // it clears the flag and returns to the base reels that InitReels did not choose.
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

        // A win left over from the last session outside a bonus is added to credits (and
        // tournament score) at load.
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
        // Skipped during a bonus because bonus spins cost nothing. Otherwise CheckCredits may
        // lower the bet or lines, or end the game.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // Created here, after the possible StartSpin above. That is why HideAllWonEffects checks
        // m_WonLines for null.
        m_WonLines = new List<CWonLineGryphonTreasuresDeluxe>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    /// <summary>
    /// Runs three timers: click debounce, stop-button delay, and the display time of the current
    /// won line.
    /// </summary>
    void Update()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            m_ButtonDisabledTimeout += Time.deltaTime;

        if (m_CanShowStopSpinButton)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;

            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0f;
                m_CanShowStopSpinButton = false;
            }
        }

        if (m_IsWonEffectEnabled)
        {
            m_WonEffectTime += Time.deltaTime;

            // When the current line's time is up, HideWonEffect moves to the next line or ends the
            // pass.
            if (m_WonEffectTime > m_EffectTimeout)
                HideWonEffect();
        }
    }

    /// <summary>
    /// Resets the per-spin state and clears the last win display before any reel moves.
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount = 0;

        m_CanContinueSpin = true;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // A bonus spin uses up one free spin. A tournament spin is handled by the tournament game.
        // A base spin deducts bet × lines, for example 5 × 20 = 100 credits.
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

        // The delayed stop button is offered only for manual base spins.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0f;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int ReelsCount = m_Reels.Length;

        for (int i = 0; i < ReelsCount; i++)
        {
            // i is the start position and ReelIndex the reel. With CPT_RightToLeft on five reels,
            // i = 0 starts reel 4.
            int ReelIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : ReelsCount - 1 - i);
            int spinOffset = Random.Range(RandMin, RandMax);

            if (m_IsBonusGameActive)
            {
                int randomValue = Random.Range(0, 100);

                // On bonus spins most draws swap in a scatter-free offset; see
                // ChanceGetScatterInBonusGame.
                if (randomValue >= ChanceGetScatterInBonusGame)
                    spinOffset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(spinOffset);
            }

            // Each reel returns how many symbols it set moving, and the sum tells OnSymbolStopped
            // when the spin is over. The reel started i-th waits ReelDelayTime × i.
            m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, spinOffset);
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        // Saved right away, so the deducted bet and the reduced bonus count persist even if the
        // reels never finish.
        SavePlayerStates();

        if (!m_IsBonusGameActive)
            m_Audio.PlayOneShot(ReelSpin);
    }

    /// <summary>
    /// Clearing m_CanContinueSpin before the reels stop keeps a player stop from triggering the
    /// scatter-extended spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        m_CanContinueSpin = false;

        foreach (CReelGryphonTreasuresDeluxe reel in m_Reels)
            reel.StopSpin();
    }

    public float GetSpinSpeed()
    {
        return SpinSpeed;
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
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

    /// <summary>
    /// Uses the stored index, or the fixed tournament bet in tournament mode.
    /// </summary>
    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    /// <summary>
    /// Does no range check. Callers keep BetIndex within 0..BetLineConfig.Length-1.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        return (!m_IsTournamentActive ? BetLineConfig[BetIndex] : m_TournamentBet);
    }

    public void SetBonusIconType(ESymbolTypeGryphonTreasuresDeluxe _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeGryphonTreasuresDeluxe GetBonusIconType()
    {
        return (ESymbolTypeGryphonTreasuresDeluxe)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Both reel sets are created, given their index, re-parented under this object and moved by a
    /// random offset, even though only one set is active.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelGryphonTreasuresDeluxe[ReelsCount];
        m_Reels_Bonus = new CReelGryphonTreasuresDeluxe[ReelsCount];

        m_SpinedReels = new int[ReelsCount];

        ///Инициализация базовых катушек
        for (int i = 0; i < ReelsCount; i++)
        {
            CReelGryphonTreasuresDeluxe reel = BaseReel[i];               

            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels_Base[i] = reel;
        }

        ///Инициализация катушек для бонусной игры
        for (int i = 0; i < ReelsCount; i++)
        {
            CReelGryphonTreasuresDeluxe reel = BonusReel[i];

            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels_Bonus[i] = reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Swaps m_Reels and shows only the symbols of the chosen set, so the spin code acts only on
    /// visible reels.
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

    /// <summary>
    /// Toggles each symbol's GameObject, not the reel object itself.
    /// </summary>
    private void SetVisibleStatusReel(CReelGryphonTreasuresDeluxe[] ReelList, bool IsVisible)
    {
        for (int i = 0; i < ReelList.Length; i++)
            for (int j = 0; j < ReelList[i].m_Symbols.Length; j++)
                ReelList[i].m_Symbols[j].gameObject.SetActive(IsVisible);
    }

    /// <summary>
    /// Resets the label offset counters and builds one CPayLine per configured line, with its
    /// index, total count, colour and cells.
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

        int count = PayLinesConfig.GetLinesCount();

        m_PayLines = new CPayLine[count];

        for (int i = 0; i < count; i++)
        {
            CPayLine payLine = Instantiate(PayLineBase);
            // The false in this position marks a regular line. CreateScatterLine passes true here.
            payLine.Init(this, i, count, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            payLine.GetComponent<Transform>().SetParent(transform);

            m_PayLines[i] = payLine;
        }
    }

    /// <summary>
    /// Each scatter win gets its own CPayLine made from the scatter cells, with index 0, count 0
    /// and the scatter colour.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine payLine = Instantiate(PayLineBase);
        payLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        payLine.GetComponent<Transform>().SetParent(transform);

        return payLine;
    }

    /// <summary>
    /// Only allocates the grid. Cells stay null until OnSymbolFinished stores the symbols that
    /// landed.
    /// </summary>
    private void InitSymbols()
    {
        m_Symbols = new CSymbolGryphonTreasuresDeluxe[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Called by a reel as each symbol lands. It records the symbol and counts scatters, and when a
    /// reel is full it picks the stop sound and may lengthen the spin of the remaining reels.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolGryphonTreasuresDeluxe _Symbol)
    {
        // Rows outside 0..SymbolsCount-1 are ignored, so only visible rows are recorded and
        // counted.
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
            return;

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

        m_SpinedReels[_ReelIndex]++;
        if (_Symbol.GetSymbolType() == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER)
            m_ScatterCount++;

        // This local ReelsCount is the active reel array's length and hides the inherited value.
        int ReelsCount = m_Reels.Length;

        // The last visible row of this reel has landed, so the reel has stopped.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool HasScatterInReel = false;

            for (int i = 0; i < SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER)
                {
                    HasScatterInReel = true;
                    break;
                }
            }

            // The scatter clip plays only if this reel shows a scatter and three scatters are
            // still reachable: the scatters counted so far plus one for each reel still to stop.
            // Otherwise the plain stop clip plays. Example with five reels: one scatter so
            // far and reel 2 stopping gives 1 + 5 - 2 - 1 = 3, so Scatters[0] plays. The clip
            // index follows the running scatter count, so Scatters needs an entry for every
            // scatter that can land.
            bool isRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
            int reelsLeft = isRightToLeft ? _ReelIndex : ReelsCount - 1 - _ReelIndex;
            AudioClip audioClip = (HasScatterInReel && (m_ScatterCount + reelsLeft) >= 3 ? Scatters[m_ScatterCount - 1] : ReelStop);
            m_Audio.PlayOneShot(audioClip);

            // Once two scatters have landed on a spin the player did not stop, every reel still
            // to stop keeps spinning longer. Each one runs ScatterSpinTime / 2 longer than
            // the one before, so 1.5 s, 2.25 s and 3.0 s with the default 1.5. Clearing
            // m_CanContinueSpin afterwards means this happens at most once per spin.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && reelsLeft > 0)
            {
                // When the scatter or stop clip ends, the bonus spin sound replaces it for the
                // longer spin.
                StartCoroutine(DelayAction(audioClip.length, delegate
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                float delay = ScatterSpinTime;

                for (int i = 1; i <= reelsLeft; i++)
                {
                    m_Reels[isRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(delay, ScatterSpinSpeed);
                    delay += ScatterSpinTime / 2f;
                }

                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Called as each symbol stops moving. The symbol that brings the count to zero ends the spin.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolGryphonTreasuresDeluxe _Symbol)
    {
        m_SpinedSymbolsCount--;

        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();

            // Waits one ReelStop clip length before scoring, so the last stop sound can finish.
            StartCoroutine(DelayAction(ReelStop.length, delegate
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }

    /// <summary>
    /// Called when the bonus panel closes. _IsBonusGameFinished decides between ending the bonus
    /// and spinning on; _IsBonusGameActive tells whether the bonus was already running.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool isBonusGameActive = _IsBonusGameActive;

        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        // A finished bonus marks the video ad as due, clears the bonus icon and starts the
        // take/risk wait for the bonus winnings.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeGryphonTreasuresDeluxe.ST_INVALID);

            PlayWaitingTakeWon();
        }
        else
        {
            if (isBonusGameActive)
            {
                // CheckBonusGameIcon saves state and returns 0, so the next spin starts on the
                // next coroutine step.
                float delay = CheckBonusGameIcon();

                StartCoroutine(DelayAction(delay, delegate 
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

    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// Lost clears the whole pending win and offers only the close button. Won doubles it, e.g. 150
    /// → 300. A dead heat keeps it and allows Take again.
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
    /// A lost risk can leave too few credits or end a tournament, so both are checked once the
    /// panel is gone.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// The three exit methods play BackClose, wait ExitTimeout, shut down ads if present, then load
    /// their scene.
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, delegate 
        {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();

            SceneManager.LoadScene("Lobby");
        }));
    }

    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, delegate 
        {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();

            // Records this scene's name so the free-credits scene has a way back.
            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
        }));
    }

    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, delegate 
        {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();

            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// Range and debounce checks are done by SetActivePayLinesCount and SetBetLineIndex.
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
    /// Grants one bonus spin and opens the bonus panel. The flag is passed before being set, as in
    /// HideWonEffect, so the panel knows whether a bonus was already running.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 1;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

        if (m_IsTournamentActive && !m_IsBonusGameActive)
            m_TournamentGame.SetUIVisible(false, true);

        m_IsBonusGameActive = true;
    }

    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    public void OnInfoButtonClick()
    {
        if (IsButtonClickEnabled() == false)
            return;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_MenuInfo.ShowInfoMenu();
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(InfoClose);
    }

    /// <summary>
    /// Only arms auto play and does not spin. CheckPayLines or HideWonEffect starts the next spin
    /// once the current result is handled.
    /// </summary>
    public void OnAutoButtonClick()
    {
        if (IsButtonClickEnabled() == false)
            return;

        m_IsAutoSpin = true;
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(true);
        SpinButton.interactable = false;

        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_ButtonsAudio.PlayOneShot(AutoStart);
    }

    public void OnStopAutoButtonClick()
    {
        if (IsButtonClickEnabled() == false)
            return;

        m_IsAutoSpin = false;

        // If a win is on display, ending auto play hands the choice back to the player through
        // Take and Risk.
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

    /// <summary>
    /// A risk panel still open is closed first. The blink is stopped before the win is added, and a
    /// video ad may follow a bonus.
    /// </summary>
    public void OnTakeButtonClick()
    {
        if (IsButtonClickEnabled() == false)
            return;

        if (m_IsRiskGameActive)
            OnCloseRiskButtonClick();

        StopWaitingEfect();

        TakeButton.gameObject.SetActive(false);
        RiskButton.gameObject.SetActive(false);

        TakeWin();        
        TryShowVideoAds();
    }

    /// <summary>
    /// Stops the waiting blink and the win display so the risk panel has the screen. RiskButton
    /// stays disabled until OnRiskGameFinished.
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
    /// Adding a zero win is harmless, so the sound, tournament score, reset and save run only for a
    /// positive win. The credit and tournament checks always run.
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
    /// Lowers the bet index, then the line count, until the spin fits credits + pending win.
    /// Example with BetLineConfig {1, 2, 5}, 20 lines and 50 credits: index 2 costs 100 and index 1
    /// costs 40, so index 1 is kept with 20 lines. Tournaments skip this.
    /// </summary>
    private bool CheckCredits()
    {
        if(m_IsTournamentActive)
            return true;

        bool flag = false;

        int checkSum = m_Credits + m_WinSum;

        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            // Index 0 is accepted even when it cannot be afforded, so the line loop below decides
            // whether the game goes on.
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= checkSum || i == 0)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Starts from the current count, so lines are only ever lowered. If no count of 1 or more
        // fits, flag stays false and the game ends.
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= checkSum)
            {
                m_ActivePayLinesCount = i;
                flag = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (flag == false)
        {
            GameOver();
            return false;
        }
        else
            return true;
    }

    /// <summary>
    /// Locks every betting and play control, then shows either the normal game-over menu or the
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
    /// Accepts 1..m_PayLines.Length. Active lines are always the first _Count entries of
    /// m_PayLines, so the old prefix is hidden before the new one is shown.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() == false || _Count < 1 || _Count > m_PayLines.Length)
            return;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        for (int i = 0; i < m_ActivePayLinesCount; i++)
            m_PayLines[i].HideLine();

        m_ActivePayLinesCount = _Count;

        for (int i = 0; i < m_ActivePayLinesCount; i++)
            m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);

        UpdateBetLineControls();
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(Lines);

        SavePlayerStates();
    }

    /// <summary>
    /// Accepts 0..BetLineConfig.Length-1. In tournaments the index changes but GetBet still returns
    /// the fixed bet.
    /// </summary>
    private void SetBetLineIndex(int _Index)
    {
        if (IsButtonClickEnabled() == false || _Index < 0 || _Index >= BetLineConfig.Length)
            return;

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
    /// Refreshes the bet texts and enables a button only if the game is idle with no pending win
    /// and the change is affordable.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        // Only credits are compared, not the pending win. With 100 credits, bet 5 and 19 lines,
        // one more line costs 5 × 20 = 100 and is allowed.
        bool IncLineAvailable = (m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits);
        bool IncBetAvailable = (m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits);
        bool ControlsEnabled = (!m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0);

        IncLinesButton.interactable = ControlsEnabled && IncLineAvailable;
        IncBetLineButton.interactable = ControlsEnabled && IncBetAvailable;
        DecLinesButton.interactable = ControlsEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = ControlsEnabled && m_BetLineIndex > 0;

        // Hides every line past the active count, which covers counts lowered by CheckCredits.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
            m_PayLines[i].HideLine();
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

        // Hidden base controls also hide every pay line.
        if (_IsVisible == false)
            for (int i = 0; i < m_PayLines.Length; i++)
                m_PayLines[i].HideLine();
    }

    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
    }

    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Integer division centres the grid. With five reels and three rows, cell (0, 0) maps to
        // (-2 × 1.4, -1 × 1.29) = (-2.8, -1.29), and cell (2, 1) maps to the origin.
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Successive calls for a row return 0, -step, +step, -2·step, +2·step and so on, spreading
    /// labels around the row centre. With step 0.258 that gives 0, -0.258 and 0.258. The integer i
    /// / 2 is taken before scaling.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float step = CellSize.y / LabelOnSymbol;
        int i = m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (i % 2 != 0)
            i = -i - 1;

        return i / 2 * step;
    }

    /// <summary>
    /// Same sequence as the left side, with its own per-row counter.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float step = CellSize.y / LabelOnSymbol;
        int i = m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (i % 2 != 0)
            i = i * -1 - 1;

        return i / 2 * step;
    }

    /// <summary>
    /// Scores every active line, then the scatters, adds the results to m_WinSum, and chooses what
    /// happens next: the win display, a bonus step, an auto spin, or nothing.
    /// </summary>
    private void CheckPayLines()
    {
        // Every win on a bonus spin pays three times.
        int bonusGameBetScale = (IsBonusGameActive() ? 3 : 1);
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            List<int> cellsSlotIndexList = new List<int>();
            List<CSymbolGryphonTreasuresDeluxe> symbolsList = new List<CSymbolGryphonTreasuresDeluxe>();
            List<int> wildCellsSlotIndexList = new List<int>();
            List<CSymbolGryphonTreasuresDeluxe> wildSymbolsList = new List<CSymbolGryphonTreasuresDeluxe>();
            Vector2[] lineCells = PayLinesConfig.GetLineCells(i);
            // The walk starts at the cell the check direction reads first.
            int firstIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : lineCells.Length - 1);
            bool hasWilds = false;
            CSymbolGryphonTreasuresDeluxe symbol = m_Symbols[(int)lineCells[firstIndex].x, (int)lineCells[firstIndex].y];
            ESymbolTypeGryphonTreasuresDeluxe type = symbol.GetSymbolType();
            // A leading wild stores -1 instead of its own type. The next non-wild symbol the loop
            // accepts then becomes the run's type.
            ESymbolTypeGryphonTreasuresDeluxe firstSymbolType = (type != ESymbolTypeGryphonTreasuresDeluxe.ST_WILD ? type : (ESymbolTypeGryphonTreasuresDeluxe)(-1));

            cellsSlotIndexList.Add(firstIndex);
            symbolsList.Add(symbol);

            if (type == ESymbolTypeGryphonTreasuresDeluxe.ST_WILD)
            {
                wildCellsSlotIndexList.Add(firstIndex);
                wildSymbolsList.Add(symbol);
                hasWilds = true;
            }

            for (int j = 1; j < lineCells.Length; j++)
            {
                int jj = (CheckType == ECheckPayLinesType.CPT_LeftToRight ? j : firstIndex - j);
                CSymbolGryphonTreasuresDeluxe symbol2 = m_Symbols[(int)lineCells[jj].x, (int)lineCells[jj].y];
                ESymbolTypeGryphonTreasuresDeluxe type2 = symbol2.GetSymbolType();

                // The run stops at any scatter, or at a non-wild symbol whose type differs from
                // the run's type. Wilds extend the run.
                if (type2 == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER ||
                    firstSymbolType == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER ||
                    (firstSymbolType != ESymbolTypeGryphonTreasuresDeluxe.ST_INVALID && firstSymbolType != type2 && type2 != ESymbolTypeGryphonTreasuresDeluxe.ST_WILD))
                {
                    break;
                }

                if (type2 != ESymbolTypeGryphonTreasuresDeluxe.ST_WILD)
                {
                    // symbol keeps the last accepted non-wild symbol, and its minimum size and
                    // cost price the line. In an all-wild run it stays the first wild.
                    firstSymbolType = type2;
                    symbol = symbol2;
                }
                else
                {
                    hasWilds = true;
                }

                cellsSlotIndexList.Add(jj);
                symbolsList.Add(symbol2);

                // A wild joins the wild run only while every cell before it is a wild, and any
                // other cell empties it. The wild payout therefore only sees a run of wilds from
                // the line's start.
                if (wildCellsSlotIndexList.Count == j && type2 == ESymbolTypeGryphonTreasuresDeluxe.ST_WILD)
                {
                    wildCellsSlotIndexList.Add(jj);
                    wildSymbolsList.Add(symbol2);
                }
                else
                {
                    wildCellsSlotIndexList.Clear();
                    wildSymbolsList.Clear();
                }

                type = type2;
            }

            int cellsCount = cellsSlotIndexList.Count;
            int minSize = symbol.GetMinSize();

            int wildsCount = wildCellsSlotIndexList.Count;
            // With no leading wild run, wildsCount 0 cannot reach this default, so only the mixed
            // run can pay.
            int wildsMinSize = ReelsCount;

            if (wildsCount != 0)
                wildsMinSize = wildSymbolsList[0].GetMinSize();

            if (cellsCount >= minSize || wildsCount >= wildsMinSize)
            {
                // Any wild in the run doubles the payout. Example: a table cost of 10, bet 2 and a
                // wild on a bonus spin give 10 × 2 × 2 × 3 = 120.
                int multiply = (hasWilds ? 2 : 1);
                int cost = symbol.GetCost(cellsCount) * GetBet() * multiply * bonusGameBetScale;

                int wildsCost = 0;

                if (wildsCount != 0)
                    wildsCost = wildSymbolsList[0].GetCost(wildsCount) * GetBet() * bonusGameBetScale;

                // The mixed run pays only if it is strictly greater than the pure wild run. A tie
                // pays the wild run.
                if (cost > wildsCost)
                {
                    float time = WonEffectTime;
                    EWonType wonType = EWonType.WT_BASE;
                    AudioClip audioClip = IconsWonShort[(int)symbol.GetSymbolType()];

                    if (cellsCount > ShortWonEffectIconCount && cellsCount < ExtraWonEffectIconCount)
                    {
                        time = WonEffectTime;
                        wonType = EWonType.WT_BASE;
                        audioClip = IconsWonMiddle[(int)symbol.GetSymbolType()];
                    }
                    else if (cellsCount >= ExtraWonEffectIconCount)
                    {
                        time = ExtraWonEffectTime;
                        wonType = EWonType.WT_EXTRA;
                        audioClip = IconsWonLong[(int)symbol.GetSymbolType()];
                    }

                    // Greys the whole grid only before the first won line is added, so later wins
                    // keep their highlights.
                    SetGreyscaleIconMode();

                    foreach (CSymbolGryphonTreasuresDeluxe symbolI in symbolsList)
                        symbolI.ShowWonEffect(wonType);

                    m_WonLines.Add(new CWonLineGryphonTreasuresDeluxe(cost, m_PayLines[i], cellsSlotIndexList, symbolsList, time, wonType, m_Audio, audioClip));
                    m_WinSum += cost;
                }
                else
                {
                    SetGreyscaleIconMode();

                    AudioClip audioClip = IconsWonShort[(int)ESymbolTypeGryphonTreasuresDeluxe.ST_WILD];

                    if (wildsCount > ShortWonEffectIconCount && wildsCount < ExtraWonEffectIconCount)
                        audioClip = IconsWonMiddle[(int)ESymbolTypeGryphonTreasuresDeluxe.ST_WILD];
                    else if (wildsCount >= ExtraWonEffectIconCount)
                        audioClip = IconsWonLong[(int)ESymbolTypeGryphonTreasuresDeluxe.ST_WILD];

                    // The highlight covers the whole matched run, while the recorded win holds
                    // only the wild cells.
                    foreach (CSymbolGryphonTreasuresDeluxe symbolW in symbolsList)
                        symbolW.ShowWonEffect(EWonType.WT_BASE);

                    m_WonLines.Add(new CWonLineGryphonTreasuresDeluxe(wildsCost, m_PayLines[i], wildCellsSlotIndexList, wildSymbolsList, WonEffectTime, EWonType.WT_BASE, m_Audio, audioClip));
                    m_WinSum += wildsCost;
                }
            }
        }

        // Scatters count across the whole grid, not along lines.
        List<Vector2> scatterCellList = new List<Vector2>();
        List<int> scattersIndexList = new List<int>();
        List<CSymbolGryphonTreasuresDeluxe> scatterSymbolsList = new List<CSymbolGryphonTreasuresDeluxe>();
        int scatterCount = 0;

        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolGryphonTreasuresDeluxe symbol = m_Symbols[i, j];

                if (symbol.GetSymbolType() == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER)
                {
                    scatterCellList.Add(new Vector2(i, j));
                    scatterSymbolsList.Add(symbol);
                    scattersIndexList.Add(scatterCount++);
                }
            }
        }

        if (scatterSymbolsList.Count > 0 && scatterSymbolsList[0].GetMinSize() <= scatterCount)
        {
            SetGreyscaleIconMode();

            CPayLine waitingGameLine = CreateScatterLine(scatterCellList);
            // Scatter wins scale with the total bet. A cost of 5, bet 2 and 10 lines give 100, or
            // 300 on a bonus spin.
            int cost = scatterSymbolsList[0].GetCost(scatterCount) * GetBet() * m_ActivePayLinesCount * bonusGameBetScale;
            AudioClip scatterAudio = (scatterCount < 3 ? IconsWonScatter : IconsWonScatterLong);

            // Three or more scatters make a WT_SCATTER win, and HideWonEffect turns it into the
            // bonus. Take and Risk stay disabled until then.
            if (scatterCount >= 3)
            {
                m_WonLines.Add(new CWonLineGryphonTreasuresDeluxe(cost, waitingGameLine, scattersIndexList, scatterSymbolsList, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, scatterAudio));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineGryphonTreasuresDeluxe(cost, waitingGameLine, scattersIndexList, scatterSymbolsList, ScatterEffectTime, EWonType.WT_BASE, m_Audio, scatterAudio));

                foreach (CSymbolGryphonTreasuresDeluxe symbol in scatterSymbolsList)
                    symbol.ShowWonEffect(EWonType.WT_BASE);
            }

            m_WinSum += cost;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // The pending win counts toward affordability in CheckCredits. If it returns false,
        // GameOver has already run.
        if (!m_IsTournamentActive && !CheckCredits())
            return;

        if (m_IsBonusGameActive)
            m_BonusGame.SetWinText(m_WinSum);

        // A losing spin in a tournament that cannot continue stops here, after GameOver.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
            return;

        // A manual spin re-enables the spin button. A manual base spin with no win needs nothing
        // more.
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
        else if (m_IsBonusGameActive)
        {
            float delay = CheckBonusGameIcon();

            StartCoroutine(DelayAction(delay, delegate
            {
                OnBonusEffectFinished();
            }));
        }
        else if (m_IsAutoSpin)
        {
            TakeWin();

            StartCoroutine(DelayAction(AutoSpinTimeout, delegate
            {
                StartSpin();

            }));
        }
    }

    /// <summary>
    /// Greys every landed symbol when ET_Grayscale is active and no win has been recorded yet this
    /// round.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
        {
            CSymbolGryphonTreasuresDeluxe[,] symbols = m_Symbols;
            int ReelsNum = symbols.GetLength(0);
            int SymbolsNum = symbols.GetLength(1);

            for (int reelId = 0; reelId < ReelsNum; reelId++)
            {
                for (int symbolId = 0; symbolId < SymbolsNum; symbolId++)
                {
                    CSymbolGryphonTreasuresDeluxe symbol = symbols[reelId, symbolId];

                    if (symbol != null)
                        symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts a pass from the first won line. A bonus pauses its background music during the pass.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0f;
        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive)
            m_BonusBackAudio.Pause();

        ShowWonEffect();
    }

    /// <summary>
    /// Stops sound and resets every line and symbol visual. Null checks cover grid cells still
    /// empty before the first spin lands.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }            

        foreach (CPayLine payLine in m_PayLines)
        {
            payLine.HideOutLines();
            payLine.SetLabelBaseColor();
        }

        CSymbolGryphonTreasuresDeluxe[,] symbols = m_Symbols;
        int ReelsNum = symbols.GetLength(0);
        int SymbolsNum = symbols.GetLength(1);

        for (int reelId = 0; reelId < ReelsNum; reelId++)
        {
            for (int symbolId = 0; symbolId < SymbolsNum; symbolId++)
            {
                CSymbolGryphonTreasuresDeluxe symbol = symbols[reelId, symbolId];

                if (symbol != null)
                {
                    symbol.SetBaseColor();
                    symbol.HideWonEffect();
                }
            }
        }

        if (m_WonLines == null)
            return;

        foreach (CWonLineGryphonTreasuresDeluxe wonLine in m_WonLines)
            wonLine.HideWonEffect(false);
    }

    /// <summary>
    /// The first pass uses the line's own time; later passes use WonEffectShowSecondTime. A scatter
    /// line first clears every symbol's effect.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineGryphonTreasuresDeluxe wonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = (m_IsWonEffectShowFirstTime ? wonLine.GetShowTime() : WonEffectShowSecondTime);

        if (wonLine.IsScatter())
        {
            CSymbolGryphonTreasuresDeluxe[,] symbols = m_Symbols;
            int ReelsNum = symbols.GetLength(0);
            int SymbolsNum = symbols.GetLength(1);

            for (int reelId = 0; reelId < ReelsNum; reelId++)
                for (int symbolId = 0; symbolId < SymbolsNum; symbolId++)
                    symbols[reelId, symbolId].HideWonEffect();
        }

        wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Ends the current line and shows the next one. After the last line, the branch depends on the
    /// situation: a scatter trigger, a bonus step, an auto spin, or another pass for a manual win.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;

        bool isScatter = m_WonLines[m_WonLinesIndex].IsScatter();

        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;

            // Captured before the flag is cleared, so the waiting blink starts only after the
            // first pass.
            bool needWaitForTakeWinButtonPressed = m_IsWonEffectShowFirstTime;

            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;

            foreach (CPayLine payLine in m_PayLines)
            {
                payLine.HideOutLines();
                payLine.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
                m_BonusBackAudio.Play();

            if (isScatter)
            {
                SetDarkColor();

                // A trigger in the base game sets the free spins to BonusSpinCount. A retrigger
                // during a bonus adds it, e.g. 3 left + 10 = 13.
                if (!m_IsBonusGameActive)
                    m_BonusSpinCount = BonusSpinCount;
                else
                    m_BonusSpinCount += BonusSpinCount;

                // The panel is shown before m_IsBonusGameActive is set, so it receives whether a
                // bonus was already running.
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

                if (m_IsTournamentActive && !m_IsBonusGameActive)
                    m_TournamentGame.SetUIVisible(false, true);

                m_IsBonusGameActive = true;
                SavePlayerStates();
            }
            else if (m_IsBonusGameActive)
            {
                float delay = CheckBonusGameIcon();

                StartCoroutine(DelayAction(delay, delegate 
                { 
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();

                // Auto play continues only if the tournament, when active, still allows it.
                if (CheckTournamentsGame())
                {
                    StartCoroutine(DelayAction(AutoSpinTimeout, delegate
                    {
                        StartSpin();

                    }));
                }
            }
            else
            {
                // A manual win keeps cycling until Take or Risk is pressed.
                ShowAllWonEffects();

                if (needWaitForTakeWinButtonPressed)
                    PlayWaitingTakeWon();
            }
        }
    }

    /// <summary>
    /// Darkens all symbols only in grayscale mode, but always darkens the line labels.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            CSymbolGryphonTreasuresDeluxe[,] symbols = m_Symbols;
            int ReelsNum = symbols.GetLength(0);
            int SymbolsNum = symbols.GetLength(1);

            for (int reelId = 0; reelId < ReelsNum; reelId++)
                for (int symbolId = 0; symbolId < SymbolsNum; symbolId++)
                    symbols[reelId, symbolId].SetDarkColor();
        }

        foreach (CPayLine payLine in m_PayLines)
            payLine.SetLabelDarkColor();
    }

    /// <summary>
    /// Passing true tells the panel the bonus is over. Take and Risk then offer the accumulated
    /// bonus win.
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
    /// WaitForSeconds uses scaled time. If the coroutine is stopped or this object is destroyed,
    /// the callback never runs.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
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
    /// Ends the bonus when no free spins remain; otherwise spins again.
    /// </summary>
    private void OnBonusEffectFinished()
    {
        if (m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
            return;
        }

        StartSpin();
    }

    /// <summary>
    /// Enables Take and Risk before starting the blink loop.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;

        PlayWaitingEffect();
    }

    /// <summary>
    /// With the default 2 s, schedules sprite swaps at 0, 0.5, 1.0 and 1.5 s, alternating which
    /// button looks lit. It then plays the clip and schedules itself again at 2 s. Each delegate
    /// captures its own IsTakeEnabled, declared inside the loop.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            float time = 0f;

            for (int i = 0; i < 4; i++)
            {
                bool IsTakeEnabled = (i % 2 == 0);
                time = (PlayWaitingEffectTime / 4f) * i;

                StartCoroutine(DelayAction(time, delegate
                {
                    SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
                }));
            }

            m_Audio.PlayOneShot(WaitingTakeWon);

            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, delegate
            {
                PlayWaitingEffect();
            }));
        }
    }

    /// <summary>
    /// Both sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite does
    /// nothing once the flag is false. Swaps still pending are dropped by that same check.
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
            TakeButton.image.sprite = (!_IsTakeEnabled ? TakeButtonDisabledSprite : TakeButtonEnabledSprite);
            RiskButton.image.sprite = (!_IsRiskEnabled ? RiskButtonDisabledSprite : RiskButtonEnabledSprite);
        }
    }

    /// <summary>
    /// Outside tournaments, the bonus fields go to ObscuredPrefs and the credits, lines, bet and
    /// win go through UserManager. In a tournament, the tournament game stores the win and bonus
    /// fields.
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

    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
            m_Credits = (ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits);
            // The line count always starts at UserManager.Instance.MaxLines, whatever count was
            // last used.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = (ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex);
            m_WinSum = (ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0);

            m_IsBonusGameActive = (ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false);
            m_BonusIconType = (ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1);
            m_BonusSpinCount = (ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0);
        }
        else
        {
            // A tournament starts with DefaultCredits, bet index 0 and the tournament's own bet,
            // and resumes its win, bonus, score, spin count and time left.
            CCurrentTournamentData tournamentData = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = tournamentData.m_Bet;

            m_WinSum = tournamentData.m_WinSum;
            m_IsBonusGameActive = tournamentData.m_IsBonusGameActive;
            m_BonusIconType = tournamentData.m_BonusIconType;
            m_BonusSpinCount = tournamentData.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(tournamentData.m_ID, tournamentData.m_Score, tournamentData.m_SpinCount, tournamentData.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows at most one video ad after a finished bonus.
    /// </summary>
    private void TryShowVideoAds()
    {
        if (m_WasBonusGamePlaing)
        {
            m_WasBonusGamePlaing = false;

            if (m_AdsSystem != null)
                m_AdsSystem.ShowVideo();
        }
    }

    /// <summary>
    /// An accepted click resets the debounce timer, so only the first click in each
    /// ButtonDisabledTime window is accepted.
    /// </summary>
    private bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            return false;

        m_ButtonDisabledTimeout = 0f;
        return true;
    }

    private void SetTournamentsWin(int _Win)
    {
        if (m_IsTournamentActive)
            m_TournamentGame.SetWin(_Win);
    }

    private void AddTournamentsScore(int _Score)
    {
        if (m_IsTournamentActive)
            m_TournamentGame.AddScore(_Score);
    }

    /// <summary>
    /// Ends a tournament that cannot continue, but never during a bonus. Returns false once
    /// GameOver has run.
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
    /// Acts only when idle: the won-line index has reached the list's end (true for an empty list),
    /// the reels have stopped and no bonus is running.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
            CheckTournamentsGame();
    }
}
