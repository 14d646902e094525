/*
 * Runs one slot-machine scene. It charges a bet, spins the reels and collects the stopped symbols,
 * then scores pay lines and scatters. After that it plays the win animations and offers take,
 * risk, free spins or the next auto spin. Reels call back OnSymbolFinished and OnSymbolStopped;
 * when the last symbol stops, CheckPayLines fills m_WonLines and m_WinSum, and Update steps
 * through those lines with ShowWonEffect and HideWonEffect. Credits, bet index, line count,
 * pending win and bonus state are shared across all these paths, and SavePlayerStates writes them
 * out after most changes. Start must run LoadPlayerStates before Init, because Init builds the UI
 * and resumes a saved bonus from the loaded values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineFruitsOfRa : CSlotMachineBase
{
    /// <summary>
    /// World-space width and height of one reel cell; CoordToPos and the label offset methods scale
    /// by it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);
    /// <summary>
    /// Number of steps a cell height is split into for stacking pay-line labels; with the 1.28
    /// height each step is 0.256.
    /// </summary>
    public static int LabelOnSymbol = 5;
    public ECheckPayLinesType CheckType;
    public int DefaultCredits = 1000;
    public int DefaultBetIndex = 0;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Bounds passed to UnityEngine.Random.Range for reel offsets. Start overwrites both from
    /// UserManager, and the integer overload excludes the upper bound, so -5 and 5 give values from
    /// -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax =  5;
    /// <summary>
    /// Chance out of 100 that a bonus spin keeps its random offset unchanged; Start overwrites it
    /// from UserManager.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    public float ReelDelayTime = 0.4f;

    public CReelFruitsOfRa[] BaseReel = null;
    public CPayLine PayLineBase = null;
    public CPayLineConfig PayLinesConfig;

    public CMenuInfo m_MenuInfo;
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

    public int[] BetLineConfig = null;

    public CBonusGameFruitsOfRa m_BonusGame = null;
    public CRiskGameFruitsOfRa m_RiskGame = null;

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
    public GameObject BonusBackgroundGroup = null;

    public CAdsSystem m_AdsSystem = null;
    public GameObject DebugPanel = null;

    private CReelFruitsOfRa[] m_Reels = null;
    private CPayLine[] m_PayLines = null;
    /// <summary>
    /// Visible grid indexed [reel, row]. OnSymbolFinished fills it as each reel settles, and all
    /// scoring and effect code reads it.
    /// </summary>
    private CSymbolFruitsOfRa[,] m_Symbols = null;
    /// <summary>
    /// Symbols still moving in the current spin. It is set to the sum of the reels' StartSpin
    /// results and counted down in OnSymbolStopped; zero or less means the reels are idle.
    /// </summary>
    private int m_SpinedSymbolsCount = 0;
    /// <summary>
    /// Per reel, how many visible symbols have reported landing this spin; a reel counts as settled
    /// once this reaches SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels = null;

    /// <summary>
    /// Per row, how many labels have already asked for a Y offset; each call to the offset methods
    /// advances the counter so labels on one row fan out.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets = null;
    private int[] m_RightLabelPositionYOffsets = null;

    /// <summary>
    /// Winning lines from the last evaluation, shown one after another; m_WonLinesIndex is the line
    /// currently on screen.
    /// </summary>
    private List<CWonLineFruitsOfRa> m_WonLines = null;
    private int m_WonLinesIndex = 0;
    private bool m_IsWonEffectEnabled = false;
    /// <summary>
    /// True during the first pass through m_WonLines, when each line uses its own show time; later
    /// passes use WonEffectShowSecondTime.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// Seconds since the last accepted button click; IsButtonClickEnabled refuses clicks until it
    /// reaches ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout = 0;

    /// <summary>
    /// Run lengths that choose the win tier: up to 2 symbols use the short clip, 3 and 4 the middle
    /// clip, and 5 or more the long clip with the extra effect.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;
    private float ButtonDisabledTime = 0.3f;
    private float WonEffectShowSecondTime = 1.0f;
    private float WonEffectTime = 2.0f;
    private float ExtraWonEffectTime = 4.0f;
    private float ScatterEffectTime = 6.0f;

    private float m_WonEffectTime = 0.0f;
    private float m_EffectTimeout = 0.0f;

    private bool m_CanShowStopSpinButton = false;
    private float m_ShowStopSpinButtonTime = 0;
    public float ShowStopSpinButtonTimeOut = 1.6f;

    private bool m_IsAutoSpin = false;
    private bool m_WasBonusGamePlaing = false;
    private bool m_IsRiskGameActive = false;

    private int m_ScatterCount = 0;
    private bool m_CanContinueSpin = false;

    private bool m_IsWaitingEnabled = false;
    private Coroutine m_WaitingEffect;

    /// <summary>
    /// Credits, bet index, line count and pending win are held as ObscuredInt and cast to int for
    /// arithmetic and display.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;

    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Bonus symbol type stored as an int; -1 is the default when nothing is saved.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;

    private float PlayWaitingEffectTime = 2.0f;

    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1.0f;

    private AudioSource m_Audio = null;
    private AudioSource m_BonusBackAudio = null;

    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    [HideInInspector]
    public AudioSource m_ButtonsAudio = null;

    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Per-line bet used instead of BetLineConfig while a tournament runs; LoadPlayerStates
    /// replaces it with the tournament's bet.
    /// </summary>
    private int m_TournamentBet = 10;
    public CTournamentGame m_TournamentGame = null;

	// Use this for initialization
	void Start () {
        if (m_AdsSystem != null)
            m_AdsSystem.ShowBanners();

        // The frame rate is capped at 10 with vsync off while the scene is set up; Init raises it
        // to 40 with vsync on as its last step.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The crypto key must be set before LoadPlayerStates reads ObscuredPrefs. Loading must
        // come before Init, which reads the loaded bet, lines and bonus state.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();
        Init();
	}

    private void Init()
    {
        // Pay lines and the symbol grid must exist before the code below, because StartSpin,
        // UpdateBetLineControls and HideAllWonEffects walk m_PayLines and m_Symbols.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // In a tournament the bet, line and credit controls are hidden, along with every pay line.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus resumes only when free spins remain; if the saved flag is set but the spin
        // count is zero, the flag is cleared instead.
        if (m_IsBonusGameActive)
        {
            if (m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();
                StartSpin();
            }
            else
                m_IsBonusGameActive = false;
        }
        
        if (m_IsTournamentActive)
            m_TournamentGame.StartGame();

        // A pending win restored outside a bonus goes straight into credits and the tournament
        // score, so the scene opens with a win of 0.
        if (!m_IsBonusGameActive && (int)m_WinSum > 0)
        {
            m_Credits += (int)m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();
        BetText.text = ((int)GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = ((int)GetBet()).ToString();
        UpdateBetLineControls();
        // A resumed bonus skips CheckCredits because free spins cost nothing; otherwise the check
        // may lower the bet or lines, or end the game.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // HideAllWonEffects, reached from StartSpin above, accepts m_WonLines still being null at
        // that point.
        m_WonLines = new List<CWonLineFruitsOfRa>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    // Update is called once per frame
    void Update () {
        // Update drives three timers: the click debounce, the delayed reveal of the stop button,
        // and the time the current win line stays on screen.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            m_ButtonDisabledTimeout += Time.deltaTime;

        // StartSpin sets this for manual spins; the stop button appears only after
        // ShowStopSpinButtonTimeOut seconds (1.6 by default) of spinning.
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

        // When a line's time passes m_EffectTimeout, HideWonEffect moves to the next line or ends
        // the cycle.
        if (m_IsWonEffectEnabled)
        {
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout)
                HideWonEffect();
        }
    }

    public void StartSpin()
    {
        // Per-spin state is reset and any win display cleared before any money moves.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        // Cost of a spin: a bonus spin uses one free spin, the tournament game counts a tournament
        // spin, and a normal spin deducts bet times lines, for example 45 credits for bet 5 on 9
        // lines.
        if (m_IsBonusGameActive)
        {
            --m_BonusSpinCount;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        else if (m_IsTournamentActive)
            m_TournamentGame.Spin();
        else
        {
            m_Credits -= (int)GetBet() * m_ActivePayLinesCount;
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;

        // Auto and bonus spins never show the stop button.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;

            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int reelsCount = m_Reels.Length;
        for (int iReel = 0; iReel < reelsCount; ++iReel)
        {
            // Reels start in checking order, so right-to-left evaluation starts the rightmost reel
            // first. iReel is the start order and sets the delay ReelDelayTime * iReel, giving 0,
            // 0.4 and 0.8 seconds for the first three reels.
            int reelIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? reelsCount - 1 - iReel : iReel;

            // In a bonus spin the random offset is kept only when Random.Range(0, 100) is below
            // ChanceGetScatterInBonusGame. With 2, only the values 0 and 1 keep it; otherwise the
            // reel's GetSpinOffsetWithoutScatter result replaces it.
            int spinOffset = UnityEngine.Random.Range(RandMin, RandMax);
            if (m_IsBonusGameActive && (UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame))
                spinOffset = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(spinOffset);

            // m_SpinedSymbolsCount collects how many stop callbacks to expect, so OnSymbolStopped
            // can tell when the whole spin is over.
            m_SpinedSymbolsCount += m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * iReel, spinOffset);
            m_SpinedReels[iReel] = 0;
        }

        UpdateBetLineControls();

        // Saving here records the deducted bet or the used free spin before the outcome is known.
        SavePlayerStates();

        if (!m_IsBonusGameActive)
            m_Audio.PlayOneShot(ReelSpin);
    }

    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        // Clearing m_CanContinueSpin means a manually stopped spin is not extended by the scatter
        // suspense in OnSymbolFinished.
        m_CanContinueSpin = false;
        
        foreach (CReelFruitsOfRa reel in m_Reels)
            reel.StopSpin();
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
        return (int)m_WinSum;
    }

    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
        
    }

    /// <summary>
    /// In a tournament the index is ignored, so every index gives m_TournamentBet.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        return (!m_IsTournamentActive) ? BetLineConfig[BetIndex] : m_TournamentBet;
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeFruitsOfRa _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeFruitsOfRa GetBonusIconType()
    {
        return (ESymbolTypeFruitsOfRa)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return (int)m_BonusSpinCount;
    }

    private void InitReels()
    {
        // Takes the first ReelsCount entries of BaseReel, puts them under this object and moves
        // each one by a random offset, so the opening grid varies.
        m_Reels = new CReelFruitsOfRa[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; ++i)
        {
            CReelFruitsOfRa reel = BaseReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(this.transform);

            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels[i] = reel;
        }
    }

    private void InitPayLines()
    {
        // Resets the per-row label counters, then clones PayLineBase once per configured line with
        // that line's index, color and cells.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];
        for (int i = 0; i < SymbolsCount; ++i)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int lineCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[lineCount];

        for (int i = 0; i < lineCount; ++i)
        {
            CPayLine payLine = Instantiate(PayLineBase);

            payLine.Init(
                this,
                i,
                lineCount,
                PayLinesConfig.GetLineColor(i),
                PayLinesConfig.GetLineCells(i),
                false,
                PayLinesConfig.LeftLabelX,
                PayLinesConfig.RighLabelX,
                true, 
                true);

            payLine.GetComponent<Transform>().SetParent(this.transform);
            m_PayLines[i] = payLine;
        }
    }

    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        // Builds a new line object from the scatter cells, flagged as a scatter line with index
        // and count 0; CheckPayLines creates one each time scatters pay.
        CPayLine payLine = Instantiate(PayLineBase);

        payLine.Init(
            this,
            0,
            0,
            PayLinesConfig.GetScatterColor(),
            _Cells.ToArray(),
            true,
            PayLinesConfig.LeftLabelX,
            PayLinesConfig.RighLabelX,
            true,
            true);

        payLine.GetComponent<Transform>().SetParent(this.transform);

        return payLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolFruitsOfRa[ReelsCount, SymbolsCount];
    }

    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolFruitsOfRa _Symbol)
    {
        // Called for each symbol as it lands. Rows outside the visible range are ignored, so only
        // on-screen symbols fill m_Symbols and add to m_ScatterCount.
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
            return;

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        ++m_SpinedReels[_ReelIndex];

        if (_Symbol.GetSymbolType() == ESymbolTypeFruitsOfRa.ST_SCATTER)
            ++m_ScatterCount;

        int reelsCount = m_Reels.Length;

        // The rest of this method runs once per reel, when its last visible symbol has landed.
        if (m_SpinedReels[_ReelIndex] != SymbolsCount)
            return;

        bool hasScarter = false;
        for (int i = 0; i < SymbolsCount; ++i)
            if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeFruitsOfRa.ST_SCATTER)
            {
                hasScarter = true;
                break;
            }

        // Number of reels still to land after this one, in checking order; left-to-right with 5
        // reels, reel 1 leaves 3.
        int reelsLeft = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? _ReelIndex : reelsCount - _ReelIndex - 1;
        // The scatter clip plays only when this reel shows a scatter and three scatters are still
        // reachable. With 2 scatters seen and 3 reels left, 2 + 3 >= 3, so Scatters[1] plays. With
        // 1 scatter and 1 reel left, 1 + 1 < 3, so the plain stop clip plays.
        AudioClip reelStopClip = (!hasScarter || (m_ScatterCount + reelsLeft < 3)) ? ReelStop : Scatters[m_ScatterCount - 1];
        m_Audio.PlayOneShot(reelStopClip);

        // Two scatters with reels still to come start the suspense. The remaining reels keep
        // spinning at ScatterSpinSpeed, each half a ScatterSpinTime longer than the one before
        // (1.5, 2.25, 3.0 seconds), and the bonus spin sound plays once the stop clip ends.
        // Clearing the flag limits this to once per spin.
        if (m_CanContinueSpin && m_ScatterCount >= 2 && reelsLeft > 0)
        {
            StartCoroutine(DelayAction(reelStopClip.length, () =>
            {
                m_Audio.Stop();
                m_Audio.PlayOneShot(ReelSpinBonus);
            }));

            float offsetTime = ScatterSpinTime;
            for (int i = 1; i <= reelsLeft; ++i)
            {
                m_Reels[(CheckType == ECheckPayLinesType.CPT_RightToLeft) ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(offsetTime, ScatterSpinSpeed);
                offsetTime += ScatterSpinTime / 2.0f;
            }

            m_CanContinueSpin = false;
        }
    }

    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolFruitsOfRa _Symbol)
    {
        // Once the last expected symbol stops, scoring waits one ReelStop clip length, so the
        // final stop sound ends before any win appears.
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

    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool wasBonusGamePlaing = _IsBonusGameActive;

        // A finished bonus leaves free-spin mode, marks that a video may follow and starts the
        // take/risk prompt. A running bonus goes on to its next free spin, after the
        // CheckBonusGameIcon delay if one was already in play.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeFruitsOfRa.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (wasBonusGamePlaing)
        {
            float iconActionTimeout = CheckBonusGameIcon();
            StartCoroutine(DelayAction(iconActionTimeout, () =>
            {
                StartSpin();
            }));
        }
        else
            StartSpin();
    }

    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    public void OnRiskGameFinished(ERiskResult _Result)
    {
        // A loss zeroes the pending win and leaves only the close button. A win doubles it, for
        // example 40 becomes 80. A dead heat keeps the win unchanged but still enables take and
        // restarts the waiting prompt.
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

    public void OnRiskGameHided()
    {
        // Credits and the tournament state are checked again after the risk panel closes; either
        // check may end the game.
        CheckCredits();
        CheckTournamentsGame();
    }

    public override void ExitToLobby()
    {
        // The click sound plays first and the scene change waits ExitTimeout seconds; the ad
        // system is shut down before the lobby loads.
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
        // Same delayed exit, but it first records "Slot1" with UserManager as the previous scene
        // before loading the free credits scene.
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();

            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
        }));
    }

    public override void ExitToTournaments()
    {
        // Same delayed exit, this time to the tournaments menu.
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();

            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    public void IncActivePayLines()
    {
        // Line and bet changes go through the setters, which ignore values out of range and clicks
        // inside the debounce time.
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

    public void OnCheatBonusButtonClick()
    {
        // Grants five free spins and opens the bonus panel without any scatters. The tournament UI
        // is hidden only when this starts a new bonus, as on the scatter path in HideWonEffect.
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

    public void OnInfoButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            // Opening the info menu stops the win cycle and hides its effects; TryUpdateMenuInfo
            // then fills the pay table because the menu is now active.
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
            // Auto mode only sets the flag and swaps the buttons; CheckPayLines and HideWonEffect
            // start the following spins after each result is evaluated.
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

            // Leaving auto mode during a win display brings back take and risk so that win can be
            // settled; otherwise the auto button returns.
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

    public void OnTakeButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            // An open risk game is closed first, so its panel and buttons are reset before the win
            // is paid.
            if (m_IsRiskGameActive)
                OnCloseRiskButtonClick();

            StopWaitingEfect();
            TakeButton.gameObject.SetActive(false);
            RiskButton.gameObject.SetActive(false);
            TakeWin();
            TryShowVideoAds();
        }
    }

    public void OnRiskButtonClick()
    {
        // Entering risk stops the waiting prompt and the win cycle; RiskButton stays disabled
        // until OnRiskGameFinished enables it again.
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
        // Closing risk hides both take and risk but restores their interactable state for the next
        // win, then may show the post-bonus video.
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
        // The win is always added to credits; sound, display, score and saving happen only when
        // the win is positive.
        m_Credits += (int)m_WinSum;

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

        // After paying, CheckCredits fits bet and lines to the new balance or ends the game, and
        // CheckTournamentsGame may end a tournament.
        CheckCredits();
        CheckTournamentsGame();
    }

    private bool CheckCredits()
    {
        // Tournament spins are not paid from m_Credits, so the check is skipped. A false return
        // always means GameOver has already run.
        if (m_IsTournamentActive)
            return true;

        bool hasMorePayLines = false;

        // The pending win counts toward the budget here, while UpdateBetLineControls compares
        // against m_Credits alone.
        int credits = m_Credits + (int)m_WinSum;
        // First lowers the bet index, then the line count, until bet times lines fits the credits
        // plus the untaken win. Example: 30 credits, bets [1, 5, 10], index 2 and 5 lines. 10 * 5
        // = 50 is too much, so the index drops to 1, where 5 * 5 = 25 fits. If no index fits, the
        // lowest index 0 is taken and the line loop adjusts.
        for (int i = m_BetLineIndex; i >= 0; --i)
        {
            if(GetBetByIndex(i) * m_ActivePayLinesCount <= credits || i == 0)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // With the bet fixed, lines drop from the current count down to 1. In the example above,
        // 25 fits at 5 lines, so nothing changes; with 3 credits and a lowest bet of 5, no count
        // fits and GameOver runs.
        for (int i = (int)m_ActivePayLinesCount; i >= 1; --i)
        {
            if (GetBet() * i <= credits)
            {
                m_ActivePayLinesCount = i;
                hasMorePayLines = true;
                break;
            }
        }

        UpdateBetLineControls();
        
        if (!hasMorePayLines)
        {
            GameOver();
            return false;
        }

        return true;
    }

    public void GameOver()
    {
        // Disables every play control so only the menu shown below can go on; the tournament
        // branch ends the tournament and shows its score.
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

    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

            for (int i = 0; i < m_ActivePayLinesCount; ++i)
                m_PayLines[i].HideLine();

            m_ActivePayLinesCount = _Count;
            for (int i = 0; i < m_ActivePayLinesCount; ++i)
                m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);

            UpdateBetLineControls();
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(Lines);
            SavePlayerStates();
        }
    }

    private void SetBetLineIndex(int _Index)
    {
        // Accepts any index inside BetLineConfig without checking credits; UpdateBetLineControls
        // disables the buttons when the next step would exceed m_Credits.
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
        // Refreshes the bet texts and button states from current values; it is called after nearly
        // every state change.
        BetText.text = ((int)GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = ((int)GetBet()).ToString();

        // An increase is offered only if the new total stake fits the current credits. For
        // example, bet 5 on 9 lines with 48 credits: 10 lines would cost 50, so the lines button
        // is off.
        bool canIncPayLines = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
        bool canIncBetLine = m_BetLineIndex < BetLineConfig.Length - 1 &&  GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;

        // Bet and lines are locked while reels spin, in auto, bonus or risk mode, during a win
        // display, or while a win is still untaken.
        bool canChangeValue = 
            !m_IsAutoSpin &&
            !m_IsBonusGameActive &&
            !m_IsWonEffectEnabled &&
            !m_IsRiskGameActive &&
            m_SpinedSymbolsCount <= 0 &&
            (int)m_WinSum == 0;

        IncLinesButton.interactable = canChangeValue && canIncPayLines;
        IncBetLineButton.interactable = canChangeValue && canIncBetLine;
        DecLinesButton.interactable = canChangeValue && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = canChangeValue && m_BetLineIndex > 0;

        // Lines beyond the active count are hidden on every refresh.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
            m_PayLines[i].HideLine();
    }

    private void SetBaseGameControlsVisible(bool _IsVisible)
    {
        // Shows or hides the normal-play panel, texts and bet/line buttons together; hiding also
        // hides every pay line.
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
            for (int i = 0; i < m_PayLines.Length; ++i)
                m_PayLines[i].HideLine();
        }
    }

    private void TryUpdateMenuInfo()
    {
        // The pay table is updated only while the info menu is active; OnInfoButtonClick calls
        // this right after showing it.
        if (m_MenuInfo.isActiveAndEnabled)
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), (int)m_ActivePayLinesCount);
    }

    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Centers the grid on this object by offsetting a reel and row coordinate by half the reel
        // and row counts, then scaling by CellSize. With five reels and ReelsCount / 2 giving 2,
        // reel 0 lands at x = -2.8 and reel 4 at 2.8.
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        // Each call for a row hands out the next label position, alternating below and above the
        // center: successive calls give 0, -1, +1, -2, +2 steps of 0.256. For the second call
        // cellOffset is 1, which is odd, so it becomes -2, and -2 / 2 = -1 gives -0.256.
        float offset = CellSize.y / LabelOnSymbol;
        int cellOffset = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex] = cellOffset + 1;
        if ((cellOffset % 2) != 0)
            cellOffset = -cellOffset - 1;

        return ((cellOffset / 2) * offset);
    }

    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        // Same alternating sequence as the left side, with separate counters, so the two label
        // columns fan out on their own.
        float offset = CellSize.y / LabelOnSymbol;
        int cellOffset = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex] = cellOffset + 1;
        if ((cellOffset % 2) != 0)
            cellOffset = cellOffset * -1 - 1;

        return (cellOffset / 2 * offset);
    }

    private void CheckPayLines()
    {
        // Bonus spins pay three times the normal amount, and this factor applies to line, all-wild
        // and scatter wins alike.
        const int bonusMultiplayer = 3;
        int gameMultiplayer = (IsBonusGameActive()) ? bonusMultiplayer : 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        // Only the first m_ActivePayLinesCount configured lines are scored, matching the lines on
        // screen.
        for (int line = 0; line < (int)m_ActivePayLinesCount; ++line)
        {
            List<int> row = new List<int>();
            List<CSymbolFruitsOfRa> symbols = new List<CSymbolFruitsOfRa>();
            List<int> wilds = new List<int>();
            List<CSymbolFruitsOfRa> wildsymbols = new List<CSymbolFruitsOfRa>();

            Vector2[] cells = PayLinesConfig.GetLineCells(line);
            // The walk starts at the line's first cell for left-to-right and at its last cell for
            // right-to-left; index is that start position in cells.
            int index = ((CheckType == ECheckPayLinesType.CPT_RightToLeft)) ? cells.Length - 1 : 0;
            bool hasWild = false;

            CSymbolFruitsOfRa firstSymbol = m_Symbols[(int)cells[index].x, (int)cells[index].y];
            ESymbolTypeFruitsOfRa firstSymbolType = firstSymbol.GetSymbolType();
            // Leading wilds leave prevSymbolType at ST_INVALID, so the first real symbol after
            // them sets the run's type.
            ESymbolTypeFruitsOfRa prevSymbolType = (firstSymbolType != ESymbolTypeFruitsOfRa.ST_WILD) ? firstSymbolType : ESymbolTypeFruitsOfRa.ST_INVALID;

            row.Add(index);
            symbols.Add(firstSymbol);

            if (firstSymbolType == ESymbolTypeFruitsOfRa.ST_WILD)
            {
                wilds.Add(index);
                wildsymbols.Add(firstSymbol);
                hasWild = true;
            }

            // The run stops at a scatter, or at a non-wild symbol that differs from the type set
            // so far; wilds extend any run, and a scatter in the first cell ends the run at length
            // 1. Example, left-to-right: wild, wild, A, A, B gives a run of 4 paid as A, because B
            // breaks it.
            for (int i = 1; i < cells.Length; ++i)
            {
                int symbolIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? index - i : i;
                CSymbolFruitsOfRa symbol = m_Symbols[(int)cells[symbolIndex].x, (int)cells[symbolIndex].y];
                ESymbolTypeFruitsOfRa symbolType = symbol.GetSymbolType();
                if (symbolType == ESymbolTypeFruitsOfRa.ST_SCATTER ||
                    prevSymbolType == ESymbolTypeFruitsOfRa.ST_SCATTER ||
                    (prevSymbolType != ESymbolTypeFruitsOfRa.ST_INVALID && prevSymbolType != symbolType && symbolType != ESymbolTypeFruitsOfRa.ST_WILD))
                    break;

                if (symbolType != ESymbolTypeFruitsOfRa.ST_WILD)
                {
                    prevSymbolType = symbolType;
                    // firstSymbol follows the latest non-wild symbol, which supplies the minimum
                    // size and cost for the run.
                    firstSymbol = symbol;
                }
                else
                    hasWild = true;

                row.Add(symbolIndex);
                symbols.Add(symbol);

                // wilds collects the wild positions from the line's start as a separate wild-only
                // combination. Any non-wild clears it for good.
                if (wilds.Count == i && symbolType == ESymbolTypeFruitsOfRa.ST_WILD)
                {
                    wilds.Add(symbolIndex);
                    wildsymbols.Add(symbol);
                }
                else
                {
                    wilds.Clear();
                    wildsymbols.Clear();
                }

                firstSymbolType = symbolType;
            }

            int count = row.Count;

            int minSize = firstSymbol.GetMinSize();
            // wilds is non-empty only when every symbol in the run is wild. In that case the
            // wild's own minimum size replaces the reel count as its threshold.
            int wildCount = wilds.Count;
            int reelsCount = GetReelsCount();
            if (wildCount != 0)
                reelsCount = wildsymbols[0].GetMinSize();

            // A run pays when it reaches its symbol's minimum size or, for an all-wild run, the
            // wild's minimum size.
            if (count >= minSize || wildCount >= reelsCount)
            {
                // Any wild in the run doubles the line pay; for example, a four-symbol run with a
                // wild in a bonus spin pays GetCost(4) * bet * 2 * 3.
                int multiplier = (hasWild) ? 2 : 1;

                int cost = firstSymbol.GetCost(count) * GetBet() * multiplier * gameMultiplayer;
                int wildCost = 0;
                if (wildCount != 0)
                    wildCost = wildsymbols[0].GetCost(wildCount) * GetBet() * gameMultiplayer;

                // The larger of the substituted-line value and the all-wild value is paid; a tie
                // goes to the all-wild branch.
                if (cost > wildCost)
                {
                    float wonEffectTime = WonEffectTime;
                    EWonType wonType = EWonType.WT_BASE;
                    AudioClip symIconClip = IconsWonShort[(int)firstSymbol.GetSymbolType()];

                    // Runs of 3 or 4 switch to the middle clip; runs of 5 or more switch to the
                    // long clip, the extra effect and ExtraWonEffectTime. Each clip list is
                    // indexed by the integer value of the symbol type.
                    if (count > ShortWonEffectIconCount && count < ExtraWonEffectIconCount)
                    {
                        wonEffectTime = WonEffectTime;
                        wonType = EWonType.WT_BASE;
                        symIconClip = IconsWonMiddle[(int)firstSymbol.GetSymbolType()];
                    }
                    else if (count >= ExtraWonEffectIconCount)
                    {
                        wonEffectTime = ExtraWonEffectTime;
                        wonType = EWonType.WT_EXTRA;
                        symIconClip = IconsWonLong[(int)firstSymbol.GetSymbolType()];
                    }

                    // Greys the whole grid before the first win of this evaluation is recorded;
                    // later calls do nothing because m_WonLines is no longer empty.
                    SetGreyscaleIconMode();
                    foreach (CSymbolFruitsOfRa symbol in symbols)
                        symbol.ShowWonEffect(wonType);

                    m_WonLines.Add(new CWonLineFruitsOfRa(cost, m_PayLines[line], row, symbols, wonEffectTime, wonType, m_Audio, symIconClip));
                    m_WinSum += cost;

                }
                else
                {
                    SetGreyscaleIconMode();
                    // The all-wild branch picks its clip by wild count from entry 11 of each clip
                    // list and always uses the base effect and timing.
                    AudioClip symIconClip = IconsWonShort[11];

                    if (wildCount > ShortWonEffectIconCount && wildCount < ExtraWonEffectIconCount)
                        symIconClip = IconsWonMiddle[11];
                    else if (wildCount >= ExtraWonEffectIconCount)
                        symIconClip = IconsWonLong[11];

                    foreach (CSymbolFruitsOfRa symbol in symbols)
                        symbol.ShowWonEffect(EWonType.WT_BASE);

                    m_WonLines.Add(new CWonLineFruitsOfRa(wildCost, m_PayLines[line], wilds, wildsymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, symIconClip));
                    m_WinSum += wildCost;
                }
            }
        }

        // Scatters pay anywhere on the grid rather than on a line. They are gathered in
        // reel-then-row order and numbered 0, 1, 2 and so on for the effect row.
        List<Vector2> scatterCells = new List<Vector2>();
        List<int> scatterRow = new List<int>();
        List<CSymbolFruitsOfRa> scatterSymbols = new List<CSymbolFruitsOfRa>();
        int scCount = 0;

        for (int i = 0; i < ReelsCount; ++i)
        {
            for (int j = 0; j < SymbolsCount; ++j)
            {
                CSymbolFruitsOfRa symbol = m_Symbols[i, j];
                if (symbol.GetSymbolType() == ESymbolTypeFruitsOfRa.ST_SCATTER)
                {
                    scatterCells.Add(new Vector2(i, j));
                    scatterSymbols.Add(symbol);
                    scatterRow.Add(scCount++);
                }
            }
        }

        // The first scatter's minimum size sets the threshold. Scatter pay scales with the whole
        // stake: GetCost(count) * bet * active lines, times 3 in a bonus.
        if (scatterSymbols.Count > 0 && scatterSymbols[0].GetMinSize() <= scCount)
        {
            SetGreyscaleIconMode();

            CPayLine scLine = CreateScatterLine(scatterCells);

            int sctterCost = scatterSymbols[0].GetCost(scCount) * GetBet() * m_ActivePayLinesCount * gameMultiplayer;

            AudioClip symIconClip = (scCount < 3) ? IconsWonScatter : IconsWonScatterLong;

            if (scCount >= 3) // Bonus game
            {
                m_WonLines.Add(new CWonLineFruitsOfRa(sctterCost, scLine, scatterRow, scatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, symIconClip));

                // Three or more scatters become a WT_SCATTER line, which HideWonEffect turns into
                // free spins, so take and risk stay disabled.
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineFruitsOfRa(sctterCost, scLine, scatterRow, scatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, symIconClip));

                foreach (CSymbolFruitsOfRa symbol in scatterSymbols)
                    symbol.ShowWonEffect(EWonType.WT_BASE);
            }
            m_WinSum += sctterCost;
        }

        // The total is shown, saved and given to the tournament before any branch that may end the
        // game.
        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // A normal game that can no longer afford one line stops here, after GameOver has run.
        if (!m_IsTournamentActive && !CheckCredits())
            return;

        if (m_IsBonusGameActive)
            m_BonusGame.SetWinText(m_WinSum);

        // When there is no win, a tournament that cannot continue ends here.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
            return;

        // Manual play gets the spin button back.
        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // A win starts the line cycle that Update drives. A losing bonus spin leads to the next
        // free spin or the end of the bonus. A losing auto spin settles the result and starts the
        // next spin after AutoSpinTimeout.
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
            float iconActionTimeout = CheckBonusGameIcon();
            StartCoroutine(DelayAction(iconActionTimeout, () =>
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

    private void SetGreyscaleIconMode()
    {
        // Acts only in grayscale mode and only before any win has been added; empty cells are
        // skipped.
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
            return;

        CSymbolFruitsOfRa[,] symbols = m_Symbols;
        int r = symbols.GetLength(0);
        int c = symbols.GetLength(1);
        for (int iReel = 0; iReel < r; ++iReel)
        {
            for (int iSymbol = 0; iSymbol < c; ++iSymbol)
            {
                CSymbolFruitsOfRa symbol = symbols[iReel, iSymbol];
                if(symbol != null)
                    symbol.SetGrayScaleMode();
            }
        }
    }

    private void ShowAllWonEffects()
    {
        // Starts the cycle at the first won line with its timer at zero; bonus background music
        // pauses while wins are shown and resumes in HideWonEffect.
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0;
        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive)
            m_BonusBackAudio.Pause();

        ShowWonEffect();
    }

    private void HideAllWonEffects()
    {
        // Stops any win sound and returns every line, symbol and won line to its base look. Null
        // cells are skipped because the grid is empty until the first spin lands.
        if(m_Audio.isPlaying)
            m_Audio.Stop();

        foreach (CPayLine payLine in m_PayLines)
        {
            payLine.HideOutLines();
            payLine.SetLabelBaseColor();
        }

        CSymbolFruitsOfRa[,] symbols = m_Symbols;
        int r = symbols.GetLength(0);
        int c = symbols.GetLength(1);
        for (int iReel = 0; iReel < r; ++iReel)
        {
            for (int iSymbol = 0; iSymbol < c; ++iSymbol)
            {
                CSymbolFruitsOfRa symbol = symbols[iReel, iSymbol];
                if (symbol != null)
                {
                    symbol.SetBaseColor();
                    symbol.HideWonEffect();
                }
            }
        }

        if (m_WonLines == null)
            return;

        foreach (CWonLineFruitsOfRa wonLine in m_WonLines)
            wonLine.HideWonEffect(false);
    }

    private void ShowWonEffect()
    {
        // Darkens the grid, then highlights the current line. The first pass uses the line's own
        // show time and later passes 1.0 second per line; a scatter line first clears won effects
        // from every symbol.
        SetDarkColor();

        CWonLineFruitsOfRa wonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = (m_IsWonEffectShowFirstTime) ? wonLine.GetShowTime() : WonEffectShowSecondTime;
        
        if (wonLine.IsScatter())
        {
            CSymbolFruitsOfRa[,] symbols = m_Symbols;
            int r = symbols.GetLength(0);
            int c = symbols.GetLength(1);
            for (int iReel = 0; iReel < r; ++iReel)
            {
                for (int iSymbol = 0; iSymbol < c; ++iSymbol)
                {
                    symbols[iReel, iSymbol].HideWonEffect();
                }
            }
        }

        wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    private void HideWonEffect()
    {
        // Hides the current line and moves on; after the last line the cycle ends and the next
        // step is chosen below.
        m_WonEffectTime = 0;
        bool isScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        ++m_WonLinesIndex;

        if (m_WonLinesIndex < m_WonLines.Count)
            ShowWonEffect();
        else
        {
            m_IsWonEffectEnabled = false;
            bool isShowFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;

            m_WonLinesIndex = 0;
            foreach (CPayLine payLine in m_PayLines)
            {
                payLine.HideOutLines();
                payLine.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
                m_BonusBackAudio.Play();

            // Only the last line reaches this check, and CheckPayLines adds scatters last. A
            // retrigger during a bonus adds BonusSpinCount, so 3 spins left plus 10 gives 13;
            // otherwise the count starts at 10.
            if (isScatter)
            {
                SetDarkColor();
                m_BonusSpinCount = m_IsBonusGameActive ? m_BonusSpinCount + BonusSpinCount : BonusSpinCount;
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
                if (m_IsTournamentActive && !m_IsBonusGameActive)
                    m_TournamentGame.SetUIVisible(false, true);
                m_IsBonusGameActive = true;
                SavePlayerStates();
            }
            else if (m_IsBonusGameActive)
            {
                float iconActionTimeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(iconActionTimeout, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();
                if(CheckTournamentsGame())
                    StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                    {
                        StartSpin();
                    }));
            }
            else
            {
                // Manual play repeats the cycle with the shorter timing for as long as the win
                // stays untaken; the take/risk prompt starts only after the first pass.
                ShowAllWonEffects();

                if (isShowFirstTime)
                    PlayWaitingTakeWon();
            }
        }
    }

    private void SetDarkColor()
    {
        // Symbols are darkened only in grayscale mode, but the line labels are always darkened.
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            CSymbolFruitsOfRa[,] symbols = m_Symbols;
            int r = symbols.GetLength(0);
            int c = symbols.GetLength(1);
            for (int iReel = 0; iReel < r; ++iReel)
            {
                for (int iSymbol = 0; iSymbol < c; ++iSymbol)
                {
                    symbols[iReel, iSymbol].SetDarkColor();
                }
            }
        }

        foreach (CPayLine payLine in m_PayLines)
            payLine.SetLabelDarkColor();
    }

    private void FinishBonusGame()
    {
        // Ends the bonus with its final panel and puts take and risk on screen so the bonus win
        // can be settled; OnHidedBonusPanel handles the panel closing.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        // Runs the callback after a delay in scaled time; being a coroutine on this component, it
        // stops if the GameObject is deactivated.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    private float CheckBonusGameIcon()
    {
        // Saves state and returns a delay of 0 seconds, so the DelayAction calls that use it run
        // after a zero-second wait.
        SavePlayerStates();

        float timeout = 0.0f;

        return timeout;
    }

    private void OnBonusEffectFinished()
    {
        // Free spins left start the next spin; with none left the bonus ends.
        if (m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
        }
        else
            StartSpin();
    }

    private void PlayWaitingTakeWon()
    {
        // Makes take and risk clickable and starts the blinking prompt.
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            // The prompt flips the two button sprites four times over PlayWaitingEffectTime, at 0,
            // 0.5, 1.0 and 1.5 seconds: even steps light take and odd steps light risk. It then
            // plays the waiting clip and schedules itself again after 2 seconds.
            int colorIndex = 4;
            float timeout = 0.0f;
            for (int i = 0; i < colorIndex; ++i)
            {
                timeout = PlayWaitingEffectTime / colorIndex * i;
                bool isTakeEnabled = (i % 2) == 0;
                StartCoroutine(DelayAction(timeout, () =>
                {
                    SetTakeRiskButtonSprite(isTakeEnabled, !isTakeEnabled);
                }));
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
        // Sprites are reset to enabled before the flag is cleared, because SetTakeRiskButtonSprite
        // ignores calls once waiting is off. The same check makes any still-scheduled flips do
        // nothing, since only the repeat coroutine is stopped.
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

    public override void SavePlayerStates()
    {
        // Normal play saves bonus fields to ObscuredPrefs, and bet, lines, win and credits through
        // UserManager. Tournaments hand the win and bonus state to the tournament game instead.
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
            m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
    }

    private void LoadPlayerStates()
    {
        // The tournament flag chooses the source. Normal play restores saved values or defaults.
        // Tournament play starts credits at DefaultCredits and index 0, takes bet, win and bonus
        // state from the current tournament, and passes its id, score, spins and time to the
        // tournament game. Both start with UserManager.MaxLines lines.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            m_Credits = (ObscuredPrefs.HasKey("Credits")) ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = (ObscuredPrefs.HasKey("BetIndex")) ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = (ObscuredPrefs.HasKey("WinSum")) ? ObscuredPrefs.GetInt("WinSum") : 0;

            m_IsBonusGameActive = (ObscuredPrefs.HasKey("IsBonusGameActive")) ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = (ObscuredPrefs.HasKey("BonusIconType")) ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = (ObscuredPrefs.HasKey("BonusSpinCount")) ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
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

    private void TryShowVideoAds()
    {
        // Shows at most one video per finished bonus. OnHidedBonusPanel sets the flag, and a
        // normal spin or this method clears it.
        if (m_WasBonusGamePlaing)
        {
            m_WasBonusGamePlaing = false;
            if(m_AdsSystem != null)
                m_AdsSystem.ShowVideo();
        }
    }

    private bool IsButtonClickEnabled()
    {
        // Debounce: a click is accepted only ButtonDisabledTime (0.3 seconds) after the previous
        // accepted click, and each accepted click restarts the timer.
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

    private bool CheckTournamentsGame()
    {
        // Only a tournament outside a bonus can end here; a false return means auto mode has been
        // stopped and GameOver has already run.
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

    public override void OnTournamentTimeFinushed()
    {
        // When time runs out, the end is checked at once only if the last result has no won lines,
        // the reels are idle and no bonus runs; otherwise the later calls to CheckTournamentsGame
        // handle it.
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
            CheckTournamentsGame();
    }
}
