/*
 * Moves one reel symbol through a spin for a CSlotMachineTheMoneysTime. Init must run first,
 * because it caches the animator, cell height, wrap bounds and colors that the other methods use.
 * StartSpin arms Update, which scrolls the symbol down on a sine speed curve, wraps it at the
 * finish line and, after 20 cells, jumps it by m_RandomIndex through MoveOn. When time is up it
 * calls OnSymbolFinished, settles up to a cell boundary and calls OnSymbolStopped.
 */
using System;
using UnityEngine;

public class CSymbolTheMoneysTime : CSymbolBase
{
	private enum ScrollType
	{
		SCROLL_DOWN = 0,
		SCROLL_UP = 1
	}

	public string Prefix;

	public ESymbolTypeTheMoneysTime Type;

	public CPayData[] PayData;

	public Sprite BonusIconOnReeel;

	public Sprite BonusIconOnHUD;

	public Material DefaultMaterial;

	public Material GrayScaleMaterial;

	public GameObject LastCadr;

	private float BaseOrder = 1000f;

	/// <summary>
	/// Settle speed in units per second, applied with Time.deltaTime during SCROLL_UP.
	/// </summary>
	private float m_ReversScrollSpeed = 2.5f;

	/// <summary>
	/// Cells of travel, rounded up, that trigger the spin's one MoveOn.
	/// </summary>
	private int m_ShiftedCellsToRamdomized = 20;

	private float m_ScrollSpeed;

	private float m_MaxScrollTime;

	private float m_ScrollTime;

	private float m_ScrollDelay;

	private bool m_IsScrollingActive;

	private ScrollType m_ScrollType;

	private float m_CellHeight;

	private float m_TargetCellPosY;

	private CSlotMachineTheMoneysTime m_SlotMachine;

	private int m_ReelIndex;

	private float m_StartPositionY;

	private float m_FinishPositionY;

	private Animator m_Animator;

	/// <summary>
	/// State HideWonEffect returns to; SetBonusAnimatorController makes it "Bonus", and MoveOn
	/// makes it "Base".
	/// </summary>
	private string m_StateName = "Base";

	private RuntimeAnimatorController m_BaseAnimatorController;

	private float m_ShiftedDistance;

	private int m_RandomIndex;

	private bool m_CanRandomize;

	private Color m_BaseColor;

	private SpriteRenderer m_LastCadrSpriteRenderer;

	private bool m_IsVisible;

