/*
 * Runs a slot machine scene. It loads saved or tournament state, spins whichever reel set is
 * active, and collects each symbol as its reel settles. It then scores pay lines, all-wild lines,
 * scatters and the bonus-symbol expansion, and plays the wins one line at a time, timed by Update.
 * A spin goes StartSpin, then the reel callbacks OnSymbolFinished and OnSymbolStopped, then
 * CheckPayLines, then the ShowAllWonEffects/HideWonEffect loop. That loop waits for Take or Risk,
 * enters or continues the bonus game, or starts the next auto spin. Credits, bet index, line
 * count, pending win and bonus state sit in obscured fields, and SavePlayerStates writes them out
 * after most changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start takes m_Audio from GetComponent&lt;AudioSource&gt;(), so this attribute makes sure that
/// component exists on the same object.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachinePharaohsRing : CSlotMachineBase
{
    //Cell size of a single symbol
    public static Vector2 CellSize = new Vector2(1.42f, 1.28f);

    //Labels count on a single symbol
    public static int LabelOnSymbol = 5;

   [Header("Reels start settings")]
   
    //Start amount of credits
    public int   DefaultCredits = 1000;

    //Time of ignoring oclick on buttons
    private float ButtonDisabledTime = 0.3f;
    
    [Header("Spin")]
    //Single reel speed
    public float SpinSpeed = 0.5f;

    //Time of reel moving
    public float SpinTime = 2.0f;

    //Scatter spin speed
    public float ScatterSpinSpeed = 0.7f;
    
    //Scatter spin time
    public float ScatterSpinTime = 1.5f;
    
    //Rand reel start position range
    public int   RandMin = -5;
    /// <summary>
    /// Random.Range(int, int) excludes its upper bound, so these defaults give offsets from -5 to
    /// 4. Start overwrites both values from UserManager before InitReels or StartSpin uses them.
    /// </summary>
    public int   RandMax = +5;
    /// <summary>
    /// This is a percentage checked once per reel in StartSpin during the bonus game. A draw of 0
    /// to 99 at or above it makes the reel use a scatter-free offset. With 2, that happens in 98 of
    /// 100 draws.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    
    //Time case for each reel to start move
    public float ReelDelayTime = 0.4f;

    //Show stop spin button timeot after start. Need time to move reels after hide buttons
    public float ShowStopSpinButtonTimeOut = 1.6f;

    [Header("Won effect")]
    //Used for check triple spining icon effect
    private int   ExtraWonEffectIconCount = 5;

    //Effect show time
    private	float WonEffectShowSecondTime = 1.0f;
    /// <summary>
    /// The first pass of the win loop shows each line for its own time: 2 s for a base or all-wild
    /// line, 4 s for an extra line and 6 s for the scatter line. Every later pass uses
    /// WonEffectShowSecondTime instead.
    /// </summary>
    private float WonEffectTime = 2.0f;
    private float ExtraWonEffectTime = 4.0f;
    private float ScatterEffectTime = 6.0f;

    //effect show first or second time flag
    private bool m_IsWonEffectShowFirstTime = true;

    [Header("Bonus")]
    //Extra bet button activation flag
    [HideInInspector]
    public bool IsExtraBetActive = true;
    //Bonus spins count
    public int   BonusSpinCount = 10;
    
    //Time of showing bonus icon set
    public float BonusSetingIconTimeout = 0.25f;

    //Time of showing bonus effect
    public float BonusPlayEffectTimeout = 0.3f;

    //Timeout beween bonus wen effects
    public float AutoSpinTimeout = 0.5f;

    //Timeout beween exiting scene by back button
    public float ExitTimeout = 1.0f;

    //Bet settings
    [Header("Settings")]
    public ECheckPayLinesType CheckType;
    /// <summary>
    /// LoadPlayerStates uses this as an index into BetLineConfig when no "BetIndex" key is saved.
    /// It must be within that array.
    /// </summary>
    public int DefaultBetIndex;
    
    [Header("Reels")]
    public CReelPharaohsRing[] BaseReel = null;
    public CReelPharaohsRing[] BonusReel = null;
    /// <summary>
    /// m_Reels points at either m_Reels_Base or m_Reels_Bonus. StartSpin, StopSpin and
    /// OnSymbolFinished act only on the array that SetCurrentReel last chose.
    /// </summary>
    private CReelPharaohsRing[] m_Reels = null;
    private CReelPharaohsRing[] m_Reels_Base = null;
    private CReelPharaohsRing[] m_Reels_Bonus = null;

    [Header("Pay lines")]
    public CPayLine PayLineBase;
    public CPayLineConfig PayLinesConfig;
    /// <summary>
    /// InitPayLines fills this with one line per config entry. The first m_ActivePayLinesCount
    /// entries are the lines being played and shown.
    /// </summary>
    private CPayLine[] m_PayLines;

    [Header("UI")]
    public CMenuInfo m_MenuInfo;
    public Image BaseUIPanelImage;
    public Text  LinesText;	
    public Text  CreditsText;
    public Text  BetText;
    public Text  BetLineText;
    public Text  WinText;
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

    //Bet line config
    public int[] BetLineConfig = { 10, 25, 50, 100 };
    //Bonus game panel
    public CBonusGamePharaohsRing m_BonusGame;
    //Risk game panel
    public CRiskGamePharaohsRing m_RiskGame;
    
    [Header("Auidio")]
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
    public AudioClip ExtraBetActivation;
    public AudioClip ExtraBetDeactivation;

    //Background group
    public GameObject BonusBackgroundGroup;

    //ADs object
    public CAdsSystem m_AdsSystem;

    //Main panel
    public Image BottonPanel;
    public Sprite BottonPanelDefault;
    public Sprite BottonPanelExtraBet;

    /// <summary>
    /// OnSymbolStopped subtracts this from the ReelStop clip length to get the wait before
    /// CheckPayLines runs.
    /// </summary>
    public float MinusDelayAfterSpin;

    [Header("Debug")]
    public GameObject DebugPanel;
	
	//Game variables ---------------------------------------
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_Credits = 0;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_BetLineIndex = 0;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_ActivePayLinesCount = 0;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_WinSum = 0;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Stored as an int so it can be obscured. GetBonusIconType casts it back to
    /// ESymbolTypePharaohsRing, and SetBonusIconType writes it.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_BonusIconType = -1;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_BonusSpinCount = 0;
    
    /// <summary>
    /// Length of one blink cycle of the Take/Risk sprites. PlayWaitingEffect splits it into four
    /// steps and then schedules itself again.
    /// </summary>
    private float PlayWaitingEffectTime = 2.0f;
    
    //Cheat veriables
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;


    //Visual elements
    private CSymbolPharaohsRing[,] m_Symbols;
    /// <summary>
    /// The sum of the values returned by each reel's StartSpin. OnSymbolStopped counts it down.
    /// Zero or less means no reel is moving, which UpdateBetLineControls and
    /// OnTournamentTimeFinushed rely on.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per reel, the number of visible symbols placed this spin. StartSpin sets every entry to
    /// zero, and reaching SymbolsCount marks that reel as complete in OnSymbolFinished.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters for the label stacking in GetLeftLabelPositionYOffset and
    /// GetRightLabelPositionYOffset. Each call increases one counter, and InitPayLines sets them to
    /// zero.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    /// <summary>
    /// The wins found by the last CheckPayLines, in display order. m_WonLinesIndex points at the
    /// one currently shown, and the scatter win, when present, is always added last.
    /// </summary>
    private List<CWonLinePharaohsRing> m_WonLines;
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Update raises this until it reaches ButtonDisabledTime. IsButtonClickEnabled resets it to
    /// zero, so a click within 0.3 s of an accepted click is ignored.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    /// <summary>
    /// m_WonEffectTime counts up in Update. When it passes m_EffectTimeout, which ShowWonEffect
    /// sets from the current line, HideWonEffect runs.
    /// </summary>
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    /// <summary>
    /// Set when a bonus game ends and cleared by every paid spin in StartSpin. TryShowVideoAds
    /// reads it, so a video is shown at most once per finished bonus game.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    private int m_ScatterCount;
    /// <summary>
    /// Allows the scatter extension in OnSymbolFinished once per spin. StartSpin sets it, and both
    /// StopSpin and the extension itself clear it.
    /// </summary>
    private bool m_CanContinueSpin;
    private bool m_IsWaitingEnabled;
    /// <summary>
    /// Holds only the coroutine that restarts the blink cycle. StopWaitingEfect stops it, and the
    /// flag on m_IsWaitingEnabled blocks the sprite steps already scheduled.
    /// </summary>
    private Coroutine m_WaitingEffect;
    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    //Tournament veriables
    public ObscuredBool m_IsTournamentActive = false;
    public CTournamentGame m_TournamentGame;
    /// <summary>
    /// In a tournament, GetBetByIndex returns this for every index. LoadPlayerStates sets it from
    /// the current tournament data.
    /// </summary>
    private int m_TournamentBet = 10;
    // Use this for initialization
    void Start()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Vsync is turned off and the frame rate is held at 10 while the scene is set up. Init
        // sets vsync back to 1 and the rate to 40 when it finishes.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        // GameObject.Find returns null when no active object has the name, so all four cameras
        // must exist in the scene under these names before GetComponent is called on them.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // These server-side values replace the inspector settings before InitReels places the
        // reels with them.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key must be set before LoadPlayerStates reads ObscuredPrefs, and before any later
        // save writes to it.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();
        Init();
    }

    //------------------------------------
    private void Init()
    {
        // Pay lines come first because UpdateBetLineControls and SetBaseGameControlsVisible index
        // m_PayLines. InitReels picks the reel set from the m_IsBonusGameActive value that
        // LoadPlayerStates restored.
        InitPayLines();
        InitReels();
        InitSymbols();
        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // In a tournament the credit, bet and line controls are hidden, together with every pay
        // line.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes a saved bonus game. With spins left, the bonus panel is restored and a spin
        // starts at once. With none left, the flag is cleared and the base reels are shown again,
        // because InitReels had already chosen the bonus set.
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

        // If Tournmanet exists
        if (m_IsTournamentActive)
        {
            m_TournamentGame.StartGame();
        }

        // A win left pending in the saved state is moved into credits on load, outside a bonus
        // game. For example, 1000 credits and a win of 150 become 1150 credits and a win of 0.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();
        // UpdateBetLineControls, called next, rewrites both bet texts and applies the extra-bet
        // doubling.
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = GetBet().ToString();
        UpdateBetLineControls();
        // CheckCredits is skipped during a bonus game because bonus spins cost nothing, and it
        // could otherwise lower the bet or line count, or end the game.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // CheckPayLines and HideWonEffect use this list. A bonus spin started above reaches
        // CheckPayLines only through reel callbacks and a coroutine delay, which come after Init
        // returns.
        m_WonLines = new List<CWonLinePharaohsRing>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        // Restores the frame settings that Start lowered for setup.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }
    //------------------------------------
    void Update()
    {
        // The debounce timer stops growing once it passes the threshold. IsButtonClickEnabled is
        // what restarts it.
        if( m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }
        //Show stop spinning button if it is needed
        if (m_CanShowStopSpinButton)
        {
            // The stop button appears ShowStopSpinButtonTimeOut seconds after a manual spin
            // starts, once per spin, because the flag is cleared when it is shown.
            m_ShowStopSpinButtonTime += Time.deltaTime;
            if(m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0.0f;
                m_CanShowStopSpinButton = false;
            }
        }
        //Show and hide won effect logic
        if (m_IsWonEffectEnabled)
        {
            // Each won line stays on screen for m_EffectTimeout seconds. HideWonEffect then moves
            // to the next line or ends the pass.
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout)
            {
                HideWonEffect();
            }
        }
    }

    //--------------------------------------
    public void StartSpin()
    {
        // Resets the per-spin state and clears any win display left over from the previous spin.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // A spin is paid for in one of three ways. A bonus spin uses up one of the remaining
        // spins, a tournament spin is counted by the tournament game, and a normal spin costs bet
        // × lines, doubled with the extra bet. For example, bet 25 on 20 lines with the extra bet
        // on costs 1000.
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
            m_Credits -= GetBet() * m_ActivePayLinesCount * ((!IsExtraBetActive) ? 1 : 2);
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;
        // The stop and auto buttons are offered only for manual spins outside the bonus game.
        // Update shows the stop button later.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0.0f;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int ReelCount = m_Reels.Length;
        for (int ReelIndex = 0; ReelIndex < ReelCount; ++ReelIndex)
        {
            //Reverse spin for revers pay lines
            int CurrentReelIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? ReelCount - 1 - ReelIndex : ReelIndex;
            int Offset = Random.Range(RandMin, RandMax);
            // During the bonus game this draw is made for each reel. Only draws below
            // ChanceGetScatterInBonusGame keep the raw offset. All others ask the reel for an
            // offset without a scatter.
            if(m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
               Offset = m_Reels[CurrentReelIndex].GetSpinOffsetWithoutScatter(Offset);
            }
            
            // The value each reel returns is added to the total. OnSymbolStopped counts it back
            // down, and the spin ends when it reaches zero.
            m_SpinedSymbolsCount += m_Reels[CurrentReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * ReelIndex, Offset);
            // Indexed by loop position, but the loop covers every reel, so every entry is zeroed
            // whatever the order.
            m_SpinedReels[ReelIndex] = 0;
        }

        UpdateBetLineControls();
        // Saved after the stake is taken, so stored credits already show the paid spin.
        SavePlayerStates();
        if(!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    //--------------------------------------
    public void StopSpin()
    {
        // Stopping early clears m_CanContinueSpin, so reels that settle afterwards cannot start
        // the scatter extension.
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false); 
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;
        foreach (CReelPharaohsRing Reel in m_Reels)
        {
            Reel.StopSpin();
        }
    }

    //--------------------------------------
    public float GetSpinSpeed()
    {
        return SpinSpeed;
    }
    
    //--------------------------------------
    public Vector2 GetCellSize()
    {
        return CellSize;
    }

    //--------------------------------------
    public int GetReelsCount()
    {
        return ReelsCount;
    }

    //--------------------------------------
    public int GetWinSum()
    {
        return m_WinSum;
    }

    //--------------------------------------
    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    //--------------------------------------
    public int GetBetByIndex(int BetIndex)
    {
        // The index must lie within BetLineConfig outside a tournament. In a tournament the index
        // is ignored.
        return (!m_IsTournamentActive) ? BetLineConfig[BetIndex] : m_TournamentBet;
    }

    //--------------------------------------
    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    //--------------------------------------
    public void SetBonusIconType(ESymbolTypePharaohsRing _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    //--------------------------------------
    public ESymbolTypePharaohsRing GetBonusIconType()
    {
        // The obscured value is read as an int first, then cast to the enum. -1 is not checked
        // here.
        return (ESymbolTypePharaohsRing)(int)m_BonusIconType;
    }
    
    //--------------------------------------
    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }
   
    #region Init

    //------------------------------------
    private void InitReels()
    {
        // Both reel sets are built and placed at random offsets within [RandMin, RandMax).
        // SetCurrentReel then shows one set and hides the other.
        m_Reels_Base = new CReelPharaohsRing[ReelsCount];
        m_Reels_Bonus = new CReelPharaohsRing[ReelsCount];
        m_SpinedReels = new int[ReelsCount];
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
        {
            CReelPharaohsRing Reel = BaseReel[ReelIndex];
            Reel.Init(this, ReelIndex);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[ReelIndex] = Reel;
        }

        for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
        {
            CReelPharaohsRing Reel = BonusReel[ReelIndex];
            Reel.Init(this, ReelIndex);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[ReelIndex] = Reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    //------------------------------------
    public void SetCurrentReel(bool IsBonusGameActive)
    {
        // Shows and hides symbol objects rather than reel objects, and points m_Reels at the
        // chosen set for all later spin calls.
        if(!IsBonusGameActive)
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
    //------------------------------------
    private void SetVisibleStatusReel(CReelPharaohsRing[] ReelList, bool IsVisible)
    {
        foreach (CReelPharaohsRing Reel in ReelList)
        {
            foreach(CSymbolPharaohsRing Icon in Reel.m_Symbols)
            {
                Icon.gameObject.SetActive(IsVisible);
            }
        }
    }

    //------------------------------------
    private void InitPayLines()
    {
        //Init left and right labels position yoffsets for joining. Left and right label need different offset
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        // Starts every row's label counter at zero before any pay line is built, because building
        // a line can call GetLeftLabelPositionYOffset and GetRightLabelPositionYOffset.
        m_RightLabelPositionYOffsets = new int[SymbolsCount];
        for(int PosIndex = 0; PosIndex < SymbolsCount; ++PosIndex)
        {
            m_LeftLabelPositionYOffsets[PosIndex] = 0;
            m_RightLabelPositionYOffsets[PosIndex] = 0;
        }

        int PayLinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[PayLinesCount];
        for (int LineIndex = 0; LineIndex < PayLinesCount; ++LineIndex)
        {
            // Each configured line gets its own copy of PayLineBase, with the config's colour and
            // cells. The sixth argument is false here, and true for the scatter line.
            CPayLine PayLine = Object.Instantiate<CPayLine>(PayLineBase);
            PayLine.Init(this, LineIndex, PayLinesCount, PayLinesConfig.GetLineColor(LineIndex), PayLinesConfig.GetLineCells(LineIndex), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true); 
            PayLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[LineIndex] = PayLine;
        }
    }
    //------------------------------------
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        // A new line object is made for each scatter win from the cells passed in, with the
        // scatter colour, zero index and count, and the sixth argument set to true.
        CPayLine PayLine = Object.Instantiate<CPayLine>(PayLineBase);
        PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        PayLine.GetComponent<Transform>().SetParent(transform);
        return PayLine;
    }

    //------------------------------------
    private void InitSymbols()
    {
        // The grid is sized [reels, visible rows]. Its cells stay null until reels report symbols
        // through OnSymbolFinished.
        m_Symbols = new CSymbolPharaohsRing[ReelsCount, SymbolsCount];
    }
    #endregion

    #region Reel events

    //------------------------------------
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolPharaohsRing _Symbol)
    {
        // Symbol indices outside the visible rows are ignored, so only the visible window is
        // recorded and counted.
        if((_SymbolIndex >= 0) && (_SymbolIndex < SymbolsCount))
        {
            m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
            m_SpinedReels[_ReelIndex]++;
            // ST_WILD is the symbol counted as a scatter here, and CheckPayLines collects it the
            // same way in its scatter scan.
            if (_Symbol.GetSymbolType() == ESymbolTypePharaohsRing.ST_WILD)
            {
                ++m_ScatterCount;
            }

            int ReelCount = m_Reels.Length;
            //if all reel symbols moved on their place
            if (m_SpinedReels[_ReelIndex] == SymbolsCount)
            {
                bool HasScatterOnReel = false;
                for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
                {
                    if(m_Symbols[_ReelIndex, SymbolIndex].GetSymbolType() == ESymbolTypePharaohsRing.ST_WILD)
                    {
                        HasScatterOnReel = true;
                        break;
                    }
                }

                // The number of reels still to stop after this one, in stop order. With 5 reels
                // left to right, reel 1 finishing leaves 3. Right to left, reel 1 leaves 1.
                int ReelsLeft = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? _ReelIndex : ReelCount - _ReelIndex - 1;
                // The scatter clip plays only if this reel shows a scatter and the count so far
                // plus the reels left could still reach 3. The clip is picked by count. For
                // example, 2 scatters with 3 reels left plays Scatters[1].
                AudioClip ReelAudio = (!HasScatterOnReel || m_ScatterCount + ReelsLeft < 3) ? ReelStop : Scatters[m_ScatterCount - 1];
                m_Audio.PlayOneShot(ReelAudio);

                // Once two scatters have landed, the remaining reels are extended once per spin,
                // and the spin loop switches to the bonus clip after this reel's stop sound ends.
                if (m_CanContinueSpin == true && m_ScatterCount >= 2 && ReelsLeft > 0)
                {
                    StartCoroutine(DelayAction(ReelAudio.length, () => { m_Audio.Stop(); m_Audio.PlayOneShot(ReelSpinBonus);  }));

                    float DelayTime = ScatterSpinTime;
                    // The first remaining reel continues for ScatterSpinTime, and each following
                    // one for half that longer. With 1.5 s that is 1.5, 2.25 and 3.0 s.
                    for (int ReelIndex = 1; ReelIndex <= ReelsLeft; ++ReelIndex)
                    {
                        m_Reels[(CheckType == ECheckPayLinesType.CPT_RightToLeft) ? _ReelIndex - ReelIndex : _ReelIndex + ReelIndex].ContinueSpin(DelayTime, ScatterSpinSpeed);
                        DelayTime += ScatterSpinTime / 2.0f;
                    }

                    m_CanContinueSpin = false;
                }
            }
        }
    }
    
    //------------------------------------
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolPharaohsRing _Symbol)
    {
        // Each settled symbol counts down the total set in StartSpin. The block below runs when
        // the last one stops.
        m_SpinedSymbolsCount--;
        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();
            // Scoring waits for the stop clip, shortened by MinusDelayAfterSpin. For example, a
            // 0.5 s clip and 0.2 give a 0.3 s wait.
            StartCoroutine(DelayAction(ReelStop.length - MinusDelayAfterSpin, () => {
            CheckPayLines();
            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;
            }));
        }
    }
    #endregion

    #region Bonus game

    //------------------------------------
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        // Called when the bonus panel closes. When the game is finished, it marks the ad, clears
        // the bonus type and starts the Take/Risk blink. Otherwise it spins, first playing the
        // bonus expansion on the current grid when the first argument is true.
        bool WasBonusGamePlaing = _IsBonusGameActive;
        // Saved at once, so a restart during the bonus game resumes it through Init.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;
        if(_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypePharaohsRing.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if(WasBonusGamePlaing)
        {
            float TimeOut = CheckBonusGameIcon();
            // CheckBonusGameIcon returns how long its scheduled effects take, so the next spin
            // waits until they are done.
            StartCoroutine(DelayAction(TimeOut,() => { StartSpin(); }));
        }
        else
        {
            StartSpin();
        }
    }
    #endregion

    #region Risk game
    //------------------------------------
    public void OnRiskGameCardSelected()
    {
        // Both buttons stay locked while the risk game resolves a card. OnRiskGameFinished unlocks
        // them again.
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    //------------------------------------
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true;
        // A loss zeroes the pending win and saves, disables Take, and swaps the Risk button for
        // the close button.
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
            // A dead heat keeps the win unchanged. Any other non-losing result doubles it, so 150
            // becomes 300.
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

    //------------------------------------
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }
    #endregion

    #region Menu buttons

    //------------------------------------
    public override void ExitToLobby()
    {
        // The scene load is delayed by ExitTimeout so the close sound can play, and ads are shut
        // down before the load.
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () => { 

             if (m_AdsSystem != null)
        {
            m_AdsSystem.Shutdown();
        }

        SceneManager.LoadScene("Lobby"); }));
    }

    //------------------------------------
    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () => { 
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits"); }));
    }

    //------------------------------------
    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () => { 
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }
            SceneManager.LoadScene("TournamentsMenu"); }));
    }

    //------------------------------------
    public void IncActivePayLines()
    {
        
        // At the maximum line count with the extra bet off, the next increase turns the extra bet
        // on instead of adding a line.
        if (m_ActivePayLinesCount == UserManager.Instance.MaxLines && IsExtraBetActive == false)
        {
            m_Audio.PlayOneShot(ExtraBetActivation);
            IsExtraBetActive = true;
            SetStatusExtraBetActive();
            UpdateBetLineControls();
        }
        else
            SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }

    //------------------------------------
    public void DecActivePayLines()
    {
        // Mirrors IncActivePayLines. While the extra bet is on, the first decrease only turns it
        // off, and the line count drops on later presses.
        if (IsExtraBetActive == true)
        {
            m_Audio.PlayOneShot(ExtraBetDeactivation);
            IsExtraBetActive = false;
            SetStatusExtraBetActive();
            UpdateBetLineControls();
        }
        else
            SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }
    
    //------------------------------------
    public void IncBetLine()
    {
        // SetBetLineIndex checks the range, so a step past either end of BetLineConfig is ignored.
        SetBetLineIndex(m_BetLineIndex + 1);
    }

    //------------------------------------
    public void DecBetLine()
    {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    //------------------------------------
    public void OnCheatBonusButtonClick()
    {
        // Forces a one-spin bonus game. ShowPanel gets the flag from before it is set, as in
        // HideWonEffect's scatter branch, and the tournament interface is hidden only when a bonus
        // game is not already running.
        m_BonusSpinCount = 1;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
        if(m_IsTournamentActive && !m_IsBonusGameActive)
        {
            m_TournamentGame.SetUIVisible(false, true);
        }
        m_IsBonusGameActive = true;
    }

    //------------------------------------
    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    //------------------------------------
    public void OnInfoButtonClick()
    {
        if(IsButtonClickEnabled())
        {
            // The win loop is stopped before the info menu opens, and the pay table is refreshed
            // for the current bet and line count.
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();
            m_MenuInfo.ShowInfoMenu();
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(InfoClose);
        }
    }

    //------------------------------------
    public void OnAutoButtonClick()
    {
        if(IsButtonClickEnabled())
        {
            // This only sets the flag and swaps the buttons. When the current spin is scored,
            // CheckPayLines or HideWonEffect takes the win and starts the next spin after
            // AutoSpinTimeout.
            m_IsAutoSpin = true;
            AutoButton.gameObject.SetActive(false);
            StopAutoButton.gameObject.SetActive(true);
            SpinButton.interactable = false;
            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;
            m_ButtonsAudio.PlayOneShot(AutoStart);
        }
    }

    //------------------------------------
    public void OnStopAutoButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            m_IsAutoSpin = false;
            // If wins are still being shown, Take, Risk and Spin are offered, because
            // CheckPayLines did not show them during auto play. Otherwise the auto button comes
            // back.
            if(m_IsWonEffectEnabled)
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

    //------------------------------------
    public void OnTakeButtonClick()
    {
        if(IsButtonClickEnabled())
        {
            // An open risk panel is closed first, so the win that is taken is whatever the risk
            // game left in m_WinSum.
            if(m_IsRiskGameActive)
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

    //------------------------------------
    public void OnRiskButtonClick()
    {
        // Stops the blink and the win loop so the risk panel has the screen. The pending m_WinSum
        // is what the risk game doubles or loses.
        m_IsRiskGameActive = true;
        StopWaitingEfect();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        RiskButton.interactable = false;
        m_RiskGame.ShowPanel();
    }

    //------------------------------------
    public void OnCloseRiskButtonClick()
    {
        m_ButtonsAudio.PlayOneShot(InfoClose);

        // Hides the panel and resets Take and Risk to hidden but interactable, ready for the next
        // win.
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


    #region Game Play

    //------------------------------------
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        // Adding a zero win changes nothing. The credit and tournament checks below still run, so
        // a spin with no win can still end the game.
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

    //------------------------------------
    private bool CheckCredits()
    {
        //Tournament does not have credits
        if (m_IsTournamentActive)
            return true;

        // This first lowers the bet to the largest one affordable at the current line count, then
        // lowers the line count at that bet. Stakes count double while the extra bet is on.
        // Example with it off: 300 credits, 20 lines and bet 50, totals of 1000 and 500 are too
        // much, but bet 10 gives 200, so the index becomes 0 and 20 lines stay. If no count down
        // to one line fits, the extra bet goes off first, as DecActivePayLines does; without it
        // the game is over.
        bool CanPlay = false;
        // The pending win counts as spendable here, even though it is not yet in m_Credits.
        int CurrentCredits = m_Credits + m_WinSum;

        //Check bet line
        for (int BeetIndex = m_BetLineIndex; BeetIndex >= 0; --BeetIndex)
        {
            // Index 0 is accepted even when it is too dear, so the index always stays valid.
            // Whether the game can go on is decided by the line loop below.
            if (BeetIndex == 0 || GetBetByIndex(BeetIndex) * m_ActivePayLinesCount * ((!IsExtraBetActive) ? 1 : 2) <= CurrentCredits)
            {
                m_BetLineIndex = BeetIndex;
                break;
            }
        }

        //Check pay lines count
        for (int PayLinesCount = m_ActivePayLinesCount; PayLinesCount >= 1; --PayLinesCount)
        {
            if (GetBet() * PayLinesCount * ((!IsExtraBetActive) ? 1 : 2) <= CurrentCredits)
            {
                m_ActivePayLinesCount = PayLinesCount;
                CanPlay = true;
                break;
            }
        }

        if (!CanPlay && IsExtraBetActive)
        {
            IsExtraBetActive = false;
            SetStatusExtraBetActive();
            // The recursive call runs with the extra bet now off, so it can recurse at most once.
            return CheckCredits();
        }

        UpdateBetLineControls();

        if (!CanPlay)
        {
            GameOver();
        }
        return CanPlay;
    }

    //------------------------------------
    public void GameOver()
    {
        // Every control is disabled. A normal game shows the game-over menu, and a tournament
        // reports its final score instead.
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
        //Game state on tournament or credit game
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
    #endregion

    #region Controls update

    //------------------------------------
    private void SetActivePayLinesCount(int _Count)
    {
        // Accepts a count from 1 to the number of pay lines. The debounce window is used up only
        // when the count is in range.
        if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

            // The old active lines are hidden before the new set is shown. ShowLine is told
            // whether the info menu is visible.
            for (int LineIndex = 0; LineIndex < m_ActivePayLinesCount; ++LineIndex)
            {
                m_PayLines[LineIndex].HideLine();
            }

            m_ActivePayLinesCount = _Count;
            for (int LineIndex = 0; LineIndex < m_ActivePayLinesCount; ++LineIndex)
            {
                m_PayLines[LineIndex].ShowLine(m_MenuInfo.isActiveAndEnabled);
            }

            UpdateBetLineControls();
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(Lines);
            SavePlayerStates();
        }
    }

    //------------------------------------
    private void SetBetLineIndex(int _Index)
    {
        // Accepts only indices inside BetLineConfig. The win loop is stopped so the display
        // matches the new stake.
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

    //------------------------------------
    private void UpdateBetLineControls()
    {
        // The total stake shown is bet × lines, doubled with the extra bet. For example, bet 10 on
        // 20 lines with the extra bet gives 400.
        BetText.text = (GetBet() * m_ActivePayLinesCount * ((!IsExtraBetActive)?1:2)).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        // The plus buttons are enabled only if the next step is affordable from m_Credits alone,
        // without the pending win. For example, bet 10 on 19 lines with the extra bet on needs 10
        // × 20 × 2 = 400 credits to allow a 20th line.
        bool CanPlayByLinesCount = (m_ActivePayLinesCount < m_PayLines.Length) && (GetBet() * (m_ActivePayLinesCount + 1) * ((!IsExtraBetActive) ? 1 : 2) <= m_Credits);
        bool CanPlayByBetLine = (m_BetLineIndex < BetLineConfig.Length - 1) && (GetBetByIndex(m_BetLineIndex+1) * m_ActivePayLinesCount * ((!IsExtraBetActive) ? 1 : 2) <= m_Credits);
        // Bet and line controls are locked while anything is in progress: auto play, the bonus
        // game, the win loop, the risk game, moving reels or a pending win.
        bool CanChangeParams = (!m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0);

        // At the maximum line count with the extra bet off, plus stays enabled because
        // IncActivePayLines will turn the extra bet on. Affordability is not checked for that
        // step.
        if(m_ActivePayLinesCount == UserManager.Instance.MaxLines && IsExtraBetActive == false)
            CanPlayByLinesCount = true;
        
        IncLinesButton.interactable = CanChangeParams && CanPlayByLinesCount;
        IncBetLineButton.interactable = CanChangeParams && CanPlayByBetLine;
        DecLinesButton.interactable = CanChangeParams && (m_ActivePayLinesCount > 1);
        DecBetLineButton.interactable = CanChangeParams && (m_BetLineIndex > 0);

        // Lines beyond the active count are hidden each time the controls update.
        for (int LineIndex = m_ActivePayLinesCount; LineIndex < m_PayLines.Length; ++LineIndex)
        {
            m_PayLines[LineIndex].HideLine();
        }
    }

    //------------------------------------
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
            // With the base controls hidden, every pay line is hidden too, not only the inactive
            // ones.
            for (int LineIndex = 0; LineIndex < m_PayLines.Length; ++LineIndex)
            {
                m_PayLines[LineIndex].HideLine();
            }
        }
    }

    //------------------------------------
    private void TryUpdateMenuInfo()
    {
        // The pay table is updated only while the info menu is visible. OnInfoButtonClick
        // refreshes it when the menu opens.
        if(m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }
    #endregion

    #region Check Pay lines

    //------------------------------------
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Centres the grid on the origin. ReelsCount / 2 and SymbolsCount / 2 are integer
        // divisions. With 5 reels and 3 rows, cell (0, 0) maps to (-2.84, -1.28) and cell (2, 1)
        // maps to (0, 0).
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    //------------------------------------
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float DeltaY = CellSize.y / LabelOnSymbol;
        // Each call on a row takes the next counter value. Odd values become negative, so the
        // offsets go 0, -1, +1, -2, +2 times DeltaY. With 5 labels on a 1.28 cell, DeltaY is
        // 0.256.
        int PositionModifier = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        if (PositionModifier % 2 != 0)
        {
            PositionModifier = PositionModifier * -1 - 1;
        }
        return PositionModifier / 2 * DeltaY;
    }

    //------------------------------------
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        // Same stacking as the left side, with a separate counter, so left and right labels on the
        // same row do not affect each other.
        float DeltaY = CellSize.y / LabelOnSymbol;
        int PositionModifier = m_RightLabelPositionYOffsets[_SymbolIndex]++;
        if (PositionModifier % 2 != 0)
        {
            PositionModifier = PositionModifier * -1 - 1;
        }
        return PositionModifier / 2 * DeltaY;
    }

    //------------------------------------
    private void CheckPayLines()
    {
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();
        for (int LineIndex = 0; LineIndex < m_ActivePayLinesCount; ++LineIndex)
        {
            List<int> LineReelIndexes = new List<int>();
            List<CSymbolPharaohsRing> LineSymbols = new List<CSymbolPharaohsRing>();
            List<int> WildReelIndexes = new List<int>();
            List<CSymbolPharaohsRing> WildLineSymbols = new List<CSymbolPharaohsRing>();
            Vector2[] Cells = PayLinesConfig.GetLineCells(LineIndex);
            // The first cell in checking order, which is the last cell of the line when paying
            // right to left. LineReelIndexes stores positions within Cells, not reel numbers.
            int FirstReelIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? Cells.Length - 1 : 0;
            CSymbolPharaohsRing FirstSymbol = m_Symbols[(int)Cells[FirstReelIndex].x, (int)Cells[FirstReelIndex].y];
            ESymbolTypePharaohsRing CurrentConcreteIconType = FirstSymbol.GetSymbolType();
            // A leading wild does not fix the symbol to match. ST_INVALID stands for "any" until
            // the first non-wild is found.
            ESymbolTypePharaohsRing CheckIconType = (CurrentConcreteIconType == ESymbolTypePharaohsRing.ST_WILD) ? ESymbolTypePharaohsRing.ST_INVALID : CurrentConcreteIconType;
            LineReelIndexes.Add(FirstReelIndex);
            LineSymbols.Add(FirstSymbol);
            if (CurrentConcreteIconType == ESymbolTypePharaohsRing.ST_WILD)
            {
                WildReelIndexes.Add(FirstReelIndex);
                WildLineSymbols.Add(FirstSymbol);
            }

            //Check reel
            for (int CellIndex = 1; CellIndex < Cells.Length; ++CellIndex)
            {
                int ReelCellIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? FirstReelIndex - CellIndex : CellIndex;
                CSymbolPharaohsRing Symbol = m_Symbols[(int)Cells[ReelCellIndex].x, (int)Cells[ReelCellIndex].y];
                ESymbolTypePharaohsRing SymbolType = Symbol.GetSymbolType();
                // The run stops at the first symbol that is neither a wild nor the fixed type. The
                // first non-wild fixes the type and becomes FirstSymbol, whose cost table pays the
                // line. For W W A A B, A is fixed at the third cell, B breaks the run, and 4
                // symbols are paid as A.
                if ((CheckIconType != ESymbolTypePharaohsRing.ST_INVALID) && (CheckIconType != SymbolType) && (SymbolType != ESymbolTypePharaohsRing.ST_WILD))
                {
                    break;
                }
                else if (SymbolType != ESymbolTypePharaohsRing.ST_WILD)
                {
                    CheckIconType = SymbolType;
                    FirstSymbol = Symbol;
                }

                LineReelIndexes.Add(ReelCellIndex);
                LineSymbols.Add(Symbol);
                // The wild list grows only while every symbol from the line's start is a wild.
                // Any accepted non-wild empties it for good, so a wild payout never counts wilds
                // that sit before or after a non-wild.
                if (WildReelIndexes.Count == CellIndex && SymbolType == ESymbolTypePharaohsRing.ST_WILD)
                {
                    WildReelIndexes.Add(ReelCellIndex);
                    WildLineSymbols.Add(Symbol);
                }
                else
                {
                    WildReelIndexes.Clear();
                    WildLineSymbols.Clear();
                }
                CurrentConcreteIconType = SymbolType;
            }

            //Pay line check
            int ReelIndexCount = LineReelIndexes.Count;
            int NormalSymbolMinSize = FirstSymbol.GetMinSize();

            int WildReelIndexesCount = WildReelIndexes.Count;
            // With no all-wild run, the minimum is set to ReelsCount, so the wild test below
            // cannot pass with a count of zero.
            int WildReelIndexesMinSize = ReelsCount;
            if (WildReelIndexesCount != 0)
            {
                WildReelIndexesMinSize = WildLineSymbols[0].GetMinSize();
            }

            // By the wild-list rule above, WildReelIndexes is non-empty only when every cell of
            // the line is a wild. The line pays when the normal run or that wild run reaches its
            // symbol's minimum length.
            if (ReelIndexCount >= NormalSymbolMinSize || WildReelIndexesCount >= WildReelIndexesMinSize)
            {
                // The normal win is cost for the run length × bet. The wild win is also multiplied
                // by the active line count. For example, cost 5 at bet 10 gives 50, while a wild
                // cost of 5 on 20 lines gives 1000.
                int NormalCost = FirstSymbol.GetCost(ReelIndexCount) * GetBet();
                int WildCost = 0;
                if (WildReelIndexesCount != 0)
                {
                    WildCost = WildLineSymbols[0].GetCost(WildReelIndexesCount) * GetBet() * m_ActivePayLinesCount;
                }

                // On equal amounts the wild branch is taken.
                if (NormalCost > WildCost)
                {
                    //Check winer wen lenghth and create pay line
                    float EffectDeltaTime = WonEffectTime;
                    EWonType WonType = EWonType.WT_BASE;
                    AudioClip IconAudio = IconsWonShort[(int)CheckIconType];
                    if (ReelIndexCount >= ExtraWonEffectIconCount)
                    {
                        EffectDeltaTime = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        IconAudio = IconsWonLong[(int)CheckIconType];
                    }

                    // Only the first win in the list greys the grid, and only in the bonus game.
                    // Later calls see a non-empty list and do nothing.
                    SetGreyscaleIconMode();
                    foreach (CSymbolPharaohsRing Symbol in LineSymbols)
                    {
                        Symbol.ShowWonEffect(WonType);
                    }

                    m_WonLines.Add(new CWonLinePharaohsRing(NormalCost, m_PayLines[LineIndex], LineReelIndexes, LineSymbols, EffectDeltaTime, WonType, m_Audio, IconAudio));
                    m_WinSum += NormalCost;
                }
                else
                {
                    //Wild effect
                    SetGreyscaleIconMode();
                    foreach (CSymbolPharaohsRing Symbol in LineSymbols)
                    {
                        Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }

                    m_WonLines.Add(new CWonLinePharaohsRing(WildCost, m_PayLines[LineIndex], WildReelIndexes, WildLineSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
                    m_WinSum += WildCost;
                }
            }
        }

        //Check scatters count
        List<Vector2> ScatterCells = new List<Vector2>();
        List<int> ScatterReelIndexes = new List<int>();
        List<CSymbolPharaohsRing> ScatterLineSymbols = new List<CSymbolPharaohsRing>();
        int ScatterCount = 0;
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
            {
                CSymbolPharaohsRing CurrentSymbol = m_Symbols[ReelIndex, SymbolIndex];
                if (CurrentSymbol.GetSymbolType() == ESymbolTypePharaohsRing.ST_WILD)
                {
                    ScatterCells.Add(new Vector2(ReelIndex, SymbolIndex));
                    ScatterLineSymbols.Add(CurrentSymbol);
                    ScatterReelIndexes.Add(ScatterCount++);
                }
            }
        }

        // Pays when the count reaches the symbol's minimum, as cost × bet × lines. For example,
        // cost 2 for 3 scatters at bet 10 on 20 lines pays 400. The scatter win is always added
        // last.
        if (ScatterLineSymbols.Count > 0 && ScatterLineSymbols[0].GetMinSize() <= ScatterCount)
        {
            SetGreyscaleIconMode();
            CPayLine ScatterLine = CreateScatterLine(ScatterCells);
            int ScatterCost = ScatterLineSymbols[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount;
            m_WonLines.Add(new CWonLinePharaohsRing(ScatterCost, ScatterLine, ScatterReelIndexes, ScatterLineSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
            m_WinSum += ScatterCost;

            //Disable take and risk buttons
            TakeButton.interactable = false;
            RiskButton.interactable = false;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);

        SavePlayerStates();

        // CheckCredits counts the new win, and when it returns false it has already run GameOver,
        // so nothing more is done.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }
        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }
        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // After scoring there are four outcomes. Wins start the win loop. No win in the bonus game
        // plays the bonus expansion and then the next bonus spin or the end. No win in auto play
        // takes the zero win and spins again. A manual spin with no win simply waits for the Spin
        // button, enabled above.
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
        else if(m_IsBonusGameActive)
        {
            float TimeOut = CheckBonusGameIcon();
            StartCoroutine(DelayAction(TimeOut, () => { OnBonusEffectFinished(); }));
        }
        else if(m_IsAutoSpin)
        {
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
        }
    }

    //------------------------------------
    private void SetGreyscaleIconMode()
    {
        // Greys the whole grid only before the first win is added, and only in the bonus game with
        // greyscale mode selected. Cells are checked for null because the grid may not be filled.
        if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0 && IsBonusGameActive())
        {
            CSymbolPharaohsRing[,] Symbols = m_Symbols;
            int ReelCount = Symbols.GetLength(0);
            int SymbolCount = Symbols.GetLength(1);
            for (int ReelIndex = 0; ReelIndex < ReelCount; ++ReelIndex)
            {
                for (int SymbolIndex = 0; SymbolIndex < SymbolCount; ++SymbolIndex)
                {
                    CSymbolPharaohsRing Symbol = Symbols[ReelIndex, SymbolIndex];
                    if (Symbol != null)
                    {
                        Symbol.SetGrayScaleMode();
                    }
                }
            }
        }
    }

    //------------------------------------
    private void ShowAllWonEffects()
    {
        // Starts a pass from the first win. The bonus music is paused during the pass, and
        // HideWonEffect resumes it at the end.
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0.0f;
        m_WonLinesIndex = 0;

        if(m_IsBonusGameActive)
            m_BonusBackAudio.Pause();
        ShowWonEffect();
    }
    
    //------------------------------------
    private void HideAllWonEffects()
    {
        // Clears every pay line outline and every symbol effect. Null cells are skipped, because
        // StartSpin calls this before any spin has filled the grid.
        if(m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }
        foreach (CPayLine PayLine in m_PayLines)
        {
            PayLine.HideOutLines();
            PayLine.SetLabelBaseColor();
        }

        CSymbolPharaohsRing[,] Symbols = m_Symbols;
        int ReelCount = Symbols.GetLength(0);
        int SymbolCount = Symbols.GetLength(1);
        for (int ReelIndex = 0; ReelIndex < ReelCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolCount; ++SymbolIndex)
            {
                CSymbolPharaohsRing Symbol = Symbols[ReelIndex, SymbolIndex];
                if (Symbol != null)
                {
                    Symbol.SetBaseColor();
                    Symbol.HideWonEffect();
                }
            }
        }
    }

    //------------------------------------
    private void ShowWonEffect()
    {
        //See on black ground only
        SetDarkColor();

        CWonLinePharaohsRing WonLine = m_WonLines[m_WonLinesIndex];
        // The first pass uses each line's own show time. Every later pass uses
        // WonEffectShowSecondTime.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? WonLine.GetShowTime() : WonEffectShowSecondTime;

        // For the scatter win, all symbol effects on the grid are cleared so that only the scatter
        // line's own effect is seen.
        if (WonLine.IsScatter())
        {
            CSymbolPharaohsRing[,] Symbols = m_Symbols;
            int ReelCount = Symbols.GetLength(0);
            int SymbolCount = Symbols.GetLength(1);
            for (int ReelIndex = 0; ReelIndex < ReelCount; ++ReelIndex)
            {
                for (int SymbolIndex = 0; SymbolIndex < SymbolCount; ++SymbolIndex)
                {
                    Symbols[ReelIndex, SymbolIndex].HideWonEffect();
                }
            }
        }

        WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    //------------------------------------
    private void HideWonEffect()
    {
        // Advances to the next win. When the list runs out, the pass ends and what happens next
        // depends on the last win shown and on the game mode.
        m_WonEffectTime = 0.0f;
        bool IsCurrentScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        ++m_WonLinesIndex;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            bool IsFirstSjow = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (CPayLine PayLine in m_PayLines)
            {
                PayLine.HideOutLines();
                PayLine.SetLabelBaseColor();
            }

            if(m_IsBonusGameActive)
                m_BonusBackAudio.Play();
            // The last win is the scatter line whenever one was paid, because CheckPayLines adds
            // it last. Its end starts the bonus game or adds to it. For example, 3 spins left plus
            // 10 gives 13.
            if (IsCurrentScatter)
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
                // ShowPanel gets the flag from before it is set, so the panel can tell a new bonus
                // game from one triggered again. The state is saved afterwards so a restart
                // resumes it.
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
                if(m_IsTournamentActive && !m_IsBonusGameActive)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }
                m_IsBonusGameActive = true;
                SavePlayerStates();
            }
            else if (m_IsBonusGameActive)
            {
                float TimeOut = CheckBonusGameIcon();
                StartCoroutine(DelayAction(TimeOut, () => { OnBonusEffectFinished(); }));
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
                // For a manual spin the win loop repeats with the shorter timing until Take or
                // Risk is pressed. The Take/Risk blink starts only after the first pass.
                ShowAllWonEffects();
                if(IsFirstSjow)
                    PlayWaitingTakeWon();
            }
        }
    }

    //------------------------------------
    private void SetDarkColor()
    {
        // Symbols are dimmed unless dark colour is the selected effect. Pay line labels are always
        // dimmed.
        if (m_CheatEffectType != EEffectType.ET_DarkColor)
        {
            CSymbolPharaohsRing[,] Symbols = m_Symbols;
            int ReelCount = Symbols.GetLength(0);
            int SymbolCount = Symbols.GetLength(1);
            for (int ReelIndex = 0; ReelIndex < ReelCount; ++ReelIndex)
            {
                for (int SymbolIndex = 0; SymbolIndex < SymbolCount; ++SymbolIndex)
                {
                    Symbols[ReelIndex, SymbolIndex].SetDarkColor();
                }
            }
        }

        foreach (CPayLine PayLine in m_PayLines)
        {
            PayLine.SetLabelDarkColor();
        }
    }
    
    //------------------------------------
    private void FinishBonusGame()
    {
        // The true second argument marks the final panel. Take and Risk are then shown so the
        // bonus winnings can be taken or risked.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);

        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    //------------------------------------
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        // WaitForSeconds uses scaled time. The callback runs only if this component is still
        // running coroutines when the delay ends.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    //------------------------------------
    private float CheckBonusGameIcon()
    {
        // Plays the bonus-symbol expansion on the settled grid and pays every active line. Symbols
        // of the bonus type match, and ring symbols also match while the extra bet is on. All
        // animations and payouts are scheduled as delayed coroutines. The total delay is returned
        // so callers can wait for them, and 0 means nothing was paid.
        HideAllWonEffects();
        CSymbolPharaohsRing BonusIcon = null;
        List<Vector2> BonusCells = new List<Vector2>();
        List<int> BonusReelIndexes = new List<int>();
        List<CSymbolPharaohsRing> BonusLineSymbols = new List<CSymbolPharaohsRing>();
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
            {
                CSymbolPharaohsRing CurrentSymbol = m_Symbols[ReelIndex, SymbolIndex];
                // A reel adds a cell to BonusCells only once, at its first match. BonusIcon ends
                // as the last non-ring match in scan order.
                if (CurrentSymbol.GetSymbolType() == GetBonusIconType() || (IsExtraBetActive == true && CurrentSymbol.IsRingType == true) )
                {
                    BonusLineSymbols.Add(CurrentSymbol);
                    // BonusCells and BonusReelIndexes hold one entry per reel that shows a match.
                    if (!BonusReelIndexes.Contains(ReelIndex))
                    {
                        BonusCells.Add(new Vector2(ReelIndex, SymbolIndex));
                        BonusReelIndexes.Add(ReelIndex);
                    }
                    if(CurrentSymbol.IsRingType == false)
                    {
                        BonusIcon = CurrentSymbol;
                    }
                   
                }
            }
        }

        // At least one real bonus-type symbol is needed, so ring symbols alone pay nothing. Reels
        // with ring symbols do count towards the min size.
        if (BonusIcon == null)
        {
            return 0.0f;
        }

        int SameBonusIconCount = BonusCells.Count;
        // The count is the number of distinct reels with a match. For example, matches on reels 0,
        // 2 and 3 give 3, which pays if the symbol's minimum is 3.
        if (SameBonusIconCount == 0 || SameBonusIconCount < BonusIcon.GetMinSize())
        {
            return 0.0f;
        }
        
       
        
        //Hide won effects
        CSymbolPharaohsRing[,] Symbols = m_Symbols;
        int SymbolCountOnReel = Symbols.GetLength(0);
        int SymbolCountOnsline = Symbols.GetLength(1);
        for (int ReelIndex = 0; ReelIndex < SymbolCountOnReel; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolCountOnsline; ++SymbolIndex)
            {
                Symbols[ReelIndex, SymbolIndex].HideWonEffect();
            }
        }

        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolPharaohsRing Symbol in BonusLineSymbols)
            {
                Symbol.SetDefaultMode(false);
            }
        }

        //Check bonus animation controller
        RuntimeAnimatorController runBonusAnimatorController = BonusIcon.GetAnimatorController();

        //Show bonus icons
        float DeltaTime = 0.0f;
        // DeltaTime is still 0 here, so every non-matching symbol is greyed on the next frame, all
        // at once.
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
            {
                CSymbolPharaohsRing Icon = m_Symbols[ReelIndex, SymbolIndex];
                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    if (!(IsExtraBetActive == true && Icon.IsRingType == true))
                    {
                        StartCoroutine(DelayAction(DeltaTime, () => { Icon.SetGrayScaleMode();  }));
                    }
                }
            }
        }

        foreach (Vector2 Cell in BonusCells)
        {
            //Check Extra bet icon on reel.
            bool IsActive = false;
            // On a reel with a ring symbol and the extra bet on, that reel's cells take the ring's
            // controller. Because the scan runs downwards, the ring in the lowest row index wins.
            RuntimeAnimatorController CellAnimatorController = runBonusAnimatorController;

            if (IsExtraBetActive == true)
            {
                for (int SymbolIndex = SymbolsCount - 1; SymbolIndex >= 0; --SymbolIndex)
                {
                    CSymbolPharaohsRing Icon = m_Symbols[(int)Cell.x, SymbolIndex];
                    if(Icon.IsRingType == true)
                    {
                        IsActive = true;
                        CellAnimatorController = Icon.GetAnimatorController();
                    }
                }
            }

            for (int SymbolIndex = SymbolsCount - 1; SymbolIndex >= 0; --SymbolIndex)
            {
                CSymbolPharaohsRing Icon = m_Symbols[(int)Cell.x, SymbolIndex];
                if (Icon.GetSymbolType() != GetBonusIconType() && IsActive == false)
                {
                    // Each converted cell adds BonusSetingIconTimeout, so cells change one at a
                    // time. For example, at 0.25 s, 6 cells finish at 1.5 s.
                    DeltaTime += BonusSetingIconTimeout;
                    StartCoroutine(DelayAction(DeltaTime, () => { Icon.SetDefaultMode(false); }));
                    StartCoroutine(DelayAction(DeltaTime, () => { Icon.SetBonusAnimatorController(CellAnimatorController); }));
                    StartCoroutine(DelayAction(DeltaTime, () => { m_Audio.PlayOneShot(IconsSetBonus); }));
                }
                //Set an animation Controller on Extra Choose BetOn When the icon is not a bonus
                if (Icon.IsRingType == false && IsActive == true)
                {
                    DeltaTime += BonusSetingIconTimeout;
                    StartCoroutine(DelayAction(DeltaTime, () => { Icon.SetDefaultMode(false); }));
                    StartCoroutine(DelayAction(DeltaTime, () => { Icon.SetBonusAnimatorController(CellAnimatorController); }));
                    StartCoroutine(DelayAction(DeltaTime, () => { m_Audio.PlayOneShot(IconsSetBonus); }));
                }
            }
        }
        //Show pay lines
        List<CWonLinePharaohsRing> WonLines = new List<CWonLinePharaohsRing>();
        // Every active line pays the same amount: the cost for the bonus reel count times the bet.
        // Example: a cost of 2 for 3 reels at bet 10 pays 20 per line, 400 over 20 lines.
        int BonusIconSum = BonusIcon.GetCost(SameBonusIconCount) * GetBet();
        // SpecialIcons collects the line cells on matching reels across all lines, so the same
        // symbol can appear in it more than once.
        List<CSymbolPharaohsRing> SpecialIcons = new List<CSymbolPharaohsRing>();
        for (int LineIndex = 0; LineIndex < m_ActivePayLinesCount; ++LineIndex)
        {
            Vector2[] PayLineCells = PayLinesConfig.GetLineCells(LineIndex);
            List<CSymbolPharaohsRing> PayLineIcons = new List<CSymbolPharaohsRing>();
            for (int SameBonusIndex = 0; SameBonusIndex < BonusCells.Count; ++SameBonusIndex)
            {
                for (int PayLineIndex = 0; PayLineIndex < PayLineCells.Length; ++PayLineIndex)
                {
                    // Matching is by reel only. Each line adds its own cell on every reel that
                    // holds a bonus cell, once per reel.
                    if (BonusCells[SameBonusIndex].x == PayLineCells[PayLineIndex].x)
                    {
                        CSymbolPharaohsRing Symbol = m_Symbols[(int)PayLineCells[PayLineIndex].x, (int)PayLineCells[PayLineIndex].y];
                        PayLineIcons.Add(Symbol);
                        SpecialIcons.Add(Symbol);
                    }
                }
            }
            WonLines.Add(new CWonLinePharaohsRing(BonusIconSum, m_PayLines[LineIndex], BonusReelIndexes, PayLineIcons, 0.0f, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
        }

        for (int LineIndex = 0; LineIndex < SpecialIcons.Count; ++LineIndex)
        {
            CSymbolPharaohsRing SpecialIcon = SpecialIcons[LineIndex];
            // All those symbols start their bonus effect together, one step after the expansion
            // ends.
            StartCoroutine(DelayAction(DeltaTime + BonusPlayEffectTimeout, () => { SpecialIcon.ShowWonEffect(EWonType.WT_BONUS); }));
        }

        for (int LineIndex = 0; LineIndex < WonLines.Count; ++LineIndex)
        {
            CWonLinePharaohsRing Line = WonLines[LineIndex];
            // Lines are shown one after another, BonusPlayEffectTimeout apart. Each adds
            // BonusIconSum to the win when shown and hides one step later. With 0.3 s and 20
            // lines, the returned total is the expansion time plus 21 × 0.3 = 6.3 s.
            DeltaTime += BonusPlayEffectTimeout;
            StartCoroutine(DelayAction(DeltaTime, () => { SetDarkColor(); }));
            // The win grows as each callback fires, not when this method returns.
            StartCoroutine(DelayAction(DeltaTime, () => { Line.ShowWonEffect(false); m_WinSum += BonusIconSum; WinText.text = m_WinSum.ToString(); SetTournamentsWin(m_WinSum); m_BonusGame.SetWinText(m_WinSum); }));
            StartCoroutine(DelayAction(DeltaTime + BonusPlayEffectTimeout, () => { Line.HideWonEffect(false); }));
        }
        DeltaTime += BonusPlayEffectTimeout;
        StartCoroutine(DelayAction(DeltaTime, () => { HideAllWonEffects(); }));

        SavePlayerStates();

        return DeltaTime;
    }

    //------------------------------------
    private void OnBonusEffectFinished()
    {
        // After the bonus expansion, the bonus game either ends or starts its next spin.
        if (m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
        }
        else
        {
            //Start another spin for bonus game
            StartSpin();
        }
    }

    //------------------------------------
    private void PlayWaitingTakeWon()
    {
        // Unlocks Take and Risk and starts the repeating blink that waits for the player's choice.
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    //------------------------------------
    private void PlayWaitingEffect() {
        if (m_IsWaitingEnabled)
        {
            float TimeOut = 0.0f;
            int TimeOutCount = 4;
            for (int Index = 0; Index < TimeOutCount; ++Index)
            {
                // Four steps at 0, 0.5, 1.0 and 1.5 s alternate between Take lit and Risk lit,
                // then the whole cycle schedules itself again after PlayWaitingEffectTime while
                // the flag stays on.
                TimeOut = PlayWaitingEffectTime / TimeOutCount * Index;
                bool IsTakeEnabled = (Index % 2 == 0);
                StartCoroutine(DelayAction(TimeOut, () => { SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled); }));
            }
            m_Audio.PlayOneShot(WaitingTakeWon);
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => { PlayWaitingEffect(); }));
        }
    }

    //------------------------------------
    private void StopWaitingEfect()
    {
        // The sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite does
        // nothing once the flag is off.
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    //------------------------------------
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if(m_IsWaitingEnabled)
        {
            TakeButton.image.sprite = (_IsTakeEnabled) ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = (_IsRiskEnabled) ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }
    #endregion

    #region Save/Load player states
    //------------------------------------
    public override void SavePlayerStates()
    {
        // A normal game writes bonus state to ObscuredPrefs and the rest through UserManager. A
        // tournament hands everything except credits to the tournament game instead.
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

    //------------------------------------
    private void LoadPlayerStates()
    {
        // The tournament flag is read first because it decides where all the other values come
        // from.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
            // The line count always starts at UserManager.Instance.MaxLines, and no saved line
            // count is read back here.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = (ObscuredPrefs.HasKey("IsBonusGameActive")) ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = (ObscuredPrefs.HasKey("BonusIconType")) ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = (ObscuredPrefs.HasKey("BonusSpinCount")) ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData TournamentData = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            // In a tournament the bet comes from m_TournamentBet, so index 0 is just a valid
            // placeholder for GetBetByIndex.
            m_BetLineIndex = 0;
            m_TournamentBet = TournamentData.m_Bet;
            m_WinSum = TournamentData.m_WinSum;
            m_IsBonusGameActive = TournamentData.m_IsBonusGameActive;
            m_BonusIconType = TournamentData.m_BonusIconType;
            m_BonusSpinCount = TournamentData.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(TournamentData.m_ID, TournamentData.m_Score, TournamentData.m_SpinCount, TournamentData.m_TimeLeft);
        }

        // Every load starts with the extra bet on, and the reel symbols and panel sprite are
        // updated to match.
        IsExtraBetActive = true;
        SetStatusExtraBetActive();
    }
    #endregion

    #region Additional methods
    void TryShowVideoAds()
    {
        //If bonus game was played, show video ads
        if (m_WasBonusGamePlaing)
        {
            // The flag is cleared before the ad is shown, so each finished bonus game gives at
            // most one video.
            m_WasBonusGamePlaing = false;
            if (m_AdsSystem != null)
            {
                m_AdsSystem.ShowVideo();
            }
        }
    }

    private bool IsButtonClickEnabled()
    {
        // A true result restarts the debounce timer, so call this only when the click will act.
        if(m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }
        m_ButtonDisabledTimeout = 0.0f;
        return true;
    }
    #endregion

    #region Tournament actions
    /// <summary>
    /// Outside a tournament these helpers do nothing, so callers can use them without checking the
    /// mode.
    /// </summary>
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

    private bool CheckTournamentsGame()
    {
        if (m_IsTournamentActive)
        {
            // During the bonus game the tournament is not ended. The check runs again from
            // TakeWin, CheckPayLines or HideWonEffect afterwards.
            if(!m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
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
        // Acts only when idle: no win loop running, no reel moving and no bonus game. In any other
        // case the later calls to CheckTournamentsGame end the tournament.
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && m_IsBonusGameActive == false)
        {
            CheckTournamentsGame();
        }
    }

    #endregion
    public void SetStatusExtraBetActive()
    {
        // The bottom panel sprite follows the extra bet flag. Ring symbols are updated in both
        // reel sets, so the hidden set is already correct when SetCurrentReel switches to it.
        if (IsExtraBetActive == true)
        {
            BottonPanel.sprite = BottonPanelExtraBet;
            
        }
        else
        {
            BottonPanel.sprite = BottonPanelDefault;
            
        }

        foreach (CReelPharaohsRing Reel in BaseReel)
        {
            foreach (CSymbolPharaohsRing Icon in Reel.m_Symbols)
            {
                if (Icon.IsRingType == true)
                {
                    Icon.SetIsActiveRing(IsExtraBetActive);
                }

            }
        }
        foreach (CReelPharaohsRing Reel in BonusReel)
        {
            foreach (CSymbolPharaohsRing Icon in Reel.m_Symbols)
            {
                if (Icon.IsRingType == true)
                {
                    Icon.SetIsActiveRing(IsExtraBetActive);
                }

            }

        }
    }
}
