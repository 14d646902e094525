/*
 * Runs the Cash Farm free-game panel: it slides a panel in and out, fades between the base and
 * bonus UI, and counts up the total win when the feature ends. The public ShowPanel sets the mode
 * flags and starts a slide. Update moves the panel and calls OnPanelShowed or OnPanelHided when it
 * arrives, and also runs the win-text timer. Coroutines from DelayAction close the panel after a
 * fixed time. Every slide-out ends by reporting the mode to the slot machine through
 * OnHidedBonusPanel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class CBonusGameCashFarm : MonoBehaviour
{
    enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }

    // Public variables
    public GameObject BaseBackgroundGroup;
    public GameObject BaseUIGroup;

    public GameObject BonusBackgroundGroup;
    public GameObject BonusUIGroup;

    public GameObject Panel;

    public GameObject FreeGamesText;
    public GameObject FreeGamesMultipleText;
    public GameObject FeatureWinText;
    public GameObject MoreFreeGamesText;

    public float MovePanelSpeed = 7.0f;

    public Sprite PanelSelect;
    public Sprite PanelEnd;
    public UnityEngine.UI.Text SpinCountText;
    public UnityEngine.UI.Text WinText;
    public UnityEngine.UI.Text FeatureWinValueText;

    public int SpinCount = 15;
    public float ShowWinTextTimeout = 7.0f;
    public float HideBonusPanelDelay = 4f;

    public AudioClip MovePanel;
    public AudioClip Finish;

    // Private variables
    ETransType m_TransType;
    CSlotMachineCashFarm m_SlotMachine;
    bool m_IsNeedShowWinText;
    float m_ShowWinTextTime;
    int m_SelectedIconIndex = -1;
    /// <summary>
    /// The panel waits off screen at y 4.5 and slides down to y 0 to show.
    /// </summary>
    Vector3 PanelHidePosition = new Vector3(0f, 4.5f, 1f);
    Vector3 PanelShowPosition = new Vector3(0f, 0f, 1f);
    float MinTransformOffset = 0.0005f;
    bool m_IsActive = false;
    bool m_IsFinish = false;
    /// <summary>
    /// Seconds a trigger or retrigger panel stays before HidePanel is called.
    /// </summary>
    float ShowPanelTime = 3f;
    private AudioSource m_Audio;

    public void Init(CSlotMachineCashFarm _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

    //---------------------------------------       
    public void ShowPanel(bool _IsActive, bool _IsFinish)
    {
        // (false, false) is the first trigger, (true, false) adds spins to a running bonus, and
        // _IsFinish shows the feature win.
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        FreeGamesText.SetActive(!_IsActive && !_IsFinish);
        MoreFreeGamesText.SetActive(_IsActive && !_IsFinish);
        FreeGamesMultipleText.SetActive(!_IsFinish);
        FeatureWinText.SetActive(_IsFinish);

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());

        SetWinText(m_SlotMachine.GetWinSum());

        ShowPanel();

        // The bonus music is stopped only when the bonus ends while it was active; OnPanelHided
        // starts it again on a first trigger.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    //---------------------------------------       
    public void LoadGame()
    {
        // Restores a bonus in progress without the panel: base UI hidden, bonus groups on, HUD
        // texts filled and bonus music started.
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());

        SetWinText(m_SlotMachine.GetWinSum());

        BonusBackgroundGroup.GetComponent<AudioSource>().Play();
    }

    //---------------------------------------       
    public void SetSpinCountText(int _SpinCount)
    {
        SpinCountText.text = _SpinCount.ToString();
    }

    //---------------------------------------       
    public void SetWinText(int _WinSum)
    {
        WinText.text = _WinSum.ToString();
    }

    #region Unity functions
    void Update()
    {
        if (m_IsNeedShowWinText)
        {
            // Runs before the inactive check below, so the win-text countdown continues while the
            // panel is still.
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

        Vector3 TargetPosition = (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;

        // Each frame covers a fraction of the remaining gap, min(speed × deltaTime, 1), and the
        // panel snaps once the squared distance is below 0.0005.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, TargetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1f));

        if (Vector3.SqrMagnitude(Panel.transform.position - TargetPosition) < MinTransformOffset)
        {
            Panel.transform.position = TargetPosition;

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
    #endregion    

    #region Private methods
    void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);

        Sprite panelSprite = PanelSelect;

        // A retrigger uses the same end sprite as the finish panel; only a first trigger gets
        // PanelSelect.
        if (m_IsFinish || m_IsActive)
        {
            panelSprite = PanelEnd;
        }

        Panel.GetComponent<SpriteRenderer>().sprite = panelSprite;
        m_TransType = ETransType.PTT_SHOW;

        m_Audio.PlayOneShot(MovePanel);

        if (!m_IsActive)
        {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

            // When not active, the hide is timed from the start of the slide, so the 3 s include
            // the slide-in time.
            StartCoroutine(DelayAction(ShowPanelTime, () => HidePanel()));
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

        // The total is saved once, so the count-up aims at a fixed value even if the win sum
        // changes during it.
        m_TotalWinSum = m_SlotMachine.GetWinSum();

        SetFeatureWinText(0f);
    }

    int m_TotalWinSum;
    void SetFeatureWinText(float _WinSum)
    {
        // Ends the count-up with the exact total; a total of 0 ends it at once.
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }

        string _SetWinText = ((int)_WinSum).ToString();

        FeatureWinValueText.text = _SetWinText;

        // 100 steps of total/100, spaced ShowWinTextTimeout/200 apart, so the count finishes in
        // about half the win-text time.
        float _DeltaValue = ShowWinTextTimeout / 200f;

        StartCoroutine(DelayAction(_DeltaValue, () => SetFeatureWinText(_WinSum + ((float)m_TotalWinSum / 100f))));
    }

    void OnPanelShowed()
    {
        if (m_IsFinish == true)
        {
            ShowFeatureWinText();
            // After 4 s the bonus look fades back to the base UI, and the 7 s win-text timer in
            // Update slides the panel out.
            StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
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
        else
        {
            if (m_IsActive)
            {
                // A retrigger panel stays 3 s after it arrives, unlike the first trigger, which is
                // timed from the start of its slide.
                StartCoroutine(DelayAction(ShowPanelTime, () => HidePanel()));
            }
        }
    }

    void OnPanelHided()
    {
        // Bonus music starts only after the first-trigger panel leaves.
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

    void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0f;

        HidePanel();
    }

    void HideUI()
    {
        // Only the feature win value is hidden here; the mode texts keep the state ShowPanel gave
        // them.
        FeatureWinValueText.gameObject.SetActive(false);
    }

    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
    #endregion    
}
