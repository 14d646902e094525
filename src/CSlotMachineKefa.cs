/*
 * Runs one slot machine round by round: it charges a bet, spins the reels, gathers the symbols as
 * they land, scores pay lines, wilds and scatters, and then shows each win in turn until the
 * player takes it or risks it in a double-or-nothing game. Start loads the saved state and Init
 * builds pay lines, reels, the symbol grid and the sub-games. StartSpin starts the reels, which
 * report back through OnSymbolFinished and OnSymbolStopped. When the last symbol stops,
 * CheckPayLines fills m_WonLines and m_WinSum. Update then times the effect cycle through
 * HideWonEffect, which can grant bonus spins, start the next auto spin or wait for Take or Risk.
 * Credits, lines, bet index, pending win and bonus state are saved after every change, to
 * ObscuredPrefs and UserManager or, during a tournament, to the tournament object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(AudioSource))]
public class CSlotMachineKefa : CSlotMachineBase
{
    public int DefaultCredits = 1000;

    public float SpinSpeed = 0.5f;
    public float SpinTime = 2.0f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;
    /// <summary>
    /// Start replaces both bounds with UserManager values. They go to the int overload of
    /// Random.Range, whose upper bound is exclusive, so -5 and 5 give offsets from -5 to 4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;
    /// <summary>
    /// A percentage used only during bonus spins. A roll from 0 to 99 that is at or above it makes
    /// the reel pick an offset without a scatter, so with 2 only rolls 0 and 1 leave a scatter
    /// possible.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    /// <summary>
    /// Reel number i in checking order waits ReelDelayTime * i before it moves: 0, 0.4, 0.8 s and
    /// so on, so the reels start one after another.
    /// </summary>
    public float ReelDelayTime = 0.4f;
	public ECheckPayLinesType CheckType;
    public int DefaultBetIndex = 0;
    /// <summary>
    /// Seconds of a manual spin before Update shows the stop button.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Win tiers by matched icon count: up to 3 uses the short clip, exactly 4 the middle clip, and
    /// 5 or more the long clip with the extra effect.
    /// </summary>
    private int ShortWonEffectIconCount = 3;
    private int ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Free spins granted for a scatter win. They replace the counter outside the bonus game and
    /// are added to it inside the bonus game.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;
    
    public float AutoSpinTimeout = 0.5f;
    public float ExitTimeout = 1.0f;
    /// <summary>
    /// Debounce window checked by IsButtonClickEnabled, so at most one guarded click is accepted
    /// per 0.3 s.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;
    /// <summary>
    /// On the first pass each won line stays shown for its own show time; on every later pass each
    /// line stays shown for this many seconds.
    /// </summary>
    private float WonEffectShowSecondTime = 1.0f;
    private float WonEffectTime = 2.0f;
    private float ExtraWonEffectTime = 4.0f;
    private float ScatterEffectTime = 6.0f;
    private float PlayWaitingEffectTime = 2.0f;

	public CReelKefa[] BaseReel;
    	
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
    /// Per-line bet table indexed by m_BetLineIndex. It is ignored while a tournament is active,
    /// when m_TournamentBet is used instead.
    /// </summary>
    public int[] BetLineConfig;

    public CBonusGameKefa m_BonusGame;
    public CRiskGameKefa m_RiskGame;
    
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

    public CAdsSystem m_AdsSystem = null;
    public bool IsScatterSupported = false;
    public GameObject DebugPanel;
    
    /// <summary>
    /// Loaded in LoadPlayerStates. It decides where the bet comes from, where state is saved,
    /// whether credits are checked and whether base controls are shown.
    /// </summary>
    public ObscuredBool m_IsTournamentActive = false;
    
    private CReelKefa[] m_Reels;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Grid of landed symbols indexed [reel, row], filled by OnSymbolFinished. Pay line cells use x
    /// as the reel and y as the row.
    /// </summary>
    private CSymbolKefa[,] m_Symbols;

    private ObscuredInt m_Credits = 0;
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 0;
    /// <summary>
    /// Win not yet moved into credits. It is saved with the state, so after a restart Init adds a
    /// leftover value to credits unless a bonus game resumes.
    /// </summary>
    private ObscuredInt m_WinSum = 0;
    
    /// <summary>
    /// True on the first pass of the effect cycle after scoring. HideWonEffect clears it at the end
    /// of a pass, which switches to the shorter per-line time.
    /// </summary>
    private bool m_IsWonEffectShowFirstTime = true;
    private ObscuredBool m_IsBonusGameActive = false;
    
    /// <summary>
    /// Stored as an int so it can be saved. -1 is used when no saved value exists.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    /// <summary>
    /// World size of one reel cell, used by CoordToPos and by the spacing of line labels.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.4f, 1.29f);

    /// <summary>
    /// Labels per cell height: labels on one row are spaced CellSize.y / 5 apart, which is 0.258
    /// units.
    /// </summary>
    public static int LabelOnSymbol = 5;
    /// <summary>
    /// Per-row counters of labels already placed on each side. They are reset only in InitPayLines,
    /// so each offset request uses up the next slot.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;

    private List<CWonLineKefa> m_WonLines;
    /// <summary>
    /// Position of the line currently shown in the effect cycle. It is reset to 0 whenever effects
    /// are hidden or a spin starts.
    /// </summary>
    private int m_WonLinesIndex; 

    /// <summary>
    /// Symbols still moving. StartSpin adds the count each reel reports and OnSymbolStopped
    /// subtracts one per stop; scoring begins when it reaches zero. UpdateBetLineControls treats a
    /// positive value as a spin in progress.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per-reel count of symbols that landed in visible rows. A reel is complete when its entry
    /// equals SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;

    private bool m_IsWonEffectEnabled;
    /// <summary>
    /// Grows in Update up to ButtonDisabledTime, and IsButtonClickEnabled resets it to zero.
    /// </summary>
    private float m_ButtonDisabledTimeout;
    private float m_WonEffectTime;
    /// <summary>
    /// Show time of the current won line, chosen in ShowWonEffect and compared with m_WonEffectTime
    /// in Update.
    /// </summary>
    private float m_EffectTimeout;
    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;
    private bool m_IsAutoSpin;
    /// <summary>
    /// Set when a bonus game finishes and consumed by TryShowVideoAds, so one video follows each
    /// finished bonus game.
    /// </summary>
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;

    /// <summary>
    /// Chooses how non-winning icons are dimmed: ET_Grayscale makes SetGreyscaleIconMode grey the
    /// grid once per scoring, and ET_DarkColor makes SetDarkColor darken every symbol.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    /// <summary>
    /// Scatters that landed in visible rows during the current spin, counted in OnSymbolFinished
    /// and used for stop sounds and for extending the spin.
    /// </summary>
    private int m_ScatterCount;
    /// <summary>
    /// Allows one scatter extension per spin. StartSpin sets it, and both StopSpin and the
    /// extension itself clear it.
    /// </summary>
    private bool m_CanContinueSpin;

    private bool m_IsWaitingEnabled = false;
    /// <summary>
    /// Handle of the coroutine that reschedules PlayWaitingEffect, kept so StopWaitingEfect can
    /// cancel it.
    /// </summary>
    private Coroutine m_WaitingEffect;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    /// <summary>
    /// Filled in Start from ButtonsAudio. Every button sound plays through it, so the scene must
    /// provide that object.
    /// </summary>
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    public CTournamentGame m_TournamentGame;
    /// <summary>
    /// Per-line bet used in tournaments, replaced in LoadPlayerStates with the current tournament's
    /// bet.
    /// </summary>
    private int m_TournamentBet = 10;

    private void Start() 
    {
        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }

        // Screen dimming is disabled so the display stays on during long auto play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Unity applies targetFrameRate only when vSyncCount is 0, so loading runs capped at 10
        // fps. Init later restores vsync and sets 40.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // The cameras are found by object name. If any of these four objects is missing, Find
        // returns null and the GetComponent call throws, which aborts Start.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect; 
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect; 
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect; 
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
            
		if (BonusBackgroundGroup != null)
        {
			m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        }
        
        if (ButtonsAudio != null)
        {
            m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();
        }
        
        // Server or user settings override the inspector values before InitReels uses RandMin and
        // RandMax to place the reels.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        
        LoadPlayerStates();

        // Init depends on the loaded tournament flag, win sum and bonus state, so it has to run
        // after LoadPlayerStates.
        Init();
    }
    
    private void Init() 
    {
        // Pay lines are built first because UpdateBetLineControls and SetBaseGameControlsVisible,
        // which run later in Init, loop over m_PayLines.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        // A tournament hides the normal bet, line and credit controls and all pay lines.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes a saved bonus game that still has spins by spinning right away. A saved bonus
        // flag with no spins left is cleared instead.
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
            }
        }

        if (m_IsTournamentActive)
        {
            m_TournamentGame.StartGame();
        }
        
        // A win left over from the previous session is paid out now, unless a bonus game resumes
        // and still owns it.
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
        // Credits are not checked during a bonus game, because bonus spins cost nothing.
        if (!m_IsBonusGameActive)
        {
            CheckCredits();
        }

        // The list is created only here, after a resumed bonus spin may already have run
        // HideAllWonEffects, which is why that method checks it for null.
        m_WonLines = new List<CWonLineKefa>();

        m_IsAutoSpin = false;

        m_ScatterCount = 0;
        
        // Vsync on and 40 fps for normal play once loading is done.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    private void Update()
    {
        // The debounce timer stops counting once it reaches the window, so it cannot grow without
        // limit.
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

        // When the current won line has been shown longer than its timeout, HideWonEffect moves on
        // to the next line or ends the pass.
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
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        // Pays for the spin. A bonus spin uses one free spin, a tournament spin is handled by the
        // tournament object, and otherwise bet times lines is deducted, for example 5 × 20 = 100
        // credits.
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
            m_Credits -= GetBet() * m_ActivePayLinesCount;
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;

        // The delayed stop button and the auto button are offered only on manual, non-bonus spins.
        // Auto play is switched on during such a spin.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0.0f;

            AutoButton.gameObject.SetActive(true);
        }

        m_SpinedSymbolsCount = 0;

        int _ReelsCount = m_Reels.Length;

        for (int i = 0; i < _ReelsCount; i++)
        {
            // In right-to-left mode the last reel starts first, so both the start delays and the
            // stop order follow the direction in which lines are checked.
            int _ReelIndex = CheckType != ECheckPayLinesType.CPT_LeftToRight ? (_ReelsCount - 1 - i) : i;

            int _OffsetValue = Random.Range(RandMin, RandMax);

            // Random.Range(0, 100) returns 0 to 99. Only rolls below ChanceGetScatterInBonusGame
            // keep the random offset unchanged.
            if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                _OffsetValue = m_Reels[_ReelIndex].GetSpinOffsetWithoutScatter(_OffsetValue);
            }

            // Each reel returns how many symbols will later call OnSymbolStopped, and the sum
            // tells when the whole spin has stopped.
            m_SpinedSymbolsCount += m_Reels[_ReelIndex].StartSpin(SpinTime, 
                                                                  SpinSpeed, 
                                                                  ReelDelayTime * i,
                                                                  _OffsetValue);

            // The loop index covers every reel, so all landing counters are reset regardless of
            // the order in which reels start.
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();

        // Saving right after the deduction keeps the charged credits if the game quits before the
        // result.
        SavePlayerStates();

        if (!m_IsBonusGameActive)
        {
            // Bonus spins skip the normal spin sound because bonus background audio is playing.
            m_Audio.PlayOneShot(ReelSpin);
        }
    }
    
    public void StopSpin()
    {
        // Stops the spin sound at once and cancels any pending scatter extension for this spin,
        // then tells every reel to stop.
        m_Audio.Stop();

        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;

        m_CanContinueSpin = false;

        foreach (CReelKefa _Reel in m_Reels)
        {
            _Reel.StopSpin();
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
    /// Returns the configured bet for an index outside tournaments. In a tournament it returns the
    /// fixed tournament bet, whatever the index.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if (!m_IsTournamentActive)
        {
            return BetLineConfig[BetIndex];
        }

        return m_TournamentBet;
    }

    public override bool IsBonusGameActive()
    {
        return (m_IsBonusGameActive == true);
    }

    public void SetBonusIconType(ESymbolTypeKefa _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeKefa GetBonusIconType()
    {
        return (ESymbolTypeKefa)((int)m_BonusIconType);
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    private void InitReels()
    {
        // BaseReel must hold at least ReelsCount reels, and each one gets its index and this
        // machine for callbacks.
        m_Reels = new CReelKefa[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

        for (int i = 0; i < ReelsCount; i++)
        {
            CReelKefa _Reel = BaseReel[i];
            _Reel.Init(this, i);
            _Reel.GetComponent<Transform>().SetParent(transform);
            // Each reel starts at a random position, so the first screen differs between sessions.
            _Reel.MoveOn(Random.Range(RandMin, RandMax));

            m_Reels[i] = _Reel;
        }
    }
    
    private void InitPayLines()
    {
        // Resets every row's label counters before the lines are created, since each line's Init
        // may request label offsets.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for (int i = 0; i < SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int _PayLinesCount = PayLinesConfig.GetLinesCount();

        m_PayLines = new CPayLine[_PayLinesCount];

        // Lines are created in config order, and the first m_ActivePayLinesCount of them are the
        // active ones.
        for (int i = 0; i < _PayLinesCount; i++)
        {
            CPayLine _PayLine = Instantiate(PayLineBase);
            _PayLine.Init(this, 
                          i, 
                          _PayLinesCount, 
                          PayLinesConfig.GetLineColor(i), 
                          PayLinesConfig.GetLineCells(i), 
                          false, 
                          PayLinesConfig.LeftLabelX, 
                          PayLinesConfig.RighLabelX, 
                          true, 
                          true);

            _PayLine.GetComponent<Transform>().SetParent(transform);

            m_PayLines[i] = _PayLine;
        }
    }
    
    /// <summary>
    /// A new line object is made for each scatter win, drawn through the scatter cells in the
    /// scatter color. Index and count are passed as 0 and the scatter flag as true.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine _PayLine = Instantiate(PayLineBase);
        _PayLine.Init(this,
                0,
                0, 
                PayLinesConfig.GetScatterColor(), 
                _Cells.ToArray(),  
                true, 
                PayLinesConfig.LeftLabelX,
                PayLinesConfig.RighLabelX, 
                true, 
                true);

        _PayLine.GetComponent<Transform>().SetParent(transform);

        return _PayLine;
    }

    private void InitSymbols()
    {
        m_Symbols = new CSymbolKefa[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Called by a reel for each symbol that lands. Rows outside 0 to SymbolsCount - 1 are ignored,
    /// so only visible symbols enter the grid, the counters and scatter counting.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolKefa _Symbol)
    {
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;

        m_SpinedReels[_ReelIndex]++; 

        if (_Symbol.GetSymbolType() == ESymbolTypeKefa.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int _ReelsCount = m_Reels.Length;

        // Runs once per reel when its last visible symbol lands, to pick the stop sound and
        // possibly extend the remaining reels.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
			bool _IsHasScatter = false;

            for (int i = 0; i < SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeKefa.ST_SCATTER)
                {
                    _IsHasScatter = true;
                    break;
                }
            }

            AudioClip _Clip = ReelStop;
            // Counts reels that have not stopped yet in checking order. With 5 reels left to
            // right, reel 1 leaves 5 - 1 - 1 = 3.
            int _ReelsLeft = CheckType != ECheckPayLinesType.CPT_LeftToRight ? _ReelIndex : _ReelsCount - _ReelIndex - 1;

			if (_IsHasScatter)
            {
                // The scatter clip plays only if three scatters are still possible. For example,
                // one scatter with two reels left selects Scatters[0]; with no reels left the
                // plain stop clip plays.
                if (m_ScatterCount + _ReelsLeft >= 3)
                {
					_Clip = Scatters[m_ScatterCount - 1];
                }
            }

			m_Audio.PlayOneShot(_Clip);

            // On two scatters, with reels still to stop and no manual stop, those reels spin on.
            // Each one runs ScatterSpinTime / 2 longer than the one before: 1.5, 2.25, 3.0 s.
            // Clearing m_CanContinueSpin limits this to once per spin.
            if (m_CanContinueSpin && m_ScatterCount >= 2 && _ReelsLeft > 0)
            {
                // After the stop clip ends, the spin sound switches to the bonus tension clip for
                // the extended reels.
                StartCoroutine(DelayAction(_Clip.length,
                    delegate {
                        m_Audio.Stop();
                        m_Audio.PlayOneShot(ReelSpinBonus);
                    }));

                float _SpinTime = ScatterSpinTime;

                for (int i = 1; i <= _ReelsLeft; i++)
                {
                    m_Reels[CheckType != ECheckPayLinesType.CPT_LeftToRight ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(_SpinTime, ScatterSpinSpeed);

                    _SpinTime += ScatterSpinTime / 2.0f;
                }

                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Called for every moving symbol that stops. Scoring waits until all have stopped and then
    /// lets the stop sound finish first.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolKefa _Symbol)
    {
        m_SpinedSymbolsCount--;

        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();

            StartCoroutine(DelayAction(ReelStop.length,
            delegate
            {
                CheckPayLines();

                StopSpinButton.gameObject.SetActive(false);
                m_CanShowStopSpinButton = false;
            }));
        }
    }

    /// <summary>
    /// Called when the bonus panel closes. The first flag tells whether a bonus game was already
    /// running, and the second whether it has just finished.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
        bool _WasBonusGameActive = _IsBonusGameActive;

        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();
        
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;

        HideAllWonEffects();

        m_IsAutoSpin = false;

        // A finished bonus game leaves its win pending and starts the Take/Risk prompt, and
        // TryShowVideoAds later sees the finished-bonus flag.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;

            SetBonusIconType(ESymbolTypeKefa.ST_INVALID);

            PlayWaitingTakeWon();
        }
        else
        {
            // A continuing bonus game waits for CheckBonusGameIcon's delay before the next free
            // spin. A newly started bonus game spins at once.
            if (_WasBonusGameActive)
            {
                float _Delay = CheckBonusGameIcon();

                StartCoroutine(DelayAction(_Delay,
                    delegate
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

    /// <summary>
    /// Take and Risk are locked while a risk card is being resolved, and OnRiskGameFinished unlocks
    /// them.
    /// </summary>
    public void OnRiskGameCardSelected()
    {
        TakeButton.interactable = false;
        RiskButton.interactable = false;
    }

    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true;
        
        // A loss clears the win, hides Risk and shows only the close button. The zero win is saved
        // at once.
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
			// A win or a dead heat enables Take again and restarts the waiting prompt. Only a real
			// win doubles the sum, for example 150 becomes 300.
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
    /// After the risk panel closes, bet and lines are fitted to the remaining credits and the
    /// tournament is checked for its end.
    /// </summary>
    public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    public override void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);
        
        // The scene loads after ExitTimeout so the close sound can play, and ads are shut down
        // first.
        StartCoroutine(DelayAction(ExitTimeout,
        delegate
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
        
        StartCoroutine(DelayAction(ExitTimeout,
        delegate
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            // Records this scene's name so the free credits scene can return here.
            UserManager.Instance.SetPreviorsScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
        }));
    }

    public override void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout,
        delegate
        {
            if (m_AdsSystem != null)
            {
                m_AdsSystem.Shutdown();
            }

            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// The four step methods only propose a value; SetActivePayLinesCount and SetBetLineIndex check
    /// the range and apply the debounce.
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
    /// Debug action that opens the bonus panel with one free spin, only when scatters are
    /// supported. ShowPanel gets the flag before it is set to true, so it can tell whether a bonus
    /// game was already running.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        if (IsScatterSupported)
        {
            m_BonusSpinCount = 1;

            m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

            if (m_IsTournamentActive && !m_IsBonusGameActive)
            {
                m_TournamentGame.SetUIVisible(false, true);
            }

            m_IsBonusGameActive = true;
        }        
    }

    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    /// <summary>
    /// Stops the win effect cycle before the info menu opens and sends the current bet and lines to
    /// its pay table.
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
    /// Only switches auto play on. The next spin is started by CheckPayLines or HideWonEffect after
    /// the current results are done, which is why the auto button is shown only during a manual
    /// spin.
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

    public void OnStopAutoButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            m_IsAutoSpin = false;

            // If wins are being shown when auto play stops, the player has to decide on them, so
            // Take, Risk and Spin are offered again.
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
            // Taking while the risk panel is open closes it first, then stops the prompt and pays
            // out the current win.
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
    /// Stops the win display and the waiting prompt, then opens the risk panel. Risk is locked
    /// until a card result re-enables it.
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
    /// Closes the risk panel and hides Take, Risk and Close. Their interactable flags are reset for
    /// the next win.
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
    /// Moves the pending win into credits and clears it, and adds it to the tournament score when a
    /// tournament is active. Bet and lines are then fitted to the credits, and the tournament end
    /// is checked.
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
    /// Lowers the bet first and then the line count until a spin is affordable, counting credits
    /// plus the pending win. It ends the game if even one line cannot be paid. Tournaments skip
    /// this check.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive == true)
        {
            return true;
        }

        bool IsCreditsExist = false;
        int _Credits = m_Credits + m_WinSum;

        // Walks the bet index down and stops at the first affordable bet, or at 0. For example,
        // with a table of 1, 2, 5, index 2, 20 lines and 40 credits: 100 is too much, 40 fits, so
        // the index becomes 1.
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if (GetBetByIndex(i) * m_ActivePayLinesCount <= _Credits || i == 0)
            {
                m_BetLineIndex = i; 
                break;
            }
        }

        // Walks the line count down from its current value. If bet × lines exceeds credits for
        // every count down to 1, IsCreditsExist stays false and GameOver runs.
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= _Credits)
            {
                m_ActivePayLinesCount = i;
                IsCreditsExist = true;
                break;
            }
        }

        UpdateBetLineControls();

        if (!IsCreditsExist)
        {
            GameOver();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Locks every control. It then shows the normal game over menu, or ends the tournament and
    /// shows its score.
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
    /// Accepts only 1 to m_PayLines.Length lines. It hides the old active lines and shows the first
    /// _Count, which keeps the active lines a prefix of the array.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if (IsButtonClickEnabled() == true)
        {
            if (_Count >= 1 && _Count <= m_PayLines.Length)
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
    }

    /// <summary>
    /// Accepts only valid table indices. Unlike CheckCredits it does not check affordability, which
    /// UpdateBetLineControls handles by disabling the increase button.
    /// </summary>
    private void SetBetLineIndex(int _Index)
    {
        if (IsButtonClickEnabled() == true)
        {
            if (_Index >= 0 && _Index < BetLineConfig.Length)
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
    }

    /// <summary>
    /// Refreshes the bet texts and works out which steps are allowed. Increases must be affordable
    /// from m_Credits alone, and all four buttons are locked during spins, auto play, bonus games,
    /// risk, win display or while a win is unpaid.
    /// </summary>
    private void UpdateBetLineControls()
    {
        int _Bet = GetBet();

        BetText.text = (_Bet * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = _Bet.ToString();

        bool _CanIncLines = m_ActivePayLinesCount < m_PayLines.Length
                            && _Bet * (m_ActivePayLinesCount + 1) <= (int)m_Credits;

        bool _CanIncBet = m_BetLineIndex < BetLineConfig.Length - 1
                          && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= (int)m_Credits;
        
        bool _CheckAllControls = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive
                                 && m_SpinedSymbolsCount <= 0 && m_WinSum == 0;

        IncLinesButton.interactable = _CheckAllControls && _CanIncLines;
        IncBetLineButton.interactable = _CheckAllControls && _CanIncBet;
        DecLinesButton.interactable = _CheckAllControls && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = _CheckAllControls && m_BetLineIndex > 0;

        // Lines past the active count are hidden here too, so shrinking the count through
        // CheckCredits also removes their drawings.
        for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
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
    /// Centres the grid on the origin using integer halves. With 5 reels and 3 rows, cell (0, 0)
    /// maps to (-2 × 1.4, -1 × 1.29) = (-2.8, -1.29).
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x,
                           (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Hands out alternating label slots around the row centre. Calls 0 to 4 on a row give offsets
    /// of 0, -1, +1, -2, +2 steps, because odd counters n become -n - 1 before the integer halving.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float _OffsetValue = CellSize.y / LabelOnSymbol;
        int _PositionOffset = m_LeftLabelPositionYOffsets[_SymbolIndex];

        m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (_PositionOffset % 2 != 0)
        {
            _PositionOffset = -_PositionOffset - 1;
        }

        return _PositionOffset / 2 * _OffsetValue;
    }

    /// <summary>
    /// Same alternating slot scheme as the left side, with its own per-row counters.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float _OffsetValue = CellSize.y / LabelOnSymbol;
        int _PositionOffset = m_RightLabelPositionYOffsets[_SymbolIndex];

        m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (_PositionOffset % 2 != 0)
        {
            _PositionOffset = -_PositionOffset - 1;
        }

        return _PositionOffset / 2 * _OffsetValue;
    }

    private void CheckPayLines()
    {
        // Every payout during a bonus game is tripled.
        int _BonusMultiplier = IsBonusGameActive() ? 3 : 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;

        m_WonLines.Clear();

        // Scores each active line by walking its cells in checking order from the first cell and
        // stopping at the first symbol that breaks the run.
        for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            List<int> _TempIndices = new List<int>();
            List<CSymbolKefa> _TempSymbols = new List<CSymbolKefa>();

            List<int> _WildIndices = new List<int>();
            List<CSymbolKefa> _WildSymbols = new List<CSymbolKefa>();

            Vector2[] _PayLineCells = PayLinesConfig.GetLineCells(i);

            int _StartIndex = CheckType != ECheckPayLinesType.CPT_LeftToRight ? (_PayLineCells.Length - 1) : 0;

            bool _HasWild = false;

            CSymbolKefa _CurrentSymbol = m_Symbols[(int)_PayLineCells[_StartIndex].x, (int)_PayLineCells[_StartIndex].y];
            ESymbolTypeKefa _CurrentSymbolType = _CurrentSymbol.GetSymbolType();
            // Wilds at the start leave the type undecided (ST_INVALID) until the first non-wild
            // symbol fixes it.
            ESymbolTypeKefa _CheckedType = _CurrentSymbolType != ESymbolTypeKefa.ST_WILD ? _CurrentSymbolType : ESymbolTypeKefa.ST_INVALID;

            _TempIndices.Add(_StartIndex);
            _TempSymbols.Add(_CurrentSymbol);

            if (_CurrentSymbolType == ESymbolTypeKefa.ST_WILD)
            {
                _WildIndices.Add(_StartIndex);
                _WildSymbols.Add(_CurrentSymbol);
                _HasWild = true;
            }

            for (int j = 1; j < _PayLineCells.Length; j++)
            {
                int _Index = (CheckType != ECheckPayLinesType.CPT_LeftToRight ? _StartIndex - j : j);

                CSymbolKefa _Symbol = m_Symbols[(int)_PayLineCells[_Index].x, (int)_PayLineCells[_Index].y];
                ESymbolTypeKefa _SymbolType = _Symbol.GetSymbolType();

                // The run ends at any scatter, or after one cell if it began with a scatter, or at
                // a non-wild symbol that differs from the fixed type.
                if (_SymbolType == ESymbolTypeKefa.ST_SCATTER || _CheckedType == ESymbolTypeKefa.ST_SCATTER || (_CheckedType != ESymbolTypeKefa.ST_INVALID && _CheckedType != _SymbolType && _SymbolType != ESymbolTypeKefa.ST_WILD))
                {
                    break;
                }

                if (_SymbolType != ESymbolTypeKefa.ST_WILD)
                {
                    _CheckedType = _SymbolType;
                    _CurrentSymbol = _Symbol;
                }
                else
                {
                    _HasWild = true;
                }

                _TempIndices.Add(_Index);
                _TempSymbols.Add(_Symbol);

                // Wilds are collected only while every cell so far has been wild, because the
                // count must equal j. Any non-wild symbol clears them, so a wild-only payout
                // exists only when the whole run is wild.
                if (_WildIndices.Count == j && _SymbolType == ESymbolTypeKefa.ST_WILD)
                {
                    _WildIndices.Add(_Index);
                    _WildSymbols.Add(_Symbol);
                }
                else
                {
                    _WildIndices.Clear();
                    _WildSymbols.Clear();
                }

                _CurrentSymbolType = _SymbolType;
            }

            int _TempCount = _TempIndices.Count;
            // The symbol that sets the line's payout and length threshold is the last non-wild one
            // in the run, or the first symbol if the run is all wild.
            int _MinSize = _CurrentSymbol.GetMinSize();
            int _WildCount = _WildIndices.Count;

            int _FullMinSize = GetReelsCount();

            if (_WildCount != 0)
            {
                _FullMinSize = _WildSymbols[0].GetMinSize();
            }

            // For example, W W A A B gives the run W W A A of 4 cells, type A. The line pays if 4
            // meets A's minimum length, or if an all-wild run meets the wild minimum.
            if (_TempCount >= _MinSize || _WildCount >= _FullMinSize)
            {
                // Any wild in the run doubles the payout. For example, a cost of 10 with bet 2, a
                // wild and no bonus gives 10 × 2 × 2 × 1 = 40.
                int _WildMultiplier = _HasWild ? 2 : 1;
                int _Sum = _CurrentSymbol.GetCost(_TempCount) * GetBet() * _WildMultiplier * _BonusMultiplier;
                int _WildSum = 0;

                if (_WildCount != 0)
                {
                    _WildSum = _WildSymbols[0].GetCost(_WildCount) * GetBet() * _BonusMultiplier;
                }

                // The larger of the symbol payout and the wild-only payout is counted, never both.
                if (_Sum > _WildSum)
                {
                    float _Delay = WonEffectTime;
                    EWonType _EffectType = EWonType.WT_BASE;
                    // The clip lists are indexed by the symbol type's integer value, so each list
                    // needs one entry per type.
                    AudioClip _Clip = IconsWonShort[(int)_CurrentSymbol.GetSymbolType()];

                    if (_TempCount > ShortWonEffectIconCount && _TempCount < ExtraWonEffectIconCount) 
                    {
                        _Delay = WonEffectTime;
                        _EffectType = EWonType.WT_BASE;
                        _Clip = IconsWonMiddle[(int)_CurrentSymbol.GetSymbolType()];
                    }
                    else if (_TempCount >= ExtraWonEffectIconCount) 
                    {
                        _Delay = ExtraWonEffectTime;
                        _EffectType = EWonType.WT_EXTRA;
                        _Clip = IconsWonLong[(int)_CurrentSymbol.GetSymbolType()];
                    }

                    SetGreyscaleIconMode();
                    foreach (CSymbolKefa _Symbol in _TempSymbols)
                    {
                        _Symbol.ShowWonEffect(_EffectType);
                    }

                    m_WonLines.Add(new CWonLineKefa(_Sum,
                                                    m_PayLines[i],
                                                    _TempIndices,
                                                    _TempSymbols,
                                                    _Delay,
                                                    _EffectType,
                                                    m_Audio,
                                                    _Clip));

                    m_WinSum += _Sum;

                }
                else
                {
                    // A wild-only win uses entry 11 of each clip list and always the base effect,
                    // with the tier picked by the wild count.
                    SetGreyscaleIconMode();

                    AudioClip _Clip = IconsWonShort[11];

                    if (_WildCount > ShortWonEffectIconCount && _WildCount < ExtraWonEffectIconCount)
                    {
                        _Clip = IconsWonMiddle[11];
                    }
                    else if (_WildCount >= ExtraWonEffectIconCount)
                    {
                        _Clip = IconsWonLong[11];
                    }

                    foreach (CSymbolKefa _Symbol in _TempSymbols)
                    {
                        _Symbol.ShowWonEffect(EWonType.WT_BASE);
                    }

                    m_WonLines.Add(new CWonLineKefa(_WildSum,
                                                    m_PayLines[i],
                                                    _WildIndices,
                                                    _WildSymbols,
                                                    WonEffectTime,
                                                    EWonType.WT_BASE,
                                                    m_Audio,
                                                    _Clip));

                    m_WinSum += _WildSum;
                }
            }
        }

        // Scatters pay anywhere on the grid. Every visible scatter is collected in reel order and
        // numbered for the win line.
        List<Vector2> _ScatterCoords = new List<Vector2>();
        List<int> _ScatterIndices = new List<int>();
        List<CSymbolKefa> _ScaterSymbols = new List<CSymbolKefa>();
        int _ScatterCount = 0;

        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolKefa _Symbol = m_Symbols[i, j];

                if (_Symbol.GetSymbolType() == ESymbolTypeKefa.ST_SCATTER)
                {
                    _ScatterCoords.Add(new Vector2(i, j));
                    _ScaterSymbols.Add(_Symbol);
                    _ScatterIndices.Add(_ScatterCount++);
                }
            }
        }

        if (_ScaterSymbols.Count > 0 && _ScaterSymbols[0].GetMinSize() <= _ScatterCount)
        {
            SetGreyscaleIconMode();

            CPayLine _PayLine = CreateScatterLine(_ScatterCoords);

            // The scatter payout is multiplied by the number of active lines as well as the bet
            // and the bonus factor.
            int _Sum = _ScaterSymbols[0].GetCost(_ScatterCount) * GetBet() * m_ActivePayLinesCount * _BonusMultiplier;
            AudioClip _Clip = _ScatterCount < 3 ? IconsWonScatter : IconsWonScatterLong;


            // Three or more scatters make a WT_SCATTER win, and HideWonEffect later turns that
            // into bonus spins. Fewer scatters pay as a plain win and are highlighted at once.
            if (_ScatterCount >= 3)
            {
                m_WonLines.Add(new CWonLineKefa(_Sum,
                                                _PayLine, 
                                                _ScatterIndices, 
                                                _ScaterSymbols,
                                                ScatterEffectTime,
                                                EWonType.WT_SCATTER,
                                                m_Audio,
                                                _Clip));
            }
            else
            {
                m_WonLines.Add(new CWonLineKefa(_Sum,
                                                _PayLine, 
                                                _ScatterIndices, 
                                                _ScaterSymbols,
                                                ScatterEffectTime,
                                                EWonType.WT_BASE,
                                                m_Audio,
                                                _Clip));

                foreach (CSymbolKefa _Symbol in _ScaterSymbols)
                {
                    _Symbol.ShowWonEffect(EWonType.WT_BASE);
                }
            }

            m_WinSum += _Sum;
        }
        
        WinText.text = m_WinSum.ToString();

        SetTournamentsWin(m_WinSum);

        SavePlayerStates();

        // Credits are checked before anything is shown, and if the game is over the results are
        // not shown.
        if (!m_IsTournamentActive)
        {
            if (CheckCredits() == false)
            {
                return;
            }
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no win, a tournament that cannot continue has already ended in GameOver, so nothing
        // else is enabled.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

        // Wins start the effect cycle, and Take and Risk are offered only in manual play.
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
            // A losing bonus spin goes straight to the next free spin or finishes the bonus game.
            // A losing auto spin settles and respins after AutoSpinTimeout.
            if (m_IsBonusGameActive)
            {
                float _Delay = CheckBonusGameIcon();

                StartCoroutine(DelayAction(_Delay,
                    delegate
                    {
                        OnBonusEffectFinished();
                    }));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();

                StartCoroutine(DelayAction(AutoSpinTimeout,
                    delegate
                    {
                        StartSpin();
                    }));
            }
        }
    }

    /// <summary>
    /// Greys the whole grid only while no win has been added yet, so it works once per scoring.
    /// CheckPayLines calls it before adding each win.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
        {
            return;
        }
        
        CSymbolKefa[,] _Symbols = m_Symbols;
        int _ReelsCount = _Symbols.GetLength(0);
        int _SymbolsCount = _Symbols.GetLength(1);

        for (int i = 0; i < _ReelsCount; i++)
        {
            for (int j = 0; j < _SymbolsCount; j++)
            {
                CSymbolKefa _Symbol = _Symbols[i, j];
                if (_Symbol != null)
                {
                    _Symbol.SetGrayScaleMode();
                }
            }
        }
    }

    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0.0f;
        m_WonLinesIndex = 0;

        // Bonus music pauses while wins are shown, and HideWonEffect resumes it when the pass
        // ends.
        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }

        ShowWonEffect();
    }

    /// <summary>
    /// Stops sounds and resets every line and symbol. The null check on the list covers a spin
    /// started from Init before m_WonLines exists.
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

        CSymbolKefa[,] _Symbols = m_Symbols;
        int _ReelsCount = _Symbols.GetLength(0);
        int _SymbolsCount = _Symbols.GetLength(1);

        for (int i = 0; i < _ReelsCount; i++)
        {
            for (int j = 0; j < _SymbolsCount; j++)
            {
                CSymbolKefa _Symbol = _Symbols[i, j];
                if (_Symbol != null)
                {
                    _Symbol.SetBaseColor();
                    _Symbol.HideWonEffect();
                }
            }
        }

        if (m_WonLines == null)
        {
            return;
        }

        foreach (CWonLineKefa _WonLine in m_WonLines)
        {            
            _WonLine.HideWonEffect(false);
        }
    }

    private void ShowWonEffect()
    {
        SetDarkColor();

        CWonLineKefa _WonLine = m_WonLines[m_WonLinesIndex];

        // The first pass uses each line's own show time, and later passes use the shorter fixed
        // time.
        m_EffectTimeout = !m_IsWonEffectShowFirstTime ? WonEffectShowSecondTime : _WonLine.GetShowTime();

        // For a scatter win, every symbol's effect is cleared first, since scatters are not tied
        // to one line.
        if (_WonLine.IsScatter())
        {
            CSymbolKefa[,] _Symbols = m_Symbols;
            int _ReelsCount = _Symbols.GetLength(0);
            int _SymbolsCount = _Symbols.GetLength(1);

            for (int i = 0; i < _ReelsCount; i++)
            {
                for (int j = 0; j < _SymbolsCount; j++)
                {
                    _Symbols[i, j].HideWonEffect();
                }
            }
        }

        _WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Ends the current line's effect and shows the next one, or when the pass is over decides what
    /// happens next.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0.0f;

        // Only the last shown line is tested for a scatter. The scatter win is appended after all
        // pay lines, so if present it is always last.
        bool _IsScatter = m_WonLines[m_WonLinesIndex].IsScatter() && IsScatterSupported;

        m_WonLines[m_WonLinesIndex].HideWonEffect(false);

        m_WonLinesIndex++;

        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
        }
        else
        {   
            m_IsWonEffectEnabled = false;
            bool _IsFirstTakeWon = m_IsWonEffectShowFirstTime;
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

            if (_IsScatter)
            {
                SetDarkColor();

                // Grants BonusSpinCount free spins, or adds them if a bonus game is already
                // running. The panel learns the old state before the flag is set.
                if (!m_IsBonusGameActive)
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
                float _Delay = CheckBonusGameIcon();

                StartCoroutine(DelayAction(_Delay,
                    delegate
                    {
                        OnBonusEffectFinished();
                    }));
            }
            else if (m_IsAutoSpin)
            {
                TakeWin();

                if (CheckTournamentsGame())
                {
                    StartCoroutine(DelayAction(AutoSpinTimeout,
                    delegate
                    {
                        StartSpin();
                    }));
                }
            }
            else
            {
                ShowAllWonEffects();

                if (_IsFirstTakeWon)
                {
                    PlayWaitingTakeWon();
                }
            }
        }
    }

    private void SetDarkColor()
    {
        // Symbols are darkened only in ET_DarkColor mode, while line labels are always darkened.
        if (m_CheatEffectType == EEffectType.ET_DarkColor)
        {
            CSymbolKefa[,] _Symbols = m_Symbols;
            int _ReelsCount = _Symbols.GetLength(0);
            int _SymbolsCount = _Symbols.GetLength(1);

            for (int i = 0; i < _ReelsCount; i++)
            {
                for (int j = 0; j < _SymbolsCount; j++)
                {
                    _Symbols[i, j].SetDarkColor();
                }
            }
        }

        foreach (CPayLine _PayLine in m_PayLines)
        {
            _PayLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// The panel is shown with the finished flag and the counter cleared. The player then settles
    /// the bonus win through Take or Risk.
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
    /// Runs the callback after a delay on this component. Unity stops such coroutines if the object
    /// is disabled or destroyed, and then the callback never runs.
    /// </summary>
    private System.Collections.IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }

    /// <summary>
    /// Saves the state and returns a zero delay for the callers that schedule the next bonus step.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();

        return 0.0f;
    }
    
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
    /// Every PlayWaitingEffectTime seconds it schedules four sprite swaps at 0, 0.5, 1.0 and 1.5 s
    /// that alternate Take and Risk highlights, plays the prompt clip and reschedules itself.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled == true)
        {
            float _DelayTime = 0.0f;

            int _IterCount = 4;
            
            for (int i = 0; i < _IterCount; i++)
            {
                // Declared inside the loop, so each callback captures its own value and does not
                // share the final one.
                bool _IsTakeEnabled = i % 2 == 0;

                _DelayTime = PlayWaitingEffectTime / _IterCount * i;

                StartCoroutine(DelayAction(_DelayTime,
                    delegate
                    {
                        SetTakeRiskButtonSprite(_IsTakeEnabled, !_IsTakeEnabled);
                    }));
            }

            m_Audio.PlayOneShot(WaitingTakeWon);

            m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime,
                delegate
                {
                    PlayWaitingEffect();
                }));
        }
    }

    /// <summary>
    /// Sprites are restored before the flag is cleared, because SetTakeRiskButtonSprite does
    /// nothing once the flag is false. Swaps already queued then have no effect.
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

    /// <summary>
    /// Outside tournaments the bonus state goes to ObscuredPrefs and bets, lines, win and credits
    /// go to UserManager. In a tournament everything goes to the tournament object.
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
        // Missing keys fall back to defaults. The line count always starts at
        // UserManager.Instance.MaxLines, whatever was saved before.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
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
            // A tournament starts from DefaultCredits and bet index 0 and uses the tournament's
            // own bet. Win, bonus state and progress are restored from the tournament record.
            CCurrentTournamentData _Tournament = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = _Tournament.m_Bet;
            m_WinSum = _Tournament.m_WinSum;
            m_IsBonusGameActive = _Tournament.m_IsBonusGameActive;
            m_BonusIconType = _Tournament.m_BonusIconType;
            m_BonusSpinCount = _Tournament.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(_Tournament.m_ID,
                                              _Tournament.m_Score,
                                              _Tournament.m_SpinCount,
                                              _Tournament.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows at most one video per finished bonus game, on the first Take or risk close after it.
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
    /// Accepts a click only once the debounce window has passed, then restarts the window.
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
    /// Ends the game when a tournament cannot continue. Bonus spins are exempt so a running bonus
    /// game can finish first.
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

    /// <summary>
    /// Acts only when idle: the reels have stopped, no bonus game is running and no won line is
    /// waiting. The index is reset to 0 after each pass, so the check passes only when the won-line
    /// list is empty.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
