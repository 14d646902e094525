/*
 * Drives a card risk round shown on a panel that slides in and out. ShowPanel deals the dealer
 * card and the player cards from CardsList, and Update moves the panel toward its target. On
 * arrival, the dealer card opens and the player cards close in sequence. OnCardOpened then reveals
 * the other cards, rates the pick against the dealer and reports the result to the slot machine
 * after a delay. Init has to be called first, since it stores the slot machine and binds each card
 * to this game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CConsts;


public class CRiskGameFruitsOfRa : CRiskGameBase
{
    public float MovePanelSpeed = 7;
    public float OpeningCardTime = 0.3f;
    public float OpeningCardDelayTime = 0.2f;
    public List<CCardData> CardsList;
    public Sprite BackCardSprite;
    public List<CCard> PlayerCards = new List<CCard>();
    public GameObject Panel;
    public CCard DealerCard;

    /// <summary>
    /// Per-frame transition state checked by Update; it resets to PTT_INACTIVE when the target
    /// position is reached.
    /// </summary>
    private enum ETransType : byte { PTT_INACTIVE, PTT_SHOW, PTT_HIDE };
    private ETransType m_TransType;
    private Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
    private Vector3 PanelShowPosition = new Vector3(0, 0, 1);
    /// <summary>
    /// Threshold on squared distance, so the snap happens within roughly 0.022 units of the target.
    /// </summary>
    private float MinTransformOffset = 0.0005f;
    private CSlotMachineFruitsOfRa m_SlotMachine;

    public void Init(CSlotMachineFruitsOfRa _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;

        DealerCard.Init(this, BackCardSprite, true);
        foreach (CCard Card in PlayerCards)
            Card.Init(this, BackCardSprite, false);
    }

    public void ShowPanel()
    {
        SetCardsData();

        // If the panel is already active, the new deal's start sequence runs immediately without a
        // slide. Otherwise the cards are reset and the panel enters from the hidden position.
        if (!Panel.activeSelf)
        {
            DealerCard.SetStartState();
            foreach (CCard Card in PlayerCards)
                Card.SetStartState();

            Panel.transform.position = PanelHidePosition;
            Panel.SetActive(true);

            m_TransType = ETransType.PTT_SHOW;
            m_SlotMachine.m_ButtonsAudio.PlayOneShot(m_SlotMachine.InfoClose);
        } else
        {
            ShowStartCards(false);
        }
    }

    /// <summary>
    /// Sets the direction only; Update deactivates the panel and calls OnRiskGameHided when it gets
    /// there.
    /// </summary>
    public void HidePanel()
    {
        m_TransType = ETransType.PTT_HIDE;
    }

    public override float GetOpeningCardTime()
    {
        return OpeningCardTime;
    }

    private void Update()
    {
        if (m_TransType == ETransType.PTT_INACTIVE)
            return;
        
        Vector3 TargetPosition = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;
        // Each frame closes a fixed fraction of the gap, for example about 0.117 at speed 7 and 60
        // fps, so the panel decelerates. Min keeps the fraction at or below 1 on slow frames.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, TargetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1));
        if (Vector3.SqrMagnitude(Panel.transform.position - TargetPosition) < MinTransformOffset)
        {
            Panel.transform.position = TargetPosition;
            
            // The callback fires before the state is cleared, so any transition a callback starts
            // would be overwritten below.
            if (m_TransType == ETransType.PTT_SHOW)
                OnPanelShowed();
            else if (m_TransType == ETransType.PTT_HIDE)
                OnPanelHided();

            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    private void SetCardsData()
    {
        int CardsCount = CardsList.Count;
        // Random.Range with integers excludes the maximum, giving a dealer index in
        // 2..CardsCount-4 with cards on both sides.
        int DilerCardIndex = Random.Range(2, CardsCount - 3);
        DealerCard.SetData(CardsList[DilerCardIndex]);

        List<int> Indexes = new List<int>();
        // Four candidate indexes: two from bands below the dealer index and two from bands above
        // it, never equal to it. For 13 cards and dealer index 6 they lie in 0..1, 3..4, 7..8 and
        // 10..11.
        Indexes.Add(Random.Range(0, (DilerCardIndex - 1) / 2));
        Indexes.Add(Random.Range(DilerCardIndex / 2, DilerCardIndex - 1));
        Indexes.Add(Random.Range(DilerCardIndex + 1, (CardsCount - DilerCardIndex) / 2 + DilerCardIndex));
        Indexes.Add(Random.Range((CardsCount - DilerCardIndex) / 2 + DilerCardIndex + 1, CardsCount - 1));

        // Each card draws one remaining candidate, which is then removed, so the player cards
        // never share an index. This holds only while PlayerCards has four cards or fewer.
        foreach (CCard Card in PlayerCards)
        {
            int Index = Random.Range(0, Indexes.Count);
            Card.SetData(CardsList[Indexes[Index]]);
            Indexes.RemoveAt(Index);
        }
    }

    private void ShowStartCards(bool _IsFirstGame)
    {
        float DelayTime = 0;
        // The dealer card opens with no delay. Each player card closes OpeningCardDelayTime after
        // the previous one, at 0.2, 0.4, 0.6 and 0.8 s with the defaults.
        StartCoroutine(DelayAction(DelayTime, () => DealerCard.OpenCard()));

        for (int Index = 0; Index < PlayerCards.Count; Index++)
        {
            DelayTime += OpeningCardDelayTime;
            var Card = PlayerCards[Index];

            StartCoroutine(DelayAction(DelayTime, () => Card.CloseCard()));
        }
    }

    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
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
        // All player cards stop taking clicks before the slot machine is told, so only one pick
        // counts per round.
        foreach (CCard Card in PlayerCards)
            Card.SetClickEnabled(false);

        m_SlotMachine.OnRiskGameCardSelected();
    }

    public override void OnCardOpened(ECardType _SeceldetCardType)
    {
        float DelayTime = 0;
        for (int Index = 0; Index < PlayerCards.Count; Index++)
        {
            var Card = PlayerCards[Index];
            // The delay is never increased here, so every card still closed opens at the same
            // moment.
            if (!Card.IsOpen())
                StartCoroutine(DelayAction(DelayTime, () => Card.OpenCard()));
        }

        ERiskResult Result = ERiskResult.RR_DeadHeat;
        // Comparison follows enum order: a dealer type below the pick wins, above loses, and the
        // same type is a dead heat.
        if (DealerCard.GetCardType() < _SeceldetCardType)
            Result = ERiskResult.RR_Won;
        else if (DealerCard.GetCardType() > _SeceldetCardType)
            Result = ERiskResult.RR_Lost;

        // The result is reported OpeningCardTime, 0.3 s by default, after the other cards begin to
        // open.
        DelayTime += OpeningCardTime;
        StartCoroutine(DelayAction(DelayTime, () => m_SlotMachine.OnRiskGameFinished(Result))); 
    }
}
