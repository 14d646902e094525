/*-------------------------------------------------------------------------------------*/
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
/*-------------------------------------------------------------------------------------*/

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineBookOfMaya : CSlotMachineBase
{
// UI Control
	public ECheckPayLinesType CheckType = ECheckPayLinesType.CPT_LeftToRight;	// Как проверять через какие ячейки проходит линия
	/// <summary>
	/// Starting credits when the saved preferences have no "Credits" key; LoadPlayerStates also
	/// uses this value for every tournament session.
	/// </summary>
	public int DefaultCredits = 1000;											// Сколько денег получит игрок при первом открытии игры
	/// <summary>
	/// Used by LoadPlayerStates only when no "BetIndex" key exists; it must be a valid index into
	/// BetLineConfig, because GetBetByIndex reads the array directly.
	/// </summary>
	public int DefaultBetIndex = 0;												// Какую ставку поставит игрок при первом открытии игры
	/// <summary>
	/// InitReels reads entries 0 to ReelsCount - 1, so this array needs at least ReelsCount reels.
	/// </summary>
	public CReelBookOfMaya[] BaseReel;													// Примитивы с анимациями для базовых барабанов
	/// <summary>
	/// Needs at least ReelsCount entries, like BaseReel; SetCurrentReel shows only one of the two
	/// sets at a time.
	/// </summary>
	public CReelBookOfMaya[] BonusReel;													// Примитивы с анимациями для бонусных барабанов
	public CPayLine PayLineBase;												// Примитив для создания выигрышеных линий
	/// <summary>
	/// Its line count fixes the length of m_PayLines, and that length is the upper limit
	/// SetActivePayLinesCount accepts for the active line count.
	/// </summary>
	public CPayLineConfig PayLinesConfig;										// Конфигурационный файл с данными для составления выигрышеных линий
	public CMenuInfo m_MenuInfo;												// Окно с информацией о правилах игры
	public Image BaseUIPanelImage;
	public Text LinesText;														// Текст на лицевой части интерфейса: отображение активных линий
	public Text CreditsText;													// Текст на лицевой части интерфейса: отображение кредитов
	public Text BetText;														// Текст на лицевой части интерфейса: отображение текущей ставки
	public Text BetLineText;													// Текст на лицевой части интерфейса: отображение текущей ставки на линии
	public Text WinText;														// Текст на лицевой части интерфейса: отображение текущего выигрыша
	public Button InfoButton;													// Кнопка на лицевой части интерфейса: открыть правила игры
	public Button AutoButton;													// Кнопка на лицевой части интерфейса: активировать режим авто вращения
	public Button StopAutoButton;												// Кнопка на лицевой части интерфейса: деактивировать режим авто вращения
	public Button RiskButton;													// Кнопка на лицевой части интерфейса: активировать режим рыска
	public Button CloseRiskButton;												// Кнопка на лицевой части интерфейса: деактивировать режим рыска
	public Button DecBetLineButton;												// Кнопка на лицевой части интерфейса: уменьшить ставку на линии
	public Button IncBetLineButton;												// Кнопка на лицевой части интерфейса: увеличить ставку на линии
	public Button DecLinesButton;												// Кнопка на лицевой части интерфейса: убавить количество линий
	public Button IncLinesButton;												// Кнопка на лицевой части интерфейса: добавить количество линий
	public Button TakeButton;													// Кнопка на лицевой части интерфейса: забрать выигрышь
	public Button SpinButton;													// Кнопка на лицевой части интерфейса: вращать барабаны
	public Button StopSpinButton;												// Кнопка на лицевой части интерфейса: останавить вращение навсегда
	public Sprite TakeButtonEnabledSprite;										// Спрайт кнопки получения выигрыша в активном стостоянии
	public Sprite TakeButtonDisabledSprite;										// Спрайт кнопки получения выигрыша в неактивном стостоянии
	public Sprite RiskButtonEnabledSprite;										// Спрайт кнопки активации рыска в активном стостоянии
	public Sprite RiskButtonDisabledSprite;										// Спрайт кнопки активации рыска в неактивном стостоянии
// Slot Settings
	public int[] BetLineConfig;													// Конфигурация линий ставки
	public CBonusGameBookOfMaya m_BonusGame;									// Бонусная игра
	public CRiskGameBookOfMaya m_RiskGame;										// Игра на риск
	public float SpinSpeed = 0.5f;												// Скорость вращения барабанов
	public float SpinTime = 2.0f;												// Время вращения барабанов
	public float ScatterSpinSpeed = 0.7f;										// Скорость вращения барабанов при входе в бонус (скаттер)
	public float ScatterSpinTime = 1.5f;										// Время вращения барабанов при входе в бонус (скаттер)
	/// <summary>
	/// Start overwrites this with UserManager.Instance.SlotSpinRandMin. It is passed to
	/// UnityEngine.Random.Range(int, int), whose upper bound is exclusive, so -5 and 5 give step
	/// offsets from -5 to 4.
	/// </summary>
	public int RandMin = -5;													// Рандом - минимум
	/// <summary>
	/// Exclusive upper bound of the random step count, and also replaced in Start from UserManager.
	/// </summary>
	public int RandMax = 5;														// Рандом - максимум

	/// <summary>
	/// A percentage, replaced in Start. During a bonus spin each reel draws 0 to 99, and a draw at
	/// or above this value routes the offset through GetSpinOffsetWithoutScatter. With 2, about 98
	/// of 100 reel spins go through that call.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;									// Шанс получить скаттер в бонусной игре
	/// <summary>
	/// Reel i in stop order starts after ReelDelayTime * i seconds, so with 5 reels and 0.4 the
	/// last reel waits 1.6 seconds.
	/// </summary>
	public float ReelDelayTime = 0.4f;											// Задержка анимаций на остановку барабанов между каждым барабаном
	/// <summary>
	/// Update counts up to this value after a manual spin starts, then shows StopSpinButton.
	/// </summary>
	public float ShowStopSpinButtonTimeOut = 1.6F;								// Время через которое появляется кнопка остановки спина
	/// <summary>
	/// Debounce window: IsButtonClickEnabled refuses clicks until m_ButtonDisabledTimeout reaches
	/// this value.
	/// </summary>
	private float ButtonDisabledTime = 0.3f;									// Время через которое доступны все кнопки
	/// <summary>
	/// A line run of at least this many cells gets EWonType.WT_EXTRA, ExtraWonEffectTime and the
	/// IconsWonLong sound instead of the short ones.
	/// </summary>
	private int ExtraWonEffectIconCount = 5;									// Количество иконок что бы активировать красивый выигрышный эффект
	/// <summary>
	/// On every pass after the first through m_WonLines, each line is shown for this many seconds
	/// instead of its own show time.
	/// </summary>
	private float WonEffectShowSecondTime = 1.0f;								// Время показа выигрышного эффекта в циклическом воспроизведении
	private float WonEffectTime = 2.0f;											// Время показа обычного выигрышного эффекта
	private float ExtraWonEffectTime = 4.0f;									// Время показа красивого выигрышного эффекта
	/// <summary>
	/// Show time given to the board-wide scatter line that CheckPayLines builds.
	/// </summary>
	private float ScatterEffectTime = 6.0f;										// Время показа выигрышного эффекта при срабатывании скаттера
	/// <summary>
	/// When true, StartSpin charges twice the stake and the cost checks use a factor of 2.
	/// LoadPlayerStates always sets it to true.
	/// </summary>
	[HideInInspector] public bool IsExtraBetActive = true;						// Активен ли экстра режим ставки
	/// <summary>
	/// Free spins granted by a scatter win. HideWonEffect sets the counter to this outside a bonus
	/// and adds it during a bonus.
	/// </summary>
	public int BonusSpinCount = 10;												// Количество бесплатнык спинов
	/// <summary>
	/// Extra delay added before each symbol that CheckBonusGameIcon turns into the bonus symbol, so
	/// conversions appear one after another.
	/// </summary>
	public float BonusSetingIconTimeout = 0.25f;								// Разница во времени установки каждой следующей иконки бонуса
	/// <summary>
	/// Pause between successive bonus payline displays in CheckBonusGameIcon, and the lead time
	/// before its respin and its final cleanup.
	/// </summary>
	public float BonusPlayEffectTimeout = 0.3f;									// Задержка анимомации в бонусе
	/// <summary>
	/// Delay before the next spin in auto mode, used by CheckPayLines and HideWonEffect.
	/// </summary>
	public float AutoSpinTimeout = 0.5f;										// Задержка при активном режиме автовращения
	/// <summary>
	/// Delay before the scene change in the three exit methods, so the BackClose sound can be
	/// heard.
	/// </summary>
	public float ExitTimeout = 1.0f;											// Задержка на выход из слота
	/// <summary>
	/// Static, so all instances share it; CoordToPos and the label offset methods scale by it.
	/// </summary>
	public static Vector2 CellSize = new Vector2(1.415f, 1.29f);				// Размер ячейки иконки
	/// <summary>
	/// The label step height is CellSize.y divided by this value: 1.29 / 5 = 0.258.
	/// </summary>
	public static int LabelOnSymbol = 5;										// Количество подписей линий на одну ячейку
// Sound Setting
	public AudioClip ReelSpin;													// Звук вращения барабанов
	public AudioClip ReelSpinBonus;												// Звук вращения барабанов в бонус эффекте
	public AudioClip ReelStop;													// Звук остановки барабанов
	public AudioClip AutoStart;													// Звук включения режима автовращения
	public AudioClip AutoStop;													// Звук выключения режима автовращения
	public AudioClip BackClose;													// Звук выхода из режима на основе меню (не из игры)
	public AudioClip Bet;														// Звук смены ставки на линии
	public AudioClip InfoClose;
	public AudioClip InfoNext;
	public AudioClip Lines;														// Звук смены количества линий для ставки
	public AudioClip TakeWon;													// Звук получения выигрыша
	public GameObject ButtonsAudio;												// Звуки кнопок
	/// <summary>
	/// OnSymbolFinished plays entry m_ScatterCount - 1, so the list needs one clip for each wild
	/// count that can be reached while a scatter sound is due.
	/// </summary>
	public List<AudioClip> Scatters;											// Звуки остановки барабана по количеству выпавших скаттеров
	/// <summary>
	/// Indexed by the integer value of the paying symbol type for normal line wins; entry 0 also
	/// sounds for scatter runs on a payline.
	/// </summary>
	public List<AudioClip> IconsWonShort;

	/// <summary>
	/// Indexed the same way as IconsWonShort, and used for runs of at least ExtraWonEffectIconCount
	/// cells.
	/// </summary>
	public List<AudioClip> IconsWonLong;

	/// <summary>
	/// Sound given to the board-wide scatter line.
	/// </summary>
	public AudioClip IconsWonScatter;
	/// <summary>
	/// Sound given to each bonus payline built in CheckBonusGameIcon.
	/// </summary>
	public AudioClip IconsWonBonus;
	/// <summary>
	/// Played each time a symbol is turned into the bonus symbol.
	/// </summary>
	public AudioClip IconsSetBonus;
	public AudioClip RiskWon;													// Звук выиграша в рыске
	public AudioClip RiskLost;													// Звук проиграша рыска
	public AudioClip WaitingTakeWon;											// Звук ожидания принятия решения
	public AudioClip ExtraBetActivation;
	public AudioClip ExtraBetDeactivation;
	/// <summary>
	/// Start takes its AudioSource, which ShowAllWonEffects pauses and HideWonEffect resumes while
	/// a bonus game is active.
	/// </summary>
	public GameObject BonusBackgroundGroup;
	/// <summary>
	/// Optional; every use in this class is guarded by a null check.
	/// </summary>
	public CAdsSystem m_AdsSystem;
	/// <summary>
	/// Its sprite is switched between the two sprites below by SetStatusExtraBetActive.
	/// </summary>
	public Image BottonPanel;
	public Sprite BottonPanelDefault;
	public Sprite BottonPanelExtraBet;

	/// <summary>
	/// Shown and hidden by OnCheatSwitchEffectButtonClick.
	/// </summary>
	public GameObject DebugPanel;

// Private Attributes
	private CReelBookOfMaya[] m_Reels;												// Коллекция барабанов на поле
	private CReelBookOfMaya[] m_Reels_Base;											// Коллекция базовых барабанов
	private CReelBookOfMaya[] m_Reels_Bonus;											// Коллекция бонусных барабанов
	/// <summary>
	/// Entry i is built from PayLinesConfig line i; only the first m_ActivePayLinesCount entries
	/// are shown and evaluated.
	/// </summary>
	private CPayLine[] m_PayLines;												// Линии на поле
	/// <summary>
	/// Indexed [reel, row] and filled by OnSymbolFinished as visible symbols land. Entries stay
	/// null until the first landing, which is why HideAllWonEffects and SetGreyscaleIconMode skip
	/// nulls.
	/// </summary>
	private CSymbolBookOfMaya[,] m_Symbols;											// Иконки на поле
	/// <summary>
	/// StartSpin and SpinExtraBetMode add each reel's StartSpin return value; OnSymbolStopped
	/// subtracts one per symbol and evaluates the spin when it reaches zero.
	/// </summary>
	private int m_SpinedSymbolsCount;											// Количество остановившихся иконок после вращения
	/// <summary>
	/// Per reel, the count of visible symbols landed; reaching SymbolsCount means that reel has
	/// fully stopped.
	/// </summary>
	private int[] m_SpinedReels;												// Количество остановившихся иконок в каждом барабане
	/// <summary>
	/// Per-row call counters read and advanced by GetLeftLabelPositionYOffset; InitPayLines zeroes
	/// them.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets;									// Смещения подписей линий слева в игровом поле
	/// <summary>
	/// Per-row call counters for GetRightLabelPositionYOffset.
	/// </summary>
	private int[] m_RightLabelPositionYOffsets;									// Смещения подписей линий справа в игровом поле
	/// <summary>
	/// Rebuilt by CheckPayLines on every evaluation and shown one entry at a time by ShowWonEffect
	/// and HideWonEffect.
	/// </summary>
	private List<CWonLineBookOfMaya> m_WonLines;								// Выигрышные линии
	/// <summary>
	/// Must stay below m_WonLines.Count while ShowWonEffect runs, because it indexes the list
	/// directly.
	/// </summary>
	private int m_WonLinesIndex;												// Текущий визуализируемый индекс выигрышной линии
	private bool m_IsWonEffectEnabled;											// Активен ли в данный момент выигрышный эффект
	/// <summary>
	/// Counts up in Update; IsButtonClickEnabled resets it to zero on each accepted click.
	/// </summary>
	private float m_ButtonDisabledTimeout;										// Переменная таймаута для блокировки нажания по кнопкам
	private float m_WonEffectTime;												// Переменная таймаута для показа выигрышного эффекта
	/// <summary>
	/// Set by ShowWonEffect to the show time of the current line; Update compares m_WonEffectTime
	/// against it.
	/// </summary>
	private float m_EffectTimeout;												// Переменная таймаута эффектов (универсарьная)
	private bool m_CanShowStopSpinButton;										// Можно ли показать кнопку остановки спина
	private float m_ShowStopSpinButtonTime;										// Переменная таймаута для активации показа кнопки остановки спина
	private bool m_IsAutoSpin;													// Активен режим автовращения
	/// <summary>
	/// Set when a bonus game finishes and cleared by a paid spin; TryShowVideoAds consumes it to
	/// show at most one video per finished bonus.
	/// </summary>
	private bool m_WasBonusGamePlaing;
	private bool m_IsRiskGameActive;
	/// <summary>
	/// Number of ST_WILD symbols landed during the current spin, counted by OnSymbolFinished and
	/// reset by StartSpin.
	/// </summary>
	private int m_ScatterCount = 0;
	/// <summary>
	/// Allows the wild-triggered longer spin once per spin; StopSpin clears it.
	/// </summary>
	private bool m_CanContinueSpin = false;
	/// <summary>
	/// Gates both the repeating waiting effect and the sprite changes in SetTakeRiskButtonSprite.
	/// </summary>
	private bool m_IsWaitingEnabled = false;
	/// <summary>
	/// Handle of the coroutine that schedules the next waiting cycle, so StopWaitingEfect can stop
	/// it.
	/// </summary>
	private Coroutine m_WaitingEffect;
	/// <summary>
	/// True during the first full pass over m_WonLines; ShowWonEffect then uses each line's own
	/// time, and the waiting prompt starts only after that pass.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true;
	private AudioSource m_Audio;
	private AudioSource m_BonusBackAudio;
	[HideInInspector] public AudioSource m_ButtonsAudio;
// Obscured Variable
	private ObscuredInt m_Credits = 0;											// Количество кредитов у игрока
	private ObscuredInt m_BetLineIndex = 0;										// Ставка на одну линию
	/// <summary>
	/// Count of the leading paylines in play, between 1 and m_PayLines.Length when set through
	/// SetActivePayLinesCount.
	/// </summary>
	private ObscuredInt m_ActivePayLinesCount = 0;
	private ObscuredInt m_WinSum = 0;											// Выигрышная сумма
	private ObscuredBool m_IsBonusGameActive = false;							// Активен режим бонусной игры
	/// <summary>
	/// Stored as an int; GetBonusIconType casts it back, and LoadPlayerStates uses -1 when the key
	/// is missing.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;									// Тип иконки что открывает бонусную игру
	/// <summary>
	/// StartSpin decrements it on every bonus spin; OnBonusEffectFinished ends the bonus when it is
	/// zero or less.
	/// </summary>
	private ObscuredInt m_BonusSpinCount = 0;									// Количество спинов в бонусе
	/// <summary>
	/// One cycle of the take/risk waiting effect, split by PlayWaitingEffect into 4 steps.
	/// </summary>
	private float PlayWaitingEffectTime = 2.0f;
	// Для проверки
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
	/// <summary>
	/// Loaded first in LoadPlayerStates. It decides where state is saved, what bet applies and
	/// whether credit checks run.
	/// </summary>
	public ObscuredBool m_IsTournamentActive = false;
	/// <summary>
	/// Returned by GetBetByIndex for every index during a tournament; LoadPlayerStates takes it
	/// from the current tournament data.
	/// </summary>
	private int m_TournamentBet = 10;

	/// <summary>
	/// One flag per reel, filled by CheckBonusGameIcon. SpinExtraBetMode respins only reels whose
	/// flag is false.
	/// </summary>
	private List<bool> IndexReelWithBonusIcon;									// Коллекция барабанов в которых выпала иконка бонуса на основеном барабане. спин идет только на барабанах где нет иконки бонуса
	/// <summary>
	/// Symbols already turned into the bonus symbol. Later passes of CheckBonusGameIcon skip them,
	/// both when greying symbols and when converting them.
	/// </summary>
	private List<CSymbolBookOfMaya> BonusSymbolOnReels;							// Колекция иконки бонуса уже установленных на барабанах для неспинующих барабанов, это нужно для того что бы сделать ровную цветовую гамму в эко ставке
	public CTournamentGame m_TournamentGame;
/*-------------------------------------------------------------------------------------*/
	private void Start ()
	{
		// The ads system is optional, so banners show only when one is assigned.
		if (m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}
		Screen.sleepTimeout					= SleepTimeout.NeverSleep;
		// Sync is off and the frame rate is low during setup; Init turns sync back on and raises
		// the frame rate to 40 when it finishes.
		QualitySettings.vSyncCount			= 0;
		Application.targetFrameRate			= 10;
		// Each of the four cameras is found by object name and must exist in the scene, or
		// GetComponent is called on null.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;
		m_Audio								= GetComponent<AudioSource>();
		m_BonusBackAudio					= BonusBackgroundGroup.GetComponent<AudioSource>();
		m_ButtonsAudio						= ButtonsAudio.GetComponent<AudioSource>();
		// Values from UserManager replace the inspector values for the random range and the bonus
		// scatter chance.
		RandMin								= UserManager.Instance.SlotSpinRandMin;
		RandMax								= UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame			= UserManager.Instance.SlotChanceGetScatterInBonusGame;
		// The key must be set before LoadPlayerStates reads any ObscuredPrefs value.
		ObscuredPrefs.CryptoKey				= AntiCheatCryptoKey;
		// Loading comes before Init, because Init reads the restored bonus, win, bet and
		// tournament state.
		LoadPlayerStates();
		// Both lists exist before any spin, since CheckBonusGameIcon and SpinExtraBetMode index
		// into them.
		IndexReelWithBonusIcon = new List<bool>();
		BonusSymbolOnReels = new List<CSymbolBookOfMaya>();
		Init ();
	}
/*-------------------------------------------------------------------------------------*/
	private void Init ()
	{
		// Pay lines, reels and the symbol grid have to exist before the calls below.
		// SetBaseGameControlsVisible and UpdateBetLineControls read m_PayLines, and StartSpin
		// walks m_Symbols and m_Reels.
		InitPayLines			();
		InitReels				();
		InitSymbols				();
		m_BonusGame.Init		(this);
		m_RiskGame.Init			(this);
		m_TournamentGame.Init	(this);
		m_MenuInfo.Init			(this);

		// Tournament play hides the base betting panel and all paylines.
		SetBaseGameControlsVisible(!m_IsTournamentActive);
		// A saved bonus with spins left resumes right away with a spin. With none left, the flag
		// is cleared and the base reels are shown.
		if (m_IsBonusGameActive)
		{
			if ((int)m_BonusSpinCount > 0)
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

		// A win left unpaid in a saved session is paid into credits on load, unless a bonus is
		// still running.
		if (!m_IsBonusGameActive && (int)m_WinSum > 0)
		{
			m_Credits += (int)m_WinSum;
			AddTournamentsScore((int)m_WinSum);
			m_WinSum = 0;
		}
		WinText.text							= m_WinSum.ToString();
		CreditsText.text						= m_Credits.ToString();

		// UpdateBetLineControls below writes BetText again with the extra-bet factor.
		BetText.text							= (GetBet() * (int)m_ActivePayLinesCount ).ToString();
		BetLineText.text						= GetBet().ToString();

		UpdateBetLineControls	();
		if (!m_IsBonusGameActive)
		{
			// Skipped during a bonus because bonus spins cost nothing.
			CheckCredits		();
		}

		// Created after the possible StartSpin above; nothing on that path reads the list before
		// spins finish.
		m_WonLines								= new List<CWonLineBookOfMaya>();

		m_IsAutoSpin							= false;
		m_ScatterCount							= 0;

		QualitySettings.vSyncCount				= 1;
		Application.targetFrameRate				= 40;
	}
/*-------------------------------------------------------------------------------------*/
	private void Update ()
	{
		// The debounce counter stops growing once it reaches the window, so it cannot overflow
		// while idle.
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			m_ButtonDisabledTimeout				+= Time.deltaTime;
		}
		// Once the delay since the spin started passes ShowStopSpinButtonTimeOut, the stop button
		// appears and the timer is disarmed.
		if(m_CanShowStopSpinButton)
		{
			m_ShowStopSpinButtonTime			+= Time.deltaTime;
			if(m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
			{
				StopSpinButton.gameObject.SetActive	(true);
				m_ShowStopSpinButtonTime		=  0.0f;
				m_CanShowStopSpinButton			= false;
			}
		}
		// After the current won line has been shown for m_EffectTimeout seconds, HideWonEffect
		// moves on to the next line or ends the cycle.
		if(m_IsWonEffectEnabled)
		{
			m_WonEffectTime						+= Time.deltaTime;
			if(m_WonEffectTime > m_EffectTimeout)
			{
				HideWonEffect();
			}
		}
	}
/*-------------------------------------------------------------------------------------*/
	public void StartSpin()
	{
		// Per-spin state is reset so wild counting, the longer spin and the won effects start
		// fresh.
		m_ScatterCount							= 0;
		m_CanContinueSpin						= true;
		m_IsWonEffectEnabled					= false;
		m_WonLinesIndex							= 0;
		HideAllWonEffects						();

		// Bonus spins are free and only use up the counter; tournament spins are handed to the
		// tournament game.
		if (m_IsBonusGameActive)
		{
			--m_BonusSpinCount;
			m_BonusGame.SetSpinCountText	(m_BonusSpinCount);
		}
		else if (m_IsTournamentActive)
		{
			m_TournamentGame.Spin();
		}
		else
		{
			// Stake is bet per line × lines × 2 with the extra bet. Bet 5 on 10 lines with extra
			// bet on costs 100.
			m_Credits							-= GetBet() * (int)m_ActivePayLinesCount * (!IsExtraBetActive ? 1 : 2);
			CreditsText.text					= m_Credits.ToString();
			m_WasBonusGamePlaing = false;
		}

		SpinButton.interactable					= false;
		// The stop-spin timer and the auto button are offered only on manual spins outside a
		// bonus.
		if(!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			m_CanShowStopSpinButton = true;
			m_ShowStopSpinButtonTime = 0.0f;
			AutoButton.gameObject.SetActive	(true);
		}

		m_SpinedSymbolsCount					= 0;
		int k									= m_Reels.Length;
		for(int i=0; i<k; ++i)
		{
			// i is the stop order and j the reel index. Right to left, the last reel gets i = 0,
			// so it starts first; with 5 reels, reel 4 starts at once and reel 0 after 4 ×
			// ReelDelayTime.
			int j = (CheckType == ECheckPayLinesType.CPT_RightToLeft ? k - 1 - i : i);
			int StepCount						= UnityEngine.Random.Range(RandMin, RandMax);
			// In a bonus, a draw at or above ChanceGetScatterInBonusGame replaces the offset with
			// one from GetSpinOffsetWithoutScatter.
			if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
			{
				StepCount						= m_Reels[j].GetSpinOffsetWithoutScatter(StepCount);
			}
			// The reel returns how many of its symbols will report OnSymbolStopped; the total
			// tells when every reel is done.
			m_SpinedSymbolsCount				+= m_Reels[j].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, StepCount);
			m_SpinedReels[i]					= 0;
		}

		UpdateBetLineControls					();
		// State is saved after the charge, so a restart sees the reduced credits and the used
		// bonus spin.
		SavePlayerStates						();

		if (!m_IsBonusGameActive)
		{
			m_Audio.PlayOneShot					(ReelSpin);
		}
	}

	/// <summary>
	/// Respins only reels not marked in IndexReelWithBonusIcon and leaves the others standing. It
	/// charges nothing and uses no bonus spin. Delays still follow the stop order i, so skipped
	/// reels leave gaps in the stagger.
	/// </summary>
	public void SpinExtraBetMode()
	{
		m_SpinedSymbolsCount					= 0;
		int k									= m_Reels.Length;
		for(int i=0; i<k; ++i)
		{
			int j = (CheckType == ECheckPayLinesType.CPT_RightToLeft ? k - 1 - i : i);
			if (!IndexReelWithBonusIcon[j])
			{
				int StepCount						= UnityEngine.Random.Range(RandMin, RandMax);
				if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
				{
					StepCount						= m_Reels[j].GetSpinOffsetWithoutScatter(StepCount);
				}
				m_SpinedSymbolsCount				+= m_Reels[j].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, StepCount);
				m_SpinedReels[j]					= 0;
			}

		}
	}
