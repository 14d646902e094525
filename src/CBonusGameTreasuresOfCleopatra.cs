/*
 * Runs the free-games bonus screens for one slot machine: an intro panel when the bonus starts, a
 * retrigger panel when more free games are won, and an end panel that counts up the feature win
 * before the screen returns to the base game. The public ShowPanel records the mode flags and
 * starts a panel move. Update lerps the panel every frame and, when it arrives, calls
 * OnPanelShowed or OnPanelHided. Those methods chain further moves and fades through DelayAction
 * coroutines. OnPanelHided hands control back through m_SlotMachine.OnHidedBonusPanel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class CBonusGameTreasuresOfCleopatra : MonoBehaviour 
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

    public float MovePanelSpeed = 7.0f;
    public int SpinCount = 15;
    public float ShowWinTextTimeout = 7.0f;
    public float HideBonusPanelDelay = 4.0f;
    
    public AudioClip MovePanel, Finish;

    private Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
    private Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
    private float MinTransformOffset = 0.0005f;
    private float ShowPanelTime = 3.0f;

    /// <summary>
    /// Direction of the current panel move; Update does nothing to the panel while it is INACTIVE.
    /// </summary>
    private ETransType m_TransType;
    private CSlotMachineTreasuresOfCleopatra m_SlotMachine;
    private bool m_IsNeedShowWinText;
    private float m_ShowWinTextTime;
    /// <summary>
    /// Mode flags from ShowPanel: neither set is the intro, only m_IsActive is a retrigger during
    /// free games, and m_IsFinish is the end panel.
    /// </summary>
    private bool m_IsActive, m_IsFinish;    
    private AudioSource m_Audio;
    private int m_TotalWinSum;
    private int m_SelectedIconIndex = -1;
    
    /// <summary>
    /// Must be called before ShowPanel or LoadGame, which use m_SlotMachine and then m_Audio.
    /// </summary>
    public void Init(CSlotMachineTreasuresOfCleopatra _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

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
        // Bonus music is stopped only for an end panel shown while free games were active.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Restores the bonus screen directly, with no panel move, by hiding the base UI, refreshing
    /// both counters and starting the bonus music.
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
        // End-panel timer: ShowWinTextTimeout after ShowFeatureWinText, the panel is hidden even
        // if the count-up is still running.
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

        Vector3 l_EndPostion = (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;
        // The lerp factor is clamped to 1. With MovePanelSpeed 7 and a 0.02 s frame, the panel
        // closes 14% of the remaining gap per frame, so it slows as it nears the target.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, l_EndPostion, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));
        // A squared distance under 0.0005 is about 0.022 units, at which point the panel snaps to
        // the target and the move ends.
        if (Vector3.SqrMagnitude(Panel.transform.position - l_EndPostion) < MinTransformOffset)
        {
            Panel.transform.position = l_EndPostion;
            if (m_TransType == ETransType.PTT_SHOW)
            {
                OnPanelShowed();
            }
            else if (m_TransType == ETransType.PTT_HIDE)
            {
                OnPanelHided();
            }
            // Cleared after the callback, so callbacks start any follow-up move through
            // DelayAction instead of setting the state directly.
            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    private void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
        var l_Sprite = PanelSelect;
        // Only the intro uses PanelSelect; the retrigger and end panels share PanelEnd.
        if (m_IsFinish || m_IsActive) { l_Sprite = PanelEnd; }

        Panel.GetComponent<SpriteRenderer>().sprite = l_Sprite;
        m_TransType = ETransType.PTT_SHOW;
        m_Audio.PlayOneShot(MovePanel);
        if (!m_IsActive)
        {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");
            // The intro hides itself after ShowPanelTime (3 s) whether or not the show move has
            // finished, because OnPanelShowed has no branch for the intro.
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
        SetFeatureWinText(0.0f);
    }

    /// <summary>
    /// Counts up in 100 steps of m_TotalWinSum / 100, spaced ShowWinTextTimeout / 200 seconds
    /// apart. With a total of 300 and a timeout of 7, it shows 0, 3, 6 … every 0.035 s and reaches
    /// 300 after about 3.5 s. A total of 0 shows "0" immediately.
    /// </summary>
    private void SetFeatureWinText(float _WinSum)
    {
        // The last step reaches or overshoots the total, so the exact total is shown.
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }
        var l_WinSumText = ((int)_WinSum).ToString();
        FeatureWinValueText.text = l_WinSumText;

        float l_Delay = ShowWinTextTimeout / 200.0f;
        StartCoroutine(DelayAction(l_Delay, () =>
        {
            SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f);
        }));
    }

    private void OnPanelShowed()
    {
        if (m_IsFinish)
        {
            ShowFeatureWinText();
            // The fade back to the base UI starts HideBonusPanelDelay after the count-up begins,
            // and the reels switch back 2 s later. The panel itself hides when Update's timeout
            // fires.
            StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
                StartCoroutine(DelayAction(2, () => m_SlotMachine.SetCurrentReel(false)));

                BaseUIGroup.SetActive(true);
                BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
                BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
                BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");
                if ((bool)m_SlotMachine.m_IsTournamentActive)
                {
                    m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
                }

            }));
        }
        else if(m_IsActive)
        {
            // A retrigger panel stays up for ShowPanelTime before hiding.
            StartCoroutine(DelayAction(ShowPanelTime, () =>
            {
                HidePanel();
            }));
        }
    }

    private void OnPanelHided()
    {
        // Bonus music starts only after the intro panel leaves; a retrigger keeps it running, and
        // the end panel closes the bonus.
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

    /// <summary>
    /// The coroutine runs on this component, so the callback is lost if the GameObject is
    /// deactivated or destroyed before the delay ends.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    #region Enums

    private enum ETransType
    {
        PTT_INACTIVE = 0,
        PTT_SHOW,
        PTT_HIDE,
    }

    #endregion
}
