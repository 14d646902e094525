/*
 * Drives the bonus announcement panel for the slot machine passed to Init. It slides the panel in
 * from above, picks a caption and sprite from an "active" flag and a "finish" flag, and slides it
 * out again. The public ShowPanel starts each cycle, and Update moves the panel and, on arrival,
 * hands off to OnPanelShowed or OnPanelHided. Those handlers chain delayed steps through
 * DelayAction coroutines, fading the base and bonus groups, switching the reel, and calling the
 * slot machine's OnHidedBonusPanel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CBonusGamePharaohsGold : MonoBehaviour {
	enum ETransType {
		PTT_INACTIVE,
		PTT_SHOW,
		PTT_HIDE,
	};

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
    /// Per-second easing rate. Update scales it by frame time and caps the result at 1, so a slow
    /// frame cannot carry the panel past its target.
    /// </summary>
    public float MovePanelSpeed = 7.0f;
	public int SpinCount = 15;
	public float ShowWinTextTimeout = 7.0f;
	public float HideBonusPanelDelay = 4.0f;

//------------------------------------------------------------------------------
	ETransType m_TransType = ETransType.PTT_INACTIVE;
	CSlotMachinePharaohsGold m_SlotMachine;
	bool m_IsNeedShowWinText = false;
	float m_ShowWinTextTime = 0.0f;
	bool m_IsActive = false;
	bool m_IsFinish = false;
    AudioSource m_Audio;

    Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
	Vector3 PanelShowPosition = new Vector3(0, 0, 1);
	float MinTransformOffset = 0.0005f;
	float ShowPanelTime = 3.0f;
	int m_TotalWinSum = 0;
	int m_SelectedIconIndex = -1;

//------------------------------------------------------------------------------
	public void Init(CSlotMachinePharaohsGold _SlotMachine) {
		m_SlotMachine = _SlotMachine;
		m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
	}

//------------------------------------------------------------------------------
	public void ShowPanel(bool _IsActive, bool _IsFinish) {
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

		// Only the pair of both flags stops the bonus loop.
		if (m_IsActive && m_IsFinish) {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
		}
	}
//------------------------------------------------------------------------------
	public void LoadGame() {
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");
        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

		SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
		SetWinText(m_SlotMachine.GetWinSum());
        BonusBackgroundGroup.GetComponent<AudioSource>().Play();
	}

//------------------------------------------------------------------------------
	public void SetSpinCountText(int _SpinCount) {
		SpinCountText.text = _SpinCount.ToString();
	}
//------------------------------------------------------------------------------
	public void SetWinText(int _WinSum) {
		WinText.text = _WinSum.ToString();
	}
//------------------------------------------------------------------------------
	void Update() {
		// The timer counts only while the feature win is shown, and it triggers the hide once it
		// passes ShowWinTextTimeout.
		if (m_IsNeedShowWinText) {
			m_ShowWinTextTime += Time.deltaTime;
			if (m_ShowWinTextTime > ShowWinTextTimeout) {
				OnShowedFeatureWinText();
			}
		}

		if (m_TransType == ETransType.PTT_INACTIVE) {
			return;
		}
        Vector3 Position = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;
		
        // Eases by a fraction of the remaining gap each frame: 7 × 0.0167 ≈ 0.117 at 60 fps, so
        // the motion starts fast and slows near the end.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, Position, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));
        if (Vector3.SqrMagnitude(Panel.transform.position - Position) < MinTransformOffset) {
            Panel.transform.position = Position;

            // m_TransType is cleared only after the handler returns. The handlers here defer their
            // work through DelayAction, so that work runs with the state already INACTIVE.
            if (m_TransType == ETransType.PTT_SHOW) {
				OnPanelShowed();
			} else if (m_TransType == ETransType.PTT_HIDE) {
				OnPanelHided();
			}

			m_TransType = ETransType.PTT_INACTIVE;
		}
    }
//------------------------------------------------------------------------------
	void ShowPanel() {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);

		// PanelSelect is used only on first entry, when neither flag is set.
		Sprite sprite = PanelSelect;
		if (m_IsFinish || m_IsActive) {
			sprite = PanelEnd;
		}
		Panel.GetComponent<SpriteRenderer>().sprite = sprite;

		m_TransType = ETransType.PTT_SHOW;

        m_Audio.PlayOneShot(MovePanel);
        
		// The timer here starts with the slide, not at arrival, so the reel switch and hide come
		// ShowPanelTime seconds after the panel starts moving.
		if (!m_IsActive) {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");
            StartCoroutine(DelayAction(ShowPanelTime, () => {
				m_SlotMachine.SetCurrentReel(true);
				HidePanel();
            }));
		}
	}
//------------------------------------------------------------------------------
	void HidePanel() {
		HideUI();

		m_TransType = ETransType.PTT_HIDE;
        m_Audio.PlayOneShot(MovePanel);
    }
//------------------------------------------------------------------------------
	void ShowFeatureWinText() {
        m_Audio.PlayOneShot(Finish);
        m_IsNeedShowWinText = true;
		m_ShowWinTextTime = 0.0f;
		
		FeatureWinValueText.gameObject.SetActive(true);

		m_TotalWinSum = m_SlotMachine.GetWinSum();
		SetFeatureWinText(0.0f);
	}
//------------------------------------------------------------------------------
	void SetFeatureWinText(float _WinSum) {
		if (_WinSum >= m_TotalWinSum) {
			FeatureWinValueText.text = m_TotalWinSum.ToString();

			return;
		}
		
		string Value = ((int)_WinSum).ToString();
		FeatureWinValueText.text = Value;

		float DeltaTime = ShowWinTextTimeout / 200.0f;
        StartCoroutine(DelayAction(DeltaTime, () => SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f)));
	}
//------------------------------------------------------------------------------
	void OnPanelShowed() {
        if (m_IsFinish) {
			ShowFeatureWinText();
            StartCoroutine(DelayAction(HideBonusPanelDelay, () => {
                StartCoroutine(DelayAction(2.0f, () => m_SlotMachine.SetCurrentReel(false)));

                BaseUIGroup.SetActive(true);
                BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
                BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
                BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");
                if (m_SlotMachine.m_IsTournamentActive) {
                    m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
                }
            }));
		} else if (m_IsActive) {
            StartCoroutine(DelayAction(ShowPanelTime, () => HidePanel()));
		}
    }
    //------------------------------------------------------------------------------
    void OnPanelHided() {
		if (!m_IsActive && !m_IsFinish) {
            BonusBackgroundGroup.GetComponent<AudioSource>().Play();
		}

		m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);

		if (m_IsFinish) {
            BonusUIGroup.SetActive(false);
        }
    }
//------------------------------------------------------------------------------
	void OnShowedFeatureWinText() {
		m_IsNeedShowWinText = false;
		m_ShowWinTextTime = 0.0f;

		HidePanel();
	}
	//------------------------------------------------------------------------------
	void HideUI() {
		FeatureWinValueText.gameObject.SetActive(false);
	}
//------------------------------------------------------------------------------
	IEnumerator DelayAction(float _DeltaTime, System.Action _Callback) {
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}
}
