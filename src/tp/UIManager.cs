/*
 * On every enable, shows the user's name, avatar and coin amount from DataManager. avtarId is
 * one-based, so id 1 shows avtars[0], and the amount uses the default ToString format.
 */
using UnityEngine;
using UnityEngine.UI;


namespace tp
{
    public class UIManager : MonoBehaviour
    {
        public Text name_txt;
        public Image userImage;

        public Sprite[] avtars;

        public static UIManager Instance;

        public Text ServerCoins;
        void Awake()
        {
            Instance = this;
        }

        void OnEnable()
        {
            name_txt.text = DataManager.Instance.userName;
            userImage.sprite = avtars[DataManager.Instance.avtarId - 1];
            ServerCoins.text = DataManager.Instance.amount.ToString();
        }

    }
}
