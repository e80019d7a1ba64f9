using Mirror;
using UnityEngine;

namespace Multiplayer.Lobby
{
    public class LobbyClient : MonoBehaviour
    {
        /// <summary>
        /// Moves every peer to the scene; only the server can do it.
        /// </summary>
        public void ChangeSceneFromServer(string sceneName)
        {
            NetworkManager.singleton.ServerChangeScene(sceneName);
        }
    }
}
