/*
 * Empties the five input fields of the login screen manager whenever this object is enabled, so a
 * reopened form starts blank. Login_Screen_Management.instance must already be set.
 */
using UnityEngine;

namespace tp
{
    public class TextClear : MonoBehaviour
    {
        private void OnEnable()
        {

            Login_Screen_Management.instance.name_txt.text = "";
            Login_Screen_Management.instance.email_txt.text = "";
            Login_Screen_Management.instance.mobile_txt.text = "";
            Login_Screen_Management.instance.password_txt.text = "";
            Login_Screen_Management.instance.confirm_txt.text = "";
        }
    }
}