	public void Init(CSlotMachineTheMoneysTime _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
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
		base.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Resets per-spin state, so the delay, the time and the random jump all start over.
	/// </summary>
	public void StartSpin(float _MaxScrollTime, float _ScrollSpeed, float _ScrollDelay, int _RandomIndex)
	{
		HideWonEffect();
		m_IsScrollingActive = true;
		m_MaxScrollTime = _MaxScrollTime;
		m_ScrollDelay = _ScrollDelay;
		m_ScrollSpeed = _ScrollSpeed;
		m_ScrollTime = 0f;
		m_ScrollType = ScrollType.SCROLL_DOWN;
		m_RandomIndex = _RandomIndex;
		m_ShiftedDistance = 0f;
		m_CanRandomize = true;
	}

	/// <summary>
	/// Ignored once settling has begun; raising m_MaxScrollTime also shifts the sine phase
	/// mid-spin.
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
			// Jumps to 90% of the time, the tail of the curve where the step shrinks toward zero.
			m_ScrollTime = m_MaxScrollTime * 0.9f;
		}
	}

	public void MoveOn(int _Index)
	{
		// The offset stays under one wrap range and keeps the index's downward sign: index 10,
		// cell 1.5, range 12 gives -15 % 12 = -3.
		float num = (0f - (float)_Index) * m_CellHeight % (m_StartPositionY - m_FinishPositionY);
		float num2 = base.transform.position.y + num;
		// One correction is enough: with start 6 and finish -6, y -4 plus -3 gives -7, which
		// becomes 6 - 7 + 6 = 5.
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
		// Reset after SetBaseAnimatorController, which played the previous state, so the final
		// HideWonEffect plays "Base".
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
		string stateName = "BaseWon";
		// Needs Init first, which sets m_Animator.
		m_Animator.PlayInFixedTime(stateName);
	}

	public void HideWonEffect()
	{
		m_Animator.PlayInFixedTime(m_StateName);
	}

	public ESymbolTypeTheMoneysTime GetSymbolType()
	{
		return Type;
	}

	public int GetIndexOnReel()
	{
		// With cell 1.5: y 0 gives 1, y 1.5 gives 2, y -1.5 gives 0.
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

	public int GetCost(int _Count)
	{
		// -1 when no entry's Count matches.
		int result = -1;
		CPayData[] payData = PayData;
		for (int i = 0; i < payData.Length; i++)
		{
			CPayData cPayData = payData[i];
			if (cPayData.Count == _Count)
			{
				return cPayData.Cost;
			}
		}
		return result;
	}

	public int GetMinSize()
	{
		// Smallest pay Count, capped at the reel count, which is also the result for an empty
		// PayData.
		int result = m_SlotMachine.GetReelsCount();
		CPayData[] payData = PayData;
		foreach (CPayData cPayData in payData)
		{
			if (cPayData.Count < result)
			{
				result = cPayData.Count;
			}
		}
		return result;
	}

	public void SetBaseColor()
	{
		GetComponent<SpriteRenderer>().color = m_BaseColor;
		m_LastCadrSpriteRenderer.color = m_BaseColor;
	}

	public void SetDarkColor()
	{
		// Halves the RGB of the stored base color and keeps alpha, so repeated calls never
		// compound.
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
		case ScrollType.SCROLL_DOWN:
		{
			m_ScrollDelay -= Time.deltaTime;
			if (!(m_ScrollDelay > 0f))
			{
				m_ScrollTime += Time.deltaTime;
				if (m_ScrollTime < m_MaxScrollTime)
				{
					// Step per frame: half a sine wave over m_MaxScrollTime, scaled by
					// m_ScrollSpeed.
					float num = Mathf.Sin(m_ScrollTime / m_MaxScrollTime * MathF.PI) * m_ScrollSpeed;
					base.transform.position += Vector3.down * num;
					// Negative means past the finish line; the overshoot moves to just below the
					// start line.
					float num2 = base.transform.position.y - m_FinishPositionY;
					if (num2 < 0f)
					{
						base.transform.position = new Vector3(base.transform.position.x, m_StartPositionY + num2, base.transform.position.z);
					}
					m_ShiftedDistance += num;
					// The only MoveOn of the spin; if time runs out before 20 cells, m_RandomIndex
					// is never applied.
					if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized)
					{
						MoveOn(m_RandomIndex);
						m_CanRandomize = false;
					}
				}
				else
				{
					// Next boundary at or above, so settling moves up: y -2.2 with cell 1.5 gives
					// -1.5 and cell index 0.
					m_TargetCellPosY = (float)Mathf.CeilToInt(base.transform.position.y / m_CellHeight) * m_CellHeight;
					m_ScrollType = ScrollType.SCROLL_UP;
					int cellIndex = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
					m_SlotMachine.OnSymbolFinished(m_ReelIndex, cellIndex, this);
				}
			}
			break;
		}
		case ScrollType.SCROLL_UP:
			// Snaps on the first frame at or past the target.
			if (base.transform.position.y < m_TargetCellPosY)
			{
				base.transform.position += Vector3.up * m_ReversScrollSpeed * Time.deltaTime;
				break;
			}
			base.transform.position = new Vector3(base.transform.position.x, m_TargetCellPosY, base.transform.position.z);
			m_IsScrollingActive = false;
			int num3 = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
			m_SlotMachine.OnSymbolStopped(m_ReelIndex, num3, this);
			break;
		}
		CheckVisibleState();
	}

	private void CheckVisibleState()
	{
		// Band of ±(SymbolsCount + 1)·cell / 2 around zero; outside it, the sprite, the LastCadr
		// renderer and the animator are disabled.
		float num = (float)(CSlotMachineBase.SymbolsCount + 1) * m_CellHeight / 2f;
		float num2 = (float)(-(CSlotMachineBase.SymbolsCount + 1)) * m_CellHeight / 2f;
		m_IsVisible = ((base.transform.position.y <= num) ? (base.transform.position.y >= num2) : false);
		GetComponent<SpriteRenderer>().enabled = m_IsVisible;
		m_LastCadrSpriteRenderer.enabled = m_IsVisible;
		GetComponent<Animator>().enabled = m_IsVisible;
	}

	public override bool IsWild()
	{
		return Type == ESymbolTypeTheMoneysTime.ST_WILD;
	}

	public override bool IsScatter()
	{
		return Type == ESymbolTypeTheMoneysTime.ST_SCATTER;
	}
}
