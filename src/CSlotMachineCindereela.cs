/*
 * Runs a reel slot machine: a spin takes the bet (or uses a free bonus spin), spins the base or
 * bonus reel set, and gathers the landed symbols that the reels report back one by one.
 * OnSymbolFinished fills the symbol grid and handles scatter sounds and longer spins, and
 * OnSymbolStopped counts down until every symbol has stopped, then runs CheckPayLines after the
 * stop clip. CheckPayLines adds line and scatter wins into the win sum and branches into the win
 * animation cycle, bonus continuation or the next auto spin. The player then takes the win or
 * doubles it in the risk game. Credits, bet index, line count, win sum and bonus state are held in
 * obscured types and saved after most changes. Tournament mode uses a fixed bet, takes no credits
 * and sends saving and score to the tournament game.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


[RequireComponent(typeof(AudioSource))]
public class CSlotMachineCindereela : CSlotMachineBase
{
    /// <summary>
    /// World spacing between reel columns (x) and symbol rows (y); CoordToPos and the label offset
    /// methods both scale by it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);
    /// <summary>
    /// Number of label slots a row is split into: with the default cell height the step is 1.28 / 5
    /// = 0.256 world units.
    /// </summary>
    public static int LabelOnSymbol = 5;

    //init settings
    public ECheckPayLinesType CheckType;
    public int DefaultCredits = 1000;
    public int DefaultBetIndex;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Start overwrites both bounds from UserManager. Random.Range with ints excludes the upper
    /// bound, so the defaults give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent chance that a bonus spin may land scatters: a roll of 0..99 at or above this value
    /// forces a scatter-free offset, so with 2 only rolls 0 and 1 keep scatters possible.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// Each reel in spin order starts this much later than the previous one: 0, 0.4, 0.8 seconds
    /// and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds after a manual base spin starts before Update shows the stop button.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;
    /// <summary>
    /// Free spins granted when three or more scatters end the win cycle; a retrigger inside the
    /// bonus adds them to the spins left.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1f;
    public CReelCindereela[] BaseReel;
    public CReelCindereela[] BonusReel;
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
    /// Per-line bet for each bet index. GetBetByIndex reads it only outside tournaments, so indexes
    /// must stay within its length.
    /// </summary>
    public int[] BetLineConfig;
    public CBonusGameCindereela m_BonusGame;
    public CRiskGameCindereela m_RiskGame;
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

    //base settings
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;
    /// <summary>
    /// Minimum seconds between accepted button presses; Update fills m_ButtonDisabledTimeout up to
    /// it and IsButtonClickEnabled resets it.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;

    //cached options
    private bool m_IsWonEffectShowFirstTime = true;
    /// <summary>
    /// The obscured types keep these values masked in memory; the code reads and writes them like
    /// plain ints and bools.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;

    /// <summary>
    /// Set by bonus triggers and cleared when the bonus panel reports the round finished; it
    /// switches spins to free, doubles payouts and locks the bet controls.
    /// </summary>
    public ObscuredBool m_IsBonusGameActive = false;
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    /// <summary>
    /// Points at either m_Reels_Base or m_Reels_Bonus, chosen by SetCurrentReel; spin, stop and
    /// scatter logic go only through this array.
    /// </summary>
    private CReelCindereela[] m_Reels;
    private CReelCindereela[] m_Reels_Base;
    private CReelCindereela[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Landed symbol per [reel, row], written by OnSymbolFinished; pay line cells use x as reel and
    /// y as row to index it.
    /// </summary>
    private CSymbolCindereela[,] m_Symbols;
    /// <summary>
    /// Sum of the symbol counts returned by each reel's StartSpin, lowered by one per
    /// OnSymbolStopped; zero or below means no spin is running, which UpdateBetLineControls and
    /// OnTournamentTimeFinushed rely on.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per-reel count of visible rows already landed this spin; a reel is fully stopped when it
    /// reaches SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters of labels already placed on each side; each offset query advances its
    /// counter, and only InitPayLines resets them.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    private List<CWonLineCindereela> m_WonLines;
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;
    private float m_ButtonDisabledTimeout;
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    private int m_ScatterCount;
    /// <summary>
    /// Allows the scatter spin extension at most once per spin; StartSpin sets it, and StopSpin or
    /// the extension itself clears it.
    /// </summary>
    private bool m_CanContinueSpin;

    private float PlayWaitingEffectTime = 2f;
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingEffect;
    /// <summary>
    /// While this is ET_Grayscale, SetGreyscaleIconMode and SetDarkColor restyle the whole symbol
    /// grid during win display.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector] public AudioSource m_ButtonsAudio;

    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Fixed per-line bet in tournaments; LoadPlayerStates replaces the default with the
    /// tournament's stored bet.
    /// </summary>
    private int m_TournamentBet = 10;
    public CTournamentGame m_TournamentGame;


    // Use this for initialization
    void Start()
    {
        if(m_AdsSystem!=null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Runs loading at 10 frames per second without vsync; the last lines of Init switch back
        // to vsync at 40 frames per second.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // Every camera is forced to the same aspect so icons, lines and UI stay aligned with each
        // other.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = this.GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // The UserManager values replace whatever the inspector set for the spin random range and
        // bonus scatter chance.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The crypto key must be set before LoadPlayerStates reads ObscuredPrefs, and saved state
        // must load before Init, which acts on the loaded bonus and win values.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();
        Init();
    }


    /// <summary>
    /// Pay lines and reels are built before the sub-games get this machine and before controls and
    /// texts are refreshed, because those steps read m_PayLines and m_Reels.
    /// </summary>
    void Init()
    {
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // Tournaments hide the base credit, bet and line controls and every pay line.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        //set bonus game
        if (m_IsBonusGameActive)
        {
            //if exist bonus spin
            if(m_BonusSpinCount>0)
            {
                m_BonusGame.LoadGame();
                StartSpin();
            }
            else
            {
                //disabled bonus game
                m_IsBonusGameActive = false;
                SetCurrentReel(false);
            }
        }

        //set toursnaments
        if (m_IsTournamentActive)
        {
            m_TournamentGame.StartGame();
        }

        //if no bonus game - add win to credit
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
        // Credits are not checked during a bonus because bonus spins cost nothing.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // The list is created only here, after a resumed bonus may already have called StartSpin;
        // HideAllWonEffects checks for null for that reason.
        m_WonLines = new List<CWonLineCindereela>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    /// <summary>
    /// Drives three timers per frame: the click debounce, the delayed stop button, and the display
    /// time of the current won line.
    /// </summary>
    void Update()
    {
        if(m_ButtonDisabledTimeout<ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        if(m_CanShowStopSpinButton)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;
            if(m_ShowStopSpinButtonTime>ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0;
                m_CanShowStopSpinButton = false;
            }
        }

        if(m_IsWonEffectEnabled)
        {
            // Once the current line has shown for m_EffectTimeout seconds, HideWonEffect moves on
            // to the next won line or ends the pass.
            m_WonEffectTime += Time.deltaTime;
            if(m_WonEffectTime>m_EffectTimeout)
            {
                HideWonEffect();
            }
        }
    }

    /// <summary>
    /// Resets win display state, pays for the spin according to mode, then starts every reel with
    /// its own delay and random offset and adds up how many symbol stops to wait for.
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Bonus spins cost nothing and only lower the spins left; tournament spins are handed to
        // the tournament game; otherwise bet times lines is taken, for example 5 * 10 lines = 50
        // credits.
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

        // The stop button and auto button are offered only on manual base spins; auto and bonus
        // spins run without them.
        if (!m_IsAutoSpin && m_IsBonusGameActive==false)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int ReelCount = m_Reels.Length;
        int Index;
        int SpinOffset;
        for (int i = 0; i < ReelCount; i++)
        {
            // For right-to-left play the reels start from the last one, so the start delay grows
            // in the same direction that pay lines are read.
            Index = CheckType == ECheckPayLinesType.CPT_RightToLeft ? ReelCount - 1 - i : i;
            SpinOffset = UnityEngine.Random.Range(RandMin, RandMax);
            // In a bonus spin the offset is usually replaced by one the reel reports as landing no
            // scatter, so retriggers stay rare.
            if (m_IsBonusGameActive && (UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame))
            {
                SpinOffset = m_Reels[Index].GetSpinOffsetWithoutScatter(SpinOffset);
            }
            // Delay uses the loop position i, not the reel index, so the first reel in spin order
            // starts without delay.
            m_SpinedSymbolsCount += m_Reels[Index].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        SavePlayerStates();
        if (m_IsBonusGameActive == false)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Tells every reel to stop early and clears m_CanContinueSpin so no scatter extension starts
    /// after the player has stopped the spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;
        foreach (CReelCindereela ReelCindereela in m_Reels)
        {
            ReelCindereela.StopSpin();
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
    /// In tournaments every index yields the same fixed bet, so bet index changes have no effect on
    /// the amount.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if(m_IsTournamentActive==false)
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

    public void SetBonusIconType(ESymbolTypeCindereela _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeCindereela GetBonusIconType()
    {
        // The stored value is cast through int because the field is an ObscuredInt.
        return (ESymbolTypeCindereela)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Both reel sets are set up the same way, each reel with its index and a random starting
    /// offset; BaseReel and BonusReel need at least ReelsCount entries.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelCindereela[ReelsCount];
        m_Reels_Bonus = new CReelCindereela[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelCindereela ReelCindereela = BaseReel[i];
            ReelCindereela.Init(this, i);
            ReelCindereela.GetComponent<Transform>().SetParent(this.transform);
            ReelCindereela.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = ReelCindereela;
        }

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelCindereela ReelCindereela = BonusReel[i];
            ReelCindereela.Init(this, i);
            ReelCindereela.GetComponent<Transform>().SetParent(this.transform);
            ReelCindereela.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = ReelCindereela;
        }

        //if is bonys game - load bonus reels icons
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Swaps which reel set the spin logic uses and shows only that set's symbol objects.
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

    private void SetVisibleStatusReel(CReelCindereela[] ReelList, bool IsVisible)
    {
        foreach (CReelCindereela Reel in ReelList)
        {
            foreach (CSymbolCindereela Smb in Reel.m_Symbols)
            {
                Smb.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Zeroes the label counters, then creates one pay line object per configured line with its
    /// colour and cells.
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

        int PayLinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[PayLinesCount];
        for (int i = 0; i < PayLinesCount; i++)
        {
            CPayLine PayLine = Instantiate(PayLineBase);
            PayLine.Init(this, i, PayLinesCount,
                PayLinesConfig.GetLineColor(i),
                PayLinesConfig.GetLineCells(i),
                false,
                PayLinesConfig.LeftLabelX,
                PayLinesConfig.RighLabelX, true, true);
            PayLine.GetComponent<Transform>().SetParent(this.transform);
            m_PayLines[i] = PayLine;
        }
    }

    /// <summary>
    /// Builds an extra pay line through the scatter cells found this spin; it is kept only by the
    /// won line entry that receives it, not in m_PayLines.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine PayLine = Instantiate(PayLineBase);
        PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        PayLine.GetComponent<Transform>().SetParent(this.transform);
        return PayLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolCindereela[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Called by a reel for each symbol that lands. Rows outside the visible range are ignored; a
    /// reel counts as stopped once all its visible rows have reported.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolCindereela _Symbol)
    {
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
            return;

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        if (_Symbol.GetSymbolType() == ESymbolTypeCindereela.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int ReelCount = m_Reels.Length;

        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool HasScatter = false;
            for (int i = 0; i < SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeCindereela.ST_SCATTER)
                {
                    HasScatter = true;
                    break;
                }
            }

            AudioClip ReelClip = ReelStop;
            bool IsRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
            // Reels still to stop after this one: with 5 reels read left to right, reel 1 leaves
            // 3; read right to left the count is the reel index itself.
            int ReelsLeft = IsRightToLeft ? _ReelIndex : ReelCount - 1 - _ReelIndex;
            // The scatter clip is used only while three scatters are still reachable; the first
            // scatter plays Scatters[0], the second Scatters[1]. HasScatter means this reel
            // already raised m_ScatterCount, so the index is at least 0.
            if (HasScatter && m_ScatterCount + ReelsLeft >= 3)
            {
                ReelClip = Scatters[m_ScatterCount - 1];
            }
            m_Audio.PlayOneShot(ReelClip);

            if (m_CanContinueSpin)
            {
                // With two scatters down, each reel still to stop keeps spinning longer by a
                // growing amount: 1.5, then 2.25, then 3.0 seconds. m_CanContinueSpin is cleared
                // so this happens once per spin, and StopSpin also prevents it.
                if (m_ScatterCount >= 2 && ReelsLeft > 0)
                {
                    // The bonus spin sound starts only after this reel's stop clip has played out.
                    StartCoroutine(DelayAction(ReelClip.length, () =>
                    {
                        m_Audio.Stop();
                        m_Audio.PlayOneShot(ReelSpinBonus);
                    }));                    

                    float DeltaTime = ScatterSpinTime;
                    for (int i = 1; i <= ReelsLeft; i++)
                    {
                        // Reels further along in spin order get the longer extensions, so they
                        // stop one after another.
                        m_Reels[IsRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(DeltaTime, ScatterSpinSpeed);
                        DeltaTime += ScatterSpinTime / 2;
                    }
                    m_CanContinueSpin = false;
                }
            }
        }
    }

    /// <summary>
    /// Called once per stopping symbol; when the last one stops, the pay lines are checked only
    /// after the stop clip length, and the stop button is retired.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolCindereela _Symbol)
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
    /// Called when the bonus panel closes. The passed active flag is kept before
    /// m_IsBonusGameActive is overwritten, since it decides whether spinning goes on in bonus mode.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool IsBonusGameActive = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;

        // A finished bonus leaves its collected win pending and starts the take or risk prompt
        // instead of spinning.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeCindereela.ST_INVALID);
            PlayWaitingTakeWon();
            return;
        }

        if (IsBonusGameActive)
        {
            // CheckBonusGameIcon saves state and returns zero, so the next bonus spin is only
            // pushed into a coroutine.
            float DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DeltaTime, () =>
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
    /// A loss clears the pending win and leaves only the close button; a win doubles it, for
    /// example 40 to 80; a dead heat keeps it unchanged but re-enables take and risk.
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

    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Each exit plays the close sound, waits ExitTimeout seconds, shuts down ads if present and
    /// loads the named scene.
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            if(m_AdsSystem!=null)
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
            // The scene name is stored first so the free credits scene knows where to return.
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
    /// The four step methods only pass a new value on; range checks and the click debounce live in
    /// the setters.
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
    /// Debug action: grants 5 bonus spins and opens the bonus panel. The panel receives the flag
    /// before it is set, so it can tell a new round from one already running.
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

    /// <summary>
    /// Clears any win display before showing the info menu, then refreshes the pay table for the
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

    /// <summary>
    /// Only sets the auto flag and hides manual controls; the end of each spin result checks the
    /// flag to chain further spins.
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

            // If a win is being shown when auto stops, the take, risk and spin controls that auto
            // had held back are shown again.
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
    /// An open risk game is closed first, then the pending win is added to credits.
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
    /// Enters the risk game with the current pending win; the waiting effect and win display stop
    /// so they do not run over the risk panel.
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
    /// Ends the risk game and removes both take and risk buttons, whose interactable states are
    /// reset for the next win.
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
    /// Adds the pending win to credits, and saves and updates score only when it is above zero; the
    /// credit and tournament checks run even for a zero win.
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
    /// Fits the bet to credits plus pending win. It first lowers the bet index until bet times
    /// lines fits, accepting index 0 without a check, then lowers lines until it fits. For example
    /// with 30 credits, bets [1, 2, 5], index 2 and 10 lines: 50 is too much, 20 fits, so index 1
    /// with 10 lines. With nothing affordable even at one line it calls GameOver and returns false.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
            return true;

        bool HasBetLines = false;
        int CurCredits = m_Credits + m_WinSum;

        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= CurCredits)
            {
                m_BetLineIndex = i;
                break;
            }
        }
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= CurCredits)
            {
                m_ActivePayLinesCount = i;
                HasBetLines = true;
                break;
            }
        }

        UpdateBetLineControls();
        if (!HasBetLines)
        {
            GameOver();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Locks every control and shows the game over menu, or in tournaments ends the tournament and
    /// shows its final score.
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
    /// Out-of-range counts are ignored, but the debounce is still used up by the check. The old
    /// lines are hidden before the new count is shown.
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
                    // The argument tells each line whether the info menu is currently open.
                    m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
                }

                UpdateBetLineControls();
                TryUpdateMenuInfo();
                m_ButtonsAudio.PlayOneShot(Lines);
                SavePlayerStates();
            }
        }
    }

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
    /// Refreshes bet and line texts and allows each increase only if the larger total still fits in
    /// credits (the pending win is not counted). All changes are blocked during auto, bonus, win
    /// display, risk, a running spin or while a win is pending.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool CanSetLinesValue = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
        bool CanSetBetValue = m_BetLineIndex < (BetLineConfig.Length - 1) && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;
        bool CanChangeLineOrBetValue = !m_IsAutoSpin &&
                                        m_IsBonusGameActive == false &&
                                        m_IsWonEffectEnabled == false &&
                                        m_IsRiskGameActive == false &&
                                        m_SpinedSymbolsCount <= 0 &&
                                        m_WinSum == 0;

        IncLinesButton.interactable = CanChangeLineOrBetValue && CanSetLinesValue;
        IncBetLineButton.interactable = CanChangeLineOrBetValue && CanSetBetValue;

        DecLinesButton.interactable = CanChangeLineOrBetValue && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = CanChangeLineOrBetValue && m_BetLineIndex > 0;

        // Lines above the active count stay hidden, even if something showed them earlier.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)//hide unused linesn
        {
            m_PayLines[i].HideLine();
        }
    }


    /// <summary>
    /// Shows or hides the base game readouts and bet controls together; hiding also hides every pay
    /// line.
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
    /// Centres the grid on the origin using integer halves: with 5 reels the middle reel (2) sits
    /// at x 0 and reel 0 at -2.8; with 3 rows row 0 sits at -1.28.
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        float PosX = (_Coord.x - ReelsCount / 2) * CellSize.x;
        float PosY = (_Coord.y - SymbolsCount / 2) * CellSize.y;

        return new Vector2(PosX, PosY);
    }
    

    /// <summary>
    /// Each call for a row returns the next slot outward from the row centre, alternating down and
    /// up: counters 0, 1, 2, 3, 4 give 0, -1, +1, -2, +2 label steps of CellSize.y / LabelOnSymbol.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float LabelOffsetY = CellSize.y / LabelOnSymbol;
        int LabelIndex = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (LabelIndex % 2 != 0)
        {
            LabelIndex = -LabelIndex - 1;
        }
        return ((LabelIndex / 2) * LabelOffsetY);
    }

    /// <summary>
    /// Same alternating slot sequence as the left side, kept with its own counters.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float LabelOffsetY = CellSize.y / (float)LabelOnSymbol;
        int LabelIndex = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (LabelIndex % 2 != 0)
        {
            LabelIndex = LabelIndex * (-1) - 1;
        }
        return ((LabelIndex / 2) * LabelOffsetY);
    }

    /// <summary>
    /// Evaluates every active pay line and the scatters, adds each payout to the pending win,
    /// saves, then chooses what happens next: game over, win display, bonus continuation, or the
    /// next auto spin.
    /// </summary>
    private void CheckPayLines()
    {
        // Every payout in a bonus spin is doubled.
        int WinRate = IsBonusGameActive() ? 2 : 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();
        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            List<int> IndexList = new List<int>();
            List<CSymbolCindereela> SymbolsList = new List<CSymbolCindereela>();
            List<int> WildIndexList = new List<int>();
            List<CSymbolCindereela> WildSymbolsList = new List<CSymbolCindereela>();

            Vector2[] Cells = PayLinesConfig.GetLineCells(i);
            // Lines are read from their first cell, or from their last when checking right to
            // left.
            int StartIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? Cells.Length - 1 : 0;
            CSymbolCindereela CheckSymbol = m_Symbols[(int)Cells[StartIndex].x, (int)Cells[StartIndex].y];
            ESymbolTypeCindereela CheckSymbolType = CheckSymbol.GetSymbolType();
            // A leading wild fixes no symbol type, so the first non-wild cell later sets the type
            // the line must match.
            ESymbolTypeCindereela LastFilledSymbolType = CheckSymbolType == ESymbolTypeCindereela.ST_WILD ? ESymbolTypeCindereela.ST_INVALID : CheckSymbolType;

            IndexList.Add(StartIndex);
            SymbolsList.Add(CheckSymbol);
            if (CheckSymbolType == ESymbolTypeCindereela.ST_WILD)
            {
                WildIndexList.Add(StartIndex);
                WildSymbolsList.Add(CheckSymbol);
            }

            for (int j = 1; j < Cells.Length; j++)
            {
                int CellsIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? StartIndex - j : j;
                CSymbolCindereela Symbol = m_Symbols[(int)Cells[CellsIndex].x, (int)Cells[CellsIndex].y];
                ESymbolTypeCindereela SymbolType = Symbol.GetSymbolType();

                // The run ends at a scatter, after a line that began with a scatter, or at a
                // non-wild that differs from the fixed type. For example W A W A B stops at B and
                // pays four A.
                if (SymbolType == ESymbolTypeCindereela.ST_SCATTER ||
                    LastFilledSymbolType == ESymbolTypeCindereela.ST_SCATTER ||
                    LastFilledSymbolType != ESymbolTypeCindereela.ST_INVALID &&
                    LastFilledSymbolType != SymbolType &&
                    SymbolType != ESymbolTypeCindereela.ST_WILD)
                {
                    break;
                }
                // CheckSymbol follows the last non-wild, so its minimum size and cost decide the
                // base payout.
                if (SymbolType != ESymbolTypeCindereela.ST_WILD)
                {
                    LastFilledSymbolType = SymbolType;
                    CheckSymbol = Symbol;
                }

                IndexList.Add(CellsIndex);
                SymbolsList.Add(Symbol);
                // A wild is recorded only while every cell before it was a wild, and any other
                // cell empties the list. The wild run that survives is therefore an all-wild run.
                // For example, W W W A keeps no wilds and pays as four A.
                if (WildIndexList.Count == j && SymbolType == ESymbolTypeCindereela.ST_WILD)
                {
                    WildIndexList.Add(CellsIndex);
                    WildSymbolsList.Add(Symbol);
                }
                else
                {
                    WildIndexList.Clear();
                    WildSymbolsList.Clear();
                }
                CheckSymbolType = SymbolType;
            }

            int IndexListCount = IndexList.Count;
            int MinSymbolCount = CheckSymbol.GetMinSize();
            int WildIndexListCount = WildIndexList.Count;
            int ReelsCount = GetReelsCount();

            // When the line begins with wilds that survived, the wild's own minimum size replaces
            // the reel count as the wild threshold.
            if (WildIndexListCount > 0)
            {
                ReelsCount = WildSymbolsList[0].GetMinSize();
            }
            if (IndexListCount >= MinSymbolCount || WildIndexListCount >= ReelsCount)
            {
                int BasePayLineWinRate = 1;
                // Payout is the symbol's cost for the run length times the bet times the bonus
                // factor, for example 10 * 2 * 2 = 40 in a bonus spin.
                int BaseSum = CheckSymbol.GetCost(IndexListCount) * GetBet() * BasePayLineWinRate * WinRate;
                int WildSum = 0;
                if (WildIndexListCount > 0)
                {
                    WildSum = WildSymbolsList[0].GetCost(WildIndexListCount) * GetBet() * WinRate;
                }
                // The higher of the full-run payout and the all-wild payout is paid; a tie goes to
                // the wild payout.
                if (BaseSum > WildSum)
                {
                    float EffectTime = WonEffectTime;
                    EWonType WonType = EWonType.WT_BASE;
                    // Win clips are picked by symbol type cast to int, so each clip list needs an
                    // entry per type.
                    AudioClip WonClip = IconsWonShort[(int)LastFilledSymbolType];
                    if (IndexListCount > ShortWonEffectIconCount && IndexListCount < ExtraWonEffectIconCount)
                    {
                        EffectTime = WonEffectTime;
                        WonType = EWonType.WT_BASE;
                        WonClip = IconsWonMiddle[(int)LastFilledSymbolType];
                    }
                    else if (IndexListCount >= ExtraWonEffectIconCount)
                    {
                        EffectTime = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        WonClip = IconsWonLong[(int)LastFilledSymbolType];
                    }
                    // Only the first win of an evaluation greys the grid, because
                    // SetGreyscaleIconMode returns once m_WonLines holds an entry.
                    SetGreyscaleIconMode();
                    foreach (CSymbolCindereela Symbol in SymbolsList)
                    {
                        Symbol.ShowWonEffect(WonType);
                    }
                    m_WonLines.Add(new CWonLineCindereela(BaseSum, m_PayLines[i], IndexList, SymbolsList, EffectTime, WonType, m_Audio, WonClip));
                    m_WinSum += BaseSum;
                }
                else
                {
                    SetGreyscaleIconMode();
                    // A wild payout always uses entry 11 of the clip lists, tiered by the wild run
                    // length.
                    AudioClip WonClip = IconsWonShort[11];
                    if (WildIndexListCount > ShortWonEffectIconCount && WildIndexListCount < ExtraWonEffectIconCount)
                    {
                        WonClip = IconsWonMiddle[11];
                    }
                    else if (WildIndexListCount >= ExtraWonEffectIconCount)
                    {
                        WonClip = IconsWonLong[11];
                    }

                    foreach (CSymbolCindereela Symbol in SymbolsList)
                    {
                        Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLineCindereela(WildSum, m_PayLines[i], WildIndexList, WildSymbolsList, WonEffectTime, EWonType.WT_BASE, m_Audio, WonClip));
                    m_WinSum +=  WildSum;
                }
            }
        }

        //processing scatter
        List<Vector2> ScatterCells = new List<Vector2>();
        List<int> ScatterIndexList = new List<int>();
        List<CSymbolCindereela> ScatterSymbols = new List<CSymbolCindereela>();
        int ScatterCount = 0;

        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolCindereela Symbol = m_Symbols[i, j];
                if (Symbol.GetSymbolType() == ESymbolTypeCindereela.ST_SCATTER)
                {
                    ScatterCells.Add(new Vector2(i, j));
                    ScatterSymbols.Add(Symbol);
                    ScatterIndexList.Add(ScatterCount++);
                }
            }
        }

        if (ScatterSymbols.Count > 0 && ScatterSymbols[0].GetMinSize() <= ScatterCount)
        {
            SetGreyscaleIconMode();
            CPayLine PayLine = CreateScatterLine(ScatterCells);
            int Sum = ScatterSymbols[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount * WinRate;

            AudioClip WonClip = ScatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;
            // Three or more scatters add a scatter-type entry and block take and risk, because
            // ending the win cycle on that entry starts the bonus; fewer scatters pay like a
            // normal line.
            if(ScatterCount>=3)
            {
                m_WonLines.Add(new CWonLineCindereela(Sum, PayLine, ScatterIndexList, ScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, WonClip));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineCindereela(Sum, PayLine, ScatterIndexList, ScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, WonClip));
                
                foreach (CSymbolCindereela Symbol in ScatterSymbols)
                {
                    Symbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }
            // The scatter entry is always added last, so it is the last entry when HideWonEffect
            // checks whether a pass ended on a scatter.
            m_WinSum += Sum;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);

        SavePlayerStates();

        // A false result means GameOver has already run, so nothing further is set up.
        if (m_IsTournamentActive==false && CheckCredits() == false)
        {
            return;
        }

        if (IsBonusGameActive())
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no win and a finished tournament, GameOver has already run inside
        // CheckTournamentsGame.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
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
            // The first pass shows each line for its own time before the shorter repeat passes.
            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();
        }
        else if (IsBonusGameActive())
        {
            // A losing bonus spin goes straight on to the next spin, or closes the round when no
            // spins are left.
            float DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DeltaTime, () =>
            {
                OnBonusEffectFinished();
            }));
        }
        else if (m_IsAutoSpin)
        {
            // A losing auto spin still goes through TakeWin so the credit and tournament checks
            // run before the next spin.
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, () =>
            {
                StartSpin();
            }));
        }
    }

    /// <summary>
    /// Greys every landed symbol once per evaluation, only in greyscale mode and only before the
    /// first won line is recorded.
    /// </summary>
    private void SetGreyscaleIconMode()//mode slot icons
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale ||
            m_WonLines.Count != 0)
        {
            return;
        }

        CSymbolCindereela[,] PtrSymbols = m_Symbols;

        int Reels = PtrSymbols.GetLength(0);
        int Symbols = PtrSymbols.GetLength(1);
        for (int i = 0; i < Reels; i++)
        {
            for (int j = 0; j < Symbols; j++)
            {
                CSymbolCindereela Symbol = PtrSymbols[i, j];
                if (Symbol != null)
                {
                    Symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts a display pass from the first won line and pauses bonus background music while wins
    /// are shown.
    /// </summary>
    private void ShowAllWonEffects()//show base effects
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0;
        m_WonLinesIndex = 0;
        if (IsBonusGameActive())
        {
            m_BonusBackAudio.Pause();
        }
        ShowWonEffect();
    }

    /// <summary>
    /// Stops sounds, resets every pay line and symbol to its base look and hides all won line
    /// effects.
    /// </summary>
    private void HideAllWonEffects()//show base spin
    {
        if (m_Audio.isPlaying)
            m_Audio.Stop();

        foreach (CPayLine PayLine in m_PayLines)
        {
            PayLine.HideOutLines();
            PayLine.SetLabelBaseColor();
        }

        CSymbolCindereela[,] PtrSymbols = m_Symbols;
        int Reels = PtrSymbols.GetLength(0);
        int Symbols = PtrSymbols.GetLength(1);
        for (int i = 0; i < Reels; i++)
        {
            for (int j = 0; j < Symbols; j++)
            {
                CSymbolCindereela Symbol = PtrSymbols[i, j];
                if (Symbol != null)
                {
                    Symbol.SetBaseColor();
                    Symbol.HideWonEffect();
                }
            }
        }

        // This can run from a resumed bonus spin in Init before m_WonLines exists.
        if (m_WonLines == null)
            return;

        foreach (CWonLineCindereela _CWonLine in m_WonLines)
        {
            _CWonLine.HideWonEffect(false);
        }
    }

    /// <summary>
    /// Shows the current won line. A scatter line first clears every symbol's own effect so only
    /// the scatter highlight remains.
    /// </summary>
    private void ShowWonEffect()//show every base effects
    {
        SetDarkColor();
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? m_WonLines[m_WonLinesIndex].GetShowTime() : WonEffectShowSecondTime;
        if (m_WonLines[m_WonLinesIndex].IsScatter())
        {
            CSymbolCindereela[,] PtrSymbols = m_Symbols;

            int Reels = PtrSymbols.GetLength(0);
            int Symbols = PtrSymbols.GetLength(1);
            for (int i = 0; i < Reels; i++)
            {
                for (int j = 0; j < Symbols; j++)
                {
                    PtrSymbols[i, j].HideWonEffect();
                }
            }
        }
        m_WonLines[m_WonLinesIndex].ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Ends the current line's display and shows the next one. After the last line, the pass closes
    /// and the next step follows from how it ended: a scatter trigger opens the bonus, a bonus spin
    /// continues, auto takes the win, and otherwise the wins repeat with the take prompt.
    /// </summary>
    private void HideWonEffect()//show base spin-second effect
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
            // Kept so the take or risk prompt starts only after the first full pass, not on every
            // repeat.
            bool RevertIsWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (CPayLine PayLine in m_PayLines)
            {
                PayLine.HideOutLines();
                PayLine.SetLabelBaseColor();
            }
            if (IsBonusGameActive())
            {
                m_BonusBackAudio.Play();
            }

            if (IsScatter)
            {
                SetDarkColor();
                if (!IsBonusGameActive())
                {
                    // Entering from the base game sets the spins, and a retrigger inside the bonus
                    // adds to them, for example 3 left becomes 13.
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount += BonusSpinCount;
                }
                // The panel receives the old flag so it can tell a retrigger from a new bonus
                // round.
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
                if (m_IsTournamentActive && !m_IsBonusGameActive)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }
                m_IsBonusGameActive = true;

                SavePlayerStates();
            }
            else if (IsBonusGameActive())
            {
                float DeltaTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(DeltaTime, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin)
            {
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
                // Without auto the wins keep cycling, now at WonEffectShowSecondTime per line,
                // until the player takes or risks.
                ShowAllWonEffects();
                if (RevertIsWonEffectShowFirstTime)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            CSymbolCindereela[,] PtrSymbols = m_Symbols;
            int Reels = PtrSymbols.GetLength(0);
            int Symbols = PtrSymbols.GetLength(1);
            for (int i = 0; i < Reels; i++)
            {
                for (int j = 0; j < Symbols; j++)
                {
                    PtrSymbols[i, j].SetDarkColor();
                }
            }
        }

        foreach (CPayLine PayLine in m_PayLines)
        {
            PayLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the panel in its finished state, clears the spin count and offers take and risk for
    /// the collected bonus win.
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

    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns a zero delay, so callers move on right after their coroutine starts.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();
        return 0f;
    }

    /// <summary>
    /// Ends the bonus round when no spins are left, otherwise starts the next bonus spin.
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
    /// Enables take and risk and starts the repeating prompt animation and sound.
    /// </summary>
    private void PlayWaitingTakeWon()//play possible win sound
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Each cycle schedules four sprite changes at 0, 0.5, 1.0 and 1.5 seconds that alternate take
    /// lit and risk lit, plays the prompt sound, and schedules itself again after 2 seconds for as
    /// long as m_IsWaitingEnabled stays true.
    /// </summary>
    private void PlayWaitingEffect()//select default take&risk button skin sprite
    {
        if (m_IsWaitingEnabled)
        {
            float DeltaTime = 0;
            int EffectCount = 4;
            for (int i = 0; i < EffectCount; i++)
            {
                DeltaTime = PlayWaitingEffectTime / EffectCount * i;
                bool IsTakeEnabled = (i % 2 == 0);
                StartCoroutine(DelayAction(DeltaTime, () =>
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
    /// Sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite ignores calls
    /// once waiting is off. Only the repeat coroutine is stopped; sprite changes still queued are
    /// ignored through that same flag.
    /// </summary>
    private void StopWaitingEfect()
    {
        //just set take&risk default skins
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    /// <summary>
    /// Sprite changes apply only while the waiting prompt is active.
    /// </summary>
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (m_IsWaitingEnabled)
        {
            TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    /// <summary>
    /// Base play writes bonus state to ObscuredPrefs and lines, bet, win and credits through
    /// UserManager; tournament play hands its own state to the tournament game instead.
    /// </summary>
    public override void SavePlayerStates()
    {
        if (m_IsTournamentActive==false)
        {
            ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
            ObscuredPrefs.SetInt("BonusIconType", (int)m_BonusIconType);
            ObscuredPrefs.SetInt("BonusSpinCount", (m_BonusSpinCount));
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
    /// Reads the tournament flag first, then fills every value from saved keys with defaults when
    /// missing. The line count always comes from UserManager's maximum, not from a saved value; a
    /// tournament starts from default credits with bet index 0 and its stored fixed bet.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (m_IsTournamentActive==false)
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
            CCurrentTournamentData Data = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = Data.m_Bet;

            m_WinSum = Data.m_WinSum;
            m_IsBonusGameActive = Data.m_IsBonusGameActive;
            m_BonusIconType = Data.m_BonusIconType;
            m_BonusSpinCount = Data.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(Data.m_ID, Data.m_Score, Data.m_SpinCount, Data.m_TimeLeft);
        }
    }

    /// <summary>
    /// A video ad is offered once after a completed bonus round, when its win is taken or the risk
    /// game closes.
    /// </summary>
    private void TryShowVideoAds()
    {
        if(m_WasBonusGamePlaing)
        {
            m_WasBonusGamePlaing = false;
            if(m_AdsSystem!=null)
            {
                m_AdsSystem.ShowVideo();
            }
        }
    }

    /// <summary>
    /// Each accepted press restarts the wait, so call this once per click; presses within
    /// ButtonDisabledTime of the last accepted one are rejected.
    /// </summary>
    private bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout >= ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout = 0;
            return true;
        }
        return false;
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
        if(m_IsTournamentActive)
        {
            m_TournamentGame.AddScore(_Score);
        }
    }

    /// <summary>
    /// Ends the game when a tournament can go on no further, unless a bonus round is still running;
    /// returns false in that case.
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
    /// Acts on tournament expiry only when idle: the won line index is at or past the end of the
    /// list, no symbols are spinning and no bonus is running.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if(m_WonLinesIndex>=m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
