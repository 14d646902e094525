/*
 * Fills a prize pool row with its rank and formatted credits and places it on a parent page.
 */
using UnityEngine;
using UnityEngine.UI;

public class CPrizePoolPanel : MonoBehaviour
{
	public Text RankText;
	public Text PrizePoolText;

	public void Init(int _Rank, int _PrizePool, int _PositnionOffsetY, RectTransform _ParentPage)
	{
		RankText.text = "Rank: " + _Rank;
		PrizePoolText.text = UserManager.Instance.FormatCredits(_PrizePool);
		gameObject.GetComponent<Transform>().SetParent(_ParentPage);
		transform.localScale = new Vector3(1, 1, 1);
		// The offset is negated, so larger values place the row lower.
		transform.localPosition = new Vector3(0, -_PositnionOffsetY, 0);
	}
}
