using System.Linq;
using UnityEngine;
using Xunit;

// The end of a game: game over, continue by watching a video, restart, and the first-run tutorial.
public class EndTests
{
    [Fact]
    public void TheTutorialShowsOnlyTheMiddleBlockAndPassesWhenTheRowIsFilled()
    {
        // With the tutorial not yet passed, the first run shows the tutorial board instead of a
        // saved game.
        GameManager _game = Play.Start(_tutorialPassed: false);
        string _tutorial = Play.Rows();
        Assert.True(_game.isTutorial);
        // The gap is at y = 3 (fifth line from the top), cells x = 2..4, so one block in the
        // middle slot can fill the row.
        Assert.Equal("......../......../......../......../23...456/......../......../........", _tutorial);
        // Only the middle slot (1) is shown during the tutorial.
        Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(_i => Play.Dock(_i).gameObject.activeSelf));
        Assert.True(Play.Active(_game.uiManager.handTut));

        // Dropping on the wrong row (y = 5) leaves the block on the dock and the tutorial
        // unpassed.
        Player.Do("drag 1 2 5");
        Assert.True(_game.isTutorial);
        Assert.True(Play.Dock(1).gameObject.activeSelf && Play.Dock(1).isOnDock);
        Assert.Equal(0, PlayerPrefs.GetInt(ConstantKey.TUTORIAL_01_PASSED));

        // Dropping at (2, 3) fills the row, and the pass is saved at once.
        Player.Do("drag 1 2 3");
        Assert.Equal(1, PlayerPrefs.GetInt(ConstantKey.TUTORIAL_01_PASSED));
        Player.Do("wait 2");

