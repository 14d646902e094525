/*
 * Runs a slot machine scene: it charges each spin, spins either the base or the bonus reel set,
 * collects the visible symbols as reels report them, scores the active pay lines and scatters, and
 * then cycles win effects until the player takes or risks the win. Reels call back into
 * OnSymbolFinished and OnSymbolStopped, and when the count of moving symbols reaches zero,
 * CheckPayLines runs after the stop sound. CheckPayLines then shows wins, starts the next bonus or
 * auto spin, or ends the game. Credits, bet index, line count, pending win and bonus state live in
 * obscured fields and are written by SavePlayerStates after bets, spins, wins and bonus changes,
 * to prefs or to the tournament game. A scatter win of three or more enters the bonus round once
 * its effect ends; the bonus panel and the risk game report back through OnHidedBonusPanel,
 * OnRiskGameFinished and OnRiskGameHided.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The AudioSource on this object becomes m_Audio in Start and plays the reel, win and risk sounds;
/// RequireComponent makes Unity add one when the component is attached.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineDolphinAndPearls : CSlotMachineBase
{
   public ECheckPayLinesType CheckType;
   public int DefaultCredits = 1000;
   public int DefaultBetIndex = 0;
   public float SpinSpeed = 0.5f;
   public float SpinTime = 2.0f;
   public float ScatterSpinSpeed = 0.7f;
   public float ScatterSpinTime = 1.5f;
   /// <summary>
   /// Bounds of the random reel offset used for each spin and for the first reel positions; Start
   /// replaces both with UserManager values. Unity's integer Random.Range excludes the maximum, so
   /// -5 and 5 give offsets from -5 to 4.
   /// </summary>
   public int RandMin = -5;
   public int RandMax = 5;
   /// <summary>
   /// Percent chance in the bonus round that a reel keeps its plain random offset; on any other
   /// draw it is asked for an offset without a scatter. With 2, only draws 0 and 1 out of 0 to 99
   /// keep it. Start also overwrites this value.
   /// </summary>
   public int ChanceGetScatterInBonusGame = 2;
   public float ReelDelayTime = 0.4f;
   public float ShowStopSpinButtonTimeOut = 1.6f;
   public int BonusSpinCount = 10;
   public float BonusSetingIconTimeout = 0.25f;
   public float BonusPlayEffectTimeout = 0.3f;
   public float AutoSpinTimeout = 0.5f;
   public float ExitTimeout = 1.0f;
   public CReelDolphinAndPearls[] BaseReel;
   public CReelDolphinAndPearls[] BonusReel;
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
   /// Per-line bet for each index outside tournaments; m_BetLineIndex must stay between 0 and
   /// Length - 1, which SetBetLineIndex and CheckCredits keep.
   /// </summary>
   public int[] BetLineConfig;
   public CBonusGameDolphinAndPearls m_BonusGame;
   public CRiskGameDolphinAndPearls m_RiskGame;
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
   /// Win effect tiers by icon count in a line: up to 2 icons use the short sound, 3 or 4 the
   /// middle one, and 5 or more the long sound with the extra effect and ExtraWonEffectTime.
   /// </summary>
   private int ShortWonEffectIconCount = 2;
   private int ExtraWonEffectIconCount = 5;
   private float ButtonDisabledTime = 0.3f;
   /// <summary>
   /// On the first pass each won line shows for its own time; on later passes each line shows for
   /// this many seconds. m_IsWonEffectShowFirstTime tells the passes apart.
   /// </summary>
   private float WonEffectShowSecondTime = 1;
   private float WonEffectTime = 2;
   private float ExtraWonEffectTime = 4;
   private float ScatterEffectTime = 6;
   private bool m_IsWonEffectShowFirstTime = true;

   /// <summary>
   /// These obscured fields convert implicitly to and from int and bool, as the arithmetic,
   /// comparisons and returns below show.
   /// </summary>
   private ObscuredInt m_Credits = 0;
   private ObscuredInt m_BetLineIndex = 0;
   private ObscuredInt m_ActivePayLinesCount = 0;
   /// <summary>
   /// Win not yet moved into credits. It must be zero before bet or lines can change, and Init
   /// credits a leftover sum on load when no bonus round is running.
   /// </summary>
   private ObscuredInt m_WinSum = 0;
   private ObscuredBool m_IsBonusGameActive = false;
   private ObscuredInt m_BonusIconType = -1;
   private ObscuredInt m_BonusSpinCount = 0;

   private CReelDolphinAndPearls[] m_Reels;
   private CReelDolphinAndPearls[] m_Reels_Base;
   private CReelDolphinAndPearls[] m_Reels_Bonus;
   private CPayLine[] m_PayLines;
   private CSymbolDolphinAndPearls[,] m_Symbols;
   /// <summary>
   /// Symbols still moving in the current spin: StartSpin adds each reel's StartSpin return and
   /// OnSymbolStopped subtracts one per stop. At zero or below the spin is over, which
   /// UpdateBetLineControls and OnTournamentTimeFinushed also check.
   /// </summary>
   private int m_SpinedSymbolsCount;
   /// <summary>
   /// Per-reel count of symbols landed in the visible rows, cleared at each spin; when a reel's
   /// count reaches SymbolsCount its scatter check runs.
   /// </summary>
   private int[] m_SpinedReels;
   /// <summary>
   /// Per-row counters of pay line labels already placed on the left and right edges; each offset
   /// call uses up one slot so labels on a row spread apart.
   /// </summary>
   private int[] m_LeftLabelPositionYOffsets;
   private int[] m_RightLabelPositionYOffsets;
   private List<CWonLineDolphinAndPearls> m_WonLines;
   /// <summary>
   /// Index into m_WonLines of the line whose effect is showing now.
   /// </summary>
   private int m_WonLinesIndex;
   private bool m_IsWonEffectEnabled;
   /// <summary>
   /// Seconds since the last accepted click. Update stops counting at ButtonDisabledTime and
   /// IsButtonClickEnabled resets it.
   /// </summary>
   private float m_ButtonDisabledTimeout;
   private float m_WonEffectTime;
   private float m_EffectTimeout;
   private bool m_CanShowStopSpinButton;
   private float m_ShowStopSpinButtonTime;
   private bool m_IsAutoSpin;
   /// <summary>
   /// Set when a bonus game finishes and cleared by a base spin; TryShowVideoAds reads it to show
   /// at most one video per finished bonus.
   /// </summary>
   private bool m_WasBonusGamePlaing;
   private bool m_IsRiskGameActive;
   private int m_ScatterCount;
   /// <summary>
   /// Allows at most one scatter spin extension per spin; StartSpin sets it, while StopSpin and the
   /// extension in OnSymbolFinished clear it.
   /// </summary>
   private bool m_CanContinueSpin;
   private bool m_IsWaitingEnabled;
   private Coroutine m_WaitingEffect;
   private float PlayWaitingEffectTime = 2;
   /// <summary>
   /// Chooses how symbols are dimmed while wins show: grayscale goes through SetGreyscaleIconMode,
   /// dark color through the symbol loop in SetDarkColor.
   /// </summary>
   private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;
   private AudioSource m_Audio;
   private AudioSource m_BonusBackAudio;
   [HideInInspector] public AudioSource m_ButtonsAudio;
   public ObscuredBool m_IsTournamentActive = false;
   public CTournamentGame m_TournamentGame;
   /// <summary>
   /// Per-line bet in tournament mode, replaced from tournament data in LoadPlayerStates;
   /// GetBetByIndex returns it for any index.
   /// </summary>
   private int m_TournamentBet = 10;

   /// <summary>
   /// The crypto key is set before LoadPlayerStates so saved values decode with it, and loading
   /// comes before Init because Init reads the loaded bonus, tournament and win state.
   /// </summary>
   void Start()
   {
      if (m_AdsSystem != null)
      {
         m_AdsSystem.ShowBanners();
      }

      // With vSyncCount at 0, Unity honours targetFrameRate, so the scene sets up at a low 10 fps;
      // Init restores vSync and 40 fps when it finishes.
      Screen.sleepTimeout = SleepTimeout.NeverSleep;
      QualitySettings.vSyncCount = 0;
      Application.targetFrameRate = 10;
      // GameObject.Find looks these cameras up by name, so each named object must exist in the
      // scene; all four get the same DisplayAspect.
      GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
      GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
      GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
      GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;
      m_Audio = GetComponent<AudioSource>();
      m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
      m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

      RandMin = UserManager.Instance.SlotSpinRandMin;
      RandMax = UserManager.Instance.SlotSpinRandMax;
      ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

      ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
      LoadPlayerStates();
      Init();
   }

   private void Init()
   {
      // Pay lines are built first because SetBaseGameControlsVisible and UpdateBetLineControls
      // below index m_PayLines.
      InitPayLines();
      InitReels();
      InitSymbols();
      m_BonusGame.Init(this);
      m_RiskGame.Init(this);
      m_TournamentGame.Init(this);
      m_MenuInfo.Init(this);

      SetBaseGameControlsVisible(!m_IsTournamentActive);

      // A saved bonus round with spins left resumes at once with a spin. With zero spins left the
      // flag is dropped and the base reels are shown, so play goes on as the base game.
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

      // Outside a bonus round, a pending win from the last session goes straight into credits;
      // during a bonus it stays in m_WinSum and keeps growing.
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
      // m_WonLines is created only here, after the possible StartSpin above; HideAllWonEffects
      // checks it for null to cover that call.
      m_WonLines = new List<CWonLineDolphinAndPearls>();

      m_IsAutoSpin = false;
      m_ScatterCount = 0;
      QualitySettings.vSyncCount = 1;
      Application.targetFrameRate = 40;
   }

   void Update()
   {
      // Debounce timer for IsButtonClickEnabled; it stops counting once it reaches the limit.
      if (m_ButtonDisabledTimeout < ButtonDisabledTime)
      {
         m_ButtonDisabledTimeout += Time.deltaTime;
      }

      // The stop button appears only after ShowStopSpinButtonTimeOut seconds of a manual base
      // spin, since only that path sets m_CanShowStopSpinButton.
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

      // Once the current won line has shown longer than m_EffectTimeout, HideWonEffect moves to
      // the next line or ends the cycle.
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
   /// Entry for manual spins, auto spin timers and the bonus flow. A bonus spin uses up one free
   /// spin, a tournament spin is charged by the tournament game, and a base spin deducts bet times
   /// lines, e.g. bet 5 on 10 lines costs 50 credits.
   /// </summary>
   public void StartSpin()
   {
      m_ScatterCount = 0;
      m_CanContinueSpin = true;

      m_IsWonEffectEnabled = false;
      m_WonLinesIndex = 0;
      HideAllWonEffects();

      if (m_IsBonusGameActive == true)
      {
         m_BonusSpinCount -= 1;
         m_BonusGame.SetSpinCountText(m_BonusSpinCount);
      }
      else if (m_IsTournamentActive == true)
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

      // Auto button and delayed stop button are offered only on manual base spins.
      if (m_IsAutoSpin == false && m_IsBonusGameActive == false)
      {
         m_CanShowStopSpinButton = true;
         m_ShowStopSpinButtonTime = 0.0f;
         AutoButton.gameObject.SetActive(true);
      }

      m_SpinedSymbolsCount = 0;
      int ReelCount = m_Reels.Length;
      // i is the start order and j the reel index. Right to left with 5 reels, i = 0 starts reel 4
      // with no delay and reel 0 starts last after 4 * ReelDelayTime. m_SpinedReels is cleared by
      // i, which covers every index.
      for (int i = 0; i < ReelCount; i++)
      {
         int j = CheckType == ECheckPayLinesType.CPT_RightToLeft ? (ReelCount - 1 - i) : i;
         int SpinOffset = Random.Range(RandMin, RandMax);

         // Draws 0 to 99; any draw at or above the chance asks the reel for a scatter-free offset.
         if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
         {
            SpinOffset = m_Reels[j].GetSpinOffsetWithoutScatter(SpinOffset);
         }

         // Each reel returns how many symbols it set moving; the sum is the count OnSymbolStopped
         // works down to zero.
         m_SpinedSymbolsCount += m_Reels[j].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, SpinOffset);
         m_SpinedReels[i] = 0;
      }

      UpdateBetLineControls();

      // Saving right after the charge or free spin decrement means a reload cannot refund the bet
      // or give back the spin.
      SavePlayerStates();

      if (m_IsBonusGameActive == false)
      {
         m_Audio.PlayOneShot(ReelSpin);
      }
   }

   /// <summary>
   /// Clearing m_CanContinueSpin keeps OnSymbolFinished from extending the remaining reels after
   /// the player forces a stop.
   /// </summary>
   public void StopSpin()
   {
      m_Audio.Stop();
      StopSpinButton.gameObject.SetActive(false);
      m_CanShowStopSpinButton = false;
      m_CanContinueSpin = false;
      foreach (CReelDolphinAndPearls Reel in m_Reels)
      {
         Reel.StopSpin();
      }
   }

   public float GetSpinSpeed()
   {
      return SpinSpeed;
   }

   /// <summary>
   /// Static, so every instance shares it: world size of one reel cell, used by CoordToPos and by
   /// the label offsets.
   /// </summary>
   public static Vector2 CellSize = new Vector2(1.38f, 1.29f);
   /// <summary>
   /// Divides a cell's height into label steps; 1.29 / 5 gives steps of 0.258.
   /// </summary>
   public static int LabelOnSymbol = 5;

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
   /// In a tournament the index is ignored and the fixed tournament bet applies at every index.
   /// </summary>
   public int GetBetByIndex(int BetIndex)
   {
      if (m_IsTournamentActive == false)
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

   public void SetBonusIconType(ESymbolTypeDolphinAndPearls _BonusType)
   {
      m_BonusIconType = (int)_BonusType;
   }

   public ESymbolTypeDolphinAndPearls GetBonusIconType()
   {
      return (ESymbolTypeDolphinAndPearls)(int)m_BonusIconType;
   }

   public int GetBonusSpinCount()
   {
      return m_BonusSpinCount;
   }

   /// <summary>
   /// Both reel sets are built once and kept. SetCurrentReel only swaps which one m_Reels refers
   /// to. BaseReel and BonusReel must each hold at least ReelsCount reels.
   /// </summary>
   private void InitReels()
   {
      m_Reels_Base = new CReelDolphinAndPearls[ReelsCount];
      m_Reels_Bonus = new CReelDolphinAndPearls[ReelsCount];
      m_SpinedReels = new int[ReelsCount];

      for (int i = 0; i < ReelsCount; i++)
      {
         CReelDolphinAndPearls reel = BaseReel[i];
         reel.Init(this, i);
         reel.GetComponent<Transform>().SetParent(transform);
         // Each reel starts at a random offset so the first screen differs between sessions.
         reel.MoveOn(Random.Range(RandMin, RandMax));
         m_Reels_Base[i] = reel;
      }

      for (int i = 0; i < ReelsCount; i++)
      {
         CReelDolphinAndPearls reel = BonusReel[i];
         reel.Init(this, i);
         reel.GetComponent<Transform>().SetParent(transform);
         reel.MoveOn(Random.Range(RandMin, RandMax));
         m_Reels_Bonus[i] = reel;
      }

      SetCurrentReel(m_IsBonusGameActive);
   }

   /// <summary>
   /// Swaps m_Reels and toggles symbol objects; the hidden set keeps its position and symbols.
   /// </summary>
   public void SetCurrentReel(bool IsBonusGameActive)
   {
      if (IsBonusGameActive == false )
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

   private void SetVisibleStatusReel(CReelDolphinAndPearls[] ReelList, bool IsVisible)
   {
      foreach (CReelDolphinAndPearls Reel in ReelList)
      {
         foreach (CSymbolDolphinAndPearls Symbol in Reel.m_Symbols)
         {
            Symbol.gameObject.SetActive(IsVisible);
         }
      }
   }

   /// <summary>
   /// Label counters start at zero per row, and lines are created in config order, so m_PayLines[i]
   /// matches config line i that CheckPayLines walks.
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

      int LinesCount = PayLinesConfig.GetLinesCount();
      m_PayLines = new CPayLine[LinesCount];
      for (int i = 0; i < LinesCount; i++)
      {
         CPayLine PayLine = Instantiate(PayLineBase);
         PayLine.Init(this, i, LinesCount,
            PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i),
            false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);

         PayLine.GetComponent<Transform>().SetParent(transform);
         m_PayLines[i] = PayLine;
      }
   }

   /// <summary>
   /// Builds a new line object for each scatter win from the scatter cells; index 0, count 0 and
   /// the true flag set it apart from the regular pay lines.
   /// </summary>
   private CPayLine CreateScatterLine(List<Vector2> _Cells)
   {
      CPayLine ScatterLine = Instantiate(PayLineBase);
      ScatterLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(),
         _Cells.ToArray(),
         true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);

      ScatterLine.GetComponent<Transform>().SetParent(transform);

      return ScatterLine;
   }

   private void InitSymbols()
   {
      m_Symbols = new CSymbolDolphinAndPearls[ReelsCount, SymbolsCount];
   }

   /// <summary>
   /// Called as each symbol lands. Indices outside the visible rows are ignored; the rest fill
   /// m_Symbols for CheckPayLines. m_ScatterCount counts scatters across all reels of this spin.
   /// </summary>
   public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolDolphinAndPearls _Symbol)
   {
      if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
      {
         return;
      }

      m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
      m_SpinedReels[_ReelIndex] += 1;

      if (_Symbol.GetSymbolType() == ESymbolTypeDolphinAndPearls.ST_SCATTER)
      {
         m_ScatterCount += 1;
      }

      int ReelCount = m_Reels.Length;
      // Runs once per reel, when its last visible symbol has landed.
      if (m_SpinedReels[_ReelIndex] == SymbolsCount)
      {
         bool IsHasScatter = false;
         for (int i = 0; i < SymbolsCount; i++)
         {
            if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeDolphinAndPearls.ST_SCATTER)
            {
               IsHasScatter = true;
               break;
            }
         }

         AudioClip Audio = ReelStop;
         // Plays a scatter sound only while three scatters are still reachable, counting the reels
         // still to stop. For example, the first scatter on reel index 2 of 5 gives 1 + 5 - 2 - 1
         // = 3, so Scatters[0] plays.
         bool IsRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
         int ReelsLeft = IsRightToLeft ? _ReelIndex : ReelCount - 1 - _ReelIndex;
         if (IsHasScatter && m_ScatterCount + ReelsLeft >= 3)
         {
            // Scatters needs an entry at index m_ScatterCount - 1 for every scatter count that can
            // reach this line.
            Audio = Scatters[m_ScatterCount - 1];
         }

         m_Audio.PlayOneShot(Audio);

         // With two scatters landed and reels still to stop, those reels spin longer, each half a
         // ScatterSpinTime more than the last: with 1.5 they get 1.5, 2.25 and 3.0 seconds.
         // ReelSpinBonus starts once the current clip ends.
         if (m_CanContinueSpin && m_ScatterCount >= 2 && ReelsLeft > 0)
         {
            StartCoroutine(DelayAction(Audio.length, () =>
            {
               m_Audio.Stop();
               m_Audio.PlayOneShot(ReelSpinBonus);
            }));

            float SpinTimeForContinue = ScatterSpinTime;
            for (int i = 1; i <= ReelsLeft; i++)
            {
               m_Reels[IsRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(SpinTimeForContinue, ScatterSpinSpeed);
               SpinTimeForContinue += ScatterSpinTime / 2.0f;
            }

            m_CanContinueSpin = false;
         }
      }
   }

   /// <summary>
   /// When the last moving symbol stops, evaluation waits for the length of the stop clip so the
   /// last stop sound is heard before wins show.
   /// </summary>
   public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolDolphinAndPearls _Symbol)
   {
      m_SpinedSymbolsCount -= 1;
      if (m_SpinedSymbolsCount <= 0)
      {
         m_Audio.Stop();

         StartCoroutine(DelayAction(ReelStop.length, () =>
         {
            CheckPayLines();
            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;;
         }));
      }
   }

   /// <summary>
   /// Called when the bonus panel hides. Auto spin is switched off in every case, and the new bonus
   /// flag is saved before branching. A finished bonus waits for take or risk; a running bonus
   /// spins again after the CheckBonusGameIcon delay; a first entry spins at once.
   /// </summary>
   public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
   {
      bool WasBonusGameActive = _IsBonusGameActive;
      m_IsBonusGameActive = !_IsBonusGameFinished;
      SavePlayerStates();
      m_IsWonEffectEnabled = false;
      m_WonLinesIndex = 0;
      HideAllWonEffects();
      m_IsAutoSpin = false;

      if (_IsBonusGameFinished)
      {
         m_WasBonusGamePlaing = true;
         SetBonusIconType(ESymbolTypeDolphinAndPearls.ST_INVALID);
         PlayWaitingTakeWon();
      }
      else if (WasBonusGameActive == true)
      {
         float IconTimeout = CheckBonusGameIcon();
         StartCoroutine(DelayAction(IconTimeout, () =>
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
   /// A loss zeroes the win and offers the close button. A win doubles it, e.g. 40 becomes 80. A
   /// dead heat keeps it unchanged and only re-enables take with the blinking effect.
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
   /// Rechecking credits when the risk panel hides ends the game if a lost risk left too little to
   /// bet.
   /// </summary>
   public void OnRiskGameHided()
   {
      CheckCredits();
      CheckTournamentsGame();
   }

   /// <summary>
   /// Waits ExitTimeout so the BackClose sound can play, and shuts ads down before the scene
   /// changes.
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
         // Stores this scene's name so the free credits scene can return to it.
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
   /// The setter checks debounce and bounds, so presses past the limits do nothing.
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
   /// Forces a bonus round of 5 spins. ShowPanel gets the flag as it was before it is set true, the
   /// same order the scatter path in HideWonEffect uses.
   /// </summary>
   public void OnCheatBonusButtonClick()
   {
      m_BonusSpinCount = 5;
      m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
      if (m_IsTournamentActive == true && m_IsBonusGameActive == false)
      {
         m_TournamentGame.SetUIVisible(false, true);
      }
      m_IsBonusGameActive = true;
   }

   public void OnCheatSwitchEffectButtonClick()
   {
      // Toggles the debug panel's active state.
      DebugPanel.SetActive(!DebugPanel.activeSelf);
   }

    public GameObject DebugPanel;

    /// <summary>
    /// Stops the win cycle before the info menu opens. TryUpdateMenuInfo only updates the pay table
    /// while the menu is active and enabled.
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
   /// Starts no spin itself; the Auto button shows during a manual spin, and CheckPayLines and
   /// HideWonEffect read the flag when that spin and its effects end.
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
   /// When wins are still showing, CheckPayLines skipped take, risk and spin in auto mode, so they
   /// are restored here.
   /// </summary>
   public void OnStopAutoButtonClick()
   {
      if (IsButtonClickEnabled())
      {
         m_IsAutoSpin = false;

         if (m_IsWonEffectEnabled == true)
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
   /// An open risk game is closed first, resetting its buttons, before the win goes to credits.
   /// </summary>
   public void OnTakeButtonClick()
   {
      if (IsButtonClickEnabled())
      {
         if (m_IsRiskGameActive == true)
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
   /// Stops the blink and blocks risk until a card result arrives through OnRiskGameCardSelected
   /// and OnRiskGameFinished.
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
   /// Hides both buttons and resets them to interactable for the next win. It credits nothing;
   /// after a loss m_WinSum is already zero, and OnTakeButtonClick calls TakeWin after this.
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
   /// A zero win adds nothing. Only a positive win plays the sound, scores in a tournament and
   /// saves; the credit and tournament checks run either way.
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
   /// Bet and lines only go down, and credits include the pending win. With credits 30, bets [1, 5,
   /// 10], index 2 and 10 lines: 100 and 50 do not fit, index 0 is taken, then 1 * 10 fits, so the
   /// 10 lines stay. With credits 0 and a bet of 1 no line count fits, so the game is over.
   /// </summary>
   private bool CheckCredits() //return false if game over
   {
      if (m_IsTournamentActive == true)
      {
         return true;
      }

      bool IsNewLinesCountFound = false;
      int Credits = m_Credits + m_WinSum;
      for (int i = m_BetLineIndex; i >= 0; i--)
      {
         if (i == 0 || GetBetByIndex(i) * m_ActivePayLinesCount <= Credits)
         {
            m_BetLineIndex = i;
            break;
         }
      }

      for (int i = m_ActivePayLinesCount; i >= 1; i--)
      {
         if (GetBet() * i <= Credits)
         {
            m_ActivePayLinesCount = i;
            IsNewLinesCountFound = true;
            break;
         }
      }

      UpdateBetLineControls();

      if (IsNewLinesCountFound == false)
      {
         GameOver();
         return false;
      }

      return true;
   }

   /// <summary>
   /// Locks every control. Outside tournaments the game over menu opens; in a tournament the final
   /// score goes to the tournament over menu.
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
   /// Active lines are always the first _Count entries of m_PayLines: the old set is hidden, then
   /// the new one is shown.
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
   /// Debounced, and indices outside BetLineConfig are ignored; win effects are cleared since the
   /// bet shown changes.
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
   /// Increases are offered only if the next step fits in credits: with 100 credits, bet 5 and 19
   /// lines, 5 * 20 = 100 still allows one more line. Any change is locked during auto, bonus,
   /// risk, effects, a spin or while a win is pending.
   /// </summary>
   private void UpdateBetLineControls()
   {
      BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
      LinesText.text = m_ActivePayLinesCount.ToString();
      BetLineText.text = GetBet().ToString();
      bool NotOverflowLines = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
      bool NotOverflowBetLine = m_BetLineIndex < BetLineConfig.Length - 1 &&
                                GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;

      bool AllCanChange = m_IsAutoSpin == false && m_IsBonusGameActive == false &&
                          m_IsWonEffectEnabled == false && m_IsRiskGameActive == false &&
                          m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

      IncLinesButton.interactable = AllCanChange && NotOverflowLines;
      IncBetLineButton.interactable = AllCanChange && NotOverflowBetLine;

      DecLinesButton.interactable = AllCanChange && m_ActivePayLinesCount > 1;
      DecBetLineButton.interactable = AllCanChange && m_BetLineIndex > 0;

      // Lines past the active count are hidden on every refresh.
      for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
      {
         m_PayLines[i].HideLine();
      }
   }

   /// <summary>
   /// In tournaments these base controls and all pay lines are hidden.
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

      if (_IsVisible == false)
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
      {
         m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
      }
   }

   /// <summary>
   /// Centres the grid on the origin using integer halves: with 5 reels and 3 rows, cell (0, 0)
   /// maps to (-2 * 1.38, -1 * 1.29) = (-2.76, -1.29).
   /// </summary>
   public override Vector2 CoordToPos(Vector2 _Coord)
   {
      return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
   }

   /// <summary>
   /// Successive calls for a row give PosY 0, 1, 2, 3, 4, turned into 0, -1, 1, -2, 2 label steps,
   /// so labels fan out around the row centre. Counters are reset only in InitPayLines.
   /// </summary>
   public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
   {
      float YOffset = CellSize.y / LabelOnSymbol;
      int PosY = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
      if (PosY % 2 != 0)
      {
         PosY = -PosY - 1;
      }
      return (PosY / 2) * YOffset;
   }

   /// <summary>
   /// Same alternating sequence as the left side, kept in its own counters.
   /// </summary>
   public override float GetRightLabelPositionYOffset(int _SymbolIndex)
   {
      float YOffset = CellSize.y / LabelOnSymbol;
      int PosY = m_RightLabelPositionYOffsets[_SymbolIndex]++;
      if (PosY % 2 != 0)
      {
         PosY = PosY * -1 - 1;
      }

      return (PosY / 2) * YOffset;
   }

   /// <summary>
   /// Walks each active line from its first cell in check direction, grows a run of matching
   /// symbols with wilds filling in, and pays the better of the mixed run and a pure leading wild
   /// run. It then pays scatters anywhere on the grid and decides what happens next.
   /// </summary>
   private void CheckPayLines()
   {
      // Bonus spins pay three times.
      int Multiplify = IsBonusGameActive() == false ? 1 : 3;
      m_WonLinesIndex = 0;
      m_IsWonEffectEnabled = false;
      m_WonLines.Clear();
      for (int i = 0; i < m_ActivePayLinesCount; i++)
      {
         List<int> WonLinesIndecies = new List<int>();
         List<CSymbolDolphinAndPearls> WonLinesSymbols = new List<CSymbolDolphinAndPearls>();

         List<int> WonLinesIndeciesWild = new List<int>();
         List<CSymbolDolphinAndPearls> WonLinesSymbolsWild = new List<CSymbolDolphinAndPearls>();

         Vector2[] Path = PayLinesConfig.GetLineCells(i);
         // Right to left, the walk starts at the path's last cell and j counts backward from it.
         int OffsetIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? Path.Length - 1 : 0;
         bool bHasWild = false;

         CSymbolDolphinAndPearls CurrentSymbol = m_Symbols[(int)Path[OffsetIndex].x, (int)Path[OffsetIndex].y];
         ESymbolTypeDolphinAndPearls CurrentSymbolType = CurrentSymbol.GetSymbolType();
         // A leading wild leaves the type open, so the first non-wild symbol decides it.
         ESymbolTypeDolphinAndPearls ResultSymbolType = CurrentSymbolType == ESymbolTypeDolphinAndPearls.ST_WILD ? ESymbolTypeDolphinAndPearls.ST_INVALID : CurrentSymbolType;

         WonLinesIndecies.Add(OffsetIndex);
         WonLinesSymbols.Add(CurrentSymbol);

         if (CurrentSymbolType == ESymbolTypeDolphinAndPearls.ST_WILD)
         {
            WonLinesIndeciesWild.Add(OffsetIndex);
            WonLinesSymbolsWild.Add(CurrentSymbol);
            bHasWild = true;
         }

         for (int j = 1; j < Path.Length; j++)
         {
            int NewOffsetIndex = CheckType == ECheckPayLinesType.CPT_RightToLeft ? OffsetIndex - j : j;
            CSymbolDolphinAndPearls NewSymbol = m_Symbols[(int)Path[NewOffsetIndex].x, (int)Path[NewOffsetIndex].y];
            ESymbolTypeDolphinAndPearls NewSymbolType = NewSymbol.GetSymbolType();

            // The run stops at any scatter, or at a non-wild symbol of another type once a type is
            // set; a leading scatter stops it at one icon.
            if (NewSymbolType == ESymbolTypeDolphinAndPearls.ST_SCATTER ||
                ResultSymbolType == ESymbolTypeDolphinAndPearls.ST_SCATTER ||
                ResultSymbolType != ESymbolTypeDolphinAndPearls.ST_INVALID && ResultSymbolType != NewSymbolType && NewSymbolType != ESymbolTypeDolphinAndPearls.ST_WILD)
            {
               break;
            }

            if (NewSymbolType != ESymbolTypeDolphinAndPearls.ST_WILD)
            {
               ResultSymbolType = NewSymbolType;
               CurrentSymbol = NewSymbol;
            }
            else
            {
               bHasWild = true;
            }

            WonLinesIndecies.Add(NewOffsetIndex);
            WonLinesSymbols.Add(NewSymbol);

            // A symbol joins the wild list only when it and every symbol before it are wilds.
            // Any other symbol empties the list.
            if (WonLinesIndeciesWild.Count == j && NewSymbolType == ESymbolTypeDolphinAndPearls.ST_WILD)
            {
               WonLinesIndeciesWild.Add(NewOffsetIndex);
               WonLinesSymbolsWild.Add(NewSymbol);
            }
            else
            {
               WonLinesIndeciesWild.Clear();
               WonLinesSymbolsWild.Clear();
            }

            CurrentSymbolType = NewSymbolType;
         }

         // CurrentSymbol is the last non-wild symbol in the run, or the starting symbol when all
         // are wilds; its minimum size decides the mixed win.
         int IconCount = WonLinesIndecies.Count;
         int MinimalWonIconCount = CurrentSymbol.GetMinSize();

         // Pure wilds pay only when the leading wild run reaches the wild's own minimum size; with
         // no wild run, 0 never reaches the reel count.
         int IconCountWild = WonLinesIndeciesWild.Count;
         int IconsCountMax = GetReelsCount();
         if (IconCountWild != 0)
         {
            IconsCountMax = WonLinesSymbolsWild[0].GetMinSize();
         }

         // With bet 2, a wild then two of the same symbol whose 3-icon cost is 10 gives WinSum1 =
         // 10 * 2 * 2 * 1 = 40 in the base game.
         if (IconCount >= MinimalWonIconCount || IconCountWild >= IconsCountMax)
         {
            int WildMultiplify = bHasWild == false ? 1 : 2;
            int WinSum1 = CurrentSymbol.GetCost(IconCount) * GetBet() * WildMultiplify * Multiplify;
            int WinSum2 = 0;
            if (IconCountWild != 0)
            {
               WinSum2 = WonLinesSymbolsWild[0].GetCost(IconCountWild) * GetBet() * Multiplify;
            }

            // The higher pay wins; a tie goes to the pure wild run.
            if (WinSum1 > WinSum2)
            {
               float WonEffectTime = this.WonEffectTime;
               EWonType WonEffectType = EWonType.WT_BASE;
               AudioClip Sound = IconsWonShort[(int)CurrentSymbol.GetSymbolType()];
               if (IconCount > ShortWonEffectIconCount && IconCount < ExtraWonEffectIconCount)
               {
                  WonEffectTime = this.WonEffectTime;
                  WonEffectType = EWonType.WT_BASE;
                  Sound = IconsWonMiddle[(int)CurrentSymbol.GetSymbolType()];
               }
               else if (IconCount >= ExtraWonEffectIconCount)
               {
                  WonEffectTime = ExtraWonEffectTime;
                  WonEffectType = EWonType.WT_EXTRA;
                  Sound = IconsWonLong[(int)CurrentSymbol.GetSymbolType()];
               }

               // Called before the line is added, so only the first win of a spin dims the grid.
               SetGreyscaleIconMode();
               foreach (CSymbolDolphinAndPearls Symbol in WonLinesSymbols)
               {
                  Symbol.ShowWonEffect(WonEffectType);
               }

               m_WonLines.Add(new CWonLineDolphinAndPearls(WinSum1, m_PayLines[i], WonLinesIndecies, WonLinesSymbols, WonEffectTime, WonEffectType, m_Audio, Sound));
               m_WinSum += WinSum1;
            }
            else
            {
               SetGreyscaleIconMode();
               // Pure wild wins take their sound from entry 11 of each sound list.
               AudioClip Sound = IconsWonShort[11];
               if (IconCountWild > ShortWonEffectIconCount && IconCountWild < ExtraWonEffectIconCount)
               {
                  Sound = IconsWonMiddle[11];
               }
               else if (IconCountWild >= ExtraWonEffectIconCount)
               {
                  Sound = IconsWonLong[11];
               }

               foreach (CSymbolDolphinAndPearls Symbol in WonLinesSymbols)
               {
                  Symbol.ShowWonEffect(EWonType.WT_BASE);
               }
               m_WonLines.Add(new CWonLineDolphinAndPearls(WinSum2, m_PayLines[i], WonLinesIndeciesWild, WonLinesSymbolsWild, WonEffectTime, EWonType.WT_BASE, m_Audio, Sound));
               m_WinSum += WinSum2;
            }
         }
      }

      // Scatters pay by count anywhere on the grid, not along lines.
      List<Vector2> ScatterLinesCells = new List<Vector2>();
      List<int> ScatterIndecies = new List<int>();
      List<CSymbolDolphinAndPearls> ScatterSymbols = new List<CSymbolDolphinAndPearls>();
      int ScatterCount = 0;
      for (int i = 0; i < ReelsCount; i++)
      {
         for (int j = 0; j < SymbolsCount; j++)
         {
            CSymbolDolphinAndPearls Symbol = m_Symbols[i, j];
            if (Symbol.GetSymbolType() == ESymbolTypeDolphinAndPearls.ST_SCATTER)
            {
               ScatterLinesCells.Add(new Vector2(i, j));
               ScatterSymbols.Add(Symbol);
               ScatterIndecies.Add(ScatterCount++);
            }
         }
      }

      if (ScatterSymbols.Count > 0 && ScatterSymbols[0].GetMinSize() <= ScatterCount)
      {
         SetGreyscaleIconMode();
         CPayLine ScatterLine = CreateScatterLine(ScatterLinesCells);

         // Scatter pay scales with the whole stake: cost 5, bet 2 and 10 lines give 100, or 300 in
         // a bonus.
         int WinSum = ScatterSymbols[0].GetCost(ScatterCount) * GetBet() * m_ActivePayLinesCount * Multiplify;

         AudioClip Sound = ScatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;

         // Three or more form a WT_SCATTER line that HideWonEffect turns into a bonus, so take and
         // risk stay disabled.
         if (ScatterCount >= 3)
         {
            m_WonLines.Add(new CWonLineDolphinAndPearls(WinSum, ScatterLine, ScatterIndecies, ScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, Sound));
            TakeButton.interactable = false;
            RiskButton.interactable = false;
         }
         else
         {
            m_WonLines.Add(new CWonLineDolphinAndPearls(WinSum, ScatterLine, ScatterIndecies, ScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, Sound));
            foreach (CSymbolDolphinAndPearls Symbol in ScatterSymbols)
            {
               Symbol.ShowWonEffect(EWonType.WT_BASE);
            }
         }

         m_WinSum += WinSum;
      }

      WinText.text = m_WinSum.ToString();
      SetTournamentsWin(m_WinSum);
      SavePlayerStates();

      // CheckCredits counts m_WinSum, so a win keeps a low-credit game going.
      if (m_IsTournamentActive == false && CheckCredits() == false)
      {
         return;
      }

      if (m_IsBonusGameActive == true)
      {
         m_BonusGame.SetWinText(m_WinSum);
      }

      // No wins and a finished tournament end here, since CheckTournamentsGame has already shown
      // game over.
      if ((m_WonLines.Count == 0) && CheckTournamentsGame() == false)
      {
         return;
      }

      if (m_IsAutoSpin == false)
      {
         SpinButton.interactable = true;
         AutoButton.gameObject.SetActive(false);
      }

      // Wins start the effect cycle; with no win a bonus spins on, and auto credits and spins
      // again after AutoSpinTimeout.
      if (m_WonLines.Count > 0)
      {
         if (m_IsAutoSpin == false)
         {
            TakeButton.gameObject.SetActive(true);
            RiskButton.gameObject.SetActive(true);
         }

         m_IsWonEffectShowFirstTime = true;
         ShowAllWonEffects();
      }
      else if (m_IsBonusGameActive == true)
      {
         float IconTimeout = CheckBonusGameIcon();
         StartCoroutine(DelayAction(IconTimeout, OnBonusEffectFinished));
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

   /// <summary>
   /// Acts only in grayscale mode and only before the first won line is added, so later wins in the
   /// same spin do not repeat it.
   /// </summary>
   private void SetGreyscaleIconMode()
   {
      if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
      {
         return;
      }

      CSymbolDolphinAndPearls[,] LsymbolArray = m_Symbols;
      int Width = LsymbolArray.GetLength(0);
      int Height = LsymbolArray.GetLength(1);
      for (int i =0; i < Width; ++i)
      {
         for (int j =0; j < Height; ++j)
         {
            CSymbolDolphinAndPearls Symbol = LsymbolArray[i, j];
            if (Symbol != null)
            {
               Symbol.SetGrayScaleMode();
            }
         }
      }
   }

   /// <summary>
   /// Starts from the first won line; bonus music pauses until HideWonEffect ends the cycle.
   /// </summary>
   private void ShowAllWonEffects()
   {
      m_IsWonEffectEnabled = true;
      m_WonEffectTime = 0.0f;
      m_WonLinesIndex = 0;

      if (m_IsBonusGameActive == true)
      {
         m_BonusBackAudio.Pause();
      }

      ShowWonEffect();
   }

   /// <summary>
   /// Resets every pay line and placed symbol, then each won line; symbols still null before the
   /// first spin are skipped.
   /// </summary>
   private void HideAllWonEffects()
   {
      if (m_Audio.isPlaying)
      {
         m_Audio.Stop();
      }

      foreach (CPayLine PayLine in m_PayLines)
      {
         PayLine.HideOutLines();
         PayLine.SetLabelBaseColor();
      }

      CSymbolDolphinAndPearls[,] LsymbolArray = m_Symbols;
      int Width = LsymbolArray.GetLength(0);
      int Height = LsymbolArray.GetLength(1);
      for (int i =0; i < Width; ++i)
      {
         for (int j =0; j < Height; ++j)
         {
            CSymbolDolphinAndPearls Symbol = LsymbolArray[i, j];
            if (Symbol != null)
            {
               Symbol.SetBaseColor();
               Symbol.HideWonEffect();
            }
         }
      }

      if (m_WonLines == null)
      {
         return;
      }

      foreach (CWonLineDolphinAndPearls WonLine in m_WonLines)
      {
         WonLine.HideWonEffect(false);
      }
   }

   /// <summary>
   /// The first pass uses each line's own show time, later passes the shorter fixed time. A scatter
   /// line first clears the effects on every symbol.
   /// </summary>
   private void ShowWonEffect()
   {
      SetDarkColor();

      CWonLineDolphinAndPearls WonLine = m_WonLines[m_WonLinesIndex];
      m_EffectTimeout = m_IsWonEffectShowFirstTime == false ? WonEffectShowSecondTime : WonLine.GetShowTime();

      if (WonLine.IsScatter())
      {
         CSymbolDolphinAndPearls[,] LsymbolArray = m_Symbols;
         int Width = LsymbolArray.GetLength(0);
         int Height = LsymbolArray.GetLength(1);
         for (int i =0; i < Width; ++i)
         {
            for (int j =0; j < Height; ++j)
            {
               LsymbolArray[i, j].HideWonEffect();
            }
         }
      }

      WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
   }

   /// <summary>
   /// Shows the next won line or, after the last, ends the cycle. IsScatterWon looks at the last
   /// line, and CheckPayLines always appends the scatter line last.
   /// </summary>
   private void HideWonEffect()
   {
      m_WonEffectTime = 0.0f;
      bool IsScatterWon = m_WonLines[m_WonLinesIndex].IsScatter();
      m_WonLines[m_WonLinesIndex].HideWonEffect(false);
      ++m_WonLinesIndex;
      if (m_WonLinesIndex < m_WonLines.Count)
      {
         ShowWonEffect();
         return;
      }

      m_IsWonEffectEnabled = false;
      bool PlayWaitingEffect = m_IsWonEffectShowFirstTime;
      m_IsWonEffectShowFirstTime = false;
      m_WonLinesIndex = 0;
      foreach (CPayLine PayLine in m_PayLines)
      {
         PayLine.HideOutLines();
         PayLine.SetLabelBaseColor();
      }

      if (m_IsBonusGameActive == true)
      {
         m_BonusBackAudio.Play();
      }

      if (IsScatterWon)
      {
         SetDarkColor();

         // Entering a bonus gives BonusSpinCount spins; a scatter inside one adds them, e.g. 3
         // left plus 10 makes 13.
         if (m_IsBonusGameActive == false)
         {
            m_BonusSpinCount = BonusSpinCount;
         }
         else
         {
            m_BonusSpinCount += BonusSpinCount;
         }

         m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
         if (m_IsTournamentActive == true && m_IsBonusGameActive == false)
         {
            m_TournamentGame.SetUIVisible(false, true);
         }
         m_IsBonusGameActive = true;
         SavePlayerStates();
      }
      else if (m_IsBonusGameActive == true)
      {
         float IconTimeout = CheckBonusGameIcon();
         StartCoroutine(DelayAction(IconTimeout, OnBonusEffectFinished));
      }
      else if (m_IsAutoSpin)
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
         // Manual play loops the effects until take or risk; the waiting blink starts only after
         // the first full cycle.
         ShowAllWonEffects();
         if (PlayWaitingEffect == true)
         {
            PlayWaitingTakeWon();
         }
      }
   }

   /// <summary>
   /// Symbols darken only in dark color mode, while pay line labels darken in every mode.
   /// </summary>
   private void SetDarkColor()
   {
      if (m_CheatEffectType == EEffectType.ET_DarkColor)
      {
         CSymbolDolphinAndPearls[,] LsymbolArray = m_Symbols;
         int Width = LsymbolArray.GetLength(0);
         int Height = LsymbolArray.GetLength(1);
         for (int i = 0; i < Width; ++i)
         {
            for (int j = 0; j < Height; ++j)
            {
               LsymbolArray[i, j].SetDarkColor();
            }
         }
      }

      foreach (CPayLine PayLine in m_PayLines)
      {
         PayLine.SetLabelDarkColor();
      }
   }

   /// <summary>
   /// The panel gets the finished flag, and take and risk are offered for the whole bonus win; auto
   /// controls are hidden.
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
   /// Runs the callback after the delay as a coroutine on this component; every timed step in this
   /// class goes through it.
   /// </summary>
   private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
   {
      yield return new WaitForSeconds(_DeltaTime);
      _Callback();
   }

   /// <summary>
   /// Saves state and returns a zero delay, so callers that wait on it go on after a zero-second
   /// wait.
   /// </summary>
   private float CheckBonusGameIcon()
   {
      SavePlayerStates();
      return 0.0f;
   }

   /// <summary>
   /// Ends the bonus round when no free spins remain, otherwise spins again.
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

   private void PlayWaitingTakeWon()
   {
      TakeButton.interactable = true;
      RiskButton.interactable = true;
      m_IsWaitingEnabled = true;
      PlayWaitingEffect();
   }

   /// <summary>
   /// Splits PlayWaitingEffectTime into 4 steps at 0, 0.5, 1.0 and 1.5 seconds, switching sprites
   /// between take and risk, then reschedules itself after 2 seconds while m_IsWaitingEnabled stays
   /// set.
   /// </summary>
   private void PlayWaitingEffect()
   {
      const int WaitingPartCount = 4;
      if (m_IsWaitingEnabled == false)
      {
         return;
      }

      float DeltaTime = 0.0f;
      for (int i = 0; i < WaitingPartCount; i++)
      {
         DeltaTime = PlayWaitingEffectTime / WaitingPartCount * i;
         bool IsTakeEnabled = i % 2 == 0;
         StartCoroutine(DelayAction(DeltaTime, () => {
            SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
         }));
      }

      m_Audio.PlayOneShot(WaitingTakeWon);
      m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => {
         PlayWaitingEffect();
      }));
   }

   /// <summary>
   /// Sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite ignores calls
   /// once it is false; only the rescheduling coroutine is stopped.
   /// </summary>
   private void StopWaitingEfect()
   {
      SetTakeRiskButtonSprite(true, true);
      if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
      m_IsWaitingEnabled = false;
   }

   private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
   {
      // The sprite coroutines already queued are not stopped, so this guard keeps them from
      // changing sprites after the blink ends.
      if (m_IsWaitingEnabled == false)
      {
         return;
      }

      TakeButton.image.sprite = _IsTakeEnabled == false ? TakeButtonDisabledSprite : TakeButtonEnabledSprite;
      RiskButton.image.sprite = _IsRiskEnabled == false ? RiskButtonDisabledSprite : RiskButtonEnabledSprite;
   }

   /// <summary>
   /// Outside tournaments, bonus state goes to ObscuredPrefs and credits, lines, bet index and win
   /// go through UserManager; in a tournament everything goes to the tournament game.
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
   /// Missing keys fall back to defaults. The line count always comes from UserManager.MaxLines. A
   /// tournament starts with default credits and bet index 0, and its fixed bet and saved round
   /// come from the current tournament data.
   /// </summary>
   private void LoadPlayerStates()
   {
      m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
      if (m_IsTournamentActive == false)
      {
         //Loading Main states
         m_Credits = !ObscuredPrefs.HasKey("Credits") ? DefaultCredits : ObscuredPrefs.GetInt("Credits");
         m_ActivePayLinesCount = UserManager.Instance.MaxLines;
         m_BetLineIndex = !ObscuredPrefs.HasKey("BetIndex") ? DefaultBetIndex : ObscuredPrefs.GetInt("BetIndex");
         m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0 ;
         m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && ObscuredPrefs.GetBool("IsBonusGameActive");
         m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType") ? -1 : ObscuredPrefs.GetInt("BonusIconType");
         m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
      }
      else
      {
         CCurrentTournamentData TournamentData = UserManager.Instance.GetCurrentTournament();
         m_Credits = DefaultCredits;
         m_ActivePayLinesCount = UserManager.Instance.MaxLines;
         m_BetLineIndex = 0;
         m_TournamentBet = TournamentData.m_Bet;
         m_WinSum = TournamentData.m_WinSum;
         m_IsBonusGameActive = TournamentData.m_IsBonusGameActive;
         m_BonusIconType = TournamentData.m_BonusIconType;
         m_BonusSpinCount = TournamentData.m_BonusSpinCount;
         m_TournamentGame.LoadPlayerStates(TournamentData.m_ID, TournamentData.m_Score, TournamentData.m_SpinCount, TournamentData.m_TimeLeft);
      }
   }

   /// <summary>
   /// Shows one video after a finished bonus and clears the flag so later takes or risk closes skip
   /// it.
   /// </summary>
   private void TryShowVideoAds()
   {
      if (m_WasBonusGamePlaing == true)
      {
         m_WasBonusGamePlaing = false;
         if (m_AdsSystem != null)
         {
            m_AdsSystem.ShowVideo();
         }
      }
   }

   /// <summary>
   /// Accepting a click resets the timer, so any click within ButtonDisabledTime of the last
   /// accepted one is rejected.
   /// </summary>
   private bool IsButtonClickEnabled()
   {
      if (m_ButtonDisabledTimeout < ButtonDisabledTime)
      {
         return false;
      }

      m_ButtonDisabledTimeout = 0.0f;
      return true;
   }

   private void SetTournamentsWin(int _Win)
   {
      if (m_IsTournamentActive == true)
      {
         m_TournamentGame.SetWin(_Win);
      }
   }

   private void AddTournamentsScore(int _Score)
   {
      if (m_IsTournamentActive == true)
      {
         m_TournamentGame.AddScore(_Score);
      }
   }

   /// <summary>
   /// Returns true outside tournaments and during bonus rounds; otherwise an exhausted tournament
   /// stops auto spin and shows game over.
   /// </summary>
   private bool CheckTournamentsGame()
   {
      if (m_IsTournamentActive == true && m_IsBonusGameActive == false && m_TournamentGame.CanContinueGame() == false)
      {
         m_IsAutoSpin = false;
         GameOver();
         return false;
      }
      else
      {
         return true;
      }
   }

   public override void OnTournamentTimeFinushed()
   {
      // Acts only when no win effect is cycling, no reel is moving and no bonus runs; otherwise
      // TakeWin and CheckPayLines make the check when play settles.
      if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && m_IsBonusGameActive == false)
      {
         CheckTournamentsGame();
      }
   }
}
