/*
 * Holds the happy-mode player and publishes itself in Instance on Awake.
 */
using UnityEngine;

namespace HyperCasual
{
    public class GameRuleController : MonoBehaviour
    {
        public static GameRuleController Instance;
        public BallHolderController Player;

        void Awake()
        {
            Instance = this;
        }
    }
}
