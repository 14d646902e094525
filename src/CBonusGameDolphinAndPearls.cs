/*
 * Handles the free-games bonus visuals for one slot machine: a sprite panel slides down and back
 * up to mark entry, extra free games, or the final win, while base and bonus UI groups cross-fade.
 * After Init, the slot machine calls ShowPanel with two flags. Update then drives the slide and,
 * on arrival, calls OnPanelShowed or OnPanelHided. These chain further steps through DelayAction
 * timers and end by calling the slot machine's OnHidedBonusPanel.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class CBonusGameDolphinAndPearls : MonoBehaviour
{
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

    public float MovePanelSpeed = 7;

    public int SpinCount = 15;

    public float ShowWinTextTimeout = 7;
    public float HideBonusPanelDelay = 4;

    /// <summary>
    /// Slide state read by Update. PTT_INACTIVE means the panel is at rest.
    /// </summary>
    enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }

    ETransType m_TransType;

    Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
    Vector3 PanelShowPosition = new Vector3(0, 0, 1);

    /// <summary>
    /// Squared-distance cutoff for snapping, equal to a distance of about 0.022 units.
    /// </summary>
    float MinTransformOffset = 0.0005f;
    /// <summary>
    /// Display time for the entry and extra-games panels before they slide away.
    /// </summary>
    float ShowPanelTime = 3f;

    CSlotMachineDolphinAndPearls m_SlotMachine;

    /// <summary>
    /// Marks that the final win is showing. Update adds frame time to m_ShowWinTextTime and hides
    /// the panel once it exceeds ShowWinTextTimeout.
    /// </summary>
    bool m_IsNeedShowWinText;
    float m_ShowWinTextTime;

    bool m_IsActive;
    bool m_IsFinish;

    AudioSource m_Audio;

    int m_TotalWinSum;

    int m_SelectedIconIndex = -1;

    /// <summary>
    /// Needed before anything else, since all paths use m_SlotMachine and m_Audio.
    /// </summary>
    public void Init(CSlotMachineDolphinAndPearls _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Both flags false means entering free games. _IsActive alone means more games were won inside
    /// the bonus. _IsFinish means the bonus ended and the feature win is shown. The texts are set
    /// to match before the slide.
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

        // Only a finish during an active bonus stops the music. The entry case starts it in
        // OnPanelHided.
        if (m_IsActive && m_IsFinish)
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
    }

    /// <summary>
    /// Puts the screen straight into bonus mode, skipping the panel and its timers.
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
        if (m_IsNeedShowWinText)
        {
            m_ShowWinTextTime += Time.deltaTime;
            if (m_ShowWinTextTime > ShowWinTextTimeout)
                OnShowedFeatureWinText();
        }

        if (m_TransType == ETransType.PTT_INACTIVE)
            return;

        Vector3 endPos = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;
        // Each frame closes a fixed share of the remaining distance, about 0.117 at 60 fps, so the
        // panel slows as it nears the target. Mathf.Min keeps the share at most 1.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, endPos, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1));

        if (Vector3.SqrMagnitude(Panel.transform.position - endPos) < MinTransformOffset)
        {
            Panel.transform.position = endPos;

            if (m_TransType == ETransType.PTT_SHOW)
                OnPanelShowed();
            else if (m_TransType == ETransType.PTT_HIDE)
                OnPanelHided();

            // The state resets after the callback, so any transition the callback sets directly
            // would be lost.
            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    /// <summary>
    /// Restarts from the hidden position on every call. PanelEnd replaces PanelSelect whenever
    /// either flag is set.
    /// </summary>
    void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
        Sprite PanelSprite = PanelSelect;
        if (m_IsFinish || m_IsActive)
            PanelSprite = PanelEnd;

        Panel.GetComponent<SpriteRenderer>().sprite = PanelSprite;
        
        m_TransType = ETransType.PTT_SHOW;

        m_Audio.PlayOneShot(MovePanel);

        // Runs whenever m_IsActive is false, finish calls included. The hide timer counts
        // ShowPanelTime seconds from the start of the slide, not its end.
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
        m_ShowWinTextTime = 0;
        
        FeatureWinValueText.gameObject.SetActive(true);
        m_TotalWinSum = m_SlotMachine.GetWinSum();
        SetFeatureWinText(0);
    }

    /// <summary>
    /// Steps the shown value by m_TotalWinSum/100 every ShowWinTextTimeout/200 seconds, taking
    /// about 3.5 s with the default 7. For a total of 150, each step is 1.5, shown truncated as 0,
    /// 1, 3, 4, 6 and so on. When the value reaches the total, the exact total replaces it and
    /// stepping ends. A total of 0 ends at once.
    /// </summary>
    void SetFeatureWinText(float _WinSum)
    {
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }

        string strWinSum = ((int)_WinSum).ToString();
        FeatureWinValueText.text = strWinSum;

        float delta = ShowWinTextTimeout / 200;

        StartCoroutine(DelayAction(delta, () =>
        {
            SetFeatureWinText(_WinSum + (m_TotalWinSum / 100f));
        }));
    }

    /// <summary>
    /// On finish, this starts the count-up and after HideBonusPanelDelay returns to the base UI,
    /// with the reel switch 2 s after that. Extra games simply hide after ShowPanelTime. Entry
    /// needs nothing here, since ShowPanel set its hide.
    /// </summary>
    void OnPanelShowed()
    {
        if (m_IsFinish)
        {
            ShowFeatureWinText();
            StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
                StartCoroutine(DelayAction(2, () =>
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
    /// Starts bonus music only once the entry panel has gone. On finish, it turns off the bonus UI
    /// group after notifying the slot machine.
    /// </summary>
    void OnPanelHided()
    {
        if (!m_IsActive && !m_IsFinish)
            BonusBackgroundGroup.GetComponent<AudioSource>().Play();

        m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);

        if (m_IsFinish)
            BonusUIGroup.SetActive(false);
    }

    /// <summary>
    /// Resetting the flag keeps later frames from hiding the panel again.
    /// </summary>
    void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0;

        HidePanel();
    }

    void HideUI()
    {
        FeatureWinValueText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits in scaled game time. It runs on this component, so it is lost if the GameObject is
    /// deactivated before it fires.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }
}
