using Mirror;
using Multiplayer.Lobby;
using UnityEngine;

namespace Multiplayer.Minigames.LaserJumping
{
    /// <summary>
    /// Runs the intro and end cutscenes of the laser game by switching between the main camera and
    /// the animation camera.
    /// </summary>
    public class LaserMinigameMapAnimation : NetworkBehaviour
    {
        public GameObject[] Arcs;
        public GameObject[] EdgeLaser;

        public GameObject MainCamera;
        public GameObject AnimationCamera;
        public GameObject SymetoGameMaster;
        public GameObject LaserMinigameGameObject;
        /// <summary>
        /// Hides arcs and edge lasers so the intro starts from an empty map; the animation turns
        /// them back on one by one.
        /// </summary>
        public void Init()
        {
            MainCamera.SetActive(false);
            AnimationCamera.SetActive(true);
            DisableArcs();
            DisableEdgeLasers();
        }

        /// <summary>
        /// The index must be within Arcs, or the array access throws.
        /// </summary>
        public void EnableArc(int index)
        {
            Arcs[index].SetActive(true);
        }

        public void EnableAllArcs()
        {
            foreach (GameObject Arc in Arcs)
            {
                Arc.SetActive(true);
            }
        }
        public void DisableArcs()
        {
            foreach (GameObject Arc in Arcs)
            {
                Arc.SetActive(false);
            }
        }

        public void EnableEdgeLasers()
        {
            foreach (GameObject Edge in EdgeLaser)
            {
                Edge.SetActive(true);
            }
        }

        public void DisableEdgeLasers() 
        {
            foreach (GameObject Edge in EdgeLaser)
            {
                Edge.SetActive(false);
            }
        }

        /// <summary>
        /// Drives the game master's Animator through its integer "Anim" parameter; the value has to
        /// match a transition set up in that Animator.
        /// </summary>
        public void SwitchAnimationSymeToGameMaster(int anim)
        {
            SymetoGameMaster.GetComponent<Animator>().SetInteger("Anim", anim);
        }

        /// <summary>
        /// Does nothing on a client that is not the server, so the end of the intro is decided by the
        /// server (a host too) and passed on to clients through the RPC.
        /// </summary>
        public void EndAnimation()
        {
            _EndAnimation(false);
        }
        /// <summary>
        /// clientAllowed is true only when the RPC calls in, so clients start the lasers once and
        /// only when the server says so.
        /// </summary>
        private void _EndAnimation(bool clientAllowed = false){
            if(isClient && !isServer && !clientAllowed){ return;}

            Debug.Log("game start");
            MainCamera.SetActive(true);
            AnimationCamera.SetActive(false);
            LaserMinigameGameObject.GetComponent<LaserMinigame>().InitLasers();
            
            // Only the server sends the RPC; the client path never reaches it again, so it cannot
            // loop. A host has run it already as the server, so its RPC does nothing.
            if (isServer) EndAnimationOnClient();
        }

        [ClientRpc]
        private void EndAnimationOnClient()
        {
            if (!isServer) _EndAnimation(true);
        }

        /// <summary>
        /// Forces the UI to render during the end cutscene while the animation camera is shown.
        /// </summary>
        public void PlayEndCutScene()
        {
            LaserJumpingUIHandler.instance.forceRender(true);
            MainCamera.SetActive(false);
            AnimationCamera.SetActive(true);
        }

        /// <summary>
        /// Only the server changes the scene, so every client moves to the lobby together.
        /// </summary>
        public void SwitchSceneToLobby()
        {
            if (!isServer) return;

            FindObjectOfType<LobbyClient>().ChangeSceneFromServer("LobbyRunning");
        }
    }
}
