/*
 * Runs one game session in Unity: it boots the services, loads config and tutorial data, starts
 * play and handles dropping blocks, scoring, hints, game over and restarts. Awake fixes the camera
 * size, then Start launches the FakeLoading coroutine, which calls the setup methods in a fixed
 * order behind a loading screen. During play, gameState is the main shared switch. FixedUpdate and
 * DropBlock share a hint timer that drives CheckAvailbleSlot, which can start GameOver. GameOver
 * sets EndGame, and Update then reacts by offering a rewarded-video continue or by ending the run.
 * Settings, saved grid data and counters are kept in PlayerPrefs, where the other managers read
 * and write them.
 */
using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using System.Threading.Tasks;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference, assigned in Awake. Other code reaches the managers through it, as Start
    /// does with instance.gameServiceManager.
    /// </summary>
    public static GameManager instance;
    #region MANAGERS
    [Header("MANAGERS")]
    public GridManager gridManager;
    public ObjectPool objectPool;
    public SpawnManager spawnManager;
    public ControllerManager controllerManager;
    public UIManager uiManager;
    public SoundManager soundManager;
    public AdmobManager admobManager;
    public ScoreManager scoreManager;
    public PlayGameServiceManager gameServiceManager;
    #endregion

    [HideInInspector] public bool isTutorial;
    public GameObject score_TextObj;

    public int currentTutnum;

    #region INFO
    /// <summary>
    /// Seconds spent in the Playing state, summed in Update. GameOver checks it against the
    /// rate-popup interval and then resets it, and it is also sent in the play_info analytics
    /// event.
    /// </summary>
    private float _gameTime;
    #endregion

    #region CAMERA
    [Space(20)]
    public Camera mainCam;
    float _cameraSize;
    #endregion


    /// <summary>
    /// Set once a placement suggestion is on screen. CheckAvailbleSlot shows no further suggestion
    /// while it is true, and HideGhost clears it.
    /// </summary>
    private bool _isHelpShown = false;
    private float _helpTimeCount = 0;

    [SerializeField]
    public GameState gameState = GameState.Start;

    public enum GameState
    {
        Start,
        Playing,
        Pause,
        EndGame
    }

    public enum ScreenStates
    {
        AdOpening,
        Normal
    }

    /// <summary>
    /// While this is AdOpening, OnApplicationFocus shows no interstitial when the app regains
    /// focus.
    /// </summary>
    public ScreenStates screenState = ScreenStates.Normal;

    public float textEffectTime = 3f;
    #region Check Available Slot
    public bool IsRightPos_PickedBlock
    {
        get { return isRightPos_pickedBlock; }
    }
    bool isRightPos_pickedBlock = false;
    /// <summary>
    /// Seconds since the last drop, or since the last hint check, counted in FixedUpdate. DropBlock
    /// resets it, so a hint check only runs after 3 seconds without a move.
    /// </summary>
    float _thingkingTime = 0;
    #endregion

    #region VIBERATE
    [Space(20)]
    [Header("VIBERATE")]
    public int viberateTime = 50;
    #endregion
    #region UNITY CALLBACK

    void Awake()
    {
        instance = this;

        Application.targetFrameRate = 60; // For high refresh rate device

        PlayerPrefs.SetInt(ConstantKey.TUTORIAL_03_PASSED, 1);
        PlayerPrefs.SetInt(ConstantKey.TUTORIAL_02_PASSED, 1);
        PlayerPrefs.Save();
        // The orthographic size follows the aspect ratio so the board fits the width. For
        // 1080x1920 the aspect is 0.5625, giving 36 * 0.5625 * 0.5 = 10.125. For a narrower
        // 1080x2400 screen the aspect is 0.45, which is below 0.47, so the larger factor gives 52
        // * 0.45 * 0.5 = 11.7.
        float _deltaSizeCam = (float)Screen.width / (float)Screen.height;
        Debug.LogError("_deltaSizeCam: " + _deltaSizeCam);
        _cameraSize = 36 * _deltaSizeCam * 0.5f;
        if (_deltaSizeCam < 0.47)
        {
            _cameraSize = 52 * _deltaSizeCam * 0.5f;
        }
        mainCam.orthographicSize = _cameraSize;
    }
    void Start()
    {
        // Game services are signed in here without user interaction, and only once the player has
        // started at least 3 games, counted by InitGame.
        if (!instance.gameServiceManager.IsAuthenticated() && PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0) >= 3)
        {
            instance.gameServiceManager.Init(false);
        }
        StartCoroutine(FakeLoading());
    }
    /// <summary>
    /// The setup calls run in a fixed order. Ads, config defaults and Firebase start while the
    /// 2-second loading effect plays. LoadTutorial writes its grid data to PlayerPrefs before the
    /// spawn and grid setup runs, and InitGame sets the Playing state before spawnManager.Init and
    /// uiManager.Init are called.
    /// </summary>
    IEnumerator FakeLoading()
    {
        uiManager.LoadingEffect(2);
        AdsInit();
        // InitConfig runs before FireBaseInit, so the Remote Config defaults and the local block
        // and loop configs exist before any fetch result can replace them.
        InitConfig();
        FireBaseInit();
        yield return new WaitForSeconds(2);

        uiManager.HideTitle();
        yield return new WaitForSeconds(0.5f);
        LoadTutorial();
        spawnManager.ConfigRule();
        spawnManager.GenBlockToPool();
        InitGame();
        yield return new WaitForSeconds(0.2f);
        spawnManager.Init();
        uiManager.Init();
        soundManager.StartSound();

    }
    void InitGame()
    {
        //Analystic play_num
        PlayerPrefs.SetInt(ConstantKey.num_play_Analystic, PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0) + 1);
        PlayerPrefs.Save();

        scoreManager.isHadHighScore = false;

        // Multi-touch is turned off so that only one finger can drag a block.
        Input.multiTouchEnabled = false;
        gridManager.Init();

        UpdateScore();

        uiManager.Update_HighScore(scoreManager.High_Score);

        gameState = GameState.Playing;
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
    }
    void FireBaseInit()
    {
        // The continuation is scheduled on the current synchronization context, so FetchData runs
        // on Unity's main thread, where PlayerPrefs and other Unity calls are allowed.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                FetchData();
            }
            else
            {
                Debug.LogError(System.String.Format("Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }
    public void FetchData()
    {
        Debug.Log("Fetching data...");
        // A cache expiration of TimeSpan.Zero asks for fresh values on every launch instead of
        // cached ones. The server may still throttle the request, which FetchComplete logs.
        System.Threading.Tasks.Task fetchTask = FirebaseRemoteConfig.FetchAsync(
            TimeSpan.Zero);
        fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
    }
    void InitConfig()
    {
        Dictionary<string, object> defaults = new Dictionary<string, object>();
        defaults.Add(ConstantKey.APP_URL, "https://play.google.com/store/apps/details?id=com.ralveza.blockpuzzle.jewels.crush");
        defaults.Add(ConstantKey.SHARE_SUBJECT, "Let's play Block Puzzle Jewel amazing game");
        defaults.Add(ConstantKey.SHARE_BODY, "Come to play Block Puzzle Jewel, My best score: |, Can you beat me? ");

        defaults.Add(ConstantKey.VIDEO_INTERVAL_TIME, "2");
        defaults.Add(ConstantKey.RATE_POUP_INTERVAL_TIME, "300");
        // The block and loop rules are read from Resources and stored in PlayerPrefs right away.
        // If a fetch fails, these local copies stay in use, and a successful fetch overwrites them
        // in FetchComplete.
        string _blockRuleStr = ((TextAsset)Resources.Load("Configs/BlockConfig")).ToString();
        PlayerPrefs.SetString(ConstantKey.BLOCK_CONFIG, _blockRuleStr);
        defaults.Add(ConstantKey.BLOCK_CONFIG, _blockRuleStr);

        string _loopRuleStr = ((TextAsset)Resources.Load("Configs/LoopConfig")).ToString();
        PlayerPrefs.SetString(ConstantKey.LOOP_CONFIG, _loopRuleStr);
        defaults.Add(ConstantKey.LOOP_CONFIG, _loopRuleStr);

        PlayerPrefs.Save();
        FirebaseRemoteConfig.SetDefaults(defaults);
    }
    /// <summary>
    /// The task state is only logged. Values are applied only when LastFetchStatus is Success: the
    /// fetched config is activated and each key is copied into PlayerPrefs.
    /// </summary>
    void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                FirebaseRemoteConfig.ActivateFetched();
                Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
                           info.FetchTime));
                PlayerPrefs.SetString(ConstantKey.APP_URL, FirebaseRemoteConfig.GetValue(ConstantKey.APP_URL).StringValue);
                PlayerPrefs.SetString(ConstantKey.SHARE_BODY, FirebaseRemoteConfig.GetValue(ConstantKey.SHARE_BODY).StringValue);
                PlayerPrefs.SetString(ConstantKey.SHARE_SUBJECT, FirebaseRemoteConfig.GetValue(ConstantKey.SHARE_SUBJECT).StringValue);
                PlayerPrefs.SetString(ConstantKey.BLOCK_CONFIG, FirebaseRemoteConfig.GetValue(ConstantKey.BLOCK_CONFIG).StringValue);
                PlayerPrefs.SetString(ConstantKey.LOOP_CONFIG, FirebaseRemoteConfig.GetValue(ConstantKey.LOOP_CONFIG).StringValue);
                // int.Parse needs the remote interval values to be plain integers, such as the
                // default "2" and "300".
                PlayerPrefs.SetInt(ConstantKey.VIDEO_INTERVAL_TIME, int.Parse(FirebaseRemoteConfig.GetValue(ConstantKey.VIDEO_INTERVAL_TIME).StringValue));
                PlayerPrefs.SetInt(ConstantKey.RATE_POUP_INTERVAL_TIME, int.Parse(FirebaseRemoteConfig.GetValue(ConstantKey.RATE_POUP_INTERVAL_TIME).StringValue));
                PlayerPrefs.Save();
                Debug.Log("-------Fetched Config--------------");
                break;
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }

    void AdsInit()
    {
        //Admob Ads Init
        admobManager.Init();

        ShowBannerAds();
    }
    void FixedUpdate()
    {
        if (gameState == GameState.Playing)
        {
            _thingkingTime += Time.fixedDeltaTime;
            // Fires when the accumulated time first passes 3 seconds; at the default fixed step of
            // 0.02 s that is about 150 steps. The help check is skipped in the tutorial, but the
            // timer still resets.
            if (_thingkingTime > 3f)
            {
                _thingkingTime = 0;
                if (!isTutorial)
                    CheckAvailbleSlot(true);
            }
        }
    }
    void OnApplicationFocus(bool _hasFocus)
    {
        // An interstitial is shown on return only in normal play. It is suppressed at the Start
        // state and when focus was lost because of rating, sharing or a rewarded video.
        if (_hasFocus && screenState == ScreenStates.Normal && !(gameState == GameState.Start) && !controllerManager.rateOnClicked && !uiManager.watchVideoRewarded && !controllerManager.shareOnClicked)
        {
            ShowFullScreenAds("LostFocus");
        }
        // These flags are cleared after the ad check above. Each flag therefore blocks exactly one
        // return-to-focus ad.
        if (_hasFocus && controllerManager.rateOnClicked)
        {
            controllerManager.rateOnClicked = false;
        }
        if (_hasFocus && controllerManager.shareOnClicked)
        {
            controllerManager.shareOnClicked = false;
        }
        if (_hasFocus && uiManager.watchVideoRewarded)
        {
            uiManager.watchVideoRewarded = false;
        }


        // If focus changes while a drag has begun but not ended, the picked block is sent back so
        // it is not left hanging mid-drag. This check runs on both gaining and losing focus.
        if (controllerManager._isOnBeginTouched && !controllerManager._isOnEndTouched && controllerManager.GetPickedBlock() != null && controllerManager.GetPickedBlock().activeSelf)
        {
            controllerManager.ReturnBlock();
        }
    }
    /// <summary>
    /// Load tutorial data from Resources
    /// </summary>
    public void LoadTutorial()
    {
        isTutorial = false;
        int _isTutorialPassed = PlayerPrefs.GetInt(ConstantKey.TUTORIAL_01_PASSED, 0);
        string _dataText = string.Empty;
        // Only tutorial 1 is checked. When it has been passed, _dataText stays empty, Split
        // returns a single element, and the Length > 2 test keeps isTutorial false.
        if (_isTutorialPassed == 0)
        {
            FirebaseAnalytics.LogEvent(ConstantKey.FIRST_OPEN);
            _dataText = Resources.Load<TextAsset>("Tutorial_01").text;
            currentTutnum = 1;
        }

        // Tutorial data has the form grid|bottomBlocks|usedBottomBlocks. At least three parts are
        // needed before it is copied over the saved game state.
        string[] _tutData = _dataText.Split(new char[] { '|' });
        if (_tutData.Length > 2)
        {
            isTutorial = true;
            PlayerPrefs.SetString(ConstantKey.CURRENT_GAME_GRID, _tutData[0]);
            PlayerPrefs.SetString(ConstantKey.CURRENT_BOTTOM_BLOCK, _tutData[1]);
            PlayerPrefs.SetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, _tutData[2]);
            PlayerPrefs.Save();
        }
    }
    #endregion

    #region ADS
    /// <summary>
    /// Show FullScreen Ads
    /// </summary>
    /// <param name="_reason"></param>
    public bool ShowFullScreenAds(string _reason = "")
    {
        // Returns whether an interstitial was actually shown. When none is loaded, nothing happens
        // and the caller gets false.
        if (admobManager.interstitial.IsLoaded())
        {
            admobManager.ShowInterstitial(_reason);
            return true;
        }
        return false;
    }
    public void ShowBannerAds()
    {
        admobManager.ShowBanner();
    }
    #region SCORE
    /// <summary>
    /// Add bonus score to tocal score
    /// </summary>
    /// <param name="_bonusScore"></param>
    /// <param name="_pos"></param>
    public void AddScore(int _bonusScore, Vector3 _pos)
    {
        // A pooled "+N" label plays in two phases. Over 0.3 s it fades in, grows from 0.2 to full
        // scale and rises 1.5 units. Starting at 0.5 s it moves back to the start height, shrinks
        // to 0.7 and fades out. AutoHide deactivates it after 3 s.
        float _duration = 0.30f;
        GameObject _go = objectPool.GetTextUIObject("Text", score_TextObj.transform.parent);
        _go.transform.SetParent(score_TextObj.transform.parent);
        _go.transform.localScale = Vector3.one * 0.2f;
        _go.transform.position = new Vector3(_pos.x, _pos.y, 1);
        _go.GetComponent<Text>().text = "+" + _bonusScore.ToString();
        _go.GetComponent<AutoHide>().AutoHideAfter(3f);
        _go.SetActive(true);
        // Stops tweens left on a reused pool object, so old animations do not fight the new ones.
        _go.transform.DOKill(false);
        _go.GetComponent<Text>().DOFade(1, _duration);
        _go.transform.DOScale(Vector3.one, _duration);
        _go.transform.DOMoveY(_pos.y + 1.5f, _duration);
        float _delayHide = 0.5f;
        _go.transform.DOMoveY(_pos.y, _duration).SetDelay(_delayHide);
        _go.transform.DOScale(Vector3.one * 0.7f, _duration).SetDelay(_delayHide);
        _go.GetComponent<Text>().DOFade(0, _duration).SetDelay(_delayHide);
        scoreManager.Score += _bonusScore;
        UpdateScore();
    }
    /// <summary>
    /// Update score to UI
    /// </summary>
    public void UpdateScore()
    {
        uiManager.Update_Score(scoreManager.Score);
    }
    /// <summary>
    /// Builds a snapshot from GetGridValue, marks the block's cells that are on the grid as 1, and
    /// passes the CheckGrid result on this preview to ShowGhostAt. The live grid is not changed.
    /// This overload takes a sprite id.
    /// </summary>
    public void BlockOnRightPos(List<Vector2> _posArray, int _spriteId, bool _isCheckGrid = false)
    {

        int[][] _gridTempRects = new int[gridManager.column][];
        for (int _col = 0; _col < gridManager.column; _col++)
        {
            _gridTempRects[_col] = new int[gridManager.row];
            for (int _row = 0; _row < gridManager.column; _row++)
            {
                _gridTempRects[_col][_row] = gridManager.GetGridValue(_col, _row);
            }
        }

        foreach (Vector2 _pos in _posArray)
        {
            if (gridManager.VerifyPosOnGrid(_pos))
            {
                _gridTempRects[(int)_pos.x][(int)_pos.y] = 1;
            }
        }


        gridManager.grid_Highest_Manager.ShowGhostAt(_posArray, gridManager.CheckGrid(_gridTempRects), _spriteId, _isCheckGrid);
    }
    /// <summary>
    /// Same preview as the overload above, but it takes a Sprite and an alpha, which
    /// ShowSugestionForBlock uses for a faded hint.
    /// </summary>
    public void BlockOnRightPos(List<Vector2> _posArray, Sprite _sprite, bool _isCheckGrid = false, float _alphaIndex = 0)
    {

        int[][] _gridTempRects = new int[gridManager.column][];
        for (int _col = 0; _col < gridManager.column; _col++)
        {
            _gridTempRects[_col] = new int[gridManager.row];
            for (int _row = 0; _row < gridManager.column; _row++)
            {
                _gridTempRects[_col][_row] = gridManager.GetGridValue(_col, _row);
            }
        }

        foreach (Vector2 _pos in _posArray)
        {
            if (gridManager.VerifyPosOnGrid(_pos))
            {
                _gridTempRects[(int)_pos.x][(int)_pos.y] = 1;
            }
        }


        gridManager.grid_Highest_Manager.ShowGhostAt(_posArray, gridManager.CheckGrid(_gridTempRects), _sprite, _isCheckGrid, _alphaIndex);
    }
    #endregion
    #endregion

    public void ShowSugestionForBlock(List<Vector2> _slotAvailbleList, Sprite _sprite)
    {
        // The 0.7 alpha gives a translucent suggestion. _isHelpShown is set afterwards, so
        // CheckAvailbleSlot does not add another suggestion on top of this one.
        _isHelpShown = false;
        BlockOnRightPos(_slotAvailbleList, _sprite, false, 0.7f);
        _isHelpShown = true;
    }

    /// <summary>
    /// Resets the help flags along with hiding the ghost, so the next hint check may show a
    /// suggestion again.
    /// </summary>
    public void HideGhost()
    {
        _isHelpShown = false;
        _helpTimeCount = 0;
        isRightPos_pickedBlock = false;
        gridManager.grid_Highest_Manager.HideGhost();
    }
    public void SpawnBottomBlocks()
    {
        if (gameState == GameState.Playing)
            spawnManager.SpawnBottomBlocks();
    }
    /// <summary>
    /// Ranks bottom slots 0 to 2 by element count, largest first, using pairwise swaps. Lengths 2,
    /// 4 and 1 give the order [1, 0, 2]. Then each active block is tested against the grid: blocks
    /// that cannot be placed fade to 0.3 opacity, and the first block that can be placed may
    /// trigger one best-move suggestion.
    /// </summary>
    public void CheckAvailbleSlot(bool _isShowHelp = false)
    {
        int _unavaibleBlock = 0;
        int _availbleBlock = 0;
        List<int> _listBottomBlock = new List<int>();
        _listBottomBlock.Add(0);
        _listBottomBlock.Add(1);
        _listBottomBlock.Add(2);
        int _tempIndex = 0;
        for (int _min = 0; _min < _listBottomBlock.Count - 1; _min++)
        {
            for (int _remain = _min + 1; _remain < _listBottomBlock.Count; _remain++)
            {
                int _lenghtOfMin = spawnManager.PickBlockWithId(_listBottomBlock[_min]).GetComponent<Block>().localPosOfBlockElements.Length;
                Block _b = spawnManager.PickBlockWithId(_listBottomBlock[_remain]).GetComponent<Block>();
                if (_lenghtOfMin < _b.localPosOfBlockElements.Length)
                {
                    _tempIndex = _listBottomBlock[_remain];
                    _listBottomBlock[_remain] = _listBottomBlock[_min];
                    _listBottomBlock[_min] = _tempIndex;
                }
            }
        }
        for (int _i = 0; _i < _listBottomBlock.Count; _i++)
        {
            Block _bottomBlock = spawnManager.PickBlockWithId(_listBottomBlock[_i]).GetComponent<Block>();
            // Opacity is reset on every slot first, so a fade left from an earlier check does not
            // persist.
            _bottomBlock.ReduceBlockOpacity(1);
            if (_bottomBlock.gameObject.activeSelf)
            {
                _availbleBlock++;
                List<Vector2> _slotAvailbleList = new List<Vector2>();
                bool _isAvailbleBlock = gridManager.CheckAvailbleSlotForBlock(_bottomBlock, _slotAvailbleList);
                if (!_isAvailbleBlock)
                {
                    _bottomBlock.ReduceBlockOpacity(0.3f);
                    _unavaibleBlock++;
                }
                else
                {
                    _bottomBlock.ReduceBlockOpacity(1);
                    if (_isShowHelp && !_isHelpShown)
                    {
                        spawnManager.ShowBestSugestion();
                        _isHelpShown = true;
                    }
                }
            }
        }

        // The game ends when no active block can be placed, that is when the unplaceable count
        // reaches the active count. If no blocks are active, for example between spawns, this
        // check never ends the game.
        if (_unavaibleBlock >= _availbleBlock && _availbleBlock > 0 && gameState == GameState.Playing)
        {
            StartCoroutine(GameOver());
        }
    }
    /// <summary>
    /// Ignored outside Playing. Each entry in _posArray matches the block element at the same
    /// index, and (-1, -1) marks an element to skip. Grid values are set right away while the
    /// elements animate to their cells over 0.09 s, and the whole grid is saved once after the
    /// loop.
    /// </summary>
    public void DropBlock(List<Vector2> _posArray, int _spriteId, Block _bl)
    {
        if (gameState != GameState.Playing)
            return;
        controllerManager.countBlockDrop++;
        PlayerPrefs.SetInt(ConstantKey.COUNT_BL_DROPPED, controllerManager.countBlockDrop);
        PlayerPrefs.Save();
        soundManager.PlayDropBlockSound();
        // Resetting this timer delays the next automatic hint check by a full 3 seconds after each
        // move.
        _thingkingTime = 0;
        for (int _count = 0; _count < _posArray.Count; _count++)
        {
            if (_posArray[_count] != new Vector2(-1, -1))
            {
                Vector3 _moveToPos = new Vector3(gridManager.GetLowestGridObj(new Vector2(_posArray[_count].x, _posArray[_count].y)).transform.position.x, gridManager.GetLowestGridObj(new Vector2(_posArray[_count].x, _posArray[_count].y)).transform.position.y, 1);
                gridManager.SetGridValueAt((int)_posArray[_count].x, (int)_posArray[_count].y, _spriteId);
                _bl.GetBlockElements()[_count].transform.DOMove(_moveToPos, .09f);
            }
        }

        gridManager.SaveGrid();
    }
    #region CHECK FULLLINE
    /// <summary>
    /// Gives 3 points for each element whose Id is not (-1, -1), so a 4-cell block adds 12 to the
    /// score.
    /// </summary>
    public void AddCoinOfBLock(Block _block)
    {
        BlockElement[] _blElements = _block.GetBlockElements();
        int _blockScore = 0;
        for (int _i = 0; _i < _blElements.Length; _i++)
        {
            if (_blElements[_i].Id != new Vector2(-1, -1))
                _blockScore += 3;
        }
        scoreManager.Score += _blockScore;
        UpdateScore();
    }


    /// <summary>
    /// Clear screen + bottomblock reset game
    /// </summary>
    /// <param name="_delayTime"></param>
    public IEnumerator ResetGame(float _delayTime = 0, bool _isRevertHistory = false)
    {
        // gameState is set to Playing first because SpawnBottomBlocks does nothing in any other
        // state.
        yield return new WaitForSeconds(_delayTime);
        gameState = GameState.Playing;
        HideGhost();
        controllerManager.ClearListUsedBlockId();
        spawnManager.spawnCount = 0;
        controllerManager.countBlockDrop = 0;
        gridManager.ResetAllGrid();
        // A fresh restart clears the saved grid, the bottom blocks and the score, and moves the
        // video interval counter up by one (its default of 2 becomes 3). A history revert keeps
        // the bottom-block data and the score.
        if (!_isRevertHistory)
        {
            PlayerPrefs.SetInt(ConstantKey.CURRENT_VIDEO_INTERVAL_TIME, PlayerPrefs.GetInt(ConstantKey.CURRENT_VIDEO_INTERVAL_TIME, 2) + 1);
            gridManager.SaveGrid();
            //Clear bottome block
            spawnManager.ClearBottomBlock();
            scoreManager.Score = 0;
            scoreManager.isHadHighScore = false;
            controllerManager.isRestartGameOverClicked = false;
        }
        else
        {
            //Just hide bottom block, didn't clear bottom block data
            spawnManager.JustHideBottomBlocks();
        }
        //Hide Pause Panel
        uiManager.HidePausePanel();
        uiManager.ChangePauseStatus(false);
        uiManager.watchVideoRewarded = false;
        //Cap nhat
        uiManager.Update_Score(scoreManager.Score);
        uiManager.Update_HighScore(scoreManager.High_Score);
        gridManager.FadeColorRestart();
        uiManager.Init();
        // New bottom blocks are spawned only for a fresh non-tutorial game. A revert or a tutorial
        // reloads the saved grid and block data instead.
        if (!isTutorial && !_isRevertHistory)
        {
            Debug.LogError("SpawnBottomBlocks ResetGame");
            SpawnBottomBlocks();
        }
        if (_isRevertHistory || isTutorial)
        {
            gridManager.LoadData();
            spawnManager.Init();
        }
    }
    #endregion

    #region GAMEOVER
    void Update()
    {
        if (gameState == GameState.Playing)
        {
            _gameTime += Time.deltaTime;
        }
        // Runs once the end state is reached and the clear effects and spawning have finished.
        // Both branches switch to Start, so this block does not repeat on the next frame.
        if (gameState == GameState.EndGame && !gridManager.isClearEffect && !spawnManager.IsSpawning)
        {
            // When a rewarded video is ready, the continue offer is shown, and the final end steps
            // are left to DoNotContinue if the player declines.
            if (admobManager.IsVideoRewardLoaded())
            {
                StartCoroutine(uiManager.ShowVideoPanel());
                gameState = GameState.Start;
                return;
            }
            Debug.LogError("EndGame");
            uiManager.HideTopBar();
            StartCoroutine(gridManager.FadeColorEndGame());

            //Analystic high_score_Analystic
            if (scoreManager.isHadHighScore)
            {
                FirebaseAnalytics.LogEvent(ConstantKey.high_score_Analystic,
                    new Parameter(ConstantKey.high_score_Analystic, scoreManager.High_Score.ToString()),
                    new Parameter(ConstantKey.num_play_Analystic, PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0).ToString()),
                    new Parameter("blocks", controllerManager.countBlockDrop.ToString()));
            }
            //Leaderboard
            gameServiceManager.PostScoreToLeaderboard(scoreManager.Score);

            //Analystic play_info
            FirebaseAnalytics.LogEvent("play_info",
                new Parameter(ConstantKey.score_Analystic, scoreManager.Score),
                new Parameter(ConstantKey.num_play_Analystic, PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0)),
                new Parameter(ConstantKey.time_play_Analystic, _gameTime),
                new Parameter("blocks", controllerManager.countBlockDrop),
                new Parameter(ConstantKey.spawn_num_Analystic, spawnManager.spawnCount));

            gameState = GameState.Start;
        }

    }
    /// <summary>
    /// Ends the run after the player declines the continue video: it sends the same high-score,
    /// leaderboard and play_info reports as the no-video path in Update, then fades the grid.
    /// </summary>
    public void DoNotContinue()
    {
        uiManager.HideVideoPanel();

        //Analystic high_score_Analystic
        if (scoreManager.isHadHighScore)
        {
            FirebaseAnalytics.LogEvent(ConstantKey.high_score_Analystic,
                new Parameter(ConstantKey.high_score_Analystic, scoreManager.High_Score.ToString()),
                new Parameter(ConstantKey.num_play_Analystic, PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0).ToString()),
                new Parameter("blocks", controllerManager.countBlockDrop.ToString()));
        }
        //Leaderboard
        gameServiceManager.PostScoreToLeaderboard(scoreManager.Score);
        //Analystic play_info
        FirebaseAnalytics.LogEvent("play_info",
            new Parameter(ConstantKey.score_Analystic, scoreManager.Score.ToString()),
            new Parameter(ConstantKey.num_play_Analystic, PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0).ToString()),
            new Parameter(ConstantKey.time_play_Analystic, _gameTime.ToString()),
            new Parameter("blocks", controllerManager.countBlockDrop.ToString()),
            new Parameter(ConstantKey.spawn_num_Analystic, spawnManager.spawnCount.ToString()));
        StartCoroutine(gridManager.FadeColorEndGame());

    }
    public IEnumerator GameOver()
    {
        // The score is captured and EndGame is set before the wait, so Update can react while the
        // rest of the cleanup waits 1 second.
        int _currentScore = scoreManager.Score;
        uiManager.SetGameOverScore(_currentScore);
        gameState = GameState.EndGame;
        yield return new WaitForSeconds(1f);

        // Clears the saved grid so the next launch does not resume a finished game.
        PlayerPrefs.SetString(ConstantKey.CURRENT_GAME_GRID, string.Empty);
        PlayerPrefs.Save();
        controllerManager.ClearListUsedBlockId();
        spawnManager.ClearBottomBlock();
        PlayerPrefs.SetInt(ConstantKey.COUNT_BL_DROPPED, controllerManager.countBlockDrop);
        PlayerPrefs.Save();

        // The rate popup appears only after a run lasts at least the configured number of seconds;
        // the default is 300.
        if (_gameTime >= PlayerPrefs.GetInt(ConstantKey.RATE_POUP_INTERVAL_TIME, 300))
        {
            uiManager.ShowRatePopup();
        }

        _gameTime = 0;

        
    }
    #endregion

    /// <summary>
    /// Clears the tutorial board and counters after the delay and a fade. isTutorial is set to
    /// false before ResetGame, so ResetGame spawns new bottom blocks instead of reloading the
    /// tutorial data.
    /// </summary>
    public IEnumerator PassedTutorial(float _timeDelay = 0)
    {
        FirebaseAnalytics.LogEvent(ConstantKey.PASSED_TUT);
        yield return new WaitForSeconds(_timeDelay);
        StartCoroutine(gridManager.FadeColorEndGame(false));
        controllerManager.ClearListUsedBlockId();
        spawnManager.ClearBottomBlock();
        scoreManager.Score = 0;
        _gameTime = 0;
        spawnManager.spawnCount = 0;
        yield return new WaitForSeconds(1.5f);
        controllerManager.ResetController();

        isTutorial = false;
        StartCoroutine(ResetGame(0, false));
    }
}
