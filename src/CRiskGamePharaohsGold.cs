/*
 * Handles a card-duel gamble on a sliding panel for its slot machine. ShowPanel draws a dealer
 * card and the player cards from CardsList, and Update slides the panel down. The dealer card is
 * then opened and the player cards closed in turn. The pick is handled by OnCardSelected and
 * OnCardOpened, which lock the cards, open the others, compare types with the dealer and report
 * the outcome after a delay. HidePanel slides the panel up and out. Init is required before
 * ShowPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class CRiskGamePharaohsGold : CRiskGameBase
{
    enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE,
    }

    public float MovePanelSpeed = 7;
    public float OpeningCardTime = 0.3f;
    /// <summary>
    /// This is the delay step between player cards; with four cards they close at 0.2, 0.4, 0.6 and
    /// 0.8 seconds.
    /// </summary>
    public float OpeningCardDelayTime = 0.2f;

    public List<CCardData> CardsList;
    public Sprite BackCardSprite;
    public GameObject Panel;
    public CCard DealerCard;
    public List<CCard> PlayerCards = new List<CCard>();

    ETransType m_TransType;
    Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
    Vector3 PanelShowPosition = new Vector3(0, 0, 1);
    /// <summary>
    /// It is a squared-distance limit, so the slide ends once the panel is about 0.022 units from
    /// its target.
    /// </summary>
    float MinTransformOffset = 0.0005f;

    private CSlotMachinePharaohsGold m_SlotMachine;

    public void Init(CSlotMachinePharaohsGold _SlotMachine)
    {
        this.m_SlotMachine = _SlotMachine;
        this.m_TransType = ETransType.PTT_INACTIVE;

        this.DealerCard.Init(this, this.BackCardSprite, true);
        foreach (var card in this.PlayerCards)
        {
            card.Init(this, this.BackCardSprite, false);
        }
    }

    /// <summary>
    /// Cards are redealt each time. A hidden panel has its cards reset and is slid in from the top,
    /// and the start sequence begins when the slide ends. A visible panel starts the sequence
    /// immediately.
    /// </summary>
    public void ShowPanel()
    {
        this.SetCardsData();

        if (this.Panel.activeSelf == false)
        {
            this.DealerCard.SetStartState();
            foreach (var card in this.PlayerCards)
            {
                card.SetStartState();
            }

            this.Panel.transform.position = this.PanelHidePosition;
            this.Panel.SetActive(true);
            this.m_TransType = ETransType.PTT_SHOW;
            this.m_SlotMachine.m_ButtonsAudio.PlayOneShot(m_SlotMachine.InfoClose);
        }
        else
        {
            this.ShowStartCards(false);
        }
    }

    public void HidePanel()
    {
        this.m_TransType = ETransType.PTT_HIDE;
    }

    public override float GetOpeningCardTime()
    {
        return this.OpeningCardTime;
    }

    private void Update()
    {
        if (this.m_TransType == ETransType.PTT_INACTIVE)
        {
            return;
        }

        var targetPosition = this.m_TransType == ETransType.PTT_SHOW
            ? this.PanelShowPosition
            : this.PanelHidePosition;

        // This is exponential easing toward the target. The clamp to 1 keeps a long frame from
        // overshooting.
        this.Panel.transform.position = Vector3.Lerp(
            this.Panel.transform.position,
            targetPosition,
            Mathf.Min(this.MovePanelSpeed * Time.deltaTime, 1f));
        if (Vector3.SqrMagnitude(this.Panel.transform.position - targetPosition) >= this.MinTransformOffset)
        {
            return;
        }

        this.Panel.transform.position = targetPosition;

        // Exactly one of the two callbacks runs, chosen by the state that started this slide.
        if (this.m_TransType == ETransType.PTT_SHOW)
        {
            this.OnPanelShowed();
        }
        else if (this.m_TransType == ETransType.PTT_HIDE)
        {
            this.OnPanelHided();
        }

        this.m_TransType = ETransType.PTT_INACTIVE;
    }

    private void SetCardsData()
    {
        int count = this.CardsList.Count;
        // Unity's integer Range excludes its maximum, so the dealer index ranges over 2..count-4.
        int dealerCardIndex = UnityEngine.Random.Range(2, count - 3);

        this.DealerCard.SetData(this.CardsList[dealerCardIndex]);

        var indexies = new List<int>();
        // Two candidates are taken below the dealer index and two above. For count 13 and dealer 6
        // the ranges produce 0-1, 3-4, 7-8 and 10-11.
        indexies.Add(UnityEngine.Random.Range(0, (dealerCardIndex - 1) / 2));
        indexies.Add(UnityEngine.Random.Range(dealerCardIndex / 2, dealerCardIndex - 1));
        indexies.Add(UnityEngine.Random.Range(dealerCardIndex + 1, (count - dealerCardIndex) / 2 + dealerCardIndex));
        indexies.Add(UnityEngine.Random.Range((count - dealerCardIndex) / 2 + dealerCardIndex + 1, count - 1));

        foreach (var card in this.PlayerCards)
        {
            // A random remaining candidate is taken and removed for each card, so indices never
            // repeat and seating is shuffled.
            int index = UnityEngine.Random.Range(0, indexies.Count);
            card.SetData(this.CardsList[indexies[index]]);
            indexies.RemoveAt(index);
        }
    }

    private void ShowStartCards(bool _IsFirstGame)
    {
        float deltaTime = 0;

        this.StartCoroutine(this.DelayAction(deltaTime, () => { this.DealerCard.OpenCard(); }));

        for (int i = 0; i < this.PlayerCards.Count; i++)
        {
            deltaTime = deltaTime + this.OpeningCardDelayTime;
            var card = this.PlayerCards[i];
            this.StartCoroutine(this.DelayAction(deltaTime, () => { card.CloseCard(); }));
        }
    }

    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback.Invoke();
    }

    private void OnPanelShowed()
    {
        this.ShowStartCards(true);
    }

    private void OnPanelHided()
    {
        this.Panel.SetActive(false);
        this.m_SlotMachine.OnRiskGameHided();
    }

    /// <summary>
    /// All player cards are locked against further clicks so one pick settles the round, then the
    /// slot machine is notified.
    /// </summary>
    public override void OnCardSelected()
    {
        foreach (var card in this.PlayerCards)
        {
            card.SetClickEnabled(false);
        }

        this.m_SlotMachine.OnRiskGameCardSelected();
    }

    public override void OnCardOpened(ECardType _SeceldetCardType)
    {
        // deltaTime is not increased inside the loop, so every closed card is revealed at once.
        float deltaTime = 0;
        for (int i = 0; i < this.PlayerCards.Count; i++)
        {
            var card = this.PlayerCards[i];
            if (card.IsOpen())
            {
                continue;
            }

            this.StartCoroutine(this.DelayAction(deltaTime, () => { card.OpenCard(); }));
        }

        // The result is settled by ECardType enum order: a selected type above the dealer's wins,
        // below it loses, and equal is a dead heat.
        ERiskResult result = ERiskResult.RR_DeadHeat;
        if (this.DealerCard.GetCardType() < _SeceldetCardType)
        {
            result = ERiskResult.RR_Won;
        }
        else if (this.DealerCard.GetCardType() > _SeceldetCardType)
        {
            result = ERiskResult.RR_Lost;
        }

        // The result waits one OpeningCardTime so the cards can finish opening before the slot
        // machine reacts.
        deltaTime = deltaTime + this.OpeningCardTime;
        this.StartCoroutine(this.DelayAction(deltaTime, () =>
        {
            this.m_SlotMachine.OnRiskGameFinished(result);
        }));
    }
}
