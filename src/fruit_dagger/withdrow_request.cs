/*
 * Drives a withdrawal form. upi_behavior switches which input fields are editable based on the upi
 * toggle. send_request validates the fields for the chosen mode and the amount, then starts a
 * coroutine. The coroutine posts the details, reads the JSON reply into withdraw and, on success,
 * lowers the player's locally stored coins and refreshes the wallet. error_pnl and error_txt show
 * both validation errors and the server's outcome.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft;
using Newtonsoft.Json;
using UnityEngine.Networking;
using System.Collections;

namespace fruit_dagger
{
    public class withdrow_request:MonoBehaviour
    {

        public InputField upiid;
        public InputField acoountno;
        public InputField ifsc;
        public InputField name;
        public InputField amount;
        public Toggle upi;
        public GameObject upi_check;
        public GameObject account_check;
        public GameObject error_pnl;
        public Text error_txt;

        public Toggle account;

        /// <summary>
        /// Set by upi_behavior, but send_request and send_request_ read upi.isOn directly rather
        /// than this flag.
        /// </summary>
        public bool isupi;
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Both branches clear all four detail fields, so switching mode discards anything typed;
        /// the amount field is left as it is.
        /// </summary>
        public void upi_behavior()
        {
            if (upi.isOn)
            {
                isupi = true;
                Debug.Log("upi enable");
                upiid.interactable=true;
                acoountno.interactable = false;
                name.interactable = false;
                ifsc.interactable = false;

                acoountno.text = "";
                name.text = "";
                ifsc.text = "";
                upiid.text = "";
            }
            else
            {
                isupi = false;
                Debug.Log("upi disabnable");
                upiid.interactable = false;
                acoountno.interactable = true;
                name.interactable = true;
                ifsc.interactable = true;

                acoountno.text = "";
                name.text = "";
                ifsc.text = "";
                upiid.text = "";

            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, showing one message. In bank
        /// mode, account number, name and IFSC are checked before the amount; in UPI mode only the
        /// UPI ID is.
        /// </summary>
        public void send_request()
        {
            Debug.Log(upi_check.active);
            Debug.Log(upi_check.active);
            
            if (!upi.isOn)
            {
                if (acoountno.text.Length<=0)
                {
                    error_pnl.SetActive(true);
                    error_txt.text = "Please Enter Account No.";
                    return;
                }
                if (name.text.Length<=0)
                {
                    error_pnl.SetActive(true);
                    error_txt.text = "Please Enter name.";
                    return;
                }
                if (ifsc.text.Length<=0)
                {
                    error_pnl.SetActive(true);
                    error_txt.text = "Please Enter IFSC Code No.";
                    return;
                }
            }
            else
            {
                if (upiid.text.Length<=0)
                {
                    error_pnl.SetActive(true);
                    error_txt.text = "Please Enter UPI ID.";
                    return;
                }
            }

            if (amount.text.Length<=0)
            {
                error_pnl.SetActive(true);
                error_txt.text = "Please Enter Amount.";
                return;
            }
            else
            {
                // Convert.ToInt32 throws on text that is not a whole number, which ends the method
                // before any request starts.
                int amt = Convert.ToInt32(amount.text);
                // The minimum accepted amount is 20. For example, "19" shows the minimum-amount
                // message, while "20" passes.
                if (amt<=19)
                {
                    error_pnl.SetActive(true);
                    error_txt.text = "Minimum Amount to Withdraw is 20.";
                    return;
                }
            }
            StartCoroutine(send_request_());
        }
        IEnumerator send_request_()
        {
            Debug.Log("transaction data api call satrt");
            WWWForm form = new WWWForm();
            form.AddField("user_id", GlobalGameManager.instance.GetPlayerPersonalDetails().userId);
            // The type field tells the server which group of details applies.
            if (upi.isOn)
            {
                form.AddField("type", "upi");
                
            }
            else
            {
                form.AddField("type", "bank");
            }
            // Both the bank and UPI fields are sent whatever the type. The inactive group carries
            // whatever text it holds, which is empty after upi_behavior has run.
            form.AddField("bank_account_no", acoountno.text);
            form.AddField("bank_ifsc_code", ifsc.text);
            form.AddField("bank_account_name", name.text);
            form.AddField("upi_id", upiid.text);
            form.AddField("amount", amount.text);

            UnityWebRequest requist = UnityWebRequest.Post("https://game-server.example:2001/withdraw", form);
            // Yields until the request finishes; the response text is parsed straight after.
            yield return requist.SendWebRequest();
            Debug.Log("transaction responce = " + requist.downloadHandler.text);
            withdraw responce = JsonConvert.DeserializeObject<withdraw>(requist.downloadHandler.text);
            if (responce.success==1)
            {
                error_pnl.SetActive(true);
                error_txt.text = "WithDraw Request is send Successfully.";
                // coins is stored as a string, so it is converted, reduced and written back. For
                // example, "500" minus an amount of "100" stores "400" before the wallet display
                // is refreshed.
                GlobalGameManager.instance.GetPlayerPersonalDetails().coins = (Convert.ToInt32(GlobalGameManager.instance.GetPlayerPersonalDetails().coins) - Convert.ToInt32(amount.text)).ToString();
                MenuManager.instance.referesh_wallet();
            }
            else
            {
                error_pnl.SetActive(true);
                error_txt.text = responce.message;
            }

        }
    }

    /// <summary>
    /// Shape of the withdraw reply: success equal to 1 means the request was accepted; any other
    /// value shows message to the player.
    /// </summary>
    public class withdraw
    {
        public int success;
        public string message;

    }
}
