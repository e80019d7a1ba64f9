using UnityEngine;

namespace Multiplayer.Minigames.LaserJumping
{
    /// <summary>
    /// Holds the laser game's lasers, which stay off until the intro ends.
    /// </summary>
    public class LaserMinigame : MonoBehaviour
    {
        [SerializeField] private GameObject[] lasers;

        public void InitLasers()
        {
            foreach (GameObject laser in lasers)
            {
                laser.SetActive(true);
            }
        }
    }
}
