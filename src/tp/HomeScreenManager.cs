using UnityEngine;
using UnityEngine.UI;

namespace tp
{
    /// <summary>
    /// The home screen of the tables: the player's picture in its header
    /// </summary>
    public class HomeScreenManager : MonoBehaviour
    {
        public static HomeScreenManager instance;

        public Image profileImg;

        void Awake()
        {
            instance = this;
        }
    }
}
