/*
 * Moves a single symbol down its reel during a spin and switches its animation, material and
 * colour for wins and bonuses. Init fixes the wrap range and caches the base animator controller.
 * StartSpin arms Update, which runs a delay, then a sine-eased descent with one random jump via
 * MoveOn, then a short climb onto a cell boundary. Along the way it notifies the slot machine with
 * the row through OnSymbolFinished and OnSymbolStopped. Visibility is recomputed after every move.
 */
using UnityEngine;

public class CSymbolBookOfMaya : CSymbolBase
{
    public string Prefix;
    public ESymbolTypeBookOfMaya Type;
    public CPayData[] PayData;
    public Sprite BonusIconOnReeel;
    public Sprite BonusIconOnHUD;
    public Material DefaultMaterial;
    public Material GrayScaleMaterial;
    public GameObject LastCadr;

    private float BaseOrder = 1000f;
    /// <summary>
    /// Applied with deltaTime during settling, so it is in units per second.
    /// </summary>
    private float m_ReversScrollSpeed = 2.5f;
    private float m_ScrollSpeed;
    private float m_MaxScrollTime;
    private float m_ScrollTime;
    private float m_ScrollDelay;
    private bool m_IsScrollingActive;
    private int m_ShiftedCellsToRamdomized = 20; // after this many cells skips we spin randomly

    private ScrollType m_ScrollType;
    private enum ScrollType
    {
        SCROLL_DOWN,
        SCROLL_UP
    }

    private float m_CellHeight;
    private float m_TargetCellPosY;

    /// <summary>
    /// Played by HideWonEffect, and reset by StopSpin and MoveOn.
    /// </summary>
    private string m_StateName = "Base";

    private CSlotMachineBookOfMaya m_SlotMachine;
    private int m_ReelIndex;
    private float m_StartPositionY;
    private float m_FinishPositionY;
    private Animator m_Animator;
    private RuntimeAnimatorController m_BaseAnimatorController;
    /// <summary>
    /// Summed per-frame speeds; once the rounded-up cell count reaches 20, the jump fires.
    /// </summary>
    private float m_ShiftedDistance;
    private int m_RandomIndex;
    /// <summary>
    /// Reset to true by StartSpin and false by MoveOn, limiting Update to one jump per spin.
    /// </summary>
    private bool m_CanRandomize;
    private Color m_BaseColor;
    private SpriteRenderer m_LastCadrSpriteRenderer;
    private bool m_IsVisible;

    /// <summary>
    /// Required before StartSpin or MoveOn, since both use the cell height, wrap range and cached
    /// animator. The controller present now is the one SetBaseAnimatorController restores.
    /// </summary>
    public void Init(CSlotMachineBookOfMaya _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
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

        this.gameObject.SetActive(true);
    }

    public void StartSpin(float _MaxScrollTime, float _ScrollSpeed, float _ScrollDelay, int _RandomIndex)
    {
        // Returns the animator to its idle state before scrolling.
        this.HideWonEffect();
        m_IsScrollingActive = true;
        m_MaxScrollTime = _MaxScrollTime;
        m_ScrollDelay = _ScrollDelay;
        m_ScrollSpeed = _ScrollSpeed;
        m_ScrollTime = 0;
        m_ScrollType = ScrollType.SCROLL_DOWN;
        m_RandomIndex = _RandomIndex;

        m_ShiftedDistance = 0f;
        m_CanRandomize = true;
    }

    public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
    {
        // Extra time is added only while descending; after the switch to SCROLL_UP the call
        // changes nothing.
        if (m_ScrollType == ScrollType.SCROLL_DOWN)
        {
            m_MaxScrollTime += _ScrollTime;
            m_ScrollSpeed = _ScrollSpeed;
        }
    }

    public void StopSpin()
    {
        if (m_ScrollType == ScrollType.SCROLL_DOWN)
        {
            // Setting the clock to 90% of the maximum leaves the last, slowest tenth of the sine
            // curve, at about 0.31 of peak speed or less.
            m_ScrollTime = 0.9f * m_MaxScrollTime;
        }

        this.SetDefaultMode();

        this.SetBaseAnimatorController();
        m_StateName = "Base";
        this.HideWonEffect();
    }

