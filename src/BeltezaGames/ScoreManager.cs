using UnityEngine;

namespace BeltezaGames
{
    /// <summary>
    /// Keeps the score of the current game
    /// </summary>
    public class ScoreManager : MonoBehaviour
    {
        /// <summary>
        /// Score of the current game
        /// </summary>
        public int Score { get; set; }

        /// <summary>
        /// Sets the score back to 0
        /// </summary>
        public void Reset()
        {
            Score = 0;
        }
    }
}
