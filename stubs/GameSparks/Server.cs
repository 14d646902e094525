// Stand-in for the GameSparks backend (the service itself): answers each request in process, on a
// later frame, from the JSON server-data file named by the setting GAMESPARKS_DATA:
//   "account":      { "userId", "displayName", "externalIds" }  the player device sign-in gives;
//   "properties":   short code -> property object;
//   "events":       event key -> the event's scriptData, or a list of them given in turn (the last
//                   repeating), as the server's answers change over time;
//   "leaderboards": short code -> entries [{ "rank", "userName", "userId", <score fields> }];
//   "downloadables": short code -> URL.
// A request the file has no entry for answers with errors, as the service does.
using System;
using System.Collections.Generic;
using System.IO;
using GameSparks.Core;
using Newtonsoft.Json.Linq;

namespace GameSparks
{
    internal static class GSServer
    {
        static bool s_Hooked;

        /// <summary>The player signed in on this device, null before device authentication.</summary>
        internal static GSData Player;

        /// <summary>How many times each event key was answered.</summary>
        static readonly Dictionary<string, int> s_EventCounts = new Dictionary<string, int>();

        internal static void Answer(Action answer)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                UnityEngine.EngineLoop.ResetHooks.Add(() => { Player = null; s_EventCounts.Clear(); });
            }
            StubSupport.Later.Run(answer);
        }

        /// <summary>The server data, read again for each answer (empty when the file is missing).</summary>
        internal static JObject Data()
        {
            string path = Environment.GetEnvironmentVariable("GAMESPARKS_DATA");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return new JObject();
            return JObject.Parse(File.ReadAllText(path));
        }

        /// <summary>An entry of one section of the server data, null when absent.</summary>
        internal static JToken Entry(string section, string key)
        {
            return key == null ? null : (Data()[section] as JObject)?[key];
        }

        /// <summary>The answer to an event: its entry, or the entry's next one when it is a list.</summary>
        internal static JObject EventAnswer(string key)
        {
            JToken entry = Entry("events", key);
            if (!(entry is JArray list)) return entry as JObject;
            s_EventCounts.TryGetValue(key, out int n);
            s_EventCounts[key] = n + 1;
            return list.Count == 0 ? null : list[Math.Min(n, list.Count - 1)] as JObject;
        }

        internal static GSData Error(string field, string reason)
        {
            var e = new GSData();
            e.BaseData[field] = reason;
            return e;
        }
    }
}
