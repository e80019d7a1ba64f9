// Stand-in for Mirror: one peer, and nothing goes over a wire. The host's part sets the network roles
// on each NetworkIdentity; stubs/Mirror.Weaver makes a [Command] body run only on the server and a
// [ClientRpc] body only on a client. SyncVars are plain fields and their hooks are not called.
using System;
using UnityEngine;

namespace Mirror
{
    public class NetworkIdentity : MonoBehaviour
    {
        private static uint lastNetId;

        public uint netId { get; } = ++lastNetId;
        public bool isServer, isClient, isLocalPlayer;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        private NetworkIdentity identity => GetComponent<NetworkIdentity>();

        public bool isServer => identity.isServer;
        public bool isClient => identity.isClient;
        public bool isLocalPlayer => identity.isLocalPlayer;
        public uint netId => identity.netId;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute
    {
        public string hook;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; private set; }
        public static string networkSceneName = "";

        public virtual void Awake()
        {
            singleton = this;
        }

        // No scene is loaded here: only the name that every peer would move to is kept.
        public virtual void ServerChangeScene(string newSceneName)
        {
            networkSceneName = newSceneName;
        }
    }
}
