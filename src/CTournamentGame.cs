/*
 * Runs one timed, spin-limited tournament round on a slot machine and syncs it through GameSparks
 * LogEventRequest events. The expected order is Init, optionally LoadPlayerStates, then StartGame.
 * With no match ID, StartGame registers a placeholder "Single_" match and asks for matchmaking
 * until a match is found. When a match-found message arrives, the placeholder is swapped for the
 * server's match. Score changes, spins and a periodic timer call UpdateMatchData. That method
 * shows only the local player for placeholder matches, and otherwise sends the score and rebuilds
 * the leaderboard from the reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using GameSparks.Core;
using System;
using GameSparks.Api.Messages;


public class CTournamentGame : MonoBehaviour {

    public int SpinCount = 10;

    public int DurationTime = 300;// seconds
    public int UpdateMatchTime = 60;// seconds
    private int CreateMatchPeriod = 60;// seconds

    public Text ScoreText;
    public Text TimeLeftText;
    public Text SpinLeftText;
    public Text WinText;
    public GameObject ParticipiantsUI;
    public GameObject BottomUI;

    /// <summary>
    /// Replaced in Init by the entry cost stored in UserManager.
    /// </summary>
    private int m_EntryCost = 100;

    public List<CTournamentParticipantUI> ParticipantsUI;
    List<CParticipantData> m_ParticipantsData;
    /// <summary>
    /// Prefix for placeholder match IDs; UpdateMatchData treats any ID containing it as a
    /// local-only match.
    /// </summary>
    string SingleMatchKey = "Single_";

    private CSlotMachineBase m_SlotMachine;
    int m_Score;
    bool m_IsActive;

    string m_MatchID;
    int m_SpinLeft;
    float m_TimeLeft;
    float m_UpdateDataTime;
    string m_TournamentType;

    public void Init(CSlotMachineBase _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_ParticipantsData = new List<CParticipantData>();

        m_EntryCost = UserManager.Instance.GetCurrentTournamentEntryCost();
        m_TournamentType = UserManager.Instance.GetCurrentTournamentType();
    }

    public void SavePlayerStates(int _WinSum, bool _IsBonusGameActive, int _BonusIconType, int _BonusSpinCount)
    {
        // The bonus flag is sent as 1 or -1, not as a boolean; the reply is ignored.
        new LogEventRequest().SetEventKey("USER_MATCH_SET_DATA")
            .SetEventAttribute("SpinCount", m_SpinLeft)
            .SetEventAttribute("Score", m_Score)
            .SetEventAttribute("WinSum", _WinSum)
            .SetEventAttribute("IsBonusGameActive", _IsBonusGameActive ? 1 : -1)
            .SetEventAttribute("BonusIconType", _BonusIconType)
            .SetEventAttribute("BonusSpinCount", _BonusSpinCount)
            .SetEventAttribute("ID", m_MatchID)
            .Send((SetMatchResponse) => {});
    }

    public void LoadPlayerStates(string _MatchID, int _Score, int _SpinLeft, float _TimeLeft)
    {
        m_MatchID = _MatchID;

        m_Score = _Score;
        m_SpinLeft = _SpinLeft;
        m_TimeLeft = _TimeLeft;

        ScoreText.text = m_Score.ToString();
        SpinLeftText.text = m_SpinLeft.ToString();
        SetTimeText(m_TimeLeft);
    }

    public void StartGame()
    {
        m_IsActive = true;
        ParticipiantsUI.SetActive(true);

        // The bottom UI is shown without animation unless a bonus game is running.
        if (!m_SlotMachine.IsBonusGameActive())
        {
            SetUIVisible(true, false);
        }

        // A loaded match ID skips registration and matchmaking and resumes that match.
        if (m_MatchID == null || m_MatchID == string.Empty)
        {
            // Builds the placeholder ID from the current game time, for example "Single_12.5".
            m_MatchID = SingleMatchKey + Time.time;
            SendAddMatchReguest(m_MatchID);

            // When a match is found, the placeholder registration is deleted and the server's
            // match ID is adopted and registered in its place.
            MatchFoundMessage.Listener = (message) =>
            {
                SendDeleteMatchReguest(m_MatchID);
                m_MatchID = message.MatchId;
                SendAddMatchReguest(m_MatchID);
            };

            CreateMatch();
        }
    }

    public void CreateMatch()
    {
        new LogEventRequest().SetEventKey("CREATE_MATCH")
                .SetEventAttribute("MatchShortCode", m_TournamentType)
                .SetEventAttribute("Skill", m_EntryCost)
                .Send((MatchResponse) =>
                {
                    // Retries after CreateMatchPeriod seconds on an error or when no match was
                    // found; once one is found, the new ID arrives through the listener set in
                    // StartGame.
                    if (MatchResponse.HasErrors ||
                        !MatchResponse.ScriptData.GetBoolean("IsMatchFound").Value)
                    {
                        StartCoroutine(DelayAction(CreateMatchPeriod, () => {
                            CreateMatch();
                        }));
                    }
                });
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the retry delay follows Time.timeScale.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    public void SetUIVisible(bool _IsVisible, bool _WithAnimation)
    {
        if (_WithAnimation)
        {
            // With animation the BottomUI stays active and its animator plays the show or hide
            // state; without animation the object itself is toggled.
            if (_IsVisible)
            {
                BottomUI.GetComponent<Animator>().PlayInFixedTime("BonusBottomUIAnimVisible");
            }
            else
            {
                BottomUI.GetComponent<Animator>().PlayInFixedTime("BonusBottomUIAnimInvisible");
            }
        }
        else
        {
            BottomUI.SetActive(_IsVisible);   
        }
    }

    public void AddScore(int _Score)
    {
        m_Score += _Score;
        ScoreText.text = m_Score.ToString();
        // Every score change is pushed right away instead of waiting for the periodic update.
        UpdateMatchData();
    }

    public void SetWin(int _Win)
    {
        WinText.text = _Win.ToString();
    }

    public int GetScore()
    {
        return m_Score;
    }

    public int GetSpinCount()
    {
        return m_SpinLeft;
    }

    public float GetTime()
    {
        return m_TimeLeft;
    }

    public void Spin()
    {
        // The counter can go below zero, but the text stops updating at 0.
        m_SpinLeft -= 1;
        if (m_SpinLeft >= 0)
        {
            SpinLeftText.text = m_SpinLeft.ToString();
        }
        UpdateMatchData();
    }

    /// <summary>
    /// The round continues only while both spins and time remain.
    /// </summary>
    public bool CanContinueGame()
    {
        return m_SpinLeft > 0 && m_TimeLeft > 0f;
    }

    void Update()
    {
        // The timer pauses while a bonus game runs.
        if (m_IsActive && !m_SlotMachine.IsBonusGameActive())
        {
            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft >= 0f)
            {
                SetTimeText(m_TimeLeft);
            }

            // OnTournamentTimeFinushed is called every frame while time is at or below zero, until
            // something clears m_IsActive, for example GameOver.
            if (m_TimeLeft <= 0f) m_SlotMachine.OnTournamentTimeFinushed();

            m_UpdateDataTime += Time.deltaTime;
            // UpdateMatchData resets m_UpdateDataTime, which makes this a repeating interval.
            if (m_UpdateDataTime >= UpdateMatchTime)
            {
                UpdateMatchData();
            }
        }
    }

    /// <summary>
    /// Sorts participants by score, descending, and fills the slots in rank order. When there are
    /// more participants than slots and the player ranks beyond the next-to-last slot, the lower
    /// half of the slots shows a window around the player. For example, with 6 slots and 10
    /// participants, a player at index 7 fills slots 3 to 5 with indexes 6 to 8, and a player at
    /// the last index 9 gets indexes 7 to 9.
    /// </summary>
    void UpdateParticipantsData()
    {
        m_ParticipantsData = m_ParticipantsData.OrderByDescending(x => x.m_Score).ToList();

        int participantsCount = ParticipantsUI.Count;
        int halfCount = participantsCount / 2;
        int currentParticipantIndex;
        for (int i = 0; i < participantsCount; i++)
        {
            if (i >= m_ParticipantsData.Count)
            {
                ParticipantsUI[i].gameObject.SetActive(false);
                continue;
            }
            ParticipantsUI[i].gameObject.SetActive(true);
            ParticipantsUI[i].SetData(i + 1, m_ParticipantsData[i].m_Name, m_ParticipantsData[i].m_FBId, m_ParticipantsData[i].m_Score);
        }

        // The player is found by FB id; if the player is absent the index is -1 and the window is
        // skipped.
        currentParticipantIndex = m_ParticipantsData.FindIndex(x => x.m_FBId == UserManager.Instance.GetFBId());
        if (m_ParticipantsData.Count > participantsCount && currentParticipantIndex > participantsCount - 2)
        {
            int shift = 1;
            if(currentParticipantIndex == m_ParticipantsData.Count - 1)
            {
                shift = 2;
            }
            for (int i = 0; i < participantsCount - halfCount; i++)
            {
                int currentDataIndex = currentParticipantIndex + i - shift;

                ParticipantsUI[i + halfCount].gameObject.SetActive(true);
                ParticipantsUI[i + halfCount].SetData(currentDataIndex + 1, m_ParticipantsData[currentDataIndex].m_Name, m_ParticipantsData[currentDataIndex].m_FBId, m_ParticipantsData[currentDataIndex].m_Score);
            }
        }
    }

    void UpdateMatchData()
    {
        // The timer resets before the request, so a failed request still waits a full interval
        // before the next one.
        m_UpdateDataTime = 0;

        // Null or placeholder matches build a one-row leaderboard locally without contacting the
        // server.
        if (m_MatchID == null || m_MatchID.Contains(SingleMatchKey))
        {
            m_ParticipantsData.Clear();
            m_ParticipantsData.Add(new CParticipantData(UserManager.Instance.GetName(), UserManager.Instance.GetFBId(), m_Score));
            UpdateParticipantsData();
        }
        else new LogEventRequest().SetEventKey("SET_MATCH_DATA")
            .SetEventAttribute("PlayerFBID", UserManager.Instance.GetFBId())
            .SetEventAttribute("PlayerName", UserManager.Instance.GetName())
            .SetEventAttribute("PlayerScore", m_Score)
            .SetEventAttribute("EntryCost", m_EntryCost)
            .SetEventAttribute("MatchID", m_MatchID)
            .SetEventAttribute("MatchType", m_TournamentType)
            .Send((response) => {
                if (response.HasErrors)
                {
                    // On error the previous leaderboard is kept.
                    return;
                }
                m_ParticipantsData.Clear();
                foreach (var item in response.ScriptData.GetGSDataList("Players"))
                {
                    m_ParticipantsData.Add(new CParticipantData(item.GetString("PlayerName").ToString(), item.GetString("PlayerFBID").ToString(),item.GetInt("PlayerScore").Value));
                }

                UpdateParticipantsData();
            });
    }

    void SetTimeText(float _Time)
    {
        // Same mm:ss format as the list entry; minutes are not capped at 59.
        string strMinutes = Mathf.Floor(_Time / 60.0f).ToString("00");
        string strSeconds = Mathf.Floor(_Time % 60.0f).ToString("00");

        TimeLeftText.text = strMinutes + ":" + strSeconds;
    }

    public void GameOver()
    {
        // Reports the match as complete and stops the countdown; the reply is ignored.
        new LogEventRequest().SetEventKey("USER_MATCH_COMPLETE")
                .SetEventAttribute("ID", m_MatchID)
                .Send((SetMatchResponse) =>
                {
                });
        m_IsActive = false;
    }

    void SendAddMatchReguest(string _MatchID)
    {
        // A null ID sends nothing.
        if(_MatchID != null)
        new LogEventRequest().SetEventKey("USER_MATCH_ADD")
                    .SetEventAttribute("ID", _MatchID)
                    .SetEventAttribute("Type", m_TournamentType)
                    .SetEventAttribute("EntryCost", m_EntryCost)
                    .Send((response) =>
                    {
                        // Whether or not the reply has errors, the leaderboard is refreshed and
                        // the slot machine is asked to save the player's state.
                        UpdateMatchData();
                        m_SlotMachine.SavePlayerStates();
                    });
    }

    void SendDeleteMatchReguest(string _MatchID)
    {
        if(_MatchID != null)
            new LogEventRequest().SetEventKey("USER_MATCH_DELETE")
                    .SetEventAttribute("ID", _MatchID)
                    .Send((response) =>
                    {
                    });
    }
}
