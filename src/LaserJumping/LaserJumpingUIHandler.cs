using UnityEngine;

namespace Multiplayer.Minigames.LaserJumping
{
    public class LaserJumpingUIHandler : MonoBehaviour
    {
        [SerializeField] private Canvas canvas;

        public static LaserJumpingUIHandler instance { get; private set; }

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Forced, the UI is drawn over whichever camera is on; otherwise it is back on its own camera.
        /// </summary>
        public void forceRender(bool force)
        {
            canvas.renderMode = force ? RenderMode.ScreenSpaceOverlay : RenderMode.ScreenSpaceCamera;
        }
    }
}
