/// <summary>
/// Outcome of the card risk game: the player's card beats, loses to or ties the dealer's.
/// </summary>
public enum ERiskResult
{
	RR_Won,
	RR_Lost,
	RR_DeadHeat
}
