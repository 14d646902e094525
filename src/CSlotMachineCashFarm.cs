/*
 * Runs one slot-machine scene: it loads either saved or tournament state, builds pay lines and
 * reels, spins the reels, collects the symbols they report as they land, scores pay lines and
 * scatters, and then cycles win effects until the player takes or risks the win. Reels call
 * OnSymbolFinished for each landed symbol and OnSymbolStopped as each one stops; the last stop
 * schedules CheckPayLines, whose won lines are then stepped through by HideWonEffect from Update.
 * Credits, bet index, line count, win sum and bonus state live in obscured fields and are written
 * by SavePlayerStates after most changes, to prefs in normal play or to the tournament object in a
 * tournament. Start must run LoadPlayerStates before Init, because Init acts on the loaded bonus
 * and win values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineCashFarm : CSlotMachineBase
{

    /// <summary>
    /// Chooses the reading direction of pay lines; right-to-left also reverses the reel start order
    /// and the direction in which the scatter continuation extends.
    /// </summary>
    public ECheckPayLinesType CheckType;
    /// <summary>
    /// Bet index used only when no "BetIndex" pref exists and no tournament is active.
    /// </summary>
    public int DefaultBetIndex;

    /// <summary>
    /// One reel component per reel, indexed from 0 to ReelsCount - 1; InitReels copies them into
    /// m_Reels and reparents them under this object.
    /// </summary>
    public CReelCashFarm[] BaseReel = null;
    /// <summary>
    /// Prefab instantiated once per configured pay line and again for each scatter win line.
    /// </summary>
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

    /// <summary>
    /// Bet per line for each bet step; m_BetLineIndex indexes it outside tournaments, and
    /// CheckCredits walks it downward.
    /// </summary>
    public int[] BetLineConfig = null;

    public CBonusGameCashFarm m_BonusGame = null;
    public CRiskGameCashFarm m_RiskGame = null;

    public int DefaultCredits = 1000;

    /// <summary>
    /// Duration and speed handed to every reel at spin start; the scatter pair below is used only
    /// when remaining reels keep spinning after two scatters.
    /// </summary>
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;

    /// <summary>
    /// Bounds of the random spin offset; integer Random.Range excludes the upper bound, so -5 and 5
    /// give offsets from -5 to 4. Start replaces both with values from UserManager.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent chance for a bonus spin to keep its raw offset; with 2, rolls 0 and 1 keep it and
    /// rolls 2 to 99 ask the reel for an offset without a scatter.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;

    /// <summary>
    /// Start stagger per reel: the k-th reel in start order waits k times this value, so the third
    /// waits 0.8 s.
    /// </summary>
    public float ReelDelayTime = 0.4f;

    /// <summary>
    /// Seconds after a manual, non-bonus spin starts before the stop button appears.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Bonus spins granted by a scatter win; during a running bonus they are added to the spins
    /// left.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;

    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1.0f;

    #region Sounds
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
    #endregion

    public CAdsSystem m_AdsSystem = null;

    #region Debug
    public GameObject DebugPanel = null;
    #endregion

    /// <summary>
    /// World size of one grid cell; CoordToPos and the label offsets scale by it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);
    /// <summary>
    /// Number of label slots per cell height, so one label step is 1.28 / 5 = 0.256.
    /// </summary>
    public static int LabelOnSymbol = 5;

    /// <summary>
    /// Runs of more than 2 and fewer than 5 symbols use the middle clip; 5 or more use the long
    /// clip and the extra effect type.
    /// </summary>
    int ShortWonEffectIconCount = 2;
    int ExtraWonEffectIconCount = 5;
    float ButtonDisabledTime = 0.3f;
    /// <summary>
    /// Show time per won line after the first full pass; the first pass uses each line's own show
    /// time.
    /// </summary>
    float WonEffectShowSecondTime = 1.0f;
    float WonEffectTime = 2.0f;
    float ExtraWonEffectTime = 4.0f;
    float ScatterEffectTime = 6.0f;
    /// <summary>
    /// True during the first pass through the won lines; HideWonEffect clears it when that pass
    /// ends.
    /// </summary>
    bool m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// Persistent game state held in anti-cheat obscured types; every change here is followed
    /// sooner or later by SavePlayerStates.
    /// </summary>
    ObscuredInt m_Credits = 0;
    ObscuredInt m_BetLineIndex = 0;
    ObscuredInt m_ActivePayLinesCount = 0;
    ObscuredInt m_WinSum = 0;

    ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Bonus symbol type stored as an int; -1 means none.
    /// </summary>
    ObscuredInt m_BonusIconType = -1;
    ObscuredInt m_BonusSpinCount = 0;

    /// <summary>
    /// Length of one cycle of the waiting effect that alternates the Take and Risk sprites.
    /// </summary>
    float PlayWaitingEffectTime = 2.0f;

    /// <summary>
    /// Selects how symbols off the winning lines are dimmed: grayscale in SetGreyscaleIconMode or
    /// dark color in SetDarkColor.
    /// </summary>
    EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    CReelCashFarm[] m_Reels = null;
    CPayLine[] m_PayLines = null;
    /// <summary>
    /// Landed symbols by [reel, row], filled by OnSymbolFinished and read by CheckPayLines and the
    /// effect methods.
    /// </summary>
    CSymbolCashFarm[,] m_Symbols;
    /// <summary>
    /// Symbols still moving; StartSpin sums the counts returned by the reels, OnSymbolStopped
    /// counts down, and reaching zero starts scoring.
    /// </summary>
    int m_SpinedSymbolsCount = 0;
    /// <summary>
    /// Per reel, how many visible symbols have landed in the current spin; StartSpin resets every
    /// entry to 0.
    /// </summary>
    int[] m_SpinedReels = null;
    /// <summary>
    /// Per-row counters that hand out successive label offsets; see GetLeftLabelPositionYOffset.
    /// </summary>
    int[] m_LeftLabelPositionYOffsets;
    int[] m_RightLabelPositionYOffsets;

    /// <summary>
    /// Won lines from the latest scoring, shown one after another by ShowWonEffect and
    /// HideWonEffect.
    /// </summary>
    List<CWonLineCashFarm> m_WonLines = null;
    int m_WonLinesIndex = 0;
    bool m_IsWonEffectEnabled = false;
    /// <summary>
    /// Seconds since the last accepted click; Update lets it grow only until it reaches
    /// ButtonDisabledTime.
    /// </summary>
    float m_ButtonDisabledTimeout = 0.0f;
    float m_WonEffectTime = 0.0f;
    /// <summary>
    /// Show time of the current won line; Update hides that line once m_WonEffectTime passes it.
    /// </summary>
    float m_EffectTimeout = 0.0f;
    bool m_CanShowStopSpinButton = false;
    float m_ShowStopSpinButtonTime = 0.0f;

    bool m_IsAutoSpin = false;
    bool m_WasBonusGamePlaing = false;
    bool m_IsRiskGameActive = false;
    int m_ScatterCount = 0;
    /// <summary>
    /// Allows at most one scatter continuation per spin; StopSpin and the continuation itself clear
    /// it.
    /// </summary>
    bool m_CanContinueSpin = false;

    /// <summary>
    /// While true, PlayWaitingEffect reschedules itself, and SetTakeRiskButtonSprite changes
    /// sprites.
    /// </summary>
    bool m_IsWaitingEnabled = false;
    Coroutine m_WaitingEffect;

    AudioSource m_Audio = null;
    AudioSource m_BonusBackAudio = null;
    [HideInInspector] public AudioSource m_ButtonsAudio = null;

    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Bet per line during a tournament, taken from the current tournament data and used for every
    /// bet index.
    /// </summary>
    int m_TournamentBet = 10;
    public CTournamentGame m_TournamentGame;

    void Start()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }
        // Frame rate is held at 10 with vSync off while the scene sets up; Init ends by turning
        // vSync on and raising the target to 40.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        // Cameras are found by object name, so renaming one in the scene breaks this lookup.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;
        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();
        // Spin randomness comes from UserManager and overrides the inspector values.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;
        // The crypto key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
        LoadPlayerStates();
        Init();
    }

    void Init()
    {
        // Pay lines, reels and the symbol grid must exist before the sub-games get this machine
        // and before a resumed bonus spin starts below.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // A tournament hides the base credit and bet panel and all pay lines.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus with spins left resumes with a spin at once; a saved bonus with none left
        // is dropped.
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
        {
            m_TournamentGame.StartGame();
        }
        // A win left untaken when the scene was left is credited now, except during a bonus, where
        // it keeps adding up.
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
        // Outside a bonus, bet and lines may be lowered to fit the credits, or the game ends.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }
        // Created only here, after a resumed bonus spin may already have started;
        // HideAllWonEffects skips the list while it is null.
        m_WonLines = new List<CWonLineCashFarm>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    void Update()
    {
        // Debounce timer; once it reaches ButtonDisabledTime, the next IsButtonClickEnabled call
        // accepts the click and resets it.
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
                m_ShowStopSpinButtonTime = 0.0f;
                m_CanShowStopSpinButton = false;
            }
        }
        // When the current won line has shown long enough, HideWonEffect moves to the next line or
        // ends the pass.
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
    /// Begins a spin: pays for it (bonus spin, tournament spin or credit debit), hides old wins,
    /// starts each reel with a random offset, and totals the moving symbols that OnSymbolStopped
    /// will count down.
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        if (m_IsBonusGameActive)
        {
            // Bonus spins cost nothing; the counter drops before the spin, so the last bonus spin
            // leaves it at 0.
            m_BonusSpinCount--;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        else if (m_IsTournamentActive)
        {
            m_TournamentGame.Spin();
        }
        else
        {
            // The full stake is debited at spin start, for example bet 5 on 20 lines takes 100;
            // any win is credited only when taken.
            m_Credits -= GetBet() * m_ActivePayLinesCount;
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }
        SpinButton.interactable = false;
        // Only manual spins outside a bonus schedule the stop button and show the Auto button.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0.0f;
            AutoButton.gameObject.SetActive(true);
        }
        m_SpinedSymbolsCount = 0;
        int lReelsCount = m_Reels.Length;
        for (int lReelIndex = 0; lReelIndex < lReelsCount; ++lReelIndex)
        {
            // With right-to-left checking the reels are started from the last one, so the stagger
            // delay runs in the other direction.
            int lActiveReelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? (lReelsCount - 1 - lReelIndex) : lReelIndex;
            int lSpinOffset = UnityEngine.Random.Range(RandMin, RandMax);
            if (m_IsBonusGameActive)
            {
                // Random.Range(0, 100) yields 0 to 99, so a chance of 2 replaces the offset on 98
                // of 100 rolls.
                if (UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
                {
                    lSpinOffset = m_Reels[lActiveReelIndex].GetSpinOffsetWithoutScatter(lSpinOffset);
                }
            }
            // The delay uses the start position lReelIndex, not the reel index, so the first reel
            // to start never waits.
            m_SpinedSymbolsCount += m_Reels[lActiveReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * lReelIndex, lSpinOffset);
            m_SpinedReels[lReelIndex] = 0;
        }
        UpdateBetLineControls();
        // Saved before the outcome is known, so the debit is persisted even if the scene closes
        // mid-spin.
        SavePlayerStates();
        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops sound and every reel; clearing m_CanContinueSpin keeps a later scatter from extending
    /// the spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;
        foreach (CReelCashFarm lReel in m_Reels)
        {
            lReel.StopSpin();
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
    /// Outside tournaments the index selects from BetLineConfig; in a tournament every index gives
    /// m_TournamentBet.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (!m_IsTournamentActive)
        {
            return BetLineConfig[BetIndex];
        }
        return m_TournamentBet;
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeCashFarm _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeCashFarm GetBonusIconType()
    {
        return (ESymbolTypeCashFarm)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    private void InitReels()
    {
        m_Reels = new CReelCashFarm[CSlotMachineBase.ReelsCount];
        m_SpinedReels = new int[CSlotMachineBase.ReelsCount];
        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            CReelCashFarm lReel = BaseReel[i];
            lReel.Init(this, i);
            lReel.GetComponent<Transform>().SetParent(transform);
            lReel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels[i] = lReel;
        }
    }

    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        for (int lIndex = 0; lIndex < CSlotMachineBase.SymbolsCount; ++lIndex)
        {
            m_LeftLabelPositionYOffsets[lIndex] = 0;
            m_RightLabelPositionYOffsets[lIndex] = 0;
        }
        int lLinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[lLinesCount];
        for (int i = 0; i < lLinesCount; i++)
        {
            CPayLine lPayLine = Instantiate<CPayLine>(PayLineBase);
            lPayLine.Init(this, i, lLinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            lPayLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = lPayLine;
        }
    }

    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine lPayLine = Instantiate<CPayLine>(PayLineBase);
        lPayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        lPayLine.GetComponent<Transform>().SetParent(transform);
        return lPayLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolCashFarm[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
    }

    /// <summary>
    /// Reels report each landed symbol; rows outside the visible grid are ignored, so only visible
    /// symbols fill m_Symbols and count toward the reel's total.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolCashFarm _Symbol)
    {
        if ((_SymbolIndex < 0) || (_SymbolIndex >= CSlotMachineBase.SymbolsCount))
        {
            return;
        }
        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;
        if (_Symbol.GetSymbolType() == ESymbolTypeCashFarm.ST_SCATTER)
        {
            m_ScatterCount++;
        }
        
        int lReelsCount = m_Reels.Length;
        // Runs once per reel, when all its visible rows have landed.
        if (m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
        {
            bool lIsScatterReel = false;
            for (int lSymbolIndex = 0; lSymbolIndex < CSlotMachineBase.SymbolsCount; ++lSymbolIndex)
            {
                if (m_Symbols[_ReelIndex, lSymbolIndex].GetSymbolType() == ESymbolTypeCashFarm.ST_SCATTER)
                {
                    lIsScatterReel = true;
                    break;
                }
            }
            bool lIsRightToLeft = (CheckType == ECheckPayLinesType.CPT_RightToLeft);
            // Reels still to land after this one; left to right, reel 1 of 5 leaves 3, right to
            // left it leaves 1.
            int lReelsLeft = lIsRightToLeft ? _ReelIndex : (lReelsCount - _ReelIndex - 1);
            // The scatter sound plays only if this reel shows a scatter and three scatters are
            // still reachable; for example, a first scatter on reel 2 of 5 with 2 reels left plays
            // Scatters[0].
            AudioClip lClip = (lIsScatterReel && ((m_ScatterCount + lReelsLeft) >= 3)) ? Scatters[m_ScatterCount - 1] : ReelStop;
            m_Audio.PlayOneShot(lClip);
            // After two scatters, the remaining reels spin on, each later reel half a
            // ScatterSpinTime longer: 1.5, 2.25, 3.0 s for three reels; the bonus spin sound
            // starts once the stop clip ends.
            if (m_CanContinueSpin && (m_ScatterCount >= 2) && (lReelsLeft > 0))
            {
                StartCoroutine(DelayAction(lClip.length, 
                    delegate()
                    {
                        m_Audio.Stop();
                        m_Audio.PlayOneShot(ReelSpinBonus);
                    }));
                float lScatterSpinTime = ScatterSpinTime;
                for (int lIndex = 1; lIndex <= lReelsLeft; ++lIndex)
                {
                    m_Reels[lIsRightToLeft ? (_ReelIndex - lIndex) : (_ReelIndex + lIndex)].ContinueSpin(lScatterSpinTime, ScatterSpinSpeed);
                    lScatterSpinTime += ScatterSpinTime / 2.0f;
                }
                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Each stopping symbol lowers the count; at zero, scoring waits for the stop clip length so it
    /// follows the last stop sound.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolCashFarm _Symbol)
    {
        m_SpinedSymbolsCount--;
        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();
            StartCoroutine(DelayAction(ReelStop.length, 
                delegate ()
                {
                    CheckPayLines();
                    StopSpinButton.gameObject.SetActive(false);
                    m_CanShowStopSpinButton = false;
                }));
        }
    }

    /// <summary>
    /// Called when the bonus panel closes. The finished flag sets the bonus state; a finished bonus
    /// starts the Take/Risk prompt, a running one continues after CheckBonusGameIcon's delay, and
    /// otherwise the first bonus spin starts at once.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool lIsBonusGameActive = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;
        if (_IsBonusGameFinished)
        {
            // Marks that a bonus ended, so the next take or risk close can show a video ad.
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeCashFarm.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (lIsBonusGameActive)
        {
            float lDeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(lDeltaTime, 
                delegate ()
                {
                    StartSpin();
                }));
        }
        else
        {
            StartSpin();
        }
    }

    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// Applies a risk round: a loss zeroes the win and leaves only the close button; a win doubles
    /// it, for example 40 to 80; a dead heat keeps it; both non-loss cases restart the waiting
    /// prompt.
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
    /// After the risk panel hides, bet and lines are refit to credits and the tournament limit is
    /// checked.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Plays the close sound, then after ExitTimeout shuts down ads and loads the lobby scene.
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout,
            delegate ()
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
        StartCoroutine(DelayAction(ExitTimeout, 
            delegate()
            {
                if (m_AdsSystem != null)
                {
                    m_AdsSystem.Shutdown();
                }
                // Records "Slot1" as the previous scene before the free credits scene loads.
                UserManager.Instance.SetPreviorsScene("Slot1");
                SceneManager.LoadScene("FreeCredits");
            }));
    }

    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, 
            delegate()
            {
                if (m_AdsSystem != null)
                {
                    m_AdsSystem.Shutdown();
                }
                SceneManager.LoadScene("TournamentsMenu");
            }));
    }

    /// <summary>
    /// Range checks, debounce and saving all happen in SetActivePayLinesCount.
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
    /// Grants 5 bonus spins and opens the bonus panel the same way a scatter win does; ShowPanel
    /// receives the bonus flag before it becomes true.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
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
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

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
    /// Only sets the auto flag and swaps buttons; the next spin is scheduled after the current
    /// result by CheckPayLines or HideWonEffect.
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
    /// If win effects are still running, the Take/Risk controls and spin button return, since auto
    /// play had hidden them.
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
    /// An open risk game is closed first, then the waiting prompt stops and the win is credited.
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
    /// Opens the risk game; it stops the waiting prompt and win effects, and disables Risk until a
    /// card round finishes.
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
    /// Closes the risk panel, hides Take and Risk with both made interactable again, and may show a
    /// video ad after a bonus.
    /// </summary>
    public void OnCloseRiskButtonClick()
    {
        m_ButtonsAudio.PlayOneShot(InfoClose);
        m_IsRiskGameActive = false;
        m_RiskGame.HidePanel();
        RiskButton.gameObject.SetActive(false);
        RiskButton.interactable = !false;
        CloseRiskButton.gameObject.SetActive(false);
        TakeButton.gameObject.SetActive(false);
        TakeButton.interactable = true;
        TryShowVideoAds();
    }

    /// <summary>
    /// Credits the pending win, for example 1000 + 80 = 1080, updates the tournament score, then
    /// refits bet and lines and checks the tournament limit.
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
    /// Outside tournaments, lowers the bet index until bet times lines fits credits plus pending
    /// win (stopping at index 0), then lowers lines until one bet fits; for example, credits 30,
    /// bets [1,2,5,10] at index 3, 20 lines ends at index 0 with 20 lines. Returns false and ends
    /// the game when even one line at the chosen bet is too much.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }
        bool lCanGame = false;
        int lLinesBet = m_Credits + m_WinSum;
        for (int lBetIndex = m_BetLineIndex; lBetIndex >= 0; --lBetIndex)
        {
            if ((lBetIndex == 0) || (GetBetByIndex(lBetIndex) * m_ActivePayLinesCount <= lLinesBet))
            {
                m_BetLineIndex = lBetIndex;
                break;
            }
        }

        for (int lIndex = m_ActivePayLinesCount; lIndex >= 1; --lIndex)
        {
            if (GetBet() * lIndex <= lLinesBet)
            {
                m_ActivePayLinesCount = lIndex;
                lCanGame = true;
                break;
            }
        }
        UpdateBetLineControls();
        if (!lCanGame)
        {
            GameOver();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Disables every control and shows the game over menu, or the tournament over menu with its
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
    /// Rejects debounced clicks and counts outside 1 to the number of pay lines; hides the old set
    /// of lines and shows the new one, passing whether the info menu is open.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (!IsButtonClickEnabled() || (_Count < 1) || (_Count > m_PayLines.Length))
        {
            return;
        }
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        for (int lIndex = 0; lIndex < m_ActivePayLinesCount; ++lIndex)
        {
            m_PayLines[lIndex].HideLine();
        }
        m_ActivePayLinesCount = _Count;
        for (int lIndex = 0; lIndex < m_ActivePayLinesCount; ++lIndex)
        {
            m_PayLines[lIndex].ShowLine(m_MenuInfo.isActiveAndEnabled);
        }
        UpdateBetLineControls();
        TryUpdateMenuInfo();
        m_ButtonsAudio.PlayOneShot(Lines);
        SavePlayerStates();
    }

    /// <summary>
    /// Accepts only indices inside BetLineConfig and only after the debounce delay.
    /// </summary>
    private void SetBetLineIndex(int _Index)
    {
        if (!IsButtonClickEnabled() || (_Index < 0) || (_Index >= BetLineConfig.Length))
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

    /// <summary>
    /// Refreshes the bet texts and button states. Increases are allowed only if the next step fits
    /// m_Credits alone; every change is blocked while spinning, in auto, bonus or risk, during win
    /// effects or with an untaken win. Lines above the active count are hidden.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();
        bool lCanIncLines = (m_ActivePayLinesCount < m_PayLines.Length) && ((GetBet() * (m_ActivePayLinesCount + 1)) <= m_Credits);
        bool lCanIncBetLine = (m_BetLineIndex < (BetLineConfig.Length - 1)) && ((GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount) <= m_Credits);
        bool lIsStopButtonsEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
        IncLinesButton.interactable = lIsStopButtonsEnabled && lCanIncLines;
        IncBetLineButton.interactable = lIsStopButtonsEnabled && lCanIncBetLine;
        DecLinesButton.interactable = lIsStopButtonsEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = lIsStopButtonsEnabled && m_BetLineIndex > 0;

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
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Centres the grid on the origin using integer division; if ReelsCount were 5 and SymbolsCount
    /// 3, cell (2, 1) would map to (0, 0) and cell (0, 0) to (-2.8, -1.28).
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x,
                            (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call for the same row returns the next slot around the cell centre: 0, -1, +1, -2, +2
    /// steps of 0.256, so labels on one row fan out instead of overlapping.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float lStep = CellSize.y / LabelOnSymbol;
        int lOffset = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        lOffset = (lOffset % 2) != 0 ? (-lOffset - 1) : lOffset;
        return (lOffset / 2) * lStep;
    }

    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float lStep = CellSize.y / LabelOnSymbol;
        int lOffset = m_RightLabelPositionYOffsets[_SymbolIndex]++;
        lOffset = (lOffset % 2) != 0 ? (lOffset * -1 - 1) : lOffset;
        return (lOffset / 2) * lStep;
    }

    /// <summary>
    /// Scores the landed grid: every active line is read from its start as a run of matching
    /// symbols with wilds, paid as the better of the mixed run or the leading wild run; scatters
    /// are then counted across the whole grid. Afterwards it saves, checks credits and the
    /// tournament, and either shows wins or moves on.
    /// </summary>
    private void CheckPayLines()
    {
        // Bonus spins triple every line and scatter payout.
        int lEffectTypeBonus = !IsBonusGameActive() ? 1 : 3;
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();
        for (int lLineIndex = 0; lLineIndex < m_ActivePayLinesCount; lLineIndex++)
        {
            List<int> lPayIndexes = new List<int>();
            List<CSymbolCashFarm> lPaySymbols = new List<CSymbolCashFarm>();
            List<int> lWildIndexes = new List<int>();
            List<CSymbolCashFarm> lWildSymbols = new List<CSymbolCashFarm>();
            Vector2[] lLineConfig = PayLinesConfig.GetLineCells(lLineIndex);
            // With right-to-left checking, a line is read from its last cell backwards.
            int lStartIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? lLineConfig.Length - 1 : 0;
            bool lIsWilds = false;

            // lStatrSymbol ends up as the last non-wild symbol in the run, and its cost table pays
            // the line.
            CSymbolCashFarm lStatrSymbol = m_Symbols[(int)lLineConfig[lStartIndex].x, (int)lLineConfig[lStartIndex].y];
            ESymbolTypeCashFarm lPrevSymbolType = lStatrSymbol.GetSymbolType();
            // A leading wild leaves the line type open (INVALID), so the first non-wild after it
            // fixes the type.
            ESymbolTypeCashFarm lCurrSymbolType = (lPrevSymbolType == ESymbolTypeCashFarm.ST_WILD) ? ESymbolTypeCashFarm.ST_INVALID : lPrevSymbolType;
            lPayIndexes.Add(lStartIndex);
            lPaySymbols.Add(lStatrSymbol);
            if (lPrevSymbolType == ESymbolTypeCashFarm.ST_WILD)
            {
                lWildIndexes.Add(lStartIndex);
                lWildSymbols.Add(lStatrSymbol);
                lIsWilds = true;
            }

            for (int lLineConfigIndex = 1; lLineConfigIndex < lLineConfig.Length; ++lLineConfigIndex)
            {
                int lReelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? lStartIndex - lLineConfigIndex : lLineConfigIndex;
                CSymbolCashFarm lCurrSymbol = m_Symbols[(int)lLineConfig[lReelIndex].x, (int)lLineConfig[lReelIndex].y];
                ESymbolTypeCashFarm lNewSymbolType = lCurrSymbol.GetSymbolType();
                // A run ends at any scatter, after a scatter start symbol, or at a non-wild that
                // differs from the fixed type; for example W W A A B gives a run of 4 of type A
                // with 2 leading wilds.
                if ((lNewSymbolType == ESymbolTypeCashFarm.ST_SCATTER) ||
                    (lCurrSymbolType == ESymbolTypeCashFarm.ST_SCATTER) ||
                    ((lCurrSymbolType != ESymbolTypeCashFarm.ST_INVALID) && (lCurrSymbolType != lNewSymbolType) && (lNewSymbolType != ESymbolTypeCashFarm.ST_WILD)))
                {
                    break;
                }
                else
                {
                    if (lNewSymbolType != ESymbolTypeCashFarm.ST_WILD)
                    {
                        lCurrSymbolType = lNewSymbolType;
                        lStatrSymbol = lCurrSymbol;
                    }
                    else
                    {
                        lIsWilds = true;
                    }
                    lPayIndexes.Add(lReelIndex);
                    lPaySymbols.Add(lCurrSymbol);
                    // A wild counts toward the wild-only payout only while every symbol before it
                    // on the line was also a wild.
                    if ((lWildIndexes.Count == lLineConfigIndex) && (lNewSymbolType == ESymbolTypeCashFarm.ST_WILD))
                    {
                        lWildIndexes.Add(lReelIndex);
                        lWildSymbols.Add(lCurrSymbol);
                    }
                }
                lPrevSymbolType = lNewSymbolType;
            }

            // The line wins if the run reaches the symbol's minimum size, or the leading wild run
            // reaches the wild's own minimum; with no wilds lMaxSize is the reel count, which a
            // wild count of 0 never reaches.
            int lWinCount = lPayIndexes.Count;
            int lMinSize = lStatrSymbol.GetMinSize();
            int lWinWildCount = lWildIndexes.Count;
            int lMaxSize = GetReelsCount();
            if (lWinWildCount > 0)
            {
                lMaxSize = lWildSymbols[0].GetMinSize();
            }

            if (lWinCount >= lMinSize || lWinWildCount >= lMaxSize)
            {
                // Any wild in the run doubles the line; for example cost(4) = 20, bet 2, with a
                // wild in the base game pays 20 * 2 * 2 * 1 = 80. The wild-only payout is not
                // doubled.
                int lTypeMut = !lIsWilds ? 1 : 2;
                int lSum = lStatrSymbol.GetCost(lWinCount) * GetBet() * lTypeMut * lEffectTypeBonus;
                int lWildSum = 0;
                if (lWinWildCount > 0)
                {
                    lWildSum = lWildSymbols[0].GetCost(lWinWildCount) * GetBet() * lEffectTypeBonus;
                }

                // The larger payout wins; a tie goes to the wild-only payout.
                if (lSum > lWildSum)
                {
                    float lWonEfectTime = WonEffectTime;
                    EWonType lWonType = EWonType.WT_BASE;
                    AudioClip lWonClip = IconsWonShort[(int)lStatrSymbol.GetSymbolType()];
                    // Run length picks clip and effect: 1 or 2 symbols short, 3 or 4 middle, 5 or
                    // more long with the extra effect type and time.
                    if ((lWinCount > ShortWonEffectIconCount) && (lWinCount < ExtraWonEffectIconCount))
                    {
                        lWonEfectTime = WonEffectTime;
                        lWonType = EWonType.WT_BASE;
                        lWonClip = IconsWonMiddle[(int)lStatrSymbol.GetSymbolType()];
                    }
                    else if (lWinCount >= ExtraWonEffectIconCount)
                    {
                        lWonEfectTime = ExtraWonEffectTime;
                        lWonType = EWonType.WT_EXTRA;
                        lWonClip = IconsWonLong[(int)lStatrSymbol.GetSymbolType()];
                    }
                    // Dims the whole grid only before the first won line is added, since it checks
                    // that m_WonLines is empty.
                    SetGreyscaleIconMode();
                    foreach (CSymbolCashFarm lPaySymbol in lPaySymbols)
                    {
                        lPaySymbol.ShowWonEffect(lWonType);
                    }
                    m_WonLines.Add(new CWonLineCashFarm(lSum, m_PayLines[lLineIndex], lPayIndexes, lPaySymbols, lWonEfectTime, lWonType, m_Audio, lWonClip));
                    m_WinSum += lSum;
                }
                else
                {
                    SetGreyscaleIconMode();
                    AudioClip lWonClip = IconsWonShort[11];
                    if ((lWinWildCount > ShortWonEffectIconCount) && (lWinWildCount < ExtraWonEffectIconCount))
                    {
                        lWonClip = IconsWonMiddle[11];
                    }
                    else if (lWinWildCount >= ExtraWonEffectIconCount)
                    {
                        lWonClip = IconsWonLong[11];
                    }
                    // The whole run gets the effect, while the recorded won line holds only the
                    // leading wild symbols.
                    foreach (CSymbolCashFarm lWildSymbol in lPaySymbols)
                    {
                        lWildSymbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLineCashFarm(lWildSum, m_PayLines[lLineIndex], lWildIndexes, lWildSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, lWonClip));
                    m_WinSum += lWildSum;
                }
            }
        }

        // Scatters count anywhere on the grid, not along lines, and are indexed in reel-then-row
        // order.
        List<Vector2> lScatterCells = new List<Vector2>();
        List<int> lScatterIndexes = new List<int>();
        List<CSymbolCashFarm> lScatterSymbols = new List<CSymbolCashFarm>();
        int lScatterCount = 0;
        for (int lReelIndex = 0; lReelIndex < CSlotMachineBase.ReelsCount; ++lReelIndex)
        {
            for (int lSymbolIndex = 0; lSymbolIndex < CSlotMachineBase.SymbolsCount; ++lSymbolIndex)
            {
                CSymbolCashFarm lSymbol = m_Symbols[lReelIndex, lSymbolIndex];
                if (lSymbol.GetSymbolType() == ESymbolTypeCashFarm.ST_SCATTER)
                {
                    lScatterCells.Add(new Vector2(lReelIndex, lSymbolIndex));
                    lScatterSymbols.Add(lSymbol);
                    lScatterIndexes.Add(lScatterCount++);
                }
            }
        }
        if ((lScatterSymbols.Count > 0) && (lScatterSymbols[0].GetMinSize() <= lScatterCount))
        {
            SetGreyscaleIconMode();
            CPayLine lScatterLine = CreateScatterLine(lScatterCells);
            // Scatters pay on the total stake: for example cost(3) = 5, bet 2, 20 lines in the
            // base game pays 5 * 2 * 20 = 200.
            int lSum = lScatterSymbols[0].GetCost(lScatterCount) * GetBet() * m_ActivePayLinesCount * lEffectTypeBonus;
            AudioClip lWonClip = lScatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;
            // Three or more scatters make a WT_SCATTER line and lock Take and Risk. Added after
            // all pay lines, it is the last won line, which HideWonEffect checks through IsScatter
            // to start the bonus.
            if (lScatterCount >= 3)
            {
                m_WonLines.Add(new CWonLineCashFarm(lSum, lScatterLine, lScatterIndexes, lScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, lWonClip));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineCashFarm(lSum, lScatterLine, lScatterIndexes, lScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, lWonClip));
                foreach (CSymbolCashFarm lScatterSymbol in lScatterSymbols)
                {
                    lScatterSymbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }
            m_WinSum += lSum;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();
        // Outside tournaments, if credits plus win cannot cover even the lowest stake,
        // CheckCredits has ended the game and nothing more runs.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }
        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }
        // With no wins, a tournament that cannot go on ends here.
        if ((m_WonLines.Count == 0) && !CheckTournamentsGame())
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
            // With no wins, a bonus moves to its next spin or finishes, and auto play credits the
            // zero win and schedules the next spin.
            if (m_IsBonusGameActive)
            {
                float lDelayTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(lDelayTime, 
                    delegate ()
                    {
                        OnBonusEffectFinished();
                    }));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();
                StartCoroutine(DelayAction(AutoSpinTimeout, 
                    delegate()
                    {
                        StartSpin();
                    }));
            }
        }
    }

    /// <summary>
    /// Grayscale dimming is applied once per scoring, before the first won line is recorded; null
    /// grid cells are skipped.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if ((m_CheatEffectType == EEffectType.ET_Grayscale) && (m_WonLines.Count == 0))
        {
            foreach (CSymbolCashFarm lSymbol in m_Symbols)
            {
                if (lSymbol != null)
                {
                    lSymbol.SetGrayScaleMode();
                }
            }
        }

    }

    /// <summary>
    /// Starts a pass over the won lines from the first one, pausing the bonus background music
    /// meanwhile.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0.0f;
        m_WonLinesIndex = 0;
        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }
        ShowWonEffect();
    }

    /// <summary>
    /// Stops sound and resets every line, symbol and won line to its plain look; safe to call
    /// before m_WonLines exists.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }
        foreach (CPayLine lLine in m_PayLines)
        {
            lLine.HideOutLines();
            lLine.SetLabelBaseColor();
        }
        foreach (CSymbolCashFarm lSymbol in m_Symbols)
        {
            if (lSymbol != null)
            {
                lSymbol.SetBaseColor();
                lSymbol.HideWonEffect();
            }
        }
        if (m_WonLines != null)
        {
            foreach (CWonLineCashFarm lLine in m_WonLines)
            {
                lLine.HideWonEffect(false);
            }
        }
    }

    /// <summary>
    /// Shows the current won line; on the first pass it lasts the line's own time, later only
    /// WonEffectShowSecondTime. A scatter line first clears all symbol effects.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineCashFarm lLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = !m_IsWonEffectShowFirstTime ? WonEffectShowSecondTime : lLine.GetShowTime();
        
        if (lLine.IsScatter())
        {
            foreach (CSymbolCashFarm lSymbol in m_Symbols)
            {
                lSymbol.HideWonEffect();
            }
        }
        lLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Ends the current won line and shows the next; after the last it ends the pass and decides
    /// what follows: a scatter line awards bonus spins, a bonus continues, auto play credits and
    /// spins again, and manual play loops the effects.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0.0f;
        bool lLastVal = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        ++m_WonLinesIndex;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            // Only the end of the first pass starts the waiting prompt; later passes just loop the
            // effects.
            bool lShowFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (CPayLine lLine in m_PayLines)
            {
                lLine.HideOutLines();
                lLine.SetLabelBaseColor();
            }
            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }
            if (lLastVal)
            {
                SetDarkColor();
                if (!m_IsBonusGameActive)
                {
                    // A new bonus gets BonusSpinCount spins; a running bonus gets them added, for
                    // example 3 left + 10 = 13.
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount += BonusSpinCount;
                }
                // ShowPanel gets the bonus flag before it is set, so it can tell a new bonus from
                // extra spins.
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
                if (m_IsTournamentActive && !m_IsBonusGameActive)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }
                m_IsBonusGameActive = true;
                SavePlayerStates();
                return;
            }
            if (m_IsBonusGameActive)
            {
                float lDelayTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(lDelayTime, 
                    delegate()
                    {
                        OnBonusEffectFinished();
                    }));
            }
            else
            {
                if (m_IsAutoSpin)
                {
                    TakeWin();
                    // The next auto spin is scheduled only if the tournament can continue.
                    if (CheckTournamentsGame())
                    {
                        StartCoroutine(DelayAction(AutoSpinTimeout, 
                            delegate ()
                            {
                                StartSpin();
                            }));
                    }
                }
                else
                {
                    ShowAllWonEffects();
                    if (lShowFirstTime)
                    {
                        PlayWaitingTakeWon();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Darkens symbols only in dark-color mode, while line labels are always darkened.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            foreach (CSymbolCashFarm lSymbol in m_Symbols)
            {
                lSymbol.SetDarkColor();
            }
        }
        foreach (CPayLine lLine in m_PayLines)
        {
            lLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the end-of-bonus panel, clears the spin count and offers Take and Risk for the bonus
    /// win with auto play off.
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
    /// Runs the callback after a scaled-time wait; Unity stops the coroutine if this object is
    /// disabled or destroyed.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns a zero delay for the callers to wait.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();
        return 0.0f;
    }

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
    /// Enables Take and Risk and starts the alternating sprite prompt.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = !false;
        RiskButton.interactable = !false;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Schedules four sprite steps at 0, 0.5, 1.0 and 1.5 s, alternating Take-lit on even steps and
    /// Risk-lit on odd steps, plays the waiting clip and reschedules itself after 2 s while
    /// enabled.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            float lTimeOffset = 0.0f;
            int lIterationCount = 4;
            for (int lIterationIndex = 0; lIterationIndex < lIterationCount; ++lIterationIndex)
            {
                lTimeOffset = PlayWaitingEffectTime / lIterationCount;
                lTimeOffset *= lIterationIndex;
                // Declared inside the loop, so each delegate captures its own value.
                bool lTake = (lIterationIndex % 2) == 0;
                StartCoroutine(DelayAction(lTimeOffset, 
                    delegate ()
                    {
                        SetTakeRiskButtonSprite(lTake, !lTake);
                    }));
            }
            m_Audio.PlayOneShot(WaitingTakeWon);
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, 
                delegate()
                {
                    PlayWaitingEffect();
                }));
        }
    }

    /// <summary>
    /// Sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite acts only
    /// while waiting is enabled; pending sprite steps then do nothing.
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

    /// <summary>
    /// Normal play writes the bonus keys to ObscuredPrefs and the rest through UserManager; in a
    /// tournament everything goes to the tournament object.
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
    /// Line count always starts at UserManager.Instance.MaxLines; other values fall back to
    /// defaults when a key is missing.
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
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && ObscuredPrefs.GetBool("IsBonusGameActive");
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            // A tournament starts from DefaultCredits and index 0; its bet, win and bonus state
            // come from the current tournament record.
            CCurrentTournamentData lCurrentTournamentData = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = lCurrentTournamentData.m_Bet;
            m_WinSum = lCurrentTournamentData.m_WinSum;
            m_IsBonusGameActive = lCurrentTournamentData.m_IsBonusGameActive;
            m_BonusIconType = lCurrentTournamentData.m_BonusIconType;
            m_BonusSpinCount = lCurrentTournamentData.m_BonusSpinCount;
            m_TournamentGame.LoadPlayerStates(lCurrentTournamentData.m_ID, lCurrentTournamentData.m_Score, lCurrentTournamentData.m_SpinCount, lCurrentTournamentData.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows at most one video per finished bonus, since the flag is cleared first.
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
    /// Each accepted call resets the timer, so a second check within ButtonDisabledTime fails.
    /// </summary>
    private bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }
        m_ButtonDisabledTimeout = 0.0f;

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
    /// Ends the game and auto play when a tournament outside a bonus can no longer continue;
    /// otherwise returns true.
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
    /// Acts only when idle: no won line left to show, all reels stopped, and no bonus running.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
