/*
 * Runs a higher-or-lower risk round: a panel slides in, a dealer card from CardsList is shown, and
 * player cards are dealt from bands below and above it. ShowPanel deals the cards and starts the
 * slide. Update then moves the panel until it arrives, opens the dealer card and closes the player
 * cards on staggered delays. When a card reports it was selected and opened, the remaining cards
 * are revealed, the card types are compared and the outcome goes to the slot machine. HidePanel
 * slides the panel back out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRiskGameBookOfRa : CRiskGameBase
{
    public List<CCardData> CardsList;
    public Sprite BackCardSprite;
    public GameObject Panel;
    public CCard DealerCard;
    public float MovePanelSpeed = 7f;
    public float OpeningCardTime = .3f;
    public float OpeningCardDelayTime = .2f;
    public List<CCard> PlayerCards = new List<CCard>();

    enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }

    private ETransType m_TransType;
    private Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1f);
    private Vector3 PanelShowPosition = new Vector3(0, 0, 1);
    private CSlotMachineBookOfRa m_SlotMachine;
    /// <summary>
    /// This limit is checked against a squared distance, so the slide snaps into place once the
    /// panel is within about 0.022 units.
    /// </summary>
    private float MinTransformOffset = 0.0005f;

    public void Init(CSlotMachineBookOfRa _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        
        DealerCard.Init(this, BackCardSprite, true);

        foreach (var card in PlayerCards)
            card.Init(this, BackCardSprite, false);
    }
	
    public void ShowPanel()
    {
        SetCardsData();

        // A visible panel is only redealt and its cards replayed. A hidden one is reset, placed
        // above the screen at PanelHidePosition, and opens its cards only when Update reports it
        // has arrived.
        if (!Panel.activeSelf)
        {
            DealerCard.SetStartState();
            foreach (var card in PlayerCards)
                card.SetStartState();

            Panel.transform.position = PanelHidePosition;
            Panel.SetActive(true);
            m_TransType = ETransType.PTT_SHOW;
            m_SlotMachine.m_ButtonsAudio.PlayOneShot(m_SlotMachine.InfoClose);
        }
        else
            ShowStartCards(false);
    }

    public void HidePanel()
    {
        m_TransType = ETransType.PTT_HIDE;
    }

    public override float GetOpeningCardTime()
    {
        return OpeningCardTime;
    }

    void Update()
    {
        if (m_TransType != ETransType.PTT_INACTIVE)
        {
            Vector3 TargetPosition = (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;
            // Each frame closes a fixed share of the remaining gap, so the motion eases out: speed
            // 7 with a 0.02 s frame closes 14% per frame, and Min stops a long frame from
            // overshooting.
            Panel.transform.position = Vector3.Lerp(Panel.transform.position, TargetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1));
            if (Vector3.SqrMagnitude(Panel.transform.position - TargetPosition) < MinTransformOffset)
            {
                Panel.transform.position = TargetPosition;

                if (m_TransType == ETransType.PTT_SHOW)
                    OnPanelShowed();
                else if (m_TransType == ETransType.PTT_HIDE)
                    OnPanelHided();

                m_TransType = ETransType.PTT_INACTIVE;
            }
        }
    }

    void SetCardsData()
    {
        int CardListSize = CardsList.Count;
        // Unity's integer Range excludes the maximum, so with N cards the dealer index lies in
        // 2..N-4.
        int DealerCardID = UnityEngine.Random.Range(2, CardListSize - 3);
        DealerCard.SetData(CardsList[DealerCardID]);

        List<int> CardsIDList = new List<int>();
        // Two candidates come from bands below the dealer and two from bands above. For 13 cards
        // and dealer 6 the bands are 0–1, 3–4, 7–8 and 10–11, and none of them holds 6.
        CardsIDList.Add(UnityEngine.Random.Range(0, (DealerCardID - 1) / 2));
        CardsIDList.Add(UnityEngine.Random.Range(DealerCardID / 2, DealerCardID - 1));
        CardsIDList.Add(UnityEngine.Random.Range(DealerCardID + 1, (CardListSize - DealerCardID) / 2 + DealerCardID));
        CardsIDList.Add(UnityEngine.Random.Range((CardListSize - DealerCardID) / 2 + DealerCardID + 1, CardListSize - 1));
        foreach (var card in PlayerCards)
        {
            // Each player card takes a random remaining candidate, which is then removed, so each
            // of the four candidates goes to at most one card.
            int CardIdListID = UnityEngine.Random.Range(0, CardsIDList.Count);
            int CardsDataID = CardsIDList[CardIdListID];
            card.SetData(CardsList[CardsDataID]);
            CardsIDList.RemoveAt(CardIdListID);
        }
    }

    void ShowStartCards(bool _IsFirstGame)
    {
        float DelayValue = 0;
        // With the default timings the dealer card opens at once and the player cards close every
        // 0.2 s, for example at 0.2, 0.4, 0.6 and 0.8 s for four cards.
        StartCoroutine(DelayAction(DelayValue, () => DealerCard.OpenCard()));

        for (int i = 0; i < PlayerCards.Count; i++)
        {
            DelayValue = DelayValue + OpeningCardDelayTime;
            var card = PlayerCards[i];
            StartCoroutine(DelayAction(DelayValue, () => card.CloseCard()));
        }
    }
    
    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    void OnPanelShowed()
    {
        ShowStartCards(true);
    }

    void OnPanelHided()
    {
        Panel.SetActive(false);
        m_SlotMachine.OnRiskGameHided();
    }

    public override void OnCardSelected()
    {
        // Clicks are switched off on every player card before the slot machine is told, so no
        // further pick can follow.
        foreach (var Card in PlayerCards)
            Card.SetClickEnabled(false);

        m_SlotMachine.OnRiskGameCardSelected();
    }

    public override void OnCardOpened(ECardType _SeceldetCardType)
    {
        float DelayValue = 0;
        for (int i = 0; i < PlayerCards.Count; i++)
        {
            var Card = PlayerCards[i];
            if(Card.IsOpen() == false)
                StartCoroutine(DelayAction(DelayValue, () => Card.OpenCard()));
        }

        ERiskResult Result = ERiskResult.RR_DeadHeat;
        // This compares the enum values by their underlying order: a selected card above the
        // dealer wins, one below loses, and an equal one is a dead heat.
        if (DealerCard.GetCardType() < _SeceldetCardType)
            Result = ERiskResult.RR_Won;
        else if (DealerCard.GetCardType() > _SeceldetCardType)
            Result = ERiskResult.RR_Lost;

        // The result is reported after one OpeningCardTime, 0.3 s by default, so the reveal plays
        // first.
        DelayValue = DelayValue + OpeningCardTime;
        StartCoroutine(DelayAction(DelayValue, () => m_SlotMachine.OnRiskGameFinished(Result)));
    }
}
