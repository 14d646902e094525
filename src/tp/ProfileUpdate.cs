/*
 * Drives the profile screen. It fills text fields and the avatar image from the shared DataManager
 * values, switches between the avatar and password sub-panels, and sends two authenticated PUT
 * requests to the server. Password changes go through UpdateData, which collects a
 * newline-separated error string from the three input fields and starts OnchangePassword only when
 * that string stays empty. Avatar picks go through ChnageAvtarButtons, which updates the images
 * and DataManager.avtarId before starting OnAvtarChange, so the posted form carries the new id. A
 * successful JSON reply is copied back into DataManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace tp
{
    public class ProfileUpdate : MonoBehaviour
    {
        public Text username;
        public Text totalAmount;
        public Text lostAmount;
        public Text winAmount;
        public Text totalgame;
        public Text wingame;
        public Text lostgame;

        public InputField oldpass_txt;
        public InputField newpass_txt;
        public InputField confirm_txt;

        public GameObject avtarPanel;
        public GameObject changepassPanel;
        public GameObject EditPanel;

        public Image profileImg;
        public Sprite[] profileSprites;

        /// <summary>
        /// Set in Awake to the component that woke most recently, so other scripts can reach the
        /// profile screen through it.
        /// </summary>
        public static ProfileUpdate instance;

        public GameObject ErrorMsg;
        public Text errorMsg;
        /// <summary>
        /// Holds validation messages between UpdateData calls and is emptied only by
        /// closeErrorPanel. If UpdateData runs twice without closing the panel, the second set of
        /// messages is appended after the first.
        /// </summary>
        public string err = "";

        public GameObject HistoryPanel;
        /// <summary>
        /// A value of 1 shows the history panel and any other value hides it.
        /// </summary>
        public void HistorybtnClick(int i)
        {
            if(i == 1)
            {
                HistoryPanel.SetActive(true);
            }
            else
            {
                HistoryPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Runs every time the screen is shown, so figures changed elsewhere since the last visit
        /// are redrawn, and the avatar sub-panel is selected again.
        /// </summary>
        void OnEnable()
        {
            ProfileSetData();
            avtarPanel.SetActive(true);
            changepassPanel.SetActive(false);

        }
        void Awake()
        {
            instance = this;
            avtarPanel.SetActive(true);
            changepassPanel.SetActive(false);
        }

        /// <summary>
        /// Only the total amount is formatted to two decimals ("0.00" turns 12.5 into "12.50"). The
        /// win and loss counts fill both the amount labels and the game-count labels.
        /// </summary>
        public void ProfileSetData()
        {
            totalAmount.text = DataManager.Instance.amount.ToString("0.00");
            lostAmount.text = DataManager.Instance.loss.ToString();
            winAmount.text = DataManager.Instance.won.ToString();
            totalgame.text = DataManager.Instance.totalGamesPlayed.ToString();
            wingame.text = DataManager.Instance.won.ToString();
            lostgame.text = DataManager.Instance.loss.ToString();
            username.text = DataManager.Instance.userName.ToString ();

            // avtarId is one-based, so id 1 selects profileSprites[0]. An id of 0, or one larger
            // than the array length, throws IndexOutOfRangeException.
            profileImg.sprite = profileSprites[DataManager.Instance.avtarId - 1];
        }

        /// <summary>
        /// A value of 1 opens the edit panel, 2 closes it, and any other value changes nothing.
        /// </summary>
        public void EditPanelChange(int i)
        {
            if (i == 1)
            {
                EditPanel.SetActive(true);
            }
            if (i == 2)
            {
                EditPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Each field adds at most one message: an empty field is reported instead of the length
        /// check. A message gets a leading newline only when err already has text, so the first
        /// line never starts with a break. Example: an empty old password plus a four-character new
        /// password gives "Enter your old password\nNew password must be 6 character".
        /// </summary>
        public void UpdateData ()
        {
            if (oldpass_txt.text == "")
            {
                if(err!="")
                {
                    err += "\nEnter your old password";
                }
                else
                {
                    err += "Enter your old password";
                }
            }
            else if (oldpass_txt.text.Length<6)
            {
                if (err != "")
                {
                    err += "\nOld password must be 6 character";
                }
                else
                {
                    err += "Old password must be 6 character";
                }
            }

            if (newpass_txt.text == "")
            {
                if (err != "")
                {
                    err += "\nEnter your New password";
                }
                else
                {
                    err += "Enter your New password";
                }
            }
            else if (newpass_txt.text.Length < 6)
            {
                if (err != "")
                {
                    err += "\nNew password must be 6 character";
                }
                else
                {
                    err += "New password must be 6 character";
                }
            }

            if (confirm_txt.text == "")
            {
                if (err != "")
                {
                    err += "\nEnter your confirm password";
                }
                else
                {
                    err += "Enter your confirm password";
                }
            }
            else if (confirm_txt.text.Length < 6)
            {
                if (err != "")
                {
                    err += "\nConfirm password must be 6 character";
                }
                else
                {
                    err += "Confirm password must be 6 character";
                }
            }

            // This runs whatever the earlier checks found. Two empty fields compare equal, so they
            // add no mismatch line.
            if (newpass_txt.text != confirm_txt.text)
            {
                if (err != "")
                {
                    err += "\nPassword and Confirm password must be same";
                }
                else
                {
                    err += "Password and Confirm password must be same";
                }
            }

            // The request starts only when none of the checks above added text; otherwise the
            // collected messages are shown instead.
            if(err =="")
            {
                StartCoroutine(OnchangePassword());
            }
            else
            {
                ErrorMsg.SetActive(true);
                errorMsg.text = err;
            }


        }


        /// <summary>
        /// Emptying err here is what lets the next UpdateData start from an empty message list.
        /// </summary>
        public void closeErrorPanel()
        {
            err = "";
            errorMsg.text = "";
            ErrorMsg.SetActive(false);
        }


        /// <summary>
        /// UnityWebRequest.Post builds a form-encoded body, then the method is switched to PUT, and
        /// the request carries the bearer token from DataManager. On error only a log line is
        /// written and the edit panel stays open. On success the panel closes and the response body
        /// is logged without being parsed.
        /// </summary>
        public IEnumerator OnchangePassword()
        {
            WWWForm form = new WWWForm();
            form.AddField("currentPassword", oldpass_txt.text);
            form.AddField("newPassword", newpass_txt.text);
            var www = UnityEngine.Networking.UnityWebRequest.Post(TestSocketIO.myIp + "api/auth/updatepassword", form);
            www.SetRequestHeader("Authorization", "Bearer " + DataManager.Instance.token);
            // The method is changed before SendWebRequest because a request cannot be altered once
            // it has been sent.
            www.method = "PUT";

            yield return www.SendWebRequest();

            if (www.error != null)
            {
                Debug.Log("Erro1111111: " + www.error);
            }
            else
            {
                EditPanel.SetActive(false);
               Debug.Log("Text: " + www.downloadHandler.text);         
            }
        }

        /// <summary>
        /// Sends every current setting, not only the avatar: name, music, sound, avtarId and
        /// vibration, as they stand in DataManager. A reply with success true replaces registerData
        /// and copies each field back into DataManager. A reply with success false leaves
        /// DataManager as it was, except for the avtarId the caller already set.
        /// </summary>
        public IEnumerator OnAvtarChange()
        {
            print("Avatr change:::::::::");


            WWWForm form = new WWWForm();
            form.AddField("name", DataManager.Instance.userName);
            form.AddField("music", DataManager.Instance.music);
            form.AddField("sound", DataManager.Instance.sound);
            form.AddField("avtarId", DataManager.Instance.avtarId);
            form.AddField("vibration", DataManager.Instance.vibration);

            var www = UnityEngine.Networking.UnityWebRequest.Post(TestSocketIO.myIp + "api/auth/updatedetails", form);
            www.SetRequestHeader("Authorization", "Bearer " + DataManager.Instance.token);
            www.method = "PUT";

            print("999999999999999" + www.uri +"   " + form.data + ":::::::::::::" + www.error);
            yield return www.SendWebRequest();

            print("Request Send:::::::::::::");

            if (www.error != null)
            {
                Debug.Log("Erro1111111: " + www.error);
            }
            else
            {
                Debug.Log("All OK" + form);
                Debug.Log("Text: " + www.downloadHandler.text);
                // The reply is read in the RegisterData shape. JsonUtility leaves any fields
                // missing from the text at their default values.
                RegisterData dataget = JsonUtility.FromJson<RegisterData>(www.downloadHandler.text);
                if (dataget.success)
                {
                    DataManager.Instance.registerData = dataget;
                    DataManager.Instance.userName = DataManager.Instance.registerData.data.name;
                    DataManager.Instance.avtarId = DataManager.Instance.registerData.data.avtarId;
                    DataManager.Instance.totalGamesPlayed = DataManager.Instance.registerData.data.totalGamesPlayed;
                    DataManager.Instance.won = DataManager.Instance.registerData.data.won;
                    DataManager.Instance.loss = DataManager.Instance.registerData.data.loss;
                    DataManager.Instance.music = DataManager.Instance.registerData.data.music;
                    DataManager.Instance.sound = DataManager.Instance.registerData.data.sound;
                    DataManager.Instance.vibration = DataManager.Instance.registerData.data.vibration;
                    DataManager.Instance.amount = DataManager.Instance.registerData.data.amount;
                }
                else
                {
                    print("Register Error:::::::::::::::");
                }
            }
        }

        /// <summary>
        /// i is the one-based avatar id, using the same mapping as ProfileSetData. Both the profile
        /// and home-screen images change at once, before the server answers. avtarId is written
        /// before the coroutine starts because OnAvtarChange reads it when building the form.
        /// </summary>
        public void ChnageAvtarButtons(int i)
        {
            profileImg.sprite = profileSprites[i - 1];
            HomeScreenManager.instance.profileImg.sprite = profileSprites[i - 1];
            DataManager.Instance.avtarId = i;
            EditPanel.SetActive(false);
            StartCoroutine(OnAvtarChange());
        }


        /// <summary>
        /// A value of 1 shows the avatar picker and 2 shows the password panel, keeping the two
        /// mutually exclusive. Other values leave both panels as they are.
        /// </summary>
        public void ChangePanel(int i)
        {
            switch (i)
            {
                case 1:
                    avtarPanel.SetActive(true);
                    changepassPanel.SetActive(false);
                    break;
                    
                case 2:
                    avtarPanel.SetActive(false);
                    changepassPanel.SetActive(true);
                    break;

            }
        }
    }
}
