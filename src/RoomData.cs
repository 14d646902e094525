/// <summary>
/// A room of the rooms request, and the room (match) the player joins
/// </summary>
[System.Serializable]
public class RoomData
{
    public string roomId;
    public string title;
    public string subtitle;
    public string commission;
    public string valueType;
    public string maxPointLimit;
    public string firstDrop;
    public string middleDrop;
    public string requireAmountForEntry;
    public string[] totalPlayers;
    public string[] totalRoomValues;
    public int gameOrPoint;
    public int sortingOrder;
    public bool isDropAvailable;
    public bool isRoomJoiner;
    public GameMode gameMode;
    public GameType gameType;
}
