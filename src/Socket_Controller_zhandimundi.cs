using BestHTTP.SocketIO;
using UnityEngine;

/// <summary>
/// The dice game's socket connection to the game server: sends the player's bets (the amount and
/// the face bet on, 1 to 6) as socket events; last_history is a past round in the server's history
/// </summary>
public class Socket_Controller_zhandimundi : MonoBehaviour
{
    public static Socket_Controller_zhandimundi instance;
    public SocketManager socketManager;

    [System.Serializable]
    public class last_history
    {
    }

    void Awake()
    {
        instance = this;
        socketManager = new SocketManager();
    }

    public void Place_bet(string betamount, string type)
    {
        JSONObject data = new JSONObject();
        data.AddField("userId", GlobalGameManager.USER_ID);
        data.AddField("betamount", betamount);
        data.AddField("type", type);
        socketManager.Socket.Emit("placebet", data.ToString());
    }
}
