/*
 * Controls a single reel symbol through a spin. After Init ties it to a machine, a reel and a wrap
 * range, StartSpin sets up a scroll that Update advances every frame: downward along a sine speed
 * curve, wrapping from the bottom back to the top, then upward to the nearest cell boundary.
 * During the descent MoveOn jumps the symbol a given number of cells. The machine receives
 * OnSymbolFinished and then OnSymbolStopped with the reel and cell index. The remaining methods
 * handle animator states, tinting, visibility and pay table lookups.
 */
using System;
using UnityEngine;

public class CSymbolPharaohsGold3 : CSymbolBase
{
	public string Prefix;

	public ESymbolTypePharaohsGold3 Type;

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

	private CSymbolPharaohsGold3.ScrollType m_ScrollType;

	private float m_CellHeight;

	private float m_TargetCellPosY;

	private CSlotMachinePharaohsGold3 m_SlotMachine;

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
	/// Threshold in cells, compared against m_ShiftedDistance, for making the MoveOn jump during
	/// the descent.
	/// </summary>
	private int m_ShiftedCellsToRamdomized = 20;

	/// <summary>
	/// State replayed by HideWonEffect; SetBonusAnimatorController switches it to "Bonus" and
	/// MoveOn back to "Base".
	/// </summary>
	private string m_StateName = "Base";

	/// <summary>
	/// Call before spinning: cell height, base animator controller and base color are captured only
	/// here.
	/// </summary>
	public void Init(CSlotMachinePharaohsGold3 _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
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
		m_ScrollType = CSymbolPharaohsGold3.ScrollType.SCROLL_DOWN;
		m_RandomIndex = _RandomIndex;
		m_ShiftedDistance = 0f;
		m_CanRandomize = true;
	}

	/// <summary>
	/// Has effect only while scrolling down. A longer max time reduces the time ratio, moving the
	/// speed curve back toward its peak.
	/// </summary>
	public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
	{
		if (m_ScrollType == CSymbolPharaohsGold3.ScrollType.SCROLL_DOWN)
		{
			m_MaxScrollTime += _ScrollTime;
			m_ScrollSpeed = _ScrollSpeed;
		}
	}

	/// <summary>
	/// Setting the time to 90% of the maximum puts the sine step near zero, so the symbol drifts a
	/// little and then settles.
	/// </summary>
	public void StopSpin()
	{
		if (m_ScrollType == CSymbolPharaohsGold3.ScrollType.SCROLL_DOWN)
		{
			m_ScrollTime = m_MaxScrollTime * 0.9f;
		}
	}

	/// <summary>
	/// Moves the symbol down _Index cells modulo the wrap span, re-entering from the opposite end
	/// on overshoot. Example: cell 1, start 5, finish -5 and index 13 give -3. From y 1 the symbol
	/// lands at -2 with no wrap.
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
		// The jump also resets material, controller and state to their base forms.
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

	public ESymbolTypePharaohsGold3 GetSymbolType()
	{
		return Type;
	}

	/// <summary>
	/// Matches the index formula Update reports, once the symbol sits on a cell boundary.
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
	/// Returns the cost for the first pay entry with exactly _Count, or -1 if no entry matches.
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
	/// Returns the lowest Count in the pay table, capped at the reel count. With no entries it
	/// returns the reel count.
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
	/// Draws both renderers at half the base color's red, green and blue, with alpha unchanged.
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
		case CSymbolPharaohsGold3.ScrollType.SCROLL_DOWN:
		{
			m_ScrollDelay -= Time.deltaTime;
			if (!(m_ScrollDelay > 0f))
			{
				m_ScrollTime += Time.deltaTime;
				if (m_ScrollTime < m_MaxScrollTime)
				{
					// Distance moved this frame: it rises from zero to m_ScrollSpeed at mid-scroll
					// and falls back to zero. It does not depend on frame time.
					float num = Mathf.Sin(m_ScrollTime / m_MaxScrollTime * (float)Math.PI) * m_ScrollSpeed;
					base.transform.position += Vector3.down * num;
					float num2 = base.transform.position.y - m_FinishPositionY;
					// Dropping below the finish line puts the symbol at the start line minus the
					// overshoot.
					if (num2 < 0f)
					{
						base.transform.position = new Vector3(base.transform.position.x, m_StartPositionY + num2, base.transform.position.z);
					}
					m_ShiftedDistance += num;
					// Runs at most once per spin, when the ceiled travel in cells first reaches
					// the threshold.
					if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized)
					{
						MoveOn(m_RandomIndex);
						m_CanRandomize = false;
					}
				}
				else
				{
					// Makes sure the jump still happens when the scroll ended before reaching the
					// threshold.
					if (m_CanRandomize)
					{
						MoveOn(m_RandomIndex);
						m_CanRandomize = false;
					}

					// The target is the nearest cell boundary at or above y. Example: cell 1 and y
					// 0.4 give target 1 and reported index 2.
					m_TargetCellPosY = (float)Mathf.CeilToInt(base.transform.position.y / m_CellHeight) * m_CellHeight;
					m_ScrollType = CSymbolPharaohsGold3.ScrollType.SCROLL_UP;
					int num3 = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
					m_SlotMachine.OnSymbolFinished(m_ReelIndex, num3, this);
				}
			}
			break;
		}
		case CSymbolPharaohsGold3.ScrollType.SCROLL_UP:
			// Climbs at m_ReversScrollSpeed units per second, then snaps to the target before
			// reporting the stop.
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
		// Visible means within half of SymbolsCount + 1 cells of zero. Outside that band, both
		// renderers and the animator are switched off.
		float num = ((float)CSlotMachineBase.SymbolsCount + 1f) * m_CellHeight / 2f;
		float num2 = (0f - ((float)CSlotMachineBase.SymbolsCount + 1f)) * m_CellHeight / 2f;
		m_IsVisible = base.transform.position.y <= num && base.transform.position.y >= num2;
		GetComponent<SpriteRenderer>().enabled = m_IsVisible;
		m_LastCadrSpriteRenderer.enabled = m_IsVisible;
		GetComponent<Animator>().enabled = m_IsVisible;
	}

	public override bool IsWild()
	{
		return Type == ESymbolTypePharaohsGold3.ST_WILD;
	}

	public override bool IsScatter()
	{
		return Type == ESymbolTypePharaohsGold3.ST_SCATTER;
	}

	private enum ScrollType
	{
		SCROLL_DOWN,
		SCROLL_UP
	}
}
