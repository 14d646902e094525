/*
 * Represents one reel: Init centres it by its index and fills m_Symbols with clones of
 * BaseSymbols, and the spin, stop and move calls forward to each clone in turn. FillDatainReel
 * reorders the templates by prefix and only affects the clones if it runs before Init.
 */
using UnityEngine;

public class CReelPharaohsGold2 : MonoBehaviour
{
	/// <summary>
	/// Subtracted, together with the random offset, from a scatter's reel index.
	/// </summary>
	private int SymbolShiftedOnMove = 44;
	public CSymbolPharaohsGold2[] BaseSymbols;
	public string[] PrefixSymbols;
	private CSlotMachinePharaohsGold2 m_SlotMachine;

	[HideInInspector]
	public CSymbolPharaohsGold2[] m_Symbols;

	public void Init(CSlotMachinePharaohsGold2 _SlotMachine, int _ReelIndex)
	{
		m_SlotMachine = _SlotMachine;

		Vector2 CellSize = m_SlotMachine.GetCellSize();
		int ReelsCount = m_SlotMachine.GetReelsCount();
		// Integer division centres the reels: of 5 reels, index 1 sits at -1 cell width and index
		// 3 at +1.
		transform.position = new Vector3((_ReelIndex - ReelsCount / 2) * CellSize.x, transform.position.y, transform.position.z);

		int SymbolsCount = BaseSymbols.GetLength(0);

		// Truncates toward zero: 5 symbols give -2, rows -2 to 2, and Init bounds of 3 and -2 cell
		// heights.
		int SymbolInitialIndex = -SymbolsCount / 2;

		// Create slot reel
		m_Symbols = new CSymbolPharaohsGold2[SymbolsCount];

		for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; ++SymbolIndex)
		{
			CSymbolPharaohsGold2 NewSymbol = GameObject.Instantiate(BaseSymbols[SymbolIndex]);
			NewSymbol.Init(m_SlotMachine, _ReelIndex, CellSize.y * (SymbolsCount + SymbolInitialIndex), CellSize.y * SymbolInitialIndex);
			NewSymbol.SetPosition(new Vector2(transform.position.x, (SymbolIndex + SymbolInitialIndex) * CellSize.y));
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
	
		// Returns the count of symbols started.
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
			if(symbol.GetSymbolType() == ESymbolTypePharaohsGold2.ST_SCATTER)
			{
				// Only the first scatter landing in range decides; index 48 with a random 2 gives
				// 2, returned as 3 when SymbolsCount exceeds 2.
				int EnteredValue = symbol.GetIndexOnReel() - SymbolShiftedOnMove - _RandomizeMoveIndex;
				if(EnteredValue >= 0 && EnteredValue < CSlotMachineBase.SymbolsCount)
				{
					return EnteredValue + 1;
				}
			}
		}
		// No scatter landed in range, so the input offset is returned as is.
		return _RandomizeMoveIndex;
	}
	public void FillDatainReel()
	{
		// Gathers active symbols from the whole parent, not only this reel, and keeps the first
		// match per prefix.
		CSymbolPharaohsGold2[] dataTransfer = gameObject.transform.parent.GetComponentsInChildren<CSymbolPharaohsGold2>();
		for(int i = 0; i < PrefixSymbols.Length;i++)
		{
			CSymbolPharaohsGold2 FinisheData = null;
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
				// BaseSymbols needs at least PrefixSymbols.Length entries; a prefix with no match
				// leaves its slot and logs an error.
				BaseSymbols[i] = FinisheData;
			}else{
				Debug.LogError("Не найден символ с префиксом " + PrefixSymbols[i]);
			}
		}
	}
}
