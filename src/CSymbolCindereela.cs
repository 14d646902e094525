/*
 * Animates one symbol on a slot reel: each spin slides it down between a start and finish height
 * with wrap-around, jumps it a chosen number of cells once, then eases it up onto a cell and
 * reports to the slot machine. Init must run first to cache the Animator, base controller, cell
 * height and colors. StartSpin arms Update, which counts down a delay, scrolls along a sine curve,
 * calls OnSymbolFinished, settles upward and then calls OnSymbolStopped. The slot machine's
 * m_IsBonusGameActive flag picks between Base and Bonus states for both idle and win animations.
 */
using UnityEngine;

public class CSymbolCindereela : CSymbolBase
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

    public ESymbolTypeCindereela Type;

    public CPayData[] PayData;

    public Sprite BonusIconOnReeel;
    public Sprite BonusIconOnHUD;

    public Material DefaultMaterial;
    public Material GrayScaleMaterial;

    public GameObject LastCadr;

    /// <summary>
    /// Peak downward step per frame; the sine factor scales it, Time.deltaTime does not.
    /// </summary>
    private float m_ScrollSpeed;
    private float m_MaxScrollTime;
    private float m_ScrollTime;
    private float m_ScrollDelay;
    private bool m_IsScrollingActive;
    private ScrollType m_ScrollType;
    /// <summary>
    /// Upward settle speed in units per second.
    /// </summary>
    private float m_ReversScrollSpeed = 2.5f;

    private int m_ShiftedCellsToRamdomized = 20;

    private float m_CellHeight;
    private float m_TargetCellPosY;

    private CSlotMachineCindereela m_SlotMachine;
    private int m_ReelIndex;

    private float m_StartPositionY;
    private float m_FinishPositionY;

    private Animator m_Animator;
    private RuntimeAnimatorController m_BaseAnimatorController;

    /// <summary>
    /// Downward travel this spin counted before wrapping; it drives the jump threshold.
    /// </summary>
    private float m_ShiftedDistance;
    private int m_RandomIndex;
    /// <summary>
    /// One jump per spin: StartSpin sets this and the jump clears it.
    /// </summary>
    private bool m_CanRandomize;

    private Color m_BaseColor;
    private SpriteRenderer m_LastCadrSpriteRenderer;

    private bool m_IsVisible;

    /// <summary>
    /// Idle state replayed by HideWonEffect, Base or Bonus.
    /// </summary>
    private string m_StateName = "Base";


    /// <summary>
    /// The controller and color cached here are restored by SetBaseAnimatorController and
    /// SetBaseColor.
    /// </summary>
    public void Init(CSlotMachineCindereela _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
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
    /// Resets per-spin counters; Update stays idle until this sets m_IsScrollingActive.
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
    /// Only while scrolling down; adding time also lowers the sine phase, e.g. 1 s of 2 s (0.5)
    /// becomes 0.25 after adding 2 s.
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
    /// Puts the run at 90%, where the sine factor is about 0.31, leaving the last tenth before
    /// settling.
    /// </summary>
    public void StopSpin()
    {
        if (m_ScrollType == ScrollType.SCROLL_DOWN)
        {
            m_ScrollTime = m_MaxScrollTime * 0.9f;
        }
    }

    public void MoveOn(int _Index)
    {
        // Sign follows the dividend, so a positive index moves down by less than one span; height
        // 2, span 10, index 7 gives -4.
        float distance = (-_Index * m_CellHeight) % (m_StartPositionY - m_FinishPositionY);

        float targetPositionY = transform.position.y + distance;

        // One wrap only: start 5, finish -5, target -8 becomes 2; exactly at finish becomes start.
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
        // Replays the old idle state; the HideWonEffect after the branch plays the new one.
        SetBaseAnimatorController();

        // The idle state follows the bonus-game flag even though the base controller has just been
        // restored.
        if (m_SlotMachine.m_IsBonusGameActive)
        {
            m_StateName = "Bonus";			
        }
        else
        {
            m_StateName = "Base";
        }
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

        // The win type does not matter; only the bonus-game flag picks the state.
        string stateName =  m_SlotMachine.m_IsBonusGameActive ? "BonusWon" : "BaseWon";
        m_Animator.PlayInFixedTime(stateName);
    }

    public void HideWonEffect()
    {
        m_Animator.PlayInFixedTime(m_StateName);
    }

    public ESymbolTypeCindereela GetSymbolType()
    {
        return Type;
    }

    /// <summary>
    /// With cell height 2, y 0 gives 1, y 2 gives 2 and y -2 gives 0, matching the reel callbacks.
    /// </summary>
    public int GetIndexOnReel()
    {
        return (int)Mathf.CeilToInt(transform.position.y / m_CellHeight) + 1;
    }

    /// <summary>
    /// Returns the controller cached at Init, not the current one.
    /// </summary>
    public RuntimeAnimatorController GetAnimatorController()
    {
        return m_BaseAnimatorController;
    }

    /// <summary>
    /// Stays in effect until SetBaseAnimatorController or MoveOn restores the base controller.
    /// </summary>
    public void SetBonusAnimatorController(RuntimeAnimatorController _BonusAnimatorController)
    {
        m_Animator.runtimeAnimatorController = _BonusAnimatorController;

        m_StateName = "Bonus";
        HideWonEffect();
    }

    /// <summary>
    /// Keeps m_StateName, so the last chosen idle state is replayed.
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
    /// The first entry with a matching Count decides; -1 means no match.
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
    /// Capped at the reel count; 5 reels and counts 3, 4, 5 give 3.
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
    /// Derived from the cached base color, so repeated calls stay at half-bright RGB; alpha is
    /// kept.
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
                // No movement or scroll time accrues until the delay is used up.
                m_ScrollDelay -= Time.deltaTime;

                if (m_ScrollDelay <= 0)
                {
                    m_ScrollTime += Time.deltaTime;

                    if (m_ScrollTime < m_MaxScrollTime)
                    {
                        // Sine easing: 0 at the start, full speed at half the run, back near 0 at
                        // the end; at 0.5 s of 2 s about 0.71.
                        float increment = Mathf.Sin((m_ScrollTime / m_MaxScrollTime) * Mathf.PI) * m_ScrollSpeed;
                        transform.position += Vector3.down * increment;

                        float delta = transform.position.y - m_FinishPositionY;

                        // One wrap per frame: start 5, finish -5, y -5.3 becomes 4.7.
                        if (delta < 0)
                        {
                            transform.position = (new Vector3(transform.position.x, m_StartPositionY + delta, transform.position.z));
                        }

                        m_ShiftedDistance += increment;

                        // The jump happens on the first frame where the rounded-up cell count
                        // reaches 20.
                        if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized)
                        {
                            MoveOn(m_RandomIndex);
                            m_CanRandomize = false;
                        }
                    }
                    else
                    {
                        // Runs that end before 20 cells still get their single jump here.
                        if (m_CanRandomize)
                        {
                            MoveOn(m_RandomIndex);
                            m_CanRandomize = false;
                        }

                        // Rounds up because settling only climbs; height 2, y -3.4 gives target -2
                        // and index 0.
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
                // Any overshoot from the last upward step is removed by the snap below.
                if (transform.position.y < m_TargetCellPosY)
                {
                    transform.position += Vector3.up * m_ReversScrollSpeed * Time.deltaTime;
                }
                else
                {
                    transform.position = (new Vector3(transform.position.x, m_TargetCellPosY, transform.position.z));
                    m_IsScrollingActive = false;

                    int index = (int)Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                    // Reached once per spin, after scrolling is switched off.
                    m_SlotMachine.OnSymbolStopped(m_ReelIndex, index, this);
                }

                break;
            }
        }

        CheckVisibleState();
    }

    /// <summary>
    /// With SymbolsCount 3 and height 2 the band is -4 to 4; outside it the sprites and Animator
    /// are disabled.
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
        return Type == ESymbolTypeCindereela.ST_WILD;
    }

    public override bool IsScatter()
    {
        return Type == ESymbolTypeCindereela.ST_SCATTER;
    }
}
