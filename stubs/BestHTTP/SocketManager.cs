// Stand-in for the BestHTTP plug-in's socket.io client (BestHTTP.SocketIO), as far as the code
// reaches it: a manager's socket, which it disconnects or emits events on. No connection is made
// here: an emitted event is logged.
using UnityEngine;

namespace BestHTTP.SocketIO
{
    public class SocketManager
    {
        public Socket Socket { get; } = new Socket();
    }

    public class Socket
    {
        public void Disconnect()
        {
            Debug.Log("socket disconnected");
        }

        public Socket Emit(string eventName, params object[] args)
        {
            Debug.Log("socket emit: " + eventName + " " + string.Join(" ", args));
            return this;
        }
    }
}
