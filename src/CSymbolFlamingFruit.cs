/*
 * Handles one reel symbol that scrolls itself. The machine calls Init once and then StartSpin for
 * each spin. Update moves the sprite down along a sine speed curve, wrapping from the finish
 * height back to the start, and jumps it by a random cell count once it has travelled 20 cells or
 * when scrolling ends. It then eases up to the cell boundary above and reports the cell index
 * through OnSymbolFinished and then OnSymbolStopped. Animator state, colour and material switch
 * for win, bonus and dim displays, and the renderers are enabled only inside a band around the
 * reel window.
 */
using UnityEngine;

public class CSymbolFlamingFruit : CSymbolBase
{
    public string Prefix;
    public ESymbolTypeFlamingFruit Type;
    public CPayData[] PayData;
    public Sprite BonusIconOnReeel;
    public Sprite BonusIconOnHUD;
    public Material DefaultMaterial;
    public Material GrayScaleMaterial;
    public GameObject LastCadr;
    public GameObject winninganimation;

    /// <summary>
    /// The z coordinate applied by SetPosition.
    /// </summary>
    private float BaseOrder = 1000.0f;
    private enum ScrollType { SCROLL_DOWN, SCROLL_UP }
    /// <summary>
    /// Upward settling speed in world units per second.
    /// </summary>
    private float m_ReversScrollSpeed = 2.5f;
    private float m_ScrollSpeed;
    private float m_MaxScrollTime;
    private float m_ScrollTime;
    private float m_ScrollDelay;
    private bool m_IsScrollingActive;
    private ScrollType m_ScrollType;
    private int m_ShiftedCellsToRamdomized = 20;
    private float m_CellHeight;
    private float m_TargetCellPosY;
    private CSlotMachineFlamingFruit m_SlotMachine;
    private int m_ReelIndex;
    private float m_StartPositionY;
    private float m_FinishPositionY;
    private Animator m_Animator;
    private RuntimeAnimatorController m_BaseAnimatorController;
    private float m_ShiftedDistance;
    private int m_RandomIndex;
    private bool m_CanRandomize;
    private Color m_BaseColor;
    private SpriteRenderer m_LastCadrSpriteRenderer;
    private bool m_IsVisible;
    /// <summary>
    /// The state HideWonEffect returns to, either "Base" or "Bonus".
    /// </summary>
    private string m_StateName = "Base";

