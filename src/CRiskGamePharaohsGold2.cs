/*
 * Runs a card risk round on a panel that slides between a hidden and a shown position. A dealer
 * card and several player cards are dealt, the player picks one, and the pick is compared with the
 * dealer card to report won, lost or dead heat to the slot machine. Init must run first, since it
 * stores the slot machine and binds every card to this game. ShowPanel deals cards and starts the
 * slide-in, and Update moves the panel each frame, starting the reveal on arrival or deactivating
 * the panel after HidePanel.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRiskGamePharaohsGold2 : CRiskGameBase {

    public List<CCardData> CardsList;

    public float MovePanelSpeed = 7f;
    public float OpeningCardTime = 0.3f;
    public float OpeningCardDelayTime = 0.2f;
    public Sprite BackCardSprite;
    public GameObject Panel;
    public CCard DealerCard;
    public List<CCard> PlayerCards = new List<CCard>();

    /// <summary>
    /// The hidden position sits 4.5 units above the shown one; ShowPanel places the panel here
    /// before sliding it down.
    /// </summary>
    private Vector3 PanelHidePosition = new Vector3(0f, 4.5f, 1f);
    private Vector3 PanelShowPosition = new Vector3(0, 0, 1f);
    /// <summary>
    /// Compared with the squared distance, so the panel snaps once it is within about 0.022 units
    /// of its target.
    /// </summary>
    private float MinTransformOffset = 0.0005f;

    private ETransType m_TransType;
    private CSlotMachinePharaohsGold2 m_SlotMachine;

    public void Init(CSlotMachinePharaohsGold2 _SlotMachine) {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        DealerCard.Init(this, BackCardSprite, true);
        foreach (CCard card in PlayerCards) {
            card.Init(this, BackCardSprite, false);
        }
    }

    /// <summary>
    /// Deals fresh cards on every call. A hidden panel is reset and slid in, and the reveal waits
    /// for Update to report arrival; an already visible panel starts the reveal at once.
    /// </summary>
    public void ShowPanel() {
        SetCardsData();
        if (!Panel.activeSelf) {
            DealerCard.SetStartState();
            foreach (CCard card in PlayerCards) {
                card.SetStartState();
            }
            Panel.transform.position = PanelHidePosition;
            Panel.SetActive(true);
            m_TransType = ETransType.PTT_SHOW;
            m_SlotMachine.m_ButtonsAudio.PlayOneShot(m_SlotMachine.InfoClose);
        } else {
            ShowStartCards(false);
        }
    }
    public void HidePanel() {
        m_TransType = ETransType.PTT_HIDE;
    }

    public override float GetOpeningCardTime() {
        return OpeningCardTime;
    }

    void Update() {
        if (m_TransType == ETransType.PTT_INACTIVE) {
            return;
        }
        Vector3 asPanelPosition = (m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition);
        // Moves a share of the remaining distance each frame, e.g. 7 × 0.016 s ≈ 0.11. The cap at
        // 1 keeps a long frame from overshooting.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, asPanelPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1f));
        if (Vector3.SqrMagnitude((Panel.transform.position - asPanelPosition)) < MinTransformOffset) {
            Panel.transform.position = asPanelPosition;
            if (m_TransType == ETransType.PTT_SHOW) {
                OnPanelShowed();
            } else if (m_TransType == ETransType.PTT_HIDE) {
                OnPanelHided();
            }
            // Reset after the callback so Update stops moving the panel until the next ShowPanel
            // or HidePanel.
            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    private void SetCardsData() {
        int aiAllCardsCount = CardsList.Count;
        // Unity's integer Range excludes its upper bound, so the dealer index lies in 2..Count-4.
        // This leaves room for picks on both sides.
        int aiDealerCardID = UnityEngine.Random.Range(2, aiAllCardsCount - 3);
        DealerCard.SetData(CardsList[aiDealerCardID]);

        List<int> aiIDsList = new List<int>();

        // Two picks come from below the dealer index and two from above, each from its own
        // sub-range. With 13 cards and dealer index 6 the ranges give 0–1, 3–4, 7–8 and 10–11.
        aiIDsList.Add(Random.Range(0, ((aiDealerCardID - 1) / 2)));
        aiIDsList.Add(Random.Range(aiDealerCardID / 2, aiDealerCardID - 1));

        aiIDsList.Add(Random.Range(aiDealerCardID + 1, ((aiAllCardsCount - aiDealerCardID) / 2) + aiDealerCardID));
        aiIDsList.Add(Random.Range(((aiAllCardsCount - aiDealerCardID) / 2) + aiDealerCardID + 1, aiAllCardsCount - 1));

        foreach (CCard card in PlayerCards) {
            // Each player card takes a random remaining index, which is then removed so no pick is
            // dealt twice. The pool starts with four entries.
            int aiCardIndex = UnityEngine.Random.Range(0, aiIDsList.Count);
            card.SetData(CardsList[aiIDsList[aiCardIndex]]);
            aiIDsList.RemoveAt(aiCardIndex);
        }
    }

    private void ShowStartCards(bool _IsFirstGame) {
        float fTimer = 0f;
        StartCoroutine(DelayAction(fTimer, () => {
            DealerCard.OpenCard();
        }));

        for (int i = 0; i < PlayerCards.Count; i++) {
            fTimer += OpeningCardDelayTime;
            // Copied to a local each pass so every delayed callback acts on its own card, not on
            // the shared loop variable.
            CCard aCard = PlayerCards[i];
            StartCoroutine(DelayAction(fTimer, () => {
                aCard.CloseCard();
            }));
        }
    }

    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback) {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }

    private void OnPanelShowed() {
        ShowStartCards(true);
    }
    private void OnPanelHided() {
        Panel.SetActive(false);
        m_SlotMachine.OnRiskGameHided();
    }

    /// <summary>
    /// Clicks are disabled on all player cards before the slot machine is told, so only one pick
    /// counts per round.
    /// </summary>
    public override void OnCardSelected() {
        foreach (CCard card in PlayerCards) {
            card.SetClickEnabled(false);
        }
        m_SlotMachine.OnRiskGameCardSelected();
    }

    public override void OnCardOpened(ECardType _SeceldetCardType) {
        float fTimer = 0f;
        for (int i = 0; i < PlayerCards.Count; i++) {
            CCard card = PlayerCards[i];
            if (!card.IsOpen()) {
                // The delay stays 0 in this loop, so all unopened cards flip together.
                StartCoroutine(DelayAction(fTimer, () => card.OpenCard()));
            }
        }

        ERiskResult aResult = ERiskResult.RR_DeadHeat;
        // Compares enum order: a selected card above the dealer's wins, one below loses, and an
        // equal one is a dead heat.
        if (DealerCard.GetCardType() < _SeceldetCardType) {
            aResult = ERiskResult.RR_Won;
        } else if (DealerCard.GetCardType() > _SeceldetCardType) {
            aResult = ERiskResult.RR_Lost;
        }

        // Reported after one flip duration, so the remaining cards finish turning first.
        fTimer += OpeningCardTime;
        StartCoroutine(DelayAction(fTimer, () => m_SlotMachine.OnRiskGameFinished(aResult)));
    }

    private enum ETransType {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }
}
