/*
 * Runs one symbol on a slot reel from spin start to rest. Init binds it to its machine, reel index
 * and vertical wrap range. StartSpin arms a scroll that Update drives each frame: first downward
 * on a sine speed curve with wrap-around, then upward to the nearest cell boundary. Partway down,
 * MoveOn shifts the symbol by a given number of cells. On finishing and on stopping, the machine
 * is told which reel and cell index the symbol reached. Other methods swap animator states, tint
 * or hide the renderers, and read the pay table.
 */
using System;
using UnityEngine;

public class CSymbolPharaohsGold2 : CSymbolBase
{
	public string Prefix;

	public ESymbolTypePharaohsGold2 Type;

	public CPayData[] PayData;

	public Sprite BonusIconOnReeel;

	public Sprite BonusIconOnHUD;

	public Material DefaultMaterial;

	public Material GrayScaleMaterial;

	public GameObject LastCadr;

	private float m_ScrollSpeed;

	private float m_MaxScrollTime;

	private float m_ScrollTime;

	private float m_ScrollDelay;

	private bool m_IsScrollingActive;

	private CSymbolPharaohsGold2.ScrollType m_ScrollType;

	private float m_CellHeight;

	private float m_TargetCellPosY;

	private CSlotMachinePharaohsGold2 m_SlotMachine;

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

	private float BaseOrder = 1000f;

	private float m_ReversScrollSpeed = 2.5f;

	/// <summary>
	/// Cells of downward travel, counted in m_ShiftedDistance, after which the one-time MoveOn jump
	/// is made mid-spin instead of at the end.
	/// </summary>
	private int m_ShiftedCellsToRamdomized = 20;

	/// <summary>
	/// Animator state that HideWonEffect returns to: "Base", or "Bonus" after
	/// SetBonusAnimatorController.
	/// </summary>
	private string m_StateName = "Base";

	/// <summary>
	/// Must run before any spin, because the cell height is read here once. The base controller and
	/// color are also cached here so later resets can restore them.
	/// </summary>
	public void Init(CSlotMachinePharaohsGold2 _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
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
		base.gameObject.SetActive(true);
	}

	public void StartSpin(float _MaxScrollTime, float _ScrollSpeed, float _ScrollDelay, int _RandomIndex)
	{
		HideWonEffect();
		m_IsScrollingActive = true;
		m_MaxScrollTime = _MaxScrollTime;
		m_ScrollDelay = _ScrollDelay;
		m_ScrollSpeed = _ScrollSpeed;
		m_ScrollTime = 0f;
		m_ScrollType = CSymbolPharaohsGold2.ScrollType.SCROLL_DOWN;
		m_RandomIndex = _RandomIndex;
		m_ShiftedDistance = 0f;
		m_CanRandomize = true;
	}

	/// <summary>
	/// Only extends a downward scroll. Raising the max time also lowers the time ratio, so the
	/// speed curve slides back toward its peak.
	/// </summary>
	public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
	{
		if (m_ScrollType == CSymbolPharaohsGold2.ScrollType.SCROLL_DOWN)
		{
			m_MaxScrollTime += _ScrollTime;
			m_ScrollSpeed = _ScrollSpeed;
		}
	}

	/// <summary>
	/// Jumps to 90% of the scroll time, where the sine step is near zero, so the symbol coasts
	/// briefly and then settles.
	/// </summary>
	public void StopSpin()
	{
		if (m_ScrollType == CSymbolPharaohsGold2.ScrollType.SCROLL_DOWN)
		{
			m_ScrollTime = m_MaxScrollTime * 0.9f;
		}
	}

	/// <summary>
	/// Shifts the symbol down by _Index cells, taken modulo the wrap span, and carries any
	/// overshoot in from the other end. Example: cell 1, start 5, finish -5 and index 13 give -13 %
	/// 10 = -3. From y -4 that reaches -7, which wraps to 5 - 7 + 5 = 3.
	/// </summary>
	public void MoveOn(int _Index)
	{
		float num = (float)(-(float)_Index) * m_CellHeight % (m_StartPositionY - m_FinishPositionY);
		float num2 = base.transform.position.y + num;
		if (num2 <= m_FinishPositionY)
		{
			num2 = m_StartPositionY + num2 - m_FinishPositionY;
		}
		else if (num2 >= m_StartPositionY)
		{
			num2 = m_FinishPositionY + num2 - m_StartPositionY;
		}
		base.transform.position = new Vector3(base.transform.position.x, num2, base.transform.position.z);
		CheckVisibleState();
		// Whatever the symbol showed before the jump, it ends in the default material, the base
		// controller and the "Base" state.
		SetDefaultMode();
		SetBaseAnimatorController();
		m_StateName = "Base";
		HideWonEffect();
	}

	public void SetPosition(Vector2 _Position)
	{
		base.transform.position = new Vector3(_Position.x, _Position.y, BaseOrder);
		CheckVisibleState();
	}

	public void ShowWonEffect(EWonType _WonType)
	{
		SetDefaultMode();
		string text = "BaseWon";
		m_Animator.PlayInFixedTime(text);
	}

	public void HideWonEffect()
	{
		m_Animator.PlayInFixedTime(m_StateName);
	}

	public ESymbolTypePharaohsGold2 GetSymbolType()
	{
		return Type;
	}

