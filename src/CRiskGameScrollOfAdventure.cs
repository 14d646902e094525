/*
 * Handles a card risk round on a panel that slides between a raised and a lowered position. Each
 * ShowPanel call deals new dealer and player card data. It then starts the slide in, or, if the
 * panel is already active, reveals the dealer card straight away. Update eases the panel each
 * frame and calls OnPanelShowed or OnPanelHided once it arrives. After the picked card opens,
 * comparing its type with the dealer's gives won, lost or dead heat, which is sent to the slot
 * machine after OpeningCardTime. Init must precede ShowPanel so m_SlotMachine and the cards exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CRiskGameScrollOfAdventure : CRiskGameBase
{
	public float				MovePanelSpeed					= 7f;
	public float				OpeningCardTime					= 0.3f;
	public float				OpeningCardDelayTime			= 0.2f;

	public List <CCardData>		CardsList;
	public Sprite				BackCardSprite;

	public GameObject			Panel;
	public CCard				DealerCard;
	public List <CCard>			PlayerCards						= new List <CCard>();

    #region private members

    enum ETransType {
		PTT_INACTIVE,
		PTT_SHOW,
		PTT_HIDE
	}

	/// <summary>
	/// 4.5 units above the shown position at the origin.
	/// </summary>
	Vector3						PanelHidePosition				= new Vector3 (0f, 4.5f, 1f);
	Vector3						PanelShowPosition				= new Vector3 (0f, 0f, 1f);
	/// <summary>
	/// Used against a squared distance, so the snap radius is about 0.022 units.
	/// </summary>
	float						MinTransformOffset				= 0.0005f;

	/// <summary>
	/// Active slide direction; PTT_INACTIVE stops Update from moving the panel.
	/// </summary>
	ETransType					m_TransType						= ETransType.PTT_INACTIVE;
	CSlotMachineScrollOfAdventure m_SlotMachine;
    #endregion


	/// <summary>
	/// Инициализация игры.
	/// </summary>
	/// <param name="_SlotMachine">Ссылка на материнский скрипт слот-машины.</param>
	public void Init (CSlotMachineScrollOfAdventure _SlotMachine)
	{
		m_SlotMachine						= _SlotMachine;
		m_TransType							= ETransType.PTT_INACTIVE;

		// True is passed for the dealer card and false for each player card, all with
		// BackCardSprite.
		DealerCard.Init (this, BackCardSprite, true);

		foreach (CCard Card in PlayerCards) Card.Init (this, BackCardSprite, false);
	}

	/// <summary>
	/// Открытие панели бонусной игры.
	/// </summary>
	public void ShowPanel ()
	{
		// Dealing happens on every call, before the open-or-slide decision.
		SetCardsData ();

		// An already active panel skips the slide, so the cards are revealed here instead of from
		// OnPanelShowed.
		if (Panel.activeSelf == false)
		{
			DealerCard.SetStartState ();

			foreach (CCard Card in PlayerCards) Card.SetStartState ();

			// Placing the panel at the hidden position makes the slide always start 4.5 units
			// away.
			Panel.transform.position		= PanelHidePosition;
			Panel.SetActive (true);

			m_TransType						= ETransType.PTT_SHOW;
			m_SlotMachine.m_ButtonsAudio.PlayOneShot( m_SlotMachine.InfoClose );
		} else ShowStartCards (false);
	}

	/// <summary>
	/// Закрытие панели бонусной игры.
	/// </summary>
	public void HidePanel ()
	{
		// Sets the state only; Update performs the slide out and OnPanelHided ends it.
		m_TransType							= ETransType.PTT_HIDE;
	}

	public override float GetOpeningCardTime ()
	{
		return OpeningCardTime;
	}

	/// <summary>
	/// Вызывается каждый кадр.
	/// </summary>
	void Update ()
	{
		if (m_TransType != ETransType.PTT_INACTIVE)
		{
			Vector3						TransformPosition;
			
			TransformPosition				= (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;

			// Covers MovePanelSpeed * deltaTime of the remaining distance per frame, capped at 1
			// so it never passes the target; at 60 fps about 0.117, needing roughly 43 frames,
			// near 0.7 s.
			Panel.transform.position		= Vector3.Lerp (Panel.transform.position, TransformPosition, Mathf.Min (MovePanelSpeed * Time.deltaTime, 1f));

			// The exact snap ends the slide, which eased steps alone would only approach.
			if (Vector3.SqrMagnitude (Panel.transform.position - TransformPosition) < MinTransformOffset)
			{
				Panel.transform.position	= TransformPosition;

				if (m_TransType == ETransType.PTT_SHOW) OnPanelShowed ();
				else if (m_TransType == ETransType.PTT_HIDE) OnPanelHided ();

				// Cleared after the handler so it runs once per slide.
				m_TransType					= ETransType.PTT_INACTIVE;
			}
		}
	}

	/// <summary>
	/// Устанавливает данные карт.
	/// </summary>
	void SetCardsData ()
	{
		int							CardListCount	= CardsList.Count;
		// Integer Range excludes the top, so the dealer index is 2 to CardListCount - 4.
		int							DealerMinValue	= Random.Range (2, (CardListCount - 3));

		DealerCard.SetData (CardsList [DealerMinValue]);

		// Two candidate indices lie below the dealer index and two above: with 13 cards and dealer
		// index 6 they fall in 0-1, 3-4, 7-8 and 10-11.
		List <int>					CardIndexes		= new List <int> { (Random.Range (0, (DealerMinValue - 1) / 2)), 
															(Random.Range (DealerMinValue / 2, DealerMinValue - 1)),
															(Random.Range (DealerMinValue + 1, (CardListCount - DealerMinValue) / 2 + DealerMinValue)),
															(Random.Range ((CardListCount - DealerMinValue) / 2 + DealerMinValue + 1, CardListCount - 1))
														};

		foreach (CCard Card in PlayerCards)
		{
			// Removing each chosen candidate keeps the player cards distinct and their order
			// shuffled.
			int						CardIndexIndex	= Random.Range (0, CardIndexes.Count);

			Card.SetData (CardsList [CardIndexes [CardIndexIndex]]);
			CardIndexes.RemoveAt (CardIndexIndex);
		}
	}

	/// <summary>
	/// Скрывает и открывает карты (вначале все карты закрыты).
	/// </summary>
	void ShowStartCards (bool _IsFirstGame)
	{
		// The dealer card opens after zero wait. The player cards close in turn at 0.2, 0.4, 0.6 s
		// and so on, OpeningCardDelayTime apart.
		float					StartDelayTime	= 0f;

        StartCoroutine (DelayAction( StartDelayTime , () => {  DealerCard.OpenCard (); } ));

		for (int i = 0; i < PlayerCards.Count; i++)
		{
			StartDelayTime				+= OpeningCardDelayTime;
			// A loop-local copy so each closure closes its own card, not the one at the final i.
			CCard card = PlayerCards [i];
			StartCoroutine (DelayAction (StartDelayTime, () => { card.CloseCard (); }));
		}
	}

	IEnumerator DelayAction( float _DeltaTime , System.Action _Callback )
	{
		// Runs the callback after the given seconds on a coroutine of this component.
		yield return new WaitForSeconds( _DeltaTime );
		
		_Callback.Invoke();
	}
    
    /// <summary>
    /// Вызывается после полного показа панели бонусной игры.
    /// </summary>
    void OnPanelShowed ()
	{
        ShowStartCards (true);
	}

	/// <summary>
	/// Вызывается после полного закрытия панели бонусной игры.
	/// </summary>
	void OnPanelHided ()
	{
		// Deactivation waits until the slide out has finished, then the slot machine is notified.
		Panel.SetActive (false);
		m_SlotMachine.OnRiskGameHided ();
	}

	public override void OnCardSelected ()
	{
		// Clicks are disabled on all player cards before the slot machine learns of the pick.
		foreach (CCard Card in PlayerCards) Card.SetClickEnabled (false);

		m_SlotMachine.OnRiskGameCardSelected ();
	}

	public override void OnCardOpened (ECardType _SeceldetCardType)
	{
		// Left at 0 in the loop, so every closed player card opens at once.
		float					OpeningDelay		= 0f;

        foreach (CCard Card in PlayerCards)
        {
            if (Card.IsOpen () == false)
			{
				// The foreach variable is fresh per iteration, so each closure opens its own card.
				StartCoroutine (DelayAction (OpeningDelay , () => {  Card.OpenCard (); } ));
			}
        }

        // Dealer type below the picked one means won, above means lost, equal means dead heat.
        ERiskResult				Result				= ERiskResult.RR_DeadHeat;

		if (DealerCard.GetCardType () < _SeceldetCardType) Result = ERiskResult.RR_Won;
		else if (DealerCard.GetCardType () > _SeceldetCardType) Result = ERiskResult.RR_Lost;

		// The result arrives OpeningCardTime (0.3 s by default) after the remaining cards start
		// opening.
		OpeningDelay					+= OpeningCardTime;

		StartCoroutine( DelayAction (OpeningDelay, () => m_SlotMachine.OnRiskGameFinished (Result)));
	}
}
