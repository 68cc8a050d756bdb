// Stand-in for Steamworks.NET (SteamUserStats, SteamUtils) and its SteamManager sample: the Steam client is not running here, so nothing is initialised and calls answer false.
namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool SetAchievement(string pchName) => false;

        public static bool StoreStats() => false;

        public static bool ResetAllStats(bool bAchievementsToo) => false;
    }

    public static class SteamUtils
    {
        public static bool IsSteamRunningOnSteamDeck() => false;
    }
}