    public void MoveOn(int _Index)
    {
        m_CanRandomize = false;

        // Parsed as ((-_Index) * h) % span, where span is start - finish. The result is at most
        // one span and downward for positive indexes. With h = 1, start 4, finish -3 and index 9:
        // 9 % 7 gives a shift of -2, and y = -2 becomes -4, which wraps to 4 - 4 + 3 = 3.
        float l_Shift = - _Index * m_CellHeight % (m_StartPositionY - m_FinishPositionY);
        float l_Offset = this.transform.position.y + l_Shift;
        if (l_Offset <= m_FinishPositionY)
        {
            l_Offset = m_StartPositionY + l_Offset - m_FinishPositionY;
        } else
        if (l_Offset >= m_StartPositionY)
        {
            l_Offset = m_FinishPositionY + l_Offset - m_StartPositionY;
        }
        this.transform.position = new Vector3(this.transform.position.x, l_Offset, this.transform.position.z);
        CheckVisibleState();


        this.SetDefaultMode();

        this.SetBaseAnimatorController();
        m_StateName = "Base";
        // A bonus game whose bonus icon type equals this symbol's type makes it idle in "Bonus".
        if ((m_SlotMachine.IsBonusGameActive() && m_SlotMachine.GetBonusIconType() == Type) || m_Animator.runtimeAnimatorController != m_BaseAnimatorController)
        {
            m_StateName = "Bonus";
        }
        this.HideWonEffect();
    }

    public void SetPosition(Vector2 _Position)
    {
        this.transform.position = new Vector3(_Position.x, _Position.y, BaseOrder);
        CheckVisibleState();
    }

    public void ShowWonEffect(EWonType _WonType)
    {
        this.SetDefaultMode();

        string l_WinAnimationName = "BaseWon";
        // Chooses the clip in order: any non-base controller gives BonusWon; a WT_BONUS win on the
        // bonus symbol during a bonus game gives BonusWon; WT_EXTRA gives ExtraWon; a scatter win
        // on a wild gives BonusWon. Otherwise BaseWon plays.
        if (m_Animator.runtimeAnimatorController != m_BaseAnimatorController)
        {
            l_WinAnimationName = "BonusWon";
        } else
        if (m_SlotMachine.IsBonusGameActive() && m_SlotMachine.GetBonusIconType() == Type && _WonType == EWonType.WT_BONUS)
        {
            l_WinAnimationName = "BonusWon";
        } else
        {
            switch (_WonType)
            {
                case EWonType.WT_EXTRA:
                l_WinAnimationName = "ExtraWon";
                break;
                case EWonType.WT_SCATTER:
                if (this.Type == ESymbolTypeBookOfMaya.ST_WILD)
                {
                    l_WinAnimationName = "BonusWon";
                }
                break;
            }
        }

        m_Animator.PlayInFixedTime(l_WinAnimationName);
    }

    public void HideWonEffect()
    {
        m_Animator.PlayInFixedTime(m_StateName);
    }

    public ESymbolTypeBookOfMaya GetSymbolType()
    {
        return this.Type;
    }

    public int GetIndexOnReel()
    {
        // Row from height: ceil(y / h) + 1, so y = h gives 2 and y = -0.5h gives 1.
        return Mathf.CeilToInt(this.transform.position.y / m_CellHeight) + 1;
    }

    public RuntimeAnimatorController GetAnimatorController()
    {
        return m_BaseAnimatorController;
    }

    public void SetBonusAnimatorController(RuntimeAnimatorController _BonusAnimatorController)
    {
        m_Animator.runtimeAnimatorController = _BonusAnimatorController;
        m_StateName = "Bonus";
        this.HideWonEffect();
    }

