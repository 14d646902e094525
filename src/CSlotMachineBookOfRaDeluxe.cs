/*
 * Runs one slot machine scene: it restores saved or tournament state, builds the pay lines and two
 * reel sets (base and bonus), and spins whichever set is current. Reels report each landed and
 * each stopped symbol back through OnSymbolFinished and OnSymbolStopped. Once the last symbol
 * stops, CheckPayLines scores lines and scatters into m_WinSum, and Update then cycles the
 * won-line effects through ShowWonEffect and HideWonEffect. A scatter win opens the free-spin
 * bonus, where CheckBonusGameIcon pays the chosen bonus symbol before each next spin. The player
 * banks the win with TakeWin or doubles it in the risk game, and CheckCredits cuts bet and lines
 * to what credits allow or ends the game. SavePlayerStates runs after most changes and writes to
 * ObscuredPrefs and UserManager, or to the tournament game.
 */
using System.Collections; // IEnumerator
using System.Collections.Generic; // List<T>
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Start takes the required AudioSource as m_Audio, which plays reel, win and effect sounds. Button
/// clicks play on a separate source taken from ButtonsAudio.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineBookOfRaDeluxe : CSlotMachineBase
{
	/// <summary>
	/// Starting credits when no "Credits" key is saved. Tournament mode always starts from this
	/// value.
	/// </summary>
	public int DefaultCredits = 1000;

	/// <summary>
	/// Passed to every reel's StartSpin for each normal spin. The reel code decides how speed and
	/// time are applied.
	/// </summary>
	public float SpinSpeed = 0.5f;
	public float SpinTime = 2.0f;

	/// <summary>
	/// Used only for the extra spin after two scatters. The first extended reel gets
	/// ScatterSpinTime, and each later reel gets half of it more.
	/// </summary>
	public float ScatterSpinSpeed = 0.7f;
	public float ScatterSpinTime = 1.5f;

	/// <summary>
	/// Start overwrites both values from UserManager. They feed Random.Range(int, int), whose upper
	/// bound is exclusive, so -5 and 5 give offsets from -5 to 4.
	/// </summary>
	public int RandMin = -5;
	public int RandMax = 5;
    /// <summary>
    /// Percent chance per reel in the bonus game of keeping the raw offset. A roll of 0..99 at or
    /// above this value switches the reel to GetSpinOffsetWithoutScatter, so with 2, 98 of 100
    /// rolls take the scatter-free offset.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;

	/// <summary>
	/// Start delay added per loop step in StartSpin, so the reel started at step i waits
	/// ReelDelayTime * i.
	/// </summary>
	public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds after a manual spin starts before Update reveals StopSpinButton.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Free spins granted by a scatter win. A retrigger inside the bonus adds this many to the
    /// spins left.
    /// </summary>
    public int BonusSpinCount = 10;
    /// <summary>
    /// Step between successive cell changes in CheckBonusGameIcon. BonusPlayEffectTimeout below is
    /// the step between successive bonus pay lines.
    /// </summary>
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    /// <summary>
    /// AutoSpinTimeout is the pause before the next automatic spin. ExitTimeout delays the scene
    /// load after the close sound starts.
    /// </summary>
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1.0f;

    /// <summary>
    /// World size of one reel cell. CoordToPos and the label offsets use it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.42f, 1.28f);
	/// <summary>
	/// Number of label heights in one cell height. The label offset step is CellSize.y /
	/// LabelOnSymbol, 0.256 with the defaults.
	/// </summary>
	public static int LabelOnSymbol = 5;
	/// <summary>
	/// A normal line win covering at least this many cells uses the extra effect, the longer show
	/// time and the IconsWonLong sound.
	/// </summary>
	private int ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Minimum gap between accepted clicks, enforced by IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;

    /// <summary>
    /// WonEffectShowSecondTime is the per-line time on repeat passes. The other three are
    /// first-pass times for normal, extra and scatter wins.
    /// </summary>
    private float WonEffectShowSecondTime = 1.0f;
	private float WonEffectTime = 2.0f;
	private float ExtraWonEffectTime = 4.0f;
	private float ScatterEffectTime = 6.0f;

	/// <summary>
	/// True for the first pass through m_WonLines after a check. While it is true each line uses
	/// its own show time, and HideWonEffect clears it at the end of a pass.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;

	/// <summary>
	/// Obscured fields hold the persisted game state: credits, bet index, line count, pending win
	/// and bonus progress.
	/// </summary>
	private ObscuredInt m_Credits = 0;
	private ObscuredInt m_BetLineIndex = 0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	private ObscuredInt m_WinSum = 0;
	private ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// Bonus symbol type stored as an int so it can be saved. -1 is the value used when nothing is
	/// saved.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;
	private ObscuredInt m_BonusSpinCount = 0;

	public ECheckPayLinesType CheckType;

	public int DefaultBetIndex;

	/// <summary>
	/// Scene reels for each mode. m_Reels always refers to either m_Reels_Base or m_Reels_Bonus,
	/// chosen by SetCurrentReel.
	/// </summary>
	public CReelBookOfRaDeluxe[] BaseReel;
	public CReelBookOfRaDeluxe[] BonusReel;
	private CReelBookOfRaDeluxe[] m_Reels;
	private CReelBookOfRaDeluxe[] m_Reels_Base;
	private CReelBookOfRaDeluxe[] m_Reels_Bonus;

	public CPayLine PayLineBase;
	public CPayLineConfig PayLinesConfig;
	private CPayLine[] m_PayLines;
	/// <summary>
	/// Visible grid indexed [reel, row], filled by OnSymbolFinished as symbols land. Cells stay
	/// null until the first spin lands there.
	/// </summary>
	private CSymbolBookOfRaDeluxe[,] m_Symbols;

	/// <summary>
	/// Symbols still moving, set from the reels' StartSpin return values and decremented in
	/// OnSymbolStopped. A value of zero or less means the reels are idle.
	/// </summary>
	private int m_SpinedSymbolsCount;
	/// <summary>
	/// Landed-symbol count per reel for the current spin. A reel is complete when its entry reaches
	/// SymbolsCount.
	/// </summary>
	private int[] m_SpinedReels;

	/// <summary>
	/// Per-row counters that spread pay-line labels sharing a row. Each call to the label offset
	/// methods advances one counter.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets;
	private int[] m_RightLabelPositionYOffsets;

	/// <summary>
	/// Wins found by the last CheckPayLines, shown one at a time in list order. A scatter win, when
	/// present, is added last.
	/// </summary>
	private List<CWonLineBookOfRaDeluxe> m_WonLines;

    /// <summary>
    /// Index in m_WonLines of the effect being shown.
    /// </summary>
    private int m_WonLinesIndex;

	private bool m_IsWonEffectEnabled;

	/// <summary>
	/// m_ButtonDisabledTimeout counts up to ButtonDisabledTime for click debouncing.
	/// m_WonEffectTime counts toward m_EffectTimeout, the show time of the current won line.
	/// </summary>
	private float m_ButtonDisabledTimeout;
    private float m_WonEffectTime;
	private float m_EffectTimeout;

    /// <summary>
    /// The stop button timer runs only while m_CanShowStopSpinButton is true.
    /// </summary>
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;

    /// <summary>
    /// m_WasBonusGamePlaing is set when a bonus ends and cleared by TryShowVideoAds or by the next
    /// paid spin.
    /// </summary>
    private bool m_IsAutoSpin;
    private bool m_WasBonusGamePlaing;

    /// <summary>
    /// While true, UpdateBetLineControls locks the bet and line controls and OnTakeButtonClick
    /// closes the risk panel first.
    /// </summary>
    private bool m_IsRiskGameActive;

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

    /// <summary>
    /// Swapped by the waiting effect to flash the take and risk buttons while a win waits.
    /// </summary>
    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;

	/// <summary>
	/// Per-line bet for each bet index. It is not used in tournament mode, where GetBetByIndex
	/// returns m_TournamentBet.
	/// </summary>
	public int[] BetLineConfig;

	public CBonusGameBookOfRaDeluxe m_BonusGame;
	public CRiskGameBookOfRaDeluxe m_RiskGame;
	
	/// <summary>
	/// ReelSpin plays only on spins outside the bonus. ReelSpinBonus replaces the reel sound once
	/// two scatters have landed.
	/// </summary>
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

    /// <summary>
    /// Scatters is indexed by the running scatter count minus one. IconsWonShort and IconsWonLong
    /// are indexed by symbol type.
    /// </summary>
    public List<AudioClip> Scatters;
    public List<AudioClip> IconsWonShort;
    public List<AudioClip> IconsWonLong;
    public AudioClip IconsWonScatter;
    public AudioClip IconsWonBonus;
    public AudioClip IconsSetBonus;
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    public AudioClip WaitingTakeWon;

    /// <summary>
    /// Its AudioSource is paused while won effects show in the bonus game and resumed after the
    /// pass ends.
    /// </summary>
    public GameObject BonusBackgroundGroup;

	private AudioSource m_Audio;
	private AudioSource m_BonusBackAudio;
    /// <summary>
    /// Public but hidden in the Inspector; Start assigns it from ButtonsAudio.
    /// </summary>
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    /// <summary>
    /// Wild symbols landed in the current spin, which this code also counts as scatters. StartSpin
    /// resets it.
    /// </summary>
    private int m_ScatterCount = 0;

    /// <summary>
    /// Allows the scatter spin extension once per spin. StartSpin sets it, and OnSymbolFinished or
    /// StopSpin clears it.
    /// </summary>
    private bool m_CanContinueSpin;

	/// <summary>
	/// The waiting effect reschedules itself while m_IsWaitingEnabled is true. m_WaitingEffect
	/// holds the handle of the next rescheduling coroutine.
	/// </summary>
	private bool m_IsWaitingEnabled;
	private Coroutine m_WaitingEffect;
    private float PlayWaitingEffectTime = 2.0f;

    /// <summary>
    /// Optional: every use checks it for null.
    /// </summary>
    public CAdsSystem m_AdsSystem;

    public GameObject DebugPanel;
    /// <summary>
    /// Chooses how non-winning symbols are dimmed. Greyscale mode greys the grid, dark-colour mode
    /// darkens it.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    /// <summary>
    /// Loaded from ObscuredPrefs. It switches the bet source, how a spin is paid, where state is
    /// saved and whether CheckCredits applies.
    /// </summary>
    public ObscuredBool m_IsTournamentActive = false;
    public CTournamentGame m_TournamentGame;
    /// <summary>
    /// Fixed per-line bet in tournament mode, replaced by the current tournament's bet on load.
    /// </summary>
    private int m_TournamentBet = 10;

    void Start()
    {
        // Shows the ad banners first when an ad system is assigned.
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        // Frame rate is held at 10 with vSync off while the scene loads. Init restores vSync 1 and
        // 40 fps at its end.
        Application.targetFrameRate = 10;
        // Every camera gets the same DisplayAspect from the base class, so the icon, line and UI
        // layers stay aligned with the main view.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;


        m_Audio = GetComponent<AudioSource>();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

		// Spin randomness comes from the user data and replaces the Inspector values before any
		// reel is spun.
		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key is set before LoadPlayerStates so that the ObscuredPrefs reads there use it.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        LoadPlayerStates();
		Init();
    }

    /// <summary>
    /// Order matters here. Pay lines exist before SetBaseGameControlsVisible hides them, and reels
    /// exist before a resumed bonus spin. The sub-games get this slot before any of them is used.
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
        // A bonus saved with spins left resumes at once, and that StartSpin uses one spin. A bonus
        // saved with no spins left is dropped and the base reels come back.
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
        // A win left unbanked outside the bonus is moved into credits on load, and also counts as
        // tournament score.
        if (!m_IsBonusGameActive)
        {
            if (m_WinSum > 0)
            {
                m_Credits += m_WinSum;
                AddTournamentsScore(m_WinSum);
                m_WinSum = 0;
            }
        }

        WinText.text = m_WinSum + "";
		CreditsText.text = m_Credits + "";
		BetText.text = GetBet() * m_ActivePayLinesCount + "";
        BetLineText.text = GetBet() + "";
        UpdateBetLineControls();
        // Credits are not checked during a resumed bonus, since those spins cost nothing.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

		m_WonLines = new List<CWonLineBookOfRaDeluxe>();

        m_IsAutoSpin = false;

        m_ScatterCount = 0;
        // Restores normal frame pacing after the low-rate loading phase set in Start.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

	/// <summary>
	/// Advances three timers each frame. The click debounce stops counting at its limit. The stop
	/// button appears after its timeout. When a won line's show time passes, HideWonEffect moves to
	/// the next line.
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
                m_ShowStopSpinButtonTime = 0.0f;
                m_CanShowStopSpinButton = false;
            }
        }

		if (m_IsWonEffectEnabled)
		{
			m_WonEffectTime += Time.deltaTime;
			if(m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect();
			}
		}
	}

	/// <summary>
	/// Begins one spin of the current reel set. Effects are cleared, the spin is paid for or
	/// counted, each reel is started with a random offset, and state is saved. The reels then drive
	/// OnSymbolFinished and OnSymbolStopped.
	/// </summary>
	public void StartSpin()
	{
        m_ScatterCount = 0;
        m_CanContinueSpin = true;

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

		// Bonus spins cost nothing and use one of the spins left. Tournament spins are handed to
		// m_TournamentGame. Otherwise bet times lines is charged, so a bet of 2 on 10 lines takes
		// 20 credits.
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
			CreditsText.text = m_Credits + "";

            // A paid spin cancels any pending post-bonus video ad.
            m_WasBonusGamePlaing = false;
        }
        SpinButton.interactable = false;

        // The delayed stop button and the auto button are offered only for manual spins outside
        // the bonus.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
			m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0.0f;
            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int reelsCount = m_Reels.Length;
		for (int i = 0; i < reelsCount; ++i)
		{
			// When CheckType is not CPT_LeftToRight the reels run right to left, but the start delay
			// still follows loop order. With 0.4 s per step, the five reels start at 0, 0.4 … 1.6
			// s.
			int reelIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : reelsCount - 1 - i;
			// Random.Range's upper bound is exclusive, so the offset lies in [RandMin, RandMax -
			// 1].
			int offsetPositionY = Random.Range(RandMin, RandMax);
			if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
			{
				offsetPositionY = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(offsetPositionY);
			}

			// Each reel reports how many symbols it set moving. Their sum is the count
			// OnSymbolStopped waits to reach zero.
			m_SpinedSymbolsCount += m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, offsetPositionY);
			m_SpinedReels[i] = 0;
		}

        UpdateBetLineControls();

		// Saved right after the spin is paid for and the bonus spin counter is updated.
		SavePlayerStates();

        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Manual stop: ends the reel sound, hides the stop button and asks every reel in the current
    /// set to stop.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;

        foreach (CReelBookOfRaDeluxe reel in m_Reels)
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
    /// Tournament mode ignores the index and always returns m_TournamentBet. The caller must keep
    /// the index within BetLineConfig.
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
	
	/// <summary>
	/// ST_INVALID is passed here to clear the bonus symbol when a bonus ends.
	/// </summary>
	public void SetBonusIconType(ESymbolTypeBookOfRaDeluxe _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

	public ESymbolTypeBookOfRaDeluxe GetBonusIconType()
	{
        return (ESymbolTypeBookOfRaDeluxe)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

	/// <summary>
	/// Both reel sets get the same indices, are parented to this object and are shifted by a random
	/// offset so the opening faces vary. SetCurrentReel then shows the set that matches the
	/// restored bonus state.
	/// </summary>
	private void InitReels()
	{
		m_Reels_Base = new CReelBookOfRaDeluxe[ReelsCount];
		m_Reels_Bonus = new CReelBookOfRaDeluxe[ReelsCount]; 
		m_SpinedReels = new int[ReelsCount];

		for (int i = 0; i < ReelsCount; ++i)
        {
            CReelBookOfRaDeluxe reelInstance = BaseReel[i];
            reelInstance.Init(this, i);
            reelInstance.GetComponent<Transform>().SetParent(transform);
            reelInstance.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = reelInstance;
        }

        for (int i = 0; i < ReelsCount; ++i)
        {
            CReelBookOfRaDeluxe reelInstance = BonusReel[i];
            reelInstance.Init(this, i);
            reelInstance.GetComponent<Transform>().SetParent(transform);
            reelInstance.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = reelInstance;
        }

		SetCurrentReel(m_IsBonusGameActive);
    }

	/// <summary>
	/// Switches m_Reels and shows only the chosen set by activating or deactivating every symbol
	/// GameObject of each set.
	/// </summary>
	public void SetCurrentReel(bool IsBonusGameActive)
	{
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
	
	private void SetVisibleStatusReel(CReelBookOfRaDeluxe[] ReelList, bool IsVisible)
	{
		foreach (CReelBookOfRaDeluxe currentReel in ReelList)
		{
			foreach(CSymbolBookOfRaDeluxe currentSymbol in currentReel.m_Symbols)
			{
				currentSymbol.gameObject.SetActive(IsVisible);
			}
		}
	}

	/// <summary>
	/// Resets the label spreading counters for each row, then creates one pay line per configured
	/// line from the PayLineBase prefab.
	/// </summary>
	private void InitPayLines()
	{
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		for (int symbolIndex = 0; symbolIndex < SymbolsCount; symbolIndex++)
		{
			m_LeftLabelPositionYOffsets[symbolIndex] = 0;
			m_RightLabelPositionYOffsets[symbolIndex] = 0;
		}

		int paylinesCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[paylinesCount];
		for (int i = 0; i < paylinesCount; i++)
		{
			CPayLine payLine = Instantiate(PayLineBase);
			payLine.Init(this, i, paylinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
			payLine.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i] = payLine;
		}
	}

	/// <summary>
	/// Builds a pay line through the given scatter cells, drawn in the configured scatter colour.
	/// CheckPayLines calls it once for each scatter win.
	/// </summary>
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		CPayLine scatterLine = Instantiate(PayLineBase);
		scatterLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
		scatterLine.GetComponent<Transform>().SetParent(transform);
		return scatterLine;
	}

	/// <summary>
	/// Sized [ReelsCount, SymbolsCount]. Its cells stay null until reels land symbols.
	/// </summary>
	private void InitSymbols()
	{
		m_Symbols = new CSymbolBookOfRaDeluxe[ReelsCount, SymbolsCount];
	}
	
	/// <summary>
	/// Called by a reel for each symbol that lands. Indices outside the visible rows are ignored.
	/// When a reel has all its rows, this picks the stop sound and may extend the spin of the reels
	/// still moving.
	/// </summary>
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolBookOfRaDeluxe _Symbol)
	{
		if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
		{
			return;
		}
		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
		// Counts landed rows for this reel. The per-reel logic below runs once, when the count
		// reaches SymbolsCount.
		m_SpinedReels[_ReelIndex]++;
        if (_Symbol.GetSymbolType() == ESymbolTypeBookOfRaDeluxe.ST_WILD)
        {
            m_ScatterCount++;
        }

        int reelsCount = m_Reels.Length;
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool scatterReel = false;
            for (int i = 0; i < SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeBookOfRaDeluxe.ST_WILD)
                {
                    scatterReel = true;
                    break;
                }
            }

            bool isRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
            // Reels still to stop after this one, in stop order. With 5 reels stopping left to
            // right, reel 1 leaves 3.
            int reelsLeft = isRightToLeft ? _ReelIndex : reelsCount - 1 - _ReelIndex;
            // The scatter sound plays only when this reel shows a scatter and three scatters are
            // still possible. For example, one scatter with 3 reels left gives 1 + 3 = 4, so
            // Scatters[0] plays.
            AudioClip resultSoundEffect = scatterReel == false || (m_ScatterCount + reelsLeft) < 3 ? ReelStop : Scatters[m_ScatterCount - 1];
            m_Audio.PlayOneShot(resultSoundEffect);

            // After two scatters, each reel still spinning (in stop order) keeps spinning for a
            // staggered extra time: 1.5, 2.25, 3.0 s with the defaults. m_CanContinueSpin limits
            // this to once per spin, and StopSpin clears it so a manual stop gets no extension.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && reelsLeft > 0)
            {
                StartCoroutine(
                    DelayAction(resultSoundEffect.length, () => {
                        m_Audio.Stop();
                        m_Audio.PlayOneShot(ReelSpinBonus);
                    })
                );

                float startIncreaseTime = ScatterSpinTime;
                for (int i = 1; i <= reelsLeft; i++)
                {
                    // Steps away from this reel in stop order: leftward when checking right to
                    // left, rightward otherwise.
                    m_Reels[isRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(startIncreaseTime, ScatterSpinSpeed);
                    startIncreaseTime += ScatterSpinTime / 2.0f;
                }

                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Called by a reel as each moving symbol comes to rest. After the last one, it waits for the
    /// stop clip's length, then scores the result and hides the stop button.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolBookOfRaDeluxe _Symbol)
    {
        m_SpinedSymbolsCount--;
        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();
            StartCoroutine(
                DelayAction(ReelStop.length, () => {
                    CheckPayLines();
                    StopSpinButton.gameObject.SetActive(false);
                    m_CanShowStopSpinButton = false;
                })
            );
        }
    }

    /// <summary>
    /// Callback from the bonus panel. _IsBonusGameFinished ends the bonus, and the new flag is
    /// saved at once. A finished bonus queues the post-bonus ad and starts the take/risk prompt. A
    /// continuing bonus spins next; if it was already running, the bonus symbol is first paid and
    /// the spin waits for that delay.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool isBonusGameActiveClone = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeBookOfRaDeluxe.ST_INVALID);
            PlayWaitingTakeWon();
		}
        else
        {
            if (isBonusGameActiveClone)
            {
                float ShowBonusWinTime = CheckBonusGameIcon();
                StartCoroutine(
                    DelayAction(ShowBonusWinTime, () => {
                        StartSpin();
                    })
                 );
            }
            else
            {
                StartSpin();
            }
        }
    }

    /// <summary>
    /// Take and risk are locked while a risk card is being resolved.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// A loss clears the pending win and leaves only the close button. A win doubles it, so 50
    /// becomes 100. A dead heat keeps it unchanged but re-enables take and risk.
    /// </summary>
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true;

        if (_Result == ERiskResult.RR_Lost)
        {
            TakeButton.interactable = false;
            RiskButton.gameObject.SetActive(false);
            CloseRiskButton.gameObject.SetActive(true);
            WinText.text = 0 + "";
            m_WinSum = 0;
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
                WinText.text = m_WinSum + "";
                SetTournamentsWin(m_WinSum);

                m_Audio.PlayOneShot(RiskWon);
            }
        }

        SavePlayerStates();
    }

    /// <summary>
    /// After the risk panel closes, credits and tournament state are checked again, which may end
    /// the game.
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

        StartCoroutine(
            DelayAction(ExitTimeout, () => {
                if (m_AdsSystem != null)
                {
                    m_AdsSystem.Shutdown();
                }
                SceneManager.LoadScene("Lobby");
            })
        );
    }

    /// <summary>
    /// Same as ExitToLobby, but records "Slot1" with UserManager as the previous scene before
    /// loading FreeCredits.
    /// </summary>
    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(
            DelayAction(ExitTimeout, () => {
                if (m_AdsSystem != null)
                {
                    m_AdsSystem.Shutdown();
                }
                UserManager.Instance.SetPreviorsScene("Slot1");
                SceneManager.LoadScene("FreeCredits");
            })
        );
    }

    /// <summary>
    /// Same delayed exit, to the tournaments menu.
    /// </summary>
    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(
            DelayAction(ExitTimeout, () => {
                if (m_AdsSystem != null)
                {
                    m_AdsSystem.Shutdown();
                }
                SceneManager.LoadScene("TournamentsMenu");
            })
        );
    }

    /// <summary>
    /// The setter checks the range and the debounce, so a step past either end does nothing.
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
    /// Opens the bonus with one free spin and no scatter win. ShowPanel gets the bonus flag as it
    /// was before this call, and the tournament UI is hidden only when a bonus starts fresh.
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
    /// Shows or hides the debug panel.
    /// </summary>
    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    /// <summary>
    /// Debounced. Clears the won effects before the info menu opens, then syncs the pay table to
    /// the current bet and lines.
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
    /// Turns auto mode on without starting a spin. Auto mode takes effect when the current spin's
    /// result is handled in CheckPayLines or HideWonEffect, which then bank and spin again.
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
            // When won effects are still cycling, a win is waiting, so the take and risk buttons
            // and the spin button come back instead of the auto button.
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
    /// Debounced. Closes an open risk game first, stops the button flashing, hides take and risk,
    /// banks the win and may show the post-bonus video ad.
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
    /// Not debounced. The flashing stops and the won effects clear before the risk panel opens.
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
    /// Closes the risk panel and restores the take and risk buttons to hidden but interactable. It
    /// banks nothing; OnTakeButtonClick calls TakeWin after it.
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
	/// Moves the pending win into credits, records it as tournament score, saves, then re-checks
	/// credits and tournament state, either of which may end the game.
	/// </summary>
	private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // The win is cleared and saved only when it was positive.
        m_Credits += m_WinSum;
        if (m_WinSum > 0)
        {
            m_Audio.PlayOneShot(TakeWon);

            CreditsText.text = m_Credits + "";

            AddTournamentsScore(m_WinSum);

            m_WinSum = 0;
            WinText.text = m_WinSum + "";

            SetTournamentsWin(m_WinSum);

            SavePlayerStates();
        }

        CheckCredits();
        CheckTournamentsGame();
    }

	/// <summary>
	/// Fits bet and lines to credits plus the pending win and returns false after calling GameOver
	/// when even one line at the lowest reached bet is unaffordable. Continuing the existing
	/// example at index 1 and 10 lines, 2 * 10 = 20 fits 30, so lines stay 10. With 7 credits, bet
	/// 1 and 10 lines, lines drop to 7. With 0 credits no count fits and the game ends. Tournament
	/// mode skips the check.
	/// </summary>
	private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool creditsPositives = false;
        int currentCredits = m_Credits + m_WinSum;
        // The bet index is lowered first at the current line count (to the lowest if none fits),
        // then lines at the resulting bet. For example, with 30 credits, bets {1,2,5} at index 2
        // and 10 lines: 50 > 30, then 20 fits, so index becomes 1 and lines stay 10.
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= currentCredits)
            {
                m_BetLineIndex = i;
                break;
            } 
        }
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= currentCredits)
            {
                m_ActivePayLinesCount = i;
                creditsPositives = true;
                break;
            }
        }

        UpdateBetLineControls();

        if(creditsPositives == false)
        {
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables every control. Outside a tournament it shows the game-over menu; in a tournament it
    /// ends the tournament and shows its score.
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
	/// Accepts 1 up to the number of pay lines. It hides the old set of lines before showing the
	/// new count, and ShowLine is told whether the info menu is open.
	/// </summary>
	private void SetActivePayLinesCount(int _Count)
	{
        if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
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
                m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
            }

            UpdateBetLineControls();
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(Lines);

            SavePlayerStates();
        }
    }

    /// <summary>
    /// Accepts indices 0 up to BetLineConfig.Length - 1. The effects reset and the state is saved
    /// as for a line change.
    /// </summary>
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
    /// Refreshes the bet texts and enables each step button only when the control is free and the
    /// step is affordable from credits alone. With bet 2, 10 lines and 21 credits, 2 * 11 = 22 &gt;
    /// 21, so adding a line is disabled.
    /// </summary>
    private void UpdateBetLineControls()
	{
		BetText.text = GetBet() * m_ActivePayLinesCount + "";
        LinesText.text = m_ActivePayLinesCount + "";
		BetLineText.text = GetBet() + "";

        bool CanChangeLines                     = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);
        bool CanChangeBetLine                   = m_BetLineIndex < BetLineConfig.Length - 1 && !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);

        // Controls lock during auto, bonus, won effects, the risk game or a spin, and while a win
        // is unbanked.
        bool CanChangeControls                  = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable             = CanChangeControls && CanChangeLines;
        IncBetLineButton.interactable           = CanChangeControls && CanChangeBetLine;
        DecLinesButton.interactable             = CanChangeControls && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable           = CanChangeControls && m_BetLineIndex > 0;

        // Lines beyond the active count are hidden every time, which keeps the display in step
        // with the current line count.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Called with false in tournament mode. Hiding the panel also hides every pay line.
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
	
	/// <summary>
	/// The pay table is updated only while the info menu is active.
	/// </summary>
	private void TryUpdateMenuInfo()
	{
		if (m_MenuInfo.isActiveAndEnabled)
		{
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

	/// <summary>
	/// Maps a (reel, row) cell to a local position centred on the grid, using integer division for
	/// the middle. With 5 reels and 3 rows, cell (0,0) maps to (-2.84, -1.28) and cell (2,1) to
	/// (0,0).
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
	}

	/// <summary>
	/// Each call for a row takes the next slot in the order 0, -h, +h, -2h, +2h and so on, where h
	/// = CellSize.y / LabelOnSymbol. Counter 1 is odd, so it becomes -1 - 1 = -2, then -2 / 2 = -1,
	/// giving -h. The counters are reset only in InitPayLines.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float labelHeight = CellSize.y / LabelOnSymbol;
		int offsetInt = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
		if(offsetInt % 2 != 0)
		{
			offsetInt = offsetInt * -1 - 1;
		}
		return offsetInt / 2 * labelHeight;
	}
	
	/// <summary>
	/// Same alternating spread as the left side, with its own counters.
	/// </summary>
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float labelHeight = CellSize.y / LabelOnSymbol;
		int offsetInt = m_RightLabelPositionYOffsets[_SymbolIndex]++;
		if(offsetInt % 2 != 0)
		{
			offsetInt = offsetInt * -1 - 1;
		}
		return offsetInt / 2 * labelHeight;
	}
	
	/// <summary>
	/// Scores the stopped grid. Each active line is walked from its start side, collecting a run of
	/// one symbol type with wilds standing in, plus a separate run that holds only while every cell
	/// so far is wild. The better of the two pays. Scatters across the whole grid pay on top. The
	/// total goes into m_WinSum and is saved, then the next step is chosen: won effects, the bonus
	/// symbol step or the next auto spin.
	/// </summary>
	private void CheckPayLines()
    {
        m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
        m_WonLines.Clear();
        
        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            List<int> forwardReelPosition = new List<int>();
            List<CSymbolBookOfRaDeluxe> forwardSymbols = new List<CSymbolBookOfRaDeluxe>();

            List<int> backwardReelPosition = new List<int>();
            List<CSymbolBookOfRaDeluxe> backwardSymbols = new List<CSymbolBookOfRaDeluxe>();

            // Line cells are (reel, row) pairs, looked up directly in m_Symbols.
            Vector2[] paylineCells = PayLinesConfig.GetLineCells(i);
            int cellsCount = paylineCells.Length;

            int startReelIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : cellsCount - 1;

            CSymbolBookOfRaDeluxe startForwardSymbol =  m_Symbols[(int)paylineCells[startReelIndex].x, (int)paylineCells[startReelIndex].y];
            ESymbolTypeBookOfRaDeluxe currentType = startForwardSymbol.GetSymbolType();
            
            // A wild in the first cell leaves the run type open as ST_INVALID, so the first
            // non-wild decides it.
            ESymbolTypeBookOfRaDeluxe startForwardType = currentType != ESymbolTypeBookOfRaDeluxe.ST_WILD ? (ESymbolTypeBookOfRaDeluxe)currentType : ESymbolTypeBookOfRaDeluxe.ST_INVALID;
            forwardReelPosition.Add(startReelIndex);
            forwardSymbols.Add(startForwardSymbol);

            if (currentType == ESymbolTypeBookOfRaDeluxe.ST_WILD)
            {
                backwardReelPosition.Add(startReelIndex);
                backwardSymbols.Add(startForwardSymbol);
            }

            for (int j = 1; j < cellsCount; ++j)
            {
                int currentCellIndex = CheckType == ECheckPayLinesType.CPT_LeftToRight ? j : startReelIndex - j;

                CSymbolBookOfRaDeluxe currentSymbol = m_Symbols[(int)paylineCells[currentCellIndex].x, (int)paylineCells[currentCellIndex].y];
                ESymbolTypeBookOfRaDeluxe currentSymbolType = currentSymbol.GetSymbolType();

                // The run ends at the first non-wild that differs from the type fixed so far.
                // Wilds never end it.
                if (startForwardType != ESymbolTypeBookOfRaDeluxe.ST_INVALID
                    && startForwardType != currentSymbolType
                    && currentSymbolType != ESymbolTypeBookOfRaDeluxe.ST_WILD)
                {
                    break;
                }

                // startForwardSymbol tracks the last non-wild, which sets the cost table and
                // minimum size. For W, A, A, B the run is W, A, A and pays as A for 3 cells.
                if (currentSymbolType != ESymbolTypeBookOfRaDeluxe.ST_WILD)
                {
                    startForwardType = currentSymbolType;
                    startForwardSymbol = currentSymbol;
                }

                forwardReelPosition.Add(currentCellIndex);
                forwardSymbols.Add(currentSymbol);

                // This list grows only while every cell so far is a wild. Any non-wild clears it,
                // and because its count then trails the cell index it never refills. So it is
                // non-empty after the loop only when the whole line is wilds.
                if (backwardReelPosition.Count == j && currentSymbolType == ESymbolTypeBookOfRaDeluxe.ST_WILD)
                {
                    backwardReelPosition.Add(currentCellIndex);
                    backwardSymbols.Add(currentSymbol);
                }
                else
                {
                    backwardReelPosition.Clear();
                    backwardSymbols.Clear();
                }

                currentType = currentSymbolType;
            }
            // The run count includes any leading wilds.
            int symbolsCount = forwardReelPosition.Count;
            int symbolMinSize = startForwardSymbol.GetMinSize();
            int backwardSymbolsCount = backwardReelPosition.Count;
            int maxReelsCount = GetReelsCount();
            // An all-wild line is judged against the wild's own minimum size instead of the reel
            // count.
            if (backwardSymbolsCount > 0)
            {
                maxReelsCount = backwardSymbols[0].GetMinSize();
            }

            // With no all-wild run the second test compares 0 with the reel count and fails, so
            // only the normal run can qualify.
            if (symbolsCount >= symbolMinSize || backwardSymbolsCount >= maxReelsCount)
            {
                // Normal pay is the cost for the run length times the bet; a cost of 10 for 3 at
                // bet 2 gives 20. The all-wild pay is also multiplied by the active line count.
                int costNormalSymbol = startForwardSymbol.GetCost(symbolsCount) * GetBet();
                int costScatterSymbol = 0;
                if (backwardSymbolsCount > 0)
                {
                    costScatterSymbol = backwardSymbols[0].GetCost(backwardSymbolsCount) * GetBet() * m_ActivePayLinesCount;
                }

                // On a tie, the all-wild pay is taken.
                if (costNormalSymbol > costScatterSymbol)
                {
                    float  showTime = WonEffectTime;
                    EWonType WonType = EWonType.WT_BASE;
                    AudioClip WonSound = IconsWonShort[(int)startForwardType];

                    if (symbolsCount >= ExtraWonEffectIconCount)
                    {
                        showTime = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        WonSound = IconsWonLong[(int)startForwardType];
                    }
                    // Greys the grid only before the first win of this check is recorded. Later
                    // calls do nothing.
                    SetGreyscaleIconMode();

                    foreach (CSymbolBookOfRaDeluxe currentSymbol in forwardSymbols)
                    {
                        currentSymbol.ShowWonEffect(WonType);
                    }

                    m_WonLines.Add(new CWonLineBookOfRaDeluxe(costNormalSymbol, m_PayLines[i], forwardReelPosition, forwardSymbols, showTime, WonType, m_Audio, WonSound));
                    m_WinSum += costNormalSymbol;
                }
                else
                {
                    SetGreyscaleIconMode();

                    foreach (CSymbolBookOfRaDeluxe currentSymbol in forwardSymbols)
                    {
                        currentSymbol.ShowWonEffect(EWonType.WT_BASE);
                    }

                    // The all-wild win uses the wild cells alone, the base effect and
                    // IconsWonShort[0].
                    m_WonLines.Add(new CWonLineBookOfRaDeluxe(costScatterSymbol, m_PayLines[i], backwardReelPosition, backwardSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
                    m_WinSum += costScatterSymbol;
                }
            }
        }

        // Counts every wild on the grid, whether or not it lies on a line. Positions are simply 0
        // to n-1.
        List<Vector2> scatterCells = new List<Vector2>();
        List<int> scatterPosition = new List<int>();
        List<CSymbolBookOfRaDeluxe> scatterSymbols = new List<CSymbolBookOfRaDeluxe>();
        int scatterCount = 0;
        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolBookOfRaDeluxe currentSymbol = m_Symbols[i, j];
                if (currentSymbol.GetSymbolType() == ESymbolTypeBookOfRaDeluxe.ST_WILD)
                {
                    scatterCells.Add(new Vector2(i, j));
                    scatterSymbols.Add(currentSymbol);
                    scatterPosition.Add(scatterCount++);
                }
            }
        }

        // Scatter pay is cost times bet times active lines: a cost of 2 at bet 1 on 10 lines gives
        // 20. Take and risk are locked because this win leads into the bonus when its effect pass
        // ends.
        if (scatterSymbols.Count > 0 && scatterSymbols[0].GetMinSize() <= scatterCount)
        {
            SetGreyscaleIconMode();

            CPayLine scatterLine = CreateScatterLine(scatterCells);
            int scatterCost = scatterSymbols[0].GetCost(scatterCount) * GetBet() * m_ActivePayLinesCount;
            m_WonLines.Add(new CWonLineBookOfRaDeluxe(scatterCost, scatterLine, scatterPosition, scatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
            m_WinSum += scatterCost;

            TakeButton.interactable = false;
            RiskButton.interactable = false;
        }

        WinText.text = m_WinSum + "";

        SetTournamentsWin(m_WinSum);

        SavePlayerStates();

        // In a tournament CheckCredits is skipped. Otherwise a failed check has already called
        // GameOver, and nothing more runs.
        if (m_IsTournamentActive || CheckCredits())
        {
            if (m_IsBonusGameActive)
            {
                m_BonusGame.SetWinText(m_WinSum);
            }

            // CheckTournamentsGame runs only when there are no wins, and it returns true outside
            // tournaments.
            if (m_WonLines.Count > 0 || CheckTournamentsGame())
            {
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
                    // A losing bonus spin still pays the bonus symbol, then moves to the next spin
                    // or the end of the bonus. A losing auto spin banks the zero win and spins
                    // again after AutoSpinTimeout.
                    if (m_IsBonusGameActive)
                    {
                        float ShowBonusWinTime = CheckBonusGameIcon();
                        StartCoroutine(
                            DelayAction(ShowBonusWinTime, OnBonusEffectFinished)
                         );
                    }
                    else if (m_IsAutoSpin)
                    {
                        TakeWin();

                        StartCoroutine(
                            DelayAction(AutoSpinTimeout, () => {
                                StartSpin();
                            })
                        );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Greys every landed symbol, in greyscale mode only and only while no win is recorded yet.
    /// Symbols that win then get ShowWonEffect after this call.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count > 0)
        {
            return;
        }

        CSymbolBookOfRaDeluxe[,] currentSymbols = m_Symbols;
        int rowsCnt = currentSymbols.GetLength(0);
        int colsCnt = currentSymbols.GetLength(1);
        for (int i = 0; i < rowsCnt; i++)
        {
            for (int j = 0; j < colsCnt; j++)
            {
                CSymbolBookOfRaDeluxe currentIcon = currentSymbols[i, j];
                if (currentIcon != null)
                {
                    currentIcon.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts a pass over m_WonLines from the first line with a fresh timer. In the bonus,
    /// background audio pauses until the pass ends.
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
	/// Stops win audio, restores every pay line and label, and resets every landed symbol. Null
	/// cells are skipped because m_Symbols has none before the first spin lands.
	/// </summary>
	private void HideAllWonEffects()
    {
        if(m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (CPayLine currentLine in m_PayLines)
        {
            currentLine.HideOutLines();
            currentLine.SetLabelBaseColor();
        }

		CSymbolBookOfRaDeluxe[,] currentSymbols = m_Symbols;
		int rowsCnt = currentSymbols.GetLength(0);
		int colsCnt = currentSymbols.GetLength(1);
		for (int i = 0; i < rowsCnt; i++)
		{
			for (int j = 0; j < colsCnt; j++)
			{
				CSymbolBookOfRaDeluxe currentIcon = currentSymbols[i, j];
                if (currentIcon != null)
                {
                    currentIcon.SetBaseColor();
                    currentIcon.HideWonEffect();
                }
            }
		}
    }
	
    /// <summary>
    /// Shows the win at m_WonLinesIndex for either its own show time on the first pass or
    /// WonEffectShowSecondTime on later passes. A scatter win first clears every per-symbol effect
    /// on the grid.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineBookOfRaDeluxe wonLine = m_WonLines[m_WonLinesIndex];

        m_EffectTimeout = m_IsWonEffectShowFirstTime == false ? WonEffectShowSecondTime : wonLine.GetShowTime();
        
        if (wonLine.IsScatter())
        {
            CSymbolBookOfRaDeluxe[,] currentSymbols = m_Symbols;
            int rowsCnt = currentSymbols.GetLength(0);
            int colsCnt = currentSymbols.GetLength(1);
            for (int i = 0; i < rowsCnt; i++)
            {
                for (int j = 0; j < colsCnt; j++)
                {
                    currentSymbols[i, j].HideWonEffect();
                }
            }
        }

        wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Called by Update when the current line's time runs out. It hides that line and shows the
    /// next. After the last one the pass ends and the next step is chosen.
    /// </summary>
    private void HideWonEffect()
    {
		m_WonEffectTime = 0.0f;

        // Only the last entry can be a scatter win, because CheckPayLines appends it last, so
        // isScatter after the final line means a bonus trigger.
        bool isScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        ++m_WonLinesIndex;

        if (m_WonLinesIndex >= m_WonLines.Count)
        {
            m_IsWonEffectEnabled = false;
            bool isWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (CPayLine currentLine in m_PayLines)
            {
                currentLine.HideOutLines();
                currentLine.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            if (isScatter)
            {
                SetDarkColor();

                if (!m_IsBonusGameActive)
                {
                    // Entering the bonus sets the spins to BonusSpinCount. A retrigger adds them,
                    // so 3 left becomes 13 with the default.
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount += BonusSpinCount;
                }

                // ShowPanel gets the flag as it was before the bonus started or continued, and the
                // tournament UI hides only on a fresh start.
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
                if (m_IsTournamentActive && !m_IsBonusGameActive)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }
                m_IsBonusGameActive = true;

                SavePlayerStates();
            }
            else
            {
                // In the bonus the bonus symbol is paid next. In auto mode the win is banked and,
                // if the tournament allows, the next spin follows. Otherwise the pass repeats with
                // the short show time, and the take/risk prompt starts after the first pass only.
                if (m_IsBonusGameActive)
                {
                    float ShowBonusWinTime = CheckBonusGameIcon();
                    StartCoroutine(
                        DelayAction(ShowBonusWinTime, OnBonusEffectFinished)
                     );
                }
                else if (m_IsAutoSpin)
                {
                    TakeWin();
                    if (CheckTournamentsGame())
                    {
                        StartCoroutine(
                            DelayAction(AutoSpinTimeout, () => {
                                 StartSpin();
                            })
                        );
                    }
                }
                else
                {
                    ShowAllWonEffects();
                    if (isWonEffectShowFirstTime)
                    {
                        PlayWaitingTakeWon();
                    }
                }
            }
        }
        else
        {
            ShowWonEffect();
        }
    }

    /// <summary>
    /// In dark-colour mode every landed symbol is darkened. Pay-line labels are darkened in either
    /// mode.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            CSymbolBookOfRaDeluxe[,] currentSymbols = m_Symbols;
            int rowsCnt = currentSymbols.GetLength(0);
            int colsCnt = currentSymbols.GetLength(1);
            for (int i = 0; i < rowsCnt; i++)
            {
                for (int j = 0; j < colsCnt; j++)
                {
                    currentSymbols[i, j].SetDarkColor();
                }
            }
        }

        foreach (CPayLine currentPayLine in m_PayLines)
        {
            currentPayLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the finished bonus panel and zeroes the spins. It offers take and risk and removes the
    /// auto controls.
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
    /// Runs the callback after the delay, scaled by Time.timeScale through WaitForSeconds. Every
    /// delayed step in this class goes through it.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback.Invoke();
    }

    /// <summary>
    /// Pays the chosen bonus symbol after a bonus spin and returns how long its timed effects take,
    /// so callers delay the next step by that much. It returns 0 and schedules nothing when too few
    /// reels show the symbol.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        HideAllWonEffects();

        List<Vector2> bonusCells = new List<Vector2>();
        List<int> bonusPosition = new List<int>();
        List<CSymbolBookOfRaDeluxe> bonusSymbols = new List<CSymbolBookOfRaDeluxe>();

        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolBookOfRaDeluxe currentSymbol = m_Symbols[i, j];
                if (currentSymbol.GetSymbolType() == GetBonusIconType())
                {
                    bonusSymbols.Add(currentSymbol);
                    // bonusCells and bonusPosition hold one entry per reel that shows the symbol.
                    if (!bonusPosition.Contains(i))
                    {
                        bonusCells.Add(new Vector2(i, j));
                        bonusPosition.Add(i);
                    }
                }
            }
        }

        int bonusCount = bonusCells.Count;
        // The count is per reel, not per symbol. Below the symbol's minimum size nothing happens
        // and no delay is needed.
        if (bonusCount == 0 || bonusCount < bonusSymbols[0].GetMinSize())
        {
            return 0.0f;
        }

        CSymbolBookOfRaDeluxe[,] currentSymbols = m_Symbols;
        int rowsCnt = currentSymbols.GetLength(0);
        int colsCnt = currentSymbols.GetLength(1);
        for (int i = 0; i < rowsCnt; i++)
        {
            for (int j = 0; j < colsCnt; j++)
            {
                currentSymbols[i, j].HideWonEffect();
            }
        }

        // In greyscale mode the bonus symbols are restored first, and all other cells are greyed
        // at time 0 just below.
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolBookOfRaDeluxe symbol in bonusSymbols)
            {
                symbol.SetDefaultMode();
            }
        }

        // Reels that show the bonus symbol take its animation from the first one found.
        RuntimeAnimatorController BonusAnimatorController = bonusSymbols[0].GetAnimatorController();
        int BonusIconSum = bonusSymbols[0].GetCost(bonusCount) * GetBet();

        float BonusEffectTimeOut = 0.0f;
        for (int reel = 0; reel < ReelsCount; reel++)
        {
            for (int symbol = 0; symbol < SymbolsCount; symbol++)
            {
                CSymbolBookOfRaDeluxe SymbolIcon = m_Symbols[reel, symbol];
                if (SymbolIcon.GetSymbolType() != GetBonusIconType())
                {
                    StartCoroutine(
                        DelayAction(BonusEffectTimeOut, () => { SymbolIcon.SetGrayScaleMode(); })
                    );
                }
            }
        }

        foreach (Vector2 cell in bonusCells)
        {
            // Each non-bonus cell on a bonus reel, visited from the last row to the first, is
            // turned into the bonus symbol one step after the last. With two such cells this
            // happens at 0.25 and 0.5 seconds.
            for (int symbol = SymbolsCount - 1; symbol >= 0; symbol--)
            {
                CSymbolBookOfRaDeluxe SymbolIcon = m_Symbols[(int)cell.x, symbol];
                if (SymbolIcon.GetSymbolType() != GetBonusIconType())
                {
                    BonusEffectTimeOut += BonusSetingIconTimeout;
                    StartCoroutine(
                        DelayAction(BonusEffectTimeOut, () => {
                            SymbolIcon.SetDefaultMode();
                        })
                    );

                    StartCoroutine(
                        DelayAction(BonusEffectTimeOut, () => {
                            SymbolIcon.SetBonusAnimatorController(BonusAnimatorController);
                        })
                    );

                    StartCoroutine(
                        DelayAction(BonusEffectTimeOut, () => {
                            m_Audio.PlayOneShot(IconsSetBonus);
                        })
                    );
                }
            }
        }

        List<CWonLineBookOfRaDeluxe> BonusWonLines = new List<CWonLineBookOfRaDeluxe>();
        List<CSymbolBookOfRaDeluxe> BonusSpecialSymbols = new List<CSymbolBookOfRaDeluxe>();
        // Each active line collects its cells on bonus reels and pays BonusIconSum once, so the
        // total is that sum times the active line count; a cost of 10 at bet 1 on 10 lines gives
        // 100.
        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            Vector2[] paylineCells = PayLinesConfig.GetLineCells(i);

            List<CSymbolBookOfRaDeluxe> WonLineSymbols = new List<CSymbolBookOfRaDeluxe>();
            for (int j = 0; j < bonusCells.Count; j++)
            {
                for (int CellsIndex = 0; CellsIndex < paylineCells.Length; CellsIndex++)
                {
                    if (bonusCells[j].x == paylineCells[CellsIndex].x)
                    {
                        CSymbolBookOfRaDeluxe SpecialSymbol = m_Symbols[(int)paylineCells[CellsIndex].x, (int)paylineCells[CellsIndex].y];
                        WonLineSymbols.Add(SpecialSymbol);
                        BonusSpecialSymbols.Add(SpecialSymbol);
                    }
                }
            }

            BonusWonLines.Add(new CWonLineBookOfRaDeluxe(BonusIconSum, m_PayLines[i], bonusPosition, WonLineSymbols,
                0.0f, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
        }

        for (int i = 0; i < BonusSpecialSymbols.Count; i++)
        {
            CSymbolBookOfRaDeluxe SpecialSymbol = BonusSpecialSymbols[i];
            StartCoroutine(
                DelayAction(BonusEffectTimeOut + BonusPlayEffectTimeout, () => { SpecialSymbol.ShowWonEffect(EWonType.WT_BONUS); })
            );
        }

        // Each line is shown one BonusPlayEffectTimeout after the previous one, and the win text
        // updates as it appears. With two converted cells and 10 lines the return is 0.5 + 10 *
        // 0.3 + 0.3 = 3.8 seconds.
        for (int i = 0; i < BonusWonLines.Count; i++)
        {
            CWonLineBookOfRaDeluxe Line = BonusWonLines[i];

            BonusEffectTimeOut += BonusPlayEffectTimeout;
            StartCoroutine(
                DelayAction(BonusEffectTimeOut, () => { SetDarkColor(); })
            );

            StartCoroutine(
                DelayAction(BonusEffectTimeOut, () => {
                    Line.ShowWonEffect(false);
                    m_WinSum += BonusIconSum;
                    WinText.text = m_WinSum + "";
                    SetTournamentsWin(m_WinSum);

                    m_BonusGame.SetWinText(m_WinSum);
                })
            );

            StartCoroutine(
                DelayAction(BonusEffectTimeOut + BonusPlayEffectTimeout, () => { Line.HideWonEffect(false); })
            );
        }

        BonusEffectTimeOut += BonusPlayEffectTimeout;
        StartCoroutine(
            DelayAction(BonusEffectTimeOut, () => { HideAllWonEffects(); })
        );

        SavePlayerStates();
        return BonusEffectTimeOut;
    }

    /// <summary>
    /// Runs after the bonus symbol step: it ends the bonus when no spins are left, otherwise it
    /// spins again.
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
	/// Enables take and risk and starts the repeating flash that prompts the player to choose.
	/// </summary>
	private void PlayWaitingTakeWon()
	{
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Each cycle schedules four sprite steps at 0, 0.5, 1.0 and 1.5 seconds with the default 2
    /// seconds. Even steps light take and dim risk, odd steps the reverse. The cycle plays its
    /// sound and reschedules itself while m_IsWaitingEnabled stays true.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            float timeout = 0.0f;
            int stepCount = 4;
            for(int i = 0; i < stepCount; i ++)
            {
                timeout = PlayWaitingEffectTime / stepCount * i;
                bool isTakeEnabled = i % 2 == 0;
                StartCoroutine(
                    DelayAction(timeout, () => { SetTakeRiskButtonSprite(isTakeEnabled, !isTakeEnabled); })
                );
            }
            m_Audio.PlayOneShot(WaitingTakeWon);
            m_WaitingEffect = StartCoroutine(
                DelayAction(PlayWaitingEffectTime, () => { PlayWaitingEffect(); })
            );
        }
    }

    /// <summary>
    /// Both sprites are restored before the flag clears, because SetTakeRiskButtonSprite ignores
    /// calls once waiting is off. Pending sprite steps still fire but then do nothing.
    /// </summary>
    private void StopWaitingEfect()
    {
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    /// <summary>
    /// Does nothing unless the waiting effect is on, so late steps from a stopped cycle cannot
    /// change the sprites.
    /// </summary>
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (m_IsWaitingEnabled)
        {
            TakeButton.image.sprite = _IsTakeEnabled == false ? TakeButtonDisabledSprite : TakeButtonEnabledSprite;
            RiskButton.image.sprite = _IsRiskEnabled == false ? RiskButtonDisabledSprite : RiskButtonEnabledSprite;
        }
    }

    /// <summary>
    /// Outside tournaments the bonus state goes to ObscuredPrefs, and lines, bet index, win and
    /// credits go to UserManager. In a tournament only the win and bonus state go to the tournament
    /// game, and credits are not stored.
    /// </summary>
    public override void  SavePlayerStates()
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
    /// The line count always comes from UserManager.MaxLines. Missing keys fall back to defaults,
    /// such as -1 for the bonus symbol. A tournament starts at DefaultCredits and bet index 0 and
    /// restores its own win and bonus state.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            m_Credits = !ObscuredPrefs.HasKey("Credits") ? DefaultCredits : ObscuredPrefs.GetInt("Credits");
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = !ObscuredPrefs.HasKey("BetIndex") ? DefaultBetIndex : ObscuredPrefs.GetInt("BetIndex");
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && ObscuredPrefs.GetBool("IsBonusGameActive");
            m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType") ? -1 : ObscuredPrefs.GetInt("BonusIconType");
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData m_CurrentTournamnet = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = m_CurrentTournamnet.m_Bet;
            m_WinSum = m_CurrentTournamnet.m_WinSum;
            m_IsBonusGameActive = m_CurrentTournamnet.m_IsBonusGameActive;
            m_BonusIconType = m_CurrentTournamnet.m_BonusIconType;
            m_BonusSpinCount = m_CurrentTournamnet.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(
                m_CurrentTournamnet.m_ID,
                m_CurrentTournamnet.m_Score,
                m_CurrentTournamnet.m_SpinCount,
                m_CurrentTournamnet.m_TimeLeft
            );
        }
    }

    /// <summary>
    /// Shows at most one video ad per finished bonus, and clears the marker either way.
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
    /// Accepts a click only after ButtonDisabledTime has passed since the last accepted one, and an
    /// accepted click restarts the wait. Clicks at 0 and 0.2 seconds: the second is ignored.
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
    /// Ends a tournament that can no longer continue, stopping auto mode. It returns true outside
    /// tournaments and during a bonus.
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
    /// Acts on the time running out only when idle: the effect pass is done, the reels have stopped
    /// and no bonus is running. Otherwise a later CheckTournamentsGame from TakeWin or
    /// CheckPayLines handles it.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
