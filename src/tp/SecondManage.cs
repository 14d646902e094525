/*
 * Counts down from ten in secondTxt each time the object is enabled, after resetting
 * VariationManager's data. secMinus repeats once per second from the moment it starts; when s
 * drops below zero, it stops itself and hides the variation canvas.
 */
using UnityEngine;
using UnityEngine.UI;


namespace tp
{
    public class SecondManage : MonoBehaviour
    {
        public Text secondTxt;
        public static SecondManage Instance;
        public int s = 10;
        void Awake()
        {
            Instance = this;
        }
        void OnEnable()
        {
            s = 10;
            VariationManager.Instance.ResetData();
            GetSeconds();
        }
        public void GetSeconds()
        {
            // With a delay of 0, the first tick runs immediately, so 10 appears on the first call.
            InvokeRepeating("secMinus", 0, 1f);
        }
        public void CancelSecondInvoke()
        {
            CancelInvoke("secMinus");
        }
        public void secMinus()
        {
            // Ticks at 0 to 10 seconds show 10 down to 0, leaving s at -1. The tick at about 11
            // seconds takes the else branch.
            if (s >= 0)
            {
                secondTxt.text = s.ToString();
                s--;
            }
            else
            {
                CancelInvoke("secMinus");
                VariationManager.Instance.VariationCanvas.SetActive(false);

            }
        }
    }
}
