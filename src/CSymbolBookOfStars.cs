/*
 * Animates one symbol on a slot reel: each spin slides it down between a start and finish height,
 * wrapping around, jumps it a chosen number of cells partway through, then eases it back up onto a
 * cell and reports to the owning slot machine. Init must run first, since it caches the Animator,
 * base controller, cell height and colors that later calls use. StartSpin arms Update, which
 * counts down a delay, scrolls along a sine curve, calls OnSymbolFinished, settles upward and
 * finally calls OnSymbolStopped. Idle and win animations depend on m_StateName, the controller in
 * use, bonus-game state and the symbol Type, which ring symbols can switch at run time.
 */
using UnityEngine;

public class CSymbolBookOfStars : CSymbolBase
{
    private enum ScrollType
    {
        SCROLL_DOWN,
        SCROLL_UP
    }

    /// <summary>
    /// Z coordinate that SetPosition assigns, replacing whatever z the symbol had.
    /// </summary>
    private static float BaseOrder = 1000;

    public string Prefix;

    public ESymbolTypeBookOfStars Type;
    public bool IsRingType;
    [HideInInspector]
    public bool IsActiveRing;

    public CPayData[] PayData;

    public Sprite BonusIconOnReeel;
    public Sprite BonusIconOnHUD;

    public Material DefaultMaterial;
    public Material GrayScaleMaterial;

    public GameObject LastCadr;

    /// <summary>
    /// Peak downward step per frame; Update scales it by a sine factor but not by Time.deltaTime.
    /// </summary>
    private float m_ScrollSpeed;
    private float m_MaxScrollTime;
    private float m_ScrollTime;
    private float m_ScrollDelay;
    private bool m_IsScrollingActive;
    private ScrollType m_ScrollType;
    /// <summary>
    /// Upward settle speed in units per second, applied with Time.deltaTime.
    /// </summary>
    private float m_ReversScrollSpeed = 2.5f;

    /// <summary>
    /// Rounded-up number of cells of downward travel after which MoveOn jumps the symbol.
    /// </summary>
    private int m_ShiftedCellsToRamdomized = 20;

    private float m_CellHeight;
    private float m_TargetCellPosY;

    private CSlotMachineBookOfStars m_SlotMachine;
    private int m_ReelIndex;

    private float m_StartPositionY;
    private float m_FinishPositionY;

    private Animator m_Animator;
    private RuntimeAnimatorController m_BaseAnimatorController;

    /// <summary>
    /// Total downward travel this spin, summed before any wrap, so it keeps growing past the reel
    /// span.
    /// </summary>
    private float m_ShiftedDistance;
    private int m_RandomIndex;
    /// <summary>
    /// One-shot flag set by StartSpin and cleared after the single MoveOn of a spin.
    /// </summary>
    private bool m_CanRandomize;

    private Color m_BaseColor;
    private SpriteRenderer m_LastCadrSpriteRenderer;

    private bool m_IsVisible;

    /// <summary>
    /// Idle state replayed by HideWonEffect; besides this initializer only MoveOn and
    /// SetBonusAnimatorController write it.
    /// </summary>
    private string m_StateName = "Base";


