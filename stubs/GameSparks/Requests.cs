// Stand-in for the GameSparks SDK's requests (GameSparks.Api.Requests): each is sent with
// Send(callback) and answered on a later frame by the in-process backend (GSServer).
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Newtonsoft.Json.Linq;

namespace GameSparks.Api
{
    public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse
    {
        public void Send(Action<TResponse> callback)
        {
            GSServer.Answer(() =>
            {
                TResponse response = Answer();
                callback?.Invoke(response);
            });
        }

        internal abstract TResponse Answer();
    }
}

namespace GameSparks.Api.Requests
{
    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        string m_Key;
        public readonly Dictionary<string, object> Attributes = new Dictionary<string, object>();

        public LogEventRequest SetEventKey(string key) { m_Key = key; return this; }
        public LogEventRequest SetEventAttribute(string name, string value) { Attributes[name] = value; return this; }
        public LogEventRequest SetEventAttribute(string name, long value) { Attributes[name] = value; return this; }

        /// <summary>
        /// Only the event key picks the answer; the attributes reach nothing but the log, whereas
        /// the service hands them to the event's script.
        /// </summary>
        internal override LogEventResponse Answer()
        {
            UnityEngine.Debug.Log("gamesparks: " + m_Key + (Attributes.Count > 0 ? " " + string.Join(", ", Attributes.Select(a => a.Key + "=" + a.Value)) : ""));
            if (!(GSServer.EventAnswer(m_Key) is JObject data))
                return new LogEventResponse { Errors = GSServer.Error("eventKey", "INVALID") };
            return new LogEventResponse { ScriptData = GSData.FromJson(data) };
        }
    }

    public class GetPropertyRequest : GSTypedRequest<GetPropertyRequest, GetPropertyResponse>
    {
        string m_ShortCode;
        public GetPropertyRequest SetPropertyShortCode(string shortCode) { m_ShortCode = shortCode; return this; }

        internal override GetPropertyResponse Answer()
        {
            if (!(GSServer.Entry("properties", m_ShortCode) is JObject data))
                return new GetPropertyResponse { Errors = GSServer.Error("propertyShortCode", "INVALID") };
            return new GetPropertyResponse { Property = GSData.FromJson(data) };
        }
    }

    public class GetDownloadableRequest : GSTypedRequest<GetDownloadableRequest, GetDownloadableResponse>
    {
        string m_ShortCode;
        public GetDownloadableRequest SetShortCode(string shortCode) { m_ShortCode = shortCode; return this; }

        internal override GetDownloadableResponse Answer()
        {
            JToken url = GSServer.Entry("downloadables", m_ShortCode);
            if (url == null || url.Type != JTokenType.String)
                return new GetDownloadableResponse { Errors = GSServer.Error("shortCode", "INVALID") };
            return new GetDownloadableResponse { Url = (string)url };
        }
    }

    /// <summary>Signs the device's player in; always succeeds.</summary>
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        string m_DisplayName;
        public DeviceAuthenticationRequest SetDisplayName(string name) { m_DisplayName = name; return this; }

        internal override AuthenticationResponse Answer()
        {
            GSData player = GSData.FromJson(GSServer.Data()["account"] as JObject);
            if (!player.ContainsKey("userId")) player.BaseData["userId"] = "device-player";
            if (!player.ContainsKey("displayName")) player.BaseData["displayName"] = m_DisplayName;
            GSServer.Player = player;
            return new AuthenticationResponse { UserId = player.GetString("userId"), DisplayName = player.GetString("displayName") };
        }
    }

    /// <summary>Signs in the Facebook user of the server data whose access token it is given, under
    /// the Facebook name and id; any other token answers with an error.</summary>
    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        string m_AccessToken;
        public FacebookConnectRequest SetAccessToken(string token) { m_AccessToken = token; return this; }
        /// <summary>
        /// Both SetSyncDisplayName and SetSwitchIfPossible are ignored in this stub, unlike the
        /// service, which acts on them; the Facebook name below always replaces the display name.
        /// </summary>
        public FacebookConnectRequest SetSyncDisplayName(bool sync) { return this; }
        public FacebookConnectRequest SetSwitchIfPossible(bool value) { return this; }

        internal override AuthenticationResponse Answer()
        {
            JObject data = GSServer.Data();
            if (!(data["facebook"] is JObject user) || m_AccessToken == null || (string)user["accessToken"] != m_AccessToken)
                return new AuthenticationResponse { Errors = GSServer.Error("accessToken", "NOTAUTHORIZED") };
            GSData player = GSData.FromJson(data["account"] as JObject);
            if (!player.ContainsKey("userId")) player.BaseData["userId"] = "device-player";
            player.BaseData["displayName"] = (string)user["name"];
            player.BaseData["externalIds"] = GSData.FromJson(new JObject { ["FB"] = user["userId"] });
            GSServer.Player = player;
            return new AuthenticationResponse { UserId = player.GetString("userId"), DisplayName = player.GetString("displayName") };
        }
    }

    /// <summary>The signed-in player's account; an error before sign-in.</summary>
    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        internal override AccountDetailsResponse Answer()
        {
            GSData player = GSServer.Player;
            if (player == null) return new AccountDetailsResponse { Errors = GSServer.Error("authentication", "NOTAUTHORIZED") };
            return new AccountDetailsResponse { UserId = player.GetString("userId"), DisplayName = player.GetString("displayName"), ExternalIds = player.GetGSData("externalIds") ?? new GSData() };
        }
    }

    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
    {
        string m_ShortCode;
        long m_Count;
        public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode) { m_ShortCode = shortCode; return this; }
        public LeaderboardDataRequest SetEntryCount(long count) { m_Count = count; return this; }

        internal override LeaderboardDataResponse Answer()
        {
            List<GSData> entries = Leaderboard.Entries(m_ShortCode);
            if (entries == null) return new LeaderboardDataResponse { Errors = GSServer.Error("leaderboardShortCode", "INVALID") };
            return new LeaderboardDataResponse { Data = Leaderboard.Rows<LeaderboardDataResponse._LeaderboardData>(entries.Take((int)m_Count)) };
        }
    }

    /// <summary>The signed-in player's row with up to the entry count of rows either side.</summary>
    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
    {
        string m_ShortCode;
        long m_Count;
        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string shortCode) { m_ShortCode = shortCode; return this; }
        public AroundMeLeaderboardRequest SetEntryCount(long count) { m_Count = count; return this; }

        internal override AroundMeLeaderboardResponse Answer()
        {
            List<GSData> entries = Leaderboard.Entries(m_ShortCode);
            if (entries == null) return new AroundMeLeaderboardResponse { Errors = GSServer.Error("leaderboardShortCode", "INVALID") };
            int me = entries.FindIndex(e => GSServer.Player != null && e.GetString("userId") == GSServer.Player.GetString("userId"));
            IEnumerable<GSData> around = me < 0 ? Enumerable.Empty<GSData>() : entries.Skip(Math.Max(0, me - (int)m_Count)).Take(2 * (int)m_Count + 1);
            return new AroundMeLeaderboardResponse { Data = Leaderboard.Rows<AroundMeLeaderboardResponse._LeaderboardData>(around) };
        }
    }

    static class Leaderboard
    {
        /// <summary>
        /// Rows keep the order the server-data file lists them in, for both leaderboard requests,
        /// and their ranks are the stored "rank" fields; the stub does not sort or rank by score as
        /// the service does.
        /// </summary>
        internal static List<GSData> Entries(string shortCode)
        {
            return (GSServer.Entry("leaderboards", shortCode) as JArray)?.OfType<JObject>().Select(GSData.FromJson).ToList();
        }

        internal static List<T> Rows<T>(IEnumerable<GSData> entries) where T : GSLeaderboardEntry, new()
        {
            return entries.Select(e => { var row = new T(); row.Set(e); return row; }).ToList();
        }
    }
}
