/*
 * Runs one slot-machine scene: it loads saved or tournament state, spins the reels, gathers the
 * landed symbols into a grid, pays line, wild and scatter wins, and then drives free spins, a
 * double-or-nothing risk round, auto-spin and scene exits. OnSymbolFinished records each visible
 * symbol as it lands, and OnSymbolStopped counts down the stopping symbols until CheckPayLines
 * fills m_WonLines and m_WinSum. Update times the display of those won lines. When the last line
 * finishes, HideWonEffect decides whether free spins start, the next bonus or auto spin runs, or
 * the display loops until Take or Risk. Credits, bet, lines and bonus state are written back
 * through SavePlayerStates after most changes, either to prefs or to the tournament object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start reads this required AudioSource into m_Audio, which plays every reel, win, risk and
/// waiting sound, so the component must exist on the same object.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineJuiceFruits : CSlotMachineBase
{
    /// <summary>
    /// Reading direction for the whole machine: CPT_LeftToRight starts reels and walks pay-line
    /// cells from the first column, and any other value uses the reverse order in StartSpin,
    /// OnSymbolFinished and CheckPayLines.
    /// </summary>
    public ECheckPayLinesType CheckType;
    /// <summary>
    /// Starting balance used when no saved "Credits" key exists, and always used on entering
    /// tournament mode.
    /// </summary>
    public int DefaultCredits = 1000;
    /// <summary>
    /// Bet index used when no saved "BetIndex" key exists; outside tournaments it must be a valid
    /// index into BetLineConfig.
    /// </summary>
    public int DefaultBetIndex = 0;

    public CReelJuiceFruits[] BaseReel = null;
    public CPayLine PayLineBase = null;
    public CPayLineConfig PayLinesConfig = null;
    public CMenuInfo m_MenuInfo = null;
    public Image BaseUIPanelImage = null;

    public Text LinesText = null;
    public Text CreditsText = null;
    public Text BetText = null;
    public Text BetLineText = null;
    public Text WinText = null;

    public Button InfoButton = null;
    public Button AutoButton = null;
    public Button StopAutoButton = null;
    public Button RiskButton = null;
    public Button CloseRiskButton = null;
    public Button DecBetLineButton = null;
    public Button IncBetLineButton = null;
    public Button DecLinesButton = null;
    public Button IncLinesButton = null;
    public Button TakeButton = null;
    public Button SpinButton = null;
    public Button StopSpinButton = null;

    public Sprite TakeButtonEnabledSprite = null;
    public Sprite TakeButtonDisabledSprite = null;
    public Sprite RiskButtonEnabledSprite = null;
    public Sprite RiskButtonDisabledSprite = null;

    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Start overwrites both bounds from UserManager. The integer overload of
    /// UnityEngine.Random.Range excludes the maximum, so -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percentage of bonus-game reel starts that keep their random offset; with 2, draws 2 to 99 of
    /// Range(0, 100) swap in a scatter-free offset on 98 of 100 starts.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// Per-reel start delay in check order: reel i starts after ReelDelayTime × i, so 0, 0.4, 0.8 s
    /// and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    public float ShowStopSpinButtonTimeOut = 1.6f;
    /// <summary>
    /// Free spins granted by each scatter win; a retrigger during a bonus adds this many to the
    /// spins left.
    /// </summary>
    public int BonusSpinCount = 10;

    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;

    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1.0f;

    /// <summary>
    /// Bet per line for each bet step. m_BetLineIndex indexes it, CheckCredits falls back to index
    /// 0, and it is ignored in tournament mode.
    /// </summary>
    public int[] BetLineConfig = null;

    /// <summary>
    /// Won-line size thresholds: two symbols or fewer play the short clip, three or four the middle
    /// clip, and five or more the long clip with the extra effect.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Minimum time between accepted button clicks; see IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;

    /// <summary>
    /// Display time of each won line on every pass after the first; the first pass uses the line's
    /// own show time.
    /// </summary>
    private float WonEffectShowSecondTime = 1.0f;
    private float WonEffectTime = 2.0f;
    private float ExtraWonEffectTime = 4.0f;
    private float ScatterEffectTime = 6.0f;
    /// <summary>
    /// True during the first pass over m_WonLines. HideWonEffect clears it at the end of a pass,
    /// and CheckPayLines sets it again for each new result.
    /// </summary>
    bool m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// Index into the IconsWon clip lists used for lines paid as a pure wild run instead of by
    /// symbol type.
    /// </summary>
    private const int WildWonAudioIndex = 11;

    /// <summary>
    /// Balance without the pending win. m_WinSum is held apart until TakeWin adds it or a lost risk
    /// round zeroes it.
    /// </summary>
    ObscuredInt m_Credits = 0;
    ObscuredInt m_BetLineIndex = 0;
    ObscuredInt m_ActivePayLinesCount = 0;
    ObscuredInt m_WinSum = 0;

    /// <summary>
    /// Bonus state is saved, so a restart inside free spins resumes them in Init.
    /// </summary>
    ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Stays -1 until set; FinishBonus flow stores ST_INVALID through SetBonusIconType when a bonus
    /// ends.
    /// </summary>
    ObscuredInt m_BonusIconType = -1;
    ObscuredInt m_BonusSpinCount = 0;

    public CBonusGameJuiceFruits m_BonusGame = null;

    public CRiskGameJuiceFruits m_RiskGame = null;

    public AudioClip ReelSpin = null;
    public AudioClip ReelSpinBonus = null;
    public AudioClip ReelStop = null;
    public AudioClip AutoStart = null;
    public AudioClip AutoStop = null;
    public AudioClip BackClose = null;
    public AudioClip Bet = null;
    public AudioClip InfoClose = null;
    public AudioClip InfoNext = null;
    public AudioClip Lines = null;
    public AudioClip TakeWon = null;
    public GameObject ButtonsAudio = null;
    public List<AudioClip> Scatters = null;
    public List<AudioClip> IconsWonShort = null;
    public List<AudioClip> IconsWonMiddle = null;
    public List<AudioClip> IconsWonLong = null;
    public AudioClip IconsWonScatter = null;
    public AudioClip IconsWonScatterLong = null;
    public AudioClip RiskWon = null;
    public AudioClip RiskLost = null;
    public AudioClip WaitingTakeWon = null;

    private float PlayWaitingEffectTime = 2.0f;

    public GameObject BonusBackgroundGroup = null;

    /// <summary>
    /// SetGreyscaleIconMode and SetDarkColor change symbol colours only while this is ET_Grayscale.
    /// </summary>
    EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    public CAdsSystem m_AdsSystem = null;

    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Per-line bet during a tournament; GetBetByIndex returns it for every index, and
    /// LoadPlayerStates takes it from the current tournament.
    /// </summary>
    private int m_TournamentBet = 10;
    public CTournamentGame m_TournamentGame = null;

    public GameObject DebugPanel = null;

    private CReelJuiceFruits[] m_Reels = null;

    private CPayLine[] m_PayLines = null;

    /// <summary>
    /// Last landed symbol per [reel, row], filled by OnSymbolFinished. Entries stay null until a
    /// spin has landed, which is why the colour and hide loops check for null.
    /// </summary>
    private CSymbolJuiceFruits[,] m_Symbols = null;

    /// <summary>
    /// Symbols still to stop in the current spin; a value above zero means a spin is running, and
    /// UpdateBetLineControls and OnTournamentTimeFinushed rely on that.
    /// </summary>
    private int m_SpinedSymbolsCount = 0;

    /// <summary>
    /// Visible symbols landed so far on each reel; reaching SymbolsCount marks the reel as settled
    /// for sound and scatter extension.
    /// </summary>
    private int[] m_SpinedReels = null;

    /// <summary>
    /// Per-row counters for stacking pay-line labels; each Get…LabelPositionYOffset call advances
    /// one so labels on the same row fan out.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets = null;
    private int[] m_RightLabelPositionYOffsets = null;

    /// <summary>
    /// World size of one cell; CoordToPos and the label offsets scale by it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);
    /// <summary>
    /// Number of label slots a cell height is split into: 1.28 / 5 = 0.256 per label step.
    /// </summary>
    public static int LabelOnSymbol = 5;

    /// <summary>
    /// Wins of the last evaluation in display order: pay lines by index, then the scatter entry.
    /// Created at the end of Init.
    /// </summary>
    private List<CWonLineJuiceFruits> m_WonLines = null;
    private int m_WonLinesIndex = 0;
    private bool m_IsWonEffectEnabled = false;
    /// <summary>
    /// Time since the last accepted click, capped by Update once it reaches ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout = 0;
    private float m_WonEffectTime = 0.0f;
    private float m_EffectTimeout = 0.0f;
    /// <summary>
    /// Set by StartSpin for manual base-game spins. Update then shows the stop button once
    /// ShowStopSpinButtonTimeOut has passed.
    /// </summary>
    private bool m_CanShowStopSpinButton = false;
    private float m_ShowStopSpinButtonTime = 0;
    private bool m_IsAutoSpin = false;
    /// <summary>
    /// Set when a bonus round finishes and cleared by the next paid spin or by TryShowVideoAds, so
    /// the video ad plays only once per finished bonus.
    /// </summary>
    private bool m_WasBonusGamePlaing = false;
    private bool m_IsRiskGameActive = false;
    /// <summary>
    /// Scatters landed so far in the current spin, counted symbol by symbol while reels stop.
    /// </summary>
    private int m_ScatterCount = 0;
    /// <summary>
    /// Allows the scatter extension of the remaining reels once per spin; StopSpin clears it so a
    /// manual stop cannot extend.
    /// </summary>
    private bool m_CanContinueSpin = false;

    /// <summary>
    /// Guards the take/risk blink; sprite callbacks still pending after StopWaitingEfect do nothing
    /// once this is false.
    /// </summary>
    private bool m_IsWaitingEnabled = false;
    private Coroutine m_WaitingEffect;

    private AudioSource m_Audio;
    /// <summary>
    /// Paused while won lines show during a bonus and resumed after the pass; both uses skip it
    /// while it is null.
    /// </summary>
    private AudioSource m_BonusBackAudio = null;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    void Start()
    {
        // Banners are requested first, and every ad call here tolerates a missing ads system.
        if (m_AdsSystem != null)
            m_AdsSystem.ShowBanners();

        // Keeps the screen awake and runs at a low 10 fps with no vsync during loading; Init
        // raises this to vsync at 40 fps when setup is done.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // All four cameras are looked up by object name and given DisplayAspect, so renaming one
        // of them breaks startup.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();

        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Spin randomness and the bonus scatter chance come from UserManager and replace the
        // inspector values.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key must be set before LoadPlayerStates so that reads use the same key as the writes
        // in SavePlayerStates.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        LoadPlayerStates();

        Init();
    }

    private void Init()
    {
        // Pay lines are created first because SetBaseGameControlsVisible and UpdateBetLineControls
        // below index m_PayLines.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);

        m_MenuInfo.Init(this);

        // Tournament mode hides the base bet, lines, credit and win controls.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus with spins left resumes immediately with a spin. A saved bonus with zero
        // spins is dropped, and its pending win is then paid out just below.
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
            }
        }

        if (m_IsTournamentActive)
            m_TournamentGame.StartGame();

        // A win left untaken at shutdown outside a bonus goes straight to credits on the next
        // start; during a bonus it stays pending.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += (int)m_WinSum;
            AddTournamentsScore((int)m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = GetBet().ToString();

        UpdateBetLineControls();
        // Credit checks are skipped during a bonus because free spins cost nothing and
        // CheckCredits could end the game.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // Allocated only now, after a resumed bonus spin may already have run; HideAllWonEffects
        // tolerates the null list for that reason.
        m_WonLines = new List<CWonLineJuiceFruits>();

        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        // Restores normal rendering after the 10 fps loading setting from Start.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    void Update()
    {
        // Debounce timer; it stops growing at ButtonDisabledTime so the next click is accepted at
        // once.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            m_ButtonDisabledTimeout += Time.deltaTime;

        // Counts up only while a manual spin is running. The stop button appears once after more
        // than 1.6 s.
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

        // Advances the current won line's display; passing m_EffectTimeout moves to the next line
        // or ends the pass in HideWonEffect.
        if (m_IsWonEffectEnabled)
        {
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout)
                HideWonEffect();
        }
    }

    public void StartSpin()
    {
        // Scatter counting and the one-time reel extension are reset for the new spin before any
        // reel starts.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Payment depends on mode: a free spin uses up one bonus spin, a tournament spin is handed
        // to the tournament object, and a normal spin deducts bet × lines from credits.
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

        // Spin stays disabled until CheckPayLines re-enables it. Manual base spins also arm the
        // delayed stop button and show Auto.
        SpinButton.interactable = false;
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;

            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int reelsCount = m_Reels.Length;
        for (int i = 0; i < reelsCount; i++)
        {
            // Reels start in check order, so with 5 reels right-to-left, i = 0 starts reel 4 with
            // no delay and reel 0 starts last.
            int index = CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : reelsCount - 1 - i;
            int offset = UnityEngine.Random.Range(RandMin, RandMax);
            if (m_IsBonusGameActive)
            {
                // During a bonus, a draw of Range(0, 100) at or above the chance replaces the
                // offset with the reel's GetSpinOffsetWithoutScatter result.
                if (UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
                    offset = m_Reels[index].GetSpinOffsetWithoutScatter(offset);
            }

            // Each reel returns how many symbols it will report; their sum is what OnSymbolStopped
            // counts down to zero.
            m_SpinedSymbolsCount += m_Reels[index].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, offset);
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();

        // Saved right after the bet is taken and the bonus counter decremented, so a restart
        // cannot repeat a paid or free spin.
        SavePlayerStates();

        // Bonus spins start silent; the bonus spin sound is started only by the scatter extension.
        if (!m_IsBonusGameActive)
            m_Audio.PlayOneShot(ReelSpin);
    }

    public void StopSpin()
    {
        // Cuts the spin sound, hides the stop button and blocks the scatter extension, then tells
        // every reel to stop.
        m_Audio.Stop();

        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        m_CanContinueSpin = false;

        foreach (CReelJuiceFruits reel in m_Reels)
        {
            reel.StopSpin();
        }
    }

    public float GetSpinSpeed()
    {
        return SpinSpeed;
    }
    public Vector2 GetCellSize()
    {
        return CSlotMachineJuiceFruits.CellSize;
    }
    public int GetReelsCount()
    {
        return CSlotMachineBase.ReelsCount;
    }
    public int GetWinSum()
    {
        return (int)m_WinSum;
    }
    public int GetBet()
    {
        return GetBetByIndex((int)m_BetLineIndex);
    }
    /// <summary>
    /// Outside tournaments the index must lie within BetLineConfig. In tournaments the index is
    /// ignored and the fixed tournament bet is returned.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (!m_IsTournamentActive)
            return BetLineConfig[BetIndex];

        return m_TournamentBet;
    }
    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }
    public void SetBonusIconType(ESymbolTypeJuiceFruits _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }
    public ESymbolTypeJuiceFruits GetBonusIconType()
    {
        // Converts the stored int back to the enum; -1 from a fresh start maps to no defined
        // symbol type unless the enum has one.
        return (ESymbolTypeJuiceFruits)(int)m_BonusIconType;
    }
    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Takes the scene reels from BaseReel in order, so BaseReel needs at least ReelsCount entries.
    /// Each reel is shifted by a random offset so the first screen varies.
    /// </summary>
    private void InitReels()
    {
        m_Reels = new CReelJuiceFruits[CSlotMachineBase.ReelsCount];
        m_SpinedReels = new int[CSlotMachineBase.ReelsCount];
        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            CReelJuiceFruits reel = BaseReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels[i] = reel;
        }
    }

    /// <summary>
    /// Resets the label stacking counters and instantiates one CPayLine per configured line;
    /// m_ActivePayLinesCount decides which of them are shown.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        for (int i = 0; i < CSlotMachineBase.SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int payLinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[payLinesCount];
        for (int i = 0; i < payLinesCount; i++)
        {
            CPayLine line = Instantiate(PayLineBase);
            // Index i and the total count are passed so each line can place itself, and false
            // marks it as a regular line rather than a scatter line.
            line.Init(this, i, payLinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            line.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = line;
        }
    }

    /// <summary>
    /// Builds a temporary line through the given scatter cells with the scatter colour, id 0 and
    /// count 0; CheckPayLines creates a new one on each scatter win.
    /// </summary>
    CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine line = Instantiate(PayLineBase);
        line.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        line.GetComponent<Transform>().SetParent(transform);
        return line;
    }

    /// <summary>
    /// Only allocates the grid; it fills as symbols land in OnSymbolFinished.
    /// </summary>
    private void InitSymbols()
    {
        m_Symbols = new CSymbolJuiceFruits[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
    }

    /// <summary>
    /// Records a landed symbol. Rows outside 0..SymbolsCount-1 are ignored, so they never reach the
    /// grid, the reel counters or the scatter count.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolJuiceFruits _Symbol)
    {
        if (_SymbolIndex < 0 || _SymbolIndex >= CSlotMachineBase.SymbolsCount)
            return;

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        if (_Symbol.GetSymbolType() == ESymbolTypeJuiceFruits.ST_SCATTER)
            m_ScatterCount++;

        int reelsCount = m_Reels.Length;
        // Runs once per reel, when its last visible symbol lands, to pick the stop sound and
        // possibly extend the remaining reels.
        if (m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
        {
            bool hasScatter = false;
            for (int i = 0; i < CSlotMachineBase.SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeJuiceFruits.ST_SCATTER)
                {
                    hasScatter = true;
                    break;
                }
            }

            // Reels still to stop in check order: with 5 reels left-to-right, reel 1 leaves 5 − 1
            // − 1 = 3; right-to-left, reel 1 leaves 1.
            int reelsLeft = CheckType == ECheckPayLinesType.CPT_LeftToRight ? reelsCount - _ReelIndex - 1 : _ReelIndex;
            // The scatter clip plays only if this reel shows a scatter and three scatters are
            // still reachable. hasScatter means m_ScatterCount is at least 1, so the index is at
            // least 0.
            AudioClip audio = hasScatter && m_ScatterCount + reelsLeft >= 3 ? Scatters[m_ScatterCount - 1] : ReelStop;
            m_Audio.PlayOneShot(audio);

            // Once two scatters are visible and reels remain, every reel still to stop is extended
            // once. The extensions are staggered by half of ScatterSpinTime: 1.5, 2.25, 3.0 s.
            // Clearing m_CanContinueSpin limits this to one extension per spin.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && reelsLeft > 0)
            {
                // The bonus spin sound replaces the stop clip once that clip has had time to
                // finish.
                StartCoroutine(DelayAction(audio.length, () => { m_Audio.Stop(); m_Audio.PlayOneShot(ReelSpinBonus); }));

                float time = ScatterSpinTime;
                for (int i = 1; i <= reelsLeft; i++)
                {
                    // Extended reels are the next ones in check order, the nearest first, so they
                    // stop one after another.
                    m_Reels[CheckType == ECheckPayLinesType.CPT_LeftToRight ? _ReelIndex + i : _ReelIndex - i].ContinueSpin(time, ScatterSpinSpeed);
                    time += ScatterSpinTime / 2;
                }

                m_CanContinueSpin = false;
            }
        }

    }

    /// <summary>
    /// When the last spinning symbol reports, evaluation waits one ReelStop clip length so the stop
    /// sound is heard before wins are shown.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolJuiceFruits _Symbol)
    {
        m_SpinedSymbolsCount--;
        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();
            StartCoroutine(DelayAction(ReelStop.length, () => { CheckPayLines(); StopSpinButton.gameObject.SetActive(false); m_CanShowStopSpinButton = false; }));
        }
    }

    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool isBonus = _IsBonusGameActive;
        // The active flag follows only _IsBonusGameFinished; _IsBonusGameActive merely chooses
        // whether the first spin waits for CheckBonusGameIcon.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        // A finished bonus leaves its total pending and starts the take/risk blink. Otherwise the
        // panel closing starts the first free spin.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeJuiceFruits.ST_INVALID);

            PlayWaitingTakeWon();
        }
        else
        {
            if (isBonus)
            {
                float time = CheckBonusGameIcon();
                StartCoroutine(DelayAction(time, () => { StartSpin(); }));
            }
            else
                StartSpin();
        }
    }

    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// Risk is re-enabled in every case. A loss zeroes the pending win and leaves only the close
    /// button. A win doubles it, so 40 becomes 80. A dead heat keeps the amount but still offers
    /// Take.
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
            SetTournamentsWin((int)m_WinSum);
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
                SetTournamentsWin((int)m_WinSum);
                SavePlayerStates();

                m_Audio.PlayOneShot(RiskWon);
            }
        }
    }

    /// <summary>
    /// After the risk panel closes, the bet and line checks run again, since the balance may no
    /// longer cover the bet.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// The exit waits ExitTimeout so the close sound can play, then shuts the ads system down
    /// before the scene is replaced.
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();

            SceneManager.LoadScene("Lobby");
        }));
    }

    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();

            // Stores this scene's name as the previous scene before leaving, presumably so the
            // free-credits scene can return here.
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
                m_AdsSystem.Shutdown();

            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// The change of ±1 is only applied if SetActivePayLinesCount accepts both the click timing and
    /// the new range.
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
    /// Grants 5 free spins and opens the bonus panel at once. The panel receives the flag before it
    /// is set, so it can tell a retrigger from a new bonus.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 5;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
        if (m_IsTournamentActive && !m_IsBonusGameActive)
            m_TournamentGame.SetUIVisible(false, true);
        m_IsBonusGameActive = true;
    }

    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    /// <summary>
    /// The won-line display is stopped before the info menu opens, and the pay table is refreshed
    /// for the current bet and lines.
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
    /// Only switches auto mode on. The next evaluation without Take/Risk collects the win and spins
    /// again after AutoSpinTimeout.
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

    public void OnStopAutoButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            m_IsAutoSpin = false;

            // If wins are still showing when auto stops, the player gets Take/Risk and Spin as
            // after a manual spin; otherwise Auto comes back.
            if (m_IsWonEffectEnabled)
            {
                AutoButton.gameObject.SetActive(false);
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);

                SpinButton.interactable = true;
            }
            else
                AutoButton.gameObject.SetActive(true);

            StopAutoButton.gameObject.SetActive(false);

            m_ButtonsAudio.PlayOneShot(AutoStop);
        }
    }

    /// <summary>
    /// Closing an open risk round first resets its buttons. The win is then collected and an ad may
    /// follow a finished bonus.
    /// </summary>
    public void OnTakeButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            if (m_IsRiskGameActive)
                OnCloseRiskButtonClick();

            StopWaitingEfect();

            TakeButton.gameObject.SetActive(false);
            RiskButton.gameObject.SetActive(false);

            TakeWin();

            TryShowVideoAds();
        }
    }

    /// <summary>
    /// Not debounced: it opens the risk panel and clears the win display. Risk stays
    /// non-interactable until OnRiskGameFinished.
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
    /// Not debounced: it hides the risk panel and resets Take and Risk to hidden but interactable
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
    /// Adds the pending win to credits. Balance, tournament score and save are updated only when
    /// there was something to add, but the credit and tournament checks always run.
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
    /// Lowers bet and then lines until they fit, and ends the game when even one line at the chosen
    /// bet is unaffordable. Tournaments always pass.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
            return true;

        bool hasCredits = false;
        // The pending win counts toward affordability, so a player whose balance alone is too low
        // is not ended while a win is waiting.
        int credits = (int)m_Credits + (int)m_WinSum;
        // With BetLineConfig {1, 5, 10}, index 2, 5 lines and 30 credits: 10 × 5 = 50 fails, 5 × 5
        // = 25 fits, so index becomes 1. Index 0 is taken even if it does not fit.
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= credits || i == 0)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Steps the line count down from the current value; if the count is 0 the loop does not
        // run and the game ends.
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= credits)
            {
                m_ActivePayLinesCount = i;
                hasCredits = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (!hasCredits)
        {
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables every play control, then shows the game-over menu, or the tournament-over menu with
    /// the final score.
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
            m_MenuInfo.ShowGameOverMenu();
        else
        {
            m_TournamentGame.GameOver();
            m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
        }
    }

    /// <summary>
    /// The debounce runs before the range check, so a rejected out-of-range click still uses up the
    /// 0.3 s window.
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

                // Lines are hidden with the old count and shown with the new one, so shrinking
                // hides the dropped lines and growing shows the added ones.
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
        }
    }

    /// <summary>
    /// Valid indices are 0 to BetLineConfig.Length − 1; like the line setter, it resets the won
    /// display and saves on success.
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
    /// Refreshes the labels and enables each ± button only when the change is allowed and
    /// affordable against m_Credits, which leaves out the pending win.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool hasNextLinesCount = m_ActivePayLinesCount < m_PayLines.Length && (GetBet() * (m_ActivePayLinesCount + 1)) <= m_Credits;
        bool hasNextBet = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;
        // Changes are blocked during auto-spin, a bonus, a won display, a risk round, a running
        // spin, or while a win is pending.
        bool isAlowClick = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = isAlowClick && hasNextLinesCount;
        IncBetLineButton.interactable = isAlowClick && hasNextBet;

        DecLinesButton.interactable = isAlowClick && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = isAlowClick && m_BetLineIndex > 0;

        // Hides lines beyond the active count, which covers counts lowered by CheckCredits.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
            m_PayLines[i].HideLine();
    }

    /// <summary>
    /// Shows or hides the base-game controls and labels; when hiding, it also hides all pay lines,
    /// since tournaments use their own UI.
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
                m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// The pay table is updated only while the info menu is active and enabled.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
    }

    /// <summary>
    /// Maps a (reel, row) cell to a position centred on the grid; the counts are halved with
    /// integer division, so a count of 5 gives 2 and column 0 lands 2 × 1.4 = 2.8 left of centre.
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        Vector2 pos = new Vector2(
            (_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x,
            (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
        return pos;
    }

    /// <summary>
    /// Successive calls for the same row return 0, −1, +1, −2, +2 … label steps of 0.256: an odd
    /// step s becomes −(s + 1), and halving gives the signed step.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float offsetStep = CellSize.y / CSlotMachineJuiceFruits.LabelOnSymbol;
        int step = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        if (step % 2 != 0)
            step = -(step + 1);

        return (step / 2) * offsetStep;
    }
    /// <summary>
    /// Same alternating sequence as the left side, kept in a separate counter so left and right
    /// labels stack independently.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float offsetStep = CellSize.y / CSlotMachineJuiceFruits.LabelOnSymbol;
        int step = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;
        if (step % 2 != 0)
            step = step * -1 - 1;

        return (step / 2) * offsetStep;
    }

    /// <summary>
    /// Evaluates every active pay line, then the scatters, adds the wins to m_WinSum, saves, and
    /// decides the follow-up: the won display, the next bonus or auto spin, or game over.
    /// </summary>
    private void CheckPayLines()
    {
        // Every win during the bonus game, lines and scatters alike, is tripled.
        int ratio = IsBonusGameActive() ? 3 : 1;
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            List<int> checkedCells = new List<int>();
            List<CSymbolJuiceFruits> checkedSymbols = new List<CSymbolJuiceFruits>();

            List<int> wildCheckedCells = new List<int>();
            List<CSymbolJuiceFruits> wildCheckedSymbols = new List<CSymbolJuiceFruits>();

            Vector2[] cells = PayLinesConfig.GetLineCells(i);
            // The walk begins at the first cell in check direction; right-to-left starts at the
            // last cell and counts down.
            int index = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : cells.Length - 1;
            bool hasWild = false;

            CSymbolJuiceFruits firstSymbol = m_Symbols[(int)cells[index].x, (int)cells[index].y];
            ESymbolTypeJuiceFruits prevSymbolType = firstSymbol.GetSymbolType();
            // A leading wild fixes no type yet (ST_INVALID), so the first non-wild met later
            // decides the type of the line.
            ESymbolTypeJuiceFruits checkSymbolType = prevSymbolType == ESymbolTypeJuiceFruits.ST_WILD ? ESymbolTypeJuiceFruits.ST_INVALID : prevSymbolType;
            checkedCells.Add(index);
            checkedSymbols.Add(firstSymbol);
            if (prevSymbolType == ESymbolTypeJuiceFruits.ST_WILD)
            {
                wildCheckedCells.Add(index);
                wildCheckedSymbols.Add(firstSymbol);
                hasWild = true;
            }

            for (int j = 1; j < cells.Length; j++)
            {
                int cellIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? j : index - j;

                CSymbolJuiceFruits symbol = m_Symbols[(int)cells[cellIndex].x, (int)cells[cellIndex].y];
                ESymbolTypeJuiceFruits symbolType = symbol.GetSymbolType();

                // The run ends at any scatter, after a leading scatter, or at a non-wild of a
                // different type once a type is fixed.
                if (symbolType == ESymbolTypeJuiceFruits.ST_SCATTER || checkSymbolType == ESymbolTypeJuiceFruits.ST_SCATTER
                    || (checkSymbolType != ESymbolTypeJuiceFruits.ST_INVALID && checkSymbolType != symbolType && symbolType != ESymbolTypeJuiceFruits.ST_WILD))
                    break;

                // firstSymbol follows the latest non-wild, so after the loop it is a symbol of the
                // paying type, or the leading wild if every checked cell was wild.
                if (symbolType != ESymbolTypeJuiceFruits.ST_WILD)
                {
                    checkSymbolType = symbolType;
                    firstSymbol = symbol;
                }
                else
                    hasWild = true;
                checkedCells.Add(cellIndex);
                checkedSymbols.Add(symbol);

                // Any non-wild cell empties the wild run for good, so it is non-empty only when
                // every checked cell is a wild.
                if (wildCheckedCells.Count == j && symbolType == ESymbolTypeJuiceFruits.ST_WILD)
                {
                    wildCheckedCells.Add(cellIndex);
                    wildCheckedSymbols.Add(symbol);
                }
                else
                {
                    wildCheckedCells.Clear();
                    wildCheckedSymbols.Clear();
                }
                prevSymbolType = symbolType;
            }

            int checkedItemsCount = checkedCells.Count;
            // The run pays only if it reaches the paying symbol's own minimum length.
            int minLineSize = firstSymbol.GetMinSize();

            int wildCheckedItemsCount = wildCheckedCells.Count;
            // With no pure wild run the minimum stays at ReelsCount, which a count of 0 never
            // reaches, so only the regular run can pay.
            int wildMinLineSize = GetReelsCount();
            if (wildCheckedItemsCount != 0)
                wildMinLineSize = wildCheckedSymbols[0].GetMinSize();

            // Example: a bet of 2 in the bonus game, a wild plus two cherries, and a cherry cost
            // of 20 for three give 20 × 2 × 2 × 3 = 240 against a wildSum of 0.
            if (checkedItemsCount >= minLineSize || wildCheckedItemsCount >= wildMinLineSize)
            {
                // Any wild in the run doubles the regular payout. The pure-wild payout is not
                // doubled, so for an all-wild line the regular sum wins whenever the cost is
                // positive.
                int ratioSequence = hasWild ? 2 : 1;
                int sum = firstSymbol.GetCost(checkedItemsCount) * GetBet() * ratioSequence * ratio;
                int wildSum = 0;
                if (wildCheckedItemsCount != 0)
                {
                    wildSum = wildCheckedSymbols[0].GetCost(wildCheckedItemsCount) * GetBet() * ratio;
                }
                // The larger payout is recorded; a tie goes to the wild branch.
                if (sum > wildSum)
                {
                    float time = WonEffectTime;
                    EWonType won = EWonType.WT_BASE;
                    AudioClip wonAudio = IconsWonShort[(int)firstSymbol.GetSymbolType()];
                    // Clip and effect follow the run length: 2 or fewer short, 3–4 middle, 5 or
                    // more long with WT_EXTRA and 4 s display time.
                    if (checkedItemsCount > ShortWonEffectIconCount && checkedItemsCount < ExtraWonEffectIconCount)
                    {
                        time = WonEffectTime;
                        won = EWonType.WT_BASE;
                        wonAudio = IconsWonMiddle[(int)firstSymbol.GetSymbolType()];
                    }
                    else if (checkedItemsCount >= ExtraWonEffectIconCount)
                    {
                        time = ExtraWonEffectTime;
                        won = EWonType.WT_EXTRA;
                        wonAudio = IconsWonLong[(int)firstSymbol.GetSymbolType()];
                    }

                    SetGreyscaleIconMode();

                    foreach (CSymbolJuiceFruits symbol in checkedSymbols)
                        symbol.ShowWonEffect(won);

                    // Each entry keeps its amount, pay line, cells, symbols, display time and
                    // sound for the won display.
                    m_WonLines.Add(new CWonLineJuiceFruits(sum, m_PayLines[i], checkedCells, checkedSymbols, time, won, m_Audio, wonAudio));

                    m_WinSum += sum;
                }
                else
                {
                    SetGreyscaleIconMode();

                    AudioClip wonAudio = IconsWonShort[WildWonAudioIndex];
                    if (wildCheckedItemsCount > ShortWonEffectIconCount && wildCheckedItemsCount < ExtraWonEffectIconCount)
                    {
                        wonAudio = IconsWonMiddle[WildWonAudioIndex];
                    }
                    else if (wildCheckedItemsCount >= ExtraWonEffectIconCount)
                    {
                        wonAudio = IconsWonLong[WildWonAudioIndex];
                    }

                    foreach (CSymbolJuiceFruits symbol in checkedSymbols)
                        symbol.ShowWonEffect(EWonType.WT_BASE);
                    m_WonLines.Add(new CWonLineJuiceFruits(wildSum, m_PayLines[i], wildCheckedCells, wildCheckedSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, wonAudio));

                    m_WinSum += wildSum;
                }
            }
        }

        // Scatters pay anywhere on the grid. They are collected reel by reel, top row index first,
        // and numbered 0.. in that order for the scatter line.
        List<Vector2> cellsscatter = new List<Vector2>();
        List<int> cellIndexesscatter = new List<int>();
        List<CSymbolJuiceFruits> symbolsscatter = new List<CSymbolJuiceFruits>();
        int lineSize = 0;

        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            for (int j = 0; j < CSlotMachineBase.SymbolsCount; j++)
            {
                CSymbolJuiceFruits symbol = m_Symbols[i, j];
                if (symbol.GetSymbolType() == ESymbolTypeJuiceFruits.ST_SCATTER)
                {
                    cellsscatter.Add(new Vector2(i, j));
                    symbolsscatter.Add(symbol);
                    cellIndexesscatter.Add(lineSize++);
                }
            }
        }

        // The first scatter's minimum size decides whether the scatter count pays.
        if (symbolsscatter.Count > 0 && symbolsscatter[0].GetMinSize() <= lineSize)
        {
            SetGreyscaleIconMode();
            CPayLine line = CreateScatterLine(cellsscatter);
            // Scatter pay scales with all active lines: a cost of 5 at bet 2 on 10 lines outside
            // the bonus gives 5 × 2 × 10 × 1 = 100.
            int sum = symbolsscatter[0].GetCost(lineSize) * GetBet() * m_ActivePayLinesCount * ratio;
            AudioClip wonAudio = lineSize < 3 ? IconsWonScatter : IconsWonScatterLong;
            // Three or more scatters are recorded as WT_SCATTER without starting symbol effects
            // here, and Take and Risk stay disabled. Fewer are shown at once as a normal win.
            if (lineSize >= 3)
            {
                m_WonLines.Add(new CWonLineJuiceFruits(sum, line, cellIndexesscatter, symbolsscatter, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, wonAudio));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineJuiceFruits(sum, line, cellIndexesscatter, symbolsscatter, ScatterEffectTime, EWonType.WT_BASE, m_Audio, wonAudio));

                foreach (CSymbolJuiceFruits symbol in symbolsscatter)
                    symbol.ShowWonEffect(EWonType.WT_BASE);
            }

            m_WinSum += sum;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin((int)m_WinSum);

        SavePlayerStates();

        // Outside tournaments, unaffordable play ends the game here, before any win display. The
        // pending win already counts toward the balance.
        if (!m_IsTournamentActive && !CheckCredits())
            return;

        if (m_IsBonusGameActive)
            m_BonusGame.SetWinText(m_WinSum);

        // A win skips the tournament check because of the short-circuit; without a win, a finished
        // tournament ends the game and nothing follows.
        if (m_WonLines.Count > 0 || CheckTournamentsGame())
        {
            if (!m_IsAutoSpin)
            {
                SpinButton.interactable = true;
                AutoButton.gameObject.SetActive(false);
            }

            // Take and Risk are offered only in manual play; auto-spin collects the win when the
            // display pass ends.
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
                // Without a win, a bonus moves on to the next free spin or the end of the bonus,
                // and auto-spin collects and spins again after 0.5 s. Manual play just waits for
                // Spin.
                if (m_IsBonusGameActive)
                {
                    float time = CheckBonusGameIcon();
                    StartCoroutine(DelayAction(time, () => { OnBonusEffectFinished(); }));
                }
                else if (m_IsAutoSpin)
                {
                    TakeWin();
                    StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
                }
            }
        }
    }

    /// <summary>
    /// Greys the whole grid once per evaluation, just before the first win is added; later wins
    /// find m_WonLines non-empty and skip it.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
        {
            CSymbolJuiceFruits[,] symbols = m_Symbols;
            int length0 = symbols.GetLength(0);
            int length1 = symbols.GetLength(1);
            for (int i = 0; i < length0; i++)
            {
                for (int j = 0; j < length1; j++)
                {
                    CSymbolJuiceFruits symbol = symbols[i, j];
                    if (symbol != null)
                        symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts a pass over m_WonLines from the first entry with a fresh timer, pausing the bonus
    /// music while wins play.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0.0f;
        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive && m_BonusBackAudio != null)
            m_BonusBackAudio.Pause();

        ShowWonEffect();
    }

    /// <summary>
    /// Stops sounds and resets every line, symbol and won entry to the idle look. It is safe before
    /// the grid or list exist, which happens when Init resumes a bonus.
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

        CSymbolJuiceFruits[,] symbols = m_Symbols;
        int length0 = symbols.GetLength(0);
        int length1 = symbols.GetLength(1);
        for (int i = 0; i < length0; i++)
        {
            for (int j = 0; j < length1; j++)
            {
                CSymbolJuiceFruits symbol = symbols[i, j];
                if (symbol != null)
                {
                    symbol.SetBaseColor();
                    symbol.HideWonEffect();
                }
            }
        }

        if (m_WonLines == null)
            return;

        foreach (CWonLineJuiceFruits line in m_WonLines)
            line.HideWonEffect(false);
    }

    /// <summary>
    /// Dims the board and plays the entry at m_WonLinesIndex; Update ends it after m_EffectTimeout.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineJuiceFruits line = m_WonLines[m_WonLinesIndex];

        // On the first pass each entry shows for its GetShowTime; on later passes every entry
        // shows for 1 s.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? line.GetShowTime() : WonEffectShowSecondTime;
        // Before a scatter entry is shown, every symbol's won effect is cleared so only the
        // scatter effect stays visible.
        if (line.IsScatter())
        {
            CSymbolJuiceFruits[,] symbols = m_Symbols;
            int length0 = symbols.GetLength(0);
            int length1 = symbols.GetLength(1);
            for (int i = 0; i < length0; i++)
                for (int j = 0; j < length1; j++)
                    symbols[i, j].HideWonEffect();
        }

        line.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// After the last won line: a scatter win starts the free spins (or adds to them), a bonus
    /// continues to the next spin, auto-spin collects and spins again, and otherwise the lines loop
    /// until a button is clicked. The take/risk blinking starts after the first full pass.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0;
        bool isScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        if (m_WonLinesIndex >= m_WonLines.Count)
        {
            m_IsWonEffectEnabled = false;

            // Records whether the pass that just ended was the first before the flag is cleared.
            bool wasWonEffectFirst = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;

            foreach (CPayLine line in m_PayLines)
            {
                line.HideOutLines();
                line.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive && m_BonusBackAudio != null)
                m_BonusBackAudio.Play();

            if (isScatter)
            {
                SetDarkColor();
                // A retrigger adds to the spins left, so 3 left plus 10 gives 13; otherwise a new
                // bonus starts with 10.
                m_BonusSpinCount = m_IsBonusGameActive ? m_BonusSpinCount + BonusSpinCount : BonusSpinCount;
                // The panel receives the flag before it is set to true, so it can tell a retrigger
                // from a new bonus.
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
                if (m_IsTournamentActive && !m_IsBonusGameActive)
                    m_TournamentGame.SetUIVisible(false, true);
                m_IsBonusGameActive = true;
                SavePlayerStates();
            }
            else if (m_IsBonusGameActive)
            {
                float time = CheckBonusGameIcon();
                StartCoroutine(DelayAction(time, () => { OnBonusEffectFinished(); }));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();

                // Auto-spin continues only while the tournament allows it; otherwise
                // CheckTournamentsGame has already ended the game.
                if (CheckTournamentsGame())
                    StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
            }
            else
            {
                ShowAllWonEffects();

                if (wasWonEffectFirst)
                    PlayWaitingTakeWon();
            }
        }
        else
            ShowWonEffect();
    }

    /// <summary>
    /// Dims all symbols (in grayscale mode) and all line labels as the background for the
    /// highlighted won line.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            CSymbolJuiceFruits[,] symbols = m_Symbols;
            int length0 = symbols.GetLength(0);
            int length1 = symbols.GetLength(1);
            for (int i = 0; i < length0; i++)
                for (int j = 0; j < length1; j++)
                    symbols[i, j].SetDarkColor();
        }

        foreach (CPayLine line in m_PayLines)
            line.SetLabelDarkColor();
    }

    /// <summary>
    /// Opens the bonus panel in its finished state and shows Take and Risk for the collected bonus
    /// total instead of Auto.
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
    /// Runs the callback after a delay on WaitForSeconds, which uses scaled time; the callback runs
    /// whatever the state is by then.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }

    /// <summary>
    /// Saves state and returns a zero delay, so the delayed callers continue after a single yield.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();

        return 0.0f;
    }

    /// <summary>
    /// Ends the bonus when no free spins are left; otherwise it starts the next free spin.
    /// </summary>
    private void OnBonusEffectFinished()
    {
        if (m_BonusSpinCount <= 0)
            FinishBonusGame();
        else
            StartSpin();
    }

    /// <summary>
    /// Makes Take and Risk clickable and starts the repeating blink that prompts the player to
    /// choose.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            int parts = 4;
            float time = 0.0f;
            for (int i = 0; i < parts; i++)
            {
                // A 2 s cycle in 4 parts switches sprites at 0, 0.5, 1.0 and 1.5 s, alternating
                // Take-lit with Risk-lit, then the clip plays.
                time = (PlayWaitingEffectTime / parts) * i;
                bool isTakeEnabed = i % 2 == 0;
                StartCoroutine(DelayAction(time, () => { SetTakeRiskButtonSprite(isTakeEnabed, !isTakeEnabed); }));
            }

            m_Audio.PlayOneShot(WaitingTakeWon);
            // Only the rescheduling coroutine is kept, so stopping it ends the loop; sprite
            // callbacks already queued are silenced by m_IsWaitingEnabled.
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => { PlayWaitingEffect(); }));
        }
    }

    private void StopWaitingEfect()
    {
        // Both buttons are reset to their enabled sprites while the flag is still true; after the
        // flag is cleared the setter ignores all calls.
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    /// <summary>
    /// Sprite changes apply only while the waiting effect is on.
    /// </summary>
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (m_IsWaitingEnabled)
        {
            TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    public override void SavePlayerStates()
    {
        // Normal play writes bonus state to ObscuredPrefs and the rest through UserManager.
        // Tournament play hands only the win and bonus state to the tournament object.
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
        // The mode is read first because it decides whether the state comes from prefs or from the
        // current tournament.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
            // The line count always starts at UserManager's MaxLines, even though
            // SetActivePayLinesCount saves the chosen count.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && ObscuredPrefs.GetBool("IsBonusGameActive");
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            // A tournament always starts with the default credits and bet index 0, and takes its
            // bet, pending win, bonus state, score, spins and time from the current tournament
            // data.
            CCurrentTournamentData currentTournament = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = currentTournament.m_Bet;
            m_WinSum = currentTournament.m_WinSum;
            m_IsBonusGameActive = currentTournament.m_IsBonusGameActive;
            m_BonusIconType = currentTournament.m_BonusIconType;
            m_BonusSpinCount = currentTournament.m_BonusSpinCount;
            m_TournamentGame.LoadPlayerStates(currentTournament.m_ID, currentTournament.m_Score, currentTournament.m_SpinCount, currentTournament.m_TimeLeft);
        }
    }

    /// <summary>
    /// Plays a video ad once after a finished bonus round has been taken or closed.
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
    /// Accepts a click only when 0.3 s have passed since the last accepted one, and restarts the
    /// timer when it does; clicks at 0.0 and 0.2 s accept only the first.
    /// </summary>
    private bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            return false;

        m_ButtonDisabledTimeout = 0.0f;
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
    /// Returns false only in a tournament outside a bonus when the tournament cannot continue; it
    /// then stops auto-spin and ends the game.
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
    /// Ends the tournament at time-out only when the reels are still, no won-line pass is in
    /// progress and no bonus is running; otherwise later checks handle it.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
            CheckTournamentsGame();
    }
}
