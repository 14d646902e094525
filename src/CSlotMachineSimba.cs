/*
 * Runs a 243-ways slot machine scene in Unity. The 243 pay lines built here cover every choice of
 * one of three rows on each of five reels. A spin starts in StartSpin and moves forward only
 * through the reels' callbacks: OnSymbolFinished fires as each symbol lands and OnSymbolStopped as
 * each one stops. When the last symbol stops, CheckPayLines scores the grid and the Update-timed
 * HideWonEffect cycle decides between a bonus round, an auto respin, or waiting for Take or Risk.
 * Credits, bet index, pending win and bonus state sit in ObscuredInt and ObscuredBool fields, and
 * SavePlayerStates writes them out after each change. Start must load that state before Init runs,
 * because Init resumes a saved bonus round or credits a saved win.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineSimba : CSlotMachineBase
{
    /// <summary>
    /// Number of line labels stacked per row on each side; the label offset methods divide
    /// CellSize.y by it, so with 1.28 each label step is 0.256 units.
    /// </summary>
    public static int LabelOnSymbol = 5;
    public int DefaultCredits = 1000;
    public int LinesLevel = 5;
    public ECheckPayLinesType CheckType;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    public int DefaultBetIndex;
    /// <summary>
    /// Bounds for the random extra offset each reel gets per spin and at setup. Start overwrites
    /// both from UserManager. UnityEngine.Random.Range excludes the upper int bound, so the
    /// defaults give -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent chance, per reel and per bonus spin, that a scatter may land. StartSpin rolls 0 to
    /// 99, and only rolls below this value keep the reel's offset, so 2 means 2 in 100.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    public float ReelDelayTime = 0.4f;
    public float ShowStopSpinButtonTimeOut = 1.6f;
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1f;
    /// <summary>
    /// Matched runs longer than this and shorter than ExtraWonEffectIconCount use the middle win
    /// clip; runs of ExtraWonEffectIconCount or more use the long clip, WT_EXTRA and
    /// ExtraWonEffectTime.
    /// </summary>
    private int ShortWonEffectIconCount = 2;
    private int ExtraWonEffectIconCount = 5;
    /// <summary>
    /// Minimum seconds between accepted clicks; IsButtonClickEnabled compares
    /// m_ButtonDisabledTimeout against it.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    private float WonEffectShowSecondTime = 1f;
    /// <summary>
    /// True during the first pass through the won lines, when each line is shown for its own show
    /// time. Later passes use WonEffectShowSecondTime, and the Take/Risk blinking starts when the
    /// first pass ends.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;
    private ObscuredBool m_IsBonusGameActive = false;
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;
    private float PlayWaitingEffectTime = 2f;
    /// <summary>
    /// Chooses how symbols are dimmed: SetGreyscaleIconMode acts only for ET_Grayscale, and
    /// SetDarkColor darkens symbols only for ET_DarkColor.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
    /// <summary>
    /// World size of one cell: x is the reel spacing and y the row spacing, used by CoordToPos and
    /// the label offsets.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.28f);
    public CReelSimba[] BaseReel;
    public CReelSimba[] BonusReel;
    public CPayLine PayLineBase;
    public GameObject PayLinesConfigGameObject;
    public CPayLineConfig PayLinesConfig;
    public CLineColorsSimba LineColorsSimba;
    public CMenuInfo m_MenuInfo;
    public Image BaseUIPanelImage;
    public Text LinesText;
    public Text LinesLevelText;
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
    public Button DecLinesLevelButton;
    public Button IncLinesLevelButton;
    public Button TakeButton;
    public Button SpinButton;
    public Button StopSpinButton;
    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;
    /// <summary>
    /// Per-line bet values chosen by m_BetLineIndex outside tournaments; the charge per spin is the
    /// chosen value times GetLinesLevelCoefValue.
    /// </summary>
    public int[] BetLineConfig;
    public CBonusGameSimba m_BonusGame;
    public CRiskGameSimba m_RiskGame;
    
    //PIN
    public Transform RootDisableCells;
    public GameObject DisableCellPrefab;
    /// <summary>
    /// Overlays made by ShowDisableCells for cells outside the active ways; all are destroyed and
    /// rebuilt on each level change.
    /// </summary>
    private List<GameObject> DisableCellList;

    public GameObject WinWaysRoot;
    public GameObject WinWaysSprite;
    public GameObject WinWaysSpriteMax;
    public GameObject WinWays3Sprite;
    public GameObject WinWays9Sprite;
    public GameObject WinWays27Sprite;
    public GameObject WinWays81Sprite;
    public GameObject WinWays243Sprite;

    public GameObject WinWaysRoot_2;
    public GameObject WinWaysSprite_2;
    public GameObject WinWaysSpriteMax_2;
    public GameObject WinWays3Sprite_2;
    public GameObject WinWays9Sprite_2;
    public GameObject WinWays27Sprite_2;
    public GameObject WinWays81Sprite_2;
    public GameObject WinWays243Sprite_2;

    //SOUND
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

    //BONUS_GAME
    public AudioClip WaitingTakeWon;

    /// <summary>
    /// The active reel set, pointing at either m_Reels_Base or m_Reels_Bonus; SetCurrentReel
    /// switches it.
    /// </summary>
    private CReelSimba[] m_Reels;
    private CReelSimba[] m_Reels_Base;
    private CReelSimba[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Landed symbol per [reel, row], filled by OnSymbolFinished and read by CheckPayLines and the
    /// effect methods; entries stay null until the first spin lands.
    /// </summary>
    private CSymbolSimba[,] m_Symbols;
    /// <summary>
    /// Symbols still moving in this spin: StartSpin adds each reel's count and OnSymbolStopped
    /// subtracts one per stop, so zero or below means the reels are idle.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Symbols landed so far on each reel in this spin; a reel counts as stopped when its entry
    /// reaches SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;
    /// <summary>
    /// Per-row counters of labels already placed on each side, used to fan new labels around the
    /// row centre.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    private List<CWonLineSimba> m_WonLines;
    /// <summary>
    /// Index into m_WonLines of the entry whose effect is showing; it reaches the list count only
    /// when no wins are pending.
    /// </summary>
    private int m_WonLinesIndex;
    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Seconds since the last accepted click; Update grows it only until it reaches
    /// ButtonDisabledTime.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    private float m_WonEffectTime;
    private float m_EffectTimeout;
    /// <summary>
    /// Set when a manual base-game spin starts; Update shows StopSpinButton once
    /// m_ShowStopSpinButtonTime passes ShowStopSpinButtonTimeOut.
    /// </summary>
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    private int m_ScatterCount;
    /// <summary>
    /// Allows the two-scatter spin extension in OnSymbolFinished; StartSpin sets it and StopSpin
    /// clears it, so a player stop rules the extension out.
    /// </summary>
    private bool m_CanContinueSpin;
    private bool m_IsWaitingEnabled;
    /// <summary>
    /// Handle of the coroutine that reschedules PlayWaitingEffect, kept so StopWaitingEfect can
    /// cancel it.
    /// </summary>
    private Coroutine m_WaitingEffect;

    public GameObject BonusBackgroundGroup;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    public CAdsSystem m_AdsSystem;
    public float MinusDelayAfterSpin;

    public GameObject DebugPanel;
    public ObscuredBool m_IsTournamentActive = false;
    public CTournamentGame m_TournamentGame;
    /// <summary>
    /// Fixed per-line bet used in tournaments instead of BetLineConfig; LoadPlayerStates replaces
    /// it with the tournament's bet.
    /// </summary>
    private int m_TournamentBet = 10;

    /// <summary>
    /// Holds the overlay being built in CreateDisableCell; it is set back to null after each use.
    /// </summary>
    private GameObject Instance;

    /// <summary>
    /// The crypto key is set before LoadPlayerStates because saved values are read through
    /// ObscuredPrefs, and state is loaded before Init. The frame rate is held at 10 here and raised
    /// to 40 at the end of Init.
    /// </summary>
    private void Start()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
        // m_Audio plays spin, stop, win and risk clips; m_BonusBackAudio is paused while win
        // effects run in a bonus round and resumed after them.
        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;
        ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
        LoadPlayerStates();
        Init();
    }

    /// <summary>
    /// Pay lines and reels are built before the bonus, risk, tournament and menu objects get this
    /// instance. A resumed bonus spin starts before m_WonLines and DisableCellList are created,
    /// which is why HideAllWonEffects allows a null m_WonLines.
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
        WinWaysRoot.SetActive(!m_IsTournamentActive);
        WinWaysRoot_2.SetActive(!m_IsTournamentActive);

        // A saved bonus round with spins left resumes at once with a new spin; a saved bonus flag
        // with zero spins is cleared and the base reels are shown.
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

        // A win left pending from an earlier session outside a bonus round is credited now, as if
        // Take were pressed. Example: saved credits 500 and win 60 give 560 and a win of 0.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }
        WinText.text = m_WinSum.ToString();

        CreditsText.text = m_Credits.ToString();
        BetText.text = (GetBet() * GetLinesLevelCoefValue()).ToString();
        BetLineText.text = GetBet().ToString();
        UpdateBetLineControls();
        m_WonLines = new List<CWonLineSimba>();
        DisableCellList = new List<GameObject>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    /// <summary>
    /// Drives three timers from frame time: the click debounce, the delayed reveal of the stop
    /// button during manual spins, and the per-entry win effect, whose expiry calls HideWonEffect
    /// to advance the cycle.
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
                m_ShowStopSpinButtonTime = 0f;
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

    /// <summary>
    /// Charges the stake, or in a bonus round uses up one free spin, then starts every reel with a
    /// random offset and totals how many symbols will report stopping. Example: bet 2 at lines
    /// level 3 takes 2 * 7 = 14 credits. In tournaments the charge is left to
    /// m_TournamentGame.Spin.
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
            if (m_IsTournamentActive)
            {
                m_TournamentGame.Spin();
            }
            else
            {
                 m_Credits -= GetBet() * GetLinesLevelCoefValue();
                 CreditsText.text = m_Credits.ToString();
                 m_WasBonusGamePlaing = false;
            }
        }
        
        SpinButton.interactable = false;
        // The stop button appears later, through Update, and only for manual base-game spins; the
        // auto button is shown so auto play can be switched on mid-spin.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0f;
            AutoButton.gameObject.SetActive(true);
        }
        m_SpinedSymbolsCount = 0;
        
        int reelsCount = m_Reels.Length;
        for (int i = 0; i < reelsCount; ++i)
        {
            // In right-to-left mode reels start from the highest index down. ReelDelayTime * i
            // staggers them by start order, so the first reel started has no delay.
            int reelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? reelsCount - 1 - i : i;
            int _RandomOffset = UnityEngine.Random.Range(RandMin, RandMax);

            // In bonus spins each reel rolls on its own; a roll at or above
            // ChanceGetScatterInBonusGame asks the reel for an offset that lands no scatter.
            if (m_IsBonusGameActive)
            {
                int _ChanceScaterToShow = UnityEngine.Random.Range(0, 100);
                if (_ChanceScaterToShow >= ChanceGetScatterInBonusGame)
                {
                    _RandomOffset = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(_RandomOffset);
                }
            }
            m_SpinedSymbolsCount += m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, _RandomOffset);
            // The landed counters are reset here; OnSymbolFinished compares them with SymbolsCount
            // to detect each reel stop.
            m_SpinedReels[i] = 0;
        }
        UpdateBetLineControls();
        // Saving here stores the charged credits and the reduced bonus spin count before the
        // result is known.
        SavePlayerStates();
        if (m_IsBonusGameActive == false)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops all reels early and clears m_CanContinueSpin, so scatters landing during the stop do
    /// not start the extended spin. Scoring still follows through OnSymbolStopped.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach (CReelSimba reel in m_Reels)
        {
            reel.StopSpin();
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
        return CSlotMachineBase.ReelsCount;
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
    /// In tournaments the index is ignored and the fixed m_TournamentBet is returned.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (m_IsTournamentActive == false)
        {
            return BetLineConfig[BetIndex];
        }
        return m_TournamentBet;
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeSimba _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeSimba GetBonusIconType()
    {
        return (ESymbolTypeSimba)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Each reel in both sets is set up with its slot index, reparented under this object and moved
    /// by a random offset so the first screen varies. SetCurrentReel then shows the set that
    /// matches the loaded bonus state.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelSimba[CSlotMachineBase.ReelsCount];
        m_Reels_Bonus = new CReelSimba[CSlotMachineBase.ReelsCount];
        m_SpinedReels = new int[CSlotMachineBase.ReelsCount];
        for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
        {
            CReelSimba reel = BaseReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(this.transform);
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels_Base[i] = reel;
        }

        for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
        {
            CReelSimba reel = BonusReel[i];
            reel.Init(this, i);
            reel.GetComponent<Transform>().SetParent(this.transform);
            reel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels_Bonus[i] = reel;
        }
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Points m_Reels at one set and shows that set's symbol objects while hiding the other's, so
    /// only one grid is visible and spun.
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

    /// <summary>
    /// Visibility is switched per symbol object; the reel objects themselves stay active.
    /// </summary>
    private void SetVisibleStatusReel(CReelSimba[] ReelList, bool IsVisible)
    {
        foreach (var reel in ReelList)
        {
            foreach (var symbol in reel.m_Symbols)
            {
                symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Maps a loop value to a row: 0 gives row 1, 1 gives row 0, and 2 or any other value gives row
    /// 2. Because 0 comes first in each loop, reels not yet varied stay on row 1 in the early
    /// lines.
    /// </summary>
    private int GteCorrect(int OriginY)
    {
        switch (OriginY)
        {
            case 0:
                {
                    return 1;
                }
            case 1:
                {
                    return 0;
                }
            case 2:
                {
                    return 2;
                }
        }
        return 2;
    }

    /// <summary>
    /// Writes 243 lines into a flat cell mask, where line n, reel r and row y sit at n * ReelsCount
    /// * SymbolsCount + r + y * ReelsCount. The innermost loop varies reel 0, so the first 3^k
    /// lines are all row choices on reels 0 to k-1 with the rest on row 1. SetActiveLinesLevel
    /// relies on this by activating the first 3, 9, 27, 81 or 243 lines.
    /// </summary>
    private void InitPayLines()
    {
        PayLinesConfig = PayLinesConfigGameObject.AddComponent<CPayLineConfig>();
        PayLinesConfig.LeftLabelX = -3.7f;
        PayLinesConfig.RighLabelX = 3.7f;
        PayLinesConfig.LinesCount = 243;
        PayLinesConfig.CurrentMaxLinesCount = 243;
        PayLinesConfig.m_ScatterColor = LineColorsSimba.ScatterColor;

        int __LineIndex = 0;
        int __LineColorIndex = 0;

        for (int I_1 = 0; I_1 <= 2; ++I_1)
        {
            for (int I_2 = 0; I_2 <= 2; ++I_2)
            {
                for (int I_3 = 0; I_3 <= 2; ++I_3)
                {
                    for (int I_4 = 0; I_4 <= 2; ++I_4)
                    {
                        for (int I_5 = 0; I_5 <= 2; ++I_5)
                        {
                            int ReelIndex = 4;
                            int gg = GteCorrect(I_1);
                            int k = __LineIndex * CSlotMachineBase.ReelsCount * CSlotMachineBase.SymbolsCount + (ReelIndex + (gg) * CSlotMachineBase.ReelsCount);
                            PayLinesConfig.m_Cells[k] = true;

                            ReelIndex = 3;
                            gg = GteCorrect(I_2);
                            k = __LineIndex * CSlotMachineBase.ReelsCount * CSlotMachineBase.SymbolsCount + (ReelIndex + (gg) * CSlotMachineBase.ReelsCount);
                            PayLinesConfig.m_Cells[k] = true;

                            ReelIndex = 2;
                            gg = GteCorrect(I_3);
                            k = __LineIndex * CSlotMachineBase.ReelsCount * CSlotMachineBase.SymbolsCount + (ReelIndex + (gg) * CSlotMachineBase.ReelsCount);
                            PayLinesConfig.m_Cells[k] = true;

                            ReelIndex = 1;
                            gg = GteCorrect(I_4);
                            k = __LineIndex * CSlotMachineBase.ReelsCount * CSlotMachineBase.SymbolsCount + (ReelIndex + (gg) * CSlotMachineBase.ReelsCount);
                            PayLinesConfig.m_Cells[k] = true;

                            ReelIndex = 0;
                            gg = GteCorrect(I_5);
                            k = __LineIndex * CSlotMachineBase.ReelsCount * CSlotMachineBase.SymbolsCount + (ReelIndex + (gg) * CSlotMachineBase.ReelsCount);
                            PayLinesConfig.m_Cells[k] = true;

                            // Colours cycle through LineColorsSimba.LineColors and wrap to the
                            // first entry when the list runs out.
                            PayLinesConfig.m_Colors[__LineIndex] = LineColorsSimba.LineColors[__LineColorIndex];

                            ++__LineIndex;
                            ++__LineColorIndex;
                            if (__LineColorIndex >= LineColorsSimba.LineColors.Length)
                            {
                                __LineColorIndex = 0;
                            }
                        }
                    }
                }
            }
        }

        Debug.Log("_LineIndex=" + __LineIndex);

        // Label counters start at zero for each row; see GetLeftLabelPositionYOffset.
        m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        for (int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int linesCount = 243;
        m_PayLines = new CPayLine[linesCount];
        // One CPayLine object per line, created with the same index as in PayLinesConfig, so
        // m_PayLines[i] and PayLinesConfig.GetLineCells(i) describe the same path.
        for (int i = 0; i < linesCount; ++i)
        {
            CPayLine payLine = (CPayLine)GameObject.Instantiate(PayLineBase);
            payLine.Init(this, i, linesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX,
                PayLinesConfig.RighLabelX);

            payLine.GetComponent<Transform>().SetParent(this.transform);
            m_PayLines[i] = payLine;
        }
    }

    /// <summary>
    /// Takes a 1-based line number, so 1 returns the cells of m_PayLines[0].
    /// </summary>
    public Vector2[] GetLineCells(int _LineIndex)
    {
        CPayLine payLine = m_PayLines[_LineIndex - 1];
        return payLine.Cells;
    }

    /// <summary>
    /// A scatter win gets its own CPayLine, built from the scattered cells in the scatter colour;
    /// it is not added to m_PayLines.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine payLine = (CPayLine)GameObject.Instantiate(PayLineBase);
        payLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX,
            PayLinesConfig.RighLabelX, true, true);

        payLine.GetComponent<Transform>().SetParent(this.transform);
        return payLine;
    }

    /// <summary>
    /// Only allocates the grid; its entries stay null until symbols land, and the null checks in
    /// HideAllWonEffects and SetGreyscaleIconMode allow for that.
    /// </summary>
    private void InitSymbols()
    {
        m_Symbols = new CSymbolSimba[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
    }

    /// <summary>
    /// Called as each symbol lands; symbol indices outside 0 to SymbolsCount - 1 are ignored. It
    /// records the symbol and counts scatters across the whole spin. When a reel's last symbol
    /// arrives, it plays the stop or scatter clip and may extend the reels still turning.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolSimba _Symbol)
    {
        if (_SymbolIndex >= 0 && _SymbolIndex < CSlotMachineBase.SymbolsCount)
        {
            m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
            ++m_SpinedReels[_ReelIndex];
            if (_Symbol.GetSymbolType() == ESymbolTypeSimba.ST_SCATTER)
            {
                ++m_ScatterCount;
            }

            int reelsCount = m_Reels.Length;

            if (m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
            {
                bool _IsHaveScatter = false;
                for (int i = 0; i < CSlotMachineBase.SymbolsCount; ++i)
                {
                    if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeSimba.ST_SCATTER)
                    {
                        _IsHaveScatter = true;
                        break;
                    }
                }

                // reelsLeft counts the reels that stop after this one. Left to right with 5 reels,
                // reel 1 leaves 3; right to left, reel 1 leaves 1.
                int reelsLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex : reelsCount - (_ReelIndex + 1);
                // The scatter clip plays only if this reel holds a scatter and enough reels remain
                // to reach three. Example: two scatters so far with two reels left gives 4 >= 3,
                // so Scatters[1] plays.
                AudioClip _Sound = _IsHaveScatter && m_ScatterCount + reelsLeft >= 3 ? Scatters[m_ScatterCount - 1] : ReelStop;
                m_Audio.PlayOneShot(_Sound);
                // Once two scatters have landed, and unless the player pressed stop, every reel
                // still to stop keeps spinning, each one longer than the last. With
                // ScatterSpinTime 1.5 the times are 1.5, 2.25, 3.0 and 3.75. The flag is cleared
                // so this happens at most once per spin.
                if (m_CanContinueSpin && m_ScatterCount >= 2 && reelsLeft > 0)
                {
                    // After the stop or scatter clip ends, the spin loop is replaced by the bonus
                    // spin clip for the extended reels.
                    StartCoroutine(DelayAction(_Sound.length, delegate { m_Audio.Stop(); m_Audio.PlayOneShot(ReelSpinBonus); }));
                    float _UsingSpinTime = ScatterSpinTime;
                    for (int i = 1; i <= reelsLeft; ++i)
                    {
                        {
                            m_Reels[CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(_UsingSpinTime, ScatterSpinSpeed);
                            _UsingSpinTime += ScatterSpinTime / 2f;
                        }
                    }
                    m_CanContinueSpin = false;
                }
            }
        }
    }

    /// <summary>
    /// Counts down the symbols still moving. When the last one stops, pay lines are checked after
    /// the reel stop clip's length minus MinusDelayAfterSpin, and the stop button is hidden at the
    /// same moment.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolSimba _Symbol)
    {
        --m_SpinedSymbolsCount;
        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();
            StartCoroutine(DelayAction(ReelStop.length - MinusDelayAfterSpin, delegate { CheckPayLines(); StopSpinButton.gameObject.SetActive(false); m_CanShowStopSpinButton = false; }));
        }
    }

    /// <summary>
    /// Resumes play after the bonus panel closes. A finished round sets m_WasBonusGamePlaing for
    /// the video in TryShowVideoAds, clears the bonus symbol and waits for Take or Risk. Otherwise
    /// the next free spin starts, delayed by CheckBonusGameIcon when the first argument is true.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool _IsBonusGameStarted = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeSimba.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (_IsBonusGameStarted)
        {
            float __BonusIconTimeout = CheckBonusGameIcon();
            StartCoroutine(DelayAction(__BonusIconTimeout, delegate { StartSpin(); }));
        }
        else
        {
            StartSpin();
        }
    }

    /// <summary>
    /// While a card choice is pending, Take and Risk are both blocked; OnRiskGameFinished unblocks
    /// them.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// Applies the gamble to the pending win: a loss sets it to zero and offers only the close
    /// button, a dead heat keeps it, and any other result doubles it, so 40 becomes 80. Each change
    /// is saved and passed to the tournament game.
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
    /// After the risk panel hides, bet controls are refreshed and a tournament that cannot continue
    /// ends.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// The scene changes only after ExitTimeout seconds, which gives the BackClose clip started
    /// just before it time to play; ads are shut down before the load.
    /// </summary>
    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, delegate {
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
        StartCoroutine(DelayAction(ExitTimeout, delegate {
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
        StartCoroutine(DelayAction(ExitTimeout, delegate {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }
            SceneManager.LoadScene("TournamentsMenu");
        }));
    }
    //PAY
    public void IncActivePayLines()
    {
        // The step methods change the current value by one; the setters reject debounced clicks
        // and out-of-range values, so a step past either end does nothing.
        SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }

    public void DecActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }

    public void IncActiveLinesLevel()
    {
        SetActiveLinesLevel(LinesLevel + 1);
    }

    public void DecActiveLinesLevel()
    {
        SetActiveLinesLevel(LinesLevel - 1);
    }

    public void IncBetLine()
    {
        SetBetLineIndex(m_BetLineIndex + 1);
    }

    public void DecBetLine()
    {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    //BONUS_GAME
    public void OnCheatBonusButtonClick()
    {
        // Grants five bonus spins and opens the bonus panel at once, hiding the tournament UI when
        // a round starts during a tournament. The flag is set after ShowPanel, so the panel
        // receives the state from before.
        m_BonusSpinCount = 5;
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
    /// Running win effects are hidden before the info menu opens, and its pay table is then synced
    /// with the current bet and level.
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
    /// Auto play takes effect when the current result is handled: CheckPayLines and HideWonEffect
    /// start the next spin while m_IsAutoSpin is set.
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
    /// Stopping auto while win effects run brings back Take, Risk and Spin, because CheckPayLines
    /// skips showing them during auto play.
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
    /// Take closes an open risk game first, stops the blinking, credits the win, and may show a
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
    /// Opening the risk game stops the effects and the blinking; Risk stays non-interactable until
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
    /// Both buttons are left hidden but interactable, so they are usable when the next win shows
    /// them.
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
    /// Adds the pending win to credits even when it is zero; only a positive win plays the clip,
    /// adds tournament score, clears the win and saves. Controls are then refreshed, and a
    /// tournament that cannot continue ends.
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

    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        UpdateBetLineControls();
        return true;
    }

    /// <summary>
    /// Locks every control, then shows the game over menu, or in a tournament ends it and shows the
    /// final score.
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
        DecLinesLevelButton.interactable = false;
        IncLinesLevelButton.interactable = false;

        TakeButton.interactable = false;

        SpinButton.interactable = false;
        StopSpinButton.interactable = false;

        m_ButtonsAudio.PlayOneShot(InfoClose);
        if(!m_IsTournamentActive)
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
    /// Accepts 1 to m_PayLines.Length lines: hides the lines active before, then shows the first
    /// _Count lines, refreshes controls and saves.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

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

    /// <summary>
    /// Levels 1 to 5 map to 3, 9, 27, 81 and 243 active ways, the first 3^level lines built by
    /// InitPayLines, and the overlays are rebuilt to match. Unlike the other setters, this one does
    /// not save.
    /// </summary>
    private void SetActiveLinesLevel(int _Count)
    {
        if (IsButtonClickEnabled() && _Count >= 1 && _Count <= 5)
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

            LinesLevel = _Count;
            if (LinesLevel == 1)
                m_ActivePayLinesCount = 3;
            else if (LinesLevel == 2)
                m_ActivePayLinesCount = 9;
            else if (LinesLevel == 3)
                m_ActivePayLinesCount = 27;
            else if (LinesLevel == 4)
                m_ActivePayLinesCount = 81;
            else
                m_ActivePayLinesCount = 243;

            UpdateBetLineControls();
            ShowDisableCells();
            TryUpdateMenuInfo();

            m_ButtonsAudio.PlayOneShot(Lines);
        }
    }

    /// <summary>
    /// The index must lie within BetLineConfig; the displayed stake updates through
    /// UpdateBetLineControls.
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
    /// Refreshes the stake, line and level texts. Each change button is enabled only when a step in
    /// its direction is possible and the machine is idle: no auto play, bonus or risk game, no
    /// effects, no reels moving and no uncollected win. Lines past the active count are hidden.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * GetLinesLevelCoefValue()).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        LinesLevelText.text = GetLinesLevelCoefValue().ToString();
        BetLineText.text = GetBet().ToString();

        bool _IsLinesCountInc = true;
        bool _IsBetIndexInc = m_BetLineIndex < BetLineConfig.Length - 1;

        bool _IsSpinEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = _IsLinesCountInc && _IsSpinEnabled;
        IncBetLineButton.interactable = _IsBetIndexInc && _IsSpinEnabled;

        DecLinesButton.interactable = m_ActivePayLinesCount > 1 && _IsSpinEnabled;
        DecBetLineButton.interactable = m_BetLineIndex > 0 && _IsSpinEnabled;

        DecLinesLevelButton.interactable = LinesLevel > 1 && _IsSpinEnabled;
        IncLinesLevelButton.interactable = LinesLevel < 5 && _IsSpinEnabled;

        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Hidden in tournaments; hiding also clears every drawn line.
    /// </summary>
    private void SetBaseGameControlsVisible(bool _IsVisible)
    {
        BaseUIPanelImage.gameObject.SetActive(_IsVisible);

        LinesText.gameObject.SetActive(_IsVisible);
        LinesLevelText.gameObject.SetActive(_IsVisible);
        BetText.gameObject.SetActive(_IsVisible);
        BetLineText.gameObject.SetActive(_IsVisible);
        CreditsText.gameObject.SetActive(_IsVisible);
        WinText.gameObject.SetActive(_IsVisible);
        DecBetLineButton.gameObject.SetActive(_IsVisible);
        IncBetLineButton.gameObject.SetActive(_IsVisible);
        DecLinesButton.gameObject.SetActive(_IsVisible);
        IncLinesButton.gameObject.SetActive(_IsVisible);
        DecLinesLevelButton.gameObject.SetActive(_IsVisible);
        IncLinesLevelButton.gameObject.SetActive(_IsVisible);

        if (!_IsVisible)
        {
            for (int i = 0; i < m_PayLines.Length; ++i)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    /// <summary>
    /// The pay table updates only while the info menu is shown; OnInfoButtonClick syncs it when the
    /// menu opens.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), GetLinesLevelCoefValue());
        }
    }
    //PAY
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        // Centres the grid on the origin. ReelsCount / 2 and SymbolsCount / 2 are integer
        // divisions, so with 5 reels and 3 rows cell (0, 0) maps to (-2 * 1.4, -1 * 1.28) = (-2.8,
        // -1.28).
        return new Vector2((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x,
            (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call for a row returns the next slot in a fan around the row centre and advances that
    /// row's counter. Odd counters become -n - 1 before halving, so calls give 0, -1, +1, -2, +2
    /// steps of CellSize.y / LabelOnSymbol, such as 0, -0.256 and 0.256.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float _CellY = CellSize.y / LabelOnSymbol;
        int _Index = m_LeftLabelPositionYOffsets[_SymbolIndex];
        ++m_LeftLabelPositionYOffsets[_SymbolIndex];
        if (_Index % 2 != 0)
        {
            _Index = -_Index - 1;
        }

        // _Index / 2 is integer division done before the float multiply, so counter 3 gives -4 / 2
        // = -2 steps.
        return _Index / 2 * _CellY;
    }

    /// <summary>
    /// Same fan as the left side, kept with its own counters.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float _CellY = CellSize.y / LabelOnSymbol;
        int _Index = m_RightLabelPositionYOffsets[_SymbolIndex];
        ++m_RightLabelPositionYOffsets[_SymbolIndex];
        if (_Index % 2 != 0)
        {
            _Index = _Index * -1 - 1;
        }

        return _Index / 2 * _CellY;
    }

    /// <summary>
    /// Scores the landed grid. Each active way is walked from its first reel in CheckType order,
    /// matched runs become won lines, scatters anywhere on the grid add one more entry, and the
    /// total goes into the pending win. The result then decides the next step: win effects, the
    /// next bonus spin, or in auto play an immediate take and respin.
    /// </summary>
    private void CheckPayLines()
    {
        // Every win in a bonus round, line and scatter alike, is multiplied by 3.
        int _BonusGameMultipyer = IsBonusGameActive() ? 3 : 1;
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();
        for (int i = 0; i < m_ActivePayLinesCount; ++i)
        {
            List<int> _OutLineCells = new List<int>();
            List<CSymbolSimba> _Symbols = new List<CSymbolSimba>();
            List<int> _Wilds = new List<int>();
            List<CSymbolSimba> _WildsSymbols = new List<CSymbolSimba>();

            Vector2[] _Cells = PayLinesConfig.GetLineCells(i);
            int _OutLineIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _Cells.Length - 1 : 0;
            
            bool _IsHaveWild = false;
            CSymbolSimba _CheckSymbol = m_Symbols[(int)_Cells[_OutLineIndex].x, (int)_Cells[_OutLineIndex].y];
            ESymbolTypeSimba _CheckSymbolType = _CheckSymbol.GetSymbolType();
            // A leading wild stores (ESymbolTypeSimba)(-1) as the type to match; the first
            // accepted non-wild replaces it.
            ESymbolTypeSimba _WildUsingSymbolType = _CheckSymbolType != ESymbolTypeSimba.ST_WILD ? _CheckSymbolType : (ESymbolTypeSimba)(-1);
            _OutLineCells.Add(_OutLineIndex);
            _Symbols.Add(_CheckSymbol);
            if (_CheckSymbolType == ESymbolTypeSimba.ST_WILD)
            {
                _Wilds.Add(_OutLineIndex);
                _WildsSymbols.Add(_CheckSymbol);
                _IsHaveWild = true;
            }


            for (int j = 1; j < _Cells.Length; ++j)
            {
                int _Index = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _OutLineIndex - j : j;
                CSymbolSimba _Symbol = m_Symbols[(int)_Cells[_Index].x, (int)_Cells[_Index].y];
                ESymbolTypeSimba _SymbolType = _Symbol.GetSymbolType();
                // The run ends at any scatter, at once when the first symbol is a scatter, and at
                // a non-wild that differs from the type being matched. Example: A, wild, A, B
                // stops at B with a run of 3 matched as A.
                if (_SymbolType == ESymbolTypeSimba.ST_SCATTER || 
                    _WildUsingSymbolType == ESymbolTypeSimba.ST_SCATTER ||
                    (_WildUsingSymbolType != ESymbolTypeSimba.ST_INVALID && _WildUsingSymbolType != _SymbolType && _SymbolType != ESymbolTypeSimba.ST_WILD))
                {
                    break;
                }

                // The last non-wild in the run becomes _CheckSymbol, whose cost and minimum size
                // decide the win.
                if (_SymbolType != ESymbolTypeSimba.ST_WILD)
                {
                    _WildUsingSymbolType = _SymbolType;
                    _CheckSymbol = _Symbol;
                }
                else
                {
                    _IsHaveWild = true;
                }

                _OutLineCells.Add(_Index);
                _Symbols.Add(_Symbol);

                // _Wilds keeps entries only while every matched cell so far is a wild; the first
                // non-wild clears it, so it ends non-empty only for all-wild runs.
                if(_Wilds.Count == j && _SymbolType == ESymbolTypeSimba.ST_WILD)
                {
                    _Wilds.Add(_Index);
                    _WildsSymbols.Add(_Symbol);
                }
                else
                {
                    _Wilds.Clear();
                    _WildsSymbols.Clear();
                }
            }
            int _OutLinesCount = _OutLineCells.Count;
            int _MinSize = _CheckSymbol.GetMinSize();
            int _WildsLinesCount = _Wilds.Count;
            int _WildsReelCount = GetReelsCount();
            if(_WildsLinesCount != 0)
            {
                _WildsReelCount = _WildsSymbols[0].GetMinSize();
            }

            // A run pays if it reaches the matched symbol's minimum size, or if it is all wilds
            // and reaches the wild's minimum size. With no wild run, the second test compares 0
            // with the reel count.
            if (_OutLinesCount >= _MinSize || _WildsLinesCount >= _WildsReelCount)
            {
                int _IsH = _IsHaveWild ? 1 : 1;
                // Line wins use the per-line bet without the lines level coefficient, unlike
                // scatter wins. Example: cost 20 and bet 2 in a bonus round give 20 * 2 * 3 = 120.
                int _ScoreValue = _CheckSymbol.GetCost(_OutLinesCount) * GetBet() * _IsH * _BonusGameMultipyer;
                float _WonTime = WonEffectTime;
                EWonType _WonType = EWonType.WT_BASE;
                // Clip lists are indexed by symbol type, so each list needs an entry for every
                // type that can win; runs up to ShortWonEffectIconCount keep the short clip.
                AudioClip _Sound = IconsWonShort[(int)_CheckSymbol.GetSymbolType()];
                if (_OutLinesCount > ShortWonEffectIconCount && _OutLinesCount < ExtraWonEffectIconCount)
                {
                    _WonTime = WonEffectTime;
                    _WonType = EWonType.WT_BASE;
                    _Sound = IconsWonMiddle[(int)_CheckSymbol.GetSymbolType()];
                }
                else if (_OutLinesCount >= ExtraWonEffectIconCount)
                {
                    _WonTime = ExtraWonEffectTime;
                    _WonType = EWonType.WT_EXTRA;
                    _Sound = IconsWonLong[(int)_CheckSymbol.GetSymbolType()];
                }
                // Ways that share a matched prefix would repeat the same win, so the new line goes
                // through a duplicate check instead of being appended.
                AddToWonLinesWithCheckDublicate(_ScoreValue, m_PayLines[i], _OutLineCells, _Symbols, _WonTime, _WonType, m_Audio, _Sound, _CheckSymbolType);
            }
        }
        // Grays the grid only when no line won.
        SetGreyscaleIconMode();

        foreach (CWonLineSimba _WonLine in m_WonLines)
        {
            m_WinSum += _WonLine.m_ScoreValue;
            foreach (CSymbolSimba _Symbol in _WonLine.m_Symbols)
            {
                _Symbol.ShowWonEffect(_WonLine.m_WonType);
            }
        }

        // Scatters count anywhere on the grid, not along lines; _ScatterIndex ends as the scatter
        // count and also numbers the cells of the scatter line.
        List<Vector2> _ScatterCells = new List<Vector2>();
        List<int> _OutScatterLineCells = new List<int>();
        List<CSymbolSimba> _ScatterSymbols = new List<CSymbolSimba>();
        int _ScatterIndex = 0;
        for (int i = 0; i < CSlotMachineBase.ReelsCount; ++i)
        {
            for (int j = 0; j < CSlotMachineBase.SymbolsCount; ++j)
            {
                CSymbolSimba _Symbol = m_Symbols[i, j];
                if (_Symbol.GetSymbolType() == ESymbolTypeSimba.ST_SCATTER)
                {
                    _ScatterCells.Add(new Vector2(i, j));
                    _ScatterSymbols.Add(_Symbol);
                    _OutScatterLineCells.Add(_ScatterIndex++);
                }
            }
        }

        // Scatter pay also uses the lines level coefficient. Example: a cost of 5 for three
        // scatters with bet 2 at level 5 gives 5 * 2 * 25 = 250, tripled in a bonus round.
        if (_ScatterSymbols.Count > 0 && _ScatterSymbols[0].GetMinSize() <= _ScatterIndex)
        {
            SetGreyscaleIconMode();
            CPayLine _ScatterLine = CreateScatterLine(_ScatterCells);
            int _ScoreValue = _ScatterSymbols[0].GetCost(_ScatterIndex) * GetBet() * GetLinesLevelCoefValue() * _BonusGameMultipyer;
            AudioClip _Sound = _ScatterIndex < 3 ? IconsWonScatter : IconsWonScatterLong;
            // Three or more scatters make a WT_SCATTER entry and block Take and Risk. Fewer make
            // an ordinary entry with base effects on each scatter. Either way the entry is
            // appended after all line wins, so HideWonEffect inspects it last when the cycle ends.
            if (_ScatterIndex >= 3)
            {
                m_WonLines.Add(new CWonLineSimba(_ScoreValue, _ScatterLine, _OutScatterLineCells, _ScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, _Sound, ESymbolTypeSimba.ST_SCATTER));
                TakeButton.interactable = false;
                RiskButton.interactable = false;
            }
            else
            {
                m_WonLines.Add(
                    new CWonLineSimba(_ScoreValue, _ScatterLine, _OutScatterLineCells, _ScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, _Sound, ESymbolTypeSimba.ST_SCATTER));
                foreach (CSymbolSimba _Symbol in _ScatterSymbols)
                {
                    _Symbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }
            m_WinSum += _ScoreValue;
        }
        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no wins, CheckTournamentsGame may end a tournament through GameOver, and then
        // nothing more runs.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        // A manual spin re-enables Spin and hides the auto button; in auto play the next spin is
        // scheduled below or by HideWonEffect.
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

            // Starts the effect cycle on its first pass; Update advances it through HideWonEffect.
            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();
        }
        else if (m_IsBonusGameActive)
        {
            // A losing bonus spin goes straight to OnBonusEffectFinished, which spins again or
            // ends the round.
            float _BonusIconTimeout = CheckBonusGameIcon();
            StartCoroutine(DelayAction(_BonusIconTimeout, delegate { OnBonusEffectFinished(); }));
        }
        else if (m_IsAutoSpin)
        {
            // A losing auto spin takes the zero win, which also refreshes controls, then respins
            // after AutoSpinTimeout.
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, delegate { StartSpin(); }));
        }
    }

    /// <summary>
    /// Keeps one entry per row path and matched type. Rows are compared position by position
    /// against each earlier win of the same type, over the shorter of the two runs. If the new run
    /// is at least as long and all rows agree, the earlier entry is overwritten; if it is shorter
    /// and agrees, it is dropped. Example: A on rows 1,1,1 then A on rows 1,1,1,0 leaves one
    /// four-cell entry.
    /// </summary>
    private void AddToWonLinesWithCheckDublicate(int _ScoreValue, CPayLine _PayLine, 
        List<int> _OutLineCells, List<CSymbolSimba> _Symbols, float _ShowTime, EWonType _WonType, AudioSource _Audio, AudioClip _WonClip, ESymbolTypeSimba CheckingSymbolType)
    {
        CWonLineSimba _DublicateWonLine = null;
        bool _NeedUsingStates = false;
        foreach (CWonLineSimba wonLine in m_WonLines)
        {
            if (wonLine.m_CheckingSymbolType == CheckingSymbolType)
            {
                if (_OutLineCells.Count >= wonLine.m_OutLineCells.Count)
                {
                    // Set when some compared row differs, so false means the two paths agree.
                    bool _IsFindDublicates = false;
                    for (int i = 0; i < wonLine.m_OutLineCells.Count; ++i)
                    {
                        if ((int)_PayLine.Cells[_OutLineCells[i]].y != (int)wonLine.m_PayLine.Cells[wonLine.m_OutLineCells[i]].y)
                        {
                            _IsFindDublicates = true;
                        }
                    }
                    if (!_IsFindDublicates)
                    {
                        _DublicateWonLine = wonLine;
                        _NeedUsingStates = true;
                        // The first agreeing entry that is no longer than the new run is the one
                        // overwritten.
                        break; 
                    }
                }

                if (_OutLineCells.Count < wonLine.m_OutLineCells.Count)
                {
                    bool _IsFindDublicates = false;
                    for (int i = 0; i < _OutLineCells.Count; ++i)
                    {
                        if ((int)_PayLine.Cells[_OutLineCells[i]].y != (int)wonLine.m_PayLine.Cells[wonLine.m_OutLineCells[i]].y)
                        {
                            _IsFindDublicates = true;
                        }
                    }
                    if (!_IsFindDublicates)
                    {
                        _DublicateWonLine = wonLine;
                        _NeedUsingStates = false;
                    }
                }
            }
        }

        // A path that agrees with no earlier win of its type is appended as a new entry.
        if (_DublicateWonLine == null)
        {
            m_WonLines.Add(new CWonLineSimba(_ScoreValue, _PayLine, _OutLineCells, _Symbols, _ShowTime, _WonType, _Audio, _WonClip, CheckingSymbolType));
        }
        else if(_NeedUsingStates)
        {
            _DublicateWonLine.InitWonLineSimba(_ScoreValue, _PayLine, _OutLineCells, _Symbols, _ShowTime, _WonType, _Audio, _WonClip, CheckingSymbolType);
        }
    }

    /// <summary>
    /// Only in grayscale mode and only when nothing won; cells not yet filled are skipped.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            if (m_WonLines.Count == 0)
            {
                CSymbolSimba[,] _Symbols = m_Symbols;
                int _X = _Symbols.GetLength(0);
                int _Y = _Symbols.GetLength(1);

                for (int _XI = 0; _XI < _X; ++_XI)
                {
                    for (int _YI = 0; _YI < _Y; ++_YI)
                    {
                        CSymbolSimba _Symbol = _Symbols[_XI, _YI];
                        if (_Symbol != null)
                        {
                            _Symbol.SetGrayScaleMode();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the cycle at the first entry and pauses the bonus music while effects play; Update's
    /// timer then calls HideWonEffect.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0f;
        m_WonLinesIndex = 0;

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
    }

    /// <summary>
    /// Resets everything to base: stops m_Audio, clears outlines and label colours on every line,
    /// resets each landed symbol, and hides each won line's effect.
    /// </summary>
    private void HideAllWonEffects()
    {
        if(m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (CPayLine payLine in m_PayLines)
        {
            payLine.HideOutLines();
            payLine.SetLabelBaseColor();
        }

        CSymbolSimba[,] _Symbols = m_Symbols;
        int _X = _Symbols.GetLength(0);
        int _Y = _Symbols.GetLength(1);

        for (int _XI = 0; _XI < _X; ++_XI)
        {
            for (int _YI = 0; _YI < _Y; ++_YI)
            {
                CSymbolSimba _Symbol = _Symbols[_XI, _YI];
                if (_Symbol != null)
                {
                    _Symbol.SetBaseColor();
                    _Symbol.HideWonEffect();
                }
            }
        }

        if (m_WonLines == null)
            return;

        foreach (CWonLineSimba _WonLine in m_WonLines)
        {
            _WonLine.HideWonEffect(false);
        }
    }

    /// <summary>
    /// Shows m_WonLines[m_WonLinesIndex] for its own show time on the first pass and for
    /// WonEffectShowSecondTime afterwards. For a scatter entry, all symbol effects are hidden first
    /// so only the scatter cells animate.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineSimba _WonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = !m_IsWonEffectShowFirstTime ? WonEffectShowSecondTime : _WonLine.GetShowTime();

        if (_WonLine.IsScatter())
        {
            CSymbolSimba[,] _Symbols = m_Symbols;
            int _X = _Symbols.GetLength(0);
            int _Y = _Symbols.GetLength(1);

            for (int _XI = 0; _XI < _X; ++_XI)
            {
                for (int _YI = 0; _YI < _Y; ++_YI)
                {
                    _Symbols[_XI, _YI].HideWonEffect();
                }
            }
        }

        _WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Called by Update when the shown entry's time runs out; it moves to the next entry. After the
    /// last entry: a scatter entry grants bonus spins and opens the panel, a bonus round continues,
    /// auto play takes the win and respins if the tournament allows, and otherwise the effects loop
    /// again, starting the Take/Risk blinking after the first pass.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;
        bool _IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);
        m_WonLinesIndex++;
        if (m_WonLinesIndex >= m_WonLines.Count)
        {
            m_IsWonEffectEnabled = false;
            bool _IsShowingFirstTime = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;

            foreach (CPayLine payLine in m_PayLines)
            {
                payLine.HideOutLines();
                payLine.SetLabelBaseColor();
            }

            if (m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            // Spins start from BonusSpinCount outside a bonus round and are added on a retrigger
            // inside one. Example: 3 left plus 10 gives 13.
            if (_IsScatter)
            {
                SetDarkColor();
                if (!m_IsBonusGameActive)
                {
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount = m_BonusSpinCount + BonusSpinCount;
                }

                // ShowPanel receives the state before the flag below is set, which tells it
                // whether a round was already running.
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
                float _BonusIconTimeout = CheckBonusGameIcon();
                StartCoroutine(DelayAction(_BonusIconTimeout, delegate { OnBonusEffectFinished(); }));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();
                if (CheckTournamentsGame())
                {
                    StartCoroutine(DelayAction(AutoSpinTimeout, delegate { StartSpin(); }));
                }
            }
            else
            {
                ShowAllWonEffects();
                if (_IsShowingFirstTime)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
        else
        {
            ShowWonEffect();
        }
    }

    /// <summary>
    /// Symbols darken only in ET_DarkColor mode, but every line label takes the dark colour.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            CSymbolSimba[,] _Symbols = m_Symbols;
            int _X = _Symbols.GetLength(0);
            int _Y = _Symbols.GetLength(1);

            for (int _XI = 0; _XI < _X; ++_XI)
            {
                for (int _YI = 0; _YI < _Y; ++_YI)
                {
                    _Symbols[_XI, _YI].SetDarkColor();
                }
            }
        }

        foreach (CPayLine payLine in m_PayLines)
        {
            payLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Ends the bonus round: the panel is shown in its finished state, the spin counter is zeroed,
    /// Take and Risk are offered, and the auto controls are hidden.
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
    /// Coroutine helper that waits _DeltaTime seconds of scaled time and then runs the callback;
    /// stopping the returned coroutine cancels the callback.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns the delay that callers pass to DelayAction before the next bonus
    /// step.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();
        return 0;
    }

    /// <summary>
    /// Runs the next bonus spin, or ends the round once the counter has reached zero.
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
    /// Makes Take and Risk clickable and starts the blinking loop, which runs until
    /// StopWaitingEfect.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Each cycle of PlayWaitingEffectTime seconds schedules four sprite swaps, at 0, 0.5, 1.0 and
    /// 1.5 s with the 2 s default. Even steps light Take and dim Risk, odd steps the reverse. The
    /// cycle then plays the waiting clip and schedules itself again.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            float _DeltaTime = 0f;
            int _I = 4;
            for (int _J = 0; _J < _I; ++_J)
            {
                _DeltaTime = PlayWaitingEffectTime / _I * _J;
                bool _IsTakeEnabled = _J % 2 == 0;
                StartCoroutine(DelayAction(_DeltaTime, delegate { SetTakeRiskButtonSprite(_IsTakeEnabled, !_IsTakeEnabled); }));
            }
            m_Audio.PlayOneShot(WaitingTakeWon);
            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, delegate { PlayWaitingEffect(); }));
        }
    }

    /// <summary>
    /// The sprites are reset while the flag is still set, because SetTakeRiskButtonSprite does
    /// nothing once it is false; swaps already scheduled then do nothing either.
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
    /// Outside tournaments, bonus state goes to ObscuredPrefs, and lines, bet index, win and
    /// credits go through UserManager. In tournaments, only win and bonus state are passed to the
    /// tournament game.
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
    /// The tournament flag chooses the source. Both paths start at 243 ways and bet index 0.
    /// Missing keys fall back to DefaultCredits, a zero win, no bonus round and bonus symbol -1.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (m_IsTournamentActive == false)
        {
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
            m_ActivePayLinesCount = 243;
            m_BetLineIndex = 0;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData _Tournament = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = 243;
            m_BetLineIndex = 0;
            m_TournamentBet = _Tournament.m_Bet;
            m_WinSum = _Tournament.m_WinSum;
            m_IsBonusGameActive = _Tournament.m_IsBonusGameActive;
            m_BonusIconType = _Tournament.m_BonusIconType;
            m_BonusSpinCount = _Tournament.m_BonusSpinCount;
            m_TournamentGame.LoadPlayerStates(_Tournament.m_ID, _Tournament.m_Score, _Tournament.m_SpinCount, _Tournament.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows a video once after a bonus round and clears the flag; StartSpin also clears it outside
    /// tournaments, so the chance lasts only until the next paid spin.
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
    /// Accepts at most one click per ButtonDisabledTime: an accepted click restarts the timer, and
    /// rejected clicks leave it running.
    /// </summary>
    private bool IsButtonClickEnabled()
    {
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }
        else
        {
            m_ButtonDisabledTimeout = 0f;
            return true;
        }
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
    /// Ends the game and returns false when a tournament outside a bonus round cannot continue;
    /// auto play is cleared first so no respin is scheduled.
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
    /// Time running out ends the tournament only when idle: no wins pending, no reels moving and no
    /// bonus round. Otherwise the CheckTournamentsGame call after Take handles it.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }

    /// <summary>
    /// The overlays build up as the level drops: level 1 covers rows 0 and 2 on reels 1 to 4, each
    /// higher level frees one more reel, and level 5 covers none, matching 3^level ways. Both sets
    /// of ways sprites show the current count.
    /// </summary>
    private void ShowDisableCells()
    {
        foreach(var obj in DisableCellList)
        {
            DestroyObject(obj);
        }
        DisableCellList.Clear();

        if (LinesLevel <= 1)
        {
            CreateDisableCell(1, 0);
            CreateDisableCell(1, 2);
        }

        if (LinesLevel <= 2)
        {
            CreateDisableCell(2, 0);
            CreateDisableCell(2, 2);
        }

        if (LinesLevel <= 3)
        {
            CreateDisableCell(3, 0);
            CreateDisableCell(3, 2);
        }

        if (LinesLevel <= 4)
        {
            CreateDisableCell(4, 0);
            CreateDisableCell(4, 2);
        }

        WinWaysSprite.SetActive(LinesLevel != 5);
        WinWaysSpriteMax.SetActive(LinesLevel == 5);
        WinWays3Sprite.SetActive(LinesLevel == 1);
        WinWays9Sprite.SetActive(LinesLevel == 2);
        WinWays27Sprite.SetActive(LinesLevel == 3);
        WinWays81Sprite.SetActive(LinesLevel == 4);
        WinWays243Sprite.SetActive(LinesLevel == 5);

        WinWaysSprite_2.SetActive(LinesLevel != 5);
        WinWaysSpriteMax_2.SetActive(LinesLevel == 5);
        WinWays3Sprite_2.SetActive(LinesLevel == 1);
        WinWays9Sprite_2.SetActive(LinesLevel == 2);
        WinWays27Sprite_2.SetActive(LinesLevel == 3);
        WinWays81Sprite_2.SetActive(LinesLevel == 4);
        WinWays243Sprite_2.SetActive(LinesLevel == 5);
    }

    /// <summary>
    /// __Y holds the horizontal position, from the reel index in steps of 1.4 with reel 2 at 0. __X
    /// holds the vertical position: -1.28 for row 0 and 1.28 for row 2. Other indices stay at 0.
    /// </summary>
    private void CreateDisableCell(int ReelIndex, int SymbolIndex)
    {
        float __Y = 0;
        float __X = 0;

        if (SymbolIndex == 0) { __X = -1.28f; }
        if (SymbolIndex == 2) { __X = 1.28f; }

        if (ReelIndex == 1) { __Y = -1.4f; }
        if (ReelIndex == 2) { __Y = 0f; }
        if (ReelIndex == 3) { __Y = 1.4f; }
        if (ReelIndex == 4) { __Y = 2.8f; }

        Instance = Instantiate(DisableCellPrefab);
        Instance.transform.SetParent(RootDisableCells);
        Instance.transform.localPosition = new Vector3(__Y, __X, 1.0f);
        Instance.transform.localScale = new Vector3(1.05f, 1.0f, 1.0f);

        DisableCellList.Add(Instance);
        Instance = null;
    }
    //PIN
    private int GetLinesLevelCoefValue()
    {
        // Stake multiplier per level: 1, 3, 7, 15 and 25 for levels 1 to 5, with any other value
        // treated like 5. It applies to the spin charge and to scatter wins but not to line wins.
        if (LinesLevel == 1)
            return 1;
        else if (LinesLevel == 2)
            return 3;
        else if (LinesLevel == 3)
            return 7;
        else if (LinesLevel == 4)
            return 15;
        else
            return 25;
    }
}
