/*
 * A reel symbol moves itself down its reel on its own timer and wraps from the finish height back
 * to the start height. Partway through each spin it jumps once by a given number of cells. When
 * its time runs out it reports to the slot machine with OnSymbolFinished, eases up to the cell
 * boundary above, and reports again with OnSymbolStopped. Init must run first, because every other
 * method relies on the animator, cell height, bounds and renderers it caches. Between spins the
 * slot machine drives its win and bonus animation states, dim and grayscale looks, pay-table
 * lookups and position. Outside the visible band the symbol switches off its renderers and
 * animator.
 */
using UnityEngine;

public class CSymbolWildNightHunter : CSymbolBase
{
    /// <summary>
    /// Used as the z coordinate by SetPosition, whatever position is passed in.
    /// </summary>
    private float BaseOrder = 1000;
    public string Prefix;
    public ESymbolTypeWildNightHunter Type;
    public CPayData[] PayData;

    public Sprite BonusIconOnReeel;
    public Sprite BonusIconOnHUD;

    public Material DefaultMaterial;
    public Material GrayScaleMaterial;

    private enum ScrollType
    {
        SCROLL_DOWN,
        SCROLL_UP
    }

    public GameObject LastCadr;

    /// <summary>
    /// Upward settle speed in world units per second; unlike the downward scroll it is scaled by
    /// Time.deltaTime.
    /// </summary>
    private float m_ReversScrollSpeed = 2.5f;
    private float m_ScrollSpeed;
    private float m_MaxScrollTime;
    private float m_ScrollTime;
    private float m_ScrollDelay;
    private bool m_IsScrollingActive = false;
    private ScrollType m_ScrollType = ScrollType.SCROLL_DOWN;
    private float m_CellHeight;
    private float m_TargetCellPosY;

    private CSlotMachineWildNightHunter m_SlotMachine;
    private int m_ReelIndex;
    private float m_StartPositionY;
    private float m_FinishPositionY;

    private Animator m_Animator;
    private RuntimeAnimatorController m_BaseAnimatorController;
    /// <summary>
    /// Animator state that HideWonEffect returns to: "Base" normally, "Bonus" after
    /// SetBonusAnimatorController, and reset to "Base" by MoveOn.
    /// </summary>
    private string m_StateName = "Base";

    private float m_ShiftedDistance = 0;
    private int m_RandomIndex;
    private bool m_CanRandomize = false;
    /// <summary>
    /// Number of cells, rounded up, that must scroll past before the one-time jump by m_RandomIndex
    /// happens.
    /// </summary>
    private int m_ShiftedCellsToRamdomized = 20;

    private Color m_BaseColor;
    private SpriteRenderer m_LastCadrSpriteRenderer;

    private bool m_IsVisible;

