using UnityEngine;
using UnityEngine.UI;

namespace Ludo2
{
    /// <summary>
    /// The profile page: a built-in avatar chosen becomes the player's profile picture
    /// </summary>
    public class ProfileManager : MonoBehaviour
    {
        public static ProfileManager instance;

        void Awake()
        {
            instance = this;
        }

        public void OnClickOnAvatar(Image avatar)
        {
            GlobalGameManager.userProfileSprite = avatar.sprite;
            GlobalGameManager.playerProfileImage = avatar.sprite.texture;
            MainMenuController.instance.UpdateUserProfile();
        }
    }
}
