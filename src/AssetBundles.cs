/*
 * Keeps a static registry of asset bundles keyed by name, together with batch counters.
 * LoadAssetBundle registers an AssetConfig, and when the bundle file exists under its path,
 * LoadFromFile loads it synchronously, fires the queued callbacks once and clears them. GetBundle
 * and GetAsset read the registry and return null with a log for each state that is not usable.
 * DownloadAllWithManifest loads the "AssetBundles" manifest bundle first, then every bundle it
 * lists, and counts completions into Progress and IsDone. Download is a coroutine that fetches a
 * bundle over UnityWebRequest using the version and CRC read from its .manifest text.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// Per-bundle record shared by the loaders and the getters. The two callbacks are multicast
/// delegates that collect subscribers until one load attempt ends, and are then cleared.
/// </summary>
public class AssetConfig
{
    public string name;
    public string path;
    public uint crc;
    public Hash128 hash;
    public bool succeeded, failed, isLoaded;
    public float progress;
    public AssetBundle bundle;
    public Action<AssetBundle> onComplete;
    public Action onFailure;
}

public static class AssetBundleManager
{
    /// <summary>
    /// An entry is kept after a failure or an unload, which lets GetBundle tell those states apart
    /// and lets ReloadAssetBundle reuse the stored path.
    /// </summary>
    private static readonly Dictionary<string, AssetConfig> m_configs = new Dictionary<string, AssetConfig>();

    /// <summary>
    /// m_total starts at 1 for the manifest and grows by the number of bundles it lists. m_done
    /// rises once per completion or failure.
    /// </summary>
    private static int m_done, m_total;

    public static float Progress
    {
        get
        {
            if (m_total == 0)
            {
                // A value of -1 means no batch has started. For example, a manifest listing 4
                // bundles gives m_total 5, and after the manifest plus 2 bundles Progress is 0.6.
                return -1;
            }
            return (float)m_done / m_total;
        }
    }

    public static bool IsDone
    {
        get { return m_total > 0 && m_done == m_total; }
    }

    //retrns a bundle
    public static AssetBundle GetBundle(string bundleName)
    {
        // The checks run in order: unknown, failed, not yet succeeded, unloaded. Each returns
        // null, so callers must handle a null bundle.
        if (!m_configs.ContainsKey(bundleName))
        {
            Debug.LogError(string.Format("Bundle {0} not loading", bundleName));
            return null;
        }

        AssetConfig config = m_configs[bundleName];
        if (config.failed)
        {
            Debug.LogError(string.Format("Bundle {0} Failed to load", bundleName));
            return null;
        }

        if (!config.succeeded)
        {
            Debug.LogError(string.Format("Bundle {0} is still loading", bundleName));
            return null;
        }

        if (!config.isLoaded)
        {
            Debug.LogError(string.Format("Bundle {0} has been unloaded", bundleName));
            return null;
        }

        return config.bundle;
    }

    //loads a specifi asset from a specifi bundle
    public static T GetAsset<T>(this AssetBundle bundle, string assetName) where T : UnityEngine.Object
    {
        if (bundle == null)
        {
            Debug.LogError("Bundle is null");
            return null;
        }

        if (!bundle.Contains(assetName))
        {
            Debug.LogError(string.Format("Bundle {0} does not contain asset {1}", bundle.name, assetName));
            return null;
        }

        return bundle.LoadAsset<T>(assetName);
    }

    //loads a specific asset from a specific bundle
    public static T GetAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
    {
        // A null result from GetBundle falls through to the null check in the extension overload.
        return GetAsset<T>(GetBundle(bundleName), assetName);
    }

    public static void UnloadAssetBundle(string bundleName, bool unloadAllLoadedObjects = true)
    {
        AssetBundle bundle = GetBundle(bundleName);
        if (bundle == null)
        {
            return;
        }

        // The flag is cleared before Unload, so GetBundle rejects the name from now on while
        // ReloadAssetBundle can still find the entry and its path.
        m_configs[bundleName].isLoaded = false;
        bundle.Unload(unloadAllLoadedObjects);
    }

    public static Dictionary<string, bool> GetBundleActivity()
    {
        Dictionary<string, bool> bundleDictionary = new Dictionary<string, bool>();
        foreach (AssetConfig config in m_configs.Values)
        {
            bundleDictionary[config.name] = config.isLoaded;
        }
        return bundleDictionary;
    }

    public static void ReloadAssetBundle(string bundleName, Action<AssetBundle> onComplete = null, Action onFailure = null)
    {
        // With no entry there is no stored path to reload from, so only the failure callback runs.
        if (!m_configs.ContainsKey(bundleName))
        {
            if (onFailure != null)
            {
                onFailure();
            }
            return;
        }

        AssetConfig config = m_configs[bundleName];
        // An already loaded bundle is handed straight to onComplete and not queued.
        if (config.isLoaded)
        {
            Debug.LogError(string.Format("Bundle {0} Already Loaded", bundleName));
            if (onComplete != null)
            {
                onComplete(config.bundle);
            }
            return;
        }

        // Callbacks are added to the queue, so any subscribers already registered fire as well.
        config.onComplete += onComplete;
        config.onFailure += onFailure;

        // Clearing both flags makes GetBundle report "still loading" until LoadFromFile sets them
        // again.
        config.failed = false;
        config.succeeded = false;

        if (File.Exists(Path.Combine(config.path, bundleName)))
        {
            Debug.LogError(string.Format("Bundle {0} is local", bundleName));
            LoadFromFile(config);
        }
        else
        {
            Debug.LogError(string.Format("Downloading bundle {0}", bundleName));
        }
    }

    public static void LoadAssetBundle(string path, string bundleName, Action<AssetBundle> onComplete = null,
                                                             Action onFailure = null, bool restartIfFailed = false)
    {
        // For an existing entry: a null onComplete returns at once, a loaded bundle is returned
        // immediately, and a failure reports back unless restartIfFailed is set, in which case it
        // falls through to build a fresh entry. Otherwise the callbacks are queued.
        if (m_configs.ContainsKey(bundleName))
        {
            if (onComplete == null)
            {
                return;
            }

            if (m_configs[bundleName].isLoaded)
            {
                Debug.LogError(string.Format("Bundle {0} Already Loaded", bundleName));
                onComplete(m_configs[bundleName].bundle);
                return;
            }

            if (m_configs[bundleName].failed)
            {
                if (!restartIfFailed)
                {
                    Debug.LogError(string.Format("Bundle {0} Already Failed", bundleName));
                    if (onFailure != null)
                    {
                        onFailure();
                    }
                    return;
                }
            }
            else
            {
                Debug.LogError(string.Format("Bundle {0} Still Loading", bundleName));
                m_configs[bundleName].onComplete += onComplete;
                m_configs[bundleName].onFailure += onFailure;
                return;
            }
        }

        // The new config replaces any previous entry under the same name.
        AssetConfig config = new AssetConfig
        {
            path = path,
            name = bundleName,
            onComplete = onComplete,
            onFailure = onFailure
        };

        m_configs[bundleName] = config;

        // When the file is absent, the entry stays neither succeeded nor failed. Later calls for
        // this name then take the "Still Loading" branch and queue their callbacks.
        if (File.Exists(Path.Combine(path, bundleName)))
        {
            Debug.LogError(string.Format("Bundle {0} is local", bundleName));
            LoadFromFile(config);
        }
        else
        {
            Debug.LogError(string.Format("Downloading bundle {0}", bundleName));
        }
    }

    public static void DownloadAllWithManifest(string url, string streamingAssetsSubFolder = null)
    {
        // Counts 1 for the manifest bundle itself before its contents are known.
        m_total = 1;
        m_done = 0;
        Action failureMethod = OnFailureEach;
        // With a subfolder given, failure retries from the streaming assets folder instead of
        // counting as done.
        if (!string.IsNullOrEmpty(streamingAssetsSubFolder))
        {
            failureMethod = () =>
            {
                CheckStreamingAssets(streamingAssetsSubFolder);
            };
        }

        // An empty url goes straight to the failure path without registering anything.
        if (string.IsNullOrEmpty(url))
        {
            failureMethod();
            return;
        }

        LoadAssetBundle(url, "AssetBundles", OnCompleteManifest, failureMethod);
    }

    private static void CheckStreamingAssets(string url)
    {
        // Clearing drops the failed "AssetBundles" entry, so LoadAssetBundle builds a fresh one
        // instead of taking the "Already Failed" branch. The fallback's own failure uses
        // OnFailureEach, so there is no further retry.
        m_configs.Clear();
        m_total = 1;
        m_done = 0;
        LoadAssetBundle(Path.Combine(Application.streamingAssetsPath, url),
                        "AssetBundles", OnCompleteManifest, OnFailureEach);
    }

    private static void OnCompleteManifest(AssetBundle bundle)
    {
        // Unity stores the manifest object under the asset name "AssetBundleManifest" inside the
        // manifest bundle.
        string[] bundles = bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest").GetAllAssetBundles();
        // Example: 4 listed bundles make m_total 5, and m_done 1 for the manifest.
        m_total += bundles.Length;
        m_done++;
        // The listed bundles load from the same folder the manifest came from, which may be the
        // streaming assets path.
        String path = m_configs["AssetBundles"].path;
        string bundlesString = "bundles :";
        foreach (string bundleName in bundles)
        {
            AssetBundleManager.LoadAssetBundle(path, bundleName, OnCompleteEach, OnFailureEach);
            bundlesString += " '" + bundleName + "'";
        }
        Debug.LogError(bundlesString);
    }

    private static void OnCompleteEach(AssetBundle bundle)
    {
        m_done++;
    }

    /// <summary>
    /// Failures count as done, so Progress can reach 1 even when bundles fail.
    /// </summary>
    private static void OnFailureEach()
    {
        m_done++;
    }

    /// <summary>
    /// Coroutine that must be started with StartCoroutine. It waits one yield, then reads
    /// "&lt;name&gt;.manifest" next to the bundle to learn the CRC and hash.
    /// </summary>
    public static IEnumerator Download(AssetConfig config)
    {
        yield return new WaitForSeconds(0);

        UnityWebRequest manifest = UnityWebRequest.Get(Path.Combine(config.path, config.name) + ".manifest");
        yield return manifest.SendWebRequest();
        if (!string.IsNullOrEmpty(manifest.error))
        {
            Debug.LogError(string.Format("Failed to download manifest file for {0} from URL '{2}' :\n\t{1}", config.name, manifest.error, manifest.url));
        }
        else
        {
            // The CRC is read from line index 1 and the hash from line index 5, so the text needs
            // at least six lines. Substring(5) skips the five characters "CRC: ".
            string[] parts = manifest.downloadHandler.text.Split('\n');
            if (parts[1].Contains("CRC:"))
            {
                Debug.LogError(string.Format("Bundle {1} CRC: {0}", parts[1].Substring(5, parts[1].Length - 5), config.name));
                UInt32.TryParse(parts[1].Substring(5, parts[1].Length - 5), out config.crc);
            }
            config.hash = new Hash128();
            if (parts[5].Contains("Hash:"))
            {
                Debug.LogError(string.Format("Bundle {1} Hash: {0}", parts[5].Split(':')[1].Trim(), config.name));
                config.hash = Hash128.Parse(parts[5].Split(':')[1].Trim());
            }
            else if(config.crc != 0)
            {
                // Without a hash but with a CRC, every cached copy of this bundle name is removed
                // first.
                Caching.ClearAllCachedVersions(config.name);
            }
        }

        UnityWebRequest download;
        // The request is chosen as follows. With a hash, a cache-aware request uses the hash and
        // CRC. With only a CRC, version 0 is used with that CRC. With neither, it uses the last
        // cached version listed, or a plain request when none is cached.
        if (config.hash == new Hash128())
        {
            if (config.crc == 0)
            {
                List<Hash128> cachedVersions = new List<Hash128>();
                Caching.GetCachedVersions(config.name, cachedVersions);
                if (cachedVersions.Count > 0)
                {
                    download = UnityWebRequestAssetBundle.GetAssetBundle(Path.Combine(config.path, config.name), cachedVersions[cachedVersions.Count - 1], config.crc);
                    Debug.LogError(string.Format("{0} did not have a hash key, attempting to use most recent version {1}", config.name, cachedVersions[cachedVersions.Count - 1]));
                }
                else
                {
                    download = UnityWebRequestAssetBundle.GetAssetBundle(Path.Combine(config.path, config.name));
                    Debug.LogError(string.Format("{0} did not have a hash key and no previous versions found", config.name));
                }
            }
            else
            {
                download = UnityWebRequestAssetBundle.GetAssetBundle(Path.Combine(config.path, config.name), 0, config.crc);
            }
        }
        else
        {
            download = UnityWebRequestAssetBundle.GetAssetBundle(Path.Combine(config.path, config.name), config.hash, config.crc);
            Debug.LogError(string.Format("{0} is cached : {1}", config.name, Caching.IsVersionCached(download.url, config.hash)));
        }
        download.SendWebRequest();
        // Polls each frame and copies downloadProgress into config.progress.
        while (!download.isDone)
        {
            config.progress = download.downloadProgress;
            Debug.LogError(string.Format("Bundle {0} progress {1}", config.name, config.progress));
            yield return null;
        }

        // On error the entry is marked failed, onFailure fires once, and both delegates are
        // cleared so later loads start with an empty queue.
        if (!string.IsNullOrEmpty(download.error))
        {
            Debug.LogError(string.Format("Failed to download bundle {0} from URL '{2}' :\n\t{1}", config.name, download.error, download.url));
            config.failed = true;
            if (config.onFailure != null)
            {
                config.onFailure();
            }
            config.onComplete = null;
            config.onFailure = null;
            yield break;
        }

        Debug.LogError(string.Format("Bundle {0} downloaded", config.name));
        config.bundle = DownloadHandlerAssetBundle.GetContent(download);
        config.succeeded = true;
        config.isLoaded = true;
        Debug.LogError(string.Format("Bundle {0} loaded", config.name));
        if (config.onComplete != null)
        {
            config.onComplete(config.bundle);
        }
        config.onComplete = null;
        config.onFailure = null;

        // When more than one version is cached, only the first one in the list is removed.
        List<Hash128> versions = new List<Hash128>();
        Caching.GetCachedVersions(config.name, versions);
        if (versions.Count > 1)
        {
            Caching.ClearCachedVersion(config.name, versions[0]);
        }
        yield break;
    }

    private static void LoadFromFile(AssetConfig config)
    {
        // A missing file marks the entry failed and fires onFailure once.
        if (!File.Exists(Path.Combine(config.path, config.name)))
        {
            Debug.LogError(string.Format("Bundle {0} was not local or failed to download", config.name));
            config.failed = true;
            if (config.onFailure != null)
            {
                config.onFailure();
            }
            config.onComplete = null;
            config.onFailure = null;
            return;
        }

        // AssetBundle.LoadFromFile is synchronous, so the callbacks run before LoadAssetBundle or
        // ReloadAssetBundle returns.
        config.bundle = AssetBundle.LoadFromFile(Path.Combine(config.path, config.name));
        config.succeeded = true;
        config.isLoaded = true;
        Debug.LogError(string.Format("Bundle {0} loaded", config.name));
        if (config.onComplete != null)
        {
            config.onComplete(config.bundle);
        }
        config.onComplete = null;
        config.onFailure = null;
    }
}
