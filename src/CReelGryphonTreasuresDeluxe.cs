using UnityEngine;

public class CReelGryphonTreasuresDeluxe : MonoBehaviour
{
	/// <summary>
	/// Shift subtracted from a symbol's index on the reel in GetSpinOffsetWithoutScatter.
	/// </summary>
	private int SymbolShiftedOnMove = 44;
	public CSymbolGryphonTreasuresDeluxe[] BaseSymbols;
	public string[] PrefixSymbols;
	private CSlotMachineGryphonTreasuresDeluxe m_SlotMachine;

	[HideInInspector]
	public CSymbolGryphonTreasuresDeluxe[] m_Symbols;

	public void Init(CSlotMachineGryphonTreasuresDeluxe _SlotMachine, int _ReelIndex)
	{
		m_SlotMachine = _SlotMachine;

		Vector2 CellSize = m_SlotMachine.GetCellSize();
		int ReelsCount = m_SlotMachine.GetReelsCount();
		// Example: 5 reels centre reel 2 at x = 0, with reel 0 at -2 cell widths.
		transform.position = new Vector3((_ReelIndex - ReelsCount / 2) * CellSize.x, transform.position.y, transform.position.z);

		int SymbolsCount = BaseSymbols.GetLength(0);

		// 12 symbols give -6: instances sit at -6 to +5 cells, with bounds of 6 and -6 cells
		// passed on.
		int SymbolInitialIndex = -SymbolsCount / 2;

		// Create slot reel
		m_Symbols = new CSymbolGryphonTreasuresDeluxe[SymbolsCount];

		for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
		{
			CSymbolGryphonTreasuresDeluxe NewSymbol = GameObject.Instantiate(BaseSymbols[SymbolIndex]);
			NewSymbol.Init(m_SlotMachine, _ReelIndex, CellSize.y * (SymbolsCount + SymbolInitialIndex), CellSize.y * SymbolInitialIndex);
			NewSymbol.SetPosition(new Vector2(transform.position.x, (SymbolIndex + SymbolInitialIndex) * CellSize.y));
			// SetParent keeps the world position set just before.
			NewSymbol.GetComponent<Transform>().SetParent(transform);
			m_Symbols[SymbolIndex] = NewSymbol;
		}
	}

	public int StartSpin(float _MaxSpinTime, float _ScrollSpeed, float _SpinDelay, int _RandomIndex)
	{
		foreach (var symbol in m_Symbols)
		{
			symbol.StartSpin(_MaxSpinTime, _ScrollSpeed,_SpinDelay, _RandomIndex); 
		}
	
		return m_Symbols.Length;
	}

	public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
	{
		foreach (var symbol in m_Symbols)
		{
			symbol.ContinueSpin(_ScrollTime, _ScrollSpeed);
		}
	}

	public void StopSpin()
	{
		foreach (var symbol in m_Symbols)
		{
			symbol.StopSpin();
		}
	}

	public void MoveOn(int _Index)
	{
		foreach (var symbol in m_Symbols)
		{
			symbol.MoveOn(_Index);
		}
	}
	// метод проверки уникальных символов
	public int GetSpinOffsetWithoutScatter(int _RandomizeMoveIndex)
	{
		foreach(var symbol in m_Symbols)
		{
			if(symbol.GetSymbolType() == ESymbolTypeGryphonTreasuresDeluxe.ST_SCATTER)
			{
				// Example: index 46 with offset 2 gives 0, which is in range, so 1 is returned.
				int EnteredValue = symbol.GetIndexOnReel() - SymbolShiftedOnMove - _RandomizeMoveIndex;
				if(EnteredValue >= 0 && EnteredValue < CSlotMachineBase.SymbolsCount)
				{
					// Only the first scatter in range is used.
					return EnteredValue + 1;
				}
			}
		}
		// When no scatter lands in range, the input offset is returned.
		return _RandomizeMoveIndex;
	}
	public void FillDatainReel()
	{
		// Every matching component under the parent is a candidate, including those on other
		// reels.
		CSymbolGryphonTreasuresDeluxe[] dataTransfer = gameObject.transform.parent.GetComponentsInChildren<CSymbolGryphonTreasuresDeluxe>();
		for(int i = 0; i < PrefixSymbols.Length;i++)
		{
			CSymbolGryphonTreasuresDeluxe FinisheData = null;
			for(int j = 0; j < dataTransfer.Length;j++)
			{
				if(dataTransfer[j].Prefix == PrefixSymbols[i])
				{
					FinisheData = dataTransfer[j];
					break;
				}
			}
			if(FinisheData != null)
			{
				// BaseSymbols must be at least as long as PrefixSymbols.
				BaseSymbols[i] = FinisheData;
			}else{
				Debug.LogError("Не найден символ с префиксом " + PrefixSymbols[i]);
			}
		}
	}
}
