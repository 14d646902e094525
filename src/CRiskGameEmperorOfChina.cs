/*
 * Runs a card risk round for the slot machine handed to Init. ShowPanel fills in the card data and
 * starts a slide that Update eases each frame. When the slide completes, the dealer card opens and
 * the player cards are turned face down one after another. A pick comes back through
 * OnCardSelected and OnCardOpened, which disable further clicks, reveal the remaining cards and
 * send a won, lost or dead-heat result after a short wait. HidePanel reverses the slide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRiskGameEmperorOfChina : CRiskGameBase
{    
    /// <summary>
    /// Part of the remaining gap closed per second of frame time. At 7 the panel eases out quickly,
    /// then slows near the target.
    /// </summary>
    public float MovePanelSpeed = 7f;
    public float OpeningCardTime = 0.3f;
    public float OpeningCardDelayTime = 0.2f;

    public List<CCardData> CardsList;
    public List<CCard> PlayerCards = new List<CCard>();
    
    public Sprite BackCardSprite;

    public GameObject Panel;
    public CCard DealerCard;

    private CRiskGameEmperorOfChina.ETransType m_TransType;

    private Vector3 PanelHidePosition = new Vector3(0f, 4.5f, 1f);
    private Vector3 PanelShowPosition = new Vector3(0f, 0f, 1f);

    private float MinTransformOffset = 0.0005f;

    private enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }

    private CSlotMachineEmperorOfChina m_SlotMachine;

    public void Init(CSlotMachineEmperorOfChina _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;

        m_TransType = CRiskGameEmperorOfChina.ETransType.PTT_INACTIVE;
        DealerCard.Init(this, BackCardSprite, true);
        foreach (CCard card in PlayerCards)
            card.Init(this, BackCardSprite, false);
    }

    public void ShowPanel()
    {
        SetCardsData();
        
        if (!Panel.activeSelf)
        {
            DealerCard.SetStartState();
            foreach (CCard card in PlayerCards)
                card.SetStartState();

            Panel.transform.position = PanelHidePosition;
            Panel.SetActive(true);

            m_TransType = CRiskGameEmperorOfChina.ETransType.PTT_SHOW;

            m_SlotMachine.m_ButtonsAudio.PlayOneShot(m_SlotMachine.InfoClose);
        }
        else
        {
            // With the panel already up there is no slide, so dealing starts straight away.
            ShowStartCards(false);
        }
    }    

    public void HidePanel()
    {
        m_TransType = CRiskGameEmperorOfChina.ETransType.PTT_HIDE;
    }    

    public override float GetOpeningCardTime()
    {
        return OpeningCardTime;
    }

    private void Update()
    {
        if (m_TransType == CRiskGameEmperorOfChina.ETransType.PTT_INACTIVE)
            return;

        Vector3 itemNewPosition = (m_TransType == CRiskGameEmperorOfChina.ETransType.PTT_SHOW) ? (PanelShowPosition) : (PanelHidePosition);
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, itemNewPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1f));

        if (Vector3.SqrMagnitude(Panel.transform.position - itemNewPosition) < MinTransformOffset)
        {
            Panel.transform.position = itemNewPosition;

            if (m_TransType == CRiskGameEmperorOfChina.ETransType.PTT_SHOW)
                OnPanelShowed();
            else if (m_TransType == CRiskGameEmperorOfChina.ETransType.PTT_HIDE)
                OnPanelHided();

            // The state is reset after the callback, so any transition a callback starts is
            // replaced by PTT_INACTIVE.
            m_TransType = CRiskGameEmperorOfChina.ETransType.PTT_INACTIVE;
        }
    }

    private void SetCardsData()
    {
        int cardCount = CardsList.Count;
        // The int overload of Random.Range excludes its upper bound, so the dealer index is in
        // 2..cardCount-4. Example with 14 cards and dealer 8: the candidates come from 0..2, 4..6,
        // 9..10 and 12, two on each side of the dealer.
        int dealerCardNum = Random.Range(2, cardCount - 3);
        DealerCard.SetData(CardsList[dealerCardNum]);
        List<int> playerCardsComponents = new List<int>();
        playerCardsComponents.Add(Random.Range(0, (dealerCardNum - 1) / 2));
        playerCardsComponents.Add(Random.Range(dealerCardNum / 2, dealerCardNum - 1));
        playerCardsComponents.Add(Random.Range(dealerCardNum + 1, (cardCount - dealerCardNum) / 2 + dealerCardNum));
        playerCardsComponents.Add(Random.Range((cardCount - dealerCardNum) / 2 + dealerCardNum + 1, cardCount - 1));

        // Candidates are handed out at random and removed once used, so each goes to at most one
        // card.
        foreach (CCard pCard in PlayerCards)
        {
            int nextCardComponentIndex = Random.Range(0, playerCardsComponents.Count);
            pCard.SetData(CardsList[playerCardsComponents[nextCardComponentIndex]]);
            playerCardsComponents.RemoveAt(nextCardComponentIndex);
        }
    }

    private void ShowStartCards(bool _IsFirstGame)
    {        
        float deltaTime = 0f;

        // The dealer card flips at time zero, and player card i closes after (i+1) ×
        // OpeningCardDelayTime. For four cards at 0.2 s, that is 0.2 through 0.8 s.
        StartCoroutine(DelayAction(deltaTime, () => DealerCard.OpenCard()));

        for (var i = 0; i < PlayerCards.Count; ++i)
        {
            deltaTime += OpeningCardDelayTime;
            // Capturing this local rather than i gives each delayed call the card from its own
            // iteration.
            CCard nextCardInLine = PlayerCards[i];
            StartCoroutine(DelayAction(deltaTime, () => nextCardInLine.CloseCard()));
        }
    }

    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    private void OnPanelShowed()
    {        
        ShowStartCards(true);
    }
    private void OnPanelHided()
    {
        Panel.SetActive(false);
        m_SlotMachine.OnRiskGameHided();
    }

    public override void OnCardSelected()
    {
        // Disabling every player card first stops a second pick before the machine handles this
        // one.
        foreach (CCard card in PlayerCards)
        {
            card.SetClickEnabled(false);
        }
        m_SlotMachine.OnRiskGameCardSelected();
    }

    public override void OnCardOpened(ECardType _SeceldetCardType)
    {
        float deltaTime = 0f;
        for (var i = 0; i < PlayerCards.Count; ++i)
        {
            CCard nextCardInLine = PlayerCards[i];
            if(!nextCardInLine.IsOpen())
            {
                StartCoroutine(DelayAction(deltaTime, () => nextCardInLine.OpenCard()));
            }
        }

        // Card types are compared as enum values. The player wins when the chosen type is above
        // the dealer's, loses when it is below, and ties on equality.
        ERiskResult result = ERiskResult.RR_DeadHeat;
        if (DealerCard.GetCardType() < _SeceldetCardType)
            result = ERiskResult.RR_Won;
        else if (DealerCard.GetCardType() > _SeceldetCardType)
            result = ERiskResult.RR_Lost;

        deltaTime += OpeningCardTime;
        StartCoroutine(DelayAction(deltaTime, () => m_SlotMachine.OnRiskGameFinished(result)));
    }
}
