/*
 * Runs one slot machine scene. It loads saved state, starts reel spins, collects the symbols each
 * reel reports as it settles, scores pay lines, wilds and scatters, and cycles the winning-line
 * effects until the player takes or risks the win. Reels call OnSymbolFinished for each visible
 * symbol and OnSymbolStopped for each moving symbol; when the last one stops, CheckPayLines fills
 * m_WonLines and m_WinSum after a ReelStop clip's length. Update times the won-line cycle, and
 * HideWonEffect picks what comes next: an auto or bonus spin, bonus spins after a scatter win, or
 * waiting for Take or Risk. State is saved after each change through ObscuredPrefs and
 * UserManager, or through the tournament game in tournament mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start fetches this AudioSource as m_Audio, which plays the spin, stop, scatter and win clips.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineRamses2 : CSlotMachineBase
{
	/// <summary>
	/// Starting credits when no saved "Credits" key exists, and the credits for every tournament
	/// game.
	/// </summary>
	public int DefaultCredits = 1000;
	public float SpinSpeed = 0.5f;
	public float SpinTime = 2.0f;
	public float ScatterSpinSpeed = 0.7f;
	public float ScatterSpinTime = 1.5f;
	/// <summary>
	/// Bounds of the random spin offset, which Start overwrites from UserManager; integer
	/// Random.Range excludes the maximum, so -5 and 5 give offsets from -5 to 4.
	/// </summary>
	public int RandMin = -5;
	public int RandMax = 5;
	/// <summary>
	/// Percent chance that a bonus spin keeps its raw offset; otherwise the offset goes through
	/// GetSpinOffsetWithoutScatter. With 2, about 98 of 100 bonus spins take the adjusted offset.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;
	public float ReelDelayTime = 0.4f;
	/// <summary>
	/// Seconds after a manual spin starts before Update shows the stop button.
	/// </summary>
	public float ShowStopSpinButtonTimeOut = 1.6f;
	/// <summary>
	/// Bonus spins granted by a scatter win; a scatter win during bonus play adds them to the spins
	/// still left.
	/// </summary>
	public int BonusSpinCount = 10;
	public float BonusSetingIconTimeout = 0.25f;
	public float BonusPlayEffectTimeout = 0.3f;
	public float AutoSpinTimeout = 0.5f;
	public float ExitTimeout = 1;

	public ECheckPayLinesType CheckType = ECheckPayLinesType.CPT_LeftToRight;
	public int DefaultBetIndex = 0;
	public CReelRamses2[] BaseReel;
	public CReelRamses2[] BonusReel;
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
	/// World size of one symbol cell; CoordToPos and both label offset methods scale by it.
	/// </summary>
	public static Vector2 CellSize = new Vector2(1.4f, 1.28f);
	/// <summary>
	/// Label slots per cell height, so one label step is 1.28 / 5 = 0.256.
	/// </summary>
	public static int LabelOnSymbol = 5;
	/// <summary>
	/// Per-line bet amounts indexed by m_BetLineIndex; tournament mode uses m_TournamentBet
	/// instead.
	/// </summary>
	public int[] BetLineConfig;
	public CBonusGameRamses2 m_BonusGame;
	public CRiskGameRamses2 m_RiskGame;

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

	/// <summary>
	/// Wins of more than 2 and fewer than 5 symbols use the middle clips; 5 or more use the long
	/// clips, the extra effect and ExtraWonEffectTime.
	/// </summary>
	private int ShortWonEffectIconCount = 2;
	private int ExtraWonEffectIconCount = 5;
	/// <summary>
	/// Minimum seconds between accepted clicks, enforced by IsButtonClickEnabled.
	/// </summary>
	private float ButtonDisabledTime = 0.3f;
	/// <summary>
	/// Show time per line on every pass through the won lines after the first; the first pass uses
	/// each line's own time.
	/// </summary>
	private float WonEffectShowSecondTime = 1.0f;
	private float WonEffectTime = 2.0f;
	private float ExtraWonEffectTime = 4.0f;
	private float ScatterEffectTime = 6.0f;

	/// <summary>
	/// Holds m_Reels_Base or m_Reels_Bonus, whichever SetCurrentReel chose; spins, stops and
	/// scatter extensions all go through it.
	/// </summary>
	private CReelRamses2[] m_Reels;
	private CReelRamses2[] m_Reels_Base;
	private CReelRamses2[] m_Reels_Bonus;

	private CPayLine[] m_PayLines;
	/// <summary>
	/// Visible grid indexed [reel, row]. OnSymbolFinished fills it as each reel settles, and
	/// CheckPayLines reads it.
	/// </summary>
	private CSymbolRamses2[,] m_Symbols;
	/// <summary>
	/// Symbols still moving in the current spin: the sum of the reels' StartSpin results, lowered
	/// by OnSymbolStopped. A value above zero means a spin is running, which locks the bet
	/// controls.
	/// </summary>
	private int m_SpinedSymbolsCount;
	/// <summary>
	/// For each reel, how many visible rows have settled; reaching SymbolsCount marks the reel done
	/// for sounds and the scatter extension.
	/// </summary>
	private int[] m_SpinedReels;

	/// <summary>
	/// Per-row counters that hand out successive label offsets on each side; see
	/// GetLeftLabelPositionYOffset.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets;
	private int[] m_RightLabelPositionYOffsets;

	/// <summary>
	/// Wins of the last evaluation in show order; CheckPayLines appends a scatter win after all
	/// line wins.
	/// </summary>
	private List<CWonLineRamses2> m_WonLines;
	private int m_WonLinesIndex;
	private bool m_IsWonEffectEnabled = false;
	/// <summary>
	/// Seconds since the last accepted click. It starts at 0, so clicks in the first
	/// ButtonDisabledTime after load are refused.
	/// </summary>
	private float m_ButtonDisabledTimeout = 0;
	private float m_WonEffectTime;
	private float m_EffectTimeout;
	/// <summary>
	/// Set by a manual spin; Update then counts m_ShowStopSpinButtonTime up and shows
	/// StopSpinButton once.
	/// </summary>
	private bool m_CanShowStopSpinButton;
	private float m_ShowStopSpinButtonTime;
	private bool m_IsAutoSpin = false;
	private bool m_WasBonusGamePlaing = false;
	private bool m_IsRiskGameActive = false;
	/// <summary>
	/// True during the first pass through m_WonLines after a check. Later passes use the shorter
	/// WonEffectShowSecondTime, and only the end of the first pass starts the Take/Risk waiting
	/// blink.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;
	private int m_ScatterCount = 0;
	/// <summary>
	/// Allows the scatter reel extension once per spin; StopSpin clears it so a stopped spin is not
	/// lengthened.
	/// </summary>
	private bool m_CanContinueSpin = false;
	/// <summary>
	/// Gates the waiting blink: pending sprite swaps and the self-rescheduling loop do nothing once
	/// it is false.
	/// </summary>
	private bool m_IsWaitingEnabled = false;
	private Coroutine m_WaitingEffect;

	private AudioSource m_Audio;
	private AudioSource m_BonusBackAudio;
	[HideInInspector]
	public AudioSource m_ButtonsAudio;

	/// <summary>
	/// Obscured types from the AntiCheat namespace, used here through implicit conversion like
	/// plain ints and bools.
	/// </summary>
	private ObscuredInt m_Credits = 0;
	private ObscuredInt m_BetLineIndex = 0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	private ObscuredInt m_WinSum = 0;
	private ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// Kept as an int and cast back in GetBonusIconType; -1 when nothing is saved.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;
	private ObscuredInt m_BonusSpinCount = 0;

	private float PlayWaitingEffectTime = 2.0f;

	/// <summary>
	/// Selects the look of losing symbols: ET_Grayscale drives SetGreyscaleIconMode, and
	/// ET_DarkColor darkens symbols in SetDarkColor.
	/// </summary>
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

	public ObscuredBool m_IsTournamentActive = false;
	public CTournamentGame m_TournamentGame;
	/// <summary>
	/// Per-line bet in tournament mode, replaced from the tournament data on load.
	/// </summary>
	private int m_TournamentBet = 10;

	// Use this for initialization
	void Start()
	{
		// Start runs its steps in this order because ObscuredPrefs.CryptoKey must be set before
		// LoadPlayerStates reads ObscuredPrefs, and loading must finish before Init builds texts
		// and controls from the loaded values.
		if (m_AdsSystem != null)
			m_AdsSystem.ShowBanners();

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		QualitySettings.vSyncCount = 0;
		// Setup runs at 10 fps with vSync off; the end of Init switches to vSync 1 and 40 fps.
		Application.targetFrameRate = 10;

		// All four cameras take the display aspect from the base class.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

		m_Audio = this.GetComponent<AudioSource>();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

		// Spin randomness and the bonus scatter chance come from UserManager and override the
		// inspector values.
		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

		ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

		LoadPlayerStates();
		Init();
	}

	/// <summary>
	/// Builds the pay lines, both reel sets and the symbol grid, then binds each sub-game to this
	/// controller before any restored state is acted on.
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

		// Set Tournamets Mode
		SetBaseGameControlsVisible(!m_IsTournamentActive);

		// A saved bonus game with spins left resumes at once with a spin. One with no spins left
		// is dropped, and the base reels are shown again.
		if (m_IsBonusGameActive) // Restored bonus game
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

		if (m_IsTournamentActive) // Start Tournaments game
			m_TournamentGame.StartGame();

		// A win still pending when the scene closed is credited now, outside bonus play. Example:
		// 500 credits with 40 pending become 540, and the win text shows 0.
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
		// Bet and lines are trimmed to the credits only outside bonus play, because bonus spins do
		// not take credits.
		if (!m_IsBonusGameActive)
		{
			CheckCredits();
		}

		m_WonLines = new List<CWonLineRamses2>();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;

		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}

	/// <summary>
	/// Runs three timers each frame: the click debounce, the delayed stop-spin button, and the
	/// won-line cycle, which shows each line for m_EffectTimeout seconds before HideWonEffect moves
	/// on.
	/// </summary>
	void Update()
	{
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
			m_ButtonDisabledTimeout += Time.deltaTime;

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

		if (m_IsWonEffectEnabled)
		{
			m_WonEffectTime += Time.deltaTime;
			if (m_WonEffectTime > m_EffectTimeout)
				HideWonEffect();
		}
	}

	/// <summary>
	/// A paid spin takes bet times active lines from credits, a bonus spin uses up one bonus spin,
	/// and in tournament mode the tournament game handles the cost. Example: bet 2 on 10 lines
	/// takes 20 credits.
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
		else
		{
			// Minus Bet
			if (m_IsTournamentActive)
				m_TournamentGame.Spin();
			else
			{
				m_Credits -= GetBet() * m_ActivePayLinesCount;
				CreditsText.text = m_Credits.ToString();
				m_WasBonusGamePlaing = false;
			}
		}

		// Disable Buttons
		SpinButton.interactable = false;
		// Manual base-game spins offer the stop button after a delay and show the auto button
		// while the spin runs.
		if (!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0;
			AutoButton.gameObject.SetActive(true);
		}

		m_SpinedSymbolsCount = 0;
		int ReelCount = m_Reels.Length;
		for (int i = 0; i < ReelCount; ++i)
		{
			// Reels start in check order. The delay ReelDelayTime * i makes the first checked reel
			// start first, so right-to-left checking starts the last reel with no delay.
			int reelIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? i : ReelCount - 1 - i;
			int spinOffset = Random.Range(RandMin, RandMax);
			// Random.Range(0, 100) gives 0 to 99, so the raw offset is kept with a
			// ChanceGetScatterInBonusGame percent chance.
			if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
				spinOffset = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(spinOffset);

			// Each reel reports how many symbols it set moving; OnSymbolStopped counts this total
			// down to detect the end of the spin.
			m_SpinedSymbolsCount += m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, spinOffset);
			// Clears each reel's settled-row count for this spin.
			m_SpinedReels[i] = 0;
		}

		UpdateBetLineControls();
		// State is saved after the bet is taken, so reloading mid-spin keeps the reduced credits.
		SavePlayerStates();

		if (!m_IsBonusGameActive)
			m_Audio.PlayOneShot(ReelSpin);
	}

	/// <summary>
	/// Stops every reel of the current set, the spin audio and any pending scatter extension, and
	/// hides the stop button.
	/// </summary>
	public void StopSpin()
	{
		m_Audio.Stop();

		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;

		foreach (CReelRamses2 reel in m_Reels)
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
		return m_WinSum;
	}

	public int GetBet()
	{
		return GetBetByIndex(m_BetLineIndex);
	}

	/// <summary>
	/// Tournament mode ignores the index and uses its single fixed bet.
	/// </summary>
	public int GetBetByIndex(int BetIndex)
	{
		if (!m_IsTournamentActive)
			return BetLineConfig[BetIndex];
		else
			return m_TournamentBet;
	}

	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}

	public void SetBonusIconType(ESymbolTypeRamses2 _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}

	public ESymbolTypeRamses2 GetBonusIconType()
	{
		return (ESymbolTypeRamses2)(int)m_BonusIconType;
	}

	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}

	/// <summary>
	/// Both reel sets are initialized with their index, placed under this object and shifted by a
	/// random start offset. m_SpinedReels is sized by ReelsCount, so BaseReel and BonusReel need at
	/// least that many entries.
	/// </summary>
	private void InitReels()
	{
		m_Reels_Base = new CReelRamses2[ReelsCount];
		m_Reels_Bonus = new CReelRamses2[ReelsCount];
		m_SpinedReels = new int[ReelsCount];

		for (int i = 0; i < ReelsCount; ++i)
		{
			CReelRamses2 reel = BaseReel[i];
			reel.Init(this, i);
			reel.GetComponent<Transform>().SetParent(transform);
			reel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels_Base[i] = reel;
		}

		for (int i = 0; i < ReelsCount; ++i)
		{
			CReelRamses2 reel = BonusReel[i];
			reel.Init(this, i);
			reel.GetComponent<Transform>().SetParent(transform);
			reel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels_Bonus[i] = reel;
		}

		SetCurrentReel(m_IsBonusGameActive);
	}

	/// <summary>
	/// Switches the active reel set and shows only its symbols by toggling the symbol objects of
	/// both sets.
	/// </summary>
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		if (IsBonusGameActive)
		{
			Debug.Log("SET BONUS REELS");
			m_Reels = m_Reels_Bonus;
			SetVisibleStatusReel(m_Reels_Base, false);
			SetVisibleStatusReel(m_Reels_Bonus, true);
		}
		else
		{
			Debug.Log("SET BASE REELS");
			m_Reels = m_Reels_Base;
			SetVisibleStatusReel(m_Reels_Base, true);
			SetVisibleStatusReel(m_Reels_Bonus, false);
		}
    }

	private void SetVisibleStatusReel(CReelRamses2[] ReelList, bool IsVisible)
	{
		foreach (CReelRamses2 _reel in ReelList)
		{
			foreach (CSymbolRamses2 _SR2 in _reel.m_Symbols)
			{
				_SR2.gameObject.SetActive(IsVisible);
			}
		}
    }

	/// <summary>
	/// Resets the per-row label counters, then creates one pay line per configured line and places
	/// each under this object.
	/// </summary>
	private void InitPayLines()
	{
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		for (int i = 0; i < SymbolsCount; ++i)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		int count = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[count];

		for (int i = 0; i < count; ++i)
		{
			CPayLine line = Instantiate(PayLineBase);
			line.Init(this, i, count, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
			line.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i] = line;
		}
	}

	/// <summary>
	/// Builds a new line through the given scatter cells in the scatter color, flagged as scatter,
	/// with index and count 0.
	/// </summary>
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		CPayLine line = Instantiate(PayLineBase);
		line.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
		line.GetComponent<Transform>().SetParent(transform);

		return line;
	}

	/// <summary>
	/// The grid is sized ReelsCount by SymbolsCount and starts empty; each entry stays null until
	/// its reel reports.
	/// </summary>
	private void InitSymbols()
	{
		m_Symbols = new CSymbolRamses2[ReelsCount, SymbolsCount];
	}

	/// <summary>
	/// Called as each symbol settles; rows outside 0 to SymbolsCount - 1 are ignored. When a reel's
	/// last visible row arrives, it picks a stop or scatter sound. If two scatters are already
	/// down, it also extends the remaining reels with ContinueSpin.
	/// </summary>
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolRamses2 _Symbol)
	{
		if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
			return;

		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
		++m_SpinedReels[_ReelIndex];

		if (_Symbol.GetSymbolType() == ESymbolTypeRamses2.ST_SCATTER)
			++m_ScatterCount;

		int ReelCount = m_Reels.Length;
		if (m_SpinedReels[_ReelIndex] == SymbolsCount)
		{
			bool IsScatterReel = false;

			for (int i = 0; i < SymbolsCount; i++)
			{
				if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeRamses2.ST_SCATTER)
				{
					IsScatterReel = true;
					break;
				}
			}

			AudioClip clip;
			// Counts the reels that come after this one in check order. Example: left to right
			// with 5 reels, reel 1 leaves 3 and reel 4 leaves 0; right to left, reel 1 leaves 1.
			int ReelsLeft = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? ReelCount - _ReelIndex - 1 : _ReelIndex;
			// A scatter clip plays only when this reel holds a scatter and enough reels remain to
			// still reach 3 scatters. Example: 2 scatters counted and 3 reels left, so Scatters[1]
			// plays.
			if (!IsScatterReel || ((m_ScatterCount + ReelsLeft) < 3))
				clip = ReelStop;
			else
				clip = Scatters[m_ScatterCount - 1];

			m_Audio.PlayOneShot(clip);

			if (m_CanContinueSpin && m_ScatterCount >= 2)
			{
				if (ReelsLeft > 0)
				{
					// The bonus spin sound starts once the chosen stop or scatter clip has played
					// out.
					StartCoroutine(DelayAction( clip.length, () => {
						m_Audio.Stop();
						m_Audio.PlayOneShot(ReelSpinBonus);
					}));

					// Each later reel waits longer: with ScatterSpinTime 1.5, the next three reels
					// continue after 1.5, 2.25 and 3.0 seconds.
					float delay = ScatterSpinTime;
					for (int i = 1; i <= ReelsLeft; ++i)
					{
						m_Reels[(CheckType == ECheckPayLinesType.CPT_LeftToRight) ? _ReelIndex + i : _ReelIndex - i].ContinueSpin(delay, ScatterSpinSpeed);
						delay += ScatterSpinTime / 2;
					}

					m_CanContinueSpin = false;
				}
			}
		}
	}

	/// <summary>
	/// Counts down the symbols still moving. At zero the spin is over, and pay lines are checked
	/// once a ReelStop clip's length has passed.
	/// </summary>
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolRamses2 _Symbol)
	{
		--m_SpinedSymbolsCount;
		if (m_SpinedSymbolsCount <= 0)
		{
			m_Audio.Stop();

			StartCoroutine(DelayAction( ReelStop.length, () => {
				// Check payLines
				CheckPayLines();

				// Spin completed
				StopSpinButton.gameObject.SetActive(false);
				m_CanShowStopSpinButton = false;
			}));
		}
	}

	/// <summary>
	/// Called when the bonus panel closes. A finished bonus leaves the win waiting for Take or Risk
	/// and marks the next take or risk close for a video ad. Otherwise bonus spinning starts, after
	/// CheckBonusGameIcon's delay if bonus play was already running.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool PrevIsBonusGameActive = _IsBonusGameActive;
		// The stored bonus flag depends only on the finished argument; _IsBonusGameActive only
		// chooses how spinning restarts below.
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_IsAutoSpin = false;

		if (_IsBonusGameFinished == true)
		{
			m_WasBonusGamePlaing = true;
			SetBonusIconType(ESymbolTypeRamses2.ST_INVALID);
			PlayWaitingTakeWon();
		}
		else
		{
			if (PrevIsBonusGameActive == true)
			{
				float delay = CheckBonusGameIcon();
				StartCoroutine(DelayAction(delay, () => {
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
	/// Picking a card locks Take and Risk until OnRiskGameFinished reports the result.
	/// </summary>
	public void OnRiskGameCardSelected()
	{
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	/// <summary>
	/// A loss sets the win to zero and leaves only the close button. A win doubles the pending win,
	/// for example 40 to 80, and a dead heat keeps it. Risk becomes interactable again in every
	/// case.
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
	/// After the risk panel closes, credits and tournament limits are checked again.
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

		StartCoroutine(DelayAction(ExitTimeout, () => {
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();
			SceneManager.LoadScene("Lobby");
		}));
	}

	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);

		StartCoroutine(DelayAction(ExitTimeout, () => {
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();

			// Records "Slot1" with UserManager before leaving for free credits.
			UserManager.Instance.SetPreviorsScene("Slot1");
			SceneManager.LoadScene("FreeCredits");
		}));
	}

	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);

		StartCoroutine(DelayAction(ExitTimeout, () => {
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();
			SceneManager.LoadScene("TournamentsMenu");
		}));
	}

	/// <summary>
	/// Line and bet steps go through the setters, which debounce and range-check; a step past
	/// either end is ignored.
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
	/// Forces 5 bonus spins and shows the bonus panel with the bonus flag as it was before this
	/// call. Entering bonus play from tournament mode hides the tournament UI.
	/// </summary>
	public void OnCheatBonusButtonClick()
	{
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

	/// <summary>
	/// Stops the won-line display, opens the info menu and refreshes its pay table.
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
	/// Auto mode only sets the flag here. The next spin starts when CheckPayLines or HideWonEffect
	/// finishes handling the current result.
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
	/// Leaving auto during a won-line display brings back Take, Risk and Spin, because the auto
	/// path did not show them.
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
				AutoButton.gameObject.SetActive(true);

			StopAutoButton.gameObject.SetActive(false);
			m_ButtonsAudio.PlayOneShot(AutoStop);
		}
	}

	/// <summary>
	/// Closes an open risk game first, then stops the waiting blink, hides Take and Risk, and
	/// credits the win.
	/// </summary>
	public void OnTakeButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			if (m_IsRiskGameActive == true)
				OnCloseRiskButtonClick();

			StopWaitingEfect();

			TakeButton.gameObject.SetActive(false);
			RiskButton.gameObject.SetActive(false);

			TakeWin();
			TryShowVideoAds();
		}
	}

	/// <summary>
	/// Opens the risk game on the current win and stops both the won-line cycle and the waiting
	/// blink.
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
	/// Closes the risk panel and leaves Take and Risk hidden but interactable for the next win; the
	/// win is not credited here.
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
	/// Adds the pending win to credits. Only a positive win plays the sound, updates texts, scores
	/// the tournament and saves; credits and tournament limits are checked either way.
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
	/// Lowers the bet first, then the line count, until credits plus the pending win can pay for a
	/// spin. Returns false and ends the game when even one line at the chosen bet is unaffordable;
	/// tournament mode always passes.
	/// </summary>
	private bool CheckCredits()
	{
		if (m_IsTournamentActive)
			return true;

		bool _Result = false;
		// Example: 30 credits, bets {1, 2, 5}, index 2 and 10 lines. 5 * 10 = 50 is too much, 2 *
		// 10 = 20 fits, so index 1 is kept, and all 10 lines fit at 20.
		int Temp = m_Credits + m_WinSum;

		// Checking BetLine index
		for (int i = m_BetLineIndex; i >= 0; --i)
		{
			// If no bet index fits, the lowest index 0 is taken and the line loop below decides.
			if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= Temp)
			{
				m_BetLineIndex = i;
				break;
			}
		}

		// Checking Lines count
		for (int i = m_ActivePayLinesCount; i >= 1; --i)
		{
			// Lines are reduced from the current count down to 1; with 0 active lines nothing fits
			// and the game ends.
			if (GetBet() * i <= Temp)
			{
				m_ActivePayLinesCount = i;
				_Result = true;
				break;
			}
		}

		UpdateBetLineControls();

		if (_Result == false)
		{
			GameOver();
			return false;
		}

		return true;
	}

	/// <summary>
	/// Disables every control and opens the game-over menu; in tournament mode it ends the
	/// tournament and shows its score instead.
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
			m_MenuInfo.ShowGameOverMenu();
		else
		{
			m_TournamentGame.GameOver();
			m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
		}
	}

	private void SetActivePayLinesCount(int _Count)
	{
		if (IsButtonClickEnabled())
		{
			if (_Count >= 1 && _Count <= m_PayLines.Length)
			{
				m_IsWonEffectEnabled = false;
				m_WonLinesIndex = 0;
				HideAllWonEffects();

				// Disable old lines
				for (int i = 0; i < m_ActivePayLinesCount; ++i)
					m_PayLines[i].HideLine();

				// Enable new lines
				m_ActivePayLinesCount = _Count;
				for (int i = 0; i < m_ActivePayLinesCount; ++i)
					m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);

				UpdateBetLineControls();
				TryUpdateMenuInfo();
				m_ButtonsAudio.PlayOneShot(Lines);
				SavePlayerStates();
			}
		}
	}

	/// <summary>
	/// Accepts indexes 0 to BetLineConfig.Length - 1; a change clears the won-line display and
	/// saves.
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
	/// Refreshes the bet texts. Each step button is enabled only when the step is affordable and no
	/// spin, bonus, auto play, risk game, won-line display or pending win is in progress. Example:
	/// bet 2, 9 lines and 19 credits: the next line needs 2 * 10 = 20, so Inc lines stays off.
	/// </summary>
	private void UpdateBetLineControls()
	{
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = GetBet().ToString();

		// Affordability here counts credits only, not the pending win that CheckCredits adds.
		var IsLineCountsEnabled = m_ActivePayLinesCount < m_PayLines.Length && (GetBet() * (m_ActivePayLinesCount + 1)) <= m_Credits;
		var IsBetLinesEnabled = m_BetLineIndex < (BetLineConfig.Length - 1) && (GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount) <= m_Credits;
		var IsEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

		IncLinesButton.interactable = IsEnabled && IsLineCountsEnabled;
		IncBetLineButton.interactable = IsEnabled && IsBetLinesEnabled;
		DecLinesButton.interactable = IsEnabled && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = IsEnabled && m_BetLineIndex > 0;

		// Hide all not active lines
		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
			m_PayLines[i].HideLine();
	}

	/// <summary>
	/// Tournament mode hides these base controls and every pay line.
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

		// Hide Lines
		if (!_IsVisible)
		{
			for (int i = 0; i < m_PayLines.Length; ++i)
				m_PayLines[i].HideLine();
		}
	}

	/// <summary>
	/// The pay table refreshes only while the info menu is showing.
	/// </summary>
	private void TryUpdateMenuInfo()
	{
		if (m_MenuInfo.isActiveAndEnabled)
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
	}

	/// <summary>
	/// Centers the grid on the origin; ReelsCount / 2 and SymbolsCount / 2 are integer divisions.
	/// Example: with 5 reels and 3 rows, cell (0, 0) maps to (-2 * 1.4, -1 * 1.28) = (-2.8, -1.28).
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
	}

	/// <summary>
	/// Each call for a row takes the next label slot, alternating around the row center: calls give
	/// 0, -1, +1, -2, +2 steps of CellSize.y / LabelOnSymbol. Example: the fourth call has counter
	/// 3, which is odd, so Temp = -4, and -4 / 2 * 0.256 = -0.512.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float OnLabelHeight = CellSize.y / LabelOnSymbol;
		int Temp = m_LeftLabelPositionYOffsets[_SymbolIndex]++;

		if (Temp % 2 != 0)
			Temp = (-Temp) - 1;

		return (Temp / 2) * OnLabelHeight;
	}

	/// <summary>
	/// Same scheme as the left side, with its own counters.
	/// </summary>
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float OnLabelHeight = CellSize.y / LabelOnSymbol;
		int Temp = m_RightLabelPositionYOffsets[_SymbolIndex]++;

		if (Temp % 2 != 0)
			Temp = (Temp * -1) - 1;

		return (Temp / 2) * OnLabelHeight;
	}

	/// <summary>
	/// Scores each active line by walking its cells in check order, then scores scatters anywhere
	/// on the grid, adding each win to m_WonLines and m_WinSum; bonus play triples every payout.
	/// What follows is game over, the won-line display, the next bonus spin or the next auto spin.
	/// </summary>
	private void CheckPayLines()
	{
		int BonusMultipler = !IsBonusGameActive() ? 1 : 3;
		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		m_WonLines.Clear();

		for (int i = 0; i < m_ActivePayLinesCount; ++i)
		{
			List<int> _LineReelIndexes = new List<int>();
			List<CSymbolRamses2> _LineSymbols = new List<CSymbolRamses2>();

			List<int> _WildReelIndexes = new List<int>();
			List<CSymbolRamses2> _WildSymbols = new List<CSymbolRamses2>();

			Vector2[] _LineCells = PayLinesConfig.GetLineCells(i);
			// For right-to-left checking, the walk starts at the line's last cell and steps to
			// _ReelIndex - j.
			int _ReelIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? 0 : _LineCells.Length - 1;

			bool IsAnyWilds = false;
			CSymbolRamses2 _Symbol = m_Symbols[(int)_LineCells[_ReelIndex].x, (int)_LineCells[_ReelIndex].y];
			ESymbolTypeRamses2 Type = _Symbol.GetSymbolType();
			// A leading wild leaves the type open as ST_INVALID, so the first non-wild symbol sets
			// it and becomes _Symbol, the symbol that pays.
			ESymbolTypeRamses2 CurrentSymbolType = Type == ESymbolTypeRamses2.ST_WILD ? ESymbolTypeRamses2.ST_INVALID : Type;

			_LineReelIndexes.Add(_ReelIndex);
			_LineSymbols.Add(_Symbol);

			if (Type == ESymbolTypeRamses2.ST_WILD)
			{
				_WildReelIndexes.Add(_ReelIndex);
				_WildSymbols.Add(_Symbol);
				IsAnyWilds = true;
			}

			for (int j = 1; j < _LineCells.Length; ++j)
			{
				int ReelIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? j : _ReelIndex - j;

				CSymbolRamses2 Symbol = m_Symbols[(int)_LineCells[ReelIndex].x, (int)_LineCells[ReelIndex].y];
				ESymbolTypeRamses2 NextType = Symbol.GetSymbolType();

				if (NextType == ESymbolTypeRamses2.ST_SCATTER ||							// Symbol is Scatter - stop cheching
					CurrentSymbolType == ESymbolTypeRamses2.ST_SCATTER ||						// Current Symbol is Scatter - stop cheching
					(CurrentSymbolType != ESymbolTypeRamses2.ST_INVALID &&
					CurrentSymbolType != NextType && NextType != ESymbolTypeRamses2.ST_WILD))	// Current and next symbls not Wild and not equal types - stop cheching
				{
					// Skip unequal symbols
					break;
				}

				// A wild extends the run but keeps the current paying symbol and type.
				if (NextType != ESymbolTypeRamses2.ST_WILD)
				{
					CurrentSymbolType = NextType;
					_Symbol = Symbol;
				}
				else
				{
					IsAnyWilds = true;
				}

				_LineReelIndexes.Add(ReelIndex);
				_LineSymbols.Add(Symbol);

				// The wild lists grow only while every symbol so far is a wild. Any other symbol
				// clears them for good. So W W W followed by A leaves them empty, and a wild-only
				// payout needs the matched run to be all wilds.
				if (_WildReelIndexes.Count == j && NextType == ESymbolTypeRamses2.ST_WILD)
				{
					_WildReelIndexes.Add(ReelIndex);
					_WildSymbols.Add(Symbol);
				}
				else
				{
					_WildReelIndexes.Clear();
					_WildSymbols.Clear();
				}

				Type = NextType;
			}

			int Count = _LineReelIndexes.Count;
			// The minimum length comes from the paying symbol. Without wilds, MinWildCount stays
			// at the reel count, so a wild count of 0 never qualifies.
			int MinCount = _Symbol.GetMinSize();

			int WildCount = _WildReelIndexes.Count;
			int MinWildCount = GetReelsCount();
			if (WildCount != 0)
				MinWildCount = _WildSymbols[0].GetMinSize();

			// Example: A W A B B gives Count 3 with a wild, so Cost = A.GetCost(3) * bet * 2,
			// tripled in bonus play; the wild lists were cleared at the second symbol, so WildCost
			// stays 0.
			if (Count >= MinCount || WildCount >= MinWildCount )
			{
				int WildMultiplier = !IsAnyWilds ? 1 : 2;
				int Cost = _Symbol.GetCost(Count) * GetBet() * WildMultiplier * BonusMultipler;
				// Only the higher of the regular and the wild-only payout is added, never both; on
				// a tie the wild-only payout is taken.
				int WildCost = 0;
				if (WildCount != 0)
					WildCost = _WildSymbols[0].GetCost(WildCount) * GetBet() * BonusMultipler;

				// No Wild
				if (Cost > WildCost)
				{
					float ShowTime = WonEffectTime;
					EWonType wonType = EWonType.WT_BASE;
					// Win clips are indexed by the paying symbol type's enum value.
					AudioClip clip = IconsWonShort[(int)_Symbol.GetSymbolType()];
					if (Count > ShortWonEffectIconCount && Count < ExtraWonEffectIconCount)
					{
						ShowTime = WonEffectTime;
						wonType = EWonType.WT_BASE;
						clip = IconsWonMiddle[(int)_Symbol.GetSymbolType()];
					}
					else if (Count >= ExtraWonEffectIconCount)
					{
						ShowTime = ExtraWonEffectTime;
						wonType = EWonType.WT_EXTRA;
						clip = IconsWonLong[(int)_Symbol.GetSymbolType()];
					}

					// Set LosingIcons to grayScale
					SetGreyscaleIconMode();

					// Show winning lines symbols
					foreach (CSymbolRamses2 _LineSymbol2 in _LineSymbols)
						_LineSymbol2.ShowWonEffect(wonType);

					m_WonLines.Add(new CWonLineRamses2(Cost, m_PayLines[i], _LineReelIndexes, _LineSymbols, ShowTime, wonType, m_Audio, clip));
					m_WinSum += Cost;
				}
				// Wild
				else
				{
					SetGreyscaleIconMode();
					// Wild-only wins take their clip from one fixed slot of each clip list.
					AudioClip clip = IconsWonShort[11];
					if (WildCount > ShortWonEffectIconCount && WildCount < ExtraWonEffectIconCount)
						clip = IconsWonMiddle[11];
					else if (WildCount >= ExtraWonEffectIconCount)
						clip = IconsWonLong[11];

					foreach (CSymbolRamses2 _LineSymbol in _LineSymbols)
						_LineSymbol.ShowWonEffect(EWonType.WT_BASE);

					// Only the all-wild run becomes the won line, although every matched symbol
					// has already shown its effect.
					m_WonLines.Add(new CWonLineRamses2(WildCost, m_PayLines[i], _WildReelIndexes, _WildSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, clip));
					m_WinSum += WildCost;
				}
			}
		}

		// Scatter check
		List<Vector2> ScatterCells = new List<Vector2>();
		List<int> ScatterReelIndexes = new List<int>();
		List<CSymbolRamses2> ScatterSymbols = new List<CSymbolRamses2>();
		// Counts scatter symbols anywhere on the grid, not reels; ScatterReelIndexes just numbers
		// them 0, 1, 2 and so on.
		int ScatterReelCount = 0;
		for (int ri = 0; ri < ReelsCount; ++ri)
		{
			for (int si = 0; si < SymbolsCount; ++si)
			{
				CSymbolRamses2 _Symbol = m_Symbols[ri, si];
				if (_Symbol.GetSymbolType() == ESymbolTypeRamses2.ST_SCATTER)
				{
					ScatterCells.Add(new Vector2(ri, si));
					ScatterSymbols.Add(_Symbol);
					ScatterReelIndexes.Add(ScatterReelCount++);
				}
			}
		}

		int MinScatterCount = ScatterSymbols.Count > 0 ? ScatterSymbols[0].GetMinSize() : SymbolsCount;
		// Scatters pay once their count reaches the first scatter's minimum size, scaled by the
		// total bet over all active lines. Example: bet 2, 10 lines and a GetCost(3) of 5 pay 5 *
		// 2 * 10 = 100.
		if (ScatterSymbols.Count > 0 && MinScatterCount <= ScatterReelCount)
		{
			// Set LosingIcons to grayScale
			SetGreyscaleIconMode();

			CPayLine ScatterLine = CreateScatterLine(ScatterCells);
			int Cost = ScatterSymbols[0].GetCost(ScatterReelCount) * GetBet() * m_ActivePayLinesCount * BonusMultipler;
			AudioClip clip = ScatterReelCount < 3 ? IconsWonScatter : IconsWonScatterLong;

			// Three or more scatters make a scatter-type won line, which HideWonEffect turns into
			// bonus spins; Take and Risk stay locked in the meantime.
			if (ScatterReelCount >= 3)		// 3 or more = Extra Effect
			{
				m_WonLines.Add(new CWonLineRamses2(Cost, ScatterLine, ScatterReelIndexes, ScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, clip));
				TakeButton.interactable = false;
				RiskButton.interactable = false;
			}
			else							// 2 or less = Simple Effect
			{
				m_WonLines.Add(new CWonLineRamses2(Cost, ScatterLine, ScatterReelIndexes, ScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, clip));

				// Show winning lines symbols
				foreach (CSymbolRamses2 _ScatterSymbol in ScatterSymbols)
					_ScatterSymbol.ShowWonEffect(EWonType.WT_BASE);
			}

			m_WinSum += Cost;
		}

		WinText.text = m_WinSum.ToString();
		SetTournamentsWin(m_WinSum);
		SavePlayerStates();

		// CheckCredits runs with the new win included; if it ends the game, nothing else happens.
		if (m_IsTournamentActive == false && CheckCredits() == false)
			return;

		if (m_IsBonusGameActive)
			m_BonusGame.SetWinText(m_WinSum);

		int WonLinesCount = m_WonLines.Count;
		// With no win, a tournament that cannot continue ends here.
		if (WonLinesCount == 0)
		{
			if (CheckTournamentsGame() == false)
				return;
		}

		if (!m_IsAutoSpin)
		{
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive(false);
		}

		if (WonLinesCount > 0)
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
			// With no win, bonus play moves on to the next bonus spin or to the end of the bonus.
			// Auto play takes the zero win, which checks credits again, and spins again after
			// AutoSpinTimeout.
			if (m_IsBonusGameActive)
			{
				float delay = CheckBonusGameIcon();
				StartCoroutine(DelayAction(delay, () => {
					OnBonusEffectFinished();
				}));
			}
			else
			{
				if (m_IsAutoSpin)
				{
					TakeWin();
					StartCoroutine(DelayAction(AutoSpinTimeout, () => {
						StartSpin();
					}));
				}
			}
		}
	}

	/// <summary>
	/// Greys all grid symbols only in grayscale mode and only for the first win of an evaluation,
	/// while m_WonLines is still empty; the winning symbols then show their effects over it.
	/// </summary>
	private void SetGreyscaleIconMode()
	{
		if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
		{
			for (int x = 0; x < m_Symbols.GetLength(0); ++x)
			{
				for (int y = 0; y < m_Symbols.GetLength(1); ++y)
				{
					CSymbolRamses2 _symbol = m_Symbols[x, y];
					if (_symbol != null)
						_symbol.SetGrayScaleMode();
				}
			}
		}
	}

	/// <summary>
	/// Restarts the won-line cycle from the first line. Bonus background music pauses while the
	/// cycle runs, and HideWonEffect resumes it at the end of a pass.
	/// </summary>
	private void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0;
		m_WonLinesIndex = 0;

		if (m_IsBonusGameActive)
			m_BonusBackAudio.Pause();

		ShowWonEffect();
	}

	/// <summary>
	/// Stops audio and returns every line, grid symbol and recorded win to its base look.
	/// </summary>
	private void HideAllWonEffects()
	{
		if (m_Audio.isPlaying)
			m_Audio.Stop();

		foreach (CPayLine _Line in m_PayLines)
		{
			_Line.HideOutLines();
			_Line.SetLabelBaseColor();
		}

		foreach (CSymbolRamses2 _symbol in m_Symbols)
		{
			if (_symbol != null)
			{
				_symbol.SetBaseColor();
				_symbol.HideWonEffect();
			}
		}

		// m_WonLines is still null when Init resumes a bonus game through StartSpin, because that
		// happens before Init creates the list.
		if (m_WonLines == null)
			return;

		foreach (CWonLineRamses2 _WonLine in m_WonLines)
			_WonLine.HideWonEffect(false);
	}

	/// <summary>
	/// Shows the current won line for its own show time on the first pass, or
	/// WonEffectShowSecondTime on later passes. A scatter line first clears the effects of every
	/// grid symbol.
	/// </summary>
	private void ShowWonEffect()
	{
		SetDarkColor();

		CWonLineRamses2 _WonLine = m_WonLines[m_WonLinesIndex];
		m_EffectTimeout = m_IsWonEffectShowFirstTime == false ? WonEffectShowSecondTime : _WonLine.GetShowTime();

		if(_WonLine.IsScatter())
		{
			for (int xx = 0; xx < m_Symbols.GetLength(0); ++xx)
				for (int yy = 0; yy < m_Symbols.GetLength(1); ++yy)
					m_Symbols[xx, yy].HideWonEffect();
		}

		_WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

	/// <summary>
	/// Called by Update when a line's time runs out. It hides that line and shows the next one, or
	/// at the end of the list decides what follows. The scatter branch checks the last line shown,
	/// which is where CheckPayLines puts a scatter win.
	/// </summary>
	private void HideWonEffect()
	{
		m_WonEffectTime = 0;

		bool _IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);
		++m_WonLinesIndex;

		if (m_WonLinesIndex >= m_WonLines.Count)
		{
			// Effect onetime finished
			m_IsWonEffectEnabled = false;
			bool _IsWonShowFirstTimeTemp = m_IsWonEffectShowFirstTime;
			m_IsWonEffectShowFirstTime = false;

			// Continue Bonus after win effect
			m_WonLinesIndex = 0;
			foreach (CPayLine line in m_PayLines)
			{
				line.HideOutLines();
				line.SetLabelBaseColor();
			}
			if (m_IsBonusGameActive)
				m_BonusBackAudio.Play();

			// On a scatter win, bonus spins are set to BonusSpinCount, or increased by it during
			// bonus play. The bonus panel opens with the previous bonus flag, and only then is the
			// flag set.
			if (_IsScatter)
			{
				SetDarkColor();

				// Win scatters, show bonus game panel
				if (!m_IsBonusGameActive)
					m_BonusSpinCount = BonusSpinCount;
				else
					m_BonusSpinCount += BonusSpinCount;

				m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
				if (m_IsTournamentActive && !m_IsBonusGameActive)
					m_TournamentGame.SetUIVisible(false, true);

				m_IsBonusGameActive = true;

				SavePlayerStates();
			}
			else
			{
				if (m_IsBonusGameActive)
				{
					float delay = CheckBonusGameIcon();
					StartCoroutine(DelayAction(delay, () => {
						OnBonusEffectFinished();
					}));
				}
				else
				{
					if (m_IsAutoSpin)
					{
						TakeWin();
						if(CheckTournamentsGame())
						{
							StartCoroutine(DelayAction(AutoSpinTimeout, () => {
								StartSpin();
							}));
						}
					}
					else
					{
						// Manual play repeats the display until Take or Risk is pressed; the
						// waiting blink starts only after the first full pass.
						ShowAllWonEffects();

						if(_IsWonShowFirstTimeTemp)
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
	/// Dark mode darkens every grid symbol; pay-line labels are darkened in both modes.
	/// </summary>
	private void SetDarkColor()
	{
		if (m_CheatEffectType == EEffectType.ET_DarkColor)
		{
			for (int x = 0; x < m_Symbols.GetLength(0); ++x)
				for (int y = 0; y < m_Symbols.GetLength(1); ++y)
					m_Symbols[x, y].SetDarkColor();
		}

		foreach (CPayLine _Line in m_PayLines)
			_Line.SetLabelDarkColor();
	}

	/// <summary>
	/// Shows the bonus panel as finished, clears the bonus spins, shows Take and Risk for the bonus
	/// win, and hides both auto buttons.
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
	/// Coroutine helper that waits the given seconds on this component, then runs the callback.
	/// </summary>
	private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}

	/// <summary>
	/// Saves state and returns a delay of 0; callers still wait on it through DelayAction.
	/// </summary>
	private float CheckBonusGameIcon()
	{
		SavePlayerStates();
		return 0;
	}

	/// <summary>
	/// Ends bonus play when no bonus spins remain; otherwise it spins again.
	/// </summary>
	private void OnBonusEffectFinished()
	{
		if (m_BonusSpinCount <= 0)
			FinishBonusGame();
		else
			StartSpin();
	}

	private void PlayWaitingTakeWon()
	{
		TakeButton.interactable = true;
		RiskButton.interactable = true;

		m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}

	/// <summary>
	/// Blinks Take and Risk four times per PlayWaitingEffectTime, at 0, 0.5, 1.0 and 1.5 seconds:
	/// even steps light Take and dim Risk, odd steps the reverse. It then plays the waiting clip
	/// and calls itself again after 2 seconds.
	/// </summary>
	private void PlayWaitingEffect()
	{
		if (m_IsWaitingEnabled)
		{
			float delay = 0.0f;

			int count = 4;
			for (int i = 0; i < count; i++)
			{
				// Declared inside the loop, so each delayed swap captures its own value.
				bool IsTakeEnabled = i % 2 == 0;
				delay = (PlayWaitingEffectTime / count) * i;
				StartCoroutine(DelayAction(delay, () => {
					SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
				}));
			}

			m_Audio.PlayOneShot(WaitingTakeWon);

			// Only this rescheduling coroutine is stored for StopCoroutine; the four pending swaps
			// are silenced by m_IsWaitingEnabled instead.
			m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => {
				PlayWaitingEffect();
			}));
		}
	}

	/// <summary>
	/// The sprites are reset while the flag is still true, because SetTakeRiskButtonSprite ignores
	/// calls once it is false.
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
	/// Normal mode keeps the bonus state in ObscuredPrefs and the credits, bet, lines and win in
	/// UserManager; tournament mode passes the win and bonus state to the tournament game.
	/// </summary>
	public override void SavePlayerStates()
	{
        if (!m_IsTournamentActive)
        {
            // Save Bonus Game States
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
            // SAVE TournamentGame
            m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
		}
	}

	/// <summary>
	/// The saved tournament flag picks the source. Normal mode reads saved keys with defaults, but
	/// always takes the line count from UserManager.MaxLines. Tournament mode starts from
	/// DefaultCredits, bet index 0 and the tournament's fixed bet, and restores its win and bonus
	/// state.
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
        else // Tournaments mode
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
	/// Shows at most one video ad per finished bonus game, on the next take or risk close; the flag
	/// is cleared even when there is no ads system.
	/// </summary>
	private void TryShowVideoAds()
	{
		if (m_WasBonusGamePlaing == true)
		{
			m_WasBonusGamePlaing = false;

			if (m_AdsSystem != null)
                m_AdsSystem.ShowVideo();
		}
	}

	/// <summary>
	/// Uses up the click: returns false within ButtonDisabledTime of the last accepted click;
	/// otherwise resets the timer and returns true.
	/// </summary>
	private bool IsButtonClickEnabled()
	{
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
			return false;
		else
			m_ButtonDisabledTimeout = 0.0f;

		return true;
	}

	/// <summary>
	/// Passes the displayed win to the tournament game, in tournament mode only.
	/// </summary>
	private void SetTournamentsWin(int _Win)
	{
		if (m_IsTournamentActive)
			m_TournamentGame.SetWin(_Win);
	}

	/// <summary>
	/// Adds a taken win to the tournament score, in tournament mode only.
	/// </summary>
	private void AddTournamentsScore(int _Score)
	{
		if (m_IsTournamentActive)
			m_TournamentGame.AddScore(_Score);
	}

	/// <summary>
	/// Ends a tournament that cannot continue, but not during bonus play; returns false when it
	/// ended the game.
	/// </summary>
	private bool CheckTournamentsGame()
	{
		if (m_IsTournamentActive == true && m_IsBonusGameActive == false && m_TournamentGame.CanContinueGame() == false)
		{
			m_IsAutoSpin = false;
			GameOver();
			return false;
		}

		return true;
	}

	/// <summary>
	/// Acts only when no spin is running, the won lines are not being displayed and bonus play is
	/// off.
	/// </summary>
	public override void OnTournamentTimeFinushed()
	{
		// Check is spining and win is fineshed
		if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && m_IsBonusGameActive == false)
			CheckTournamentsGame();
	}
}
