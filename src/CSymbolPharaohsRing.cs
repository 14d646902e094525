/*
 * Runs a reel symbol's spin and its ring variant. After Init, StartSpin begins a scroll that
 * Update moves down on a sine speed curve with wrap-around, then up to the next cell boundary.
 * MoveOn makes a one-time jump of a given number of cells partway down, and the machine is
 * notified on finishing and on stopping. Win and idle clips depend on whether the machine's bonus
 * game is active and matches this symbol's type. Ring-type symbols keep their current material
 * unless the extra bet is active or they are forced. SetIsActiveRing switches them between ST_WILD
 * and ST_RINGOFF.
 */
using System;
using UnityEngine;

public class CSymbolPharaohsRing : CSymbolBase
{
	public string Prefix;

	public ESymbolTypePharaohsRing Type;

	/// <summary>
	/// Marks a ring symbol, whose material SetDefaultMode leaves alone unless forced or the extra
	/// bet is active.
	/// </summary>
	public bool IsRingType;

	[HideInInspector]
	public bool IsActiveRing;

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

	private CSymbolPharaohsRing.ScrollType m_ScrollType;

	private float m_CellHeight;

	private float m_TargetCellPosY;

	private CSlotMachinePharaohsRing m_SlotMachine;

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
	/// Cells of downward travel, tracked in m_ShiftedDistance, at which the MoveOn jump is made.
	/// </summary>
	private int m_ShiftedCellsToRamdomized = 20;

	private string m_StateName = "Base";

	/// <summary>
	/// Must precede any spin: cell height, base controller and base color are cached only here.
	/// </summary>
	public void Init(CSlotMachinePharaohsRing _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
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
		m_ScrollType = CSymbolPharaohsRing.ScrollType.SCROLL_DOWN;
		m_RandomIndex = _RandomIndex;
		m_ShiftedDistance = 0f;
		m_CanRandomize = true;
	}

	/// <summary>
	/// Applies only while scrolling down. A larger max time also pulls the sine curve back toward
	/// its peak.
	/// </summary>
	public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
	{
		if (m_ScrollType == CSymbolPharaohsRing.ScrollType.SCROLL_DOWN)
		{
			m_MaxScrollTime += _ScrollTime;
			m_ScrollSpeed = _ScrollSpeed;
		}
	}

	/// <summary>
	/// At 90% of the scroll time the sine step is near zero, so the symbol coasts and then settles.
	/// </summary>
	public void StopSpin()
	{
		if (m_ScrollType == CSymbolPharaohsRing.ScrollType.SCROLL_DOWN)
		{
			m_ScrollTime = m_MaxScrollTime * 0.9f;
		}
	}