/*-------------------------------------------------------------------------------------*/
	public void StopSpin()
	{
		// Clearing m_CanContinueSpin keeps OnSymbolFinished from extending reels after a manual
		// stop.
		m_Audio.Stop							();
		StopSpinButton.gameObject.SetActive		(false);
		m_CanShowStopSpinButton = false;
		m_CanContinueSpin						= false;

		foreach(CReelBookOfMaya Tmp in m_Reels)
		{
			Tmp.StopSpin						();
		}
	}
/*-------------------------------------------------------------------------------------*/

	public float GetSpinSpeed()
	{
		return SpinSpeed;
	}
/*-------------------------------------------------------------------------------------*/
	public Vector2 GetCellSize()
	{
		return CellSize;
	}
/*-------------------------------------------------------------------------------------*/
	public int GetReelsCount()
	{
		return ReelsCount;
	}
/*-------------------------------------------------------------------------------------*/
	public int GetWinSum()
	{
		return m_WinSum;
	}
/*-------------------------------------------------------------------------------------*/
	public int GetBet()
	{
		return GetBetByIndex(m_BetLineIndex);
	}
/*-------------------------------------------------------------------------------------*/
	public int GetBetByIndex(int BetIndex)
	{
		if(!m_IsTournamentActive)
		{
			return BetLineConfig[BetIndex];
		}
		else
		{
			return m_TournamentBet;
		}
	}
