/*
 * Handles a card risk round shown on a sliding panel. ShowPanel deals the cards, and Update moves
 * the panel into place. When the panel arrives, the dealer card opens and each player card closes
 * in turn. After a pick, OnCardSelected locks the player cards. OnCardOpened reveals the others
 * and, after a delay, reports won, lost or dead heat by comparing card types with the dealer's.
 * HidePanel sends the panel back up, where it is deactivated and the slot machine is notified.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRiskGameKefa : CRiskGameBase 
{
    //Settings
    public float MovePanelSpeed = 7.0f;
    public float OpeningCardTime = 0.3f;
    public float OpeningCardDelayTime = 0.2f;

    public List<CCardData> CardsList;
    public Sprite BackCardSprite;
///////////////////////////
    //Links
    public GameObject Panel;
    public CCard DealerCard;
    public List<CCard> PlayerCards = new List<CCard>();

    //Data
    private Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
    private Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Compared against squared distance, so the slide snaps once within about 0.022 units of its
    /// target.
    /// </summary>
    private float MinTransformOffset = 0.0005f;

    //Cashed params
    enum ETransType 
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }

    /// <summary>
    /// PTT_INACTIVE leaves the panel alone in Update; PTT_SHOW and PTT_HIDE choose the slide
    /// target.
    /// </summary>
    private ETransType m_TransType;
    private CSlotMachineKefa m_SlotMachine;

    /// <summary>
    /// Must run before ShowPanel, since every callback goes through m_SlotMachine; binds each card
    /// to this game with the back sprite, the dealer card with true and player cards with false.
    /// </summary>
    public void Init(CSlotMachineKefa _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        
        m_TransType = ETransType.PTT_INACTIVE;

        DealerCard.Init(this, BackCardSprite, true);
        foreach(CCard Card in PlayerCards)
        {
            Card.Init(this, BackCardSprite, false);
        }
    }

    /// <summary>
    /// Faces are re-dealt every time. If the panel is inactive, the cards are reset and the panel
    /// slides in, and OnPanelShowed starts the card sequence. If it is already visible, the
    /// sequence starts at once with no slide or sound.
    /// </summary>
    public void ShowPanel()
    {
        SetCardsData();
        if(!Panel.activeSelf)
        {
            DealerCard.SetStartState();
            foreach (CCard Card in PlayerCards)
            {
                Card.SetStartState();
            }
            Panel.transform.position = PanelHidePosition;
            Panel.SetActive(true);
            m_TransType = ETransType.PTT_SHOW;
            m_SlotMachine.m_ButtonsAudio.PlayOneShot(m_SlotMachine.InfoClose);
        }
        else
        {
            ShowStartCards(false);
        }

    }

    /// <summary>
    /// Only sets the state; Update moves the panel, and OnPanelHided runs when it arrives.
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
        if(m_TransType == ETransType.PTT_INACTIVE)
            return;

        Vector3 TargetPos = (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;
        // Each frame covers a fraction of the remaining gap: with speed 7 at 60 fps, about 0.117
        // of it. The factor is capped at 1 so a long frame cannot overshoot.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, TargetPos, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));
        if(Vector3.SqrMagnitude(Panel.transform.position - TargetPos) < MinTransformOffset)
        {
            // Snaps exactly to the target, and the state is cleared afterwards so the callback
            // fires only once.
            Panel.transform.position = TargetPos;
            if (m_TransType == ETransType.PTT_SHOW)
            {
                OnPanelShowed();
            }
            else
            {
                if (m_TransType == ETransType.PTT_HIDE)
                {
                    OnPanelHided();
                }
            }
            
            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    private void SetCardsData()
    {
        int CardsCount = CardsList.Count;
        // Unity's integer Random.Range excludes its max, so the dealer index is 2 to CardsCount-4,
        // which leaves cards on both sides.
        int DealerCardId = Random.Range(2, CardsCount - 3);

        DealerCard.SetData(CardsList[DealerCardId]);
        List<int> CardIdsList = new List<int>();
        // Two candidates come from below the dealer index and two from above. With 13 cards and
        // dealer 6: [0,2) gives 0 or 1, [3,5) gives 3 or 4, [7,9) gives 7 or 8, and [10,12) gives
        // 10 or 11.
        CardIdsList.Add(Random.Range(0, (DealerCardId - 1) / 2));
        CardIdsList.Add(Random.Range(DealerCardId / 2, DealerCardId - 1));
        CardIdsList.Add(Random.Range(DealerCardId + 1, (CardsCount - DealerCardId) / 2 + DealerCardId));
        CardIdsList.Add(Random.Range((CardsCount - DealerCardId) / 2 + DealerCardId + 1, CardsCount - 1));
        foreach (CCard Card in PlayerCards)
        {
            // Draws a remaining candidate and removes it, so player cards get distinct indices in
            // shuffled order.
            int ListId = Random.Range(0, CardIdsList.Count);
            Card.SetData(CardsList[CardIdsList[ListId]]);
            CardIdsList.RemoveAt(ListId);
        }
    }

    private void ShowStartCards(bool _IsFirstGame)
    {
        
        // The dealer card opens at once, then each player card closes OpeningCardDelayTime after
        // the previous one: 0.2, 0.4, 0.6 and 0.8 s for four cards at defaults.
        float CurDelay = 0.0f;
        StartCoroutine(DelayAction(CurDelay, () => {
            DealerCard.OpenCard();
        }));

        for(int CardId = 0; CardId < PlayerCards.Count; CardId++)
        {
            CurDelay += OpeningCardDelayTime;
            // A per-iteration local, so each lambda captures its own card.
            CCard Card = PlayerCards[CardId];
            StartCoroutine(DelayAction(CurDelay, () => { Card.CloseCard(); }));
        }
    }

    /// <summary>
    /// Waits the given seconds in scaled time, then runs the callback.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
//////////////////////////////////////////////////////////////////
    //Callbacks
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
        // Disabling clicks on every player card makes only the first pick count.
        foreach(CCard Card in PlayerCards)
        {
            Card.SetClickEnabled(false);
        }
        m_SlotMachine.OnRiskGameCardSelected();
    }

    public override void OnCardOpened(ECardType _SeceldetCardType)
    {
        // CurTime is still 0 here, so all unopened player cards start opening together.
        float CurTime = 0.0f;
        for (int CardId = 0; CardId < PlayerCards.Count; CardId++)
        {
            CCard Card = PlayerCards[CardId];
            if(!Card.IsOpen())
                StartCoroutine(DelayAction(CurTime, () => { Card.OpenCard(); }));
        }

        // Compares ECardType values: a higher selected type wins, a lower one loses, and an equal
        // one stays a dead heat.
        ERiskResult Result = ERiskResult.RR_DeadHeat;
        if (DealerCard.GetCardType() < _SeceldetCardType)
        {
            Result = ERiskResult.RR_Won;
        }
        else
        {
            if (DealerCard.GetCardType() > _SeceldetCardType)
            {
                Result = ERiskResult.RR_Lost;
            }
        }

        // The result is reported one OpeningCardTime after the reveals start; the lambda captures
        // Result.
        CurTime += OpeningCardTime;
        StartCoroutine(DelayAction(CurTime, () => { m_SlotMachine.OnRiskGameFinished(Result); }));
    }
}