	/// <summary>
	/// Uses the same formula as the index Update reports, so the two agree once the symbol rests on
	/// a cell boundary.
	/// </summary>
	public int GetIndexOnReel()
	{
		return Mathf.CeilToInt(base.transform.position.y / m_CellHeight) + 1;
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
	/// Returns the cost of the first entry whose Count equals _Count, or -1 when none does.
	/// </summary>
	public int GetCost(int _Count)
	{
		int result = -1;
		CPayData[] payData = PayData;
		foreach (CPayData cPayData in payData)
		{
			if (cPayData.Count == _Count)
			{
				return cPayData.Cost;
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the smallest Count in the pay table, never above the reel count. An empty table
	/// yields the reel count.
	/// </summary>
	public int GetMinSize()
	{
		int num = m_SlotMachine.GetReelsCount();
		CPayData[] payData = PayData;
		foreach (CPayData cPayData in payData)
		{
			if (cPayData.Count < num)
			{
				num = cPayData.Count;
			}
		}
		return num;
	}

	public void SetBaseColor()
	{
		GetComponent<SpriteRenderer>().color = m_BaseColor;
		m_LastCadrSpriteRenderer.color = m_BaseColor;
	}

	/// <summary>
	/// Halves red, green and blue of the cached base color and keeps alpha, applied to both
	/// renderers.
	/// </summary>
	public void SetDarkColor()
	{
		Color baseColor = m_BaseColor;
		baseColor.r /= 2f;
		baseColor.g /= 2f;
		baseColor.b /= 2f;
		GetComponent<SpriteRenderer>().color = baseColor;
		m_LastCadrSpriteRenderer.color = baseColor;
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
		case CSymbolPharaohsGold2.ScrollType.SCROLL_DOWN:
		{
			m_ScrollDelay -= Time.deltaTime;
			if (!(m_ScrollDelay > 0f))
			{
				m_ScrollTime += Time.deltaTime;
				if (m_ScrollTime < m_MaxScrollTime)
				{
					// Per-frame step: zero at the start and end of the scroll and m_ScrollSpeed at
					// the midpoint. It is not scaled by frame time.
					float num = Mathf.Sin(m_ScrollTime / m_MaxScrollTime * (float)Math.PI) * m_ScrollSpeed;
					base.transform.position += Vector3.down * num;
					float num2 = base.transform.position.y - m_FinishPositionY;
					if (num2 < 0f)
					{
						base.transform.position = new Vector3(base.transform.position.x, m_StartPositionY + num2, base.transform.position.z);
					}
					m_ShiftedDistance += num;
					// The jump happens once per spin, on the first frame whose ceiled travel
					// reaches the threshold.
					if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized)
					{
						MoveOn(m_RandomIndex);
						m_CanRandomize = false;
					}
				}
				else
				{
					// A spin too short to reach the threshold still makes the jump here, before
					// the symbol settles.
					if (m_CanRandomize)
					{
						MoveOn(m_RandomIndex);
						m_CanRandomize = false;
					}

					// Rounds up to the cell boundary at or above the current y. Example: cell 1
					// and y -1.3 give target -1 and reported index 0.
					m_TargetCellPosY = (float)Mathf.CeilToInt(base.transform.position.y / m_CellHeight) * m_CellHeight;
					m_ScrollType = CSymbolPharaohsGold2.ScrollType.SCROLL_UP;
					int num3 = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
					m_SlotMachine.OnSymbolFinished(m_ReelIndex, num3, this);
				}
			}
			break;
		}
		case CSymbolPharaohsGold2.ScrollType.SCROLL_UP:
			if (base.transform.position.y < m_TargetCellPosY)
			{
				base.transform.position += Vector3.up * m_ReversScrollSpeed * Time.deltaTime;
				break;
			}
			base.transform.position = new Vector3(base.transform.position.x, m_TargetCellPosY, base.transform.position.z);
			m_IsScrollingActive = false;
			int num4 = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
			m_SlotMachine.OnSymbolStopped(m_ReelIndex, num4, this);
			break;
		}
		CheckVisibleState();
	}

	private void CheckVisibleState()
	{
		// The visible band is centered on zero and reaches half of SymbolsCount + 1 cells each
		// way; with SymbolsCount 3 and cell 1 it runs from -2 to 2. Outside it, both renderers and
		// the animator are disabled.
		float num = ((float)CSlotMachineBase.SymbolsCount + 1f) * m_CellHeight / 2f;
		float num2 = (0f - ((float)CSlotMachineBase.SymbolsCount + 1f)) * m_CellHeight / 2f;
		m_IsVisible = base.transform.position.y <= num && base.transform.position.y >= num2;
		GetComponent<SpriteRenderer>().enabled = m_IsVisible;
		m_LastCadrSpriteRenderer.enabled = m_IsVisible;
		GetComponent<Animator>().enabled = m_IsVisible;
	}

	public override bool IsWild()
	{
		return Type == ESymbolTypePharaohsGold2.ST_WILD;
	}

	public override bool IsScatter()
	{
		return Type == ESymbolTypePharaohsGold2.ST_SCATTER;
	}

	private enum ScrollType
	{
		SCROLL_DOWN,
		SCROLL_UP
	}
}
