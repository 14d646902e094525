using UnityEngine;

/// <summary>
/// Builds and drives the symbols of one reel; each spin call reaches every symbol.
/// </summary>
public class CReelBookOfRa : MonoBehaviour
{
	// Базовые символы по умолчанию
	public CSymbolBookOfRa[] BaseSymbols; 

	// Массив префиксов для сохранения в определенном порядке
	public string[] PrefixSymbols;

	// Слот машина
	private CSlotMachineBookOfRa m_SlotMachine;

	// Все созданные символы
	[HideInInspector]
	public CSymbolBookOfRa[] m_Symbols;
	private int SymbolShiftedOnMove = 44;

	
	// Инициализировать барабан
	public void Init(CSlotMachineBookOfRa _SlotMachine, int _ReelIndex)
	{
		m_SlotMachine = _SlotMachine;
		Vector2 CellSize = m_SlotMachine.GetCellSize();
		int ReelsCount = m_SlotMachine.GetReelsCount();

		// Изменить позицию барабана
		transform.position = new Vector3((_ReelIndex - ReelsCount / 2) * CellSize.x, transform.position.y, transform.position.z);
		
		int SymbolCount = BaseSymbols.GetLength(0);
		// For 9 symbols the offset is -4, so they stack from -4 to +4 cells and each Init receives
		// bounds of 5 and -4 cells.
		int SymbolOffset = -SymbolCount / 2;
		m_Symbols = new CSymbolBookOfRa[SymbolCount];

		for (int i = 0; i < SymbolCount; i++)
		{
			CSymbolBookOfRa New = Instantiate(BaseSymbols[i]);
			New.Init(m_SlotMachine, _ReelIndex, CellSize.y * (SymbolCount + SymbolOffset), CellSize.y * SymbolOffset);

			New.SetPosition(new Vector2(transform.position.x, (i + SymbolOffset) * CellSize.y));

			New.GetComponent<Transform>().SetParent(transform);

			m_Symbols[i] = New;
		} 

	}

	// Начать крутить барабан
	public int StartSpin(float _MaxSpinTime, float _ScrollSpeed, float _SpinDelay, int _RandomIndex)
	{
		foreach (CSymbolBookOfRa item in m_Symbols)
		{
			item.StartSpin(_MaxSpinTime, _ScrollSpeed, _SpinDelay, _RandomIndex);
		}
	
		return m_Symbols.Length;
	}

	// Довращать барабан, если закончилась анимация suspense, но мы ещё не приняли данные с сервера
	public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
	{
		foreach (CSymbolBookOfRa item in m_Symbols)
		{
			item.ContinueSpin(_ScrollTime, _ScrollSpeed);
		}
	}

	// Остановить барабан
	public void StopSpin()
	{
		foreach (CSymbolBookOfRa item in m_Symbols)
		{
			item.StopSpin();
		}
	}

	// Двигаем барабан к нужной позиции
	public void MoveOn(int _Index)
	{
		foreach (CSymbolBookOfRa item in m_Symbols)
		{
			item.MoveOn(_Index);
		}
	}

	// Получить отступ за спин считая все символы, кроме скатера
	public int GetSpinOffsetWithoutScatter(int _RandomizeMoveIndex)
	{
		foreach (CSymbolBookOfRa item in m_Symbols)
		{
            if (item.GetSymbolType() == ESymbolTypeBookOfRa.ST_WILD)
			{
				// Only wild symbols are tested. Reel index 49 with move index 3 yields 2, returned
				// as 3. A wild outside 0..SymbolsCount-1 is skipped; without one, the move index
				// returns unchanged.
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
		// The search spans all children of the parent, including other reels. The first prefix
		// match is used, and a missing prefix logs an error and keeps the old entry. BaseSymbols
		// must be at least as long as PrefixSymbols.
		CSymbolBookOfRa[] Symbols = gameObject.transform.parent.GetComponentsInChildren<CSymbolBookOfRa>();

		for (int i = 0; i < PrefixSymbols.Length; i++)
		{
			CSymbolBookOfRa FindSymbol = null;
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
