namespace PixelEngine
{
    public enum EAppStore
    {
        PSM,
        Ouya
    }

    /// <summary>
    /// The store the game is sold through and what it allows.
    /// </summary>
    public static class AppStore
    {
        public static EAppStore StoreType { get; set; }
        public static string AppID { get; set; }
        public static string UpsellAppID { get; set; }

        /// <summary>
        /// Updated each frame while set.
        /// </summary>
        public static PixLeaderboard Leaderboard { get; set; }

        /// <summary>
        /// The PSM store lets a game open the browser.
        /// </summary>
        public static bool CanOpenURLs
        {
            get { return StoreType == EAppStore.PSM; }
        }
    }

    public abstract class PixLeaderboard
    {
        public abstract void Update(float secondsElapsed);
    }
}
