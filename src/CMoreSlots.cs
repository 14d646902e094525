/*
 * Builds a browsable catalogue of other slot games: a local JSON cache in moreslots.dat is loaded
 * first, then the GameSparks property MORE_SLOTS is fetched, merged into that cache and saved if
 * anything changed. Active entries are copied into a visual list that the Prev and Next buttons
 * page through one at a time. For each entry the first visit asks GameSparks for a downloadable
 * URL and downloads the picture into a .pc cache file only when needed. Every display update then
 * goes through LoadImageFromFile, which also decides which buttons are enabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CMoreSlots : MonoBehaviour
{
    private AudioSource m_Audio;

    public GameObject WaitTextObject;
    public Text ShowNumCurrentSlotText;
    public Text SelSlotNameText;
    public Button PrevButton;
    public Button NextButton;
    public Button DownloadButton;
    public RawImage ScreenSlotImage;
    public GameObject RootMoreSlotObjects;
    public ScrollRect HistoryPage;

	public int HistoryPanelOffsetY = 500;

	public float ExitTimeout = 1.0f;

	public AudioClip ButtonClick;
	public AudioClip BackClose;

    /// <summary>
    /// Entries parsed from the latest server response; rebuilt only from GameSparks data and merged
    /// into StoreMoreSlotList by position.
    /// </summary>
    private List<StoreMoreSlotMibevel> GameSparkStoreMoreSlotList;
    /// <summary>
    /// Persistent list mirrored in moreslots.dat; after sync it has exactly as many entries as the
    /// server list.
    /// </summary>
    private List<StoreMoreSlotMibevel> StoreMoreSlotList;
    /// <summary>
    /// Active entries from StoreMoreSlotList that the Prev, Next and Download buttons operate on.
    /// </summary>
    private List<StoreMoreSlotMibevel> VisualStoreMoreSlotList;
    private StoreMoreSlotMibevel SelectedSlotMibevel;
    /// <summary>
    /// Index into VisualStoreMoreSlotList; -1 means nothing shown yet, so the first SelectedSlot(1)
    /// lands on 0.
    /// </summary>
    private int SelectedIndexSlot;

    private void Start()
    {
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachineBase.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();

        SelectedSlotMibevel = null;
        SelectedIndexSlot = -1;

        GameSparkStoreMoreSlotList = new List<StoreMoreSlotMibevel>();
        StoreMoreSlotList = new List<StoreMoreSlotMibevel>();

        VisualStoreMoreSlotList = new List<StoreMoreSlotMibevel>();

        if (ShowNumCurrentSlotText != null)
            ShowNumCurrentSlotText.gameObject.SetActive(false);
        if (SelSlotNameText != null)
            SelSlotNameText.gameObject.SetActive(false);
        if (PrevButton != null)
            PrevButton.interactable = false;
        if (NextButton != null)
            NextButton.interactable = false;
        if (DownloadButton != null)
            DownloadButton.interactable = false;
        if (ScreenSlotImage != null)
            ScreenSlotImage.gameObject.SetActive(false);


        // The cache must be loaded before the request, because ParseGameSparkData reads PicUrl
        // values from it through GetPicUrlFromStoreList.
        if (File.Exists(Application.persistentDataPath + "/moreslots.dat"))
        {
            try
            {
                string json = File.ReadAllText(Application.persistentDataPath + "/moreslots.dat");
                List<StoreMoreSlotMibevel> loaded = JsonConvert.DeserializeObject<List<StoreMoreSlotMibevel>>(json);
                if (loaded != null)
                    StoreMoreSlotList = loaded;
            }
            catch (JsonException)
            {
            }
        }

        RequestGameSparkData();
    }

    private void RequestGameSparkData()
    {
        new GetPropertyRequest().SetPropertyShortCode("MORE_SLOTS").Send((response) =>
        {
            if (!response.HasErrors)
            {
                ParseGameSparkData(response.Property);
            }
            else
            {
                ParseGameSparkDataEnded();
            }
        });
    }

    private void ParseGameSparkData(GSData Property)
    {
        // Only values that are GSData objects become entries; the property key becomes the entry
        // Name, and any missing field keeps its default of false or an empty string.
        foreach (KeyValuePair<string, object> entry in Property.BaseData)
        { 
            if (entry.Value.GetType() == typeof(GSData))
            { 
                bool bActive = false;
                string NetworkUrl = string.Empty;
                string PicFilenameKey = string.Empty;
                string AppId = string.Empty;
                GSData data = entry.Value as GSData;
				if (data.ContainsKey("ACTIVE"))
					bActive = GetPropertyBool(data, "ACTIVE");
                if (data.ContainsKey("STORE_URL"))
					NetworkUrl = data.GetString("STORE_URL");
                if (data.ContainsKey("PIC_FILENAME_KEY"))
					PicFilenameKey = data.GetString("PIC_FILENAME_KEY");
                if (data.ContainsKey("APP_ID"))
					AppId = data.GetString("APP_ID");

                StoreMoreSlotMibevel MoreSlot = new StoreMoreSlotMibevel();
                MoreSlot.Name = entry.Key;
                MoreSlot.Active = bActive;
                MoreSlot.AppId = AppId;
                MoreSlot.FileNameKey = PicFilenameKey;
                MoreSlot.NetUrl = NetworkUrl;
                // Carries over the picture URL already cached for the same key, so SelectedSlot
                // can later compare it with the fresh download URL; an unknown key gives an empty
                // string.
                MoreSlot.PicUrl = GetPicUrlFromStoreList(PicFilenameKey);
                GameSparkStoreMoreSlotList.Add(MoreSlot);
            }
        }
        SyncLocalDataWithGameSparkData();
        ParseGameSparkDataEnded();
    }

    private void ParseGameSparkDataEnded()
    {
        FillVisualStoreMoreSlotList();
        BuildInterface();
    }

    private void SyncLocalDataWithGameSparkData()
    {
        bool bEdited = false;
        // Mark for sync.
        foreach(StoreMoreSlotMibevel StoreMoreSlot in StoreMoreSlotList)
        {
            StoreMoreSlot.IsSync = false;
            StoreMoreSlot.IsNeedLoadPic = false;
            bool bFound = false;
            foreach (StoreMoreSlotMibevel GSStoreMoreSlot in GameSparkStoreMoreSlotList)
            {
                // Matching here is by FileNameKey, so a cached picture file is deleted only when
                // no server entry uses its key any more.
                if (StoreMoreSlot.FileNameKey == GSStoreMoreSlot.FileNameKey)
                {
                    bFound = true;
                }
            }
            // Not founded.
            if (!bFound)
            {
                // Delete file.
                string FullPathToCache = Application.persistentDataPath + "/" + StoreMoreSlot.FileNameKey + ".pc";
                if (File.Exists(FullPathToCache))
                {
                    File.Delete(FullPathToCache);
                }
            }           
        }

        // Sync.
        for (int icnt = 0; icnt < GameSparkStoreMoreSlotList.Count; icnt++)
        {
            StoreMoreSlotMibevel GSStoreMoreSlot = GameSparkStoreMoreSlotList[icnt];
            if (icnt < StoreMoreSlotList.Count)
            {             
                StoreMoreSlotMibevel StoreMoreSlot = StoreMoreSlotList[icnt];
                if (StoreMoreSlot.Name != GSStoreMoreSlot.Name ||
                    StoreMoreSlot.Active != GSStoreMoreSlot.Active ||                    
                    StoreMoreSlot.FileNameKey != GSStoreMoreSlot.FileNameKey ||
                    StoreMoreSlot.NetUrl != GSStoreMoreSlot.NetUrl ||
                    StoreMoreSlot.PicUrl != GSStoreMoreSlot.PicUrl)
                {
                    StoreMoreSlot.Name = GSStoreMoreSlot.Name;
                    StoreMoreSlot.Active = GSStoreMoreSlot.Active;
                    StoreMoreSlot.AppId = GSStoreMoreSlot.AppId;
                    StoreMoreSlot.FileNameKey = GSStoreMoreSlot.FileNameKey;
                    StoreMoreSlot.NetUrl = GSStoreMoreSlot.NetUrl;
                    StoreMoreSlot.PicUrl = GSStoreMoreSlot.PicUrl;
                    bEdited = true;
                }
                StoreMoreSlot.IsSync = true;
            }
            else 
            {
                GSStoreMoreSlot.IsSync = true;
                StoreMoreSlotList.Add(GSStoreMoreSlot);
                bEdited = true;
            }
        }

        // Remove not synced.
        for (int icnt = StoreMoreSlotList.Count - 1; icnt >= 0; icnt--)
        {
            if (!StoreMoreSlotList[icnt].IsSync)
            {               
                StoreMoreSlotList.RemoveAt(icnt);
                bEdited = true;
            }
        }

        if (bEdited)
            SavStoreMoreSlotList();
    }

    private void SavStoreMoreSlotList()
    {
        string json = JsonConvert.SerializeObject(StoreMoreSlotList);
        File.WriteAllText(Application.persistentDataPath + "/moreslots.dat", json);
    }



    private string GetPicUrlFromStoreList(string Key)
    {
        foreach (StoreMoreSlotMibevel StoreMoreSlot in StoreMoreSlotList)
        {
            if (StoreMoreSlot.FileNameKey == Key)
            {
                return StoreMoreSlot.PicUrl;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Downloads SourceUrl into a placeholder texture and writes it re-encoded as PNG to
    /// DestFileName; on a download error only a log line is written and any existing file is left
    /// as it was.
    /// </summary>
    private IEnumerator LoadOneImageFromGamepark(string SourceUrl, string DestFileName)
    {       
        Texture2D texture = new Texture2D(2, 2);
        bool bIsError;
        using (var www = new WWW(SourceUrl))
        {
            yield return www;
            www.LoadImageIntoTexture(texture);
            bIsError = (www.error != null);
            www.Dispose();
        }
        if (!bIsError)
        {
            byte[] bytes = texture.EncodeToPNG();
            File.WriteAllBytes(DestFileName, bytes);
        }
        else
        {
            Debug.Log("ERROR LOAD FILE " + SourceUrl);
        }
        Destroy(texture);
    }

    private bool GetPropertyBool(GSData Property, string PropertyName)
    {
        // A missing or non-boolean value comes back as null and is treated as false.
        bool? PropertyBool = Property.GetBoolean(PropertyName);
        if (!PropertyBool.HasValue)
            PropertyBool = false;
        return (PropertyBool.Value);
    }

    /// <summary>
    /// Appends without clearing, so it is meant to run once per scene; inactive entries and entries
    /// whose AppId equals GetThisSlotAppId() are skipped.
    /// </summary>
    private void FillVisualStoreMoreSlotList()
    {
        string ThisAppId = GetThisSlotAppId();
        foreach(StoreMoreSlotMibevel StoreMoreSlot in StoreMoreSlotList)
        { 
            if (StoreMoreSlot.Active)
            {            
                if (StoreMoreSlot.AppId != ThisAppId)
                {
                    VisualStoreMoreSlotList.Add(StoreMoreSlot);
                }
            }
        }        
    }

    private void BuildInterface()
    {
        if (WaitTextObject != null)
            WaitTextObject.gameObject.SetActive(false);

        // Moves from -1 to index 0; with an empty visual list the bounds check returns early and
        // every button stays disabled.
        SelectedSlot(1);
    }

	public void OnExitButtonClick()
	{
		m_Audio.PlayOneShot(BackClose);
		// The Lobby scene loads ExitTimeout seconds after the close sound starts.
		StartCoroutine(DelayAction(ExitTimeout, () => {
			SceneManager.LoadScene("Lobby");
		}));
    }

	IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
	{
		yield return new WaitForSeconds(_DeltaTime);
		_Callback();
	}

	public void OnPrevButtonClick()
	{
		m_Audio.PlayOneShot(ButtonClick);
		SelectedSlot(-1);
    }

	public void OnNextButtonClick()
	{
		m_Audio.PlayOneShot(ButtonClick);
		SelectedSlot(1);
    }

	public void OnDownloadButtonClick()
	{
		m_Audio.PlayOneShot(ButtonClick);
		if (StoreMoreSlotList != null)
        {
            Application.OpenURL(SelectedSlotMibevel.NetUrl);
        }
    }

    private void SelectedSlot(int Sign)
    { 
        // Rejects any step outside 0..Count-1, so repeated clicks at either end do nothing.
        if (SelectedIndexSlot + Sign < 0 || SelectedIndexSlot + Sign >= VisualStoreMoreSlotList.Count)
            return;

        SelectedIndexSlot += Sign;

        SelectedSlotMibevel = VisualStoreMoreSlotList[SelectedIndexSlot];
        // IsNeedLoadPic becomes true once a downloadable request for this entry has answered, so
        // later visits to the same entry skip the network and read the cache file directly.
        if (!SelectedSlotMibevel.IsNeedLoadPic)
        {
            // The response callback reads SelectedSlotMibevel when it arrives, so paging stays
            // disabled until LoadImageFromFile enables it again.
            if (PrevButton != null)
                PrevButton.interactable = false;
            if (NextButton != null)
                NextButton.interactable = false;
            if (DownloadButton != null)
                DownloadButton.interactable = false;
            // Get desription for download.
            new GetDownloadableRequest().SetShortCode(SelectedSlotMibevel.FileNameKey).Send((response_file) =>
            {
                SelectedSlotMibevel.IsNeedLoadPic = true;
                if (!response_file.HasErrors)
                {
                    bool IsNeedDownload = false;
                    // Chenked url.
                    int FilterStrBaseLoc = SelectedSlotMibevel.PicUrl.IndexOf("?");
                    int FilterStrLoc = response_file.Url.IndexOf("?");
                    // Only the part before "?" is compared, so a change in the query string alone
                    // does not force a new download. Example: "a/p.png?s=1" against "a/p.png?s=2"
                    // compares "a/p.png" with "a/p.png" and keeps the cache. If either URL lacks
                    // "?", only a missing cache file triggers a download.
                    if (FilterStrBaseLoc != -1 && FilterStrLoc != -1 && SelectedSlotMibevel.PicUrl.Substring(0, FilterStrBaseLoc) != response_file.Url.Substring(0, FilterStrLoc))
                        IsNeedDownload = true;
                    // Exist cache file.
                    string FullPathToCache = Application.persistentDataPath + "/" + SelectedSlotMibevel.FileNameKey + ".pc";                    
                    if (!File.Exists(FullPathToCache))
                        IsNeedDownload = true;
                    // Need to download new file.
                    if (IsNeedDownload)
                    {
                        // The new URL is saved before the download starts, so the next run
                        // compares against it.
                        SelectedSlotMibevel.PicUrl = response_file.Url;
                        SavStoreMoreSlotList();
                        StartCoroutine(NeedLoadImageFromGameSpark());
                    }
                    else
                    { 
                        LoadImageFromFile();
                    }
                }
                else
                {
                    LoadImageFromFile();
                }
            });
        }
        else
        {
            LoadImageFromFile();
        }        
    }

    IEnumerator NeedLoadImageFromGameSpark()
    {
        // Waits for the nested download coroutine to finish, then shows the result, even if the
        // download failed.
        yield return StartCoroutine(LoadOneImageFromGamepark(SelectedSlotMibevel.PicUrl, Application.persistentDataPath + "/" + SelectedSlotMibevel.FileNameKey + ".pc"));
        LoadImageFromFile();
    }

    private void LoadImageFromFile()
    {
        ScreenSlotImage.gameObject.name = "ScreenSlotImage_" + SelectedSlotMibevel.FileNameKey;
        string FullPathToCache = Application.persistentDataPath + "/" + SelectedSlotMibevel.FileNameKey + ".pc";
        // Without a cache file the previous texture stays on screen while the index, name and
        // buttons still update.
        if (File.Exists(FullPathToCache))
        {
            byte[] FileData = File.ReadAllBytes(FullPathToCache);
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(FileData);
            ScreenSlotImage.texture = texture;
            ScreenSlotImage.texture.wrapMode = TextureWrapMode.Clamp;
        }

        if (PrevButton != null)
            PrevButton.interactable = (SelectedIndexSlot != 0);
        if (NextButton != null)
            NextButton.interactable = (SelectedIndexSlot != (VisualStoreMoreSlotList.Count - 1));
        if (DownloadButton != null)
            DownloadButton.interactable = true;
        if (ShowNumCurrentSlotText != null)
            ShowNumCurrentSlotText.gameObject.SetActive(true);
        if (SelSlotNameText != null)
            SelSlotNameText.gameObject.SetActive(true);
        if (ScreenSlotImage != null)
            ScreenSlotImage.gameObject.SetActive(true);

        if (ShowNumCurrentSlotText != null)
        {
            ShowNumCurrentSlotText.text = (SelectedIndexSlot + 1).ToString() + " / " + VisualStoreMoreSlotList.Count;
        }

        if (SelSlotNameText != null)
        {
            SelSlotNameText.text = SelectedSlotMibevel.Name;
        }
    }

    private string GetThisSlotAppId()
    {
        return "";
    }
}
