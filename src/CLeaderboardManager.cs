/*
 * Shows the leaderboard screen. CLeaderboardData holds one row. CLeaderboard fills the player's
 * header and requests one of four leaderboards by short code, then rebuilds that tab's scroll page
 * with CLeaderboardPanel rows. After each list arrives, a second request fills the player's own
 * rank row. The tab index links m_LeaderboardTypes, LeaderboardPages and the four button handlers,
 * so all three must keep the same order: 0 total, 1 daily, 2 weekly, 3 monthly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class CLeaderboardData
{
    public int      m_Rank      = 0;
    public string   m_Name      = null;
    public int      m_Score     = 0;

    public CLeaderboardData(int _Rank, string _Name, int _Score)
    {
        m_Rank = _Rank;
        m_Name = _Name;
        m_Score = _Score;
    }
}

public class CLeaderboard : MonoBehaviour
{
	public int					LeaderboardPlayersCount         = 100;
	public int                  PanelOffsetY                    = 80;
                                
	public float				ExitTimeout						= 1.0f;

	private AudioSource         m_Audio                         = null;

    public Image				UserAvatarImage					= null;
    public Text                 UserNameText                    = null;
    public Text                 UserNameTextBg                  = null;
    public Text                 UserCreditsText                 = null;

	public List<Toggle>			LeaderboardTypeButtons			= null;
	public List<ScrollRect>		LeaderboardPages				= null;

	public CLeaderboardPanel	LeaderboardPanelBase			= null;

    public Text                 UserLeaderboardPlaceText        = null;
    public Text                 UserLeaderboardNameText         = null;
    public Text                 UserLeaderboardScoreText        = null;

	public AudioClip            SelectMenu                      = null;
	public AudioClip            BackClose                       = null;
    ////////////////////

    private List<string>        m_LeaderboardTypes              = new List<string>();

    [HideInInspector]
    public MenuControllerScript MenuController                  = null;

	////////////////////

    public void InitLeaderboardController(MenuControllerScript Delegate)
    {
        MenuController = Delegate;
    }

    /// <summary>
    /// Works only after Start has filled m_LeaderboardTypes, since an empty list fails on index 0.
    /// </summary>
    public void LeaderboardBuild()
    {
        SelectLeaderboardGroupByIndex(0);
    }

	void Start()
	{
		// Looks up the camera by the object name "MainCamera" and applies the shared aspect ratio.
		GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;
		m_Audio = GetComponent<AudioSource> ();
        UserNameText.text = UserManager.Instance.GetName();
        UserNameTextBg.text = UserManager.Instance.GetName();

		int Credits = ObscuredPrefs.GetInt("Credits");

        UserCreditsText.text = Credits.ToString();

        UserManager.Instance.GetFBAvatar(UserManager.Instance.GetFBId(), new Action<Sprite>((Avatar) => {
            // Keeps the default image when no avatar comes back.
            if (Avatar)
            {
                UserAvatarImage.sprite = Avatar;
            }
        }), 210);

		m_LeaderboardTypes.Add("TOTAL_SCORE");
		m_LeaderboardTypes.Add("DAILY_SCORE");
		m_LeaderboardTypes.Add("WEEKLY_SCORE");
		m_LeaderboardTypes.Add("MONTHLY_SCORE");
		SelectLeaderboardGroupByIndex(0);
	}

	public void OnTotalButtonClick()
	{
		m_Audio.PlayOneShot (SelectMenu);
		SelectLeaderboardGroupByIndex(0);
	}

	public void OnDailyButtonClick()
	{
		m_Audio.PlayOneShot (SelectMenu);
		SelectLeaderboardGroupByIndex(1);
	}

	public void OnWeeklyButtonClick()
	{
		m_Audio.PlayOneShot (SelectMenu);
		SelectLeaderboardGroupByIndex(2);
	}

	public void OnMonthlyButtonClick()
	{
		m_Audio.PlayOneShot (SelectMenu);
		SelectLeaderboardGroupByIndex(3);
	}

    public void OnExitButtonClick()
    {
		m_Audio.PlayOneShot (BackClose);
		StartCoroutine(DelayAction(ExitTimeout, () =>
		{
			SceneManager.LoadScene("Lobby");
		}));
    }

    ////////////////////

    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback.Invoke();
    }

    private void SelectLeaderboardGroupByIndex(int _Index)
    {
        new LeaderboardDataRequest().
            SetLeaderboardShortCode(m_LeaderboardTypes[_Index]).
            SetEntryCount((long)LeaderboardPlayersCount).
			Send((response) => {
                // On an error the page keeps its old rows, although it was already shown below.
                if (response.HasErrors)
                    return;

                //Очищаем данные предыдущени лидербордом
                foreach (Transform child in LeaderboardPages[_Index].content)
                {
                    if (child != null)
                        Destroy(child.gameObject);
                }

                List<CLeaderboardData> LeaderboardData = new List<CLeaderboardData>();
                foreach (LeaderboardDataResponse._LeaderboardData entry in response.Data)
                {
                    int Rank = (int)entry.Rank;
                    string FBName = entry.UserName;
                    int Credits = (int)entry.GetNumberValue("Score");
                    LeaderboardData.Add(new CLeaderboardData(Rank, FBName, Credits));
                }

                // Sizes the content to fit every row. For example, 100 rows at 80 units give a
                // height of 8000, and the last row sits at -7920.
                LeaderboardPages[_Index].content.sizeDelta = new Vector2 (0, LeaderboardData.Count * PanelOffsetY);
                for (int i = 0; i < LeaderboardData.Count; i++)
                {
                    CLeaderboardPanel Panel = Instantiate(LeaderboardPanelBase);
                    // Passes an empty id and country, so these rows show no country.
                    Panel.Init(LeaderboardData[i].m_Rank, string.Empty, LeaderboardData[i].m_Name, string.Empty, LeaderboardData[i].m_Score, i * PanelOffsetY, LeaderboardPages[_Index].content);
                }

                // Asks for the entries around the current player and fills the own-rank row only
                // from the entry whose UserId matches. If none matches, the row keeps its earlier
                // text.
                new AroundMeLeaderboardRequest().
                    SetLeaderboardShortCode(m_LeaderboardTypes[_Index]).
                    SetEntryCount(1).
					Send(AroundMeResponse => {
                        if (AroundMeResponse.HasErrors)
                            return;

                        foreach (AroundMeLeaderboardResponse._LeaderboardData entry in AroundMeResponse.Data)
                        {
                            if (entry.UserId != UserManager.Instance.GetID())
                                continue;

                            UserLeaderboardPlaceText.text = entry.Rank + ".";
                            UserLeaderboardNameText.text = entry.UserName;
                            UserLeaderboardScoreText.text = entry.GetNumberValue("Score").ToString();
                        }
					});
            });

        // Switches the visible page at once, before either reply arrives.
        for (int i = 0; i < LeaderboardPages.Count; i++)
            LeaderboardPages[i].gameObject.SetActive(i == _Index);
    }
}
