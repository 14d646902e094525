using System;
using System.IO;
using System.Reflection;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Tests of the slot casino's screens: boot to the lobby, or give the backend stand-in
    /// this test's own server data.</summary>
    public abstract class CasinoTest : EngineTest
    {
        /// <summary>Boots to the lobby the way a player starts the game.</summary>
        protected void BootToLobby()
        {
            Start("Loading");
            Host.Run(3);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        }

        /// <summary>The example's server data, to change for a test.</summary>
        protected static JObject ExampleServerData()
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "gamesparks.json")));
        }

        /// <summary>Points the backend stand-in at this test's own server data.</summary>
        protected void ServerData(string json)
        {
            string path = Path.Combine(Application.persistentDataPath, "gamesparks.json");
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(path, json);
            Environment.SetEnvironmentVariable("GAMESPARKS_DATA", path);
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("GAMESPARKS_DATA", null);
            // A quit (ExitGame) leaves the singleton refusing instances, as after quitting the app.
            typeof(CSingleton<UserManager>).GetField("applicationIsQuitting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            base.Dispose();
        }
    }
}
