/*
 * Builds the player's tournament history list. UpdateHistory, run only for Facebook-logged-in
 * users, fetches the player's matches and the server time, classifies each match, and may send
 * further server requests per match. Each match path ends in one call to OnTreatedMatchesRequest,
 * which counts down from the match total and rebuilds the scroll list once every match is handled.
 * Results are sorted newest first and each becomes a history panel. TakePrize reports a prize to
 * the server and, on success, credits it through MenuController.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class TournamentHistoryControllerScript : MonoBehaviour
{
    [HideInInspector]
    public MenuControllerScript MenuController;
    
    public int           HistoryPanelOffsetY = 80;

    public CTournamentHistoryPanel  HistoryPanelBase;

    public ScrollRect               HistoryPage;

    /// <summary>
    /// Converts the second-based tournament times into the milliseconds used by server timestamps.
    /// </summary>
    private int MsecInSec = 1000;

    /// <summary>
    /// Matches still waiting to be handled. When it reaches zero, OnTreatedMatchesRequest rebuilds
    /// the list.
    /// </summary>
    int m_NoTreatedMatchesRequestCount;
    
    /// <summary>
    /// Cleared on each successful response, filled per match, possibly from async callbacks, and
    /// sorted before display.
    /// </summary>
    List<CHistoryData> m_MatchesData = new List<CHistoryData>();
    
    public void TournamentHistoryControllerInit(MenuControllerScript Delegate)
    {
        MenuController = Delegate;

        UpdateHistory();
    }
    
    public void UpdateHistory()
    {
        // Without a Facebook login, nothing is requested and the list is left as it is.
        if (UserManager.Instance.IsFBLoggedIn())
        {
            new LogEventRequest().SetEventKey("USER_MATCH_GET_DATA").Send((response) => {
                if (response.HasErrors)
                    return;
                
                // Cleared only after the error check, so a failed request keeps the previous data.
                // A response missing either key leaves it empty and does not rebuild the panels.
                m_MatchesData.Clear();
                
                GSData ScriptData = response.ScriptData;
                
                if (!ScriptData.ContainsKey("Matches") || !ScriptData.ContainsKey("SrvTime"))
                    return;
                
                // For example, TM_Time 3600 becomes 3,600,000 ms.
                int TournamentTime = UserManager.Instance.GetTournamentTime() * MsecInSec;
                int TournamentConnectTime = UserManager.Instance.GetTournamentConnectTime() * MsecInSec;
                
                long SrvTime = ScriptData.GetLong("SrvTime").Value;
                
                List<GSData> Matches = ScriptData.GetGSDataList("Matches");
                // Set before any callback can fire. With zero matches OnTreatedMatchesRequest
                // never runs, so the old panels stay on screen.
                m_NoTreatedMatchesRequestCount = Matches.Count;
                
                for (int i = 0; i < Matches.Count; i++)
                {
                    GSData MatchData = Matches[i];
                    
                    string ID = MatchData.GetString("ID");
                    string Type = MatchData.GetString("Type");
                    string Date = MatchData.GetString("Date");
                    long StartTime = MatchData.GetLong("StartTime").Value;
                    int EntryCost = MatchData.GetInt("EntryCost").Value;
                    int Place = MatchData.GetInt("Place").Value;
                    int Prize = MatchData.GetInt("Prize").Value;
                    bool IsComplete = MatchData.GetInt("IsComplete").Value == 1;
                    bool IsPrizeGot = MatchData.GetInt("IsPrizeGot").Value == 1;

                    if (IsPrizeGot)
                    {
                        // A prize already taken is listed with no pending time and no take button.
                        m_MatchesData.Add(new CHistoryData(ID, Type, Date, StartTime, EntryCost, Place, Prize, 0, false));
                        OnTreatedMatchesRequest();
                    }
                    else
                    {
                        // Elapsed ms since the match started. Example: elapsed 3,700,000,
                        // TournamentTime 3,600,000 and connect time 300,000 give TotalTime
                        // 3,900,000 and SecondsToEnd = ceil(200,000 / 1000) = 200.
                        long EndTime = SrvTime - StartTime;                        
                        float TotalTime = TournamentTime + TournamentConnectTime;
                        int SecondsToEnd = Mathf.CeilToInt((TotalTime - EndTime) / MsecInSec);
                        
                        if(!IsComplete)
                        {
                            // A match the server still marks as open but whose play time has
                            // passed is treated as complete here, and the server is told; the
                            // reply is ignored.
                            IsComplete = (EndTime > TournamentTime);
                            
                            if (IsComplete)
                            {
                                new LogEventRequest().SetEventKey("USER_MATCH_COMPLETE").SetEventAttribute("ID", ID).Send((SetMatchResponse) => {
                                    // Данные получили - и хорошо
                                });
                            }
                        }
                        
                        if (IsComplete)
                        {
                            // Still inside the connect window: the server's place and prize are
                            // shown with the seconds left, for example 200, and no take button.
                            if (EndTime < TotalTime)
                            {
                                m_MatchesData.Add(new CHistoryData(ID, Type, Date, StartTime, EntryCost, Place, Prize, SecondsToEnd, false));
                                OnTreatedMatchesRequest();

                            }
                            else
                            {
                                // After the window, the players are fetched and the place and
                                // prize are computed on the client.
                                new LogEventRequest().SetEventKey("GET_MATCH_DATA").SetEventAttribute("MatchID", ID).Send((MatchResponse) => {
                                    if (MatchResponse.HasErrors)
                                    {
                                        OnTreatedMatchesRequest();
                                        return;
                                    }
                                    
                                    int PlayerPlace = 0;
                                    int PlayerPrize = 0;
                                    
                                    List<GSData> Players = MatchResponse.ScriptData.GetGSDataList("Players");
                                    
                                    // With no players the result is first place, and the prize
                                    // equals the entry cost.
                                    if (Players.Count == 0)
                                    {
                                        PlayerPlace = 1;
                                        PlayerPrize = EntryCost;
                                    }
                                    else
                                    {
                                        List<CParticipantData> ParticipantsData = new List<CParticipantData>();
                                        
                                        foreach (GSData ParticipantData in Players)
                                        {
                                            ParticipantsData.Add(new CParticipantData(ParticipantData.GetString("PlayerName").ToString(), ParticipantData.GetString("PlayerFBID").ToString(), ParticipantData.GetInt("PlayerScore").Value));
                                        }
                                        
                                        
                                        // Sorted by score, highest first; OrderByDescending is
                                        // stable, so tied players keep the server's order.
                                        ParticipantsData = ParticipantsData.OrderByDescending(x => x.m_Score).ToList();
                                        
                                        // The player is found by Facebook id; if absent, they are
                                        // treated as index 0, first place.
                                        int PlayerIndex = ParticipantsData.FindIndex(x => x.m_FBId == UserManager.Instance.GetFBId());
                                        if (PlayerIndex < 0)
                                        {
                                            PlayerIndex = 0;
                                        }

                                        PlayerPlace = PlayerIndex + 1;
                                        
                                        // Relies on the tournament data stored by
                                        // TournamentControllerScript for this type.
                                        List<float> PrizePool = UserManager.Instance.GetTournamentData(Type).m_PrizePool;
                                        
                                        int PrizePoolCount = PrizePool.Count;
                                        int ParticipantsCount = ParticipantsData.Count;

                                        // Places beyond the prize-pool length win nothing.
                                        if (PlayerPlace > PrizePoolCount)
                                        {
                                            PlayerPrize = 0;
                                        }
                                        else
                                        {
                                            int TotalBets = ParticipantsCount * EntryCost;
                                            float PlacePercent = PrizePool[PlayerIndex];

                                            // With a full field, the place share applies directly:
                                            // 0.5 × (10 × 100) = 500.
                                            if (ParticipantsCount >= PrizePoolCount)
                                            {
                                                PlayerPrize = Mathf.CeilToInt(PlacePercent * TotalBets);
                                            }
                                            else
                                            {
                                                float CurPercent = 0;
                                                // Shares of unfilled places are split evenly among
                                                // the participants. For a pool of [0.5, 0.3, 0.2]
                                                // with 2 players at 100 each, TotalBets is 200 and
                                                // 0.2 / 2 = 0.1 is added, so first place gets
                                                // ceil(0.6 × 200) = 120 and second gets 80.
                                                for (int j = ParticipantsCount; j < PrizePoolCount; j++)
                                                {
                                                    CurPercent += PrizePool[j];
                                                }
                                                
                                                CurPercent = CurPercent / ParticipantsCount;

                                                PlayerPrize = Mathf.CeilToInt((PlacePercent + CurPercent) * TotalBets);
                                            }
                                        }
                                    }
                                    
                                    // TakePrize is sent here only for a zero or negative prize; a
                                    // positive prize is listed with the take button enabled
                                    // instead.
                                    if (PlayerPrize <= 0)
                                    {
                                        TakePrize(ID, PlayerPrize, PlayerPlace);
                                    }
                                    
                                    m_MatchesData.Add(new CHistoryData(ID, Type, Date, StartTime, EntryCost, PlayerPlace, PlayerPrize, 0, PlayerPrize > 0));
                                    OnTreatedMatchesRequest();
                                });
                            }
                        }
                        else
                        {
                            OnTreatedMatchesRequest();
                        }
                    }
                }
            });
        }
    }
    
    /// <summary>
    /// Sends the prize, place and match ID. Credits are added and the lobby notification refreshed
    /// only when the request succeeds and the prize is positive.
    /// </summary>
    public void TakePrize(string _ID, int _PlayerPrize, int _PlayerPlace)
    {
        new LogEventRequest().SetEventKey("USER_MATCH_GIVE_PRIZE").SetEventAttribute("Prize", _PlayerPrize).SetEventAttribute("Place", _PlayerPlace).SetEventAttribute("ID", _ID).Send((SetMatchResponse) => {
            if (!SetMatchResponse.HasErrors)
            {
                if (_PlayerPrize > 0)
                {
                    MenuController.AddCredits(_PlayerPrize, true, true);
                    MenuController.LobbyController.UpdateNotification();
                }
            }
        });
    }
    
    /// <summary>
    /// Each call settles one match. Only the call that brings the counter to zero or below rebuilds
    /// the panels.
    /// </summary>
    void OnTreatedMatchesRequest()
    {
        m_NoTreatedMatchesRequestCount--;
        
        if (m_NoTreatedMatchesRequestCount > 0)
            return;
        
        // Destroy takes effect at the end of the frame, so the child list does not change during
        // this loop.
        foreach (Transform Child in HistoryPage.content)
        {
            if (Child != null)
                Destroy(Child.gameObject);
        }
        
        // Newest matches first, by start time.
        m_MatchesData = m_MatchesData.OrderByDescending(x => x.m_StartTime).ToList();
        int MatchesCount = m_MatchesData.Count;
        
        // Content height fits every panel, for example five matches × 80 = 400.
        HistoryPage.content.sizeDelta = new Vector2(HistoryPage.content.sizeDelta.x, MatchesCount * HistoryPanelOffsetY);
        
        for (int i = 0; i < MatchesCount; i++)
        {
            CHistoryData MatchData = m_MatchesData[i];
            CTournamentHistoryPanel TournamentHistoryPanel = Instantiate(HistoryPanelBase) as CTournamentHistoryPanel;
            // The tournament name comes from stored data for the match type. The pending time,
            // take-button flag and ID are passed with this controller, so the panel can report
            // back to it.
            TournamentHistoryPanel.Init(UserManager.Instance.GetTournamentData(MatchData.m_Type).m_Name, MatchData.m_PendingTime, MatchData.m_Date, MatchData.m_Place, MatchData.m_Prize, (i * HistoryPanelOffsetY), MatchData.m_ShowTakeButton, MatchData.m_ID, HistoryPage.content, this);
        }
    }
}
