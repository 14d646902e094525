/*
 * Runs a card risk round on a sliding panel for a CSlotMachineSimba. ShowPanel deals new card data
 * and either slides the panel in or, if it is already open, redeals at once. Update moves the
 * panel according to m_TransType and, on arrival, opens the dealer card and closes the player
 * cards in staggered coroutines. Card callbacks lock input, reveal the rest, compare card types
 * and report the result to the machine. HidePanel slides the panel out, then deactivates it and
 * notifies the machine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRiskGameSimba : CRiskGameBase
{
    public float MovePanelSpeed = 7.0f;

    public float OpeningCardTime = 0.3f;
    public float OpeningCardDelayTime = 0.2f;

    public List<CCardData> CardsList;
    public Sprite BackCardSprite;

    public GameObject Panel;

    public CCard DealerCard;
    public List<CCard> PlayerCards = new List<CCard>();

    private Vector3 PanelHidePosition = new Vector3(0f, 4.5f, 1f);
    private Vector3 PanelShowPosition = new Vector3(0f, 0f, 1f);
    /// <summary>
    /// Compared with a squared distance, so the slide snaps once the panel is within about 0.022
    /// units of its target.
    /// </summary>
    private float MinTransformOffset = 0.0005f;

    enum ETransType {PTT_INACTIVE, PTT_SHOW, PTT_HIDE};
    /// <summary>
    /// Slide state shared by ShowPanel, HidePanel and Update; PTT_INACTIVE means nothing is moving.
    /// </summary>
    private ETransType m_TransType;

    private CSlotMachineSimba m_SlotMachine;

    public void Init(CSlotMachineSimba _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;

        m_TransType = ETransType.PTT_INACTIVE;

        DealerCard.Init(this, BackCardSprite, true);

        for (int i = 0; i < PlayerCards.Count; ++i)
        {
            PlayerCards[i].Init(this, BackCardSprite, false);
        }
    }

    public void ShowPanel()
    {
            // Runs before the branch, so every call deals a new hand whether or not the panel
            // slides.
            SetCardsData();

        if (!Panel.activeSelf)
        {

            DealerCard.SetStartState();

            for (int i = 0; i < PlayerCards.Count; ++i)
            {
                PlayerCards[i].SetStartState();
            }

            // Placed at the hidden spot before activation so no frame shows the panel at a stale
            // position.
            Panel.transform.position = PanelHidePosition;
            Panel.SetActive(true);
            m_TransType = ETransType.PTT_SHOW;

            m_SlotMachine.m_ButtonsAudio.PlayOneShot(m_SlotMachine.InfoClose);
        }
        else
        {
            // Panel already on screen: no slide, the new hand is dealt straight away.
            ShowStartCards(false);
        }
    }

    public void HidePanel()
    {
        // Only sets the mode; Update does the slide and OnPanelHided deactivates the panel on
        // arrival.
        m_TransType = ETransType.PTT_HIDE;
    }

    public override float GetOpeningCardTime()
    {
        return OpeningCardTime;
    }

    private void Update()
    {
        if (m_TransType != ETransType.PTT_INACTIVE)
        {
            Vector3 destPos = (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;

            // Covers a fraction of the remaining gap each frame, capped at 1 so a long frame
            // cannot overshoot; at speed 7 and 60 fps that is about 12% per frame.
            Panel.transform.position = Vector3.Lerp(Panel.transform.position,
                destPos, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

            if (Vector3.SqrMagnitude(Panel.transform.position - destPos) < MinTransformOffset)
            {
                Panel.transform.position = destPos;

                if (m_TransType == ETransType.PTT_SHOW)
                {
                    OnPanelShowed();
                }
                else if (m_TransType == ETransType.PTT_HIDE)
                {
                    OnPanelHided();
                }

                // Cleared after the arrival callback so it fires once per slide.
                m_TransType = ETransType.PTT_INACTIVE;
            }
        }
    }

    private void SetCardsData()
    {
        int cardIdx = CardsList.Count;

        // Integer Range excludes its maximum, so the dealer index lies in 2..Count-4; with 13
        // cards that is 2..9.
        int spacing = UnityEngine.Random.Range(2, cardIdx - 3);

        DealerCard.SetData(CardsList[spacing]);

        List<int> playerCardsIdxs = new List<int>();

        // Two player indices come from below the dealer index and two from above; with 13 cards
        // and spacing 6 they are drawn from {0,1}, {3,4}, {7,8} and {10,11}.
        playerCardsIdxs.Add(UnityEngine.Random.Range(0, (spacing - 1)/2));
        playerCardsIdxs.Add(UnityEngine.Random.Range(spacing/2, spacing - 1));
        playerCardsIdxs.Add(UnityEngine.Random.Range(spacing + 1, (cardIdx - spacing)/2 + spacing));
        playerCardsIdxs.Add(UnityEngine.Random.Range((cardIdx - spacing)/2 + spacing + 1, cardIdx - 1));

        for (int i = 0; i < PlayerCards.Count; ++i)
        {
            // Each card takes a random remaining index, which is then removed, so the four
            // positions are shuffled across the cards without repeats.
            int rPlayerCardIdx = UnityEngine.Random.Range(0, playerCardsIdxs.Count);

            PlayerCards[i].SetData(CardsList[playerCardsIdxs[rPlayerCardIdx]]);
            playerCardsIdxs.RemoveAt(rPlayerCardIdx);
        }
    }

    private void ShowStartCards(bool _IsFirstGame)
    {
        // The dealer card opens first; the player cards then close at 0.2, 0.4, 0.6 and 0.8
        // seconds with the default delay.
        float delayTime = 0.0f;

        StartCoroutine(DelayAction(delayTime, () =>
        {
            DealerCard.OpenCard();
        }));

        for (int i = 0; i < PlayerCards.Count; ++i)
        {
            delayTime += OpeningCardDelayTime;

            // Copied to a per-iteration local so each lambda closes over its own card, not the
            // shared loop counter.
            CCard card = PlayerCards[i];
            StartCoroutine(DelayAction(delayTime, () =>
            {
                card.CloseCard();
            }));
        }
    }

    /// <summary>
    /// Waits the given seconds of scaled game time, then runs the callback on this component's
    /// coroutine.
    /// </summary>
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
        for (int i = 0; i < PlayerCards.Count; ++i)
        {
            // Every player card is locked before the machine is told, so no second card can be
            // picked.
            PlayerCards[i].SetClickEnabled(false);
        }

        m_SlotMachine.OnRiskGameCardSelected();
    }

    public override void OnCardOpened(ECardType _SeceldetCardType)
    {
        float delayTime = 0;

        // delayTime is not advanced in this loop, so all unopened player cards are revealed
        // together.
        for (int i = 0; i < PlayerCards.Count; ++i)
        {
            CCard card = PlayerCards[i];

            if (!card.IsOpen())
            {
                StartCoroutine(DelayAction(delayTime, () =>
                {
                    card.OpenCard();
                }));
            }
        }

        var Result = ERiskResult.RR_DeadHeat;

        // Card types are compared by enum value: a chosen card above the dealer's wins, below
        // loses, and an equal one is a dead heat.
        if (DealerCard.GetCardType() < _SeceldetCardType)
        {
            Result = ERiskResult.RR_Won;
        }
        else if (DealerCard.GetCardType() > _SeceldetCardType)
        {
            Result = ERiskResult.RR_Lost;
        }

        // The result is reported one card-opening time later, 0.3 seconds by default, so the
        // reveals play first.
        delayTime += OpeningCardTime;
        StartCoroutine(DelayAction(delayTime, () =>
        {
            m_SlotMachine.OnRiskGameFinished(Result);
        }));
    }
}
