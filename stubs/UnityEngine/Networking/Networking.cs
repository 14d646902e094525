// Stand-in for the Unity engine's web access (UnityWebRequest, WWW, WWWForm, asset bundle
// downloads). Requests are real HTTP through HttpClient; the setting GAME_SERVER_URL points every
// request's scheme, host and port at this machine, so no address the code names is called.
// A request is answered by the frame after it was sent: the loop waits for it when polled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public static class WebSettings
    {
        static string s_ServerUrl;
        /// <summary>Where every request goes: the setting GAME_SERVER_URL, default http://127.0.0.1:5005.</summary>
        public static string ServerUrl
        {
            get { return s_ServerUrl ?? Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:5005"; }
            set { s_ServerUrl = value; }
        }
        public static int TimeoutSeconds = 20;
        internal static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        /// <summary>Every address asked for, as the code named it.</summary>
        public static readonly List<string> Requested = new List<string>();

        /// <summary>Keeps the path and query of the code's address; scheme, host and port come from ServerUrl.</summary>
        public static string Redirect(string url)
        {
            Requested.Add(url);
            var target = new Uri(ServerUrl);
            string rest;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri u) && (u.Scheme == "http" || u.Scheme == "https")) rest = u.PathAndQuery;
            else rest = "/" + url.TrimStart('/');
            return target.GetLeftPart(UriPartial.Authority) + rest;
        }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { this.data = data; } }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);
        public bool isDone { get; internal set; }
        internal virtual void Received(byte[] bytes) { m_Data = bytes; isDone = true; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable argument is ignored in this stub, and the texture is built the same either
        /// way; in Unity, false makes the downloaded texture unreadable from script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        internal override void Received(byte[] bytes) { base.Received(bytes); texture = new Texture2D(2, 2); texture.LoadImage(bytes); }
        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        internal string m_Name;
        internal Hash128 m_Hash;
        public AssetBundle assetBundle { get; private set; }
        /// <summary>
        /// The crc is ignored in this stub; Unity fails the download when a nonzero CRC does not
        /// match the bundle it received.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { m_Name = Path.GetFileName(url); }
        internal override void Received(byte[] bytes)
        {
            base.Received(bytes);
            assetBundle = AssetBundle.FromBytes(m_Name, bytes);
            Caching.Add(m_Name, m_Hash);
        }
        public static AssetBundle GetContent(UnityWebRequest www) { return ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";

        public string url { get; set; }
        public Uri uri { get { return new Uri(url); } set { url = value.ToString(); } }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        /// <summary>
        /// Progress here jumps from 0 to 1 once the answer is in, unlike Unity, which reports the
        /// fraction transferred so far.
        /// </summary>
        public float downloadProgress => isDone ? 1f : 0f;
        public float uploadProgress => isDone ? 1f : 0f;
        public ulong downloadedBytes => (ulong)(downloadHandler?.data?.Length ?? 0);

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        Task m_Task;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }
        public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data));
            r.uploadHandler.contentType = form.headers["Content-Type"];
            return r;
        }
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWWForm.Escape(postData))));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }
        public string GetRequestHeader(string name) { return m_Headers.TryGetValue(name, out string v) ? v : null; }
        public string GetResponseHeader(string name) { return m_ResponseHeaders.TryGetValue(name, out string v) ? v : null; }
        public Dictionary<string, string> GetResponseHeaders() { return m_ResponseHeaders; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Task == null) m_Task = Run();
            return new UnityWebRequestAsyncOperation { webRequest = this, m_IsDone = () => isDone };
        }
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        /// <summary>Polling waits for the answer, so the code sees it on the frame after it asked.</summary>
        public bool isDone
        {
            // Unlike Unity, whose isDone returns at once, this getter blocks the calling thread
            // until the HTTP exchange ends; it gives false only before SendWebRequest.
            get
            {
                if (m_Task == null) return false;
                m_Task.Wait();
                return true;
            }
        }

        async Task Run()
        {
            try
            {
                // Unlike Unity, which calls the address as given, this stub sends every request to
                // ServerUrl, keeping only the path and query of the code's address (see
                // WebSettings.Redirect).
                var msg = new HttpRequestMessage(new HttpMethod(method), WebSettings.Redirect(url));
                if (uploadHandler?.data != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                    string ct = GetRequestHeader("Content-Type") ?? uploadHandler.contentType;
                    if (ct != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                }
                foreach (var h in m_Headers)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null && h.Key != "Content-Type")
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                // A timeout of 0 falls back to WebSettings.TimeoutSeconds in this stub, unlike
                // Unity, where 0 means the request never times out.
                using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : WebSettings.TimeoutSeconds)))
                {
                    HttpResponseMessage resp = await WebSettings.Client.SendAsync(msg, cts.Token).ConfigureAwait(false);
                    byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    responseCode = (long)resp.StatusCode;
                    m_ResponseHeaders = resp.Headers.Concat(resp.Content.Headers).ToDictionary(h => h.Key, h => string.Join(",", h.Value));
                    if (!resp.IsSuccessStatusCode)
                    {
                        result = Result.ProtocolError;
                        error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                        // An error page is no asset bundle: that handler ends with none.
                        if (downloadHandler is DownloadHandlerAssetBundle) downloadHandler.isDone = true;
                        else downloadHandler?.Received(body);
                        return;
                    }
                    (downloadHandler ?? (downloadHandler = new DownloadHandlerBuffer())).Received(body);
                    result = Result.Success;
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
        }

        /// <summary>
        /// Abort does nothing in this stub: the request runs on and its result still arrives,
        /// unlike Unity, which stops the request and reports it as aborted.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null); }
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) { return GetTexture(uri); }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) { return GetAssetBundle(uri, 0u); }
        public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null); }
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return GetAssetBundle(uri, crc); }
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
        {
            UnityWebRequest r = GetAssetBundle(uri, crc);
            ((DownloadHandlerAssetBundle)r.downloadHandler).m_Hash = hash;
            return r;
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    public sealed class WWWForm
    {
        readonly List<(string name, byte[] value, string file, string mime)> m_Fields = new List<(string, byte[], string, string)>();
        public void AddField(string fieldName, string value) { m_Fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, null)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { m_Fields.Add((fieldName, contents, fileName, mimeType)); }

        bool Multipart => m_Fields.Any(f => f.file != null);
        const string Boundary = "----UnityFormBoundary";

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = Multipart ? "multipart/form-data; boundary=" + Boundary : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                if (!Multipart)
                    return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(f.value)))));
                var ms = new MemoryStream();
                void W(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                foreach (var f in m_Fields)
                {
                    W("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime : "") + "\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    W("\r\n");
                }
                W("--" + Boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The text passes through unchanged, so Post(uri, string) sends the body exactly as
        /// written, unlike Unity, which URL-encodes that body before sending.
        /// </summary>
        internal static string Escape(string s) { return s; }
    }

    /// <summary>The old web access class: a GET, or a POST of a form, answered like UnityWebRequest.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest m_Request;
        public WWW(string url) { m_Request = UnityWebRequest.Get(url); m_Request.SendWebRequest(); }
        public WWW(string url, WWWForm form) { m_Request = UnityWebRequest.Post(url, form); m_Request.SendWebRequest(); }
        public WWW(string url, byte[] postData) { m_Request = new UnityWebRequest(url, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(postData)); m_Request.SendWebRequest(); }
        WWW(UnityWebRequest r) { m_Request = r; r.SendWebRequest(); }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(UnityWebRequestAssetBundle.GetAssetBundle(url, (uint)version, 0u)); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(UnityWebRequestAssetBundle.GetAssetBundle(url, hash, 0u)); }

        public string url => m_Request.url;
        public bool isDone => m_Request.isDone;
        public override bool keepWaiting => !isDone;
        public float progress => isDone ? 1f : 0f;
        public string error { get { return isDone ? m_Request.error : null; } }
        public string text => isDone ? m_Request.downloadHandler?.text ?? "" : "";
        public byte[] bytes => isDone ? m_Request.downloadHandler?.data ?? new byte[0] : new byte[0];
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        /// <summary>
        /// This stub hands back the same readable texture as texture, whereas Unity's
        /// textureNonReadable gives a texture that cannot be read from script.
        /// </summary>
        public Texture2D textureNonReadable => texture;
        public AssetBundle assetBundle => isDone ? (m_Request.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle : null;
        public Dictionary<string, string> responseHeaders => m_Request.GetResponseHeaders();
        public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
        public void Dispose() { }
    }

    [Serializable]
    public struct Hash128 : IEquatable<Hash128>
    {
        public string Value;
        public Hash128(uint u0, uint u1, uint u2, uint u3) { Value = $"{u0:x8}{u1:x8}{u2:x8}{u3:x8}"; }
        public static Hash128 Parse(string hashString) { return new Hash128 { Value = hashString }; }
        public bool isValid => !string.IsNullOrEmpty(Value) && Value.Trim('0') != "";
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
        public bool Equals(Hash128 o) => (isValid ? Value : "") == (o.isValid ? o.Value : "");
        public override bool Equals(object o) => o is Hash128 h && Equals(h);
        public override int GetHashCode() => (isValid ? Value : "").GetHashCode();
        public override string ToString() => isValid ? Value : "00000000000000000000000000000000";
    }

    /// <summary>The versions of each bundle downloaded this run.</summary>
    public static class Caching
    {
        static readonly Dictionary<string, List<Hash128>> s_Versions = new Dictionary<string, List<Hash128>>();
        internal static void Add(string name, Hash128 h)
        {
            if (!s_Versions.TryGetValue(name, out var l)) s_Versions[name] = l = new List<Hash128>();
            if (!l.Contains(h)) l.Add(h);
        }
        public static bool ClearCache() { s_Versions.Clear(); return true; }
        public static bool ClearAllCachedVersions(string assetBundleName) { return s_Versions.Remove(assetBundleName) || true; }
        public static bool ClearCachedVersion(string assetBundleName, Hash128 hash) { return s_Versions.TryGetValue(assetBundleName, out var l) && l.Remove(hash); }
        public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions)
        {
            outCachedVersions.Clear();
            if (s_Versions.TryGetValue(assetBundleName, out var l)) outCachedVersions.AddRange(l);
        }
        public static bool IsVersionCached(string url, Hash128 hash) { return s_Versions.TryGetValue(Path.GetFileName(url), out var l) && l.Contains(hash); }
        public static bool ready => true;
    }

    /// <summary>A bundle holds named blank assets: its file is the asset names, one a line.</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
        internal string[] m_Names = new string[0];

        internal static AssetBundle FromBytes(string name, byte[] bytes)
        {
            if (bytes == null) return null;
            var b = new AssetBundle { name = name };
            b.m_Names = Encoding.UTF8.GetString(bytes).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            return b;
        }

        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? FromBytes(Path.GetFileName(path), File.ReadAllBytes(path)) : null; }
        public static AssetBundle LoadFromMemory(byte[] binary) { return FromBytes("memory", binary); }

        public string[] GetAllAssetNames() { return m_Names.ToArray(); }
        public bool Contains(string assetName) { return m_Names.Contains(assetName); }
        public Object LoadAsset(string assetName) { return LoadAsset(assetName, typeof(GameObject)); }
        public T LoadAsset<T>(string assetName) where T : Object { return (T)LoadAsset(assetName, typeof(T)); }
        public Object LoadAsset(string assetName, Type type)
        {
            if (!m_Names.Contains(assetName)) return null;
            if (m_Assets.TryGetValue(assetName, out Object a) && type.IsInstanceOfType(a)) return a;
            Object asset;
            if (type == typeof(GameObject) || type == typeof(Object)) asset = new GameObject(assetName, true);
            else if (type == typeof(AssetBundleManifest)) asset = new AssetBundleManifest { m_Bundles = m_Names.Where(n => n != assetName).ToArray() };
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = assetName;
            return m_Assets[assetName] = asset;
        }
        public Object[] LoadAllAssets() { return m_Names.Select(n => LoadAsset(n)).ToArray(); }
        /// <summary>
        /// Unload only forgets the assets made so far, and the argument is ignored; in Unity, true
        /// also destroys the objects already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_Assets.Clear(); }
    }

    public sealed class AssetBundleManifest : Object
    {
        internal string[] m_Bundles = new string[0];
        public string[] GetAllAssetBundles() { return m_Bundles.ToArray(); }
        /// <summary>
        /// Whatever name is asked, this stub returns default(Hash128), unlike Unity, which gives
        /// the hash the manifest records for that bundle.
        /// </summary>
        public Hash128 GetAssetBundleHash(string assetBundleName) { return default(Hash128); }
    }

    /// <summary>Reads and writes public and [SerializeField] fields, as Unity's JsonUtility does (through Newtonsoft.Json).</summary>
    public static class JsonUtility
    {
        sealed class FieldsOnly : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<System.Reflection.MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<System.Reflection.MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    fields.AddRange(t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))));
                return fields;
            }
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, Newtonsoft.Json.MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly Newtonsoft.Json.JsonSerializerSettings s_Settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
        };

        public static T FromJson<T>(string json) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, s_Settings); }
        public static object FromJson(string json, Type type) { return Newtonsoft.Json.JsonConvert.DeserializeObject(json, type, s_Settings); }
        public static void FromJsonOverwrite(string json, object target) { Newtonsoft.Json.JsonConvert.PopulateObject(json, target, s_Settings); }
        public static string ToJson(object obj) { return Newtonsoft.Json.JsonConvert.SerializeObject(obj, s_Settings); }
        public static string ToJson(object obj, bool prettyPrint) { return Newtonsoft.Json.JsonConvert.SerializeObject(obj, prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None, s_Settings); }
    }
}
