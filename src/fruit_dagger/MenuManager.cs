/*
 * Runs the main menu. It shows the player's name, coins and picture from GlobalGameManager. Its
 * buttons store a "PlayMode" value and load the game scene for that mode, where GameManager.Start
 * reads the value. Several actions also request interstitial ads.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace fruit_dagger
{
    public class MenuManager : MonoBehaviour
    {
        public GameObject StorePanel;
        public Text Name_txt;
        public Text coin_txt;

        public Image profile;

        public static MenuManager instance;
        private void Awake()
        {
            // Set in Awake, so other scripts can reach the menu before any Start runs.
            instance = this;
        }

        void Start()
        {
            profile.sprite = GlobalGameManager.userProfileSprite;
            AdsManager.instance.ShowInterstitial();
            Name_txt.text = GlobalGameManager.instance.GetPlayerPersonalDetails().userName;
            coin_txt.text = GlobalGameManager.instance.GetPlayerPersonalDetails().coins;
        }


        /// <summary>
        /// Repeats Start's setup to show the name, coins and picture again after they change, and
        /// shows an ad each time.
        /// </summary>
        public void referesh_wallet()
        {
            profile.sprite = GlobalGameManager.userProfileSprite;
            AdsManager.instance.ShowInterstitial();
            Name_txt.text = GlobalGameManager.instance.GetPlayerPersonalDetails().userName;
            coin_txt.text = GlobalGameManager.instance.GetPlayerPersonalDetails().coins;
        }

        void Update()
        {

        }

        public void PlayeArcade()
        {
            PlayerPrefs.SetInt("PlayMode", 1);
            // Arcade and Classic share scene 2; GameManager tells them apart by the stored
            // PlayMode.
            SceneManager.LoadScene(2);
        }
        public void PlayeClassic()
        {
            PlayerPrefs.SetInt("PlayMode", 2);
            SceneManager.LoadScene(2);
        }

        public void PlayeClassicmultiplayer()
        {
            PlayerPrefs.SetInt("PlayMode", 4);
            SceneManager.LoadScene(4);
        }

        public void PlayeClassicTournament()
        {
            // Mode 5 matches none of GameManager's PlayMode cases.
            PlayerPrefs.SetInt("PlayMode", 5);
            SceneManager.LoadScene(4);
        }


        public void logout()
        {
            // Clears every saved preference, including PlayMode and SelectedTrail, before
            // returning to scene 1.
            PlayerPrefs.DeleteAll();
            SceneManager.LoadScene(1);
        }
        IEnumerator exit_to_mainscene()
        {
            // WaitForSeconds counts scaled time, so this delay stretches or stalls with
            // Time.timeScale.
            yield return new WaitForSeconds(0.1f);
            SceneManager.LoadScene(1);
        }
        public void exit_to_main_menu()
        {
            StartCoroutine(exit_to_mainscene());
        }
        public void Pla2PlayerSplitScreen()
        {
            // LoadScene takes effect on the next frame, so the PlayMode set below is already
            // stored when the new scene's GameManager.Start reads it.
            SceneManager.LoadScene(3);

            PlayerPrefs.SetInt("PlayMode", 3);
            AdsManager.instance.ShowInterstitial();
            Ads_Man.ShowInterstitial();
        }

        public void OpenStorePanel(bool x)
        {
            StorePanel.SetActive(x);
            AdsManager.instance.ShowInterstitial();
            Ads_Man.ShowInterstitial();
        }
    }
}
