using UnityEngine;
using UnityEngine.UI;

namespace fruit_dagger
{
    /// <summary>
    /// The fruit game's screen: the players' scores, the time left, the lives lost and the game-over
    /// panel with the result. Paused stops the arcade clock.
    /// </summary>
    public class UiManager : MonoBehaviour
    {
        public bool Paused;

        public Text ScoreText;
        public Text ScoreTextPlayer2;
        public Text TimeText;
        public GameObject LivesPanel;
        public GameObject[] LostLives;

        public GameObject GameOverPanel;
        public Text ResultText;
        public Text ResultTextPlayer2;

        void Start()
        {
            GameOverPanel.SetActive(false);
        }

        void Update()
        {
            // Rewritten every frame from GameManager, so text set by AddScore or AddScorePlayer2
            // lasts only until the next Update.
            ScoreText.text = GameManager.instance.Smashed.ToString();
            ScoreTextPlayer2.text = GameManager.instance.SmashedPlayer2.ToString();
        }

        public void UpdateTime(float time)
        {
            // The cast drops the fraction, so 9.7 shows "9" and anything under 1 shows "0".
            TimeText.text = ((int)time).ToString();
        }

        public void ArcadeSetup()
        {
            TimeText.gameObject.SetActive(true);
            LivesPanel.SetActive(false);
        }

        public void ClassicSetup()
        {
            TimeText.gameObject.SetActive(false);
            LivesPanel.SetActive(true);
        }

        public void ClassicMultiplayerSetup()
        {
            TimeText.gameObject.SetActive(false);
            LivesPanel.SetActive(false);
        }

        /// <summary>
        /// Marks as many lives lost as fruits were dropped
        /// </summary>
        public void SubtractLife(int droped)
        {
            for (int i = 0; i < LostLives.Length; i++)
            {
                // With 2 dropped and 3 markers, the first two show; 0 hides all, and more than the
                // markers shows all.
                LostLives[i].SetActive(i < droped);
            }
        }

        public void AddScore(int score)
        {
            ScoreText.text = score.ToString();
        }

        public void AddScorePlayer2(int score)
        {
            ScoreTextPlayer2.text = score.ToString();
        }

        public void GameOverFun()
        {
            GameOverPanel.SetActive(true);
            ResultText.text = GameManager.instance.Smashed.ToString();
            ResultTextPlayer2.text = GameManager.instance.SmashedPlayer2.ToString();
        }
    }
}
