/*
 * Controls a gift and emoji picker. Buttons 1 to 5 remember which slot opened the window and
 * button 6 closes it. Choosing an emoji sends a "chatemit" socket message for the current user and
 * room whose text is "_emogi_:" followed by the emoji index. removeEmoji later puts the gift
 * sprite back on the remembered slot's button.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.JSON;

namespace tp
{
    public class SendGift : MonoBehaviour
    {
        public GameObject GiftWin;
        public Button[] btn;
        public Sprite[] emoji;
        public Sprite gift;
        int k;
        public static SendGift instance;
        void Awake()
        {
            instance = this;
        }
        public void All_Button(int i)
        {
            if ((i == 1) || (i == 2) || (i == 3) || (i == 4) || (i == 5))
            {
                // Slot numbers are one-based and k is zero-based, so slot 1 maps to btn[0]. Values
                // outside 1 to 6 do nothing.
                k = i - 1;
                GiftWin.SetActive(true);
            }
            if (i == 6)
            {
                GiftWin.SetActive(false);
            }
        }
        public void EmojiButtons(int i)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("userId", DataManager.Instance.userId);
            obj.AddField("roomId", DataManager.Instance.roomId);
            obj.AddField("Message", "_emogi_:" + i);
            TestSocketIO.Instance.SendData("chatemit", obj, "");
            GiftWin.SetActive(false);
        }
        public void removeEmoji()
        {
            btn[k].GetComponent<Image>().sprite = gift;
        }
    }
}
