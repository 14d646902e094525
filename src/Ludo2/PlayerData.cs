using UnityEngine;

namespace Ludo2
{
    /// <summary>
    /// A player at the table: the user id the server knows them by, their name and profile picture
    /// </summary>
    [System.Serializable]
    public class PlayerData
    {
        public int userId;
        public string userName;
        public Texture2D profileTexture;
    }
}
