/*
 * Runs the bonus-round banner panel. ShowPanel(active, finish) turns on the bonus groups, copies
 * spin count and win sum from the slot machine and starts a slide-in. Update eases the panel
 * toward its target and calls OnPanelShowed or OnPanelHided when it arrives. DelayAction
 * coroutines schedule the slide-out, and they also call SetCurrentReel on the slot machine, true
 * before the entry slide-out and false about 6 s into a finish. Init must run before ShowPanel or
 * LoadGame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CBonusGameLuckyCoin : MonoBehaviour
{
	public float MovePanelSpeed = 7.0f;
	public int SpinCount = 15;
	public float ShowWinTextTimeout = 7.0f;
	public float HideBonusPanelDelay = 4.0f;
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

	/// <summary>
	/// Slide state read by Update; PTT_INACTIVE leaves the panel where it is.
	/// </summary>
	private enum ETransType
	{
		PTT_INACTIVE = 0,
		PTT_SHOW,
		PTT_HIDE,
	};
	
	private ETransType m_TransType;
	/// <summary>
	/// The panel starts and ends every slide here, 4.5 units above PanelShowPosition.
	/// </summary>
	private Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
	private Vector3 PanelShowPosition = new Vector3(0, 0, 1);
	/// <summary>
	/// Compared with the squared distance, so the snap happens within about 0.022 units.
	/// </summary>
	private float MinTransformOffset = 0.0005f;
	private float ShowPanelTime = 3.0f;
	private int m_SelectedIconIndex = -1;
	private CSlotMachineLuckyCoin m_SlotMachine;
	/// <summary>
	/// While set, Update accumulates frame time and hides the panel once it passes
	/// ShowWinTextTimeout.
	/// </summary>
	private bool m_IsNeedShowWinText = false;
	private float m_ShowWinTextTime = 0.0f;
	private bool m_IsActive = false;
	private bool m_IsFinish = false;
	private AudioSource m_Audio;
	private int m_TotalWinSum;
	
	/*****************
	 * class method
	 *****************/
	public void Init(CSlotMachineLuckyCoin _SlotMachine)
	{
		m_SlotMachine = _SlotMachine;
		m_TransType = ETransType.PTT_INACTIVE;
		m_Audio = GetComponent<AudioSource>();
	}

	/// <summary>
	/// (false,false) means entry, with PanelSelect and the free-games texts; (true,false) means a
	/// retrigger, with MoreFreeGamesText; a finish shows FeatureWinText and PanelEnd. Any call with
	/// _IsActive false also runs the fade-ins and the timed hide in ShowPanel().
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
		// The bonus background music stops only when both flags are set.
		if (m_IsActive && m_IsFinish) {
			BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
		}
	}

	/// <summary>
	/// Restores the bonus screen without a panel slide and starts the bonus background music.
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
		if (m_IsNeedShowWinText) {
			m_ShowWinTextTime += Time.deltaTime;
			if (m_ShowWinTextTime > ShowWinTextTimeout) {
				OnShowedFeatureWinText();
			}
		}
		
		if (m_TransType == ETransType.PTT_INACTIVE)
			return;
		
		Vector3 newPanelPosition = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;
		
		// Each frame covers a fraction of the remaining gap. At 60 fps that is about 0.117, so the
		// 4.5-unit slide settles after about 43 frames, roughly 0.7 s. Min keeps a long frame from
		// overshooting.
		Panel.transform.position = Vector3.Lerp(Panel.transform.position, newPanelPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));	
		if (Vector3.SqrMagnitude(Panel.transform.position - newPanelPosition) < MinTransformOffset) {
			Panel.transform.position = newPanelPosition;
			if (m_TransType == ETransType.PTT_SHOW)
				OnPanelShowed();
			else if (m_TransType == ETransType.PTT_HIDE)
				OnPanelHided();
			
			// Cleared after the callbacks, so any new slide a callback begins synchronously would
			// be lost; the callbacks here only begin slides from coroutines.
			m_TransType = ETransType.PTT_INACTIVE;
		}
	}

	private void ShowPanel()
	{
		// Every show restarts from the hidden position.
		Panel.transform.position = PanelHidePosition;
		Panel.SetActive(true);
		
		Sprite image = PanelSelect;
		if (m_IsFinish || m_IsActive)
			image = PanelEnd;
		
		Panel.GetComponent<SpriteRenderer>().sprite = image;
		
		m_TransType = ETransType.PTT_SHOW;
		m_Audio.PlayOneShot(MovePanel);
		if (!m_IsActive) {
			BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
			BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
			BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");
			
			// Coroutine
			StartCoroutine(DelayAction(ShowPanelTime, () => {
				m_SlotMachine.SetCurrentReel(true);
				HidePanel();
			}));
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
		m_Audio.PlayOneShot(Finish);
		m_IsNeedShowWinText = true;
		m_ShowWinTextTime = 0.0f;
		FeatureWinValueText.gameObject.SetActive(true);
		
		m_TotalWinSum = m_SlotMachine.GetWinSum();
		SetFeatureWinText(0);
	}
	
	private void SetFeatureWinText(float _WinSum)
	{
		// Steps by m_TotalWinSum/100 every ShowWinTextTimeout/200 seconds (0.035 s by default),
		// about 3.5 s for the whole count. A total of 250 displays 0, 2, 5, 7, 10 and so on. The
		// final text comes from the integer total, so float rounding never shows, and a total of 0
		// prints 0 immediately.
		if (_WinSum >= m_TotalWinSum) {
			FeatureWinValueText.text = m_TotalWinSum.ToString();
			return;
		}
	
		string winSumText = ((int)_WinSum).ToString();
		FeatureWinValueText.text = winSumText;
		
		float deltaTime = ShowWinTextTimeout / 200.0f;
		StartCoroutine(DelayAction(deltaTime, () => {
			SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f);
		}));
	}

	private void OnPanelShowed()
	{
		// Finish: the count-up starts now, the base UI fades back after HideBonusPanelDelay (4 s),
		// SetCurrentReel(false) follows 2 s later, and the panel hides when the 7 s timeout in
		// Update fires.
		if (m_IsFinish) {
			ShowFeatureWinText();
			
			// Coroutine
			StartCoroutine(DelayAction(HideBonusPanelDelay, () => {
				StartCoroutine(DelayAction(2.0f, () => {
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
		} else {
			// A retrigger hides after ShowPanelTime; entry needs nothing here since ShowPanel()
			// already scheduled its hide.
			if (m_IsActive) {
				// Coroutine
				StartCoroutine(DelayAction(ShowPanelTime, () => {
					HidePanel();
				}));
			}
		}
	}

	private void OnPanelHided()
	{
		// Bonus music starts only after the entry panel leaves.
		if (!m_IsActive && !m_IsFinish) {
			BonusBackgroundGroup.GetComponent<AudioSource>().Play();
		}
		
		// Notified only once the slide-out completes, with the flags the panel was shown with.
		m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);
		if (m_IsFinish)
			BonusUIGroup.SetActive(false);
	}

	private void OnShowedFeatureWinText()
	{
		m_IsNeedShowWinText = false;
		m_ShowWinTextTime = 0.0f;
		
		HidePanel();
	}
	
	private void HideUI()
	{
		FeatureWinValueText.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Calls _Callback once after _DeltaTime seconds of scaled time; each call is its own
	/// coroutine, and none is stopped here.
	/// </summary>
	IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}
}
