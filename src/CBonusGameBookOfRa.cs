/*
 * Runs the bonus free-games screen of a slot machine. The owning machine calls Init first, then
 * ShowPanel with two flags that pick one of three runs: first entry, where a book animation flips
 * through shuffled icons and picks the bonus icon; retrigger, where the chosen icon is shown
 * again; or finish, where the total feature win counts up. The panel slides in through Update, and
 * OnPanelShowed picks the next step. Each later step is driven by a flag-and-timer pair in Update
 * or by delayed coroutines, and all of them end in HidePanel. When the panel is back in place,
 * OnPanelHided reports to the slot machine.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBonusGameBookOfRa : MonoBehaviour
{
    public GameObject BaseBackgroundGroup = null;
    public GameObject BaseUIGroup = null;
    public GameObject BonusBackgroundGroup = null;
    public GameObject BonusUIGroup = null;
    public GameObject Panel = null;
    public GameObject BookAnim = null;
    public GameObject FreeGamesText = null;
    public GameObject FeatureWinText = null;
    public GameObject MoreFreeGamesText = null;
    public GameObject SelectedIcon = null;
    public GameObject PayLabel_x3 = null;
    public GameObject PayLabel_x4 = null;
    public Sprite PanelSelect = null;
    public Sprite PanelSelected = null;
    public Sprite PanelEnd = null;
    public Image IconImage = null;
    public Text SpinCountText = null;
    public Text WinText = null;
    public Text FeatureWinValueText = null;
    public List<Text> PayDataValueTexts = null;
    public List<CSymbolBookOfRa> AllIcons = null;
    public AudioClip MovePanel = null;
    public AudioClip Book = null;
    public AudioClip Page = null;
    public AudioClip Finish = null;
    public AudioClip SelectedIcons = null;

    public float MovePanelSpeed = 7.0f;

    public int SpinCount = 10;

    public float BookTimeout = 5.25f;

    public float BookFadeInTime = 1.0f;

    public float BookOpenTime = 0.75f;

    public float BookAnimPageTime = 0.5f;

    public float SelectIconTimeout = 0.3f;

    public float ShowSelectedIconTimeout = 2.0f;

    public float ShowWinTextTimeout = 7.0f;

    public float HideBonusPanelDelay = 4.0f;

    /// <summary>
    /// The panel starts each show from here and slides back here when hidden.
    /// </summary>
    private Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
    private Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Compared with the squared distance, so the panel snaps once it is about 0.022 units from its
    /// target.
    /// </summary>
    private float MinTransformOffset = 0.0005f;
    private ETransType m_TransType;

    private CSlotMachineBookOfRa m_SlotMachine = null;

    private bool m_IsNeedOpenBook = false;
    private float m_BookTime = 0.0f;

    private bool m_IsNeedSelectIcon = false;
    private float m_SelectIconTime = 0.0f;
    /// <summary>
    /// Stays -1 until OpenBook has chosen an icon.
    /// </summary>
    private int m_SelectedIconIndex = -1;

    private bool m_IsNeedShowSelectedIcon = false;
    private float m_ShowSelectedIconTime = 0.0f;

    private bool m_IsNeedShowWinText = false;
    private float m_ShowWinTextTime = 0.0f;

    private bool m_IsActive = false;
    private bool m_IsFinish = false;

    private AudioSource m_Audio = null;
    private int m_TotalWinSum = 0;

    private enum ETransType
    {
        PTT_INACTIVE = 0,
        PTT_SHOW = 1,
        PTT_HIDE = 2,
    }

    public void Init(CSlotMachineBookOfRa _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;

        m_TransType = ETransType.PTT_INACTIVE;

        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// _IsActive marks a retrigger during free games and _IsFinish marks the end of the feature.
    /// With both false, this is the first entry and it starts the book animation.
    /// </summary>
    public void ShowPanel(bool _IsActive, bool _IsFinish)
    {
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        // Clears pay values and labels left over from an earlier run before the new texts are set.
        HideUI();

        IconImage.gameObject.SetActive(m_IsActive);

        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        FeatureWinText.SetActive(m_IsFinish);

        if (!m_IsFinish && !m_IsActive)
        {
            BookAnim.SetActive(true);
            SelectedIcon.SetActive(false);
            PayLabel_x3.SetActive(false);
            PayLabel_x4.SetActive(false);
        }

        if (m_IsFinish)
        {
            BookAnim.SetActive(false);
            SelectedIcon.SetActive(false);
            PayLabel_x3.SetActive(false);
            PayLabel_x4.SetActive(false);
        }

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        ShowPanel();

        // Only when both flags are set, the bonus background music is stopped at once.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Restores the bonus screen directly, with no panel slide. It uses the icon type already
    /// stored on the slot machine.
    /// </summary>
    public void LoadGame()
    {
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        ESymbolTypeBookOfRa SelectedIconType = m_SlotMachine.GetBonusIconType();

        // This random icon is kept only when no icon in AllIcons matches the stored type.
        CSymbolBookOfRa SelectedIcon = AllIcons[GetRandomBonusIconIndex()];

        foreach (CSymbolBookOfRa Icon in AllIcons)
        {
            if (Icon.GetSymbolType() == SelectedIconType)
            {
                SelectedIcon = Icon;
                break;
            }
        }

        // Uses this. because the local SelectedIcon hides the field of the same name.
        this.SelectedIcon.GetComponent<SpriteRenderer>().sprite = SelectedIcon.GetBonusIconOnReeel();

        IconImage.sprite = SelectedIcon.GetBonusIconOnHUD();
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
        // Integer Random.Range leaves out its upper bound, so the result runs from 0 to Count-2.
        // For example, 10 icons give an index from 0 to 8.
        return Random.Range(0, AllIcons.Count - 1);
    }

    /// <summary>
    /// Each flag keeps its own timer running until the timeout passes. The matching On... handler
    /// then clears the flag, so every handler fires once for each start.
    /// </summary>
    void Update()
    {
        if (m_IsNeedOpenBook)
        {
            m_BookTime += Time.deltaTime;
            if (m_BookTime > BookTimeout)
            {
                OnOpenedBook();
            }
        }

        if (m_IsNeedSelectIcon)
        {
            m_SelectIconTime += Time.deltaTime;
            if (m_SelectIconTime > SelectIconTimeout)
            {
                OnSelectedIcon();
            }
        }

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

        Vector3 TargeTransform = (m_TransType == ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;
        // Moves a fixed fraction of the remaining distance each frame, which gives an ease-out. At
        // speed 7 and 60 fps that fraction is about 0.117, capped at 1 for long frames.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, TargeTransform, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));
        if (Vector3.SqrMagnitude(Panel.transform.position - TargeTransform) < MinTransformOffset)
        {
            Panel.transform.position = TargeTransform;

            if (m_TransType == ETransType.PTT_SHOW)
            {
                OnPanelShowed();
            }
            else if (m_TransType == ETransType.PTT_HIDE)
            {
                OnPanelHided();
            }

            // Set back to inactive after the callback, so a show or hide started inside the
            // callback is cleared here.
            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    /// <summary>
    /// The sprite is chosen in order of priority: PanelEnd wins over PanelSelected, which wins over
    /// PanelSelect.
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

        if (!m_IsFinish && !m_IsActive)// if first spin in game
        {
            BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart");
        }

        // Both first entry and finish play the bonus fade-in and switch the slot machine's current
        // reel; a retrigger skips this.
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
    /// Shuffles the icon indices, takes the last one as the result, and schedules one page flip per
    /// icon so that the final page shows the chosen icon.
    /// </summary>
    private void OpenBook()
    {
        m_IsNeedOpenBook = true;
        m_BookTime = 0.0f;

        int IconCount = AllIcons.Count;
        List<int> IndexList = new List<int>();
        for (int IndexItr = 0; IndexItr < IconCount; ++IndexItr)
        {
            IndexList.Add(IndexItr);
        }
        // Each position is swapped with any index in the full range. Random.Range(0, IconCount)
        // gives 0 to IconCount-1.
        for (int IndexItr = 0; IndexItr < IconCount; ++IndexItr)
        {
            int RandomIndex = Random.Range(0, IconCount);
            int Value = IndexList[IndexItr];
            IndexList[IndexItr] = IndexList[RandomIndex];
            IndexList[RandomIndex] = Value;
        }

        m_SelectedIconIndex = IndexList[IconCount - 1];

        BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnim");

        StartCoroutine(DelayAction(BookFadeInTime, () =>
        {
            m_Audio.PlayOneShot(Book);
        }));

        // With the default times, the first page appears at 1.0+0.75+0.5 = 2.25 s and each next
        // page 0.5 s later. For 9 icons, the last page appears at 6.25 s.
        float NextDelay = BookFadeInTime + BookOpenTime + BookAnimPageTime;
        for (int IconIndexItr = 0; IconIndexItr < IconCount; ++IconIndexItr)
        {
            // Declared inside the loop, so each lambda keeps its own icon rather than the last
            // one.
            CSymbolBookOfRa Icon = AllIcons[IndexList[IconIndexItr]];
            StartCoroutine(DelayAction(NextDelay, () =>
            {
                SelectedIcon.gameObject.SetActive(true);
                SelectedIcon.GetComponent<SpriteRenderer>().sprite = Icon.GetBonusIconOnReeel();
                m_Audio.PlayOneShot(Page);
            }));

            NextDelay += BookAnimPageTime;
        }
    }

    private void SelectIcon()
    {
        m_IsNeedSelectIcon = true;
        m_SelectIconTime = 0.0f;
    }

    private void ShowSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = true;
        m_ShowSelectedIconTime = 0.0f;
    }

    private void ShowFeatureWinText()
    {
        m_Audio.PlayOneShot(Finish);

        m_IsNeedShowWinText = true;
        m_ShowWinTextTime = 0.0f;

        FeatureWinValueText.gameObject.SetActive(true);

        // The total is read once here and stays fixed while the count-up runs.
        m_TotalWinSum = m_SlotMachine.GetWinSum();

        SetFeatureWinText(0.0f);
    }

    /// <summary>
    /// Each call shows the floored value and schedules the next call with total/100 added. For
    /// example, a total of 500 with a timeout of 7 s steps by 5 every 0.035 s and reaches 500 after
    /// about 3.5 s. A total of 0 is shown at once.
    /// </summary>
    private void SetFeatureWinText(float _WinSum)
    {
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
        }
        else
        {
            string Text = ((int) _WinSum).ToString();
            FeatureWinValueText.text = Text;

            float TimeOut = (ShowWinTextTimeout / 200);
            StartCoroutine(DelayAction(TimeOut, () =>
            {
                SetFeatureWinText(_WinSum + (m_TotalWinSum / 100.0f));
            }));
        }
    }

    private void OnPanelShowed()
    {
        if (m_IsFinish)
        {
            ShowFeatureWinText();
            StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
                // Switches the reels back 2 s after the fade-out begins, which is
                // HideBonusPanelDelay plus 2 s after the panel arrives.
                StartCoroutine(DelayAction(2.0f, () => m_SlotMachine.SetCurrentReel(false)));

                BaseUIGroup.SetActive(true);
                BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
                BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
                BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");

                if (m_SlotMachine.m_IsTournamentActive == true)
                    m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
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

    /// <summary>
    /// Bonus music starts here only after a first entry; a retrigger and the finish leave it alone.
    /// </summary>
    private void OnPanelHided()
    {
        if (!m_IsActive && !m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Play();
        }

        m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);

        // Turned off after the slot machine is told, so the bonus UI stays active during that
        // call.
        if (m_IsFinish)
        {
            BonusUIGroup.SetActive(false);
        }
    }

    private void OnOpenedBook()
    {
        m_IsNeedOpenBook = false;
        m_BookTime = 0.0f;

        SelectIcon();
    }

    private void OnSelectedIcon()
    {
        m_IsNeedSelectIcon = false;
        m_SelectIconTime = 0.0f;

        CSymbolBookOfRa Icon = AllIcons[m_SelectedIconIndex];

        IconImage.sprite = Icon.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);

        int ReelsCount = m_SlotMachine.GetReelsCount();
        int ActivePayWindows = 0;
        // Text i shows the pay for ReelsCount - i matching symbols, times the bet. A negative cost
        // means that count does not pay, and its text stays hidden. For example, with 5 reels and
        // four texts, a negative cost for 2 leaves 3 texts shown, which selects the x3 label.
        for (int IndexItr = 0; IndexItr < PayDataValueTexts.Count; ++IndexItr)
        {
            int Count = Icon.GetCost(ReelsCount - IndexItr);
            if (Count < 0)
            {
                continue;
            }
            PayDataValueTexts[IndexItr].text = (Count * m_SlotMachine.GetBet()).ToString();
            PayDataValueTexts[IndexItr].gameObject.SetActive(true);

            ++ActivePayWindows;
        }

        PayLabel_x3.SetActive(ActivePayWindows == 3);
        PayLabel_x4.SetActive(ActivePayWindows == 4);

        if (ActivePayWindows == 3)
        {
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX3");
        }

        if (ActivePayWindows == 4)
        {
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX4");
        }

        Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;

        // Stores the result on the slot machine, which is what LoadGame later reads back.
        m_SlotMachine.SetBonusIconType(Icon.GetSymbolType());

        ShowSelectedIcon();
        m_Audio.PlayOneShot(SelectedIcons);
    }

    private void OnShowedSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = false;
        m_ShowSelectedIconTime = 0.0f;

        HidePanel();
    }

    private void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0.0f;

        HidePanel();
    }

    private void HideUI()
    {
        foreach (Text PayDataValueText in PayDataValueTexts)
        {
            PayDataValueText.gameObject.SetActive(false);
        }

        FeatureWinValueText.gameObject.SetActive(false);
        PayLabel_x3.SetActive(false);
        PayLabel_x4.SetActive(false);
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so these delays stretch or pause along with Time.timeScale.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
}
