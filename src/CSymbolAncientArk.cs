/*
 * Drives one reel symbol of a slot machine. Init caches the owning machine, the reel index, the
 * vertical wrap range and the animator's starting controller, and must run before the other
 * methods. StartSpin arms a per-frame scroll in Update. Update moves the symbol down along a sine
 * speed curve, wraps it from the bottom of the range back to the top, and once per spin jumps it
 * by a given number of cells through MoveOn. When the scroll time runs out, it picks the next cell
 * boundary above, reports OnSymbolFinished, creeps up to that boundary and then reports
 * OnSymbolStopped. Between spins the machine switches animator controllers, win animations, tint
 * and material, and reads pay data to price runs of this symbol.
 */
using UnityEngine;

public class CSymbolAncientArk : CSymbolBase
{
    public string Prefix;
    public ESymbolTypeAncientArk Type;
    public CPayData[] PayData;
    public Sprite BonusIconOnReeel;
    public Sprite BonusWinIconOnReeel;
    public Sprite BonusIconOnHUD;
    public Material DefaultMaterial;
    public Material GrayScaleMaterial;
    public GameObject LastCadr;

    /// <summary>
    /// Z coordinate that SetPosition gives the symbol; only x and y come from the caller.
    /// </summary>
    private float BaseOrder = 1000f;
    /// <summary>
    /// Upward speed in world units per second for the settle after the downward scroll; unlike the
    /// downward speed, it is scaled by Time.deltaTime.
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
    /// Animator state that HideWonEffect returns to. It is "Bonus" after
    /// SetBonusAnimatorController, or when MoveOn finds this symbol is the active bonus icon, and
    /// "Base" otherwise.
    /// </summary>
    private string m_StateName = "Base";

    private CSlotMachineAncientArk m_SlotMachine;
    private int m_ReelIndex;
    private float m_StartPositionY;
    private float m_FinishPositionY;
    private Animator m_Animator;
    private RuntimeAnimatorController m_BaseAnimatorController;
    private float m_ShiftedDistance;
    private int m_RandomIndex;
    /// <summary>
    /// Allows the MoveOn jump once per spin; StartSpin sets it and MoveOn clears it.
    /// </summary>
    private bool m_CanRandomize;
    private Color m_BaseColor;
    private SpriteRenderer m_LastCadrSpriteRenderer;
    private bool m_IsVisible;

