/// <summary>
/// Rummy room types as the rooms request names them (Point, Pool, Bestof)
/// </summary>
public enum GameType
{
    POINT,
    POOL,
    BEST_OF
}
