/*
 * Runs a slot machine scene. It loads saved credits, bet and bonus state, spins either a base or a
 * bonus set of reels, gathers the symbols each reel reports as it settles, and then scores pay
 * lines, scatter wins and the bonus round's expanding symbol. Update drives three timers: a click
 * debounce, the delayed stop-spin button, and the cycling of won-line effects one line at a time.
 * Coroutine delays sequence sounds, effects and follow-up spins. Wins build up in a pending win
 * sum that the player takes into credits or stakes in the risk game, and each state change is
 * saved to ObscuredPrefs or, in tournament mode, handed to the tournament object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineBookOfAztec : CSlotMachineBase
{
    /// <summary>
    /// Overwritten by LoadPlayerStates from prefs. While true, bets come from m_TournamentBet, no
    /// credits are charged, credit checks always pass and saves go to m_TournamentGame.
    /// </summary>
    public ObscuredBool m_IsTournamentActive = false;

    public int DefaultCredits = 1000;
    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// RandMin and RandMax are replaced in Start by UserManager values. They feed the integer
    /// Random.Range, which excludes its maximum, so -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// Percent chance per reel, per bonus spin, that the reel keeps an offset able to land a wild.
    /// With 2, Random.Range(0,100) &gt;= 2 holds 98 times in 100, and in those cases the offset is
    /// swapped for a wild-free one.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// The reel that is Ith in spin order starts I × 0.4 s after the first.
    /// </summary>
    public float ReelDelayTime = 0.4f;
    /// <summary>
    /// Seconds after a manual base spin starts before Update reveals StopSpinButton.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;
    /// <summary>
    /// Free spins granted by a scatter win; a scatter during a bonus round adds this many to the
    /// spins left.
    /// </summary>
    public int BonusSpinCount = 10;
    /// <summary>
    /// Step between converted icons (BonusSetingIconTimeout) and between shown lines
    /// (BonusPlayEffectTimeout) in CheckBonusGameIcon; they set how long that sequence lasts.
    /// </summary>
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    public float AutoSpinTimeout = 0.5f;
    /// <summary>
    /// Delay before a scene change, so the BackClose clip can play first.
    /// </summary>
    public float ExitTimeout = 1f;

    public ECheckPayLinesType CheckType;

    public int DefaultBetIndex;

    /// <summary>
    /// InitReels reads the first ReelsCount entries of BaseReel and BonusReel, so each array needs
    /// at least that many reels.
    /// </summary>
    public CReelBookOfAztec[] BaseReel;
    public CReelBookOfAztec[] BonusReel;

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
    /// Length of one cycle of the take/risk button blinking; each cycle swaps sprites four times.
    /// </summary>
    private float PlayWaitingEffectTime = 2;
    /// <summary>
    /// Per-line bet for each bet index outside tournaments; m_BetLineIndex must stay within it.
    /// </summary>
    public int[] BetLineConfig;

    public CBonusGameBookOfAztec m_BonusGame;
    public CRiskGameBookOfAztec m_RiskGame;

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
    /// Picked by m_ScatterCount - 1 when a stopping reel shows a wild, so the clip rises with each
    /// wild seen.
    /// </summary>
    public List<AudioClip> Scatters;
    /// <summary>
    /// Indexed by the integer value of the winning symbol type; the long list is used for runs of
    /// ExtraWonEffectIconCount or more.
    /// </summary>
    public List<AudioClip> IconsWonShort;
    public List<AudioClip> IconsWonLong;
    public AudioClip IconsWonScatter;
    public AudioClip IconsWonBonus;
    public AudioClip IconsSetBonus;
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    public AudioClip WaitingTakeWon;

    public GameObject BonusBackgroundGroup;
    public CAdsSystem m_AdsSystem;

    public GameObject DebugPanel;

    /// <summary>
    /// Points at either m_Reels_Base or m_Reels_Bonus; SetCurrentReel chooses which one, and spins
    /// and stops act only on that set.
    /// </summary>
    private CReelBookOfAztec[] m_Reels;
    private CReelBookOfAztec[] m_Reels_Base;
    private CReelBookOfAztec[] m_Reels_Bonus;
    private CPayLine[] m_PayLines;

    /// <summary>
    /// Grid of settled symbols, [reel, row], filled by OnSymbolFinished and read by every win
    /// check; cells stay null until the first spin.
    /// </summary>
    private CSymbolBookOfAztec[,] m_Symbols;

    /// <summary>
    /// Symbols still expected to stop in the current spin. StartSpin sums what the reels report and
    /// OnSymbolStopped counts down; 0 or less means idle.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Symbols settled per reel this spin; a reel counts as stopped when its entry reaches
    /// SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;

    /// <summary>
    /// A line run of this many symbols or more gets the extra effect, ExtraWonEffectTime and a long
    /// sound.
    /// </summary>
    private int ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Per-row counters for label placement; each Get…LabelPositionYOffset call takes the next
    /// slot, and nothing shown resets them after InitPayLines.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    /// <summary>
    /// Minimum gap between accepted clicks, enforced by IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;

    private List<CWonLineBookOfAztec> m_WonLines;
    /// <summary>
    /// Index of the won line whose effect is on show; while m_WonLines is non-empty it stays below
    /// m_WonLines.Count.
    /// </summary>
    private int m_WonLinesIndex;

    /// <summary>
    /// On the first pass each line shows for its own time (2 s, 4 s extra, 6 s scatter); later
    /// passes use 1 s per line.
    /// </summary>
    private float WonEffectShowSecondTime = 1;
    private float WonEffectTime = 2;
    private float ExtraWonEffectTime = 4;
    private float ScatterEffectTime = 6;
    private bool m_IsWonEffectShowFirstTime = true;

    private bool m_IsWonEffectEnabled;
    private float m_ButtonDisabledTimeout;
    private float m_WonEffectTime;
    private float m_EffectTimeout;

    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    /// <summary>
    /// Set when a bonus round ends; TryShowVideoAds uses it once and clears it, so at most one
    /// video follows each finished bonus round.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    /// <summary>
    /// Wild symbols seen so far in the current spin, counted as symbols settle.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// Allows one extension of the remaining reels per spin; cleared by StopSpin or once the
    /// extension runs.
    /// </summary>
    private bool m_CanContinueSpin;
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingEffect;
    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    /// <summary>
    /// Persisted game state; SavePlayerStates writes it and LoadPlayerStates restores it.
    /// </summary>
    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    private ObscuredInt m_WinSum = 0;

    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Integer form of the bonus round's chosen symbol type, read back through GetBonusIconType.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    /// <summary>
    /// World size of one reel cell; used by CoordToPos and as the height that label offsets divide
    /// into steps.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.42f, 1.28f);
    /// <summary>
    /// Label slots per cell height: Step = 1.28 / 5 = 0.256 world units.
    /// </summary>
    public static int LabelOnSymbol = 5;

    /// <summary>
    /// Picks how icons are dimmed around wins. ET_Grayscale greys the grid when the first win is
    /// recorded; ET_DarkColor darkens every icon in SetDarkColor.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    /// <summary>
    /// Per-line bet used for every spin in tournament mode, loaded from the current tournament
    /// data.
    /// </summary>
    private int m_TournamentBet = 10;
    public CTournamentGame m_TournamentGame;

    private void Start()
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Keeps the device screen from dimming during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Runs at 10 fps without vSync while loading; Init sets vSync 1 and 40 fps again at its
        // end.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // Cameras are looked up by object name; if one is missing, Find returns null and this line
        // throws.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Remote user settings replace the inspector values, which only apply until this point.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key has to be set before LoadPlayerStates reads ObscuredPrefs.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;

        // Loading comes first because Init reads the restored credits, bet, lines and bonus state.
        LoadPlayerStates();
        Init();
    }

    private void Init()
    {
        // Pay lines come before SetBaseGameControlsVisible, which loops over m_PayLines, and the
        // symbol grid must exist before any spin reports symbols.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        SetBaseGameControlsVisible(!m_IsTournamentActive);
        // Resumes an interrupted bonus round. With spins left it restores the bonus panel and
        // spins at once; with none it clears the flag and returns to the base reels.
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

        // A pending win saved by a previous session is paid into credits on load unless a bonus
        // round continues. Example: credits 500 and win 40 become 540 and 0.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits = m_Credits + m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();
        BetText.text = ((int)GetBet() * (int)m_ActivePayLinesCount).ToString();
        BetLineText.text = ((int)GetBet()).ToString();

        UpdateBetLineControls();
        // Bonus spins cost nothing, so the affordability check that may lower bet and lines or end
        // the game is skipped while a bonus round runs.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        m_WonLines = new List<CWonLineBookOfAztec>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    private void Update()
    {
        // Debounce clock; it counts up to ButtonDisabledTime and IsButtonClickEnabled sets it back
        // to 0.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // After a manual spin starts, shows StopSpinButton once, after ShowStopSpinButtonTimeOut
        // seconds.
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

        // Each won line stays on show for m_EffectTimeout seconds; HideWonEffect then moves on to
        // the next line.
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
    /// Starts one spin of the current reel set. It charges the spin, launches every reel with a
    /// staggered delay and a random offset, and saves state. Results come back through
    /// OnSymbolFinished and OnSymbolStopped.
    /// </summary>
    public void StartSpin()
    {
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Bonus spins use up a free spin, tournament spins are counted by the tournament object,
        // and base spins deduct bet × lines. Example: per-line bet 5 with 10 lines takes 50
        // credits.
        if ((bool)m_IsBonusGameActive)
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
            m_Credits = m_Credits - GetBet() * m_ActivePayLinesCount;
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;
        // The stop-spin button and AutoButton are offered only on manual base spins.
        if (!m_IsAutoSpin && !(bool)m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0;

            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;
        int reelsCount = m_Reels.Length;
        for (int I = 0; I < reelsCount; I++)
        {
            int reelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? reelsCount - 1 - I : I;

            int spinOffset = Random.Range(RandMin, RandMax);
            if ((bool)m_IsBonusGameActive && Random.Range(0, 100) >= (int)ChanceGetScatterInBonusGame)
            {
                spinOffset = m_Reels[reelIndex].GetSpinOffsetWithoutScatter(spinOffset);
            }

            // Each reel returns how many symbols will report stopping; the total is what
            // OnSymbolStopped counts down.
            m_SpinedSymbolsCount += m_Reels[reelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * I, spinOffset);
            // Entries are cleared by spin order I, not by reelIndex, but every entry is cleared
            // either way.
            m_SpinedReels[I] = 0;
        }

        UpdateBetLineControls();
        // Saving here stores the deducted bet or the used free spin before the result is known.
        SavePlayerStates();

        if (!(bool)m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Cuts the spin short. The reels still report their symbols through the callbacks, and
    /// clearing m_CanContinueSpin blocks the scatter extension.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();

        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        for (int I = 0; I < m_Reels.Length; I++)
        {
            m_Reels[I].StopSpin();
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
    /// In a tournament the index is ignored and the fixed tournament bet is returned; otherwise
    /// BetIndex must be a valid BetLineConfig index.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        return !(bool)m_IsTournamentActive ? BetLineConfig[BetIndex] : m_TournamentBet;
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeBookOfAztec _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeBookOfAztec GetBonusIconType()
    {
        return (ESymbolTypeBookOfAztec)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Initialises both reel sets with matching indices, parents them under this object and moves
    /// each to a random start offset; only the set matching the loaded bonus state ends up visible.
    /// </summary>
    private void InitReels()
    {
        m_Reels_Base = new CReelBookOfAztec[CSlotMachineBase.ReelsCount];
        m_Reels_Bonus = new CReelBookOfAztec[CSlotMachineBase.ReelsCount];
        m_SpinedReels = new int[CSlotMachineBase.ReelsCount];
        int reelsCount = CSlotMachineBase.ReelsCount;
        for (int I = 0; I < reelsCount; I++)
        {
            CReelBookOfAztec reel = BaseReel[I];
            reel.Init(this, I);
            reel.GetComponent<Transform>().SetParent(base.transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Base[I] = reel;
        }
        for (int I = 0; I < reelsCount; I++)
        {
            CReelBookOfAztec reel = BonusReel[I];
            reel.Init(this, I);
            reel.GetComponent<Transform>().SetParent(base.transform);
            reel.MoveOn(Random.Range(RandMin, RandMax));
            m_Reels_Bonus[I] = reel;
        }
        SetCurrentReel(m_IsBonusGameActive);
    }

    /// <summary>
    /// Switches the array used by StartSpin and StopSpin and shows only that set's symbols.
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

    private void SetVisibleStatusReel(CReelBookOfAztec[] ReelList, bool IsVisible)
    {
        foreach (CReelBookOfAztec reel in ReelList)
        {
            foreach (CSymbolBookOfAztec symbol in reel.m_Symbols)
            {
                symbol.gameObject.SetActive(IsVisible);
            }
        }
    }

    /// <summary>
    /// Creates one pay line object per configured line from the PayLineBase prefab, passing the
    /// line's colour, cells and label columns, and zeroes the label slot counters.
    /// </summary>
    private void InitPayLines()
    {
        m_LeftLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        m_RightLabelPositionYOffsets = new int[CSlotMachineBase.SymbolsCount];
        for (int I = 0; I < CSlotMachineBase.SymbolsCount; I++)
        {
            m_LeftLabelPositionYOffsets[I] = 0;
            m_RightLabelPositionYOffsets[I] = 0;
        }

        int linesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[linesCount];
        for (int I = 0; I < linesCount; I++)
        {
            CPayLine payLine = Instantiate(PayLineBase);
            payLine.Init(this,
                        I,
                        linesCount,
                        PayLinesConfig.GetLineColor(I),
                        PayLinesConfig.GetLineCells(I),
                        false, // Darken
                        PayLinesConfig.LeftLabelX,
                        PayLinesConfig.RighLabelX,
                        true, // IsLeftVisible
                        true // IsRightVisible
                        );

            payLine.GetComponent<Transform>().SetParent(base.transform);
            m_PayLines[I] = payLine;
        }
    }

    /// <summary>
    /// Builds a darkened line through arbitrary cells with the scatter colour, used to draw a
    /// scatter win; each call instantiates a new object.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine payLine = Instantiate(PayLineBase);
        payLine.Init(this,
                    0,
                    0,
                    PayLinesConfig.GetScatterColor(),
                    _Cells.ToArray(),
                    true, // Darken
                    PayLinesConfig.LeftLabelX,
                    PayLinesConfig.RighLabelX,
                    true,// IsLeftVisible
                    true // IsRightVisible
                    );

        payLine.GetComponent<Transform>().SetParent(base.transform);

        return payLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolBookOfAztec[CSlotMachineBase.ReelsCount, CSlotMachineBase.SymbolsCount];
    }

    /// <summary>
    /// Called by a reel as each symbol settles. Row indices outside 0..SymbolsCount-1 are ignored,
    /// so only visible rows fill the grid and count toward the reel's completion.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolBookOfAztec _Symbol)
    {
        if (!(_SymbolIndex < 0 || _SymbolIndex >= CSlotMachineBase.SymbolsCount))
        {
            m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

            m_SpinedReels[_ReelIndex]++;
            // Wilds are what this class counts as scatters, here and in the scatter win check.
            if (_Symbol.GetSymbolType() == ESymbolTypeBookOfAztec.ST_WILD)
            {
                m_ScatterCount++;
            }

            int reelsCount = m_Reels.Length;

            // Runs once per reel, when its last visible row arrives: it picks a stop or scatter
            // sound and may extend the remaining reels.
            if (m_SpinedReels[_ReelIndex] == CSlotMachineBase.SymbolsCount)
            {
                bool IsScatter = false;
                for (int I = 0; I < CSlotMachineBase.SymbolsCount; I++)
                {
                    if (m_Symbols[_ReelIndex, I].GetSymbolType() == ESymbolTypeBookOfAztec.ST_WILD)
                    {
                        IsScatter = true;
                        break;
                    }
                }
                bool IsRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
                // Reels still to stop after this one, in spin order. Example: left to right with 5
                // reels, reel 1 stopping leaves 3.
                int ReelsLeft = IsRightToLeft ? _ReelIndex : reelsCount - 1 - _ReelIndex;
                // The scatter clip plays only if this reel has a wild and the wilds so far plus
                // the reels left could reach 3. Example: 2 wilds with 2 reels left picks
                // Scatters[1].
                AudioClip audio = IsScatter && m_ScatterCount + ReelsLeft >= 3 ? Scatters[(m_ScatterCount - 1)] : ReelStop;

                m_Audio.PlayOneShot(audio);
                // With two wilds seen and reels still spinning, the remaining reels are slowed
                // into a longer spin once per spin, and the spin-bonus sound plays after the stop
                // sound ends.
                if (m_CanContinueSpin &&
                    m_ScatterCount >= 2 &&
                    ReelsLeft > 0)
                {
                    StartCoroutine(DelayAction(audio.length, () =>
                    {
                        m_Audio.Stop();
                        m_Audio.PlayOneShot(ReelSpinBonus);
                    }));

                    float spinTime = ScatterSpinTime;
                    // Each reel still spinning, in stop order, gets half a ScatterSpinTime more than
                    // the one before. Example: reel 1 done with 5 reels (left to right) gives
                    // reels 2, 3 and 4 spin times of 1.5 s, 2.25 s and 3.0 s.
                    for (int I = 1; I <= ReelsLeft; ++I)
                    {
                        m_Reels[IsRightToLeft ? _ReelIndex - I : _ReelIndex + I].ContinueSpin(spinTime, ScatterSpinSpeed);
                        spinTime += ScatterSpinTime / 2;
                    }

                    m_CanContinueSpin = false;
                }
            }
        }
    }

    /// <summary>
    /// Called for each stopped symbol. When the count reaches zero, it waits the length of the stop
    /// clip, then scores the spin and hides the stop-spin button.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolBookOfAztec _Symbol)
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
    /// Callback after the bonus panel hides. A finished round clears the bonus symbol, marks a
    /// video ad and starts the take/risk blinking. If _IsBonusGameActive is true, the
    /// expanding-symbol step runs first and the next spin waits for its timeout; otherwise the
    /// first bonus spin starts at once.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool IsBonusGameActive = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;
        SavePlayerStates();

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_IsAutoSpin = false;

        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeBookOfAztec.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (IsBonusGameActive)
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

    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    /// <summary>
    /// A loss zeroes the win and swaps the risk button for the close button. Any other result lets
    /// the player take or risk again, and every result except a dead heat doubles the win, e.g. 30
    /// becomes 60.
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
        else // If win
        {
            TakeButton.interactable = true;
            PlayWaitingTakeWon();

            if (_Result != ERiskResult.RR_DeadHeat)
            {
                m_WinSum = m_WinSum * 2;
                WinText.text = m_WinSum.ToString();
                SetTournamentsWin(m_WinSum);
                m_Audio.PlayOneShot(RiskWon);
            }
        }

        SavePlayerStates();
    }

    public void OnRiskGameHided()
    {
        // After the risk panel closes, the credit and tournament limits are checked again, since
        // the pending win may now be 0.
        CheckCredits();
        CheckTournamentsGame();
    }

    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        // Waits ExitTimeout so the close sound can play, shuts ads down if present, then loads the
        // target scene; the other exit methods follow the same order.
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

            // Stores "Slot1" as the previous scene before leaving for the free credits scene.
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
    /// These four pass the stepped value to the setters, which reject out-of-range values and
    /// clicks inside the debounce window.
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
    /// Forces a bonus round with one free spin. As in HideWonEffect, the panel gets the old bonus
    /// flag first and the flag is set afterwards.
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
    /// Only toggles DebugPanel visibility.
    /// </summary>
    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    /// <summary>
    /// Stops any win effects before showing the info menu, then fills its pay table with the
    /// current bet and line count.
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
    /// AutoButton is shown only during manual spins, so auto mode takes effect when that spin's
    /// results are handled; it also removes the manual stop-spin button.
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
    /// If win effects are still cycling, offers the take, risk and spin choices the auto path had
    /// skipped; otherwise brings back AutoButton.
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
    /// Closes an open risk game first, then stops the blinking, hides take and risk, pays the
    /// pending win and may show a post-bonus video.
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
    /// Opens the risk game and clears win effects; RiskButton stays non-interactable until
    /// OnRiskGameFinished resets it.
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
    /// Hides the risk panel and resets both take and risk buttons to hidden and interactable, ready
    /// for the next win; it does not pay the win itself.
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
    /// Moves the pending win into credits. Sound, score, reset and save happen only for a positive
    /// win, while the credit and tournament checks run even for zero.
    /// </summary>
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_Credits = m_Credits + m_WinSum;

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
    /// Makes sure the next spin is affordable, counting credits plus the pending win. It first
    /// lowers the bet index to the highest one affordable at the current line count, stopping at 0,
    /// and then lowers the line count to the highest affordable at that bet. Example with bets
    /// {1,2,5,10}, index 3, 10 lines and 30 credits: 100 and 50 fail, 20 fits, so index 1 with 10
    /// lines. With no affordable line count, including a count of 0, the game ends.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool IsCanContinueGame = false;
        int Credits = m_Credits + m_WinSum;

        for (int I = m_BetLineIndex; I >= 0; I--)
        {
            if (GetBetByIndex(I) * m_ActivePayLinesCount <= Credits || I == 0)
            {
                m_BetLineIndex = I;
                break;
            }
        }

        for (int I = m_ActivePayLinesCount; I >= 1; I--)
        {
            if (GetBet() * I <= Credits)
            {
                m_ActivePayLinesCount = I;
                IsCanContinueGame = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (!IsCanContinueGame)
        {
            GameOver();
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Disables every control, then shows either the game-over menu or the tournament-over menu
    /// with the score.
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

    /// <summary>
    /// Accepts 1..m_PayLines.Length, subject to the debounce. It hides the old active lines, then
    /// shows the first _Count, passing whether the info menu is active.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() && (_Count >= 1 && _Count <= m_PayLines.Length))
        {
            m_IsWonEffectEnabled = false;
            m_WonLinesIndex = 0;
            HideAllWonEffects();

            for (int I = 0; I < m_ActivePayLinesCount; I++)
            {
                m_PayLines[I].HideLine();
            }

            m_ActivePayLinesCount = _Count;

            for (int I = 0; I < m_ActivePayLinesCount; I++)
            {
                m_PayLines[I].ShowLine(m_MenuInfo.isActiveAndEnabled);
            }

            UpdateBetLineControls();
            TryUpdateMenuInfo();

            m_ButtonsAudio.PlayOneShot(Lines);
            SavePlayerStates();
        }
    }

    /// <summary>
    /// Accepts any valid BetLineConfig index, subject to the debounce, then refreshes the controls
    /// and the pay table and saves.
    /// </summary>
    private void SetBetLineIndex(int _Index)
    {
        if (IsButtonClickEnabled() && (_Index >= 0 && _Index < BetLineConfig.Length))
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
    /// Refreshes the bet texts and enables stepping only while idle: no auto, bonus, effects or
    /// risk game, all symbols stopped and no pending win. Affordability uses m_Credits alone.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool IsAllowInc = (int)m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
        // IsAllowDec gates IncBetLineButton. It needs a higher bet index whose bet × lines fits
        // the credits; e.g. next bet 10 with 10 lines needs at least 100 credits.
        bool IsAllowDec = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;
        bool IsInteractable = !m_IsAutoSpin &&
                            !(bool)m_IsBonusGameActive  &&
                              !m_IsWonEffectEnabled &&
                                    !m_IsRiskGameActive &&
                                    m_SpinedSymbolsCount <= 0 &&
                                    m_WinSum == 0;

        IncLinesButton.interactable = IsInteractable && IsAllowInc;
        IncBetLineButton.interactable = IsInteractable && IsAllowDec;
        DecLinesButton.interactable = IsInteractable && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = IsInteractable && m_BetLineIndex > 0;

        // Lines beyond the active count are always hidden.
        for (int I = m_ActivePayLinesCount; I < m_PayLines.Length; I++)
        {
            m_PayLines[I].HideLine();
        }
    }

    /// <summary>
    /// Tournament play hides the base credit, bet and line controls, and also every pay line.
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
            for (int I = 0; I < m_PayLines.Length; I++)
            {
                m_PayLines[I].HideLine();
            }
        }
    }

    /// <summary>
    /// Refreshes the pay table only while the info menu is on screen.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Centres the grid on the origin using integer halves. With 5 reels and 3 rows, cell (0,0)
    /// maps to (-2 × 1.42, -1 × 1.28) = (-2.84, -1.28).
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - CSlotMachineBase.ReelsCount / 2) * CellSize.x, (_Coord.y - CSlotMachineBase.SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call for the same row takes the next slot, alternating around the centre: 0, -Step,
    /// +Step, -2·Step, +2·Step. Index/2 is integer division, so index 3 becomes -4, then -2, giving
    /// -0.512. GetRightLabelPositionYOffset does the same with its own counters.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float Step = CellSize.y / LabelOnSymbol;
        int Index = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (Index % 2 != 0)
        {
            Index = -Index - 1;
        }

        return Index / 2 * Step;
    }

    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float Step = CellSize.y / LabelOnSymbol;
        int Index = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (Index % 2 != 0)
        {
            Index = Index * -1 - 1;
        }

        return Index / 2 * Step;
    }

    /// <summary>
    /// Scores a finished spin. Line wins come first, then one scatter win over the whole grid; then
    /// it updates totals, saves and decides what follows: take/risk, effect cycling, the bonus step
    /// or the next auto spin.
    /// </summary>
    private void CheckPayLines()
    {
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int I = 0; I < m_ActivePayLinesCount; I++)
        {
            List<int> Reels = new List<int>();
            List<CSymbolBookOfAztec> pLineSymbols = new List<CSymbolBookOfAztec>();

            List<int> WildReels = new List<int>();
            List<CSymbolBookOfAztec> WildpLineSymbols = new List<CSymbolBookOfAztec>();

            Vector2[] Cells = PayLinesConfig.GetLineCells(I);

            // Walks each line's cells from the start side set by CheckType; ReelIndex here indexes
            // the line's cells.
            int ReelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? Cells.Length - 1 : 0;
            CSymbolBookOfAztec FirstSymbol = m_Symbols[(int)Cells[ReelIndex].x, (int)Cells[ReelIndex].y];
            ESymbolTypeBookOfAztec FirstType = FirstSymbol.GetSymbolType();

            // A leading wild leaves the expected type unset, so the first non-wild fixes it.
            ESymbolTypeBookOfAztec ExpectedType = FirstType == ESymbolTypeBookOfAztec.ST_WILD ? ESymbolTypeBookOfAztec.ST_INVALID : FirstType;
            Reels.Add(ReelIndex);
            pLineSymbols.Add(FirstSymbol);
            if (FirstType == ESymbolTypeBookOfAztec.ST_WILD)
            {
                WildReels.Add(ReelIndex);
                WildpLineSymbols.Add(FirstSymbol);
            }

            for (int J = 1; J < Cells.Length; J++)
            {
                ReelIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? ReelIndex - 1 : J;

                CSymbolBookOfAztec CurrentIcon = m_Symbols[(int)Cells[ReelIndex].x, (int)Cells[ReelIndex].y];
                ESymbolTypeBookOfAztec CurrentType = CurrentIcon.GetSymbolType();

                // The run ends at the first non-wild that differs from the expected type; wilds
                // always extend it.
                if (ExpectedType != ESymbolTypeBookOfAztec.ST_INVALID && ExpectedType != CurrentType && CurrentType != ESymbolTypeBookOfAztec.ST_WILD)
                {
                    break;
                }

                // FirstSymbol ends as the last non-wild in the run, or the first wild if every
                // symbol is wild; it supplies the run's minimum size and cost.
                if (CurrentType != ESymbolTypeBookOfAztec.ST_WILD)
                {
                    ExpectedType = CurrentType;
                    FirstSymbol = CurrentIcon;
                }

                Reels.Add(ReelIndex);
                pLineSymbols.Add(CurrentIcon);
                // The wild list only grows while every symbol from the line's start is a wild, and
                // is emptied by any non-wild.
                if ((WildReels.Count == J && CurrentType == ESymbolTypeBookOfAztec.ST_WILD))
                {
                    WildReels.Add(ReelIndex);
                    WildpLineSymbols.Add(CurrentIcon);
                }
                else
                {
                    WildReels.Clear();
                    WildpLineSymbols.Clear();
                }

                FirstType = CurrentType;
            }

            // Example left to right: A, WILD, A, B gives a run of 3 paid as A. By the checks
            // above, the wild run is non-empty only when every cell of the line is wild.
            int SymbolCount = Reels.Count;
            int MinSize = FirstSymbol.GetMinSize();
            int WildSymbolCount = WildReels.Count;
            int WildMinSize = GetReelsCount();
            if (WildSymbolCount != 0)
            {
                WildMinSize = WildpLineSymbols[0].GetMinSize();
            }

            // A line pays if its run meets the symbol's minimum size, or if the wild run meets the
            // wild's minimum size; with no wild run, WildMinSize is the reel count.
            if ((SymbolCount >= MinSize || WildSymbolCount >= WildMinSize))
            {
                // Line pay is cost for the run length × per-line bet, e.g. cost 10 × bet 2 = 20;
                // the wild win is also multiplied by the active line count.
                int WinSum = FirstSymbol.GetCost(SymbolCount) * GetBet();
                int WildWinSum = 0;
                if (WildSymbolCount != 0)
                {
                    WildWinSum = WildpLineSymbols[0].GetCost(WildSymbolCount) * GetBet() * (int)m_ActivePayLinesCount;
                }

                // The larger amount wins; on a tie the wild branch is used.
                if ((WinSum > WildWinSum))
                {
                    float ShowTime = WonEffectTime;
                    EWonType WonType = EWonType.WT_BASE;
                    AudioClip WonIcon = IconsWonShort[(int)ExpectedType];
                    if (SymbolCount >= ExtraWonEffectIconCount)
                    {
                        ShowTime = ExtraWonEffectTime;
                        WonType = EWonType.WT_EXTRA;
                        WonIcon = IconsWonLong[(int)ExpectedType];
                    }

                    // Greys the grid only before the first won line is recorded, so later calls do
                    // nothing.
                    SetGreyscaleIconMode();

                    foreach (CSymbolBookOfAztec icon in pLineSymbols)
                    {
                        icon.ShowWonEffect(WonType);
                    }

                    CWonLineBookOfAztec wonLine = new CWonLineBookOfAztec(WinSum,
                                                                     m_PayLines[I],
                                                                     Reels,
                                                                     pLineSymbols,
                                                                     ShowTime,
                                                                     WonType,
                                                                     m_Audio,
                                                                     WonIcon
                                                                     );
                    m_WonLines.Add(wonLine);
                    m_WinSum += WinSum;
                }
                else
                {
                    SetGreyscaleIconMode();

                    foreach (CSymbolBookOfAztec icon in pLineSymbols)
                    {
                        icon.ShowWonEffect(EWonType.WT_BASE);
                    }

                    CWonLineBookOfAztec wonLine = new CWonLineBookOfAztec(WildWinSum,
                                                                     m_PayLines[I],
                                                                     WildReels,
                                                                     WildpLineSymbols,
                                                                     WonEffectTime,
                                                                     EWonType.WT_BASE,
                                                                     m_Audio,
                                                                     IconsWonShort[0]
                                                                     );
                    m_WonLines.Add(wonLine);
                    m_WinSum += WildWinSum;
                }
            }
        }

        // Scatter check: every wild on the grid counts, on a line or not. Indexs just numbers them
        // 0..n-1.
        List<Vector2> pCells = new List<Vector2>();
        List<int> Indexs = new List<int>();
        List<CSymbolBookOfAztec> ScatterSymbol = new List<CSymbolBookOfAztec>();
        int ScatterSymbolSize = 0;
        for (int I = 0; I < CSlotMachineBase.ReelsCount; I++)
        {
            for (int J = 0; J < CSlotMachineBase.SymbolsCount; J++)
            {
                CSymbolBookOfAztec Icon = m_Symbols[I, J];
                if (Icon.GetSymbolType() == ESymbolTypeBookOfAztec.ST_WILD)
                {
                    pCells.Add(new Vector2(I, J));
                    ScatterSymbol.Add(Icon);
                    Indexs.Add(ScatterSymbolSize++);
                }

            }
        }
        // Pays when the wild count reaches the first wild's minimum size: cost × bet × lines, e.g.
        // cost 2 × bet 1 × 10 lines = 20. Take and risk stay disabled because, once the effects
        // end, HideWonEffect starts the bonus round.
        if (ScatterSymbol.Count > 0 && ScatterSymbol[0].GetMinSize() <= ScatterSymbolSize)
        {
            SetGreyscaleIconMode();

            CPayLine payLine = CreateScatterLine(pCells);

            int WinSum = ScatterSymbol[0].GetCost(ScatterSymbolSize) * GetBet() * m_ActivePayLinesCount;
            CWonLineBookOfAztec wonLine = new CWonLineBookOfAztec(WinSum,
                                                 payLine,
                                                 Indexs,
                                                 ScatterSymbol,
                                                 ScatterEffectTime,
                                                 EWonType.WT_SCATTER,
                                                 m_Audio,
                                                 IconsWonScatter
                                                 );
            m_WonLines.Add(wonLine);
            m_WinSum += WinSum;

            TakeButton.interactable = false;
            RiskButton.interactable = false;
        }

        // The scatter line is appended last, so HideWonEffect can read it as the final won line.
        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // Stops here if the pending win plus credits can no longer cover a spin and the game is
        // over.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if ((bool)m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // A spin with no wins ends here when the tournament cannot continue.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // Wins begin the effect cycle, with first-pass timings, and show take and risk unless auto
        // is on. Without wins, a bonus round runs the expanding-symbol step, and auto mode takes
        // the zero win and spins again after AutoSpinTimeout.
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
        else if (m_IsBonusGameActive)
        {
            float Delay = CheckBonusGameIcon();
            StartCoroutine(DelayAction(Delay, () =>
            {
                OnBonusEffectFinished();
            }));
        }
        else if (m_IsAutoSpin)
        {
            TakeWin();
            StartCoroutine(DelayAction(AutoSpinTimeout, () =>
            {
                StartSpin();
            }));
        }
    }

    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
        {
            return;
        }

        CSymbolBookOfAztec[,] m_Icons = m_Symbols;
        int width = m_Icons.GetLength(0);
        int height = m_Icons.GetLength(1);

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                CSymbolBookOfAztec icon = m_Icons[x, y];
                if (icon != null)
                {
                    icon.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts cycling from the first won line; bonus background music pauses until HideWonEffect
    /// finishes the pass.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0;
        m_WonLinesIndex = 0;

        if ((bool)m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
    }

    /// <summary>
    /// Stops audio and resets every line and every icon to its base state; null checks cover grid
    /// cells not yet filled.
    /// </summary>
    private void HideAllWonEffects()
    {
        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (CPayLine payline in m_PayLines)
        {
            payline.HideOutLines();
            payline.SetLabelBaseColor();
        }

        CSymbolBookOfAztec[,] m_Icons = m_Symbols;
        int width = m_Icons.GetLength(0);
        int height = m_Icons.GetLength(1);

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                CSymbolBookOfAztec icon = m_Icons[x, y];
                if (icon != null)
                {
                    icon.SetBaseColor();
                    icon.HideWonEffect();
                }
            }
        }
    }

    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineBookOfAztec wonLine = m_WonLines[m_WonLinesIndex];
        // First pass: each line's own time; later passes: WonEffectShowSecondTime.
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? wonLine.GetShowTime() : WonEffectShowSecondTime;

        // Before a scatter line shows, the per-icon effects from line wins are cleared across the
        // grid.
        if (wonLine.IsScatter())
        {
            CSymbolBookOfAztec[,] m_Icons = m_Symbols;
            int width = m_Icons.GetLength(0);
            int height = m_Icons.GetLength(1);

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    m_Icons[x, y].HideWonEffect();
                }
            }
        }

        wonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Ends the current line's effect and shows the next one. After the last line it branches once:
    /// scatter starts or extends the bonus round, a bonus spin runs the expanding-symbol step, auto
    /// takes the win and spins again, and manual play restarts the cycle.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0;

        bool IsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);

        m_WonLinesIndex++;

        if (m_WonLinesIndex >= m_WonLines.Count)
        {
            m_IsWonEffectEnabled = false;
            bool IsFirstShow = m_IsWonEffectShowFirstTime;
            m_IsWonEffectShowFirstTime = false;
            m_WonLinesIndex = 0;

            foreach (CPayLine payline in m_PayLines)
            {
                payline.HideOutLines();
                payline.SetLabelBaseColor();
            }

            if ((bool)m_IsBonusGameActive)
            {
                m_BonusBackAudio.Play();
            }

            // A scatter sets the free spins outside a bonus round and adds to them inside one: 3
            // left plus 10 gives 13. The panel gets the old bonus flag before the flag is set.
            if (IsScatter)
            {
                SetDarkColor();
                if (!(bool)m_IsBonusGameActive)
                {
                    m_BonusSpinCount = BonusSpinCount;
                }
                else
                {
                    m_BonusSpinCount += BonusSpinCount;
                }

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
                float Delay = CheckBonusGameIcon();
                StartCoroutine(DelayAction(Delay, () =>
                {
                    OnBonusEffectFinished();
                }));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();

                // The next auto spin is scheduled only while the tournament, if any, can continue.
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
                ShowAllWonEffects();
                // Only the end of the first pass starts the take/risk blinking, so it starts once
                // per spin.
                if (IsFirstShow)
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

    private void SetDarkColor()
    {
        // Icons darken only in ET_DarkColor mode; labels always do.
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            CSymbolBookOfAztec[,] m_Icons = m_Symbols;
            int width = m_Icons.GetLength(0);
            int height = m_Icons.GetLength(1);

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    m_Icons[x, y].SetDarkColor();
                }
            }
        }

        foreach (CPayLine payline in m_PayLines)
        {
            payline.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Shows the bonus panel in finished mode, zeroes the spins and offers take or risk on the win
    /// gathered during the round.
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
    /// Runs as a coroutine on this component, so pending callbacks stop if the object is disabled
    /// or destroyed.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    //Returns timeout to next action
    private float CheckBonusGameIcon()
    {
        // Expanding-symbol step of a bonus round. If the chosen bonus symbol appears on at least
        // its minimum count of reels, every reel holding one turns entirely into it. Each active
        // line then pays cost × bet for the number of those reels. Returns the seconds until the
        // sequence ends, and callers wait that long before the next action.
        RuntimeAnimatorController BonusAnimatorController = null;

        HideAllWonEffects();

        List<Vector2> pCells = new List<Vector2>();
        List<int> Indexs = new List<int>();
        List<CSymbolBookOfAztec> BonusSymbols = new List<CSymbolBookOfAztec>();
        // Collects every icon of the bonus type; pCells and Indexs record only the first one found
        // on each reel.
        for (int I = 0; I < CSlotMachineBase.ReelsCount; I++)
        {
            for (int J = 0; J < CSlotMachineBase.SymbolsCount; J++)
            {
                CSymbolBookOfAztec Icon = m_Symbols[I, J];
                if (Icon.GetSymbolType() == GetBonusIconType())
                {
                    BonusSymbols.Add(Icon);
                    // pCells and Indexs hold one entry per reel that shows the symbol.
                    if (!Indexs.Contains(I))
                    {
                        pCells.Add(new Vector2(I, J));
                        Indexs.Add(I);
                    }
                }
            }
        }
        int BonusSymbolsSize = pCells.Count;
        // Returns 0, so callers continue at once, when the symbol is absent or on too few reels
        // for its minimum size.
        if (BonusSymbolsSize == 0 || BonusSymbolsSize < BonusSymbols[0].GetMinSize())
        {
            return 0;
        }


        CSymbolBookOfAztec[,] m_Icons = m_Symbols;
        int width = m_Icons.GetLength(0);
        int height = m_Icons.GetLength(1);

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                m_Icons[x, y].HideWonEffect();
            }
        }

        // In greyscale mode the matched icons are restored to full colour first.
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            foreach (CSymbolBookOfAztec icon in BonusSymbols)
            {
                icon.SetDefaultMode();
            }
        }

        BonusAnimatorController = BonusSymbols[0].GetAnimatorController();

        float TotalTimeout = 0;

        // Every non-matching icon is greyed; TotalTimeout is still 0 here, so these run with a
        // zero delay.
        for (int I = 0; I < CSlotMachineBase.ReelsCount; I++)
        {
            for (int J = 0; J < CSlotMachineBase.SymbolsCount; J++)
            {
                CSymbolBookOfAztec Icon = m_Symbols[I, J];

                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    StartCoroutine(DelayAction(TotalTimeout, () =>
                    {
                        Icon.SetGrayScaleMode();
                    }));
                }
            }
        }
        //Set/Change Icon to Bonus Icon
        foreach (Vector2 vector in pCells)
        {
            for (int J = CSlotMachineBase.SymbolsCount - 1; J >= 0; J--)
            {
                CSymbolBookOfAztec Icon = m_Symbols[(int)vector.x, J];

                if (Icon.GetSymbolType() != GetBonusIconType())
                {
                    TotalTimeout += BonusSetingIconTimeout;
                    StartCoroutine(DelayAction(TotalTimeout, () =>
                    {
                        Icon.SetDefaultMode();
                    }));

                    StartCoroutine(DelayAction(TotalTimeout, () =>
                    {
                        Icon.SetBonusAnimatorController(BonusAnimatorController);
                    }));

                    StartCoroutine(DelayAction(TotalTimeout, () =>
                    {
                        m_Audio.PlayOneShot(IconsSetBonus);
                    }));
                }
            }
        }

        List<CWonLineBookOfAztec> BonusWonLines = new List<CWonLineBookOfAztec>();
        // Every active line pays the same amount: cost for the matched reel count × bet. Example:
        // cost 5 × bet 2 = 10 per line, 100 over 10 lines.
        int BonusIconSum = BonusSymbols[0].GetCost(BonusSymbolsSize) * GetBet();
        List<CSymbolBookOfAztec> SpecialSymbols = new List<CSymbolBookOfAztec>();
        for (int I = 0; I < m_ActivePayLinesCount; I++)
        {
            Vector2[] Cells = PayLinesConfig.GetLineCells(I);

            List<CSymbolBookOfAztec> pLineSymbols = new List<CSymbolBookOfAztec>();
            // A line's icons are its cells on the matched reels; SpecialSymbols collects them
            // across all lines, so shared icons appear more than once.
            for (int J = 0; J < pCells.Count; J++)
            {
                for (int N = 0; N < Cells.Length; N++)
                {
                    if (pCells[J].x == Cells[N].x)
                    {
                        CSymbolBookOfAztec Icon = m_Symbols[(int)Cells[N].x, (int)Cells[N].y];
                        pLineSymbols.Add(Icon);

                        SpecialSymbols.Add(Icon);
                    }
                }
            }

            CWonLineBookOfAztec wonLine = new CWonLineBookOfAztec(BonusIconSum,
                                                                 m_PayLines[I],
                                                                 Indexs,
                                                                 pLineSymbols,
                                                                 0,
                                                                 EWonType.WT_BONUS,
                                                                 m_Audio,
                                                                 IconsWonBonus
                                                                 );
            BonusWonLines.Add(wonLine);
        }

        for (int I = 0; I < SpecialSymbols.Count; I++)
        {
            CSymbolBookOfAztec SpecialIcon = SpecialSymbols[I];
            StartCoroutine(DelayAction(TotalTimeout + BonusPlayEffectTimeout, () =>
            {
                SpecialIcon.ShowWonEffect(EWonType.WT_BONUS);
            }));
        }

        // Lines are shown one per step after the conversions, each adding its pay to m_WinSum when
        // shown and hiding one step later. Example: conversions ending at 1.0 with 10 lines and a
        // 0.3 step show lines from 1.3 to 4.0 and finish at 4.3, the value returned.
        for (int I = 0; I < BonusWonLines.Count; I++)
        {
            TotalTimeout += BonusPlayEffectTimeout;
            CWonLineBookOfAztec wonLine = BonusWonLines[I];
            StartCoroutine(DelayAction(TotalTimeout, () =>
            {
                SetDarkColor();
            }));

            StartCoroutine(DelayAction(TotalTimeout, () =>
            {
                wonLine.ShowWonEffect(false);

                m_WinSum += BonusIconSum;
                WinText.text = m_WinSum.ToString();
                SetTournamentsWin(m_WinSum);

                m_BonusGame.SetWinText(m_WinSum);
            }));

            StartCoroutine(DelayAction(TotalTimeout + BonusPlayEffectTimeout, () =>
            {
                wonLine.HideWonEffect(false);
            }));
        }

        TotalTimeout += BonusPlayEffectTimeout;
        StartCoroutine(DelayAction(TotalTimeout, () =>
        {
            HideAllWonEffects();
        }));
        SavePlayerStates();
        return TotalTimeout;
    }

    /// <summary>
    /// Ends the bonus round when no free spins remain, else starts the next free spin.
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
    /// Enables take and risk and starts the blinking cycle, which repeats until StopWaitingEfect.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Schedules four sprite swaps, at 0, 0.5, 1.0 and 1.5 s, alternating which button looks
    /// enabled, plays the waiting sound and schedules itself again every PlayWaitingEffectTime
    /// while enabled.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            float PlayTime = 0;
            int EffectCount = 4;
            for (int I = 0; I < EffectCount; I++)
            {
                PlayTime = PlayWaitingEffectTime / EffectCount * I;
                bool IsTakeEnabled = I % 2 == 0;
                StartCoroutine(DelayAction(PlayTime, () =>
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
    /// Both sprites are restored before the flag is cleared, because SetTakeRiskButtonSprite does
    /// nothing once waiting is off; that same check makes swaps still pending harmless.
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
    /// Outside tournaments, bonus state goes to ObscuredPrefs and credits, lines, bet and win go
    /// through UserManager; in tournaments everything goes to the tournament object.
    /// </summary>
    public override void SavePlayerStates()
    {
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
        // Each saved value falls back to a default when its key is absent. The line count always
        // starts at MaxLines, and tournaments restart credits at DefaultCredits and take their bet
        // and progress from the current tournament data.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
        if (!m_IsTournamentActive)
        {
            m_Credits = !ObscuredPrefs.HasKey("Credits") ? DefaultCredits : ObscuredPrefs.GetInt("Credits");
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = !ObscuredPrefs.HasKey("BetIndex") ? DefaultBetIndex : ObscuredPrefs.GetInt("BetIndex");
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType") ? (int)ESymbolTypeBookOfAztec.ST_INVALID : ObscuredPrefs.GetInt("BonusIconType");
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            CCurrentTournamentData data = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = data.m_Bet;
            m_WinSum = data.m_WinSum;
            m_IsBonusGameActive = data.m_IsBonusGameActive;
            m_BonusIconType = data.m_BonusIconType;
            m_BonusSpinCount = data.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(data.m_ID, data.m_Score, data.m_SpinCount, data.m_TimeLeft);
        }
    }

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
    /// Checking also consumes the window: an accepted click resets the clock, so further clicks are
    /// rejected for ButtonDisabledTime seconds.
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

    /// <summary>
    /// SetTournamentsWin and AddTournamentsScore do nothing outside tournament mode.
    /// </summary>
    private void SetTournamentsWin(int _Win)
    {
        if ((bool)m_IsTournamentActive)
        {
            m_TournamentGame.SetWin(_Win);
        }
    }

    private void AddTournamentsScore(int _Score)
    {
        if ((bool)m_IsTournamentActive)
        {
            m_TournamentGame.AddScore(_Score);
        }
    }

    /// <summary>
    /// A running bonus round is allowed to finish even after the tournament can no longer continue;
    /// otherwise auto stops and the game ends.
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

    public override void OnTournamentTimeFinushed()
    {
        // Acts only when idle. The first test holds only while m_WonLines is empty, because
        // m_WonLinesIndex otherwise stays below its count; in other cases, later calls to
        // CheckTournamentsGame pick up the end.
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
