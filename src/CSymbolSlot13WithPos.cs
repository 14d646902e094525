/*
 * Plain holder pairing a CSymbolSlot13 with its reel and symbol indices, set by the constructor.
 */
using UnityEngine;

public class CSymbolSlot13WithPos
{
	public CSymbolSlot13 Symbol;

	public int ReelIndex;

	public int SymbolIndex;

	public CSymbolSlot13WithPos(CSymbolSlot13 ASymbol, int AReelIndex, int ASymbolIndex)
	{
		Symbol = ASymbol;
		ReelIndex = AReelIndex;
		SymbolIndex = ASymbolIndex;
	}
}