    /// <summary>
    /// The controller and color cached here are what SetBaseAnimatorController and SetBaseColor
    /// later restore.
    /// </summary>
    public void Init(CSlotMachineBookOfStars _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
    {
        m_SlotMachine = _SlotMachine;
        m_ReelIndex = _ReelIndex;

        m_Animator = GetComponent<Animator>();
        m_BaseAnimatorController = m_Animator.runtimeAnimatorController;

        m_CellHeight = m_SlotMachine.GetCellSize().y;

        m_StartPositionY = _StartPositionY;
        m_FinishPositionY = _FinishPositionY;

        m_BaseColor = GetComponent<SpriteRenderer>().color;
        m_LastCadrSpriteRenderer = LastCadr.GetComponent<SpriteRenderer>();

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns to the current idle state and resets per-spin counters; Update does nothing until
    /// this sets m_IsScrollingActive.
    /// </summary>
    public void StartSpin(float _MaxScrollTime, float _ScrollSpeed, float _ScrollDelay, int _RandomIndex)
    {
        HideWonEffect();

        m_IsScrollingActive = true;

        m_MaxScrollTime = _MaxScrollTime;
        m_ScrollDelay = _ScrollDelay;

        m_ScrollSpeed = _ScrollSpeed;
        m_ScrollTime = 0;

        m_ScrollType = ScrollType.SCROLL_DOWN;

        m_RandomIndex = _RandomIndex;
        m_ShiftedDistance = 0;
        m_CanRandomize = true;
    }

    /// <summary>
    /// Only while scrolling down: lengthens the run and changes speed, which also moves the sine
    /// phase back, e.g. at 1 s of a 2 s run the ratio is 0.5, and adding 2 s drops it to 0.25.
    /// </summary>
    public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
    {
        if (m_ScrollType == ScrollType.SCROLL_DOWN)
        {
            m_MaxScrollTime += _ScrollTime;
            m_ScrollSpeed = _ScrollSpeed;
        }
    }

    /// <summary>
    /// Skips to 90% of the run, where the sine factor is about 0.31, leaving the last tenth of the
    /// time before settling; this also applies during the delay, which is part of SCROLL_DOWN.
    /// </summary>
    public void StopSpin()
    {
        if (m_ScrollType == ScrollType.SCROLL_DOWN)
        {
            m_ScrollTime = m_MaxScrollTime * 0.9f;
        }
    }

    /// <summary>
    /// Moves the symbol _Index cells down within the wrap band in one step, then resets material,
    /// controller and idle state.
    /// </summary>
    public void MoveOn(int _Index)
    {
        // C# % keeps the dividend's sign, so a positive index gives a distance in (-(span), 0];
        // e.g. cell height 2, span 10, index 7: -14 % 10 = -4.
        float distance = (-_Index * m_CellHeight) % (m_StartPositionY - m_FinishPositionY);

        float targetPositionY = transform.position.y + distance;

        // Wraps once: with start 5 and finish -5, y -2 plus -6 gives -8, which maps to 5 + (-8) +
        // 5 = 2; a result exactly at finish maps to start.
        if (targetPositionY <= m_FinishPositionY)
        {
            targetPositionY = m_StartPositionY + targetPositionY - m_FinishPositionY;
        }
        else if (targetPositionY >= m_StartPositionY)
        {
            targetPositionY = m_FinishPositionY + targetPositionY - m_StartPositionY;
        }

        transform.position = (new Vector3(transform.position.x, targetPositionY, transform.position.z));
        CheckVisibleState();

        SetDefaultMode();
        // This call replays the old idle state; the HideWonEffect at the end plays the one chosen
        // below.
        SetBaseAnimatorController();

        m_StateName = "Base";

        // An active bonus game whose bonus icon type equals this Type selects the Bonus idle
        // state.
        if (m_SlotMachine.IsBonusGameActive() && m_SlotMachine.GetBonusIconType() == Type || m_Animator.runtimeAnimatorController != m_BaseAnimatorController)
        {
            m_StateName = "Bonus";
        }
        
        HideWonEffect();
    }

    public void SetPosition(Vector2 _Position)
    {
        transform.position = (new Vector3(_Position.x, _Position.y, BaseOrder));
        CheckVisibleState();
    }

    /// <summary>
    /// A swapped-in controller, then a bonus-game match on a WT_BONUS win, take precedence; only
    /// otherwise does the win type pick ExtraWon or, for a wild symbol on a scatter win, BonusWon.
    /// </summary>
    public void ShowWonEffect(EWonType _WonType)
    {
        SetDefaultMode();

        string stateName = "BaseWon";

        if (m_Animator.runtimeAnimatorController != m_BaseAnimatorController)
        {
            stateName = "BonusWon";
        }
        else if (m_SlotMachine.IsBonusGameActive() && m_SlotMachine.GetBonusIconType() == Type && _WonType == EWonType.WT_BONUS)
        {
            stateName = "BonusWon";
        }
        else
        {
            switch (_WonType)
            {
                case EWonType.WT_EXTRA:
                {
                    stateName = "ExtraWon";
                    break;
                }

                case EWonType.WT_SCATTER:
                {
                    if (Type == ESymbolTypeBookOfStars.ST_WILD)
                    {
                        stateName = "BonusWon";
                    }
                    break;
                }
            }
        }
        
        m_Animator.PlayInFixedTime(stateName);
    }

    public void HideWonEffect()
    {
        m_Animator.PlayInFixedTime(m_StateName);
    }

    public ESymbolTypeBookOfStars GetSymbolType()
    {
        return Type;
    }

    /// <summary>
    /// Same formula as the indices sent to OnSymbolFinished and OnSymbolStopped; with cell height
    /// 2, y 0 gives 1, y 2 gives 2, y -2 gives 0.
    /// </summary>
    public int GetIndexOnReel()
    {
        return (int)Mathf.CeilToInt(transform.position.y / m_CellHeight) + 1;
    }

    /// <summary>
    /// Returns the controller cached at Init, not the one currently assigned.
    /// </summary>
    public RuntimeAnimatorController GetAnimatorController()
    {
        return m_BaseAnimatorController;
    }

    /// <summary>
    /// The bonus controller stays until SetBaseAnimatorController or MoveOn swaps it back.
    /// </summary>
    public void SetBonusAnimatorController(RuntimeAnimatorController _BonusAnimatorController)
    {
        m_Animator.runtimeAnimatorController = _BonusAnimatorController;

        m_StateName = "Bonus";
        HideWonEffect();
    }

    /// <summary>
    /// Leaves m_StateName unchanged, so it replays whichever idle state was chosen last.
    /// </summary>
    public void SetBaseAnimatorController()
    {
        m_Animator.runtimeAnimatorController = m_BaseAnimatorController;
        HideWonEffect();
    }

    public Sprite GetBonusIconOnReeel()
    {
        return BonusIconOnReeel;
    }

    public Sprite GetBonusIconOnHUD()
    {
        return BonusIconOnHUD;
    }

    public override CPayData[] GetPayData()
    {
        return PayData;
    }

    /// <summary>
    /// The first PayData entry with a matching Count wins; -1 means none matched, including for an
    /// empty array.
    /// </summary>
    public int GetCost(int _Count)
    {
        int cost = -1;

        foreach (var payData in PayData)
        {
            if (payData.Count == _Count)
            {
                return payData.Cost;
            }
        }

        return cost;
    }

    /// <summary>
    /// Starts from the reel count, so it returns that when no Count is smaller; e.g. 5 reels with
    /// counts 3, 4, 5 gives 3.
    /// </summary>
    public int GetMinSize()
    {
        int min = m_SlotMachine.GetReelsCount();

        foreach (var payData in PayData)
        {
            if (payData.Count < min)
            {
                min = payData.Count;
            }
        }

        return min;
    }

    public void SetBaseColor()
    {
        GetComponent<SpriteRenderer>().color = m_BaseColor;
        m_LastCadrSpriteRenderer.color = m_BaseColor;
    }

    /// <summary>
    /// Halves RGB of the cached base color, not the current one, so repeated calls do not darken
    /// further and alpha stays; e.g. (1, 0.8, 0.6) becomes (0.5, 0.4, 0.3).
    /// </summary>
    public void SetDarkColor()
    {
        Color darkColor = m_BaseColor;

        darkColor.r /= 2;
        darkColor.g /= 2;
        darkColor.b /= 2;

        GetComponent<SpriteRenderer>().color = darkColor;
        m_LastCadrSpriteRenderer.color = darkColor;
    }

    public void SetGrayScaleMode()
    {
        GetComponent<SpriteRenderer>().material = GrayScaleMaterial;
    }

    /// <summary>
    /// Ring symbols keep their current material unless the argument forces it or extra bet is
    /// active.
    /// </summary>
    public void SetDefaultMode(bool SetPrimateToRing = false)
    {
        if (!IsRingType || SetPrimateToRing || m_SlotMachine.IsExtraBetActive)
        {
            GetComponent<SpriteRenderer>().material = DefaultMaterial;
        }

    }

    private void Update()
    {
        if (!m_IsScrollingActive)
        {
            return;
        }

        switch (m_ScrollType)
        {
            case ScrollType.SCROLL_DOWN:
            {
                // The delay is spent before any movement or scroll time accrues.
                m_ScrollDelay -= Time.deltaTime;

                if (m_ScrollDelay <= 0)
                {
                    m_ScrollTime += Time.deltaTime;

                    if (m_ScrollTime < m_MaxScrollTime)
                    {
                        // The sine factor rises from 0, peaks at half the run and falls back; in a
                        // 2 s run, 0.5 s gives about 0.71 of speed and 1 s the full speed.
                        float increment = Mathf.Sin((m_ScrollTime / m_MaxScrollTime) * Mathf.PI) * m_ScrollSpeed;
                        transform.position += Vector3.down * increment;

                        float delta = transform.position.y - m_FinishPositionY;

                        // Wraps once per frame: with start 5 and finish -5, y -5.3 gives delta
                        // -0.3 and y 4.7.
                        if (delta < 0)
                        {
                            transform.position = (new Vector3(transform.position.x, m_StartPositionY + delta, transform.position.z));
                        }

                        m_ShiftedDistance += increment;

                        // This is a threshold test. If one frame moves the rounded-up cell count
                        // past 20, the jump still fires once for this spin.
                        if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized)
                        {
                            MoveOn(m_RandomIndex);
                            m_CanRandomize = false;
                        }
                    }
                    else
                    {
                        // Makes sure the jump still happens once when the run ends before 20 cells
                        // were covered.
                        if (m_CanRandomize)
                        {
                            MoveOn(m_RandomIndex);
                            m_CanRandomize = false;
                        }
                        // Rounds up to the cell boundary at or above y, since settling only moves
                        // up; cell height 2, y -3.4 gives ceil(-1.7) = -1, target -2, index 0.
                        m_TargetCellPosY = Mathf.CeilToInt(transform.position.y / m_CellHeight) * m_CellHeight;
                        m_ScrollType = ScrollType.SCROLL_UP;

                        int index = (int)Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                        m_SlotMachine.OnSymbolFinished(m_ReelIndex, index, this);
                    }
                }

                break;
            }

            case ScrollType.SCROLL_UP:
            {
                // The snap below removes any overshoot from the last upward step.
                if (transform.position.y < m_TargetCellPosY)
                {
                    transform.position += Vector3.up * m_ReversScrollSpeed * Time.deltaTime;
                }
                else
                {
                    transform.position = (new Vector3(transform.position.x, m_TargetCellPosY, transform.position.z));
                    m_IsScrollingActive = false;

                    int index = (int)Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                    // Reached once per spin, after the symbol rests on its cell and scrolling is
                    // off.
                    m_SlotMachine.OnSymbolStopped(m_ReelIndex, index, this);
                }

                break;
            }
        }

        CheckVisibleState();
    }

    /// <summary>
    /// The visible band is ±(SymbolsCount + 1) × cell height / 2, e.g. 3 and height 2 give ±4;
    /// outside it both sprites and the Animator are disabled.
    /// </summary>
    private void CheckVisibleState()
    {
        float min = ((CSlotMachineBase.SymbolsCount + 1) * m_CellHeight) / 2;
        float max = -((CSlotMachineBase.SymbolsCount + 1) * m_CellHeight) / 2;

        m_IsVisible = transform.position.y <= min && transform.position.y >= max;

        GetComponent<SpriteRenderer>().enabled = m_IsVisible;
        m_LastCadrSpriteRenderer.enabled = m_IsVisible;
        GetComponent<Animator>().enabled = m_IsVisible;
    }

    public override bool IsWild()
    {
        return Type == ESymbolTypeBookOfStars.ST_WILD;
    }

    public override bool IsScatter()
    {
        return Type == ESymbolTypeBookOfStars.ST_WILD;
    }
    /// <summary>
    /// Changing Type alters IsWild, GetSymbolType and the win-state choice: an active ring becomes
    /// ST_WILD with the default material forced, an inactive one ST_RINGOFF in gray scale.
    /// </summary>
    public void SetIsActiveRing(bool IsExtraBetActive)
    { 
        IsActiveRing = IsExtraBetActive;

        if (IsActiveRing)
        {
            SetDefaultMode(true);
            Type = ESymbolTypeBookOfStars.ST_WILD;
        }
        else
        {
            SetGrayScaleMode();
            Type = ESymbolTypeBookOfStars.ST_RINGOFF;
        }
    }
}
