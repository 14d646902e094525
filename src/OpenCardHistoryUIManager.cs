/*
 * Fills a panel with one row per player, each row showing the cards in that player's history as
 * sprites. In offline mode the rows come from the local discarded-card history. Online, a request
 * goes out through the socket controller and the rows are built when the response arrives, while a
 * five-second timer shows an error if nothing comes back first. Both paths clear the old rows,
 * look each player up through the game manager, skip players it cannot find, and add one record
 * prefab per card inside that row's ScrollRect/Cards container.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class OpenCardHistoryUIManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and never cleared, so it refers to the most recently awakened panel.
    /// </summary>
    public static OpenCardHistoryUIManager instance;
    public Button closeButton;
    public GameObject playerRecordsPrefab;
    public GameObject cardsRecordPrefab;
    public GameObject loadingScreen;
    public Transform playerRecordsParentTransform;
    public Text messageField;

    /// <summary>
    /// Seconds to wait for the server's card data before OnTimeOver replaces the loading overlay
    /// with an error.
    /// </summary>
    const float MAX_WAITING_TIME_FOR_RESPONSE = 5f;
    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        messageField.gameObject.SetActive(false);
        // Offline games read history kept on the device, so no request or timeout is involved.
        if (GlobalGameManager.instance.GetGameMode()==GameMode.OFFLINE)
        {
            ShowCardHistory();
        }
        else
        {
            RequestForData();
        }
    }

    public void RequestForData()
    {
        messageField.gameObject.SetActive(false);
        ToggleLoadingScreen(true);
        SocketController.instance.SendDiscardedCardDataRequest();
        // The timer is scheduled by method name, and OnServerResponseFound cancels it if the data
        // arrives first.
        Invoke("OnTimeOver", MAX_WAITING_TIME_FOR_RESPONSE);
    }

    public void OnServerResponseFound(string serverResponse)
    {
        ToggleLoadingScreen(false);
        messageField.gameObject.SetActive(false);

        // Cancelling here stops a pending OnTimeOver from covering a successful result with the
        // error text.
        if (IsInvoking("OnTimeOver"))
        {
            CancelInvoke("OnTimeOver");
        }
        // Expected shape: the first element is an array of player entries. Each has a userId that
        // parses as an int and a disCards array whose items carry cardType and cardTitle strings.
        JsonData info = JsonMapper.ToObject(serverResponse);
        DestroyAllChild(playerRecordsParentTransform);

        for (int i = 0; i < info[0].Count; i++)
        {
            // int.Parse throws on a userId that is not an integer string, which would stop the
            // remaining rows from being built.
            var playerObject = InGameManager.instance.GetPlayerObject(int.Parse(info[0][i]["userId"].ToString()));
            if (playerObject == null)
            {
                Debug.LogError("Null Reference exception found player not available with id = " + info[0][i]["userId"]);
                continue;
            }

            // Online rows set only the name; the prefab's default photo stays.
            GameObject newPlayerObject = Instantiate(playerRecordsPrefab, playerRecordsParentTransform);
            newPlayerObject.transform.Find("Name").gameObject.GetComponent<Text>().text = playerObject.GetPlayerData().userName;

            //this is the content panel which holds all the card records
            Transform parentTransform = newPlayerObject.transform.Find("ScrollRect/Cards");

            //destroying all the previous cards record
            DestroyAllChild(parentTransform);

            //now generating the all the records
            for (int j = 0; j < info[0][i]["disCards"].Count; j++)
            {
                // Each card record is a fresh prefab instance whose Image sprite is swapped for
                // the card's face.
                GameObject newRecord = Instantiate(cardsRecordPrefab, parentTransform);

                // CardsManager turns the server's type and title strings into an icon and a
                // number. The sprite is looked up from that pair, so it can only be set after both
                // fields exist.
                CardData cardData = new CardData
                {
                    cardIcon = CardsManager.GetCardIcon(info[0][i]["disCards"][j]["cardType"].ToString()),
                    cardNumber = CardsManager.GetCardNumber(info[0][i]["disCards"][j]["cardTitle"].ToString())
                };
                cardData.cardsSprite = CardsManager.GetCardSprite(cardData);

                newRecord.GetComponent<Image>().sprite = cardData.cardsSprite;
            }
        }
    }

    /// <summary>
    /// A response arriving after this fires still builds the rows, and OnServerResponseFound hides
    /// the error again.
    /// </summary>
    public void OnTimeOver()
    {
        Debug.Log("Time is over");
        ShowErrorMessage("Response not found");
    }

    public void ClosePanel()
    {
        // Disabled at once so further clicks cannot request the screen's removal again before it
        // is gone.
        closeButton.interactable = false;
        InGameUiManager.instance.DestroyOldScreen(InGameScreens.OpenCardHistory);
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so childCount stays fixed during the
    /// loop and every child at index 0 to count-1 is removed.
    /// </summary>
    void DestroyAllChild(Transform transformObject)
    {
        for (int i = 0; i < transformObject.childCount; i++)
        {
            Destroy(transformObject.GetChild(i).gameObject);
        }
    }

    void ToggleLoadingScreen(bool isShow)
    {
        loadingScreen.SetActive(isShow);
    }

    public void ShowCardHistory()
    {
        // The offline path never shows the loading overlay, but hiding it here also clears any
        // overlay left from an earlier request.
        ToggleLoadingScreen(false);
        DestroyAllChild(playerRecordsParentTransform);

        DiscardedCardHistoryData discardedCardHistoryData = DiscardedCardHistoryManager.instance.GetDiscardedCardHistoryData();
        for (int i = 0; i < discardedCardHistoryData.playerDiscardedCardHistory.Count; i++)
        {
            var playerObject = InGameManager.instance.GetPlayerObject(discardedCardHistoryData.playerDiscardedCardHistory[i].userId);
            if (playerObject == null)
            {
                Debug.LogError("Null Reference exception found player not available with id = " + discardedCardHistoryData.playerDiscardedCardHistory[i].userId);
                continue;
            }

            GameObject newPlayerObject = Instantiate(playerRecordsPrefab, playerRecordsParentTransform);
            // The photo is set only when a profile texture has been loaded; otherwise the prefab's
            // default image stays.
            if (playerObject.GetPlayerData().profileTexture != null)
            {
                newPlayerObject.transform.Find("Profile/Photo").gameObject.GetComponent<RawImage>().texture = playerObject.GetPlayerData().profileTexture;
            }
            newPlayerObject.transform.Find("Name").gameObject.GetComponent<Text>().text = playerObject.GetPlayerData().userName;

            //this is the content panel which holds all the card records
            Transform parentTransform = newPlayerObject.transform.Find("ScrollRect/Cards");

            //destroying all the previous cards record
            DestroyAllChild(parentTransform);

            //now generating the all the records
            for (int j = 0; j < discardedCardHistoryData.playerDiscardedCardHistory[i].cards.Count; j++)
            {
                GameObject newRecord = Instantiate(cardsRecordPrefab, parentTransform);
                newRecord.GetComponent<Image>().sprite = discardedCardHistoryData.playerDiscardedCardHistory[i].cards[j].cardsSprite;
                // Cards flagged as discarded are tinted with the shared discarded color, so they
                // stand apart from other cards in the same row.
                if (discardedCardHistoryData.playerDiscardedCardHistory[i].cards[j].isDiscarded)
                {
                    newRecord.GetComponent<Image>().color = CardsManager.instance.discardedCardColor;
                }
            }
        }
    }

    /// <summary>
    /// Also hides the loading overlay, so the message is not left under a spinner after a timeout.
    /// </summary>
    public void ShowErrorMessage(string messageToShow)
    {
        messageField.gameObject.SetActive(true);
        messageField.text = messageToShow;
        ToggleLoadingScreen(false);
    }
}