        Assert.False(_game.isTutorial);
        Assert.Equal(Play.Empty, Play.Rows());
        Assert.All(Enumerable.Range(0, 3).Select(Play.Dock), _b => Assert.True(_b.gameObject.activeSelf));
        // Clearing the tutorial row gives no score.
        Assert.Equal("0", _game.uiManager.score.text);
    }


    [Theory]
    [InlineData(false, "")]
    [InlineData(true, "escape")]
    [InlineData(true, "tap no-video")]
    public void WhenNoDockedBlockFitsTheGameEndsWithTheGameOverPanelAndTheScorePosted(bool _videoDue, string _declineVideo)
    {
        // Checker leaves no two empty cells side by side, so no 11 in the dock fits. An interval
        // of 2 makes the video offer due; 0 skips it. The best of 60 stays above the score of 50.
        GameManager _game = Play.Start(Play.Checker, "11,11,11", "", 50, null, true,
            (ConstantKey.num_play_Analystic, 3), (ConstantKey.CURRENT_VIDEO_INTERVAL_TIME, _videoDue ? 2 : 0), (ConstantKey.HIGH_SCORE, 60));
        string _seen = Player.Do("wait 4");
        Assert.Equal(_videoDue, Play.Active(_game.uiManager.videoPanelTrans));
        // The offer can be declined by the back key or the no-video button, with the same result.
        if (_videoDue) _seen += Player.Do(_declineVideo);

        _seen += Player.Do("wait 1");

        Transform _main = _game.uiManager.gameOverPanel.Find("Main_Panel");
        Assert.True(Play.Active(_game.uiManager.gameOverPanel));
        Assert.Equal("Best Score", _main.Find("BestScoreTitle").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("50", _game.uiManager.gameOver_Score.text);
        Assert.Equal(0f, _game.gridManager.GetLowestGridObj(new Vector2(3, 3)).GetComponent<SpriteRenderer>().color.a);
        // The host log collects every step, so the interstitial and the analytics post can be seen
        // once the game is over.
        Assert.Contains("host: interstitial shown", _seen);
        Assert.Contains("host: analytics play_info score=50", _seen);
        Assert.False(_game.uiManager._isShowVideoPanel);
        // The saved board is cleared, so the next start begins a new game.
        Assert.Equal(string.Empty, PlayerPrefs.GetString(ConstantKey.CURRENT_GAME_GRID));
        Assert.Contains("leaderboard YOUR_LEADERBOARD_ID best 50", Player.Do("tap leaderboard"));
    }

    [Fact]
    public void AfterANewBestAndLongPlayTheGameOverSaysNewBestScoreAndAsksForARating()
    {
        GameManager _game = Play.Start(Play.Checker, "1,11,11", "", 0, null, true, (ConstantKey.CURRENT_VIDEO_INTERVAL_TIME, 0));
        // The rate interval is set only after the remote fetch has written 300, since the fetch
        // would otherwise overwrite it.
        Assert.True(Play.Until(() => PlayerPrefs.GetInt(ConstantKey.RATE_POUP_INTERVAL_TIME) == 300));
        PlayerPrefs.SetInt(ConstantKey.RATE_POUP_INTERVAL_TIME, 2);
        Player.Do("wait 2");

        // On Checker, (0, 0) is empty, so the single block scores past the default best of 0.
        Player.Do("drag 0 0 0");
        Player.Do("wait 2");

        Assert.True(Play.Active(_game.uiManager.gameOverPanel));
        Assert.Equal("New Best Score", _game.uiManager.gameOverPanel.Find("Main_Panel").Find("BestScoreTitle").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(_game.uiManager.ratePopup.activeSelf);
    }

    [Fact]
    public void WatchingTheVideoRestoresTheBoardBeforeTheLastSetWithThreeSinglesAndTheScore()
    {
        // From here on every spawned set is three 11s, so only the video can bring singles back.
        // This is static, so it is reset in finally, or later tests would inherit it.
        SpawnManager.loop_StaticConfigString = "{\"BlockGroup\":[\"11\"],\"Loop\":[{\"Start\":1,\"End\":1000,\"Repeat\":0,\"Left\":\"0\",\"Mid\":\"0\",\"Right\":\"0\"}]}";
        try
        {
            GameManager _game = Play.Start(Play.Checker, "1,1,1", "", 0);
            Player.Do("drag 0 0 0");
            Player.Do("drag 1 1 1");
            Player.Do("drag 2 2 2");
            // Taken after the three singles land, before the next set is docked.
            string _beforeSet = Play.Rows();
            Assert.Equal(new[] { 11, 11, 11 }, Enumerable.Range(0, 3).Select(_i => Play.Dock(_i).blockId));
            Player.Do("wait 2");
            Assert.True(Play.Active(_game.uiManager.videoPanelTrans));
            // A board with no move is greyed out behind the video offer.
            Assert.Same(_game.gridManager.gray_block_sprite, _game.gridManager.gridMidTrans.GetChild(0).GetComponent<SpriteRenderer>().sprite);

            Player.Do("tap video");

            Assert.Equal(_beforeSet, Play.Rows());
            Assert.Equal(new[] { 1, 1, 1 }, Enumerable.Range(0, 3).Select(_i => Play.Dock(_i).blockId));
            Assert.All(Enumerable.Range(0, 3).Select(Play.Dock), _b => Assert.True(_b.gameObject.activeSelf));
            // Three singles gave 9 here, and one more at (4, 0) gives 12, so each adds 3.
            Assert.Equal("9", _game.uiManager.score.text);
            Assert.Equal(GameManager.GameState.Playing, _game.gameState);
            Assert.False(Play.Active(_game.uiManager.videoPanelTrans));
            Assert.False(_game.admobManager.IsVideoRewardLoaded());
            Player.Do("drag 0 4 0");
            Assert.Equal(12, _game.scoreManager.Score);
        }
        finally
        {
            SpawnManager.loop_StaticConfigString = string.Empty;
        }
    }

    [Theory]
    [InlineData("tap pause", "tap restart")]
    [InlineData("wait 3", "tap gameover-restart")]
    public void RestartGivesAnEmptyBoardScoreZeroAndThreeNewBlocksAndKeepsTheBest(string _open, string _restart)
    {
        // The best of 80 is above the score of 50, so a restart must keep 80 rather than the last
        // score.
        GameManager _game = Play.Start(Play.Checker, "11,11,11", "", 50, null, true, (ConstantKey.CURRENT_VIDEO_INTERVAL_TIME, 0), (ConstantKey.HIGH_SCORE, 80));
        Player.Do(_open);

        Player.Do(_restart);

        Assert.Equal(Play.Empty, Play.Rows());
        Assert.Equal("0", _game.uiManager.score.text);
        Assert.Equal("80", _game.uiManager.hightScoreOnTop.text);
        Assert.All(Enumerable.Range(0, 3).Select(Play.Dock), _b => Assert.True(_b.gameObject.activeSelf && _b.isOnDock));
        Assert.False(_game.controllerManager.isPauseClicked);
        Assert.False(Play.Active(_game.uiManager.gameOverPanel));
        Assert.Equal(GameManager.GameState.Playing, _game.gameState);
    }

    [Fact]
    public void CheckAvailbleSlotEndsTheGameOnlyWhenNoUnusedDockedBlockFits()
    {
        GameManager _game = Play.Start(Play.Checker, "11,1,11");

        _game.CheckAvailbleSlot();
        Assert.Equal(GameManager.GameState.Playing, _game.gameState);
        // A docked block that cannot fit is dimmed to alpha 0.3, but the game goes on while
        // another docked block fits.
        Assert.Equal(0.3f, Play.Dock(0).GetBlockElements()[0].GetComponent<SpriteRenderer>().color.a);

        // A hidden slot counts as used, so only the two 11s are left and neither fits.
        Play.Dock(1).gameObject.SetActive(false);
        _game.CheckAvailbleSlot();
        Assert.Equal(GameManager.GameState.EndGame, _game.gameState);
    }

    [Fact]
    public void TheVideoIsOfferedOnlyEveryVideoIntervalGamesAndAskedForAgainAfterAFailedLoad()
    {
        GameManager _game = Play.Start();
        PlayerPrefs.SetInt(ConstantKey.CURRENT_VIDEO_INTERVAL_TIME, 1);
        Assert.False(_game.admobManager.IsVideoRewardLoaded());

        Player.Do("tap restart");
        Assert.True(_game.admobManager.IsVideoRewardLoaded());

        // The next load fails, so the video shown now is not followed by a loaded one.
        GoogleMobileAds.Api.Ad.failingLoads = 1;
        _game.admobManager.ShowVideoReward();
        Assert.False(_game.admobManager.IsVideoRewardLoaded());

        // Raising the interval makes the video offered again and loaded anew.
        PlayerPrefs.SetInt(ConstantKey.CURRENT_VIDEO_INTERVAL_TIME, 2);
        Assert.True(_game.admobManager.IsVideoRewardLoaded());
    }
}
