/*
 * Runs the panel around a free-games bonus in one of three modes chosen by ShowPanel: icon
 * selection (neither flag), the MoreFreeGamesText mode (_IsActive) and a win summary (_IsFinish).
 * Init must be called first, since it supplies the slot machine and audio source. In each mode
 * Update slides the panel in, and on arrival OnPanelShowed starts that mode's work. That work is a
 * book that flips through shuffled icons until it reaches the preselected one, a timed display of
 * the chosen icon, or a counting win text. Timers in Update then call HidePanel, and OnPanelHided
 * reports the mode back to the slot machine.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CBonusGameAncientArk : MonoBehaviour
{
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

	/// <summary>
	/// These are all the icons the book can land on. OpenBook shuffles indexes into this list, and
	/// LoadGame searches it by symbol type.
	/// </summary>
	public List<CSymbolAncientArk> AllIcons;

	public float MovePanelSpeed = 7.0f;
	public int SpinCount = 10;

	/// <summary>
	/// Holds the shuffled indexes into AllIcons built by OpenBook. The book flips through them in
	/// order, and the last entry is the selected icon.
	/// </summary>
	private List<int> RandomIndex = new List<int>();
	/// <summary>
	/// The panel slides between these world positions, coming down from y 4.5 to y 0.
	/// </summary>
	private Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
	private Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
	/// <summary>
	/// Compared with the squared distance, so the panel snaps into place once it is within about
	/// 0.022 units of its target.
	/// </summary>
	private float MinTransformOffset = 0.0005f;

	//Book
	public float BookTimeout = 5.25f;
	public float BookFadeInTime = 1.0f;
	public float BookOpenTime = 0.75f;
	public float BookAnimPageTime = 0.5f;
	private bool m_IsNeedOpenBook = false;
	private float m_BookTime = 0.0f;
	private int m_SelectedIconIndex = -1;
	//Select Icon
	public float SelectIconTimeout = 0.3f;
	private bool m_IsNeedSelectIcon = false;
	private float m_SelectIconTime = 0.0f;
	//ShowSelectedIcon
	public float ShowSelectedIconTimeout = 2.0f;
	private bool m_IsNeedShowSelectedIcon = false;
	private float m_ShowSelectedIconTime = 0.0f;
	//ShowWinText
	public float ShowWinTextTimeout = 7.0f;
	public float HideBonusPanelDelay = 4.0f;
	private bool m_IsNeedShowWinText = false;
	private float m_ShowWinTextTime = 0.0f;

	private int m_PlayingIconIndex = 0;

	public AudioClip MovePanel;
	public AudioClip Book;
	public AudioClip Page;
	public AudioClip Finish;
	public AudioClip SelectedIcons;

	//******************************************************************************
	private enum ETransType //Panel transformation type
	{
		PTT_INACTIVE = 0,
		PTT_SHOW,
		PTT_HIDE
	}
	//******************************************************************************
	private ETransType m_TransType;

	private CSlotMachineAncientArk m_SlotMachine;
	//--------------------------------------------------------------
	private bool m_IsActive;
	private bool m_IsFinish;
	//--------------------------------------------------------------
	private AudioSource m_Audio;
	private int m_TotalWinSum;
	//******************************************************************************
	public void Init(CSlotMachineAncientArk _SlotMachine)
	{
		m_SlotMachine = _SlotMachine;
		m_TransType = ETransType.PTT_INACTIVE;

		m_Audio = GetComponent<AudioSource>();
	}
	//******************************************************************************
	public void ShowPanel(bool _IsActive, bool _IsFinish)
	{
		RandomIndex.Clear();

		m_IsActive = _IsActive;
		m_IsFinish = _IsFinish;

		BonusBackgroundGroup.SetActive(true);
		BonusUIGroup.SetActive(true);

		HideUI();

		// With neither flag, the book and FreeGamesText appear. _IsActive alone shows
		// MoreFreeGamesText and the HUD icon, and _IsFinish shows only FeatureWinText.
		BookAnim.SetActive(!m_IsFinish&!_IsActive);
		SelectedIcon.SetActive(!m_IsFinish);
		IconImage.gameObject.SetActive(m_IsActive);
		FreeGamesText.SetActive(!m_IsFinish & !m_IsActive);
		MoreFreeGamesText.SetActive( !m_IsFinish & m_IsActive);
		FeatureWinText.SetActive(m_IsFinish);
        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
		SetWinText(m_SlotMachine.GetWinSum());

		ShowPanel();
		if(m_IsActive & m_IsFinish)
		{
			BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
		}

	}
	//******************************************************************************
	public void LoadGame()
	{
		// Restores the bonus screen directly, without the panel: the base UI is hidden at once
		// rather than faded, and the icon comes from the slot machine's stored bonus type.
		BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");
		BonusBackgroundGroup.SetActive(true);
		BonusUIGroup.SetActive(true);

		HideUI();

		ESymbolTypeAncientArk BonusIconType = m_SlotMachine.GetBonusIconType();
		// A random icon is taken first as a fallback, then replaced by the first icon whose symbol
		// type matches the stored bonus type.
		CSymbolAncientArk Icon = AllIcons[GetRandomBonusIconIndex()];

		foreach (var IconItem in AllIcons)
		{
            if (IconItem.GetSymbolType() == BonusIconType)
            {
				Icon = IconItem;
				break;
            }
        }

		SelectedIcon.GetComponent<SpriteRenderer>().sprite = Icon.GetBonusWinIconOnReeel();
		IconImage.sprite = Icon.GetBonusIconOnHUD();
		IconImage.gameObject.SetActive(true);

		SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
		SetWinText(m_SlotMachine.GetWinSum());
		BonusBackgroundGroup.GetComponent<AudioSource>().Play();
	}
	//******************************************************************************
	public void SetSpinCountText(int _SpinCount)
    {
    }
    //******************************************************************************
    public void SetWinText(int _WinSum)
    {
    }
    //******************************************************************************
    public int GetRandomBonusIconIndex()
	{
		// The integer overload of Range excludes its upper bound, so with 5 icons this returns 0
		// to 3.
		return UnityEngine.Random.Range(0, AllIcons.Count - 1);
	}
    //******************************************************************************
    private void Update()
    {
		// Both timers run before the early return below, so they advance even while the panel is
		// not moving. Each timer clears its own flag when it fires, so its callback runs once.
		if(m_IsNeedShowSelectedIcon)
        {
			m_ShowSelectedIconTime += Time.deltaTime;
			if(m_ShowSelectedIconTime > ShowSelectedIconTimeout)
            {
				OnShowedSelectedIcon();
			}
        }

		if(m_IsNeedShowWinText)
        {
			m_ShowWinTextTime += Time.deltaTime;
			if(m_ShowWinTextTime > ShowWinTextTimeout)
            {
				OnShowedFeatureWinText();
            }
        }

		if(m_TransType == ETransType.PTT_INACTIVE)
        {
			return;
        }
		
		Vector3 TargetPosition = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;
		// Moves a fixed fraction of the remaining distance each frame. At speed 7 and 60 fps that
		// is about 11.7%, capped at 100% on very long frames.
		Panel.transform.position = Vector3.Lerp(Panel.transform.position, TargetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

		if(Vector3.SqrMagnitude(Panel.transform.position - TargetPosition) < MinTransformOffset)
        {
			Panel.transform.position = TargetPosition;

			if(m_TransType == ETransType.PTT_SHOW)
            {
				OnPanelShowed();
            }
			else
            if(m_TransType == ETransType.PTT_HIDE)
            {
				OnPanelHided();
			}

			m_TransType = ETransType.PTT_INACTIVE;
        }
    }
	//******************************************************************************
	private void ShowPanel()
	{
		Panel.transform.position = PanelHidePosition;
		Panel.SetActive(true);

		Sprite PanelSprite = PanelSelect;

        if (m_IsActive)
        {
			PanelSprite = PanelSelected;
		}

		if(m_IsFinish)
        {
			PanelSprite = PanelEnd;
		}
		Panel.GetComponent<SpriteRenderer>().sprite = PanelSprite;
		m_TransType = ETransType.PTT_SHOW;
        m_Audio.PlayOneShot(MovePanel);
		BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart");

		// Only the selection mode fades the bonus background and bonus UI in and the base UI out.
		if (!m_IsActive)
        {
			BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
			BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");
		}
    }
	//******************************************************************************
	private void HidePanel()
	{
		// Calls SetCurrentReel(true) as the slide-out starts, before OnPanelHided reports the mode
		// back.
		m_SlotMachine.SetCurrentReel(true);
		HideUI();
		m_TransType = ETransType.PTT_HIDE;
		m_Audio.PlayOneShot(MovePanel);
	}
	//******************************************************************************
	private void OpenBook()
	{
		m_IsNeedOpenBook = true;
		m_BookTime = 0.0f;

		int IconsCount = AllIcons.Count;
		RandomIndex.Clear();

		//array
		for (int i = 0; i < IconsCount; i++)
        {
			RandomIndex.Add(i);
        }
        //shuffle
        for (int i = 0; i < IconsCount; i++)
        {
			int Random_i = UnityEngine.Random.Range(0, IconsCount);
			int Temp = RandomIndex[i];
			RandomIndex[i] = RandomIndex[Random_i];
			RandomIndex[Random_i] = Temp;
        }
		// The last shuffled entry becomes the selected icon, which is also the last one the book
		// animation reaches. For example, [2, 0, 1] selects icon 1.
		m_SelectedIconIndex = RandomIndex[IconsCount - 1];

		StartCoroutine(DelayAction(0.5f, () => AnimOpenFirstIcon()));
	}

	//******************************************************************************
	private void SelectIcon()
    {
		m_IsNeedSelectIcon = true;
		m_SelectIconTime = 0.0f;
	}
	//******************************************************************************
	private void ShowSelectedIcon()
    {
		m_IsNeedShowSelectedIcon = true;
		m_ShowSelectedIconTime = 0.0f;
	}
	//******************************************************************************
	private void ShowFeatureWinText()
    {
		m_Audio.PlayOneShot(Finish);
		m_IsNeedShowWinText = true;
		m_ShowWinTextTime = 0.0f;

		m_TotalWinSum = m_SlotMachine.GetWinSum();
		SetFeatureWinText(0.0f);
	}

	/// <summary>
	/// Counts up in hundredths of the total, one step every ShowWinTextTimeout/200 seconds. With a
	/// 7 s timeout and a win of 250, it steps by 2.5 every 0.035 s and reaches 250 after about 3.5
	/// s.
	/// </summary>
	private void SetFeatureWinText(float _WinSum)
    {
		if(_WinSum >= m_TotalWinSum)
        {
			return;
        }

		float b = ShowWinTextTimeout / 200.0f;
		// Each step schedules the next one through its own DelayAction coroutine instead of a
		// loop.
		StartCoroutine(DelayAction(b, () => SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f)));
	}
	//******************************************************************************
	private void OnPanelShowed()
	{
		if (m_IsFinish)
		{
			ShowFeatureWinText();
			// With the default delays, the base UI fades back in at 4 s, SetCurrentReel(false)
			// runs at 6 s, and the win-text timer hides the panel at 7 s.
			StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
	
				{
					StartCoroutine(DelayAction(2.0f, () => m_SlotMachine.SetCurrentReel(false)));

					BaseUIGroup.SetActive(true);
					BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
					BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
					BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");

					
					if(m_SlotMachine.m_IsTournamentActive)
                    {
						m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
					}
				}
			));
			
			return;
		}

		// The MoreFreeGamesText mode only shows the chosen icon and hides after
		// ShowSelectedIconTimeout, while selection mode goes on to the book.
		if (m_IsActive)
		{
			ShowSelectedIcon();
			return;
		}

		OpenBook();
	}
	//******************************************************************************
	private void OnPanelHided()
	{
		// Bonus music resumes here only after the selection panel has left. Finish mode instead
		// turns off the bonus UI after notifying the slot machine.
		if (!m_IsActive && !m_IsFinish)
		{
			BonusBackgroundGroup.GetComponent<AudioSource>().Play();
		}
		m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);

		if (m_IsFinish)
		{
			BonusUIGroup.SetActive(false);
		}
	}
	//******************************************************************************
	private void OnSelectedIcon()
    {
		m_IsNeedSelectIcon = false;
		m_SelectIconTime = 0.0f;

		// m_SelectedIconIndex was fixed by OpenBook before any page turned, so this is the icon
		// the last animation showed.
		CSymbolAncientArk Icon = AllIcons[m_SelectedIconIndex];
		SelectedIcon.GetComponent<SpriteRenderer>().sprite = Icon.GetBonusWinIconOnReeel();
		IconImage.sprite = Icon.GetBonusIconOnHUD();
		IconImage.gameObject.SetActive(true);

		Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;
		// Hands the chosen symbol type to the slot machine. LoadGame later matches icons against
		// GetBonusIconType.
		m_SlotMachine.SetBonusIconType(Icon.GetSymbolType());

		ShowSelectedIcon();

		m_Audio.PlayOneShot(SelectedIcons);
	}
	//******************************************************************************
	public void AnimationOpenIconStart()
    {
		SetCurrentShowedIcon();
	}
	//******************************************************************************
	public void AnimationOpenIconCompleted()
    {
		// Before the last shuffled entry, this plays the clip named after the icon just shown,
		// numbered from 1, and moves on; for example, entry 2 plays OpenSymbol3. At the last entry
		// the selection is applied instead.
		int Index = RandomIndex[m_PlayingIconIndex];
		if (m_PlayingIconIndex < RandomIndex.Count - 1)
        {
			string AnimName = "OpenSymbol" + (Index + 1);
			BookAnim.GetComponent<Animator>().PlayInFixedTime(AnimName);
    		m_PlayingIconIndex++;
		}
		else
        {
            OnSelectedIcon();
        }
    }

    //******************************************************************************
    private void OnShowedSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = false;
        m_ShowSelectedIconTime = 0.0f;
        HidePanel();
    }
	//******************************************************************************
	private void OnShowedFeatureWinText()
    {
		m_IsNeedShowWinText = false;
		m_ShowWinTextTime = 0.0f;
		

		HidePanel();
	}
	//******************************************************************************
	private void HideUI()
    {
		PayLabel_x3.SetActive(false);
		PayLabel_x4.SetActive(false);
	}
	//******************************************************************************
	IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}
	//******************************************************************************
	private void AnimOpenFirstIcon()
	{
        m_PlayingIconIndex = 0;
        BookAnim.GetComponent<Animator>().PlayInFixedTime("OpenFirstSymbol");
    }
    //******************************************************************************
    private void SetCurrentShowedIcon()
    {
        int Index = RandomIndex[m_PlayingIconIndex];
        CSymbolAncientArk Icon = AllIcons[Index];
        SelectedIcon.GetComponent<SpriteRenderer>().sprite = Icon.GetBonusIconOnReeel();
        m_Audio.PlayOneShot(Page);
    }
}
