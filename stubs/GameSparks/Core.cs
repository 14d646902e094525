// Stand-in for the GameSparks SDK's core (GameSparks.Core): GS.Available and GSData, the SDK's
// JSON object, with the getters the code calls (nullable numbers, nested objects and lists).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameSparks.Core
{
    public static class GS
    {
        /// <summary>The in-process backend is always reachable.</summary>
        public static bool Available => true;
    }

    public class GSData
    {
        readonly Dictionary<string, object> m_Data;

        public GSData() { m_Data = new Dictionary<string, object>(); }
        public GSData(IDictionary<string, object> data) { m_Data = new Dictionary<string, object>(data); }

        /// <summary>The entries: nested objects are GSData, lists List&lt;object&gt;, numbers long or double.</summary>
        public IDictionary<string, object> BaseData => m_Data;

        public bool ContainsKey(string key) { return m_Data.ContainsKey(key); }

        object Get(string key) { return m_Data.TryGetValue(key, out object v) ? v : null; }

        public string GetString(string key) { return Get(key) is object v && !(v is GSData) && !(v is List<object>) ? Convert.ToString(v, CultureInfo.InvariantCulture) : null; }
        public int? GetInt(string key) { return Get(key) is object v && (v is long || v is double) ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : (int?)null; }
        public long? GetLong(string key) { return Get(key) is object v && (v is long || v is double) ? Convert.ToInt64(v, CultureInfo.InvariantCulture) : (long?)null; }
        public float? GetFloat(string key) { return Get(key) is object v && (v is long || v is double) ? Convert.ToSingle(v, CultureInfo.InvariantCulture) : (float?)null; }
        public bool? GetBoolean(string key) { return Get(key) is bool b ? b : (bool?)null; }
        public GSData GetGSData(string key) { return Get(key) as GSData; }
        public List<GSData> GetGSDataList(string key) { return (Get(key) as List<object>)?.OfType<GSData>().ToList(); }
        public List<float> GetFloatList(string key) { return (Get(key) as List<object>)?.Where(v => v is long || v is double).Select(v => Convert.ToSingle(v, CultureInfo.InvariantCulture)).ToList(); }

        public string JSON => ToJson().ToString(Formatting.None);
        public override string ToString() { return JSON; }

        /// <summary>Reads a JSON object the way the SDK does.</summary>
        public static GSData FromJson(JObject json)
        {
            var data = new GSData();
            if (json != null)
                foreach (var p in json.Properties()) data.m_Data[p.Name] = FromToken(p.Value);
            return data;
        }

        static object FromToken(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object: return FromJson((JObject)t);
                case JTokenType.Array: return t.Select(FromToken).ToList();
                case JTokenType.Integer: return t.Value<long>();
                case JTokenType.Float: return t.Value<double>();
                case JTokenType.Boolean: return t.Value<bool>();
                case JTokenType.Null: return null;
                default: return t.ToString();
            }
        }

        JObject ToJson()
        {
            var o = new JObject();
            foreach (var kv in m_Data) o[kv.Key] = ToToken(kv.Value);
            return o;
        }

        static JToken ToToken(object v)
        {
            if (v is GSData d) return d.ToJson();
            if (v is List<object> l) return new JArray(l.Select(ToToken));
            return v == null ? JValue.CreateNull() : new JValue(v);
        }
    }
}
