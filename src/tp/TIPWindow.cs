using UnityEngine;
using UnityEngine.UI;

using BestHTTP.JSON;

namespace tp
{
    /// <summary>
    /// Lets the player pick a tip from a fixed ladder of amounts with plus and minus buttons and
    /// send it over the socket. bet_selector indexes betAmount, and Update disables minus at index
    /// 0 and plus at the last index. The selector goes back to the first amount whenever the window
    /// is enabled or disabled. All_Buttons maps numeric codes to showing or hiding panels, with
    /// code 5 sending the tip.
    /// </summary>
    public class TIPWindow : MonoBehaviour
    {
        public Button minus_btn, plus_btn;
        int bet_selector;
        public Text bet_amount_txt;
        public GameObject mainpanel, tippanel, shoppanel,errorPanel;


        /// <summary>
        /// Nineteen amounts from 0.1 to 500. Index 0 is the default selection.
        /// </summary>
        public float[] betAmount = new float[] { 0.1f,0.5f,1f,2f, 5f, 10f, 15f, 20f,50f,80f,100f,150f,200f,250f,300f,350f, 400f, 450f, 500f };

        void Start()
        {
            bet_amount_txt.text = betAmount[bet_selector].ToString();
        }

        /// <summary>
        /// The buttons are re-evaluated every frame, so they stay correct after any change to
        /// bet_selector.
        /// </summary>
        void Update()
        {
            if (bet_selector == 0)
            {
                minus_btn.interactable = false;
            }
            else
            {
                minus_btn.interactable = true;
            }

            if (bet_selector == (betAmount.Length - 1))
            {
                plus_btn.interactable = false;
            }
            else
            {
                plus_btn.interactable = true;
            }
        }

        #region Buttons
        public void All_Buttons(int i)
        {
            if (i == 1)
            {
                mainpanel.SetActive(true);
            }

            if (i == 2)
            {
                mainpanel.SetActive(false);
            }

            if (i == 3)
            {
                tippanel.SetActive(true);
            }
            if (i == 4)
            {
                tippanel.SetActive(false);
            }

            if (i == 5)
            {
                // A tip is allowed only when the balance after tipping still covers the table's
                // entry fee and the balance is above 1. Example: a balance of 12 with a tip of 2
                // and a fee of 10 gives 10 >= 10, so it is sent; with a fee of 11 the error panel
                // opens. Both panels close either way.
                if( (DataManager.Instance.amount - betAmount[bet_selector]) >= GameManage.Instance.EntryFee() && (DataManager.Instance.amount > 1))
                {
                    print(bet_selector);
                    print(betAmount[bet_selector]);

                    JSONObject obj = new JSONObject();
                    obj.AddField("userId", DataManager.Instance.userId);
                    obj.AddField("roomId", DataManager.Instance.roomId);
                    obj.AddField("amount", betAmount[bet_selector]);
                    // This window always sends tableChange as 0.
                    obj.AddField("tableChange", 0);
                    TestSocketIO.Instance.SendData("tip", obj, "");

                }
                else
                {
                    errorPanel.SetActive(true);
                }
               
                mainpanel.SetActive(false);
                tippanel.SetActive(false);
            }
            if (i == 6)
            {
                shoppanel.SetActive(true);
            }
            if (i == 7)
            {
                shoppanel.SetActive(false);
            }
        }


        /// <summary>
        /// Requires bet_selector to be below the last index, which Update enforces by disabling the
        /// plus button there. Decrease likewise relies on the disabled minus button at index 0.
        /// </summary>
        public void Increase_BetAmount_BTN()
        {
            bet_selector++;

            bet_amount_txt.text = betAmount[bet_selector].ToString();
        }
        public void Decrease_BetAmount_BTN()
        {
            bet_selector--;

            bet_amount_txt.text = betAmount[bet_selector].ToString();
        }
        #endregion

        /// <summary>
        /// Starting from index 0 on every open means a tip amount from an earlier visit is never
        /// kept.
        /// </summary>
        public void OnEnable()
        {
            bet_selector = 0;
            bet_amount_txt.text = betAmount[bet_selector].ToString();
        }

        private void OnDisable()
        {
            bet_selector = 0;
            bet_amount_txt.text = betAmount[bet_selector].ToString();
        }


    }
}
