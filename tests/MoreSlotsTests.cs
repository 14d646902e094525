/*
 * Checks the more-slots scene against the server's list and a JSON copy kept in
 * persistentDataPath. On load the screen pages through the active listed slots, keeps the shown
 * slot's picture under its FileNameKey with a .pc suffix, and rewrites the copy to the listed
 * slots, deleting the pictures of slots no longer listed. Without MORE_SLOTS in the server data it
 * shows the copy instead.
 */
using System.IO;
using System.Linq;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The more-slots screen: the studio's other slots from the server and the local copy.</summary>
    public class MoreSlotsTests : CasinoTest
    {
        string LocalCopy => Path.Combine(Application.persistentDataPath, "moreslots.dat");

        [Fact]
        public void ListsTheActiveSlotsPagesThroughThemAndOpensTheStore()
        {
            BootToLobby();
            Host.Command("scene MoreSlots");
            // Gives the screen time to read the list and fetch the picture.
            Host.Run(0.3f);
            var more = Host.Find<CMoreSlots>();
            // Two pages, though the copy checked below holds three entries: only the active slots
            // are paged.
            Assert.Equal("1 / 2", more.ShowNumCurrentSlotText.text);
            Assert.Equal("BookOfRa", more.SelSlotNameText.text);
            // Its picture, from the URL the backend names, is kept on the device.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "more_bookofra.pc")));

            Host.Command("OnNextButtonClick");
            Host.Run(0.2f);
            Assert.Equal("Ramses2", more.SelSlotNameText.text);
            // Next is disabled on the last page.
            Assert.False(more.NextButton.interactable);
            Host.Command("OnPrevButtonClick");
            Host.Command("OnDownloadButtonClick");
            // Download opens the store page for the shown slot's AppId, BookOfRa again after Prev.
            Assert.Contains("market://details?id=slots.bookofra", Application.OpenedUrls);
            Assert.Equal(3, JArray.Parse(File.ReadAllText(LocalCopy)).Count);

            Host.Command("OnExitButtonClick");
            // The exit back to the lobby takes about a second.
            Host.Run(1.1f);
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheLocalCopyDropsSlotsTheServerNoLongerListsWithTheirPictures()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            // A copy listing a slot the server does not list, plus a picture file named from its
            // FileNameKey.
            File.WriteAllText(LocalCopy, @"[{ ""Name"": ""Gone"", ""Active"": true, ""FileNameKey"": ""more_gone"", ""AppId"": ""slots.gone"", ""PicUrl"": """", ""NetUrl"": """" }]");
            string picture = Path.Combine(Application.persistentDataPath, "more_gone.pc");
            File.WriteAllBytes(picture, new byte[] { 1 });

            BootToLobby();
            Host.Command("scene MoreSlots");
            Host.Run(0.3f);

            Assert.False(File.Exists(picture));
            JArray copy = JArray.Parse(File.ReadAllText(LocalCopy));
            // The copy now holds the server's three slots in order, and Gone is dropped.
            Assert.Equal(new[] { "BookOfRa", "Ramses2", "SilverFox" }, copy.Select(e => (string)e["Name"]));
        }

        [Fact]
        public void WithoutTheServerListTheLocalCopyIsShown()
        {
            // Server data with the MORE_SLOTS property removed, so only the local copy is left to
            // show.
            JObject data = ExampleServerData();
            ((JObject)data["properties"]).Remove("MORE_SLOTS");
            ServerData(data.ToString());
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(LocalCopy, @"[{ ""Name"": ""Kept"", ""Active"": true, ""FileNameKey"": ""more_kept"", ""AppId"": ""slots.kept"", ""PicUrl"": """", ""NetUrl"": ""market://kept"" }]");

            BootToLobby();
            Host.Command("scene MoreSlots");
            Host.Run(0.3f);

            var more = Host.Find<CMoreSlots>();
            Assert.Equal("Kept", more.SelSlotNameText.text);
            Assert.Equal("1 / 1", more.ShowNumCurrentSlotText.text);
        }
    }
}
