using UnityEngine;

/// <summary>
/// Builds and drives the symbols of one reel; each spin call is passed to every symbol.
/// </summary>
public class CReelBookOfAztec : MonoBehaviour
{
	// Базовые символы по умолчанию
	public CSymbolBookOfAztec[] BaseSymbols; 

	// Массив префиксов для сохранения в определенном порядке
	public string[] PrefixSymbols;

	// Слот машина
	private CSlotMachineBookOfAztec m_SlotMachine;

	// Все созданные символы
	[HideInInspector]
	public CSymbolBookOfAztec[] m_Symbols;
	private int SymbolShiftedOnMove = 44;

	
	// Инициализировать барабан
	public void Init(CSlotMachineBookOfAztec _SlotMachine, int _ReelIndex)
	{
		m_SlotMachine = _SlotMachine;
		Vector2 CellSize = m_SlotMachine.GetCellSize();
		int ReelsCount = m_SlotMachine.GetReelsCount();

		// Изменить позицию барабана
		transform.position = new Vector3((_ReelIndex - ReelsCount / 2) * CellSize.x, transform.position.y, transform.position.z);
		
		int SymbolCount = BaseSymbols.GetLength(0);
		// 9 symbols give an offset of -4: symbols stack from -4 to +4 cells and each Init gets
		// bounds of 5 and -4 cells.
		int SymbolOffset = -SymbolCount / 2;
		m_Symbols = new CSymbolBookOfAztec[SymbolCount];

		for (int i = 0; i < SymbolCount; i++)
		{
			CSymbolBookOfAztec New = Instantiate(BaseSymbols[i]);
			New.Init(m_SlotMachine, _ReelIndex, CellSize.y * (SymbolCount + SymbolOffset), CellSize.y * SymbolOffset);

			New.SetPosition(new Vector2(transform.position.x, (i + SymbolOffset) * CellSize.y));

			New.GetComponent<Transform>().SetParent(transform);

			m_Symbols[i] = New;
		} 

	}

	// Начать крутить барабан
	public int StartSpin(float _MaxSpinTime, float _ScrollSpeed, float _SpinDelay, int _RandomIndex)
	{
		foreach (CSymbolBookOfAztec item in m_Symbols)
		{
			item.StartSpin(_MaxSpinTime, _ScrollSpeed, _SpinDelay, _RandomIndex);
		}
	
		return m_Symbols.Length;
	}

	// Довращать барабан, если закончилась анимация suspense, но мы ещё не приняли данные с сервера
	public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
	{
		foreach (CSymbolBookOfAztec item in m_Symbols)
		{
			item.ContinueSpin(_ScrollTime, _ScrollSpeed);
		}
	}

	// Остановить барабан
	public void StopSpin()
	{
		foreach (CSymbolBookOfAztec item in m_Symbols)
		{
			item.StopSpin();
		}
	}

	// Двигаем барабан к нужной позиции
	public void MoveOn(int _Index)
	{
		foreach (CSymbolBookOfAztec item in m_Symbols)
		{
			item.MoveOn(_Index);
		}
	}

	// Получить отступ за спин считая все символы, кроме скатера
	public int GetSpinOffsetWithoutScatter(int _RandomizeMoveIndex)
	{
		foreach (CSymbolBookOfAztec item in m_Symbols)
		{
            if (item.GetSymbolType() == ESymbolTypeBookOfAztec.ST_WILD)
			{
				// Only wild symbols count. Reel index 49 with move index 3 gives 2, returned as 3.
				// Wilds outside 0..SymbolsCount-1 are skipped; with none, the move index is
				// returned as is.
				int Offset = item.GetIndexOnReel() - SymbolShiftedOnMove - _RandomizeMoveIndex;
				if ((Offset >= 0) && (Offset < CSlotMachineBase.SymbolsCount))
				{
					return Offset + 1;
				}
			}			
		}

		return _RandomizeMoveIndex;
	}

	
	// Заполняем данные о символах и порядке их сохранения в барабане
	public void FillDatainReel()
	{
		// Every child of the parent is searched, sibling reels included. The first prefix match is
		// taken, and a missing prefix is logged with the old entry kept. BaseSymbols must be at
		// least as long as PrefixSymbols.
		CSymbolBookOfAztec[] Symbols = gameObject.transform.parent.GetComponentsInChildren<CSymbolBookOfAztec>();

		for (int i = 0; i < PrefixSymbols.Length; i++)
		{
			CSymbolBookOfAztec FindSymbol = null;
			for (int j = 0; j < Symbols.Length; j++)
			{
				if (Symbols[j].Prefix == PrefixSymbols[i])
				{
					FindSymbol = Symbols[j];
					break;
				}
			}

			if (FindSymbol != null)
			{
				BaseSymbols[i] = FindSymbol;
			}
			else
			{
				Debug.LogError("Не найден символ с префиксом " + PrefixSymbols[i]);
			}
		}
	}
}
