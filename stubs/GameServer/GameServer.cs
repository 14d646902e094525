// Stand-in for the second app's REST server (and the hosts its pictures and game bundles come
// from): a plain local HTTP server on a free loopback port, which WebSettings.ServerUrl points at.
// It answers each path from a JSON data file: { "/path": [ { "when": {field: value, ...},
// "answer": ... }, ... ] }. The first entry whose "when" fields the request carries (in its JSON
// body, form or query, or its Authorization header) answers; an entry without "when" answers
// any request. An answer that is a JSON string is sent as plain text (a bundle's asset names, a
// picture), anything else as JSON.
// A path with no entry answers 404. No rules of the game are kept here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine.Networking;

namespace GameServerStub
{
    public sealed class GameServer : IDisposable
    {
        /// <summary>The server started last, which WebSettings.ServerUrl points at.</summary>
        public static GameServer Current { get; private set; }

        readonly HttpListener m_Listener = new HttpListener();
        readonly JObject m_Data;
        readonly List<(string Path, string Body)> m_Requests = new List<(string, string)>();

        public string Url { get; }

        /// <summary>The requests received, in order: path and body.</summary>
        public IReadOnlyList<(string Path, string Body)> Requests { get { lock (m_Requests) return m_Requests.ToList(); } }

        GameServer(JObject data)
        {
            m_Data = data;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            m_Listener.Prefixes.Add(Url);
            m_Listener.Start();
            Task.Run(Serve);
        }

        /// <summary>Starts a server answering from the data file and points the engine's web requests at it.</summary>
        public static GameServer Start(string dataFile) { return Start(JObject.Parse(File.ReadAllText(dataFile))); }

        public static GameServer Start(JObject data)
        {
            Current?.Dispose();
            Current = new GameServer(data);
            WebSettings.ServerUrl = Current.Url.TrimEnd('/');
            return Current;
        }

        async Task Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await m_Listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { context.Response.StatusCode = 500; }
                finally { context.Response.Close(); }
            }
        }

        void Answer(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            lock (m_Requests) m_Requests.Add((path, body));

            Dictionary<string, string> fields = Fields(body, context.Request.Url.Query);
            if (context.Request.Headers["Authorization"] != null) fields["Authorization"] = context.Request.Headers["Authorization"];
            JToken entry = (m_Data[path] as JArray)?.FirstOrDefault(e => Matches(e["when"] as JObject, fields));
            if (entry == null)
            {
                Send(context.Response, 404, "application/json", "{\"status\":false,\"message\":\"Not found\"}");
                return;
            }
            JToken answer = entry["answer"];
            if (answer != null && answer.Type == JTokenType.String) Send(context.Response, 200, "text/plain", (string)answer);
            else Send(context.Response, 200, "application/json", answer?.ToString(Newtonsoft.Json.Formatting.None) ?? "");
        }

        static void Send(HttpListenerResponse response, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static bool Matches(JObject when, Dictionary<string, string> fields)
        {
            if (when == null) return true;
            foreach (var p in when.Properties())
                if (!fields.TryGetValue(p.Name, out string v) || v != p.Value.ToString()) return false;
            return true;
        }

        /// <summary>The request's fields: a JSON object body, else a form body, plus the query.</summary>
        static Dictionary<string, string> Fields(string body, string query)
        {
            var fields = new Dictionary<string, string>();
            string trimmed = body.Trim();
            if (trimmed.StartsWith("{"))
            {
                try
                {
                    foreach (var p in JObject.Parse(trimmed).Properties())
                        fields[p.Name] = p.Value.Type == JTokenType.Null ? "" : p.Value.ToString();
                }
                catch (Newtonsoft.Json.JsonException) { }
            }
            else AddPairs(fields, trimmed);
            AddPairs(fields, query.TrimStart('?'));
            return fields;
        }

        static void AddPairs(Dictionary<string, string> fields, string text)
        {
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0) continue;
                fields[Uri.UnescapeDataString(pair.Substring(0, eq).Replace('+', ' '))] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
            }
        }

        public void Dispose()
        {
            if (m_Listener.IsListening) m_Listener.Stop();
            m_Listener.Close();
            if (Current == this) Current = null;
        }
    }
}
