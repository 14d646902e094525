/*
 * Drives the bonus-feature banner for this slot machine. The panel slides in, stays a few seconds
 * or counts up the final win, then slides out and reports back through OnHidedBonusPanel. The
 * public ShowPanel takes two flags: both false is entry into free games, _IsActive a retrigger,
 * _IsFinish the end of the feature. Update moves the panel and runs the win-text timer, while
 * other waits are coroutines through DelayAction. Init must be called first, since every path uses
 * the stored slot machine and audio source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBonusGameSilverFox : MonoBehaviour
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
    public float MovePanelSpeed = 7.0f;
    public int SpinCount = 15;
    public float ShowWinTextTimeout = 7.0f;
    public float HideBonusPanelDelay = 4.0f;
    public Sprite PanelSelect;
    public Sprite PanelEnd;
    public Text SpinCountText;
    public Text WinText;
    public Text FeatureWinValueText;
    public AudioClip MovePanel;
    public AudioClip Finish;

    /// <summary>
    /// World positions for the slide; every slide-in starts from the hidden one.
    /// </summary>
    Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
    Vector3 PanelShowPosition = new Vector3(0, 0, 1);
    /// <summary>
    /// Compared with the squared distance, so the panel snaps within about 0.022 units.
    /// </summary>
    float MinTransformOffset = 0.0005f;
    /// <summary>
    /// Seconds the entry and retrigger banners stay before sliding out.
    /// </summary>
    float ShowPanelTime = 3.0f;

    enum ETransType
    {
        PTT_INACTIVE = 0, // Not painting
        PTT_SHOW,         // Showing
        PTT_HIDE,         // Hiding
    };
    ETransType m_TransType = ETransType.PTT_INACTIVE; // Panel transform type.
    CSlotMachineSilverFox m_SlotMachine; // Slot machine.
    bool m_IsNeedShowWinText = false;
    float m_ShowWinTextTime = 0.0f;
    bool m_IsActive = false;
    bool m_IsFinish = false;
    AudioSource m_Audio;
    int m_TotalWinSum;

    int m_SelectedIconIndex = -1;

    // Use this for initialization
    public void Init(CSlotMachineSilverFox _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = CBonusGameSilverFox.ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Heading texts follow the flags as in the entry, retrigger and end cases; the multiplier text
    /// shows whenever the feature is not ending.
    /// </summary>
    public void ShowPanel(bool _IsActive,
                          bool _IsFinish)
    {
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        // Enable activity.
        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        // Update text.
        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        FreeGamesMultipleText.SetActive(!m_IsFinish);
        FeatureWinText.SetActive(m_IsFinish);

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        ShowPanel();

        // Background music stops only when both flags are set.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    public void LoadGame()
    {
        // Restores the bonus screen directly, without the panel slide, and starts the music that
        // OnPanelHided would otherwise start.
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        // Enable activity.
        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        // Update text.
        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        BonusBackgroundGroup.GetComponent<AudioSource>().Play();
    }

    // Set spin count.
    public void SetSpinCountText(int _SpinCount)
    {
        SpinCountText.text = _SpinCount.ToString();
    }

    // Set win value.
    public void SetWinText(int _WinSum)
    {
        WinText.text = _WinSum.ToString();
    }

    // Update is called once per frame
    void Update()
    {
        // Show win comlete text.
        if (m_IsNeedShowWinText)
        {
            // Strict >, so the hide fires on the first frame after ShowWinTextTimeout.
            m_ShowWinTextTime += Time.deltaTime;
            if (m_ShowWinTextTime > ShowWinTextTimeout)
            {
                OnShowedFeatureWinText();
            }
        }
        // Past this check the panel covers MovePanelSpeed × deltaTime of the remaining distance
        // each frame (capped at 1), about 0.117 at 60 fps with the default 7, and snaps when
        // close.
        if (m_TransType == CBonusGameSilverFox.ETransType.PTT_INACTIVE)
        {
            return; // Nothing to do.
        }
        // Get target position.
        Vector3 targetPosition = (m_TransType == CBonusGameSilverFox.ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;
        // Update position.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, targetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));
        // Check reach.
        if (Vector3.SqrMagnitude(Panel.transform.position - targetPosition) < MinTransformOffset)
        {
            Panel.transform.position = targetPosition;
            // End callbacks.
            if (m_TransType == CBonusGameSilverFox.ETransType.PTT_SHOW)
            {
                OnPanelShowed();
            }
            else
            if (m_TransType == CBonusGameSilverFox.ETransType.PTT_HIDE)
            {
                OnPanelHided();
            }
            // Cleared after the callback, so any slide a callback starts by setting m_TransType is
            // overwritten here.
            m_TransType = CBonusGameSilverFox.ETransType.PTT_INACTIVE;
        }
    }
    void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
        // Set banner.
        Sprite bannerSprite = PanelSelect;
        // Entry shows PanelSelect; a retrigger and the end both show PanelEnd.
        if (m_IsFinish || m_IsActive)
        {
            bannerSprite = PanelEnd;
        }
        Panel.GetComponent<SpriteRenderer>().sprite = bannerSprite;
        m_TransType = CBonusGameSilverFox.ETransType.PTT_SHOW;
        m_Audio.PlayOneShot(MovePanel);
        // Whenever _IsActive is false, the bonus visuals fade in. ShowPanelTime seconds after the
        // slide starts, not after it arrives, the reels switch and the panel hides.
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

    // Hide panel.
    void HidePanel()
    {
        HideUI();
        m_TransType = CBonusGameSilverFox.ETransType.PTT_HIDE;
        m_Audio.PlayOneShot(MovePanel);
    }

    // Show total win value.
    void ShowFeatureWinText()
    {
        // The panel hides after ShowWinTextTimeout through Update, whether or not the count-up has
        // ended.
        m_Audio.PlayOneShot(Finish);

        m_IsNeedShowWinText = true;
        m_ShowWinTextTime = 0.0f;

        FeatureWinValueText.gameObject.SetActive(true);

        m_TotalWinSum = m_SlotMachine.GetWinSum();
        SetFeatureWinText(0.0f);
    }

    // Set feature win text.
    void SetFeatureWinText(float _WinSum)
    {
        // Each step adds 1/100 of the total every ShowWinTextTimeout/200 s, about 3.5 s in all
        // with the default 7 s; e.g. a total of 300 shows 0, 3, 6 …. A total of 0 or less is shown
        // at once, and the last step shows the exact total.
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString(); ;
        }
        else
        {
            string textValue = ((int)_WinSum).ToString();
            FeatureWinValueText.text = textValue;
            float timeout = ShowWinTextTimeout / 200.0f;
            StartCoroutine(DelayAction(timeout, () =>
            {
                SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f);
            }));
        }
    }

    void OnPanelShowed()
    {
        // At the end, the win counts up, and after HideBonusPanelDelay the bonus visuals fade out,
        // with the reels switching back 2 s later; the panel hides on its own timer.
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
                {
                    m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
                }
            }));
        }
        else
            if (m_IsActive)
            {
                // A retrigger hides ShowPanelTime after arriving; entry needs nothing here because
                // ShowPanel already scheduled its hide.
                StartCoroutine(DelayAction(ShowPanelTime, () =>
                {
                    HidePanel();
                }));
            }
    }

    void OnPanelHided()
    {
        // Music starts only after the entry banner. The slot machine is told which case ended
        // before the bonus UI is disabled at the end.
        if ((!m_IsActive) && (!m_IsFinish))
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
        // Reset vars.
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0.0f;

        HidePanel();
    }

    // Hide UI elements.
    void HideUI()
    {
        // Only the feature win value is reset; ShowPanel sets the headings.
        FeatureWinValueText.gameObject.SetActive(false);
    }

    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        // Scaled-time wait; the callback is skipped if the coroutine stops first, for example when
        // this object is deactivated.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
}
