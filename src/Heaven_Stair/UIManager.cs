namespace Heaven_Stair
{
    public class UIManager
    {
        /// <summary>
        /// Raised with true when the top UI moves down, false when it moves back.
        /// </summary>
        public static event System.Action<bool> MoveDown;
    }
}
