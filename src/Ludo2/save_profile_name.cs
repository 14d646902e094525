/*
 * Edits the player's profile. On start it fills in the name and mobile number, then validates the
 * name, referral code and state. On save it first applies the selected avatar, then posts the
 * name, state and referral code as a form. The local name and label are updated only when the
 * server returns success 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;
using Newtonsoft.Json;

namespace Ludo2
{
public class save_profile_name : MonoBehaviour
{

    public InputField name_txt;
    public InputField referralcode;
    public InputField mobilenumber_txt;
    public InputField state;

    public static save_profile_name instance;
    public Text p_name_txt;
    public Transform profilecontext;


    private void Awake()
    {
        instance = this;
    }
    void Start()
    {


        // A name containing "USER_12" is treated as a placeholder, so the field is left blank
        // instead.
        if (!GlobalGameManager.instance.GetPlayerPersonalDetails().userName.Contains("USER_12"))
        {
            name_txt.text = GlobalGameManager.instance.GetPlayerPersonalDetails().userName;
        }
        mobilenumber_txt.text = GlobalGameManager.instance.GetPlayerPersonalDetails().mobileNo;
    }

    public void Save_name_btn()
    {
        if (name_txt.text.Contains("USER_12"))
        {
            MainMenuController.instance.ShowMessage("Please enter valid name");
            return;
        }
        // A referral code equal to the player's own code is rejected.
        if (referralcode.text == GlobalGameManager.instance.GetPlayerPersonalDetails().referralCode)
        {
            MainMenuController.instance.ShowMessage("Please enter valid referral Code");
            return;
        }
        // Any state text shorter than three characters counts as not selected.
        if (state.text.Length < 3)
        {
            MainMenuController.instance.ShowMessage("Please select state");
            return;
        }
        // The avatar is applied before the request is sent, and before the empty-name check in
        // savename_c, so it changes even if the save fails.
        changeprofile();
        StartCoroutine(savename_c());

    }
    public void changeprofile()
    {
        // Every child except the upload button is expected to hold a Toggle in its first child.
        // The Image of the checked one is passed to ProfileManager.
        foreach (Transform child in profilecontext)
        {
            if (child.name != "BtnUploadPicture")
            {
                if (child.GetChild(0).GetComponent<Toggle>().isOn)
                {
                    ProfileManager.instance.OnClickOnAvatar(child.GetChild(0).transform.GetChild(0).GetChild(0).GetComponent<Image>());
                }
            }
        }
    }
    IEnumerator savename_c()
    {
        // An empty name sends nothing and shows a prompt.
        if (name_txt.text.Length > 0)
        {
            WWWForm form = new WWWForm();
            form.AddField("user_id", GlobalGameManager.instance.GetPlayerPersonalDetails().userId);
            form.AddField("name",name_txt.text);
            form.AddField("state", state.text);
            form.AddField("referal_code", referralcode.text);
            UnityWebRequest request = UnityWebRequest.Post("http://game-server.example:2001/updateName", form);
            yield return request.SendWebRequest();
            Debug.Log("update name responce = " + request.downloadHandler.text);
            savenameandotherdetails_responce tr = JsonConvert.DeserializeObject<savenameandotherdetails_responce>(request.downloadHandler.text);
            // If the response text cannot be turned into an object, a generic retry message is
            // shown.
            if (tr == null)
            {
                MainMenuController.instance.ShowMessage("Something went wrong, please try again");
                yield break;
            }
            if (tr.success == 1)
            {
                GlobalGameManager.instance.GetPlayerPersonalDetails().userName = name_txt.text;
                p_name_txt.text = name_txt.text;
                // The profile panel hides itself once the player dismisses the success message.
                MainMenuController.instance.ShowMessage("Name is updated successfully", () => { this.gameObject.SetActive(false); });
            }
            else
            {
                MainMenuController.instance.ShowMessage(tr.message);
            }



        }
        else
        {
            MainMenuController.instance.ShowMessage("Please Enter A Valid Name");
            yield break;
        }

    }
    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// Shape of the server's JSON reply: success is 1 on success, and message is shown otherwise.
    /// </summary>
    public class savenameandotherdetails_responce
    {
        public int success;
        public string message;

    }

}
}
