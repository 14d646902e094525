/*
 * Runs one slot-machine scene: reels spin, landed symbols fill a grid, and pay lines, wild runs
 * and scatters are scored before a timed win display, a double-or-nothing risk game, bonus free
 * spins, auto spin or a tournament mode take over. Control flows from StartSpin through the reels'
 * OnSymbolFinished and OnSymbolStopped callbacks into CheckPayLines, then through Update and
 * HideWonEffect, which choose the next step. Credits, bet index, line count, win sum and bonus
 * state are shared by all steps and saved after each change. Start must load that state before
 * Init builds reels and UI from it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using UnityEngine.UI;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The required AudioSource becomes m_Audio, which plays reel, win and risk clips; button clicks
/// and the bonus background use separate sources fetched in Start.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineSilverFox : CSlotMachineBase
{
	// Static data
	public static Vector2 CellSize = new Vector2(1.4f,1.28f);
	/// <summary>
	/// Number of label slots per cell height: the label offset methods step by CellSize.y /
	/// LabelOnSymbol, 1.28 / 5 = 0.256 units with the defaults.
	/// </summary>
	public static int LabelOnSymbol = 5;
	// Insepctor settings
	public int DefaultCredits = 1000;
	public float SpinSpeed = 0.5f;
	public float SpinTime = 2.0f;
	public float ScatterSpinSpeed = 0.7f;
	public float ScatterSpinTime = 1.5f;
	/// <summary>
	/// Range for the random extra offset each reel moves per spin; Start replaces both bounds, and
	/// ChanceGetScatterInBonusGame, with values from UserManager, so these inspector values are
	/// only defaults.
	/// </summary>
	public int RandMin = -5;
	public int RandMax = 5;
	/// <summary>
	/// Percent chance, out of 100, that a bonus-spin reel keeps its random offset instead of one
	/// chosen to avoid a scatter.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;
	public float ReelDelayTime = 0.4f;
	public float ShowStopSpinButtonTimeOut = 1.6f;
	/// <summary>
	/// Free spins granted by a scatter win; a retrigger during a bonus adds this many to the
	/// remaining count.
	/// </summary>
	public int BonusSpinCount = 10;
	public float BonusSetingIconTimeout = 0.25f;
	public float BonusPlayEffectTimeout = 0.3f;
	public float AutoSpinTimeout = 0.5f;
	public float ExitTimeout = 1.0f;

	/// <summary>
	/// Direction in which pay lines are read and reels are started; CPT_LeftToRight starts at reel
	/// 0, any other value starts at the last reel.
	/// </summary>
	public ECheckPayLinesType CheckType = ECheckPayLinesType.CPT_LeftToRight;
	public int DefaultBetIndex = 0;
	// Game components
	public CReelSilverFox[] BaseReel;
	public CReelSilverFox[] BonusReel;
	public CPayLine PayLineBase;
	public CPayLineConfig PayLinesConfig;
	public CMenuInfo m_MenuInfo;
	// UI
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
	/// Per-line bet values indexed by m_BetLineIndex; outside tournaments the total stake is the
	/// selected value times m_ActivePayLinesCount.
	/// </summary>
	public int[] BetLineConfig;
	public CBonusGameSilverFox m_BonusGame;
	public CRiskGameSilverFox m_RiskGame;
	// Audios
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
	// Bonus
	public GameObject BonusBackgroundGroup;
	// Adds
	public CAdsSystem m_AdsSystem;
	// Debug
	public GameObject DebugPanel;

	/// <summary>
	/// The reel set in play, pointing at either m_Reels_Base or m_Reels_Bonus; SetCurrentReel
	/// switches it and hides the other set's symbols.
	/// </summary>
	private CReelSilverFox[] m_Reels;
	private CReelSilverFox[] m_Reels_Base;
	private CReelSilverFox[] m_Reels_Bonus;
	private CPayLine[] m_PayLines;

	/// <summary>
	/// Landed symbol per [reel, row], filled by OnSymbolFinished and read by scoring and the effect
	/// loops; entries stay null until a reel reports a symbol, which is why some loops check for
	/// null.
	/// </summary>
	private CSymbolSilverFox[,] m_Symbols;

	/// <summary>
	/// Symbols still moving in the current spin: StartSpin sums what each reel's StartSpin returns
	/// and OnSymbolStopped counts down; zero or less means the reels are idle.
	/// </summary>
	private int m_SpinedSymbolsCount;
	/// <summary>
	/// Per reel, how many rows have landed this spin; a reel counts as finished when this reaches
	/// SymbolsCount.
	/// </summary>
	private int[] m_SpinedReels;

	/// <summary>
	/// Per row, how many labels have already asked for a vertical offset on that side; each request
	/// advances the counter so labels on the same row fan out.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets;
	private int[] m_RightLabelPositionYOffsets;

	/// <summary>
	/// Wins found by the last CheckPayLines, shown one at a time; m_WonLinesIndex is the entry on
	/// display.
	/// </summary>
	private List<CWonLineSilverFox> m_WonLines;
	private int m_WonLinesIndex;

	/// <summary>
	/// Run lengths that choose the win clip and effect: above 2 uses the middle clip, 5 or more
	/// uses the long clip and the extra effect.
	/// </summary>
	private int ShortWonEffectIconCount = 2;
	private int ExtraWonEffectIconCount = 5;

	/// <summary>
	/// Debounce window: IsButtonClickEnabled accepts a click only once 0.3 s have passed since the
	/// last accepted one.
	/// </summary>
	private float ButtonDisabledTime = 0.3f;
	private float m_ButtonDisabledTimeout = 0.0f;

	/// <summary>
	/// True during the first pass over m_WonLines, when each line shows for its own time; later
	/// passes use WonEffectShowSecondTime.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;
	private float WonEffectShowSecondTime = 1.0f;
	private float WonEffectTime = 2.0f;
	private float ExtraWonEffectTime = 4.0f;
	private float ScatterEffectTime = 6.0f;

	private bool m_IsWonEffectEnabled;
	private float m_WonEffectTime;
	private float m_EffectTimeout;

	private bool m_CanShowStopSpinButton;
	private float m_ShowStopSpinButtonTime;

	private bool m_IsAutoSpin;
	private bool m_WasBonusGamePlaing;
	private bool m_IsRiskGameActive;

	/// <summary>
	/// Money and bonus state use ObscuredInt and ObscuredBool from the anti-cheat library, which
	/// convert implicitly to int and bool in the arithmetic below.
	/// </summary>
	private ObscuredInt m_Credits = 0;
	private ObscuredInt m_BetLineIndex = 0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	private ObscuredInt m_WinSum = 0;
	private ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// -1 when no bonus icon is stored; SetBonusIconType writes the enum as an int.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;
	private ObscuredInt m_BonusSpinCount = 0;
	/// <summary>
	/// Scatters landed so far in the current spin, counted as symbols land; reset by StartSpin.
	/// </summary>
	private int m_ScatterCount;

	private float PlayWaitingEffectTime = 2.0f;

	/// <summary>
	/// Allows the one-time scatter extension of the remaining reels; StartSpin sets it, and
	/// StopSpin or the first extension clears it.
	/// </summary>
	private bool m_CanContinueSpin;
	/// <summary>
	/// Keeps the Take/Risk blinking loop running; PlayWaitingEffect reschedules itself only while
	/// this is true.
	/// </summary>
	private bool m_IsWaitingEnabled;
	private Coroutine m_WaitingEffect;

	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

	private AudioSource m_Audio;
	private AudioSource m_BonusBackAudio;
	[HideInInspector]
	public AudioSource m_ButtonsAudio;

	// Tournament data
	public ObscuredBool m_IsTournamentActive = false;
	public CTournamentGame m_TournamentGame;
	/// <summary>
	/// Fixed per-line bet used instead of BetLineConfig while a tournament is active;
	/// LoadPlayerStates takes it from the current tournament data.
	/// </summary>
	int m_TournamentBet = 10;

	/// <summary>
	/// ObscuredPrefs.CryptoKey is set before LoadPlayerStates reads any saved value, and the three
	/// UserManager settings replace the inspector values before InitReels uses RandMin and RandMax.
	/// The frame rate is held low here and raised at the end of Init.
	/// </summary>
	void Start()
	{
		if(m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}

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
	/// Pay lines, reels and the symbol grid are built first because the sub-games,
	/// SetBaseGameControlsVisible and a resumed bonus spin all use them. A saved bonus with spins
	/// left reloads the bonus game and spins at once; a saved bonus with none left is cleared and
	/// the base reels shown.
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

		SetBaseGameControlsVisible(!m_IsTournamentActive);
		
		if(m_IsBonusGameActive)
		{
			if(m_BonusSpinCount > 0)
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

		if(m_IsTournamentActive)
		{
			m_TournamentGame.StartGame();
		}

		// A win saved without being taken is credited on load outside bonus play: credits 500 with
		// a saved win of 40 become 540 and the win resets to 0.
		if(!m_IsBonusGameActive && m_WinSum>0)
		{
			m_Credits += m_WinSum;
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;
		}

		WinText.text        = m_WinSum.ToString();
		CreditsText.text    = m_Credits.ToString();
		BetText.text        = (GetBet()*m_ActivePayLinesCount).ToString();
		BetLineText.text    = GetBet().ToString();
		UpdateBetLineControls();
		if(!m_IsBonusGameActive)
		{
			CheckCredits();
		}

		// m_WonLines is created only after a resumed bonus spin may already have called
		// HideAllWonEffects, which is why that method tolerates a null list.
		m_WonLines           = new List<CWonLineSilverFox>();
		m_IsAutoSpin         = false;
		m_ScatterCount       = 0;

		// Restores normal rendering after loading: vertical sync on and a 40 fps target.
		QualitySettings.vSyncCount = 1;
		
		Application.targetFrameRate = 40;
	}

	/// <summary>
	/// Advances three timers each frame: the button debounce, the delay before the stop-spin button
	/// appears (1.6 s by default, manual spins only), and the display time of the current win,
	/// whose expiry moves the win cycle on through HideWonEffect.
	/// </summary>
	void Update()
	{
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			m_ButtonDisabledTimeout += Time.deltaTime;
		}

		if(m_CanShowStopSpinButton)
		{
			m_ShowStopSpinButtonTime += Time.deltaTime;

			if(m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
			{
				StopSpinButton.gameObject.SetActive(true);
				m_ShowStopSpinButtonTime = 0;
				m_CanShowStopSpinButton = false;
			}
		}

		if(m_IsWonEffectEnabled)
		{
			m_WonEffectTime += Time.deltaTime;

			if(m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect();
			}
		}
	}

	/// <summary>
	/// Charges the stake (bet times active lines) only in the base game; bonus spins use up a free
	/// spin and tournament spins are counted by the tournament game. Each reel gets a start delay
	/// of its start order times ReelDelayTime, so with 0.4 the reels start at 0, 0.4, 0.8 s and so
	/// on; the state is saved once all reels are started.
	/// </summary>
	public void StartSpin()
	{
		m_ScatterCount = 0;
		m_CanContinueSpin = true;
		
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		
		if(m_IsBonusGameActive)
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
			m_Credits -= GetBet()*m_ActivePayLinesCount;
			CreditsText.text = m_Credits.ToString();
			
			m_WasBonusGamePlaing = false;
		}
					
		SpinButton.interactable = false;
		
		// Manual base spins get a delayed stop button and can switch to auto mode while spinning.
		if(!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0;
			AutoButton.gameObject.SetActive(true);
		}
		
		m_SpinedSymbolsCount = 0;

		int ReelsCount = m_Reels.Length;
		for(int i = 0; i < ReelsCount; i++)
		{
			// In right-to-left mode the loop counter i still sets the delay, so the last reel
			// starts first.
			int ReelIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? i : ReelsCount - 1 - i;
			
			// With RandMin -5 and RandMax 5 the offset runs from -5 to 4, since Random.Range
			// excludes the upper int bound.
			int SpinOffset = Random.Range(RandMin, RandMax);
			// With ChanceGetScatterInBonusGame at 2, rolls 2 to 99 (98 in 100) make the reel pick
			// an offset that lands no scatter, so bonus retriggers are rare.
			if(m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
			{
				SpinOffset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(SpinOffset);
			}
			
			// Each reel's StartSpin result is added to the count that OnSymbolStopped decrements,
			// so it must match the number of stop callbacks that reel will make.
			m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, i * ReelDelayTime, SpinOffset);
			
			m_SpinedReels[i] = 0;
		}

		UpdateBetLineControls();

		SavePlayerStates();

		if(!m_IsBonusGameActive)
		{
			m_Audio.PlayOneShot(ReelSpin);
		}
	}

	/// <summary>
	/// Clears m_CanContinueSpin before stopping the reels, so a manual stop cannot be followed by
	/// the scatter extension.
	/// </summary>
	public void StopSpin()
	{
		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;

		foreach (CReelSilverFox Reel in m_Reels)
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
	/// Tournaments ignore BetIndex and always use m_TournamentBet.
	/// </summary>
	public int GetBetByIndex(int BetIndex)
	{
		return (m_IsTournamentActive) ? m_TournamentBet : BetLineConfig[BetIndex];
	}

	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}

	public void SetBonusIconType(ESymbolTypeSilverFox _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}

	public ESymbolTypeSilverFox GetBonusIconType()
	{
		return (ESymbolTypeSilverFox)((int)m_BonusIconType);
	}

	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}

	/// <summary>
	/// BaseReel and BonusReel must each hold at least ReelsCount reels; each reel is initialised
	/// with its index, parented to this object and moved by a random offset within
	/// RandMin..RandMax, then SetCurrentReel picks the set matching the loaded bonus state.
	/// </summary>
	void InitReels()
	{
		m_Reels_Base = new CReelSilverFox[ReelsCount];
		m_Reels_Bonus = new CReelSilverFox[ReelsCount];
		m_SpinedReels = new int[ReelsCount];

		for(int ReelIndex = 0; ReelIndex < ReelsCount; ReelIndex++)
		{
			CReelSilverFox newReel = BaseReel[ReelIndex];
			
			newReel.Init(this, ReelIndex);
			newReel.GetComponent<Transform>().SetParent(transform);
			newReel.MoveOn(Random.Range(RandMin, RandMax));

			m_Reels_Base[ReelIndex] = newReel;
		}

		for(int ReelIndex = 0; ReelIndex < ReelsCount; ReelIndex++)
		{
			CReelSilverFox newReel = BonusReel[ReelIndex];
			
			newReel.Init(this, ReelIndex);
			newReel.GetComponent<Transform>().SetParent(transform);
			newReel.MoveOn(Random.Range(RandMin, RandMax));

			m_Reels_Bonus[ReelIndex] = newReel;
		}

		SetCurrentReel(m_IsBonusGameActive);
	}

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

	/// <summary>
	/// Shows or hides a reel set by toggling every symbol object of every reel in it.
	/// </summary>
	void SetVisibleStatusReel(CReelSilverFox[] ReelList, bool IsVisible)
	{
		foreach (CReelSilverFox reel in ReelList)
		{
			foreach (CSymbolSilverFox sym in reel.m_Symbols)
			{
				sym.gameObject.SetActive(IsVisible);
			}
		}
	}

	/// <summary>
	/// Resets the per-row label counters, then instantiates one CPayLine per configured line from
	/// PayLineBase; line i takes its colour and cells from PayLinesConfig and becomes
	/// m_PayLines[i].
	/// </summary>
	void InitPayLines()
	{
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		
		for(int i = 0; i < SymbolsCount; i++)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		int LinesCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[LinesCount];

		for(int i = 0; i < LinesCount; i++)
		{
			CPayLine line = Instantiate<CPayLine>(PayLineBase);

			line.Init(this, i, LinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);

			line.GetComponent<Transform>().SetParent(transform);

			m_PayLines[i] = line;
		}
	}

	/// <summary>
	/// Builds a one-off line through every scatter cell in the scatter colour; it is not stored in
	/// m_PayLines, only in the won line that shows it.
	/// </summary>
	CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		CPayLine line = Instantiate<CPayLine>(PayLineBase);
		
		line.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
				
		line.GetComponent<Transform>().SetParent(transform);
		
		return line;
	}

	void InitSymbols()
	{
		m_Symbols = new CSymbolSilverFox[ReelsCount, SymbolsCount];
	}

	/// <summary>
	/// Called by a reel as each symbol lands; indices outside 0..SymbolsCount-1 are ignored. It
	/// records the symbol in the grid, counts scatters and, once a whole reel has landed, picks its
	/// stop sound and may extend the remaining reels.
	/// </summary>
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolSilverFox _Symbol)
	{
		if(_SymbolIndex >= 0 && _SymbolIndex < SymbolsCount)
		{
			m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
			++m_SpinedReels[_ReelIndex];

			if(_Symbol.GetSymbolType() == ESymbolTypeSilverFox.ST_SCATTER)
			{
				++m_ScatterCount;
			}
			
			int ReelsCount = m_Reels.Length;

			if(m_SpinedReels[_ReelIndex] == SymbolsCount)
			{
				bool HasScatter = false;
				for (int i = 0; i < SymbolsCount; ++i)
				{
					if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeSilverFox.ST_SCATTER)
					{
						HasScatter = true;
						break;
					}
				}

				// ReelsLeft counts reels still to land after this one: left to right with 5 reels,
				// reel 1 leaves 5 - 1 - 1 = 3.
				int ReelsLeft = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? ReelsCount - _ReelIndex - 1 : _ReelIndex;
				// The scatter clip plays only if this reel holds a scatter and three scatters are
				// still reachable; with 2 scatters so far and 3 reels left it plays Scatters[1].
				// Scatters needs an entry for every scatter count that can occur.
				AudioClip LoadClip = (HasScatter && m_ScatterCount + ReelsLeft >= 3) ? Scatters[m_ScatterCount - 1] : ReelStop;

				m_Audio.PlayOneShot(LoadClip);

				// From the second scatter on, the remaining reels keep spinning at
				// ScatterSpinSpeed for staggered times; with ScatterSpinTime 1.5 the next reels
				// get 1.5, 2.25 and 3.0 s. This happens at most once per spin because
				// m_CanContinueSpin is cleared.
				if(m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
				{
					// ReelSpinBonus starts only after the scatter clip has finished playing.
					StartCoroutine(DelayAction(LoadClip.length, delegate {
						m_Audio.Stop();
						m_Audio.PlayOneShot(ReelSpinBonus);
					}));

					float Delay = ScatterSpinTime;
					for(int i = 1; i <= ReelsLeft; ++i)
					{
						m_Reels[(CheckType == ECheckPayLinesType.CPT_LeftToRight) ? _ReelIndex + i : _ReelIndex - i].ContinueSpin(Delay, ScatterSpinSpeed);
						Delay += ScatterSpinTime * 0.5f;
					}
					m_CanContinueSpin = false;
				}
			}

		}
	}

	/// <summary>
	/// When the last moving symbol stops, scoring waits for the ReelStop clip's length, then
	/// CheckPayLines runs and the stop button is withdrawn.
	/// </summary>
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolSilverFox _Symbol)
	{
		m_SpinedSymbolsCount--;

		if(m_SpinedSymbolsCount <= 0)
		{
			m_Audio.Stop();

			StartCoroutine( DelayAction(ReelStop.length,
												 delegate {

															CheckPayLines();

															StopSpinButton.gameObject.SetActive(false);
															m_CanShowStopSpinButton = false;	
														} ));
		}
	}

	/// <summary>
	/// Runs when the bonus panel closes, with auto spin switched off in every case. A finished
	/// bonus marks the round for a video ad, clears the bonus icon and starts the Take/Risk prompt;
	/// a panel closed while a bonus was already running resumes spinning after CheckBonusGameIcon's
	/// delay; otherwise the first free spin starts at once.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool WasBonusGameActive = _IsBonusGameActive;
		
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();
		
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		m_IsAutoSpin = false;
		
		if(_IsBonusGameFinished)
		{
			m_WasBonusGamePlaing = true;
			
			SetBonusIconType(ESymbolTypeSilverFox.ST_INVALID);
			PlayWaitingTakeWon();
		}
		else if(WasBonusGameActive)
		{
			float TimeOut = CheckBonusGameIcon();

			StartCoroutine(DelayAction(TimeOut, delegate { StartSpin(); }));
		}
		else
		{
			StartSpin();
		}
	}

	/// <summary>
	/// Locks Take and Risk while a risk card is being resolved.
	/// </summary>
	public void OnRiskGameCardSelected()
	{
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	/// <summary>
	/// RR_Lost zeroes the win and leaves only the close button; any other result re-enables Take
	/// and restarts the prompt, and a result other than RR_DeadHeat doubles the win, 40 becoming
	/// 80. Each changed win is saved and reported to the tournament.
	/// </summary>
	public void OnRiskGameFinished(ERiskResult _Result)
	{
		RiskButton.interactable = true;

		if(_Result == ERiskResult.RR_Lost)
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
			if(_Result != ERiskResult.RR_DeadHeat)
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
	/// After the risk panel hides, credits and tournament limits are checked again, which can end
	/// the game.
	/// </summary>
	public void OnRiskGameHided()
	{
		CheckCredits();
		CheckTournamentsGame();
	}

	/// <summary>
	/// The scene change waits ExitTimeout seconds after BackClose starts, and banners are shut down
	/// before loading.
	/// </summary>
	public override void ExitToLobby()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);

		StartCoroutine(DelayAction(ExitTimeout, delegate() {
			if(m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
			SceneManager.LoadScene("Lobby");
			}));
	}

	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);

		StartCoroutine(DelayAction(ExitTimeout, delegate() {
			if(m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
			// Records this scene as the one to return to from the free credits scene.
			UserManager.Instance.SetPreviorsScene("Slot1");
			SceneManager.LoadScene("FreeCredits"); }));
	}

	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);
		
		StartCoroutine(DelayAction(ExitTimeout, delegate() {
			if(m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
			SceneManager.LoadScene("TournamentsMenu"); }));
	}

	/// <summary>
	/// Line and bet buttons go through SetActivePayLinesCount and SetBetLineIndex, which apply the
	/// click debounce and the range checks.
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
	/// Debug action: grants 5 bonus spins and opens the bonus panel, passing whether a bonus is
	/// already running; in a tournament outside bonus play the tournament UI is hidden first.
	/// </summary>
	public void OnCheatBonusButtonClick()
	{
		m_BonusSpinCount = 5;
		m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
		if(m_IsTournamentActive && !m_IsBonusGameActive)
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
	/// Stops the win display before opening the info menu, then refreshes the pay table for the
	/// current bet and lines.
	/// </summary>
	public void OnInfoButtonClick()
	{
		if(IsButtonClickEnabled())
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
	/// Auto mode takes over from the current spin: the stop button is withdrawn and manual spin
	/// locked; the next spin is started by CheckPayLines or HideWonEffect once the current result
	/// is done.
	/// </summary>
	public void OnAutoButtonClick()
	{
		if(IsButtonClickEnabled())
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
	/// If wins are on display, leaving auto mode shows Take and Risk and re-enables Spin so the win
	/// can be collected; otherwise only the Auto button returns.
	/// </summary>
	public void OnStopAutoButtonClick()
	{
		if(IsButtonClickEnabled())
		{
			m_IsAutoSpin = false;
			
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

	/// <summary>
	/// An open risk game is closed first; then the prompt stops, the win is credited, and a video
	/// ad may follow a finished bonus.
	/// </summary>
	public void OnTakeButtonClick()
	{
		if(IsButtonClickEnabled())
		{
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

	/// <summary>
	/// The prompt and the win display are stopped before the risk panel opens, and Risk is locked
	/// until a result arrives.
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
	/// Leaves Take and Risk hidden but interactable, so they work when next shown.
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
	/// Adds the win to credits; sound, text, tournament score and a save happen only for a positive
	/// win, while the credit and tournament checks run every time and may end the game.
	/// </summary>
	void TakeWin()
	{
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_Credits += m_WinSum;
		if(m_WinSum > 0)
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
	/// Lowers the bet first and then the line count until the stake fits credits plus the pending
	/// win. With bets {1, 2, 5} at index 2, 10 lines and 30 available: 50 is too much, index 1
	/// gives 20, and 10 lines stay. The bet loop never goes below index 0; if even one line at that
	/// bet costs more than is available, GameOver runs and false is returned. Tournaments skip the
	/// check.
	/// </summary>
	bool CheckCredits()
	{
		if(m_IsTournamentActive) return true;
		
		bool IsEnabledBet = false;
		int TotalCerdits = m_Credits + m_WinSum;
		for(int i = m_BetLineIndex; i >= 0; i--)
		{
			if(GetBetByIndex(i)*m_ActivePayLinesCount <= TotalCerdits || i == 0)
			{
				m_BetLineIndex = i;
				break;
			}
		}

		for(int i = m_ActivePayLinesCount; i >= 1; i--)
		{
			if(GetBet()*i <= TotalCerdits)
			{
				m_ActivePayLinesCount = i;
				IsEnabledBet = true;
				break;
			}
		}

		UpdateBetLineControls();

		if(!IsEnabledBet)
		{
			GameOver();

			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Disables every play control and shows the tournament-over menu with the final score, or the
	/// game-over menu outside tournaments.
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
		
		if(m_IsTournamentActive)
		{
			m_TournamentGame.GameOver();
			m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
		}
		else
		{
			m_MenuInfo.ShowGameOverMenu();
		}
	}

	/// <summary>
	/// Accepts 1 up to the number of pay lines; it hides the old lines, shows the new ones (passing
	/// whether the info menu is open), clears any win display and saves.
	/// </summary>
	void SetActivePayLinesCount(int _Count)
	{
		if(IsButtonClickEnabled())
		{
			if(_Count >= 1 && _Count <= m_PayLines.Length)
			{
				m_IsWonEffectEnabled = false;
				m_WonLinesIndex = 0;
				HideAllWonEffects();
				for(int i = 0; i < m_ActivePayLinesCount; i++)
				{
					m_PayLines[i].HideLine();
				}
				m_ActivePayLinesCount = _Count;
				for(int i = 0; i < m_ActivePayLinesCount; i++)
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
	/// Accepts any index inside BetLineConfig; out-of-range requests and clicks inside the debounce
	/// window are ignored.
	/// </summary>
	void SetBetLineIndex(int _Index)
	{
		if(IsButtonClickEnabled())
		{
			if(_Index >= 0 && _Index < BetLineConfig.Length)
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
	/// Increase buttons also require that the larger stake fits current credits; the pending win is
	/// not counted here. All four buttons stay locked during auto spin, bonus play, win display,
	/// the risk game, a running spin or while a win is uncollected. Lines beyond the active count
	/// are hidden.
	/// </summary>
	void UpdateBetLineControls()
	{
		BetText.text = (GetBet()*m_ActivePayLinesCount).ToString();
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = GetBet().ToString();
		bool CanIncLine = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet()*(m_ActivePayLinesCount+1)>m_Credits);
		bool CanIncBet = m_BetLineIndex < BetLineConfig.Length - 1 && !(GetBetByIndex(m_BetLineIndex+1)*m_ActivePayLinesCount>m_Credits);
		bool IsControlsEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
		
		IncLinesButton.interactable = IsControlsEnabled && CanIncLine;
		IncBetLineButton.interactable = IsControlsEnabled && CanIncBet;
		DecLinesButton.interactable = IsControlsEnabled && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = IsControlsEnabled && m_BetLineIndex > 0;

		for(int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
		{
			m_PayLines[i].HideLine();
		}
	}

	/// <summary>
	/// Init hides these controls during tournaments; hiding also removes every pay line from view.
	/// </summary>
	void SetBaseGameControlsVisible(bool _IsVisible)
	{
		// Game panel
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
			for(int i = 0; i < m_PayLines.Length; i++)
			{
				m_PayLines[i].HideLine();
			}
		}
	}

	/// <summary>
	/// Refreshes the pay table only while the info menu is active, so it reflects the current
	/// stake.
	/// </summary>
	void TryUpdateMenuInfo()
	{
		if(m_MenuInfo.isActiveAndEnabled == true)
		{
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
		}
	}

	/// <summary>
	/// Maps a (reel, row) cell to a local position centred on the grid, one CellSize step per cell;
	/// reel ReelsCount/2, row SymbolsCount/2 maps to (0, 0).
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		return new Vector2((_Coord.x - ReelsCount/2)*CellSize.x, (_Coord.y - SymbolsCount/2)*CellSize.y);
	}

	/// <summary>
	/// Each request for a row returns the next slot in the sequence 0, -1, +1, -2, +2 times
	/// CellSize.y / LabelOnSymbol: request 0 gives 0, request 1 turns index 1 into -2 and halves it
	/// to -1, request 2 gives 2/2 = +1, request 3 gives -4/2 = -2. Labels on one row thus spread
	/// around its centre, 0.256 units apart with the default sizes.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		float CellOffset = CellSize.y/LabelOnSymbol;
		int Index = m_LeftLabelPositionYOffsets[_SymbolIndex];
		m_LeftLabelPositionYOffsets[_SymbolIndex] += 1;
		if(Index%2 != 0)
		{
			Index = -Index - 1;
		}

		return (Index/2)*CellOffset;
	}

	/// <summary>
	/// Same fan-out sequence as the left side, with its own per-row counters.
	/// </summary>
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		float CellOffset = CellSize.y/LabelOnSymbol;
		int Index = m_RightLabelPositionYOffsets[_SymbolIndex];
		m_RightLabelPositionYOffsets[_SymbolIndex] += 1;
		if(Index%2 != 0)
		{
			Index = Index*-1 - 1;
		}
		
		return (Index/2)*CellOffset;
	}

	/// <summary>
	/// Scores the grid after all reels stop. Each active line is read from its start end while
	/// symbols match, wilds fill in, and scatters end the run; its pay is compared with the
	/// pure-wild run at the line start and the larger is recorded. Scatters anywhere on the grid
	/// are then paid on the total stake. After saving, the method ends the game, shows the wins, or
	/// starts the next bonus or auto spin.
	/// </summary>
	void CheckPayLines()
	{
		// Bonus spins pay three times the normal amount on lines and scatters.
		int BonusBetFactor = IsBonusGameActive() ? 3 : 1;

		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		m_WonLines.Clear();

		for(int i = 0; i < m_ActivePayLinesCount; i++)
		{
			List<int> IconIndices            = new List<int>();
			List<CSymbolSilverFox> IconList        = new List<CSymbolSilverFox>();
			
			List<int> IconWithoutWIldIndices = new List<int>();
			List<CSymbolSilverFox> IconWithoutWIldList = new List<CSymbolSilverFox>();
			
			Vector2[] Line = PayLinesConfig.GetLineCells(i);
			
			int StartIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? 0 : Line.Length-1;
			bool UsedWild = false;
			
			// ConditionIcon is the symbol type the run must match; a wild start leaves it
			// ST_INVALID so the first non-wild symbol sets it.
			CSymbolSilverFox StartIconCell = m_Symbols[(int)Line[StartIndex].x, (int)Line[StartIndex].y];
			ESymbolTypeSilverFox StartIconWithoutWild = StartIconCell.GetSymbolType();
			ESymbolTypeSilverFox ConditionIcon = StartIconWithoutWild == ESymbolTypeSilverFox.ST_WILD ? ESymbolTypeSilverFox.ST_INVALID : StartIconWithoutWild;
			IconIndices.Add(StartIndex);
			IconList.Add(StartIconCell);

			if(StartIconWithoutWild == ESymbolTypeSilverFox.ST_WILD)
			{
				IconWithoutWIldIndices.Add(StartIndex);
				IconWithoutWIldList.Add(StartIconCell);
				UsedWild = true;
			}

			for(int k = 1; k < Line.Length; k++)
			{
				int Index = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? k : StartIndex - k;

				CSymbolSilverFox CurrIconCell = m_Symbols[(int)Line[Index].x, (int)Line[Index].y];

				ESymbolTypeSilverFox kIcon = CurrIconCell.GetSymbolType();

				// The run ends at any scatter, at once if the line starts on a scatter, or at a
				// non-wild symbol that differs from the matched type. For W, A, A, B the run is W,
				// A, A: A sets the type and B stops it.
				if(kIcon == ESymbolTypeSilverFox.ST_SCATTER 
				   || ConditionIcon == ESymbolTypeSilverFox.ST_SCATTER 
				   || (ConditionIcon != ESymbolTypeSilverFox.ST_INVALID 
				   &&  ConditionIcon != kIcon 
				   &&  kIcon != ESymbolTypeSilverFox.ST_WILD))
				{
					break;
				}
				else if(kIcon != ESymbolTypeSilverFox.ST_WILD)
				{
					// StartIconCell follows the latest matched non-wild symbol, so its GetMinSize
					// and GetCost price the run; for an all-wild run it stays the first wild.
					ConditionIcon      = kIcon;
					StartIconCell = CurrIconCell;
				}
				else
				{
					UsedWild = true;
				}

				IconIndices.Add(Index);
				IconList.Add(CurrIconCell);

				// The wild-only run grows only while every symbol so far is a wild. Any non-wild
				// symbol empties it.
				if(IconWithoutWIldIndices.Count == k && kIcon == ESymbolTypeSilverFox.ST_WILD)
				{
					IconWithoutWIldIndices.Add(Index);
					IconWithoutWIldList.Add(CurrIconCell);
				}
				else
				{
					IconWithoutWIldIndices.Clear();
					IconWithoutWIldList.Clear();

				}

				StartIconWithoutWild = kIcon;
			}

			// For W, A, A, B with bet 10 outside bonus: FullWonSize is 3, the wild doubles the
			// pay, giving A's GetCost(3) times 10 times 2; the wild-only run was cleared at the
			// first A, so it pays nothing.
			int FullWonSize = IconIndices.Count;
			int IconMinSize = StartIconCell.GetMinSize();

			int WonWithoutWild = IconWithoutWIldIndices.Count;
			int ReelCount = GetReelsCount();
			// A wild-only run is judged against the wild's own minimum size instead of the reel
			// count.
			if(WonWithoutWild != 0)
			{
				ReelCount = IconWithoutWIldList[0].GetMinSize();
			}

			// A line wins if either the full run reaches its symbol's minimum length or the
			// wild-only run reaches the wild's.
			if(FullWonSize >= IconMinSize || WonWithoutWild >= ReelCount)
			{
				// Any wild in the run, including a wild start, doubles the line pay; the wild-only
				// pay gets no such factor.
				int WildFactor = UsedWild ? 2 : 1;

				int FullWonSum = StartIconCell.GetCost(FullWonSize)*GetBet()*WildFactor*BonusBetFactor;

				int WildWonSum = 0;
				if(WonWithoutWild != 0)
				{
					WildWonSum = IconWithoutWIldList[0].GetCost(WonWithoutWild)*GetBet()*BonusBetFactor;
				}

				if(FullWonSum > WildWonSum)
				{
					float WonTime = WonEffectTime;
					EWonType LineType = EWonType.WT_BASE;
					// Win clips are indexed by the symbol type's enum value, so each clip list
					// needs an entry per symbol type. Runs of 2 or fewer use the short clip, 3 or
					// 4 the middle clip, 5 or more the long clip with the extra effect and
					// ExtraWonEffectTime.
					AudioClip LoadClip = IconsWonShort[(int)StartIconCell.GetSymbolType()];
					
					if(FullWonSize > ShortWonEffectIconCount && FullWonSize < ExtraWonEffectIconCount)
					{
						WonTime = WonEffectTime;
						LineType = EWonType.WT_BASE;
						LoadClip = IconsWonMiddle[(int)StartIconCell.GetSymbolType()];
					}
					else if(FullWonSize >= ExtraWonEffectIconCount)
					{
						WonTime = ExtraWonEffectTime;
						LineType = EWonType.WT_EXTRA;
						LoadClip = IconsWonLong[(int)StartIconCell.GetSymbolType()];
					}
					SetGreyscaleIconMode();
					
					foreach(CSymbolSilverFox IconEffect in IconList)
					{
						IconEffect.ShowWonEffect(LineType);
					}
					
					m_WonLines.Add(new CWonLineSilverFox(FullWonSum, m_PayLines[i], IconIndices, IconList, WonTime, LineType, m_Audio, LoadClip));

					m_WinSum += FullWonSum;
				}
				else
				{
					// The wild-only run pays more: the effect still shows on every symbol of the
					// full run, but the recorded won line holds only the wild cells.
					SetGreyscaleIconMode();
					
					AudioClip LoadClip = IconsWonShort[(int)ESymbolTypeSilverFox.ST_WILD];
					if(WonWithoutWild > ShortWonEffectIconCount && WonWithoutWild < ExtraWonEffectIconCount)
					{
						LoadClip = IconsWonMiddle[(int)ESymbolTypeSilverFox.ST_WILD];
					}
					else if(WonWithoutWild >= ExtraWonEffectIconCount)
					{
						LoadClip = IconsWonLong[(int)ESymbolTypeSilverFox.ST_WILD];
					}
					
					foreach(CSymbolSilverFox IconEffect in IconList)
					{
						IconEffect.ShowWonEffect(EWonType.WT_BASE);
					}

					m_WonLines.Add(new CWonLineSilverFox(WildWonSum, m_PayLines[i], IconWithoutWIldIndices, IconWithoutWIldList, WonEffectTime, EWonType.WT_BASE, m_Audio, LoadClip));

					m_WinSum += WildWonSum;
				}
			}
		}
		
		// Scatters are counted over the whole grid, not along lines; their indices are simply 0 to
		// n-1 in reel-then-row order.
		List<Vector2> ScatterMask = new List<Vector2>();
		List<int> ScatterIndices = new List<int>();
		List<CSymbolSilverFox> ScatterList = new List<CSymbolSilverFox>();

		int ScatterWonSize = 0;
		for(int ReelIndex = 0; ReelIndex < ReelsCount; ReelIndex++)
		{
			for(int SymboldIndex = 0; SymboldIndex < SymbolsCount; SymboldIndex++)
			{
				CSymbolSilverFox Symbol = m_Symbols[ReelIndex, SymboldIndex];
				if(Symbol.GetSymbolType() == ESymbolTypeSilverFox.ST_SCATTER)
				{
					ScatterMask.Add(new Vector2(ReelIndex, SymboldIndex));
					ScatterList.Add(Symbol);
					ScatterIndices.Add(ScatterWonSize++);
				}
			}
		}

		// Scatter pay multiplies by the active line count as well as the bet: if GetCost returns 5
		// with bet 10 and 10 lines, that is 500, times 3 in bonus play. Three or more scatters
		// make a WT_SCATTER line that locks Take and Risk; being appended after every line win, it
		// is the last entry, which HideWonEffect checks with IsScatter when the cycle ends.
		if(ScatterList.Count > 0 && ScatterList[0].GetMinSize() <= ScatterWonSize)
		{
			SetGreyscaleIconMode();

			CPayLine ScatterPayLine = CreateScatterLine(ScatterMask);
			int ScatterCost = ScatterList[0].GetCost(ScatterWonSize)*GetBet()*m_ActivePayLinesCount*BonusBetFactor;
			AudioClip LoadClip = (ScatterWonSize < 3) ? IconsWonScatter : IconsWonScatterLong;

			if(ScatterWonSize >= 3)
			{
				m_WonLines.Add(new CWonLineSilverFox(ScatterCost, ScatterPayLine, ScatterIndices, ScatterList, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, LoadClip));

				TakeButton.interactable = false;
				RiskButton.interactable = false;
			}
			else
			{
				m_WonLines.Add(new CWonLineSilverFox(ScatterCost, ScatterPayLine, ScatterIndices, ScatterList, ScatterEffectTime, EWonType.WT_BASE, m_Audio, LoadClip));
				foreach(CSymbolSilverFox IconEffect in ScatterList)
				{
					IconEffect.ShowWonEffect(EWonType.WT_BASE);
				}
			}

			m_WinSum += ScatterCost;
		}
		
		WinText.text = m_WinSum.ToString();

		SetTournamentsWin(m_WinSum);

		SavePlayerStates();

		// Running out of credits ends here, with GameOver already shown by CheckCredits; a
		// tournament without a win ends below through CheckTournamentsGame.
		if(!m_IsTournamentActive && !CheckCredits())
		{
			return;
		}

		if(m_IsBonusGameActive)
		{
			m_BonusGame.SetWinText(m_WinSum);
		}

		if(m_WonLines.Count == 0 && !CheckTournamentsGame())
		{
			return;
		}

		// Manual play re-enables Spin and withdraws Auto, which was offered only while the reels
		// turned.
		if(!m_IsAutoSpin)
		{
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive(false);
		}
		
		// With wins the display cycle starts; without, a bonus spin or an auto spin follows, and
		// manual play simply waits for Spin.
		if(m_WonLines.Count > 0)
		{
			if(!m_IsAutoSpin)
			{
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}

			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();
		}
		else
		{
			if(m_IsBonusGameActive)
			{
				float TimeOut = CheckBonusGameIcon();

				StartCoroutine(DelayAction(TimeOut, delegate { OnBonusEffectFinished(); }));
			}
			else if(m_IsAutoSpin)
			{
				// Auto mode with no win still calls TakeWin, which runs the credit and tournament
				// checks before the next spin is queued after AutoSpinTimeout.
				TakeWin();

				StartCoroutine(DelayAction(AutoSpinTimeout, delegate() { StartSpin(); }));
			}
		}
	}

	/// <summary>
	/// Greys all landed icons only in ET_Grayscale mode and only before the first won line is
	/// added, so each CheckPayLines greys the grid once.
	/// </summary>
	void SetGreyscaleIconMode()
	{
		if(m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count > 0) return;
		
		CSymbolSilverFox[,] AllIcons = m_Symbols;
		int cols = AllIcons.GetLength(0);
		int rows = AllIcons.GetLength(1);
		
		for(int i = 0; i < cols; i++)
		{
			for(int j = 0; j < rows; j++)	
			{
				CSymbolSilverFox icon = AllIcons[i, j];
				if (icon != null)
				{
					icon.SetGrayScaleMode();
				}
			}
		}
	}

	/// <summary>
	/// Starts a pass over m_WonLines from the first entry; bonus background music pauses during it.
	/// </summary>
	void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0;
		m_WonLinesIndex = 0;

		if(m_IsBonusGameActive)
		{
			m_BonusBackAudio.Pause();
		}

		ShowWonEffect();
	}

	/// <summary>
	/// Stops the win audio and resets outlines, label colours, icon colours and icon effects; grid
	/// cells with no landed symbol are skipped.
	/// </summary>
	void HideAllWonEffects()
	{
		if(m_Audio.isPlaying)
		{
			m_Audio.Stop();
		}
		foreach(CPayLine line in m_PayLines)
		{
			line.HideOutLines();
			line.SetLabelBaseColor();
		}

		CSymbolSilverFox[,] AllIcons = m_Symbols;
		int cols = AllIcons.GetLength(0);
		int rows = AllIcons.GetLength(1);
		
		for(int i = 0; i < cols; i++)
		{
			for(int j = 0; j < rows; j++)	
			{
				CSymbolSilverFox icon = AllIcons[i, j];
				if(icon != null)
				{
					icon.SetBaseColor();
					icon.HideWonEffect();
				}
			}
		}

		if(m_WonLines == null) return;
		
		foreach(CWonLineSilverFox line in m_WonLines)
		{
			line.HideWonEffect(false);
		}
	}

	/// <summary>
	/// Darkens the grid, then shows the current entry for its own show time on the first pass or
	/// WonEffectShowSecondTime on later passes. A scatter entry first clears every icon's effect,
	/// which expects every grid cell to hold a symbol.
	/// </summary>
	void ShowWonEffect()
	{
		SetDarkColor();
		
		CWonLineSilverFox CurrentLine = m_WonLines[m_WonLinesIndex];
		m_EffectTimeout = m_IsWonEffectShowFirstTime ? CurrentLine.GetShowTime() : WonEffectShowSecondTime;

		
		if(CurrentLine.IsScatter())
		{
			CSymbolSilverFox[,] AllIcons = m_Symbols;
			int cols = AllIcons.GetLength(0);
			int rows = AllIcons.GetLength(1);
			
			for(int i = 0; i < cols; i++)
			{
				for(int j = 0; j < rows; j++)	
				{
					AllIcons[i, j].HideWonEffect();
				}
			}
		}

		CurrentLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

	/// <summary>
	/// Called from Update when the current entry's time runs out; it moves to the next entry or,
	/// after the last, decides what follows. A scatter win as last entry starts or extends the
	/// bonus: 10 spins fresh, or 10 more when one is already running. Otherwise a bonus continues
	/// after CheckBonusGameIcon's delay, auto mode takes the win and spins again if the tournament
	/// allows, and manual play restarts the display and, after the first pass only, starts the
	/// Take/Risk prompt.
	/// </summary>
	void HideWonEffect()
	{
		m_WonEffectTime = 0;

		bool WasScatter = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);
		m_WonLinesIndex++;

		if(m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect();
		}
		else
		{
			m_IsWonEffectEnabled = false;
			bool ShowFirstTime = m_IsWonEffectShowFirstTime;
			m_IsWonEffectShowFirstTime = false;
			m_WonLinesIndex = 0;
			foreach(CPayLine line in m_PayLines)
			{
				line.HideOutLines();
				line.SetLabelBaseColor();
			}

			if(m_IsBonusGameActive)
			{
				m_BonusBackAudio.Play();
			}

			if(WasScatter)
			{
				SetDarkColor();

				if (!m_IsBonusGameActive)
					m_BonusSpinCount = BonusSpinCount;
				else
					m_BonusSpinCount += BonusSpinCount;

				m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
				if (m_IsTournamentActive && !m_IsBonusGameActive)
				{
					m_TournamentGame.SetUIVisible(false, true);
				}
				m_IsBonusGameActive = true;
				SavePlayerStates();
			}
			else if(m_IsBonusGameActive)
			{
				float TimeOut = CheckBonusGameIcon();

				StartCoroutine(DelayAction(TimeOut, delegate { OnBonusEffectFinished(); }));
			}
			else if(m_IsAutoSpin)
			{
				TakeWin();

				if(CheckTournamentsGame())
				{
					StartCoroutine(DelayAction(AutoSpinTimeout, delegate() { StartSpin(); }));
				}
			}
			else
			{
				ShowAllWonEffects();
				if(ShowFirstTime)
				{
					PlayWaitingTakeWon();
				}
			}
		}
	}

	void SetDarkColor()
	{
		// ET_DarkColor leaves icons lit and darkens only the line labels.
		if(m_CheatEffectType != EEffectType.ET_DarkColor)
		{
			CSymbolSilverFox[,] AllIcons = m_Symbols;
			int cols = AllIcons.GetLength(0);
			int rows = AllIcons.GetLength(1);
			
			for(int i = 0; i < cols; i++)
			{
				for(int j = 0; j < rows; j++)	
				{
					AllIcons[i, j].SetDarkColor();
				}
			}
		}

		foreach(CPayLine line in m_PayLines)
		{
			line.SetLabelDarkColor();
		}
	}

	/// <summary>
	/// Opens the bonus panel in its finished state, zeroes the remaining spins and offers Take and
	/// Risk for the accumulated bonus win.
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
	/// Coroutine helper: waits _DeltaTime seconds of scaled game time, then runs _Callback.
	/// </summary>
	IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);

		_Callback();
	}

	/// <summary>
	/// Saves state and returns a delay of 0, so the bonus-spin callers waiting on it continue
	/// without pause.
	/// </summary>
	float CheckBonusGameIcon()
	{
		SavePlayerStates();
		
		return 0.0f;
	}

	/// <summary>
	/// Ends the bonus when no free spins remain, otherwise starts the next free spin.
	/// </summary>
	void OnBonusEffectFinished()
	{
		if(m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
		}
		else
		{
			StartSpin();
		}
	}

	/// <summary>
	/// Starts the Take/Risk prompt with both buttons usable.
	/// </summary>
	void PlayWaitingTakeWon()
	{
		TakeButton.interactable = true;
		RiskButton.interactable = true;

		m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}

	/// <summary>
	/// One round schedules four sprite swaps at 0, 0.5, 1.0 and 1.5 s (2 s / 4 × i), alternating
	/// Take lit with Risk lit, plays the waiting clip and queues the next round after 2 s. Only the
	/// repeating coroutine is stored, so StopWaitingEfect stops the loop but not swaps already
	/// queued.
	/// </summary>
	void PlayWaitingEffect()
	{
		if(m_IsWaitingEnabled)
		{
			float Delay = 0;
			int Count = 4;
			for(int i = 0; i < Count; i++)
			{
				Delay = PlayWaitingEffectTime/Count*i;
				bool IsTakeEnabled = i%2 == 0;
				StartCoroutine( DelayAction(Delay, delegate {
					SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
				}));
			}

			m_Audio.PlayOneShot(WaitingTakeWon);
			m_WaitingEffect = StartCoroutine( DelayAction(PlayWaitingEffectTime, delegate { PlayWaitingEffect(); } ));
		}
	}

	/// <summary>
	/// The sprites are reset before the flag is cleared, since SetTakeRiskButtonSprite changes
	/// nothing once m_IsWaitingEnabled is false; that same check makes any swaps still queued do
	/// nothing.
	/// </summary>
	void StopWaitingEfect()
	{
		SetTakeRiskButtonSprite(true, true);
		if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
		m_IsWaitingEnabled = false;
	}

	void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		if(m_IsWaitingEnabled)
		{
			TakeButton.image.sprite = (_IsTakeEnabled) ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
			RiskButton.image.sprite = (_IsRiskEnabled) ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
		}
	}

	/// <summary>
	/// Outside tournaments, bonus state goes to ObscuredPrefs and is written at once, while lines,
	/// bet index, win and credits go through UserManager; in a tournament everything goes to the
	/// tournament game instead.
	/// </summary>
	public override void SavePlayerStates()
	{
		if(!m_IsTournamentActive)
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
	/// Missing keys fall back to DefaultCredits, DefaultBetIndex, a zero win, no bonus and -1 for
	/// the icon; the line count always starts at UserManager's MaxLines. A tournament starts from
	/// DefaultCredits with its own bet, win and bonus state taken from the current tournament data.
	/// </summary>
	void LoadPlayerStates()
	{
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
		if(!m_IsTournamentActive)
		{
			m_Credits = (ObscuredPrefs.HasKey("Credits")) ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = (ObscuredPrefs.HasKey("BetIndex")) ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
			m_WinSum = (ObscuredPrefs.HasKey("WinSum")) ? ObscuredPrefs.GetInt("WinSum") : 0;
			m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && ObscuredPrefs.GetBool("IsBonusGameActive");
			m_BonusIconType = (ObscuredPrefs.HasKey("BonusIconType")) ? ObscuredPrefs.GetInt("BonusIconType") : -1;
			m_BonusSpinCount = (ObscuredPrefs.HasKey("BonusSpinCount")) ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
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
	/// Plays a video ad at most once per finished bonus: the flag set when a bonus finishes is
	/// cleared here, and a paid base spin clears it as well.
	/// </summary>
	void TryShowVideoAds()
	{
		if(m_WasBonusGamePlaing)
		{
			m_WasBonusGamePlaing = false;
			
			if(m_AdsSystem != null)
			{
				m_AdsSystem.ShowVideo();
			}
		}
	}

	/// <summary>
	/// Accepting a click restarts the 0.3 s window, so further clicks inside it are dropped.
	/// </summary>
	bool IsButtonClickEnabled()
	{
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
			return false;

		m_ButtonDisabledTimeout = 0;

		return true;
	}

	void SetTournamentsWin(int _Win)
	{
		if(m_IsTournamentActive)
		{
			m_TournamentGame.SetWin(_Win);
		}
	}

	void AddTournamentsScore(int _Score)
	{
		if(m_IsTournamentActive)
		{
			m_TournamentGame.AddScore(_Score);
		}
	}

	/// <summary>
	/// Ends a tournament outside bonus play once CanContinueGame reports false, stopping auto spin;
	/// returns false in that case so callers stop their flow.
	/// </summary>
	bool CheckTournamentsGame()
	{
		if(m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
		{
			m_IsAutoSpin = false;
			
			GameOver();
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Acts only when no win display is pending, the reels are idle and no bonus is running;
	/// otherwise the limit is checked later by TakeWin, the risk panel or CheckPayLines.
	/// </summary>
	public override void OnTournamentTimeFinushed()
	{
		if(m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
		{
			CheckTournamentsGame();
		}
	}
}