	/// <summary>
	/// Moves down _Index cells modulo the wrap span, wrapping overshoot in from the other end.
	/// Example: cell 1, start 5, finish -5 and index 13 give -3; from y -4 the result -7 wraps to
	/// 3.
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
		SetDefaultMode();
		SetBaseAnimatorController();
		m_StateName = "Base";
		// After the reset, the idle state becomes "Bonus" when the bonus game is active and its
		// icon type equals this symbol's type.
		if ((m_SlotMachine.IsBonusGameActive() && m_SlotMachine.GetBonusIconType() == Type) || m_Animator.runtimeAnimatorController != m_BaseAnimatorController)
		{
			m_StateName = "Bonus";
		}
		HideWonEffect();
	}

	public void SetPosition(Vector2 _Position)
	{
		base.transform.position = new Vector3(_Position.x, _Position.y, BaseOrder);
		CheckVisibleState();
	}

	/// <summary>
	/// The clip is chosen in priority order: a non-base controller, or a matching bonus icon during
	/// a bonus win, plays BonusWon. Otherwise an extra win plays ExtraWon, a scatter win on a wild
	/// plays BonusWon, and anything else plays BaseWon.
	/// </summary>
	public void ShowWonEffect(EWonType _WonType)
	{
		SetDefaultMode();
		string text = "BaseWon";
		if (m_Animator.runtimeAnimatorController != m_BaseAnimatorController)
		{
			text = "BonusWon";
		}
		else if (m_SlotMachine.IsBonusGameActive() && m_SlotMachine.GetBonusIconType() == Type && _WonType == EWonType.WT_BONUS)
		{
			text = "BonusWon";
		}
		else
		{
			switch (_WonType)
			{
			case EWonType.WT_EXTRA:
				text = "ExtraWon";
				break;
			case EWonType.WT_SCATTER:
				if (Type == ESymbolTypePharaohsRing.ST_WILD)
				{
					text = "BonusWon";
				}
				break;
			}
		}
		m_Animator.PlayInFixedTime(text);
	}

	public void HideWonEffect()
	{
		m_Animator.PlayInFixedTime(m_StateName);
	}

	public ESymbolTypePharaohsRing GetSymbolType()
	{
		return Type;
	}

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
	/// Returns the smallest pay Count, capped at the reel count; an empty table gives the reel
	/// count.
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
	/// Halves the red, green and blue of the base color for both renderers and keeps alpha.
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
		GetComponent<SpriteRenderer>().material = GrayScaleMaterial;
	}

	/// <summary>
	/// Ring symbols keep their current material, such as the grayscale one, unless SetPrimateToRing
	/// is true or the machine's extra bet is active.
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
		case CSymbolPharaohsRing.ScrollType.SCROLL_DOWN:
		{
			m_ScrollDelay -= Time.deltaTime;
			if (!(m_ScrollDelay > 0f))
			{
				m_ScrollTime += Time.deltaTime;
				if (m_ScrollTime < m_MaxScrollTime)
				{
					// Per-frame step that follows a half sine: zero at both ends and m_ScrollSpeed
					// at the midpoint.
					float num = Mathf.Sin(m_ScrollTime / m_MaxScrollTime * (float)Math.PI) * m_ScrollSpeed;
					base.transform.position += Vector3.down * num;
					float num2 = base.transform.position.y - m_FinishPositionY;
					if (num2 < 0f)
					{
						base.transform.position = new Vector3(base.transform.position.x, m_StartPositionY + num2, base.transform.position.z);
					}
					m_ShiftedDistance += num;
					// The jump fires once, when the ceiled travel first reaches the threshold; the
					// else branch makes it on short spins.
					if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized)
					{
						MoveOn(m_RandomIndex);
						m_CanRandomize = false;
					}
				}
				else
				{
					if (m_CanRandomize)
					{
						MoveOn(m_RandomIndex);
						m_CanRandomize = false;
					}

					// Rounds up to the boundary at or above y. Example: cell 1 and y -1.3 give
					// target -1 and index 0.
					m_TargetCellPosY = (float)Mathf.CeilToInt(base.transform.position.y / m_CellHeight) * m_CellHeight;
					m_ScrollType = CSymbolPharaohsRing.ScrollType.SCROLL_UP;
					int num3 = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
					m_SlotMachine.OnSymbolFinished(m_ReelIndex, num3, this);
				}
			}
			break;
		}
		case CSymbolPharaohsRing.ScrollType.SCROLL_UP:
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
		// The band spans half of SymbolsCount + 1 cells each way from zero. Outside it, the
		// renderers and animator are disabled.
		float num = ((float)CSlotMachineBase.SymbolsCount + 1f) * m_CellHeight / 2f;
		float num2 = (0f - ((float)CSlotMachineBase.SymbolsCount + 1f)) * m_CellHeight / 2f;
		m_IsVisible = base.transform.position.y <= num && base.transform.position.y >= num2;
		GetComponent<SpriteRenderer>().enabled = m_IsVisible;
		m_LastCadrSpriteRenderer.enabled = m_IsVisible;
		GetComponent<Animator>().enabled = m_IsVisible;
	}

	public override bool IsWild()
	{
		return Type == ESymbolTypePharaohsRing.ST_WILD;
	}

	public override bool IsScatter()
	{
		return Type == ESymbolTypePharaohsRing.ST_WILD;
	}

	/// <summary>
	/// Switching the ring on forces the default material and makes the symbol ST_WILD. Switching it
	/// off applies grayscale and makes it ST_RINGOFF, which changes what IsWild and GetSymbolType
	/// report.
	/// </summary>
	public void SetIsActiveRing(bool IsExtraBetActive)
	{
		IsActiveRing = IsExtraBetActive;
		if (IsActiveRing)
		{
			SetDefaultMode(SetPrimateToRing: true);
			Type = ESymbolTypePharaohsRing.ST_WILD;
		}
		else
		{
			SetGrayScaleMode();
			Type = ESymbolTypePharaohsRing.ST_RINGOFF;
		}
	}

	private enum ScrollType
	{
		SCROLL_DOWN,
		SCROLL_UP
	}
}
