/*
 * Manages a card risk round for the slot machine it is given in Init. ShowPanel picks a dealer
 * card and player cards from CardsList and slides the panel in, and Update moves the panel each
 * frame until it reaches its target. On arrival, Update either deals the start cards or hides the
 * panel and tells the slot machine. After the player selects and opens a card, the rest are
 * revealed and a won, lost or dead-heat result is reported after a delay. All timed actions go
 * through DelayAction coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRiskGameWildAfrica : CRiskGameBase
{
    // ========================================================================= //
    //                             PUBLIC VARS
    // ========================================================================= //
    public List<CCardData> CardsList;
    /// <summary>
    /// Back sprite passed to the dealer card and to each player card when Init binds them.
    /// </summary>
    public Sprite BackCardSprite;
    public GameObject Panel;
    public CCard DealerCard;
    /// <summary>
    /// Multiplied by Time.deltaTime to form the Lerp factor, which is capped at 1.
    /// </summary>
    public float MovePanelSpeed = 7.0f;
    public float OpeningCardTime = 0.3f;
    /// <summary>
    /// Step between player-card closes; the first card closes one step after the dealer card opens.
    /// </summary>
    public float OpeningCardDelayTime = 0.2f;
    public List<CCard> PlayerCards = new List<CCard>();

    // ========================================================================= //
    //                             PRIVATE VARS
    // ========================================================================= //
    private enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }

    /// <summary>
    /// Selects the panel's target in Update; INACTIVE skips all movement.
    /// </summary>
    private ETransType m_TransType;
    
    private CSlotMachineWildAfrica m_SlotMachine;

    private Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
    private Vector3 PanelShowPosition = new Vector3(0, 0, 1);
    /// <summary>
    /// Compared with a squared distance, which equals about 0.022 units of plain distance.
    /// </summary>
    private float MinTransformOffset = 0.0005f;

    // ========================================================================= //
    //                              FUNCTIONS
    // ========================================================================= //
    public void Init(CSlotMachineWildAfrica _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        DealerCard.Init(this, BackCardSprite, true);

        foreach (CCard playerCard in PlayerCards)
            playerCard.Init(this, BackCardSprite, false);
    }

    public void ShowPanel()
    {
        // A fresh deal on every call, even when the panel is already up.
        SetCardsData();
        if (!Panel.activeSelf)
        {
            // Cards are reset and the panel is placed at the hidden position before it is
            // activated, and a slide in begins; the cards flip in OnPanelShowed.
            DealerCard.SetStartState();
            foreach (CCard playerCard in PlayerCards)
                playerCard.SetStartState();

            Panel.transform.position = PanelHidePosition;
            Panel.SetActive(true);
            m_TransType = ETransType.PTT_SHOW;

            m_SlotMachine.m_ButtonsAudio.PlayOneShot(m_SlotMachine.InfoClose);
        }
        else
        {
            // Already visible, so the start cards are shown at once.
            ShowStartCards(false);
        }
    }

    public void HidePanel()
    {
        // Only a flag; Update moves the panel out, deactivates it and notifies the slot machine.
        m_TransType = ETransType.PTT_HIDE;
    }

    public override float GetOpeningCardTime()
    {
        return OpeningCardTime;
    }

    // ========================================================================= //
    //                           UNITY BUILT-IN METHODS
    // ========================================================================= //
    void Update()
    {
        if (m_TransType == ETransType.PTT_INACTIVE)
            return;

        Vector3 panelTargetPosition = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;

        // The capped factor keeps a slow frame from passing the target.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, panelTargetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1f));

        if (Vector3.SqrMagnitude(Panel.transform.position - panelTargetPosition) < MinTransformOffset)
        {
            // Forces the exact target, since the eased position only gets close to it.
            Panel.transform.position = panelTargetPosition;

            if (m_TransType == ETransType.PTT_SHOW)
                OnPanelShowed();
            else if (m_TransType == ETransType.PTT_HIDE)
                OnPanelHided();

            // Reset after the handler so it runs once per slide.
            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    // ========================================================================= //
    //                              PRIVATE METHODS
    // ========================================================================= //

    private void SetCardsData()
    {
        int cardsDataCount = CardsList.Count;

        // Integer Range excludes the maximum, so the dealer index is at least 2 and at most
        // count-4.
        int dealerCardIndex = UnityEngine.Random.Range(2, cardsDataCount - 3);
        DealerCard.SetData(CardsList[dealerCardIndex]);

        List<int> playerCardIndexies = new List<int>();
        // For 10 entries and a dealer index of 5: Range(0, 2) gives 0..1, Range(2, 4) gives 2..3,
        // Range(6, 7) gives 6, and Range(8, 9) gives 8. This yields two positions below the dealer
        // and two above.
        playerCardIndexies.Add(UnityEngine.Random.Range(0, (dealerCardIndex - 1) / 2));
        playerCardIndexies.Add(UnityEngine.Random.Range(dealerCardIndex / 2, dealerCardIndex - 1));
        playerCardIndexies.Add(UnityEngine.Random.Range(dealerCardIndex + 1, (cardsDataCount - dealerCardIndex) / 2 + dealerCardIndex));
        playerCardIndexies.Add(UnityEngine.Random.Range((cardsDataCount - dealerCardIndex) / 2 + dealerCardIndex + 1, cardsDataCount - 1));
        foreach (CCard playerCard in PlayerCards)
        {
            // Draws without replacement, so each player card gets a different candidate in random
            // order.
            int index = UnityEngine.Random.Range(0, playerCardIndexies.Count);

            playerCard.SetData(CardsList[playerCardIndexies[index]]);
            playerCardIndexies.RemoveAt(index);
        }
    }

    private void ShowStartCards(bool _IsFirstGame)
    {
        float currDelayTime = 0;

        StartCoroutine(DelayAction(currDelayTime, () => {
            DealerCard.OpenCard();
        }));

        for (int i = 0; i < PlayerCards.Count; ++i)
        {
            currDelayTime += OpeningCardDelayTime;

            // Each iteration gets its own local, so its delayed close targets the right card.
            var card = PlayerCards[i];
            StartCoroutine(DelayAction(currDelayTime, () => {
                card.CloseCard();
            }));
        }
    }

    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        // The callback runs once after this many scaled-time seconds.
        yield return new WaitForSeconds(_DeltaTime);

        _Callback.Invoke();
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
        // Player clicks are switched off before the slot machine hears of the pick.
        foreach (CCard playerCard in PlayerCards)
            playerCard.SetClickEnabled(false);

        m_SlotMachine.OnRiskGameCardSelected();
    }

    public override void OnCardOpened(ECardType _SeceldetCardType)
    {
        // ================================= //
        //       Opening rest of cards       //
        // ================================= //
        float currDelayTime = 0;

        // The delay stays 0 here, so all unopened player cards flip together.
        foreach (CCard card in PlayerCards)
        {
            if (!card.IsOpen())
                StartCoroutine(DelayAction(currDelayTime, () => {
                    card.OpenCard();
                }));
        }

        // ================================= //
        //         Checking result           //
        // ================================= //
        ERiskResult resultType = ERiskResult.RR_DeadHeat;
        // A higher enum value than the dealer's wins, a lower one loses, and an equal one is a
        // dead heat.
        if (DealerCard.GetCardType() < _SeceldetCardType)
            resultType = ERiskResult.RR_Won;
        else if (DealerCard.GetCardType() > _SeceldetCardType)
            resultType = ERiskResult.RR_Lost;

        // The report waits one OpeningCardTime, letting the reveal just started play first.
        currDelayTime += OpeningCardTime;

        StartCoroutine(DelayAction(currDelayTime, () => {
            m_SlotMachine.OnRiskGameFinished(resultType);
        }));
    }
}
