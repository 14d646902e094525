/*
 * Downloads asset bundles through Unity's WWW cache, shows download progress on a loading UI, and
 * stores the loaded prefab in shared scene-manager arrays. Each public entry coroutine starts the
 * request, turns on the "downloading" node and then starts a second coroutine. That coroutine
 * polls the request every 0.1 seconds, writing progress to a fill image and a percentage label. On
 * success it sets a PlayerPrefs flag under the asset name, stores the prefab, hides the download
 * nodes and unloads the bundle while keeping the loaded objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Loadassetsbundle : MonoBehaviour
{
	/// <summary>
	/// Static handle assigned in Awake; if several components exist, it holds the one that woke
	/// last.
	/// </summary>
	public static Loadassetsbundle instance;
	private void Start()
	{
	}

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Finishes after one frame; the real work runs in progressbar, started on this component, so a
	/// caller yielding on this coroutine does not wait for the download to end.
	/// </summary>
	public IEnumerator loadassets(string bundleurl, string assetsname, GameObject loadingparent, gameassetsdownloadlist assetstype)
	{
		// Version 0 makes Unity cache the bundle under this URL and version, so later calls for
		// the same URL are served from the cache instead of downloading again.
		WWW web_2 = WWW.LoadFromCacheOrDownload(bundleurl, 0);
		loadingparent.transform.Find("download/downloading").gameObject.SetActive(true);
		// The ludo type mirrors the state onto five main-menu icons; the null check skips them
		// when no MainMenuRoomHandller instance exists.
		if (assetstype == gameassetsdownloadlist.ludo && MainMenuRoomHandller.instance != null)
		{
			MainMenuRoomHandller.instance.ludo1_gameicon.transform.Find("download/downloading").gameObject.SetActive(true);
			MainMenuRoomHandller.instance.ludo2_gameicon.transform.Find("download/downloading").gameObject.SetActive(true);
			MainMenuRoomHandller.instance.ludo3_gameicon.transform.Find("download/downloading").gameObject.SetActive(true);
			MainMenuRoomHandller.instance.ludo4_gameicon.transform.Find("download/downloading").gameObject.SetActive(true);
			MainMenuRoomHandller.instance.ludo_gameicon.transform.Find("download/downloading").gameObject.SetActive(true);
		}
		// The coroutine belongs to this MonoBehaviour, so disabling or destroying it stops
		// progress updates and the final store step.
		StartCoroutine(progressbar(web_2, bundleurl, assetsname, loadingparent, assetstype));
		Debug.LogError("request sended");

		yield return null;
	}

	public IEnumerator progressbar(WWW web, string bundleurl, string assetsname, GameObject loadingparent, gameassetsdownloadlist assetstype)
	{
		// Each tick maps progress onto the fill and label, e.g. progress 0.456 gives fillAmount
		// 0.456 and 45.6 rounded by Convert.ToInt32 to "46%"; a tie such as 12.5 rounds to the
		// even 12.
		while (!web.isDone)
		{
			// Re-shows the download node every tick, so anything hiding it mid-download is undone
			// within 0.1 seconds.
			if (!loadingparent.transform.Find("download").gameObject.active)
			{
				loadingparent.transform.Find("download").gameObject.SetActive(true);
			}
			loadingparent.transform.Find("download/downloading/fill").GetComponent<Image>().fillAmount = web.progress;
			loadingparent.transform.Find("download/downloading/fill/Text").GetComponent<Text>().text = Convert.ToInt32(web.progress * 100f) + "%";
			// Same fill and label update repeated for each of the five ludo icons, each looked up
			// by path every tick.
			if (assetstype == gameassetsdownloadlist.ludo && MainMenuRoomHandller.instance != null)
			{
				if (!MainMenuRoomHandller.instance.ludo_gameicon.transform.Find("download").gameObject.active)
				{
					MainMenuRoomHandller.instance.ludo_gameicon.transform.Find("download").gameObject.SetActive(true);
				}
				MainMenuRoomHandller.instance.ludo_gameicon.transform.Find("download/downloading/fill").GetComponent<Image>().fillAmount = web.progress;
				MainMenuRoomHandller.instance.ludo_gameicon.transform.Find("download/downloading/fill/Text").GetComponent<Text>().text = Convert.ToInt32(web.progress * 100f) + "%";
				if (!MainMenuRoomHandller.instance.ludo1_gameicon.transform.Find("download").gameObject.active)
				{
					MainMenuRoomHandller.instance.ludo1_gameicon.transform.Find("download").gameObject.SetActive(true);
				}
				MainMenuRoomHandller.instance.ludo1_gameicon.transform.Find("download/downloading/fill").GetComponent<Image>().fillAmount = web.progress;
				MainMenuRoomHandller.instance.ludo1_gameicon.transform.Find("download/downloading/fill/Text").GetComponent<Text>().text = Convert.ToInt32(web.progress * 100f) + "%";
				if (!MainMenuRoomHandller.instance.ludo2_gameicon.transform.Find("download").gameObject.active)
				{
					MainMenuRoomHandller.instance.ludo2_gameicon.transform.Find("download").gameObject.SetActive(true);
				}
				MainMenuRoomHandller.instance.ludo2_gameicon.transform.Find("download/downloading/fill").GetComponent<Image>().fillAmount = web.progress;
				MainMenuRoomHandller.instance.ludo2_gameicon.transform.Find("download/downloading/fill/Text").GetComponent<Text>().text = Convert.ToInt32(web.progress * 100f) + "%";
				if (!MainMenuRoomHandller.instance.ludo3_gameicon.transform.Find("download").gameObject.active)
				{
					MainMenuRoomHandller.instance.ludo3_gameicon.transform.Find("download").gameObject.SetActive(true);
				}
				MainMenuRoomHandller.instance.ludo3_gameicon.transform.Find("download/downloading/fill").GetComponent<Image>().fillAmount = web.progress;
				MainMenuRoomHandller.instance.ludo3_gameicon.transform.Find("download/downloading/fill/Text").GetComponent<Text>().text = Convert.ToInt32(web.progress * 100f) + "%";
				if (!MainMenuRoomHandller.instance.ludo4_gameicon.transform.Find("download").gameObject.active)
				{
					MainMenuRoomHandller.instance.ludo4_gameicon.transform.Find("download").gameObject.SetActive(true);
				}
				MainMenuRoomHandller.instance.ludo4_gameicon.transform.Find("download/downloading/fill").GetComponent<Image>().fillAmount = web.progress;
				MainMenuRoomHandller.instance.ludo4_gameicon.transform.Find("download/downloading/fill/Text").GetComponent<Text>().text = Convert.ToInt32(web.progress * 100f) + "%";
			}
			Debug.LogError("progress bar= " + web.progress);
			// WaitForSeconds uses scaled time, so with Time.timeScale at 0 the polling stalls and
			// the label stops changing.
			yield return new WaitForSeconds(0.1f);
		}
		// Always true once the loop exits; success or failure is decided by whether assetBundle is
		// null.
		if (web.isDone)
		{
			Debug.LogError(string.Concat("isfile saved in local = ", File.Exists(Application.persistentDataPath + "/bundle/" + assetsname)));
			Debug.LogError(string.Concat("downloaded assets path = ", File.Exists(Application.persistentDataPath)));
			Debug.LogError("request responced");
			AssetBundle bundle = web.assetBundle;
			Debug.LogError("request responced 2");
			// On failure the download UI stays visible and no PlayerPrefs flag is written.
			if (bundle == null)
			{
				Debug.LogError("Failed to download AssetBundle!");
				yield break;
			}
			// The flag is written before LoadAsset, so it reads 1 even if the named asset is
			// absent and the stored prefab ends up null.
			PlayerPrefs.SetInt(assetsname, 1);
			Debug.LogError("request responced");
			Debug.LogError("instanciated request responced 2");
			// The enum's numeric value is the array index, so every gameassetsdownloadlist value
			// used here must fall inside assetsbundlelistgameobject; the "as" cast stores null for
			// a missing or non-GameObject asset.
			global_all_scene_manager.instance.assetsbundlelistgameobject[(int)assetstype] = bundle.LoadAsset(assetsname) as GameObject;
			loadingparent.transform.Find("download").gameObject.SetActive(false);
			if (assetstype == gameassetsdownloadlist.ludo && MainMenuRoomHandller.instance != null)
			{
				MainMenuRoomHandller.instance.ludo1_gameicon.transform.Find("download").gameObject.SetActive(false);
				MainMenuRoomHandller.instance.ludo2_gameicon.transform.Find("download").gameObject.SetActive(false);
				MainMenuRoomHandller.instance.ludo3_gameicon.transform.Find("download").gameObject.SetActive(false);
				MainMenuRoomHandller.instance.ludo4_gameicon.transform.Find("download").gameObject.SetActive(false);
				MainMenuRoomHandller.instance.ludo_gameicon.transform.Find("download").gameObject.SetActive(false);
			}
			// Unload(false) releases the bundle but keeps the prefab just loaded, so the stored
			// reference stays usable.
			bundle.Unload(false);
		}
	}


	/// <summary>
	/// Like loadassets, returns after one frame; isteenpatti decides which manager slot and which
	/// icons the result reaches.
	/// </summary>
	public IEnumerator loadassets_and_wait(string bundleurl, string assetsname, GameObject loadingparent, bool isteenpatti, Teenpatti_Games teenpattigames, bool ispool = false)
	{
		WWW web_2 = WWW.LoadFromCacheOrDownload(bundleurl, 0);
		loadingparent.transform.Find("download/downloading").gameObject.SetActive(true);
		StartCoroutine(progressbar_and_wait(web_2, bundleurl, assetsname, loadingparent, isteenpatti, teenpattigames, ispool));
		Debug.LogError("request sended");

		yield return null;
	}

	/// <summary>
	/// Same polling loop as progressbar without the ludo mirroring; only loadingparent shows
	/// progress.
	/// </summary>
	public IEnumerator progressbar_and_wait(WWW web, string bundleurl, string assetsname, GameObject loadingparent, bool isteenpatti, Teenpatti_Games teenpattigames, bool ispool)
	{
		while (!web.isDone)
		{
			if (!loadingparent.transform.Find("download").gameObject.active)
			{
				loadingparent.transform.Find("download").gameObject.SetActive(true);
			}
			loadingparent.transform.Find("download/downloading/fill").GetComponent<Image>().fillAmount = web.progress;
			loadingparent.transform.Find("download/downloading/fill/Text").GetComponent<Text>().text = Convert.ToInt32(web.progress * 100f) + "%";
			Debug.LogError("progress bar= " + web.progress);
			yield return new WaitForSeconds(0.1f);
		}
		Debug.LogError("downloaded assets");
		if (web.isDone)
		{
			Debug.LogError("downloaded assets");
			Debug.LogError("request responced");
			AssetBundle bundle = web.assetBundle;
			Debug.LogError("request responced 2");
			if (bundle == null)
			{
				Debug.LogError("Failed to download AssetBundle!");
				yield break;
			}
			PlayerPrefs.SetInt(assetsname, 1);
			Debug.LogError("request responced");
			Debug.LogError("instanciated request responced 2");
			loadingparent.transform.Find("download").gameObject.SetActive(false);
			// Requires MainMenuRoomHandller.instance to be non-null in both branches, since
			// neither checks it before hiding icons.
			if (isteenpatti)
			{
				// Teen patti result goes to slot 1 and hides four game icons.
				global_all_scene_manager.instance.assetsbundlelistgameobject[1] = bundle.LoadAsset(assetsname) as GameObject;
				MainMenuRoomHandller.instance.teenpatti_gameicon.transform.Find("download").gameObject.SetActive(false);
				MainMenuRoomHandller.instance.Joker_gameicon.transform.Find("download").gameObject.SetActive(false);
				MainMenuRoomHandller.instance.muflis_gameicon.transform.Find("download").gameObject.SetActive(false);
				MainMenuRoomHandller.instance.AK47_gameicon.transform.Find("download").gameObject.SetActive(false);
			}
			else
			{
				// Otherwise slot 0 receives the asset and GlobalGameManager's gameScensPrefabs[1]
				// receives it again through a second LoadAsset call on the same name.
				global_all_scene_manager.instance.assetsbundlelistgameobject[0] = bundle.LoadAsset(assetsname) as GameObject;
				Debug.LogError("downloaded assets = " + global_all_scene_manager.instance.assetsbundlelistgameobject[0]);
				GlobalGameManager.instance.gameScensPrefabs[1] = bundle.LoadAsset(assetsname) as GameObject;
				MainMenuRoomHandller.instance.Point_Rummy_gameicon.transform.Find("download").gameObject.SetActive(false);
				MainMenuRoomHandller.instance.Pool_Rummy_gameicon.transform.Find("download").gameObject.SetActive(false);
				MainMenuRoomHandller.instance.Deal_Rummy_gameicon.transform.Find("download").gameObject.SetActive(false);
			}
			// Unloading comes after both LoadAsset calls, since after Unload the bundle can no
			// longer load assets.
			bundle.Unload(false);
		}
	}
}
