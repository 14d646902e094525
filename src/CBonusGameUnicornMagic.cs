/*
 * Runs the bonus-game overlay: a panel slides down, announces free games or the final feature win,
 * then slides back up and reports to the slot machine. Public ShowPanel stores two flags, active
 * and finish, that choose the texts, sprite, animations and timing. Update moves the panel and
 * calls OnPanelShowed or OnPanelHided when it arrives. Later steps are chained through DelayAction
 * coroutines. Init must run first, because every later path uses the slot machine and AudioSource
 * it stores.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CBonusGameUnicornMagic : MonoBehaviour
{
    public GameObject	BaseBackgroundGroup;
    public GameObject	BaseUIGroup;
    public GameObject	BonusBackgroundGroup;
    public GameObject	BonusUIGroup;
    public GameObject	Panel;
    public GameObject	FreeGamesText;
    public GameObject	FreeGamesMultipleText;
    public GameObject	FeatureWinText;
    public GameObject   MoreFreeGamesText;

    public Sprite		PanelSelect;
    public Sprite		PanelEnd;

    public Text			SpinCountText;
    public Text			WinText;
    public Text			FeatureWinValueText;

    public float		MovePanelSpeed		= 7f;
    public int          SpinCount           = 15;
    /// <summary>
    /// Seconds the feature win total stays on the panel before it slides away; it also sets the
    /// count-up pace, since each step waits this value divided by 200 (0.035 s at 7).
    /// </summary>
    public float		ShowWinTextTimeout	= 7f; 

    public float        HideBonusPanelDelay = 4f;


    private enum        ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }

    /// <summary>
    /// Every show starts from the hidden position, 4.5 units above the shown one, and every hide
    /// returns there.
    /// </summary>
    private Vector3		PanelHidePosition   = new Vector3(0f, 4.5f, 1f);
    private Vector3		PanelShowPosition   = new Vector3(0f, 0f, 1f);    

    /// <summary>
    /// Compared against squared distance, so the panel snaps once it is within about 0.022 units.
    /// </summary>
    private float	    MinTransformOffset	= 0.0005f;
    private float       ShowPanelTime       = 3f; 

    private ETransType	m_TransType;
    private int         m_SelectedIconIndex = -1;

    private CSlotMachineUnicornMagic	m_SlotMachine;
    private bool		m_IsNeedShowWinText;
    private float		m_ShowWinTextTime;
    private bool        m_IsActive;
    private bool        m_IsFinish;
    private AudioSource					m_Audio;

    public	AudioClip					MovePanel;
    public	AudioClip					Finish;


    public void Init(CSlotMachineUnicornMagic _SlotMachine)
    {
        m_SlotMachine   = _SlotMachine;
        m_TransType     = ETransType.PTT_INACTIVE;        

        m_Audio = GetComponent<AudioSource>();
    }

    

    /// <summary>
    /// Neither flag shows FreeGamesText, active alone shows MoreFreeGamesText, and finish shows
    /// FeatureWinText. The flags are kept in fields because OnPanelShowed and OnPanelHided read
    /// them after the slide.
    /// </summary>
    public void ShowPanel(bool _IsActive, bool _IsFinish)
    {
        m_IsActive          = _IsActive;
        m_IsFinish          = _IsFinish;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);    
        HideUI();
        FreeGamesText.SetActive         (!m_IsFinish && !m_IsActive);
        MoreFreeGamesText.SetActive     (!m_IsFinish &&  m_IsActive);
        FreeGamesMultipleText.SetActive (!m_IsFinish);
        FeatureWinText.SetActive        ( m_IsFinish);       
        
        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        ShowPanel();

        // With both flags set the bonus music stops here; OnPanelHided restarts it only when
        // neither flag is set.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }


    /// <summary>
    /// Enters the bonus view directly, with no sliding panel: base UI jumps to its invisible
    /// animation, bonus groups are enabled, counters are filled and the bonus music starts.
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
        // This timer advances even while the panel is idle, because it runs before the early
        // return below.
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

        Vector3 TargetPosition = (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;
        // Each frame covers a fraction of the remaining gap, capped at 1 so a long frame cannot
        // overshoot. At speed 7 and 0.02 s frames it closes 14% of the gap per frame.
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
            // Cleared after the callbacks, which only start coroutines, so a later HidePanel can
            // still set PTT_HIDE.
            m_TransType = ETransType.PTT_INACTIVE;
        }        
    }

    private void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
        Sprite ResultImage      = PanelSelect;

        // PanelSelect is kept only when neither flag is set.
        if (m_IsFinish || m_IsActive)
        {
            ResultImage = PanelEnd;     
        }

        Panel.GetComponent<SpriteRenderer>().sprite = ResultImage;
        m_TransType = ETransType.PTT_SHOW;        

        m_Audio.PlayOneShot(MovePanel);

        if (!m_IsActive)
        {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

            // When neither flag is set, OnPanelShowed does nothing, so this timer alone ends the
            // start panel: after ShowPanelTime it calls SetCurrentReel(true) and slides the panel
            // up.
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
        m_TransType	= ETransType.PTT_HIDE;        

        m_Audio.PlayOneShot(MovePanel);
    }

    private void ShowFeatureWinText()
    {
        m_Audio.PlayOneShot(Finish);
        
        m_IsNeedShowWinText             = true;
        m_ShowWinTextTime               = 0f;
        FeatureWinValueText.gameObject.SetActive(true);

        // Count-up from 0 in steps of a hundredth of the total. With 500 it shows 0, 5 ... 495,
        // then the exact 500 once the running value reaches it. A total of 0 shows 0 at once.
        m_TotalWinSum					= m_SlotMachine.GetWinSum();        
        SetFeatureWinText(0f);
    }

    private int m_TotalWinSum;
    private void SetFeatureWinText(float _WinSum)
    {
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
        }
        else
        {
            string SumString        = ((int)_WinSum).ToString();
            FeatureWinValueText.text = SumString;
            float DelayTime = ShowWinTextTimeout / 200f;

            StartCoroutine(DelayAction(DelayTime, () =>
            {
                SetFeatureWinText(_WinSum + m_TotalWinSum / 100f );

            }));
        }
    }

    /// <summary>
    /// Finish timeline: the count-up starts, after HideBonusPanelDelay the bonus groups fade out
    /// and base UI fades in, 2 s later SetCurrentReel(false) runs, and at ShowWinTextTimeout Update
    /// slides the panel up. With active alone, the panel hides after ShowPanelTime.
    /// </summary>
    private void OnPanelShowed()
    {
        if (m_IsFinish)
        {          
            ShowFeatureWinText();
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
                {
                    m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
                }
            }));    
        }
        else
        if (m_IsActive)
        {
            StartCoroutine(DelayAction(ShowPanelTime, () =>
            {
                HidePanel();                          

            }));
        }  
    }

    /// <summary>
    /// The slot machine learns which case ended. On finish, the bonus UI group is switched off only
    /// now, after the slide.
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

    /// <summary>
    /// Stops the timer so Update does not call HidePanel again on later frames.
    /// </summary>
    private void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0f;
        HidePanel();
    }


    private void HideUI()
    {        
        FeatureWinValueText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Invokes the callback once after the given seconds of scaled game time, as a coroutine on
    /// this component.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
}
