namespace LightDev.Pool
{
    public class PoolsManager
    {
        /// <summary>
        /// Set by the pools; invoked to destroy them all.
        /// </summary>
        public static System.Action Destroy;
    }
}
