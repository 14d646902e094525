/*
 * Shows the currently selected tournament before entry: user header, player count, duration, entry
 * cost and the prize each place pays. Start reads the tournament data from UserManager and builds
 * one prize panel per pool share. Each play button checks that stored credits cover the entry
 * cost, sets the "IsTournamentActive" flag, saves the reduced credits and then loads a game scene.
 * The three play handlers differ only in the scene they load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;

public class CTournamentInfo : MonoBehaviour
{
    public CLobby LobbyController;
    AudioSource m_Audio;

    public Image UserAvatarImage;
    public Text UserNameText;
    public Text UserNameTextBg;
    public Text UserCreditsText;
    public Text TournamentPlayerCountText;
    public Text TournamentDurationText;
    public Text TournamentEntryCostText;

    public CPrizePoolPanel   PrizePoolPanelBase;
    public ScrollRect        PrizePoolPage;

    public GameObject   NotEnoughCreditPanel;

    public AudioClip    ButtonClick;
    public AudioClip    BackClose;

    public int PrizePoolPanelOffsetY = 80;
    public float ExitTimeout = 1.0f;
    int     m_EntryCost = 0;
    int     m_Credits   = 0;

    void Start()
    {
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();

        UserNameText.text = UserManager.Instance.GetName();
        UserNameTextBg.text = UserManager.Instance.GetName();
        // Credits are read once here, and every play handler charges against this value.
        m_Credits = ObscuredPrefs.GetInt("Credits");
        UserCreditsText.text = m_Credits.ToString();

        UserManager.Instance.GetFBAvatar(UserManager.Instance.GetFBId(), 
            (Sprite Avatar) =>
            {
                if (Avatar)
                    UserAvatarImage.sprite = Avatar;
            }, 210);

        string      TournamentType = UserManager.Instance.GetCurrentTournamentType();
        CTournamentData TournamentData = UserManager.Instance.GetTournamentData(TournamentType);
        m_EntryCost = UserManager.Instance.GetCurrentTournamentEntryCost();
        float TournamentTime = UserManager.Instance.GetTournamentTime();
        // Example: a 90 second tournament shows "01:30".
        string Mins = Mathf.Floor(TournamentTime / 60).ToString("00");
        string Secs = Mathf.Floor(TournamentTime % 60).ToString("00");

        int PlayerCount = TournamentData.m_PlayersCount;
        List<float> PrizePool = TournamentData.m_PrizePool;

        // Fill pool panels
        PrizePoolPage.content.sizeDelta = new Vector2(PrizePoolPage.content.sizeDelta.x, PrizePool.Count * PrizePoolPanelOffsetY);
        for (int iPrizePanel = 0; iPrizePanel < PrizePool.Count; ++iPrizePanel)
        {
            // A place pays its share of a full field's bank. Example: 10 players, entry cost 100
            // and share 0.25 give ceil(250) = 250.
            int Prize = Mathf.CeilToInt(PlayerCount * m_EntryCost * PrizePool[iPrizePanel]);
            // Places are numbered from 1, and each panel sits one offset lower than the one
            // before.
            Instantiate(PrizePoolPanelBase).Init(iPrizePanel + 1, Prize, PrizePoolPanelOffsetY * iPrizePanel, PrizePoolPage.content);
        }

        // Fill tournament data
        TournamentPlayerCountText.text = PlayerCount.ToString();
        TournamentDurationText.text = Mins + ":" + Secs;
        TournamentEntryCostText.text = m_EntryCost.ToString();
    }

    public void OnPlayButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);

        // Entering with exactly enough credits is allowed and leaves 0.
        int LeftCredits = m_Credits - m_EntryCost;
        if (LeftCredits < 0)
        {
            NotEnoughCreditPanel.SetActive(true);
            return;
        }
        // The tournament flag is saved before the credits are deducted and before the scene
        // changes.
        ObscuredPrefs.SetBool("IsTournamentActive", true);
        ObscuredPrefs.Save();
        UserManager.Instance.SaveUserStates(LeftCredits);


        SceneManager.LoadScene("Slot1");
    }
    public void OnSlot1PlayButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);

        int LeftCredits = m_Credits - m_EntryCost;
        if (LeftCredits < 0)
        {
            NotEnoughCreditPanel.SetActive(true);
            return;
        }
        ObscuredPrefs.SetBool("IsTournamentActive", true);
        ObscuredPrefs.Save();
        UserManager.Instance.SaveUserStates(LeftCredits);


        // Both slot buttons load the asset-bundle loading scene rather than a slot scene.
        SceneManager.LoadScene("LoadingAssetBundleScene");
    }
    public void OnSlot2PlayButtonClick()
    {
        m_Audio.PlayOneShot(ButtonClick);

        int LeftCredits = m_Credits - m_EntryCost;
        if (LeftCredits < 0)
        {
            NotEnoughCreditPanel.SetActive(true);
            return;
        }
        ObscuredPrefs.SetBool("IsTournamentActive", true);
        ObscuredPrefs.Save();
        UserManager.Instance.SaveUserStates(LeftCredits);


        SceneManager.LoadScene("LoadingAssetBundleScene");
    }

    public void OnExitButtonCkick()
    {
        m_Audio.PlayOneShot(BackClose);
        StartCoroutine(DelayAction(ExitTimeout, () => SceneManager.LoadScene("TournamentsMenu")));
    }

    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
}
