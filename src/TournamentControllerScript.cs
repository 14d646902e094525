/*
 * Builds the tournament lobby from server data. BuildTournaments fetches the shared "Tournaments"
 * property, stores general timing and per-tournament data in UserManager, and keeps the entry-cost
 * and tournament lists in fields. SelectTournamentGroupByIndex then asks the server for the
 * player's unfinished matches and creates one tournament button per entry cost, merging in any
 * saved match state. Only the first and last buttons go to the visible parent, and they are shown
 * one at a time by the high and low panel methods, which need both buttons to exist.
 * InfoButtonPressed lists prize panels for the current tournament.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameSparks.Core;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class TournamentControllerScript : MonoBehaviour
{
    [HideInInspector]
    public MenuControllerScript MenuController;
    
    public int TournamentButtonOffsetY  = 80;
    /// <summary>
    /// Vertical step between prize panels; the prize content height is the panel count times this
    /// value.
    /// </summary>
    public int PrizePoolPanelOffsetY    = 80;

    public RectTransform            TournamentVisibleListParent;
    /// <summary>
    /// Buttons for middle entry costs go here, while the first and last go to
    /// TournamentVisibleListParent.
    /// </summary>
    public RectTransform            TournamentListParent;
    public CTournamentButton        TournamentPlayPlankBase;
    public CPrizePoolPanel          PrizePoolPanelBase;
    public Text                     ToutnamentInfoText;

    public ScrollRect               PrizePoolPage;
    
    public GameObject               ButtonTournamentHighOn;
    public GameObject               ButtonTournamentHighOff;
    
    public GameObject               ButtonTournamentLowOn;
    public GameObject               ButtonTournamentLowOff;

    /// <summary>
    /// Both lists come from the same property response and are read later by
    /// SelectTournamentGroupByIndex, so BuildTournaments must have succeeded first.
    /// </summary>
    List<GSData> m_EntryCosts;
    List<GSData> m_TournamentsData;

    /// <summary>
    /// Read once per build and passed to every button, so it is not refreshed until
    /// BuildTournaments runs again.
    /// </summary>
    int m_Credits;
    
    public GameObject  TornamentBackEmpty;
    
    public void BuildTournaments(MenuControllerScript Delegate)
    {
        // This placeholder stays visible until the lost-time response arrives, so it also stays up
        // if the property request fails or the group is inactive.
        TornamentBackEmpty.gameObject.SetActive(true);

        MenuController = Delegate;
        
        // Old buttons and prize panels are removed before any request is sent, so a rebuild never
        // stacks new buttons on top of old ones.
        ClearTournamentContent();
        ClearPriceContent();

        m_Credits = ObscuredPrefs.GetInt("Credits");

        new GetPropertyRequest().SetPropertyShortCode("Tournaments").Send((PropertyResponse) => {
            if (!PropertyResponse.HasErrors)
            {
                GSData ResponseData = PropertyResponse.Property;
                
                // Общие данные турнира
                
                UserManager.Instance.SetTournamentSpunCount(ResponseData.GetInt("TM_SpinCount").Value);
                // The history controller multiplies both times by 1000 to compare them with
                // millisecond server time, so these values are in seconds.
                UserManager.Instance.SetTournamentTime(ResponseData.GetInt("TM_Time").Value);
                UserManager.Instance.SetTournamentConnectTime(ResponseData.GetInt("TM_ConnectTime").Value);
                
                // Стоимости входа в турнир
                
                m_EntryCosts = ResponseData.GetGSDataList("TM_EntryCosts");
                
                // Данные конкретных турниров
                
                m_TournamentsData = ResponseData.GetGSDataList("TM_List");
                
                // Stored tournament data is cleared and then re-added from TM_List, keyed by each
                // entry's ShortCode.
                UserManager.Instance.ClearTournamentData();
                
                for (int i = 0; i < m_TournamentsData.Count; i++)
                {
                    GSData IteratorData = m_TournamentsData[i];
                    
                    bool Active = m_TournamentsData[i].GetBoolean("Active").Value;
                    string Type = IteratorData.GetString("ShortCode");
                    int PlayersCount = IteratorData.GetInt("PlayersCount").Value;
                    string Name = IteratorData.GetString("Name");
                    string Description = IteratorData.GetString("Description");

                    // InfoButtonPressed and the history controller later read m_PlayersCount,
                    // m_PrizePool and m_Name from this object by its type.
                    CTournamentData Data = new CTournamentData(Type, PlayersCount, IteratorData.GetFloatList("PrizePoolPercent"), Name, Description);
                    UserManager.Instance.AddTournamentData(Type, Data);
                }
                
                // Only the first group is selected here, and the list must hold at least one
                // entry.
                SelectTournamentGroupByIndex(0);
            }
        });
    }
    
    void SelectTournamentGroupByIndex(int _Index)
    {
        UserManager.Instance.SetTournamentGroupID(_Index);
        
        // _Index must be below the TM_List count.
        GSData IteratorData = m_TournamentsData[_Index];
        
        bool GroupActive = IteratorData.GetBoolean("Active").Value;
        
        if (GroupActive)
        {
            string Type = IteratorData.GetString("ShortCode");
            int PlayersCount = IteratorData.GetInt("PlayersCount").Value;
            string Name = IteratorData.GetString("Name");
            string Description = IteratorData.GetString("Description");
            
            ToutnamentInfoText.text = Description;
            
            // The server returns the player's unfinished matches for this tournament type, and
            // they are matched to entry costs below.
            new LogEventRequest().SetEventKey("USER_MATCH_GET_LOST_TIME").SetEventAttribute("Type", Type).Send((LostTimeResponse) => {
                if (LostTimeResponse.HasErrors)
                {
                    // On error the placeholder is hidden but no buttons are made, so LowButton and
                    // HoghButton stay unset.
                    TornamentBackEmpty.SetActive(false);
                    return;
                }
                
                List<GSData> MatchesLostTime = LostTimeResponse.ScriptData.GetGSDataList("MatchesLostTime");
                
                // One button is made per entry cost whether or not it is active; the Active flag
                // is passed to Init.
                for (int j = 0; j < m_EntryCosts.Count; j++)
                {
                    GSData IteratorCost = m_EntryCosts[j];
                    string MatchID = null;

                    int Cost = IteratorCost.GetInt("Cost").Value;
                    int Bet = IteratorCost.GetInt("Bet").Value;
                    
                    bool Active = IteratorCost.GetBoolean("Active").Value;
                    
                    int SpinCount = UserManager.Instance.GetTournamentSpunCount();
                    float TimeLeft = 0;
                    int Score = 0;
                    int WinSum = 0;
                    bool IsBonusGameActive = false;
                    int BonusIconType = -1;
                    int BonusSpinCount = 0;

                    // The first saved match whose EntryCost equals this cost supplies the resume
                    // state. Without one, MatchID stays null, SpinCount is the tournament default,
                    // and BonusIconType is -1.
                    foreach (GSData MatchLostTime in MatchesLostTime)
                    {
                        if (MatchLostTime.GetInt("EntryCost").Value == Cost)
                        {
                            MatchID = MatchLostTime.GetString("ID");
                            SpinCount = MatchLostTime.GetInt("SpinCount").Value;
                            TimeLeft = MatchLostTime.GetInt("TimeLeft").Value;
                            Score = MatchLostTime.GetInt("Score").Value;
                            WinSum = MatchLostTime.GetInt("WinSum").Value;
                            IsBonusGameActive = MatchLostTime.GetInt("IsBonusGameActive").Value == 1;
                            BonusIconType = MatchLostTime.GetInt("BonusIconType").Value;
                            BonusSpinCount = MatchLostTime.GetInt("BonusSpinCount").Value;
                            break;
                        }
                    }

                    RectTransform ListParent = TournamentListParent;
                                        
                    // With four entry costs, j = 0 and j = 3 go to the visible parent and j = 1
                    // and 2 go to TournamentListParent.
                    if (j == 0 || j == m_EntryCosts.Count - 1)
                    {
                        ListParent = TournamentVisibleListParent;
                    }
                    
                    CTournamentButton TournamentButton = Instantiate(TournamentPlayPlankBase) as CTournamentButton;
                    // The prize pot is Cost times PlayersCount, for example 500 × 10 = 5000.
                    TournamentButton.Init(this, MatchID, Type, Bet, Active, SpinCount, TimeLeft, Score, WinSum, IsBonusGameActive, BonusIconType, BonusSpinCount, Cost, m_Credits, Name, Description, Cost * PlayersCount, 0, ListParent);
                    
                    // The first entry cost becomes the high button and the last the low button;
                    // with a single cost, both fields point to the same button.
                    if (j == 0)
                    {
                        HoghButton = TournamentButton;
                    }
                    
                    if (j == m_EntryCosts.Count - 1)
                    {
                        LowButton = TournamentButton;
                    }
                }
                
                TornamentBackEmpty.SetActive(false);
                // Credits are read fresh from prefs rather than from m_Credits. At 1,000,000 or
                // more the high panel opens, otherwise the low one, without a click sound.
                if(ObscuredPrefs.GetInt("Credits") >= 1000000) {
                    ShowHighTournamentPanel(false);
                }
                else{
                    ShowLowTournamentPanel(false);
                }
               


            });
        }

    }

    /// <summary>
    /// Builds one prize panel per prize-pool place for the current tournament, clearing the old
    /// panels first.
    /// </summary>
    public void InfoButtonPressed()
    {
        ClearPriceContent();
        string TournamentType = UserManager.Instance.GetCurrentTournamentType();  
        CTournamentData TournamentData = UserManager.Instance.GetTournamentData(TournamentType);  
        
        int EntryCost = UserManager.Instance.GetCurrentTournamentEntryCost();
        float Time = UserManager.Instance.GetTournamentTime();
        float Min = Time / 60f;
        float Sec = Time % 60f;
        
        int PlayersCount = TournamentData.m_PlayersCount;
        List<float> PrizePool = TournamentData.m_PrizePool;
        
        // Sizes the scroll content to fit every panel, for example three places × 80 = 240.
        PrizePoolPage.content.sizeDelta = new Vector2(PrizePoolPage.content.sizeDelta.x, PrizePool.Count * PrizePoolPanelOffsetY);
            
        for (int i = 0; i < PrizePool.Count; i++)
        {
            CPrizePoolPanel PrizePanel = Instantiate(PrizePoolPanelBase) as CPrizePoolPanel;
            // Place i+1 gets the rounded-up share of the pot. With 10 players, entry 500 and a 0.5
            // share: CeilToInt(10 × 500 × 0.5) = 2500, placed at y offset 80 × i.
            PrizePanel.Init(i + 1, Mathf.CeilToInt(PlayersCount * EntryCost * PrizePool[i]), PrizePoolPanelOffsetY * i, PrizePoolPage.content);
        }
    }
    
    void ClearTournamentContent()
    {
        // Children are walked from the last index down, so the indices stay valid whichever way
        // removal takes effect.
        for (int i = TournamentListParent.transform.childCount - 1; i >= 0; i--)        
        {
            DestroyObject(TournamentListParent.transform.GetChild(i).gameObject);
        }
        for (int i = TournamentVisibleListParent.transform.childCount - 1; i >= 0; i--)
        {
            DestroyObject(TournamentVisibleListParent.transform.GetChild(i).gameObject);
        }
    }
    void ClearPriceContent()
    {
        for (int i = PrizePoolPage.content.transform.childCount - 1; i >= 0; i--)
        {
            DestroyObject(PrizePoolPage.content.transform.GetChild(i).gameObject);
        }
    }


    /// <summary>
    /// Both are assigned only in the lost-time callback and stay null until then, so the show
    /// methods below need that callback to have run.
    /// </summary>
    CTournamentButton LowButton;
    CTournamentButton HoghButton;

    /// <summary>
    /// Shows the high-stake button, which is the first entry cost, hides the low one, and swaps the
    /// tab images to match. The click sound plays unless called with false.
    /// </summary>
    public void ShowHighTournamentPanel(bool PlaySound = true)
    {
        LowButton.gameObject.SetActive(false);
        HoghButton.gameObject.SetActive(true);

        ButtonTournamentHighOn.SetActive(true);
        ButtonTournamentHighOff.SetActive(false);

        ButtonTournamentLowOn.SetActive(false);
        ButtonTournamentLowOff.SetActive(true);

        if (PlaySound)
        {
            MenuController.PlaySoundButtonClick();
        }
    }

    /// <summary>
    /// Mirror of ShowHighTournamentPanel: shows the low-stake button, which is the last entry cost,
    /// and sets the low tab to its on state.
    /// </summary>
    public void ShowLowTournamentPanel(bool PlaySound = true)
    {
        LowButton.gameObject.SetActive(true);
        HoghButton.gameObject.SetActive(false);

        ButtonTournamentHighOn.SetActive(false);
        ButtonTournamentHighOff.SetActive(true);

        ButtonTournamentLowOn.SetActive(true);
        ButtonTournamentLowOff.SetActive(false);

        if (PlaySound)
        {
            MenuController.PlaySoundButtonClick();
        }
    }
}
