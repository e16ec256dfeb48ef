// Stand-in for Steamworks.NET's SteamUserStats: keeps the stats and achievements set, and what
// StoreStats stored, for the host's show and the tests.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
        static readonly HashSet<string> achievements = new HashSet<string>();
        static Dictionary<string, int> storedStats = new Dictionary<string, int>();
        static HashSet<string> storedAchievements = new HashSet<string>();

        public static IReadOnlyDictionary<string, int> Stats => stats;
        public static IReadOnlyCollection<string> Achievements => achievements;
        public static IReadOnlyDictionary<string, int> StoredStats => storedStats;
        public static IReadOnlyCollection<string> StoredAchievements => storedAchievements;
        public static int StoreCount { get; private set; }

        /// <summary>
        /// Any name succeeds here; Steamworks returns false for a stat not defined for the app or
        /// before the user's stats are received.
        /// </summary>
        public static bool SetStat(string name, int data) { stats[name] = data; return true; }
        public static bool SetAchievement(string name) { achievements.Add(name); return true; }

        public static bool StoreStats()
        {
            storedStats = new Dictionary<string, int>(stats);
            storedAchievements = new HashSet<string>(achievements);
            StoreCount++;
            return true;
        }
    }
}
