// Stand-in for the socket.io plug-in of the teen patti tables (namespace SocketIO_tp): the
// component that holds the socket connection. No connection is made here; the code only
// reaches its instance.
using UnityEngine;

namespace SocketIO_tp
{
    public class SocketIOComponent : MonoBehaviour
    {
        public static SocketIOComponent instance;

        public void Awake()
        {
            instance = this;
        }
    }
}
