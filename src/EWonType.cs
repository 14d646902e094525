/// <summary>
/// Kind of a win: a pay line (the default), a run of at least five, the scatter win that starts the
/// bonus, or the expanding-symbol payout of the bonus game.
/// </summary>
public enum EWonType
{
	WT_BASE,
	WT_EXTRA,
	WT_SCATTER,
	WT_BONUS
}
