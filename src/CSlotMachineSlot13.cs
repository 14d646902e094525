/*
 * Runs a slot machine scene with a base game, a free-spin bonus round with sticky wilds, a
 * double-or-nothing risk game and a tournament mode. A spin flows from StartSpin to the reels,
 * which report every landed symbol through OnSymbolFinished and OnSymbolStopped. When the last
 * symbol stops, CheckPayLines scores the grid into m_WonLines and m_WinSum. Update then cycles the
 * won-line effects, and the end of each cycle decides what runs next: entering the bonus round,
 * another bonus or auto spin, or waiting for Take or Risk. Credits, bet, lines, win sum and bonus
 * progress go to ObscuredPrefs and UserManager after most changes, or to the tournament object
 * while a tournament is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineSlot13 : CSlotMachineBase
{
    /// <summary>
    /// Starting credits when no "Credits" key is saved, and the fixed starting credits of every
    /// tournament run.
    /// </summary>
    public int DefaultCredits = 1000;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Bounds of the random reel offset passed to Random.Range; Start overwrites both with values
    /// from UserManager, so the inspector values only matter until then.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    //У игрока есть шанс получить приз в бонусной игре равный ChanceGetScatterInBonusGame%
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// Extra start delay per reel, multiplied by the reel's position in start order.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds after a manual spin starts before Update shows the stop-spin button.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;
    /// <summary>
    /// Free spins granted when a base-game scatter win finishes its effect cycle.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1f;

    public ECheckPayLinesType CheckType;
    public int DefaultBetIndex;
    public CReelSlot13[] BaseReel;
    public CReelSlot13[] BonusReel;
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
    public CBonusGameSlot13 m_BonusGame;
    public CRiskGameSlot13 m_RiskGame;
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
    /// World size of one grid cell, shared by CoordToPos and the label offset methods.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);
    /// <summary>
    /// Divisor of CellSize.y that gives the step between stacked pay-line labels: 1.28 / 5 = 0.256.
    /// </summary>
    public static int LabelOnSymbol = 5;
    /// <summary>
    /// A line of at most this many symbols uses the short win sound; more than this and fewer than
    /// ExtraWonEffectIconCount uses the middle one.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    /// <summary>
    /// Runs of this many symbols or more get the long sound, the WT_EXTRA effect and
    /// ExtraWonEffectTime.
    /// </summary>
    private int ExtraWonEffectIconCount = 5;
    /// <summary>
    /// Minimum seconds between two accepted clicks, enforced by IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    /// <summary>
    /// True during the first pass through the won lines. Each line then shows for its own time;
    /// later passes use WonEffectShowSecondTime.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;
    private float PlayWaitingEffectTime = 2f;
    /// <summary>
    /// Only ET_Grayscale enables the grey and dark tinting in SetGreyscaleIconMode and
    /// SetDarkColor; nothing here changes it.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    /// <summary>
    /// Points at either m_Reels_Base or m_Reels_Bonus, switched by SetCurrentReel; spins and
    /// scatter extensions act only on this set.
    /// </summary>
    private CReelSlot13[] m_Reels;
    private CReelSlot13[] m_Reels_Base;
    private CReelSlot13[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Landed visible symbols indexed [reel, row], filled by OnSymbolFinished and read by all
    /// scoring code.
    /// </summary>
    private CSymbolSlot13[,] m_Symbols;
    /// <summary>
    /// Per-cell clone of a wild that landed during the bonus round; a non-null cell turns the
    /// symbol beneath it wild for scoring.
    /// </summary>
    private CSymbolSlot13[,] WildCopyList;
    /// <summary>
    /// Wild clones that took part in a win; StartSpin destroys them, so only clones that never won
    /// stay on the grid.
    /// </summary>
    List<CSymbolSlot13WithPos> WildSymbolsRunAnim;
    /// <summary>
    /// Symbols still moving across all reels, summed from each reel's StartSpin. OnSymbolStopped
    /// counts it down, and zero means the spin is over.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Count of symbols landed per reel this spin; a reel is complete when its count reaches
    /// SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters of labels already placed on the left and right sides. The offset methods
    /// read and increment them to spread labels apart.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    /// <summary>
    /// Lines that won on the last spin in effect order, with the scatter line, if any, always last.
    /// </summary>
    private List<CWonLineSlot13> m_WonLines;
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Seconds since the last accepted click, capped near ButtonDisabledTime by Update.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;

    /// <summary>
    /// Money and bonus state use ObscuredInt and ObscuredBool from the CodeStage anti-cheat
    /// library, which keeps the values encoded in memory.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;
    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// -1 means no bonus icon; saved and restored with the bonus state.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    /// <summary>
    /// Free spins left in the bonus round; StartSpin takes one per spin and CheckScatterSymbol adds
    /// one per scatter.
    /// </summary>
    private ObscuredInt m_BonusSpinCount = 0;
    /// <summary>
    /// Set when a bonus round finishes and cleared when TryShowVideoAds shows one video, so at most
    /// one video follows each bonus round.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    private int m_ScatterCount;
    /// <summary>
    /// Lets the second-scatter reel extension run once per spin; StopSpin clears it to skip the
    /// extension.
    /// </summary>
    private bool m_CanContinueSpin;
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingEffect;
    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector] public AudioSource m_ButtonsAudio;
    public ObscuredBool m_IsTournamentActive = false;
    public CTournamentGame m_TournamentGame;
    /// <summary>
    /// Bet per line during a tournament, loaded from the tournament data; GetBetByIndex returns it
    /// whatever the index.
    /// </summary>
    private int m_TournamentBet = 10;
    private GameObject ObjInstance;

    /// <summary>
    /// Runs setup at a low frame rate, then loads the saved state and builds the scene; Init raises
    /// the frame rate again at its end.
    /// </summary>
    void Start()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // All four cameras get the same aspect from DisplayAspect, so symbols, lines and UI line
        // up across them.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = (float)DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = (float)DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = (float)DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = (float)DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Server-side tuning from UserManager replaces the inspector values before any reel offset
        // is drawn in InitReels.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key must be set before LoadPlayerStates reads ObscuredPrefs, or the saved values
        // would be decoded with another key.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        LoadPlayerStates();

        Init();
    }

    /// <summary>
    /// Builds lines, reels and the symbol grid before the sub-games get a reference to this
    /// machine. Then it resumes any saved bonus round and banks a pending win. Order matters:
    /// SetBaseGameControlsVisible and UpdateBetLineControls read m_PayLines, and the bonus resume
    /// spins reels that InitReels has set up.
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

        // A saved bonus with spins left resumes at once with a spin. With none left the flag is
        // cleared and the base reels are shown again, since InitReels picked the reel set from the
        // loaded flag.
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

        // A win left unbanked from an earlier session is added to credits on load, outside the
        // bonus round. Example: 950 credits and a saved win of 80 start the game with 1030 and a
        // win of 0.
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
            CheckCredits();
        }

        // The lists are created only here, after the code above, and HideAllWonEffects and
        // DeleteRunningWildAnimSymbol check them for null.
        m_WonLines = new List<CWonLineSlot13>();
        WildSymbolsRunAnim = new List<CSymbolSlot13WithPos>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    /// <summary>
    /// Drives three timers per frame: the click cooldown, the delayed stop-spin button, and the
    /// show time of the current won line. When that time runs out, HideWonEffect moves on to the
    /// next line.
    /// </summary>
    private void Update()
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
            if (m_WonEffectTime > m_EffectTimeout)
            {
                HideWonEffect();
            }
        }
    }
    #region Spin
    /// <summary>
    /// Starts one spin. It first clears wild changes and won effects from the last spin. Then it
    /// charges the spin to free spins, the tournament or credits, and starts every reel of the
    /// current set with a staggered delay and a random offset.
    /// </summary>
    public void StartSpin()
    {
        //Icons
        RestoreWildTypeInSymbols();
        // Restoring before deleting matters: RestoreWildTypeInSymbols only reverts cells that
        // still have a clone, so destroying winning clones first would leave those symbols typed
        // as wild.
        DeleteRunningWildAnimSymbol();

        //Flags
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        //Bets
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
            // Base game cost is bet per line times active lines; with a bet of 5 and 10 lines, 50
            // credits are taken before the reels move.
            m_Credits -= GetBet() * m_ActivePayLinesCount;
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;

        // The stop and auto controls are offered only for manual base-game spins; auto spins and
        // free spins run to the end.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0.0f;
            AutoButton.gameObject.SetActive(true);
        }
        m_SpinedSymbolsCount = 0;

        
        for (int i = 0, length = m_Reels.Length; i < length; i++)
        {
            // In CPT_RightToLeft mode reels start right to left. The delay still uses i, so the first reel
            // started has no delay and each next one waits ReelDelayTime more (0, 0.4, 0.8 s and
            // so on).
            int reelNumber = CheckType == ECheckPayLinesType.CPT_RightToLeft ? length - 1 - i : i;
            // Unity's integer Random.Range excludes the upper bound, so with -5 and 5 the offset
            // is one of -5 to 4.
            int randMinMax = Random.Range(RandMin, RandMax);

            if (m_IsBonusGameActive == true && Random.Range(0,100) >= ChanceGetScatterInBonusGame)
            {
                randMinMax = m_Reels[reelNumber].GetSpinOffsetWithoutScatter(randMinMax);
            }

            // Each reel returns how many symbols it will move, and the sum sets how many
            // OnSymbolStopped calls end the spin.
            m_SpinedSymbolsCount += m_Reels[reelNumber].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, randMinMax);

            //Flag for sound
            m_SpinedReels[i] = 0;
        }
       
        UpdateBetLineControls();
        // Saving here stores the reduced credits and the reduced free-spin count before the result
        // is known.
        SavePlayerStates();

        //Sound
        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops the sound and every reel at once. Clearing m_CanContinueSpin also keeps
    /// OnSymbolFinished from adding the scatter extension for this spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;
        foreach (var reel in m_Reels)
        {
            reel.StopSpin();
        }
    }
    #endregion

    //Получить скорость вращения реелов
    public float GetSpinSpeed()
    {
        return SpinSpeed;
    }

    //Получить размеры ячейки
    public Vector2 GetCellSize()
    {
        return CellSize;
    }
    //Получить количество реелов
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
        // The index is looked up in BetLineConfig, except in a tournament, where the fixed
        // tournament bet is used.
        return GetBetByIndex(m_BetLineIndex);
    }

    //Получить ставку по заданному значению
    public int GetBetByIndex(int BetIndex)
    {
        // BetIndex is not range-checked here; callers keep it between 0 and BetLineConfig.Length -
        // 1.
        return m_IsTournamentActive ? m_TournamentBet : BetLineConfig[BetIndex];
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    #region Control
  

    public void SetBonusIconType(ESymbolTypeSlot13 _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeSlot13 GetBonusIconType()
    {
        // Stored as an int so it can be obscured and saved; -1 stands for no icon.
        return (ESymbolTypeSlot13)(int)m_BonusIconType;
    }
    
    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }
    #endregion
    /// <summary>
    /// Initializes both reel sets, parents them to this object and scrolls each by a random offset,
    /// so the grid does not look the same on every load. Then it shows the set that matches the
    /// loaded bonus flag.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelSlot13[ReelsCount];
        m_Reels_Bonus = new CReelSlot13[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; i++)
        {
            var reel = BaseReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels_Base[i] = reel;
        }

        for (int i = 0; i < ReelsCount; i++)
        {
            var reel = BonusReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels_Bonus[i] = reel;
        }

        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Swaps m_Reels and toggles every symbol object of both sets, so only the active set is
    /// visible and spun.
    /// </summary>
    public void SetCurrentReel(bool IsBonusGameActive)
    {
        if (IsBonusGameActive == false)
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

    private void SetVisibleStatusReel(CReelSlot13[] ReelList, bool IsVisible)
    {
        foreach (CReelSlot13 reel in ReelList)
        {
            foreach (var symbol in reel.m_Symbols)
            {
                symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    //Инициализация линий выигрыша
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
            var payLine = Instantiate<CPayLine>(PayLineBase);
            payLine.Init(this, i, linesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i),false
                , PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX,true,true);
            payLine.GetComponent<Transform>().SetParent(transform);

            m_PayLines[i] = payLine;
        }
    }
    /// <summary>
    /// Builds a line object for a scatter win through the cells where scatters landed, in the
    /// configured scatter color.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        var payLine = Instantiate<CPayLine>(PayLineBase);
        payLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true
            , PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        payLine.GetComponent<Transform>().SetParent(transform);
        return payLine;
    }

    //Инициализация мета-списка символов
    private void InitSymbols()
    {
        m_Symbols = new CSymbolSlot13[ReelsCount, SymbolsCount];
        WildCopyList = new CSymbolSlot13[ReelsCount, SymbolsCount];
        ClearWildCopyList(false);
    }

    #region CallBacks
    //Остановился символ (добавляем его в список)
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolSlot13 _Symbol) 
    {
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        if (_Symbol.GetSymbolType() == ESymbolTypeSlot13.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int reelsCount = m_Reels.Length;
        //Все символы на реле найдены
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool _IsScatterPresent = false;
            for (int i = 0; i < SymbolsCount; i++)
            {
                var symbolType = m_Symbols[_ReelIndex, i].GetSymbolType();
                if ( symbolType == ESymbolTypeSlot13.ST_SCATTER)
                {
                    _IsScatterPresent = true;
                    break;
                }
            }
            //Остановились
            AudioClip _ToneSound = ReelStop;
            // Reels that stop after this one, following the start order: for left-to-right with 5
            // reels, reel 1 leaves 3, reel 4 leaves 0.
            int reelsLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex : reelsCount - _ReelIndex - 1;
            if (_IsScatterPresent == true)
            {
                // Counts each reel still to stop as still able to add a scatter. With 5 reels, a
                // first scatter on reel 1 gives 1 + 5 - 1 - 1 = 4 and plays Scatters[0]. A first
                // scatter on reel 3 gives 2 and keeps the plain stop sound. Scatters needs one
                // entry per scatter count that can reach here.
                if ((m_ScatterCount + reelsLeft) >= 3)
                {
                    _ToneSound = Scatters[m_ScatterCount - 1];
                }
            }
         
            m_Audio.PlayOneShot(_ToneSound);

            // Base game only, once per spin. After a second scatter, the reels still to stop keep
            // spinning longer, each one half a ScatterSpinTime more than the one before (1.5,
            // 2.25, 3.0 s). StopSpin clears m_CanContinueSpin, so a manual stop skips this.
            if (!IsBonusGameActive() && m_CanContinueSpin && m_ScatterCount >= 2 && reelsLeft > 0)
            {
                // The bonus spin loop starts only after the tone ends, so the two clips do not
                // overlap.
                StartCoroutine(DelayAction(_ToneSound.length, () => 
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                float spinTime = ScatterSpinTime;
                for (int i = 1; i <= reelsLeft; ++i)
                {
                    m_Reels[CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(spinTime, ScatterSpinSpeed);
                    spinTime += ScatterSpinTime / 2.0f;
                } 
                m_CanContinueSpin = false; 
            }
        }
    }

    //Остановился символ (уменьшаем их количество)
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolSlot13 _Symbol) 
    {
        m_SpinedSymbolsCount--;
        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();

            StartCoroutine(DelayAction(ReelStop.length, () => 
            {
                CheckPayLines();
                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }

    /// <summary>
    /// Called when the bonus panel closes. The first argument selects a spin delayed by
    /// CheckBonusGameIcon or an immediate one. The second ends the bonus round, marks an ad as due
    /// and starts the Take/Risk waiting effect.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool _IsBonusGameActiveTemp = _IsBonusGameActive;
        // The flag is set from the finished argument alone, so closing the panel while not
        // finished always leaves the bonus round on.
        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeSlot13.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else
        {
            if (_IsBonusGameActiveTemp)
            {
                float _Timeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(_Timeout, () =>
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
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// Handles the three results. A loss wipes the win and offers only the close button, a win
    /// doubles it (40 becomes 80), and a dead heat keeps it. After a win or a dead heat the player
    /// may take or risk again.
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
    /// After the risk panel closes, bet and lines are stepped down if the remaining credits no
    /// longer cover them, and the tournament end is checked.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }
#endregion

    #region Button Callbacks
    /// <summary>
    /// The exit is delayed by ExitTimeout so the close sound can play; banners are shut down before
    /// the lobby loads.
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

    /// <summary>
    /// Same delayed exit, but it records a previous-scene name in UserManager before loading the
    /// free credits scene.
    /// </summary>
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

    /// <summary>
    /// Same delayed exit to the tournament menu.
    /// </summary>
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
    /// The range check happens in SetActivePayLinesCount, so a press at the last line does nothing.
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
    /// SetBetLineIndex rejects indices outside BetLineConfig, so presses at either end do nothing.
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
    /// Debug control. It sets 13 free spins and opens the bonus panel as a scatter win would. It
    /// hides the tournament UI when needed and turns the bonus flag on after the panel call, so
    /// ShowPanel still sees the old flag.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 13;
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
    /// Opens the pay table after stopping the won-line cycle and refreshes it with the current bet
    /// and line count.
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
    /// Turns auto spin on and removes manual spin and stop controls. The next spin starts once the
    /// current result ends, from HideWonEffect or CheckPayLines.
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
    /// Leaves auto spin. If a win is on show, Take, Risk and Spin come back; otherwise the auto
    /// button returns.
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
            {
                AutoButton.gameObject.SetActive(true);
            }
            StopAutoButton.gameObject.SetActive(false);
            m_ButtonsAudio.PlayOneShot(AutoStop);
        }
    }

    /// <summary>
    /// Banks the win, first closing the risk panel if it is open. TryShowVideoAds may then show one
    /// video after a bonus round.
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
    /// Opens the double-or-nothing panel on the current win, after stopping the blinking buttons
    /// and the won-line effects.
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
    /// Closes the risk panel and resets Take and Risk to hidden but clickable, ready for the next
    /// win.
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
    #endregion Button Callbacks

    /// <summary>
    /// Adds m_WinSum to credits and clears it. Example: 950 credits and a win of 80 give 1030. With
    /// a zero win nothing is saved, but credits and tournament are still checked.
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
    /// Fits the bet and lines to the money in play, credits plus the unbanked win. It returns false
    /// and calls GameOver when even one line at the chosen bet costs more. Tournaments skip the
    /// check.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive == true)
        {
            return true;
        }

        bool IsFind = false;
        int CreditsInPlay = m_Credits + m_WinSum;
        // Steps the bet down first, then the lines. With a bet list of 1, 2, 5 at index 2, 10
        // lines and 30 in play, 5 × 10 = 50 is too much and 2 × 10 = 20 fits. The index drops to 1
        // and all 10 lines stay. If no index fits, the lowest index 0 is taken.
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= CreditsInPlay || i == 0)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Lines are reduced only as far as needed: with a bet of 1, 10 lines and 7 in play, 7
        // lines stay active. IsFind remains false only when 1 line is still too dear.
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= CreditsInPlay)
            {
                m_ActivePayLinesCount = i;
                IsFind = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (IsFind == false)
        {
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disables every control. In the base game it shows the game-over menu; in a tournament it
    /// ends the tournament and shows its final score.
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

    /// <summary>
    /// Accepts 1 to the number of pay lines, subject to the click cooldown. It hides the old active
    /// lines and shows the first _Count lines. The lines stay index-ordered, so line i is active
    /// exactly when i &lt; count.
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
    /// Accepts indices 0 to BetLineConfig.Length - 1, subject to the click cooldown, and saves the
    /// choice.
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
    /// Refreshes the bet texts and enables the four bet and line buttons. Raising is allowed only
    /// if the raised total fits within credits, without the unbanked win. All four are locked
    /// during auto spin, the bonus round, won effects, the risk game, a running spin or while a win
    /// is unbanked.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool IsMoreLinesAvailable = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
        bool IsMoreBetLineAvailable = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;
        bool IsControlEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = IsControlEnabled && IsMoreLinesAvailable;
        IncBetLineButton.interactable = IsControlEnabled && IsMoreBetLineAvailable;

        DecLinesButton.interactable = IsControlEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = IsControlEnabled && m_BetLineIndex > 0;

        // Lines above the active count are hidden here too, so a count lowered by CheckCredits
        // takes effect on screen.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Hides or shows the base bet UI; tournaments hide it, together with all pay lines.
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
    /// Updates the pay table only while the info menu is open.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Maps a grid cell to a world position centred on the middle reel and row, using integer
    /// division. With 5 reels, reel 0 gives x = (0 - 2) × 1.4 = -2.8.
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call for a row takes that row's counter and post-increments it. Counters 0, 1, 2, 3, 4
    /// give offsets 0, -1, +1, -2, +2 steps of CellSize.y / LabelOnSymbol, so labels alternate
    /// below and above the row centre.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float _Offset = CellSize.y / LabelOnSymbol;
        int _RealOffset = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        if (_RealOffset % 2 != 0)
        {
            _RealOffset = -_RealOffset - 1;
        }

        return (float)(_RealOffset / 2) * _Offset;
    }

    /// <summary>
    /// Same alternating spread as the left side, with its own counters, so both sides stack
    /// independently.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float _Offset = CellSize.y / LabelOnSymbol;
        int _RealOffset = m_RightLabelPositionYOffsets[_SymbolIndex]++;
        if (_RealOffset % 2 != 0)
        {
            _RealOffset = _RealOffset * -1 - 1;
        }

        return (float)(_RealOffset / 2) * _Offset;
    }

    /// <summary>
    /// Scores the stopped grid. Bonus wild clones are created and applied, and scatters grant free
    /// spins. Each active line is scored as a normal run and as an all-wild run, keeping the higher
    /// prize, and scatters anywhere are scored last. The UI then moves to won effects, the next
    /// bonus spin, the next auto spin or game over.
    /// </summary>
    private void CheckPayLines()
    {
        CreateWildCopy();
        SetWildTypeInSymbols();
        
        bool _IsScatterPresent = CheckScatterSymbol();


        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        int _ActiveLinesCount = (int)m_ActivePayLinesCount;
        int _WonLineMultiplyer = 1;

        // Lines are read from PayLinesConfig by the same index as m_PayLines, so only the first
        // m_ActivePayLinesCount configured lines are scored.
        for (int _PayLineIndex = 0; _PayLineIndex < _ActiveLinesCount; _PayLineIndex++)
        {
            List<int> _SymbolIndices = new List<int>();
            List<CSymbolSlot13> _Symbols = new List<CSymbolSlot13>();
            List<CSymbolSlot13WithPos> _SymbolsWithPos = new List<CSymbolSlot13WithPos>();
            List<int> _WildSymbolIndices = new List<int>();
            List<CSymbolSlot13> _WildSymbols = new List<CSymbolSlot13>();
            var _PayLineCells = PayLinesConfig.GetLineCells(_PayLineIndex);

            // Scoring starts at the first cell of the line for left-to-right and at the last cell
            // for right-to-left, matching the reel start order.
            int _StartIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _PayLineCells.Length - 1 : 0;
            //Устанавливаем начальный символ
            CSymbolSlot13 _StartSymbol = m_Symbols[(int)_PayLineCells[_StartIndex].x, (int)_PayLineCells[_StartIndex].y];

            ESymbolTypeSlot13 _StartSymbolType = _StartSymbol.GetSymbolType();
            // A leading wild sets the searched type to -1, so the first non-wild symbol in the run
            // decides what is paid.
            ESymbolTypeSlot13 _FindSymbolType = (ESymbolTypeSlot13)(_StartSymbolType == ESymbolTypeSlot13.ST_WILD ? -1 : (int)_StartSymbolType);

            _SymbolIndices.Add(_StartIndex);
            _Symbols.Add(_StartSymbol);
            _SymbolsWithPos.Add(new CSymbolSlot13WithPos(_StartSymbol, (int)_PayLineCells[_StartIndex].x, (int)_PayLineCells[_StartIndex].y));
            if (_StartSymbolType == ESymbolTypeSlot13.ST_WILD)
            {
                _WildSymbolIndices.Add(_StartIndex);
                _WildSymbols.Add(_StartSymbol);
            }

            //Перебираем символы
            for (int _SymbolOffset = 1; _SymbolOffset < _PayLineCells.Length; ++_SymbolOffset)
            {
                int _SymbolIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _StartIndex - _SymbolOffset : _SymbolOffset;
                CSymbolSlot13 _NextSymbol = m_Symbols[(int)_PayLineCells[_SymbolIndex].x, (int)_PayLineCells[_SymbolIndex].y];
                ESymbolTypeSlot13 _NextSymbolType = _NextSymbol.GetSymbolType();

                //Если это скаттер или меняется символ, то прекращаем перебирать
                if (_NextSymbolType == ESymbolTypeSlot13.ST_SCATTER || _FindSymbolType == ESymbolTypeSlot13.ST_SCATTER ||
                    _FindSymbolType != ESymbolTypeSlot13.ST_INVALID && _FindSymbolType != _NextSymbolType && _NextSymbolType != ESymbolTypeSlot13.ST_WILD)
                {
                    break;
                }

                //Переходим на новый символ
                if (_NextSymbolType != ESymbolTypeSlot13.ST_WILD)
                {
                    _FindSymbolType = _NextSymbolType;
                    _StartSymbol = _NextSymbol;
                } 

                _SymbolIndices.Add(_SymbolIndex);
                _Symbols.Add(_NextSymbol);
                _SymbolsWithPos.Add(new CSymbolSlot13WithPos(_NextSymbol, (int)_PayLineCells[_SymbolIndex].x, (int)_PayLineCells[_SymbolIndex].y));
                // Wilds are collected only while every cell so far is wild. The first non-wild
                // clears the list and it can never refill, so a wild prize exists only for an
                // all-wild run.
                if (_WildSymbolIndices.Count == _SymbolOffset && _NextSymbolType == ESymbolTypeSlot13.ST_WILD)
                {
                    _WildSymbolIndices.Add(_SymbolIndex);
                    _WildSymbols.Add(_NextSymbol);
                }
                else
                {
                    _WildSymbolIndices.Clear();
                    _WildSymbols.Clear();
                }

                _StartSymbolType = _NextSymbolType;
            }

            //Количество найденных символов и количество символов требуемых для выигрыша
            int _FoundedCount = _SymbolIndices.Count;
            // The payout threshold comes from the paying symbol. For W W A A B with an A minimum
            // of 3, four cells are enough.
            int _MinSymbolSize = _StartSymbol.GetMinSize();

            int _WildFoundedCount = _WildSymbolIndices.Count;
            // Without a wild run the wild threshold is the reel count, which a count of 0 can
            // never reach.
            int _WildMinSymbolSize = GetReelsCount();
            if (_WildFoundedCount > 0)
            {
                _WildMinSymbolSize = _WildSymbols[0].GetMinSize();
            }

            // A line is skipped only if neither the normal run nor the all-wild run reaches its
            // minimum.
            if (_FoundedCount < _MinSymbolSize && _WildFoundedCount < _WildMinSymbolSize)
            {
                continue;
            }

            int _WinPrizeMultiplyer = 1;
            // Both multipliers are 1 here, so the prize is symbol cost times bet per line: a cost
            // of 20 at bet 5 pays 100.
            int _WinPrizeCost = _StartSymbol.GetCost(_FoundedCount) * GetBet() * _WinPrizeMultiplyer * _WonLineMultiplyer;

            int _WildWinPrizeCost = 0;
            if (_WildFoundedCount > 0)
            {
                _WildWinPrizeCost = _WildSymbols[0].GetCost(_WildFoundedCount) * GetBet() * _WonLineMultiplyer;
            }

            // The larger prize wins, and a tie goes to the wild run.
            if (_WinPrizeCost > _WildWinPrizeCost)
            {
                float _ShowTime = WonEffectTime;
                EWonType _WonType = EWonType.WT_BASE;

                // Sound lists are indexed by symbol type: 1 or 2 symbols use the short clip, 3 or
                // 4 the middle clip and 5 or more the long clip with WT_EXTRA and
                // ExtraWonEffectTime.
                AudioClip _WonSound = IconsWonShort[(int)_FindSymbolType];
                
                if (_FoundedCount > ShortWonEffectIconCount && _FoundedCount < ExtraWonEffectIconCount)
                {
                    _ShowTime = WonEffectTime;
                    _WonType = EWonType.WT_BASE;

                    _WonSound = IconsWonMiddle[(int)_FindSymbolType];
                }
                else if (_FoundedCount >= ExtraWonEffectIconCount)
                {
                    _ShowTime = ExtraWonEffectTime;
                    _WonType = EWonType.WT_EXTRA;

                    _WonSound = IconsWonLong[(int)_FindSymbolType];
                }

                // Greys the grid only before the first won line is added, so it runs once per
                // result.
                SetGreyscaleIconMode();

                foreach (CSymbolSlot13WithPos _Symbol in _SymbolsWithPos)
                {
                    // Where a bonus wild clone covers the cell, the clone plays the effect and is
                    // queued for removal at the next spin.
                    var WildSymbolExist = GetExistWildSymbol(_Symbol.ReelIndex, _Symbol.SymbolIndex);
                    if (WildSymbolExist != null)
                    {
                        WildSymbolExist.ShowWonEffect(_WonType);
                        AddToWildCopyList(WildSymbolExist, _Symbol.ReelIndex, _Symbol.SymbolIndex);
                    }
                    else
                    {
                        _Symbol.Symbol.ShowWonEffect(_WonType);
                    }
                }

                m_WonLines.Add(new CWonLineSlot13(_WinPrizeCost, m_PayLines[_PayLineIndex], _SymbolIndices, _Symbols, _ShowTime, _WonType, m_Audio, _WonSound));
                m_WinSum += _WinPrizeCost;
            }
            else
            {
                // The wild branch records only the wild cells, but plays the effect on every cell
                // of the run.
                SetGreyscaleIconMode();

                AudioClip _WonSound = IconsWonShort[(int)ESymbolTypeSlot13.ST_WILD];

                if (_WildFoundedCount > ShortWonEffectIconCount && _WildFoundedCount < ExtraWonEffectIconCount)
                {
                    _WonSound = IconsWonMiddle[(int)ESymbolTypeSlot13.ST_WILD];
                }
                else if (_WildFoundedCount >= ExtraWonEffectIconCount)
                {
                    _WonSound = IconsWonLong[(int)ESymbolTypeSlot13.ST_WILD];
                }

                foreach (CSymbolSlot13WithPos _Symbol in _SymbolsWithPos)
                {
                    var WildSymbolExist = GetExistWildSymbol(_Symbol.ReelIndex, _Symbol.SymbolIndex);

                    if (WildSymbolExist != null)
                    {
                        WildSymbolExist.ShowWonEffect(EWonType.WT_BASE);
                        AddToWildCopyList(WildSymbolExist, _Symbol.ReelIndex, _Symbol.SymbolIndex);
                    }
                    else
                    {
                        _Symbol.Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                }

                m_WonLines.Add(new CWonLineSlot13(_WildWinPrizeCost, m_PayLines[_PayLineIndex], _WildSymbolIndices, _WildSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, _WonSound));
                m_WinSum += _WildWinPrizeCost;
            }
        }

        List<Vector2> _ScatterCells = new List<Vector2>();
        List<int> _ScatterObliqueNumbers = new List<int>();
        List<CSymbolSlot13> _ScatterSymbols = new List<CSymbolSlot13>();
        int _ScatterObliqueNumber = 0;
        // Scatters pay anywhere on the grid. They are collected reel by reel, and
        // _ScatterObliqueNumber ends equal to their count.
        for (int _Reel = 0; _Reel < ReelsCount; ++_Reel)
        {
            for (int _Obliqual = 0; _Obliqual < SymbolsCount; ++_Obliqual)
            {
                var _Symbol = m_Symbols[_Reel, _Obliqual];
                if (_Symbol.GetSymbolType() != ESymbolTypeSlot13.ST_SCATTER)
                {
                    continue;
                }

                _ScatterCells.Add(new Vector2(_Reel, _Obliqual));
                _ScatterSymbols.Add(_Symbol);
                _ScatterObliqueNumbers.Add(_ScatterObliqueNumber++);
            }
        }

        if (_ScatterSymbols.Count > 0)
        {
            // The minimum is read from the first scatter found; all scatters share a type, so any
            // one serves.
            if (_ScatterSymbols[0].GetMinSize() <= _ScatterObliqueNumber)
            {
                SetGreyscaleIconMode();

                var _Line = CreateScatterLine(_ScatterCells);
                // Scatter prizes are multiplied by the active lines as well: 3 scatters with a
                // cost of 5, a bet of 2 and 10 lines pay 100.
                int _WinPrizeCost = _ScatterSymbols[0].GetCost(_ScatterObliqueNumber) * GetBet() * m_ActivePayLinesCount * _WonLineMultiplyer;

                AudioClip _WonSound = _ScatterObliqueNumber < 3 ? IconsWonScatter : IconsWonScatterLong;

                // Three or more scatters form a WT_SCATTER line, which starts the bonus round when
                // the effect cycle ends. Take and Risk stay off until then.
                if (_ScatterObliqueNumber >= 3)
                {
                    m_WonLines.Add(new CWonLineSlot13(_WinPrizeCost, _Line, _ScatterObliqueNumbers, _ScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, _WonSound));
                    TakeButton.interactable = false;
                    RiskButton.interactable = false;
                }
                else
                {
                    m_WonLines.Add(new CWonLineSlot13(_WinPrizeCost, _Line, _ScatterObliqueNumbers, _ScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, _WonSound));
                    foreach (CSymbolSlot13 _Symbol in _ScatterSymbols)
                    {
                        _Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                }

                m_WinSum += _WinPrizeCost;
            }
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // Outside tournaments, too little money for even one line ends the game here, before any
        // effect is shown.
        if (m_IsTournamentActive == false)
        {
            //Если количество кредитов не хватает на следующий выигрыш, то продолжить игру не возможно
            if (CheckCredits() == false)
            {
                return;
            }
        }

        if (m_IsBonusGameActive == true)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // A losing tournament spin can end the tournament here; a winning one is checked after its
        // win is banked.
        if (m_WonLines.Count == 0)
        {
            if (CheckTournamentsGame() == false)
            {
                return;
            }
        }

        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;

            AutoButton.gameObject.SetActive(false);
        }

        //Выводим результат в игровом поле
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
            // A losing free spin goes on after CheckBonusGameIcon's delay, plus 0.5 s when a
            // scatter landed so its +1 animation can play.
            if (m_IsBonusGameActive == true)
            {
                float _Timeout = CheckBonusGameIcon();
                if (_IsScatterPresent == true)
                {
                    _Timeout += 0.5f;
                }

                StartCoroutine(DelayAction(_Timeout, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else
            {
                // A losing base auto spin banks nothing new but still checks credits and the
                // tournament through TakeWin, then spins again after AutoSpinTimeout.
                if (m_IsAutoSpin)
                {
                    TakeWin();

                    StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                    {
                        StartSpin();
                    }));
                }
            }
        }
    }

    /// <summary>
    /// Greys every landed symbol, only in the bonus round with the grayscale effect type and before
    /// any won line exists.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0 || IsBonusGameActive() == false)
        {
            return;
        }

        CSymbolSlot13[,] _SlotList = m_Symbols;
        int _SlotListLength = _SlotList.GetLength(0);
        int _SlotListWidth = _SlotList.GetLength(1);

        for (int _15x15Index = 0; _15x15Index < _SlotListLength; ++_15x15Index)
        {
            for (int _3x3Index = 0; _3x3Index < _SlotListWidth; ++_3x3Index)
            {
                CSymbolSlot13 _Symbol = _SlotList[_15x15Index, _3x3Index];
                if (_Symbol != null)
                {
                    _Symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts a pass through the won lines from the first one, pausing the bonus background music
    /// while effects play.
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
    /// Clears all outlines, label tints, symbol effects and won-line effects. Null symbols are
    /// skipped because the grid is empty before the first spin.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (CPayLine _PayLine in m_PayLines)
        {
            _PayLine.HideOutLines();
            _PayLine.SetLabelBaseColor();
        }

        foreach (CSymbolSlot13 _Symbol in m_Symbols)
        {
            if (_Symbol == null)
            {
                continue;
            }

            _Symbol.SetBaseColor();
            _Symbol.HideWonEffect();
        }

        if (m_WonLines == null)
        {
            return;
        }
        foreach (CWonLineSlot13 _WonLine in m_WonLines)
        {
            _WonLine.HideWonEffect(false);
        }
    }

    /// <summary>
    /// Shows the line at m_WonLinesIndex for its own time on the first pass, otherwise for
    /// WonEffectShowSecondTime. Update calls HideWonEffect when that time runs out.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineSlot13 _WonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? _WonLine.GetShowTime() : WonEffectShowSecondTime;

        // A scatter line first clears the effects of every symbol, so only the scatters stand out.
        if (_WonLine.IsScatter())
        {
            int SlotListLength = m_Symbols.GetLength(0);
            int SlotListWidth = m_Symbols.GetLength(1);

            for (int ReelIndex = 0; ReelIndex < SlotListLength; ++ReelIndex)
            {
                for (int SymbolIndex = 0; SymbolIndex < SlotListWidth; ++SymbolIndex)
                {
                    m_Symbols[ReelIndex, SymbolIndex].HideWonEffect();
                }
            }
        }

        _WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }   

    /// <summary>
    /// Hides the current line and shows the next. After the last line, a base-game scatter win
    /// opens the bonus round. In the bonus round the next spin starts, and an auto spin banks and
    /// spins again. Otherwise the lines loop again with shorter times and Take and Risk blink from
    /// the first loop on.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0.0f;

        bool _IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            // The saved first-pass flag starts the waiting effect only once, when the first full
            // pass ends.
            bool _IsWonEffectShowFirstTimeSave = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;

            m_WonLinesIndex = 0;

            foreach (CPayLine _PayLine in m_PayLines)
            {
                _PayLine.HideOutLines();
                _PayLine.SetLabelBaseColor();
            }
            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }
            // The scatter line is always added last, so the final line of a pass tells whether
            // three or more scatters won.
            if (_IsScatter)
            {
                SetDarkColor();

                if (m_IsBonusGameActive == false)
                {
                    // Entering the bonus round sets the free spins, shows the panel while the flag
                    // is still false, then sets the flag and saves. The return leaves the next
                    // step to the panel through OnHidedBonusPanel.
                    m_BonusSpinCount = BonusSpinCount;
                    m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

                    if (m_IsTournamentActive && !m_IsBonusGameActive)
                    {
                        m_TournamentGame.SetUIVisible(false, true);
                    }

                    m_IsBonusGameActive = true;

                    SavePlayerStates();
                    return;
                }
            }

            if (m_IsBonusGameActive == true)
            {
                float _Timeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(_Timeout, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else
            {
                if (m_IsAutoSpin)
                {
                    TakeWin();
                    if (CheckTournamentsGame() == true)
                    {
                        StartCoroutine(DelayAction(AutoSpinTimeout, () =>
                        {
                            StartSpin();
                        }));
                    }
                }
                else
                {
                    ShowAllWonEffects();

                    if (_IsWonEffectShowFirstTimeSave == true)
                    {
                        PlayWaitingTakeWon();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Darkens every symbol (grayscale mode only) and every pay-line label, so the line shown next
    /// stands out.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            int SlotListLength = m_Symbols.GetLength(0);
            int SlotListWidth = m_Symbols.GetLength(1);

            for (int ReelIndex = 0; ReelIndex < SlotListLength; ++ReelIndex)
            {
                for (int SymbolIndex = 0; SymbolIndex < SlotListWidth; ++SymbolIndex)
                {
                    m_Symbols[ReelIndex, SymbolIndex].SetDarkColor();
                }
            }
        }

        foreach (CPayLine _PayLine in m_PayLines)
        {
            _PayLine.SetLabelDarkColor();
        }
    }

    //Звершение Бонус игры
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
    /// Runs the callback after the given seconds of scaled game time, as a coroutine on this
    /// component.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves the state and returns a delay of 0, so its callers wait only their added offsets.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();
        return 0.0f;
    }

    /// <summary>
    /// Ends the bonus round when no free spins are left, otherwise spins again.
    /// </summary>
    private void OnBonusEffectFinished()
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
    /// Makes Take and Risk clickable and starts the blinking loop that asks the player to choose.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// One cycle lasts PlayWaitingEffectTime split into 4 steps: with 2 s, Take lights at 0 and 1 s
    /// and Risk at 0.5 and 1.5 s. The cycle plays the prompt clip and schedules the next one until
    /// StopWaitingEfect clears the flag.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled == true)
        {
            float _Timeout = 0.0f;
            int _Runs = 4;
            //Мигаем кнопками против часовой стрелки
            for (int _Index = 0; _Index < _Runs; ++_Index)
            {
                _Timeout = (PlayWaitingEffectTime / _Runs) * _Index;

                var _IsTakeEnabled = _Index % 2 == 0;

                StartCoroutine(DelayAction(_Timeout, () => 
                {
                    SetTakeRiskButtonSprite(_IsTakeEnabled, !_IsTakeEnabled);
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
    /// Both enabled sprites are set while the flag is still true, so they apply. Toggles already
    /// scheduled still fire, but SetTakeRiskButtonSprite ignores them once the flag is false.
    /// </summary>
    private void StopWaitingEfect()
    {
        SetTakeRiskButtonSprite(true, true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    /// <summary>
    /// Sprite changes apply only while the waiting effect is on.
    /// </summary>
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if (m_IsWaitingEnabled)
        {
            //Кнопка TakeAll
            TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;

            //Кнопка Risk
            RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    #region Save Load Player States
    /// <summary>
    /// Base-game state goes to ObscuredPrefs and UserManager, with credits saved last. Tournament
    /// state goes to the tournament object instead, leaving the base-game save as it was.
    /// </summary>
    public override void SavePlayerStates()
    {
        if (m_IsTournamentActive == false)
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
    /// Reads the tournament flag first, since it chooses the source. Base-game values fall back to
    /// defaults when a key is missing. A tournament starts from DefaultCredits with its own bet and
    /// saved progress. In both cases the line count comes from UserManager.MaxLines.
    /// </summary>
    private void LoadPlayerStates()
    {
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
            var _Data = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = _Data.m_Bet;
            m_WinSum = _Data.m_WinSum;
            m_IsBonusGameActive = _Data.m_IsBonusGameActive;
            m_BonusIconType = _Data.m_BonusIconType;
            m_BonusSpinCount = _Data.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(_Data.m_ID, _Data.m_Score, _Data.m_SpinCount, _Data.m_TimeLeft);
        }
    }
    #endregion Save Load Player States

    #region Ads Banners Video
    /// <summary>
    /// Shows at most one video after a bonus round, then clears the flag.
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
    #endregion Ads Banners Video

    #region Cheats
    //Если слишком быстро жмутся кнопки - это похоже на взлом
    private bool IsButtonClickEnabled()
    {
        if(m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }

        m_ButtonDisabledTimeout = 0.0f;
        return true;
    }
    #endregion Cheats

    #region TournamentsMethods
    /// <summary>
    /// Mirrors the current win to the tournament only while one is active.
    /// </summary>
    private void SetTournamentsWin(int _Win)
    {
        if (m_IsTournamentActive == true)
        {
            m_TournamentGame.SetWin(_Win);
        }
    }

    /// <summary>
    /// Banked wins count as tournament score only while a tournament is active.
    /// </summary>
    private void AddTournamentsScore(int _Score)
    {
        if (m_IsTournamentActive == true)
        {
            m_TournamentGame.AddScore(_Score);
        }
    }

    /// <summary>
    /// Ends a tournament that cannot continue and returns false; the bonus round is always allowed
    /// to finish first.
    /// </summary>
    private bool CheckTournamentsGame()
    {
        if (m_IsTournamentActive == true && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
        {
            m_IsAutoSpin = false;
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// When time runs out, the end is checked only when the game is idle: effects are done, reels
    /// stopped and no bonus round. Otherwise the next check in the normal flow ends it.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && m_IsBonusGameActive == false)
        {
            CheckTournamentsGame();
        }
    }
    #endregion TournamentsMethods








    //WILD Change to WILD
    public void ClearWildCopyList(bool DeleteObject)
    {
        for (int ReelIndex = 0; ReelIndex < CSlotMachineBase.ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < CSlotMachineBase.SymbolsCount; ++SymbolIndex)
            {
                if (DeleteObject == true && WildCopyList[ReelIndex, SymbolIndex] != null)
                {
                    Object.DestroyObject(WildCopyList[ReelIndex, SymbolIndex].gameObject);
                }
                WildCopyList[ReelIndex, SymbolIndex] = null;
            }
        }
    }

    /// <summary>
    /// Returns the bonus wild clone covering a cell, or null.
    /// </summary>
    private CSymbolSlot13 GetExistWildSymbol(int ReelIndex, int SymbolIndex)
    {
        return WildCopyList[ReelIndex, SymbolIndex];
    }

    private bool IsExistWildSymbol(int ReelIndex, int SymbolIndex)
    {
        return WildCopyList[ReelIndex, SymbolIndex] != null;
    }

    /// <summary>
    /// In the bonus round, clones each newly landed wild at the same position with sorting order 1,
    /// so it draws above the reel symbols. Cells that already hold a clone keep it, so wilds stay
    /// in place across free spins.
    /// </summary>
    private void CreateWildCopy()
    {
        if (IsBonusGameActive() == false)
        {
            return;
        }

        //This part work if Bonus game is active
        for (int ReelIndex = 0; ReelIndex < CSlotMachineBase.ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < CSlotMachineBase.SymbolsCount; ++SymbolIndex)
            {
                if (m_Symbols[ReelIndex, SymbolIndex] != null && WildCopyList[ReelIndex, SymbolIndex] == null && m_Symbols[ReelIndex, SymbolIndex].
                    GetComponent<CSymbolSlot13>().Type == ESymbolTypeSlot13.ST_WILD)
                {
                    ObjInstance = Object.Instantiate(m_Symbols[ReelIndex, SymbolIndex].gameObject);
                    ObjInstance.transform.SetParent(gameObject.transform);
                    ObjInstance.transform.position = m_Symbols[ReelIndex, SymbolIndex].gameObject.transform.position;
                    ObjInstance.GetComponent<SpriteRenderer>().sortingOrder = 1;
                    WildCopyList[ReelIndex, SymbolIndex] = ObjInstance.GetComponent<CSymbolSlot13>();
                    ObjInstance = null;
                }
            }
        }
    }

    /// <summary>
    /// Destroys the clones that took part in a win and empties their cells, so those wilds do not
    /// stay for the next spin.
    /// </summary>
    public void DeleteRunningWildAnimSymbol()
    {
        if (WildSymbolsRunAnim == null)
        {
            return;
        }
        foreach (CSymbolSlot13WithPos WildSymbol in WildSymbolsRunAnim)
        {
            if (WildSymbol != null)
            {
                if (WildCopyList[WildSymbol.ReelIndex, WildSymbol.SymbolIndex] != null)
                {
                    Object.DestroyObject(WildCopyList[WildSymbol.ReelIndex, WildSymbol.SymbolIndex].gameObject);
                }
                WildCopyList[WildSymbol.ReelIndex, WildSymbol.SymbolIndex] = null;
            }
        }
        WildSymbolsRunAnim.Clear();
    }

    //Set All Copies to Type WILD to Have WIN combination
    void SetWildTypeInSymbols()
    {
        for (int ReelIndex = 0; ReelIndex < CSlotMachineBase.ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < CSlotMachineBase.SymbolsCount; ++SymbolIndex)
            {
                if (WildCopyList[ReelIndex, SymbolIndex] != null)
                {
                    m_Symbols[ReelIndex, SymbolIndex].SetTypeWild();
                }
            }
        }
    }

    //Set all wild type back to native types to keep type solid
    public void RestoreWildTypeInSymbols()
    {
        for (int ReelIndex = 0; ReelIndex < CSlotMachineBase.ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < CSlotMachineBase.SymbolsCount; ++SymbolIndex)
            {
                if (WildCopyList[ReelIndex, SymbolIndex] != null)
                {
                    m_Symbols[ReelIndex, SymbolIndex].RestoreFromTypeWild();
                }
            }
        }
    }

    /// <summary>
    /// Queues a winning bonus clone for removal at the next spin, once per clone however many lines
    /// it won on.
    /// </summary>
    private void AddToWildCopyList(CSymbolSlot13 WildSymbol, int ReelIndex, int SymbolIndex)
    {
        if (IsBonusGameActive() == false)
        {
            return;
        }

        bool _IsInList = false;
        foreach (CSymbolSlot13WithPos _WildSymbol in WildSymbolsRunAnim)
        {
            if (_WildSymbol.Symbol == WildSymbol)
            {
                _IsInList = true;
            }
        }
        if (_IsInList == false)
        {
            WildSymbolsRunAnim.Add(new CSymbolSlot13WithPos(WildSymbol, ReelIndex, SymbolIndex));
        }
    }

    /// <summary>
    /// In the bonus round, each landed scatter adds one free spin and plays its +1 animation: 2
    /// scatters add 2 spins. Returns whether any scatter landed, which lengthens the delay before
    /// the next spin.
    /// </summary>
    bool CheckScatterSymbol()
    {
        if (IsBonusGameActive() == false)
        {
            return false;
        }

        bool _IsScatterPresent = false;
        //This part count how much Scatters had been drawn
        for (int ReelIndex = 0; ReelIndex < CSlotMachineBase.ReelsCount; ++ReelIndex)
        {
            for (int SymbolIndex = 0; SymbolIndex < CSlotMachineBase.SymbolsCount; ++SymbolIndex)
            {
                if (m_Symbols[ReelIndex, SymbolIndex].Type == ESymbolTypeSlot13.ST_SCATTER)
                {
                    m_BonusSpinCount++;
                    m_BonusGame.SetSpinCountText(m_BonusSpinCount);
                    m_Symbols[ReelIndex, SymbolIndex].RunAnimScatterPlusOne();
                    _IsScatterPresent = true;
                }
            }
        }

        return _IsScatterPresent;
    }
}
