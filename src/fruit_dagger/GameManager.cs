/*
 * Holds the central game state, reachable through the static instance. Start reads the stored
 * "PlayMode" (1 Arcade, 2 Classic, 3 split screen, 4 classic multiplayer) and sets up the UI.
 * StartGame lets the spawners fire, and Update runs each mode's clock or speed-up. Cuts, drops and
 * bomb hits report in through the public methods. These update the counters, UiManager and the
 * server score through SocketController, and end the round through GameIsOver.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace fruit_dagger
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so it is null until this object's Start has run.
        /// </summary>
        public static GameManager instance;

        public CameraShake P1_Camerashaker;
        public CameraShake P2_Camerashaker;

        UiManager UIM;

        public int Droped;
        public int DropedPlayer2;

        public int Smashed;
        public int SmashedPlayer2;

        public GameMode gameMode;
        public enum GameMode
        {
            Arcade,
            Classic,
            MultiplayerSplitScreen,
            ClassicMultiplayer,
        }

        /// <summary>
        /// GameIsOver clears GameStarted, which stops every FroutSpawner from starting new spawns.
        /// </summary>
        public bool GameOver;
        public bool GameStarted;

        public float MultiplayerTime = 90;

        public float ArcadeTime;

        public FroutSpawner[] Spawners;


        void Start()
        {
            // Time.timeScale is global and carries over between scene loads, so any speed left by
            // an earlier round is reset here.
            Time.timeScale = 1;
            instance = this;
            GameOver = false;
            GameStarted = false;
            ArcadeTime = 60;

            UIM = GetComponent<UiManager>();

            // PlayerPrefs.GetInt returns 0 for a missing key. A 0, or any value not listed here
            // such as 5, keeps gameMode at its serialized value and makes no setup call.
            if (PlayerPrefs.GetInt("PlayMode") == 1)
                PlayArcade();
            else if (PlayerPrefs.GetInt("PlayMode") == 2)
                PlayClassic();
            else if(PlayerPrefs.GetInt("PlayMode") ==4)
            {
                Debug.LogError("play multiplayer");
                PlayClassicMultiplayer();
            }
            else if (PlayerPrefs.GetInt("PlayMode") == 3)
                PlayMultiplayer();

        }

        void Update()
        {
            switch (gameMode)
            {
                case GameMode.Arcade:
                    // The clock counts down with unscaledDeltaTime, so the 1.5x time scale set
                    // below does not shorten the 60 seconds.
                    if (GameStarted && !GameOver && !UIM.Paused)
                    {
                        if (ArcadeTime <= 0)
                        {
                            ArcadeTime = 0;
                            GameIsOver();
                        }
                        else
                        {
                            ArcadeTime = ArcadeTime - Time.unscaledDeltaTime;
                            UIM.UpdateTime(ArcadeTime);

                            foreach (FroutSpawner spwnr in Spawners)
                            {
                                if (!UIM.Paused)
                                {
                                    // Each spawner's SpawnRate drops by 0.01 per second of scaled
                                    // time; at 1.5x that is 0.015 per real second.
                                    spwnr.SpawnRate = spwnr.SpawnRate - (Time.deltaTime * 0.01f);
                                    // The speed-up only applies when at least one spawner is in
                                    // the Spawners array.
                                    Time.timeScale = 1.5f;
                                }
                            }
                        }
                    }

                    break;

                case GameMode.Classic:

                    // Time speeds up by 0.01 per real second with no cap; for example, it goes
                    // from 1 to 2 after 100 seconds.
                    Time.timeScale = Time.timeScale + (Time.unscaledDeltaTime * .01f);
                    break;
                case GameMode.ClassicMultiplayer:
                    Time.timeScale = Time.timeScale + (Time.unscaledDeltaTime * .01f);
                    break;

                case GameMode.MultiplayerSplitScreen:
                    if (GameStarted && !GameOver)
                    {
                        if (MultiplayerTime <= 0)
                        {
                            MultiplayerTime = 0;
                            GameIsOver();
                        }
                        else
                        {
                            // Unlike the Arcade clock, this one uses scaled time, so it follows
                            // Time.timeScale.
                            MultiplayerTime = MultiplayerTime - Time.deltaTime;
                            UIM.UpdateTime(MultiplayerTime);
                        }
                    }
                    break;
            }
        }

        void PlayArcade()
        {
            gameMode = GameMode.Arcade;

            UIM.ArcadeSetup();
        }

        void PlayClassic()
        {
            gameMode = GameMode.Classic;

            UIM.ClassicSetup();
        }

        void PlayClassicMultiplayer()
        {
            gameMode = GameMode.ClassicMultiplayer;

            UIM.ClassicMultiplayerSetup();
        }
        /// <summary>
        /// Split screen makes no UI setup call, unlike the other modes.
        /// </summary>
        void PlayMultiplayer()
        {
            gameMode = GameMode.MultiplayerSplitScreen;
        }
        public void FruitDroped()
        {

            // Only Classic uses lives: the third drop ends the game, and SubtractLife gets the
            // running drop count. Other modes just count drops.
            Droped++;
            if (gameMode == GameMode.Classic)
            {
                if (Droped >= 3)
                    GameIsOver();

                UIM.SubtractLife(Droped);
            }
        }

        public void FruitDropedp2()
        {
            // Takes 10 off DropedPlayer2, or sets it to 0 when it is below 10 (14 becomes 4, 7
            // becomes 0), then shows that value as player 2's score.
            if (DropedPlayer2 >= 10)
            {
                DropedPlayer2 = DropedPlayer2 - 10;
                UIM.AddScorePlayer2(DropedPlayer2);
            }
            else
            {
                DropedPlayer2 = 0;
                UIM.AddScorePlayer2(DropedPlayer2);
            }
        }

        public void FruitSmashed()
        {
            Smashed++;
            Debug.LogError("fruit smashed calling");
            // Sends the running count with 0 as the second argument; the Classic bomb path sends
            // 1.
            SocketController.instance.updatescore(Smashed, 0);

        }

        public void FruitSmashedPlayer2()
        {
            // Player 2's smashes are only counted here, with no UI or server update.
            SmashedPlayer2++;
        }

        public void BombHit(int Player)
        {
            if (Player == 1)
            {
                P1_Camerashaker.ShakeCamera();

                // In both Classic modes a bomb reports the current score and ends the round.
                if (gameMode == GameMode.Classic || (gameMode == GameMode.ClassicMultiplayer))
                {
                    SocketController.instance.updatescore(Smashed, 1);
                    GameIsOver();
                }
                else if (gameMode == GameMode.Arcade || gameMode == GameMode.MultiplayerSplitScreen)
                {
                    // In the timed modes a bomb costs 10 points, floored at 0: 13 becomes 3, and 6
                    // becomes 0.
                    if (Smashed >= 10)
                    {
                        Smashed = Smashed - 10;
                        UIM.AddScore(Smashed);
                    }
                    else
                    {
                        Smashed = 0;
                        UIM.AddScore(Smashed);
                    }
                }
            }
            else if (Player == 2)
            {
                P2_Camerashaker.ShakeCamera();

                // Player 2 takes the same 10-point penalty in every mode.
                if (SmashedPlayer2 >= 10)
                {
                    SmashedPlayer2 = SmashedPlayer2 - 10;
                    UIM.AddScorePlayer2(SmashedPlayer2);
                }
                else
                {
                    SmashedPlayer2 = 0;
                    UIM.AddScorePlayer2(SmashedPlayer2);
                }
            }
        }

        void GameIsOver()
        {
            // Restores normal speed, so the game-over UI and any later scene run at 1x.
            Time.timeScale = 1;
            GameOver = true;
            GameStarted = false;
            Debug.Log("GameOver");
            UIM.GameOverFun();
        }
        public void StartGame()
        {
            GameStarted = true;
        }
    }
}
