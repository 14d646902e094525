/*
 * Runs a reel slot machine scene with a base game, a bonus game of free spins, a risk game that
 * can double, keep or lose the pending win, and an optional tournament mode. A spin charges the
 * bet and starts every reel of the current set while counting the symbols still moving. The reel
 * callbacks fill the symbol grid, and when that count reaches zero CheckPayLines totals line and
 * scatter wins into the pending win sum. Update then cycles the won lines one at a time until the
 * win is taken or risked, auto spin takes it, or a scatter win opens bonus spins. Most state
 * changes persist credits, bet, lines, pending win and bonus state through SavePlayerStates.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineIdolsOfAztecs : CSlotMachineBase
{
    /// <summary>
    /// World size of one grid cell. CoordToPos uses it to place cells, and the label offset methods
    /// divide its height into label slots.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.29f);
    /// <summary>
    /// Number of label slots per cell height. The pay line label offsets are spaced by CellSize.y /
    /// LabelOnSymbol, which is 1.29 / 5 = 0.258 units.
    /// </summary>
    public static int LabelOnSymbol = 5;

    /// <summary>
    /// Chooses whether pay lines are read from the first reel or the last one. StartSpin's reel
    /// start order and the scatter extension in OnSymbolFinished follow the same direction.
    /// </summary>
    public ECheckPayLinesType CheckType;

    public int DefaultBetIndex = 0;

    public int DefaultCredits = 1000;

    public float SpinSpeed = 0.5f;
    public float SpinTime = 2f;

    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;

    /// <summary>
    /// Bounds of the random offset a reel moves at start and at each spin. Start overwrites both
    /// from the user manager, so these inspector values only matter until then.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent chance, out of 100, that a bonus spin may land scatters. Otherwise the spin offset
    /// is replaced by one the reel reports as scatter free. Start overwrites it from the user
    /// manager.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;

    public float ReelDelayTime = 0.4f;

    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Free spins granted each time a scatter win ends its effect pass. During a bonus game they
    /// are added to the spins left.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;

    public float AutoSpinTimeout = 0.5f;

    public float ExitTimeout = 1f;

    /// <summary>
    /// Two reel sets share the same grid. Only the set chosen by SetCurrentReel is spun and shown,
    /// and m_Reels points at it.
    /// </summary>
    public CReelIdolsOfAztecs[] BaseReel;
    public CReelIdolsOfAztecs[] BonusReel;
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
    /// Bet per line for each bet index. The total bet is this value times the active line count,
    /// except in a tournament, where a fixed bet replaces it.
    /// </summary>
    public int[] BetLineConfig;

    public CBonusGameIdolsOfAztecs m_BonusGame;
    public CRiskGameIdolsOfAztecs m_RiskGame;

    // *** SOUND ***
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

    /// <summary>
    /// Reel set currently in play, either m_Reels_Base or m_Reels_Bonus. Every spin, stop and
    /// scatter extension goes through this array.
    /// </summary>
    private CReelIdolsOfAztecs[] m_Reels;

    // Base and Bonus Reel
    private CReelIdolsOfAztecs[] m_Reels_Base;
    private CReelIdolsOfAztecs[] m_Reels_Bonus;

    private CPayLine[] m_PayLines;
    /// <summary>
    /// Grid of the symbols that last landed, indexed [reel, row]. OnSymbolFinished fills it, and
    /// CheckPayLines and the effect methods read it. Cells stay null until the first spin lands.
    /// </summary>
    private CSymbolIdolsOfAztecs[,] m_Symbols;

    public GameObject DebugPanel;

    /// <summary>
    /// Symbols still moving in the current spin. StartSpin adds what each reel reports,
    /// OnSymbolStopped subtracts one per symbol, and reaching zero triggers the pay line check. A
    /// value above zero also disables the bet controls.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per reel count of visible rows that have landed. A reel counts as stopped when its entry
    /// reaches SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;

    /// <summary>
    /// Per row counters of labels already placed on each side. Each call to the label offset
    /// methods takes the next slot and advances the counter.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    /// <summary>
    /// Wins found by the last CheckPayLines, in the order their effects are shown. Any scatter win
    /// is always appended last.
    /// </summary>
    private List<CWonLineIdolsOfAztecs> m_WonLines;
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// True during the first pass over the won lines. That pass shows each line for its own time,
    /// and later passes use WonEffectShowSecondTime.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;
    /// <summary>
    /// Seconds since the last accepted button press. IsButtonClickEnabled resets it to 0 and
    /// rejects presses until it reaches ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    private float ButtonDisabledTime = 0.3f;
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;

    private int m_ScatterCount;
    /// <summary>
    /// Lets the scatter based reel extension happen at most once per spin. StartSpin sets it, and
    /// the extension itself or a manual stop clears it.
    /// </summary>
    private bool m_CanContinueSpin;

    /// <summary>
    /// Money and bonus state use obscured types from the anti cheat library, so they are held in
    /// memory in encoded form and read back through implicit conversion.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;

    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Bonus icon type as an int, with -1 meaning none. It is saved and loaded with the rest of the
    /// bonus state.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    // *** WAITING ***
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingEffect;
    private float PlayWaitingEffectTime = 2.0f;

    // Sound
    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    public ObscuredBool m_IsTournamentActive = false;
    public CTournamentGame m_TournamentGame;
    /// <summary>
    /// Fixed per line bet used instead of BetLineConfig while a tournament is active.
    /// LoadPlayerStates sets it from the current tournament.
    /// </summary>
    private int m_TournamentBet = 10;
    
    // Cheat
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    #region Unity Methods
    void Start()
    {
        // Scene startup. It sets a low frame rate, fixes every camera's aspect, loads the saved
        // state and calls Init, which then raises the frame rate.
        if(m_AdsSystem != null)
            m_AdsSystem.ShowBanners();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = transform.GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();
        

        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The crypto key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        // Otherwise the stored values would be decoded with another key.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        LoadPlayerStates();

        Init();
    }

    private void Init()
    {
        // Pay lines are built first because UpdateBetLineControls, which runs later in this
        // method, indexes m_PayLines. The reels are built before the bonus game so that
        // SetCurrentReel has already chosen a set.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // A saved bonus game resumes with its next spin straight away. If no spins are left, the
        // game falls back to the base reels and the bonus flag is cleared.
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

        // A win left pending from the last session is paid into credits now, unless a bonus game
        // is still running and will go on adding to it.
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
        // CheckCredits is skipped during a resumed bonus game because free spins cost nothing. It
        // could otherwise end the game before the spins are played.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        m_WonLines = new List<CWonLineIdolsOfAztecs>();
        m_IsAutoSpin = false;

        m_ScatterCount = 0;

        // Only after loading is the frame rate raised. Start sets 10 frames per second with vsync
        // off for the load.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    // Update is called once per frame
    void Update()
    {
        // time out timer for buttons
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            m_ButtonDisabledTimeout += Time.deltaTime;

        // check stop button is visible or not
        if (m_CanShowStopSpinButton)
        {
            // The stop button appears only after ShowStopSpinButtonTimeOut seconds of a manual
            // spin, 1.6 by default. StartSpin arms this timer.
            m_ShowStopSpinButtonTime += Time.deltaTime;
            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0;
                m_CanShowStopSpinButton = false;
            }
        }

        // show won symbols
        if (m_IsWonEffectEnabled)
        {
            // Won line effects advance on this timer. HideWonEffect moves to the next line or ends
            // the pass once the current line's time is used up.
            m_WonEffectTime += Time.deltaTime;
            if (m_WonEffectTime > m_EffectTimeout)
                HideWonEffect();
        }

    }
    #endregion

    // *** Spin ***
    public void StartSpin()
    {
        // Starts one spin. Bonus spins cost nothing and use up a free spin, tournament spins are
        // charged by the tournament object, and base spins subtract the line bet times the active
        // lines. For example, a bet of 2 on 10 lines costs 20.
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
        else if(m_IsTournamentActive)
        {
            m_TournamentGame.Spin();
        }
        else
        {
            m_Credits -= GetBet() * m_ActivePayLinesCount;
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;

        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;

            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;

        for (int i = 0,e = m_Reels.Length;i<e ;i++ )
        {
            // For right to left play, reels start from the last one, so the first reel in check
            // order always gets the shortest delay (ReelDelayTime * i).
            int index = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? i : e - 1 - i;
            // Random.Range with int arguments excludes the upper bound, so the offset lies between
            // RandMin and RandMax - 1.
            int rand = UnityEngine.Random.Range(RandMin, RandMax);
            // In a bonus game the roll is 0 to 99, so with a chance of 2 the values 2 to 99 (98 in
            // 100) force an offset without scatters.
            if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
                rand = m_Reels[index].GetSpinOffsetWithoutScatter(rand);
            // Each reel returns how many symbols it set moving. The sum is what OnSymbolStopped
            // counts down to zero before the win check.
            m_SpinedSymbolsCount += m_Reels[index].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i,rand);

            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        // State is saved after the bet is taken and the free spin is spent, so a restart mid spin
        // does not refund the bet or give the spin back.
        SavePlayerStates();

        if(!m_IsBonusGameActive)
            m_Audio.PlayOneShot(ReelSpin);
    }

    public void StopSpin()
    {
        // Manual stop. It clears m_CanContinueSpin so that OnSymbolFinished does not extend the
        // remaining reels for scatters after the player asked to stop.
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        m_CanContinueSpin = false;

        foreach (CReelIdolsOfAztecs reel in m_Reels)
            reel.StopSpin();
    }

    // *** CELLS ***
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
    /// Tournament play ignores the index and always returns m_TournamentBet.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (m_IsTournamentActive)
        {
            return m_TournamentBet;
        }
        return BetLineConfig[BetIndex];
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeIdolsOfAztecs _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeIdolsOfAztecs GetBonusIconType()
    {
        return (ESymbolTypeIdolsOfAztecs)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return this.m_BonusSpinCount;
    }

    private void InitReels()
    {
        // Create Base and Bonus Reel
        m_Reels_Base = new CReelIdolsOfAztecs[ReelsCount];
        m_Reels_Bonus = new CReelIdolsOfAztecs[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; i++)
        {
            // Base Reel
            CReelIdolsOfAztecs reel = BaseReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(this.transform);

            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Base[i] = reel;
        }

        for (int i = 0; i < ReelsCount; i++)
        {
            // Bonus Reel
            CReelIdolsOfAztecs reel = BonusReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(this.transform);

            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));

            m_Reels_Bonus[i] = reel;
        }


        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Switches the active reel array and hides the other set. Visibility is toggled per symbol
    /// object, so the reel objects themselves stay active.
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

    private void SetVisibleStatusReel(CReelIdolsOfAztecs[] ReelList, bool IsVisible)
    {
        foreach (CReelIdolsOfAztecs reel in ReelList)
        {
            foreach (CSymbolIdolsOfAztecs symbol in reel.m_Symbols)
            {
                symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    private void InitPayLines()
    {
        // Label slot counters start at 0 for every row before any pay line is created. Each
        // CPayLine.Init may take label offsets through the methods below.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for (int i = 0; i < SymbolsCount;i++ )
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int linesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[linesCount];
        for (int i = 0; i < linesCount; i++)
        {
            CPayLine line = Instantiate(PayLineBase) as CPayLine;
            // Line index, line count, colour and cells come from PayLinesConfig. The lines are
            // numbered in the same order CheckPayLines reads them, so line i pays for
            // m_PayLines[i].
            line.Init(this,i,linesCount,PayLinesConfig.GetLineColor(i),PayLinesConfig.GetLineCells(i),false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX,true,true);
            line.GetComponent<Transform>().SetParent(this.transform);

            m_PayLines[i] = line;
        }
    }

    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine line = Instantiate(PayLineBase) as CPayLine;
        // A scatter line is built on demand for each scatter win from the cells where scatters
        // landed. It uses line index 0, a line count of 0 and the scatter colour.
        line.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX,true,true);
        line.GetComponent<Transform>().SetParent(this.transform);

        return line;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolIdolsOfAztecs[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Called as each symbol lands. Rows outside the visible range are ignored. When a reel's
    /// visible rows are all in, this method picks the stop sound and may lengthen the later reels'
    /// spin.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex,int _SymbolIndex,CSymbolIdolsOfAztecs _Symbol)
    {
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
            return;

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

        m_SpinedReels[_ReelIndex]++;

        // m_ScatterCount counts the scatters landed so far in this spin across all reels.
        // StartSpin resets it.
        if (_Symbol.GetSymbolType() == ESymbolTypeIdolsOfAztecs.ST_SCATTER)
            m_ScatterCount++;

        int reelsCount = m_Reels.Length;
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool containsScatter = false;
            for (int i = 0; i < SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeIdolsOfAztecs.ST_SCATTER)
                {
                    containsScatter = true;
                    break;
                }
            }

            AudioClip clip = ReelStop;
            bool isRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
            // Reels still to stop after this one in play direction. With five reels left to right,
            // reel 1 has 5 - 1 - 1 = 3 left.
            int reelsLeft = isRightToLeft ? _ReelIndex : reelsCount - 1 - _ReelIndex;
            // The scatter sound plays only if this reel holds a scatter and three scatters can
            // still be reached. With 2 scatters and 3 reels left it plays Scatters[1]. The reel's
            // own scatter keeps m_ScatterCount at 1 or more, so the index is not negative.
            if (containsScatter && (m_ScatterCount + reelsLeft >= 3))
                clip = Scatters[m_ScatterCount - 1];

            m_Audio.PlayOneShot(clip);

            // With two scatters landed and reels still to stop, the remaining reels spin longer.
            // Each later reel gets half a ScatterSpinTime more: with the default 1.5, the next
            // three reels get 1.5, 2.25 and 3.0 seconds.
            if (m_CanContinueSpin && (m_ScatterCount >= 2) && (reelsLeft > 0))
            {
                // The bonus spin sound starts after the stop clip has finished, so the two sounds
                // do not overlap.
                StartCoroutine(DelayAction(clip.length, () =>
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                float time = ScatterSpinTime;
                for (int i = 1; i <= reelsLeft; i++)
                {
                    m_Reels[isRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(time, ScatterSpinSpeed);
                    time += ScatterSpinTime / 2;
                 }
                m_CanContinueSpin = false;
            }
        }
    }

    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolIdolsOfAztecs _Symbol)
    {
        // When the last moving symbol stops, the win check waits one ReelStop clip length so that
        // the final stop sound is not cut off by the win sounds.
        m_SpinedSymbolsCount--;
        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();
            StartCoroutine(DelayAction(ReelStop.length, 
                ()=>
                {
                    CheckPayLines();

                    StopSpinButton.gameObject.SetActive(false);
                    m_CanShowStopSpinButton = false;
                }
                ));

        }
    }

    /// <summary>
    /// Called when the bonus panel is closed. _IsBonusGameFinished decides the new bonus state. A
    /// finished bonus game starts the take or risk wait, and an unfinished one goes straight to the
    /// next free spin.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool isBonusGameActive = _IsBonusGameActive;

        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            // Marks that a bonus game was played, so that the next take or risk close can show a
            // video ad through TryShowVideoAds.
            m_WasBonusGamePlaing = true;

            SetBonusIconType(ESymbolTypeIdolsOfAztecs.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else
        {
            if (isBonusGameActive)
            {
                // CheckBonusGameIcon saves the state and returns a wait of 0, so the next spin
                // starts on the following frame through the coroutine.
                float waitTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(waitTime, () => StartSpin()));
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
    /// Applies the risk result to the pending win. A loss clears it and leaves only the close
    /// button. A dead heat keeps it, and a win doubles it, so 40 becomes 80. After a dead heat or a
    /// win, take and risk are offered again.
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

    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// The exit methods play the close sound, wait ExitTimeout seconds so that it can finish, and
    /// then shut down ads and load the target scene.
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, ()=> 
        {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();

            SceneManager.LoadScene("Lobby");
        }));
    }

    public override void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, ()=> 
        {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();

            // Records this scene as the previous one before the free credits scene loads.
            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
        }));
    }

    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, ()=> 
        {
            if (m_AdsSystem != null)
                m_AdsSystem.Shutdown();

            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// These four handlers pass a value one step up or down. The setters reject values out of range
    /// and presses that come too soon after the last one.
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
    /// Debug action that opens the bonus panel with a single free spin. The tournament UI is hidden
    /// before the bonus flag is set, mirroring the scatter path in HideWonEffect.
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

            // If a win is on show, stopping auto spin hands control back to the player with take,
            // risk and spin available. Otherwise only the auto button is shown again.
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
            // Taking a win while the risk panel is open closes that panel first, so the risk game
            // cannot continue after the win is paid.
            if (m_IsRiskGameActive)
                OnCloseRiskButtonClick();

            StopWaitingEfect();

            TakeButton.gameObject.SetActive(false);
            RiskButton.gameObject.SetActive(false);

            TakeWin();
            TryShowVideoAds();
        }
    }

    public void OnRiskButtonClick()
    {
        // Opening the risk game clears the win effects and the waiting blink. The risk button
        // stays disabled until OnRiskGameFinished enables it again.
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

    // *** CALC ***
    private void TakeWin()
    {
        // Moves the pending win into credits. The tournament score, the saved state and the
        // displays are updated only when there was something to add. CheckCredits and the
        // tournament check then run, and either may end the game.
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

    private bool CheckCredits()
    {
        // In a tournament the bet is fixed and credits are not used, so no adjustment is made.
        if (m_IsTournamentActive)
            return true; // no bet controls

        bool isActivePayLineUpdated = false;
        int credits = m_Credits + m_WinSum;

        // First step down to the highest bet that fits at the current line count. With credits 15,
        // 10 lines and bets {1, 2, 5}, starting at index 2: 50 and 20 fail, 10 fits, so index 0 is
        // chosen. If no bet fits, the lowest index 0 is chosen.
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= credits || i == 0)
            {
                m_BetLineIndex = i;
                break;
            }
        }
        // Then it lowers the line count to the most lines the chosen bet can pay for. With credits
        // 15 and bet 1 from 10 lines, 10 lines stay. If even one line costs more than the credits,
        // no line count is set and the game is over.
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= credits)
            {
                m_ActivePayLinesCount = i;
                isActivePayLineUpdated = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (!isActivePayLineUpdated)
        {
            GameOver();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Locks every control and shows either the game over menu or, in a tournament, the tournament
    /// over menu with the final score.
    /// </summary>
    public void GameOver()
    {
        InfoButton.interactable = false;

        AutoButton.gameObject.SetActive(false);
        AutoButton.interactable = false;
        StopAutoButton.gameObject.SetActive(false);

        RiskButton.interactable = false;

        // Lines Controls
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

    /// <summary>
    /// Changes the number of active pay lines. The old lines are hidden before the count changes,
    /// so lines beyond the new count do not stay visible.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

            for (int i = 0; i < m_ActivePayLinesCount; i++)
                m_PayLines[i].HideLine();

            m_ActivePayLinesCount = _Count;

            // The flag tells each line whether the info menu is currently open.
            for (int i = 0; i < m_ActivePayLinesCount; i++)
                m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);

            UpdateBetLineControls();
            TryUpdateMenuInfo();
            m_ButtonsAudio.PlayOneShot(Lines);
            SavePlayerStates();
        }
    }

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
    /// Refreshes the bet texts and enables each bet or line button only when the player is idle.
    /// Idle means no auto spin, bonus game, win effect, risk game, moving symbol or pending win.
    /// The increase buttons also need the higher total bet to fit in the current credits.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool isIncLineInteractable = (m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits);
        bool isIncBetInteractable = (m_BetLineIndex < BetLineConfig.Length - 1 && (GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount) <= m_Credits);

        bool isEnabled = (!m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && (m_SpinedSymbolsCount <= 0) && (m_WinSum == 0));
        IncLinesButton.interactable = (isEnabled & isIncLineInteractable);
        IncBetLineButton.interactable = (isEnabled & isIncBetInteractable);
        DecLinesButton.interactable = isEnabled && (m_ActivePayLinesCount > 1);
        DecBetLineButton.interactable = isEnabled && (m_BetLineIndex > 0);

        // Hides any pay line beyond the active count, which keeps the display in line after
        // CheckCredits has lowered the count.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
            m_PayLines[i].HideLine();
    }

    /// <summary>
    /// In a tournament the base game's bet and line controls and texts are hidden, and so are all
    /// pay lines.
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

    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
    }

    // *** INTERFACE ***
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Maps a grid coordinate to a position centred on the middle cell. ReelsCount / 2 and
        // SymbolsCount / 2 are integer divisions. With five reels, column 0 gives (0 - 2) * 1.4 =
        // -2.8 and column 2 gives 0.
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        // Each call gives the next label slot for a row. The counter values 0, 1, 2, 3, 4 become
        // 0, -1, 1, -2, 2 slots, so labels on the same row spread out from the centre by 0.258
        // units per slot.
        float symbolsGap = CellSize.y / LabelOnSymbol;

        int symbolIndex = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (symbolIndex % 2 != 0)
            symbolIndex = -1 * symbolIndex - 1;
        return (symbolIndex / 2) * symbolsGap;
    }

    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        // The right side keeps its own counters but uses the same alternating slot pattern as the
        // left side.
        float symbolsGap = CellSize.y / LabelOnSymbol;

        int symbolIndex = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (symbolIndex % 2 != 0)
            symbolIndex = symbolIndex * -1 - 1;
        return (symbolIndex / 2) * symbolsGap;
    }
    // *** EFFECT ***
    private void CheckPayLines()
    {
        // Totals the wins of the stopped grid. Bonus spins pay three times.
        int bonusMultiplier = IsBonusGameActive() ? 3 : 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();
        for (int lineIndex = 0; lineIndex < m_ActivePayLinesCount; lineIndex++)
        {
            List<int> symbolIndexes = new List<int>();
            List<CSymbolIdolsOfAztecs> symbols = new List<CSymbolIdolsOfAztecs>();

            List<int> wildSymbolIndexes = new List<int>();
            List<CSymbolIdolsOfAztecs> wildSymbols = new List<CSymbolIdolsOfAztecs>();

            Vector2[] lineCells = PayLinesConfig.GetLineCells(lineIndex);

            // Reading starts at the first cell in play direction. A leading wild leaves bestType
            // INVALID, so the first non wild symbol after it sets the type that the line must
            // match.
            int cellBeginIndexX = CheckType == ECheckPayLinesType.CPT_LeftToRight ? 0 : lineCells.Length - 1;
            bool containWild = false;
            CSymbolIdolsOfAztecs firstSymbol = m_Symbols[(int)lineCells[cellBeginIndexX].x, (int)lineCells[cellBeginIndexX].y];
            ESymbolTypeIdolsOfAztecs lastType = firstSymbol.GetSymbolType();

            ESymbolTypeIdolsOfAztecs bestType = lastType;
            bestType = bestType == ESymbolTypeIdolsOfAztecs.ST_WILD ? ESymbolTypeIdolsOfAztecs.ST_INVALID : bestType;

            symbolIndexes.Add(cellBeginIndexX);
            symbols.Add(firstSymbol);

            if (lastType == ESymbolTypeIdolsOfAztecs.ST_WILD)
            {
                wildSymbolIndexes.Add(cellBeginIndexX);
                wildSymbols.Add(firstSymbol);
                containWild = true;
            }

            for (int i = 1; i < lineCells.Length; i++)
            {
                int cellIndexX = CheckType == ECheckPayLinesType.CPT_LeftToRight ? i : cellBeginIndexX - i;

                CSymbolIdolsOfAztecs newSymbol = m_Symbols[(int)lineCells[cellIndexX].x, (int)lineCells[cellIndexX].y];
                ESymbolTypeIdolsOfAztecs newType = newSymbol.GetSymbolType();
                // A scatter ends the line, and a line that starts with a scatter stops after its
                // first symbol. Scatters are paid separately below.
                if (newType == ESymbolTypeIdolsOfAztecs.ST_SCATTER || bestType == ESymbolTypeIdolsOfAztecs.ST_SCATTER)
                    break;

                // The line ends at the first symbol that is neither a wild nor the matched type.
                // For W W A A B, bestType becomes A at the third cell and the line ends at B with
                // 4 symbols.
                if (bestType != ESymbolTypeIdolsOfAztecs.ST_INVALID && bestType != newType && ESymbolTypeIdolsOfAztecs.ST_WILD != newType)
                    break;

                if (newType != ESymbolTypeIdolsOfAztecs.ST_WILD)
                {
                    bestType = newType;
                    // firstSymbol ends up as the last non wild symbol of the line. It is always of
                    // the matched type, so its cost and minimum size are used for the payout.
                    firstSymbol = newSymbol;
                }
                else
                {
                    containWild = true;
                }

                symbolIndexes.Add(cellIndexX);
                symbols.Add(newSymbol);

                // The wild list grows only while every symbol so far is a wild. Any other symbol
                // clears it.
                if (wildSymbolIndexes.Count == i && newType == ESymbolTypeIdolsOfAztecs.ST_WILD)
                {
                    wildSymbolIndexes.Add(cellIndexX);
                    wildSymbols.Add(newSymbol);
                }
                else
                {
                    wildSymbolIndexes.Clear();
                    wildSymbols.Clear();
                }
                

                lastType = newType;
            }

            // A line pays if it meets its symbol's minimum size, or if the leading wilds alone
            // meet the wild symbol's minimum size. With no leading wilds, 0 is compared with the
            // reel count and cannot pay.
            int symbolsSize = symbolIndexes.Count;
            int minSymbolsSize = firstSymbol.GetMinSize();
            int minWildSymbolsSize = wildSymbols.Count;
            int reelsCount = GetReelsCount();
            if (minWildSymbolsSize != 0)
                reelsCount = wildSymbols[0].GetMinSize();

            if (symbolsSize >= minSymbolsSize || minWildSymbolsSize >= reelsCount)
            {
                // A line that uses a wild pays double. For example, cost 10, bet 2, a wild and a
                // bonus spin give 10 * 2 * 2 * 3 = 120. The wild only payout has no doubling, and
                // a tie goes to the wild payout.
                int betMultiplier = containWild ? 2 : 1;

                int WonSimple = firstSymbol.GetCost(symbolsSize) * GetBet() * betMultiplier * bonusMultiplier;
                int WonWild = 0;
                if (minWildSymbolsSize != 0)
                {
                    WonWild = wildSymbols[0].GetCost(minWildSymbolsSize) * GetBet() * bonusMultiplier;
                }

                if (WonSimple > WonWild)
                {
                    float addTime = WonEffectTime;
                    EWonType wonType = EWonType.WT_BASE;
                    // Effect size depends on length. Two symbols or fewer use the short clip, 3 or
                    // 4 the middle clip, and 5 or more the long clip with ExtraWonEffectTime. The
                    // clip lists are indexed by the symbol type's int value.
                    AudioClip WinClip = IconsWonShort[(int)firstSymbol.GetSymbolType()];
                    if (symbolsSize > ShortWonEffectIconCount && symbolsSize < ExtraWonEffectIconCount)
                    {
                        addTime = WonEffectTime;
                        wonType = EWonType.WT_BASE;
                        WinClip = IconsWonMiddle[(int)firstSymbol.GetSymbolType()];
                    }
                    else if (symbolsSize >= ExtraWonEffectIconCount)
                    {
                        addTime = ExtraWonEffectTime;
                        wonType = EWonType.WT_EXTRA;
                        WinClip = IconsWonLong[(int)firstSymbol.GetSymbolType()];
                    }
                    SetGreyscaleIconMode();
                    foreach (CSymbolIdolsOfAztecs symbol in symbols)
                    {
                        symbol.ShowWonEffect(wonType);
                    }
                    m_WonLines.Add(new CWonLineIdolsOfAztecs(WonSimple, m_PayLines[lineIndex], symbolIndexes, symbols, addTime, wonType,m_Audio,WinClip));

                    m_WinSum += WonSimple;
                }
                else
                {
                    // The wild payout uses the wild symbol's clips with the same length bands. It
                    // records only the leading wilds, though every symbol of the line shows the
                    // effect.
                    AudioClip WinClip = IconsWonShort[(int)ESymbolTypeIdolsOfAztecs.ST_WILD];
                    if (minWildSymbolsSize > ShortWonEffectIconCount && minWildSymbolsSize < ExtraWonEffectIconCount)
                    {
                        WinClip = IconsWonMiddle[(int)ESymbolTypeIdolsOfAztecs.ST_WILD];
                    }
                    else if (minWildSymbolsSize >= ExtraWonEffectIconCount)
                    {
                        WinClip = IconsWonLong[(int)ESymbolTypeIdolsOfAztecs.ST_WILD];
                    }
                    SetGreyscaleIconMode();
                    foreach (CSymbolIdolsOfAztecs symbol in symbols)
                    {
                        symbol.ShowWonEffect(EWonType.WT_BASE);
                    }
                    m_WonLines.Add(new CWonLineIdolsOfAztecs(WonWild, m_PayLines[lineIndex], wildSymbolIndexes, wildSymbols, WonEffectTime, EWonType.WT_BASE,m_Audio, WinClip));

                    m_WinSum += WonWild;
                }
            }
        }

        // check scatters
        List<Vector2> scatterCells = new List<Vector2>();
        List<int> scatterIndexes = new List<int>();
        List<CSymbolIdolsOfAztecs> scatterSymbols = new List<CSymbolIdolsOfAztecs>();

        int scatterCount = 0;
        // Scatters pay anywhere on the grid, so the whole grid is scanned and the scatter count is
        // independent of the pay lines.
        for (int reelIndex = 0; reelIndex < ReelsCount; reelIndex++)
        {
            for (int symbolIndex = 0; symbolIndex < SymbolsCount; symbolIndex++)
            {
                CSymbolIdolsOfAztecs symbol = m_Symbols[reelIndex, symbolIndex];
                if (symbol.GetSymbolType() == ESymbolTypeIdolsOfAztecs.ST_SCATTER)
                {
                    scatterCells.Add(new Vector2(reelIndex, symbolIndex));
                    scatterSymbols.Add(symbol);
                    scatterIndexes.Add(scatterCount++);
                }

            }
        }

        if (scatterSymbols.Count > 0 && scatterSymbols[0].GetMinSize() <= scatterCount)
        {
            SetGreyscaleIconMode();

            CPayLine scatterLine = CreateScatterLine(scatterCells);

            // A scatter win is multiplied by the total bet, so bet 2 on 10 lines with cost 5 pays
            // 5 * 2 * 10 = 100, or 300 in a bonus spin.
            int WonScatter = scatterSymbols[0].GetCost(scatterCount) * GetBet() * m_ActivePayLinesCount * bonusMultiplier;
            AudioClip WinClip = scatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;
            // With three or more scatters the win is recorded as a scatter type and take and risk
            // are disabled. Otherwise it is shown as an ordinary win on the scatter symbols.
            if (scatterCount >= 3)
            {
                m_WonLines.Add(new CWonLineIdolsOfAztecs(WonScatter, scatterLine, scatterIndexes, scatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, WinClip));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(new CWonLineIdolsOfAztecs(WonScatter, scatterLine, scatterIndexes, scatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, WinClip));

                foreach (CSymbolIdolsOfAztecs symbol in scatterSymbols)
                {
                    symbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }

            m_WinSum += WonScatter;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // A base game that can no longer afford a bet ends here, after the win has been shown and
        // saved.
        if(!m_IsTournamentActive && !CheckCredits())
            return;

        if(m_IsBonusGameActive)
            m_BonusGame.SetWinText(m_WinSum);

        // A spin without wins in an unfinished tournament may end the game here. With wins, the
        // check waits until the win is taken.
        if(m_WonLines.Count == 0)
        {
            if (!CheckTournamentsGame())
                return;
        }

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
            // With nothing won, a bonus spin moves on to the next free spin or to the end of the
            // bonus, and auto spin starts the next spin after AutoSpinTimeout.
            if (m_IsBonusGameActive)
            {
                float waitTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(waitTime, () => OnBonusEffectFinished()));
            }
            else
            {
                if (m_IsAutoSpin)
                {
                    TakeWin();
                    StartCoroutine(DelayAction(AutoSpinTimeout, () => StartSpin()));
                }
            }
        }

    }

    /// <summary>
    /// Greys every icon in grayscale mode, but only while no win has been recorded. CheckPayLines
    /// calls it before each Add, so the grid is greyed once, at the first win found.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale)
            return;

        if (m_WonLines.Count != 0)
            return;

        CSymbolIdolsOfAztecs[,] icons = m_Symbols;

        int iDimX = icons.GetLength(0);
        int iDimY = icons.GetLength(1);

        for (int i = 0; i < iDimX; i++)
        {
            for (int j = 0; j < iDimY; j++)
            {
                CSymbolIdolsOfAztecs icon = icons[i, j];
                if (icon != null)
                    icon.SetGrayScaleMode();
            }
        }
    }

    /// <summary>
    /// Starts a pass over the won lines from the first one. During a bonus game the background
    /// music is paused while the win effects play.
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

    private void HideAllWonEffects()
    {
        // Clears every line and icon effect, including the grayscale or dark state, and stops any
        // win sound. Icons that have not landed yet are skipped.
        if (m_Audio.isPlaying)
            m_Audio.Stop();

        foreach (CPayLine line in m_PayLines)
        {
            line.HideOutLines();
            line.SetLabelBaseColor();
        }

        {
            CSymbolIdolsOfAztecs[,] icons = m_Symbols;

            int iDimX = icons.GetLength(0);
            int iDimY = icons.GetLength(1);

            for (int i = 0; i < iDimX; i++)
            {
                for (int j = 0; j < iDimY; j++)
                {
                    CSymbolIdolsOfAztecs icon = icons[i, j];
                    if (icon != null)
                    {
                        icon.SetBaseColor();
                        icon.HideWonEffect();
                    }
                }
            }
        }


        if (m_WonLines == null)
            return;

        foreach (CWonLineIdolsOfAztecs line in m_WonLines)
        {
            line.HideWonEffect(false);
        }
    }

    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineIdolsOfAztecs wonLine = m_WonLines[m_WonLinesIndex];

        // The first pass shows each line for its own time. Later passes show each line for
        // WonEffectShowSecondTime, 1 second by default.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? wonLine.GetShowTime() : WonEffectShowSecondTime;

        // A scatter win first clears the effects on all icons before its own effect is shown.
        if (wonLine.IsScatter())
        {
            CSymbolIdolsOfAztecs[,] icons = m_Symbols;

            int iDimX = icons.GetLength(0);
            int iDimY = icons.GetLength(1);

            for (int i = 0; i < iDimX; i++)
            {
                for (int j = 0; j < iDimY; j++)
                {
                    CSymbolIdolsOfAztecs icon = icons[i, j];

                    icon.HideWonEffect();
                }
            }
        }

        wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Called by Update when the current line's time is up. It hides that line, then either shows
    /// the next one or ends the pass.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0.0f;
        bool scatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {
            m_IsWonEffectEnabled = false;
            bool IsWonEffectShowFirstTimeTmp = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;

            m_WonLinesIndex = 0;
            foreach (CPayLine line in m_PayLines)
            {
                line.HideOutLines();
                line.SetLabelBaseColor();
            }
            if (m_IsBonusGameActive)
                m_BonusBackAudio.Play();
            // Any scatter win is appended last, so the line that ends the pass tells whether
            // scatters were won. A scatter win grants BonusSpinCount free spins, or adds them
            // during a bonus game, opens the bonus panel and saves the state.
            if (scatter)
            {
                SetDarkColor();
                if (!m_IsBonusGameActive)
                    m_BonusSpinCount = BonusSpinCount;
                else
                    m_BonusSpinCount += BonusSpinCount;
                m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
                if (m_IsTournamentActive && !m_IsBonusGameActive)
                {
                    m_TournamentGame.SetUIVisible(false,true);
                }
                m_IsBonusGameActive = true;
                SavePlayerStates();
            }
            else
            {
                if (m_IsBonusGameActive)
                {
                    float waitTime = CheckBonusGameIcon();
                    StartCoroutine(DelayAction(waitTime, () =>
                    {
                        OnBonusEffectFinished();
                    }));
                }
                else
                {
                    // Auto spin takes the win and spins again after AutoSpinTimeout, but only if
                    // the tournament, if any, can continue.
                    if (m_IsAutoSpin)
                    {
                        TakeWin();

                        if (CheckTournamentsGame())
                            StartCoroutine(DelayAction(AutoSpinTimeout, () => StartSpin()));
                    }
                    else
                    {
                        // Without auto spin the passes repeat until the player acts. The take or
                        // risk blinking starts only at the end of the first pass.
                        ShowAllWonEffects();
                        if (IsWonEffectShowFirstTimeTmp)
                            PlayWaitingTakeWon();
                    }
                }
            }
        }
    }

    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            CSymbolIdolsOfAztecs[,] icons = m_Symbols;

            int iDimX = icons.GetLength(0);
            int iDimY = icons.GetLength(1);

            for (int i = 0; i < iDimX; i++)
            {
                for (int j = 0; j < iDimY; j++)
                {
                    icons[i, j].SetDarkColor();
                }
            }
        }

        foreach (CPayLine line in m_PayLines)
        {
            line.SetLabelDarkColor();
        }
    }

    private void FinishBonusGame()
    {
        // Shows the bonus panel in its finished state and offers take or risk. Auto spin is
        // switched off because the win must be handled by the player.
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);

        m_BonusSpinCount = 0;
        TakeButton.gameObject.SetActive(true);
        RiskButton.gameObject.SetActive(true);
        AutoButton.gameObject.SetActive(false);
        StopAutoButton.gameObject.SetActive(false);
    }

    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves the state and returns the wait before the next bonus step, which is currently 0
    /// seconds.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();

        return 0;
    }

    private void OnBonusEffectFinished()
    {
        if (m_BonusSpinCount <= 0)
            FinishBonusGame();
        else
            StartSpin();
    }

    #region Taked Effect
    /// <summary>
    /// Enables take and risk and starts the blinking loop that waits for the player's choice.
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
        if (!m_IsWaitingEnabled)
            return;

        // Each cycle of PlayWaitingEffectTime seconds schedules four sprite swaps. With 2 seconds
        // they come at 0, 0.5, 1.0 and 1.5 seconds and alternate between highlighting take and
        // highlighting risk. The method then reschedules itself.
        float time = 0.0f;
        int count = 4;
        for (int i = 0; i < count; i++)
        {
            time = PlayWaitingEffectTime / count * i;
            bool IsTakeEnabled = i % 2 == 0;
            StartCoroutine(DelayAction(time, () => SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled)));
        }

        m_Audio.PlayOneShot(WaitingTakeWon);
        m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => { PlayWaitingEffect(); }));
    }

    private void StopWaitingEfect()
    {
        // The sprites are reset while m_IsWaitingEnabled is still true, because
        // SetTakeRiskButtonSprite ignores calls once it is false. Swaps already scheduled for the
        // cycle are not stopped, but they are ignored for the same reason.
        SetTakeRiskButtonSprite(true,true);
        if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
        m_IsWaitingEnabled = false;
    }

    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled,bool _IsRiskEnabled)
    {
        if (m_IsWaitingEnabled)
        {
            TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
            RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }
    #endregion

    public override void SavePlayerStates()
    {
        // Outside a tournament the bonus state goes to ObscuredPrefs and the credits, lines, bet
        // and win go through the user manager. In a tournament all of it is handed to the
        // tournament object instead.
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
        // In a tournament, credits start at DefaultCredits and the bet index at 0, and the bet,
        // pending win, bonus state and tournament progress come from the current tournament.
        // Otherwise each missing key falls back to its default.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
            // The line count always starts at the user manager's maximum, whatever was saved.
            // CheckCredits may lower it later.
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData tournament = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = tournament.m_Bet;
            m_WinSum = tournament.m_WinSum;
            m_IsBonusGameActive = tournament.m_IsBonusGameActive;
            m_BonusIconType = tournament.m_BonusIconType;
            m_BonusSpinCount = tournament.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(tournament.m_ID, tournament.m_Score, tournament.m_SpinCount, tournament.m_TimeLeft);
            
        }
    }

    private void TryShowVideoAds()
    {
        // A video ad is offered only once after a bonus game. The flag is cleared before the ad is
        // shown.
        if (m_WasBonusGamePlaing)
        {
            m_WasBonusGamePlaing = false;
            if (m_AdsSystem != null)
                m_AdsSystem.ShowVideo();
        }
    }
    /// <summary>
    /// Debounces the buttons by accepting a press only if ButtonDisabledTime (0.3 s) has passed
    /// since the last accepted one. Each accepted press restarts the wait.
    /// </summary>
    private bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
            return false;
        m_ButtonDisabledTimeout = 0;
        return true;
    }

    private void SetTournamentsWin(int _Win)
    {
        if (m_IsTournamentActive)
            m_TournamentGame.SetWin(_Win);
    }

    private void AddTournamentsScore(int _Score)
    {
        if (m_IsTournamentActive)
            m_TournamentGame.AddScore(_Score);
    }

    /// <summary>
    /// Returns false and ends the game when a tournament cannot continue. During a bonus game the
    /// check is skipped, so the free spins are always played.
    /// </summary>
    private bool CheckTournamentsGame()
    {
        if (m_IsTournamentActive && !m_IsBonusGameActive)
        {
            if (!m_TournamentGame.CanContinueGame())
            {
                m_IsAutoSpin = false;
                GameOver();
                return false;
            }
        }

        return true;
    }

    public override void OnTournamentTimeFinushed()
    {
        // Handles the end of the tournament time only when the machine is idle. The won line index
        // is reset to 0 at the end of each pass, so the first test passes only while the won line
        // list is empty.
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
