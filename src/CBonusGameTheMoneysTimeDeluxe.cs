/*
 * Runs the free-games bonus screens for one slot machine: an intro panel when the bonus starts, a
 * retrigger panel when more free games are won, and an end panel that counts up the feature win
 * before the screen returns to the base game. The public ShowPanel sets the mode flags, and the
 * private ShowPanel starts a panel move. Update lerps the panel each frame and, on arrival, calls
 * OnPanelShowed or OnPanelHided. Those callbacks and DelayAction coroutines schedule the next move
 * or fade. OnPanelHided reports back through m_SlotMachine.OnHidedBonusPanel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;


public class CBonusGameTheMoneysTimeDeluxe : MonoBehaviour 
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

    public GameObject AnimObjectBonus;

    public float MovePanelSpeed = 7.0f;
    public int SpinCount = 15;
    public float ShowWinTextTimeout = 7.0f;
    public float HideBonusPanelDelay = 4.0f;

    public AudioClip MovePanel;
    public AudioClip Finish;
    public AudioClip RunBonusSound;

    private Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
    private Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
    private float MinTransformOffset = 0.0005f;
    private float ShowPanelTime = 3.0f;

    /// <summary>
    /// Direction of the current panel move; while INACTIVE, Update leaves the panel where it is.
    /// </summary>
    private ETransType m_TransType;
    private CSlotMachineTheMoneysTimeDeluxe m_SlotMachine;
    private bool m_IsNeedShowWinText;
    private float m_ShowWinTextTime;
    /// <summary>
    /// Mode flags set by the public ShowPanel: neither set is the intro, only m_IsActive is a
    /// retrigger during free games, and m_IsFinish is the end panel.
    /// </summary>
    private bool m_IsActive, m_IsFinish;
    private AudioSource m_Audio;
    private int m_TotalWinSum;
    private int m_SelectedIconIndex = -1;
    
    /// <summary>
    /// Must run before ShowPanel or LoadGame, because both read m_SlotMachine and the later steps
    /// use m_Audio.
    /// </summary>
    public void Init(CSlotMachineTheMoneysTimeDeluxe _SlotMachine)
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
        // The running bonus animation appears only in the intro, where StartAnimObjectBonus plays
        // it.
        AnimObjectBonus.SetActive(!m_IsActive);
        HideUI();
        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        FreeGamesMultipleText.SetActive(!m_IsFinish);
        FeatureWinText.SetActive(m_IsFinish);
        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());
        ShowPanel();
        // Bonus music is stopped only when the end panel appears while free games were active.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Restores the bonus screen at once, with no panel move, by setting the base UI invisible,
    /// refreshing the counters and starting the bonus music.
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
        // End-panel timer: once ShowWinTextTimeout passes after ShowFeatureWinText, the panel is
        // hidden, whether or not the count-up has finished.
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
        // The lerp factor is clamped to 1. At speed 7 and a 0.02 s frame, the panel covers 14% of
        // the remaining gap each frame. At speed 100, 100 × 0.02 = 2 is clamped to 1, so the panel
        // arrives in a single frame.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, l_EndPostion, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));
        // A squared distance below 0.0005 means the panel is within about 0.022 units, close
        // enough to snap and end the move.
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
            // The state is cleared after the callback returns, so a callback that wants a new move
            // must start it later, as the DelayAction calls do.
            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    private void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
        var l_Sprite = PanelSelect;
        if (m_IsFinish) { l_Sprite = PanelEnd; }
        // The intro uses no sprite and moves instantly, because the animated object carries that
        // screen. HidePanel later restores speed 7.
        if (!m_IsActive)
        {
            MovePanelSpeed = 100;
            ShowPanelTime = 0;
            l_Sprite = null;
        }
        else
        {
            MovePanelSpeed = 7;
            ShowPanelTime = 3;
        }
        Panel.GetComponent<SpriteRenderer>().sprite = l_Sprite;
        m_TransType = ETransType.PTT_SHOW;
        // The intro opens silently; its sound is RunBonusSound, played from StartAnimObjectBonus.
        if (m_IsActive || m_IsFinish) m_Audio.PlayOneShot(MovePanel);
        if (!m_IsActive)
        {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

            // ShowPanelTime is 0 here, so the reels switch and the run animation starts as soon as
            // the coroutine resumes.
            StartCoroutine(DelayAction(ShowPanelTime, () =>
            {
                m_SlotMachine.SetCurrentReel(true);
                StartAnimObjectBonus();
            }));

        }
    }

    private void StartAnimObjectBonus()
    {
        AnimObjectBonus.GetComponent<Animator>().PlayInFixedTime("RunAnim");
        StartCoroutine(DelayAction(0.35f, () =>
        {
            m_Audio.PlayOneShot(RunBonusSound);
        }));
        // The intro panel hides 4 s after the run animation starts, which then triggers
        // OnPanelHided with both flags false.
        StartCoroutine(DelayAction(4f, () =>
        {
            HidePanel();
        }));

    }

    private void HidePanel()
    {
        // Resets the speed and delay changed by the intro, so every hide and any later panel moves
        // at normal speed.
        MovePanelSpeed = 7;
        ShowPanelTime = 3;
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
    /// Counts up in 100 steps of m_TotalWinSum / 100, one every ShowWinTextTimeout / 200 seconds.
    /// For a total of 500 and a timeout of 7, it shows 0, 5, 10 … at 0.035 s intervals, reaching
    /// 500 in about 3.5 s, half the timeout. A total of 0 shows "0" at once.
    /// </summary>
    private void SetFeatureWinText(float _WinSum)
    {
        // The last step reaches or overshoots the total, so the exact total is shown instead of a truncated float.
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
            // The fade back to the base UI starts HideBonusPanelDelay after the count-up begins.
            // The reels switch back 2 s after that, while Update hides the panel once
            // ShowWinTextTimeout passes.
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
        else if (m_IsActive)
        {
            // A retrigger panel stays shown for ShowPanelTime (3 s) before hiding. The intro has
            // no branch here, because StartAnimObjectBonus hides it.
            StartCoroutine(DelayAction(ShowPanelTime, () =>
            {
                HidePanel();
            }));
        }
    }

    private void OnPanelHided()
    {
        // Bonus music starts only after the intro panel leaves, since the retrigger keeps it
        // playing and the end panel ends the bonus.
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
    /// Runs as a coroutine on this component, so a pending callback is dropped if its GameObject is
    /// deactivated or destroyed first.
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
