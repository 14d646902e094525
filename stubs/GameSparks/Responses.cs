// Stand-in for the GameSparks SDK's responses (GameSparks.Api.Responses): errors, script data,
// properties, downloadable URLs, sign-in and account details, leaderboard entries.
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Api
{
    public abstract class GSTypedResponse
    {
        /// <summary>Null when the request succeeded.</summary>
        public GSData Errors { get; internal set; }
        public bool HasErrors => Errors != null;
        public GSData ScriptData { get; internal set; }
    }

    /// <summary>One leaderboard row: rank, player, and the score fields by name.</summary>
    public abstract class GSLeaderboardEntry
    {
        GSData m_Data = new GSData();
        internal void Set(GSData data) { m_Data = data; }
        public long? Rank => m_Data.GetLong("rank");
        public string UserName => m_Data.GetString("userName");
        public string UserId => m_Data.GetString("userId");
        public long? GetNumberValue(string name) { return m_Data.GetLong(name); }
    }
}

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse { }

    public class GetPropertyResponse : GSTypedResponse
    {
        public GSData Property { get; internal set; }
    }

    public class GetDownloadableResponse : GSTypedResponse
    {
        public string Url { get; internal set; }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        /// <summary>Ids of linked sign-ins by network ("FB").</summary>
        public GSData ExternalIds { get; internal set; }
    }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        public class _LeaderboardData : GSLeaderboardEntry { }
        public IEnumerable<_LeaderboardData> Data { get; internal set; } = Enumerable.Empty<_LeaderboardData>();
    }

    public class AroundMeLeaderboardResponse : GSTypedResponse
    {
        public class _LeaderboardData : GSLeaderboardEntry { }
        public IEnumerable<_LeaderboardData> Data { get; internal set; } = Enumerable.Empty<_LeaderboardData>();
    }
}
