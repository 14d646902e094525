// Stand-in for the GameSparks backend (the service itself): answers each request in process, on a
// later frame, from the JSON server-data file named by the setting GAMESPARKS_DATA:
//   "account":      { "userId", "displayName", "externalIds" }  the player device sign-in gives;
//   "properties":   short code -> property object;
//   "events":       event key -> the event's scriptData; an entry's "_sets" object replaces, from
//                   then on, the answers of the events it names (the server records the event, and
//                   keeps its records in Application.persistentDataPath from one start to the next);
//                   an entry's "_matchFound" ({ "MatchId" }) is sent as the match-found message
//                   on the frame after the answer (the matchmaking the event starts finds a match);
//   "leaderboards": short code -> entries [{ "rank", "userName", "userId", <score fields> }];
//   "downloadables": short code -> URL;
//   "facebook":     { "userId", "accessToken", "name" } the Facebook user who logs in on this device.
// A request the file has no entry for answers with errors, as the service does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Core;
using Newtonsoft.Json.Linq;

namespace GameSparks
{
    internal static class GSServer
    {
        static bool s_Hooked;

        /// <summary>The player signed in on this device, null before device authentication.</summary>
        internal static GSData Player;

        /// <summary>Event answers replaced by earlier events' "_sets", read from the records file when first needed.</summary>
        static Dictionary<string, JObject> s_Recorded;

        static string RecordsFile => Path.Combine(UnityEngine.Application.persistentDataPath, "gamesparks-records.json");

        internal static void Answer(Action answer)
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                UnityEngine.EngineLoop.ResetHooks.Add(() => { Player = null; s_Recorded = null; });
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

        /// <summary>The answer to an event: its recorded answer, else its entry, whose "_sets" are recorded.</summary>
        internal static JObject EventAnswer(string key)
        {
            if (s_Recorded == null)
                s_Recorded = File.Exists(RecordsFile) ? JObject.Parse(File.ReadAllText(RecordsFile)).Properties().ToDictionary(p => p.Name, p => p.Value as JObject) : new Dictionary<string, JObject>();
            if (key != null && s_Recorded.TryGetValue(key, out JObject recorded)) return recorded;
            if (!(Entry("events", key) is JObject entry)) return null;
            entry = (JObject)entry.DeepClone();
            if (entry["_sets"] is JObject sets)
            {
                foreach (var p in sets.Properties()) s_Recorded[p.Name] = p.Value as JObject;
                Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
                File.WriteAllText(RecordsFile, JObject.FromObject(s_Recorded).ToString());
            }
            entry.Remove("_sets");
            if (entry["_matchFound"] is JObject found)
            {
                string id = (string)found["MatchId"];
                Answer(() => GameSparks.Api.Messages.MatchFoundMessage.Listener?.Invoke(new GameSparks.Api.Messages.MatchFoundMessage { MatchId = id }));
            }
            entry.Remove("_matchFound");
            return entry;
        }

        internal static GSData Error(string field, string reason)
        {
            var e = new GSData();
            e.BaseData[field] = reason;
            return e;
        }
    }
}
