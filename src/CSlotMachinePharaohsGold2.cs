using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Start takes the main audio source from this object.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachinePharaohsGold2 : CSlotMachineBase
{

	public static Vector2 CellSize = new Vector2(1.4f, 1.28f);       // Dimensions of a single symbol cell
	/// <summary>
	/// With CellSize.y 1.28 the label step is 1.28 / 5 = 0.256 units.
	/// </summary>
	public static int LabelOnSymbol = 5;               // The number of labels for one row is automatically doubled when the line label is placed
														// on the symbol to have space for the outline. Play with this setting optimal balance between the thickness lines and readability labels.

	public ECheckPayLinesType CheckType;				// How to check the generated bar of symbols
	public int DefaultCredits = 1000;					// Default credits
	public float SpinSpeed = 0.5f;						// Scroll speed
	public float SpinTime = 2.0f;						// The total amount of time to spinning the reel
	public float ScatterSpinSpeed = 0.7f;				// Scroll speed when scatter symbols are reached
	public float ScatterSpinTime = 1.5f;				// The total amount of time to spinning the wheel when scatter symbols are reached
	/// <summary>
	/// Both bounds are replaced from UserManager in Start. The upper bound is exclusive in
	/// Random.Range, so the defaults give -5 to 4.
	/// </summary>
	public int RandMin = -5;							// Minimum value of offset of the last symbol from those offsets to the end of the reel with of which to start spinning
	public int RandMax = 5;								// Maximum value of offset
	/// <summary>
	/// A percentage compared with Random.Range(0, 100), which yields 0 to 99. With 2, about 2 of
	/// every 100 bonus spins keep the raw offset and the rest use a scatter-free one. Overwritten
	/// from UserManager in Start.
	/// </summary>
	public int ChanceGetScatterInBonusGame = 2;			// The chance to get scatter symbols on the reels in the bonus game
	/// <summary>
	/// Used only when no saved bet index exists, and it must be a valid BetLineConfig index.
	/// </summary>
	public int DefaultBetIndex = 0;						// Default bet
	public float ReelDelayTime = 0.4f;					// The delay between the stop rotation of consecutive reels
	public float ShowStopSpinButtonTimeOut = 1.6f;      // The timeout after which a corresponding button to stop spinning will be shown

	public CReelPharaohsGold2[] BaseReel;				// Base reels
	public CReelPharaohsGold2[] BonusReel;				// Bonus reels
	public CPayLine PayLineBase;      // Prefab payline
	public CPayLineConfig PayLinesConfig;

	public CMenuInfo m_MenuInfo;      // Menu info with pay table
	public Image BaseUIPanelImage;					// Image controls panel
	public Text LinesText;							// Display active lines count
	public Text CreditsText;						// Display credits count
	public Text BetText;							// Display bet count
	public Text BetLineText;						// Display bet line count
	public Text WinText;							// Display win count
	public Button InfoButton;						// Button - display information about the game associated symbols
	public Button AutoButton;						// Button - start automatic spin mode
	public Button StopAutoButton;					// Button - stop automatic spin mode
	public Button RiskButton;						// Button - start risk game
	public Button CloseRiskButton;                  // Button - close risk game panel
	public Button DecBetLineButton;					// Button - reduce bet wager
	public Button IncBetLineButton;					// Button - increase wager bet
	public Button DecLinesButton;					// Button - reduce active lines
	public Button IncLinesButton;					// Button - increase active lines
	public Button TakeButton;						// Button - take  win
	public Button SpinButton;						// Button - spin
	public Button StopSpinButton;					// Button - stop spinning

	public Sprite TakeButtonEnabledSprite;          // Enabled state for the take button sprite
	public Sprite TakeButtonDisabledSprite;			// Disabled state for the take button sprite
	public Sprite RiskButtonEnabledSprite;          // Enabled state for the risk button sprite
	public Sprite RiskButtonDisabledSprite;			// Disabled state for the risk button sprite

	/// <summary>
	/// CheckCredits walks this index down to find an affordable bet, which gives the largest
	/// affordable bet only if the values ascend. Every saved or loaded index must lie within the
	/// array.
	/// </summary>
	public int[] BetLineConfig;						// Variations BET per one line

	public CBonusGamePharaohsGold2 m_BonusGame;     // Component to control the bonus game
	public CRiskGamePharaohsGold2 m_RiskGame;		// Component to control the risk game

	public AudioClip ReelSpin;						// Sound to scroll reels during normal spin
	public AudioClip ReelSpinBonus;					// Sound to scroll reels during bonus spin
	public AudioClip ReelStop;						// Sound to stop reel
	public AudioClip AutoStart;						// Sound of pressing auto mode button
	public AudioClip AutoStop;						// Sound of pressing stop auto mode button
	public AudioClip BackClose;						// Sound when you select exit to lobby
	public AudioClip Bet;							// Sound when changing the bet
	public AudioClip InfoClose;						// Sound when toggling the information panel
	public AudioClip InfoNext;						// Sound when you click on the button next to the information panel
	public AudioClip Lines;							// Sound of changes the number of active lines
	public AudioClip TakeWon;                       // Sound when pressing take button when won
	public GameObject ButtonsAudio;					// Sounds of click on the buttons

	/// <summary>
	/// Indexed by the running scatter count minus one when a reel stops.
	/// </summary>
	public List<AudioClip> Scatters;				// The sound of the appearance of scatter symbols on the reels (2,3,4)
	/// <summary>
	/// These three lists are indexed by the numeric symbol type, wild included.
	/// </summary>
	public List<AudioClip> IconsWonShort;           // Sound short collected combination win, depending on the icon index
	public List<AudioClip> IconsWonMiddle;          // Sound medium collected combination win, depending on the symbol index
	public List<AudioClip> IconsWonLong;            // Sound long collected combination win, depending on the symbol index
	public AudioClip IconsWonScatter;				// Sound short collected bonus icons combination win
	public AudioClip IconsWonScatterLong;			// Sound long collected bonus icons combination win
	public AudioClip RiskWon;                       // Sound when you win the risk game
	public AudioClip RiskLost;						// Sound when you lose the risk game
	public AudioClip WaitingTakeWon;				// Sound waiting for the selection whether to take a win or not

	public GameObject BonusBackgroundGroup;         // Background group with sounds for the bonus game

	public CAdsSystem m_AdsSystem;					// Component for display ads

	public GameObject DebugPanel;					// Panel for fast access to designers

	private CReelPharaohsGold2[] m_Reels;			// Reels that are on the display (can be or basal or bonus)
	private CReelPharaohsGold2[] m_Reels_Base;		// Basal reel
	private CReelPharaohsGold2[] m_Reels_Bonus;		// Bonus reel
	private CPayLine[] m_PayLines;					// Payline list

	private CSymbolPharaohsGold2[,] m_Symbols;		// Symbol matrix
	/// <summary>
	/// Symbols still moving this spin; 0 or less means the reels are idle, which
	/// UpdateBetLineControls and OnTournamentTimeFinushed rely on.
	/// </summary>
	private int m_SpinedSymbolsCount;               // Symbol count of scrolling
	/// <summary>
	/// Reaches SymbolsCount for a reel when its last visible symbol lands.
	/// </summary>
	private int[] m_SpinedReels;                    // Counter how many icons are already on the current reel as spin stop

	/// <summary>
	/// Per-row call counters for label placement, sized by SymbolsCount.
	/// </summary>
	private int[] m_LeftLabelPositionYOffsets;		// Counter displacement by the Y axis of the payline labels about symbols icons on the left
	private int[] m_RightLabelPositionYOffsets;		// Counter the offset on the Y axis of the payline labels about symbols icons on the right

	private List<CWonLinePharaohsGold2> m_WonLines;	// List all the combinations you won or you have scattered symbols
	private int m_WonLinesIndex;                    // Index of the combination in the list that is currently displayed

	private bool m_IsWonEffectEnabled;              // Flag enabled the effects display
	private float m_ButtonDisabledTimeout;          // Timeout on disabling buttons
	private float m_WonEffectTime;					// Effects display timeout
	private float m_EffectTimeout;                  // The time during which the effect will be shown combinations of symbols

	private bool m_CanShowStopSpinButton;			// We show button of the spin stop or not (Before showing calculated based on the data)
	private float m_ShowStopSpinButtonTime;			// The time during which after starting the rotation will display the button to stop rolling	

	private bool m_IsAutoSpin;                      // Flag whether to enable to automatically mode
	private bool m_WasBonusGamePlaing;              // Flag whether the bonus game was making
	private bool m_IsRiskGameActive;				// Flag whether to enable the risk game
	private int m_ScatterCount;						// The number of scatter icons on all drums
	private bool m_CanContinueSpin;					// The need to create additional symbols for scatter
	/// <summary>
	/// True for the first pass over a new result, which uses the longer show times and ends with
	/// the Take/Risk pulsing.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime = true; // Flag whether the first time a combination of symbols is shown	

	private ObscuredInt m_Credits = 0;				// Count credits
	private ObscuredInt m_BetLineIndex = 0;         // Bet index
	private ObscuredInt m_ActivePayLinesCount = 0;  // The number of active lines
	/// <summary>
	/// Win not yet moved to credits. It is saved, and banked on the next load if no bonus is
	/// running.
	/// </summary>
	private ObscuredInt m_WinSum = 0;				// The number of win

	private ObscuredBool m_IsBonusGameActive = false;	// Flag whether to enable the bonus game
	/// <summary>
	/// One full Take/Risk alternation, split into four steps.
	/// </summary>
	private float PlayWaitingEffectTime = 2;		// Time show effect on take or risk buttons
	private EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;	// Colours of the effect bar unsuccessful combinations of icons
	private AudioSource m_Audio;					// The main sound source
	private AudioSource m_BonusBackAudio;			// Sound source bonus game background
	private bool m_IsWaitingEnabled;			// Flag whether enable queue effects
	private Coroutine m_WaitingEffect;

	/// <summary>
	/// Kept as an int so it can be saved; -1 means nothing is set.
	/// </summary>
	private ObscuredInt m_BonusIconType = -1;    // The identifier of the type of the bonus symbol
	[HideInInspector] public AudioSource m_ButtonsAudio;                 // Source of click sounds of the buttons
	public CTournamentGame m_TournamentGame;                             // Component to control the tournament
	private ObscuredInt m_BonusSpinCount = 0;    // Number of spins in bonus mode
	public ObscuredBool m_IsTournamentActive = false;	// Flag whether the tournament was launched
	public float BonusSetingIconTimeout = 0.25f;  // Timeout for installation of the bonus whiteness icon
	public float BonusPlayEffectTimeout = 0.3f;	// Timeout before to call PlayEffecttWaiting for a sequential animation
	public int BonusSpinCount = 10;				// Number of spin in bonus mode
	public float AutoSpinTimeout = 0.5f;		// Value which will be used as a timeout for pressing button out of the risk game

	private int ShortWonEffectIconCount = 2;	// Value which will be used to determine if the animation is a short effect
	private int ExtraWonEffectIconCount = 5;	// Value which will be used to determine if the animation is a long effect
	private float ButtonDisabledTime = 0.3f;	// Value which will be used to determine if the button has a delay on pressing
	private float WonEffectShowSecondTime = 1;  // Time show combination-win second time
	private float WonEffectTime = 2;			// Normal time show combination-win
	private float ExtraWonEffectTime = 4f;	// Time of long win effect
	private float ScatterEffectTime = 6;		// Time of scatter effect
	public float ExitTimeout = 1;				// Value which will be used to determine timeout of exit to another game

	/// <summary>
	/// Replaced by the current tournament's bet on load. GetBetByIndex returns it for any index
	/// while a tournament runs.
	/// </summary>
	private int m_TournamentBet = 10;	// Value which will be used to determine bet value in a tournament game

	// Use this for initialization
	void Start()
	{
		if (m_AdsSystem != null)
			m_AdsSystem.ShowBanners();

		// Turn off the system screen sleep to prevent it from going into sleep mode
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Rendering is held to a low frame rate while loading. Init restores vSync and 40 fps as
		// its last step, so an early return added to Init would keep the low rate.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 10;
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = DisplayAspect;

		m_Audio = GetComponent<AudioSource>();                  // Search for the audio source main component
		m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();    // Find the audio source component of the background audio in the bonus game
		m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();  // Find the audio source component buttons audio

		// The UserManager values replace the inspector values before Init uses RandMin and RandMax
		// for the first reel offsets.
		RandMin = UserManager.Instance.SlotSpinRandMin;
		RandMax = UserManager.Instance.SlotSpinRandMax;
		ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

		// Install key for data encryption
		ObscuredPrefs.CryptoKey = AntiCheatCryptoKey;
		// Load player - save state
		LoadPlayerStates();
		// Must follow the key setup and LoadPlayerStates, because ObscuredPrefs reads need the key
		// and Init picks the reel set and resumes a bonus from the loaded flags.
		Init();          // Initialization slot machines
	}

	// Initialize all components of the slot machine and its parameters according with which you can play
	private void Init()
	{
		InitPayLines();  // Initialization of data on paylines

		InitReels();     // We initialize the data is on the drums
		InitSymbols();   // Initialize icons numbers

		m_BonusGame.Init(this);  // We initialize the bonus component of the game
		m_RiskGame.Init(this);	// Initialize the risk component of the game
		m_TournamentGame.Init(this);    // Initialize component of the tournament
		m_MenuInfo.Init(this);   // Initializing menu-info

		// In a tournament the base-game bet, credit and win controls are hidden.
		SetBaseGameControlsVisible(!m_IsTournamentActive);  // Turn on/off controlls

		// If the game is active bonus-shaft
		if (m_IsBonusGameActive)
		{
			// If there is still the number of games of bonus-shafts
			if (m_BonusSpinCount > 0)
			{
				// A saved bonus with spins left resumes at once; one with no spins left has its
				// flag cleared and the base reels set back.
				m_BonusGame.LoadGame(); // Load the bonus round
				StartSpin();        // Run the scroll of the wheel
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

		//Otherwise, if the bonus game is not active and we've got the amount
		if (!m_IsBonusGameActive && (int)m_WinSum > 0)
		{
			// A win left pending outside the bonus is banked at load and added to the tournament
			// score.
			m_Credits += m_WinSum;      // Add to the overall results respectively
			AddTournamentsScore(m_WinSum);
			m_WinSum = 0;               // Set the Winnings 0
		}

		WinText.text = m_WinSum.ToString();     // show the number of winnings
		CreditsText.text = m_Credits.ToString();    // Show the amount of money
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();   // The sum of the bet
		BetLineText.text = GetBet().ToString(); // The bet on one line
		UpdateBetLineControls();  // Update the Bet controls
		if (!m_IsBonusGameActive)
		{
			CheckCredits();
		}

		// Created after the possible StartSpin above, which is why HideAllWonEffects accepts a
		// null list.
		m_WonLines = new List<CWonLinePharaohsGold2>();         // Create a list for a list of combintions exceeding lines and scatter on the surface
		m_IsAutoSpin = false;       // Set default values to static
		m_ScatterCount = 0;

		// Restores normal pacing after the low rate set in Start.
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 40;
	}

	// Update is called once per frame
	void Update()
	{
		// Update the value of the countdown button inactive
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
			m_ButtonDisabledTimeout += Time.deltaTime;

		// When rotating, we show the button over time stop rotation, however, the reels already lost almost,
		// but in this period all wheels are not stopped
		if (m_CanShowStopSpinButton)
		{
			m_ShowStopSpinButtonTime += Time.deltaTime;     // Update the value of the timer

			// If expired
			if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
			{
				StopSpinButton.gameObject.SetActive(true);  // Show button stop spin
				m_ShowStopSpinButtonTime = 0;               // Drop the timer
				m_CanShowStopSpinButton = false;            // Hide the timer
			}
		}

		// If the effect is enable to display
		if (m_IsWonEffectEnabled)
		{
			// Each won line is shown for m_EffectTimeout, after which HideWonEffect moves to the
			// next one.
			m_WonEffectTime += Time.deltaTime;      // Count the time of the effect display

			// If the given time
			if (m_WonEffectTime > m_EffectTimeout)
				HideWonEffect();    // Turn off the effect
		}
	}

	// Starts spinning the wheel
	public void StartSpin()
	{
		// Disable everything you need to while spining
		m_ScatterCount = 0;     // Reset the values of the scatter icons
		// Allows one scatter slowdown per spin; OnSymbolFinished and StopSpin clear it.
		m_CanContinueSpin = true;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();    // Need to hide the effect when started the spin of reels

		if (m_IsBonusGameActive)
		{
			// Decremented at spin start, so the number shown is the spins left after this one, and
			// OnBonusEffectFinished ends the round when it reaches 0.
			m_BonusSpinCount--;     // Reduction of round of bonus games by one		
			m_BonusGame.SetSpinCountText(m_BonusSpinCount);
		}
		else if (m_IsTournamentActive)
			m_TournamentGame.Spin();
		else
		{
			// Only paid spins charge credits. Bonus spins are free, and tournament spins are
			// counted by the tournament component. The stake is the per-line bet times the active
			// lines, e.g. 5 x 20 = 100.
			m_Credits -= GetBet() * m_ActivePayLinesCount;  // Update credit count
			CreditsText.text = m_Credits.ToString();        // Refresh the text value of bets
			m_WasBonusGamePlaing = false;
		}

		// Lock the spin button that you can not pressed it before the wheels stop
		SpinButton.interactable = false;

		// If not automatically spin mode or bonus game
		if (!m_IsAutoSpin && !m_IsBonusGameActive)
		{
			// The stop button appears only in manual base-game spins, after
			// ShowStopSpinButtonTimeOut as counted in Update.
			m_CanShowStopSpinButton = true;     // Show button, the display of which depends on the calculated time
			m_ShowStopSpinButtonTime = 0;       // Clear timer
			AutoButton.gameObject.SetActive(true);                  // Show the spin button		
		}

		// This time we need to calculate to learn when are all the icons at the stop-rotate
		// Since rolling the wheel will be started in sequence need to know how much symbol will wait before all reels be finished
		// So we use two variables - m_SpinedSymbolsCount and m_SpinedReels
		m_SpinedSymbolsCount = 0;

		// We need variables - number of reels and their number from which to start spinning		
		int reelsCount = m_Reels.Length;
		int reelStartIndex = 0;
		// Reels start one after another, because loop step i gets the delay ReelDelayTime * i. The
		// reel index runs left to right or right to left according to CheckType. Random.Range with
		// ints excludes the upper bound, so offsets run from RandMin to RandMax - 1, which is -5
		// to 4 with the defaults.
		for (int i = 0; i < reelsCount; i++)
		{
			// Calculate the index of the reel from which to start scrolling
			reelStartIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? i : reelsCount - 1 - i;

			// Get offset value to the symbol from which you want to start the wheel
			int nStartOffset = Random.Range(RandMin, RandMax);

			// If bonus game and a probability very low for propadaniya scatter symbols in reels
			if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
				nStartOffset = m_Reels[reelStartIndex].GetSpinOffsetWithoutScatter(nStartOffset);

			// Run the spin
			m_SpinedSymbolsCount += m_Reels[reelStartIndex].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, nStartOffset);
			// Indexed by loop step rather than by reel, but the loop covers every slot, so every
			// reel counter is zero once the loop ends.
			m_SpinedReels[i] = 0;
		}

		UpdateBetLineControls();        // Refresh bet controls (in this case them must remain inactive)
		// Saved right after the stake is taken, so a restart mid-spin does not give it back.
		SavePlayerStates();				// Save player - save state

		// If the game isn't a bonus game - play sound scroll reels
		if (!m_IsBonusGameActive)
			m_Audio.PlayOneShot(ReelSpin);
	}

	// Stop rolling the wheel
	public void StopSpin()
	{
		m_Audio.Stop();		// Stop playing reels scroll sound
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		// Also prevents the scatter slowdown for the rest of this spin.
		m_CanContinueSpin = false;

		// Stop spining loop
		foreach (CReelPharaohsGold2 reel in m_Reels)
			reel.StopSpin();
	}


	// Get scroll speed
	public float GetSpinSpeed()
	{
		return SpinSpeed;
	}


	// Get the size of one cell
	public Vector2 GetCellSize()
	{
		return CellSize;
	}


	// Get the reel number
	public int GetReelsCount()
	{
		return ReelsCount;
	}


	// Get Win sum
	public int GetWinSum()
	{
		return m_WinSum;
	}


	// Get Bet
	public int GetBet()
	{
		return GetBetByIndex(m_BetLineIndex);
	}

	// Get Bet by the index
	public int GetBetByIndex(int BetIndex)
	{
		// If main game, takes value from the array BetLineConfig
		if (!m_IsTournamentActive)
			return BetLineConfig[BetIndex];
		// Otherwise takes pay-value from the tournament
		return m_TournamentBet;
	}

	// Get the activity of the bonus game
	public override bool IsBonusGameActive()
	{
		return m_IsBonusGameActive;
	}


	// Set the bonus symbol identifier
	public void SetBonusIconType(ESymbolTypePharaohsGold2 _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}


	// Get the bonus symbol identifier
	public ESymbolTypePharaohsGold2 GetBonusIconType()
	{
		return (ESymbolTypePharaohsGold2)((int)m_BonusIconType);
	}


	// Get the number of spins in bonus mode
	public int GetBonusSpinCount()
	{
		return m_BonusSpinCount;
	}


	// Reel initialization
	private void InitReels()
	{
		// Both reel sets are built and offset up front, and SetCurrentReel only switches which set
		// is shown and spun.
		int reelsCount = ReelsCount;
		m_Reels_Base = new CReelPharaohsGold2[reelsCount];
		m_Reels_Bonus = new CReelPharaohsGold2[reelsCount];
		m_SpinedReels = new int[reelsCount];

		for (int i = 0; i < reelsCount; i++)
		{
			CReelPharaohsGold2 reel = BaseReel[i];	// Take the base reel
			reel.Init(this, i);     // Initializing the wheel icons
			reel.GetComponent<Transform>().SetParent(this.transform);
			reel.MoveOn(Random.Range(RandMin, RandMax));    // Shift the wheel by a random offset
			m_Reels_Base[i] = reel;
		}
		for (int i = 0; i < reelsCount; i++)
		{
			CReelPharaohsGold2 reel = BonusReel[i];	// Take the bonus reel
			reel.Init(this, i);     // Initializing the wheel icons
			reel.GetComponent<Transform>().SetParent(this.transform);
			reel.MoveOn(Random.Range(RandMin, RandMax));    // Shift the wheel by a random offset
			m_Reels_Bonus[i] = reel;
		}

		SetCurrentReel(m_IsBonusGameActive);
	}

	// Toggle between bonus and base game
	public void SetCurrentReel(bool IsBonusGameActive)
	{
		if (!IsBonusGameActive)
		{
			Debug.Log("SET BASE REELS");

			// m_Reels is the set that StartSpin, OnSymbolFinished and the scatter slowdown work
			// on.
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

	// Set mode visible status for Reel
	private void SetVisibleStatusReel(CReelPharaohsGold2[] ReelList, bool IsVisible)
	{
		foreach (CReelPharaohsGold2 _Reel in ReelList)
			foreach (CSymbolPharaohsGold2 _Symbol in _Reel.m_Symbols)
				_Symbol.gameObject.SetActive(IsVisible);
	}

	// Payline initialization
	private void InitPayLines()
	{
		// Every row counter starts at 0 before any payline places its labels.
		m_LeftLabelPositionYOffsets = new int[SymbolsCount];
		m_RightLabelPositionYOffsets = new int[SymbolsCount];
		for (int i = 0; i < SymbolsCount; i++)
		{
			m_LeftLabelPositionYOffsets[i] = 0;
			m_RightLabelPositionYOffsets[i] = 0;
		}

		var nLines = PayLinesConfig.GetLinesCount();
		// Create lines
		m_PayLines = new CPayLine[nLines];
		// Create paylines on the left
		for (int i = 0; i < nLines; i++)
		{
			var payLine = Object.Instantiate<CPayLine>(PayLineBase);	// Create line prefab
			// Lines keep their config order, and the first m_ActivePayLinesCount of them are the
			// active ones.
			payLine.Init(this, i, nLines, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);     // Initialization of the payline		
			payLine.GetComponent<Transform>().SetParent(this.transform);
			m_PayLines[i] = payLine;
		}

	}

	// Creation of pay-line for bonus scatter symbol
	private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
		var payLine = Object.Instantiate<CPayLine>(PayLineBase);	// Create line prefab
		payLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX, true, true);     // Initialization of the payline		
		payLine.GetComponent<Transform>().SetParent(this.transform);
		return payLine;
	}


	// Initialize character types (later we need to know what kind of symbol hit combination)
	private void InitSymbols()
	{
		// Filled by OnSymbolFinished; cells stay null until the first spin.
		m_Symbols = new CSymbolPharaohsGold2[ReelsCount, SymbolsCount];
	}


	// In the end of spin of current symbol on the reel
	public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbolPharaohsGold2 _Symbol)
	{
		// Check for Valid index
		if ((_SymbolIndex < 0) || (_SymbolIndex >= SymbolsCount))
			return;

		// A reel reports every symbol it passes as if it were the last one. Only indices inside
		// the visible rows are stored, and the reel counts as stopped once SymbolsCount of them
		// have arrived.
		m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;      // Save symbole type value
		// All reel counters and the scatter total are reset in StartSpin.
		m_SpinedReels[_ReelIndex]++;		// Make counter spinned reel with += 1

		// If the symbol is scatter -  increase the counter size
		if (_Symbol.GetSymbolType() == ESymbolTypePharaohsGold2.ST_SCATTER)
			m_ScatterCount++;

		// Calculate the number of reels
		var _CountReels = m_Reels.Length;

		// Check whether the wheel has finished scrolling
		// Because for rotation, we call StopSpinning each symbol on the reel is displayed like it is the last
		// Thus, we provide that is not the last symbol of the wheel is called
		if (m_SpinedReels[_ReelIndex] != SymbolsCount)
			return;     // If the wheel has not recripore the number of icons, then we break this method

		// Determine if the reel has a scattet symbol for playback exciting sincope
		var _IsScatterSymbolOnReel = false;
		// Reads every row of the reel that has just settled.
		for (int i = 0; i < SymbolsCount; i++)
			if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolTypePharaohsGold2.ST_SCATTER)
			{
				_IsScatterSymbolOnReel = true;
				break;
			}

		// Determine which sound will reproyiced (scroll reels or reel symbol)
		var _ReelsLeft = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? _CountReels - _ReelIndex - 1 : _ReelIndex;
		var _ReelStopSound = ((!_IsScatterSymbolOnReel) || (m_ScatterCount + _ReelsLeft < 3)) ? ReelStop : Scatters[m_ScatterCount - 1];

		// The anticipation clip plays only when this reel holds a scatter and the scatters so far,
		// plus one for each reel still to stop, reach 3. With 5 reels, stopping reel 3 with 1
		// scatter gives 1 + 5 - 3 - 1 = 2, so the plain stop sound plays. Scatters is indexed by
		// the scatter count minus one, so it needs a clip for every count that can get here.
		m_Audio.PlayOneShot(_ReelStopSound);

		// Slow the movement of the reels to the night (if in this regima not launched yet)
		if (m_CanContinueSpin && (m_ScatterCount >= 2) && (_ReelsLeft > 0))
		{
			// Call a method with a delay for setting new values
			StartCoroutine(DelayAction(_ReelStopSound.length, () => {
				// Stop the primary spin and play new sound
				m_Audio.Stop();
				m_Audio.PlayOneShot(ReelSpinBonus);
			}));

			// Once two scatters have landed, every reel still to stop gets a slower, extended spin,
			// each half a ScatterSpinTime longer than the one before. With 1.5 s, those reels get
			// 1.5, 2.25, 3.0 s and so on. The bonus spin sound starts only after the current stop clip
			// has finished.
			float _SpinTime = ScatterSpinTime;

			// Start slow scroll of the wheel
			for (int i = 1; i <= _ReelsLeft; i++)
			{
				// Apply new values
				m_Reels[(CheckType == ECheckPayLinesType.CPT_LeftToRight) ? _ReelIndex + i : _ReelIndex - i].ContinueSpin(_SpinTime, ScatterSpinSpeed);
				_SpinTime += ScatterSpinTime / 2;
			}
			// Cleared so the extension is applied once per spin. StopSpin also clears it, so a
			// forced stop is not followed by a slowdown.
			m_CanContinueSpin = false;
		}
	}


	// On end spin symbol on the reel
	public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbolPharaohsGold2 _Symbol)
	{
		// The counter is the sum of what each reel's StartSpin returned, so reaching zero means
		// every reel has stopped. UpdateBetLineControls keeps the bet buttons locked until then.
		m_SpinedSymbolsCount--;     // Take a counter from the last icon icon

		// If all the symbols have stopped rotation, then we can check the combinations
		if (m_SpinedSymbolsCount <= 0)
		{
			// Stop playing the sound of reel
			m_Audio.Stop();

			// Call a method with a delay to play the sound, then check whether there are combinations
			StartCoroutine(DelayAction(ReelStop.length,
				() => {
					// Scoring starts one stop-clip length after the last symbol stops. The
					// stop-spin button is hidden here whether or not its timer has fired.
					CheckPayLines();
					StopSpinButton.gameObject.SetActive(false);
					m_CanShowStopSpinButton = false;
				}));
		}
	}


	// Method to be called when a pop-up bonus games
	public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
	{
		// The first argument says whether a bonus was already running when the panel opened.
		var oldIsBonusGameActive = _IsBonusGameActive;
		// Saved at once, so a restart either resumes the bonus or leaves it.
		m_IsBonusGameActive = !_IsBonusGameFinished;
		SavePlayerStates();     // Save player - save state

		// Return the status of the variable m_IsWonEffectEnabled, make combinations again to the normal mode,
		// Hide the effects on the character and turn off the autoresume mode - as this event occurs after the bonus game				
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		m_IsAutoSpin = false;

		if (_IsBonusGameFinished)
		{
			// Marks that the next Take or risk-panel close shows a video ad.
			m_WasBonusGamePlaing = true;
			// Clean bonus icon type with reset value
			SetBonusIconType(ESymbolTypePharaohsGold2.ST_INVALID);

			// If the bonus game is over
			// Show buttons
			PlayWaitingTakeWon();
			// Instead of the immediate end spin
		}
		else if (oldIsBonusGameActive)
		{
			// We give a little time to paying respectively bonus icon
			// Solely to make a pause between the bonus and the next round
			var timeOut = CheckBonusGameIcon();
			// A retrigger inside the bonus continues after the CheckBonusGameIcon pause, while a
			// first entry starts its first free spin at once.
			StartCoroutine(DelayAction(timeOut, () => { StartSpin(); }));
		}
		else
			StartSpin();
	}


	// The method called when the player selected the risk card on the playing field
	public void OnRiskGameCardSelected()
	{
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}


	// The event caused when you complete the risk game
	public void OnRiskGameFinished(ERiskResult _Result)
	{
		// Re-enabled for another round; on a loss the button is hidden below instead.
		RiskButton.interactable = true;     // Lock the risk button and show the button to close it

		// Depending on the enjoyed from the risk mode circumstances respectively, we treat the rest
		switch (_Result)
		{
			case ERiskResult.RR_Lost:
				TakeButton.interactable = false;  // Lock button to draw winnings
				RiskButton.gameObject.SetActive(false);                 // Lock buttons risk and close risk mode
				CloseRiskButton.gameObject.SetActive(true);

				// A loss clears the whole pending win.
				m_WinSum = 0;
				WinText.text = m_WinSum.ToString();
				SetTournamentsWin(m_WinSum);
				SavePlayerStates();
				m_Audio.PlayOneShot(RiskLost);
				break;

			// A draw leaves the win unchanged.
			case ERiskResult.RR_DeadHeat:
				TakeButton.interactable = true;   // Unlock Button to draw winnings
				PlayWaitingTakeWon();
				break;

			default:
				TakeButton.interactable = true;   // Unlock Button to draw winnings
				PlayWaitingTakeWon();

				// Any other result doubles the pending win, e.g. 150 becomes 300.
				m_WinSum *= 2;
				WinText.text = m_WinSum.ToString();
				SetTournamentsWin(m_WinSum);
				SavePlayerStates();
				m_Audio.PlayOneShot(RiskWon);
				break;
		}
	}

	// The method called when the risk game is off when pressing close button
	public void OnRiskGameHided()
	{
		CheckCredits();
		CheckTournamentsGame();
	}


	// Return to the lobby
	public override void ExitToLobby()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);	// Play the audio effect on the button    
		StartCoroutine(DelayAction(ExitTimeout, // Timeout for exit to another scene
			() => { // After waiting ScrollTimeout seconds
				if (m_AdsSystem != null)
					m_AdsSystem.Shutdown();

				SceneManager.LoadScene("Lobby");    // Return to the lobby
			}));
	}

	// Return to the content to DailyFreeCredits
	public override void ExitToFreeCredits()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);	// Play the audio effect on the button    
		StartCoroutine(DelayAction(ExitTimeout, // Timeout for exit to another scene
			() => { // After waiting ScrollTimeout seconds
				if (m_AdsSystem != null)
					m_AdsSystem.Shutdown();

				UserManager.Instance.SetPreviorsScene("Slot1");
                SceneManager.LoadScene("FreeCredits");    // Go to the free credits scene
			}));
	}

	// Return to the tournaments
	public override void ExitToTournaments()
	{
		m_ButtonsAudio.PlayOneShot(BackClose);	// Play the audio effect on the button    
		StartCoroutine(DelayAction(ExitTimeout, // Timeout for exit to another scene
			() => { // After waiting ScrollTimeout seconds
				if (m_AdsSystem != null)
					m_AdsSystem.Shutdown();

				SceneManager.LoadScene("TournamentsMenu");  // Return to the tournaments menu
			}));
	}


	// Increase active payLine
	public void IncActivePayLines()
	{
		SetActivePayLinesCount(m_ActivePayLinesCount + 1);		// Call method to increase duplicating active lines
	}


	// Decrease active paylines
	public void DecActivePayLines()
	{
		SetActivePayLinesCount(m_ActivePayLinesCount - 1);      // Call method to decrease duplicating active lines
	}


	// Increase bet wager
	public void IncBetLine()
	{
		SetBetLineIndex(m_BetLineIndex + 1);        // Call method installing a new indicator change Bet
	}


	// Decrease bet wager
	public void DecBetLine()
	{
		SetBetLineIndex(m_BetLineIndex - 1);        // Call method installing a new indicator change Bet
	}


	// Method displaying a bonus game by pressing the button to the cheat menu
	public void OnCheatBonusButtonClick()
	{
		// Preparing parameters slot machines for the bonus game
		m_BonusSpinCount = 5;
		// Forces a 5-spin bonus. As with a scatter trigger, ShowPanel sees the old flag before it
		// is set.
		m_BonusGame.ShowPanel(m_IsBonusGameActive, false);

		// If the bonus game is not active, then show bonus panel, and set active the main variables			
		if (m_IsTournamentActive && !m_IsBonusGameActive)
			m_TournamentGame.SetUIVisible(false, true);
		m_IsBonusGameActive = true;
	}


	// Method toggling the debug panel by pressing the button to the cheat menu
	public void OnCheatSwitchEffectButtonClick()
	{
		DebugPanel.SetActive(!DebugPanel.activeSelf);
	}


	// Method called by pressing the button info game on the cheat menu
	public void OnInfoButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			// Before you open the menu information we hide all effects and return the slot machine in the original state
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();

			m_MenuInfo.ShowInfoMenu();  // Open the information panel - info
			TryUpdateMenuInfo();        // Try to refresh young panel - info
			m_ButtonsAudio.PlayOneShot(InfoClose);  // Play the sound of pressing the button
		}
	}


	// Method that starts the auto spin
	public void OnAutoButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			m_IsAutoSpin = true;                                    // Change the value of the variable that is responsible for active enable of auto spin
			AutoButton.gameObject.SetActive(false);                 // Hide auto button
			StopAutoButton.gameObject.SetActive(true);              // Show stop spin button
			SpinButton.interactable = false;                        // Block button spin
			StopSpinButton.gameObject.SetActive(false);
			m_CanShowStopSpinButton = false;

			m_ButtonsAudio.PlayOneShot(AutoStart);  // Play the sound of pressing the button
		}
	}


	// Method, which stops the auto spin
	public void OnStopAutoButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			m_IsAutoSpin = false;                                   // Change the value of the variable that is responsible for active enable of auto spin
																	// We check the condition as whether if the last spin was a combination - then activate the console with buttons
			if (m_IsWonEffectEnabled)
			{
				AutoButton.gameObject.SetActive(false);             // Hide auto button
				TakeButton.gameObject.SetActive(true);              // Show take button
				RiskButton.gameObject.SetActive(true);              // Show risk button
				SpinButton.interactable = true;                     // Activate Spin Button
			}
			else
				AutoButton.gameObject.SetActive(true);              // Show auto button.
			StopAutoButton.gameObject.SetActive(false);             // Hide stop spin button			
			m_ButtonsAudio.PlayOneShot(AutoStop);   // Play the sound of pressing the button
		}
	}


	// Method take won
	public void OnTakeButtonClick()
	{
		if (IsButtonClickEnabled())
		{
			// Closing the risk panel first hides its buttons and may show the ad. TryShowVideoAds
			// clears its flag, so the call below adds nothing after that.
			if (m_IsRiskGameActive)
				OnCloseRiskButtonClick();

			StopWaitingEfect();

			// Hide buttons after choice on Take
			TakeButton.gameObject.SetActive(false);
			RiskButton.gameObject.SetActive(false);

			TakeWin();      // Return payment for bets
			TryShowVideoAds();
		}
	}


	// Method risk game
	public void OnRiskButtonClick()
	{
		m_IsRiskGameActive = true;
		StopWaitingEfect();

		// At the initial click on the gambling mode, we must remove the highlighting combinations
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		RiskButton.interactable = false;        // Disable button to prevent multiple pressing
		m_RiskGame.ShowPanel();
	}


	// Method closes gambling mode
	public void OnCloseRiskButtonClick()
	{
		m_ButtonsAudio.PlayOneShot(InfoClose);
		m_IsRiskGameActive = false;
		m_RiskGame.HidePanel();

		// According to the logic on their appropriate place showing buttons
		RiskButton.gameObject.SetActive(false);
		RiskButton.interactable = true;
		CloseRiskButton.gameObject.SetActive(false);
		TakeButton.gameObject.SetActive(false);
		TakeButton.interactable = true;

		TryShowVideoAds();
	}


	// Take the winnings
	private void TakeWin()
	{
		// Give priority to the winnings above
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

		// Credits are added first. The sound, score and save happen only for a real win; with no
		// pending win, only the credit and tournament checks run.
		m_Credits += m_WinSum;      // Add to winnings

		if (m_WinSum > 0)
		{
			m_Audio.PlayOneShot(TakeWon);   // Play sound when taking winnings
			CreditsText.text = m_Credits.ToString();
			AddTournamentsScore(m_WinSum);

			m_WinSum = 0;
			WinText.text = m_WinSum.ToString();     // Display winnings (they are 0, but name is displayed earned)
			SetTournamentsWin(m_WinSum);
			SavePlayerStates();     // Save player - save state
		}

		// check the size of the bet and credit in the game
		CheckCredits();
		CheckTournamentsGame();
	}


	// Method checks whether the bet and winnings sufficient
	private bool CheckCredits()
	{
		// If this is a tournament, then credit is always enough
		if (m_IsTournamentActive)
			return true;

		// In this method, we need to check if there is enough of the winnings and bitch in fact a 
		// training method to lower LineBet and if it is not enough - LinesCount
		// If both are lowered and still there is no credit, then the game is over
		// The treatment will take control, because the bet count is less than the credit will be more enough credit for a bet
		// Just need to bring them in full compliance

		// Flag shows whether or not the credit for the bet
		bool isEnough = false;
		// The pending win counts as available credit. The bet is lowered first, then the lines.
		// For example, with 30 credits, bets {1, 2, 5, 10} at index 3 and 20 lines, stakes of 200,
		// 100 and 40 are too much, and 1 x 20 = 20 fits, so index 0 and 20 lines are kept. If even
		// one line at the resulting bet exceeds the credit, the game ends.
		var nCreditsResult = m_Credits + m_WinSum;                // The number of credit + winning
																  // Start processing with the first bet index
		for (int i = m_BetLineIndex; i >= 0; i--)
		{
			// If Bet the current (equal to = Bet of a single line * the number of active paylines) greater than credit Credit then
			if (GetBetByIndex(i) * m_ActivePayLinesCount <= nCreditsResult || i == 0)
			{
				// Ended. Assign the index of the current rate and break the loop
				m_BetLineIndex = i;
				// Takes the first index that fits walking downward; if none fits, the lowest index
				// 0 is taken.
				break;
			}
		}

		// Start processing with the first active pay line
		for (int i = m_ActivePayLinesCount; i >= 1; i--)
		{
			// If Bet the current (equal to = Bet of a single line * the number of active paylines) greater than credit Credit then
			if (GetBet() * i <= nCreditsResult)
			{
				// Ended. Assign the index of the current rate and break the loop
				m_ActivePayLinesCount = i;
				isEnough = true;
				break;
			}
		}

		// Update information on active pay lines and bet
		UpdateBetLineControls();

		// If the credit for the bet is not enough, the Game over
		if (!isEnough)
		{
			GameOver();
			return false;
		}
		return true;
	}


	// Finish game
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


	// Set number of active lines
	private void SetActivePayLinesCount(int _Count)
	{
		// Process installation of active lines only if the count is within bounds
		if (IsButtonClickEnabled() && (_Count >= 1) && (_Count <= m_PayLines.Length))
		{
			// In any case hide all the effects on a combination of icons
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();

			// Hide all lines
			for (int i = 0; i < m_ActivePayLinesCount; i++)
				m_PayLines[i].HideLine();

			m_ActivePayLinesCount = _Count;     // Do active ineach increased or decrease

			// Show changes lines again
			for (int i = 0; i < m_ActivePayLinesCount; i++)
				m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
			UpdateBetLineControls();    // Update bet controls      
			TryUpdateMenuInfo();        // Try to refresh young panel - info           
			m_ButtonsAudio.PlayOneShot(Lines);      // Play the sound of change for the number of active lines
			SavePlayerStates();         // Save player - save state
		}
	}


	// Set the index of the bet
	private void SetBetLineIndex(int _Index)
	{
		// Check if valid to value for the change if the index is within bounds
		if (IsButtonClickEnabled() && (_Index >= 0) && (_Index < BetLineConfig.Length))
		{
			m_BetLineIndex = _Index;
			m_IsWonEffectEnabled = false;
			m_WonLinesIndex = 0;
			HideAllWonEffects();
			// Setting up all the controls
			UpdateBetLineControls();

			TryUpdateMenuInfo();        // Try to refresh young panel - info

			m_ButtonsAudio.PlayOneShot(Bet);    // Play the sound for verifying a new Bet

			SavePlayerStates();     // Save player - save state
		}
	}


	// Update controls for Bet line
	private void UpdateBetLineControls()
	{
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = GetBet().ToString();

		// - One can only increase the active lines if you are not at maximum. value and still have enough money credit on this
		// - You can increase the bet in case you are not at maximum. value and you have enough money to exist credits on the bet
		// - You can reduce the number of active lines only when they are more than 1
		// - The bet can be reduced only when it is not the first and then 0
		var bButtonAnable = (!m_IsAutoSpin && !m_IsBonusGameActive && !m_IsWonEffectEnabled && !m_IsRiskGameActive && (m_SpinedSymbolsCount <= 0) && (m_WinSum == 0));
		// All four buttons stay locked during auto spin, the bonus, the risk game or a spin in
		// progress, and while a win is shown or pending. Increases also need the larger stake to
		// fit within the credits: for example, adding a 21st line at bet 5 needs 105 credits.
		IncLinesButton.interactable = bButtonAnable && (m_ActivePayLinesCount < m_PayLines.Length) && (GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits);
		IncBetLineButton.interactable = bButtonAnable && (m_BetLineIndex < (BetLineConfig.Length - 1) && (GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits));
		DecLinesButton.interactable = bButtonAnable && (m_ActivePayLinesCount > 1);
		DecBetLineButton.interactable = bButtonAnable && (m_BetLineIndex > 0);

		// Hide all inactive paylines
		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
			m_PayLines[i].HideLine();
	}


	// Set controls visible/invisible as a tournament launch and vice versa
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
				m_PayLines[i].HideLine();
		}
	}


	// Update panel information
	private void TryUpdateMenuInfo()
	{
		// The pay table refreshes only while the info menu is open; OnInfoButtonClick refreshes it
		// again when the menu opens.
		if (m_MenuInfo.isActiveAndEnabled)
			m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
	}


	// Convert the coordinates in the position
	public override Vector2 CoordToPos(Vector2 _Coord)
	{
		// Centres the grid on the origin using integer halves of the counts. With 5 reels and 3
		// rows, cell (0, 0) lands at (-2.8, -1.28) and cell (2, 1) at (0, 0).
		return new Vector2((_Coord.x - ReelsCount / 2) * CellSize.x, (_Coord.y - SymbolsCount / 2) * CellSize.y);
	}


	// Get the offset of the label on the Y axis in pay-line, closing the symbols if the payline is painted on the left
	public override float GetLeftLabelPositionYOffset(int _SymbolIndex)
	{
		// Labels that share a row fan out around the row's centre. With CellSize.y 1.28 and
		// LabelOnSymbol 5, dy is 0.256, so calls 0, 1, 2, 3 and 4 on one row give 0, -0.256,
		// +0.256, -0.512 and +0.512.
		var dy = CellSize.y / LabelOnSymbol;
		// The post-increment means every call takes a slot for this row. The counters are zeroed
		// only in InitPayLines, so each further call moves the label further out.
		var offsetsIndex = m_LeftLabelPositionYOffsets[_SymbolIndex]++;
		// Odd counts become negative slots: 1 becomes -2 and 3 becomes -4, and the integer halving
		// below turns these into -1 and -2.
		if (offsetsIndex % 2 != 0)
			offsetsIndex = -offsetsIndex - 1;
		return (float)(offsetsIndex / 2) * dy;
	}


	// Get the offset of the label on the Y axis in pay-line, closing the symbols if the payline is painted on the right
	public override float GetRightLabelPositionYOffset(int _SymbolIndex)
	{
		// Same fan-out as the left side, but with its own per-row counters.
		var dy = CellSize.y / LabelOnSymbol;
		var offsetsIndex = m_RightLabelPositionYOffsets[_SymbolIndex]++;
		if (offsetsIndex % 2 != 0)
			offsetsIndex = offsetsIndex * -1 - 1;
		return (float)(offsetsIndex / 2) * dy;
	}


	// Verification of availability of symbols lines combinations
	private void CheckPayLines()
	{
		// Every win found during the bonus game pays triple.
		int Multiplier = IsBonusGameActive() ? 3 : 1;

		m_WonLinesIndex = 0;
		m_IsWonEffectEnabled = false;   // Prepare for verification winning vector
		m_WonLines.Clear(); // Clear the list of winning combinations

		// Check paylines
		for (int i = 0; i < m_ActivePayLinesCount; i++)
		{
			// Each active line is scored separately; lines at or beyond m_ActivePayLinesCount are
			// never checked.
			var _WonPositions = new List<int>();
			var _SymbolList = new List<CSymbolPharaohsGold2>();
			var _WonWildPositions = new List<int>();
			var _WildSymbolList = new List<CSymbolPharaohsGold2>();

			var cells = PayLinesConfig.GetLineCells(i);
			// The scan starts at the first or the last cell of the line, according to CheckType.
			var ReelIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? 0 : cells.Length - 1;

			// If the symbol at the end of the wild line is also a wild
			var _IsSpecialSymbol = false;
			// Look at the first index (1, 2 ...) or last (3, 4, 5 ...) according index ReelIndex 
			var currentIcon = m_Symbols[(int)cells[ReelIndex].x, (int)cells[ReelIndex].y];
			// A leading wild leaves the type unset, so the first non-wild decides what the line
			// pays.
			var _LastSymbolType = currentIcon.GetSymbolType();
			
			ESymbolTypePharaohsGold2 _CurrentSymbolType;
			if (_LastSymbolType == ESymbolTypePharaohsGold2.ST_WILD)
				_CurrentSymbolType = ESymbolTypePharaohsGold2.ST_INVALID;   // ST_INVALID - because ST_WILD > 2 and ST_BONUS > 3
			else
				_CurrentSymbolType = _LastSymbolType;

			// Write first index icon to compare them and others
			_WonPositions.Add(ReelIndex);
			_SymbolList.Add(currentIcon);

			// If wild, then specify
			if (_LastSymbolType == ESymbolTypePharaohsGold2.ST_WILD)
			{
				_WonWildPositions.Add(ReelIndex);
				_WildSymbolList.Add(currentIcon);
				_IsSpecialSymbol = true;
			}

			// Start comparing combinations, starting with the second icon
			for (int j = 1; j < cells.Length; j++)
			{
				// Calculate the index for checking icons on the reel			
				var _SymbolIndex = (CheckType == ECheckPayLinesType.CPT_LeftToRight) ? j : ReelIndex - j;
				var _Symbol = m_Symbols[(int)cells[_SymbolIndex].x, (int)cells[_SymbolIndex].y];
				// The run ends at the first scatter, right after a leading scatter, or at a symbol
				// that is neither wild nor the type already set. While only wilds have been seen
				// the type is ST_INVALID, so any symbol is accepted and fixes the type.
				var _Type = _Symbol.GetSymbolType();

				// If the next icon scatter or experimental character is scatter or invalid, then end the loop
				if ((_Type == ESymbolTypePharaohsGold2.ST_SCATTER) || (_CurrentSymbolType == ESymbolTypePharaohsGold2.ST_SCATTER)
					|| ((_CurrentSymbolType != ESymbolTypePharaohsGold2.ST_INVALID) && (_CurrentSymbolType != _Type) && (_Type != ESymbolTypePharaohsGold2.ST_WILD)))
					break;

				// If this symbol is not a wild, then point the character type to him
				if (_Type != ESymbolTypePharaohsGold2.ST_WILD)
				{
					// currentIcon ends as the last non-wild in the run, or as the first symbol if
					// every matched symbol is wild. Its min size and costs price the line.
					_CurrentSymbolType = _Type;
					currentIcon = _Symbol;
				}
				else
					_IsSpecialSymbol = true;     // Otherwise note specifies that a special icon


				// Write value to lists
				_WonPositions.Add(_SymbolIndex);
				_SymbolList.Add(_Symbol);

				// If every character so far was wild and current character wild, then to the index of the icon and itself to write for wild lists
				if ((_WonWildPositions.Count == j) && (_Type == ESymbolTypePharaohsGold2.ST_WILD))
				{
					// The wild list grows only while every symbol so far is a wild, and any other
					// symbol empties it, so it ends non-empty only if the matched run is all wilds.
					// For example, W W W A leaves it empty, while W W W cut off by a scatter keeps
					// three positions.
					_WonWildPositions.Add(_SymbolIndex);
					_WildSymbolList.Add(_Symbol);
				}
				else
				{
					// Otherwise clean the special icons of two lists
					_WonWildPositions.Clear();
					_WildSymbolList.Clear();
				}
				_LastSymbolType = _Type;    // Assign to the last value of character current
			}

			// We check all the combinations for winning
			var nWonIconsCount = _WonPositions.Count;				// The number of matched icons
			// The minimum matched count comes from the paying symbol, currentIcon.
			var nPayLineMinSize = currentIcon.GetMinSize();			// Minimal chain of those combinations that wins
			var nWildPositionsCount = _WonWildPositions.Count;		// The number of matched SPECIAL icons
			// With no wild run the count is 0 and this threshold is the reel count, so only the
			// normal line can pay.
			var nWildPayLineMinSize = GetReelsCount();				// Minimum chain of wildcard combinations (when all the wheels are drops)

			// If the number of wild characters on the current combination is not 0, then 
			if (nWildPositionsCount != 0)
				nWildPayLineMinSize = _WildSymbolList[0].GetMinSize();

			// When we have received the number of combinations or number of special symbols
			// Calculate how much it is worth the combos and compare them to each other
			if ((nWonIconsCount >= nPayLineMinSize) || (nWildPositionsCount >= nWildPayLineMinSize))
			{
				// Now we determine whether it is really worth the combination compared
				// Based on this multiplier (depending on present or not current special symbol) selected max combination and its characteristics
				var Multiplier2 = _IsSpecialSymbol ? 2 : 1;

				// Line price = GetCost(count) x per-line bet x 2 if any wild is in the run x 3 in
				// the bonus game. For example, a cost of 10 at bet 5 with one wild during the
				// bonus pays 10 x 5 x 2 x 3 = 300. The wild-run alternative gets the bonus
				// multiplier but not the doubling.
				var _CurrentWonPrice = currentIcon.GetCost(nWonIconsCount) * GetBet() * Multiplier2 * Multiplier;		// First combo
				var _WildWonPrice = 0;																					// The second combination
				if (nWildPositionsCount != 0)
					_WildWonPrice = _WildSymbolList[0].GetCost(nWildPositionsCount) * GetBet() * Multiplier;

				// If the first combination is worth more, taking into account the special symbols
				if (_CurrentWonPrice > _WildWonPrice)
				{
					// Determine the display settings animation lines with Wins
					var _Timeout = WonEffectTime;
					EWonType _WonType = EWonType.WT_BASE;
					// The win sound lists are indexed by the symbol type's numeric value. Up to
					// ShortWonEffectIconCount (2) symbols use the short clip, 3 and 4 the middle
					// clip, and 5 or more the long clip with ExtraWonEffectTime.
					var _IconWonSound = IconsWonShort[((int)currentIcon.GetSymbolType())];
					if ((nWonIconsCount > ShortWonEffectIconCount) && (nWonIconsCount < ExtraWonEffectIconCount))
					{
						_Timeout = WonEffectTime;
						_WonType = EWonType.WT_BASE;
						_IconWonSound = IconsWonMiddle[((int)currentIcon.GetSymbolType())];
					}
					else if (nWonIconsCount >= ExtraWonEffectIconCount)
					{
						_Timeout = ExtraWonEffectTime;
						_WonType = EWonType.WT_EXTRA;
						_IconWonSound = IconsWonLong[((int)currentIcon.GetSymbolType())];
					}

					// Must run before the first Add to m_WonLines, because it does nothing once
					// the list is non-empty. This way the grid greys once per spin, before the
					// first highlight.
					SetGreyscaleIconMode();
					// Set the color of the victorious symbols and show the effect
					foreach (CSymbolPharaohsGold2 _Symbol in _SymbolList)
						_Symbol.ShowWonEffect(_WonType);

					m_WonLines.Add(new CWonLinePharaohsGold2(_CurrentWonPrice, m_PayLines[i], _WonPositions, _SymbolList, _Timeout, _WonType, m_Audio, _IconWonSound));	// Add combination to the list
					m_WinSum += _CurrentWonPrice;   // Add winnings to the deal for wins
				}
				else
				{
					// Ties take this branch and pay the wild-run price.
					SetGreyscaleIconMode();

					// Determine the display settings animation lines with Wins
					var _IconWonSound = IconsWonShort[((int)ESymbolTypePharaohsGold2.ST_WILD)];
					if ((nWildPositionsCount > ShortWonEffectIconCount) && (nWildPositionsCount < ExtraWonEffectIconCount))
					{
						_IconWonSound = IconsWonMiddle[((int)ESymbolTypePharaohsGold2.ST_WILD)];
					}
					else if (nWildPositionsCount >= ExtraWonEffectIconCount)
					{
						_IconWonSound = IconsWonLong[((int)ESymbolTypePharaohsGold2.ST_WILD)];
					}

					foreach (CSymbolPharaohsGold2 _Symbol in _SymbolList)
						_Symbol.ShowWonEffect(EWonType.WT_BASE);
					// The wild win highlights every symbol in the matched run but records only the
					// wild positions and symbols.
					m_WonLines.Add(new CWonLinePharaohsGold2(_WildWonPrice, m_PayLines[i], _WonWildPositions, _WildSymbolList, WonEffectTime, EWonType.WT_BASE, m_Audio, _IconWonSound));	// Add combination to the list		
					m_WinSum += _WildWonPrice;  // Add winnings to the deal for wins
				}
			}
		}

		// Once the list of combinations of lines is filled, then export the scatter
		var _NewIconCount = 0;
		var _ScatterSymbolList = new List<CSymbolPharaohsGold2>();
		var _ScatterIonPositions = new List<Vector2>();
		var _ScatterSymbolIndices = new List<int>();

		// Scatters pay anywhere on the grid, not along lines. Cells are collected in reel order,
		// then row order.
		for (int i = 0; i < ReelsCount; i++)
		{
			for (int j = 0; j < SymbolsCount; j++)
			{ 
				var _bufIcon = m_Symbols[(int)i, (int)j];
				// Check whether there are Scatteri icons
				if (_bufIcon.GetSymbolType() == ESymbolTypePharaohsGold2.ST_SCATTER)
				{
					_ScatterIonPositions.Add(new Vector2((float)i, (float)j));
					_ScatterSymbolList.Add(_bufIcon);
					// Scatter wins index into their own symbol list (0, 1, 2, ...), not into reel
					// positions as line wins do.
					_ScatterSymbolIndices.Add(_NewIconCount++);
				}
			}
		}

		// If scatter is more than the minimum required
		if ((_ScatterSymbolList.Count > 0) && (_ScatterSymbolList[0].GetMinSize() <= _NewIconCount))
		{
			// A new line object is built for each scatter win, and it is not one of m_PayLines.
			SetGreyscaleIconMode();
			var pPayLine = CreateScatterLine(_ScatterIonPositions);		// Create a combination of scatter

			// Determine the sound of the win
			var _IconWonSound = (_NewIconCount < 3) ? IconsWonScatter : IconsWonScatterLong;

			// Calculate how much is worth combo
			int _ScatterWonPrice = _ScatterSymbolList[0].GetCost(_NewIconCount) * GetBet() * m_ActivePayLinesCount * Multiplier;
			// The scatter price is also multiplied by the active line count: a cost of 2 at bet 5
			// on 20 lines pays 2 x 5 x 20 = 200, tripled in the bonus game. Three or more scatters
			// make a WT_SCATTER line that starts the bonus after the highlight pass, and Take and
			// Risk are locked here.
			if (_NewIconCount >= 3)
			{
				// if it is more than 3 then add to the list the bonus combination and change the color of the symbols
				m_WonLines.Add(new CWonLinePharaohsGold2(_ScatterWonPrice, pPayLine, _ScatterSymbolIndices, _ScatterSymbolList, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, _IconWonSound));
				TakeButton.interactable = false;
				RiskButton.interactable = false;
			}
			else
			{
				// Add combination to the list and change the color of the symbols
				m_WonLines.Add(new CWonLinePharaohsGold2(_ScatterWonPrice, pPayLine, _ScatterSymbolIndices, _ScatterSymbolList, ScatterEffectTime, EWonType.WT_BASE, m_Audio, _IconWonSound));
				foreach (CSymbolPharaohsGold2 _Symbol in _ScatterSymbolList)
					_Symbol.ShowWonEffect(EWonType.WT_BASE);
			}
			m_WinSum += _ScatterWonPrice;   // Add winnings to the deal for wins
		}

		// Display the winning amount in the game
		WinText.text = m_WinSum.ToString();
		SetTournamentsWin(m_WinSum);
		// Saved before the credit check, so the pending win is stored even if CheckCredits ends
		// the game.
		SavePlayerStates();     // Save player - save state

		// if this is not a tournament game and we have the credits, just to continue
		if(!m_IsTournamentActive && !CheckCredits())
			return;

		// If this bonus game, show a little more in the controls
		if (m_IsBonusGameActive)
			m_BonusGame.SetWinText(m_WinSum);

		// If no combination was found, then go to spin again
		if (m_WonLines.Count == 0 && !CheckTournamentsGame())
			return;

		// If found at least one combination
		// We show effects of combinations						
		if (!m_IsAutoSpin)
		{
			// Activate Spin Button
			SpinButton.interactable = true;
			// Reached only if the credit check passed and there are either wins or a tournament
			// that can go on. In manual play the next spin is offered at once, and the auto button
			// stays hidden while a result is shown.
			AutoButton.gameObject.SetActive(false);     // turn off the auto spin
		}

		// If combination was found, then show the win button and Risk
		if (m_WonLines.Count > 0)
		{
			if (!m_IsAutoSpin)
			{
				TakeButton.gameObject.SetActive(true);
				RiskButton.gameObject.SetActive(true);
			}
			// A new result restarts the longer first-pass timings, with the Take/Risk pulsing at
			// the end of that pass.
			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();        // Show winning combinations

		}
		else if (m_IsBonusGameActive)
		{
			// If we go into the bonus game, then go to the next round after exporting the scatter time
			// This will allow the player to predict how much he won in the bonus
			var _Timeout = CheckBonusGameIcon();
			// A bonus spin without wins moves straight on. CheckBonusGameIcon saves state and
			// returns a pause of 0 s.
			StartCoroutine(DelayAction(_Timeout, () => { OnBonusEffectFinished(); }));
		}
		else if (m_IsAutoSpin)
		{
			// If autorezhim switch on om AutoSpinTimeout is a new spin
			TakeWin();
			// Auto mode runs TakeWin, which banks any pending win and runs the credit and
			// tournament checks, then spins again after AutoSpinTimeout.
			StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
		}
	}


	// Set the color of the icons, if combinations were not found
	private void SetGreyscaleIconMode()
	{
		// we make sure that this effect was set in the cheat menu and if there is at least one combination then we just return
		if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count != 0)
			return;

		var m_SymbolArray = m_Symbols;
		var nSymbolArrayWidth = m_SymbolArray.GetLength(0);
		var nSymbolArrayHeight = m_SymbolArray.GetLength(1);
		for (int x = 0; x < nSymbolArrayWidth; x++)
		{
			for (int y = 0; y < nSymbolArrayHeight; y++)
			{
				var _Symbol = m_SymbolArray[x, y];
				if (_Symbol != null)    // Just in case...
					_Symbol.SetGrayScaleMode();
			}
		}
	}


	// Show all winning effects
	private void ShowAllWonEffects()
	{
		// The timer in Update drives the cycle. The bonus background is paused so win sounds play
		// alone, and it resumes at the end of each pass.
		m_IsWonEffectEnabled = true;
		m_WonEffectTime = 0;        // Introduce an array of characters in the initial mode
									// In the bonus game, we need to pause the music background to run different sound isseta their gains
		m_WonLinesIndex = 0;
		if (m_IsBonusGameActive)
			m_BonusBackAudio.Pause();
		ShowWonEffect();        // Display the effect of victory for the first combination of
	}


	// Hide all effects 
	private void HideAllWonEffects()
	{
		// First, see If the player is currently doing — stop playing the sound of victory

		if (m_Audio.isPlaying)
			m_Audio.Stop();

		// Hide all effects on the pay-lines
		foreach (CPayLine _PayLine in m_PayLines)
		{
			_PayLine.HideOutLines();
			_PayLine.SetLabelBaseColor();
		}

		// Hide the effects on the icons
		var m_SymbolArray = m_Symbols;
		var nSymbolArrayWidth = m_SymbolArray.GetLength(0);
		var nSymbolArrayHeight = m_SymbolArray.GetLength(1);
		for (int x = 0; x < nSymbolArrayWidth; x++)
		{
			for (int y = 0; y < nSymbolArrayHeight; y++)
			{
				var _Symbol = m_SymbolArray[x, y];
				// Cells stay null until a spin fills them.
				if (_Symbol != null)
				{
					_Symbol.SetBaseColor();
					_Symbol.HideWonEffect();
				}
			}
		}

		// Init can start a resumed bonus spin before it creates m_WonLines, so this can run with
		// the list still null.
		if (m_WonLines == null)
			return;

		foreach (CWonLinePharaohsGold2 _WonEffect in m_WonLines)
			_WonEffect.HideWonEffect(false);
	}


	// Show the effect on the current combination
	private void ShowWonEffect()
	{
		// Darken parts symbols that do not participate in combination
		SetDarkColor();
		// m_WonLines must not be empty here; this is reached only after a result with at least one
		// win.
		var _CurrentWonLine = m_WonLines[m_WonLinesIndex];

		// Define timeout for effect of combination
		m_EffectTimeout = m_IsWonEffectShowFirstTime ? _CurrentWonLine.GetShowTime() : WonEffectShowSecondTime;
		// If it is a combination of bonus icons, the show all the icons on the surface to look at the combination
		if (_CurrentWonLine.IsScatter())
		{
			// For a scatter win, per-symbol effects are cleared across the whole grid first, so
			// only the scatter highlight plays.
			var m_SymbolArray = m_Symbols;
			var nSymbolArrayWidth = m_SymbolArray.GetLength(0);
			var nSymbolArrayHeight = m_SymbolArray.GetLength(1);
			for (int x = 0; x < nSymbolArrayWidth; x++)
			{
				for (int y = 0; y < nSymbolArrayHeight; y++)
					m_SymbolArray[x, y].HideWonEffect();
			}
		}
		_CurrentWonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
	}


	// Hide the effect on the current combination
	private void HideWonEffect()
	{
		// After displaying the effect of the combination, we need to hide the effect and move to the next combination
		m_WonEffectTime = 0;
		// Read before moving on, because the last line of a pass decides what happens next. The
		// scatter line is always added last in CheckPayLines, so a bonus starts only after every
		// other win has been shown.
		var bIsScatter = m_WonLines[m_WonLinesIndex].IsScatter();
		m_WonLines[m_WonLinesIndex].HideWonEffect(false);
		// The list is cycled. The first pass uses each line's own show time, and later passes use
		// WonEffectShowSecondTime (1 s), until m_IsWonEffectEnabled is turned off elsewhere.
		m_WonLinesIndex++;      // Increase counter to point to the next combination

		// If there remains unresolved by listing 
		if (m_WonLinesIndex < m_WonLines.Count)
		{
			ShowWonEffect();    // Show next effect of combination 
		}
		else
		{
			m_IsWonEffectEnabled = false;
			bool bFirstTime = m_IsWonEffectShowFirstTime;
			// Reset all effects
			m_IsWonEffectShowFirstTime = false;
			m_WonLinesIndex = 0;
			foreach (CPayLine _PayLine in m_PayLines)
			{
				_PayLine.HideOutLines();
				_PayLine.SetLabelBaseColor();
			}

			if (m_IsBonusGameActive)
				m_BonusBackAudio.Play();    // Start the music background bonus game

			// The first trigger sets BonusSpinCount free spins (10 by default), and a retrigger
			// inside the bonus adds the same number to the spins left.
			if (bIsScatter)
			{
				// Darken parts symbols that do not participate in combination
				SetDarkColor();

				// We determine the number of spins in bonus mode
				if (!m_IsBonusGameActive)
					m_BonusSpinCount = BonusSpinCount;
				else
					m_BonusSpinCount += BonusSpinCount;										// If we won in the bonus, then plus BonusSpinCount to the result
				// ShowPanel receives the flag as it was before this trigger, so it can tell a
				// first trigger from a retrigger. The flag is set only afterwards.
				m_BonusGame.ShowPanel(m_IsBonusGameActive, false);                          // Open a Modal bonus panel-win	
				if (m_IsTournamentActive && !m_IsBonusGameActive)
					m_TournamentGame.SetUIVisible(false, true);
				m_IsBonusGameActive = true;                                                 // Assign a variable that we have a bonus game
				SavePlayerStates();                                                         // Run a save player-save state
			}
			// Otherwise, if phamous spins bonus ree
			else if (m_IsBonusGameActive)
			{
				// Check the bonus game and give a little time for a quali to catch to show effect then
				var _Timeout = CheckBonusGameIcon();
				StartCoroutine(DelayAction(_Timeout, () => { OnBonusEffectFinished(); }));
			}
			else if (m_IsAutoSpin)
			{
				// If autrospin mode switch on, let a little timeout, then start spinning
				TakeWin();
				// In auto mode the next spin is scheduled only while the tournament, if any, can
				// continue.
				if (CheckTournamentsGame())
					StartCoroutine(DelayAction(AutoSpinTimeout, () => { StartSpin(); }));
			}
			else
			{    // Otherwise, simply show the combinations as it is the first time

				// Manual play keeps looping the highlights. The Take/Risk pulsing starts only
				// after the first pass, so later passes do not start it again.
				ShowAllWonEffects();
				// even because the second time the combination should not be shown active buttons					
				if (bFirstTime)                              // Show the buttons for madness
					PlayWaitingTakeWon();
			}
		}
	}


	// Make a symbols or lines dark
	private void SetDarkColor()
	{
		// If enabled effects shutdown, then shading symbols
		if (m_CheatEffectType == EEffectType.ET_DarkColor)
		{
			// Assumes a finished spin has filled every cell.
			var m_SymbolArray = m_Symbols;
			var nSymbolArrayWidth = m_SymbolArray.GetLength(0);
			var nSymbolArrayHeight = m_SymbolArray.GetLength(1);
			for (int x = 0; x < nSymbolArrayWidth; x++)
			{
				for (int y = 0; y < nSymbolArrayHeight; y++)
				{
					var _Symbol = m_SymbolArray[x, y];
					_Symbol.SetDarkColor();
				}
			}
		}

		// Darken all the inactive combination lines
		foreach (CPayLine _PayLine in m_PayLines)
			_PayLine.SetLabelDarkColor();
	}


	// End the bonus game
	private void FinishBonusGame()
	{
		// Close bonus panel
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		// Spins are zeroed here, but the bonus flag is not cleared; OnHidedBonusPanel clears it
		// when told the round has finished.
		m_BonusSpinCount = 0;
		// Activating the console with buttons on the screen
		TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		// Turn off automatic mode if active
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}


	// Method takes a delay bilang a function-placeholder
	private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		// WaitForSeconds uses scaled time, and a delay of 0 still defers the callback to a later
		// frame. These coroutines stop if this object is deactivated or destroyed.
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}


	// Save player state and get the timeout before the next bonus step
	private float CheckBonusGameIcon()
	{
		// Returns the pause in seconds before the next bonus step. With 0, callers continue on a
		// later frame.
		SavePlayerStates();
		return 0;
	}


	// Con call will determine whether to continue the rotation or to finish the bonus game
	private void OnBonusEffectFinished()
	{
		// If there are paying spin-and icons, then continue to scroll, otherwise, finish the game
		if ((int)m_BonusSpinCount <= 0)
			FinishBonusGame();
		else
			StartSpin();
	}


	// Show queue effect
	private void PlayWaitingTakeWon()
	{
		TakeButton.interactable = true;
		RiskButton.interactable = true;
		m_IsWaitingEnabled = true;
		PlayWaitingEffect();
	}


	// Show the queue effect
	private void PlayWaitingEffect()
	{
		// If the effects of the wait are enabled, then you need to play
		if (m_IsWaitingEnabled)
		{
			float TimeOut = 0;
			// Show a series of alternating icons TakeButton and RiskButton
			for (int TimeoutCount = 4, i = 0; i < TimeoutCount; i++)
			{
				// Four steps spread over PlayWaitingEffectTime: with 2 s they fire at 0, 0.5, 1.0
				// and 1.5 s, and the whole cycle is rescheduled at 2 s while waiting stays
				// enabled.
				TimeOut = PlayWaitingEffectTime / TimeoutCount * i;
				// Even steps light Take and odd steps light Risk.
				var IsTakeEnabled = ((i % 2) == 0);
				StartCoroutine(DelayAction(TimeOut, () => { SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled); }));
			}
			// Play the sound effect of waiting
			m_Audio.PlayOneShot(WaitingTakeWon);
			// We need to repeat the effect until they stop effects
			m_WaitingEffect = StartCoroutine(DelayAction(PlayWaitingEffectTime, () => { PlayWaitingEffect(); }));
		}
	}


	// Stopping the queue effect
	private void StopWaitingEfect()
	{
		// Must come before the flag is cleared, because SetTakeRiskButtonSprite ignores calls once
		// waiting is off. Steps still pending after that do nothing.
		SetTakeRiskButtonSprite(true, true);
		if (m_WaitingEffect != null) StopCoroutine(m_WaitingEffect);
		m_IsWaitingEnabled = false;         // Showing that the effect no longer includes
	}


	// Set the sprite for buttons Take and Risk
	private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
	{
		// Only the waiting effect swaps these sprites.
		if (m_IsWaitingEnabled)
		{
			TakeButton.image.sprite = (_IsTakeEnabled) ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
			RiskButton.image.sprite = (_IsRiskEnabled) ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
		}
	}


	// We save player and his owner data
	public override void SavePlayerStates()
	{
		// If the mode is not the tournament, then we save the state
		if (!m_IsTournamentActive)
		{
			// To save use ObscuredPrefs
			ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
			// Bonus state goes straight to ObscuredPrefs, while credits, bet index and win go
			// through UserManager. LoadPlayerStates reads those back from ObscuredPrefs under
			// "Credits", "BetIndex" and "WinSum", so both sides must use the same keys. In a
			// tournament nothing is written here, and the tournament component keeps its own copy.
			ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
			ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);
			ObscuredPrefs.Save();

			// Update the credits in the user settings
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


	// Method to download values after we have all player states
	private void LoadPlayerStates()
	{
		// Check the appropriate keys on whether the mode save tournament, so there starts a tournament
		m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");
		// The tournament flag is only read here; this class never writes it.
		if (!m_IsTournamentActive)
		{
			// If it loaded the main game, simply download the data			
			m_Credits = !ObscuredPrefs.HasKey("Credits") ? DefaultCredits : (ObscuredPrefs.GetInt("Credits"));
			// The line count is not restored from the save; every load starts at
			// UserManager.Instance.MaxLines.
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = !ObscuredPrefs.HasKey("BetIndex") ? DefaultBetIndex : ObscuredPrefs.GetInt("BetIndex");
			m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
			m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") && ObscuredPrefs.GetBool("IsBonusGameActive");
			// -1 means no bonus symbol, matching the field default.
			m_BonusIconType = !ObscuredPrefs.HasKey("BonusIconType") ? -1 : ObscuredPrefs.GetInt("BonusIconType");
			m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
		}
		else
		{
			// If the tournament mode is turned on, then we rewrite all the values
			var m_CurrentTournament = UserManager.Instance.GetCurrentTournament();
			// Tournament play starts from DefaultCredits and bet index 0, and the bet itself comes
			// from the tournament.
			m_Credits = DefaultCredits;
			m_ActivePayLinesCount = UserManager.Instance.MaxLines;
			m_BetLineIndex = 0;
			m_TournamentBet = m_CurrentTournament.m_Bet;
			m_WinSum = m_CurrentTournament.m_WinSum;
			m_IsBonusGameActive = m_CurrentTournament.m_IsBonusGameActive;
			m_BonusIconType = m_CurrentTournament.m_BonusIconType;
			m_BonusSpinCount = m_CurrentTournament.m_BonusSpinCount;

			m_TournamentGame.LoadPlayerStates(
				m_CurrentTournament.m_ID,
				m_CurrentTournament.m_Score,
				m_CurrentTournament.m_SpinCount,
				m_CurrentTournament.m_TimeLeft);
		}
	}


	// Trying to show ads
	private void TryShowVideoAds()
	{
		// If you just have played a bonus game, then appear video advertising after solving the issue with the prize
		if (m_WasBonusGamePlaing)
		{
			// Cleared first, so one bonus round leads to at most one video, even though Take and
			// the risk close both call this.
			m_WasBonusGamePlaing = false;

			if (m_AdsSystem != null)
				m_AdsSystem.ShowVideo();
		}
	}


	// Method to check whether it is time to click button on the timeout
	private bool IsButtonClickEnabled()
	{
		// A single debounce for all buttons: a click counts only once ButtonDisabledTime (0.3 s)
		// has passed since the last accepted one. An accepted check resets the timer, so a handler
		// must check only once, which is why the Inc/Dec handlers leave the check to the setters
		// they call.
		if (m_ButtonDisabledTimeout < ButtonDisabledTime)
			return false;

		// If yes reset menu
		m_ButtonDisabledTimeout = 0;
		return true;
	}


	// Set tournments win when a score
	private void SetTournamentsWin(int _Win)
	{
		if (m_IsTournamentActive)
			m_TournamentGame.SetWin(_Win);
	}


	// Add score point for a tournament
	private void AddTournamentsScore(int _Score)
	{
		if (m_IsTournamentActive)
			m_TournamentGame.AddScore(_Score);
	}


	// Check tournaments game, spin count and bonus state
	private bool CheckTournamentsGame()
	{
		// If it's a tournaments and not bonus game we should drop tournaments
		if (m_IsTournamentActive && !m_IsBonusGameActive && !m_TournamentGame.CanContinueGame())
		{
			// Auto spin is turned off so auto play stops together with the tournament.
			m_IsAutoSpin = false;
			GameOver();
			return false;
		}
		return true;
	}


	// Call when tournament time is over
	public override void OnTournamentTimeFinushed()
	{
		// Ends the tournament only when no win list is being cycled, the reels are still and no
		// bonus is running. Because the highlight cycle wraps back to 0, the index reaches Count
		// only when the list is empty. Otherwise the end is caught by CheckTournamentsGame from
		// TakeWin, from closing the risk panel or from the next scoring.
		if (m_WonLinesIndex >= m_WonLines.Count && m_SpinedSymbolsCount <= 0 && !m_IsBonusGameActive)
		{
			CheckTournamentsGame();
		}
	}


}
