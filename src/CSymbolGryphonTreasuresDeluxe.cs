/*
 * Moves one reel symbol through a spin and answers pay-table, tint and animation requests for it.
 * Init caches the machine, reel index, cell height, wrap band and renderers, so it must run before
 * any other call. StartSpin arms a downward scroll that Update advances every frame, wrapping from
 * the finish Y back to the start Y. After about twenty cells of travel, or when the timed scroll
 * ends, MoveOn jumps the symbol by the spin's index. The symbol then climbs onto the cell boundary
 * at or above it, reporting OnSymbolFinished and then OnSymbolStopped to the machine.
 */
using UnityEngine;

public class CSymbolGryphonTreasuresDeluxe : CSymbolBase
{
    private enum ScrollType
    {
        SCROLL_DOWN,
        SCROLL_UP
    }

    private static float BaseOrder = 1000;

    public string Prefix;

    public ESymbolTypeGryphonTreasuresDeluxe Type;

    public CPayData[] PayData;

    public Material DefaultMaterial;

    public GameObject LastCadr;

    private float m_ScrollSpeed;
    private float m_MaxScrollTime;
    private float m_ScrollTime;
    private float m_ScrollDelay;
    private bool m_IsScrollingActive;
    private ScrollType m_ScrollType;
    /// <summary>
    /// Upward snap speed in world units per second, because Update scales it by Time.deltaTime.
    /// </summary>
    private float m_ReversScrollSpeed = 2.5f;

    private int m_ShiftedCellsToRamdomized = 20;

    private float m_CellHeight;
    private float m_TargetCellPosY;

    private CSlotMachineGryphonTreasuresDeluxe m_SlotMachine;
    private int m_ReelIndex;

    /// <summary>
    /// The wrap math in Update and MoveOn takes the start Y to lie above the finish Y.
    /// </summary>
    private float m_StartPositionY;
    private float m_FinishPositionY;

    private Animator m_Animator;
    private RuntimeAnimatorController m_BaseAnimatorController;

    /// <summary>
    /// m_ShiftedDistance sums this spin's downward steps, and m_CanRandomize lets the MoveOn jump
    /// happen once per StartSpin.
    /// </summary>
    private float m_ShiftedDistance;
    private int m_RandomIndex;
    private bool m_CanRandomize;

    private Color m_BaseColor;
    private SpriteRenderer m_LastCadrSpriteRenderer;

    private bool m_IsVisible;

    private string m_StateName = "Base";


