/*
 * Drives the bonus-feature overlay for this slot machine. A banner panel slides in, runs one of
 * three sequences, then slides out and hands control back to the slot machine through
 * OnHidedBonusPanel. The public ShowPanel picks the sequence from two flags: on entry a book flips
 * through the symbols in random order and lands on the one that becomes the bonus icon, on a
 * retrigger the current icon is shown briefly, and at the end the total win counts up. Update
 * moves the panel and advances four flag-and-timer pairs, whose callbacks chain the steps. One-off
 * delays run as coroutines through DelayAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBonusGameScrollOfAdventure : MonoBehaviour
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
    public float MovePanelSpeed = 7;
    public int SpinCount = 10;
    public float BookTimeout = 5.25f;
    public float BookFadeInTime = 1.0f;
    public float BookOpenTime = 0.75f;
    public float BookAnimPageTime = 0.5f;
    public float SelectIconTimeout = 0.3f;
    public float ShowSelectedIconTimeout = 2.0f;
    public float ShowWinTextTimeout = 7.0f;
    public float HideBonusPanelDelay = 4.0f;
    public Sprite PanelSelect;
    public Sprite PanelSelected;
    public Sprite PanelEnd;
    public Image IconImage;
    public Text SpinCountText;
    public Text WinText;
    public Text FeatureWinValueText;
    public List<Text> PayDataValueTexts;
    public List<CSymbolScrollOfAdventure> AllIcons;
    public AudioClip MovePanel;
    public AudioClip Book;
    public AudioClip Page;
    public AudioClip Finish;
    public AudioClip SelectedIcons;
    /// <summary>
    /// World positions the panel slides between; every slide-in starts from the hidden one.
    /// </summary>
    Vector3 PanelHidePosition = new Vector3(0, 4.5f, 1);
    Vector3 PanelShowPosition = new Vector3(0, 0, 1);
    /// <summary>
    /// Compared with the squared distance to the target, so the panel snaps once it is within about
    /// 0.022 units.
    /// </summary>
    float MinTransformOffset = 0.0005f;
    enum ETransType
    {
        PTT_INACTIVE = 0, // Not painting
        PTT_SHOW,         // Showing
        PTT_HIDE,         // Hiding
    };
    /// <summary>
    /// Update moves the panel only while this is not PTT_INACTIVE.
    /// </summary>
    ETransType m_TransType = ETransType.PTT_INACTIVE; // Panel transform type.
    CSlotMachineScrollOfAdventure m_SlotMachine; // Slot machine.
    /// <summary>
    /// Each m_IsNeed flag arms a timer that Update advances; once the timer passes its timeout, the
    /// matching On callback clears the flag and starts the next step.
    /// </summary>
    bool m_IsNeedOpenBook = false;
    float m_BookTime = 0.0f;
    bool m_IsNeedSelectIcon = false;
    float m_SelectIconTime = 0.0f;
    bool m_IsNeedShowSelectedIcon = false;
    float m_ShowSelectedIconTime = 0.0f;
    bool m_IsNeedShowWinText = false;
    float m_ShowWinTextTime = 0.0f;
    bool m_IsActive = false;
    bool m_IsFinish = false;
    AudioSource m_Audio;
    /// <summary>
    /// Final win read when the count-up starts; SetFeatureWinText counts toward it.
    /// </summary>
    int m_TotalWinSum;

    /// <summary>
    /// Index into AllIcons chosen by OpenBook and read by OnSelectedIcon; it stays -1 until
    /// OpenBook runs.
    /// </summary>
    int m_SelectedIconIndex = -1;

    // Use this for initialization
    public void Init(CSlotMachineScrollOfAdventure _SlotMachine)
    {
        // Must run before ShowPanel or LoadGame, which use both the slot machine and the audio
        // source.
        m_SlotMachine = _SlotMachine;
        m_TransType = CBonusGameScrollOfAdventure.ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }
    /// <summary>
    /// Показываем панельку.Когда приходим в панельку показываем - в ней открыта книга ставок
    /// </summary>
    public void ShowPanel(bool _IsActive,
                          bool _IsFinish)
    {
        // _IsActive marks a retrigger during the bonus and _IsFinish its end; both false means
        // first entry, the only case that opens the book.
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        // Enable activity.
        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        // Clears pay values, pay labels and the feature win value left from an earlier pass.
        HideUI();

        // Get active icon.
        IconImage.gameObject.SetActive(m_IsActive); // Включили/выключили иконку

        // Update text.
        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
        // Exactly one heading is visible: free games on entry, more free games on a retrigger,
        // feature win at the end.
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        FeatureWinText.SetActive(m_IsFinish);

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        // Open book.
        if ((!m_IsFinish) && (!m_IsActive)) // Если мы не на режиме ставок и не заканчивается фича
        {
            // The book restarts from its opening state, and the reel icon stays hidden until
            // OpenBook flips the first page.
            BookAnim.SetActive(true);
            SelectedIcon.SetActive(false);
            BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart");
        }

        if (m_IsFinish) // Если фича заканчивается
        {
            // At the end neither the book nor the reel icon is shown; on a retrigger both keep the
            // state they had.
            BookAnim.SetActive(false);
            SelectedIcon.SetActive(false);
        }

        // Starts the slide-in; the sequence for these flags continues in OnPanelShowed once the
        // panel arrives.
        ShowPanel();

        if (m_IsActive && m_IsFinish) // Во время ставки и конца фичи останавливают звук
        {
            // Background music stops only when both flags are set.
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    public void LoadGame()
    {
        // Restores the bonus screen directly, without the panel slide, and hides the base UI at
        // once.
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        // Enable activity.
        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        // Get active icon.
        ESymbolTypeScrollOfAdventure iconType = m_SlotMachine.GetBonusIconType(); // Иконка, которая привела нас в бонусную игру
        // A random icon is picked first as a fallback and is replaced by the first icon whose type
        // matches the stored bonus icon type; AllIcons must not be empty, or indexing throws.
        CSymbolScrollOfAdventure activeIcon = AllIcons[GetRandomBonusIconIndex()]; // "Но если иконку предварительно не указали, берем случайную"
        foreach(CSymbolScrollOfAdventure icon in AllIcons)
        {
            if (icon.GetSymbolType() == iconType)
            {
                activeIcon = icon;
                break;
            }
        }
        // Set icons.
        SelectedIcon.GetComponent<SpriteRenderer>().sprite = activeIcon.GetBonusIconOnReeel();
        IconImage.sprite = activeIcon.GetBonusIconOnHUD(); // Окошко с иконкой, которая нас привела в бонусную игру
        IconImage.gameObject.SetActive(true);

        // Update text.
        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        // Music starts here because OnPanelHided, which starts it on the normal entry path, is not
        // reached.
        BonusBackgroundGroup.GetComponent<AudioSource>().Play();
    }

   // Set spin count.
    public void SetSpinCountText(int _SpinCount)
    {
        SpinCountText.text = _SpinCount.ToString();
    }

    // Set win value.
    public void SetWinText(int _WinSum)
    {
        WinText.text = _WinSum.ToString();
    }

    // Get random icon index.
    public int GetRandomBonusIconIndex()
    {
        // The integer upper bound is exclusive, so the result is 0 to Count-1 and is a valid index
        // only when AllIcons is non-empty.
        return (UnityEngine.Random.Range(0, AllIcons.Count));
    }

    // Update is called once per frame
    void Update()
    {
        // Book.
        if (m_IsNeedOpenBook)
        {
            // Timers compare with a strict >, so a step fires on the first frame after its
            // timeout.
            m_BookTime += Time.deltaTime;
            if (m_BookTime > BookTimeout)
            {
                OnOpenedBook();
            }
        }
        // Select icon.
        if (m_IsNeedSelectIcon)
        {
            m_SelectIconTime += Time.deltaTime;
            if (m_SelectIconTime > SelectIconTimeout)
            {
                OnSelectedIcon();
            }
        }
        // Show selected icon.
        if (m_IsNeedShowSelectedIcon)
        {
            m_ShowSelectedIconTime += Time.deltaTime;
            if (m_ShowSelectedIconTime > ShowSelectedIconTimeout)
            {
                OnShowedSelectedIcon();
            }
        }
        // Show win comlete text.
        if (m_IsNeedShowWinText)
        {
            m_ShowWinTextTime += Time.deltaTime;
            if (m_ShowWinTextTime > ShowWinTextTimeout)
            {
                OnShowedFeatureWinText();
            }
        }
        // Past this check the panel eases out. Each frame it covers MovePanelSpeed × deltaTime
        // (capped at 1) of the remaining distance, e.g. 7 × 1/60 ≈ 0.117 at 60 fps, so it never
        // arrives exactly and needs the snap below.
        if (m_TransType == CBonusGameScrollOfAdventure.ETransType.PTT_INACTIVE)
        {
            return; // Nothing to do.
        }
        // Get target position.
        Vector3 targetPosition = (m_TransType == CBonusGameScrollOfAdventure.ETransType.PTT_SHOW) ? PanelShowPosition : PanelHidePosition;
        // Update position.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, targetPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));
        // Check reach.
        if (Vector3.SqrMagnitude(Panel.transform.position - targetPosition) < MinTransformOffset)
        {
            // Snapping to the exact target makes the next slide start from a known position.
            Panel.transform.position = targetPosition;
            // End callbacks.
            if (m_TransType == CBonusGameScrollOfAdventure.ETransType.PTT_SHOW)
            {
                OnPanelShowed();
            }
            else
            if (m_TransType == CBonusGameScrollOfAdventure.ETransType.PTT_HIDE)
            {
                OnPanelHided();
            }
            // Cleared after the callback, so any slide a callback starts by setting m_TransType is
            // overwritten here.
            m_TransType = CBonusGameScrollOfAdventure.ETransType.PTT_INACTIVE;
        }
    }

    // Show panel.
    void ShowPanel()
    {
        // Restarts from the hidden position even if the panel was already showing.
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
        // Set banner.
        Sprite bannerSprite = PanelSelect;
        // Banner precedence: PanelEnd when finishing, else PanelSelected on a retrigger, else
        // PanelSelect.
        if (m_IsActive)
        {
            bannerSprite = PanelSelected;
        }
        if (m_IsFinish)
        {
            bannerSprite = PanelEnd;
        }
        Panel.GetComponent<SpriteRenderer>().sprite = bannerSprite;
        m_TransType = CBonusGameScrollOfAdventure.ETransType.PTT_SHOW;
        m_Audio.PlayOneShot(MovePanel);

        // The cross-fade to bonus visuals and the reel switch run whenever _IsActive is false,
        // which includes an end call with _IsActive false.
        if (!m_IsActive)
        {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

            m_SlotMachine.SetCurrentReel(true);
        }
    }

    // Hide panel.
    void HidePanel()
    {
        // Values are hidden before the slide-out; OnPanelHided runs when the panel reaches the
        // hidden position.
        HideUI();
        m_TransType = CBonusGameScrollOfAdventure.ETransType.PTT_HIDE;
        m_Audio.PlayOneShot(MovePanel);
    }

    // Open book.
    void OpenBook()
    {
        // Arms the book timer; after BookTimeout, Update calls OnOpenedBook, independently of the
        // page coroutines below.
        m_IsNeedOpenBook = true;
        m_BookTime = 0.0f;

        // Builds the indices 0..Count-1 and swaps each position with a random position anywhere in
        // the list, giving a random page order.
        int iconCount = AllIcons.Count;
        List<int> fillList = new List<int>();
        for (int i = 0; i < iconCount; ++i)
        {
            fillList.Add(i);
        }
        for (int i = 0; i < iconCount; ++i)
        {
            int swapIndex = UnityEngine.Random.Range(0, iconCount);
            int swapValue = fillList[i];
            fillList[i] = fillList[swapIndex];
            fillList[swapIndex] = swapValue;
        }
        // The last shuffled index is both the selected icon and the last page scheduled, so the
        // book lands on the icon OnSelectedIcon applies. Needs a non-empty AllIcons.
        m_SelectedIconIndex = fillList[iconCount - 1];
        // The book animation and its sound start 0.25 s after the panel arrives.
        StartCoroutine(DelayAction(0.25f, () =>
        {
            BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnim");
            m_Audio.PlayOneShot(Book);
        }));

        // The first page comes at fade-in + open + one page time, then one every BookAnimPageTime;
        // with the defaults that is 2.25 s, 2.75 s, 3.25 s and so on. If the last page falls after
        // BookTimeout + SelectIconTimeout, the selection is applied before the flipping ends.
        float timeStep = BookFadeInTime + BookOpenTime + BookAnimPageTime;
        for (int i = 0; i < iconCount; ++i)
        {
            // Read into a local each iteration so each coroutine shows its own icon.
            CSymbolScrollOfAdventure icon = AllIcons[fillList[i]];
            StartCoroutine(DelayAction(timeStep, () =>
            {
                SelectedIcon.gameObject.SetActive(true);
                SelectedIcon.GetComponent<SpriteRenderer>().sprite = icon.GetBonusIconOnReeel();
                m_Audio.PlayOneShot(Page);
            }));
            timeStep += BookAnimPageTime;
        }
    }

    // Select the icon.
    void SelectIcon()
    {
        // OnSelectedIcon follows once SelectIconTimeout has passed.
        m_IsNeedSelectIcon = true;
        m_SelectIconTime = 0.0f;
    }

    void ShowSelectedIcon()
    {
        // OnShowedSelectedIcon, and then the slide-out, follow once ShowSelectedIconTimeout has
        // passed.
        m_IsNeedShowSelectedIcon = true;
        m_ShowSelectedIconTime = 0.0f;
    }

    // Show total win value.
    void ShowFeatureWinText()
    {
        // The panel hides after ShowWinTextTimeout through OnShowedFeatureWinText, whether or not
        // the count-up has ended.
        m_Audio.PlayOneShot(Finish);

        m_IsNeedShowWinText = true;
        m_ShowWinTextTime = 0.0f;

        FeatureWinValueText.gameObject.SetActive(true);

        m_TotalWinSum = m_SlotMachine.GetWinSum();
        SetFeatureWinText(0.0f);
    }

    // Set feature win text.
    void SetFeatureWinText(float _WinSum)
    {
        // Each step adds 1/100 of the total every ShowWinTextTimeout/200 s, so the count-up takes
        // about half the display time. E.g. a total of 250 with the default 7 s shows 0, 2, 5, 7 …
        // every 0.035 s and reaches 250 after about 3.5 s. A total of 0 or less is shown at once.
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString(); ;
        }
        else
        {
            // Intermediate values are truncated; the final branch shows the exact integer total,
            // so float drift cannot leave it short.
            string textValue = ((int)_WinSum).ToString();
            FeatureWinValueText.text = textValue;
            float timeout = ShowWinTextTimeout / 200.0f;
            StartCoroutine(DelayAction(timeout, () =>
            {
                SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f);
            }));
        }
    }

    void OnPanelShowed()
    {
        // At the end, the win counts up, and after HideBonusPanelDelay the bonus visuals fade back
        // to the base UI, with the reels switching back 2 s later. The panel itself hides on the
        // separate ShowWinTextTimeout timer.
        if (m_IsFinish)
        {
            ShowFeatureWinText();
            StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
                StartCoroutine(DelayAction(2.0f, () =>
                {
                    m_SlotMachine.SetCurrentReel(false);
                }));

                BaseUIGroup.SetActive(true);
                BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
                BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
                BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");
                // The tournament UI is restored only when the slot machine reports an active
                // tournament.
                if (m_SlotMachine.m_IsTournamentActive)
                {
                    m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
                }
            }));
        }
        else
        {
            // A retrigger only shows the current icon before hiding; entry runs the book sequence.
            if (m_IsActive)
            {
                ShowSelectedIcon();
            }
            else
            {
                // Open book.
                OpenBook();
            }
        }
    }

    void OnPanelHided()
    {
        // Music starts only after the entry sequence. The slot machine is told which sequence
        // ended before the bonus UI is disabled at the end.
        if ((!m_IsActive) && (!m_IsFinish))
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Play();
        }
        m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);
        if (m_IsFinish)
        {
            BonusUIGroup.SetActive(false);
        }
    }

    void OnOpenedBook()
    {
        m_IsNeedOpenBook = false;
        m_BookTime = 0.0f;
        // Select icon.
        SelectIcon();
    }

    void OnSelectedIcon()
    {
        m_IsNeedSelectIcon = false;
        m_SelectIconTime = 0.0f;
        // Set selected icon.
        CSymbolScrollOfAdventure icon = AllIcons[m_SelectedIconIndex];
        IconImage.sprite = icon.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);
        // Update feature win.
        int reelsCount = m_SlotMachine.GetReelsCount();
        int textCount = 0; // Количество показываемых текстов выигрыша
        // Text i shows the pay for reelsCount - i matching symbols times the bet; a negative cost
        // means no pay, and that text stays hidden from HideUI. E.g. 5 reels and 4 texts ask for
        // 5, 4, 3 and 2; if the cost for 2 is negative, textCount ends at 3.
        for(int i = 0; i < PayDataValueTexts.Count; ++i)
        {
            int iconCost = icon.GetCost(reelsCount - i);
            if (iconCost >= 0)
            {
                PayDataValueTexts[i].text = (iconCost * m_SlotMachine.GetBet()).ToString();
                PayDataValueTexts[i].gameObject.SetActive(true);
                ++textCount;
            }
        }
        // Label and animation follow the number of shown pay values; any other count shows neither
        // label.
        PayLabel_x3.SetActive(textCount == 3);
        PayLabel_x4.SetActive(textCount == 4);
        if (textCount == 3)
        {
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX3");
        }
        if (textCount == 4)
        {
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX4");
        }
        // Update banner.
        Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;

        m_SlotMachine.SetBonusIconType(icon.GetSymbolType()); // Тут так и передают дальше тип иконки бонусной строки

        // Reuses the retrigger timer, so the chosen icon stays up for ShowSelectedIconTimeout
        // before the slide-out.
        ShowSelectedIcon();

        m_Audio.PlayOneShot(SelectedIcons);
    }

    void OnShowedSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = false;
        m_ShowSelectedIconTime = 0.0f;
        // Hide bonus panel.
        HidePanel();
    }

    void OnShowedFeatureWinText()
    {
        // Reset vars.
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0.0f;

        HidePanel();
    }

    // Hide UI elements.
    void HideUI()
    {
        // Headings, book and reel icon are left alone; ShowPanel sets those.
        foreach (Text textValue in PayDataValueTexts)
        {
            textValue.gameObject.SetActive(false);
        }
        FeatureWinValueText.gameObject.SetActive(false);

        PayLabel_x3.SetActive(false);
        PayLabel_x4.SetActive(false);
    }

    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        // WaitForSeconds uses scaled time; the callback never runs if the coroutine stops first,
        // for example when this object is deactivated.
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
}
