// Stand-in for Google Play Games: the platform signs in through Social's local player; the leaderboard screen is reported to the host with the best score kept for it.
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }
        public static PlayGamesPlatform Instance { get; private set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate() => Instance;

        public void ShowLeaderboardUI(string leaderboardId) =>
            Host.Report("leaderboard " + leaderboardId + " best " + Social.bestScores.GetValueOrDefault(leaderboardId));
    }
}
