/*
 * Runs the bonus panel for a slot machine, which slides onto the screen in one of three modes set
 * by the flags passed to ShowPanel: entering the bonus, retriggered during the bonus, or finished.
 * Update drives the panel's slide and four timer-flag pairs. Once the slide ends, OnPanelShowed
 * starts that mode's sequence. On entry the sequence runs book, then select, then show, then hide;
 * on finish it runs the win count-up, then hide. The slot machine supplies spin counts, win sums,
 * bet and reel count, and is told through OnHidedBonusPanel when the panel has gone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CBonusGameBookOfEgypt : MonoBehaviour {
	
	public float MovePanelSpeed = 7f;
	public int SpinCount = 10;
	public List<Text> PayDataValueTexts;
	public GameObject BaseBackgroundGroup;
	public GameObject BaseUIGroup;
	public GameObject BonusBackgroundGroup;
	public GameObject BonusUIGroup;
	public GameObject Panel;
	public GameObject BookAnim;
	public List<CSymbolBookOfEgypt> AllIcons;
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
	public Text SpinCountText;
	public Text WinText;
	public Text FeatureWinValueText;
	public float BookTimeout = 5.25f;
	public float BookFadeInTime = 1f;
	public float BookOpenTime = 0.75f;
	public float BookAnimPageTime = 0.5f;
	public float SelectIconTimeout = 0.3f;
	public float ShowSelectedIconTimeout = 2f;
	public float ShowWinTextTimeout = 7f;
	public float HideBonusPanelDelay = 4f;

	public AudioClip MovePanel;
	public AudioClip Book;
	public AudioClip Page;	
	public AudioClip Finish;
	public AudioClip SelectedIcons;

	/// <summary>
	/// The panel slides between these two points: it starts above the view at y 4.5 and comes to
	/// rest at the origin.
	/// </summary>
	Vector3 PanelHidePosition = new Vector3( 0.0f, 4.5f, 1.0f );
	Vector3 PanelShowPosition = new Vector3( 0.0f, 0.0f, 1.0f );
	float MinTransformOffset = 0.0005f;
	/// <summary>
	/// Holds -1 until OpenBook picks an index into AllIcons; OnSelectedIcon reads it.
	/// </summary>
	int m_SelectedIconIndex = -1;

	
	/// <summary>
	/// The direction of the current slide; Update moves the panel only while this is not
	/// PTT_INACTIVE.
	/// </summary>
	CBonusGameBookOfEgypt.ETransType m_TransType;
	CSlotMachineBookOfEgypt m_SlotMachine;
	
	/// <summary>
	/// Each flag and time pair below is a timer: while the flag is set, Update adds frame time and
	/// fires the matching On... handler once the timeout is passed.
	/// </summary>
	bool m_IsNeedOpenBook;
	float m_BookTime;
	
	bool m_IsNeedSelectIcon;
	float m_SelectIconTime;

	bool m_IsNeedShowSelectedIcon;
	float m_ShowSelectedIconTime;

	bool m_IsNeedShowWinText;
	float m_ShowWinTextTime;
		
	bool m_IsActive;
	bool m_IsFinish;

	AudioSource m_Audio;
	int m_TotalWinSum;

	
	/// <summary>
	/// Must run before any other call, since the panel code reads m_SlotMachine and m_Audio without
	/// checking them.
	/// </summary>
	public void Init( CSlotMachineBookOfEgypt _SlotMachine ) {
		m_SlotMachine = _SlotMachine;
		m_TransType = ETransType.PTT_INACTIVE;
		m_Audio = GetComponent<AudioSource>();
	}

	/// <summary>
	/// The mode comes from the flags. Both false means entering the bonus and opening the book.
	/// Active alone means a retrigger. Finish means the final feature win.
	/// </summary>
	public void ShowPanel( bool _IsActive, bool _IsFinish ) {
		m_IsActive = _IsActive;
		m_IsFinish = _IsFinish;
		
		BonusBackgroundGroup.SetActive( true );
		BonusUIGroup.SetActive( true );
		
		HideUI();
		
		IconImage.gameObject.SetActive( m_IsActive );
		FreeGamesText.SetActive( !m_IsFinish && !m_IsActive );
		MoreFreeGamesText.SetActive( !m_IsFinish && m_IsActive );
		FeatureWinText.SetActive( m_IsFinish );
		
		SetSpinCountText( m_SlotMachine.GetBonusSpinCount() );
		SetWinText( m_SlotMachine.GetWinSum() );
		
		if( ( !m_IsFinish ) && ( !m_IsActive ) ) {
			BookAnim.SetActive( true );
			SelectedIcon.SetActive( false );
			BookAnim.GetComponent<Animator>().PlayInFixedTime( "BookAnimStart" );
		}
		
		if( m_IsFinish ) {
			BookAnim.SetActive( false );
			SelectedIcon.SetActive( false );
		}
		
		ShowPanel();
		
		if( m_IsActive && m_IsFinish ) {//stop background sound because featured win after bonus game when bonus game was active
			BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
		}
	}
	
	/// <summary>
	/// Rebuilds the bonus screen directly, with no slide, from the slot machine's stored bonus icon
	/// type.
	/// </summary>
	public void LoadGame() {

		BaseUIGroup.GetComponent<Animator>().PlayInFixedTime( "BaseUIAnimInvisible" );
		
		BonusBackgroundGroup.SetActive( true );
		BonusUIGroup.SetActive( true );
		HideUI();

		ESymbolTypeBookOfEgypt IconType = m_SlotMachine.GetBonusIconType();
		
		// Starts from a random icon and switches to the first icon whose type matches; the random
		// pick stays only when no type matches.
		CSymbolBookOfEgypt Icon = AllIcons[GetRandomBonusIconIndex()];
		foreach( CSymbolBookOfEgypt CurrentIcon in AllIcons ) {
			if( CurrentIcon.GetSymbolType() == IconType ) {
				Icon = CurrentIcon;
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
				
	public void SetSpinCountText( int _SpinCount ) {
		SpinCountText.text = _SpinCount.ToString();
	}
	
	public void SetWinText( int _WinSum ) {
		WinText.text = _WinSum.ToString();
	}
	
	/// <summary>
	/// Integer Random.Range excludes its upper bound, so the result runs from 0 to AllIcons.Count -
	/// 2.
	/// </summary>
	public int GetRandomBonusIconIndex() {
		return Random.Range( 0, AllIcons.Count - 1 );
	}
	
	
	void Update() {

		// The timers are checked by strict greater-than against their timeouts, so each fires on
		// the first frame past the limit.
		if( m_IsNeedOpenBook ) {
			m_BookTime += Time.deltaTime;
			if( m_BookTime > BookTimeout ) {
				OnOpenedBook();
			}
		}

		if( m_IsNeedSelectIcon ) {
			m_SelectIconTime += Time.deltaTime;
			if( m_SelectIconTime > SelectIconTimeout ) {
				OnSelectedIcon();
			}
		}
		
		if( m_IsNeedShowSelectedIcon ) {
			m_ShowSelectedIconTime += Time.deltaTime;
			if( m_ShowSelectedIconTime > ShowSelectedIconTimeout ) {
				OnShowedSelectedIcon();
			}
		}
		
		if( m_IsNeedShowWinText ) {
			m_ShowWinTextTime += Time.deltaTime;
			if( m_ShowWinTextTime > ShowWinTextTimeout ) {
				OnShowedFeatureWinText();
			}
		}
		
		if( m_TransType == ETransType.PTT_INACTIVE ) {
			return;
		}
			
		Vector3 Destination = (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;
		// Eases the panel toward its destination by a share of the remaining distance each frame.
		// The factor is capped at 1, so a long frame lands on the target instead of overshooting.
		Panel.transform.position = Vector3.Lerp( Panel.transform.position, Destination, Mathf.Min( MovePanelSpeed * Time.deltaTime, 1.0f ) );
		
		// A squared distance under 0.0005 is a distance under about 0.022 units; the panel then
		// snaps to the target and the handler fires once.
		if( Vector3.SqrMagnitude( Panel.transform.position - Destination ) < MinTransformOffset ) {
			
			Panel.transform.position = Destination;
				
			if( m_TransType == ETransType.PTT_SHOW ) {
				OnPanelShowed();
			} else if( m_TransType == ETransType.PTT_HIDE ) {
				OnPanelHided();
			}
			
			m_TransType = ETransType.PTT_INACTIVE;			
		}
	}
	
	void ShowPanel() {
		
		Panel.transform.position = PanelHidePosition;
		Panel.SetActive( true );
		
		// The finish sprite is checked last, so it wins over the selected sprite when both flags
		// are set.
		Sprite PanelType = PanelSelect;
		if( m_IsActive ) {
			PanelType = PanelSelected;
		} 
		if( m_IsFinish ) {
			PanelType = PanelEnd;
		} 
		Panel.GetComponent<SpriteRenderer>().sprite = PanelType;
		
		m_TransType = ETransType.PTT_SHOW;
		m_Audio.PlayOneShot( MovePanel );

		// A retrigger keeps the bonus backgrounds already shown; only entry or finish fades them
		// in and switches the reel.
		if( !m_IsActive ) {
			BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime( "BackgroungFadeIn" );
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime( "BonusUIAnimFadeIn" );
			BaseUIGroup.GetComponent<Animator>().PlayInFixedTime( "BaseUIAnimFadeOut" );
			m_SlotMachine.SetCurrentReel( true );
		}
	}
	
	void HidePanel() {
		HideUI();
		m_TransType = ETransType.PTT_HIDE;
		m_Audio.PlayOneShot( MovePanel );
	}
	

	/// <summary>
	/// Shuffles the icon indexes and picks the final one as the winner. It then schedules one page
	/// per icon. With default times the book sound plays at 1s, the first page at 2.25s, and a new
	/// page every 0.5s after that.
	/// </summary>
	void OpenBook() {
		m_IsNeedOpenBook = true;
		m_BookTime = 0f;
		
		int TotalCount = AllIcons.Count;
		List<int> Indexes = new List<int>();
		
		float OpenTime;
		
		for( int i = 0; i < TotalCount; i++ ) {
			Indexes.Add( i );
		}
		
		// Each position is swapped with a random position anywhere in the list.
		for( int i = 0; i < TotalCount; i++ ) {
			int Temp0 = Random.Range( 0, TotalCount );
			int Temp1 = Indexes[i];
			Indexes[i] = Indexes[Temp0];
			Indexes[Temp0] = Temp1;
		}
		
		// The last shuffled index is also the icon shown by the last page coroutine below.
		m_SelectedIconIndex = Indexes[TotalCount - 1];
		
		BookAnim.GetComponent<Animator>().PlayInFixedTime( "BookAnim" );
		
		StartCoroutine(DelayAction(BookFadeInTime, () => {
			
			m_Audio.PlayOneShot( Book );
			
		}));
		
		OpenTime = BookFadeInTime + BookOpenTime + BookAnimPageTime;
		
		for( int i = 0; i < TotalCount; i++ ) {
			
			// Copied into a loop-local variable so each lambda keeps its own icon rather than the
			// last one.
			CSymbolBookOfEgypt Icon = AllIcons[Indexes[i]];

			StartCoroutine(DelayAction(OpenTime, () => {
				
				SelectedIcon.gameObject.SetActive( true );
				SelectedIcon.GetComponent<SpriteRenderer>().sprite = Icon.GetBonusIconOnReeel();
				
				m_Audio.PlayOneShot( Page );
				
			}));
			
			OpenTime += BookAnimPageTime;
		}
	}

	void SelectIcon() {
		m_IsNeedSelectIcon = true;
		m_SelectIconTime = 0f;
	}
	
	void ShowSelectedIcon() {
		m_IsNeedShowSelectedIcon = true;
		m_ShowSelectedIconTime = 0f;
	}
	
	void ShowFeatureWinText() {
		m_Audio.PlayOneShot(Finish);
		m_IsNeedShowWinText = true;
		m_ShowWinTextTime = 0f;
		FeatureWinValueText.gameObject.SetActive( true );
		
		// The total is captured once, and SetFeatureWinText counts up toward it.
		m_TotalWinSum = m_SlotMachine.GetWinSum();
		
		SetFeatureWinText( 0 );
	}

	/// <summary>
	/// Shows the floored value and reschedules itself. Each step adds a hundredth of the total
	/// after ShowWinTextTimeout / 200 seconds. For a total of 500 and the 7s default, it adds 5
	/// every 0.035s, so 100 steps take about 3.5s. A total of 0 prints at once and stops.
	/// </summary>
	void SetFeatureWinText( float _WinSum ) {

		if( _WinSum >= m_TotalWinSum ) {
			FeatureWinValueText.text = m_TotalWinSum.ToString();
			return;
		}

		string CurrentWinSum = ( (int)( _WinSum ) ).ToString();

		FeatureWinValueText.text = CurrentWinSum;
		
		float Delay = this.ShowWinTextTimeout / 200f;

		StartCoroutine(DelayAction(Delay, () => {
			
			SetFeatureWinText( _WinSum + m_TotalWinSum / 100f );
			
		}));
	}


	void OnPanelShowed() {
	
		if( m_IsFinish ) {

			ShowFeatureWinText();
			// After HideBonusPanelDelay the base UI fades back in, and 2 seconds later the reel is
			// switched. Meanwhile the ShowWinTextTimeout timer hides the panel on its own.
			StartCoroutine(DelayAction(this.HideBonusPanelDelay, () => {

				StartCoroutine(DelayAction(2, () => {
					
					m_SlotMachine.SetCurrentReel( false );
					
				}));
				BaseUIGroup.SetActive( true );

				BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime( "BackgroungFadeOut" );
				BonusUIGroup.GetComponent<Animator>().PlayInFixedTime( "BonusUIAnimFadeOut" );
				BaseUIGroup.GetComponent<Animator>().PlayInFixedTime( "BaseUIAnimFadeIn" );

				if( m_SlotMachine.m_IsTournamentActive ) {
					m_SlotMachine.m_TournamentGame.SetUIVisible( true, true );
				}
			}));

			return;
		}
		if( m_IsActive ) {
			ShowSelectedIcon();
			return;
		}
		OpenBook();
	}
	
	void OnPanelHided() {
		// Bonus music starts only after the entry panel leaves; retriggers and finish leave it as
		// it is.
		if ((!m_IsActive) && (!m_IsFinish) ) {
			BonusBackgroundGroup.GetComponent<AudioSource>().Play();
		}
		
		m_SlotMachine.OnHidedBonusPanel( m_IsActive, m_IsFinish );
		
		if( m_IsFinish ) {
			BonusUIGroup.SetActive( false );
		}
	}
		
	void OnOpenedBook() {
		m_IsNeedOpenBook = false;
		m_BookTime = 0f;
		
		SelectIcon();
	}
	
	void OnSelectedIcon() {
		m_IsNeedSelectIcon = false;
		m_SelectIconTime = 0f;
		
		CSymbolBookOfEgypt Icon = AllIcons[m_SelectedIconIndex];

		IconImage.sprite = Icon.GetBonusIconOnHUD();
		IconImage.gameObject.SetActive( true ); 
		
		// Text i shows the pay for ReelsCount - i matching symbols times the bet. With 5 reels,
		// text 0 is five-of-a-kind and text 1 is four. A negative cost hides that row.
		int ReelsCount = m_SlotMachine.GetReelsCount();
		
		int CountOfActivePays = 0;
		for( int i = 0; i < PayDataValueTexts.Count; i++ ) {
			int Cost = Icon.GetCost( ReelsCount - i );
			if( Cost >= 0 ) {
				PayDataValueTexts[i].text = ( Cost * m_SlotMachine.GetBet() ).ToString();
				PayDataValueTexts[i].gameObject.SetActive( true );
				++CountOfActivePays;
			}
		}
		
		// The number of shown rows chooses the x3 or x4 label; any other count shows neither.
		PayLabel_x3.SetActive( CountOfActivePays == 3 );
		PayLabel_x4.SetActive( CountOfActivePays == 4 );
		
		Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;
		
		m_SlotMachine.SetBonusIconType( Icon.GetSymbolType() );
		
		ShowSelectedIcon();
		
		m_Audio.PlayOneShot( SelectedIcons );
	}
	
	void OnShowedSelectedIcon() {
		m_IsNeedShowSelectedIcon = false;
		m_ShowSelectedIconTime = 0f;
		
		HidePanel();
	}
	
	void OnShowedFeatureWinText() {
		m_IsNeedShowWinText = false;
		m_ShowWinTextTime = 0f;
	
		HidePanel();
	}
	
		
	/// <summary>
	/// Clears the pay rows, the feature win value and both labels, so a new mode never shows stale
	/// values.
	/// </summary>
	void HideUI() {
	
		foreach( Text CurrentText in PayDataValueTexts ) {
			CurrentText.gameObject.SetActive( false );
		}
		
		FeatureWinValueText.gameObject.SetActive( false );
		
		PayLabel_x3.SetActive( false );
		PayLabel_x4.SetActive( false );
	}
	

	/// <summary>
	/// Runs as a coroutine on this component, so pending callbacks stop if the object is disabled
	/// or destroyed.
	/// </summary>
	IEnumerator DelayAction( float _DeltaTime, System.Action _Callback ) {
		yield return new WaitForSeconds( _DeltaTime );
		_Callback();
	}
	
	enum ETransType {
		
		PTT_INACTIVE = 0,
		PTT_SHOW = 1,
		PTT_HIDE = 2
	}
}
