/*
 * Runs the free-games bonus screens of the slot machine: a panel slides in from above, then either
 * a book animation picks a random bonus symbol, a retrigger shows the symbol already chosen, or
 * the final feature win counts up. ShowPanel picks one of these three modes from its two flags.
 * Update moves the panel and runs the countdowns that end each mode, and the public Animation*
 * methods advance the book's page sequence one page at a time. When the panel has slid out,
 * control goes back to the slot machine through OnHidedBonusPanel, passing the same two flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CBonusGameRedLady : MonoBehaviour
{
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

    public Sprite PanelSelect;
    public Sprite PanelSelected;
    public Sprite PanelEnd;
    public Image IconImage;
    public Text SpinCountText;
    public Text WinText;
    public Text FeatureWinValueText;
    public List<Text> PayDataValueTexts;
    public List<CSymbolRedLady> AllIcons;

    /// <summary>
    /// Position in RandomIndex of the page now being animated; it is reset to 0 only when a finish
    /// panel is shown.
    /// </summary>
    private int m_PlayingIconIndex;

    public AudioClip MovePanel;
    public AudioClip Book;
    public AudioClip Page;
    public AudioClip Finish;
    public AudioClip SelectedIcons;
    public AudioClip BonusBgStart;
    public AudioClip PageSelected;

    private enum ETransType
    {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    };
    private ETransType m_TransType;

    public float MovePanelSpeed = 7;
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
    /// Shuffled list of AllIcons indexes; its first entries are the pages the book flips through,
    /// and its last entry is the symbol that gets chosen.
    /// </summary>
    private List<int> RandomIndex = new List<int>();

    /// <summary>
    /// Panel slides between these world positions; it starts off screen at y = 4.5 and comes to
    /// rest at y = 0.
    /// </summary>
    private Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
    private Vector3 PanelShowPosition = new Vector3(0, 0, 1);
    /// <summary>
    /// Compared against a squared distance, so the panel snaps into place once it is within about
    /// 0.022 units.
    /// </summary>
    private float MinTransformOffset = 0.0005f;

    private CSlotMachineRedLady m_SlotMachine;

    private bool m_IsNeedOpenBook;
    private float m_BookTime;

    private bool m_IsNeedSelectIcon;
    private float m_SelectIconTime;
    private int m_SelectedIconIndex = -1;

    private bool m_IsNeedShowSelectedIcon;
    private float m_ShowSelectedIconTime;

    private bool m_IsNeedShowWinText;
    private float m_ShowWinTextTime;

    private bool m_IsActive;
    private bool m_IsFinish;

    private AudioSource m_Audio;

    private int m_TotalWinSum;

    public void Init(CSlotMachineRedLady _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// With both flags false this starts the bonus, with only _IsActive true it is a retrigger, and
    /// with _IsFinish true it ends the feature.
    /// </summary>
    public void ShowPanel(bool _IsActive, bool _IsFinish)
    {
        RandomIndex.Clear();

        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);
        HideUI();

        // The book is shown only for the first entry into the bonus, when no symbol has been
        // chosen yet.
        BookAnim.SetActive(!m_IsFinish && !_IsActive);

        SelectedIcon.SetActive(!m_IsFinish);
        IconImage.gameObject.SetActive(m_IsActive);
        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        FeatureWinText.SetActive(m_IsFinish);

        // On finish the selected sprite is cleared and the page cursor is reset, so the next bonus
        // starts from its first page.
        if (m_IsFinish)
        {
            BookAnim.SetActive(false);
            SelectedIcon.SetActive(false);
            SelectedIcon.GetComponent<SpriteRenderer>().sprite = null;
            m_PlayingIconIndex = 0;
        }

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        ShowPanel();

        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Rebuilds the bonus screen directly, with no panel slide, using the bonus symbol type already
    /// stored on the slot machine.
    /// </summary>
    public void LoadGame()
    {
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");
        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);
        HideUI();

        ESymbolTypeRedLady symbolType = m_SlotMachine.GetBonusIconType();
        // A random icon is the fallback if no symbol matches the stored type; it is drawn even
        // when a match is found later.
        CSymbolRedLady symbolFind = AllIcons[GetRandomBonusIconIndex()];
        foreach (CSymbolRedLady symbol in AllIcons)
        {
            if (symbol.GetSymbolType() == symbolType)
            {
                symbolFind = symbol;
                break;
            }
        }
        SelectedIcon.GetComponent<SpriteRenderer>().sprite = symbolFind.GetBonusIconOnReeel();
        IconImage.sprite = symbolFind.GetBonusIconOnHUD();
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

    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so the result runs from 0 to Count -
    /// 2; with 9 icons it is 0..7.
    /// </summary>
    public int GetRandomBonusIconIndex()
    {
        return Random.Range(0, AllIcons.Count - 1);
    }

    private void Update()
    {
        // The two countdowns run before the early return below, so they keep ticking while the
        // panel is at rest.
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

        Vector3 PositionNeeded = (m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition);
        // Each frame moves a fraction of the remaining distance, capped at 1 so a long frame
        // cannot overshoot; at 60 fps with speed 7 that is about 0.117 of the gap.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, PositionNeeded, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1f));
        // Snapping and switching to PTT_INACTIVE means OnPanelShowed or OnPanelHided runs exactly
        // once per slide.
        if (Vector3.SqrMagnitude(Panel.transform.position - PositionNeeded) < MinTransformOffset)
        {
            Panel.transform.position = PositionNeeded;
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

    private void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
        Sprite spriteNeeded = PanelSelect;
        // Finish is checked last, so PanelEnd wins when both flags are set.
        if (m_IsActive)
        {
            spriteNeeded = PanelSelected;
        }
        if (m_IsFinish)
        {
            spriteNeeded = PanelEnd;
        }
        Panel.GetComponent<SpriteRenderer>().sprite = spriteNeeded;
        m_TransType = ETransType.PTT_SHOW;
        m_Audio.PlayOneShot(MovePanel);
        BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart");
        // The fade from the base UI to the bonus UI happens only on the first entry, because a
        // retrigger or finish is already on the bonus screen.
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
    /// The shuffle swaps each position with a random position in the whole list; the chosen symbol
    /// is whatever lands in the last slot.
    /// </summary>
    private void OpenBook()
    {
        m_IsNeedOpenBook = true;
        m_BookTime = 0;

        int IconsCount = AllIcons.Count;
        RandomIndex.Clear();

        for (int i = 0; i < IconsCount; ++i)
        {
            RandomIndex.Add(i);
        }

        for (int i = 0; i < IconsCount; ++i)
        {
            int offset = Random.Range(0, IconsCount);
            int Value = RandomIndex[i];
            RandomIndex[i] = RandomIndex[offset];
            RandomIndex[offset] = Value;
        }

        m_SelectedIconIndex = RandomIndex[IconsCount - 1];

        // The first page is started after half a second, once the panel has settled.
        StartCoroutine(DelayAction(0.5f, () =>
        {
            AnimOpenFirstIcon();
        }));
    }

    private void SelectIcon()
    {
        m_IsNeedSelectIcon = true;
        m_SelectIconTime = 0;
    }

    private void ShowSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = true;
        m_ShowSelectedIconTime = 0;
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
    /// Counts up by a hundredth of the total every ShowWinTextTimeout/200 seconds, so it reaches
    /// the total in about half the timeout. Example: total 500 with a 7 s timeout gives steps of 5
    /// every 0.035 s, about 3.5 s in all. A total of 0 is shown at once.
    /// </summary>
    private void SetFeatureWinText(float _WinSum)
    {
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
        }
        else
        {
            // Shown as a whole number, although the running value is a float.
            string TotalWinSumString = ((int)_WinSum).ToString();
            FeatureWinValueText.text = TotalWinSumString;
            float IterationDelta = ShowWinTextTimeout / 200;
            StartCoroutine(DelayAction(IterationDelta, () =>
            {
                SetFeatureWinText(_WinSum + m_TotalWinSum / 100f);
            }));
        }
    }

    /// <summary>
    /// Called once the slide-in has finished; it starts the work for the current mode.
    /// </summary>
    private void OnPanelShowed()
    {
        if (m_IsFinish)
        {
            ShowFeatureWinText();
            // The bonus visuals fade out after HideBonusPanelDelay, and the reel switches back 2 s
            // after that. Separately, Update hides the panel when ShowWinTextTimeout runs out.
            StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
                StartCoroutine(DelayAction(2, () =>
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
        else if (m_IsActive)
        {
            ShowSelectedIcon();
        }
        else
        {
            OpenBook();
        }
    }

    private void OnPanelHided()
    {
        // The bonus background music is started here only on the first entry; LoadGame starts it
        // on its own.
        if ((!m_IsActive) && (!m_IsFinish))
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Play();
        }
        // The slot machine is notified before BonusUIGroup is disabled.
        m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);
        if (m_IsFinish)
        {
            BonusUIGroup.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the chosen symbol on the panel and the HUD and stores its type on the slot machine;
    /// ShowSelectedIcon then keeps it on screen before the panel hides.
    /// </summary>
    private void OnSelectedIcon()
    {
        m_IsNeedSelectIcon = false;
        m_SelectIconTime = 0;

        // m_SelectedIconIndex was set by OpenBook to the last entry of RandomIndex.
        CSymbolRedLady symbol = AllIcons[m_SelectedIconIndex];
        SelectedIcon.GetComponent<SpriteRenderer>().sprite = symbol.GetBonusIconOnReeel();
        IconImage.sprite = symbol.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);
        Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;
        m_SlotMachine.SetBonusIconType(symbol.GetSymbolType());

        ShowSelectedIcon();
        m_Audio.PlayOneShot(SelectedIcons);
    }

    private void OnShowedSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = false;
        m_ShowSelectedIconTime = 0;

        HidePanel();
    }

    private void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0;

        HidePanel();
    }

    private void HideUI()
    {
        foreach (Text text in PayDataValueTexts)
        {
            text.gameObject.SetActive(false);
        }

        FeatureWinValueText.gameObject.SetActive(false);
        PayLabel_x3.SetActive(false);
        PayLabel_x4.SetActive(false);
    }

    /// <summary>
    /// Runs _Callback once, after _DeltaTime seconds of scaled time.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Animation names are 1-based: index 0 plays "AnimShowIcon1". Incrementing the cursor points
    /// it at the second shuffled page.
    /// </summary>
    private void AnimOpenFirstIcon()
    {
        m_Audio.PlayOneShot(BonusBgStart);
        BookAnim.GetComponent<Animator>().speed = 1;
        int IconIndex = RandomIndex[0];
        string Anim = "AnimShowIcon" + (IconIndex + 1);
        BookAnim.GetComponent<Animator>().PlayInFixedTime(Anim);
        m_PlayingIconIndex++;
    }

    /// <summary>
    /// Shows the reel sprite of the page at the current cursor.
    /// </summary>
    public void AnimationOpenIconStart()
    {
        SetCurrentShowedIcon();
    }

    /// <summary>
    /// Plays the page loop for the first shuffled icon.
    /// </summary>
    public void AnimationFirstCompleted()
    {
        int IconIndex = RandomIndex[0];
        string Anim = "AnimIcon" + (IconIndex + 1);
        BookAnim.GetComponent<Animator>().PlayInFixedTime(Anim);
    }

    /// <summary>
    /// Plays each following page until the cursor reaches the last slot, then selects that symbol.
    /// With 9 icons, pages 1 to 7 play, and the page at 7 runs at double speed and puts the chosen
    /// symbol on the HUD early. The next call, at cursor 8, goes to OnSelectedIcon.
    /// </summary>
    public void AnimationOpenIconCompleted()
    {
        int IconIndex = RandomIndex[m_PlayingIconIndex];
        if (m_PlayingIconIndex < RandomIndex.Count - 1)
        {
            if (m_PlayingIconIndex == RandomIndex.Count - 2)
            {
                BookAnim.GetComponent<Animator>().speed = 2;
                m_Audio.PlayOneShot(PageSelected);
                Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;
                CSymbolRedLady symbol = AllIcons[m_SelectedIconIndex];
                IconImage.sprite = symbol.GetBonusIconOnHUD();
                IconImage.gameObject.SetActive(true);
            }
            else
            {
                BookAnim.GetComponent<Animator>().speed = 1;
            }
            string Anim = "AnimIcon" + (IconIndex + 1);
            BookAnim.GetComponent<Animator>().PlayInFixedTime(Anim);
            m_PlayingIconIndex++;
        }
        else
        {
            OnSelectedIcon();
        }
    }

    private void SetCurrentShowedIcon()
    {
        // Uses the cursor as it stands when called, so it must be called before that page's
        // completion moves the cursor on.
        int IconIndex = RandomIndex[m_PlayingIconIndex];
        CSymbolRedLady symbol = AllIcons[IconIndex];
        SelectedIcon.GetComponent<SpriteRenderer>().sprite = symbol.GetBonusIconOnReeel();
    }
}