/*-------------------------------------------------------------------------------------*/
	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}
/*-------------------------------------------------------------------------------------*/
	public void SetBonusIconType(ESymbolTypeBookOfMaya _BonusType)
	{
		m_BonusIconType							= (int)_BonusType;
	}
/*-------------------------------------------------------------------------------------*/
	public ESymbolTypeBookOfMaya GetBonusIconType()
	{
		return (ESymbolTypeBookOfMaya)((int)m_BonusIconType);
	}
/*-------------------------------------------------------------------------------------*/
	public int GetBonusSpinCount()
	{
		return (int)m_BonusSpinCount;
	}

	private void InitReels()
	{
		// Both reel sets are built up front, each with its own random start position;
		// SetCurrentReel then picks which set is live.
		m_Reels_Base 							= new CReelBookOfMaya[ReelsCount];
		m_Reels_Bonus 							= new CReelBookOfMaya[ReelsCount];

		m_SpinedReels							= new int[ReelsCount];
		for (int i = 0; i < ReelsCount; ++i)
		{
			CReelBookOfMaya reelBase				= BaseReel[i];
			// Each reel gets its index, which it passes back as _ReelIndex in the symbol
			// callbacks.
			reelBase.Init							(this, i);
			reelBase.GetComponent<Transform>().SetParent(transform);
			reelBase.MoveOn							(UnityEngine.Random.Range(RandMin, RandMax));
			m_Reels_Base[i]							= reelBase;
		}

		for (int i = 0; i < ReelsCount; ++i)
		{
			CReelBookOfMaya reelBonus				= BonusReel[i];
			reelBonus.Init							(this, i);
			reelBonus.GetComponent<Transform>().SetParent(transform);
			reelBonus.MoveOn						(UnityEngine.Random.Range(RandMin, RandMax));
			m_Reels_Bonus[i]						= reelBonus;
		}

		// Shows the set that matches the loaded bonus state.
		SetCurrentReel							(m_IsBonusGameActive);
	}

	/// <summary>
	/// Swaps m_Reels and toggles the symbol objects of both sets, so later spins and stops apply
	/// only to the visible set.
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

	/// <summary>
	/// Only the symbol GameObjects of each reel are switched on or off, not the reel objects
	/// themselves.
	/// </summary>
	private void SetVisibleStatusReel(CReelBookOfMaya[] ReelList, bool IsVisible)
	{
		foreach (CReelBookOfMaya Reel in ReelList)
		{
			foreach(CSymbolBookOfMaya Symbol in Reel.m_Symbols)
			{
				Symbol.gameObject.SetActive(IsVisible);
			}
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void InitPayLines()
	{
		// These counters are advanced by the label offset methods, so they start at zero before
		// any payline is made.
		m_LeftLabelPositionYOffsets				= new int[SymbolsCount];
		m_RightLabelPositionYOffsets			= new int[SymbolsCount];
		for (int i = 0; i < SymbolsCount; ++i)
		{
			m_LeftLabelPositionYOffsets[i]		= 0;
			m_RightLabelPositionYOffsets[i]		= 0;
		}

		int LineCount							= PayLinesConfig.GetLinesCount();
		m_PayLines								= new CPayLine[LineCount];
		for (int i=0; i < LineCount; ++i)
		{
			// Each line is a fresh copy of PayLineBase, initialised with its index, the line
			// count, its colour and its cells from the config.
			CPayLine PayLine					= Instantiate(PayLineBase);
			PayLine.Init						(this,
													i, LineCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i),
													false,
													PayLinesConfig.LeftLabelX,
													PayLinesConfig.RighLabelX,
													true, true);
			PayLine.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i]						= PayLine;
		}
	}
/*-------------------------------------------------------------------------------------*/
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		// Builds a new payline object through the given cells in the scatter colour, with index 0
		// and count 0. CheckPayLines makes one for each scatter win.
		CPayLine PayLine						= Instantiate(PayLineBase);
		PayLine.Init							(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(),
													true,
													PayLinesConfig.LeftLabelX,
													PayLinesConfig.RighLabelX,
													true, true);
		PayLine.GetComponent<Transform>().SetParent(transform);
		return PayLine;
	}
	private void InitSymbols()
	{
		// Sized [reels, visible rows]; entries are filled as symbols land.
		m_Symbols								= new CSymbolBookOfMaya[ReelsCount,SymbolsCount];
	}
