// Stand-in for the GameSparks SDK's messages (GameSparks.Api.Messages): the match-found message
// and its listener. The backend stand-in sends none by itself; a host or test may call Listener.
using System;

namespace GameSparks.Api.Messages
{
    public class MatchFoundMessage
    {
        public static Action<MatchFoundMessage> Listener;
        public string MatchId { get; set; }
    }
}
