/*
 * Animates a card flip for a risk game. OpenCard or CloseCard puts the card into a moving state,
 * and Update squeezes its X scale down and back up over the risk game's opening time, swapping the
 * sprite at the midpoint. Clicking a closed player card reports the selection, marks the card and
 * opens it; when that opening ends, the risk game receives the card type. Init must run before the
 * other calls.
 */
using UnityEngine;

public class CCard : MonoBehaviour
{
    private enum ECardState { CS_OPENING, CS_OPEN, CS_CLOSING, CS_CLOSE }

    private ECardState m_State;
    private ECardType m_Type;
    private bool m_IsDealer;

    private Sprite m_CardSprite;

    private Sprite m_BackSprite;

    private SpriteRenderer m_Renderer;

    private float m_OpeningTimeout;
    private float m_OpeningTime;
    private bool m_NeedChangeSpite;

    private bool m_IsSelected;

    private CRiskGameBase m_RiskGame;

    private AudioSource m_Audio;

    private Vector3 m_BaseScale;

    private Vector3 m_ClickScale;
    private float ClickScaleFactor = 0.97f;

    public void Init(CRiskGameBase _RiskGame, Sprite _BackSprite, bool _IsDealer)
    {
        m_RiskGame = _RiskGame;
        m_State = ECardState.CS_OPEN;
        m_IsDealer = _IsDealer;
        m_BackSprite = _BackSprite;
        m_OpeningTimeout = _RiskGame.GetOpeningCardTime();
        m_Renderer = GetComponent<SpriteRenderer>();
        m_Audio = GetComponent<AudioSource>();
        m_BaseScale = transform.localScale;
        m_ClickScale = new Vector3(m_BaseScale.x * ClickScaleFactor, m_BaseScale.y * ClickScaleFactor, 1f);
    }

    /// <summary>
    /// Starts the next flip halfway, at zero width with the swap still due, so a later open or
    /// close runs only the widening half.
    /// </summary>
    public void SetStartState()
    {
        m_NeedChangeSpite = true;
        transform.localScale = new Vector3(0, m_BaseScale.y, 1f);
        m_OpeningTime = m_OpeningTimeout / 2f;
    }

    public void SetData(CCardData _CardData)
    {
        m_IsSelected = false;
        m_Type = _CardData.m_Type;
        m_CardSprite = _CardData.m_Sprite;
        SetClickEnabled(true);
    }

    public void SetClickEnabled(bool _IsEnabled)
    {
        if (m_IsDealer == false)
            GetComponent<BoxCollider2D>().enabled = _IsEnabled;
    }

    public ECardType GetCardType()
    {
        return m_Type;
    }

    public void OpenCard()
    {
        m_State = ECardState.CS_OPENING;
        m_Audio.Play();
    }

    public void CloseCard()
    {
        m_State = ECardState.CS_CLOSING;
        m_Audio.Play();
    }

    public bool IsOpen()
    {
        return m_State == ECardState.CS_OPEN;
    }

    private void Update()
    {
        if ((m_State == ECardState.CS_OPEN) || (m_State == ECardState.CS_CLOSE))
            return;

        m_OpeningTime += Time.deltaTime;

        //Меняем спрайт в центре переворота
        if (m_OpeningTime >= (m_OpeningTimeout / 2) && m_NeedChangeSpite)
        {
            m_Renderer.sprite = (m_State == ECardState.CS_OPENING) ? m_CardSprite : m_BackSprite;
            m_NeedChangeSpite = false;
        }

        if (m_OpeningTime < m_OpeningTimeout)
        {
            // Width follows 1 - sin(πt/T): 1 at the start, 0 at t = T/2 where the sprite swaps,
            // and 1 again at T. With T = 0.4 s, t = 0.1 s gives about 0.29.
            float x = 0f - Mathf.Sin((m_OpeningTime / m_OpeningTimeout) * Mathf.PI) + 1f;
            transform.localScale = new Vector3(x, m_BaseScale.y, 1f);
        }

        else
        {
            transform.localScale = m_BaseScale;
            m_OpeningTime = 0f;
            m_NeedChangeSpite = true;

            if (m_State == ECardState.CS_OPENING)
            {
                OnCardOpened();
            }

            else if (m_State == ECardState.CS_CLOSING)
            {
                OnCardClosed();
            }
        }
    }

    private void OnCardOpened()
    {
        m_State = ECardState.CS_OPEN;
        // Only a card opened by a click reports its type; a card opened by OpenCard alone stays
        // silent.
        if (m_IsSelected)
            m_RiskGame.OnCardOpened(m_Type);
        m_IsSelected = false;
    }

    private void OnCardClosed()
    {
        m_State = ECardState.CS_CLOSE;
    }

    /// <summary>
    /// Press feedback applies only to closed player cards; releasing restores the scale and opens
    /// the card.
    /// </summary>
    private void OnMouseDown()
    {
        if (m_State == ECardState.CS_CLOSE && !m_IsDealer)
        {
            transform.localScale = m_ClickScale;
        }
    }

    private void OnMouseUp()
    {
        if (m_State == ECardState.CS_CLOSE && !m_IsDealer)
        {
            m_RiskGame.OnCardSelected();
            transform.localScale = m_BaseScale;
            m_IsSelected = true;
            OpenCard();
        }
    }
}
