/*
 * Plays a card risk round for the slot machine given to Init. SetCardsData draws a dealer card at
 * random from CardsList and fills the player cards from four candidate indices. Update slides the
 * panel into place, and ShowStartCards then opens the dealer card and closes the player cards one
 * after another. When the picked card opens, its ECardType is compared with the dealer's and the
 * slot machine gets the result. Init has to run before ShowPanel, and m_TransType carries state
 * between ShowPanel, HidePanel and Update.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CRiskGameDolphinAndPearls : CRiskGameBase
{
	//--------------------------------------------------------------------------
	// Data
	//--------------------------------------------------------------------------

	public List<CCardData> CardsList;

	public Sprite BackCardSprite;

	public GameObject Panel;

	public float MovePanelSpeed = 7.0f;

	public float OpeningCardTime = 0.3f;

	public float OpeningCardDelayTime = 0.2f;

	public CCard DealerCard;

	public List<CCard> PlayerCards = new List<CCard>();


	/// <summary>
	/// PanelHidePosition is 4.5 units higher on y than PanelShowPosition, and the panel slides
	/// between them at z 1.
	/// </summary>
	Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
	Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1);
	/// <summary>
	/// Checked against a squared distance, so the panel snaps once it is within about 0.022 units.
	/// </summary>
	float MinTransformOffset = 0.0005f;
	/// <summary>
	/// ShowPanel sets the show state and HidePanel the hide state; Update returns it to inactive at
	/// the end of each slide.
	/// </summary>
	ETransType m_TransType;

	CSlotMachineDolphinAndPearls m_SlotMachine;

	//--------------------------------------------------------------------------
	// Public
	//--------------------------------------------------------------------------

	public void		Init(CSlotMachineDolphinAndPearls _SlotMachine) {
		// This stores the slot machine used later for the opening sound and the callbacks. The
		// dealer card alone is initialised with true.
		m_SlotMachine = _SlotMachine;
		m_TransType = ETransType.PTT_INACTIVE;
		DealerCard.Init(this, BackCardSprite, true);
		foreach (CCard card in PlayerCards) {
			card.Init(this, BackCardSprite, false);
		}
	}

	public void		ShowPanel() {
		// The cards are dealt fresh each time, even when the panel is already showing.
		SetCardsData();
		// If the panel is already active, the slide is skipped and the start cards run
		// immediately. If not, the cards are reset, the panel starts at the hide position and
		// slides in.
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

	public void		HidePanel() {
		// This sets the direction only. Deactivation and the slot machine notice come from
		// OnPanelHided when the slide ends.
		m_TransType = ETransType.PTT_HIDE;
	}

	/// <summary>
	/// OnCardOpened uses this same duration as the wait before it reports.
	/// </summary>
	public override float GetOpeningCardTime() {
		return OpeningCardTime;
	}

	//--------------------------------------------------------------------------
	// Private
	//--------------------------------------------------------------------------

	enum ETransType {
		PTT_INACTIVE = 0,
		PTT_SHOW,
		PTT_HIDE,
	};

	void		Update() {
		if (m_TransType == ETransType.PTT_INACTIVE) {
			return;
		}

		Vector3 destinationPos = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;
		// Each frame closes a fixed fraction of the remaining gap, about 0.117 at 60 fps with
		// speed 7. The Min keeps a long frame from stepping past the target.
		Panel.transform.position = Vector3.Lerp(Panel.transform.position, destinationPos, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

		// Snap onto the target, call the matching handler once, then go inactive.
		if (Vector3.SqrMagnitude(Panel.transform.position - destinationPos) < MinTransformOffset) {
			Panel.transform.position = destinationPos;
			if (m_TransType == ETransType.PTT_SHOW) {
				OnPanelShowed();
			}
			else if (m_TransType == ETransType.PTT_HIDE) {
				OnPanelHided();
			}
			m_TransType = ETransType.PTT_INACTIVE;
		}
	}

	void		SetCardsData() {
		int cardsNumber = CardsList.Count;
		// With integer arguments the upper bound is excluded, so a 13-card list gives a dealer
		// index from 2 to 9.
		int dealerCardIndex = UnityEngine.Random.Range(2, cardsNumber - 3);
		DealerCard.SetData(CardsList[dealerCardIndex]);

		// Two candidate indices are drawn below the dealer index and two above. With 13 cards and
		// dealer index 6, the four come from 0-1, 3-4, 7-8 and 10-11.
		List<int> ForRandomList = new List<int>();
		ForRandomList.Add(UnityEngine.Random.Range(0, (dealerCardIndex - 1) / 2));
		ForRandomList.Add(UnityEngine.Random.Range(dealerCardIndex / 2, dealerCardIndex - 1));
		ForRandomList.Add(UnityEngine.Random.Range(dealerCardIndex + 1, (cardsNumber - dealerCardIndex) / 2 + dealerCardIndex));
		ForRandomList.Add(UnityEngine.Random.Range((cardsNumber - dealerCardIndex) / 2 + dealerCardIndex + 1, cardsNumber - 1));

		// Each drawn candidate is removed, so the player cards get different candidates.
		foreach (CCard card in PlayerCards) {
			int index = UnityEngine.Random.Range(0, ForRandomList.Count);
			card.SetData(CardsList[ForRandomList[index]]);
			ForRandomList.RemoveAt(index);
		}
	}

	void		ShowStartCards(bool _IsFirstGame) {
		float deltaTime = 0.0f;
		// The dealer card opens at 0 seconds and the player cards close in turn, at 0.2, 0.4, 0.6
		// and 0.8 seconds for four cards at the default delay.
		StartCoroutine(DelayAction(deltaTime, () => DealerCard.OpenCard()));
		for (int i = 0; i < PlayerCards.Count; i++) {
			deltaTime += OpeningCardDelayTime;
			// A per-iteration local gives each lambda its own card.
			CCard card = PlayerCards[i];
			StartCoroutine(DelayAction(deltaTime, () => card.CloseCard()));
		}
	}

	IEnumerator	DelayAction(float _DeltaTime, Action _Callback) {
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}

	void		OnPanelShowed() {
		ShowStartCards(true);
	}

	void		OnPanelHided() {
		Panel.SetActive(false);
		m_SlotMachine.OnRiskGameHided();
	}

	// Override
	public override void	OnCardSelected() {
		// Clicks are turned off on all player cards so a second pick cannot reach the slot
		// machine.
		foreach (CCard card in PlayerCards) {
			card.SetClickEnabled(false);
		}
		m_SlotMachine.OnRiskGameCardSelected();
	}

	// Override
	public override void	OnCardOpened(ECardType _SeceldetCardType) {
		float deltaTime = 0.0f;
		for (int i = 0; i < PlayerCards.Count; i++) {
			var card = PlayerCards[i];
			// Each player card not yet open is revealed immediately.
			if (!card.IsOpen()) {
				StartCoroutine(DelayAction(deltaTime, () => card.OpenCard()));
			}
		}

		// The comparison uses ECardType order: higher than the dealer wins, lower loses, and equal
		// is a dead heat.
		ERiskResult result = ERiskResult.RR_DeadHeat;
		if (DealerCard.GetCardType() < _SeceldetCardType) {
			result = ERiskResult.RR_Won;
		}
		else if (DealerCard.GetCardType() > _SeceldetCardType) {
			result = ERiskResult.RR_Lost;
		}
		// Waiting one card opening time lets the reveal complete before the result goes out.
		deltaTime += OpeningCardTime;
		StartCoroutine(DelayAction(deltaTime, () => m_SlotMachine.OnRiskGameFinished(result)));
	}
}
