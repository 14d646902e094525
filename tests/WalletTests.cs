/*
 * Exercises the wallet and account screens: buying coin packages or an entered amount through a
 * payment gateway, the bonus after returning from payment, withdrawal, identity checks, transfers
 * to referred users and profile updates. Each test builds server answers with the base class
 * helpers, drives the UI with commands and typed text, and then reads back the requests. Bodies
 * are read with Body when the app sent JSON and with Field when it sent form fields.
 */
using System.Linq;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The second app's wallet and account: add cash, withdraw, KYC, referrals and profile.</summary>
    public class WalletTests : SecondAppTest
    {
        /// <summary>
        /// Two coin packages: Starter gives 50 coins for 50, and Gold gives 600 coins for 500,
        /// which yields the 20% offer checked below.
        /// </summary>
        const string Packages = "{\"status\":true,\"result\":[{\"CP_ID\":\"1\",\"CP_NAME\":\"Starter\",\"CP_COINS\":\"50\",\"CP_AMOUNT\":\"50\"},{\"CP_ID\":\"2\",\"CP_NAME\":\"Gold\",\"CP_COINS\":\"600\",\"CP_AMOUNT\":\"500\"}]}";

        static string Gateway(string slug, string url, string extra)
        {
            // One enabled gateway entry; extra is placed inside a JSON string without escaping, so
            // callers must pass its quotes already escaped.
            return "{\"status\":true,\"result\":[{\"id\":\"3\",\"status\":\"1\",\"client_status\":\"1\",\"api_url\":\"" + url + "\",\"unique_slug\":\"" + slug + "\",\"extra_data\":\"" + extra + "\"}]}";
        }

        /// <summary>
        /// Parses the body of the last request to the path as JSON, and throws if there is none.
        /// </summary>
        JObject Body(string path) { return JObject.Parse(m_Server.Requests.Last(r => r.Path == path).Body); }

        static string Field(string body, string name)
        {
            // Reads one field from a URL-encoded form body; a missing field gives null.
            return System.Web.HttpUtility.ParseQueryString(body)[name];
        }

        static void Type(string field, string text) { Host.Command("type " + field + " " + text); }

        void OpenAddCash(string gateway)
        {
            SavedPlayer();
            // /barcode.png answers a placeholder for the manual gateway's bar code image;
            // /bonusAdd is served so a bonus request would succeed if sent.
            Serve(("/login", Asha), ("/getSettings", UpToDate), ("/getpaymentGatewayes", gateway), ("/getcoinpackages", Packages), ("/barcode.png", "PNG"),
                ("/bonusAdd", "{\"status\":true,\"message\":\"Bonus added\"}"));
            StartMenu();
            Host.Command("HandleUiEvents ADD_CASH");
            Host.Run(1);
        }

        [Fact]
        public void AddCashBuildsThePackagesAndOpensTheGatewayForAPackageOrAnAmountOfTenOrMore()
        {
            OpenAddCash(Gateway("paygateway", "https://pay.example/gw/", ""));
            Transform[] packages = Host.Find<PaymentManager>().coinpackage_context.Cast<Transform>().ToArray();
            Assert.Equal(new[] { "50", "600" }, packages.Select(p => p.Find("coin").GetComponent<Text>().text));
            // Gold's offer is (600 − 500) / 500 = 20%; Starter's 50 coins for 50 show no offer, so
            // its badge is hidden.
            Assert.Equal("+20%", packages[1].Find("offer/Text").GetComponent<Text>().text);
            Assert.False(packages[0].Find("offer").gameObject.activeSelf);

            packages[1].GetComponent<Button>().Click();
            // The gateway URL is the api_url, then an order id of "Ord" plus digits, then user
            // 101, package id 2 and amount 500.
            Assert.Matches("^https://pay.example/gw/Ord[0-9]+/101/2/500$", Application.OpenedUrls.Last());

            Type("amountField", "5");
            Host.Command("OnClickOnPurchase");
            Assert.Equal("The amount should be at least 10", Message());

            Type("amountField", "600");
            Host.Command("oninputfield_value_change");
            // A typed 600 shows a bonus of 30, which is 5% of 600.
            Assert.Equal("Bonus\n30", Host.Find<PaymentManager>().Bonus_txt.text);
            Host.Command("OnClickOnPurchase");
            // A typed amount has no package, so the package id in the URL is 0.
            Assert.EndsWith("/101/0/600", Application.OpenedUrls.Last());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AManualGatewayShowsTheUpiPanelWithItsIdAndBarCode()
        {
            // The extra data is a list whose first value is the UPI id and whose second is the bar
            // code image address.
            OpenAddCash(Gateway("manual", "", "[{\\\"value\\\":\\\"cardgame@upi\\\"},{\\\"value\\\":\\\"https://cdn.example/barcode.png\\\"}]"));
            Host.Find<PaymentManager>().coinpackage_context.GetChild(0).GetComponent<Button>().Click();

            Assert.True(Host.Find<PaymentManager>().menualpaymentgateway_pnl.activeSelf);
            Assert.Equal("cardgame@upi", GlobalGameManager.instance.paymentgateway_menualupi);
            // The first package's amount, 50, becomes the selected UPI amount.
            Assert.Equal("50", GlobalGameManager.instance.selected_upiamount);
            Assert.NotNull(GlobalGameManager.instance.barcodeImageMenual);
        }

        [Fact]
        public void BackFromThePaymentPageTheBonusIsAskedForOnlyOnceTheWalletGrew()
        {
            OpenAddCash(Gateway("paygateway", "https://pay.example/gw/", ""));
            // The page was opened to add 500 while the wallet stood at 250.
            Host.Command("set PaymentManager.amountToAdd 500");
            Host.Command("set PaymentManager.previousAmount 250");
            // The log-in answer still reports 250.50, so the wallet has not grown and no bonus is
            // asked for.
            Host.Command("DestroyWebView");
            Host.Run(1);
            Assert.DoesNotContain(m_Server.Requests, r => r.Path == "/bonusAdd");

            // The payment page was paid: the server now answers the grown wallet.
            Serve(("/login", Asha.Replace("250.50", "750.50")), ("/getSettings", UpToDate), ("/bonusAdd", "{\"status\":true,\"message\":\"Bonus added\"}"));
            Host.Command("DestroyWebView");
            Host.Run(1);
            Assert.Equal("101", (string)Body("/bonusAdd")["userId"]);
            Assert.Equal("500", (string)Body("/bonusAdd")["amount"]);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AWithdrawalIsRefusedWithoutAnUpiIdOrUnderTwentyThenSent()
        {
            SavedPlayer();
            Serve(("/withdraw", "{\"success\":1,\"message\":\"ok\"}"));
            // The fruit menu's withdrawal form is used without any log-in answer being served.
            Start("FruitMenu");
            fruit_dagger.withdrow_request withdraw = Host.Find<fruit_dagger.withdrow_request>();
            // Choosing UPI makes the UPI id a required field.
            Host.Command("set_isOn true @upi");

            Host.Command("send_request");
            Assert.Equal("Please Enter UPI ID.", withdraw.error_txt.text);
            Type("upiid", "asha@upi");
            Type("amount", "10");
            Host.Command("send_request");
            Assert.Equal("Minimum Amount to Withdraw is 20.", withdraw.error_txt.text);
            // Neither refusal reaches the server.
            Assert.Empty(m_Server.Requests);

            Type("amount", "50");
            Host.Command("send_request");
            Host.Run(0.5f);
            string body = m_Server.Requests.Single().Body;
            // The request is form-encoded with the chosen type, the UPI id and the amount.
            Assert.Equal(("upi", "asha@upi", "50"), (Field(body, "type"), Field(body, "upi_id"), Field(body, "amount")));
            Assert.Equal("WithDraw Request is send Successfully.", withdraw.error_txt.text);
            Assert.StartsWith("https://", Address("/withdraw"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void KycChecksTheAadhaarNumberThenSendsTheNameNumberAndBothCapturedSides()
        {
            SavedPlayer();
            Serve(("/login", Asha), ("/getSettings", UpToDate), ("/PhpApis/index.php/Kyc/addKyc", "{\"status\":true,\"message\":\"KYC submitted\"}"));
            StartMenu();
            Host.Command("HandleUiEvents KYC");
            Host.Run(1);
            Host.Command("showEditAadharPanScreen true");

            // A 4-digit entry is refused; the 12-digit number in the next step is accepted.
            Type("fieldInput", "1234");
            Host.Command("OnFieldSubmit");
            Assert.Equal("Please enter valid Aadhaar number.", Message());
            Host.Command("OnClickOnOk");
            Host.Run(1);

            // The steps are: number, name, choice of capture type, then capture and continue
            // twice, once per card side, then submit.
            foreach (string line in new[] { "type fieldInput 234567890123", "OnFieldSubmit", "type fieldInput Asha", "OnFieldSubmit",
                "OnSelectCaptureType true", "OnClickOnCapture", "OnClickOnContinue", "OnClickOnCapture", "OnClickOnContinue", "OnSubmitDetails" })
                Host.Command(line);
            Host.Run(0.5f);
            JObject kyc = Body("/PhpApis/index.php/Kyc/addKyc");
            Assert.Equal(("234567890123", "Asha", "9000000001"), ((string)kyc["aadharNo"], (string)kyc["aadharUserName"], (string)kyc["mobile"]));
            // Both sides must arrive as non-empty base64 image data.
            Assert.NotEmpty(System.Convert.FromBase64String((string)kyc["aadharFrontImg"]));
            Assert.NotEmpty(System.Convert.FromBase64String((string)kyc["aadharBackImg"]));
            Assert.Equal("KYC submitted", Message());
            Host.Command("OnClickOnOk");
            // Dismissing the success message also closes the edit panel.
            Assert.False(Ludo2.KYCScreenScript.instance.editAadharPanScreen.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ReferredUsersAreListedAndABalanceIsSentToOneOfThem()
        {
            SavedPlayer();
            Serve(("/login", Asha), ("/getSettings", UpToDate), ("/transferAmountBitweenUsers", "Amount transferred"),
                ("/getMyReferalcodeUsers", "[{\"user_id\":\"102\",\"name\":\"Ravi\",\"signup_date\":\"2024-01-05T10:30:00\"}]"));
            StartMenu();
            Host.Command("HandleUiEvents PLAYER_PROFILE");
            Host.Run(1);
            Host.Command("show referrals");
            Host.Run(0.5f);

            Ludo2.Refered_Users_ users = Host.Find<Ludo2.Refered_Users_>();
            // Each referred user becomes a row whose header shows the name.
            Assert.Equal("Ravi", users.historyContainer.GetChild(0).Find("Header_").GetComponent<Text>().text);
            Host.Command("click view");
            Assert.Equal("Name : Ravi", users.name_txt.text);

            Host.Command("submit_button");
            // Submitting with no amount is stopped before any transfer request.
            Assert.Equal("Please Enter Amount", Message());
            Host.Command("OnClickOnOk");
            Host.Run(1);
            Type("amount_send_users", "50");
            Host.Command("submit_button");
            Host.Run(0.5f);
            string body = m_Server.Requests.Single(r => r.Path == "/transferAmountBitweenUsers").Body;
            // The transfer sends sender 101, the log-in user id, and receiver 102 from the
            // referral list as form fields.
            Assert.Equal(("101", "102", "50"), (Field(body, "senderId"), Field(body, "recieverId"), Field(body, "amount")));
            // The plain-text answer is shown as is in the message box.
            Assert.Equal("Amount transferred", Message());
            Assert.StartsWith("https://", Address("/transferAmountBitweenUsers"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AReferralListTheServerFailsToSendShowsNoRecordAndGoesBackToTheProfile()
        {
            SavedPlayer();
            // /getMyReferalcodeUsers is not served, so the referral request fails.
            Serve(("/login", Asha), ("/getSettings", UpToDate));
            StartMenu();
            Host.Command("HandleUiEvents PLAYER_PROFILE");
            Host.Run(1);
            Host.Command("show referrals");
            Host.Run(0.5f);

            Assert.Equal("No record found", Message());
            // After the failure the fetching-data screen must be gone, not left open behind the
            // message.
            Assert.DoesNotContain(ScreenType.FETCHING_DATA, Screens());
            Host.Command("OnClickOnOk");
            Host.Run(1);
            Assert.Contains(ScreenType.PLAYER_PROFILE, Screens());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheProfileSavesTheNameAndChosenAvatarThenUploadsAGalleryPicture()
        {
            SavedPlayer();
            Serve(("/login", Asha), ("/getSettings", UpToDate), ("/updateName", "{\"success\":1,\"message\":\"ok\"}"),
                ("/updateimage", "{\"data\":\"p.png\",\"msg\":\"file saved successfully\"}"));
            StartMenu();
            Host.Command("HandleUiEvents PLAYER_PROFILE");
            Host.Run(1);

            Host.Command("Save_name_btn");
            // Saving without a state is refused before any request.
            Assert.Equal("Please select state", Message());
            Host.Command("OnClickOnOk");
            Host.Run(1);
            Type("state", "Kerala");
            // Turning on the first avatar toggle makes avatar0 the profile image after saving.
            Host.Command("set_isOn true @Toggle");
            Host.Command("Save_name_btn");
            Host.Run(0.5f);
            string body = m_Server.Requests.Single(r => r.Path == "/updateName").Body;
            Assert.Equal(("Asha", "Kerala"), (Field(body, "name"), Field(body, "state")));
            Assert.Equal("avatar0", GlobalGameManager.playerProfileImage.name);
            Assert.Equal("Name is updated successfully", Message());

            Host.Command("OnClickOnProfile");
            Host.Run(0.5f);
            // The picture upload is a multipart form carrying a userid part.
            Assert.Contains("name=\"userid\"", m_Server.Requests.Single(r => r.Path == "/updateimage").Body);
            Assert.NotNull(PlayerProfileManager.instance.profileImage.transform.Find("Mask/Photo").GetComponent<RawImage>().texture);
            // After the upload no avatar picker remains open.
            Assert.Null(Host.Find<avatar_controller>());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