/*-------------------------------------------------------------------------------------*/
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolBookOfMaya _Symbol)
	{
		// Symbols reported outside the visible rows are ignored, so only visible cells enter
		// m_Symbols and the per-reel counts.
		if(_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
		{
			return;
		}

		m_Symbols[_ReelIndex, _SymbolIndex]		= _Symbol;
		m_SpinedReels[_ReelIndex]				+= 1;
		// ST_WILD is the symbol counted as a scatter here and in CheckPayLines.
		if (_Symbol.GetSymbolType() == ESymbolTypeBookOfMaya.ST_WILD)
		{
			++m_ScatterCount;
		}

		int k = m_Reels.Length;
		// The rest runs only once this reel's last visible symbol has landed.
		if(m_SpinedReels[_ReelIndex] == SymbolsCount)
		{
			bool HaveScatters = false;
			for (int i = 0; i < SymbolsCount; ++i)
			{
				if(m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeBookOfMaya.ST_WILD)
				{
					HaveScatters = true;
					break;
				}
			}
			bool IsRightToLeft						= CheckType == ECheckPayLinesType.CPT_RightToLeft;
			// Reels still to stop after this one. Left to right with 5 reels, reel 1 leaves 3;
			// right to left, reel 1 leaves 1.
			int ReelsLeft							= IsRightToLeft ? _ReelIndex : k - 1 - _ReelIndex;
			// The scatter sound plays when this reel holds a wild and the wilds so far plus the
			// reels left could still reach 3. With 2 wilds and 1 reel left, that is Scatters[1].
			AudioClip ReeltopAudio					= !HaveScatters || (m_ScatterCount + ReelsLeft) < 3 ? ReelStop : Scatters[m_ScatterCount - 1];

			m_Audio.PlayOneShot						(ReeltopAudio);

			// Once 2 ST_WILD symbols have landed, every reel still spinning (in stop order) is
			// made to spin longer. m_CanContinueSpin limits this to once per spin, and StopSpin
			// clears it so a manual stop is not extended.
			if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
			{
				// After the stop sound ends, the spin sound changes to the bonus spin sound.
				StartCoroutine(DelayAction(ReeltopAudio.length, delegate
				{
					m_Audio.Stop();
					m_Audio.PlayOneShot						(ReelSpinBonus);
				}));
				// Later reels spin progressively longer: with ScatterSpinTime 1.5 they get 1.5,
				// 2.25 and 3.0 seconds.
				float NewSpinTime						= ScatterSpinTime;
				for(int i = 1; i <= ReelsLeft; ++i)
				{
					m_Reels[IsRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(NewSpinTime, ScatterSpinSpeed);
					NewSpinTime							+= ScatterSpinTime / 2.0f;
				}
				m_CanContinueSpin						= false;
			}
		}
	}
/*-------------------------------------------------------------------------------------*/
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolBookOfMaya _Symbol)
	{
		// Every counted symbol reports once. When the count reaches zero, the result is checked
		// after the stop sound has had time to play.
		m_SpinedSymbolsCount					-= 1;
		if(m_SpinedSymbolsCount <= 0)
		{
			m_Audio.Stop						();
			StartCoroutine(DelayAction(ReelStop.length, delegate
			{
				CheckPayLines					();
				StopSpinButton.gameObject.SetActive	(false);
				m_CanShowStopSpinButton = false;
			}));
		}
	}
/*-------------------------------------------------------------------------------------*/
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		// The second flag decides the new bonus state; the first only picks which path follows
		// when the bonus goes on.
		bool IsBonus							= _IsBonusGameActive;
		m_IsBonusGameActive						= !_IsBonusGameFinished;
		SavePlayerStates						();

		m_IsWonEffectEnabled					= false;
		m_WonLinesIndex							= 0;
		HideAllWonEffects						();

		m_IsAutoSpin							= false;

		// A finished bonus marks an ad as due, clears the bonus icon type and starts the take/risk
		// prompt for the collected win.
		if(_IsBonusGameFinished)
		{
			m_WasBonusGamePlaing				= true;
			SetBonusIconType					(ESymbolTypeBookOfMaya.ST_INVALID);

			PlayWaitingTakeWon					();
		}
		else
		{
			// If the panel was shown during an active bonus, the bonus icon check runs again
			// before the next spin. A -1 result means an extra-bet respin has been scheduled
			// instead, so no spin starts here.
			if(IsBonus)
			{
				float Timeout					= CheckBonusGameIcon();
				if(Timeout != -1.0f)
				{
					StartCoroutine(DelayAction(Timeout, delegate
					{
						StartSpin				();
					}));
				}
			}
			else
			{
				StartSpin							();
			}
		}
	}
/*-------------------------------------------------------------------------------------*/
	public void OnRiskGameCardSelected()
	{
		TakeButton.interactable					= false;
		RiskButton.interactable					= false;
	}
/*-------------------------------------------------------------------------------------*/
	public void OnRiskGameFinished(ERiskResult _Result)
	{
		// A loss clears the win and leaves only the close button. A win doubles the sum, so 40
		// becomes 80. ERiskResult.RR_DeadHeat keeps the sum as it is.
		RiskButton.interactable					= true;
		if(_Result == ERiskResult.RR_Lost)
		{
			TakeButton.interactable					= false;
			RiskButton.gameObject.SetActive			(false);
			CloseRiskButton.gameObject.SetActive	(true);

			m_WinSum								= 0;
			WinText.text							= m_WinSum.ToString();
			SetTournamentsWin						(m_WinSum);
			m_Audio.PlayOneShot						(RiskLost);
		}
		else
		{
			TakeButton.interactable					= true;
			PlayWaitingTakeWon						();

			if(_Result != ERiskResult.RR_DeadHeat)
			{
				m_WinSum							*= 2;
				WinText.text						= m_WinSum.ToString();
				SetTournamentsWin					(m_WinSum);
				m_Audio.PlayOneShot					(RiskWon);
			}
		}
		SavePlayerStates						();
	}
/*-------------------------------------------------------------------------------------*/
	public void OnRiskGameHided()
	{
		// After the risk panel closes, credits and the tournament state are checked again, since
		// the win may have been lost.
		CheckCredits							();
		CheckTournamentsGame();
	}
/*-------------------------------------------------------------------------------------*/
	public override void ExitToLobby()
	{
		m_ButtonsAudio.PlayOneShot					(BackClose);
		// The scene changes only after ExitTimeout, so the close sound can play; the ads system is
		// shut down first when present.
		StartCoroutine(DelayAction(ExitTimeout, delegate
		{
			if(m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
			SceneManager.LoadScene					("Lobby");
		}));
	}
/*-------------------------------------------------------------------------------------*/
	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot					(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, delegate
		{
			if(m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
			// The current scene name is recorded in UserManager before the free credits scene is
			// opened.
			UserManager.Instance.SetPreviorsScene		("Slot1");
			SceneManager.LoadScene						("FreeCredits");
		}));
	}
/*-------------------------------------------------------------------------------------*/
	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot					(BackClose);
		StartCoroutine(DelayAction(ExitTimeout, delegate
		{
			if(m_AdsSystem != null)
			{
				m_AdsSystem.Shutdown();
			}
			SceneManager.LoadScene						("TournamentsMenu");
		}));
	}
/*-------------------------------------------------------------------------------------*/
	public void IncActivePayLines()
	{
		// At UserManager.Instance.MaxLines with the extra bet off, the increase button turns the
		// extra bet on instead of adding a line.
		if (m_ActivePayLinesCount == UserManager.Instance.MaxLines && !IsExtraBetActive)
		{
			m_Audio.PlayOneShot(ExtraBetActivation);
			IsExtraBetActive = true;
			SetStatusExtraBetActive();
			UpdateBetLineControls();
		}
		else
		{
			SetActivePayLinesCount(m_ActivePayLinesCount + 1);
		}
	}

	public void DecActivePayLines()
	{
		// While the extra bet is on, the first decrease turns it off; only later presses remove
		// lines.
		if (IsExtraBetActive)
		{
			m_Audio.PlayOneShot(ExtraBetDeactivation);
			IsExtraBetActive = false;
			SetStatusExtraBetActive();
			UpdateBetLineControls();
		}
		else
		{
			SetActivePayLinesCount(m_ActivePayLinesCount - 1);
		}
	}
/*-------------------------------------------------------------------------------------*/
	public void IncBetLine()
	{
		// The range and the debounce are checked in SetBetLineIndex.
		SetBetLineIndex(m_BetLineIndex + 1);
	}
/*-------------------------------------------------------------------------------------*/
	public void DecBetLine()
	{
		SetBetLineIndex(m_BetLineIndex - 1);
	}
/*-------------------------------------------------------------------------------------*/
	public void OnCheatBonusButtonClick()
	{
		// Grants 15 bonus spins, fixed and not taken from BonusSpinCount, and opens the bonus
		// panel the way a scatter win does in HideWonEffect.
		m_BonusSpinCount						= 15;
		m_BonusGame.ShowPanel					(m_IsBonusGameActive, false);
		if(m_IsTournamentActive && !m_IsBonusGameActive)
		{
			m_TournamentGame.SetUIVisible		(false, true);
		}
		m_IsBonusGameActive						= true;
	}
/*-------------------------------------------------------------------------------------*/
	public void OnCheatSwitchEffectButtonClick()
	{
		DebugPanel.SetActive					(!DebugPanel.activeSelf);
	}
/*-------------------------------------------------------------------------------------*/
	public void OnInfoButtonClick()
	{
		// Each button handler that calls IsButtonClickEnabled also restarts the debounce window
		// when it is accepted.
		if(IsButtonClickEnabled())
		{
			m_IsWonEffectEnabled				= false;
			m_WonLinesIndex						= 0;
			HideAllWonEffects					();

			m_MenuInfo.ShowInfoMenu				();
			TryUpdateMenuInfo					();
			m_ButtonsAudio.PlayOneShot(InfoClose);
		}
	}
/*-------------------------------------------------------------------------------------*/
	public void OnAutoButtonClick()
	{
		if(IsButtonClickEnabled())
		{
			// Starts no spin by itself. The end of the current spin sees m_IsAutoSpin and
			// schedules the next StartSpin.
			m_IsAutoSpin							= true;
			AutoButton.gameObject.SetActive			(false);
			StopAutoButton.gameObject.SetActive		(true);
			SpinButton.interactable					= false;
			StopSpinButton.gameObject.SetActive		(false);
			m_CanShowStopSpinButton = false;
			m_ButtonsAudio.PlayOneShot				(AutoStart);
		}
	}
/*-------------------------------------------------------------------------------------*/
	public void OnStopAutoButtonClick()
	{
		if(IsButtonClickEnabled())
		{
			m_IsAutoSpin							= false;
			// If a win is still on display, take, risk and spin are offered so the player can
			// settle it by hand.
			if(m_IsWonEffectEnabled)
			{
				AutoButton.gameObject.SetActive		(false);
				TakeButton.gameObject.SetActive		(true);
				RiskButton.gameObject.SetActive		(true);
				SpinButton.interactable				= true;
			}
			else
			{
				AutoButton.gameObject.SetActive		(true);
			}
			StopAutoButton.gameObject.SetActive		(false);
			m_ButtonsAudio.PlayOneShot				(AutoStop);
		}
	}