    /// <summary>
    /// Must run before any other method, because the others use the cached animator, cell height
    /// and LastCadr renderer. The controller present now becomes the base one that
    /// SetBaseAnimatorController restores.
    /// </summary>
    public void Init(CSlotMachineAncientArk _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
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

    /// <summary>
    /// Resets the per-spin state. Nothing moves until Update has counted down _ScrollDelay seconds,
    /// and _RandomIndex is the number of cells MoveOn later shifts the symbol by.
    /// </summary>
    public void StartSpin(float _MaxScrollTime, float _ScrollSpeed, float _ScrollDelay, int _RandomIndex)
    {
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

    /// <summary>
    /// Lengthens only a running downward phase and is ignored while the type is SCROLL_UP. Because
    /// the speed curve uses m_ScrollTime / m_MaxScrollTime, a longer total also changes where on
    /// the curve the current time falls.
    /// </summary>
    public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
    {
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
            // Skipping to 90% of the duration leaves only the slow tail of the sine curve, so the
            // reel settles quickly. Any start delay that remains must still run out first.
            m_ScrollTime = 0.9f * m_MaxScrollTime;
        }

        // Resets material, controller and idle state so that no bonus or grayscale look carries
        // over.
        this.SetDefaultMode();

        this.SetBaseAnimatorController();
        m_StateName = "Base";
        this.HideWonEffect();
    }

    /// <summary>
    /// Shifts the symbol down by _Index cells within the wrap range without animation, then
    /// rebuilds its idle look.
    /// </summary>
    public void MoveOn(int _Index)
    {
        m_CanRandomize = false;

        // Unary minus binds first, and C# % keeps the sign of the dividend: with height 1, span 10
        // and index 13, the shift is -3. The remainder keeps the shift shorter than one span, so a
        // single wrap is enough.
        float l_Shift = - _Index * m_CellHeight % (m_StartPositionY - m_FinishPositionY);
        float l_Offset = this.transform.position.y + l_Shift;
        // Example with finish -5 and start 5: y -3 plus a shift of -3 gives -6, which wraps to 5 +
        // (-6 - -5) = 4.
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
        // The idle state becomes Bonus when a bonus game is running and this symbol's type is the
        // machine's bonus icon type.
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

    /// <summary>
    /// Picks the win animation in priority order. A non-base controller gives BonusWon, and so does
    /// the active bonus icon winning WT_BONUS. Otherwise WT_EXTRA gives ExtraWon, WT_SCATTER on a
    /// wild gives BonusWon, and anything else keeps BaseWon.
    /// </summary>
    public void ShowWonEffect(EWonType _WonType)
    {
        this.SetDefaultMode();

        string l_WinAnimationName = "BaseWon";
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
                if (this.Type == ESymbolTypeAncientArk.ST_WILD)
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
        // Returns the animator to the idle state for the current mode. StartSpin, StopSpin, MoveOn
        // and the controller setters call it to cancel a win animation.
        m_Animator.PlayInFixedTime(m_StateName);
    }

    public ESymbolTypeAncientArk GetSymbolType()
    {
        return this.Type;
    }

    /// <summary>
    /// Uses the same rounding as the index that Update reports, so a symbol resting on a cell
    /// boundary gives the index passed to OnSymbolStopped.
    /// </summary>
    public int GetIndexOnReel()
    {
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

    public Sprite GetBonusWinIconOnReeel()
    {
        return BonusWinIconOnReeel;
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
    /// Returns the Cost of the first PayData entry whose Count equals _Count, or -1 when no entry
    /// matches.
    /// </summary>
    public int GetCost(int _Count)
    {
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

    /// <summary>
    /// Returns the smallest Count in PayData, capped at the reel count; with empty PayData, the
    /// reel count itself is returned.
    /// </summary>
    public int GetMinSize()
    {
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

    /// <summary>
    /// Halves the red, green and blue of the cached base colour and keeps its alpha, so (1, 0.8,
    /// 0.6, 1) becomes (0.5, 0.4, 0.3, 1). LastCadr gets the same tint.
    /// </summary>
    public void SetDarkColor()
    {
        Color l_Color = m_BaseColor;
        l_Color.r /= 2;
        l_Color.g /= 2;
        l_Color.b /= 2;
        GetComponent<SpriteRenderer>().color = l_Color;
        m_LastCadrSpriteRenderer.color = l_Color;
    }

    /// <summary>
    /// Only swaps the material; SetDefaultMode, StopSpin, MoveOn and ShowWonEffect put
    /// DefaultMaterial back.
    /// </summary>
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
                // The start delay counts down on every frame of the downward phase, and scroll
                // time advances only once the delay reaches zero or below.
                m_ScrollDelay -= Time.deltaTime;

                if (m_ScrollDelay > 0)
                {
                    break;
                }

                m_ScrollTime += Time.deltaTime;

                if (m_ScrollTime < m_MaxScrollTime)
                {
                    // Speed follows half a sine wave over the duration: zero at the start,
                    // m_ScrollSpeed halfway (t = T/2 gives sin(pi/2) = 1), and zero again at the
                    // end. It is a distance per frame, not per second.
                    float l_CurrentScrollSpeed = Mathf.Sin(m_ScrollTime / m_MaxScrollTime * Mathf.PI) * m_ScrollSpeed;
                    this.transform.position += Vector3.down * l_CurrentScrollSpeed;

                    // A symbol that passes below the finish line reappears below the start line by
                    // the same overshoot, so the reel loops.
                    float l_Delta = this.transform.position.y - m_FinishPositionY;
                    if (l_Delta < 0)
                    {
                        this.transform.position = new Vector3(this.transform.position.x, m_StartPositionY + l_Delta, this.transform.position.z);
                    }

                    m_ShiftedDistance += l_CurrentScrollSpeed;

                    // Once the rounded-up count of travelled cells reaches
                    // m_ShiftedCellsToRamdomized, MoveOn jumps the symbol by m_RandomIndex cells.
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

                    // The target is the nearest cell boundary at or above y, so the settle only
                    // moves up. Example with cell height 2: y -3.4 gives ceil(-1.7) = -1, a target
                    // of -2 and an index of 0.
                    m_TargetCellPosY = Mathf.CeilToInt(transform.position.y / m_CellHeight) * m_CellHeight;
                    m_ScrollType = ScrollType.SCROLL_UP;

                    int l_Index = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                    // Reported as soon as the downward phase ends; OnSymbolStopped follows after
                    // the settle.
                    m_SlotMachine.OnSymbolFinished(m_ReelIndex, l_Index, this);
                }
                break;
            case ScrollType.SCROLL_UP:
                if (this.transform.position.y < m_TargetCellPosY)
                {
                    // One step may pass the target; the next frame's else branch snaps the symbol
                    // back onto it.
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

    /// <summary>
    /// Shows the symbol only within half of (SymbolsCount + 1) cells above or below y 0;
    /// SymbolsCount 3 with height 2 gives -4 to 4. Outside that window, both renderers and the
    /// Animator are disabled.
    /// </summary>
    private void CheckVisibleState()
    {
        float l_MaxY = (CSlotMachineBase.SymbolsCount + 1) * m_CellHeight / 2;
        float l_MinY = -(CSlotMachineBase.SymbolsCount + 1) * m_CellHeight / 2;
        m_IsVisible = this.transform.position.y <= l_MaxY && this.transform.position.y >= l_MinY;
        GetComponent<SpriteRenderer>().enabled = m_IsVisible;
        m_LastCadrSpriteRenderer.enabled = m_IsVisible;
        GetComponent<Animator>().enabled = m_IsVisible;
    }

    public override bool IsWild()
    {
        return Type == ESymbolTypeAncientArk.ST_WILD;
    }

    public override bool IsScatter()
    {
        return Type == ESymbolTypeAncientArk.ST_WILD;
    }
}