    /// <summary>
    /// Must run before StartSpin, Update or any colour or visibility call, since those read the
    /// fields cached here.
    /// </summary>
    public void Init(CSlotMachineWildNightHunter _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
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
    
    // spin functions
    //-----------------------------------------------------------------------------
    public void StartSpin(float _MaxScrollTime, float _ScrollSpeed, float _ScrollDelay, int _RandomIndex)
    {
        // Clears any win animation left from the previous spin before the symbol starts moving.
        HideWonEffect();

        m_IsScrollingActive = true;
        m_MaxScrollTime = _MaxScrollTime;
        m_ScrollDelay = _ScrollDelay;
        m_ScrollSpeed = _ScrollSpeed;
        m_ScrollTime = 0;
        m_ScrollType = ScrollType.SCROLL_DOWN;
        m_RandomIndex = _RandomIndex;
        m_ShiftedDistance = 0;
        // Re-arms the one-time jump for this spin.
        m_CanRandomize = true;
    }

    /// <summary>
    /// Only extends the downward phase; once the symbol is settling upward, extra time and speed
    /// are ignored.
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
            // Skips to 90% of the sine curve, where the per-frame step is about sin(0.9π) ≈ 0.31
            // of the speed, so the reel finishes within the last tenth of its time.
            m_ScrollTime = m_MaxScrollTime * 0.9f; //quick mode
        }
    }
    
    /// <summary>
    /// Shifts the symbol down by _Index cells modulo the reel length, wrapping past either bound.
    /// For example, with cell height 1, start 3 and finish -3, index 8 gives offset -8 % 6 = -2;
    /// from y -2 the new y is -4, which wraps to 3 + (-4) + 3 = 2.
    /// </summary>
    public void MoveOn(int _Index)
    {
        float offset = -_Index * m_CellHeight % (m_StartPositionY - m_FinishPositionY);
        float newPos = transform.position.y + offset;
        if (newPos <= m_FinishPositionY)
            newPos = m_StartPositionY + newPos - m_FinishPositionY;
        else if (newPos >= m_StartPositionY)
            newPos = m_FinishPositionY + newPos - m_StartPositionY;

        transform.position = new Vector3(transform.position.x, newPos, transform.position.z);
        CheckVisibleState();
        // Also resets material, animator controller and state, so a symbol reused after a bonus or
        // win shows its plain look.
        SetDefaultMode();
        SetBaseAnimatorController();
        m_StateName = "Base";
        HideWonEffect();
    }

    public void SetPosition(Vector2 _Position)
    {
        transform.position = new Vector3(_Position.x, _Position.y, BaseOrder);
        CheckVisibleState();
    }

    public void ShowWonEffect(EWonType _WonType)
    {
        SetDefaultMode();

        string stateName = "BaseWon";

        m_Animator.PlayInFixedTime(stateName);
    }

    public void HideWonEffect()
    {
        m_Animator.PlayInFixedTime(m_StateName);
    }

    public ESymbolTypeWildNightHunter GetSymbolType()
    {
        return Type;
    }

    /// <summary>
    /// Maps height to a 1-based row by rounding up. With cell height 1, y 0 gives 1, y -0.5 gives
    /// 1, and y -1 gives 0.
    /// </summary>
    public int GetIndexOnReel()
    {
        return Mathf.CeilToInt(transform.position.y / m_CellHeight) + 1;
    }

    public RuntimeAnimatorController GetAnimatorController()
    {
        return m_BaseAnimatorController;
    }

    public void SetBonusAnimatorController(RuntimeAnimatorController _BonusAnimatorController)
    {
        m_Animator.runtimeAnimatorController = _BonusAnimatorController;
        m_StateName = "Bonus";
        HideWonEffect();
    }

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
    /// Returns the cost of the first pay entry whose Count equals _Count, or -1 when none matches.
    /// </summary>
    public int GetCost(int _Count)
    {
        int cost = -1;
        foreach (CPayData payData in PayData)
        {
            if (payData.Count == _Count)
                return payData.Cost;
        }
        return cost;
    }

    /// <summary>
    /// Smallest Count among the pay entries, capped at the reel count; with no pay entries it
    /// returns the reel count.
    /// </summary>
    public int GetMinSize()
    {
        int minSize = m_SlotMachine.GetReelsCount();
        foreach (CPayData payData in PayData)
        {
            if (payData.Count < minSize)
            {
                minSize = payData.Count;
            }
        }
        return minSize;
    }

    public void SetBaseColor()
    {
        GetComponent<SpriteRenderer>().color = m_BaseColor;
        m_LastCadrSpriteRenderer.color = m_BaseColor;
    }

    /// <summary>
    /// Halves RGB from the cached base colour and keeps alpha, so repeated calls do not darken
    /// further.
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

    public void SetDefaultMode()
    {
        GetComponent<SpriteRenderer>().material = DefaultMaterial;
    }
    
