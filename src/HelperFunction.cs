using System;
using System.Collections;
using UnityEngine;

namespace Multiplayer
{
    /// <summary>
    /// Small helpers shared by the minigames. The waits run as coroutines on one helper object in the
    /// scene, so they end with the scene.
    /// </summary>
    public class HelperFunction : MonoBehaviour
    {
        /// <summary>
        /// Runs the action once, after the given game time.
        /// </summary>
        public static void Wait(float seconds, Action action)
        {
            var runner = FindObjectOfType<HelperFunction>();
            if (runner == null) runner = new GameObject(nameof(HelperFunction)).AddComponent<HelperFunction>();

            runner.StartCoroutine(WaitThenRun(seconds, action));
        }

        private static IEnumerator WaitThenRun(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        /// <summary>
        /// The element after index; the first comes after the last, as on a track that loops.
        /// </summary>
        public static T GetNextElementInArray<T>(T[] array, int index)
        {
            return array[(index + 1) % array.Length];
        }
    }
}
