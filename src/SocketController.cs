using BestHTTP.SocketIO;
using UnityEngine;

/// <summary>
/// The game's socket connection to the game server: sends the player's token moves, the request
/// for the discarded-card history and the player's score as socket events
/// </summary>
public class SocketController : MonoBehaviour
{
    public static SocketController instance;
    private SocketManager socketManager;

    void Awake()
    {
        instance = this;
        socketManager = new SocketManager();
    }

    public void SendTokenMoveEvent(string moveType, int tokenId)
    {
        JSONObject data = NewEventData();
        data.AddField("moveType", moveType);
        data.AddField("tokenId", tokenId);
        socketManager.Socket.Emit("tokenMove", data.ToString());
    }

    public void SendDiscardedCardDataRequest()
    {
        socketManager.Socket.Emit("discardedCards", NewEventData().ToString());
    }

    /// <summary>
    /// Sends the player's score; isGameOver is 1 when the game has ended
    /// </summary>
    public void updatescore(int score, int isGameOver)
    {
        JSONObject data = NewEventData();
        data.AddField("score", score);
        data.AddField("isGameOver", isGameOver);
        socketManager.Socket.Emit("updateScore", data.ToString());
    }

    JSONObject NewEventData()
    {
        JSONObject data = new JSONObject();
        data.AddField("userId", GlobalGameManager.USER_ID);
        data.AddField("roomId", GlobalGameManager.instance.GetRoomDetails().roomId);
        return data;
    }
}
