/// <summary>
/// Constants shared by the risk games, imported with <c>using static</c>.
/// </summary>
public static class CConsts
{
}
