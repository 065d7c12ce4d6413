using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Startup with no saved game.
/// </summary>
public class StartTests
{
    [Fact]
    public void StartLoadsConfigAdsAndAnalyticsAndDocksThreeBlocksOnAnEmptyBoard()
    {
        GameManager _game = Play.Start();

        Assert.Equal(GameManager.GameState.Playing, _game.gameState);
        Assert.Equal(Play.Empty, Play.Rows());
        Assert.Equal(3, _game.spawnManager.GetBottomBlocksCount());
        Assert.All(Enumerable.Range(0, 3).Select(Play.Dock), _b => Assert.True(_b.gameObject.activeSelf && _b.isOnDock));
        Assert.Equal("0", _game.uiManager.score.text);
        Assert.True(_game.admobManager.interstitial.IsLoaded());
        Assert.Contains("analytics login", Host.reports);
        Assert.NotEmpty(_game.spawnManager.blockConfig_Data);
        // Any exception raised during startup is collected by the host and fails the test here.
        Assert.Empty(Host.exceptions);
    }
}
