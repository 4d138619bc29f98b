/*
 * Keeps a per-game kill count and publishes itself in Instance on Awake.
 */
using UnityEngine;

namespace HyperCasual
{
    public class ScoreManager : MonoBehaviour
    {
        public static ScoreManager Instance;
        public int KillPerOneGame;

        void Awake()
        {
            Instance = this;
        }
    }
}