/*-------------------------------------------------------------------------------------*/
	public void OnTakeButtonClick()
	{
		if(IsButtonClickEnabled())
		{
			// Any open risk game is closed first, then the waiting effect stops before the win is
			// paid.
			if(m_IsRiskGameActive)
			{
				OnCloseRiskButtonClick			();
			}

			StopWaitingEfect();

			TakeButton.gameObject.SetActive			(false);
			RiskButton.gameObject.SetActive			(false);
			
			TakeWin									();
			TryShowVideoAds							();
		}
	}
/*-------------------------------------------------------------------------------------*/
	public void OnRiskButtonClick()
	{
		// The risk button stays visible but not interactable until OnRiskGameFinished enables it
		// again.
		m_IsRiskGameActive							= true;
		StopWaitingEfect							();

		m_IsWonEffectEnabled						= false;
		m_WonLinesIndex								= 0;
		HideAllWonEffects							();

		RiskButton.interactable						= false;
		
		m_RiskGame.ShowPanel						();
	}
/*-------------------------------------------------------------------------------------*/
	public void OnCloseRiskButtonClick()
	{
		m_ButtonsAudio.PlayOneShot					(InfoClose);
		// Closing the risk game hides take and risk but leaves both interactable for the next win.
		m_IsRiskGameActive							= false;

		m_RiskGame.HidePanel						();

		RiskButton.gameObject.SetActive				(false);
		RiskButton.interactable						= true;
		CloseRiskButton.gameObject.SetActive		(false);

		TakeButton.gameObject.SetActive				(false);
		TakeButton.interactable						= true;

		TryShowVideoAds								();
	}
/*-------------------------------------------------------------------------------------*/
	private void TakeWin()
	{
		m_IsWonEffectEnabled						= false;
		m_WonLinesIndex								= 0;
		HideAllWonEffects							();

		// The win is added even when it is zero; only a positive win updates the texts, the
		// tournament score and the save.
		m_Credits									+= m_WinSum;
		if(m_WinSum > 0)
		{
			m_Audio.PlayOneShot						(TakeWon);
			CreditsText.text						= m_Credits.ToString();
			AddTournamentsScore						(m_WinSum);
			m_WinSum								= 0;
			WinText.text							= m_WinSum.ToString();
			SetTournamentsWin						(m_WinSum);
			SavePlayerStates						();
		}

		// Runs after m_WinSum is cleared, so only credits count toward the next stake.
		CheckCredits								();
		CheckTournamentsGame();
	}
/*-------------------------------------------------------------------------------------*/
	private bool CheckCredits()
	{
		// Tournaments skip the credit check and always report that play can continue.
		if(m_IsTournamentActive)
		{
			return true;
		}
		else
		{
			bool CanPlayOnAnyLinesCount					= false;
			// Extra bet doubles each stake, as StartSpin charges it.
			int Credits									= m_Credits + m_WinSum;

			// Budget includes the unpaid win. The bet index drops to the highest one that fits the
			// current lines. Credits 30, bets {1,2,5,10}, index 3, 10 lines, no extra bet gives
			// 100, 50, then 20 at index 1. If none fits, the index drops to 0.
			for(int i = m_BetLineIndex; i >= 0; --i)
			{
				if(i == 0 || GetBetByIndex(i) * (int) m_ActivePayLinesCount * (!IsExtraBetActive ? 1 : 2) <= Credits)
				{
					m_BetLineIndex				= i;
					break;
				}
			}

			// Then lines drop until one fits. When not even one line does, the extra bet goes off
			// first, as DecActivePayLines does; without it the game is over.
			for(int i = m_ActivePayLinesCount; i >= 1; --i)
			{
				if(GetBet() * i * (!IsExtraBetActive ? 1 : 2) <= Credits)
				{
					m_ActivePayLinesCount				= i;
					CanPlayOnAnyLinesCount				= true;
					break;
				}
			}

			// With no line count affordable, the extra bet is turned off and the check runs again.
			// The second run cannot recurse, because the flag is now false.
			if(!CanPlayOnAnyLinesCount && IsExtraBetActive)
			{
				IsExtraBetActive						= false;
				SetStatusExtraBetActive					();
				return CheckCredits						();
			}

			// Controls are refreshed with the lowered bet index and line count.
			UpdateBetLineControls						();

			if(!CanPlayOnAnyLinesCount)
			{
				GameOver								();
				return false;
			}
			else
			{
				return true;
			}
		}
	}
