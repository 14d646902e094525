/*
 * Runs the slot machine's free-games bonus overlay: a panel slides down into view with entry,
 * retrigger or final-win text, then slides back up and hands control to the slot machine. Init
 * must run before anything else, since it stores the slot machine and AudioSource that later calls
 * use. ShowPanel sets two flags that pick texts and sprite and starts a slide; Update moves the
 * panel each frame and, on arrival, calls OnPanelShowed or OnPanelHided. Timed steps, including
 * the SetCurrentReel calls, run as coroutines through DelayAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CBonusGameGryphonTreasuresDeluxe : MonoBehaviour
{
    /// <summary>
    /// Which way Update is sliding the panel; PTT_INACTIVE makes Update skip movement entirely.
    /// </summary>
    enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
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

    public float MovePanelSpeed = 7.0f;
    public int SpinCount = 15;
    public float ShowWinTextTimeout = 7.0f;
    public float HideBonusPanelDelay = 4.0f;

    public Text SpinCountText;
    public Text WinText;
    public Text FeatureWinValueText;

    public AudioClip MovePanel;
    public AudioClip Finish;

    private ETransType m_TransType;
    private CSlotMachineGryphonTreasuresDeluxe m_SlotMachine;
    private bool m_IsNeedShowWinText;
    private float m_ShowWinTextTime;
    private bool m_IsActive; // In game
    private bool m_IsFinish;
    private AudioSource m_Audio;
    private int m_TotalWinSum;

    private Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
    private Vector3 PanelShowPosition = new Vector3(0, 0, 1);
    /// <summary>
    /// Compared against a squared distance, so a slide ends once the panel is within about 0.022
    /// units of its target.
    /// </summary>
    private float  MinTransformOffset = 0.0005f;

    private float ShowPanelTime = 3;
    private int m_SelectedIconIndex = -1;

    public void Init(CSlotMachineGryphonTreasuresDeluxe _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// The flags choose the case: neither set is bonus entry, only _IsActive is more free games
    /// during the bonus, and _IsFinish is the bonus end whatever _IsActive is; the texts below and
    /// the panel sprite follow that table.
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
		if (m_IsActive && m_IsFinish)
		{
			BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
		}
    }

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

    private void Update()
    {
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

        Vector3 lTargetPos = (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;
        // Eased move: each frame covers MovePanelSpeed*deltaTime of the remaining gap, capped at 1
        // so a long frame lands on target rather than overshooting. At speed 7 the 4.5-unit gap
        // drops under the end threshold after about 0.75 s.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, lTargetPos, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1));

        if (Vector3.SqrMagnitude(Panel.transform.position - lTargetPos) < MinTransformOffset)
        {
            // Показали/скрыли
            Panel.transform.position = lTargetPos;
            if (m_TransType == ETransType.PTT_SHOW)
            {
                OnPanelShowed();
            }
            else if (m_TransType == ETransType.PTT_HIDE)
            {
                OnPanelHided();
            }

            // Reset after the callbacks, so a slide started synchronously inside them would be
            // cancelled here.
            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    /// <summary>
    /// Always restarts from the hidden position. Only on entry (_IsActive false) does it cross-fade
    /// base to bonus UI and, after ShowPanelTime counted from the slide's start, call
    /// SetCurrentReel(true) and then HidePanel; that timer is also set when a finish arrives with
    /// _IsActive false.
    /// </summary>
    private void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);

        Sprite PanelSprite = PanelSelect;
        if (m_IsFinish || m_IsActive)
            PanelSprite = PanelEnd;

        Panel.GetComponent<SpriteRenderer>().sprite = PanelSprite;
        m_TransType = ETransType.PTT_SHOW;
        m_Audio.PlayOneShot(MovePanel);

        if (!m_IsActive)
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
        m_ShowWinTextTime = 0;
        FeatureWinValueText.gameObject.SetActive(true);
        m_TotalWinSum = m_SlotMachine.GetWinSum();
        SetFeatureWinText(0);
    }

    /// <summary>
    /// Counts up by one hundredth of the total every ShowWinTextTimeout/200 seconds. With total 500
    /// and timeout 7 it shows 0, 5, 10 ... about 500 at 0.035 s steps, then 505 exceeds 500 and the
    /// exact total is written, so the count takes roughly 3.5 s. A total of 0 or less is written at
    /// once.
    /// </summary>
    private void SetFeatureWinText(float _WinSum)
    {
        if (_WinSum > m_TotalWinSum || m_TotalWinSum <= 0)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
        }
        else
        {
            string lWinString = ((int)_WinSum).ToString();
            FeatureWinValueText.text = lWinString;

            float lDeltaTime = ShowWinTextTimeout / 200;
            StartCoroutine(DelayAction(lDeltaTime, () =>
            {
                SetFeatureWinText(_WinSum + m_TotalWinSum / 100f);
            }));
        }
    }

    /// <summary>
    /// On finish, the count-up starts and after HideBonusPanelDelay the screen cross-fades back to
    /// base UI, with SetCurrentReel(false) following 2 s later; the panel leaves when Update's
    /// win-text timeout fires. On a retrigger the panel hides after ShowPanelTime; entry needs
    /// nothing here.
    /// </summary>
    private void OnPanelShowed()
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
					m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
            }));
        }
        else if (m_IsActive)
        {
            StartCoroutine(DelayAction(ShowPanelTime, () =>
            {
                HidePanel();
            }));
        }
    }

    /// <summary>
    /// Only entry starts the bonus music here; the slot machine is then told which case ended, and
    /// on finish the bonus UI group is switched off.
    /// </summary>
    private void OnPanelHided()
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

    private void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0;
        HidePanel();
    }

    private void HideUI()
    {
        FeatureWinValueText.gameObject.SetActive(false);
    }

    private System.Collections.IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
}