    /// <summary>
    /// Must run before any other call, since it caches the animator, the cell height and the
    /// renderers. The original controller is kept so SetBaseAnimatorController can restore it.
    /// </summary>
    public void Init(CSlotMachineFlamingFruit _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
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

    public void StartSpin(float _MaxScrollTime, float _ScrollSpeed, float _ScrollDelay, int _RandomIndex)
    {
        HideWonEffect();
        m_IsScrollingActive = true;
        m_MaxScrollTime = _MaxScrollTime;
        // m_ScrollDelay holds this symbol back before its own scroll begins.
        m_ScrollDelay = _ScrollDelay;
        m_ScrollSpeed = _ScrollSpeed;
        m_ScrollTime = 0.0f;
        m_ScrollType = ScrollType.SCROLL_DOWN;
        m_RandomIndex = _RandomIndex;
        m_ShiftedDistance = 0.0f;
        m_CanRandomize = true;
    }

    public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
    {
        if (m_ScrollType == ScrollType.SCROLL_DOWN)
        {
            // A longer max time lowers the ratio used in the sine curve, so speed is recomputed
            // from an earlier point. This is ignored once settling has started.
            m_MaxScrollTime += _ScrollTime;
            m_ScrollSpeed = _ScrollSpeed;
        }
    }

    public void StopSpin()
    {
        if (m_ScrollType == ScrollType.SCROLL_DOWN)
            m_ScrollTime = m_MaxScrollTime * 0.9f;
    }

    public void MoveOn(int _Index)
    {
        // C# % keeps the sign of the left side, so the shift is zero or downward. Example: cell 1,
        // start 5, finish -5, index 3, y -4 gives -7, which wraps to 5 + (-7) + 5 = 3.
        float shiftPos = (-_Index * m_CellHeight) % (m_StartPositionY - m_FinishPositionY);
        float posY = transform.position.y + shiftPos;
        if (posY <= m_FinishPositionY)
        {
            posY = m_StartPositionY + posY - m_FinishPositionY;
        }
        else if (posY >= m_StartPositionY)
        {
            posY = m_FinishPositionY + posY - m_StartPositionY;
        }
        transform.position = new Vector3(transform.position.x, posY, transform.position.z);
        CheckVisibleState();
        // A jump also resets the material, the animator controller and the base state.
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

    public void ShowWonEffect(EWonType _WonType, float betamount = 0)
    {
        // betamount defaults to ten times the bet and only feeds the log line. "BaseWon" plays
        // whatever _WonType is.
        if (betamount == 0)   
        {
            betamount = CSlotMachineFlamingFruit.instance.GetBet() * 10;
        }
        Debug.LogError("bet Amount = " + betamount + " win amount = " +CSlotMachineFlamingFruit.instance.m_WinSum);
        SetDefaultMode();
        string animationName = "BaseWon";
        m_Animator.PlayInFixedTime(animationName);
    }

    public void HideWonEffect()
    {
        m_Animator.PlayInFixedTime(m_StateName);
    }

    public ESymbolTypeFlamingFruit GetSymbolType()
    {
        return Type;
    }

    public int GetIndexOnReel()
    {
        // Example with cell height 2: y 3 gives ceil(1.5)+1 = 3, and y -2 gives 0.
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
    /// Returns the Cost of the first PayData whose Count matches, or 1 when none matches.
    /// </summary>
    public int GetCost(int _Count)
    {
        int cost = 1;
        foreach (CPayData payData in PayData)
        {
            if (payData.Count == _Count)
                return payData.Cost;
        }
        return cost;
    }

    public int GetMinSize()
    {
        // Example: 5 reels with pay counts 3, 4 and 5 returns 2, because some count is below 5.
        int winSize = m_SlotMachine.GetReelsCount();
        foreach (CPayData payData in PayData)
        {
            if (payData.Count < winSize)
                winSize = 2;
        }
        return winSize;
    }

    public void SetBaseColor()
    {
        GetComponent<SpriteRenderer>().color = m_BaseColor;
        m_LastCadrSpriteRenderer.color = m_BaseColor;
    }

    public void SetDarkColor()
    {
        // Alpha is kept. For example, (1, 0.8, 0.6, 1) becomes (0.5, 0.4, 0.3, 1).
        Color newColor = m_BaseColor;
        newColor.r /= 2.0f;
        newColor.g /= 2.0f;
        newColor.b /= 2.0f;

        GetComponent<SpriteRenderer>().color = newColor;
        m_LastCadrSpriteRenderer.color = newColor;
    }

    public void SetGrayScaleMode()
    {
    }

    public void SetDefaultMode()
    {
        GetComponent<SpriteRenderer>().material = DefaultMaterial;
    }

    void Update()
    {
        if (!m_IsScrollingActive)
            return;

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
                            // Speed starts at 0, peaks at half of m_MaxScrollTime, and falls back
                            // toward 0. The value is a displacement per frame.
                            float scrollSpeed = Mathf.Sin((m_ScrollTime / m_MaxScrollTime) * Mathf.PI) * m_ScrollSpeed;
                            transform.position += Vector3.down * scrollSpeed;
                            float posY = transform.position.y - m_FinishPositionY;
                            if (posY < 0)
                            {
                                // Wraps by the same amount it went below the finish height.
                                transform.position = new Vector3(transform.position.x, m_StartPositionY + posY, transform.position.z);
                            }
                            m_ShiftedDistance += scrollSpeed;
                            // Fires once per spin, when the travelled distance reaches the 20th
                            // cell or passes it; m_CanRandomize blocks repeats after that.
                            if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized)
                            {
                                MoveOn(m_RandomIndex);
                                m_CanRandomize = false;
                            }
                        }
                        else
                        {
                            // Makes sure the random jump happens even if 20 cells were not
                            // reached.
                            if (m_CanRandomize)
                            {
                                MoveOn(m_RandomIndex);
                                m_CanRandomize = false;
                            }

                            // Rounds up to the cell boundary at or above the current position.
                            // Example with height 2: y -3.1 gives ceil(-1.55) = -1, so the target
                            // is -2 and the index is 0.
                            m_TargetCellPosY = Mathf.CeilToInt(transform.position.y / m_CellHeight) * m_CellHeight;
                            m_ScrollType = ScrollType.SCROLL_UP;
                            int index = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                            m_SlotMachine.OnSymbolFinished(m_ReelIndex, index, this);
                        }
                    }
                }
                break;
            case ScrollType.SCROLL_UP:
                {
                    if (transform.position.y < m_TargetCellPosY)
                    {
                        // Unlike the downward step, this movement is scaled by Time.deltaTime.
                        transform.position += Vector3.up * m_ReversScrollSpeed * Time.deltaTime;
                    }
                    else
                    {
                        transform.position = new Vector3(transform.position.x, m_TargetCellPosY, transform.position.z);
                        m_IsScrollingActive = false;
                        int index = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                        m_SlotMachine.OnSymbolStopped(m_ReelIndex, index, this);
                    }
                }
                break;
        }
        CheckVisibleState();
    }

    private void CheckVisibleState()
    {
        // With N symbols and cell height h, the visible band is ±(N+1)·h/2. For example, N 3 and h
        // 2 gives ±4.
        float topLimit = (CSlotMachineBase.SymbolsCount + 1) * m_CellHeight / 2.0f;
        float bottomLimit = -(CSlotMachineBase.SymbolsCount + 1) * m_CellHeight / 2.0f;
        m_IsVisible = transform.position.y <= topLimit && transform.position.y >= bottomLimit;
        GetComponent<SpriteRenderer>().enabled = m_IsVisible;
        m_LastCadrSpriteRenderer.enabled = m_IsVisible;
        // The animator is also disabled offscreen.
        GetComponent<Animator>().enabled = m_IsVisible;
    }

    public override bool IsWild()
    {
        return Type == ESymbolTypeFlamingFruit.ST_WILD;
    }

    public override bool IsScatter()
    {
        return Type == ESymbolTypeFlamingFruit.ST_SCATTER;
    }

}
