/*
 * Fills one leaderboard row; for example, SetData(2, "racer") shows "2." and "RACER".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Multiplayer.Minigames.CarRacing
{
    public class LeaderboardRowElement : MonoBehaviour
    {

        [SerializeField] private Text placement;
        [SerializeField] private Text playerName;
        public void SetData(int placement, string playerName)
        {
            this.placement.text = placement.ToString() + ".";
            this.playerName.text = playerName.ToUpper();
        }
    }
}
