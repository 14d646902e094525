/// <summary>
/// A serializable pair of integers, Count and Cost, with no logic of its own.
/// </summary>
[System.Serializable]
public class CPayData
{
    public int Count;
    public int Cost;
}
