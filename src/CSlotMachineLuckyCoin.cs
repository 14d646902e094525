/*
 * Runs one slot machine scene: it restores the saved balance, bet and bonus state, spins a base or
 * a bonus set of reels, and scores the landed grid along pay lines and for scatters. After a win
 * the player can take it or gamble it in a risk round. Control passes through a chain of calls:
 * StartSpin starts every reel and sums how many symbols will move, OnSymbolFinished records each
 * landed symbol into m_Symbols, and OnSymbolStopped counts stops down until the last one triggers
 * CheckPayLines. CheckPayLines fills m_WonLines, which Update and HideWonEffect show one line at a
 * time before auto play, bonus spins or the Take and Risk buttons move play on. Credits, bet
 * index, win sum and bonus state live in obscured fields and are written back through
 * SavePlayerStates after most changes, or handed to the tournament game while a tournament is
 * active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineLuckyCoin : CSlotMachineBase
{
    /// <summary>
    /// Starting balance when no saved Credits key exists, and the balance every tournament session
    /// starts with.
    /// </summary>
    public int DefaultCredits = 1000;

    public float SpinSpeed = 0.5f; // Скорость вращения статических барабанов меньше - быстрее      
    public float SpinTime = 2f; // Сколько будет крутится барабаны    
    public float ScatterSpinSpeed = 0.7f; // Скорость вращения статических барабанов меньше - быстрее  
    public float ScatterSpinTime = 1.5f; // Сколько будет крутится барабаны
    public int RandMin = -5; // Что бы заспинить барабаны не полностью   
    /// <summary>
    /// Upper bound for Random.Range(int, int), which excludes it, so the defaults give offsets from
    /// -5 to 4. Start overwrites both bounds from UserManager.
    /// </summary>
    public int RandMax = 5;
    /// <summary>
    /// Percent chance, per reel in a bonus spin, of keeping the raw random offset; otherwise
    /// StartSpin asks the reel for an offset without a scatter. Start overwrites it from
    /// UserManager.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// Start delay step between reels: the reel started i-th waits ReelDelayTime * i, so with 0.4
    /// the delays are 0, 0.4, 0.8 and so on.
    /// </summary>
    public float ReelDelayTime = 0.4f;

    // Параметры для управления отображением кнопок
    public float ShowStopSpinButtonTimeOut = 1.6f; // Какое время ждать с момента нажатия кнопки СПИН, перед тем каак показать кнопку принудительного останова вращения

    // Параметры обычной игры
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_Credits = 0;
    /// <summary>
    /// Index into BetLineConfig; outside a tournament it must stay between 0 and
    /// BetLineConfig.Length - 1, which SetBetLineIndex and CheckCredits keep.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_BetLineIndex = 0; 
    /// <summary>
    /// Number of pay lines played, from 1 to m_PayLines.Length; the first this many entries of
    /// m_PayLines are the active ones.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_ActivePayLinesCount = 0;
    /// <summary>
    /// Uncollected win. It counts as money in CheckCredits, is doubled or zeroed by the risk game,
    /// and is added to m_Credits by TakeWin or on the next Init.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_WinSum = 0;

    // Первична бонусная игра
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Kept as an int so it can be obscured and saved; -1 when unset. Read back through
    /// GetBonusIconType.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_BonusIconType = -1;
    /// <summary>
    /// Free spins left; StartSpin takes one off before spinning, and a scatter win adds
    /// BonusSpinCount more.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_BonusSpinCount = 0;

    /// <summary>
    /// Free spins granted per scatter trigger.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f; // Через какое время игра продолжается после выигрыша
    /// <summary>
    /// Delay between the back sound and the scene change in the three Exit methods.
    /// </summary>
    public float ExitTimeout = 1f;

    private int ShortWonEffectIconCount = 2; // до 2 иконок с эффектом per win цикл выигрыша
    private int ExtraWonEffectIconCount = 5; // больше 5 иконок с эффектом per win цикл выигрыша
    private float ButtonDisabledTime = 0.3f; // задержка при нажатии на кнопки
    private float WonEffectShowSecondTime = 1f; // сколько ждем при втором и дальнейших повторах эффекта выигрыша для одной призовой линии
    private float WonEffectTime = 2f; // сколько показываем эффекты выигрыша
    private float ExtraWonEffectTime = 4f; // сколько показываем бОльшие эффекты выигрыша
    private float ScatterEffectTime = 6f; // сколько показываем эффекты выигрыша скаттер
    /// <summary>
    /// True during the first pass over m_WonLines after a win; later passes use the shorter
    /// WonEffectShowSecondTime and do not start the Take/Risk blink again.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;

    private float PlayWaitingEffectTime = 2f; // время мигания кнопками бирать и риск

    /// <summary>
    /// Chooses how symbols are dimmed while a win is shown: ET_Grayscale goes through
    /// SetGreyscaleIconMode, ET_DarkColor through SetDarkColor.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    // Менеджер позиций на оси указаного барабона
    public static Vector2 CellSize = new Vector2(1.395f, 1.28f);
    /// <summary>
    /// Number of label slots a cell height is split into; the label offset methods step by
    /// CellSize.y / LabelOnSymbol, 1.28 / 5 = 0.256 by default.
    /// </summary>
    public static int LabelOnSymbol = 5;
    /// <summary>
    /// Direction in which reels are started and lines are read: CPT_RightToLeft starts from the
    /// last reel and reads each line from its last cell, and any other value works left to right.
    /// </summary>
    public ECheckPayLinesType CheckType;

    // В этом ассив можно указать - какая линия, какое кол-во сосидних символов выигрывает
    // Например линию - 3 одинакоывих символа с лева, или справа, или сериединны, и какой выйгрыш будет - мой код уже полностью обрабатывает выигрыш
    public int DefaultBetIndex = 0;

    /// <summary>
    /// Base-game reels; InitReels takes the first ReelsCount entries, so the array needs at least
    /// that many.
    /// </summary>
    public CReelLuckyCoin[] BaseReel;
    /// <summary>
    /// Bonus reels, set up the same way as BaseReel and also needing at least ReelsCount entries.
    /// </summary>
    public CReelLuckyCoin[] BonusReel;

    // Менеджер выгляда,количества Pay линий
    public CPayLine PayLineBase;
    /// <summary>
    /// Supplies each line's cells, colour and label X positions, plus the scatter colour.
    /// </summary>
    public CPayLineConfig PayLinesConfig;

    // Это статические инструметы UI которые всегда прорисовываются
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
    /// Swapped onto the Take and Risk buttons by the blink in PlayWaitingEffect; StopWaitingEfect
    /// puts the enabled pair back.
    /// </summary>
    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;

    /// <summary>
    /// Bet per line for each bet index, in the order IncBetLine and DecBetLine step through;
    /// CheckCredits walks it downward to find a bet the balance covers.
    /// </summary>
    public int[] BetLineConfig;

    // Менеджер бонусной игрвы
    public CBonusGameLuckyCoin m_BonusGame;
    public CRiskGameLuckyCoin m_RiskGame;

    // Звуки 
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
    /// Indexed by the scatter count so far minus one in OnSymbolFinished, so it needs an entry for
    /// each scatter count that can land.
    /// </summary>
    public List<AudioClip> Scatters;
    /// <summary>
    /// Indexed by the int value of ESymbolTypeLuckyCoin, so each of the three IconsWon lists needs
    /// an entry at every symbol type's value, WILD included.
    /// </summary>
    public List<AudioClip> IconsWonShort;
    public List<AudioClip> IconsWonMiddle;
    public List<AudioClip> IconsWonLong;
    /// <summary>
    /// Played for scatter wins with fewer than three symbols; IconsWonScatterLong is played for
    /// three or more.
    /// </summary>
    public AudioClip IconsWonScatter;
    public AudioClip IconsWonScatterLong;
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    public AudioClip WaitingTakeWon;
    /// <summary>
    /// Holds the AudioSource for the bonus background sound, which is paused while win effects run
    /// and resumed when the cycle ends.
    /// </summary>
    public GameObject BonusBackgroundGroup;

    /// <summary>
    /// Optional; every use below is null-checked.
    /// </summary>
    public CAdsSystem m_AdsSystem;
    public GameObject DebugPanel;

    /// <summary>
    /// Loaded from ObscuredPrefs in LoadPlayerStates; while set, bets, saving, scoring and game
    /// over go through m_TournamentGame.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_IsTournamentActive = false;
    public CTournamentGame m_TournamentGame;
    
    // Внутренние данные
    private CReelLuckyCoin[] m_Reels;
    /// <summary>
    /// Both reel sets stay alive; SetCurrentReel points m_Reels at one of them and hides the
    /// symbols of the other.
    /// </summary>
    private CReelLuckyCoin[] m_Reels_Base;
    private CReelLuckyCoin[] m_Reels_Bonus;
    
    /// <summary>
    /// One line object per configured line, created in InitPayLines; index i matches PayLinesConfig
    /// line i.
    /// </summary>
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Landed symbols by [reel, row], filled by OnSymbolFinished; cells stay null until a spin has
    /// landed there.
    /// </summary>
    private CSymbolLuckyCoin[,] m_Symbols;
    /// <summary>
    /// Symbols still moving: StartSpin adds each reel's count and OnSymbolStopped counts down, so
    /// zero or less means the reels are idle.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Landed-symbol count per reel for the current spin; a reel is complete when its entry reaches
    /// SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;

    /// <summary>
    /// Per-row counters that hand out successive label offsets; see GetLeftLabelPositionYOffset.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    /// <summary>
    /// Wins from the last CheckPayLines in display order; a scatter win, when there is one, is
    /// added last.
    /// </summary>
    private List<CWonLineLuckyCoin> m_WonLines;
    /// <summary>
    /// Index into m_WonLines of the line currently on screen.
    /// </summary>
    private int m_WonLinesIndex;
    /// <summary>
    /// While true, Update advances m_WonEffectTime and moves on after m_EffectTimeout seconds; it
    /// also locks the bet and line buttons.
    /// </summary>
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Seconds since the last accepted button click; Update stops adding once it reaches
    /// ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    private float m_WonEffectTime;

    /// <summary>
    /// Show time for the current won line: its own time on the first pass, WonEffectShowSecondTime
    /// afterwards.
    /// </summary>
    private float m_EffectTimeout;

    /// <summary>
    /// Set when a manual base spin starts; Update then shows StopSpinButton after
    /// ShowStopSpinButtonTimeOut seconds.
    /// </summary>
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;

    /// <summary>
    /// Auto mode: at the end of each round the win is taken and the next spin starts by itself.
    /// </summary>
    private bool m_IsAutoSpin;
    /// <summary>
    /// Set when a bonus ends and cleared by a paid spin; TryShowVideoAds offers a video only while
    /// it is set.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    /// <summary>
    /// Set between opening and closing the risk panel; Take closes the panel first while it is set.
    /// </summary>
    private bool m_IsRiskGameActive;

    /// <summary>
    /// Scatters landed so far in this spin, counted as symbols land; reset by StartSpin.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// Allows the scatter slowdown in OnSymbolFinished at most once per spin; StopSpin clears it.
    /// </summary>
    private bool m_CanContinueSpin;
    /// <summary>
    /// Gate for the Take/Risk blink: while false, pending blink steps change no sprites and the
    /// loop does not schedule itself again.
    /// </summary>
    private bool m_IsWaitingEnabled;
    /// <summary>
    /// Handle of the next blink cycle, so StopWaitingEfect can cancel it.
    /// </summary>
    private Coroutine m_WaitingEffect;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    // Tournament Options
    private int m_TournamentBet = 10;

    /// <summary>
    /// Order matters: the reel offset bounds must come from UserManager before Init moves the
    /// reels, and the ObscuredPrefs crypto key must be set before LoadPlayerStates reads any key.
    /// </summary>
    void Start()
    {
		if(m_AdsSystem != null)
		{
			m_AdsSystem.ShowBanners();
		}
		
        // Startup runs with the screen kept awake and a low frame rate; Init ends by switching to
        // vSync 1 and 40 fps.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0; // Отключаем вертикальную синхронизацию тк она тормозит UI всет Times, Delta и другое стандартное время
        Application.targetFrameRate = 10;

        // Each camera is found by name and must exist and be active, or GetComponent is called on
        // null and throws.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;
        
        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // These overwrite the inspector values of the three fields.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();

        // Init reads the loaded state, so it must run after LoadPlayerStates.
        Init();
    }


    /// <summary>
    /// Pay lines, reels and the symbol grid are built before the sub-games receive this machine,
    /// and all before a saved bonus can resume, because StartSpin needs reels and lines.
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

        // Tournament play hides the bet, line and balance controls together with every pay line.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus with spins left resumes at once with a spin; one with none left is dropped
        // and the base reels are shown.
        if (m_IsBonusGameActive)
        {
            if (m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();
                StartSpin();
                // Показыаем бонусную сессию
            }
            else
            {
                m_IsBonusGameActive = false;
                SetCurrentReel(false);
                // Пустая бонусная сессия
            }
        }

        if (m_IsTournamentActive)
        {
            m_TournamentGame.StartGame();
        }


        // A win left uncollected when the scene closed is paid out now, except during a bonus,
        // where it stays in m_WinSum.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            // Доначисляем забранный выигрыш
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();

        // Total bet is bet per line times lines, e.g. 5 * 10 = 50.
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = GetBet().ToString();
        UpdateBetLineControls();
        // The balance check runs only outside a bonus, since bonus spins cost nothing and
        // CheckCredits can end the game.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // Created after the resumed StartSpin above, which is why HideAllWonEffects checks it for
        // null.
        m_WonLines = new List<CWonLineLuckyCoin>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    void Update()
    {
        // Задержка перед использованием нажатия на кнопку
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // Задержка перед отображением кнопки принудительного останова вращения
        if (m_CanShowStopSpinButton)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;
            // Clearing the flag means the button is activated once per spin.
            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0;
                m_CanShowStopSpinButton = false;
            }
        }

        // Процесс показа эффекта выигрыша для каждой отдельной призовой линии 
        if (m_IsWonEffectEnabled == true) 
        {
            // When the current line has been shown for m_EffectTimeout seconds, HideWonEffect
            // moves to the next line or ends the cycle.
            m_WonEffectTime += Time.deltaTime; 
            if (m_WonEffectTime > m_EffectTimeout)
            {
                HideWonEffect();
            }
        }
    }
    
    /// <summary>
    /// Begins one spin. Payment depends on the mode: a bonus spin uses one free spin, a tournament
    /// spin is left to m_TournamentGame, and a normal spin takes the total bet from m_Credits.
    /// </summary>
    public void StartSpin()
    {
        // Resets the per-spin scatter tally and re-arms the one-time scatter slowdown.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;

        // Скрываем отображение выигрышных линий и символов
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        if (m_IsBonusGameActive)
        {
            // The free spin is used before the reels move, so the count shown is the spins left
            // after this one.
            m_BonusSpinCount--;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        else if (m_IsTournamentActive)
        {
            m_TournamentGame.Spin();
        }
        else
        {
            // Example: bet 5 on 10 lines takes 50 credits.
            m_Credits -= GetBet() * m_ActivePayLinesCount; // тратим деньги
            CreditsText.text = m_Credits.ToString();

            // A paid spin clears the flag, so the video after a bonus is only offered before the
            // next paid spin.
            m_WasBonusGamePlaing = false;
        }

        // Сбрасываем отображение кнопки спин
        SpinButton.interactable = false;

        // Manual base spins get the delayed stop button and show the Auto button again.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;
            AutoButton.gameObject.SetActive(true); // Если не бонусная игра то надо!!! отображаем кнопку Авто
        }
        
        // Restarts the moving-symbol count; each reel's StartSpin returns how many symbols it will
        // move.
        m_SpinedSymbolsCount = 0;

        var reelsCount = m_Reels.Length;
        for (int i = 0; i < reelsCount; i++)
        {
            // With CPT_RightToLeft the reels start from the last one. The delay uses the start order i,
            // so whichever reel starts first has no delay.
            int reelsIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? reelsCount - 1 - i : i; // Вращаем барабаны слева на право, делаем крутым

            // Random.Range(int, int) excludes the upper bound, so with -5 and 5 the offset is one
            // of -5 to 4.
            int randOffset = Random.Range(RandMin, RandMax); // Кладем в рандом вдиапазоне RandMin, RandMax и таким образом спиним барабаны не до конца 
            // Random.Range(0, 100) gives 0 to 99, so with ChanceGetScatterInBonusGame at 2 the
            // values 2 to 99 take this branch: 98 of 100 bonus reel starts use an offset the reel
            // gives as scatter-free.
            if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame) // Если не выпал шанс скаттера добавляем смещение аргументом
            {
                randOffset = m_Reels[reelsIndex].GetSpinOffsetWithoutScatter(randOffset);
            }

            // The delay follows start order i; with 0.4 the third reel started waits 0.8 s.
            m_SpinedSymbolsCount += m_Reels[reelsIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, randOffset);
            m_SpinedReels[i] = 0;
        }

        // With m_SpinedSymbolsCount now above zero, this disables the bet and line buttons for the
        // spin.
        UpdateBetLineControls(); // если дефолтный выигрыш больше количества денег
        // Saved after the bet is taken and the free spin used, so a restart mid-spin keeps both.
        SavePlayerStates();

        // The spin clip plays for base and tournament spins only.
        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Forces every reel of the current set to stop; clearing m_CanContinueSpin also prevents the
    /// scatter slowdown for the rest of this spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach (var it in m_Reels)
        {
            it.StopSpin();
        }
    }

    // ----------------------------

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
    /// In a tournament the bet is m_TournamentBet whatever the index; otherwise BetIndex must be a
    /// valid BetLineConfig index.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (!m_IsTournamentActive)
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

    public void SetBonusIconType(ESymbolTypeLuckyCoin _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeLuckyCoin GetBonusIconType()
    {
        // The obscured value is converted to int first and then to the enum.
        return (ESymbolTypeLuckyCoin)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Both reel sets get this machine and their index, are parented under this transform and moved
    /// by a random offset so they start at varied positions.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelLuckyCoin[ReelsCount];
        m_Reels_Bonus = new CReelLuckyCoin[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelLuckyCoin reel = BaseReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = reel;
        }

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelLuckyCoin reel = BonusReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = reel;
        }

        // m_Reels is unset until here, so nothing may spin before InitReels.
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Switches which set m_Reels refers to and shows only its symbols; only the symbols' game
    /// objects are toggled.
    /// </summary>
    public void SetCurrentReel(bool IsBonusGameActive)
    {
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

    private void SetVisibleStatusReel(CReelLuckyCoin[] ReelList, bool IsVisible)
    {
        foreach (var reel in ReelList)
        {
            foreach (CSymbolLuckyCoin symbol in reel.m_Symbols)
            {
                symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Zeroes the per-row label counters and creates one CPayLine per configured line from the
    /// PayLineBase prefab.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for (int i = 0; i < SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int linesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[linesCount];

        for (int i = 0; i < linesCount; i++)
        {
            CPayLine payLine = Instantiate<CPayLine>(PayLineBase);
            payLine.Init(this, i, linesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            payLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = payLine;
        }
    }

    /// <summary>
    /// Builds a new line object through the cells where scatters landed, marked as a scatter line
    /// with the scatter colour; one is made for each scatter win.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine payLine = Instantiate<CPayLine>(PayLineBase);
        payLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        payLine.GetComponent<Transform>().SetParent(transform);
        return payLine;
    }

    /// <summary>
    /// Cells are filled only as symbols land, so readers must expect nulls before the first spin.
    /// </summary>
    private void InitSymbols()
    {
        m_Symbols = new CSymbolLuckyCoin[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Sets up a five-spin bonus directly. ShowPanel is called before the flag is set, so it
    /// receives whether a bonus was already running.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 5;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
        
        // Tournament UI is hidden only when a bonus starts from outside one.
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

    // Управление кнопками меню, кнопки доступны лишь если не идёт вращение барабанов и обработка результата
    // ---------------------

    public void OnInfoButtonClick()
    {
        // Stops the win display before opening the info menu, then updates its pay table for the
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

    /// <summary>
    /// Auto mode takes effect when a round ends: CheckPayLines and HideWonEffect then take the win
    /// and start the next spin.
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
    /// Leaving auto while a win is still shown gives the player Take, Risk and Spin instead of the
    /// Auto button.
    /// </summary>
    public void OnStopAutoButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            m_IsAutoSpin = false;
            if (m_IsWonEffectEnabled) // Если мы в состоянии ожидания эффекта выигрыша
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
    /// Taking a win while the risk game is open closes the risk panel first.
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
            // A video is offered only if a bonus has just ended.
            TryShowVideoAds();
        }
    }

    /// <summary>
    /// Opens the gamble on the current m_WinSum; the Risk button stays disabled until
    /// OnRiskGameFinished or the close button enables it again.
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
    /// Leaves the risk game without changing m_WinSum; Take and Risk are hidden and made
    /// interactable for the next win.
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
    /// Moves m_WinSum into the balance. The sound, score and save happen only for a positive win,
    /// but the balance and tournament checks run either way, so auto play with no win still reaches
    /// game over when money runs out.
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
        CheckTournamentsGame(); // проверяем как закончились турнирные ставки
    }

    // проверяем закончились ли деньги - тогда ставку уменьшаем
    private bool CheckCredits()
    {
        // Lowers the bet index and then the line count until bet times lines fits credits plus the
        // uncollected win, and returns false after calling GameOver when even one line costs too
        // much. Tournaments skip all of this and return true.
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool hasMoney = false;

        // Credits and the uncollected win together, e.g. 20 + 30 = 50.
        int money = m_Credits + m_WinSum;
        // Уменьшаем ставку до доступного значения
        for (int i = m_BetLineIndex; i >= 0; i--)	// Берем самую макисмальую ставку из возможных для текущего кол-ва денег
        {
            // Picks the highest bet index at or below the current one that covers all active
            // lines. Example: credits 25, bets 1, 5, 10, index 2 and 5 lines: 50 > 25 but 25 <=
            // 25, so index 1. If no index fits, the lowest index 0 is taken.
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= money || i == 0)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Уменьшаем кол-во линий до доступного значения
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            // Example: money 3, bet 1 and 5 lines: 5 and 4 cost too much, 3 fits, so 3 lines
            // remain. If no count from the current one down to 1 fits, hasMoney stays false.
            if (GetBet() * i <= money)
            {
                m_ActivePayLinesCount = i;
                hasMoney = true;
                break;
            }
        }

        // Refreshes labels and buttons for the lowered bet and lines.
        UpdateBetLineControls();

        if (!hasMoney) // для таких игр как 2 2 1 всегда проверяет и выходи total bet 3 credits 2
        {
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Locks the game buttons and shows the end screen: the game-over menu, or the tournament
    /// result with its score after telling m_TournamentGame.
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
    /// Plays the back sound, then after ExitTimeout shuts the ads down and loads the lobby scene.
    /// The delay is a coroutine on this component, so it only fires while its game object stays
    /// active.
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
    /// Accepts counts from 1 to the number of pay lines, and only after the click debounce. Old
    /// lines are hidden before the new count is shown, then the pay table and saved state are
    /// updated.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

            // скрываем линии до прихода активного состояния
            for (int i = 0; i < m_ActivePayLinesCount; ++i)
            {
                m_PayLines[i].HideLine();
            }

            // задаем новое количество линий
            m_ActivePayLinesCount = _Count;

            // отображаем нужное колчество линий
            for (int i = 0; i < m_ActivePayLinesCount; i++)
            {
                // ShowLine receives whether the info menu is open.
                m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
            }

            UpdateBetLineControls();
            TryUpdateMenuInfo();

            m_ButtonsAudio.PlayOneShot(Lines);
            SavePlayerStates();
        }
    }

    // устанавливаем индекс ставки в массиве ставок
    private void SetBetLineIndex(int _Index)
    {
        // Out-of-range indices and clicks within the debounce time are ignored.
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
    /// Refreshes the total bet, line count and bet-per-line labels and enables each step button
    /// only when that step is allowed now.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        // если коэффициент умножения ставки меньше чем 5, и на 1 больше int линий меньше чем кол-во линий в игре
        bool canIncLinesButton = m_ActivePayLinesCount < m_PayLines.Length && !(GetBet() * (m_ActivePayLinesCount + 1) > m_Credits);
        // если индекс текущей ставки не последний в массиве, и коэффициент

        // умножения неменьше чем 5, и на 1 больше int линий меньше чем кол-во линий в игре
        bool canIncBetButton = m_BetLineIndex < BetLineConfig.Length - 1 
            && !(GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount > m_Credits);

        // All four buttons stay locked during auto play, a bonus, a win display, the risk game, a
        // spin in progress, or while a win is uncollected. The increase buttons also need the next
        // step to fit m_Credits alone: bet 5 on 9 lines with 48 credits leaves Inc lines off, as 5
        // * 10 = 50.
        bool isNotAuto = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
        IncLinesButton.interactable = isNotAuto && canIncLinesButton;
        IncBetLineButton.interactable = isNotAuto && canIncBetButton;
        DecLinesButton.interactable = isNotAuto && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = isNotAuto && m_BetLineIndex > 0;

        // Скрываем выигрышные скатерные линии
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i) // !!! лишние линии !!!
        {
            // Lines beyond the active count are hidden.
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Hiding also hides every pay line; showing does not bring the lines back.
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

        if (!_IsVisible) // Необходимо скрыть линии
        {
            for (int i = 0; i < m_PayLines.Length; ++i)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    /// <summary>
    /// The pay table is refreshed only while the info menu is open.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }
    
    //--------------------------------

    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Centres the grid on the origin using integer halves: with 5 reels and 3 rows, cell (0,
        // 0) maps to (-2 * 1.395, -1 * 1.28) = (-2.79, -1.28) and cell (2, 1) to (0, 0).
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call hands out the next label slot for that row, alternating around the row centre:
    /// counts 0, 1, 2, 3, 4 give 0, -1, 1, -2, 2 slots, i.e. 0, -0.256, 0.256, -0.512, 0.512 with
    /// the default cell size. currCount / 2 is integer division before the float multiply, and the
    /// counters are only zeroed in InitPayLines.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        var labelCell = CellSize.y / LabelOnSymbol;        
        var currCount = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (currCount % 2 != 0)
        {
            currCount = -currCount-1;
        }

        return currCount/2 * labelCell;
    }

    /// <summary>
    /// Same slot sequence as the left side, with its own per-row counters.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        var labelCell = CellSize.y / LabelOnSymbol;
        var currCount = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (currCount % 2 != 0)
        {
            currCount = currCount*-1 - 1;
        }
        return currCount/2 * labelCell;
    }

    // проверка призовых комбинаций
    private void CheckPayLines()
    {
        // Bonus spins pay triple: a line cost of 20 at bet 5 gives 300 in a bonus instead of 100.
        int multi = IsBonusGameActive() ? 3 : 1; // Дополнительный множитель в бонусной игре

        m_WonLinesIndex = 0; // Текущий индекс призового эффекта
        m_IsWonEffectEnabled = false; // Включен ли эффет выигрыша
        m_WonLines.Clear(); // Сбрасываем линии выигрыша

        // Перебор и проверка всех отображаемых линий
        for (int i = 0; i < m_ActivePayLinesCount; ++i) // На одной ленте на одном барабане активны одна линия
        {
            List<int> firstWonIndexList = new List<int>();
            List<CSymbolLuckyCoin> firstWonSymbolList = new List<CSymbolLuckyCoin>();

            List<int> secondWonIndexList = new List<int>();
            List<CSymbolLuckyCoin> secondWonSymbolList = new List<CSymbolLuckyCoin>();

            // Cells of line i as (reel, row) pairs.
            Vector2[] points = PayLinesConfig.GetLineCells(i);

            // With CPT_RightToLeft the line is read from its last cell backwards.
            int firstCheckIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? points.Length - 1 : 0;

            bool haveWild = false;
            // The first cell always counts. A WILD start leaves currentSymbol at ST_INVALID, so
            // the first non-WILD symbol decides what the line pays for.
            CSymbolLuckyCoin firstSymbol = m_Symbols[(int)points[firstCheckIndex].x, (int)points[firstCheckIndex].y];
            ESymbolTypeLuckyCoin firstSymbolType = firstSymbol.GetSymbolType();
            ESymbolTypeLuckyCoin currentSymbol = firstSymbolType != ESymbolTypeLuckyCoin.ST_WILD ? firstSymbolType : ESymbolTypeLuckyCoin.ST_INVALID;

            firstWonIndexList.Add(firstCheckIndex);
            firstWonSymbolList.Add(firstSymbol);
            
            // A WILD start also opens the WILD-only run.
            if (firstSymbolType == ESymbolTypeLuckyCoin.ST_WILD)
            {
                secondWonIndexList.Add(firstCheckIndex);
                secondWonSymbolList.Add(firstSymbol);

                haveWild = true;
            }

            // Walks the rest of the line until it breaks. Example, left to right, W W A A B: both
            // W are taken, the first A sets currentSymbol and firstSymbol, the second A matches,
            // and B stops the run, giving 4 symbols paid as A with haveWild set.
            for (int j = 1; j < points.Length; ++j)
            {
                int checkIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? firstCheckIndex - j : j;
                CSymbolLuckyCoin calculatedSymbol = m_Symbols[(int)points[checkIndex].x, (int)points[checkIndex].y]; // [линия][индекс барабана]
                ESymbolTypeLuckyCoin calculatedSymbolType = calculatedSymbol.GetSymbolType();
                
                // Breaks on any scatter, after a scatter start, or on a non-WILD symbol that
                // differs from the one already chosen; a WILD never breaks a run.
                if (calculatedSymbolType == ESymbolTypeLuckyCoin.ST_SCATTER || currentSymbol == ESymbolTypeLuckyCoin.ST_SCATTER || (currentSymbol != ESymbolTypeLuckyCoin.ST_INVALID && currentSymbol != calculatedSymbolType && calculatedSymbolType != ESymbolTypeLuckyCoin.ST_WILD))
                {
                    break;
                }
                
                // The last non-WILD symbol becomes firstSymbol, whose GetMinSize and GetCost price
                // the run.
                if (calculatedSymbolType != ESymbolTypeLuckyCoin.ST_WILD)
                {
                    currentSymbol = calculatedSymbolType;
                    firstSymbol = calculatedSymbol;
                }
                else
                {
                    haveWild = true;
                }
                
                firstWonIndexList.Add(checkIndex);
                firstWonSymbolList.Add(calculatedSymbol);

                // Для второго эффекта, если подряд идущих символов много, то это является только дополнительным эффектом.
                // Все символы до текущего WILD и текущий тоже WILD, то добавляем
                if (secondWonIndexList.Count == j && calculatedSymbolType == ESymbolTypeLuckyCoin.ST_WILD)
                {                    
                    // This list collects the WILDs from the line's start for a separate WILD-only
                    // payout. Accepting any symbol that is not a WILD clears it for good.
                    secondWonIndexList.Add(checkIndex);
                    secondWonSymbolList.Add(calculatedSymbol);
                }
                else
                {                    
                    secondWonIndexList.Clear();
                    secondWonSymbolList.Clear();
                }

                firstSymbolType = calculatedSymbolType;
            }

            // Length of the accepted run, first cell included.
            int currentCount = firstWonIndexList.Count;

            int minSize = firstSymbol.GetMinSize(); // для текущей линии смотрим сколько подряд надо символов что бы получить выигрыш

            int secondCount = secondWonIndexList.Count;
            int minReelCount = GetReelsCount(); // В случае если подряд идет WILD мы получим 2 win это выигрыш 1 и выигрыш 2, и эффект. Так как подряд идет 5 WILD символов то минимум у 1 выигрыша будет 0
            // Without a WILD run, minReelCount stays at the reel count, which secondCount 0 never
            // reaches, so only the normal run can qualify.
            if (secondCount != 0)
            {
                minReelCount = secondWonSymbolList[0].GetMinSize();
            }

            if (currentCount >= minSize || secondCount >= minReelCount) // Если мы достигли минимального количества символов в веряснкой линии
            {
                // Any WILD in the run doubles it: cost 20, bet 5, base game gives 20 * 5 * 2 * 1 =
                // 200.
                int firstMulti = haveWild ? 2 : 1;

                int firstRes = firstSymbol.GetCost(currentCount) * GetBet() * firstMulti * multi;

                int secondRes = 0;
                if (secondCount != 0)
                {
                    secondRes = secondWonSymbolList[0].GetCost(secondCount) * GetBet() * multi;// WILD medium 3 multi
                }


                // The higher payout is kept; on a tie the WILD-only run is paid.
                if (firstRes > secondRes)
                {
                    float showTime = WonEffectTime;
                    EWonType wonType = EWonType.WT_BASE;
                    // Sound, show time and effect by run length with the thresholds 2 and 5: 1 or
                    // 2 symbols short, 3 or 4 middle, 5 or more long with the extra effect and
                    // ExtraWonEffectTime.
                    AudioClip soundWon = IconsWonShort[(int)firstSymbol.GetSymbolType()];
                    if (currentCount > ShortWonEffectIconCount && currentCount < ExtraWonEffectIconCount)
                    {
                        showTime = WonEffectTime;
                        wonType = EWonType.WT_BASE;
                        soundWon = IconsWonMiddle[(int)firstSymbol.GetSymbolType()];
                    }
                    else if (currentCount >= ExtraWonEffectIconCount)
                    {
                        showTime = ExtraWonEffectTime;
                        wonType = EWonType.WT_EXTRA;
                        soundWon = IconsWonLong[(int)firstSymbol.GetSymbolType()];
                    }

                    // Acts only before the first won line is added; see SetGreyscaleIconMode.
                    SetGreyscaleIconMode(); // Если нет выигрыша

                    foreach (var it in firstWonSymbolList)
                    {
                        it.ShowWonEffect(wonType); // Показываем спрайт для Common Dynamic WILD
                    }
                    
                    // Each won line carries its payout, pay line, cells, show time, effect type
                    // and sound for the display cycle.
                    m_WonLines.Add(new CWonLineLuckyCoin(firstRes, m_PayLines[i], firstWonIndexList, firstWonSymbolList, showTime, wonType, m_Audio, soundWon));
                    m_WinSum += firstRes;
                }
                else
                {
                    SetGreyscaleIconMode(); // Если нет выигрыша

                    AudioClip soundWon = IconsWonShort[(int)ESymbolTypeLuckyCoin.ST_WILD];
                    if (secondCount > ShortWonEffectIconCount && secondCount < ExtraWonEffectIconCount)
                    {
                        soundWon = IconsWonMiddle[(int)ESymbolTypeLuckyCoin.ST_WILD];
                    }
                    else if (secondCount >= ExtraWonEffectIconCount)
                    {
                        soundWon = IconsWonLong[(int)ESymbolTypeLuckyCoin.ST_WILD];
                    }

                    // The whole accepted run gets the base effect, while the stored line holds
                    // only the WILD cells and pays secondRes.
                    foreach (var it in firstWonSymbolList)
                    {
                        it.ShowWonEffect(EWonType.WT_BASE);
                    }

                    m_WonLines.Add(new CWonLineLuckyCoin(secondRes, m_PayLines[i], secondWonIndexList, secondWonSymbolList, WonEffectTime, EWonType.WT_BASE, m_Audio, soundWon));
                    m_WinSum += secondRes;
                }
            }
        }
        
        // --------------- SCATTER ------------ 
        
        // Работает независимо от линий, с ними выигрыша не дает, исключительная комбинация для символов - Индексы символов - для показа эффекта выигрыша
        List<Vector2> scatterIndexList = new List<Vector2>();

        // Символы - для показа эффекта
        List<int> scatterWonIndexList = new List<int>();
        List<CSymbolLuckyCoin> scatterWonSymbolList = new List<CSymbolLuckyCoin>();

        int scatterCount = 0;

        // Scatters pay anywhere on the grid regardless of lines; cells are collected reel by reel,
        // each reel row by row.
        for (int i = 0; i < ReelsCount; ++i)
        {
            for (int j = 0; j < SymbolsCount; ++j)
            {
                CSymbolLuckyCoin symbol = m_Symbols[i, j];
                if (symbol.GetSymbolType() == ESymbolTypeLuckyCoin.ST_SCATTER)
                {
                    scatterIndexList.Add(new Vector2(i, j));
                    scatterWonSymbolList.Add(symbol);
                    // Holds positions 0, 1, 2 and so on into the collected scatter list, not grid
                    // positions.
                    scatterWonIndexList.Add(scatterCount++);
                }
            }
        }
        
        // Pays when at least the scatter symbol's minimum count has landed.
        if (scatterWonSymbolList.Count > 0 && scatterWonSymbolList[0].GetMinSize() <= scatterCount) // Если эффект выигрыша для какой либо из линий scatter 
        {
            SetGreyscaleIconMode();

            CPayLine payLine = CreateScatterLine(scatterIndexList);
            // Scatter pay scales with the total bet: cost 2, bet 5, 10 lines in the base game
            // gives 2 * 5 * 10 = 100.
            int res = scatterWonSymbolList[0].GetCost(scatterCount) * GetBet() * m_ActivePayLinesCount * multi;

            AudioClip winSoundEffect = scatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;
            // Three or more scatters get the scatter effect type and lock Take and Risk. Being
            // added last, this line is the one HideWonEffect inspects when the cycle ends.
            if (scatterCount >= 3)
            {
                m_WonLines.Add(new CWonLineLuckyCoin(res, payLine, scatterWonIndexList, scatterWonSymbolList, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, winSoundEffect));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineLuckyCoin(res, payLine, scatterWonIndexList, scatterWonSymbolList, ScatterEffectTime, EWonType.WT_BASE, m_Audio, winSoundEffect));
                foreach (var it in scatterWonSymbolList)
                {
                    it.ShowWonEffect(EWonType.WT_BASE);
                }
            }

            m_WinSum += res;
        }

        // -------------------------

        WinText.text = m_WinSum.ToString();
        // Wins are added to m_WinSum, so it also holds anything not yet collected.
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // A failed balance check has already called GameOver, so the round stops here.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        // Статическая бонусная игра
        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // Without a win this returns only when a tournament can not go on, after
        // CheckTournamentsGame has ended the game; outside tournaments it returns true and play
        // continues below.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame()) // нет выигрыша
        {
            return;
        }

        // Если выигрыша нет, то и если это бонус то все же кнопка спин не активна
        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        if (m_WonLines.Count > 0) // Если есть выигрыш
        {
            if (!m_IsAutoSpin)
            {
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);
            }

            // Starts a first pass, which uses each line's own show time and ends with the
            // Take/Risk blink.
            m_IsWonEffectShowFirstTime = true;

            ShowAllWonEffects(); // Показываем призовой эффект
        }
        else // Если нет выигрыша
        {
            // Losing bonus spin: the next spin or the end of the bonus follows through
            // OnBonusEffectFinished after CheckBonusGameIcon's delay, which is 0.
            if (m_IsBonusGameActive)
            {
                float deltaTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(deltaTime, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin)
            {
                // Auto play with no win: TakeWin runs the balance and tournament checks, then the
                // next spin starts after AutoSpinTimeout.
                TakeWin();
                StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                {
                    StartSpin();
                }));
            }
        }
    }

    /// <summary>
    /// Greys every landed symbol, but only in grayscale mode and only while m_WonLines is empty, so
    /// it acts once per round just before the first win is stored; the won symbols' effects are
    /// applied after it.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
            return;

        CSymbolLuckyCoin[,] symbols = m_Symbols;
        int lenght1 = symbols.GetLength(0);
        int lenght2 = symbols.GetLength(1);

        for (int i = 0; i < lenght1; ++i)
        {
            for (int j = 0; j < lenght2; ++j)
            {
                CSymbolLuckyCoin symbol = symbols[i, j];
                if (symbol != null)
                {
                    symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Restarts the display at the first won line and pauses the bonus sound until HideWonEffect
    /// ends the cycle; m_WonLines must not be empty here.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0f;
        m_WonLinesIndex = 0; // Начинаем отображать призовые эффекты с начала
        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }
        ShowWonEffect(); // Показываем эффект первой линии или иконок
    }
    
    /// <summary>
    /// Stops any sound on the main source, resets every pay line and symbol to its base look and
    /// hides every won line. Null symbols are skipped because cells are empty before the first
    /// spin.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }
        
        foreach (var it in m_PayLines)
        {
            it.HideOutLines();
            it.SetLabelBaseColor();
        }

        CSymbolLuckyCoin[,] symbols = m_Symbols;
        int lenght1 = symbols.GetLength(0);
        int lenght2 = symbols.GetLength(1);

        for (int i = 0; i < lenght1; ++i)
        {
            for (int j = 0; j < lenght2; ++j)
            {
                CSymbolLuckyCoin symbol = symbols[i, j];
                if (symbol != null)
                {
                    symbol.SetBaseColor();
                    symbol.HideWonEffect();
                }
            }
        }

        if (m_WonLines != null)
        {
            foreach (var it in m_WonLines)
            {
                it.HideWonEffect(false);
            }
        }
    }

    /// <summary>
    /// Darkens according to the effect mode, then shows the line at m_WonLinesIndex and sets how
    /// long Update keeps it.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineLuckyCoin wonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? wonLine.GetShowTime() : WonEffectShowSecondTime;

        // Before a scatter line, every symbol's own effect is cleared so only the scatter display
        // remains; this loop expects every grid cell to be filled.
        if (wonLine.IsScatter())
        {
            CSymbolLuckyCoin[,] symbols = m_Symbols;
            int lenght1 = symbols.GetLength(0);
            int lenght2 = symbols.GetLength(1);

            for (int i = 0; i < lenght1; ++i)
            {
                for (int j = 0; j < lenght2; ++j)
                {
                    symbols[i, j].HideWonEffect();
                }
            }
        }

        wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Called from Update when the current line's time is up. It moves to the next line, or after
    /// the last one decides what follows: a scatter starts or extends a bonus, a bonus spin
    /// continues, auto play takes the win and spins, otherwise the display repeats.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;
        // Read before the index moves, so after the last line it refers to the last line shown,
        // which is the scatter line when there is one.
        bool isScatter = m_WonLines[m_WonLinesIndex].IsScatter();

        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;

        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            // Captured before the flag is cleared, so the Take/Risk blink starts only after the
            // first full pass.
            bool wasFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;
            foreach (var payLine in  m_PayLines)
            {
                payLine.HideOutLines();
                payLine.SetLabelBaseColor();
            }
            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            if (isScatter) // Если только роза выигрыша Scatter, то запускаем бонусную игру
            {
                SetDarkColor();

                if (!m_IsBonusGameActive)
                {
                    // Entering a bonus sets the count, e.g. 10; a scatter win inside a bonus adds
                    // to what is left: 3 + 10 = 13.
                    m_BonusSpinCount = BonusSpinCount;
                    // В бонусной игре не добавляем отображение спинов
                }
                else
                {
                    m_BonusSpinCount += BonusSpinCount;
                }

                 // Показываем панель бонусной игры
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

                // ShowPanel above and this check both see the flag before it is set, i.e. whether
                // a bonus was already running.
                if (m_IsTournamentActive && !m_IsBonusGameActive)
                {
                    m_TournamentGame.SetUIVisible(false, true);
                }

                m_IsBonusGameActive = true;
                // No spin starts here; the saved bonus state lets Init resume it after a restart.
                SavePlayerStates();
            }
            else if (m_IsBonusGameActive) // Если бонусная игра то
            {
                float deltaTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(deltaTime, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();
                // The next auto spin is scheduled only while the tournament can continue.
                if (CheckTournamentsGame())
                {
                    StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                    {
                        StartSpin();
                    }));
                }
            }
            else
            {
                // Repeats the display; the flag is now false, so each line shows for
                // WonEffectShowSecondTime.
                ShowAllWonEffects();
                if (wasFirstTime)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    /// <summary>
    /// Symbols are darkened only in ET_DarkColor mode, but pay line labels are darkened in every
    /// mode.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_DarkColor) // Если тип эффекта ET_DarkColor то перекрашиваем изображения в цвет
        {
            CSymbolLuckyCoin[,] symbols = m_Symbols;
            int lenght1 = symbols.GetLength(0);
            int lenght2 = symbols.GetLength(1);

            for (int i = 0; i < lenght1; ++i)
            {
                for (int j = 0; j < lenght2; ++j)
                {
                    symbols[i, j].SetDarkColor();
                }
            }
        }

        foreach (var payLine in m_PayLines)
        {
            payLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Ends the bonus: the panel is shown in its finished state, free spins drop to 0, and Take and
    /// Risk replace the auto controls so the total can be collected or gambled.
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
    /// Records a landed symbol and, once its reel is full, plays the stop or scatter sound and may
    /// slow the reels still to land.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolLuckyCoin _Symbol)
    {
        // Symbols outside the visible rows are ignored and not counted.
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

        m_SpinedReels[_ReelIndex]++;
        if (_Symbol.GetSymbolType() == ESymbolTypeLuckyCoin.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        var reelsCount = m_Reels.Length;
        // The reel is complete once SymbolsCount of its symbols have landed; only then is its
        // column scanned for a scatter.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            // ПРокручиваем до остановки и проигрывающи звук
            bool isScatter = false;
            for (int i = 0; i < SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeLuckyCoin.ST_SCATTER)
                {
                    isScatter = true;
                    break;
                }
            }
            // Reels still to land after this one, in start order: left to right with 5 reels, reel
            // 1 leaves 3.
            int reelsLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex : reelsCount - _ReelIndex - 1;
            // The scatter sound plays when this reel has a scatter and three scatters are still
            // reachable, chosen by the count so far. Example: second scatter on reel 1 of 5 gives
            // 2 + 3 >= 3, so Scatters[1].
            AudioClip soundEffect = isScatter && m_ScatterCount + reelsLeft >= 3 ? Scatters[m_ScatterCount - 1] : ReelStop;
            m_Audio.PlayOneShot(soundEffect);

            // From the second scatter on, once per spin, the remaining reels keep spinning longer
            // at ScatterSpinSpeed, and a different spin sound starts after the stop or scatter
            // clip.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && reelsLeft > 0)
            {
                StartCoroutine(DelayAction(soundEffect.length, () =>
                {
                    // Новая крутилка
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                // Замедляем вращение остальных барабанов
                float deltaTime = ScatterSpinTime;
                // Each further reel spins half a ScatterSpinTime longer: with 1.5 s the next three
                // get 1.5, 2.25 and 3 s.
                for (int i = 1; i <= reelsLeft; ++i)
                {
                    m_Reels[CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(deltaTime, ScatterSpinSpeed);
                    deltaTime += ScatterSpinTime / 2f;
                }

                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Counts each stopped symbol down; the last one stops the sound and, after the ReelStop clip
    /// length, scores the grid and hides the stop button.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolLuckyCoin _Symbol)
    {
        m_SpinedSymbolsCount--;

        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop(); // У меня возникает ошибка когда звук не до конца проигрывается, остается последний тик   

            StartCoroutine(DelayAction(ReelStop.length, () =>
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }

    /// <summary>
    /// Runs when the bonus panel has been hidden. _IsBonusGameActive tells whether a bonus was
    /// already running when the panel opened, and _IsBonusGameFinished whether it is ending; auto
    /// play is cancelled in every case.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive,  bool _IsBonusGameFinished)
    {
        bool bonusGamePlaying = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        // End of bonus: marks it for the video offer, clears the bonus symbol and starts the
        // Take/Risk blink.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeLuckyCoin.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (bonusGamePlaying)
        {
            // Extra spins won inside a bonus continue after CheckBonusGameIcon's delay, which is
            // 0.
            float deltaTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(deltaTime, () =>
            {
                StartSpin();
            }));
        }
        else
        {
            // A newly entered bonus starts spinning at once.
            StartSpin();
        }
    }

    /// <summary>
    /// Locks Take and Risk while a card pick is pending.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// Applies a gamble result: a loss wipes the win and leaves only the close button, a win
    /// doubles it, e.g. 150 to 300, and a dead heat keeps it. For a win or a dead heat Take is
    /// enabled again and the blink restarts; the state is saved in every case.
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
    /// After the risk panel hides the balance may no longer cover the bet, so bet, lines and
    /// tournament state are checked again.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame(); // проверяем как закончились турнирные ставки
    }

    /// <summary>
    /// Waits the given scaled game time, then runs the callback; the coroutine stops if this
    /// component's game object is deactivated or destroyed.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves the state and always returns a delay of 0 seconds.
    /// </summary>
    private float CheckBonusGameIcon()
    {        
        SavePlayerStates();
        return 0;
    }

    /// <summary>
    /// Next step after a bonus spin: finish the bonus when no free spins are left, otherwise spin
    /// again.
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
        
    // Показываем вначале кнопки, на котрых ничего не написано, и когда пользователь нажимает Spin он получает уведомление о том возможен выбор или нет.
    private void PlayWaitingTakeWon()
    {
        // Makes both buttons interactable and starts the blink loop.
        TakeButton.interactable = true;
        RiskButton.interactable = true;

        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }
    
    /// <summary>
    /// One blink cycle of PlayWaitingEffectTime seconds, repeated by scheduling itself until
    /// StopWaitingEfect clears m_IsWaitingEnabled.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            float deltaTime = 0f;
            // Four steps at 0, 0.5, 1 and 1.5 s with the default 2 s: even steps show Take lit and
            // Risk dimmed, odd steps the reverse.
            for (int i = 0; i < 4; ++i)
            {
                deltaTime = PlayWaitingEffectTime / 4 * i;

                // Declared inside the loop, so each callback keeps its own value.
                bool isTakeEnabled = i % 2 == 0;
                StartCoroutine(DelayAction(deltaTime, () =>
                {
                    SetTakeRiskButtonSprite(isTakeEnabled, !isTakeEnabled);
                }));
            }

            m_Audio.PlayOneShot(WaitingTakeWon);
            // Only this handle is kept; the four step callbacks are not cancelled, but they change
            // nothing once m_IsWaitingEnabled is false.
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () =>
            {
                PlayWaitingEffect();
            }));
        }
    }

    /// <summary>
    /// Restores both lit sprites before clearing the flag, since SetTakeRiskButtonSprite ignores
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
        if (m_IsWaitingEnabled == true)
        {
            TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    //----------------------

    public override void SavePlayerStates()
    {
        // Normal play writes the bonus state to ObscuredPrefs and bet, lines, win and credits
        // through UserManager; in a tournament only m_TournamentGame receives the round state and
        // the normal save is left as it was.
        if (!m_IsTournamentActive)
        {
            ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
            ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
            ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);
            ObscuredPrefs.Save();

            // Save Lines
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
    /// Reads whether a tournament is active first, since that decides where every other value comes
    /// from.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
            // Missing keys fall back to DefaultCredits, DefaultBetIndex, no win and no bonus; the
            // line count starts at UserManager.Instance.MaxLines.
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
            // A tournament starts from DefaultCredits with bet index 0 and takes its fixed bet,
            // win and bonus state from the current tournament record.
            CCurrentTournamentData curTournamentData = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;

            m_TournamentBet = curTournamentData.m_Bet;
            m_WinSum = curTournamentData.m_WinSum;
            m_IsBonusGameActive = curTournamentData.m_IsBonusGameActive;
            m_BonusIconType = curTournamentData.m_BonusIconType;
            m_BonusSpinCount = curTournamentData.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(curTournamentData.m_ID, curTournamentData.m_Score, curTournamentData.m_SpinCount, curTournamentData.m_TimeLeft);
        }
    }

    /// <summary>
    /// Offers a video at most once per finished bonus, clearing the flag before showing it.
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
    /// Debounce shared by the guarded buttons: a click is accepted only ButtonDisabledTime (0.3 s)
    /// after the previous accepted one, and accepting restarts the wait.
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
    /// Ends the game and returns false only in a tournament, outside a bonus, when m_TournamentGame
    /// reports that play can not continue; auto play is stopped first.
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
    /// Acts on the tournament time running out only when no win display is running, no symbols are
    /// moving and no bonus is active; otherwise nothing happens here.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
