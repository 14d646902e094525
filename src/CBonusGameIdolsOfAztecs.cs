/*
 * Plays the free-games bonus sequence for the slot machine passed to Init. A panel slides in from
 * above to announce the bonus, more free games or the feature win, then slides out, while Animator
 * states swap the base UI for the bonus UI and back. Update drives the slide and calls
 * OnPanelShowed or OnPanelHided on arrival, which queue the next steps with DelayAction. When the
 * panel is gone, OnHidedBonusPanel reports both flags to the slot machine.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

public class CBonusGameIdolsOfAztecs : MonoBehaviour 
{
	public float MovePanelSpeed = 7f;
	public int SpinCount = 15;
	public float ShowWinTextTimeout = 7f;
	public float HideBonusPanelDelay = 4f;

	public GameObject BaseBackgroundGroup;
	public GameObject BaseUIGroup;

	public GameObject BonusBackgroundGroup;
	public GameObject BonusUIGroup;

	public GameObject Panel;
	public GameObject FreeGamesText;
	public GameObject FreeGamesMultipleText;
	public GameObject FeatureWinText;
	public GameObject MoreFreeGamesText; 
	public Sprite PanelSelect;
	public Sprite PanelEnd;
	public Text SpinCountText;
	public Text WinText;
	public Text FeatureWinValueText;

	public AudioClip MovePanel;
	public AudioClip Finish;

	Vector3 PanelHidePosition = new Vector3(0f, 4.5f, 1f);
	Vector3 PanelShowPosition = new Vector3(0f, 0f, 1f);
	/// <summary>
	/// Checked against the squared distance, so the panel snaps home once closer than about 0.022
	/// units.
	/// </summary>
	float MinTransformOffset = 0.0005f;
	float ShowPanelTime = 3f;
	int m_SelectedIconIndex = -1;

	enum ETransType { PTT_INACTIVE, PTT_SHOW, PTT_HIDE }
	ETransType m_TransType;

	CSlotMachineIdolsOfAztecs m_SlotMachine = null;
	bool m_IsNeedShowWinText = false;
	float m_ShowWinTextTime;
	bool m_IsActive;
	bool m_IsFinish;
	AudioSource m_Audio;
	int m_TotalWinSum = 0;

	public void Init(CSlotMachineIdolsOfAztecs _SlotMachine)
	{
		m_SlotMachine = _SlotMachine;
		m_TransType = ETransType.PTT_INACTIVE;
		m_Audio = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Neither flag set opens the bonus, _IsActive alone adds free games, and _IsFinish shows the
	/// feature win. The stored flags steer what happens on arrival and on exit.
	/// </summary>
	public void ShowPanel(bool _IsActive, bool _IsFinish)
	{
		m_IsActive = _IsActive;
		m_IsFinish = _IsFinish;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);
        HideUI();

		FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
		MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
		FreeGamesMultipleText.SetActive(!m_IsFinish);
		FeatureWinText.SetActive(m_IsFinish);

		SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
		SetWinText(m_SlotMachine.GetWinSum());

		ShowPanel();

		if(m_IsActive && m_IsFinish)
			BonusBackgroundGroup.GetComponent<AudioSource>().Stop(); 
	}

	/// <summary>
	/// Shows the bonus screen with no panel slide: base UI made invisible, bonus groups on, labels
	/// set and bonus music started.
	/// </summary>
	public void LoadGame()
	{
		BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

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

	void Update()
	{
		// Counts independently of the slide, so the finish panel leaves ShowWinTextTimeout seconds
		// after the count-up started.
		if (m_IsNeedShowWinText)
		{
			m_ShowWinTextTime += Time.deltaTime;
			if (m_ShowWinTextTime > ShowWinTextTimeout)
			{
				OnShowedFeatureWinText();
			}
		}

		if (m_TransType == ETransType.PTT_INACTIVE) return;

		Vector3 translationPos = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;

		// Each frame covers a fraction of the remaining gap. At 60 fps, 7 × 0.0167 ≈ 0.12, so the
		// 4.5-unit gap drops by about 12% per frame.
		Panel.transform.position = Vector3.Lerp(Panel.transform.position, translationPos, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1f));

		if (Vector3.SqrMagnitude(Panel.transform.position - translationPos) < MinTransformOffset)
		{
			Panel.transform.position = translationPos;

			// These handlers run before the state is reset below, so they only schedule delayed
			// steps and never begin a slide themselves.
			if (m_TransType == ETransType.PTT_SHOW)
			{
				OnPanelShowed();
			}
			else if (m_TransType == ETransType.PTT_HIDE)
			{
				OnPanelHided();
			}

			m_TransType = ETransType.PTT_INACTIVE;
		}
	}

	void ShowPanel()
	{	
		Panel.transform.position = PanelHidePosition;
		Panel.SetActive(true);
		Sprite currentBonus = PanelSelect;
		if (m_IsFinish || m_IsActive)
		{
			currentBonus = PanelEnd;
		}
		Panel.GetComponent<SpriteRenderer>().sprite = currentBonus;
		m_TransType = ETransType.PTT_SHOW;

		m_Audio.PlayOneShot(MovePanel);

		// Only the opening panel fades base UI out and bonus UI in, then after ShowPanelTime
		// switches the reels and hides. Retrigger and finish go through OnPanelShowed.
		if(!m_IsActive)
		{
			BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
			BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

			StartCoroutine(DelayAction(ShowPanelTime, () =>
			{
				m_SlotMachine.SetCurrentReel(true);

				HidePanel();
			}));
		}
	}

	void HidePanel()
	{
		HideUI();
		m_TransType = ETransType.PTT_HIDE;

		m_Audio.PlayOneShot(MovePanel);
	}

	void ShowFeatureWinText()
	{
		m_Audio.PlayOneShot(Finish);

		m_IsNeedShowWinText = true;
		m_ShowWinTextTime = 0f;
		FeatureWinValueText.gameObject.SetActive(true);
		m_TotalWinSum = m_SlotMachine.GetWinSum();
		SetFeatureWinText(0f);
	}

	/// <summary>
	/// Adds a hundredth of the total every ShowWinTextTimeout/200 seconds. A total of 300 with the
	/// default 7 s shows 0, 3, 6… every 0.035 s and ends at 300 after about 3.5 s. A total of 0 is
	/// shown immediately.
	/// </summary>
	void SetFeatureWinText(float _WinSum)
	{
		if (_WinSum >= m_TotalWinSum)
		{
			FeatureWinValueText.text = m_TotalWinSum.ToString();
			return;
		}

		string winSumString = ((int)_WinSum).ToString();
		FeatureWinValueText.text = winSumString;

		float delayTime = ShowWinTextTimeout / 200f;
		StartCoroutine(DelayAction(delayTime, () => {
			SetFeatureWinText(_WinSum + m_TotalWinSum / 100f);
		}));
	}

	void OnPanelShowed()
	{
		// Finish: after HideBonusPanelDelay the UI fades back to base, and the reels switch 2 s
		// later. The panel leaves when Update's timer expires.
		if(m_IsFinish)
		{
			ShowFeatureWinText();

			StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
			{
                StartCoroutine(DelayAction(2f, () =>
                {
                    m_SlotMachine.SetCurrentReel(false);
                }));
                BaseUIGroup.SetActive(true);
				

				BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
				BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
				BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");
				if(m_SlotMachine.m_IsTournamentActive)
					m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
			}));
		}
		else if(m_IsActive)
		{
			// Retrigger: the panel stays ShowPanelTime seconds, then slides out with no
			// cross-fade.
			StartCoroutine(DelayAction(ShowPanelTime, () =>
			{				
				HidePanel();
			}));
		}
	}

	void OnPanelHided()
	{
		if(!m_IsActive && !m_IsFinish)
		{
			BonusBackgroundGroup.GetComponent<AudioSource>().Play();
		}	

		m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);
		if(m_IsFinish)
			BonusUIGroup.SetActive(false);
	}

	/// <summary>
	/// Resetting the flag first stops Update from firing the timeout again.
	/// </summary>
	void OnShowedFeatureWinText()
	{
		m_IsNeedShowWinText = false;
		m_ShowWinTextTime = 0f;
		HidePanel();
	}

	void HideUI()
	{
		FeatureWinValueText.gameObject.SetActive(false);
	}

	/// <summary>
	/// The callback runs from a coroutine on this component, so it never runs if the object is
	/// deactivated or destroyed before the delay ends.
	/// </summary>
	IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{ 	
		yield return new WaitForSeconds(_DeltaTime);		
		_Callback();
	}
}
