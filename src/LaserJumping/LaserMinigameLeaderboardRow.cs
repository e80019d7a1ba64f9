using UnityEngine;
using UnityEngine.UI;

namespace Multiplayer.Minigames.LaserJumping
{
    /// <summary>
    /// One leaderboard row for the laser game; the placement text is shown exactly as passed in, so
    /// the caller decides its format.
    /// </summary>
    public class LaserMinigameLeaderboardRow : MonoBehaviour
    {
        [SerializeField] private Text placement;
        [SerializeField] private Text playerName;
        [SerializeField] private Text time;

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void setData(string _placement, string _name, float _time)
        {
            placement.text = _placement;
            // Names are shown upper-case whatever case the caller passes.
            playerName.text = _name.ToUpper();

            time.text = string.Format("{0:00}:{1:00.00}", (int)(_time / 60), _time % 60);
        }
    }
}
