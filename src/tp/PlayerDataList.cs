using UnityEngine;

namespace tp
{
    /// <summary>
    /// A seat of the table: the user seated there, and the pack object shown while the seat plays
    /// </summary>
    public class PlayerDataList : MonoBehaviour
    {
        public GameObject pack;
        public string userId;
    }
}
