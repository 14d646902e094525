/*
 * Shows the player's tournament match history and pays out prizes that are due. Start fills the
 * header from UserManager and stored credits, then UpdateHistory asks the GameSparks backend for
 * the user's matches and sorts each into claimed, pending or finished. For finished, unclaimed
 * matches it fetches the match results to work out place and prize. Every match calls
 * OnTreatedMatchesRequest once, either at once or from an asynchronous callback, and the page is
 * rebuilt when that countdown reaches zero. Prizes go through TakePrize, which on success adds
 * credits and animates the counter upward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;

public class CTournamentHistory : MonoBehaviour
{
    AudioSource m_Audio;

    public Image  UserAvatarImage;
    public Text   UserNameText;
    public Text   UserNameTextBg;
    public Text   UserCreditsText;
    /// <summary>
    /// Vertical spacing per history row; the scroll content height is the match count times this
    /// value, e.g. 5 matches × 80 = 400.
    /// </summary>
    public int    HistoryPanelOffsetY = 80;
    public float  ExitTimeout  = 1.0f;
    /// <summary>
    /// Delay in seconds between steps of the credit count-up animation.
    /// </summary>
    public float  GainCreditsTime = 0.05f;
    /// <summary>
    /// The count-up step is ceil(prize / this factor), so a prize climbs in roughly this many
    /// steps.
    /// </summary>
    public float  CreditsDeltaFactor = 10;

    public CTournamentHistoryPanel  HistoryPanelBase;
    public ScrollRect               HistoryPage;

    public AudioClip                BackClose;
    public AudioClip                Take;

    int         m_EntryCost;
    List<CHistoryData>  m_MatchesData = new List<CHistoryData>();
    /// <summary>
    /// Number of matches not yet settled in the current refresh; set to the match count and
    /// decremented by OnTreatedMatchesRequest.
    /// </summary>
    int         m_NoTreatedMatchesRequestCount = 0;
    int         m_Credits = 0;

    /// <summary>
    /// Tournament durations come in seconds and are scaled by this to compare with the server's
    /// millisecond timestamps.
    /// </summary>
    int MsecInSec = 1000;

    void Start()
    {
        // Forces the scene camera to the shared slot display aspect; this requires an object named
        // "MainCamera" with a Camera component.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();

        UserNameText.text   = UserManager.Instance.GetName();
        UserNameTextBg.text = UserManager.Instance.GetName();
        // Credits come from the ObscuredPrefs store; m_Credits is the base that AddCredits later
        // increases.
        m_Credits = ObscuredPrefs.GetInt("Credits");
        SetCreditsText(m_Credits);
        UpdateHistory();

        // The avatar arrives through a callback, and the placeholder sprite is kept unless a
        // sprite comes back.
        UserManager.Instance.GetFBAvatar(UserManager.Instance.GetFBId(),
            (Sprite Avatar) =>
            {
                if (Avatar)
                    UserAvatarImage.sprite = Avatar;
            }, 210);
    }

    public void OnExitButtonCkick()
    {
        m_Audio.PlayOneShot(BackClose);
        // The scene load waits ExitTimeout seconds after the close sound starts; the coroutine
        // runs on this component, so it stops if the object is destroyed first.
        StartCoroutine(DelayAction(ExitTimeout, () => SceneManager.LoadScene("TournamentsMenu")));
    }

    /// <summary>
    /// Coroutine that waits the given seconds of scaled game time and then runs the callback.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    public void UpdateHistory()
    {
        // Only users logged in with Facebook get a history request; otherwise the page is left as
        // it is.
        if (UserManager.Instance.IsFBLoggedIn())
        {
            new LogEventRequest()
                .SetEventKey("USER_MATCH_GET_DATA")
                .Send((response) =>
            {
                if (response.HasErrors)
                    return;

                // The list is cleared only after a successful response, so a failed request leaves
                // the previous data in place.
                m_MatchesData.Clear();

                GSData data = response.ScriptData;
                // Both keys are required, because match timing is measured against the server's
                // current time.
                if (!data.ContainsKey("Matches") || !data.ContainsKey("SrvTime"))
                    return;
                
                // Example: a 300 s tournament with a 10 s connect allowance gives 300000 and 10000
                // ms, so CompleteTime below is 310000 ms.
                int TournamentTime = UserManager.Instance.GetTournamentTime() * MsecInSec;
                int TournamentConnectTime = UserManager.Instance.GetTournamentConnectTime() * MsecInSec;
                long SrvTime = data.GetLong("SrvTime").Value;
                List<GSData> Matches = data.GetGSDataList("Matches");
                // Every branch below must call OnTreatedMatchesRequest exactly once per match, or
                // the page never rebuilds.
                m_NoTreatedMatchesRequestCount = Matches.Count;

                for (int iIter = 0; iIter < Matches.Count; ++iIter)
                {
                    GSData MatchData = Matches[iIter];

                    string ID = MatchData.GetString("ID");
                    string Type = MatchData.GetString("Type");
                    string Date = MatchData.GetString("Date");
                    long StartTime = MatchData.GetLong("StartTime").Value;
                    int EntryCost = MatchData.GetInt("EntryCost").Value;
                    int Place = MatchData.GetInt("Place").Value;
                    int Prize = MatchData.GetInt("Prize").Value;
                    bool IsComplete = MatchData.GetInt("IsComplete").Value == 1;

                    // Prize already got
                    if (MatchData.GetInt("IsPrizeGot").Value == 1)
                    {
                        // A claimed match is listed with its stored place and prize, no remaining
                        // time and a false final flag.
                        m_MatchesData.Add(new CHistoryData(ID, Type, Date, StartTime, EntryCost, Place, Prize, 0, false));
                        OnTreatedMatchesRequest();
                        continue;
                    }

                    // Get match passed time
                    long PassedTime = SrvTime - StartTime;

                    // Get complete time (with ping)
                    long CompleteTime = TournamentTime + TournamentConnectTime;

                    // Get remainig time until complete
                    int BalanceTime = Mathf.CeilToInt((float)(CompleteTime - PassedTime) / MsecInSec);
                    
                    // If match isn't complete, check
                    if (!IsComplete)
                    {
                        // Completion here uses only the tournament time, without the connect
                        // allowance; the server is told about it and the reply is ignored.
                        IsComplete = PassedTime > TournamentTime;

                        // If match is complete, than set complete
                        if (IsComplete)
                            new LogEventRequest()
                                .SetEventKey("USER_MATCH_COMPLETE")
                                .SetEventAttribute("ID", ID)
                                .Send((SetMatchResponse) => { });
                    }                

                    // If match is complete
                    if (IsComplete)
                    {
                        // Check MatchTime
                        if (PassedTime < CompleteTime)
                        {
                            // Finished, but still inside the connect allowance, so results may
                            // still arrive. Example: PassedTime 305500 and CompleteTime 310000
                            // give BalanceTime ceil(4.5) = 5 seconds.
                            m_MatchesData.Add(new CHistoryData(ID, Type, Date, StartTime, EntryCost, Place, Prize, BalanceTime, false));
                            OnTreatedMatchesRequest();
                            continue;
                        }

                        // Get info about match and place
                        new LogEventRequest()
                                .SetEventKey("GET_MATCH_DATA")
                                .SetEventAttribute("MatchID", ID)
                                .Send((MatchResponse) =>
                                    {
                                        // Error - there is no ID and match data
                                        if (MatchResponse.HasErrors)
                                        {
                                            // A failed lookup still counts the match as settled
                                            // but adds no row for it.
                                            OnTreatedMatchesRequest();
                                            return;
                                        }

                                        // Get place & prize data
                                        int Place_ = 0;
                                        int Prize_ = 0;

                                        // No players
                                        List<GSData> PlayersData = MatchResponse.ScriptData.GetGSDataList("Players");
                                        if (PlayersData.Count == 0)
                                        {
                                            // With no recorded players the user is placed first
                                            // and the prize equals the entry cost.
                                            Place_ = 1;
                                            Prize_ = EntryCost;
                                        }
                                        else
                                        {
                                            // Sort players by score
                                            List<CParticipantData> PlayersScore = new List<CParticipantData>();
                                            foreach (var Player in PlayersData)
                                                PlayersScore.Add(new CParticipantData((Player.GetString("PlayerName")).ToString(),
                                                                                        (Player.GetString("PlayerFBID")).ToString(),
                                                                                        Player.GetInt("PlayerScore").Value));
                                            
                                            // Highest score first; LINQ ordering is stable, so
                                            // tied players keep their server order.
                                            PlayersScore = PlayersScore.OrderByDescending(x => x.m_Score).ToList();

                                            // Check place
                                            int PrevPlace = PlayersScore.FindIndex(x => x.m_FBId == UserManager.Instance.GetFBId());

                                            // A user missing from the player list is treated as
                                            // index 0, that is, first place.
                                            if (PrevPlace < 0)
                                                PrevPlace = 0;

                                            Place_ = PrevPlace + 1;

                                            // Check prize
                                            List<float> PrizePool = UserManager.Instance.GetTournamentData(Type).m_PrizePool;
                                            int PrizePoolCount = PrizePool.Count;
                                            int PlayersCount = PlayersScore.Count;

                                            // Places beyond the prize pool length win nothing.
                                            if (Place_ > PrizePoolCount)
                                            {
                                                Prize_ = 0;
                                            }
                                            else
                                            {
                                                // Get entry cost sum
                                                int Bank = PlayersCount * EntryCost;

                                                // Get prize for the place
                                                float PrizeKoef = PrizePool[PrevPlace];

                                                // If number of players >= prize pool - prize place
                                                if (PlayersCount >= PrizePoolCount)
                                                {
                                                    // Example: pool [0.5, 0.3, 0.2], 3 players, entry
                                                    // 100 gives a bank of 300, so first place gets
                                                    // ceil(0.5 × 300) = 150.
                                                    Prize_ = Mathf.CeilToInt(PrizeKoef * Bank);
                                                }
                                                // Else - prize = place prize + avg(remained place prizes)
                                                else
                                                {
                                                    // The shares of unfilled places are summed and split
                                                    // evenly across the players present. Example: pool
                                                    // [0.5, 0.3, 0.2], 2 players, entry 100 gives a bank
                                                    // of 200; first place gets (0.5 + 0.1) × 200 = 120
                                                    // and second gets 80.
                                                    float AdditionalPrize = 0;
                                                    for (int iPlayer = PlayersCount; iPlayer < PrizePoolCount; ++iPlayer)
                                                        AdditionalPrize += PrizePool[iPlayer];
                                                    AdditionalPrize /= PlayersCount;

                                                    Prize_ = Mathf.CeilToInt((PrizeKoef + AdditionalPrize) * Bank);
                                                }
                                            }
                                        }

                                        // A zero prize is reported to the server at once;
                                        // TakePrize adds no credits for it.
                                        if (Prize_ <= 0)
                                            TakePrize(ID, Prize_, Place_);

                                        // The final flag is true only when a positive prize is
                                        // waiting to be taken.
                                        m_MatchesData.Add(new CHistoryData(ID, Type, Date, StartTime, EntryCost, Place_, Prize_, 0, (Prize_ > 0)));
                                        OnTreatedMatchesRequest();
                                    });
                        // Skips the call below, because the result callback settles this match
                        // later.
                        continue;
                    }

                    // A match that is not yet complete is settled without adding a row.
                    OnTreatedMatchesRequest();
                }

            });      
        }
    }

    public void TakePrize(string _ID, int _PlayerPrize, int _PlayerPlace)
    {
        // Reports the claim to the server; credits are added and the take sound plays only when
        // the server returns no errors and the prize is positive.
        new LogEventRequest()
                    .SetEventKey("USER_MATCH_GIVE_PRIZE")
                    .SetEventAttribute("Prize", _PlayerPrize)
                    .SetEventAttribute("Place", _PlayerPlace)
                    .SetEventAttribute("ID", _ID)
                    .Send((SetMatchResponse) =>
                        {
                            if (!SetMatchResponse.HasErrors)
                            {
                                if (_PlayerPrize > 0)
                                {
                                    AddCredits(_PlayerPrize);

                                    m_Audio.PlayOneShot(Take);
                                }
                            }
                        });
    }
    /// <summary>
    /// Runs once per match; the page is cleared and rebuilt only when the outstanding counter falls
    /// to zero, with the newest match first.
    /// </summary>
    private void OnTreatedMatchesRequest()
    {
        // Check is all request returned
        if (--m_NoTreatedMatchesRequestCount > 0)
            return;

        // Clear page
        foreach (Transform Content in HistoryPage.content)
            if (Content != null)
                Destroy(Content.gameObject);

        // Sort by time
        m_MatchesData = m_MatchesData.OrderByDescending(x => x.m_StartTime).ToList();

        // Fill history panels
        HistoryPage.content.sizeDelta = new Vector2(HistoryPage.content.sizeDelta.x, m_MatchesData.Count * HistoryPanelOffsetY);
        for (int iMatch = 0; iMatch < m_MatchesData.Count; ++iMatch)
        {
            CHistoryData MatchData = m_MatchesData[iMatch];
            Instantiate(HistoryPanelBase);
        }
    }

    /// <summary>
    /// Example: with 100 credits and a prize of 55, the total becomes 155 and the step is ceil(55 /
    /// 10) = 6; the new total is saved before the animation finishes.
    /// </summary>
    void AddCredits(int _Credits)
    {
        int LeftCredits = m_Credits;
        m_Credits += _Credits;
        int CreditsDelta = Mathf.CeilToInt(_Credits / CreditsDeltaFactor);

        ShowGainCreditsText(LeftCredits, CreditsDelta);

        UserManager.Instance.SaveUserStates(m_Credits);
    }

    public void SetCreditsText(int _Credits)
    {
        UserCreditsText.text = _Credits.ToString();
    }

    /// <summary>
    /// Shows 100, 106, 112 … 154 one step every GainCreditsTime; the next value, 160, passes
    /// m_Credits, so the final 155 is shown and the recursion stops.
    /// </summary>
    void ShowGainCreditsText(int _IncreaseCredits, int _CreditsDelta)
    {
        if (_IncreaseCredits > m_Credits)
        {
            SetCreditsText(m_Credits);
            return;
        }

        SetCreditsText(_IncreaseCredits);

        StartCoroutine(DelayAction(GainCreditsTime, () => ShowGainCreditsText(_IncreaseCredits + _CreditsDelta, _CreditsDelta)));
    }
}
