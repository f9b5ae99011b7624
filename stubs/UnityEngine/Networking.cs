// Stand-in for the Unity engine's networking, not Unity's code: one process is the host and the
// only server, and every player joins on this machine with an input device of its own, so Commands
// and ClientRpcs run as plain calls and SyncVars are plain fields.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute
    {
        public float sendInterval;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isServer { get { return true; } }
        public bool isLocalPlayer { get { return transform.root.gameObject.device != null; } }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public int numPlayers { get; private set; }

        public NetworkManager()
        {
            singleton = this;
        }

        // Joins a player object and gives it its own input device.
        public InputDevice AddPlayer(GameObject player)
        {
            player.device = new InputDevice();
            Input.devices.Add(player.device);
            numPlayers++;
            return player.device;
        }
    }

    public class NetworkManagerHUD : Behaviour
    {
    }

    public static class NetworkServer
    {
        // Nothing to send: the host's world is the only one.
        public static void Spawn(GameObject obj)
        {
        }
    }
}
