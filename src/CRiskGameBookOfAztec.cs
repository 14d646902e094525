/*
 * Plays a card risk round for the slot machine passed to Init, which must run before anything else
 * so m_SlotMachine and the cards are ready. ShowPanel deals a dealer card and player cards from
 * CardsList, then slides Panel into view. On arrival the dealer card opens and the player cards
 * close in turn. After a card is opened, OnCardOpened reveals the others and then reports won,
 * lost or dead heat. HidePanel slides the panel away, and both slides are driven by Update through
 * m_TransType.
 */
using UnityEngine;
using System.Collections.Generic;

public class CRiskGameBookOfAztec : CRiskGameBase
{
	public List<CCardData> CardsList;
	public Sprite BackCardSprite;
	public GameObject Panel;
	public CCard DealerCard;
	public float MovePanelSpeed = 7.0f;
	public float OpeningCardTime = 0.3f;
	public float OpeningCardDelayTime = 0.2f;
	public List<CCard> PlayerCards = new List<CCard>();

	/// <summary>
	/// Slide direction; while inactive, Update does nothing.
	/// </summary>
	private ETransType m_TransType;
	private Vector3 PanelHidePosition = new Vector3(0f, 4.5f, 1f);
	private Vector3 PanelShowPosition = new Vector3(0f , 0f , 1f);
	/// <summary>
	/// Squared-distance threshold for snapping to the target; 0.0005 is roughly 0.022 units.
	/// </summary>
	private float MinTransformOffset = 0.0005f;
	private CSlotMachineBookOfAztec m_SlotMachine;

	public void Init(CSlotMachineBookOfAztec _SlotMachine)
	{
		m_SlotMachine = _SlotMachine;
		m_TransType = ETransType.PTT_INACTIVE;
		DealerCard.Init(this, BackCardSprite, true);
		foreach (var Card in PlayerCards)
		{
			Card.Init(this, BackCardSprite, false);
		}
	}

	public void ShowPanel()
	{
		// Runs before the branch, so showing an already visible panel deals fresh cards and
		// replays only the card sequence.
		SetCardsData();
		if (Panel.activeSelf == false)
		{
			DealerCard.SetStartState();
			foreach (var Card in PlayerCards)
			{
				Card.SetStartState();
			}
			// Starts the slide 4.5 units above the shown position.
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
		if (m_TransType == ETransType.PTT_INACTIVE)
		{
			return;
		}

		Vector3 DestPostion;
		if (m_TransType == ETransType.PTT_SHOW)
		{
			DestPostion = PanelShowPosition;
		}
		else
		{
			DestPostion = PanelHidePosition;
		}
		// Covers a fixed fraction of the remaining gap per frame, about 12 percent at speed 7 and
		// 60 fps. The fraction is capped at 1 so a slow frame cannot overshoot.
		Panel.transform.position = Vector3.Lerp(Panel.transform.position, DestPostion, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

		float Offset = Vector3.SqrMagnitude(Panel.transform.position - DestPostion);
		if (Offset < MinTransformOffset)
		{
			Panel.transform.position = DestPostion;
			if (m_TransType == ETransType.PTT_SHOW)
			{
				OnPanelShowed();
			}
			else if (m_TransType == ETransType.PTT_HIDE)
			{
				OnPanelHided();
			}
			// Cleared after the callbacks run, which also cancels any slide they request.
			m_TransType = ETransType.PTT_INACTIVE;
		}
	}

	private void SetCardsData()
	{
		int DataCount = CardsList.Count;
		// The upper bound of the integer Range is exclusive, so 13 cards give a DealerIndex of 2
		// to 9.
		int DealerIndex = Random.Range(2, DataCount - 3);

		DealerCard.SetData(CardsList[DealerIndex]);

		// For 13 cards and DealerIndex 6, the picks come from 0-1, 3-4, 7-8 and 10-11, two below
		// and two above the dealer.
		List<int> DataIndexes = new List<int>();
		DataIndexes.Add(Random.Range(0, (DealerIndex - 1) / 2));
		DataIndexes.Add(Random.Range(DealerIndex/2,DealerIndex - 1));
		DataIndexes.Add(Random.Range(DealerIndex + 1, (DataCount - DealerIndex) / 2 + DealerIndex));
		DataIndexes.Add(Random.Range((DataCount - DealerIndex) / 2 + DealerIndex + 1, DataCount - 1));

		foreach (var Card in PlayerCards)
		{
			// A random remaining index is taken and removed, so no index serves two cards.
			int index = Random.Range(0, DataIndexes.Count);
			Card.SetData(CardsList[DataIndexes[index]]);
			DataIndexes.RemoveAt(index);
		}
	}

	private void ShowStartCards(bool _IsFirstGame)
	{
		float DeltaTime = 0.0f;
		// By default the dealer card opens first, then four player cards close at 0.2, 0.4, 0.6
		// and 0.8 seconds.
		StartCoroutine(DelayAction(DeltaTime, () => 
		{
			DealerCard.OpenCard();
		}));

		for (int i = 0; i < PlayerCards.Count; i++)
		{
			DeltaTime += OpeningCardDelayTime;
			var Card = PlayerCards[i];
			StartCoroutine(DelayAction(DeltaTime, () =>
			{
				Card.CloseCard();
			}));
		}
	}

	private System.Collections.IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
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
		// Called only after the hide slide completes and the panel is deactivated.
		m_SlotMachine.OnRiskGameHided();
	}

	public override void OnCardSelected()
	{
		foreach (var Card in PlayerCards)
		{
			Card.SetClickEnabled(false);
		}
		m_SlotMachine.OnRiskGameCardSelected();
	}

	public override void OnCardOpened(ECardType _SeceldetCardType)
	{
		float DeltaTime = 0.0f;
		for (int i = 0; i < PlayerCards.Count; i++)
		{
			var Card = PlayerCards[i];
			// All hidden cards open together, because DeltaTime stays at zero in this loop.
			if (Card.IsOpen() == false)
			{
				StartCoroutine(DelayAction(DeltaTime, () =>
				{
					Card.OpenCard();
				}));
			}
		}

		// Won if the dealer's card type compares below the selection, lost if above, dead heat if
		// equal.
		ERiskResult Result = ERiskResult.RR_DeadHeat;
		if (DealerCard.GetCardType() < _SeceldetCardType)
			Result = ERiskResult.RR_Won;
		else if (DealerCard.GetCardType() > _SeceldetCardType)
			Result = ERiskResult.RR_Lost;

		// The result is delayed by OpeningCardTime, 0.3 seconds by default, so the last card can
		// finish opening.
		DeltaTime += OpeningCardTime;
		StartCoroutine(DelayAction(DeltaTime, 
			() => 
			{
				m_SlotMachine.OnRiskGameFinished(Result);
			}));


	}

	enum ETransType
	{
		PTT_INACTIVE,
		PTT_SHOW,
		PTT_HIDE
	}
}
