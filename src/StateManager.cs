/*
 * Holds the happy-mode state as a string, changed through ShiftTo, with Matching and Back as named
 * values. Awake publishes the instance.
 */
using UnityEngine;

namespace HyperCasual
{
    /// <summary>The happy-mode game's state.</summary>
    public class StateManager : MonoBehaviour
    {
        public static StateManager Instance;
        public static string Matching = "Matching";
        public static string Back = "Back";
        public string CurrentState;

        void Awake()
        {
            Instance = this;
        }

        public void ShiftTo(string state)
        {
            CurrentState = state;
        }
    }
}