    public void Init(CSlotMachineGryphonTreasuresDeluxe _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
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
    /// HideWonEffect uses the animator cached by Init. Movement waits until Update has counted the
    /// delay down to zero.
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
    /// This only acts during the downward phase, and a longer max time lowers the sine phase. For
    /// example, t=1 s and T=2 s give full speed, but adding 2 s gives sin(π/4)≈0.71 of the new
    /// speed.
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
    /// Scroll time jumps to 90% of the max, so only the easing tail is left: with T=3 s, 0.3 s
    /// remain.
    /// </summary>
    public void StopSpin()
    {
        if (m_ScrollType == ScrollType.SCROLL_DOWN)
        {
            m_ScrollTime = m_MaxScrollTime * 0.9f;
        }
    }

    /// <summary>
    /// Float % keeps the dividend's sign, so a positive index shifts down by less than one band
    /// height and a negative one shifts up. With cell 1, start 5 and finish -5, index 13 gives -3,
    /// and from y=-4 the target -7 wraps to 5 + (-7) + 5 = 3.
    /// </summary>
    public void MoveOn(int _Index)
    {
        float distance = (-_Index * m_CellHeight) % (m_StartPositionY - m_FinishPositionY);

        float targetPositionY = transform.position.y + distance;

        if (targetPositionY <= m_FinishPositionY)
        {
            targetPositionY = m_StartPositionY + targetPositionY - m_FinishPositionY;
        }
        else if (targetPositionY >= m_StartPositionY)
        {
            targetPositionY = m_FinishPositionY + targetPositionY - m_StartPositionY;
        }

        transform.position = (new Vector3(transform.position.x, targetPositionY, transform.position.z));
        // Visibility is set before the animator calls below, so the animator's enabled flag
        // matches the new position.
        CheckVisibleState();

        // The base controller is put back on every jump, and HideWonEffect at the end plays Base.
        SetDefaultMode();
        SetBaseAnimatorController();

        m_StateName = "Base";

        HideWonEffect();
    }

    public void SetPosition(Vector2 _Position)
    {
        transform.position = (new Vector3(_Position.x, _Position.y, BaseOrder));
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

    public ESymbolTypeGryphonTreasuresDeluxe GetSymbolType()
    {
        return Type;
    }

    /// <summary>
    /// This is the same formula Update uses for its reports: with cell height 1, y=0.3 gives
    /// ceil(0.3)+1 = 2 and y=0 gives 1.
    /// </summary>
    public int GetIndexOnReel()
    {
        return (int)Mathf.CeilToInt(transform.position.y / m_CellHeight) + 1;
    }

    public void SetBaseAnimatorController()
    {
        m_Animator.runtimeAnimatorController = m_BaseAnimatorController;
        HideWonEffect();
    }

    public override CPayData[] GetPayData()
    {
        return PayData;
    }

    /// <summary>
    /// Returns the cost of the first entry whose Count matches exactly, or -1 when none matches,
    /// including when PayData is empty.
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
    /// The search starts from the reel count, so the result never exceeds it and an empty PayData
    /// yields it. Counts {3,4,5} on five reels give 3.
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
    /// The dark color is always built from the cached base color, so repeated calls do not
    /// compound, and alpha is kept: (1,0.8,0.6,1) becomes (0.5,0.4,0.3,1).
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
    }

    public void SetDefaultMode()
    {
        GetComponent<SpriteRenderer>().material = DefaultMaterial;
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
                m_ScrollDelay -= Time.deltaTime;

                if (m_ScrollDelay <= 0)
                {
                    m_ScrollTime += Time.deltaTime;

                    if (m_ScrollTime < m_MaxScrollTime)
                    {
                        // The step is per frame and follows half a sine wave over the max time:
                        // zero at the start, full speed at T/2, zero again at T. With T=2 s, t=0.2
                        // s gives about 0.31 of the speed.
                        float increment = Mathf.Sin((m_ScrollTime / m_MaxScrollTime) * Mathf.PI) * m_ScrollSpeed;
                        transform.position += Vector3.down * increment;

                        float delta = transform.position.y - m_FinishPositionY;

                        // With start 5 and finish -5, y=-5.3 gives delta -0.3, so the symbol
                        // reappears at 4.7 and keeps its overshoot.
                        if (delta < 0)
                        {
                            transform.position = (new Vector3(transform.position.x, m_StartPositionY + delta, transform.position.z));
                        }

                        m_ShiftedDistance += increment;

                        // Fires on the first frame where the rounded-up shifted cell count reaches
                        // 20.
                        if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized)
                        {
                            MoveOn(m_RandomIndex);
                            m_CanRandomize = false;
                        }
                    }
                    else
                    {
                        // If the downward phase ends before twenty cells, for example after
                        // StopSpin, the jump still happens here so that the final cell includes
                        // it.
                        if (m_CanRandomize)
                        {
                            MoveOn(m_RandomIndex);
                            m_CanRandomize = false;
                        }

                        // Rounds up to the cell boundary at or above the symbol: with cell 1,
                        // y=-1.4 gives -1, so the climb is under one cell.
                        m_TargetCellPosY = Mathf.CeilToInt(transform.position.y / m_CellHeight) * m_CellHeight;
                        m_ScrollType = ScrollType.SCROLL_UP;

                        int index = (int)Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                        // This is sent when the downward phase ends, before the climb.
                        // OnSymbolStopped follows once the target is reached.
                        m_SlotMachine.OnSymbolFinished(m_ReelIndex, index, this);
                    }
                }

                break;
            }

            case ScrollType.SCROLL_UP:
            {
                if (transform.position.y < m_TargetCellPosY)
                {
                    transform.position += Vector3.up * m_ReversScrollSpeed * Time.deltaTime;
                }
                else
                {
                    transform.position = (new Vector3(transform.position.x, m_TargetCellPosY, transform.position.z));
                    m_IsScrollingActive = false;

                    int index = (int)Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                    m_SlotMachine.OnSymbolStopped(m_ReelIndex, index, this);
                }

                break;
            }
        }

        CheckVisibleState();
    }

    /// <summary>
    /// The visible band is centred on y=0 and spans SymbolsCount+1 cells: with 3 symbols and cell 1
    /// it runs from -2 to 2, ends included. Outside the band, both renderers and the animator are
    /// switched off.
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
        return Type == ESymbolTypeGryphonTreasuresDeluxe.ST_WILD;
    }

    public override bool IsScatter()
    {
        return Type == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER;
    }
}
