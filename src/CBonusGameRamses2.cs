/*
 * Drives the panel that announces, extends and closes the free-games bonus of the Ramses2 slot,
 * and switches between the base and bonus scenes. Init must run first. Public ShowPanel slides the
 * panel in. A new bonus cross-fades to the bonus scene and, after ShowPanelTime, makes the bonus
 * reel current and hides the panel; more free games hide ShowPanelTime after the panel arrives;
 * the finish stage counts up the total win before hiding. Update moves the panel and runs the
 * win-text timer, and OnPanelHided reports each closed panel to the slot machine.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class CBonusGameRamses2 : MonoBehaviour
{
    // public components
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

    // settings
    public float MovePanelSpeed = 7.0f;
    public int SpinCount = 15;    
    public float ShowWinTextTimeout = 7.0f;
    public float HideBonusPanelDelay = 4.0f;

    // private types
    private enum ETransType { PTT_INACTIVE, PTT_SHOW, PTT_HIDE }

    // private components 
    ETransType m_TransType;
    Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
    Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
    float MinTransformOffset = 0.0005f;
    /// <summary>
    /// Seconds that the opening and more-free-games panels stay before hiding.
    /// </summary>
    float ShowPanelTime = 3;
    int m_SelectedIconIndex = -1;

    CSlotMachineRamses2 m_SlotMachine;
    
    /// <summary>
    /// Armed by ShowFeatureWinText; Update advances it and hides the panel after
    /// ShowWinTextTimeout.
    /// </summary>
    bool m_IsNeedShowWinText;
    float m_ShowWinTextTime;

    bool m_IsActive;
    bool m_IsFinish;

    AudioSource m_Audio;
    int m_TotalWinSum;


    // methods
    public void Init(CSlotMachineRamses2 _SlotMachine)
    {
        // Must run before ShowPanel or LoadGame, because both read the slot machine and the audio
        // source stored here.
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Entry point for each stage. FreeGamesMultipleText appears on both the opening and
    /// more-free-games panels; only the finish panel hides it.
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

        // The bonus music is cut only when the final panel appears while free games are running.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Switches straight to the bonus screen with no panel slide, restores the counters and starts
    /// the bonus music.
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

    // logic 
    void Update()
    {
        // The timer runs before the panel check, so it keeps counting while the panel is idle.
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

        Vector3 destination
        = (m_TransType == ETransType.PTT_SHOW)
        ? PanelShowPosition
        : PanelHidePosition;

        // Each frame covers a fraction min(MovePanelSpeed * deltaTime, 1) of the remaining
        // distance, about 0.117 at 60 fps, so the move eases out.
        Panel.transform.position
        = Vector3.Lerp(Panel.transform.position,
                                                    destination,
                                                    Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

        // The panel snaps home within about 0.022 units, because the squared distance is compared
        // with 0.0005.
        if (Vector3.SqrMagnitude(Panel.transform.position - destination) < MinTransformOffset)
        {
            Panel.transform.position = destination;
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

    // private methods 
    void ShowPanel()
    {
        // The slide always starts from the hidden position.
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
        Sprite panelSprite = PanelSelect;
        
        // PanelEnd serves both the finish and more-free-games panels; PanelSelect serves only the
        // opening one.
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
            // Timed from the start of the slide-in rather than its arrival, so the panel is shown
            // only for whatever part of the 3 s the move leaves.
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
        m_ShowWinTextTime = 0.0f;

        FeatureWinValueText.gameObject.SetActive(true);
        m_TotalWinSum = m_SlotMachine.GetWinSum();
        SetFeatureWinText(0);
    }

    /// <summary>
    /// Counts up by 1/100 of the total every ShowWinTextTimeout / 200 seconds and shows the integer
    /// part. For 1000 it steps by 10 every 0.035 s and then shows exactly 1000. A total of 0 or
    /// less is shown at once.
    /// </summary>
    void SetFeatureWinText(float _WinSum)
    {
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }

        string winString = ((int)_WinSum).ToString();
        FeatureWinValueText.text = winString;
        StartCoroutine(DelayAction(ShowWinTextTimeout / 200.0f, () =>
        {
            SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f);
        }));
    }

    /// <summary>
    /// With neither flag set nothing happens here, because ShowPanel already scheduled the hide for
    /// the opening panel.
    /// </summary>
    void OnPanelShowed()
    {
        if (m_IsFinish)
        {
            ShowFeatureWinText();
            StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
                // The reel switches back 2 s after the fades begin, which is HideBonusPanelDelay
                // plus 2 s after arrival.
                StartCoroutine(DelayAction(2, () =>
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
        else
        {
            if (m_IsActive)
            {
                StartCoroutine(DelayAction(ShowPanelTime, () =>
                {
                    HidePanel();
                }));
            }
        }
    }

    /// <summary>
    /// Runs when the slide-out ends. Bonus music starts only after the opening panel, the slot
    /// machine is told which panel closed, and the bonus UI is turned off after the final one.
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

    void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0.0f;

        HidePanel();
    }

    /// <summary>
    /// Only the feature win value is hidden between panels.
    /// </summary>
    void HideUI()
    {
        FeatureWinValueText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Coroutine helper that runs the callback once after a wait in scaled time; it does not run if
    /// the GameObject is deactivated or destroyed first.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
}
