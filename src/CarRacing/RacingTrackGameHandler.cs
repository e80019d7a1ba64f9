/*
 * Holds the race state that every player sees: whether the race is running, and the current
 * standings. Awake publishes this object through the static instance property. About once a second
 * the server ranks every car and writes the standings into a synced field as a comma-joined string
 * of network ids. Clients rebuild the playerOrder list from that string in the change hook.
 */
using Mirror;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Multiplayer.Minigames.CarRacing
{
    public class RacingTrackGameHandler : NetworkBehaviour
    {
        public const int lapsRequired = 3;

        [SyncVar(hook = nameof(OnClientGameRunningChanged))] public bool gameRunning = false;
        [SyncVar(hook = nameof(OnPlayerOrderChange))] private string playerOrderString = "";

        public List<string> playerOrder { get; private set; } = new List<string>();

        public static RacingTrackGameHandler instance { get; private set; }

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // CarController reads this flag before it takes any input.
            gameRunning = true;

            CheckDistance();
        }

        void CheckDistance() {
            // The callback ranks the cars (on the server only) and then calls CheckDistance again,
            // so one call from Start becomes a repeating loop.
            HelperFunction.Wait(1f, () =>
            {
                if (isServer) CalculatePlayerOrder();
                CheckDistance();
            });
        }

        private void OnPlayerOrderChange(string oldV, string newV)
        {
            // Splitting "" gives a list with one empty entry, so before the first ranking arrives
            // the list is not empty.
            playerOrder = new List<string>(playerOrderString.Split(','));
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnClientGameRunningChanged(bool oldV, bool newV)
        {

        }


        /// <summary>
        /// Ranks cars by laps done, then by the highest-index spawn point nearest to them, then by
        /// distance to the following spawn point. The spawn points are taken in name order, which
        /// must be track order.
        /// </summary>
        void CalculatePlayerOrder()
        {
            // Names compare as strings, so "Spawn10" sorts before "Spawn2"; the names must sort in
            // track order.
            GameObject[] spawnpoints = GameObject.FindGameObjectsWithTag(CarRollingOverCheck.SpawnpointTag).OrderBy(x => x.name).ToArray();

            int FindNearestSpawnPoint(Transform objTransform)
            {
                int nearestIndex = -1;  // Initialize with an invalid index (-1)
                float minDistance = float.MaxValue;

                for (int i = 0; i < spawnpoints.Length; i++)
                {
                    Transform spawnpoint = spawnpoints[i].transform;
                    float distance = Vector3.Distance(objTransform.position, spawnpoint.position);
                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearestIndex = i;  // Store the index of the nearest spawnpoint
                    }
                }

                // Returns -1 only when there are no spawn points.
                return nearestIndex;
            }

            RacingTrackLap[] raceCars = FindObjectsOfType<RacingTrackLap>();

            Dictionary<int, List<RacingTrackLap>> spawnpointToCars = new Dictionary<int, List<RacingTrackLap>>();

            for (int i = 0; i < spawnpoints.Length; i++)
            {
                if (!spawnpointToCars.ContainsKey(i) ) spawnpointToCars[i] = new List<RacingTrackLap>();
            }

            foreach (RacingTrackLap raceCar in raceCars)
            {
                // Each car goes into the list of the spawn point nearest to it.
                spawnpointToCars[FindNearestSpawnPoint(raceCar.transform)].Add(raceCar);
            }

            // If a spawnpoint has two cars, sort them by distance towards the next spawnpoint.
            foreach (var kvp in spawnpointToCars)
            {
                int spawnpointIndex = kvp.Key;
                if (spawnpointToCars[spawnpointIndex].Count > 1)
                {
                    var carsFromSpawnPoint = spawnpointToCars[spawnpointIndex];
                    GameObject nextSpawnpoint = HelperFunction.GetNextElementInArray(spawnpoints, spawnpointIndex);
                    // Sorting by ascending distance to the next spawn point puts the car further
                    // along first; for example, a car 4 m away comes before one 10 m away.
                    carsFromSpawnPoint.Sort((a, b) => {
                        float distanceA = Vector3.Distance(a.transform.position, nextSpawnpoint.transform.position);
                        float distanceB = Vector3.Distance(b.transform.position, nextSpawnpoint.transform.position);
                        return distanceA.CompareTo(distanceB);
                    });
                }
            }
            
            // Collect all unique lap counts
            Dictionary<int, Dictionary<int, List<RacingTrackLap>>> lapCountsDictionary = new Dictionary<int, Dictionary<int, List<RacingTrackLap>>>();
            foreach ( RacingTrackLap raceCar in raceCars){
                // Creates one empty group for each lap count seen; cars on laps 2, 3 and 3 give
                // groups 2 and 3.
                if (!lapCountsDictionary.ContainsKey(raceCar.lapsDone))
                {
                    lapCountsDictionary[raceCar.lapsDone] = new Dictionary<int, List<RacingTrackLap>>();
                }
            }

            // Sort the spawnpointToCars dictionary by keys (spawnpoint indexes)
            foreach (var spawnpointIndex in spawnpointToCars.Keys.OrderBy(k => k)) {
                // Taking spawn indices in ascending order, and keeping each list's sorted order,
                // preserves the distance ordering within each lap group.
                foreach (var racingTrackPlayer in spawnpointToCars[spawnpointIndex])
                {
                    if (!lapCountsDictionary[racingTrackPlayer.lapsDone].ContainsKey(spawnpointIndex))
                    {
                        lapCountsDictionary[racingTrackPlayer.lapsDone][spawnpointIndex] = new List<RacingTrackLap>();
                    }

                    lapCountsDictionary[racingTrackPlayer.lapsDone][spawnpointIndex].Add(racingTrackPlayer);
                }
            }


            // Calculate result
            List<string> result = new List<string>();
            // Example: A on lap 2 near spawn 5, B on lap 2 near spawn 7 and C on lap 3 near spawn
            // 1 rank C, B, A, because laps count first and a higher spawn index is further along
            // the lap.
            foreach (int lapCount in lapCountsDictionary.Keys.OrderByDescending(k => k))
            {
                foreach (int spawnpointIndex in lapCountsDictionary[lapCount].Keys.OrderByDescending(k => k))
                {
                    foreach (RacingTrackLap racingTrackPlayer in lapCountsDictionary[lapCount][spawnpointIndex])
                    {
                        result.Add(racingTrackPlayer.netId.ToString());
                    }
                }
            }


            // Sync player order
            string playerOrderString = string.Join(",", result);
            // Assigning the synced field on the server sends the string to clients.
            this.playerOrderString = playerOrderString;

            // Set locally
            playerOrder = new List<string>(playerOrderString.Split(','));
        }
    }
}
