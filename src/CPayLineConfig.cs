using UnityEngine;

public class CPayLineConfig : MonoBehaviour {
	public int CurrentMaxLinesCount = 20; // Максимальное количество линий (текущее)
	public float LeftLabelX = -1.86f;
	public float RighLabelX = 1.64f;
	public Color m_ScatterColor;

   public static int MaxLinesCount = 1024; // Максимальное количество линий

	public int LinesCount = 10;
	public Color[] m_Colors = new Color[MaxLinesCount];
	/// <summary>
	/// Flat flag table: for each line, SymbolsCount rows of ReelsCount flags. With 5 reels and 3
	/// rows, line 2, row 1, reel 4 sits at 30 + 5 + 4 = 39.
	/// </summary>
	public bool[] m_Cells = new bool[MaxLinesCount * CSlotMachineBase.ReelsCount * CSlotMachineBase.SymbolsCount];

	public int GetLinesCount()
	{
		return LinesCount;
	}

	// Получить цвет для нужной линии
	public Color GetLineColor(int _LineIndex)
	{
		return m_Colors[_LineIndex];
	}

	public Color GetScatterColor()
	{
		return m_ScatterColor;
	}
 
	// Получить массив координат для нужной линии
	public Vector2[] GetLineCells(int _LineIndex)
	{
		Vector2[] retval = new Vector2[CSlotMachineBase.ReelsCount];

		for (int ReelIndex = 0; ReelIndex < CSlotMachineBase.ReelsCount; ReelIndex++)
		{	
			// A reel with no flag set for this line falls back to symbol index 0.
			int SymbolIndex = 0;
			// Проходим по всем символам с низу вверх 
			for (int Row = 0; Row < CSlotMachineBase.SymbolsCount; Row++)  
			{
				// Считаем индекс для текущего символа текущего барабана и для текущей линии
				int LineIndex = _LineIndex * CSlotMachineBase.ReelsCount * CSlotMachineBase.SymbolsCount + (ReelIndex + Row * CSlotMachineBase.ReelsCount);
				if (m_Cells[LineIndex]) // Если таблица показывает, что текущий символ выигрышный для данной линии, то 
				{
					// The first flagged row wins and rows count in reverse, so with 3 rows a flag
					// in row 0 gives symbol index 2.
					SymbolIndex = CSlotMachineBase.SymbolsCount - 1 - Row; // Индекс символа с указанным барабаном и линией
					break;
				}
			}
 
			retval[ReelIndex] = new Vector2(ReelIndex, SymbolIndex);
		}
 
		return retval;
	}
}
