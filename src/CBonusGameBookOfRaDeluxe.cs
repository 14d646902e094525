/*
 * Runs the slot game's free-games panel in three modes, set by ShowPanel's two flags: the start of
 * free games, where a book animation flips pages to pick a random bonus icon; a retrigger, where
 * the chosen icon is shown briefly; and the finish, where the feature win counts up before the
 * base UI fades back in. Init must run first because it stores the slot machine and audio source
 * that every later step uses. Update drives the panel's slide and two timers, and the panel's
 * arrival calls OnPanelShowed or OnPanelHided. The page sequence advances through the public
 * AnimationOpen* methods, and OnPanelHided hands control back through OnHidedBonusPanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBonusGameBookOfRaDeluxe : MonoBehaviour
{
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
    public GameObject PayLabel_x3;
    public GameObject PayLabel_x4;

    public Sprite PanelSelect;
    public Sprite PanelSelected;
    public Sprite PanelEnd;


    public float MovePanelSpeed = 7f;
    public int SpinCount = 10;

    public float BookTimeout = 5.25f;
    public float BookFadeInTime = 1f;
    public float BookOpenTime = 0.75f;
    public float BookAnimPageTime = 0.5f;
    public float SelectIconTimeout = 0.3f;
    public float ShowSelectedIconTimeout = 2f;
    public float ShowWinTextTimeout = 7f;
    public float HideBonusPanelDelay = 4f;

    /// <summary>
    /// World positions for the panel slide, which goes down from y 4.5 off screen to y 0.
    /// </summary>
    private Vector3 PanelHidePosition = new Vector3(0f, 4.5f, 1f);
    private Vector3 PanelShowPosition = new Vector3(0f, 0f, 1f);
    /// <summary>
    /// Compared against the squared distance, so the panel snaps once it is within about 0.022
    /// units of its target.
    /// </summary>
    private float MinTransformOffset = 0.0005f;

    private enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }

    private ETransType m_TransType;
    private CSlotMachineBookOfRaDeluxe m_SlotMachine;

    private bool m_IsNeedOpenBook;
    private float m_BookTime;
    private bool m_IsNeedSelectIcon;
    private float m_SelectIconTime;
    private bool m_IsNeedShowSelectedIcon;
    private float m_ShowSelectedIconTime;
    private bool m_IsNeedShowWinText;
    private float m_ShowWinTextTime;
    private bool m_IsActive;
    private bool m_IsFinish;
    private AudioSource m_Audio;

    public Image IconImage;
    public Text SpinCountText;
    public Text WinText;
    public Text FeatureWinValueText;
    public List<Text> PayDataValueTexts;
    public List<CSymbolBookOfRaDeluxe> AllIcons;
    public AudioClip MovePanel;
    public AudioClip Book;
    public AudioClip Page;
    public AudioClip Finish;
    public AudioClip SelectedIcons;
    public AudioClip Flash;

    int m_TotalWinSum;
    int m_PlayingIconIndex;

    /// <summary>
    /// Stays -1 until OpenBook picks an icon; OnSelectedIcon uses it as an index into AllIcons.
    /// </summary>
    int m_SelectedIconIndex = -1;

    /// <summary>
    /// Shuffled order of AllIcons indices that sets the order in which pages are flipped; its last
    /// entry is the icon that gets picked.
    /// </summary>
    private List<int> RandomIndex = new List<int>();
    
    public void Init(CSlotMachineBookOfRaDeluxe _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;

        m_TransType = ETransType.PTT_INACTIVE;

        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// _IsActive marks a retrigger during free games and _IsFinish marks the end; both false means
    /// free games are starting. The flags are kept for OnPanelShowed and OnPanelHided, which run
    /// once the slide ends.
    /// </summary>
    public void ShowPanel(bool _IsActive, bool _IsFinish)
    {
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        // Clears any previous shuffle so a new page sequence starts from an empty list.
        RandomIndex.Clear();

        m_PlayingIconIndex = 0;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        IconImage.gameObject.SetActive(m_IsActive);

        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        FeatureWinText.SetActive(m_IsFinish);

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        // Only the start mode shows the closed book; the flip itself waits until the panel has
        // arrived and OpenBook runs.
        if (!m_IsFinish && !m_IsActive)
        {
            BookAnim.SetActive(true);
            PageAnim.SetActive(false);
            SelectedIcon.SetActive(false);
            SelectedIcon.SetActive(false);

            BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart");
        }

        if (m_IsFinish)
        {
            BookAnim.SetActive(false);
            PageAnim.SetActive(false);
            SelectedIcon.SetActive(false);
            SelectedIcon.SetActive(false);
        }

        ShowPanel();

        // When both flags are set, the bonus background music is stopped here.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Puts the screen straight into the bonus view without any panel slide, with the icon taken
    /// from the slot machine's current bonus type.
    /// </summary>
    public void LoadGame()
    {
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        ESymbolTypeBookOfRaDeluxe IconType = m_SlotMachine.GetBonusIconType();

        // Random icon used only as a fallback when no entry in AllIcons matches IconType.
        CSymbolBookOfRaDeluxe Icon = AllIcons[GetRandomBonusIconIndex()];

        foreach (var item in AllIcons)
        {
            if (item.GetSymbolType() == IconType)
            {
                Icon = item;

                break;
            }
        }

        SelectedIcon.GetComponent<SpriteRenderer>().sprite = Icon.GetBonusIconOnReeel();

        IconImage.sprite = Icon.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);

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

    public int GetRandomBonusIconIndex()
    {
        return Random.Range(0, AllIcons.Count - 1);
    }

    /// <summary>
    /// The two timers run on every frame, even while the panel is sliding; each one ends by
    /// starting the hide slide.
    /// </summary>
    private void Update()
    {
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

        Vector3 NewPosition = (
            m_TransType == ETransType.PTT_SHOW
            ? PanelShowPosition
            : PanelHidePosition
        );

        // Exponential approach: with speed 7 and a 0.02 s frame, the panel covers 14% of the
        // remaining distance. The factor is capped at 1 so that a long frame cannot overshoot.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, NewPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

        // Lerp never lands exactly on the target, so this threshold ends the slide and fires the
        // arrival callback once.
        if (Vector3.SqrMagnitude(Panel.transform.position - NewPosition) < MinTransformOffset)
        {
            Panel.transform.position = NewPosition;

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

    /// <summary>
    /// Always starts from the hidden position, so each call slides the panel in from above. The
    /// finish sprite takes priority over the selected sprite.
    /// </summary>
    private void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);

        Sprite Sprite = PanelSelect;

        if (m_IsActive)
        {
            Sprite = PanelSelected;
        }

        if (m_IsFinish)
        {
            Sprite = PanelEnd;
        }

        Panel.GetComponent<SpriteRenderer>().sprite = Sprite;

        m_TransType = ETransType.PTT_SHOW;

        m_Audio.PlayOneShot(MovePanel);

        // Fades the bonus background and UI in and the base UI out whenever the panel is not a
        // retrigger panel; on a retrigger the bonus view is already visible.
        if (!m_IsActive)
        {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

            m_SlotMachine.SetCurrentReel(true);
        }
    }

    private void HidePanel()
    {
        HideUI();

        m_TransType = ETransType.PTT_HIDE;

        m_Audio.PlayOneShot(MovePanel);
    }

    /// <summary>
    /// Shuffles the icon order, fixes the outcome as the last shuffled entry, then starts the book
    /// animation after 0.5 s and the book sound BookFadeInTime later.
    /// </summary>
    private void OpenBook()
    {
        m_IsNeedOpenBook = true;
        m_BookTime = 0f;

        int Count = AllIcons.Count;

        RandomIndex.Clear();

        for (int i = 0; i < Count; i++)
        {
            RandomIndex.Add(i);
        }

        // Swaps each slot with a random position anywhere in the list.
        for (int i = 0; i < Count; i++)
        {
            int T = Random.Range(0, Count);

            int Val = RandomIndex[i];

            RandomIndex[i] = RandomIndex[T];
            RandomIndex[T] = Val;
        }

        // The last page flipped in AnimationOpenPageCompleted is this icon, so the final page on
        // screen matches the pick.
        m_SelectedIconIndex = RandomIndex[Count - 1];

        m_Audio.PlayOneShot(Flash);

        StartCoroutine(DelayAction(0.5f, () =>
        {
            BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnim");

            StartCoroutine(DelayAction(BookFadeInTime, () =>
            {
                m_Audio.PlayOneShot(Book);
            }));
        }));
    }

    private void SelectIcon()
    {
        m_IsNeedSelectIcon = true;
        m_SelectIconTime = 0f;
    }

    private void ShowSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = true;
        m_ShowSelectedIconTime = 0f;
    }

    private void ShowFeatureWinText()
    {
        m_Audio.PlayOneShot(Finish);

        m_IsNeedShowWinText = true;
        m_ShowWinTextTime = 0f;

        FeatureWinValueText.gameObject.SetActive(true);

        m_TotalWinSum = m_SlotMachine.GetWinSum();

        SetFeatureWinText(0);
    }

    /// <summary>
    /// Counts up by a hundredth of the total every ShowWinTextTimeout/200 seconds. With a 7 s
    /// timeout, that is 0.035 s per step, so about 3.5 s in all. Overshoot is clamped, and the last
    /// text is always the exact total; a total of 0 shows "0" at once.
    /// </summary>
    private void SetFeatureWinText(float _WinSum)
    {
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();

            return;
        }

        string Text = ((int)_WinSum).ToString();

        FeatureWinValueText.text = Text;

        // m_TotalWinSum / 100f is a float division, so small totals still rise in fractional steps
        // that are truncated for display.
        float Delta = ShowWinTextTimeout / 200f;

        StartCoroutine(DelayAction(Delta, () =>
        {
            SetFeatureWinText(_WinSum + m_TotalWinSum / 100f);
        }));
    }

    /// <summary>
    /// The finish mode starts the count-up, then after HideBonusPanelDelay fades back to the base
    /// UI and switches the reel 2 s later. Separately, the Update timer hides the panel after
    /// ShowWinTextTimeout.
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

            return;
        }

        if (m_IsActive)
        {
            ShowSelectedIcon();
        }
        else
        {
            OpenBook();
        }
    }

    /// <summary>
    /// The bonus music starts only after a start-mode panel leaves; the finish mode turns the bonus
    /// UI off after notifying the slot machine.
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
    /// Restarts the page counter, then plays the first page straight away.
    /// </summary>
    public void AnimationOpenBookCompleted()
    {
        m_PlayingIconIndex = 0;

        PageAnim.SetActive(true);

        AnimationOpenPageCompleted();
    }

    /// <summary>
    /// Each call first shows the icon of the page that just finished, then plays the next page. For
    /// example, with RandomIndex [2,0,1]: the calls play OpenPageIcon3, then OpenPageIcon1, then
    /// OpenPageIcon2, and the fourth call shows icon 1 and goes to OnSelectedIcon.
    /// </summary>
    public void AnimationOpenPageCompleted()
    {
        if (m_PlayingIconIndex != 0)
        {
            int Index = RandomIndex[m_PlayingIconIndex-1];

            CSymbolBookOfRaDeluxe Icon = AllIcons[Index];

            SelectedIcon.GetComponent<SpriteRenderer>().sprite = Icon.GetBonusIconOnReeel();

            SelectedIcon.SetActive(true);
        }

        if (m_PlayingIconIndex < RandomIndex.Count)
        {
            int Index = RandomIndex[m_PlayingIconIndex];

            m_Audio.PlayOneShot(Page);

            // Animation state names are 1-based, so icon index 0 plays "OpenPageIcon1".
            string Name = "OpenPageIcon" + (Index + 1);

            PageAnim.GetComponent<Animator>().PlayInFixedTime(Name);

            m_PlayingIconIndex += 1;
        }
        else
        {
            OnSelectedIcon();
        }
    }

    private void OnOpenedBook()
    {
        m_IsNeedOpenBook = false;
        m_BookTime = 0f;

        SelectIcon();
    }

    /// <summary>
    /// Shows the picked icon on the HUD, fills the pay table, and stores the icon type on the slot
    /// machine.
    /// </summary>
    private void OnSelectedIcon()
    {
        m_IsNeedSelectIcon = false;
        m_SelectIconTime = 0f;

        CSymbolBookOfRaDeluxe Icon = AllIcons[m_SelectedIconIndex];

        IconImage.sprite = Icon.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);

        int ReelsCount = m_SlotMachine.GetReelsCount();

        int X3X4SC = 0;

        // Row i shows the payout for ReelsCount - i matching symbols. With 5 reels and 4 rows,
        // that covers 5, 4, 3 and 2 symbols. A negative cost hides its row.
        for (int i = 0; i < PayDataValueTexts.Count; i++)
        {
            int Cost = Icon.GetCost(ReelsCount - i);

            if (Cost >= 0)
            {
                PayDataValueTexts[i].text = (Cost * m_SlotMachine.GetBet()).ToString();

                PayDataValueTexts[i].gameObject.SetActive(true);

                X3X4SC += 1;
            }
        }

        // The number of rows shown picks the label and its animation; any other count shows
        // neither label.
        PayLabel_x3.SetActive(X3X4SC == 3);
        PayLabel_x4.SetActive(X3X4SC == 4);

        if (X3X4SC == 3)
        {
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX3");
        }

        if (X3X4SC == 4)
        {
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX4");
        }

        Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;

        m_SlotMachine.SetBonusIconType(Icon.GetSymbolType());

        ShowSelectedIcon();

        m_Audio.PlayOneShot(SelectedIcons);
    }

    private void OnShowedSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = false;
        m_ShowSelectedIconTime = 0f;

        HidePanel();
    }

    private void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0f;

        HidePanel();
    }

    /// <summary>
    /// Hides every pay row, the feature win value and both labels, so each panel starts without any
    /// leftover values.
    /// </summary>
    private void HideUI()
    {
        foreach (var item in PayDataValueTexts)
        {
            item.gameObject.SetActive(false);
        }

        FeatureWinValueText.gameObject.SetActive(false);

        PayLabel_x3.SetActive(false);
        PayLabel_x4.SetActive(false);
    }

    /// <summary>
    /// Waits for scaled game time, so the delays stretch or shrink with Time.timeScale; coroutines
    /// started here end if this object is disabled.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback.Invoke();
    }
}
