/// <summary>
/// Card ranks in rank order, so the risk games compare them with &lt; and &gt;.
/// </summary>
public enum ECardType
{
	CT_Two,
	CT_Three,
	CT_Four,
	CT_Five,
	CT_Six,
	CT_Seven,
	CT_Eight,
	CT_Nine,
	CT_Ten,
	CT_Jack,
	CT_Queen,
	CT_King,
	CT_Ace
}
