/*
 * Runs the free-games bonus overlay for a slot machine: a panel slides in, a book animation may
 * flip through the symbol icons and pick one, the panel slides out, and control goes back to the
 * slot machine through OnHidedBonusPanel. The slot machine calls Init first, then ShowPanel with
 * two flags that pick one of three routes: first start, retrigger while active, or finish. Update
 * moves the panel and runs four flag-driven timers, each of whose handlers starts the next step:
 * book, select icon, show selected icon, hide panel; or, on finish, win text, then hide.
 * DelayAction coroutines schedule the page flips, the win count-up and the closing fades.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;





public class CBonusGameBookOfAztec: MonoBehaviour
{
	//  UI components
	public GameObject BaseBackgroundGroup;
	public GameObject BaseUIGroup;
	public GameObject BonusBackgroundGroup;
	public GameObject BonusUIGroup;

	public GameObject Panel;
	public GameObject BookAnim;
	public GameObject FreeGamesText;
	public GameObject FeatureWinText;
	public GameObject MoreFreeGamesText;
	public GameObject SelectedIcon;
	public GameObject PayLabel_x3;
	public GameObject PayLabel_x4;
	public Sprite PanelSelect;
	public Sprite PanelSelected;
	public Sprite PanelEnd;
	public Image IconImage;
	public List<CSymbolBookOfAztec> AllIcons;

	//  sound components
	public AudioClip MovePanel;
	public AudioClip Book;
	public AudioClip Page;
	public AudioClip Finish;
	public AudioClip SelectedIcons;

	//  params
	// Panel
	public float MovePanelSpeed = 7.0f;
	/// <summary>
	/// The panel starts here, above the visible area at y 4.5, each time it is shown, and returns
	/// here when hidden.
	/// </summary>
	private Vector3 PanelHidePosition = new Vector3( 0.0f, 4.50f, 1.0f );
	private Vector3 PanelShowPosition = new Vector3( 0.0f, 0.0f, 1.0f );
	/// <summary>
	/// Compared against the squared distance, so the panel snaps to its target once it is within
	/// about 0.022 units.
	/// </summary>
	private float MinTransformOffset = 0.0005f;
	//  game settings
	public int SpinCount = 10;

	public float BookTimeout = 5.25f;
	public float BookFadeInTime = 1.0f;
	public float BookOpenTime = 0.75f;
	public float BookAnimPageTime = 0.50f;
	public float SelectIconTimeout = 0.3f;
	public float ShowSelectedIconTimeout = 2.0f;
	public float ShowWinTextTimeout = 7.0f;
	public float HideBonusPanelDelay = 4.0f;

	//  game logic
	private enum ETransType
	{
		PTT_INACTIVE = 0,
		PTT_SHOW,
		PTT_HIDE
	};
	/// <summary>
	/// Direction of panel travel; while PTT_INACTIVE, Update skips all panel movement.
	/// </summary>
	private ETransType m_TransType;
	private CSlotMachineBookOfAztec m_SlotMachine;

	private bool m_IsNeedOpenBook;
	private float m_BookTime;
	private bool m_IsNeedSelectIcon;
	private float m_SelectIconTime;
	private bool m_IsNeedShowSelectedIcon;
	private float m_ShowSelectedIconTime;
	private bool m_IsNeedShowWinText;
	private float m_ShowWinTextTime;

	/// <summary>
	/// Index into AllIcons picked by OpenBook and read by OnSelectedIcon; it stays -1 until a book
	/// has been opened.
	/// </summary>
	private int m_SelectedIconIndex = -1;

	private bool m_IsActive;
	private bool m_IsFinish;

	//  audio
	private AudioSource m_Audio;
	private int m_TotalWinSum;



	




	//  call by slot machine
	public void Init( CSlotMachineBookOfAztec _SlotMachine )
	{
		m_SlotMachine = _SlotMachine;
		m_TransType = ETransType.PTT_INACTIVE;
		m_Audio = GetComponent<AudioSource>();
	}

	//  call by slot machine
	//  show Bonus panel
	public void ShowPanel( bool _IsActive, bool _IsFinish )
	{
		m_IsActive = _IsActive;
		m_IsFinish = _IsFinish;

		BonusBackgroundGroup.SetActive( true );
		BonusUIGroup.SetActive( true );

		HideUI();
		IconImage.gameObject.SetActive( m_IsActive );
		FreeGamesText.SetActive( !m_IsFinish && !m_IsActive );
		MoreFreeGamesText.SetActive( !m_IsFinish && m_IsActive );
		FeatureWinText.SetActive( m_IsFinish);
		SetSpinCountText( m_SlotMachine.GetBonusSpinCount() );
		SetWinText( m_SlotMachine.GetWinSum() );

		//  first start
		if ( !m_IsFinish && !m_IsActive )
		{
			BookAnim.SetActive( true );
			SelectedIcon.SetActive( false );
			BookAnim.GetComponent<Animator>().PlayInFixedTime( "BookAnimStart" );
		}

		if ( m_IsFinish )
		{
			BookAnim.SetActive( false );
			SelectedIcon.SetActive( false );
		}

		ShowPanel();

		// Only when both flags are set does the bonus background music stop here.
		if ( m_IsActive && m_IsFinish )
		{
			BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
		}
	}

	/// <summary>
	/// Restores the bonus view directly, without the panel or the book, using the icon type the
	/// slot machine already holds.
	/// </summary>
	public void LoadGame()
	{
		BaseUIGroup.GetComponent<Animator>().PlayInFixedTime( "BaseUIAnimInvisible" );

		BonusBackgroundGroup.SetActive( true );
		BonusUIGroup.SetActive( true );

		HideUI();
		ESymbolTypeBookOfAztec IconType = m_SlotMachine.GetBonusIconType();
		// This random icon is kept only when no entry in AllIcons has the slot machine's bonus
		// type.
		CSymbolBookOfAztec Icon = AllIcons[ GetRandomBonusIconIndex() ];
		foreach ( CSymbolBookOfAztec symbol in AllIcons )
		{
			if ( symbol.GetSymbolType() == IconType )
			{
				Icon = symbol;
				break;
			}
		}
		SelectedIcon.GetComponent<SpriteRenderer>().sprite = Icon.GetBonusIconOnReeel();
		IconImage.sprite = Icon.GetBonusIconOnHUD();
		IconImage.gameObject.SetActive( true );
		SetSpinCountText( m_SlotMachine.GetBonusSpinCount() );
		SetWinText( m_SlotMachine.GetWinSum() );
		BonusBackgroundGroup.GetComponent<AudioSource>().Play();
	}

	//  call by slot machine
	public void SetSpinCountText( int _SpinCount )
	{
	}

	//  call by slot machine
	public void SetWinText( int _WinSum )
	{
	}

	public int GetRandomBonusIconIndex()
	{
		// The int overload of Random.Range excludes its upper bound, so with 10 icons this returns
		// 0 to 8.
		int RandomBonusIconIndex = Random.Range( 0, AllIcons.Count - 1 );
		return RandomBonusIconIndex;
	}

	private void Update()
	{
		// Each timer block adds frame time and, once past its timeout, calls a handler that clears
		// its own flag.
		if ( m_IsNeedOpenBook )
		{
			m_BookTime += Time.deltaTime;
			if ( m_BookTime > BookTimeout )
			{
				OnOpenedBook();
			}
		}

		if ( m_IsNeedSelectIcon )
		{
			m_SelectIconTime += Time.deltaTime;
			if ( m_SelectIconTime > SelectIconTimeout )
			{
				OnSelectedIcon();
			}
		}

		if ( m_IsNeedShowSelectedIcon )
		{
			m_ShowSelectedIconTime += Time.deltaTime;
			if ( m_ShowSelectedIconTime > ShowSelectedIconTimeout )
			{
				OnShowedSelectedIcon();
			}
		}

		if ( m_IsNeedShowWinText )
		{
			m_ShowWinTextTime += Time.deltaTime;
			if ( m_ShowWinTextTime > ShowWinTextTimeout )
			{
				OnShowedFeatureWinText();
			}
		}

		if ( m_TransType == ETransType.PTT_INACTIVE )
		{
			return;
		}

		Vector3 Target = ( m_TransType == ETransType.PTT_SHOW ) ? PanelShowPosition : PanelHidePosition;

		// The factor is capped at 1 so a long frame cannot overshoot. At 60 fps with speed 7 it is
		// about 0.117, so each frame closes roughly 12% of the remaining gap.
		Panel.transform.position = Vector3.Lerp( Panel.transform.position, Target, Mathf.Min( MovePanelSpeed * Time.deltaTime, 1.0f ) );

		float SqrMagnitude = Vector3.SqrMagnitude( Panel.transform.position - Target );

		if ( SqrMagnitude < MinTransformOffset )
		{
			Panel.transform.position = Target;
			if ( m_TransType == ETransType.PTT_SHOW )
			{
				OnPanelShowed();
			}
			else if ( m_TransType == ETransType.PTT_HIDE )
			{
				OnPanelHided();
			}
			// This reset runs after the callback. That is harmless here because the show and hide
			// handlers start later steps only through timers or coroutines.
			m_TransType = ETransType.PTT_INACTIVE;
		}
	}

	private void ShowPanel()
	{
		Panel.transform.position = PanelHidePosition;
		Panel.SetActive( true );

		// Sprite precedence: PanelEnd beats PanelSelected, which beats PanelSelect.
		Sprite PanelSprite = PanelSelect;
		if ( m_IsActive )
		{
			PanelSprite = PanelSelected;
		}
		if ( m_IsFinish )
		{
			PanelSprite = PanelEnd;
		}

		Panel.GetComponent<SpriteRenderer>().sprite = PanelSprite;

		m_TransType = ETransType.PTT_SHOW;

		m_Audio.PlayOneShot(MovePanel);

		// Only the first start and the finish without the active flag fade the base UI out and
		// switch the reels to the bonus set.
		if ( !m_IsActive )
		{
			BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime( "BackgroungFadeIn" );
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime( "BonusUIAnimFadeIn" );
			BaseUIGroup.GetComponent<Animator>().PlayInFixedTime( "BaseUIAnimFadeOut" );
			m_SlotMachine.SetCurrentReel( true );
		}
	}

	private void HidePanel()
	{
		HideUI();
		m_TransType = ETransType.PTT_HIDE;
		m_Audio.PlayOneShot(MovePanel);
	}

	private void OpenBook()
	{
		m_IsNeedOpenBook = true;
		m_BookTime = 0.0f;

		int Size = AllIcons.Count;
		List<int> Indices = new List<int>();
		for ( int i = 0; i < Size; ++i )
		{
			Indices.Add(i);
		}
		// Swaps each position with a random one from the whole list; the entry that ends in the
		// last slot becomes the selected icon.
		for ( int i = 0; i < Size; ++i )
		{
			int Random = UnityEngine.Random.Range(0, Size);
			int Temp = Indices[i];
			Indices[i] = Indices[Random];
			Indices[Random] = Temp;
		}

		m_SelectedIconIndex = Indices[ Size - 1 ];

		BookAnim.GetComponent<Animator>().PlayInFixedTime( "BookAnim" );

		StartCoroutine( DelayAction( BookFadeInTime, delegate ()
		{
		} ) );
		// The first page appears at 1.0 + 0.75 + 0.5 = 2.25 s with the defaults. Each later page
		// follows 0.5 s after the one before, so with 10 icons the last page shows at 6.75 s.
		float DeltaTimeAcc = BookFadeInTime + BookOpenTime + BookAnimPageTime;
		
		for ( int i = 0; i < Size; ++i )
		{
			// Declared inside the loop, so each scheduled closure captures its own icon, not the
			// last one.
			CSymbolBookOfAztec Icon = AllIcons[ Indices[i] ];
			StartCoroutine( DelayAction( DeltaTimeAcc, delegate ()
			{
				SelectedIcon.gameObject.SetActive( true );
				SelectedIcon.GetComponent<SpriteRenderer>().sprite = Icon.GetBonusIconOnReeel();

				m_Audio.PlayOneShot( Page );
			} ) );

			DeltaTimeAcc += BookAnimPageTime;
		}
	}

	private void SelectIcon()
	{
		m_IsNeedSelectIcon = true;
		m_SelectIconTime = 0.0f;
	}

	private void ShowSelectedIcon()
	{
		m_IsNeedShowSelectedIcon = true;
		m_ShowSelectedIconTime = 0.0f;
	}

	private void ShowFeatureWinText()
	{
		m_Audio.PlayOneShot( Finish );

		m_IsNeedShowWinText = true;
		m_ShowWinTextTime = 0.0f;

		m_TotalWinSum = m_SlotMachine.GetWinSum();
		SetFeatureWinText( 0.0f );
	}

	/// <summary>
	/// Counts the shown total up by one hundredth of m_TotalWinSum per step and stops once the next
	/// value would pass it. A total of 500 rises by 5 every 0.035 s, so it takes about 3.5 s. A
	/// total of zero or less shows nothing.
	/// </summary>
	private void SetFeatureWinText( float _WinSum )
	{
		if ( _WinSum > m_TotalWinSum || m_TotalWinSum <= 0 )
		{
			return;
		}

		string WinSumText = ( (int)_WinSum ).ToString();

		// The 100 steps at this interval take half of ShowWinTextTimeout.
		float DeltaTime = ShowWinTextTimeout / 200.0f;
		StartCoroutine( DelayAction( DeltaTime, delegate ()
		{
			SetFeatureWinText( _WinSum + m_TotalWinSum / 100.0f );
		} ) );
	}

	private void OnPanelShowed()
	{
		// On finish, the win text timer hides the panel after ShowWinTextTimeout. After
		// HideBonusPanelDelay the view fades back to the base UI, and 2 s later the reels switch
		// back.
		if ( m_IsFinish )
		{
			ShowFeatureWinText();
			StartCoroutine( DelayAction( HideBonusPanelDelay, delegate ()
			{
				StartCoroutine( DelayAction( 2f, delegate ()
				{
					m_SlotMachine.SetCurrentReel( false );
				} ) );
				BaseUIGroup.SetActive( true );
				BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime( "BackgroungFadeOut" );
				BonusUIGroup.GetComponent<Animator>().PlayInFixedTime( "BonusUIAnimFadeOut" );
				BaseUIGroup.GetComponent<Animator>().PlayInFixedTime( "BaseUIAnimFadeIn" );
				if( m_SlotMachine.m_IsTournamentActive )
					m_SlotMachine.m_TournamentGame.SetUIVisible( true, true );
			} ) );

			return;
		}

		if ( m_IsActive )
		{
			ShowSelectedIcon();
			return;
		}

		OpenBook();
	}

	private void OnPanelHided()
	{
		// Bonus music restarts only after the first-start panel has left; the finish route hides
		// the whole bonus UI.
		if ( !m_IsActive && !m_IsFinish )
		{
			BonusBackgroundGroup.GetComponent<AudioSource>().Play();
		}

		m_SlotMachine.OnHidedBonusPanel( m_IsActive, m_IsFinish );

		if ( m_IsFinish )
		{
			BonusUIGroup.SetActive( false );
		}
	}

	private void OnOpenedBook()
	{
		m_IsNeedOpenBook = false;
		m_BookTime = 0.0f;
		SelectIcon();
	}

	/// <summary>
	/// Applies the picked icon to the HUD and the panel, reports its type through SetBonusIconType,
	/// and then starts the show-selected timer that leads to HidePanel.
	/// </summary>
	private void OnSelectedIcon()
	{
		m_IsNeedSelectIcon = false;
		m_SelectIconTime = 0.0f;

		CSymbolBookOfAztec Icon = AllIcons[ m_SelectedIconIndex ];

		IconImage.sprite = Icon.GetBonusIconOnHUD();
		IconImage.gameObject.SetActive( true );

		int ReelsCount = m_SlotMachine.GetReelsCount();
		int IndexX = 0;

		PayLabel_x3.SetActive( IndexX == 3 );
		PayLabel_x4.SetActive( IndexX == 4 );

		if ( IndexX == 3 )
		{
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime( "BonusUIShowPayLabelX3" );
		}
		if ( IndexX == 4 )
		{
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime( "BonusUIShowPayLabelX4" );
		}
		Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;

		m_SlotMachine.SetBonusIconType( Icon.GetSymbolType() );

		ShowSelectedIcon();
		m_Audio.PlayOneShot( SelectedIcons );
	}

	private void OnShowedSelectedIcon()
	{
		m_IsNeedShowSelectedIcon = false;
		m_ShowSelectedIconTime = 0.0f;

		HidePanel();
	}

	private void OnShowedFeatureWinText()
	{
		m_IsNeedShowWinText = false;
		m_ShowWinTextTime = 0.0f;

		HidePanel();
	}

	private void HideUI()
	{
		PayLabel_x3.SetActive( false );
		PayLabel_x4.SetActive( false );
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, and the callback never runs if the object is deactivated
	/// before the wait ends, since Unity stops its coroutines then.
	/// </summary>
	private IEnumerator DelayAction( float _DeltaTime, System.Action _Callback )
	{
		yield return new WaitForSeconds( _DeltaTime );
		_Callback();
	}
}
