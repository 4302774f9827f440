using System.IO;
using UnityEngine;

namespace BeltezaGames
{
    /// <summary>
    /// Sharing of the game's screenshot
    /// </summary>
    public class ShareManager : MonoBehaviour
    {
        /// <summary>
        /// The screenshot file, in the data folder
        /// </summary>
        public string ScreenshotFilePath => Path.Combine(Application.persistentDataPath, "screenshot.png");
    }
}
