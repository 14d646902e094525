/*
 * Runs one slot machine scene from start to exit. StartSpin charges the bet and starts every reel.
 * Each reel reports its visible symbols through OnSymbolFinished and then OnSymbolStopped. When
 * the last symbol stops, CheckPayLines scores the active lines, wilds and scatters into m_WonLines
 * and m_WinSum. Update then times the won-line effects, and HideWonEffect chains to the next line,
 * to bonus free spins, to the next auto spin or to the waiting animation. Wins reach m_Credits
 * through TakeWin and can be doubled or lost in the risk game. Start must load the saved state
 * before Init, because Init resumes any bonus game and pending win from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start reads this required AudioSource into m_Audio, which plays the reel, win and risk sounds.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachineFlamingFruit : CSlotMachineBase
{

    public GameObject supportobject;
    public GameObject paymentobject;
    public GameObject Canvas;

    /// <summary>
    /// Sets the direction in which pay lines are scored. It also sets the order in which reels
    /// start, and which reels count as "still to stop" when scatters land.
    /// </summary>
    public ECheckPayLinesType CheckType;
    public int DefaultBetIndex;
    /// <summary>
    /// Scene reels, used in place rather than instantiated. InitReels reads the first ReelsCount
    /// entries.
    /// </summary>
    public CReelFlamingFruit[] BaseReel;
    public CPayLine PayLineBase;
    public CPayLineConfig PayLinesConfig;
    public CMenuInfo m_MenuInfo;

    public Image BaseUIPanelImage;
    public Text LinesText;
    public Text CreditsText;
    public Text BetText;
    public Text BetLineText;
    public Text WinText;
    public Text WinText2;

    public Button InfoButton;
    public Button StopAutoButton;
    public Button RiskButton;
    public Button CloseRiskButton;
    public Button DecBetLineButton;
    public Button IncBetLineButton;
    public Button DecLinesButton;
    public Button IncLinesButton;
    public Button SpinButton;

    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;

    /// <summary>
    /// Per-line bet values, selected by m_BetLineIndex. Outside tournaments the total bet is
    /// BetLineConfig[index] times the active line count.
    /// </summary>
    public int[] BetLineConfig;

    public CBonusGameFlamingFruit m_BonusGame;
    public CRiskGameFlamingFruit m_RiskGame;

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
    /// Indexed by the running scatter count minus one when a reel with a scatter stops, so it needs
    /// at least as many clips as scatters can land.
    /// </summary>
    public List<AudioClip> Scatters;
    /// <summary>
    /// These three lists are indexed by the integer value of the winning symbol type. Wild-only
    /// wins always use entry 4.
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
    public bool IsScatterSupported;
    public GameObject DebugPanel;

    /// <summary>
    /// Start overwrites this with the player's first game-points value. LoadPlayerStates then
    /// copies it into m_Credits.
    /// </summary>
    public float DefaultCredits = 1000;

    public float SpinSpeed = 0.5f;
    public float SpinTime = 2f;
    public float ScatterSpinSpeed = 0.7f;
    public float ScatterSpinTime = 1.5f;

    /// <summary>
    /// UnityEngine.Random.Range with ints excludes the maximum, so reel offsets fall in
    /// RandMin..RandMax-1, for example -5..4.
    /// </summary>
    public int RandMin = -5;
    public int RandMax = 5;

    /// <summary>
    /// A percentage. During a bonus game, each reel keeps its random stop only when a roll in 0..99
    /// is below this value. Otherwise the offset is moved off any scatter. Start replaces the value
    /// with the one from UserManager.
    /// </summary>
    public int ChanceGetScatterInBonusGame = 2;
    public float ReelDelayTime = 0.4f;

    /// <summary>
    /// Seconds after a manual spin starts during which m_CanShowStopSpinButton stays set. Update
    /// clears it afterwards.
    /// </summary>
    public float ShowStopSpinButtonTimeOut = 1.6f;

    /// <summary>
    /// Free spins granted by each scatter bonus trigger. They are added to any spins still left
    /// when the bonus game is already running.
    /// </summary>
    public int BonusSpinCount = 10;
    public float BonusSetingIconTimeout = 0.25f;
    public float BonusPlayEffectTimeout = 0.3f;

    public float AutoSpinTimeout = 0.5f;

    public float ExitTimeout = 1f;

    /// <summary>
    /// A line of 4 icons gets the middle effect. 5 or more get the extra effect. 3 or fewer keep
    /// the short effect.
    /// </summary>
    private int ShortWonEffectIconCount = 3;
    private int ExtraWonEffectIconCount = 5;

    /// <summary>
    /// Debounce window, in seconds, between accepted button clicks. See IsButtonClickEnabled.
    /// </summary>
    private float ButtonDisabledTime = 0.3f;


    /// <summary>
    /// Display time per won line once the first full cycle of effects is over. The first cycle uses
    /// each line's own show time.
    /// </summary>
    private float WonEffectShowSecondTime = 1f;
    private float WonEffectTime = 2f;
    private float ExtraWonEffectTime = 4f;
    private float ScatterEffectTime = 6f;
    private bool m_IsWonEffectShowFirstTime = true;

    /// <summary>
    /// Kept as a float but cast to int for every affordability check. LoadPlayerStates replaces
    /// this initial value.
    /// </summary>
    private float m_Credits = 10000;

    /// <summary>
    /// Index into BetLineConfig. SetBetLineIndex keeps it within bounds, and CheckCredits may lower
    /// it.
    /// </summary>
    private ObscuredInt m_BetLineIndex = 0;
    private ObscuredInt m_ActivePayLinesCount = 10;

    /// <summary>
    /// Total win of the last spin. m_CreditedWinSum is the part of it already added to m_Credits,
    /// and TakeWin adds only the difference.
    /// </summary>
    public ObscuredInt m_WinSum = 0;
    private ObscuredInt m_CreditedWinSum = 0;
    private ObscuredBool m_IsBonusGameActive = false;
    /// <summary>
    /// Stored as an int so it can be saved. It reads -1 when nothing was saved, and
    /// SetBonusIconType writes the symbol enum's value.
    /// </summary>
    private ObscuredInt m_BonusIconType = -1;
    private ObscuredInt m_BonusSpinCount = 0;

    private CReelFlamingFruit[] m_Reels;
    private CPayLine[] m_PayLines;
    /// <summary>
    /// Visible grid indexed [reel, row]. OnSymbolFinished fills it, and scoring and effects read
    /// it.
    /// </summary>
    private CSymbolFlamingFruit[,] m_Symbols;

    /// <summary>
    /// Number of symbols still moving in the current spin. It is the sum of every reel's StartSpin
    /// result, lowered by OnSymbolStopped, and while above zero the bet controls stay disabled.
    /// </summary>
    private int m_SpinedSymbolsCount;
    /// <summary>
    /// Per-reel count of visible symbols that have landed. A reel counts as finished when its entry
    /// reaches SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels;

    /// <summary>
    /// Per-row counters of how many labels were already placed. They drive the alternating offsets
    /// in the label position getters.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets;
    private int[] m_RightLabelPositionYOffsets;
    private List<CWonLineFlamingFruit> m_WonLines;
    private int m_WonLinesIndex;

    private bool m_IsWonEffectEnabled;
    private float m_ButtonDisabledTimeout;

    private float m_WonEffectTime;
    private float m_EffectTimeout;

    private bool m_CanShowStopSpinButton;
    private float m_ShowStopSpinButtonTime;

    private bool m_IsAutoSpin;
    private bool m_WasBonusGamePlaing;
    private bool m_IsRiskGameActive;
    private int m_ScatterCount;
    /// <summary>
    /// Lets the scatter anticipation extend the spin at most once per spin. StopSpin clears it so a
    /// manual stop isn't prolonged.
    /// </summary>
    private bool m_CanContinueSpin;

    private float PlayWaitingEffectTime = 2f;
    private bool m_IsWaitingEnabled;
    private Coroutine m_WaitingEffect;
    /// <summary>
    /// Fixed to grayscale here. It gates the greying and darkening of the whole grid when wins are
    /// shown.
    /// </summary>
    private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;
    [HideInInspector]
    public AudioSource m_ButtonsAudio;

    public ObscuredBool m_IsTournamentActive = false;
    /// <summary>
    /// Per-line bet used in place of BetLineConfig while a tournament is active. It is loaded from
    /// the tournament data.
    /// </summary>
    private int m_TournamentBet = 10;

    public Text Name_user;
    public RawImage profile;

    public CTournamentGame m_TournamentGame;

    public static CSlotMachineFlamingFruit instance;
    public Button Stop_Spin_Button;
    public GameObject winninganimation;
    /// <summary>
    /// World size of one grid cell. CoordToPos and the label offset getters read it.
    /// </summary>
    public static Vector2 CellSize = new Vector2(1.15f, 1.14f);
    /// <summary>
    /// Number of label slots one cell height is divided into.
    /// </summary>
    public static int LabelOnSymbol = 5;

    private void Start()
    {
        // float.Parse throws if the stored value isn't numeric, which would stop the rest of
        // Start.
        DefaultCredits = float.Parse(GlobalGameManager.instance.GetPlayerPersonalDetails().gamePoints[0]);

        if (m_AdsSystem != null)
        {
            m_AdsSystem.ShowBanners();
        }
        profile.texture = GlobalGameManager.playerProfileImage;
        Name_user.text = GlobalGameManager.instance.GetPlayerPersonalDetails().userName;



        // Keeps the screen awake and drops to 10 fps while loading. Init raises this back to 40
        // fps with vsync at its end.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;

        // GameObject.Find looks these cameras up by name. A missing or renamed one throws here.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
        GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The ObscuredPrefs key must be set before LoadPlayerStates reads any ObscuredPrefs value.
        ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
        LoadPlayerStates();
        Init();
    }

    private void Init()
    {
        // Pay lines are created first because the label offset arrays and m_PayLines are needed by
        // UpdateBetLineControls and SetBaseGameControlsVisible later in Init.
        InitPayLines();
        InitReels();
        InitSymbols();

        m_BonusGame.Init(this);
        m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);
        // In a tournament the normal credit, bet and line controls are hidden and every pay line
        // is hidden.
        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes a saved bonus game. With spins left it reloads the bonus panel and spins at
        // once. With none left it just clears the flag.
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

        // A win saved from an earlier session outside a bonus game is credited now, reported as a
        // credit, added to the tournament score and cleared.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            StartCoroutine(sethistory_and_win(m_WinSum.ToString(), 2));
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        WinText2.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = GetBet().ToString();
        UpdateBetLineControls();
        // m_WonLines is first created here. The StartSpin above can run before this, which is why
        // HideAllWonEffects checks it for null.
        m_WonLines = new List<CWonLineFlamingFruit>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }
    /// <summary>
    /// Posts the user id, a type code and an amount as form fields to a remote endpoint. Callers
    /// pass 1 for amounts taken from credits and 2 for amounts added. The response is only written
    /// to the log and no game state depends on it.
    /// </summary>
    public IEnumerator sethistory_and_win(string betamount, int iswin)
    {
        Debug.LogError("betamount = " + betamount);
        Debug.LogError("ISWIN  = " + iswin);
        WWWForm forma = new WWWForm();
        forma.AddField("userId", GlobalGameManager.USER_ID);
        forma.AddField("type", iswin.ToString());
        forma.AddField("betAmount", betamount);
        forma.AddField("roomId", "00483");

        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post("https://api.slots.example:2001/fruitline", forma);
        yield return www.SendWebRequest();
        Debug.LogError("responce founded fruitline= " + www.downloadHandler.text);
    }

    private void Update()
    {
        // The debounce timer only counts up to ButtonDisabledTime. IsButtonClickEnabled resets it
        // to zero on each accepted click.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        if (m_CanShowStopSpinButton)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;
            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                m_ShowStopSpinButtonTime = 0f;
                m_CanShowStopSpinButton = false;
            }
        }

        // While effects are cycling, each won line stays up for m_EffectTimeout seconds.
        // HideWonEffect then advances to the next line or ends the cycle.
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

        // Outside a bonus game a spin needs the full total bet, per-line bet times active lines.
        // Without it the error panel is shown and nothing else changes.
        if (!m_IsBonusGameActive && m_Credits < GetBet() * m_ActivePayLinesCount)
        {
            error_pnl.SetActive(true);
            return;
        }

        m_ScatterCount = 0;
        m_CanContinueSpin = true;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        // Bonus spins cost nothing and use up one free spin. Tournament spins are charged by the
        // tournament game. Only normal spins subtract the total bet and report it as a debit.
        if (m_IsBonusGameActive)
        {
            m_BonusSpinCount -= 1;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        else if (m_IsTournamentActive)
        {
            m_TournamentGame.Spin();
        }
        else
        {
            m_Credits -= GetBet() * m_ActivePayLinesCount;
            StartCoroutine(sethistory_and_win((GetBet() * m_ActivePayLinesCount).ToString(), 1));
            CreditsText.text = m_Credits.ToString();
            m_WasBonusGamePlaing = false;
        }

        SpinButton.interactable = false;
        // Only manual spins outside a bonus game open the stop-button window. OnAutoButtonClick
        // clears it right after calling this.
        if (!m_IsAutoSpin && !m_IsBonusGameActive)
        {
            m_CanShowStopSpinButton = true;
            m_ShowStopSpinButtonTime = 0f;
        }

        m_SpinedSymbolsCount = 0;
        int tReelCount = m_Reels.Length;
        for (int i = 0; i < tReelCount; i++)
        {
            // Reels start from the side where scoring begins. Reel i starts after ReelDelayTime*i
            // seconds, so with 0.4 the start delays are 0, 0.4, 0.8 and so on.
            int tReelIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? i : tReelCount - 1 - i;
            int tEndOffset = UnityEngine.Random.Range(RandMin, RandMax);
            // With a chance of 2, roll values 2..99 pass this test. So in about 98 of 100 reel
            // rolls during a bonus game, the stop is moved to avoid a scatter.
            if (m_IsBonusGameActive && UnityEngine.Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                tEndOffset = m_Reels[tReelIndex].GetSpinOffsetWithoutScatter(tEndOffset);
            }
            // Each reel returns how many symbols will report back. The sum tells OnSymbolStopped
            // when the whole spin is done.
            m_SpinedSymbolsCount += m_Reels[tReelIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, tEndOffset);
            m_SpinedReels[i] = 0;
        }

        UpdateBetLineControls();
        // Saved after the bonus spin count is lowered, so a resumed tournament session sees the
        // remaining count.
        SavePlayerStates();

        if (!m_IsBonusGameActive)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

    /// <summary>
    /// Stops the audio and every reel. Clearing m_CanContinueSpin also blocks the scatter
    /// anticipation for the rest of this spin.
    /// </summary>
    public void StopSpin()
    {
        m_Audio.Stop();
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;
        foreach (CReelFlamingFruit tReel in m_Reels)
        {
            tReel.StopSpin();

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
    /// Tournaments use one fixed bet whatever the index. Otherwise the index must be within
    /// BetLineConfig, or the array access throws.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        return m_IsTournamentActive ? m_TournamentBet : BetLineConfig[BetIndex];
    }

    public override bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

    public void SetBonusIconType(ESymbolTypeFlamingFruit _BonusType)
    {
        m_BonusIconType = (int)_BonusType;
    }

    public ESymbolTypeFlamingFruit GetBonusIconType()
    {
        return (ESymbolTypeFlamingFruit)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

    /// <summary>
    /// Reparents each scene reel under this object, tells it its index and moves it by a random
    /// offset so the first screen isn't the same each time.
    /// </summary>
    private void InitReels()
    {
        m_Reels = new CReelFlamingFruit[ReelsCount];
        m_SpinedReels = new int[ReelsCount];
        for (int i = 0; i < ReelsCount; i++)
        {
            CReelFlamingFruit tReel = BaseReel[i];
            tReel.Init(this, i);

            tReel.GetComponent<Transform>().SetParent(transform);
            tReel.MoveOn(UnityEngine.Random.Range(RandMin, RandMax));
            m_Reels[i] = tReel;
        }
    }

    private void InitPayLines()
    {
        // Label counters start at zero so that the first label placed on each row gets no vertical
        // offset.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];
        for (int i = 0; i < SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }


        int tPayLinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[tPayLinesCount];
        // Creates one pay line object per configured line, passing its index, the line count,
        // color and cells. Their order matches the line indices used in CheckPayLines.
        for (int i = 0; i < tPayLinesCount; i++)
        {
            CPayLine tPayLine = Instantiate(PayLineBase);
            tPayLine.Init(this, i, tPayLinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
            tPayLine.GetComponent<Transform>().SetParent(transform);
            m_PayLines[i] = tPayLine;
        }
    }

    /// <summary>
    /// Builds a fresh pay line through the scatter cells found in CheckPayLines, flagged as a
    /// scatter line, each time scatters pay.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
    {
        CPayLine tPayLine = Instantiate(PayLineBase);
        tPayLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);
        tPayLine.GetComponent<Transform>().SetParent(transform);
        return tPayLine;
    }
         
    private void InitSymbols()
    {
        m_Symbols = new CSymbolFlamingFruit[ReelsCount, SymbolsCount];
    }


    /// <summary>
    /// Called as each symbol lands. Indices outside 0..SymbolsCount-1 are symbols off the visible
    /// window and are ignored. The scatter count runs across all reels of the spin.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolFlamingFruit _Symbol)
    {

        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
        {
            return;
        }

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;
        if (_Symbol.GetSymbolType() == ESymbolTypeFlamingFruit.ST_SCATTER)
        {
            m_ScatterCount++;
        }

        int tReelCount = m_Reels.Length;
        // The rest runs once per reel, when all of its visible rows have landed.
        if (m_SpinedReels[_ReelIndex] != SymbolsCount)
        {
            return;
        }

        bool tIsScatter = false;
        for (int i = 0; i < SymbolsCount; i++)
        {
            if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypeFlamingFruit.ST_SCATTER)
            {
                tIsScatter = true;
                break;
            }
        }

        // tReelsLeft counts the reels still to stop after this one. Left to right, reel 1 of 5
        // leaves 3. With 2 scatters so far, 2+3 >= 3 picks Scatters[1], because three scatters are
        // still possible.
        bool tIsRightToLeft = CheckType == ECheckPayLinesType.CPT_RightToLeft;
        int tReelsLeft = tIsRightToLeft ? _ReelIndex : tReelCount - 1 - _ReelIndex;
        AudioClip tAudioClip = tIsScatter && m_ScatterCount + tReelsLeft >= 3 ? Scatters[m_ScatterCount - 1] : ReelStop;
        m_Audio.PlayOneShot(tAudioClip);
        // Once 3 scatters are visible and reels remain, the remaining reels keep spinning,
        // staggered by half ScatterSpinTime. With 1.5 they stop after 1.5, 2.25 and 3.0 seconds.
        // The bonus spin sound follows the scatter clip.
        if (m_CanContinueSpin && m_ScatterCount >= 3 && tReelsLeft > 0)
        {
            StartCoroutine(DelayAction(tAudioClip.length, () =>
            {
                m_Audio.Stop();
                m_Audio.PlayOneShot(ReelSpinBonus);
            }));

            float tStartTime = ScatterSpinTime;
            for (int i = 1; i <= tReelsLeft; i++)
            {
                m_Reels[tIsRightToLeft ? _ReelIndex - i : _ReelIndex + i].ContinueSpin(tStartTime, ScatterSpinSpeed);
                tStartTime += ScatterSpinTime / 2;
            }
            m_CanContinueSpin = false;
        }
    }

    /// <summary>
    /// When every counted symbol has stopped, scoring waits for the reel-stop clip's length before
    /// running.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolFlamingFruit _Symbol)
    {
        m_SpinedSymbolsCount--;
      

        if (m_SpinedSymbolsCount <= 0)
        {
            m_Audio.Stop();
            StartCoroutine(DelayAction(ReelStop.length, () =>
            {
                CheckPayLines();
                m_CanShowStopSpinButton = false;
            }));
        }

    }

    /// <summary>
    /// Called when the bonus panel closes. The bonus stays active unless it finished, and that flag
    /// is saved before anything restarts.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {

        bool tIsBonusGameActive = _IsBonusGameActive;
        m_IsBonusGameActive = !_IsBonusGameFinished;

        SavePlayerStates();
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        m_IsAutoSpin = false;



        // A finished bonus flags the video ad for the next take or risk close, clears the bonus
        // icon type and starts the take/risk blinking. Otherwise the next spin starts, after
        // CheckBonusGameIcon's delay when a bonus is running.
        if (_IsBonusGameFinished)
        {
            m_WasBonusGamePlaing = true;
            SetBonusIconType(ESymbolTypeFlamingFruit.ST_INVALID);
            PlayWaitingTakeWon();
        }
        else if (tIsBonusGameActive)
        {
            float tEffectTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(tEffectTime, () =>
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
        RiskButton.interactable = false;
    }

    /// <summary>
    /// In the risk game a loss takes back whatever part of the win was already credited and reports
    /// it as a debit. A win doubles m_WinSum. A dead heat keeps it. In both non-loss cases the take
    /// path credits the difference.
    /// </summary>
    public void OnRiskGameFinished(ERiskResult _Result)
    {
        RiskButton.interactable = true;
     
        if (_Result == ERiskResult.RR_Lost)
        {
            RiskButton.gameObject.SetActive(false);
            CloseRiskButton.gameObject.SetActive(true);
            if (m_CreditedWinSum > 0)
            {
                m_Credits -= m_CreditedWinSum;
                StartCoroutine(sethistory_and_win(m_CreditedWinSum.ToString(), 1));
                CreditsText.text = m_Credits.ToString();
            }
            m_CreditedWinSum = 0;
            m_WinSum = 0;
            WinText.text = m_WinSum.ToString();
            WinText2.text = m_WinSum.ToString();
            SetTournamentsWin(m_WinSum);
            m_Audio.PlayOneShot(RiskLost);
            return;
        }
        else
        {
            if (_Result != ERiskResult.RR_DeadHeat)
            {
                // With 40 already credited, a risk win makes m_WinSum 80, and TakeWin inside
                // OnTakeButtonClick then adds only the extra 40.
                m_WinSum = m_WinSum * 2;
            }
            OnTakeButtonClick();
            PlayWaitingTakeWon();
            if (_Result != ERiskResult.RR_DeadHeat)
            {
                WinText.text = m_WinSum.ToString();
                WinText2.text = m_WinSum.ToString();
                SetTournamentsWin(m_WinSum);
                m_Audio.PlayOneShot(RiskWon);
            }
        }

        
    }

    /// <summary>
    /// After the risk panel closes, bet and lines are lowered to what the credits allow and the
    /// tournament end is checked.
    /// </summary>
    public void OnRiskGameHided()
    {   
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// The delay lets the close sound play. Ads are shut down before the scene changes.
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
            exit();
        }));
    }

    public void exit()
    {
        StartCoroutine(exit_couruntine());
    }

    /// <summary>
    /// Destroys the socket and data manager objects, waits half a second, turns background music
    /// back on, then loads the scene at build index 0.
    /// </summary>
    public IEnumerator exit_couruntine()
    {
        Destroy(SocketIO_tp.SocketIOComponent.instance.gameObject);
        Destroy(tp.TestSocketIO.Instance.gameObject);
        Destroy(tp.DataManager.Instance.gameObject);
        yield return new WaitForSeconds(0.5f);
        SoundManager.instance.ToggleBgMusic(true);
        SceneManager.LoadScene(0);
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
            // Records this scene's name before leaving so the free credits scene has it through
            // UserManager.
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
    /// These four handlers only request a new value. The setters reject out-of-range values and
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
    /// <summary>
    /// Selects the highest entry of BetLineConfig, subject to the same debounce as the other bet
    /// controls.
    /// </summary>
    public void Max_bet_line_index()
    {
        SetBetLineIndex(BetLineConfig.Length - 1);
    }

    public void DecBetLine()
    {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    /// <summary>
    /// Debug action, only when scatters are supported. It forces a bonus game with one free spin
    /// and shows its panel, hiding the tournament UI if a tournament was running without a bonus.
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
    /// Stops the won-line effects before opening the info menu and refreshes its pay table for the
    /// current bet and lines.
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
    /// Not debounced. StartSpin runs before auto mode is set, so the stop-button window it opens is
    /// closed right after.
    /// </summary>
    public void OnAutoButtonClick()
    {
        Debug.LogError("AutoButton_ClickEnables = " + IsButtonClickEnabled());
        StopAutoButton.gameObject.SetActive(true);
        Debug.LogError("startspincalling = ");
        StartSpin();
        m_IsAutoSpin = true;
        m_CanShowStopSpinButton = false;
        m_ButtonsAudio.PlayOneShot(AutoStart);
    }

    /// <summary>
    /// Leaving auto mode while won effects are cycling also tries to take the win through the take
    /// handler.
    /// </summary>
    public void OnStopAutoButtonClick()
    {
        if (IsButtonClickEnabled())
        {
            m_IsAutoSpin = false;
            if (m_IsWonEffectEnabled)
            {
                OnTakeButtonClick();
            }
            StopAutoButton.gameObject.SetActive(false);
            m_ButtonsAudio.PlayOneShot(AutoStop);
        }
    }

    /// <summary>
    /// Closes an open risk game first, stops the blinking, hides the risk button and credits the
    /// untaken part of the win.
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


            RiskButton.gameObject.SetActive(false);
            TakeWin();
            TryShowVideoAds();
        }
    }

    /// <summary>
    /// Not debounced. It stops the effects and the blinking and opens the risk panel. The risk
    /// button stays non-interactive until the risk game reports a result.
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


    public void OnCloseRiskButtonClick()
    {
        m_ButtonsAudio.PlayOneShot(InfoClose);

        m_IsRiskGameActive = false;
        m_RiskGame.HidePanel();
        RiskButton.gameObject.SetActive(false);
        RiskButton.interactable = true;
        CloseRiskButton.gameObject.SetActive(false);
        TryShowVideoAds();
    }

    /// <summary>
    /// Credits only m_WinSum minus m_CreditedWinSum, then marks the whole win as credited, so
    /// repeated calls after one spin add nothing more.
    /// </summary>
    private void TakeWin()
    {
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        int tTakenWin = m_WinSum - m_CreditedWinSum;
        m_CreditedWinSum = m_WinSum;
        m_Credits += tTakenWin;
  

        if (tTakenWin > 0 && m_Credits > 0)
        {
            Debug.LogError("win amount = " + m_WinSum + " || GetBet()=  " + GetBet());
            // Thresholds are multiples of the per-line bet. With a bet of 5, a win of 1000 or more
            // plays the mega animation, and 500 to 999 plays the normal one.
            if (m_WinSum >= (GetBet() * 200))
            {
                winninganimation.SetActive(true);
                win_animation.instance.gameObject.SetActive(true);
                StartCoroutine(win_animation.instance.onshowinninganimation_mega());
            }
            else if (m_WinSum >= (GetBet() * 100))
            {
                winninganimation.SetActive(true);
                win_animation.instance.gameObject.SetActive(true);
                StartCoroutine(win_animation.instance.onshowinninganimation());
            }

            // Reporting, sound, display, tournament score and saving happen only when something
            // new was credited. The credit check below always runs.
            StartCoroutine(sethistory_and_win(tTakenWin.ToString(), 2));
            m_Audio.PlayOneShot(TakeWon);
            CreditsText.text = m_Credits.ToString();
            AddTournamentsScore(tTakenWin);
            SetTournamentsWin(m_WinSum);
            SavePlayerStates();
        }
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Lowers bet and lines until the total bet fits the budget of credits plus current win. It
    /// never raises them. It returns false after calling GameOver when not even one line at the
    /// kept bet fits. Tournaments always pass.
    /// </summary>
    private bool CheckCredits()
    {
        if (m_IsTournamentActive)
        {
            return true;
        }

        bool tCanContinue = false;
        
        int tCheckCredits = (int)m_Credits + m_WinSum;
        // Walks the bet index down to the highest affordable one. Index 0 is accepted even if
        // unaffordable. With budget 45, bets 1, 5, 10 and 10 lines, index 2 costs 100 and index 1
        // costs 50, so index 0 is chosen.
        for (int i = m_BetLineIndex; i >= 0; i--)
        {
            if (i == 0 || GetBetByIndex(i) * (int)m_ActivePayLinesCount <= tCheckCredits)
            {
                m_BetLineIndex = i;
                break;
            }
        }

        // Then walks the line count down. At bet 1 and 10 lines the cost is 10 <= 45, so 10 lines
        // stay and play can continue.
        for (int i = m_ActivePayLinesCount; i >= 1; i--)
        {
            if (GetBet() * i <= tCheckCredits)
            {
                m_ActivePayLinesCount = (ObscuredInt)i;
                tCanContinue = true;
                break;
            }
        }

        UpdateBetLineControls();
        if (!tCanContinue)
        {
            GameOver();
            return false;
        }

        return true;
    }
    public GameObject error_pnl;
    /// <summary>
    /// Disables every control. It shows the game over menu, or ends the tournament and shows its
    /// final score.
    /// </summary>
    public void GameOver()
    {
        InfoButton.interactable = false;
        StopAutoButton.gameObject.SetActive(false);
        RiskButton.interactable = false;
        DecBetLineButton.interactable = false;
        IncBetLineButton.interactable = false;
        DecLinesButton.interactable = false;
        IncLinesButton.interactable = false;
        SpinButton.interactable = false;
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
    /// Accepts 1 to the number of pay lines. It hides the old set of lines before showing the new
    /// count, so shrinking leaves no stale line visible.
    /// </summary>
    private void SetActivePayLinesCount(int _Count)
    {
        if ((!IsButtonClickEnabled()) || (_Count < 1) || (_Count > m_PayLines.Length))
        {
            return;
        }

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

    private void SetBetLineIndex(int _Index)
    {
        if ((!IsButtonClickEnabled()) || (_Index < 0) || (_Index >= BetLineConfig.Length))
        {
            return;
        }

        m_BetLineIndex = _Index;
        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        UpdateBetLineControls();
        TryUpdateMenuInfo();
        

        m_ButtonsAudio.PlayOneShot(Bet);
        SavePlayerStates();
    }

    /// <summary>
    /// Raising lines or bet is allowed only if the new total bet fits the whole credits. Every
    /// change is blocked during auto spin, a bonus game, won effects, the risk game or while
    /// symbols are still moving.
    /// </summary>
    private void UpdateBetLineControls()
    {
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        LinesText.text = m_ActivePayLinesCount.ToString();
        BetLineText.text = GetBet().ToString();

        bool tEnableInc = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= (int)m_Credits;
        bool tEnableIncBetIndex = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= (int)m_Credits;
        bool tButtonsEnabled = !m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && m_SpinedSymbolsCount <= 0;
        IncLinesButton.interactable = tButtonsEnabled && tEnableInc;
        IncBetLineButton.interactable = tButtonsEnabled && tEnableIncBetIndex;

        DecLinesButton.interactable = tButtonsEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = tButtonsEnabled && m_BetLineIndex > 0;

        // Lines above the active count are hidden again here, since won effects or the info menu
        // may have shown them.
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
        WinText2.gameObject.SetActive(_IsVisible);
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
    /// The pay table is refreshed only while the info menu is active, so closed menus aren't
    /// updated.
    /// </summary>
    private void TryUpdateMenuInfo()
    {
        if (m_MenuInfo.isActiveAndEnabled)
        {
            m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
        }
    }

    /// <summary>
    /// Centers the grid on this object using integer halves. With ReelsCount 5 and SymbolsCount 3,
    /// cell (0,0) maps to ((0-2)*1.15, (0-1)*1.14) = (-2.3, -1.14).
    /// </summary>
    public override Vector2 CoordToPos(Vector2 _Coord)
    {
        return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
    }

    /// <summary>
    /// Each call for a row takes that row's next slot, alternating around the center. Counts 0, 1,
    /// 2, 3, 4 become 0, -2, 2, -4, 4, then halve to 0, -1, 1, -2, 2 slots. With a slot of 1.14/5 =
    /// 0.228 that gives 0, -0.228, 0.228, and so on.
    /// </summary>
    public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float tOffset = CellSize.y / LabelOnSymbol;
        int tIndex = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;
        if (tIndex % 2 != 0)
        {
            tIndex = -tIndex - 1;
        }

        return tIndex / 2 * tOffset;
    }

    /// <summary>
    /// Same alternating slot scheme as the left labels, but with its own per-row counters, so the
    /// two sides are spread independently.
    /// </summary>
    public override float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float tOffset = CellSize.y / LabelOnSymbol;
        int tIndex = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;
        if (tIndex % 2 != 0)
        {
            tIndex = tIndex * -1 - 1;
        }

        return tIndex / 2 * tOffset;
    }



    /// <summary>
    /// Sets the static instance before any Start runs, so other objects can reach this machine
    /// during their own Start.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Scores one finished spin. It resets the won lines and the win sum, walks each active pay
    /// line from the scoring side, then pays scatters anywhere on the grid. After that it decides
    /// between game over, a bonus step, an auto spin and showing the wins.
    /// </summary>
    private void CheckPayLines()
    {
        ShortWonEffectIconCount = 3;

        // Evaluates to 1 in either branch, so it leaves every payout unchanged.
        int tWinSumMultiply = IsBonusGameActive() ? 1 : 1;

        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();
        m_WinSum = 0;
        m_CreditedWinSum = 0;
        for (int j = 0; j < m_ActivePayLinesCount; j++)
        {
            List<int> tIconIndexs = new List<int>();
            List<CSymbolFlamingFruit> tSymbols = new List<CSymbolFlamingFruit>();
            List<int> tWilidIconIndexs = new List<int>();
            List<CSymbolFlamingFruit> tWildSymbols = new List<CSymbolFlamingFruit>();

            Vector2[] tCells = PayLinesConfig.GetLineCells(j);
            int tFirstIndex = CheckType != ECheckPayLinesType.CPT_LeftToRight ? tCells.Length - 1 : 0;
            bool tHasWild = false;

            // The first cell sets the line's type. If it is wild, the compare type stays invalid,
            // so the next non-wild symbol decides the type.
            CSymbolFlamingFruit tFirstSymbol = m_Symbols[(int)tCells[tFirstIndex].x, (int)tCells[tFirstIndex].y];
            ESymbolTypeFlamingFruit tIconType = tFirstSymbol.GetSymbolType();
            ESymbolTypeFlamingFruit tCompareIoconType = tIconType != ESymbolTypeFlamingFruit.ST_WILD ? tIconType : ESymbolTypeFlamingFruit.ST_INVALID;
            tIconIndexs.Add(tFirstIndex);
            tSymbols.Add(tFirstSymbol);
            if (tIconType == ESymbolTypeFlamingFruit.ST_WILD)
            {
                tWilidIconIndexs.Add(tFirstIndex);
                tWildSymbols.Add(tFirstSymbol);
                tHasWild = true;
            }

            for (int i = 1; i < tCells.Length; i++)
            {
                int Index = CheckType != ECheckPayLinesType.CPT_LeftToRight ? tFirstIndex - i : i;
                CSymbolFlamingFruit tSymbol = m_Symbols[(int)tCells[Index].x, (int)tCells[Index].y];
                ESymbolTypeFlamingFruit tStepIconType = tSymbol.GetSymbolType();

                // A scatter anywhere ends the run. With wild, cherry, cherry, bell the run keeps 3
                // icons and stops at the bell, and the cherry sets the compare type.
                if (tStepIconType == ESymbolTypeFlamingFruit.ST_SCATTER ||          // если скаттер
                    tCompareIoconType == ESymbolTypeFlamingFruit.ST_SCATTER ||        // если до этого был скаттер в линии
                    tCompareIoconType != ESymbolTypeFlamingFruit.ST_INVALID &&     // если это не 1 иконка в линии
                    tCompareIoconType != tStepIconType &&                         // если икона отличается от иконки в линии
                    tStepIconType != ESymbolTypeFlamingFruit.ST_WILD)                   // если иконка не универсальная
                {       // то проверку линий прервать
                    break;
                }

                // tFirstSymbol becomes the last non-wild symbol of the run. It supplies the
                // minimum length and the cost, and it stays the wild only when the run is all
                // wilds.
                if (tStepIconType != ESymbolTypeFlamingFruit.ST_WILD)
                {
                    tCompareIoconType = tStepIconType;
                    tFirstSymbol = tSymbol;
                }
                else
                {
                    tHasWild = true;
                }

                tIconIndexs.Add(Index);
                tSymbols.Add(tSymbol);
                // Count equal to i means every earlier cell was wild, so this list only holds the
                // leading run of wilds. The first non-wild clears it, and later wilds can't be
                // added back.
                if (tWilidIconIndexs.Count == i && tStepIconType == ESymbolTypeFlamingFruit.ST_WILD)
                {
                    tWilidIconIndexs.Add(Index);
                    tWildSymbols.Add(tSymbol);
                }
                else
                {
                    tWilidIconIndexs.Clear();
                    tWildSymbols.Clear();
                }
                tIconType = tStepIconType;
            }

            int tIconCount = tIconIndexs.Count;
            int tMinSize = tFirstSymbol.GetMinSize();
            int tWildIconCount = tWilidIconIndexs.Count;
            // Without leading wilds the wild threshold is the reel count, which can't be reached
            // because the wild count is zero.
            int tWildMinSize = GetReelsCount();
            if (tWildIconCount > 0)
            {
                tWildMinSize = tWildSymbols[0].GetMinSize();
            }
            if (tIconCount >= tMinSize || tWildIconCount >= tWildMinSize)
            {
                // если количество иконок больше минимума то победа
                int tMaxPrizeMultiply = tHasWild ? 2 : 1;

                // Any wild in the run doubles the line. Wild, wild, A, A, B scores A's cost for 4
                // times the bet times 2, and is compared against the two leading wilds' own cost
                // times the bet.
                int tWinSum = tFirstSymbol.GetCost(tIconCount) * GetBet() * tMaxPrizeMultiply * tWinSumMultiply;
             
                int tWildWinSum = 0;
                if (tWildIconCount > 0)
                {
                    tWildWinSum = tWildSymbols[0].GetCost(tWildIconCount) * GetBet() * tWinSumMultiply;
                }
                Debug.LogError("currunt win amount  = " + m_WinSum);
                Debug.LogError(" num 7 = " + tWildWinSum + "   ,num 6 = " + tWinSum);
               

                // The higher of the two payouts is kept. A tie goes to the wild-only payout, which
                // uses only the leading wild cells.
                if (tWinSum > tWildWinSum)
                {
                    float tShowTime = WonEffectTime;
                    EWonType tWonType = EWonType.WT_BASE;
                    AudioClip tAudioClip = IconsWonShort[(int)tFirstSymbol.GetSymbolType()];
                    if (tIconCount > ShortWonEffectIconCount && tIconCount < ExtraWonEffectIconCount)
                    {
                        tShowTime = WonEffectTime;
                        tWonType = EWonType.WT_BASE;
                        tAudioClip = IconsWonMiddle[(int)tFirstSymbol.GetSymbolType()];
                    }
                    else if (tIconCount >= ExtraWonEffectIconCount)
                    {
                        tShowTime = ExtraWonEffectTime;
                        tWonType = EWonType.WT_EXTRA;
                        tAudioClip = IconsWonLong[(int)tFirstSymbol.GetSymbolType()];
                    }

                    // Greys the whole grid only before the first won line is added. Each won
                    // symbol then shows its effect with the total bet.
                    SetGreyscaleIconMode();
                    foreach (CSymbolFlamingFruit tItem in tSymbols)
                    {
                        tItem.ShowWonEffect(tWonType, GetBet() * m_ActivePayLinesCount);
                        
                    }

                    m_WonLines.Add(new CWonLineFlamingFruit(tWinSum, m_PayLines[j], tIconIndexs, tSymbols, tShowTime, tWonType, m_Audio, tAudioClip));
                    m_WinSum += tWinSum;

                }
                else  // если стоимость линии с универсальными символами больше
                {
                    SetGreyscaleIconMode();
                    AudioClip tAudioClip = IconsWonShort[4];
                    // Wild-only wins pick their clip with 3 or more for middle, unlike the normal
                    // branch, where a count of exactly 3 stays short.
                    if (tWildIconCount >= ShortWonEffectIconCount && tWildIconCount < ExtraWonEffectIconCount)
                    {
                        tAudioClip = IconsWonMiddle[4];
                    }
                    else if (tWildIconCount >= ExtraWonEffectIconCount)
                    {
                        tAudioClip = IconsWonLong[4];
                    }

                    foreach (CSymbolFlamingFruit tItem in tSymbols)
                    {
                        tItem.ShowWonEffect(EWonType.WT_BASE, GetBet() * m_ActivePayLinesCount);
                    }

                    m_WonLines.Add(new CWonLineFlamingFruit(tWildWinSum, m_PayLines[j], tWilidIconIndexs, tWildSymbols, WonEffectTime, EWonType.WT_BASE, m_Audio, tAudioClip));
                    m_WinSum += tWildWinSum;
                }
            }

        }

        // Scatters pay anywhere on the grid and are counted over all reels and rows, whatever the
        // lines. The minimum count comes from the first scatter found.
        List<Vector2> tScatterCells = new List<Vector2>();
        List<int> tScatterIndexes = new List<int>();
        List<CSymbolFlamingFruit> tScatterSymbols = new List<CSymbolFlamingFruit>();

        int tScatterCount = 0;
        for (int i = 0; i < ReelsCount; i++)
        {
            for (int j = 0; j < SymbolsCount; j++)
            {
                CSymbolFlamingFruit tSymbol = m_Symbols[i, j];
                if (tSymbol.GetSymbolType() == ESymbolTypeFlamingFruit.ST_SCATTER)
                {
                    tScatterCells.Add(new Vector2(i, j));
                    tScatterSymbols.Add(tSymbol);
                    tScatterIndexes.Add(tScatterCount++);
                }
            }
        }

        if (tScatterSymbols.Count > 0 && tScatterSymbols[0].GetMinSize() <= tScatterCount)
        {
            SetGreyscaleIconMode();
            CPayLine tScatterLine = CreateScatterLine(tScatterCells);
            // Scatter pay multiplies by the total bet, per-line bet times active lines, rather
            // than the per-line bet used for lines.
            int tWinSum = tScatterSymbols[0].GetCost(tScatterCount) * GetBet() * m_ActivePayLinesCount * tWinSumMultiply;
            AudioClip tAudioClip = tScatterCount < 2 ? IconsWonScatter : IconsWonScatterLong;
            // Two or more scatters are marked as a scatter win. A single paying scatter is shown
            // as a normal win with effects on its symbol.
            if (tScatterCount >= 2)
            {
                m_WonLines.Add(new CWonLineFlamingFruit(tWinSum, tScatterLine, tScatterIndexes, tScatterSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, tAudioClip));
            }
            else
            {
                m_WonLines.Add(new CWonLineFlamingFruit(tWinSum, tScatterLine, tScatterIndexes, tScatterSymbols, ScatterEffectTime, EWonType.WT_BASE, m_Audio, tAudioClip));
                foreach (CSymbolFlamingFruit tItem in tScatterSymbols)
                {
                    tItem.ShowWonEffect(EWonType.WT_BASE, GetBet() * m_ActivePayLinesCount);
                }
            }
            UnityEngine.Debug.LogError("num 9 = " + tWinSum);
            m_WinSum += tWinSum;
        }

        WinText.text = m_WinSum.ToString();
        WinText2.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();


        // A failed credit check has already shown game over, so nothing else runs.
        if (!m_IsTournamentActive && !CheckCredits())
        {
            return;
        }

        if (m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no wins and a tournament that can't continue, game over was shown and the spin
        // button stays off.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        if (!m_IsAutoSpin)
        {
            SpinButton.interactable = true;
        }

        // Outside auto mode a win is credited at once and the risk button offered, so the risk
        // game gambles an amount already in m_Credits.
        if (m_WonLines.Count > 0)
        {
            if (!m_IsAutoSpin)
            {
                OnTakeButtonClick();
                RiskButton.gameObject.SetActive(true);
            }
            m_IsWonEffectShowFirstTime = true;
            ShowAllWonEffects();
        }
        else
        {
            // Without wins, a bonus game goes on to its next free spin or ends. Auto mode runs the
            // credit checks through TakeWin, then spins again after AutoSpinTimeout.
            if (m_IsBonusGameActive)
            {
                float tEffectTime = CheckBonusGameIcon();
                StartCoroutine(DelayAction(tEffectTime, () =>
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
    }

    /// <summary>
    /// Acts only while no won line has been added yet, so the grid is greyed once per scoring pass.
    /// Empty grid cells are skipped.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
        {
            return;
        }

        CSymbolFlamingFruit[,] tSymbols = m_Symbols;
        int i = tSymbols.GetLength(0);
        int j = tSymbols.GetLength(1);
        for (int k = 0; k < i; k++)
        {
            for (int l = 0; l < j; l++)
            {
                CSymbolFlamingFruit symbol = tSymbols[k, l];
                if (symbol != null)
                {
                    symbol.SetGrayScaleMode();
                }
            }
        }
    }

    /// <summary>
    /// Starts a cycle at the first won line and resets the timer Update uses. Bonus music is paused
    /// while effects play.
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
    /// Stops sounds and resets every pay line, symbol and won line to its base look. Null checks
    /// cover cells not yet filled and the won-line list not yet created.
    /// </summary>
    private void HideAllWonEffects()
    {

        if (m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

        foreach (CPayLine tPayLine in m_PayLines)
        {
            tPayLine.HideOutLines();
            tPayLine.SetLabelBaseColor();
        }

        CSymbolFlamingFruit[,] tSymbols = m_Symbols;
        int tWidth = tSymbols.GetLength(0);
        int tHeight = tSymbols.GetLength(1);

        for (int i = 0; i < tWidth; i++)
        {
            for (int j = 0; j < tHeight; j++)
            {
                CSymbolFlamingFruit tSymbol = tSymbols[i, j];
                if (tSymbol != null)
                {
                    tSymbol.SetBaseColor();
                    tSymbol.HideWonEffect();
                }
            }
        }

        if (m_WonLines != null)
        {
            foreach (CWonLineFlamingFruit tLine in m_WonLines)
            {
                tLine.HideWonEffect(false);
            }
        }
    }

    /// <summary>
    /// The first cycle uses each line's own show time and later cycles use WonEffectShowSecondTime.
    /// A scatter win first clears the individual symbol effects.
    /// </summary>
    private void ShowWonEffect()
    {
        SetDarkColor();
        CWonLineFlamingFruit tWonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? tWonLine.GetShowTime() : WonEffectShowSecondTime;

        if (tWonLine.IsScatter())
        {
            CSymbolFlamingFruit[,] tSymbols = m_Symbols;
            int tWidth = tSymbols.GetLength(0);
            int tHeight = tSymbols.GetLength(1);
            for (int i = 0; i < tWidth; i++)
            {
                for (int j = 0; j < tHeight; j++)
                {
                    tSymbols[i, j].HideWonEffect();
                }
            }
        }
        tWonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Advances to the next won line. This flag is recomputed for each line, but only the last
    /// line's value survives to the cycle end, and CheckPayLines always adds the scatter win last.
    /// </summary>
    private void HideWonEffect()
    {
        m_WonEffectTime = 0f;
        bool tIsBonusGame = m_WonLines[m_WonLinesIndex].IsScatter() && IsScatterSupported;
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);

        m_WonLinesIndex++;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
            return;
        }

        // Every later cycle uses the shorter display time, and the take/risk blinking starts only
        // after the first cycle.
        m_IsWonEffectEnabled = false;
        bool tCanPlayAnimation = m_IsWonEffectShowFirstTime;
        m_IsWonEffectShowFirstTime = false;
        m_WonLinesIndex = 0;

        foreach (CPayLine tPayLine in m_PayLines)
        {
            tPayLine.HideOutLines();
            tPayLine.SetLabelBaseColor();
        }

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Play();
        }

        // A scatter win grants free spins. With 3 spins left in a running bonus the count becomes
        // 13, otherwise it becomes BonusSpinCount, and the bonus panel opens.
        if (tIsBonusGame)
        {
            SetDarkColor();
            m_BonusSpinCount = m_IsBonusGameActive ? m_BonusSpinCount + BonusSpinCount : BonusSpinCount;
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
            float tEffectTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(tEffectTime, () =>
            {
                OnBonusEffectFinished();
            }));

        }
        else if (m_IsAutoSpin)
        {
            TakeWin();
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
            // Outside bonus and auto modes the effects cycle again indefinitely, until a take,
            // risk, bet change or spin hides them.
            ShowAllWonEffects();

            if (tCanPlayAnimation)
            {
                PlayWaitingTakeWon();
            }
        }
    }

    /// <summary>
    /// The grid is darkened only in grayscale mode, but every pay line label is darkened in any
    /// mode.
    /// </summary>
    private void SetDarkColor()
    {
        if (m_CheatEffectType == EEffectType.ET_Grayscale)
        {
            CSymbolFlamingFruit[,] tSymbols = m_Symbols;
            int tWidth = tSymbols.GetLength(0);
            int tHeight = tSymbols.GetLength(1);
            for (int i = 0; i < tWidth; i++)
            {
                for (int j = 0; j < tHeight; j++)
                {
                    tSymbols[i, j].SetDarkColor();
                }
            }
        }

        foreach (CPayLine tPayLine in m_PayLines)
        {
            tPayLine.SetLabelDarkColor();
        }
    }

    /// <summary>
    /// Ends the bonus game. It shows the panel in finished mode, clears the spins, credits the win,
    /// offers the risk game and leaves auto mode's stop button hidden.
    /// </summary>
    private void FinishBonusGame()
    {
        m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
        m_BonusSpinCount = 0;
        OnTakeButtonClick();
        RiskButton.gameObject.SetActive(true);
        StopAutoButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on this MonoBehaviour, so Unity drops pending callbacks if this object is disabled or
    /// destroyed.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Saves state and returns no delay. Callers still run their next step through DelayAction
    /// rather than inline.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        SavePlayerStates();
        return 0f;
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
        RiskButton.interactable = true;
        m_IsWaitingEnabled = true;
        PlayWaitingEffect();
    }

    /// <summary>
    /// Each 2-second round schedules four steps at 0, 0.5, 1.0 and 1.5 seconds, alternating the
    /// risk sprite between disabled and enabled. It then reschedules itself while waiting stays
    /// enabled.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if (m_IsWaitingEnabled)
        {
            float effectTimeout = 0f;
            int effectsCount = 4;
            for (int i = 0; i < effectsCount; i++)
            {
                effectTimeout = PlayWaitingEffectTime / effectsCount * i;
                bool tIsTakeEnabled = i % 2 == 0;
                StartCoroutine(DelayAction(effectTimeout, () =>
                {
                    SetTakeRiskButtonSprite(tIsTakeEnabled, !tIsTakeEnabled);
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
    /// Sets the enabled sprite before clearing the flag, because the sprite setter does nothing
    /// once waiting is off. Steps already scheduled then do nothing either.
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
            RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
        }
    }

    /// <summary>
    /// Only tournaments persist state here, through the tournament game. Outside tournaments
    /// nothing is written.
    /// </summary>
    public override void SavePlayerStates()
    {
        if (m_IsTournamentActive)
        {
            m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
        }
    }

    /// <summary>
    /// The tournament flag picks the source. Normal play reads bet index, win and bonus fields from
    /// ObscuredPrefs with defaults. Tournaments take everything from the current tournament data
    /// and use bet index 0, since GetBet then uses m_TournamentBet.
    /// </summary>
    private void LoadPlayerStates()
    {
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = (ObscuredInt)UserManager.Instance.MaxLines;
            m_BetLineIndex = (ObscuredInt)(ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex);
            m_WinSum = (ObscuredInt)(ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0);
            m_IsBonusGameActive = (ObscuredBool)(ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false);
            m_BonusIconType = (ObscuredInt)(ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1);
            m_BonusSpinCount = (ObscuredInt)(ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0);
        }
        else
        {
            CCurrentTournamentData tTournamentData = UserManager.Instance.GetCurrentTournament();
            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = (ObscuredInt)UserManager.Instance.MaxLines;
            m_BetLineIndex = 0;
            m_TournamentBet = tTournamentData.m_Bet;
            m_WinSum = (ObscuredInt)tTournamentData.m_WinSum;
            m_IsBonusGameActive = tTournamentData.m_IsBonusGameActive;
            m_BonusIconType = (ObscuredInt)tTournamentData.m_BonusIconType;
            m_BonusSpinCount = (ObscuredInt)tTournamentData.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(tTournamentData.m_ID, tTournamentData.m_Score, tTournamentData.m_SpinCount, tTournamentData.m_TimeLeft);
        }
    }

    /// <summary>
    /// Shows one video ad after a bonus game, then clears the flag so later takes don't repeat it.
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
    /// Returns false inside the debounce window. Accepting a click resets the timer, so a second
    /// check in the same frame returns false.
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
    /// Ends a tournament that can't continue and stops auto mode, but never during a bonus game.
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
    /// The won-line index returns to 0 after each cycle, so this holds only when the last spin had
    /// no wins, nothing is moving and no bonus is running.
    /// </summary>
    public override void OnTournamentTimeFinushed()
    {
        if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
        {
            CheckTournamentsGame();
        }
    }
}
