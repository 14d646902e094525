/*
 * Shows the free-games bonus overlay: a panel slides down, its texts and sprite are set for the
 * bonus start, extra free games, or the bonus end, animations and sounds play, then it slides back
 * up. Init must run first, because it stores the slot machine and the audio source. Update drives
 * each slide from m_TransType. The arrival handlers chain delayed coroutines that end in
 * HidePanel, and the slot machine is told through OnHidedBonusPanel once the panel is back up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CBonusGameFlamingFruit : MonoBehaviour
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

  public float MovePanelSpeed = 7.0f;
  public int SpinCount = 15;
  public float ShowWinTextTimeout = 7.0f;
  public float HideBonusPanelDelay = 4.0f;

  /// <summary>
  /// The hidden spot is 4.5 units above the shown spot at the same depth.
  /// </summary>
  private Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
  private Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);

  /// <summary>
  /// Compared with a squared distance, so the slide snaps once the panel is within about 0.022
  /// units of its target.
  /// </summary>
  private float MinTransformOffset = 0.0005f;
  private float ShowPanelTime = 3.0f;

  private enum ETransType 
  {
    PTT_INACTIVE,
    PTT_SHOW,
    PTT_HIDE
  };

  /// <summary>
  /// PTT_INACTIVE stops Update from moving the panel; the other two values pick the target
  /// position.
  /// </summary>
  private ETransType m_TransType;
  private CSlotMachineFlamingFruit m_SlotMachine;
  private int m_SelectedIconIndex = -1;
  private bool m_IsNeedShowWinText;
  private float m_ShowWinTextTime;
  private bool m_IsActive;
  private bool m_IsFinish;
  private AudioSource m_Audio;
  private int m_TotalWinSum;

  public void Init(CSlotMachineFlamingFruit _SlotMachine)
  {
    m_SlotMachine = _SlotMachine;
    m_TransType = ETransType.PTT_INACTIVE;
    m_Audio = GetComponent<AudioSource>();
  }

  /// <summary>
  /// Both flags false means the bonus start, _IsActive alone means extra free games, and _IsFinish
  /// means the bonus end. They are stored before the private ShowPanel runs, since it reads them.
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
    AnimObjectBonus.SetActive(!m_IsFinish);

    if(!m_IsActive) {
      AnimObjectBonus.GetComponent<Animator>().PlayInFixedTime("RunAnimBase");
    }

    SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
    SetWinText(m_SlotMachine.GetWinSum());

    ShowPanel();

    if(m_IsActive && m_IsFinish) {
      BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
    }
  }

  /// <summary>
  /// Restores the bonus scene at once, with no panel slide, and switches the base UI straight to
  /// its invisible state.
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

  public void SetSpinCountText(int _SpinCount)
  {
    SpinCountText.text = _SpinCount.ToString();
  }

  public void SetWinText(int _WinSum)
  {
    WinText.text = _WinSum.ToString();
  }

  private void Update() {
    // After ShowWinTextTimeout seconds of the end-of-bonus count-up, the panel is sent up. This
    // runs before the slide step, so the hide begins in the same frame.
    if(m_IsNeedShowWinText) {
      m_ShowWinTextTime += Time.deltaTime;
      if(m_ShowWinTextTime > ShowWinTextTimeout) {
        OnShowedFeatureWinText();
      }
    }

    if(m_TransType != ETransType.PTT_INACTIVE) {
      var TargetPosition = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;

      // Each frame covers a share min(7 × deltaTime, 1) of the remaining gap, about 0.117 at 60
      // fps. The panel slows as it nears the target, and the clamp stops a long frame from
      // overshooting.
      Panel.transform.position = Vector3.Lerp(Panel.transform.position, TargetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

      if(Vector3.SqrMagnitude(Panel.transform.position - TargetPosition) < MinTransformOffset) {
        Panel.transform.position = TargetPosition;
        if(m_TransType == ETransType.PTT_SHOW) {
          OnPanelShowed();
        }
        else if(m_TransType == ETransType.PTT_HIDE) {
          OnPanelHided();
        }

        // Cleared after the arrival handler, which therefore must not set a new transition
        // directly; the handlers here defer HidePanel through coroutines or the Update timer.
        m_TransType = ETransType.PTT_INACTIVE;
      }
    }
  }

  private void ShowPanel()
  {
    // Every slide in starts from the hidden spot, whatever position the panel was left at.
    Panel.transform.position = PanelHidePosition;
    Panel.SetActive(true);

    var Sprite = PanelSelect;
    if(m_IsFinish || m_IsActive) {
      Sprite = PanelEnd;
    }
    Panel.GetComponent<SpriteRenderer>().sprite = Sprite;

    m_TransType = ETransType.PTT_SHOW;
    m_Audio.PlayOneShot(MovePanel);

    // Only the bonus start fades scenes and, 1 s later, runs the bonus animation whose coroutine
    // hides the panel. In the other cases OnPanelShowed schedules the hide.
    if(!m_IsActive) {
      BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
      BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
      BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

      StartCoroutine(DelayAction(1.0f, delegate() {
        StartAnimObjectBonus();
      }));
    }
  }

  private void StartAnimObjectBonus()
  {
    AnimObjectBonus.GetComponent<Animator>().PlayInFixedTime("RunAnim");
    m_Audio.PlayOneShot(RunBonusSound);

    StartCoroutine(DelayAction(6.5f, delegate() {
      HidePanel();
    }));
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
    m_ShowWinTextTime = 0.0f;
    FeatureWinValueText.gameObject.SetActive(true);
    m_TotalWinSum = m_SlotMachine.GetWinSum();
    SetFeatureWinText(0);
  }

  /// <summary>
  /// Counts up in steps of m_TotalWinSum / 100, one every ShowWinTextTimeout / 200 seconds.
  /// Example: total 250 and timeout 7 give 2.5 every 0.035 s, shown as 0, 2, 5, 7 …, ending at
  /// exactly 250 after about 3.5 s. A total of 0 shows "0" at once.
  /// </summary>
  private void SetFeatureWinText(float _WinSum)
  {
    if(_WinSum >= m_TotalWinSum) {
      FeatureWinValueText.text = m_TotalWinSum.ToString(); 
      return;
    }

    var WinText = ((int)_WinSum).ToString();
    FeatureWinValueText.text = WinText;
    var WinTime = ShowWinTextTimeout / 200.0f;

    StartCoroutine(DelayAction(WinTime, delegate() {
      SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f);
    }));
  }

  private void OnPanelShowed()
  {
    // After HideBonusPanelDelay the bonus scene fades out and the base UI fades in, while the
    // Update timer slides the panel up separately.
    if(m_IsFinish) {
      ShowFeatureWinText();

      StartCoroutine(DelayAction(HideBonusPanelDelay, delegate() {
        BaseUIGroup.SetActive(true);
        BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
        BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");
        if(m_SlotMachine.m_IsTournamentActive) {
          m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
        }
      }));

    }
    else if(m_IsActive) {
      StartCoroutine(DelayAction(ShowPanelTime, delegate() {
        HidePanel();
      }));
    }
  }

  private void OnPanelHided()
  {
    if(!m_IsActive && !m_IsFinish) {
      BonusBackgroundGroup.GetComponent<AudioSource>().Play();
    }

    // Called before the bonus UI is disabled in the end case.
    m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);

    if(m_IsFinish) {
      BonusUIGroup.SetActive(false);
    }
  }

  private void OnShowedFeatureWinText()
  {
    m_IsNeedShowWinText = false;
    m_ShowWinTextTime = 0.0f;
    HidePanel();
  }

  private void HideUI()
  {
    FeatureWinValueText.gameObject.SetActive(false);
  }

  /// <summary>
  /// Waits in scaled time, then runs the callback once.
  /// </summary>
  IEnumerator DelayAction(float _DeltaTime, System.Action _Callback) {

    yield return new WaitForSeconds(_DeltaTime);

    _Callback();
  }
}
