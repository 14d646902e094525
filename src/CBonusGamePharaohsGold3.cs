/*
 * Runs the free-games bonus panel for CSlotMachinePharaohsGold3. The public ShowPanel sets the
 * captions and panel sprite from two flags and starts a slide-in. Update moves the panel a little
 * each frame until it settles, then calls OnPanelShowed or OnPanelHided. The two flags stay in
 * fields for the whole cycle, so every later callback reads the values from the last public
 * ShowPanel call. Timed steps run through the DelayAction coroutine, and the feature-win timer is
 * polled in Update. Init must run first, because it stores the slot machine and the audio source
 * that the other methods use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CBonusGamePharaohsGold3 : MonoBehaviour {
   /// <summary>
   /// Direction of the panel slide. Update leaves the panel alone while this is INACTIVE, and sets
   /// it back to INACTIVE once a slide lands.
   /// </summary>
   enum ETransType
   {
      PTT_INACTIVE = 0,
      PTT_SHOW = 1,
      PTT_HIDE = 2,
   }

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
   public AudioClip MovePanel;
   public AudioClip Finish;
   /// <summary>
   /// Every slide-in starts here and every slide-out ends here. It differs from PanelShowPosition
   /// only by 4.5 units in y.
   /// </summary>
   Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
   Vector3 PanelShowPosition = new Vector3(0, 0, 1);
   /// <summary>
   /// This is compared against the squared distance, so the panel snaps once it is within about
   /// 0.022 units, the square root of 0.0005.
   /// </summary>
   float MinTransformOffset = 0.0005f;
   /// <summary>
   /// Seconds the opening panel stays in place before SetCurrentReel(true) runs and the panel
   /// slides out.
   /// </summary>
   float ShowPanelTime = 3.0f;
   ETransType m_TransType;
   int m_SelectedIconIndex = -1;
   CSlotMachinePharaohsGold3 m_SlotMachine;
   bool m_IsNeedShowWinText;
   float m_ShowWinTextTime;
   bool m_IsActive;
   bool m_IsFinish;
   AudioSource m_Audio;
   /// <summary>
   /// The final figure the feature-win count-up climbs to. It is read once from the slot machine
   /// when the count starts.
   /// </summary>
   int m_TotalWinSum;

   //-------------------------------------------
   public void Init (CSlotMachinePharaohsGold3 _SlotMachine)
   {
      m_SlotMachine = _SlotMachine;

      // No slide at start, so until ShowPanel is called Update only polls the win-text timer.
      m_TransType = ETransType.PTT_INACTIVE;
      m_Audio = GetComponent<AudioSource>();
   }

   //-------------------------------------------
   public void ShowPanel (bool _IsActive, bool _IsFinish)
   {
      // The pair selects the captions. Both false shows FreeGamesText, only _IsActive shows
      // MoreFreeGamesText, and _IsFinish shows FeatureWinText whatever _IsActive is.
      m_IsActive = _IsActive;
      m_IsFinish = _IsFinish;

      BonusBackgroundGroup.SetActive(true);
      BonusUIGroup.SetActive(true);

      // Hides the win value left over from an earlier finish before the panel comes back.
      HideUI();

      FreeGamesText        .SetActive(!m_IsFinish && !m_IsActive);
      MoreFreeGamesText    .SetActive(!m_IsFinish && m_IsActive);

      FreeGamesMultipleText.SetActive(!m_IsFinish);
      FeatureWinText       .SetActive(m_IsFinish);

      SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
      SetWinText(m_SlotMachine.GetWinSum());

      ShowPanel();

      // The bonus background loop is stopped only when both flags are set.
      if (m_IsActive && m_IsFinish)
        BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
   }

   //-------------------------------------------
   public void LoadGame ()
   {
      // Puts the bonus screen straight into its running state, with no panel slide or fades. The
      // base UI jumps to its invisible animation state.
      BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

      BonusBackgroundGroup.SetActive(true);
      BonusUIGroup.SetActive(true);

      HideUI();

      SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
      SetWinText(m_SlotMachine.GetWinSum());

      BonusBackgroundGroup.GetComponent<AudioSource>().Play();
   }

   //-------------------------------------------
   public void SetSpinCountText (int _SpinCount)
   {
      SpinCountText.text = _SpinCount.ToString();
   }

   //-------------------------------------------
   public void SetWinText (int _WinSum)
   {
      WinText.text = _WinSum.ToString();
   }

   //-------------------------------------------
   void Update ()
   {
      if (m_IsNeedShowWinText)
      {
         // The timer starts in ShowFeatureWinText. Once ShowWinTextTimeout seconds pass, the panel
         // slides out.
         m_ShowWinTextTime += Time.deltaTime;
         if (m_ShowWinTextTime > ShowWinTextTimeout)
            OnShowedFeatureWinText();
      }

      if (m_TransType == ETransType.PTT_INACTIVE) return;

      Vector3 position;
      if (m_TransType == ETransType.PTT_SHOW)
         position = PanelShowPosition;
      else
         position = PanelHidePosition;

      // Each frame covers a fixed fraction of the remaining gap, so the slide eases out. At speed
      // 7 and 60 fps that is about 11.7% per frame. Min caps the factor at 1 on long frames, so
      // the panel never passes the target.
      Panel.transform.position = Vector3.Lerp(Panel.transform.position, position, Mathf.Min(
         MovePanelSpeed*Time.deltaTime, 1));

      if (Vector3.SqrMagnitude(Panel.transform.position-position) < MinTransformOffset)
      {
         // Snaps to the exact target so the callback below starts from the final position.
         Panel.transform.position = position;
         if (m_TransType == ETransType.PTT_SHOW) OnPanelShowed();
         else if (m_TransType == ETransType.PTT_HIDE) OnPanelHided();

         m_TransType = ETransType.PTT_INACTIVE;
      }
   }

   //-------------------------------------------
   void ShowPanel ()
   {
      // The panel always starts from the hidden spot, so each show is a full slide-in even if a
      // slide was still running.
      Panel.transform.position = PanelHidePosition;
      Panel.SetActive(true);
      Sprite sprite = PanelSelect;
      // Retrigger and finish both use PanelEnd; only the first entry shows PanelSelect.
      if (m_IsFinish || m_IsActive)
        sprite = PanelEnd;
      Panel.GetComponent<SpriteRenderer>().sprite = sprite;
      m_TransType = ETransType.PTT_SHOW;

      m_Audio.PlayOneShot(MovePanel);

      // When not active, this fades the bonus screen in. After ShowPanelTime it calls
      // SetCurrentReel(true) and sends the panel back out.
      if (!m_IsActive)
      {
        BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
        BonusUIGroup        .GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
        BaseUIGroup         .GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

        StartCoroutine(DelayAction(ShowPanelTime, () =>
        {
          m_SlotMachine.SetCurrentReel(true);

          HidePanel();
        }));
      }
   }

   //-------------------------------------------
   void HidePanel ()
   {
      // Clears the win value as the slide-out begins. OnPanelHided runs when the slide lands.
      HideUI();

      m_TransType = ETransType.PTT_HIDE;

      m_Audio.PlayOneShot(MovePanel);
   }

   //-------------------------------------------
   void ShowFeatureWinText ()
   {
      m_Audio.PlayOneShot(Finish);

      m_IsNeedShowWinText = true;
      m_ShowWinTextTime = 0;
      FeatureWinValueText.gameObject.SetActive(true);

      m_TotalWinSum  = m_SlotMachine.GetWinSum();

      SetFeatureWinText(0);
   }

   //-------------------------------------------
   void SetFeatureWinText (float _WinSum)
   {
      // Once the count reaches the total it shows the exact total, so float steps never leave a
      // wrong final figure.
      if (_WinSum >= m_TotalWinSum)
      {
         FeatureWinValueText.text = m_TotalWinSum.ToString();
         return;
      }

      // The count rises by one hundredth of the total every ShowWinTextTimeout/200 seconds, so it
      // reaches the total in about 100 steps, half the timeout. For example, a total of 500 with a
      // timeout of 7 rises by 5 every 0.035 s and shows 500 after about 3.5 s. The cast truncates
      // fractional steps. A total of 0 is caught by the check above on the first call.
      string winSum = ((int)_WinSum).ToString();
      FeatureWinValueText.text = winSum;

      float _DeltaTime = ShowWinTextTimeout/200f;

      StartCoroutine(DelayAction(_DeltaTime, () => SetFeatureWinText(_WinSum +
         m_TotalWinSum/100f)));
   }

   //-------------------------------------------
   void OnPanelShowed ()
   {
      if (m_IsFinish)
      {
         // Counts the feature win up. After HideBonusPanelDelay it fades back to the base screen,
         // and two seconds after that it calls SetCurrentReel(false). Separately, Update slides
         // the panel out once ShowWinTextTimeout passes.
         ShowFeatureWinText();

         StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
         {
            StartCoroutine(DelayAction(2.0f,
               () => m_SlotMachine.SetCurrentReel(false)));

            BaseUIGroup    .SetActive(true);

            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
            BonusUIGroup        .GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
            BaseUIGroup         .GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");

            // The tournament UI comes back only when the slot machine reports an active
            // tournament.
            if (m_SlotMachine.m_IsTournamentActive)
              m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
         }));
         return;
      }

      // Retrigger: the panel stays for ShowPanelTime seconds, then slides out.
      if (m_IsActive)
      {
         StartCoroutine(DelayAction(ShowPanelTime, () => HidePanel()));
         return;
      }
   }

   //-------------------------------------------
   void OnPanelHided ()
   {
      // The background loop is restarted only after the opening panel; retrigger and finish leave
      // it as it is.
      if (!m_IsActive && !m_IsFinish)
        BonusBackgroundGroup.GetComponent<AudioSource>().Play();

      // Hands control back to the slot machine with the same flags, so it can tell which panel
      // just closed.
      m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);

      // The bonus UI is switched off only at the end of the feature.
      if (m_IsFinish)
        BonusUIGroup.SetActive(false);
    }

   //-------------------------------------------
   void OnShowedFeatureWinText ()
   {
      m_IsNeedShowWinText = false;
      m_ShowWinTextTime = 0;
      HidePanel();
   }

   //-------------------------------------------
   void HideUI ()
   {
      FeatureWinValueText.gameObject.SetActive(false);
   }

   //-------------------------------------------
   IEnumerator DelayAction (float _DeltaTime, System.Action _Callback)
   {
      // WaitForSeconds counts scaled time, so every delay here stretches if Time.timeScale is
      // lowered.
      yield return new WaitForSeconds(_DeltaTime);
      _Callback();
   }
}