    public void SetBaseAnimatorController()
    {
        m_Animator.runtimeAnimatorController = m_BaseAnimatorController;
        this.HideWonEffect();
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

    public int GetCost(int _Count)
    {
        // Stays -1 when no PayData entry has the requested Count.
        int l_Cost = -1;
        foreach (CPayData l_PayData in PayData)
        {
            if (l_PayData.Count == _Count)
            {
                return l_PayData.Cost;
            }
        }
        return l_Cost;
    }

    public int GetMinSize()
    {
        // The reel count is the upper limit: counts {2, 3, 5} on 5 reels give 2.
        int l_Size = m_SlotMachine.GetReelsCount();

        foreach (CPayData l_PayData in PayData)
        {
            if (l_PayData.Count < l_Size)
            {
                l_Size = l_PayData.Count;
            }
        }

        return l_Size;
    }

    public void SetBaseColor()
    {
        GetComponent<SpriteRenderer>().color = m_BaseColor;
        m_LastCadrSpriteRenderer.color = m_BaseColor;
    }

    public void SetDarkColor()
    {
        // Darkens to half brightness with alpha unchanged, applied to the symbol and LastCadr
        // alike.
        Color l_Color = m_BaseColor;
        l_Color.r /= 2;
        l_Color.g /= 2;
        l_Color.b /= 2;
        GetComponent<SpriteRenderer>().color = l_Color;
        m_LastCadrSpriteRenderer.color = l_Color;
    }

    public void SetGrayScaleMode()
    {
        GetComponent<SpriteRenderer>().material = GrayScaleMaterial;
    }

    public void SetDefaultMode()
    {
        GetComponent<SpriteRenderer>().material = DefaultMaterial;
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_IsScrollingActive)
        {
            return;
        }
        switch (m_ScrollType)
        {
            case ScrollType.SCROLL_DOWN:
                // The delay runs down first; each symbol may start moving at a different frame.
                m_ScrollDelay -= Time.deltaTime;

                if (m_ScrollDelay > 0)
                {
                    break;
                }

                m_ScrollTime += Time.deltaTime;

                if (m_ScrollTime < m_MaxScrollTime)
                {
                    // The sine makes the speed rise from zero and fall back to zero by
                    // m_MaxScrollTime. Its value is added once per frame, so the distance covered
                    // per second depends on frame rate.
                    float l_CurrentScrollSpeed = Mathf.Sin(m_ScrollTime / m_MaxScrollTime * Mathf.PI) * m_ScrollSpeed;
                    this.transform.position += Vector3.down * l_CurrentScrollSpeed;

                    float l_Delta = this.transform.position.y - m_FinishPositionY;
                    // An overshoot below the finish height reappears below the start height by the
                    // same amount.
                    if (l_Delta < 0)
                    {
                        this.transform.position = new Vector3(this.transform.position.x, m_StartPositionY + l_Delta, this.transform.position.z);
                    }

                    m_ShiftedDistance += l_CurrentScrollSpeed;

                    // Triggers once the rounded-up number of travelled cells reaches 20.
                    if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized)
                    {
                        MoveOn(m_RandomIndex);
                    }
                }
                else
                {
                    // A spin that ends before reaching the count still makes its jump.
                    if (m_CanRandomize)
                    {
                        MoveOn(m_RandomIndex);
                    }

                    // The ceiling picks the boundary at or above the symbol, so the SCROLL_UP
                    // phase never moves down.
                    m_TargetCellPosY = Mathf.CeilToInt(transform.position.y / m_CellHeight) * m_CellHeight;
                    m_ScrollType = ScrollType.SCROLL_UP;

                    // This is the same row number GetIndexOnReel would give once the symbol rests
                    // at the target.
                    int l_Index = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                    m_SlotMachine.OnSymbolFinished(m_ReelIndex, l_Index, this);
                }
                break;
            case ScrollType.SCROLL_UP:
                // Moves up by 2.5 × deltaTime per frame, then clamps onto the target and ends
                // scrolling.
                if (this.transform.position.y < m_TargetCellPosY)
                {
                    this.transform.position += Vector3.up * m_ReversScrollSpeed * Time.deltaTime;
                } else
                {
                    this.transform.position = new Vector3(this.transform.position.x, m_TargetCellPosY, this.transform.position.z);
                    m_IsScrollingActive = false;
                    int l_Index = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                    m_SlotMachine.OnSymbolStopped(m_ReelIndex, l_Index, this);
                }
                break;
        }
        CheckVisibleState();
    }

    private void CheckVisibleState()
    {
        // Symbols inside ±(SymbolsCount + 1) × h / 2 are drawn and animated; those outside have
        // both renderers and the animator disabled.
        float l_MaxY = (CSlotMachineBase.SymbolsCount + 1) * m_CellHeight / 2;
        float l_MinY = -(CSlotMachineBase.SymbolsCount + 1) * m_CellHeight / 2;
        m_IsVisible = this.transform.position.y <= l_MaxY && this.transform.position.y >= l_MinY;
        GetComponent<SpriteRenderer>().enabled = m_IsVisible;
        m_LastCadrSpriteRenderer.enabled = m_IsVisible;
        GetComponent<Animator>().enabled = m_IsVisible;
    }

    public override bool IsWild()
    {
        return Type == ESymbolTypeBookOfMaya.ST_WILD;
    }

    public override bool IsScatter()
    {
        return Type == ESymbolTypeBookOfMaya.ST_WILD;
    }
}
