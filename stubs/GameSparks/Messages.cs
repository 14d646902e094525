// Stand-in for the GameSparks SDK's messages (GameSparks.Api.Messages): the match-found message
// and its listener. The backend stand-in sends one after an event whose server-data entry names a
// found match ("_matchFound"); a host or test may also call Listener.
using System;

namespace GameSparks.Api.Messages
{
    public class MatchFoundMessage
    {
        public static Action<MatchFoundMessage> Listener;
        public string MatchId { get; set; }
    }
}
