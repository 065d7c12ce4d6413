/*
 * Activates Google Play Games as Unity's social platform, signs the player in, then opens a
 * leaderboard or reports scores to it. Call Init first, because score posting is silently skipped
 * until sign-in succeeds.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class PlayGameServiceManager : MonoBehaviour {

    static Action<bool> rq;

    public void Init(bool _isShowLeaderBoard = false)
    {
        PlayGamesClientConfiguration con = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(con);
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate routes Social calls to Play Games, so it must come before Authenticate.
        PlayGamesPlatform.Activate();

        Social.localUser.Authenticate(success =>
        {
            Debug.LogError("Authentication "+ success);
            if (success)
            {
                // The leaderboard opens only after a successful sign-in; a failed sign-in shows
                // nothing.
                if (_isShowLeaderBoard)
                {
                    ShowLeaderBoard();
                }
            }
        });
    }
    public bool IsAuthenticated()
    {
        return Social.localUser.authenticated;
    }

    public void ShowLeaderBoard()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI("YOUR_LEADERBOARD_ID");
    }
    
    public void PostScoreToLeaderboard(long _score)
    {
        if (IsAuthenticated() == true)
        {
            // The result is only logged; a failed post is not retried.
            Social.ReportScore(_score, "YOUR_LEADERBOARD_ID", (bool success) =>
            {
                Debug.LogError("Post score " + success);
            });
        }
    }
}
