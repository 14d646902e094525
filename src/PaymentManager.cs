/*
 * Drives the coin shop: it lists coin packages as purchase buttons, opens the chosen payment
 * gateway, and after the player returns logs in again to read the wallet and asks for a bonus if
 * the balance grew. Start fetches the gateway list when GlobalGameManager holds no gateway URL. It
 * then either fetches packages or rebuilds them from a response string cached on
 * GlobalGameManager. Package buttons call ShowWebView, which opens a browser page or, for the
 * manual gateway, shows a manual payment panel. DestroyWebView, OnServerResponseFound and
 * CheckIfAmountAdded form a chain: the Login response updates the stored wallet points, a larger
 * balance triggers an AddBonus request, and its response returns to the main menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class PaymentManager : MonoBehaviour
{
    /// <summary>
    /// Typed purchase amount, read by OnClickOnPurchase and by oninputfield_value_change.
    /// </summary>
    public InputField amountField;
    /// <summary>
    /// Bonus sent in the AddBonus request and the value DestroyWebView checks for zero. This class
    /// never assigns it or previousAmount.
    /// </summary>
    public float amountToAdd;
    /// <summary>
    /// Wallet value from before payment. The bonus is requested only when the new wallet total is
    /// strictly greater than this.
    /// </summary>
    public float previousAmount;

    public Text Bonus_txt, total_get_txt;
    public GameObject menualpaymentgateway_pnl;
    private void Start()
    {
        Debug.LogError("start calling from payment manager");
        // An empty stored URL starts the gateway fetch as a coroutine. Start does not wait for it
        // before building the package buttons.
        if (string.IsNullOrEmpty(GlobalGameManager.instance.paymentgateway_url))
        {

           StartCoroutine(Getpaymentgateways());
        }

        // With a cached package response, buttons are rebuilt from it with no request and no
        // loading screen. coin_package_add does not write this cache.
        if (string.IsNullOrEmpty(GlobalGameManager.instance.coinpackangeresponce))
        {
            StartCoroutine(coin_package_add());

        }
        else
        {
            coinresponce Response = JsonConvert.DeserializeObject<coinresponce>(GlobalGameManager.instance.coinpackangeresponce);

            if (Response.status) // if responce return as true
            {
                foreach (coin_packages obj in Response.result)
                {
                    GameObject mychalegeobj = Instantiate(Prefab_coinpacjage, coinpackage_context);
                    // This path shows the offer badge when coins exceed ten per unit of amount.
                    // For amount 100 and coins 1500, 1000 < 1500, so the badge shows and
                    // (1500*10)/100 - 100 = 50 gives "+50%". Integer division drops any fraction.
                    if (Convert.ToInt32(obj.CP_AMOUNT) * 10 < Convert.ToInt32(obj.CP_COINS))
                    {
                        mychalegeobj.transform.Find("offer").gameObject.SetActive(true);
                        mychalegeobj.transform.Find("offer/Text").GetComponent<Text>().text = "+" + ((Convert.ToInt32(obj.CP_COINS) * 10) / Convert.ToInt32(obj.CP_AMOUNT) - 100).ToString() + "%";
                    }
                    else
                    {
                        mychalegeobj.transform.Find("offer").gameObject.SetActive(false);

                    }

                    mychalegeobj.transform.Find("coin").GetComponent<Text>().text = obj.CP_COINS;
                    mychalegeobj.transform.Find("amount").GetComponent<Text>().text = obj.CP_AMOUNT + "₹";

                    // Icon tier by amount: under 100 uses sprite 0, under 10000 sprite 1, under
                    // 30000 sprite 2, under 50000 sprite 3, and anything larger sprite 4. For
                    // amount 500 that is sprite 1, so coin_huze_sprite needs at least five
                    // entries.
                    if (Convert.ToInt32(obj.CP_AMOUNT) < 100)
                    {
                        mychalegeobj.transform.Find("Image").GetComponent<Image>().sprite = coin_huze_sprite[0];
                    }
                    else if (Convert.ToInt32(obj.CP_AMOUNT) < 10000)
                    {
                        mychalegeobj.transform.Find("Image").GetComponent<Image>().sprite = coin_huze_sprite[1];

                    }
                    else if (Convert.ToInt32(obj.CP_AMOUNT) < 30000)
                    {
                        mychalegeobj.transform.Find("Image").GetComponent<Image>().sprite = coin_huze_sprite[2];

                    }
                    else if (Convert.ToInt32(obj.CP_AMOUNT) < 50000)
                    {
                        mychalegeobj.transform.Find("Image").GetComponent<Image>().sprite = coin_huze_sprite[3];

                    }
                    else
                    {
                        mychalegeobj.transform.Find("Image").GetComponent<Image>().sprite = coin_huze_sprite[4];
                    }
                    // Copied into locals made fresh on each pass, so each button's listener keeps
                    // its own package amount and id.
                    string amount = obj.CP_AMOUNT;
                    string ID = obj.CP_ID;

                    mychalegeobj.GetComponent<Button>().onClick.AddListener(() => OnClickOnPurchase_auto(amount, ID));
                }

            }
        }
    }

    /// <summary>
    /// Posts an empty form and walks every returned gateway. Qualifying entries write the chosen
    /// gateway, and any manual payment details, onto GlobalGameManager.
    /// </summary>
    public IEnumerator Getpaymentgateways()
    {

     

        WWWForm form = new WWWForm();


        UnityWebRequest request = UnityWebRequest.Post("http://api.cardgame-server.example:2001/getpaymentGatewayes", form);

        yield return request.SendWebRequest();


        //----------read responce 
        
        Debug.Log("paymentgateways URLs = "+ request.downloadHandler.text);
        // The body is deserialized without checking for a network error. A failed request leaves
        // the stored URL empty, so the next Start tries again.
        paymentgatewayes_responce Response = JsonConvert.DeserializeObject<paymentgatewayes_responce>(request.downloadHandler.text);
        if (Response.status) // if responce return as true
        {
            foreach (paymentgatewayes_data obj in Response.result)
            {
                // Only gateways with both status fields equal to "1" are used. When several
                // qualify, the last one in the list decides paymentgateway_url.
                if (obj.status == "1" && obj.client_status == "1")
                {


                    if (obj.unique_slug=="manual")
                    {
                        GlobalGameManager.instance.paymentgateway_url = "manual";

                        // extra_data is itself a JSON list. Its first entry's value is taken as
                        // the upi_id and its second as the barcode image URL, so it needs at least
                        // two entries.
                        List<menualpaymentresponce_> temp = JsonConvert.DeserializeObject<List<menualpaymentresponce_>>(obj.extra_data);

                        menualpaymentresponce_data temp1 = new menualpaymentresponce_data();
                        temp1.upi_id = temp[0].value;
                        temp1.BarCodeUrl = temp[1].value;
                        GlobalGameManager.instance.paymentgateway_menualupi = temp1.upi_id;
                        GlobalGameManager.instance.paymentgateway_barcodeurl = temp1.BarCodeUrl;
                        // The download finishes later. The barcode sprite reaches
                        // GlobalGameManager only when this callback fires, under the name
                        // "barcode" plus the gateway id.
                        WebServices.instance.DownloadImage_banner(temp1.BarCodeUrl, "barcode" + obj.id, delegate (Sprite downloadedSprite, string imageName)
                        {
                            GlobalGameManager.instance.barcodeImageMenual = downloadedSprite;
                        });

                    }
                    else
                    {
                        // For other gateways api_url becomes a prefix, and ShowWebView appends the
                        // order, user, package and amount parts straight onto it.
                        GlobalGameManager.instance.paymentgateway_url = obj.api_url;
                    }
                }
            }

        }



    }

    
    /// <summary>
    /// Clears old package buttons, shows the loading screen while the request is pending, then
    /// builds one button per package.
    /// </summary>
    public IEnumerator coin_package_add()

    {
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true, true);
        // Removing the old buttons first keeps repeated calls from stacking duplicate packages.
        foreach (Transform child in coinpackage_context)
        {
            Destroy(child.gameObject);
        }

        UnityWebRequest request = UnityWebRequest.Get("http://api.cardgame-server.example:2001/getcoinpackages");

        yield return request.SendWebRequest();
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false, true);

        //----------read responce 
        Debug.Log(request.downloadHandler.text);
        // Buttons are built only when there was no network error and the response status is true.
        coinresponce Response = JsonConvert.DeserializeObject<coinresponce>(request.downloadHandler.text);

        if (!request.isNetworkError && Response.status) // if responce return as true
        {
            foreach (coin_packages obj in Response.result)
            {

                GameObject mychalegeobj = Instantiate(Prefab_coinpacjage, coinpackage_context);
                //offer
                if (Convert.ToInt32(obj.CP_AMOUNT) < Convert.ToInt32(obj.CP_COINS))
                {

                    mychalegeobj.transform.Find("offer").gameObject.SetActive(true);
                    Debug.LogError("total amount  = " + obj.CP_AMOUNT);
                    Debug.LogError("total Coins  = " + obj.CP_COINS);
                    int related_total = (Convert.ToInt32(obj.CP_COINS) - Convert.ToInt32(obj.CP_AMOUNT));
                    Debug.LogError("amounr remaing  = " + related_total);
                    Debug.LogError("amounr remaing persanatge   = " + (related_total / float.Parse(obj.CP_AMOUNT)));

                    mychalegeobj.transform.Find("offer/Text").GetComponent<Text>().text = "+" + ((related_total / float.Parse(obj.CP_AMOUNT)) * 100f).ToString() + "%";
                }
                else
                {
                    mychalegeobj.transform.Find("offer").gameObject.SetActive(false);

                }

                mychalegeobj.transform.Find("coin").GetComponent<Text>().text = obj.CP_COINS;
                mychalegeobj.transform.Find("amount").GetComponent<Text>().text = obj.CP_AMOUNT + "₹";

                if (Convert.ToInt32(obj.CP_AMOUNT) < 100)
                {
                    mychalegeobj.transform.Find("Image").GetComponent<Image>().sprite = coin_huze_sprite[0];
                }
                else if (Convert.ToInt32(obj.CP_AMOUNT) < 10000)
                {
                    mychalegeobj.transform.Find("Image").GetComponent<Image>().sprite = coin_huze_sprite[1];

                }
                else if (Convert.ToInt32(obj.CP_AMOUNT) < 30000)
                {
                    mychalegeobj.transform.Find("Image").GetComponent<Image>().sprite = coin_huze_sprite[2];

                }
                else if (Convert.ToInt32(obj.CP_AMOUNT) < 50000)
                {
                    mychalegeobj.transform.Find("Image").GetComponent<Image>().sprite = coin_huze_sprite[3];

                }
                else
                {

                    mychalegeobj.transform.Find("Image").GetComponent<Image>().sprite = coin_huze_sprite[4];
                }
                string amount = obj.CP_AMOUNT;
                string ID = obj.CP_ID;

                // Each button passes its own package's amount and id to OnClickOnPurchase_auto.
                mychalegeobj.GetComponent<Button>().onClick.AddListener(() => OnClickOnPurchase_auto(amount, ID));
            }

        }

    }
    
    public GameObject Prefab_coinpacjage;
    public Transform coinpackage_context;

    public Sprite[] coin_huze_sprite;


    public void oninputamount()
    {

    }

    /// <summary>
    /// Sends AddBonus only when newAmount is greater than previousAmount. For example,
    /// previousAmount 200 and newAmount 700 sends amountToAdd, while equal or lower values do
    /// nothing.
    /// </summary>
    public void CheckIfAmountAdded(float newAmount)
    {
        if (previousAmount < newAmount)
        {
            // Both fields go out as strings built by interpolation from USER_ID and amountToAdd.
            AddBonus addBonus = new AddBonus
            {
                userId = $"{GlobalGameManager.USER_ID}",
                amount = $"{amountToAdd}"
            };
            string responseData = JsonMapper.ToJson(addBonus);
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true, true, "");
            // The reply comes back to OnServerResponseFound under RequestType.AddBonus.
            WebServices.instance.SendRequest(RequestType.AddBonus, responseData, true, true, OnServerResponseFound);
        }
    }

    public void DestroyWebView()
    {
        // An amount of exactly zero skips the login round trip and goes straight back to the main
        // menu with refreshed records.
        if (amountToAdd == 0)
        {
            //Neither purchase not any bonus received
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true, true);
            MainMenuController.instance.FetchUserRecords(false);
        }
        else
        {
            PlayerPersonalDetails playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
            LoginData loginData = new LoginData();
            LoginType loginType = GlobalGameManager.instance.GetLoginType();
            // Mobile logins send the phone number and password. Any other login type sends
            // socialId as both identifier and password, with the other type label.
            loginData.email = loginType == LoginType.MobileNo ? playerPersonalDetails.mobileNo : playerPersonalDetails.socialId;
            loginData.password = loginType == LoginType.MobileNo ? playerPersonalDetails.password : playerPersonalDetails.socialId;
            loginData.LoginType = loginType == LoginType.MobileNo ? "phone" : "Facebook";
            loginData.deviceId = GlobalGameManager.instance.GetDeviceId();
            string json = JsonMapper.ToJson(loginData);
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true,true,"");
            // The login reply is handled by the Login branch of OnServerResponseFound, which then
            // calls CheckIfAmountAdded.
            WebServices.instance.SendRequest(RequestType.Login, json, true, true, OnServerResponseFound);
        }
    }

    /// <summary>
    /// Shared reply handler for both requests. A non-empty error message wins first, then an empty
    /// body, and otherwise the request type picks the branch.
    /// </summary>
    public void OnServerResponseFound(RequestType requestCode, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        Debug.Log("Enter in method OnServerResponseFound serverResponse = "+ serverResponse +" requestCode = " + requestCode);
        if (!string.IsNullOrEmpty(errorMessage))
        {
            if (isShowErrorMessage)
            {
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Server response not found.";
                }
                MainMenuController.instance.ShowMessage(errorMessage);
            }

            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);
        }
        else if (string.IsNullOrEmpty(serverResponse))
        {
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);
            MainMenuController.instance.ShowMessage("Server response not found.");
        }
        else if (requestCode == RequestType.Login)
        {
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);
            Debug.Log(serverResponse);
            JsonData accountData = JsonMapper.ToObject(serverResponse);
            PlayerPersonalDetails details = GlobalGameManager.instance.GetPlayerPersonalDetails();
            if (accountData["status"].Equals(true))
            {
                // A missing or empty mainWallet is stored as "000". Otherwise the value has its
                // decimals removed before it goes into gamePoints[0].
                if (accountData["result"]["mainWallet"] != null&& accountData["result"]["mainWallet"].ToString().Length>0)
                {
                    details.gamePoints[0] = Utility.DeleteDecimals(accountData["result"]["mainWallet"].ToString());
                }
                else
                {
                    details.gamePoints[0] = "000";
                }

                GlobalGameManager.instance.SetPlayerPersonalDetails(details);

                // The stored wallet string is parsed as a float for the bonus check. For example,
                // "700" against previousAmount 200 leads to an AddBonus request.
                CheckIfAmountAdded(float.Parse(details.gamePoints[0]));
            }
            else
            {
                string message = "";
                // The raw body is searched for the word "response". If it appears anywhere, the
                // message is read from that key; otherwise it is read from "message".
                if (serverResponse.Contains("response"))
                {
                    message = accountData["response"].ToString();
                }
                else
                {
                    message = accountData["message"].ToString();
                }

                if (message.Contains("User Not Verified"))
                {
                    string emailAddress = accountData["result"][0]["emailId"].ToString();
                }
                else if (message.Contains("User is blocked by admin"))
                {
                    // Offers a button that opens the portal URL; the cancel action does nothing.
                    MainMenuController.instance.ShowMessage(message + " get in touch with us to unblock your record", () =>
                    {
                        Application.OpenURL(GlobalGameManager.instance.GetPortalURL());
                    }, () =>
                    {
                    }, "Contact Us", "Cancel");
                }
                else if (!(message.Contains("Device Id not matched")||message.Length<=0) && isShowErrorMessage)
                {
                    MainMenuController.instance.ShowMessage(message);
                }
            }
        }
        else if (requestCode == RequestType.AddBonus)
        {
            MainMenuController.instance.DestroyOldScreens(ScreenType.LOADING);
            Debug.Log(serverResponse);

            JsonData jsonData = JsonMapper.ToObject(serverResponse);
            jsonData["message"].ToString().Contains("success");

            // Whatever the message says, a bonus reply returns to the main menu and fetches the
            // user records again.
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true, true);
            MainMenuController.instance.FetchUserRecords(false);
        }
        else
        {
            Debug.LogError("Unhandled Server response " + requestCode);
        }
    }

    public void ShowWebView(string amount)
    {
        // The order reference is "Ord" plus Random.Range(10000, 9999999), which returns 10000 to
        // 9999998 because the int maximum is exclusive. The package id segment is fixed at 0.
        Application.OpenURL("https://pay.cardgame-portal.example/register/paycashfree/Ord" + UnityEngine.Random.Range(10000, 9999999) + "/" + GlobalGameManager.USER_ID + "/0/" + amount);
    }

    public void ShowWebView(string amount, string id)
    {
        // Parts are joined straight after the gateway prefix in this order: "Ord" plus a random
        // number, user id, package id, amount.
        string URL = GlobalGameManager.instance.paymentgateway_url + "Ord" + UnityEngine.Random.Range(10000, 9999999) + "/" + GlobalGameManager.USER_ID + "/" + id + "/" + amount;
        // For the manual gateway no page opens. The amount is saved on GlobalGameManager and the
        // manual payment panel is shown instead.
        if (GlobalGameManager.instance.paymentgateway_url != "manual")
        {
            Debug.LogError("URl = " + URL);
            Application.OpenURL(URL);
        }
        else
        {
            GlobalGameManager.instance.selected_upiamount = amount;
            menualpaymentgateway_pnl.SetActive(true);
        }
    }

    public void OnClickOnPurchase()
    {
        if (string.IsNullOrEmpty(amountField.text))
        {
            MainMenuController.instance.ShowMessage("Please enter valid amount");
        }
        else if (int.Parse(amountField.text) >= 10)
        {
            ShowWebView(amountField.text);
        }
        else
        {
            MainMenuController.instance.ShowMessage("The amount should be at least 10");
        }
    }

    public void OnClickOnPurchase(int amount)
    {
        //do not remove
    }

    public void OnClickOnPurchase_auto(string amount,string id)
    {
        ShowWebView(amount, id);
    }
    public void oninputfield_value_change()
    {
        // Bonus tiers: 500 to 10000 earns 5 percent, so 1000 shows bonus 50 and total 1050. 30000
        // or more earns 8 percent, so 30000 shows 2400 and 32400. Amounts below 500 or between
        // 10000 and 30000 get no bonus. float.Parse throws if the field is empty or not numeric.
        if (float.Parse(amountField.text) >= 500 && float.Parse(amountField.text) <= 10000)
        {
            Bonus_txt.text = "Bonus\n" + ((float.Parse(amountField.text) / 100) * 5).ToString();
            total_get_txt.text = "TotalGet\n" + (float.Parse(amountField.text) + (float.Parse(amountField.text) / 100) * 5).ToString();

        }
        else if (float.Parse(amountField.text) >= 30000)
        {

            Bonus_txt.text = "Bonus\n" + ((float.Parse(amountField.text) / 100) * 8).ToString();
            total_get_txt.text = "TotalGet\n" + (float.Parse(amountField.text) + (float.Parse(amountField.text) / 100) * 8).ToString();
        }
        else
        {
            Bonus_txt.text = "Bonus" + "\n" + "0";
            // With no bonus the total shows the typed text unchanged.
            total_get_txt.text = "TotalGet\n" + amountField.text;
        }

  
    }


    public void OnClickOnCancelPurchase()
    {
        MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true, true);
    }



    void Update()
    {
        
    }

    #region coin packages

    /// <summary>
    /// Coin package response: a status flag and a list of packages whose numeric fields arrive as
    /// strings and are parsed with Convert.ToInt32 or float.Parse.
    /// </summary>
    public class coinresponce
    {
        public bool status;
        public List<coin_packages> result;

    }
    
    public class coin_packages
    {
        public string CP_ID;
        public string CP_NAME;
        public string CP_COINS;
        public string CP_AMOUNT;
    }
    #endregion
}


#region payment gateways 
/// <summary>
/// Gateway list response. An entry is used only when status and client_status are both "1", and
/// unique_slug "manual" selects the manual payment flow.
/// </summary>
public class paymentgatewayes_responce
{
    public bool status;
    public List<paymentgatewayes_data> result;

}

public class paymentgatewayes_data
{
    public string id;
    public string status;
    public string client_status;
    public string api_url;
    public string unique_slug;
    public string extra_data;
}
#endregion
