using UnityEngine;

namespace Ludo2
{
    /// <summary>
    /// The KYC page: shows or hides the screen where the Aadhaar or PAN details are entered
    /// </summary>
    public class KYCScreenScript : MonoBehaviour
    {
        public static KYCScreenScript instance;
        public GameObject editAadharPanScreen;

        void Awake()
        {
            instance = this;
        }

        public void showEditAadharPanScreen(bool isShow)
        {
            editAadharPanScreen.SetActive(isShow);
        }
    }
}
