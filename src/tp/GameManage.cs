using System.Collections.Generic;
using UnityEngine;

namespace tp
{
    /// <summary>
    /// The table's game: the seats (AllUsers, each with its PlayerDataList), the player's action
    /// panel and See button, the please-wait cover, and the table's entry fee
    /// </summary>
    public class GameManage : MonoBehaviour
    {
        public static GameManage Instance;

        public GameObject pleaseWaitWin;
        public GameObject ActionPanel;
        public GameObject SeeBtn;
        public List<GameObject> AllUsers;

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// The entry fee of the table joined: the room's price
        /// </summary>
        public float EntryFee()
        {
            return DataManager.Instance.roomPrice;
        }
    }
}
