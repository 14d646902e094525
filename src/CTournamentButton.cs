/*
 * A tournament list entry shows a tournament's name, description, entry cost and prize pool. Its
 * play, replay and info buttons store the tournament in UserManager before passing control to the
 * menu or tournament controller. Init parents the entry under the given page and sets which
 * buttons show. For an entry with time left, Update counts that time down every frame. When the
 * time runs out, the entry switches from replay to the play or get-credits buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class CTournamentButton : MonoBehaviour
{
    public TournamentControllerScript TournamentController;

    public Text NameText;
    public Text DescText;
    public Text EntryCostText;
    public Text PrizePoolText;
    public Button PlayButton;
    public Button PlayButtonOff;
    public Button RePlayButton;
    public Text RePlayTimeText;
    public GameObject GetCreditsButton;

    private string m_ID;
    private string m_Type;
    private int m_Bet;
    private bool m_IsActive;
    private int m_SpinCount;
    private float m_TimeLeft;
    private int m_Score;
    private int m_WinSum;
    private bool m_IsBonusGameActive;
    private int m_BonusIconType;
    private int m_BonusSpinCount;
    private int m_EntryCost;
    private int m_Credits;

    private RectTransform m_ParentPage;

    public void Init(TournamentControllerScript Delegate, string _ID, string _Type, int _Bet, bool _IsActive, int _SpinCount, float _TimeLeft, int _Score, int _WinSum, bool _IsBonusGameActive, int _BonusIconType, int _BonusSpinCount, int _EntryCost, int _Credits, string _Name, string _Description, int _PrizePool, int _PositnionOffsetY, RectTransform _ParentPage)
    {
        TournamentController = Delegate;

        m_ID = _ID;
        m_Type = _Type;
        m_Bet = _Bet;
        m_IsActive = _IsActive;
        m_SpinCount = _SpinCount;
        m_TimeLeft = _TimeLeft;
        m_Score = _Score;
        m_WinSum = _WinSum;
        m_IsBonusGameActive = _IsBonusGameActive;
        m_BonusIconType = _BonusIconType;
        m_BonusSpinCount = _BonusSpinCount;
        m_EntryCost = _EntryCost;
        m_Credits = _Credits;

        NameText.text = _Name;
        DescText.text = _Description;
        
        // Entry-cost and prize-pool texts are optional; a null reference skips the text.
        if (EntryCostText != null) EntryCostText.text = UserManager.Instance.FormatCredits(_EntryCost);
        if (PrizePoolText != null) PrizePoolText.text = UserManager.Instance.FormatCredits(_PrizePool);

        gameObject.GetComponent<Transform>().SetParent(_ParentPage);
        // Scale and local position are reset after reparenting under the page.
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

        UpdateButtonState();
    }

    private void Update()
    {
        // Only counts while positive, so an entry with no time left never runs this.
        if (m_TimeLeft > 0f)
        {
            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft >= 0f)
            {
                UpdateTimeText();
            }

            // On the frame the time crosses zero the countdown text is not rewritten, but the
            // button state switches and hides it.
            if (m_TimeLeft <= 0f)
            {
                UpdateButtonState();
            }
        }
    }

    public void OnPlayButtonClick()
    {
        TournamentController.MenuController.PlaySoundButtonClick();
        SetCurrentTournament();
        // The argument is false for a fresh entry and true for resuming a running one.
        TournamentController.MenuController.RunSlotInTournament(false);
    }

    public void OnRePlayButtonClick()
    {
        TournamentController.MenuController.PlaySoundButtonClick();
        SetCurrentTournament();
        TournamentController.MenuController.RunSlotInTournament(true);
    }

    /// <summary>
    /// With time left, only replay and its countdown show. Otherwise PlayButton shows only with
    /// enough credits, and PlayButtonOff and GetCreditsButton show only without them.
    /// </summary>
    private void UpdateButtonState()
    {
        bool hasTimeLeft = m_TimeLeft > 0f;
        bool enoughCredits = m_Credits >= m_EntryCost;

        if (hasTimeLeft) UpdateTimeText();
        RePlayButton.gameObject.SetActive(hasTimeLeft);
        RePlayTimeText.gameObject.SetActive(hasTimeLeft);
        PlayButton.gameObject.SetActive(enoughCredits && !hasTimeLeft);
        PlayButtonOff.gameObject.SetActive(!enoughCredits && !hasTimeLeft);

        if (GetCreditsButton != null) GetCreditsButton.gameObject.SetActive(!enoughCredits && !hasTimeLeft);
    }

    /// <summary>
    /// Formats the time as mm:ss; minutes are not capped at 59, so 125.7 gives "02:05" and 3700
    /// gives "61:40".
    /// </summary>
    private void UpdateTimeText()
    {
        if (m_TimeLeft <= 0f)
        {
            RePlayTimeText.text = "00:00";
            return;
        }

        string strMinutes = Mathf.Floor(m_TimeLeft / 60.0f).ToString("00");
        string strSeconds = Mathf.Floor(m_TimeLeft % 60.0f).ToString("00");

        RePlayTimeText.text = strMinutes + ":" + strSeconds;
    }

    /// <summary>
    /// With time left, the saved state and ID are resumed. Otherwise a fresh entry is built with a
    /// null ID, spin count and time from UserManager, zero score and win, no bonus, and bonus icon
    /// -1.
    /// </summary>
    private void SetCurrentTournament()
    {
        bool hasTimeLeft = m_TimeLeft > 0f;

        CCurrentTournamentData tournamentData = new CCurrentTournamentData(
            hasTimeLeft ? m_ID : null,
            m_Type,
            m_Bet,
            hasTimeLeft ? m_SpinCount : UserManager.Instance.GetTournamentSpunCount(),
            hasTimeLeft ? Mathf.CeilToInt(m_TimeLeft) : UserManager.Instance.GetTournamentTime(),
            hasTimeLeft ? m_Score : 0,
            hasTimeLeft ? m_WinSum : 0,
            hasTimeLeft ? m_IsBonusGameActive : false,
            hasTimeLeft ? m_BonusIconType : -1,
            hasTimeLeft ? m_BonusSpinCount : 0
        );

        // Type, entry cost and bet are also stored separately from the data object.
        UserManager.Instance.SetCurrentTournament(tournamentData);
        UserManager.Instance.SetCurrentTournamentType(m_Type);
        UserManager.Instance.SetCurrentTournamentEntryCost(m_EntryCost);
        UserManager.Instance.SetCurrentTournamentBet(m_Bet);
    }

    public void InfoButtonPressed()
    {
        TournamentController.MenuController.PlaySoundButtonClick();

        SetCurrentTournament();
        TournamentController.InfoButtonPressed(); 
    }
}
