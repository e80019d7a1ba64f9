using Mirror;
using System;
using System.Linq;
using UnityEngine;

namespace Multiplayer.Minigames.CarRacing
{
    /// <summary>
    /// Counts a car's laps on the server. The spawn points, in name order, stand in track order, so a
    /// car whose nearest point goes from the last to the first has done a lap.
    /// </summary>
    public class RacingTrackLap : NetworkBehaviour
    {
        [SyncVar] public int lapsDone;

        private Transform[] spawnpoints;
        private int lastSpawnpoint = -1;

        // Follows the synced laps, so every peer sees the car stop once it has done the laps required.
        public bool carRunning => lapsDone < RacingTrackGameHandler.lapsRequired;

        private void Start()
        {
            spawnpoints = GameObject.FindGameObjectsWithTag(CarRollingOverCheck.SpawnpointTag).OrderBy(x => x.name).Select(x => x.transform).ToArray();
        }

        private void FixedUpdate()
        {
            if (!isServer) return;

            var nearest = spawnpoints.OrderBy(x => Vector3.Distance(transform.position, x.position)).First();
            int spawnpoint = Array.IndexOf(spawnpoints, nearest);
            if (lastSpawnpoint == spawnpoints.Length - 1 && spawnpoint == 0) lapsDone++;
            lastSpawnpoint = spawnpoint;
        }
    }
}
