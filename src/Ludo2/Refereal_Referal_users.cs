/*
 * Fetches the users who signed up with the current player's referral code, lists them, and lets
 * the player open one and send that user an amount. Start hides the detail panel and calls
 * ToggleHistoryPopUp, which clears the list and runs the transaction_data coroutine. That
 * coroutine passes the parsed list to SpawnHistoryData_, which wires each row's view button to
 * onView. onView stores the chosen id in user_id_, which submit_button and startButtonclick later
 * read as the receiver. OnServerResponseFound with SpawnHistoryData is a second path that renders
 * transaction rows from a LitJson response.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System.Collections;
using LitJson;
using System.Collections.Generic;
namespace Ludo2
{
    public class Refered_Users_ : MonoBehaviour
    {
        public GameObject historyScreen;
        public GameObject historyElementPrefabs;
        public Transform historyContainer;
        private int currentHistoryPageIndex;
        public GameObject viewTransactionScreen;
        public GameObject t_historyScreen;
        /// <summary>
        /// Receiver id for transfers, set by onView; startButtonclick sends whatever it holds, so a
        /// transfer is meant to follow a view click.
        /// </summary>
        public string user_id_;
        public Text user_id_txt;
        public Text name_txt;
        public InputField amount_send_users;
       
        void Start()
        {
            currentHistoryPageIndex = 0;
            viewTransactionScreen.SetActive(false);
            ToggleHistoryPopUp(true, currentHistoryPageIndex);
        }

        private void OnEnable()
        {
        }

        /// <summary>
        /// Overload taking an event name from a UI button; any name other than "back" or
        /// "closeView" only plays the click sound and calls ToggleButtonLock.
        /// </summary>
        public void OnClickOnButton(string eventName)
        {
            SoundManager.instance.PlaySound(Sounds.Click);
            MainMenuController.instance.ToggleButtonLock(true);

            if (eventName == "back")
            {
                MainMenuController.instance.ToggleScreen(ScreenType.PLAYER_PROFILE);
            }
            else if (eventName == "closeView")
            {
                t_historyScreen.SetActive(true);
                viewTransactionScreen.SetActive(false);
            }
        }

        /// <summary>
        /// Parameterless overload: refreshes the user records before returning to the main menu.
        /// </summary>
        public void OnClickOnButton()
        {
            Debug.Log("Button is back");
            SoundManager.instance.PlaySound(Sounds.Click);
            MainMenuController.instance.ToggleButtonLock(true);
            MainMenuController.instance.FetchUserRecords();
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU);

        }
        /// <summary>
        /// Unity defers Destroy until the end of the frame, so childCount stays fixed during this
        /// loop and the forward index reaches every child; with isShow false the list is only
        /// cleared.
        /// </summary>
        public void ToggleHistoryPopUp(bool isShow, int historyIndex = 0)
        {
            for (int i = 0; i < historyContainer.childCount; i++)
            {
                Destroy(historyContainer.GetChild(i).gameObject);   // remove all child objects of history container
            }

            if (isShow)
            {
                // The fetching screen shown here is removed by transaction_data once the request
                // completes.
                MainMenuController.instance.ToggleScreen(ScreenType.FETCHING_DATA);
                StartCoroutine(transaction_data());
            }
        }
        public IEnumerator transaction_data()
        {


            Debug.Log("transaction data api call satrt");
            WWWForm form = new WWWForm();
            form.AddField("userId", GlobalGameManager.instance.GetPlayerPersonalDetails().userId);
            UnityWebRequest requist = UnityWebRequest.Post("http://game-server.example:2001/getMyReferalcodeUsers",form);
            yield return requist.SendWebRequest();
            Debug.Log("transaction responce = " + requist.downloadHandler.text);


            // Any request error gives null instead of parsing, so a failed request and an empty
            // array both reach the "No record found" branch.
            List<user_details_refered> tr = string.IsNullOrEmpty(requist.error) ? JsonConvert.DeserializeObject<List<user_details_refered>>(requist.downloadHandler.text) : null;
            MainMenuController.instance.DestroyOldScreens(ScreenType.FETCHING_DATA);

            if (tr != null && tr.Count > 0)
            {
                SpawnHistoryData_(tr);
            }
            else
            {
                MainMenuController.instance.ShowMessage("No record found", () =>
                {
                    MainMenuController.instance.ToggleScreen(ScreenType.PLAYER_PROFILE);
                });
                // Clears any rows still in the container after the message is queued.
                ToggleHistoryPopUp(false, 0);
            }


        }

        /// <summary>
        /// Renders transaction rows from a LitJson object whose "result" array entries carry
        /// transactionDate, mainWallet, transactionMode, balance, transactionType,
        /// transactionAmount and transactionStatus.
        /// </summary>
        void SpawnHistoryData(JsonData data)
        {

            for (int i = 0; i < data["result"].Count; i++)
            {
                GameObject g = Instantiate(historyElementPrefabs, historyContainer);  // spawning history data
                DateTime t = Convert.ToDateTime(data["result"][i]["transactionDate"].ToString());
                string main_money_ =("+" +  data["result"][i]["mainWallet"].ToString());
                string Transaction_mode = data["result"][i]["transactionMode"].ToString();
                // Balance minus main wallet, clamped at zero: balance 150 and mainWallet 100 give
                // 50, while balance 80 gives -20, which becomes 0.
                var winingamount_c = int.Parse(data["result"][i]["balance"].ToString()) - int.Parse(data["result"][i]["mainWallet"].ToString());
                if (winingamount_c <= 0)
                {
                    winingamount_c = 0;
                }
                string winingamount = winingamount_c.ToString();
                // Row numbers are 1-based.
                g.transform.Find("no").GetComponent<Text>().text = (i + 1).ToString();
                // Date parts are not zero-padded, so minute 7 shows as 7 rather than 07.
                g.transform.Find("Date").GetComponent<Text>().text = t.Day + "/" + t.Month + "/" + t.Year + "   " + t.Hour + ":" + t.Minute + ":" + t.Second; // date

                string amount = "";
                // Only the exact type "Deposit" gets a plus sign and green; every other type gets
                // a minus sign and red.
                if (data["result"][i]["transactionType"].ToString() == "Deposit")
                {
                    amount = "+" + data["result"][i]["transactionAmount"].ToString();
                    g.transform.Find("Amount").GetComponent<Text>().text = amount;
                    g.transform.Find("Amount").GetComponent<Text>().color = Color.green;
                }
                else
                {
                    amount = "-" + data["result"][i]["transactionAmount"];
                    g.transform.Find("Amount").GetComponent<Text>().text = amount;
                    g.transform.Find("Amount").GetComponent<Text>().color = Color.red;
                }

                // Any status containing "Success" shows Success; everything else shows Failed.
                if (data["result"][i]["transactionStatus"].ToString().Contains("Success"))
                {
                    g.transform.Find("Status").GetComponent<Text>().text = "Success";
                }
                else
                {
                    g.transform.Find("Status").GetComponent<Text>().text = "Failed";
                    string failureMsg = data["result"][i]["transactionStatus"].ToString();
                }
            }
        }
        /// <summary>
        /// Spawns one row per referred user; the prefab needs children named Header_, Date and
        /// view, since Find returns null otherwise.
        /// </summary>
        void SpawnHistoryData_(List<user_details_refered> _data)
        {
            Debug.Log("transaction lenth  =  " + _data.Count);
            MainMenuController.instance.DestroyOldScreens(ScreenType.FETCHING_DATA);
            for (int i = 0; i < _data.Count; i++)
            {
                // data is a new local on each pass, so each listener below captures its own user
                // instead of the last one in the list.
                user_details_refered data = _data[i];

              
            
                    GameObject g = Instantiate(historyElementPrefabs, historyContainer);  // spawning history data
           
                    g.transform.Find("Header_").GetComponent<Text>().text= data.name;
                
               
                
                // Uses DateTime's default ToString, so the format follows the current culture.
                g.transform.Find("Date").GetComponent<Text>().text = data.signup_date.ToString();
                g.transform.Find("view").GetComponent<Button>().onClick.AddListener(() => { onView(data.user_id,data.name); });
                
            }
            
        }
        void onView(string user_id,string name)
        {
            // The shown id is the numeric id plus 100000, so "42" displays as 100042; a
            // non-numeric id makes Convert.ToInt32 throw FormatException.
            user_id_txt.text = "User Id : " + (Convert.ToInt32(user_id) + 100000);
            name_txt.text = "Name : " + name;
            user_id_ = user_id;
            viewTransactionScreen.SetActive(true);

                  }

        /// <summary>
        /// Validates the typed amount before starting the transfer coroutine.
        /// </summary>
        public void submit_button()
        {
            // Rejects empty text, "0" or a non-positive number; text that is not an integer makes
            // Convert.ToInt32 throw instead of showing a message.
            if(amount_send_users.text.Length<=0 || amount_send_users.text == "0" || Convert.ToInt32(amount_send_users.text) <= 0)
            {
                MainMenuController.instance.ShowMessage("Please Enter Amount", () => { });
                return;
            }
            // Rejects amounts equal to or above the main wallet: with a wallet of 500, 499 passes
            // and 500 is refused.
            if (Convert.ToInt32(amount_send_users.text) >= Convert.ToInt32(GlobalGameManager.instance.GetPlayerPersonalDetails().mainWallet))
            {
                MainMenuController.instance.ShowMessage("Insufficient Balance", () => { });

                return;
            }
            StartCoroutine(startButtonclick());
        }
        /// <summary>
        /// Posts senderId, recieverId and amount, then shows the raw response body as the message
        /// whatever its content; closing it refreshes records and returns to the profile.
        /// </summary>
        IEnumerator startButtonclick()
        {
            Debug.Log("transaction data api call satrt");
            WWWForm form = new WWWForm();
            form.AddField("senderId", GlobalGameManager.instance.GetPlayerPersonalDetails().userId);
            form.AddField("recieverId", user_id_);
            form.AddField("amount", amount_send_users.text);
            UnityWebRequest requist = UnityWebRequest.Post("https://game-server.example:2001/transferAmountBitweenUsers", form);
            yield return requist.SendWebRequest();
            Debug.Log("transaction responce = " + requist.downloadHandler.text);

           
            MainMenuController.instance.ShowMessage(requist.downloadHandler.text, () => {
                MainMenuController.instance.FetchUserRecords();
                MainMenuController.instance.ToggleScreen(ScreenType.PLAYER_PROFILE); });
        }
        /// <summary>
        /// Handles only GetTransactionHistoryData responses; any other request type is just logged
        /// as an error.
        /// </summary>
        public void OnServerResponseFound(RequestType requestType, string serverResponse, bool isShowErrorMessage, string errorMessage)
        {
            // The loading screen is removed before any branch, so it also goes away on errors.
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);

            if (requestType == RequestType.GetTransactionHistoryData)
            {
                if (isShowErrorMessage)
                {
                    // When errors are flagged, a non-empty error message takes precedence over the
                    // empty-response check; both reset the page index and return to the profile.
                    if (errorMessage.Length > 0)
                    {
                        currentHistoryPageIndex = 0;
                        MainMenuController.instance.ShowMessage(errorMessage, () => { MainMenuController.instance.ToggleScreen(ScreenType.PLAYER_PROFILE); });

                        return;
                    }
                    else if (serverResponse.Length <= 0)
                    {
                        currentHistoryPageIndex = 0;
                        MainMenuController.instance.ShowMessage("Server response not found.", () => { MainMenuController.instance.ToggleScreen(ScreenType.PLAYER_PROFILE); });

                        return;
                    }
                }

                // Expects a "success" field parseable as an int; only 1 with a non-empty "result"
                // array renders rows.
                JsonData optJsonData = JsonMapper.ToObject(serverResponse);
                if (int.Parse(optJsonData["success"].ToString()) == 1)
                {
                    if (optJsonData["result"].Count > 0)
                    {
                        SpawnHistoryData(optJsonData);
                    }
                    else
                    {
                        MainMenuController.instance.ShowMessage("No record found", () =>
                        {
                            MainMenuController.instance.ToggleScreen(ScreenType.PLAYER_PROFILE);
                        });
                        ToggleHistoryPopUp(false, 0);
                    }
                }
            }
            else
            {
                Debug.LogError("Unahdled server response found in wallet manager = " + requestType);
            }
        }


       
    }
    /// <summary>
    /// Shape of each array entry deserialized by Newtonsoft in transaction_data; properties are
    /// matched to JSON keys by name.
    /// </summary>
    public class user_details_refered
    {

        public string user_id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Newtonsoft converts the JSON value to a DateTime during deserialization.
        /// </summary>
        public DateTime signup_date { get; set; }
    }
   
}
