using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends the app's requests to its server: the request's JSON is posted to the URL of its
/// RequestType in GameConstants.GAME_URLS, and the answer handed to the caller's callback
/// (requestType, response text, isShowErrorMessage, error message or "").
/// </summary>
public class WebServices : MonoBehaviour
{
    public static WebServices instance;

    void Awake()
    {
        instance = this;
    }

    public bool IsInternetAvailable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Posts the request; a failed request is sent again up to API_RETRY_LIMIT times when isRetryOnFailure.
    /// The progress callback is told how far the request is while it waits; onTimeOut is called when it timed out.
    /// Returns the URL the request goes to.
    /// </summary>
    public string SendRequest(RequestType requestType, string requestData, bool isShowErrorMessage, bool isRetryOnFailure,
        Action<RequestType, string, bool, string> callBack, Action<float, RequestType> progressCallBack = null, Action onTimeOut = null)
    {
        string url = GameConstants.GAME_URLS[(int)requestType];
        if (!IsInternetAvailable())
        {
            callBack?.Invoke(requestType, "", isShowErrorMessage, "Internet connection not found, please check your internet connection.");
            return url;
        }
        StartCoroutine(PostRequest(url, requestType, requestData, isShowErrorMessage, isRetryOnFailure ? GameConstants.API_RETRY_LIMIT : 0, callBack, progressCallBack, onTimeOut));
        return url;
    }

    IEnumerator PostRequest(string url, RequestType requestType, string requestData, bool isShowErrorMessage, int retries,
        Action<RequestType, string, bool, string> callBack, Action<float, RequestType> progressCallBack, Action onTimeOut)
    {
        UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(requestData)));
        request.SetRequestHeader("Content-Type", "application/json");
        request.timeout = (int)GameConstants.API_TIME_OUT_LIMIT;
        UnityWebRequestAsyncOperation operation = request.SendWebRequest();
        while (!operation.isDone)
        {
            progressCallBack?.Invoke(request.downloadProgress, requestType);
            yield return new WaitForSeconds(GameConstants.PROGRESS_BAR_UPDATE_DELAY);
        }
        progressCallBack?.Invoke(1f, requestType);

        if (request.isNetworkError || request.isHttpError)
        {
            Debug.LogError("Request " + requestType + " failed: " + request.error);
            if (retries > 0)
            {
                StartCoroutine(PostRequest(url, requestType, requestData, isShowErrorMessage, retries - 1, callBack, progressCallBack, onTimeOut));
                yield break;
            }
            if (request.error == "Request timeout")
                onTimeOut?.Invoke();
            callBack?.Invoke(requestType, request.downloadHandler.text ?? "", isShowErrorMessage, "Server is not responding please try again later.");
            yield break;
        }
        callBack?.Invoke(requestType, request.downloadHandler.text ?? "", isShowErrorMessage, "");
    }

    /// <summary>
    /// Downloads a picture; the callback gets null when there is none
    /// </summary>
    public void DownloadImage(string url, string imageName, Action<Texture2D> callBack)
    {
        StartCoroutine(GetTexture(url, imageName, texture => callBack?.Invoke(texture)));
    }

    /// <summary>
    /// Downloads a banner picture as a sprite named imageName
    /// </summary>
    public void DownloadImage_banner(string url, string imageName, Action<Sprite, string> callBack)
    {
        StartCoroutine(GetTexture(url, imageName, texture =>
        {
            Sprite sprite = null;
            if (texture != null)
            {
                sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = imageName;
            }
            callBack?.Invoke(sprite, imageName);
        }));
    }

    IEnumerator GetTexture(string url, string imageName, Action<Texture2D> callBack)
    {
        if (string.IsNullOrEmpty(url))
        {
            callBack(null);
            yield break;
        }
        UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
        yield return request.SendWebRequest();
        if (request.isNetworkError || request.isHttpError)
        {
            Debug.LogError("Image " + imageName + " not downloaded: " + request.error);
            callBack(null);
            yield break;
        }
        Texture2D texture = DownloadHandlerTexture.GetContent(request);
        texture.name = imageName;
        callBack(texture);
    }

    /// <summary>
    /// Asks the game server to take the player off the tables of another session
    /// </summary>
    public void ClosePreviousTableSessions(string[] tableIds, string url)
    {
        foreach (string tableId in tableIds)
        {
            string body = "{\"tableId\":\"" + tableId + "\",\"userId\":\"" + GlobalGameManager.USER_ID + "\"}";
            UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(body)));
            request.SetRequestHeader("Content-Type", "application/json");
            request.SendWebRequest();
        }
    }
}
