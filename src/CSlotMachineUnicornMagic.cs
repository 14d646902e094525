/*
 * Runs one slot machine scene: it loads saved credits, bet and bonus state, builds the pay lines
 * and two reel sets (base and bonus), and drives the spin cycle. StartSpin charges the bet, or
 * counts down a bonus spin, and starts each reel. The reels report back through OnSymbolFinished
 * and OnSymbolStopped, and once the last symbol stops, CheckPayLines scores the lines and scatters
 * into m_WinSum. Update and HideWonEffect then step through the won lines' timed effects, after
 * which play enters or extends the bonus game, continues auto spin, or waits for Take or Risk.
 * State is saved through ObscuredPrefs and UserManager after most changes, or handed to the
 * tournament game, which uses a fixed bet.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineUnicornMagic : CSlotMachineBase
{
  /// <summary>
  /// Spacing in world units between symbol cells. CoordToPos and the label offset methods scale by
  /// it.
  /// </summary>
  public static Vector2 CellSize = new Vector2(1.4f, 1.285f);
  /// <summary>
  /// Number of label steps a cell's height is split into: 1.285 / 5 gives 0.257 per step.
  /// </summary>
  public static int LabelOnSymbol = 5;

  /// <summary>
  /// Decides whether lines are scored from their first or last cell, and which reels count as still
  /// to land in OnSymbolFinished.
  /// </summary>
  public ECheckPayLinesType CheckType;
  /// <summary>
  /// Used only when no saved "BetIndex" key exists.
  /// </summary>
  public int DefaultBetIndex;
  /// <summary>
  /// Needs at least ReelsCount entries. InitReels reparents them under this object.
  /// </summary>
  public CReelUnicornMagic[] BaseReel;
  public CReelUnicornMagic[] BonusReel;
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
  /// Per-line bet values indexed by m_BetLineIndex. They are ignored while a tournament is active.
  /// </summary>
  public int[] BetLineConfig;
  public CBonusGameUnicornMagic m_BonusGame;
  public CRiskGameUnicornMagic m_RiskGame;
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
  /// Indexed by m_ScatterCount - 1 when a landing reel holds a scatter.
  /// </summary>
  public List<AudioClip> Scatters;
  /// <summary>
  /// These three lists are indexed by the symbol type cast to int. Entry 11 is used for pure wild
  /// wins.
  /// </summary>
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

  public int DefaultCredits = 1000;
  public float SpinSpeed = 0.5f;
  public float SpinTime = 2.0f;
  public float ScatterSpinSpeed = 0.7f;
  public float ScatterSpinTime = 1.5f;
  /// <summary>
  /// Start overwrites both bounds from UserManager. Random.Range(int, int) excludes the upper
  /// bound, so -5 and 5 give offsets -5..4.
  /// </summary>
  public int RandMin = -5;
  public int RandMax = 5;
  /// <summary>
  /// Percent chance, from a roll of 0..99, that a bonus spin keeps its raw offset; every other roll
  /// asks the reel for an offset without a scatter.
  /// </summary>
  public int ChanceGetScatterInBonusGame = 2;
  /// <summary>
  /// Per-reel start delay multiplied by the reel's position in start order.
  /// </summary>
  public float ReelDelayTime = 0.4f;
  public float ShowStopSpinButtonTimeOut = 1.6f;
  /// <summary>
  /// Spins granted by each scatter win, or added to the remaining count if the bonus is already
  /// running.
  /// </summary>
  public int BonusSpinCount = 10;
  public float BonusSetingIconTimeout = 0.25f;
  public float BonusPlayEffectTimeout = 0.3f;
  public float AutoSpinTimeout = 0.5f;
  public float ExitTimeout = 1.0f;

  private CReelUnicornMagic[] m_Reels;
  private CReelUnicornMagic[] m_Reels_Base;
  private CReelUnicornMagic[] m_Reels_Bonus;
  private CPayLine[] m_PayLines;
  private CSymbolUnicornMagic[,] m_Symbols;
  /// <summary>
  /// Symbols still moving, seeded from the reels' StartSpin return values. Zero or less means the
  /// reels are idle, which UpdateBetLineControls and OnTournamentTimeFinushed rely on.
  /// </summary>
  private int m_SpinedSymbolsCount;
  /// <summary>
  /// Per reel, how many visible cells have reported in OnSymbolFinished. It reaches SymbolsCount
  /// when that reel has landed.
  /// </summary>
  private int[] m_SpinedReels;
  /// <summary>
  /// Per-row counters consumed by the label offset methods. They are reset only in InitPayLines.
  /// </summary>
  private int[] m_LeftLabelPositionYOffsets;
  private int[] m_RightLabelPositionYOffsets;
  /// <summary>
  /// Results of the last CheckPayLines. m_WonLinesIndex selects the one whose effect is showing.
  /// </summary>
  private List<CWonLineUnicornMagic> m_WonLines;
  private int m_WonLinesIndex;
  private bool m_IsWonEffectEnabled;
  /// <summary>
  /// Grows in Update up to ButtonDisabledTime. IsButtonClickEnabled resets it to make the debounce.
  /// </summary>
  private float m_ButtonDisabledTimeout;
  private float m_WonEffectTime;
  private float m_EffectTimeout;
  /// <summary>
  /// A run longer than 2 and shorter than 5 gets the middle sound. A run of 5 or more gets the
  /// extra effect and the long sound.
  /// </summary>
  private int ShortWonEffectIconCount = 2;
  private int ExtraWonEffectIconCount = 5;
  /// <summary>
  /// True during the first pass through the won lines: each line then shows for its own time and
  /// the waiting effect follows. Later passes use WonEffectShowSecondTime.
  /// </summary>
  private bool m_IsWonEffectShowFirstTime = true;
  private bool m_CanShowStopSpinButton;
  private float m_ShowStopSpinButtonTime;
  private bool m_IsAutoSpin;
  private float ButtonDisabledTime = 0.3f;
  private float WonEffectShowSecondTime = 1.0f;
  private float WonEffectTime = 2.0f;
  private float ExtraWonEffectTime = 4.0f;
  private float ScatterEffectTime = 6.0f;
  private ObscuredInt m_Credits;
  private ObscuredInt m_BetLineIndex;
  private ObscuredInt m_ActivePayLinesCount;
  private ObscuredInt m_WinSum;
  private ObscuredBool m_IsBonusGameActive;
  /// <summary>
  /// -1 means no bonus icon. SetBonusIconType(ST_INVALID) is used when a bonus ends.
  /// </summary>
  private ObscuredInt m_BonusIconType = -1;
  private ObscuredInt m_BonusSpinCount;
  /// <summary>
  /// Set when a bonus finishes, so TryShowVideoAds shows one video on the next take or risk close.
  /// </summary>
  private bool m_WasBonusGamePlaing;
  private bool m_IsRiskGameActive;
  private int m_ScatterCount;
  /// <summary>
  /// Allows the scatter spin extension once per spin. StartSpin sets it and StopSpin clears it.
  /// </summary>
  private bool m_CanContinueSpin;
  private bool m_IsWaitingEnabled;
  private Coroutine m_WaitingEffect;
  private float PlayWaitingEffectTime = 2.0f;
  /// <summary>
  /// Fixed to grayscale here. It enables the symbol darkening in SetGreyscaleIconMode and
  /// SetDarkColor.
  /// </summary>
  private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
  private AudioSource m_Audio;
  private AudioSource m_BonusBackAudio;
  [HideInInspector]
  public AudioSource m_ButtonsAudio;

  public ObscuredBool m_IsTournamentActive = false;
  /// <summary>
  /// Replaces every BetLineConfig value while a tournament runs. LoadPlayerStates overwrites it
  /// from the tournament data.
  /// </summary>
  private int m_TournamentBet = 10;
  public CTournamentGame m_TournamentGame;

  void Start()
  {
    if (m_AdsSystem != null)
    {
      m_AdsSystem.ShowBanners();
    }

    // Keeps the screen awake and holds the frame rate at 10 without vsync while loading. Init
    // raises it to 40 with vsync once setup ends.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    QualitySettings.vSyncCount = 0;
    Application.targetFrameRate = 10;

    // Every scene camera gets the base class DisplayAspect, so the reels, icons, lines and UI stay
    // aligned.
    GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
    GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
    GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
    GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

    m_Audio = GetComponent<AudioSource>();
    m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
    m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

    // Spin randomness and the bonus scatter chance come from UserManager, replacing the Inspector
    // values.
    RandMin = UserManager.Instance.SlotSpinRandMin;
    RandMax = UserManager.Instance.SlotSpinRandMax;
    ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

    // The key must be set before LoadPlayerStates reads any ObscuredPrefs value.
    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
    LoadPlayerStates();

    Init();
  }

  private void Init()
  {
    // Order matters. InitReels ends in SetCurrentReel, which needs m_IsBonusGameActive, already
    // loaded by Start. The sub-games get this instance before any saved bonus resumes.
    InitPayLines();
    InitReels();
    InitSymbols();
    m_BonusGame.Init(this);
    m_RiskGame.Init(this);
    m_TournamentGame.Init(this);
    m_MenuInfo.Init(this);

    // A tournament hides the line and bet controls, and with them all pay lines.
    SetBaseGameControlsVisible(!m_IsTournamentActive);

    // A restored bonus with spins left resumes at once. A saved flag with zero spins is cleared
    // and the base reels set back.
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

    // The tournament game starts after any saved bonus has been resumed.
    if (m_IsTournamentActive)
    {
      m_TournamentGame.StartGame();
    }

    // A win left unpaid from the last session is paid into credits at load, unless a bonus is
    // still running. For example, credits 500 and win 120 become credits 620 and win 0.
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
    // CheckCredits can lower the bet or line count to fit the credits, or end the game, so it runs
    // after the texts are set. A bonus spin costs nothing, so it is skipped then.
    if (!m_IsBonusGameActive)
    {
      CheckCredits();
    }
    m_WonLines = new List<CWonLineUnicornMagic>();
    m_IsAutoSpin = false;
    m_ScatterCount = 0;

    // Restores normal frame pacing after the low-rate loading phase set in Start.
    QualitySettings.vSyncCount = 1;
    Application.targetFrameRate = 40;
  }

  void Update()
  {
    // Debounce clock: it stops counting once it reaches ButtonDisabledTime, and
    // IsButtonClickEnabled resets it.
    if (m_ButtonDisabledTimeout < ButtonDisabledTime)
    {
      m_ButtonDisabledTimeout += Time.deltaTime;
    }

    // For manual base spins only, the stop button appears after ShowStopSpinButtonTimeOut seconds
    // (1.6 by default). OnSymbolStopped or StopSpin cancels it earlier.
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

    // Each won line shows until m_EffectTimeout. HideWonEffect then moves to the next line or ends
    // the cycle.
    if (m_IsWonEffectEnabled)
    {
      m_WonEffectTime += Time.deltaTime;
      if (m_WonEffectTime > m_EffectTimeout)
      {
        HideWonEffect();
      }
    }
  }

  public void StartSpin()
  {
    // Resets the per-spin scatter tracking and clears the previous result's effects before the
    // reels move.
    m_ScatterCount = 0;
    m_CanContinueSpin = true;
    m_IsWonEffectEnabled = false;
    m_WonLinesIndex = 0;
    HideAllWonEffects();

    if (m_IsBonusGameActive)
    {
      // A bonus spin is free and only counts down. OnBonusEffectFinished ends the bonus when the
      // count reaches zero.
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
        // The cost is bet times active lines, for example 5 × 20 = 100. No balance check happens
        // here; CheckCredits and UpdateBetLineControls keep that product within credits.
        m_Credits = m_Credits - GetBet() * m_ActivePayLinesCount;
        CreditsText.text = m_Credits.ToString();
        m_WasBonusGamePlaing = false;
      }
    }

    SpinButton.interactable = false;
    
    // Auto spins and bonus spins get neither the delayed stop button nor the Auto button.
    if (!m_IsAutoSpin && !m_IsBonusGameActive)
    {
      m_CanShowStopSpinButton = true;
      m_ShowStopSpinButtonTime = 0;
      AutoButton.gameObject.SetActive(true);
    }

    m_SpinedSymbolsCount = 0;
    for (int ReelIndex = m_Reels.Length, I = 0; I < ReelIndex; ++I)
    {
      // CPT_RightToLeft reverses the start order, but the delay is taken from I. Reels therefore start one
      // after another in check order: with 5 reels and 0.4 s, reel 4 starts at 0, reel 3 at 0.4
      // and reel 0 at 1.6.
      int ReelI = CheckType == ECheckPayLinesType.CPT_RightToLeft ? ReelIndex - 1 - I : I;

      // Extra distance added to the reel's travel, within RandMin..RandMax-1.
      int SpinOffset = Random.Range(RandMin, RandMax);
      // With the default 2, rolls 2..99 (98 of 100) give an offset chosen by the reel to avoid a
      // scatter. Rolls 0 and 1 keep the raw offset.
      if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
      {
        SpinOffset = m_Reels[ReelI].GetSpinOffsetWithoutScatter(SpinOffset);
      }
      // Each reel returns how many symbols will report through OnSymbolStopped. The sum is the
      // countdown that triggers CheckPayLines.
      m_SpinedSymbolsCount += m_Reels[ReelI].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * I, SpinOffset);
      m_SpinedReels[I] = 0;
    }

    UpdateBetLineControls();
    // Saved right after the charge, so the deducted credits and the lowered bonus spin count
    // persist before the result is known.
    SavePlayerStates();
    if (!m_IsBonusGameActive)
    {
      // Bonus spins have their own background audio, so the spin sound plays only in the base
      // game.
      m_Audio.PlayOneShot(ReelSpin);
    }
  }

  public void StopSpin()
  {
    // Stops the reels early. Clearing m_CanContinueSpin keeps OnSymbolFinished from adding scatter
    // extension time to a manual stop.
    m_Audio.Stop();
    StopSpinButton.gameObject.SetActive(false);
    m_CanShowStopSpinButton = false;
    m_CanContinueSpin = false;
    foreach (CReelUnicornMagic Reel in m_Reels)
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
  /// In a tournament every index gives m_TournamentBet, so the index loops in CheckCredits all see
  /// one flat bet.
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

  public void SetBonusIconType(ESymbolTypeUnicornMagic _BonusType)
  {
    m_BonusIconType = (int)_BonusType;
  }

  public ESymbolTypeUnicornMagic GetBonusIconType()
  {
    // The obscured value is read as an int first, then cast to the enum.
    return (ESymbolTypeUnicornMagic)(int)m_BonusIconType;
  }

  public int GetBonusSpinCount()
  {
    return m_BonusSpinCount;
  }

  private void InitReels()
  {
    // Both reel sets get the same reel indices 0..ReelsCount-1 and a random start offset.
    // SetCurrentReel then picks the one matching the loaded bonus flag.
    m_Reels_Base = new CReelUnicornMagic[ReelsCount];
    m_Reels_Bonus = new CReelUnicornMagic[ReelsCount];
    m_SpinedReels = new int[ReelsCount];

    for (int ReelI = 0;ReelI < ReelsCount;++ReelI)
    {
      CReelUnicornMagic Reel = BaseReel[ReelI];
      Reel.Init(this, ReelI);
      Reel.GetComponent<Transform>().SetParent(transform);
      Reel.MoveOn(Random.Range(RandMin, RandMax));
      m_Reels_Base[ReelI] = Reel;
    }

    for (int ReelI = 0; ReelI < ReelsCount; ++ReelI)
    {
      CReelUnicornMagic Reel = BonusReel[ReelI];
      Reel.Init(this, ReelI);
      Reel.GetComponent<Transform>().SetParent(transform);
      Reel.MoveOn(Random.Range(RandMin, RandMax));
      m_Reels_Bonus[ReelI] = Reel;
    }

    SetCurrentReel(m_IsBonusGameActive);
  }

  /// <summary>
  /// Swaps which set m_Reels points to and shows only that set's symbols. m_Symbols is refilled
  /// from the new set by OnSymbolFinished on the next spin.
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

  void SetVisibleStatusReel(CReelUnicornMagic[] ReelList, bool IsVisible)
  {
    foreach (CReelUnicornMagic Reel in ReelList)
    {
      foreach (CSymbolUnicornMagic Symbol in Reel.m_Symbols)
      {
        Symbol.gameObject.SetActive(IsVisible);
      }
    }
  }

  private void InitPayLines()
  {
    // Clears the label counters, so the GetLeft/RightLabelPositionYOffset calls made while lines
    // are created start each row at offset 0.
    m_LeftLabelPositionYOffsets = new int[SymbolsCount];
    m_RightLabelPositionYOffsets = new int[SymbolsCount];
    for (int i = 0; i < SymbolsCount; ++i)
    {
      m_LeftLabelPositionYOffsets[i] = 0;
      m_RightLabelPositionYOffsets[i] = 0;
    }

    int Lines = PayLinesConfig.GetLinesCount();
    m_PayLines = new CPayLine[Lines];
    Transform MyTransform = GetComponent<Transform>();

    for (int LineI = 0; LineI < Lines; ++LineI)
    {
      // One line instance per configured pay line, cloned from PayLineBase, given its colour and
      // cells, and parented under this object.
      CPayLine PayLine = Instantiate(PayLineBase) as CPayLine;
      PayLine.Init(this, LineI, Lines, PayLinesConfig.GetLineColor(LineI),
      PayLinesConfig.GetLineCells(LineI), false, PayLinesConfig.LeftLabelX,
      PayLinesConfig.RighLabelX, true, true);
      PayLine.GetComponent<Transform>().SetParent(MyTransform);
      m_PayLines[LineI] = PayLine;
    }
  }

  /// <summary>
  /// Builds a fresh line through the scattered cells on each scatter win, using index 0, count 0,
  /// the scatter colour and the true flag the regular lines get as false.
  /// </summary>
  private CPayLine CreateScatterLine(List<Vector2> _Cells)
  {
    CPayLine PayLine = Instantiate(PayLineBase) as CPayLine;
    PayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX,
              PayLinesConfig.RighLabelX, true, true);
    Transform MyTransform = GetComponent<Transform>();
    PayLine.GetComponent<Transform>().SetParent(MyTransform);
    return PayLine;
  }

  private void InitSymbols()
  {
    // Grid indexed [reel, row]. OnSymbolFinished fills it as symbols land.
    m_Symbols = new CSymbolUnicornMagic[ReelsCount, SymbolsCount];
  }

  public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolUnicornMagic _Symbol)
  {
    // Symbols outside the visible rows also report in, but only visible rows are recorded and
    // counted.
    if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)  return;

    m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
    ++m_SpinedReels[_ReelIndex];

    if (_Symbol.GetSymbolType() == ESymbolTypeUnicornMagic.ST_SCATTER)
    {
      ++m_ScatterCount;
    }

    // A reel has landed once all SymbolsCount of its visible cells have reported. Only then is its
    // sound chosen and a scatter extension considered.
    int Count = m_Reels.Length;
    if (m_SpinedReels[_ReelIndex] == SymbolsCount)
    {
      bool HasScatter = false;
      for (int I = 0; I < SymbolsCount; ++I)
      {
        if (m_Symbols[_ReelIndex, I].GetSymbolType() == ESymbolTypeUnicornMagic.ST_SCATTER)
        {
          HasScatter = true;
          break;
        }
      }

      // Reels that land after this one. Left to right with 5 reels, reel 1 landing leaves 3. Right
      // to left, the count is the reel index itself.
      int ReelsLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex : Count - _ReelIndex - 1;
      // The scatter sound plays only if this reel holds a scatter and three scatters are still
      // possible. A first scatter on reel 0 of 5 gives 1 + 4 ≥ 3, so Scatters[0] plays; a first
      // scatter on reel 3 gives 1 + 1 < 3, so ReelStop plays.
      AudioClip SoundClip = (!HasScatter || m_ScatterCount + ReelsLeft < 3) ? ReelStop : Scatters[m_ScatterCount - 1];
      m_Audio.PlayOneShot(SoundClip);
      // Once two scatters are down and reels still to stop remain, those reels keep spinning with
      // staggered extra time. With ScatterSpinTime 1.5 they get 1.5, 2.25 and 3.0 seconds.
      // Clearing m_CanContinueSpin limits this to once per spin, and StopSpin clears it so a
      // manual stop is never extended.
      if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
      {
        // The bonus spin loop starts once the scatter sound has finished.
        StartCoroutine(DelayAction(SoundClip.length, delegate
        {
          m_Audio.Stop();
          m_Audio.PlayOneShot(ReelSpinBonus);
        }));
        float SpinTime = ScatterSpinTime;
        for (int I = 1; I <= ReelsLeft; ++I)
        {
          // Steps from the landed reel toward the unlanded ones, in check direction.
          m_Reels[CheckType == ECheckPayLinesType.CPT_RightToLeft ? _ReelIndex - I : _ReelIndex + I].ContinueSpin(SpinTime, ScatterSpinSpeed);
          SpinTime += ScatterSpinTime / 2.0f;
        }
        m_CanContinueSpin = false;
      }
    }
  }

  public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolUnicornMagic _Symbol)
  {
    // The last stopped symbol waits one ReelStop length so its sound finishes, then scores the
    // spin and hides the stop button. The <= check keeps extra reports from going negative.
    --m_SpinedSymbolsCount;
    if (m_SpinedSymbolsCount <= 0)
    {
      m_Audio.Stop();
      StartCoroutine(DelayAction(ReelStop.length, delegate {
        CheckPayLines();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
      }));
    }
  }

  /// <summary>
  /// Called when the bonus panel closes. The bonus flag is set from whether the bonus has finished,
  /// and the flag is saved before any further step.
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

    // After a finished bonus: remember to show an ad later, clear the bonus icon, and wait for
    // Take or Risk.
    if (_IsBonusGameFinished)
    {
      m_WasBonusGamePlaing = true;
      SetBonusIconType(ESymbolTypeUnicornMagic.ST_INVALID);
      PlayWaitingTakeWon();
    }
    else if (IsBonusGameActive)
    {
      // CheckBonusGameIcon saves state and returns a zero delay before the next bonus spin.
      float DeltaTime = CheckBonusGameIcon();
      StartCoroutine(DelayAction(DeltaTime, delegate {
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
    // Locks Take and Risk while the chosen card resolves. OnRiskGameFinished re-enables them.
    TakeButton.interactable = false;
    RiskButton.interactable = false;
  }

  /// <summary>
  /// A loss zeroes the win and leaves only the close button. A win doubles it, for example 150 to
  /// 300. A dead heat keeps the win unchanged. The result is saved and passed on to the tournament.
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
    // After the risk panel closes, the credits and the tournament state are checked again, since
    // the win may have been lost.
    CheckCredits();
    CheckTournamentsGame();
  }

  /// <summary>
  /// The exit waits ExitTimeout so the close sound can play, and shuts down the ads system before
  /// loading the scene. The two exits below do the same.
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
      // Records this scene's name so the free credits scene can return to it.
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

  public void IncActivePayLines()
  {
    // SetActivePayLinesCount rejects counts outside 1..m_PayLines.Length and ignores calls within
    // the debounce time.
    SetActivePayLinesCount(m_ActivePayLinesCount + 1);
  }

  public void DecActivePayLines()
  {
    SetActivePayLinesCount(m_ActivePayLinesCount - 1);
  }

  public void IncBetLine()
  {
    // SetBetLineIndex rejects indices outside BetLineConfig.
    SetBetLineIndex(m_BetLineIndex + 1);
  }

  public void DecBetLine()
  {
    SetBetLineIndex(m_BetLineIndex - 1);
  }

  public void OnCheatBonusButtonClick()
  {
    // Forces five bonus spins. ShowPanel gets the flag's value before it is set to true, in the
    // same order HideWonEffect uses.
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
    // Shows or hides the debug panel.
    DebugPanel.SetActive(!DebugPanel.activeSelf);
  }

  public void OnInfoButtonClick()
  {
    if (IsButtonClickEnabled())
    {
      // Stops the won-line cycle before the info menu covers the reels, then refreshes the pay
      // table for the current bet and lines.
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
      // Takes effect at the next result: CheckPayLines and HideWonEffect read m_IsAutoSpin to
      // decide whether to take the win and spin again on their own.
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
      // If effects are still showing, the result was never offered, so Take, Risk and Spin are
      // restored here.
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
      // Closes an open risk game first so its panel and buttons reset before the win is paid.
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

  public void OnRiskButtonClick()
  {
    // Not debounced. It marks the risk game active, which also locks the bet controls in
    // UpdateBetLineControls.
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
    // An ad shows only if a bonus just finished.
    TryShowVideoAds();
  }

  private void TakeWin()
  {
    m_IsWonEffectEnabled = false;
    m_WonLinesIndex = 0;
    HideAllWonEffects();

    // Credits always absorb m_WinSum. The sound, texts, tournament score and save happen only for
    // a positive win.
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
    // Paying may change what is affordable, and in a tournament it may end the game.
    CheckCredits();
    CheckTournamentsGame();
  }

  /// <summary>
  /// Always true in a tournament. Otherwise the bet is first lowered until bet × lines fits credits
  /// plus unpaid win, stopping at index 0; then the lines are lowered until it fits. With bets
  /// {1,2,5,10}, index 3, 20 lines and 100 credits: 200 is too much, 5 × 20 = 100 fits, so index 2
  /// with 20 lines. If even one line at the lowest bet does not fit, GameOver runs and false is
  /// returned.
  /// </summary>
  private bool CheckCredits()
  {
    if (m_IsTournamentActive)
    {
      return true;
    }
    else
    {
      bool CreditsEnabled = false;
      int TotalCredits = m_Credits + m_WinSum;

      for (int BetI = m_BetLineIndex; BetI >= 0; --BetI)
      {
        if (BetI == 0 || GetBetByIndex(BetI) * m_ActivePayLinesCount <= TotalCredits)
        {
          m_BetLineIndex = BetI;
          break;
        }
      }

      for (int PayLinesI = m_ActivePayLinesCount; PayLinesI >= 1; --PayLinesI)
      {
        if (GetBet() * PayLinesI <= TotalCredits)
        {
          m_ActivePayLinesCount = PayLinesI;
          CreditsEnabled = true;
          break;
        }
      }

      UpdateBetLineControls();
      if (!CreditsEnabled)
      {
        GameOver();
        return false;
      }
      return true;
    }
  }

  public void GameOver()
  {
    // Disables every play control. A tournament also ends and its final score is shown.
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

  private void SetActivePayLinesCount(int _Count)
  {
    if (IsButtonClickEnabled() && _Count >= 1 && _Count <= m_PayLines.Length)
    {
      m_IsWonEffectEnabled = false;
      m_WonLinesIndex = 0;
      HideAllWonEffects();

      // Hides the lines that were active, then shows the first _Count lines. The ShowLine argument
      // says whether the info menu is open.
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

  private void UpdateBetLineControls()
  {
    // The increase buttons require the next step to fit m_Credits alone. All four buttons stay
    // locked while auto, bonus, effects, risk, spinning or an unpaid win is in progress.
    BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
    LinesText.text = m_ActivePayLinesCount.ToString();
    BetLineText.text = GetBet().ToString();

    bool IncLinesButtonEnabled = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
    bool IncBetLineButtonEnabled = m_BetLineIndex < (BetLineConfig.Length - 1) && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;
    bool IsButtonsEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;
    IncLinesButton.interactable = IsButtonsEnabled && IncLinesButtonEnabled;
    IncBetLineButton.interactable = IsButtonsEnabled && IncBetLineButtonEnabled;

    DecLinesButton.interactable = IsButtonsEnabled && m_ActivePayLinesCount > 1;
    DecBetLineButton.interactable = IsButtonsEnabled && m_BetLineIndex > 0;

    // Lines above the active count are always hidden, whatever was shown before.
    for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; ++i)
    {
      m_PayLines[i].HideLine();
    }
  }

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

    // Hiding the controls also hides every pay line.
    if (!_IsVisible)
    {
      for (int i = 0; i < m_PayLines.Length; ++i)
      {
        m_PayLines[i].HideLine();
      }
    }
  }

  private void TryUpdateMenuInfo()
  {
    // The pay table updates only when the info menu is open.
    if (m_MenuInfo.isActiveAndEnabled)
    {
      m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
    }
  }

  public override Vector2 CoordToPos(Vector2 _Coord)
  {
    // Centres the grid on the origin using integer halves. With 5 reels and 3 rows, cell (0,0)
    // maps to (-2.8, -1.285) and cell (2,1) to (0,0).
    return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
  }

  /// <summary>
  /// Each call for a row takes the next counter value and alternates around the centre, with
  /// integer halving before the scale. Calls 0..4 give 0, -0.257, +0.257, -0.514, +0.514.
  /// </summary>
  public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
  {
    float Result = CellSize.y / LabelOnSymbol;
    int Index = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
    if (Index % 2 != 0)
    {
      Index = -Index - 1;
    }

    return Index / 2 * Result;
  }

  public override float GetRightLabelPositionYOffset(int _SymbolIndex)
  {
    // Same alternation as the left side, using the right counters.
    float Result = CellSize.y / LabelOnSymbol;
    int Index = m_RightLabelPositionYOffsets[_SymbolIndex]++;
    if (Index % 2 != 0)
    {
      Index = Index * -1 - 1;
    }

    return Index / 2 * Result;
  }

  private void CheckPayLines()
  {
    // Every bonus win, line or scatter, pays three times.
    int CostMultiplier = !IsBonusGameActive() ? 1 : 3;
    m_WonLinesIndex = 0;
    m_IsWonEffectEnabled = false;
    m_WonLines.Clear();

    // Each active line is walked from its start cell in check direction, collecting the run of
    // matching symbols. Wilds stand in for any symbol, and the pure wild prefix is tracked
    // separately.
    for (int LineI = 0; LineI < m_ActivePayLinesCount; ++LineI)
    {
      List<int> StartWonIcons = new List<int>();
      List<CSymbolUnicornMagic> WonWonIconSymbols = new List<CSymbolUnicornMagic>();
      List<int> WonIcons = new List<int>();
      List<CSymbolUnicornMagic> WonSymbols = new List<CSymbolUnicornMagic>();

      Vector2[] PLC = PayLinesConfig.GetLineCells(LineI);
      int SymbolI = CheckType == ECheckPayLinesType.CPT_RightToLeft ? PLC.Length - 1 : 0;
      bool HasWild = false;

      CSymbolUnicornMagic ContinueSymbol = m_Symbols[(int)PLC[SymbolI].x, (int)PLC[SymbolI].y];
      ESymbolTypeUnicornMagic ContinueSymboltype = ContinueSymbol.GetSymbolType();
      // A leading wild leaves the type unset (ST_INVALID), so the first non-wild symbol that
      // follows fixes the line's type.
      ESymbolTypeUnicornMagic SymbolType = (ContinueSymboltype != ESymbolTypeUnicornMagic.ST_WILD) ? ContinueSymboltype : ESymbolTypeUnicornMagic.ST_INVALID;

      StartWonIcons.Add(SymbolI);
      WonWonIconSymbols.Add(ContinueSymbol);

      if (ContinueSymboltype == ESymbolTypeUnicornMagic.ST_WILD)
      {
        WonIcons.Add(SymbolI);
        WonSymbols.Add(ContinueSymbol);
        HasWild = true;
      }

      for (int i = 1; i < PLC.Length; ++i)
      {
        int NextSymbolI = CheckType == ECheckPayLinesType.CPT_RightToLeft ? SymbolI - i : i;
        CSymbolUnicornMagic NextSymbol = m_Symbols[(int)PLC[NextSymbolI].x, (int)PLC[NextSymbolI].y];
        ESymbolTypeUnicornMagic NextSymboltype = NextSymbol.GetSymbolType();
        // The run ends at any scatter, after a scatter first cell, or at a non-wild symbol of
        // another type. A scatter start therefore gives a run of 1.
        if (NextSymboltype == ESymbolTypeUnicornMagic.ST_SCATTER || SymbolType == ESymbolTypeUnicornMagic.ST_SCATTER ||
                (SymbolType != ESymbolTypeUnicornMagic.ST_INVALID && SymbolType != NextSymboltype
                && NextSymboltype != ESymbolTypeUnicornMagic.ST_WILD))
        {
          break;
        }

        // ContinueSymbol ends up as the last non-wild in the run, which sets the cost and minimum
        // length. On an all-wild line it stays the first wild.
        if (NextSymboltype != ESymbolTypeUnicornMagic.ST_WILD)
        {
          SymbolType = NextSymboltype;
          ContinueSymbol = NextSymbol;
        }
        else
        {
          HasWild = true;
        }

        StartWonIcons.Add(NextSymbolI);
        WonWonIconSymbols.Add(NextSymbol);

        // WonIcons collects the wilds from the line's start. Any symbol that is not a wild clears
        // it for good, so it can pay as a pure wild line.
        if (WonIcons.Count == i && NextSymboltype == ESymbolTypeUnicornMagic.ST_WILD)
        {
          WonIcons.Add(NextSymbolI);
          WonSymbols.Add(NextSymbol);
        }
        else
        {
          WonIcons.Clear();
          WonSymbols.Clear();
        }

        ContinueSymboltype = NextSymboltype;
      }

      // Count is the run length and MinSize the length that symbol needs to pay.
      int Count = StartWonIcons.Count;
      int MinSize = ContinueSymbol.GetMinSize();

      int WonIconsCount = WonIcons.Count;
      // With no wild prefix, the wild threshold stays at the reel count. A wild prefix uses the
      // wild's own minimum size.
      int ReelWildCount = GetReelsCount();
      if (WonIconsCount != 0)
      {
        ReelWildCount = WonSymbols[0].GetMinSize();
      }

      if (Count >= MinSize || WonIconsCount >= ReelWildCount)
      {
        // Any wild in the run doubles the symbol win. For example, cost(3) = 5, bet 2, a wild
        // present and a bonus spin give 5 × 2 × 2 × 3 = 60.
        int WinMultiplier = HasWild ? 2 : 1;
        int WinSum = ContinueSymbol.GetCost(Count) * GetBet() * WinMultiplier * CostMultiplier;

        int WinWild = 0;
        if (WonIconsCount != 0)
        {
          WinWild = WonSymbols[0].GetCost(WonIconsCount) * GetBet() * CostMultiplier;
        }

        // Pays the greater of the symbol win and the pure wild win. On a tie, the wild win is
        // taken.
        if (WinSum > WinWild)
        {
          float EffectTime = WonEffectTime;
          EWonType WonType = EWonType.WT_BASE;
          // Runs of 2 or fewer keep the short sound and the base effect.
          AudioClip SoundClip = IconsWonShort[(int)ContinueSymbol.GetSymbolType()];

          if (Count > ShortWonEffectIconCount && Count < ExtraWonEffectIconCount)
          {
            EffectTime = WonEffectTime;
            WonType = EWonType.WT_BASE;
            SoundClip = IconsWonMiddle[(int)ContinueSymbol.GetSymbolType()];
          }
          else if (Count >= ExtraWonEffectIconCount)
          {
            EffectTime = ExtraWonEffectTime;
            WonType = EWonType.WT_EXTRA;
            SoundClip = IconsWonLong[(int)ContinueSymbol.GetSymbolType()];
          }

          // Greys all symbols only before the first won line of this result is added.
          SetGreyscaleIconMode();
          foreach (CSymbolUnicornMagic Symbol in WonWonIconSymbols)
          {
            Symbol.ShowWonEffect(WonType);
          }
          m_WonLines.Add(new CWonLineUnicornMagic(WinSum, m_PayLines[LineI],
          StartWonIcons, WonWonIconSymbols, EffectTime, WonType, m_Audio, SoundClip));
          m_WinSum += WinSum;
        }
        else
        {
          SetGreyscaleIconMode();
          // The wild branch marks every symbol in the run but records only the wild prefix as the
          // won line.
          AudioClip WildSoundClip = IconsWonShort[11];
          if (WonIconsCount > ShortWonEffectIconCount && WonIconsCount < ExtraWonEffectIconCount)
          {
            WildSoundClip = IconsWonMiddle[11];
          }
          else if (WonIconsCount >= ExtraWonEffectIconCount)
          {
            WildSoundClip = IconsWonLong[11];
          }

          foreach (CSymbolUnicornMagic WonSymbol in WonWonIconSymbols)
          {
            WonSymbol.ShowWonEffect(EWonType.WT_BASE);
          }
          m_WonLines.Add(new CWonLineUnicornMagic(WinWild, m_PayLines[LineI],
          WonIcons, WonSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, WildSoundClip));
          
          m_WinSum += WinWild;
        }
      }
    }

    List<Vector2> Cells = new List<Vector2>();
    List<int> WonIconsI = new List<int>();
    List<CSymbolUnicornMagic> WonSymbolsI = new List<CSymbolUnicornMagic>();
    int ScatterI = 0;
    // Scatters pay anywhere on the grid, not along lines. ScatterI counts them in grid order.
    for (int ReelI = 0;ReelI < ReelsCount; ++ReelI)
    {
      for (int SymbolI = 0;SymbolI < SymbolsCount; ++SymbolI)
      {
        CSymbolUnicornMagic Symbol = m_Symbols[ReelI, SymbolI];
        if (Symbol.GetSymbolType() == ESymbolTypeUnicornMagic.ST_SCATTER)
        {
          Cells.Add(new Vector2(ReelI, SymbolI));
          WonSymbolsI.Add(Symbol);
          WonIconsI.Add(ScatterI++);
        }
      }
    }

    // The first scatter's minimum size decides whether the scatters pay at all.
    if (WonSymbolsI.Count > 0 && WonSymbolsI[0].GetMinSize() <= ScatterI)
    {
      SetGreyscaleIconMode();
      CPayLine ScatterLine = CreateScatterLine(Cells);
      // Scatters pay on the total bet. For example, cost 2, bet 1 and 20 lines give 40, and 120 in
      // a bonus.
      int ScatterWinSum = WonSymbolsI[0].GetCost(ScatterI) * GetBet() * m_ActivePayLinesCount * CostMultiplier;
      AudioClip SoundClip = ScatterI < 3 ? IconsWonScatter : IconsWonScatterLong;

      // Three or more scatters give a WT_SCATTER line. Take and Risk are locked because
      // HideWonEffect opens the bonus panel when that line ends. Fewer scatters just pay.
      if (ScatterI >= 3)
      {
        m_WonLines.Add(new CWonLineUnicornMagic(ScatterWinSum, ScatterLine,
        WonIconsI, WonSymbolsI, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, SoundClip));
        TakeButton.interactable = false;
        RiskButton.interactable = false;
      }
      else
      {
        m_WonLines.Add(new CWonLineUnicornMagic(ScatterWinSum, ScatterLine,
        WonIconsI, WonSymbolsI, ScatterEffectTime, EWonType.WT_BASE, m_Audio, SoundClip));
        foreach (CSymbolUnicornMagic WonSymbol in WonSymbolsI)
        {
          WonSymbol.ShowWonEffect(EWonType.WT_BASE);
        }
      }
      m_WinSum += ScatterWinSum;
    }

    // The total is shown, passed to the tournament and saved before any early return.
    WinText.text = m_WinSum.ToString();
    SetTournamentsWin(m_WinSum);
    SavePlayerStates();

    // In the base game, if nothing is affordable, GameOver has already run, so the flow stops
    // here.
    if (!m_IsTournamentActive && !CheckCredits())
    {
      return;
    }

    if (m_IsBonusGameActive)
    {
      m_BonusGame.SetWinText(m_WinSum);
    }

    // No win and the tournament over: GameOver has run in CheckTournamentsGame.
    if (m_WonLines.Count == 0 && !CheckTournamentsGame())
    {
      return;
    }

    // Manual play gets Spin back and loses the Auto button until the next spin.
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
      // A bonus spin without a win moves straight to the next bonus spin or to the bonus end.
      if (m_IsBonusGameActive)
      {
        float DeltaTime = CheckBonusGameIcon();
        StartCoroutine(DelayAction(DeltaTime, delegate {
          OnBonusEffectFinished();
        }));

      }
      else
      {
        // Auto spin without a win still runs TakeWin, which pays nothing here but checks credits
        // and the tournament, then spins again after AutoSpinTimeout.
        if (m_IsAutoSpin)
        {
          TakeWin();
          StartCoroutine(DelayAction(AutoSpinTimeout, delegate {
            StartSpin();
          }));
        }
      }
    }
  }

  private void SetGreyscaleIconMode()
  {
    // Runs only before the first won line is added, so the grid is greyed once per result.
    if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0) return;

    CSymbolUnicornMagic[,] m_Symbols = this.m_Symbols;
    int SymbolsLength = m_Symbols.GetLength(0);
    int ItemLength = m_Symbols.GetLength(1);

    for (int I = 0; I < SymbolsLength; ++I)
    {
      for (int J = 0; J < ItemLength; ++J)
      {
        CSymbolUnicornMagic symbol = m_Symbols[I, J];
        if (symbol != null)
        {
          symbol.SetGrayScaleMode();
        }
      }
    }
  }

  /// <summary>
  /// Starts a pass through the won lines from the first one. Bonus background music pauses while
  /// they show.
  /// </summary>
  private void ShowAllWonEffects()
  {
    m_IsWonEffectEnabled = true;
    m_WonEffectTime = 0;
    m_WonLinesIndex = 0;
    if (m_IsBonusGameActive)
    {
      m_BonusBackAudio.Pause();
    }
    ShowWonEffect();
  }

  private void HideAllWonEffects()
  {
    // Besides stopping audio, this resets every pay line and symbol. m_WonLines is still null when
    // Init resumes a bonus and calls StartSpin before creating the list, hence the null check.
    if (m_Audio.isPlaying)
    {
      m_Audio.Stop();
    }

    foreach (CPayLine PayLine in m_PayLines)
    {
      PayLine.HideOutLines();
      PayLine.SetLabelBaseColor();
    }

    CSymbolUnicornMagic[,] m_Symbols = this.m_Symbols;
    int SymbolsLength = m_Symbols.GetLength(0);
    int ItemLength = m_Symbols.GetLength(1);

    for (int I = 0; I < SymbolsLength; ++I)
    {
      for (int J = 0; J < ItemLength; ++J)
      {
        CSymbolUnicornMagic Symbol = m_Symbols[I, J];
        if (Symbol != null)
        {
          Symbol.SetBaseColor();
          Symbol.HideWonEffect();
        }
      }
    }

    if (m_WonLines != null)
    {
      foreach (CWonLineUnicornMagic WonLine in m_WonLines)
      {
        WonLine.HideWonEffect();
      }
    }
  }

  private void ShowWonEffect()
  {
    // Darkens everything, then lets the current line light its own symbols.
    SetDarkColor();

    CWonLineUnicornMagic WonLine = m_WonLines[m_WonLinesIndex];
    m_EffectTimeout = m_IsWonEffectShowFirstTime ? WonLine.GetShowTime() : WonEffectShowSecondTime;

    if (WonLine.IsScatter())
    {
      // A scatter line first clears every per-symbol effect so only the scatters stand out.
      CSymbolUnicornMagic[,] m_Symbols = this.m_Symbols;
      int SymbolsLength = m_Symbols.GetLength(0);
      int ItemLength = m_Symbols.GetLength(1);

      for (int I = 0; I < SymbolsLength; ++I)
      {
        for (int J = 0; J < ItemLength; ++J)
        {
          m_Symbols[I, J].HideWonEffect();
        }
      }
    }

    WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
  }

  private void HideWonEffect()
  {
    m_WonEffectTime = 0;
    // Read before moving on. The scatter line, when present, is appended last in CheckPayLines, so
    // this value reflects it at the end of the list.
    bool IsWonLineScatter = m_WonLines[m_WonLinesIndex].IsScatter();
    m_WonLines[m_WonLinesIndex].HideWonEffect();
    ++m_WonLinesIndex;

    if (m_WonLinesIndex < m_WonLines.Count)
    {
      ShowWonEffect();
    }
    else
    {
      // End of one pass: reset the index and outlines, and resume the bonus music.
      m_IsWonEffectEnabled = false;
      bool IsWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
      m_IsWonEffectShowFirstTime = false;
      m_WonLinesIndex = 0;

      foreach (CPayLine PayLine in m_PayLines)
      {
        PayLine.HideOutLines();
        PayLine.SetLabelBaseColor();
      }
      if(m_IsBonusGameActive){
        m_BonusBackAudio.Play();
      }

      // A scatter win starts the bonus with BonusSpinCount spins, or adds them to the spins left.
      // For example, 3 left plus 10 gives 13. The panel receives the earlier bonus flag, and the
      // new flag is saved.
      if (IsWonLineScatter)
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
        // In the bonus, each result leads to the next spin or the bonus end.
        float DeltaTime = CheckBonusGameIcon();
        StartCoroutine(DelayAction(DeltaTime, delegate {
          OnBonusEffectFinished();
        }));
      }
      else
      {
        // Auto takes the win and spins again only if the tournament, if any, can go on.
        if (m_IsAutoSpin)
        {
          TakeWin();
          if (CheckTournamentsGame())
          {
            StartCoroutine(DelayAction(AutoSpinTimeout, delegate {
              StartSpin();
            }));
          }
        }
        else
        {
          // Manual play loops the effects at 1 s per line until Take or Risk. The blinking prompt
          // starts only after the first pass.
          ShowAllWonEffects();
          if (IsWonEffectShowFirstTime)
          {
            PlayWaitingTakeWon();
          }
        }
      }
    }
  }

  private void SetDarkColor()
  {
    // Symbols are darkened only in grayscale mode, but line labels are always darkened.
    if (m_CheatEffectType == EEffectType.ET_Grayscale)
    {
      CSymbolUnicornMagic[,] m_Symbols = this.m_Symbols;
      int SymbolsLength = m_Symbols.GetLength(0);
      int ItemLength = m_Symbols.GetLength(1);

      for (int I = 0; I < SymbolsLength; ++I)
      {
        for (int J = 0; J < ItemLength; ++J)
        {
          m_Symbols[I, J].SetDarkColor();
        }
      }
    }

    foreach (CPayLine PayLine in m_PayLines)
    {
      PayLine.SetLabelDarkColor();
    }
  }

  private void FinishBonusGame()
  {
    // Shows the end panel with the finished flag and zeroes the spin count, then offers the bonus
    // total through Take and Risk with auto turned off.
    m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
    m_BonusSpinCount = 0;
    TakeButton.gameObject.SetActive(true);
    RiskButton.gameObject.SetActive(true);
    AutoButton.gameObject.SetActive(false);
    StopAutoButton.gameObject.SetActive(false);
  }

  /// <summary>
  /// Runs the callback after the delay on this component's coroutines. Every timed step in the
  /// class goes through it.
  /// </summary>
  private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
  {
    yield return new WaitForSeconds(_DeltaTime);
    _Callback.Invoke();
  }

  private float CheckBonusGameIcon()
  {
    // Saves the state and returns a zero delay to the callers that wait on it.
    SavePlayerStates();
    return 0;
  }

  private void OnBonusEffectFinished()
  {
    // The last bonus spin ends the bonus; otherwise the next bonus spin starts.
    if (m_BonusSpinCount <= 0)
    {
      FinishBonusGame();
    }
    else
    {
      StartSpin();
    }
  }

  private void PlayWaitingTakeWon()
  {
    // Enables Take and Risk and starts the blinking prompt that repeats until StopWaitingEfect.
    TakeButton.interactable = true;
    RiskButton.interactable = true;
    m_IsWaitingEnabled = true;
    PlayWaitingEffect();
  }

  private void PlayWaitingEffect()
  {
    if (m_IsWaitingEnabled)
    {
      // Schedules four sprite swaps at 0, 0.5, 1.0 and 1.5 s, alternating which button looks
      // enabled. It plays the prompt sound and reschedules itself every 2 s.
      float DeltaTime = 0;
      const int ActionCount = 4;
      for (int I = 0; I < ActionCount; ++I)
      {
        DeltaTime = PlayWaitingEffectTime / ActionCount * I;
        bool IsTakeEnabled = I % 2 == 0;
        StartCoroutine(DelayAction(DeltaTime, delegate
        {
          SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
        }));
      }
      m_Audio.PlayOneShot(WaitingTakeWon);
      m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, delegate
      {
        PlayWaitingEffect();
      }));
    }
  }

  private void StopWaitingEfect()
  {
    // Sets both sprites to enabled while the flag is still true, then clears the flag so later
    // swaps do nothing.
    SetTakeRiskButtonSprite(true, true);
    if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
    m_IsWaitingEnabled = false;
  }

  private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
  {
    // Swaps apply only while the waiting prompt is on, so leftover swap coroutines have no effect
    // after it stops.
    if (m_IsWaitingEnabled)
    {
      TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
      RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
    }
  }

  public override void SavePlayerStates()
  {
    // In the base game, bonus state goes to ObscuredPrefs and bet, lines, win and credits go to
    // UserManager. In a tournament everything is handed to the tournament game.
    if (!m_IsTournamentActive)
    {
      CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
      CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("BonusIconType", (int)m_BonusIconType);
      CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("BonusSpinCount", (int)m_BonusSpinCount);
      CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();

      UserManager.Instance.SetLinesCount((int)m_ActivePayLinesCount);
      UserManager.Instance.SetBetIndex((int)m_BetLineIndex);
      UserManager.Instance.SetWinSum((int)m_WinSum);
      UserManager.Instance.SaveUserStates((int)m_Credits);
    }
    else
    {
      m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
    }
  }

  private void LoadPlayerStates()
  {
    // The tournament flag decides where all other state is read from.
    m_IsTournamentActive = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("IsTournamentActive");
    if (!m_IsTournamentActive)
    {
      m_Credits = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("Credits") ? CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("Credits") : DefaultCredits;
      // The active line count always starts at UserManager.Instance.MaxLines. Missing keys fall
      // back to DefaultCredits, DefaultBetIndex, win 0, no bonus, icon -1 and 0 spins.
      m_ActivePayLinesCount = UserManager.Instance.MaxLines;
      m_BetLineIndex = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BetIndex") ? CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
      m_WinSum = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("WinSum") ? CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("WinSum") : 0;

      m_IsBonusGameActive = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("IsBonusGameActive") ?
      CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("IsBonusGameActive") : false;
      m_BonusIconType = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BonusIconType") ?
      CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BonusIconType") : -1;
      m_BonusSpinCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey("BonusSpinCount") ?
      CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("BonusSpinCount") : 0;
    }
    else
    {
      // A tournament uses DefaultCredits and bet index 0, takes its bet, win and bonus state from
      // the current tournament data, and passes its ID, score, spin count and time left to the
      // tournament game.
      CCurrentTournamentData CurrentData = UserManager.Instance.GetCurrentTournament();
      m_Credits = DefaultCredits;
      m_ActivePayLinesCount = UserManager.Instance.MaxLines;
      m_BetLineIndex = 0;
      m_TournamentBet = CurrentData.m_Bet;
      m_WinSum = CurrentData.m_WinSum;
      m_IsBonusGameActive = CurrentData.m_IsBonusGameActive;
      m_BonusIconType = CurrentData.m_BonusIconType;
      m_BonusSpinCount = CurrentData.m_BonusSpinCount;
      m_TournamentGame.LoadPlayerStates(CurrentData.m_ID, CurrentData.m_Score,
      CurrentData.m_SpinCount, CurrentData.m_TimeLeft);
    }
  }

  private void TryShowVideoAds()
  {
    // Clears the flag first, so each finished bonus yields at most one video.
    if (m_WasBonusGamePlaing)
    {
      m_WasBonusGamePlaing = false;
      if (m_AdsSystem != null)
      {
        m_AdsSystem.ShowVideo();
      }
    }
  }

  private bool IsButtonClickEnabled()
  {
    // Accepts at most one click per ButtonDisabledTime (0.3 s). A successful check restarts the
    // wait, so calling it consumes the click.
    if (m_ButtonDisabledTimeout >= ButtonDisabledTime)
    {
      m_ButtonDisabledTimeout = 0;
      return true;
    }
    else
    {
      return false;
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

  private bool CheckTournamentsGame()
  {
    // A tournament ends only outside a bonus. Auto spin is turned off before GameOver.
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
    // Acts only when idle: no won-line cycle running (an empty list counts as done), no symbols
    // moving and no bonus active.
    if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
    {
      CheckTournamentsGame();
    }
  }
}
