/*
 * Runs one slot machine scene: it loads credits, bet, lines and any unfinished bonus state, spins
 * the reels, and scores the symbols that come to rest. It also runs the bonus free-spin game, the
 * double-or-nothing risk game, autospin and a tournament mode. Control runs in a loop. StartSpin
 * starts the reels, which call OnSymbolFinished and OnSymbolStopped as symbols settle. When none
 * are moving, CheckPayLines fills m_WonLines and Update times each effect until HideWonEffect
 * either enters the bonus, continues it through CheckBonusGameIcon, auto-takes and respins, or
 * repeats the effects until Take or Risk. All steps share the symbol grid, m_WinSum, m_Credits and
 * the bonus flags, and SavePlayerStates stores them after most changes.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Start reads this required AudioSource into m_Audio, which plays the reel, win and risk sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineEgyptianTreasures : CSlotMachineBase
{
    #region VARIABLES_AND_OBJECTS
    /// <summary>
    /// World width and height of one reel cell; CoordToPos and the pay line label offsets both
    /// scale by it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.42f, 1.28f);
    /// <summary>
    /// Number of label slots one cell height is split into; with a 1.28 cell height each label step
    /// is 1.28 / 5 = 0.256.
    /// </summary>
    public static int LabelOnSymbol = 5;

    public int DefaultCredits = 1000;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Bounds for the random extra offset each reel spins by; Random.Range with ints excludes the
    /// upper bound, so -5 and 5 give -5 to 4. Start overwrites both from UserManager.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent chance per reel per bonus spin that its offset may keep scatters; a roll of
    /// Random.Range(0, 100) at or above this value strips them, so 2 strips on 98 of 100 rolls.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// Start delay step between reels in spin order: 0, 0.4, 0.8 seconds and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds after a manual spin starts before Update shows the stop button.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;
    /// <summary>
    /// Free spins granted by a scatter win; it sets the count when entering the bonus and adds to
    /// it when the win comes during the bonus.
    /// </summary>
    public int BonusSpinCount = 10;
    /// <summary>
    /// Gap between successive symbol conversions in CheckBonusGameIcon.
    /// </summary>
    public float BonusSetingIconTimeout = 0.25f;
    /// <summary>
    /// Gap between successive pay line highlights in CheckBonusGameIcon.
    /// </summary>
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1;
    public ECheckPayLinesType CheckType;
    public int DefaultBetIndex;

    /// <summary>
    /// A winning run this long or longer uses the extra effect, the long clip and
    /// ExtraWonEffectTime.
    /// </summary>
    private int ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Length of the click debounce window checked by IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    /// <summary>
    /// Per-line effect time on every pass through the wins after the first.
    /// </summary>
    private float WonEffectShowSecondTime = 1;
    private float WonEffectTime = 2;
    private float ExtraWonEffectTime = 4;
    private float ScatterEffectTime = 6;
    /// <summary>
    /// True for the first pass over the wins after a result; the first pass uses each line's own
    /// show time, and its end starts the take/risk blinking.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;

    public CReelEgyptianTreasures[] BaseReel;
    public CReelEgyptianTreasures[] BonusReel;
    public CPayLine PayLineBase;
    public CPayLineConfig PayLinesConfig;

    public CMenuInfo m_MenuInfo;
    public Image BaseUIPanelImage;
    public Text LinesText, CreditsText, BetText, BetLineText, WinText;
    public Button InfoButton, AutoButton, StopAutoButton, RiskButton, CloseRiskButton, DecBetLineButton, IncBetLineButton, DecLinesButton, IncLinesButton, TakeButton, SpinButton, StopSpinButton;
    public Sprite TakeButtonEnabledSprite, TakeButtonDisabledSprite, RiskButtonEnabledSprite, RiskButtonDisabledSprite;

    public int[] BetLineConfig;

    public CBonusGameEgyptianTreasures m_BonusGame;
    public CRiskGameEgyptianTreasures m_RiskGame;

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
    public List<AudioClip> IconsWonLong;
    public AudioClip IconsWonScatter;
    public AudioClip IconsWonBonus;
    public AudioClip IconsSetBonus;
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    public AudioClip WaitingTakeWon;
    public GameObject BonusBackgroundGroup;

    public CAdsSystem m_AdsSystem;
    public GameObject DebugPanel;

    /// <summary>
    /// The obscured fields below hold values that are saved and restored through SavePlayerStates
    /// and LoadPlayerStates.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;
    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Bonus symbol type as an int so it can be stored; -1 is the value used when nothing is
    /// chosen.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;
    /// <summary>
    /// Period of one take/risk blinking cycle in PlayWaitingEffect.
    /// </summary>
    private float PlayWaitingEffectTime = 2;
    /// <summary>
    /// Chooses how symbols outside a win are dimmed: greyscale in SetGreyscaleIconMode or dark
    /// colour in SetDarkColor.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    private CReelEgyptianTreasures[] m_Reels;       //Всегда ссылается на текущий массив реелов, зависит от состояния.
    /// <summary>
    /// Both reel sets exist at once; SetCurrentReel points m_Reels at one of them and hides the
    /// other's symbols.
    /// </summary>
    private CReelEgyptianTreasures[] m_Reels_Base;
    private CReelEgyptianTreasures[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Symbols at rest, indexed [reel, row], written by OnSymbolFinished and read by all scoring;
    /// cells stay null until the first spin ends.
    /// </summary>
    private CSymbolEgyptianTreasures[,] m_Symbols;
    /// <summary>
    /// Symbols still moving in this spin: the sum of each reel's StartSpin return, counted down by
    /// OnSymbolStopped. A value above zero also locks the bet controls.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Rows finished so far per reel this spin; a reel is complete when its entry reaches
    /// SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters that spread the labels of pay lines sharing a row; each offset call
    /// advances one.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    /// <summary>
    /// Wins found by CheckPayLines, shown one at a time, with m_WonLinesIndex as the line currently
    /// shown.
    /// </summary>
    private List<CWonLineEgyptianTreasures> m_WonLines;
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Seconds since the last accepted click; Update grows it up to ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    /// <summary>
    /// Elapsed time of the effect now shown, and the length that ends it.
    /// </summary>
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    /// <summary>
    /// Wild symbols landed so far in this spin, counted as each row settles.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// Allows the scatter suspense extension once per spin; StopSpin also clears it.
    /// </summary>
    private bool m_CanContinueSpin;
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingEffect;
    private AudioSource m_Audio;
    /// <summary>
    /// Bonus background audio, paused while wins are shown during the bonus and resumed after.
    /// </summary>
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Fixed per-line bet in tournament mode, loaded from the tournament data; GetBetByIndex uses
    /// it in place of BetLineConfig.
    /// </summary>
    private int m_TournamentBet = 10;

    public CTournamentGame m_TournamentGame;

    #endregion



    #region BASE_FUNCTIONS

    private void Start()
    {
        // Banners show only when an ads system is assigned; every ads call in this class checks
        // for null first.
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // The frame rate is kept low with vsync off while loading, and Init raises it to vsync 1
        // and 40 at its end.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        // All four cameras look up by name and take the same aspect, so the reels, icons, lines
        // and UI stay aligned.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Spin randomness and the bonus scatter chance come from UserManager and override the
        // Inspector values.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;

        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The crypto key must be set before LoadPlayerStates reads ObscuredPrefs, and
        // LoadPlayerStates must run before Init, which builds the screen from the loaded values.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();
        Init();
    }

    /// <summary>
    /// Builds the pay lines, reels and grid, sets up the bonus, risk, tournament and info menu,
    /// then resumes any saved bonus, credits any saved win, and fills the texts. Pay lines come
    /// first because SetBaseGameControlsVisible loops over them. Reels come before the bonus resume
    /// because SetCurrentReel needs both arrays.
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

        // A saved bonus with spins left resumes with an immediate free spin; one with no spins
        // left is dropped and the base reels are shown again.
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

        // A win left over from an earlier session outside the bonus is credited now, so it is not
        // lost or shown as still pending.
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
        // The credit check is skipped during the bonus, since free spins cost nothing.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        m_WonLines = new List<CWonLineEgyptianTreasures>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    private void Update()
    {
        // Update advances three timers: the click debounce, the delay before the stop button
        // appears, and the length of the current win effect. Ending an effect moves on through
        // HideWonEffect.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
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

        if (m_IsWonEffectEnabled)
        {
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout)
            {
                HideWonEffect();
            }
        }
    }

    /// <summary>
    /// Starts one spin and charges for it. A bonus spin uses up a free spin, a tournament spin is
    /// counted by the tournament game, and otherwise the total bet is deducted: a line bet of 5 on
    /// 20 lines costs 100. The state is saved right after the charge.
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount = 0;
        // Re-arms the one-time scatter suspense extension and clears the previous result's
        // effects.
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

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
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;
        // Only manual base-game spins get the delayed stop button and the autospin button; the
        // autospin button is shown only while such a spin runs.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true);
        }
        m_SpinedSymbolsCount = 0;
        // Reels start in the pay line check direction. With right-to-left checking, Index 0 starts
        // the last reel with no delay, so reels stop in the order the lines are read.
        for (int Index = 0, Count = m_Reels.Length; Index < Count; Index++)
        {
            int I = ((CheckType == ECheckPayLinesType.CPT_LeftToRight) ? Index : (Count - 1 - Index));
            int SpinOffset = UnityEngine.Random.Range(RandMin, RandMax);
            // During the bonus, a roll at or above ChanceGetScatterInBonusGame replaces the offset
            // with one the reel says avoids a scatter.
            if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                SpinOffset = m_Reels[I].GetSpinOffsetWithoutScatter(SpinOffset);
            }
            m_SpinedSymbolsCount += m_Reels[I].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * Index, SpinOffset);
            m_SpinedReels[Index] = 0;
        }
        UpdateBetLineControls();
        SavePlayerStates();
        if (!m_IsBonusGameActive) m_Audio.PlayOneShot(ReelSpin);
    }

    /// <summary>
    /// Stops all reels early, hides the stop button and cancels any pending scatter suspense
    /// extension for this spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;
        foreach (CReelEgyptianTreasures Reel in m_Reels) Reel.StopSpin();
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
    /// In a tournament the index is ignored and the fixed tournament bet is returned.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        return m_IsTournamentActive ? m_TournamentBet : BetLineConfig[BetIndex];
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeEgyptianTreasures _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeEgyptianTreasures GetBonusIconType()
    {
        // Converts the stored int back to the enum; it holds -1 when no bonus symbol is set.
        return (ESymbolTypeEgyptianTreasures)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    #endregion


    #region REELS&SYMBOLS

    /// <summary>
    /// Builds both reel sets from the Inspector arrays, which need at least ReelsCount entries
    /// each. Each reel gets its index, is parented to this object and is moved by a random offset
    /// so the first screen varies. SetCurrentReel then shows the set matching the loaded bonus
    /// flag.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelEgyptianTreasures[ReelsCount];
        m_Reels_Bonus = new CReelEgyptianTreasures[ReelsCount];
        m_SpinedReels = new int[ReelsCount];
        for (int Index = 0; Index < ReelsCount; Index++)
        {
            CReelEgyptianTreasures Reel = BaseReel[Index];
            Reel.Init(this, Index);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels_Base[Index] = Reel;
        }
        for (int Index = 0; Index < ReelsCount; Index++)
        {
            CReelEgyptianTreasures Reel = BonusReel[Index];
            Reel.Init(this, Index);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels_Bonus[Index] = Reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Switches m_Reels between the base and bonus sets and turns the symbol objects of the
    /// inactive set off.
    /// </summary>
    public void SetCurrentReel(bool IsBonusGameActive)
    {
        if (false == IsBonusGameActive)
        {
            Debug.Log("SET BASE REELS");
            m_Reels = m_Reels_Base;
            SetVisibleStatusReel(m_Reels_Base, true);
            SetVisibleStatusReel(m_Reels_Bonus, false);
        } else
        {
            Debug.Log("SET BONUS REELS");
            m_Reels = m_Reels_Bonus;
            SetVisibleStatusReel(m_Reels_Base, false);
            SetVisibleStatusReel(m_Reels_Bonus, true);
        }
    }

    void SetVisibleStatusReel(CReelEgyptianTreasures[] ReelList, bool IsVisible)
    {
        foreach (CReelEgyptianTreasures Reel in ReelList)
        {
            foreach (CSymbolEgyptianTreasures Symbol in Reel.m_Symbols)
            {
                Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    #endregion

    #region PAYLINES

    /// <summary>
    /// Zeroes the label spreading counters and creates one pay line from the prefab per configured
    /// line, each with its own colour and cells.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];
        for (int Index = 0; Index < SymbolsCount; Index++)
        {
            m_LeftLabelPositionYOffsets[Index] = 0;
            m_RightLabelPositionYOffsets[Index] = 0;
        }

        int LinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[LinesCount];
        for (int Index = 0; Index < LinesCount; Index++)
        {
            CPayLine Line = Instantiate(PayLineBase);
            Line.Init(this, Index, LinesCount, PayLinesConfig.GetLineColor(Index), PayLinesConfig.GetLineCells(Index), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            Line.GetComponent<Transform>().SetParent(transform);
            m_PayLines[Index] = Line;
        }
    }

    /// <summary>
    /// Builds a new, separate pay line over the given scatter cells in the scatter colour, used to
    /// outline a scatter win.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine ScatterLine = Instantiate(PayLineBase);
        ScatterLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        ScatterLine.GetComponent<Transform>().SetParent(transform);
        return ScatterLine;
    }

    #endregion

    #region SYMBOLS

    private void InitSymbols()
    {
        // Only allocates the grid; cells are filled as reels stop.
        m_Symbols = new CSymbolEgyptianTreasures[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Records one settled row of one reel. Rows outside 0 to SymbolsCount-1 are ignored. When a
    /// reel's last row arrives it picks the stop sound and may lengthen the spin of the reels still
    /// to stop.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolEgyptianTreasures _Symbol)
    {
        if ((_SymbolIndex < 0) || (_SymbolIndex >= SymbolsCount)) { return; }
        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        ++m_SpinedReels[_ReelIndex];
        if (_Symbol.GetSymbolType() == ESymbolTypeEgyptianTreasures.ST_WILD) { ++m_ScatterCount; }
        int Count = m_Reels.Length;
        // Nothing more happens until all rows of this reel have arrived.
        if (m_SpinedReels[_ReelIndex] != SymbolsCount) { return; }
        bool HasSpecial = false;
        for (int Index = 0; Index < SymbolsCount; Index++)
        {
            if (m_Symbols[_ReelIndex, Index].GetSymbolType() == ESymbolTypeEgyptianTreasures.ST_WILD)
            {
                HasSpecial = true;
                break;
            }
        }
        bool IsRightToLeft = (CheckType == ECheckPayLinesType.CPT_RightToLeft);
        // Reels still to stop after this one in check direction. Left to right with 5 reels,
        // finishing reel 1 leaves 5 - 1 - 1 = 3.
        int ReelsLeft = IsRightToLeft ? _ReelIndex : (Count - _ReelIndex - 1);
        // A scatter sound plays only if this reel shows a wild and three scatters are still
        // reachable. With 2 landed and 1 reel left, 2 + 1 = 3 picks Scatters[1]; otherwise the
        // plain stop clip plays.
        AudioClip Clip = (!HasSpecial || (m_ScatterCount + ReelsLeft < 3)) ? ReelStop : Scatters[m_ScatterCount - 1];
        m_Audio.PlayOneShot(Clip);
        // With two or more scatters down and reels remaining, the rest spin longer for suspense,
        // unless the player stopped the spin or the extension already ran.
        if (m_CanContinueSpin && (m_ScatterCount >= 2) && (ReelsLeft > 0))
        {
            StartCoroutine
                (
                    DelayAction
                        (
                            Clip.length,
                            () =>
                            {
                                m_Audio.Stop();
                                m_Audio.PlayOneShot(ReelSpinBonus);
                            }
                        )
                );

            float SpinTime = ScatterSpinTime;
            // Remaining reels get staggered extra time: 1.5, then 2.25, then 3.0 seconds, and so
            // on.
            for (int Index = 1; Index <= ReelsLeft; Index++)
            {
                m_Reels[IsRightToLeft ? (_ReelIndex - Index) : (_ReelIndex + Index)].ContinueSpin(SpinTime, ScatterSpinSpeed);
                SpinTime += ScatterSpinTime / 2;
            }
            m_CanContinueSpin = false;
        }
    }

    /// <summary>
    /// Counts each symbol stop. When none are moving, scoring waits one stop clip length so the
    /// last stop sound finishes before the result is shown.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolEgyptianTreasures _Symbol)
    {
        --m_SpinedSymbolsCount;
        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();
            StartCoroutine
                (
                    DelayAction
                        (
                            ReelStop.length,
                            () =>
                            {
                                CheckPayLines();
                                StopSpinButton.gameObject.SetActive(false);
                                m_CanShowStopSpinButton = false;
                            }
                        )
                );
        }
    }

    /// <summary>
    /// Runs after the bonus panel closes. The first argument is the bonus state before the panel
    /// was shown, the second whether the bonus ended. It clears the effects and autospin, then
    /// either starts waiting for Take, or continues the bonus.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool LastBonusGameState = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;
        // An ended bonus leaves its total as a pending win: the ad flag is set, the bonus symbol
        // is cleared and the take/risk buttons start blinking.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeEgyptianTreasures.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else
        {
            // A retrigger during a running bonus replays the bonus symbol expansion before the
            // next spin; a fresh bonus starts its first free spin at once.
            if (LastBonusGameState)
            {
                float Timeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(Timeout, () => { OnBonusEffectFinished(); }));
            }
            else
            {
                StartSpin();
            }
        }        
    }

    /// <summary>
    /// Locks Take and Risk while a chosen card is resolved.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// A loss zeroes the win and swaps Risk for the close button. A win doubles it, for example 40
    /// to 80. A dead heat keeps it. In both of the last two cases Take and Risk are usable again
    /// for another round.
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
    /// A lost risk round can leave too few credits, so the credit and tournament checks run once
    /// the panel is hidden.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    #endregion

    #region BUTTONS

    /// <summary>
    /// Each exit plays the close sound, waits ExitTimeout so it can be heard, shuts down ads if
    /// present and loads the target scene.
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () => {
            if (m_AdsSystem != null) {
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
            // Records the scene name so the free credits scene can return here.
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

    /// <summary>
    /// The four step buttons below go through the setters, which check range and the click
    /// debounce.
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
    /// Debug entry into the bonus with one free spin. It shows the bonus panel with the previous
    /// flag before the flag is set, in the same order HideWonEffect uses.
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

    /// <summary>
    /// Toggles the debug panel.
    /// </summary>
    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }
    #endregion

    #region INFO_CONTROLS

    /// <summary>
    /// Clears the win effects, opens the info menu and brings its pay table up to date with the
    /// current bet and lines.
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

    #endregion

    #region SPIN_CONTROLS

    /// <summary>
    /// Autospin is switched on during a running manual spin, since the auto button is only shown
    /// then. The spin's result handling sees the flag and starts the next spin.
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
    /// If wins are still cycling, the pending win gets the Take and Risk buttons back and Spin is
    /// re-enabled; otherwise the auto button returns.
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
    /// Closes an open risk panel first, then stops the blinking, hides Take and Risk, credits the
    /// win and may show a video ad.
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
    /// Opens the risk panel with the current win. Unlike most buttons it does not go through the
    /// click debounce.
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
    /// Closes the risk panel and resets Take, Risk and Close to their idle state, then may show a
    /// video ad.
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

    #region GAME&CREDITS

    /// <summary>
    /// Moves the pending win into credits. Sound, score and saving happen only for a non-zero win.
    /// The credit check runs either way and may lower the bet or end the game. The tournament check
    /// runs last.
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
    /// Outside tournaments it lowers the bet index to the highest that covers the current lines,
    /// counting the pending win as credits. Example with bets 1, 2 and 5, index 2, 10 lines and 30
    /// credits: 50 is too much, 20 fits, so index 1 is chosen and 10 lines stay. With 0 credits
    /// index 0 is chosen, no line count fits and GameOver runs.
    /// </summary>
    private bool CheckCredits()
    {
        if (!m_IsTournamentActive)
        {
            bool EnoughCredits = false;
            int Credits = m_Credits + m_WinSum;
            for (int Index = m_BetLineIndex; Index >= 0; Index--)
            {
                if (Index == 0 || GetBetByIndex(Index) * m_ActivePayLinesCount <= Credits)
                {
                    m_BetLineIndex = Index;
                    break;
                }
            }
            // The line count then shrinks to the largest that fits the chosen bet. If no bet
            // fitted above, the lowest bet is taken and lines shrink. If even one line does not
            // fit, the game ends.
            for (int Index = m_ActivePayLinesCount; Index >= 1; Index--)
            {
                if (GetBet() * Index <= Credits)
                {
                    m_ActivePayLinesCount = Index;
                    EnoughCredits = true;
                    break;
                }
            }
            UpdateBetLineControls();
            if (!EnoughCredits)
            {
                GameOver();
                return false;
            }
            return true;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Disables every control, then shows either the game over menu or, in a tournament, ends the
    /// tournament and shows its score.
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
    /// Accepts 1 to the number of pay lines. It hides the old active lines, shows the new ones and
    /// passes whether the info menu is open, refreshes the controls and menu, then saves.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() && (_Count >= 1) && (_Count <= m_PayLines.Length))
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();
            for (int Index = 0; Index < m_ActivePayLinesCount; Index++) { m_PayLines[Index].HideLine(); }
            m_ActivePayLinesCount = _Count;
            for (int Index = 0; Index < m_ActivePayLinesCount; Index++) { m_PayLines[Index].ShowLine(m_MenuInfo.isActiveAndEnabled); }
            UpdateBetLineControls();
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(Lines);
            SavePlayerStates();
        }
    }

    /// <summary>
    /// Accepts any index inside BetLineConfig, then clears the effects, refreshes the controls and
    /// menu and saves.
    /// </summary>
    private void SetBetLineIndex(int _Index)
    {
        if (IsButtonClickEnabled() && (_Index >= 0) && (_Index < BetLineConfig.Length))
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
    /// Refreshes the bet texts and the step buttons. Increases are allowed only if the new total
    /// fits m_Credits alone, without the pending win. All steps are locked during autospin, the
    /// bonus, win effects, risk, a running spin or while a win waits to be taken. Lines past the
    /// active count are hidden.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();
        bool CanIncLines = m_ActivePayLinesCount < m_PayLines.Length ? GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits : false;
        bool CanIncBetLine = m_BetLineIndex < BetLineConfig.Length - 1 ? GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits : false;
        bool CanInteractiveControls = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
        IncLinesButton.interactable = CanInteractiveControls && CanIncLines;
        IncBetLineButton.interactable = CanInteractiveControls && CanIncBetLine;
        DecLinesButton.interactable = CanInteractiveControls && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = CanInteractiveControls && m_BetLineIndex > 0;
        for (int Index = m_ActivePayLinesCount; Index < m_PayLines.Length; Index++) { m_PayLines[Index].HideLine(); }
    }

    /// <summary>
    /// Tournament mode hides the base bet and credit panel and all pay lines.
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
            for (int Index = 0; Index < m_PayLines.Length; Index++)
            {
                m_PayLines[Index].HideLine();
            }
        }
    }

    /// <summary>
    /// Updates the pay table only while the info menu is shown.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Centres the grid on this object using integer halves. With 5 reels and 3 rows, cell (0, 0)
    /// maps to ((0 - 2) * 1.42, (0 - 1) * 1.28) = (-2.84, -1.28).
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call returns the next label slot for this row, alternating around the centre: counts 0,
    /// 1, 2, 3, 4 give 0, -D, +D, -2D, +2D. Odd counts become -C - 1, and C / 2 is integer division
    /// before the float multiply.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float D = CellSize.y / LabelOnSymbol;
        int C = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex] = C + 1;
        if (C % 2 != 0) C = -C - 1;
        return C / 2 * D;
    }

    /// <summary>
    /// Same alternating slot sequence as the left side, with its own per-row counters.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float D = CellSize.y / LabelOnSymbol;
        int C = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex] = C + 1;
        if (C % 2 != 0) C = C * -1 - 1;
        return C / 2 * D;
    }

    /// <summary>
    /// Scores the stopped grid. For each active line it follows the run from the first cell in
    /// check direction, letting wilds match anything, and pays the better of the run win and an
    /// all-wild win. It then adds a whole-grid wild scatter win, saves, and either starts the win
    /// effects, continues the bonus, or respins in autospin.
    /// </summary>
    private void CheckPayLines()
    {
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();
        for (int LineIndex = 0; LineIndex < m_ActivePayLinesCount; LineIndex++)
        {
            List<int> IndexesRange = new List<int>();
            List<CSymbolEgyptianTreasures> SymbolsRange = new List<CSymbolEgyptianTreasures>();
            List<int> IndexesRange_Special = new List<int>();
            List<CSymbolEgyptianTreasures> SymbolsRange_Special = new List<CSymbolEgyptianTreasures>();
            Vector2[] LineCells = PayLinesConfig.GetLineCells(LineIndex);
            int Index = (CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : LineCells.Length - 1);
            // The first cell sets the run. A wild start leaves the concrete type as ST_INVALID, so
            // any symbol may follow until a non-wild fixes the type.
            CSymbolEgyptianTreasures FirstSymbol = m_Symbols[(int)LineCells[Index].x, (int)LineCells[Index].y];
            ESymbolTypeEgyptianTreasures OtherSymbolType = FirstSymbol.GetSymbolType();
            ESymbolTypeEgyptianTreasures OtherSymbolType_WithoutSpecial = OtherSymbolType != ESymbolTypeEgyptianTreasures.ST_WILD ? OtherSymbolType : ESymbolTypeEgyptianTreasures.ST_INVALID;
            IndexesRange.Add(Index);
            SymbolsRange.Add(FirstSymbol);
            if (OtherSymbolType == ESymbolTypeEgyptianTreasures.ST_WILD)
            {
                IndexesRange_Special.Add(Index);
                SymbolsRange_Special.Add(FirstSymbol);
            }
            for (int LineCellIndex = 1; LineCellIndex < LineCells.Length; ++LineCellIndex)
            {
                int SymbolIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? (Index + LineCellIndex) : (Index - LineCellIndex);
                CSymbolEgyptianTreasures Symbol = m_Symbols[(int)LineCells[SymbolIndex].x, (int)LineCells[SymbolIndex].y];
                ESymbolTypeEgyptianTreasures OtherSymbolType_Head = Symbol.GetSymbolType();
                // The run ends at the first non-wild that differs from the fixed type.
                if ((OtherSymbolType_WithoutSpecial != ESymbolTypeEgyptianTreasures.ST_INVALID) && (OtherSymbolType_WithoutSpecial != OtherSymbolType_Head) && (OtherSymbolType_Head != ESymbolTypeEgyptianTreasures.ST_WILD)) { break; }
                // FirstSymbol moves to the latest non-wild, so its cost table and minimum size
                // price the run. For W, A, A, B the run is W, A, A (3 cells), priced as A.
                if (OtherSymbolType_Head != ESymbolTypeEgyptianTreasures.ST_WILD)
                {
                    OtherSymbolType_WithoutSpecial = OtherSymbolType_Head;
                    FirstSymbol = Symbol;
                }
                IndexesRange.Add(SymbolIndex);
                SymbolsRange.Add(Symbol);
                // A wild is kept in the special list only when every symbol before it was also
                // wild. Any non-wild clears the list for good. So the list is non-empty only when
                // every cell of the run is wild.
                if ((IndexesRange_Special.Count == LineCellIndex) && (OtherSymbolType_Head == ESymbolTypeEgyptianTreasures.ST_WILD))
                {
                    IndexesRange_Special.Add(SymbolIndex);
                    SymbolsRange_Special.Add(Symbol);
                }
                else
                {
                    IndexesRange_Special.Clear();
                    SymbolsRange_Special.Clear();
                }
                OtherSymbolType = OtherSymbolType_Head;
            }
            int CountAllSymbols = IndexesRange.Count;
            int MinimumCountAllSymbols = FirstSymbol.GetMinSize();
            int CountSpecial = IndexesRange_Special.Count;
            // With no all-wild run, the special minimum is the reel count, which an empty list can
            // never reach.
            int MinimumCountSpecial = GetReelsCount();
            if (CountSpecial != 0)
            {
                MinimumCountSpecial = SymbolsRange_Special[0].GetMinSize();
            }
            if (CountAllSymbols >= MinimumCountAllSymbols || CountSpecial >= MinimumCountSpecial)
            {
                int CostAllSymbols = FirstSymbol.GetCost(CountAllSymbols) * GetBet();
                int CostAllSymbols_Special = 0;
                if (CountSpecial != 0)
                {
                    // An all-wild run is also multiplied by the active line count. Since then both
                    // costs come from the wild's table, an all-wild run always takes this branch,
                    // and ties go to it as well.
                    CostAllSymbols_Special = SymbolsRange_Special[0].GetCost(CountSpecial) * GetBet() * m_ActivePayLinesCount;
                }
                if (CostAllSymbols > CostAllSymbols_Special)
                {
                    float ShowTime = WonEffectTime;
                    EWonType WonType = EWonType.WT_BASE;
                    // Win clips are picked by symbol type as an index into the clip lists.
                    AudioClip WonClip = IconsWonShort[(int)OtherSymbolType_WithoutSpecial];
                    if (CountAllSymbols >= ExtraWonEffectIconCount)
                    {
                        ShowTime = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        WonClip = IconsWonLong[(int)OtherSymbolType_WithoutSpecial];
                    }
                    // Called before each win is added; it only greys the grid before the first
                    // win, while m_WonLines is still empty.
                    SetGreyscaleIconMode();
                    foreach (CSymbolEgyptianTreasures Symbol in SymbolsRange)
                    {
                        Symbol.ShowWonEffect(WonType);
                    }
                    m_WonLines.Add(new CWonLineEgyptianTreasures(CostAllSymbols, m_PayLines[LineIndex], IndexesRange, SymbolsRange, ShowTime, WonType, m_Audio, WonClip));
                    m_WinSum += CostAllSymbols;
                }
                else
                {
                    SetGreyscaleIconMode();
                    foreach (CSymbolEgyptianTreasures Symbol in SymbolsRange)
                    {
                        Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLineEgyptianTreasures(CostAllSymbols_Special, m_PayLines[LineIndex], IndexesRange_Special, SymbolsRange_Special, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
                    m_WinSum += CostAllSymbols_Special;
                }
            }
        }
        // Every wild on the grid counts as a scatter, wherever it lies. Its indexes are just 0, 1,
        // 2 and so on, not grid positions.
        List<Vector2> ScatterCells = new List<Vector2>();
        List<int> ScatterIndexesRange = new List<int>();
        List<CSymbolEgyptianTreasures> ScatterSymbolsRange = new List<CSymbolEgyptianTreasures>();
        int ScatterCounter = 0;
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ReelIndex++)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; SymbolIndex++)
            {
                CSymbolEgyptianTreasures Symbol = m_Symbols[ReelIndex, SymbolIndex];
                if (Symbol.GetSymbolType() == ESymbolTypeEgyptianTreasures.ST_WILD)
                {
                    ScatterCells.Add(new Vector2(ReelIndex, SymbolIndex));
                    ScatterSymbolsRange.Add(Symbol);
                    ScatterIndexesRange.Add(ScatterCounter++);
                }
            }
        }
        // A scatter win is added last, so HideWonEffect can see it from the final line it shows.
        // Take and Risk stay locked because the bonus follows the effects.
        if ((ScatterSymbolsRange.Count > 0) && (ScatterSymbolsRange[0].GetMinSize() <= ScatterCounter))
        {
            SetGreyscaleIconMode();
            CPayLine ScatterLine = CreateScatterLine(ScatterCells);
            // Scatter pay is the cost for the count times bet times active lines.
            int ScatterWin = ScatterSymbolsRange[0].GetCost(ScatterCounter) * GetBet() * m_ActivePayLinesCount;
            m_WonLines.Add(new CWonLineEgyptianTreasures(ScatterWin, ScatterLine, ScatterIndexesRange, ScatterSymbolsRange, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
            m_WinSum += ScatterWin;
            TakeButton.interactable = false;
            RiskButton.interactable = false;
        }
        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // A failed credit check has already shown the game over menu, so nothing further runs.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no wins and a tournament that cannot go on, GameOver has already run.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        // Outside autospin the next manual spin is allowed and the autospin button is hidden until
        // that spin starts.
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
            float Timeout = CheckBonusGameIcon();
            StartCoroutine(DelayAction(Timeout, () => { OnBonusEffectFinished(); }));
        }
        else if (m_IsAutoSpin)
        {
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
        }
    }

    /// <summary>
    /// Greys every symbol once per result when the greyscale effect is chosen; the count check
    /// makes later calls in the same result do nothing.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
        {
            CSymbolEgyptianTreasures[,] Symbols = m_Symbols;
            int ReelsCount = Symbols.GetLength(0);
            int SymbolsCount = Symbols.GetLength(1);
            for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
            {
                for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
                {
                    CSymbolEgyptianTreasures Icon = Symbols[ReelIndex, SymbolIndex];
                    if (Icon != null)
                    {
                        Icon.SetGrayScaleMode();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Restarts the cycle at the first win and pauses the bonus music while effects play.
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
    /// Stops current audio and resets line outlines, labels and every symbol's colour and effect.
    /// Null cells are skipped because the grid is empty before the first spin ends, which happens
    /// when a saved bonus resumes.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }
        foreach (CPayLine Line in m_PayLines)
        {
            Line.HideOutLines();
            Line.SetLabelBaseColor();
        }
        CSymbolEgyptianTreasures[,] Symbols = m_Symbols;
        int ReelsCount = Symbols.GetLength(0);
        int SymbolsCount = Symbols.GetLength(1);
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
            {
                CSymbolEgyptianTreasures Icon = Symbols[ReelIndex, SymbolIndex];
                if (Icon != null)
                {
                    Icon.SetBaseColor();
                    Icon.HideWonEffect();
                }
            }
        }
    }

    /// <summary>
    /// Shows the win at m_WonLinesIndex. On the first pass it lasts the line's own show time (2, 4
    /// or 6 seconds); on later passes it lasts WonEffectShowSecondTime. For a scatter, all symbol
    /// effects are cleared first so only the scatter symbols animate.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineEgyptianTreasures WonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? WonLine.GetShowTime() : WonEffectShowSecondTime;
        if (WonLine.IsScatter())
        {
            CSymbolEgyptianTreasures[,] Symbols = m_Symbols;
            int ReelsCount = Symbols.GetLength(0);
            int SymbolsCount = Symbols.GetLength(1);
            for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
            {
                for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
                {
                    Symbols[ReelIndex, SymbolIndex].HideWonEffect();
                }
            }
        }
        WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Ends the current effect and shows the next one. After the last, it decides what follows:
    /// bonus entry when the final line was the scatter win, the bonus symbol step, autospin take
    /// and respin, or another pass that waits for Take or Risk.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0;
        bool HasSpecial = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        ++m_WonLinesIndex;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            // The first-pass flag is read before it is cleared, so the take/risk blinking starts
            // only after the first full pass.
            bool IsWonEffectShowedFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (CPayLine Line in m_PayLines)
            {
                Line.HideOutLines();
                Line.SetLabelBaseColor();
            }
            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }
            if (HasSpecial)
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
                // The panel receives the previous flag, which later comes back as the first
                // argument of OnHidedBonusPanel to tell a fresh bonus from a retrigger.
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
                float Timeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(Timeout, () => { OnBonusEffectFinished(); }));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();
                if (CheckTournamentsGame())
                {
                    StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
                }
            }
            else
            {
                ShowAllWonEffects();
                if (IsWonEffectShowedFirstTime)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    /// <summary>
    /// Darkens all symbols only when the dark effect is chosen; line labels are darkened in every
    /// case.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            CSymbolEgyptianTreasures[,] Symbols = m_Symbols;
            int ReelsCount = Symbols.GetLength(0);
            int SymbolsCount = Symbols.GetLength(1);
            for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
            {
                for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
                {
                    Symbols[ReelIndex, SymbolIndex].SetDarkColor();
                }
            }
        }
        foreach (CPayLine Line in m_PayLines)
        {
            Line.SetLabelDarkColor();
        }
    }
    
    /// <summary>
    /// Shows the bonus panel in its finished state, zeroes the free spins and offers Take or Risk
    /// for the bonus total.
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
    /// Waits the given seconds in scaled time and then runs the callback; all timed steps in this
    /// class use it.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback.Invoke();
    }

    /// <summary>
    /// Runs the expanding bonus symbol. If the chosen symbol appears on enough reels, every other
    /// cell of those reels turns into it one at a time, then each active line pays once. It returns
    /// the total time the scheduled steps take, or 0 when nothing qualifies, and callers wait that
    /// long before OnBonusEffectFinished.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        HideAllWonEffects();
        List<Vector2> SymbolsCoords = new List<Vector2>();
        List<int> IndexesRange = new List<int>();
        List<CSymbolEgyptianTreasures> SymbolsRange = new List<CSymbolEgyptianTreasures>();
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
            {
                CSymbolEgyptianTreasures Symbol = m_Symbols[ReelIndex, SymbolIndex];
                if (Symbol.GetSymbolType() == GetBonusIconType())
                {
                    SymbolsRange.Add(Symbol);
                    // SymbolsCoords and IndexesRange hold one entry per reel that shows the symbol.
                    if (!IndexesRange.Contains(ReelIndex))
                    {
                        SymbolsCoords.Add(new Vector2(ReelIndex, SymbolIndex));
                        IndexesRange.Add(ReelIndex);
                    }
                }
            }
        }
        int CountSpecialSymbols = SymbolsCoords.Count;
        // The minimum is compared with the number of reels showing the symbol, not with how many
        // symbols show.
        if (CountSpecialSymbols == 0 || CountSpecialSymbols < SymbolsRange[0].GetMinSize())
        {
            return 0;
        }
        CSymbolEgyptianTreasures[,] Symbols = m_Symbols;
        int ReelsLength = Symbols.GetLength(0);
        int SymbolsLength = Symbols.GetLength(1);
        for (int ReelIndex = 0; ReelIndex < ReelsLength; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsLength; ++SymbolIndex)
            {
                Symbols[ReelIndex, SymbolIndex].HideWonEffect();
            }
        }
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolEgyptianTreasures Symbol in SymbolsRange)
            {
                Symbol.SetDefaultMode();
            }
        }
        RuntimeAnimatorController BonusAnimatorController = SymbolsRange[0].GetAnimatorController();
        float Timeout = 0;
        // Timeout is still 0 here, so every non-bonus symbol greys at once.
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
            {
                CSymbolEgyptianTreasures Icon = m_Symbols[ReelIndex, SymbolIndex];
                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    StartCoroutine(DelayAction(Timeout, () => { Icon.SetGrayScaleMode(); }));
                }
            }
        }
        // On each bonus reel the other cells convert from the last row to the first, each
        // BonusSetingIconTimeout after the previous. Two reels with two other cells each give four
        // steps ending at 1.0 second.
        foreach (Vector2 SymbolCoord in SymbolsCoords)
        {
            for (int SymbolIndex = SymbolsCount - 1; SymbolIndex >= 0; --SymbolIndex)
            {
                CSymbolEgyptianTreasures Icon = m_Symbols[(int)SymbolCoord.x, SymbolIndex];
                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    Timeout += BonusSetingIconTimeout;
                    StartCoroutine(DelayAction(Timeout, () => { Icon.SetDefaultMode(); }));
                    StartCoroutine(DelayAction(Timeout, () => { Icon.SetBonusAnimatorController(BonusAnimatorController); }));
                    StartCoroutine(DelayAction(Timeout, () => { m_Audio.PlayOneShot(IconsSetBonus); }));
                }
            }
        }
        List<CWonLineEgyptianTreasures> Lines = new List<CWonLineEgyptianTreasures>();
        // Each active line is paid the same amount: the cost for the reel count times the bet.
        int BonusIconSum = SymbolsRange[0].GetCost(CountSpecialSymbols) * GetBet();
        List<CSymbolEgyptianTreasures> SpecialList = new List<CSymbolEgyptianTreasures>();
        for (int LineIndex = 0; LineIndex < m_ActivePayLinesCount; LineIndex++)
        {
            Vector2[] LineCells = PayLinesConfig.GetLineCells(LineIndex);
            List<CSymbolEgyptianTreasures> Range = new List<CSymbolEgyptianTreasures>();
            // A line's range is its cell on each bonus reel; these cells also get the bonus effect
            // once the conversions finish.
            for (int I = 0; I < SymbolsCoords.Count; I++)
            {
                for (int J = 0; J < LineCells.Length; J++)
                {
                    if (SymbolsCoords[I].x == LineCells[J].x)
                    {
                        CSymbolEgyptianTreasures Temp = m_Symbols[(int)LineCells[J].x, (int)LineCells[J].y];
                        Range.Add(Temp);
                        SpecialList.Add(Temp);
                    }
                }
            }
            // IndexesRange holds reel indices, one per reel that shows the bonus symbol.
            Lines.Add(new CWonLineEgyptianTreasures(BonusIconSum, m_PayLines[LineIndex], IndexesRange, Range, 0, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
        }
        for (int I = 0; I < SpecialList.Count; I++)
        {
            CSymbolEgyptianTreasures SpecialIcon = SpecialList[I];
            StartCoroutine(DelayAction(Timeout + BonusPlayEffectTimeout, () => { SpecialIcon.ShowWonEffect(EWonType.WT_BONUS); }));
        }
        // Lines are highlighted one after another every BonusPlayEffectTimeout, and each adds its
        // pay to the win when shown. After 1.0 second of conversions, 20 lines end at 1.0 + 20 *
        // 0.3 + 0.3 = 7.3 seconds.
        for (int Index = 0; Index < Lines.Count; Index++)
        {
            CWonLineEgyptianTreasures Line = Lines[Index];
            Timeout += BonusPlayEffectTimeout;
            StartCoroutine(DelayAction(Timeout, () => { SetDarkColor(); }));
            StartCoroutine(DelayAction(Timeout, () => { Line.ShowWonEffect(false); m_WinSum += BonusIconSum; WinText.text = m_WinSum.ToString(); SetTournamentsWin(m_WinSum); m_BonusGame.SetWinText(m_WinSum); }));

            StartCoroutine(DelayAction(Timeout + BonusPlayEffectTimeout, () => { Line.HideWonEffect(false); }));
        }
        Timeout += BonusPlayEffectTimeout;
        StartCoroutine(DelayAction(Timeout, () => { HideAllWonEffects(); }));

        SavePlayerStates();
        return Timeout;
    }

    /// <summary>
    /// Starts the next free spin while any remain, otherwise ends the bonus.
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
    #endregion

    #region WAITING

    /// <summary>
    /// Enables Take and Risk and starts the blinking loop that invites the player to choose.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Schedules four sprite steps at 0, 0.5, 1.0 and 1.5 seconds of a 2-second period, alternating
    /// which of Take and Risk looks lit. It plays the waiting clip and then reschedules itself
    /// until the waiting flag is cleared.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            float Timeout = 0;
            int K = 4;
            for (int I = 0; I < K; I++)
            {
                Timeout = PlayWaitingEffectTime / K * I;
                bool IsTakeEnabled = (I % 2) == 0 ? true : false;
                StartCoroutine(DelayAction(Timeout, () => { SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled); }));
            }
            m_Audio.PlayOneShot(WaitingTakeWon);
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => { PlayWaitingEffect(); }));
        }
    }

    /// <summary>
    /// Both sprites are reset while the flag is still set, since the sprite setter ignores calls
    /// once it is clear; sprite steps still pending later do nothing for the same reason.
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
            TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    #endregion

    #region DATA

    /// <summary>
    /// Outside tournaments the bonus state goes to ObscuredPrefs and lines, bet, win and credits go
    /// through UserManager; in a tournament the tournament game stores the same values.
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
    /// Reads the tournament flag first. Base play loads each value or its default. A tournament
    /// restarts credits at DefaultCredits, uses bet index 0 with the tournament's own bet, and
    /// restores the win and bonus state from the current tournament. The line count always starts
    /// at UserManager.Instance.MaxLines.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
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
            CCurrentTournamentData CurrentTournament = UserManager.Instance.GetCurrentTournament();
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

    #endregion

    #region ADS

    /// <summary>
    /// Shows at most one video per finished bonus game, when its win is taken or the risk panel
    /// closes; the flag is cleared first so it cannot repeat.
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

    #endregion

    #region CONTROLS

    /// <summary>
    /// Debounces clicks: a call inside the window is refused, and an accepted call restarts the
    /// window, so a second click within 0.3 seconds is ignored.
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

    #endregion

    #region TOURNAMENTS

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
    /// Ends a tournament that cannot continue, but never during its bonus, and turns autospin off.
    /// It returns true whenever play may go on, including outside tournaments.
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
    /// Acts on the time limit only when idle: no wins cycling, no reels moving and no bonus
    /// running. Otherwise the tournament check in the normal result flow ends the game later.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if ((m_WonLinesIndex >= m_WonLines.Count) && (m_SpinedSymbolsCount <= 0) && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }

    #endregion
}
