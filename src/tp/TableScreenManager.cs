/*
 * Runs the in-table screen: overlay panels, sharing a private room code on Android, leaving or
 * switching tables, and recovering after the app is paused. The PlayerPrefs key "game_mode"
 * selects the socket event name: modes 1 and 4 use the base events, 3 the two-card events, and the
 * rest the variation events. OnApplicationPause sends a user check on resume and starts
 * CheckUserAvail, which after three seconds returns to scene 0 unless isres has been set. This
 * class only ever sets isres to false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using BestHTTP.JSON;

namespace tp
{
    public class TableScreenManager : MonoBehaviour
    {

        public GameObject closemainActivity;
        public GameObject settingCanvas;
        public GameObject confirmationCanvas;
        public GameObject informationCanvas;
        public GameObject girlShopCanvas;

       public GameObject Loading;
        public static TableScreenManager Instance; 

        /// <summary>
        /// Each entry is 1024 times the entry at the same index of TIPWindow.betAmount; for
        /// example, 2 × 1024 = 2048 and 500 × 1024 = 512000.
        /// </summary>
        float[] potlimit = { 102.4f, 512.0f, 1024.0f, 2048f, 5120f, 10240f, 15360f, 20480f, 51200f, 81920f, 102400f, 153600f, 204800f, 256000f, 307200f, 358400f, 409600f, 460800f, 512000.0f };

        public GameObject RoomCode;
        public GameObject errNoRooms;
        public GameObject loadingFinding;

        /// <summary>
        /// Only a true value here keeps the player at the table when CheckUserAvail runs; it is
        /// cleared on every pause.
        /// </summary>
        public bool isres = false;
        /// <summary>
        /// Makes sure the check-user event goes out only once per pause-and-resume cycle. It is
        /// cleared on pause and set to 1 after sending.
        /// </summary>
        private int kk = 0;

        void Awake()
        {
            Instance = this;
        }

        void Start()
        {

            // The room code panel appears only in mode 4, and only when the current user id
            // matches the id stored under "myuid". The code is written into the panel's first
            // child's Text.
            if (PlayerPrefs.GetInt("game_mode") == 4 && DataManager.Instance.userId == PlayerPrefs.GetString("myuid", ""))
            {
                RoomCode.SetActive(true);
        
                
                RoomCode.transform.GetChild(0).GetComponent<Text>().text = PlayerPrefs.GetString("code");
            }
        }

        public void sharePrivatetableCode()
        {
            StartCoroutine(ShareTextInAnroid());
        }

        /// <summary>
        /// Builds an Android ACTION_SEND intent of type text/plain with subject and body extras,
        /// wraps it in a chooser, and starts it from Unity's current activity. The Java bridge
        /// calls are skipped in the Editor, and the coroutine yields one frame only.
        /// </summary>
        public IEnumerator ShareTextInAnroid()
        {
          
            string subject = "I challenge you to beat my high score in Teen Patti";
           // The body includes the room code currently stored in PlayerPrefs under "code".
           string body = "I challenge you to beat my high score in Teen Patti. Get MiraVex Teen Patti from the link below. \n Room Code="+ PlayerPrefs.GetString("code") + "\n\nhttp://cardgame.example/game.apk";

            if (!Application.isEditor)
            {

                AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
                AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
                intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
                intentObject.Call<AndroidJavaObject>("setType", "text/plain");
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
                AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share your high score");
                currentActivity.Call("startActivity", jChooser);
            }
            yield return null;
        }



        /// <summary>
        /// Escape toggles the menu panel. Every frame, if the device reports no network and the
        /// active scene has build index 2, scene 0 is loaded.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if(closemainActivity.active == false)
                {
                    closemainActivity.SetActive(true);
                }
                else
                {
                    closemainActivity.SetActive(false);
                }

            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (SceneManager.GetActiveScene().buildIndex == 2)
                {
                    SceneManager.LoadScene(0);
                }
            }

            

        }

        #region ALL_BUTTONS


        /// <summary>
        /// Code 1 opens the canvas and 2 closes it; other values do nothing. The shop and
        /// information handlers below follow the same convention.
        /// </summary>
        public void settingBTN(int i)
        {
            if (i == 1)
            {
                settingCanvas.SetActive(true);
            }
            if (i == 2)
            {
                settingCanvas.SetActive(false);
            }
        }
        public void GirlShopBTN(int i)
        {
            if (i == 1)
            {
                girlShopCanvas.SetActive(true);
            }
            if (i == 2)
            {
                girlShopCanvas.SetActive(false);
            }
        }
        public void informationBTN(int i)
        {
            if (i == 1)
            {
                informationCanvas.SetActive(true);
            }
            if (i == 2)
            {
                informationCanvas.SetActive(false);
            }
        }
        /// <summary>
        /// Codes 1 and 2 open and cancel the confirmation. Code 3 copies DataManager.amount into
        /// the wallet string of GlobalGameManager's personal details, shows the wait panel, and
        /// sends the leave event for the current mode. It then destroys the socket, game, music and
        /// data objects before loading scene 0 asynchronously, so that scene starts without those
        /// instances.
        /// </summary>
        public void LeaveRoomBTN(int i)
        {
            if (i == 1)
            {
                closemainActivity.SetActive(false); 
                confirmationCanvas.SetActive(true);
            }
            if (i == 2)
            {
                closemainActivity.SetActive(false);confirmationCanvas.SetActive(false);
            }
            if (i == 3)
            {
               
                GlobalGameManager.instance.GetPlayerPersonalDetails().mainWallet = DataManager.Instance.amount.ToString();
                
                GameManage.Instance.pleaseWaitWin.SetActive(true);

                JSONObject obj = new JSONObject();
                obj.AddField("userId", DataManager.Instance.userId);
                obj.AddField("roomId", DataManager.Instance.roomId);
                if ((PlayerPrefs.GetInt("game_mode") == 1) || (PlayerPrefs.GetInt("game_mode") == 4))
                {
                    TestSocketIO.Instance.SendData("leaveRoom", obj, "12345");
                }
                else if (PlayerPrefs.GetInt("game_mode") == 3)
                {
                    TestSocketIO.Instance.SendData("leaveRoom2cards", obj, "");
                }
                else
                {
                    TestSocketIO.Instance.SendData("leaveRoomVariation", obj, "");
                }
                // SendData runs before these lines, and Unity defers destruction until later in
                // the frame, so the calls above still reach live instances.
                Destroy(TestSocketIO.Instance.gameObject);
                Destroy(GameManage.Instance.gameObject);
                Destroy(MusicManager.Instance.gameObject);
                Destroy(DataManager.Instance.gameObject);
                Destroy(SocketIO_tp.SocketIOComponent.instance.gameObject);
                SceneManager.LoadSceneAsync(0);
            }

        }
        /// <summary>
        /// Codes 1 and 2 work as in LeaveRoomBTN. Code 3 sends the user, room and room price to ask
        /// for another table, which is possible only in modes 1 and 2. The finding-room loader then
        /// stays up; in this class only showErrorMessage hides it.
        /// </summary>
        public void SwitchTable(int i)
        {
            if (i == 1)
            {
                closemainActivity.SetActive(false);
                confirmationCanvas.SetActive(true);
            }
            if (i == 2) {
                closemainActivity.SetActive(false);
                confirmationCanvas.SetActive(false);
            }
            if (i == 3)
            {
                JSONObject obj = new JSONObject();

                obj.AddField("currentUserId", DataManager.Instance.userId);
                obj.AddField("liveRoomId", DataManager.Instance.roomId);
                obj.AddField("roomPrice", DataManager.Instance.roomPrice);

                if (PlayerPrefs.GetInt("game_mode") == 1)
                {
                    TestSocketIO.Instance.SendData("switchTable", obj, "");
                    confirmationCanvas.SetActive(false);
                    closemainActivity.SetActive(false);
                    loadingFinding.SetActive(true);
                }
                else if (PlayerPrefs.GetInt("game_mode") == 2)
                {
                    TestSocketIO.Instance.SendData("switchTableVariation", obj, "");
                    confirmationCanvas.SetActive(false);
                    closemainActivity.SetActive(false);
                    loadingFinding.SetActive(true);
                }
                else
                {
                    // In other modes, only a toast appears, and the confirmation canvas stays
                    // open.
                    _ShowAndroidToastMessage("You Can not Switch This Table");
                }

            }
        }
         /// <summary>
         /// The toast is created inside runOnUiThread because Android toasts must be made on the UI
         /// thread. A duration of 0 is Toast.LENGTH_SHORT.
         /// </summary>
         private void _ShowAndroidToastMessage(string message)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass
            ("com.unity3d.player.UnityPlayer");
            AndroidJavaObject unityActivity =
            unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            if (unityActivity != null)
            {
                AndroidJavaClass toastClass = new AndroidJavaClass
                ("android.widget.Toast");
                unityActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                {
                    AndroidJavaObject toastObject = toastClass.CallStatic<AndroidJavaObject>
                    ("makeText", unityActivity, message, 0);
                    toastObject.Call("show");
                }));
            }
        }

        /// <summary>
        /// Replaces the finding-room loader with the no-rooms message.
        /// </summary>
        public void showErrorMessage()
        {
            loadingFinding.SetActive(false);
            errNoRooms.SetActive(true);
        }

        public void CloseErrwindow()
        {
            errNoRooms.SetActive(false);
        }

        /// <summary>
        /// Code 1 opens the menu panel. Code 2 closes the menu, settings and confirmation. Code 3
        /// closes the menu and confirmation but opens settings.
        /// </summary>
        public void closeButton(int i)
        {
            if (i == 1)
            {
                closemainActivity.SetActive(true);
            }
            if (i == 2)
            {
                closemainActivity.SetActive(false);
                settingCanvas.SetActive(false);
                confirmationCanvas.SetActive(false);
            }
            if (i == 3)
            {
                closemainActivity.SetActive(false);
                settingCanvas.SetActive(true);
                confirmationCanvas.SetActive(false);
            }

        }
        #endregion

        void OnApplicationFocus(bool focus)
        {

        }

   
        /// <summary>
        /// Waits three seconds after a resume. If isres is still false, it goes back to scene 0.
        /// Otherwise it hides the See button and action panel when the local user's entry in
        /// AllUsers has an active pack, and then removes the loading overlay.
        /// </summary>
        public IEnumerator CheckUserAvail()
        {
            yield return new WaitForSeconds(3f);
            if (!isres)
            {
                SceneManager.LoadSceneAsync(0);
            }
            else
            {
                for (int i = 0; i < GameManage.Instance.AllUsers.Count; i++)
                {
                    if (GameManage.Instance.AllUsers[i].GetComponent<PlayerDataList>().pack.active == true)
                    {
                        if (GameManage.Instance.AllUsers[i].GetComponent<PlayerDataList>().userId == DataManager.Instance.userId)
                        {
                            GameManage.Instance.SeeBtn.SetActive(false);
                            GameManage.Instance.ActionPanel.SetActive(false);
                        }
                    }
                }
                Loading.SetActive(false);
            }
        }

        /// <summary>
        /// Pausing shows the loading overlay and clears isres and kk. Resuming sends the mode's
        /// check event only while kk is 0, but always starts CheckUserAvail. Example: pause then
        /// resume sends once and sets kk to 1; a second resume with no pause in between sends
        /// nothing but still runs another three-second check.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                kk = 0;
                isres = false;
                Loading.SetActive(true);
            }
            else
            {
                if (kk == 0)
                {
                    JSONObject obj = new JSONObject();
                    obj.AddField("userId", DataManager.Instance.userId);
                    obj.AddField("roomId", DataManager.Instance.roomId);
                    if ((PlayerPrefs.GetInt("game_mode") == 1) || (PlayerPrefs.GetInt("game_mode") == 4))
                    {
                        TestSocketIO.Instance.SendData("checkUser", obj, "");
                    }
                    else if (PlayerPrefs.GetInt("game_mode") == 3)
                    {
                        TestSocketIO.Instance.SendData("checkUser2cards", obj, "");
                    }
                    else
                    {
                        TestSocketIO.Instance.SendData("checkUserVariation", obj, "");
                    }


                    kk = 1;
                }
                StartCoroutine(CheckUserAvail());
            }

        }
    }
}
