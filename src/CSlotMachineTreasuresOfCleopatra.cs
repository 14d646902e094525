/*
 * Runs one slot machine scene. It loads the player's credits, bet and any unfinished bonus round,
 * spins the base or bonus reels, and scores paylines and scatters once every visible symbol has
 * stopped. It then shows the wins and lets the player take the win or gamble it in the risk game.
 * Reels report back through OnSymbolFinished and OnSymbolStopped, and the last stopped symbol
 * leads to CheckPayLines, which fills m_WonLines and m_WinSum; Update's timer then steps
 * HideWonEffect through those lines, and a scatter line at the end opens or extends the bonus
 * round. State goes to ObscuredPrefs and UserManager in normal play, or to the tournament game
 * when a tournament is active, where a fixed bet applies and the credit check always passes.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Start reads this AudioSource into m_Audio, which plays the reel, win, risk and waiting sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineTreasuresOfCleopatra : CSlotMachineBase
{
    //Machine types
    public ECheckPayLinesType CheckType;

    /// <summary>
    /// Used by LoadPlayerStates when no "Credits" key exists, and always when a tournament is
    /// active.
    /// </summary>
    public int DefaultCredits = 1000;
    /// <summary>
    /// Used only when no "BetIndex" key has been saved; tournaments always start at index 0.
    /// </summary>
    public int DefaultBetIndex = 0;

    //Reels and symbols types
    public CReelTreasuresOfCleopatra[] BaseReel;
    /// <summary>
    /// InitReels takes the first ReelsCount entries of BaseReel and of BonusReel; SetCurrentReel
    /// then decides which set m_Reels uses and hides the symbols of the other set.
    /// </summary>
    public CReelTreasuresOfCleopatra[] BonusReel;
    /// <summary>
    /// Template that InitPayLines clones once per configured line and CreateScatterLine clones
    /// again for every scatter win.
    /// </summary>
    public CPayLine PayLineBase;

    //Reels and symbols data
    public CPayLineConfig PayLinesConfig;

    //Spin data
    public float SpinSpeed = 0.5f;
    /// <summary>
    /// Both values go unchanged to every reel's StartSpin on a normal start.
    /// </summary>
    public float SpinTime = 2f;
    /// <summary>
    /// Used by OnSymbolFinished to prolong the reels that are still turning once two scatters have
    /// landed.
    /// </summary>
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Start overwrites RandMin and RandMax from UserManager. Unity's integer Random.Range excludes
    /// its upper bound, so the defaults -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// A percentage. In a bonus spin, each reel draws 0..99 and any draw at or above this value
    /// moves that reel's offset away from a scatter, so with 2, 98 of the 100 draws avoid it.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// The reel started k-th waits k times this delay, so with 0.4 the third reel started begins
    /// 0.8 s after the first.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds after a manual, non-bonus spin starts before Update shows StopSpinButton.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    //Controls and menu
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
    /// Bet per line for each bet index. The total stake is the selected entry times the active line
    /// count; in a tournament GetBetByIndex ignores this array.
    /// </summary>
    public int[] BetLineConfig;

    //Bonus
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    /// <summary>
    /// Init passes this machine in; HideWonEffect and FinishBonusGame open its panel with the
    /// current and finished bonus state.
    /// </summary>
    public CBonusGameTreasuresOfCleopatra m_BonusGame = null;

    //Risk
    public CRiskGameTreasuresOfCleopatra m_RiskGame = null;

    //Timeouts
    public float AutoSpinTimeout = 0.5f;
    /// <summary>
    /// Scene changes wait this long after the BackClose sound starts.
    /// </summary>
    public float ExitTimeout = 1f;

    //Sounds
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
    /// <summary>
    /// Indexed by m_ScatterCount - 1, so it needs one clip for each scatter count that can reach
    /// the scatter branch in OnSymbolFinished.
    /// </summary>
    public List<AudioClip> Scatters = null;
    /// <summary>
    /// These three lists are indexed by the integer value of a symbol type, so each needs an entry
    /// for every type that can win, including ST_WILD.
    /// </summary>
    public List<AudioClip> IconsWonShort = null;
    public List<AudioClip> IconsWonMiddle = null;
    public List<AudioClip> IconsWonLong = null;
    public AudioClip IconsWonScatter = null;
    public AudioClip IconsWonScatterLong = null;
    public AudioClip RiskWon = null;
    public AudioClip RiskLost = null;
    public AudioClip WaitingTakeWon = null;
    public GameObject BonusBackgroundGroup = null;

    //Ads
    public CAdsSystem m_AdsSystem;

    //default variable 
    public static Vector2 CellSize = new Vector2(1.4f, 1.29f);
    /// <summary>
    /// Number of label steps per cell height: each step is 1.29 / 5 = 0.258 units.
    /// </summary>
    public static int LabelOnSymbol = 5;
    /// <summary>
    /// With these thresholds a win of up to 2 symbols plays the short clip, 3 or 4 plays the middle
    /// clip, and 5 or more plays the long clip with WT_EXTRA and ExtraWonEffectTime.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;
    /// <summary>
    /// Minimum gap between two accepted clicks, enforced by IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    /// <summary>
    /// After the first full pass over the won lines, each line shows for only this long.
    /// </summary>
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    /// <summary>
    /// Display time given to every scatter won line.
    /// </summary>
    private float ScatterEffectTime = 6f;

    //Player stats
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;
    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// -1 when no bonus icon is selected.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    //Other
    private CReelTreasuresOfCleopatra[] m_Reels;
    private CReelTreasuresOfCleopatra[] m_Reels_Base;
    private CReelTreasuresOfCleopatra[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Visible grid indexed [reel, row], filled by OnSymbolFinished. Entries stay null until the
    /// first spin has stopped, which is why the effect loops check for null.
    /// </summary>
    private CSymbolTreasuresOfCleopatra[,] m_Symbols;
    /// <summary>
    /// Symbols still moving: StartSpin adds each reel's count and OnSymbolStopped subtracts one per
    /// symbol. A value of 0 or less means the reels are idle, which the bet controls and
    /// OnTournamentTimeFinushed check.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per reel, the number of visible rows reported in the current spin; a reel counts as stopped
    /// when this reaches SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row call counters that make successive win labels on the same row fan out; see
    /// GetLeftLabelPositionYOffset.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    /// <summary>
    /// Filled by CheckPayLines with paylines first and the scatter line, if any, last.
    /// </summary>
    private List<CWonLineTreasuresOfCleopatra> m_WonLines;
    /// <summary>
    /// Index of the won line currently on display.
    /// </summary>
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Seconds since the last accepted click; Update stops adding once it reaches
    /// ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    /// <summary>
    /// Time the current won line has been shown; Update compares it with m_EffectTimeout.
    /// </summary>
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    private int m_ScatterCount;
    /// <summary>
    /// Allows the scatter reel extension at most once per spin; StopSpin clears it so a manual stop
    /// is not prolonged.
    /// </summary>
    private bool m_CanContinueSpin;
    private bool m_IsWaitingEnabled;
    /// <summary>
    /// Holds only the repeating coroutine of the waiting effect, not the four sprite-toggle
    /// coroutines.
    /// </summary>
    private Coroutine m_WaitingEffect;
    /// <summary>
    /// True during the first pass over the won lines; later passes use WonEffectShowSecondTime.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;
    private float PlayWaitingEffectTime = 2f;
    /// <summary>
    /// Grayscale and dark-color changes to symbols run only while this is ET_Grayscale.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
    private AudioSource m_Audio;
    /// <summary>
    /// Paused while wins are shown during a bonus round and resumed after the last line.
    /// </summary>
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;
    /// <summary>
    /// Read from the "IsTournamentActive" key by LoadPlayerStates; it switches saving, betting and
    /// game-over handling to the tournament game.
    /// </summary>
    public ObscuredBool m_IsTournamentActive = false;
    public CTournamentGame m_TournamentGame;
    /// <summary>
    /// Fixed bet per line in a tournament, replaced by the tournament data on load.
    /// </summary>
    private int m_TournamentBet = 10;
    public GameObject DebugPanel;

    //------------------------------------------INITIALIZATION-----------------------------------------------------//

    void Start()
    {
        //Banners
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        //Set fix 10 fps and disable vsync
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Setup runs at 10 fps without vsync; Init switches to vsync at 40 fps when it has
        // finished.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        //Set num camera
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        // Each of the four named cameras must exist in the scene, or GameObject.Find returns null
        // and this line throws.
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

        //Set sounds
        m_Audio = GetComponent<AudioSource>();
        // BonusBackgroundGroup and ButtonsAudio must each carry an AudioSource.
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Spin randomness and the bonus scatter chance come from UserManager, so the inspector
        // values are replaced here.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        //Set Anticheat key
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        //Load saved player state
        LoadPlayerStates();

        //Create base objects
        Init();
    }

    /// <summary>
    /// Create base objects
    /// </summary>
    private void Init()
    {
        //Create lines
        InitPayLines();
        //Create reels
        InitReels();
        //Create symbols
        InitSymbols();

        // The bonus, risk, tournament and info subsystems get this machine only after paylines,
        // reels and the symbol grid exist.
        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // In a tournament the base bet, line and credit UI stays hidden.
        SetBaseGameControlsVisible(!(bool)m_IsTournamentActive);

        //Start bonus game with default state
        if (m_IsBonusGameActive)
        {
            // A saved bonus round resumes with its remaining spins; one saved with no spins left
            // is cleared and the base reels return.
            if (m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();
                // This spin starts before m_WonLines is created below, which is why
                // HideAllWonEffects checks m_WonLines for null.
                StartSpin();
            }
            else
            {
                m_IsBonusGameActive = false;
                SetCurrentReel(false);
            }
        }

        //Start tournament game 
        if (m_IsTournamentActive)
        {
            m_TournamentGame.StartGame();
        }

        // A win saved but never taken, outside a bonus round, is added to the credits on load.
        if ((!m_IsBonusGameActive) && (m_WinSum > 0))
        {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        //Update game UI
        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();
        // Shows the total stake, bet per line times active lines.
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = (GetBet()).ToString();
        UpdateBetLineControls();
        if (!m_IsBonusGameActive)
        {
            // May lower the saved bet index or line count to fit the credits, or end the game.
            CheckCredits();
        }
        // Created here, after any resumed bonus spin has started.
        m_WonLines = new List<CWonLineTreasuresOfCleopatra>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        // Setup is done, so vsync is turned back on and the frame rate raised.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    //---------------------------------------------UPDATE----------------------------------------------------------//

    void Update()
    {
        // Grows until the debounce window is over; IsButtonClickEnabled resets it on each accepted
        // click.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime) {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // Counts time from the start of a manual spin until StopSpinButton may appear.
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

        // When the current won line has shown longer than its timeout, HideWonEffect moves to the
        // next line or ends the cycle.
        if (m_IsWonEffectEnabled)
        {
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout)
            {
                HideWonEffect();
            }
        }
    }

    //--------------------------------------------- START SPIN ----------------------------------------------------//

    /// <summary>
    /// Start reels spin
    /// </summary>
    public void StartSpin()
    {
        // Resets the per-spin scatter state and clears any win display still showing.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        //Update bonus text
        if (m_IsBonusGameActive)
        {
            // A bonus spin costs one bonus spin instead of credits.
            m_BonusSpinCount--;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        //Set credits and update credits text if not tournament game
        else if (m_IsTournamentActive)
        {
            // In a tournament, the tournament game handles the spin.
            m_TournamentGame.Spin();
        }
        else
        {
            // Deducts the full stake: for example, a bet of 5 on 20 lines takes 100 credits.
            m_Credits = m_Credits - GetBet() * m_ActivePayLinesCount;
            CreditsText.text = m_Credits.ToString();
            // A paid spin clears the flag, so a later TryShowVideoAds shows no video for an
            // earlier bonus round.
            m_WasBonusGamePlaing = false;
        }

        //Disable spin button while rotating 
        SpinButton.interactable = false;

        //Enable stop spin button if necessary
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            // Only manual base-game spins offer the stop button, after ShowStopSpinButtonTimeOut.
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true);
        }

        //Start reels spin
        m_SpinedSymbolsCount = 0;
        int len = m_Reels.Length;
        // For CPT_RightToLeft the reels start from the rightmost one, so i counts start order, not
        // position.
        for (int i = 0; i < len; ++i)
        {
            //Select reel spin side of machine type
            int reelIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? (len - 1 - i) : i;

            //Random spin offset
            int SpinOffset = Random.Range(RandMin, RandMax);

            //Offset scatter spin icon
            if (m_IsBonusGameActive && (Random.Range(0, 100) >= ChanceGetScatterInBonusGame))
            {
                // In a bonus spin the offset is moved off a scatter unless the draw falls below
                // ChanceGetScatterInBonusGame.
                SpinOffset = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(SpinOffset);
            }

            //Start spin
            int SpinedCount = m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
            // The total of symbols the reels will move is what OnSymbolStopped counts down to
            // zero.
            m_SpinedSymbolsCount += SpinedCount;

            // Indexed by i rather than reelIndex, but i covers every index, so all per-reel
            // counters are reset.
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        // Saves right after the stake is deducted and the bonus count lowered.
        SavePlayerStates();

        //Sound effect
        if (!m_IsBonusGameActive)
        {
            // Bonus spins play no spin sound here.
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stop reels spin
    /// </summary>
    public void StopSpin()
    {
        // Stops the spin sound before the reels are forced to stop.
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        // Stops a later scatter landing from prolonging reels the player chose to stop.
        m_CanContinueSpin = false;
        //Stop spin sybmols
        foreach (var reel in m_Reels)
        {
            reel.StopSpin();
        }
    }

    //----------------------------------------------GAME GET/SET INFO ------------------------------------------//

    /// <summary>
    /// Return spin speed for reels symbols
    /// </summary>
    public float GetSpinSpeed()
    {
        return SpinSpeed;
    }

    /// <summary>
    /// Return reel and symbols size
    /// </summary>
    public Vector2 GetCellSize()
    {
        return CellSize;
    }

    /// <summary>
    /// Return reels count
    /// </summary>
    public int GetReelsCount()
    {
        return ReelsCount;
    }

    /// <summary>
    /// Get current win sum
    /// </summary>
    public int GetWinSum()
    {
        return m_WinSum;
    }

    /// <summary>
    /// Get current bet
    /// </summary>
    public int GetBet()
    {
        // The bet per line for the current index, or the tournament bet.
        return GetBetByIndex(m_BetLineIndex);
    }

    public int GetBetByIndex(int BetIndex)
    {
        // In a tournament every index maps to m_TournamentBet.
        return (!m_IsTournamentActive) ? BetLineConfig[BetIndex] : m_TournamentBet;
    }

    /// <summary>
    /// Return currently game state
    /// </summary>
    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    /// <summary>
    /// Set current bonus icon type
    /// </summary>
    public void SetBonusIconType(ESymbolTypeTreasuresOfCleopatra _BonusType)
    {
        // Stored as an int so it can be saved with ObscuredPrefs.SetInt.
        m_BonusIconType = (int)_BonusType;
    }

    /// <summary>
    /// Return current bonus icon type
    /// </summary>
    public ESymbolTypeTreasuresOfCleopatra GetBonusIconType()
    {
        return (ESymbolTypeTreasuresOfCleopatra)(int)m_BonusIconType;
    }

    /// <summary>
    /// Return current bonus spins count
    /// </summary>
    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    //---------------------------------------------- GAME INIT ------------------------------------------------//

    /// <summary>
    /// Create reels
    /// </summary>
    private void InitReels()
    {
        // Both reel sets are built at once; m_SpinedReels has one counter per reel.
        m_Reels_Base = new CReelTreasuresOfCleopatra[ReelsCount];
        m_Reels_Bonus = new CReelTreasuresOfCleopatra[ReelsCount];

        m_SpinedReels = new int[ReelsCount];
        for (int i = 0; i < ReelsCount; ++i)
        {
            CReelTreasuresOfCleopatra Reel_Base = BaseReel[i];
            // Each reel receives this machine and its column index, which it passes back to
            // OnSymbolFinished and OnSymbolStopped.
            Reel_Base.Init(this, i);
            Reel_Base.GetComponent<Transform>().SetParent(transform);
            // Starts each reel at a random position within the configured offset range.
            Reel_Base.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = Reel_Base;
        }


        for (int i = 0; i < ReelsCount; ++i)
        {
            CReelTreasuresOfCleopatra Reel_Bonus = BonusReel[i];
            Reel_Bonus.Init(this, i);
            Reel_Bonus.GetComponent<Transform>().SetParent(transform);
            Reel_Bonus.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = Reel_Bonus;
        }

        // Chooses the active set from the loaded bonus state.
        SetCurrentReel(m_IsBonusGameActive);
    }

    public void SetCurrentReel(bool IsBonusGameActive)
    {
        if (!IsBonusGameActive)
        {
            Debug.Log("SET BASE REELS");
            // The active set's symbols are shown and the other set's are hidden, so only one set
            // is ever visible.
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

    private void SetVisibleStatusReel(CReelTreasuresOfCleopatra[] ReelList, bool IsVisible)
    {
        foreach (CReelTreasuresOfCleopatra Reel in ReelList)
        {
            // Toggles every symbol object the reel holds, not just the visible rows.
            foreach (CSymbolTreasuresOfCleopatra Symbol in Reel.m_Symbols)
            {
                Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Create paylines
    /// </summary>
    private void InitPayLines()
    {
        // One label counter per row, all starting at zero.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for (int i = 0; i < SymbolsCount; ++i)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int LinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[LinesCount];

        for (int i = 0; i < LinesCount; ++i)
        {
            // Each configured line becomes its own payline object under this machine, indexed as
            // in PayLinesConfig.
            CPayLine m_PayLine = Instantiate(PayLineBase);
            m_PayLine.Init(this, i, LinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            m_PayLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = m_PayLine;
        }
    }

    /// <summary>
    /// Create scatter paylines
    /// </summary>
    /// <param name="_Cells"></param>
    /// <returns></returns>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        // Builds a new payline through the scatter cells found by CheckPayLines, drawn in the
        // configured scatter color.
        CPayLine m_PayLine = Instantiate(PayLineBase);
        m_PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        m_PayLine.GetComponent<Transform>().SetParent(transform);
        return m_PayLine;
    }

    /// <summary>
    /// Create symbols
    /// </summary>
    private void InitSymbols()
    {
        // Only allocates the grid; OnSymbolFinished fills it as reels stop.
        m_Symbols = new CSymbolTreasuresOfCleopatra[ReelsCount, SymbolsCount];
    }

    //---------------------------------------------- GAME FLOW ------------------------------------------------//

    /// <summary>
    /// Save current symbol state
    /// </summary>
    /// <param name="_ReelIndex"></param>
    /// <param name="_SymbolIndex"></param>
    /// <param name="_Symbol"></param>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolTreasuresOfCleopatra _Symbol)
    {
        // Symbols reported outside the visible rows are ignored.
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
            return;

        //Save spined state
        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        // Records the symbol and counts the reported rows for this reel.
        m_SpinedReels[_ReelIndex]++;

        //Check scatter state
        if (_Symbol.GetSymbolType() == ESymbolTypeTreasuresOfCleopatra.ST_SCATTER)
            ++m_ScatterCount;

        // Nothing else happens until every visible row of this reel has been reported.
        int len = m_Reels.Length;

        //Wait revial all symbols
        if (m_SpinedReels[_ReelIndex] != SymbolsCount)
            return;

        //Get current reel status
        bool isScatter = false;

        //Play spin stop sound
        for (int i = 0; i < SymbolsCount; ++i)
        {
            // Checks whether this reel shows a scatter, to choose the stop sound.
            if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeTreasuresOfCleopatra.ST_SCATTER)
            {
                isScatter = true;
                break;
            }
        }

        // Reels that will stop after this one: with five reels left to right, reel 1 leaves 3;
        // with right to left, reel 1 leaves 1.
        int reelsLeft = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? _ReelIndex : (len - _ReelIndex - 1);
        // The scatter clip plays only if enough reels remain to reach three scatters: with 5
        // reels, a first scatter on reel 1 gives 1 + 3 >= 3 and plays Scatters[0].
        AudioClip clip = (isScatter && ((m_ScatterCount + reelsLeft) >= 3)) ? Scatters[m_ScatterCount - 1] : ReelStop;
        m_Audio.PlayOneShot(clip);

        //Start wait delay sound
        if (m_CanContinueSpin && (m_ScatterCount >= 2) && (reelsLeft > 0))
        {
            // After the stop or scatter clip ends, the tension sound ReelSpinBonus replaces it.
            StartCoroutine(DelayAction(clip.length, () =>
            {
                m_Audio.Stop();
                m_Audio.PlayOneShot(ReelSpinBonus);
            }));

            //Set scatter reels spins settings
            float _SpinTime = ScatterSpinTime;
            // Each remaining reel spins longer than the one before it: with ScatterSpinTime 1.5
            // they get 1.5, 2.25 and 3.0 seconds.
            for (int i = 1; i <= reelsLeft; i++)
            {
                m_Reels[(CheckType == ECheckPayLinesType.CPT_RightToLeft) ? (_ReelIndex - i) : (_ReelIndex + i)].ContinueSpin(_SpinTime, ScatterSpinSpeed);
                _SpinTime += ScatterSpinTime / 2;
            }
            // Only the first reel that reaches two scatters triggers the extension.
            m_CanContinueSpin = false;
        }
    }

    /// <summary>
    /// Check current symbol state
    /// </summary>
    /// <param name="_ReelIndex"></param>
    /// <param name="_SymbolIndex"></param>
    /// <param name="_Symbol"></param>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolTreasuresOfCleopatra _Symbol)
    {
        //Decrement spined symbols counter
        --m_SpinedSymbolsCount;
        //All symbols stoped
        if (m_SpinedSymbolsCount <= 0)
        {
            // Runs once the last moving symbol reports in.
            m_Audio.Stop(); //If it wasn't yet
            // Scoring waits for the last stop sound, then hides the stop button.
            StartCoroutine(DelayAction(ReelStop.length, () =>
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }

    /// <summary>
    /// Callback on hide bonus panel
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        // Copied because m_IsBonusGameActive is overwritten on the next line.
        var BonusGameState = _IsBonusGameActive;
        // The bonus stays active unless the panel reports it finished.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;

        //If game is finished start last win effect
        if (_IsBonusGameFinished)
        {
            // Marks the round so the next take or risk close can show a video ad.
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeTreasuresOfCleopatra.ST_INVALID);
            // Starts the blinking Take/Risk prompt for the bonus total.
            PlayWaitingTakeWon();
        }
        //Start bonus game spin
        else if (BonusGameState)
        {
            // Bonus spins start after the delay from CheckBonusGameIcon.
            float delayTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(delayTime, () =>
            {
                StartSpin();
            }));
        }
        //Start normal game spin
        else
        {
            // Neither finished nor active: spin again directly.
            StartSpin();
        }
    }

    //Risk
    public void OnRiskGameCardSelected()
    {
        // Take and Risk are locked while a risk card is being resolved.
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true;

        //Risk game lost
        if (_Result == ERiskResult.RR_Lost)
        {
            // On a loss the win is cleared and saved, and only the close button stays.
            TakeButton.interactable = false;
            RiskButton.gameObject.SetActive(false);
            CloseRiskButton.gameObject.SetActive(true);
            m_WinSum = 0;
            WinText.text = m_WinSum.ToString();
            SetTournamentsWin(m_WinSum);
            SavePlayerStates();
            m_Audio.PlayOneShot(RiskLost);
            return;
        }
        // A dead heat keeps the win, and Take becomes available again.
        TakeButton.interactable = true;
        PlayWaitingTakeWon();

        //Risk game win
        if (_Result != ERiskResult.RR_DeadHeat) {
            // A won gamble doubles the win: 40 becomes 80.
            m_WinSum = m_WinSum * 2;
            WinText.text = m_WinSum.ToString();
            SetTournamentsWin(m_WinSum);
            SavePlayerStates();
            m_Audio.PlayOneShot(RiskWon);
        }
    }
    public void OnRiskGameHided()
    {
        // Credits and tournament limits are checked again after the risk panel closes.
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Act on exit to lobby
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        // Banners are shut down before the scene changes.
        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            //Shutdown banners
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
            //Shutdown banners
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            // Records which slot scene to return to from the free credits scene.
            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
        }));
    }
    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () =>
        {
            //Shutdown banners
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// Increment current active payline
    /// </summary>
    public void IncActivePayLines()
    {
        // SetActivePayLinesCount rejects counts outside 1 to the number of paylines, and clicks
        // inside the debounce window.
        SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }

    /// <summary>
    /// Decrement current active payline
    /// </summary>
    public void DecActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }

    /// <summary>
    /// Increment current bet line index
    /// </summary>
    public void IncBetLine()
    {
        // SetBetLineIndex rejects indices outside BetLineConfig, and clicks inside the debounce
        // window.
        SetBetLineIndex(m_BetLineIndex + 1);
    }

    /// <summary>
    /// Decrement current bet line index
    /// </summary>
    public void DecBetLine()
    {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    public void OnCheatBonusButtonClick()
    {
        // Debug shortcut: opens the bonus panel with a single spin.
        m_BonusSpinCount = 1;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
        if (m_IsTournamentActive && !m_IsBonusGameActive)
        {
            // In a tournament the tournament UI is hidden when a bonus round starts.
            m_TournamentGame.SetUIVisible(false, true);
        }
        // Set after ShowPanel so the panel receives the state from before this click.
        m_IsBonusGameActive = true;
    }

    public void OnCheatSwitchEffectButtonClick() {
        // Toggles the debug panel.
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    //ClickCallBack
    public void OnInfoButtonClick()
    {
        //Check if buttons enabled
        if (!IsButtonClickEnabled()) {
            return;
        }

        // The win display is cleared before the info menu opens.
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        //Hide all won effect before open info menu
        HideAllWonEffects();
        m_MenuInfo.ShowInfoMenu();
        TryUpdateMenuInfo();

        m_ButtonsAudio.PlayOneShot(InfoClose);
    }
    public void OnAutoButtonClick()
    {
        //Check if buttons enabled
        if (!IsButtonClickEnabled()) {
            return;
        }

        // Only sets the flag; CheckPayLines and HideWonEffect read it to take the win and start
        // the next spin after AutoSpinTimeout.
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
        //Check if buttons enabled
        if (!IsButtonClickEnabled()) {
            return;
        }

        m_IsAutoSpin = false;
        // If wins are still on display, Take and Risk come back so the player can settle them.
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
    public void OnTakeButtonClick()
    {
        //Check if buttons enabled
        if (!IsButtonClickEnabled()) {
            return;
        }

        // Taking a win while the risk panel is open closes that panel first.
        if (m_IsRiskGameActive) {
            OnCloseRiskButtonClick();
        }

        // Stops the blinking prompt before the buttons are hidden.
        StopWaitingEfect();
        TakeButton.gameObject.SetActive(false);
        RiskButton.gameObject.SetActive(false);
        TakeWin();
        // Shows a video only if a bonus round has just finished.
        TryShowVideoAds();
    }
    public void OnRiskButtonClick()
    {
        // Marks the risk game active, which locks the bet controls through UpdateBetLineControls.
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

        // Hides the risk panel and resets Take and Risk to hidden but clickable for the next win.
        m_RiskGame.HidePanel();
        RiskButton.gameObject.SetActive(false);
        RiskButton.interactable = true;
        CloseRiskButton.gameObject.SetActive(false);
        TakeButton.gameObject.SetActive(false);
        TakeButton.interactable = true;
        TryShowVideoAds();
    }

    //-------------------------------------------------MACHINE LOGIC---------------------------------//

    /// <summary>
    /// Pickup current win sum 
    /// </summary>
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // The win is added even when zero; the sound, score and reset below run only for a
        // positive win.
        m_Credits = m_Credits + m_WinSum;
        // The sound, score and reset run only for a positive win.
        if (m_WinSum > 0)
        {
            m_Audio.PlayOneShot(TakeWon);

            //Update UI
            CreditsText.text = m_Credits.ToString();

            // In a tournament the win taken is also added to the score.
            AddTournamentsScore(m_WinSum);

            //Reset win
            m_WinSum = 0;
            WinText.text = m_WinSum.ToString();
            SetTournamentsWin(m_WinSum);

            //Save state
            SavePlayerStates();
        }

        // After the win is taken, the bet may shrink to fit the credits or the game may end.
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Check credits after spin, if player not have credits lose and game finished
    /// </summary>
    /// <returns></returns>
    private bool CheckCredits()
    {
        // In a tournament the credit check always passes.
        if (m_IsTournamentActive)
        {
            return true;
        }
        //Check if possible to bet
        bool IsCanBet = false;
        // A pending win counts toward what can be bet.
        var allCredits = m_Credits + m_WinSum;

        // Lowers the bet index until the stake fits, stopping at index 0: if BetLineConfig were
        // {1, 2, 5} with 20 lines and 30 credits, index 2 (100) and index 1 (40) fail and index 0
        // is kept.
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if ((i == 0) || ((GetBetByIndex(i) * m_ActivePayLinesCount) <= allCredits))
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Then lowers the line count until the stake fits; with bet 1 and 30 credits, 20 lines
        // (20) already fits. If no count from the current one down to 1 fits, the player cannot
        // bet.
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if ((GetBet() * i) <= allCredits)
            {
                m_ActivePayLinesCount = i;
                IsCanBet = true;
                break;
            }
        }

        //Update bet lines state
        UpdateBetLineControls();

        //Player not credits to bet
        if (!IsCanBet)
        {
            // Not even one line at the chosen bet is affordable, so the game ends.
            GameOver();
            return false;
        }

        return true;
    }


    /// <summary>
    /// Отображение завершения игры
    /// </summary>
    public void GameOver()
    {
        //Disable all button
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
        // Normal play shows the game-over menu; a tournament shows its final score.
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
    /// Установка активного количества paylines
    /// </summary>
    /// <param name="_Count"> Количество </param>
    private void SetActivePayLinesCount(int _Count)
    {
        //Check if buttons enabled
        if (!IsButtonClickEnabled()) {
            return;
        }

        // Counts outside 1 to the number of paylines are ignored.
        if ((_Count >= 1) && (_Count <= m_PayLines.Length))
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();
            // The old lines are hidden first so that lowering the count leaves none of them drawn.
            for (int i = 0; i < m_ActivePayLinesCount; ++i)
            {
                m_PayLines[i].HideLine();
            }

            m_ActivePayLinesCount = _Count;

            for (int i = 0; i < m_ActivePayLinesCount; ++i)
            {
                // Shows each newly active line, passing whether the info menu is open.
                m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
            }

            UpdateBetLineControls();
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(Lines);
            SavePlayerStates();
        }
    }

    /// <summary>
    /// Установка текущей ставки
    /// </summary>
    /// <param name="_Index"> Индекс </param>
    private void SetBetLineIndex(int _Index)
    {
        //Check if buttons enabled
        if (!IsButtonClickEnabled()) {
            return;
        }

        // Indices outside BetLineConfig are ignored.
        if ((_Index >= 0) && (_Index < BetLineConfig.Length))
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
    /// Обновление информации о ставках на слоте
    /// </summary>
    private void UpdateBetLineControls()
    {
        // Refreshes the stake, line and bet texts, then enables each control only if it is allowed
        // now.
        int AllBet = GetBet() * m_ActivePayLinesCount;

        BetText.text = AllBet.ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        // Raising lines or the bet needs a next value and a stake that the credits alone cover; a
        // pending win does not count here.
        bool IsIncLineEnabled = (m_ActivePayLinesCount < m_PayLines.Length) && ((GetBet() * (m_ActivePayLinesCount + 1)) <= m_Credits);
        bool IsIncBetLineEnabled = (m_BetLineIndex < BetLineConfig.Length - 1) && ((GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount) <= m_Credits);
        // Bets can change only while the reels are idle and no auto spin, bonus round, win
        // display, risk game or untaken win is in progress.
        bool IsCanChange = (!m_IsAutoSpin) && (!m_IsBonusGameActive) && (!m_IsWonEffectEnabled) && (!m_IsRiskGameActive) && (m_SpinedSymbolsCount <= 0) && (m_WinSum == 0);
        IncLinesButton.interactable = IsCanChange && IsIncLineEnabled;
        IncBetLineButton.interactable = IsCanChange && IsIncBetLineEnabled;
        DecLinesButton.interactable = IsCanChange && (m_ActivePayLinesCount > 1);
        DecBetLineButton.interactable = IsCanChange && (m_BetLineIndex > 0);

        //Hide lines
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
        {
            // Lines beyond the active count are kept hidden.
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Set base slot ui (lines, bets and credits)
    /// </summary>
    /// <param name="_IsVisible"></param>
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

        // When the base UI is hidden, every payline is hidden as well.
        if (!_IsVisible) {
            for (int i = 0; i < m_PayLines.Length; ++i)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    private void TryUpdateMenuInfo()
    {
        //If menu active update
        if (m_MenuInfo.isActiveAndEnabled)
        {
            // Only an open info menu is refreshed with the new bet and line count.
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Конвертирование из лоикических координат в матричные
    /// </summary>
    /// <param name="_Coord"> Логические координаты </param>
    /// <returns></returns>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Centers the grid on the origin using integer halves: with 5 reels, column 0 maps to (0 -
        // 2) * 1.4 = -2.8 and column 2 to 0.
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Получить левый offset позиции надписи выигрыша symbola
    /// </summary>
    /// <param name="_SymbolIndex"> Индекс Symbola </param>
    /// <returns> Позиция </returns>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        // Each label step is a fifth of the cell height.
        float offset = CellSize.y / LabelOnSymbol;
        // Each call advances this row's counter, so later labels on the row get new positions.
        int offsetCount = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        if ((offsetCount % 2) != 0)
        {
            // Odd counts become negative: 1 becomes -2 and 3 becomes -4.
            offsetCount = (-1) * offsetCount - 1;
        }

        // Counts 0, 1, 2, 3, 4 give steps 0, -1, 1, -2, 2, so labels alternate below and above the
        // row center.
        return (offsetCount / 2) * offset;
    }

    /// <summary>
    /// Получить правый offset позиции надписи выигрыша symbola
    /// </summary>
    /// <param name="_SymbolIndex"> Индекс Symbola </param>
    /// <returns> Позиция </returns>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float offset = CellSize.y / LabelOnSymbol;
        // The same sequence as the left side, kept separately for right-side labels.
        int offsetCount = m_RightLabelPositionYOffsets[_SymbolIndex]++;
        if ((offsetCount % 2) != 0)
        {
            offsetCount = offsetCount * (-1) - 1;
        }

        return (offsetCount / 2) * offset;
    }

    //-----------------------------------------------------------LOGIC-------------------------------------//

    private void CheckPayLines()
    {
        // Every payout in a bonus round is tripled.
        int WinMultiplier = (!IsBonusGameActive()) ? 1 : 3;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        // Rebuilds the won lines from scratch for this spin.
        m_WonLines.Clear();

        //1) Check pay lines
        for (int i = 0; i < m_ActivePayLinesCount; ++i)
        {
            //Reset temp lists
            List<int> SymbolsIndex = new List<int>();
            // Per line: the matched run, and separately the run of leading wilds, each as
            // positions in the line and their symbols.
            List<CSymbolTreasuresOfCleopatra> Symbols = new List<CSymbolTreasuresOfCleopatra>();
            List<int> SymbolsWildIndex = new List<int>();
            List<CSymbolTreasuresOfCleopatra> SymbolsWild = new List<CSymbolTreasuresOfCleopatra>();

            // Cells are (reel, row) pairs; right-to-left machines read them from the last cell
            // back.
            Vector2[] PayLineCells = PayLinesConfig.GetLineCells(i);

            //Find start column index
            int ReelIndexStart = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? (PayLineCells.Length - 1) : 0;

            bool IsWild = false;

            // The first symbol of the run; it is replaced by each later non-wild symbol, so at the
            // end it holds the combo's paying type.
            CSymbolTreasuresOfCleopatra SymbolStart = m_Symbols[(int)(PayLineCells[ReelIndexStart].x), (int)(PayLineCells[ReelIndexStart].y)];
            ESymbolTypeTreasuresOfCleopatra PrevSymbolType = SymbolStart.GetSymbolType();
            // A leading wild does not fix the combo type; ST_INVALID means any non-wild symbol may
            // still start it.
            ESymbolTypeTreasuresOfCleopatra PrevNormalSymbolType = (PrevSymbolType != ESymbolTypeTreasuresOfCleopatra.ST_WILD) ? PrevSymbolType : ESymbolTypeTreasuresOfCleopatra.ST_INVALID;

            SymbolsIndex.Add(ReelIndexStart);
            Symbols.Add(SymbolStart);

            // A leading wild starts the wild run and marks the line as containing a wild.
            if (PrevSymbolType == ESymbolTypeTreasuresOfCleopatra.ST_WILD)
            {
                SymbolsWildIndex.Add(ReelIndexStart);
                SymbolsWild.Add(SymbolStart);
                IsWild = true;
            }

            //Available all symbols in this pay line
            for (int j = 1; j < PayLineCells.Length; ++j)
            {
                //Select reel index to machine type
                int ReelCorrectedIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? (ReelIndexStart - j) : j;

                // Checks the next cell in the machine's direction.
                CSymbolTreasuresOfCleopatra Symbol = m_Symbols[(int)(PayLineCells[ReelCorrectedIndex].x), (int)(PayLineCells[ReelCorrectedIndex].y)];
                ESymbolTypeTreasuresOfCleopatra SymbolType = Symbol.GetSymbolType();

                // A scatter ends the run, and a line whose combo type is scatter never extends
                // past its first cell.
                if (SymbolType == ESymbolTypeTreasuresOfCleopatra.ST_SCATTER || PrevNormalSymbolType == ESymbolTypeTreasuresOfCleopatra.ST_SCATTER)
                    break;

                //Prev symbol not wild, start combo 
                if ((PrevNormalSymbolType != ESymbolTypeTreasuresOfCleopatra.ST_INVALID) &&
                     (PrevNormalSymbolType != SymbolType) &&
                     (SymbolType != ESymbolTypeTreasuresOfCleopatra.ST_WILD))
                    break;

                //Save prev symbol type to combo
                if (SymbolType != ESymbolTypeTreasuresOfCleopatra.ST_WILD)
                {
                    // The first non-wild symbol sets the combo type; later ones must match it or
                    // be wild.
                    PrevNormalSymbolType = SymbolType;
                    SymbolStart = Symbol;
                }
                else
                {
                    // Any wild in the run doubles the normal payout below.
                    IsWild = true;
                }

                SymbolsIndex.Add(ReelCorrectedIndex);
                Symbols.Add(Symbol);

                //Save wild combo data
                if ((SymbolsWildIndex.Count == j) && (SymbolType == ESymbolTypeTreasuresOfCleopatra.ST_WILD))
                {
                    // The wild run grows only while every position so far has been wild (its
                    // length equals j); the first non-wild clears it for good.
                    SymbolsWildIndex.Add(ReelCorrectedIndex);
                    SymbolsWild.Add(Symbol);
                }
                else
                {
                    SymbolsWildIndex.Clear();
                    SymbolsWild.Clear();
                }

                PrevSymbolType = SymbolType;
            }

            // For example W W A A B: the run is 4 long with type A, the line contains a wild, and
            // the leading wild run is 2.
            int WonCount = SymbolsIndex.Count;
            int MinWonCount = SymbolStart.GetMinSize();
            int WildWonCount = SymbolsWildIndex.Count;
            // With no wild run, the wild limit stays at the reel count so a count of zero cannot
            // pay.
            int WildMinWonCount = GetReelsCount();
            if (WildWonCount != 0)
                WildMinWonCount = SymbolsWild[0].GetMinSize();

            //Sum >= then min size start show win effect
            if ((WonCount >= MinWonCount) || (WildWonCount >= WildMinWonCount))
            {
                // A run containing any wild pays double.
                int WinMultiplierSingle = IsWild ? 2 : 1;
                // For example, if A pays 10 for 4, the bet is 2 and the line has a wild, the base
                // game pays 10 * 2 * 2 * 1 = 40.
                int WonSum = SymbolStart.GetCost(WonCount) * GetBet() * WinMultiplierSingle * WinMultiplier;
                int WildWonSum = 0;
                if (WildWonCount != 0)
                    WildWonSum = SymbolsWild[0].GetCost(WildWonCount) * GetBet() * WinMultiplier;

                // The larger of the combo and wild-run payouts is kept; a tie goes to the wild
                // run. An all-wild line uses the wild cost in both sums, so the doubled combo sum
                // wins whenever that cost is positive.
                if (WonSum > WildWonSum)
                {
                    float showTimer = WonEffectTime;
                    EWonType WonType = EWonType.WT_BASE;
                    // Chooses the clip, display time and effect type by run length, using the
                    // thresholds set on the fields.
                    AudioClip WonClip = IconsWonShort[(int)SymbolStart.GetSymbolType()];

                    if (WonCount > ShortWonEffectIconCount && WonCount < ExtraWonEffectIconCount)
                    {
                        showTimer = WonEffectTime;
                        WonType = EWonType.WT_BASE;
                        WonClip = IconsWonMiddle[(int)SymbolStart.GetSymbolType()];
                    }
                    else if (WonCount >= ExtraWonEffectIconCount)
                    {
                        showTimer = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        WonClip = IconsWonLong[(int)SymbolStart.GetSymbolType()];
                    }

                    // Grays the board once, before the first won line of this check is added.
                    SetGreyscaleIconMode();

                    //Start win effect
                    foreach (var symbol in Symbols)
                    {
                        symbol.ShowWonEffect(WonType);
                    }

                    // The won line keeps its sum, payline, positions, symbols, time, type and clip
                    // for the display cycle.
                    m_WonLines.Add(new CWonLineTreasuresOfCleopatra(WonSum, m_PayLines[i], SymbolsIndex, Symbols, showTimer, WonType, m_Audio, WonClip));
                    m_WinSum += WonSum;
                }
                else
                {
                    SetGreyscaleIconMode();

                    //Start wild effect
                    AudioClip WonWildClip = IconsWonShort[(int)(ESymbolTypeTreasuresOfCleopatra.ST_WILD)];

                    if (WildWonCount > ShortWonEffectIconCount && WildWonCount < ExtraWonEffectIconCount)
                    {
                        WonWildClip = IconsWonMiddle[(int)ESymbolTypeTreasuresOfCleopatra.ST_WILD];
                    }
                    else if (WildWonCount >= ExtraWonEffectIconCount)
                    {
                        WonWildClip = IconsWonLong[(int)ESymbolTypeTreasuresOfCleopatra.ST_WILD];
                    }

                    foreach (var symbol in Symbols)
                    {
                        symbol.ShowWonEffect(EWonType.WT_BASE);
                    }

                    // The wild-run result uses only the leading wild run and always shows as
                    // WT_BASE.
                    m_WonLines.Add(new CWonLineTreasuresOfCleopatra(WildWonSum, m_PayLines[i], SymbolsWildIndex, SymbolsWild, WonEffectTime, EWonType.WT_BASE, m_Audio, WonWildClip));
                    m_WinSum += WildWonSum;
                }
            }
        }

        //2) Check scatter
        List<Vector2> ScatterCells = new List<Vector2>();
        List<int> SymbolsScatterIndex = new List<int>();
        List<CSymbolTreasuresOfCleopatra> SymbolsScatter = new List<CSymbolTreasuresOfCleopatra>();

        // Scatters pay anywhere on the grid, so every cell is scanned column by column.
        byte ScatterIconCount = 0;
        //Check all symbols
        for (int x = 0; x < ReelsCount; ++x)
        {
            for (int y = 0; y < SymbolsCount; ++y)
            {
                CSymbolTreasuresOfCleopatra Symbol = m_Symbols[x, y];
                //Find scatter symbols
                if (Symbol.GetSymbolType() != ESymbolTypeTreasuresOfCleopatra.ST_SCATTER)
                    continue;

                ScatterCells.Add(new Vector2(x, y));
                SymbolsScatter.Add(Symbol);
                // Scatter positions are numbered 0, 1, 2 in the order found.
                SymbolsScatterIndex.Add(ScatterIconCount++);
            }
        }

        //Start scatter effect
        if ((SymbolsScatter.Count > 0) && (SymbolsScatter[0].GetMinSize() <= ScatterIconCount))
        {
            // Pays once the scatter count reaches the scatter's minimum size.
            SetGreyscaleIconMode();

            CPayLine ScatterLine = CreateScatterLine(ScatterCells);
            // Scatters pay on the total stake: a cost of 5 with bet 2 on 20 lines gives 5 * 2 * 20
            // = 200 in the base game.
            int LineSum = SymbolsScatter[0].GetCost(ScatterIconCount) * GetBet() * m_ActivePayLinesCount * WinMultiplier;
            AudioClip WonScatterClip = (ScatterIconCount < 3) ? IconsWonScatter : IconsWonScatterLong;

            // Three or more scatters make a WT_SCATTER line; when it finishes showing,
            // HideWonEffect opens or extends the bonus round.
            if (ScatterIconCount >= 3)
            {
                // Take and Risk stay locked because the bonus round follows this win.
                m_WonLines.Add(new CWonLineTreasuresOfCleopatra(LineSum, ScatterLine, SymbolsScatterIndex, SymbolsScatter, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, WonScatterClip));
                //Disabled auto spin for scatter bonus game
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                // Fewer scatters pay like a normal win, and their symbols get the base effect
                // directly.
                m_WonLines.Add(new CWonLineTreasuresOfCleopatra(LineSum, ScatterLine, SymbolsScatterIndex, SymbolsScatter, ScatterEffectTime, EWonType.WT_BASE, m_Audio, WonScatterClip));
                foreach (var symbol in SymbolsScatter)
                {
                    symbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }

            m_WinSum += LineSum;
        }

        // The total is shown and saved before any early return below.
        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        //Auto save progress
        SavePlayerStates();

        // Outside a tournament, a failed credit check ends the game here.
        if ((!m_IsTournamentActive) && !CheckCredits())
        {
            return;
        }
        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }
        // With no wins and a tournament that cannot continue, nothing more happens.
        if ((m_WonLines.Count == 0) && (!CheckTournamentsGame()))
        {
            return;
        }
        // Manual play can spin again right away; Auto is hidden until the next spin shows it.
        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // Wins are shown first; Take and Risk appear only in manual play.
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
        //Continue bonus game
        else if (m_IsBonusGameActive)
        {
            // A bonus spin with no wins moves on to the next spin or the end of the round.
            float delayTime = CheckBonusGameIcon();
            //Force start spin
            StartCoroutine(DelayAction(delayTime, () =>
            {
                OnBonusEffectFinished();
            }));
        }
        //Auto spin
        else
        {
            if (m_IsAutoSpin)
            {
                // An auto spin with no wins settles at once and spins again after AutoSpinTimeout.
                TakeWin();
                StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                {
                    StartSpin();
                }));
            }
        }
    }

    private void SetGreyscaleIconMode() {
        // Runs only in grayscale mode and only while no won line has been added in this check.
        if ((m_CheatEffectType != EEffectType.ET_Grayscale) || (m_WonLines.Count != 0)) {
            return;
        }

        CSymbolTreasuresOfCleopatra[,] Icons = m_Symbols;
        int rezX = Icons.GetLength(0);
        int rezY = Icons.GetLength(1);
        for (int i = 0; i < rezX; i++)
        {
            for (int j = 0; j < rezY; j++)
            {
                CSymbolTreasuresOfCleopatra icon = Icons[i, j];
                // Cells not yet filled by a stopped reel are skipped.
                if (icon != null)
                {
                    icon.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Start show win effect
    /// </summary>
    private void ShowAllWonEffects()
    {
        // Starts the cycle at the first won line with a fresh timer.
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0f;
        m_WonLinesIndex = 0;
        if (m_IsBonusGameActive)
        {
            // Bonus music pauses while wins are shown.
            m_BonusBackAudio.Pause();
        }

        // Only the first line is shown here; Update and HideWonEffect show the rest in turn.
        ShowWonEffect();
    }

    /// <summary>
    /// Hide all win effects
    /// </summary>
    private void HideAllWonEffects()
    {
        // Stops any win sound, resets every payline and symbol, then hides every won line's
        // effect.
        if (m_Audio.isPlaying) {
            m_Audio.Stop();
        }

        //Hide paylines effect
        foreach (var payLine in m_PayLines)
        {
            payLine.HideOutLines();
            payLine.SetLabelBaseColor();
        }

        //Hide symbols effect
        CSymbolTreasuresOfCleopatra[,] Icons = m_Symbols;
        int rezX = Icons.GetLength(0);
        int rezY = Icons.GetLength(1);
        for (int i = 0; i < rezX; i++)
        {
            for (int j = 0; j < rezY; j++)
            {
                // Null cells (before the first spin) are skipped.
                CSymbolTreasuresOfCleopatra icon = Icons[i, j];
                if (icon != null)
                {
                    icon.SetBaseColor();
                    icon.HideWonEffect();
                }
            }
        }

        // Null when a resumed bonus spin starts during Init.
        if (m_WonLines != null) {
            //Hide wonfx
            foreach (var wonLine in m_WonLines)
            {
                wonLine.HideWonEffect(false);
            }
        }
    }

    /// <summary>
    /// Multy win effect
    /// </summary>
    private void ShowWonEffect()
    {
        // Darkens the board, then shows one won line for its own time on the first pass, or for
        // WonEffectShowSecondTime after that.
        SetDarkColor();
        var WonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = WonLine.GetShowTime();

        if (!m_IsWonEffectShowFirstTime)
        {
            m_EffectTimeout = WonEffectShowSecondTime;
        }

        // A scatter line first clears every symbol's win effect; this loop has no null check, so
        // the grid must be full.
        if (WonLine.IsScatter())
        {
            CSymbolTreasuresOfCleopatra[,] Icons = m_Symbols;
            int rezX = Icons.GetLength(0);
            int rezY = Icons.GetLength(1);
            for (int i = 0; i < rezX; i++)
            {
                for (int j = 0; j < rezY; j++)
                {
                    Icons[i, j].HideWonEffect();
                }
            }
        }
        // Tells the line whether this is the first pass.
        WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Multy win effect
    /// </summary>
    private void HideWonEffect()
    {
        //Prepare time
        m_WonEffectTime = 0;
        // Read before moving on, so it describes the line that just ended; the scatter line is
        // always last.
        bool IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        //Hide current line
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        // Moves to the next line, or ends the cycle once all have been shown.
        ++m_WonLinesIndex;

        //Show next lines
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            // More lines remain: show the next one.
            ShowWonEffect();
            return;
        }

        //Stop win effect
        m_IsWonEffectEnabled = false;
        // Holds the flag's value before the reset, so it is true only when the pass that just
        // ended was the first.
        var wasSecondTime = m_IsWonEffectShowFirstTime;
        m_IsWonEffectShowFirstTime = false;

        m_WonLinesIndex = 0;
        foreach (var PayLine in m_PayLines)
        {
            PayLine.HideOutLines();
            PayLine.SetLabelBaseColor();
        }

        //Resume bonus game music
        if (m_IsBonusGameActive)
        {
            // Bonus music resumes after the cycle.
            m_BonusBackAudio.Play();
        }

        // A scatter line ends the cycle by opening the bonus panel.
        if (IsScatter)
        {
            SetDarkColor();

            //Start bonus game
            if (!m_IsBonusGameActive)
            {
                // A new bonus round gets BonusSpinCount spins; during a round they are added, so 3
                // left plus 10 gives 13.
                m_BonusSpinCount = BonusSpinCount;
            }
            else
            {
                //Add new bonus spins
                m_BonusSpinCount += BonusSpinCount;
            }
            // The panel receives the bonus state from before it changes to active below.
            m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
            if (m_IsTournamentActive && !m_IsBonusGameActive)
            {
                m_TournamentGame.SetUIVisible(false, true);
            }
            //Change state bonus game
            m_IsBonusGameActive = true;
            //Auto save progress
            SavePlayerStates();
        }
        else
        {
            //Continue bonus game
            if (m_IsBonusGameActive)
            {
                // Other bonus wins continue the round.
                float delayTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(delayTime, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            //Auto spin
            else
            {
                if (m_IsAutoSpin)
                {
                    // Auto spin takes the win and spins again only if the tournament, if any, can
                    // continue.
                    TakeWin();
                    if (CheckTournamentsGame()) {
                        StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                        {
                            StartSpin();
                        }));
                    }
                }
                else
                {
                    // Manual play repeats the cycle at the shorter pace until the player takes or
                    // risks.
                    ShowAllWonEffects();
                    // The blinking Take/Risk prompt starts only after the first pass.
                    if (wasSecondTime)
                    {
                        PlayWaitingTakeWon();
                    }
                }

            }
        }
    }

    /// <summary>
    /// Установка темных оттенков символов барабанов
    /// </summary>
    private void SetDarkColor()
    {
        // Symbols darken only in grayscale mode; payline labels always darken.
        if (m_CheatEffectType == EEffectType.ET_Grayscale) {
            CSymbolTreasuresOfCleopatra[,] Icons = m_Symbols;
            int rezX = Icons.GetLength(0);
            int rezY = Icons.GetLength(1);
            for (int i = 0; i < rezX; i++)
            {
                for (int j = 0; j < rezY; j++)
                {
                    Icons[i, j].SetDarkColor();
                }
            }
        }

        foreach (var payLine in m_PayLines)
        {
            payLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Hide bonus game
    /// </summary>
    private void FinishBonusGame()
    {
        // Opens the panel as finished; its callback reaches OnHidedBonusPanel, which ends the
        // bonus state.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        // Clears the spin count and offers Take and Risk for the bonus total.
        m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Delay action 
    /// </summary>
    /// <param name="_DeltaTime"></param>
    /// <param name="_Callback"></param>
    /// <returns></returns>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        // Runs the callback on the main thread after the delay, while this component lives.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    //------------------------------------------------BONUS GAME ----------------------------------------//

    /// <summary>
    /// Save bonus game progress
    /// </summary>
    private float CheckBonusGameIcon()
    {
        //Save progress
        SavePlayerStates();

        // Always returns zero, so callers delay their next step by no more than the coroutine's
        // own wait.
        return 0f;
    }

    private void OnBonusEffectFinished()
    {
        // Ends the round when no spins remain, otherwise spins again.
        if (m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
        }
        else
        {
            StartSpin();
        }
    }

    private void PlayWaitingTakeWon()
    {
        // Enables Take and Risk and starts the blinking prompt.
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            float _delta = 0;
            int count = 4;
            for (var i = 0; i < count; i++)
            {
                // Four steps over PlayWaitingEffectTime: with 2 s they run at 0, 0.5, 1.0 and 1.5
                // s.
                _delta = PlayWaitingEffectTime / count * i;
                // Even steps show Take lit and Risk dim, odd steps the reverse.
                bool IsTakeEnabled = ((i % 2) == 0);
                StartCoroutine(DelayAction(_delta, () =>
                {
                    SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
                }));
            }
            m_Audio.PlayOneShot(WaitingTakeWon);
            // Starts itself again every PlayWaitingEffectTime until StopWaitingEfect clears the
            // flag.
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () =>
            {
                PlayWaitingEffect();
            }));
        }
    }

    private void StopWaitingEfect() {
        // The sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite does
        // nothing once the flag is false; pending sprite coroutines are not stopped but do nothing
        // after that.
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled) {
        // Ignored when the prompt is off, so stray toggle coroutines cannot change the sprites.
        if (m_IsWaitingEnabled)
        {
            TakeButton.image.sprite = (_IsTakeEnabled) ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = (_IsRiskEnabled) ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    /// <summary>
    /// Save current player state
    /// </summary>
    public override void SavePlayerStates()
    {
        // Normal play writes the bonus state to ObscuredPrefs and the stats to UserManager.
        if (!m_IsTournamentActive)
        {
            //Save current state
            ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
            ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
            ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);

            ObscuredPrefs.Save();

            // Credits are passed to SaveUserStates rather than set on their own.
            UserManager.Instance.SetLinesCount(m_ActivePayLinesCount);
            UserManager.Instance.SetBetIndex(m_BetLineIndex);
            UserManager.Instance.SetWinSum(m_WinSum);
            UserManager.Instance.SaveUserStates(m_Credits);
        }
        else
        {
            // A tournament saves its own win and bonus state through the tournament game.
            m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
        }
    }

    /// <summary>
    /// Load saved player state, if all key not exist than under default settings
    /// </summary>
    private void LoadPlayerStates()
    {
        // A missing key reads as false, which means normal play.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            m_Credits = (!ObscuredPrefs.HasKey("Credits"))
               ? DefaultCredits
               : ObscuredPrefs.GetInt("Credits");

            // The line count always starts at UserManager's MaxLines, not at a saved value.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;

            m_BetLineIndex = (!ObscuredPrefs.HasKey("BetIndex"))
                ? DefaultBetIndex
                : ObscuredPrefs.GetInt("BetIndex");

            m_WinSum = (ObscuredPrefs.HasKey("WinSum"))
               ? ObscuredPrefs.GetInt("WinSum")
               : 0;

            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive")
               ? ObscuredPrefs.GetBool("IsBonusGameActive")
               : false;

            // Each missing key falls back to its default: -1 icon, 0 spins, no bonus, no win.
            m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType")
                ? -1
                : ObscuredPrefs.GetInt("BonusIconType");

            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount")
                ? ObscuredPrefs.GetInt("BonusSpinCount")
                : 0;
        }
        else
        {
            // A tournament starts with default credits, bet index 0 and its own bet, win and bonus
            // state.
            CCurrentTournamentData Tournament = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;

            m_ActivePayLinesCount = UserManager.Instance.MaxLines;

            m_BetLineIndex = 0;

            // The tournament bet replaces the per-line bets from BetLineConfig.
            m_TournamentBet = Tournament.m_Bet;

            m_WinSum = Tournament.m_WinSum;

            m_IsBonusGameActive = Tournament.m_IsBonusGameActive;

            m_BonusIconType = Tournament.m_BonusIconType;

            m_BonusSpinCount = Tournament.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(
                Tournament.m_ID,
                Tournament.m_Score,
                Tournament.m_SpinCount,
                Tournament.m_TimeLeft
            );
        }
    }

    private void TryShowVideoAds()
    {
        //Show video (if necessary)
        if (m_WasBonusGamePlaing)
        {
            // Clearing the flag means a video is shown at most once per finished bonus round.
            m_WasBonusGamePlaing = false;
            if (m_AdsSystem != null)
            {
                m_AdsSystem.ShowVideo();
            }
        }
    }

    private bool IsButtonClickEnabled()
    {
        // Refuses clicks during the debounce window; it starts at zero, so clicks in the first 0.3
        // s after loading are refused too.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }
        // An accepted click restarts the window.
        m_ButtonDisabledTimeout = 0;
        return true;
    }

    private void SetTournamentsWin(int _Win)
    {
        // Forwards the current win to the tournament game when one is active.
        if (m_IsTournamentActive)
        {
            m_TournamentGame.SetWin(_Win);
        }
    }

    private void AddTournamentsScore(int _Score)
    {
        // Adds to the tournament score only when a tournament is active.
        if (m_IsTournamentActive)
        {
            m_TournamentGame.AddScore(_Score);
        }
    }

    private bool CheckTournamentsGame()
    {
        if (m_IsTournamentActive)
        {
            // Tournament limits are not checked during a bonus round, so the round can finish.
            if (!m_IsBonusGameActive)
            {
                if (!m_TournamentGame.CanContinueGame())
                {
                    // Stops auto spin and ends the game when the tournament cannot continue.
                    m_IsAutoSpin = false;
                    GameOver();
                    return false;
                }
            }
        }
        return true;
    }

    public override void OnTournamentTimeFinushed()
    {
        // Acts on time running out only when no win display, spin or bonus round is in progress;
        // otherwise the later checks after the spin or the taken win handle it.
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
