/*
 * Drives the free-games bonus panel of the Egyptian-style slot. A panel slides down, runs one of
 * three sequences, then slides back up and reports to the slot machine. ShowPanel picks the
 * sequence from two flags. With neither flag set, a book animation flips through the icons and
 * picks one at random as the bonus icon; with active alone, the already chosen icon is shown
 * briefly; with finish, the feature win counts up and the screen fades back to the base UI. Update
 * advances the panel slide and a chain of flag-and-timer stages, each arming the next, and Init
 * must run first because it supplies the slot machine and audio source.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class CBonusGameEgyptianTreasures : MonoBehaviour {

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

    public List<CSymbolEgyptianTreasures> AllIcons;

    public AudioClip MovePanel;
    public AudioClip Book;
    public AudioClip Page;
    public AudioClip Finish;
    public AudioClip SelectedIcons;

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

    enum ETransType {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE,
    }
    private ETransType m_TransType;

    /// <summary>
    /// Only y differs, so the panel slides vertically from 4.5 down to 0 when shown and back up
    /// when hidden.
    /// </summary>
    private Vector3 PanelHidePosition = new Vector3(0.0f, 4.5f, 1.0f);
    private Vector3 PanelShowPosition = new Vector3(0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Compared with the squared distance in Update, so the panel snaps to its target once it is
    /// within about 0.022 units.
    /// </summary>
    private float MinTransformOffset = 0.0005f;

    private CSlotMachineEgyptianTreasures m_SlotMachine;

    /// <summary>
    /// Each m_IsNeed flag and its time field form one stage timer: Update adds frame time while the
    /// flag is set and calls the matching On handler once the time exceeds its timeout, and that
    /// handler clears the flag.
    /// </summary>
    private bool m_IsNeedOpenBook;
    private float m_BookTime;

    /// <summary>
    /// Index into AllIcons chosen by OpenBook and read by OnSelectedIcon; it stays -1 until a book
    /// sequence has run.
    /// </summary>
    private int m_SelectedIconIndex = -1;

    private bool m_IsNeedSelectIcon;
    private float m_SelectIconTime;

    private bool m_IsNeedShowSelectedIcon;
    private float m_ShowSelectedIconTime;

    private bool m_IsNeedShowWinText;
    private float m_ShowWinTextTime;

    private bool m_IsActive;
    private bool m_IsFinish;

    private AudioSource m_Audio;

    /// <summary>
    /// Target of the feature win count-up, captured once so every recursive step uses the same
    /// total.
    /// </summary>
    private int m_TotalWinSum;

    /// <summary>
    /// Must be called before ShowPanel or LoadGame; it clears any pending slide and caches the
    /// AudioSource on this object that plays every one-shot sound.
    /// </summary>
    public void Init(CSlotMachineEgyptianTreasures _SlotMachine) {
        m_SlotMachine = _SlotMachine;

        m_TransType = ETransType.PTT_INACTIVE;

        m_Audio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Entry point for each appearance of the panel. Start (both false) shows the free games text
    /// and the book, retrigger (active) shows the more-free-games text and the HUD icon, and finish
    /// shows the feature win text. When both flags are true, the bonus music is stopped after the
    /// slide has begun.
    /// </summary>
    public void ShowPanel(bool _IsActive, bool _IsFinish) {
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        // Clears pay rows, labels and the win value left from the previous appearance.
        HideUI();

        IconImage.gameObject.SetActive(m_IsActive);
        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        FeatureWinText.SetActive(m_IsFinish);
        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());

        if (!m_IsFinish && !m_IsActive) {
            BookAnim.SetActive(true);
            SelectedIcon.SetActive(false);
            BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart");
        }

        if (m_IsFinish) {
            BookAnim.SetActive(false);
            SelectedIcon.SetActive(false);
        }

        ShowPanel();

        if(m_IsActive && m_IsFinish) {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Restores the bonus screen directly, without panel or book, when a game resumes mid-bonus:
    /// the base UI is hidden and the HUD and reel icon show the bonus icon type stored by the slot
    /// machine.
    /// </summary>
    public void LoadGame() {
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");

        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);

        HideUI();

        ESymbolTypeEgyptianTreasures IconType = m_SlotMachine.GetBonusIconType();

        // Fallback used when no icon matches the stored type; the loop below replaces it with the
        // first match.
        CSymbolEgyptianTreasures Icon = AllIcons[GetRandomBonusIconIndex()];

        foreach (CSymbolEgyptianTreasures _Icon in AllIcons) {
            if (_Icon.GetSymbolType() == IconType) {
                Icon = _Icon;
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

    public void SetSpinCountText(int _SpinCount) {
        SpinCountText.text = _SpinCount.ToString();
    }

    public void SetWinText(int _WinSum) {
        WinText.text = _WinSum.ToString();
    }

    /// <summary>
    /// The integer overload of Random.Range excludes its upper bound, so the result lies from 0 to
    /// Count - 2; with three icons it returns 0 or 1.
    /// </summary>
    public int GetRandomBonusIconIndex() {
        return Random.Range(0, AllIcons.Count - 1);
    }

    /// <summary>
    /// Stage timers are checked before the slide, so a handler fired here that calls HidePanel
    /// starts moving the panel in this same frame.
    /// </summary>
    void Update() {
        if (m_IsNeedOpenBook) {
            m_BookTime += Time.deltaTime;

            if (m_BookTime > BookTimeout) {
                OnOpenedBook();
            }
        }

        if (m_IsNeedSelectIcon) {
            m_SelectIconTime += Time.deltaTime;

            if (m_SelectIconTime > SelectIconTimeout) {
                OnSelectedIcon();
            }
        }

        if (m_IsNeedShowSelectedIcon) {
            m_ShowSelectedIconTime += Time.deltaTime;

            if (m_ShowSelectedIconTime > ShowSelectedIconTimeout) {
                OnShowedSelectedIcon();
            }
        }

        if (m_IsNeedShowWinText) {
            m_ShowWinTextTime += Time.deltaTime;

            if (m_ShowWinTextTime > ShowWinTextTimeout) {
                OnShowedFeatureWinText();
            }
        }

        if (m_TransType == ETransType.PTT_INACTIVE) {
            return;
        }

        Vector3 _DestPosition = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;

        // Moves a fixed fraction of the remaining gap each frame, an eased approach; at
        // MovePanelSpeed 7 and 60 frames per second the fraction is about 0.117, and clamping to 1
        // keeps a long frame from overshooting.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, _DestPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1.0f));

        // The handler runs before the reset below, so a slide started synchronously inside it
        // would be cancelled; the handlers here only arm timers or coroutines.
        if (Vector3.SqrMagnitude(Panel.transform.position - _DestPosition) < MinTransformOffset) {
            Panel.transform.position = _DestPosition;

            if (m_TransType == ETransType.PTT_SHOW) {
                OnPanelShowed();
            } else if (m_TransType == ETransType.PTT_HIDE) {
                OnPanelHided();
            }

            m_TransType = ETransType.PTT_INACTIVE;
        }
    }

    /// <summary>
    /// Starts the slide-in from the hidden position. The sprite checks are not chained with else,
    /// so PanelEnd wins whenever finish is set, PanelSelected applies when only active is set, and
    /// PanelSelect otherwise.
    /// </summary>
    void ShowPanel() {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);

        var _newPanel = PanelSelect;

        if (m_IsActive) { // freegame
            _newPanel = PanelSelected;
        } if (m_IsFinish) {
            _newPanel = PanelEnd;
        }

        Panel.GetComponent<SpriteRenderer>().sprite = _newPanel;

        m_TransType = ETransType.PTT_SHOW;

        m_Audio.PlayOneShot(MovePanel);

        // Bonus visuals fade in and the slot machine switches reels only when the bonus is
        // entered, not on a retrigger.
        if (!m_IsActive) {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");

            m_SlotMachine.SetCurrentReel(true);
        }
        
    }

    /// <summary>
    /// Texts are cleared before the slide-up starts; OnPanelHided runs once the panel arrives.
    /// </summary>
    void HidePanel() {
        HideUI();

        m_TransType = ETransType.PTT_HIDE;

        m_Audio.PlayOneShot(MovePanel);
    }

    /// <summary>
    /// Shuffles the icon indices, takes the last one as the chosen icon, then schedules one page
    /// per icon in shuffled order, so the final page shows the chosen icon.
    /// </summary>
    void OpenBook() {
        m_IsNeedOpenBook = true;
        m_BookTime = 0.0f;

        int _Count = AllIcons.Count;
        List<int> _RandomIndex = new List<int>();

        for (int i = 0; i < _Count; i++) {
            _RandomIndex.Add(i);
        }

        // Swaps each position with a random one from the whole list; the result is still a
        // permutation of 0..Count-1, so each icon appears on exactly one page.
        for (int i = 0; i < _Count; i++) {
            int _From = Random.Range(0, _Count);

            int t = _RandomIndex[i];

            _RandomIndex[i] = _RandomIndex[_From];
            _RandomIndex[_From] = t;
        }

        m_SelectedIconIndex = _RandomIndex[_Count - 1];

        BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnim");

        StartCoroutine(DelayAction(BookFadeInTime, () => { m_Audio.PlayOneShot(Book); }));

        // With the default timings, the first page appears at 1 + 0.75 + 0.5 = 2.25 s and each
        // later one 0.5 s after it, so with n icons the last page appears at 2.25 + 0.5 (n - 1) s.
        float _Time = BookFadeInTime + BookOpenTime + BookAnimPageTime;

        for (int i = 0; i < _Count; i++) {
            // Declared inside the loop so each scheduled lambda captures its own icon.
            CSymbolEgyptianTreasures _Icon = AllIcons[_RandomIndex[i]];

            StartCoroutine(DelayAction(_Time, () => { SelectedIcon.gameObject.SetActive(true); SelectedIcon.GetComponent<SpriteRenderer>().sprite = _Icon.GetBonusIconOnReeel(); m_Audio.PlayOneShot(Page);  }));

            _Time += BookAnimPageTime;
        }
    }

    void SelectIcon() {
        m_IsNeedSelectIcon = true;
        m_SelectIconTime = 0.0f;
    }

    void ShowSelectedIcon() {
        m_IsNeedShowSelectedIcon = true;
        m_ShowSelectedIconTime = 0.0f;
    }

    void ShowFeatureWinText() {
        m_Audio.PlayOneShot(Finish);

        m_IsNeedShowWinText = true;
        m_ShowWinTextTime = 0.0f;

        FeatureWinValueText.gameObject.SetActive(true);

        m_TotalWinSum = m_SlotMachine.GetWinSum();

        SetFeatureWinText(0.0f);
    }

    /// <summary>
    /// Counts the shown value up by a hundredth of the total every ShowWinTextTimeout / 200 s
    /// (0.035 s by default, about 3.5 s in all). For a total of 250 it shows 0, 2, 5, 7 and so on,
    /// then prints exactly 250 once the float sum reaches it; a total of 0 shows 0 at once and
    /// stops.
    /// </summary>
    void SetFeatureWinText(float _WinSum) {
        if (_WinSum >= m_TotalWinSum) {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }

        string _Text = ((int)_WinSum).ToString();     

        FeatureWinValueText.text = _Text;

        float _Timeout = ShowWinTextTimeout / 200.0f;

        StartCoroutine(DelayAction(_Timeout, () => { SetFeatureWinText(_WinSum + m_TotalWinSum / 100.0f); }));
    }

    void OnPanelShowed() {
        if(m_IsFinish) // last free game
        {
            ShowFeatureWinText();

            // With the defaults, the base UI fades back at 4 s, the slot machine returns to its
            // base reels at 6 s, and the Update timer hides the panel at 7 s.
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

                if (m_SlotMachine.m_IsTournamentActive) {
                    m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
                }
            })); ;

            return;
        }

        if(m_IsActive) { // show selected icon;
            ShowSelectedIcon();

            return;
        }

        // show animation and process
        OpenBook();
    }

    /// <summary>
    /// Bonus music restarts only after the start sequence; the slot machine is then told which
    /// sequence ended.
    /// </summary>
    void OnPanelHided() {
        if ((!m_IsActive)&&(!m_IsFinish)) {
            BonusBackgroundGroup.GetComponent<AudioSource>().Play();
        }

        m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);

        if(m_IsFinish) {
            BonusUIGroup.SetActive(false);
        }
    }

    void OnOpenedBook() {
        m_IsNeedOpenBook = false;
        m_BookTime = 0.0f;

        SelectIcon();
    }

    /// <summary>
    /// Applies the chosen icon to the HUD image, the pay table, the panel sprite and the bonus icon
    /// type in the slot machine, then arms the timer that hides the panel.
    /// </summary>
    void OnSelectedIcon() {
        m_IsNeedSelectIcon = false;
        m_SelectIconTime = 0.0f;

        CSymbolEgyptianTreasures _Icon = AllIcons[m_SelectedIconIndex];

        IconImage.sprite = _Icon.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);

        int _ReelsCount = m_SlotMachine.GetReelsCount();
        int _PayLinesCount = 0;

        // Row i shows the pay for a win on ReelsCount - i reels times the bet, and rows with a
        // negative cost stay hidden; with 5 reels, row 0 is for 5 reels, row 1 for 4 and row 2 for
        // 3.
        for (int i = 0; i < PayDataValueTexts.Count; i++) {
            int _PayData = _Icon.GetCost(_ReelsCount - i);

            if (_PayData >= 0) {
                PayDataValueTexts[i].text = (_PayData * m_SlotMachine.GetBet()).ToString();
                PayDataValueTexts[i].gameObject.SetActive(true);

                _PayLinesCount += 1;
            }
        }

        // The number of rows shown selects the x3 or x4 label and its animation; any other count
        // shows neither.
        PayLabel_x3.SetActive(_PayLinesCount == 3);
        PayLabel_x4.SetActive(_PayLinesCount == 4);

        if (_PayLinesCount == 3) {
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX3");
        }

        if(_PayLinesCount == 4) {
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIShowPayLabelX4");
        }

        Panel.GetComponent<SpriteRenderer>().sprite = PanelSelected;

        m_SlotMachine.SetBonusIconType(_Icon.GetSymbolType());

        ShowSelectedIcon();

        m_Audio.PlayOneShot(SelectedIcons);
    }

    void OnShowedSelectedIcon() {
        m_IsNeedShowSelectedIcon = false;
        m_ShowSelectedIconTime = 0.0f;

        HidePanel();
    }

    void OnShowedFeatureWinText() {
        m_IsNeedShowWinText = false;
        m_ShowWinTextTime = 0.0f;

        HidePanel();
    }

    /// <summary>
    /// Resets only the per-sequence content; group and panel visibility are left unchanged.
    /// </summary>
    void HideUI() {
        foreach (var _PayDataValueText in PayDataValueTexts) {
            _PayDataValueText.gameObject.SetActive(false);
        }

        FeatureWinValueText.gameObject.SetActive(false);

        PayLabel_x3.SetActive(false);
        PayLabel_x4.SetActive(false);
    }

    IEnumerator DelayAction(float _DeltaTime, System.Action _Callback) {
        yield return new WaitForSeconds(_DeltaTime);

        _Callback();
    }
}
