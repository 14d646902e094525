/*
 * Drives the in-game info menu and its game-over and tournament-over panels. The info pages sit in
 * a ScrollRect content container that slides vertically between a hidden offset (y = 562) and a
 * shown position (y = 0). Update animates that slide and calls OnShowed or OnHided when it ends.
 * Pages change by jumping the container sideways by one page width. Init must be called first,
 * because every other method uses the container, the audio source or the slot machine it stores.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

public class CMenuInfo : MonoBehaviour
{
    public ScrollRect ScrollRect;
    public CPayTableInfo PayTableInfo;
    public Button CloseButton;
    public Button NextButton;
    public GameObject GameOverMenuPanel;
    public GameObject TournamentOverImage;
    public AudioClip InfoClose;
    public AudioClip InfoNext;
    public Text TournamentsScoreText;

    public float ScrollSpeed = 50f;

    private Vector2 m_ScrollTo = new Vector2(0, 0);
    /// <summary>
    /// Horizontal distance between info pages in the container's anchored units.
    /// </summary>
    private float PageWidth = 1006;
    public int InfoPagesCount = 3;
    private int GameOverPageIndex = 3;
    private int TournamentOverPageIndex = 4;
    /// <summary>
    /// Squared distance at which the slide snaps to its target, meaning closer than 0.5 units.
    /// </summary>
    private float m_MinScrollOffset = 0.25f;

    /// <summary>
    /// ST_INVALID means no slide is running, so Update does nothing.
    /// </summary>
    private enum EScrollType
    {
        ST_INVALID,
        ST_SHOW,
        ST_HIDE
    }

    private RectTransform m_Container;
    private EScrollType m_ScrollType = EScrollType.ST_INVALID;
    private int m_CurrentPageIndex = 0;
    private CSlotMachineBase m_SlotMachine;
    private AudioSource m_Audio;

    private void Update()
    {
        if (m_ScrollType == EScrollType.ST_INVALID)
        {
            return;
        }

        // The lerp factor is capped at 1 so a long frame lands on the target instead of
        // overshooting. At ScrollSpeed 50 any frame of 0.02 seconds or more jumps straight there,
        // while at 60 fps each frame covers about 83% of the remaining distance.
        m_Container.anchoredPosition = Vector2.Lerp(m_Container.anchoredPosition, m_ScrollTo, Mathf.Min(ScrollSpeed * Time.deltaTime, 1.0f));

        if (Vector2.SqrMagnitude(m_Container.anchoredPosition - m_ScrollTo) < m_MinScrollOffset)
        {
            m_Container.anchoredPosition = m_ScrollTo;

            if (m_ScrollType == EScrollType.ST_SHOW)
            {
                OnShowed();
            }
            else if (m_ScrollType == EScrollType.ST_HIDE)
            {
                OnHided();
            }

            m_ScrollType = EScrollType.ST_INVALID;
        }
    }

    public void Init(CSlotMachineBase _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_Container = ScrollRect.content;

        m_Audio = GetComponent<AudioSource>();
    }

    public CPayTableInfo GetPayTableInfo()
    {
        return PayTableInfo;
    }

    public void OnNextButtonClick()
    {
        // The index wraps back to the first page. With 3 pages it goes 0, 1, 2, 0, and page 2 puts
        // the container at x = -2012. The move is instant, not animated.
        m_CurrentPageIndex = (++m_CurrentPageIndex) % InfoPagesCount;

        m_Container.anchoredPosition = new Vector2(-PageWidth * m_CurrentPageIndex, m_Container.anchoredPosition.y);

        m_Audio.PlayOneShot(InfoNext);
    }

    public void OnMenuButtonClick()
    {
        m_SlotMachine.ExitToLobby();
    }

    public void OnGetMoreCreditsButtonClick()
    {
        m_SlotMachine.ExitToFreeCredits();
    }

    public void OnTournamentsButtonClick()
    {
        m_SlotMachine.ExitToTournaments();
    }

    public void ShowInfoMenu()
    {
        // Starts the container at the hidden offset so ShowMenu can slide it down to y = 0.
        m_Container.anchoredPosition = new Vector2(m_Container.anchoredPosition.x, 562);

        SetButtonsActive(true);
        // The Next button shows but stays disabled until the slide-in finishes and OnShowed
        // enables it.
        SetButtonsInteractable(false);

        ShowMenu();
    }

    public void ShowGameOverMenu()
    {
        gameObject.SetActive(true);

        // The game-over and tournament-over panels replace the scrolling pages and are animated by
        // their own Animator trigger, not by Update.
        ScrollRect.gameObject.SetActive(false);

        GameOverMenuPanel.SetActive(true);
        SetButtonsActive(false);
        GameOverMenuPanel.GetComponent<Animator>().SetTrigger("ShowPanel");
    }

    public void ShowTournamentOverMenu(int _Score)
    {
        gameObject.SetActive(true);

        ScrollRect.gameObject.SetActive(false);
        TournamentOverImage.SetActive(true);
        SetButtonsActive(false);
        TournamentsScoreText.text = _Score.ToString();
        TournamentOverImage.GetComponent<Animator>().SetTrigger("ShowPanel");
    }

    public void HideMenu()
    {
        // A click is ignored while this AudioSource is still playing a clip.
        if (m_Audio.isPlaying == false)
        {
            SetButtonsActive(false);

            m_ScrollType = EScrollType.ST_HIDE;

            m_ScrollTo = new Vector2(m_Container.anchoredPosition.x, 562);

            m_Audio.PlayOneShot(InfoClose);
        }
    }

    private void ShowMenu()
    {
        gameObject.SetActive(true);

        m_ScrollType = EScrollType.ST_SHOW;

        m_ScrollTo = new Vector2(m_Container.anchoredPosition.x, 0);
    }

    private void SetButtonsActive(bool _IsActive)
    {
        CloseButton.gameObject.SetActive(_IsActive);
        NextButton.gameObject.SetActive(_IsActive);
    }

    private void SetButtonsInteractable(bool _IsInteractable)
    {
        NextButton.interactable = _IsInteractable;
    }

    private void OnShowed()
    {
        SetButtonsInteractable(true);
    }

    private void OnHided()
    {
        // The object is deactivated only after the slide-out reaches the hidden position.
        gameObject.SetActive(false);
    }
}
