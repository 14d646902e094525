/*
 * Runs the Book of Stars free-game panel: it slides a panel in and out, flips through the bonus
 * icons in a shuffled order to pick the bonus symbol, and counts up the total win when the feature
 * ends. The public ShowPanel sets the mode flags and starts a slide, and Update moves the panel
 * and calls OnPanelShowed or OnPanelHided when it arrives. From there, timers checked in Update,
 * coroutines from DelayAction and the public Animation* methods carry the sequence on. Those
 * methods share RandomIndex, m_PlayingIconIndex and m_SelectedIconIndex, so OpenBook must fill
 * them before any Animation* call. Each slide-out ends by reporting the mode back to the slot
 * machine through OnHidedBonusPanel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class CBonusGameBookOfStars : MonoBehaviour
{
    /// <summary>
    /// Slide state read by Update: PTT_INACTIVE stops all panel movement, and PTT_SHOW or PTT_HIDE
    /// picks the target position.
    /// </summary>
    enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }

// Public variables
    public GameObject BaseBackgroundGroup;
    public GameObject BaseUIGroup;

    public GameObject BonusBackgroundGroup;
    public GameObject BonusUIGroup;

    public GameObject Panel;
    public GameObject BookAnim;
    public GameObject FreeGamesText;
    public GameObject FeatureWinText;
    public GameObject MoreFreeGamesText;
    public GameObject SelectedIcon;
    public GameObject PayLabel_x3;
    public GameObject PayLabel_x4;

    public float MovePanelSpeed = 7.0f;

    public Sprite PanelSelect;
    public Sprite PanelSelected;
    public Sprite PanelEnd;
    public Image IconImage;
    public Text SpinCountText;
    public Text WinText;
    public Text FeatureWinValueText;
    public List<Text> PayDataValueTexts;
        
    public int SpinCount = 10;
    public List<CSymbolBookOfStars> AllIcons = new List<CSymbolBookOfStars>();   
    public float BookTimeout = 5.25f;
    public float BookFadeInTime = 1f;
    public float BookOpenTime = 0.75f;
    public float BookAnimPageTime = 0.5f;

    public float SelectIconTimeout = 0.3f;
    public float ShowSelectedIconTimeout = 2f;
    public float ShowWinTextTimeout = 7.0f;
    public float HideBonusPanelDelay = 4f;

    /// <summary>
    /// Position in RandomIndex of the icon whose animation is playing. AnimOpenFirstIcon and
    /// AnimationOpenIconCompleted advance it, and it is set back to 0 only in the finish branch of
    /// ShowPanel.
    /// </summary>
    private int m_PlayingIconIndex = 0;

    public AudioClip MovePanel;
    public AudioClip Book;
    public AudioClip Page;
    public AudioClip Finish;
    public AudioClip SelectedIcons;
    public AudioClip BonusBgStart;
    public AudioClip PageSelected;

    // Private variables
    List<int> RandomIndex = new List<int>();
    ETransType m_TransType;
    CSlotMachineBookOfStars m_SlotMachine;
    bool m_IsNeedOpenBook;
    float m_BookTime;    
    bool m_IsNeedSelectIcon;
    float m_SelectIconTime;    
    bool m_IsNeedShowSelectedIcon;
    float m_ShowSelectedIconTime;
    bool m_IsNeedShowWinText;
    float m_ShowWinTextTime;
    int m_SelectedIconIndex = -1;
    /// <summary>
    /// The panel waits off screen at y 4.5 and slides down to y 0 to show.
    /// </summary>
    Vector3 PanelHidePosition = new Vector3(0f, 4.5f, 1f);
    Vector3 PanelShowPosition = new Vector3(0f, 0f, 1f);
    /// <summary>
    /// Compared with the squared distance, so the panel snaps to its target once it is within about
    /// 0.022 units (the square root of 0.0005).
    /// </summary>
    float MinTransformOffset = 0.0005f;
    bool m_IsActive = false;
    bool m_IsFinish = false;
    private AudioSource m_Audio;

    public void Init(CSlotMachineBookOfStars _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

    //---------------------------------------       
    public void ShowPanel(bool _IsActive, bool _IsFinish)
    {
        // The flags give three modes: (false, false) is the first trigger, which opens the book to
        // pick an icon; (true, false) adds spins to a running bonus with the icon already chosen;
        // and _IsFinish shows the feature win.
        RandomIndex.Clear();
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        BookAnim.SetActive(!m_IsFinish && !_IsActive);
        SelectedIcon.SetActive(!m_IsFinish);
        IconImage.gameObject.SetActive(m_IsActive);
        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        FeatureWinText.SetActive(m_IsFinish);

        // The finish panel hides the book and the chosen icon, and clears the icon sequence index
        // so the next bonus starts its flip-through from the first shuffled icon.
        if (m_IsFinish == true)
        {
            BookAnim.SetActive(false);
            SelectedIcon.SetActive(false);
            SelectedIcon.GetComponent<SpriteRenderer>().sprite = null;
            m_PlayingIconIndex = 0;
        }

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());  
        SetWinText(m_SlotMachine.GetWinSum());

        ShowPanel();

        // The bonus music is stopped only when the bonus ends while it was active; OnPanelHided
        // starts it again on a first trigger.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    //---------------------------------------       
    public void LoadGame()
    {
        // Restores a bonus in progress without the panel: base UI hidden, bonus groups on, and the
        // stored bonus icon shown on the reel and the HUD.
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        ESymbolTypeBookOfStars selectedIconType = m_SlotMachine.GetBonusIconType();
        // A random icon is the fallback, and it is kept only if no icon in AllIcons has the stored
        // symbol type.
        CSymbolBookOfStars selectedIcon = AllIcons[GetRandomBonusIconIndex()];

        foreach (CSymbolBookOfStars icon in AllIcons)
        {
            if (icon.GetSymbolType() == selectedIconType)
            {
                selectedIcon = icon;
                break;
            }
        }

        SelectedIcon.GetComponent<SpriteRenderer>().sprite = selectedIcon.GetBonusIconOnReeel();
        IconImage.sprite = selectedIcon.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        BonusBackgroundGroup.GetComponent<AudioSource>().Play();
    }

    //---------------------------------------       
    public void SetSpinCountText(int _SpinCount)
    {
        SpinCountText.text = _SpinCount.ToString();
    }

    //---------------------------------------       
    public void SetWinText(int _WinSum)
    {
        WinText.text = _WinSum.ToString();
    }

    //---------------------------------------       
    public int GetRandomBonusIconIndex()
    {
        // Integer Random.Range excludes its upper bound, so this returns 0 to Count - 2; with 5
        // icons it gives 0, 1, 2 or 3.
        return UnityEngine.Random.Range(0, AllIcons.Count - 1);
    }

    #region Unity functions
    void Update()
    {
        // Both timers run before the inactive check below, so they keep counting while the panel
        // is not moving.
        if (m_IsNeedShowSelectedIcon)
        {
            m_ShowSelectedIconTime += Time.deltaTime;

            if (m_ShowSelectedIconTime > ShowSelectedIconTimeout)
            {
                OnShowedSelectedIcon();
            }
        }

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

        // Each frame covers a fraction of the remaining gap, capped at all of it. At speed 7 and
        // 60 fps that is about 0.117, so the panel slows as it nears the target.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, TargetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1f));

        // The callbacks run before the state is set to inactive, so a new slide started directly
        // inside them would be cleared; here they only start timers and coroutines.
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

            m_TransType = ETransType.PTT_INACTIVE;
        }
    }
    #endregion    

    #region Private methods
    void ShowPanel()
    {
        // The panel is always placed at the hidden position first, so every show slides in from
        // the top.
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);

        // The finish sprite overrides the selected one, and the select sprite is used only on a
        // first trigger.
        Sprite panelSprite = PanelSelect;

        if (m_IsActive)
        {
            panelSprite = PanelSelected;
        }

        if (m_IsFinish)
        {
            panelSprite = PanelEnd;
        }

        Panel.GetComponent<SpriteRenderer>().sprite = panelSprite;
        m_TransType = ETransType.PTT_SHOW;

        m_Audio.PlayOneShot(MovePanel);
        StartCoroutine(DelayAction(0.15f, () => { }));
        // The book start animation is queued 0.45 s after the slide begins, in every mode.
        StartCoroutine(DelayAction(0.45f, () => { BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart"); }));

        // Fades from the base UI into the bonus look and switches the reel set, only when entering
        // the bonus for the first time.
        if (!m_IsActive)
        {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");
            m_SlotMachine.SetCurrentReel(true);
        }
    }

    void HidePanel()
    {
        HideUI();
        // Value texts and pay labels are hidden before the slide-out starts.
        m_TransType = ETransType.PTT_HIDE;

        m_Audio.PlayOneShot(MovePanel);
    }

    void OpenBook()
    {
        m_IsNeedOpenBook = true;
        m_BookTime = 0f;

        int iconCount = AllIcons.Count;
        // RandomIndex becomes the order in which icons are shown: it is filled with 0 to count - 1
        // and then shuffled.
        RandomIndex.Clear();

        for (int i = 0; i < iconCount; i++)
        {
            RandomIndex.Add(i);
        }

        // Each position swaps with a random position anywhere in the list; the upper bound is
        // exclusive, so randomelem stays in range.
        for (int i = 0; i < iconCount; i++)
        {
            int randomelem = UnityEngine.Random.Range(0, iconCount);
            int j = RandomIndex[i];
            RandomIndex[i] = RandomIndex[randomelem];
            RandomIndex[randomelem] = j;
        }

        // The last shuffled entry is the icon the bonus lands on. For example, with order [2, 0,
        // 3, 1] icon 1 is selected.
        m_SelectedIconIndex = RandomIndex[iconCount - 1];

        // AnimOpenFirstIcon starts the flip-through half a second after the panel has arrived.
        StartCoroutine(DelayAction(0.5f, () => { AnimOpenFirstIcon(); }));
    }

    void SelectIcon()
    {
        m_IsNeedSelectIcon = true;
        m_SelectIconTime = 0f;
    }

    void ShowSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = true;
        m_ShowSelectedIconTime = 0f;
    }

    void ShowFeatureWinText()
    {
        m_Audio.PlayOneShot(Finish);

        m_IsNeedShowWinText = true;
        m_ShowWinTextTime = 0f;

        FeatureWinValueText.gameObject.SetActive(true);

        // The total is saved once, so the count-up below aims at a fixed value even if the win sum
        // changes during it.
        m_TotalWinSum = m_SlotMachine.GetWinSum();

        SetFeatureWinText(0f);
    }

    int m_TotalWinSum;
    void SetFeatureWinText(float _WinSum)
    {
        // This ends the count-up and shows the exact total. A total of 0 ends it on the first
        // call; for 250 the values shown run 0, 2, 5, 7, 10 and so on until the sum reaches 250.
        if(_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }

        string _SetWinText = ((int)_WinSum).ToString();

        FeatureWinValueText.text = _SetWinText;

        // Takes 100 steps of total/100 each, spaced ShowWinTextTimeout/200 apart (0.035 s at the
        // default 7 s), so the count finishes in about half the win-text time.
        float _DeltaValue = ShowWinTextTimeout / 200f;

        StartCoroutine(DelayAction(_DeltaValue, () => SetFeatureWinText(_WinSum + ((float)m_TotalWinSum / 100f))));
    }

    void OnPanelShowed()
    {
        if (m_IsFinish == true)
        {
            ShowFeatureWinText();
            // After HideBonusPanelDelay (4 s) the bonus look fades back to the base UI and the
            // reels switch back 2 s later, while the 7 s win-text timer slides the panel out on
            // its own.
            StartCoroutine(DelayAction(HideBonusPanelDelay, () => 
            {
                StartCoroutine(DelayAction(2, () => m_SlotMachine.SetCurrentReel(false)));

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
                ShowSelectedIcon();
            }
            else
            {
                OpenBook();
            }
        }
    }

    void OnPanelHided()
    {
        // Bonus music starts only after the first-trigger panel leaves, not after a retrigger or
        // the finish panel.
        if (!m_IsActive && !m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Play();
        }

        // The slot machine is told which panel closed, through the same two flags ShowPanel
        // received.
        m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);

        if (m_IsFinish)
        {
            BonusUIGroup.SetActive(false);
        }
    }

    void OnSelectedIcon()
    {
        m_IsNeedSelectIcon = false;
        m_SelectIconTime = 0f;

        // Commits the shuffled choice: reel sprite, HUD icon and panel sprite are updated, and the
        // symbol type is stored in the slot machine, where LoadGame reads it back.
        CSymbolBookOfStars selectedIcon = AllIcons[m_SelectedIconIndex];
        SelectedIcon.GetComponent<SpriteRenderer>().sprite = selectedIcon.GetBonusIconOnReeel();        
        IconImage.sprite = selectedIcon.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);

        Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;

        m_SlotMachine.SetBonusIconType(selectedIcon.GetSymbolType());

        // Starts the ShowSelectedIconTimeout countdown in Update, after which the panel slides
        // out.
        ShowSelectedIcon();

        m_Audio.PlayOneShot(SelectedIcons);
    }

    void OnShowedSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = false;
        m_ShowSelectedIconTime = 0f;

        HidePanel();
    }

    void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0f;

        HidePanel();
    }

    void HideUI()
    {
        foreach (Text payDataValueText in PayDataValueTexts)
        {
            payDataValueText.gameObject.SetActive(false);
        }

        FeatureWinValueText.gameObject.SetActive(false);

        PayLabel_x3.SetActive(false);
        PayLabel_x4.SetActive(false);
    }

    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    #endregion

    #region Animation Functions
    void AnimOpenFirstIcon()
    {
        // Plays the first shuffled icon and moves m_PlayingIconIndex to 1, so the completion
        // handler continues from the second entry.
        m_Audio.PlayOneShot(BonusBgStart);
        BookAnim.GetComponent<Animator>().speed = 1;

        // Animator state names count from 1, so shuffled icon 2 plays AnimShowIcon3.
        int index = RandomIndex[0];
        string stateAnim = "AnimShowIcon" + (index + 1);
        BookAnim.GetComponent<Animator>().PlayInFixedTime(stateAnim);
        m_PlayingIconIndex++;
    }

    public void AnimationOpenIconStart()
    {
        // Shows on the reel sprite the icon at the current sequence position.
        SetCurrentShowedIcon();
    }

    public void AnimationFirstCompleted()
    {
        // Plays the first icon's AnimIcon state after its AnimShowIcon state.
        int index = RandomIndex[0];
        string stateAnim = "AnimIcon" + (index + 1);
        BookAnim.GetComponent<Animator>().PlayInFixedTime(stateAnim);
    }

    public void AnimationOpenIconCompleted()
    {
        // Trace with order [2, 0, 3, 1]: at position 1 it plays AnimIcon1; at position 2, which is
        // count - 2, it doubles the speed, shows the selected icon and plays AnimIcon4; at
        // position 3 it calls OnSelectedIcon.
        int index = RandomIndex[m_PlayingIconIndex];

        if (m_PlayingIconIndex < RandomIndex.Count - 1)
        {
            // The second-to-last step doubles the animator speed and already shows the selected
            // icon in the HUD and the panel sprite.
            if(m_PlayingIconIndex == RandomIndex.Count - 2)
            {
                BookAnim.GetComponent<Animator>().speed = 2;

                m_Audio.PlayOneShot(PageSelected);

                Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;

                CSymbolBookOfStars selectedIcon = AllIcons[m_SelectedIconIndex];
                IconImage.sprite = selectedIcon.GetBonusIconOnHUD();
                IconImage.gameObject.SetActive(true);
            }
            else
            {
                BookAnim.GetComponent<Animator>().speed = 1;
            }

            string stateAnim = "AnimIcon" + (index + 1);
            BookAnim.GetComponent<Animator>().PlayInFixedTime(stateAnim);
            m_PlayingIconIndex++;
        }
        else
        {
            // The sequence ends here and the selection is committed.
            OnSelectedIcon();
        }
    }

    void SetCurrentShowedIcon()
    {
        // The sequence position picks the icon through the shuffled order, not directly from
        // AllIcons.
        int index = RandomIndex[m_PlayingIconIndex];
        CSymbolBookOfStars symbol = AllIcons[index];
        SelectedIcon.GetComponent<SpriteRenderer>().sprite = symbol.GetBonusIconOnReeel();
    }
    #endregion
}
