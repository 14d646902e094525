/// <summary>
/// Symbols of the reels. ST_WILD, the book, substitutes and starts the free spins; the values index
/// the per-symbol audio lists, so the wild's clip is entry 0.
/// </summary>
public enum ESymbolTypePharaohsRing
{
	ST_INVALID = -1,
	ST_WILD,
	ST_10,
	ST_J,
	ST_Q,
	ST_K,
	ST_A,
	ST_PIC_1,
	ST_PIC_2,
	ST_PIC_3,
	ST_PIC_4,
	ST_RINGOFF
}
