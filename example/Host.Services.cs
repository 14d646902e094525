using System;
using System.IO;
using GameServerStub;

namespace Example
{
    public static partial class Host
    {
        /// <summary>Starts the second app's server stand-in, answering from the file that the setting
        /// GAME_SERVER_DATA names (default data/gameserver.json), unless a server is running already
        /// or GAME_SERVER_URL points the requests elsewhere.</summary>
        static partial void StartServices()
        {
            if (GameServer.Current != null || Environment.GetEnvironmentVariable("GAME_SERVER_URL") != null) return;
            string data = Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data", "gameserver.json");
            if (File.Exists(data)) GameServer.Start(data);
        }
    }
}
