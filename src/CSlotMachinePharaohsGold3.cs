using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachinePharaohsGold3 : CSlotMachineBase {

    // настройки
    public int DefaultCredits = 1000;           // начальный баланс
    public float SpinSpeed = 0.5f;              // скорость вращения колонок
    public float SpinTime = 2f;                 // время вращения
    public float ScatterSpinSpeed = 0.7f;       // скорость вращения колонок
    public float ScatterSpinTime = 1.5f;        // время вращения
    /// <summary>
    /// Spin offset bounds for Random.Range, with the maximum excluded. Start overwrites them.
    /// </summary>
    public int RandMin = -5;                    // верхняя левая граница
    public int RandMax = 5;                     // нижняя правая граница
    /// <summary>
    /// Percent chance that a bonus spin reel may show scatters. Start overwrites it.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2; // шанс на выпадения в 100 %
    public float ReelDelayTime = 0.4f;          // задержка старта колонок
    public float ShowStopSpinButtonTimeOut = 1.6f; // таймаут отображения кнопки Stop
    public int BonusSpinCount = 10;             // количество бездерпольных спинов при попадании в бонус
    public float BonusSetingIconTimeout = 0.25f; // таймаут установки иконки
    public float BonusPlayEffectTimeout = 0.3f;  // таймаут проигрования анимации иконок
    public float AutoSpinTimeout = 0.5f;        // таймаут запуска спина в автоматическом режиме
    public float ExitTimeout = 1f;              // таймаут выхода из игры
    public ECheckPayLinesType CheckType;        // тип проверки выигрышных комбинаций

    // первоначальные значения
    public int DefaultBetIndex = 0;             // ставка по умолчанию

    public CReelPharaohsGold3[] BaseReel;      // барабан игровой колонки для Базового режима игры
    public CReelPharaohsGold3[] BonusReel;      // барабан игровой колонки для Бонусного режима игры
    public CPayLine PayLineBase;                // префаб выиграшной линии
    public CPayLineConfig PayLinesConfig;       // конфиг с параметрами выиграшных линий
    public CMenuInfo m_MenuInfo;                // окно правил игры
    public Image BaseUIPanelImage;              // изображение панели с Lines, Bet, Credits, Win и пр.
    public Text LinesText;                      // текстовое поле для количества активных выиграшных линий
    public Text CreditsText;                    // текстовое поле для баланса
    public Text BetText;                        // текстовое поле для ставки
    public Text BetLineText;                    // текстовое поле для ставки на линию
    public Text WinText;                        // текстовое поле для сумы выйгрыша
    public Button InfoButton;                   // кнопка открытия правил
    public Button AutoButton;                   // кнопка автоматических спинов
    public Button StopAutoButton;               // кнопка остановки автоматических спинов
    public Button RiskButton;                   // кнопка риск игры
    public Button CloseRiskButton;              // кнопка закрытия риск игры
    public Button DecBetLineButton;             // кнопка уменьшения ставки на линию
    public Button IncBetLineButton;             // кнопка увеличения ставки на линию
    public Button DecLinesButton;               // кнопка уменьшения количества активных выиграшных линий
    public Button IncLinesButton;               // кнопка увеличения количества активных выиграшных линий
    public Button TakeButton;                   // кнопка снятия выигрыша
    public Button SpinButton;                   // кнопка запуска спина
    public Button StopSpinButton;               // кнопка остановки спина
    public Sprite TakeButtonEnabledSprite;      // нажатая кнопка снятия выигрыша
    public Sprite TakeButtonDisabledSprite;     // кнопка снятия выигрыша
    public Sprite RiskButtonEnabledSprite;      // нажатая кнопка риск игры
    public Sprite RiskButtonDisabledSprite;     // кнопка риск игры
    public int[] BetLineConfig;                 // конфиг с возможными ставками на линию
    public CBonusGamePharaohsGold3 m_BonusGame;             // окно с результатами бонусной игры
    public CRiskGamePharaohsGold3 m_RiskGame;               // окно с результатами риск игры

    // звуки
    public AudioClip ReelSpin;          // старт спина
    public AudioClip ReelSpinBonus;     // старт бонусного спина
    public AudioClip ReelStop;          // остановка колонок в спине
    public AudioClip AutoStart;         // старт авто спина
    public AudioClip AutoStop;          // стоп авто спина
    public AudioClip BackClose;         // выход в лобби или считалочку
    public AudioClip Bet;               // изменение ставки
    public AudioClip InfoClose;         // открытие/закрыте экрана состояния игры
    public AudioClip InfoNext;          // переключение правил
    public AudioClip Lines;             // изменение выиграшных линий
    public AudioClip TakeWon;           // забрать выигрыш
    public GameObject ButtonsAudio;     // звук нажатия кнопок меню

    public List<AudioClip> Scatters;                       // звуки выигрыша Scatter 

    public List<AudioClip> IconsWonShort;                  // звуки выигрыша короткие 2 символа
    public List<AudioClip> IconsWonMiddle;                 // звуки выигрыша длинные 3-4 символа
    public List<AudioClip> IconsWonLong;                   // звуки выигрыша длинные 5 символов

    public AudioClip IconsWonScatter;                      // звук выигрыша Scatter  короткие  2 Scatter 
    public AudioClip IconsWonScatterLong;                  // звук выигрыша Scatter  длинные   3, 4, 5 Scatter

    public AudioClip RiskWon;           // звук выигрыша монетки Риск
    public AudioClip RiskLost;          // звук проигрыша монетки Риск
    public AudioClip WaitingTakeWon;    // звук ожидания снятия выигрыша

    public GameObject BonusBackgroundGroup; // группа фоновой музыки в бонусе
    public CAdsSystem m_AdsSystem;         // реклама
    public GameObject DebugPanel;

    // внутренние компоненты
    private CReelPharaohsGold3[] m_Reels;                          // игровые колонки
    private CReelPharaohsGold3[] m_Reels_Base;                     // игровые колонки для "Базового режима игры"
    private CReelPharaohsGold3[] m_Reels_Bonus;                    // игровые колонки для "Бонусного режима игры"
    
    
    private CPayLine[] m_PayLines;                               // выиграшные линии
    private CSymbolPharaohsGold3[,] m_Symbols;                     // символы
    /// <summary>
    /// Symbols still moving across all reels. Zero or below means the reels are idle.
    /// </summary>
    private int m_SpinedSymbolsCount = 0;                          // количество останованных символов
    private int[] m_SpinedReels;                                   // количество останованных символов по колонкам
    private int[] m_LeftLabelPositionYOffsets;                     // смещение отображения левого значения количества
    private int[] m_RightLabelPositionYOffsets;                    // смещение отображения правого значения количества
    private List<CWonLinePharaohsGold3> m_WonLines;                // выиграшные линии
    private int m_WonLinesIndex = 0;                               // показываемая выиграшная линия
    private bool m_IsWonEffectEnabled = false;                     // показывается выиграшная линия
    private float m_ButtonDisabledTimeout = 0;                     // таймаут отображения кнопок
    private float m_WonEffectTime = 0;                             // таймаут отображения выиграшной линии
    private float m_EffectTimeout = 0;                             // таймаут отображения разных выиграшных линий
    private int ShortWonEffectIconCount = 2;                       // 2-а подобных символа подряд 
    private int ExtraWonEffectIconCount = 5;                       // 5 - ть подобных символов подряд 
    private bool m_CanShowStopSpinButton = false;                  // сброс отображением кнопки Stop
    private float m_ShowStopSpinButtonTime = 0;                    // таймаут отображения кнопки Stop
    private bool m_IsAutoSpin = false;                             // авто спин
    private bool m_WasBonusGamePlaing;                             // играет ли бонусная игра
    private bool m_IsRiskGameActive;                               // риск игра
    /// <summary>
    /// Counts every scatter cell landed this spin, not only consecutive ones, and is reset in
    /// StartSpin.
    /// </summary>
    private int m_ScatterCount;                                    // количество подряд идущих Scatter символов
    private bool m_CanContinueSpin = false;                        // можно продолжать спин
    private float ButtonDisabledTime = 0.3f;                       // таймаут запрета нажатия на кнопки
    private float WonEffectShowSecondTime = 1f;                    // таймаут повторной отрисовки выиграшной линии
    private bool m_IsWaitingEnabled = false;                       // таймаут проигрования эффектов при отсутствии действий пользователя
    private Coroutine m_WaitingEffect;

    private bool m_IsWonEffectShowFirstTime = true;                // первое отображение выиграшной линии
    private float WonEffectTime = 2f;                              // таймаут отображения 2-х индентичных символов
    private float ExtraWonEffectTime = 4f;                         // таймаут отображения 5-и индентичных символов
    private float ScatterEffectTime = 6f;                          // таймаут отображения выигрыша Scatter

    private AudioSource m_Audio;                                   // аудио компонент слотов
    private AudioSource m_BonusBackAudio;                          // аудио компонент фоновой музыки в бонусе
    [HideInInspector] public AudioSource m_ButtonsAudio;                 // аудио компонент кнопок

    private ObscuredInt m_Credits = 0;                             // текущий баланс
    private ObscuredInt m_BetLineIndex = 0;                        // текущий индекс ставки
    private ObscuredInt m_ActivePayLinesCount = 0;                 // количество активных линий выиграша
    private ObscuredInt m_WinSum = 0;                              // сумма выйгрыша

    private ObscuredBool m_IsBonusGameActive = false;              // флаг фс бонуса  бонуса
    private ObscuredInt m_BonusIconType = -1;                      // тип символа, который вызвал фс бонус
    private ObscuredInt m_BonusSpinCount = 0;                      // нобус спины


    /// <summary>
    /// Shared by every instance of this class, as are the label offsets derived from it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);      // размер ячейки символа
    public static int LabelOnSymbol = 5;                          // сколько лейбл вмещает в один символ (для анимации цифирок внутри символа)


    private float PlayWaitingEffectTime = 2f;                      // время проигрования эффектов при
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale; // тип эффекта при выигрыше

    // * * * Tournament * * *
    public ObscuredBool m_IsTournamentActive = false;              // турнир активен
    private int m_TournamentBet = 10;                // Tournament ставка на линию
    public CTournamentGame m_TournamentGame;        //

    void Start() {
        if (m_AdsSystem != null) { m_AdsSystem.ShowBanners(); }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Start runs with vSync off and a 10 fps cap. Init later switches to vSync 1 and 40 fps.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // The inspector values for RandMin, RandMax and the bonus scatter chance are always
        // replaced by UserManager settings.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;
        // The key must be set before LoadPlayerStates, since ObscuredPrefs reads stored values
        // with the current key.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        LoadPlayerStates();
        Init();
    }

    /// <summary>
    /// инициализация игры основные компоненты
    /// </summary>
    void Init() {
        InitPayLines();
        InitReels();
        InitSymbols();   
        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);         // Tournament
        m_MenuInfo.Init(this);

        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus resumes only if spins remain. Otherwise the flag is dropped.
        if (m_IsBonusGameActive) {
            if (m_BonusSpinCount > 0) {
                m_BonusGame.LoadGame();
                // StartSpin runs here before m_WonLines is created at line 220.
                StartSpin();
            } else {
                m_IsBonusGameActive = false;
                SetCurrentReel(false);
            }
        }

        if (m_IsTournamentActive) { m_TournamentGame.StartGame(); }
        // A win left unclaimed from a previous base session is credited at once, and counts toward
        // the tournament score.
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
        if (!m_IsBonusGameActive) {
            CheckCredits();
        }

        m_WonLines = new List<CWonLinePharaohsGold3>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    /// <summary>
    /// отрисовка
    /// </summary>
    void Update() {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime) {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        if (m_CanShowStopSpinButton) {
            m_ShowStopSpinButtonTime += Time.deltaTime;

            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut) {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0f;
                m_CanShowStopSpinButton = false;
            }
        }

        if (m_IsWonEffectEnabled) {
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout) {
                HideWonEffect();
            }

        }
    }

    /// <summary>
    /// запуск спина
    /// </summary>
    public void StartSpin() {
        
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        if (m_IsBonusGameActive) {
            m_BonusSpinCount--;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        } else if (m_IsTournamentActive) {
            m_TournamentGame.Spin();
        } else {
            // Only base spins cost credits. Bonus and tournament spins leave the balance
            // unchanged.
            m_Credits -= (GetBet() * m_ActivePayLinesCount);
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }
        
        SpinButton.interactable = false;

        if (!m_IsAutoSpin && !(bool)m_IsBonusGameActive) {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0f;
            AutoButton.gameObject.SetActive(true);
        }
        m_SpinedSymbolsCount = 0;
        int ReelsCount = m_Reels.Length;

        for (int i = 0; i < ReelsCount; i++) {
            // With a non-zero CheckType, reels start from the last one, so the reel checked first
            // also starts first. The start delay grows with i, not with ReelIndex.
            int ReelIndex = (int)CheckType == 0 ? i : ReelsCount - 1 - i;
            // Unity's integer Random.Range excludes the maximum, so -5..5 yields -5 to 4.
            int SpinOffset = Random.Range(RandMin, RandMax);

            // In a bonus, a reel keeps a scatter-capable offset only when the roll is below the
            // chance. With 2, that is 2 rolls in 100, rolled separately for each reel.
            if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame) {
                SpinOffset = m_Reels[ReelIndex].GetSpinOffsetWithoutScatter(SpinOffset);             // получим смешение без учета скаттер символов
            }
            // StartSpin returns how many symbols will report a stop. The sum counts down in
            // OnSymbolStopped, and reaching zero triggers the line check.
            m_SpinedSymbolsCount += m_Reels[ReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, (int)SpinOffset);
            m_SpinedReels[i] = 0;

        }
        UpdateBetLineControls();
            // The deducted bet is saved before the outcome is known.
            SavePlayerStates();                 // сохраним баланс игрока
        if (!m_IsBonusGameActive ) {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// остановка спина
    /// </summary>
    public void StopSpin() {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        // Clearing this keeps a manually stopped spin from being extended by scatters.
        m_CanContinueSpin = false;

        foreach (var Reel in m_Reels) {
            Reel.StopSpin();
        }
    }
    /// <summary>
    /// Возвращает скорость вращения
    /// </summary>
    /// <returns></returns>
    public float GetSpinSpeed() {
        return SpinSpeed;
    }
    /// <summary>
    /// размер ячейки символа
    /// </summary>
    /// <returns></returns>
    public Vector2 GetCellSize() {
        return CellSize;
    }

    /// <summary>
    /// количество рилов в слотах
    /// </summary>
    /// <returns></returns>
    public int GetReelsCount() {
        return ReelsCount;
    }
    /// <summary>
    /// Возвращает сумму выигрыша
    /// </summary>
    /// <returns></returns>
    public int GetWinSum() {
        return m_WinSum;
    }
    /// <summary>
    /// Возвращает ставку на выигрышную линию
    /// </summary>
    /// <returns></returns>
    public int GetBet() {
        return GetBetByIndex(m_BetLineIndex);
    }
    /// <summary>
    /// Возвращает ставку на выигрышную линию тп индексу
    /// </summary>
    /// <param name="BetIndex"></param>
    /// <returns></returns>
    public int GetBetByIndex(int BetIndex) {
        // In a tournament the index is ignored and every bet is m_TournamentBet.
        return (bool)m_IsTournamentActive ? m_TournamentBet : BetLineConfig[BetIndex];
    }

    // * * * Bonus Game * * *
    /// <summary>
    /// активна ли бонусная игра
    /// </summary>
    /// <returns></returns>
    public override bool IsBonusGameActive() {
        return m_IsBonusGameActive;
    }
    /// <summary>
    /// Установить иконку в бонусе
    /// </summary>
    /// <param name="_BonusType"></param>
    public void SetBonusIconType(ESymbolTypePharaohsGold3 _BonusType) {
        m_BonusIconType = (int)_BonusType;
    }
    /// <summary>
    /// Тип бонусной иконки
    /// </summary>
    /// <returns></returns>
    public ESymbolTypePharaohsGold3 GetBonusIconType() {
        return (ESymbolTypePharaohsGold3)(int)m_BonusIconType;
    }
    /// <summary>
    /// Количество бонусных спинов
    /// </summary>
    /// <returns></returns>
    public int GetBonusSpinCount() {
        return m_BonusSpinCount;
    }

    private void InitReels() {
        // 5 Барабанов для Base игры
        m_Reels_Base = new CReelPharaohsGold3[ReelsCount];
        m_Reels_Bonus = new CReelPharaohsGold3[ReelsCount];

        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; i++) {
            CReelPharaohsGold3 Reel = BaseReel[i];
            Reel.Init(this, i);

            //для базового режима
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = Reel;
        }

        // 5 Барабанов для Bonus игры
        for (int i = 0; i < ReelsCount; i++) {
            CReelPharaohsGold3 Reel = BonusReel[i];
            Reel.Init(this, i);

            //для бонусного режима
            Reel.GetComponent<Transform>().SetParent(transform);
            Reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = Reel;
        }
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// установить боновые барабаны
    /// </summary>
    /// <param name="IsBonusGameActive"></param>
    public void SetCurrentReel(bool IsBonusGameActive) {
        if (IsBonusGameActive == false) {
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
    /// Скрывает или показывает Base или Bonus игры
    /// </summary>
    /// <param name="ReelList"></param>
    /// <param name="IsVisible"></param>
    private void SetVisibleStatusReel(CReelPharaohsGold3[] ReelList, bool IsVisible) {
        foreach (CReelPharaohsGold3 Reel in ReelList)
        {
            foreach (CSymbolPharaohsGold3 Symbol in Reel.m_Symbols)
            {
                Symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// инициализация выигрышных линий
    /// </summary>
    private void InitPayLines() {
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for (int i = 0; i < SymbolsCount; i++) {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int LinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[LinesCount];

        for (int i = 0; i < LinesCount; i++) {
            CPayLine PayLine = Instantiate(PayLineBase);
            PayLine.Init(this, i, LinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            PayLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = PayLine;
        }
    }
    /// <summary>
    /// выдает одну выигрышную линию
    /// </summary>
    /// <param name="_Cells"></param>
    /// <returns></returns>
    private CPayLine CreateScatterLine(List<Vector2> _Cells) {
        CPayLine PayLine = Instantiate(PayLineBase);
        PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        PayLine.GetComponent<Transform>().SetParent(transform);
        return PayLine;
    }
    private void InitSymbols() {
        m_Symbols = new CSymbolPharaohsGold3[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// обработыка события, когда символ спина установился на место
    /// </summary>
    /// <param name="_ReelIndex"></param>
    /// <param name="_SymbolIndex"></param>
    /// <param name="_Symbol"></param>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolPharaohsGold3 _Symbol) {
        // Symbols that land outside the visible rows are not stored or counted.
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
            return;
        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        if (_Symbol.GetSymbolType() == ESymbolTypePharaohsGold3.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int ReelsCount = m_Reels.Length;
        // The scatter check and the stop sound wait until every visible row of this reel has
        // landed.
        if (m_SpinedReels[_ReelIndex] != SymbolsCount)
            return;
        bool IsScatter = false;
        for (int i = 0; i < SymbolsCount; i++) {
            if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypePharaohsGold3.ST_SCATTER)
            {
                IsScatter = true;
                break;
            }
        }

        // The scatter clip plays only if this reel holds a scatter and three scatters are still
        // reachable. Example with 5 reels: 1 scatter seen and reel 3 just stopped gives 1+5-3-1 =
        // 2, so ReelStop plays. 2 scatters seen and reel 1 stopped gives 5, so Scatters[1] plays.
        // m_ScatterCount counts every scatter cell that has landed, so Scatters needs an entry for
        // each possible count.
        int ReelsLeft = (int)CheckType == 0 ? ReelsCount - _ReelIndex - 1 : _ReelIndex;
        AudioClip ReelSoundClip = (!IsScatter || m_ScatterCount + ReelsLeft < 3) ? ReelStop : Scatters[m_ScatterCount - 1];

        m_Audio.PlayOneShot(ReelSoundClip);    // 'Spin with 2-2 Scatters and 2 sec'
        // After the second scatter, every reel after this one has its spin extended, once per
        // spin. With ScatterSpinTime 1.5 the extra times are 1.5, 2.25, 3.0 and so on. StopSpin
        // clears m_CanContinueSpin, so a manual stop prevents the extension.
        if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0) {
            StartCoroutine(DelayAction(ReelSoundClip.length, () => {
                m_Audio.Stop();
                m_Audio.PlayOneShot(ReelSpinBonus);
            }));

            float spinTime = ScatterSpinTime;
            for (int i = 1; i <= ReelsLeft; i++) {
                m_Reels[(int)CheckType == 0 ? _ReelIndex + i : _ReelIndex - i].ContinueSpin(spinTime, ScatterSpinSpeed);
                spinTime += ScatterSpinTime / 2.0f;
            }
            m_CanContinueSpin = false;
        }
    }

    /// <summary>
    /// обработка события остановки спина
    /// </summary>
    /// <param name="_ReelIndex"></param>
    /// <param name="_SymbolIndex"></param>
    /// <param name="_Symbol"></param>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolPharaohsGold3 _Symbol) {
        m_SpinedSymbolsCount--;

        if (m_SpinedSymbolsCount <= 0) {
            m_Audio.Stop();
            // The line check waits for the ReelStop clip to finish.
            StartCoroutine(DelayAction(ReelStop.length, () => {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }

    /// <summary>
    /// обработка события, когда скрывают бонусную панель
    /// </summary>
    /// <param name="_IsBonusGameActive"></param>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished) {
        bool IsBonusGameActive = _IsBonusGameActive;
        // The flag stays set for an unfinished round. m_IsBonusGameActive becomes false only when
        // the round is reported finished.
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            // The marker triggers one video ad at the next Take or risk close. Any paid base spin
            // clears it.
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypePharaohsGold3.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (IsBonusGameActive) {
            float Tileout = CheckBonusGameIcon();

            StartCoroutine(DelayAction(Tileout, () => {
                StartSpin();
            }));
        } else {
            StartSpin();
        }
    }

    // * * * Risk Game * * *
    /// <summary>
    /// алгоритмы, когда происходит выбор кары риск игры
    /// </summary>
    public void OnRiskGameCardSelected() {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// алгоритмы, когда завершается риск игра
    /// </summary>
    /// <param name="_Result">результат риск игры</param>
    public void OnRiskGameFinished(ERiskResult _Result) {
        RiskButton.interactable = true;

        // A loss clears the win. A dead heat keeps it unchanged, and a win doubles it, for example
        // 150 becomes 300.
        if (_Result == ERiskResult.RR_Lost) {
            TakeButton.interactable = false;
            RiskButton.gameObject.SetActive(false);
            CloseRiskButton.gameObject.SetActive(true);

            m_WinSum = 0;
            WinText.text = m_WinSum.ToString();
            SetTournamentsWin(m_WinSum);
            SavePlayerStates();

            // sound 'Loss Risk Game'
            m_Audio.PlayOneShot(RiskLost);
        } else {
            TakeButton.interactable = true;

            PlayWaitingTakeWon();

            if (_Result != ERiskResult.RR_DeadHeat)
            {
                    m_WinSum = m_WinSum * 2;
                    WinText.text = m_WinSum.ToString();
                    SetTournamentsWin(m_WinSum);
                    SavePlayerStates();

                // sound 'Win Risk Game'
                m_Audio.PlayOneShot(RiskWon);
            }
        }
    }

    /// <summary>
    /// обработка события, когда риск игра закрывается
    /// </summary>
    public void OnRiskGameHided() {
        CheckCredits();
        CheckTournamentsGame();                     // Tournament
    }

    // * * * BUTTONS CLICKS * * *

    /// <summary>
    /// обработка события, когда нажимают кнопку выхода в лобби
    /// </summary>
    public override void ExitToLobby() {
        m_ButtonsAudio.PlayOneShot(BackClose);

        // sound 'Back'
        StartCoroutine(DelayAction(ExitTimeout, () => {
            if (m_AdsSystem != null) { m_AdsSystem.Shutdown(); }
            SceneManager.LoadScene("Lobby");
        }));
    }

    /// <summary>
    /// обработка события, когда нажимают кнопку выхода в игру выигрыша бесплатных кредитов
    /// </summary>
    public override void ExitToFreeCredits() {
        m_ButtonsAudio.PlayOneShot(BackClose);

        // sound 'Back'
        StartCoroutine(DelayAction(ExitTimeout, () => {
            if (m_AdsSystem != null) { m_AdsSystem.Shutdown(); }
            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
        }));
    }

    // Tournament
    /// <summary>
    /// обработка события, когда нажимают кнопку выхода в меню турниров
    /// </summary>
    public override void ExitToTournaments() {
        m_ButtonsAudio.PlayOneShot(BackClose);

        // sound 'Back'
        StartCoroutine(DelayAction(ExitTimeout, () => {
            if (m_AdsSystem != null) { m_AdsSystem.Shutdown(); }
            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// Увеличить количество выиграшных линий
    /// </summary>
    public void IncActivePayLines() {
        SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }
    /// <summary>
    /// Уменьшить количество выиграшных линий
    /// </summary>
    public void DecActivePayLines() {
        SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }
    /// <summary>
    /// Увеличить ставку
    /// </summary>
    public void IncBetLine() {
        SetBetLineIndex(m_BetLineIndex + 1);
    }
    /// <summary>
    /// Уменьшить ставку
    /// </summary>
    public void DecBetLine() {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    public void OnCheatBonusButtonClick() {             // кнопка BONUS 
        m_BonusSpinCount = 5;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

        if (m_IsTournamentActive && !m_IsBonusGameActive) {
            m_TournamentGame.SetUIVisible(false, true);
        }
        m_IsBonusGameActive = true;
    }

    public void OnCheatSwitchEffectButtonClick() {      // кнопка DEBUG

        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    public void OnInfoButtonClick() {
        if (IsButtonClickEnabled()) {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();
            m_MenuInfo.ShowInfoMenu();
            TryUpdateMenuInfo();

            // sound 'Ikona Information'
            m_ButtonsAudio.PlayOneShot(InfoClose);
        }
    }

    public void OnAutoButtonClick() {
        if (IsButtonClickEnabled()) {
            m_IsAutoSpin = true;
            AutoButton.gameObject.SetActive(false);
            StopAutoButton.gameObject.SetActive(true);
            SpinButton.interactable = false;
            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;

            // sound 'Border Auto'
            m_ButtonsAudio.PlayOneShot(AutoStart);
        }
    }

    public void OnStopAutoButtonClick() {
        if (IsButtonClickEnabled()) {
            m_IsAutoSpin = false;
            // If a win is on screen when auto stops, Take and Risk come back instead of Auto.
            if (m_IsWonEffectEnabled) {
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

            // sound 'Border Stop'
            m_ButtonsAudio.PlayOneShot(AutoStop);
        }
    }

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

    public void OnRiskButtonClick() {
        m_IsRiskGameActive = true;

        StopWaitingEfect();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        RiskButton.interactable = false;
        m_RiskGame.ShowPanel();
    }

    public void OnCloseRiskButtonClick() {

        // sound 'Ikona Back'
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

    private void TakeWin() {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_Credits += m_WinSum;

        // Display, tournament score and save are updated only for a positive win.
        if (m_WinSum > 0)
        {
            // sound 'Win Credis Transfer'
            m_Audio.PlayOneShot(TakeWon);

            CreditsText.text = m_Credits.ToString();
            AddTournamentsScore(m_WinSum);

            m_WinSum = 0;
            WinText.text = m_WinSum.ToString();
            SetTournamentsWin(m_WinSum);
            SavePlayerStates();
        }
        CheckCredits();
        CheckTournamentsGame();             // Tournament
    }

    /// <summary>
    /// проверяет количество кредитов
    /// </summary>
    private bool CheckCredits() {
        // Tournament spins never touch credits, so they never end the game on funds.
        if (m_IsTournamentActive) {
            return true;
        }

        bool HasCredits = false;
        // Unclaimed winnings count as available funds here.
        int Credits = m_Credits + m_WinSum;

        // The bet index is lowered before the line count. Example: credits 40, 9 lines, bets
        // {1,5,10}, index 2: 90 and 45 exceed 40, so index 0 is chosen and 9 lines stay. If no bet
        // fits, the lowest index 0 is taken.
        for (int i = m_BetLineIndex; i >= 0; i--) {
            if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= Credits) {
                m_BetLineIndex = i;
                break;
            }
        }

        // If even one line at the chosen bet exceeds the funds, the game ends.
        for (int i = m_ActivePayLinesCount; i >= 1; i--) {
            if (GetBet() * i <= Credits) {
                m_ActivePayLinesCount = i;
                HasCredits = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (!HasCredits) {
            GameOver();
            return false;
        }
        return true;
    }

    /// <summary>
    /// останавливает игру
    /// </summary>
    public void GameOver() {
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

        if (m_IsTournamentActive) {
            m_TournamentGame.GameOver();
            m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
        } else {
            m_MenuInfo.ShowGameOverMenu();
        }
    }

    /// <summary>
    /// устанавливает количество выигрышных линий
    /// </summary>
    /// <param name="_Count"></param>
    private void SetActivePayLinesCount(int _Count) {
        if (IsButtonClickEnabled()) {
            if (_Count >= 1 
                && _Count <= m_PayLines.Length) {
                m_IsWonEffectEnabled = false;
                m_WonLinesIndex = 0;
                HideAllWonEffects();

                // Lines are hidden using the old count before it is replaced, so shrinking the
                // count hides the removed lines.
                for (int i = 0; i < m_ActivePayLinesCount; i++) {
                    m_PayLines[i].HideLine();
                }

                m_ActivePayLinesCount = _Count;
                for (int i = 0; i < m_ActivePayLinesCount; i++) {
                    m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
                }
                UpdateBetLineControls();
                TryUpdateMenuInfo();

                // sound 'Account Lines'
                m_ButtonsAudio.PlayOneShot(Lines);

                SavePlayerStates();             // сохраним баланс игрока
            }
        }
    }
    /// <summary>
    /// установить ставку на выигрышную линию
    /// </summary>
    /// <param name="_Index"></param>
    private void SetBetLineIndex(int _Index) {
        if (IsButtonClickEnabled() && _Index >= 0 && _Index < BetLineConfig.Length) {
            m_BetLineIndex = _Index;
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();
            UpdateBetLineControls();
            TryUpdateMenuInfo();

            // sound 'Betlines Accounting'
            m_ButtonsAudio.PlayOneShot(Bet);

            SavePlayerStates();             // сохраним баланс игрока

        }
    }

    /// <summary>
    /// обновление текстов Ставки, 
    /// отображение количеств активных выигрышных линий
    /// недоступность использования кнопок при max/min значениях смены ставок
    /// </summary>
    private void UpdateBetLineControls() {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        // Limits compare against the balance only. CanChangeBet also requires no unclaimed win.
        bool CanIncLines = m_ActivePayLinesCount < m_PayLines.Length 
            && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;             // разрешить увеличение линий

        bool CanIncBetLines = m_BetLineIndex < BetLineConfig.Length - 1 
            && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;               // разрешить увеличение ставки

        bool CanChangeBet = !m_IsAutoSpin && !m_IsBonusGameActive 
            && !m_IsWonEffectEnabled && !m_IsRiskGameActive &&
            m_SpinedSymbolsCount <= 0 && m_WinSum == 0;            // разрешать менять ставку

        IncLinesButton.interactable = CanChangeBet && CanIncLines;
        IncBetLineButton.interactable = CanChangeBet && CanIncBetLines;
        DecLinesButton.interactable = CanChangeBet && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = CanChangeBet && m_BetLineIndex > 0;

        // скрывает все неактивные линии
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++) {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// управление видимостью кнопок
    /// </summary>
    /// <param name="_IsVisible"></param>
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

        if (!_IsVisible) {
            for (int i = 0; i < m_PayLines.Length; i++) {
                m_PayLines[i].HideLine();
            }
        }
    }

    private void TryUpdateMenuInfo() {
        if (m_MenuInfo.isActiveAndEnabled) {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// конфертирует координаты иконки в позиции на экране
    /// </summary>
    /// <param name="_Coord"></param>
    /// <returns></returns>
    public override Vector2 CoordToPos(Vector2 _Coord) {
        // Integer division centres the grid on the middle column and row. With 5 reels, column 2
        // sits at x = 0 and column 0 at -2*1.4 = -2.8.
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x,
                           (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }
    /// <summary>
    /// сдвиг выигрышной линии больше значения на один
    /// </summary>
    /// <param name="_SymbolIndex"></param>
    /// <returns></returns>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex) {

        //чтобы вывести два числа на один барабан
        float OffsetScale = CSlotMachinePharaohsGold3.CellSize.y / CSlotMachinePharaohsGold3.LabelOnSymbol;

        // Each call advances a per-row counter, and odd counts mirror to the other side. Counter
        // values 0,1,2,3,4 give steps 0,-1,+1,-2,+2. Each step is CellSize.y / LabelOnSymbol =
        // 1.28/5 = 0.256. The counter grows on every call and is set to zero only in InitPayLines.
        int offset = m_LeftLabelPositionYOffsets[_SymbolIndex];//добавил 1 значение - 1-ое значение 0 тогда смещение Label будет 0  
        m_LeftLabelPositionYOffsets[_SymbolIndex] = offset + 1;
                                                               //умножил на -1 значит если положительное значение станет отрицательным если отрицательное то будет положительные значения
        if (offset % 2 != 0) { offset = -offset - 1; }
        float y = (offset / 2) * OffsetScale;//делим на 2

        return y;                                //два Label/Image на барабан

    }

    /// <summary>
    /// сдвиг выигрышной линии меньше значения на один
    /// </summary>
    /// <param name="_SymbolIndex"></param>
    /// <returns></returns>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex) {

        //чтобы вывести два числа на один барабан
        float OffsetScale = CSlotMachinePharaohsGold3.CellSize.y / CSlotMachinePharaohsGold3.LabelOnSymbol;

        // Same alternating sequence as the left labels: 0,-1,+1,-2,+2 steps of 0.256.
        int offset = m_RightLabelPositionYOffsets[_SymbolIndex];//добавил 1 значение - 1-ое значение 0 тогда смещение Label будет 0  
        m_RightLabelPositionYOffsets[_SymbolIndex] = offset + 1;

        if (offset % 2 != 0) {
            offset = offset * -1 - 1;//умножил на -1 значит если положительное значение станет отрицательным если отрицательное то будет положительные значения
        }

        float y = (offset / 2) * OffsetScale;   //делим на 2

        return y;                //два Label/Image на барабан
    }

    /// <summary>
    /// проверяет выигрышные линии на предмет совпдающих символов
    /// </summary>
    private void CheckPayLines() {
        // Every line and scatter win in a bonus round is tripled.
        int BonusBet = IsBonusGameActive() ? 3 : 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int i = 0; i < m_ActivePayLinesCount; i++) {
            List<int> SymbolIndices = new List<int>();
            List<CSymbolPharaohsGold3> Symbols = new List<CSymbolPharaohsGold3>();
            List<int> WildIndices = new List<int>();
            List<CSymbolPharaohsGold3> Wilds = new List<CSymbolPharaohsGold3>();
            Vector2[] LineCells = PayLinesConfig.GetLineCells(i);

            int StartIndex = (int)CheckType == 0 ? 0 : LineCells.Length - 1;
            bool HasWild = false;
            CSymbolPharaohsGold3 FirstSymbol = m_Symbols[(int)LineCells[StartIndex].x, (int)LineCells[StartIndex].y];

            ESymbolTypePharaohsGold3 FirstSymbolType = FirstSymbol.GetSymbolType();
            ESymbolTypePharaohsGold3 ExamSymbolType = (FirstSymbolType == ESymbolTypePharaohsGold3.ST_WILD ? ESymbolTypePharaohsGold3.ST_INVALID : FirstSymbolType);

            SymbolIndices.Add(StartIndex);
            Symbols.Add(FirstSymbol);

            if (FirstSymbolType == ESymbolTypePharaohsGold3.ST_WILD)
            {
                WildIndices.Add(StartIndex);
                Wilds.Add(FirstSymbol);
                HasWild = true;
            }

            for (int j = 1; j < LineCells.Length; j++)
            {

                int Offset = ((int)CheckType == 0 ? j : StartIndex - j);
                CSymbolPharaohsGold3 Symbol = m_Symbols[(int)LineCells[Offset].x, (int)LineCells[Offset].y];
                ESymbolTypePharaohsGold3 SymbolType = Symbol.GetSymbolType();

                // The run stops at any scatter, or at the first non-wild that differs from the
                // symbol type fixed so far. While only wilds have been seen, ExamSymbolType is
                // ST_INVALID and any symbol may fix it.
                if (SymbolType == ESymbolTypePharaohsGold3.ST_SCATTER
                    || ExamSymbolType == ESymbolTypePharaohsGold3.ST_SCATTER
                    || ExamSymbolType != ESymbolTypePharaohsGold3.ST_INVALID && ExamSymbolType != SymbolType && SymbolType != ESymbolTypePharaohsGold3.ST_WILD){
                    break;
                }

                // FirstSymbol ends up as the last non-wild symbol of the run. Its cost table and
                // minimum size are the ones used for the line.
                if (SymbolType != ESymbolTypePharaohsGold3.ST_WILD)
                {
                    ExamSymbolType = SymbolType;
                    FirstSymbol = Symbol;
                }
                else
                {
                    HasWild = true;
                }

                SymbolIndices.Add(Offset);
                Symbols.Add(Symbol);

                // The wild run grows only while every symbol so far and the current one are wild.
                // Any other symbol empties it for good, so W W W A and A W W both end with no wild
                // run.
                if (WildIndices.Count == j && SymbolType == ESymbolTypePharaohsGold3.ST_WILD)
                {
                    WildIndices.Add(Offset);
                    Wilds.Add(Symbol);
                }
                else
                {
                    WildIndices.Clear();
                    Wilds.Clear();
                }
                
                FirstSymbolType = SymbolType;
            }

            // Основной выигрыш
            int SymbolsCount = SymbolIndices.Count;
            int SymbolSize = FirstSymbol.GetMinSize();              // на сколько подяд может повторяться
            int WildsCount = WildIndices.Count;
            int ReelsCount = GetReelsCount();

            if (WildsCount > 0)
            {
                // ReelsCount is reused here as the minimum wild run that pays, taken from the wild
                // symbol itself.
                ReelsCount = Wilds[0].GetMinSize();
            }
            if (SymbolsCount >= SymbolSize || WildsCount >= ReelsCount){
                // Any wild inside the run doubles the symbol win. Example: cost 50, bet 2, wild
                // present, bonus active gives 50*2*2*3 = 600.
                int Multiplier = HasWild ? 2 : 1;
                int SymbolsWin = FirstSymbol.GetCost(SymbolsCount) * GetBet() * Multiplier * BonusBet;
                int WildsWin = 0;
                if (WildsCount > 0) {
                    WildsWin = Wilds[0].GetCost(WildsCount) * GetBet() * BonusBet;
                }

                // Only the larger of the symbol win and the wild-only win is paid, never both. A
                // tie pays the wild-only win.
                if (SymbolsWin > WildsWin) {
                    

                    float WonTileOut = WonEffectTime;
                    EWonType WonType = EWonType.WT_BASE;
                    // The sound lists are indexed by symbol type. The wild-only branch always uses
                    // entry 11, so each list needs at least 12 entries.
                    AudioClip WonSound = IconsWonShort[(int)FirstSymbol.GetSymbolType()];


                    // Sound tiers by run length: 2 short, 3-4 middle, 5 and more long. From 5
                    // symbols the extra effect and a 4 s show time are also used.
                    if (SymbolsCount > ShortWonEffectIconCount && SymbolsCount < ExtraWonEffectIconCount) {
                        WonTileOut = WonEffectTime;
                        WonType = EWonType.WT_BASE;
                        WonSound = IconsWonMiddle[(int)FirstSymbol.GetSymbolType()];
                    }
                    else if (SymbolsCount >= ExtraWonEffectIconCount) {
                        WonTileOut = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        WonSound = IconsWonLong[(int)FirstSymbol.GetSymbolType()];
                    }

                    SetGreyscaleIconMode();
                    foreach (var Symbol in Symbols) {
                        Symbol.ShowWonEffect(WonType);
                    }

                    m_WonLines.Add(new CWonLinePharaohsGold3(SymbolsWin, m_PayLines[i], SymbolIndices, Symbols, WonTileOut, WonType, m_Audio, WonSound));
                    m_WinSum += SymbolsWin;
                } else {
                    SetGreyscaleIconMode();
                    AudioClip WonSound = IconsWonShort[11];
                    if (WildsCount > ShortWonEffectIconCount && WildsCount < ExtraWonEffectIconCount) {
                        WonSound = IconsWonMiddle[11];
                    }
                    else if (WildsCount >= ExtraWonEffectIconCount) {
                        WonSound = IconsWonLong[11];
                    }

                    foreach (var Symbol in Symbols) {
                        Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLinePharaohsGold3(WildsWin, m_PayLines[i], WildIndices, Wilds, WonEffectTime, EWonType.WT_BASE, m_Audio, WonSound));
                    m_WinSum += WildsWin;
                }
            }
        }

        // Scatter выигрыш  по всем линиям происходит одновремменно, 
        // скаттеры не зависят от координат и линий
        List<Vector2> ScatterCells = new List<Vector2>();
        List<int> ScatterIndices = new List<int>();
        List<CSymbolPharaohsGold3> Scatters = new List<CSymbolPharaohsGold3>();
        int ScatterCount = 0;

        // Scatters count anywhere in the grid, with no regard to lines or adjacency.
        for (int i = 0; i < ReelsCount; i++) {

            for (int j = 0; j < SymbolsCount; j++) {

                    CSymbolPharaohsGold3 Symbol = m_Symbols[i, j];
                    if (Symbol.GetSymbolType() == ESymbolTypePharaohsGold3.ST_SCATTER)
                    {
                        ScatterCells.Add(new Vector2(i, j));
                        Scatters.Add(Symbol);
                        ScatterIndices.Add(ScatterCount++);
                    }

            }
        }

        if (Scatters.Count > 0 && Scatters[0].GetMinSize() <= ScatterCount) {
            SetGreyscaleIconMode();
            CPayLine PayLine = CreateScatterLine(ScatterCells);
            // Scatters pay on the total bet, meaning per-line bet times active lines. For example,
            // if GetCost(3) were 5 with bet 2 and 9 lines, the win would be 90, or 270 in a bonus.
            int SymbolsWin = Scatters[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount * BonusBet;
            AudioClip WonSound = ScatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;         // звук при скаттере

            // Three or more scatters make the entry a WT_SCATTER entry, which triggers the bonus
            // when its display ends. Take and Risk stay locked until then.
            if (ScatterCount >= 3) {
                m_WonLines.Add(new CWonLinePharaohsGold3(SymbolsWin, PayLine, ScatterIndices, Scatters, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, WonSound));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            } else {
                m_WonLines.Add(new CWonLinePharaohsGold3(SymbolsWin, PayLine, ScatterIndices, Scatters, ScatterEffectTime, EWonType.WT_BASE, m_Audio, WonSound));
                foreach (var Symbol in Scatters)
                {
                    Symbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }
            m_WinSum += SymbolsWin;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();                 // сохраним баланс игрока

       // проверяет количество кредитов
        if (!m_IsTournamentActive && !CheckCredits()) {
            return;
        }

        if (m_IsBonusGameActive) {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no wins and a finished tournament, the game ends here.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame()) {
            return;
        }

        if (!m_IsAutoSpin) {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        if (m_WonLines.Count > 0) {
            if (!m_IsAutoSpin) {
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);
            }

            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();
        } else {
            // A bonus spin without wins moves straight to the next free spin, or finishes the
            // round when none remain.
            if (m_IsBonusGameActive) {
                float Tileout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(Tileout, () => {
                    OnBonusEffectFinished();
                }));
            } else {
                if (m_IsAutoSpin) {
                    // Auto mode banks the win, which is zero here, then spins again after
                    // AutoSpinTimeout.
                    TakeWin();
                    StartCoroutine(DelayAction(AutoSpinTimeout, () => {
                        StartSpin();
                    }));
                }
            }
        }
    }

    private void SetGreyscaleIconMode() {
        // This acts only before the first win of the spin is added, so the greyscale pass runs
        // once per spin.
        if (m_CheatEffectType == EEffectType.ET_Grayscale && m_WonLines.Count == 0) {
            CSymbolPharaohsGold3[,] Symbols = m_Symbols;
            int ReelCount = Symbols.GetLength(0);
            int SymbolCount = Symbols.GetLength(1);

            for (int i = 0; i < ReelCount; i++) {
                for (int j = 0; j < SymbolCount; j++) {
                    CSymbolPharaohsGold3 Symbol = Symbols[i, j];
                    // Cells of m_Symbols stay null until a symbol lands there, so an empty grid is
                    // skipped.
                    if (Symbol != null) {
                        Symbol.SetGrayScaleMode();
                    }
                }
            }
        }
    }

    private void ShowAllWonEffects() {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0;
        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive) {
            m_BonusBackAudio.Pause();
        }
        ShowWonEffect();
    }

    /// <summary>
    /// скрыть все выигрышные линии
    /// </summary>
    private void HideAllWonEffects() {
        if (m_Audio.isPlaying) {
            m_Audio.Stop();
        }

        foreach (CPayLine PayLine in m_PayLines) {
            PayLine.HideOutLines();
            PayLine.SetLabelBaseColor();

        }

        CSymbolPharaohsGold3[,] Symbols = m_Symbols;
        int ReelCount = Symbols.GetLength(0);
        int SymbolCount = Symbols.GetLength(1);

        for (int i = 0; i < ReelCount; i++) {
            for (int j = 0; j < SymbolCount; j++) {
                CSymbolPharaohsGold3 Symbol = Symbols[i, j];
                if (Symbol != null) {
                    Symbol.SetBaseColor();
                    Symbol.HideWonEffect();
                }
            }
        }

        // Init can call StartSpin, and through it this method, before m_WonLines is created.
        if (m_WonLines == null) {
            return;
        }
        foreach (CWonLinePharaohsGold3 WonLine in m_WonLines) {
            WonLine.HideWonEffect(false);
        }
    }

    /// <summary>
    /// отобразить выигрышную линию
    /// </summary>
    private void ShowWonEffect() {
        SetDarkColor();

        var WonLine = m_WonLines[m_WonLinesIndex];

        // The first pass shows each line for its own time (2, 4 or 6 s). Every later pass uses
        // WonEffectShowSecondTime, which is 1 s.
        m_EffectTimeout = (m_IsWonEffectShowFirstTime ? WonLine.GetShowTime() : 

            WonEffectShowSecondTime);

        if (WonLine.IsScatter()) {
            CSymbolPharaohsGold3[,] Symbols = m_Symbols;
            int ReelCount = Symbols.GetLength(0);
            int SymbolCount = Symbols.GetLength(1);

            for (int i = 0; i < ReelCount; i++) {
                for (int j = 0; j < SymbolCount; j++) {
                    Symbols[i, j].HideWonEffect();
                }
            }
        }

        WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// скрыть выигрышную линию
    /// </summary>
    private void HideWonEffect() {
        m_WonEffectTime = 0;
        // The scatter entry is always appended after every pay line, so at the end of a cycle this
        // flag reflects the scatter result. Reading it before the index advances keeps that true.
        bool IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        // если количество выигрышных линии больше, чем проверенных
        if (m_WonLinesIndex < m_WonLines.Count) {
            ShowWonEffect();
            return;
        }

        // обнуление текущего состояния
        m_IsWonEffectEnabled = false;

        bool WasShowFirstTime = m_IsWonEffectShowFirstTime;
        m_IsWonEffectShowFirstTime = false;
        m_WonLinesIndex = 0;

        foreach (CPayLine PayLine in m_PayLines) {
            PayLine.HideOutLines();
            PayLine.SetLabelBaseColor();
        }

        if (m_IsBonusGameActive) {
            m_BonusBackAudio.Play();
        }

        // A scatter cycle awards free spins. Outside a bonus the count is set to BonusSpinCount;
        // inside one, BonusSpinCount is added. With the default of 10, a retrigger with 4 spins
        // left gives 14.
        if (IsScatter) {
            SetDarkColor();
            
            if (!m_IsBonusGameActive) {
                m_BonusSpinCount = BonusSpinCount;         // перезатираем бонусные спины
            } else {
                m_BonusSpinCount += BonusSpinCount;         // добавляем бонусные спины
            }
            
            m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

            if (m_IsTournamentActive && !m_IsBonusGameActive) {
                m_TournamentGame.SetUIVisible(false, true);
            }

            m_IsBonusGameActive = true;
            SavePlayerStates();
        }

        else if (m_IsBonusGameActive) {
            float Tileout = CheckBonusGameIcon();

            StartCoroutine(DelayAction(Tileout, () => {
                OnBonusEffectFinished();
            }));
        }

        else {
            // Auto mode banks the win after one pass, then spins again unless the tournament has
            // ended.
            if (m_IsAutoSpin) {
                TakeWin();
                if (CheckTournamentsGame()) {                           // Tournament
                    StartCoroutine(DelayAction(AutoSpinTimeout, () => {
                        StartSpin();
                    }));
                }
            } else {
                ShowAllWonEffects();

                // The waiting effect starts only once, after the first full pass over the wins,
                // because later passes arrive with the flag already cleared.
                if (WasShowFirstTime) {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    /// <summary>
    /// установить темный цвет
    /// </summary>
    private void SetDarkColor() {
        if (m_CheatEffectType == EEffectType.ET_DarkColor) {
            CSymbolPharaohsGold3[,] Symbols = m_Symbols;
            int ReelCount = Symbols.GetLength(0);
            int SymbolCount = Symbols.GetLength(1);

            for (int i = 0; i < ReelCount; i++) {
                for (int j = 0; j < SymbolCount; j++) {
                    Symbols[i, j].SetDarkColor();
                }
            }
        }

        foreach (CPayLine PayLine in m_PayLines) {
            PayLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// завершить бонусную игру
    /// </summary>
    private void FinishBonusGame() {
        // The flag stays true here. OnHidedBonusPanel clears it once the panel closes with the
        // round finished.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        m_BonusSpinCount = 0;

        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);

        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// пауза кодом
    /// </summary>
    /// <param name="_DeltaTime"></param>
    /// <param name="_Callback"></param>
    /// <returns></returns>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback) {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// проверка бонусной иконки
    /// </summary>
    private float CheckBonusGameIcon() {
        // Persists the bonus state and always returns a zero delay.
        SavePlayerStates();
        return 0;
    }

    /// <summary>
    /// завершить эффект бонусной иконки
    /// </summary>
    private void OnBonusEffectFinished() {
        if (m_BonusSpinCount <= 0) {
            FinishBonusGame();
            return;
        }
        StartSpin();
    }

    /// <summary>
    /// запуск ожидания снятия выигрыша
    /// </summary>
    private void PlayWaitingTakeWon() {
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    private void PlayWaitingEffect() {
        if (m_IsWaitingEnabled) {
            const int Count = 4;
            float Tileout = 0;

            for (int i = 0; i < Count; i++) {
                // With PlayWaitingEffectTime 2 and Count 4, the sprites switch at 0, 0.5, 1.0 and
                // 1.5 s. Even steps light Take and odd steps light Risk. The whole cycle repeats
                // every 2 s while waiting is enabled.
                Tileout = PlayWaitingEffectTime / Count * i;
                bool IsTakeEnabled = (i % 2 == 0);
                StartCoroutine(DelayAction(Tileout, () => {

                    SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
                }));
            }
            // Waiting sound
            m_Audio.PlayOneShot(WaitingTakeWon);

            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => {
                PlayWaitingEffect();
            }));
        }
    }

    private void StopWaitingEfect() {
        // Sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite ignores
        // calls once the flag is false. The same check makes the blink callbacks still queued
        // after a stop do nothing.
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }
    /// <summary>
    /// проигрывание эффектов при отсутствии действий пользователя
    /// </summary>
    /// <param name="_IsTakeEnabled"></param>
    /// <param name="_IsRiskEnabled"></param>
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled) {
        if (m_IsWaitingEnabled) {
            TakeButton.image.sprite = (_IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite);
            RiskButton.image.sprite = (_IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite);
        }
    }

    /// <summary>
    /// сохраняет состояние игрока
    /// </summary>
    public override void SavePlayerStates() {
        // сохраняет состояние игрока обычного режима / турнирного режима
        if (!m_IsTournamentActive) {
            //сохраняет состояние для бонуса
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
    /// загружает состояние игрока
    /// </summary>
    private void LoadPlayerStates() {

        // The tournament flag is read first because it decides whether state comes from prefs or
        // from the current tournament record.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive) {
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
            // The line count always starts at UserManager.MaxLines, whatever SetLinesCount stored.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        } else {
            CCurrentTournamentData CurrentTournamentData = UserManager.Instance.GetCurrentTournament();

            // Tournament play uses a fixed starting balance and index 0, because GetBetByIndex
            // returns m_TournamentBet for any index.
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = CurrentTournamentData.m_Bet;

            m_WinSum = CurrentTournamentData.m_WinSum;
            m_IsBonusGameActive = CurrentTournamentData.m_IsBonusGameActive;
            m_BonusIconType = CurrentTournamentData.m_BonusIconType;
            m_BonusSpinCount = CurrentTournamentData.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(CurrentTournamentData.m_ID, CurrentTournamentData.m_Score, CurrentTournamentData.m_SpinCount, CurrentTournamentData.m_TimeLeft);            
        }
    }

    /// <summary>
    /// метод реализации размещения рекламы
    /// </summary>
    private void TryShowVideoAds() {
        if (m_WasBonusGamePlaing) {
            m_WasBonusGamePlaing = false;
            if (m_AdsSystem != null)
            { m_AdsSystem.ShowVideo(); }
        }
    }

    /// <summary>
    /// проверка, разрешено ли нажатие кнопок
    /// </summary>
    private bool IsButtonClickEnabled() {
        // Each accepted click restarts the 0.3 s window, so a second click inside it is ignored.
        // Update advances the timer only up to the limit.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime) {
            return false;
        }
        m_ButtonDisabledTimeout = 0;
        return true;
    }

    // * * * Tournament * * *
    /// <summary>
    /// установить выигрыш в игре турниров
    /// </summary>
    private void SetTournamentsWin(int _Win) {
        if (m_IsTournamentActive) {
            m_TournamentGame.SetWin(_Win);
        }
    }
    /// <summary>
    /// добавить очки в игру турниров
    /// </summary>
    /// <param name="_Score"></param>
    private void AddTournamentsScore(int _Score) {
        if (m_IsTournamentActive) {
            m_TournamentGame.AddScore(_Score);
        }
    }

    /// <summary>
    /// остановить игру в турнирах
    /// </summary>
    private bool CheckTournamentsGame() {
        // A bonus round in progress keeps the tournament going until the round ends.
        if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame()) {
            m_IsAutoSpin = false;
            GameOver();
            return false;
        }
        return true;
    }
    /// <summary>
    /// обработка события, когда завершается время в игре с турнирами
    /// </summary>
    public override void OnTournamentTimeFinushed() {
        // Time running out ends the tournament only when no win display is pending, the reels are
        // idle and no bonus runs. Otherwise the later TakeWin or line check ends it.
        if (m_WonLinesIndex >= m_WonLines.Count
            && m_SpinedSymbolsCount <= 0
            && !m_IsBonusGameActive) {
            CheckTournamentsGame();
        }
    }
}
