/*
 * Runs the main lobby menu. On Start it prepares ads and the update check, shows the stored credit
 * count, initialises the slots, credits, leaderboard and debug controllers, and opens the slots
 * panel. Tab buttons go through SetActivePanel, which switches panel roots and highlight marks by
 * index. Credits are read from ObscuredPrefs under "Credits", and AddCredits, the tournament entry
 * and ad rewards pass each new total to UserManager. Slot launches copy spin settings from
 * ObscuredPrefs into UserManager before loading the asset-bundle loading scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using CodeStage.AntiCheat.ObscuredTypes;

using GameSparks;
using GameSparks.Api;
using GameSparks.Core;
using GameSparks.Platforms.DesktopPC;

using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using ZalsaNia;

using CurvedUI;

public class MenuControllerScript : MonoBehaviour
{
	public bool ShowDebugPanel = true;

	public CLobby LobbyController;

	public Button SlotsButton = null;
	public Button LeaderboardButton = null;
	public Button TournamentsHistoryButton = null;
	public Button DebugButton = null;
	public GameObject AvatarObject = null;
	public Button LoginFacebookButton = null;

	public Transform SlotsRootObject = null;
	public Transform LeaderboardRootObject = null;
	public Transform TournamentsHistoryRootObject = null;
	public Transform TournamentSelectRootObject = null;
	public Transform NeedLoginFacebookRootObject = null;
	public Transform NeedInternelConnectionPanel = null;

	//Debug parameters
	public Transform DebugRootObject = null;
	public BuildPreviewImageScript SlotsController = null;
	public CLeaderboard LeaderboardController = null;
	public TournamentHistoryControllerScript TournamentHistoryController = null;
	public TournamentControllerScript TournamentSelectController = null;
	public MoreCreditsControllerScript MoreCreditsController = null;
	public AnimationScore AnimationCredits = null;
	public UpdateControllerScript UpdateController = null;

	public DebugControllerScript DebugController = null;

	// Main menu buttons.
	public Button PlayButton = null;
	public Button TournamentPlayButton = null;

	// Facebook profile info.
	public Image AvatarImage = null;
	public Text AvatarText = null;

    public Image SlotsMarkImage = null;
    public Image LeaderboardMarkImage = null;
    public Image TournamentsHistoryMarkImage = null;
    public Image DebugMarkImage = null;

    public AudioClip SoundButtonClick = null;
	public AudioClip SoundMoney = null;

	public CurvedUISettings UISettings = null;
	public Camera MainCamera = null;

	//Lights and panels
	public GameObject DarkPanel = null;
    //The message panel, showing when player have no money to play the slot
	public Image PanelMessage = null;

	private void Start()
	{
		//Init the curved canvas and setup the ads
		SetCurvedCanvas();

		MenuControllerStart();
	}

    private void SetCurvedCanvas()
    {
        if (Ads.Instance != null) {
            Ads.Instance.Banner.IsTablet();
        }

        UpdateController.InitUpdateController(this);
    }


    /// <summary>
    /// CheckInternetConnection is called before InternetExists is read below. Every controller
    /// receives this menu before SetActivePanel(0) touches its panel.
    /// </summary>
    public void MenuControllerStart()
	{
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 10;

		LastShowPanelIndex = -1;

		// With Value 0, no animation and NeedSave false, this call only puts the stored credit
		// count on AnimationCredits and saves nothing.
		AddCredits(0, false, false);

		UserManager.Instance.CheckInternetConnection();

		UserManager.Instance.SaveUserStates(ObscuredPrefs.GetInt("Credits"));

		//Show debug panel, if needed
		DebugButton.gameObject.SetActive(ShowDebugPanel);

		//If there is no internet connection, hide the alements
		if (!UserManager.Instance.InternetExists)
		{
			// Offline, the Facebook login button is hidden and the avatar block is shown in its
			// place.
			LoginFacebookButton.gameObject.SetActive(false);
			AvatarObject.SetActive(true);
		}

		//Init slots banners
		SlotsController.InitBuildPreviewImage(this);

		//Load and instal slots games (select the slot lock its taken by the player)
		SlotsController.LoadLocalGameData();

		//Init more credits controller
		MoreCreditsController.InitMoreCreditsController(this);

		LeaderboardController.InitLeaderboardController(this);

		//show slots scroll and hide buttons
		SetActivePanel(0);

		//Play click sound
		OnSlotClick(null, null);
		
		//Refresh Facebook avatar, if player is loged in
		RefreshFacebookAvatar();


		//Init debug controller
		DebugController.DebugControllerInit(this);

		//Hide panel without ads to buy
		PanelMessage.gameObject.SetActive(false);

		// This is registered only when an Ads instance exists, and OnDisable stops it under the
		// same check.
		if (Ads.Instance != null)
		Ads.Instance.Rewards.StartRewardDetection ((double Value) => 
		{
			//Play sound and add credits from 3D ad
			AudioSource.PlayClipAtPoint(SoundMoney, transform.position);

			// The reward arrives as a double, and the cast truncates it, so 12.7 adds 12 credits,
			// animated and saved.
			AddCredits((int)Value, true, true);
		});

        UpdateController.CheckVersion();
    }

	void OnDisable()
	{
        if (Ads.Instance != null)
		    Ads.Instance.Rewards.StopRewardDetection();
	}

	//Show buttons index panel
	public void SlotsButtonPressed()
	{
		SetActivePanel(0);
	}
	public void LeaderboardButtonPressed()
	{
		SetActivePanel(1);
	}
	public void TournamentsHistoryButtonPressed()
	{
		SetActivePanel(2);
	}
	public void TournamentSelectButtonPressed()
	{
		SetActivePanel(3);
	}
	public void DebugButtonPressed()
	{
		SetActivePanel(DEBUG_PANEL_INDEX);
	}
	public void FavoritesButtonPressed()
	{
		SetActivePanel(4);
	}

	/// <summary>
	/// Records the index, then switches the slots, leaderboard and debug roots and the four marks
	/// so that only those matching the index stay on. The tournament roots are not toggled here,
	/// and indices 2 and 3 call their controllers' build methods instead. Index 4 turns every root
	/// and mark in this method off.
	/// </summary>
	private void SetActivePanel(int IndexPanel)
	{
		LastShowPanelIndex = IndexPanel;

		//Sets panels and dark overlays
		SlotsRootObject.gameObject.SetActive(IndexPanel == 0);
		// The leaderboard root needs a connection, but its mark still lights when offline.
		LeaderboardRootObject.gameObject.SetActive(IndexPanel == 1 && UserManager.Instance.InternetExists);
		DebugRootObject.gameObject.SetActive(IndexPanel == DEBUG_PANEL_INDEX);

		//Sets buttons overlays
		SlotsMarkImage.gameObject.SetActive(IndexPanel == 0);
		LeaderboardMarkImage.gameObject.SetActive(IndexPanel == 1);
		TournamentsHistoryMarkImage.gameObject.SetActive(IndexPanel == 2);
		DebugMarkImage.gameObject.SetActive(IndexPanel == DEBUG_PANEL_INDEX);

		//If there is no internet connection, hide the alements
		if (IndexPanel == 0 && !UserManager.Instance.InternetExists)
		{
			// This method only ever shows this panel and never hides it.
			NeedInternelConnectionPanel.gameObject.SetActive(true);
		}

		//Build leaderboard
		if (IndexPanel == 1)
		{
			LeaderboardController.LeaderboardBuild();
		}

		//Active tournament panel
		if (IndexPanel == 2)
		{
			TournamentHistoryController.TournamentHistoryControllerInit(this);
		}

		if (IndexPanel == 3)
		{
			TournamentSelectController.BuildTournaments(this);
		}
	}
	/// <summary>
	/// The parameters are unused and the click sound is the only effect, which is why
	/// MenuControllerStart can pass nulls.
	/// </summary>
	public void OnSlotClick(PreviewImageScript PreviewImage,SlotStoreFileMibevel SlotInfo)
	{
		PlaySoundButtonClick();
	}

	#region Facebook teamplate

	

	/// <summary>
	/// The name is set at once. m_CanShowStartAppAds stays false during the avatar fetch and
	/// returns to true in the callback whether or not a sprite arrives, and a null sprite keeps the
	/// current image.
	/// </summary>
	public void RefreshFacebookAvatar()
	{
		LobbyController.m_CanShowStartAppAds = false;
		AvatarText.text = UserManager.Instance.GetName();
		UserManager.Instance.GetFBAvatar(UserManager.Instance.GetFBId(), (Avatar) => {
			if (Avatar)
			{
				AvatarImage.sprite = Avatar;
			}
			LobbyController.m_CanShowStartAppAds = true;
		},210);
	}
	#endregion

	#region Credits teamplate

	/// <summary>
	/// Adds Value to the stored credits, so 1000 stored with Value 250 displays 1250. This method
	/// writes nothing to ObscuredPrefs itself and passes the total to SaveUserStates only when
	/// NeedSave is true.
	/// </summary>
	public void AddCredits(int Value, bool WithAnimation, bool NeedSave = true)
	{
		//Change the credits variable
		int CurCredits = ObscuredPrefs.GetInt("Credits");
		CurCredits += Value;

		if(NeedSave)
			UserManager.Instance.SaveUserStates(CurCredits);

		//Change slider value
		AnimationCredits.SetScore(CurCredits, WithAnimation);
	}

	#endregion

	#region Playslot teamplate
	/// <summary>
	/// Below MinBetAvaibleSlot it shows the no-money panel and returns with m_CanShowStartAppAds
	/// still false, and HidePanelButtonPressed sets the flag back.
	/// </summary>
	public void RunSlot()
	{
		LobbyController.m_CanShowStartAppAds = false;

		if (ObscuredPrefs.GetInt("Credits") < UserManager.Instance.MinBetAvaibleSlot)
		{
			ShowPanelMessage();
			return;
		}

		ObscuredPrefs.SetBool("IsTournamentActive", false);
		ObscuredPrefs.Save();

		//Save parameters
		UserManager.Instance.SlotSpinRandMin = ObscuredPrefs.GetInt("SpinRandMin");
		UserManager.Instance.SlotSpinRandMax = ObscuredPrefs.GetInt("SpinRandMax");
		UserManager.Instance.MaxLines = ObscuredPrefs.GetInt("MaxLines");
		UserManager.Instance.SlotChanceGetScatterInBonusGame = ObscuredPrefs.GetInt("ChanceScatterInBonus");

		// The spin range, line count and scatter chance are copied into UserManager above, before
		// this scene load.
		SceneManager.LoadScene("LoadingAssetBundleScene");
    }

	/// <summary>
	/// A new entry needs at least the minimum bet and the entry cost. For example, 500 credits with
	/// a cost of 200 and a bet of 50 passes the check and saves 300. A replay skips both the check
	/// and the charge and saves the credits unchanged.
	/// </summary>
	public void RunSlotInTournament(bool IsReplay)
	{
		LobbyController.m_CanShowStartAppAds = false;
		int CurCredits = ObscuredPrefs.GetInt("Credits");

		if (!IsReplay)
		{
			if (CurCredits < UserManager.Instance.MinBetAvaibleSlot || CurCredits < UserManager.Instance.GetCurrentTournamentEntryCost())
			{
				ShowPanelMessage();
				return;
			}
		}

		if (!IsReplay)
		{
			CurCredits -= UserManager.Instance.GetCurrentTournamentEntryCost();
			if (CurCredits < 0)
				CurCredits = 0;
		}
		UserManager.Instance.SaveUserStates(CurCredits);

		ObscuredPrefs.SetBool("IsTournamentActive", true);
		ObscuredPrefs.Save();

		//Save parameters
		UserManager.Instance.SlotSpinRandMin = ObscuredPrefs.GetInt("SpinRandMin");
		UserManager.Instance.SlotSpinRandMax = ObscuredPrefs.GetInt("SpinRandMax");
		UserManager.Instance.MaxLines = ObscuredPrefs.GetInt("MaxLines");
		UserManager.Instance.SlotChanceGetScatterInBonusGame = ObscuredPrefs.GetInt("ChanceScatterInBonus");

		SceneManager.LoadScene("LoadingAssetBundleScene");
    }

    public void UnlockSlot()
	{
	}

	#endregion

	#region Buttons pressed

	public void PlaySoundButtonClick()
	{
		AudioSource.PlayClipAtPoint(SoundButtonClick, transform.position);
	}

	/// <summary>
	/// Shows DarkPanel and holds the ad flag false while CallFBInit runs with NeedInit true. The
	/// callback undoes both, and only a successful login reloads the Loading scene.
	/// </summary>
	public void LoginToFacebookPressed()
	{
		LobbyController.m_CanShowStartAppAds = false;
		DarkPanel.SetActive(true);
		LobbyController.m_LoginManager.CallFBInit((bool IsFBLoggedIn) => {
			LobbyController.m_CanShowStartAppAds = true;
			DarkPanel.SetActive(false);
			if (IsFBLoggedIn)
			{
				SceneManager.LoadScene("Loading");
			}
		},true);
	}


	public void InetTryAgainButtonPressed()
	{
		SceneManager.LoadScene("Loading");
	}
	#endregion

	#region Not enough money message
	public void ShowPanelMessage()
	{
		PanelMessage.gameObject.SetActive(true);
	}

	/// <summary>
	/// Restores the ad flag that RunSlot and RunSlotInTournament clear before showing this panel.
	/// </summary>
	public void HidePanelButtonPressed()
	{
		LobbyController.m_CanShowStartAppAds = true;
		PanelMessage.gameObject.SetActive(false);
	}
	#endregion

	/// <summary>
	/// This value lies outside the tab indices 0–4, so no tab button selects the debug panel.
	/// </summary>
	const int DEBUG_PANEL_INDEX = 100;

	/// <summary>
	/// -1 means no panel has been shown yet.
	/// </summary>
	[HideInInspector]
	public int LastShowPanelIndex = -1;
}
