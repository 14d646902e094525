using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.Unity;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Holds the player across scenes: connection and log-in, the account's profile, the saved slot
/// state (credits, bet index, win sum), the tuning of the slot being run, the version data, and the
/// tournament configuration with the tournament being played.
/// </summary>
public class UserManager : CSingleton<UserManager>
{
	//*************************************************************
	// Connection and log-in
	public bool InternetExists = false;
	private bool m_IsLoggedIn = false;
	private bool m_NeedFBConnect = false;
	//*************************************************************
	// Profile
	private string m_Name = string.Empty;
	private string m_ID = string.Empty;
	private string m_FBId = string.Empty;
	//*************************************************************
	// Credits and slot state
	public int MinBetAvaibleSlot = 1;
	public int AdsBonusVideoRewardCredits = 500;
	private int m_LinesCount = 0;
	private string m_PreviorsScene = string.Empty;
	//*************************************************************
	// Slot tuning
	public string SlotSceneName = string.Empty;
	public int MaxLines = 15;
	public int SlotSpinRandMin = 10;
	public int SlotSpinRandMax = 15;
	public int SlotChanceGetScatterInBonusGame = 5;
	public bool ShowRealScene = false;
	//*************************************************************
	// Versions
	public string RequiredMinVersion = "0";
	public string RecommendedMinVersion = "0";
	public string SlotUpdateUrl = string.Empty;
	public string ImageUpdateRecommendedUrl = string.Empty;
	public string ImageUpdateRequiredUrl = string.Empty;
	public string UpdateRecommendedText = string.Empty;
	public string UpdateRequiredText = string.Empty;
	//*************************************************************
	// Tournaments
	private int m_TournamentSpunCount = 0;
	private int m_TournamentTime = 0;
	private int m_TournamentConnectTime = 0;
	private int m_TournamentGroupID = 0;
	private Dictionary<string, CTournamentData> m_TournamentsData = new Dictionary<string, CTournamentData>();
	private CCurrentTournamentData m_CurrentTournament = null;
	private string m_CurrentTournamentType = string.Empty;
	private int m_CurrentTournamentEntryCost = 0;
	private int m_CurrentTournamentBet = 0;
	//*************************************************************
	private const string FBAvatarUrl = "https://graph.facebook.com/{0}/picture?width={1}&height={1}";
	//*************************************************************
	public void CheckInternetConnection()
	{
		// This says a network is available, not that a server answers.
		InternetExists = Application.internetReachability != NetworkReachability.NotReachable;
	}
	//*************************************************************
	public void SetLoggedIn(bool _IsLoggedIn)
	{
		m_IsLoggedIn = _IsLoggedIn;
	}
	//*************************************************************
	public bool IsFBLoggedIn()
	{
		// Needs both this class's flag and a live Facebook SDK session.
		return m_IsLoggedIn && FB.IsLoggedIn;
	}
	//*************************************************************
	public void SetNeedFBConnect(bool _NeedFBConnect)
	{
		m_NeedFBConnect = _NeedFBConnect;
	}
	//*************************************************************
	/// <summary>
	/// Reads the signed-in account (name, id, Facebook id) and the tournaments' configuration, which
	/// the lobby's tournament history reads before the tournament list is opened, and reports
	/// whether the account was read.
	/// </summary>
	public void UpdateInformation(Action<bool> _Callback)
	{
		// The callback runs once. It gets false only when the account read fails and true
		// otherwise, even if the tournaments read fails.
		new AccountDetailsRequest().Send((response) => {
			if (response.HasErrors)
			{
				_Callback(false);
				return;
			}

			// Null fields become empty strings, so the getters never return null.
			m_Name = response.DisplayName ?? string.Empty;
			m_ID = response.UserId ?? string.Empty;
			m_FBId = response.ExternalIds.GetString("FB") ?? string.Empty;
			// Asked only after the account read succeeds, so tournament data never arrives without
			// the account.
			new GetPropertyRequest().SetPropertyShortCode("Tournaments").Send((PropertyResponse) => {
				if (!PropertyResponse.HasErrors)
				{
					GSData Tournaments = PropertyResponse.Property;
					// Each key must be present: GetInt gives a nullable int, and .Value throws on
					// a missing key before the callback runs.
					m_TournamentSpunCount = Tournaments.GetInt("TM_SpinCount").Value;
					m_TournamentTime = Tournaments.GetInt("TM_Time").Value;
					m_TournamentConnectTime = Tournaments.GetInt("TM_ConnectTime").Value;
					// Entries are written over the old ones without a clear, so a type no longer
					// listed stays until ClearTournamentData.
					foreach (GSData Tournament in Tournaments.GetGSDataList("TM_List"))
					{
						string Type = Tournament.GetString("ShortCode");
						AddTournamentData(Type, new CTournamentData(Type, Tournament.GetInt("PlayersCount").Value, Tournament.GetFloatList("PrizePoolPercent"), Tournament.GetString("Name"), Tournament.GetString("Description")));
					}
				}
				_Callback(true);
			});
		});
	}
	//*************************************************************
	public string GetName()
	{
		return m_Name;
	}
	//*************************************************************
	public string GetID()
	{
		return m_ID;
	}
	//*************************************************************
	public string GetFBId()
	{
		return m_FBId;
	}
	//*************************************************************
	public void GetFBAvatar(string _FBId, Action<Sprite> _Callback, int _Size = 128)
	{
		StartCoroutine(GetFBAvatarCorotiune(_FBId, _Callback, _Size));
	}
	//*************************************************************
	/// <summary>
	/// Downloads the Facebook picture of that id; calls back with null when there is no id or the
	/// download fails.
	/// </summary>
	public IEnumerator GetFBAvatarCorotiune(string _FBId, Action<Sprite> _Callback, int _Size = 128)
	{
		// Every path calls the callback once; a null or empty id skips the download.
		if (string.IsNullOrEmpty(_FBId))
		{
			_Callback(null);
			yield break;
		}

		// The size fills both width and height, so a square picture is asked for.
		WWW Request = new WWW(string.Format(FBAvatarUrl, _FBId, _Size));
		yield return Request;

		if (!string.IsNullOrEmpty(Request.error))
		{
			_Callback(null);
			yield break;
		}

		Texture2D Avatar = Request.texture;
		// The sprite covers the whole texture, with its pivot at the centre.
		_Callback(Sprite.Create(Avatar, new Rect(0, 0, Avatar.width, Avatar.height), new Vector2(0.5f, 0.5f)));
	}
	//*************************************************************
	/// <summary>
	/// Stores the credits and writes the saved state to disk.
	/// </summary>
	public void SaveUserStates(int _Credits)
	{
		ObscuredPrefs.SetInt("Credits", _Credits);
		ObscuredPrefs.Save();
	}
	//*************************************************************
	public void SetBetIndex(int _BetIndex)
	{
		// Only set, not saved; the value reaches disk with the next ObscuredPrefs.Save, as in
		// SaveUserStates.
		ObscuredPrefs.SetInt("BetIndex", _BetIndex);
	}
	//*************************************************************
	public void SetWinSum(int _WinSum)
	{
		// Like the bet index, this is saved only by a later Save.
		ObscuredPrefs.SetInt("WinSum", _WinSum);
	}
	//*************************************************************
	public void SetLinesCount(int _LinesCount)
	{
		m_LinesCount = _LinesCount;
	}
	//*************************************************************
	/// <summary>
	/// 1234567 gives "1,234,567".
	/// </summary>
	public string FormatCredits(int _Credits)
	{
		// The invariant culture keeps the comma separator on every device locale; -5000 gives
		// "-5,000".
		return _Credits.ToString("N0", CultureInfo.InvariantCulture);
	}
	//*************************************************************
	public void SetPreviorsScene(string _SceneName)
	{
		m_PreviorsScene = _SceneName;
	}
	//*************************************************************
	public void SetTournamentSpunCount(int _SpinCount)
	{
		m_TournamentSpunCount = _SpinCount;
	}
	//*************************************************************
	public int GetTournamentSpunCount()
	{
		return m_TournamentSpunCount;
	}
	//*************************************************************
	public void SetTournamentTime(int _Time)
	{
		m_TournamentTime = _Time;
	}
	//*************************************************************
	public int GetTournamentTime()
	{
		return m_TournamentTime;
	}
	//*************************************************************
	public void SetTournamentConnectTime(int _Time)
	{
		m_TournamentConnectTime = _Time;
	}
	//*************************************************************
	public int GetTournamentConnectTime()
	{
		return m_TournamentConnectTime;
	}
	//*************************************************************
	public void SetTournamentGroupID(int _GroupID)
	{
		m_TournamentGroupID = _GroupID;
	}
	//*************************************************************
	public void ClearTournamentData()
	{
		m_TournamentsData.Clear();
	}
	//*************************************************************
	public void AddTournamentData(string _Type, CTournamentData _Data)
	{
		// The indexer replaces an entry of the same type where Add would throw, so a repeated
		// ShortCode keeps the last one.
		m_TournamentsData[_Type] = _Data;
	}
	//*************************************************************
	/// <summary>
	/// Null for a type the tournament list did not name.
	/// </summary>
	public CTournamentData GetTournamentData(string _Type)
	{
		CTournamentData Data;
		// The null check is needed because TryGetValue throws on a null key.
		return _Type != null && m_TournamentsData.TryGetValue(_Type, out Data) ? Data : null;
	}
	//*************************************************************
	public void SetCurrentTournament(CCurrentTournamentData _Data)
	{
		m_CurrentTournament = _Data;
	}
	//*************************************************************
	public CCurrentTournamentData GetCurrentTournament()
	{
		return m_CurrentTournament;
	}
	//*************************************************************
	public void SetCurrentTournamentType(string _Type)
	{
		m_CurrentTournamentType = _Type;
	}
	//*************************************************************
	public string GetCurrentTournamentType()
	{
		return m_CurrentTournamentType;
	}
	//*************************************************************
	public void SetCurrentTournamentEntryCost(int _EntryCost)
	{
		m_CurrentTournamentEntryCost = _EntryCost;
	}
	//*************************************************************
	public int GetCurrentTournamentEntryCost()
	{
		return m_CurrentTournamentEntryCost;
	}
	//*************************************************************
	public void SetCurrentTournamentBet(int _Bet)
	{
		m_CurrentTournamentBet = _Bet;
	}
	//*************************************************************
	/// <summary>
	/// Counts the player's finished tournaments whose prize is not taken yet, from the backend's
	/// match data; 0 when logged out or when the data can't be had.
	/// </summary>
	public void GetTornamentNotificationsCount(Action<int> _Callback)
	{
		// No request is sent while logged out.
		if (!m_IsLoggedIn)
		{
			_Callback(0);
			return;
		}

		new LogEventRequest().SetEventKey("USER_MATCH_GET_DATA").Send((response) => {
			// An error or a missing Matches list counts as nothing pending.
			if (response.HasErrors || !response.ScriptData.ContainsKey("Matches"))
			{
				_Callback(0);
				return;
			}

			int Count = 0;
			foreach (GSData MatchData in response.ScriptData.GetGSDataList("Matches"))
			{
				// IsPrizeGot is read only for completed matches; a missing flag on a match it
				// reads throws.
				if (MatchData.GetInt("IsComplete").Value == 1 && MatchData.GetInt("IsPrizeGot").Value != 1)
					Count++;
			}
			_Callback(Count);
		});
	}
	//*************************************************************
}
