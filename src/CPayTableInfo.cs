using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CPayTableInfo : MonoBehaviour
{

	[System.Serializable]
	public class CPayTableInfoObgect
	{
		// Данные о символе
		public CSymbolBase m_Symbol;
		// Данные по символам 5-4-3
		public List<Text> m_PayDataTexts;
	}

	public List<CPayTableInfoObgect> m_PayInfoObjects;

	/// <summary>
	/// Texts pair with the symbol's pay data entries by index; a text without a matching entry
	/// throws.
	/// </summary>
	public void UpdatePayInfoControls(int _Bet, int _PayLinesCount)
	{
		// Перебираем все специальные символы
		foreach (CPayTableInfoObgect item in m_PayInfoObjects)
		{				
			List<Text> PayDataTexts = item.m_PayDataTexts;
			int PayDataCount = PayDataTexts.Count;
			CSymbolBase symbol = (CSymbolBase)item.m_Symbol;
	
			for (int Index = 0; Index < PayDataCount; Index++)
			{
				// Рассчитываем умножитель для специального символа.
				// Если не скатер, то берем умножитель 1, в противном случае умножитель = количеству линий
				int Multiplier = !symbol.IsScatter() ? 1 : _PayLinesCount;
				// Считаем полную сумму методом умножения ставки на умножитель и на стоимсоть символа
				int FullCost = symbol.GetPayData()[Index].Cost * _Bet * Multiplier;
				// Отображаем в ячейке таблицы
				PayDataTexts[Index].text = FullCost.ToString();
			}
		}
	}
}
