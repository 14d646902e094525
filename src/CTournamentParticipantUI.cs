/*
 * Fills one leaderboard row with the position and name joined as "3.Name", the score, and a
 * Facebook avatar that replaces the image only if the asynchronous lookup returns a sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CTournamentParticipantUI : MonoBehaviour
{
    public Text PositionNameText;
    public Text ScoreText;
    public Image AvatarImage;

    static Dictionary<string, Sprite> CashFBAvatar;

    string m_FBId;

    public void SetData(int _Position, string _Name, string _FBId, int _Score)
    {
        PositionNameText.text = _Position + "." + _Name;
        m_FBId = _FBId;
        ScoreText.text = _Score.ToString();

        UserManager.Instance.GetFBAvatar(m_FBId, (Sprite Avatar) =>
        {
            if (Avatar)
                AvatarImage.sprite = Avatar;

        },210);
    }
}
