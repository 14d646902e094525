/*
 * Runs a reel slot game. Start loads saved credits, bet, lines and bonus state, either from
 * ObscuredPrefs and UserManager or from the current tournament, and then builds the base and bonus
 * reel sets and the pay lines. StartSpin charges the bet, or counts a bonus or tournament spin,
 * and starts each reel. The reels call back into OnSymbolFinished and OnSymbolStopped, and after
 * the last stop CheckPayLines adds line, wild and scatter wins into m_WinSum. Update then steps
 * through the win effects with HideWonEffect, which starts bonus spins, keeps the bonus or auto
 * loop going, or waits for Take or Risk. Most state changes are saved at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start reads this object's AudioSource as the reel sound channel, and the attribute makes sure
/// one is attached.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineLuckyLadysCharm : CSlotMachineBase 
{
    /// <summary>
    /// Sets the reading direction. CPT_LeftToRight starts the reels from index 0 and reads pay
    /// lines from cell 0. Any other value reverses both, and also reverses the reel-by-reel scatter
    /// counting.
    /// </summary>
    public ECheckPayLinesType CheckType;

    /// <summary>
    /// World size of one symbol cell. CoordToPos and both label offset methods scale by it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);
    /// <summary>
    /// Number of label steps per cell height. Each step is CellSize.y / LabelOnSymbol, so 1.28 / 5
    /// = 0.256.
    /// </summary>
    public static int LabelOnSymbol = 5;

    public int DefaultCredits = 1000;
    public int DefaultBetIndex;

    public float SpinSpeed = 0.5f;
    public float SpinTime = 2f;

    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;

    /// <summary>
    /// Start overwrites both bounds from UserManager. Random.Range with ints excludes the maximum,
    /// so the defaults give spin offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent threshold used in bonus spins. When Random.Range(0, 100) is at or above it, the reel
    /// offset goes through GetSpinOffsetWithoutScatter. With 2, draws 2 to 99 (98 of 100) take that
    /// path.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;

    public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds after a manual spin starts before Update shows StopSpinButton.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Win-size thresholds. Two or fewer symbols use the short clip, three or four the middle clip,
    /// and five or more the long clip with the extra effect.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;
    /// <summary>
    /// Minimum gap between accepted clicks, enforced by IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    /// <summary>
    /// After the first pass, each won line stays on screen this long instead of its own show time.
    /// </summary>
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;
    /// <summary>
    /// True during the first pass through the won lines. It selects each line's own show time and
    /// lets PlayWaitingTakeWon start once at the end of that pass.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// Free spins granted by a scatter win. In a bonus game they are added to the spins still left.
    /// </summary>
    public int BonusSpinCount = 10;

    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;

    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1f;

    public CReelLuckyLadysCharm[] BaseReel;
    public CReelLuckyLadysCharm[] BonusReel;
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
    /// Per-line bet table indexed by m_BetLineIndex. GetBetByIndex ignores it in tournaments.
    /// </summary>
    public int[] BetLineConfig;

    public CBonusGameLuckyLadysCharm m_BonusGame;

    public CRiskGameLuckyLadysCharm m_RiskGame;

    /// <summary>
    /// Points at either m_Reels_Base or m_Reels_Bonus, as chosen by SetCurrentReel. Spin, stop and
    /// scatter extension act only on this set.
    /// </summary>
    private CReelLuckyLadysCharm[] m_Reels;
    private CReelLuckyLadysCharm[] m_Reels_Base;
    private CReelLuckyLadysCharm[] m_Reels_Bonus;

    private CPayLine[] m_PayLines;
    /// <summary>
    /// Grid of landed visible symbols, indexed [reel, row] and filled by OnSymbolFinished. Pay line
    /// cells index it as (x, y).
    /// </summary>
    private CSymbolLuckyLadysCharm[,] m_Symbols;
    
    /// <summary>
    /// Credits, bet index and line count are held in ObscuredInt from the anti-cheat library, so
    /// the values are not kept in memory as plain ints.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;

    private ObscuredInt m_WinSum = 0;
    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// -1 means no bonus icon. It is also the default when the saved key is missing.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;

    /// <summary>
    /// Symbols still moving this spin: the sum of each reel's StartSpin return, minus one per
    /// OnSymbolStopped. Zero or less means the reels are idle, which UpdateBetLineControls and
    /// OnTournamentTimeFinushed test.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per-reel count of visible rows landed this spin. Reaching SymbolsCount marks the reel as
    /// finished in OnSymbolFinished.
    /// </summary>
    private int[] m_SpinedReels;

    /// <summary>
    /// Per-row counters giving the next label slot. Each call to the offset methods advances one of
    /// them.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    /// <summary>
    /// Wins found by the last CheckPayLines, shown one after another. A scatter win, when present,
    /// is always appended last.
    /// </summary>
    private List<CWonLineLuckyLadysCharm> m_WonLines;

    private ObscuredInt m_BonusSpinCount = 0;
    /// <summary>
    /// Index into m_WonLines of the win being shown.
    /// </summary>
    private int m_WonLinesIndex;

    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Time since the last accepted click. Update stops adding once it reaches ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    private float m_WonEffectTime;
    /// <summary>
    /// Show time of the current won line. Update calls HideWonEffect once m_WonEffectTime passes
    /// it.
    /// </summary>
    private float m_EffectTimeout;

    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;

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

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]public AudioSource m_ButtonsAudio;

    /// <summary>
    /// Scatters landed so far in this spin. It picks the scatter stop clip and triggers the longer
    /// spin of later reels.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// Lets the scatter extension happen only once per spin. StopSpin clears it so a manual stop is
    /// not undone.
    /// </summary>
    private bool m_CanContinueSpin;
    private bool m_IsWaitingEnabled;
    /// <summary>
    /// Handle of the latest repeat coroutine of the waiting effect, so StopWaitingEfect can cancel
    /// it.
    /// </summary>
    private Coroutine m_WaitingEffect;

    private float PlayWaitingEffectTime = 2f;
    private bool m_WasBonusGamePlaing = false;
    private bool m_IsRiskGameActive = false;
    /// <summary>
    /// Chooses the dimming style. ET_Grayscale greys every symbol when the first win is found.
    /// ET_DarkColor darkens every symbol each time a won line is shown.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    //Tournament
    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Per-line bet used in tournaments in place of BetLineConfig. LoadPlayerStates loads it from
    /// the tournament data.
    /// </summary>
    private int m_TournamentBet = 10;

    public CTournamentGame m_TournamentGame;

    /// <summary>
    /// CryptoKey is set before LoadPlayerStates so the saved prefs are read with it. Init must
    /// follow, because it depends on the loaded bonus, win and tournament state. The frame rate
    /// stays at 10 during setup, and Init raises it to 40 with vsync.
    /// </summary>
    private void Start()
    {
        if(m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // Each of the four cameras is forced to DisplayAspect from the base class, so reels, lines
        // and UI line up.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = this.GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();

        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        LoadPlayerStates();

        Init();
    }

    /// <summary>
    /// InitPayLines must run before SetBaseGameControlsVisible and UpdateBetLineControls, because
    /// both walk m_PayLines. InitReels has already picked the reel set from the loaded bonus flag.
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

        // A saved bonus with spins left resumes at once with a spin. One with no spins left is
        // cleared, and the base reels are shown again.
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

        // A win left untaken in a base game is credited on load. For example, credits 900 and win
        // 50 become 950 and 0. During a bonus the win stays pending.
        if(m_IsBonusGameActive == false && m_WinSum > 0)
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
        // Bonus spins cost nothing, so the affordability check is skipped while a bonus is
        // running.
        if (m_IsBonusGameActive == false)
        {
            CheckCredits();
        }

        m_WonLines = new List<CWonLineLuckyLadysCharm>();

        m_IsAutoSpin = false;

        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    /// <summary>
    /// Three timers run on frame time: the click cooldown, the delayed StopSpinButton, and the show
    /// time of the current won line.
    /// </summary>
    private void Update()
    {
        if(m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        if (m_CanShowStopSpinButton)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;

            if(m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0f;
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
    /// Starts one spin. A bonus spin uses up one free spin, a tournament spin is reported to the
    /// tournament, and a base spin takes bet × lines from credits. For example, bet 2 on 10 lines
    /// takes 20. Then every reel in m_Reels starts, with a start delay that grows in reading order.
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
            m_BonusSpinCount--;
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

        // The stop button and Auto appear only for manual base spins. Update shows the stop button
        // after ShowStopSpinButtonTimeOut.
        if (m_IsAutoSpin == false && m_IsBonusGameActive == false)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0f;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;

        int ReelCount = m_Reels.Length;
        for (int _ReelIndex = 0; _ReelIndex < ReelCount; _ReelIndex++)
        {
            // Maps the loop position to a reel in reading order. With 5 reels read right to left,
            // position 0 is reel 4. The delay still grows with the position, so the first-read
            // reel starts first.
            int _Index = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? _ReelIndex : (ReelCount - 1) - _ReelIndex;
            int RandomValue = Random.Range(RandMin, RandMax);

            if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                RandomValue = m_Reels[_Index].GetSpinOffsetWithoutScatter(RandomValue);
            }

            // The returned count is the number of OnSymbolStopped calls this reel will make. The
            // sum tells OnSymbolStopped when every reel has stopped.
            m_SpinedSymbolsCount += m_Reels[_Index].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * _ReelIndex, RandomValue);
            m_SpinedReels[_ReelIndex] = 0;
        }

        UpdateBetLineControls();
        // Saved right after the bet is taken, so the charged credits persist if the game closes
        // before the result.
        SavePlayerStates();

        // No spin clip in a bonus, which has its own background audio.
        if (m_IsBonusGameActive == false)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops the sound, hides the stop button and tells each active reel to stop. Clearing
    /// m_CanContinueSpin blocks the scatter extension for the rest of this spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);

        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach (CReelLuckyLadysCharm _Reel in m_Reels)
        {
            _Reel.StopSpin();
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

    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    /// <summary>
    /// Outside tournaments the index must be valid for BetLineConfig. In tournaments every index
    /// gives m_TournamentBet, so the bet checks in CheckCredits and UpdateBetLineControls use one
    /// fixed bet.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if(m_IsTournamentActive == false)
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

    /// <summary>
    /// Stored as an int so it can be saved. ST_INVALID marks no bonus icon.
    /// </summary>
    public void SetBonusIconType(ESymbolTypeLuckyLadysCharm _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeLuckyLadysCharm GetBonusIconType()
    {
        return (ESymbolTypeLuckyLadysCharm)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Builds both reel sets from the inspector arrays, in the same index order. Each reel is
    /// shifted by a random offset so the reels do not all show the same start.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelLuckyLadysCharm[ReelsCount];
        m_Reels_Bonus = new CReelLuckyLadysCharm[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int _Index = 0; _Index < ReelsCount; _Index++)
        {
            CReelLuckyLadysCharm _Reel = BaseReel[_Index];

            _Reel.Init(this, _Index);

            _Reel.GetComponent<Transform>().SetParent(this.transform);
            _Reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels_Base[_Index] = _Reel;
        }

        for (int _Index = 0; _Index < ReelsCount; _Index++)
        {
            CReelLuckyLadysCharm _Reel = BonusReel[_Index];

            _Reel.Init(this, _Index);

            _Reel.GetComponent<Transform>().SetParent(this.transform);
            _Reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels_Bonus[_Index] = _Reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Swaps the reel set that spins and is scored. The other set is hidden by turning off its
    /// symbol GameObjects.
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

    private void SetVisibleStatusReel(CReelLuckyLadysCharm[] ReelList, bool IsVisible)
    {
        foreach(CReelLuckyLadysCharm _Reel in ReelList)
        {
            foreach(CSymbolLuckyLadysCharm _Symbol in _Reel.m_Symbols)
            {
                _Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Creates one pay line object per configured line, so m_PayLines[i] matches PayLinesConfig
    /// line i in CheckPayLines. The label offset counters for each row start at zero.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for (int _Index = 0; _Index < SymbolsCount; _Index++)
        {
            m_LeftLabelPositionYOffsets[_Index] = 0;
            m_RightLabelPositionYOffsets[_Index] = 0;
        }

        int _Count = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[_Count];

        for (int _Index = 0; _Index < _Count; _Index++)
        {
            CPayLine _PayLine = Instantiate(PayLineBase);
            _PayLine.Init(this, _Index, _Count, PayLinesConfig.GetLineColor(_Index), PayLinesConfig.GetLineCells(_Index), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            _PayLine.GetComponent<Transform>().SetParent(this.transform);

            m_PayLines[_Index] = _PayLine;
        }
    }

    /// <summary>
    /// A new line object is built for each scatter win from the cells where scatters landed. It is
    /// separate from the fixed pay lines and is not stored in m_PayLines.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine _PayLine = Instantiate(PayLineBase);
        _PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        _PayLine.GetComponent<Transform>().SetParent(this.transform);

        return _PayLine;
    }

	private void InitSymbols() 
    {
        m_Symbols = new CSymbolLuckyLadysCharm[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Called as each symbol lands. Rows outside 0 to SymbolsCount - 1 are off screen and ignored.
    /// When a reel's last visible row lands, it picks the stop sound and may lengthen the spin of
    /// the reels still running.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolLuckyLadysCharm _Symbol)
    {
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

        m_SpinedReels[_ReelIndex]++;

        if(_Symbol.GetSymbolType() == ESymbolTypeLuckyLadysCharm.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int ReelCount = m_Reels.Length;

        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool IsScatterReel = false;
            for (int _Index = 0; _Index < SymbolsCount; _Index++)
            {
                if (m_Symbols[_ReelIndex, _Index].GetSymbolType() == ESymbolTypeLuckyLadysCharm.ST_SCATTER)
                {
                    IsScatterReel = true;
                    break;
                }
            }

            // Reels after this one in reading order. With 5 reels read left to right, reel 1
            // leaves 3. Read right to left, it leaves 1.
            int _ReelsLeft = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? (ReelCount - _ReelIndex - 1) : _ReelIndex;
            // The scatter clip plays only if this reel holds a scatter and 3 scatters can still be
            // reached. For example, one scatter on reel 1 with 3 reels left gives 1 + 3 ≥ 3, so
            // Scatters[0] plays. Scatters is indexed by the running scatter count minus one.
            AudioClip _AudioClip = (IsScatterReel == true && (m_ScatterCount + _ReelsLeft >= 3)) ? Scatters[m_ScatterCount - 1] : ReelStop;
            m_Audio.PlayOneShot(_AudioClip);

            // After two scatters every reel still to stop spins longer, once per spin. Extra times
            // grow by half a step: 1.5 s, 2.25 s, 3.0 s with ScatterSpinTime 1.5. The bonus spin
            // sound starts after the current clip ends.
            if (m_CanContinueSpin == true && m_ScatterCount >= 2 && _ReelsLeft > 0)
            {
                StartCoroutine(DelayAction(_AudioClip.length, () =>
                {
                    m_Audio.Stop();

                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                float _SpinTime = ScatterSpinTime;
                for (int _Index = 1; _Index <= _ReelsLeft; _Index++)
                {
                    // Picks the reels after this one in reading order, the nearest getting the
                    // shortest extra time.
                    m_Reels[(CheckType == ECheckPayLinesType.CPT_LeftToRight) ? _ReelIndex + _Index : _ReelIndex - _Index].ContinueSpin(_SpinTime, ScatterSpinSpeed);
                    _SpinTime += ScatterSpinTime / 2;
                }

                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Counts down the moving symbols. At zero, the win check waits one ReelStop clip length so the
    /// last stop sound finishes before results show.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolLuckyLadysCharm _Symbol)
    {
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
    /// Callback from the bonus panel. A finished bonus waits for Take or Risk and marks that a
    /// bonus was played, for the video ad. An ongoing bonus spins again after CheckBonusGameIcon's
    /// delay. A newly started bonus spins at once.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool _IsPrevBonusGameActive = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        if (_IsBonusGameFinished == true)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeLuckyLadysCharm.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (_IsPrevBonusGameActive == true)
        {
            float _DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(_DeltaTime, () =>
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
    /// A loss zeroes the win and offers only CloseRiskButton. A win doubles it, for example 40 to
    /// 80. A dead heat keeps the win. In both of those cases Take and Risk stay usable for another
    /// round.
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
    /// Once the risk panel is gone, the bet is refit to the credits, and a finished tournament ends
    /// the game.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Each exit waits ExitTimeout so the BackClose clip can play. Ads shut down before the scene
    /// loads.
    /// </summary>
    public override void ExitToLobby()
    {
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

        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// These four handlers pass the next value to the setters, which ignore values out of range and
    /// clicks inside the cooldown.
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
    /// Grants 5 bonus spins and opens the bonus panel the same way a scatter win does in
    /// HideWonEffect. ShowPanel receives the bonus flag before it is set to true.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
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
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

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
    /// If a win is still on show, Take, Risk and Spin come back, because CheckPayLines kept them
    /// hidden during auto play.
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
    /// An open risk game is closed first so its buttons reset. Then the waiting effect stops, the
    /// win is credited, and a pending video ad may show.
    /// </summary>
    public void OnTakeButtonClick()
    {
        if(IsButtonClickEnabled() == true)
        {
            if (m_IsRiskGameActive == true)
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
    /// No click cooldown here. The win effects are cleared so the risk panel shows alone.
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
    /// Take and Risk are hidden after closing. After a loss the win is already zero, so there is
    /// nothing left to take.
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
    /// Adds the win to credits. With a zero win only the credit and tournament checks run. A
    /// positive win also updates the texts and tournament score and saves.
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
    /// Lowers the bet index, then the line count, until bet × lines fits credits plus pending win.
    /// For example, with bets [1, 2, 5], index 2, 10 lines and 30 available: 50 is too much, 20
    /// fits, so index 1 with 10 lines. Index 0 is always accepted. If no line count fits at a
    /// positive bet, for example with 0 available, GameOver runs. Tournaments always pass.
    /// </summary>
    private bool CheckCredits()
    {
        if(m_IsTournamentActive == true)
        {
            return true;
        }

        bool IsPayLinesEnabled = false;

        int CreditsAndWinSum = m_Credits + m_WinSum;

        for (int _Index = m_BetLineIndex; _Index >= 0; _Index--)
        {
            if (_Index == 0 || GetBetByIndex(_Index) * m_ActivePayLinesCount <= CreditsAndWinSum)
            {
                m_BetLineIndex = _Index;
                break;
            }
        }

        for (int _Index = m_ActivePayLinesCount; _Index >= 1; _Index--)
        {
            if (GetBet() * _Index <= CreditsAndWinSum)
            {
                m_ActivePayLinesCount = _Index;
                IsPayLinesEnabled = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (!IsPayLinesEnabled)
        {
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables every control. Base games show the game-over menu, and tournaments end there and
    /// show the score.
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

    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() == true && _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;

            HideAllWonEffects();

            for (int _Index = 0; _Index < m_ActivePayLinesCount; _Index++)
            {
                m_PayLines[_Index].HideLine();
            }

            m_ActivePayLinesCount = _Count;

            for (int _Index = 0; _Index < m_ActivePayLinesCount; _Index++)
            {
                m_PayLines[_Index].ShowLine(m_MenuInfo.isActiveAndEnabled);
            }

            UpdateBetLineControls();
            TryUpdateMenuInfo();

            m_ButtonsAudio.PlayOneShot(Lines);
            SavePlayerStates();
        }
    }

    private void SetBetLineIndex(int _Index)
    {
        if (IsButtonClickEnabled() == true && _Index >= 0 && _Index < BetLineConfig.Length)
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
    /// Raising lines or bet is allowed only if the new total bet fits current credits; the pending
    /// win is not counted. Any change needs an idle state: no auto, bonus, risk, win effect, moving
    /// symbols or untaken win. Lines beyond the active count are hidden.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool _CanIncActivePayLines = (m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits);
        bool _CanIncBetLine = (m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits);
        bool _CanChangeLines = (!m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0);

        IncLinesButton.interactable = (_CanChangeLines && _CanIncActivePayLines);
        IncBetLineButton.interactable = (_CanChangeLines && _CanIncBetLine);
        DecLinesButton.interactable = (_CanChangeLines && m_ActivePayLinesCount > 1);
        DecBetLineButton.interactable = (_CanChangeLines && m_BetLineIndex > 0);

        for (int _Index = m_ActivePayLinesCount; _Index < m_PayLines.Length; _Index++)
        {
            m_PayLines[_Index].HideLine();
        }
    }

    /// <summary>
    /// Tournaments hide the base bet, line and credit controls and all pay lines.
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
            for (int _Index = 0; _Index < m_PayLines.Length; _Index++)
            {
                m_PayLines[_Index].HideLine();
            }
        }
    }

    /// <summary>
    /// Keeps the pay table in step with bet and lines, but only while the info menu is shown.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled == true)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Centers the grid on the origin using integer halves. With 5 reels and 3 rows, cell (0, 0)
    /// maps to (-2 × 1.4, -1 × 1.28) = (-2.8, -1.28).
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Gives each new label on a row the next slot, alternating around the row center. Counter
    /// values 0, 1, 2, 3, 4 become 0, -2, 2, -4, 4, then after halving 0, -1, 1, -2, 2 steps of
    /// 0.256.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float _LabelDeltaY = CellSize.y / LabelOnSymbol;
        int _Index = m_LeftLabelPositionYOffsets[_SymbolIndex];

        m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (_Index % 2 != 0)
        {
            _Index = (-_Index) - 1;
        }

        return (_Index / 2) * _LabelDeltaY;
    }

    /// <summary>
    /// Same alternating slot order as the left side, using its own counters.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float _LabelDeltaY = CellSize.y / LabelOnSymbol;
        int _Index = m_RightLabelPositionYOffsets[_SymbolIndex];

        m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (_Index % 2 != 0)
        {
            _Index = ((_Index) * -1) - 1;
        }

        return (_Index / 2) * _LabelDeltaY;
    }

    /// <summary>
    /// Scores the landed grid: each active pay line, then scatters anywhere on the grid. Bonus
    /// spins pay triple. Each win is added to m_WonLines and m_WinSum. Afterwards it saves, checks
    /// credits and tournament, and chooses what happens next: show wins, continue the bonus, or
    /// auto-spin again.
    /// </summary>
    private void CheckPayLines()
    {
        int _Multiplier = (IsBonusGameActive() == false) ? 1 : 3;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int _Index = 0; _Index < m_ActivePayLinesCount; _Index++)
        {
            List<int> _SymbolList = new List<int>();
            List<CSymbolLuckyLadysCharm> _SymbolsList = new List<CSymbolLuckyLadysCharm>();

            List<int> _WildSymbolList = new List<int>();
            List<CSymbolLuckyLadysCharm> _WildSymbolsList = new List<CSymbolLuckyLadysCharm>();

            Vector2[] _Cells = PayLinesConfig.GetLineCells(_Index);

            int _FirstIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? 0 : _Cells.Length - 1;

            bool IsExistWildSymbol = false;

            CSymbolLuckyLadysCharm _FirstCellSymbol = m_Symbols[(int)_Cells[_FirstIndex].x, (int)_Cells[_FirstIndex].y];
            ESymbolTypeLuckyLadysCharm _FirstSymbolType = _FirstCellSymbol.GetSymbolType();
            // A leading wild leaves the line type unset, so the first non-wild symbol decides
            // which symbol the line pays.
            ESymbolTypeLuckyLadysCharm _PrevSymbolType = (_FirstSymbolType != ESymbolTypeLuckyLadysCharm.ST_WILD) ? _FirstSymbolType : (ESymbolTypeLuckyLadysCharm.ST_INVALID);

            _SymbolList.Add(_FirstIndex);
            _SymbolsList.Add(_FirstCellSymbol);

            if (_FirstSymbolType == ESymbolTypeLuckyLadysCharm.ST_WILD)
            {
                _WildSymbolList.Add(_FirstIndex);
                _WildSymbolsList.Add(_FirstCellSymbol);

                IsExistWildSymbol = true;
            }

            for (int _PayLineCellIndex = 1; _PayLineCellIndex < _Cells.Length; _PayLineCellIndex++)
            {
                int _Index2 = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? _PayLineCellIndex : (_FirstIndex - _PayLineCellIndex);

                CSymbolLuckyLadysCharm _CellSymbol = m_Symbols[(int)_Cells[_Index2].x, (int)_Cells[_Index2].y];
                ESymbolTypeLuckyLadysCharm _SymbolType = _CellSymbol.GetSymbolType();

                // A scatter ends the run, and so does a symbol that differs from the line type
                // unless it is wild.
                if (_SymbolType == ESymbolTypeLuckyLadysCharm.ST_SCATTER || _PrevSymbolType == ESymbolTypeLuckyLadysCharm.ST_SCATTER)
                {
                    break;
                }

                if (_PrevSymbolType != ESymbolTypeLuckyLadysCharm.ST_INVALID && _PrevSymbolType != _SymbolType && _SymbolType != ESymbolTypeLuckyLadysCharm.ST_WILD)
                {
                    break;
                }

                if (_SymbolType != ESymbolTypeLuckyLadysCharm.ST_WILD)
                {
                    _PrevSymbolType = _SymbolType;
                    // The last matched non-wild symbol becomes the one whose min size and cost
                    // score the line.
                    _FirstCellSymbol = _CellSymbol;
                }
                else
                {
                    IsExistWildSymbol = true;
                }

                _SymbolList.Add(_Index2);
                _SymbolsList.Add(_CellSymbol);

                // Only keeps an unbroken run of leading wilds. Once a non-wild appears the list is
                // cleared, and its count can no longer equal the cell index. For W W A A B, the
                // wild run is cleared at the first A, and the line scores 4 A's with the wild
                // doubling.
                if (_WildSymbolList.Count == _PayLineCellIndex && _SymbolType == ESymbolTypeLuckyLadysCharm.ST_WILD)
                {
                    _WildSymbolList.Add(_Index2);
                    _WildSymbolsList.Add(_CellSymbol);
                }
                else
                {
                    _WildSymbolList.Clear();
                    _WildSymbolsList.Clear();
                }

                _FirstSymbolType = _SymbolType;
            }

            int SymbolCount = _SymbolList.Count;
            int SymbolsMinCount = _FirstCellSymbol.GetMinSize();

            int WildSymbolsCount = _WildSymbolList.Count;
            int WildSymbolsMinCount = GetReelsCount();

            if(WildSymbolsCount > 0)
            {
                WildSymbolsMinCount = _WildSymbolsList[0].GetMinSize();
            }

            // The line pays if its run meets the symbol's min size or the leading wilds meet the
            // wild min size. If there are no wilds, the bar is the reel count.
            if (SymbolCount >= SymbolsMinCount || WildSymbolsCount >= WildSymbolsMinCount)
            {
                int _Multiplier2 = (!IsExistWildSymbol) ? 1 : 2;

                int Symbol_WonSum = _FirstCellSymbol.GetCost(SymbolCount) * GetBet() * _Multiplier2 * _Multiplier;
                int WildSymbol_WonSum = 0;

                if (WildSymbolsCount > 0)
                {
                    WildSymbol_WonSum = _WildSymbolsList[0].GetCost(WildSymbolsCount) * GetBet() * _Multiplier;
                }

                // The larger of the two payouts is taken: the symbol run, doubled if any wild
                // helped, or the leading wild run alone. Audio lists are indexed by the symbol
                // type as an int.
                if (Symbol_WonSum > WildSymbol_WonSum)
                {
                    float WonEffectTimeOut = WonEffectTime;
                    EWonType _WonType = EWonType.WT_BASE;
                    AudioClip _AudioClip = IconsWonShort[(int)_FirstCellSymbol.GetSymbolType()];

                    if (SymbolCount > ShortWonEffectIconCount && SymbolCount < ExtraWonEffectIconCount)
                    {
                        WonEffectTimeOut = WonEffectTime;
                        _WonType = EWonType.WT_BASE;
                        _AudioClip = IconsWonMiddle[(int)_FirstCellSymbol.GetSymbolType()];
                    }
                    else if (SymbolCount >= ExtraWonEffectIconCount)
                    {
                        WonEffectTimeOut = ExtraWonEffectTime;
                        _WonType = EWonType.WT_EXTRA;
                        _AudioClip = IconsWonLong[(int)_FirstCellSymbol.GetSymbolType()];
                    }

                    SetGreyscaleIconMode();
                    foreach (CSymbolLuckyLadysCharm _CellSymbol in _SymbolsList)
                    {
                        _CellSymbol.ShowWonEffect(_WonType);
                    }

                    m_WonLines.Add(new CWonLineLuckyLadysCharm(Symbol_WonSum, m_PayLines[_Index], _SymbolList, _SymbolsList, WonEffectTimeOut, _WonType, m_Audio, _AudioClip));

                    m_WinSum += Symbol_WonSum;
                }
                else
                {
                    SetGreyscaleIconMode();

                    AudioClip _AudioClip = IconsWonShort[(int)ESymbolTypeLuckyLadysCharm.ST_WILD];

                    if (WildSymbolsCount > ShortWonEffectIconCount && WildSymbolsCount < ExtraWonEffectIconCount)
                    {
                        _AudioClip = IconsWonMiddle[(int)ESymbolTypeLuckyLadysCharm.ST_WILD];
                    }
                    else if (WildSymbolsCount >= ExtraWonEffectIconCount)
                    {
                        _AudioClip = IconsWonLong[(int)ESymbolTypeLuckyLadysCharm.ST_WILD];
                    }

                    foreach (CSymbolLuckyLadysCharm _CellSymbol in _SymbolsList)
                    {
                        _CellSymbol.ShowWonEffect(EWonType.WT_BASE);
                    }

                    // A wild-only win records just the leading wild cells for this line, though
                    // every matched symbol plays the base effect.
                    m_WonLines.Add(new CWonLineLuckyLadysCharm(WildSymbol_WonSum, m_PayLines[_Index], _WildSymbolList, _WildSymbolsList, WonEffectTime, EWonType.WT_BASE, m_Audio, _AudioClip));

                    m_WinSum += WildSymbol_WonSum;
                }
            }
        }

        List<Vector2> _ScattersCells = new List<Vector2>();
        List<int> _ScattieSymbolList = new List<int>();
        List<CSymbolLuckyLadysCharm> _ScatterSymbolsList = new List<CSymbolLuckyLadysCharm>();

        int _ScatterCount = 0;
        for (int _ReelIndex = 0; _ReelIndex < ReelsCount; _ReelIndex++)
        {
            for (int _SymbolIndex = 0; _SymbolIndex < SymbolsCount; _SymbolIndex++)
            {
                CSymbolLuckyLadysCharm _Symbol = m_Symbols[_ReelIndex, _SymbolIndex];

                if (_Symbol.GetSymbolType() == ESymbolTypeLuckyLadysCharm.ST_SCATTER)
                {
                    _ScattersCells.Add(new Vector2(_ReelIndex, _SymbolIndex));
                    _ScatterSymbolsList.Add(_Symbol);

                    // Scatter entries are indexed 0 to n-1 in grid order, not by pay-line cell.
                    _ScattieSymbolList.Add(_ScatterCount++);
                }
            }
        }

        if(_ScatterSymbolsList.Count > 0 && _ScatterSymbolsList[0].GetMinSize() <= _ScatterCount)
        {
            SetGreyscaleIconMode();
            CPayLine _PayLine = CreateScatterLine(_ScattersCells);

            // Scatters pay on the total bet: cost × bet × active lines × bonus multiplier.
            int SymbolWonSum = _ScatterSymbolsList[0].GetCost(_ScatterCount) * GetBet() * m_ActivePayLinesCount * _Multiplier;
            AudioClip _AudioClip = (_ScatterCount < 3) ? IconsWonScatter : IconsWonScatterLong;

            // Three or more scatters make a WT_SCATTER win, which starts or extends the bonus in
            // HideWonEffect. Take and Risk are blocked until then.
            if (_ScatterCount >= 3)
            {
                m_WonLines.Add(new CWonLineLuckyLadysCharm(SymbolWonSum, _PayLine, _ScattieSymbolList, _ScatterSymbolsList, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, _AudioClip));

                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineLuckyLadysCharm(SymbolWonSum, _PayLine, _ScattieSymbolList, _ScatterSymbolsList, ScatterEffectTime, EWonType.WT_BASE, m_Audio, _AudioClip));
                foreach(CSymbolLuckyLadysCharm _Symbol in _ScatterSymbolsList)
                {
                    _Symbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }

            m_WinSum += SymbolWonSum;
        }

        WinText.text = m_WinSum.ToString();

        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // A game over from lack of credits stops here. Credits plus the new win are counted.
        if (m_IsTournamentActive == false && CheckCredits() == false)
        {
            return;
        }

        if (m_IsBonusGameActive == true)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // No wins and a finished tournament end the game inside CheckTournamentsGame, so nothing
        // more happens.
        if (m_WonLines.Count == 0 && CheckTournamentsGame() == false)
        {
            return;
        }

        if (m_IsAutoSpin == false)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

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
        else if (m_IsBonusGameActive == true)
        {
            float _DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(_DeltaTime, () =>
            {
                OnBonusEffectFinished();
            }));
        }
        else if (m_IsAutoSpin == true)
        {
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, () =>
            {
                StartSpin();
            }));
        }
    }

    /// <summary>
    /// Greys the whole grid only before the first win is added, so it happens once per check.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if(m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
        {
            foreach (CSymbolLuckyLadysCharm _Symbol in m_Symbols)
            {
                if(_Symbol != null)
                {
                    _Symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts a pass over all won lines from the first. Bonus background music is paused while the
    /// effects play.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0f;
        m_WonLinesIndex = 0;

        if(m_IsBonusGameActive == true)
        {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
    }

    /// <summary>
    /// The null check covers Init, where a resumed bonus calls StartSpin before m_WonLines is
    /// created. Grid entries are null until symbols first land.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying == true)
        {
            m_Audio.Stop();
        }

        foreach (CPayLine _PayLine in m_PayLines)
        {
            _PayLine.HideOutLines();
            _PayLine.SetLabelBaseColor();
        }

        foreach (CSymbolLuckyLadysCharm _Symbol in m_Symbols)
        {
            if (_Symbol != null)
            {
                _Symbol.SetBaseColor();
                _Symbol.HideWonEffect();
            }
        }

        if (m_WonLines == null)
        {
            return;
        }

        foreach (CWonLineLuckyLadysCharm _WonLine in m_WonLines)
        {
            _WonLine.HideWonEffect(false);
        }
    }

    /// <summary>
    /// The first pass uses each line's own show time, and later passes use WonEffectShowSecondTime.
    /// A scatter win first clears the effects left by earlier symbol wins.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineLuckyLadysCharm _WonLine = m_WonLines[m_WonLinesIndex];

        m_EffectTimeout = (m_IsWonEffectShowFirstTime == false) ? WonEffectShowSecondTime : _WonLine.GetShowTime();

        if (_WonLine.IsScatter() == true)
        {
            foreach (CSymbolLuckyLadysCharm _Symbol in m_Symbols)
            {
                _Symbol.HideWonEffect();
            }
        }

        _WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Hides the current win and shows the next. After the last one, a scatter win starts or
    /// extends the bonus, a bonus without scatter continues, auto play takes the win and spins
    /// again, and otherwise the cycle repeats. The waiting effect starts only after the first pass.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;
        // Read before the index advances. Because a scatter win is appended last, this reflects
        // the scatter only at the end of the list.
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

            bool _IsShowFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;

            m_WonLinesIndex = 0;

            foreach (CPayLine _PayLine in m_PayLines)
            {
                _PayLine.HideOutLines();
                _PayLine.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive == true)
            {
                m_BonusBackAudio.Play();
            }

            if (IsScatter == true)
            {
                SetDarkColor();

                // The first scatter win sets 10 spins. A win during a bonus adds 10 to the spins
                // left, for example 3 left becomes 13.
                if (m_IsBonusGameActive == false)
                {
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount = m_BonusSpinCount + BonusSpinCount;
                }

                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

                if (m_IsTournamentActive == true && m_IsBonusGameActive == false)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }

                m_IsBonusGameActive = true;
                SavePlayerStates();
            }
            else if (m_IsBonusGameActive == true)
            {
                float _DeltaTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(_DeltaTime, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin == true)
            {
                TakeWin();

                if (CheckTournamentsGame() == true)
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

                if (_IsShowFirstTime == true)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }
    
    private void SetDarkColor()
    {
        if(m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            foreach (CSymbolLuckyLadysCharm _Symbol in m_Symbols)
            {
                _Symbol.SetDarkColor();
            }
        }

        foreach (CPayLine _PayLine in m_PayLines)
        {
            _PayLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// The panel is shown in its finished state and Take and Risk return. OnHidedBonusPanel handles
    /// the rest when it closes.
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
    /// Runs the callback on this behaviour after a delay in scaled game time.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns zero, so the bonus steps that wait on it continue at once.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();

        return 0f;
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
    /// Makes Take and Risk usable and starts the blinking prompt.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Schedules 4 sprite swaps at 0, 0.5, 1.0 and 1.5 s. Even steps light Take and dim Risk, and
    /// odd steps do the reverse. It plays the prompt clip and calls itself again after 2 s while
    /// the effect stays enabled.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if(m_IsWaitingEnabled == true)
        {
            float _DeltaTime = 0f;

            int _Index = 4;
            for (int _Count = 0; _Count < _Index; _Count++)
            {
                _DeltaTime = (PlayWaitingEffectTime / _Index) * _Count;
                bool _IsTakeEnabled = (_Count % 2 == 0);

                StartCoroutine(DelayAction(_DeltaTime, () =>
                {
                    SetTakeRiskButtonSprite(_IsTakeEnabled, !_IsTakeEnabled);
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
    /// Shows both buttons lit, then disables the effect. Swaps already scheduled still run, but
    /// SetTakeRiskButtonSprite ignores them once the flag is false.
    /// </summary>
    private void StopWaitingEfect()
    {
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (m_IsWaitingEnabled == true)
        {
            TakeButton.image.sprite = (_IsTakeEnabled == false) ? TakeButtonDisabledSprite : TakeButtonEnabledSprite;
            RiskButton.image.sprite = (_IsRiskEnabled == false) ? RiskButtonDisabledSprite : RiskButtonEnabledSprite;
        }
    }

    /// <summary>
    /// Base games save bonus state to ObscuredPrefs, and lines, bet, win and credits through
    /// UserManager. Tournaments pass win and bonus state to the tournament object and save no
    /// credits.
    /// </summary>
    public override void SavePlayerStates()
    {
        if (m_IsTournamentActive == false)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("IsBonusGameActive", (bool)m_IsBonusGameActive);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("BonusIconType", (int)m_BonusIconType);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("BonusSpinCount", (int)m_BonusSpinCount);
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
    /// Missing keys fall back to defaults: DefaultCredits, DefaultBetIndex, win 0, no bonus, icon
    /// -1 and 0 spins. The line count always starts at UserManager.MaxLines. Tournaments start from
    /// DefaultCredits with bet index 0 and use the tournament's own bet, win and bonus state.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("IsTournamentActive");

        if (m_IsTournamentActive == false)
        {
            m_Credits = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("Credits") == false) ? DefaultCredits : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Credits");
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BetIndex") == false) ? DefaultBetIndex : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BetIndex");

            m_WinSum = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("WinSum") == false) ? 0 : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("WinSum");

            m_IsBonusGameActive = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("IsBonusGameActive") && CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("IsBonusGameActive");
            m_BonusIconType = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BonusIconType") == false) ? -1 : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BonusIconType");
            m_BonusSpinCount = (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BonusSpinCount") == false) ? 0 : CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BonusSpinCount");
        }
        else
        {
            CCurrentTournamentData CurrentTournamentData = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = CurrentTournamentData.m_Bet;
            m_WinSum = CurrentTournamentData.m_WinSum;

            m_IsBonusGameActive = CurrentTournamentData.m_IsBonusGameActive;
            m_BonusIconType = CurrentTournamentData.m_BonusIconType;
            m_BonusSpinCount = CurrentTournamentData.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(CurrentTournamentData.m_ID, CurrentTournamentData.m_Score, CurrentTournamentData.m_SpinCount, CurrentTournamentData.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows at most one video per finished bonus, when the player takes or closes the risk game.
    /// </summary>
    private void TryShowVideoAds()
    {
        if(m_WasBonusGamePlaing == true)
        {
            m_WasBonusGamePlaing = false;

            if (m_AdsSystem != null)
            {
                m_AdsSystem.ShowVideo();
            }
        }
    }

    /// <summary>
    /// An accepted click restarts the cooldown, so a second control call within ButtonDisabledTime
    /// is refused.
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
        if(m_IsTournamentActive == true)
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
    /// Ends auto play and the game when the tournament cannot continue. During a bonus the check is
    /// put off.
    /// </summary>
    private bool CheckTournamentsGame()
    {
        if (m_IsTournamentActive == true  && m_IsBonusGameActive == false && m_TournamentGame.CanContinueGame() == false)
        {
            m_IsAutoSpin = false;
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Acts only when idle: the won-line index has reached the number of won lines, no symbols are
    /// moving, and no bonus is running.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && m_IsBonusGameActive == false)
        {
            CheckTournamentsGame();
        }
    }
}
