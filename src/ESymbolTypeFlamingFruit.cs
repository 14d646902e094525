/// <summary>
/// Symbols of the reels. ST_SCATTER starts the free spins; ST_WILD substitutes. The values index the
/// per-symbol audio lists, so the wild's clip is entry 4.
/// </summary>
public enum ESymbolTypeFlamingFruit
{
	ST_INVALID = -1,
	ST_9,
	ST_10,
	ST_J,
	ST_Q,
	ST_WILD,
	ST_K,
	ST_A,
	ST_PIC_1,
	ST_PIC_2,
	ST_PIC_3,
	ST_PIC_4,
	ST_SCATTER
}
