using UnityEngine;

/// <summary>
/// Keeps the discarded-card history of a game played on this device
/// </summary>
public class DiscardedCardHistoryManager : MonoBehaviour
{
    public static DiscardedCardHistoryManager instance;
    public DiscardedCardHistoryData discardedCardHistoryData = new DiscardedCardHistoryData();

    void Awake()
    {
        instance = this;
    }

    public DiscardedCardHistoryData GetDiscardedCardHistoryData()
    {
        return discardedCardHistoryData;
    }
}
