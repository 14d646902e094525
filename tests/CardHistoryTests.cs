/*
 * Drives the card-history panel through the test host. Offline it must render the history already
 * stored on the device. Online it must emit a discardedCards socket request and show a loading
 * screen, then either render the answer or give up after a wait. Records and Cards read the
 * rendered rows back out of the panel's hierarchy.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The discarded-card history of a card table: kept on the device offline, asked of the socket online.</summary>
    public class CardHistoryTests : EngineTest
    {
        static Transform Records() { return OpenCardHistoryUIManager.instance.playerRecordsParentTransform; }

        /// <summary>
        /// Each record row keeps its card images under ScrollRect/Cards, and they come back in
        /// child order, so index 0 is the first card shown.
        /// </summary>
        static Image[] Cards(int record) { return Records().GetChild(record).Find("ScrollRect/Cards").GetComponentsInChildren<Image>(); }

        [Fact]
        public void OfflineTheHistoryKeptOnTheDeviceIsShownWithDiscardedCardsGreyed()
        {
            Start("OpenCardHistory");

            Assert.Equal(new[] { "Asha", "Ravi" }, Enumerable.Range(0, Records().childCount).Select(i => Records().GetChild(i).Find("Name").GetComponent<Text>().text));
            Assert.Equal(new[] { "SPADES_ACE", "HEARTS_SEVEN" }, Cards(0).Select(c => c.sprite.name));
            // The first card is tinted with the discarded colour while the second stays white, so
            // the greying is decided per card.
            Assert.Equal(CardsManager.instance.discardedCardColor, Cards(0)[0].color);
            Assert.Equal(Color.white, Cards(0)[1].color);
            Assert.False(OpenCardHistoryUIManager.instance.loadingScreen.activeSelf);

            Host.Command("ClosePanel");
            Assert.False(OpenCardHistoryUIManager.instance.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void OnlineTheSocketIsAskedAndItsAnswerShownOrTheWaitGivesUp()
        {
            Start("OpenCardHistory");
            GlobalGameManager.instance.SetGameMode(GameMode.ONLINE);
            Host.Command("RequestForData");
            Assert.Contains("socket emit: discardedCards", Output.ToString());
            Assert.True(OpenCardHistoryUIManager.instance.loadingScreen.activeSelf);
            // After 5.1 seconds with no answer, the wait must already have ended with a message
            // and the loading screen hidden.
            Host.Run(5.1f);
            Assert.Equal("Response not found", OpenCardHistoryUIManager.instance.messageField.text);
            Assert.False(OpenCardHistoryUIManager.instance.loadingScreen.activeSelf);

            Host.Command("RequestForData");
            // User 7 has an empty disCards list, and the test expects no row for it. User 102's
            // hearts Q and spades 10 become HEARTS_QUEEN and SPADES_TEN.
            Host.Command("OnServerResponseFound [[{\"userId\":102,\"disCards\":[{\"cardType\":\"hearts\",\"cardTitle\":\"Q\"},{\"cardType\":\"spades\",\"cardTitle\":\"10\"}]},{\"userId\":7,\"disCards\":[]}]]");
            // Running past the earlier timeout checks that an answered request is not later
            // overwritten by the timeout message.
            Host.Run(6);

            Assert.Equal(1, Records().childCount);
            Assert.Equal("Ravi", Records().GetChild(0).Find("Name").GetComponent<Text>().text);
            Assert.Equal(new[] { "HEARTS_QUEEN", "SPADES_TEN" }, Cards(0).Select(c => c.sprite.name));
            Assert.False(OpenCardHistoryUIManager.instance.messageField.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
