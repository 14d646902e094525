/*
 * Runs one slot machine scene. Start loads the saved state, either from ObscuredPrefs and
 * UserManager or from the current tournament, then builds the pay lines and two reel sets (base
 * and bonus). StartSpin charges the bet unless the spin is a bonus or tournament spin, then starts
 * each reel with a staggered delay. The reels call back into OnSymbolFinished, which counts wilds
 * and can extend the remaining reels, and into OnSymbolStopped, which counts down to
 * CheckPayLines. CheckPayLines adds line and scatter wins to m_WinSum, and Update then cycles the
 * won-line effects through HideWonEffect, which can enter or chain the bonus game or start an auto
 * spin. The player then takes the win into credits or risks it, and most changes to the shared
 * credit, bet, line and bonus fields are followed by SavePlayerStates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent (typeof (AudioSource))]
public class CSlotMachineScrollOfAdventure : CSlotMachineBase
{
    /// <summary>
    /// Starting balance. LoadPlayerStates uses it when no "Credits" key is stored, and it is the
    /// balance in every tournament.
    /// </summary>
    public int DefaultCredits = 1000;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Start overwrites RandMin and RandMax from UserManager. Random.Range(int, int) excludes the
    /// upper bound, so -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent chance, during a bonus spin, that a reel keeps its raw offset. For any roll of
    /// Random.Range(0,100) at or above this value, the offset is swapped for
    /// GetSpinOffsetWithoutScatter, so with 2 about 98 of 100 reels take the swapped offset.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    public float ReelDelayTime = 0.4f;
	/// <summary>
	/// Seconds Update waits after a manual spin before it shows the stop button.
	/// </summary>
	public float ShowStopSpinButtonTimeOut = 1.6f;
	/// <summary>
	/// Free spins granted per scatter win. HideWonEffect sets the count to this on entering the
	/// bonus and adds it again when the bonus is retriggered.
	/// </summary>
	public int BonusSpinCount = 10;
	/// <summary>
	/// Step between icon conversions in CheckBonusGameIcon. The next field is the step between
	/// bonus pay line reveals.
	/// </summary>
	public float BonusSetingIconTimeout = 0.25f;
	public float BonusPlayEffectTimeout = 0.3f;
	public float AutoSpinTimeout = 0.5f;
	public float ExitTimeout = 1.0f;

    /// <summary>
    /// A winning line run of at least this many cells gets WT_EXTRA, the long win sound and
    /// ExtraWonEffectTime instead of WonEffectTime.
    /// </summary>
    private int ExtraWonEffectIconCount = 5;
    /// <summary>
    /// Debounce window in seconds, used by Update and IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    /// <summary>
    /// Time each won line is shown on every pass after the first.
    /// </summary>
    private float WonEffectShowSecondTime = 1.0f;
    private float WonEffectTime = 2.0f;
    private float ExtraWonEffectTime = 4.0f;
    private float ScatterEffectTime = 6.0f;
	/// <summary>
	/// True for the first pass through m_WonLines after a spin. While it is true each line uses its
	/// own show time, and the end of this pass starts the take/risk waiting effect.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;
	/// <summary>
	/// ObscuredInt and ObscuredBool come from the anti-cheat library, and arithmetic on them goes
	/// through implicit conversions to int and bool.
	/// </summary>
	private ObscuredInt m_Credits = 0;
	private ObscuredInt m_BetLineIndex = 0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	private ObscuredInt m_WinSum = 0;
	private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Stored as int so it can be saved, with -1 when no bonus icon is chosen. GetBonusIconType
    /// casts it back to the enum.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;
    /// <summary>
    /// Length of one waiting-effect cycle, which PlayWaitingEffect splits into four sprite toggles.
    /// </summary>
    private float PlayWaitingEffectTime = 2f;
	/// <summary>
	/// Picks how icons are dimmed while wins are shown: grayscale in SetGreyscaleIconMode, or dark
	/// tint in SetDarkColor.
	/// </summary>
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;


    //--------------------------Tournament block----------------------------------
    public CAdsSystem m_AdsSystem;
    public GameObject DebugPanel;
    public ObscuredBool m_IsTournamentActive = false;
    public CTournamentGame m_TournamentGame;
    /// <summary>
    /// Per-line bet in a tournament. LoadPlayerStates replaces it with the tournament's bet, and
    /// GetBetByIndex returns it for any index.
    /// </summary>
    private int m_TournamentBet = 10;
    //----------------------------------------------------------------------------

    //--------------------------Reels block--------------------------------------
    public static Vector2 CellSize = new Vector2(1.42f, 1.28f);
    /// <summary>
    /// Number of label slots one cell height is divided into. With height 1.28 and 5 slots each
    /// step is 0.256.
    /// </summary>
    public static int LabelOnSymbol = 5;

    //------Type of pay line activation(last icon for set, or first)---------
    public ECheckPayLinesType CheckType;

    //------Default credits, bet count and icon count-------------------------
    public int DefaultBetIndex;

    //------Reels controllers for Base and Bonus backgrounds-----------------
    public CReelScrollOfAdventure[] BaseReel;
    public CReelScrollOfAdventure[] BonusReel;

    //------One pay line in active pay line class block---------------------
    public CPayLine PayLineBase;
    public CPayLineConfig PayLinesConfig;


    //------Array of all symbols in game from top to bottom-----------------
    private CReelScrollOfAdventure[] m_Reels;
    private CReelScrollOfAdventure[] m_Reels_Base;
    private CReelScrollOfAdventure[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Grid indexed [reel, row] and filled by OnSymbolFinished as symbols settle. Entries stay null
    /// until a spin lands, which is why some loops check for null.
    /// </summary>
    private CSymbolScrollOfAdventure[,] m_Symbols;
    /// <summary>
    /// Sum of what each reel's StartSpin returns. OnSymbolStopped counts it down, and a value above
    /// 0 means a spin is still running.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per-reel count of visible symbols that finished this spin. A reel is done when its count
    /// reaches SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters of labels already placed, read and advanced by the label offset methods.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    /// <summary>
    /// Wins found by the last CheckPayLines. m_WonLinesIndex is the one currently being shown.
    /// </summary>
    private List<CWonLineScrollOfAdventure> m_WonLines;
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;
    private float m_ButtonDisabledTimeout;
    /// <summary>
    /// m_WonEffectTime builds up in Update, and m_EffectTimeout is the limit that moves to the next
    /// won line.
    /// </summary>
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    /// <summary>
    /// Set when a bonus game finishes and cleared by a paid spin. TryShowVideoAds clears it when it
    /// shows a video.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    /// <summary>
    /// Number of ST_WILD symbols that have landed so far in this spin.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// Lets the remaining reels be extended at most once per spin. StopSpin clears it so a manual
    /// stop is not undone.
    /// </summary>
    private bool m_CanContinueSpin;
    /// <summary>
    /// True while the take/risk blink loop runs. SetTakeRiskButtonSprite ignores calls while it is
    /// false.
    /// </summary>
    private bool m_IsWaitingEnabled;
    /// <summary>
    /// Handle of the latest rescheduling coroutine, so StopWaitingEfect can cancel the loop.
    /// </summary>
    private Coroutine m_WaitingEffect;
    //-----------------------------------------------------------------------

    //--------------------------Menu info block------------------------------
    public CMenuInfo m_MenuInfo;
    //-----------------------------------------------------------------------

    //--------------------------UI controls block----------------------------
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
    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    //-----------------------------------------------------------------------

    //--------------------------Bet line config block------------------------
    public int[] BetLineConfig;
    //-----------------------------------------------------------------------

    //--------------------------Bonus game block-----------------------------
    public CBonusGameScrollOfAdventure m_BonusGame;
    //-----------------------------------------------------------------------

    //--------------------------Risk game block------------------------------
    public CRiskGameScrollOfAdventure m_RiskGame;
    //-----------------------------------------------------------------------

    //--------------------------Audio block----------------------------------
    //-----------------------Main----------------------
    public AudioClip ReelSpin;
    public AudioClip ReelSpinBonus;
    public AudioClip ReelStop;
    //------------------Buttons.Input----------------
    public AudioClip AutoStart;
    public AudioClip AutoStop;
    public AudioClip BackClose;
    public AudioClip Bet;
    public AudioClip InfoClose;
    public AudioClip InfoNext;
    public AudioClip Lines;
    public AudioClip TakeWon;
    public GameObject ButtonsAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;
    //----------------Effects.Square-----------------
    public List<AudioClip> Scatters;
    //----------------Effects.Icons.Short------------
    public List<AudioClip> IconsWonShort;
    //----------------Effects.Icons.Long-------------
    public List<AudioClip> IconsWonLong;
    //----------------Effects.Icons.Scatter----------
    public AudioClip IconsWonScatter;
    //----------------Effects.Icons.Bonus------------
    public AudioClip IconsWonBonus;
    public AudioClip IconsSetBonus;
    //----------------Effects.Icons.Bonus------------
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    //----------------Effects.Icons.Other------------
    public AudioClip WaitingTakeWon;
    //-----------------Effects.Music-----------------
    public GameObject BonusBackgroundGroup;
    //-----------------------------------------------------------------------

    //--------------------------Start block----------------------------------
    private void Start()
    {
		// Banners are shown only when an ads system is assigned.
		if (m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}

        // Keeps the device screen awake during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Frame rate is held low during setup. Init sets vSync back to 1 and the target to 40.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // Each camera is found by name and given the shared aspect ratio. GameObject.Find returns
        // null for a missing name, and the GetComponent call would then throw.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Server-side user settings override the inspector values for spin offsets and the bonus
        // scatter chance.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        // Loading comes first because Init reads the loaded bonus, bet, line and win values.
        LoadPlayerStates();
        Init();
    }

    private void Init()
    {
        // Pay lines come before reels because the later calls in Init, such as
        // UpdateBetLineControls, index m_PayLines.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // In a tournament the base bet and line controls are hidden.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus game is resumed. If free spins remain, the next bonus spin starts at once.
        // Otherwise the flag is cleared and the base reels, which InitReels picked from the flag,
        // are swapped back in.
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

        // A win left untaken when the last session ended is paid into credits at load, outside a
        // bonus game. For example, a saved win of 300 on 1000 credits gives 1300.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();
        // Total stake shown is the bet per line times the active lines, so 5 × 20 = 100.
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = GetBet().ToString();
        UpdateBetLineControls();
        // Credits are not checked during a bonus because bonus spins cost nothing.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // m_WonLines is created here, so it exists before any spin reaches CheckPayLines.
        m_WonLines = new List<CWonLineScrollOfAdventure>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        // Restores normal frame pacing after setup.
        QualitySettings.vSyncCount = 1;;
        Application.targetFrameRate = 40;
    }

	private void Update()
	{
		// The timer stops growing once it passes ButtonDisabledTime. IsButtonClickEnabled resets
		// it to 0 on each accepted click.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			m_ButtonDisabledTimeout += Time.deltaTime;
		}

		// The stop button appears once, ShowStopSpinButtonTimeOut seconds after a manual spin
		// starts.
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

		// Each won line stays shown for m_EffectTimeout seconds. HideWonEffect then moves to the
		// next one or ends the pass.
		if (m_IsWonEffectEnabled)
		{
			m_WonEffectTime += Time.deltaTime;
			if (m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect();
			}
		}
	}
    //-----------------------------------------------------------------------


    //--------------------------Spin block-----------------------------------
    public void StartSpin()
    {
        // Per-spin state is reset before the reels move, so wild counting and reel extension start
        // fresh.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        // Paying for the spin has three cases. A bonus spin uses one free spin, a tournament spin
        // is handed to the tournament object, and otherwise the stake is taken from credits, for
        // example bet 10 × 20 lines = 200.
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
        // The delayed stop button and the auto button are offered only on manual spins outside a
        // bonus.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int ReelsCount = m_Reels.Length;
        for (int i = 0; i < ReelsCount; i++)
        {
            // Reels start in check order, so the first reel read by CheckPayLines also stops
            // first. Start delays are ReelDelayTime × i, which gives 0, 0.4, 0.8 and so on.
            int CurrentReel = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? (ReelsCount - 1 - i) : i;
            int Offset = Random.Range(RandMin, RandMax);
            if (m_IsBonusGameActive)
            {
                // In a bonus spin most reels get an offset that avoids a scatter, which limits
                // retriggers.
                if (Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
                {
                    Offset = m_Reels[CurrentReel].GetSpinOffsetWithoutScatter(Offset);
                }
            }
            // Each reel's returned count is added to the total that OnSymbolStopped counts down.
            m_SpinedSymbolsCount += m_Reels[CurrentReel].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, Offset);
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        // The charged credits and the lowered bonus spin count are saved before the result is
        // known.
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
        // Clearing this flag keeps OnSymbolFinished from extending reels after a manual stop.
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
    public int GetBetByIndex(int BetIndex)
    {
        // In a tournament every index maps to the fixed tournament bet. Otherwise the index must
        // be valid in BetLineConfig.
        return m_IsTournamentActive ? m_TournamentBet : BetLineConfig[BetIndex];
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeScrollOfAdventure _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }
    public ESymbolTypeScrollOfAdventure GetBonusIconType()
    {
        return (ESymbolTypeScrollOfAdventure)(int)m_BonusIconType;
    }
    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }
    //-----------------------------------------------------------------------

    //--------------------------Reels block----------------------------------
    private void InitReels ()
	{
        m_Reels_Base = new CReelScrollOfAdventure[CSlotMachineBase.ReelsCount];
        m_Reels_Bonus = new CReelScrollOfAdventure[CSlotMachineBase.ReelsCount];
        m_SpinedReels = new int[CSlotMachineBase.ReelsCount];

        for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
        {
            var Reel = BaseReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            // Each reel starts at a random offset, so the first screen varies between sessions.
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = Reel;
        }

        for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
        {
            var Reel = BonusReel[i];
            Reel.Init(this, i);
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = Reel;
        }

        // Only the reel set for the loaded bonus state is made current and visible.
        SetCurrentReel(m_IsBonusGameActive); 
    }

    public void SetCurrentReel (bool IsBonusGameActive)
    {
        // Only one reel set is visible at a time. m_Reels is switched along with the visibility,
        // so spins and checks use the shown set.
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

    private void SetVisibleStatusReel(CReelScrollOfAdventure[] ReelList, bool IsVisible)
    {
        foreach (var Reel in ReelList)
        {
            // Each symbol object on the reel is turned on or off directly.
            foreach(var Symbol in Reel.m_Symbols)
            {
                Symbol.gameObject.SetActive(IsVisible);
            }
        }
    } 
    //-----------------------------------------------------------------------

    //--------------------------Pay line block-------------------------------
    private void InitPayLines()
    {
        // One label counter per visible row, all starting at slot 0.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];
        for (int i = 0; i < SymbolsCount; ++i)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int Count = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[Count];
        for (int i = 0; i < Count; i++)
        {
            // Each pay line is a copy of the PayLineBase prefab. It is given its index, the total
            // line count, its colour and its cells from PayLinesConfig, then placed under this
            // object.
            var PayLine = Instantiate(PayLineBase);
            PayLine.Init(this, i, Count, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, 
                         PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            PayLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = PayLine;
        }
    }

    private CPayLine CreateScatterLine (List<Vector2> _Cells)
    {
        // Builds a line that is not in the config, from the given wild cells. It uses the scatter
        // colour, index 0, a count of 0 and true for the flag argument that InitPayLines passes as
        // false.
        var PayLine = Instantiate(PayLineBase);
        PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, 
                     PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        PayLine.GetComponent<Transform>().SetParent(transform);
        return PayLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolScrollOfAdventure[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
    }

    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolScrollOfAdventure _Symbol)
    {
        // Symbols that land outside the visible rows are ignored, so only the grid cells are
        // recorded and counted.
        if (_SymbolIndex < 0 || _SymbolIndex >= CSlotMachineBase.SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        ++m_SpinedReels[_ReelIndex];
        // Wilds are counted as they land. The scatter sound, the reel extension and the scatter
        // win all use ST_WILD.
        if (_Symbol.GetSymbolType() == ESymbolTypeScrollOfAdventure.ST_WILD)
        {
            ++m_ScatterCount;
        }

        int m_ReelCount = m_Reels.Length;

        // The code below runs once per reel, when its last visible symbol has landed.
        if (m_SpinedReels[_ReelIndex] != CSlotMachineBase.SymbolsCount)
        {
            return;
        }

        bool IsValidColumn = false;
        for (int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
        {
            if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeScrollOfAdventure.ST_WILD)
            {
                IsValidColumn = true;
                break;
            }
        }

        // ReelsLeft is the number of reels still to stop after this one in check order. Left to
        // right with 5 reels, reel 1 leaves 3.
        int ReelsLeft = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? _ReelIndex : (m_ReelCount - _ReelIndex - 1);
        // The rising scatter sound plays only when this reel shows a wild and three wilds can
        // still be reached. The clip index is the wild count minus 1, which is at least 0 here
        // because this reel holds a wild. For example, the second wild plays Scatters[1].
        AudioClip ReelStopAudio = (IsValidColumn && (m_ScatterCount + ReelsLeft) >= 3) ? Scatters[m_ScatterCount - 1] : ReelStop; 
        m_Audio.PlayOneShot(ReelStopAudio);
        // Once two wilds have landed and reels remain, each remaining reel spins longer. Each
        // extension is half of ScatterSpinTime longer than the one before, so with 1.5 the times
        // are 1.5, 2.25 and 3.0.
        if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
        {
            // The bonus spin loop starts only after this reel's stop sound has finished.
            StartCoroutine(DelayAction(ReelStopAudio.length, delegate
            {
                m_Audio.Stop();
                m_Audio.PlayOneShot(ReelSpinBonus);
            }));

            float _SpinTime = ScatterSpinTime;
            for (int i = 0; i < ReelsLeft; ++i)
            {
                int NextReel = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? (_ReelIndex - 1 - i) : (_ReelIndex + 1 + i);
                m_Reels[NextReel].ContinueSpin(_SpinTime, ScatterSpinSpeed);
                _SpinTime += ScatterSpinTime / 2;
            }
            m_CanContinueSpin = false;
        }
    }

    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolScrollOfAdventure _Symbol)
    {
        // When the last expected symbol stops, the reel sound is cut and results are checked after
        // one ReelStop clip length.
        --m_SpinedSymbolsCount;
        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();
            StartCoroutine(DelayAction(ReelStop.length, delegate
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }

    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        // The parameters describe the bonus panel state as it closed. A finished bonus ends the
        // mode, and any other state keeps it on.
        bool WasGameInBonusState = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;

		HideAllWonEffects();

        m_IsAutoSpin = false;
        // Three outcomes follow. A finished bonus queues a video ad, clears the bonus icon and
        // starts the take/risk blink. A retrigger inside a bonus first plays the bonus icon
        // animation and spins after it ends. A first entry spins at once.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeScrollOfAdventure.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (WasGameInBonusState)
        {
            float DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DeltaTime, delegate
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
        // Take and Risk stay locked from card choice until OnRiskGameFinished.
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        // Risk is re-enabled for all results. A loss zeroes the win and offers only the close
        // button, and a dead heat keeps the win unchanged.
        RiskButton.interactable = true;
        switch(_Result)
        {
            case ERiskResult.RR_Lost:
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
                break;

            default:
                {
                    TakeButton.interactable = true;
                    PlayWaitingTakeWon();

                    if (_Result != ERiskResult.RR_DeadHeat)
                    {
                        // A risk win doubles the pending win, for example 150 to 300, and the
                        // doubled value is saved.
                        m_WinSum *= 2;
                        WinText.text = m_WinSum.ToString();
                        SetTournamentsWin(m_WinSum);
                        SavePlayerStates();
                        m_Audio.PlayOneShot(RiskWon);
                    }
                }
                break;

        }
    }
	public void OnRiskGameHided ()
	{
		// Closing the risk panel rechecks affordability, which can trigger GameOver, and the
		// tournament end condition.
		CheckCredits();
        CheckTournamentsGame();
	}
		
	//-----------------------------------------------------------------------

    //--------------------------Buttons block--------------------------------
    public override void ExitToLobby()
    {
        // The scene change waits ExitTimeout seconds so the close sound can play. Ads are shut
        // down first when an ads system is present.
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, delegate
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
		StartCoroutine(DelayAction(ExitTimeout, delegate
		{
			if (m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
			// The current scene name is stored so the free credits scene can come back here.
			UserManager.Instance.SetPreviorsScene("Slot1");
			SceneManager.LoadScene("FreeCredits");
		}));
	}
    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, delegate
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }
            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// These four handlers only request a change. SetActivePayLinesCount and SetBetLineIndex check
    /// the range and the debounce.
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

    public void OnCheatBonusButtonClick()
    {
        // Forces a bonus with one free spin. The panel is shown with the bonus state from before
        // the flag is set to true, so it opens as a new bonus.
        m_BonusSpinCount = 1;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
        if (m_IsTournamentActive && !m_IsBonusGameActive)
        {
            m_TournamentGame.SetUIVisible(false, true);
        }
        m_IsBonusGameActive = true;
    }

    public void OnCheatSwitchEffectButtonClick()
    {
        // Toggles the debug panel.
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    public void OnInfoButtonClick()
    {
        // Clears the win display before the info menu opens and fills the pay table for the
        // current bet and lines.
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

    public void OnAutoButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            // Auto mode removes manual spin, stop and auto controls. The next spin comes from
            // CheckPayLines or HideWonEffect.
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
            // If win effects are still cycling, the take, risk and spin controls that auto mode
            // hid are brought back.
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
            // An open risk panel is closed first, so its controls are reset before the win is
            // taken.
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

    public void OnRiskButtonClick()
    {
        // The risk handler has no debounce. It stops the blink and clears the win effects before
        // the risk panel opens.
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
        // Take and Risk are hidden here but made interactable again, ready for the next win.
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
    //-----------------------------------------------------------------------

    //--------------------------Bet lines functions block---------------------
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        // The pending win is always added to credits. Sound, display, tournament score and saving
        // happen only when it is above 0.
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

        // After collecting, the bet may be lowered or the game ended if the next stake can't be
        // paid.
        CheckCredits();
        CheckTournamentsGame();
    }

	private bool CheckCredits ()
	{
        // Tournament play has its own end rules in CheckTournamentsGame, so it is never limited by
        // credits.
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool TotalCreditsEnough = false;
		// The pending win counts toward affordability. Bet index and line count are lowered until
		// bet × lines fits. For example, with bets {1,5,10}, index 2, 20 lines and 150 total,
		// 10×20=200 is too much, so the index drops to 1 (5×20=100) and all 20 lines stay.
		int TotalCredits = m_Credits + m_WinSum;
		for (int i = m_BetLineIndex; i >= 0; --i)
		{
			// Index 0 is always accepted, so the bet never goes below the smallest step.
			if(i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= TotalCredits)
			{
				m_BetLineIndex = i;
				break;
			}
		}

		// The line count is then lowered. With bet 1 and 15 total, lines drop from 20 to 15. Only
		// when even one line is unaffordable does the loop end without success, which leads to
		// GameOver.
		for (int i = m_ActivePayLinesCount; i >= 1; --i)
        {
            if (GetBet() * i <= TotalCredits)
            {
                m_ActivePayLinesCount = i;
				TotalCreditsEnough = true;
                break;
            }
        }

        UpdateBetLineControls();

		if (!TotalCreditsEnough)
		{
			GameOver();
            return false;
		}
        return true;
	}

    public void GameOver()
    {
        // Every control is disabled before the end menu. A tournament ends its game and shows its
        // final score instead of the plain game over menu.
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
        // A count from 1 to the number of pay lines is accepted only after the click debounce.
        if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;

            HideAllWonEffects();

            // The old lines are hidden before the new count is shown, so lowering the count leaves
            // no stale lines.
            for (int i = 0; i < m_ActivePayLinesCount; i++)
            {
                m_PayLines[i].HideLine();
            }

            m_ActivePayLinesCount = _Count;
            for (int i = 0; i < m_ActivePayLinesCount; i++)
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
        // The index must be valid in BetLineConfig and the click must pass the debounce.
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
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        // A raise is offered only if the larger stake fits current credits, not counting any
        // pending win. For example, at 10 credits with bet 1 and 10 lines, adding a line would
        // cost 11 and is disabled.
        bool IncPayLinesEnable = (m_ActivePayLinesCount < m_PayLines.Length) &&
            (GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits);

        bool IncBetLineEnable = (m_BetLineIndex < (BetLineConfig.Length - 1)) && 
            (GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits);

        // Bet and line buttons are locked during auto play, a bonus, win effects, the risk game, a
        // spin, or while a win is still untaken.
        bool CommonButtonsEnable = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled 
            && !m_IsRiskGameActive && (m_SpinedSymbolsCount <= 0) && (m_WinSum == 0);

        IncLinesButton.interactable = CommonButtonsEnable && IncPayLinesEnable;
        IncBetLineButton.interactable = CommonButtonsEnable && IncBetLineEnable;
        DecLinesButton.interactable = CommonButtonsEnable && (m_ActivePayLinesCount > 1);
        DecBetLineButton.interactable = CommonButtonsEnable && m_BetLineIndex > 0;

        // Lines past the active count are hidden on every update.
        for(int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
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
        // Hiding the controls also hides every pay line. Showing them again does not bring the
        // lines back.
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
        // The pay table is refreshed only while the info menu is visible.
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }
    //-----------------------------------------------------------------------

    //--------------------------Pay line check block-------------------------
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Grid coordinates are centred with integer division. With 5 reels ReelsCount/2 is 2, so
        // reel 0 sits at -2 × 1.42 = -2.84 and reel 2 at 0.
        return new Vector2((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x,
                           (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
    }

    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float Offset = CellSize.y / LabelOnSymbol;
        // Each call takes the next slot for the row and alternates around the centre. Counter
        // values 0, 1, 2, 3, 4 give offsets of 0, -1, +1, -2, +2 steps, where one step is
        // CellSize.y / LabelOnSymbol.
        int PositionIndex = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        if ((PositionIndex % 2) != 0)
        {
            PositionIndex = -PositionIndex - 1;
        }
        return (PositionIndex / 2) * Offset;
    }

    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float Offset = CellSize.y / LabelOnSymbol;
        // Same alternating slot sequence as the left side, using its own per-row counters.
        int PositionIndex = m_RightLabelPositionYOffsets[_SymbolIndex]++;
        if ((PositionIndex % 2) != 0)
        {
            PositionIndex = PositionIndex * -1 - 1;
        }
        return (PositionIndex / 2) * Offset;
    }

    private void CheckPayLines()
    {
        // Results are rebuilt from scratch. m_WinSum is not reset here, so it keeps building
        // across bonus spins until it is taken.
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            var SpinedIndexInActiveLineList = new List<int>();
            var SpinedSymbolInActiveLineList = new List<CSymbolScrollOfAdventure>();

            var SpinedIndexInInActiveLineList = new List<int>();
            var SpinedSymbolInInActiveLineList = new List<CSymbolScrollOfAdventure>();

            Vector2[] LineCells = PayLinesConfig.GetLineCells(i);
            // The run starts at the line's first cell in check order, which is the last cell for
            // right-to-left.
            int Index = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? (LineCells.Length - 1) : 0;
            CSymbolScrollOfAdventure Symbol = m_Symbols[(int)LineCells[Index].x, (int)LineCells[Index].y];
            ESymbolTypeScrollOfAdventure PrecType = Symbol.GetSymbolType();
            // A wild at the start leaves the run type undecided (ST_INVALID), so the first
            // non-wild decides it.
            ESymbolTypeScrollOfAdventure Type = (PrecType != ESymbolTypeScrollOfAdventure.ST_WILD) ? PrecType : ESymbolTypeScrollOfAdventure.ST_INVALID;

            SpinedIndexInActiveLineList.Add(Index);
            SpinedSymbolInActiveLineList.Add(Symbol);

            // The wild-only run is seeded only when the first cell is a wild.
            if (PrecType == ESymbolTypeScrollOfAdventure.ST_WILD)
            {
                SpinedIndexInInActiveLineList.Add(Index);
                SpinedSymbolInInActiveLineList.Add(Symbol);
            }

            for (int j = 1; j < LineCells.Length; j++)
            {
                int Index2 = CheckType == ECheckPayLinesType.CPT_RightToLeft ? (Index - j) : j;
                var Symbol2 = m_Symbols[(int)LineCells[Index2].x, (int)LineCells[Index2].y];
                var Type2 = Symbol2.GetSymbolType();

                // The run stops at the first non-wild that differs from the decided type. Wilds
                // never stop it.
                if (Type != ESymbolTypeScrollOfAdventure.ST_INVALID
                 && Type != Type2 
                 && Type2 != ESymbolTypeScrollOfAdventure.ST_WILD)
                {
                    break;
                }

                // Symbol follows the latest non-wild, so the run's cost and minimum size come from
                // the matched symbol. It stays the first wild only if every cell is wild.
                if (Type2 != ESymbolTypeScrollOfAdventure.ST_WILD)
                {
                    Type = Type2;
                    Symbol = Symbol2;
                }

                SpinedIndexInActiveLineList.Add(Index2);
                SpinedSymbolInActiveLineList.Add(Symbol2);

                // The second list grows only while every cell so far is a wild. Any non-wild cell
                // empties it for good, so its prize applies only to a walk made of wilds from the
                // line's start.
                if (SpinedIndexInInActiveLineList.Count == j && Type2 == ESymbolTypeScrollOfAdventure.ST_WILD)
                {
                    SpinedIndexInInActiveLineList.Add(Index2);
                    SpinedSymbolInInActiveLineList.Add(Symbol2);
                }
                else
                {
                    SpinedIndexInInActiveLineList.Clear();
                    SpinedSymbolInInActiveLineList.Clear();
                }

                PrecType = Type2;
            }

            int SpinedInActiveLineSize = SpinedIndexInActiveLineList.Count;
            int MinActiveLineMatch = Symbol.GetMinSize();
            int SpinedInInActiveLineSize = SpinedIndexInInActiveLineList.Count;
            // The wild-only run must cover all reels unless it has entries, in which case the
            // wild's own minimum size is used.
            int MinInActiveLineMatch = GetReelsCount();
            if (SpinedInInActiveLineSize != 0)
            {
                MinInActiveLineMatch = SpinedSymbolInInActiveLineList[0].GetMinSize();
            }

            // A line pays if either the mixed run or the pure wild run is long enough.
            if ((SpinedInActiveLineSize >= MinActiveLineMatch)
             || (SpinedInInActiveLineSize >= MinInActiveLineMatch))
            {
                // The mixed run pays cost(run length) × bet. The pure wild run is also multiplied
                // by the active line count.
                int WinInActiveSum = Symbol.GetCost(SpinedInActiveLineSize) * GetBet();
                int WinInInActiveSum = 0;
                if (SpinedInInActiveLineSize != 0)
                {
                    WinInInActiveSum = SpinedSymbolInInActiveLineList[0].GetCost(SpinedInInActiveLineSize) * GetBet() * m_ActivePayLinesCount;
                }

                // Only the larger of the two wins is recorded, and a tie goes to the wild run.
                if (WinInActiveSum > WinInInActiveSum)
                {
                    float EffectTime = WonEffectTime;
                    EWonType WonType = EWonType.WT_BASE;
                    AudioClip Audio = IconsWonShort[(int)Type];

                    if (SpinedInActiveLineSize >= ExtraWonEffectIconCount)
                    {
                        EffectTime = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        Audio = IconsWonLong[(int)Type];
                    }
                    // Icons are grayed only before the first win is added, so this happens once
                    // per check.
                    SetGreyscaleIconMode();
                    foreach (var Symbol3 in SpinedSymbolInActiveLineList)
                    {
                        Symbol3.ShowWonEffect(WonType);
                    }
                    m_WonLines.Add(new CWonLineScrollOfAdventure(WinInActiveSum, m_PayLines[i], SpinedIndexInActiveLineList, SpinedSymbolInActiveLineList, EffectTime, WonType, m_Audio, Audio));
                    m_WinSum += WinInActiveSum;
                }
                else
                {
                    SetGreyscaleIconMode();
                    foreach (var Symbol3 in SpinedSymbolInActiveLineList)
                    {
                        Symbol3.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLineScrollOfAdventure(WinInInActiveSum, m_PayLines[i], SpinedIndexInInActiveLineList, SpinedSymbolInInActiveLineList, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
                    m_WinSum += WinInInActiveSum;
                }
            }
        }

        // Every wild on the grid is collected, wherever it is. ScatterIndex ends as the count and
        // also numbers the entries 0 to n-1.
        var Indexes = new List<Vector2>();
        var IndexesInReel = new List<int>();
        var Symbols = new List<CSymbolScrollOfAdventure>();
        int ScatterIndex = 0;
        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            for (int j = 0; j < CSlotMachineBase.SymbolsCount; j++)
            {
                var Symbol = m_Symbols[i, j];
                if (Symbol.GetSymbolType() == ESymbolTypeScrollOfAdventure.ST_WILD)
                {
                    Indexes.Add(new Vector2(i, j));
                    Symbols.Add(Symbol);
                    IndexesInReel.Add(ScatterIndex++);
                }
            }
        }

        // Enough wilds anywhere give a scatter win of cost(count) × bet × lines, shown as a built
        // line. Take and Risk are locked because this win leads into the bonus game.
        if (Symbols.Count > 0 && Symbols[0].GetMinSize() <= ScatterIndex)
        {
            SetGreyscaleIconMode();
            var FakePayLine = CreateScatterLine(Indexes);
            int WinSum = Symbols[0].GetCost(ScatterIndex) * GetBet() * m_ActivePayLinesCount;
            m_WonLines.Add(new CWonLineScrollOfAdventure(WinSum, FakePayLine, IndexesInReel, Symbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
            m_WinSum += WinSum;
            TakeButton.interactable = false;
            RiskButton.interactable = false;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // Outside tournaments, CheckCredits can end the game here, and nothing after it runs.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // When nothing was won and the tournament can't go on, processing stops after GameOver.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // What follows has three branches. Wins start the display cycle. With no win, a bonus spin
        // plays its icon animation and then continues, and auto play takes the zero win and spins
        // again after AutoSpinTimeout.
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
            float DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DeltaTime, delegate
            {
                OnBonusEffectFinished();
            }));
        }
        else if (m_IsAutoSpin)
        {
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, delegate
            {
                StartSpin();
            }));
        }
    }

	private void SetGreyscaleIconMode ()
	{
		// Runs only in grayscale mode and only before any win is recorded for this check.
		if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
		{
			return;
		}
		CSymbolScrollOfAdventure[,] Symbols = m_Symbols;
		int Width = Symbols.GetLength(0);
		int Height = Symbols.GetLength(1);
		for (int i = 0; i < Width; i++)
		{
			for (int j = 0; j < Height; j++)
			{
				CSymbolScrollOfAdventure Symbol = Symbols[i, j];
				if (Symbol != null)
				{
					Symbol.SetGrayScaleMode();
				}
			}
		}
	}

    private void ShowAllWonEffects()
    {
        // Starts the display at the first won line and resets the timer that Update uses. Bonus
        // music pauses while wins are shown.
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0.0f;

        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
    }

    private void HideAllWonEffects()
    {
        // Clears all line outlines, label colours and symbol effects. Grid entries not filled yet
        // are skipped.
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (var Line in m_PayLines)
        {
            Line.HideOutLines();
            Line.SetLabelBaseColor();
        }

        var Symbols = m_Symbols;
        int Width = Symbols.GetLength(0);
        int Height = Symbols.GetLength(1);
        for (int i = 0; i < Width; ++i)
        {
            for (int j = 0; j < Height; ++j)
            {
                var Symbol = Symbols[i, j];
                if (Symbol != null)
                {
                    Symbol.SetBaseColor();
                    Symbol.HideWonEffect();
                }
            }
        }
    }

    private void ShowWonEffect()
    {
        SetDarkColor();
        var CurrentWonLine = m_WonLines[m_WonLinesIndex];
        // The first pass uses each line's own duration, and later passes use
        // WonEffectShowSecondTime. For example, an extra win shows for 4 s first and then 1 s.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? CurrentWonLine.GetShowTime() : WonEffectShowSecondTime;

        // A scatter win first clears the effects of all other symbols, so only the scatter cells
        // stand out.
        if (CurrentWonLine.IsScatter())
        {
            var Symbols = m_Symbols;
            int Width = Symbols.GetLength(0);
            int Height = Symbols.GetLength(1);
            for (int i = 0; i < Width; ++i)
            {
                for (int j = 0; j < Height; ++j)
                {
                    Symbols[i, j].HideWonEffect();
                }
            }
        }
        CurrentWonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    private void HideWonEffect()
    {
        m_WonEffectTime = 0.0f;

        // The scatter line is added last in CheckPayLines. When the pass ends on it, the branch
        // below enters or extends the bonus.
        bool WasScatterEffect = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;
        if(m_WonLinesIndex < m_WonLines.Count)
        {            
            ShowWonEffect();
            return;
        }

        // End of a full pass: the index goes back to 0 and later passes are marked as repeats.
        m_IsWonEffectEnabled = false;
        bool WasShowFirstTime = m_IsWonEffectShowFirstTime;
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

        // The scatter sets a fresh free spin count on entry or adds to the one running. The panel
        // opens with the old bonus flag before it is set to true, and the tournament interface is
        // hidden only on a first entry.
        if(WasScatterEffect)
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
            float DeltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DeltaTime, delegate
            {
                OnBonusEffectFinished();
            }));
        }
        else if (m_IsAutoSpin)
        {
            // Auto play collects the win and spins again only if the tournament can still go on.
            TakeWin();
            if (CheckTournamentsGame())
            {
                StartCoroutine(DelayAction(AutoSpinTimeout, delegate
                {
                    StartSpin();
                }));
            }
        }
        else
        {
            // Manual play repeats the display until the player acts. The take/risk blink starts
            // once, after the first pass.
            ShowAllWonEffects();

			if (WasShowFirstTime)
			{
				PlayWaitingTakeWon();
			}
        }
    }

    private void SetDarkColor()
    {
        // Icons are darkened only in dark mode, but pay line labels are darkened in both modes.
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            var Symbols = m_Symbols;
            int Width = Symbols.GetLength(0);
            int Height = Symbols.GetLength(1);
            for (int i = 0; i < Width; ++i)
            {
                for (int j = 0; j < Height; ++j)
                {
                    Symbols[i, j].SetDarkColor();
                }
            }
        }

        foreach (var Line in m_PayLines)
        {
            Line.SetLabelDarkColor();
        }
    }

    private void FinishBonusGame ()
	{
        // The panel is shown in its finished state. The free spin count is cleared, and Take and
        // Risk are offered for the total bonus win.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);

		m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false); 
	}

    private IEnumerator DelayAction (float _DeltaTime, System.Action _Callback)
    {
        // The callback runs on a later frame, even with a zero delay, and only while the coroutine
        // keeps running.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Returns the total length in seconds of the animation it schedules, so callers can delay the
    /// next step by that much. It returns 0 when fewer reels show the bonus icon than the icon's
    /// min size.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        // Starts from clean effects so the bonus animation is not mixed with line wins.
        HideAllWonEffects();

        var Indexes = new List<Vector2>();
        var IndexesInReel = new List<int>();
        var Symbols = new List<CSymbolScrollOfAdventure>();
        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            for (int j = 0; j < CSlotMachineBase.SymbolsCount; j++)
            {
                var Symbol = m_Symbols[i, j];
                if (Symbol.GetSymbolType() == GetBonusIconType())
                {
                    Symbols.Add(Symbol);
                    // Indexes and IndexesInReel hold one entry per reel that shows the icon.
                    if (!IndexesInReel.Contains(i))
                    {
                        Indexes.Add(new Vector2(i, j));
                        IndexesInReel.Add(i);
                    }
                }
            }
        }

        int SpinedIndexSize = Indexes.Count;
        // Symbols[0] can be read because a reel in Indexes means at least one matching symbol was
        // collected.
        if ((SpinedIndexSize == 0)
          || (SpinedIndexSize < Symbols[0].GetMinSize()))
        {
            return 0;
        }

        var SymbolsZero = m_Symbols;
        int WidthZero = SymbolsZero.GetLength(0);
        int HeightZero = SymbolsZero.GetLength(1);
        for (int i = 0; i < WidthZero; ++i)
        {
            for (int j = 0; j < HeightZero; ++j)
            {
                SymbolsZero[i, j].HideWonEffect();
            }
        }

        // In grayscale mode the matching icons are restored first, so they stand out from the
        // graying below.
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (var Symbol in Symbols)
            {
                Symbol.SetDefaultMode();
            }
        }

        RuntimeAnimatorController BonusAnimatorController = Symbols[0].GetAnimatorController();
        // Each active line pays cost(number of reels with the icon) × bet. For example, cost 20 at
        // bet 5 gives 100 per line.
        int BonusIconSum = Symbols[0].GetCost(SpinedIndexSize) * GetBet();
        float DeltaTime = 0.0f;
        // DeltaTime is still 0 here, so every non-matching icon turns gray on the next frame.
        for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
        {
            for (int j = 0; j < CSlotMachineBase.SymbolsCount; j++)
            {
                var Icon = m_Symbols[i, j];
                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    StartCoroutine(DelayAction(DeltaTime, delegate 
                    {
                        Icon.SetGrayScaleMode();
                    }));
                }
            }
        }

        // On each reel with the icon, every other cell is turned into the bonus icon, from the
        // bottom row up, each one BonusSetingIconTimeout after the last. Three rows with one match
        // give two changes, at 0.25 and 0.5.
        foreach (var Index in Indexes)
        {
            for (int i = CSlotMachineBase.SymbolsCount - 1; i >= 0; --i)
            {
                var Icon = m_Symbols[(int)Index.x, i];
                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    DeltaTime += BonusSetingIconTimeout;
                    StartCoroutine(DelayAction(DeltaTime, delegate
                    {
                        Icon.SetDefaultMode();
                    }));

                    StartCoroutine(DelayAction(DeltaTime, delegate
                    {
                        Icon.SetBonusAnimatorController(BonusAnimatorController);
                    }));

                    StartCoroutine(DelayAction(DeltaTime, delegate
                    {
                        m_Audio.PlayOneShot(IconsSetBonus);
                    }));
                }
            }
        }

        // For each active line, the cells on reels that hold the icon are collected. LinesSymbols
        // collects the same cells for all lines, so a cell can appear more than once.
        var LinesForWonSum = new List<CWonLineScrollOfAdventure>();
        var LinesSymbols = new List<CSymbolScrollOfAdventure>();
        for (int i = 0; i < m_ActivePayLinesCount; i ++)
        {
            Vector2[] LineCells = PayLinesConfig.GetLineCells(i);
            var Symbols2 = new List<CSymbolScrollOfAdventure>();

            for (int j = 0; j < Indexes.Count; ++j)
            {
                for (int k = 0; k < LineCells.Length; ++k)
                {
                    if (Indexes[j].x == LineCells[k].x)
                    {
                        var Symbol = m_Symbols[(int)LineCells[k].x, (int)LineCells[k].y];
                        Symbols2.Add(Symbol);
                        LinesSymbols.Add(Symbol);
                    }
                }
            }

            // Each active line pays the same BonusIconSum (cost for the reel count × bet), and it
            // is added one line at a time below.
            LinesForWonSum.Add(new CWonLineScrollOfAdventure(BonusIconSum, m_PayLines[i], IndexesInReel, Symbols2, 0, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
        }

        for (int i = 0; i < LinesSymbols.Count; i++)
        {
            var SpecialIcon = LinesSymbols[i];
            // All collected symbols start their bonus effect one step after the last icon change.
            StartCoroutine(DelayAction(DeltaTime + (BonusPlayEffectTimeout), delegate
            {
                SpecialIcon.ShowWonEffect(EWonType.WT_BONUS);
            }));
        }

        for (int i = 0; i < LinesForWonSum.Count; i++)
        {
            var Line = LinesForWonSum[i];
            // Lines are revealed one step apart, and each one adds its BonusIconSum to the win
            // when it appears. Changes that end at 0.5 with three lines give reveals at 0.8, 1.1
            // and 1.4, and 1.7 is returned.
            DeltaTime += BonusPlayEffectTimeout;
            StartCoroutine(DelayAction(DeltaTime, delegate
            {
                SetDarkColor();
            }));

            StartCoroutine(DelayAction(DeltaTime, delegate
            {
                Line.ShowWonEffect(false);
                m_WinSum += BonusIconSum;
                WinText.text = m_WinSum.ToString();
                SetTournamentsWin(m_WinSum);
                m_BonusGame.SetWinText(m_WinSum);
            }));

            StartCoroutine(DelayAction(DeltaTime + (BonusPlayEffectTimeout), delegate
            {
                Line.HideWonEffect(false);
            }));
        }
        DeltaTime += BonusPlayEffectTimeout;
        // A final clear is scheduled at the returned time, so callers start after the animation.
        StartCoroutine(DelayAction(DeltaTime, delegate
        {
            HideAllWonEffects();
        }));
        SavePlayerStates();
        return DeltaTime;
    }

    private void OnBonusEffectFinished ()
	{
		// With no free spins left the bonus ends. Otherwise the next free spin starts.
		if (m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
		}
        else
        {
            StartSpin();
        }
	}
    //-----------------------------------------------------------------------

    //----------------Waiting effect block-----------------------------------
    private void PlayWaitingTakeWon()
    {
        // Take and Risk are enabled, and the blink loop starts.
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    private void PlayWaitingEffect()
    {
        if(m_IsWaitingEnabled)
        { 
            float DeltaTime = 0;
            int WaitingEffectCount = 4;
            for (int i = 0; i < WaitingEffectCount; ++i)
            {
                // Four toggles over one cycle, at 0, 0.5, 1.0 and 1.5 s for a 2 s cycle. Even
                // steps show Take as enabled and Risk as disabled, and odd steps the reverse.
                DeltaTime = PlayWaitingEffectTime / WaitingEffectCount * i;
                bool IsTakeEnabled = i % 2 == 0;
                StartCoroutine(DelayAction(DeltaTime, delegate
                {
                    SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
                }));
            }

            m_Audio.PlayOneShot(WaitingTakeWon);

            // The loop reschedules itself each cycle while enabled. Only this last coroutine is
            // kept for cancelling.
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, delegate
            {
                PlayWaitingEffect();
            }));
        }
    }

    private void StopWaitingEfect()
    {
        // Both sprites are reset while the flag is still true, so the reset takes effect. Any
        // toggles still pending are then ignored because the flag is cleared.
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    private void SetTakeRiskButtonSprite (bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if(m_IsWaitingEnabled)
        { 
            TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }
    //-----------------------------------------------------------------------

    //--------------------------Player states block--------------------------
    public override void SavePlayerStates()
    {
        // Outside tournaments, bonus state goes to ObscuredPrefs and bet, lines, win and credits
        // go to UserManager. In a tournament, only the tournament object gets the state.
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
        // The tournament flag decides which source every other value is loaded from.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            m_Credits = ObscuredPrefs.HasKey("Credits") ?
                (ObscuredPrefs.GetInt("Credits")) : DefaultCredits;
            // The line count always starts at UserManager's MaxLines, whatever was saved.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? 
                (ObscuredPrefs.GetInt("BetIndex")) : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && 
                ObscuredPrefs.GetBool("IsBonusGameActive");
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? 
                ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? 
                ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData Data = UserManager.Instance.GetCurrentTournament();
            // A tournament always starts with default credits, bet index 0 and the tournament's
            // own bet, win and bonus state.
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
	//-----------------------------------------------------------------------

	//--------------------------Ads block------------------------------------
	private void TryShowVideoAds()
	{
		// A video is offered at most once per finished bonus, because the flag is cleared here.
		if (m_WasBonusGamePlaing)
		{
			m_WasBonusGamePlaing = false;
			if (m_AdsSystem != null)
			{
				m_AdsSystem.ShowVideo();
			}
		}
	}
	//-----------------------------------------------------------------------


	//--------------------------Common functions block-----------------------
	private bool IsButtonClickEnabled ()
	{
		// Accepts a click only after the debounce window and restarts it, so a second click within
		// ButtonDisabledTime is rejected.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			return false;
		}
		m_ButtonDisabledTimeout = 0;
		return true;
	}
    //-----------------------------------------------------------------------

    //--------------------------Tournament block-----------------------------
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
    private bool CheckTournamentsGame()
    {
        // A tournament ends when the tournament object says it can't continue, but never during a
        // bonus game.
        if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
        {
            m_IsAutoSpin = false;
            GameOver();
            return false;
        }
        return true;
    }
    public override void OnTournamentTimeFinushed()
    {
        // The end check runs only when the game is idle: no effects cycling, no spin running and
        // no bonus. Otherwise the checks in TakeWin and CheckPayLines pick it up later.
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
    //-----------------------------------------------------------------------
}
