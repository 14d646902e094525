/*
 * Runs the free-games bonus panel for CSlotMachinePharaohsRing, adding a book animation that
 * reveals a random bonus symbol. The public ShowPanel sets the captions from the active and finish
 * flags and slides the panel in. When the panel lands, OnPanelShowed counts up the feature win,
 * holds the chosen symbol on screen, or opens the book. Opening the book shuffles icon indices
 * into RandomIndex. The public Animation* methods then step through that order page by page, each
 * page showing the next icon. The last page shows the chosen symbol, which OnSelectedIcon then
 * applies. Update drives the panel slide and the timers that send the panel out again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBonusGamePharaohsRing : MonoBehaviour {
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
   public GameObject BookAnim;
   public GameObject PageAnim;
   public GameObject FreeGamesText;
   public GameObject FeatureWinText;
   public GameObject MoreFreeGamesText;
   public GameObject SelectedIcon;
   public GameObject FirstPageOpened;
   public GameObject PayLabel_x3;
   public GameObject PayLabel_x4;
   public Sprite PanelSelect;
   public Sprite PanelSelected;
   public Sprite PanelEnd;
   public Image IconImage;
   public Text SpinCountText;
   public Text WinText;
   public Text FeatureWinValueText;
   /// <summary>
   /// Row i shows the pay for reelsCount-i matching symbols times the bet. Rows with no pay stay
   /// hidden.
   /// </summary>
   public List<Text> PayDataValueTexts;
   /// <summary>
   /// The candidate bonus symbols. RandomIndex holds indices into this list, and the page animation
   /// names are built from those indices.
   /// </summary>
   public List<CSymbolPharaohsRing> AllIcons;
   public float MovePanelSpeed = 7.0f;
   public int SpinCount = 10;
   public float BookTimeout = 5.25f;
   public float BookFadeInTime = 1.0f;
   public float BookOpenTime = 0.75f;
   public float BookAnimPageTime = 0.50f;
   public float SelectIconTimeout = 0.3f;
   public float ShowSelectedIconTimeout = 2.0f;
   public float ShowWinTextTimeout = 7.0f;
   public float HideBonusPanelDelay = 4.0f;
   public float DelayBeforeOpenBook = 0.0f; 
   Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
   Vector3 PanelShowPosition = new Vector3(0, 0, 1);
   float MinTransformOffset = 0.0005f;
   ETransType m_TransType;
   int m_SelectedIconIndex = -1;
   /// <summary>
   /// The shuffled icon order for the book reveal. Its last entry is the chosen symbol.
   /// </summary>
   List<int> RandomIndex = new List<int>();
   CSlotMachinePharaohsRing m_SlotMachine;
   bool m_IsNeedOpenBook;
   float m_BookTime;
   bool m_IsNeedSelectIcon;
   float m_SelectIconTime;
   bool m_IsNeedShowSelectedIcon;
   float m_ShowSelectedIconTime;
   bool m_IsNeedShowWinText;
   float m_ShowWinTextTime;
   bool m_IsActive;
   bool m_IsFinish;
   AudioSource m_Audio;
   int m_TotalWinSum;
   /// <summary>
   /// Position in RandomIndex of the page that is currently playing.
   /// </summary>
   int m_PlayingIconIndex;
   public AudioClip MovePanel;
   public AudioClip Book;
   public AudioClip Page;
   public AudioClip Finish;
   public AudioClip SelectedIcons;
   public AudioClip Flash;

   //-------------------------------------------
   public void Init (CSlotMachinePharaohsRing _SlotMachine)
   {
      m_SlotMachine = _SlotMachine;

      m_TransType = ETransType.PTT_INACTIVE;
      m_Audio = GetComponent<AudioSource>();
   }

   //-------------------------------------------
   public void ShowPanel (bool _IsActive, bool _IsFinish)
   {
      m_IsActive = _IsActive;
      m_IsFinish = _IsFinish;

      // With the order cleared, SetSelectedIcon shows nothing until OpenBook builds a new one.
      RandomIndex.Clear();
      m_PlayingIconIndex = 0;

      BonusBackgroundGroup.SetActive(true);
      BonusUIGroup.SetActive(true);

      HideUI();

      // The HUD icon is shown only when _IsActive is set, meaning a symbol has already been
      // chosen.
      IconImage            .gameObject.SetActive(m_IsActive);

      FreeGamesText        .SetActive(!m_IsFinish && !m_IsActive);
      MoreFreeGamesText    .SetActive(!m_IsFinish && m_IsActive);
      FeatureWinText       .SetActive(m_IsFinish);

      SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
      SetWinText(m_SlotMachine.GetWinSum());

      FirstPageOpened.SetActive(false);

      // First entry: the book is shown closed and its start animation is queued after
      // DelayBeforeOpenBook. The reveal itself begins from OnPanelShowed once the panel lands.
      if (!m_IsFinish && !m_IsActive)
      {
        BookAnim.SetActive(true);
        PageAnim.SetActive(false);
        SelectedIcon.SetActive(false);
        SelectedIcon.SetActive(false);

        StartCoroutine(DelayAction(DelayBeforeOpenBook, () =>
        {
          BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart");
        }));
      }
      // At the finish the book and the revealed icon are hidden, so only the win caption remains.
      if (m_IsFinish)
      {
        BookAnim.SetActive(false);
        PageAnim.SetActive(false);
        SelectedIcon.SetActive(false);
        SelectedIcon.SetActive(false);
      }

      ShowPanel();

      if(m_IsActive && m_IsFinish)
          BonusBackgroundGroup.GetComponent<AudioSource>().Stop ();
   }

   //-------------------------------------------
   public void LoadGame ()
   {
      BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

      BonusBackgroundGroup.SetActive(true);
      BonusUIGroup.SetActive(true);

      HideUI();

      ESymbolTypePharaohsRing symbolType = m_SlotMachine.GetBonusIconType();
      // Starts from a random icon and is replaced by the first icon whose type matches the saved
      // bonus type. The random default is kept only if no icon matches.
      CSymbolPharaohsRing symbol = AllIcons[GetRandomBonusIconIndex()];
      foreach (var icon in AllIcons)
      if (icon.GetSymbolType() == symbolType)
      {
         symbol = icon;
         break;
      }

      SelectedIcon.GetComponent<SpriteRenderer>().sprite = symbol.GetBonusIconOnReeel();
      IconImage.sprite = symbol.GetBonusIconOnHUD();
      IconImage.gameObject.SetActive(true);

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
   public int GetRandomBonusIconIndex ()
   {
      // Integer Random.Range excludes its upper bound, so with 10 icons this returns 0 to 8.
      return Random.Range(0, AllIcons.Count-1);
   }

   //-------------------------------------------
   void Update ()
   {
      // This timer is set by ShowSelectedIcon. After ShowSelectedIconTimeout seconds, the panel
      // slides out.
      if (m_IsNeedShowSelectedIcon)
      {
         m_ShowSelectedIconTime += Time.deltaTime;
         if (m_ShowSelectedIconTime > ShowSelectedIconTimeout)
            OnShowedSelectedIcon();
      }

      if (m_IsNeedShowWinText)
      {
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

      // Each frame the panel moves a fraction min(speed*dt, 1) of the remaining gap. It snaps to
      // the target once the squared gap is under 0.0005.
      Panel.transform.position = Vector3.Lerp(Panel.transform.position, position, Mathf.Min(
         MovePanelSpeed*Time.deltaTime, 1));

      if (Vector3.SqrMagnitude(Panel.transform.position-position) < MinTransformOffset)
      {
         Panel.transform.position = position;
         if (m_TransType == ETransType.PTT_SHOW) OnPanelShowed();
         else if (m_TransType == ETransType.PTT_HIDE) OnPanelHided();

         m_TransType = ETransType.PTT_INACTIVE;
      }
   }

   //-------------------------------------------
   void ShowPanel ()
   {
      Panel.transform.position = PanelHidePosition;
      Panel.SetActive(true);
      // Sprite precedence: PanelEnd if finished, otherwise PanelSelected when active, otherwise
      // PanelSelect.
      Sprite sprite = PanelSelect;
      if (m_IsActive)
        sprite = PanelSelected;
      if (m_IsFinish)
        sprite = PanelEnd;
      Panel.GetComponent<SpriteRenderer>().sprite = sprite;
      m_TransType = ETransType.PTT_SHOW;

      m_Audio.PlayOneShot(MovePanel);

      if (!m_IsActive)
      {
        BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
        BonusUIGroup        .GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
        BaseUIGroup         .GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

        // SetCurrentReel(true) runs at once, while the panel is still sliding in.
        m_SlotMachine.SetCurrentReel(true);
      }
   }

   //-------------------------------------------
   void HidePanel ()
   {
      HideUI();

      m_TransType = ETransType.PTT_HIDE;

      m_Audio.PlayOneShot(MovePanel);
   }

   //-------------------------------------------
   void OpenBook ()
   {
      m_IsNeedOpenBook = true;
      m_BookTime = 0;

      // The sequence is as long as the icon list.
      int reelsCount = AllIcons.Count;

      //Build randon sequence
      RandomIndex.Clear();
      for (int i = 0; i < reelsCount; i++)
         RandomIndex.Add(i);
      // Each slot is swapped with a random slot anywhere in the list. Swaps only move entries, so
      // the result stays a permutation of 0 to Count-1 with no repeats.
      for (int i = 0; i < reelsCount; i++)
      {
         int random = Random.Range(0, reelsCount);
         int tmpRand = RandomIndex[i];
         RandomIndex[i] = RandomIndex[random];
         RandomIndex[random] = tmpRand;
      }
      // The book lands on the last icon in the shuffled order, and the page sequence ends on it.
      m_SelectedIconIndex = RandomIndex[reelsCount-1];

      m_Audio.PlayOneShot(Flash);
      // Flash plays at once, the book animation half a second later, and the book sound
      // BookFadeInTime after that.
      StartCoroutine(DelayAction(0.5f, () =>
      {
         BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnim");

         StartCoroutine(DelayAction(BookFadeInTime, () =>
         {
            m_Audio.PlayOneShot(Book);
         }));
      }));
   }

   //-------------------------------------------
   void SelectIcon ()
   {
      m_IsNeedSelectIcon = true;
      m_SelectIconTime = 0;
   }

   //-------------------------------------------
   void ShowSelectedIcon ()
   {
      m_IsNeedShowSelectedIcon = true;
      m_ShowSelectedIconTime = 0;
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
      // Same count-up as the win text elsewhere: steps of total/100 every ShowWinTextTimeout/200
      // seconds. For example, a total of 1000 with a timeout of 7 rises by 10 every 0.035 s. The
      // exact total is shown once the count reaches it.
      if (_WinSum >= m_TotalWinSum)
      {
         FeatureWinValueText.text = m_TotalWinSum.ToString();
         return;
      }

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
         // and two seconds later it calls SetCurrentReel(false). Update slides the panel out after
         // ShowWinTextTimeout.
         ShowFeatureWinText();

         StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
               StartCoroutine(DelayAction(2.0f,
                  () => m_SlotMachine.SetCurrentReel(false)));

               BaseUIGroup.SetActive(true);

               BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
               BonusUIGroup        .GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
               BaseUIGroup         .GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");

               if (m_SlotMachine.m_IsTournamentActive)
                  m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
            }));
         return;
      }

      // Retrigger keeps the current symbol and holds the panel for a timeout. A first entry opens
      // the book to choose a symbol.
      if (m_IsActive)
         ShowSelectedIcon();
      else
         OpenBook();
   }

   //-------------------------------------------
   void OnPanelHided ()
   {
      if (!m_IsActive && !m_IsFinish)
        BonusBackgroundGroup.GetComponent<AudioSource>().Play();

      m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);

      if (m_IsFinish)
        BonusUIGroup.SetActive(false);
   }

   //-------------------------------------------
   void OnOpenedBook ()
   {
      m_IsNeedOpenBook = false;
      m_BookTime = 0;

      SelectIcon();
   }

   //-------------------------------------------
   void OnSelectedIcon ()
   {
      m_IsNeedSelectIcon = false;
      m_SelectIconTime = 0;

      // m_SelectedIconIndex is set in OpenBook, so this lookup depends on a book reveal having run
      // first.
      CSymbolPharaohsRing selectedIcon = AllIcons[m_SelectedIconIndex];
      IconImage.sprite = selectedIcon.GetBonusIconOnHUD();
      IconImage.gameObject.SetActive(true);

      int reelsCount = m_SlotMachine.GetReelsCount();
      int count = 0;
      // Row i asks for the pay at reelsCount-i matches, and a negative cost skips the row. For
      // example, with 5 reels and three rows, the rows ask for 5, 4 and 3 matches.
      for (int i = 0; i < PayDataValueTexts.Count; i++)
      {
         int cost = selectedIcon.GetCost(reelsCount-i);
         if (cost < 0) continue;

         PayDataValueTexts[i].text = (cost * m_SlotMachine.GetBet()).ToString();
         PayDataValueTexts[i].gameObject.SetActive(true);

         count++;
      }
      // The pay label follows how many rows got a value. Any count other than 3 or 4 shows neither
      // label.
      PayLabel_x3.SetActive(count == 3);
      PayLabel_x4.SetActive(count == 4);
      if (count == 3)
         BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX3");
      if (count == 4)
         BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX4");

      Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;

      // Stores the chosen type on the slot machine. LoadGame reads it back from there to restore
      // the same symbol.
      m_SlotMachine.SetBonusIconType(selectedIcon.GetSymbolType());

      // Starts the ShowSelectedIconTimeout timer, so the panel slides out once the symbol has been
      // on screen that long.
      ShowSelectedIcon();

      m_Audio.PlayOneShot(SelectedIcons);
   }

   //-------------------------------------------
   void OnShowedSelectedIcon ()
   {
      m_IsNeedShowSelectedIcon = false;
      m_ShowSelectedIconTime = 0;
      HidePanel();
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
      // Clears every pay row and both pay labels, so a new selection shows only the rows it fills.
      foreach (Text text in PayDataValueTexts)
        text.gameObject.SetActive(false);

      FeatureWinValueText.gameObject.SetActive(false);

      PayLabel_x3.SetActive(false);
      PayLabel_x4.SetActive(false);
   }

   //-------------------------------------------
   IEnumerator DelayAction (float _DeltaTime, System.Action _Callback)
   {
      // WaitForSeconds counts scaled time, so every delay here follows Time.timeScale.
      yield return new WaitForSeconds(_DeltaTime);
      _Callback();
   }

   /// <summary>
   /// Public entry point that nothing in this class calls. It starts the page sequence at position
   /// 0 with the fixed first page animation.
   /// </summary>
   public void AnimationOpenBookCompleted ()
   {
      m_PlayingIconIndex = 0;
      PageAnim.SetActive(true);
      PageAnim.GetComponent<Animator>().PlayInFixedTime("OpenPageIcon0");
      m_Audio.PlayOneShot(Page);
   }

   //-------------------------------------------
   public void AnimationOpenPageStart ()
   {
      // Shows the icon at the current position in RandomIndex as a page begins to open.
      SetSelectedIcon();
   }

   //-------------------------------------------
   public void AnimationOpenPageCompleted ()
   {
      FirstPageOpened.SetActive(true);
      // The animation name uses the icon just shown, plus one, and the next start shows the
      // following icon. With 4 icons the pages show R[0], R[1], R[2] and R[3]. The completion
      // after R[3] fails 3 < 3, so OnSelectedIcon applies R[3].
      if (m_PlayingIconIndex < RandomIndex.Count-1)
      {
        int iconIndex = RandomIndex[m_PlayingIconIndex];
        m_Audio.PlayOneShot(Page);
        m_PlayingIconIndex = m_PlayingIconIndex + 1;
        string animName = "OpenPageIcon" + (iconIndex + 1);
        PageAnim.GetComponent<Animator>().PlayInFixedTime(animName);
      }else
      {
        OnSelectedIcon ();
      }
   }

   //-------------------------------------------
   void SetSelectedIcon ()
   {
      // Guards against an order that is empty or shorter than the position, as after ShowPanel
      // clears RandomIndex.
      if (m_PlayingIconIndex < RandomIndex.Count)
      {
        int iconIndex = RandomIndex[m_PlayingIconIndex];

        CSymbolPharaohsRing icon = AllIcons[iconIndex];
        SelectedIcon.GetComponent<SpriteRenderer>().sprite = icon.GetBonusIconOnReeel();
        SelectedIcon.SetActive(true);
      }
   }
}
