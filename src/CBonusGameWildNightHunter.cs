/*
 * Runs the free-games bonus panel around a slot machine. The public ShowPanel picks the captions,
 * sprite and speed from its active and finish flags. Update then slides the panel from its hidden
 * spot toward the shown spot each frame and calls OnPanelShowed or OnPanelHided when it arrives.
 * m_TransType is the shared state that tells Update which way to move, and PTT_INACTIVE stops it.
 * Timed steps chain through DelayAction coroutines, and OnPanelHided reports back through
 * OnHidedBonusPanel. Init must run first, because every path uses the slot machine and audio
 * source it stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class CBonusGameWildNightHunter : MonoBehaviour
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
    public AudioClip MovePanel;
    public AudioClip Finish;
    public AudioClip RunBonusSound;
    public float MovePanelSpeed = 7f;
    public int SpinCount = 15;
    public float ShowWinTextTimeout = 7f;
    public float HideBonusPanelDelay = 4f;

    /// <summary>
    /// Direction of the panel move that Update is running; PTT_INACTIVE means the panel is at rest.
    /// </summary>
    private enum ETransType { PTT_INACTIVE, PTT_SHOW, PTT_HIDE }

    /// <summary>
    /// Each show starts at PanelHidePosition, 4.5 units above the shown spot, and the panel slides
    /// between these two world positions.
    /// </summary>
    private Vector3 PanelHidePosition = new Vector3(0f, 4.5f, 1f);
    private Vector3 PanelShowPosition = new Vector3(0f, 0f, 1f);
    private ETransType m_TransType;
    /// <summary>
    /// Compared with the squared distance, so the panel snaps to its target once it is closer than
    /// about 0.022 units.
    /// </summary>
    private float MinTransformOffset = 0.0005f;
    /// <summary>
    /// Wait before the next step after the panel arrives; ShowPanel overwrites it with 0 or 3 every
    /// time.
    /// </summary>
    private float ShowPanelTime = 3f;



    private CSlotMachineWildNightHunter m_SlotMachine;
    private bool m_IsNeedShowWinText;
    private float m_ShowWinTextTime;
    private bool m_IsActive;
    private bool m_IsFinish;
    private AudioSource m_Audio;
    private int m_TotalWinSum;
    private int m_SelectedIconIndex = -1;

    public void Init(CSlotMachineWildNightHunter _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// The flags pick the case: neither flag is the first entry into the bonus, active alone means
    /// more free games, and finish shows the feature win.
    /// </summary>
    public void ShowPanel(bool _IsActive, bool _IsFinish)
    {
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        // Only one of these three captions is on at a time, and the multiplier caption goes with
        // both non-finish cases.
        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        FreeGamesMultipleText.SetActive(!m_IsFinish);
        FeatureWinText.SetActive(m_IsFinish);
        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());
        ShowPanel();
        // Bonus music stops only when the finish comes out of an active bonus.
        if (m_IsActive && m_IsFinish) BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
    }

    //Загрузка сцены бонустной игры
    public void LoadGame()
    {
        // Unlike ShowPanel, this runs no panel slide or fade-in: the base UI is hidden at once and
        // the bonus music starts directly.
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        BonusBackgroundGroup.GetComponent<AudioSource>().Play();
    }

    //Установка текстовых переменных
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
        // After ShowWinTextTimeout seconds (7 by default), the panel is sent back up whether or
        // not the counter has reached the total.
        if (m_IsNeedShowWinText)
        {
            m_ShowWinTextTime += Time.deltaTime;
            if (m_ShowWinTextTime > ShowWinTextTimeout)
            {
                OnShowedFeatureWinText();
            }
        }

        if (m_TransType == ETransType.PTT_INACTIVE)
            return;

        Vector3 pos = (m_TransType != ETransType.PTT_SHOW) ? PanelHidePosition : PanelShowPosition;

        // Moves a fraction of the remaining gap each frame. At speed 7 and 0.016 s per frame that
        // is 11.2%; at speed 100 the factor clamps to 1, so the panel arrives in a single frame.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, pos, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1f));

        if (Vector3.SqrMagnitude(Panel.transform.position - pos) < MinTransformOffset)
        {
            Panel.transform.position = pos;

            if (m_TransType == ETransType.PTT_SHOW)
            {
                OnPanelShowed();
            }

            else if (m_TransType == ETransType.PTT_HIDE)
            {
                OnPanelHided();
            }

            // Stops further movement until HidePanel or ShowPanel sets a new direction.
            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    private void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);

        Sprite sprite = PanelSelect;
        if (m_IsFinish)
        {
            sprite = PanelEnd;
        }


        // On first entry the sprite is cleared, speed 100 makes the move instant, and a
        // ShowPanelTime of 0 starts the run animation without waiting. This overwrites the
        // inspector value of MovePanelSpeed.
        if (m_IsActive == false)
        {
            MovePanelSpeed = 100f;

            ShowPanelTime = 0;
            sprite = null;
        }
        else
        {
            MovePanelSpeed = 7f;
            ShowPanelTime = 3f;
        }

        Panel.GetComponent<SpriteRenderer>().sprite = sprite;
        m_TransType = ETransType.PTT_SHOW;
        if (m_IsActive || m_IsFinish) m_Audio.PlayOneShot(MovePanel);

        // First entry only: fade the bonus layers in and the base UI out, then switch the reels
        // and start the run animation.
        if (m_IsActive == false)
        {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");
            StartCoroutine(DelayAction(ShowPanelTime, () => {
                m_SlotMachine.SetCurrentReel(true);
                StartAnimObjectBonus();
            }));
        }
    }

    private void StartAnimObjectBonus()
    {
        AnimObjectBonus.SetActive(true);
        AnimObjectBonus.GetComponent<Animator>().PlayInFixedTime("RunAnim");

        // The run sound starts 0.75 s into the animation, and the panel hides without sound 9 s
        // after the animation starts.
        StartCoroutine(DelayAction(0.75f, () =>
        {
            m_Audio.PlayOneShot(RunBonusSound);
        }));

        StartCoroutine(DelayAction(9f, () => HidePanel(false)));
    }

    private void HidePanel(bool PlaySound)
    {
        HideUI();

        m_TransType = ETransType.PTT_HIDE;
        if (PlaySound) m_Audio.PlayOneShot(MovePanel);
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
    /// Counts up by a hundredth of the total every ShowWinTextTimeout/200 seconds, so 100 steps
    /// take half the timeout. For a total of 250 the text reads 0, 2, 5, 7 and so on (truncated),
    /// and once the value reaches 250 the exact total is shown and the chain ends. A total of 0
    /// shows 0 at once.
    /// </summary>
    private void SetFeatureWinText(float _WinSum)
    {
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }

        string text = ((int)_WinSum).ToString();

        FeatureWinValueText.text = text;

        float time = ShowWinTextTimeout / 200;

        StartCoroutine(DelayAction(time, () => { SetFeatureWinText(_WinSum + m_TotalWinSum / 100f); }));
    }

    private void OnPanelShowed()
    {
        // On finish the feature win counts up while the panel stays in view. After
        // HideBonusPanelDelay the bonus layers fade out, and the reels switch back 2 s after that.
        if (m_IsFinish == true)
        {
            ShowFeatureWinText();
            StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
                StartCoroutine(DelayAction(2, () => m_SlotMachine.SetCurrentReel(false)));
                BaseUIGroup.SetActive(true);

                BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
                BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
                BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");

                if (m_SlotMachine.m_IsTournamentActive) m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
            }));
        }

        else if (m_IsActive == true)
        {
            // Extra free games: the panel stays for ShowPanelTime seconds, then leaves with sound.
            // First entry does nothing here, because StartAnimObjectBonus has already scheduled
            // the hide.
            StartCoroutine(DelayAction(ShowPanelTime, () => HidePanel(true)));
        }
    }

    private void OnPanelHided()
    {


        // Bonus music starts only after the first-entry panel leaves.
        if (!m_IsActive && !m_IsFinish) BonusBackgroundGroup.GetComponent<AudioSource>().Play();


        m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);
        // At finish the bonus UI is switched off only after the slot machine has been told which
        // case ended.
        if (m_IsFinish) BonusUIGroup.SetActive(false);
    }

    private void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0;
        HidePanel(true);
    }

    private void HideUI()
    {
        FeatureWinValueText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs _Callback once after _DeltaTime seconds of scaled game time; every timed step in this
    /// class goes through it.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
}
