using UnityEngine;
using UnityEngine.UI;

namespace tp
{
    /// <summary>
    /// The log-in and sign-up forms' fields: name, email, mobile, password and its confirmation
    /// </summary>
    public class Login_Screen_Management : MonoBehaviour
    {
        public static Login_Screen_Management instance;

        public InputField name_txt;
        public InputField email_txt;
        public InputField mobile_txt;
        public InputField password_txt;
        public InputField confirm_txt;

        void Awake()
        {
            instance = this;
        }
    }
}
