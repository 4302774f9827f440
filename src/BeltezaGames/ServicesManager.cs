using UnityEngine;

namespace BeltezaGames
{
    /// <summary>
    /// Holds the game's services, which are components on the same object
    /// </summary>
    public class ServicesManager : MonoBehaviour
    {
        /// <summary>
        /// Instance of ServicesManager, the most recently awoken one
        /// </summary>
        public static ServicesManager Instance { get; private set; }

        /// <summary>
        /// Score service
        /// </summary>
        public ScoreManager ScoreManager => GetComponent<ScoreManager>();

        /// <summary>
        /// Character service
        /// </summary>
        public CharacterManager CharacterManager => GetComponent<CharacterManager>();

        /// <summary>
        /// Sound service
        /// </summary>
        public SoundManager SoundManager => GetComponent<SoundManager>();

        /// <summary>
        /// Share service
        /// </summary>
        public ShareManager ShareManager => GetComponent<ShareManager>();

        private void Awake()
        {
            Instance = this;
        }
    }
}
