/*
 * Runs one reel slot machine scene. It spins the base or bonus reel set, gathers the symbols the
 * reels report as they land, scores pay lines and scatters, plays the win highlights in a timed
 * cycle, and handles the Take, Risk, bet and line controls. Control passes from StartSpin to the
 * reels, and the reels call back OnSymbolFinished and OnSymbolStopped. When the last stop arrives,
 * CheckPayLines fills m_WonLines and m_WinSum, and Update then drives HideWonEffect through each
 * won line. At the end of that cycle the game enters the bonus game, continues bonus spins,
 * auto-spins, or waits for Take or Risk. State is saved through SavePlayerStates, either to prefs
 * and the user manager or to the tournament game.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The AudioSource this attribute requires is the m_Audio source used for reel, stop and win
/// sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineCloverOfFortune : CSlotMachineBase
{
    /// <summary>
    /// World size of one symbol cell. CoordToPos uses it to place cells, and the label offset
    /// methods use it to space labels.
    /// </summary>
    public static Vector2 CellSize      = new Vector2(1.4f, 1.29f);

    /// <summary>
    /// Splits the cell height into label steps. With a cell height of 1.29, each step is 0.258.
    /// </summary>
    public static int LabelOnSymbol     = 5;

    /// <summary>
    /// Starting credits when no "Credits" key is saved, and the fixed credits used in a tournament.
    /// </summary>
    public int              DefaultCredits              = 1000;

    /// <summary>
    /// Sets the direction in which pay lines are scored. Right-to-left also reverses the order in
    /// which reels start and the direction in which a scatter extension continues the remaining
    /// reels.
    /// </summary>
    public ECheckPayLinesType CheckType;

    /// <summary>
    /// Passed to every reel's StartSpin and returned by GetSpinSpeed.
    /// </summary>
    public float            SpinSpeed                   = 0.5f;
    
    public float            SpinTime                    = 2.0f;

    /// <summary>
    /// Speed of the reels that keep spinning after two scatters have landed.
    /// </summary>
    public float            ScatterSpinSpeed            = 0.7f;

    /// <summary>
    /// Spin time of the first continued reel. Each later continued reel gets half this value more.
    /// </summary>
    public float            ScatterSpinTime             = 1.5f;

    /// <summary>
    /// Start overwrites this from the user manager. Random.Range on ints excludes the maximum, so
    /// bounds of -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public int              RandMin                     = -5;

    public int              RandMax                     = 5;

    /// <summary>
    /// Percent chance that a bonus spin may land a scatter. A roll of 0 to 99 at or above this
    /// value makes the reel use a scatter-free offset.
    /// </summary>
    public int              ChanceGetScatterInBonusGame = 2;

    /// <summary>
    /// Start delay between consecutive reels, multiplied by the reel's position in the start order.
    /// </summary>
    public float            ReelDelayTime               = 0.4f;

    /// <summary>
    /// Seconds a manual base spin must run before the Stop button appears.
    /// </summary>
    public float            ShowStopSpinButtonTimeOut   = 1.6f;

    /// <summary>
    /// Must hold at least ReelsCount reels, because InitReels reads indices 0 to ReelsCount - 1.
    /// The same holds for BonusReel.
    /// </summary>
    public CReelCloverOfFortune[]   BaseReel       = null;

    public CReelCloverOfFortune[]   BonusReel      = null;

    public CPayLine         PayLineBase                 = null;

    /// <summary>
    /// Supplies line cells, colours, label X positions and the scatter colour. Scoring reads the
    /// cells of line i from here, in the same order as m_PayLines.
    /// </summary>
    public CPayLineConfig   PayLinesConfig              = null;

    public int              DefaultBetIndex             = 0;

    public CMenuInfo        m_MenuInfo                  = null;

    public Image            BaseUIPanelImage            = null;

    public Text             LinesText                   = null;

    public Text             CreditsText                 = null;

    public Text             BetText                     = null;

    public Text             BetLineText                 = null;

    public Text             WinText                     = null;

    public Button           InfoButton                  = null;

    public Button           AutoButton                  = null;

    public Button           StopAutoButton              = null;

    public Button           RiskButton                  = null;

    public Button           CloseRiskButton             = null;
    
    public Button           DecBetLineButton            = null;

    public Button           IncBetLineButton            = null;

    public Button           DecLinesButton              = null;

    public Button           IncLinesButton              = null;

    public Button           TakeButton                  = null;

    public Button           SpinButton                  = null;

    public Button           StopSpinButton              = null;

    public Sprite           TakeButtonEnabledSprite     = null;

    public Sprite           TakeButtonDisabledSprite    = null;

    public Sprite           RiskButtonEnabledSprite     = null;

    public Sprite           RiskButtonDisabledSprite    = null;

    /// <summary>
    /// Per-line bet for each bet index. GetBet reads it through m_BetLineIndex outside tournaments.
    /// </summary>
    public int[]            BetLineConfig               = null;

    public CBonusGameCloverOfFortune m_BonusGame                = null;

    public CRiskGameCloverOfFortune m_RiskGame                  = null;

    public float            BonusSetingIconTimeout      = 0.25f;

    public float            BonusPlayEffectTimeout      = 0.3f;

    /// <summary>
    /// Pause between the end of an auto-spin result and the next spin.
    /// </summary>
    public float            AutoSpinTimeout             = 0.5f;

    /// <summary>
    /// Delay between the back sound and the scene load in the exit methods.
    /// </summary>
    public float            ExitTimeout                 = 1.0f;
    
    /// <summary>
    /// Free spins added for each scatter trigger. They replace the counter in the base game and are
    /// added to it during the bonus game.
    /// </summary>
    public int              BonusSpinCount              = 10;

    public AudioClip        ReelSpin                    = null;

    public AudioClip        ReelSpinBonus               = null;

    public AudioClip        ReelStop                    = null;

    public AudioClip        AutoStart                   = null;

    public AudioClip        AutoStop                    = null;

    public AudioClip        BackClose                   = null;

    public AudioClip        Bet                         = null;

    public AudioClip        InfoClose                   = null;

    public AudioClip        InfoNext                    = null;

    public AudioClip        Lines                       = null;

    public AudioClip        TakeWon                     = null;

    public GameObject       ButtonsAudio                = null;

    /// <summary>
    /// Reel stop clips for scatters, indexed by the scatter count so far minus one.
    /// </summary>
    public List<AudioClip>  Scatters                    = null;

    /// <summary>
    /// Win clips indexed by the winning symbol type cast to int. The Middle and Long lists are
    /// indexed the same way.
    /// </summary>
    public List<AudioClip>  IconsWonShort               = null;
    
    public List<AudioClip>  IconsWonMiddle              = null;
    
    public List<AudioClip>  IconsWonLong                = null;

    /// <summary>
    /// Scatter win clip for fewer than three scatters. The Long clip is used for three or more.
    /// </summary>
    public AudioClip        IconsWonScatter             = null;

    public AudioClip        IconsWonScatterLong         = null;

    public AudioClip        RiskWon                     = null;

    public AudioClip        RiskLost                    = null;

    /// <summary>
    /// Played once per cycle of the blinking Take and Risk effect.
    /// </summary>
    public AudioClip        WaitingTakeWon              = null;

    public GameObject       BonusBackgroundGroup        = null;

    public CAdsSystem       m_AdsSystem                 = null;

    // Debug
    private float           PlayWaitingEffectTime       = 2.0f;

    /// <summary>
    /// Shown and hidden by OnCheatSwitchEffectButtonClick.
    /// </summary>
    public GameObject       DebugPanel                  = null;

    /// <summary>
    /// A run of this many symbols or fewer uses the short clip. A run longer than this but shorter
    /// than ExtraWonEffectIconCount uses the middle clip.
    /// </summary>
    private int ShortWonEffectIconCount             = 2;

    /// <summary>
    /// A run at least this long uses the long clip, the WT_EXTRA effect and ExtraWonEffectTime.
    /// </summary>
    private int ExtraWonEffectIconCount             = 5;

    /// <summary>
    /// Debounce window. IsButtonClickEnabled rejects clicks until m_ButtonDisabledTimeout reaches
    /// this value.
    /// </summary>
    private float ButtonDisabledTime                = 0.3f;

    /// <summary>
    /// Display time per won line on the second and later passes of the win cycle.
    /// </summary>
    private float WonEffectShowSecondTime           = 1.0f;

    private float WonEffectTime                     = 2.0f;
    
    private float ExtraWonEffectTime                = 4.0f;

    /// <summary>
    /// Display time of the scatter won line.
    /// </summary>
    private float ScatterEffectTime                 = 6.0f;

    /// <summary>
    /// True during the first pass of the win cycle. ShowWonEffect uses it to pick the line's own
    /// time, and HideWonEffect uses it to start the waiting effect once.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime         = true;

    /// <summary>
    /// Points at m_Reels_Base or m_Reels_Bonus, as chosen by SetCurrentReel.
    /// </summary>
    private CReelCloverOfFortune[]  m_Reels         = null;

    private CReelCloverOfFortune[]  m_Reels_Base    = null;

    private CReelCloverOfFortune[]  m_Reels_Bonus   = null;
    
    private CPayLine[]              m_PayLines      = null;

    /// <summary>
    /// Landed symbols indexed as [reel, row]. OnSymbolFinished fills it. Entries stay null until
    /// the first spin, which is why some loops skip nulls.
    /// </summary>
    CSymbolCloverOfFortune[,]       m_Symbols       = null;

    /// <summary>
    /// Sum of the counts returned by the reels' StartSpin calls. OnSymbolStopped counts it down,
    /// and zero or less is treated as "reels idle".
    /// </summary>
    private int                     m_SpinedSymbolsCount = 0;

    /// <summary>
    /// Per-reel count of landed visible symbols. When it equals SymbolsCount, that reel's window is
    /// complete.
    /// </summary>
    private int[]                   m_SpinedReels   = null;

    /// <summary>
    /// Per-row counters that spread left labels sharing a row. See GetLeftLabelPositionYOffset.
    /// </summary>
    private int[]                   m_LeftLabelPositionYOffsets     = null;

    private int[]                   m_RightLabelPositionYOffsets    = null;

	/// <summary>
	/// Won lines of the last scoring, in display order. The scatter entry, if any, comes last.
	/// </summary>
	private List<CWonLineCloverOfFortune> m_WonLines                 = null;

	/// <summary>
	/// Position of the won line currently shown in the cycle.
	/// </summary>
	int                             m_WonLinesIndex                 = 0;

	/// <summary>
	/// True while Update is timing the win cycle.
	/// </summary>
	bool                            m_IsWonEffectEnabled             = false;

	float                           m_ButtonDisabledTimeout          = 0.0f;

	float                           m_WonEffectTime                 = 0.0f;

    float                           m_EffectTimeout                 = 0.0f;

    /// <summary>
    /// Set by manual base spins. Update shows the Stop button once m_ShowStopSpinButtonTime passes
    /// the timeout.
    /// </summary>
    bool                            m_CanShowStopSpinButton         = false;

    float                           m_ShowStopSpinButtonTime        = 0.0f;

    bool                            m_IsAutoSpin                    = false;

    /// <summary>
    /// Set when a bonus game finishes. TryShowVideoAds uses it once and clears it.
    /// </summary>
    bool                            m_WasBonusGamePlaing            = false;

    bool                            m_IsRiskGameActive              = false;

    /// <summary>
    /// The anti-cheat obscured types hold credits, bet, lines, win and bonus state in memory.
    /// </summary>
    ObscuredInt                     m_Credits                       = 0;

    ObscuredInt                     m_BetLineIndex                  = 0;

    ObscuredInt                     m_ActivePayLinesCount           = 0;

    ObscuredInt                     m_WinSum                        = 0;

    ObscuredBool                    m_IsBonusGameActive             = false;

    /// <summary>
    /// Stored as an int and cast back by GetBonusIconType.
    /// </summary>
    ObscuredInt                     m_BonusIconType                 = -1;

    ObscuredInt                     m_BonusSpinCount                = 0;

    /// <summary>
    /// Scatters landed in the current spin, counted in OnSymbolFinished.
    /// </summary>
    int                             m_ScatterCount                  = 0;

    /// <summary>
    /// Allows at most one scatter extension per spin. It is cleared after an extension or by
    /// StopSpin.
    /// </summary>
    bool                            m_CanContinueSpin               = false;

    /// <summary>
    /// While true, the blinking loop reschedules itself and sprite swaps take effect.
    /// </summary>
    bool                            m_IsWaitingEnabled              = false;
    Coroutine                       m_WaitingEffect;

    /// <summary>
    /// Chooses between greyscale highlighting of non-winning symbols and darkening.
    /// </summary>
    EEffectType                     m_CheatEffectType               = EEffectType.ET_Grayscale;

    // Tournament
    public ObscuredBool             m_IsTournamentActive            = false;

    // Tournament
    int                             m_TournamentBet                 = 10;

    /// <summary>
    /// Main source. Stopping it cuts every one-shot playing on it.
    /// </summary>
    AudioSource                     m_Audio                         = null;

    AudioSource                     m_BonusBackAudio                = null;

    [HideInInspector]
    public AudioSource              m_ButtonsAudio                  = null;

    public CTournamentGame          m_TournamentGame                = null;

    void Start()
    {
        // Banners
        if (m_AdsSystem != null)
        {
            // Banners are shown only when an ads system is assigned.
            m_AdsSystem.ShowBanners();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // During init, vsync is off and the frame rate is set to 10. Init restores vsync and a
        // rate of 40 at its end.
        QualitySettings.vSyncCount  = 0;
        Application.targetFrameRate = 10;

        // Each named camera must exist in the scene, or GetComponent is called on a null result.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio             = GetComponent<AudioSource>();
        m_BonusBackAudio    = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio      = ButtonsAudio.GetComponent<AudioSource>();

        // Spin offsets and the bonus scatter chance come from the user manager and override the
        // inspector values.
        RandMin                     = UserManager.Instance.SlotSpinRandMin;
        RandMax                     = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key is set before LoadPlayerStates, because loading reads obscured prefs.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        // Loading runs before Init, because Init reads the restored bonus, tournament, win and
        // credit state.
        LoadPlayerStates();

        Init();
    }

    void Init()
    {
        // Pay lines and reels are built before the sub-games and menu receive this machine.
        InitPayLines();

        InitReels();

        InitSymbols();

        m_BonusGame.Init(this);

        m_RiskGame.Init(this);

        m_TournamentGame.Init(this);

        m_MenuInfo.Init(this);

        // In a tournament the base panel, texts, bet buttons and all pay lines are hidden.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus with spins left resumes at once with a spin. A saved bonus flag with zero
        // spins falls back to the base reels.
        if (m_IsBonusGameActive)
        {
            if (m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();
                // This runs before m_WonLines is created below, so HideAllWonEffects, called from
                // StartSpin, checks the list for null.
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

        // A win left unclaimed outside the bonus game is credited on load. For example, 500
        // credits and a win of 40 become 540, and the win becomes 0.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits   += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum     = 0;
        }

        WinText.text        = m_WinSum.ToString();

        CreditsText.text    = m_Credits.ToString();

        BetText.text        = (GetBet() * m_ActivePayLinesCount).ToString();

        BetLineText.text     = GetBet().ToString();

        UpdateBetLineControls();

        // This may lower the bet or lines to fit the credits, or end the game.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        m_WonLines                      = new List<CWonLineCloverOfFortune>();

        m_IsAutoSpin                    = false;

        m_ScatterCount                  = 0;

        QualitySettings.vSyncCount      = 1;
        
        Application.targetFrameRate     = 40;
    }

    void Update()
    {
        // The debounce timer grows until it reaches the window and then stops. A successful click
        // resets it to zero.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // Counts only while a manual base spin is running and the button is not yet shown.
        if (m_CanShowStopSpinButton)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;
            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime    = 0.0f;
                m_CanShowStopSpinButton     = false;
            }
        }

        // Each won line stays shown for m_EffectTimeout seconds, and then HideWonEffect moves to
        // the next line.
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
    /// Starts a spin on the current reel set. A bonus spin costs nothing and uses one free spin, a
    /// tournament spin is handed to the tournament game, and otherwise bet times lines is deducted.
    /// For example, a bet of 5 on 9 lines deducts 45. Each reel gets a random offset and a delay,
    /// and the total stop count is collected for OnSymbolStopped.
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount  = 0;

        // Lets OnSymbolFinished extend the remaining reels once if scatters appear.
        m_CanContinueSpin = true;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        // Clears the highlights of the previous result before the reels move.
        HideAllWonEffects();

        if (m_IsBonusGameActive)
        {
            --m_BonusSpinCount;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        else
        {
            if (m_IsTournamentActive)
            {
                m_TournamentGame.Spin();
            }
            else
            {

                m_Credits   -= (GetBet() * m_ActivePayLinesCount);
                CreditsText.text = m_Credits.ToString();

                m_WasBonusGamePlaing = false;
            }
        }

        SpinButton.interactable = false;

        // The delayed Stop button and the Auto button apply only to manual base spins.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton     = true;
            m_ShowStopSpinButtonTime    = 0.0f;

            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount    = 0;

        int reelCount           = m_Reels.Length;

        for (int i = 0; i < reelCount; ++i)
        {
            // In CPT_RightToLeft mode the reels start from the last one, so the reel scored first is
            // also the first to start. The delay ReelDelayTime * i follows loop order, not reel
            // index.
            int reelIndex   = CheckType == ECheckPayLinesType.CPT_RightToLeft ? (reelCount - 1) - i : i;

            int randOffset  = Random.Range(RandMin, RandMax);
            if (m_IsBonusGameActive)
            {
                // With a chance of 2, 98 of the 100 possible rolls replace the offset with one the
                // reel reports as scatter-free.
                if (Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
                {
                    randOffset  = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(randOffset);
                }
            }

            // Each reel returns how many stop callbacks it will send. Their sum is what
            // OnSymbolStopped counts down.
            m_SpinedSymbolsCount += m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, (ReelDelayTime * i), randOffset);

            // Cleared by loop position. Since that covers 0 to reelCount - 1, every reel's landed
            // count starts at zero.
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();

        // Saving here persists the deducted bet and the reduced bonus spin count before the result
        // is known.
        SavePlayerStates();

        // Bonus spins get no spin sound here.
        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops the spin sound, hides the Stop button and blocks the scatter extension, then asks
    /// every current reel to stop.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();

        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        
        m_CanContinueSpin = false;

        foreach (CReelCloverOfFortune reel in m_Reels)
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
    /// In a tournament every index maps to the fixed tournament bet. Outside one, the index must be
    /// inside BetLineConfig.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (m_IsTournamentActive == false)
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

    public void SetBonusIconType(ESymbolTypeCSlotMachineCloverOfFortune _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeCSlotMachineCloverOfFortune GetBonusIconType()
    {
        return (ESymbolTypeCSlotMachineCloverOfFortune)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Builds both reel sets with the same reel indices, parents them under this machine and moves
    /// each by a random offset so the reels start at varied positions. The set to show follows the
    /// restored bonus flag.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base    = new CReelCloverOfFortune[ReelsCount];

        m_Reels_Bonus   = new CReelCloverOfFortune[ReelsCount];

        // Indexed by reel index in OnSymbolFinished, so it is sized to the reel count.
        m_SpinedReels   = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; ++i)
        {
            CReelCloverOfFortune reel   = BaseReel[i];

            reel.Init(this, i);

            reel.GetComponent<Transform>().SetParent(this.transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels_Base[i] = reel;
        }

        for (int i = 0; i < ReelsCount; ++i)
        {
            CReelCloverOfFortune reel   = BonusReel[i];

            reel.Init(this, i);

            reel.GetComponent<Transform>().SetParent(this.transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels_Bonus[i] = reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Switches m_Reels and shows only the symbols of the chosen set, since both sets sit under the
    /// same parent.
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
    /// Toggles the symbol objects rather than the reels themselves.
    /// </summary>
    private void SetVisibleStatusReel(CReelCloverOfFortune[] ReelList, bool IsVisible)
    {
        foreach (CReelCloverOfFortune Reel in ReelList)
        {
            foreach (CSymbolCloverOfFortune Symbol in Reel.m_Symbols)
            {
                Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Zeroes the per-row label counters and creates one pay line object per configured line. The
    /// line objects share their index with PayLinesConfig, which scoring relies on.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets     = new int[SymbolsCount];
        m_RightLabelPositionYOffsets    = new int[SymbolsCount];

        for (int i = 0; i < SymbolsCount; ++i)
        {
            m_LeftLabelPositionYOffsets[i]  = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int linesCount  = PayLinesConfig.GetLinesCount();

        m_PayLines      = new CPayLine[linesCount];

        for (int i = 0; i < linesCount; ++i)
        {
            CPayLine line   = Instantiate(PayLineBase);

            // Each line receives its index, the total line count, its colour and cells, and the
            // label X positions from the config.
            line.Init(this, i, linesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);

            line.GetComponent<Transform>().SetParent(this.transform);

            m_PayLines[i]   = line;
        }
    }

    /// <summary>
    /// Creates a new line object through the given scatter cells for each scatter win, with index
    /// and count 0 and the scatter colour.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine line   = Instantiate(PayLineBase);

        line.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);

        line.GetComponent<Transform>().SetParent(this.transform);

        return line;
    }

    private void InitSymbols()
    {
        // Sized [ReelsCount, SymbolsCount] to match the reel and row indices the reels report.
        m_Symbols = new CSymbolCloverOfFortune[ReelsCount, SymbolsCount];
    }

    // Reels callback.
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolCloverOfFortune _Symbol)
    {
        // Callbacks for symbols outside the visible rows are ignored, so only the visible window
        // is recorded.
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

        ++m_SpinedReels[_ReelIndex];

        if (_Symbol.GetSymbolType() == ESymbolTypeCSlotMachineCloverOfFortune.ST_SCATTER)
        {
            // Counts scatters across all reels in this spin, in landing order.
            ++m_ScatterCount;
        }

        int reelCount           = m_Reels.Length;

        // The rest runs once per reel, when its last visible symbol has landed.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool withScatter        = false;

            for (int i = 0; i < SymbolsCount; ++i)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeCSlotMachineCloverOfFortune.ST_SCATTER)
                {
                    withScatter         = true;
                    break;
                }
            }

            bool        isRightToLeft   = CheckType == ECheckPayLinesType.CPT_RightToLeft;
            // The number of reels that stop after this one. Left-to-right with 5 reels, reel 1
            // leaves 3. Right-to-left, reel 1 leaves 1.
            int         reelsLeft       = isRightToLeft ? _ReelIndex : reelCount - 1 - _ReelIndex;
            // The scatter clip plays only if this reel holds a scatter and the remaining reels
            // could still bring the total to three. For example, two scatters with one reel left
            // gives 3, which plays Scatters[1].
            AudioClip   reelStopSound   = withScatter && (m_ScatterCount + reelsLeft) >= 3 ? Scatters[m_ScatterCount - 1] : ReelStop;

            m_Audio.PlayOneShot(reelStopSound);

            // With two or more scatters, reels still to stop, and the extension neither used nor
            // cancelled, the remaining reels keep spinning. The bonus spin sound starts after the
            // stop clip ends.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && reelsLeft > 0)
            {
                StartCoroutine(DelayAction(reelStopSound.length, () =>
                {

                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                float spinTime  = ScatterSpinTime;

                // Each later reel spins half a ScatterSpinTime longer. With 1.5 and three reels
                // left, the times are 1.5, 2.25 and 3.0.
                for (int i = 1; i <= reelsLeft; ++i)
                {
                    m_Reels[isRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(spinTime, ScatterSpinSpeed);
                    spinTime    += ScatterSpinTime / 2;
                }

                m_CanContinueSpin   = false;
            }
        }
    }

    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolCloverOfFortune _Symbol)
    {
        // When the count reaches zero, every reel has stopped. Scoring then waits for the length
        // of the ReelStop clip.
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
    /// Called when the bonus panel closes. The bonus flag becomes true unless the bonus has
    /// finished, and auto spin is turned off. A finished bonus marks the ad and starts the Take and
    /// Risk prompt. Otherwise a spin starts, after CheckBonusGameIcon's zero delay if the bonus was
    /// already active.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool lastState      = _IsBonusGameActive;

        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        m_IsAutoSpin             = false;

        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing    = true;

            SetBonusIconType(ESymbolTypeCSlotMachineCloverOfFortune.ST_INVALID);

            PlayWaitingTakeWon();
        }
        else
        {
            if (lastState)
            {
                float bonusInfoTimeout    = CheckBonusGameIcon();

                StartCoroutine(DelayAction(bonusInfoTimeout, () =>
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
    /// Both buttons stay disabled while a card is chosen, until OnRiskGameFinished.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable  = false;
        RiskButton.interactable  = false;
    }

    /// <summary>
    /// A loss zeroes the win and swaps Risk for the close button. A win doubles the win, so 40
    /// becomes 80. A dead heat keeps the win and re-enables Take without changing the amount.
    /// </summary>
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true;

        if (_Result == ERiskResult.RR_Lost)
        {
            TakeButton.interactable = false;

            RiskButton.gameObject.SetActive(false);
            CloseRiskButton.gameObject.SetActive(true);

            m_WinSum    = 0;

            WinText.text    = m_WinSum.ToString();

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
                m_WinSum    *= 2;

                WinText.text = m_WinSum.ToString();

                SetTournamentsWin(m_WinSum);
                SavePlayerStates();

                m_Audio.PlayOneShot(RiskWon);
            }
        }
    }

    /// <summary>
    /// Once the risk panel is gone, the credits and tournament limits are re-checked, and either
    /// check may end the game.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Plays the back sound, waits ExitTimeout, shuts down ads if present, then loads the scene.
    /// The other two exit methods follow the same pattern.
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

            // Records the scene to return to before the free credits scene loads.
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
    /// Range checks and debouncing are done by SetActivePayLinesCount. The bet methods below rely
    /// on SetBetLineIndex in the same way.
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

    // Debug
    public void OnCheatBonusButtonClick()
    {
        // Forces one bonus spin and shows the panel with the bonus flag as it was before the flag
        // is set below, as HideWonEffect does for a real scatter trigger.
        m_BonusSpinCount    = 1;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

        // Entering the bonus from the base game hides the tournament UI.
        if (m_IsTournamentActive && m_IsBonusGameActive == false)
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
    /// Debounced. Stops the win cycle, opens the info menu and refreshes its pay table for the
    /// current bet and lines.
    /// </summary>
    public void OnInfoButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            m_IsWonEffectEnabled    = false;
            m_WonLinesIndex             = 0;

            HideAllWonEffects();

            m_MenuInfo.ShowInfoMenu();

            TryUpdateMenuInfo();

            m_ButtonsAudio.PlayOneShot(InfoClose);
        }
    }

    /// <summary>
    /// Turns auto spin on. The Auto button is shown during a manual spin, and the next spins are
    /// started at the end of scoring or at the end of the win cycle.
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
    /// Turns auto spin off. If a win cycle is running, Take, Risk and Spin are offered. Otherwise
    /// the Auto button comes back.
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

    public void OnTakeButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            // Closing the risk panel first resets the risk buttons before the win is credited.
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
    /// Not debounced. Hides the win cycle and the blinking prompt before the risk panel opens.
    /// </summary>
    public void OnRiskButtonClick()
    {
        m_IsRiskGameActive          = true;

        StopWaitingEfect();

        m_IsWonEffectEnabled            = false;
        m_WonLinesIndex                 = 0;

        HideAllWonEffects();

        RiskButton.interactable  = false;

        m_RiskGame.ShowPanel();
    }

    /// <summary>
    /// Resets the risk and take buttons and hides the panel. m_WinSum is left unchanged.
    /// </summary>
    public void OnCloseRiskButtonClick()
    {
        m_ButtonsAudio.PlayOneShot(InfoClose);

        m_IsRiskGameActive      = false;

        m_RiskGame.HidePanel();

        RiskButton.gameObject.SetActive(false);

        RiskButton.interactable     = true;

        CloseRiskButton.gameObject.SetActive(false);

        TakeButton.gameObject.SetActive(false);
        TakeButton.interactable     = true;

        TryShowVideoAds();
    }

	/// <summary>
	/// Moves the pending win into credits. For example, 955 credits and a win of 80 become 1035.
	/// When the win is positive, it also scores the tournament, zeroes the win and saves. The
	/// credit and tournament checks run even on a zero win.
	/// </summary>
	void TakeWin()
	{
		m_IsWonEffectEnabled    = false;
		m_WonLinesIndex             = 0;

        HideAllWonEffects();

        m_Credits   += m_WinSum;

        if (m_WinSum > 0)
        {
            m_Audio.PlayOneShot(TakeWon);

            CreditsText.text        = m_Credits.ToString();

            AddTournamentsScore(m_WinSum);

            m_WinSum                = 0;
            WinText.text            = m_WinSum.ToString();

            SetTournamentsWin(m_WinSum);

            SavePlayerStates();
        }
        
        CheckCredits();
        CheckTournamentsGame();
	}

    /// <summary>
    /// Outside tournaments, fits the bet and then the line count to credits plus the pending win.
    /// Returns false and ends the game when not even one line fits.
    /// </summary>
    bool CheckCredits()
    {
        if (m_IsTournamentActive == true)
        {
            return true;
        }

        bool isContinueGame = false;

        int totalCredits    = m_Credits + m_WinSum;

        if (GetBetByIndex(m_BetLineIndex) * m_ActivePayLinesCount > totalCredits)
        {
            // The bet index is lowered to the highest one whose cost fits. Example: 30 credits
            // with 9 lines at a bet of 5 is 45, so it drops until bet x 9 is at most 30. If none
            // fits, the lowest bet is taken.
            for (int i = m_BetLineIndex; i >= 0; --i)
            {
                if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= totalCredits)
                {
                    m_BetLineIndex = i;
                    break;
                }
            }
        }

        // Then the line count drops to the largest one that fits at the new bet. For example, 3
        // credits at a bet of 1 with 9 lines gives 3 lines. If none fits, the game is over.
        for (int i = m_ActivePayLinesCount; i >= 1; --i)
        {
            if (GetBet() * i <= totalCredits)
            {
                m_ActivePayLinesCount   = i;
                isContinueGame          = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (!isContinueGame)
        {
            GameOver();

            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables every control. A normal game shows the game over menu, and a tournament is closed
    /// and shows its score.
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
    
    /// <summary>
    /// Accepts counts from 1 to the number of lines, subject to the debounce. The first _Count
    /// lines are active, so the old set is hidden before the new set is shown.
    /// </summary>
    void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled    = false;
            m_WonLinesIndex             = 0;

            HideAllWonEffects();

            for (int i = 0; i < m_ActivePayLinesCount; ++i)
            {
                m_PayLines[i].HideLine();
            }
            
            m_ActivePayLinesCount   = _Count;

            for (int i = 0; i < m_ActivePayLinesCount; ++i)
            {
                // The argument is whether the info menu is currently active.
                m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
            }
            
            UpdateBetLineControls();

            TryUpdateMenuInfo();

            m_ButtonsAudio.PlayOneShot(Lines);

            SavePlayerStates();
        }
    }

    /// <summary>
    /// Accepts indices inside BetLineConfig, subject to the debounce, then refreshes the texts,
    /// buttons and pay table, and saves.
    /// </summary>
    void SetBetLineIndex(int _Index)
    {
        if (IsButtonClickEnabled() && _Index >= 0 && _Index < BetLineConfig.Length)
        {
            m_BetLineIndex          = _Index;

            m_IsWonEffectEnabled        = false;
            m_WonLinesIndex             = 0;

            HideAllWonEffects();

            UpdateBetLineControls();

            TryUpdateMenuInfo();

            m_ButtonsAudio.PlayOneShot(Bet);

            SavePlayerStates();
        }
    }

    /// <summary>
    /// Refreshes the bet texts and enables the bet and line buttons, then hides every line beyond
    /// the active count.
    /// </summary>
    void UpdateBetLineControls()
    {
        BetText.text        = (GetBet() * m_ActivePayLinesCount).ToString();

        LinesText.text      = m_ActivePayLinesCount.ToString();

        BetLineText.text     = GetBet().ToString();

        // Checked against credits only, without the pending win. With 40 credits and a bet of 5,
        // raising from 7 to 8 lines costs 40 and is allowed, but a 9th line would cost 45.
        bool isAddLinesEnabled  = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);

        // The index bound is tested first, so GetBetByIndex is not reached past the end of
        // BetLineConfig.
        bool isAddBetEnabled    = m_BetLineIndex < (BetLineConfig.Length - 1) && !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);

        // The base buttons work only when the machine is idle: no auto spin, bonus, win cycle or
        // risk game, all reels stopped, and no unclaimed win.
        bool isBaseControlsEnabled  = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = isBaseControlsEnabled && isAddLinesEnabled;
        IncBetLineButton.interactable = isBaseControlsEnabled && isAddBetEnabled;

        DecLinesButton.interactable = isBaseControlsEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = isBaseControlsEnabled && m_BetLineIndex > 0;

        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Init passes false in tournaments. Hiding also hides all pay lines.
    /// </summary>
    void SetBaseGameControlsVisible(bool _IsVisible)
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
            for (int i = 0; i < m_PayLines.Length; ++i)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
        {
            // Refreshes the pay table only while the info menu is shown.
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // The integer halves centre the grid on its middle cell. For example, with 5 reels and 3
        // rows, cell (0,0) maps to (-2.8, -1.29).
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call on a row uses and then increments that row's counter. Counter values 0, 1, 2, 3
    /// and 4 map to 0, -1, 1, -2 and 2 steps, so labels on one row fan out alternately around the
    /// centre. The right-hand version below works the same way.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float yOffset	= CellSize.y / LabelOnSymbol;
		int	  offset	= m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (offset % 2 != 0)
        {
            offset  = -offset - 1;
        }

		return (offset / 2) * yOffset;
    }

	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float yOffset	= CellSize.y / LabelOnSymbol;
		int	  offset	= m_RightLabelPositionYOffsets[_SymbolIndex]++;

		if (offset % 2 != 0)
		{
            offset  = (offset) * -1 - 1;
		}

		return (offset / 2) * yOffset;
	}

	/// <summary>
	/// Scores each active pay line and then the scatters, adds the results to m_WinSum and
	/// m_WonLines, and saves. It then either ends the game, starts the win cycle, or continues
	/// bonus or auto play when nothing was won. Bonus wins are tripled.
	/// </summary>
	void CheckPayLines()
    {
        int Multiplier              = IsBonusGameActive() ? 3 : 1;

		m_WonLinesIndex		= 0;
		m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

		for (int payLineIndex = 0; payLineIndex < m_ActivePayLinesCount; ++payLineIndex)
		{
            List<int>				        indexes         = new List<int>();
            List<CSymbolCloverOfFortune>	symbols         = new List<CSymbolCloverOfFortune>();

            List<int>				        baseIndexes     = new List<int>();
            List<CSymbolCloverOfFortune>    baseSymbols     = new List<CSymbolCloverOfFortune>();
            
            Vector2[]   paylinesCells                       = PayLinesConfig.GetLineCells(payLineIndex);

            // The run starts at the last cell for right-to-left scoring, and at the first cell
            // otherwise.
            int         startSymbolIndex                    = CheckType == ECheckPayLinesType.CPT_RightToLeft ? paylinesCells.Length - 1 : 0;
            
            bool        withWild                            = false;

            CSymbolCloverOfFortune  firstSymbol             = m_Symbols[(int)paylinesCells[startSymbolIndex].x, (int)paylinesCells[startSymbolIndex].y];
            ESymbolTypeCSlotMachineCloverOfFortune  curSymbolType       = firstSymbol.GetSymbolType();
            // Stays ST_INVALID while only wilds have been seen, so any symbol can still set the
            // run's type.
            ESymbolTypeCSlotMachineCloverOfFortune  firstNoneWildType   = curSymbolType == ESymbolTypeCSlotMachineCloverOfFortune.ST_WILD ? ESymbolTypeCSlotMachineCloverOfFortune.ST_INVALID : curSymbolType;

            indexes.Add(startSymbolIndex);
            symbols.Add(firstSymbol);

            // baseIndexes tracks the leading run of wilds alone. It is scored separately and
            // compared with the mixed run.
            if (curSymbolType == ESymbolTypeCSlotMachineCloverOfFortune.ST_WILD)
            {
                baseIndexes.Add(startSymbolIndex);
                baseSymbols.Add(firstSymbol);

                withWild        = true;
            }

            for (int symbolIndex = 1; symbolIndex < paylinesCells.Length; ++symbolIndex)
            {
                int payLineSymbolIndex                  = CheckType == ECheckPayLinesType.CPT_RightToLeft ? startSymbolIndex - symbolIndex : symbolIndex;

                CSymbolCloverOfFortune  symbolToCheck   = m_Symbols[(int)paylinesCells[payLineSymbolIndex].x, (int)paylinesCells[payLineSymbolIndex].y];

                ESymbolTypeCSlotMachineCloverOfFortune  symbolToCheckType = symbolToCheck.GetSymbolType();

                // The run ends at any scatter, at any cell when the line started with a scatter,
                // or at a non-wild that differs from the run's type.
                if (symbolToCheckType == ESymbolTypeCSlotMachineCloverOfFortune.ST_SCATTER ||
                    (firstNoneWildType == ESymbolTypeCSlotMachineCloverOfFortune.ST_SCATTER) ||
                    ((firstNoneWildType != ESymbolTypeCSlotMachineCloverOfFortune.ST_INVALID) &&
                     (firstNoneWildType != symbolToCheckType) &&
                     (symbolToCheckType != ESymbolTypeCSlotMachineCloverOfFortune.ST_WILD)))
                {
                    break;
                }

                if (symbolToCheckType != ESymbolTypeCSlotMachineCloverOfFortune.ST_WILD)
                {
                    // firstSymbol becomes the latest non-wild. Inside a run every non-wild has the
                    // same type, so its cost and minimum size stand for the run.
                    firstNoneWildType   = symbolToCheckType;

                    firstSymbol         = symbolToCheck;
                }
                else
                {
                    withWild            = true;
                }

                indexes.Add(payLineSymbolIndex);
                symbols.Add(symbolToCheck);

                // The counts match only while every cell so far is a wild. Once a non-wild clears
                // the list, the count can no longer match, so later wilds are not added.
                if (baseIndexes.Count == symbolIndex && symbolToCheckType == ESymbolTypeCSlotMachineCloverOfFortune.ST_WILD)
                {
                    baseIndexes.Add(payLineSymbolIndex);
                    baseSymbols.Add(symbolToCheck);
                }
                else
                {
                    baseIndexes.Clear();
                    baseSymbols.Clear();
                }

                curSymbolType = symbolToCheckType;
            }

			int symbolsCount    = indexes.Count;

            int minSize         = firstSymbol.GetMinSize();

            int baseSymbolsCount    = baseIndexes.Count;

            // With no leading wilds, the minimum is the reel count, so an empty wild run cannot
            // pay.
            int baseMinSize         = GetReelsCount();

            if (baseSymbolsCount > 0)
            {
                baseMinSize         = baseSymbols[0].GetMinSize();
            }

            if (symbolsCount >= minSize || baseSymbolsCount >= baseMinSize)
            {
                // Any wild in the run doubles the mixed-run pay.
                int       moreThenOneWildMultyplier     = withWild ? 2 : 1;

                // For example, a cost of 10 for 3 symbols, a bet of 2, one wild, during the bonus:
                // 10 × 2 × 2 × 3 = 120.
                int		  sum				= firstSymbol.GetCost(symbolsCount) * GetBet() * moreThenOneWildMultyplier * Multiplier;

                int		  baseSum			= 0;

                if (baseSymbolsCount > 0)
                {
                    baseSum			= baseSymbols[0].GetCost(baseSymbolsCount) * GetBet() * Multiplier;
                }

                // The larger of the mixed run and the pure wild run is paid. On a tie, the wild
                // run is paid.
                if (sum > baseSum)
                {
                    float			wonEffectTime	= WonEffectTime;
                    EWonType		wonType			= EWonType.WT_BASE;
                    // Short is the default. Runs of 3 or 4 use the middle clip, and runs of 5 or
                    // more use the long clip, the WT_EXTRA effect and the longer time.
                    AudioClip       wonAudioClip    = IconsWonShort[(int)firstSymbol.GetSymbolType()];

                    if (symbolsCount > ShortWonEffectIconCount && symbolsCount < ExtraWonEffectIconCount)
                    {
                        wonEffectTime   = WonEffectTime;
                        wonType         = EWonType.WT_BASE;
                        wonAudioClip    = IconsWonMiddle[(int)firstSymbol.GetSymbolType()];
                    }
                    else if (symbolsCount >= ExtraWonEffectIconCount)
                    {
                        wonEffectTime   = ExtraWonEffectTime;
                        wonType		    = EWonType.WT_EXTRA;
                        wonAudioClip    = IconsWonLong[(int)firstSymbol.GetSymbolType()];
                    }

                    // This call acts only before the first won line is added, so all symbols are
                    // greyed once and the winners are highlighted over that.
                    SetGreyscaleIconMode();

                    foreach (CSymbolCloverOfFortune symbol in symbols)
                    {
                        symbol.ShowWonEffect(wonType);
                    }

                    m_WonLines.Add(new CWonLineCloverOfFortune(sum, m_PayLines[payLineIndex], indexes, symbols, wonEffectTime, wonType, m_Audio, wonAudioClip));

                    m_WinSum    += sum;
                }
                else
                {
                    // The whole mixed run is highlighted, but the recorded line and the pay cover
                    // only the leading wilds.
                    SetGreyscaleIconMode();

                    AudioClip wonAudioClip  = IconsWonShort[(int)ESymbolTypeCSlotMachineCloverOfFortune.ST_WILD];

                    if (baseSymbolsCount > ShortWonEffectIconCount && baseSymbolsCount < ExtraWonEffectIconCount)
                    {
                        wonAudioClip    = IconsWonMiddle[(int)ESymbolTypeCSlotMachineCloverOfFortune.ST_WILD];
                    }
                    else if (baseSymbolsCount >= ExtraWonEffectIconCount)
                    {
                        wonAudioClip    = IconsWonLong[(int)ESymbolTypeCSlotMachineCloverOfFortune.ST_WILD];
                    }

                    foreach (CSymbolCloverOfFortune symbol in symbols)
                    {
                        symbol.ShowWonEffect(EWonType.WT_BASE);
                    }

                    m_WonLines.Add(new CWonLineCloverOfFortune(baseSum, m_PayLines[payLineIndex], baseIndexes, baseSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, wonAudioClip));

                    m_WinSum    += baseSum;
                }
            }
		}


        // Scatters pay anywhere on the grid, counted reel by reel. scatterIndex ends equal to the
        // number found and gives each scatter its position.
        List<Vector2>				    scatterCells    = new List<Vector2>();
        List<int>					    scatterIndexes  = new List<int>();
        List<CSymbolCloverOfFortune>	scatterSymbols  = new List<CSymbolCloverOfFortune>();

		int scatterIndex = 0;

        for (int i = 0; i < ReelsCount; ++i)
        {
            for (int j = 0; j < SymbolsCount; ++j)
            {
                CSymbolCloverOfFortune	symbol	= m_Symbols[i, j];

                if (symbol.GetSymbolType() == ESymbolTypeCSlotMachineCloverOfFortune.ST_SCATTER)
                {
                    scatterCells.Add(new Vector2(i, j));

                    scatterSymbols.Add(symbol);
                    scatterIndexes.Add(scatterIndex++);
                }
            }
        }

        if (scatterSymbols.Count > 0)
        {
            // The first scatter's minimum size decides whether the count pays.
            if (scatterSymbols[0].GetMinSize() <= scatterIndex)
            {
                SetGreyscaleIconMode();

                CPayLine  scatterPayLine  = CreateScatterLine(scatterCells);

                // Scatters pay on the total bet. For example, a cost of 5, a bet of 2, 9 lines and
                // the base game give 5 × 2 × 9 × 1 = 90.
                int       sum             = scatterSymbols[0].GetCost(scatterIndex) * GetBet() * m_ActivePayLinesCount * Multiplier;

                AudioClip wonAudioClip    = scatterIndex < 3 ? IconsWonScatter : IconsWonScatterLong;

                // Three or more scatters add a WT_SCATTER line after all pay lines, so it ends the
                // win cycle, where HideWonEffect starts the bonus. Take and Risk are locked
                // meanwhile.
                if (scatterIndex >= 3)
                {
                    m_WonLines.Add(new CWonLineCloverOfFortune(sum, scatterPayLine, scatterIndexes, scatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, wonAudioClip));

                    TakeButton.interactable     = false;
                    RiskButton.interactable     = false;
                }
                else
                {
                    m_WonLines.Add(new CWonLineCloverOfFortune(sum, scatterPayLine, scatterIndexes, scatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, wonAudioClip));

                    foreach (CSymbolCloverOfFortune symbol in scatterSymbols)
                    {
                        symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                }

                m_WinSum    += sum;
            }
        }

        // The win text and save cover the combined pay line and scatter win.
        WinText.text    = m_WinSum.ToString();

        SetTournamentsWin(m_WinSum);

        SavePlayerStates();

        // Outside tournaments, a failed credit check has already shown game over, so nothing else
        // runs.
        if (m_IsTournamentActive == false)
        {
            if (CheckCredits() == false)
            {
                return;
            }
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // A spin with no win may exhaust the tournament, which ends the game here.
        if (m_WonLines.Count == 0)
        {
            if (CheckTournamentsGame() == false)
            {
                return;
            }
        }

        // Manual play gets the Spin button back, and the Auto offer from the spin is withdrawn.
        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // With wins, manual play offers Take and Risk, and the cycle restarts on its first pass.
        if (m_WonLines.Count > 0)
        {
            if (!m_IsAutoSpin)
            {
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);
            }

            m_IsWonEffectShowFirstTime  = true;

            ShowAllWonEffects();
        }
        else
        {
            // With no win during the bonus, the next free spin starts, or the bonus finishes when
            // none are left.
            if (m_IsBonusGameActive)
            {
                float bonusInfoTimeout  = CheckBonusGameIcon();

                StartCoroutine(DelayAction(bonusInfoTimeout, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin)
            {
                // With no win on auto, TakeWin still re-checks credits and the tournament before
                // the next spin.
                TakeWin();

                StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                {

                    StartSpin();
                }));
            }
        }
    }

    /// <summary>
    /// Greys every landed symbol in greyscale mode, but only while no won line has been recorded in
    /// this scoring.
    /// </summary>
    void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
        {
            int width       = m_Symbols.GetLength(0);
            int height      = m_Symbols.GetLength(1);

            for (int i = 0; i < width; ++i)
            {
                for (int j = 0; j < height; ++j)
                {
                    var symbol  = m_Symbols[i, j];

                    if (symbol != null)
                    {
                        symbol.SetGrayScaleMode();
                    }
                }
            }
        }
    }

	/// <summary>
	/// Starts the cycle at the first won line and pauses the bonus background music while the wins
	/// are shown.
	/// </summary>
	void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled		= true;
		m_WonEffectTime		= 0.0f;
		m_WonLinesIndex		= 0;

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
	}

	/// <summary>
	/// Stops sounds, resets every pay line and landed symbol, and hides each recorded won line.
	/// Null grid entries and a null list are skipped, since both can occur before the first result.
	/// </summary>
	void HideAllWonEffects()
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

        int width	= m_Symbols.GetLength(0);
		int height	= m_Symbols.GetLength(1);

		for (int i = 0; i < width; ++i)
		{
			for (int j = 0; j < height; ++j)
			{
				var symbol	= m_Symbols[i, j];

                if (symbol != null)
                {
                    symbol.SetBaseColor();
                    symbol.HideWonEffect();
                }
			}
		}

        if (m_WonLines == null) { return; }

        foreach (var line in m_WonLines)
        {
			line.HideWonEffect(false);
        }
	}

    /// <summary>
    /// Shows the current won line. The first pass uses the line's own time, and later passes use
    /// WonEffectShowSecondTime.
    /// </summary>
    void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineCloverOfFortune showedLine  = m_WonLines[m_WonLinesIndex];

        m_EffectTimeout         = !m_IsWonEffectShowFirstTime ? WonEffectShowSecondTime : showedLine.GetShowTime();

        // For a scatter line, every symbol's effect is hidden first, so only the scatter cells
        // stay lit.
        if (showedLine.IsScatter() == true)
        {
            int width   = m_Symbols.GetLength(0);
            int height  = m_Symbols.GetLength(1);

            for (int i = 0; i < width; ++i)
            {
                for (int j = 0; j < height; ++j)
                {
                    m_Symbols[i, j].HideWonEffect();
                }
            }
        }

        showedLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Ends the current line's display and shows the next one. After the last line it decides what
    /// follows: the bonus if that line was a scatter line, the next bonus spin, take and spin on
    /// auto, or another pass while waiting for the player.
    /// </summary>
    void HideWonEffect()
    {
        m_WonEffectTime = 0.0f;

        bool    lastWonEffectInCollection = m_WonLines[m_WonLinesIndex].IsScatter();

        m_WonLines[m_WonLinesIndex].HideWonEffect(false);

		++m_WonLinesIndex;

        if (m_WonLinesIndex < m_WonLines.Count)
        {
			ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled    = false;

            bool isBaseWonEffect    = m_IsWonEffectShowFirstTime;

            // Cleared before any replay, so later passes use the shorter per-line time.
            m_IsWonEffectShowFirstTime  = false;

            m_WonLinesIndex             = 0;

            foreach (CPayLine payLine in m_PayLines)
            {
                payLine.HideOutLines();
                payLine.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            if (lastWonEffectInCollection)
            {
                SetDarkColor();

                // A trigger in the base game sets the free spins, and a trigger in the bonus adds
                // them. For example, 3 left plus 10 gives 13.
                if (m_IsBonusGameActive == false)
                {
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount += BonusSpinCount;
                }

                // The panel receives the bonus flag as it was before the flag is set below.
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

                if (m_IsTournamentActive && m_IsBonusGameActive == false)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }

                m_IsBonusGameActive = true;

                SavePlayerStates();
            }
            else
            {
                if (m_IsBonusGameActive)
                {
                    float bonusInfoTimeout  = CheckBonusGameIcon();

                    StartCoroutine(DelayAction(bonusInfoTimeout, () =>
                    {
                        OnBonusEffectFinished();
                    }));
                }
                else
                {
                    if (m_IsAutoSpin)
                    {
                        TakeWin();

                        // The next auto spin is scheduled only if the tournament can go on.
                        if (CheckTournamentsGame())
                        {
                            StartCoroutine(DelayAction(AutoSpinTimeout, () => {

                                StartSpin();
                            }));
                        }
                    }
                    else
                    {
                        // In manual play the cycle repeats until Take or Risk. The blinking prompt
                        // starts only after the first pass.
                        ShowAllWonEffects();

                        if (isBaseWonEffect)
                        {
                            PlayWaitingTakeWon();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Darkens every landed symbol in dark-colour mode. Pay line labels are darkened in either
    /// mode.
    /// </summary>
    void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            int width   = m_Symbols.GetLength(0);
            int height  = m_Symbols.GetLength(1);

            for (int i = 0; i < width; ++i)
            {
                for (int j = 0; j < height; ++j)
                {
                    m_Symbols[i, j].SetDarkColor();
                }
            }
        }

        foreach (CPayLine payLine in m_PayLines)
        {
            payLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the bonus panel in its finished state, clears the free spins, and offers Take and Risk
    /// instead of Auto.
    /// </summary>
    void FinishBonusGame()
    {
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);

        m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);

        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs _Callback after _DeltaTime seconds as a coroutine on this component, so it stops if the
    /// object is disabled or destroyed.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }

    /// <summary>
    /// Saves state and returns a delay of zero, so callers' delayed actions run on a later frame.
    /// </summary>
    float CheckBonusGameIcon()
    {
        SavePlayerStates();

        return 0.0f;
    }

    void OnBonusEffectFinished()
    {
        // No spins left ends the bonus. Otherwise the next free spin starts.
        if (m_BonusSpinCount <= 0)
        {
            FinishBonusGame();
        }
        else
        {
            StartSpin();
        }
    }

    // Take && Risk buttons effect
    void PlayWaitingTakeWon()
    {
        // Enables both buttons and starts the blinking loop that prompts the player to take or
        // risk the win.
        TakeButton.interactable  = true;
        RiskButton.interactable  = true;

        m_IsWaitingEnabled       = true;
        
        PlayWaitingEffect();
    }

    /// <summary>
    /// Schedules four sprite swaps across one period. With a 2 s period they fall at 0, 0.5, 1.0
    /// and 1.5 s, alternating which button looks lit. It plays the clip and then reschedules itself
    /// after the period for as long as waiting is enabled.
    /// </summary>
    void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            int iterationCount      = 4;
            float deltaTime         = 0.0f;

            for (int i = 0; i < iterationCount; ++i)
            {
                deltaTime               = (PlayWaitingEffectTime / iterationCount) * i;

                bool IsTakeEnabled      = i % 2 == 0;

                StartCoroutine(DelayAction(deltaTime, () =>
                {

                    SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
                }));
            }

            m_Audio.PlayOneShot(WaitingTakeWon);

            // Only the rescheduling coroutine is kept. Pending sprite swaps have no effect after a
            // stop, because SetTakeRiskButtonSprite checks the flag.
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () =>
            {
                
                PlayWaitingEffect();
            }));
        }
    }

    void StopWaitingEfect()
    {
        // Both sprites are reset while the flag is still true. Clearing the flag first would make
        // this call do nothing.
        SetTakeRiskButtonSprite(true, true);

        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled  = false;
    }

    /// <summary>
    /// Changes sprites only while the waiting effect is enabled.
    /// </summary>
    void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (m_IsWaitingEnabled)
        {
            TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;

            RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    /// <summary>
    /// Outside tournaments, bonus state goes to obscured prefs, and lines, bet, win and credits go
    /// to the user manager. In a tournament, the win and bonus state go to the tournament game
    /// instead.
    /// </summary>
    public override void SavePlayerStates()
    {
        if (m_IsTournamentActive == false)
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
    /// Restores the tournament flag first, since it selects the source of all other values. Missing
    /// keys fall back to defaults. The line count starts from the user manager's maximum lines in
    /// both cases.
    /// </summary>
    void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (m_IsTournamentActive == false)
        {
            m_Credits           = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;

            m_ActivePayLinesCount   = UserManager.Instance.MaxLines;

            m_BetLineIndex          = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum                = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;

            m_IsBonusGameActive     = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;

            m_BonusIconType         = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount        = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData  data    = UserManager.Instance.GetCurrentTournament();

            m_Credits               = DefaultCredits;
            m_ActivePayLinesCount   = UserManager.Instance.MaxLines;

            // A tournament uses index 0 with its own fixed bet, which GetBetByIndex returns for
            // any index.
            m_BetLineIndex          = 0;
            m_TournamentBet         = data.m_Bet;
            
            m_WinSum                = data.m_WinSum;

            m_IsBonusGameActive     = data.m_IsBonusGameActive;

            m_BonusIconType         = data.m_BonusIconType;
            m_BonusSpinCount        = data.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(data.m_ID, data.m_Score, data.m_SpinCount, data.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows a video at most once per finished bonus, on the next Take or risk close.
    /// </summary>
    void TryShowVideoAds()
    {
        if (m_WasBonusGamePlaing)
        {
            m_WasBonusGamePlaing    = false;

            // Show video
            if (m_AdsSystem != null)
            {
                m_AdsSystem.ShowVideo();
            }
        }
    }

    /// <summary>
    /// Returns true at most once per debounce window and resets the timer when it accepts a click.
    /// For example, two clicks 0.1 s apart with a 0.3 s window: only the first passes.
    /// </summary>
    bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }

        m_ButtonDisabledTimeout = 0;

        return true;
    }

    /// <summary>
    /// Does nothing outside tournaments. AddTournamentsScore behaves the same way.
    /// </summary>
    void SetTournamentsWin(int _Win)
    {
        if (m_IsTournamentActive)
        {
            m_TournamentGame.SetWin(_Win);
        }
    }

    void AddTournamentsScore(int _Score)
    {
        if (m_IsTournamentActive)
        {
            m_TournamentGame.AddScore(_Score);
        }
    }

    /// <summary>
    /// Ends the game when the tournament cannot continue and no bonus is running, turning auto spin
    /// off first.
    /// </summary>
    bool CheckTournamentsGame()
    {
        if (m_IsTournamentActive && (m_IsBonusGameActive == false) && !m_TournamentGame.CanContinueGame())
        {
            m_IsAutoSpin = false;

            GameOver();

            return false;
        }

        return true;
    }

    /// <summary>
    /// Acts only when the reels have stopped, no bonus is running and the won-line index is not
    /// below the list count. Since the index is reset to 0 after each cycle, in practice that means
    /// the last result had no won lines.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && m_IsBonusGameActive == false)
        {
            CheckTournamentsGame();
        }
    }
}
