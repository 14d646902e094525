/*
 * Fills one leaderboard row and places it inside a scroll page's content. It can also load the
 * avatar for the id given to Init.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CLeaderboardPanel : MonoBehaviour
{
    public Text PlaceText       = null;
    public Text NameText        = null;
    public Text Country         = null;
    public Text ScoreText       = null;
    public Image UserAvatarImage = null;

    [HideInInspector]
    public string FacebookId    = null;

    public void Init(int _Place, string _Id, string _Name, string _Country, int _Score, int _PositnionOffsetY, RectTransform _ParentPage)
    {
        FacebookId = _Id;
        PlaceText.text = _Place.ToString();
        NameText.text = _Name;
        Country.text = _Country;
        ScoreText.text = UserManager.Instance.FormatCredits(_Score);
        // SetParent keeps the world scale, which is why the local scale is reset to 1 on the next
        // line.
        gameObject.GetComponent<Transform>().SetParent(_ParentPage);

        transform.localScale = new Vector3(1, 1, 1);
        // The offset is negated so rows stack downward from the top of the content.
        transform.localPosition = new Vector3(0, -_PositnionOffsetY, 0);
    }

    public IEnumerator LoadPhotoImage()
    {
        // Waits until the avatar request finishes, and sets the sprite only if one is returned.
        yield return StartCoroutine(UserManager.Instance.GetFBAvatarCorotiune(FacebookId, (Avatar) =>
        {
            if (Avatar)
            {
                UserAvatarImage.sprite = Avatar;
            }
        }, 100));
    }
}
