// Stand-in for the socket.io plug-in of the teen patti tables (namespace SocketIO_tp): the
// component that holds the socket connection. No connection is made here: the socket counts as
// open from the component's Start, and each event the code emits is logged with its fields
// ("socket emit: <event> <json>"). Server events are delivered by the host or a test calling the
// code's handler.
using UnityEngine;

namespace SocketIO_tp
{
    public class SocketIOComponent : MonoBehaviour
    {
        public static SocketIOComponent instance;

        public bool IsConnected { get; private set; }

        public void Awake()
        {
            instance = this;
        }

        public void Start()
        {
            IsConnected = true;
        }

        public void Emit(string ev, JSONObject data)
        {
            Debug.Log("socket emit: " + ev + " " + data);
        }
    }
}
