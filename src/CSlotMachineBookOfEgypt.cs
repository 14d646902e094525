/*
 * Runs one slot machine scene: it spins the reels, scores the stopped grid against the pay lines,
 * pays wins, and handles free-spin bonus rounds, a double-or-nothing risk round, auto spin and
 * tournament mode. A spin starts in StartSpin and each reel reports back through OnSymbolFinished
 * and OnSymbolStopped. When the last symbol stops, CheckPayLines scores the grid. Its win lines
 * then play one after another, driven by Update through ShowWonEffect and HideWonEffect, and when
 * that cycle ends it leads into the bonus round, the next auto spin, or waiting for Take or Risk.
 * Credits, bet, lines, pending win and bonus state are saved after most changes: to ObscuredPrefs
 * and UserManager normally, or to the tournament game in tournament mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;


[RequireComponent(typeof(AudioSource))]
public class CSlotMachineBookOfEgypt : CSlotMachineBase
{
	/// <summary>
	/// Sets the direction used to score lines and to order reel starts and stops: left to right
	/// walks cells from index 0, right to left from the last cell.
	/// </summary>
	public ECheckPayLinesType CheckType;

	// Slot Properties
	public static Vector2 CellSize = new Vector2(1.42f, 1.28f);
	/// <summary>
	/// Number of label slots per cell height; the label offset methods divide CellSize.y by it to
	/// get one step.
	/// </summary>
	static public int LabelOnSymbol = 5;
	/// <summary>
	/// ObscuredInt and ObscuredBool come from the anti-cheat library and keep the value encoded in
	/// memory; they convert implicitly to and from int and bool.
	/// </summary>
	ObscuredInt m_Credits = 0;
	public int DefaultCredits = 1000;
	public float SpinSpeed = 0.5f;
	public float SpinTime = 2.0f;
	public float ScatterSpinSpeed = 0.7f;
	public float ScatterSpinTime = 1.5f;
	public float ReelDelayTime = 0.4f;
	public float ShowStopSpinButtonTimeOut = 1.6f;
	/// <summary>
	/// Bounds for the random reel offset passed to Random.Range(int, int), so RandMax itself is
	/// never drawn. Start replaces both with values from UserManager.
	/// </summary>
	public int RandMin = -5;
	public int RandMax = 5;
	/// <summary>
	/// Percent chance that a bonus spin keeps its natural offset; on the other spins the reel is
	/// asked for an offset without a scatter.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;

	// Bet
	ObscuredInt m_BetLineIndex = 0;
	public int DefaultBetIndex;
	// End

	ObscuredInt m_ActivePayLinesCount = 0;
	/// <summary>
	/// Free spins granted, or added, each time a scatter win finishes showing.
	/// </summary>
	public int BonusSpinCount = 10;
	public float BonusSetingIconTimeout = 0.25f;
	public float BonusPlayEffectTimeout = 0.3f;
	public float AutoSpinTimeout = 0.5f;
	public float ExitTimeout = 1.0f;

	// Reels and Paylines
	public CReelBookOfEgypt[]	BaseReel;
	public CReelBookOfEgypt[]	BonusReel;
	/// <summary>
	/// Points at either m_Reels_Base or m_Reels_Bonus, chosen by SetCurrentReel; every spin and
	/// stop call goes through this array.
	/// </summary>
	private CReelBookOfEgypt[]	m_Reels;
	private CReelBookOfEgypt[]	m_Reels_Base;
	private CReelBookOfEgypt[]	m_Reels_Bonus;

	public CPayLine		    PayLineBase;
	public CPayLineConfig	PayLinesConfig;
	private CPayLine[]		m_PayLines;
	/// <summary>
	/// Per-row counters used to spread pay line labels that share a row; each call to a label
	/// offset method advances one counter.
	/// </summary>
	private int[]			m_LeftLabelPositionYOffsets;
	private int[]			m_RightLabelPositionYOffsets;

	/// <summary>
	/// Grid of the visible symbols, indexed [reel, row], filled as reels report finished symbols
	/// and read by all scoring and effect code.
	/// </summary>
	private CSymbolBookOfEgypt[,] m_Symbols;
	/// <summary>
	/// Symbols still moving in the current spin: set from the reels' StartSpin return values and
	/// lowered by OnSymbolStopped, so a value above zero means a spin is running.
	/// </summary>
	private int m_SpinedSymbolsCount;
	/// <summary>
	/// Per-reel count of visible symbols already settled; a reel is complete when its entry reaches
	/// SymbolsCount.
	/// </summary>
	private int[] m_SpinedReels;
	// End

	public CMenuInfo			m_MenuInfo;
	public Image				BaseUIPanelImage;
	public Text					LinesText;
	public Text					CreditsText;
	public Text					BetText;
	public Text					BetLineText;
	public Text					WinText;
	public Button				InfoButton;
	public Button				AutoButton;
	public Button				StopAutoButton;
	public Button				RiskButton;
	public Button				CloseRiskButton;
	public Button				DecBetLineButton;
	public Button				IncBetLineButton;
	public Button				DecLinesButton;
	public Button				IncLinesButton;
	public Button				TakeButton;
	public Button				SpinButton;
	public Button				StopSpinButton;
	public Sprite				TakeButtonEnabledSprite;
	public Sprite				TakeButtonDisabledSprite;
	public Sprite				RiskButtonEnabledSprite;
	public Sprite				RiskButtonDisabledSprite;
	public int[]				BetLineConfig;

	public CBonusGameBookOfEgypt		m_BonusGame;
	public CRiskGameBookOfEgypt			m_RiskGame;

	// Won
	private List<CWonLineBookOfEgypt>	m_WonLines;
	/// <summary>
	/// Index into m_WonLines of the win line whose effect is showing now.
	/// </summary>
	private int							m_WonLinesIndex;
	private bool						m_IsWonEffectEnabled;
	private bool						m_IsWonEffectShowFirstTime = true;
	/// <summary>
	/// Time since the last accepted button click; IsButtonClickEnabled refuses clicks until it
	/// reaches ButtonDisabledTime.
	/// </summary>
	private float						m_ButtonDisabledTimeout;
	private float						ButtonDisabledTime = 0.3f;
	private float						WonEffectShowSecondTime = 1.0f;
	private float						WonEffectTime = 2.0f;
	private float						ExtraWonEffectTime = 4.0f;
	/// <summary>
	/// A base line win with at least this many symbols uses the long effect time and the long win
	/// sound.
	/// </summary>
	private int							ExtraWonEffectIconCount = 5;
	private float						ScatterEffectTime = 6.0f;
	float m_WonEffectTime;
	float m_EffectTimeout;

	// Sounds
	AudioSource m_Audio;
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
	AudioSource m_BonusBackAudio;
	[HideInInspector]
	public AudioSource m_ButtonsAudio;

	// Ads
	public CAdsSystem m_AdsSystem;
	/// <summary>
	/// Win of the current round not yet moved into credits; Take, auto spin or a reload adds it to
	/// m_Credits.
	/// </summary>
	ObscuredInt m_WinSum = 0;

	bool m_CanShowStopSpinButton;
	float m_ShowStopSpinButtonTime;

	bool m_IsAutoSpin;

	ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// Symbol type chosen for the bonus round, stored as int; -1 means none chosen.
	/// </summary>
	ObscuredInt m_BonusIconType = -1;
	ObscuredInt m_BonusSpinCount = 0;
	bool m_WasBonusGamePlaing;
	bool m_IsRiskGameActive;

	/// <summary>
	/// Number of ST_WILD symbols settled so far in this spin; the wild symbol also acts as the
	/// scatter.
	/// </summary>
	private int m_ScatterCount;
	/// <summary>
	/// Lets the two-scatter spin extension run only once per spin; StartSpin sets it and StopSpin
	/// or the extension clears it.
	/// </summary>
	private bool m_CanContinueSpin;

	// Debug
	public GameObject DebugPanel;
	float PlayWaitingEffectTime = 2.0f;
	bool m_IsWaitingEnabled;
	Coroutine m_WaitingEffect;
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

	// Tournaments
	public ObscuredBool m_IsTournamentActive = false;
	private int m_TournamentBet = 10;
	public CTournamentGame m_TournamentGame;

	/// <summary>
	/// The crypto key must be set before LoadPlayerStates, because the ObscuredPrefs reads there
	/// depend on it.
	/// </summary>
	void Start()
	{
		if (m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}
		
		// Start drops the frame rate to 10 while loading and Init raises it to 40 with vSync at
		// its end.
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

		ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

		LoadPlayerStates();
		Init();
	}

	/// <summary>
	/// Order matters: pay lines, reels and the symbol grid must exist before the sub-games get this
	/// object and before the saved bonus round resumes with a spin.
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

		// Tournament mode hides the credit, bet and line controls.
		SetBaseGameControlsVisible(!m_IsTournamentActive);

		// A saved bonus round resumes straight away if spins remain; a bonus flag with no spins
		// left is dropped and the base reels are shown again.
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

		// Начисление бонусов не получившихся во время авто игры
		if (!m_IsBonusGameActive && m_WinSum > 0)
		{
			// A win saved outside a bonus round is credited at load, so it is not lost when the
			// scene is left before Take.
			m_Credits += m_WinSum;
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;
		}

		WinText.text = m_WinSum.ToString();
		CreditsText.text = m_Credits.ToString();
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		BetLineText.text = GetBet().ToString();
		UpdateBetLineControls();
		if (!m_IsBonusGameActive)
		{
			CheckCredits();
		}
		m_WonLines = new List<CWonLineBookOfEgypt>();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;
		// The frame rate lowered in Start is restored here once loading is done.
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}

	/// <summary>
	/// Per-frame timers: the click debounce, the delayed show of the stop button, and the length of
	/// the current win line effect.
	/// </summary>
	void Update()
	{
		// The counter stops at ButtonDisabledTime, so it cannot grow without bound between clicks.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			m_ButtonDisabledTimeout += Time.deltaTime;
		}

		// The stop button appears only after ShowStopSpinButtonTimeOut seconds of a manual spin.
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

		// When a line's show time runs out, HideWonEffect moves to the next line or ends the
		// cycle.
		if (m_IsWonEffectEnabled)
		{
			m_WonEffectTime += Time.deltaTime;

			if (m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect();
			}
		}
	}

	// FUNCTIONS CALLED FROM REELS

	public void StartSpin()
	{
		// Clears the effects and counters of the previous spin before anything is charged.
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
        else
        if (m_IsTournamentActive)
        {
            m_TournamentGame.Spin();
        }
        else
        {
            // Only base-game spins cost credits: bet per line times active lines, for example 5 ×
            // 20 = 100. Bonus spins use up the free spin count and tournament spins are counted by
            // the tournament game.
            m_Credits -= GetBet()* m_ActivePayLinesCount;
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }

		SpinButton.interactable = false;
		// Manual spins get Auto and, after a delay, the stop button; auto and bonus spins show
		// neither.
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
			// For right-to-left scoring the reels start from the last one, while the delay below
			// still grows with i, so the reel scored first always starts first. With a 0.4 s delay
			// and five reels the starts are 0, 0.4, 0.8, 1.2 and 1.6 s.
			int ReelIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? i : ReelsCount - 1 - i;

			int SpinOffset = Random.Range(RandMin, RandMax);
			// With a chance of 2, Random.Range(0, 100) is at least 2 in 98 of 100 cases, so most
			// bonus spins ask the reel for an offset without a scatter.
			if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
			{
				SpinOffset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(SpinOffset);
			}

			// Each reel returns how many symbols it set moving; OnSymbolStopped counts these down
			// to know when the whole spin has ended.
			m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
			m_SpinedReels[i] = 0;
		}

		UpdateBetLineControls();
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
		// Clearing this blocks the two-scatter extension, so a stopped spin is not lengthened
		// again.
		m_CanContinueSpin = false;

		foreach (CReelBookOfEgypt Reel in m_Reels)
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
	/// In tournament mode every bet index maps to the fixed tournament bet, so the bet controls
	/// have no effect there.
	/// </summary>
	public int GetBetByIndex(int BetIndex)
	{
		return m_IsTournamentActive ? m_TournamentBet : BetLineConfig[BetIndex];
	}

	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}

	public void SetBonusIconType(ESymbolTypeBookOfEgypt _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}

	public ESymbolTypeBookOfEgypt GetBonusIconType()
	{
		return (ESymbolTypeBookOfEgypt)(int)m_BonusIconType;
	}

	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}

	// END

	// INIT

	private void InitReels()
	{
		// Both reel sets are set up at once and stay parented here; switching modes only changes
		// which set is visible and used.
		m_Reels_Base		= new CReelBookOfEgypt[ReelsCount];
		m_Reels_Bonus		= new CReelBookOfEgypt[ReelsCount];
		m_SpinedReels		= new int[ReelsCount];

		for (int i = 0; i < ReelsCount; ++i)
		{
            CReelBookOfEgypt Reel = BaseReel[i];

			Reel.Init(this, i);
			Reel.GetComponent<Transform>().SetParent(transform);
            // Each reel starts at a random offset, so the first screen differs between loads.
            Reel.MoveOn(Random.Range(RandMin,RandMax));
			m_Reels_Base[i] = Reel;
		}

        for (int i = 0; i < ReelsCount; i++) {
            CReelBookOfEgypt BonusReelItem = BonusReel[i];

            BonusReelItem.Init(this, i);
            BonusReelItem.GetComponent<Transform>().SetParent(transform);
            BonusReelItem.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = BonusReelItem;
        }

		SetCurrentReel(m_IsBonusGameActive);
	}

	/// <summary>
	/// Besides choosing the active set, this hides every symbol of the other set so only one grid
	/// shows.
	/// </summary>
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		if (!IsBonusGameActive)
		{
            Debug.Log("SET BASE REELS");
            m_Reels = m_Reels_Base;
            SetVisibleStatusReel(m_Reels_Base,true);
            SetVisibleStatusReel(m_Reels_Bonus,false);
		}
		else {
            Debug.Log("SET BONUS REELS");
            m_Reels = m_Reels_Bonus;
            SetVisibleStatusReel(m_Reels_Base, false);
            SetVisibleStatusReel(m_Reels_Bonus, true);
		}
	}

    /// <summary>
    /// Toggles each symbol object of every reel in the list, not the reel objects.
    /// </summary>
    private void SetVisibleStatusReel(CReelBookOfEgypt[] ReelList, bool IsVisible)
    {
        for (int i = 0;i<ReelList.Length;i++ ) {
            for (int j=0;j< ReelList[i].m_Symbols.Length;j++)
            {
                ReelList[i].m_Symbols[j].gameObject.SetActive(IsVisible);
            }
        }
    }

	private void InitPayLines()
	{
		// Zeroes the label offset counters, so label spreading starts again from the middle slot.
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		for (int i = 0; i < SymbolsCount; ++i)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		// One CPayLine is cloned from PayLineBase for each configured line; its index here is the
		// line number used for scoring and for showing lines.
		int PayLinesCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[PayLinesCount];
		for (int i = 0; i < PayLinesCount; ++i)
		{
			CPayLine NewPayLine = Instantiate<CPayLine>(PayLineBase);
			NewPayLine.Init(this, i, PayLinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX);
			NewPayLine.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i] = NewPayLine;
		}
	}

	/// <summary>
	/// Builds a new line through the given scatter cells in the scatter colour for each scatter
	/// win; it is not stored in m_PayLines.
	/// </summary>
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		CPayLine NewPayLine = Instantiate<CPayLine>(PayLineBase);
		NewPayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX);
		NewPayLine.GetComponent<Transform>().SetParent(transform);

		return NewPayLine;
	}

	/// <summary>
	/// The grid starts empty; cells are filled only as reels report settled symbols.
	/// </summary>
	private void InitSymbols()
	{
		m_Symbols = new CSymbolBookOfEgypt[ReelsCount, SymbolsCount];
	}

	// END

	// CALLBACKS
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolBookOfEgypt _Symbol)
	{
		// Indices outside the visible rows are ignored, so only on-screen symbols are stored and
		// counted.
		if (_SymbolIndex >= 0 && _SymbolIndex < SymbolsCount)
		{
			m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
			m_SpinedReels[_ReelIndex] += 1;

			// Every wild that lands counts as a scatter for the stop sound and the spin extension.
			if (_Symbol.GetSymbolType() == ESymbolTypeBookOfEgypt.ST_WILD)
			{
				++m_ScatterCount;
			}

			int ReelsCount = m_Reels.Length;
			// The rest runs once per reel, when all of its visible rows have settled.
			if (m_SpinedReels[_ReelIndex] == SymbolsCount)
			{
				bool HaveWild = false;
				for (int j = 0; j < SymbolsCount; ++j)
				{
					if (m_Symbols[_ReelIndex, j].GetSymbolType() == ESymbolTypeBookOfEgypt.ST_WILD)
					{
						HaveWild = true;
						break;
					}
				}

				bool IsRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
				// Reels still to stop after this one. With five reels scored left to right, reel 1
				// leaves 3.
				int ReelsLeft = IsRightToLeft ? _ReelIndex : ReelsCount - 1 - _ReelIndex;
				// The scatter stop sound plays only if this reel shows a wild and enough reels
				// remain for three scatters; the clip is picked by the count, so the second
				// scatter plays Scatters[1].
				AudioClip StopSoundClip = (HaveWild && (m_ScatterCount + ReelsLeft) >= 3) ? Scatters[m_ScatterCount - 1] : ReelStop;
				m_Audio.PlayOneShot(StopSoundClip);

				// Once two scatters have landed, the remaining reels spin longer. This happens
				// once per spin, since m_CanContinueSpin is cleared. Each reel still spinning, in
				// stop order, gets ScatterSpinTime / 2 more: 1.5, 2.25, 3.0 s.
				if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
				{
					StartCoroutine(DelayAction(StopSoundClip.length, delegate
						{
							m_Audio.Stop();
							m_Audio.PlayOneShot(ReelSpinBonus);
						}));

					float SpinTime = ScatterSpinTime;
					for (int i = 1; i <= ReelsLeft; ++i)
					{
						m_Reels[IsRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(SpinTime, ScatterSpinSpeed);
						SpinTime += ScatterSpinTime / 2;
					}

					m_CanContinueSpin = false;
				}
			}
		}
	}

	/// <summary>
	/// Called once per moving symbol. The spin counts as over when the count from StartSpin reaches
	/// zero.
	/// </summary>
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolBookOfEgypt _Symbol)
	{
		--m_SpinedSymbolsCount;
		if (m_SpinedSymbolsCount <= 0)
		{
			m_Audio.Stop();
			// Scoring waits one ReelStop clip so the last stop sound ends before the win effects
			// start.
			StartCoroutine(DelayAction(ReelStop.length, delegate { CheckPayLines(); StopSpinButton.gameObject.SetActive(false); m_CanShowStopSpinButton = false; }));
		}
	}

	/// <summary>
	/// Called when the bonus panel closes. A finished round sets up Take or Risk for the bonus win;
	/// a running round converts the bonus symbol and then spins; otherwise the next spin starts at
	/// once.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool IsBonusGameActive = _IsBonusGameActive;
		// The bonus flag is set from the finished argument, so a panel closed before the round
		// ends keeps the bonus round active.
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_IsAutoSpin = false;
		if (_IsBonusGameFinished)
		{
			m_WasBonusGamePlaing = true;
			SetBonusIconType(ESymbolTypeBookOfEgypt.ST_INVALID);
			PlayWaitingTakeWon();
		}
		else if (IsBonusGameActive == true)
		{
			// CheckBonusGameIcon returns how long its staggered effects take, so the spin waits
			// until they end.
			float Delay = CheckBonusGameIcon();
			StartCoroutine(DelayAction(Delay, delegate { StartSpin(); }));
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
	/// A loss clears the pending win and leaves only the close button. A dead heat keeps the win,
	/// and any other result doubles it, so 40 becomes 80.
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
	/// After the risk panel closes, the bet or lines may be lowered to fit credits, and a
	/// tournament that can no longer go on ends.
	/// </summary>
	public void OnRiskGameHided()
	{
		CheckCredits();
        CheckTournamentsGame();
	}
	// END

	public override void ExitToLobby()
	{
		// Each exit plays the close sound, waits ExitTimeout, shuts the ads down if present, then
		// loads the target scene.
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, delegate { if (m_AdsSystem != null) { m_AdsSystem.Shutdown(); } SceneManager.LoadScene("Lobby");}));
	}
	
	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, delegate { if (m_AdsSystem != null) { m_AdsSystem.Shutdown(); } UserManager.Instance.SetPreviorsScene("Slot1"); SceneManager.LoadScene("FreeCredits"); }));
	}
    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, delegate { if (m_AdsSystem != null) { m_AdsSystem.Shutdown(); } SceneManager.LoadScene("TournamentsMenu"); }));
    }

    // BUTTON CALLBACKS BEGIN
    public void IncActivePayLines()
	{
		// Out-of-range counts are rejected in SetActivePayLinesCount, so these four callbacks need
		// no checks of their own.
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
        // Opens the bonus panel with one free spin, as a scatter win does, and hides the
        // tournament UI the first time.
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
		DebugPanel.SetActive(!DebugPanel.activeSelf);
	}

	/// <summary>
	/// Win effects are stopped before the info menu opens, and the pay table is refreshed to the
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
	/// Only switches the mode on; the next spin comes from the end of the win cycle or from
	/// CheckPayLines after the current spin.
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

			// If win effects are playing, a win is pending, so Take and Risk come back instead of
			// Auto.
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
			// Taking a win during the risk round closes that round first, so its panel and buttons
			// are reset.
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
	/// Starts the double-or-nothing round on the pending win; the result comes back through
	/// OnRiskGameFinished.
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
	/// Hides Risk, Close and Take, and makes them interactable again for the next win.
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

	// BUTTON CALLBACKS END

	private void TakeWin()
	{
		// Moves the pending win into credits, then checks that the current bet can still be
		// afforded.
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		// The sum is added even when the win is zero, which leaves credits unchanged.
		m_Credits = m_Credits + m_WinSum;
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
	/// Picks the highest bet index not above the current one whose full bet fits credits plus the
	/// pending win, with index 0 as fallback. Then it picks the most lines, up to the current
	/// count, that fit. With 50 credits, bets {1, 2, 5}, index 2 and 20 lines: 5 × 20 = 100 is too
	/// much, 2 × 20 = 40 fits, so index 1 and 20 lines. If no line count fits, the game ends and
	/// false is returned; tournaments always return true.
	/// </summary>
	private bool CheckCredits()
	{
		if (!m_IsTournamentActive)
		{
			bool HaveCredits = false;
			int Credits = m_Credits + m_WinSum;
			for (int i = m_BetLineIndex; i >= 0; --i)
			{
				if (i == 0 || (GetBetByIndex(i) * m_ActivePayLinesCount) <= Credits)
				{
					m_BetLineIndex = i;
					break;
				}
			}

			for (int i = m_ActivePayLinesCount; i >= 1; --i)
			{
				if ((GetBet() * i) <= Credits)
				{
					m_ActivePayLinesCount = i;
					HaveCredits = true;
					break;
				}
			}

			UpdateBetLineControls();
			if (!HaveCredits)
			{
				GameOver();
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Disables every game control and shows the game over menu, or the tournament result with its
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

	private void SetActivePayLinesCount(int _Count)
	{
		// The debounce is used up before the range check, so a rejected click still blocks the
		// next one for ButtonDisabledTime.
		if (IsButtonClickEnabled())
		{
			if (_Count >= 1 && _Count <= m_PayLines.Length)
			{
				m_IsWonEffectEnabled = false;
				m_WonLinesIndex = 0;
				HideAllWonEffects();

				// Lines are hidden using the old count and shown using the new one, so a decrease
				// leaves no line drawn.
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
	}

	/// <summary>
	/// Valid indices run from 0 to BetLineConfig.Length - 1.
	/// </summary>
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
	/// Refreshes the bet texts and enables the plus and minus buttons. It also hides every line
	/// above the active count.
	/// </summary>
	private void UpdateBetLineControls()
	{
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = GetBet().ToString();
		// Plus is offered only if one more step still fits current credits. With 100 credits, bet
		// 5 and 19 lines, 20 lines would cost 100 and is allowed.
		bool HaveCondits = m_ActivePayLinesCount < m_PayLines.Length && !((GetBet() * (m_ActivePayLinesCount + 1)) > m_Credits);
		bool HaveBetLineCondits = m_BetLineIndex < BetLineConfig.Length - 1 && !((GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount) > m_Credits);

		// Bet and line changes are allowed only when idle: no auto spin, bonus, win effect, risk
		// round, moving reels or pending win.
		bool IsActive = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

		IncLinesButton.interactable = IsActive && HaveCondits;
		IncBetLineButton.interactable = IsActive && HaveBetLineCondits;
		DecLinesButton.interactable = IsActive && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = IsActive && m_BetLineIndex > 0;

		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
		{
			m_PayLines[i].HideLine();
		}
	}

	/// <summary>
	/// When hidden, all pay lines are hidden too, since they belong to the base game view.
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
	/// Maps a [reel, row] cell to a local position centred on the grid; the halves use integer
	/// division. With 5 reels, reel 0 is at (0 - 2) × 1.42 = -2.84.
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		float PosX = (_Coord.x - ReelsCount / 2) * CellSize.x;
		float PosY = (_Coord.y - SymbolsCount / 2) * CellSize.y;
		return new Vector2(PosX, PosY);
	}

	/// <summary>
	/// Each call for the same row gives the next slot around the centre: counter 0, 1, 2, 3, 4
	/// gives 0, -1, 1, -2, 2 steps. One step is CellSize.y / LabelOnSymbol = 1.28 / 5 = 0.256.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float ToPixel = CellSize.y / LabelOnSymbol;
		int Offset = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
		if (Offset % 2 != 0)
		{
			Offset = -Offset - 1;
		}

		float ResultOffset = (Offset / 2) * ToPixel;
		return ResultOffset;
	}

	/// <summary>
	/// Same spreading as the left labels, using its own counters.
	/// </summary>
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float ToPixel = CellSize.y / LabelOnSymbol;
		int Offset = m_RightLabelPositionYOffsets[_SymbolIndex]++;
		if (Offset % 2 != 0)
		{
			Offset = Offset * -1 - 1;
		}

		float ResultOffset = (Offset / 2) * ToPixel;
		return ResultOffset;
	}

	/// <summary>
	/// Scores each active pay line against the settled grid, then the scatters. It adds their pays
	/// to m_WinSum, saves, and decides what comes next: win effects, the bonus symbol step, or the
	/// next auto spin.
	/// </summary>
	private void CheckPayLines()
	{
		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		m_WonLines.Clear();

		// Each line keeps two candidates: the run of matching symbols from the start, and the run
		// of leading wilds. Only the one that pays more is kept.
		for (int i = 0; i < m_ActivePayLinesCount; ++i)
		{
			List<int> WonReelIndexs = new List<int>();
			List<CSymbolBookOfEgypt> WonSymbols = new List<CSymbolBookOfEgypt>();
			List<int> WonWildReelIndexs = new List<int>();
			List<CSymbolBookOfEgypt> WonWildSymbols = new List<CSymbolBookOfEgypt>();

			Vector2[] Cells = PayLinesConfig.GetLineCells(i);
			// Index is the first cell in scoring direction; for right to left, later cells are
			// found by counting down from it.
			int Index = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? 0 : Cells.Length - 1;
			CSymbolBookOfEgypt Icon = m_Symbols[(int)Cells[Index].x, (int)Cells[Index].y];
			ESymbolTypeBookOfEgypt FirstIconType = Icon.GetSymbolType();
			// A leading wild does not fix the line symbol; the first non-wild in the run does.
			ESymbolTypeBookOfEgypt IconType = FirstIconType == ESymbolTypeBookOfEgypt.ST_WILD ? ESymbolTypeBookOfEgypt.ST_INVALID : FirstIconType;

			WonReelIndexs.Add(Index);
			WonSymbols.Add(Icon);
			if (FirstIconType == ESymbolTypeBookOfEgypt.ST_WILD)
			{
				WonWildReelIndexs.Add(Index);
				WonWildSymbols.Add(Icon);
			}

			for (int j = 1; j < Cells.Length; ++j)
			{
				int ElementIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? j : Index - j;
				CSymbolBookOfEgypt NewSymbol = m_Symbols[(int)Cells[ElementIndex].x, (int)Cells[ElementIndex].y];
				ESymbolTypeBookOfEgypt NewType = NewSymbol.GetSymbolType();

				// Once a symbol is fixed, the run ends at the first cell that is neither that
				// symbol nor a wild.
				if (IconType != ESymbolTypeBookOfEgypt.ST_INVALID)
				{
					if (IconType != NewType && NewType != ESymbolTypeBookOfEgypt.ST_WILD)
					{
						break;
					}
				}

				// Icon follows the latest non-wild, so its minimum size and costs score the line.
				if (NewType != ESymbolTypeBookOfEgypt.ST_WILD)
				{
					IconType = NewType;
					Icon = NewSymbol;
				}

				WonReelIndexs.Add(ElementIndex);
				WonSymbols.Add(NewSymbol);
				// The wild lists keep their entries only while every symbol checked so far is
				// wild; the first non-wild empties them, and they stay empty for that line.
				if (WonWildReelIndexs.Count == j && NewType == ESymbolTypeBookOfEgypt.ST_WILD)
				{
					WonWildReelIndexs.Add(ElementIndex);
					WonWildSymbols.Add(NewSymbol);
				}
				else
				{
					// Cases with Wild in the begin (wild - wild - wild - 200w - 5w ...) 
					WonWildReelIndexs.Clear();
					WonWildSymbols.Clear();
				}

				FirstIconType = NewType;
			}

			int WonSymbolsCount = WonReelIndexs.Count;
			int MinIconsCount = Icon.GetMinSize();
			int WonWildSymbolsCount = WonWildReelIndexs.Count;
			// Without wild entries, the wild threshold is the reel count, so it never passes
			// unless the line is that long.
			int MinWildIconsCount = GetReelsCount();
			if (WonWildSymbolsCount != 0)
			{
				MinWildIconsCount = WonWildSymbols[0].GetMinSize();
			}

			if (WonSymbolsCount >= MinIconsCount || WonWildSymbolsCount >= MinWildIconsCount)
			{
				// A symbol run pays cost × bet per line, while a wild run also multiplies by the
				// active lines.
				int Sum = Icon.GetCost(WonSymbolsCount) * GetBet();
				int WildSum = 0;
				if (WonWildSymbolsCount != 0)
				{
					WildSum = WonWildSymbols[0].GetCost(WonWildSymbolsCount) * GetBet() * m_ActivePayLinesCount;
				}

				// A tie goes to the wild run.
				if (Sum > WildSum)
				{
					float EffectTime = WonEffectTime;
					EWonType WonType = EWonType.WT_BASE;
					AudioClip Clip = IconsWonShort[(int)IconType];
					// Long runs show longer and use the long sound for that symbol type.
					if (WonSymbolsCount >= ExtraWonEffectIconCount)
					{
						EffectTime = ExtraWonEffectTime;
						WonType = EWonType.WT_EXTRA;
						Clip = IconsWonLong[(int)IconType];
					}

					SetGreyscaleIconMode();
					foreach (CSymbolBookOfEgypt Symbol in WonSymbols)
					{
						Symbol.ShowWonEffect(WonType);
					}

					m_WonLines.Add(new CWonLineBookOfEgypt(Sum, m_PayLines[i], WonReelIndexs, WonSymbols, EffectTime, WonType, m_Audio, Clip));
					m_WinSum += Sum;
				}
				else
				{
					SetGreyscaleIconMode();
					foreach (CSymbolBookOfEgypt Symbol in WonSymbols)
					{
						Symbol.ShowWonEffect(EWonType.WT_BASE);
					}

					m_WonLines.Add(new CWonLineBookOfEgypt(WildSum, m_PayLines[i], WonWildReelIndexs, WonWildSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
					m_WinSum += WildSum;
				}
			}
		}

		// Scatters count anywhere on the grid, not along lines; ScatterIconsReelIndexes holds just
		// 0, 1, 2 and so on, one per scatter found.
		List<Vector2> ScatterIconCoords = new List<Vector2>();
		List<int> ScatterIconsReelIndexes = new List<int>();
		List<CSymbolBookOfEgypt> Scatters = new List<CSymbolBookOfEgypt>();
		int ScatterIconsCount = 0;
		for (int i = 0; i < ReelsCount; ++i)
		{
			for (int j = 0; j < SymbolsCount; ++j)
			{
				CSymbolBookOfEgypt Icon = m_Symbols[i, j];
				if (Icon.GetSymbolType() == ESymbolTypeBookOfEgypt.ST_WILD)
				{
					ScatterIconCoords.Add(new Vector2(i, j));
					Scatters.Add(Icon);
					ScatterIconsReelIndexes.Add(ScatterIconsCount++);
				}
			}
		}

		// A scatter win pays cost for the count × bet × lines. Take and Risk are locked because
		// free spins follow when its effect ends.
		if (Scatters.Count > 0 && Scatters[0].GetMinSize() <= ScatterIconsCount)
		{
			SetGreyscaleIconMode();

			CPayLine ScatterLine = CreateScatterLine(ScatterIconCoords);
			int Sum = Scatters[0].GetCost(ScatterIconsCount) * GetBet() * m_ActivePayLinesCount;
			m_WonLines.Add(new CWonLineBookOfEgypt(Sum, ScatterLine, ScatterIconsReelIndexes, Scatters, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
			m_WinSum += Sum;

			TakeButton.interactable = false;
			RiskButton.interactable = false;
		}

		WinText.text = m_WinSum.ToString();
		SetTournamentsWin(m_WinSum);
		SavePlayerStates();

		// CheckCredits runs only outside tournaments, and may lower the bet or end the game before
		// any effects play.
		if (m_IsTournamentActive || CheckCredits())
		{
			if (m_IsBonusGameActive)
			{
				m_BonusGame.SetWinText(m_WinSum);
			}

			// CheckTournamentsGame runs only when nothing was won, so a winning spin always shows
			// its effects first.
			if (m_WonLines.Count != 0 || CheckTournamentsGame())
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
					// A bonus spin with no line win still converts the bonus symbol, then spins
					// again or ends the round.
					if (m_IsBonusGameActive)
					{
						float WaitTimeout = CheckBonusGameIcon();
						StartCoroutine(DelayAction(WaitTimeout, delegate { OnBonusEffectFinished(); }));
					}
					else if (m_IsAutoSpin)
					{
						TakeWin();
						StartCoroutine(DelayAction(AutoSpinTimeout, delegate { StartSpin(); }));
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Grays the whole grid only before the first win line is added, so later lines do not gray it
	/// again.
	/// </summary>
	private void SetGreyscaleIconMode() {
		if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0) {
			CSymbolBookOfEgypt[,] symbols = m_Symbols;
			int numX = symbols.GetLength(0);
			int numY = symbols.GetLength(1);

			for (int x = 0; x < numX; x++)
			{
				for (int y = 0; y < numY; y++)
				{
					CSymbolBookOfEgypt symbol = symbols[x, y];
					if (symbol != null)
					{
						symbol.SetGrayScaleMode();
					}
				}
			}
		}
	}

	/// <summary>
	/// Starts the win cycle at the first line and pauses the bonus background music while wins
	/// show.
	/// </summary>
	private void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0;
		m_WonLinesIndex = 0;

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }
		ShowWonEffect();
	}

	/// <summary>
	/// Resets all line outlines, labels and symbol colours and stops the main audio; cells not yet
	/// filled are skipped.
	/// </summary>
	private void HideAllWonEffects()
	{
		if(m_Audio.isPlaying) {
			m_Audio.Stop();
		}

		foreach (CPayLine PayLine in m_PayLines)
		{
			PayLine.HideOutLines();
			PayLine.SetLabelBaseColor();
		}

		CSymbolBookOfEgypt[,] symbols = m_Symbols;
		int numX = symbols.GetLength(0);
		int numY = symbols.GetLength(1);

		for (int x = 0; x < numX; x++)
		{
			for (int y = 0; y < numY; y++)
			{
				CSymbolBookOfEgypt symbol = symbols[x, y];
				if (symbol != null)
				{
					symbol.SetBaseColor();
					symbol.HideWonEffect();
				}
			}
		}
	}

	/// <summary>
	/// The first pass through the lines uses each line's own show time; later passes use
	/// WonEffectShowSecondTime, 1 s.
	/// </summary>
	private void ShowWonEffect()
	{
		SetDarkColor();

		CWonLineBookOfEgypt Line = m_WonLines[m_WonLinesIndex];
		m_EffectTimeout = m_IsWonEffectShowFirstTime ? Line.GetShowTime() : WonEffectShowSecondTime;

		// Before a scatter line shows, every symbol's win effect is cleared so only the scatters
		// stand out.
		if (Line.IsScatter())
		{
			CSymbolBookOfEgypt[,] Symbols = m_Symbols;
			int NumX = Symbols.GetLength(0);
			int NumY = Symbols.GetLength(1);

			for (int x = 0; x < NumX; x++)
			{
				for (int y = 0; y < NumY; y++)
				{
					CSymbolBookOfEgypt Symbol = Symbols[x, y];
					Symbol.HideWonEffect();
				}
			}
		}

		Line.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

	/// <summary>
	/// Ends the current line. It shows the next one, or after the last line decides what follows.
	/// </summary>
	private void HideWonEffect()
	{
		m_WonEffectTime = 0;
		// The scatter win is always added last, so checking the last line shown tells whether a
		// scatter was won.
		bool LineIsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);

		++m_WonLinesIndex;
		if (m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect();
		}
		else
		{
			m_IsWonEffectEnabled = false;
			bool IsWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
			m_IsWonEffectShowFirstTime = false;
			m_WonLinesIndex = 0;
			foreach (CPayLine PayLine in m_PayLines)
			{
				PayLine.HideOutLines();
				PayLine.SetLabelBaseColor();
			}

			if (m_IsBonusGameActive)
			{
				m_BonusBackAudio.Play();
			}

			// A scatter win starts or extends the bonus round: 10 free spins from the base game,
			// or 10 more added during a bonus round.
			if (LineIsScatter)
			{
				SetDarkColor();
				if (!m_IsBonusGameActive)
				{
					// Since the bonus round is already active in this branch, the round shows its
					// win effects again instead of looping here.
					m_BonusSpinCount = (int)BonusSpinCount;
				}
				else
				{
					m_BonusSpinCount += (int)BonusSpinCount;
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
				float WaitTimeout = CheckBonusGameIcon();
				StartCoroutine(DelayAction(WaitTimeout, delegate { OnBonusEffectFinished(); }));
			}
			else if (m_IsAutoSpin)
			{
				// Auto spin takes the win and spins again after AutoSpinTimeout, unless the
				// tournament has ended.
				TakeWin();
				if (CheckTournamentsGame())
				{
					StartCoroutine(DelayAction(AutoSpinTimeout, delegate { StartSpin(); }));
				}
			}
			else
			{
				// Without auto spin, the lines keep repeating until the player acts. The Take and
				// Risk prompt starts only after the first full pass.
				ShowAllWonEffects();

				if (IsWonEffectShowFirstTime)
				{
					PlayWaitingTakeWon();
				}
			}
		}
	}

	/// <summary>
	/// Darkens all symbols (in grayscale mode only) and all line labels before a line is
	/// highlighted.
	/// </summary>
	private void SetDarkColor()
	{
		if (m_CheatEffectType == EEffectType.ET_Grayscale)
		{
			CSymbolBookOfEgypt[,] Symbols = m_Symbols;
			int NumX = Symbols.GetLength(0);
			int NumY = Symbols.GetLength(1);

			for (int x = 0; x < NumX; x++)
			{
				for (int y = 0; y < NumY; y++)
				{
					Symbols[x, y].SetDarkColor();
				}
			}
		}

		foreach (CPayLine PayLine in m_PayLines)
		{
			PayLine.SetLabelDarkColor();
		}
	}

	/// <summary>
	/// Shows the bonus result panel and offers Take or Risk on the bonus win. OnHidedBonusPanel
	/// handles what follows.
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
	/// Runs the callback after the delay in game time; callers stagger effects by starting several
	/// of these at once.
	/// </summary>
	private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}

	/// <summary>
	/// Expands the chosen bonus symbol and pays for it. Returns how long the caller must wait
	/// before continuing, or 0 when it shows on fewer reels than its minimum size.
	/// </summary>
	private float CheckBonusGameIcon()
	{
		HideAllWonEffects();
		List<Vector2> BonusIconCoords = new List<Vector2>();
		List<int> BonusIconsReelIndexes = new List<int>();
		List<CSymbolBookOfEgypt> BonusIconsSymbols = new List<CSymbolBookOfEgypt>();
		int BonusIconsCount = 0;
		for (int i = 0; i < ReelsCount; ++i)
		{
			for (int j = 0; j < SymbolsCount; ++j)
			{
				CSymbolBookOfEgypt Icon = m_Symbols[i, j];
				if (Icon.GetSymbolType() == GetBonusIconType())
				{
					BonusIconsSymbols.Add(Icon);
					// Coords and reel indexes hold one entry per reel that shows the symbol.
					if (!BonusIconsReelIndexes.Contains(i))
					{
						BonusIconCoords.Add(new Vector2(i, j));
						BonusIconsReelIndexes.Add(i);
					}
				}
			}
		}

		// The threshold counts reels showing the bonus symbol, not symbols, so two on one reel
		// count once.
		int IconsCount = BonusIconCoords.Count;
		if (IconsCount == 0 || IconsCount < BonusIconsSymbols[0].GetMinSize())
		{
			return 0;
		}

		CSymbolBookOfEgypt[,] Symbols = m_Symbols;
		int NumX = Symbols.GetLength(0);
		int NumY = Symbols.GetLength(1);
		for (int x = 0; x < NumX; x++)
		{
			for (int y = 0; y < NumY; y++)
			{
				CSymbolBookOfEgypt Symbol = Symbols[x, y];
				Symbol.HideWonEffect();
			}
		}

		// In grayscale mode the bonus symbols get their normal look back while the rest are grayed
		// below.
		if (m_CheatEffectType == EEffectType.ET_Grayscale)
		{
			foreach (CSymbolBookOfEgypt Icon in BonusIconsSymbols)
			{
				Icon.SetDefaultMode();
			}
		}

		RuntimeAnimatorController BonusAnimatorController = BonusIconsSymbols[0].GetAnimatorController();
		float WaitTimeout = 0;
		// WaitTimeout is still 0 here, so graying happens on the next frame.
		for (int i = 0; i < ReelsCount; ++i)
		{
			for (int j = 0; j < SymbolsCount; ++j)
			{
				CSymbolBookOfEgypt Icon = m_Symbols[i, j];
				if (Icon.GetSymbolType() != GetBonusIconType())
				{
					StartCoroutine(DelayAction(WaitTimeout, delegate 
					{ Icon.SetGrayScaleMode(); }));
				}
			}
		}

		foreach (Vector2 BonusIconCoord in BonusIconCoords)
		{
			// Every other cell on a bonus reel, bottom row index first, turns into the bonus
			// symbol one step apart. Converting 4 cells takes 4 × 0.25 = 1.0 s.
			for (int j = SymbolsCount - 1; j >= 0; --j)
			{
				CSymbolBookOfEgypt Icon = m_Symbols[(int)BonusIconCoord.x, j];
				if (Icon.GetSymbolType() != GetBonusIconType())
				{
					WaitTimeout += BonusSetingIconTimeout;

					StartCoroutine(DelayAction(WaitTimeout, delegate 
					{ Icon.SetDefaultMode(); }));

					StartCoroutine(DelayAction(WaitTimeout, delegate
					{ Icon.SetBonusAnimatorController(BonusAnimatorController); }));

					StartCoroutine(DelayAction(WaitTimeout, delegate
					{ m_Audio.PlayOneShot(IconsSetBonus); }));
				}
			}
		}

		List<CWonLineBookOfEgypt> Lines = new List<CWonLineBookOfEgypt>();
		// Every active line pays the same amount, based on the reels that show the symbol. For
		// example, cost 10 × bet 2 gives 20 per line, and 200 over 10 lines.
		int Sum = BonusIconsSymbols[0].GetCost(IconsCount) * GetBet();

		List<CSymbolBookOfEgypt> SpecialSymbols = new List<CSymbolBookOfEgypt>();
		// Each active line collects the cells it crosses on the bonus reels. All of these flash
		// together after the conversion.
		for (int i = 0; i < m_ActivePayLinesCount; ++i)
		{
			Vector2[] Cells = PayLinesConfig.GetLineCells(i);
			List<CSymbolBookOfEgypt> LineSymbols = new List<CSymbolBookOfEgypt>();
			for (int j = 0; j < BonusIconCoords.Count; ++j)
			{
				for (int k = 0; k < Cells.Length; ++k)
				{
					if (BonusIconCoords[j].x == Cells[k].x)
					{
						CSymbolBookOfEgypt Symbol = m_Symbols[(int)Cells[k].x, (int)Cells[k].y];
						LineSymbols.Add(Symbol);
						SpecialSymbols.Add(Symbol);
					}
				}
			}

			Lines.Add(new CWonLineBookOfEgypt(Sum, m_PayLines[i], BonusIconsReelIndexes, LineSymbols, 0, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
		}

		for (int i = 0; i < SpecialSymbols.Count; ++i)
		{
			CSymbolBookOfEgypt SpecialIcon = SpecialSymbols[i];
			StartCoroutine(DelayAction(WaitTimeout + BonusPlayEffectTimeout, delegate { SpecialIcon.ShowWonEffect(EWonType.WT_BONUS); }));
		}

		// Lines show one per BonusPlayEffectTimeout. Each adds Sum to m_WinSum when its delayed
		// step runs, so the win grows after this method has returned. After 1.0 s of conversion,
		// 10 lines end at 4.0 s, and the last hide makes the return 4.3 s.
		for (int i = 0; i < Lines.Count; ++i)
		{
			CWonLineBookOfEgypt Line = Lines[i];
			WaitTimeout += BonusPlayEffectTimeout;
			StartCoroutine(DelayAction(WaitTimeout, delegate { SetDarkColor(); }));
			StartCoroutine(DelayAction(WaitTimeout, delegate { Line.ShowWonEffect(false); m_WinSum += Sum; WinText.text = m_WinSum.ToString(); SetTournamentsWin(m_WinSum); m_BonusGame.SetWinText(m_WinSum); }));
			StartCoroutine(DelayAction(WaitTimeout + BonusPlayEffectTimeout, delegate { Line.HideWonEffect(false); }));
		}

		WaitTimeout += BonusPlayEffectTimeout;
		StartCoroutine(DelayAction(WaitTimeout, delegate { HideAllWonEffects(); }));
		SavePlayerStates();
		return WaitTimeout;
	}

	/// <summary>
	/// Spins again while free spins remain, otherwise finishes the round.
	/// </summary>
	private void OnBonusEffectFinished()
	{
		if (m_BonusSpinCount > 0)
		{
			StartSpin();
		}
		else
		{
			FinishBonusGame();
		}
	}

	/// <summary>
	/// Enables Take and Risk and starts the blinking prompt, which runs until StopWaitingEfect.
	/// </summary>
	private void PlayWaitingTakeWon()
	{
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}

	private void PlayWaitingEffect()
	{
		if (m_IsWaitingEnabled)
		{
			float DelayTime = 0;
			int Count = 4;
			for (int i = 0; i < Count; ++i)
			{
				// Four sprite switches fit in one 2 s cycle, at 0, 0.5, 1.0 and 1.5 s, switching
				// between Take and Risk.
				DelayTime = (PlayWaitingEffectTime / Count) * i;
				bool IsTakeEnabled = i % 2 == 0;
				StartCoroutine(DelayAction(DelayTime, delegate { SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled); }));
			}

			m_Audio.PlayOneShot(WaitingTakeWon);
			// Only this repeat coroutine is kept; the staggered steps go idle on their own because
			// SetTakeRiskButtonSprite checks m_IsWaitingEnabled.
			m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, delegate { PlayWaitingEffect(); }));
		}
	}

	private void StopWaitingEfect()
	{
		// Called while the flag is still set, so both buttons are reset to their enabled sprites
		// before later steps are ignored.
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
	/// Tournament state goes to the tournament game; nothing is written to prefs or UserManager
	/// then.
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

	private void LoadPlayerStates()
	{
		// The tournament flag decides where every other value is loaded from.
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
		if (!m_IsTournamentActive)
		{
			// Missing keys fall back to defaults. The line count is always set to UserManager's
			// maximum, not a saved value.
			m_Credits = !ObscuredPrefs.HasKey("Credits") ? DefaultCredits : ObscuredPrefs.GetInt("Credits");
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = !ObscuredPrefs.HasKey("BetIndex") ? DefaultBetIndex : ObscuredPrefs.GetInt("BetIndex");
			m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;

			m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
			m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType") ? (int)-1 : ObscuredPrefs.GetInt("BonusIconType");
			m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
		}
		else
		{
			// Tournaments start from default credits and bet index 0; the stake comes from the
			// tournament's own bet.
			m_Credits = DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = 0;
			CCurrentTournamentData TournamentData = UserManager.Instance.GetCurrentTournament();
			m_TournamentBet = TournamentData.m_Bet;
			m_WinSum = TournamentData.m_WinSum;
			m_IsBonusGameActive = TournamentData.m_IsBonusGameActive;
			m_BonusIconType = TournamentData.m_BonusIconType;
			m_BonusSpinCount = TournamentData.m_BonusSpinCount;
			m_TournamentGame.LoadPlayerStates(TournamentData.m_ID, TournamentData.m_Score, TournamentData.m_SpinCount, TournamentData.m_TimeLeft);
		}
	}

	/// <summary>
	/// Shows at most one video after each finished bonus round, since the flag is cleared first.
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
	/// A click is accepted only after ButtonDisabledTime since the last accepted one; accepting it
	/// restarts the wait.
	/// </summary>
	private bool IsButtonClickEnabled()
	{
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			return false;
		}

		m_ButtonDisabledTimeout = 0;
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
    /// Returns false and ends the game when a tournament can no longer continue; it never ends
    /// during a bonus round.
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

    public override void OnTournamentTimeFinushed()
    {
        // Acts only when idle: the win cycle has ended, the reels are stopped and no bonus round
        // is on. Otherwise the end is checked later in the flow.
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
