/*
 * Runs one slot machine scene. It loads saved or tournament state, sets up a base and a bonus reel
 * set and the pay lines, then drives each spin from StartSpin through the reels' callbacks
 * OnSymbolFinished and OnSymbolStopped to CheckPayLines, which scores the lines and the wild
 * symbols counted across the grid, adding to m_WinSum. Update then times the winning lines one by
 * one through ShowWonEffect and HideWonEffect. When that cycle ends, the code starts or extends
 * the bonus game, runs the bonus icon sequence, auto-spins again, or waits for the player to take
 * the win or risk it. Credits, bet, lines, win and bonus state are written back by
 * SavePlayerStates after most changes, and many delayed steps run as DelayAction coroutines whose
 * order is set by the delays passed in.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

/// <summary>
/// Start reads this AudioSource into m_Audio, which plays the reel, win, risk and waiting sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachinePoseidonsTreasures : CSlotMachineBase
{
	/// <summary>
	/// Static, so every instance shares it; CoordToPos and the label offset methods scale grid
	/// coordinates by it.
	/// </summary>
	public static Vector2 CellSize = new Vector2(1.42f, 1.28f);// размер ячейки для иконок
	/// <summary>
	/// The label offset methods divide the cell height by this: 1.28 / 5 gives steps of 0.256.
	/// </summary>
	public static int LabelOnSymbol = 5; // количество выводимых символов на иконке

	/// <summary>
	/// Besides the scan direction of pay lines, this sets the order in which reels start and which
	/// reels count as still to stop in OnSymbolFinished.
	/// </summary>
	public ECheckPayLinesType CheckType; // направление подсчета выиграша (js справа и налево; sj с лева на право)
	/// <summary>
	/// Used as an index into BetLineConfig, and only when no "BetIndex" key is stored.
	/// </summary>
	public int DefaultBetIndex = 0; // стоимость одной линии

	/// <summary>
	/// Used when no "Credits" key is stored, and always in tournament mode.
	/// </summary>
	public int DefaultCredits = 1000; // кол-во кредитов при первом запуске игры
	/// <summary>
	/// InitReels reads entries 0 to ReelsCount - 1 of this array and of BonusReel.
	/// </summary>
	public CReelPoseidonsTreasures[] BaseReel; // cтолбцы слота
	public CReelPoseidonsTreasures[] BonusReel; // cтолбцы слота
	/// <summary>
	/// Template instantiated once per configured pay line and once more for each scatter win.
	/// </summary>
	public CPayLine PayLineBase; // линия выигрыша
	public CPayLineConfig PayLinesConfig; // конфиг настроек линий выигрыша
	public CMenuInfo m_MenuInfo; // панель настроек
	
	public float SpinSpeed = 0.5f; // скорость прокручивания столбцов слота
	public float SpinTime = 2f; // продолжительность проручивания столбцов слота по времени
	/// <summary>
	/// Speed and time for the longer spin given to the remaining reels after two wild symbols land.
	/// </summary>
	public float ScatterSpinSpeed = 0.7f;
	public float ScatterSpinTime = 1.5f;
	/// <summary>
	/// Start overwrites both bounds from UserManager. Random.Range with ints excludes the upper
	/// bound, so -5 and 5 give offsets from -5 to 4.
	/// </summary>
	public int RandMin = -5; // диапазон рандома для определения усколько будет прокручиваться столбец вроматив времени
	public int RandMax = 5;
	/// <summary>
	/// A percentage: each bonus-game reel draws 0 to 99 and may show a scatter only if the draw is
	/// below this. Start overwrites it from UserManager.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;
	/// <summary>
	/// StartSpin passes ReelDelayTime * i to the i-th reel in start order, so with 0.4 the fifth
	/// reel gets 1.6 s.
	/// </summary>
	public float ReelDelayTime = 0.4f; // время задержки музыки остановки слота

	// UI

	public Image BaseUIPanelImage; // панель биты
	public Text LinesText; //текст количества активных линий
	public Text CreditsText; // текст количества кредитов
	public Text BetText; // текст количества биты
	public Text BetLineText; // текст для биты
	public Text WinText; // текст суммы выигрыша
	public Button InfoButton; // кнопка для открытия панели настроек
	public Button AutoButton; // кнопка авто спина
	public Button StopAutoButton; // кнопка для остановки авто спина
	public Button RiskButton; // кнопка для входа в риск игру
	public Button CloseRiskButton; // кнопка для выхода из риск игры
	public Button DecBetLineButton; // кнопка для уменьшения биты линии
	public Button IncBetLineButton; // кнопка для увелечения биты линии
	public Button DecLinesButton; // кнопка для уменьшения активных лиий
	public Button IncLinesButton; // кнопка для увелечения активных линий
	public Button TakeButton; // кнопка для сбора выигрыша
	public Button SpinButton; // кнопка для запуска слота
	public Button StopSpinButton; // остановка слота

	public Sprite TakeButtonEnabledSprite;
	public Sprite TakeButtonDisabledSprite;
	public Sprite RiskButtonEnabledSprite;
	public Sprite RiskButtonDisabledSprite;

	/// <summary>
	/// Seconds after a manual base spin starts before Update shows StopSpinButton.
	/// </summary>
	public float ShowStopSpinButtonTimeOut = 1.6f;

	/// <summary>
	/// Bonus spins granted when a scatter win finishes its display; added to the remaining count on
	/// a retrigger.
	/// </summary>
	public int BonusSpinCount = 10;
	/// <summary>
	/// Bet per line for each index; SetBetLineIndex keeps m_BetLineIndex within 0 to Length - 1.
	/// </summary>
	public int[] BetLineConfig; // доступные биты линий

	/// <summary>
	/// Step between two symbol conversions in CheckBonusGameIcon.
	/// </summary>
	public float BonusSetingIconTimeout = 0.25f;
	/// <summary>
	/// Step between the bonus-line displays in CheckBonusGameIcon, and the extra wait before each
	/// of them is hidden.
	/// </summary>
	public float BonusPlayEffectTimeout = 0.3f;
	/// <summary>
	/// Delay before the next auto spin is started.
	/// </summary>
	public float AutoSpinTimeout = 0.5f;
	/// <summary>
	/// The exit methods start the BackClose clip, then load the next scene only after this delay.
	/// </summary>
	public float ExitTimeout = 1f;

	public CBonusGamePoseidonsTreasures m_BonusGame;
	public CRiskGamePoseidonsTreasures m_RiskGame;

	// SOUNDS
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
	/// OnSymbolFinished plays Scatters[m_ScatterCount - 1], so the list needs an entry for each
	/// scatter count that can reach the clip.
	/// </summary>
	public List<AudioClip> Scatters;

	/// <summary>
	/// Indexed by the winning symbol type cast to int; entry 0 is also played for wild-line wins.
	/// </summary>
	public List<AudioClip> IconsWonShort;
	public List<AudioClip> IconsWonLong;
	public AudioClip IconsWonScatter;
	public AudioClip IconsWonBonus;
	public AudioClip IconsSetBonus;

	public AudioClip RiskWon;
	public AudioClip RiskLost;
	public AudioClip WaitingTakeWon;

	/// <summary>
	/// Its AudioSource is paused while wins are shown in the bonus game and played again after the
	/// display cycle.
	/// </summary>
	public GameObject BonusBackgroundGroup;

	/// <summary>
	/// Optional; every use is null-checked.
	/// </summary>
	public CAdsSystem m_AdsSystem;

	/// <summary>
	/// Lines with at least this many symbols use WT_EXTRA, ExtraWonEffectTime and the long clip.
	/// </summary>
	private int ExtraWonEffectIconCount = 5;
	/// <summary>
	/// Minimum gap between accepted button clicks, measured with m_ButtonDisabledTimeout.
	/// </summary>
	private float ButtonDisabledTime = 0.3f;
	/// <summary>
	/// Time per line on every display pass after the first.
	/// </summary>
	private float WonEffectShowSecondTime = 1f;

	private float WonEffectTime = 2f;
	private float ExtraWonEffectTime = 4f;
	/// <summary>
	/// Display time of the scatter line on the first pass.
	/// </summary>
	private float ScatterEffectTime = 6f;
	/// <summary>
	/// True for the first pass after CheckPayLines; HideWonEffect clears it once that pass ends.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;

	private ObscuredInt m_Credits = 0;
	private ObscuredInt m_BetLineIndex = 0;
	private ObscuredInt m_ActivePayLinesCount = 0;
	private ObscuredInt m_WinSum = 0;
	private ObscuredBool m_IsBonusGameActive = false;
	/// <summary>
	/// Stored as int so it can be saved with SetInt; -1 is the value loaded when no key is stored.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;
	private ObscuredInt m_BonusSpinCount = 0;

	/// <summary>
	/// Length of one blink cycle of the Take and Risk buttons, split into four sprite steps.
	/// </summary>
	private float PlayWaitingEffectTime = 2.0f;
	/// <summary>
	/// Never reassigned in this class, so the grayscale and dark-colour branches that test it
	/// always run.
	/// </summary>
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

	public GameObject DebugPanel;

	/// <summary>
	/// Points to m_Reels_Base or m_Reels_Bonus; SetCurrentReel switches it, and spins and stops
	/// only touch this set.
	/// </summary>
	private CReelPoseidonsTreasures[] m_Reels; // все столбцы слота
	private CReelPoseidonsTreasures[] m_Reels_Base; // базовое поле стлота
	private CReelPoseidonsTreasures[] m_Reels_Bonus; // бонус поле слота

	private CPayLine[] m_PayLines; // все линии выигрыша
	/// <summary>
	/// Visible grid indexed [reel, row], filled by OnSymbolFinished as symbols land; all scoring
	/// reads it.
	/// </summary>
	private CSymbolPoseidonsTreasures[,] m_Symbols;

	/// <summary>
	/// Sum of the reels' StartSpin return values, decremented by OnSymbolStopped. Zero or less
	/// means the reels are idle, which UpdateBetLineControls and OnTournamentTimeFinushed test.
	/// </summary>
	private int m_SpinedSymbolsCount; // кол-во остановленных иконок после слота
	/// <summary>
	/// Per reel, how many visible symbols have landed this spin; reset in StartSpin.
	/// </summary>
	private int[] m_SpinedReels;

	/// <summary>
	/// Per-row counters behind the alternating label offsets; zeroed in InitPayLines and advanced
	/// on each offset request.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets;
	private int[] m_RightLabelPositionYOffsets;
	
	private List<CWonLinePoseidonsTreasures> m_WonLines; // выигранные линии 
	/// <summary>
	/// Index of the won line currently on display.
	/// </summary>
	private int m_WonLinesIndex = 0;

	private bool m_IsWonEffectEnabled = false;
	/// <summary>
	/// Starts at 0, so clicks are refused until ButtonDisabledTime has passed after the scene
	/// starts.
	/// </summary>
	private float m_ButtonDisabledTimeout = 0f;

	private float m_WonEffectTime = 0;
	private float m_EffectTimeout = 0f;

	private bool m_CanShowStopSpinButton = false;
	private float m_ShowStopSpinButtonTime = 0f;

	private bool m_IsAutoSpin = false;
	/// <summary>
	/// Set when a bonus game finishes; TryShowVideoAds clears it and shows one video.
	/// </summary>
	private bool m_WasBonusGamePlaing = false;
	private bool m_IsRiskGameActive = false;

	/// <summary>
	/// Wild symbols landed during the current spin, counted in OnSymbolFinished.
	/// </summary>
	private int m_ScatterCount = 0;
	/// <summary>
	/// Lets the scatter spin extension run once per spin; StartSpin sets it, and the extension and
	/// StopSpin clear it.
	/// </summary>
	private bool m_CanContinueSpin = false;
	private bool m_IsWaitingEnabled = false;
	/// <summary>
	/// Only the self-rescheduling step of the blink loop is kept here, so StopWaitingEfect can stop
	/// that loop.
	/// </summary>
	private Coroutine m_WaitingEffect;

	private AudioSource m_Audio;
	private AudioSource m_BonusBackAudio;
	[HideInInspector] public AudioSource m_ButtonsAudio;

	public ObscuredBool m_IsTournamentActive = false;
	/// <summary>
	/// Replaces every BetLineConfig entry while a tournament runs; loaded from the tournament data.
	/// </summary>
	private int m_TournamentBet = 10;
	public CTournamentGame m_TournamentGame;

	void Start()
	{
		if (m_AdsSystem != null)
			m_AdsSystem.ShowBanners();

		// The screen is kept awake; vSync off and 10 fps hold during loading, and Init raises them
		// to vSync 1 and 40 fps at its end.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 10;

        // camareas
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        // Each camera is looked up by name, so all four objects must exist in the scene with these
        // names.
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;		

		//sound
		m_Audio = GetComponent<AudioSource>();
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

		// Values from UserManager replace the inspector values before InitReels and StartSpin use
		// them.
		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;

		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

		// The key must be set before LoadPlayerStates reads ObscuredPrefs and before any save.
		ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

		// Loading runs first because Init reads the bonus flag, spin count, win, bet and lines
		// that it restores.
		LoadPlayerStates ();

		Init ();
	}

	// инициализация slot машины
	private void Init()
	{
		// Pay lines come first because SetBaseGameControlsVisible and UpdateBetLineControls index
		// m_PayLines, and reels before the sub-games.
		InitPayLines ();
		InitReels ();
		InitSymbols ();

		m_BonusGame.Init (this);
		m_RiskGame.Init (this);
		m_TournamentGame.Init (this);
		m_MenuInfo.Init (this);

		SetBaseGameControlsVisible (!m_IsTournamentActive);

		// A saved bonus game with spins left resumes at once with a spin; with none left, the flag
		// is dropped and the base reels are shown.
		if (m_IsBonusGameActive)
		{
			if (m_BonusSpinCount > 0)
			{
				m_BonusGame.LoadGame ();
				StartSpin ();
			}
			else
			{
				m_IsBonusGameActive = false;
				SetCurrentReel (false);
			}
		}

		if (m_IsTournamentActive)
		{
			m_TournamentGame.StartGame ();
		}

		// A win still pending from an earlier session is added to credits at load outside the
		// bonus game.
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
		if (!m_IsBonusGameActive)
		{
			// CheckCredits may lower the bet or lines or end the game; it is skipped during the
			// bonus game because those spins cost nothing.
			CheckCredits();
		}

        // Created here, so CheckPayLines and the display methods must not run before Init.
        m_WonLines = new List<CWonLinePoseidonsTreasures>();
		m_IsAutoSpin = false;
		m_ScatterCount = 0;

		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}

	void Update()
	{
		// The timer grows only up to ButtonDisabledTime; IsButtonClickEnabled resets it to 0 when
		// it accepts a click.
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
			m_ButtonDisabledTimeout += Time.deltaTime;

		if (m_CanShowStopSpinButton == true)
		{
			m_ShowStopSpinButtonTime += Time.deltaTime;

			// After ShowStopSpinButtonTimeOut seconds, 1.6 by default, the stop button appears
			// once and the flag is cleared.
			if(m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
			{
				StopSpinButton.gameObject.SetActive(true);
				m_ShowStopSpinButtonTime = 0f;
				m_CanShowStopSpinButton = false;
			}
		}	

		if (m_IsWonEffectEnabled == true)
		{
			m_WonEffectTime += Time.deltaTime;

			// Each line stays up for m_EffectTimeout; HideWonEffect moves to the next line and
			// resets m_WonEffectTime.
			if(m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect();
			}
		}	
	}

	// запуск прокручивания столбцов
	public void StartSpin()
	{
		m_ScatterCount = 0;

		m_CanContinueSpin = true;

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		// Clears any win display left from the last spin before the reels move.
		HideAllWonEffects();

		// Bonus spins cost nothing and only lower the count; tournament spins go to
		// m_TournamentGame.Spin; base spins cost bet times lines, so bet 2 on 20 lines costs 40.
		if (m_IsBonusGameActive)
		{
			m_BonusSpinCount--;
			m_BonusGame.SetSpinCountText(m_BonusSpinCount);
		}
		else
        {
            if(m_IsTournamentActive)
            {
                m_TournamentGame.Spin();
            }
            else
            {
                m_Credits -= GetBet() * m_ActivePayLinesCount;
                CreditsText.text = m_Credits.ToString();
                m_WasBonusGamePlaing = false;
            }
        }

        SpinButton.interactable = false;

        // Only manual base spins get the delayed stop button and the auto button.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0f;
            AutoButton.gameObject.SetActive(true);
        }

		m_SpinedSymbolsCount = 0;

		int ReelsCount = m_Reels.Length;
        for (var i = 0; i < ReelsCount; i++)
        {
            // i is the start order, ReelIndex the reel. With right-to-left and five reels, i = 0
            // starts reel 4, so the growing delay follows the scan direction.
            var ReelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? ReelsCount - 1 - i : i;
            var SpinOffset = Random.Range(RandMin, RandMax);

	        if (m_IsBonusGameActive)
            {
				// Each reel draws on its own; when the draw fails, the reel changes its offset so
				// it lands without a scatter.
				bool IsScatterCreate = (Random.Range(0, 100) < ChanceGetScatterInBonusGame);

                if (!IsScatterCreate)
                {
                    SpinOffset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(SpinOffset);
                }
            }

            // Each reel returns how many stop callbacks it will send; OnSymbolStopped counts them
            // down to find the end of the spin.
            m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
            // Indexed by start order rather than by reel, but the loop covers every index, so all
            // counters are reset.
            m_SpinedReels[i] = 0;
        }

		UpdateBetLineControls ();
		// Saved after the cost is deducted and the bonus count lowered.
		SavePlayerStates();

        // In the bonus game the background group plays its own audio, so the spin sound is base
        // only.
        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
	}

	public void StopSpin()
	{
		// A manual stop ends the spin sound and clears m_CanContinueSpin, so no scatter spin
		// extension can start afterwards.
		m_Audio.Stop();

		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin = false;

		foreach (CReelPoseidonsTreasures Reel in m_Reels)
		{
			Reel.StopSpin();
		}
	}

	// скорость прокручивания барабанов
	public float GetSpinSpeed()
	{
		return SpinSpeed;
	}

	// размер ячейки в которой отображается иконка
	public Vector2 GetCellSize()
	{
		return CellSize;
	}

	// количество столбцов
	public int GetReelsCount()
	{
		return CSlotMachineBase.ReelsCount;
	}

	// сумма выигрыша
	public int GetWinSum()
	{
		return m_WinSum;
	}

	// выбранный бид
	public int GetBet()
    {
        return GetBetByIndex (m_BetLineIndex);
	}

    // выбранный бид
    public int GetBetByIndex(int BetIndex)
    {
        if(!m_IsTournamentActive)
        {
            return BetLineConfig [BetIndex];
        }

        return m_TournamentBet;
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

	public void SetBonusIconType(ESymbolTypePoseidonsTreasures _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}
	
	public ESymbolTypePoseidonsTreasures GetBonusIconType()
	{
		return (ESymbolTypePoseidonsTreasures)(int)m_BonusIconType;
	}

	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}

	// инициализация столбцов слота
	private void InitReels()
	{
		m_Reels_Base = new CReelPoseidonsTreasures[CSlotMachineBase.ReelsCount];
		m_Reels_Bonus = new CReelPoseidonsTreasures[CSlotMachineBase.ReelsCount];
		m_SpinedReels = new int[CSlotMachineBase.ReelsCount];

		for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
		{
			CReelPoseidonsTreasures Reel = BaseReel[i];
			Reel.Init (this, i);
			Reel.GetComponent<Transform> ().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));

			m_Reels_Base[i] = Reel;
		}

		for (int i = 0; i < CSlotMachineBase.ReelsCount; i++)
		{
			CReelPoseidonsTreasures Reel = BonusReel[i];
			Reel.Init (this, i);
			Reel.GetComponent<Transform> ().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));

			m_Reels_Bonus[i] = Reel;
		}

		SetCurrentReel (m_IsBonusGameActive);
	}

	/// <summary>
	/// Chooses the set that StartSpin and StopSpin act on and hides the other set's symbols.
	/// </summary>
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		if(IsBonusGameActive == false)
		{
			Debug.Log ("SET BASE REELS");

			m_Reels = m_Reels_Base;

			SetVisibleStatusReel (m_Reels_Base, true);
			SetVisibleStatusReel (m_Reels_Bonus, false);
		}
		else
		{
			Debug.Log ("SET BONUS REELS");

			m_Reels = m_Reels_Bonus;

			SetVisibleStatusReel (m_Reels_Base, false);
			SetVisibleStatusReel (m_Reels_Bonus, true);
		}

	}

	/// <summary>
	/// Only the symbols' game objects are switched; the reels themselves stay active.
	/// </summary>
	private void SetVisibleStatusReel(CReelPoseidonsTreasures[] ReelList, bool IsVisible)
	{
		foreach (CReelPoseidonsTreasures Reel in ReelList)
		{
			foreach (CSymbolPoseidonsTreasures Symbol in Reel.m_Symbols) {
				Symbol.gameObject.SetActive (IsVisible);
			}
		}
	}

	// инициализация линий
	private void InitPayLines()
	{
		m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
		m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];

		for (var i = 0; i < CSlotMachineBase.SymbolsCount; i++)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		var PayLinesCount = PayLinesConfig.GetLinesCount ();
		m_PayLines = new CPayLine[PayLinesCount];

		for (var i = 0; i < PayLinesCount; i++) 
		{
			var PayLine = Instantiate (PayLineBase);
			// The false argument marks a normal line; CreateScatterLine passes true.
			PayLine.Init (this, i, PayLinesCount, PayLinesConfig.GetLineColor (i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
			PayLine.GetComponent<Transform> ().SetParent(transform);

			m_PayLines[i] = PayLine;
		}
	}

	/// <summary>
	/// Builds a new line through the cells holding wild symbols each time a scatter wins; it takes
	/// index 0 and count 0 instead of a config slot.
	/// </summary>
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        var PayLine = Instantiate(PayLineBase);
        PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        PayLine.GetComponent<Transform>().SetParent(transform);

        return PayLine;
    }

	// инициализация массива для хранения иконок
	private void InitSymbols()
	{
		m_Symbols = new CSymbolPoseidonsTreasures[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
	}

    // событие завершения отображения символа на слоте
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolPoseidonsTreasures _Symbol)
	{
		if (_SymbolIndex >= 0 && _SymbolIndex < CSlotMachineBase.SymbolsCount)
		{	
			m_Symbols [_ReelIndex, _SymbolIndex] = _Symbol;
			m_SpinedReels[_ReelIndex]++;

			int ReelsCount = m_Reels.Length;

			// Wild symbols serve as scatters here, both for the sounds and for the spin extension.
			if (_Symbol.GetSymbolType() == ESymbolTypePoseidonsTreasures.ST_WILD)
			{
				m_ScatterCount++;
			}

			// Once all visible rows of this reel have landed, the reel is checked for a wild
			// symbol.
			if(m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
            {
                bool IsScatter = false;
                for (int i = 0; i < CSlotMachineBase.SymbolsCount; i++)
                {
	                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypePoseidonsTreasures.ST_WILD)
	                {
					    IsScatter = true;
					    break;
				    }
                }

				// Reels still to stop after this one. Left to right with five reels, reel 1 leaves
				// 3; right to left, reel 1 leaves 1.
				int ReelsLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex : ReelsCount - _ReelIndex - 1;
				// The scatter clip plays only if this reel shows a wild and three are still
				// reachable. With one wild and one reel left, 1 + 1 < 3 gives ReelStop; with two
				// wilds it plays Scatters[1].
				AudioClip PlayingClip = !IsScatter || m_ScatterCount + ReelsLeft < 3 ? ReelStop : Scatters[m_ScatterCount - 1];

				m_Audio.PlayOneShot(PlayingClip);

				// After two scatters, every reel still to stop spins longer, staggered by half
				// of ScatterSpinTime. With 1.5 s that is 1.5, 2.25 and 3.0 s. Clearing
				// m_CanContinueSpin limits this to once per spin, and StopSpin also clears it.
				if(m_CanContinueSpin == true && m_ScatterCount >= 2 && ReelsLeft > 0)
				{
					// The bonus spin sound replaces m_Audio once the stop clip has finished.
					StartCoroutine(DelayAction(PlayingClip.length, () => 
						{
							m_Audio.Stop();	
							m_Audio.PlayOneShot(ReelSpinBonus);
						}));	

					float StatDelayTime = ScatterSpinTime;

					for(int k = 1; k <= ReelsLeft; k++)
					{
						// k steps away from this reel in the scan direction, so the nearest
						// remaining reel gets the shortest delay.
						m_Reels[CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex - k : _ReelIndex + k].ContinueSpin(StatDelayTime, ScatterSpinSpeed);
						StatDelayTime += ScatterSpinTime / 2f;	
					}

					m_CanContinueSpin = false;
				}
			}
		}
	}

	// событие остановки барабанов
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolPoseidonsTreasures _Symbol)
	{
		m_SpinedSymbolsCount--;

		if (m_SpinedSymbolsCount <= 0)
		{	
			m_Audio.Stop();	

			// Scoring waits for the length of the stop clip, so the last stop sound finishes
			// first.
			StartCoroutine(DelayAction(ReelStop.length, () => 
				{
					CheckPayLines();
					StopSpinButton.gameObject.SetActive(false);
					m_CanShowStopSpinButton = false;					
				}));			
		}
	}

	/// <summary>
	/// Called when the bonus panel hides. A finished bonus saves a cleared flag, clears the bonus
	/// icon and marks an ad as due, then starts the Take and Risk blink.
	/// </summary>
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		bool IsActive = _IsBonusGameActive;

		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();

		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();
		m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypePoseidonsTreasures.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else
        {
			// While the bonus game was already running, the bonus icon sequence plays first and
			// the spin waits for its duration; otherwise the first bonus spin starts at once.
			if (IsActive == true)
			{
				float Delay = CheckBonusGameIcon();

				StartCoroutine(DelayAction(Delay, () => 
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

	public void OnRiskGameCardSelected()
	{
		// Both buttons stay off while a risk card is resolved; OnRiskGameFinished turns them back
		// on.
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	public void OnRiskGameFinished(ERiskResult _Result)
	{
        RiskButton.interactable = true;

		// A loss clears the win and leaves only the close button. A win doubles it, so 50 becomes
		// 100, and a dead heat keeps it. Either way Take is enabled.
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
	/// After the risk panel hides, the credits and tournament checks may end the game.
	/// </summary>
	public void OnRiskGameHided()
	{
		CheckCredits();
		CheckTournamentsGame();
	}

    public override void ExitToLobby()
    {
		m_ButtonsAudio.PlayOneShot(BackClose);
		
		// Ads are shut down inside the delayed callback, just before the scene changes.
		StartCoroutine(DelayAction(ExitTimeout, () =>
		{     
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();

			SceneManager.LoadScene("Lobby");
		}));
    }

    public override void ExitToFreeCredits()
    {
		m_ButtonsAudio.PlayOneShot(BackClose);
		
		StartCoroutine(DelayAction(ExitTimeout, () =>
		{     		
			if (m_AdsSystem != null)
				m_AdsSystem.Shutdown();
				
			// The return scene is recorded in UserManager before switching.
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
				m_AdsSystem.Shutdown();

			SceneManager.LoadScene("TournamentsMenu");
		}));
    }

	/// <summary>
	/// SetActivePayLinesCount applies the bounds and the click gap, so steps outside 1 to the line
	/// count are ignored.
	/// </summary>
	public void IncActivePayLines()
	{
		SetActivePayLinesCount(m_ActivePayLinesCount + 1);
	}

	public void DecActivePayLines()
	{
		SetActivePayLinesCount(m_ActivePayLinesCount - 1);
	}

	/// <summary>
	/// SetBetLineIndex ignores indices outside BetLineConfig.
	/// </summary>
	public void IncBetLine()
	{
		SetBetLineIndex(m_BetLineIndex + 1);
	}

	public void DecBetLine()
	{
		SetBetLineIndex(m_BetLineIndex - 1);
	}

	/// <summary>
	/// Forces the bonus panel with one spin. ShowPanel gets the flag as it was before being set to
	/// true, and the tournament UI is hidden only on a fresh entry.
	/// </summary>
	public void OnCheatBonusButtonClick()
	{
		m_BonusSpinCount = 1;
		m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

		if(m_IsTournamentActive && !m_IsBonusGameActive)
			m_TournamentGame.SetUIVisible(false, true);

		m_IsBonusGameActive = true;
	}

	public void OnCheatSwitchEffectButtonClick()
	{
		if(DebugPanel.activeSelf == true)
			DebugPanel.SetActive(false);
		else
			DebugPanel.SetActive(true);
	}

	public void OnInfoButtonClick()
	{
		if(IsButtonClickEnabled())
		{
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();

			// TryUpdateMenuInfo follows ShowInfoMenu and does nothing unless the menu is active
			// and enabled.
			m_MenuInfo.ShowInfoMenu();
			TryUpdateMenuInfo();
			
			m_ButtonsAudio.PlayOneShot(InfoClose);
		}
	}

	/// <summary>
	/// No spin starts here. The auto button is shown during manual spins, and the flag takes effect
	/// when CheckPayLines or HideWonEffect finishes that spin.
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

	public void OnStopAutoButtonClick()
	{
		if(IsButtonClickEnabled())
		{
			m_IsAutoSpin = false;

			// If wins are still on display, the Take, Risk and Spin controls that auto mode
			// skipped are restored.
			if (!m_IsWonEffectEnabled)
			{
				AutoButton.gameObject.SetActive(true);
			}
			else
			{
				AutoButton.gameObject.SetActive(false);
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
				SpinButton.interactable = true;
			}

			StopAutoButton.gameObject.SetActive(false);

			m_ButtonsAudio.PlayOneShot(AutoStop);
		}
	}

	public void OnTakeButtonClick()
	{
		if(IsButtonClickEnabled())
        {
			// An open risk game is closed first, so its panel and buttons reset before the win is
			// credited.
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
	/// Unlike the other buttons, this skips the click gap check.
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

	// забрать выигрыш и добавить кредиит к общей сумме
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

		m_Credits += m_WinSum;

		if(m_WinSum > 0)
        {
            m_Audio.PlayOneShot(TakeWon);
		    CreditsText.text = m_Credits.ToString ();
		    AddTournamentsScore(m_WinSum);

		    m_WinSum = 0;
		    WinText.text = m_WinSum.ToString();
		    SetTournamentsWin(m_WinSum);

			SavePlayerStates();
        }

		CheckCredits();
		CheckTournamentsGame();
    }

	// проверка количества кредитов
	private bool CheckCredits()
	{
		// In a tournament the bet and lines are never cut and the game never ends here.
		if(m_IsTournamentActive == true)
			return true;

		bool IsActiveLinesCorrect = false;
		// The pending win counts toward what can be afforded.
		int RealCredits = m_Credits + m_WinSum;

		// The bet index steps down to the highest bet whose cost on the current lines fits credits
		// plus the pending win. If none fits, index 0 is taken. For example, with bets {1, 2, 5},
		// index 2, 20 lines and 30 credits: 100 and 40 don't fit, and 20 does, so the index
		// becomes 0.
		for (var i = m_BetLineIndex; i >= 0; i--)
        {
            if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= RealCredits)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Lines step down from the current count to the highest count the bet covers. Bet 1, 20
        // lines and 7 credits give 7 lines. If not even one line fits, or the count is already 0,
        // the game ends.
        for (var i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= RealCredits)
            {
                m_ActivePayLinesCount = i;
                IsActiveLinesCorrect = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (!IsActiveLinesCorrect)
        {	
			GameOver ();

            return false;
        }

		return true;
	}

	/// <summary>
	/// Disables every betting and spin control, then shows the game-over menu or the
	/// tournament-over menu with the final score.
	/// </summary>
	public void GameOver()
	{
		InfoButton.interactable = false;

		AutoButton.gameObject.SetActive (false);
		AutoButton.interactable = false;

		StopAutoButton.gameObject.SetActive (false);
		RiskButton.interactable = false;

		DecBetLineButton.interactable = false;
		IncBetLineButton.interactable = false;
		DecLinesButton.interactable = false;
		IncLinesButton.interactable = false;
		TakeButton.interactable = false;
		SpinButton.interactable = false;
		StopSpinButton.interactable = false;

		m_ButtonsAudio.PlayOneShot(InfoClose);

		if(m_IsTournamentActive == false)
		{
			m_MenuInfo.ShowGameOverMenu ();
		}
		else
		{
			m_TournamentGame.GameOver();
			m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
		}
	}

	// количество активных линий
	private void SetActivePayLinesCount(int _Count)
	{
		// Accepts only 1 to m_PayLines.Length and only when a click is allowed; the active lines
		// are always the first _Count in config order.
		if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
		{
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();

			for (var i = 0; i < m_ActivePayLinesCount; i++) 
			{
				m_PayLines[i].HideLine();
			}

			m_ActivePayLinesCount = _Count;

			for (var i = 0; i < m_ActivePayLinesCount; i++) 
			{
				m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
			}

			UpdateBetLineControls();
			TryUpdateMenuInfo();

			m_ButtonsAudio.PlayOneShot(Lines);
			SavePlayerStates ();
		}
	}

	// кол-во биты для кредитов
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
			SavePlayerStates ();
		}
	}

	// установка значений на кнопки биты и линий
	private void UpdateBetLineControls()
	{
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = GetBet().ToString();

		// An increase is offered only when the next step's stake fits the credits alone; the
		// pending win is not counted here.
		bool IsNextActiveLineSumLessCredits = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
		bool IsNextBetLineSumLessCredits = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;

		// Auto mode, the bonus game, a win display, the risk game, moving reels or a pending win
		// each lock all four bet and line buttons.
		bool IsCanChangeControFlag = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

		IncLinesButton.interactable = IsCanChangeControFlag && IsNextActiveLineSumLessCredits;
		IncBetLineButton.interactable = IsCanChangeControFlag && IsNextBetLineSumLessCredits;
		
		DecLinesButton.interactable = IsCanChangeControFlag && m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable = IsCanChangeControFlag && m_BetLineIndex > 0;	

		// Lines beyond the active count are hidden again on every refresh.
		for (var i = m_ActivePayLinesCount; i < m_PayLines.Length; i++) 
		{
			m_PayLines [i].HideLine ();
		}
	}
    
    /// <summary>
    /// Init hides these in tournaments, and all pay lines are hidden with them.
    /// </summary>
    private void SetBaseGameControlsVisible(bool _IsVisible)
    {
		BaseUIPanelImage.gameObject.SetActive (_IsVisible);
		LinesText.gameObject.SetActive (_IsVisible);
		BetText.gameObject.SetActive (_IsVisible);
		BetLineText.gameObject.SetActive (_IsVisible);
		CreditsText.gameObject.SetActive (_IsVisible);
        WinText.gameObject.SetActive(_IsVisible);
		DecBetLineButton.gameObject.SetActive (_IsVisible);
		IncBetLineButton.gameObject.SetActive (_IsVisible);
		DecLinesButton.gameObject.SetActive (_IsVisible);
		IncLinesButton.gameObject.SetActive (_IsVisible);

        if(_IsVisible == false)
        {
            for (int i = 0; i < m_PayLines.Length; i++) 
            {
                m_PayLines [i].HideLine ();
            }
        }
    }

	// установка значений панели настроек
	private void TryUpdateMenuInfo()
	{
		if (m_MenuInfo.isActiveAndEnabled)
		{
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
		}
	}

	/// <summary>
	/// Maps a grid cell to a position centred on the middle cell. Integer division runs first; with
	/// 5 reels x = 0 gives (0 - 2) * 1.42 = -2.84.
	/// </summary>
	public override Vector2 CoordToPos (Vector2 _Coord)
    {
		return new Vector2 ((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x, (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
	}

	/// <summary>
	/// Each call for a row returns the next slot, alternating around the centre. Calls 0 to 4 give
	/// coefficients 0, -2, 2, -4, 4, halved by integer division to 0, -1, 1, -2, 2, times 0.256.
	/// </summary>
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
        float UnitOffsetY = CellSize.y / LabelOnSymbol;
        int UintCoefficient = m_LeftLabelPositionYOffsets[_SymbolIndex];
        
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if(UintCoefficient % 2 != 0)
        {
            UintCoefficient = -UintCoefficient - 1;
        }

		return UintCoefficient /2 * UnitOffsetY;
	}

	/// <summary>
	/// Same alternating sequence as the left labels, kept with a separate counter per row.
	/// </summary>
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
        float UnitOffsetY = CellSize.y / LabelOnSymbol;
        int UintCoefficient = m_RightLabelPositionYOffsets[_SymbolIndex];
        
        m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if(UintCoefficient % 2 != 0)
        {
            UintCoefficient = UintCoefficient * -1 - 1;
        }

		return UintCoefficient /2 * UnitOffsetY;
	}
	
	// подсчет и определение выигрышных линий
	private void CheckPayLines()
	{
		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;

		m_WonLines.Clear();

		for (var l = 0; l < m_ActivePayLinesCount; l++) 
		{
			List<int> SymbolIndexList = new List<int>();
			List<CSymbolPoseidonsTreasures> SymbolList = new List<CSymbolPoseidonsTreasures>();
			List<int> WildSymbolIndexList = new List<int>();
			List<CSymbolPoseidonsTreasures> WildSymbolList = new List<CSymbolPoseidonsTreasures>();
			Vector2[] LineCells = PayLinesConfig.GetLineCells(l);

			var StartReelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ?LineCells.Length - 1 : 0;
			CSymbolPoseidonsTreasures SymbolBase = m_Symbols[(int)LineCells [StartReelIndex].x, (int)LineCells [StartReelIndex].y];
			ESymbolTypePoseidonsTreasures SymbolBaseType = SymbolBase.GetSymbolType();
			// SymbolDiffType is the type the run must match; it stays ST_INVALID while only wilds
			// have been seen, so leading wilds take the first regular symbol's type.
			ESymbolTypePoseidonsTreasures SymbolDiffType = SymbolBaseType == ESymbolTypePoseidonsTreasures.ST_WILD ? ESymbolTypePoseidonsTreasures.ST_INVALID : SymbolBaseType;

			SymbolIndexList.Add(StartReelIndex);
			SymbolList.Add(SymbolBase);

			if (SymbolBaseType == ESymbolTypePoseidonsTreasures.ST_WILD)
			{
				WildSymbolIndexList.Add(StartReelIndex);
				WildSymbolList.Add(SymbolBase);
			}

			for (var i = 1; i < LineCells.Length; i++) 
			{
                var ReelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? StartReelIndex - i : i;
                var Symbol = m_Symbols[(int)LineCells [ReelIndex].x, (int)LineCells [ReelIndex].y];
                var SymbolType = Symbol.GetSymbolType();

				// The run ends at the first regular symbol of another type. WILD, A, WILD, A, B
				// gives a run of 4 that pays as A.
				if(SymbolDiffType != ESymbolTypePoseidonsTreasures.ST_INVALID && SymbolDiffType != SymbolType && SymbolType != ESymbolTypePoseidonsTreasures.ST_WILD)
				{
					break;
				}

				// SymbolBase follows the last regular symbol, so its cost table and minimum size
				// are used; an all-wild line keeps the first wild.
				if (SymbolType != ESymbolTypePoseidonsTreasures.ST_WILD)
				{
					SymbolDiffType = SymbolType;
					SymbolBase = Symbol;
				}

				SymbolIndexList.Add(ReelIndex);
				SymbolList.Add(Symbol);

				// The wild run grows only while every symbol so far and the current one are wild.
				// Any other symbol empties it for good.
				if(WildSymbolIndexList.Count == i && SymbolType == ESymbolTypePoseidonsTreasures.ST_WILD)
				{
					WildSymbolIndexList.Add(ReelIndex);
					WildSymbolList.Add(Symbol);
				}
				else
				{
					WildSymbolIndexList.Clear();
					WildSymbolList.Clear();
				}

				SymbolBaseType = SymbolType;
			}
			
			int IconCount = SymbolIndexList.Count;
			int IconMinSized = SymbolBase.GetMinSize();

			int WildCount = WildSymbolIndexList.Count;
			// With no wild run, the minimum is the reel count, so the wild test below cannot pass
			// on a count of 0.
			int WildMinSized = GetReelsCount();

            if (WildCount != 0)
            {
                WildMinSized = WildSymbolList[0].GetMinSize();
            }

			// A line pays if the regular run reaches its minimum or the leading wild run reaches
			// the wild minimum.
			if (IconCount >= IconMinSized || WildCount >= WildMinSized)
            {
                int IconSum = SymbolBase.GetCost(IconCount) * GetBet();
                int WildSum = 0;

                if(WildCount != 0)
                {
                    // A wild run pays times the active line count, like the scatter.
                    WildSum = WildSymbolList[0].GetCost(WildCount) * GetBet() * m_ActivePayLinesCount;
                }

				// The larger sum is paid, and a tie goes to the wild branch. An all-wild line pays
				// as wild, since both sums use the same cost and the wild sum is multiplied by the
				// lines.
				if(IconSum > WildSum)
				{
					float WonEffectShowTime = WonEffectTime;
					EWonType WonType = EWonType.WT_BASE;
					AudioClip LinearAudioClip = IconsWonShort[(int)SymbolDiffType];

					if (IconCount >= ExtraWonEffectIconCount)
					{
						WonEffectShowTime = ExtraWonEffectTime;
						WonType = EWonType.WT_EXTRA;
						LinearAudioClip = IconsWonLong[(int)SymbolDiffType];
					}
					
					// Greys the grid only before the first won line is recorded, so it happens
					// once per check.
					SetGreyscaleIconMode();

					foreach (CSymbolPoseidonsTreasures Icon in SymbolList) 
					{
						Icon.ShowWonEffect (WonType);
					}

					m_WonLines.Add(new CWonLinePoseidonsTreasures(IconSum, m_PayLines[l], SymbolIndexList, SymbolList, WonEffectShowTime, WonType, m_Audio, LinearAudioClip));

					m_WinSum += IconSum;
				}
				else
				{
					SetGreyscaleIconMode();

					foreach (CSymbolPoseidonsTreasures Icon in SymbolList) 
					{
						Icon.ShowWonEffect (EWonType.WT_BASE);
					}

					// The effect is shown on the whole run, while the won line holds only the wild
					// run and its wild sum.
					m_WonLines.Add(new CWonLinePoseidonsTreasures(WildSum, m_PayLines[l], WildSymbolIndexList, WildSymbolList, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));

					m_WinSum += WildSum;
				}
             }
        }

        // Every wild symbol anywhere on the grid counts toward the scatter, with sequential
        // indexes 0, 1, 2.
        List<Vector2> Cells = new List<Vector2>();
		List<int> SymbolIndexs = new List<int>();
		List<CSymbolPoseidonsTreasures> Symbols = new List<CSymbolPoseidonsTreasures>();
		int ScatterCount = 0;

        for (int r = 0; r < CSlotMachineBase.ReelsCount; r++)
		{
			for (int s = 0; s < CSlotMachineBase.SymbolsCount; s++)
			{
				CSymbolPoseidonsTreasures Symbol = m_Symbols[r,s];

				if (Symbol.GetSymbolType() == ESymbolTypePoseidonsTreasures.ST_WILD)
				{
					Cells.Add(new Vector2(r, s));
					Symbols.Add(Symbol);
					SymbolIndexs.Add(ScatterCount++);
				}
			}
		}

		// The scatter pays cost for the count times bet times lines, e.g. cost 5, bet 2 and 10
		// lines pay 100. Take and Risk are disabled because this win leads to the bonus game.
		if (Symbols.Count > 0 && Symbols[0].GetMinSize() <= ScatterCount)
        {   
            SetGreyscaleIconMode();
            CPayLine Line = CreateScatterLine(Cells);
            int IconSum = Symbols[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount;

            m_WonLines.Add (new CWonLinePoseidonsTreasures (IconSum, Line, SymbolIndexs, Symbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));

            m_WinSum += IconSum;
			TakeButton.interactable = false;
			RiskButton.interactable = false;
		}	
		
		WinText.text = m_WinSum.ToString ();

		SetTournamentsWin(m_WinSum);
		SavePlayerStates ();

		// Outside tournaments, a failed credit check has already ended the game.
		if (!m_IsTournamentActive && !CheckCredits ())
			return;

		if (m_IsBonusGameActive)
		{
			m_BonusGame.SetWinText (m_WinSum);
		}

		// With no wins, a tournament that cannot continue has already ended the game.
		if (m_WonLines.Count <= 0 && !CheckTournamentsGame())
		    return;

		if (!m_IsAutoSpin)
		{
			SpinButton.interactable = true;
			AutoButton.gameObject.SetActive(false);
		}

		// Take and Risk appear only on manual spins; auto mode takes the win when the display
		// cycle ends.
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
			// A losing bonus spin still runs the bonus icon sequence before the next spin or the
			// end of the bonus. A losing auto spin takes nothing and spins again, and a losing
			// manual spin just waits for the player.
			if(m_IsBonusGameActive)
			{
				float Delay = CheckBonusGameIcon();

				StartCoroutine(DelayAction(Delay, () => 
					{
						OnBonusEffectFinished();
					}));
			}
			else
			{
				if(m_IsAutoSpin)
				{
					TakeWin();

					StartCoroutine(DelayAction(AutoSpinTimeout, () => 
						{
							StartSpin ();
						}));
				}
			}
        }
	}

	private void SetGreyscaleIconMode()
	{
		if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0)
        {
            CSymbolPoseidonsTreasures[,] Cells = m_Symbols;

			int CellsMaxI = Cells.GetLength(0);
			int CellsMaxJ = Cells.GetLength(1);
    
    		for(int i = 0; i < CellsMaxI; i++)
        	{
            	for(int j = 0; j < CellsMaxJ; j++)
            	{
					CSymbolPoseidonsTreasures Cell = Cells[i, j];

					// Cells stay null until a symbol first lands in them.
					if(Cell != null)
						Cell.SetGrayScaleMode();
        		}
    		}
        }
	}

	// отображение линий и иконок выигрыша
	private void ShowAllWonEffects()
	{
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0f;
		m_WonLinesIndex = 0;

        if (m_IsBonusGameActive)
            m_BonusBackAudio.Pause();

		ShowWonEffect ();
	}

	// скрытие выигрышных эффектов
	private void HideAllWonEffects()
	{
		if (m_Audio.isPlaying)
			m_Audio.Stop();

		foreach (CPayLine Line in m_PayLines) 
		{
			Line.HideOutLines();
			Line.SetLabelBaseColor();
		}

        CSymbolPoseidonsTreasures[,] Cells = m_Symbols;
        int CellsMaxI = Cells.GetLength(0);
        int CellsMaxJ = Cells.GetLength(1);
    
    	for(int i = 0; i < CellsMaxI; i++)
        {
            for(int j = 0; j < CellsMaxJ; j++)
            {
				CSymbolPoseidonsTreasures Cell = Cells[i, j];

				// Cells are null before the first spin lands, as on the resume path in Init.
				if(Cell != null)
				{
					Cell.SetBaseColor();
					Cell.HideWonEffect();
				}
        	}
    	}
	}

	// отобразить выигрышные эффект
	private void ShowWonEffect()
	{
		SetDarkColor ();

		CWonLinePoseidonsTreasures WonLine = m_WonLines[m_WonLinesIndex];
        // On the first pass each line shows for its own time (2, 4 or 6 s); later passes use 1 s
        // per line.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? WonLine.GetShowTime () : WonEffectShowSecondTime;

		// Before the scatter line is shown, every symbol's effect is hidden.
		if (WonLine.IsScatter ())
        {
            CSymbolPoseidonsTreasures[,] Cells = m_Symbols;
     
            int CellsMaxI = Cells.GetLength(0);
            int CellsMaxJ = Cells.GetLength(1);
     
            for(int i = 0; i < CellsMaxI; i++)
            {
                for(int j = 0; j < CellsMaxJ; j++)
                {
                    Cells[i, j].HideWonEffect();
                }
            }
        }

		WonLine.ShowWonEffect (m_IsWonEffectShowFirstTime);
	}

	// скрыть выигрышные эффект
	private void HideWonEffect()
	{
		m_WonEffectTime = 0f;

		// CheckPayLines adds the scatter line after all pay lines, so it is always last, and this
		// flag tells whether the spin triggered the bonus.
		bool IsScatter = m_WonLines [m_WonLinesIndex].IsScatter ();
		
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);
		m_WonLinesIndex++;

		if (m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect ();
		}
		else
		{
			m_IsWonEffectEnabled = false;

            bool IsShowFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
			// Resetting the index to 0 at the end of each cycle keeps it below the count whenever
			// any won line exists.
			m_WonLinesIndex = 0;

			foreach (CPayLine Line in m_PayLines) 
			{
				Line.HideOutLines();
				Line.SetLabelBaseColor();
			}

			if (m_IsBonusGameActive)
                m_BonusBackAudio.Play();

			if (IsScatter)
			{
				SetDarkColor ();
				
				// Entering the bonus grants BonusSpinCount spins; a scatter during the bonus adds
				// that many to those left.
				if (!m_IsBonusGameActive)
				{
					m_BonusSpinCount = BonusSpinCount;
				} 
				else
				{
                    m_BonusSpinCount += BonusSpinCount;
				}

				// ShowPanel gets the flag as it was before being set, so it can tell a fresh entry
				// from a retrigger.
				m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

                if(m_IsTournamentActive && !m_IsBonusGameActive)
				    m_TournamentGame.SetUIVisible(false, true);

                m_IsBonusGameActive = true;
				SavePlayerStates();
			}
			else
			{
				if(m_IsBonusGameActive)
				{
					float Delay = CheckBonusGameIcon();

					StartCoroutine(DelayAction(Delay, () => 
						{
							OnBonusEffectFinished();
						}));
				}
				else
				{
					// Auto mode takes the win and spins again only if the tournament allows it. In
					// manual mode the lines loop at 1 s each, and the Take and Risk blink starts
					// after the first pass only.
					if(m_IsAutoSpin)
					{
						TakeWin();

						if(CheckTournamentsGame())
						{
							StartCoroutine(DelayAction(AutoSpinTimeout, () => 
							{
							    StartSpin ();
						    }));
						}
					}
					else
					{
						ShowAllWonEffects ();

						if (IsShowFirstTime)
							PlayWaitingTakeWon();
					}
				}
			}
		}
	}

	/// <summary>
	/// Darkens every symbol when grayscale is on, and every line label in all cases.
	/// </summary>
	private void SetDarkColor()
	{
		if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
			CSymbolPoseidonsTreasures[,] Cells = m_Symbols;    
			int CellsMaxI = Cells.GetLength(0);
			int CellsMaxJ = Cells.GetLength(1);
    
			for(int i = 0; i < CellsMaxI; i++)
			{
				for(int j = 0; j < CellsMaxJ; j++)
				{
					Cells [i, j].SetDarkColor ();
				}
			}
		}

		foreach (CPayLine Line in m_PayLines) 
		{
			Line.SetLabelDarkColor ();
		}
	}

	/// <summary>
	/// The bonus win stays pending: Take and Risk are shown and the auto buttons hidden, while the
	/// bonus flag is cleared later in OnHidedBonusPanel.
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
    /// Waits in scaled time, then runs the callback against whatever the state is by then.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// This turns the non-bonus symbols on every reel that shows the bonus icon into that icon,
    /// then pays each active line. It returns the total length of this sequence, which callers wait
    /// out before the next step. It returns 0 when fewer reels show the bonus icon than its minimum
    /// size.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        HideAllWonEffects();

        List<Vector2> BonusIconCells = new List<Vector2>();
        List<int> SymbolIndexs = new List<int>();
        List<CSymbolPoseidonsTreasures> BonusIconList = new List<CSymbolPoseidonsTreasures>();
    
        for (int r = 0; r < CSlotMachineBase.ReelsCount; r++)
        {
            for (int s = 0; s < CSlotMachineBase.SymbolsCount; s++)
            {
                CSymbolPoseidonsTreasures Icon = m_Symbols[r,s];

                // The bonus icon type is whatever SetBonusIconType stored, e.g. chosen by the
                // bonus game.
                if (Icon.GetSymbolType() == GetBonusIconType())
                {
                    BonusIconList.Add(Icon);
                    // BonusIconCells and SymbolIndexs hold one entry per reel that shows the icon.
                    if (!SymbolIndexs.Contains(r))
                    {
                        BonusIconCells.Add(new Vector2(r, s));
                        SymbolIndexs.Add(r);
                    }
                }
            }
        }

        int BonusIconCount = BonusIconCells.Count;

        // The minimum comes from the first bonus icon found. With a minimum of 3 and the icon on
        // only two reels, the method returns 0 and nothing is scheduled.
        if (BonusIconCount == 0 || BonusIconCount < BonusIconList[0].GetMinSize())
        {
            return 0;
        }

        CSymbolPoseidonsTreasures[,] Cells = m_Symbols;
        int CellsMaxI = Cells.GetLength(0);
        int CellsMaxJ = Cells.GetLength(1);

        for (int i = 0; i < CellsMaxI; i++)
        {
            for (int j = 0; j < CellsMaxJ; j++)
            {
				CSymbolPoseidonsTreasures Icon = Cells[i, j];
                Icon.HideWonEffect();
            }
        }

        // Bonus icons go back to normal display while the rest are greyed.
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolPoseidonsTreasures Icon in BonusIconList)
			{
                Icon.SetDefaultMode();
			}
        }

		RuntimeAnimatorController BonusAnimatorController = BonusIconList[0].GetAnimatorController();
        // Paid once per active line: cost 20 at bet 2 gives 40 per line, 400 over 10 lines.
        int BonusIconSum = BonusIconList[0].GetCost(BonusIconCount) * GetBet();

		float TimeOffset = 0;

		for (int r = 0; r < CSlotMachineBase.ReelsCount; r++)
		{
			for (int s = 0; s < CSlotMachineBase.SymbolsCount; s++)
			{
				CSymbolPoseidonsTreasures Icon = m_Symbols[r,s];

				if (Icon.GetSymbolType() != GetBonusIconType())
				{
					// TimeOffset is still 0 here, so the greying runs on the next frame.
					StartCoroutine(DelayAction(TimeOffset, () => 
						{
							Icon.SetGrayScaleMode();
						}));
				}
			}
		}

		foreach (Vector2 Cell in BonusIconCells)
		{
        	// On each reel holding the icon, rows run from the last index to 0, and every other
        	// symbol converts one BonusSetingIconTimeout after the one before. Two reels with two
        	// such symbols each convert at 0.25, 0.5, 0.75 and 1.0 s.
        	for (int s = CSlotMachineBase.SymbolsCount - 1; s >= 0; s--)
        	{
            	// Icon is declared inside the loop, so each delayed callback gets its own symbol.
            	CSymbolPoseidonsTreasures Icon = m_Symbols[(int)Cell.x, s];

            	if (Icon.GetSymbolType() != GetBonusIconType())
            	{
                	TimeOffset += BonusSetingIconTimeout;

					StartCoroutine(DelayAction(TimeOffset, () => 
						{
                    		Icon.SetDefaultMode();
						}));

					StartCoroutine(DelayAction(TimeOffset, () => 
						{
						    Icon.SetBonusAnimatorController(BonusAnimatorController);
						}));

					StartCoroutine(DelayAction(TimeOffset, () => 
						{
                			m_Audio.PlayOneShot(IconsSetBonus);
						}));
            	}
        	}
		}

        List<CWonLinePoseidonsTreasures> Lines = new List<CWonLinePoseidonsTreasures>();
		List<CSymbolPoseidonsTreasures> SpecialIcons = new List<CSymbolPoseidonsTreasures>();

		// A line's icons are its cells on the bonus reels. Every active line gets a won line, and
		// a cell shared by two lines appears twice in SpecialIcons.
		for (var i = 0; i < m_ActivePayLinesCount; i++)
		{
			Vector2[] LineCells = PayLinesConfig.GetLineCells(i);
			List<CSymbolPoseidonsTreasures> LineIcons = new List<CSymbolPoseidonsTreasures>();

			for (var k = 0; k < BonusIconCells.Count; k++)
			{
				for(var j = 0; j < LineCells.Length; j++)
				{
					if (BonusIconCells[k].x == LineCells[j].x)
					{
						CSymbolPoseidonsTreasures Icon = m_Symbols[(int)LineCells[j].x, (int)LineCells[j].y];
				
						LineIcons.Add(Icon);
						SpecialIcons.Add(Icon);
					}
				}
			}

			Lines.Add(new CWonLinePoseidonsTreasures(BonusIconSum, m_PayLines[i], SymbolIndexs, LineIcons, 0f, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
		}	 
		
		for (var i = 0; i < SpecialIcons.Count; i++)
		{
			CSymbolPoseidonsTreasures SpecialIcon = SpecialIcons[i];
			StartCoroutine(DelayAction(TimeOffset + BonusPlayEffectTimeout, () => 
				{
            		SpecialIcon.ShowWonEffect(EWonType.WT_BONUS);
				}));
		}

		// Lines are shown one step apart, each hidden one step later. The win grows inside the
		// callbacks, so m_WinSum is still rising after this method returns.
		for (var i = 0; i < Lines.Count; i++)
		{
			CWonLinePoseidonsTreasures Line = Lines[i];

			TimeOffset += BonusPlayEffectTimeout;
			StartCoroutine(DelayAction(TimeOffset, () => 
				{
					SetDarkColor();
				}));

			StartCoroutine(DelayAction(TimeOffset, () => 
				{
					Line.ShowWonEffect(false);

		   			m_WinSum += BonusIconSum;
		   			WinText.text = m_WinSum.ToString();

			   		SetTournamentsWin(m_WinSum);
			   		m_BonusGame.SetWinText (m_WinSum);
				}));
				
			StartCoroutine(DelayAction(TimeOffset + BonusPlayEffectTimeout, () => 
				{
					Line.HideWonEffect(false);
				}));
		}

		// The final hide comes one step after the last line. With conversions ending at 1.0 s and
		// 10 lines, it runs at 1.0 + 0.3 * 11 = 4.3 s, the value returned.
		TimeOffset += BonusPlayEffectTimeout;
		StartCoroutine(DelayAction(TimeOffset, () => 
			{
				HideAllWonEffects();
			}));

		SavePlayerStates();

        return TimeOffset;
    }

    /// <summary>
    /// Runs after the bonus icon sequence: with no spins left the bonus ends, otherwise the next
    /// bonus spin starts.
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
	/// Both buttons are enabled, and the blink loop runs until StopWaitingEfect clears the flag.
	/// </summary>
	private void PlayWaitingTakeWon()
	{
		TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}

	/// <summary>
	/// Four sprite swaps at 0, 0.5, 1.0 and 1.5 s light Take on even steps and Risk on odd ones.
	/// The clip plays again and the loop reschedules itself every 2 s while the flag is set.
	/// </summary>
	private void PlayWaitingEffect()
	{
		if(m_IsWaitingEnabled == true)
		{
			float time = 0f;
			int WaitingEfectCount = 4;

			for(int i = 0; i < WaitingEfectCount; i++)
			{
				time = PlayWaitingEffectTime / WaitingEfectCount * i;

				bool IsTakeEnabled = i % 2 == 0;

				StartCoroutine(DelayAction(time, () =>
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
	/// once it is false; swaps still queued are ignored the same way.
	/// </summary>
	private void StopWaitingEfect()
	{
		SetTakeRiskButtonSprite(true, true);
		if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
		m_IsWaitingEnabled = false;	
	}

	private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		if(m_IsWaitingEnabled)
		{
			TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
			RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
		}
	}

	/// <summary>
	/// Outside tournaments, the bonus state goes to ObscuredPrefs and the rest through UserManager;
	/// in a tournament, only the win and bonus state go to the tournament game.
	/// </summary>
	public override void SavePlayerStates()
	{
        if(m_IsTournamentActive == false)
        {
		    ObscuredPrefs.SetBool ("IsBonusGameActive", m_IsBonusGameActive);
		    ObscuredPrefs.SetInt ("BonusIconType", m_BonusIconType);
		    ObscuredPrefs.SetInt ("BonusSpinCount", m_BonusSpinCount);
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
		// The tournament flag decides which source the rest of the state comes from.
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

		if(m_IsTournamentActive == false)
		{
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
		    // In both modes the line count starts at UserManager.Instance.MaxLines; the saved
		    // count is not read here.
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

            // A tournament starts from DefaultCredits with index 0, and GetBetByIndex returns
            // m_TournamentBet for it.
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

	private void TryShowVideoAds()
	{
		// Shows at most one video per finished bonus game, because the flag is cleared first.
		if (m_WasBonusGamePlaing)
		{
			m_WasBonusGamePlaing = false;

			if (m_AdsSystem != null)
				m_AdsSystem.ShowVideo();
		}
	}

	/// <summary>
	/// Accepts at most one click per ButtonDisabledTime. Each accepted call restarts the gap, so a
	/// handler that calls this twice would refuse itself.
	/// </summary>
	private bool IsButtonClickEnabled()
	{
		if(m_ButtonDisabledTimeout >= ButtonDisabledTime)
			m_ButtonDisabledTimeout = 0f;
		else
			return false;

		return true;
	}

    private void SetTournamentsWin(int _Win)
    {	
		if(m_IsTournamentActive)
			m_TournamentGame.SetWin(_Win);
	}

    private void AddTournamentsScore(int _Score)
    {
		if(m_IsTournamentActive)
			m_TournamentGame.AddScore(_Score);
	}

	/// <summary>
	/// Returns false only when a tournament outside the bonus game cannot continue; auto mode is
	/// then stopped and the game ended.
	/// </summary>
	private bool CheckTournamentsGame()
	{
		if(m_IsTournamentActive && !m_IsBonusGameActive)
		{
		    if(!m_TournamentGame.CanContinueGame())
            {
				m_IsAutoSpin = false;
				GameOver();

				return false;
		    }
        }

		return true;
	}

	/// <summary>
	/// Acts only when m_WonLines is empty and the reels are idle, since m_WonLinesIndex returns to
	/// 0 after every display cycle and m_WonLines is emptied only by CheckPayLines.
	/// </summary>
	public override void OnTournamentTimeFinushed()
	{
		if(m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0)
		{
			if(!m_IsBonusGameActive)
			{
				CheckTournamentsGame();
			}
		}
	}
}