#region update functions
    // Update is called once per frame
    void Update()
    {
        if (!m_IsScrollingActive)
            return;

        switch (m_ScrollType)
        {
            case ScrollType.SCROLL_DOWN:
                updateScrollDownProcess();
                break;
            case ScrollType.SCROLL_UP:
                updateScrollUpProcess();
                break;
        }
        CheckVisibleState();
    }

    /// <summary>
    /// Downward phase: waits out the start delay, then moves the symbol every frame until
    /// m_MaxScrollTime is used up.
    /// </summary>
    private void updateScrollDownProcess()
    {
        // The delay keeps shrinking below zero after it expires, which is harmless because only
        // its sign is checked.
        m_ScrollDelay -= Time.deltaTime;
        if (m_ScrollDelay > 0)
            return;
        m_ScrollTime += Time.deltaTime;
        if (m_ScrollTime < m_MaxScrollTime)
        {
            // Per-frame step, not multiplied by deltaTime, following a sine arc that rises from 0
            // to the full speed at mid-time and falls back. For example, with T = 2 and t = 1 the
            // step is sin(π/2) × speed, the full speed.
            float offset = Mathf.Sin((m_ScrollTime / m_MaxScrollTime) * Mathf.PI) * m_ScrollSpeed;
            transform.position += Vector3.down * offset;
            float newYPos = transform.position.y - m_FinishPositionY;
            // Below the finish height the symbol reappears at the start height minus the
            // overshoot.
            if (newYPos < 0)
                transform.position = new Vector3(transform.position.x, m_StartPositionY + newYPos, transform.position.z);

            m_ShiftedDistance += offset;
            // Fires on the first frame whose rounded-up count of shifted cells reaches
            // m_ShiftedCellsToRamdomized. m_CanRandomize limits this jump to the random index to
            // once per spin.
            if (m_CanRandomize && (Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized))
            {
                MoveOn(m_RandomIndex);
                m_CanRandomize = false;
            }
        }
        else
        {
            // If time ran out before enough cells passed, the jump is applied now, so every spin
            // applies the random index once.
            if (m_CanRandomize)
            {
                MoveOn(m_RandomIndex);
                m_CanRandomize = false;
            }

            // Ceil picks the cell boundary at or above the current height, so the settle always
            // moves up. For example, with cell height 1, y -1.3 targets -1.
            m_TargetCellPosY = Mathf.CeilToInt(transform.position.y / m_CellHeight) * m_CellHeight;
            m_ScrollType = ScrollType.SCROLL_UP;
            int indexOnReel = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
            // Reported with the row index of the target before the upward settle begins.
            m_SlotMachine.OnSymbolFinished(m_ReelIndex, indexOnReel, this);
        }
    }

    private void updateScrollUpProcess()
    {
        if (transform.position.y < m_TargetCellPosY)
        {
            transform.position += Vector3.up * m_ReversScrollSpeed * Time.deltaTime;
        }
        else
        {
            // Snaps to the exact target so any overshoot from the last step is removed.
            transform.position = new Vector3(transform.position.x, m_TargetCellPosY, transform.position.z);
            m_IsScrollingActive = false;
            int indexOnReel = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
            m_SlotMachine.OnSymbolStopped(m_ReelIndex, indexOnReel, this);
        }
    }

    private void CheckVisibleState()
    {
        // The visible band spans ±(SymbolsCount + 1)/2 cells around y 0. For example, with
        // SymbolsCount 3 and cell height 1 it spans -2 to 2.
        float visibleYFirst = (CSlotMachineBase.SymbolsCount + 1) * m_CellHeight / 2;
        float visibleYSecond = -(CSlotMachineBase.SymbolsCount + 1) * m_CellHeight / 2;

        m_IsVisible = transform.position.y <= visibleYFirst && transform.position.y >= visibleYSecond;

        // The symbol's renderer, the LastCadr renderer and the animator are all switched off
        // outside the band.
        GetComponent<SpriteRenderer>().enabled = m_IsVisible;
        m_LastCadrSpriteRenderer.enabled = m_IsVisible;
        GetComponent<Animator>().enabled = m_IsVisible;
    }
#endregion
    
    public override bool IsWild()
    {
        return Type == ESymbolTypeWildNightHunter.ST_WILD;
    }

    public override bool IsScatter()
    {
        return Type == ESymbolTypeWildNightHunter.ST_SCATTER;
    }
}