/*-------------------------------------------------------------------------------------*/
	public void GameOver()
	{
		// Every betting and spinning control is disabled. Players outside tournaments get the
		// game-over menu; in a tournament, the tournament ends and its score is shown.
		InfoButton.interactable						= false;
		AutoButton.gameObject.SetActive				(false);
		AutoButton.interactable						= false;
		StopAutoButton.gameObject.SetActive			(false);
		RiskButton.interactable						= false;
		DecBetLineButton.interactable				= false;
		IncBetLineButton.interactable				= false;
		DecLinesButton.interactable					= false;
		IncLinesButton.interactable					= false;
		TakeButton.interactable						= false;
		SpinButton.interactable						= false;
		StopSpinButton.interactable					= false;

		m_ButtonsAudio.PlayOneShot					(InfoClose);
		if(!m_IsTournamentActive)
		{
			m_MenuInfo.ShowGameOverMenu					();
		}
		else
		{
			m_TournamentGame.GameOver					();
			m_MenuInfo.ShowTournamentOverMenu			(m_TournamentGame.GetScore());
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void SetActivePayLinesCount(int _Count)
	{
		// Accepted only outside the debounce window and for counts from 1 to m_PayLines.Length.
		// The lines in play are hidden before the new count is shown.
		if(IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
		{
			m_IsWonEffectEnabled				= false;
			m_WonLinesIndex						= 0;
			HideAllWonEffects					();

			for (int i = 0; i < m_ActivePayLinesCount; ++i)
			{
				m_PayLines[i].HideLine			();
			}

			m_ActivePayLinesCount				= _Count;

			for (int i = 0; i < m_ActivePayLinesCount; ++i)
			{
				m_PayLines[i].ShowLine			(m_MenuInfo.isActiveAndEnabled);
			}

			UpdateBetLineControls				();
			TryUpdateMenuInfo					();
			m_ButtonsAudio.PlayOneShot			(Lines);
			SavePlayerStates					();
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void SetBetLineIndex(int _Index)
	{
		// Accepted only for indices inside BetLineConfig and outside the debounce window.
		if(IsButtonClickEnabled() && _Index >= 0 && _Index < BetLineConfig.Length)
		{
			m_BetLineIndex						= _Index;

			m_IsWonEffectEnabled				= false;
			m_WonLinesIndex						= 0;
			HideAllWonEffects					();

			UpdateBetLineControls				();
			TryUpdateMenuInfo					();
			m_ButtonsAudio.PlayOneShot			(Bet);
			SavePlayerStates					();
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void UpdateBetLineControls()
	{
		// Shows the total stake StartSpin will charge, including the extra-bet factor.
		BetText.text							= (GetBet() * (int)m_ActivePayLinesCount * (!IsExtraBetActive ? 1 : 2)).ToString();
		LinesText.text							= m_ActivePayLinesCount.ToString();
		BetLineText.text						= GetBet().ToString();

		// Adding a line must stay within the line count and be payable from credits alone. Bet 2
		// with 9 lines and the extra bet needs 2 × 10 × 2 = 40 credits.
		bool CanIncreaseLines					= (int)m_ActivePayLinesCount < m_PayLines.Length &&
													GetBet() * ((int)m_ActivePayLinesCount + 1) * (!IsExtraBetActive ? 1 : 2) <= m_Credits;
		bool CanIncreaseBetRates				= (int)m_BetLineIndex < BetLineConfig.Length - 1 &&
													GetBetByIndex((int)m_BetLineIndex + 1) * (int)m_ActivePayLinesCount * (!IsExtraBetActive ? 1 : 2) <= m_Credits;
		// Betting controls work only when idle: no auto spin, bonus, won effect or risk game,
		// nothing still spinning and no unpaid win.
		bool IsSpinFinish						= !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
		// At max lines with the extra bet off, the increase button toggles the extra bet, so cost
		// does not decide its state.
		if (m_ActivePayLinesCount == UserManager.Instance.MaxLines && !IsExtraBetActive)
		{
			CanIncreaseLines = true;
		}

		IncLinesButton.interactable				= IsSpinFinish &&
			                                      CanIncreaseLines;
		IncBetLineButton.interactable			= IsSpinFinish &&
		                                          CanIncreaseBetRates;
		DecLinesButton.interactable				= IsSpinFinish &&
		                                          (int)m_ActivePayLinesCount > 1;
		DecBetLineButton.interactable			= IsSpinFinish &&
		                                          (int)m_BetLineIndex > 0;

		// Lines beyond the active count are always hidden.
		for (int i = (int) m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
		{
			m_PayLines[i].HideLine				();
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void SetBaseGameControlsVisible(bool _IsVisible)
	{
		BaseUIPanelImage.gameObject.SetActive	(_IsVisible);

		LinesText.gameObject.SetActive			(_IsVisible);
		BetText.gameObject.SetActive			(_IsVisible);
		BetLineText.gameObject.SetActive		(_IsVisible);
		CreditsText.gameObject.SetActive		(_IsVisible);
		WinText.gameObject.SetActive			(_IsVisible);
		DecBetLineButton.gameObject.SetActive	(_IsVisible);
		IncBetLineButton.gameObject.SetActive	(_IsVisible);
		DecLinesButton.gameObject.SetActive		(_IsVisible);
		IncLinesButton.gameObject.SetActive		(_IsVisible);
		// Hiding the base controls hides every payline as well; showing them leaves the lines to
		// the other methods.
		if(!_IsVisible)
		{
			for (int i = 0; i < m_PayLines.Length; ++i)
			{
				m_PayLines[i].HideLine			();
			}
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void TryUpdateMenuInfo()
	{
		// Pay table values are refreshed only while the info menu is active.
		if(m_MenuInfo.isActiveAndEnabled)
		{
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), (int)m_ActivePayLinesCount);
		}
	}
/*-------------------------------------------------------------------------------------*/
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		// Reel and row counts divide as integers, so the middle cell maps to zero. With 5 reels
		// and 3 rows, coordinate (0, 0) gives (-2 × 1.415, -1 × 1.29) = (-2.83, -1.29).
		return new Vector2( (_Coord.x - ReelsCount / 2) * CellSize.x,
							(_Coord.y - SymbolsCount / 2) * CellSize.y);
	}
/*-------------------------------------------------------------------------------------*/
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		// Each call for a row advances its counter and gives labels that alternate around the row
		// centre. Counters 0, 1, 2, 3, 4 give 0, -1, +1, -2, +2 steps of 0.258.
		float symYOffsets						= CellSize.y / LabelOnSymbol;
		int yTmp								= m_LeftLabelPositionYOffsets[_SymbolIndex];
		m_LeftLabelPositionYOffsets[_SymbolIndex]++;
		if (yTmp % 2 != 0)
		{
			yTmp								= (-yTmp - 1);
		}
		return (yTmp / 2) * symYOffsets;
	}
/*-------------------------------------------------------------------------------------*/
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		// Same alternating scheme as the left side, with its own counters.
		float symYOffsets						= CellSize.y / LabelOnSymbol;
		int yTmp								= m_RightLabelPositionYOffsets[_SymbolIndex];
		m_RightLabelPositionYOffsets[_SymbolIndex]++;
		if (yTmp % 2 != 0)
		{
			yTmp								= (yTmp * -1) - 1;
		}
		return (yTmp / 2) * symYOffsets;
	}

/*-------------------------------------------------------------------------------------*/
	private void CheckPayLines()
	{
		m_WonLinesIndex							= 0;
		m_IsWonEffectEnabled					= false;
		m_WonLines.Clear						();

		// Line and scatter wins are skipped while an extra-bet respin is flagged; that respin is
		// evaluated only through the bonus icon path below.
		if (!m_BonusGame.IsExtraBetSpinned)
		{
			for (int i = 0; i < m_ActivePayLinesCount; ++i)
			{
				List<int> yCoords						= new List<int>();
				List<CSymbolBookOfMaya> WonIcons		= new List<CSymbolBookOfMaya>();   // Последовательность выигрышных иконок

				List<int> yScatterCoords				= new List<int>();                 // Определение содержит ли выигрышная линия скаттер
				List<CSymbolBookOfMaya> ScatterIcons	= new List<CSymbolBookOfMaya>();

				Vector2[] LineCells					= PayLinesConfig.GetLineCells(i);
				// CPT_RightToLeft starts at the last cell of the line and walks backwards (x = k
				// - j). The other type walks forward from cell 0.
				int k									= CheckType == ECheckPayLinesType.CPT_RightToLeft ? LineCells.Length - 1 : 0;

				CSymbolBookOfMaya Icon				= m_Symbols[(int)LineCells[k].x, (int)LineCells[k].y];
				ESymbolTypeBookOfMaya CurSymbolType	= Icon.GetSymbolType();
				// A wild in the first cell leaves the run's symbol type open, so the first
				// non-wild after it decides what the line pays.
				ESymbolTypeBookOfMaya NextSymbolType
							= CurSymbolType == ESymbolTypeBookOfMaya.ST_WILD ?
							ESymbolTypeBookOfMaya.ST_INVALID : CurSymbolType;
				// yCoords holds positions along the line, not rows.
				yCoords.Add							(k);
				WonIcons.Add						(Icon);

				if (CurSymbolType == ESymbolTypeBookOfMaya.ST_WILD)
				{
					yScatterCoords.Add				(k);
					ScatterIcons.Add				(Icon);
				}

				
				for (int j = 1; j < LineCells.Length; ++j)
				{
					int x							= (CheckType == ECheckPayLinesType.CPT_RightToLeft ? k - j : j);
					CSymbolBookOfMaya Icon2			= m_Symbols[(int)LineCells[x].x, (int)LineCells[x].y];
					ESymbolTypeBookOfMaya SymbolType= Icon2.GetSymbolType();
					// The run ends at the first cell that is neither a wild nor the run's symbol
					// type. A, WILD, A, B gives a run of 3.
					if(NextSymbolType != ESymbolTypeBookOfMaya.ST_INVALID &&
					   NextSymbolType != SymbolType &&
					   SymbolType != ESymbolTypeBookOfMaya.ST_WILD)
					{
						break;
					}
					else
					{
						// Only non-wild cells change the paying symbol type and Icon, so Icon is
						// the symbol whose cost and minimum size apply.
						if(SymbolType != ESymbolTypeBookOfMaya.ST_WILD)
						{
							NextSymbolType			= SymbolType;
							Icon					= Icon2;
						}

						yCoords.Add					(x);
						WonIcons.Add				(Icon2);

						// A wild joins the scatter run only when every cell before it was also a
						// wild. Any other cell empties the run.
						if (yScatterCoords.Count == j && SymbolType == ESymbolTypeBookOfMaya.ST_WILD)
						{
							yScatterCoords.Add		(x);
							ScatterIcons.Add		(Icon2);
						}
						else
						{
							yScatterCoords.Clear();
							ScatterIcons.Clear();
						}
					}
					CurSymbolType					= SymbolType;
				}

				int IconCount							= yCoords.Count;
				// If the whole run was wild, Icon is still the first wild, so the wild's minimum
				// size applies.
				int MinLinkSize							= Icon.GetMinSize();

				int ScatterCount						= yScatterCoords.Count;
				// With no scatter run, the minimum is the reel count, which a run of length zero
				// never meets.
				int MinScatterLinkSize					= GetReelsCount();
				if(ScatterCount != 0)
				{
					MinScatterLinkSize					= ScatterIcons[0].GetMinSize();
				}

				if(IconCount >= MinLinkSize || ScatterCount >= MinScatterLinkSize)
				{
					// A symbol run pays cost × line bet. A scatter run on a line also multiplies
					// by the active line count.
					int RestCost						= Icon.GetCost(IconCount) * GetBet();

					int ScatterCost						= 0;
					if(ScatterCount != 0)
					{
						ScatterCost						= ScatterIcons[0].GetCost(ScatterCount) * GetBet() * (int) m_ActivePayLinesCount;
					}

					// The higher of the two wins. On a tie, the scatter run is recorded instead.
					if(RestCost > ScatterCost)
					{
						float LocalWonEffectTime		= WonEffectTime;
						EWonType LocalWonType			= EWonType.WT_BASE;
						// The sound is picked by the integer value of the paying symbol type.
						AudioClip LocalWonSound			= IconsWonShort[(int)NextSymbolType];

						if( IconCount >= ExtraWonEffectIconCount)
						{
							LocalWonEffectTime				= ExtraWonEffectTime;
							LocalWonType					= EWonType.WT_EXTRA;
							LocalWonSound					= IconsWonLong[(int)NextSymbolType];
						}

						// Greys the board only before the first line is recorded and only in a
						// bonus (see SetGreyscaleIconMode); the winning icons then get their
						// effect.
						SetGreyscaleIconMode				();
				
						foreach(CSymbolBookOfMaya TmpIcon in WonIcons)
						{
							TmpIcon.ShowWonEffect			(LocalWonType);
						}
						m_WonLines.Add(new CWonLineBookOfMaya(RestCost, m_PayLines[i], yCoords, WonIcons, LocalWonEffectTime, LocalWonType, m_Audio, LocalWonSound));
						m_WinSum						+= RestCost;
					}
					else
					{
						SetGreyscaleIconMode				();
				
						foreach(CSymbolBookOfMaya TmpIcon in WonIcons)
						{
							TmpIcon.ShowWonEffect			(EWonType.WT_BASE);
						}
						// A scatter run is recorded with the scatter cells only, the base effect
						// and IconsWonShort[0].
						m_WonLines.Add(new CWonLineBookOfMaya(ScatterCost, m_PayLines[i], yScatterCoords, ScatterIcons, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
						m_WinSum					+= ScatterCost;
					}
				}
				
			}
		}

		// Wilds anywhere on the board also count as a scatter win, apart from any payline.
		if (!m_BonusGame.IsExtraBetSpinned)
		{
			List<Vector2> ScatterCoords				= new List<Vector2>();                 // Координаты скаттеров на поле
			List<int> yScatterCoords				= new List<int>();
			List<CSymbolBookOfMaya> ScatterIcons	= new List<CSymbolBookOfMaya>();
			int s									= 0;

			for(int x = 0; x < ReelsCount; x++)
			{
				for(int y = 0; y < SymbolsCount; y++)
				{
					CSymbolBookOfMaya Icon			= m_Symbols[x, y];
					if(Icon.GetSymbolType() == ESymbolTypeBookOfMaya.ST_WILD)
					{
						ScatterCoords.Add			(new Vector2(x, y));
						ScatterIcons.Add			(Icon);
						// Scatter positions are numbered 0 to s - 1 in board order, reel by reel.
						yScatterCoords.Add			(s++);
					}
				}
			}

			// The first wild's minimum size decides whether the count pays. With 3 wilds, cost 2,
			// bet 5 and 10 lines, RealWonSum is 2 × 5 × 10 = 100.
			if(ScatterIcons.Count > 0 && ScatterIcons[0].GetMinSize() <= s)
			{
				SetGreyscaleIconMode				();

				// This scatter line is always the last entry in m_WonLines, which HideWonEffect
				// relies on to spot a scatter win at the end of a cycle.
				CPayLine ScatterLine				= CreateScatterLine(ScatterCoords);
				int RealWonSum						= ScatterIcons[0].GetCost(s) * GetBet() * (int) m_ActivePayLinesCount;
				m_WonLines.Add(new CWonLineBookOfMaya(RealWonSum, ScatterLine, yScatterCoords, ScatterIcons, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
				m_WinSum							+= RealWonSum;

				// Take and risk are blocked, since the scatter win leads into the bonus panel.
				TakeButton.interactable				= false;
				RiskButton.interactable				= false;
			}

			WinText.text							= m_WinSum.ToString();
			SetTournamentsWin						(m_WinSum);
			SavePlayerStates						();
		}

		// Outside tournaments, evaluation stops when CheckCredits has ended the game. The unpaid
		// win counts toward the stake in that check.
		if(!m_IsTournamentActive && !CheckCredits())
		{
			return;
		}

		if (m_IsBonusGameActive)
		{
			m_BonusGame.SetWinText				(m_WinSum);
		}

		// A spin with no wins stops here when the tournament can no longer continue.
		if(m_WonLines.Count == 0 && !CheckTournamentsGame())
		{
			Debug.Log("Странна все это!");
			return;
		}

		if(!m_IsAutoSpin)
		{
			SpinButton.interactable				= true;
			AutoButton.gameObject.SetActive		(false);
		}
		// Wins are settled by the player in manual mode. In auto mode the effect cycle in
		// HideWonEffect carries on by itself.
		if (m_WonLines.Count > 0)
		{
			if(!m_IsAutoSpin)
			{
				TakeButton.gameObject.SetActive		(true);
				RiskButton.gameObject.SetActive		(true);
			}
			m_IsWonEffectShowFirstTime			= true;
			ShowAllWonEffects					();
		}
		else if (m_IsBonusGameActive)
		{
			// A bonus spin without line wins goes on to the bonus icon check. A -1 result means a
			// respin has been scheduled, so nothing more is queued.
			float Timeout						= CheckBonusGameIcon();
			if(Timeout != -1.0f)
			{
				StartCoroutine(DelayAction(Timeout, delegate
				{
					OnBonusEffectFinished			();
				}));
			}
		}
		else if(m_IsAutoSpin)
		{
			// An auto spin with no win still goes through TakeWin for its credit check before the
			// next spin.
			TakeWin							();
			StartCoroutine(DelayAction(AutoSpinTimeout, delegate
			{
				StartSpin				();
			}));
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void SetGreyscaleIconMode()
	{
		// Acts only in grayscale mode, during a bonus and while no won line has been recorded yet,
		// so each evaluation greys the board at most once.
		if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0 || !IsBonusGameActive())
		{
			return;
		}

		int x										= 0;
		int y										= 0;
		CSymbolBookOfMaya[,]	Items = m_Symbols;
		x = Items.GetLength(0);
		y = Items.GetLength(1);
		for (int i = 0; i < x; ++i)
		{
			for (int j = 0; j < y; ++j)
			{
				CSymbolBookOfMaya Item = Items[i, j];
				if(Item != null)
				{
					Item.SetGrayScaleMode	();
				}
			}
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void ShowAllWonEffects()
	{
		// The cycle always starts from the first won line, and bonus background music pauses while
		// it runs.
		m_IsWonEffectEnabled						= true;
		m_WonEffectTime								= 0.0f;
		m_WonLinesIndex								= 0;

		if(m_IsBonusGameActive)
		{
			m_BonusBackAudio.Pause					();
		}
		ShowWonEffect								();
	}
/*-------------------------------------------------------------------------------------*/
	private void HideAllWonEffects()
	{
		// Any playing effect sound stops, and every payline and landed symbol returns to its base
		// look. Null checks cover cells that have not landed yet.
		if(m_Audio.isPlaying)
		{
			m_Audio.Stop							();
		}

		foreach(CPayLine Line in m_PayLines)
		{
			Line.HideOutLines						();
			Line.SetLabelBaseColor					();
		}

		int x = 0;
		int y = 0;
		CSymbolBookOfMaya[,]					Items = m_Symbols;
		x = Items.GetLength(0);
		y = Items.GetLength(1);
		for (int i = 0; i < x; ++i)
		{
			for (int j = 0; j < y; ++j)
			{
				CSymbolBookOfMaya Item = Items[i, j];
				if(Item != null)
				{
					Item.SetBaseColor			();
					Item.HideWonEffect			();
				}
			}
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void ShowWonEffect()
	{
		// Reads m_WonLines[m_WonLinesIndex], so the index must be in range. The show time comes
		// from the line on the first pass and from WonEffectShowSecondTime afterwards.
		SetDarkColor								();

		CWonLineBookOfMaya WonLine					= m_WonLines[m_WonLinesIndex];
		m_EffectTimeout								= m_IsWonEffectShowFirstTime ? WonLine.GetShowTime() : WonEffectShowSecondTime;
		// Before a scatter line is shown, every symbol's effect is cleared so only the scatter
		// cells light up.
		if(WonLine.IsScatter())
		{
			int x = 0;
			int y = 0;
			CSymbolBookOfMaya[,]				Items = m_Symbols;
			x = Items.GetLength(0);
			y = Items.GetLength(1);
			for (int i = 0; i < x; ++i)
			{
				for (int j = 0; j < y; ++j)
				{
					Items[i, j].HideWonEffect();
				}
			}
		}
		WonLine.ShowWonEffect						(m_IsWonEffectShowFirstTime);
	}
/*-------------------------------------------------------------------------------------*/
	private void HideWonEffect()
	{

		// Moves to the next won line. After the last one, the cycle ends and the next step depends
		// on the kind of win and the mode.
		m_WonEffectTime								= 0.0f;
		bool IsScatter								= m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect	(false);
		m_WonLinesIndex								+= 1;
		if(m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect							();
		}
		else
		{
			m_IsWonEffectEnabled					= false;
			bool IsFirstTime						= m_IsWonEffectShowFirstTime;
			m_IsWonEffectShowFirstTime				= false;
			m_WonLinesIndex							= 0;
			foreach(CPayLine Line in m_PayLines)
			{
				Line.HideOutLines					();
				Line.SetLabelBaseColor				();
			}

			if(m_IsBonusGameActive)
			{
				m_BonusBackAudio.Play				();
			}

			// The last line is the board scatter line when there is one, so this starts or extends
			// the bonus: 3 spins left plus 10 gives 13.
			if(IsScatter)
			{
				SetDarkColor						();

				if(!m_IsBonusGameActive)
				{
					m_BonusSpinCount				= BonusSpinCount;
				}
				else
				{
					m_BonusSpinCount				+= BonusSpinCount;
				}

				// The panel gets the bonus flag from before this win; the flag is set right after.
				m_BonusGame.ShowPanel				(m_IsBonusGameActive, false);
				if(m_IsTournamentActive && !m_IsBonusGameActive)
				{
					m_TournamentGame.SetUIVisible		(false, true);
				}
				m_IsBonusGameActive					= true;
				SavePlayerStates					();
			}
			else if(m_IsBonusGameActive)
			{
				float Timeout						= CheckBonusGameIcon();
				if(Timeout != -1.0f)
				{
					StartCoroutine(DelayAction(Timeout, delegate
					{
						OnBonusEffectFinished		();
					}));
				}
			}
			else if(m_IsAutoSpin)
			{
				// Auto mode pays the win and spins again after AutoSpinTimeout, unless the
				// tournament has ended.
				TakeWin();
				if(CheckTournamentsGame())
				{
					StartCoroutine(DelayAction(AutoSpinTimeout, delegate
					{
						StartSpin				();
					}));
				}
			}
			else
			{
				// Manual mode replays the won lines until the player acts; the waiting prompt
				// starts only after the first pass.
				ShowAllWonEffects					();
				if(IsFirstTime)
				{
					PlayWaitingTakeWon				();
				}
			}
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void SetDarkColor()
	{
		// Symbols are darkened only in ET_DarkColor mode, while payline labels darken in every
		// mode.
		if(m_CheatEffectType == EEffectType.ET_DarkColor)
		{
			int x = 0;
			int y = 0;
			CSymbolBookOfMaya[,]				Items = m_Symbols;
			x = Items.GetLength(0);
			y = Items.GetLength(1);
			for (int i = 0; i < x; ++i)
			{
				for (int j = 0; j < y; ++j)
				{
					Items[i, j].SetDarkColor	();
				}
			}
		}
		foreach(CPayLine Line in m_PayLines)
		{
			Line.SetLabelDarkColor			();
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void FinishBonusGame()
	{
		// The panel is told the bonus is finished, the spin count is cleared and take/risk are
		// offered for the collected win.
		m_BonusGame.ShowPanel						(m_IsBonusGameActive, true);
		m_BonusSpinCount							= 0;
		TakeButton.gameObject.SetActive				(true);
		RiskButton.gameObject.SetActive				(true);
		AutoButton.gameObject.SetActive				(false);
		StopAutoButton.gameObject.SetActive			(false);
	}
/*-------------------------------------------------------------------------------------*/
	private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return 							new WaitForSeconds(_DeltaTime);
		_Callback.Invoke						();
	}

/*-------------------------------------------------------------------------------------*/
	private bool IndexExistInReelWithBonusIcon(int Index)
	{
		return IndexReelWithBonusIcon[Index];
	}

	/// <summary>
	/// Compares references one by one with every converted symbol.
	/// </summary>
	private bool ExistInBonusSymbolOnReels(CSymbolBookOfMaya CheckSymbol)
	{
		foreach (CSymbolBookOfMaya Symbol in BonusSymbolOnReels)
		{
			if (Symbol == CheckSymbol)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns how long the bonus icon effects take. It returns 0 when too few reels show the bonus
	/// icon, and -1 when an extra-bet respin has been scheduled instead.
	/// </summary>
	private float CheckBonusGameIcon()
	{
		HideAllWonEffects();
		List<Vector2> yCoords					= new List<Vector2>();
		List<int> xCoords						= new List<int>();
		List<CSymbolBookOfMaya> WonIcons		= new List<CSymbolBookOfMaya>();

		for(int x = 0; x < ReelsCount; x++)
		{
			for(int y = 0; y < SymbolsCount; y++)
			{
				CSymbolBookOfMaya Icon			= m_Symbols[x, y];
				if(Icon.GetSymbolType() == GetBonusIconType())
				{
					WonIcons.Add				(Icon);
					// yCoords and xCoords hold one entry per reel that shows the icon.
					if(!xCoords.Contains(x))
					{
						yCoords.Add				(new Vector2(x, y));
						xCoords.Add				(x);
					}
				}
			}
		}

		int WonIconsCount						= yCoords.Count;
		// The count of reels showing the icon must reach the first bonus icon's minimum size.
		if(WonIconsCount == 0 || WonIconsCount < WonIcons[0].GetMinSize())
		{
			return 0;
		}
		else
		{
			int x = 0;
			int y = 0;
			CSymbolBookOfMaya[,]				Items = m_Symbols;
			x = Items.GetLength(0);
			y = Items.GetLength(1);
			for (int i = 0; i < x; ++i)
			{
				for (int j = 0; j < y; ++j)
				{
					Items[i, j].HideWonEffect();
				}
			}

			// In grayscale mode the bonus icons keep their normal look while everything else
			// greys.
			if (m_CheatEffectType == EEffectType.ET_Grayscale)
			{
				foreach(CSymbolBookOfMaya WonIcon in WonIcons)
				{
					WonIcon.SetDefaultMode			();
				}
			}

			var BonusAnimatorController				= WonIcons[0].GetAnimatorController();
			// Price comes from the count of reels showing the bonus icon, times the line bet. With
			// 3 reels, cost 20 and bet 2, that is 40. Each active payline adds it once, so 10
			// lines pay 400.
			int BonusIconSum						= WonIcons[0].GetCost(WonIconsCount) * GetBet();
			// Accumulated delay for all scheduled steps, and the value returned at the end.
			float ReelStopTime = 0.0f;
			for(int u = 0; u < ReelsCount; u++)
			{
				for(int v = 0; v < SymbolsCount; v++)
				{
					CSymbolBookOfMaya Icon			= m_Symbols[u,v];
					if(Icon.GetSymbolType() != GetBonusIconType())
					{
						// Every non-bonus symbol greys at once, because ReelStopTime is still zero
						// here. Symbols converted by an earlier pass are skipped during an
						// extra-bet respin.
						if (!m_BonusGame.IsExtraBetSpinned || (m_BonusGame.IsExtraBetSpinned && !ExistInBonusSymbolOnReels(Icon)))
						{
							StartCoroutine(DelayAction(ReelStopTime, delegate
							{
								Icon.SetGrayScaleMode();
							}));
						}
					}
				}
			}

			// Every non-bonus symbol on a reel holding a bonus icon turns into the bonus symbol,
			// bottom row first. Each one is staggered by BonusSetingIconTimeout. Each reel is
			// walked once.
			foreach (Vector2 WonIconCoords in yCoords)
			{
				for(int SymbolIndex = SymbolsCount - 1; SymbolIndex >= 0; SymbolIndex--)
				{
					CSymbolBookOfMaya Icon			= m_Symbols[(int)WonIconCoords.x, SymbolIndex];
					if(Icon.GetSymbolType() != GetBonusIconType())
					{
						// Each symbol to convert adds BonusSetingIconTimeout. Two reels with two
						// symbols each to convert are converted at 0.25, 0.5, 0.75 and 1.0
						// seconds.
						ReelStopTime				+= BonusSetingIconTimeout;
						if (!m_BonusGame.IsExtraBetSpinned || (m_BonusGame.IsExtraBetSpinned && !ExistInBonusSymbolOnReels(Icon)))
						{
							StartCoroutine(DelayAction(ReelStopTime, delegate
							{
								Icon.SetDefaultMode				();
								Icon.SetBonusAnimatorController	(BonusAnimatorController);
								// Recorded so the next pass after a respin leaves this symbol
								// alone.
								BonusSymbolOnReels.Add(Icon);
								m_Audio.PlayOneShot(IconsSetBonus);
							}));
						}
					}
				}
			}

			// On the first pass with the extra bet on, the reels holding the icon are marked. If
			// any other symbol is on the board, the rest respin after the conversions finish and
			// -1 is returned.
			if (IsExtraBetActive == true && m_BonusGame.IsExtraBetSpinned == false)
			{
				m_BonusGame.IsExtraBetSpinned = true;

				IndexReelWithBonusIcon.Clear();
				BonusSymbolOnReels.Clear();
				for (int i = 0; i < ReelsCount; ++i)
				{
					IndexReelWithBonusIcon.Add(false);
				}

				// Set by any non-bonus symbol anywhere, including on reels that hold the icon.
				bool thereIsNotBonusIcon = false;
				for (int x1 = 0; x1 < ReelsCount; x1++)
				{
					for (int y1 = 0; y1 < SymbolsCount; y1++)
					{
						CSymbolBookOfMaya Icon = m_Symbols[x1, y1];
						if (Icon.GetSymbolType() == GetBonusIconType())
						{
							IndexReelWithBonusIcon[x1] = true;
						}
						else
						{
							thereIsNotBonusIcon = true;
						}
					}
				}

				if (thereIsNotBonusIcon == true)
				{
					StartCoroutine(DelayAction(ReelStopTime + BonusPlayEffectTimeout, delegate
					{
						SpinExtraBetMode();
					}));
					return -1.0f;
				}
			}

			List<CWonLineBookOfMaya> BonusIconsWonLines	= new List<CWonLineBookOfMaya>();
			List<CSymbolBookOfMaya> BonusLineIcons		= new List<CSymbolBookOfMaya>();

			for (int i = 0; i < m_ActivePayLinesCount; ++i)
			{
				Vector2[] LinesPosition				= PayLinesConfig.GetLineCells(i);

				List<CSymbolBookOfMaya> WonLinesIcons		= new List<CSymbolBookOfMaya>();

				// For each reel showing the icon, the line's cell on that reel is added to the
				// line's icons.
				for (int j = 0; j < yCoords.Count; ++j)
				{
					for (int k = 0; k < LinesPosition.Length; ++k)
					{
						if(yCoords[j].x == LinesPosition[k].x)
						{
							CSymbolBookOfMaya WonLineIcon = m_Symbols[(int)LinesPosition[k].x, (int)LinesPosition[k].y];
							WonLinesIcons			.Add(WonLineIcon);
							BonusLineIcons.Add		(WonLineIcon);
						}
					}
				}
				// Every active payline pays BonusIconSum, with the reel indices as its
				// coordinates.
				BonusIconsWonLines.Add				(new CWonLineBookOfMaya(BonusIconSum, m_PayLines[i], xCoords, WonLinesIcons, 0, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
			}

			for (int j = 0; j < BonusLineIcons.Count; ++j)
			{
				CSymbolBookOfMaya specialIcon = BonusLineIcons[j];
				StartCoroutine(DelayAction(ReelStopTime + BonusPlayEffectTimeout, delegate
				{
					specialIcon.ShowWonEffect(EWonType.WT_BONUS);
				}));
			}

			// Lines are shown one after another, BonusPlayEffectTimeout apart; each adds
			// BonusIconSum to m_WinSum when it appears, so the win counter climbs in steps.
			for(int h = 0; h < BonusIconsWonLines.Count; h++)
			{
				CWonLineBookOfMaya BonusWonLine		= BonusIconsWonLines[h];
				ReelStopTime						+= BonusPlayEffectTimeout;
				StartCoroutine(DelayAction(ReelStopTime, delegate{
					SetDarkColor();
				}));
				
				StartCoroutine(DelayAction(ReelStopTime, delegate{
					BonusWonLine.ShowWonEffect(false);
					m_WinSum += BonusIconSum;
					WinText.text=m_WinSum.ToString();
					SetTournamentsWin(m_WinSum);
					m_BonusGame.SetWinText(m_WinSum);
				}));
				StartCoroutine(DelayAction(ReelStopTime + BonusPlayEffectTimeout, delegate
				{
					BonusWonLine.HideWonEffect	(false);
				}));
			}
			// One more step clears all effects after the last line, and that moment is the total
			// returned.
			ReelStopTime += BonusPlayEffectTimeout;
			StartCoroutine(DelayAction(ReelStopTime, delegate
			{
				HideAllWonEffects();
			}));

			SavePlayerStates						();
			// The flag is cleared, so the next spin is checked normally.
			m_BonusGame.IsExtraBetSpinned			= false;
			return ReelStopTime;
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void OnBonusEffectFinished()
	{
		// The last bonus spin finishes the bonus game; otherwise the next free spin starts.
		if(m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
		}
		else
		{
			StartSpin							();
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void PlayWaitingTakeWon()
	{
		// Take and risk become active and the alternating highlight starts.
		TakeButton.interactable					= true;
		RiskButton.interactable					= true;

		m_IsWaitingEnabled						= true;
		PlayWaitingEffect						();
	}
/*-------------------------------------------------------------------------------------*/
	private void PlayWaitingEffect()
	{
		// Each cycle has 4 steps across PlayWaitingEffectTime, at 0, 0.5, 1.0 and 1.5 seconds:
		// even steps highlight take and odd steps highlight risk. The cycle then schedules itself
		// again.
		if(m_IsWaitingEnabled)
		{
			float Timeout							= 0.0f;
			int k									= 4;
			for(int i = 0; i < k; ++i)
			{
				Timeout								= PlayWaitingEffectTime / (float)k * (float)i;
				bool IsTakeEnabled					= i % 2 == 0;
				StartCoroutine(DelayAction(Timeout, delegate
				{
					SetTakeRiskButtonSprite				(IsTakeEnabled, !IsTakeEnabled);
				}));
			}

			m_Audio.PlayOneShot							(WaitingTakeWon);
			m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, delegate
			{
				PlayWaitingEffect						();
			}));
		}
	}
/*-------------------------------------------------------------------------------------*/
	private void StopWaitingEfect()
	{
		// Sprites are restored before the flag is cleared, because SetTakeRiskButtonSprite acts
		// only while the flag is set. Step callbacks still pending find the flag false and do
		// nothing.
		SetTakeRiskButtonSprite						(true, true);
		if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
		m_IsWaitingEnabled							= false;
	}
/*-------------------------------------------------------------------------------------*/
	private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		// Sprites change only while the waiting effect is on.
		if(m_IsWaitingEnabled)
		{
			TakeButton.image.sprite						= _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
			RiskButton.image.sprite						= _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
		}
	}
/*-------------------------------------------------------------------------------------*/
	public override void SavePlayerStates()
	{
		// Outside tournaments, bonus state goes to ObscuredPrefs and credits, lines, bet and win
		// go through UserManager. In tournaments, everything goes to the tournament game.
		if(!m_IsTournamentActive)
		{
			ObscuredPrefs.SetBool					("IsBonusGameActive", m_IsBonusGameActive);
			ObscuredPrefs.SetInt					("BonusIconType", m_BonusIconType);
			ObscuredPrefs.SetInt					("BonusSpinCount", m_BonusSpinCount);

			ObscuredPrefs.Save						();

			UserManager.Instance.SetLinesCount		(m_ActivePayLinesCount);
			UserManager.Instance.SetBetIndex		(m_BetLineIndex);
			UserManager.Instance.SetWinSum			(m_WinSum);

			UserManager.Instance.SaveUserStates		(m_Credits);
		}
		else
		{
			m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
		}
	}

	private void LoadPlayerStates()
	{
		// The tournament flag is read first, because it decides where the rest comes from.
		m_IsTournamentActive					= ObscuredPrefs.GetBool("IsTournamentActive");
		if(!m_IsTournamentActive)
		{
			m_Credits								= ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
			// Line count always starts at UserManager.Instance.MaxLines on load, whatever count
			// was saved.
			m_ActivePayLinesCount			= UserManager.Instance.MaxLines;

			m_BetLineIndex							= ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
			m_WinSum								= ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
			m_IsBonusGameActive						= ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
			m_BonusIconType							= ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
			m_BonusSpinCount						= ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
		}
		else
		{
			CCurrentTournamentData CurrentTournamentData = UserManager.Instance.GetCurrentTournament();

			// Tournaments always start from DefaultCredits and bet index 0, with the bet, win and
			// bonus state taken from the current tournament data.
			m_Credits								= DefaultCredits;
			m_ActivePayLinesCount					= UserManager.Instance.MaxLines;
			m_BetLineIndex							= 0;
			m_TournamentBet							= CurrentTournamentData.m_Bet;
			m_WinSum								= CurrentTournamentData.m_WinSum;
			m_IsBonusGameActive						= CurrentTournamentData.m_IsBonusGameActive;
			m_BonusIconType							= CurrentTournamentData.m_BonusIconType;
			m_BonusSpinCount						= CurrentTournamentData.m_BonusSpinCount;
			m_TournamentGame.LoadPlayerStates(CurrentTournamentData.m_ID, CurrentTournamentData.m_Score,
				                                  CurrentTournamentData.m_SpinCount, CurrentTournamentData.m_TimeLeft);
		}
		// Every session starts with the extra bet on and the matching panel sprite.
		IsExtraBetActive = true;
		SetStatusExtraBetActive();
	}
	private void TryShowVideoAds()
	{
		// The flag is cleared before the video is requested, so one finished bonus gives at most
		// one video.
		if(m_WasBonusGamePlaing)
		{
			m_WasBonusGamePlaing	= false;
			if(m_AdsSystem != null)
			{
				m_AdsSystem.ShowVideo();
			}
		}
	}
	private bool IsButtonClickEnabled()
	{
		// An accepted click restarts the window, so a second click within ButtonDisabledTime is
		// refused.
		if(m_ButtonDisabledTimeout < ButtonDisabledTime)
		{
			return false;
		}
		else
		{
			m_ButtonDisabledTimeout = 0.0f;
			return true;
		}
	}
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
		// Ends the game only in a tournament, outside a bonus, when the tournament cannot go on;
		// it also stops auto spin. In every other case it returns true.
		if(m_IsTournamentActive	&& !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
		{
			m_IsAutoSpin = false;
			GameOver();
			return false;
		}
		return true;
	}
	public override void OnTournamentTimeFinushed()
	{
		// Acts only when idle: no won line pending by index, no symbols still spinning and no
		// bonus running.
		if(m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
		{
			CheckTournamentsGame();
		}
	}

	public void SetStatusExtraBetActive()
	{
		// Shows the panel sprite that matches the extra-bet state.
		if (IsExtraBetActive)
		{
			BottonPanel.sprite = BottonPanelExtraBet;
		}
		else
		{
			BottonPanel.sprite = BottonPanelDefault;
		}
	}
}
/*-------------------------------------------------------------------------------------*/
