/*
 * Drives the on-screen panel that announces, extends and closes the free-games bonus of the
 * Poseidon's Treasures slot, and swaps the base and bonus backgrounds and UI. Init must run first
 * to store the slot machine and the audio source. Public ShowPanel sets a mode from its two flags
 * and starts the slide-in. Update moves the panel and runs the stage timers, and when the panel
 * arrives OnPanelShowed either opens the book to pick an icon, shows the chosen icon, or counts up
 * the feature win. Each stage ends with HidePanel, and when the panel is back up OnPanelHided
 * reports the flags to the slot machine.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class CBonusGamePoseidonsTreasures : MonoBehaviour
{
	// public components
	public GameObject BaseBackgroundGroup;
	public GameObject BaseUIGroup;
	public GameObject BonusBackgroundGroup;
	public GameObject BonusUIGroup;
	public GameObject Panel;
	public GameObject BookAnim; // open book
	public GameObject FreeGamesText;
	public GameObject FeatureWinText;
	public GameObject MoreFreeGamesText;
	public GameObject SelectedIcon;
	public GameObject PayLabel_x3;
	public GameObject PayLabel_x4;

	/// <summary>
	/// Panel sprites: PanelSelect while the book opens, PanelSelected once an icon is known or more
	/// games are awarded, and PanelEnd for the finish panel, which takes precedence if both flags
	/// are set.
	/// </summary>
	public Sprite PanelSelect;
	public Sprite PanelSelected;
	public Sprite PanelEnd;

	public Image IconImage;
	public Text SpinCountText;
	public Text WinText;
	public Text FeatureWinValueText;
	public List<Text> PayDataValueTexts;
	/// <summary>
	/// Candidate bonus icons. The index chosen in OpenBook indexes this list and, plus one, names
	/// the book animation state, so the order must match those states. The list must not be empty.
	/// </summary>
	public List<CSymbolPoseidonsTreasures> AllIcons;
	public AudioClip MovePanel;
	public AudioClip Book;
	public AudioClip Page;
	public AudioClip Finish;
	public AudioClip FirstSelectIcons;
	public AudioClip SelectIcons;
	public AudioClip SelectedIcons;

	// settings
	public float MovePanelSpeed = 7.0f;
	public int SpinCount = 10;
	/// <summary>
	/// Seconds from the OpenBook call until OnOpenedBook reveals the icon; this includes the 0.5 s
	/// delay before the book animation starts.
	/// </summary>
	public float BookTimeout = 5.25f;
	public float BookFadeInTime = 1.0f;
	public float BookOpenTime = 4.75f;
	public float BookAnimPageTime = 0.5f;
	public float SelectIconTimeout = 0.3f;
	public float ShowSelectedIconTimeout = 2.0f;
	/// <summary>
	/// How long the finish panel stays up. It also sets the count-up step of ShowWinTextTimeout /
	/// 200 seconds, which is 0.035 s at the default 7.
	/// </summary>
	public float ShowWinTextTimeout = 7.0f;
	/// <summary>
	/// Seconds after the finish panel arrives before the scene fades back to base; the reel
	/// switches back 2 s after that.
	/// </summary>
	public float HideBonusPanelDelay = 4.0f;

	// private types
	private enum ETransType { PTT_INACTIVE, PTT_SHOW, PTT_HIDE }

	// private components 
	ETransType m_TransType;
	/// <summary>
	/// The panel rests 4.5 units above its shown position, and both positions keep z at 1.
	/// </summary>
	Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
	Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
	/// <summary>
	/// This is compared with a squared distance, so the panel snaps home once it is within about
	/// 0.022 units.
	/// </summary>
	float MinTransformOffset = 0.0005f;

	CSlotMachinePoseidonsTreasures m_SlotMachine;
	/// <summary>
	/// Each m_IsNeed flag arms a timer that Update advances by frame time; the matching On handler
	/// clears the flag and zeroes the time.
	/// </summary>
	bool m_IsNeedOpenBook;
	float m_BookTime;

	bool m_IsNeedSelectIcon;
	float m_SelectIconTime;
	bool m_IsNeedShowSelectedIcon;
	float m_ShowSelectedIconTime;
	bool m_IsNeedShowWinText;
	float m_ShowWinTextTime;
	/// <summary>
	/// Index into AllIcons chosen by OpenBook; it is -1 until then.
	/// </summary>
	int m_SelectedIconIndex = -1;

	bool m_IsActive;
	bool m_IsFinish;

	AudioSource m_Audio;
	int m_TotalWinSum;
	/// <summary>
	/// Set by public ShowPanel when the more-free-games text is showing; it stops the private
	/// ShowPanel from restarting the book animation.
	/// </summary>
	bool IsMore10SlotGame;

    // methods
    public void Init(CSlotMachinePoseidonsTreasures _SlotMachine)
    {
        // Must run before ShowPanel or LoadGame, because both read the slot machine and the audio
        // source stored here.
        m_SlotMachine = _SlotMachine;
        m_TransType = ETransType.PTT_INACTIVE;
        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Entry point for each bonus stage. _IsActive means free games are already running and
    /// _IsFinish means the feature has ended. With neither flag the bonus starts with the book,
    /// with active only more free games are shown, and with finish the feature win is shown.
    /// </summary>
    public void ShowPanel(bool _IsActive, bool _IsFinish)
    {
        IsMore10SlotGame = false;
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();
        SelectedIcon.SetActive(false);
        IconImage.gameObject.SetActive(m_IsActive);
            
        
        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);        
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        // Reads the visibility just set: when the more-free-games text is showing, the book is
        // shown but flagged so that the private ShowPanel skips its start animation.
        if (MoreFreeGamesText.activeInHierarchy)
        {
            BookAnim.SetActive(true);
            IsMore10SlotGame = true;
        }
        else
        {
            BookAnim.SetActive(!m_IsFinish && !_IsActive);
        }          
        
        FeatureWinText.SetActive(m_IsFinish);

        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());
        ShowPanel();
        
        // The bonus music is cut only when the final panel appears while free games are running.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Switches straight to the bonus screen with no panel slide: the base UI is made invisible at
    /// once, the HUD icon and counters are restored, and the bonus music starts.
    /// </summary>
    public void LoadGame()
    {
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();        
        
        ESymbolTypePoseidonsTreasures bonusIconType = m_SlotMachine.GetBonusIconType();
        // Fallback used when no icon matches the slot machine's bonus type. The random index is
        // drawn before the search, even when a match is then found.
        CSymbolPoseidonsTreasures symbol = AllIcons[GetRandomBonusIconIndex()];

        foreach (CSymbolPoseidonsTreasures icon in AllIcons)
        {
            if (icon.GetSymbolType() == bonusIconType)
            {
                symbol = icon;
                break;
            }
        }

        SelectedIcon.GetComponent<SpriteRenderer>().sprite = symbol.GetBonusIconOnReeel();  // select icon ready to show
        IconImage.sprite = symbol.GetBonusIconOnHUD();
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
    /// Integer Random.Range excludes its upper bound, so this returns a value from 0 to Count - 2.
    /// </summary>
    public int GetRandomBonusIconIndex()
    {
        return UnityEngine.Random.Range(0, AllIcons.Count - 1);
    }

    // logic 
    void Update()
    {
        // The timers run before the panel check, so they keep counting while the panel is idle.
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

        Vector3 destination
        = (m_TransType == ETransType.PTT_SHOW)
        ? PanelShowPosition
        : PanelHidePosition;

        // Each frame covers a fraction min(MovePanelSpeed * deltaTime, 1) of the remaining
        // distance. At 60 fps that is about 0.117 of it, so the move eases out; a frame longer
        // than about 0.14 s jumps straight to the destination.
        Panel.transform.position
        = Vector3.Lerp(Panel.transform.position, 
                                                    destination, 
                                                    Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

        if (Vector3.SqrMagnitude(Panel.transform.position - destination) < MinTransformOffset)
        {
            Panel.transform.position = destination;
            // Snapping to the exact spot and then clearing the state ends the move; the handler
            // called depends on which direction just finished.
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

    // private methods 
    void ShowPanel()
    {
        // The slide always starts from the hidden position, so the panel slides in even if it was
        // left on screen.
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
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

        // Skipped when the book is already shown for more free games.
        if (!IsMore10SlotGame)
        {
            BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart");
        }

        // Only when the bonus starts does the scene cross-fade from base to bonus and the bonus
        // reel become current.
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
        m_TransType = ETransType.PTT_HIDE;
        m_Audio.PlayOneShot(MovePanel);
    }

    /// <summary>
    /// Starts the book timer and picks the bonus icon at random. The index list 0..count-1 is
    /// shuffled by swapping each slot with a random one, and the last entry is taken.
    /// </summary>
    void OpenBook()
    {
        m_IsNeedOpenBook = true;
        m_BookTime = 0.0f;

        int count = AllIcons.Count;
        List<int> selectRandomIconIndexes = new List<int>();

        for (int i = 0; i < count; i++)
        {
            selectRandomIconIndexes.Add(i);
        }       // set indexes

        for (int i = 0; i < count; i++)     // swap indexes
        {
            int newIndex = UnityEngine.Random.Range(0, count);
            int iconIndex = selectRandomIconIndexes[i];

            selectRandomIconIndexes[i] = selectRandomIconIndexes[newIndex];
            selectRandomIconIndexes[newIndex] = iconIndex;
        }

        // With three icons the pick is one of 0, 1 or 2; an empty AllIcons would make this index
        // -1.
        m_SelectedIconIndex = selectRandomIconIndexes[count - 1];

        // Animator state names are 1-based, so index 2 plays bonus_anim_3.
        string animName = "bonus_anim_" + (m_SelectedIconIndex + 1);

        // The book animation and the first sound start after 0.5 s and the Book sound
        // BookFadeInTime later; none of this waits on m_BookTime.
        StartCoroutine(DelayAction(0.5f, () =>
        {
            m_Audio.PlayOneShot(FirstSelectIcons);
            BookAnim.GetComponent<Animator>().PlayInFixedTime(animName);

            StartCoroutine(DelayAction(BookFadeInTime, () =>
            {      
                m_Audio.PlayOneShot(Book);      // sound playing for open book
            }));
        }));
    }

    /// <summary>
    /// Arms the short select timer; when it runs out, Update calls OnSelectedIcon.
    /// </summary>
    void SelectIcon()
    {
        m_IsNeedSelectIcon = true;
        m_SelectIconTime = 0.0f;
    }

    void ShowSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = true;
        m_ShowSelectedIconTime = 0.0f;
    }

    /// <summary>
    /// Starts the finish stage: the win sound, the hide timer, and a count-up from zero to the slot
    /// machine's current win sum.
    /// </summary>
    void ShowFeatureWinText()
    {
        m_Audio.PlayOneShot(Finish);

        m_IsNeedShowWinText = true;
        m_ShowWinTextTime = 0.0f;

        FeatureWinValueText.gameObject.SetActive(true);
        m_TotalWinSum = m_SlotMachine.GetWinSum();
        SetFeatureWinText(0);
    }

    /// <summary>
    /// Counts up by 1/100 of the total every ShowWinTextTimeout / 200 seconds and shows the integer
    /// part, until the running value reaches the total, which is then shown exactly. For 250 it
    /// shows 0, 2, 5, 7, 10 and so on in about 100 steps, roughly 3.5 s at the default. A total of
    /// 0 or less is shown at once with nothing scheduled.
    /// </summary>
    void SetFeatureWinText(float _WinSum)
    {
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }

        string winString = ((int)_WinSum).ToString();
        FeatureWinValueText.text = winString;
        StartCoroutine(DelayAction(ShowWinTextTimeout / 200.0f, () =>
        {
            SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f);
        }));
    }

    /// <summary>
    /// Runs when the slide-in ends. On finish, the count-up and the delayed return to base run in
    /// parallel; otherwise running free games go straight to showing the icon, and a new bonus
    /// opens the book.
    /// </summary>
    void OnPanelShowed()
    {
        if (m_IsFinish)
        {
            ShowFeatureWinText();
            StartCoroutine(DelayAction(HideBonusPanelDelay, () =>
            {
                // The reel switches back 2 s after the fades begin.
                StartCoroutine(DelayAction(2, () =>
                {
                    m_SlotMachine.SetCurrentReel(false);
                }));

                BaseUIGroup.SetActive(true);
                BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
                BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
                BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");

                // The tournament UI is shown again only when the slot machine reports a tournament
                // running.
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

    /// <summary>
    /// Runs when the slide-out ends. Bonus music starts only after the opening panel, the slot
    /// machine is told which panel closed, and the bonus UI is turned off after the final one.
    /// </summary>
    void OnPanelHided()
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
    /// The book reveal goes straight to OnSelectedIcon and does not use the select timer.
    /// </summary>
    void OnOpenedBook()
    {
        m_IsNeedOpenBook = false;
        m_BookTime = 0.0f;
        OnSelectedIcon();
    }

    /// <summary>
    /// Shows the chosen icon on the HUD, switches the panel sprite, passes the icon's type to the
    /// slot machine, then arms the display timer after which the panel hides.
    /// </summary>
    void OnSelectedIcon()
    {
        m_IsNeedSelectIcon = false;
        m_SelectIconTime = 0.0f;

        CSymbolPoseidonsTreasures icon = AllIcons[m_SelectedIconIndex];

        IconImage.sprite = icon.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);
        Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;
        m_SlotMachine.SetBonusIconType(icon.GetSymbolType());

        ShowSelectedIcon();

        m_Audio.PlayOneShot(SelectedIcons);    // sound playing for select selected icon
    }

    void OnShowedSelectedIcon()
    {
        m_IsNeedShowSelectedIcon = false;
        m_ShowSelectedIconTime = 0.0f;

        HidePanel();
    }

    void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0.0f;

        HidePanel();
    }

    /// <summary>
    /// Hides the pay values, pay labels and feature win value; it is called before each show and
    /// each hide.
    /// </summary>
    void HideUI()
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
    /// Coroutine helper that runs the callback once after a wait in scaled time; it does not run if
    /// the GameObject is deactivated or destroyed first.
    /// </summary>
    IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }

    /// <summary>
    /// Public hook that plays the SelectIcons sound; no timer here depends on it.
    /// </summary>
    public void PlaySelectIconsSound()
    {
        m_Audio.PlayOneShot(SelectIcons);
    }
}
