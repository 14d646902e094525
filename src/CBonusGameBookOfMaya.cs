/*
 * Runs the bonus free-games panel of a slot machine: a panel slides in, plays one of three
 * sequences, slides out and reports back through OnHidedBonusPanel. The two flags given to
 * ShowPanel pick the sequence. With neither flag set, a book opens and flips pages through a
 * shuffled list of icons, and the last one becomes the bonus icon. With only the active flag, the
 * chosen icon is shown again; with the finish flag, the feature win counts up. Update drives the
 * panel slide and the display timers, while coroutines and the two public Animation*Completed
 * methods move the book sequence on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBonusGameBookOfMaya : MonoBehaviour
{
	/// <summary>
	/// Slide state of Panel; when inactive, Update only advances the timers.
	/// </summary>
	enum ETransType
	{
		PTT_INACTIVE = 0,
		PTT_SHOW,
		PTT_HIDE
	}

	public GameObject BaseBackgroundGroup;
	public GameObject BaseUIGroup;
	public GameObject BonusBackgroundGroup;
	public GameObject BonusUIGroup;
	public GameObject Panel;
	public GameObject BookAnim;
	public GameObject PageAnim;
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
	public List<Text> PayDataValueTexts;

	public List<CSymbolBookOfMaya> AllIcons;

	public AudioClip MovePanel;
	public AudioClip Book;
	public AudioClip Page;
	public AudioClip Finish;
	public AudioClip SelectedIcons;
	public AudioClip Flash;

	[HideInInspector] public bool IsExtraBetSpinned;

	ETransType m_TransType;

	CSlotMachineBookOfMaya m_SlotMachine;

	public float MovePanelSpeed = 7.0f;
	public int SpinCount = 10;
	public float BookTimeout = 5.25f;
	public float BookFadeInTime = 1.0f;
	public float BookOpenTime = 0.75f;
	public float BookAnimPageTime = 0.5f;
	public float SelectIconTimeout = 0.3f;
	public float ShowSelectedIconTimeout = 2.0f;
	public float ShowWinTextTimeout = 7.0f;
	public float HideBonusPanelDelay = 4.0f;

	Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
	Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
	/// <summary>
	/// Compared with the squared distance, so the panel snaps once it is within about 0.022 units
	/// of its target.
	/// </summary>
	float MinTransformOffset = 0.0005f;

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

	int m_TotalWinSum = 0;

	/// <summary>
	/// Index into AllIcons picked by OpenBook and used by OnSelectedIcon once the last page has
	/// played.
	/// </summary>
	int m_SelectedIconIndex = -1;

	/// <summary>
	/// Count of pages started so far; the icon at position m_PlayingIconIndex-1 is revealed when
	/// the next page event arrives.
	/// </summary>
	int m_PlayingIconIndex = 0;

	/// <summary>
	/// Shuffled permutation of the indices of AllIcons, in the order the pages are played.
	/// </summary>
	List<int> RandomIndex = new List<int>();

	/// <summary>
	/// Must run before ShowPanel or LoadGame, which use the slot machine and audio source stored
	/// here.
	/// </summary>
	public void Init(CSlotMachineBookOfMaya _SlotMachine)
	{
		m_SlotMachine = _SlotMachine;
		m_TransType = ETransType.PTT_INACTIVE;
		m_Audio = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Intro when both flags are false, "more free games" when only _IsActive is set, feature-win
	/// summary when _IsFinish is set; the matching caption is enabled and the panel slides in.
	/// </summary>
	public void ShowPanel(bool _IsActive, bool _IsFinish)
	{
		m_IsActive = _IsActive;
		m_IsFinish = _IsFinish;
		RandomIndex.Clear();
		m_PlayingIconIndex = 0;

		BonusBackgroundGroup.SetActive(true);
		BonusUIGroup.SetActive(true);
		HideUI();

		IconImage.gameObject.SetActive(m_IsActive);
		FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
		MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
		FeatureWinText.SetActive(m_IsFinish);

		SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
		SetWinText(m_SlotMachine.GetWinSum());

		if (!m_IsFinish && !m_IsActive)
		{
			BookAnim.SetActive(true);
			PageAnim.SetActive(false);
			SelectedIcon.SetActive(false);
			SelectedIcon.SetActive(false);
			BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart");
		}

		if (m_IsFinish)
		{
			BookAnim.SetActive(false);
			PageAnim.SetActive(false);
			SelectedIcon.SetActive(false);
			SelectedIcon.SetActive(false);
		}

		ShowPanel();

		// Stops the bonus background music only when both flags are set.
		if (m_IsActive && m_IsFinish)
		{
			BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
		}
	}

	/// <summary>
	/// Rebuilds the bonus screen directly, without the panel, using the icon whose symbol type
	/// matches the slot machine's bonus icon type; if none matches, the randomly chosen icon stays.
	/// </summary>
	public void LoadGame()
	{
		BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

		BonusBackgroundGroup.SetActive(true);
		BonusUIGroup.SetActive(true);
		HideUI();

		var iconType = m_SlotMachine.GetBonusIconType();
		var symbolIcon = AllIcons[GetRandomBonusIconIndex()];
		foreach (var icon in AllIcons)
		{
			if (icon.GetSymbolType() == iconType)
			{
				symbolIcon = icon;
				break;
			}
		}
		SelectedIcon.GetComponent<SpriteRenderer>().sprite = symbolIcon.GetBonusIconOnReeel();
		IconImage.sprite = symbolIcon.GetBonusIconOnHUD();
		IconImage.gameObject.SetActive(true);

		SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
		SetWinText(m_SlotMachine.GetWinSum());

		BonusBackgroundGroup.GetComponent<AudioSource>().Play();
	}

	public void SetSpinCountText(int _SpinCount)
	{
		SpinCountText.text = _SpinCount.ToString();
	}

	public void SetWinText(int _WinSum)
	{
		WinText.text = _WinSum.ToString();
	}

	/// <summary>
	/// The integer Range excludes its maximum, so with 5 icons this returns 0 to 3.
	/// </summary>
	public int GetRandomBonusIconIndex()
	{
		return Random.Range(0, AllIcons.Count - 1);
	}

	/// <summary>
	/// Timers are checked before the early return, so they keep running while the panel is still.
	/// </summary>
	void Update()
	{
		if (m_IsNeedShowSelectedIcon)
		{
			m_ShowSelectedIconTime += Time.deltaTime;
			if (m_ShowSelectedIconTime > ShowSelectedIconTimeout)
			{
				OnShowedSelectedIcon();
			}
		}

		if (m_IsNeedShowWinText)
		{
			m_ShowWinTextTime += Time.deltaTime;
			if (m_ShowWinTextTime > ShowWinTextTimeout)
			{
				OnShowedFeatureWinText();
			}
		}

		if (m_TransType == ETransType.PTT_INACTIVE)
		{
			return;
		}

		Vector3 TargetPosition = (m_TransType == ETransType.PTT_HIDE) ? PanelHidePosition : PanelShowPosition;

		// Moves a fixed fraction of the remaining distance each frame, for example 7 × 0.016 s =
		// 0.112, or 11.2%; the clamp to 1 stops a long frame from overshooting.
		Panel.transform.position = Vector3.Lerp(Panel.transform.position, TargetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

		if (Vector3.SqrMagnitude(Panel.transform.position - TargetPosition) < MinTransformOffset)
		{
			// Lerp alone only approaches the target, so the position is snapped to end the slide.
			Panel.transform.position = TargetPosition;

			if (m_TransType == ETransType.PTT_SHOW)
			{
				OnPanelShowed();
			}
			else if (m_TransType == ETransType.PTT_HIDE)
			{
				OnPanelHided();
			}

			// Resetting after the callback ends the slide, so each callback fires once.
			m_TransType = ETransType.PTT_INACTIVE;
		}
	}

	/// <summary>
	/// Sprite priority is finish, then active, then select; the fade from base to bonus screens
	/// runs only when the active flag is false.
	/// </summary>
	void ShowPanel()
	{
		Panel.transform.position = PanelHidePosition;
		Panel.SetActive(true);
		Sprite SelectedSprite = PanelSelect;
		if (m_IsActive) SelectedSprite = PanelSelected;
		if (m_IsFinish) SelectedSprite = PanelEnd;
		Panel.GetComponent<SpriteRenderer>().sprite = SelectedSprite;
		m_TransType = ETransType.PTT_SHOW;

		m_Audio.PlayOneShot(MovePanel);

		if (!m_IsActive)
		{
			BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
			BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");
			m_SlotMachine.SetCurrentReel(true);
		}
	}

	void HidePanel()
	{
		HideUI();
		m_TransType = ETransType.PTT_HIDE;
		m_Audio.PlayOneShot(MovePanel);
	}

	/// <summary>
	/// Shuffles by swapping each position with a random one; the last entry is chosen because it is
	/// the last page shown. Example: [0,1,2] may become [2,0,1], which selects icon 1.
	/// </summary>
	void OpenBook()
	{
		m_IsNeedOpenBook = true;
		m_BookTime = 0.0f;

		int totalIconsCount = AllIcons.Count;
		RandomIndex.Clear();
		for (int i = 0; i < totalIconsCount; i++)
		{
			RandomIndex.Add(i);
		}

		for (int i = 0; i < totalIconsCount; i++)
		{
			int next = UnityEngine.Random.Range(0, totalIconsCount);
			int tmp = RandomIndex[i];
			RandomIndex[i] = RandomIndex[next];
			RandomIndex[next] = tmp;
		}

		m_SelectedIconIndex = RandomIndex[totalIconsCount - 1];

		m_Audio.PlayOneShot(Flash);

		// The book animation starts 0.5 s after the flash sound, and its sound follows
		// BookFadeInTime later.
		StartCoroutine(DelayAction(0.5f, () => 
		{
			BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnim");
			StartCoroutine(DelayAction(BookFadeInTime, () => 
			{
				m_Audio.PlayOneShot(Book);
			}));
		}));
	}

	void SelectIcon()
	{
		m_IsNeedSelectIcon = true;
		m_SelectIconTime = 0.0f;
	}

	void ShowSelectedIcon()
	{
		m_IsNeedShowSelectedIcon = true;
		m_ShowSelectedIconTime = 0.0f;
	}

	/// <summary>
	/// Counts from zero towards the slot machine's current win sum; the ShowWinTextTimeout timer in
	/// Update then hides the panel.
	/// </summary>
	void ShowFeatureWinText()
	{
		m_Audio.PlayOneShot(Finish);
		m_IsNeedShowWinText = true;
		m_ShowWinTextTime = 0.0f;
		FeatureWinValueText.gameObject.SetActive(true);
		m_TotalWinSum = m_SlotMachine.GetWinSum();
		SetFeatureWinText(0.0f);
	}

	/// <summary>
	/// Each step adds 1% of the total and waits ShowWinTextTimeout/200 seconds, so about 100 steps
	/// take half the timeout (7 s gives 0.035 s steps). A zero or negative total, or a value past
	/// it, shows the exact total and ends the chain.
	/// </summary>
	void SetFeatureWinText(float _WinSum)
	{
		if (_WinSum > m_TotalWinSum || m_TotalWinSum <= 0)
		{
			FeatureWinValueText.text = m_TotalWinSum.ToString();
		}
		else
		{
			string WinText = ((int)_WinSum).ToString();
			FeatureWinValueText.text = WinText;
			float DeltaTime = ShowWinTextTimeout / 200.0f;
			StartCoroutine(DelayAction(DeltaTime, () => {
				SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f);
			}));
		}
	}

	/// <summary>
	/// On finish, the fade back to the base screen starts after HideBonusPanelDelay, and the reels
	/// are switched 2 s after that. On "more free games" the icon is held before hiding, and on
	/// intro the book opens.
	/// </summary>
	void OnPanelShowed()
	{
		if (m_IsFinish)
		{
			ShowFeatureWinText();

			StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
			{
				StartCoroutine(DelayAction(2.0f, () => 
				{
					m_SlotMachine.SetCurrentReel(false);
				}));
				BaseUIGroup.SetActive(true);
				BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
				BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
				BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");

                if (m_SlotMachine.m_IsTournamentActive)
                {
                    m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
                }
            }));
		}
		else if (m_IsActive)
		{
			ShowSelectedIcon();
		}
		else
		{
			OpenBook();
		}
	}

	/// <summary>
	/// After the intro, the bonus music starts here; after finish, the bonus UI is switched off
	/// once the slot machine has been told.
	/// </summary>
	void OnPanelHided()
	{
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

	void OnOpenedBook()
	{
		m_IsNeedOpenBook = false;
		m_BookTime = 0.0f;
		SelectIcon();
	}

	/// <summary>
	/// Text i shows the cost for (reel count − i) matching symbols times the bet; with 5 reels and
	/// 4 texts, the costs for 5, 4, 3 and 2 are used. A negative cost is skipped, and the number
	/// shown picks the x3 or x4 label.
	/// </summary>
	void OnSelectedIcon()
	{
		m_IsNeedSelectIcon = false;
		m_SelectIconTime = 0.0f;

		CSymbolBookOfMaya icon = AllIcons[m_SelectedIconIndex];

		IconImage.sprite = icon.GetBonusIconOnHUD();
		IconImage.gameObject.SetActive(true);

		int ActiveReels = m_SlotMachine.GetReelsCount();

		int ShowPayLabel_3x_4x = 0;
		for (int i = 0; i < PayDataValueTexts.Count; i++)
		{
			int PayData = icon.GetCost(ActiveReels - i);
			if (PayData < 0)
				continue;

			PayDataValueTexts[i].text = (PayData * m_SlotMachine.GetBet()).ToString();
			PayDataValueTexts[i].gameObject.SetActive(true);
			++ShowPayLabel_3x_4x;
		}

		PayLabel_x3.SetActive(ShowPayLabel_3x_4x == 3);
		PayLabel_x4.SetActive(ShowPayLabel_3x_4x == 4);

		if (ShowPayLabel_3x_4x == 3)
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX3");

		if (ShowPayLabel_3x_4x == 4)
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX4");


		Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;

		// Passes the chosen icon's type to the slot machine, which LoadGame later reads back.
		m_SlotMachine.SetBonusIconType(icon.GetSymbolType());

		ShowSelectedIcon();

		m_Audio.PlayOneShot(SelectedIcons);
	}

	void OnShowedSelectedIcon()
	{
		m_IsNeedShowSelectedIcon = false;
		m_ShowSelectedIconTime = 0.0f;
		HidePanel();
	}

	void OnShowedFeatureWinText()
	{
		m_IsNeedShowWinText = false;
		m_ShowWinTextTime = 0.0f;
		HidePanel();
	}

	/// <summary>
	/// Hides the pay values, the feature win value and both pay labels so that each sequence starts
	/// from a blank panel.
	/// </summary>
	void HideUI()
	{
		foreach (var text in PayDataValueTexts)
		{
			text.gameObject.SetActive(false);
		}
		FeatureWinValueText.gameObject.SetActive(false);
		PayLabel_x3.SetActive(false);
		PayLabel_x4.SetActive(false);
	}

	/// <summary>
	/// Runs the callback after _DeltaTime seconds in a coroutine on this component.
	/// </summary>
	private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);
		_Callback.Invoke();
	}

	/// <summary>
	/// Restarts the page sequence at the first shuffled icon.
	/// </summary>
	public void AnimationOpenBookCompleted()
	{
		m_PlayingIconIndex = 0 ;
		PageAnim.SetActive(true);
		AnimationOpenPageCompleted();
	}

	/// <summary>
	/// Shows the icon of the page that just finished, then plays the next page clip, named with the
	/// 1-based icon index. For [2,0,1] it plays OpenPageIcon3, 1 and 2, and the call after the last
	/// page hands over to OnSelectedIcon.
	/// </summary>
	public void AnimationOpenPageCompleted()
	{
		if (m_PlayingIconIndex != 0)
		{
			int PlayingIconIndex = RandomIndex[m_PlayingIconIndex-1];

			CSymbolBookOfMaya icon = AllIcons[PlayingIconIndex];
			SelectedIcon.GetComponent<SpriteRenderer>().sprite = icon.GetBonusIconOnReeel();
			SelectedIcon.SetActive(true);
		}

		if (m_PlayingIconIndex < RandomIndex.Count)
		{
			int RandIndex = RandomIndex[m_PlayingIconIndex];  
			m_Audio.PlayOneShot(Page);
			string AnimationName = "OpenPageIcon" + (RandIndex+1);
			PageAnim.GetComponent<Animator>().PlayInFixedTime(AnimationName);
			m_PlayingIconIndex += 1;		
		}
		else
		{
			OnSelectedIcon();
		}
	}
}
