/*
 * Shows one row of tournament history: name, date, place and prize, with a take button or a live
 * countdown for a pending result. Init places the row under the scroll content, Update counts down
 * and asks the parent menu to refresh the history when time runs out, and the take button hands
 * the stored ID, prize and place to the parent's TakePrize.
 */
using UnityEngine;
using UnityEngine.UI;

public class CTournamentHistoryPanel : MonoBehaviour
{
    public Text NmeText;
    public Text DateText;
    public Text PlaceText;
    public Text PrizeText;

    public Button TakeButton;

    float                       m_PendingTime = 0;
    private string              m_ID;
    private int                 m_Prize;
    private int                 m_Place;
    TournamentHistoryControllerScript m_ParentMenu;

    public void Init(string _Nme, int _PendingTime, string _Date, int _Place, int _Prize, int _PositnionOffsetY, bool _ShowTakeButton, string _ID, RectTransform _ParentPage, TournamentHistoryControllerScript _ParentMenu)
    {
        m_ParentMenu = _ParentMenu;
        m_PendingTime = _PendingTime;
        m_ID = _ID;
        m_Prize = _Prize;
        m_Place = _Place;

        NmeText.text = _Nme;
        DateText.text = _Date;
        // A place of -1 shows "Pending", and a prize of -1 shows the pending countdown instead of
        // an amount.
        PlaceText.text = _Place == -1 ? "Pending" : _Place.ToString();
        PrizeText.text = _Prize == -1 ? GetTimeText(_PendingTime) : _Prize.ToString();

        gameObject.GetComponent<Transform>().SetParent(_ParentPage);
        // The scale is reset after reparenting, because SetParent keeps world transforms by
        // default.
        transform.localScale = new Vector3(1, 1, 1);
        // Example: an offset of 160 puts the row at local y = -230.
        transform.localPosition = new Vector3(0, -_PositnionOffsetY - 70, 0);

        TakeButton.gameObject.SetActive(_ShowTakeButton);
        PrizeText.gameObject.SetActive(!_ShowTakeButton);
    }
    private void Update()
    {
        if (m_PendingTime <= 0)
            return;

        m_PendingTime -= Time.deltaTime;
        if (m_PendingTime >= 0)
            PrizeText.text = GetTimeText(m_PendingTime);

        // The refresh is requested once, because later frames return early when m_PendingTime is
        // at or below zero.
        if (m_PendingTime <= 0)
            m_ParentMenu.UpdateHistory();
    }

    public void OnTakePrizeButtonClick()
    {
        m_ParentMenu.MenuController.PlaySoundButtonClick();
        m_ParentMenu.TakePrize(m_ID, m_Prize, m_Place);

        // The button is hidden straight away, without waiting for the server reply.
        TakeButton.gameObject.SetActive(false);
        PrizeText.gameObject.SetActive(true);
    }

    string GetTimeText(float _Time)
    {
        // Example: 125 seconds gives "02:05".
        string Mins = Mathf.Floor(_Time / 60).ToString("00");
        string Secs = Mathf.Floor(_Time % 60).ToString("00");
        return Mins + ":" + Secs;
    }
}
