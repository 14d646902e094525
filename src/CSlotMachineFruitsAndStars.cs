/*
 * Runs a reel slot game scene. Each spin charges the bet, starts every reel with a random offset
 * and collects the symbols the reels report through OnSymbolFinished and OnSymbolStopped. When the
 * last moving symbol stops, CheckPayLines scores the active pay lines and the scatters and then
 * cycles the win highlights. The result decides whether the player may take or risk the win,
 * whether free bonus spins begin, or whether auto spin continues. Credits, bet, lines, win and
 * bonus state live in fields that SavePlayerStates writes after each change, either to
 * ObscuredPrefs and UserManager or, in tournament mode, to the tournament game. Start must load
 * state before Init builds pay lines, reels and the symbol grid, because Init reads the loaded
 * bonus and win values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;

/// <summary>
/// Start reads this AudioSource with GetComponent and uses it for every reel and win clip, so the
/// attribute makes sure one exists.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineFruitsAndStars : CSlotMachineBase {

	/// <summary>
	/// Static, so shared by every instance; CoordToPos and both label offset methods scale by it.
	/// </summary>
	public static Vector2 CellSize = new Vector2(1.4f, 1.29f);
	/// <summary>
	/// Label offsets move in steps of CellSize.y / LabelOnSymbol, for example 1.29 / 5 = 0.258 per
	/// step.
	/// </summary>
	public static int LabelOnSymbol = 5;

	public ECheckPayLinesType CheckType;
	public int DefaultCredits = 1000;
	public int DefaultBetIndex = 0;
	public float SpinSpeed = 0.5f;
	public float SpinTime = 2.0f;
	public float ScatterSpinSpeed = 0.7f;
	public float ScatterSpinTime = 1.5f;
	/// <summary>
	/// Start overwrites both bounds from UserManager. They feed the int overload of Random.Range,
	/// whose upper bound is exclusive, so -5 and 5 give offsets from -5 to 4.
	/// </summary>
	public int RandMin = -5;
	public int RandMax = 5;
	/// <summary>
	/// A percentage used during bonus spins. Each reel rolls Random.Range(0, 100), and any roll of
	/// this value or more sends the offset through GetSpinOffsetWithoutScatter, so with 2 only the
	/// rolls 0 and 1 keep the raw offset.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;
	/// <summary>
	/// A reel's start delay is this value times its place in start order: 0, 0.4, 0.8 and so on.
	/// </summary>
	public float ReelDelayTime = 0.4f;
	public float ShowStopSpinButtonTimeOut = 1.6f;
	/// <summary>
	/// The number of free spins a scatter win grants. If a bonus round is already running, it is
	/// added to the spins left.
	/// </summary>
	public int BonusSpinCount = 10;
	public float BonusSetingIconTimeout = 0.25f;
	public float BonusPlayEffectTimeout = 0.3f;
	public float AutoSpinTimeout = 0.5f;
	public float ExitTimeout = 1.0f;

	/// <summary>
	/// Win clip and effect thresholds: runs of 1 to 3 icons use the short clip, exactly 4 use the
	/// middle clip, and 5 or more use the long clip and the extra effect.
	/// </summary>
	private int ShortWonEffectIconCount = 3;
	private int ExtraWonEffectIconCount = 5;
	/// <summary>
	/// Click cooldown checked by IsButtonClickEnabled; Update refills m_ButtonDisabledTimeout up to
	/// this value.
	/// </summary>
	private float ButtonDisabledTime = 0.3f;
	/// <summary>
	/// After the first pass through all win lines, each line stays on screen for this long instead
	/// of its own show time.
	/// </summary>
	private float WonEffectShowSecondTime = 1.0f;
	private float WonEffectTime = 2.0f;
	private float ExtraWonEffectTime = 4.0f;
	private float ScatterEffectTime = 6.0f;
	/// <summary>
	/// True during the first pass of the win highlight cycle. HideWonEffect clears it at the end of
	/// that pass, and CheckPayLines sets it again.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;

	public CReelFruitsAndStars[] BaseReel;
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
	public int[] BetLineConfig;
	public CBonusGameFruitsAndStars m_BonusGame;
	public CRiskGameFruitsAndStars m_RiskGame;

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
	/// <summary>
	/// Length of one blink cycle of the take and risk buttons in PlayWaitingEffect.
	/// </summary>
	private float PlayWaitingEffectTime = 2.0f;
	public GameObject BonusBackgroundGroup;

	public CAdsSystem m_AdsSystem;

	public bool IsScatterSupported;

	public GameObject DebugPanel;

	/// <summary>
	/// Selects how non-winning symbols are dimmed. ET_Grayscale lets SetGreyscaleIconMode act;
	/// ET_DarkColor lets SetDarkColor darken the symbols.
	/// </summary>
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

	private ObscuredInt m_Credits = 0;
	private CReelFruitsAndStars[] m_Reels;
	private CPayLine[] m_PayLines;
	private CSymbolFruitsAndStars[,] m_Symbols;
	private ObscuredInt m_BetLineIndex = 0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	/// <summary>
	/// Sum of the values returned by each reel's StartSpin, decremented once per stopped symbol.
	/// The spin counts as over when it reaches zero or less, and UpdateBetLineControls locks the
	/// bet controls while it is positive.
	/// </summary>
	private int m_SpinedSymbolsCount = 0;
	/// <summary>
	/// Per reel, how many visible rows have reported a finished symbol this spin. When the count
	/// reaches SymbolsCount, that reel's column in m_Symbols is complete.
	/// </summary>
	private int[] m_SpinedReels;
	/// <summary>
	/// Per row counters that grow with each label offset request, so labels on the same row fan
	/// out. InitPayLines resets them.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets;
	private int[] m_RightLabelPositionYOffsets;
	/// <summary>
	/// Win lines recorded by CheckPayLines, shown one at a time starting at m_WonLinesIndex.
	/// </summary>
	private List<CWonLineFruitsAndStars> m_WonLines;
	private int m_WonLinesIndex;
	/// <summary>
	/// A win not yet moved into credits. It is saved and restored, so a win left pending in an
	/// earlier session is credited in Init.
	/// </summary>
	private ObscuredInt m_WinSum = 0;
	private bool m_IsWonEffectEnabled = false;
	private float m_ButtonDisabledTimeout;
	private float m_WonEffectTime;
	private float m_EffectTimeout;
	private bool m_CanShowStopSpinButton;
	private float m_ShowStopSpinButtonTime;
	private bool m_IsAutoSpin;
	private ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// Holds the int value of ESymbolTypeFruitsAndStars; -1 is the default when nothing is saved.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;
	private ObscuredInt m_BonusSpinCount = 0;
	/// <summary>
	/// Set when a bonus round finishes and cleared by a paid spin. TryShowVideoAds uses and clears
	/// it, so at most one video follows each finished round.
	/// </summary>
	private bool m_WasBonusGamePlaing;
	private bool m_IsRiskGameActive;
	/// <summary>
	/// Scatter symbols seen so far in the current spin, counted as reels report finished symbols.
	/// </summary>
	private int m_ScatterCount = 0;
	/// <summary>
	/// Allows one scatter spin extension per spin. StopSpin and the extension itself clear it.
	/// </summary>
	private bool m_CanContinueSpin;
	/// <summary>
	/// While true, SetTakeRiskButtonSprite swaps sprites and PlayWaitingEffect keeps rescheduling
	/// itself.
	/// </summary>
	private bool m_IsWaitingEnabled;
	private Coroutine m_WaitingEffect;
	private AudioSource m_Audio;
	private AudioSource m_BonusBackAudio;

	[HideInInspector]
	public AudioSource m_ButtonsAudio;

	//Tournament
	public ObscuredBool m_IsTournamentActive = false;
	public CTournamentGame m_TournamentGame;
	/// <summary>
	/// While a tournament is active, GetBetByIndex returns this bet for every index.
	/// LoadPlayerStates reads it from the current tournament.
	/// </summary>
	private int m_TournamentBet = 10;

	/// <summary>
	/// Set-up order matters: the crypto key is set before any ObscuredPrefs read, and state is
	/// loaded before Init uses it.
	/// </summary>
	private void Start() {

		//Add ads
		if (m_AdsSystem != null)
			m_AdsSystem.ShowBanners();

		// Runs at a 10 fps cap without vsync until Init switches to vsync and a 40 fps target.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 10;

		// The scene must contain objects with these four names, each with a Camera component.
		// GameObject.Find returns null otherwise, and the chained GetComponent call would then
		// throw.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

		m_Audio = GetComponent<AudioSource>();
		if (BonusBackgroundGroup != null)
			m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();

		if (ButtonsAudio != null)
			m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

		// These UserManager values replace whatever the inspector set for the spin offset range
		// and the bonus scatter chance.
		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;


		// ObscuredPrefs needs this key before LoadPlayerStates reads the saved values.
		ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
		LoadPlayerStates();
		Init();
	}

	private void Init() {
		// Pay lines come first, because UpdateBetLineControls and SetBaseGameControlsVisible below
		// index m_PayLines.
		InitPayLines();
		InitReels();
		InitSymbols();

		// Each sub-game and the info menu gets a back-reference to this machine for its callbacks.
		m_BonusGame.Init(this);
		m_RiskGame.Init(this);
		m_TournamentGame.Init(this);
		m_MenuInfo.Init(this);

		SetBaseGameControlsVisible(!m_IsTournamentActive);

		// Resumes an interrupted bonus round. If spins remain, the round reloads and spins at
		// once; otherwise the stale flag is cleared.
		if (m_IsBonusGameActive) {
			if (m_BonusSpinCount > 0) {
				m_BonusGame.LoadGame();
				StartSpin();
			}
			else {
				m_IsBonusGameActive = false;
			}
		}

		if (m_IsTournamentActive) {
			m_TournamentGame.StartGame();
		}

		// A pending win from the last session goes into credits, unless a bonus round is resuming
		// and still collecting into it.
		if (!m_IsBonusGameActive && m_WinSum > 0) {
			m_Credits += m_WinSum;
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;
		}

		WinText.text = m_WinSum.ToString();
		CreditsText.text = m_Credits.ToString();

		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		BetLineText.text = GetBet().ToString();

		UpdateBetLineControls();
		// Bonus spins cost nothing, so affordability is only checked outside a bonus round.
		// CheckCredits may lower the bet and lines or end the game.
		if (!m_IsBonusGameActive) {
			CheckCredits();
		}

		// The bonus resume above calls StartSpin before this list exists, which is why
		// HideAllWonEffects accepts a null m_WonLines.
		m_WonLines = new List<CWonLineFruitsAndStars>();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;

	}

	/// <summary>
	/// Drives three timers: the click cooldown, the delayed stop button and the win highlight
	/// cycle.
	/// </summary>
	private void Update()
	{
		if (m_ButtonDisabledTimeout < ButtonDisabledTime) {
			m_ButtonDisabledTimeout += Time.deltaTime;
		}

		// The stop button appears ShowStopSpinButtonTimeOut seconds after a manual spin starts.
		if (m_CanShowStopSpinButton) {
			m_ShowStopSpinButtonTime += Time.deltaTime;
			if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut) {
				StopSpinButton.gameObject.SetActive(true);
				m_ShowStopSpinButtonTime = 0.0f;
				m_CanShowStopSpinButton = false;
			}
		}

		// Each win line stays shown for m_EffectTimeout seconds, then HideWonEffect moves on to
		// the next one.
		if (m_IsWonEffectEnabled) {
			m_WonEffectTime += Time.deltaTime;
			if (m_WonEffectTime > m_EffectTimeout) {
				HideWonEffect();
			}
		}
	}

	/// <summary>
	/// Resets the scatter and win state, pays for the spin, then starts every reel with a random
	/// offset and a staggered delay.
	/// </summary>
	public void StartSpin() {
		m_ScatterCount = 0;
		m_CanContinueSpin = true;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		// Bonus spins are free and use up one spin from the count. Tournament spins go through the
		// tournament game. A normal spin costs bet times lines, for example 5 × 10 = 50.
		if (m_IsBonusGameActive) {
			m_BonusSpinCount--;
			m_BonusGame.SetSpinCountText(m_BonusSpinCount);
		}
		else if (m_IsTournamentActive) {
			m_TournamentGame.Spin();
		}
		else {
			m_Credits -= GetBet() * m_ActivePayLinesCount;
			CreditsText.text = m_Credits.ToString();
			m_WasBonusGamePlaing = false;
		}

		SpinButton.interactable = false;

		// The stop button and the auto button are offered only for manual spins outside a bonus
		// round.
		if (!m_IsAutoSpin && !m_IsBonusGameActive) {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0.0f;
            AutoButton.gameObject.SetActive(true);
		}

		m_SpinedSymbolsCount = 0;
		for (int i = 0, reelsCount = m_Reels.Length; i < reelsCount; i++) {
			int index = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? reelsCount - 1 - i : i;
			int spinOffset = UnityEngine.Random.Range(RandMin, RandMax);
            // During bonus spins most reels get an offset that leaves out the scatter; see
            // ChanceGetScatterInBonusGame.
            if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame) {
				spinOffset = m_Reels[index].GetSpinOffsetWithoutScatter(spinOffset);
			}
			// Reels start staggered by ReelDelayTime * i. In CPT_RightToLeft the order is reversed, so
			// the highest reel index starts first.
			m_SpinedSymbolsCount += m_Reels[index].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, spinOffset);
			// Indexed by loop position, not by reel index, but the loop covers every position, so
			// all counters return to zero.
			m_SpinedReels[i] = 0;
		}

		// m_SpinedSymbolsCount is now positive, so this call disables the bet and line buttons
		// while the reels move.
		UpdateBetLineControls();
		SavePlayerStates();

		if (!m_IsBonusGameActive)
            m_Audio.PlayOneShot(ReelSpin);
	}
	/// <summary>
	/// Stops the spin sound and every reel. Clearing m_CanContinueSpin stops OnSymbolFinished from
	/// starting a scatter extension afterward.
	/// </summary>
	public void StopSpin() {

		m_Audio.Stop();
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;

		foreach (CReelFruitsAndStars reel in m_Reels) {
			reel.StopSpin();
		}
	}

	public float GetSpinSpeed() {
		return SpinSpeed;
	}

	public Vector2 GetCellSize() {
		return CellSize;
	}

	public int GetReelsCount() {
		return ReelsCount;
	}

	public int GetWinSum() {
		return m_WinSum;
	}

	public int GetBet() {
		return GetBetByIndex(m_BetLineIndex);
	}

	/// <summary>
	/// Outside a tournament, BetIndex must lie within BetLineConfig. During a tournament the index
	/// is ignored.
	/// </summary>
	public int GetBetByIndex(int BetIndex) {
		if (m_IsTournamentActive == false)
			return BetLineConfig[BetIndex];
		else
			return m_TournamentBet;
	}

	public override bool IsBonusGameActive() {
		return m_IsBonusGameActive;
	}

	public void SetBonusIconType(ESymbolTypeFruitsAndStars _BonusType) {
		m_BonusIconType = (int)_BonusType;
	}

	public ESymbolTypeFruitsAndStars GetBonusIconType() {
		return (ESymbolTypeFruitsAndStars)(int)m_BonusIconType;
	}

	public int GetBonusSpinCount() {
		return m_BonusSpinCount;
	}

	/// <summary>
	/// BaseReel needs at least ReelsCount entries. Each reel is moved by a random offset so the
	/// first screen varies.
	/// </summary>
	private void InitReels() {
		m_Reels = new CReelFruitsAndStars[ReelsCount];
		m_SpinedReels = new int[ReelsCount];

		for (int i = 0; i < ReelsCount; i++) {
			CReelFruitsAndStars reel = BaseReel[i];
			reel.Init(this, i);
			reel.GetComponent<Transform>().SetParent(transform);
			reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
			m_Reels[i] = reel;
		}
	}

	/// <summary>
	/// Label offset counters start at zero. One CPayLine is created per configured line and
	/// parented to this machine.
	/// </summary>
	private void InitPayLines() {
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		for (int i = 0; i < SymbolsCount; i++) {
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		int linesCount = PayLinesConfig.GetLinesCount();
		m_PayLines = new CPayLine[linesCount];

		for (int i = 0; i < linesCount; i++) {
			CPayLine line = Instantiate(PayLineBase);
			line.Init(this,
			          i,
			          linesCount,
			          PayLinesConfig.GetLineColor(i),
			          PayLinesConfig.GetLineCells(i),
			          false,
			          PayLinesConfig.LeftLabelX,
			          PayLinesConfig.RighLabelX,
			          true,
			          true);
			line.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i] = line;
		}
	}

	/// <summary>
	/// Called by CheckPayLines for each scatter win, so a new line object with the scatter colour
	/// is created each time.
	/// </summary>
	private CPayLine CreateScatterLine(List<Vector2> _Cells) {
		CPayLine line = Instantiate(PayLineBase);
		line.Init(this,
		          0,
		          0,
		          PayLinesConfig.GetScatterColor(),
		          _Cells.ToArray(),
		          true,
		          PayLinesConfig.LeftLabelX,
		          PayLinesConfig.RighLabelX,
		          true,
		          true);
		line.GetComponent<Transform>().SetParent(transform);
		return line;
	}

	/// <summary>
	/// The grid starts empty and is filled as reels report finished symbols, so its cells stay null
	/// until the first spin completes.
	/// </summary>
	private void InitSymbols() {
		m_Symbols = new CSymbolFruitsAndStars[ReelsCount, SymbolsCount];
	}

	/// <summary>
	/// Records one finished symbol. After a reel has reported every visible row, this picks that
	/// reel's stop sound and may extend the reels still spinning.
	/// </summary>
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolFruitsAndStars _Symbol) {
		// Reports for rows outside 0 to SymbolsCount - 1 are ignored and do not count toward the
		// reel's completion.
		if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount) {
			return;
		}
		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
		m_SpinedReels[_ReelIndex] ++;

		if (_Symbol.GetSymbolType() == ESymbolTypeFruitsAndStars.ST_SCATTER)
			m_ScatterCount ++;

		int reelsCount = m_Reels.Length;
		if (m_SpinedReels[_ReelIndex] == SymbolsCount)
		{
			bool isContainsScatter = false;
			for (int i = 0; i < SymbolsCount; i++)
			{
				if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeFruitsAndStars.ST_SCATTER)
				{
					isContainsScatter = true;
					break;
				}
			}

            bool isRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
            // The number of reels that still stop after this one in stop order. Left to right with
            // 5 reels, reel 1 leaves 3.
            int reelsLeft = isRightToLeft ? _ReelIndex : reelsCount - 1 - _ReelIndex;
            // The scatter clip plays only if this reel shows a scatter and the scatters so far
            // plus the reels left could still reach 3. Scatters is indexed by count - 1, so the
            // second scatter plays Scatters[1].
            AudioClip clip = (isContainsScatter && ((m_ScatterCount + reelsLeft) >= 3)) ? Scatters[m_ScatterCount - 1] : ReelStop;

            m_Audio.PlayOneShot(clip);

			// With two scatters already showing and reels still to stop, the remaining reels spin
			// longer, each by half a ScatterSpinTime more than the last: 1.5, 2.25 and 3.0 seconds
			// with the defaults. The bonus spin sound starts once the stop clip has played.
			if (m_CanContinueSpin && m_ScatterCount >= 2 && reelsLeft > 0) {
                StartCoroutine(DelayAction(clip.length, () => { 
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                float spinTime = ScatterSpinTime;
				for (int i = 1; i <= reelsLeft; i++) {
					m_Reels[isRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(spinTime, ScatterSpinSpeed);
					spinTime += ScatterSpinTime / 2f;
				}
				m_CanContinueSpin = false;
			}
		}
	}
	/// <summary>
	/// When the last moving symbol stops, scoring waits the length of the reel-stop clip so that
	/// sound is not cut off.
	/// </summary>
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolFruitsAndStars _Symbol) {

		m_SpinedSymbolsCount --;
		if (m_SpinedSymbolsCount <= 0) {

            m_Audio.Stop();

            StartCoroutine(DelayAction(ReelStop.length, () => {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
		}
	}

	/// <summary>
	/// Called when the bonus panel hides. A finished round offers take and risk for the gathered
	/// win. An active round spins after the CheckBonusGameIcon delay, and otherwise a spin starts
	/// at once.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished) {
		bool isBonusGameActive = _IsBonusGameActive;
		m_IsBonusGameActive = !_IsBonusGameFinished;

		SavePlayerStates();
		m_IsWonEffectEnabled = false; m_WonLinesIndex = 0; HideAllWonEffects();
		m_IsAutoSpin = false;

		if (_IsBonusGameFinished) {
			m_WasBonusGamePlaing = true;
			SetBonusIconType(ESymbolTypeFruitsAndStars.ST_INVALID);
			PlayWaitingTakeWon();
			return;
		}

		if (isBonusGameActive) {
			float deltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(deltaTime, () => {
                StartSpin();
            }));
		}
		else {
			StartSpin();
		}
	}

	/// <summary>
	/// Take and risk stay locked while the chosen card resolves.
	/// </summary>
	public void OnRiskGameCardSelected() {
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	/// <summary>
	/// A loss clears the win and offers only the close button. A dead heat keeps the win. A win
	/// doubles it, for example 40 becomes 80.
	/// </summary>
	public void OnRiskGameFinished(ERiskResult _Result) {
		RiskButton.interactable = true;
		if (_Result == ERiskResult.RR_Lost) {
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
		
		TakeButton.interactable = true;
		PlayWaitingTakeWon();
		if (_Result != ERiskResult.RR_DeadHeat) {
			m_WinSum *= 2;
			WinText.text = m_WinSum.ToString();
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
			m_Audio.PlayOneShot(RiskWon);
		}
	}

	public void OnRiskGameHided() {
		CheckCredits();
		CheckTournamentsGame();
	}

	/// <summary>
	/// The delay lets the BackClose clip play before the scene changes. The two exit methods below
	/// follow the same pattern.
	/// </summary>
	public override void ExitToLobby() {
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => {
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();

			SceneManager.LoadScene("Lobby");
		}));
	}

	public override void ExitToFreeCredits() {
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => {
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();

			// Records the scene to come back to before FreeCredits loads.
			UserManager.Instance.SetPreviorsScene("Slot1");
			SceneManager.LoadScene("FreeCredits");
		}));
	}

	public override void ExitToTournaments() {
		m_ButtonsAudio.PlayOneShot(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () => {
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();

			SceneManager.LoadScene("TournamentsMenu");
		}));
	}

	/// <summary>
	/// These four wrappers pass a value one step up or down. The setters reject out-of-range
	/// values, so clicks at a limit do nothing.
	/// </summary>
	public void IncActivePayLines() {
		SetActivePayLinesCount(m_ActivePayLinesCount + 1);
	}

	public void DecActivePayLines() {
		SetActivePayLinesCount(m_ActivePayLinesCount - 1);
	}

	public void IncBetLine() {
		SetBetLineIndex(m_BetLineIndex + 1);
	}

	public void DecBetLine() {
		SetBetLineIndex(m_BetLineIndex - 1);
	}

	/// <summary>
	/// Debug shortcut that opens the bonus panel with one spin. ShowPanel receives the old active
	/// flag before it is set to true.
	/// </summary>
	public void OnCheatBonusButtonClick() {
		if (IsScatterSupported) {
			m_BonusSpinCount = 1;
			m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

			if (m_IsTournamentActive && !m_IsBonusGameActive) {
				m_TournamentGame.SetUIVisible(false, true);
			}

			m_IsBonusGameActive = true;
		}
	}

	public void OnCheatSwitchEffectButtonClick() {
		DebugPanel.SetActive(!DebugPanel.activeSelf);
	}

	/// <summary>
	/// Win highlights are cleared before the info menu opens, and the pay table is refreshed with
	/// the current bet and lines.
	/// </summary>
	public void OnInfoButtonClick() {
		if (IsButtonClickEnabled()) {
			m_IsWonEffectEnabled = false; m_WonLinesIndex = 0; HideAllWonEffects();
			m_MenuInfo.ShowInfoMenu();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(InfoClose);
		}
	}

	/// <summary>
	/// Auto spin is taken up after the current spin. CheckPayLines and HideWonEffect then take the
	/// win and start the next spin by themselves.
	/// </summary>
	public void OnAutoButtonClick() {
		if (IsButtonClickEnabled()) {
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
	/// If win highlights are still cycling, the player gets the take and risk choice back instead
	/// of the auto button.
	/// </summary>
	public void OnStopAutoButtonClick() {
		if (IsButtonClickEnabled()) {
			m_IsAutoSpin = false;
			if (m_IsWonEffectEnabled) {
				AutoButton.gameObject.SetActive(false);
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
				SpinButton.interactable = true;
			}
			else {
				AutoButton.gameObject.SetActive(true);
			}
			StopAutoButton.gameObject.SetActive(false);
			m_ButtonsAudio.PlayOneShot(AutoStop);
		}
	}

	/// <summary>
	/// An open risk game is closed first, then the win is taken and a video ad may show after a
	/// finished bonus round.
	/// </summary>
	public void OnTakeButtonClick() {
		if (IsButtonClickEnabled()) {
			if (m_IsRiskGameActive) {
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
	/// Unlike most buttons, this click skips the cooldown check.
	/// </summary>
	public void OnRiskButtonClick() {
		m_IsRiskGameActive = true;
		StopWaitingEfect();
		m_IsWonEffectEnabled = false; m_WonLinesIndex = 0; HideAllWonEffects();
		RiskButton.interactable = false;
		m_RiskGame.ShowPanel();
	}

	public void OnCloseRiskButtonClick() {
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
	/// The win is cleared only when it is positive. CheckCredits runs in either case.
	/// </summary>
	private void TakeWin() {
		m_IsWonEffectEnabled = false; m_WonLinesIndex = 0; HideAllWonEffects();
		m_Credits += m_WinSum;
		if (m_WinSum > 0) {
			m_Audio.PlayOneShot(TakeWon);
			CreditsText.text = m_Credits.ToString();
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;
			WinText.text = m_WinSum.ToString();
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();
		}
		// Runs even with no win, so a player who can no longer afford one line reaches game over
		// here.
		CheckCredits();
		CheckTournamentsGame();
	}

	/// <summary>
	/// Lowers the bet index, then the line count, until bet times lines fits credits plus the
	/// pending win. For example, with 30 credits, bets {1, 2, 5}, index 2 and 10 lines, index 2
	/// costs 50, so index 1 (cost 20) is chosen and 10 lines stay. Index 0 is always accepted; if
	/// even one line at that bet is too much, the game ends and false is returned. Tournaments skip
	/// the check.
	/// </summary>
	private bool CheckCredits() {
		if (m_IsTournamentActive == true)
			return true;

		bool isAvailableBet = false;
		int maxBet = m_Credits + m_WinSum;
		for (int i = m_BetLineIndex; i >= 0; i--) {
			if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= maxBet) {
				m_BetLineIndex = i;
				break;
			}
		}
		for (int i = m_ActivePayLinesCount; i >= 1 ; i--) {
			if (GetBet() * i <= maxBet) {
				m_ActivePayLinesCount = i;
				isAvailableBet = true;
				break;
			}
		}
		UpdateBetLineControls();
		if (!isAvailableBet) {
			GameOver();
			return false;
		}
		return true;
	}

	/// <summary>
	/// Locks every control and shows the game-over menu, or the tournament result with its score.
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

	private void SetActivePayLinesCount(int _Count) {
		if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length) {
			m_IsWonEffectEnabled = false; m_WonLinesIndex = 0; HideAllWonEffects();
			for (int i = 0; i < m_ActivePayLinesCount; i++) {
				m_PayLines[i].HideLine();
			}
			m_ActivePayLinesCount = _Count;
			for (int i = 0; i < m_ActivePayLinesCount; i++) {
				m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
			}
			UpdateBetLineControls();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(Lines);
			SavePlayerStates();
		}
	}

	/// <summary>
	/// Valid indexes run from 0 to BetLineConfig.Length - 1, and any other value is ignored.
	/// </summary>
	private void SetBetLineIndex(int _Index) {
		if (IsButtonClickEnabled() && _Index >= 0 && _Index < BetLineConfig.Length) {
			m_BetLineIndex = _Index;
			m_IsWonEffectEnabled = false; m_WonLinesIndex = 0; HideAllWonEffects();
			UpdateBetLineControls();
			TryUpdateMenuInfo();
			m_ButtonsAudio.PlayOneShot(Bet);
			SavePlayerStates();
		}
	}

	/// <summary>
	/// The increase buttons check only credits, not the pending win. Every bet control is locked
	/// during auto spin, bonus, win display, risk, spinning, or while a win is pending.
	/// </summary>
	private void UpdateBetLineControls() {
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = GetBet().ToString();

		bool isCanInctLines = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);
		bool isCanInctBet = m_BetLineIndex < BetLineConfig.Length - 1 && !(GetBetByIndex(m_BetLineIndex+ 1) * m_ActivePayLinesCount > m_Credits);
		bool isEnableControls = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

		IncLinesButton.interactable = isEnableControls && isCanInctLines;
		IncBetLineButton.interactable = isEnableControls && isCanInctBet;
		DecLinesButton.interactable = isEnableControls && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = isEnableControls && m_BetLineIndex > 0;

		// Lines beyond the active count are hidden again after every refresh.
		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++) {
			m_PayLines[i].HideLine();
		}
	}

	/// <summary>
	/// In tournament mode the base panel and all pay lines are hidden.
	/// </summary>
	private void SetBaseGameControlsVisible(bool _IsVisible) {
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
			for (int i = 0; i < m_PayLines.Length; i++) {
				m_PayLines[i].HideLine();
			}
		}
	}

	/// <summary>
	/// Only refreshes the pay table while the info menu is showing.
	/// </summary>
	private void TryUpdateMenuInfo() {
		if (m_MenuInfo.isActiveAndEnabled) {
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
		}
	}

	/// <summary>
	/// Integer division centres the grid. With 5 reels and 3 rows, cell (2, 1) maps to (0, 0) and
	/// cell (0, 0) to (-2.8, -1.29).
	/// </summary>
	public override Vector2 CoordToPos(Vector2 _Coord) {
		return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
	}

	/// <summary>
	/// Each call moves the row's counter on, so the counter values 0, 1, 2, 3, 4 give offsets 0,
	/// -1, +1, -2, +2 steps, with a step of 0.258 for the default cell size. The right-hand version
	/// below works the same way on its own counters.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex) {
		float positionYOffset = CellSize.y / LabelOnSymbol;
		int symbolsOffset = m_LeftLabelPositionYOffsets[_SymbolIndex]++;

		if (symbolsOffset % 2 != 0)
			symbolsOffset = -symbolsOffset - 1;

		return (symbolsOffset / 2) * positionYOffset;
	}

	public override float GetRightLabelPositionYOffset(int _SymbolIndex) {
		float positionYOffset = CellSize.y / LabelOnSymbol;
		int symbolsOffset = m_RightLabelPositionYOffsets[_SymbolIndex]++;

		if (symbolsOffset % 2 != 0)
			symbolsOffset = (symbolsOffset * -1) - 1;

		return (symbolsOffset / 2) * positionYOffset;
	}

	/// <summary>
	/// Scores every active line by following same-type symbols from the starting edge, then scores
	/// scatters anywhere on the grid. It adds the winnings to m_WinSum and decides what happens
	/// next.
	/// </summary>
	private void CheckPayLines() {
		
		// Wins during a bonus round pay triple.
		int winMultiplier = (IsBonusGameActive() == true) ? 3 : 1;

		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;
		m_WonLines.Clear();

		for (int lineIndex = 0; lineIndex < m_ActivePayLinesCount; lineIndex ++) {
			List<int> wonIndexes = new List<int>();
			List<CSymbolFruitsAndStars> wonSymbols = new List<CSymbolFruitsAndStars>();
			List<int> wildWonIndexes = new List<int>();
			List<CSymbolFruitsAndStars> wildWonSymbols = new List<CSymbolFruitsAndStars>();

			Vector2[] lineCoords = PayLinesConfig.GetLineCells(lineIndex);
			// Right to left starts at the last cell of the line and walks backward.
			int baseCoordIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? lineCoords.Length - 1 : 0;
			bool isContainsWild = false;

			CSymbolFruitsAndStars baseSymbol = m_Symbols[(int)lineCoords[baseCoordIndex].x, (int)lineCoords[baseCoordIndex].y];
			ESymbolTypeFruitsAndStars winSymbolType = baseSymbol.GetSymbolType();
			// If the line starts on a wild, the type stays open, and the first non-wild symbol
			// sets it.
			ESymbolTypeFruitsAndStars prevSymbolType = winSymbolType != ESymbolTypeFruitsAndStars.ST_WILD ? winSymbolType : ESymbolTypeFruitsAndStars.ST_INVALID;

			wonIndexes.Add(baseCoordIndex);
			wonSymbols.Add(baseSymbol);

			if (winSymbolType == ESymbolTypeFruitsAndStars.ST_WILD) {
				wildWonIndexes.Add(baseCoordIndex);
				wildWonSymbols.Add(baseSymbol);
				isContainsWild = true;
			}

			for (int cellIndex = 1; cellIndex < lineCoords.Length; cellIndex ++)
			{
				int coordIndex = (CheckType == ECheckPayLinesType.CPT_RightToLeft) ? baseCoordIndex - cellIndex : cellIndex;
				CSymbolFruitsAndStars symbol = m_Symbols[(int)lineCoords[coordIndex].x, (int)lineCoords[coordIndex].y];
				ESymbolTypeFruitsAndStars currntSymbolType = symbol.GetSymbolType();

				// A scatter ends a line, and so does a non-wild symbol that differs from the type
				// so far. For example A W A B gives the run A W A, three cells with a wild in it.
				if (currntSymbolType == ESymbolTypeFruitsAndStars.ST_SCATTER ||
				    prevSymbolType == ESymbolTypeFruitsAndStars.ST_SCATTER ||
				    (prevSymbolType != ESymbolTypeFruitsAndStars.ST_INVALID && prevSymbolType != currntSymbolType && currntSymbolType != ESymbolTypeFruitsAndStars.ST_WILD))
					break;

				if (currntSymbolType != ESymbolTypeFruitsAndStars.ST_WILD) {
					prevSymbolType = currntSymbolType;
					baseSymbol = symbol;
				}
				else {
					isContainsWild = true;
				}
				wonIndexes.Add(coordIndex);
				wonSymbols.Add(symbol);

				// Tracks a run of consecutive wilds from the start of the line. Any non-wild cell
				// empties it for good, so a line reading W W A ends with no wild run.
				if (wildWonIndexes.Count == cellIndex && currntSymbolType == ESymbolTypeFruitsAndStars.ST_WILD) {
					wildWonIndexes.Add(coordIndex);
					wildWonSymbols.Add(symbol);
				}
				else {
					wildWonIndexes.Clear();
					wildWonSymbols.Clear();
				}
				
				winSymbolType = currntSymbolType;
			}
			int baseWinCount = wonIndexes.Count;
			int wildWinCount = wildWonIndexes.Count;
			// With no wild run, the wild test requires ReelsCount wilds, which a count of zero
			// cannot meet.
			int wildMinSize = ReelsCount;
			if (wildWinCount > 0) {
				wildMinSize = wildWonSymbols[0].GetMinSize();
			}

			if (baseWinCount >= baseSymbol.GetMinSize() || wildWinCount >= wildMinSize)
			{
				// Any wild in the run doubles the base pay. For example a cost of 10, bet 2, a
				// wild and a bonus round give 10 × 2 × 2 × 3 = 120.
				int rxMul = isContainsWild ? 2 : 1;
				int baseWinSum = baseSymbol.GetCost(baseWinCount) * GetBet() * rxMul * winMultiplier;
				int wildWinSum = 0;
				if (wildWinCount > 0)
				{
					wildWinSum = wildWonSymbols[0].GetCost(wildWinCount) * GetBet() * winMultiplier;
				}
				// Only the larger of the base pay and the wild-only pay is kept; a tie goes to the
				// wild run.
				if (baseWinSum > wildWinSum)
				{
					float showTime = WonEffectTime;
					EWonType wonType = EWonType.WT_BASE;
					// The clip lists are indexed by the symbol type's int value, so each list
					// needs an entry for every type that can win.
					AudioClip clip = IconsWonShort[(int)baseSymbol.GetSymbolType()];
					if (baseWinCount > ShortWonEffectIconCount && baseWinCount < ExtraWonEffectIconCount)
					{
						showTime = WonEffectTime;
						wonType = EWonType.WT_BASE;
						clip = IconsWonMiddle[(int)baseSymbol.GetSymbolType()];
					}
					else if (baseWinCount >= ExtraWonEffectIconCount)
					{
						showTime = ExtraWonEffectTime;
						wonType = EWonType.WT_EXTRA;
						clip = IconsWonLong[(int)baseSymbol.GetSymbolType()];
					}

					// Only the first recorded win dims the grid; see SetGreyscaleIconMode.
					SetGreyscaleIconMode();

					foreach (CSymbolFruitsAndStars symbol in wonSymbols)
					{
						symbol.ShowWonEffect(wonType);
					}
					m_WonLines.Add(new CWonLineFruitsAndStars(baseWinSum, m_PayLines[lineIndex], wonIndexes, wonSymbols, showTime, wonType, m_Audio, clip));
					m_WinSum += baseWinSum;
				}
				else
				{
					SetGreyscaleIconMode();
					AudioClip clip = IconsWonShort[(int)ESymbolTypeFruitsAndStars.ST_WILD];
					if (wildWinCount > ShortWonEffectIconCount && wildWinCount < ExtraWonEffectIconCount)
					{
						clip = IconsWonMiddle[(int)ESymbolTypeFruitsAndStars.ST_WILD];
					}
					else if (wildWinCount >= ExtraWonEffectIconCount)
					{
						clip = IconsWonLong[(int)ESymbolTypeFruitsAndStars.ST_WILD];
					}
					// Every symbol in the run is highlighted, but the recorded line keeps only the
					// leading wilds and their pay.
					foreach (CSymbolFruitsAndStars symbol in wonSymbols)
					{
						symbol.ShowWonEffect(EWonType.WT_BASE);
					}
					m_WonLines.Add(new CWonLineFruitsAndStars(wildWinSum, m_PayLines[lineIndex], wildWonIndexes, wildWonSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, clip));
					m_WinSum += wildWinSum;
				}
			}
		}

		// Scatters count anywhere on the grid, not per line, and their indexes simply run from 0
		// to n - 1.
		List<Vector2> scatterCoords = new List<Vector2>();
		List<int> wonScatterIndex = new List<int>();
		List<CSymbolFruitsAndStars> wonScatterSymbols = new List<CSymbolFruitsAndStars>();
		int scatterCount = 0;
		for (int reelIndex = 0; reelIndex < ReelsCount; reelIndex ++) {
			for (int symIndex = 0; symIndex < SymbolsCount; symIndex++) {
				CSymbolFruitsAndStars symbol = m_Symbols[reelIndex, symIndex];
				if (symbol.GetSymbolType() == ESymbolTypeFruitsAndStars.ST_SCATTER)
				{
					scatterCoords.Add(new Vector2(reelIndex, symIndex));
					wonScatterSymbols.Add(symbol);
					wonScatterIndex.Add(scatterCount++);
				}
			}
		}
		if (wonScatterSymbols.Count > 0 && wonScatterSymbols[0].GetMinSize() <= scatterCount) {

			SetGreyscaleIconMode();
			
			CPayLine scatterLine = CreateScatterLine(scatterCoords);
			// Scatter pay uses the total bet across lines. For example a cost of 5, bet 2 and 10
			// lines give 100.
			int scatterWinSum = wonScatterSymbols[0].GetCost(scatterCount) * GetBet() * m_ActivePayLinesCount * winMultiplier;
			AudioClip clip = scatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;

			// Three or more scatters use WT_SCATTER and the long clip, without highlighting the
			// symbols here. Fewer use WT_BASE and highlight them directly.
			if (scatterCount >= 3) {
				m_WonLines.Add(new CWonLineFruitsAndStars(scatterWinSum, scatterLine, wonScatterIndex, wonScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, clip));
			} else {
				m_WonLines.Add(new CWonLineFruitsAndStars(scatterWinSum, scatterLine, wonScatterIndex, wonScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, clip));
				foreach (CSymbolFruitsAndStars symbol in wonScatterSymbols) {
					symbol.ShowWonEffect(EWonType.WT_BASE);
				}
			}
			
			m_WinSum += scatterWinSum;
		}
		WinText.text = m_WinSum.ToString();
		SetTournamentsWin(m_WinSum);

		SavePlayerStates();

		// If CheckCredits ends the game, none of the buttons below are enabled again.
		if (m_IsTournamentActive == false)		
		{
			if (!CheckCredits()) return;			
		}

		if (m_IsBonusGameActive) {
			m_BonusGame.SetWinText(m_WinSum);
		}

		// In a tournament, a spin with no win may be the last one.
		if (m_WonLines.Count == 0)
		{
			if (!CheckTournamentsGame())
				return;
		}

		if (!m_IsAutoSpin) {
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive(false);
		}

		if (m_WonLines.Count > 0) {
			if (!m_IsAutoSpin)
			{
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}
			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();
		} else {

			// With no win, a bonus round moves to its next spin or finishes, and auto spin takes
			// the zero win and spins again after AutoSpinTimeout.
			if (m_IsBonusGameActive) {
				float deltaTime = CheckBonusGameIcon();

                StartCoroutine(DelayAction(deltaTime, () => {
                    OnBonusEffectFinished();
                }));
			} else if (m_IsAutoSpin) {
                TakeWin();

                StartCoroutine(DelayAction(AutoSpinTimeout, () => {
                    StartSpin();
                }));
			}
		}
	}

	/// <summary>
	/// Greys the whole grid only before the first win line is recorded, so it happens once per
	/// scoring pass. The winning symbols then get their own effect.
	/// </summary>
	private void SetGreyscaleIconMode() {
		if (m_CheatEffectType != EEffectType.ET_Grayscale)
			return;
		if (m_WonLines.Count != 0)
			return;
		
		CSymbolFruitsAndStars[,] symbols = m_Symbols;
		int ReelsCount = symbols.GetLength(0);
		int SymbolsCount = symbols.GetLength(1);

		for(int i = 0; i < ReelsCount; i++)
		{
			for(int j = 0; j < SymbolsCount; j++)
			{
				CSymbolFruitsAndStars symbol = symbols[i, j];
				if (symbol != null) {
					symbol.SetGrayScaleMode();
				}
			}
		}
	}

	/// <summary>
	/// Starts the highlight cycle at the first line and pauses the bonus background music until the
	/// cycle ends.
	/// </summary>
	private void ShowAllWonEffects() {
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0.0f;
		m_WonLinesIndex = 0;
		if (m_IsBonusGameActive)
			m_BonusBackAudio.Pause();
		ShowWonEffect();
	}

	/// <summary>
	/// Stops sound, restores the colour of every line label and symbol, and hides each recorded
	/// win. Grid cells can still be null before the first spin completes.
	/// </summary>
	private void HideAllWonEffects() {
		if (m_Audio.isPlaying)
			m_Audio.Stop();

		foreach (CPayLine line in m_PayLines) {
			line.HideOutLines();
			line.SetLabelBaseColor();
		}
		CSymbolFruitsAndStars[,] symbols = m_Symbols;
		int ReelsCount = symbols.GetLength(0);
		int SymbolsCount = symbols.GetLength(1);

		for (int i = 0; i < ReelsCount; i++) {
			for (int j = 0; j < SymbolsCount; j++) {
				CSymbolFruitsAndStars symbol = symbols[i, j];
				if (symbol != null) {
					symbol.SetBaseColor();
					symbol.HideWonEffect();
				}
			}
		}

		if (m_WonLines == null)
			return;

		foreach (CWonLineFruitsAndStars wonLine in  m_WonLines) {
			wonLine.HideWonEffect(false);
		}
	}

	/// <summary>
	/// Uses the line's own show time on the first pass and WonEffectShowSecondTime afterward.
	/// Before a scatter line shows, every symbol's effect is cleared. m_WonLinesIndex must be
	/// within m_WonLines.
	/// </summary>
	private void ShowWonEffect() {
		SetDarkColor();
		CWonLineFruitsAndStars wonLine = m_WonLines[m_WonLinesIndex];
		m_EffectTimeout = m_IsWonEffectShowFirstTime ? wonLine.GetShowTime() : WonEffectShowSecondTime;

		if (wonLine.IsScatter()) {
			CSymbolFruitsAndStars[,] symbols = m_Symbols;
			int ReelsCount = symbols.GetLength(0);
			int SymbolsCount = symbols.GetLength(1);
			for (int i = 0; i < ReelsCount; i++) {
				for (int j = 0; j < SymbolsCount; j++) {
					symbols[i, j].HideWonEffect();
				}
			}
		}

		wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}

    /// <summary>
    /// Hides the current line and moves to the next one. After the last line it decides the next
    /// step: start or extend the bonus, continue the bonus, auto spin, or repeat the cycle.
    /// </summary>
    private void HideWonEffect() {
        m_WonEffectTime = 0.0f;
        // Read before the index moves, so it describes the line that just finished. Scatter wins
        // are added after every pay line, so when present they are shown last.
        bool isScattedLine = m_WonLines[m_WonLinesIndex].IsScatter() && IsScatterSupported;
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex ++;

        if (m_WonLinesIndex < m_WonLines.Count) {
            ShowWonEffect();
        } else {
            m_IsWonEffectEnabled = false;

            // True only at the end of the first pass, so the take and risk blinking starts once
            // and not on every repeat.
            bool isWaitEnabled = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            
            foreach (CPayLine line in m_PayLines) {
                line.HideOutLines();
                line.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive) {
                m_BonusBackAudio.Play();
            }

            // A finished scatter line opens the bonus panel with BonusSpinCount free spins, or
            // adds that many to the spins left.
            if (isScattedLine) {
                SetDarkColor();

                if (!m_IsBonusGameActive) {
                    m_BonusSpinCount = BonusSpinCount;
                } else {
                    m_BonusSpinCount += BonusSpinCount;
                }

                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

                if (m_IsTournamentActive && !m_IsBonusGameActive) {
                    m_TournamentGame.SetUIVisible(false, true);
                }

                m_IsBonusGameActive = true;
                SavePlayerStates();
            } else if (m_IsBonusGameActive) {
                float deltaTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(deltaTime, () => {
                    OnBonusEffectFinished();
                }));
            } else if (m_IsAutoSpin) {
                TakeWin();

                if (CheckTournamentsGame()) {
                    StartCoroutine(DelayAction(AutoSpinTimeout, () => {
                        StartSpin();
                    }));
                }
            } else {
                // In manual play the highlights keep cycling until the player takes or risks the
                // win.
                ShowAllWonEffects();
                if (isWaitEnabled) {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

	
	/// <summary>
	/// Pay line labels are always darkened. Symbols are darkened only under ET_DarkColor.
	/// </summary>
	private void SetDarkColor() {
		if (m_CheatEffectType == EEffectType.ET_DarkColor) {
			CSymbolFruitsAndStars[,] symbols = m_Symbols;
			int ReelsCount = symbols.GetLength(0);
			int SymbolsCount = symbols.GetLength(1);

			for(int i = 0; i < ReelsCount; i++)
			{
				for(int j = 0; j < SymbolsCount; j++)
				{
					symbols[i, j].SetDarkColor();
				}
			}
		}

		foreach (CPayLine line in m_PayLines) {
			line.SetLabelDarkColor();
		}
	}

	/// <summary>
	/// Opens the panel in its finished state and offers take and risk for the win gathered during
	/// the round.
	/// </summary>
	private void FinishBonusGame() {
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		m_BonusSpinCount = 0;
		TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// Waits in scaled time, then runs the callback. Stopping the coroutine before the wait ends
	/// skips the callback.
	/// </summary>
	private IEnumerator DelayAction(float _DeltaTime, Action _Callback) {
		yield return new WaitForSeconds(_DeltaTime);
		_Callback.Invoke();
	}

	/// <summary>
	/// Saves state and returns a zero delay, so callers wait zero seconds in DelayAction before
	/// their next step.
	/// </summary>
	private float CheckBonusGameIcon() {
		SavePlayerStates();
		return 0.0f;
	}

	/// <summary>
	/// Moves to the next bonus spin, or finishes the round when none are left.
	/// </summary>
	private void OnBonusEffectFinished() {
		if (m_BonusSpinCount <= 0) {
			FinishBonusGame();
		} else {
			StartSpin();
		}
	}

	private void PlayWaitingTakeWon() {
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}

	/// <summary>
	/// Every PlayWaitingEffectTime seconds, schedules four sprite swaps at 0, 0.5, 1.0 and 1.5 s,
	/// alternating take and risk, then schedules itself again. Only the rescheduling coroutine is
	/// kept in m_WaitingEffect.
	/// </summary>
	private void PlayWaitingEffect() {
        if (m_IsWaitingEnabled) {
            float deltaTime = 0.0f;
            for (int i = 0, iCount = 4; i < iCount; i++) {
                deltaTime = (PlayWaitingEffectTime / iCount) * i;
                bool isTakeEnabled = i % 2 == 0;
                StartCoroutine(DelayAction(deltaTime, () => {
                    SetTakeRiskButtonSprite(isTakeEnabled, !isTakeEnabled);
                }));
            }
            m_Audio.PlayOneShot(WaitingTakeWon);
            
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, ()=> {
                PlayWaitingEffect();
            }));
        }
    }

	/// <summary>
	/// Sprites are reset while the flag is still true, because SetTakeRiskButtonSprite does nothing
	/// once it is false. Swaps already scheduled still run, but that same check makes them do
	/// nothing.
	/// </summary>
	private void StopWaitingEfect() {
		SetTakeRiskButtonSprite(true, true);
		if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
		m_IsWaitingEnabled = false;
	}

	private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled) {
		if (m_IsWaitingEnabled) {
			TakeButton.image.sprite = !_IsTakeEnabled ? TakeButtonDisabledSprite : TakeButtonEnabledSprite;
			RiskButton.image.sprite = !_IsRiskEnabled ? RiskButtonDisabledSprite : RiskButtonEnabledSprite;
		}
	}

	/// <summary>
	/// Outside a tournament, bonus state goes to ObscuredPrefs and lines, bet, win and credits go
	/// to UserManager. A tournament keeps its own copy.
	/// </summary>
	public override void SavePlayerStates() {
		if (m_IsTournamentActive == false)
		{
			ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
			ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
			ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);
			ObscuredPrefs.Save();

			UserManager.Instance.SetLinesCount((int)m_ActivePayLinesCount);
			UserManager.Instance.SetBetIndex((int)m_BetLineIndex);
			UserManager.Instance.SetWinSum((int)m_WinSum);

			UserManager.Instance.SaveUserStates(m_Credits);
		}
		else
		{
			m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
		}
	}

	/// <summary>
	/// The line count always starts at UserManager.MaxLines, whatever count was saved. A tournament
	/// starts from DefaultCredits and bet index 0, with its bet and bonus state taken from the
	/// current tournament.
	/// </summary>
	private void LoadPlayerStates() {
		
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
		if (m_IsTournamentActive == false)
		{
			m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
			m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
			m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && ObscuredPrefs.GetBool("IsBonusGameActive");
			m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
			m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
		}
		else
		{
			var CurrentTournament = UserManager.Instance.GetCurrentTournament();

			m_Credits = DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = 0;
			m_TournamentBet = CurrentTournament.m_Bet;
			m_WinSum = CurrentTournament.m_WinSum;
			m_IsBonusGameActive = CurrentTournament.m_IsBonusGameActive;
			m_BonusIconType = CurrentTournament.m_BonusIconType;
			m_BonusSpinCount = CurrentTournament.m_BonusSpinCount;

			m_TournamentGame.LoadPlayerStates(CurrentTournament.m_ID, CurrentTournament.m_Score, CurrentTournament.m_SpinCount, CurrentTournament.m_TimeLeft);
		}
	}

	private void TryShowVideoAds() {
		if (m_WasBonusGamePlaing) {
			m_WasBonusGamePlaing = false;
			if (m_AdsSystem != null)
				m_AdsSystem.ShowVideo();
		}
	}

	/// <summary>
	/// Returns true and restarts the cooldown; any other click within ButtonDisabledTime returns
	/// false.
	/// </summary>
	private bool IsButtonClickEnabled() {
		if (m_ButtonDisabledTimeout < ButtonDisabledTime) {
			return false;
		}
		m_ButtonDisabledTimeout = 0;
		return true;
	}

	private void SetTournamentsWin(int _Win) {
		if (m_IsTournamentActive == true)
		{
			m_TournamentGame.SetWin(_Win);
		}
	}

	private void AddTournamentsScore(int _Score) {
		if (m_IsTournamentActive == true)
		{
			m_TournamentGame.AddScore(_Score);
		}
	}

	/// <summary>
	/// When a tournament can no longer continue outside a bonus round, this stops auto spin, shows
	/// game over and returns false.
	/// </summary>
	private bool CheckTournamentsGame() {
		if (m_IsTournamentActive == true && m_IsBonusGameActive == false)
		{
			if (m_TournamentGame.CanContinueGame() == false) 
			{
				m_IsAutoSpin = false;
				GameOver();
				return false;
			}
		}
		return true;
	}

	public override void OnTournamentTimeFinushed() {
		// Acts only when idle: no win lines pending display (the index has reached the count, as
		// with an empty list), no symbols moving and no bonus round running.
		if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && m_IsBonusGameActive == false) {
			CheckTournamentsGame();
		}
	}
}
