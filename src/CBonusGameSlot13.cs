/*
 * Runs the free-games bonus overlay for this slot machine: a panel slides in from above and back,
 * its labels and sprite chosen by whether the bonus is starting, extending or ending. Init
 * supplies the slot machine and the AudioSource and must precede everything else. ShowPanel starts
 * a slide, Update animates it and calls OnPanelShowed or OnPanelHided on arrival, and those
 * schedule follow-up steps with DelayAction. Ending the bonus also counts the total win up on
 * screen and, after the fade-out, calls the slot machine's wild-symbol methods.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CBonusGameSlot13 : MonoBehaviour 
{
	/// <summary>
	/// Direction of the panel slide; PTT_INACTIVE makes Update skip movement, and Update sets it
	/// once the panel arrives.
	/// </summary>
	private enum ETransType
	{
		PTT_INACTIVE=0,
		PTT_SHOW=1,
		PTT_HIDE=2,
	};


//===========================================================================
	private ETransType m_TransType;
	public GameObject BaseBackgroundGroup;
	public GameObject BaseUIGroup;
	public GameObject BonusBackgroundGroup;
	public GameObject BonusUIGroup;
	public	GameObject			Panel;
	public	GameObject			FreeGamesText;
	public GameObject FreeGamesMultipleText;
	public GameObject FeatureWinText;
	public GameObject MoreFreeGamesText;
	public	float				MovePanelSpeed=  7.0f;
	public	Sprite				PanelSelect;
	public	Sprite				PanelEnd;
	public	int					SpinCount = 15;

	public Text SpinCountText;
	public Text WinText;

	public	float				ShowWinTextTimeout = 7.0f;
	public	float				HideBonusPanelDelay = 4.0f;
	public	Text				FeatureWinValueText;
	public	AudioClip			MovePanel;
	public	AudioClip			Finish;

	private	Vector3				PanelHidePosition = new Vector3( 0, 4.5f, 1 );
	private	Vector3				PanelShowPosition = new Vector3( 0, 0, 1 );
	private	float				MinTransformOffset = 0.0005f;
	private	bool				m_IsNeedShowWinText;
	private	float				m_ShowWinTextTime;
	private	float				ShowPanelTime = 3.0f;
	private bool m_IsActive;
	private bool m_IsFinish;
	private AudioSource m_Audio;
	private int m_TotalWinSum;
	private int m_SelectedIconIndex = -1;
	private CSlotMachineSlot13 m_SlotMachine;

//===========================================================================
	public void Init( CSlotMachineSlot13 _SlotMachine )
	{
		// ShowPanel and LoadGame rely on these being set.
		m_SlotMachine = _SlotMachine;
		m_TransType = ETransType.PTT_INACTIVE;
		m_Audio = GetComponent<AudioSource>();
	}

//===========================================================================
	public void ShowPanel( bool _IsActive, bool _IsFinish )
	{
		m_IsActive = _IsActive;
		m_IsFinish = _IsFinish;

		BonusBackgroundGroup.SetActive( true );
		BonusUIGroup.SetActive( true );

		HideUI();

		FreeGamesText.SetActive( !m_IsFinish && !m_IsActive );
		MoreFreeGamesText.SetActive( !m_IsFinish && m_IsActive );
		FreeGamesMultipleText.SetActive( !m_IsFinish );
		FeatureWinText.SetActive( m_IsFinish );

		SetSpinCountText( m_SlotMachine.GetBonusSpinCount() );
		SetWinText( m_SlotMachine.GetWinSum() );
		
		ShowPanel();

		// Only a finish that arrives with _IsActive set stops the bonus music here; the bonus
		// start begins it later in OnPanelHided.
		if( m_IsActive && m_IsFinish )
		{
			BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
		}
	}

	public void LoadGame()
	{
		BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

		BonusBackgroundGroup.SetActive( true );
		BonusUIGroup.SetActive( true );

		HideUI();

		SetSpinCountText( m_SlotMachine.GetBonusSpinCount() );
		SetWinText( m_SlotMachine.GetWinSum() );

		BonusBackgroundGroup.GetComponent<AudioSource>().Play();
	}

	public void SetSpinCountText( int _SpinCount )
	{
		SpinCountText.text = _SpinCount.ToString();
	}

	public void SetWinText( int _WinSum )
	{
		WinText.text = _WinSum.ToString();
	}

//===========================================================================
	void Update() 
	{
		if( m_IsNeedShowWinText == true )
		{
			// Timer for the feature win display; once ShowWinTextTimeout (7 s by default) has
			// passed, the panel is sent away.
			m_ShowWinTextTime += Time.deltaTime;
			if( m_ShowWinTextTime > ShowWinTextTimeout )
			{
				OnShowedFeatureWinText();
			}
		}

		if( m_TransType == ETransType.PTT_INACTIVE )
		{
			return;
		}

		Vector3 Target = (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;
		// Lerp toward the target by speed times frame time, capped at 1 so a long frame lands
		// exactly: at 60 fps the factor is about 0.117, leaving 88% of the gap each frame, so
		// arrival relies on the snap below.
		Panel.transform.position = Vector3.Lerp( Panel.transform.position, Target, Mathf.Min(MovePanelSpeed*Time.deltaTime, 1.0f) );
		
		if( Vector3.SqrMagnitude( Panel.transform.position - Target ) < MinTransformOffset )
		{
			Panel.transform.position = Target;
			if( m_TransType == ETransType.PTT_SHOW )
			{
				OnPanelShowed();
			}
			else if( m_TransType == ETransType.PTT_HIDE )
			{
				OnPanelHided();
			}
			// Set after the callbacks; these start the next slide only through DelayAction, since
			// a synchronous one would be reset here.
			m_TransType = ETransType.PTT_INACTIVE;
		}
	}

//===========================================================================
	private void ShowPanel()
	{
		Panel.transform.position = PanelHidePosition;
		Panel.SetActive( true );

		Sprite Img = PanelSelect;
		// The selection sprite is used only for the bonus start; extension and finish use the end
		// sprite.
		if( m_IsFinish || m_IsActive )
		{
			Img = PanelEnd;
		}
		
		Panel.GetComponent<SpriteRenderer>().sprite = Img;
		m_TransType = ETransType.PTT_SHOW;

		m_Audio.PlayOneShot( MovePanel );

		if( !m_IsActive )
		{
			BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
			BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

			StartCoroutine(DelayAction(ShowPanelTime, 
				() => 
				{
					m_SlotMachine.SetCurrentReel(true);
					HidePanel();
				}
				) );
		}
	}

	private void HidePanel()
	{
		HideUI();
		m_TransType = ETransType.PTT_HIDE;
		m_Audio.PlayOneShot(MovePanel);
	}

	private void ShowFeatureWinText()
	{
		m_Audio.PlayOneShot( Finish );
		m_IsNeedShowWinText = true;
		m_ShowWinTextTime = 0.0f;
		FeatureWinValueText.gameObject.SetActive( true );

		m_TotalWinSum = m_SlotMachine.GetWinSum();
		SetFeatureWinText( 0.0f );
	}

	/// <summary>
	/// With the default 7 s timeout each step waits 0.035 s and adds a hundredth of the total, so a
	/// total of 200 shows 0, 2, 4 and so on up to the exact 200 in roughly 100 steps; 0 or a
	/// negative total is shown at once.
	/// </summary>
	private void SetFeatureWinText( float _WinSum )
	{
		if( _WinSum >= m_TotalWinSum )
		{
			FeatureWinValueText.text = m_TotalWinSum.ToString();
			return;
		}

		string WinText = ( (int)_WinSum ).ToString();
		FeatureWinValueText.text = WinText;
		float Time = ShowWinTextTimeout / 200.0f;

		StartCoroutine( DelayAction( Time, () => 
		{
			SetFeatureWinText( _WinSum + m_TotalWinSum / 100.0f ); 
		} 
		) );
	}

	private void OnPanelShowed()
	{
		if( m_IsFinish )
		{
			ShowFeatureWinText();
			StartCoroutine(DelayAction(HideBonusPanelDelay, 
				() => 
				{
					// Two seconds after the fade-out starts, six after arrival, the reels switch
					// back and then the three wild-symbol calls run in this order.
					StartCoroutine(DelayAction(2.0f, 
						() => { m_SlotMachine.SetCurrentReel(false); m_SlotMachine.RestoreWildTypeInSymbols(); m_SlotMachine.DeleteRunningWildAnimSymbol();
							m_SlotMachine.ClearWildCopyList(true);})
					);

					BaseUIGroup.SetActive( true );
					BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
					BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
					BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");

					if( m_SlotMachine.m_IsTournamentActive )
					{
						m_SlotMachine.m_TournamentGame.SetUIVisible( true, true );
					}
				})
			);
		}
		else if( m_IsActive )
		{
			StartCoroutine(DelayAction(ShowPanelTime, 
				() => 
				{
					HidePanel();
				}
				) );
		}
	}

	private void OnPanelHided()
	{
		// Bonus music begins only after the start announcement has slid away; the finish case then
		// switches the bonus UI off after notifying the slot machine.
		if( !m_IsActive && !m_IsFinish )
		{
			BonusBackgroundGroup.GetComponent<AudioSource>().Play();
		}
		m_SlotMachine.OnHidedBonusPanel( m_IsActive, m_IsFinish );
		if( m_IsFinish )
		{
			BonusUIGroup.SetActive( false );
		}
	}

	private void OnShowedFeatureWinText()
	{
		m_IsNeedShowWinText = false;
		m_ShowWinTextTime = 0.0f;
		HidePanel();
	}

	private void HideUI()
	{
		FeatureWinValueText.gameObject.SetActive( false );
	}

	private IEnumerator DelayAction( float _DeltaTime, System.Action _Callback )
	{
		// The delay uses scaled time; if this GameObject is deactivated or destroyed meanwhile,
		// the coroutine stops and the callback never runs.
		yield return new WaitForSeconds( _DeltaTime );

		_Callback.Invoke();
	}
}
