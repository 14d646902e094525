/*
 * Drives the free-games bonus panel of the Chinese-style slot with the same slide-in, timed stage
 * and slide-out flow as the Egyptian-style variant, but with no icon selection. With neither flag
 * set, ShowPanel fades in the bonus screen and, after ShowPanelTime, switches the slot machine to
 * bonus reels and hides the panel. With active alone, the panel stays up for ShowPanelTime and
 * then hides. With finish, the win counts up, the screen fades back to the base UI, and the panel
 * hides once ShowWinTextTimeout has elapsed. Init must run first.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class CBonusGameEmperorOfChina : MonoBehaviour {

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

    public float MovePanelSpeed = 7.0f;

    public int SpinCount = 15;

    public float ShowWinTextTimeout = 7.0f;
    public float HideBonusPanelDelay = 4.0f;

    enum ETransType {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE,
    }
    private ETransType m_TransType;

    private Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
    private Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
    private float MinTransformOffset = 0.0005f;
    /// <summary>
    /// Seconds the panel stays up before hiding in the start and retrigger sequences.
    /// </summary>
    private float ShowPanelTime = 3.0f;

    private CSlotMachineEmperorOfChina m_SlotMachine;

    private int m_SelectedIconIndex = -1;

    private bool m_IsNeedShowWinText;
    private float m_ShowWinTextTime;

    private bool m_IsActive;
    private bool m_IsFinish;

    private AudioSource m_Audio;

    private int m_TotalWinSum;

    public void Init(CSlotMachineEmperorOfChina _SlotMachine) {
        m_SlotMachine = _SlotMachine;

        m_TransType = ETransType.PTT_INACTIVE;

        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// FreeGamesMultipleText shows for start and retrigger alike; the other labels follow the same
    /// flag rules as the Egyptian-style variant.
    /// </summary>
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
        
        if(m_IsActive && m_IsFinish) {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Restores the bonus screen directly, with no panel slide, when a game resumes mid-bonus.
    /// </summary>
    public void LoadGame() {
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        BonusBackgroundGroup.GetComponent<AudioSource>().Play();
    }

    public void SetSpinCountText(int _SpinCount) {
        SpinCountText.text = _SpinCount.ToString();
    }

    public void SetWinText(int _WinSum) {
        WinText.text = _WinSum.ToString();
    }

    void Update() {
        if (m_IsNeedShowWinText) {
            m_ShowWinTextTime += Time.deltaTime;

            if (m_ShowWinTextTime > ShowWinTextTimeout) {
                OnShowedFeatureWinText();
            }
        }

        if (m_TransType == ETransType.PTT_INACTIVE) {
            return;
        }

        Vector3 _DestPosition = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;

        // Each frame covers min(MovePanelSpeed × deltaTime, 1) of the remaining gap, and the panel
        // snaps once its squared distance to the target is under 0.0005.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, _DestPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

        if (Vector3.SqrMagnitude(Panel.transform.position - _DestPosition) < MinTransformOffset) {
            Panel.transform.position = _DestPosition;

            if (m_TransType == ETransType.PTT_SHOW) {
                OnPanelShowed();
            } else if (m_TransType == ETransType.PTT_HIDE) {
                OnPanelHided();
            }

            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    void ShowPanel() {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);

        var _newPanel = PanelSelect;

        // Retrigger and finish share the PanelEnd sprite.
        if (m_IsFinish||m_IsActive) {
            _newPanel = PanelEnd;
        }

        Panel.GetComponent<SpriteRenderer>().sprite = _newPanel;

        m_TransType = ETransType.PTT_SHOW;

        m_Audio.PlayOneShot(MovePanel);

        if (!m_IsActive) {

            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

            // This delay starts with the slide rather than when it ends, so the 3 s include the
            // slide-in time, and the reel switch and hide happen together.
            StartCoroutine(DelayAction(ShowPanelTime, () => {
                m_SlotMachine.SetCurrentReel(true);
                HidePanel();
            }));         
        }
    }

    void HidePanel() {
        HideUI();

        m_TransType = ETransType.PTT_HIDE;

        m_Audio.PlayOneShot(MovePanel);
    }

    void ShowFeatureWinText() {
        m_Audio.PlayOneShot(Finish);

        m_IsNeedShowWinText = true;
        m_ShowWinTextTime = 0.0f;

        FeatureWinValueText.gameObject.SetActive(true);

        m_TotalWinSum = m_SlotMachine.GetWinSum();

        SetFeatureWinText(0.0f);
    }

    /// <summary>
    /// Counts the shown value up by a hundredth of the total every ShowWinTextTimeout / 200 s, then
    /// prints the exact total once the float sum reaches it; a total of 40 gives 0, 0, 0, 1, 1, 2
    /// and so on up to 40.
    /// </summary>
    void SetFeatureWinText(float _WinSum) {
        if (_WinSum >= m_TotalWinSum) {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }

        string _Text = ((int)_WinSum).ToString();

        FeatureWinValueText.text = _Text;

        float _Timeout = ShowWinTextTimeout / 200.0f;

        StartCoroutine(DelayAction(_Timeout, () => { SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f); }));
    }

    void OnPanelShowed() {
        if(m_IsFinish) // last free game
        {
            ShowFeatureWinText();

            // With the defaults, the base UI fades back at 4 s, the base reels return at 6 s, and
            // the Update timer hides the panel at 7 s.
            StartCoroutine(DelayAction(HideBonusPanelDelay, () => {
                StartCoroutine(DelayAction(2f, () => { m_SlotMachine.SetCurrentReel(false); }));
           
                BaseUIGroup.SetActive(true);
                BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
                BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
                BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");

                if (m_SlotMachine.m_IsTournamentActive) {
                    m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
                }
            }));

            return;
        }

        if(m_IsActive) {
            // Unlike the start sequence, this delay counts from the end of the slide-in.
            StartCoroutine(DelayAction(ShowPanelTime, () => {
                HidePanel();
            }));

            return;
        }
    }

    /// <summary>
    /// Bonus music restarts only after the start sequence; after finish, the bonus UI group is
    /// turned off once the slot machine has been notified.
    /// </summary>
    void OnPanelHided() {
        if ((!m_IsActive) && (!m_IsFinish)) {
            BonusBackgroundGroup.GetComponent<AudioSource>().Play();
        }

        m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);

        if (m_IsFinish) {
            BonusUIGroup.SetActive(false);
        }
    }

    void OnShowedFeatureWinText() {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0.0f;

        HidePanel();
    }

    /// <summary>
    /// Only the feature win value needs clearing, since this panel has no pay table.
    /// </summary>
    void HideUI() {
        FeatureWinValueText.gameObject.SetActive(false);
    }

    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback) {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }
}
