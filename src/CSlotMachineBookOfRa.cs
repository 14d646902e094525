/*
 * Runs a slot-machine scene. It loads saved or tournament state, spins the reels, collects
 * per-symbol settle and stop callbacks, and evaluates pay lines plus a grid-wide wild count. It
 * then cycles the win animations and hands control to Take, Risk, auto spin or a free-spin bonus
 * round. A spin flows from StartSpin through OnSymbolFinished and OnSymbolStopped to
 * CheckPayLines, which fills m_WonLines and m_WinSum. Update then times each won line through
 * ShowWonEffect and HideWonEffect, and the end of that cycle decides what happens next. Each state
 * change is persisted through SavePlayerStates, and in tournament mode the stake, score and saving
 * go through m_TournamentGame instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineBookOfRa : CSlotMachineBase
{
    /// <summary>
    /// Width and height of one grid cell in world units; CoordToPos multiplies grid coordinates by
    /// it and the label offset methods divide its height.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.42f, 1.28f);
    /// <summary>
    /// Number of label slots one cell height is split into; with the default CellSize each slot is
    /// 1.28 / 5 = 0.256 units.
    /// </summary>
    public static int LabelOnSymbol = 5;

    /// <summary>
    /// Sets the direction in which pay lines are read and reels are started; CPT_RightToLeft
    /// reverses the reel order in StartSpin, OnSymbolFinished and CheckPayLines.
    /// </summary>
    public ECheckPayLinesType CheckType = ECheckPayLinesType.CPT_LeftToRight;

    /// <summary>
    /// Credits granted when no "Credits" key has been saved yet, and the starting credits on every
    /// tournament load.
    /// </summary>
    public int DefaultCredits = 1000;

    /// <summary>
    /// Index into BetLineConfig used when no "BetIndex" key has been saved.
    /// </summary>
    public int DefaultBetIndex = 3;

    public CReelBookOfRa[] BaseReel;
    public CReelBookOfRa[] BonusReel;

    public float SpinSpeed = 0.5f;
    public float SpinTime = 2f;

    /// <summary>
    /// Duration and speed of the extra spin that OnSymbolFinished gives the remaining reels once
    /// two wilds have appeared.
    /// </summary>
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;

    /// <summary>
    /// Bounds of the random spin offset, which Start overwrites from UserManager. Unity's integer
    /// Random.Range excludes the upper bound, so offsets run from RandMin to RandMax - 1.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;

    /// <summary>
    /// Percent chance, out of 100, that a bonus-game reel keeps an offset that may land a wild;
    /// otherwise StartSpin asks the reel for a wild-free offset. Start overwrites this value from
    /// UserManager.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;

    /// <summary>
    /// Stagger between reel starts: the i-th reel in check order waits ReelDelayTime * i, giving 0,
    /// 0.4, 0.8 s and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;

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

    public float ShowStopSpinButtonTimeOut = 1.6f;

    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;

    /// <summary>
    /// Bet per line for each bet index. GetBetByIndex reads it outside tournaments, and
    /// SetBetLineIndex keeps the index within its bounds.
    /// </summary>
    public int[] BetLineConfig;

    public CBonusGameBookOfRa m_BonusGame;
    public CRiskGameBookOfRa m_RiskGame;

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

    /// <summary>
    /// Free spins granted by a scatter win; a scatter during an active bonus adds this many on top
    /// of the spins left.
    /// </summary>
    public int BonusSpinCount = 10;

    /// <summary>
    /// The anti-cheat obscured types keep these values encoded in memory and convert implicitly to
    /// int and bool, so the arithmetic below reads like plain ints.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;

    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Stored as an int so it can be persisted; it is -1 when nothing was saved and is read back
    /// through GetBonusIconType.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;

    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1f;

    public CAdsSystem m_AdsSystem;

    public GameObject DebugPanel;

    /// <summary>
    /// Points at either m_Reels_Base or m_Reels_Bonus. SetCurrentReel switches it, and all spin
    /// code goes through it.
    /// </summary>
    private CReelBookOfRa[] m_Reels;
    private CReelBookOfRa[] m_Reels_Base;
    private CReelBookOfRa[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Symbol that settled in each reel and row, filled by OnSymbolFinished and read by every win
    /// check. Entries stay null until a spin settles, which the null tests in HideAllWonEffects and
    /// SetGreyscaleIconMode cover.
    /// </summary>
    private CSymbolBookOfRa[,] m_Symbols;
    /// <summary>
    /// Symbols still moving in the current spin. StartSpin adds each reel's count and
    /// OnSymbolStopped subtracts one per stop; zero or less means the reels are idle, which
    /// UpdateBetLineControls and OnTournamentTimeFinushed test.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per reel, how many visible rows have settled; a reel is complete when its entry reaches
    /// SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;

    /// <summary>
    /// Per-row counters advanced by the label offset methods on every call; InitPayLines is the
    /// only place that zeroes them.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    /// <summary>
    /// Winning lines of the last spin in display order. The scatter entry, when present, is always
    /// added last, which HideWonEffect relies on to detect a scatter at the end of a pass.
    /// </summary>
    private List<CWonLineBookOfRa> m_WonLines;

    private int m_WonLinesIndex;

    /// <summary>
    /// Lines matching at least this many icons use the long win sound and ExtraWonEffectTime.
    /// </summary>
    private int ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Minimum seconds between accepted button clicks; see IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;

    /// <summary>
    /// True during the first pass over the won lines, when each line shows for its own time; later
    /// passes use WonEffectShowSecondTime.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;
    private bool m_IsWonEffectEnabled = false;

    private float m_ButtonDisabledTimeout = 0f;
    private float m_WonEffectTime = 0f;
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;
    /// <summary>
    /// Seconds the current won line stays shown; Update compares m_WonEffectTime against it.
    /// </summary>
    private float m_EffectTimeout = 0f;

    /// <summary>
    /// Set when a manual spin starts; Update then shows the stop button once
    /// ShowStopSpinButtonTimeOut seconds have passed.
    /// </summary>
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;

    private bool m_IsAutoSpin;
    /// <summary>
    /// Set when a bonus game ends; the next Take or risk close shows one video ad and clears it.
    /// </summary>
    private bool m_WasBonusGamePlaing;

    private bool m_IsRiskGameActive;

    private int m_ScatterCount;
    /// <summary>
    /// Allows one wild-triggered reel extension per spin. StartSpin sets it, and either StopSpin or
    /// the extension itself clears it.
    /// </summary>
    private bool m_CanContinueSpin;

    private float PlayWaitingEffectTime = 2f;
    private bool m_IsWaitingEnabled;
    /// <summary>
    /// Handle of the coroutine that restarts the waiting effect, kept so that StopWaitingEfect can
    /// cancel it.
    /// </summary>
    private Coroutine m_WaitingEffect;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    /// <summary>
    /// Selects how non-winning symbols are dimmed during win displays: greyscale when ET_Grayscale,
    /// darkened colour otherwise.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    public ObscuredBool m_IsTournamentActive = false;
    public CTournamentGame m_TournamentGame;
    
    /// <summary>
    /// Per-line bet used in tournaments instead of BetLineConfig; LoadPlayerStates replaces it with
    /// the current tournament's bet.
    /// </summary>
    private int m_TournamentBet = 10;
    
    void Start()
    {
        if (m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}

		// Keeps the screen awake and drops to 10 frames per second during setup; Init restores
		// vsync and a 40 fps target when it finishes.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // Each camera is found by object name; a renamed or missing camera makes Find return null
        // and the GetComponent call throw here.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

		m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Spin randomness comes from UserManager and replaces the inspector values before any reel
        // is initialised.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The crypto key must be set before LoadPlayerStates reads ObscuredPrefs, since the same
        // key decodes the stored values.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        // Loading comes before Init because Init reads the loaded bonus, win and tournament
        // fields.
        LoadPlayerStates();

        Init();
    }

    void Init()
    {
        // Order matters: InitReels needs the loaded m_IsBonusGameActive to choose the visible reel
        // set, and the bonus, risk, tournament and menu components receive this machine only after
        // the lines, reels and grid exist.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        
        m_TournamentGame.Init(this);
        
        m_MenuInfo.Init(this);

        // Tournaments hide the base-game credit, bet and line controls.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus game resumes straight into its next spin; a bonus flag with no spins left
        // is cleared and the base reels are shown.
        if (m_IsBonusGameActive)
        {
            if (m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();

                // m_WonLines is created further down, after this spin starts. CheckPayLines, its
                // first user, runs only from a DelayAction coroutine and so never before Init
                // returns.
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
        
        // A win left untaken when the scene closed is banked into credits at load, except during a
        // bonus game, where it keeps accumulating.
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

        // The credit check is skipped during a bonus because bonus spins cost nothing.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        m_WonLines = new List<CWonLineBookOfRa>();

        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    /// <summary>
    /// Runs three timers each frame: the click debounce, the delayed stop-spin button and the
    /// display time of the current won line.
    /// </summary>
    void Update()
    {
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

                m_ShowStopSpinButtonTime = 0f;
                m_CanShowStopSpinButton = false;
            }
        }

        // Once the current line has shown for m_EffectTimeout seconds, HideWonEffect moves on to
        // the next line or ends the pass.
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
    /// Resets the per-spin state, charges for the spin, then starts every reel and records how many
    /// symbol stops will be reported back.
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount = 0;

        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Charging works three ways. A bonus spin uses up one free spin, a tournament spin goes
        // through m_TournamentGame, and a normal spin deducts bet per line times active lines, for
        // example 5 × 10 lines = 50 credits.
        if (m_IsBonusGameActive)
        {
            --m_BonusSpinCount;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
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

        // The stop button and the Auto button appear only for manual base-game spins.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;

            m_ShowStopSpinButtonTime = 0f;

            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;

        int ReelsCount = m_Reels.Length;
        for (int i = 0; i < ReelsCount; ++i)
        {
            // i is the position in check order; with CPT_RightToLeft and 5 reels, i = 0 starts
            // reel 4.
            int ReelIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : ReelsCount - 1 - i;

            int Offset = Random.Range(RandMin, RandMax);
            // Random.Range(0, 100) yields 0 to 99. With a chance of 2, the values 2 to 99 (98 of
            // 100 draws) replace the offset with one that avoids a wild on this reel.
            if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                Offset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(Offset);
            }
            // Each reel returns how many symbol stops it will report. Their total must fall to
            // zero in OnSymbolStopped before the result is checked.
            m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, Offset);

            // Indexed by order position rather than by reel, but because i covers every reel, all
            // counters are zeroed.
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();

        // Saving after the charge means a restart in the middle of a spin keeps the deducted
        // credits and the reduced bonus spin count.
        SavePlayerStates();

        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    public void StopSpin()
    {
        m_Audio.Stop();

        StopSpinButton.gameObject.SetActive(false);

        m_CanShowStopSpinButton = false;

        // Prevents any later wild extension during this spin.
        m_CanContinueSpin = false;

        foreach (var Reel in m_Reels)
        {
            Reel.StopSpin();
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

    public int GetWinSum()
    {
        return m_WinSum;
    }

    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }
    
    /// <summary>
    /// In tournaments every index maps to the fixed tournament bet, so changing the bet index does
    /// not change the stake.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (!m_IsTournamentActive)
        {
            return BetLineConfig[BetIndex];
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
    
    public void SetBonusIconType(ESymbolTypeBookOfRa _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeBookOfRa GetBonusIconType()
    {
        return (ESymbolTypeBookOfRa)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Both reel sets are initialised and parented the same way, and each is moved by a random
    /// offset so the scene opens on a random layout. SetCurrentReel then shows only the set that
    /// matches the loaded bonus state.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelBookOfRa[CSlotMachineBase.ReelsCount];
        m_Reels_Bonus = new CReelBookOfRa[CSlotMachineBase.ReelsCount];

        m_SpinedReels = new int[CSlotMachineBase.ReelsCount];

        for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
        {
            var Reel = BaseReel[i];

            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(this.transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels_Base[i] = Reel;
        }

        for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
        {
            var Reel = BonusReel[i];

            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(this.transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels_Bonus[i] = Reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Switches m_Reels and the visible symbol objects between the base and bonus sets; spins use
    /// whichever set is current.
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
    
    private void SetVisibleStatusReel(CReelBookOfRa[] ReelList, bool IsVisible)
    {
        foreach (var Reel in ReelList)
        {
            foreach (var Symbol in Reel.m_Symbols)
            {
                Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Creates one CPayLine per configured line from the PayLineBase prefab, in config order, so
    /// that m_PayLines[i] matches the PayLinesConfig line i that CheckPayLines reads.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];

        for (int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int LinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[LinesCount];
        for (int i = 0; i < LinesCount; ++i)
        {
            CPayLine PayLine = Instantiate<CPayLine>(PayLineBase);
            PayLine.Init(this, i, LinesCount, PayLinesConfig.GetLineColor(i),
               PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            PayLine.GetComponent<Transform>().SetParent(this.transform);

            m_PayLines[i] = PayLine;
        }
    }

    /// <summary>
    /// Builds a separate line through all wild cells to display the scatter win; it is not added to
    /// m_PayLines.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine PayLine = Instantiate<CPayLine>(PayLineBase);
        PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        PayLine.GetComponent<Transform>().SetParent(this.transform);

        return PayLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolBookOfRa[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
    }

    /// <summary>
    /// Records each settled symbol in the grid and counts wilds for the scatter sound. When a
    /// reel's last visible row settles, it chooses that reel's stop sound and may extend the reels
    /// still spinning.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolBookOfRa _Symbol)
    {
        // Reports for rows outside the visible grid are ignored, so only visible rows count toward
        // completing a reel.
        if(_SymbolIndex < 0 || _SymbolIndex >= CSlotMachineBase.SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        ++m_SpinedReels[_ReelIndex];

        // m_ScatterCount counts every wild cell that settles, so a reel showing two wilds adds
        // two.
        if (_Symbol.GetSymbolType() == ESymbolTypeBookOfRa.ST_WILD)
        {
            ++m_ScatterCount;
        }

        int Count = m_Reels.Length;
        if (m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
        {
            bool HasWild = false;
            for (int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeBookOfRa.ST_WILD)
                {
                    HasWild = true;
                    break;
                }
            }

            bool IsRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
            // Number of reels still to stop after this one, in stop order. Left to right with 5
            // reels, reel 1 leaves 3; right to left, reel 1 leaves 1.
            int ReelsLeft = IsRightToLeft ? _ReelIndex : Count - 1 - _ReelIndex;
            // The scatter sound plays only while three wilds are still reachable. Example: a wild
            // on the first of 5 reels gives 1 + 4 ≥ 3, so Scatters[0] plays; a first wild on the
            // last reel gives 1 + 0, so the ordinary stop sound plays.
            var audioRef = HasWild && m_ScatterCount + ReelsLeft >= 3 ? Scatters[m_ScatterCount - 1] : ReelStop;

            m_Audio.PlayOneShot(audioRef);

            // Two or more wilds before the last reel trigger a one-time extension. Every reel
            // still spinning, in stop order (right to left with CPT_RightToLeft), spins on for
            // ScatterSpinTime, plus half of it more per reel (1.5, 2.25, 3.0 s with the defaults).
            // m_CanContinueSpin limits this to once per spin, and StopSpin clears it.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
            {
                // Once the chosen stop sound has finished, the bonus spin sound replaces it for
                // the extended reels.
                StartCoroutine(DelayAction(audioRef.length, () =>
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                float Delta = ScatterSpinTime;
                for (int i = 1; i <= ReelsLeft; ++i)
                {
                    m_Reels[IsRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(Delta, ScatterSpinSpeed);
                    Delta += ScatterSpinTime / 2f;
                }

                m_CanContinueSpin = false;
            }
        }
    }
    
    /// <summary>
    /// Counts down the symbol stops of the spin. When the last one arrives, it waits for the length
    /// of the stop sound before evaluating wins and hiding the stop button.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolBookOfRa _Symbol)
    {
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

    /// <summary>
    /// If _IsBonusGameFinished is true, the bonus ends and the player chooses Take or Risk;
    /// otherwise spinning continues. Auto spin is cleared in both cases.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool IsLastBonus = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            // Marks that a bonus was played, so the next Take or risk close shows a video ad.
            m_WasBonusGamePlaing = true;

            SetBonusIconType(ESymbolTypeBookOfRa.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else
        {
            // The scatter branch of HideWonEffect opens the panel without running
            // CheckBonusGameIcon. For a retrigger during a bonus, the icon expansion therefore
            // runs here, and the next spin waits for its full delay.
            if (IsLastBonus)
            {
                float Delay = CheckBonusGameIcon();

                StartCoroutine(DelayAction(Delay, () => 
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

    /// <summary>
    /// Locks Take and Risk while a card choice is being resolved.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// A loss clears the win and leaves only the close button. A win doubles m_WinSum, so 50
    /// becomes 100, and RR_DeadHeat leaves it unchanged. Either non-losing result re-enables Take
    /// and restarts the waiting animation.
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
    /// After the risk panel closes, affordability and tournament state are checked again; either
    /// check can end the game.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Each exit waits ExitTimeout so the close sound can play, then shuts down ads and loads the
    /// next scene.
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
            // Records the scene name to return to from FreeCredits.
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
    /// The steppers pass out-of-range values through unchanged; SetActivePayLinesCount and
    /// SetBetLineIndex reject them.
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
    /// Sets 10 bonus spins (a fixed number, not BonusSpinCount) and opens the bonus panel with the
    /// previous bonus state, as the scatter branch of HideWonEffect does, then marks the bonus
    /// active.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 10;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
        
        // The tournament UI is hidden only when entering a bonus from the base game.
        if(m_IsTournamentActive && !m_IsBonusGameActive)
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
    /// Any running win display is stopped before the info menu opens.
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
    /// Does not start a spin itself. The flag is read when the current spin's results are handled
    /// in CheckPayLines and HideWonEffect, which then take the win and start the next spin.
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

            // If a win is being shown when auto stops, Take and Risk become available for it;
            // otherwise the Auto button comes back.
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
    /// An open risk panel is closed first so the win is taken at its final value, then the win is
    /// banked.
    /// </summary>
    public void OnTakeButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            if(m_IsRiskGameActive)
            {
                OnCloseRiskButtonClick();
            }

            StopWaitingEfect();

            TakeButton.gameObject.SetActive(false);
            RiskButton.gameObject.SetActive(false);

            TakeWin();

            // Show Video
            TryShowVideoAds();
        }
    }

    /// <summary>
    /// Opens the risk panel for the current m_WinSum; the win display and the waiting animation
    /// stop so only the panel stays active.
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
    /// CloseRiskButton is shown only after a lost round in OnRiskGameFinished, when m_WinSum is
    /// already 0, so nothing is banked here.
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

        // Show video
        TryShowVideoAds();
    }

    /// <summary>
    /// Moves m_WinSum into credits and the tournament score, then checks affordability and
    /// tournament state again. With a zero win it only runs the checks.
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
    /// Lowers the stake until the balance covers it: first the bet index, then the line count. It
    /// returns false and calls GameOver when even one line at the chosen bet is unaffordable;
    /// tournaments always pass.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool IsCreditsEnoughForBetting = false;
        // A pending win counts as spendable, so an untaken win can keep the current stake alive.
        int EstimatedCredits = m_Credits + (int)m_WinSum;

        // Example: with BetLineConfig {1, 2, 5, 10}, index 3, 10 lines and 30 credits, the costs
        // 100 and 50 fail and index 1 costs 20, which fits. Index 0 is accepted without a test.
        for (int i = m_BetLineIndex; i >= 0; --i)
        {
            if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= EstimatedCredits)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Lines then fall until bet × lines fits. Example: bet 1 and 5 credits take 10 lines down
        // to 5.
        for (int i = m_ActivePayLinesCount; i >= 1; --i)
        {
            if (GetBet() * i <= EstimatedCredits)
            {
                m_ActivePayLinesCount = i;
                IsCreditsEnoughForBetting = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (!IsCreditsEnoughForBetting)
        {
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables every betting and spin control and shows the end menu that matches the mode;
    /// nothing in this class enables them again.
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

    private void SetActivePayLinesCount(int _Count)
    {
        // IsButtonClickEnabled runs first, so even a rejected out-of-range press restarts the
        // debounce.
        if (IsButtonClickEnabled() && (_Count >= 1) && (_Count <= m_PayLines.Length))
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

            // The old lines are hidden before the new count is shown, leaving visible exactly the
            // pay lines with index below _Count.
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

    /// <summary>
    /// Refreshes the stake texts and decides which stepper buttons are usable.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        // True when one more line exists and bet × (lines + 1) fits in credits; it gates
        // IncLinesButton. Example: bet 5, 9 lines and 48 credits give 5 × 10 = 50 > 48, so adding
        // a line is disabled.
        bool CanEnableDecBetLineButton = m_ActivePayLinesCount < m_PayLines.Length ? !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits) : false;
        // True when a higher bet exists and its cost at the current line count fits in credits.
        bool CanEnableIncBetLineButton = m_BetLineIndex < BetLineConfig.Length - 1 ? !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits) : false;
        // The stake can change only when nothing else is running: no auto spin, bonus, win
        // display, risk game or moving reels, and no untaken win.
        bool CanEnableActiveButton = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = CanEnableActiveButton && CanEnableDecBetLineButton;
        IncBetLineButton.interactable = CanEnableActiveButton && CanEnableIncBetLineButton;

        DecLinesButton.interactable = CanEnableActiveButton && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = CanEnableActiveButton && m_BetLineIndex > 0;

        // Keeps the pay lines beyond the active count hidden.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Tournament mode hides the base-game stake and credit controls as well as every pay line.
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
            for (int i = 0; i < m_PayLines.Length; ++i)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    /// <summary>
    /// The pay table is refreshed only while the info menu is open.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Centres the grid by shifting x and y by half the reel and row counts (integer division) and
    /// scaling by CellSize. With 5 reels and 3 rows, cell (0,0) maps to (-2.84, -1.28) and (2,1)
    /// maps to the origin.
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x, (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call hands out the next label slot for a row, alternating around the centre. Counters 0
    /// to 4 give slots 0, -1, 1, -2, 2, which is 0, -0.256, 0.256, -0.512 and 0.512 with the
    /// default cell height.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float OffsetValue = CellSize.y / LabelOnSymbol;
        int Index = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        if (Index % 2 != 0)
        {
            Index *= -1;
            Index -= 1;
        }

        float Result = (Index / 2) * OffsetValue;

        return Result;
    }

    /// <summary>
    /// Same sequence as the left side, kept on its own counters.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float OffsetValue = CellSize.y / LabelOnSymbol;
        int Index = m_RightLabelPositionYOffsets[_SymbolIndex]++;
        if (Index % 2 != 0)
        {
            Index = Index * -1 - 1;
        }

        float Result = (Index / 2) * OffsetValue;

        return Result;
    }

    /// <summary>
    /// Prices every active line, then the grid-wide wild scatter. It records each win in m_WonLines
    /// and m_WinSum, then decides whether to show the wins, continue the bonus, auto spin again or
    /// stop.
    /// </summary>
    private void CheckPayLines()
    {
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int i = 0; i < m_ActivePayLinesCount; ++i)
        {
            List<int> IndexList = new List<int>();
            List<CSymbolBookOfRa> IconList = new List<CSymbolBookOfRa>();

            List<int> SpecialIndexList = new List<int>();
            List<CSymbolBookOfRa> SpecialIconList = new List<CSymbolBookOfRa>();

            Vector2[] LineCells = PayLinesConfig.GetLineCells(i);

            // Each line is read from its first cell in the check direction; IndexList holds
            // positions along the line, not reel numbers.
            int StartIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : LineCells.Length - 1;

            CSymbolBookOfRa Symbol = m_Symbols[(int)LineCells[StartIndex].x, (int)LineCells[StartIndex].y];
            ESymbolTypeBookOfRa LastSymbolType = Symbol.GetSymbolType();
            // A leading wild leaves the line's type open as ST_INVALID until the first non-wild
            // cell fixes it.
            ESymbolTypeBookOfRa SymbolType = LastSymbolType != ESymbolTypeBookOfRa.ST_WILD ?
                LastSymbolType :
                ESymbolTypeBookOfRa.ST_INVALID;

            IndexList.Add(StartIndex);
            IconList.Add(Symbol);
            if (LastSymbolType == ESymbolTypeBookOfRa.ST_WILD)
            {
                SpecialIndexList.Add(StartIndex);
                SpecialIconList.Add(Symbol);
            }

            for (int j = 1; j < LineCells.Length; ++j)
            {
                int SymbolIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? StartIndex + j : StartIndex - j;

                CSymbolBookOfRa CurentSymbol = m_Symbols[(int)LineCells[SymbolIndex].x, (int)LineCells[SymbolIndex].y];
                ESymbolTypeBookOfRa CurentSymbolType = CurentSymbol.GetSymbolType();

                // The run stops at the first non-wild that differs from the fixed type, while
                // wilds always extend it. Example: A, WILD, A, B, A matches 3 cells.
                if (SymbolType != ESymbolTypeBookOfRa.ST_INVALID && SymbolType != CurentSymbolType && CurentSymbolType != ESymbolTypeBookOfRa.ST_WILD)
                {
                    break;
                }

                // Symbol ends up as the last non-wild in the run, or the first cell if the run is
                // all wilds; its minimum size and cost price the line.
                if (CurentSymbolType != ESymbolTypeBookOfRa.ST_WILD)
                {
                    SymbolType = CurentSymbolType == ESymbolTypeBookOfRa.ST_WILD ? SymbolType : CurentSymbolType;
                    Symbol = CurentSymbol;
                }

                IndexList.Add(SymbolIndex);
                IconList.Add(CurentSymbol);
                
                // A wild joins the special list only when every cell before it was also a wild.
                // Any other cell empties the list.
                if (SpecialIndexList.Count == j && CurentSymbolType == ESymbolTypeBookOfRa.ST_WILD)
                {
                    SpecialIndexList.Add(SymbolIndex);
                    SpecialIconList.Add(CurentSymbol);
                }
                else
                {
                    SpecialIndexList.Clear();
                    SpecialIconList.Clear();
                }

                LastSymbolType = CurentSymbolType;
            }

            int IndexCount = IndexList.Count;
            int SymbolMinSize = Symbol.GetMinSize();

            int SpecialIndexCount = SpecialIndexList.Count;
            int MaxReels = GetReelsCount();

            // Because of the clearing rule, the special list is non-empty only when every cell on
            // the line is a wild, and then it holds the whole line. MaxReels becomes the wild's
            // minimum count.
            if (SpecialIndexCount != 0)
            {
                MaxReels = SpecialIconList[0].GetMinSize();
            }

            // The line pays when its run reaches the symbol's minimum count, or when an all-wild
            // line reaches the wild's minimum.
            if ((IndexCount >= SymbolMinSize) || (SpecialIndexCount >= MaxReels))
            {
                // Both payouts are computed and the larger is booked, with a tie going to the wild
                // payout, which is also multiplied by the active lines. Example: bet 2 and 10
                // lines give a normal cost of 20 → 40 and a wild cost of 5 → 5 × 2 × 10 = 100.
                int NormalComb = Symbol.GetCost(IndexCount) * GetBet();
                int SpecialComb = 0;
                if (SpecialIndexCount != 0)
                {
                    SpecialComb = SpecialIconList[0].GetCost(SpecialIndexCount) * GetBet() * m_ActivePayLinesCount;
                }

                if (NormalComb > SpecialComb)
                {
                    float EffectTime = WonEffectTime;
                    EWonType WonType = EWonType.WT_BASE;
                    AudioClip WonSound = IconsWonShort[(int)SymbolType];
                    if (IndexCount >= ExtraWonEffectIconCount)
                    {
                        EffectTime = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        WonSound = IconsWonLong[(int)SymbolType];
                    }

                    // Only the first won line of a spin switches the grid to greyscale; see
                    // SetGreyscaleIconMode.
                    SetGreyscaleIconMode();

                    foreach (var Icon in IconList)
                    {
                        Icon.ShowWonEffect(WonType);
                    }

                    m_WonLines.Add(new CWonLineBookOfRa(NormalComb, m_PayLines[i], IndexList, IconList, EffectTime, WonType, m_Audio, WonSound));

                    m_WinSum += NormalComb;
                }
                else
                {
                    SetGreyscaleIconMode();

                    foreach (var Icon in IconList)
                    {
                        Icon.ShowWonEffect(EWonType.WT_BASE);
                    }

                    // The wild payout records only the wild cells and uses the short effect.
                    m_WonLines.Add(new CWonLineBookOfRa(SpecialComb, m_PayLines[i], SpecialIndexList, SpecialIconList, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
                    
                    m_WinSum += SpecialComb;
                }
            }
        }

        // The scatter counts every wild on the grid regardless of pay lines, and Index ends as
        // their total.
        List<Vector2> SpecialCells = new List<Vector2>();
        List<int> SpecialIndexs = new List<int>();
        List<CSymbolBookOfRa> SpecialIcons = new List<CSymbolBookOfRa>();
        int Index = 0;
        for (int c = 0; c < CSlotMachineBase.ReelsCount; ++c)
        {
            for (int s = 0; s < CSlotMachineBase.SymbolsCount; ++s)
            {
                CSymbolBookOfRa CurentSymbol = m_Symbols[c, s];

                if (CurentSymbol.GetSymbolType() == ESymbolTypeBookOfRa.ST_WILD)
                {
                    SpecialCells.Add(new Vector2(c, s));
                    SpecialIcons.Add(CurentSymbol);
                    SpecialIndexs.Add(Index++);
                }
            }
        }

        // Pays cost(count) × bet × active lines; for example, 3 wilds with cost 2, bet 1 and 10
        // lines pay 20. Take and Risk are locked because the scatter leads into the bonus panel.
        if (SpecialIcons.Count > 0 && SpecialIcons[0].GetMinSize() <= Index)
        {
            SetGreyscaleIconMode();

            CPayLine Line = CreateScatterLine(SpecialCells);
            int Winer = SpecialIcons[0].GetCost(Index) * GetBet() * m_ActivePayLinesCount;
            m_WonLines.Add(new CWonLineBookOfRa(Winer, Line, SpecialIndexs, SpecialIcons, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));

            m_WinSum += Winer;

            TakeButton.interactable = false;
            RiskButton.interactable = false;
        }

        WinText.text = m_WinSum.ToString();
        
        SetTournamentsWin(m_WinSum);

        SavePlayerStates();

        // When the balance can no longer cover a bet, CheckCredits has already shown game over,
        // and the rest is skipped.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }
        
        if(m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // A losing spin in a tournament that cannot continue stops here, after GameOver.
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
            // A losing bonus spin still runs the icon expansion, then either spins again or ends
            // the bonus through OnBonusEffectFinished.
            if (m_IsBonusGameActive)
            {
                float Delay = CheckBonusGameIcon();

                StartCoroutine(DelayAction(Delay, () => 
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin)
            {
                // A losing auto spin banks its zero win, which checks credits and tournament state
                // again, and spins again after AutoSpinTimeout.
                TakeWin();

                StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                {
                    StartSpin();
                }));
            }
        }
    }

    /// <summary>
    /// Greys the whole grid once per spin, before the first won line is added; winning icons are
    /// then highlighted through ShowWonEffect.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count > 0)
        {
            return;
        }

        var symbols = m_Symbols;

        int ReelsCount = symbols.GetLength(0);
        int SymbolsCount = symbols.GetLength(1);

        for (int i = 0; i < ReelsCount; ++i)
        {
            for (int j = 0; j < SymbolsCount; ++j)
            {
                var Symbol = symbols[i, j];

                if (Symbol != null)
                {
                    Symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts a pass over m_WonLines from the first line, pausing the bonus background audio while
    /// wins are shown.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0f;
        m_WonLinesIndex = 0;
        
        if(m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
    }

    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (var Line in m_PayLines)
        {
            Line.HideOutLines();
            Line.SetLabelBaseColor();
        }

        var symbols = m_Symbols;

        int ReelsCount = symbols.GetLength(0);
        int SymbolsCount = symbols.GetLength(1);

        for (int i = 0; i < ReelsCount; ++i)
        {
            for (int j = 0; j < SymbolsCount; ++j)
            {
                var Symbol = symbols[i, j];

                if (Symbol != null)
                {
                    Symbol.SetBaseColor();
                    Symbol.HideWonEffect();
                }
            }
        }
    }

    /// <summary>
    /// Shows m_WonLines[m_WonLinesIndex] and sets how long it stays: its own show time on the first
    /// pass (2, 4 or 6 s), and 1 s on later passes.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineBookOfRa WonLines = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? WonLines.GetShowTime() : WonEffectShowSecondTime;

        // A scatter line first clears every symbol's won effect so only its wilds animate.
        if (WonLines.IsScatter())
        {
            var symbols = m_Symbols;

            int ReelsCount = symbols.GetLength(0);
            int SymbolsCount = symbols.GetLength(1);

            for (int i = 0; i < ReelsCount; ++i)
            {
                for (int j = 0; j < SymbolsCount; ++j)
                {
                    symbols[i, j].HideWonEffect();
                }
            }
        }

        WonLines.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Ends the current line's display and either shows the next line or, after the last one,
    /// decides what follows the pass.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;

        bool WasScatter = m_WonLines[m_WonLinesIndex].IsScatter();

        m_WonLines[m_WonLinesIndex].HideWonEffect(false);

        ++m_WonLinesIndex;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;

            // Kept so the waiting animation starts only after the first full pass.
            bool WasFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;

            foreach (var Line in m_PayLines)
            {
                Line.HideOutLines();
                Line.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            // The scatter entry is always last, so WasScatter at the end of a pass means a scatter
            // win. Free spins are granted (10 new, or 10 more during a bonus) and the bonus panel
            // opens.
            if (WasScatter)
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

                // ShowPanel receives the bonus state from before this scatter, because
                // m_IsBonusGameActive is set only afterwards.
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
                
                if(m_IsTournamentActive && !m_IsBonusGameActive)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }

                m_IsBonusGameActive = true;

                SavePlayerStates();
            }
            else
            {
                // Without a scatter, a bonus spin runs the icon expansion, an auto spin banks and
                // continues if the tournament allows, and a manual spin loops the display until
                // the player acts.
                if (m_IsBonusGameActive)
                {
                    float Delay = CheckBonusGameIcon();

                    StartCoroutine(DelayAction(Delay, () => 
                    {
                        OnBonusEffectFinished();
                    }));
                }
                else
                {
                    if (m_IsAutoSpin)
                    {
                        TakeWin();

                        if(CheckTournamentsGame())
                        {
                            StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                            {
                                StartSpin();
                            }));
                        }
                    }
                    else
                    {
                        ShowAllWonEffects();

                        if (WasFirstTime)
                        {
                            PlayWaitingTakeWon();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dims the non-winning parts: symbol colours only outside greyscale mode, pay line labels
    /// always.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale)
        {
            var symbols = m_Symbols;

            int ReelsCount = symbols.GetLength(0);
            int SymbolsCount = symbols.GetLength(1);

            for (int i = 0; i < ReelsCount; ++i)
            {
                for (int j = 0; j < SymbolsCount; ++j)
                {
                    symbols[i, j].SetDarkColor();
                }
            }
        }

        foreach (var Line in m_PayLines)
        {
            Line.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Ends the bonus: the panel is shown in finished mode, spins are zeroed, and Take and Risk are
    /// offered for the accumulated win while the auto controls are hidden.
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
    /// Runs _Callback after _DeltaTime seconds of scaled time. A coroutine never resumes within the
    /// call that starts it, so callbacks always run in a later frame.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback.Invoke();
    }

    /// <summary>
    /// Expands the chosen bonus icon over its whole reel and pays it on every active line. Returns
    /// the total delay in seconds that the caller must wait. Returns 0 and schedules nothing when
    /// fewer reels show the icon than its minimum count.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        // Earlier highlights are cleared before scanning the grid for the bonus icon.
        HideAllWonEffects();

        var Cells = new List<Vector2>();
        var Indexs = new List<int>();
        var Icons = new List<CSymbolBookOfRa>();

        for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
        {
            for (int j = 0; j < CSlotMachineBase.SymbolsCount; ++j)
            {
                CSymbolBookOfRa Symbol = m_Symbols[i, j];
                if (Symbol.GetSymbolType() == GetBonusIconType())
                {
                    Icons.Add(Symbol);
                    // Cells and Indexs hold one entry per reel that shows the icon.
                    if (!Indexs.Contains(i))
                    {
                        Cells.Add(new Vector2(i, j));
                        Indexs.Add(i);
                    }
                }
            }
        }

        int Count = Cells.Count;
        if (Count == 0 || Count < Icons[0].GetMinSize())
        {
            return 0f;
        }

        var symbols = m_Symbols;

        int ReelsCount = symbols.GetLength(0);
        int SymbolsCount = symbols.GetLength(1);

        for (int i = 0; i < ReelsCount; ++i)
        {
            for (int j = 0; j < SymbolsCount; ++j)
            {
                symbols[i, j].HideWonEffect();
            }
        }

        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (var Icon in Icons)
            {
                Icon.SetDefaultMode();
            }
        }

        // The animator controller of a real bonus icon is copied onto the converted cells so they
        // animate the same way.
        RuntimeAnimatorController BonusAnimatorController = Icons[0].GetAnimatorController();
        // Count is the number of reels showing the icon. Example: 3 reels, GetCost(3) = 5 and a
        // bet of 2 mean every active line pays 10, so 10 lines add 100.
        int BonusIconSum = Icons[0].GetCost(Count) * GetBet();

        // Delta is the running schedule time. Each DelayAction receives its value at the moment of
        // scheduling, so greyscale starts at 0 and every later step is placed later.
        float Delta = 0f;
        for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
        {
            for (int j = 0; j < CSlotMachineBase.SymbolsCount; ++j)
            {
                var Icon = m_Symbols[i, j];

                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    StartCoroutine(DelayAction(Delta, () =>
                    {
                        Icon.SetGrayScaleMode();
                    }));
                }
            }
        }

        foreach (var Position in Cells)
        {
            // Converts each non-icon cell of a matching reel, from the highest row index down, one
            // every 0.25 s. Example: 3 reels with 2 other cells each give six steps, from 0.25 to
            // 1.5 s.
            for (int j = CSlotMachineBase.SymbolsCount - 1; j >= 0; --j)
            {
                var Icon = m_Symbols[(int)Position.x, j];

                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    Delta += BonusSetingIconTimeout;

                    StartCoroutine(DelayAction(Delta, () =>
                    {
                        Icon.SetDefaultMode();
                    }));

                    StartCoroutine(DelayAction(Delta, () =>
                    {
                        Icon.SetBonusAnimatorController(BonusAnimatorController);
                    }));

                    StartCoroutine(DelayAction(Delta, () =>
                    {
                        m_Audio.PlayOneShot(IconsSetBonus);
                    }));
                }
            }
        }

        List<CWonLineBookOfRa> Lines = new List<CWonLineBookOfRa>();

        List<CSymbolBookOfRa> AllBonusIcons = new List<CSymbolBookOfRa>();

        // Every active line is paid BonusIconSum, whether or not it crosses a matching reel;
        // BonusIcons only collects the line's cells on matching reels for the animation.
        for (int i = 0; i < m_ActivePayLinesCount; ++i)
        {
            Vector2[] LineCells = PayLinesConfig.GetLineCells(i);
            List<CSymbolBookOfRa> BonusIcons = new List<CSymbolBookOfRa>();
            for (int j = 0; j < Cells.Count; ++j)
            {
                for (int k = 0; k < LineCells.Length; ++k)
                {
                    if (Cells[j].x == LineCells[k].x)
                    {
                        CSymbolBookOfRa Symbol = m_Symbols[(int)LineCells[k].x, (int)LineCells[k].y];

                        BonusIcons.Add(Symbol);
                        AllBonusIcons.Add(Symbol);
                    }
                }
            }

            Lines.Add(new CWonLineBookOfRa(BonusIconSum, m_PayLines[i], Indexs, BonusIcons, 0f, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
        }

        // All line cells on matching reels start their bonus effect together, 0.3 s after the last
        // conversion.
        for (int i = 0; i < AllBonusIcons.Count; ++i)
        {
            var SpecialIcon = AllBonusIcons[i];
            StartCoroutine(DelayAction(Delta + BonusPlayEffectTimeout, () =>
            {
                SpecialIcon.ShowWonEffect(EWonType.WT_BONUS);
            }));
        }

        // Lines then play one after another, 0.3 s apart. Each adds BonusIconSum to m_WinSum and
        // the displays when it appears, and hides 0.3 s later.
        for (int i = 0; i < Lines.Count; ++i)
        {
            var Line = Lines[i];

            Delta += BonusPlayEffectTimeout;
            StartCoroutine(DelayAction(Delta, () =>
            {
                SetDarkColor();
            }));

            StartCoroutine(DelayAction(Delta, () =>
            {
                Line.ShowWonEffect(false);

                m_WinSum += BonusIconSum;
                WinText.text = m_WinSum.ToString();
                
                SetTournamentsWin(m_WinSum);

                m_BonusGame.SetWinText(m_WinSum);
            }));

            StartCoroutine(DelayAction(Delta + BonusPlayEffectTimeout, () =>
            {
                Line.HideWonEffect(false);
            }));
        }

        // Final clear one step after the last line. Example: 1.5 s of conversions, 10 lines × 0.3
        // s and a final 0.3 s give a return value of 4.8 s.
        Delta += BonusPlayEffectTimeout;
        StartCoroutine(DelayAction(Delta, () =>
        {
            HideAllWonEffects();
        }));

        SavePlayerStates();

        return Delta;
    }

    /// <summary>
    /// After the expansion, no spins left ends the bonus; otherwise the next free spin starts.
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
    /// Makes Take and Risk usable and starts the loop that alternates their sprites.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Each 2 s cycle schedules four swaps at 0, 0.5, 1.0 and 1.5 s that alternate Take lit and
    /// Risk lit. It plays the waiting sound and schedules the next cycle, and stops once
    /// m_IsWaitingEnabled is false.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if(m_IsWaitingEnabled)
        {
            float delta = 0f;
            int dividend = 4;

            for(int i = 0; i < dividend; ++i)
            {
                delta = PlayWaitingEffectTime / dividend * i;

                {
                    bool isTakeEnabled = i % 2 == 0;
                    
                    StartCoroutine(DelayAction(delta, () =>
                    {
                        SetTakeRiskButtonSprite(isTakeEnabled, !isTakeEnabled);
                    }));
                }
            }
            
            m_Audio.PlayOneShot(WaitingTakeWon);

            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () =>
            {
                PlayWaitingEffect();
            }));
        }
    }

    private void StopWaitingEfect()
    {
        // Sprites are restored before the flag is cleared, because SetTakeRiskButtonSprite acts
        // only while waiting is enabled; swaps still queued from the last cycle are then ignored.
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

    /// <summary>
    /// Outside tournaments, the bonus state goes to ObscuredPrefs, and credits, lines, bet and win
    /// go to UserManager. In a tournament, the tournament game stores the win and bonus state.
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
    /// The saved IsTournamentActive flag decides the source: local prefs with defaults for missing
    /// keys, or the current tournament record.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
            m_Credits = !ObscuredPrefs.HasKey("Credits") ? (int)DefaultCredits : ObscuredPrefs.GetInt("Credits");
            // The line count starts at UserManager.MaxLines in both modes rather than at a saved
            // value.
            m_ActivePayLinesCount = (int)UserManager.Instance.MaxLines;
            m_BetLineIndex = !ObscuredPrefs.HasKey("BetIndex") ? (int)DefaultBetIndex : ObscuredPrefs.GetInt("BetIndex");
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;

            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            // -1 marks that no bonus icon was saved.
            m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType") ? -1 : ObscuredPrefs.GetInt("BonusIconType");
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            var CurrentTournament = UserManager.Instance.GetCurrentTournament();
            
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = (int)UserManager.Instance.MaxLines;
            // Index 0 is enough in tournaments because GetBetByIndex returns m_TournamentBet for
            // every index.
            m_BetLineIndex = 0;
            
            m_TournamentBet = CurrentTournament.m_Bet;
            
            m_WinSum = CurrentTournament.m_WinSum;

            m_IsBonusGameActive = CurrentTournament.m_IsBonusGameActive;
            m_BonusIconType = CurrentTournament.m_BonusIconType;
            m_BonusSpinCount = CurrentTournament.m_BonusSpinCount;
            
            m_TournamentGame.LoadPlayerStates(CurrentTournament.m_ID, CurrentTournament.m_Score, CurrentTournament.m_SpinCount, CurrentTournament.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows at most one video ad per finished bonus game.
    /// </summary>
    void TryShowVideoAds()
    {
        if(m_WasBonusGamePlaing)
        {
            m_WasBonusGamePlaing = false;

            if (m_AdsSystem != null)
            {
                m_AdsSystem.ShowVideo();
            }
        }
    }

    /// <summary>
    /// Returns false within ButtonDisabledTime (0.3 s) of the last accepted click. An accepted
    /// click restarts the timer, so a rapid double tap counts once.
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
    /// Applies only outside bonus rounds: if the tournament cannot continue, auto spin stops, the
    /// game ends and false is returned.
    /// </summary>
    private bool CheckTournamentsGame()
    {
        if(m_IsTournamentActive && !m_IsBonusGameActive)
        {
            if(!m_TournamentGame.CanContinueGame())
            {
                m_IsAutoSpin = false;
                GameOver();

                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Acts only when nothing is running: every won line has been shown, the reels have stopped and
    /// no bonus is active. Otherwise the check falls to the next TakeWin or risk close, which also
    /// call CheckTournamentsGame.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
