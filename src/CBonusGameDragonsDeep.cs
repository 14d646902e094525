/*
 * Runs the slide-in panel for the free-spin bonus. A scatter count picks which free-games message
 * variant appears, and the panel also counts up the final feature win and switches the screen
 * between the base and bonus groups. The public ShowPanel sets the mode flags, shows the matching
 * text and calls the private ShowPanel. That begins a slide that Update advances each frame;
 * arrival triggers OnPanelShowed and the return slide triggers OnPanelHided, which notifies the
 * slot machine. Delayed steps run through DelayAction coroutines. Init must be called first,
 * because the other paths use m_SlotMachine or m_Audio.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CBonusGameDragonsDeep : MonoBehaviour
{
    public GameObject BaseBackgroundGroup = null;
    public GameObject BaseUIGroup = null;
    public GameObject BonusBackgroundGroup = null;
    public GameObject BonusUIGroup = null;
    public GameObject Panel = null;
    public GameObject FreeGamesText3 = null;
    public GameObject FreeGamesText4 = null;
    public GameObject FreeGamesText5 = null;
    public GameObject FeatureWinText = null;
    public GameObject MoreFreeGamesText3 = null;
    public GameObject MoreFreeGamesText4 = null;
    public GameObject MoreFreeGamesText5 = null;
    public Sprite PanelSelect = null;
    public Sprite PanelEnd = null;
    public Text SpinCountText = null;
    public Text WinText = null;
    public Text FeatureWinValueText = null;
    public AudioClip MovePanel = null;
    public AudioClip Finish = null;
    public float MovePanelSpeed = 7.0f;
    public int SpinCount = 15;
    public float ShowWinTextTimeout = 7.0f;
    public float HideBonusPanelDelay = 4.0f;

    /// <summary>
    /// Slide endpoints in world space; ShowPanel always starts from the hidden one, 4.5 units above
    /// the shown one.
    /// </summary>
    private Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
    private Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Compared with squared distance, so the panel snaps into place once it is within about 0.022
    /// units.
    /// </summary>
    private float MinTransformOffset = 0.0005f;
    private float ShowPanelTime = 3.0f;

    private enum ETransType
    {
        PTT_INACTIVE = 0,
        PTT_SHOW,
        PTT_HIDE
    }

    /// <summary>
    /// The current slide direction; PTT_INACTIVE lets Update return early.
    /// </summary>
    private ETransType m_TransType;
    private CSlotMachineDragonsDeep m_SlotMachine = null;
    /// <summary>
    /// While true, Update times how long the feature win has been visible and hides the panel after
    /// ShowWinTextTimeout seconds.
    /// </summary>
    private bool m_IsNeedShowWinText = false;
    private float m_ShowWinTextTime;
    private int m_SelectedIconIndex = -1;
    private bool m_IsActive = false;
    private bool m_IsFinish = false;
    private AudioSource m_Audio;

    public void Init( CSlotMachineDragonsDeep _SlotMachine )
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Both flags false announces entering the bonus, _IsActive alone announces extra free spins,
    /// and _IsFinish shows the total win. The same pair goes back to the slot machine through
    /// OnHidedBonusPanel.
    /// </summary>
    public void ShowPanel( bool _IsActive, bool _IsFinish, int QtyWinScatter )
    {
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        // The scatter count selects one variant: exactly 3, exactly 4, or 5 and up. Any other
        // count, such as 0 or 2, shows no free-games text; 6 scatters during an active bonus shows
        // MoreFreeGamesText5.
        FreeGamesText3.SetActive( !m_IsFinish && !m_IsActive && QtyWinScatter ==  3 );
        FreeGamesText4.SetActive( !m_IsFinish && !m_IsActive && QtyWinScatter ==  4 );
        FreeGamesText5.SetActive( !m_IsFinish && !m_IsActive && QtyWinScatter >=  5 );
        MoreFreeGamesText3.SetActive( !m_IsFinish && m_IsActive && QtyWinScatter ==  3 );
        MoreFreeGamesText4.SetActive( !m_IsFinish && m_IsActive && QtyWinScatter ==  4 );
        MoreFreeGamesText5.SetActive( !m_IsFinish && m_IsActive && QtyWinScatter >=  5 );
        FeatureWinText.SetActive( m_IsFinish );

        // A scatter count of 0 skips the slot machine lookup and shows 0 spins.
        if (QtyWinScatter != 0)
            SetSpinCountText( m_SlotMachine.GetBonusSpinCount(QtyWinScatter) );
        else
            SetSpinCountText( 0 );
        SetWinText( m_SlotMachine.GetWinSum() );
        ShowPanel();
        // Both flags true means the bonus ends while running, so its background sound is stopped
        // here.
        if ( m_IsActive && m_IsFinish )
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Restores the bonus screen without the panel or fades, and shows the spin count for the
    /// three-scatter case.
    /// </summary>
    public void LoadGame()
    {
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");
        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);
        HideUI();

        SetSpinCountText( m_SlotMachine.GetBonusSpinCount(3) );
        
        SetWinText( m_SlotMachine.GetWinSum() );

        BonusBackgroundGroup.GetComponent<AudioSource>().Play();
    }

    public void SetSpinCountText( int _SpinCount )
    {
        SpinCountText.text = _SpinCount.ToString();
    }

    public void SetWinText( int _WinSum )
    {
        WinText.text = _WinSum.ToString();
    }

    void Update()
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

        Vector3 TargetPosition = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;
        // Each frame covers a fixed share of the remaining gap, about 0.117 at MovePanelSpeed 7
        // and 60 frames per second, so the slide decelerates. Min holds the factor at 1 on long
        // frames to prevent overshoot.
        Panel.transform.position = Vector3.Lerp( Panel.transform.position, TargetPosition, Mathf.Min( MovePanelSpeed * Time.deltaTime, 1.0f ) );

        if ( Vector3.SqrMagnitude( Panel.transform.position - TargetPosition ) < MinTransformOffset )
        {
            Panel.transform.position = TargetPosition;
            if ( m_TransType == ETransType.PTT_SHOW )
            {
                OnPanelShowed();
            }
            else if( m_TransType == ETransType.PTT_HIDE )
            {
                OnPanelHided();
            }
            // Ends the slide until ShowPanel or HidePanel sets a new direction.
            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    private void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
        Sprite Sprite = PanelSelect;
        // PanelSelect is used only for the bonus entry; extra spins and the result use PanelEnd.
        if (m_IsFinish || m_IsActive)
        {
            Sprite = PanelEnd;
        }
        Panel.GetComponent<SpriteRenderer>().sprite = Sprite;
        m_TransType = ETransType.PTT_SHOW;
        m_Audio.PlayOneShot( MovePanel );
        // On entry the fades run and the hide is scheduled from the start of the slide, which is
        // why OnPanelShowed does nothing in this mode.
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
        m_Audio.PlayOneShot( MovePanel );
    }

    private void ShowFeatureWinText()
    {
        m_Audio.PlayOneShot(Finish);
        m_IsNeedShowWinText = true;
        m_ShowWinTextTime = 0.0f;
        FeatureWinValueText.gameObject.SetActive(true);
        // The count-up climbs toward this snapshot of the win.
        m_TotalWinSum = m_SlotMachine.GetWinSum();
        SetFeatureWinText(0.0f);
    }
    int m_TotalWinSum;

    /// <summary>
    /// Each call writes the truncated value, then schedules the next step at _WinSum plus one
    /// hundredth of the total after ShowWinTextTimeout/200 seconds. The defaults give about 100
    /// steps of 0.035 s. For a total of 80 the steps are 0.8, so the text reads 0, 0, 1, 2, 3 and
    /// so on. When the value exceeds the total, or the total is 0 or less, the exact total is
    /// written and no further step is scheduled.
    /// </summary>
    void SetFeatureWinText(float _WinSum)
    {
        if (_WinSum > m_TotalWinSum || m_TotalWinSum <= 0)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }
        string Text = ((int)_WinSum).ToString();
        FeatureWinValueText.text = Text;

        float DeltaTime = ShowWinTextTimeout / 200f;
        StartCoroutine(DelayAction(DeltaTime, () =>
        {
            SetFeatureWinText(_WinSum + m_TotalWinSum / 100f);
        }));
    }

    void OnPanelShowed()
    {
        if ( m_IsFinish )
        {
            // bonus spin finished
            ShowFeatureWinText();
            // From arrival with the defaults: the fades back to the base screen begin at 4 s,
            // SetCurrentReel(false) runs at 6 s, and the Update timer hides the panel just after 7
            // s.
            StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
                StartCoroutine(DelayAction(2f, () =>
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
        else if( m_IsActive )
        {
            // spin count increased
            StartCoroutine(DelayAction(ShowPanelTime, () =>
            {
                HidePanel();
            }));
        }
    }

    /// <summary>
    /// The bonus background sound starts only after the entry panel has gone. After a finish,
    /// BonusUIGroup is disabled once the slot machine has been notified.
    /// </summary>
    void OnPanelHided()
    {
        if(!m_IsActive && !m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Play();
        }
        m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);
        if (m_IsFinish)
        {
            BonusUIGroup.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the timer flag so Update triggers the hide only once.
    /// </summary>
    void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0.0f;

        HidePanel();
    }

    void HideUI()
    {
        FeatureWinValueText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits in scaled game time, then calls the callback; the wait is cut short if this GameObject
    /// is deactivated or destroyed.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
}
