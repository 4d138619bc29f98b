using UnityEngine;

namespace HyperCasual
{
    /// <summary>The happy-mode player: only what the title and results screens read.</summary>
    public class BallHolderController : MonoBehaviour
    {
        public string PlayerName;
        public int LifeCount;
        public int killCount;
    }
}
