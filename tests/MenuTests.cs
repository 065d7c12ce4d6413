using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Menus and services: pause, quit, music, rate, share, leaderboard, privacy, interstitial on return, remote config.
public class MenuTests
{
    [Fact]
    public void PauseOpensAndClosesByItsButtonOrTheBackKey()
    {
        GameManager _game = Play.Start();
        Transform _best = _game.uiManager.scorePanel.Find("HightScore");

        Assert.Contains("panels pause", Player.Do("tap pause"));
        // The best score at the top is hidden while the pause panel is open.
        Assert.False(Play.Active(_best));
        Assert.Contains("panels none", Player.Do("tap pause"));
        Assert.True(Play.Active(_best));
        Player.Do("tap pause");
        // The back key closes pause as its button does and clears the paused flag.
        Assert.Contains("panels none", Player.Do("escape"));
        Assert.False(_game.controllerManager.isPauseClicked);
    }

    [Fact]
    public void QuitPopupOpensWithAnInterstitialClosesAgainAndYesEndsTheProgram()
    {
        GameManager _game = Play.Start();

        // The back key opens the quit popup, and an interstitial is shown with it.
        string _shown = Player.Do("escape");
        Assert.Contains("panels quit popup", _shown);
        Assert.Contains("host: interstitial shown", _shown);
        Assert.Contains("panels none", Player.Do("escape"));
        Assert.Contains("panels quit popup", Player.Do("tap quit"));
        Player.Do("tap quit-yes");
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void MusicButtonTurnsMusicAndSoundOffAndOnAndTheChoiceHoldsNextRun()
    {
        // GetTempFileName creates the file, so it is deleted to start with no saved settings at
        // that path.
        string _prefs = Path.GetTempFileName();
        File.Delete(_prefs);
        GameManager _game = Play.Start(null, null, "", 0, _prefs);
        Image _button = _game.uiManager.musicButton.GetComponent<Image>();

        Player.Do("tap music");
        Assert.Equal("music_off", _button.sprite.name);
        Assert.Equal(0, PlayerPrefs.GetInt(ConstantKey.MUSIC_STATUS, 1));
        Assert.Equal(0, PlayerPrefs.GetInt(ConstantKey.SOUND_STATUS, 1));
        // Off sets the master volume to -80.
        Assert.True(_game.soundManager.myAudioMixer.GetFloat("MasterVolume", out float _volume) && _volume == -80);

        // Starting again on the same file stands for the next run.
        _game = Play.Start(null, null, "", 0, _prefs);
        Assert.Equal("music_off", _game.uiManager.musicButton.GetComponent<Image>().sprite.name);
        Player.Do("tap music");
        Assert.Equal("music_on", _game.uiManager.musicButton.GetComponent<Image>().sprite.name);
        Assert.Equal(1, PlayerPrefs.GetInt(ConstantKey.MUSIC_STATUS));
        // On sets the master volume to 10.
        Assert.True(_game.soundManager.myAudioMixer.GetFloat("MasterVolume", out _volume) && _volume == 10);
        File.Delete(_prefs);
    }

    [Theory]
    [InlineData("tap star 5", true)]
    [InlineData("tap star 0", false)]
    [InlineData("tap not-now", false)]
    public void RatePopupStarsSaveTheRatingAndOpenTheStoreWhileZeroOrNotNowJustClose(string _answer, bool _opensStore)
    {
        GameManager _game = Play.Start();
        // The store address comes from the remote config fetch, so the popup waits for it.
        Assert.True(Play.Until(() => PlayerPrefs.GetString(ConstantKey.APP_URL) != string.Empty));
        _game.uiManager.ShowRatePopup();
        Assert.Contains("rate popup", Player.Do("wait 1"));

        string _shown = Player.Do(_answer);

        Assert.False(_game.uiManager.ratePopup.activeSelf);
        // Any star count, 0 included, saves the rating; only not-now leaves it unset.
        Assert.Equal(_answer != "tap not-now", PlayerPrefs.GetInt(ConstantKey.user_rated) == 1);
        Assert.Equal(_opensStore, _shown.Contains("host: open https://play.google.com/store/apps/details?id=com.ralveza.blockpuzzle.jewels.crush"));
    }

    [Fact]
    public void ShareSendsAnIntentWithTheBestScoreAndTheAppAddressInItsText()
    {
        Play.Start(null, null, "", 0, null, true, (ConstantKey.HIGH_SCORE, 321));
        // The share text is built from the fetched share body, so the fetch must land first.
        Assert.True(Play.Until(() => PlayerPrefs.GetString(ConstantKey.SHARE_BODY) != string.Empty));

        string _shown = Player.Do("tap share");

        Assert.Contains("host: startActivity android.content.Intent [setAction=android.content.Intent.ACTION_SEND] [setType=text/plain]", _shown);
        Assert.Contains("[android.content.Intent.EXTRA_SUBJECT=Come to play Block Puzzle Jewel, My best score: 321, Can you beat me? ]", _shown);
        Assert.Contains("[android.content.Intent.EXTRA_TEXT=Come to play Block Puzzle Jewel, My best score: 321, Can you beat me? https://play.google.com/store/apps/details?id=com.ralveza.blockpuzzle.jewels.crush]", _shown);
    }

    [Fact]
    public void LeaderboardSignsInWhenNeededThenShowsTheBestPostedScore()
    {
        GameManager _game = Play.Start();
        Assert.False(_game.gameServiceManager.IsAuthenticated());

        // The first tap signs in before showing the board, and the best posted so far is 0.
        Assert.Contains("host: leaderboard YOUR_LEADERBOARD_ID best 0", Player.Do("tap leaderboard"));
        Assert.True(_game.gameServiceManager.IsAuthenticated());
        _game.gameServiceManager.PostScoreToLeaderboard(42);
        Assert.Contains("host: leaderboard YOUR_LEADERBOARD_ID best 42", Player.Do("tap leaderboard"));
    }

    [Fact]
    public void PrivacyOpensItsAddress()
    {
        Play.Start();
        Assert.Contains("host: open https://privacy.example/privacy-policy", Player.Do("tap privacy"));
    }

    [Fact]
    public void ReturningToTheGameShowsAnInterstitialButNotAfterRatingAndReturnsAHeldBlock()
    {
        GameManager _game = Play.Start();
        Assert.Contains("host: interstitial shown", Player.Do("focus"));
        // After the rate button sends the player out, coming back shows no interstitial.
        Player.Do("tap rate");
        Assert.DoesNotContain("interstitial", Player.Do("focus"));

        _game.controllerManager.OnBeginTouch_Select_Block(0);
        // A pointer held on the board for half a second keeps the block picked up.
        Input.mousePosition = new Vector3(540, 1400, 0);
        Host.Run(0.5f);
        Assert.True(Play.Dock(0).isPicked);
        // Losing and regaining focus mid-drag must drop the block back on its dock anchor and end
        // the touch.
        Player.Do("focus");

        Assert.True(Play.Dock(0).isOnDock);
        Assert.False(Play.Dock(0).isPicked);
        Assert.Equal((Vector2)_game.spawnManager.bottomAnchorObjects[0].position, (Vector2)Play.Dock(0).transform.position);
        Assert.False(_game.controllerManager._isOnBeginTouched);
    }

    [Fact]
    public void RemoteConfigDefaultsComeFromResourcesAndTheFetchSavesThem()
    {
        Play.Start();

        Assert.True(Play.Until(() => PlayerPrefs.GetInt(ConstantKey.RATE_POUP_INTERVAL_TIME) == 300));
        Assert.Equal(2, PlayerPrefs.GetInt(ConstantKey.VIDEO_INTERVAL_TIME));
        Assert.StartsWith("https://play.google.com/", PlayerPrefs.GetString(ConstantKey.APP_URL));
        Assert.Equal("Let's play Block Puzzle Jewel amazing game", PlayerPrefs.GetString(ConstantKey.SHARE_SUBJECT));
        Assert.Contains("|", PlayerPrefs.GetString(ConstantKey.SHARE_BODY));
        // The saved block and loop configs match the Resources text assets.
        Assert.Equal(Resources.Load<TextAsset>("Configs/BlockConfig").text, PlayerPrefs.GetString(ConstantKey.BLOCK_CONFIG));
        Assert.Equal(Resources.Load<TextAsset>("Configs/LoopConfig").text, PlayerPrefs.GetString(ConstantKey.LOOP_CONFIG));
    }
}
