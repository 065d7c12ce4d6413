/*
 * Turns player presses into dragging dock blocks onto the grid, and handles the pause, quit,
 * restart, share, rate and leaderboard buttons. A press on a dock slot only records the slot and
 * sets _isTouchDown. Update then calls BeginTouch until a block is picked, and moves that block
 * after the pointer while _isOnBeginTouched is set and _isOnEndTouched is not. Releasing starts
 * OnEndTouchIE, which either drops the block and records its slot in listUsedBlockId, or animates
 * it back to firstPosOfpickedBlock. When three slots are used, the list is cleared and new dock
 * blocks are spawned.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ControllerManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first game-over restart so later presses are ignored; nothing in this class sets
    /// it back to false.
    /// </summary>
    [HideInInspector]
    public bool isRestartGameOverClicked = false;
   
    [HideInInspector]
    public int countBlockDrop;
    /// <summary>
    /// Dock slot indices already dropped this round. BeginTouch refuses these slots, and
    /// OnEndTouchIE refills the dock when the count reaches 3.
    /// </summary>
    [HideInInspector]
    public List<int> listUsedBlockId = new List<int>();
    /// <summary>
    /// The block being dragged and its dock position, used to snap it back after a rejected drop.
    /// </summary>
    private Transform pickedBlock;
    private Vector3 firstPosOfpickedBlock;
    /// <summary>
    /// Toggles between showing and hiding the quit popup on each OnClickQuit.
    /// </summary>
    private bool isCloseQuitClicked;
    /// <summary>
    /// True while the pause panel is shown; Escape clears it before quit handling is reached.
    /// </summary>
    public bool isPauseClicked;
    [HideInInspector]
    public bool rateOnClicked = false;
    [HideInInspector]
    public bool shareOnClicked = false;
    [HideInInspector]
    public bool isRotateActive = false;
    /// <summary>
    /// Incremented in BeginTouch before the isOnDock check, and reset to 0 by both restart
    /// handlers.
    /// </summary>
    [HideInInspector]
    public int countDropBlock = 0;

    public float DistanceOfFinger = 0.5f;
    public bool _isOnBeginTouched = false;
    public bool _isOnEndTouched = false;
    [SerializeField]
    private bool _isTouchDown = false;
    
    
    /// <summary>
    /// Slot index from the last press; it serves as the block id for both the pick and the drop.
    /// </summary>
    [SerializeField]
    private int _currentBlockPosSelected;

    private int _countBlockToShowRot;

    /// <summary>
    /// -1 means no block is picked.
    /// </summary>
    private int pickedBlockId = -1;

    [HideInInspector]
    public float DelayOnMoveBlock = 0.5f;

    /// <summary>
    /// World-space upward offset so the dragged block sits above the finger rather than under it.
    /// </summary>
    [SerializeField]
    private float padding = 5f;

    /// <summary>
    /// Screen position at the moment of the pick. A drop only counts if the pointer has moved from
    /// here, so a tap without dragging sends the block back.
    /// </summary>
    private Vector3 _firstTouchPos = new Vector3();
    private Vector3 _begin_MousePos = Vector3.zero;


    [HideInInspector]
    public string subject = string.Empty;
    [HideInInspector]
    public string body = string.Empty;

    void Start()
    {
        // The count is stored as a string, and int.Parse throws on non-numeric text. For example,
        // "5" gives 5, and an empty string falls back to 3.
        string countBlRot=PlayerPrefs.GetString(ConstantKey.COUNT_BL_ROT,"3");
        if(!string.IsNullOrEmpty(countBlRot))
        _countBlockToShowRot=int.Parse(countBlRot);
        else
        _countBlockToShowRot=3;

        // Loaded from PlayerPrefs, with 0 when the key is absent.
        countBlockDrop = PlayerPrefs.GetInt(ConstantKey.COUNT_BL_DROPPED, 0);
    }

    /// <summary>
    /// Only records the press. The actual pick happens in Update through BeginTouch, so a pick that
    /// fails is retried each frame while the finger stays down. Presses during spawning are
    /// ignored.
    /// </summary>
    public void OnBeginTouch_Select_Block(int _numOfPosLeftToRight)
    {
        if (GameManager.instance.spawnManager.IsSpawning)
        {
            return;
        }
        _currentBlockPosSelected = _numOfPosLeftToRight;

        // The guard keeps the first press position and hides the tutorial hand only once per
        // press.
        if (!_isTouchDown)
        {
            _begin_MousePos = Input.mousePosition;
            _isTouchDown = true;
            if (GameManager.instance.isTutorial)
            {
                GameManager.instance.uiManager.HideTutorialHand();
            }
            
        }
    }


    void BeginTouch(int _numOfPosLeftToRight)
    {
        if (_isOnBeginTouched || GameManager.instance.spawnManager.IsSpawning)
        {
            return;
        }

        // A slot can be picked only if it is unused this round and the game is Playing.
        if (listUsedBlockId.IndexOf(_numOfPosLeftToRight) < 0 && GameManager.instance.gameState == GameManager.GameState.Playing)
        {
            countDropBlock++;
            pickedBlock = GameManager.instance.spawnManager.PickBlockWithId(_numOfPosLeftToRight).transform;
            // A block still returning from a rejected drop has isOnDock false until its scale
            // tween finishes, so it cannot be picked during that time.
            if (!pickedBlock.GetComponent<Block>().isOnDock)
            {
                pickedBlock = null;
                return;
            }

            _isOnBeginTouched = true;
            GameManager.instance.HideGhost();

            GameManager.instance.soundManager.PlaySelectBlockSound();

            _firstTouchPos = Input.mousePosition;
            pickedBlockId = _numOfPosLeftToRight;
            pickedBlock.GetComponent<Block>().isOnDock = false;
            firstPosOfpickedBlock = pickedBlock.transform.position;
            pickedBlock.gameObject.SetActive(true);

            // The block grows to full scale over 0.05 s while its children shrink to 0.9 over
            // 0.045 s.
            float _delayScale = 0.05f;

            pickedBlock.DOScale(Vector3.one * 1,
                _delayScale * 1);

            pickedBlock.GetComponent<Block>().ScaleBlockChild(Vector3.one * 0.9f, _delayScale * 0.9f);

            pickedBlock.GetComponent<Block>().isPicked = true;
        }
    }

    /// <summary>
    /// Precondition: a block must be picked, because pickedBlock is null after ResetController or a
    /// rejected pick.
    /// </summary>
    public GameObject GetPickedBlock()
    {
        return pickedBlock.gameObject;
    }

    /// <summary>
    /// Puts the block back at its dock position at once, with no move tween, and at the dock scale
    /// of 0.35. It also clears every drag flag so the next press starts a fresh pick.
    /// </summary>
    public void ReturnBlock()
    {
        _isOnBeginTouched = false;
        _isOnEndTouched = false;
        pickedBlock.GetComponent<Block>().isPicked = false;
        pickedBlock.GetComponent<Block>().isOnDock = true;
       
        pickedBlock.DOScale(Vector3.one * 0.35f,
                            0.075f);

        pickedBlock.transform.position = firstPosOfpickedBlock;

        _isTouchDown = false;

        pickedBlockId = -1;
        Debug.LogError("ReturnBlock");
    }

    /// <summary>
    /// Clears the used slots both in memory and in the saved PlayerPrefs key, so a reload does not
    /// restore them.
    /// </summary>
    public void ClearListUsedBlockId()
    {
        listUsedBlockId.Clear();
        PlayerPrefs.SetString(ConstantKey.CURRENT_USED_BOTTOM_BLOCK, string.Empty);
        PlayerPrefs.Save();
    }

    public void OnEndTouch()
    {
        if (GameManager.instance.spawnManager.IsSpawning)
        {
            return;
        }

        // Cleared even when nothing was picked, so Update stops retrying BeginTouch.
        _isTouchDown = false;

        // Setting _isOnEndTouched first stops Update from moving the block and keeps a second
        // release from starting another coroutine for the same drag.
        if (_isOnBeginTouched && !_isOnEndTouched)
        {
            
            _isOnEndTouched = true;
            StartCoroutine(OnEndTouchIE(GameManager.instance.spawnManager.PickBlockWithId(_currentBlockPosSelected)));
            
        }
    }

    IEnumerator OnEndTouchIE(GameObject _gameObj)
    {
        
        if (GameManager.instance.gameState == GameManager.GameState.Playing)
        {
            if (GameManager.instance.spawnManager.IsSpawning)
            {
                yield break;
            }

            Block _bl = _gameObj.GetComponent<Block>();
            

            if (_bl.IsRightPos)
            {

                // A valid drop needs four things: the block reports the right position, its first
                // element has a non-negative Id.x, the pointer moved since the pick, and the block
                // is still marked picked.
                if (_bl.GetBlockElements()[0].Id.x >= 0 && Input.mousePosition != _firstTouchPos && _bl.isPicked)
                {
                    _isOnEndTouched = false;
                    _isOnBeginTouched = false;

                    _bl.isPicked = false;

                    // Records the slot so BeginTouch refuses it until the list is cleared.
                    listUsedBlockId.Add(pickedBlockId);

                    _bl.DropBlock();

                    GameManager.instance.DropBlock(_bl.currentTruePos, _bl.GetBlockElements()[0].SpriteId, _bl);
                    
                    // Add Cold Down
                    yield return new WaitForSeconds(0.09f);

                    // The block is hidden 0.09 s after the drop, and the grid is checked 0.3 s
                    // later.
                    _gameObj.gameObject.SetActive(false);

                    yield return new WaitForSeconds(0.3f);
                    
                    


                    // When CheckAllGrid returns false, coins for the block are added. In the
                    // tutorial, this is also where the next step is loaded. Dock and grid are
                    // saved in either case.
                    if (!GameManager.instance.gridManager.CheckAllGrid(_bl.GetBlockElements()[0].SpriteId, _gameObj.transform.position))
                    {
                        GameManager.instance.AddCoinOfBLock(_bl);
                        if (GameManager.instance.isTutorial)
                        {
                            
                            ResetController();

                            GameManager.instance.LoadTutorial();
                            GameManager.instance.spawnManager.LoadBottomBlock();
                            
                            
                            GameManager.instance.uiManager.ShowTutoritalHand(GameManager.instance.currentTutnum);
                        }
                    }
                    GameManager.instance.spawnManager.SaveBottomBlock();
                    GameManager.instance.gridManager.SaveGrid();
                }
                else
                {
                    // DOComplete finishes the pick tweens so the return tweens start from their
                    // end values. isOnDock becomes true only when the 0.1 s scale-down completes.
                    pickedBlock.DOComplete();
                    GameManager.instance.soundManager.PlayBlockWrongSound();

                    _isOnEndTouched = false;
                    _isOnBeginTouched = false;

                    _gameObj.transform.DOScale(Vector3.one * 0.35f,
                                0.1f).OnComplete(() =>
                                {
                                    _bl.isOnDock = true;
                                });

                    _gameObj.transform.DOMove(firstPosOfpickedBlock, 0.1f).OnComplete(() =>
                    {
                        _bl.isPicked = false;
                    });
                    _bl.ScaleBlockChild(Vector3.one, 0.1f);


                    pickedBlockId = -1;
                    
                }
            }
            else
            {

                pickedBlock.DOComplete();
                GameManager.instance.soundManager.PlayBlockWrongSound();

                _isOnEndTouched = false;
                _isOnBeginTouched = false;

                _gameObj.transform.DOScale(Vector3.one * 0.35f,
                            0.1f).OnComplete(() =>
                            {
                                _bl.isOnDock = true;
                            });

                _gameObj.transform.DOMove(firstPosOfpickedBlock, 0.1f).OnComplete(() =>
                {
                    _bl.isPicked = false;
                });
                _bl.ScaleBlockChild(Vector3.one, 0.1f);


                pickedBlockId = -1;
            }
            GameManager.instance.HideGhost();
            // The tutorial skips the refill and the slot check.
            if (GameManager.instance.isTutorial)
            {

                yield break;
            }
            // Duplicates cannot be added because BeginTouch rejects used slots, so a count of 3
            // means every dock slot was dropped. For example, slots 0, 2 and 1 trigger the clear
            // and a new spawn.
            if (listUsedBlockId.Count == 3)
            {
                ClearListUsedBlockId();
                GameManager.instance.SpawnBottomBlocks();
            }
            yield return new WaitForSeconds(0.2f);
            // Runs after a 0.2 s wait, on both successful and rejected drops.
            GameManager.instance.CheckAvailbleSlot(false);
        }
    }

    void Update()
    {
        if (_isOnBeginTouched && !_isOnEndTouched)
        {
            if (GameManager.instance.gameState == GameManager.GameState.Playing)
            {

                // Converts the pointer to world space and fixes z at 1.
                Vector3 _worldMousePos = new Vector3(GameManager.instance.mainCam.ScreenToWorldPoint(Input.mousePosition).x,
                                              GameManager.instance.mainCam.ScreenToWorldPoint(Input.mousePosition).y,
                                              1);

                // Moves 30% of the remaining distance each frame, so the speed depends on frame
                // rate. For example, with a target of y 10 from y 0, the block reaches 3 after one
                // frame and 5.1 after two.
                pickedBlock.position = Vector3.Lerp(pickedBlock.position, new Vector3(_worldMousePos.x, _worldMousePos.y + padding, _worldMousePos.z), 0.3f);
            }
            else
            {
                // If the state leaves Playing during a drag, the block is hidden.
                pickedBlock.gameObject.SetActive(false);
            }
        }

        if (_isTouchDown)
        {
            if (!_isOnBeginTouched)
            {
                BeginTouch(_currentBlockPosSelected);

            }
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            
            // Branch order matters. In Playing, this branch wins even if the video panel is shown.
            // In Pause, it applies only outside the tutorial and without the video panel. It
            // closes the pause panel if open and otherwise toggles the quit popup.
            if (GameManager.instance.gameState == GameManager.GameState.Playing || (GameManager.instance.gameState == GameManager.GameState.Pause && !GameManager.instance.isTutorial && !GameManager.instance.uiManager._isShowVideoPanel))
            {
                if (isPauseClicked)
                {
                    isPauseClicked = false;
                    GameManager.instance.uiManager.HidePausePanel();
                }
                else
                {
                    OnClickQuit();
                }
            }
            else if (GameManager.instance.gameState == GameManager.GameState.EndGame && !GameManager.instance.isTutorial && !GameManager.instance.uiManager._isShowVideoPanel)
            {
                OnClick_GameOverRestart();
            }
            else if(GameManager.instance.uiManager._isShowVideoPanel)
            {
                // With the video panel shown and no earlier branch matched, Escape declines to
                // continue.
                GameManager.instance.DoNotContinue();
            }
        }
    }

    public void OnClickPause()
    {
        if (isPauseClicked)
        {
            Debug.LogError("HidePause");
            isPauseClicked = false;
            GameManager.instance.uiManager.HidePausePanel();
        }
        else
        {
            Debug.LogError("ShowPause");
            isPauseClicked = true;
            GameManager.instance.uiManager.ShowPausePanel();
        }
    }

    public void OnClickQuit()
    {
        if (isCloseQuitClicked)
        {
            isCloseQuitClicked = false;
            GameManager.instance.uiManager.HideQuitPopup();
        }
        else
        {
            isCloseQuitClicked = true;
            GameManager.instance.uiManager.ShowQuitPopup();
        }
    }

    public void OnClickQuitYes()
    {
        Application.Quit();

    }

    /// <summary>
    /// Counts a play in PlayerPrefs and restarts with no delay. Unlike the game-over restart, it
    /// leaves the drag flags as they are.
    /// </summary>
    public void OnClickRestart()
    {
        PlayerPrefs.SetInt(ConstantKey.num_play_Analystic, PlayerPrefs.GetInt(ConstantKey.num_play_Analystic, 0) + 1);
        PlayerPrefs.Save();
        StartCoroutine(GameManager.instance.ResetGame(0, false));
        countDropBlock = 0;
    }
    public void OnClick_GameOverRestart()
    {
        // Ignores repeated presses because the flag is never cleared here.
        if(isRestartGameOverClicked){
                    return;
                }
                isRestartGameOverClicked = true;

        // Drag state is cleared before ResetGame runs after its 0.7 s delay.
        ResetController();

        StartCoroutine(GameManager.instance.ResetGame(0.7f, false));
        countDropBlock = 0;
        GameManager.instance.uiManager.HideGameOver();
    }

    /// <summary>
    /// Drops any drag in progress without moving the block back.
    /// </summary>
    public void ResetController()
    {
        _isOnBeginTouched = false;
        _isOnEndTouched = false;
        _isTouchDown = false;
        pickedBlock = null;
        pickedBlockId = -1;

    }

    public void OnClickShareFB()
    {
        shareOnClicked = true;
        shareText();
    }
    public void shareText()
    {
        string urlString = PlayerPrefs.GetString(ConstantKey.APP_URL, string.Empty);
        string[] parts = PlayerPrefs.GetString(ConstantKey.SHARE_BODY, string.Empty).Split('|');
        subject = PlayerPrefs.GetString(ConstantKey.SHARE_SUBJECT, string.Empty);

        body = parts[0] + GameManager.instance.scoreManager.High_Score + parts[1];
        // Overwrites the stored subject, so the share subject equals the body.
        subject = body;
        // Builds an Android ACTION_SEND text/plain intent with the body plus the app URL, and
        // starts it from the current Unity activity. This works only on Android.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body + urlString);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }

    public void OnClickRateGG()
    {
        rateOnClicked = true;
        // Does nothing when no app URL is stored.
        string urlString = PlayerPrefs.GetString(ConstantKey.APP_URL, string.Empty);
        if (!string.IsNullOrEmpty(urlString))
        {
            Application.OpenURL(urlString);
        }
    }

    public void OnClickLeaderboard()
    {
        // When not authenticated, this only starts sign-in; the player must press again to see the
        // leaderboard.
        if (!GameManager.instance.gameServiceManager.IsAuthenticated())
        {
            GameManager.instance.gameServiceManager.Init(true);
        }
        else
        {
            GameManager.instance.gameServiceManager.ShowLeaderBoard();
        }
    }


}
