using UnityEngine;

namespace BeltezaGames
{
    /// <summary>
    /// The characters to choose from and the chosen one
    /// </summary>
    public class CharacterManager : MonoBehaviour
    {
        /// <summary>
        /// Character objects, each with a CharacterInfo
        /// </summary>
        public GameObject[] characters;

        /// <summary>
        /// Index of the selected character in characters
        /// </summary>
        public int SelectedIndex { get; set; }
    }
}
