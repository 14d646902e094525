/*
 * Moves one reel symbol through a spin and reports to its CSlotMachineSlot13. Init caches the
 * machine, cell height and wrap bounds. StartSpin arms Update, which scrolls the symbol down on a
 * sine speed curve, wraps it from the finish line to the start line and jumps it once by
 * m_RandomIndex cells through MoveOn. When time runs out it targets the cell boundary at or above
 * it, calls OnSymbolFinished, creeps up to that boundary and calls OnSymbolStopped. Other members
 * set colors, animator state, pay lookups and a temporary wild type.
 */
using System;
using UnityEngine;

public class CSymbolSlot13 : CSymbolBase
{
	private enum ScrollType
	{
		SCROLL_DOWN = 0,
		SCROLL_UP = 1
	}

	public string Prefix;

	public ESymbolTypeSlot13 Type;

	/// <summary>
	/// Saved by Init and SetTypeWild, and put back by RestoreFromTypeWild; a second SetTypeWild
	/// before restoring saves ST_WILD.
	/// </summary>
	private ESymbolTypeSlot13 StoreType;

	public CPayData[] PayData;

	public Sprite BonusIconOnReeel;

	public Sprite BonusIconOnHUD;

	public Material DefaultMaterial;

	public Material GrayScaleMaterial;

	public GameObject LastCadr;

	public GameObject PlusOneObject;

	private float BaseOrder = 1000f;

	private float m_ReversScrollSpeed = 2.5f;

	/// <summary>
	/// Cells of travel, rounded up, before the single MoveOn jump of a spin.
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

	private CSlotMachineSlot13 m_SlotMachine;

	private int m_ReelIndex;

	private float m_StartPositionY;

	private float m_FinishPositionY;

	private Animator m_Animator;

	private Animator m_AnimatorPlusOne;

	/// <summary>
	/// State HideWonEffect plays: "Base", or "Bonus" after SetBonusAnimatorController until MoveOn
	/// resets it.
	/// </summary>
	private string m_StateName = "Base";

	private RuntimeAnimatorController m_BaseAnimatorController;

	private float m_ShiftedDistance;

	private int m_RandomIndex;

	private bool m_CanRandomize;

	private Color m_BaseColor;

	private SpriteRenderer m_LastCadrSpriteRenderer;

	private bool m_IsVisible;

	/// <summary>
	/// Must run before spins and color calls, which read these cached values; the wrap code assumes
	/// _StartPositionY lies above _FinishPositionY.
	/// </summary>
	public void Init(CSlotMachineSlot13 _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
	{
		StoreType = Type;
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
	/// Only acts in the down phase. A longer m_MaxScrollTime also shifts the sine phase: at 1 s of
	/// 2 s the factor is sin(0.5π), but of 4 s it is sin(0.25π).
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
	/// Skips to the last tenth of the sine curve, where the step falls from about 0.31·speed to
	/// zero.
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
		// The float remainder keeps the dividend's sign. Example: start 6, finish -6, cell 1.5,
		// index 3 gives -4.5; from y -3 that is -7.5, which wraps to 6 - 7.5 + 6 = 4.5.
		float num = (0f - (float)_Index) * m_CellHeight % (m_StartPositionY - m_FinishPositionY);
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
		// SetBaseAnimatorController has already played the old m_StateName, so "Base" is set
		// afterwards and played again.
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
		// Fetched lazily so the effect works before Init.
		if (m_Animator == null)
		{
			m_Animator = GetComponent<Animator>();
		}
		m_Animator.PlayInFixedTime(stateName);
	}

	public void HideWonEffect()
	{
		if (m_Animator == null)
		{
			m_Animator = GetComponent<Animator>();
		}
		m_Animator.PlayInFixedTime(m_StateName);
	}

	public ESymbolTypeSlot13 GetSymbolType()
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
		// The first matching Count wins; -1 when none matches, including an empty PayData.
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
		// Starts at the reel count, so an empty PayData returns it; counts 3, 4, 5 with 5 reels
		// give 3.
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
		// Always built from m_BaseColor, so repeated calls do not darken further; alpha is kept.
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
					// A per-frame step, not per second: zero at the start, m_ScrollSpeed at
					// mid-time, near zero at the end.
					float num = Mathf.Sin(m_ScrollTime / m_MaxScrollTime * MathF.PI) * m_ScrollSpeed;
					base.transform.position += Vector3.down * num;
					float num2 = base.transform.position.y - m_FinishPositionY;
					// The negative overshoot is carried to the top, looping the symbol over start
					// minus finish.
					if (num2 < 0f)
					{
						base.transform.position = new Vector3(base.transform.position.x, m_StartPositionY + num2, base.transform.position.z);
					}
					m_ShiftedDistance += num;
					if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) >= m_ShiftedCellsToRamdomized)
					{
						MoveOn(m_RandomIndex);
						m_CanRandomize = false;
					}
				}
				else
				{
					// Makes the random jump happen even if the spin ended before 20 cells of
					// travel.
					if (m_CanRandomize)
					{
						MoveOn(m_RandomIndex);
						m_CanRandomize = false;
					}

					// Rounds up to a boundary so the settle only moves up: cell 1.5 and y -2.2
					// give target -1.5 and cell index 0.
					m_TargetCellPosY = (float)Mathf.CeilToInt(base.transform.position.y / m_CellHeight) * m_CellHeight;
					m_ScrollType = ScrollType.SCROLL_UP;
					int cellIndex = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
					m_SlotMachine.OnSymbolFinished(m_ReelIndex, cellIndex, this);
				}
			}
			break;
		}
		case ScrollType.SCROLL_UP:
			if (base.transform.position.y < m_TargetCellPosY)
			{
				// Unlike the down step, this one is scaled by Time.deltaTime: 2.5 units per
				// second.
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
		// The visible band is ±(SymbolsCount + 1)·cell / 2, inclusive; 3 symbols with cell 1.5
		// give -3 to 3.
		float num = (float)(CSlotMachineBase.SymbolsCount + 1) * m_CellHeight / 2f;
		float num2 = (float)(-(CSlotMachineBase.SymbolsCount + 1)) * m_CellHeight / 2f;
		m_IsVisible = ((base.transform.position.y <= num) ? (base.transform.position.y >= num2) : false);
		GetComponent<SpriteRenderer>().enabled = m_IsVisible;
		m_LastCadrSpriteRenderer.enabled = m_IsVisible;
		GetComponent<Animator>().enabled = m_IsVisible;
	}

	public override bool IsWild()
	{
		return Type == ESymbolTypeSlot13.ST_WILD;
	}

	public override bool IsScatter()
	{
		return Type == ESymbolTypeSlot13.ST_SCATTER;
	}

	public void SetTypeWild()
	{
		StoreType = Type;
		Type = ESymbolTypeSlot13.ST_WILD;
	}

	public void RestoreFromTypeWild()
	{
		Type = StoreType;
	}

	public void RunAnimScatterPlusOne()
	{
		// Does nothing without a PlusOneObject; its Animator is cached on first use.
		if (!(PlusOneObject == null))
		{
			if (m_AnimatorPlusOne == null)
			{
				m_AnimatorPlusOne = PlusOneObject.GetComponent<Animator>();
			}
			m_AnimatorPlusOne.PlayInFixedTime("ScatterPlusOne");
		}
	}
}
